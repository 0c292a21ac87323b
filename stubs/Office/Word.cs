// Stand-in for the Word interop members the converter calls (Microsoft.Office.Interop.Word).
// Word is not installed here: creating its Application fails as an unregistered COM class does,
// so the members behind it are never reached.
namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat { wdExportFormatPDF, wdExportFormatXPS }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint, wdExportOptimizeForOnScreen }
    public enum WdExportRange { wdExportAllDocument, wdExportSelection, wdExportCurrentPage, wdExportFromTo }
    public enum WdExportItem { wdExportDocumentContent, wdExportDocumentWithMarkup }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks, wdExportCreateHeadingBookmarks, wdExportCreateWordBookmarks }

    public interface _Application
    {
        Documents Documents { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface Documents
    {
        _Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform);
    }

    public interface _Document
    {
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item,
            bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags,
            bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr);
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        public Application()
        {
            // Always throws COMException 0x80040154, class not registered. Real interop gives that
            // only where Word is not installed, and otherwise starts Word, whose Documents and
            // Quit then work instead of throwing as here.
            throw Absent.ClassNotRegistered("Word.Application");
        }

        public Documents Documents
        {
            get { throw Absent.ClassNotRegistered("Word.Application"); }
        }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            throw Absent.ClassNotRegistered("Word.Application");
        }
    }
}
