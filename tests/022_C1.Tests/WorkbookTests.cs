/*
 * Tests a spreadsheet object model. It covers A1-style references parsed and printed with their
 * sheet name, and page setup, font and hyperlink records written with RecordWriter and read back
 * with RecordReader. It also covers range values joined into one string, header and footer picture
 * codes, and ComStream reading from a COM IStream. The record tests write into a MemoryStream,
 * rewind it, then call Next until it returns false, handing each record to the object being
 * rebuilt.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using C1.C1Excel;
using Xunit;

namespace C1_022.Tests
{
    public class WorkbookTests
    {
        /// <summary>
        /// A new ColorPalette owns the Sheets collection here; the sheet is named Sheet1, which
        /// every ToString check expects.
        /// </summary>
        private static Worksheet NewSheet()
        {
            ColorPalette book = new ColorPalette();
            return book.Sheets.Add("Sheet1");
        }

        [Fact]
        public void ACellAddressIsParsedAndWrittenWithItsSheet()
        {
            Worksheet sheet = NewSheet();

            CellRange range = new CellRange(sheet, "B3");

            // Rows and columns are zero-based, so B3 is row 2, column 1.
            Assert.Equal(2, range.FirstRow);
            Assert.Equal(1, range.FirstCol);
            Assert.Equal(XLReferenceType.Relative, range.FirstRowRefType);
            Assert.Equal("Sheet1!B3", range.ToString());
        }

        [Fact]
        public void ARangeAddressGivesTheRangeFromItsFirstToItsLastCell()
        {
            CellRange range = new CellRange(NewSheet(), "A1:B3");

            // A1:B3 covers rows 0 to 2 and columns 0 to 1.
            Assert.Equal(new[] { 0, 2, 0, 1 }, new[] { range.FirstRow, range.LastRow, range.FirstCol, range.LastCol });
            Assert.Equal("Sheet1!A1:B3", range.ToString());
        }

        [Fact]
        public void AbsoluteAndWrappedAddressesKeepTheirForm()
        {
            Worksheet sheet = NewSheet();

            CellRange absolute = new CellRange(sheet, "$C$5");
            CellRange offset = new CellRange(sheet.Workbook, "OFFSET(Sheet1!A1,2,x,3)");

            Assert.Equal(XLReferenceType.Absolute, absolute.FirstRowRefType);
            Assert.Equal("Sheet1!$C$5", absolute.ToString());
            Assert.Equal(new[] { 2, 3 }, offset.Offsets);
            // The non-numeric x argument is dropped, so Offsets holds 2 and 3 and the printed
            // formula keeps only those two numbers.
            Assert.Equal("OFFSET(Sheet1!A1,2,3)", offset.ToString());
        }

        [Fact]
        public void PageSetupRecordsAreWrittenAndReadBack()
        {
            PageSetup written = new PageSetup();
            written.Header = "&LLeft&RRight";
            written.LeftMargin = 0.75;
            written.BlackAndWhite = true;
            written.Copies = 3;
            written.ZoomPercent = 80;

            MemoryStream stream = new MemoryStream();
            written.WriteRecord(new RecordWriter(stream, 8));

            // Writing leaves the position at the end of the data, so the stream is rewound before
            // reading.
            stream.Position = 0;
            PageSetup read = new PageSetup();
            RecordReader reader = new RecordReader(stream);
            int records = 0;
            while (reader.Next())
            {
                read.ReadRecord(reader);
                records++;
            }

            // The setup spans at least four records, and each ReadRecord call handles the record
            // that Next has just moved to.
            Assert.True(records >= 4);
            Assert.Equal("&LLeft&RRight", read.Header);
            Assert.Equal(0.75, read.LeftMargin);
            Assert.True(read.BlackAndWhite);
            Assert.Equal(3, read.Copies);
            Assert.Equal(80, read.ZoomPercent);
            // The right margin was never set on either object and reads back as -1.0.
            Assert.Equal(-1.0, read.RightMargin);
        }

        [Fact]
        public void AFontRecordKeepsItsStyleAndColour()
        {
            ColorPalette book = new ColorPalette();
            FontSpec written = new FontSpec("Arial", 10.5f, Color.Red);
            written.IsBold = true;
            written.Underline = UnderlineKind.DoubleAccounting;

            MemoryStream stream = new MemoryStream();
            written.WriteFontRecord(new RecordWriter(stream, 8), book);

            stream.Position = 0;
            RecordReader reader = new RecordReader(stream);
            Assert.True(reader.Next());
            Assert.Equal(RecordKind.FONT, reader.Kind);
            // The FontSpec constructor reads the record the reader is on, which is the FONT record
            // just checked.
            FontSpec read = new FontSpec(reader);

            Assert.Equal("Arial", read.FontName);
            Assert.Equal(10.5f, read.FontSize);
            Assert.True(read.IsBold);
            Assert.Equal(UnderlineKind.DoubleAccounting, read.Underline);
            Assert.Equal(Color.Red.ToArgb(), read.TextColor.ToArgb());
        }

        private static HyperlinkRecord WriteAndRead(HyperlinkRecord written)
        {
            // With a null stream the writer's BaseStream is a MemoryStream, which the cast below
            // relies on.
            RecordWriter writer = new RecordWriter(null, 8);
            written.WriteTo(writer);
            byte[] bytes = ((MemoryStream)writer.Writer.BaseStream).ToArray();
            return new HyperlinkRecord(new RecordReader(new MemoryStream(bytes)));
        }

        [Fact]
        public void AHyperlinkRecordKeepsItsAddressAndCells()
        {
            HyperlinkRecord read = WriteAndRead(new HyperlinkRecord(4, 2, "http://example.com/page"));

            Assert.Equal("http://example.com/page", read.Location);
            Assert.Equal(4, read.FirstRow);
            Assert.Equal(2, read.FirstColumn);
        }

        [Fact]
        public void AHyperlinkKeepsItsTextMarkAndUpLevels()
        {
            Assert.Equal("http://example.com/doc#part2", WriteAndRead(new HyperlinkRecord(0, 0, "http://example.com/doc#part2")).Location);
            Assert.Equal("#Sheet1!A1", WriteAndRead(new HyperlinkRecord(0, 0, "#Sheet1!A1")).Location);
            // A relative path comes back with a file URI prefix and keeps its up-level segments,
            // while a fragment after # and a location that starts with # are kept as written.
            Assert.Equal(@"file:///..\..\docs\a.xls", WriteAndRead(new HyperlinkRecord(0, 0, @"..\..\docs\a.xls")).Location);
        }

        [Fact]
        public void ARangeValueJoinsItsCellsWhateverTheirNumberType()
        {
            Worksheet sheet = NewSheet();
            sheet[0, 0].Value = 1.5f;
            sheet[0, 1].Value = "text";

            object value = new CellRange(sheet, "A1:B1").Value;

            // The float 1.5 is formatted with "f", which gives "1.50" in the invariant culture,
            // and it is joined to "text" by a newline.
            Assert.Equal(1.5.ToString("f") + "\ntext", value);
        }

        [Fact]
        public void HeaderAndFooterPicturesMarkTheirOwnOddAndEvenPageStrings()
        {
            PageSetup setup = new PageSetup();
            setup.HeaderEvenPage = "&LEven";
            setup.FooterOddPage = "&LOdd";

            setup.CenterFooterPicture = new Bitmap(1, 1);

            Assert.Equal("&LEven", setup.HeaderEvenPage);
            // Setting the centre footer picture appends &C&G only to the odd-page footer; the
            // even-page header is left as it was.
            Assert.Equal("&LOdd&C&G", setup.FooterOddPage);
        }

        // A COM stream over a few bytes: Read reports in pcbRead how many it gave.
        private sealed class ShortComStream : IStream
        {
            /// <summary>
            /// There are five bytes in all, and each Read takes from this count until it reaches
            /// zero.
            /// </summary>
            private int _left = 5;

            public void Read(byte[] pv, int cb, IntPtr pcbRead)
            {
                // The buffer pv is never filled; only the reported count matters to the test.
                int read = Math.Min(cb, _left);
                _left -= read;
                // pcbRead may be a null pointer, and the count is written only when it is not.
                if (pcbRead != IntPtr.Zero)
                    Marshal.WriteInt32(pcbRead, read);
            }

            public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new NotSupportedException(); }
            public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotSupportedException(); }
            public void SetSize(long libNewSize) { throw new NotSupportedException(); }
            public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
            public void Commit(int grfCommitFlags) { throw new NotSupportedException(); }
            public void Revert() { throw new NotSupportedException(); }
            public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
            public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
            public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag) { throw new NotSupportedException(); }
            public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
        }

        [Fact]
        public void AStorageStreamReadsOnlyTheBytesItHas()
        {
            ComStream stream = new ComStream(new ShortComStream());
            byte[] buffer = new byte[8];

            Assert.Equal(5, stream.Read(buffer, 0, 8));
            Assert.Equal(0, stream.Read(buffer, 2, 6));
            // The first read gets 5 of the 8 bytes asked for and the second gets 0, so Position is
            // 5: the sum of the reported counts, not the 14 requested.
            Assert.Equal(5, stream.Position);
        }
    }
}
