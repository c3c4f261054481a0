using System;
using C1.Util.DX;
using System.Runtime.InteropServices;
using System.Windows.Threading;

/// <summary>
/// What happened to the item an input event is routed to. Pressed comes with a button going down;
/// Released with the button released over the item; Click with a completed click (press and release over
/// the same item); DoubleClick with a double click.
/// </summary>
enum InputEventKind
{
    None,
    Pressed,
    Released,
    Click,
    DoubleClick,
}

/// <summary>
/// The pointer action of an input event.
/// </summary>
enum PointerAction
{
    Move,
    Down,
    Up,
}

/// <summary>
/// Win32 message helpers for the raw mouse messages the viewer reads.
/// </summary>
static class NativeApi
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeMessage
    {
        public IntPtr hwnd;
        public int message;
        public IntPtr wParam;
        public IntPtr lParam;
        public int time;
        public Point2L pt;
    }

    internal static int LOWORD(IntPtr value)
    {
        return (int)((long)value & 0xFFFF);
    }

    /// <summary>
    /// Signed, because the wheel delta travels in the high word.
    /// </summary>
    internal static int HIWORD(IntPtr value)
    {
        return (short)(((long)value >> 16) & 0xFFFF);
    }

    internal static int GET_X_LPARAM(IntPtr lParam)
    {
        return (short)((long)lParam & 0xFFFF);
    }

    internal static int GET_Y_LPARAM(IntPtr lParam)
    {
        return (short)(((long)lParam >> 16) & 0xFFFF);
    }

    [DllImport("user32.dll")]
    internal static extern bool ScreenToClient(IntPtr hWnd, ref Point2L lpPoint);
}

/// <summary>
/// The item that raised an item event.
/// </summary>
class ItemSource
{
    internal ItemSource(ItemBase item)
    {
        Item = item;
    }

    internal ItemBase Item { get; }
}

/// <summary>
/// Data carried by an item event.
/// </summary>
class ItemPayload
{
    internal ItemPayload(object data)
    {
        Data = data;
    }

    internal object Data { get; }
}

/// <summary>
/// The clock of input timestamps, in 100 ns ticks.
/// </summary>
static class Clock
{
    internal static long Now()
    {
        return DateTime.UtcNow.Ticks;
    }
}

/// <summary>
/// Lets the dispatcher process pending messages, so input and rendering go on while a caller waits.
/// </summary>
static class MessagePump
{
    internal static void DoEvents()
    {
        Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
    }
}
