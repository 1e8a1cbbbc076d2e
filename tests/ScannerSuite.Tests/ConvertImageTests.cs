/*
 * Builds small bitmaps in memory, runs ConvertImage's channel-based grey and 1-bit conversions on
 * them, and checks single pixels. A last test writes two PNG pages through ImageToPdf and checks
 * the page count and each page's proportions.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using ScannerImage;
using Xunit;

namespace ScannerSuite.Tests
{
    /// <summary>The conversions BelleRex makes of each processed page, and its PDF output.</summary>
    public class ConvertImageTests
    {
        /// <summary>Black text on the left half, red ink on the right, white paper.</summary>
        private static Bitmap TextAndRedInk()
        {
            Bitmap bmp = TestPages.Plain(64, 16, Color.White);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // The black block covers x 0 to 15, the red block covers x 32 to 47, and x 48 to
                // 63 stays white paper; the tests sample at x 8, 40 and 60.
                g.FillRectangle(Brushes.Black, 0, 0, 16, 16);
                g.FillRectangle(new SolidBrush(Color.FromArgb(220, 20, 20)), 32, 0, 16, 16);
            }
            return bmp;
        }

        [Fact]
        public void GreyByRedDropsRedInkAndKeepsText()
        {
            Bitmap grey = new ConvertImage().ColorConvertToGrayByRed(TextAndRedInk());
            Assert.Equal(PixelFormat.Format8bppIndexed, grey.PixelFormat);
            Assert.True(grey.GetPixel(8, 8).R < 50);
            // The ink's red channel is 220, so it comes out near white, while black is 0 on every
            // channel and stays dark.
            Assert.True(grey.GetPixel(40, 8).R > 200);

            // Green keeps the red ink as dark.
            Bitmap green = new ConvertImage().ColorConvertToGrayByGreen(TextAndRedInk());
            // The ink's green channel is only 20.
            Assert.True(green.GetPixel(40, 8).R < 50);
        }

        [Fact]
        public void GreyFilterDropsDarkRedInkThatThePlainChannelKeepsGrey()
        {
            Bitmap ink = TestPages.Plain(8, 8, Color.FromArgb(130, 10, 10));
            // The plain red-channel conversion copies the 130 as it is, but the filtered one turns
            // the same coloured pixel white.
            Assert.Equal(130, new ConvertImage().ColorConvertToGrayByRed(ink).GetPixel(4, 4).R);
            Assert.Equal(255, new ConvertImage().ColorConvertToGrayByRedWithFilter(ink, 20).GetPixel(4, 4).R);
            // Black text is no colour: the filter keeps it.
            Bitmap text = TestPages.Plain(8, 8, Color.Black);
            Assert.Equal(0, new ConvertImage().ColorConvertToGrayByRedWithFilter(text, 20).GetPixel(4, 4).R);
        }

        [Fact]
        public void OneBitByRedDropsRedInkAndKeepsText()
        {
            // With a threshold of 128, the ink's red value of 220 lands on white and the black
            // block's 0 lands on black.
            Bitmap bw = new ConvertImage().ColorConvertTo1BitByRed(TextAndRedInk(), 128);
            Assert.Equal(PixelFormat.Format1bppIndexed, bw.PixelFormat);
            Assert.Equal(0, bw.GetPixel(8, 8).R);
            Assert.Equal(255, bw.GetPixel(40, 8).R);
            // x 60 is the untouched white paper.
            Assert.Equal(255, bw.GetPixel(60, 8).R);

            Bitmap byBlue = new ConvertImage().ColorConvertTo1BitByBlue(TextAndRedInk(), 128);
            // The ink's blue channel is 20, below 128, so by blue the ink turns black.
            Assert.Equal(0, byBlue.GetPixel(40, 8).R);
        }

        [Fact]
        public void ImageToPdfMakesOnePagePerImageAtItsSize()
        {
            // A Guid-named folder keeps these files apart from other runs.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            StringBuilder list = new StringBuilder();
            for (int i = 0; i < 2; i++)
            {
                string file = Path.Combine(dir, "page" + i + ".png");
                using (Bitmap page = TestPages.Plain(200, 300 + 100 * i, Color.White))
                    page.Save(file, ImageFormat.Png);
                // PDF_Excute takes one string of paths, each followed by a '|'.
                list.Append(file).Append('|');
            }
            string pdf = Path.Combine(dir, "out.pdf");

            new ImageToPdf().PDF_Excute(list, new StringBuilder(pdf), null);

            PdfDocument doc = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
            Assert.Equal(2, doc.PageCount);
            // Each page takes its image's shape: 200 x 300 and 200 x 400 pixels.
            Assert.Equal(1.5, doc.Pages[0].Height.Point / doc.Pages[0].Width.Point, 3);
            Assert.Equal(2.0, doc.Pages[1].Height.Point / doc.Pages[1].Width.Point, 3);
            Directory.Delete(dir, true);
        }
    }
}
