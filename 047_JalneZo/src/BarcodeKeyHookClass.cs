using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// バーコード受信: キーボードとして入力するスキャナの文字を集め、Enterで1つのバーコードにする
        /// </summary>
        public class BarcodeKeyHookClass
        {
            public KeyboardHook Hook { get; } = new KeyboardHook();
            /// <summary>
            /// フックを掛けたか
            /// </summary>
            public bool HookOr { get; set; }
            /// <summary>
            /// 入力中の文字と、最後に読み終えたバーコード
            /// </summary>
            public string strTmpBarcode { get; set; } = "";
            public string strCompBarcode { get; set; } = "";
            /// <summary>
            /// 最後にバーコードを読み終えた時刻
            /// </summary>
            public DateTime dtLastInput { get; set; }

            public BarcodeKeyHookClass()
            {
                Hook.KeyDown += OnKeyDown;
            }

            /// <summary>
            /// 1文字を加える。Enterで入力中の文字を読み終えたバーコードにする
            /// </summary>
            public void OnKeyDown(char key)
            {
                if (key == '\r')
                {
                    strCompBarcode = strTmpBarcode;
                    strTmpBarcode = "";
                    dtLastInput = DateTime.Now;
                }
                else if (key >= 0x20)
                {
                    strTmpBarcode += key;
                }
            }
        }

        /// <summary>
        /// 全体のキーボードフック(WH_KEYBOARD_LL): 押された文字を KeyDown で知らせる
        /// </summary>
        public class KeyboardHook
        {
            private const int WH_KEYBOARD_LL = 13;
            private const int WM_KEYDOWN = 0x0100;
            private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll", SetLastError = true)]
            private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);
            [DllImport("user32.dll", SetLastError = true)]
            private static extern bool UnhookWindowsHookEx(IntPtr hhk);
            [DllImport("user32.dll")]
            private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
            [DllImport("user32.dll")]
            private static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pwszBuff, int cchBuff, uint wFlags);
            [DllImport("user32.dll")]
            private static extern bool GetKeyboardState(byte[] lpKeyState);
            [DllImport("kernel32.dll")]
            private static extern IntPtr GetModuleHandle(string lpModuleName);

            private IntPtr _hook = IntPtr.Zero;
            private LowLevelKeyboardProc _proc;

            public event Action<char> KeyDown;

            public void Hook()
            {
                if (_hook != IntPtr.Zero)
                {
                    return;
                }
                _proc = HookProc;
                using (Process process = Process.GetCurrentProcess())
                using (ProcessModule module = process.MainModule)
                {
                    _hook = SetWindowsHookEx(WH_KEYBOARD_LL, _proc, GetModuleHandle(module.ModuleName), 0);
                }
                if (_hook == IntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }

            public void UnHook()
            {
                if (_hook != IntPtr.Zero)
                {
                    UnhookWindowsHookEx(_hook);
                    _hook = IntPtr.Zero;
                }
            }

            private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
            {
                if (nCode >= 0 && wParam == (IntPtr)WM_KEYDOWN)
                {
                    uint vkCode = (uint)Marshal.ReadInt32(lParam);
                    uint scanCode = (uint)Marshal.ReadInt32(lParam, 4);
                    byte[] state = new byte[256];
                    GetKeyboardState(state);
                    var buffer = new System.Text.StringBuilder(4);
                    if (ToUnicode(vkCode, scanCode, state, buffer, buffer.Capacity, 0) == 1)
                    {
                        KeyDown?.Invoke(buffer[0]);
                    }
                }
                return CallNextHookEx(_hook, nCode, wParam, lParam);
            }
        }
    }
}
