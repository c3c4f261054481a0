// Stand-in for the preview engine's helpers (outside code): units, rounding, angles, flag bits,
// colours and gzip.
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace C1.C1Preview
{
    internal abstract class Utils
    {
        protected Utils()
        {
        }

        /// <summary>Compares doubles within a tolerance.</summary>
        public class FC
        {
            private readonly double _tolerance;

            public FC(double tolerance)
            {
                _tolerance = tolerance;
            }

            public bool EQ(double a, double b)
            {
                return Math.Abs(a - b) <= _tolerance;
            }
        }

        /// <summary>Mouse helpers for controls.</summary>
        public static class Functions
        {
            public static bool IsMouseOnControl(Control control)
            {
                return control.IsHandleCreated && control.ClientRectangle.Contains(control.PointToClient(Control.MousePosition));
            }
        }

        public static int Round(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>The angle brought into [0, 360).</summary>
        public static double AngleNorm(double angle)
        {
            angle %= 360d;
            return angle < 0 ? angle + 360d : angle;
        }

        /// <summary>Units per inch of a unit; pixel and document units use the given dpi.</summary>
        private static double UnitsPerInch(UnitTypeEnum unit, double dpi)
        {
            switch (unit)
            {
                case UnitTypeEnum.Point: return 72d;
                case UnitTypeEnum.Inch: return 1d;
                case UnitTypeEnum.Mm: return 25.4d;
                case UnitTypeEnum.Cm: return 2.54d;
                case UnitTypeEnum.Twip: return 1440d;
                case UnitTypeEnum.Document: return 300d;
                default: return dpi;
            }
        }

        public static double ConvertUnits(double value, UnitTypeEnum from, UnitTypeEnum to, double fromDpi, double toDpi)
        {
            return value / UnitsPerInch(from, fromDpi) * UnitsPerInch(to, toDpi);
        }

        public static bool TestFlagsBit(int flags, int position)
        {
            return (flags & (1 << position)) != 0;
        }

        public static void SetFlagsBit(ref int flags, int position, bool value)
        {
            if (value)
                flags |= 1 << position;
            else
                flags &= ~(1 << position);
        }

        public static bool TestFlags(int flags, int mask)
        {
            return (flags & mask) != 0;
        }

        public static void SetFlags(ref int flags, int mask, bool value)
        {
            if (value)
                flags |= mask;
            else
                flags &= ~mask;
        }

        public static void SetFlags(ref byte flags, byte mask, bool value)
        {
            if (value)
                flags |= mask;
            else
                flags &= (byte)~mask;
        }

        public static bool IsColorEmpty(Color color)
        {
            return color.IsEmpty || color.A == 0;
        }

        public static bool IsColorBlack(Color color)
        {
            return color.A == 255 && color.R == 0 && color.G == 0 && color.B == 0;
        }

        public static bool IsColorWhite(Color color)
        {
            return color.A == 255 && color.R == 255 && color.G == 255 && color.B == 255;
        }

        /// <summary>A width measured on the screen, converted to the 96 dpi preview scale.</summary>
        public static float GetClientToPreviewScaleWidth(float width)
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                return width * 96f / g.DpiX;
            }
        }

        public static MemoryStream GzipCompress(Stream stream, C1.Zip.CompressionLevelEnum level)
        {
            MemoryStream result = new MemoryStream();
            using (GZipStream gzip = new GZipStream(result, level == C1.Zip.CompressionLevelEnum.BestSpeed ? CompressionLevel.Fastest : CompressionLevel.Optimal, true))
            {
                stream.CopyTo(gzip);
            }
            result.Position = 0;
            return result;
        }

        public static MemoryStream GzipUncompress(Stream stream)
        {
            MemoryStream result = new MemoryStream();
            using (GZipStream gzip = new GZipStream(stream, CompressionMode.Decompress, true))
            {
                gzip.CopyTo(result);
            }
            result.Position = 0;
            return result;
        }
    }
}

namespace C1.C1Preview.Util
{
    /// <summary>The helpers under the name the table classes use.</summary>
    internal abstract class Utils : C1.C1Preview.Utils
    {
    }
}
