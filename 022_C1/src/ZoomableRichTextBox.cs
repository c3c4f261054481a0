/*
 * A borderless single-line RichTextBox that can be zoomed and can hide its text behind a password
 * character. It draws its own text when it gets WM_PRINT. SetZoomBounds places the control, keeps
 * the requested zoom and clamps the value it passes to ZoomFactor. The password character is kept
 * in a field and sent to the native control whenever a handle exists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using C1.Util.Win;
using static C1.C1Preview.GraphicsUtils;


[ToolboxItem(false)]
internal class ZoomableRichTextBox : RichTextBox
{
    private const float MinZoom = 0.0015625f;
    private const float MidZoom = 0.015625f;
    private const float MaxZoom = 64.0f;

    int _ignoreZooming = 0;
    char _password = (char)0;
    double _zoom = 1.0;

    public ZoomableRichTextBox()
    {
        Multiline = false;
        BorderStyle = BorderStyle.None;
    }

    void RefreshPasswordChar()
    {
        Win32.SendMessage(Handle, 0xCCu /* EM_SETPASSWORDCHAR */, new IntPtr(_password), IntPtr.Zero);
    }

    protected void SuppressPainting()
    {
        // This counter can be nested: two Suppress calls need two Resume calls before
        // IsPaintSuppressed becomes false.
        _ignoreZooming++;
    }

    protected void ResumePainting()
    {
        _ignoreZooming--;
    }

    protected override void CreateHandle()
    {
        base.CreateHandle();   

        // The password character may have been set before the handle existed, so it is sent again
        // once the handle is created.
        RefreshPasswordChar();
    }        

    protected override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);
    }

    protected override void WndProc(ref Message m)
    {
        switch (m.Msg)
        {
            case 0x0317: // WM_PRINT
                string text = Text;
                // Empty text draws nothing and is not passed to the base control. A set
                // PasswordChar masks every character, so "abc" with '*' prints as "***".
                if (text != null && text.Length > 0)
                {
                    if (PasswordChar != 0)
                    {
                        text = new string(PasswordChar, text.Length);
                    }
                    using (var dc = new GdiDc(m.WParam, false))
                    {
                        // The background is filled with the parent's BackColor when there is a
                        // parent, and with the control's own BackColor otherwise.
                        dc.FillRect(ClientRectangle, Parent != null ? Parent.BackColor : BackColor);
                        dc.DrawText(text, ClientRectangle, Font, Enabled ? ForeColor : SystemColors.GrayText, 2084);
                    }
                }
                break;
            default:
                base.WndProc(ref m);
                break;
        }
    }

    protected bool IsPaintSuppressed
    {
        get
        {
            return (_ignoreZooming != 0);
        }
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams res = base.CreateParams;
            res.ExStyle |= (int)Win32.WS_EX_TRANSPARENT;
            return res;
        }
    }

    public void SetZoomBounds(Rectangle bounds, double zoom)
    {
        SetZoomBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height, zoom);
    }

    public void SetZoomBounds(int x, int y, int width, int height, double zoom)
    {
        _zoom = zoom;
        SetBounds(x, y, width, height);
        float fixedZoom = (float)_zoom;
        // ZoomFactor receives the zoom clamped to the range 0.0171875 to 63.9984375. For example,
        // 0.01 becomes 0.0171875, while ZoomLevel still returns 0.01.
        if (fixedZoom < (MidZoom + MinZoom))
            fixedZoom = MidZoom + MinZoom;
        if (fixedZoom > (MaxZoom - MinZoom))
            fixedZoom = MaxZoom - MinZoom;

        ZoomFactor = (float)fixedZoom;
    }

    public double ZoomLevel
    {
        get
        {
            return _zoom;
        }
    }

    public char PasswordChar
    {
        get
        {
            return _password;
        }
        set
        {
            // An unchanged value is not resent, and without a handle the message waits for
            // CreateHandle.
            if (_password == value)
                return;
            _password = value;
            if (IsHandleCreated)
                RefreshPasswordChar();
        }
    }
}
