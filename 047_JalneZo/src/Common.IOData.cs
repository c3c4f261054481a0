/*
 * Holds the in-memory model of a controller's I/O points, timers, counters, serial, clock, barcode
 * and Ethernet values as bindable SelItemData items, each carrying a number, a memo, an on/off
 * state and a text value. All_IO_Data builds every collection at a fixed size in its constructor.
 * It holds one SiO_IO_Data for the main unit plus eight and sixteen more for ID-addressed units,
 * and its bulk methods walk those same fixed counts. MemoDataIn, MemoClear, ONOFF_DataIn and
 * ConnectDataClear copy or reset one property per item in place, passing the per-unit part to the
 * matching SiO_IO_Data method, so the collection objects are kept and only item properties change.
 * Setters raise PropertyChanged so bound views refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Controls;

namespace JalneZo
{
    public partial class Common : INotifyPropertyChanged
    {
        public partial class DropDownItemParam : INotifyPropertyChanged
        {
            /// <summary>
            /// Members take implicit values from 0 upward in declaration order, and All_IO_Data's
            /// constructor stores them as plain ints in Category, so position is the stored number:
            /// EtherBarcode is 10, EtherSeisu 11, EtherShosu 12, MiO_In 13, MiO_Out 14, MiO_Gflg 15
            /// and MiOX_Flg 21. Inserting or reordering a member shifts every later number and
            /// changes the meaning of any Category already held as an int.
            /// </summary>
            public enum IOType
            {
                In,
                Out,
                Flg,
                TMR,
                CNT,
                SER,
                CLK,
                Barcode,
                Ct_Clock,
                SD,
                EtherBarcode,
                EtherSeisu,
                EtherShosu,
                MiO_In,
                MiO_Out,
                MiO_Gflg,
                MiO_id_In,
                MiO_id_Out,
                MiO_id_Flg,
                Ether,
                SER2,
                MiOX_Flg,
                Emg,
                Txt,
                Master,
                Barcode1Value,
                Barcode1No,
                Barcode2Value,
                Barcode2No,
                CondMemo,
                /// <summary>
                /// Num is the last member, with value 30.
                /// </summary>
                Num,
            }
        }

        /// <summary>
        /// One bindable point: No is the 1-based position given by the creating loop, Txt and Value
        /// are free text, Memo is a user note, IO is an on/off state and Param carries a category
        /// tag. The bulk methods in All_IO_Data and SiO_IO_Data each touch only one of these
        /// properties, so an item can have its memo replaced while its state and value stay as they
        /// were.
        /// </summary>
        public class SelItemData : INotifyPropertyChanged
        {
            private string _Text = "";
            /// <summary>
            /// Like every setter in this file, it raises PropertyChanged with a literal name and
            /// does no equality check, so assigning an unchanged value still notifies listeners.
            /// </summary>
            public string Txt
            {
                get { return _Text; }
                set { _Text = value; RaisePropertyChanged("Txt"); }
            }

            private int _No = 0;
            /// <summary>
            /// Set by the creating loops to loop + 1; it stays 0 for items created without it, such
            /// as TMR_sec entries and ID_Name.
            /// </summary>
            public int No
            {
                get { return _No; }
                set { _No = value; RaisePropertyChanged("No"); }
            }

            private string _Memo = "";
            /// <summary>
            /// Memo is the only property that MemoDataIn and MemoClear read or write.
            /// </summary>
            public string Memo
            {
                get { return _Memo; }
                set { _Memo = value; RaisePropertyChanged("Memo"); }
            }

            /// <summary>
            /// Every item gets its own DropDownItemParam at construction; initializers that set
            /// Param replace it with a new one that holds a Category.
            /// </summary>
            private DropDownItemParam _Param = new DropDownItemParam();
            public DropDownItemParam Param
            {
                get { return _Param; }
                set { _Param = value; RaisePropertyChanged("Param"); }
            }

            private bool _IO = false;
            /// <summary>
            /// Defaults to false; ONOFF_DataIn copies it between configurations and
            /// ConnectDataClear resets it to false.
            /// </summary>
            public bool IO
            {
                get { return _IO; }
                set 
                {
                    _IO = value;
                    RaisePropertyChanged("IO");
                }
            }

            private string _Value = "";
            /// <summary>
            /// Stays "" unless the creator sets it, e.g. "0.0" for timers, "0" for counters and "-"
            /// for serial entries; ConnectDataClear resets it to "" for SiO_IO_Data items only.
            /// </summary>
            public string Value
            {
                get { return _Value; }
                set {_Value = value; RaisePropertyChanged("Value");}
            }

            /// <summary>
            /// Returns the memo wrapped in parentheses for use after a title, or "" when there is
            /// no memo: Memo "Pump" gives "(Pump)", and Memo "" gives "". A null Memo fails the
            /// comparison, and concatenation treats null as empty, so it gives "()".
            /// </summary>
            public string TitleMemo()
            {
                if (Memo == "")
                    return "";
                else
                    return "(" + Memo + ")";
            }

            #region クラス共通 [INotifyPropertyChanged]
            /// <summary>
            /// The field target puts NonSerialized on the compiler-generated delegate field behind
            /// the event, so runtime serialization of the object skips the subscriber list instead
            /// of trying to serialize the handlers' owners.
            /// </summary>
            [field: NonSerialized]  //付けないとエラーが出る
            public event PropertyChangedEventHandler PropertyChanged;
            //C# 5.0からCallerMemberNameを指定すると、メンバ名が取れる
            private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                // PropertyChanged is read once for the test and again for the call;
                // OnPropertyChanged below copies it into a local first.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Gives the same notification as RaisePropertyChanged, but the delegate is copied to a
            /// local before the null check, so a handler removed on another thread between the
            /// check and the call cannot leave a null invocation.
            /// </summary>
            private void OnPropertyChanged(String name)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            /// <summary>
            /// Takes ready-made event args, so one args instance can be raised as it is.
            /// </summary>
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            #endregion
        }

        /// <summary>
        /// Root container for all I/O data of one configuration. The constructor fills each
        /// collection to a fixed length, and the bulk methods index by the same literal counts or
        /// by SER_NUM and GFLG_NUM. A collection assigned through a setter must therefore have at
        /// least that many items, or the loops throw ArgumentOutOfRangeException.
        /// </summary>
        public class All_IO_Data : INotifyPropertyChanged
        {
            private SiO_IO_Data _SiO_Data = new SiO_IO_Data();
            /// <summary>
            /// Data of the main unit; the per-ID units are held in MiO_ID_Data and MiOX_ID_Data.
            /// </summary>
            public SiO_IO_Data SiO_Data
            {
                get { return _SiO_Data; }
                set { _SiO_Data = value; RaisePropertyChanged("SiO_Data"); }
            }

            private ObservableCollection<SelItemData> _TMR = new ObservableCollection<SelItemData>();
            /// <summary>
            /// 64 timer entries numbered 1 to 64, each starting with Value "0.0".
            /// </summary>
            public ObservableCollection<SelItemData> TMR
            {
                get { return _TMR; }
                set { _TMR = value; RaisePropertyChanged("TMR");}
            }

            private ObservableCollection<SelItemData> _TMR_sec = new ObservableCollection<SelItemData>();
            /// <summary>
            /// Parallel to TMR with 64 entries, created with defaults only: No 0 and empty Value.
            /// </summary>
            public ObservableCollection<SelItemData> TMR_sec
            {
                get { return _TMR_sec; }
                set { _TMR_sec = value; RaisePropertyChanged("TMR_sec"); }
            }

            private ObservableCollection<SelItemData> _CNT = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> CNT
            {
                get { return _CNT; }
                set { _CNT = value; RaisePropertyChanged("CNT"); }
            }

            private ObservableCollection<SelItemData> _SER = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> SER
            {
                get { return _SER; }
                set { _SER = value; RaisePropertyChanged("SER"); }
            }

            private ObservableCollection<SelItemData> _SER_Index = new ObservableCollection<SelItemData>();
            /// <summary>
            /// SER, SER_Index, SER2 and SER2_Index are all filled in one loop to SER_NUM entries,
            /// so they have the same length and share numbering.
            /// </summary>
            public ObservableCollection<SelItemData> SER_Index
            {
                get { return _SER_Index; }
                set { _SER_Index = value; RaisePropertyChanged("SER_Index"); }
            }

            private ObservableCollection<SelItemData> _SER2 = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> SER2
            {
                get { return _SER2; }
                set { _SER2 = value; RaisePropertyChanged("SER2"); }
            }

            private ObservableCollection<SelItemData> _Txt = new ObservableCollection<SelItemData>();
            /// <summary>
            /// Txt and Master get 10 numbered entries each, and no bulk method in this class
            /// touches them.
            /// </summary>
            public ObservableCollection<SelItemData> Txt
            {
                get { return _Txt; }
                set { _Txt = value; RaisePropertyChanged("Txt"); }
            }

            private ObservableCollection<SelItemData> _Master = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> Master
            {
                get { return _Master; }
                set { _Master = value; RaisePropertyChanged("Master"); }
            }

            private ObservableCollection<SelItemData> _SER2_Index = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> SER2_Index
            {
                get { return _SER2_Index; }
                set { _SER2_Index = value; RaisePropertyChanged("SER2_Index"); }
            }

            private ObservableCollection<SelItemData> _CLK = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> CLK
            {
                get { return _CLK; }
                set { _CLK = value; RaisePropertyChanged("CLK"); }
            }

            private ObservableCollection<SelItemData> _EtherBarcode = new ObservableCollection<SelItemData>();
            /// <summary>
            /// Each Ethernet list is tagged with its own IOType category in the constructor: 10
            /// entries for EtherBarcode, 64 for EtherSeisu and 64 for EtherShosu.
            /// </summary>
            public ObservableCollection<SelItemData> EtherBarcode
            {
                get { return _EtherBarcode; }
                set { _EtherBarcode = value; RaisePropertyChanged("EtherBarcode"); }
            }

            private ObservableCollection<SelItemData> _EtherSeisu = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> EtherSeisu
            {
                get { return _EtherSeisu; }
                set { _EtherSeisu = value; RaisePropertyChanged("EtherSeisu"); }
            }

            private ObservableCollection<SelItemData> _EtherShosu = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> EtherShosu
            {
                get { return _EtherShosu; }
                set { _EtherShosu = value; RaisePropertyChanged("EtherShosu"); }
            }

            private SelItemData _BARCODE = new SelItemData(); 
            /// <summary>
            /// BARCODE, BARCODE_Index, BARCODE2, BARCODE2_Index, ConditionMemo, ControllerDate and
            /// X_EMG are single items, not lists; none of the bulk methods here copy or clear them.
            /// </summary>
            public SelItemData BARCODE
            {
                get { return _BARCODE; }
                set { _BARCODE = value; RaisePropertyChanged("BARCODE"); }
            }

            private SelItemData _BARCODE_Index = new SelItemData(); 
            public SelItemData BARCODE_Index
            {
                get { return _BARCODE_Index; }
                set { _BARCODE_Index = value; RaisePropertyChanged("BARCODE_Index"); }
            }

            private ObservableCollection<SelItemData> _BARCODE_lst = new ObservableCollection<SelItemData>();
            /// <summary>
            /// Filled to BARCODE_NUM entries numbered from 1; BARCODE2_lst gets the same count.
            /// </summary>
            public ObservableCollection<SelItemData> BARCODE_lst
            {
                get { return _BARCODE_lst; }
                set { _BARCODE_lst = value; RaisePropertyChanged("BARCODE_lst"); }
            }

            private SelItemData _BARCODE2 = new SelItemData(); 
            public SelItemData BARCODE2
            {
                get { return _BARCODE2; }
                set { _BARCODE2 = value; RaisePropertyChanged("BARCODE2"); }
            }

            private SelItemData _BARCODE2_Index = new SelItemData(); 
            public SelItemData BARCODE2_Index
            {
                get { return _BARCODE2_Index; }
                set { _BARCODE2_Index = value; RaisePropertyChanged("BARCODE2_Index"); }
            }

            private ObservableCollection<SelItemData> _BARCODE2_lst = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> BARCODE2_lst
            {
                get { return _BARCODE2_lst; }
                set { _BARCODE2_lst = value; RaisePropertyChanged("BARCODE2_lst"); }
            }

            private SelItemData _ConditionMemo = new SelItemData(); 
            public SelItemData ConditionMemo
            {
                get { return _ConditionMemo; }
                set { _ConditionMemo = value; RaisePropertyChanged("ConditionMemo"); }
            }

            private SelItemData _ControllerDate = new SelItemData();
            public SelItemData ControllerDate
            {
                get { return _ControllerDate; }
                set { _ControllerDate = value; RaisePropertyChanged("ControllerDate"); }
            }

            private ObservableCollection<SelItemData> _MiO_IN = new ObservableCollection<SelItemData>();
            /// <summary>
            /// MiO_IN and MiO_OUT get two entries each, tagged MiO_In and MiO_Out.
            /// </summary>
            public ObservableCollection<SelItemData> MiO_IN
            {
                get { return _MiO_IN; }
                set { _MiO_IN = value; RaisePropertyChanged("MiO_IN"); }
            }

            private ObservableCollection<SelItemData> _MiO_OUT = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> MiO_OUT
            {
                get { return _MiO_OUT; }
                set { _MiO_OUT = value; RaisePropertyChanged("MiO_OUT"); }
            }

            private ObservableCollection<SelItemData> _MiO_GFLAG = new ObservableCollection<SelItemData>();
            /// <summary>
            /// Filled to GFLG_NUM entries tagged MiO_Gflg.
            /// </summary>
            public ObservableCollection<SelItemData> MiO_GFLAG
            {
                get { return _MiO_GFLAG; }
                set { _MiO_GFLAG = value; RaisePropertyChanged("MiO_GFLAG"); }
            }

            private ObservableCollection<SiO_IO_Data> _MiO_ID_Data = new ObservableCollection<SiO_IO_Data>();
            /// <summary>
            /// Eight unit records, each a full SiO_IO_Data with its own 16 inputs, 16 outputs, 256
            /// flags and 64 Ethernet points; the bulk methods address them only by position 0 to 7.
            /// </summary>
            public ObservableCollection<SiO_IO_Data> MiO_ID_Data
            {
                get { return _MiO_ID_Data; }
                set { _MiO_ID_Data = value; RaisePropertyChanged("MiO_ID_Data"); }
            }

            private ObservableCollection<SelItemData> _MiOX_FLAG = new ObservableCollection<SelItemData>();
            /// <summary>
            /// 256 entries tagged MiOX_Flg.
            /// </summary>
            public ObservableCollection<SelItemData> MiOX_FLAG
            {
                get { return _MiOX_FLAG; }
                set { _MiOX_FLAG = value; RaisePropertyChanged("MiOX_FLAG"); }
            }

            private ObservableCollection<SiO_IO_Data> _MiOX_ID_Data = new ObservableCollection<SiO_IO_Data>();
            /// <summary>
            /// Sixteen further unit records, built the same way as MiO_ID_Data and addressed by
            /// position 0 to 15.
            /// </summary>
            public ObservableCollection<SiO_IO_Data> MiOX_ID_Data
            {
                get { return _MiOX_ID_Data; }
                set { _MiOX_ID_Data = value; RaisePropertyChanged("MiOX_ID_Data"); }
            }

            private SelItemData _X_EMG = new SelItemData(); 
            public SelItemData X_EMG
            {
                get { return _X_EMG; }
                set { _X_EMG = value; RaisePropertyChanged("X_EMG"); }
            }

            /// <summary>
            /// Builds every list at its fixed length. Each element gets No = loop + 1, so index 0
            /// holds No 1 and index 63 holds No 64. The SiO_IO_Data records alone come to 1 + 8 +
            /// 16 = 25 records of 16 + 16 + 256 + 64 = 352 items each, or 8800 SelItemData, before
            /// the other lists are added.
            /// </summary>
            public All_IO_Data()
            {
                int loop;

                for (loop = 0; loop < 64; loop++)
                {
                    // Each pass adds one entry to both TMR and TMR_sec, so the two lists stay
                    // index-aligned.
                    TMR.Add(new SelItemData() { No = loop + 1, Value = "0.0"});
                    TMR_sec.Add(new SelItemData());
                }

                for (loop = 0; loop < 64; loop++)
                {
                    CNT.Add(new SelItemData() { No = loop + 1, Value = "0" });
                }

                // All four serial lists grow together in this loop.
                for (loop = 0; loop < SER_NUM; loop++)
                {
                    SER.Add(new SelItemData() { No = loop + 1, Value = "-" });
                    SER_Index.Add(new SelItemData() { No = loop + 1, Value = "-" });
                    SER2.Add(new SelItemData() { No = loop + 1, Value = "-" });
                    SER2_Index.Add(new SelItemData() { No = loop + 1, Value = "-" });
                }

                for (loop = 0; loop < 256; loop++)
                {
                    CLK.Add(new SelItemData() { No = loop + 1 });
                }

                for (loop = 0; loop < 10; loop++)
                {
                    Txt.Add(new SelItemData() { No = loop + 1 });
                }

                for (loop = 0; loop < 10; loop++)
                {
                    Master.Add(new SelItemData() { No = loop + 1 });
                }

                for (loop = 0; loop < BARCODE_NUM; loop++)
                {
                    BARCODE_lst.Add(new SelItemData() { No = loop + 1 });
                }

                for (loop = 0; loop < BARCODE_NUM; loop++)
                {
                    BARCODE2_lst.Add(new SelItemData() { No = loop + 1 });
                }

                for (loop = 0; loop < 10; loop++)
                {
                    // Category takes the enum as an int; EtherBarcode gives 10.
                    EtherBarcode.Add(new SelItemData() { No = loop + 1, Param = new DropDownItemParam() { Category = (int)DropDownItemParam.IOType.EtherBarcode } });
                }

                for (loop = 0; loop < 64; loop++)
                {
                    EtherSeisu.Add(new SelItemData() { No = loop + 1, Param = new DropDownItemParam() { Category = (int)DropDownItemParam.IOType.EtherSeisu } });
                }

                for (loop = 0; loop < 64; loop++)
                {
                    EtherShosu.Add(new SelItemData() { No = loop + 1, Param = new DropDownItemParam() { Category = (int)DropDownItemParam.IOType.EtherShosu } });
                }

                for (loop = 0; loop < 2; loop++)
                {
                    MiO_IN.Add(new SelItemData() { No = loop + 1, Param = new DropDownItemParam() { Category = (int)DropDownItemParam.IOType.MiO_In } });
                }

                for (loop = 0; loop < 2; loop++)
                {
                    MiO_OUT.Add(new SelItemData() { No = loop + 1, Param = new DropDownItemParam() { Category = (int)DropDownItemParam.IOType.MiO_Out } });
                }

                for (loop = 0; loop < GFLG_NUM; loop++)
                {
                    MiO_GFLAG.Add(new SelItemData() { No = loop + 1, Param = new DropDownItemParam() { Category = (int)DropDownItemParam.IOType.MiO_Gflg } });
                }

                for (loop = 0; loop < 8; loop++)
                {
                    // SiO_IO_Data's own constructor fills its inner lists, so nothing else is set
                    // here.
                    MiO_ID_Data.Add(new SiO_IO_Data());
                }

                for (loop = 0; loop < 256; loop++)
                {
                    MiOX_FLAG.Add(new SelItemData() { No = loop + 1, Param = new DropDownItemParam() { Category = (int)DropDownItemParam.IOType.MiOX_Flg } });
                }

                for (loop = 0; loop < 16; loop++)
                {
                    MiOX_ID_Data.Add(new SiO_IO_Data());
                }
            }

            /// <summary>
            /// Copies only the Memo text from tmp into the existing items and leaves No, Value, IO
            /// and Param unchanged, so notes from another configuration are laid over the live
            /// data. Lists are walked by index with the same fixed counts, so tmp must be built the
            /// same way, and a null tmp throws NullReferenceException. TMR_sec, the index lists,
            /// Txt, Master, the barcode and Ethernet lists and the single items are not copied.
            /// </summary>
            public void MemoDataIn(All_IO_Data tmp)
            {
                int loop;
                // The main unit and each ID unit copy their ID_Name memo as well as their IN, OUT,
                // FLAG and Ether memos.
                SiO_Data.MemoDataIn(tmp.SiO_Data);

                for (loop = 0; loop < 64; loop++)
                {
                    // Setting Memo on each item raises PropertyChanged on that item; the
                    // collection raises no change of its own, because its contents are not
                    // replaced.
                    TMR[loop].Memo = tmp.TMR[loop].Memo;
                }

                for (loop = 0; loop < 64; loop++)
                {
                    CNT[loop].Memo = tmp.CNT[loop].Memo;
                }

                for (loop = 0; loop < SER_NUM; loop++)
                {
                    SER[loop].Memo = tmp.SER[loop].Memo;
                }

                for (loop = 0; loop < SER_NUM; loop++)
                {
                    SER2[loop].Memo = tmp.SER2[loop].Memo;
                }

                for (loop = 0; loop < 256; loop++)
                {
                    CLK[loop].Memo = tmp.CLK[loop].Memo;
                }

                for (loop = 0; loop < 2; loop++)
                {
                    MiO_IN[loop].Memo = tmp.MiO_IN[loop].Memo;
                }

                for (loop = 0; loop < 2; loop++)
                {
                    MiO_OUT[loop].Memo = tmp.MiO_OUT[loop].Memo;
                }

                for (loop = 0; loop < GFLG_NUM; loop++)
                {
                    MiO_GFLAG[loop].Memo = tmp.MiO_GFLAG[loop].Memo;
                }

                for (loop = 0; loop < 8; loop++)
                {
                    MiO_ID_Data[loop].MemoDataIn(tmp.MiO_ID_Data[loop]);
                }

                for (loop = 0; loop < 256; loop++)
                {
                    MiOX_FLAG[loop].Memo = tmp.MiOX_FLAG[loop].Memo;
                }

                for (loop = 0; loop < 16; loop++)
                {
                    MiOX_ID_Data[loop].MemoDataIn(tmp.MiOX_ID_Data[loop]);
                }

                // Runs once, after every memo has been copied.
                CommonData.UpdateMemo();
            }

            /// <summary>
            /// Resets to "" the memos of the same lists that MemoDataIn copies, in place, and then
            /// calls CommonData.UpdateMemo once. Values, IO states and numbering are kept.
            /// </summary>
            public void MemoClear()
            {
                int loop;
                SiO_Data.MemoClear();

                for (loop = 0; loop < 64; loop++)
                {
                    TMR[loop].Memo = "";
                }

                for (loop = 0; loop < 64; loop++)
                {
                    CNT[loop].Memo = "";
                }

                for (loop = 0; loop < SER_NUM; loop++)
                {
                    SER[loop].Memo = "";
                }

                for (loop = 0; loop < SER_NUM; loop++)
                {
                    SER2[loop].Memo = "";
                }

                for (loop = 0; loop < 256; loop++)
                {
                    CLK[loop].Memo = "";
                }

                for (loop = 0; loop < 2; loop++)
                {
                    MiO_IN[loop].Memo = "";
                }

                for (loop = 0; loop < 2; loop++)
                {
                    MiO_OUT[loop].Memo = "";
                }

                for (loop = 0; loop < GFLG_NUM; loop++)
                {
                    MiO_GFLAG[loop].Memo = "";
                }

                for (loop = 0; loop < 8; loop++)
                {
                    MiO_ID_Data[loop].MemoClear();
                }

                for (loop = 0; loop < 16; loop++)
                {
                    MiOX_ID_Data[loop].MemoClear();
                }

                for (loop = 0; loop < 256; loop++)
                {
                    MiOX_FLAG[loop].Memo = "";
                }

                CommonData.UpdateMemo();
            }

            /// <summary>
            /// Copies output on/off states from tmp: the IO of OUT and Ether in the main unit, of
            /// the two MiO_OUT entries, and of OUT and Ether in each of the eight MiO_ID_Data
            /// units. Inputs, flags and the sixteen MiOX_ID_Data units keep their states, and no
            /// memo refresh call follows.
            /// </summary>
            public void ONOFF_DataIn(All_IO_Data tmp)
            {
                int loop;
                SiO_Data.OUT_DataIn(tmp.SiO_Data);

                for (loop = 0; loop < 2; loop++)
                {
                    MiO_OUT[loop].IO = tmp.MiO_OUT[loop].IO;
                }

                for (loop = 0; loop < 8; loop++)
                {
                    MiO_ID_Data[loop].OUT_DataIn(tmp.MiO_ID_Data[loop]);
                }
            }

            /// <summary>
            /// Resets IO to false and Value to "" on the main unit's points only; memos are kept,
            /// and the MiO and MiOX unit records keep their states.
            /// </summary>
            public void ConnectDataClear()
            {
                SiO_Data.ConnectDataClear();
            }

            #region クラス共通 [INotifyPropertyChanged]
            /// <summary>
            /// Same NonSerialized treatment as in SelItemData; each class declares its own event
            /// and so needs its own attribute.
            /// </summary>
            [field: NonSerialized]  //付けないとエラーが出る
            public event PropertyChangedEventHandler PropertyChanged;
            //C# 5.0からCallerMemberNameを指定すると、メンバ名が取れる
            private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private void OnPropertyChanged(String name)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            #endregion
        }

        /// <summary>
        /// One unit's point table: 16 inputs, 16 outputs, 256 flags and 64 Ethernet points, each
        /// numbered from 1, plus a single ID_Name item whose Memo is copied and cleared with the
        /// rest. All_IO_Data uses one record for the main unit and lists of them for the ID units,
        /// and its bulk methods forward to the methods here.
        /// </summary>
        public class SiO_IO_Data : INotifyPropertyChanged
        {
            private ObservableCollection<SelItemData> _IN = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> IN
            {
                get { return _IN; }
                set { _IN = value; RaisePropertyChanged("IN"); }
            }

            private ObservableCollection<SelItemData> _OUT = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> OUT
            {
                get { return _OUT; }
                set { _OUT = value; RaisePropertyChanged("OUT"); }
            }

            private ObservableCollection<SelItemData> _FLAG = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> FLAG
            {
                get { return _FLAG; }
                set { _FLAG = value; RaisePropertyChanged("FLAG"); }
            }

            private ObservableCollection<SelItemData> _Ether = new ObservableCollection<SelItemData>();
            public ObservableCollection<SelItemData> Ether
            {
                get { return _Ether; }
                set { _Ether = value; RaisePropertyChanged("Ether"); }
            }

            private SelItemData _ID_Name = new SelItemData();
            /// <summary>
            /// Left unnumbered (No 0); the methods below touch only its Memo.
            /// </summary>
            public SelItemData ID_Name
            {
                get { return _ID_Name; }
                set { _ID_Name = value; RaisePropertyChanged("ID_Name"); }
            }

            /// <summary>
            /// Fills the four lists; loop + 1 makes index 15 of IN hold No 16 and index 255 of FLAG
            /// hold No 256.
            /// </summary>
            public SiO_IO_Data()
            {
                for (int loop = 0; loop < 16; loop++)
                {
                    IN.Add(new SelItemData() { No = loop + 1 });
                }

                for (int loop = 0; loop < 16; loop++)
                {
                    OUT.Add(new SelItemData() { No = loop + 1 });
                }

                for (int loop = 0; loop < 256; loop++)
                {
                    FLAG.Add(new SelItemData() { No = loop + 1 });
                }

                for (int loop = 0; loop < 64; loop++)
                {
                    Ether.Add(new SelItemData() { No = loop + 1 });
                }
            }

            /// <summary>
            /// Raises a change for OUT without replacing the collection, so listeners bound to the
            /// OUT property re-read it even though the reference is unchanged.
            /// </summary>
            public void MemoUpdate_OUT()
            {
                RaisePropertyChanged("OUT");
            }

            /// <summary>
            /// Copies ID_Name and every point's Memo from tmp by index, so tmp must have lists at
            /// least as long as these.
            /// </summary>
            public void MemoDataIn(SiO_IO_Data tmp)
            {
                ID_Name.Memo = tmp.ID_Name.Memo;

                for (int loop = 0; loop < 16; loop++)
                {
                    IN[loop].Memo = tmp.IN[loop].Memo;
                }

                for (int loop = 0; loop < 16; loop++)
                {
                    OUT[loop].Memo = tmp.OUT[loop].Memo;
                }

                for (int loop = 0; loop < 256; loop++)
                {
                    FLAG[loop].Memo = tmp.FLAG[loop].Memo;
                }

                for (int loop = 0; loop < 64; loop++)
                {
                    Ether[loop].Memo = tmp.Ether[loop].Memo;
                }
            }

            /// <summary>
            /// Empties ID_Name and all point memos and leaves IO and Value as they are.
            /// </summary>
            public void MemoClear()
            {
                ID_Name.Memo = "";
                for (int loop = 0; loop < 16; loop++)
                {
                    IN[loop].Memo = "";
                }

                for (int loop = 0; loop < 16; loop++)
                {
                    OUT[loop].Memo = "";
                }

                for (int loop = 0; loop < 256; loop++)
                {
                    FLAG[loop].Memo = "";
                }

                for (int loop = 0; loop < 64; loop++)
                {
                    Ether[loop].Memo = "";
                }
            }

            /// <summary>
            /// Copies IO only for OUT and Ether; IN and FLAG states are not overwritten, and memos
            /// and values stay.
            /// </summary>
            public void OUT_DataIn(SiO_IO_Data tmp)
            {
                for (int loop = 0; loop < 16; loop++)
                {
                    OUT[loop].IO = tmp.OUT[loop].IO;
                }

                for (int loop = 0; loop < 64; loop++)
                {
                    Ether[loop].IO = tmp.Ether[loop].IO;
                }
            }

            /// <summary>
            /// Clears IO and Value on all four lists but not Memo, so notes survive a reset of live
            /// values. Each assignment raises its own PropertyChanged, so one call raises 352 × 2 =
            /// 704 item notifications.
            /// </summary>
            public void ConnectDataClear()
            {
                for (int loop = 0; loop < 16; loop++)
                {
                    IN[loop].IO = false;
                    IN[loop].Value = "";
                }

                for (int loop = 0; loop < 16; loop++)
                {
                    OUT[loop].IO = false;
                    OUT[loop].Value = "";
                }

                for (int loop = 0; loop < 256; loop++)
                {
                    FLAG[loop].IO = false;
                    FLAG[loop].Value = "";
                }

                for (int loop = 0; loop < 64; loop++)
                {
                    Ether[loop].IO = false;
                    Ether[loop].Value = "";
                }
            }

            #region クラス共通 [INotifyPropertyChanged]
            /// <summary>
            /// Each class carries its own copy of this notification block, since none of them
            /// inherits it from a shared base.
            /// </summary>
            [field: NonSerialized]  //付けないとエラーが出る
            public event PropertyChangedEventHandler PropertyChanged;
            //C# 5.0からCallerMemberNameを指定すると、メンバ名が取れる
            private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private void OnPropertyChanged(String name)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            #endregion
        }

        /// <summary>
        /// One Ethernet output bit with a 16-bit number (0 to 65535), a memo and an on/off Data
        /// flag.
        /// </summary>
        public class EtherOutputClass : INotifyPropertyChanged
        {
            private UInt16 _No = 0;
            public UInt16 No
            {
                get { return _No; }
                set { _No = value; RaisePropertyChanged("No"); }
            }

            private string _Memo = "";
            public string Memo
            {
                get { return _Memo; }
                set { _Memo = value; RaisePropertyChanged("Memo"); }
            }

            private bool _Data = false;
            public bool Data
            {
                get { return _Data; }
                set { _Data = value; RaisePropertyChanged("Data"); }
            }

            /// <summary>
            /// Writes the backing field directly, so Data becomes false without raising
            /// PropertyChanged; No and Memo are kept.
            /// </summary>
            public void Clear()
            {
                _Data = false;
            }

            #region クラス共通 [INotifyPropertyChanged]
            /// <summary>
            /// Same event and helper pattern as the other classes.
            /// </summary>
            [field: NonSerialized]  //付けないとエラーが出る
            public event PropertyChangedEventHandler PropertyChanged;
            //C# 5.0からCallerMemberNameを指定すると、メンバ名が取れる
            private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private void OnPropertyChanged(String name)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            #endregion
        }

        public partial class EtherOutputDataClass : INotifyPropertyChanged
        {
            /// <summary>
            /// Each setter in this class stores to its backing field and raises PropertyChanged
            /// with the property name on every assignment, equal or not.
            /// </summary>
            public bool OneOrMulti
            {
                get { return _OneOrMulti; }
                set { _OneOrMulti = value; RaisePropertyChanged("OneOrMulti"); }
            }

            public int ID
            {
                get { return _ID; }
                set { _ID = value; RaisePropertyChanged("ID"); }
            }

            public ObservableCollection<EtherOutputClass> Ether
            {
                get { return _Ether; }
                set { _Ether = value; RaisePropertyChanged("Ether"); }
            }

            public ObservableCollection<EtherOutputClass> Out
            {
                get { return _Out; }
                set { _Out = value; RaisePropertyChanged("Out"); }
            }

            /// <summary>
            /// Nested lists: the outer index selects an inner list and the inner index selects an
            /// EtherOutputClass, so an entry takes two indices, as in Id_Out[1][3]. Replacing an
            /// inner list raises CollectionChanged on the outer collection but no PropertyChanged
            /// for Id_Out; only assigning the outer list does that.
            /// </summary>
            public ObservableCollection<ObservableCollection<EtherOutputClass>> Id_Out
            {
                get { return _Id_Out; }
                set { _Id_Out = value; RaisePropertyChanged("Id_Out"); }
            }

            /// <summary>
            /// Same two-level layout as Id_Out.
            /// </summary>
            public ObservableCollection<ObservableCollection<EtherOutputClass>> MiOX_Id_Out
            {
                get { return _MiOX_Id_Out; }
                set { _MiOX_Id_Out = value; RaisePropertyChanged("MiOX_Id_Out"); }
            }

            public ObservableCollection<EtherOutputClass> MiO_Out
            {
                get { return _MiO_Out; }
                set { _MiO_Out = value; RaisePropertyChanged("MiO_Out"); }
            }

            public bool ONOFF
            {
                get { return _ONOFF; }
                set { _ONOFF = value; RaisePropertyChanged("ONOFF"); }
            }
        }
    }
}
