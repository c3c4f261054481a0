/*
 * Defines, inside the partial Common class, the data classes behind special functions: a
 * FunctionClass base with its type and on/off enums, plus lamp, sound and log-output subclasses.
 * Each subclass constructor stamps its FunctionType with the matching FunctionTypeList number,
 * sets the on/off default, resets its fields through Clear and fills its ColorData list. Bound
 * ICommand objects drive the UI. The output commanders copy the bound EtherOutputDataClass into a
 * working copy and load the current selection into a selection model. They then show a modal
 * picker and write the copy back only when the dialog is accepted. Most commands read and write
 * shared state in MotoData.m_CommonData, including the controller list, the displayed tab number
 * and the shared selection models.
 */
using AForge.Video.DirectShow;
using Microsoft.WindowsAPICodePack.Dialogs;
using NAudio.Wave;
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Net.Mime;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Serialization;
using WPF = System.Windows.Controls;

//******************************************************
//
// 特殊機能データクラス
//
//******************************************************
namespace JalneZo
{
    public partial class Common
    {
        //***************************
        //
        // 各機能クラス
        //
        //***************************
        public partial class FunctionClass : INotifyPropertyChanged
        {
            ///機能のID番号
            public enum FunctionTypeList
            {
                /// <summary>
                /// Non is -1 so it sits outside the range of real function numbers 0 to 23; the
                /// subclass constructors below assign these numbers directly as integers (Lamp 5,
                /// Sound 7, Logout 1).
                /// </summary>
                Non = -1,
                Mail = 0,
                Logout = 1,
                Alert = 2,
                CalendarTimer = 3,
                Button = 4,
                Lamp = 5,
                OnOff = 6,
                Sound = 7,
                Video = 8,
                Picture = 9,
                Barcode = 10,
                SignalOut = 11,
                PowerPoint = 12,
                Macro = 13,
                CtMemory = 14,
                MemoryCt = 15,
                Start = 16,
                ConToExcel = 17,
                ExcelToCon = 18,
                Safie = 19,
                Display = 20,
                EtherWrite = 21,
                Pdf = 22,
                Enter = 23,
            };

            ///ONOFF
            public enum ONOFFNo
            {
                /// <summary>
                /// Non is -1 for the same reason; ON is 0 and OFF is 1, which is why the sound and
                /// log-output constructors set ONOFFData to 0 and the lamp constructor sets it to
                /// -1.
                /// </summary>
                Non = -1,
                ON = 0,
                OFF = 1,
            };

