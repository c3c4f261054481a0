using C1.Util.DX;
using System;
using System.Windows.Input;
using WpfKey = System.Windows.Input.Key;

namespace C1.WPF.DxToolkit
{
    #region Exceptions
    /// <summary>
    /// Thrown for layout failures; carries only a message, with no inner exception.
    /// </summary>
    public class DxLayoutException : Exception { public DxLayoutException(string message) : base(message) { } }
    #endregion
}

#region Animator
/// <summary>
/// Base for timed animations tied to one content item. Subclasses supply the per-tick step and the
/// rewind. Owner and index are fixed at construction; only the timestamp changes afterwards.
/// </summary>
abstract class Animator
{
    ContentItem _owner;
    long _timestamp;
    int _index;

    internal Animator(ContentItem owner, int index)
    {
        _owner = owner;
        _index = index;
    }
    internal ContentItem Owner { get { return _owner; } }
    internal int Index { get { return _index; } }
    /// <summary>
    /// Starts at zero and is set from outside. Nothing in this class reads it.
    /// </summary>
    internal long Timestamp { get { return _timestamp; } set { _timestamp = value; } }
    /// <summary>
    /// Called with the current time. What the returned flag means is left to each subclass.
    /// </summary>
    internal abstract bool Advance(long now);
    internal abstract void Reset();
}
#endregion

/// <summary>
/// Process-wide DPI state shared by every viewer. The defaults of 96 by 96 give a scale of 1 until
/// SetDpi is called.
/// </summary>
static class DpiScale
{
    internal const double ScrollTm = 0.2;
    internal const double ScrollPower = 0.5;
    internal const float DefaultStepSize = 10f;
    internal const float FineStepSize = 0.05f;
    internal const float TinyEpsilon = 0.003f;
    internal const float HalfValue = 0.5f;
    internal const float MinimumOffset = -80;
    internal const float MinimumLimit = -80;
    internal const Double MaxDuration = 1000 * 1000 * 8;
    internal static float ScaleAverage = 1, InverseScale = 1, DpiX = 96, DpiY = 96;
    /// <summary>
    /// Both scale values use the mean of the two axes, so unequal DPI yields one averaged factor.
    /// For 144 by 144, ScaleAverage is 1.5 and InverseScale about 0.667. For 120 by 96, they are
    /// 1.125 and about 0.889. The math is in float, so a zero sum gives infinity for InverseScale
    /// rather than an exception. The four fields are written one after another, not as a unit.
    /// </summary>
    internal static void SetDpi(float dpiX, float dpiY)
    {
        ScaleAverage = (dpiX + dpiY) / (96*2);
        InverseScale = (96*2) / (dpiX + dpiY);
        DpiX = dpiX;
        DpiY = dpiY;
    }
}

#region KeyEventArgs2
/// <summary>
/// Keyboard event in the viewer's own key vocabulary. It keeps the unwrapped WPF key value and a
/// location that separates keys sharing one code.
/// </summary>
class KeyEventArgs2 : EventArgs
{
    int _virtualKey;
    KeyLocation _location;
    KeyCode _key;
    KeyCode _modifiers;
    bool _handled;

    /// <summary>
    /// Modifiers come from the modKeys argument, not from the event. Only Shift, Control and Alt
    /// are kept; the Windows modifier is dropped.
    /// </summary>
    internal KeyEventArgs2(KeyEventArgs args, ModifierKeys modKeys)
    {
        _modifiers = KeyCode.None;
        if ((modKeys & ModifierKeys.Shift) != 0)
            _modifiers |= KeyCode.Shift;
        if ((modKeys & ModifierKeys.Control) != 0)
            _modifiers |= KeyCode.Control;
        if ((modKeys & ModifierKeys.Alt) != 0)
            _modifiers |= KeyCode.Alt;

        // WPF reports Key.System for Alt combinations and F10, and placeholder keys for IME and
        // dead-key input. Unwrapping first lets MapKey see the physical key; without it those
        // presses would map to None.
        WpfKey key = args.Key;
        if (key == WpfKey.System)
            key = args.SystemKey;
        else if (key == WpfKey.ImeProcessed)
            key = args.ImeProcessedKey;
        else if (key == WpfKey.DeadCharProcessed)
            key = args.DeadCharProcessedKey;
        // This is the WPF Key enum value, not a Win32 virtual-key code; the two numberings differ.
        _virtualKey = (int)key;
        MapKey(key);
    }

