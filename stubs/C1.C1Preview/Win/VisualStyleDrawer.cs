// Stand-in for the Windows helper library's theme drawer (outside code): draws theme parts through
// uxtheme.dll (Windows only), opening one theme handle per class.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace C1.Util.Win
{
    /// <summary>The theme classes the renderers draw.</summary>
    internal enum CLASSES
    {
        BUTTON,
        COMBOBOX,
        EDIT
    }

    /// <summary>Theme states of the EDIT text field part.</summary>
    internal enum TextBoxState
    {
        Normal = 1,
        Hot = 2,
        Selected = 3,
        Disabled = 4,
        Focused = 5,
        ReadOnly = 6
    }

    /// <summary>Theme states of the BUTTON push button part.</summary>
    internal enum PushButtonState
    {
        Normal = 1,
        Hot = 2,
        Pressed = 3,
        Disabled = 4,
        Default = 5
    }

    /// <summary>Theme states of the BUTTON check box part.</summary>
    internal enum CheckBoxState
    {
        UncheckedNormal = 1,
        UncheckedHot = 2,
        UncheckedPressed = 3,
        UncheckedDisabled = 4,
        CheckedNormal = 5,
        CheckedHot = 6,
        CheckedPressed = 7,
        CheckedDisabled = 8,
        MixedNormal = 9,
        MixedHot = 10,
        MixedPressed = 11,
        MixedDisabled = 12
    }

    /// <summary>Theme states of the BUTTON radio button part.</summary>
    internal enum RadioButtonState
    {
        UncheckedNormal = 1,
        UncheckedHot = 2,
        UncheckedPressed = 3,
        UncheckedDisabled = 4,
        CheckedNormal = 5,
        CheckedHot = 6,
        CheckedPressed = 7,
        CheckedDisabled = 8
    }

    /// <summary>Theme states of the COMBOBOX drop-down button part.</summary>
    internal enum ComboBoxState
    {
        Normal = 1,
        Hot = 2,
        Pressed = 3,
        Disabled = 4
    }

    /// <summary>
    /// Draws theme parts; Enabled says whether visual styles are on. Dispose closes the theme handles.
    /// </summary>
    internal class VisualStyleDrawer : IDisposable
    {
        private readonly Dictionary<CLASSES, IntPtr> _themes = new Dictionary<CLASSES, IntPtr>();

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenThemeData(IntPtr hwnd, string classList);

        [DllImport("uxtheme.dll")]
        private static extern int CloseThemeData(IntPtr theme);

        [DllImport("uxtheme.dll")]
        private static extern bool IsThemeActive();

        [DllImport("uxtheme.dll")]
        private static extern int DrawThemeBackground(IntPtr theme, IntPtr hdc, int part, int state, ref Win32.RECT rect, IntPtr clip);

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        private static extern int DrawThemeText(IntPtr theme, IntPtr hdc, int part, int state, string text, int count, int flags, int flags2, ref Win32.RECT rect);

        [DllImport("uxtheme.dll")]
        private static extern int GetThemeBackgroundContentRect(IntPtr theme, IntPtr hdc, int part, int state, ref Win32.RECT bounds, out Win32.RECT content);

        [DllImport("uxtheme.dll")]
        private static extern bool IsThemeBackgroundPartiallyTransparent(IntPtr theme, int part, int state);

        /// <summary>Whether themes are active (false where there is no uxtheme).</summary>
        internal static bool Enabled
        {
            get
            {
                try
                {
                    return Environment.OSVersion.Platform == PlatformID.Win32NT && IsThemeActive();
                }
                catch (DllNotFoundException)
                {
                    return false;
                }
                catch (EntryPointNotFoundException)
                {
                    return false;
                }
            }
        }

        /// <summary>Fills the rectangle with the window colour before a transparent theme part is drawn.</summary>
        internal static void FillRect(IntPtr g, IntPtr hdc, Rectangle rect)
        {
            using (C1.C1Preview.GraphicsUtils.GdiDc dc = new C1.C1Preview.GraphicsUtils.GdiDc(hdc))
                dc.FillRect(rect, SystemColors.Window);
        }

        private IntPtr Theme(CLASSES cls)
        {
            IntPtr theme;
            if (!_themes.TryGetValue(cls, out theme))
            {
                theme = OpenThemeData(IntPtr.Zero, cls.ToString());
                _themes[cls] = theme;
            }
            return theme;
        }

        internal void DrawBackground(CLASSES cls, IntPtr hdc, int part, int state, Rectangle rect)
        {
            Win32.RECT r = new Win32.RECT(rect);
            DrawThemeBackground(Theme(cls), hdc, part, state, ref r, IntPtr.Zero);
        }

        internal void DrawText(CLASSES cls, IntPtr hdc, int part, int state, string text, int format, Rectangle rect)
        {
            Win32.RECT r = new Win32.RECT(rect);
            DrawThemeText(Theme(cls), hdc, part, state, text, text.Length, format, 0, ref r);
        }

        internal Rectangle GetBackgroundContentRectangle(CLASSES cls, IntPtr hdc, int part, int state, Rectangle rect)
        {
            Win32.RECT bounds = new Win32.RECT(rect);
            Win32.RECT content;
            GetThemeBackgroundContentRect(Theme(cls), hdc, part, state, ref bounds, out content);
            return content.ToRectangle();
        }

        /// <summary>Whether the part is partly transparent, so the background must be filled first.</summary>
        internal bool DrawBackgroundIsNeeded(int part, int state, CLASSES cls)
        {
            return Enabled && IsThemeBackgroundPartiallyTransparent(Theme(cls), part, state);
        }

        void IDisposable.Dispose()
        {
            foreach (IntPtr theme in _themes.Values)
            {
                if (theme != IntPtr.Zero)
                    CloseThemeData(theme);
            }
            _themes.Clear();
        }
    }
}
