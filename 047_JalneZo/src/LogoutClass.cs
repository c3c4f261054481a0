/*
 * Keeps one growing text log for binding and appends timestamped lines under a lock shared with
 * the setter, so writers on different threads do not lose each other's text.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// メッセージログ(時刻と種別を付けて LogMsg に追記する)
        /// </summary>
        public class LogoutClass : NotifyClass
        {
            public enum MessageType
            {
                Information,
                Warning,
                Error,
            }

            private readonly object _lock = new object();
            private string _LogMsg = "";
            public string LogMsg
            {
                get { return _LogMsg; }
                set { lock (_lock) { _LogMsg = value; } RaisePropertyChanged(); }
            }

            /// <summary>
            /// 1行追記する(ポーリングのスレッドからも呼ばれる)
            /// </summary>
            public void LogOut(string msg, MessageType type)
            {
                lock (_lock)
                {
                    // Example line: date and time, then "[Warning]" taken from the enum name, then
                    // the message and a line break.
                    _LogMsg += DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " [" + type + "] " + msg + Environment.NewLine;
                }
                // The change notification is raised only after the lock is released.
                RaisePropertyChanged(nameof(LogMsg));
            }
        }
    }
}
