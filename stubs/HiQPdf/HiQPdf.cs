// Stand-in for the HiQPdf converter, which no registry here serves: only what PDFLauncher uses,
// rendered by Debian's headless Chromium. It takes no licence key, so all it renders is marked unlicensed.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;

namespace HiQPdf
{
    public enum PdfPageSize { A4 }
    public enum PdfPageOrientation { Portrait }
    public enum PdfStandard { Pdf }
    public enum ConversionTriggerMode { Auto }

    public class PdfMargins
    {
        public float All;
        public PdfMargins(float all) { All = all; }
    }

    public class PdfSecurity { public bool AllowPrinting; }

    public class PdfDocumentControl
    {
        public PdfPageSize PageSize;
        public PdfPageOrientation PageOrientation;
        public PdfStandard PdfStandard;
        public PdfMargins Margins;
        public bool FontEmbedding;
        public PdfSecurity Security = new PdfSecurity();
    }

    public class HtmlToPdf
    {
        public string SerialNumber;
        public int BrowserWidth, HtmlLoadedTimeout;
        public ConversionTriggerMode TriggerMode;
        public PdfDocumentControl Document = new PdfDocumentControl();

        /// <summary>
        /// The baseUrl argument is ignored here, unlike HiQPdf, which uses it to resolve relative
        /// links in the HTML.
        /// </summary>
        public void ConvertHtmlToFile(string html, string baseUrl, string pdfFileName)
        {
            string page = string.Format("@page {{ size: {0} {1}; margin: {2}pt }}", Document.PageSize, Document.PageOrientation.ToString().ToLower(), Document.Margins.All);
            File.WriteAllBytes(pdfFileName, Chromium.Render(page, html, "--no-pdf-header-footer --print-to-pdf", "pdf", BrowserWidth, HtmlLoadedTimeout));
        }
    }

    public class HtmlToImage
    {
        public string SerialNumber;
        public bool TrimToBrowserWidth, TransparentImage;
        public int BrowserWidth, HtmlLoadedTimeout;
        public ConversionTriggerMode TriggerMode;

        public Image[] ConvertHtmlToImage(string html, string baseUrl)
        {
            string output = (TransparentImage ? "--default-background-color=00000000 " : "") + "--screenshot";
            using (Bitmap shot = new Bitmap(new MemoryStream(Chromium.Render("", html, output, "png", BrowserWidth, HtmlLoadedTimeout))))
            {
                // the screenshot is as tall as the window: cut the empty rows below the page
                Color background = shot.GetPixel(0, shot.Height - 1);
                int height = shot.Height, x = 0;
                while (height > 1 && shot.GetPixel(x, height - 1) == background)
                    if (++x == shot.Width) { x = 0; height--; }
                return new Image[] { shot.Clone(new Rectangle(0, 0, shot.Width, height), shot.PixelFormat) };
            }
        }
    }

    static class Chromium
    {
        public static byte[] Render(string style, string html, string output, string extension, int width, int timeout)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string input = Path.Combine(dir, "page.html"), result = Path.Combine(dir, "result." + extension);
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(input, "<style>" + style + "</style><div>Rendered by an unlicensed HiQPdf stand-in</div>" + html);
                ProcessStartInfo info = new ProcessStartInfo("chromium", string.Format("--headless --no-sandbox --disable-background-networking " +
                    "--user-data-dir=\"{0}\" --window-size={1},4000 --timeout={2} {3}=\"{4}\" \"{5}\"", dir, width, timeout * 1000, output, result, input));
                info.UseShellExecute = false;
                info.RedirectStandardError = true;
                using (Process p = Process.Start(info))
                {
                    p.StandardError.ReadToEnd();
                    p.WaitForExit();
                }
                if (!File.Exists(result))
                    throw new Exception("Chromium rendered nothing.");
                return File.ReadAllBytes(result);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
