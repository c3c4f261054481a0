/*
 * Keeps output selections as fixed-size grids of boolean entries and moves them between instances,
 * the multi-select model, live IO snapshots and tab-separated text. EtherOutputDataClass holds
 * five groups: 64 Ether, 16 Out, 2 MiO_Out, 8×16 Id_Out and 16×16 MiOX_Id_Out. It copies, merges
 * and compares these groups, and packs each one into a decimal bitmask field. IO_ONOFFClass pairs
 * a DropDownItemParam with an integer ON/OFF code and stores them as six tab-separated fields.
 * SelItemSelectedClass turns those stored fields into its own Type, No, ONOFF and ID values and
 * back again. Through Update_ToMove and Update_ToSelected it mirrors the choice into a
 * SelItemMoveClass, whose setters each call Update with their own index 0–7, and every class
 * raises PropertyChanged so bindings refresh.
 */
using System;
using System.IO;

using System.Collections.ObjectModel;

using System.ComponentModel;
using System.Windows;


namespace JalneZo
{
    public partial class Common:INotifyPropertyChanged
    {
        public partial class EtherOutputDataClass : INotifyPropertyChanged
        {
            private bool _OneOrMulti = false;
            /// <summary>
            /// Filled with exactly 64 entries by the constructor; SaveValue packs all of them into
            /// one 64-bit mask, so the count cannot grow past 64 without breaking that format.
            /// </summary>
            private ObservableCollection<EtherOutputClass> _Ether = new ObservableCollection<EtherOutputClass>();
            private ObservableCollection<EtherOutputClass> _Out = new ObservableCollection<EtherOutputClass>();
            /// <summary>
            /// Eight groups of sixteen entries, indexed [group][position], matching
            /// MiO_ID_Data[group].OUT[position] in Compare_OUT_Now.
            /// </summary>
            private ObservableCollection<ObservableCollection<EtherOutputClass>> _Id_Out = new ObservableCollection<ObservableCollection<EtherOutputClass>>();
            private ObservableCollection<EtherOutputClass> _MiO_Out = new ObservableCollection<EtherOutputClass>();
            /// <summary>
            /// Sixteen groups of sixteen entries, indexed [group][position], matching
            /// MiOX_ID_Data[group].OUT[position] in Compare_OUT_Now.
            /// </summary>
            private ObservableCollection<ObservableCollection<EtherOutputClass>> _MiOX_Id_Out = new ObservableCollection<ObservableCollection<EtherOutputClass>>();

            private int _ID = 0;
            /// <summary>
            /// Copied from the source instance by DataIn through the ONOFF property; the group-only
            /// copy and compare methods leave it alone.
            /// </summary>
            private bool _ONOFF = false;

