/*
 * Builds the device-information XML that goes with each render request. Each subclass stands for
 * one output format, names the server device type and says whether page counting is allowed.
 * ReportSession picks an overload by the shape of the request: the page-range overload when
 * GetContent has a bounded count, the layout-and-DPI overload when it has none, and the
 * layout-only overload in GetPageCount. The builders that succeed fill a fixed template with
 * string.Format, writing layout lengths divided by 25.4 with two decimals in invariant culture.
 * Unsupported combinations throw NotSupportedException or ArgumentException before any request is
 * sent.
 */
using System;
using System.Globalization;

namespace C1.WPF.Ssrs
{
    partial class ReportSession
    {
        ///<summary>Defines formats the report can be rendered to.</summary>
        public abstract class ReportFormat
        {
            /// <summary>RPL layout format.</summary>
            public static readonly ReportFormat Rpl = new ReportRpl();
            /// <summary>EMF graphics format.</summary>
            public static readonly ReportFormat Emf = new ReportEmf();
            /// <summary>PDF document format.</summary>
            public static readonly ReportFormat Pdf = new ReportPdf();
            /// <summary>RGDI layout format.</summary>
            public static readonly ReportFormat Rgdi = new ReportRgdi();


            /// <summary>
            /// GetContent calls this when pageCount is zero, negative or int.MaxValue. ReportPdf
            /// renders with page bounds 0 and 0, while ReportRpl, ReportImage and ReportRgdi throw
            /// NotSupportedException.
            /// </summary>
            internal abstract string BuildDeviceInfo(PageLayout pageLayout, int? dpiX, int? dpiY);

            /// <summary>
            /// Page numbers are one-based and inclusive, because GetContent passes startPageIndex +
            /// 1 and startPageIndex + pageCount.
            /// </summary>
            internal abstract string BuildDeviceInfo(int pageNumberStart, int pageNumberEnd,
                PageLayout pageLayout, int? dpiX, int? dpiY);

            /// <summary>
            /// Only GetPageCount calls this. ReportRpl and ReportRgdi build a 0 to 0 page range
            /// from it, while ReportImage and ReportPdf throw.
            /// </summary>
            internal abstract string BuildDeviceInfo(PageLayout pageLayout);

            /// <summary>
            /// Sent as the Format of the render request, so it must match the XML this same class
            /// builds.
            /// </summary>
            internal abstract string DeviceType { get; }

            /// <summary>
            /// When false, GetPageCount throws NotSupportedException before contacting the server;
            /// GetContent does not check this flag.
            /// </summary>
            internal abstract bool IsSupported { get; }


            internal const double mmPerInch = 25.4;

			/// <summary>
			/// Internal, so types outside the assembly cannot derive new formats.
			/// </summary>
			internal ReportFormat() { }

			/// <summary>
			/// Treats length as millimetres: 25.4 gives "1.00", and 210 gives 8.2677, written
			/// "8.27". InvariantCulture keeps the decimal point a period, so a comma-decimal locale
			/// cannot produce "8,27".
			/// </summary>
			internal static string ToInches(double length)
            {
                return (length / mmPerInch).ToString("0.00", CultureInfo.InvariantCulture);
            }
        }
        

        internal class ReportRpl : ReportSession.ReportFormat
        {
            /// <summary>
            /// Only StartPage and EndPage vary; every other device setting is fixed, and the layout
            /// and DPI arguments are ignored.
            /// </summary>
            private const string deviceInfoFormat = "<DeviceInfo><Toolbar>False</Toolbar><SecondaryStreams>Embedded</SecondaryStreams><StreamNames>False</StreamNames><PageCountMode>Estimate</PageCountMode><StartPage>{0}</StartPage><EndPage>{1}</EndPage><ErrorResponsiveAsXml>true</ErrorResponsiveAsXml><AllowNewSessions>false</AllowNewSessions><MeasureItems>True</MeasureItems></DeviceInfo>";

