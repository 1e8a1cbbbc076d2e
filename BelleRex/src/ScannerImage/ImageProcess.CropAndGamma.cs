/*
 * Finds the content rectangle of a scanned page by walking inward from each edge until a row or
 * column stops looking like background, then crops a bitmap to that rectangle. It also provides a
 * brightness, contrast and gamma pass for 8-bit images and a batch enhancer for a folder. The
 * position finders return edges through ref parameters measured on the bitmap they were given. The
 * CropWhiteSpace variants take such edges, optionally map them onto a larger source through a size
 * ratio or the shared g_dbScaleRatio, widen the margins for the shared m_dbDeskewAngle, clamp the
 * rectangle and clone it. Most crop methods dispose the input they replace on success, but hand
 * back an uncropped bitmap when Clone throws, so callers must check which object they received
 * before disposing anything.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

namespace ScannerImage
{
    partial class ImageProcess
    {
        #region Main methods
        /// <summary>
        /// Scans a 24bpp view of bmp from each of the four edges and returns, through the ref
        /// parameters, the first rows and columns that hold content, each moved three pixels
        /// inward. It also stores sample points in g_cTop, g_cBottom, g_cLeft and g_cRight. The
        /// bitmap itself is returned unchanged.
        /// </summary>
        public unsafe Bitmap CaculateCropPosColorWithFilter6(Bitmap bmp,
                                                           int nthreshold,
                                                           ref int topmost,
                                                           ref int bottommost,
                                                           ref int leftmost,
                                                           ref int rightmost)
        {
            int w = bmp.Width;
            int h = bmp.Height;
            int nSquareThreshold = nthreshold;
            // The closures below capture and write these two values. Each holds the column or row
            // at which the most recent background test found content, and they feed the Y or X of
            // the g_c sample points.
            int nMaxLeftPix = 0, nMaxTopPix = 0;

            // The bitmap is locked as 24bpp so that every pixel takes three bytes and c * 3
            // reaches it. Only the first byte of each pixel is tested, which is blue in the GDI+
            // BGR layout. The lock must be released at the end before bmp is used again.
            BitmapData inputData =
                bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                                            ImageLockMode.ReadOnly,
                                            PixelFormat.Format24bppRgb);
            IntPtr input = inputData.Scan0;
            unsafe
            {
                byte* pdata = (byte*)input.ToPointer();

                // A row counts as content once its score passes 3. A pixel above nthreshold adds
                // 1, and a darker pixel that differs from the pixel in the row above by more than
                // nthreshold adds 2. For example, with nthreshold 40, the values 60, 70, 80, 90
                // score 1, 2, 3, 4, so the row is content at the fourth pixel.
                Func<int, bool> IsRowBackground = (r) =>
                {
                    int nIsHighContrast = 0;
                    for (int c = 0; c < w; c++)
                    {
                        // A single byte above 200 marks the row as content at once, regardless of
                        // the running score.
                        if (pdata[c * 3 + ((r) * inputData.Stride)] > 200)
                        {
                            nMaxLeftPix = c;
                            return false;
                        }
                        else if (pdata[c * 3 + ((r) * inputData.Stride)] > nthreshold)
                        {
                            nIsHighContrast++;
                        }
                        else
                        {
                            // This reads row r - 1, so r must be at least 1. Both row scans below
                            // start or stop at row 1 for that reason.
                            if (pdata[c * 3 + ((r) * inputData.Stride)] - pdata[c * 3 + ((r - 1) * inputData.Stride)] > nthreshold
                                || pdata[c * 3 + ((r - 1) * inputData.Stride)] - pdata[c * 3 + ((r) * inputData.Stride)] > nthreshold)
                            {
                                nIsHighContrast += 2;
                            }
                        }

                        // The test only looks at the score so far, so content near the left end of
                        // a row stops the loop early and sets nMaxLeftPix to a small column.
                        if (nIsHighContrast > 3)
                        {
                            nMaxLeftPix = c;
                            return false;
                        }
                    }
                    return true;
                };

                // This is the column version of the row test. The edge check compares each pixel
                // with the pixel in the column to its left, so c must be at least 1, and a byte
                // above 200 records the row in nMaxTopPix.
                Func<int, bool> IsColBackground = (c) =>
                {
                    int nIsHighContrast = 0;
                    for (int r = 0; r < h; r++)
                    {
                        if (pdata[c * 3 + ((r) * inputData.Stride)] > 200)
                        {
                            nMaxTopPix = r;
                            return false;
                        }
                        else if (pdata[c * 3 + ((r) * inputData.Stride)] > nthreshold)
                        {
                            nIsHighContrast++;
                        }
                        else
                        {
                            if (pdata[c * 3 + ((r) * inputData.Stride)] - pdata[(c - 1) * 3 + ((r) * inputData.Stride)] > nthreshold
                                || pdata[(c - 1) * 3 + ((r) * inputData.Stride)] - pdata[c * 3 + ((r) * inputData.Stride)] > nthreshold)
                            {
                                nIsHighContrast += 2;
                            }
                        }

                        if (nIsHighContrast > 3)
                        {
                            nMaxTopPix = r;
                            return false;
                        }
                    }
                    return true;
                };
                // These are the defaults used when the first scanned line already holds content.
                // Top stays at 0 and bottom stays at the last row before the three-pixel inset is
                // applied.
                topmost = 0;
                bottommost = bmp.Height - 1;

                // topmost ends on the last background row before content. If row 1 is already
                // content, it stays 0.
                for (int row = 1; row < h - 1; row++)
                {
                    if (!IsRowBackground(row))
                        break;
                    else
                        topmost = row;
                }

                // The edge is moved three rows further inward.
                topmost = topmost + 3;
                // nMaxLeftPix comes from the last IsRowBackground call that returned false. If the
                // scan ran off the end without finding content, the value is left over from an
                // earlier call or is still 0.
                g_cTop.nX = nMaxLeftPix;
                g_cTop.nY = topmost;

                // Unlike the top scan, which stops at h - 2, this one starts on the very last row.
                // It stops at row 1 so that the row r - 1 comparison stays in range.
                for (int row = h - 1; row >= 1; row--)
                {
                    if (!IsRowBackground(row))
                        break;
                    else
                        bottommost = row;
                }

                bottommost = bottommost - 3;
                g_cBottom.nX = nMaxLeftPix;
                g_cBottom.nY = bottommost;

                leftmost = 0;
                rightmost = bmp.Width - 1;

                // The column scans mirror the row scans, starting at column 1 so that the
                // left-neighbour comparison stays inside the row.
                for (int col = 1; col < w - 1; col++)
                {
                    if (!IsColBackground(col))
                        break;
                    else
                        leftmost = col;
                }

                leftmost = leftmost + 3;
                g_cLeft.nX = leftmost;
                g_cLeft.nY = nMaxTopPix;

                // The right scan starts on the last column and walks leftward until a column holds
                // content.
                for (int col = w - 1; col >= 1; col--)
                {
                    if (!IsColBackground(col))
                        break;
                    else
                        rightmost = col;
                }

                rightmost = rightmost - 3;
                g_cRight.nX = rightmost;
                g_cRight.nY = nMaxTopPix;

                // These two checks catch a page with no content found. In an all-background image
                // of width w, leftmost becomes (w - 2) + 3 = w + 1 and rightmost becomes 1 - 3 =
                // -2. The first check resets left to 0, and the second then sees -2 < w / 2 and
                // sets right to w. The result spans the full width, while top and bottom get no
                // such reset.
                if (leftmost > w / 2 && rightmost - leftmost < 8)
                    leftmost = 0;
                if (rightmost < w / 2 && rightmost - leftmost < 8)
                    rightmost = w;

            }

            // The result lives in the ref parameters and the g_c fields. The same bmp instance is
            // returned after unlocking.
            bmp.UnlockBits(inputData);
            return bmp;
        }

        /// <summary>
        /// Runs the same edge detection as CaculateCropPosColorWithFilter6, without recording
        /// sample points, and crops bmp to the result. On success the input is disposed and the
        /// crop is returned. If Clone throws, the input is returned undisposed.
        /// </summary>
        public unsafe Bitmap CaculateAndCropImageDirectory(Bitmap bmp, int nthreshold)
        {
            int w = bmp.Width;
            int h = bmp.Height;
            int nSquareThreshold = nthreshold;
            int nTop, nBottom, nLeft, nRight;
            nTop = nBottom = nLeft = nRight = 0;

            BitmapData inputData =
                bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                                            ImageLockMode.ReadOnly,
                                            PixelFormat.Format24bppRgb);
            IntPtr input = inputData.Scan0;
            unsafe
            {
                byte* pdata = (byte*)input.ToPointer();

                // These tests follow the same scoring rules as in CaculateCropPosColorWithFilter6:
                // a byte above 200 marks content at once, and a score above 3 also marks content.
                Func<int, bool> IsRowBackground = (r) =>
                {
                    int nIsHighContrast = 0;
                    for (int c = 0; c < w; c++)
                    {
                        if (pdata[c * 3 + ((r) * inputData.Stride)] > 200)
                            return false;
                        else if (pdata[c * 3 + ((r) * inputData.Stride)] > nthreshold)
                        {
                            nIsHighContrast++;
                        }
                        else
                        {
                            if (pdata[c * 3 + ((r) * inputData.Stride)] - pdata[c * 3 + ((r - 1) * inputData.Stride)] > nthreshold
                                || pdata[c * 3 + ((r - 1) * inputData.Stride)] - pdata[c * 3 + ((r) * inputData.Stride)] > nthreshold)
                            {
                                nIsHighContrast += 2;
                            }
                        }

                        if (nIsHighContrast > 3)
                            return false;
                    }
                    return true;
                };

                Func<int, bool> IsColBackground = (c) =>
                {
                    int nIsHighContrast = 0;
                    for (int r = 0; r < h; r++)
                    {
                        if (pdata[c * 3 + ((r) * inputData.Stride)] > 200)
                            return false;
                        else if (pdata[c * 3 + ((r) * inputData.Stride)] > nthreshold)
                        {
                            nIsHighContrast++;
                        }
                        else
                        {
                            if (pdata[c * 3 + ((r) * inputData.Stride)] - pdata[(c - 1) * 3 + ((r) * inputData.Stride)] > nthreshold
                                || pdata[(c - 1) * 3 + ((r) * inputData.Stride)] - pdata[c * 3 + ((r) * inputData.Stride)] > nthreshold)
                            {
                                nIsHighContrast += 2;
                            }
                        }

                        if (nIsHighContrast > 3)
                            return false;
                    }
                    return true;
                };
                nTop = 0;
                nBottom = bmp.Height - 1;
                // The scans and three-pixel insets match CaculateCropPosColorWithFilter6 step for
                // step.
                for (int row = 1; row < h - 1; row++)
                {
                    if (!IsRowBackground(row))
                        break;
                    else
                        nTop = row;
                }

                nTop = nTop + 3;
                for (int row = h - 1; row >= 1; row--)
                {
                    if (!IsRowBackground(row))
                        break;
                    else
                        nBottom = row;
                }

                nBottom = nBottom - 3;
                nLeft = 0;
                nRight = bmp.Width - 1;

                for (int col = 1; col < w - 1; col++)
                {
                    if (!IsColBackground(col))
                        break;
                    else
                        nLeft = col;
                }

                nLeft = nLeft + 3;
                for (int col = w - 1; col >= 1; col--)
                {
                    if (!IsColBackground(col))
                        break;
                    else
                        nRight = col;
                }

                nRight = nRight - 3;
                // Only the horizontal edges get the empty-page fallback. An all-background image
                // still gives nTop = h + 1 and nBottom = -2.
                if (nLeft > w / 2 && nRight - nLeft < 8)
                    nLeft = 0;
                if (nRight < w / 2 && nRight - nLeft < 8)
                    nRight = w;

            }
            // The bits must be unlocked before Clone reads the bitmap.
            bmp.UnlockBits(inputData);

            // The right and bottom edges act as exclusive limits. For example, nLeft 3 and nRight
            // 97 give a crop 94 columns wide.
            int nWidth = nRight - nLeft;
            int nHeight = nBottom - nTop;

            try
            {
                // A negative or out-of-range rectangle makes Clone throw. In the all-background
                // case, height = -2 - (h + 1) is negative, so the catch below returns the
                // uncropped input.
                Bitmap tempImg = (Bitmap)(bmp.Clone(new Rectangle((int)((nLeft)), (int)((nTop)), (int)(nWidth), (int)(nHeight)), bmp.PixelFormat));
                bmp.Dispose();
                return tempImg;
            }
            catch (Exception)
            {
                return (Bitmap)bmp;
            }

        }
        #endregion

        #region Crop sub-methods

        /// <summary>
        /// Finds edges by averaging R, G and B along each row or column with GetPixel, scanning
        /// inward from a 10-pixel margin. A line counts as background only while all three averages
        /// are below the threshold. The bitmap is returned unchanged, and the edges come back
        /// through the ref parameters.
        /// </summary>
        public Bitmap CaculateCropPosBW(Bitmap bmp,
                                        int nthreshold,
                                        ref int topmost,
                                        ref int bottommost,
                                        ref int leftmost,
                                        ref int rightmost)
        {

            int width = bmp.Width;
            int height = bmp.Height;
            int threshold = nthreshold;

            uint avgR, avgG, avgB;

            avgR = avgG = avgB = 0;

            // Each pixel's channels are added to the captured avgR, avgG and avgB, and then
            // divided by the width with integer division. These three variables are shared by both
            // closures.
            Func<int, bool> IsRowBackground = (r) =>
            {
                int nIsHighContrast = 0;
                for (int c = 0; c < width; c++)
                {
                    avgR += bmp.GetPixel(c, r).R;
                    avgG += bmp.GetPixel(c, r).G;
                    avgB += bmp.GetPixel(c, r).B;

                }
                avgR /= (uint)width;
                avgG /= (uint)width;
                avgB /= (uint)width;
                // Every tested row writes one line to the console, so large images produce a lot
                // of output.
                Console.WriteLine("Row" + r + " Avg.R = " + avgR + ", Avg.G = " + avgG + ", Avg.B = " + avgB);
                if (avgR < threshold && avgG < threshold && avgB < threshold)
                    return true;
                else
                    return false;
            };

            Func<int, bool> IsColBackground = (c) =>
            {
                // The column test clears the shared sums before adding up the column.
                avgR = avgG = avgB = 0;
                for (int r = 0; r < height; r++)
                {
                    avgR += bmp.GetPixel(c, r).R;
                    avgG += bmp.GetPixel(c, r).G;
                    avgB += bmp.GetPixel(c, r).B;

                }
                avgR /= (uint)height;
                avgG /= (uint)height;
                avgB /= (uint)height;
                Console.WriteLine("Column" + c + " Avg.R = " + avgR + ", Avg.G = " + avgG + ", Avg.B = " + avgB);
                if (avgR < threshold && avgG < threshold && avgB < threshold)
                    return true;
                else
                    return false;
            };

            topmost = 0;
            // Unlike the colour finder, the default bottom here is bmp.Height rather than the last
            // row index. The default right edge is likewise bmp.Width.
            bottommost = bmp.Height;
            // The scan covers rows 10 to height - 12. topmost stays 0 when row 10 already holds
            // content.
            for (int r = 10; r < (height - 11); r++)
            {

                if (!IsRowBackground(r)) break;
                topmost = r;
            }

            for (int r = (height - 11); r >= 10; r--)
            {

                if (!IsRowBackground(r)) break;
                bottommost = r;
            }

            leftmost = 0;
            rightmost = bmp.Width;
            for (int c = 10; c < (width - 11); c++)
            {
                if (!IsColBackground(c)) break;
                leftmost = c;
            }
            // This loop walks columns, despite the variable being named r.
            for (int r = (width - 11); r >= 10; r--)
            {
                if (!IsColBackground(r)) break;
                rightmost = r;
            }

            // Nothing is cropped here. The caller uses the ref edges with one of the crop methods.
            return bmp;

        }

        /// <summary>
        /// Maps edges found on bmp onto srcBmp by the ratio of their sizes, adjusts for the deskew
        /// angle, clamps the rectangle and clones it from srcBmp. On success both bitmaps are
        /// disposed and only the crop survives.
        /// </summary>
        public Bitmap CropWhiteSpace(Bitmap bmp, Bitmap srcBmp,
                                   int topmost,
                                   int bottommost,
                                   int leftmost,
                                   int rightmost
                                    )
        {


            // The multiply comes before the integer divide so that precision is kept. For example,
            // bmp width 500 and srcBmp width 2004 turn left 10 into (13 * 2000) / 500 = 52, which
            // the +4 below makes 56, and turn right 490 into 487 * 2000 / 500 = 1948.
            leftmost = (leftmost + 3) * (srcBmp.Width - 4) / (bmp.Width);
            rightmost = (rightmost - 3) * (srcBmp.Width - 4) / (bmp.Width);
            topmost = topmost * (srcBmp.Height - 8) / (bmp.Height);
            // A bottom edge left at the last row of bmp maps to the full source height instead of
            // being scaled.
            if (bottommost == bmp.Height - 1)
                bottommost = srcBmp.Height;
            else
                bottommost = bottommost * (srcBmp.Height - 8) / (bmp.Height);

            leftmost += 4;

            int width = rightmost - leftmost;
            double dSkewAngle = 0;
            int nShift = 0;
            // Only the size of m_dbDeskewAngle matters. Degrees are converted to radians, and the
            // sign is dropped.
            if (m_dbDeskewAngle > 0)
                dSkewAngle = m_dbDeskewAngle * Math.PI / 180;
            else
                dSkewAngle = (0 - m_dbDeskewAngle) * Math.PI / 180;

            // nShift is how far a skewed line drifts vertically across the crop width. For
            // example, an angle of 1 degree with rightmost 2000 gives 2000 * tan(0.01745) = 34.9,
            // so nShift is 34. The top margin then becomes at least 34, and the bottom is pulled
            // up so that at least 8 + 34 rows remain below it.
            nShift = (int)(rightmost * Math.Tan(dSkewAngle));
            if (nShift > topmost)
                topmost = nShift;
            if (nShift > srcBmp.Height - 8 - bottommost)
                bottommost = srcBmp.Height - 8 - nShift;

            int height = bottommost - topmost;
            // A 1bpp crop width is rounded up to a whole number of bytes. For example, width 61
            // gives ((60 >> 3) + 1) << 3 = 64, and if that runs past the source edge it drops back
            // to 56.
            if (srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)
            {
                width = ((width - 1) >> 3) + 1;
                width = width << 3;
                if (leftmost + width > srcBmp.Width)
                    width = width - 8;
            }
            // Widths of 7 or less are treated as a failed detection, and the full source width is
            // used instead.
            if (width <= 7)
            {
                leftmost = 0;
                width = srcBmp.Width;
            }
            else
            {
                // A crop that would run past the right edge is slid left rather than narrowed.
                if (leftmost + width > srcBmp.Width)
                    leftmost = srcBmp.Width - width;
            }

            // Heights of 7 or less likewise fall back to the full height. Too tall a crop is slid
            // up to fit.
            if (height <= 7)
            {
                topmost = 0;
                height = srcBmp.Height;
            }
            else
            {
                if (topmost + height > srcBmp.Height)
                    topmost = srcBmp.Height - height;
            }

            try
            {
                System.Diagnostics.Debug.WriteLine("LeftSide = " + leftmost + ", SourceBMP width = " + srcBmp.Width + ", Taraget BMP width = " + width);
                // The clone has the source pixel format, so the 1bpp byte rounding above carries
                // through. Both inputs are released once the crop exists.
                Bitmap tempImg = (Bitmap)(srcBmp.Clone(new Rectangle((int)((leftmost)), (int)((topmost)), (int)(width), (int)(height)), srcBmp.PixelFormat));
                bmp.Dispose();
                srcBmp.Dispose();
                return tempImg;
            }
            catch (OutOfMemoryException ex)
            {
                // On out-of-memory only bmp is disposed. srcBmp is returned uncropped and still
                // owned by the caller.
                System.Diagnostics.Debug.WriteLine(ex.ToString());

                bmp.Dispose();
                return (Bitmap)srcBmp;
            }
            catch (Exception ex)
            {
                // Any other failure shows the exception in a message box and also returns srcBmp
                // uncropped.
                MessageBox.Show(ex.ToString());
                bmp.Dispose();

                return (Bitmap)srcBmp;
            }

        }

        /// <summary>
        /// A variant that crops the m_srcBmp field instead of a passed-in source. It applies no
        /// three-pixel inset and no deskew margin.
        /// </summary>
        private Bitmap CropWhiteSpace(Bitmap bmp,
                                   int topmost,
                                   int bottommost,
                                   int leftmost,
                                   int rightmost
                                    )
        {


            // Same size-ratio mapping as the public overload, but without the ±3 adjustment before
            // scaling. The +4 shift below still applies.
            leftmost = (leftmost) * (m_srcBmp.Width - 4) / (bmp.Width);
            rightmost = (rightmost) * (m_srcBmp.Width - 4) / (bmp.Width);
            topmost = topmost * (m_srcBmp.Height - 8) / (bmp.Height);
            if (bottommost == bmp.Height - 1)
                bottommost = m_srcBmp.Height;
            else
                bottommost = bottommost * (m_srcBmp.Height - 8) / (bmp.Height);

            leftmost += 4;

            // Width and height come straight from the mapped edges. There is no nShift adjustment
            // here.
            int width = rightmost - leftmost;
            int height = bottommost - topmost;
            if (m_srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)
            {
                width = ((width - 1) >> 3) + 1;
                width = width << 3;
                if (leftmost + width > m_srcBmp.Width)
                    width = width - 8;
            }
            if (width <= 7)
            {
                leftmost = 0;
                width = m_srcBmp.Width;
            }
            else
            {
                if (leftmost + width > m_srcBmp.Width)
                    leftmost = m_srcBmp.Width - width;
            }

            if (height <= 7)
            {
                topmost = 0;
                height = m_srcBmp.Height;
            }
            else
            {
                if (topmost + height > m_srcBmp.Height)
                    topmost = m_srcBmp.Height - height;
            }

            try
            {
                // Only bmp is disposed. m_srcBmp stays alive because the field still refers to it.
                Bitmap tempImg = (Bitmap)(m_srcBmp.Clone(new Rectangle((int)((leftmost)), (int)((topmost)), (int)(width), (int)(height)), m_srcBmp.PixelFormat));
                bmp.Dispose();
                return tempImg;
            }
            catch (OutOfMemoryException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                // On failure the field's own instance is returned, so disposing the result also
                // disposes m_srcBmp.
                return (Bitmap)m_srcBmp;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return (Bitmap)m_srcBmp;
            }

        }

        /// <summary>
        /// Scales edges by g_dbScaleRatio instead of by bitmap sizes, then applies the same deskew
        /// margin, byte rounding and clamping as CropWhiteSpace. The source is disposed only when
        /// the crop succeeds.
        /// </summary>
        public Bitmap CropWhiteSpaceWithRatioAndSkewAngle(Bitmap srcBmp,
                                                                int topmost,
                                                                int bottommost,
                                                                int leftmost,
                                                                int rightmost
                                                         )
        {


            // Each edge is moved three pixels inward, then scaled and truncated by the int cast.
            // For example, a ratio of 4.0 turns left 10 into 52, right 490 into 1948, top 10 into
            // 52 and bottom 690 into 2748.
            leftmost = (int)((leftmost + 3) * g_dbScaleRatio);
            rightmost = (int)((rightmost - 3) * g_dbScaleRatio);
            topmost = (int)((topmost + 3) * g_dbScaleRatio);
            bottommost = (int)((bottommost - 3) * g_dbScaleRatio);
            System.Diagnostics.Debug.WriteLine(" > Enter CropWhiteSpaceWithRatio...");
            System.Diagnostics.Debug.WriteLine("g_dbScaleRatio = {0}", g_dbScaleRatio);
            System.Diagnostics.Debug.WriteLine("topmost ={0}, bottommost = {1}, leftmost = {2}, rightmost = {3}",
                                                topmost, bottommost, leftmost, rightmost);
            int width = rightmost - leftmost;
            double dSkewAngle = 0;
            int nShift = 0;
            if (m_dbDeskewAngle > 0)
                dSkewAngle = m_dbDeskewAngle * Math.PI / 180;
            else
                dSkewAngle = (0 - m_dbDeskewAngle) * Math.PI / 180;

            // The vertical drift is worked out as in CropWhiteSpace, from the scaled right edge
            // and the absolute deskew angle.
            nShift = (int)(rightmost * Math.Tan(dSkewAngle));
            if (nShift > topmost)
                topmost = nShift;
            if (nShift > srcBmp.Height - 8 - bottommost)
                bottommost = srcBmp.Height - 8 - nShift;

            int height = bottommost - topmost;
            if (srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)
            {
                width = ((width - 1) >> 3) + 1;
                width = width << 3;
                if (leftmost + width > srcBmp.Width)
                    width = width - 8;
            }
            if (width <= 7)
            {
                leftmost = 0;
                width = srcBmp.Width;
            }
            else
            {
                if (leftmost + width > srcBmp.Width)
                    leftmost = srcBmp.Width - width;
            }

            if (height <= 7)
            {
                topmost = 0;
                height = srcBmp.Height;
            }
            else
            {
                if (topmost + height > srcBmp.Height)
                    topmost = srcBmp.Height - height;
            }

            try
            {
                System.Diagnostics.Debug.WriteLine("LeftSide = " + leftmost + ", SourceBMP width = " + srcBmp.Width + ", Taraget BMP width = " + width);
                Bitmap tempImg = (Bitmap)(srcBmp.Clone(new Rectangle((int)((leftmost)), (int)((topmost)), (int)(width), (int)(height)), srcBmp.PixelFormat));
                // The source is replaced by the crop and released.
                srcBmp.Dispose();
                return tempImg;
            }
            catch (OutOfMemoryException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                // On failure srcBmp comes back undisposed and uncropped, so the caller still owns
                // it.
                return (Bitmap)srcBmp;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return (Bitmap)srcBmp;
            }

        }

        /// <summary>
        /// This body repeats CropWhiteSpaceWithRatioAndSkewAngle line for line, so a change made to
        /// one is not picked up by the other.
        /// </summary>
        public Bitmap CropWhiteSpaceWithRatioAndSkewAngle2(Bitmap srcBmp,
                                                          int topmost,
                                                          int bottommost,
                                                          int leftmost,
                                                          int rightmost
                                                   )
        {


            // The ±3 inset and g_dbScaleRatio scaling match the first skew variant.
            leftmost = (int)((leftmost + 3) * g_dbScaleRatio);
            rightmost = (int)((rightmost - 3) * g_dbScaleRatio);
            topmost = (int)((topmost + 3) * g_dbScaleRatio);
            bottommost = (int)((bottommost - 3) * g_dbScaleRatio);
            System.Diagnostics.Debug.WriteLine(" > Enter CropWhiteSpaceWithRatio...");
            System.Diagnostics.Debug.WriteLine("g_dbScaleRatio = {0}", g_dbScaleRatio);
            System.Diagnostics.Debug.WriteLine("topmost ={0}, bottommost = {1}, leftmost = {2}, rightmost = {3}",
                                                topmost, bottommost, leftmost, rightmost);
            int width = rightmost - leftmost;
            double dSkewAngle = 0;
            int nShift = 0;
            if (m_dbDeskewAngle > 0)
                dSkewAngle = m_dbDeskewAngle * Math.PI / 180;
            else
                dSkewAngle = (0 - m_dbDeskewAngle) * Math.PI / 180;

            nShift = (int)(rightmost * Math.Tan(dSkewAngle));
            if (nShift > topmost)
                topmost = nShift;
            if (nShift > srcBmp.Height - 8 - bottommost)
                bottommost = srcBmp.Height - 8 - nShift;

            int height = bottommost - topmost;
            if (srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)
            {
                width = ((width - 1) >> 3) + 1;
                width = width << 3;
                if (leftmost + width > srcBmp.Width)
                    width = width - 8;
            }
            if (width <= 7)
            {
                leftmost = 0;
                width = srcBmp.Width;
            }
            else
            {
                if (leftmost + width > srcBmp.Width)
                    leftmost = srcBmp.Width - width;
            }

            if (height <= 7)
            {
                topmost = 0;
                height = srcBmp.Height;
            }
            else
            {
                if (topmost + height > srcBmp.Height)
                    topmost = srcBmp.Height - height;
            }

            try
            {
                System.Diagnostics.Debug.WriteLine("LeftSide = " + leftmost + ", SourceBMP width = " + srcBmp.Width + ", Taraget BMP width = " + width);
                Bitmap tempImg = (Bitmap)(srcBmp.Clone(new Rectangle((int)((leftmost)), (int)((topmost)), (int)(width), (int)(height)), srcBmp.PixelFormat));
                srcBmp.Dispose();
                return tempImg;
            }
            catch (OutOfMemoryException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                return (Bitmap)srcBmp;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return (Bitmap)srcBmp;
            }

        }
        /// <summary>
        /// Scales edges by g_dbScaleRatio with the three-pixel inset, rounds 1bpp widths to whole
        /// bytes and clamps, but adds no deskew margin.
        /// </summary>
        public Bitmap CropWhiteSpaceWithRatio(Bitmap srcBmp,
                                      int topmost,
                                      int bottommost,
                                      int leftmost,
                                      int rightmost
                                )
        {


            leftmost = (int)((leftmost + 3) * g_dbScaleRatio);
            rightmost = (int)((rightmost - 3) * g_dbScaleRatio);
            topmost = (int)((topmost + 3) * g_dbScaleRatio);
            bottommost = (int)((bottommost - 3) * g_dbScaleRatio);
            System.Diagnostics.Debug.WriteLine(" > Enter CropWhiteSpaceWithRatio...");
            System.Diagnostics.Debug.WriteLine("g_dbScaleRatio = {0}", g_dbScaleRatio);
            System.Diagnostics.Debug.WriteLine("topmost ={0}, bottommost = {1}, leftmost = {2}, rightmost = {3}",
                                                topmost, bottommost, leftmost, rightmost);
            int width = rightmost - leftmost;
            // Without the skew step, the scaled top and bottom are used directly as the crop
            // height.
            int height = bottommost - topmost;
            if (srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)
            {
                width = ((width - 1) >> 3) + 1;
                width = width << 3;
                if (leftmost + width > srcBmp.Width)
                    width = width - 8;
            }
            if (width <= 7)
            {
                leftmost = 0;
                width = srcBmp.Width;
            }
            else
            {
                if (leftmost + width > srcBmp.Width)
                    leftmost = srcBmp.Width - width;
            }

            if (height <= 7)
            {
                topmost = 0;
                height = srcBmp.Height;
            }
            else
            {
                if (topmost + height > srcBmp.Height)
                    topmost = srcBmp.Height - height;
            }

            try
            {
                System.Diagnostics.Debug.WriteLine("LeftSide = " + leftmost + ", SourceBMP width = " + srcBmp.Width + ", Taraget BMP width = " + width);
                // On success the source is disposed. Both catch blocks return it undisposed.
                Bitmap tempImg = (Bitmap)(srcBmp.Clone(new Rectangle((int)((leftmost)), (int)((topmost)), (int)(width), (int)(height)), srcBmp.PixelFormat));
                srcBmp.Dispose();
                return tempImg;
            }
            catch (OutOfMemoryException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                return (Bitmap)srcBmp;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return (Bitmap)srcBmp;
            }

        }

        /// <summary>
        /// Clones the given rectangle with no scaling, rounding or clamping. Neither the input nor
        /// the output is disposed here, so the caller owns both.
        /// </summary>
        public Bitmap CropWhiteSpaceDirectory(Bitmap bmp,
                           int topmost,
                           int bottommost,
                           int leftmost,
                           int rightmost
                            )
        {

            // Right and bottom act as exclusive limits. An edge pair in the wrong order gives a
            // negative size, and Clone then throws.
            int width = rightmost - leftmost;
            int height = bottommost - topmost;

            try
            {
                Bitmap tempImg = (Bitmap)(bmp.Clone(new Rectangle((int)((leftmost)), (int)((topmost)), (int)(width), (int)(height)), bmp.PixelFormat));
                return tempImg;
            }
            catch (OutOfMemoryException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                // On failure the same instance that was passed in is returned, so the caller must
                // not dispose it twice.
                return (Bitmap)bmp;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return (Bitmap)bmp;
            }

        }
        #endregion

        #region Image Output and Image Clour Enhance

        /// <summary>
        /// Processes every .jpg and .bmp file directly inside strSrcFilePath, passing images that
        /// are not 1bpp through ContrastAndBrightnessAndGamma. The results are saved as JPEG under
        /// strDesFilePath with the original file name.
        /// </summary>
        public void ImageEnhance(string strSrcFilePath, string strDesFilePath)
        {
            try
            {
                int nBrightness = 0;
                int nContrast = 0;
                double dGamma = 1.0;
                MemoryStream ms;
                Bitmap srcImg;
                DirectoryInfo theFolder = new DirectoryInfo(strSrcFilePath);

                var extensions = new[] { ".jpg", ".bmp" };
                // The extension is lower-cased before matching, so .JPG and .Bmp are also picked
                // up. EnumerateFiles does not look into subfolders.
                var files = theFolder.EnumerateFiles().Where(f => extensions.Contains(f.Extension.ToLower())).ToArray();
                foreach (FileInfo obj in files)
                {
                    // The whole file is read into memory so the file itself is not held open. GDI+
                    // needs the stream to stay open while the bitmap is in use, which is why ms is
                    // closed only after the save.
                    ms = new MemoryStream(File.ReadAllBytes(obj.FullName));
                    srcImg = new Bitmap(ms);

                    // 1bpp images are skipped, and no output file is written for them.
                    if (srcImg.PixelFormat != PixelFormat.Format1bppIndexed)
                    {

                        Bitmap tempImg;

                        Console.WriteLine(obj.FullName + ":ContrastAndBrightnessAndGamma..." + DateTime.Now.ToString("HHmmss") + "-" + DateTime.Now.Millisecond);


                        // Brightness 0, contrast 0 and gamma 1.0 are passed to
                        // ContrastAndBrightnessAndGamma.
                        tempImg = ContrastAndBrightnessAndGamma(srcImg, nBrightness, nContrast, dGamma);


                        Console.WriteLine(obj.FullName + ": ContrastAndBrightnessAndGamma...end " + DateTime.Now.ToString("HHmmss") + "-" + DateTime.Now.Millisecond);
                        // The destination is a plain string join, so strDesFilePath needs a
                        // trailing separator. A .bmp name keeps its extension even though the data
                        // is JPEG.
                        tempImg.Save(strDesFilePath + obj.Name, System.Drawing.Imaging.ImageFormat.Jpeg);

                    }
                    ms.Close();
                    ms.Dispose();

                }
            }
            catch (Exception ex)
            {
                // One failing file ends the whole batch, because the catch is outside the loop.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Fills a lookup table that applies brightness and then contrast to each index, clamped to
        /// 0 to 255.
        /// </summary>
        private void GenerateGammaCode(ref Byte[] tarGamma, int nContrast, int nBrightness)
        {
            double pixel = 0;
            // The contrast factor is ((127 + nContrast) / 127) squared. A contrast of 0 gives 1,
            // and 127 gives 4.
            double gamma = Math.Pow((127.0 + nContrast) / 127.0, 2);

            // The table is filled up to NS_LANGUAGE_LATIN entries, so tarGamma must be at least
            // that long.
            for (int i = 0; i < NS_LANGUAGE_LATIN; ++i)
            {
                // Brightness is added first, then the value is stretched around mid-grey. For
                // example, with contrast 0 and brightness 10, index 100 maps to 110. With contrast
                // 127 and brightness 0, index 64 gives ((0.251 - 0.5) * 4 + 0.5) * 255 < 0, which
                // clamps to 0.
                pixel = (((i + nBrightness) / (255.0) - 0.5) * gamma + 0.5) * 255;
                if (pixel > 255)
                    pixel = 255;
                else if (pixel < 0)
                    pixel = 0;

                // The cast drops the fraction, so 109.9 is stored as 109.
                tarGamma[i] = (byte)pixel;
            }
        }

        /// <summary>
        /// Applies a gamma lookup, then brightness, then contrast to every byte of an 8bpp indexed
        /// image, and returns a new 8bpp bitmap. threshold is used as the contrast amount.
        /// </summary>
        public Bitmap ContrastAndBrightnessAndGammaGray(Bitmap sourceBitmap, int threshold, int brightness,
                                                 double dGamma)
        {


            try
            {

                // 获取Bitmap数据
                BitmapData bitmapData = sourceBitmap.LockBits(
                                           new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                                           ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                // The buffer covers whole strides, so the padding bytes at the end of each row are
                // transformed too.
                byte[] pixelBuffer = new byte[bitmapData.Stride * bitmapData.Height];
                Marshal.Copy(bitmapData.Scan0, pixelBuffer, 0, pixelBuffer.Length);
                sourceBitmap.UnlockBits(bitmapData);

                double gamma = 1.8;
                gamma = dGamma;
                byte[] gammaRedValues;
                // Pixel bytes are used directly as indexes into this table, so it must have at
                // least 256 entries.
                gammaRedValues = CreateGammaArray(gamma);

                // 计算对比度
                double contrastLevel = Math.Pow((127.0 + threshold) / 127.0, 2);
                double pixel = 0;
                // Each byte goes through gamma, then +brightness, then contrast around mid-grey,
                // clamped to 0 to 255. For example, with threshold 0 and brightness 20, a byte the
                // gamma table maps to 100 becomes 120.
                for (int i = 0; i < pixelBuffer.Length; ++i)
                {
                    pixel = (((gammaRedValues[pixelBuffer[i]] + brightness) / (255.0) - 0.5) * contrastLevel + 0.5) * 255;


                    if (pixel > 255)
                        pixel = 255;
                    else if (pixel < 0)
                        pixel = 0;
                    pixelBuffer[i] = (byte)pixel;

                }

                // The result has the same width and format as the source, so its stride matches
                // and the buffer can be copied back in one block.
                Bitmap resultBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format8bppIndexed);
                BitmapData resultData = resultBitmap.LockBits(new Rectangle(0, 0, resultBitmap.Width, resultBitmap.Height),
                                                              ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);
                resultBitmap.UnlockBits(resultData);


                // On success the source is released and only the new bitmap survives.
                sourceBitmap.Dispose();
                return resultBitmap;
            }
            catch (Exception)
            {
                // Any failure returns the source unchanged and undisposed.
                return sourceBitmap;
            }


        }

        #endregion
    }
}
