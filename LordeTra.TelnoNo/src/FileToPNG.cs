/*
 * Turns an uploaded document or a set of uploaded images into page images and hands them to the
 * local web service. ConvFile hashes the file and asks the service whether that hash already has a
 * conversion. Only for a new one does it dispatch by extension. The Word, Excel and PowerPoint
 * paths export through Office to a temporary XPS file, which ConvXPS then rasterises page by page,
 * while ConvPicGroup runs the same upload loop over images already on disk. Each page goes through
 * ImgUtility.ConvertImgFileV3LZ4 and AddNewPage under one origin id, with progress sent through
 * UpdatePercent keyed by the session GUID.
 */
using System;
using System.IO;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Bytescout.PDFRenderer;
using Microsoft.Office.Interop.PowerPoint;

namespace LordeTra.TelnoNo
{
    class FileToPNG
    {
        /// <summary>
        /// Expects imgCount files named {sessionGUID}-{i}.JPG in dir, for i from 0 to imgCount-1,
        /// and converts, uploads and deletes each one in turn. The origin record is keyed by the
        /// session GUID, not by a content hash, and its new-or-existing result is ignored, so no
        /// reuse check happens here. With imgCount zero or less the loop is skipped and an entry
        /// record is still created.
        /// </summary>
        public void ConvPicGroup(string sessionGUID, int imgCount, string fileTitle, string dir, string userName)
        {
            int of_id;
            WebService.Inst.CreateNewOfId(sessionGUID, out of_id);

            WebService.Inst.UpdatePercent(sessionGUID, 0);

            for (int i = 0; i < imgCount; i++)
            {
                string fileName = dir + string.Format(@"\{0}-{1}.JPG", sessionGUID, i);
                byte[] pic_bytes, lz4_v3_bytes;
                ImgUtility.ConvertImgFileV3LZ4(fileName, out lz4_v3_bytes, out pic_bytes);

                WebService.Inst.AddNewPage(of_id, ImgUtility.GetHash( lz4_v3_bytes ), pic_bytes, lz4_v3_bytes);

                File.Delete(fileName);

                // Computed from the index of the image just uploaded and floored at 1, so it stays
                // above the 0 sent at the start; for 4 images it goes 1, 25, 50, 75, and 100 comes
                // only after the loop.
                int percentage = Math.Max(i * 100 / imgCount, 1);
                WebService.Inst.UpdatePercent(sessionGUID, percentage);
            }

            // The entry record ties the user and title to of_id, and its id is sent along with 100
            // as b_id.
            int entry_id = WebService.Inst.CreateUserEntryRecord(userName, fileTitle, of_id);
            WebService.Inst.UpdatePercent(sessionGUID, 100, entry_id);
        }
        /// <summary>
        /// The hash is of the file content, so a byte-identical file seen before gets the earlier
        /// of_id; when CreateNewOfId reports an existing result, conversion is skipped and only a
        /// new entry record is made.
        /// </summary>
        public void ConvFile(string sessionGUID, string fileName, string fileTitle, string userName)
        {
            string fileHash = ImgUtility.GetHash( File.ReadAllBytes(fileName) );
            int of_id = 0;
            bool newResult = false;
            
            try
            {
                WebService.Inst.UpdatePercent(sessionGUID, 0);

                if( newResult = WebService.Inst.CreateNewOfId(fileHash, out of_id) )
                {
                    // The type comes from the upper-cased extension of fileTitle, not of the path
                    // being read. An extension outside the listed ones converts nothing but still
                    // gets an entry record.
                    string ext_name = Path.GetExtension(fileTitle).ToUpper();
                    if (ext_name == ".PPT" || ext_name == ".PPTX")
                        ConvPPT(sessionGUID, fileName, of_id);
                    else if (ext_name == ".PDF")
                        throw new FormatException("Not Support PDF now");
                    else if (ext_name == ".XLS" || ext_name == ".XLSX")
                        ConvExcel(sessionGUID, fileName, of_id);
                    else if (ext_name == ".DOC" || ext_name == ".DOCX")
                        ConvWord(sessionGUID, fileName, of_id);
                    else if (ext_name == ".XPS")
                        ConvXPS(sessionGUID, fileName, of_id);
                }

                int entry_id = WebService.Inst.CreateUserEntryRecord(userName, fileTitle, of_id);
                WebService.Inst.UpdatePercent(sessionGUID, 100, entry_id);
            }
            catch (Exception ex)
            {
                //刪除錯誤的轉檔結果 (only one made here: a reused result still serves earlier entries)
                if(newResult)
                    WebService.Inst.DeleteByFileHash(fileHash);
                // -2 marks the session as failed; the exception then goes on to Main, which
                // appends it to the log.
                WebService.Inst.UpdatePercent(sessionGUID, -2);
                throw ex;
            }
        }        
        /// <summary>
        /// Opens the document read-only through Word automation, exports it to {sessionGUID}.xps in
        /// the current directory, then rasterises and deletes that file. ConvXPS runs only when the
        /// export finished, since any failure leaves through the finally block before reaching it.
        /// </summary>
        void ConvWord(string sessionGUID, string fileName, int of_id)
        {
            WebService.Inst.UpdatePercent(sessionGUID, 0);

            object oMissing = System.Reflection.Missing.Value;
            object _false = false;
            object _true = true;

            Microsoft.Office.Interop.Word._Application word_app = new Microsoft.Office.Interop.Word.Application();
            Microsoft.Office.Interop.Word._Document oDoc = null;
            string outXPS;
            try
            {
                Microsoft.Office.Interop.Word.Documents oDocs = word_app.Documents;

                object fileNameObj = fileName;
                // The first three arguments are the path, no conversion prompt and read-only; the
                // rest are left missing.
                oDoc = oDocs.Open(ref fileNameObj, ref _false, ref _true, ref oMissing, ref oMissing,
                    ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

                // XPS format  
                outXPS = Directory.GetCurrentDirectory() + string.Format(@"\{0}.xps", sessionGUID);

                // Exports the whole document, optimised for print, without opening it afterwards
                // and without bookmarks.
                oDoc.ExportAsFixedFormat(outXPS,
                    Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatXPS,
                    false, Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint, 
                    Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument, 1, 1, 
                    Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent, false, 
                    true, Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks, 
                    true, true, false, ref oMissing);
            }
            finally
            {
                // Closed without saving and Word quit before rasterising, so the XPS is no longer held
                // by Word; also when opening or exporting throws, so no Word is left running.
                object saveChanges = false;
                if (oDoc != null)
                    oDoc.Close(ref saveChanges, ref oMissing, ref oMissing);
                word_app.Quit(ref oMissing, ref oMissing, ref oMissing);
                word_app = null;
            }

            ConvXPS(sessionGUID, outXPS, of_id);

            // The temporary XPS is removed only after all its pages are uploaded; if ConvXPS
            // throws, the file stays in the current directory.
            File.Delete(outXPS);
        }
        /// <summary>
        /// Same flow as ConvWord but through Excel: the workbook is opened with link updating off
        /// and read-only, exported to {sessionGUID}.xps, closed unsaved, and the XPS rasterised and
        /// deleted.
        /// </summary>
        void ConvExcel(string sessionGUID, string fileName, int of_id)
        {
            WebService.Inst.UpdatePercent(sessionGUID, 0);

            object _false = false;
            object _true = true;

            Microsoft.Office.Interop.Excel.Application excel_app = new Microsoft.Office.Interop.Excel.Application();
            Microsoft.Office.Interop.Excel.Workbook oBook = null;
            string outXPS;
            try
            {
                oBook = excel_app.Workbooks.Open(fileName, _false, _true);

                // XPS format  
                outXPS = Directory.GetCurrentDirectory() + string.Format(@"\{0}.xps", sessionGUID);
                oBook.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypeXPS, outXPS, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                // Also when opening or exporting throws, so no Excel is left running.
                if (oBook != null)
                    oBook.Close(false, Type.Missing, Type.Missing);
                excel_app.Quit();
                excel_app = null;
            }

            ConvXPS(sessionGUID, outXPS, of_id);

            File.Delete(outXPS);
        }
        /// <summary>
        /// Same flow through PowerPoint: the presentation is opened read-only and without a window,
        /// and its slides are exported for screen, one slide per XPS page.
        /// </summary>
        void ConvPPT(string sessionGUID, string fileName, int of_id)
        {
            WebService.Inst.UpdatePercent(sessionGUID, 0);

            Microsoft.Office.Interop.PowerPoint.Application ppt_app = new Microsoft.Office.Interop.PowerPoint.Application();
            Microsoft.Office.Interop.PowerPoint.Presentation oPresentation = null;
            string outXPS;
            try
            {
                oPresentation = ppt_app.Presentations.Open(fileName,
                    Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);

                // XPS format  
                outXPS = Directory.GetCurrentDirectory() + string.Format(@"\{0}.xps", sessionGUID);
                oPresentation.ExportAsFixedFormat(outXPS, Microsoft.Office.Interop.PowerPoint.PpFixedFormatType.ppFixedFormatTypeXPS,
                    Microsoft.Office.Interop.PowerPoint.PpFixedFormatIntent.ppFixedFormatIntentScreen,
                    Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Interop.PowerPoint.PpPrintHandoutOrder.ppPrintHandoutVerticalFirst,
                    Microsoft.Office.Interop.PowerPoint.PpPrintOutputType.ppPrintOutputSlides, Microsoft.Office.Core.MsoTriState.msoFalse, null,
                    Microsoft.Office.Interop.PowerPoint.PpPrintRangeType.ppPrintAll, "", false, true, true, true, false, Type.Missing);
            }
            finally
            {
                // Also when opening or exporting throws, so no PowerPoint is left running.
                if (oPresentation != null)
                    oPresentation.Close();

                ppt_app.Quit();
                ppt_app = null;
            }

            ConvXPS(sessionGUID, outXPS, of_id);

            File.Delete(outXPS);
        }
        /// <summary>
        /// Renders each page of the XPS file to a temporary {sessionGUID}-{i}.PNG in the current
        /// directory, then converts, uploads and deletes it before moving to the next page.
        /// </summary>
        void ConvXPS(string sessionGUID, string fileName, int of_id)
        {
            // Open the document.  
            XpsDocument xpsDocument = new XpsDocument(fileName, FileAccess.Read);
          
            try
            {
                FixedDocumentSequence fixedDocSequence = xpsDocument.GetFixedDocumentSequence();
                var page_count = fixedDocSequence.DocumentPaginator.PageCount;
                for (int i = 0; i < page_count; i++)
                {
                    Console.WriteLine("XPS Process {0}/{1}", i + 1, page_count);

                    string png_name = Directory.GetCurrentDirectory() + string.Format(@"\{0}-{1}.PNG", sessionGUID, i);

                    DocumentPage page = fixedDocSequence.DocumentPaginator.GetPage(i);

                    // Create a render bitmap and push the surface to it  
                    RenderTargetBitmap renderBitmap = new RenderTargetBitmap((Int32)page.Size.Width * 2,
                     (Int32)page.Size.Height * 2, 192d, 192d, PixelFormats.Default);

                    renderBitmap.Render(page.Visual);

                    PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                    pngEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));

                    using (FileStream fs = new FileStream(png_name, FileMode.Create, FileAccess.Write))
                    {
                        pngEncoder.Save(fs);
                        fs.Close();
                    }

                    byte[] lz4_v3_bytes, pic_bytes;

                    // The PNG then takes the same path as uploaded images, so it is rescaled there
                    // to 2048 pixels on its longer side.
                    ImgUtility.ConvertImgFileV3LZ4(png_name, out lz4_v3_bytes, out pic_bytes);

                    WebService.Inst.AddNewPage(of_id, ImgUtility.GetHash(lz4_v3_bytes), pic_bytes, lz4_v3_bytes);

                    File.Delete(png_name);

                    // Same progress rule as in ConvPicGroup; the caller sends 100 once all pages
                    // are done.
                    int percentage = Math.Max(i * 100 / page_count, 1);
                    WebService.Inst.UpdatePercent(sessionGUID, percentage);
                }
            }
            finally
            {
                // Also when a page fails, so the file is not held.
                xpsDocument.Close();
            }
        }