			internal override string BuildDeviceInfo(PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                throw new NotSupportedException();
            }
			internal override string BuildDeviceInfo(int pageNumberStart, int pageNumberEnd,
                PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                // Only single-page requests pass: start 3 with end 3 is accepted, but start 3 with
                // end 4 throws ArgumentException, so GetContent must use pageCount 1 for this
                // format.
                if (pageNumberStart != pageNumberEnd)
                {
                    throw new ArgumentException();
                }
				return string.Format(deviceInfoFormat,
					pageNumberStart, pageNumberEnd);
			}
			/// <summary>
			/// Page bounds 0 and 0 are used for the page-count render, and the layout argument is
			/// ignored.
			/// </summary>
			internal override string BuildDeviceInfo(PageLayout pageLayout)
            {
				return string.Format(deviceInfoFormat,
					0, 0);
			}

			internal override string DeviceType
            {
                get
                {
                    return "RPL";
                }
            }
			internal override bool IsSupported
            {
                get
                {
                    return true;
                }
            }
		}
        internal abstract partial class ReportImage : ReportSession.ReportFormat
        {
            /// <summary>
            /// Placeholders 0 to 11 take the page range, the output format, page width and height,
            /// four margins (all in inches with an "in" suffix), the column count, the column
            /// spacing and an optional DPI fragment.
            /// </summary>
            private const string deviceImage = "<DeviceInfo>" +
                "<StartPage>{0}</StartPage>" +
                "<EndPage>{1}</EndPage>" + 
                "<OutputFormat>{2}</OutputFormat>" +
                "<PageWidth>{3}in</PageWidth>" + 
                "<PageHeight>{4}in</PageHeight>" +
                "<MarginLeft>{5}in</MarginLeft>" + 
                "<MarginTop>{6}in</MarginTop>" + 
                "<MarginRight>{7}in</MarginRight>" +
                "<MarginBottom>{8}in</MarginBottom>" + 
                "<Columns>{9}</Columns>" +
				"<ColumnSpacing>{10}in</ColumnSpacing>" +
				"<Toolbar>False</Toolbar>" +
                "{11}" +
                "<ErrorResponsiveAsXml>true</ErrorResponsiveAsXml>" +
                "<AllowNewSessions>false</AllowNewSessions>" +
                "<PageCountMode>Actual</PageCountMode>" +
                "<PersistStreams>True</PersistStreams>" +
                "</DeviceInfo>";

			internal override string BuildDeviceInfo(PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                throw new NotSupportedException();
            }

			internal override string BuildDeviceInfo(int pageNumberStart, int pageNumberEnd,
                PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                // Same single-page rule as ReportRpl, checked before any layout value is read.
                if (pageNumberStart != pageNumberEnd)
                {
                    throw new ArgumentException();
                }

                string printDpi = string.Empty;
                // Both DPI values must be present for the fragment to be written; if only one is
                // given, neither element appears.
                if(dpiX.HasValue && dpiY.HasValue)
                {
                    printDpi = string.Format("<PrintDpiX>{0}</PrintDpiX><PrintDpiY>{1}</PrintDpiY>",
                        dpiX.Value, dpiY.Value);
                }

				// format is this instance's own field and goes into OutputFormat, while DeviceType
				// always stays IMAGE.
				return string.Format(deviceImage,
					pageNumberStart, pageNumberEnd, this.format,
					ToInches(pageLayout.PageWidth),
					ToInches(pageLayout.PageHeight),
					ToInches(pageLayout.MarginLeft),
					ToInches(pageLayout.MarginTop),
					ToInches(pageLayout.MarginRight),
					ToInches(pageLayout.MarginBottom),
					pageLayout.Columns,
					ToInches(pageLayout.ColumnSpacing),
                    printDpi);
			}

			internal override string BuildDeviceInfo(PageLayout pageLayout)
            {
				throw new NotSupportedException();
			}

