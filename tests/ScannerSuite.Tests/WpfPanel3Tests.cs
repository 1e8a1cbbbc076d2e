/*
 * Checks CSpiScan's colour-to-1-bit conversion and that every resource key the WpfPanel3 sources
 * look up has text in the resources. The second test reads source files from disk, so it only
 * works inside the solution tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Imaging;
using WpfPanel3;
using Xunit;

namespace ScannerSuite.Tests
{
    public class WpfPanel3Tests
    {
        [Fact]
        public void OneBitConversionWhitensGreenAboveTheThreshold()
        {
            using (Bitmap page = new Bitmap(2, 1, PixelFormat.Format24bppRgb))
            {
                page.SetResolution(300, 300);
                page.SetPixel(0, 0, Color.FromArgb(0, 129, 0));
                // Green exactly 128 is not above the threshold and turns black despite full red
                // and blue, so only green decides.
                page.SetPixel(1, 0, Color.FromArgb(255, 128, 255));
                using (Bitmap bw = CSpiScan.ColorConvertTo1Bit(page, 128))
                {
                    Assert.Equal(PixelFormat.Format1bppIndexed, bw.PixelFormat);
                    Assert.Equal(Color.White.ToArgb(), bw.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.Black.ToArgb(), bw.GetPixel(1, 0).ToArgb());
                }
            }
        }

        [Fact]
        public void EveryStringThePanelLooksUpExists()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // If no solution file is found, GetDirectoryName reaches null at the root and
            // Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "ScannerSuite.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            // Only literal keys written as GetString("Name") are collected.
            string[] keys = Directory.GetFiles(Path.Combine(dir, "WpfPanel3", "src", "WpfPanel3"), "*.cs")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "GetString\\(\"(\\w+)\"\\)").Cast<Match>())
                .Select(m => m.Groups[1].Value).Distinct().ToArray();
            ResourceManager rm = new ResourceManager("NewScanUI.Properties.Resources", typeof(CSpiScan).Assembly);

            // This stops an empty match list from letting the next check pass.
            Assert.True(keys.Length >= 70);
            Assert.DoesNotContain(keys, k => string.IsNullOrEmpty(rm.GetString(k)));
        }
    }
}
