/*
 * Enlarges scanned image files and finds crop margins in scanned bitmaps. CreateLargeScaleImage
 * loads a file, stretches it by a whole-number factor derived from the resolution, converts it to
 * a pixel format picked by the color mode and writes the result back under the same path. Each
 * CaculateCropPos* method locks the bitmap as 24-bit pixels and scans rows inward from the top and
 * bottom and columns inward from the left and right. Per-line test lambdas share the captured
 * locals maxX and maxY, and the margins come back through ref parameters together with the same
 * bitmap. Most of these methods also store one point per side in g_cTop, g_cBottom, g_cLeft and
 * g_cRight. Some of those values are written only when a scan stops at an edge, so otherwise they
 * keep what an earlier call left.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;


namespace ScannerImage
{
    partial class ImageProcess
    {
        /// <summary>
        /// Returns 0 on success, -1 when an OutOfMemoryException is caught while loading,
        /// stretching or converting, and -2 for any other failure, including a failed save, delete
        /// or move. When loading or conversion fails, nothing is written and the source file stays
        /// as it was.
        /// </summary>
        public int CreateLargeScaleImage(string strSrcFile, int scanColorMode, int resolution)
        {
            MemoryStream ms = null;
            System.Drawing.Bitmap bmpIn = null;
            System.Drawing.Bitmap bmpOut = null;
            PixelFormat enmPixFmt = PixelFormat.Format24bppRgb;
            ImageFormat largeFormat = ImageFormat.Jpeg;
            int mRet = 0;

            try
            {

                // The file is read whole into memory rather than opened by path, so the Bitmap
                // does not hold the source file open while that path is later deleted and
                // replaced.
                ms = new MemoryStream(File.ReadAllBytes(strSrcFile));
                bmpIn = new Bitmap(ms);

                // Integer division: 2400 gives factor 2, so a 1000 x 800 scan becomes 2000 x 1600,
                // and 3600 gives 3. 1800 gives 1 and keeps the size, while anything below 1200
                // gives 0. A zero-sized Bitmap then throws ArgumentException, so the method
                // returns -2.
                int nScalr = resolution / 1200;
                int width = bmpIn.Width * nScalr;
                int height = bmpIn.Height * nScalr;
                // The stretched copy is always drawn as 24-bit RGB, whatever the input format; the
                // requested output format is applied afterwards by Clone.
                Bitmap bmpStretch = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(bmpStretch))
                {
                    g.DrawImage(bmpIn, new Rectangle(0, 0, width, height), new Rectangle(0, 0, bmpIn.Width, bmpIn.Height), GraphicsUnit.Pixel);
                }
                // Mode 2 becomes 1-bit indexed and is saved as BMP. Mode 1 becomes 8-bit indexed,
                // and any other value stays 24-bit. largeFormat stays JPEG except for mode 2.
                if (scanColorMode == 2)
                {
                    enmPixFmt = PixelFormat.Format1bppIndexed;
                    largeFormat = ImageFormat.Bmp;
                }
                else if (scanColorMode == 1)
                {
                    enmPixFmt = PixelFormat.Format8bppIndexed;
                }
                else
                {
                    enmPixFmt = PixelFormat.Format24bppRgb;
                }
                Debug.WriteLine("ScanMode = {0}, pixelFormat={1}", scanColorMode, enmPixFmt.ToString());

                // Clone with a different PixelFormat converts the pixels. bmpOut is assigned only
                // when this succeeds, and the finally block tests exactly that to decide whether
                // to write a file.
                bmpOut = bmpStretch.Clone(new Rectangle(0, 0, bmpStretch.Width, bmpStretch.Height), enmPixFmt);

                ms.Dispose();
                bmpStretch.Dispose();
            }
            catch (OutOfMemoryException ex)
            {
                // The stretched bitmap's pixel count grows with the square of the factor (factor 3
                // gives nine times the pixels), and running out of memory is reported as -1,
                // separate from every other failure.
                Debug.WriteLine("Large Scale Conversion failed(OutOfMemoryException):{0}", ex.Message);
                mRet = -1;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Large Scale Conversion failed(Exception):{0}", ex.Message);
                mRet = -2;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                }
                if (bmpIn != null)
                {
                    bmpIn.Dispose();
                }
                // Runs after the input stream and bitmap are released, and only when the
                // conversion produced bmpOut. A failure in this block sets the result to -2 even
                // though the conversion itself worked.
                if (bmpOut != null)
                {
                    // The converted image is written to a temporary file first, and the original
                    // is deleted only after that save succeeded.
                    string strTmpFile = strSrcFile + ".tmp";
                    try
                    {
                        // Writes resolution as both the horizontal and vertical DPI of the saved
                        // file; the pixel count was scaled only in whole steps of 1200.
                        bmpOut.SetResolution(resolution, resolution);
                        // Mode 1 is saved through GetPngCodecInfo and GetEncoderParameters; the
                        // other modes use largeFormat. In every case the result takes the source's
                        // name, whatever its extension.
                        if (scanColorMode == 1)
                        {
                            bmpOut.Save(strTmpFile, GetPngCodecInfo(), GetEncoderParameters());
                        }
                        else
                        {
                            bmpOut.Save(strTmpFile, largeFormat);
                        }

                        // File.Move throws when the destination exists, so the source is removed
                        // first. Between the delete and the move, only the .tmp file holds the
                        // image.
                        if (File.Exists(strSrcFile))
                        {
                            System.IO.File.Delete(strSrcFile);
                        }
                        Debug.WriteLine("File Delete 4: " + strSrcFile);
                        File.Move(strTmpFile, strSrcFile);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Large Scale Conversion failed(Exception):{0}", ex.Message);
                        mRet = -2;
                        // The temporary file is deleted only while the source still exists. If the
                        // source was already deleted, the .tmp file is the only copy and is kept.
                        // Errors from this delete are swallowed so the -2 result stands.
                        if (File.Exists(strSrcFile) && File.Exists(strTmpFile))
                        {
                            try { File.Delete(strTmpFile); } catch (Exception) { }
                        }
                    }
                    finally
                    {
                        bmpOut.Dispose();
                    }
                }
            }

            return mRet;
        }


        // Calcurate crop position (※It does not require 4 corners ※Weighted)
        unsafe public System.Drawing.Bitmap CaculateCropPosColorWithWeighted1229(Bitmap bmp, int nthreshold, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            // Finds each margin by looking for a sharp change between the two lines on either side
            // of a candidate line. It then follows a darkening gradient inward and moves the
            // margin to where that gradient ends. maxX, maxY and bRet are shared by all the
            // lambdas, and hoge and fuga also reuse maxX as a row index.
            int width = bmp.Width;
            int height = bmp.Height;

            int maxX = 0, maxY = 0;
            bool bRet = true;
            // The caller's nthreshold is overwritten, so every test below compares against 50.
            nthreshold = 50;

            // Format24bppRgb gives three bytes per pixel in blue, green, red order. Rows are
            // addressed through Stride rather than width * 3 because a row may be padded. Offset x
            // * 3 + y * Stride + k is channel k of pixel (x, y).
            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr Scan0 = bmpData.Scan0;

            // True when pixel (x, y) is brighter in all three channels than the pixel one row
            // below, or than the pixel two rows below. Each comparison is skipped when that row
            // lies outside the image. bar uses this to tell a gradual darkening from a sharp edge.
            Func<int, int, bool> IsTopShadow_noForLoop = (x, y) =>
            {
                if ((y + 1 < height && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride] > ((byte*)(void*)Scan0)[x * 3 + (y + 1) * bmpData.Stride]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 1] > ((byte*)(void*)Scan0)[x * 3 + (y + 1) * bmpData.Stride + 1]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 2] > ((byte*)(void*)Scan0)[x * 3 + (y + 1) * bmpData.Stride + 2])
                    || (y + 2 < height && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride] > ((byte*)(void*)Scan0)[x * 3 + (y + 2) * bmpData.Stride]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 1] > ((byte*)(void*)Scan0)[x * 3 + (y + 2) * bmpData.Stride + 1]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 2] > ((byte*)(void*)Scan0)[x * 3 + (y + 2) * bmpData.Stride + 2]))
                {
                    return true;
                }
                return false;
            };

            // Tests row r for an edge. For every column it sums the two rows above r and subtracts
            // the two rows below, per channel. It returns false if any column exceeds the
            // threshold and true if none does. Because it reads rows r - 2 to r + 2, r must lie in
            // 2 .. height - 3, and the whole row is always scanned.
            var foo = new Func<int, bool>(r =>
                {
                    int nCount = 0;
                    int nDiff1, nDiff2, nDiff3;

                    bRet = true;
                    for (int x = 0; x < width; x++)
                    {
                        // Example: 200 and 200 above with 20 and 20 below give |400 - 40| = 360 >
                        // 50, an edge. A smooth ramp of 100, 105 above and 115, 120 below gives
                        // |205 - 235| = 30, no edge.
                        nDiff1 = ((byte*)(void*)Scan0)[x * 3 + (r - 2) * bmpData.Stride] + ((byte*)(void*)Scan0)[x * 3 + (r - 1) * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + (r + 1) * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + (r + 2) * bmpData.Stride];
                        if (nDiff1 < 0) nDiff1 = -nDiff1;
                        nDiff2 = ((byte*)(void*)Scan0)[x * 3 + (r - 2) * bmpData.Stride + 1] + ((byte*)(void*)Scan0)[x * 3 + (r - 1) * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[x * 3 + (r + 1) * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[x * 3 + (r + 2) * bmpData.Stride + 1];
                        if (nDiff2 < 0) nDiff2 = -nDiff2;
                        nDiff3 = ((byte*)(void*)Scan0)[x * 3 + (r - 2) * bmpData.Stride + 2] + ((byte*)(void*)Scan0)[x * 3 + (r - 1) * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[x * 3 + (r + 1) * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[x * 3 + (r + 2) * bmpData.Stride + 2];
                        if (nDiff3 < 0) nDiff3 = -nDiff3;

                        if ((nDiff1 > nthreshold) || (nDiff2 > nthreshold) || (nDiff3 > nthreshold))
                        {
                            nCount++;
                            // While exactly one edge column has been seen, the block below moves
                            // maxX to every later column, so a lone edge leaves maxX at width - 1.
                            // From the second edge on, maxX moves only to edge columns past the
                            // middle.
                            if (x > width / 2)
                            {
                                maxX = x;
                            }
                        }

                        if (nCount > 0)
                        {
                            if (nCount == 1)
                            {
                                maxX = x;
                            }

                            bRet = false;
                        }
                    }

                    if (!bRet)
                    {
                        return false;
                    }

                    return true;
                }
            );

            // Tests column c, reading columns c - 2 to c + 2 with the same four-sample difference,
            // walking down the rows. An isolated edge row is forgiven, but two consecutive edge
            // rows start the shadow check. Returns true only when that never happens.
            var bar = new Func<int, bool>(c =>
            {
                int nDiff1, nDiff2, nDiff3;
                int nCount = 0;
                bRet = true;

                for (int y = 0; y < height; y++)
                {
                    nDiff1 = ((byte*)(void*)Scan0)[(c - 2) * 3 + y * bmpData.Stride] + ((byte*)(void*)Scan0)[(c - 1) * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[(c + 1) * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[(c + 2) * 3 + y * bmpData.Stride];
                    if (nDiff1 < 0) nDiff1 = -nDiff1;
                    nDiff2 = ((byte*)(void*)Scan0)[(c - 2) * 3 + y * bmpData.Stride + 1] + ((byte*)(void*)Scan0)[(c - 1) * 3 + y * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[(c + 1) * 3 + y * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[(c + 2) * 3 + y * bmpData.Stride + 1];
                    if (nDiff2 < 0) nDiff2 = -nDiff2;
                    nDiff3 = ((byte*)(void*)Scan0)[(c - 2) * 3 + y * bmpData.Stride + 2] + ((byte*)(void*)Scan0)[(c - 1) * 3 + y * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[(c + 1) * 3 + y * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[(c + 2) * 3 + y * bmpData.Stride + 2];
                    if (nDiff3 < 0) nDiff3 = -nDiff3;

                    if ((nDiff1 > nthreshold) || (nDiff2 > nthreshold) || (nDiff3 > nthreshold))
                    {
                        nCount++;
                    }
                    else
                    {
                        // Resets only a run of exactly one edge row. Once nCount reaches 2 it is
                        // never reset, so later non-edge rows still enter the block below.
                        if (nCount == 1)
                        {
                            nCount = 0;
                        }
                    }

                    if (nCount > 1)
                    {
                        if (nCount < 2)
                        {
                            maxY = y;
                        }
                        bRet = false;

                        // From the second consecutive edge row on, every row is checked. The first
                        // row whose pixel in column c is not brighter than one of the next two
                        // rows ends the scan and is stored in maxY. If more than ten edge rows are
                        // counted first, the scan ends without touching maxY, which keeps its
                        // earlier value.
                        if (!IsTopShadow_noForLoop(c, y))
                        {
                            maxY = y;
                            return false;
                        }

                        if (nCount > 10)
                        {
                            return false;
                        }
                    }
                }

                if (!bRet)
                {
                    return false;
                }

                return true;
            }
            );

            // If (x, y) is brighter in all channels than the pixel below, this steps down at most
            // 20 rows and leaves in maxX the first row after which the next row is brighter again.
            // Example: y = 11, rows 11 to 14 darken and row 15 is brighter than row 14, so maxX
            // ends at 14; with no rise it ends at y + 19. Returns false without stepping when the
            // pixel below is not darker.
            var hoge = new Func<int, int, bool>((x, y) =>
            {
                int nDiff1, nDiff2, nDiff3;

                //shadow
                if ((((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride] > ((byte*)(void*)Scan0)[x * 3 + (y + 1) * bmpData.Stride]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 1] > ((byte*)(void*)Scan0)[x * 3 + (y + 1) * bmpData.Stride + 1]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 2] > ((byte*)(void*)Scan0)[x * 3 + (y + 1) * bmpData.Stride + 2]))
                {
                    for (int i = y; i < (y + 20); i++)
                    {
                        maxX = i;
                        nDiff1 = ((byte*)(void*)Scan0)[x * 3 + (i + 1) * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + i * bmpData.Stride];
                        nDiff2 = ((byte*)(void*)Scan0)[x * 3 + (i + 1) * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[x * 3 + i * bmpData.Stride + 1];
                        nDiff3 = ((byte*)(void*)Scan0)[x * 3 + (i + 1) * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[x * 3 + i * bmpData.Stride + 2];
                        if (nDiff1 > 0 && nDiff2 > 0 && nDiff3 > 0)
                        {
                            break;
                        }
                    }
                    return true;
                }

                return false;
            }
            );

            // Mirror of hoge for the bottom side. If (x, y) is brighter than the row above, it
            // walks upward at most 20 rows and leaves in maxX the first row whose upper neighbour
            // is brighter again.
            var fuga = new Func<int, int, bool>((x, y) =>
            {
                int nDiff1, nDiff2, nDiff3;

                //shadow
                if ((((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride] > ((byte*)(void*)Scan0)[x * 3 + (y - 1) * bmpData.Stride]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 1] > ((byte*)(void*)Scan0)[x * 3 + (y - 1) * bmpData.Stride + 1]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 2] > ((byte*)(void*)Scan0)[x * 3 + (y - 1) * bmpData.Stride + 2]))
                {
                    for (int i = y; i > (y - 20); i--)
                    {
                        maxX = i;
                        nDiff1 = ((byte*)(void*)Scan0)[x * 3 + (i - 1) * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + i * bmpData.Stride];
                        nDiff2 = ((byte*)(void*)Scan0)[x * 3 + (i - 1) * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[x * 3 + i * bmpData.Stride + 1];
                        nDiff3 = ((byte*)(void*)Scan0)[x * 3 + (i - 1) * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[x * 3 + i * bmpData.Stride + 2];
                        if (nDiff1 > 0 && nDiff2 > 0 && nDiff3 > 0)
                        {
                            break;
                        }
                    }
                    return true;
                }

                return false;
            }
            );

            // Horizontal counterpart for the left side. A pixel with any channel under 50 is
            // rejected at once. Otherwise, if (x, y) is brighter than its right neighbour, the
            // walk steps right at most 9 columns. It stops, leaving the column in maxX, where the
            // next column is brighter again or where the pixel stops being grey.
            var piyo = new Func<int, int, bool>((x, y) =>
            {
                if (((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride] < 50
                    || ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 1] < 50
                    || ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 2] < 50)
                {
                    return false;
                }

                int nDiff1, nDiff2, nDiff3;

                //shadow
                if ((((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride] > ((byte*)(void*)Scan0)[(x + 1) * 3 + y * bmpData.Stride]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 1] > ((byte*)(void*)Scan0)[(x + 1) * 3 + y * bmpData.Stride + 1]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 2] > ((byte*)(void*)Scan0)[(x + 1) * 3 + y * bmpData.Stride + 2]))
                {
                    for (int i = x; i < (x + 10); i++)
                    {
                        maxX = i;
                        nDiff1 = ((byte*)(void*)Scan0)[(i + 1) * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride];
                        nDiff2 = ((byte*)(void*)Scan0)[(i + 1) * 3 + y * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 1];
                        nDiff3 = ((byte*)(void*)Scan0)[(i + 1) * 3 + y * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 2];
                        if (nDiff1 > 0 && nDiff2 > 0 && nDiff3 > 0)
                        {
                            break;
                        }
                        // Grey test: all three channels must stay within 20 of each other. For
                        // example, (120, 150, 130) gives 120 - 150 = -30, which ends the walk at
                        // that column.
                        nDiff1 = ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 1];
                        nDiff2 = ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 2];
                        nDiff3 = ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride];
                        if (nDiff1 > 20 || nDiff2 > 20 || nDiff3 > 20
                          || nDiff1 < -20 || nDiff2 < -20 || nDiff3 < -20)
                        {
                            break;
                        }
                    }
                    return true;
                }

                return false;
            }
            );

            // Mirror of piyo for the right side, stepping left at most 9 columns from x.
            var hige = new Func<int, int, bool>((x, y) =>
            {
                if (((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride] < 50
                    || ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 1] < 50
                    || ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 2] < 50)
                {
                    return false;
                }

                int nDiff1, nDiff2, nDiff3;

                //shadow
                if ((((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride] > ((byte*)(void*)Scan0)[(x - 1) * 3 + y * bmpData.Stride]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 1] > ((byte*)(void*)Scan0)[(x - 1) * 3 + y * bmpData.Stride + 1]
                      && ((byte*)(void*)Scan0)[x * 3 + y * bmpData.Stride + 2] > ((byte*)(void*)Scan0)[(x - 1) * 3 + y * bmpData.Stride + 2]))
                {
                    for (int i = x; i > (x - 10); i--)
                    {
                        maxX = i;
                        nDiff1 = ((byte*)(void*)Scan0)[(i - 1) * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride];
                        nDiff2 = ((byte*)(void*)Scan0)[(i - 1) * 3 + y * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 1];
                        nDiff3 = ((byte*)(void*)Scan0)[(i - 1) * 3 + y * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 2];
                        if (nDiff1 > 0 && nDiff2 > 0 && nDiff3 > 0)
                        {
                            break;
                        }
                        nDiff1 = ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 1];
                        nDiff2 = ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 2];
                        nDiff3 = ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[i * 3 + y * bmpData.Stride];
                        if (nDiff1 > 20 || nDiff2 > 20 || nDiff3 > 20
                          || nDiff1 < -20 || nDiff2 < -20 || nDiff3 < -20)
                        {
                            break;
                        }
                    }
                    return true;
                }

                return false;
            }
            );

            topmost = 0;
            bottommost = bmp.Height - 1;

            int n;
            // n runs from 2 to height - 3 because foo reads two rows on either side. topmost is
            // set before the test, so it ends on the first edge row, or on height - 3 when there
            // is none. g_cTop.nX is updated only when an edge is found.
            for (n = 2; n < height - 2; n++)
            {
                topmost = n;
                if (!foo(n))
                {
                    g_cTop.nX = maxX;
                    break;
                }
            }
            g_cTop.nY = topmost;

            // Only an edge inside the top quarter is kept; for height 1000 that means topmost <
            // 250. A kept edge is refined by hoge, which hands back the row where the shadow ends
            // through maxX. Any other result sets the top margin to 0.
            if (topmost < (bmp.Height >> 2))
            {
                maxX = topmost;
                if (hoge(g_cTop.nX, topmost + 1))
                {
                    topmost = maxX;
                }
                g_cTop.nY = topmost;
            }
            else
            {
                topmost = 0;
                g_cTop.nY = 0;
            }

            // Same search from the bottom up. When no edge is found, bottommost ends at 2.
            for (n = height - 3; n >= 2; n--)
            {
                bottommost = n;
                if (!foo(n))
                {
                    g_cBottom.nX = maxX;
                    break;
                }
            }
            g_cBottom.nY = bottommost;

            // Only an edge within m_nGapOfBottomMost + 20 rows of the bottom is kept and refined
            // with fuga; otherwise the bottom margin is the last row.
            if (bottommost > bmp.Height - m_nGapOfBottomMost - 20)
            {
                maxX = bottommost;
                if (fuga(g_cBottom.nX, bottommost - 1))
                {
                    bottommost = maxX;
                }
                g_cBottom.nY = bottommost;
            }
            else
            {
                bottommost = bmp.Height - 1;
                g_cBottom.nY = bmp.Height - 1;
            }

            leftmost = 0;
            rightmost = bmp.Width - 1;

            // The column search mirrors the row search using bar. g_cLeft.nY gets maxY from the
            // stopping column and is left unchanged when no column stops.
            for (n = 2; n < width - 2; n++)
            {
                leftmost = n;
                if (!bar(n))
                {
                    g_cLeft.nY = maxY;
                    break;
                }
            }

            // Unlike the top and bottom, the left and right results have no distance limit. They
            // are always passed to piyo and hige, which may move them up to 9 columns inward.
            maxX = leftmost;
            if (piyo(leftmost, g_cLeft.nY))
            {
                leftmost = maxX;
            }
            g_cLeft.nX = leftmost;

            for (n = width - 3; n >= 2; n--)
            {
                rightmost = n;
                if (!bar(n))
                {
                    g_cRight.nY = maxY;
                    break;
                }
            }

            maxX = rightmost;
            if (hige(rightmost, g_cRight.nY))
            {
                rightmost = maxX;
            }
            g_cRight.nX = rightmost;

            // A left margin past the middle that leaves fewer than 8 columns is treated as no left
            // margin, and a right margin before the middle likewise becomes width. Example: with
            // width 1000, leftmost 600 and rightmost 604, leftmost is reset to 0.
            if ((leftmost > width / 2) && (rightmost - leftmost < 8))
            {
                leftmost = 0;
            }
            if ((rightmost < width / 2) && (rightmost - leftmost < 8))
            {
                rightmost = width;
            }

            // Unlocks and returns the same bitmap with its pixels unchanged; the margins are the
            // actual result.
            bmp.UnlockBits(bmpData);

            return bmp;
        }



        // Calcurate crop position (※It does not require 4 corners) Weighted
        unsafe public System.Drawing.Bitmap CaculateCropPosColorWithWeighted(Bitmap bmp, int nthreshold, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            // Treats a line as margin while it is uniformly light. Every pixel must have all
            // channels at 100 or more and differ by at most the threshold from the next line. Each
            // margin is the last such line before the first one that fails. Top and bottom margins
            // are kept only within 20 pixels of the image edge.
            int width = bmp.Width;
            int height = bmp.Height;

            int maxX = 0, maxY = 0;

            // The caller's threshold is replaced by 30.
            nthreshold = 30;

            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr Scan0 = bmpData.Scan0;

            // Compares row r with row r + 1, so r can go up to height - 2. It returns false at the
            // first column that breaks the rule, with maxX on that column. nCount never passes 1,
            // so the first hit always ends the scan.
            var foo = new Func<int, bool>(r =>
                {
                    int nCount = 0;
                    int nDiff1, nDiff2, nDiff3, nDiff4;
                    for (int x = 0; x < width; x++)
                    {
                        maxX = x;
                        nDiff1 = ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + (r + 1) * bmpData.Stride];
                        nDiff2 = ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[x * 3 + (r + 1) * bmpData.Stride + 1];
                        nDiff3 = ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[x * 3 + (r + 1) * bmpData.Stride + 2];
                        nDiff4 = ((byte*)(void*)Scan0)[x * 3 + (r + 1) * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride];
                        // Blue is checked in both directions through nDiff1 and nDiff4, and green
                        // and red through nDiff2, nDiff3 and the inline reversed differences.
                        // Example with threshold 30: (120, 130, 140) above (80, 130, 140) gives 40
                        // > 30 and fails, and (90, 200, 200) fails because 90 < 100.
                        if ((nDiff1 > nthreshold) || (nDiff2 > nthreshold) || (nDiff3 > nthreshold)
                             || (nDiff4 > nthreshold) || ((byte*)(void*)Scan0)[x * 3 + (r + 1) * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride + 1] > nthreshold || ((byte*)(void*)Scan0)[x * 3 + (r + 1) * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride + 2] > nthreshold || ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] < 100 || ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride + 1] < 100 || ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride + 2] < 100)
                        {
                            nCount++;
                        }
                        if (nCount > 0)
                        {
                            maxX = x;
                            return false;
                        }
                    }

                    return true;
                }
            );


            var bar = new Func<int, bool>(c =>
                {
                    int nCount = 0;
                    int nDiff1, nDiff2, nDiff3, nDiff4;
                    for (int y = 0; y < height; y++)
                    {
                        maxY = y;
                        nDiff1 = ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[(c + 1) * 3 + y * bmpData.Stride];
                        nDiff2 = ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[(c + 1) * 3 + y * bmpData.Stride + 1];
                        nDiff3 = ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[(c + 1) * 3 + y * bmpData.Stride + 2];
                        nDiff4 = ((byte*)(void*)Scan0)[(c + 1) * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride];

                        if ((nDiff1 > nthreshold) || (nDiff2 > nthreshold) || (nDiff3 > nthreshold)
                             || (nDiff4 > nthreshold) || ((byte*)(void*)Scan0)[(c + 1) * 3 + y * bmpData.Stride + 1] - ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride + 1] > nthreshold || ((byte*)(void*)Scan0)[(c + 1) * 3 + y * bmpData.Stride + 2] - ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride + 2] > nthreshold || ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] < 100 || ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride + 1] < 100 || ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride + 2] < 100)
                        {
                            nCount++;
                        }
                        if (nCount > 0)
                        {
                            maxY = y;
                            return false;
                        }
                    }

                    return true;
                }
            );

            topmost = 0;
            bottommost = bmp.Height - 1;

            int n;
            // topmost is set only after a row passes, so it ends on the last uniform row before
            // the first failing one, or stays 0 when row 1 already fails. Example: if rows 1 to 5
            // pass and row 6 fails, topmost = 5.
            for (n = 1; n < height - 1; n++)
            {
                if (!foo(n))
                {
                    g_cTop.nX = maxX;
                    break;
                }

                topmost = n;
            }

            // A top margin of 20 rows or more is discarded. When every row passes, topmost ends at
            // height - 2, so a fully uniform image taller than 21 rows also gets 0.
            if (topmost < 20)
            {
                g_cTop.nY = topmost;
            }
            else
            {
                topmost = 0;
                g_cTop.nY = 0;
            }

            // The bottom scan starts at height - 2 because foo reads row n + 1. bottommost keeps
            // height - 1 if that first row already fails.
            for (n = height - 2; n >= 0; n--)
            {
                if (!foo(n))
                {
                    g_cBottom.nX = maxX;
                    break;
                }

                bottommost = n;
            }
            // A bottom margin is kept only when bottommost is above height - 20; for height 1000
            // it must be at least 981.
            if (bottommost > bmp.Height - 20)
            {
                g_cBottom.nY = bottommost;
            }
            else
            {
                bottommost = bmp.Height - 1;
                g_cBottom.nY = bmp.Height - 1;
            }

            leftmost = 0;
            rightmost = bmp.Width - 1;

            // The left and right scans compare each column with column n + 1 and have no distance
            // limit. g_cLeft.nX and g_cRight.nX are always written, but nY only when a failing
            // column was found.
            for (n = 1; n < width - 1; n++)
            {
                if (!bar(n))
                {
                    g_cLeft.nY = maxY;
                    break;
                }

                leftmost = n;
            }
            g_cLeft.nX = leftmost;

            for (n = width - 2; n >= 0; n--)
            {
                if (!bar(n))
                {
                    g_cRight.nY = maxY;
                    break;
                }

                rightmost = n;
            }
            g_cRight.nX = rightmost;

            if ((leftmost > width / 2) && (rightmost - leftmost < 8))
            {
                leftmost = 0;
            }
            if ((rightmost < width / 2) && (rightmost - leftmost < 8))
            {
                rightmost = width;
            }

            bmp.UnlockBits(bmpData);

            return bmp;
        }


        // Calcurate crop position (※It does not require 4 corners
        unsafe public System.Drawing.Bitmap CaculateCropPosColor(Bitmap bmp, int nthreshold, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            // Treats a line as margin while it is dark, meaning at most three of its pixels have
            // any channel above the threshold, which is forced to 50. The scans record the last
            // dark line from each side; only the final width check adjusts these values.
            int width = bmp.Width;
            int height = bmp.Height;

            int maxX = 0, maxY = 0;

            nthreshold = 50;

            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr Scan0 = bmpData.Scan0;

            // Counts pixels with any channel above 50, and the fourth such pixel ends the scan
            // with false and maxX on it. For example, three bright specks in an otherwise black
            // row still pass.
            var foo = new Func<int, bool>(r =>
                {
                    int nCount = 0;
                    for (int x = 0; x < width; x++)
                    {
                        maxX = x;
                        if ((((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] > nthreshold) || (((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride + 1] > nthreshold) || (((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride + 2] > nthreshold))
                        {
                            nCount++;
                        }
                        if (nCount > 3)
                        {
                            maxX = x;
                            return false;
                        }
                    }

                    return true;
                }
            );


            var bar = new Func<int, bool>(c =>
                {
                    int nCount = 0;
                    for (int y = 0; y < height; y++)
                    {
                        maxY = y;
                        if ((((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] > nthreshold) || (((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride + 1] > nthreshold) || (((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride + 2] > nthreshold))
                        {
                            nCount++;
                        }
                        if (nCount > 3)
                        {
                            maxY = y;
                            return false;
                        }
                    }

                    return true;
                }
            );

            topmost = 0;
            bottommost = bmp.Height - 1;

            int n;
            // Rows are tested from 1 to height - 2 for the top and from height - 1 down to 0 for
            // the bottom. topmost stays 0 when row 1 is not dark, and bottommost stays height - 1
            // when the last row is not dark.
            for (n = 1; n < height - 1; n++)
            {
                if (!foo(n))
                {
                    g_cTop.nX = maxX;
                    break;
                }

                topmost = n;
            }
            g_cTop.nY = topmost;

            for (n = height - 1; n >= 0; n--)
            {
                if (!foo(n))
                {
                    g_cBottom.nX = maxX;
                    break;
                }

                bottommost = n;
            }
            g_cBottom.nY = bottommost;

            leftmost = 0;
            rightmost = bmp.Width - 1;

            // Columns follow the same pattern: leftmost scans 1 to width - 2, and rightmost scans
            // from width - 1 down to 0.
            for (n = 1; n < width - 1; n++)
            {
                if (!bar(n))
                {
                    g_cLeft.nY = maxY;
                    break;
                }

                leftmost = n;
            }
            g_cLeft.nX = leftmost;

            for (n = width - 1; n >= 0; n--)
            {
                if (!bar(n))
                {
                    g_cRight.nY = maxY;
                    break;
                }

                rightmost = n;
            }
            g_cRight.nX = rightmost;

            if ((leftmost > width / 2) && (rightmost - leftmost < 8))
            {
                leftmost = 0;
            }
            if ((rightmost < width / 2) && (rightmost - leftmost < 8))
            {
                rightmost = width;
            }

            bmp.UnlockBits(bmpData);

            return bmp;
        }



        /// <summary>
        /// Reads only byte 0 of each pixel, which is blue in Format24bppRgb order, and uses the
        /// caller's nthreshold. A line is margin while none of its pixels exceeds 200 and a
        /// weighted count of mid-tone pixels and jumps from the previous line stays at 3 or less.
        /// This method does not touch the g_c side fields.
        /// </summary>
        unsafe public System.Drawing.Bitmap CaculateCropPosColorWithFilter(Bitmap bmp, int nthreshold, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            int width = bmp.Width;
            int height = bmp.Height;

            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr Scan0 = bmpData.Scan0;

            // Per pixel: a value above 200 ends the scan at once; above nthreshold adds 1;
            // otherwise a difference of more than nthreshold from row r - 1 adds 2. A total above
            // 3 ends the scan. Example with threshold 30: four pixels of 40 add up to 4 and fail,
            // and a 10 under a 50 differs by 40 and adds 2, so two such jumps fail.
            var foo = new Func<int, bool>(r =>
                {
                    int nCount = 0;
                    for (int x = 0; x < width; x++)
                    {
                        if (((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] > 200)
                        {
                            return false;
                        }
                        else if (((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] > nthreshold)
                        {
                            nCount++;
                        }
                        else if ((((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + (r - 1) * bmpData.Stride] > nthreshold) ||
                                (((byte*)(void*)Scan0)[x * 3 + (r - 1) * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] > nthreshold))
                        {
                            nCount += 2;
                        }
                        if (nCount > 3)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            );


            var bar = new Func<int, bool>(c =>
                {
                    int nCount = 0;
                    for (int y = 0; y < height; y++)
                    {
                        if (((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] > 200)
                        {
                            return false;
                        }
                        else if (((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] > nthreshold)
                        {
                            nCount ++;
                        }
                        else if ((((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[(c - 1) * 3 + y * bmpData.Stride] > nthreshold) ||
                                (((byte*)(void*)Scan0)[(c - 1) * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] > nthreshold))
                        {
                            nCount += 2;
                        }
                        if (nCount > 3)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            );

            topmost = 0;
            bottommost = bmp.Height - 1;

            int n;
            // foo reads row r - 1, so the top loop starts at 1 and the bottom loop stops at 1; bar
            // likewise reads column c - 1. topmost stays 0 if row 1 fails.
            for (n = 1; n < height - 1; n++)
            {
                if (!foo(n))
                {
                    break;
                }

                topmost = n;
            }
            // A margin that moved away from the image edge is pushed 3 more pixels inward; for
            // example, topmost 12 becomes 15. A margin still at the edge is left as it is, and the
            // other three sides follow the same rule.
            if (!(topmost == 0))
            {
                topmost += 3;
            }

            for (n = height - 1; n >= 1; n--)
            {
                if (!foo(n))
                {
                    break;
                }

                bottommost = n;
            }
            if (!(bottommost == height - 1))
            {
                bottommost -= 3;
            }

            leftmost = 0;
            rightmost = bmp.Width - 1;

            for (n = 1; n < width - 1; n++)
            {
                if (!bar(n))
                {
                    break;
                }

                leftmost = n;
                
            }
            if (!(leftmost == 0))
            {
                leftmost += 3;
            }

            for (n = width - 1; n >= 1; n--)
            {
                if (!bar(n))
                {
                    break;
                }

                rightmost = n;

            }
            if (!(rightmost == width - 1))
            {
                rightmost -= 3;
            }
            
            if ((leftmost > width / 2) && (rightmost - leftmost < 8))
            {
                leftmost = 0;
            }
            if ((rightmost < width / 2) && (rightmost - leftmost < 8))
            {
                rightmost = width;
            }

            bmp.UnlockBits(bmpData);

            return bmp;
        }


        /// <summary>
        /// Uses the same line tests as CaculateCropPosColorWithFilter, but also records where each
        /// scan stopped in maxX and maxY and fills g_cTop, g_cBottom, g_cLeft and g_cRight.
        /// </summary>
        unsafe public System.Drawing.Bitmap CaculateCropPosColorWithFilter6(Bitmap bmp, int nthreshold, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            int width = bmp.Width;
            int height = bmp.Height;

            int maxX = 0, maxY = 0;

            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr Scan0 = bmpData.Scan0;

            var foo = new Func<int, bool>(r =>
                {
                    int nCount = 0;

                    for (int x = 0; x < width; x++)
                    {
                        // maxX is set only when a row fails, so after rows that pass it keeps the
                        // value from an earlier failing call.
                        if (((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] > 200)
                        {
                            maxX = x;
                            return false;
                        }
                        else if (((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] > nthreshold)
                        {
                            nCount++;
                        }
                        else if ((((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + (r - 1) * bmpData.Stride] > nthreshold) ||
                                (((byte*)(void*)Scan0)[x * 3 + (r - 1) * bmpData.Stride] - ((byte*)(void*)Scan0)[x * 3 + r * bmpData.Stride] > nthreshold))
                        {
                            nCount += 2;
                        }
                        if (nCount > 3)
                        {
                            maxX = x;
                            return false;
                        }
                    }

                    return true;
                }
            );
            
            var bar = new Func<int, bool>(c =>
                {
                    int nCount = 0;
                    for (int y = 0; y < height; y++)
                    {
                        if (((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] > 200)
                        {
                            maxY = y;
                            return false;
                        }
                        else if (((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] > nthreshold)
                        {
                            nCount++;
                        }
                        else if ((((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[(c - 1) * 3 + y * bmpData.Stride] > nthreshold) ||
                                (((byte*)(void*)Scan0)[(c - 1) * 3 + y * bmpData.Stride] - ((byte*)(void*)Scan0)[c * 3 + y * bmpData.Stride] > nthreshold))
                        {
                            nCount += 2;
                        }
                        if (nCount > 3)
                        {
                            maxY = y;
                            return false;
                        }
                    }

                    return true;
                }
            );
            
            topmost = 0;
            bottommost = bmp.Height - 1;

            int n;
            for (n = 1; n < height - 1; n++)
            {
                if (!foo(n))
                {
                    break;
                }

                topmost = n;
            }
            // Here the 3-pixel inward shift is applied unconditionally: topmost 0 becomes 3, and a
            // bottommost left at height - 1 becomes height - 4. The left and right sides shift the
            // same way.
            topmost += 3;
            // maxX is the column where the top scan stopped, or 0 when no row failed, because maxX
            // starts at 0 and only a failing foo call changes it.
            g_cTop.nX = maxX;
            g_cTop.nY = topmost;

            for (n = height - 1; n >= 1; n--)
            {
                if (!foo(n))
                {
                    break;
                }

                bottommost = n;
            }
            bottommost -= 3;
            // If the bottom scan never stopped, this repeats the column from the top scan.
            g_cBottom.nX = maxX;
            g_cBottom.nY = bottommost;

            leftmost = 0;
            rightmost = bmp.Width - 1;
            for (n = 1; n < width - 1; n++)
            {
                if (!bar(n))
                {
                    break;
                }

                leftmost = n;
            }
            leftmost += 3;
            g_cLeft.nX = leftmost;
            // maxY comes from the last bar call that failed, and both sides share it. If the right
            // scan finds nothing, g_cRight.nY repeats the left side's row.
            g_cLeft.nY = maxY;

            for (n = width - 1; n >= 1; n--)
            {
                if (!bar(n))
                {
                    break;
                }

                rightmost = n;
                
            }
            rightmost -= 3;
            g_cRight.nX = rightmost;
            g_cRight.nY = maxY;
            
            if ((leftmost > width / 2)
        && (rightmost - leftmost < 8))
            {
                leftmost = 0;
            }
            
            if ((rightmost < width / 2)
            && (rightmost - leftmost < 8))
            {
                rightmost = width;
            }
            

            bmp.UnlockBits(bmpData);

            return bmp;
        }
    }
}