    /// <summary>
    /// These query the keyboard state at call time, not at the time of the event.
    /// </summary>
    public static bool IsInsertToggled() { return (Keyboard.GetKeyStates(WpfKey.Insert) & KeyStates.Toggled) != 0; }
    public static bool IsNumLockToggled() { return (Keyboard.GetKeyStates(WpfKey.NumLock) & KeyStates.Toggled) != 0; }
    public static bool IsCapsLockToggled() { return (Keyboard.GetKeyStates(WpfKey.Capital) & KeyStates.Toggled) != 0; }
    public static bool IsScrollLockToggled() { return (Keyboard.GetKeyStates(WpfKey.Scroll) & KeyStates.Toggled) != 0; }

    public KeyCode Key { get { return _key; } }
    public KeyLocation Location { get { return _location; } }
    public int VirtualKey { get { return _virtualKey; } }
    /// <summary>
    /// The key code and modifier bits OR'd into one value, for matching combinations in a single
    /// comparison.
    /// </summary>
    public KeyCode ModifiedKey { get { return _key | _modifiers; } }
    public KeyCode Modifiers { get { return _modifiers; } }
    public bool HasNoModifiers { get { return _modifiers == KeyCode.None; } }
    public bool HasShift { get { return (_modifiers & KeyCode.Shift) != 0; } }
    public bool HasControl { get { return (_modifiers & KeyCode.Control) != 0; } }
    public bool HasAlt { get { return (_modifiers & KeyCode.Alt) != 0; } }
    public bool IsHandled { get { return _handled; } set { _handled = value; } }

