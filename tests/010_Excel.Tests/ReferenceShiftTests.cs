/*
 * Checks how inserts move the cell references held by formatting entries. An XLCellCollection
 * gathers entries, either from other sheets' cells through RebuildFromOtherSheets or added
 * directly. ShiftRowReferences, ShiftColumnReferences and UpdateReferencesOnRemove then move the
 * tokens that point at the changed sheet and leave tokens on other sheets alone. A range that
 * spans the insert grows. A range grown past the last BIFF row is clamped only when it is written.
 */
using C1.WPF.Excel;
using Xunit;

namespace Excel.Tests
{
    public class ReferenceShiftTests
    {
        [Fact]
        public void InsertedRowsAndColumnsMoveTheReferencesOnThatSheet()
        {
            var book = new C1XLBook();
            XLSheet first = book.Sheets.Add("First");
            XLSheet second = book.Sheets.Add("Second");
            second[20, 10].Value = 1.0;    // the sheet spans 21 rows and 11 columns

            var below = new Ref3dToken(book, "Second", "C6");       // row 5, column 2
            var above = new Ref3dToken(book, "Second", "C2");       // row 1
            var otherSheet = new Ref3dToken(book, "First", "C6");
            var area = new Area3dToken(book, "Second!B2:D9");       // rows 1-8, columns 1-3

            // The pivot-area row and the range item rows are shifted along with the rule tokens.
            var entry = new XLFormattingEntry { UsedPivotAddress = true, UsedPivotMultipleAddresses = true, _pivotAreaRow = 4 };
            entry.Rules.Add(below);
            entry.Rules.Add(above);
            entry.Rules.Add(otherSheet);
            entry.RulesToSave.Add(area);
            entry.Ranges.Items.Add(new XLFormattingRangeItem { Row = 6, Column = 1 });
            first[0, 0].Formatting = entry;

            var cells = new XLCellCollection(book);
            // The entry set on the first sheet's cell is the only one collected.
            cells.RebuildFromOtherSheets(second);
            Assert.Single(cells);

            // Inserting 2 rows at row 3 moves rows from 3 onwards down by 2: below goes from 5 to
            // 7, the range item from 6 to 8, the pivot row from 4 to 6, and the area's last row
            // from 8 to 10. Row 1 and the token on First stay where they are.
            cells.ShiftRowReferences(second, 3, 2);

            Assert.Equal(7, below.Row);
            Assert.Equal(1, above.Row);
            Assert.Equal(5, otherSheet.Row);
            Assert.Equal(1, area.Row);          // the range spans the insert: it grows
            Assert.Equal(10, area.LastRow);
            Assert.Equal(8, entry.Ranges.Items[0].Row);
            Assert.Equal(6, entry._pivotAreaRow);
            Assert.Equal(XLStoreFlags.Collections, entry.AbstractChanged);
            Assert.Equal("Second!B2:D11", area.ToString());

            // Inserting 1 column at column 2 moves below from 2 to 3 and the area's last column
            // from 3 to 4. The area's first column (1) and otherSheet stay put.
            cells.ShiftColumnReferences(second, 2, 1);
            Assert.Equal(3, below.Column);
            Assert.Equal(2, otherSheet.Column);
            Assert.Equal(1, area.Column);
            Assert.Equal(4, area.LastColumn);

            // An insert past the sheet's last row moves nothing.
            cells.ShiftRowReferences(second, 21, 5);
            // Row 21 lies past row 20, the last row set on Second, so below stays at 7.
            Assert.Equal(7, below.Row);
        }

        [Fact]
        public void RangeGrownPastTheLastRowIsSavedEndingOnTheLastRow()
        {
            var book = new C1XLBook();
            XLSheet sheet = book.Sheets.Add("Data");
            // The range ends on row index 65535. Inserting 3 rows at row 10 pushes LastRow to
            // 65538, which is more than a 16-bit row field can hold.
            var area = new Area3dToken(book, "Data!A2:A65536");
            area.ShiftRowsOnInsert(sheet, 10, 3);
            Assert.Equal(65538, area.LastRow);

            var output = new System.IO.MemoryStream();
            // WriteTo writes 65535 instead of letting 65538 wrap around in the 16-bit field.
            area.WriteTo(new System.IO.BinaryWriter(output));
            // Token byte, sheet index and first row come before the last row.
            Assert.Equal(65535, System.BitConverter.ToUInt16(output.ToArray(), 5));
        }

        [Fact]
        public void InsertedSheetMovesSheetIndexes()
        {
            var book = new C1XLBook();
            book.Sheets.Add("A");
            book.Sheets.Add("B");
            var token = new Ref3dToken(book, "B", "A1");
            var entry = new XLFormattingEntry();
            entry.Rules.Add(token);
            var cells = new XLCellCollection(book) { entry };

            XLSheet inserted = new XLSheet(book, "New");
            // Inserting at position 0 moves B from index 1 to 2. UpdateReferencesOnRemove, given
            // the new sheet and 1, applies that shift to the token.
            book.Sheets.Insert(0, inserted);
            cells.UpdateReferencesOnRemove(inserted, 1);

            Assert.Equal(2, token.SheetIndex);
            Assert.Equal("B!A1", token.ToString());
        }
    }
}
