// Stand-in for the PowerPoint interop members the converter calls (Microsoft.Office.Interop.PowerPoint).
// PowerPoint is not installed here: creating its Application fails as an unregistered COM class
// does, so the members behind it are never reached.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpFixedFormatType { ppFixedFormatTypePDF, ppFixedFormatTypeXPS }
    public enum PpFixedFormatIntent { ppFixedFormatIntentScreen, ppFixedFormatIntentPrint }
    public enum PpPrintHandoutOrder { ppPrintHandoutVerticalFirst, ppPrintHandoutHorizontalFirst }
    public enum PpPrintOutputType { ppPrintOutputSlides }
    public enum PpPrintRangeType { ppPrintAll }

    public interface PrintRange
    {
    }

    public interface Presentations
    {
        Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow);
    }

    public interface Presentation
    {
        void ExportAsFixedFormat(string Path, PpFixedFormatType FixedFormatType, PpFixedFormatIntent Intent,
            MsoTriState FrameSlides, PpPrintHandoutOrder HandoutOrder, PpPrintOutputType OutputType,
            MsoTriState PrintHiddenSlides, PrintRange PrintRange, PpPrintRangeType RangeType, string SlideShowName,
            bool IncludeDocProperties, bool KeepIRMSettings, bool DocStructureTags, bool BitmapMissingFonts,
            bool UseISO19005_1, object ExternalExporter);
        void Close();
    }

    public class Application
    {
        public Application()
        {
            // Always throws COMException 0x80040154, class not registered. Real interop gives that
            // only where PowerPoint is not installed, and otherwise starts PowerPoint and returns
            // its Application.
            throw Absent.ClassNotRegistered("PowerPoint.Application");
        }

        public Presentations Presentations
        {
            get { throw Absent.ClassNotRegistered("PowerPoint.Application"); }
        }

        public void Quit()
        {
            throw Absent.ClassNotRegistered("PowerPoint.Application");
        }
    }
}
