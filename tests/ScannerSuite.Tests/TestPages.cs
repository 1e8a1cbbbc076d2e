using System.Drawing;
using System.Drawing.Imaging;

namespace ScannerSuite.Tests
{
    /// <summary>Generated scanner pages for the tests.</summary>
    internal static class TestPages
    {
        /// <summary>A 100 dpi scan: a sheet with dark edges on the backdrop, with rows of text when asked.</summary>
        internal static Bitmap Scan(Color backdrop, Rectangle sheet, bool text)
        {
            Bitmap bmp = new Bitmap(850, 1100, PixelFormat.Format24bppRgb);
            bmp.SetResolution(100, 100);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(backdrop);
                g.FillRectangle(Brushes.White, sheet);
                using (Pen edge = new Pen(Color.FromArgb(30, 30, 30), 8))
                    g.DrawRectangle(edge, sheet);
                if (text)
                    for (int y = sheet.Top + 60; y < sheet.Bottom - 60; y += 40)
                        g.FillRectangle(Brushes.Black, sheet.Left + 50, y, sheet.Width - 100, 12);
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
