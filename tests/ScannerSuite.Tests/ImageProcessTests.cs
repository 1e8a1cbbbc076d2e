using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using ScannerImage;
using Xunit;

namespace ScannerSuite.Tests
{
    /// <summary>ImageProcess as BelleRex and WpfPanel3 set it up for each page.</summary>
    public class ImageProcessTests
    {
        private const int NS_LANGUAGE_ALL = 3855;
        private static readonly Rectangle Sheet = new Rectangle(100, 120, 600, 800);

        /// <summary>BelleRex: new ImageProcess(resolution, mode, 0, original type), sheet-fed source 1.</summary>
        private static ImageProcess BelleRexPage(bool crop, bool deskew, bool blank)
        {
            ImageProcess ip = new ImageProcess(100, 2, 0, 0);
            ip.ImageProcessSetting(crop, deskew, blank, false, false, false, false, false, NS_LANGUAGE_ALL, 1, 0, 0);
            return ip;
        }

        [Fact]
        public void BelleRexPageIsCroppedToTheSheetAndDeskewed()
        {
            Bitmap src = TestPages.Scan(Color.White, Sheet, true);
            Bitmap dst = src;
            Assert.Equal(0, BelleRexPage(true, true, true).OneImageProcess(src, ref dst));

            Assert.NotSame(src, dst);
            Assert.InRange(dst.Width, Sheet.Width - 20, Sheet.Width + 20);
            Assert.True(dst.Height <= 1100);
            // The rows of text stand inside the cropped page.
            int dark = 0;
            for (int y = 0; y < dst.Height; y++)
                if (dst.GetPixel(dst.Width / 2, y).G < 100) dark++;
            Assert.True(dark > 100, "text rows kept: " + dark);
        }

        [Fact]
        public void BlankPageIsDroppedAndWrittenPageIsKept()
        {
            Bitmap blank = TestPages.Plain(850, 1100, Color.White);
            Bitmap dst = blank;
            Assert.Equal(1, BelleRexPage(false, false, true).OneImageProcess(blank, ref dst));
            Assert.Null(dst);

            Bitmap page = TestPages.Scan(Color.White, Sheet, true);
            dst = page;
            Assert.Equal(0, BelleRexPage(false, false, true).OneImageProcess(page, ref dst));
            Assert.Same(page, dst);
        }

        [Fact]
        public void WpfPanel3BlackBackgroundPageComesThroughCropAndDeskew()
        {
            Bitmap src = TestPages.Scan(Color.Black, Sheet, true);
            ImageProcess ip = new ImageProcess(100, 2, 0, 0, false);
            ip.ImageProcessSetting(true, true, false, false, false, false, false, false, NS_LANGUAGE_ALL, 1, 0, 0);
            Bitmap dst = src;
            Assert.Equal(0, ip.OneImageProcess(src, ref dst));
            Assert.NotNull(dst);
            Assert.True(dst.Width <= 850 && dst.Height <= 1100);
        }

        [Fact]
        public void ConvolutionDeskewOfAFileEnds()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string src = Path.Combine(dir, "page.bmp"), dst = Path.Combine(dir, "out.bmp");
            using (Bitmap page = TestPages.Scan(Color.White, Sheet, true))
                page.Save(src, System.Drawing.Imaging.ImageFormat.Bmp);

            ImageProcess ip = new ImageProcess(100, 2, 0, 0);
            Task<int> run = Task.Run(() => ip.vImageProcessForOneImage(src, dst, true, true, false));
            Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "the skew search did not end");
            Assert.Equal(0, run.Result);
            Assert.True(File.Exists(dst));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FourArgumentGammaTablePacksNeighboursInThreeEqualBlocks()
        {
            uint[] table = new uint[768];
            new ImageProcess().GetGammaTable(ref table, 0, 0, 1.0);

            for (int j = 0; j < 255; j++)
            {
                Assert.Equal(table[j] >> 16, table[j + 1] & 0xFFFF);
                Assert.True((table[j] & 0xFFFF) <= (table[j + 1] & 0xFFFF));
                Assert.Equal(table[j], table[j + 256]);
                Assert.Equal(table[j], table[j + 512]);
            }
            Assert.Equal(table[255] & 0xFFFF, table[255] >> 16);
            // Brightness -10 and contrast +5 on the plain curve: input 10 maps to 0 and 200 to
            // 50119, where the six-argument table, which stretches 0..235 first, gives more.
            Assert.Equal(0u, table[10] & 0xFFFF);
            Assert.Equal(50119u, table[200] & 0xFFFF);
        }

        [Fact]
        public void RotateImageTurnsByTheCodeAndLeavesOtherCodesAlone()
        {
            ImageProcess ip = new ImageProcess();
            Func<Bitmap> marked = () =>
            {
                Bitmap b = new Bitmap(40, 20);
                b.SetPixel(0, 0, Color.Black);
                return b;
            };

            Bitmap r90 = ip.RotateImage(marked(), 2);
            Assert.Equal(new Size(20, 40), r90.Size);
            Assert.Equal(0, r90.GetPixel(19, 0).R);

            Bitmap r270 = ip.RotateImage(marked(), 3);
            Assert.Equal(0, r270.GetPixel(0, 39).R);

            Bitmap r180 = ip.RotateImage(marked(), 1);
            Assert.Equal(0, r180.GetPixel(39, 19).R);

            Bitmap none = ip.RotateImage(marked(), 0);
            Assert.Equal(0, none.GetPixel(0, 0).R);
        }
    }
}
