using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PDFLauncher;
using Xunit;

public class PDFLauncherTests
{
    // called through its interface, as a COM client does
    readonly IPDFLauncher launcher = new PDFLauncher.PDFLauncher();
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    [Fact]
    public void HtmlToPdfWritesAPdfAtThePath()
    {
        string pdf = Path.Combine(dir, "invoice.pdf");
        Assert.Equal("PDF File Generated To Directory : " + pdf, launcher.PrintHTMLStringToPDF("<h1>Invoice</h1>", pdf, "N"));
        Assert.StartsWith("%PDF", File.ReadAllText(pdf));
    }

    [Fact]
    public void HtmlToImageWritesAPng740PixelsWide()
    {
        string png = Path.Combine(dir, "invoice.png");
        Assert.Equal("PDF File Generated To Directory : " + png, launcher.PrintHTMLStringToImage("<h1>Invoice</h1>", png));
        using (Image image = Image.FromFile(png))
        {
            Assert.Equal(ImageFormat.Png, image.RawFormat);
            Assert.Equal(740, image.Width);
        }
    }

    [Fact]
    public void AFolderThatDoesNotExistIsReported()
    {
        string missing = Path.Combine(dir, "missing");
        Assert.StartsWith("Conversion failed.", launcher.PrintHTMLStringToPDF("<h1>Invoice</h1>", Path.Combine(missing, "invoice.pdf"), "N"));
        Assert.StartsWith("Conversion succeeded but cannot save image to file", launcher.PrintHTMLStringToImage("<h1>Invoice</h1>", Path.Combine(missing, "invoice.png")));
    }

    [Fact]
    public void OpenFileYReachesTheOpenStep()
    {
        string pdf = Path.Combine(dir, "invoice.pdf");
        // Mono here cannot hand a document to a desktop application, so the open step reports that
        Assert.StartsWith("Conversion succeeded but cannot open '" + pdf + "'", launcher.PrintHTMLStringToPDF("<h1>Invoice</h1>", pdf, "Y"));
    }
}
