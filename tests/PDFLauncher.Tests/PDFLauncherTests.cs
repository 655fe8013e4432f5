/*
 * Tests call the launcher through its interface and check both the messages it returns and the
 * files it writes. Each test writes into its own fresh temporary folder, and the download test
 * serves a PDF from a local HttpListener.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using PDFLauncher;
using Xunit;

public class PDFLauncherTests
{
    const string Html = "<h1>Invoice</h1>";
    // called through its interface, as a COM client does
    readonly IPDFLauncher launcher = new PDFLauncher.PDFLauncher();
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets a separate, empty
    /// folder.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    [Fact]
    public void HtmlToPdfWritesAPdfAtThePath()
    {
        string pdf = Path.Combine(dir, "invoice.pdf");
        Assert.Equal("PDF File Generated To Directory : " + pdf, launcher.PrintHTMLStringToPDF(Html, pdf, "N"));
        Assert.StartsWith("%PDF", File.ReadAllText(pdf));
    }

    [Fact]
    public void HtmlToImageWritesAPng740PixelsWide()
    {
        string png = Path.Combine(dir, "invoice.png");
        Assert.Equal("PDF File Generated To Directory : " + png, launcher.PrintHTMLStringToImage(Html, png));
        using (Image image = Image.FromFile(png))
        {
            Assert.Equal(ImageFormat.Png, image.RawFormat);
            // The stub trims only rows, so the width checked here is the width of the Chromium
            // window.
            Assert.Equal(740, image.Width);
        }
    }

    [Fact]
    public void AFolderThatDoesNotExistIsReported()
    {
        string missing = Path.Combine(dir, "missing");
        // The two routes fail at different steps. The PDF converter writes the file itself, so the
        // missing folder breaks the conversion. The image converter returns images, so only the
        // later save fails.
        Assert.StartsWith("Conversion failed.", launcher.PrintHTMLStringToPDF(Html, Path.Combine(missing, "invoice.pdf"), "N"));
        Assert.StartsWith("Conversion succeeded but cannot save image to file", launcher.PrintHTMLStringToImage(Html, Path.Combine(missing, "invoice.png")));
    }

    [Fact]
    public void OpenFileYReachesTheOpenStep()
    {
        string pdf = Path.Combine(dir, "invoice.pdf");
        // Mono here cannot hand a document to a desktop application, so the open step reports that
        Assert.StartsWith("Conversion succeeded but cannot open '" + pdf + "'", launcher.PrintHTMLStringToPDF(Html, pdf, "Y"));
    }

    [Fact]
    public void RunDownloadsTheNamedPdfThenHandsItToPrint()
    {
        byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 %%EOF");
        using (HttpListener server = new HttpListener())
        {
            server.Prefixes.Add("http://127.0.0.1:8917/");
            server.Start();
            // Only one request is answered. The answer is 200 for the exact path /PDF/INV42.pdf
            // and 404 for anything else, though the bytes are sent either way.
            server.BeginGetContext(request =>
            {
                HttpListenerContext context = server.EndGetContext(request);
                context.Response.StatusCode = context.Request.RawUrl == "/PDF/INV42.pdf" ? 200 : 404;
                context.Response.Close(pdf, false);
            }, null);
            // Run is expected to build its download address from this variable followed by the
            // name and .pdf, which is the one path the listener answers with 200.
            Environment.SetEnvironmentVariable("PDFLAUNCHER_PDF_URL", "http://127.0.0.1:8917/PDF/");
            // Debian's Mono cannot shell-execute a document, so here the print hand-off fails after the download
            Assert.Throws<Win32Exception>(() => launcher.Run("INV42", Path.Combine(dir, "20261210")));
        }
        // The second argument is used as a prefix with no separator, so "20261210" plus "INV42"
        // plus ".pdf" gives the file 20261210INV42.pdf in the test folder.
        Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(dir, "20261210INV42.pdf")));
    }
}
