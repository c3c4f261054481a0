using System;
using System.Drawing;
using C1.WPF.Document;

/// <summary>
/// The graphics the report measures rich text with: a screen-compatible graphics of a one-pixel bitmap.
/// </summary>
internal class GraphicsHolder : IDisposable
{
    private Bitmap _bitmap;

    private GraphicsHolder()
    {
        _bitmap = new Bitmap(1, 1);
        Graphics = Graphics.FromImage(_bitmap);
    }

    /// <summary>Gets the graphics.</summary>
    public Graphics Graphics { get; private set; }

    /// <summary>
    /// Creates the measurement graphics for a device. Only the screen is available, so the device and the
    /// printer name returned are the screen's (no printer).
    /// </summary>
    public static GraphicsHolder FromDevice(MeasurementDevice device, string documentTitle, ref MeasurementDevice actualDevice, ref string printerName)
    {
        actualDevice = MeasurementDevice.Screen;
        printerName = null;
        return new GraphicsHolder();
    }

    public void Dispose()
    {
        if (Graphics != null)
        {
            Graphics.Dispose();
            Graphics = null;
        }
        if (_bitmap != null)
        {
            _bitmap.Dispose();
            _bitmap = null;
        }
    }
}
