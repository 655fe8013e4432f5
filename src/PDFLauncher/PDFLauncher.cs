/*
 * Exposes a COM component that turns an HTML string into a PDF file or a PNG image with HiQPdf,
 * and that downloads a named PDF and sends it to the shell's print handler. Each conversion method
 * builds and configures its own converter, writes to the path passed as Dir and reports the
 * outcome as a status string instead of throwing. A later failure replaces the earlier message. No
 * state is kept between calls, so the methods can be called in any order.
 */
using System;
using HiQPdf;
using System.Drawing;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace PDFLauncher
{
    /// <summary>
    /// The dual interface lets both late-bound scripting callers and early-bound clients reach the
    /// same methods, and the DispIds fix the dispatch numbers that late-bound callers use.
    /// </summary>
    [ComVisible(true), Guid("26C9F4E1-6893-4017-A6B6-2F5D9B17B912"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPDFLauncher
    {
        [DispId(1)]
        string PrintHTMLStringToPDF(string HTMLString, string Dir, string OpenFile);

        [DispId(2)]
        string PrintHTMLStringToImage(string HTMLString, string Dir);

        [DispId(3)]
        void Run(string name, string date);
    }

    /// <summary>
    /// With ClassInterfaceType.None, COM clients see only IPDFLauncher, and the ProgId lets them
    /// create the object by name.
    /// </summary>
    [ProgId("PDF.PDFLauncher"), ClassInterface(ClassInterfaceType.None)]
    public class PDFLauncher : IPDFLauncher
    {
        public string PrintHTMLStringToPDF(string HTMLString, string Dir, string OpenFile)
        {
            string message = "";

            // Create the HTML to PDF converter
            HtmlToPdf htmlToPdfConverter = new HtmlToPdf();

            htmlToPdfConverter.SerialNumber = "YOUR_HIQPDF_SERIAL_NUMBER";

            // set browser width
            htmlToPdfConverter.BrowserWidth = 710;

            // set HTML load timeout
            htmlToPdfConverter.HtmlLoadedTimeout = 120;

            // set PDF page size, orientation and margins
            htmlToPdfConverter.Document.PageSize = PdfPageSize.A4;
            htmlToPdfConverter.Document.PageOrientation = PdfPageOrientation.Portrait;

            htmlToPdfConverter.Document.PdfStandard = PdfStandard.Pdf;
            htmlToPdfConverter.Document.Margins = new PdfMargins(20);

            // set PDF font embedding
            htmlToPdfConverter.Document.FontEmbedding = true;


            // set conversion trigger mode
            htmlToPdfConverter.TriggerMode = ConversionTriggerMode.Auto;

            htmlToPdfConverter.Document.Security.AllowPrinting = true;


            // Dir is used as the complete output file path, so callers must include the file name
            // and extension.
            string pdfFileName = Dir;
            message = "PDF File Generated To Directory : " + pdfFileName;

            // convert HTML to PDF

            try
            {
                htmlToPdfConverter.ConvertHtmlToFile(HTMLString, null, pdfFileName);
            }
            catch (Exception ex)
            {
                // On failure the success text is replaced, but execution still reaches the open
                // step below.
                message = string.Format("Conversion failed. {0}", ex.Message);
            }

            // Only an exact, case-sensitive "Y" opens the file; Process.Start on a document path
            // launches the application associated with its extension.
            if (OpenFile.Equals("Y"))
            {
                try
                {
                    // open the PDF with the default application
                    Process.Start(pdfFileName);
                }
                catch (Exception ex)
                {
                    // This replaces whatever message came before, including a conversion failure.
                    message = string.Format("Conversion succeeded but cannot open '{0}'. {1}", pdfFileName, ex.Message);
                }
            }

            return message;
        }

        public string PrintHTMLStringToImage(string HTMLString, string Dir)
        {
            string message = "";
            HtmlToImage htmlToImgConverter = new HtmlToImage();

            htmlToImgConverter.SerialNumber = "YOUR_HIQPDF_SERIAL_NUMBER";

            // set whether to trim image on browser width
            htmlToImgConverter.TrimToBrowserWidth = false;

            // set browser width
            htmlToImgConverter.BrowserWidth = 740;

            // set HTML load timeout
            htmlToImgConverter.HtmlLoadedTimeout = 120;

            // set transparent image
            htmlToImgConverter.TransparentImage = true;


            // set conversion trigger mode
            htmlToImgConverter.TriggerMode = ConversionTriggerMode.Auto;

            // convert HTML to image
            Image image = null;

            string imgFileName = Dir;
            message = "PDF File Generated To Directory : " + imgFileName;

            try
            {
                // The converter returns an array of images and only the first is kept.
                image = htmlToImgConverter.ConvertHtmlToImage(HTMLString, "")[0];
            }
            catch (Exception ex)
            {
                message = string.Format("Conversion failed. {0}", ex.Message);
            }


            // The image stays null when conversion threw, so saving is skipped and the failure
            // message is returned.
            if (image != null)
            {
                try
                {
                    image.Save(imgFileName, System.Drawing.Imaging.ImageFormat.Png);
                }
                catch (Exception ex)
                {
                    message = string.Format("Conversion succeeded but cannot save image to file '{0}'. {1}", imgFileName, ex.Message);
                }
                finally
                {
                    // Disposing in finally releases the bitmap even when Save throws.
                    image.Dispose();
                }
            }
            return message;
        }

        public void Run(string name, string date)
        {
            using (WebClient client = new WebClient())
            {
                // The remote base comes from the environment variable or the default and must end
                // with a slash, because the name is appended directly. The date argument is a
                // plain prefix on the local path, so name "INV1" with date "C:\Temp\" saves to
                // C:\Temp\INV1.pdf.
                client.DownloadFile((Environment.GetEnvironmentVariable("PDFLAUNCHER_PDF_URL") ?? "https://www.synofen.co.za/SMBWebService/PDF/") + name + ".pdf", date + name + ".pdf");
            }

            ProcessStartInfo info = new ProcessStartInfo();
            // The "print" verb asks the application registered for PDF files to print the
            // document.
            info.Verb = "print";
            info.FileName = date+name + ".pdf";
            info.CreateNoWindow = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;

            Process p = new Process();
            p.StartInfo = info;
            p.Start();

            // The process waits until the handler is idle, then gets three seconds to spool the
            // job. If its main window cannot be asked to close, the process is killed.
            p.WaitForInputIdle();
            Thread.Sleep(3000);
            if (!p.CloseMainWindow())
                p.Kill();
        }
    }

}