            //出力設定の表示
            private partial class OUTDispCommander : ICommand
            {
                /// <summary>
                /// Opens the single-output picker for the EtherOutputDataClass passed as parameter.
                /// Work is done on a copy, so cancelling the dialog leaves the parameter's flags
                /// unchanged. At most one flag is set in the copy when the dialog is accepted.
                /// </summary>
                public void Execute(object parameter)
                {
                    Common.SelItemMoveClass_OUTPUT sel = new SelItemMoveClass_OUTPUT();

                    // The controller shown on the current tab decides which selection model and
                    // window are used. Type value 0 is handled the same way as EldaRa.
                    if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.SiO || MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        // Working copy: DataIn fills it from the parameter, and it is only copied
                        // back after an accepted dialog.
                        Common.EtherOutputDataClass temp = new EtherOutputDataClass();
                        temp.DataIn((Common.EtherOutputDataClass)parameter);
                        // Finds the first set Ether flag; a set Out flag found by the next loop
                        // overrides it, because that loop resets EtherNo to -1.
                        for (int i = 0; i < temp.Ether.Count; i++)
                        {
                            if (temp.Ether[i].Data == true)
                            {
                                sel.EtherNo = i;
                                sel.OUTNo = -1;
                                break;
                            }
                        }

                        // Example: Ether[2] and Out[0] both set gives EtherNo -1 and OUTNo 0, so
                        // the Out selection wins.
                        for (int i = 0; i < temp.Out.Count; i++)
                        {
                            if (temp.Out[i].Data == true)
                            {
                                sel.EtherNo = -1;
                                sel.OUTNo = i;
                                break;
                            }
                        }


                        // The window receives the controller type so it can match the controller;
                        // here it binds to the local sel object, not the shared selection model.
                        JalneZo.Wins.OutputItemWindow wind = new Wins.OutputItemWindow(MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType);
                        wind.DataContext = sel;
                        wind.ShowDialog();
                        // DialogResult is read through Value, so the dialog is expected to close
                        // with true or false set.
                        if (wind.DialogResult.Value == true)
                        {
                            // Clears every Ether and Out flag first, so that only the one item
                            // picked in the dialog ends up set.
                            for (int i = 0; i < temp.Ether.Count; i++)
                            {
                                temp.Ether[i].Data = false;
                            }
                            for (int i = 0; i < temp.Out.Count; i++)
                            {
                                if (temp.Out[i].Data == true)
                                {
                                    temp.Out[i].Data = false;
                                }
                            }
                            // Ether has priority; if neither index is 0 or more, all flags stay
                            // cleared and the output is effectively deselected.
                            if(sel.EtherNo >=0)
                            {
                                temp.Ether[sel.EtherNo].Data = true;
                            }
                            else if (sel.OUTNo >= 0)
                            {
                                temp.Out[sel.OUTNo].Data = true;
                            }

                            ((Common.EtherOutputDataClass)parameter).DataIn(temp);
                        }
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        // The MiOX branch binds the shared SelItemMoveClass_OUTPUT model instead
                        // of a new object, so that model must be fully reset before each use, as
                        // done below.
                        Common.EtherOutputDataClass temp = new EtherOutputDataClass();
                        temp.DataIn((Common.EtherOutputDataClass)parameter);

                        // Hides every MiOCheckTab entry before the current selection is loaded.
                        for (int j = 0; j < MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOCheckTab.Count(); j++)
                        {
                            MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOCheckTab[j].Vis = false;
                        }
                        // Resets the shared selection to "nothing chosen": ID_No 0 means no ID
                        // group, and -1 means no index for the other fields.
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.ID_No = 0;
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo = -1;
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.OUTNo = -1;
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOOutNo = -1;
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT = -1;
                        // Takes the first set Ether flag; a set MiOX_Id_Out flag found afterwards
                        // overrides it.
                        for (int i = 0; i < temp.Ether.Count; i++)
                        {
                            if (temp.Ether[i].Data == true)
                            {
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo = i;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.OUTNo = -1;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOOutNo = -1;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT = -1;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.ID_No = 0;
                                break;
                            }
                        }

                        //OUT
                        for (int j = 0; j < temp.MiOX_Id_Out.Count; j++)
                        {
                            // ID_No stores the group index plus one, so 0 can mean no group.
                            // Example: MiOX_Id_Out[1][3] set gives ID_No 2 and Id_OUT 3. The break
                            // only leaves the inner loop, so a later group with a set flag
                            // overrides an earlier one.
                            for (int k = 0; k < temp.MiOX_Id_Out[j].Count; k++)
                            {
                                if (temp.MiOX_Id_Out[j][k].Data == true)
                                {
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo = -1;
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.OUTNo = -1;
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOOutNo = -1;
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT = k;
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.ID_No = j+1;
                                    break;
                                }
                            }

                        }
                        // Called after the selection indices are loaded and before the window is
                        // shown, so the window opens with the headers refreshed for this
                        // selection.
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.TabHeaderTextChange();


                        JalneZo.Wins.OutputItemWindow wind = new Wins.OutputItemWindow(MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType);
                        wind.DataContext = MotoData.m_CommonData.SelItemMoveClass_OUTPUT;
                        wind.ShowDialog();
                        // On acceptance, Ether and MiOX_Id_Out flags are cleared, and then one
                        // flag is set from the selection that the window left in the shared model.
                        if (wind.DialogResult.Value == true)
                        {
                            for (int i = 0; i < temp.Ether.Count; i++)
                            {
                                temp.Ether[i].Data = false;
                            }
                            for (int j = 0; j < temp.MiOX_Id_Out.Count; j++)
                            {
                                for (int k = 0; k < temp.MiOX_Id_Out[j].Count; k++)
                                {
                                    temp.MiOX_Id_Out[j][k].Data = false;
                                }
                            }


                            // Ether wins over an ID output. The ID output is addressed as
                            // [ID_No-1][Id_OUT], undoing the plus-one stored during loading.
                            if (MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo >=0)
                            {
                                temp.Ether[MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo].Data = true;
                            }
                            else if (MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT >=0)
                            {
                                temp.MiOX_Id_Out[MotoData.m_CommonData.SelItemMoveClass_OUTPUT.ID_No-1][MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT].Data = true;
                            }

                            ((Common.EtherOutputDataClass)parameter).DataIn(temp);
                        }
                    }
                    else
                    {
                        // Any other controller type uses the same shared model and reads the
                        // Ether, MiO_Out and Id_Out lists.
                        Common.EtherOutputDataClass temp = new EtherOutputDataClass();
                        temp.DataIn((Common.EtherOutputDataClass)parameter);
                        // Full reset of the shared selection, as in the MiOX branch, because the
                        // model keeps whatever the last dialog left in it.
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.ID_No = 0;
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo = -1;
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.OUTNo = -1;
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOOutNo = -1;
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT = -1;
                        // The scans run in the order Ether, MiO_Out, Id_Out, and each match clears
                        // the other indices. The last list with a set flag decides the loaded
                        // selection.
                        for (int i = 0; i < temp.Ether.Count; i++)
                        {
                            if (temp.Ether[i].Data == true)
                            {
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo = i;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.OUTNo = -1;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOOutNo = -1;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT = -1;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.ID_No = 0;
                                break;
                            }
                        }
                        // MiOOutNo holds the plain index into MiO_Out; ID_No stays 0 because no ID
                        // group is involved.
                        for (int i = 0; i < temp.MiO_Out.Count; i++)
                        {
                            if (temp.MiO_Out[i].Data == true)
                            {
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo = -1;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.OUTNo = -1;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOOutNo = i;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT = -1;
                                MotoData.m_CommonData.SelItemMoveClass_OUTPUT.ID_No = 0;
                                break;
                            }
                        }
                        //OUT
                        for (int j = 0; j < temp.Id_Out.Count; j++)
                        {
                            // Same plus-one group numbering as the MiOX branch. Example:
                            // Id_Out[0][5] set gives ID_No 1 and Id_OUT 5.
                            for (int k = 0; k < temp.Id_Out[j].Count; k++)
                            {
                                if (temp.Id_Out[j][k].Data == true)
                                {
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo = -1;
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.OUTNo = -1;
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOOutNo = -1;
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT = k;
                                    MotoData.m_CommonData.SelItemMoveClass_OUTPUT.ID_No = j+1;
                                    break;
                                }
                            }

                        }


                        JalneZo.Wins.OutputItemWindow wind = new Wins.OutputItemWindow(MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType);
                        wind.DataContext = MotoData.m_CommonData.SelItemMoveClass_OUTPUT;
                        wind.ShowDialog();
                        // On acceptance, all four flag lists in the copy are cleared before the
                        // chosen one is set.
                        if (wind.DialogResult.Value == true)
                        {
                            for (int i = 0; i < temp.Ether.Count; i++)
                            {
                                temp.Ether[i].Data = false;
                            }
                            for (int i = 0; i < temp.Out.Count; i++)
                            {
                                if (temp.Out[i].Data == true)
                                {
                                    temp.Out[i].Data = false;
                                }
                            }
                            for (int i = 0; i < temp.MiO_Out.Count; i++)
                            {
                                if (temp.MiO_Out[i].Data == true)
                                {
                                    temp.MiO_Out[i].Data = false;
                                }
                            }
                            for (int j = 0; j < temp.Id_Out.Count; j++)
                            {
                                for (int k = 0; k < temp.Id_Out[j].Count; k++)
                                {
                                    temp.Id_Out[j][k].Data = false;
                                }
                            }

                            // Priority when writing back is Ether, then OUTNo, then MiOOutNo, then
                            // Id_OUT. The first index that is 0 or more is used, and the others
                            // are ignored.
                            if (MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo >=0)
                            {
                                temp.Ether[MotoData.m_CommonData.SelItemMoveClass_OUTPUT.EtherNo].Data = true;
                            }
                            else if (MotoData.m_CommonData.SelItemMoveClass_OUTPUT.OUTNo >= 0)
                            {
                                temp.Out[MotoData.m_CommonData.SelItemMoveClass_OUTPUT.OUTNo].Data = true;
                            }
                            else if (MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOOutNo >= 0)
                            {
                                temp.MiO_Out[MotoData.m_CommonData.SelItemMoveClass_OUTPUT.MiOOutNo].Data = true;
                            }
                            else if (MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT >= 0)
                            {
                                // ID_No is at least 1 whenever Id_OUT was set by the loading loop,
                                // so ID_No-1 is a valid group index in that case.
                                temp.Id_Out[MotoData.m_CommonData.SelItemMoveClass_OUTPUT.ID_No-1][MotoData.m_CommonData.SelItemMoveClass_OUTPUT.Id_OUT].Data = true;
                            }

                            ((Common.EtherOutputDataClass)parameter).DataIn(temp);
                        }
                    }
                }
            }
            //マルチ用出力設定の表示
            private class MultiOUTDispCommander : ICommand
            {
                /// <summary>
                /// Always executable; CanExecuteChanged is declared for the interface but never
                /// raised here.
                /// </summary>
                public bool CanExecute(object parameter)
                {
                    return true;
                }