    /// <summary>
    /// Any key not listed leaves Key as None and Location as Standard. Left and right variants
    /// share one code and differ only by Location.
    /// </summary>
    void MapKey(WpfKey key)
    {
        KeyCode code = KeyCode.None;
        KeyLocation location = KeyLocation.Standard;
        switch (key)
        {
            case WpfKey.Cancel: code = KeyCode.Cancel; break;
            case WpfKey.Back: code = KeyCode.Back; break;
            case WpfKey.Tab: code = KeyCode.Tab; break;
            case WpfKey.LineFeed: code = KeyCode.LineFeed; break;
            case WpfKey.Clear: code = KeyCode.Clear; break;
            case WpfKey.Return: code = KeyCode.Return; break;
            case WpfKey.Pause: code = KeyCode.Pause; break;
            case WpfKey.Capital: code = KeyCode.Capital; break;
            case WpfKey.KanaMode: code = KeyCode.Kana; location = KeyLocation.Extended; break;
            case WpfKey.JunjaMode: code = KeyCode.Junja; location = KeyLocation.Extended; break;
            case WpfKey.FinalMode: code = KeyCode.Final; location = KeyLocation.Extended; break;
            case WpfKey.HanjaMode: code = KeyCode.Hanja; location = KeyLocation.Extended; break;
            case WpfKey.Escape: code = KeyCode.Escape; break;
            case WpfKey.ImeConvert: code = KeyCode.Convert; location = KeyLocation.Extended; break;
            case WpfKey.ImeNonConvert: code = KeyCode.NonConvert; location = KeyLocation.Extended; break;
            case WpfKey.ImeAccept: code = KeyCode.Accept; location = KeyLocation.Extended; break;
            case WpfKey.ImeModeChange: code = KeyCode.ModeChange; location = KeyLocation.Extended; break;
            case WpfKey.Space: code = KeyCode.Space; break;
            case WpfKey.Prior: code = KeyCode.Prior; break;
            case WpfKey.Next: code = KeyCode.Next; break;
            case WpfKey.End: code = KeyCode.End; break;
            case WpfKey.Home: code = KeyCode.Home; break;
            case WpfKey.Left: code = KeyCode.Left; break;
            case WpfKey.Up: code = KeyCode.Up; break;
            case WpfKey.Right: code = KeyCode.Right; break;
            case WpfKey.Down: code = KeyCode.Down; break;
            case WpfKey.Select: code = KeyCode.Select; break;
            case WpfKey.Print: code = KeyCode.Print; break;
            case WpfKey.Execute: code = KeyCode.Execute; break;
            case WpfKey.Snapshot: code = KeyCode.Snapshot; break;
            case WpfKey.Insert: code = KeyCode.Insert; break;
            case WpfKey.Delete: code = KeyCode.Delete; break;
            case WpfKey.Help: code = KeyCode.Help; break;
            case WpfKey.D0: code = KeyCode.D0; break;
            case WpfKey.D1: code = KeyCode.D1; break;
            case WpfKey.D2: code = KeyCode.D2; break;
            case WpfKey.D3: code = KeyCode.D3; break;
            case WpfKey.D4: code = KeyCode.D4; break;
            case WpfKey.D5: code = KeyCode.D5; break;
            case WpfKey.D6: code = KeyCode.D6; break;
            case WpfKey.D7: code = KeyCode.D7; break;
            case WpfKey.D8: code = KeyCode.D8; break;
            case WpfKey.D9: code = KeyCode.D9; break;
            case WpfKey.A: code = KeyCode.A; break;
            case WpfKey.B: code = KeyCode.B; break;
            case WpfKey.C: code = KeyCode.C; break;
            case WpfKey.D: code = KeyCode.D; break;
            case WpfKey.E: code = KeyCode.E; break;
            case WpfKey.F: code = KeyCode.F; break;
            case WpfKey.G: code = KeyCode.G; break;
            case WpfKey.H: code = KeyCode.H; break;
            case WpfKey.I: code = KeyCode.I; break;
            case WpfKey.J: code = KeyCode.J; break;
            case WpfKey.K: code = KeyCode.K; break;
            case WpfKey.L: code = KeyCode.L; break;
            case WpfKey.M: code = KeyCode.M; break;
            case WpfKey.N: code = KeyCode.N; break;
            case WpfKey.O: code = KeyCode.O; break;
            case WpfKey.P: code = KeyCode.P; break;
            case WpfKey.Q: code = KeyCode.Q; break;
            case WpfKey.R: code = KeyCode.R; break;
            case WpfKey.S: code = KeyCode.S; break;
            case WpfKey.T: code = KeyCode.T; break;
            case WpfKey.U: code = KeyCode.U; break;
            case WpfKey.V: code = KeyCode.V; break;
            case WpfKey.W: code = KeyCode.W; break;
            case WpfKey.X: code = KeyCode.X; break;
            case WpfKey.Y: code = KeyCode.Y; break;
            case WpfKey.Z: code = KeyCode.Z; break;
            case WpfKey.LWin: code = KeyCode.Win; location = KeyLocation.Left; break;
            case WpfKey.RWin: code = KeyCode.Win; location = KeyLocation.Right; break;
            case WpfKey.Apps: code = KeyCode.Apps; break;
            case WpfKey.Sleep: code = KeyCode.Sleep; break;
            // Number-pad digits reuse the top-row D0 to D9 codes, so only Location tells them
            // apart.
            case WpfKey.NumPad0: code = KeyCode.D0; location = KeyLocation.NumPad; break;
            case WpfKey.NumPad1: code = KeyCode.D1; location = KeyLocation.NumPad; break;
            case WpfKey.NumPad2: code = KeyCode.D2; location = KeyLocation.NumPad; break;
            case WpfKey.NumPad3: code = KeyCode.D3; location = KeyLocation.NumPad; break;
            case WpfKey.NumPad4: code = KeyCode.D4; location = KeyLocation.NumPad; break;
            case WpfKey.NumPad5: code = KeyCode.D5; location = KeyLocation.NumPad; break;
            case WpfKey.NumPad6: code = KeyCode.D6; location = KeyLocation.NumPad; break;
            case WpfKey.NumPad7: code = KeyCode.D7; location = KeyLocation.NumPad; break;
            case WpfKey.NumPad8: code = KeyCode.D8; location = KeyLocation.NumPad; break;
            case WpfKey.NumPad9: code = KeyCode.D9; location = KeyLocation.NumPad; break;
            case WpfKey.Multiply: code = KeyCode.Multiply; location = KeyLocation.NumPad; break;
            case WpfKey.Add: code = KeyCode.Add; location = KeyLocation.NumPad; break;
            case WpfKey.Separator: code = KeyCode.Separator; location = KeyLocation.NumPad; break;
            case WpfKey.Subtract: code = KeyCode.Subtract; location = KeyLocation.NumPad; break;
            case WpfKey.Decimal: code = KeyCode.Decimal; location = KeyLocation.NumPad; break;
            case WpfKey.Divide: code = KeyCode.Divide; location = KeyLocation.NumPad; break;
            case WpfKey.F1: code = KeyCode.F1; break;
            case WpfKey.F2: code = KeyCode.F2; break;
            case WpfKey.F3: code = KeyCode.F3; break;
            case WpfKey.F4: code = KeyCode.F4; break;
            case WpfKey.F5: code = KeyCode.F5; break;
            case WpfKey.F6: code = KeyCode.F6; break;
            case WpfKey.F7: code = KeyCode.F7; break;
            case WpfKey.F8: code = KeyCode.F8; break;
            case WpfKey.F9: code = KeyCode.F9; break;
            case WpfKey.F10: code = KeyCode.F10; break;
            case WpfKey.F11: code = KeyCode.F11; break;
            case WpfKey.F12: code = KeyCode.F12; break;
            case WpfKey.F13: code = KeyCode.F13; break;
            case WpfKey.F14: code = KeyCode.F14; break;
            case WpfKey.F15: code = KeyCode.F15; break;
            case WpfKey.F16: code = KeyCode.F16; break;
            case WpfKey.F17: code = KeyCode.F17; break;
            case WpfKey.F18: code = KeyCode.F18; break;
            case WpfKey.F19: code = KeyCode.F19; break;
            case WpfKey.F20: code = KeyCode.F20; break;
            case WpfKey.F21: code = KeyCode.F21; break;
            case WpfKey.F22: code = KeyCode.F22; break;
            case WpfKey.F23: code = KeyCode.F23; break;
            case WpfKey.F24: code = KeyCode.F24; break;
            case WpfKey.NumLock: code = KeyCode.NumLock; break;
            case WpfKey.Scroll: code = KeyCode.Scroll; break;
            case WpfKey.LeftShift: code = KeyCode.Shift; location = KeyLocation.Left; break;
            case WpfKey.RightShift: code = KeyCode.Shift; location = KeyLocation.Right; break;
            case WpfKey.LeftCtrl: code = KeyCode.Control; location = KeyLocation.Left; break;
            case WpfKey.RightCtrl: code = KeyCode.Control; location = KeyLocation.Right; break;
            // Alt maps to the Menu code, not to KeyCode.Alt. The Alt modifier bit comes from
            // modKeys instead.
            case WpfKey.LeftAlt: code = KeyCode.Menu; location = KeyLocation.Left; break;
            case WpfKey.RightAlt: code = KeyCode.Menu; location = KeyLocation.Right; break;
            case WpfKey.BrowserBack: code = KeyCode.BrowserBack; location = KeyLocation.Browser; break;
            case WpfKey.BrowserForward: code = KeyCode.BrowserForward; location = KeyLocation.Browser; break;
            case WpfKey.BrowserRefresh: code = KeyCode.BrowserRefresh; location = KeyLocation.Browser; break;
            case WpfKey.BrowserStop: code = KeyCode.BrowserStop; location = KeyLocation.Browser; break;
            case WpfKey.BrowserSearch: code = KeyCode.BrowserSearch; location = KeyLocation.Browser; break;
            case WpfKey.BrowserFavorites: code = KeyCode.BrowserFavorites; location = KeyLocation.Browser; break;
            case WpfKey.BrowserHome: code = KeyCode.BrowserHome; location = KeyLocation.Browser; break;
            case WpfKey.VolumeMute: code = KeyCode.VolumeMute; location = KeyLocation.Media; break;
            case WpfKey.VolumeDown: code = KeyCode.VolumeDown; location = KeyLocation.Media; break;
            case WpfKey.VolumeUp: code = KeyCode.VolumeUp; location = KeyLocation.Media; break;
            case WpfKey.MediaNextTrack: code = KeyCode.MediaNextTrack; location = KeyLocation.Media; break;
            case WpfKey.MediaPreviousTrack: code = KeyCode.MediaPreviousTrack; location = KeyLocation.Media; break;
            case WpfKey.MediaStop: code = KeyCode.MediaStop; location = KeyLocation.Media; break;
            case WpfKey.MediaPlayPause: code = KeyCode.MediaPlayPause; location = KeyLocation.Media; break;
            case WpfKey.LaunchMail: code = KeyCode.LaunchMail; location = KeyLocation.Media; break;
            case WpfKey.SelectMedia: code = KeyCode.SelectMedia; location = KeyLocation.Media; break;
            case WpfKey.LaunchApplication1: code = KeyCode.LaunchApplication1; location = KeyLocation.Media; break;
            case WpfKey.LaunchApplication2: code = KeyCode.LaunchApplication2; location = KeyLocation.Media; break;
            case WpfKey.Oem1: code = KeyCode.Oem1; location = KeyLocation.Oem; break;
            case WpfKey.OemPlus: code = KeyCode.OemPlus; location = KeyLocation.Oem; break;
            case WpfKey.OemComma: code = KeyCode.OemComma; location = KeyLocation.Oem; break;
            case WpfKey.OemMinus: code = KeyCode.OemMinus; location = KeyLocation.Oem; break;
            case WpfKey.OemPeriod: code = KeyCode.OemPeriod; location = KeyLocation.Oem; break;
            case WpfKey.Oem2: code = KeyCode.Oem2; location = KeyLocation.Oem; break;
            case WpfKey.Oem3: code = KeyCode.Oem3; location = KeyLocation.Oem; break;
            case WpfKey.AbntC1: code = KeyCode.AbntC1; location = KeyLocation.Oem; break;
            case WpfKey.AbntC2: code = KeyCode.AbntC2; location = KeyLocation.Oem; break;
            case WpfKey.Oem4: code = KeyCode.Oem4; location = KeyLocation.Oem; break;
            case WpfKey.Oem5: code = KeyCode.Oem5; location = KeyLocation.Oem; break;
            case WpfKey.Oem6: code = KeyCode.Oem6; location = KeyLocation.Oem; break;
            case WpfKey.Oem7: code = KeyCode.Oem7; location = KeyLocation.Oem; break;
            case WpfKey.Oem8: code = KeyCode.Oem8; location = KeyLocation.Oem; break;
            case WpfKey.Oem102: code = KeyCode.Oem102; location = KeyLocation.Oem; break;
            case WpfKey.OemAttn: code = KeyCode.OemAttn; location = KeyLocation.Extended; break;
            case WpfKey.OemFinish: code = KeyCode.OemFinish; location = KeyLocation.Extended; break;
            case WpfKey.OemCopy: code = KeyCode.OemCopy; location = KeyLocation.Extended; break;
            case WpfKey.OemAuto: code = KeyCode.OemAuto; location = KeyLocation.Extended; break;
            case WpfKey.OemEnlw: code = KeyCode.OemEnlw; location = KeyLocation.Extended; break;
            case WpfKey.OemBackTab: code = KeyCode.OemBackTab; location = KeyLocation.Extended; break;
            case WpfKey.Attn: code = KeyCode.Attn; location = KeyLocation.Extended; break;
            case WpfKey.CrSel: code = KeyCode.CrSel; location = KeyLocation.Extended; break;
            case WpfKey.ExSel: code = KeyCode.ExSel; location = KeyLocation.Extended; break;
            case WpfKey.EraseEof: code = KeyCode.EraseEof; location = KeyLocation.Extended; break;
            case WpfKey.Play: code = KeyCode.Play; location = KeyLocation.Extended; break;
            case WpfKey.Zoom: code = KeyCode.Zoom; location = KeyLocation.Extended; break;
            case WpfKey.NoName: code = KeyCode.NoName; location = KeyLocation.Extended; break;
            case WpfKey.Pa1: code = KeyCode.Pa1; location = KeyLocation.Extended; break;
            case WpfKey.OemClear: code = KeyCode.OemClear; location = KeyLocation.Oem; break;
        }
        _location = location;
        _key = code;
    }
}
#endregion

