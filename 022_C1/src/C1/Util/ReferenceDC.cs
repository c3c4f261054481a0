using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Resources;
using System.IO;
using System.ComponentModel.Design;
using System.Windows.Forms;


namespace C1.Util
{
    // Manages DCs and Metafiles with high logical resolution
    // (DisplayDeviceCaps.LogPixelsX, DisplayDeviceCaps.LogPixelsY).
    // Useful for measurement, and creation of vector output.
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ReferenceDC : IDisposable
    {
        /// <summary>
        /// True when the DC was supplied by the caller. Dispose then leaves it alone, because this
        /// object does not own it.
        /// </summary>
        private bool _isUserHdc;
        private IntPtr _hdc;                // handle to DC
        private PointF _dpi;                // logical resolution (pixels per inch)
        private bool _useprinter;           // whether to try printer DCs first

        #region DC API wrappers

        private const int HORZRES = 8;
        private const int VERTRES = 10;
        private const int DT_RASDISPLAY = 1;
        private const int LOGPIXELSX = 88;  // Logical pixels/inch in X
        private const int LOGPIXELSY = 90;  // Logical pixels/inch in Y
        private const int HORZSIZE = 4;     // Horizontal size in millimeters
        private const int VERTSIZE = 6;     // Vertical size in millimeters
        private const int PHYSICALWIDTH = 110;  // Physical width in device units
        private const int PHYSICALHEIGHT = 111; // Physical height in device units
        private const int RASTERCAPS = 38;  //Device capabilities - RASTERCAPS

        //CreateIC is a substitution for CreateDC API wrapper 
        //(under Windows 95/98 CreateDC does not support wide characters at all and aborts with GPF)

        [DllImport("gdi32.dll")]
        static extern IntPtr CreateIC(string lpszDriverName, string lpszDeviceName, IntPtr lpszOutput, IntPtr lpInitData);

        [DllImport("gdi32.dll")]
        static extern IntPtr DeleteDC(IntPtr hDC);

        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hDC,int nIndex);

        #endregion

        /// <summary>
        /// Initializes an instance of a <see cref="ReferenceDC"/> object.
        /// </summary>
        /// <param name="tryPrinter">Whether to create measurement DC based on current printer.</param>
        public ReferenceDC(bool tryPrinter)
        {
            _useprinter = tryPrinter;

            // The rest will be initialized on demand
            _hdc   = IntPtr.Zero;
            _dpi = PointF.Empty;
        }

        /// <summary>
        /// Initializes an instance of a <see cref="ReferenceDC"/> object.
        /// </summary>
        public ReferenceDC() : this(true)
        {
        }

        /// <summary>
        /// Initializes an instance of a <see cref="ReferenceDC"/> object.
        /// </summary>
        /// <param name="hdc"><see cref="Hdc"/> to wrap.</param>
        /// <param name="dpi"><see cref="Dpi"/> of the wrapped <paramref name="hdc"/>.</param>
        public ReferenceDC(IntPtr hdc, PointF dpi)
        {
            // A caller-supplied DC is never created or deleted here. Hdc and Dpi return the given
            // values unchanged unless hdc is IntPtr.Zero, in which case they lazily create an
            // owned DC.
            _isUserHdc = true;
            _hdc = hdc;
            _dpi = dpi;
        }

