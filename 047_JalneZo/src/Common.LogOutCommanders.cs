/*
 * Four commands for the log-output settings, each taking the FuncClass_LogOut instance as its
 * parameter. The item and file-generation settings are edited on separate objects in a modal
 * window and written back only when ShowDialog returns true. The save path comes from a save
 * dialog. The CSV monitor window is created once per instance and reused.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace JalneZo
{
    public partial class Common
    {
        public partial class FuncClass_LogOut
        {
            /// <summary>
            /// 記録する項目の設定: 写しをLogItemWindowで編集し、OKで戻す
            /// </summary>
            private class ItemDispCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    // The command can always run, and CanExecuteChanged is never raised.
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    // The parameter is cast directly, so any other type throws.
                    FuncClass_LogOut func = (FuncClass_LogOut)parameter;
                    LogItemSettingClass data = new LogItemSettingClass();
                    foreach (LogItemControllerDataClass item in func.LogItem.LogItem_ControllerData)
                    {
                        // The dialog edits new item objects built here, not the entries held in
                        // func.LogItem.
                        LogItemControllerDataClass copy = new LogItemControllerDataClass() { CtNo = item.CtNo };
                        copy.ItemData.DropDownItemParamData.DataIn(item.ItemData.DropDownItemParamData);
                        copy.ItemData.ONOFFData = item.ItemData.ONOFFData;
                        data.LogItem_ControllerData.Add(copy);
                    }
                    LogItemWindow window = new LogItemWindow();
                    window.DataContext = data;
                    if (window.ShowDialog() == true)
                    {
                        // A new collection replaces the old one. When the dialog returns false or
                        // null, nothing is written back.
                        func.LogItem.LogItem_ControllerData = new ObservableCollection<LogItemControllerDataClass>(data.LogItem_ControllerData);
                    }
                }
            }

            /// <summary>
            /// ログの保存先(CSVファイル)を選ぶ
            /// </summary>
            private class FileSettingCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    FuncClass_LogOut func = (FuncClass_LogOut)parameter;
                    Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                    dialog.Filter = "CSV File(*.csv)|*.csv";
                    // The current path fills in the dialog, so cancelling keeps it unchanged.
                    dialog.FileName = func.FilePath;
                    if (dialog.ShowDialog() == true)
                    {
                        func.FilePath = dialog.FileName;
                    }
                }
            }

            /// <summary>
            /// ファイル生成の設定(FileGenerateData[FileIndex])を編集する
            /// </summary>
            private class FileNoSettingCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    FuncClass_LogOut func = (FuncClass_LogOut)parameter;
                    // FileIndex must be a valid index into FileGenerateData, or this line throws.
                    FileGenerateClass data = MotoData.m_CommonData.FileGenerateData[func.FileIndex].GetData();
                    JalneZo.Wins.FileGenerateWindow window = new JalneZo.Wins.FileGenerateWindow();
                    window.DataContext = data;
                    if (window.ShowDialog() == true)
                    {
                        // Only a true dialog result copies the edited values into the stored
                        // entry.
                        MotoData.m_CommonData.FileGenerateData[func.FileIndex].DataIn(data);
                        // The stored entry is assigned again after DataIn, so FileIndexData points
                        // at the updated entry.
                        func.FileIndexData = MotoData.m_CommonData.FileGenerateData[func.FileIndex];
                    }
                }
            }

            /// <summary>
            /// 書き込んだログ(CSV)を表示する(1つの窓を使い回す)
            /// </summary>
            private class MonitorDispCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    FuncClass_LogOut func = (FuncClass_LogOut)parameter;
                    // The window is built and given its DataContext only on the first call. Later
                    // calls show the same window and bring it to the front.
                    if (func.csvWindow == null)
                    {
                        func.csvWindow = new CsvWindow();
                        func.csvWindow.DataContext = func;
                    }
                    func.csvWindow.Show();
                    func.csvWindow.Activate();
                }
            }
        }
    }
}
