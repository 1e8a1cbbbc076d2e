/*
 * Runs ImageProcess on pages drawn by TestPages and judges the output by sampling pixels and
 * measuring sizes, not by comparing whole images. Most tests get a processor from Processor, pass
 * OneImageProcess a source and a ref destination, and check both the return code and which bitmap
 * comes back. One test runs the file-based path on a worker task with a time limit. The last two
 * call the gamma table and rotation directly.
 */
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
        /// <summary>
        /// Leaves a 50 px margin above and below an unturned 900 x 1200 sheet; turned 3 degrees,
        /// the sheet's bounding box is about 961 x 1245, which still fits.
        /// </summary>
        private static readonly Size WhiteScan = new Size(1275, 1300);

        /// <summary>
        /// As BelleRex (white background) and WpfPanel3 (black background) set it up: 150 dpi, colour,
        /// sheet-fed source 1.
        /// </summary>
        private static ImageProcess Processor(bool crop, bool deskew, bool blank, bool whiteBackground = true)
        {
            ImageProcess ip = new ImageProcess(150, 2, 0, 0, whiteBackground);
            ip.ImageProcessSetting(crop, deskew, blank, false, false, false, false, false, NS_LANGUAGE_ALL, 1, 0, 0);
            return ip;
        }

        /// <summary>
        /// The text rows stand level in the page: at two columns 600 px apart each row is dark on the
        /// same lines.
        /// </summary>
        private static void AssertLevelRows(Bitmap page)
        {
            // 600 px between the columns makes leftover tilt visible: 1 degree moves a row about
            // 10 px from one column to the other.
            int x1 = page.Width / 2 - 300, x2 = page.Width / 2 + 300, dark = 0, apart = 0;
            for (int y = 0; y < page.Height; y++)
            {
                bool d1 = page.GetPixel(x1, y).G < 100, d2 = page.GetPixel(x2, y).G < 100;
                // A level page from TestPages.Scan has 18 rows of 14 px, so about 252 lines are
                // dark at x1, which clears the 200 required below.
                if (d1) dark++;
                if (d1 != d2) apart++;
            }
            Assert.True(dark > 200, "text rows kept: " + dark);
            // A row shifted s px (s < 14) between the columns gives 2s mismatched lines, so 18
            // rows stay under 60 only for s below about 1.7 px.
            Assert.True(apart < 60, "lines where the rows are not level: " + apart);
        }

        [Fact]
        public void BelleRexPageWithAThinEdgeIsCroppedToTheSheetAndDeskewed()
        {
            // The sheet is turned 3 degrees on a white backdrop, and its 6 px dark outline is all
            // that sets it apart from the backdrop.
            Bitmap src = TestPages.Scan(Color.White, WhiteScan, 3, Point.Empty, 6);
            Bitmap dst = src;
            Assert.Equal(0, Processor(true, true, true).OneImageProcess(src, ref dst));

            // Cropping and deskewing must return a new bitmap rather than change src in place.
            Assert.NotSame(src, dst);
            AssertLevelRows(dst);
            // The range brackets the 900 px sheet width, well short of the 961 px box of the
            // turned sheet.
            Assert.InRange(dst.Width, 870, 910);
            Assert.InRange(dst.Height, 1190, 1245);
        }

        [Fact]
        public void WpfPanel3OffCentrePageOnBlackIsCroppedToTheSheetAndDeskewed()
        {
            // No outline this time: the sheet is turned -2.5 degrees and moved 150 px right and
            // 100 px down on black, and whiteBackground is false.
            Bitmap src = TestPages.Scan(Color.Black, new Size(1275, 1650), -2.5f, new Point(150, 100), 0);
            Bitmap dst = src;
            Assert.Equal(0, Processor(true, true, false, false).OneImageProcess(src, ref dst));

            AssertLevelRows(dst);
            Assert.InRange(dst.Width, 870, 910);
            Assert.InRange(dst.Height, 1165, 1205);
            // No backdrop is left on the border.
            int backdrop = 0;
            // y steps by Height - 1, so it visits only rows 0 and Height - 1 before it leaves the
            // loop.
            for (int x = 0; x < dst.Width; x++)
                for (int y = 0; y < dst.Height; y += dst.Height - 1)
                    if (dst.GetPixel(x, y).G < 100) backdrop++;
            // The left and right columns are sampled the same way, so the four corners are counted
            // twice.
            for (int y = 0; y < dst.Height; y++)
                for (int x = 0; x < dst.Width; x += dst.Width - 1)
                    if (dst.GetPixel(x, y).G < 100) backdrop++;
            Assert.True(backdrop < 20, "backdrop pixels on the border: " + backdrop);
        }

        [Fact]
        public void BlankPageIsDroppedAndWrittenPageIsKept()
        {
            Bitmap blank = TestPages.Plain(850, 1100, Color.White);
            Bitmap dst = blank;
            // Return code 1 marks a dropped page, and dst is set to null.
            Assert.Equal(1, Processor(false, false, true).OneImageProcess(blank, ref dst));
            Assert.Null(dst);
            // A blank grey name card is blank too.
            Bitmap grey = TestPages.Plain(354, 216, Color.FromArgb(200, 200, 200));
            dst = grey;
            Assert.Equal(1, Processor(false, false, true).OneImageProcess(grey, ref dst));

            Bitmap page = TestPages.Scan(Color.White, WhiteScan, 0, Point.Empty, 6);
            dst = page;
            Assert.Equal(0, Processor(false, false, true).OneImageProcess(page, ref dst));
            // With crop and deskew off, a kept page comes back as the very same object.
            Assert.Same(page, dst);
        }

        [Fact]
        public void ConvolutionDeskewOfAFileEnds()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string src = Path.Combine(dir, "page.bmp"), dst = Path.Combine(dir, "out.bmp");
            using (Bitmap page = TestPages.Scan(Color.White, WhiteScan, 0, Point.Empty, 6))
                page.Save(src, System.Drawing.Imaging.ImageFormat.Bmp);

            // This four-argument constructor gets no ImageProcessSetting call.
            ImageProcess ip = new ImageProcess(100, 2, 0, 0);
            // On a worker task, a search that never ends fails the test after 60 s instead of
            // hanging the run.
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
                // Each entry packs two 16-bit outputs: the low half for input j and the high half
                // for j + 1.
                Assert.Equal(table[j] >> 16, table[j + 1] & 0xFFFF);
                Assert.True((table[j] & 0xFFFF) <= (table[j + 1] & 0xFFFF));
                // The three 256-entry blocks must hold the same curve.
                Assert.Equal(table[j], table[j + 256]);
                Assert.Equal(table[j], table[j + 512]);
            }
            // Entry 255 has no next input, so both of its halves hold the same value.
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

            // Code 2 turns 40 x 20 into 20 x 40 and expects the top-left corner at (19, 0), a
            // clockwise quarter turn.
            Bitmap r90 = ip.RotateImage(marked(), 2);
            Assert.Equal(new Size(20, 40), r90.Size);
            Assert.Equal(0, r90.GetPixel(19, 0).R);

            // Code 3 expects the corner at the bottom-left, (0, 39).
            Bitmap r270 = ip.RotateImage(marked(), 3);
            Assert.Equal(0, r270.GetPixel(0, 39).R);

            // Code 1 expects the opposite corner, (39, 19).
            Bitmap r180 = ip.RotateImage(marked(), 1);
            Assert.Equal(0, r180.GetPixel(39, 19).R);

            Bitmap none = ip.RotateImage(marked(), 0);
            Assert.Equal(0, none.GetPixel(0, 0).R);
        }
    }
}
