/*
 * Opens and keeps one window per function object, and adds the alarm and Ether-write commands.
 * FuncWindowCommander is a shared ICommand: each function class gives it a getter and a setter for
 * its own window property. Execute builds and stores a window only when that property is null,
 * then shows it. The alarm window property instead creates its own window on the UI thread. For
 * Ether writing, one command raises the Update flag, and another loads a CSV list into CSVData and
 * pulls SelectNo back into range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using JalneZo.Themes.CustomControls.Function_Window;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// Shows a function's window, creating it on first use with the function as its data and at
        /// its saved place (a saved size of 0 × 0 centres it on the main window).
        /// </summary>
        private class FuncWindowCommander<TFunc, TWindow> : ICommand
            where TFunc : FunctionClass
            where TWindow : Window, new()
        {
            /// <summary>
            /// Reads the window already stored on the function; a null result makes Execute create
            /// one.
            /// </summary>
            private readonly Func<TFunc, TWindow> _get;
            private readonly Action<TFunc, TWindow> _set;

            public FuncWindowCommander(Func<TFunc, TWindow> get, Action<TFunc, TWindow> set)
            {
                _get = get;
                _set = set;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// Nothing here raises this event, so a bound control treats the command as always
            /// enabled.
            /// </summary>
            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                // The command parameter must be the function object itself; any other type throws
                // InvalidCastException here.
                TFunc func = (TFunc)parameter;
                TWindow window = _get(func);
                if (window == null)
                {
                    window = new TWindow() { DataContext = func };
                    // Only an exact 0 × 0 size counts as unsaved. For example, 0 × 300 still goes
                    // through WindowLocationRead.
                    if (func.WinLocation.Width == 0 && func.WinLocation.Height == 0)
                    {
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    else
                    {
                        CommonData.WindowLocationRead(func.WinLocation, window);
                    }
                    // Storing the window through the setter lets later calls skip creation and
                    // show the same window again.
                    _set(func, window);
                }
                window.Show();
            }
        }

        public partial class FuncClass_Alarm
        {
            private AlarmFunc_Window _AlarmWin;
            /// <summary>
            /// 警報窓(閉じても隠すだけで残る)。条件成立はポーリングのスレッドから表示するので、無い時はUIスレッドで作る
            /// </summary>
            public AlarmFunc_Window AlarmWin
            {
                get
                {
                    if (_AlarmWin == null && Application.Current != null)
                    {
                        // Invoke waits until the UI thread has run the lambda, so the getter
                        // returns the new window. The null test is repeated inside because another
                        // call may have created the window meanwhile. When Application.Current is
                        // null, the getter returns null.
                        Application.Current.Dispatcher.Invoke(() => { if (_AlarmWin == null) { _AlarmWin = new AlarmFunc_Window() { DataContext = this }; } });
                    }
                    return _AlarmWin;
                }
                // Only this setter raises a change notification; the lazy creation in the getter
                // writes the field directly.
                set { _AlarmWin = value; RaisePropertyChanged(); }
            }

            /// <summary>
            /// The getter passed here creates the window itself when an application is running.
            /// Execute therefore usually finds it set and only calls Show, skipping the
            /// saved-location step.
            /// </summary>
            public ICommand CommandAlarmDisp { get; private set; } =
                new FuncWindowCommander<FuncClass_Alarm, AlarmFunc_Window>(f => f.AlarmWin, (f, w) => f.AlarmWin = w);
        }

        public partial class FuncClass_Button
        {
            public ICommand CommandButtonDisp { get; private set; } =
                new FuncWindowCommander<FuncClass_Button, ButtonFunc_Window>(f => f.ButtonWin, (f, w) => f.ButtonWin = w);
        }

        public partial class FuncClass_Toggle
        {
            public ICommand CommandToggleDisp { get; private set; } =
                new FuncWindowCommander<FuncClass_Toggle, ToggleFunc_Window>(f => f.ToggleWin, (f, w) => f.ToggleWin = w);
        }

        public partial class FuncClass_Display
        {
            public ICommand CommandDispItemDisp { get; private set; } =
                new FuncWindowCommander<FuncClass_Display, DisplayFunc_Window>(f => f.DispWindow, (f, w) => f.DispWindow = w);
        }

        public partial class FuncClass_EtherWrite
        {
            public ICommand CommandEtherWriteDisp { get; private set; } =
                new FuncWindowCommander<FuncClass_EtherWrite, EtherWriteFunc_Window>(f => f.EtherWriteWindow, (f, w) => f.EtherWriteWindow = w);

            /// <summary>
            /// 入力した値を次のポーリングで書き込む
            /// </summary>
            public ICommand CommandEtherParaUpdate { get; private set; } = new EtherParaUpdateCommander();

            /// <summary>
            /// 一覧ファイル(CSV)を読み、各行の先頭の列を書き込む値の一覧(CSVData)にする
            /// </summary>
            public ICommand CommandDataRead { get; private set; } = new DataReadCommander();

            private class EtherParaUpdateCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    ((FuncClass_EtherWrite)parameter).Update = true;
                }
            }

            private class DataReadCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    FuncClass_EtherWrite func = (FuncClass_EtherWrite)parameter;
                    // The list is replaced on every run, so reading the file again drops the
                    // earlier entries.
                    func.CSVData = ReadList(func.FilePath);
                    // Keeps SelectNo inside the new list. With 3 rows and SelectNo 5, it becomes
                    // 2; an empty file gives -1.
                    if (func.SelectNo >= func.CSVData.Count)
                    {
                        func.SelectNo = func.CSVData.Count - 1;
                    }
                }
            }

            public static List<FixTextItemClass> ReadList(string path)
            {
                // Uses the detected charset when detection succeeds and falls back to code page
                // 932 otherwise.
                var encoding = UtfUnknown.CharsetDetector.DetectFromFile(path).Detected?.Encoding ?? Encoding.GetEncoding(932);
                // Empty lines are dropped before numbering, so Item counts only the kept lines:
                // "A,1", "", "B" give items 0 "A" and 1 "B". Lines of only spaces are kept, and a
                // line without a comma is taken whole.
                return File.ReadAllLines(path, encoding)
                    .Where(line => line != "")
                    .Select((line, i) => new FixTextItemClass() { Item = i, Content = line.Split(',')[0] })
                    .ToList();
            }
        }
    }
}
