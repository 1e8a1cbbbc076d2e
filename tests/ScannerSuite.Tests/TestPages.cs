using System.Drawing;
using System.Drawing.Imaging;

namespace ScannerSuite.Tests
{
    /// <summary>Generated scanner pages for the tests.</summary>
    internal static class TestPages
    {
        /// <summary>
        /// A 150 dpi scan: a white 900 x 1200 sheet with rows of text (760 x 14, every 60 px), turned by
        /// angle degrees about its centre, which lies shift away from the image's centre, with a dark
        /// edge line edge pixels wide (0: none) on the backdrop.
        /// </summary>
        internal static Bitmap Scan(Color backdrop, Size size, float angle, Point shift, int edge)
        {
            Bitmap bmp = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            bmp.SetResolution(150, 150);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(backdrop);
                g.TranslateTransform(size.Width / 2 + shift.X, size.Height / 2 + shift.Y);
                g.RotateTransform(angle);
                g.FillRectangle(Brushes.White, -450, -600, 900, 1200);
                if (edge > 0)
                    using (Pen pen = new Pen(Color.FromArgb(40, 40, 40), edge))
                        g.DrawRectangle(pen, -450, -600, 900, 1200);
                for (int y = -540; y < 540; y += 60)
                    g.FillRectangle(Brushes.Black, -380, y, 760, 14);
            }
            return bmp;
        }

        /// <summary>A 24-bit page in one colour.</summary>
        internal static Bitmap Plain(int width, int height, Color color)
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            bmp.SetResolution(100, 100);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(color);
            return bmp;
        }
    }
}