#region TextInputEventArgs
/// <summary>
/// A typed character. The character is settable, so a handler can replace it before later handlers
/// see it.
/// </summary>
class TextInputEventArgs : EventArgs
{
    public TextInputEventArgs(char key)
    {
        _char = key;
    }

    public char Character
    {
        get { return _char; }
        set { _char = value; }
    }

    public bool IsHandled
    {
        get { return _handled; }
        set { _handled = value; }
    }

    char _char;
    bool _handled;
}
#endregion

#region InputEventArgs
/// <summary>
/// Pointer event built either from a raw Win32 mouse message or from explicit managed values. Flag
/// bits share one int, and Flags is publicly settable.
/// </summary>
class InputEventArgs : EventArgs
{
    const int WM_LBUTTONUP = 0x0202;
    const int WM_RBUTTONUP = 0x0205;
    const int WM_MBUTTONUP = 0x0208;
    const int WM_MOUSEWHEEL = 0x020A;

    const int LeftFlag = 1;
    const int RightFlag = 2;
    const int PressedFlag = 4;
    const int ReleasedFlag = 8;
    const int WheelFlag = 16;

    long _timestamp;
    InputEventKind _target;
    PointerAction _action;
    object _tag;
    int _flags;
    int _delta;
    int _x;
    int _y;
    int _clicks;
    float _scaleX;
    float _scaleY;
    bool _flagged;
    bool _handled;

