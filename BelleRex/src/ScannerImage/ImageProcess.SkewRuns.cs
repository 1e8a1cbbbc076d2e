/*
 * Estimates how far a 24-bit image is rotated by finding, along each row, the first strong
 * brightness or colour edge from the left and from the right, and, along each column, the first
 * such edge rising from the bottom. The public method locks the bitmap and fills three position
 * arrays through local lambdas. These lambdas share the captured t0–t2 and nMax, and nMax tells
 * the caller where a lambda's pixel walk stopped. After unlocking, each array is cut into smooth
 * runs by repeated calls to a GetSkewAngleFrom*Matrix helper, where each call resumes one past the
 * previous run's end and the longest run's angle is kept. The method then chooses between the side
 * and bottom estimates and stores the negated angle in m_dbDeskewAngle; it returns nothing.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;


namespace ScannerImage
{
    internal partial class ImageProcess
    {
        /// <summary>
        /// Works in three phases: edge scans while the bitmap is locked, run fitting on each
        /// position array, then choosing the final angle. The bitmap is also kept in m_bmpResize.
        /// </summary>
        unsafe public void GetSkewAngleWithConvolutionAndMatrix(Bitmap bmpOriginal)
        {
            Debug.WriteLine("> Enter GetSkewAngleWithWeighted..");

            m_bmpResize = bmpOriginal;

            int nWidth, nHeight;

            nWidth = m_bmpResize.Width;
            nHeight = m_bmpResize.Height;

            int x = 0;
            int y = 0;

            // Rows from a sixth of the height to nine tenths of it are scanned, e.g. height 1200
            // gives rows 200..1080.
            int nTop = nHeight / 6;
            int nBotton = (nHeight * 9) / 10;
            // When the top margin is smaller than m_nGapOfBottomMost, the bottom limit instead
            // keeps that gap plus 10 rows clear of the bottom, e.g. height 1200 and gap 250 give
            // nBotton 940.
            if (nTop < m_nGapOfBottomMost)
                nBotton = nHeight - m_nGapOfBottomMost - 10;

            int nHalfOfWidth = nWidth / 2;

            // Inclusive row count; one left and one right entry per scanned row, indexed as y -
            // nTop.
            int nDistanceOfTopNBotton = nBotton - nTop + 1;


            int[] nLeftMatrix = new int[nDistanceOfTopNBotton];
            int[] nRightMatrix = new int[nDistanceOfTopNBotton];
            int[] nBottomMatrix = new int[nWidth];


            // Defaults mark rows where no edge is found: 0 on the left and nWidth - 1 on the
            // right. The run helpers skip and stop at exactly these values.
            for (x = 0; x < nDistanceOfTopNBotton; x++)
            {
                nLeftMatrix[x] = 0;
                nRightMatrix[x] = nWidth - 1;
            }


            for (x = 0; x < nWidth; x++)
            {
                // nHeight - 1 marks a column with no bottom edge; the same value is later passed
                // as nBottomMaxValue.
                nBottomMatrix[x] = m_bmpResize.Height - 1;
            }


            // Gradient threshold for side edges; bottom edges use nThreshhold - 10, i.e. 40.
            int nThreshhold = 50;

            // lock bitmap
            BitmapData bmData = bmpOriginal.LockBits(new Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height),
                                                       System.Drawing.Imaging.ImageLockMode.ReadOnly,
                                                       PixelFormat.Format24bppRgb);

            // These channel differences are captured and overwritten by every lambda below; their
            // values are only meaningful inside a single lambda call.
            int t0 = 0;
            int t1 = 0;
            int t2 = 0;

            // Set by the TextBlock lambdas to the last index their walk reached; callers read it
            // immediately after a true result.
            int nMax = 0;



            // Horizontal gradient test: for each channel, the sum of the two pixels to the left
            // minus the two to the right, as an absolute value. x2 must lie in 2..nWidth-3 because
            // columns x2-2 to x2+2 are read. The test is used by both the left and the right scan.
            Func<int, int, bool> IsThisLeftEdgePoint = (x2, y2)  =>
            {
                unsafe
                {
                    // Three bytes per pixel; rows start Stride bytes apart, because Stride can
                    // include padding beyond nWidth * 3.
                    byte* src = (byte*)(bmData.Scan0.ToPointer());
                    int rowSrc = bmData.Stride;

                    // E.g. left bytes 200 and 200 against right bytes 40 and 40 give 320, well
                    // above 50.
                    t0 = src[(x2 - 2) * 3 + y2 * rowSrc] + src[(x2 - 1) * 3 + y2 * rowSrc] - src[(x2 + 1) * 3 + y2 * rowSrc] - src[(x2 + 2) * 3 + y2 * rowSrc];
                    if (t0 < 0) t0 = -t0;

                    t1 = src[(x2 - 2) * 3 + y2 * rowSrc + 1] + src[(x2 - 1) * 3 + y2 * rowSrc + 1] - src[(x2 + 1) * 3 + y2 * rowSrc + 1] - src[(x2 + 2) * 3 + y2 * rowSrc + 1];
                    if (t1 < 0) t1 = -t1;

                    t2 = src[(x2 - 2) * 3 + y2 * rowSrc + 2] + src[(x2 - 1) * 3 + y2 * rowSrc + 2] - src[(x2 + 1) * 3 + y2 * rowSrc + 2] - src[(x2 + 2) * 3 + y2 * rowSrc + 2];
                    if (t2 < 0) t2 = -t2;

                    // A pixel also counts as an edge when any two of its own channels differ by
                    // more than 50, so strongly coloured pixels trigger even without a brightness
                    // step.
                    if (t0 > nThreshhold || t1 > nThreshhold || t2 > nThreshhold ||
                        src[x2 * 3 + y2 * rowSrc]     - src[x2 * 3 + y2 * rowSrc + 1] > 50 ||
                        src[x2 * 3 + y2 * rowSrc + 1] - src[x2 * 3 + y2 * rowSrc    ] > 50 ||
                        src[x2 * 3 + y2 * rowSrc]     - src[x2 * 3 + y2 * rowSrc + 2] > 50 ||
                        src[x2 * 3 + y2 * rowSrc + 2] - src[x2 * 3 + y2 * rowSrc    ] > 50 ||
                        src[x2 * 3 + y2 * rowSrc + 1] - src[x2 * 3 + y2 * rowSrc + 2] > 50 ||
                        src[x2 * 3 + y2 * rowSrc + 2] - src[x2 * 3 + y2 * rowSrc + 1] > 50)
                        return true;
                }

                return false;
            };


            // Vertical version of the gradient test, reading rows y2-2 to y2+2, so y2 must lie in
            // 2..nHeight-3; the threshold here is 40.
            Func<int, int, bool> IsThisTopEdgePoint = (x2, y2) =>
            {
                unsafe
                {
                    byte* src = (byte*)(bmData.Scan0.ToPointer());
                    int rowSrc = bmData.Stride;

                    t0 = src[x2 * 3 + (y2 - 2) * rowSrc] + src[x2 * 3 + (y2 - 1) * rowSrc] - src[x2 * 3 + (y2 + 1) * rowSrc] - src[x2 * 3 + (y2 + 2) * rowSrc];
                    if (t0 < 0) t0 = -t0;

                    t1 = src[x2 * 3 + (y2 - 2) * rowSrc + 1] + src[x2 * 3 + (y2 - 1) * rowSrc + 1] - src[x2 * 3 + (y2 + 1) * rowSrc + 1] - src[x2 * 3 + (y2 + 2) * rowSrc + 1];
                    if (t1 < 0) t1 = -t1;

                    t2 = src[x2 * 3 + (y2 - 2) * rowSrc + 2] + src[x2 * 3 + (y2 - 1) * rowSrc + 2] - src[x2 * 3 + (y2 + 1) * rowSrc + 2] -  src[x2 * 3 + (y2 + 2) * rowSrc + 2];
                    if (t2 < 0) t2 = -t2;

                    if (t0 > (nThreshhold - 10) || t1 > (nThreshhold - 10) || t2 > (nThreshhold - 10))
                        return true;
               }

                return false;
            };


            // True when the pixel is brighter than the one above it in all three channels. It then
            // walks upward until the pixel above is brighter in every channel again, leaving that
            // row in nMax.
            Func<int, int, bool> IsThisTextBlockPointHorizontallyBackward = (x2, y2) =>
            {
                unsafe
                {
                    byte* src = (byte*)(bmData.Scan0.ToPointer());
                    int rowSrc = bmData.Stride;

                    if ((src[x2 * 3 + y2 * rowSrc] > src[x2 * 3 + (y2 - 1) * rowSrc]) &&
                        (src[x2 * 3 + y2 * rowSrc + 1] > src[x2 * 3 + (y2 - 1) * rowSrc + 1]) &&
                        (src[x2 * 3 + y2 * rowSrc + 2] > src[x2 * 3 + (y2 - 1) * rowSrc + 2]))
                    {
                        // Moves up at most 20 rows; if no brighter pixel appears, nMax ends at y2
                        // - 19 and the result is still true.
                        for (int x3 = y2; x3 > y2 - 20; x3--)
                        {
                            nMax = x3;

                            t0 = src[x2 * 3 + (x3 - 1) * rowSrc] - src[x2 * 3 + x3 * rowSrc];
                            t1 = src[x2 * 3 + (x3 - 1) * rowSrc + 1] - src[x2 * 3 + x3 * rowSrc + 1];
                            t2 = src[x2 * 3 + (x3 - 1) * rowSrc + 2] - src[x2 * 3 + x3 * rowSrc + 2];

                            if (t0 > 0 && t1 > 0 && t2 > 0)
                                break;
                        }

                        return true;
                    }
                }

                return false;
            };


            // Rejects pixels with any channel under 50. Otherwise, when the pixel is brighter than
            // its right neighbour in all channels, it walks right through the darkening and leaves
            // the stopping column in nMax.
            Func<int, int, bool> IsThisTextBlockPointVerticallyForward = (x2, y2) =>
            {
                unsafe
                {
                    byte* src = (byte*)(bmData.Scan0.ToPointer());
                    int rowSrc = bmData.Stride;

                    if (src[x2 * 3 + y2 * rowSrc] < 50 || src[x2 * 3 + y2 * rowSrc + 1] < 50 || src[x2 * 3 + y2 * rowSrc + 2] < 50)
                        return false;

                    if ((src[x2 * 3 + y2 * rowSrc] > src[(x2 + 1) * 3 + y2 * rowSrc]) &&
                        (src[x2 * 3 + y2 * rowSrc + 1] > src[(x2 + 1) * 3 + y2 * rowSrc + 1]) &&
                        (src[x2 * 3 + y2 * rowSrc + 2] > src[(x2 + 1) * 3 + y2 * rowSrc + 2]))
                    {
                        // At most 10 columns, reading up to x2 + 10. The walk stops where
                        // brightness rises again in all channels or where the pixel becomes
                        // coloured.
                        for (int x3 = x2; x3 < x2 + 10; x3++)
                        {
                            nMax = x3;

                            t0 = src[(x3 + 1) * 3 + y2 * rowSrc] - src[x3 * 3 + y2 * rowSrc];
                            t1 = src[(x3 + 1) * 3 + y2 * rowSrc + 1] - src[x3 * 3 + y2 * rowSrc + 1];
                            t2 = src[(x3 + 1) * 3 + y2 * rowSrc + 2] - src[x3 * 3 + y2 * rowSrc + 2];

                            if (t0 > 0 && t1 > 0 && t2 > 0)
                            {
                                break;
                            }
                            else
                            {
                                // Stops when any two channels differ by more than 20 either way,
                                // i.e. the pixel is no longer grey.
                                t0 = src[x3 * 3 + y2 * rowSrc    ] - src[x3 * 3 + y2 * rowSrc + 1];
                                t1 = src[x3 * 3 + y2 * rowSrc + 1] - src[x3 * 3 + y2 * rowSrc + 2];
                                t2 = src[x3 * 3 + y2 * rowSrc + 2] - src[x3 * 3 + y2 * rowSrc    ];
                                if (t0 > 20 || t1 > 20 || t2 > 20 || t0 < -20 || t1 < -20 || t2 < -20)
                                {
                                    break;
                                }
                            }
                        }

                        return true;
                    }
                }

                return false;
            };


            // Mirror of the forward walk, moving left from x2 down to x2 - 9 and reading as far as
            // x2 - 10.
            Func<int, int, bool> IsThisTextBlockPointVerticallyBackward = (x2, y2) =>
            {
                unsafe
                {
                    byte* src = (byte*)(bmData.Scan0.ToPointer());
                    int rowSrc = bmData.Stride;

                    if (src[x2 * 3 + y2 * rowSrc] < 50 || src[x2 * 3 + y2 * rowSrc + 1] < 50 || src[x2 * 3 + y2 * rowSrc + 2] < 50)
                        return false;

                    if ((src[x2 * 3 + y2 * rowSrc] > src[(x2 - 1) * 3 + y2 * rowSrc]) &&
                        (src[x2 * 3 + y2 * rowSrc + 1] > src[(x2 - 1) * 3 + y2 * rowSrc + 1]) &&
                        (src[x2 * 3 + y2 * rowSrc + 2] > src[(x2 - 1) * 3 + y2 * rowSrc + 2]))
                    {
                        for (int x3 = x2; x3 > x2 - 10; x3--)
                        {
                            nMax = x3;

                            t0 = src[(x3 - 1) * 3 + y2 * rowSrc] - src[x3 * 3 + y2 * rowSrc];
                            t1 = src[(x3 - 1) * 3 + y2 * rowSrc + 1] - src[x3 * 3 + y2 * rowSrc + 1];
                            t2 = src[(x3 - 1) * 3 + y2 * rowSrc + 2] - src[x3 * 3 + y2 * rowSrc + 2];

                            if (t0 > 0 && t1 > 0 && t2 > 0)
                            {
                                break;
                            }
                            else
                            {
                                t0 = src[x3 * 3 + y2 * rowSrc    ] - src[x3 * 3 + y2 * rowSrc + 1];
                                t1 = src[x3 * 3 + y2 * rowSrc + 1] - src[x3 * 3 + y2 * rowSrc + 2];
                                t2 = src[x3 * 3 + y2 * rowSrc + 2] - src[x3 * 3 + y2 * rowSrc    ];
                                if (t0 > 20 || t1 > 20 || t2 > 20 || t0 < -20 || t1 < -20 || t2 < -20)
                                {
                                    break;
                                }
                            }
                        }

                        return true;
                    }
                }

                return false;
            };


            // For each row, only the first edge from the left within the left half is recorded.
            for (y = nTop; y <= nBotton; y++)
            {
                // 从左侧开始，判断是否是左侧边框线上的像素段
                for (x = 2; x < nHalfOfWidth; x++)
                {
                    if (IsThisLeftEdgePoint(x, y))
                    {
                        // The edge window can fire a pixel before the descent begins, so the walk
                        // is tried at x and then at x + 1; if neither starts, x stays at the edge
                        // point.
                        if (IsThisTextBlockPointVerticallyForward(x, y))
                        {
                            x = nMax;
                        }
                        else if (IsThisTextBlockPointVerticallyForward(x + 1, y))
                        {
                            x = nMax;
                        }

                        // E.g. an edge at 120 whose walk stops at 124 records 125, one column past
                        // the dark step.
                        nLeftMatrix[y - nTop] = x + 1; 

                        break;
                    }
                }
            }

            for (y = nTop; y <= nBotton; y++)
            {
                // Starts at nWidth - 3 so the five-pixel window stays inside the row, and stops at
                // the midpoint.
                for (x = nWidth - 3; x > nHalfOfWidth; x--)
                {
                    if (IsThisLeftEdgePoint(x, y))
                    {
                        if (IsThisTextBlockPointVerticallyBackward(x, y))
                        {
                            x = nMax;
                        }
                        else if (IsThisTextBlockPointVerticallyBackward(x - 1, y))
                        {
                            x = nMax;
                        }

                        // Mirrors the left side, recording one column inward of where the leftward
                        // walk stopped.
                        nRightMatrix[y - nTop] = x - 1;

                        break;
                    }
                }
            }

            // Three quarters of the height, rounded down through the quarter, e.g. 1002 gives 250
            // * 3 = 750. Only the bottom quarter is searched.
            int nHalfOfHeight = (nHeight >> 2) * 3;

            for (x = 0; x < nWidth; x++)
            {
                // Starts at nHeight - 3 so rows y + 1 and y + 2 of the window exist, and moves
                // upward.
                for (y = nHeight - 3; y > nHalfOfHeight; y--)
                {
                    if (IsThisTopEdgePoint(x, y))
                    {
                        if (IsThisTextBlockPointHorizontallyBackward(x, y))
                        {
                            y = nMax;
                        }
                        else if (IsThisTextBlockPointHorizontallyBackward(x, y - 1))
                        {
                            y = nMax;
                        }

                        // Either the row where the upward walk stopped or the edge row itself.
                        nBottomMatrix[x] = y;

                        break;
                    }
                }
            }


            // All lambda calls must happen before this point, because they read through
            // bmData.Scan0, which is no longer valid once the bits are unlocked.
            bmpOriginal.UnlockBits(bmData);


            // Index 0 holds the left result, 1 the right and 3 the bottom; each slot keeps the
            // angle of its longest run and that run's length.
            double[] dbSkewAngle = new double[4];
            int[] nCaculateNum = new int[4];


            int i, nStart, nEnd;
            double dbAngle;
            int nRet;


            nStart = 0;
            nEnd = 0;

            nCaculateNum[0] = 0;
            dbSkewAngle[0] = 0.0000;
            nCaculateNum[1] = 0;
            dbSkewAngle[1] = 0.0000;
            nCaculateNum[2] = 0;
            dbSkewAngle[2] = 0.0000;
            nCaculateNum[3] = 0;
            dbSkewAngle[3] = 0.0000;

            // Each call finds one run starting at or after nStart and sets nEnd to its last index;
            // the next call starts at nEnd + 1. nEnd never falls below nStart, so the loop ends
            // once the array's last index is reached.
            for (x = nStart; nEnd < nDistanceOfTopNBotton - 1; )
            {
                GetSkewAngleFromLeftMatrix(nLeftMatrix, ref nStart, ref nEnd, out dbAngle, out nRet, 0);

                nStart = nEnd + 1;

                // Strict comparison keeps the earliest run when two runs are equally long.
                if (nCaculateNum[0] < nRet)
                {
                    dbSkewAngle[0] = dbAngle;
                    nCaculateNum[0] = nRet;
                }
            }


            nStart = 0;
            nEnd = 0;

            for (x = nStart; nEnd < nDistanceOfTopNBotton - 1; )
            {
                // nWidth - 1 is the right array's no-edge marker, so those rows are skipped as
                // blanks.
                GetSkewAngleFromRightMatrix(nRightMatrix, ref nStart, ref nEnd, out dbAngle, out nRet, nWidth - 1);

                nStart = nEnd + 1;

                if (nCaculateNum[1] < nRet)
                {
                    dbSkewAngle[1] = dbAngle;
                    nCaculateNum[1] = nRet;
                }
            }


            nStart = 0;
            nEnd = 0;

            for (x = nStart; nEnd < nWidth - 1; )
            {
                // nHeight - 1 is the bottom array's no-edge marker.
                GetSkewAngleFromBottomMatrix(nBottomMatrix, ref nStart, ref nEnd, out dbAngle, out nRet, nHeight - 1);

                nStart = nEnd + 1;

                if (nCaculateNum[3] < nRet)
                {
                    dbSkewAngle[3] = dbAngle;
                    nCaculateNum[3] = nRet;
                }
            }

            Debug.WriteLine("");
            Debug.WriteLine("Left,  Up     angle = " + dbSkewAngle[0].ToString("#0.##") + ", " + nCaculateNum[0]);
            Debug.WriteLine("Right, Up     angle = " + dbSkewAngle[1].ToString("#0.##") + ", " + nCaculateNum[1]);
            Debug.WriteLine("Right, Bottom angle = " + dbSkewAngle[3].ToString("#0.##") + ", " + nCaculateNum[3]);


            int j = 0;
            int nValue = 0;

            // Chooses left or right by the longer run; ties and the case where both are 0 keep the
            // left side.
            for (i = 0; i < 2; i++)
            {
                if (nCaculateNum[i] > nValue)
                {
                    j = i;
                    nValue = nCaculateNum[i];
                }
            }


            // When both sides form a single run over the whole row span, the smaller absolute
            // angle wins instead.
            if (nCaculateNum[0] == nDistanceOfTopNBotton && nCaculateNum[1] == nDistanceOfTopNBotton)
            {
                if (Math.Abs(dbSkewAngle[0]) > Math.Abs(dbSkewAngle[1]))
                    j = 1;
                else
                    j = 0;
            }


            // The stored value is the negated measured angle.
            m_dbDeskewAngle = 0 - dbSkewAngle[j];

            bool bIsPositive = true;

            if (dbSkewAngle[j] >= 0)
            {
                bIsPositive = true;
            }
            else
            {
                bIsPositive = false;
            }


            // The bottom estimate is considered only when the side run covers at most four fifths
            // of the rows, e.g. 704 of 881.
            if (nCaculateNum[j] <= ((nDistanceOfTopNBotton * 4) / 5))
            {
                // A bottom run more than twice as long as the side run wins outright.
                if (nCaculateNum[3] > (nCaculateNum[j] * 2))
                {
                    m_dbDeskewAngle = 0 - dbSkewAngle[3];
                }
                else if (Math.Abs(nCaculateNum[3] - nCaculateNum[j]) < 100)
                {
                    if (Math.Abs(dbSkewAngle[3]) < Math.Abs(dbSkewAngle[j]))
                        m_dbDeskewAngle = 0 - dbSkewAngle[3];
                }
                else if ((nCaculateNum[3] - nCaculateNum[j] > 200) && (Math.Abs(dbSkewAngle[3]) < Math.Abs(dbSkewAngle[j])))

                {
                    // The bottom angle must also be nonzero and share the side angle's sign; a
                    // side angle of 0 counts as positive.
                    if ((dbSkewAngle[3] > 0 && bIsPositive == true) || (dbSkewAngle[3] < 0 && bIsPositive == false))
                    {
                        m_dbDeskewAngle = 0 - dbSkewAngle[3];
                    }
                }
                else if (nCaculateNum[3] - nCaculateNum[j] > 400)
                {
                    if ((dbSkewAngle[3] > 0 && bIsPositive == true) || (dbSkewAngle[3] < 0 && bIsPositive == false))
                    {
                        m_dbDeskewAngle = 0 - dbSkewAngle[3];
                    }
                }
            }



            // Final limit: anything beyond ±15 degrees is discarded as 0.
            if (m_dbDeskewAngle > 15.00 || m_dbDeskewAngle < -15.00)
                m_dbDeskewAngle = 0;

            Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        }


        /// <summary>
        /// Finds one run of left-edge positions starting at nStart and returns its slope in
        /// degrees, its length in nCaculateNum, and its last index in nEnd. nStart is only read,
        /// even though it is passed by ref.
        /// </summary>
        private static void GetSkewAngleFromLeftMatrix(int[] nMatrix, ref int nStart, ref int nEnd,
                                                        out double dbSkewAngle, out int nCaculateNum, int nLeftMaxValue)
        {
            int nCount = nMatrix.Length;
            int x;

            int nNearest = 0;
            int nFurthest = nCount - 1;

            int nMaxDiff = 3;

            double[] dbSkewAngles = new double[4];

            bool bUpLine = false;
            bool bDownLine = false;


            nNearest = 0;

            // Skips leading blank entries; if every remaining entry is blank, the run is the
            // single last index with angle 0.
            for (x = nStart; x < nCount; x++)
            {
                nNearest = x;

                // With the 0 passed by the caller, this reduces to stopping at the first nonzero
                // entry.
                if (nMatrix[x] != nLeftMaxValue || nMatrix[x] != 0)
                    break;
            }

            nFurthest = nNearest;

            // Extends the run while neighbouring positions stay close; nFurthest tracks the last
            // accepted index.
            for (x = nNearest + 1; x < nCount; x++)
            {
                // Once a direction is locked, a step of more than 1 the opposite way ends the run;
                // nFurthest already holds x - 1 here.
                if ((nMatrix[x] > nMatrix[x - 1] + 1 && bDownLine) || (nMatrix[x] < nMatrix[x - 1] - 1 && bUpLine))
                    break;

                // A jump of more than 3, or reaching a blank (0) entry, also ends the run at x -
                // 1.
                if ((nMatrix[x] - nMatrix[x - 1] > nMaxDiff) || (nMatrix[x - 1] - nMatrix[x] > nMaxDiff)
                    || (nMatrix[x] > nMatrix[x - 1] + 1 && bDownLine) || (nMatrix[x] < nMatrix[x - 1] - 1 && bUpLine)
                    || nMatrix[x] == 0)
                {
                    nFurthest = x - 1;
                    break;
                }


                nFurthest = x;

                
                // Direction locks once the run's end passes the middle of the array, an absolute
                // index, by comparing the run's two endpoints; equal endpoints lock nothing.
                if (nFurthest > nCount / 2)
                {
                    if (nMatrix[nNearest] > nMatrix[nFurthest])
                        bDownLine = true;
                    else if (nMatrix[nNearest] < nMatrix[nFurthest])
                        bUpLine = true;
                }
                
                // Very long runs, over 400 entries, lock direction as well; both flags can end up
                // set.
                if (nFurthest - nNearest > 400)
                {
                    if (nMatrix[nFurthest] - nMatrix[nNearest] > 0)
                        bUpLine = true;
                    if (nMatrix[nNearest] - nMatrix[nFurthest] > 0)
                        bDownLine = true;
                }
            }

            if (nNearest != nFurthest)
            {
                // Slope is measured against the entry two before the end, e.g. 100 at index 0 and
                // 110 at index 200 give atan(-10/200), about -2.86 degrees.
                if (nFurthest - nNearest > 2)
                    dbSkewAngles[0] = Math.Atan(((double)nMatrix[nNearest] - (double)nMatrix[nFurthest - 2]) / (nFurthest - 2 - nNearest)) * 180 / Math.PI;
                else
                    dbSkewAngles[0] = Math.Atan(((double)nMatrix[nNearest] - (double)nMatrix[nFurthest]) / (nFurthest - nNearest)) * 180 / Math.PI;
            }
            else
                dbSkewAngles[0] = 0;


            // Runs steeper than ±15 degrees report 0, but their length is still returned.
            if (dbSkewAngles[0] > 15.00 || dbSkewAngles[0] < -15.00)
                dbSkewAngles[0] = 0;


            // Inclusive length, so a single-entry run counts 1.
            nCaculateNum = nFurthest - nNearest + 1;

            nEnd = nFurthest;

            dbSkewAngle = dbSkewAngles[0];
        }


        /// <summary>
        /// Same run search as on the left, with nRightMaxValue (nWidth - 1 from the caller) as the
        /// blank marker.
        /// </summary>
        private static void GetSkewAngleFromRightMatrix(int[] nMatrix, ref int nStart, ref int nEnd,
                                                        out double dbSkewAngle, out int nCaculateNum, int nRightMaxValue)
        {
            int nCount = nMatrix.Length;
            int x;

            int nNearest = 0;
            int nFurthest = nCount - 1;

            int nMaxDiff = 3;

            double[] dbSkewAngles = new double[4];

            bool bUpLine = false;
            bool bDownLine = false;


            nNearest = 0;

            for (x = nStart; x < nCount; x++)
            {
                nNearest = x;

                // Leading entries equal to the no-edge marker are skipped.
                if (nMatrix[x] != nRightMaxValue)
                    break;
            }

            nFurthest = nNearest;

            for (x = nNearest + 1; x < nCount; x++)
            {
                if ((nMatrix[x] > nMatrix[x - 1] + 1 && bDownLine) || (nMatrix[x] < nMatrix[x - 1] - 1 && bUpLine))
                    break;

                // Runs end at a jump of more than 3, at a locked-direction reversal, or at a blank
                // entry.
                if ((nMatrix[x - 1] - nMatrix[x] > nMaxDiff) || (nMatrix[x] - nMatrix[x - 1] > nMaxDiff)
                    || (nMatrix[x] > nMatrix[x - 1] + 1 && bDownLine) || (nMatrix[x] < nMatrix[x - 1] - 1 && bUpLine)
                    || nMatrix[x] == nRightMaxValue)
                {
                    nFurthest = x - 1;
                    break;
                }


                nFurthest = x;


                if (nFurthest > nCount / 2)
                {
                    if (nMatrix[nNearest] > nMatrix[nFurthest])
                        bDownLine = true;
                    else if (nMatrix[nNearest] < nMatrix[nFurthest])
                        bUpLine = true;
                }

                if (nFurthest - nNearest > 400)
                {
                    if (nMatrix[nFurthest] - nMatrix[nNearest] > 0)
                        bUpLine = true;
                    if (nMatrix[nNearest] - nMatrix[nFurthest] > 0)
                        bDownLine = true;
                }

            }

            if (nNearest != nFurthest)
            {
                // Same slope rule as the left side, using the entry two before the run's end.
                if (nFurthest - nNearest > 2)
                    dbSkewAngles[2] = Math.Atan(((double)nMatrix[nNearest] - (double)nMatrix[nFurthest - 2]) / (nFurthest - 2 - nNearest)) * 180 / Math.PI;
                else
                    dbSkewAngles[2] = Math.Atan(((double)nMatrix[nNearest] - (double)nMatrix[nFurthest]) / (nFurthest - nNearest)) * 180 / Math.PI;
            }
            else
                dbSkewAngles[2] = 0;


            if (dbSkewAngles[2] > 15.00 || dbSkewAngles[2] < -15.00)
                dbSkewAngles[2] = 0;


            nCaculateNum = nFurthest - nNearest + 1;

            nEnd = nFurthest;

            dbSkewAngle = dbSkewAngles[2];
        }


        /// <summary>
        /// Variant for a position array with a tighter direction lock and no end offset; the
        /// returned angle is negated.
        /// </summary>
        private static void GetSkewAngleFromTopMatrix(int[] nMatrix, ref int nStart, ref int nEnd,
                                                        out double dbSkewAngle, out int nCaculateNum, int nTopMaxValue)
        {
            int nCount = nMatrix.Length;
            int x;

            int nNearest = 0;
            int nFurthest = nCount - 1;

            int nMaxDiff = 3; 

            double[] dbSkewAngles = new double[4];

            bool bUpLine = false;
            bool bDownLine = false;


            nNearest = nStart;

            for (x = nStart; x < nCount; x++)
            {
                nNearest = x;

                if (nMatrix[x] != nTopMaxValue || nMatrix[x] != 0)
                    break;
            }

            nFurthest = nNearest;

            // Stops two short of the end so x + 1 and x + 2 can be read below; the last two
            // entries never join a run.
            for (x = nNearest + 1; x < nCount - 2; x++)
            {
                // Here any reversal against a locked direction ends the run, not only a step
                // larger than 1.
                if ((nMatrix[x] > nMatrix[x - 1] && bDownLine) || (nMatrix[x] < nMatrix[x - 1] && bUpLine))
                    break;

                if ((nMatrix[x - 1] - nMatrix[x] > nMaxDiff) || (nMatrix[x] - nMatrix[x - 1] > nMaxDiff)
                    || (nMatrix[x] > nMatrix[x - 1] + 1 && bDownLine) || (nMatrix[x] < nMatrix[x - 1] - 1 && bUpLine)
                    || nMatrix[x] == nTopMaxValue)
                {
                    // Looks ahead two entries after a jump. Either branch leaves nFurthest at x -
                    // 1, because it was set to that index on the previous pass, or it equals
                    // nNearest on the first pass.
                    if (nMatrix[x + 1 ] - nMatrix[x - 1] <= nMaxDiff && nMatrix[x + 2] - nMatrix[x - 1] <= nMaxDiff && nMatrix[x - 1] - nMatrix[x + 1] <= nMaxDiff && nMatrix[x - 1] - nMatrix[x + 2] <= nMaxDiff)
                        break;

                    nFurthest = x - 1;
                    break;
                }


                nFurthest = x;


                if (nFurthest > nCount / 2)
                {
                    if (nMatrix[nNearest] > nMatrix[nFurthest])
                        bDownLine = true;
                    else if (nMatrix[nNearest] < nMatrix[nFurthest])
                        bUpLine = true;
                }

                // The direction lock applies after 200 entries instead of 400.
                if (nFurthest - nNearest > 200)
                {
                    if (nMatrix[nFurthest] - nMatrix[nNearest] > 0)
                        bUpLine = true;
                    if (nMatrix[nNearest] - nMatrix[nFurthest] > 0)
                        bDownLine = true;
                }
            }

            // Slope from first to last run entry, e.g. 500 to 505 over 100 columns gives
            // atan(-0.05), about -2.86 degrees, returned as +2.86.
            if (nNearest != nFurthest)
                dbSkewAngles[2] = Math.Atan(((double)nMatrix[nNearest] - (double)nMatrix[nFurthest]) / (nFurthest - nNearest)) * 180 / Math.PI;
            else
                dbSkewAngles[2] = 0;


            if (dbSkewAngles[2] > 15.00 || dbSkewAngles[2] < -15.00)
                dbSkewAngles[2] = 0;


            nCaculateNum = nFurthest - nNearest + 1;

            nEnd = nFurthest;

            dbSkewAngle = 0 - dbSkewAngles[2];
        }


        /// <summary>
        /// Same as the Top variant, but leading entries and run ends are detected by
        /// nBottomMaxValue (nHeight - 1 from the caller), the no-edge marker for columns.
        /// </summary>
        private static void GetSkewAngleFromBottomMatrix(int[] nMatrix, ref int nStart, ref int nEnd,
                                                        out double dbSkewAngle, out int nCaculateNum, int nBottomMaxValue)
        {
            int nCount = nMatrix.Length;
            int x;

            int nNearest = 0;
            int nFurthest = nCount - 1;

            int nMaxDiff = 3;

            double[] dbSkewAngles = new double[4];

            bool bUpLine = false;
            bool bDownLine = false;


            nNearest = nStart;

            for (x = nStart; x < nCount; x++)
            {
                nNearest = x;

                if (nMatrix[x] != nBottomMaxValue)
                    break;
            }

            nFurthest = nNearest;

            // nCount - 2 bound keeps the look-ahead reads of x + 1 and x + 2 inside the array.
            for (x = nNearest + 1; x < nCount - 2; x++)
            {
                if ((nMatrix[x] > nMatrix[x - 1] && bDownLine) || (nMatrix[x] < nMatrix[x - 1] && bUpLine))
                    break;

                if ((nMatrix[x - 1] - nMatrix[x] > nMaxDiff) || (nMatrix[x] - nMatrix[x - 1] > nMaxDiff)
                    || (nMatrix[x] > nMatrix[x - 1] + 1 && bDownLine) || (nMatrix[x] < nMatrix[x - 1] - 1 && bUpLine)
                    || nMatrix[x] == nBottomMaxValue)
                {
                    // As in the Top variant, both branches end the run at x - 1.
                    if (nMatrix[x + 1] - nMatrix[x - 1] <= nMaxDiff && nMatrix[x + 2] - nMatrix[x - 1] <= nMaxDiff && nMatrix[x - 1] - nMatrix[x + 1] <= nMaxDiff && nMatrix[x - 1] - nMatrix[x + 2] <= nMaxDiff)
                        break;

                    nFurthest = x - 1;
                    break;
                }


                nFurthest = x;


                if (nFurthest > nCount / 2)
                {
                    if (nMatrix[nNearest] > nMatrix[nFurthest])
                        bDownLine = true;
                    else if (nMatrix[nNearest] < nMatrix[nFurthest])
                        bUpLine = true;
                }

                if (nFurthest - nNearest > 200)
                {
                    if (nMatrix[nFurthest] - nMatrix[nNearest] > 0)
                        bUpLine = true;
                    if (nMatrix[nNearest] - nMatrix[nFurthest] > 0)
                        bDownLine = true;
                }
            }

            if (nNearest != nFurthest)
                dbSkewAngles[3] = Math.Atan(((double)nMatrix[nNearest] - (double)nMatrix[nFurthest]) / (nFurthest - nNearest)) * 180 / Math.PI;
            else
                dbSkewAngles[3] = 0;


            if (dbSkewAngles[3] > 15.00 || dbSkewAngles[3] < -15.00)
                dbSkewAngles[3] = 0;


            nCaculateNum = nFurthest - nNearest + 1;

            nEnd = nFurthest;

            // Negated before returning, so the caller compares and stores this sign-flipped value.
            dbSkewAngle = 0 - dbSkewAngles[3];
        }
    }
}
