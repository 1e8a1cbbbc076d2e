/*
 * Estimates how far a scanned page is rotated, in degrees, from a bitmap locked as 24-bit RGB.
 * Each public method records, for the rows of a middle band, the first foreground column seen from
 * the left and from the right; the first method also records, per column, the first foreground row
 * seen from the bottom. It then looks for the longest stretch of neighbouring samples that change
 * by only a few pixels per step and turns that stretch's end-to-end slope into an angle with
 * Math.Atan. The private run finders take a start index and an exclusive limit through ref
 * parameters and hand back the run end, its length and its angle, so callers can walk a whole edge
 * array run by run. Both public methods store the bitmap in m_bmpResize and leave their result,
 * negated and zeroed outside ±15 degrees, in m_dbDeskewAngle.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
namespace ScannerImage
{
    partial class ImageProcess
    {
        /// <summary>
        /// Builds left, right and bottom edge profiles of the page and splits each profile into
        /// runs with the matching run finder, keeping the longest run per side. It then chooses
        /// between the left/right angle and the bottom angle by comparing run lengths. The bitmap
        /// is locked for the whole pixel scan and unlocked before any angle work, and
        /// m_nGapOfBottomMost is read to bound the row band.
        /// </summary>
        public unsafe void GetSkewAngleWithConvolutionAndMatrix(Bitmap bmpOriginal)
        {
            System.Diagnostics.Debug.WriteLine("> Enter GetSkewAngleWithWeighted..");
            m_bmpResize = bmpOriginal;
            int cx = m_bmpResize.Width;
            int cy = m_bmpResize.Height;
            // The row band starts one sixth of the way down and normally ends at nine tenths of
            // the height. With cy = 1200 that is rows 200 to 1080. If m_nGapOfBottomMost is larger
            // than the band start, the end moves up to leave that gap plus 10 rows below it, so a
            // gap of 300 ends the band at row 890.
            int nT1 = cy / 6;
            int nB1 = cy * 9 / 10;
            if (nT1 < m_nGapOfBottomMost) nB1 = cy - m_nGapOfBottomMost - 10;
            int nC = cx / 2;
            // Inclusive row count of the band, one edge sample per row; 881 for the 1200-row
            // example. Both side arrays and the left/right run loops below are sized by it.
            int nMatrixNum = nB1 - nT1 + 1;
            // nMatrixFromLeft and nMatrixFromRight are indexed by row minus nT1 and hold a column;
            // nMatrixFromBottom is indexed by column and holds a row. The defaults set next (0, cx
            // - 1 and the last row) are what a row or column keeps when no foreground is found,
            // and the run finders treat those values as gaps.
            int[] nMatrixFromLeft = new int[nMatrixNum];
            int[] nMatrixFromRight = new int[nMatrixNum];
            int[] nMatrixFromBottom = new int[cx];
            for (int i = 0; i < nMatrixNum; i++)
            {
                nMatrixFromLeft[i] = 0;
                nMatrixFromRight[i] = cx - 1;
            }
            for (int i = 0; i < cx; i++)
            {
                nMatrixFromBottom[i] = m_bmpResize.Height - 1;
            }

            // Colour threshold handed to every foreground and border test in this method.
            int nThreshhold = 50;

            #region Get Foreground Convolution Pixel value
            BitmapData inputData;

            // Locking as Format24bppRgb gives three bytes per pixel whatever the source format.
            // Rows may be padded, so Stride rather than 3 * width goes to the pixel helpers. The
            // lock must be released by the UnlockBits call after the scan.
            inputData = bmpOriginal.LockBits(new Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height),
                    ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            IntPtr pInput = inputData.Scan0;

            // Reference colour bytes, passed unchanged to each pixel helper.
            byte aB0 = 0;
            byte aG0 = 0;
            byte aR0 = 0;
            // Shared output of the border helpers. The lambdas below capture this local and pass
            // it by ref, so after a successful border test the scan loops read the position it
            // holds and jump their loop index there.
            int nBorderPos = 0;
            #endregion

            unsafe
            {
                byte* pdata = (byte*)(void*)pInput;
                // Copied to a local so the lambdas capture a plain int instead of reading the
                // BitmapData on each call.
                int inputStride = inputData.Stride;
                // These wrappers fix the buffer pointer, stride, threshold and reference colour,
                // so the scan loops call each test with only x and y. This foreground wrapper is
                // also the one used by the right-hand scan.
                Func<int, int, bool> pFromLeft_GetForegroundPixel = (x, y) =>
                {
                    if (Processbasic.ImageProcessExtensions.is_3ByteForeGround(pdata, x, y, inputStride, nThreshhold, aB0, aG0, aR0))
                        return true;
                    return false;
                };
                Func<int, int, bool> pFromBottom_GetForegroundPixel = (x, y) =>
                {
                    if (Processbasic.ImageProcessExtensions.is_3ByteForeGround(pdata, x, y, inputStride, nThreshhold, aB0, aG0, aR0))
                        return true;
                    return false;
                };
                Func<int, int, bool> pFromBottom_GetAreaBorder_Top = (x, y) =>
                {
                    if (Processbasic.ImageProcessExtensions.GetAreaBorder_Top(pdata, x, y, inputStride, nThreshhold, aB0, aG0, aR0, ref nBorderPos))
                        return true;
                    return false;
                };
                Func<int, int, bool> pFromLeft_GetAreaBorder_Left = (x, y) =>
                {
                    if (Processbasic.ImageProcessExtensions.GetAreaBorder_Left(pdata, x, y, inputStride, nThreshhold, aB0, aG0, aR0, ref nBorderPos))
                        return true;
                    return false;
                };
                Func<int, int, bool> pFromRight_GetAreaBorder_Right = (x, y) =>
                {
                    if (Processbasic.ImageProcessExtensions.GetAreaBorder_Right(pdata, x, y, inputStride, nThreshhold, aB0, aG0, aR0, ref nBorderPos))
                        return true;
                    return false;
                };

                #region Get Edge Matrix from Left
                // For every band row, walks right from column 2 up to the middle and stops at the
                // first foreground pixel. If a border test at that pixel or the next one succeeds,
                // the column is replaced by nBorderPos before recording. The stored value is
                // column + 1, so a hit at column 40 with no border jump is stored as 41; rows with
                // no hit keep 0.
                for (int y = nT1; y <= nB1; y++)
                {
                    for (int x = 2; x < nC; x++)
                    {
                        if (!pFromLeft_GetForegroundPixel(x ,  y))
                            continue;
                        if (pFromLeft_GetAreaBorder_Left(x,  y))
                            x = nBorderPos; // to speed up the search, no need to search border pixels
                        else if (pFromLeft_GetAreaBorder_Left(x + 1, y))
                            x = nBorderPos;
                        nMatrixFromLeft[y - nT1] = x + 1;
                        break;
                    }
                }
                #endregion
                #region Get Edge Matrix from Right
                // Mirror of the left scan: walks left from cx - 3 down to just past the middle and
                // tries the right border test at the hit and at the column before it. It stores
                // column - 1; rows with no hit keep cx - 1.
                for (int y = nT1; y <= nB1; y++)
                {
                    for (int x = cx - 3; x > nC; x--)
                    {
                        if (!pFromLeft_GetForegroundPixel(x,  y))
                            continue;

                        if (pFromRight_GetAreaBorder_Right(x, y))
                            x = nBorderPos; // to speed up the search, no need to search border pixels
                        else if (pFromRight_GetAreaBorder_Right(x - 1, y))
                            x = nBorderPos;
                        nMatrixFromRight[y - nT1] = x - 1;
                        break;
                    }
                }
                #endregion
                #region Get Edge Matrix from Bottom
                // Only the bottom quarter is searched: for cy = 1200 this is 300 * 3 = 900, so
                // rows 1197 down to 901 are scanned in each column. The hit row is stored as is,
                // after an optional jump to nBorderPos from the top-border test at that row or the
                // row above; columns with no hit keep cy - 1.
                int n3By4 = (cy >> 2) * 3;
                for (int x = 0; x < cx; x++)
                {
                    for (int y = cy - 3; y > n3By4; y--)
                    {
                        if (!pFromBottom_GetForegroundPixel(x, y))
                            continue;
                        if (pFromBottom_GetAreaBorder_Top(x, y))
                            y = nBorderPos; // to speed up the search, no need to search border pixels
                        else if (pFromBottom_GetAreaBorder_Top(x, y - 1))
                            y = nBorderPos;
                        nMatrixFromBottom[x] = y;
                        break;
                    }
                }
                #endregion
            }

            // All pixel reads are finished here; pdata must not be dereferenced after this call.
            bmpOriginal.UnlockBits(inputData);

            // Per-side results: slot 0 for the left edge, 1 for the right edge and 3 for the
            // bottom edge. The sample count of the best run is kept beside each angle.
            double[] dbAngleMatrix = new double[4];
            int[] nCaculateNumMatrix = new int[4];

            int nStart = 0;
            int nEnd = 0;
            double dbAngle = 0;
            int nCalculateNum = 0;

            nCaculateNumMatrix[0] = 0;
            dbAngleMatrix[0] = 0;
            nCaculateNumMatrix[1] = 0;
            dbAngleMatrix[1] = 0;
            nCaculateNumMatrix[2] = 0;
            dbAngleMatrix[2] = 0;
            nCaculateNumMatrix[3] = 0;
            dbAngleMatrix[3] = 0;

            #region Get skew angle from Matrix of Left
            // Walks the left profile run by run. Each call starts at nStart and hands back the run
            // end in nEnd, and the next call begins one past it, so nStart strictly grows and the
            // loop stops once a run ends on the last row. Only a run longer than the best so far
            // replaces the stored angle, so on equal lengths the earlier run wins.
            while (nEnd < nMatrixNum - 1)
            {
                nEnd = nMatrixNum; // the run finders search below nEnd
                // 2 is the first column the left scan tests and cx / 2 is its middle limit. A
                // previous sample equal to the minimum ends a run unless the run is still under
                // two steps long.
                GetSkewAngleFromLeftMatrix(nMatrixFromLeft, ref nStart, ref nEnd, ref dbAngle, ref nCalculateNum, 2, cx / 2);
                nStart = nEnd + 1;
                if (nCaculateNumMatrix[0] < nCalculateNum)
                {
                    dbAngleMatrix[0] = dbAngle;
                    nCaculateNumMatrix[0] = nCalculateNum;
                }
            }
            #endregion
            #region Get skew angle from Matrix of Right
            nStart = 0;
            nEnd = 0;
            while (nEnd < nMatrixNum - 1)
            {
                nEnd = nMatrixNum; // the run finders search below nEnd
                // The right finder receives cx - 2 as its minimum and cx - 1, the no-hit default,
                // as its maximum, so rows without a hit break runs.
                GetSkewAngleFromRightMatrix(nMatrixFromRight, ref nStart, ref nEnd, ref dbAngle, ref nCalculateNum, cx - 2, cx - 1);
                nStart = nEnd + 1;
                if (nCaculateNumMatrix[1] < nCalculateNum)
                {
                    dbAngleMatrix[1] = dbAngle;
                    nCaculateNumMatrix[1] = nCalculateNum;
                }
            }
            #endregion

            #region Get skew angle from Matrix of Bottom
            nStart = 0;
            nEnd = 0;
            // Same run walk over the bottom profile, one sample per column. The bottom finder
            // stops three short of its limit, so a run that actually grows never ends past cx - 3.
            // The loop still ends because nStart strictly grows until a call returns cx - 1.
            while (nEnd < cx - 1)
            {
                nEnd = cx; // the run finders search below nEnd
                // cy - 3 is the first row the bottom scan tests and cy - 1 is the no-hit default.
                GetSkewAngleFromBottomMatrix(nMatrixFromBottom, ref nStart, ref nEnd, ref dbAngle, ref nCalculateNum, cy - 3, cy - 1);
                nStart = nEnd + 1;
                if (nCaculateNumMatrix[3] < nCalculateNum)
                {
                    dbAngleMatrix[3] = dbAngle;
                    nCaculateNumMatrix[3] = nCalculateNum;
                }
            }
            #endregion

            System.Diagnostics.Debug.WriteLine("");
            System.Diagnostics.Debug.WriteLine("Left,  Up     angle = " + dbAngleMatrix[0].ToString("#0.##") + ", " + nCaculateNumMatrix[0]);
            System.Diagnostics.Debug.WriteLine("Right, Up     angle = " + dbAngleMatrix[1].ToString("#0.##") + ", " + nCaculateNumMatrix[1]);
            System.Diagnostics.Debug.WriteLine("Right, Bottom angle = " + dbAngleMatrix[3].ToString("#0.##") + ", " + nCaculateNumMatrix[3]);

            // Picks the side (0 left, 1 right) with the longer best run; the strict comparison
            // keeps the left on a tie.
            int nIdx = 0;
            int nMax = 0;
            for (int i = 0; i < 2; i++)
            {
                if (nCaculateNumMatrix[i] > nMax)
                {
                    nIdx = i;
                    nMax = nCaculateNumMatrix[i];
                }
            }
            // When both side runs cover every band row, length cannot decide. The side with the
            // smaller absolute angle is taken instead, the left on equal magnitudes.
            if (nCaculateNumMatrix[0] == nMatrixNum && nCaculateNumMatrix[1] == nMatrixNum)
            {
                if (Math.Abs(dbAngleMatrix[0]) > Math.Abs(dbAngleMatrix[1]))
                    nIdx = 1;
                else
                    nIdx = 0;
            }


            // The correction is the opposite of the measured angle.
            m_dbDeskewAngle = (0 - dbAngleMatrix[nIdx]);
            bool bIsPositive;
            // Sign of the chosen side angle, with zero counted as positive. The bottom angle is
            // adopted in the last two cases only when its sign agrees, and a bottom angle of
            // exactly zero never agrees.
            if (dbAngleMatrix[nIdx] >= 0)
                bIsPositive = true;
            else
                bIsPositive = false;

            // A side run covering more than four fifths of the band is kept as is: for nMatrixNum
            // = 881 that means more than 704 rows. Otherwise the bottom run competes. It wins
            // outright with more than twice the samples, wins on smaller magnitude when the counts
            // differ by under 100, and wins with a matching sign when it is longer by over 200
            // with a smaller magnitude or longer by over 400. Example: side 300 and bottom 700
            // takes the bottom angle; side 500 and bottom 560 compares magnitudes.
            if (nCaculateNumMatrix[nIdx] > nMatrixNum * 4 / 5)
            {
                ;
            }
            else if (nCaculateNumMatrix[3] > nCaculateNumMatrix[nIdx] * 2)
            {
                m_dbDeskewAngle = (0 - dbAngleMatrix[3]);
            }
            else if (Math.Abs(nCaculateNumMatrix[3] - nCaculateNumMatrix[nIdx]) < 100)
            {
                if (Math.Abs(dbAngleMatrix[3]) < Math.Abs(dbAngleMatrix[nIdx])) m_dbDeskewAngle = (0 - dbAngleMatrix[3]);
            }
            else if (nCaculateNumMatrix[3] - nCaculateNumMatrix[nIdx] > 200 && Math.Abs(dbAngleMatrix[3]) < Math.Abs(dbAngleMatrix[nIdx]))
            {
                if ((dbAngleMatrix[3] > 0 && bIsPositive) || (dbAngleMatrix[3] < 0 && !bIsPositive))
                    m_dbDeskewAngle = (0 - dbAngleMatrix[3]);
            }
            else if (nCaculateNumMatrix[3] - nCaculateNumMatrix[nIdx] > 400)
            {
                if ((dbAngleMatrix[3] > 0 && bIsPositive) || (dbAngleMatrix[3] < 0 && !bIsPositive))
                    m_dbDeskewAngle = (0 - dbAngleMatrix[3]);
            }

            // Final guard: a correction beyond 15 degrees either way is dropped to 0.
            if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15) m_dbDeskewAngle = 0;
            System.Diagnostics.Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        }
        /// <summary>
        /// Finds one run of the left profile starting at or after nStart and below the exclusive
        /// limit passed in nEnd. The run grows while each step is at most 3 pixels and the sample
        /// is not 0; once a trend is known, a step of more than 1 against it ends the run. A
        /// previous sample equal to nLeftMinValue ends the run, unless the run is under two steps
        /// long, in which case the run restarts there. On return nEnd is the last run index,
        /// nCaculateNum the run length and dbSkewAngle the angle in degrees.
        /// </summary>
        private static void GetSkewAngleFromLeftMatrix(int[] nMatrix, ref int nStart, ref int nEnd, ref double dbSkewAngle, ref int nCaculateNum, int nLeftMinValue, int nLeftMaxValue)
        {
            int nEndboard = nEnd;
            int i;
            int nS = 0,
                nE = nEndboard - 1,
                nOffset = 3;
            Double[] dbAngle = new Double[4]; //dbAngle[0] is only used by this Method
            bool bDecrease = false;
            bool bIncrease = false;

            nS = 0;
            for (i = nStart; i < nEndboard; i++)
            {
                nS = i;
                if (nMatrix[i] != nLeftMaxValue || nMatrix[i] != 0)
                {
                    break;
                }
            }
            nE = nS;

            // At the start of each pass nE equals i - 1, so a break leaves the run ending at the
            // last accepted sample.
            for (i = nS + 1; i < nEndboard; i++)
            {
                //Recognized as a sudden increase or sudden decrease, break;
                if ((nMatrix[i] > nMatrix[i - 1] + 1 && bDecrease) || (nMatrix[i] < nMatrix[i - 1] - 1 && bIncrease))
                    break;

                //Recognized the abnormal matrix directly.
                if (! (nMatrix[i] - nMatrix[i - 1] <= nOffset && nMatrix[i - 1] - nMatrix[i] <= nOffset //Offset
                    && (nMatrix[i] <= nMatrix[i - 1] + 1 || !bDecrease) && (nMatrix[i] >= nMatrix[i - 1] - 1 || !bIncrease) //Sudden increase or sudden decrease
                    && nMatrix[i] != 0)
                    )
                {
                    nE = i - 1;
                    break;
                }

                // A run that reaches the minimum value after at least two steps ends before the
                // current sample; a shorter one is discarded and restarted at i.
                if (nMatrix[i - 1] == nLeftMinValue)
                {
                    if (nE < nS + 2)
                        nS = i;
                    else
                        break;
                }
                nE = i;

                // The trend is fixed only after the run end passes the middle of the searched
                // range, by comparing the run's first and current samples; equal samples set no
                // trend.
                if (nE > nEndboard / 2)
                {
                    if (nMatrix[nS] > nMatrix[nE])
                        bDecrease = true;
                    else
                        if (nMatrix[nS] < nMatrix[nE])
                            bIncrease = true;
                }

                // Very long runs, over 400 samples, also fix the trend from their endpoints.
                if (nE - nS > 400)
                {
                    if (nMatrix[nE] - nMatrix[nS] > 0)
                        bIncrease = true;
                    if (nMatrix[nS] - nMatrix[nE] > 0)
                        bDecrease = true;
                }
            }

            // The slope is taken end to end, dropping the last two samples when the run has more
            // than two steps. Example: nMatrix[nS] = 100 and nMatrix[nE - 2] = 90 over 200 rows
            // gives atan(0.05), about 2.86 degrees. A single-sample run gives 0.
            if (nS != nE)
            {
                if (nE - nS > 2)
                    dbAngle[0] = Math.Atan((double)(nMatrix[nS] - nMatrix[nE - 2]) / (double)(nE - 2 - nS)) * 180 / Math.PI;
                else
                    dbAngle[0] = Math.Atan((double)(nMatrix[nS] - nMatrix[nE]) / (double)(nE - nS)) * 180 / Math.PI;
            }
            else
            {
                dbAngle[0] = 0;
            }

            if (dbAngle[0] > 15 || dbAngle[0] < -15) dbAngle[0] = 0;

            // Run length in samples, counting both ends; at least 1, since nE never falls below
            // nS.
            nCaculateNum = nE - nS + 1;
            // Returning the last run index lets the caller start the next search one past it.
            nEnd = nE;
            dbSkewAngle = dbAngle[0];
        }
        /// <summary>
        /// This is the same run finder as the left one, but for the right edge. Samples equal to cx
        /// - 1 count as gaps, and a sample at the right scan limit counts as a clipped edge.
        /// </summary>
        private static void GetSkewAngleFromRightMatrix(int[] nMatrix, ref int nStart, ref int nEnd, ref double dbSkewAngle, ref int nCaculateNum, int nRightMinValue, int nRightMaxValue)
        {
            // The incoming nEnd is the exclusive limit for both loops below.
            int nEndboard = nEnd;
            int i;
            int nS = 0,
                nE = nEndboard - 1,
                nOffset = 3;
            Double[] dbAngle = new Double[4]; //dbAngle[2] is only used by this Method
            bool bDecrease = false;
            bool bIncrease = false;

            nS = 0;
            // Skips leading samples equal to the no-hit value, so the run begins at the first row
            // where the right scan found something. If all remaining rows are gaps, nS lands on
            // the last index.
            for (i = nStart; i < nEndboard; i++)
            {
                nS = i;
                if (nMatrix[i] != nRightMaxValue)
                {
                    break;
                }
            }
            nE = nS;

            // Same growth rules as the left finder: a step of more than 3 ends the run, as does a
            // step of more than 1 against an established trend or a gap sample. A previous sample
            // at nRightMinValue ends or restarts the run.
            for (i = nS + 1; i < nEndboard; i++)
            {
                if ((nMatrix[i] > nMatrix[i - 1] + 1 && bDecrease) || (nMatrix[i] < nMatrix[i - 1] - 1 && bIncrease))
                    break;

                if (!(nMatrix[i - 1] - nMatrix[i] <= nOffset && nMatrix[i] - nMatrix[i - 1] <= nOffset
                    && (nMatrix[i] <= nMatrix[i - 1] + 1 || !bDecrease) && (nMatrix[i] >= nMatrix[i - 1] - 1 || !bIncrease)
                    && nMatrix[i] != nRightMaxValue))
                {
                    nE = i - 1;
                    break;
                }

                if (nMatrix[i - 1] == nRightMinValue)
                {
                    if (nE < nS + 2)
                        nS = i;
                    else
                        break;
                }
                nE = i;

                // Trend fixing uses the middle of the searched range and the 400-sample rule,
                // exactly as on the left.
                if (nE > nEndboard / 2)
                {
                    if (nMatrix[nS] > nMatrix[nE])
                        bDecrease = true;
                    else
                        if (nMatrix[nS] < nMatrix[nE])
                            bIncrease = true;
                }

                if (nE - nS > 400)
                {
                    if (nMatrix[nE] - nMatrix[nS] > 0)
                        bIncrease = true;
                    if (nMatrix[nS] - nMatrix[nE] > 0)
                        bDecrease = true;
                }
            }

            // Angle from the first sample to the one two before the end, as on the left. A column
            // that decreases down the rows gives a positive angle here too.
            if (nS != nE)
            {
                if (nE - nS > 2)
                    dbAngle[2] = Math.Atan((double)(nMatrix[nS] - nMatrix[nE - 2]) / (double)(nE - 2 - nS)) * 180 / Math.PI;
                else
                    dbAngle[2] = Math.Atan((double)(nMatrix[nS] - nMatrix[nE]) / (double)(nE - nS)) * 180 / Math.PI;
            }
            else
            {
                dbAngle[2] = 0;
            }

            if (dbAngle[2] > 15 || dbAngle[2] < -15) dbAngle[2] = 0;

            nCaculateNum = nE - nS + 1;
            nEnd = nE;
            dbSkewAngle = dbAngle[2];
        }
        /// <summary>
        /// Run finder for a profile indexed along the image width. It differs from the side finders
        /// in three ways: any step against an established trend ends the run, the trend is also
        /// fixed once the run exceeds 200 samples, and the angle uses the true end sample and is
        /// returned negated. The scan stops two short of the limit so the look-ahead reads at i + 1
        /// and i + 2 stay inside the array.
        /// </summary>
        private static void GetSkewAngleFromTopMatrix(int[] nMatrix, ref int nStart, ref int nEnd, ref double dbSkewAngle, ref int nCaculateNum, int nTopMinValue, int nTopMaxValue)
        {
            int nEndboard = nEnd;
            int i;
            int nS = 0,
                nE = nEndboard - 1,
                nOffset = 3;
            Double[] dbAngle = new Double[4]; //dbAngle[2] is only used by this Method
            bool bDecrease = false;
            bool bIncrease = false;

            nS = nStart;
            for (i = nStart; i < nEndboard; i++)
            {
                nS = i;
                if (nMatrix[i] != nTopMaxValue || nMatrix[i] != 0)
                {
                    break;
                }
            }
            nE = nS;

            for (i = nS + 1; i < nEndboard - 2; i++)
            {
                //Recognized as sudden increase or sudden decrease, break; 
                if ((nMatrix[i] > nMatrix[i - 1] && bDecrease) || (nMatrix[i] < nMatrix[i - 1] && bIncrease))
                    break;

                //Recognized the abnormal matrix directly.
                if (!(nMatrix[i - 1] - nMatrix[i] <= nOffset && nMatrix[i] - nMatrix[i - 1] <= nOffset //Offset
                    && (nMatrix[i] <= nMatrix[i - 1] + 1 || !bDecrease) && (nMatrix[i] >= nMatrix[i - 1] - 1 || !bIncrease) //Sudden increase or sudden decrease
                    && nMatrix[i] != nTopMaxValue))
                {
                    if (nMatrix[i + 1] - nMatrix[i - 1] > nOffset || nMatrix[i + 2] - nMatrix[i - 1] > nOffset || nMatrix[i - 1] - nMatrix[i + 1] > nOffset || nMatrix[i - 1] - nMatrix[i + 2] > nOffset)
                        nE = i - 1; //Turn to next matrix, use nEndboard at next time.

                    break;
                }

                if (nMatrix[i - 1] == nTopMinValue)
                {
                    if (nE < nS + 2)
                        nS = i;
                    else
                        break;
                }
                nE = i;

                if (nE > nEndboard / 2)
                {
                    if (nMatrix[nS] > nMatrix[nE])
                        bDecrease = true;
                    else
                        if (nMatrix[nS] < nMatrix[nE])
                            bIncrease = true;
                }

                if (nE - nS > 200)
                {
                    if (nMatrix[nE] - nMatrix[nS] > 0)
                        bIncrease = true;
                    if (nMatrix[nS] - nMatrix[nE] > 0)
                        bDecrease = true;
                }
            }

            // End-to-end slope over the whole run; equal samples at both ends give 0.
            if (nS != nE)
                dbAngle[2] = Math.Atan((double)(nMatrix[nS] - nMatrix[nE]) / (double)(nE - nS)) * 180 / Math.PI;
            else
            {
                dbAngle[2] = 0;
            }

            if (dbAngle[2] > 15 || dbAngle[2] < -15) dbAngle[2] = 0;

            nCaculateNum = nE - nS + 1;
            nEnd = nE;
            // Negated, so a profile falling by 10 over 400 indices returns about -1.43 degrees.
            dbSkewAngle = 0 - dbAngle[2];
        }
        /// <summary>
        /// Same rules as the top finder, applied to the bottom profile. Samples equal to
        /// nBottomMaxValue, the no-hit row, are skipped at the start and break a run, and a
        /// previous sample at nBottomMinValue ends or restarts it. Example: row 1000 at the first
        /// run column and row 990 at a column 400 further on give atan(10 / 400), about 1.43
        /// degrees, returned as -1.43.
        /// </summary>
        private static void GetSkewAngleFromBottomMatrix(int[] nMatrix, ref int nStart, ref int nEnd, ref double dbSkewAngle, ref int nCaculateNum, int nBottomMinValue, int nBottomMaxValue)
        {
            int nEndboard = nEnd;
            int i;
            int nS = 0,
                nE = nEndboard - 1,
                nOffset = 3;
            Double[] dbAngle = new Double[4]; //dbAngle[3] is only used by this Method
            bool bDecrease = false;
            bool bIncrease = false;

            nS = nStart;
            for (i = nStart; i < nEndboard; i++)
            {
                nS = i;
                if (nMatrix[i] != nBottomMaxValue)
                {
                    break;
                }
            }
            nE = nS;

            // The limit nEndboard - 2 keeps the look-ahead reads inside the array; with nEndboard
            // = cx the last index tested is cx - 3.
            for (i = nS + 1; i < nEndboard - 2; i++)
            {
                if ((nMatrix[i] > nMatrix[i - 1] && bDecrease) || (nMatrix[i] < nMatrix[i - 1] && bIncrease))
                    break;

                if (!(nMatrix[i - 1] - nMatrix[i] <= nOffset && nMatrix[i] - nMatrix[i - 1] <= nOffset
                    && (nMatrix[i] <= nMatrix[i - 1] + 1 || !bDecrease) && (nMatrix[i] >= nMatrix[i - 1] - 1 || !bIncrease)
                    && nMatrix[i] != nBottomMaxValue))
                {
                    if (nMatrix[i + 1] - nMatrix[i - 1] > nOffset || nMatrix[i + 2] - nMatrix[i - 1] > nOffset || nMatrix[i - 1] - nMatrix[i + 1] > nOffset || nMatrix[i - 1] - nMatrix[i + 2] > nOffset)
                        nE = i - 1;

                    break;
                }

                if (nMatrix[i - 1] == nBottomMinValue)
                {
                    if (nE < nS + 2)
                        nS = i;
                    else
                        break;
                }
                nE = i;

                if (nE > nEndboard / 2)
                {
                    if (nMatrix[nS] > nMatrix[nE])
                        bDecrease = true;
                    else
                        if (nMatrix[nS] < nMatrix[nE])
                            bIncrease = true;
                }

                // Runs longer than 200 columns fix the trend from their endpoints.
                if (nE - nS > 200)
                {
                    if (nMatrix[nE] - nMatrix[nS] > 0)
                        bIncrease = true;
                    if (nMatrix[nS] - nMatrix[nE] > 0)
                        bDecrease = true;
                }
            }

            if (nS != nE)
                dbAngle[3] = Math.Atan((double)(nMatrix[nS] - nMatrix[nE]) / (double)(nE - nS)) * 180 / Math.PI;
            else
            {
                dbAngle[3] = 0;
            }

            if (dbAngle[3] > 15 || dbAngle[3] < -15) dbAngle[3] = 0;

            // Run length in columns, both ends included.
            nCaculateNum = nE - nS + 1;
            nEnd = nE;
            dbSkewAngle = 0 - dbAngle[3];
        }
        /// <summary>
        /// Least-squares slope of nMatrix[i] against i over indices nStart to nEnd - 1, returned as
        /// the negated arctangent in degrees. The y-named sums collect the index and the x-named
        /// sums collect the sample. Example: samples 10, 9, 8 at indices 0 to 2 give n = 3, an
        /// index sum of 3, a sample sum of 27, a product sum of 25 and a square sum of 5. The slope
        /// is (75 - 81) / (15 - 9) = -1, so the result is 45 degrees. With fewer than two indices
        /// the denominator is 0 and the result is NaN.
        /// </summary>
        private static double GetSkewAngleBySlopeFunctionVertical(int[] nMatrix, int nStart, int nEnd)
        {
            double dbSkewAngle = 0;
            int fLength = 0;
            long x_Sum = 0, y_Sum = 0, xy_Add = 0, xx_Add = 0;
            for (int i = nStart; i < nEnd; i++)
            {
                xy_Add += i * nMatrix[i];
                y_Sum += i;
                x_Sum += nMatrix[i];
                xx_Add += i * i;
                fLength++;
            }
            // The numerator is converted to double before dividing, so the slope keeps its
            // fraction.
            dbSkewAngle = Math.Atan(0 - ((double)(fLength * xy_Add - y_Sum * x_Sum) / (fLength * xx_Add - y_Sum * y_Sum))) * 180 / Math.PI;
            return dbSkewAngle;
        }
        /// <summary>
        /// Variant that uses only the left and right profiles and finds four runs directly: from
        /// the top and from the bottom of each profile. Each run keeps growing while neighbouring
        /// samples differ by at most 4 and are not gaps, under a trend rule like the run finders'.
        /// The longest of the four runs supplies the angle.
        /// </summary>
        public unsafe void GetSkewAngleWithWeighted(Bitmap bmpOriginal)
        {
            System.Diagnostics.Debug.WriteLine("> Enter GetSkewAngleWithWeighted..");
            m_bmpResize = bmpOriginal;
            int cx = m_bmpResize.Width;
            int cy = m_bmpResize.Height;

            // The right profile's no-hit value, used below as its gap marker.
            int nR1 = cx - 1;
            // Band from one tenth to nine tenths of the height; cy = 1000 gives rows 100 to 900,
            // 801 samples.
            int nT1 = cy / 10;
            int nB1 = cy * 9 / 10;
            int nC = cx / 2;
            int nMatrixNum = nB1 - nT1 + 1;
            int[] nMatrixFromLeft = new int[nMatrixNum];
            int[] nMatrixFromRight = new int[nMatrixNum];

            for (int i = 0; i < nMatrixNum; i++)
            {
                nMatrixFromLeft[i] = 0;
                nMatrixFromRight[i] = cx - 1;
            }

            // Threshold for this method's foreground test, lower than the 50 used by
            // GetSkewAngleWithConvolutionAndMatrix.
            int nThreshhold = 30;
            BitmapData inputData = bmpOriginal.LockBits(new Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height),
                    ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            IntPtr pInput = inputData.Scan0;

            byte aB0 = 0;
            byte aG0 = 0;
            byte aR0 = 0;

            unsafe
            {
                byte* pdata = (byte*)(void*)pInput;

                // Captures inputData, so Stride is read from it on each call.
                Func<int, int, bool> pFromLeft_GetForegroundPixel = (x, y) =>
                {
                    if (Processbasic.ImageProcessExtensions.is_3ByteForeGround(pdata, x, y, inputData.Stride, nThreshhold, aB0, aG0, aR0))
                        return true;
                    return false;
                };
                #region Get Edge Matrix from Left
                // Unlike the other method, this search starts at column 0 and records the first
                // foreground hit plus 1, with no border test.
                for (int y = nT1; y <= nB1; y++)
                {
                    for (int x = 0; x < nC; x++)
                    {
                        if (!pFromLeft_GetForegroundPixel(x, y))
                            continue;
                        nMatrixFromLeft[y - nT1] = x + 1;
                        break;
                    }
                }
                #endregion
                #region Get Edge Matrix from Right
                // Right scan as in the other method but without border jumps: stores the hit
                // column minus 1, or keeps cx - 1 when nothing is found.
                for (int y = nT1; y <= nB1; y++)
                {
                    for (int x = cx - 3; x > nC; x--)
                    {
                        if (!pFromLeft_GetForegroundPixel(x, y))
                            continue;
                        nMatrixFromRight[y - nT1] = x - 1;
                        break;
                    }
                }
                #endregion
            }

            bmpOriginal.UnlockBits(inputData);

            // nOffset is the largest step between neighbouring samples that keeps a run going
            // here, one more than in the run finders.
            int nStart = 0;
            int nEnd = nMatrixNum - 1;
            int nOffset = 4;
            double[] dbAngleMatrix = new double[4];
            int[] nCaculateNumMatrix = new int[4];
            bool bIncrease = false;
            bool bDecrease = false;

            #region Debug outputs
            nStart = 0;
            nEnd = nMatrixNum - 1;
            // Run 0, left profile from the top: nStart becomes the first row with a hit, or the
            // last index if there is none, and the run then grows downward. For a profile with no
            // hits, nStart and nEnd both end at the last index, giving angle 0 and count 1.
            for (int i = 0; i < nMatrixNum; i++)
            {
                nStart = i;
                if (nMatrixFromLeft[i] != 0)
                {
                    break;
                }
            }
            // Each new sample must stay within 4 of the previous one and must not be 0. Once a
            // trend is fixed, it must not step more than 1 against it. The first failing row ends
            // the run at the row before.
            for (int i = nStart + 1; i < nMatrixNum; i++)
            {
                if (!(nMatrixFromLeft[i] - nMatrixFromLeft[i - 1] <= nOffset && nMatrixFromLeft[i - 1] - nMatrixFromLeft[i] <= nOffset
                    && (nMatrixFromLeft[i] <= nMatrixFromLeft[i - 1] + 1 || !bDecrease) && (nMatrixFromLeft[i] >= nMatrixFromLeft[i - 1] - 1 || !bIncrease)
                    && nMatrixFromLeft[i] != 0))
                {
                    nEnd = i - 1;
                    break;
                }
                nEnd = i;
                if (nEnd > nMatrixNum / 2)
                {
                    if (nMatrixFromLeft[nStart] > nMatrixFromLeft[nEnd])
                        bDecrease = true;
                    else
                        if (nMatrixFromLeft[nStart] < nMatrixFromLeft[nEnd])
                            bIncrease = true;
                }
            }
            // Same end-to-end slope as the run finders, over the full run. Example: samples 120 at
            // nStart and 110 at nEnd 300 rows later give atan(10 / 300), about 1.91 degrees.
            if (nStart != nEnd)
                dbAngleMatrix[0] = Math.Atan((double)(nMatrixFromLeft[nStart] - nMatrixFromLeft[nEnd]) / (double)(nEnd - nStart)) * 180 / Math.PI;
            else
                dbAngleMatrix[0] = 0;

            if (dbAngleMatrix[0] > 15 || dbAngleMatrix[0] < -15) dbAngleMatrix[0] = 0;
            nCaculateNumMatrix[0] = nEnd - nStart + 1;
            System.Diagnostics.Debug.WriteLine("dbAngleMatrix[0], Min = " + nStart + ", Max = " + nEnd);

            bIncrease = false;
            bDecrease = false;
            // Run 1, left profile from the bottom: nStart is the last row with a hit and the run
            // grows upward. nEnd therefore ends at or below nStart, and the count is nStart - nEnd
            // + 1.
            nStart = nMatrixNum - 1;
            nEnd = 0;
            for (int i = nMatrixNum; i > 0; i--)
            {
                nStart = i - 1;
                if (nMatrixFromLeft[i - 1] != 0)
                {
                    break;
                }
            }
            for (int i = nStart; i > 0; i--)
            {
                if (!(nMatrixFromLeft[i - 1] - nMatrixFromLeft[i] <= nOffset && nMatrixFromLeft[i] - nMatrixFromLeft[i - 1] <= nOffset
                    && (nMatrixFromLeft[i] <= nMatrixFromLeft[i - 1] + 1 || !bDecrease) && (nMatrixFromLeft[i] >= nMatrixFromLeft[i - 1] - 1 || !bIncrease)
                    && nMatrixFromLeft[i - 1] != 0))
                {
                    nEnd = i;
                    break;
                }
                nEnd = i - 1;
                // The trend is fixed once the run has climbed above the middle row. bIncrease
                // still means the profile grows with the row index, as in run 0, even though the
                // walk goes toward lower indices.
                if (nEnd < nMatrixNum / 2)
                {
                    if (nMatrixFromLeft[nStart] > nMatrixFromLeft[nEnd])
                        bIncrease = true;
                    else
                        if (nMatrixFromLeft[nStart] < nMatrixFromLeft[nEnd])
                            bDecrease = true;
                }
            }
            // The numerator is the upper sample minus the lower one, so the angle has the same
            // orientation as run 0.
            if (nStart != nEnd)
                dbAngleMatrix[1] = Math.Atan((double)(nMatrixFromLeft[nEnd] - nMatrixFromLeft[nStart]) / (double)(nStart - nEnd)) * 180 / Math.PI;
            else
                dbAngleMatrix[1] = 0;

            if (dbAngleMatrix[1] > 15 || dbAngleMatrix[1] < -15) dbAngleMatrix[1] = 0;
            nCaculateNumMatrix[1] = nStart - nEnd + 1;
            System.Diagnostics.Debug.WriteLine("dbAngleMatrix[1], Min = " + nStart + ", Max = " + nEnd);

            bIncrease = false;
            bDecrease = false;
            // Run 2 repeats run 0 on the right profile, with nR1 instead of 0 as the gap value.
            nStart = 0;
            nEnd = nMatrixNum - 1;
            for (int i = 0; i < nMatrixNum; i++)
            {
                nStart = i;
                if (nMatrixFromRight[i] != nR1)
                {
                    break;
                }
            }
            for (int i = nStart + 1; i < nMatrixNum; i++)
            {
                if (!(nMatrixFromRight[i - 1] - nMatrixFromRight[i] <= nOffset && nMatrixFromRight[i] - nMatrixFromRight[i - 1] <= nOffset
                    && (nMatrixFromRight[i] <= nMatrixFromRight[i - 1] + 1 || !bDecrease) && (nMatrixFromRight[i] >= nMatrixFromRight[i - 1] - 1 || !bIncrease)
                    && nMatrixFromRight[i] != nR1))
                {
                    nEnd = i - 1;
                    break;
                }
                nEnd = i;
                if (nEnd > nMatrixNum / 2)
                {
                    if (nMatrixFromRight[nStart] > nMatrixFromRight[nEnd])
                        bDecrease = true;
                    else
                        if (nMatrixFromRight[nStart] < nMatrixFromRight[nEnd])
                            bIncrease = true;
                }
            }
            if (nStart != nEnd)
                dbAngleMatrix[2] = Math.Atan((double)(nMatrixFromRight[nStart] - nMatrixFromRight[nEnd]) / (double)(nEnd - nStart)) * 180 / Math.PI;
            else
                dbAngleMatrix[2] = 0;

            if (dbAngleMatrix[2] > 15 || dbAngleMatrix[2] < -15) dbAngleMatrix[2] = 0;
            nCaculateNumMatrix[2] = nEnd - nStart + 1;
            System.Diagnostics.Debug.WriteLine("dbAngleMatrix[2], Min = " + nStart + ", Max = " + nEnd);

            bIncrease = false;
            bDecrease = false;
            // Run 3 repeats run 1 on the right profile, with nR1 as the gap value.
            nStart = nMatrixNum - 1;
            nEnd = 0;
            for (int i = nMatrixNum; i > 0; i--)
            {
                nStart = i - 1;
                if (nMatrixFromRight[i - 1] != nR1)
                {
                    break;
                }
            }
            for (int i = nStart; i > 0; i--)
            {
                if (!(nMatrixFromRight[i] - nMatrixFromRight[i - 1] <= nOffset && nMatrixFromRight[i - 1] - nMatrixFromRight[i] <= nOffset
                    && (nMatrixFromRight[i] <= nMatrixFromRight[i - 1] + 1 || !bDecrease) && (nMatrixFromRight[i] >= nMatrixFromRight[i - 1] - 1 || !bIncrease)
                    && nMatrixFromRight[i - 1] != nR1))
                {
                    nEnd = i;
                    break;
                }
                nEnd = i - 1;
                if (nEnd < nMatrixNum / 2)
                {
                    if (nMatrixFromRight[nStart] > nMatrixFromRight[nEnd])
                        bIncrease = true;
                    else
                        if (nMatrixFromRight[nStart] < nMatrixFromRight[nEnd])
                            bDecrease = true;
                }
            }
            if (nStart != nEnd)
                dbAngleMatrix[3] = Math.Atan((double)(nMatrixFromRight[nEnd] - nMatrixFromRight[nStart]) / (double)(nStart - nEnd)) * 180 / Math.PI;
            else
                dbAngleMatrix[3] = 0;

            if (dbAngleMatrix[3] > 15 || dbAngleMatrix[3] < -15) dbAngleMatrix[3] = 0;
            nCaculateNumMatrix[3] = nStart - nEnd + 1;

            System.Diagnostics.Debug.WriteLine("dbAngleMatrix[3], Min = " + nStart + ", Max = " + nEnd);
            System.Diagnostics.Debug.WriteLine("");

            System.Diagnostics.Debug.WriteLine("Left,  Up     angle = " + dbAngleMatrix[0].ToString("#0.##") + ", " + nCaculateNumMatrix[0]);
            System.Diagnostics.Debug.WriteLine("Left,  Bottom angle = " + dbAngleMatrix[1].ToString("#0.##") + ", " + nCaculateNumMatrix[1]);
            System.Diagnostics.Debug.WriteLine("Right, Up     angle = " + dbAngleMatrix[2].ToString("#0.##") + ", " + nCaculateNumMatrix[2]);
            System.Diagnostics.Debug.WriteLine("Right, Bottom angle = " + dbAngleMatrix[3].ToString("#0.##") + ", " + nCaculateNumMatrix[3]);
            #endregion

            // Takes the longest of the four runs, keeping the lowest index on ties.
            int nIdx = 0;
            int nMax = 0;
            for (int i = 0; i < 4; i++)
            {
                if (nCaculateNumMatrix[i] > nMax)
                {
                    nIdx = i;
                    nMax = nCaculateNumMatrix[i];
                }
            }
            // If all four runs span the whole band, the top-started runs of the two sides are
            // compared and the smaller absolute angle is used, the left on a tie.
            if (nCaculateNumMatrix[0] == nMatrixNum && nCaculateNumMatrix[1] == nMatrixNum && nCaculateNumMatrix[2] == nMatrixNum && nCaculateNumMatrix[3] == nMatrixNum)
            {
                if (Math.Abs(dbAngleMatrix[0]) > Math.Abs(dbAngleMatrix[2]))
                    nIdx = 2;
                else
                    nIdx = 0;
            }


            // As in the other method, the correction is the negated angle, dropped to 0 beyond 15
            // degrees either way.
            m_dbDeskewAngle = (0 - dbAngleMatrix[nIdx]);
            if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15) m_dbDeskewAngle = 0;
            System.Diagnostics.Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        }
    }
}
