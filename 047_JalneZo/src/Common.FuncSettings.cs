using System;
using System.Windows.Input;
using JalneZo.Themes.CustomControls.Function_Window;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// Opens a setting window on the function (or a part of it) and keeps the edits only when
        /// the window closes with OK: the part is edited in a copy that OK writes back.
        /// </summary>
        private class SettingCommander<TFunc, TData> : ICommand where TFunc : FunctionClass
        {
            /// <summary>
            /// Makes the window; typed object so that a function class loads without WPF.
            /// </summary>
            private readonly Func<object> _window;
            private readonly Func<TFunc, TData> _copy;
            private readonly Action<TFunc, TData> _apply;

            public SettingCommander(Func<object> window, Func<TFunc, TData> copy, Action<TFunc, TData> apply)
            {
                _window = window;
                _copy = copy;
                _apply = apply;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                TFunc func = (TFunc)parameter;
                TData data = _copy(func);
                System.Windows.Window window = (System.Windows.Window)_window();
                window.DataContext = data;
                if (window.ShowDialog() == true)
                {
                    _apply(func, data);
                }
            }
        }

        public partial class FuncClass_Mail
        {
            /// <summary>
            /// SMTPの設定(SMTPsetting_Window)
            /// </summary>
            public ICommand CommandSMTPSetting { get; private set; } = new SettingCommander<FuncClass_Mail, MailSMTPClass>(
                () => new SMTPsetting_Window(),
                f => (MailSMTPClass)((FuncClass_Mail)f.Copy()).SMTPData,
                (f, d) => f.SMTPData = d);

            /// <summary>
            /// 件名、本文、添付(MailContent_Window)
            /// </summary>
            public ICommand CommandContentsSetting { get; private set; } = new SettingCommander<FuncClass_Mail, SendContentClass>(
                () => new MailContent_Window(),
                f =>
                {
                    SendContentClass copy = ((FuncClass_Mail)f.Copy()).Contents;
                    foreach (AttachmentClass a in f.Contents.Attachments)
                    {
                        copy.Attachments.Add(new AttachmentClass() { Index = a.Index, Type = a.Type, No = a.No, FilePath = a.FilePath });
                    }
                    copy.LogItem.In(f.Contents.LogItem);
                    return copy;
                },
                (f, d) => f.Contents = d);
        }

        public partial class FuncClass_Macro
        {
            /// <summary>
            /// マクロの引数(ArgumentWindow; 未設定の引数はOKで除かれる)
            /// </summary>
            public ICommand CommandArgumentSetting { get; private set; } = new SettingCommander<FuncClass_Macro, FuncClass_Macro>(
                () => new ArgumentWindow(),
                f => f,
                (f, d) => { });
        }

        public partial class FuncClass_Calender
        {
            /// <summary>
            /// カレンダーの設定(CalenderSetting_Window)
            /// </summary>
            public ICommand CommandCalenderSetting { get; private set; } = new SettingCommander<FuncClass_Calender, CalendarDataClass>(
                () => new CalenderSetting_Window(),
                f =>
                {
                    CalendarDataClass copy = ((FuncClass_Calender)f.Copy()).CalendarData;
                    for (int i = 0; i < copy.DayOfWeek_List.Count; i++)
                    {
                        copy.DayOfWeek_List[i].CheckStatus = f.CalendarData.DayOfWeek_List[i].CheckStatus;
                    }
                    return copy;
                },
                (f, d) => f.CalendarData = d);
        }

        public partial class FuncClass_Enter
        {
            /// <summary>
            /// 送るキーの入力(SendCommandWindow)
            /// </summary>
            public ICommand CommandSendCommandSetting { get; private set; } = new SendCommandCommander();

            private class SendCommandCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    FuncClass_Enter func = (FuncClass_Enter)parameter;
                    var window = new JalneZo.Wins.SendCommandWindow(func.SendCommand, true);
                    if (window.ShowDialog() == true && window.SendCommand != null)
                    {
                        func.SendCommand = window.SendCommand;
                    }
                }
            }
        }
    }
}