                public event EventHandler CanExecuteChanged;

                public void Execute(object parameter)
                {
                    // Multi-select variant: the window can leave several outputs chosen, and
                    // DataIn_FromSelItem writes them back only when the dialog is accepted.
                    if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.SiO || MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        // EldaRa and type 0 use a fresh selection object each time, so no state is
                        // kept between dialogs.
                        Common.SelItemMoveClass_OUTPUT_Multi sel = new SelItemMoveClass_OUTPUT_Multi();
                        //Ether OUTのチェック確認
                        Common.EtherOutputDataClass temp = new EtherOutputDataClass();
                        // The parameter is copied first and the selection object is filled from
                        // the copy, so the window never edits the parameter directly.
                        temp.DataIn((Common.EtherOutputDataClass)parameter);
                        sel.DataIn(temp);

                        JalneZo.Wins.OutputItemWindow_Multi wnd = new Wins.OutputItemWindow_Multi(MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType);

                        wnd.DataContext = sel;
                        wnd.ShowDialog();
                        if (wnd.DialogResult.Value == true)
                        {
                            //機器選択表示ウィンドウのデータをメイン側にセットします
                            ((Common.EtherOutputDataClass)parameter).DataIn_FromSelItem(sel);
                        }
                    }
                    else
                    {
                        //機器選択表示ウィンドウ用データセット
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT_MultiData.DataIn((Common.EtherOutputDataClass)parameter);


                        // The shared multi-selection model keeps state between dialogs. DataIn
                        // reloads it from the parameter, and ID is then reset to 0 before the
                        // window binds to it.
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT_MultiData.ID = 0;


                        // TabCheckUpdate runs before TabHeaderTextChange, and both run after
                        // DataIn and the ID reset, so they see the freshly loaded data.
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT_MultiData.TabCheckUpdate();
                        MotoData.m_CommonData.SelItemMoveClass_OUTPUT_MultiData.TabHeaderTextChange();

                        JalneZo.Wins.OutputItemWindow_Multi wnd = new Wins.OutputItemWindow_Multi(MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType);

                        wnd.DataContext = MotoData.m_CommonData.SelItemMoveClass_OUTPUT_MultiData;
                        wnd.ShowDialog();
                        // On cancel nothing is written back, but the shared model keeps the edits
                        // until the next DataIn reloads it.
                        if (wnd.DialogResult.Value == true)
                        {
                            //機器選択表示ウィンドウのデータをメイン側にセットします
                            ((Common.EtherOutputDataClass)parameter).DataIn_FromSelItem(MotoData.m_CommonData.SelItemMoveClass_OUTPUT_MultiData);
                        }
                    }
                }
            }


        }
        //ランプ表示
        public class FuncClass_Lamp : FunctionClass
        {
            ///ランプカラー
            public enum LumpColor
            {
                /// <summary>
                /// Lamp colours by index; OnLump defaults to 0 (赤) and OffLump defaults to 7 (グレー),
                /// the last member.
                /// </summary>
                赤 = 0,
                緑 = 1,
                黄色 = 2,
                青 = 3,
                オレンジ = 4,
                水色 = 5,
                紫 = 6,
                グレー = 7,
            };

            //「名前」変更用
            private string title = "";
            public string Title
            {
                get
                {
                    return title;
                }
                set
                {
                    title = value;
                    RaisePropertyChanged("Title");
                }
            }

            /// <summary>
            /// Colour index used for the lamp's on state, as a LumpColor number.
            /// </summary>
            private int _OnLump = 0;
            public int OnLump
            {
                get
                {
                    return _OnLump;
                }
                set
                {
                    _OnLump = value;
                    RaisePropertyChanged("OnLump");
                }
            }
            /// <summary>
            /// Colour index for the off state; Clear resets it to 7.
            /// </summary>
            private int _OffLump = 7;
            public int OffLump
            {
                get
                {
                    return _OffLump;
                }
                set
                {
                    _OffLump = value;
                    RaisePropertyChanged("OffLump");
                }
            }


            // ランプ表示窓
            private JalneZo.Themes.CustomControls.Function_Window.Func_Window _LampWin = null;
            /// <summary>
            /// The lamp's window, created on first show and then kept, so later shows reuse the
            /// same window.
            /// </summary>
            public JalneZo.Themes.CustomControls.Function_Window.Func_Window LampWin
            {
                get
                {
                    return _LampWin;
                }
                set
                {
                    _LampWin = value;
                    RaisePropertyChanged("LampWin");
                }
            }
            //ランプ名の表示
            public ICommand CommandLampShow { get; private set; } = new LampShowCommander();
            /// <summary>
            /// Shows the lamp window for the FuncClass_Lamp passed as parameter, bound to that
            /// function's entry in the controller list.
            /// </summary>
            private class LampShowCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }

                public event EventHandler CanExecuteChanged;

                public void Execute(object parameter)
                {

                    // The function is looked up by its GUID; a ContNo or Func of -1 means it was
                    // not found, and then nothing is shown.
                    Common.ControllerAndFuncNo temp = Common.GetFunction(((FuncClass_Lamp)parameter).FunctionGuid);
                    if (temp.ContNo != -1 && temp.Func != -1)
                    {
                        // On first show, a zero width and height in WinLocation mean no saved
                        // position, so the window is centred on its owner; otherwise the saved
                        // position is applied.
                        if (((FuncClass_Lamp)parameter).LampWin == null)
                        {
                            ((FuncClass_Lamp)parameter).LampWin = new JalneZo.Themes.CustomControls.Function_Window.Func_Window();
                            if(((FuncClass_Lamp)parameter).WinLocation.Width ==0 &&((FuncClass_Lamp)parameter).WinLocation.Height == 0)
                                ((FuncClass_Lamp)parameter).LampWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            else
                                CommonData.WindowLocationRead(((FuncClass_Lamp)parameter).WinLocation, ((FuncClass_Lamp)parameter).LampWin);
                        }
                        else
                        {
                            // When the window already exists, the saved position is re-applied
                            // only if both width and height are non-zero.
                            if (((FuncClass_Lamp)parameter).WinLocation.Width != 0 && ((FuncClass_Lamp)parameter).WinLocation.Height != 0)
                                CommonData.WindowLocationRead(((FuncClass_Lamp)parameter).WinLocation, ((FuncClass_Lamp)parameter).LampWin);
                        }

                        ((FuncClass_Lamp)parameter).LampWin.DataContext = MotoData.m_CommonData.lstCtrlData[temp.ContNo].FunctionData[temp.Func];
                        ((FuncClass_Lamp)parameter).LampWin.Show();
                    }
                }
            }
            public FuncClass_Lamp()
                : base()

            {
                // 5 is FunctionTypeList.Lamp, and -1 is ONOFFNo.Non, so a lamp starts with no
                // on/off state.
                FunctionType = 5;
                IO_ONOFFClass.ONOFFData = -1;
                Clear();

            }
            //テーブルクリア
            public void Clear()
            {
                // Writes the backing field, so no change notification is raised for Title here;
                // OnLump and OffLump go through their setters and do notify.
                title = App.GetWord("ランプ名");
                OnLump = 0;
                OffLump = 7;
                // Each call to Clear appends three more ColorData entries; it does not reset the
                // list.
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
            }
            public override FunctionClass Copy()
            {
                // base.Copy is expected to return a FuncClass_Lamp so the cast succeeds; the
                // lamp-specific values are then copied over it through the notifying setters.
                // LampWin is not copied.
                FuncClass_Lamp temp = (FuncClass_Lamp)base.Copy();
                temp.Title = this.Title;
                temp.OnLump = this.OnLump;
                temp.OffLump = this.OffLump;
                return temp;
            }


        }
        public class FuncClass_Sound : FunctionClass
        {

            /// <summary>
            /// Index of the built-in sound to play: 0 to 6 select sound01 to sound07.
            /// </summary>
            private int _SoundNo = 0;
            public int SoundNo
            {
                get
                {
                    return _SoundNo;
                }
                set
                {
                    _SoundNo = value;
                    RaisePropertyChanged("SoundNo");
                }
            }

            public ICommand CommandSound { get; private set; } = new SoundCommander();
            private class SoundCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }

                public event EventHandler CanExecuteChanged;

                public void Execute(object parameter)
                {

                    ((FuncClass_Sound)parameter).SoundPlay();
                }
            }
            public FuncClass_Sound()
                : base()

            {
                // 7 is FunctionTypeList.Sound and 0 is ONOFFNo.ON.
                FunctionType = 7;
                IO_ONOFFClass.ONOFFData = 0;
                Clear();
                // ColorData entries are added in the constructor, after Clear, so calling Clear
                // later does not add more.
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
            }
            //テーブルクリア
            public void Clear()
            {
                SoundNo = 0;

            }
            public override FunctionClass Copy()
            {
                FuncClass_Sound temp = (FuncClass_Sound)base.Copy();
                temp.SoundNo = this.SoundNo;


                return temp;
            }
            // 音声再生
            public void SoundPlay()
            {
                Stream st=null;
                // Example: SoundNo 3 plays sound04. Any value outside 0 to 6 leaves st null, so
                // nothing plays and no error is raised.
                switch (SoundNo)
                {
                    case 0: st = Properties.Resources.sound01; break;
                    case 1: st = Properties.Resources.sound02; break;
                    case 2: st = Properties.Resources.sound03; break;
                    case 3: st = Properties.Resources.sound04; break;
                    case 4: st = Properties.Resources.sound05; break;
                    case 5: st = Properties.Resources.sound06; break;
                    case 6: st = Properties.Resources.sound07; break;
                }
                if (st != null)
                {
                    // SoundPlayer.Play returns without waiting for playback to finish; a new
                    // player is created on each call.
                    System.Media.SoundPlayer p = new System.Media.SoundPlayer(st);
                    p.Play();
                    
                }
            }

        }

        //LogOut用
        public partial class FuncClass_LogOut : FunctionClass
        {
            /// <summary>
            /// Replaced wholesale by the setter, but Copy fills an existing instance through In
            /// instead.
            /// </summary>
            private LogItemClass logItemClass = new LogItemClass();
            public LogItemClass LogItem
            {
                get
                {
                    return logItemClass;
                }
                set
                {
                    logItemClass = value;
                    RaisePropertyChanged("LogItem");
                }
            }

            //string ログの保存先のフルパス
            private string _FilePath;
            public string FilePath
            {
                get
                {
                    return _FilePath;
                }
                set
                {
                    _FilePath = value;
                    RaisePropertyChanged("FilePath");
                }
            }

            //int ログの保存先の番目
            private int _FileNo;
            public int FileNo
            {
                get
                {
                    return _FileNo;
                }
                set
                {
                    _FileNo = value;
                    RaisePropertyChanged("FileNo");
                }
            }


            /// <summary>
            /// Index into MotoData.m_CommonData.FileGenerateData. Setting it also refreshes
            /// FileIndexData with the entry at that index.
            /// </summary>
            private int _FileIndex = 0;
            public int FileIndex
            {
                get
                {
                    return _FileIndex;
                }
                set
                {
                    _FileIndex = value;
                    RaisePropertyChanged("FileIndex");
                    // The lookup happens after the new index is stored and announced, so an index
                    // outside the list throws after FileIndex has already changed.
                    FileIndexData = MotoData.m_CommonData.FileGenerateData[_FileIndex];
                }
            }
            private CsvWindow _csvWindow;
            public CsvWindow csvWindow
            {
                get
                {
                    return _csvWindow;
                }
                set
                {
                    _csvWindow = value;
                    RaisePropertyChanged("csvWindow");
                }
            }
            private FileGenerateClass _FileIndexData;
            public FileGenerateClass FileIndexData
            {
                get
                {
                    return _FileIndexData;
                }
                set
                {
                    _FileIndexData = value;
                    RaisePropertyChanged("FileIndexData");
                }
            }
            //Item表示
            public ICommand CommandItemDisp { get; private set; } = new ItemDispCommander();

            public ICommand CommandFileSetting { get; private set; } = new FileSettingCommander();

            public ICommand CommandFileNoSetting { get; private set; } = new FileNoSettingCommander();

            //文字出力モニタ表示
            public ICommand CommandMonitorDisp { get; private set; } = new MonitorDispCommander();

            //LogOut用
            public FuncClass_LogOut()
                : base()

            {
                FunctionType = 1;
                IO_ONOFFClass.ONOFFData = 0;
                // Reads entry 0 of FileGenerateData, so that list must already hold at least one
                // entry when a log-output function is constructed.
                _FileIndexData = MotoData.m_CommonData.FileGenerateData[_FileIndex];
                Clear();
                // Log output keeps seven ColorData entries, while the lamp and sound functions add
                // three each.
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
                ColorData.Add(new ErrorDispClass());
            }
            //テーブルクリア
            public void Clear()
            {
                // Resets the path only. FileIndexData is reloaded for the current FileIndex, which
                // is not itself reset.
                FilePath = "";
                FileIndexData = MotoData.m_CommonData.FileGenerateData[_FileIndex];
            }



            public override FunctionClass Copy()
            {
                FuncClass_LogOut temp = (FuncClass_LogOut)base.Copy();
                // Copies the values into the copy's existing LogItem rather than sharing this
                // instance's object.
                temp.LogItem.In(LogItem);
                temp.FilePath = this.FilePath;
                temp.FileNo = this.FileNo;
                // Assigned last through the setter, so the copy's FileIndexData is looked up again
                // from FileGenerateData for the same index.
                temp.FileIndex = this.FileIndex;

                return temp;
            }

        }




    }
}
