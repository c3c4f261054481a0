/*
 * Holds the WPF commands that edit, reorder and inspect the per-controller lists of function items
 * kept in the global MotoData.m_CommonData.lstCtrlData, along with the base FunctionClass that
 * those items derive from. The add, delete and move commands find the target item by scanning
 * every controller in that list. The delete and move commands match items by FunctionGuid, so each
 * item's GUID is what ties a UI row back to its list entry. The memo and monitor commands either
 * act on the controller passed in as the parameter or on the controller at the currently displayed
 * tab index, TabDisplayData.DisplayNo. FunctionClass provides change notification, a fresh GUID
 * for every instance, and a Copy that keeps the runtime subtype.
 */
namespace JalneZo;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;
using C1.WPF.Gauge;
using AForge.Video;
using AForge.Video.DirectShow;
using NAudio.Wave;
using System.Windows.Threading;
using System.Timers;
using System.Windows.Controls;
using System.Runtime.InteropServices.ComTypes;

public partial class Common : INotifyPropertyChanged
{
    #region コントローラ情報設定
    public partial class ControllerDataClass : INotifyPropertyChanged
    {
        #region　コマンド部
        //Functionアイテム追加コマンド
        private partial class AddFunctionCommander : ICommand
        {
            /// <summary>
            /// Acts only when the parameter's runtime type name is exactly ControllerDataClass. It
            /// first sums the function counts of all controllers, because the limit applies to the
            /// whole configuration and not to each controller. It then asks the user for a function
            /// kind and appends a new instance of the matching subtype.
            /// </summary>
            public void Execute(object parameter)
            {
                if (parameter.GetType().Name == nameof(ControllerDataClass))
                {
                    //全てのFunction数をカウント
                    int i = 0;
                    for (int n = 0; n < MotoData.m_CommonData.lstCtrlData.Count; n++)
                    {
                        i += MotoData.m_CommonData.lstCtrlData[n].FunctionData.Count;
                    }
                    // The check is strictly greater than 512. With a total of 512 the selection
                    // dialog still opens, so one more item can be added, while a total of 513 or
                    // more only shows the message.
                    if (i > 512)
                    {
                        MessageBox.Show(App.GetWord("Functionは512まで設定できます。"));
                    }
                    else
                    {
                        FuncSelectWindow addWin = new FuncSelectWindow();
                        // The selection dialog is bound to the controller of the displayed tab,
                        // while the new item is appended to the controller passed as the
                        // parameter.
                        addWin.DataContext = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo];
                        addWin.ShowDialog();
                        // Nothing is added unless the dialog was confirmed. Closing it any other
                        // way leaves the list unchanged.
                        if (addWin.DialogResult.Value)
                        {
                            // FuncNo picks which subtype is constructed, and a value that matches
                            // no case adds nothing. Some pairings do not follow the names:
                            // EM_FUNCTION_IO creates FuncClass_Display and EM_FUNCTION_CLOCK
                            // creates FuncClass_Calender. Every new instance starts with its own
                            // GUID from the FunctionClass constructor.
                            switch (addWin.FuncNo)
                            {
                                case EM_FUNCTION_SOUND:   //音声入力条件
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Sound());
                                    break;
                                case EM_FUNCTION_LAMP:   //ランプ出力条件
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Lamp());
                                    break;
                                case EM_FUNCTION_LOGOUT:   //ログアウト実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_LogOut());
                                    break;
                                case EM_FUNCTION_ALARM:   //アラーム実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Alarm());
                                    break;
                                case EM_FUNCTION_SAFIE:   //Safie実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Safie());
                                    break;
                                case EM_FUNCTION_MAIL:   //メール送信
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Mail());
                                    break;
                                case EM_FUNCTION_PICTURE:   //写真実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Photo());
                                    break;
                                case EM_FUNCTION_VIDEO:   //録画指示
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Video());
                                    break;
                                case EM_FUNCTION_EXE:   //Exec実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Exe());
                                    break;
                                case EM_FUNCTION_POWERPOINT:   //PowerPoint出力条件
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_PowerPoint());
                                    break;
                                case EM_FUNCTION_MACRO:   //マクロ実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Macro());
                                    break;
                                case EM_FUNCTION_CTTOEXCEL:   //Controllerをexcel出力する
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_CtToExcel());
                                    break;
                                case EM_FUNCTION_CTTOMEMORY:    //ControllerをSiO2形式に送信
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_CtToMemory());
                                    break;
                                case EM_FUNCTION_CLOCK:   //カレンダー実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Calender());
                                    break;
                                case EM_FUNCTION_BUTTON:   //ボタン条件
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Button());
                                    break;
                                case EM_FUNCTION_TOGGLE:   //トグルボタン条件
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Toggle());
                                    break;
                                case EM_FUNCTION_BARCODE:    //バーコード条件
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Barcode());
                                    break;
                                case EM_FUNCTION_SIGNALOUT:    //パルス出力条件
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_SignalOut());
                                    break;
                                case EM_FUNCTION_EXCELTOCT:    //ExcelファイルからControllerに取り込み
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_ExcelToCt());
                                    break;
                                case EM_FUNCTION_MEMORYTOCT:    //SiO2形式ファイルからControllerに取り込み
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_MemoryToCt());
                                    break;
                                case EM_FUNCTION_IO:    //画面切替実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Display());
                                    break;
                                case EM_FUNCTION_ETHERWRITE:    //イーサ出力実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_EtherWrite());
                                    break;
                                case EM_FUNCTION_PDF:   //PDF表示実行
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Pdf());
                                    break;
                                case EM_FUNCTION_ENTER:     //エンター送出
                                    ((ControllerDataClass)parameter).FunctionData.Add(new FuncClass_Enter());
                                    break;
                            }
                        }
                    }
                }
            }
        }

        //Functionアイテム消去コマンド
        private class FunctionDeleteCommander : ICommand
        {
            /// <summary>
            /// Always returns true, so a bound button is never disabled by this command.
            /// CanExecuteChanged is declared only to satisfy ICommand and is not raised in this
            /// class.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler? CanExecuteChanged;

            // 消去
            public void Execute(object parameter)
            {
                //全てのリストデータから見つけて削除を行う
                for (int n = 0; n < MotoData.m_CommonData.lstCtrlData.Count; n++)
                {
                    for (int i = 0; i < MotoData.m_CommonData.lstCtrlData[n].FunctionData.Count; i++)
                    {
                        // Items are matched by GUID rather than by reference, so the parameter
                        // only needs to carry the same FunctionGuid as the list entry.
                        if (MotoData.m_CommonData.lstCtrlData[n].FunctionData[i].FunctionGuid == ((FunctionClass)parameter).FunctionGuid)
                        {
                            //予めディスプレイが出ていたら消去する
                            if (((FunctionClass)parameter).FunctionType == (int)GetFunctionType.Barcode)
                            {
                                ((FuncClass_Barcode)parameter).Clear();
                            }
                            else if (((FunctionClass)parameter).FunctionType == (int)GetFunctionType.Display)
                            {
                                ((FuncClass_Display)parameter).Clear();
                            }

                            // The switch tests the list entry's type, while the Barcode and
                            // Display calls above cast the parameter itself. For each kind that
                            // owns a window, the window is closed if it is open, so that nothing
                            // stays on screen after its item is removed. DialogBox items have
                            // nothing to close.
                            switch (MotoData.m_CommonData.lstCtrlData[n].FunctionData[i].FunctionType)
                            {
                                case (int)GetFunctionType.Lamp:
                                    if ((((FuncClass_Lamp)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).LampWin) != null)
                                    {
                                        ((FuncClass_Lamp)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).LampWin.Close();
                                    }
                                    break;
                                case (int)GetFunctionType.Alarm:
                                    if ((((FuncClass_Alarm)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).AlarmWin) != null)
                                    {
                                        ((FuncClass_Alarm)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).AlarmWin.Close();
                                    }
                                    break;
                                case (int)GetFunctionType.Button:
                                    if ((((FuncClass_Button)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).ButtonWin) != null)
                                    {
                                        ((FuncClass_Button)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).ButtonWin.Close();
                                    }
                                    break;
                                case (int)GetFunctionType.Toggle:
                                    if ((((FuncClass_Toggle)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).ToggleWin) != null)
                                    {
                                        ((FuncClass_Toggle)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).ToggleWin.Close();
                                    }
                                    break;

                                case (int)GetFunctionType.Display:
                                    if ((((FuncClass_Display)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).DispWindow) != null)
                                    {
                                        ((FuncClass_Display)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).DispWindow.Close();
                                    }
                                    break;
                                case (int)GetFunctionType.EtherWrite:
                                    if ((((FuncClass_EtherWrite)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).EtherWriteWindow) != null)
                                    {
                                        ((FuncClass_EtherWrite)(MotoData.m_CommonData.lstCtrlData[n].FunctionData[i])).EtherWriteWindow.Close();
                                    }
                                    break;
                                case (int)GetFunctionType.DialogBox:
                                    break;

                            }
                            //削除
                            MotoData.m_CommonData.lstCtrlData[n].FunctionData.RemoveAt(i);
                            // Returns right after RemoveAt. Only the first item with this GUID is
                            // removed, and the loops never go on over indices that the removal has
                            // shifted.
                            return;
                        }
                    }
                }
            }
        }

        //Functionアイテム上移動コマンド
        private class FunctionUpCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler? CanExecuteChanged;

            // 移動
            public void Execute(object parameter)
            {
                //全てのリストデータから見つけて移動をしてリフレッシュを行う
                for (int n = 0; n < MotoData.m_CommonData.lstCtrlData.Count; n++)
                {
                    for (int i = 0; i < MotoData.m_CommonData.lstCtrlData[n].FunctionData.Count; i++)
                    {
                        // The search covers every controller, so the item is moved within
                        // whichever list holds it.
                        if (MotoData.m_CommonData.lstCtrlData[n].FunctionData[i].FunctionGuid == ((FunctionClass)parameter).FunctionGuid)
                        {
                            //移動前進
                            if (i != 0)
                            {
                                // Swaps the item with its predecessor. For example, with [A, B, C]
                                // and C found at i = 2, the list becomes [A, C, B]. An item
                                // already at index 0 is left in place, and the search still stops
                                // at the return.
                                FunctionClass moving = MotoData.m_CommonData.lstCtrlData[n].FunctionData[i];
                                FunctionClass above = MotoData.m_CommonData.lstCtrlData[n].FunctionData[i - 1];
                                MotoData.m_CommonData.lstCtrlData[n].FunctionData[i] = above;
                                MotoData.m_CommonData.lstCtrlData[n].FunctionData[i - 1] = moving;
                                //更新
                                MotoData.m_CommonData.lstCtrlData[n].FunctionDataRefresh();
                            }
                            return;
                        }
                    }
                }
            }
        }

        //Functionアイテム下移動コマンド
        private class FunctionDownCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler? CanExecuteChanged;

            // 移動
            public void Execute(object parameter)
            {
                //全てのリストデータから見つけて移動をしてリフレッシュを行う
                for (int n = 0; n < MotoData.m_CommonData.lstCtrlData.Count; n++)
                {
                    for (int i = 0; i < MotoData.m_CommonData.lstCtrlData[n].FunctionData.Count; i++)
                    {
                        // Mirrors the up command: the item is found by GUID in any controller's
                        // list and swapped with the item after it.
                        if (MotoData.m_CommonData.lstCtrlData[n].FunctionData[i].FunctionGuid == ((FunctionClass)parameter).FunctionGuid)
                        {
                            //移動後退
                            if (i < MotoData.m_CommonData.lstCtrlData[n].FunctionData.Count - 1)
                            {
                                // Runs only when the item is not last. With [A, B, C] and A at i =
                                // 0, the list becomes [B, A, C]. FunctionDataRefresh is called
                                // only when a swap actually happened.
                                FunctionClass moving = MotoData.m_CommonData.lstCtrlData[n].FunctionData[i];
                                FunctionClass below = MotoData.m_CommonData.lstCtrlData[n].FunctionData[i + 1];
                                MotoData.m_CommonData.lstCtrlData[n].FunctionData[i] = below;
                                MotoData.m_CommonData.lstCtrlData[n].FunctionData[i + 1] = moving;
                                //更新
                                MotoData.m_CommonData.lstCtrlData[n].FunctionDataRefresh();
                            }
                            return;
                        }
                    }
                }
            }
        }

        //コントローラ確認コマンド
        private class CtrlConnectTestCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// Feedback is shown only when ConnectCheck returns true. A false result shows nothing
            /// from this method.
            /// </summary>
            public void Execute(object parameter)
            {
                if (((ControllerDataClass)parameter).ConnectCheck())
                {
                    MessageBox.Show(((ControllerDataClass)parameter).CtrlIPAdress + " " + App.GetWord("から応答されました。"));
                }
            }
        }

        //コントローラ内のコントローラ名称から読取るコマンド
        private class CtrlNameReadCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
            //コントローラからコントローラ名称を読取る
            public void Execute(object parameter)
            {
                // CtNameRead returns an empty string when it gets no name. Only a non-empty result
                // overwrites CtrlName and shows the reply message.
                string ctrlname = ((ControllerDataClass)parameter).CtNameRead();
                if (ctrlname != "")
                {
                    ((ControllerDataClass)parameter).CtrlName = ctrlname;
                    MessageBox.Show(App.GetWord("応答されました。"));
                }
            }
        }

        //メモの表示をする
        private class MemoDispCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
            /// <summary>
            /// メモの表示をする
            /// </summary>
            /// <param name="parameter"></param>
            public void Execute(object parameter)
            {
                // Opens the memo window modally, bound to whatever object was passed in, so this
                // call blocks until that window closes.
                JalneZo.Wins.MemoWindow memowin = new JalneZo.Wins.MemoWindow();
                memowin.DataContext = parameter;
                memowin.ShowDialog();
            }
        }

        //メモをコントローラから読取る
        private class MemoCtReadCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                // When the memo window itself is passed as the parameter, it is closed first so
                // that the read is not started beneath it.
                if (parameter.GetType().Name == nameof(JalneZo.Wins.MemoWindow))
                {
                    ((JalneZo.Wins.MemoWindow)parameter).Close();
                }
                // The controller is taken from the displayed tab, not from the parameter. Only
                // EldaRa and MiOX controllers hold stored memos.
                if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType != CtrlTypeNo.EldaRa
                    && MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType != CtrlTypeNo.MiOX)
                {
                    //SiO-X, MiO-X以外は記録データは存在しない
                    MessageBox.Show(App.GetWord("コントローラからのメモ読出しは、SiO-Xのみ対応しています。"));
                }
                else
                {
                    // The task returned by ConnectStart_One is not awaited, so Execute returns
                    // while the controller read is still running.
                    Task talkTask = ControllerDataClass.ConnectStart_One();
                }
            }
        }

        //データファイルからメモを読取る
        private class MemoFileReadCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
            //データファイルからメモを読込
            public void Execute(object parameter)
            {
                // Closes the memo window, if it was the parameter, before the file dialog opens.
                if (parameter.GetType().Name == nameof(JalneZo.Wins.MemoWindow))
                {
                    ((JalneZo.Wins.MemoWindow)parameter).Close();
                }
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                string extString = "";
                // The file filter follows the type of the displayed tab's controller. Each of SiO,
                // MiO, EldaRa and MiOX has its own extension, and other types leave the filter
                // string empty.
                if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.MiO)
                {
                    extString = ".mio File*.mio|*.mio";
                }
                else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.SiO)
                {
                    extString = ".sio File*.sio|*.sio";
                }
                else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.EldaRa)
                {
                    extString = ".eldara File*.eldara|*.eldara";
                }
                else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.MiOX)
                {
                    extString = ".miox File*.miox|*.miox";
                }
                dialog.Filter = extString;
                // ShowDialog returns a nullable bool. Comparing it with true treats both cancel
                // and null as no selection.
                var fileSelect = dialog.ShowDialog();
                if (fileSelect == true)
                {
                    // The chosen path is passed to the static ReadPjFile. Any handling of the
                    // file's content happens there.
                    ControllerDataClass.ReadPjFile(dialog.FileName);
                }
            }
        }

        //読み取ったメモを消去する
        private class MemoClearCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
            //読込んだメモがあったら消去する
            public void Execute(object parameter)
            {
                // Nothing is cleared unless the user confirms with OK. On OK, the memo of the
                // displayed tab's controller is cleared, the deletion is written to the log with
                // that controller's name, and the memo window is closed if it was passed in. On
                // cancel the window stays open.
                if (MessageBox.Show(App.GetWord("読込んだメモを削除しますか？"), "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MemoClear();
                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlName + " " + App.GetWord("メモを削除しました。"), LogoutClass.MessageType.Information);
                    if (parameter.GetType().Name == nameof(JalneZo.Wins.MemoWindow))
                    {
                        ((JalneZo.Wins.MemoWindow)parameter).Close();
                    }
                }
            }
        }


        //Monitorを表示する
        private class MonitorDispCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
            /// <summary>
            /// Finds the controller whose GUID matches the parameter's. The loop has no break, so
            /// if two controllers shared a GUID the last one would be used. No match leaves
            /// LocContData null, and nothing happens.
            /// </summary>
            public void Execute(object parameter)
            {
                ControllerDataClass LocContData = null;
                for (int i = 0; i < MotoData.m_CommonData.lstCtrlData.Count; i++)
                {
                    if (MotoData.m_CommonData.lstCtrlData[i].GUID == ((ControllerDataClass)parameter).GUID)
                    {
                        LocContData= MotoData.m_CommonData.lstCtrlData[i];
                    }
                }
                if (LocContData != null)
                {
                    // The monitor is created on first use and then reused. On creation, a saved
                    // size with both Width and Height equal to 0 means no stored placement, so the
                    // window is centered on its owner. Any other size restores the saved location.
                    if (LocContData.AllMonitorData == null)
                    {
                        LocContData.AllMonitorData = new AllMonitorClass();
                        if (LocContData.LocData.Width == 0 && LocContData.LocData.Height == 0)
                        {
                            //そのまま
                            LocContData.AllMonitorData.MonitorWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        }
                        else
                        {
                            CommonData.WindowLocationRead(LocContData.LocData, LocContData.AllMonitorData.MonitorWindow);
                        }
                    }
                    else
                    {
                        //開いていた。
                        if (LocContData.LocData.Width != 0 && LocContData.LocData.Height != 0)
                        {
                            CommonData.WindowLocationRead(LocContData.LocData, LocContData.AllMonitorData.MonitorWindow);
                        }
                    }
                    // The monitor number and DataContext are set before Show so that the window
                    // binds to this controller when it appears. ColValue is assigned after Show.
                    LocContData.AllMonitorData.No = LocContData.CtrlNo;
                    LocContData.AllMonitorData.MonitorWindow.DataContext = LocContData;
                    LocContData.AllMonitorData.MonitorWindow.Show();
                    LocContData.AllMonitorData.MonitorWindow.ColValue = LocContData.AllMonitorCol;
                }
            }
        }

        //接続状態の規定クラス
        public enum ConnectStatus
        {
            /// <summary>
            /// TCP/IP設定中
            /// </summary>
            設定中 = -1,
            /// <summary>
            /// 接続失敗
            /// </summary>
            失敗 = 0,
            /// <summary>
            /// 接続中
            /// </summary>
            通信中 = 1
        }

        //コントローラの種類
        public enum CtrlTypeNo
        {
            /// <summary>
            /// The numeric values are explicit. Only EldaRa and MiOX pass the memo-from-controller
            /// check, and only the first four values have a memo file filter.
            /// </summary>
            SiO = 0,
            MiO = 1,
            EldaRa = 2,
            MiOX = 3,
            EldaRa_UNIT = 4,
            S1000 = 5,
        }
        #endregion
    }
    #endregion

    #region　Functionの規定クラス
    public partial class FunctionClass : INotifyPropertyChanged
    {
        //1号機用
        //ただしFunction選択時の並び順は同じであること

        //番号体制　Conditionは8番までここで管理
        /* 0 メール送信 */
        /* 1 ログアウト制御 */
        /* 2 アラーム定義 */
        /* 3 カレンダー動作指示　 */
        /* 4 ボタン条件 */
        /* 5 ランプ出力指定 */
        /* 6 トグルボタン条件 */
        /* 7 音声入力条件 */
        /* 8　動画保存指示　 */
        /* 9 静止画保存指示 */
        /* 10 バーコード条件 */
        /* 11 パルス出力条件 */
        /* 12 PowerPoint出力条件 */
        /* 13 マクロ出力条件 */
        /* 14 ControllerをSiO2形式に送信 */
        /* 15 SiO2形式ファイルからControllerに取り込み */
        /* 16 Exec実行 */
        /* 17   Controllerをexcel出力する */
        /* 18 ExcelファイルからControllerに取り込み */
        /* 19  SAFIE実行 */
        /* 20  表示切替 */
        /* 21  イーサ出力 */
        /// <summary>
        /// コントローラ番号
        /// </summary>
        public int CtNo
        {
            // Not stored. Each read looks the item up by FunctionGuid through Common.GetFunction
            // and returns that result's ContNo.
            get
            {
                return Common.GetFunction(this.FunctionGuid).ContNo;
            }
        }

        /// <summary>
        /// Function Type,Condition 0-19,          /* 0 メール送信 *//* 1 ログアウト制御 *//* 2 アラーム定義 *//* 3 カレンダー動作指示　 *//* 4 ボタン条件 *//* 5 ランプ出力指定 */ /* 6 トグルボタン条件 */ /*7 音声入力条件 */ /* 8　動画保存指示　 */ /* 9 静止画保存指示 */ /*10 バーコード条件 */ /*11 パルス出力条件*/ /*12 PowerPoint出力条件 */ /*13 マクロ出力条件*/ /*14 ControllerをSiO2形式に送信 */ /* 15 SiO2形式ファイルからControllerに取り込み */ /* 16 Exec実行 */ /* 17   Controllerをexcel出力する */ /* 18 ExcelファイルからControllerに取り込み */ /*19　SAFIE実行*/ /* 20 表示切替*/ /*21  イーサ出力*/
        /// </summary>
        private int m_FunctionType = -1;
        /// <summary>
        /// Starts at -1 until a value is assigned. The setter raises PropertyChanged on every
        /// assignment, even when the value does not change. The delete command compares this value
        /// with GetFunctionType members to decide which window to close.
        /// </summary>
        public int FunctionType
        {
            get
            {
                return this.m_FunctionType;
            }
            set
            {
                this.m_FunctionType = value;
                RaisePropertyChanged("FunctionType");
            }
        }

        /// <summary>
        /// GUID　Function用
        /// </summary>
        private Guid _Guid;
        /// <summary>
        /// The GUID is the item's identity for the delete and move commands. The constructor and
        /// CopyTo each assign a new one.
        /// </summary>
        public Guid FunctionGuid
        {
            get
            {
                return _Guid;
            }
            set
            {
                _Guid = value;
                RaisePropertyChanged("FunctionGuid");
            }
        }

        /// <summary>
        /// The condition and output definition of this item. CondDispCommander replaces it with the
        /// object passed to it, and CopyTo copies its contents into the target's existing instance.
        /// </summary>
        private IO_ONOFFClass _IO_ONOFFClass = new IO_ONOFFClass();
        /// <summary>
        /// InPut/OutPut/Multi定義
        /// </summary>
        public virtual IO_ONOFFClass IO_ONOFFClass
        {
            get
            {
                return this._IO_ONOFFClass;
            }
            set
            {
                this._IO_ONOFFClass = value;
                RaisePropertyChanged("IO_ONOFFClass");
            }
        }

        /// <summary>
        /// CopyTo fills the target's existing instance through DataIn instead of replacing the
        /// object, and UpdateMemo forwards to it.
        /// </summary>
        private EtherOutputDataClass _EtherOutput = new EtherOutputDataClass();
        /// <summary>
        /// イーサ出力動作
        /// </summary>
        public EtherOutputDataClass EtherOutputData
        {
            get
            {
                return this._EtherOutput;
            }
            set
            {
                this._EtherOutput = value;
                RaisePropertyChanged("EtherOutputData");
            }
        }

        /// <summary>
        /// Function色設定
        /// </summary>
        private ObservableCollection<ErrorDispClass> _ColorData = new ObservableCollection<ErrorDispClass>();
        /// <summary>
        /// Entries whose Err flag is set mark highlighted parts of this item. ColorClear resets
        /// every entry's flag but keeps the entries.
        /// </summary>
        public ObservableCollection<ErrorDispClass> ColorData
        {
            get
            {
                return _ColorData;
            }
            set
            {
                _ColorData = value;
                RaisePropertyChanged("ColorData");
            }
        }

        /// <summary>
        /// Function実行結果
        /// </summary>
        private bool _RunNGCheck = false;
        /// <summary>
        /// Holds the item's run result. The setter notifies on every assignment.
        /// </summary>
        public bool RunNGCheck
        {
            get
            {
                return _RunNGCheck;
            }
            set
            {
                _RunNGCheck = value;
                RaisePropertyChanged("RunNGCheck");
            }
        }

        /// <summary>
        /// 実行中状態
        /// </summary>
        private bool _RunStatus = false;
        /// <summary>
        /// True while the item is running. As with the other setters, every assignment raises
        /// PropertyChanged.
        /// </summary>
        public bool RunNowStatus
        {
            get
            {
                return _RunStatus;
            }
            set
            {
                _RunStatus = value;
                RaisePropertyChanged("RunNowStatus");
            }
        }

        /// <summary>
        /// Condition用
        /// </summary>
        private class CondDispCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler? CanExecuteChanged;
            /// <summary>
            /// The steps form a round trip. The passed condition is loaded into the shared
            /// SelItemSelected, converted to indexes and prepared for display. The selection window
            /// is then shown modally. Only on OK are Update_ToSelected and IndexToData run, in the
            /// reverse direction, to write the choices back.
            /// </summary>
            public void Execute(object parameter)
            {
                MotoData.m_CommonData.SelItemSelected.IO_ONOFFClass = (IO_ONOFFClass)parameter;
                MotoData.m_CommonData.SelItemSelected.DataToIndex();
                MotoData.m_CommonData.SelItemSelected.Update_ToMove();
                // The window receives the displayed tab's number, while its DataContext is the
                // shared selection object, not this item.
                SelItemWindow selItemWindow = new SelItemWindow(MotoData.m_CommonData.TabDisplayData.DisplayNo);
                selItemWindow.DataContext = MotoData.m_CommonData.SelItemSelected;
                selItemWindow.ShowDialog();

                //入出力選択　入出力の条件とandorを更新する
                if ((bool)selItemWindow.DialogResult)
                {
                    MotoData.m_CommonData.SelItemSelected.Update_ToSelected();
                    MotoData.m_CommonData.SelItemSelected.IndexToData();
                }
            }
        }

        private partial class OUTDispCommander : ICommand
        {
            /// <summary>
            /// Always returns true, like the other commanders here.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler? CanExecuteChanged;
        }

        /// <summary>
        /// Each new item, including every subtype created by the add command or by Copy, gets its
        /// own GUID. This keeps the GUID lookups in the delete and move commands unambiguous.
        /// </summary>
        public FunctionClass()
        {
            _Guid = Guid.NewGuid();
        }

        /// <summary>
        /// Each FunctionClass instance creates its own commander objects, so these commands are not
        /// shared between items.
        /// </summary>
        public ICommand CommandOutShow { get; private set; } = new OUTDispCommander();
        //Mutiを結果に定義した値を出力する　例えばOUTPUT1回路を1にセットして出力する
        public ICommand CommandOutMutiShow { get; private set; } = new MultiOUTDispCommander();
        public ICommand CommandCondShow { get; private set; } = new CondDispCommander();

        public event PropertyChangedEventHandler PropertyChanged; //プロパティに変更があったら呼ぶイベント

        /// <summary>
        /// プロパティ変更
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // The null check skips raising the event when no handler is attached. Called with no
            // argument, CallerMemberName supplies the calling member's name, whereas the setters
            // here pass their names explicitly.
            if (PropertyChanged != null)
            {
                //プロパティに変更があった場合に呼ぶメソッドを実行
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// プロパティ情報確認
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="source"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected bool RaisePropertyChangedIfSet<TResult>(ref TResult source, TResult value, [CallerMemberName] string? propertyName = null)
        {
            // 変更が無い場合は何もしない
            if (EqualityComparer<TResult>.Default.Equals(source, value))
            {
                // EqualityComparer.Default uses IEquatable or Equals when the type provides them,
                // and otherwise reference identity for classes. Assigning an equal value therefore
                // returns false without raising the event.
                return false;
            }

            // 値を変更して、変更通知イベントを発火する
            source = value;
            // The field is updated before the event is raised, so handlers read the new value.
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// ウィンドウ位置情報
        /// </summary>
        private FuncWinLocationiClass _WinLocation = new FuncWinLocationiClass();
        public FuncWinLocationiClass WinLocation
        {
            get
            {
                return this._WinLocation;
            }
            set
            {
                this._WinLocation = value;
                RaisePropertyChanged("WinLocation");
            }
        }

        /// <summary>
        /// メモ書き込みを行う
        /// </summary>
        public void UpdateMemo()
        {
            // Forwards the memo update to the dropdown parameter data and the Ether output data,
            // in that order.
            this.IO_ONOFFClass.DropDownItemParamData.UpdateMemo();
            EtherOutputData.UpdateMemo();
        }

        //見やすくするためのハイライト消去
        public void ColorClear()
        {
            // Clears only the Err flag of each entry. The collection keeps its count, so bindings
            // to the entries stay in place.
            for (int i = 0; i < ColorData.Count; i++)
            {
                ColorData[i].Err = false;
            }
        }
        /// <summary>
        /// Activator.CreateInstance on GetType() builds an object of the same runtime subtype
        /// through its parameterless constructor. CopyTo then fills in the base-class data. Because
        /// Copy is virtual, subtypes can override it to copy their own fields as well.
        /// </summary>
        public virtual FunctionClass Copy()
        {
            FunctionClass NewTo = (FunctionClass)Activator.CreateInstance(this.GetType())!;
            CopyTo(NewTo);
            return NewTo;
        }
        protected void CopyTo(FunctionClass target)
        {
            target.FunctionType = this.FunctionType;
            // The copy is given a new GUID instead of the source's, so that the delete and move
            // commands treat it as a separate item.
            target.FunctionGuid = Guid.NewGuid();
            // The dropdown parameters are copied into the target's own existing object through
            // DataIn. ONOFFData, on the next line, is assigned directly, and the Ether output data
            // is again copied through DataIn.
            target.IO_ONOFFClass.DropDownItemParamData.DataIn(this.IO_ONOFFClass.DropDownItemParamData);

            target.IO_ONOFFClass.ONOFFData = this.IO_ONOFFClass.ONOFFData;
            target.EtherOutputData.DataIn(this.EtherOutputData);

        }
    }
    #endregion
}
