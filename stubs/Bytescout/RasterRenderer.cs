// Stand-in for Bytescout.PDFRenderer's RasterRenderer, the members the converter calls.
// The renderer is not on this machine: it takes its settings, but loading a document fails,
// so no document is ever open, it has no pages, and no page is rendered.
using System;

namespace Bytescout.PDFRenderer
{
    public enum RasterOutputFormat
    {
        PNG
    }

    public class RasterRenderer
    {
        public string RegistrationName { get; set; }
        public string RegistrationKey { get; set; }

        public void LoadDocumentFromFile(string fileName)
        {
            throw new NotSupportedException("No PDF renderer is installed on this machine; cannot load " + fileName);
        }

        public int GetPageCount()
        {
            return 0;
        }

        public void RenderPageToFile(int page, RasterOutputFormat format, string fileName)
        {
            throw new InvalidOperationException("No document is loaded.");
        }
    }
}
