// Stand-in for Excel (a host program) where its automation (COM "Excel.Application") is not registered: holding only the members CExcelMacro calls, it reads and writes the workbook's cells through ClosedXML; it has no macro engine, so Run reports that the macro was not run.
using System;
using ClosedXML.Excel;

namespace Excel
{
    public class Application
    {
        public bool DisplayAlerts { get; set; }
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Run(string macro, params object[] args)
        {
            Console.WriteLine("Excel stand-in: no macro engine, " + macro + " was not run.");
        }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string path)
        {
            return new Workbook(new XLWorkbook(path));
        }
    }

    public class Workbook
    {
        private readonly XLWorkbook _book;

        public Workbook(XLWorkbook book)
        {
            _book = book;
        }

        /// <summary>
        /// Sheets by number from 1.
        /// </summary>
        public Worksheets Worksheets { get { return new Worksheets(_book); } }

        public void Save()
        {
            _book.Save();
        }

        public void Close(bool saveChanges)
        {
            if (saveChanges)
            {
                _book.Save();
            }
            _book.Dispose();
        }
    }

    public class Worksheets
    {
        private readonly XLWorkbook _book;

        public Worksheets(XLWorkbook book)
        {
            _book = book;
        }

        public Worksheet this[int no] { get { return new Worksheet(_book.Worksheet(no)); } }
    }

    public class Worksheet
    {
        private readonly IXLWorksheet _sheet;

        public Worksheet(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        public Cells Cells { get { return new Cells(_sheet); } }

        public Range Range(string address)
        {
            return new Range(_sheet.Cell(address));
        }
    }

    public class Cells
    {
        private readonly IXLWorksheet _sheet;

        public Cells(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        public Range this[int row, int column] { get { return new Range(_sheet.Cell(row, column)); } }
    }

    /// <summary>
    /// One cell: Value is null when empty, a string, a double, a bool or a DateTime, as Excel gives it.
    /// </summary>
    public class Range
    {
        private readonly IXLCell _cell;

        public Range(IXLCell cell)
        {
            _cell = cell;
        }

        public object Value
        {
            get
            {
                XLCellValue value = _cell.Value;
                switch (value.Type)
                {
                    case XLDataType.Blank: return null;
                    case XLDataType.Text: return value.GetText();
                    case XLDataType.Boolean: return value.GetBoolean();
                    case XLDataType.DateTime: return value.GetDateTime();
                    case XLDataType.Number: return value.GetNumber();
                    default: return value.ToString();
                }
            }
            set
            {
                _cell.Value = value == null ? Blank.Value : XLCellValue.FromObject(value);
            }
        }
    }
}