			internal override string DeviceType
            {
                get
                {
                    return "IMAGE";
                }
            }
			/// <summary>
			/// Page counting is refused for image output, so GetPageCount throws before any XML is
			/// built.
			/// </summary>
			internal override bool IsSupported
            {
                get
                {
                    return false;
                }
            }
		}
        internal class ReportPdf : ReportSession.ReportFormat
        {
            /// <summary>
            /// Same layout slots as the image template but without OutputFormat or DPI, so each
            /// layout placeholder sits one index lower.
            /// </summary>
            const string deviceInfoFormat = "<DeviceInfo>" +
                "<StartPage>{0}</StartPage>" +
                "<EndPage>{1}</EndPage>" +
			    "<PageWidth>{2}in</PageWidth>" + 
                "<PageHeight>{3}in</PageHeight>" +
			    "<MarginLeft>{4}in</MarginLeft>" + 
                "<MarginTop>{5}in</MarginTop>" + 
                "<MarginRight>{6}in</MarginRight>" +
                "<MarginBottom>{7}in</MarginBottom>" + 
                "<Columns>{8}</Columns>" + 
                "<ColumnSpacing>{9}in</ColumnSpacing>" +
				"<Toolbar>False</Toolbar>" +
				"<ErrorResponsiveAsXml>true</ErrorResponsiveAsXml>" +
                "<AllowNewSessions>false</AllowNewSessions>" +
				"<PageCountMode>Actual</PageCountMode>" +
                "<PersistStreams>True</PersistStreams>" +
                "</DeviceInfo>";


			/// <summary>
			/// Used for an unbounded GetContent; the page bounds are written as 0 and both DPI
			/// values are ignored.
			/// </summary>
			internal override string BuildDeviceInfo(PageLayout pageLayout, int? dpiX, int? dpiY)
            {
				return string.Format(deviceInfoFormat,
					0, 0,
					ToInches(pageLayout.PageWidth),
					ToInches(pageLayout.PageHeight),
					ToInches(pageLayout.MarginLeft),
					ToInches(pageLayout.MarginTop),
					ToInches(pageLayout.MarginRight),
					ToInches(pageLayout.MarginBottom),
					pageLayout.Columns,
					ToInches(pageLayout.ColumnSpacing));
			}

			/// <summary>
			/// Unlike the other formats, this accepts any page range, such as start 1 and end 5 for
			/// a five-page chunk; DPI is ignored.
			/// </summary>
			internal override string BuildDeviceInfo(int pageNumberStart, int pageNumberEnd,
                PageLayout pageLayout, int? dpiX, int? dpiY)
            {
				return string.Format(deviceInfoFormat,
					pageNumberStart, pageNumberEnd,
					ToInches(pageLayout.PageWidth),
					ToInches(pageLayout.PageHeight),
					ToInches(pageLayout.MarginLeft),
					ToInches(pageLayout.MarginTop),
					ToInches(pageLayout.MarginRight),
					ToInches(pageLayout.MarginBottom),
					pageLayout.Columns,
					ToInches(pageLayout.ColumnSpacing));
			}

			internal override string BuildDeviceInfo(PageLayout pageLayout)
            {
				throw new NotSupportedException();
			}

			internal override string DeviceType
            {
                get
                {
                    return "PDF";
                }
            }
			internal override bool IsSupported
            {
                get
                {
                    return false;
                }
            }
        }

        internal class ReportRgdi: ReportSession.ReportFormat
        {
            /// <summary>
            /// Identical to ReportRpl's template; the two formats differ only in DeviceType.
            /// </summary>
            private const string deviceInfoFormat = "<DeviceInfo><Toolbar>False</Toolbar><SecondaryStreams>Embedded</SecondaryStreams><StreamNames>False</StreamNames><PageCountMode>Estimate</PageCountMode><StartPage>{0}</StartPage><EndPage>{1}</EndPage><ErrorResponsiveAsXml>true</ErrorResponsiveAsXml><AllowNewSessions>false</AllowNewSessions><MeasureItems>True</MeasureItems></DeviceInfo>";

			internal override string BuildDeviceInfo(PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                throw new NotSupportedException();
            }
			internal override string BuildDeviceInfo(int pageNumberStart, int pageNumberEnd,
                PageLayout pageLayout, int? dpiX, int? dpiY)
            {
                // Same single-page rule as ReportRpl: a range wider than one page throws
                // ArgumentException.
                if (pageNumberStart != pageNumberEnd)
                {
                    throw new ArgumentException();
                }
				return string.Format(deviceInfoFormat,
					pageNumberStart, pageNumberEnd);
			}
			internal override string BuildDeviceInfo(PageLayout pageLayout)
            {
				return string.Format(deviceInfoFormat,
					0, 0);
			}

			internal override string DeviceType
            {
                get
                {
                    return "RGDI";
                }
            }
			internal override bool IsSupported
            {
                get
                {
                    return true;
                }
            }
		}
    }
}
