using System;
using System.Collections.Generic;
using System.IO;

namespace C1.WPF.Excel
{
    /// <summary>
    /// A conditional format: the ranges it covers and its rules, read from and written to the
    /// BIFF8 CFHEADER record and the CF records that follow it.
    /// </summary>
    public class XLConditionalFormatting
    {
        internal List<XLCellRange> Ranges = new List<XLCellRange>();
        internal List<XLConditionalFormattingRule> Rules = new List<XLConditionalFormattingRule>();

        /// <summary>
        /// Reads the CFHEADER record: one empty rule per CF record announced, then the ranges.
        /// </summary>
        internal void Load(BiffReader record)
        {
            int ruleCount = record.ReadUInt16();
            record.ReadUInt16();    // recalculation flag and id
            for (int i = 0; i < 4; i++)
                record.ReadUInt16();    // bounding range, recomputed on save
            int rangeCount = record.ReadUInt16();
            Ranges.Clear();
            for (int i = 0; i < rangeCount; i++)
            {
                int rowFirst = record.ReadUInt16();
                int rowLast = record.ReadUInt16();
                int colFirst = record.ReadUInt16();
                int colLast = record.ReadUInt16();
                Ranges.Add(new XLCellRange(rowFirst, rowLast, colFirst, colLast));
            }
            Rules.Clear();
            for (int i = 0; i < ruleCount; i++)
                Rules.Add(new XLConditionalFormattingRule());
        }

        /// <summary>
        /// Writes the CFHEADER record; <paramref name="index"/> is the format's id in the sheet.
        /// </summary>
        internal void Save(BiffWriter stream, int index)
        {
            int rowFirst = int.MaxValue, rowLast = 0, colFirst = int.MaxValue, colLast = 0;
            foreach (XLCellRange range in Ranges)
            {
                rowFirst = Math.Min(rowFirst, range.RowFirst);
                rowLast = Math.Max(rowLast, range.RowLast);
                colFirst = Math.Min(colFirst, range.ColumnFirst);
                colLast = Math.Max(colLast, range.ColumnLast);
            }
            if (Ranges.Count == 0)
                rowFirst = colFirst = 0;

            stream.BeginRecord(RecordType.CFHEADER);
            stream.Write((ushort)Rules.Count);
            stream.Write((ushort)(index << 1));
            stream.Write((ushort)rowFirst);
            stream.Write((ushort)rowLast);
            stream.Write((ushort)colFirst);
            stream.Write((ushort)colLast);
            stream.Write((ushort)Ranges.Count);
            foreach (XLCellRange range in Ranges)
            {
                stream.Write((ushort)range.RowFirst);
                stream.Write((ushort)range.RowLast);
                stream.Write((ushort)range.ColumnFirst);
                stream.Write((ushort)range.ColumnLast);
            }
            stream.EndRecord();
        }

        /// <summary>
        /// Copies the format with its own ranges and rules.
        /// </summary>
        internal XLConditionalFormatting Clone()
        {
            XLConditionalFormatting copy = new XLConditionalFormatting();
            foreach (XLCellRange range in Ranges)
                copy.Ranges.Add(new XLCellRange(range.RowFirst, range.RowLast, range.ColumnFirst, range.ColumnLast));
            foreach (XLConditionalFormattingRule rule in Rules)
                copy.Rules.Add(rule.Clone());
            return copy;
        }
    }

    /// <summary>
    /// Kind of a conditional formatting rule (the CF record's type byte).
    /// </summary>
    internal enum XLConditionalFormattingType : byte
    {
        /// <summary>Not loaded yet.</summary>
        None = 0,
        /// <summary>Compares the cell value with one or two formulas.</summary>
        CellValue = 1,
        /// <summary>Applies when a formula is true.</summary>
        Expression = 2,
    }

    /// <summary>
    /// One rule of a conditional format (a BIFF8 CF record): its type, comparison, the
    /// differential format bytes and its one or two formulas.
    /// </summary>
    internal class XLConditionalFormattingRule
    {
        internal XLConditionalFormattingType Type;
        internal byte Operator;
        internal byte[] Format = new byte[6];
        internal List<FormulaToken> Formula1 = new List<FormulaToken>();
        internal List<FormulaToken> Formula2 = new List<FormulaToken>();

        /// <summary>
        /// A rule announced by the header whose CF record has not been read yet.
        /// </summary>
        internal bool IsEmpty
        {
            get { return Type == XLConditionalFormattingType.None; }
        }

        /// <summary>
        /// Reads the CF record; the formulas keep their tokens as stored, relative to the top-left
        /// cell of the format's first range.
        /// </summary>
        internal void Load(BiffReader record, XLSheet sheet, int rowFirst, int colFirst)
        {
            Type = (XLConditionalFormattingType)record.ReadByte();
            Operator = record.ReadByte();
            int cce1 = record.ReadUInt16();
            int cce2 = record.ReadUInt16();

            // The format starts with 6 bytes of flags; bits 26, 28 and 29 announce the font (118
            // bytes), border (8) and pattern (4) blocks that follow.
            byte[] flags = record.ReadBytes(6);
            uint options = BitConverter.ToUInt32(flags, 0);
            int size = 6 + ((options & (1u << 26)) != 0 ? 118 : 0) + ((options & (1u << 28)) != 0 ? 8 : 0) +
                ((options & (1u << 29)) != 0 ? 4 : 0);
            Format = new byte[size];
            Array.Copy(flags, Format, 6);
            Array.Copy(record.ReadBytes(size - 6), 0, Format, 6, size - 6);

            Formula1 = ReadFormula(record.ReadBytes(cce1), sheet.Book);
            Formula2 = ReadFormula(record.ReadBytes(cce2), sheet.Book);
        }

        /// <summary>
        /// Writes the CF record.
        /// </summary>
        internal void Save(BiffWriter stream, XLSheet sheet, int rowFirst, int colFirst)
        {
            byte[] f1 = WriteFormula(Formula1);
            byte[] f2 = WriteFormula(Formula2);
            stream.BeginRecord(RecordType.CF);
            stream.Write((byte)Type);
            stream.Write(Operator);
            stream.Write((ushort)f1.Length);
            stream.Write((ushort)f2.Length);
            stream.Write(Format);
            stream.Write(f1);
            stream.Write(f2);
            stream.EndRecord();
        }

        internal XLConditionalFormattingRule Clone()
        {
            XLConditionalFormattingRule copy = (XLConditionalFormattingRule)MemberwiseClone();
            copy.Formula1 = new List<FormulaToken>(Formula1);
            copy.Formula2 = new List<FormulaToken>(Formula2);
            return copy;
        }

        private static List<FormulaToken> ReadFormula(byte[] bytes, C1XLBook book)
        {
            List<FormulaToken> tokens = new List<FormulaToken>();
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
            {
                while (reader.BaseStream.Position < bytes.Length)
                {
                    FormulaToken token = FormulaToken.ReadToken(reader, book);
                    if (token == null)
                        throw new InvalidDataException(ErrorMessages.InvalidFileFormat);
                    tokens.Add(token);
                }
            }
            return tokens;
        }

        private static byte[] WriteFormula(List<FormulaToken> tokens)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(ms);
                foreach (FormulaToken token in tokens)
                    token.WriteTo(writer);
                writer.Flush();
                return ms.ToArray();
            }
        }
    }
}