            public EtherOutputDataClass()
            {
                // The sizes built here (64, 16, 8×16, 2, 16×16) are hard-coded as loop bounds in
                // most methods below, so changing a count here without changing them leads to
                // out-of-range indexing.
                for (int a = 0; a < 64; a++)
                {
                    // No is 1-based: index 0 gets No 1 and index 63 gets No 64.
                    this._Ether.Add(new EtherOutputClass { No = ((ushort)(a + 1)) });
                }
                for (int b = 0; b < 16; b++)
                {
                    this._Out.Add(new EtherOutputClass { No = ((ushort)(b + 1)) });
                }                           
                // Inside each of the eight groups all sixteen entries get the group number d+1 as
                // No, not their own position, so group 3 holds sixteen entries with No 3.
                for (int d = 0; d < 8; d++)                                                       
                {
                    ObservableCollection<EtherOutputClass> unit = new ObservableCollection<EtherOutputClass>();
                    for (int e = 0; e < 16; e++)
                    {
                        unit.Add(new EtherOutputClass { No = ((ushort)(d + 1)) });
                    }
                    this._Id_Out.Add(unit);
                }
                for (int f = 0; f < 2; f++)
                {
                    this._MiO_Out.Add(new EtherOutputClass { No = ((ushort)(f + 1)) });
                }
                // As with Id_Out, each entry takes its group number (1–16) as No rather than its
                // position.
                for (int d = 0; d < 16; d++)
                {
                    ObservableCollection<EtherOutputClass> unit = new ObservableCollection<EtherOutputClass>();
                    for (int e = 0; e < 16; e++)
                    {
                        unit.Add(new EtherOutputClass { No = ((ushort)(d + 1)) });
                    }
                    this._MiOX_Id_Out.Add(unit);
                }
            }           
            /// <summary>
            /// Returns true as soon as any entry in any of the five groups has Data set, and false
            /// only after all 64+16+128+2+256 entries were seen unset; unlike OUT_Ari it also
            /// counts Ether entries.
            /// </summary>
            public bool Data_Ari_Check()
            {
                for (int a = 0; a < 64; a++)
                {
                    if (this.Ether[a].Data == true)
                    {
                        return true;
                    }
                }
                for (int a = 0; a < 16; a++)
                {
                    if (this.Out[a].Data == true)
                    {
                        return true;
                    }
                }
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (this.Id_Out[a][b].Data == true)
                        {
                            return true;
                        }
                    }
                }
                for (int a = 0; a < 2; a++)
                {
                    if (this.MiO_Out[a].Data == true)
                    {
                        return true;
                    }
                }
                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (this._MiOX_Id_Out[a][b].Data == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// Changes no data; it only raises change notifications for all five collections, so
            /// bindings re-read them after their entries were edited elsewhere.
            /// </summary>
            public void UpdateMemo()
            {
                RaisePropertyChanged("Ether");
                RaisePropertyChanged("Out");
                RaisePropertyChanged("Id_Out");
                RaisePropertyChanged("MiO_Out");
				RaisePropertyChanged("MiOX_Id_Out");
			}
            /// <summary>
            /// Resets each entry through its own Clear; unlike the copy methods it raises no
            /// notification and leaves ONOFF unchanged.
            /// </summary>
            public void Clear()
            {
                for (int a = 0; a < 64; a++)
                {
                    this._Ether[a].Clear();
                }
                for (int a = 0; a < 16; a++)
                {
                    this._Out[a].Clear();
                }
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        this._Id_Out[a][b].Clear();
                    }
                }
                for (int a = 0; a < 2; a++)
                {
                    this._MiO_Out[a].Clear();
                }
                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        this._MiOX_Id_Out[a][b].Clear();
                    }
                }
            }

            /// <summary>
            /// Copies only the Data flag of each entry (not No and not the entry objects), so this
            /// instance keeps its own entries while their values match temp; temp must have at
            /// least the same group sizes. ONOFF is copied too, and then all five collections are
            /// announced.
            /// </summary>
            public void DataIn(EtherOutputDataClass temp)
            {
                for (int a = 0; a < 64; a++)
                {
                    this.Ether[a].Data = temp.Ether[a].Data;
                }
                for (int a = 0; a < 16; a++)
                {
                    this.Out[a].Data = temp.Out[a].Data;
                }
                for (int a = 0; a < 2; a++)
                {
                    this.MiO_Out[a].Data = temp.MiO_Out[a].Data;
                }
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        this.Id_Out[a][b].Data = temp.Id_Out[a][b].Data;
                    }
                }
                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        this.MiOX_Id_Out[a][b].Data = temp.MiOX_Id_Out[a][b].Data;
                    }
                }

                this.ONOFF = temp.ONOFF;

                RaisePropertyChanged("Ether");
                RaisePropertyChanged("Out");
                RaisePropertyChanged("Id_Out");
                RaisePropertyChanged("MiO_Out");
				RaisePropertyChanged("MiOX_Id_Out");
			}
            /// <summary>
            /// Copies only the 64 Ether flags; together with DataIn_OUT it covers everything DataIn
            /// copies except ONOFF.
            /// </summary>
            public void DataIn_Ether(EtherOutputDataClass temp)
            {
                for (int a = 0; a < 64; a++)
                {
                    this.Ether[a].Data = temp.Ether[a].Data;
                }
                RaisePropertyChanged("Ether");
			}
            /// <summary>
            /// Copies the four non-Ether groups (Out, MiO_Out, Id_Out, MiOX_Id_Out) and leaves
            /// Ether and ONOFF untouched, raising notifications only for those four collections.
            /// </summary>
            public void DataIn_OUT(EtherOutputDataClass temp)
            {
                for (int a = 0; a < 16; a++)
                {
                    this.Out[a].Data = temp.Out[a].Data;
                }
                for (int a = 0; a < 2; a++)
                {
                    this.MiO_Out[a].Data = temp.MiO_Out[a].Data;
                }
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        this.Id_Out[a][b].Data = temp.Id_Out[a][b].Data;
                    }
                }
                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        this.MiOX_Id_Out[a][b].Data = temp.MiOX_Id_Out[a][b].Data;
                    }
                }

                RaisePropertyChanged("Out");
                RaisePropertyChanged("Id_Out");
                RaisePropertyChanged("MiO_Out");
				RaisePropertyChanged("MiOX_Id_Out");
			}

            /// <summary>
            /// Compares entry by entry and returns false at the first Data mismatch; equal flags in
            /// all 64 positions give true.
            /// </summary>
            public bool Compare_Ether(EtherOutputDataClass temp)
            {
                for (int a = 0; a < 64; a++)
                {
                    if (this.Ether[a].Data != temp.Ether[a].Data)
                    {
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Same element-wise check over the four non-Ether groups that DataIn_OUT copies; Ether
            /// and ONOFF are not compared.
            /// </summary>
            public bool Compare_OUT(EtherOutputDataClass temp)
            {
                for (int a = 0; a < 16; a++)
                {
                    if (this.Out[a].Data != temp.Out[a].Data)
                    {
                        return false;
                    }
                }
                for (int a = 0; a < 2; a++)
                {
                    if (this.MiO_Out[a].Data != temp.MiO_Out[a].Data)
                    {
                        return false;
                    }
                }
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (this.Id_Out[a][b].Data != temp.Id_Out[a][b].Data)
                        {
                            return false;
                        }
                    }
                }
                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (this.MiOX_Id_Out[a][b].Data != temp.MiOX_Id_Out[a][b].Data)
                        {
                            return false;
                        }
                    }
                }


                return true;
            }
            /// <summary>
            /// One-directional check against a live IO snapshot: only outputs selected here must be
            /// on in temp, and extra outputs on in temp are ignored. Example: Out[3].Data true with
            /// temp.SiO_Data.OUT[3].IO false gives false, while Out[3].Data false with that IO true
            /// does not affect the result. Ether is not checked.
            /// </summary>
            public bool Compare_OUT_Now(All_IO_Data temp)
            {
                for (int a = 0; a < 16; a++)
                {
                    if (this.Out[a].Data == true)
                    {
                        if (temp.SiO_Data.OUT[a].IO == false)
                        {
                            return false;
                        }
                    }
                }
                for (int a = 0; a < 2; a++)
                {
                    if (this.MiO_Out[a].Data == true)
                    {
                        if (temp.MiO_OUT[a].IO == false)
                        {
                            return false;
                        }
                    }
                }
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (this.Id_Out[a][b].Data == true)
                        {
                            // Id_Out[a][b] is paired with temp.MiO_ID_Data[a].OUT[b], so temp
                            // needs at least 8 groups of 16 outputs there.
                            if (temp.MiO_ID_Data[a].OUT[b].IO == false)
                            {
                                return false;
                            }
                        }
                    }
                }

                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (this.MiOX_Id_Out[a][b].Data == true)
                        {
                            // MiOX_Id_Out[a][b] is paired with temp.MiOX_ID_Data[a].OUT[b], so
                            // temp needs at least 16 groups of 16 outputs there.
                            if (temp.MiOX_ID_Data[a].OUT[b].IO == false)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            /// <summary>
            /// True when any non-Ether output is selected; Ether entries are ignored here, which is
            /// what separates it from Data_Ari_Check.
            /// </summary>
            public bool OUT_Ari()
            {
                for (int a = 0; a < this.Out.Count; a++)
                {
                    if (this.Out[a].Data == true)
                    {
                        return true;
                    }
                }
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (this._Id_Out[a][b].Data == true)
                        {
                            return true;
                        }
                    }
                }
                for (int a = 0; a < 2; a++)
                {
                    if (this._MiO_Out[a].Data == true)
                    {
                        return true;
                    }
                }
                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (this._MiOX_Id_Out[a][b].Data == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// OR-merges temp into this instance: only true flags are copied, so nothing set here
            /// is ever cleared. Example: this Out[0] true and temp Out[0] false stays true; this
            /// false and temp true becomes true. ONOFF is not touched.
            /// </summary>
            public void DataIn_Plus(EtherOutputDataClass temp)
            {
                for (int a = 0; a < 64; a++)
                {
                    if (temp.Ether[a].Data == true)
                    {
                        this.Ether[a].Data = temp.Ether[a].Data;
                    }
                }
                for (int a = 0; a < 16; a++)
                {
                    if (temp.Out[a].Data == true)
                    {
                        this.Out[a].Data = temp.Out[a].Data;
                    }
                }
                for (int a = 0; a < 2; a++)
                {
                    if (temp.MiO_Out[a].Data == true)
                    {
                        this.MiO_Out[a].Data = temp.MiO_Out[a].Data;
                    }
                }
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (temp.Id_Out[a][b].Data == true)
                        {
                            this.Id_Out[a][b].Data = temp.Id_Out[a][b].Data;
                        }
                    }
                }
                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        if (temp.MiOX_Id_Out[a][b].Data == true)
                        {
                            this.MiOX_Id_Out[a][b].Data = temp.MiOX_Id_Out[a][b].Data;
                        }
                    }
                }

                RaisePropertyChanged("Ether");
                RaisePropertyChanged("Out");
                RaisePropertyChanged("Id_Out");
                RaisePropertyChanged("MiO_Out");
				RaisePropertyChanged("MiOX_Id_Out");
			}
            /// <summary>
            /// Overwrites every flag with the Check value at the same index of the multi-select
            /// model, so the model's EtherNo, OUTNo, MiOOutNo, ID_Out_No and MiOX_ID_Out_No must
            /// have at least these sizes.
            /// </summary>
            public void DataIn_FromSelItem(SelItemMoveClass_OUTPUT_Multi temp)
            {
                for (int a = 0; a < 64; a++)
                {
                    this.Ether[a].Data = temp.EtherNo[a].Check;
                }
                for (int a = 0; a < 16; a++)
                {
                    this.Out[a].Data = temp.OUTNo[a].Check;
                }
                for (int a = 0; a < 2; a++)
                {
                    this.MiO_Out[a].Data = temp.MiOOutNo[a].Check;
                }
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        this.Id_Out[a][b].Data = temp.ID_Out_No[a].OUT[b].Check;
                    }
                }
                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        this.MiOX_Id_Out[a][b].Data = temp.MiOX_ID_Out_No[a].OUT[b].Check;
                    }
                }
                RaisePropertyChanged("Ether");
                RaisePropertyChanged("Out");
                RaisePropertyChanged("Id_Out");
                RaisePropertyChanged("MiO_Out");
				RaisePropertyChanged("MiOX_Id_Out");
			}

            /// <summary>
            /// 設定データを記憶する。
            /// </summary>
            public void SaveValue(StreamWriter writer, bool Last)
            {
                //SiteOutputデータ圧縮
                ulong etherMask = 0;

                // Entry index a becomes bit a; Convert.ToUInt64(bool) gives 1 or 0. Example: only
                // Ether[0] and Ether[2] set gives 1 | 4 = 5, written as "5\t". With 64 entries the
                // highest shift is 63, which still fits in a ulong.
                for (int a = 0; a < Ether.Count; a++)
                {
                    etherMask = etherMask | (Convert.ToUInt64(Ether[a].Data) << a);
                }
                // Fields are written as decimal text, each followed by a tab, in the order Ether,
                // Out, MiO_Out, the 8 Id_Out masks and the 16 MiOX_Id_Out masks, which is 27
                // fields in all; ReadValue expects exactly this order.
                writer.Write(etherMask.ToString() + "\t");

                //SiteOutputデータ圧縮
                ulong outMask = 0;

                for (int a = 0; a < Out.Count; a++)
                {
                    outMask = outMask | (Convert.ToUInt64(Out[a].Data) << a);
                }
                writer.Write(outMask.ToString() + "\t");

                //SiteOutputデータ圧縮
                ulong mioOutMask = 0;

                for (int a = 0; a < MiO_Out.Count; a++)
                {
                    mioOutMask = mioOutMask | (Convert.ToUInt64(MiO_Out[a].Data) << a);
                }
                writer.Write(mioOutMask.ToString() + "\t");

                //SiteIDOutputデータ圧縮
                for (int a = 0; a < Id_Out.Count; a++)
                {
                    // One mask per group, reset for each group, so Id_Out yields eight separate
                    // fields of up to 16 bits each.
                    ulong idOutMask = 0;

                    for (int b = 0; b < Id_Out[a].Count; b++)
                    {
                        idOutMask = idOutMask | (Convert.ToUInt64(Id_Out[a][b].Data) << b);
                    }
                    writer.Write(idOutMask.ToString() + "\t");
                }
                for (int a = 0; a < MiOX_Id_Out.Count; a++)
                {
                    ulong mioxOutMask = 0;

                    for (int b = 0; b < MiOX_Id_Out[a].Count; b++)
                    {
                        mioxOutMask = mioxOutMask | (Convert.ToUInt64(MiOX_Id_Out[a][b].Data) << b);
                    }
                    // Only the very last MiOX_Id_Out field of a call with Last true ends in CRLF
                    // instead of a tab, which ends the record line; with Last false the caller's
                    // next field follows on the same line.
                    if (Last == true && a == (MiOX_Id_Out.Count - 1))
                    {
                        writer.Write(mioxOutMask.ToString() + "\r\n");
                    }
                    else
                    {
                        writer.Write(mioxOutMask.ToString() + "\t");
                    }
                }
            }
            /// <summary>
            /// Reads the fields written by SaveValue starting at tmp[StartNo]. With Ver110 false
            /// only Ether and Out are read (StartNo and StartNo+1) and the other groups keep their
            /// current values. Bad numeric text makes Convert.ToUInt64 throw, and a short array
            /// throws on indexing. No change notification is raised here.
            /// </summary>
            public void ReadValue(string[] tmp, int StartNo, bool Ver110)
            {
                //データをSiteOutput変数に代入
                ulong etherMask = Convert.ToUInt64(tmp[StartNo]);

                for (int a = 0; a < Ether.Count; a++)
                {
                    // Convert.ToBoolean on the masked ulong is true for any nonzero result.
                    // Example: mask 5 sets entries 0 and 2 and clears all others.
                    Ether[a].Data = Convert.ToBoolean(etherMask & (1ul << a));
                }

                //データをSiteOutput変数に代入
                ulong outMask = Convert.ToUInt64(tmp[StartNo + 1]);

                for (int a = 0; a < Out.Count; a++)
                {
                    Out[a].Data = Convert.ToBoolean(outMask & (1ul << a));
                }

                if (Ver110 == true)
                {
                    //データをSiteOutput変数に代入
                    ulong mioOutMask = Convert.ToUInt64(tmp[StartNo + 2]);

                    for (int a = 0; a < MiO_Out.Count; a++)
                    {
                        MiO_Out[a].Data = Convert.ToBoolean(mioOutMask & (1ul << a));
                    }

                    //データをSiteOutputID変数に代入
                    for (int a = 0; a < Id_Out.Count; a++)
                    {
                        // The +2 skips the Ether and Out fields and a+1 skips the MiO_Out field,
                        // so with StartNo 0 Id_Out[0] reads tmp[3] and Id_Out[7] reads tmp[10].
                        ulong idOutMask = Convert.ToUInt64(tmp[StartNo + 2 + (a + 1)]);

                        for (int b = 0; b < Id_Out[a].Count; b++)
                        {
                            Id_Out[a][b].Data = Convert.ToBoolean(idOutMask & (1ul << b));
                        }
                    }

                    //データをSiteOutputID変数に代入
                    for (int a = 0; a < MiOX_Id_Out.Count; a++)
                    {
                        // Skips Ether, Out, MiO_Out and the Id_Out.Count (8) Id_Out fields; with
                        // StartNo 0 MiOX_Id_Out[0] reads tmp[11] and MiOX_Id_Out[15] reads
                        // tmp[26].
                        ulong mioxOutMask = Convert.ToUInt64(tmp[StartNo + 2 + Id_Out.Count + (a + 1)]);
                        Console.WriteLine(StartNo + 2 + Id_Out.Count + (a + 1));

                        for (int b = 0; b < MiOX_Id_Out[a].Count; b++)
                        {
                            MiOX_Id_Out[a][b].Data = Convert.ToBoolean(mioxOutMask & (1ul << b));
                        }
                    }
                }
            }


            /// <summary>
            /// Calls the subscribed handlers when there are any; the calls in this class pass the
            /// property name explicitly, so the CallerMemberName default is not what they rely on.
            /// </summary>
            private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            //使用されていないMethod.
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(string name)
            {
                if (PropertyChanged == null)
                {
                    return;
                }
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            /// <summary>
            /// Copying the delegate to a local first means a handler removed on another thread
            /// between the null check and the call cannot cause a NullReferenceException.
            /// </summary>
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                var temp = PropertyChanged;
                if (temp != null)
                {
                    temp(this, e);
                }
            }
        }

        /// <summary>
        /// Holds one condition target as a DropDownItemParam plus an integer ON/OFF code. Code 0
        /// reads as ON and any other value as OFF, while SelItemSelectedClass treats -1 as "no
        /// ON/OFF choice". The values round-trip as six tab-separated text fields.
        /// </summary>
        public class IO_ONOFFClass : INotifyPropertyChanged
        {
            private DropDownItemParam _dropDownItemParam = new DropDownItemParam();
            private int _ONOFFdata = 0;
            /// <summary>
            /// A separate boolean flag; it is not derived from or kept in step with ONOFFData.
            /// </summary>
            private bool _ONOFF = false;
			private bool _Match = false;

            public System.Windows.Input.ICommand CommandCondClose { get; private set; } = new CondCloseCommander();

            public DropDownItemParam DropDownItemParamData
            {
                get
                {
                    return _dropDownItemParam;
                }
                set
                {
                    _dropDownItemParam = value;
                    RaisePropertyChanged("DropDownItemParamData");
                }
            }
            public int ONOFFData
            {
                get
                {
                    return _ONOFFdata;
                }
                set
                {
                    _ONOFFdata = value;
                    RaisePropertyChanged("ONOFFData");
                }
            }
            public bool ONOFF
            {
                get
                {
                    return _ONOFF;

                }
                set
                {
                    _ONOFF = value;
                    RaisePropertyChanged("ONOFF");
                }
            }
            public bool MatchFlg
            {
                get
                {
                    return _Match;
                }
                set
                {
                    _Match = value;
                    RaisePropertyChanged("MatchFlg");
                }
            }

            /// <summary>
            /// Resets the drop-down parameters through their own Clear, sets the code to 0 (which
            /// ONOFF_Bool reads as ON) and clears the flag; MatchFlg is left as it is.
            /// </summary>
            public void Clear()
            {
                DropDownItemParamData.Clear();
                ONOFFData = 0;
                ONOFF = false;
            }

            /// <summary>
            /// Only code 0 gives true; every other value, including -1, gives false.
            /// </summary>
            public bool ONOFF_Bool()
            {
                if (ONOFFData == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Same mapping as ONOFF_Bool, expressed as text: 0 gives "ON", anything else gives
            /// "OFF".
            /// </summary>
            public string GetONOFFstring()
            {
                if (ONOFFData == 0)
                {
                    return "ON";
                }
                else
                {
                    return "OFF";
                }
            }

            /// <summary>
            /// Writes six fields in the order CtrlMiOID, CtrlId, Category, SignalId, Guid,
            /// ONOFFData, each ending in a tab and never in a line break, so the caller must write
            /// whatever ends the line.
            /// </summary>
            public void SaveValue(StreamWriter writer)
            {
                writer.Write(DropDownItemParamData.CtrlMiOID.ToString() + "\t");
                writer.Write(DropDownItemParamData.CtrlId.ToString() + "\t");
                writer.Write(DropDownItemParamData.Category.ToString() + "\t");
                writer.Write(DropDownItemParamData.SignalId.ToString() + "\t");
                writer.Write(DropDownItemParamData.Guid + "\t");
                writer.Write(ONOFFData.ToString() + "\t");
            }
            /// <summary>
            /// Reads the six fields written by SaveValue from tmp[StartNo] to tmp[StartNo+5] in the
            /// same order; Guid is kept as the raw string and the four integers throw on
            /// non-numeric text.
            /// </summary>
            public void ReadValue(string[] tmp, int StartNo)
            {
                DropDownItemParamData.CtrlMiOID = Convert.ToInt32(tmp[StartNo]);
                DropDownItemParamData.CtrlId = Convert.ToInt32(tmp[StartNo + 1]);
                DropDownItemParamData.Category = Convert.ToInt32(tmp[StartNo + 2]);
                DropDownItemParamData.SignalId = Convert.ToInt32(tmp[StartNo + 3]);


				DropDownItemParamData.Guid = tmp[StartNo + 4];

                ONOFFData = Convert.ToInt32(tmp[StartNo + 5]);

            }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            private void OnPropertyChanged(string name)
            {
                if (PropertyChanged == null)
                {
                    return;
                }
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                var temp = PropertyChanged;
                if (temp != null)
                {
                    temp(this, e);
                }
            }

            /// <summary>
            /// CanExecute always allows the command, and Execute only writes the parameter to the
            /// console.
            /// </summary>
            private class CondCloseCommander : System.Windows.Input.ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    System.Console.Write(parameter);
                }
            }

        }

        /// <summary>
        /// Describes one selected signal as Type, No, ONOFF and ID plus the controller index CtNo.
        /// It translates between these values, the stored fields of its IO_ONOFFClass (DataToIndex
        /// and IndexToData) and the index set of its SelItemMoveClass (Update_ToMove and
        /// Update_ToSelected).
        /// </summary>
        public class SelItemSelectedClass : INotifyPropertyChanged
        {
            public bool OKEna
            {
                get
                {
                    return _OKEna;
                }
                set
                {
                    _OKEna = value;
                    RaisePropertyChanged("OKEna");
                }
            }
            /// <summary>
            /// Compares references, so assigning the same SiO_IO_Data object again raises no
            /// notification.
            /// </summary>
            public SiO_IO_Data DispData
            {
                get
                {
                    return _DispData;
                }
                set
                {
                    if (_DispData != value)
                    {
                        _DispData = value;
                        RaisePropertyChanged("DispData");
                    }
                }
            }
            public int CtNo
            {
                get
                {
                    return _CtNo;
                }
                set
                {
                    if (_CtNo != value)
                    {
                        _CtNo = value;
                        RaisePropertyChanged("CtNo");
                    }
                }
            }

            /// <summary>
            /// Besides the codes 0–2 listed below, Update_ToMove and Update_ToSelected also use 13,
            /// 14, 15, 21 and 22, and the Ether variants move 0–2 to 10–12.
            /// </summary>
            private int _Type = 0;
            //type 0: Input
            //     1: OUTPUT
            //     2: Flag

            public int Type
            {
                get
                {
                    return _Type;
                }
                set
                {
                    if (_Type != value)
                    {
                        _Type = value;
                        RaisePropertyChanged("Type");
                    }
                }
            }

            private int _No = 0;
            public int No
            {
                get
                {
                    return _No;
                }
                set
                {
                    if (_No != value)
                    {
                        _No = value;
                        RaisePropertyChanged("No");
                    }
                }
            }

            /// <summary>
            /// -1 marks "no ON/OFF choice": DataToIndex then sets OnOffNeed false, and
            /// Update_ToSelected skips writing it back.
            /// </summary>
            private int _ONOFF = 0;
            public int ONOFF
            {
                get
                {
                    return _ONOFF;
                }
                set
                {
                    if (_ONOFF != value)
                    {
                        _ONOFF = value;
                        RaisePropertyChanged("ONOFF");
                    }
                }
            }


            /// <summary>
            /// Backs OnOffNeed and starts as true, so an ON/OFF choice is expected until
            /// DataToIndex finds code -1.
            /// </summary>
            private bool _OnOff = true;
            private SelItemMoveClass _SelItemMoveClass = new SelItemMoveClass();

            private bool _OKEna = false;
            private IO_ONOFFClass _iO_ONOFFClass = new IO_ONOFFClass();

            private int _Id = 0;
            private int _CtNo = 0;
            private SiO_IO_Data _DispData = new SiO_IO_Data();
            // Command
            public System.Windows.Input.ICommand CommandCondClose { get; private set; } = new CondCloseCommander();
           

            #region 入出力反転処理
            /// <summary>
            /// Also copies the new object's ONOFFData into ONOFF so the two agree; Type, No and ID
            /// are only refreshed by a later DataToIndex call, and assigning null throws when
            /// ONOFFData is read.
            /// </summary>
            public IO_ONOFFClass IO_ONOFFClass
            {
                get
                {
                    return _iO_ONOFFClass;
                }
                set
                {
                    _iO_ONOFFClass = value;
                    ONOFF = value.ONOFFData;
                    RaisePropertyChanged("IO_ONOFFClass");
                }
            }


            #endregion

            //Onoff true  : ONとOFF
            //       false: ONのみ、OFF無し。
            public bool OnOffNeed
            {
                get
                {
                    return _OnOff;
                }
                set
                {
                    if (_OnOff != value)
                    {
                        _OnOff = value;
                        RaisePropertyChanged("OnOffNeed");
                    }
                }
            }

            /// <summary>
            /// ID 0 means no ID target and leaves DispData alone. A nonzero ID is a 1-based index
            /// into the selected controller's ID data, so ID 3 shows entry [2].
            /// </summary>
            public int ID
            {
                get
                {
                    return _Id;
                }
                set
                {
                    if (_Id != value)
                    {
                        _Id = value;
                        switch (ID)
                        {
                            case 0:
                                break;
                            default:    //0以外
                                // CtNo must be set before ID, because the lookup needs a valid
                                // controller index; an out-of-range CtNo is replaced by -1 while
                                // ID keeps its new value.
                                if (0 <= CtNo && CtNo < MotoData.m_CommonData.lstCtrlData.Count)
                                {
                                    ObservableCollection<SiO_IO_Data> TempMiO_ID = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.MiO_ID_Data;

                                    // Controllers of the MiOX type take their entries from
                                    // MiOX_ID_Data; all other types use MiO_ID_Data.
                                    if (MotoData.m_CommonData.lstCtrlData[CtNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                                    {
                                        TempMiO_ID = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.MiOX_ID_Data;
                                    }

                                    if ((ID >= 1) && (TempMiO_ID.Count >= ID))
                                    {
                                        DispData = TempMiO_ID[ID - 1];
                                    }
                                    else
                                    {
                                        // Resetting through the property re-enters this setter
                                        // with 0, which raises "ID" once inside and again after
                                        // returning. Example: ID 3 against a list of 2 entries
                                        // ends with ID 0 and two notifications.
                                        ID = 0;
                                    }
                                }
                                else
                                {
                                    CtNo = -1;
                                }
                                break;
                        }

                        RaisePropertyChanged("ID");
                    }
                }
            }
            /// <summary>
            /// Assigning a new object runs Update_ToSelected at once, so Type and No are taken from
            /// the new object's first non-negative index before the notification.
            /// </summary>
            public SelItemMoveClass SelItemMoveClass
            {
                get
                {
                    return _SelItemMoveClass;
                }
                set
                {
                    _SelItemMoveClass = value;
                    Update_ToSelected();
                    RaisePropertyChanged("SelItemMoveClass");
                }
            }

            public enum MiOIOTabNo
            {
                MiO,
                id
            };
            /// <summary>
            /// Enables OK when ID is 0 and one of MiOXNo, MiOGFlgNo, MiOInNo or MiOOutNo is set, or
            /// when EMGNo is set whatever the ID. When ID is above 0, InNo, OutNo or FlgNo must be
            /// set. Example: ID 0 with only InNo 5 gives false, and ID 2 with OutNo 3 gives true.
            /// </summary>
            public bool OKbtnEna()
            {
                bool result = false;

                if ((ID == 0 && (SelItemMoveClass.MiOXNo > -1 || SelItemMoveClass.MiOGFlgNo > -1
                    || SelItemMoveClass.MiOInNo > -1 || SelItemMoveClass.MiOOutNo > -1))
                    || SelItemMoveClass.EMGNo > -1)
                {
                    result = true;
                }
                else if (ID > 0 && (SelItemMoveClass.InNo > -1 || SelItemMoveClass.OutNo > -1 ||
                    SelItemMoveClass.FlgNo > -1))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }

            /// <summary>
            ///         IO_ONOFFClassからType、No、ONOFFを抽出し、Type、No、ONOFFに記載する。
            /// </summary>
            public void DataToIndex()
            {
                // Category is copied to Type unchanged here; DataToIndex_Ether is the variant that
                // maps categories 10–12 down to 0–2.
                Type = _iO_ONOFFClass.DropDownItemParamData.Category;
                No = _iO_ONOFFClass.DropDownItemParamData.SignalId;
                ONOFF = _iO_ONOFFClass.ONOFFData;
                // Code -1 means no ON/OFF choice, so OnOffNeed turns false; any other code,
                // including 0 for ON, sets it true.
                if (_iO_ONOFFClass.ONOFFData == -1)
                {
                    OnOffNeed = false;
                }
                else
                {
                    OnOffNeed = true;
                }

                // Assigned last, and it runs the ID setter's lookup, which needs CtNo to be set
                // already; CtrlId and Guid are not read.
                ID = _iO_ONOFFClass.DropDownItemParamData.CtrlMiOID;
            }
            /// <summary>
            /// Reverse of Update_ToSelected_Ether: categories 10, 11 and 12 become Type 0, 1 and 2,
            /// and any other category leaves Type unchanged. ID is not touched here, unlike in
            /// DataToIndex.
            /// </summary>
            public void DataToIndex_Ether()
            {
                if (_iO_ONOFFClass.DropDownItemParamData.Category == 10)
                {
                    Type = 0;
                }
                else if (_iO_ONOFFClass.DropDownItemParamData.Category == 11)
                {
                    Type = 1;
                }
                else if (_iO_ONOFFClass.DropDownItemParamData.Category == 12)
                {
                    Type = 2;
                }

                No = _iO_ONOFFClass.DropDownItemParamData.SignalId;
                ONOFF = _iO_ONOFFClass.ONOFFData;
                
                if (_iO_ONOFFClass.ONOFFData == -1)
                {
                    OnOffNeed = false;
                }
                else
                {
                    OnOffNeed = true;
                }
            }
            /// <summary>
            /// Writes Type, No, ONOFF and ID back into the stored fields, the reverse of
            /// DataToIndex; CtrlId and Guid keep their current values.
            /// </summary>
            public void IndexToData()
            {
                _iO_ONOFFClass.DropDownItemParamData.Category = Type;
                _iO_ONOFFClass.DropDownItemParamData.SignalId = No;
                _iO_ONOFFClass.ONOFFData = ONOFF;
                _iO_ONOFFClass.DropDownItemParamData.CtrlMiOID = ID;
            }
            /// <summary>
            ///        SelItemMoveClass(選択)データ更新
            /// </summary>
            public void Update_ToMove()
            {
                // Sets only the index that belongs to the current Type and leaves the others as
                // they were, so stale indices can remain unless they were cleared first. Any
                // unlisted Type, including 10–12 after Update_ToSelected_Ether, resets all eight
                // indices to -1.
                switch (Type)
                {
                    case 0:
                        SelItemMoveClass.InNo = No;
                        break;
                    case 1:
                        SelItemMoveClass.OutNo = No;
                        break;
                    case 2:
                        SelItemMoveClass.FlgNo = No;
                        break;
                    case 15:
                        SelItemMoveClass.MiOGFlgNo = No;
                        break;
                    case 13:
                        SelItemMoveClass.MiOInNo = No;
                        break;
                    case 14:
                        SelItemMoveClass.MiOOutNo = No;
                        break;
                    case 21:
                        SelItemMoveClass.MiOXNo = No;
                        break;
                    case 22:
                        SelItemMoveClass.EMGNo = No;
                        break;
                    default:
                        SelItemMoveClass.InNo = -1;
                        SelItemMoveClass.OutNo = -1;
                        SelItemMoveClass.FlgNo = -1;
                        SelItemMoveClass.MiOGFlgNo = -1;
                        SelItemMoveClass.MiOInNo = -1;
                        SelItemMoveClass.MiOOutNo = -1;
                        SelItemMoveClass.MiOXNo = -1;
                        SelItemMoveClass.EMGNo = -1;
                        break;
                }
            }

            /// <summary>
            /// SelItemMoveClass(選択) → Type (対象設定)、No、ONOFF
            /// </summary>
            public void Update_ToSelected()
            {
                // The first non-negative index wins, in the order In, Out, Flg, MiOGFlg, MiOIn,
                // MiOOut, MiOX, EMG. Example: InNo -1, OutNo 4 and FlgNo 2 give Type 1 and No 4.
                // If every index is negative, Type and No keep their previous values.
                if (SelItemMoveClass.InNo >= 0)
                {
                    Type = 0;
                    No = SelItemMoveClass.InNo;
                }
                else if (SelItemMoveClass.OutNo >= 0)
                {
                    Type = 1;
                    No = SelItemMoveClass.OutNo;
                }
                else if (SelItemMoveClass.FlgNo >= 0)
                {
                    Type = 2;
                    No = SelItemMoveClass.FlgNo;
                }
                else if (SelItemMoveClass.MiOGFlgNo >= 0)
                {
                    Type = 15;
                    No = SelItemMoveClass.MiOGFlgNo;
                }
                else if (SelItemMoveClass.MiOInNo >= 0)
                {
                    Type = 13;
                    No = SelItemMoveClass.MiOInNo;
                }
                else if (SelItemMoveClass.MiOOutNo >= 0)
                {
                    Type = 14;
                    No = SelItemMoveClass.MiOOutNo;
                }
                else if (SelItemMoveClass.MiOXNo >= 0)
                {
                    Type = 21;
                    No = SelItemMoveClass.MiOXNo;
                }
                else if (SelItemMoveClass.EMGNo >= 0)
                {
                    Type = 22;
                    No = SelItemMoveClass.EMGNo;
                }

                // With ONOFF at -1 (no ON/OFF choice) the stored code is kept instead of being
                // overwritten with -1.
                if (ONOFF != -1)
                {
                    this.IO_ONOFFClass.ONOFFData = ONOFF;
                }
            }
            /// <summary>
            /// Moves Type codes 0, 1 and 2 to 10, 11 and 12 and leaves other codes alone, so
            /// calling it twice changes nothing more; No is not changed.
            /// </summary>
            public void Update_ToSelected_Ether()
            {
                if (Type == 0)
                {
                    Type = 10;
                }
                else if (Type == 1)
                {
                    Type = 11;
                }
                else if (Type == 2)
                {
                    Type = 12;
                }

                if (ONOFF != -1)
                {
                    this.IO_ONOFFClass.ONOFFData = ONOFF;
                }
            }
            
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            private void OnPropertyChanged(string name)
            {
                if (PropertyChanged == null)
                {
                    return;
                }
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                var temp = PropertyChanged;
                if (temp != null)
                {
                    temp(this, e);
                }
            }

            /// <summary>
            /// The command parameter has to be a Window; Execute only writes that window's
            /// DataContext to the console.
            /// </summary>
            private class CondCloseCommander : System.Windows.Input.ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    var window = (Window)parameter;
                    System.Console.WriteLine(window.DataContext);
                }
            }
        }

        public partial class SelItemMoveClass : INotifyPropertyChanged
        {
            #region 入力 at ’ｘ
            /// <summary>
            /// The Update indices used by these setters run 0–7 in the order In, Out, Flg, MiOGFlg,
            /// MiOIn, MiOOut, MiOX, EMG, and differ from the Type codes used in
            /// SelItemSelectedClass.
            /// </summary>
            public int InNo
            {
                get
                {
                    return _InNo;
                }
                set
                {
                    if (value != _InNo)
                    {
                        _InNo = value;
                        // Runs after the new value is stored and before the notification;
                        // assigning the value already held skips both, which also happens when
                        // Update_ToMove sets an index to its current value.
                        Update(0);
                        RaisePropertyChanged("InNo");
                    }
                }
            }
            #endregion
            #region 出力 at ’ｘ
            public int OutNo
            {
                get
                {
                    return _OutNo;
                }
                set
                {
                    if (value != _OutNo)
                    {
                        _OutNo = value;
                        Update(1);
                        RaisePropertyChanged("OutNo");
                    }
                }
            }
            #endregion
            #region Flg at ’ｘ
            public int FlgNo
            {
                get
                {
                    return _FlgNo;
                }
                set
                {
                    if (value != _FlgNo)
                    {
                        _FlgNo = value;
                        Update(2);
                        RaisePropertyChanged("FlgNo");
                    }
                }
            }
            #endregion



            /// <summary>
            /// Matches Type 15 in SelItemSelectedClass and uses Update index 3.
            /// </summary>
            public int MiOGFlgNo
            {
                get
                {
                    return _MiOGFlgNo;
                }
                set
                {
                    if (value != _MiOGFlgNo)
                    {
                        _MiOGFlgNo = value;
                        Update(3);
                        RaisePropertyChanged("MiOGFlgNo");
                    }
                }
            }
            /// <summary>
            /// Matches Type 13 in SelItemSelectedClass and uses Update index 4.
            /// </summary>
            public int MiOInNo
            {
                get
                {
                    return _MiOInNo;
                }
                set
                {
                    if (value != _MiOInNo)
                    {
                        _MiOInNo = value;
                        Update(4);
                        RaisePropertyChanged("MiOInNo");
                    }
                }
            }
            /// <summary>
            /// Matches Type 14 in SelItemSelectedClass and uses Update index 5.
            /// </summary>
            public int MiOOutNo
            {
                get
                {
                    return _MiOOutNo;
                }
                set
                {
                    if (value != _MiOOutNo)
                    {
                        _MiOOutNo = value;
                        Update(5);
                        RaisePropertyChanged("MiOOutNo");
                    }
                }
            }
            /// <summary>
            /// Stored in the _MiOXFlgNo field; matches Type 21 in SelItemSelectedClass and uses
            /// Update index 6.
            /// </summary>
            public int MiOXNo
            {
                get
                {
                    return _MiOXFlgNo;
                }
                set
                {
                    if (value != _MiOXFlgNo)
                    {
                        _MiOXFlgNo = value;
                        Update(6);
                        RaisePropertyChanged("MiOXNo");
                    }
                }
            }
            /// <summary>
            /// Matches Type 22 in SelItemSelectedClass and uses Update index 7; OKbtnEna accepts a
            /// non-negative EMGNo whatever the ID.
            /// </summary>
            public int EMGNo
            {
                get
                {
                    return _EMGNo;
                }
                set
                {
                    if (value != _EMGNo)
                    {
                        _EMGNo = value;
                        Update(7);
                        RaisePropertyChanged("EMGNo");
                    }
                }
            }
        }
    }
}