        /// <summary>
        /// Disposes of the <see cref="ReferenceDC"/> object.
        /// </summary>
        public void Dispose()
        {
            // Only a DC this object created itself is deleted. Releasing a caller's handle would
            // break the caller's later drawing.
            if (_isUserHdc)
            {
                return;
            }
            // Dispose swallows failures so it can run from cleanup paths without throwing.
            try
            {
                FreeDC();
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Gets the device context in <see cref="Metafile"/> resolution.
        /// </summary>
        public IntPtr Hdc
        {
            get
            {
                // The DC is created on first use, so constructing a ReferenceDC costs nothing
                // until Hdc or Dpi is read.
                if (_hdc == IntPtr.Zero)
                {
                    InitDC();
                }

                return _hdc;
            }
        }

        /// <summary>
        /// Gets the resolution of <see cref="Metafile"/> coordinates (pixels per inch).
        /// </summary>
        public PointF Dpi
        {
            get
            {
                // Dpi triggers the same lazy creation as Hdc, so it is only meaningful after the
                // DC that defines it exists.
                if (_hdc == IntPtr.Zero)
                {
                    InitDC();
                }

                return _dpi;
            }
        }


        /// <summary>
        /// Creates a <see cref="Metafile"/> compatible with the reference DC.
        /// The resulting metafile has a size appropriate for the given rendering resolution.
        /// </summary>
        /// <remarks>
        /// <para>At lower resolutions small details might be lost. At low resolutions small details might move around.</para>
        /// <para>Use metafile frame units, larger than points (1/72in) to preserve maximum detail.</para>
        /// </remarks>
        /// <param name="sz">The size of the <see cref="Metafile"/> on the <see cref="Hdc"/>.</param>
        /// <returns>The new instance of <see cref="Metafile"/> object.</returns>
        public Metafile CreateMetafile(SizeF sz)
        {
            return CreateMetafile(null, sz, MetafileFrameUnit.Point, EmfType.EmfOnly);
        }

        /// <summary>
        /// Creates a <see cref="Metafile"/> compatible with the reference DC.
        /// The resulting metafile has a size appropriate for the given rendering resolution.
        /// </summary>
        /// <remarks>
        /// <para>At lower resolutions small details might be lost. At low resolutions small details might move around.</para>
        /// <para>Use metafile frame units, larger than points (1/72in) to preserve maximum detail.</para>
        /// </remarks>
        /// <param name="sz">The size of the <see cref="Metafile"/> on the <see cref="Hdc"/>.</param>
        /// <param name="unit">The <see cref="MetafileFrameUnit"/> to use to measure the frame.</param>
        /// <param name="type">One of the EmfType values.</param>
        /// <returns>The new instance of <see cref="Metafile"/> object.</returns>
        public Metafile CreateMetafile(SizeF sz, MetafileFrameUnit unit, EmfType type)
        {
            return CreateMetafile(null, sz, unit, type);
        }

        /// <summary>
        /// Creates a <see cref="Metafile"/> compatible with the reference DC.
        /// The resulting metafile has a size appropriate for the given rendering resolution.
        /// </summary>
        /// <remarks>
        /// <para>At lower resolutions small details might be lost. At low resolutions small details might move around.</para>
        /// <para>Use metafile frame units, larger than points (1/72in) to preserve maximum detail.</para>
        /// </remarks>
        /// <param name="stream">The stream the new <see langword="Metafile"/> object saves to.</param>
        /// <param name="sz">The size of the <see cref="Metafile"/> on the <see cref="Hdc"/>.</param>
        /// <param name="unit">The <see cref="MetafileFrameUnit"/> to use to measure the frame.</param>
        /// <param name="type">One of the EmfType values.</param>
        /// <returns>The new instance of <see cref="Metafile"/> object.</returns>
        public Metafile CreateMetafile(Stream stream, SizeF sz, MetafileFrameUnit unit, EmfType type)
        {
            // The frame starts at the origin and is measured in the given unit. For example, with
            // MetafileFrameUnit.Point a size of 612x792 is 8.5x11 inches.
            RectangleF frame = new RectangleF(Point.Empty, sz);             

            // With a stream the metafile records into it. Without one it is kept in memory. Both
            // use the reference DC for resolution.
            if (stream != null)
            {
                return new Metafile(stream, Hdc, frame, unit, type);
            }
            else
            {
                return new Metafile(Hdc, frame, unit, type);
            }
        }

        /// <summary>
        /// Order matters. A suitable printer DC is tried first, and the display is only the
        /// fallback when no printer DC was accepted.
        /// </summary>
        private void InitDC()
        {

            #region Attempt to create measuring DC compatible with printer

            try
            {
                // Printer enumeration or driver calls can throw. Any failure here simply falls
                // through to the display DC.
                if (_useprinter && PrinterSettings.InstalledPrinters.Count > 0)
                {
                    TryPrinterDC();
                }
            }
            catch
            {
                // ignore
            }

            #endregion

            #region Fall back to measuring DC compatible with screen
            
            // The display DC is created only if no printer DC was stored in _hdc.
            if (_hdc == IntPtr.Zero)
            {
                TryDisplayDC();
            }
            
            #endregion
        }

        // Releases the measuring DC
        private void FreeDC()
        {
            if (_hdc != IntPtr.Zero)
            {

                 // The handle is cleared after deletion so a later Hdc or Dpi read recreates the
                 // DC instead of using a freed handle.
                 DeleteDC(_hdc);                
                _hdc = IntPtr.Zero;
            }
        }


        // Creates measuring DC compatible with display
        private void TryDisplayDC()
        {
            // An information context is enough for measuring and for metafile reference. DPI comes
            // from the device's logical pixels per inch.
            _hdc = CreateIC("DISPLAY", null, IntPtr.Zero, IntPtr.Zero);             
            _dpi.X = GetDeviceCaps(_hdc, LOGPIXELSX);                
            _dpi.Y = GetDeviceCaps(_hdc, LOGPIXELSY);                


        }

        // Tries to create measuring DC compatible with current (or any other) printer
        private void TryPrinterDC()
        {
            // This instance starts out naming the default printer. TryPrinter changes its
            // PrinterName on each attempt.
            PrinterSettings ps = new PrinterSettings();

            // prefer the default printer, if it will do                 
            if (ps != null)
            {
                // The default printer is tried first. The loop below only runs if it is rejected.
                if (TryPrinter(ps, ps.PrinterName))
                {
                    return;
                }
            }
            // else try the other printers
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                if (TryPrinter(ps, printer))
                {
                    return;
                }
            }
        }

        // Tries to create measuring DC compatible with the specified printer
        private bool TryPrinter(PrinterSettings ps, string printer)
        {
            // Changing PrinterName retargets this settings object, so later reads describe the
            // printer just named.
            ps.PrinterName = printer;
            if (!ps.IsValid)
            {
                // this is the case when a driver is not installed, honest!
                return false;
            }

            // Only square resolutions of at least 300 dpi are accepted. For example, 600x600
            // passes, while 300x600 and 200x200 are rejected.
            PrinterResolution pr = ps.DefaultPageSettings.PrinterResolution;
            // *even* laser printers may support square resolutions at the basic level...                
            if (pr.X != pr.Y || pr.X < 300)
            {
                return false;
            }

            // The DC is opened through the spooler for this printer name. Its reported DPI must
            // agree with the printer settings before it is kept.
            IntPtr hdc = CreateIC("WINSPOOL", printer, IntPtr.Zero, IntPtr.Zero);                
            PointF dpi = new PointF();
            // A candidate is rejected if RASTERCAPS bit 1 is clear or its logical DPI differs from
            // the settings resolution.
            dpi.X = GetDeviceCaps(hdc, LOGPIXELSX);
            dpi.Y = GetDeviceCaps(hdc, LOGPIXELSY);

            // check capabilities && match resolutions with printer settings
            if ((GetDeviceCaps(hdc, RASTERCAPS) & 1) == 0 || dpi.X != pr.X || dpi.Y != pr.Y)
            {
                // A rejected candidate DC is deleted here because it is never stored in _hdc.
                DeleteDC(hdc);
                return false;
            }

            // Fields are assigned only after every check has passed, so _hdc stays zero after a
            // failed attempt and the caller keeps searching.
            _dpi = dpi;
            _hdc = hdc;
            return true;
        }
    }
}
