/*
 * Converts scanned images between formats with GDI+ and WPF: JPEG files to BMP, color or gray
 * bitmaps to 8-bit gray or 1-bit black and white, GDI+ bitmaps to and from WPF BitmapSource, BMP
 * files to raw 24-bit pixel bytes, bitmaps to single- and multi-page TIFF, and bitmaps to JPEG at
 * a chosen quality. Most pixel converters lock the source and destination bits, walk rows by
 * stride with unsafe pointers and return a new bitmap the caller owns. Multi-page TIFF output runs
 * through the shared m_tiff and g_iResolution fields and needs a fixed order: MakeFirstTiffPage or
 * a first MakeTiffImage call, then AddTiffPage or further MakeTiffImage calls, then EndTiffImage.
 * JPEG output likewise needs SetJPEGCompressionLevel before SaveToJPEG, since the encoder and
 * quality live in fields.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using System.Windows.Resources;
using System.IO;
using System.Security;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;

using System.Windows.Interop; 
namespace ScannerImage
{
    /// <summary>
    /// Holds the state shared by the TIFF writer (the open multi-page bitmap and its resolution)
    /// and the JPEG writer (encoder and quality); m_tiff holds a single document, so pages of two
    /// TIFF files can't be interleaved on one instance.
    /// </summary>
    class ConvertImage
    {
        #region variable
        /// <summary>
        /// Read and cleared only by MakeTiffImage: true means the next call starts a new file,
        /// false means it appends to m_tiff.
        /// </summary>
        private bool m_bIsFirstTiffPage = true;
        //for JPEG compression
        private EncoderParameters g_myEncoderParameters;
        /// <summary>
        /// Set by SetJPEGCompressionLevel together with g_myEncoderParameters; both stay null until
        /// then, and SaveToJPEG passes them straight to Bitmap.Save.
        /// </summary>
        private ImageCodecInfo g_jgpEncoder;
        /// <summary>
        /// The bitmap the multi-page TIFF is saved through; the target file stays open from the
        /// first Save with MultiFrame until EndTiffImage flushes and disposes it.
        /// </summary>
        private System.Drawing.Bitmap m_tiff;
        /// <summary>
        /// Dots per inch stamped on m_tiff before each save; MakeFirstTiffPage overwrites it with
        /// the first page's horizontal resolution, truncated, so 299.9 becomes 299.
        /// </summary>
        internal  int g_iResolution=0;
        /// <summary>
        /// Pixel format chosen from the scan color mode by the constructors; internal, so other
        /// code in the assembly can read it.
        /// </summary>
        internal System.Drawing.Imaging.PixelFormat g_imgFormat;
        #endregion 
        
        #region method

        public ConvertImage()

        {
            // Without a scan mode the defaults are 300 dpi and 24-bit color.
            g_iResolution = 300;//default
            g_imgFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
        }
        public ConvertImage(int resolution,int scanColorMode)
        {
            g_iResolution = resolution;           
            g_imgFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
            // The int is compared against the cast enum values; BnW gives 1bpp indexed, CGrey
            // gives 8bpp indexed, and any other mode keeps the 24-bit default set just above.
            if (scanColorMode == (int)DeviceConfigInformation.ScanColorMode.BnW)
            {
                g_imgFormat = System.Drawing.Imaging.PixelFormat.Format1bppIndexed;
            }
            else if (scanColorMode == (int)DeviceConfigInformation.ScanColorMode.CGrey)
            {
                g_imgFormat = System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
            }
        }

        /// <summary>
        /// Returns true after writing a .bmp beside the source with the same base name.
        /// strBMPImagePath is assigned before the file is read, so once the name is derived it
        /// holds that name even when false is returned.
        /// </summary>
        public bool  JPGConvertToBMP(string strJPGImagePath, ref string strBMPImagePath)
        {
            try
            {
                Debug.WriteLine("JPG convert to BMP begin...");
                // Example: C:\scan\page1.jpg becomes C:\scan\page1.bmp; a source that already ends
                // in .bmp is read and then saved to its own path.
                strBMPImagePath = Path.ChangeExtension(strJPGImagePath, ".bmp");
                // Reading the whole file into memory first means the Bitmap depends on this
                // stream, not on the file, so GDI+ does not keep the source file open.
                MemoryStream memoryStream = new MemoryStream(File.ReadAllBytes(strJPGImagePath));
                Bitmap bitmap = new Bitmap(memoryStream);
                bitmap.Save(strBMPImagePath, System.Drawing.Imaging.ImageFormat.Bmp);
                // The bitmap is disposed before its stream because a Bitmap built from a stream
                // needs that stream for its whole lifetime.
                bitmap.Dispose();
              
                memoryStream.Dispose();
                memoryStream.Close();
                //Declare all the memory  to be collected for huge memory comsumption 
                GC.Collect();
                Debug.WriteLine("JPG convert to BMP ...end ");
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, an unreadable image or a write error, is
                // only logged to the debug output and reported as false.
                Debug.WriteLine("bool JPGConvertToBMP(string strJPGImagePath, ref string strBMPImagePath)"+ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// Like JPGConvertToBMP but reduces the image to 1 bit before saving; nThreshold is
        /// compared with the gray byte or the green byte, and only values strictly above it become
        /// white. Example: with 128, a value of 129 turns white and 128 stays black.
        /// </summary>
        public bool JPGGrayConvertToBnWBMP(string strJPGImagePath, ref string strBMPImagePath,int nThreshold)
        {
            try
            {
                strBMPImagePath = Path.ChangeExtension(strJPGImagePath, ".bmp");
                MemoryStream memoryStream = new MemoryStream(File.ReadAllBytes(strJPGImagePath));
                Bitmap bitmap = new Bitmap(memoryStream);
                Bitmap grayTOBnWBMP;
                // An 8-bit indexed source is thresholded on its stored bytes; every other format
                // is locked as 24-bit and thresholded on green.
                if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                {
                    grayTOBnWBMP = GrayConvertTo1Bit(bitmap,nThreshold);
                }
                else
                {
                    grayTOBnWBMP = ColorConvertTo1BitByGreen(bitmap,nThreshold);
                }
                grayTOBnWBMP.Save(strBMPImagePath, System.Drawing.Imaging.ImageFormat.Bmp);
                bitmap.Dispose();
                grayTOBnWBMP.Dispose();
                memoryStream.Dispose();
                memoryStream.Close();
                return true;
            }
            catch
            {
                // Failures are swallowed without logging; strBMPImagePath may already hold the
                // derived name.
                return false;
            }
        }
        /// <summary>
        /// Returns a new bitmap of equal size and resolution, 32-bit ARGB by the Bitmap(width,
        /// height) default, whose R, G and B each equal 0.3R + 0.59G + 0.11B of the source; the
        /// steps and weights match MakeGrayscale3.
        /// </summary>
        public Bitmap MakeBnWscale4(System.Drawing.Bitmap original)
        {

            //create a blank bitmap the same size as original
            Bitmap bmOrgGray = new Bitmap(original.Width, original.Height);
            //convert original 
            bmOrgGray.SetResolution(original.HorizontalResolution, original.VerticalResolution);

            //get a graphics object from the new image
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmOrgGray))
            {

                //create the grayscale ColorMatrix
                System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix(
                   new float[][]
                   {
                         new float[] {.3f, .3f, .3f, 0, 0},
                         new float[] {.59f, .59f, .59f, 0, 0},
                         new float[] {.11f, .11f, .11f, 0, 0},
                         new float[] {0, 0, 0, 1, 0},
                         new float[] {0, 0, 0, 0, 1}
                   });

                //create some image attributes
                System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();

                //set the color matrix attribute
                attributes.SetColorMatrix(colorMatrix);

                //draw the original image on the new image
                //using the grayscale color matrix
                g.DrawImage(original, new System.Drawing.Rectangle(0, 0, original.Width, original.Height),
                   0, 0, original.Width, original.Height,GraphicsUnit.Pixel,attributes);

            } 
            // The original is left unchanged; the caller owns and must dispose the returned
            // bitmap.
            return bmOrgGray;
        }

        /// <summary>
        /// Frees the GDI bitmap handle made by GetHbitmap, which the garbage collector does not
        /// release.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Copies a GDI+ bitmap into a WPF BitmapSource by way of a GDI bitmap handle.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource ConvertBitmapToSource(Bitmap source)
        {
            // GetHbitmap allocates a new GDI object on every call, so each call needs its own
            // DeleteObject.
            IntPtr hBitmap = source.GetHbitmap();
            try
            {
                // The WPF source copies the pixels out of the handle, so deleting it in finally
                // leaves the result intact and frees it even when creation throws. IntPtr.Zero
                // means no palette and Int32Rect.Empty the whole image.
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                           hBitmap,
                           IntPtr.Zero,
                           System.Windows.Int32Rect.Empty,
                           BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
        /// <summary>
        /// Goes the other way: the WPF source is encoded as a BMP file in memory and decoded again
        /// by GDI+.
        /// </summary>
        public static Bitmap BitmapFromSource(System.Windows.Media.Imaging.BitmapSource bitmapsource)
        {
            Bitmap bitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                System.Windows.Media.Imaging.BitmapEncoder enc = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                using (Bitmap streamBitmap = new Bitmap(outStream))
                {
                    // Copying into a fresh Bitmap detaches the result from outStream, which is
                    // disposed when the using block ends; streamBitmap itself stays tied to that
                    // stream.
                    bitmap = new Bitmap(streamBitmap);
                }
            }
            return bitmap;
        }
        /// <summary>
        /// Per-pixel version of the same gray weights using GetPixel and SetPixel, much slower than
        /// the ColorMatrix versions; the result is 32-bit ARGB and, unlike MakeGrayscale3, keeps
        /// the default resolution rather than the source's.
        /// </summary>
        public System.Drawing.Bitmap MakeGrayscale(System.Drawing.Bitmap original)
        {
            //create a blank bitmap the same size as original
            System.Drawing.Bitmap newBitmap = new System.Drawing.Bitmap(original.Width, original.Height);
            // Columns run in the outer loop and rows in the inner one; the order does not change
            // the result.
            for (int i = 0; i < original.Width; i++)
            {
                for (int j = 0; j < original.Height; j++)
                {
                    //get the pixel from the original image
                    System.Drawing.Color originalColor = original.GetPixel(i, j);

                    //convert the pixel to its gray equivalent
                    int grayScale = (int)((originalColor.R * 0.3) + (originalColor.G * 0.59) + (originalColor.B * 0.11));

                    // The weights sum to 1.0, so grayScale stays within 0..255; for example (200,
                    // 100, 50) gives 60 + 59 + 5.5 = 124.5, truncated to 124. FromArgb with three
                    // values sets alpha to 255, so source transparency is dropped.
                    System.Drawing.Color newColor = System.Drawing.Color.FromArgb(grayScale, grayScale, grayScale);
                    //set the new image's pixel to the grayscale version
                    newBitmap.SetPixel(i, j, newColor);
                }
            }
            return newBitmap;
        }
        /// <summary>
        /// GDI+ applies the matrix while drawing: each input channel's row spreads its weight to
        /// all three outputs, so every output channel gets 0.3R + 0.59G + 0.11B, and the fourth row
        /// passes alpha through unchanged.
        /// </summary>
        public System.Drawing.Bitmap MakeGrayscale3(System.Drawing.Bitmap original)
        {

            //create a blank bitmap the same size as original
            Bitmap bmOrgGray = new Bitmap(original.Width, original.Height);
            //convert original 
            bmOrgGray.SetResolution(original.HorizontalResolution, original.VerticalResolution);
            //get a graphics object from the new image
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmOrgGray))
            {

                //create the grayscale ColorMatrix
                System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix(
                   new float[][]
                   {
                         new float[] {.3f, .3f, .3f, 0, 0},
                         new float[] {.59f, .59f, .59f, 0, 0},
                         new float[] {.11f, .11f, .11f, 0, 0},
                         new float[] {0, 0, 0, 1, 0},
                         new float[] {0, 0, 0, 0, 1}
                   });

                //create some image attributes
                System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();

                //set the color matrix attribute
                attributes.SetColorMatrix(colorMatrix);

                //draw the original image on the new image
                //using the grayscale color matrix
                g.DrawImage(original, new System.Drawing.Rectangle(0, 0, original.Width, original.Height),
                   0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);

            }
            return bmOrgGray;
        }
        //Color To Gray@ARGB with Red{}
        public unsafe  Bitmap ColorConvertToGrayByRedWithFilter(Bitmap input,int nFilterThreshold)
        {
            // The filter margin is clamped to 10..40; for example 5 becomes 10 and 60 becomes 40.
            if (nFilterThreshold > 40) nFilterThreshold = 40;
            if (nFilterThreshold < 10) nFilterThreshold = 10;
            // The new 8bpp indexed bitmap starts with a palette that is not a gray ramp, so the
            // loop below replaces it.
            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format8bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            // Palette returns a copy, so the entries only take effect once assigned back to
            // output.Palette; index i then maps to (i, i, i), making each byte written its own
            // brightness.
            ColorPalette palette = output.Palette;
            for (int i = 0; i < 256; i++)
            {
                Color c = Color.FromArgb(255, i, i, i);
                palette.Entries[i] = Color.FromArgb(255, i, i, i);
            }
            output.Palette = palette;

            // Locking as Format24bppRgb makes GDI+ hand over 3 bytes per pixel in blue, green, red
            // order whatever the input's own format is, which is why red sits at offset 2 and blue
            // at 0.
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            try
            {
                byte* pSource = (byte*)srcData.Scan0;
                byte* pDest = (byte*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                // Stride is the padded row length in bytes, a multiple of 4, so rows are reached
                // by y * stride rather than width * 3; a width of 10 uses 30 bytes of a 32-byte
                // row.
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte nGray;
                        // The bytes are promoted to int in the subtractions below, so a smaller
                        // channel gives a negative difference that fails the test instead of
                        // wrapping around.
                        byte nRed = pSource[(x * 3 + 2) + y * offsetSource];
                        byte nGreen = pSource[(x * 3 + 1) + y * offsetSource];
                        byte nBlue = pSource[(x * 3 + 0) + y * offsetSource];
                        //White filter
                        if (nRed - nBlue > nFilterThreshold && nRed - nGreen > nFilterThreshold)
                        {
                            // Example with margin 20: (R 200, G 100, B 90) leads by 100 and 110
                            // and becomes 255; (R 200, G 190, B 90) fails the green test and keeps
                            // gray 200.
                            nGray = (byte)255;
                        }
                        else
                        {
                            nGray = nRed;
                        }
                        pDest[x + y * offsetDest] = nGray;
                    }
                }
            }
            finally
            {
                // Both locks are released in finally even if the loop throws; unlocking the output
                // commits the written bytes to the bitmap.
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }
        //Color To Gray@ARGB with Green{}
        public unsafe Bitmap ColorConvertToGrayByGreenWithFilter(Bitmap input, int nFilterThreshold)
        {
            if (nFilterThreshold > 40) nFilterThreshold = 40;
            if (nFilterThreshold < 10) nFilterThreshold = 10;
            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format8bppIndexed);           
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);

            ColorPalette palette = output.Palette;
            for (int i = 0; i < 256; i++)
            {
                Color c = Color.FromArgb(255, i, i, i);
                palette.Entries[i] = Color.FromArgb(255, i, i, i);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            try
            {
                byte* pSource = (byte*)srcData.Scan0;
                byte* pDest = (byte*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte nGray;
                        byte nRed = pSource[(x * 3 + 2) + y * offsetSource];
                        byte nGreen = pSource[(x * 3 + 1) + y * offsetSource];
                        byte nBlue = pSource[(x * 3 + 0) + y * offsetSource];
                        //White filter
                        if (nGreen - nRed > nFilterThreshold && nGreen - nBlue > nFilterThreshold)
                        {
                            // Example with margin 30: (R 40, G 120, B 50) leads by 80 and 70 and
                            // becomes 255, while (R 100, G 120, B 50) leads red only by 20 and
                            // keeps gray 120.
                            nGray = (byte)255;
                        }
                        else
                        {
                            nGray = nGreen;
                        }
                        // The destination index has no factor of 3 because the output holds one
                        // byte per pixel.
                        pDest[x + y * offsetDest] = nGray;
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }
        //Color To Gray@ARGB with Blue{}
        public unsafe Bitmap ColorConvertToGrayByBlueWithFilter(Bitmap input, int nFilterThreshold)
        {
            if (nFilterThreshold > 40) nFilterThreshold = 40;
            if (nFilterThreshold < 10) nFilterThreshold = 10;
            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format8bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            ColorPalette palette = output.Palette;
            for (int i = 0; i < 256; i++)
            {
                Color c = Color.FromArgb(255, i, i, i);
                palette.Entries[i] = Color.FromArgb(255, i, i, i);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            try
            {
                byte* pSource = (byte*)srcData.Scan0;
                byte* pDest = (byte*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte nGray;
                        byte nRed = pSource[(x * 3 + 2) + y * offsetSource];
                        byte nGreen = pSource[(x * 3 + 1) + y * offsetSource];
                        byte nBlue = pSource[(x * 3 + 0) + y * offsetSource];
                        //White filter
                        if (nBlue - nRed > nFilterThreshold && nBlue - nGreen > nFilterThreshold)
                        {
                            // Example with margin 10, the minimum: (R 60, G 70, B 75) leads red by
                            // 15 but green only by 5, so it keeps gray 75.
                            nGray = (byte)255;
                        }
                        else
                        {
                            nGray = nBlue;
                        }
                        pDest[x + y * offsetDest] = nGray;
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }

        //Color To Gray@ARGB
        //1.Color To Gray@ARGB with Red{}
        public unsafe Bitmap ColorConvertToGrayByRed(Bitmap input)
        {

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format8bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);

            ColorPalette palette = output.Palette;
            for (int i = 0; i < 256; i++)
            {
                Color c = Color.FromArgb(255, i, i, i);
                palette.Entries[i] = Color.FromArgb(255, i, i, i);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            try
            {
                // Same layout as the filtered versions: 3 bytes per source pixel, one per output
                // pixel, each buffer indexed through its own stride.
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Offset 2 is red in GDI+'s blue, green, red byte order.
                        pDest[x + y * offsetDest] = pSource[(x * 3 + 2) + y * offsetSource];
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }

        //2.Color To Gray@ARGB with Green{}
        public unsafe Bitmap ColorConvertToGrayByGreen(Bitmap input)
        {

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format8bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);

            ColorPalette palette = output.Palette;
            for (int i = 0; i < 256; i++)
            {
                Color c = Color.FromArgb(255, i, i, i);
                palette.Entries[i] = Color.FromArgb(255, i, i, i);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            try
            {
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Offset 1 is green.
                        pDest[x + y * offsetDest] = pSource[(x * 3 + 1) + y * offsetSource];
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }

        //3.Color To Gray@ARGB with Blue{}
        public unsafe Bitmap ColorConvertToGrayByBlue(Bitmap input)
        {

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format8bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);

            ColorPalette palette = output.Palette;
            for (int i = 0; i < 256; i++)
            {
                Color c = Color.FromArgb(255, i, i, i);
                palette.Entries[i] = Color.FromArgb(255, i, i, i);
            }
            output.Palette = palette;

            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            try
            {
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // x * 3 with no offset reads blue, the first byte of each group.
                        pDest[x + y * offsetDest] = pSource[(x * 3) + y * offsetSource];
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }

        //Gray To Black@1bpp
        public unsafe Bitmap GrayConvertTo1Bit(Bitmap input, int nThreshold)
        {
            // Masks indexed by x % 8: 1bpp rows put the leftmost pixel in the most significant
            // bit, so pixel x lives in byte x / 8 under mask arrayBit[x % 8]; x = 10 uses byte 1
            // with mask 32.
            byte[] arrayBit = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);


            // Two-entry palette: index 0 is black (0, 0, 0) and index 1 is white (255, 255, 255),
            // so a set bit means white; as with the gray palette, it only applies once assigned
            // back.
            ColorPalette palette = output.Palette;
            for (int i = 0; i < 2; i++)
            {
                Color c = Color.FromArgb(255, i * 255, i * 255, i * 255);
                palette.Entries[i] = Color.FromArgb(255, i * 255, i * 255, i * 255);
            }
            output.Palette = palette;
            // Locked as 8bppIndexed, one byte per source pixel, hence pSource[x] with no channel
            // offset.
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);

            try
            {
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                // A 1bpp stride is the row's bits rounded up to a multiple of 4 bytes; a width of
                // 10 needs 2 bytes but each row takes 4.
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Bits are only ever ORed in, never cleared, so the black pixels depend on
                        // the new bitmap's bits starting clear.
                        if (pSource[(x) + y * offsetSource] > nThreshold)
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (byte)0;
                        }
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }

        //Color To Black@1bpp with Red
        public unsafe Bitmap ColorConvertTo1BitByRed(Bitmap input, int nThreshold)
        {
            byte[] arrayBit = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);


            ColorPalette palette = output.Palette;
            for (int i = 0; i < 2; i++)
            {
                Color c = Color.FromArgb(255, i * 255, i * 255, i * 255);
                palette.Entries[i] = Color.FromArgb(255, i * 255, i * 255, i * 255);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);


            try
            {
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Offset 2 is red; the other two channels are ignored.
                        if (pSource[(x * 3 + 2) + y * offsetSource] > nThreshold)
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (byte)0;
                        }
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }

        //Color To Black@1bpp with Green
        public unsafe Bitmap ColorConvertTo1BitByGreen(Bitmap input, int nThreshold)
        {
            byte[] arrayBit = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

            ColorPalette palette = output.Palette;
            for (int i = 0; i < 2; i++)
            {
                Color c = Color.FromArgb(255, i * 255, i * 255, i * 255);
                palette.Entries[i] = Color.FromArgb(255, i * 255, i * 255, i * 255);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            try
            {
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (pSource[(x * 3 + 1) + y * offsetSource] > nThreshold)
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (byte)0;
                        }
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }

        //Color To Black@1bpp with Blue
        public unsafe Bitmap ColorConvertTo1BitByBlue(Bitmap input, int nThreshold)
        {
            byte[] arrayBit = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);


            ColorPalette palette = output.Palette;
            for (int i = 0; i < 2; i++)
            {
                Color c = Color.FromArgb(255, i * 255, i * 255, i * 255);
                palette.Entries[i] = Color.FromArgb(255, i * 255, i * 255, i * 255);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            try
            {
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (pSource[(x * 3 + 0) + y * offsetSource] > nThreshold)
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (byte)0;
                        }
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }
        //Color To Black@1bpp With Red Filter
        public unsafe Bitmap ColorConvertTo1BitByRedWithFilter(Bitmap input,int nFilterThreshold, int nThreshold)
        {
            if (nFilterThreshold > 40) nFilterThreshold = 40;
            if (nFilterThreshold < 10) nFilterThreshold = 10;
            byte[] arrayBit = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };
            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            
            ColorPalette palette = output.Palette;
            for (int i = 0; i < 2; i++)
            {
                Color c = Color.FromArgb(255, i * 255, i * 255, i * 255);
                palette.Entries[i] = Color.FromArgb(255, i * 255, i * 255, i * 255);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);


            try
            {
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Example with margin 20 and threshold 128: (R 100, G 40, B 40) passes the
                        // filter and turns white although 100 is below 128; (R 150, G 140, B 60)
                        // fails the filter but 150 > 128 makes it white; (R 100, G 90, B 60) stays
                        // black.
                        if ((pSource[(x * 3 + 2) + y * offsetSource] - pSource[(x * 3 + 0) + y * offsetSource] > nFilterThreshold) && ((pSource[(x * 3 + 2) + y * offsetSource] - pSource[(x * 3 + 1) + y * offsetSource] > nFilterThreshold)))
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else if (pSource[(x * 3 + 2) + y * offsetSource] > nThreshold)
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (byte)0;
                        }
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }

        //Color To Black@1bpp With Green Filter
        public unsafe Bitmap ColorConvertTo1BitByGreenWithFilter(Bitmap input, int nFilterThreshold, int nThreshold)
        {
            if (nFilterThreshold > 40) nFilterThreshold = 40;
            if (nFilterThreshold < 10) nFilterThreshold = 10;
            byte[] arrayBit = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

            ColorPalette palette = output.Palette;
            for (int i = 0; i < 2; i++)
            {
                Color c = Color.FromArgb(255, i * 255, i * 255, i * 255);
                palette.Entries[i] = Color.FromArgb(255, i * 255, i * 255, i * 255);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            try
            {
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Green at offset 1 is compared against blue at 0 and red at 2.
                        if ((pSource[(x * 3 + 1) + y * offsetSource] - pSource[(x * 3 + 0) + y * offsetSource] > nFilterThreshold) && ((pSource[(x * 3 + 1) + y * offsetSource] - pSource[(x * 3 + 2) + y * offsetSource] > nFilterThreshold)))
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else if (pSource[(x * 3 + 1) + y * offsetSource] > nThreshold)
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (byte)0;
                        }
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }
        //Color To Black@1bpp With Blue Filter
        public unsafe Bitmap ColorConvertTo1BitByBlueWithFilter(Bitmap input, int nFilterThreshold, int nThreshold)
        {
            if (nFilterThreshold > 40) nFilterThreshold = 40;
            if (nFilterThreshold < 10) nFilterThreshold = 10;
            byte[] arrayBit = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);
            //convert original 
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData dstData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

            ColorPalette palette = output.Palette;
            for (int i = 0; i < 2; i++)
            {
                Color c = Color.FromArgb(255, i * 255, i * 255, i * 255);
                palette.Entries[i] = Color.FromArgb(255, i * 255, i * 255, i * 255);
            }
            output.Palette = palette;
            BitmapData srcData = input.LockBits(
                new Rectangle(0, 0, input.Width, input.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            try
            {
                byte* pSource = (byte*)(void*)srcData.Scan0;
                byte* pDest = (byte*)(void*)dstData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int offsetSource = srcData.Stride;
                int offsetDest = dstData.Stride;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Example with margin 40, the maximum, and threshold 100: (R 20, G 30, B
                        // 80) leads by 60 and 50 and turns white; (R 20, G 50, B 80) leads green
                        // only by 30 and, with 80 not above 100, stays black.
                        if ((pSource[(x * 3 + 0) + y * offsetSource] - pSource[(x * 3 + 1) + y * offsetSource] > nFilterThreshold) && ((pSource[(x * 3 + 0) + y * offsetSource] - pSource[(x * 3 + 2) + y * offsetSource] > nFilterThreshold)))
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else if (pSource[(x * 3 + 0) + y * offsetSource] > nThreshold)
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (arrayBit[x % 8]);
                        }
                        else
                        {
                            pDest[(x / 8 + y * offsetDest)] |= (byte)0;
                        }
                    }
                }
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }
            return output;
        }
        /// <summary>
        /// BMP To DIB
        /// </summary>
        public void BMPConvertToDIB(string strBMPImagePath, ref byte[] hDIB)
        {
            using (Bitmap bm = new System.Drawing.Bitmap(strBMPImagePath))
            {
                hDIB = ConvertBitmap(bm);
            }
           
        }
        /// <summary>
        /// Copies the locked 24-bit pixel data including row padding, so the length is Stride *
        /// Height; a 10 x 5 image gives a 32-byte stride and 160 bytes. LockBits converts any other
        /// source format to 24-bit.
        /// </summary>
        private byte[] ConvertBitmap(Bitmap bitmap)
        {
            System.Drawing.Imaging.BitmapData bmpdata = null;
            byte[] bit = null;
            try
            {
                bmpdata = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width,
                                  bitmap.Height), ImageLockMode.ReadOnly,
                                  PixelFormat.Format24bppRgb);
                int numbytes = bmpdata.Height * bmpdata.Stride;
                bit = new byte[numbytes];
                Marshal.Copy(bmpdata.Scan0, bit, 0, numbytes);
            }
            finally
            {
                // bmpdata stays null when LockBits throws, so only a successful lock is released;
                // the exception still reaches the caller.
                if (bmpdata != null)
                {
                    bitmap.UnlockBits(bmpdata);
                }
            }
            return bit;
        }
        /// <summary>
        /// Make the first page of tiff file
        /// </summary>
        public void MakeFirstTiffPage(System.Drawing.Bitmap bitmap, string targetfileName)
        {
           
            try
            {
                // Working on a copy lets the caller dispose its own bitmap once this returns.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bitmap);
                
                m_tiff = bmp;
                // The first page's horizontal resolution, truncated to int, is reused for every
                // later page.
                g_iResolution = (int)bitmap.HorizontalResolution;
                switch (bitmap.PixelFormat)
                {
                    case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        break;
                    case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
                        break;
                }

                // If no TIFF encoder is installed this is null, Save throws, and the catch below
                // logs it.
                System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo = GetCodecInfo("image/tiff");
                System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(2);
                System.Drawing.Imaging.EncoderParameter myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)System.Drawing.Imaging.EncoderValue.CompressionLZW);
                myEncoderParameters.Param[0] = myEncoderParameter;
                myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)System.Drawing.Imaging.EncoderValue.MultiFrame);
                myEncoderParameters.Param[1] = myEncoderParameter;
                // Both axes get the same value, so a source whose vertical resolution differs is
                // saved with the horizontal one on both.
                m_tiff.SetResolution(g_iResolution, g_iResolution);
                m_tiff.Save(targetfileName, myImageCodecInfo, myEncoderParameters);
                myEncoderParameter.Dispose();
                myEncoderParameters.Dispose();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }

        }

        /// <summary>
        /// Appends bitmap as the next page of the open TIFF and returns true on success; it is the
        /// caller's own object and is not copied or disposed here.
        /// </summary>
        public bool AddTiffPage(Bitmap bitmap, string targetfileName)
        {
            try
            {
                System.Drawing.Bitmap newBitmap = bitmap;
                switch (bitmap.PixelFormat)
                {
                    case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        break;
                    case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
                        break;
                }
                EncoderParameters myEncoderParameters = new EncoderParameters(2);           
                // FrameDimensionPage appends the bitmap as a new page of the file opened by
                // MakeFirstTiffPage or MakeTiffImage. Calling this before one of those leaves
                // m_tiff null; that and any other failure is logged and returns false.
                EncoderParameter myEncoderParameter = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                EncoderParameter myEncoderParameter2 = new EncoderParameter(Encoder.Compression, (long)System.Drawing.Imaging.EncoderValue.CompressionLZW);
                    myEncoderParameters.Param[0] = myEncoderParameter2;
                    myEncoderParameters.Param[1] = myEncoderParameter;
                    m_tiff.SetResolution(g_iResolution, g_iResolution);
                    m_tiff.SaveAdd(newBitmap, myEncoderParameters);
                    myEncoderParameter.Dispose();
                myEncoderParameters.Dispose();
                return true;
            }
            catch (OutOfMemoryException ex)
            { System.Diagnostics.Debug.WriteLine(ex.ToString()); return false; }
            catch (Exception ex)
            { 
                System.Diagnostics.Debug.WriteLine(ex.ToString()); 
                return false;
            }
        }
        /// <summary>
        /// The Flush save closes the multi-page file that MakeFirstTiffPage or MakeTiffImage
        /// opened, then m_tiff is disposed; this must be the last TIFF call. Nothing here catches,
        /// so calling it before any first page throws on the null m_tiff.
        /// </summary>
        public void EndTiffImage()
        {
            EncoderParameter SaveEncodeParam = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
            EncoderParameters EncoderParams = new EncoderParameters(1);
            EncoderParams.Param[0] = SaveEncodeParam;
            m_tiff.SaveAdd(EncoderParams);
            m_tiff.Dispose();
            SaveEncodeParam.Dispose();
            EncoderParams.Dispose();
 
        }

        /// <summary>
        /// Linear search of the installed encoders by exact, case-sensitive MIME type such as
        /// "image/tiff" or "image/jpeg"; returns null when none matches.
        /// </summary>
        private static ImageCodecInfo GetCodecInfo(string mimeType)
        {
            int i;
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (i = 0; i < encoders.Length; i++)
            {
                if (encoders[i].MimeType == mimeType)
                {
                    return encoders[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Writes a single-page, uncompressed 1-bit TIFF through WPF: the GDI+ bitmap is encoded as
        /// PNG in memory, decoded by WPF, converted to BlackWhite and saved. FileMode.Create
        /// creates or truncates targetfileName before conversion, so a failure can leave an empty
        /// or partial file; errors are only logged.
        /// </summary>
        public void MakeOneTiff1bppFile(Bitmap bitmap, string targetfileName)
        {
            try
            {
                using (FileStream outStream = new FileStream(targetfileName, FileMode.Create))
                using (MemoryStream pngStream = new MemoryStream())
                {
                    System.Windows.Media.Imaging.TiffBitmapEncoder enc = new System.Windows.Media.Imaging.TiffBitmapEncoder();
                    enc.Compression = System.Windows.Media.Imaging.TiffCompressOption.None;
                    // PNG is lossless, so this round trip does not change any pixel values before
                    // the 1-bit conversion.
                    bitmap.Save(pngStream, System.Drawing.Imaging.ImageFormat.Png);
                    // Rewinds the stream so BitmapImage reads from the start; otherwise it would
                    // start at the end and find no data.
                    pngStream.Position = 0;

                    System.Windows.Media.Imaging.BitmapImage convertSource = new System.Windows.Media.Imaging.BitmapImage();
                    convertSource.BeginInit();
                    convertSource.StreamSource = pngStream;
                    // OnLoad decodes everything during EndInit, so the image no longer needs
                    // pngStream once the using block disposes it.
                    convertSource.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    convertSource.EndInit();                   
                    // WPF maps each pixel to one of the two BlackAndWhite palette colors; the last
                    // argument is the alpha threshold.
                    System.Windows.Media.Imaging.FormatConvertedBitmap convertSource2 = new System.Windows.Media.Imaging.FormatConvertedBitmap(convertSource, System.Windows.Media.PixelFormats.BlackWhite, System.Windows.Media.Imaging.BitmapPalettes.BlackAndWhite, 1);
                    enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(convertSource2));
                    enc.Save(outStream);
                }
            }
            catch (Exception ex)
            { System.Diagnostics.Debug.WriteLine(ex.ToString()); }
        }
        /// <summary>
        /// File-based counterpart of MakeFirstTiffPage and AddTiffPage: the first call opens
        /// targetfileName as an LZW multi-page TIFF through the loaded source bitmap, later calls
        /// append srcfileName as a new page, and EndTiffImage closes the file. targetfileName is
        /// only used on the first call, and no resolution is set here.
        /// </summary>
        public void MakeTiffImage(string srcfileName, string targetfileName)
        {

            try
            {
                // Bitmap.FromFile keeps srcfileName open for as long as the image lives; on the
                // first call that lasts until EndTiffImage disposes m_tiff.
                System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(srcfileName);
                using MemoryStream stream = new MemoryStream();
                bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Tiff);
                if (m_bIsFirstTiffPage)
                {
                    // The loaded bitmap itself becomes m_tiff, not a copy.
                    m_tiff = bmp;
                    ImageCodecInfo myImageCodecInfo = GetCodecInfo("image/tiff");
                    EncoderParameters myEncoderParameters = new EncoderParameters(2);
                    EncoderParameter myEncoderParameter = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);
                    myEncoderParameters.Param[0] = myEncoderParameter;
                    myEncoderParameter = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                    myEncoderParameters.Param[1] = myEncoderParameter;
                    m_tiff.Save(targetfileName, myImageCodecInfo, myEncoderParameters);
                    // Cleared only after Save succeeds, so after a failed first call the next call
                    // tries the first page again.
                    m_bIsFirstTiffPage = false;
                }
                else
                {
                    // Each appended page is loaded from its own file. SaveAdd writes it at once,
                    // so it is released right afterwards, failed or not.
                    bmp.Dispose();
                    using System.Drawing.Image img = System.Drawing.Image.FromFile(srcfileName);
                    EncoderParameters myEncoderParameters = new EncoderParameters(2);
                    EncoderParameter myEncoderParameter = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                    EncoderParameter myEncoderParameter2 = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);
                    myEncoderParameters.Param[0] = myEncoderParameter2;
                    myEncoderParameters.Param[1] = myEncoderParameter;
                    m_tiff.SaveAdd(img, myEncoderParameters);
                }
            }
            catch (Exception ex)
            { System.Diagnostics.Debug.WriteLine(ex.ToString()); }

        }


        /// <summary>
        /// Matches the encoder's FormatDescription, such as "JPEG" or "TIFF", instead of its MIME
        /// type; the comparison is exact and case-sensitive, with null when nothing matches.
        /// </summary>
        private ImageCodecInfo getCodecForstring(string type)
        {

            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < info.Length; ++i)
            {
                string s = type.ToString();
                if (info[i].FormatDescription.Equals(s))
                    return info[i];
            }

            return null;

        }

        /// <summary>
        /// Counts frames along the image's first frame dimension, which for a multi-page TIFF is
        /// its page count; a single-frame image gives 1.
        /// </summary>
        private int getPageNumber(Image img)
        {
            Guid objGuid = img.FrameDimensionsList[0];//Takes the GUID 
            FrameDimension objDimension = new FrameDimension(objGuid);//Creates the frame dimension 
            int intPages = img.GetFrameCount(objDimension);
            return intPages;
        }
        /// <summary>
        /// Converts any bitmap to 1 bit by summing blue, green and red and comparing the sum with
        /// 500, working on byte arrays copied out of and into the locked buffers. The original is
        /// unchanged, and the result does not take over its resolution.
        /// </summary>
        public Bitmap ConvertToBitonal(Bitmap original)
        {
            Bitmap highcolor = null;
            // Any other format is first redrawn into a 32-bit ARGB copy so the loop can assume 4
            // bytes per pixel; input that is already 32bppArgb is used as it is.
            if (original.PixelFormat != PixelFormat.Format32bppArgb)
            {
                highcolor = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
                // Matching the resolution makes DrawImageUnscaled, which sizes the image by its
                // resolution, draw pixels one to one.
                highcolor.SetResolution(original.HorizontalResolution, original.VerticalResolution);
                using (Graphics g = Graphics.FromImage(highcolor))
                {
                    // Draw the original bitmap onto the graphics of the new bitmap
                    g.DrawImageUnscaled(original, 0, 0);
                }
            }
            else
                highcolor = original;
            BitmapData srcData = highcolor.LockBits(new Rectangle(0, 0, highcolor.Width, highcolor.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // stride holds the whole buffer size, row stride times height, not one row; it is
            // reused the same way for the destination below.
            int stride = srcData.Stride * srcData.Height;
            byte[] data = new byte[stride];
            System.Runtime.InteropServices.Marshal.Copy(srcData.Scan0, data, 0, stride);
            // Unlocked as soon as the bytes are copied, since the loop only reads the managed
            // copy.
            highcolor.UnlockBits(srcData);
            Bitmap bitonal = new Bitmap(highcolor.Width, highcolor.Height, PixelFormat.Format1bppIndexed);
            BitmapData dstData = bitonal.LockBits(new Rectangle(0, 0, bitonal.Width, bitonal.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            stride = dstData.Stride * dstData.Height;
            byte[] newdata = new byte[stride];
            int nsrc = 0;
            int ndst = 0;
            int value = 0;
            byte mask = 0;
            byte revmask = 128;
            // 500 out of a maximum 765: (200, 200, 150) sums to 550 and becomes white, (150, 150,
            // 150) sums to 450 and stays black. A set bit shows palette entry 1, which is white in
            // the default 1bpp palette.
            int threshold = 500;
            for (int y = 0; y < highcolor.Height; ++y)
            {
                // Each row restarts from its own stride offset, so padding bytes at row ends are
                // skipped in both buffers.
                nsrc = y * srcData.Stride;
                ndst = y * dstData.Stride;
                // mask gathers up to 8 pixels, and revmask is the bit of the current one, starting
                // at 128 for the leftmost.
                mask = 0;
                revmask = 128;
                for (int x = 0; x < highcolor.Width; ++x)
                {
                    // The source was locked as Format32bppArgb, so each pixel takes 4 bytes and
                    // nsrc moves by 4 per pixel. This sums bytes 0, 1 and 2 (blue, green, red) of
                    // that group, which gives a value from 0 to 765.
                    value = data[nsrc] + data[nsrc + 1] + data[nsrc + 2];
                    if (value > threshold)
                        mask += (byte)revmask;
                    // After the eighth pixel, where revmask is 1, the byte is stored and packing
                    // restarts with the next byte.
                    if (revmask == 1)
                    {
                        newdata[ndst] = mask;
                        ++ndst;
                        mask = 0;
                        revmask = 128;
                    }
                    else
                        revmask >>= 1;
                    nsrc += 4;
                }
                // A row whose width is not a multiple of 8 ends in a partly filled byte; with
                // width 10, revmask is 32 after x = 9, so the mask holding pixels 8 and 9 is
                // stored here.
                if (revmask != 128)
                    newdata[ndst] = mask;
            }
            // Writes the whole packed buffer, row padding included, in a single copy.
            System.Runtime.InteropServices.Marshal.Copy(newdata, 0, dstData.Scan0, stride);
            bitonal.UnlockBits(dstData);
            // Only the temporary 32-bit copy is disposed; an original used as it is stays with the
            // caller.
            if (highcolor != original)
                highcolor.Dispose();
            return bitonal;
        }
        /// <summary>
        /// Looks up the JPEG encoder and builds one quality parameter for SaveToJPEG: level 1 gives
        /// quality 45, level 2 gives 65, and 3 or any other value gives 95. Each call replaces the
        /// previous encoder settings.
        /// </summary>
        public void SetJPEGCompressionLevel(int nLevel)
        {
            g_jgpEncoder = GetCodecInfo("image/jpeg");
            // Create an Encoder object based on the GUID
            //for the Quality parameter category.
            System.Drawing.Imaging.Encoder myEncoder =
                System.Drawing.Imaging.Encoder.Quality;
            g_myEncoderParameters = new EncoderParameters(1);

           switch(nLevel)
            {
              case 1:
                   EncoderParameter myEncoderParameter =
                   new EncoderParameter(myEncoder, 45L);
                   g_myEncoderParameters.Param[0] = myEncoderParameter; 
                   break;
              case 2:
                   myEncoderParameter = 
                  new EncoderParameter(myEncoder, 65L);
                   g_myEncoderParameters.Param[0] = myEncoderParameter;
                  break;
              case 3:
                  myEncoderParameter = 
                  new EncoderParameter(myEncoder, 95L);
                  g_myEncoderParameters.Param[0] = myEncoderParameter;
                  break;
              default:
                  myEncoderParameter = 
                  new EncoderParameter(myEncoder, 95L);
                  g_myEncoderParameters.Param[0] = myEncoderParameter;
                  break;
          }
                      
        }
        /// <summary>
        /// Saves with the encoder and quality from SetJPEGCompressionLevel, which must run first
        /// because both fields are null until then; exceptions are not caught here.
        /// </summary>
        public void SaveToJPEG(Bitmap bmp,string strFileName)
        {
            //focus here is saving it as a JPEG with a quality level using 
           //the EncoderParameter object array
            bmp.Save(strFileName, g_jgpEncoder, g_myEncoderParameters);
        }
        #endregion
    }
}
