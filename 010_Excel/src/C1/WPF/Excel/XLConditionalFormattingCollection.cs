/*
 * Holds a sheet's conditional formats and builds, copies, writes and shifts them. BIFF records
 * arrive one at a time through ApplyRecord: a CFHEADER record opens a new format, and each CF
 * record after it fills the next empty rule of the most recent format, so the records must come in
 * that order. WriteConditionalFormats writes each format, then its rules. The shift methods pass
 * row or column changes to each range of each format, but only for the sheet that owns this
 * collection.
 */
using System;
using System.Collections.ObjectModel;

namespace C1.WPF.Excel
{
    /// <summary>
    /// Represents collection of <see cref="XLConditionalFormatting"/>.
    /// </summary>
    public class XLConditionalFormattingCollection : Collection<XLConditionalFormatting>
    {
        /// <summary>
        /// Owning sheet; set once by the constructor and passed to rule loading and saving.
        /// </summary>
        XLSheet _sheet;

        internal XLConditionalFormattingCollection(XLSheet sheet)
        {
            Sheet = sheet;
        }

        /// <summary>
        /// Gets the <see cref="XLSheet"/> that contains the formatting.
        /// </summary>
        public XLSheet Sheet
        {
            get
            {
                return _sheet;
            }
            private set
            {
                _sheet = value;
            }
        }

        internal XLConditionalFormattingCollection Clone(XLSheet sheet)
        {
            // The copy is bound to the given sheet rather than this one, and each format is cloned
            // so the two collections share no items.
            XLConditionalFormattingCollection result = new XLConditionalFormattingCollection(sheet);
            foreach (var item in this)
            {
                result.Add(item.Clone());
            }
            return result;
        }

        internal void ApplyRecord(BiffReader record)
        {
            switch (record.Type)
            {
                // A header record starts a new format, which later CF records fill.
                case RecordType.CFHEADER:
                    var cf = new XLConditionalFormatting();
                    cf.Load(record);
                    Add(cf);
                    break;
                case RecordType.CF:
                    // A CF record that arrives before any header has nothing to attach to and is
                    // ignored.
                    if (this.Count > 0)
                    {
                        var xlCf = this[Count - 1];
                        // The rule is loaded against the top-left corner of the first range, or
                        // (0,0) when the format has no ranges.
                        int rowFirst = ((xlCf.Ranges.Count > 0) ? xlCf.Ranges[0].RowFirst : (0));
                        int colFirst = ((xlCf.Ranges.Count > 0) ? xlCf.Ranges[0].ColumnFirst : (0));

                        foreach (var xlCfRule in xlCf.Rules)
                        {
                            // The first rule still empty takes this record; if none is empty, the
                            // record is dropped.
                            if (xlCfRule.IsEmpty)
                            {
                                // we assume that all other rules set correctly
                                xlCfRule.Load(record, Sheet, rowFirst, colFirst);
                                break; // loaded
                            }
                        }
                    }
                    break;
            }
        }

        internal void WriteConditionalFormats(BiffWriter stream)
        {
            int index = 0;
            foreach (var item in this)
            {
                // save only supported types
                if (item.Rules.Count > 0 && ((byte)item.Rules[0].Type <= 4))
                {
                    // The index advances only for written formats, so the written indices stay
                    // contiguous. For example, formats whose first rules have types 1, 7 and 2 are
                    // written with indices 0 and 1.
                    item.Save(stream, index++);

                    // Each rule is saved against the same top-left corner used when loading: the
                    // first range's corner, or (0,0).
                    int rowFirst = ((item.Ranges.Count > 0) ? item.Ranges[0].RowFirst : (0));
                    int colFirst = ((item.Ranges.Count > 0) ? item.Ranges[0].ColumnFirst : (0));

                    foreach (var rule in item.Rules)
                    {
                        rule.Save(stream, Sheet, rowFirst, colFirst);
                    }
                }
            }
        }

        internal void ShiftRowsRanges(XLSheet sheet, int row, int count)
        {
            // Shifts aimed at another sheet leave these ranges alone.
            if (Sheet != sheet)
            {
                return;
            }
            // A start row at or beyond the sheet's row count changes nothing.
            if (row >= sheet.Rows.Count)
            {
                return;
            }

            for (int i = 0; i < Count; i++)
            {
                foreach (var range in this[i].Ranges)
                {
                    range.MinimizeRangesByRow(row, count);
                }
            }
        }

        internal void ShiftColumnsRanges(XLSheet sheet, int column, int count)
        {
            if (Sheet != sheet)
            {
                return;
            }
            if (column >= sheet.Columns.Count)
            {
                return;
            }

            for (int i = 0; i < Count; i++)
            {
                foreach (var range in this[i].Ranges)
                {
                    range.MinimizeRangesByColumn(column, count);
                }
            }
        }
    }
}