    /// <summary>
    /// Action stays Move on every path here. The wheel path leaves ClickCount at 0; all other
    /// messages get 1.
    /// </summary>
    internal InputEventArgs(long timeStamp, ref NativeApi.NativeMessage msg)
    {
        _timestamp = timeStamp;
        _action = PointerAction.Move;
        // The raw low word of wParam is kept as-is, so its bits are read through the same masks as
        // LeftFlag to WheelFlag.
        _flags = NativeApi.LOWORD(msg.wParam);
        if (msg.message == WM_MOUSEWHEEL)
        {
            // Only the direction survives: the delta becomes -1, 0 or +1, and the magnitude is
            // dropped.
            _delta = Math.Sign(NativeApi.HIWORD(msg.wParam));
            // Wheel messages carry screen coordinates, unlike other mouse messages. They must be
            // mapped to the window's client area to match the other events.
            Point2L pnt = new Point2L() { X = NativeApi.GET_X_LPARAM(msg.lParam), Y = NativeApi.GET_Y_LPARAM(msg.lParam) };
            NativeApi.ScreenToClient(msg.hwnd, ref pnt);
            _x = pnt.X;
            _y = pnt.Y;
            return;
        }
        // Non-wheel mouse messages already carry client coordinates.
        _x = NativeApi.GET_X_LPARAM(msg.lParam);
        _y = NativeApi.GET_Y_LPARAM(msg.lParam);
        _clicks = 1;
        // On a button-up message the key-state word no longer shows the released button. Its bit
        // is added back here so handlers can tell which button was let go.
        if (msg.message == WM_LBUTTONUP)
        {
            _flags |= LeftFlag;
            return;
        }
        if (msg.message == WM_RBUTTONUP)
        {
            _flags |= RightFlag;
            return;
        }
        // The middle button is recorded under WheelFlag.
        if (msg.message == WM_MBUTTONUP)
            _flags |= WheelFlag;
    }