        /// <summary>
        /// Renders PDF pages with RasterRenderer straight to PNG files, then converts and uploads
        /// them as ConvXPS does.
        /// </summary>
        void ConvPDF(string sessionGUID, string fileName, int of_id)
        {
            RasterRenderer renderer = new RasterRenderer();
            renderer.RegistrationName = "demo";
            renderer.RegistrationKey = "demo";
            renderer.LoadDocumentFromFile(fileName);

            // At most the first 50 pages are converted, so a 120-page file yields pages 0 to 49.
            var page_count = Math.Min(renderer.GetPageCount(), 50);

            for (int i = 0; i < page_count; i++)
            {
                Console.WriteLine("PDF Process {0}/{1}", i + 1, page_count);
                string png_name = Directory.GetCurrentDirectory() + string.Format(@"\{0}-{1}.PNG", sessionGUID, i);

                renderer.RenderPageToFile(i, RasterOutputFormat.PNG, png_name);

                byte[] lz4_v3_bytes, pic_bytes;

                ImgUtility.ConvertImgFileV3LZ4(png_name, out lz4_v3_bytes, out pic_bytes);

                WebService.Inst.AddNewPage(of_id, ImgUtility.GetHash(lz4_v3_bytes), pic_bytes, lz4_v3_bytes);

                File.Delete(png_name);

                int percentage = Math.Max(i * 100 / page_count, 1);
                WebService.Inst.UpdatePercent(sessionGUID, percentage);
            }
        }
    }
}
