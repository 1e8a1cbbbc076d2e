/*
 * Enlarges a scanned image file by a whole factor and rewrites it in a format chosen by the colour
 * mode, and finds the crop rectangle of a scanned page inside a bitmap. The four Caculate methods
 * follow one pattern. Each locks the bitmap as 24bpp for reading and builds lambdas over the raw
 * pixel pointer. It then scans rows from the top and bottom and columns from the left and right
 * until a test fails, and reports the bounds through ref parameters. Three of them also store each
 * edge's hit point in g_cTop, g_cBottom, g_cLeft and g_cRight; the four differ in their pixel
 * tests and in which edges they accept, widen or reset. Each unlocks and returns the same bitmap
 * it was given, so the caller still owns it, while CreateSmallImage makes a reduced copy and
 * GetPngCodecInfo with GetEncoderParameters serve the 8-bit PNG save in CreateLargeScaleImage.
 */
using System;
using System.IO;
using System.Windows;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;

namespace ScannerImage
{
    partial class ImageProcess
    {
        #region CreateLargeScaleImage
        /// <summary>
        /// 최대 Scale로 생성(크롭 이미지)
        /// </summary>
        public int CreateLargeScaleImage(string strSrcFile, int scanColorMode, int resolution)
        {
            // Reads strSrcFile, enlarges it by resolution / 1200, converts it to the depth picked
            // by scanColorMode and writes it back over the same path. It returns 0 on success, -1
            // when a step before the save runs out of memory, and -2 for any other failure,
            // including a failed save. The save sits in finally, so it runs after the source
            // stream and bitmap are released, and only when destBmp was made.
            MemoryStream srcStream = null;
            Bitmap srcBmp = null;
            Bitmap destBmp = null;
            // These defaults, 24bpp saved as JPEG, hold for every scanColorMode other than 1 and
            // 2; the branch below replaces them for those two.
            PixelFormat bitsPP = PixelFormat.Format24bppRgb;
            ImageFormat bmpImgFormat = ImageFormat.Jpeg;
            int ret = 0;
            try
            {
                // The file's bytes are read fully into memory, so GDI+ keeps no handle on the file
                // itself, and the file can be deleted and replaced at the end. The stream stays
                // open until srcBmp is done, because a Bitmap built from a stream needs that
                // stream while it is used.
                srcStream = new MemoryStream(File.ReadAllBytes(strSrcFile));
                srcBmp = new Bitmap(srcStream);

                // Integer division, so the factor is a whole number: 2400 gives 2, 3600 gives 3
                // and 1800 gives 1, with the fraction dropped. Below 1200 it is 0, the zero-sized
                // Bitmap below throws ArgumentException, and the method returns -2 without
                // touching the file.
                int magnification = resolution / 1200;
                // Example: a 1000 x 1400 source at resolution 2400 becomes 2000 x 2800.
                int newWidth = srcBmp.Width * magnification;
                int newHeight = srcBmp.Height * magnification;

                Bitmap newBmp = new Bitmap(newWidth, newHeight, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(newBmp))
                {
                    // The whole source rectangle is stretched onto the whole target rectangle, so
                    // the size change happens here and not in the save.
                    g.DrawImage(
                    srcBmp, new Rectangle(0, 0, newWidth, newHeight),
                    new Rectangle(0, 0, srcBmp.Width, srcBmp.Height),
                    GraphicsUnit.Pixel);
                }

                // Mode 2 becomes 1bpp saved as BMP. Mode 1 becomes 8bpp indexed, which is saved
                // further down as PNG with an 8-bit colour depth parameter, not with bmpImgFormat.
                // Any other value stays 24bpp JPEG.
                if (2 == scanColorMode)
                {
                    bitsPP = PixelFormat.Format1bppIndexed;
                    bmpImgFormat = ImageFormat.Bmp;
                }
                else if (1 == scanColorMode)
                {
                    bitsPP = PixelFormat.Format8bppIndexed;
                }
                else
                {
                    bitsPP = PixelFormat.Format24bppRgb;
                }
                Debug.WriteLine("ScanMode = {0}, pixelFormat={1}", scanColorMode, bitsPP.ToString());
                // Cloning with a pixel format converts the enlarged copy into the chosen depth;
                // after this, newBmp is only needed long enough to be disposed.
                destBmp = newBmp.Clone(new Rectangle(0, 0, newBmp.Width, newBmp.Height), bitsPP);

                // The stream is disposed again in finally; a second Dispose on a MemoryStream has
                // no further effect.
                srcStream.Dispose();
                newBmp.Dispose();
            }
            catch (OutOfMemoryException ex)
            {
                Debug.WriteLine("Large Scale Conversion failed(OutOfMemoryException):{0}", ex.Message);
                ret = -1;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Large Scale Conversion failed(Exception):{0}", ex.Message);
                ret = -2;
            }
            finally
            {
                if (srcStream != null)
                {
                    srcStream.Dispose();
                }
                if (srcBmp != null)
                {
                    srcBmp.Dispose();
                }

                // destBmp stays null when anything failed before the clone finished, and in that
                // case the original file is left as it was.
                if (null != destBmp)
                {
                    // Encoding into a sibling .tmp file first means that a failed save leaves the
                    // original file in place.
                    string strTmpFile = strSrcFile + ".tmp";
                    try
                    {
                        // Writes the requested resolution into the image's DPI metadata, so the
                        // enlarged file reports the new density.
                        destBmp.SetResolution(resolution, resolution);

                        //index image
                        if (scanColorMode == 1)
                        {
                            destBmp.Save(strTmpFile, GetPngCodecInfo(), GetEncoderParameters());
                        }
                        else
                        {
                            destBmp.Save(strTmpFile, bmpImgFormat);
                        }
                        // The original is deleted first because File.Move throws when the
                        // destination already exists.
                        if (System.IO.File.Exists(strSrcFile))
                        {
                            System.IO.File.Delete(strSrcFile);
                        }
                        Debug.WriteLine("File Delete 4: " + strSrcFile);
                        System.IO.File.Move(strTmpFile, strSrcFile);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Large Scale Save failed(Exception):{0}", ex.Message);
                        ret = -2;
                        // The temp file is removed only when the original still exists. If the
                        // original was already deleted and the move failed, the temp file is kept,
                        // because it is then the only copy.
                        try
                        {
                            if (System.IO.File.Exists(strSrcFile) && System.IO.File.Exists(strTmpFile))
                            {
                                System.IO.File.Delete(strTmpFile);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    finally
                    {
                        // Runs whether the save succeeded or not, so the converted bitmap is
                        // always released here.
                        destBmp.Dispose();
                    }
                }
            }
            return ret;
        }
        #endregion
        #region CaculateCropPosColorWithWeighted1229
        /// <summary>
        /// 最大Scan统一的Crop处理
        /// </summary>
        public unsafe Bitmap CaculateCropPosColorWithWeighted1229(Bitmap bmp, int nthreshold, 
            ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            // Finds crop bounds from differences between the two rows or columns on either side of
            // each line, then pushes the top, bottom, left and right edges through a bordering
            // shadow. The nthreshold argument is overwritten with 50. The bounds come back through
            // the ref parameters, and the points are also stored in the g_c fields.
            int nWidth = bmp.Width;
            int nHeight = bmp.Height;
            // nBept is the most rows the top and bottom shadow walks move past their start row.
            const int nBept = 20;
            // Scans start and stop two pixels from the border because IsCleanRow and IsCleanColumn
            // read two lines on each side, at r - 2 to r + 2 and c - 2 to c + 2.
            const int nBeginWHPosLim = 2;
            // lx, hy, nLstX and bRet are shared with the lambdas. lx is the column a failed row
            // test leaves, hy is the row a failed column test leaves, and nLstX is where a shadow
            // walk stopped. nLstX is a row for top and bottom and a column for left and right.
            int lx = 0;
            int hy = 0;
            int nLstX = 0;
            bool bRet = true;
            nthreshold = 50;
            // Locking with Format24bppRgb gives a 3-byte-per-pixel buffer whatever the bitmap's
            // own format, which the x * 3 + y * stride addressing relies on. Offsets 0, 1 and 2
            // are blue, green and red. The lock is read-only, so no pixel is changed.
            BitmapData srcData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr ptrFirstPixel = srcData.Scan0;
            Func<int, bool> IsCleanRow, IsCleanColumn;
            Func<int, int, bool> IsTopPlusShadow, IsBottomPlusShadow, IsLeftMin50Shadow, IsRightMin50Shadow;
            {
                byte* pdata = (byte*)(void*)ptrFirstPixel;
                int inputStride = srcData.Stride;

                // True when pixel (x, y) is brighter in all three channels than the pixel one row
                // below or two rows below. It reads row y + 2, so the caller must keep y + 2
                // inside the image, as the column test does before calling it.
                Func<int, int, bool> IsTopShadow_noForLoop = (x, y) =>
                {
                    if (
                    (
                    pdata[x * 3 + y * inputStride] > pdata[x * 3 + (y + 1) * inputStride] &&
                    pdata[x * 3 + y * inputStride + 1] > pdata[x * 3 + (y + 1) * inputStride + 1] &&
                    pdata[x * 3 + y * inputStride + 2] > pdata[x * 3 + (y + 1) * inputStride + 2]
                    )

                    ||

                    (
                    pdata[x * 3 + y * inputStride] > pdata[x * 3 + (y + 2) * inputStride] &&
                    pdata[x * 3 + y * inputStride + 1] > pdata[x * 3 + (y + 2) * inputStride + 1] &&
                    pdata[x * 3 + y * inputStride + 2] > pdata[x * 3 + (y + 2) * inputStride + 2]
                    )
                    )
                    {
                        return true;
                    }
                    return false;
                };
                // For each column, and for each channel, this takes the absolute difference
                // between the sum of rows r - 2 and r - 1 and the sum of rows r + 1 and r + 2.
                // Each sum ranges from 0 to 510. A channel above 50 makes a hit. Example: 200 and
                // 190 above against 170 and 160 below gives 390 - 330 = 60, which is a hit. One
                // hit anywhere makes the row not clean, but the loop still runs to the end of the
                // row so that lx can be updated.
                IsCleanRow = r =>
                {
                    int iPointNum = 0;
                    int dev0 = 0, dev1 = 0, dev2 = 0;
                    bRet = true;
                    for (int i = 0; i < nWidth; i++)
                    {
                        dev0 = pdata[i * 3 + (r - 2) * inputStride] + pdata[i * 3 + (r - 1) * inputStride]
                           - pdata[i * 3 + (r + 1) * inputStride] - pdata[i * 3 + (r + 2) * inputStride];
                        if (dev0 < 0)
                        {
                            dev0 = -dev0;
                        }
                        dev1 = pdata[i * 3 + (r - 2) * inputStride + 1] + pdata[i * 3 + (r - 1) * inputStride + 1]
                           - pdata[i * 3 + (r + 1) * inputStride + 1] - pdata[i * 3 + (r + 2) * inputStride + 1];
                        if (dev1 < 0)
                        {
                            dev1 = -dev1;
                        }
                        dev2 = pdata[i * 3 + (r - 2) * inputStride + 2] + pdata[i * 3 + (r - 1) * inputStride + 2]
                           - pdata[i * 3 + (r + 1) * inputStride + 2] - pdata[i * 3 + (r + 2) * inputStride + 2];
                        if (dev2 < 0)
                        {
                            dev2 = -dev2;
                        }
                        if (dev0 > nthreshold || dev1 > nthreshold || dev2 > nthreshold)
                        {
                            iPointNum++;

                            // Hits in the right half overwrite lx, so after several hits lx keeps
                            // the last hit column past nWidth / 2.
                            if (i > nWidth / 2)
                            {
                                lx = i;
                            }
                        }

                        // While exactly one hit has been counted, this branch runs on every later
                        // column, so lx follows i. With a single hit in the row, lx ends at nWidth
                        // - 1. With two or more, lx ends at the last hit column past the middle,
                        // or at the column just before the second hit if no hit lay past the
                        // middle.
                        if (iPointNum > 0)
                        {
                            if (iPointNum == 1)
                            {
                                lx = i;
                            }
                            bRet = false;
                            continue;
                        }
                    }
                    if (!bRet)
                    {
                        return false;
                    }
                    return true;
                };
                // Column test built like IsCleanRow, but it compares the two columns left and
                // right of c. A single isolated hit is forgotten when the next pixel misses, so at
                // least two hits in a row are needed. Once two are found, a hit that is not a
                // downward shadow ends the test at that row, which is stored in hy. Otherwise the
                // test ends after more than 10 hits.
                IsCleanColumn = c =>
                {
                    int iPointNum = 0;
                    int dev0 = 0, dev1 = 0, dev2 = 0;
                    bRet = true;
                    for (int j = 0; j < nHeight; j++)
                    {
                        dev0 = pdata[(c - 2) * 3 + j * inputStride] + pdata[(c - 1) * 3 + j * inputStride]
                           - pdata[(c + 1) * 3 + j * inputStride] - pdata[(c + 2) * 3 + j * inputStride];
                        if (dev0 < 0)
                        {
                            dev0 = -dev0;
                        }
                        dev1 = pdata[(c - 2) * 3 + j * inputStride + 1] + pdata[(c - 1) * 3 + j * inputStride + 1]
                           - pdata[(c + 1) * 3 + j * inputStride + 1] - pdata[(c + 2) * 3 + j * inputStride + 1];
                        if (dev1 < 0)
                        {
                            dev1 = -dev1;
                        }
                        dev2 = pdata[(c - 2) * 3 + j * inputStride + 2] + pdata[(c - 1) * 3 + j * inputStride + 2]
                           - pdata[(c + 1) * 3 + j * inputStride + 2] - pdata[(c + 2) * 3 + j * inputStride + 2];
                        if (dev2 < 0)
                        {
                            dev2 = -dev2;
                        }
                        if (dev0 > nthreshold || dev1 > nthreshold || dev2 > nthreshold)
                        {
                            iPointNum++;
                        }
                        else if (iPointNum == 1)
                        {
                            iPointNum = 0;
                        }

                        if (iPointNum > 1)
                        {
                            if (iPointNum < 2)
                            {
                                hy = j;
                            }
                            bRet = false;

                            if (j + 2 >= nHeight || !IsTopShadow_noForLoop(c, j))
                            {
                                hy = j;
                                return false;
                            }
                            // When the test ends here, hy is not written in this call, so it keeps
                            // the value an earlier call left.
                            if (iPointNum > 10)
                            {
                                return false;
                            }
                            continue;
                        }
                    }
                    if (!bRet)
                    {
                        return false;
                    }
                    return true;
                };
                // When (x, y) is brighter than (x, y + 1) in all channels, this walks down from y
                // for at most nBept rows. It stops at the first row whose next row is brighter in
                // all channels and leaves that row in nLstX. It returns true even when the walk
                // hits its limit. Example with equal channels: rows 11 to 14 at 180, 150, 120 and
                // 130 stop at row 13.
                IsTopPlusShadow = (x, y) =>
                 {
                     int dev0 = 0, dev1 = 0, dev2 = 0;
                     //Top-plus part
                     if (
                    (
                    pdata[x * 3 + y * inputStride] > pdata[x * 3 + (y + 1) * inputStride]

                    &&
                    pdata[x * 3 + y * inputStride + 1] > pdata[x * 3 + (y + 1) * inputStride + 1]

                    &&
                    pdata[x * 3 + y * inputStride + 2] > pdata[x * 3 + (y + 1) * inputStride + 2]
                    )
                     )
                     {
                         // nLstX is written on every step, so after a true result it always holds
                         // the row where the walk stopped: the turning row or y + 19.
                         for (int i = y; i < y + nBept; i++)
                         {
                             nLstX = i;

                             dev0 = (int)pdata[x * 3 + (i + 1) * inputStride] - (int)pdata[x * 3 + (i) * inputStride];
                             dev1 = (int)pdata[x * 3 + (i + 1) * inputStride + 1] - (int)pdata[x * 3 + (i) * inputStride + 1];
                             dev2 = (int)pdata[x * 3 + (i + 1) * inputStride + 2] - (int)pdata[x * 3 + (i) * inputStride + 2];
                             if (dev0 > 0 && dev1 > 0 && dev2 > 0)
                             {
                                 break;
                             }
                         }
                         return true;
                     }
                     return false;
                 };
                // Mirror of IsTopPlusShadow that walks upward. It starts when (x, y) is brighter
                // than the row above and stops at the first row whose upper neighbour is brighter
                // in all channels, for at most nBept rows.
                IsBottomPlusShadow = (x, y) =>
                {
                    int dev0 = 0, dev1 = 0, dev2 = 0;
                    //bottom-plus part
                    if (
                   (
                   pdata[x * 3 + y * inputStride] > pdata[x * 3 + (y - 1) * inputStride]
                   &&
                   pdata[x * 3 + y * inputStride + 1] > pdata[x * 3 + (y - 1) * inputStride + 1]
                   &&
                   pdata[x * 3 + y * inputStride + 2] > pdata[x * 3 + (y - 1) * inputStride + 2]
                   )
                    )
                    {
                        for (int i = y; i > y - nBept; i--)
                        {
                            nLstX = i;

                            dev0 = (int)pdata[x * 3 + (i - 1) * inputStride] - (int)pdata[x * 3 + (i) * inputStride];
                            dev1 = (int)pdata[x * 3 + (i - 1) * inputStride + 1] - (int)pdata[x * 3 + (i) * inputStride + 1];
                            dev2 = (int)pdata[x * 3 + (i - 1) * inputStride + 2] - (int)pdata[x * 3 + (i) * inputStride + 2];

                            if (dev0 > 0 && dev1 > 0 && dev2 > 0)
                            {
                                break;
                            }
                        }
                        return true;
                    }
                    return false;
                };
                // Returns false at once when any channel of (x, y) is below 50, and then nLstX and
                // leftmost are not moved. Otherwise, when (x, y) is brighter than the pixel to its
                // right in all channels, it walks right over at most 10 columns and leaves the
                // stopping column in nLstX.
                IsLeftMin50Shadow = (x, y) =>
                {
                    if (pdata[x * 3 + (y) * inputStride] < 50
                            || pdata[x * 3 + (y) * inputStride + 1] < 50
                            || pdata[x * 3 + (y) * inputStride + 2] < 50
                            )
                    {
                        return false;
                    }
                    int dev0, dev1, dev2;
                    dev0 = dev1 = dev2 = 0;
                        if (
                    (
                    pdata[x * 3 + (y) * inputStride] > pdata[(x + 1) * 3 + (y) * inputStride]
                    && pdata[x * 3 + (y) * inputStride + 1] > pdata[(x + 1) * 3 + (y) * inputStride + 1]
                    && pdata[x * 3 + (y) * inputStride + 2] > pdata[(x + 1) * 3 + (y) * inputStride + 2]
                    )
                    )
                        {
                            for (int i = x; i < x + 10; i++)
                            {
                                nLstX = i;

                                dev0 = (int)pdata[(i + 1) * 3 + (y) * inputStride] 
                                    - (int)pdata[(i) * 3 + (y) * inputStride];
                                dev1 = (int)pdata[(i + 1) * 3 + (y) * inputStride + 1] 
                                    - (int)pdata[(i) * 3 + (y) * inputStride + 1];
                                dev2 = (int)pdata[(i + 1) * 3 + (y) * inputStride + 2] 
                                    - (int)pdata[(i) * 3 + (y) * inputStride + 2];
                                // Stops when the next column is brighter in all channels. Example
                                // with equal channels at 200, 170, 140 and 150 from column 100
                                // gives 102.
                                if (dev0 > 0 && dev1 > 0 && dev2 > 0)
                                {
                                    break;
                                }
                                // Also stops at a pixel whose three channels differ from each
                                // other by more than 20 in any pair: blue against green, green
                                // against red, or red against blue.
                                dev0 = (int)pdata[(i) * 3 + (y) * inputStride] - (int)pdata[(i) * 3 + (y) * inputStride + 1];
                                dev1 = (int)pdata[(i) * 3 + (y) * inputStride + 1] - (int)pdata[(i) * 3 + (y) * inputStride + 2];
                                dev2 = (int)pdata[(i) * 3 + (y) * inputStride + 2] - (int)pdata[(i) * 3 + (y) * inputStride];

                                //black dot
                                if (dev0 > 20 || dev1 > 20 || dev2 > 20
                                    || dev0 < -20 || dev1 < -20 || dev2 < -20)
                                {
                                    break;
                                }                                
                            }
                            return true;
                        }
                    return false;
                };
                // Mirror of IsLeftMin50Shadow. It has the same below-50 guard and the same two
                // stop rules, but it starts when (x, y) is brighter than its left neighbour and
                // walks left over at most 10 columns.
                IsRightMin50Shadow = (x, y) =>
                {
                    if (pdata[x * 3 + (y) * inputStride] < 50
                            || pdata[x * 3 + (y) * inputStride + 1] < 50
                            || pdata[x * 3 + (y) * inputStride + 2] < 50
                            )
                    {
                        return false;
                    }
                    int dev0, dev1, dev2;
                    dev0 = dev1 = dev2 = 0;
                        if (
                    (
                    pdata[x * 3 + (y) * inputStride] > pdata[(x - 1) * 3 + (y) * inputStride]
                    && pdata[x * 3 + (y) * inputStride + 1] > pdata[(x - 1) * 3 + (y) * inputStride + 1]
                    && pdata[x * 3 + (y) * inputStride + 2] > pdata[(x - 1) * 3 + (y) * inputStride + 2]
                    )
                    )
                        {
                            for (int i = x; i > x - 10; i--)
                            {
                                nLstX = i;

                                dev0 = (int)pdata[(i - 1) * 3 + (y) * inputStride] 
                                    - (int)pdata[(i) * 3 + (y) * inputStride];
                                dev1 = (int)pdata[(i - 1) * 3 + (y) * inputStride + 1] 
                                    - (int)pdata[(i) * 3 + (y) * inputStride + 1];
                                dev2 = (int)pdata[(i - 1) * 3 + (y) * inputStride + 2] 
                                    - (int)pdata[(i) * 3 + (y) * inputStride + 2];
                                if (dev0 > 0 && dev1 > 0 && dev2 > 0)
                                {
                                    break;
                                }
                                dev0 = (int)pdata[(i) * 3 + (y) * inputStride] - (int)pdata[(i) * 3 + (y) * inputStride + 1];
                                dev1 = (int)pdata[(i) * 3 + (y) * inputStride + 1] - (int)pdata[(i) * 3 + (y) * inputStride + 2];
                                dev2 = (int)pdata[(i) * 3 + (y) * inputStride + 2] - (int)pdata[(i) * 3 + (y) * inputStride];

                                //black dot
                                if (dev0 > 20 || dev1 > 20 || dev2 > 20
                                    || dev0 < -20 || dev1 < -20 || dev2 < -20)
                                {
                                    break;
                                }
                            }
                            return true;
                        }
                    return false;
                };
            }
            // These defaults are what the ref parameters hold if the checks below reject a
            // detected edge.
            topmost = 0;
            bottommost = bmp.Height - 1;
            int k;
            // topmost is set before each test, so it ends at the first failing row, or at nHeight
            // - 3 when every row passes; g_cTop.nX then takes the lx that failing row left.
            for (k = nBeginWHPosLim; k < nHeight - nBeginWHPosLim; k++)//scanr
            {
                topmost = k;
                if (!IsCleanRow(k))
                {
                    g_cTop.nX = lx;
                    break;
                }
            }
            g_cTop.nY = topmost;


            // A top edge is kept only in the upper quarter of the image; with a height of 4000 it
            // must be below 1000. Otherwise topmost falls back to 0, which also covers the case
            // where no row failed.
            if (topmost < bmp.Height >> 2)
            {
                // The walk starts one row below the edge, at the column lx gave, and on success
                // topmost moves to the row where it stopped.
                nLstX = topmost;
                if (IsTopPlusShadow(g_cTop.nX, topmost + 1))
                {
                    topmost = nLstX;
                }
                g_cTop.nY = topmost;
            }
            else
            {
                topmost = 0;
                g_cTop.nY = 0;
            }
            int n;
            // Bottom scan mirrors the top one from nHeight - 3 upward; if no row fails, bottommost
            // ends at 2 and the check below resets it to the last row.
            for (n = nHeight - nBeginWHPosLim - 1; n >= nBeginWHPosLim; n--)//scanr
            {
                bottommost = n;
                if (!IsCleanRow(n))
                {
                    g_cBottom.nX = lx;
                    break;
                }
            }
            g_cBottom.nY = bottommost;

            // The bottom edge is kept only when it is below Height - m_nGapOfBottomMost - 20;
            // otherwise it falls back to the last row.
            if (bottommost > bmp.Height - m_nGapOfBottomMost - 20)
            {
                nLstX = bottommost;
                if (IsBottomPlusShadow(g_cBottom.nX, bottommost - 1))
                {
                    bottommost = nLstX;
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
            int m;
            // Leftmost is the first column from the left that fails IsCleanColumn. hy then holds the
            // row where that column's test ended, and it is used as the row for the shadow walk.
            for (m = nBeginWHPosLim; m < nWidth - nBeginWHPosLim; m++)//scanr
            {
                leftmost = m;
                if (!IsCleanColumn(m))
                {
                    g_cLeft.nY = hy;
                    break;
                }
            }
            // The left shadow walk runs on the row hy gave for the failing column and moves
            // leftmost to the column where the walk stopped.
            nLstX = leftmost;
            if (IsLeftMin50Shadow(leftmost, g_cLeft.nY))
            {
                leftmost = nLstX;
            }
            g_cLeft.nX = leftmost;
            int h;
            // Right scan mirrors the left one from nWidth - 3 inward, and the right shadow walk
            // then runs on that column's hy row.
            for (h = nWidth - nBeginWHPosLim - 1; h >= nBeginWHPosLim; h--)//scanr
            {
                rightmost = h;
                if (!IsCleanColumn(h))
                {
                    g_cRight.nY = hy;
                    break;
                }
            }
            nLstX = rightmost;
            if (IsRightMin50Shadow(rightmost, g_cRight.nY))
            {
                rightmost = nLstX;
            }
            g_cRight.nX = rightmost;
            // These two checks undo a crossed or near-empty width. Example: with nWidth 1000 and
            // no failing column, leftmost is 997 and rightmost is 2. The first check sets leftmost
            // to 0 and the second sets rightmost to 1000, which is the full width itself rather
            // than the last index.
            if (leftmost > nWidth / 2 && rightmost - leftmost < 8)
            {
                leftmost = 0;
            }
            if (rightmost < nWidth / 2 && rightmost - leftmost < 8)
            {
                rightmost = nWidth;
            }
            // The bitmap is unlocked before it is returned, and it is the same object that was
            // passed in.
            bmp.UnlockBits(srcData);

            return bmp;
        }
        #endregion

        #region CaculateCropPosColorWithWeighted
        /// <summary>
        /// 最大Scan统一的Crop处理
        /// </summary>
        public unsafe Bitmap CaculateCropPosColorWithWeighted(Bitmap bmp, int nthreshold, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            // Finds crop bounds from differences between neighbouring rows or columns, treating a
            // dark pixel as an edge too. The nthreshold argument is overwritten with 30. Only the
            // top and bottom edges are range-checked; left and right are taken as scanned, apart
            // from the shared width check.
            int w = bmp.Width;
            int h = bmp.Height;

            int tmpDataX = 0, tmpDataY = 0;
            nthreshold = 30;
            BitmapData inputData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr ptrFirstPixel = inputData.Scan0;
            Func<int, bool> IsCleanRow, IsCleanColumn;
            {
                byte* pdata = (byte*)(void*)ptrFirstPixel;
                // A pixel fails when any channel differs from the same pixel in row r + 1 by more
                // than 30 in either direction, or when any channel in row r is below 100. The byte
                // subtraction is done in int, so negative results are kept, and testing both
                // orders amounts to an absolute difference. The test returns at the first failing
                // pixel and leaves its column in tmpDataX.
                IsCleanRow = r =>
                {
                    int iPointNum = 0;
                    for (int i = 0; i < w; i++)
                    {
                        tmpDataX = i;
                        // Example: blue 180 over 140 gives a difference of 40, which fails. A
                        // pixel of 150, 150, 90 also fails, because one channel is under 100.
                        if (
                            (int)(pdata[i * 3 + r * inputData.Stride]
                                    - pdata[i * 3 + (r + 1) * inputData.Stride])
                            > nthreshold ||
                            (int)(pdata[i * 3 + r * inputData.Stride + 1]
                                    - pdata[i * 3 + (r + 1) * inputData.Stride + 1])
                            > nthreshold ||
                            (int)(pdata[i * 3 + r * inputData.Stride + 2]
                                    - pdata[i * 3 + (r + 1) * inputData.Stride + 2])
                            > nthreshold ||

                            (int)(pdata[i * 3 + (r + 1) * inputData.Stride]
                                    - pdata[i * 3 + r * inputData.Stride])
                            > nthreshold ||
                            (int)(pdata[i * 3 + (r + 1) * inputData.Stride + 1]
                                    - pdata[i * 3 + r * inputData.Stride + 1])
                            > nthreshold ||
                            (int)(pdata[i * 3 + (r + 1) * inputData.Stride + 2]
                                    - pdata[i * 3 + r * inputData.Stride + 2])
                            > nthreshold ||
                            (int)pdata[i * 3 + r * inputData.Stride] < 100
                            || (int)pdata[i * 3 + r * inputData.Stride + 1] < 100
                            || (int)pdata[i * 3 + r * inputData.Stride + 2] < 100

                            )
                        {
                            iPointNum++;
                        }

                        if (iPointNum > 0)
                        {
                            tmpDataX = i;
                            return false;
                        }
                    }
                    return true;
                };
                // This is the column form of IsCleanRow. It compares column c with column c + 1
                // and leaves the first failing row in tmpDataY.
                IsCleanColumn = c =>
                {
                    int iPointNum = 0;
                    for (int j = 0; j < h; j++)
                    {
                        tmpDataY = j;
                        if (
                            (int)(pdata[c * 3 + j * inputData.Stride]
                                - pdata[(c + 1) * 3 + j * inputData.Stride])
                            > nthreshold ||
                            (int)(pdata[c * 3 + j * inputData.Stride + 1]
                                - pdata[(c + 1) * 3 + j * inputData.Stride + 1])
                            > nthreshold ||
                            (int)(pdata[c * 3 + j * inputData.Stride + 2]
                                - pdata[(c + 1) * 3 + j * inputData.Stride + 2])
                            > nthreshold ||

                            (int)(pdata[(c + 1) * 3 + j * inputData.Stride]
                                - pdata[c * 3 + j * inputData.Stride])
                            > nthreshold ||
                            (int)(pdata[(c + 1) * 3 + j * inputData.Stride + 1]
                                - pdata[c * 3 + j * inputData.Stride + 1])
                            > nthreshold ||
                            (int)(pdata[(c + 1) * 3 + j * inputData.Stride + 2]
                                - pdata[c * 3 + j * inputData.Stride + 2])
                            > nthreshold ||

                            (int)pdata[c * 3 + j * inputData.Stride] < 100
                            || (int)pdata[c * 3 + j * inputData.Stride + 1] < 100
                            || (int)pdata[c * 3 + j * inputData.Stride + 2] < 100
                            )
                        {
                            iPointNum++;
                        }
                        if (iPointNum > 0)
                        {
                            tmpDataY = j;
                            return false;
                        }
                    }
                    return true;
                };
            }
            topmost = 0;
            bottommost = bmp.Height - 1;
            int k;

            // topmost is updated only after a row passes, so it is the last clean row before the
            // first failing one; if row 1 fails, topmost stays 0. Row r + 1 is read, so the scan
            // stops at h - 2.
            for (k = 1; k < h - 1; k++)
            {
                if (!IsCleanRow(k))
                {
                    g_cTop.nX = tmpDataX;
                    break;
                }
                topmost = k;
            }
            // A top edge is kept only when it is under 20. Example: a first failing row of 15
            // keeps topmost 14, while a first failing row of 25 gives 24, which resets to 0.
            if (topmost < 20)
            {
                g_cTop.nY = topmost;
            }
            else
            {
                topmost = 0;
                g_cTop.nY = 0;
            }
            int b;
            // Starts at h - 2 so that row r + 1 stays inside the image, and bottommost becomes the
            // lowest clean row before the first failing row found from the bottom.
            for (b = h - 2; b >= 0; b--)//scanr
            {
                if (!IsCleanRow(b))
                {
                    g_cBottom.nX = tmpDataX;
                    break;
                }
                bottommost = b;
            }
            // A bottom edge more than 20 rows above the image bottom is rejected. In that case
            // bottommost falls back to the last row, which g_cBottom.nY also records.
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
            int m;
            // Left and right use the column test with no range check. Their first failing row goes
            // into the g_c fields' nY.
            for (m = 1; m < w - 1; m++)//scanr
            {
                if (!IsCleanColumn(m))
                {
                    g_cLeft.nY = tmpDataY;
                    break;
                }
                leftmost = m;
            }
            g_cLeft.nX = leftmost;
            int n;
            for (n = w - 2; n >= 0; n--)//scanr
            {
                if (!IsCleanColumn(n))
                {
                    g_cRight.nY = tmpDataY;
                    break;
                }
                rightmost = n;
            }
            g_cRight.nX = rightmost;
            // The same width check as in the other crop methods: a near-empty or crossed span
            // resets leftmost to 0 and rightmost to w.
            if (leftmost > w / 2 && rightmost - leftmost < 8)
            {
                leftmost = 0;
            }
            if (rightmost < w / 2 && rightmost - leftmost < 8)
            {
                rightmost = w;
            }
            bmp.UnlockBits(inputData);
            return bmp;
        }
        #endregion
        #region CaculateCropPosColor
        /// <summary>
        /// CaculateCropPosColor
        /// </summary>
        public unsafe Bitmap CaculateCropPosColor(Bitmap bmp, int nthreshold, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            // Finds crop bounds by treating near-black rows and columns as background. The
            // nthreshold argument is overwritten with 50, and there is no range check on any edge
            // besides the shared width check.
            int w = bmp.Width;
            int h = bmp.Height;

            int tmpDataX = 0, tmpDataY = 0;
            nthreshold = 50;
            BitmapData inputData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr ptrFirstPixel = inputData.Scan0;
            Func<int, bool> IsLeftLighterR, IsTopLighterC;
            {
                byte* pdata = (byte*)(void*)ptrFirstPixel;
                // Returns true while no more than 3 pixels in row r have any channel above 50. On
                // the fourth such pixel it returns false and leaves that pixel's column in
                // tmpDataX. Example: a row of black border with three stray specks still passes.
                IsLeftLighterR = r =>
                {
                    int iPointNum = 0;
                    for (int i = 0; i < w; i++)
                    {
                        tmpDataX = i;
                        if (pdata[i * 3 + r * inputData.Stride] > nthreshold ||
                             pdata[i * 3 + r * inputData.Stride + 1] > nthreshold ||
                             pdata[i * 3 + r * inputData.Stride + 2] > nthreshold
                            )
                        {
                            iPointNum++;
                        }
                        if (iPointNum > 3)
                        {
                            tmpDataX = i;
                            return false;
                        }
                    }
                    return true;
                };
                // Column form of the same count, moving down column c; on the fourth bright pixel
                // it leaves that row in tmpDataY.
                IsTopLighterC = c =>
                {
                    int iPointNum = 0;
                    for (int j = 0; j < h; j++)
                    {
                        tmpDataY = j;
                        if (pdata[c * 3 + j * inputData.Stride] > nthreshold
                            || pdata[c * 3 + j * inputData.Stride + 1] > nthreshold
                            || pdata[c * 3 + j * inputData.Stride + 2] > nthreshold
                            )
                        {
                            iPointNum++;
                        }
                        if (iPointNum > 3)
                        {
                            tmpDataY = j;
                            return false;
                        }
                    }
                    return true;
                };
            }
            topmost = 0;
            bottommost = bmp.Height - 1;
            int k;

            // topmost is the last passing row before the first failing one from row 1 down, and
            // stays 0 if row 1 fails.
            for (k = 1; k < h - 1; k++)
            {
                if (!IsLeftLighterR(k))
                {
                    g_cTop.nX = tmpDataX;
                    break;
                }
                topmost = k;
            }
            g_cTop.nY = topmost;
            int b;
            // No neighbour row is read here, so the bottom scan can start at the last row, h - 1.
            for (b = h - 1; b >= 0; b--)//scanr
            {
                if (!IsLeftLighterR(b))
                {
                    g_cBottom.nX = tmpDataX;
                    break;
                }
                bottommost = b;
            }
            g_cBottom.nY = bottommost;
            leftmost = 0;
            rightmost = bmp.Width - 1;
            int m;
            for (m = 1; m < w - 1; m++)//scanr
            {

                if (!IsTopLighterC(m))
                {
                    g_cLeft.nY = tmpDataY;
                    break;
                }
                leftmost = m;
            }
            g_cLeft.nX = leftmost;
            int n;
            for (n = w - 1; n >= 0; n--)//scanr
            {

                if (!IsTopLighterC(n))
                {
                    g_cRight.nY = tmpDataY;
                    break;
                }
                rightmost = n;

            }
            g_cRight.nX = rightmost;
            // The same width check as in the other crop methods: a near-empty or crossed span
            // resets leftmost to 0 and rightmost to w.
            if (leftmost > w / 2 && rightmost - leftmost < 8)
            {
                leftmost = 0;
            }

            if (rightmost < w / 2 && rightmost - leftmost < 8)
            {
                rightmost = w;
            }
            bmp.UnlockBits(inputData);



            return bmp;
        }
        #endregion
        #region CaculateCropPosColorWithFilter
        /// <summary>
        /// 最大Scan统一的Crop处理
        /// </summary>
        public unsafe Bitmap CaculateCropPosColorWithFilter(Bitmap bmp, int nthreshold, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            // Finds crop bounds using only the blue byte, offset 0, of each pixel, and nthreshold
            // is used as passed. It writes no g_c fields. Edges that moved off the border are
            // pulled 3 pixels further inward.
            int w = bmp.Width;
            int h = bmp.Height;
            BitmapData inputData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr ptrFirstPixel = inputData.Scan0;
            Func<int, bool> IsLeftLighterR, IsTopLighterC;
            {
                byte* pdata = (byte*)(void*)ptrFirstPixel;

                // A row fails at once on any blue value above 200. Otherwise a blue above
                // nthreshold adds 1, and a blue within nthreshold that differs from the row above
                // by more than nthreshold adds 2. The row fails when the total passes 3, so two
                // jumps fail it, or four bright pixels.
                IsLeftLighterR = r =>
                {
                    int iPointNum = 0;
                    for (int i = 0; i < w; i++)
                    {
                        if (pdata[i * 3 + r * inputData.Stride] > 200)
                        {
                            return false;
                        }
                        if (pdata[i * 3 + r * inputData.Stride] > nthreshold)
                        {
                            iPointNum++;
                        }
                        else if (pdata[i * 3 + r * inputData.Stride] - pdata[i * 3 + (r - 1) * inputData.Stride] > nthreshold
                        || pdata[i * 3 + (r - 1) * inputData.Stride] - pdata[i * 3 + r * inputData.Stride] > nthreshold)
                        {
                            // Reads row r - 1, so every scan with this test starts no lower than
                            // row 1.
                            iPointNum += 2;
                        }

                        if (iPointNum > 3)
                        {
                            return false;
                        }
                    }
                    return true;
                };
                IsTopLighterC = c =>
                {
                    int iPointNum = 0;
                    for (int j = 0; j < h; j++)
                    {
                        if (pdata[c * 3 + j * inputData.Stride] > 200)
                        {
                            return false;
                        }
                        if (pdata[c * 3 + j * inputData.Stride] > nthreshold
                            )
                        {
                            iPointNum++;
                        }
                        else if (pdata[c * 3 + j * inputData.Stride] - pdata[(c - 1) * 3 + j * inputData.Stride] > nthreshold
                        || pdata[(c - 1) * 3 + j * inputData.Stride] - pdata[c * 3 + j * inputData.Stride] > nthreshold)
                        {
                            iPointNum += 2;
                        }

                        if (iPointNum > 3)
                        {
                            return false;
                        }
                    }
                    return true;
                };
            }
            // The scans keep the last passing row or column before the first failure, as in the
            // other crop methods.
            topmost = 0;
            bottommost = bmp.Height - 1;
            int k;
            for (k = 1; k < h - 1; k++)//scanr
            {
                if (!IsLeftLighterR(k))
                {
                    break;
                }
                topmost = k;
            }
            // The 3-pixel margin is added only when the edge moved. Example: rows 1 to 40 pass and
            // row 41 fails, so topmost becomes 43.
            if (topmost != 0)
            {
                topmost = topmost + 3;
            }
            int b;
            for (b = h - 1; b >= 1; b--)//scanr
            {
                if (!IsLeftLighterR(b))
                {
                    break;
                }
                bottommost = b;
            }
            // If the last row itself passes, bottommost stays h - 1 and no margin is applied.
            if (bottommost != h - 1)
            {
                bottommost = bottommost - 3;
            }
            leftmost = 0;
            rightmost = bmp.Width - 1;
            int m;
            for (m = 1; m < w - 1; m++)//scanr
            {
                // Column form: it fails at once on any blue above 200, reads column c - 1, and so
                // the scans stop at column 1.
                if (!IsTopLighterC(m))
                {
                    break;
                }
                leftmost = m;
            }
            // The same margin rule as for rows: leftmost moves 3 right and rightmost 3 left, only
            // when each moved off its border.
            if (leftmost != 0)
            {
                leftmost = leftmost + 3;
            }
            int n;
            for (n = w - 1; n >= 1; n--)//scanr
            {
                if (!IsTopLighterC(n))
                {
                    break;
                }
                rightmost = n;
            }
            if (rightmost != w - 1)
            {
                rightmost = rightmost - 3;
            }

            // The same width check as in the other crop methods: a near-empty or crossed span
            // resets leftmost to 0 and rightmost to w.
            if (leftmost > w / 2 && rightmost - leftmost < 8)
            {
                leftmost = 0;
            }

            if (rightmost < w / 2 && rightmost - leftmost < 8)
            {
                rightmost = w;
            }

            bmp.UnlockBits(inputData);
            return bmp;
        }
        #endregion

        /// <summary>
        /// Returns a reduced 24bpp copy whose shorter side is 640. It drops the leftmost 4 columns
        /// and the bottom 8 rows and keeps the aspect ratio of what remains.
        /// </summary>
        public Bitmap CreateSmallImage(Bitmap bmp)
        {
            try
            {
                int newWidth = 640;
                int newHeight = 640;

                // Images too small for that trim and size are copied unchanged. The result is
                // still a new Bitmap, so the caller can dispose it apart from the input.
                if (bmp.Width - 4 < newWidth || bmp.Height - 8 < newHeight)
                {
                    Bitmap plainBmp = new Bitmap(bmp);
                    return plainBmp;
                }

                // Example: 2004 x 1508 trims to 2000 x 1500, and newWidth = 2000 * 640 / 1500 =
                // 853 with integer division. Square trimmed sizes keep 640 x 640.
                if (bmp.Width > bmp.Height)
                {
                    newWidth = (bmp.Width - 4) * newHeight / (bmp.Height - 8);
                }
                else if (bmp.Width < bmp.Height)
                {
                    newHeight = (bmp.Height - 8) * newWidth / (bmp.Width - 4);
                }

                Bitmap newBmp = new Bitmap(newWidth, newHeight, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(newBmp))
                {
                    // The source rectangle starts at x 4 and y 0 and is Height - 8 tall, which is
                    // what removes the left 4 columns and the bottom 8 rows.
                    g.DrawImage(bmp, new Rectangle(0, 0, newWidth, newHeight), new Rectangle(4, 0, bmp.Width - 4, bmp.Height - 8), GraphicsUnit.Pixel);
                }

                return newBmp;
            }
            catch (OutOfMemoryException ee)
            {
                // On running out of memory the input bitmap itself is returned, so the result may
                // be the same object as the argument.
                System.Diagnostics.Debug.WriteLine(ee.ToString());
                return bmp;
            }
        }

        /// <summary>
        /// One parameter asking the encoder for an 8-bit colour depth; CreateLargeScaleImage passes
        /// it with the PNG codec when saving mode 1 images.
        /// </summary>
        public EncoderParameters GetEncoderParameters()
        {
            EncoderParameters myEncoderParameters = new EncoderParameters();
            EncoderParameter myColorDepthParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, (byte)8);
            myEncoderParameters.Param[0] = myColorDepthParameter;

            return myEncoderParameters;
        }

        /// <summary>
        /// Searches the installed GDI+ encoders for the one whose FormatID matches PNG, and returns
        /// null if none does.
        /// </summary>
        public ImageCodecInfo GetPngCodecInfo()
        {
            ImageCodecInfo[] myEncoders = ImageCodecInfo.GetImageEncoders();
            ImageCodecInfo png = null;

            foreach (var myEncoder in myEncoders)
            {
                if (myEncoder.FormatID == ImageFormat.Png.Guid)
                {
                    png = myEncoder;
                    break;
                }
            }

            return png;
        }
    }
}
