// Stand-in for the Excel interop members the converter calls (Microsoft.Office.Interop.Excel).
// Excel is not installed here: creating its Application fails as an unregistered COM class does,
// so the members behind it are never reached.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF, xlTypeXPS }

    public interface Workbooks
    {
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly);
    }

    public interface Workbook
    {
        void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
            object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr);
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public class Application
    {
        public Application()
        {
            throw Absent.ClassNotRegistered("Excel.Application");
        }

        public Workbooks Workbooks
        {
            get { throw Absent.ClassNotRegistered("Excel.Application"); }
        }

        public void Quit()
        {
            throw Absent.ClassNotRegistered("Excel.Application");
        }
    }
}