    /// <summary>
    /// Never sets PressedFlag or ReleasedFlag, so IsPlain holds unless Flags is changed later.
    /// ClickCount is 1 when either button is given, otherwise 0.
    /// </summary>
    internal InputEventArgs(PointerAction action, int x, int y, long timeStamp, bool leftButton, bool rightButton)
    {
        _timestamp = timeStamp;
        _action = action;
        _flags = 0;
        if (leftButton)
        {
            _flags |= LeftFlag;
            _clicks = 1;
        }
        if (rightButton)
        {
            _flags |= RightFlag;
            _clicks = 1;
        }
        _x = x;
        _y = y;
    }

    public InputEventKind Target { get { return _target; } set { _target = value; } }
    public PointerAction Action { get { return _action; } }
    public bool IsButtonDown { get { return _action == PointerAction.Down; } }
    public bool IsButtonUp { get { return _action == PointerAction.Up; } }
    public bool IsMove { get { return _action == PointerAction.Move; } }
    public bool IsPressed { get { return (_flags & PressedFlag) != 0; } }
    public bool IsReleased { get { return (_flags & ReleasedFlag) != 0; } }
    /// <summary>
    /// True when neither the Pressed bit nor the Released bit is set.
    /// </summary>
    public bool IsPlain { get { return (_flags & (PressedFlag | ReleasedFlag)) == 0; } }
    public long Timestamp { get { return _timestamp; } }
    public int WheelDelta { get { return _delta; } }
    public int X { get { return _x; } }
    public int Y { get { return _y; } }
    /// <summary>
    /// Both scales are 0 until a caller assigns them.
    /// </summary>
    public float ScaleX { get { return _scaleX; } set { _scaleX = value; } }
    public float ScaleY { get { return _scaleY; } set { _scaleY = value; } }
    /// <summary>
    /// The middle button counts here through WheelFlag.
    /// </summary>
    public bool HasButtonFlag { get { return (_flags & (LeftFlag | RightFlag | WheelFlag)) != 0; } }
    public bool IsLeftButton { get { return (_flags & LeftFlag) != 0; } }
    public bool IsRightButton { get { return (_flags & RightFlag) != 0; } }
    public bool IsWheel { get { return (_flags & WheelFlag) != 0; } }
    public bool IsFlagged { get { return _flagged; } set { _flagged = value; } }
    public int Flags { get { return _flags; } set { _flags = value; } }
    public int ClickCount { get { return _clicks; } internal set { _clicks = value; } }
    public object Tag { get { return _tag; } set { _tag = value; } }
    public bool IsHandled { get { return _handled; } set { _handled = value; } }
}
#endregion
