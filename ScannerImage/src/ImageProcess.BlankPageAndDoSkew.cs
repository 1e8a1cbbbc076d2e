/*
 * Decides whether a scanned page is blank from the spread of its pixel values, and straightens a
 * tilted scan. Both GetStdDev overloads trim one sixteenth of the width and height from each side,
 * then compute a standard deviation over the inner pixels, and the IsBlankPage overloads compare
 * that value with a fixed or selectable limit. GetSkewAngleOnBlackBorder measures tilt from the
 * dark border around the page and stores it in m_dbDeskewAngle. The three DoSkew methods read that
 * field, so the angle must be measured first on the same instance. Each DoSkew method rotates the
 * image onto a larger canvas and disposes the input when it succeeds.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ScannerImage
{
    partial class ImageProcess
    {
        /// <summary>
        /// Blank test on a file: takes the packed-color deviation from GetStdDev(string) and stores
        /// it in m_dbStdDev as a side effect before comparing.
        /// </summary>
        public bool IsBlankPage(string strFilename)
        {
            double dbStdDev = GetStdDev(strFilename);
            m_dbStdDev = dbStdDev;

            // The limit 100000 is on the scale of the packed integer color values built in
            // GetStdDev(string), which run from 0 to 16777215, not on the 0 to 2550 scale of the
            // Bitmap overload.
            return dbStdDev < 100000;
        }
        /// <summary>
        /// Loads the file, crops the border, scales the crop to at most 640 pixels wide, brightens
        /// it, and returns the standard deviation of each pixel's three bytes packed into one
        /// integer. The mean and deviation are updated after every pixel, and only the value after
        /// the last pixel is returned.
        /// </summary>
        public unsafe double GetStdDev(string strFilename)
        {
            double dbStdDev = 0;
            double dbMean0 = 0;
            double dbMean1 = 0;
            double nSubValue = 0;

            using (Bitmap bmpOriginal = new Bitmap(strFilename))
            {
                int w = bmpOriginal.Width;
                int h = bmpOriginal.Height;
                // w >> 4 is w / 16 rounded down, trimmed from each side; e.g. a 1700 x 2200 scan
                // loses 106 columns and 137 rows per side, leaving 1488 x 1926.
                int nExcludeBorderWidth = w >> 4, nExcludeBorderHeight = h >> 4;
                int nW = w - nExcludeBorderWidth * 2, nH = h - nExcludeBorderHeight * 2;

                PixelFormat pf = System.Drawing.Imaging.PixelFormat.Undefined;
                // Copies only the inner rectangle, so the outer band never enters the statistics.
                Bitmap bmpOriginalALL = bmpOriginal.Clone(new Rectangle(nExcludeBorderWidth, nExcludeBorderHeight, nW, nH), pf);

                int nWidthNew = 0;
                if (nW > 640)
                    nWidthNew = 640;
                else
                    nWidthNew = nW;
                // Height keeps the crop's aspect ratio with integer division; e.g. 1488 x 1926
                // becomes 640 x 828, while a crop narrower than 640 keeps its size.
                int nHeightNew = nWidthNew * nH / nW;

                Bitmap bmp1 = new Bitmap(bmpOriginalALL, nWidthNew, nHeightNew);
                // The new Bitmap is 24 bits per pixel to match the loop below, which steps 3 bytes
                // per pixel and takes the row padding as Stride minus Width * 3.
                Bitmap bmpPixel = new Bitmap(bmp1.Width, bmp1.Height, PixelFormat.Format24bppRgb);

                // Draws the scaled crop into the 24-bit bitmap while adding about 100 of 255
                // levels to each channel, so channels above about 155 saturate at 255; only this
                // brightened copy is measured.
                AdjustBrightness(bmpPixel, bmp1, 100);

                //get bitmap pixel values
                BitmapData data1 = bmpPixel.LockBits(
                    new Rectangle(0, 0, bmpPixel.Width, bmpPixel.Height),
                    ImageLockMode.ReadOnly, bmpPixel.PixelFormat);

                int nOffset = data1.Stride;
                IntPtr Scan01 = data1.Scan0;
                byte* p1 = (byte*)(void*)Scan01;
                int nM = 0;

                int nPixelOffset = nOffset - bmpPixel.Width * 3;
                for (int y = 0; y < bmpPixel.Height; y++)
                {
                    for (int x = 0; x < bmpPixel.Width; x++)
                    {
                        nM++;
                        byte R1 = *(p1);
                        byte G1 = *(p1 + 1);
                        byte B1 = *(p1 + 2);

                        // Packs the three bytes into one int with zero alpha: the third byte read
                        // goes to bits 16 to 23, the second to bits 8 to 15 and the first to bits
                        // 0 to 7; e.g. bytes 10, 20, 30 give 30*65536 + 20*256 + 10 = 1971210.
                        int nValue = Color.FromArgb(0, B1, G1, R1).ToArgb();

                        dbMean0 += nValue;
                        // Running mean after nM pixels; each squared deviation is taken against
                        // the mean at that point, so early pixels are compared with a mean built
                        // from fewer pixels and the result depends on pixel order.
                        dbMean1 = dbMean0 / nM;
                        nSubValue += Math.Pow(nValue - dbMean1, 2);
                        dbStdDev = Math.Sqrt(nSubValue / nM);

                        //offset to the next pixel
                        p1 += 3;
                    }

                    //add remaining bytes to get to the next pixel row
                    p1 += nPixelOffset;
                }

                // Unlock before disposing; the pointer p1 must not be used after this.
                bmpPixel.UnlockBits(data1);
                bmpPixel.Dispose();
                bmpOriginalALL.Dispose();
                bmp1.Dispose();
                bmpOriginal.Dispose();
            }
            return dbStdDev;
        }

        /// <summary>
        /// Copies sourceBitmap into distBitmap at the same origin and size through a color matrix
        /// whose last row adds nValue / 255 to red, green and blue; e.g. nValue 100 adds 0.392,
        /// about 100 levels of 255. Results are clamped, and anything outside distBitmap is
        /// clipped.
        /// </summary>
        public void AdjustBrightness(Bitmap distBitmap, Bitmap sourceBitmap, int nValue)
        {
            float fValue = nValue / 255.0F;

            Graphics g = Graphics.FromImage(distBitmap);
            // The first four rows are the identity; the fifth row is the translation added to each
            // component, and its 1 in the alpha column pushes alpha to full opacity after
            // clamping.
            float[][] matrixItems = { 
                       new float[] {1F, 0, 0, 0, 0},
                       new float[] {0, 1F, 0, 0, 0},
                       new float[] {0, 0, 1F, 0, 0},
                       new float[] {0, 0, 0, 1F, 0},
                       new float[] {fValue, fValue, fValue, 1, 1}};
            ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
            ImageAttributes imgAttr = new ImageAttributes();
            imgAttr.SetColorMatrix(colorMatrix);
            g.DrawImage(sourceBitmap, new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), 0, 0, sourceBitmap.Width, sourceBitmap.Height, GraphicsUnit.Pixel, imgAttr);
            imgAttr.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// Blank test on an in-memory bitmap with selectable strictness: nThreshold 0 to 10 picks a
        /// limit on the 0 to 2550 scale of GetStdDev(Bitmap), and any other value uses 90. Larger
        /// nThreshold values let busier pages count as blank.
        /// </summary>
        public bool IsBlankPage(Bitmap srcBmp, int nThreshold)
        {
            double dbThreadHoldValue = 90; //default
            switch (nThreshold)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    // 0 to 5 map linearly to 65, 70, 75, 80, 85, 90; e.g. 3 gives 65 + 15 = 80.
                    dbThreadHoldValue = 65 + nThreshold * 5;
                    break;
                case 6:
                    dbThreadHoldValue = 100;
                    break;
                case 7:
                    dbThreadHoldValue = 110;
                    break;
                case 8:
                    dbThreadHoldValue = 150;
                    break;
                case 9:
                    dbThreadHoldValue = 200;
                    break;
                case 10:
                    dbThreadHoldValue = 250;
                    break;
                default:
                    dbThreadHoldValue = 90;
                    break;
            }
            // srcBmp is neither changed nor disposed here, because GetStdDev works on its own
            // cropped copy.
            double dbStdDev = GetStdDev(srcBmp);
            return (dbStdDev < dbThreadHoldValue);
        }

        /// <summary>
        /// Returns the population standard deviation of 3R + 6G + B over the region left after
        /// trimming a sixteenth of the width and height from each side. 8-bit indexed images are
        /// read one byte per pixel, and every other format goes through a 24-bit lock. The caller
        /// keeps ownership of bmp.
        /// </summary>
        public unsafe double GetStdDev(Bitmap bmp)
        {
            double dbStdDev = 0;
            double dbMean0 = 0;
            double dbMean1 = 0;
            double dbSum = 0;
            int nM = 0;

            int w = bmp.Width;
            int h = bmp.Height;
            int nExcludeBorderWidth = w >> 4, nExcludeBorderHeight = h >> 4;
            int nW = w - nExcludeBorderWidth * 2, nH = h - nExcludeBorderHeight * 2;

            // For 8-bit indexed images the single byte is the palette index, which is used as all
            // three channels below, so the result reflects index values and not palette colors.
            int numBytes = 3;
            if (bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                numBytes = 1;

            PixelFormat pf = System.Drawing.Imaging.PixelFormat.Undefined;
            Bitmap bmpOriginalALL = bmp.Clone(new Rectangle(nExcludeBorderWidth, nExcludeBorderHeight, nW, nH), pf);

            // bmpPixel and bmpOriginalALL refer to the same cropped copy.
            Bitmap bmpPixel = bmpOriginalALL;

            //get bitmap pixel values
            BitmapData data1 = bmpPixel.LockBits(
                new Rectangle(0, 0, bmpPixel.Width, bmpPixel.Height),
                ImageLockMode.ReadOnly, numBytes == 3 ? PixelFormat.Format24bppRgb : bmpPixel.PixelFormat);

            int nOffset = data1.Stride;
            IntPtr Scan01 = data1.Scan0;
            int nWidth = bmpPixel.Width;
            int nHeight = bmpPixel.Height;

            byte* p1 = (byte*)(void*)Scan01;
            // Padding bytes at the end of each row; e.g. a width of 1489 at 3 bytes is 4467 bytes,
            // the Stride is 4468, so 1 byte is skipped per row.
            int nPixelOffset = nOffset - nWidth * numBytes;
            byte R1 = 0, G1 = 0, B1 = 0;
            for (int y = 0; y < nHeight; y++)
            {
                for (int x = 0; x < nWidth; x++)
                {
                    nM++;
                    if(numBytes == 3)
                    {
                        R1 = *(p1);
                        G1 = *(p1 + 1);
                        B1 = *(p1 + 2);
                    }
                    else
                    {
                        R1 = *(p1);
                        G1 = *(p1);
                        B1 = *(p1);
                    }
                    // Weighted sum from 0 to 2550; e.g. bytes 255, 255, 255 give 2550 and bytes
                    // 100, 100, 100 give 1000.
                    int nValue = 3 * R1 + 6 * G1 + B1;

                    dbSum += nValue;
                    // dbMean0 accumulates the sum of squares here, so the variance after the loop
                    // comes from the mean of squares minus the squared mean.
                    dbMean0 += Math.Pow((double)nValue, 2);
                    p1 += numBytes;
                }
                //add remaining bytes to get to the next pixel row
                p1 += nPixelOffset;
            }

            // Example: if half the pixels give 0 and half give 2550, the mean is 1275, the mean of
            // squares is 3251250, and the deviation is sqrt(3251250 - 1625625) = 1275. A uniform
            // region gives 0.
            dbMean1 = dbSum / nM;
            dbStdDev = Math.Sqrt(dbMean0 / nM - dbMean1 * dbMean1);

            bmpPixel.UnlockBits(data1);
            bmpPixel.Dispose();
            bmpOriginalALL.Dispose();
            return dbStdDev;
        }

        /// <summary>
        /// Rotates bmp by m_dbDeskewAngle degrees onto a black canvas just large enough for the
        /// turned image and keeps the source resolution. An angle of 0 or beyond ±15 returns bmp
        /// itself. On success bmp is disposed and a new bitmap is returned, 1-bit again if bmp was
        /// 1-bit and 24-bit otherwise, so callers must replace their reference with the result. If
        /// an exception is thrown, bmp is returned.
        /// </summary>
        public Bitmap DoSkew(Bitmap bmp)
        {
            double radian;
            try
            {
                if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15 || m_dbDeskewAngle == 0)
                    return bmp;

                int w = bmp.Width;
                int h = bmp.Height;

                // Sine and cosine are taken of the magnitude; the sign only chooses the offset
                // branch below and the direction passed to RotateTransform.
                if (m_dbDeskewAngle > 0)
                    radian = m_dbDeskewAngle * Math.PI / 180;
                else
                    radian = (0 - m_dbDeskewAngle) * Math.PI / 180;

                // Bounding box of a w x h rectangle turned by the angle, truncated; e.g. 1000 x
                // 2000 at 5 degrees gives 1170 x 2079.
                int nForLoopWidth = (int)((double)w * Math.Cos(radian) + (double)h * Math.Sin(radian));
                int nForLoopHeight = (int)((double)w * Math.Sin(radian) + (double)h * Math.Cos(radian));

                Bitmap bmpDst = new Bitmap(nForLoopWidth, nForLoopHeight, PixelFormat.Format24bppRgb);
                bmpDst.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

                Graphics g = Graphics.FromImage(bmpDst);
                SolidBrush sb = new SolidBrush(Color.FromArgb(0, 0, 0));

                int nX = 0, nY = 0;
                // The offsets are in pre-rotation coordinates, chosen so that after
                // RotateTransform a positive-angle image has its top-left corner at (h·sin, 0) and
                // its bottom-left corner at (0, h·cos); e.g. h 2000 at 5 degrees gives nX 173 and
                // nY -15, which puts the top-left corner about 174 pixels in.
                if (m_dbDeskewAngle > 0)
                {
                    nX = (int)((double)h * Math.Cos(radian) * Math.Sin(radian));
                    nY = (int)((double)h * (Math.Cos(radian) * Math.Cos(radian) - 1));
                }
                else
                {
                    // For a negative angle the turn goes the other way, and these offsets put the
                    // top-left corner at (0, w·sin) and the top-right corner at (w·cos, 0).
                    nY = (int)((double)w * Math.Sin(radian) * Math.Cos(radian));
                    nX = (int)((double)w * (Math.Cos(radian) * Math.Cos(radian) - 1));
                }

                try
                {
                    // Corners that the rotated image does not cover keep this fill color.
                    g.FillRectangle(sb, 0, 0, nForLoopWidth, nForLoopHeight);
                    // The rotation has to be set before DrawImage so it applies to the drawn
                    // image; in GDI+ a positive angle turns clockwise in y-down image space.
                    g.RotateTransform((float)m_dbDeskewAngle);
                    g.DrawImage(bmp, nX, nY);
                }
                finally
                {
                    g.Dispose();
                    sb.Dispose();
                }
                // A Graphics cannot be created on an indexed bitmap, so drawing always targets
                // 24-bit, and 1-bit sources are converted back with Clone afterwards.
                if (bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
                {
                    PixelFormat pFormat = bmp.PixelFormat;
                    Bitmap bmp2 = bmpDst.Clone(new Rectangle(0, 0, bmpDst.Width, bmpDst.Height), pFormat);

                    bmpDst.Dispose();
                    bmp.Dispose();

                    return bmp2;
                }
                else
                {
                    bmp.Dispose();
                    return bmpDst;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and the input is handed back.
                Debug.WriteLine(ex.ToString());
                return bmp;
            }
        }

        /// <summary>
        /// Uses the same rotation, ±15 limit and ownership rules as DoSkew, but fills the uncovered
        /// corners with the color given by the comment below instead of black.
        /// </summary>
        public Bitmap DoSkewWithWhiteBackGround(Bitmap bmp)
        {
            double radian;
            try
            {
                if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15 || m_dbDeskewAngle == 0)
                    return bmp;

                int w = bmp.Width;
                int h = bmp.Height;

                if (m_dbDeskewAngle > 0)
                    radian = m_dbDeskewAngle * Math.PI / 180;
                else
                    radian = (0 - m_dbDeskewAngle) * Math.PI / 180;

                int nForLoopWidth = (int)((double)w * Math.Cos(radian) + (double)h * Math.Sin(radian));
                int nForLoopHeight = (int)((double)w * Math.Sin(radian) + (double)h * Math.Cos(radian));

                Bitmap bmpDst = new Bitmap(nForLoopWidth, nForLoopHeight, PixelFormat.Format24bppRgb);
                bmpDst.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

                Graphics g = Graphics.FromImage(bmpDst);
                SolidBrush sb;
                if (bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                    sb = new SolidBrush(Color.FromArgb(0xb7, 0xc6, 0xcb));
                else
                    sb = new SolidBrush(Color.FromArgb(0xb7, 0xc6, 0xcb));
                // back ground color = 183, 198, 203	
                int nX = 0, nY = 0;
                // Same offset placement as in DoSkew.
                if (m_dbDeskewAngle > 0)
                {
                    nX = (int)((double)h * Math.Cos(radian) * Math.Sin(radian));
                    nY = (int)((double)h * (Math.Cos(radian) * Math.Cos(radian) - 1));
                }
                else
                {
                    nY = (int)((double)w * Math.Sin(radian) * Math.Cos(radian));
                    nX = (int)((double)w * (Math.Cos(radian) * Math.Cos(radian) - 1));
                }

                try
                {
                    g.FillRectangle(sb, 0, 0, nForLoopWidth, nForLoopHeight);
                    g.RotateTransform((float)m_dbDeskewAngle);
                    g.DrawImage(bmp, nX, nY);
                }
                finally
                {
                    g.Dispose();
                    sb.Dispose();
                }
                if (bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
                {
                    PixelFormat pFormat = bmp.PixelFormat;
                    Bitmap bmp2 = bmpDst.Clone(new Rectangle(0, 0, bmpDst.Width, bmpDst.Height), pFormat);

                    bmpDst.Dispose();
                    bmp.Dispose();

                    return bmp2;
                }
                else
                {
                    bmp.Dispose();
                    return bmpDst;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                return bmp;
            }
        }

        /// <summary>
        /// Uses the same rotation, black fill and ownership rules as DoSkew, but accepts angles up
        /// to ±30 degrees. An OutOfMemoryException is also shown to the user in a message box
        /// before bmp is returned.
        /// </summary>
        public Bitmap DoSkewForFlatbed(Bitmap bmp)
        {
            double radian;
            try
            {
                if (m_dbDeskewAngle > 30 || m_dbDeskewAngle < -30 || m_dbDeskewAngle == 0)
                    return bmp;

                int w = bmp.Width;
                int h = bmp.Height;

                if (m_dbDeskewAngle > 0)
                    radian = m_dbDeskewAngle * Math.PI / 180;
                else
                    radian = (0 - m_dbDeskewAngle) * Math.PI / 180;

                int nForLoopWidth = (int)((double)w * Math.Cos(radian) + (double)h * Math.Sin(radian));
                int nForLoopHeight = (int)((double)w * Math.Sin(radian) + (double)h * Math.Cos(radian));

                Bitmap bmpDst = new Bitmap(nForLoopWidth, nForLoopHeight, PixelFormat.Format24bppRgb);
                bmpDst.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

                Graphics g = Graphics.FromImage(bmpDst);
                SolidBrush sb = new SolidBrush(Color.FromArgb(0, 0, 0));

                int nX = 0, nY = 0;
                if (m_dbDeskewAngle > 0)
                {
                    nX = (int)((double)h * Math.Cos(radian) * Math.Sin(radian));
                    nY = (int)((double)h * (Math.Cos(radian) * Math.Cos(radian) - 1));
                }
                else
                {
                    nY = (int)((double)w * Math.Sin(radian) * Math.Cos(radian));
                    nX = (int)((double)w * (Math.Cos(radian) * Math.Cos(radian) - 1));
                }

                try
                {
                    g.FillRectangle(sb, 0, 0, nForLoopWidth, nForLoopHeight);
                    g.RotateTransform((float)m_dbDeskewAngle);
                    g.DrawImage(bmp, nX, nY);
                }
                finally
                {
                    g.Dispose();
                    sb.Dispose();
                }
                if (bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
                {
                    PixelFormat pFormat = bmp.PixelFormat;
                    Bitmap bmp2 = bmpDst.Clone(new Rectangle(0, 0, bmpDst.Width, bmpDst.Height), pFormat);

                    bmpDst.Dispose();
                    bmp.Dispose();

                    return bmp2;
                }
                else
                {
                    bmp.Dispose();
                    return bmpDst;
                }
            }
            catch (OutOfMemoryException operr)
            {
                Debug.WriteLine(operr.Message);
                MessageBox.Show(operr.Message);
                return bmp;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                return bmp;
            }
        }

        /// <summary>
        /// Estimates page tilt from the dark border. For each row in the middle 80% of the height,
        /// it records where the left and right black borders end. It then looks for the longest run
        /// of rows whose edge position drifts steadily, from four starts: left edge from the top,
        /// left from the bottom, right from the top and right from the bottom. The run covering the
        /// most rows wins, and its slope, negated, becomes m_dbDeskewAngle. Also stores bmpOriginal
        /// in m_bmpResize.
        /// </summary>
        public unsafe void GetSkewAngleOnBlackBorder(Bitmap bmpOriginal)
        {
            double[] dbAngleMatrix = new double[4];
            int[] nAngleModalFrequency = new int[4];
            int cols = 0, rows = 0;
            int nTop = 0, nBottom = 0;
            int nCenter = 0;
            int nRowBegin = 0, nRowEnd = 0;
            // A pixel counts as black only when all three bytes are below 50.
            int nThreshold = 50;
            int[] nLastPos_Left = null;
            int[] nLastPos_Right = null;

            Debug.WriteLine("> Enter GetSkewAngleOnBlackBorder..");

            m_bmpResize = bmpOriginal;
            cols = m_bmpResize.Width;
            rows = m_bmpResize.Height;
            nTop = 0;
            nBottom = cols - 1;
            // Only rows from 10% to 90% of the height are scanned; e.g. 1000 rows gives rows 100
            // to 900, so nForLoopCount is 801 and index i in the position arrays is image row
            // nRowBegin + i.
            nRowBegin = rows / 10;
            nRowEnd = rows * 9 / 10;
            nCenter = cols / 2;

            int nForLoopCount = nRowEnd - nRowBegin + 1;
            // The defaults mean no border was found, 0 on the left and cols - 1 on the right, and
            // the run searches below treat these values as gaps.
            nLastPos_Left = new int[nForLoopCount];
            nLastPos_Right = new int[nForLoopCount];

            int nRow = 0;
            for (nRow = 0; nRow < nForLoopCount; nRow++)
            {
                nLastPos_Left[nRow] = 0;
                nLastPos_Right[nRow] = cols - 1;
            }

            int w = bmpOriginal.Width;
            int h = bmpOriginal.Height;

            BitmapData data1 = bmpOriginal.LockBits(new System.Drawing.Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr Scan0 = data1.Scan0; 
            byte* p1 = (byte*)(void*)Scan0;

            // Reads through the locked 24-bit data, so it is valid only until UnlockBits; no
            // bounds are checked, so nCol and nLine must lie inside the image.
            Func<int, int, bool> IsBlackArea = (nCol, nLine) =>
            {
                byte R1 = *(p1 + (nLine * data1.Stride) + (nCol * 3));
                byte G1 = *(p1 + (nLine * data1.Stride) + (nCol * 3) + 1);
                byte B1 = *(p1 + (nLine * data1.Stride) + (nCol * 3) + 2);
                if (R1 < nThreshold && G1 < nThreshold && B1 < nThreshold)
                    return true;
                else
                    return false;
            };

            for (nRow = nRowBegin; nRow <= nRowEnd; nRow++)
            {
                int col = 0;
                // Left scan walks from column 0 toward the center for the first black pixel
                // followed by two non-black ones and stores the column just after it; e.g. black
                // in columns 0 to 39 and white from 40 gives 40.
                for (col = 0; col < nCenter; col++)
                {
                    if (IsBlackArea(col, nRow))
                    { 
                        // Requiring two non-black pixels keeps a single light speck inside the
                        // border from ending it.
                        if (!IsBlackArea(col + 1, nRow) && !IsBlackArea(col + 2, nRow))
                        {
                            nLastPos_Left[nRow - nRowBegin] = col + 1;
                            break;
                        }
                        else
                        {
                            // Black all the way to the center: the position is set to nCenter.
                            if (col == nCenter - 1)
                            {//area is too big.
                                nLastPos_Left[nRow - nRowBegin] = col + 1;
                            }
                        }                        
                    }
                    else
                    {
                        // A non-black first column means the row has no left border, stored as 0;
                        // a non-black pixel further in is passed over and the scan goes on.
                        if (col == 0)
                        {
                            nLastPos_Left[nRow - nRowBegin] = 0;
                            break;
                        }
                    }
                }
            }

            // Right scan mirrors the left one from the last column toward the center, storing the
            // column just inside the border, or cols - 1 when the last column is not black.
            for (nRow = nRowBegin; nRow <= nRowEnd; nRow++)
            {
                int col = 0;
                for (col = cols - 1; col > nCenter; col--)
                {
                    if (IsBlackArea(col, nRow))
                    {
                        if (!IsBlackArea(col - 1, nRow) && !IsBlackArea(col - 2, nRow))
                        {
                            nLastPos_Right[nRow - nRowBegin] = col - 1;
                            break;
                        }
                        else
                        {
                            if (col == nCenter + 1)
                            {//area is too big.
                                nLastPos_Right[nRow - nRowBegin] = col - 1;
                            }
                        }
                    }
                    else
                    {
                        if (col == cols - 1)
                        {
                            nLastPos_Right[nRow - nRowBegin] = cols - 1;
                            break;
                        }
                    }
                }
            }
            // All pixel reads end here; IsBlackArea must not be called after this.
            bmpOriginal.UnlockBits(data1);

            int nDeta = 2; //判断是否是同一条边的相邻两行索引之最大差值
            int nTempBegin = 0, nTempEnd = 0; //在四条边的相同一条边中，暂时性的开始点和结束点

            nTempBegin = 0;
            nTempEnd = nForLoopCount - 1;
            //检测出上边点与下边点在左边线上对应的点值的最大值与最小值
            bool bIsUp = false, bIsDown = false;
            //检测出开始点，只要行中左边点值不为零即可
            for (nRow = 0; nRow < nForLoopCount; nRow++)
            {
                // Start of the first run: the first row from the top that has a left border; if
                // there is none, nTempBegin ends at the last index.
                nTempBegin = nRow;
                if (nLastPos_Left[nRow] != 0)
                {//第一行的左边点值不为零
                    break;
                }
            }
            //找结束点
            for (nRow = nTempBegin + 1; nRow < nForLoopCount; nRow++)
            {
                // The run from the top grows while each position is within nDeta of the previous
                // one and is nonzero, and, once a direction is locked, does not move back against
                // it by more than one pixel; e.g. 50, 51, 53, 52 continue, but 50, 54 stops.
                if ((nLastPos_Left[nRow] - nLastPos_Left[nRow - 1] > nDeta)
                    || (nLastPos_Left[nRow - 1] - nLastPos_Left[nRow] > nDeta)
                    || ((nLastPos_Left[nRow] > nLastPos_Left[nRow - 1] + 1) && bIsDown)
                    || ((nLastPos_Left[nRow] < nLastPos_Left[nRow - 1] - 1) && bIsUp)
                    || nLastPos_Left[nRow] == 0)
                {//结束条件是在两行中，出现新上边+-增幅大于单行最大增幅或出现新下边+-增幅大于单行最大增幅或上下边的增幅变化
                    nTempEnd = nRow - 1;
                    break;
                }
                //坐标小的行做为下边缘；同理，坐标大的行做为上边缘
                nTempEnd = nRow;
                // The direction locks only after the run's end index passes the middle of the
                // scanned rows: bIsDown if the edge has moved left since the start, bIsUp if it
                // has moved right.
                if (nTempEnd > nForLoopCount / 2)
                {
                    if (nLastPos_Left[nTempBegin] > nLastPos_Left[nTempEnd])
                        bIsDown = true;
                    else if (nLastPos_Left[nTempBegin] < nLastPos_Left[nTempEnd])
                        bIsUp = true;
                }
            }
            // Slope of the run as the horizontal change over the row count, in degrees; e.g.
            // position 100 at the start and 70 after 600 rows gives atan(30 / 600) ≈ 2.86. A
            // one-row run gives 0.
            if (nTempBegin == nTempEnd)
                dbAngleMatrix[0] = 0;
            else
                dbAngleMatrix[0] = Math.Atan(((double)nLastPos_Left[nTempBegin] - (double)nLastPos_Left[nTempEnd]) / (nTempEnd - nTempBegin)) * 180.0 / Math.PI;
            // Run length in rows, which is the vote used to choose among the four estimates.
            nAngleModalFrequency[0] = nTempEnd - nTempBegin + 1;

            Debug.WriteLine("dbAngleMatrix[0], Min = " + nTempBegin + ", Max = " + nTempEnd);

            bIsUp = false;
            bIsDown = false;
            //检测出后边点与前边点在左边线上对应的点值的最大值与最小值
            //找开始点，当前边点与后边点都为0时则表示未找到，到最后返回0
            nTempBegin = nForLoopCount - 1;
            // The second estimate walks the left positions from the bottom upward with the same
            // rules, and the run ends at the lowest index reached.
            nTempEnd = 0;
            //找开始点，左边点值不能为0
            for (nRow = nForLoopCount; nRow > 0; nRow--)
            {
                nTempBegin = nRow - 1;
                if (nLastPos_Left[nRow - 1] != 0)
                {//点是顺序的所以不判断前一个点值是否为0
                    break;
                }
            }
            //找结束点
            for (nRow = nTempBegin; nRow > 0; nRow--)
            {
                if ((nLastPos_Left[nRow - 1] - nLastPos_Left[nRow] > nDeta)
                    || (nLastPos_Left[nRow] - nLastPos_Left[nRow - 1] > nDeta)
                    || ((nLastPos_Left[nRow] > nLastPos_Left[nRow - 1] + 1) && bIsDown)
                    || ((nLastPos_Left[nRow] < nLastPos_Left[nRow - 1] - 1) && bIsUp)
                    || nLastPos_Left[nRow - 1] == 0)
                {//结束条件是在两行中，出现新上边+-增幅大于单行最大增幅或出现新下边+-增幅大于单行最大增幅或上下边的增幅变化
                    //坐标小的行做为上边缘；同理，坐标大的行做为下边缘
                    nTempEnd = nRow;
                    break;
                }
                nTempEnd = nRow - 1;
                // Here the direction locks once the end index falls below the middle, with bIsUp
                // when the edge lies further right at the bottom start than at the current end.
                if (nTempEnd < nForLoopCount / 2)
                {
                    if (nLastPos_Left[nTempBegin] > nLastPos_Left[nTempEnd])
                        bIsUp = true;
                    else if (nLastPos_Left[nTempBegin] < nLastPos_Left[nTempEnd])
                        bIsDown = true;
                }
            }

            // Same sign as estimate 0, the upper row's position minus the lower row's over the
            // rows between, so both left estimates agree for a straight edge.
            if (nTempBegin == nTempEnd)
                dbAngleMatrix[1] = 0;
            else
                dbAngleMatrix[1] = Math.Atan(((double)nLastPos_Left[nTempEnd] - (double)nLastPos_Left[nTempBegin]) / (nTempBegin - nTempEnd)) * 180.0 / Math.PI;
            nAngleModalFrequency[1] = (nTempBegin - nTempEnd + 1);

            Debug.WriteLine("dbAngleMatrix[1], Min = " + nTempBegin + ", Max = " + nTempEnd);

            bIsUp = false;
            bIsDown = false;
            nTempBegin = 0;
            nTempEnd = nForLoopCount - 1;
            //检测出上边点与下边点在右边线上对应的点值的最大值与最小值
            for (nRow = 0; nRow < nForLoopCount; nRow++)
            {
                nTempBegin = nRow;
                // A right border exists when the stored position is not the last column.
                if (nLastPos_Right[nRow] != (bmpOriginal.Width - 1))
                {
                    break;
                }
            }

            //找结束点
            for (nRow = nTempBegin + 1; nRow < nForLoopCount; nRow++)
            {
                // Same growth rules as the left runs, with Width - 1 as the gap value.
                if ((nLastPos_Right[nRow] - nLastPos_Right[nRow - 1] > nDeta)
                    || (nLastPos_Right[nRow - 1] - nLastPos_Right[nRow] > nDeta)
                    || ((nLastPos_Right[nRow] > nLastPos_Right[nRow - 1] + 1) && bIsDown)
                    || ((nLastPos_Right[nRow] < nLastPos_Right[nRow - 1] - 1) && bIsUp)
                    || (nLastPos_Right[nRow] == bmpOriginal.Width - 1))
                {//结束条件是在两行中，出现新上边+-增幅大于单行最大增幅或出现新下边+-增幅大于单行最大增幅或上下边的增幅变化
                    nTempEnd = nRow - 1;
                    break;
                }
                nTempEnd = nRow;
                if (nTempEnd > nForLoopCount / 2)
                {
                    if (nLastPos_Right[nTempBegin] > nLastPos_Right[nTempEnd])
                        bIsDown = true;
                    else if (nLastPos_Right[nTempBegin] < nLastPos_Right[nTempEnd])
                        bIsUp = true;
                }
            }
            if (nTempBegin == nTempEnd)
                dbAngleMatrix[2] = 0;
            else
                dbAngleMatrix[2] = Math.Atan(((double)nLastPos_Right[nTempBegin] - (double)nLastPos_Right[nTempEnd]) / (nTempEnd - nTempBegin)) * 180.0 / Math.PI;
            nAngleModalFrequency[2] = nTempEnd - nTempBegin + 1;

            Debug.WriteLine("dbAngleMatrix[2], Min = " + nTempBegin + ", Max = " + nTempEnd);

            bIsUp = false;
            bIsDown = false;
            //检测出后边点与前边点在右边线上对应的点值的最大值与最小值
            //找开始点，当前边点与后边点都不为个数时则表示未找到，到最后返回0
            nTempBegin = nForLoopCount - 1;
            nTempEnd = 0;
            //找开始点
            for (nRow = nForLoopCount; nRow > 0; nRow--)
            {
                nTempBegin = nRow - 1;
                // The fourth estimate walks the right positions from the bottom upward.
                if (nLastPos_Right[nRow - 1] != (bmpOriginal.Width - 1))
                {
                    break;
                }
            }
            //找结束点
            for (nRow = nTempBegin; nRow > 0; nRow--)
            {
                if ((nLastPos_Right[nRow] - nLastPos_Right[nRow - 1] > nDeta)
                    || (nLastPos_Right[nRow - 1] - nLastPos_Right[nRow] > nDeta)
                    || ((nLastPos_Right[nRow] > nLastPos_Right[nRow - 1] + 1) && bIsDown)
                    || ((nLastPos_Right[nRow] < nLastPos_Right[nRow - 1] - 1) && bIsUp)
                    || (nLastPos_Right[nRow - 1] == bmpOriginal.Width - 1))
                {//结束条件是在两行中，出现新上边+-增幅大于单行最大增幅或出现新下边+-增幅大于单行最大增幅或上下边的增幅变化
                    nTempEnd = nRow;
                    break;
                }
                nTempEnd = nRow - 1;
                if (nTempEnd < nForLoopCount / 2)
                {
                    if (nLastPos_Right[nTempBegin] > nLastPos_Right[nTempEnd])
                        bIsUp = true;
                    else if (nLastPos_Right[nTempBegin] < nLastPos_Right[nTempEnd])
                        bIsDown = true;
                }
            }

            if (nTempBegin == nTempEnd)
                dbAngleMatrix[3] = 0;
            else
                dbAngleMatrix[3] = Math.Atan(((double)nLastPos_Right[nTempEnd] - (double)nLastPos_Right[nTempBegin]) / (nTempBegin - nTempEnd)) * 180.0 / Math.PI;
            nAngleModalFrequency[3] = nTempBegin - nTempEnd + 1;

            Debug.WriteLine("dbAngleMatrix[3], Min = " + nTempBegin + ", Max = " + nTempEnd);
            Debug.WriteLine("");
            Debug.WriteLine("Left,  Up     angle = " + dbAngleMatrix[0].ToString("#0.##") + ", " + nAngleModalFrequency[0]);
            Debug.WriteLine("Left,  Bottom angle = " + dbAngleMatrix[1].ToString("#0.##") + ", " + nAngleModalFrequency[1]);
            Debug.WriteLine("Right, Up     angle = " + dbAngleMatrix[2].ToString("#0.##") + ", " + nAngleModalFrequency[2]);
            Debug.WriteLine("Right, Bottom angle = " + dbAngleMatrix[3].ToString("#0.##") + ", " + nAngleModalFrequency[3]);

            int nMaxCountIndex = 0, nMaxCount = 0;
            //find the index of the max
            for (nRow = 0; nRow < 4; nRow++)
            {
                // The strict comparison keeps the lowest index on ties, so the left-from-top
                // estimate wins an equal count.
                if (nAngleModalFrequency[nRow] > nMaxCount)
                {
                    nMaxCountIndex = nRow;
                    nMaxCount = nAngleModalFrequency[nRow];
                }
            }
            // When all four runs span every scanned row, counts cannot decide, so the smaller of
            // the two top-down estimates in absolute value is taken, with left winning ties.
            if (nAngleModalFrequency[0] == nForLoopCount
                && nAngleModalFrequency[1] == nForLoopCount
                && nAngleModalFrequency[2] == nForLoopCount
                && nAngleModalFrequency[3] == nForLoopCount)
            {//从Left，Up开始搜索其实不合理，只是程序的默认值而已
                if (Math.Abs(dbAngleMatrix[0]) > Math.Abs(dbAngleMatrix[2]))
                    nMaxCountIndex = 2;
                else
                    nMaxCountIndex = 0;
            }
            // Stored negated; the DoSkew methods pass this value to RotateTransform, so a measured
            // 2.86 becomes a rotation of -2.86.
            m_dbDeskewAngle = 0 - dbAngleMatrix[nMaxCountIndex];
            // A result beyond ±15 degrees becomes 0, which the DoSkew methods treat as no
            // rotation.
            if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15)
                m_dbDeskewAngle = 0;
            Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        }
    }
}
