// Stand-in for Syncfusion.XlsIO (Essential XlsIO, not served here): only the members CSCmdExportXlsx calls,
// handing the work on to ClosedXML.
using System.IO;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public enum ExcelVersion { Xlsx }

    public enum ExcelSheetProtection { All }

    public enum TableBuiltInStyles { TableStyleLight11 }

    public interface IApplication
    {
        ExcelVersion DefaultVersion { get; set; }
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        IWorkbook Create(int numberOfSheets);
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        void SaveAs(Stream stream);
    }

    public interface IWorksheets
    {
        IWorksheet this[int index] { get; }
    }

    public interface IWorksheet
    {
        IRange Range { get; }
        IRange this[string name] { get; }
        IListObjects ListObjects { get; }
        IRange UsedRange { get; }
        void Protect(string password, ExcelSheetProtection options);
    }

    public interface IRange
    {
        IRange this[string name] { get; }
        string Text { get; set; }
        IStyle CellStyle { get; }
        void AutofitColumns();
    }

    public interface IStyle
    {
        bool Locked { get; set; }
    }

    public interface IListObjects
    {
        IListObject Create(string name, IRange range);
    }

    public interface IListObject
    {
        TableBuiltInStyles BuiltInTableStyle { set; }
    }

    public class ExcelEngine : System.IDisposable
    {
        readonly Application _excel = new Application();
        public IApplication Excel => _excel;

        /// <summary>Releases the workbooks created through it.</summary>
        public void Dispose()
        {
            _excel.Created.ForEach(wb => wb.Dispose());
            _excel.Created.Clear();
        }

        class Application : IApplication, IWorkbooks
        {
            public readonly System.Collections.Generic.List<XLWorkbook> Created = new System.Collections.Generic.List<XLWorkbook>();
            /// <summary>
            /// This stub stores the value but never reads it, so every workbook is built and saved
            /// by ClosedXML as xlsx whatever it is set to. XlsIO instead uses it as the format of
            /// the workbooks it creates.
            /// </summary>
            public ExcelVersion DefaultVersion { get; set; }
            public IWorkbooks Workbooks => this;

            public IWorkbook Create(int numberOfSheets)
            {
                XLWorkbook wb = new XLWorkbook();
                Created.Add(wb);
                for (int i = 1; i <= numberOfSheets; i++)
                    wb.AddWorksheet("Sheet" + i);
                return new Workbook(wb);
            }
        }

        class Workbook : IWorkbook, IWorksheets
        {
            readonly XLWorkbook _wb;
            public Workbook(XLWorkbook wb) { _wb = wb; }
            public IWorksheets Worksheets => this;
            public IWorksheet this[int index] => new Worksheet(_wb.Worksheet(index + 1));
            public void SaveAs(Stream stream) { _wb.SaveAs(stream); }
        }

        class Worksheet : IWorksheet, IListObjects
        {
            readonly IXLWorksheet _ws;
            public Worksheet(IXLWorksheet ws) { _ws = ws; }
            public IRange Range => new Range(_ws.Range("A1"));
            public IRange this[string name] => new Range(_ws.Range(name));
            public IListObjects ListObjects => this;
            // An empty sheet has no used range: A1 stands for it.
            public IRange UsedRange => new Range(_ws.RangeUsed() ?? _ws.Range("A1"));

            public IListObject Create(string name, IRange range) => new ListObject(((Range)range).XL.CreateTable(name));

            public void Protect(string password, ExcelSheetProtection options)
            {
                // All: nothing is allowed but selecting cells, as ClosedXML protects by default.
                _ws.Protect(password);
            }
        }

        class Range : IRange, IStyle
        {
            public readonly IXLRange XL;
            public Range(IXLRange range) { XL = range; }
            // Addresses are relative to the sheet, as in worksheet.Range["B2"].
            public IRange this[string name] => new Range(XL.Worksheet.Range(name));

            public string Text
            {
                get => XL.FirstCell().GetFormattedString();
                set => XL.Value = value;
            }

            public IStyle CellStyle => this;

            public bool Locked
            {
                get => XL.Style.Protection.Locked;
                set => XL.Style.Protection.Locked = value;
            }

            public void AutofitColumns()
            {
                XL.Worksheet.Columns(XL.RangeAddress.FirstAddress.ColumnNumber, XL.RangeAddress.LastAddress.ColumnNumber)
                    .AdjustToContents(XL.RangeAddress.FirstAddress.RowNumber, XL.RangeAddress.LastAddress.RowNumber);
            }
        }

        class ListObject : IListObject
        {
            readonly IXLTable _table;
            public ListObject(IXLTable table) { _table = table; }

            // TableStyleLight11 is the only style the add-in sets.
            public TableBuiltInStyles BuiltInTableStyle
            {
                // The value assigned is ignored, and the table always gets TableStyleLight11.
                // XlsIO applies whichever built-in style is given.
                set => _table.Theme = XLTableTheme.TableStyleLight11;
            }
        }
    }
}
