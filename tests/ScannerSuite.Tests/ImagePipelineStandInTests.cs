using System.Drawing;
using System.Drawing.Imaging;
using ScannerImage;
using Xunit;

namespace ScannerSuite.Tests
{
    /// <summary>
    /// The page pipeline with the steps that go to the native image libraries switched on; here those
    /// libraries are the stand-ins built from stubs/native, which hand every page back unchanged.
    /// </summary>
    public class ImagePipelineStandInTests
    {
        private const int NS_LANGUAGE_ALL = 0x0f0f;

        /// <summary>
        /// Set up as BelleRex (white background) and WpfPanel3 (black background) do: colour, 300 dpi,
        /// a photo original, feeder source, auto rotation, descreen and punch-hole removal on.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NativeStepsKeepPageSizeAndContent(bool bIsWhiteBackground)
        {
            Bitmap srcBmp = Page();
            Bitmap expected = Page();
            Bitmap destBmp = srcBmp;
            ImageProcess imageProcess = new ImageProcess(300, 2, 0, 1, bIsWhiteBackground);
            imageProcess.ImageProcessSetting(false, false, false, true, false, false, true, true, NS_LANGUAGE_ALL, 1, 0, 0);

            int nRet = imageProcess.OneImageProcess(srcBmp, ref destBmp);
            imageProcess.ImageProcessFinished();

            Assert.Equal(0, nRet);
            Assert.Equal(expected.Size, destBmp.Size);
            for (int y = 0; y < expected.Height; y++)
                for (int x = 0; x < expected.Width; x++)
                    Assert.Equal(expected.GetPixel(x, y).ToArgb(), destBmp.GetPixel(x, y).ToArgb());
        }

        /// <summary>
        /// A landscape page, white with a dark block near its top-left corner, so any turn or flip shows.
        /// </summary>
        private static Bitmap Page()
        {
            Bitmap bmp = new Bitmap(120, 80, PixelFormat.Format24bppRgb);
            bmp.SetResolution(300, 300);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 10, 8, 30, 20);
            }
            return bmp;
        }
    }
}
