/*
 * Estimates how far a scanned page is rotated from a 24-bit bitmap and finds where its content is
 * bounded, by locating the first strong brightness or color change in from each border.
 * GetSkewAngleWithWeighted1229 works in one pass: it finds left and right edge columns over the
 * middle 80% of rows, follows four straight runs of those edges, and stores the negated angle of
 * the longest run in m_dbDeskewAngle. The other path is split. GetConvolutionMatrix fills per-row
 * left/right and per-column top/bottom edge arrays. GetCropCoordinateFromMatrix turns those arrays
 * into the extreme points g_cLeft, g_cRight, g_cTop, g_cBottom and the crop bounds.
 * GetSkewAngleFromMatrix measures each side's angle from the same arrays inside given bounds. Both
 * skew methods write m_dbDeskewAngle, and GetCropCoordinateFromMatrix reads it to choose its scan
 * direction, so the angle present when it runs decides which of several equal extremes it reports.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;

namespace ScannerImage
{
    partial class ImageProcess
    {
        ///////////////////////////////////////////////////////////////////////////////////////////////////////
        ///

        public void GetSkewAngleWithWeighted1229(Bitmap bmpOriginal)
        {
            Debug.WriteLine("> Enter GetSkewAngleWithWeighted..");
            // Keeps a reference to the caller's bitmap in m_bmpResize; the pixel reads below go
            // through bmpOriginal itself.
            m_bmpResize = bmpOriginal;

            int nWidth = m_bmpResize.Width;
            int nHeight = m_bmpResize.Height;
            // W-1 is the value nRightMatrix keeps for rows where no right edge was found, so
            // passes 2 and 3 use it as the "no edge" mark.
            int nMaxPixelWidth = nWidth - 1;



            // Raw byte pointers into the locked bitmap memory need an unsafe context.
            unsafe
            {

                // Lock the bitmap's bits.  
                Rectangle rect = new Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height);

                // Locking as Format24bppRgb gives three bytes per pixel in B, G, R order, which
                // the offsets +0, +1 and +2 below rely on. Rows are Stride bytes apart, and Stride
                // can be larger than Width*3 because of row padding. The lock is released by the
                // UnlockBits call after both edge scans.
                BitmapData inputData = bmpOriginal.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                IntPtr inputScan0 = inputData.Scan0;

                int x, y;
                int nStartY, nEndY;
                int nCenterX;

                // Per-channel limit for the difference between a pixel and the pixel two columns
                // to its right.
                const int nThreshhold = 30;

                // Returns true when any channel differs by more than 30 from the pixel two columns
                // to the right, or when any two channels of the pixel itself differ by more than
                // 50, meaning a strongly colored rather than gray pixel. Example: B is 200 at x0
                // and 160 at x0+2, giving 40 > 30, so the point is an edge. It reads column x0+2,
                // so x0 may be at most Width-3.
                Func<int, int, bool> IsEdgePoint = (x0, y0) =>  // is Edge Point, colorThreshhold
                {
                    int BLeftDiffTop, GLeftDiffTop, RLeftDiffTop;
                    byte* pdata = (byte*)(void*)inputScan0;
                    BLeftDiffTop = pdata[x0 * 3 + (int)(inputData.Stride * y0)] - pdata[(x0 + 2) * 3 + (int)(inputData.Stride * y0)];
                    if (BLeftDiffTop < 0)
                    {
                        BLeftDiffTop = -BLeftDiffTop;
                    }

                    GLeftDiffTop = pdata[x0 * 3 + (int)(inputData.Stride * y0) + 1] - pdata[(x0 + 2) * 3 + (int)(inputData.Stride * y0) + 1];
                    if (GLeftDiffTop < 0)
                    {
                        GLeftDiffTop = -GLeftDiffTop;
                    }
                    RLeftDiffTop = pdata[x0 * 3 + (int)(inputData.Stride * y0) + 2] - pdata[(x0 + 2) * 3 + (int)(inputData.Stride * y0) + 2];
                    if (RLeftDiffTop < 0)
                    {
                        RLeftDiffTop = -RLeftDiffTop;
                    }

                    // The six remaining tests compare B-G, G-B, B-R, R-B, G-R and R-G of the same
                    // pixel against 50, so a colored pixel counts as an edge even on a flat
                    // background.
                    if (BLeftDiffTop > nThreshhold || GLeftDiffTop > nThreshhold || RLeftDiffTop > nThreshhold ||
                        pdata[x0 * 3 + (int)(inputData.Stride * y0)] - pdata[x0 * 3 + (int)(inputData.Stride * y0) + 1] > 50 ||
                        pdata[x0 * 3 + (int)(inputData.Stride * y0) + 1] - pdata[x0 * 3 + (int)(inputData.Stride * y0)] > 50 ||
                        pdata[x0 * 3 + (int)(inputData.Stride * y0)] - pdata[x0 * 3 + (int)(inputData.Stride * y0) + 2] > 50 ||
                        pdata[x0 * 3 + (int)(inputData.Stride * y0) + 2] - pdata[x0 * 3 + (int)(inputData.Stride * y0)] > 50 ||
                        pdata[x0 * 3 + (int)(inputData.Stride * y0) + 1] - pdata[x0 * 3 + (int)(inputData.Stride * y0) + 2] > 50 ||
                        pdata[x0 * 3 + (int)(inputData.Stride * y0) + 2] - pdata[x0 * 3 + (int)(inputData.Stride * y0) + 1] > 50)
                    {

                        return true;
                    }

                    return false;
                };

                /////   start   : Get Skew Angle with Left and Right Edge.  

                nStartY = nHeight / 10;
                // Only rows from 10% to 90% of the height are scanned. Example: height 1000 gives
                // rows 100..900 and nMatrixNum 801, with index 0 standing for row 100.
                nEndY = nHeight * 9 / 10;
                nCenterX = nWidth / 2;

                int nMatrixNum = (nEndY - nStartY + 1);
                int[] nLeftMatrix = new int[nMatrixNum];
                int[] nRightMatrix = new int[nMatrixNum];

                // 0 and W-1 mean "no edge in this row". A found left edge stores x+1 ≥ 1 and a
                // found right edge stores x-1 ≤ W-4, so these values never collide with a real
                // hit.
                for (y = 0; y < nMatrixNum; y++)
                {
                    nLeftMatrix[y] = 0;
                    nRightMatrix[y] = nWidth - 1;
                }

                //Vertical Left edge detect   
                for (y = nStartY; y <= nEndY; y++)
                {
                    // The left scan stops at the center column so it cannot pick up content from
                    // the right half. It records x+1, one pixel inside the detected change.
                    for (x = 0; x < nCenterX; x++)
                    {
                        if (IsEdgePoint(x, y))
                        {
                            nLeftMatrix[y - nStartY] = x + 1;
                            break;
                        }
                    }
                }

                //Vertical right edge detect   
                for (y = nStartY; y <= nEndY; y++)
                {
                    // Starts at W-3 because IsEdgePoint reads column x+2, and stops above the
                    // center. It records x-1, one pixel inside.
                    for (x = nWidth - 3; x > nCenterX; x--)
                    {
                        if (IsEdgePoint(x, y))
                        {
                            nRightMatrix[y - nStartY] = x - 1;
                            break;
                        }
                    }
                }

                // Unlock the bits.
                bmpOriginal.UnlockBits(inputData);


                int nMinRow = 0;
                int nEndRow = nMatrixNum - 1;

                // Largest column jump allowed between neighbouring rows for a run of edge points
                // to continue.
                int nAngleMaxinum = 4;
                double[] dbAngleMatrix = new double[4];
                // Holds each pass's run length, which serves as the weight that picks the final
                // angle.
                int[] dbAngleCounter = new int[4];

                // Direction flags for the current run. Once set, a step of more than one pixel
                // against that direction ends the run; single-pixel steps either way remain
                // allowed.
                bool bMoveLeftUp = false;
                bool bMoveLeftDown = false;

                /////   matrix[0]  :  Get Skew Angle with Left, from right to left. matrix[0]
                nMinRow = 0;
                nEndRow = nMatrixNum - 1;

                // Finds the first row with a left edge. If no row has one, the loop leaves nMinRow
                // at the last index, so the run is a single row with angle 0 and count 1.
                for (x = 0; x < nMatrixNum; x++)
                {
                    nMinRow = x;
                    if (nLeftMatrix[x] != 0)
                    {
                        break;
                    }
                }

                // Extends the run downward. It stops before row x when the step from row x-1
                // exceeds 4 pixels, when row x has no edge (0), or when a direction flag is set
                // and the step goes more than one pixel the other way. If it never stops, nEndRow
                // ends at the last row.
                for (x = nMinRow + 1; x < nMatrixNum; x++)
                {
                    if (nLeftMatrix[x] - nLeftMatrix[x - 1] > nAngleMaxinum ||
                        nLeftMatrix[x - 1] - nLeftMatrix[x] > nAngleMaxinum ||
                        (nLeftMatrix[x] > (nLeftMatrix[x - 1] + 1) && bMoveLeftDown != false) ||
                        (nLeftMatrix[x] < (nLeftMatrix[x - 1] - 1) && bMoveLeftUp != false) ||
                        nLeftMatrix[x] == 0)
                    {

                        nEndRow = x - 1;
                        break;
                    }
                    else
                    {
                        nEndRow = x;
                        // The direction is fixed only after the run reaches past the middle of the
                        // band, by comparing its start column with its current end. A decreasing
                        // column sets bMoveLeftDown, which then rejects increases of more than 1.
                        // An increasing column sets bMoveLeftUp, which rejects decreases of more
                        // than 1.
                        if (nEndRow > nMatrixNum / 2)
                        {
                            if (nLeftMatrix[nMinRow] > nLeftMatrix[nEndRow])
                            {
                                bMoveLeftDown = true;
                            }
                            else if (nLeftMatrix[nMinRow] < nLeftMatrix[nEndRow])
                            {
                                bMoveLeftUp = true;
                            }
                        }
                    }
                }

                if (nMinRow != nEndRow)
                {
                    // Angle in degrees of the line through the run's end points: atan((start
                    // column - end column) / rows spanned). Example: start 100, end 90, 200 rows
                    // apart gives atan(0.05) ≈ 2.86°, positive when the edge drifts left going
                    // down.
                    dbAngleMatrix[0] = Math.Atan(((double)nLeftMatrix[nMinRow] - (double)nLeftMatrix[nEndRow]) / (nEndRow - nMinRow)) * 180.0 / Math.PI;
                }
                else
                {
                    dbAngleMatrix[0] = 0;
                }

                // A run steeper than 15° is treated as not a page edge and contributes angle 0,
                // though its run length is still recorded.
                if (dbAngleMatrix[0] > 15 || dbAngleMatrix[0] < -15)
                {
                    dbAngleMatrix[0] = 0;
                }
                dbAngleCounter[0] = nEndRow - nMinRow + 1;
                Debug.WriteLine("dbAngleMatrix[0], Min = " + nMinRow + ", Max = " + nEndRow);

                /////   matrix[1]  :  Get Skew Angle with Left, from left to right. matrix[1]
                bMoveLeftUp = false;
                bMoveLeftDown = false;

                // Bottom-up pass. nMinRow becomes the lowest row with a left edge. If none exists,
                // the loop leaves nMinRow at 0, the growth loop does not run, and the result is
                // angle 0 with count 1.
                nMinRow = nMatrixNum - 1;
                nEndRow = 0;

                for (x = nMatrixNum; x > 0; x--)
                {
                    nMinRow = x - 1;
                    if (nLeftMatrix[x - 1] != 0)
                    {
                        break;
                    }
                }

                // Grows the run upward by comparing row x-1 against row x, so nEndRow ends as the
                // run's upper row.
                for (x = nMinRow; x > 0; x--)
                {
                    if (nLeftMatrix[x - 1] - nLeftMatrix[x] > nAngleMaxinum ||
                        nLeftMatrix[x] - nLeftMatrix[x - 1] > nAngleMaxinum ||
                        (nLeftMatrix[x] > (nLeftMatrix[x - 1] + 1) && bMoveLeftDown != false) ||
                        (nLeftMatrix[x] < (nLeftMatrix[x - 1] - 1) && bMoveLeftUp != false) ||
                        nLeftMatrix[x - 1] == 0)
                    {
                        nEndRow = x;
                        break;
                    }
                    else
                    {
                        nEndRow = x - 1;
                        // Same half-band rule seen from the bottom. A lower start column larger
                        // than the upper end column sets bMoveLeftUp, which then stops the run on
                        // a reversal of more than one pixel.
                        if (nEndRow < nMatrixNum / 2)
                        {
                            if (nLeftMatrix[nMinRow] > nLeftMatrix[nEndRow])
                            {
                                bMoveLeftUp = true;
                            }
                            else if (nLeftMatrix[nMinRow] < nLeftMatrix[nEndRow])
                            {
                                bMoveLeftDown = true;
                            }
                        }
                    }
                }

                if (nMinRow != nEndRow)
                {
                    // Upper column minus lower column over the row span, the same sign convention
                    // as pass 0, so the four angles can be compared directly.
                    dbAngleMatrix[1] = Math.Atan(((double)nLeftMatrix[nEndRow] - (double)nLeftMatrix[nMinRow]) / (nMinRow - nEndRow)) * 180.0 / Math.PI;
                }
                else
                {
                    dbAngleMatrix[1] = 0;
                }

                if (dbAngleMatrix[1] > 15 || dbAngleMatrix[1] < -15)
                {
                    dbAngleMatrix[1] = 0;
                }

                // nMinRow is the lower row here, so the run length is nMinRow - nEndRow + 1.
                dbAngleCounter[1] = nMinRow - nEndRow + 1;
                Debug.WriteLine("dbAngleMatrix[1], Min = " + nMinRow + ", Max = " + nEndRow);

                /////   matrix[2]  :  Get Skew Angle with Right, from right to left. matrix[2]
                bMoveLeftUp = false;
                bMoveLeftDown = false;

                nMinRow = 0;
                nEndRow = nMatrixNum - 1;

                // The right-edge passes repeat the left logic on nRightMatrix, using W-1 instead
                // of 0 as the "no edge" mark.
                for (x = 0; x < nMatrixNum; x++)
                {
                    nMinRow = x;
                    if (nRightMatrix[x] != nMaxPixelWidth)
                    {
                        break;
                    }
                }

                for (x = nMinRow + 1; x < nMatrixNum; x++)
                {
                    // Same stop rules as pass 0, applied to the right-edge columns.
                    if (nRightMatrix[x - 1] - nRightMatrix[x] > nAngleMaxinum ||
                        nRightMatrix[x] - nRightMatrix[x - 1] > nAngleMaxinum ||
                        (nRightMatrix[x] > (nRightMatrix[x - 1] + 1) && bMoveLeftDown != false) ||
                        (nRightMatrix[x] < (nRightMatrix[x - 1] - 1) && bMoveLeftUp != false) ||
                        nRightMatrix[x] == nMaxPixelWidth)
                    {

                        nEndRow = x - 1;
                        break;
                    }
                    else
                    {
                        nEndRow = x;

                        if (nEndRow > nMatrixNum / 2)
                        {
                            if (nRightMatrix[nMinRow] > nRightMatrix[nEndRow])
                            {
                                bMoveLeftDown = true;
                            }
                            else if (nRightMatrix[nMinRow] < nRightMatrix[nEndRow])
                            {
                                bMoveLeftUp = true;
                            }
                        }
                    }
                }

                // Same orientation as pass 0: positive when the right edge drifts left going down.
                if (nMinRow != nEndRow)

                    dbAngleMatrix[2] = Math.Atan(((double)nRightMatrix[nMinRow] - (double)nRightMatrix[nEndRow]) / (nEndRow - nMinRow)) * 180.0 / Math.PI;
                else
                {
                    dbAngleMatrix[2] = 0;
                }

                if (dbAngleMatrix[2] > 15 || dbAngleMatrix[2] < -15)
                {
                    dbAngleMatrix[2] = 0;
                }
                dbAngleCounter[2] = nEndRow - nMinRow + 1;
                Debug.WriteLine("dbAngleMatrix[2], Min = " + nMinRow + ", Max = " + nEndRow);

                /////   matrix[3]  :  Get Skew Angle with Right, from left to right. matrix[3]
                bMoveLeftUp = false;
                bMoveLeftDown = false;

                nMinRow = nMatrixNum - 1;
                nEndRow = 0;

                // Finds the lowest row with a right edge. If none exists, nMinRow ends at 0 and
                // the pass yields angle 0 with count 1.
                for (x = nMatrixNum; x > 0; x--)
                {
                    nMinRow = x - 1;
                    if (nRightMatrix[x - 1] != nMaxPixelWidth)
                    {
                        break;
                    }
                }
                for (x = nMinRow; x > 0; x--)
                {
                    // Same stop rules as pass 1, applied to the right-edge columns.
                    if (nRightMatrix[x] - nRightMatrix[x - 1] > nAngleMaxinum ||
                        nRightMatrix[x - 1] - nRightMatrix[x] > nAngleMaxinum ||
                        (nRightMatrix[x] > (nRightMatrix[x - 1] + 1) && bMoveLeftDown != false) ||
                        (nRightMatrix[x] < (nRightMatrix[x - 1] - 1) && bMoveLeftUp != false) ||
                        nRightMatrix[x - 1] == nMaxPixelWidth)
                    {

                        nEndRow = x;
                        break;
                    }
                    else
                    {
                        nEndRow = x - 1;

                        if (nEndRow < nMatrixNum / 2)
                        {
                            if (nRightMatrix[nMinRow] > nRightMatrix[nEndRow])
                            {
                                bMoveLeftUp = true;
                            }
                            else if (nRightMatrix[nMinRow] < nRightMatrix[nEndRow])
                            {
                                bMoveLeftDown = true;

                            }
                        }
                    }
                }

                if (nMinRow != nEndRow)

                    dbAngleMatrix[3] = Math.Atan(((double)nRightMatrix[nEndRow] - (double)nRightMatrix[nMinRow]) / (nMinRow - nEndRow)) * 180.0 / Math.PI;
                else
                {
                    dbAngleMatrix[3] = 0;
                }

                if (dbAngleMatrix[3] > 15 || dbAngleMatrix[3] < -15)
                {
                    dbAngleMatrix[3] = 0;
                }
                dbAngleCounter[3] = nMinRow - nEndRow + 1;
                Debug.WriteLine("dbAngleMatrix[3], Min = " + nMinRow + ", Max = " + nEndRow);



                Debug.WriteLine("");
                Debug.WriteLine("Left,  Up     angle = " + dbAngleMatrix[0].ToString("#0.##") + ", " + dbAngleCounter[0]);     //       x° up to left
                Debug.WriteLine("Left,  Bottom angle = " + dbAngleMatrix[1].ToString("#0.##") + ", " + dbAngleCounter[1]);     //       x° down to left
                Debug.WriteLine("Right, Up     angle = " + dbAngleMatrix[2].ToString("#0.##") + ", " + dbAngleCounter[2]);     //       x° up to right
                Debug.WriteLine("Right, Bottom angle = " + dbAngleMatrix[3].ToString("#0.##") + ", " + dbAngleCounter[3]);     //       x° down to right

                // Picks the pass with the longest run. The strict > keeps the lowest index on
                // ties, so left beats right and top-down beats bottom-up.
                int nMaxIndex = 0;
                int nMaxCounter = 0;

                for (x = 0; x < 4; x++)
                {
                    if (dbAngleCounter[x] > nMaxCounter)
                    {
                        nMaxIndex = x;
                        nMaxCounter = dbAngleCounter[x];
                    }
                }

                // When every run covers the whole band, run length cannot decide. The code then
                // takes whichever top-down angle, left (0) or right (2), has the smaller
                // magnitude, and ties go to left. Example: 1.5° and -0.8° select index 2.
                if (dbAngleCounter[0] == nMatrixNum && dbAngleCounter[1] == nMatrixNum && dbAngleCounter[2] == nMatrixNum && dbAngleCounter[3] == nMatrixNum)
                {
                    if (Math.Abs(dbAngleMatrix[0]) > Math.Abs(dbAngleMatrix[2]))
                    {
                        nMaxIndex = 2;
                    }
                    else
                    {
                        nMaxIndex = 0;
                    }
                }

                /////   end   : Get Skew Angle with Left and Right Edge.  

                m_dbDeskewAngle = 0 - dbAngleMatrix[nMaxIndex];

                // The stored angle is the negation of the measured one. The ±15° clamp keeps any
                // larger result from being applied.
                if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15)
                {
                    m_dbDeskewAngle = 0;
                }

                Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));

            }   //   unsafe

        }


        /// <summary>
        /// Fills four edge arrays from one read-only lock. nLeftMatrix and nRightMatrix are indexed
        /// by row and need at least Height entries; nTopMatrix and nBottomMatrix are indexed by
        /// column and need at least Width entries. The arrays are filled in place. A row with no
        /// edge found is left at W/2, and a column with no edge found is left at H/2.
        /// </summary>
        public unsafe void GetConvolutionMatrix(Bitmap bmpOriginal, ref int[] nLeftMatrix, ref int[] nRightMatrix, ref int[] nTopMatrix, ref int[] nBottomMatrix)
        {
            Debug.WriteLine("> Enter GetConvolutionMatrix..");

            int nWidth = bmpOriginal.Width;
            int nHeight = bmpOriginal.Height;


            int x, y;

            for (y = 0; y < nHeight; y++)
            {
                nLeftMatrix[y] = 0;
                nRightMatrix[y] = nWidth - 1;
            }

            for (x = 0; x < nWidth; x++)
            {
                nTopMatrix[x] = 0;
                nBottomMatrix[x] = nHeight - 1;
            }

            // Lock the bitmap's bits.  
            Rectangle rect = new Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height);

            BitmapData inputData = bmpOriginal.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            IntPtr inputScan0 = inputData.Scan0;

            // This limit applies to the sum of two pixels on each side, so it stands for an
            // average step of about 25 per pixel.
            int nDoubleThreshold = 50;

            // The base pointer and stride are captured by every lambda below, which all read the
            // same locked buffer.
            byte* pData0 = (byte*)(void*)inputScan0;
            int inputStride = inputData.Stride;

            // These captured locals are shared scratch state for all the lambdas, and every call
            // overwrites them. nEdgeIndex must be read immediately after a refining call returns
            // true, before any other lambda runs.
            int BgapRight = 0, GgapRight = 0, RgapRight = 0;
            int nEdgeIndex = 0;

            // Gradient test across the column: per channel |(p[x0-2] + p[x0-1]) - (p[x0+1] +
            // p[x0+2])| > 50, or the pixel at x0 is strongly colored (a channel pair differing by
            // more than 50). Example: 200,200 on the left and 170,170 on the right gives |400-340|
            // = 60, an edge, while a single pixel 30 off gives only 30. Valid for x0 in [2, W-3].
            Func<int, int, bool> IfVerticalHoldOn = (x0, y0) =>
            {
                // check is edge or not. When compare with 5 pixels, ---- left2 left1 right1 ---- to define the difference, make sure not the noise.   
                BgapRight = pData0[(x0 - 2) * 3 + (int)(inputStride * y0)] + pData0[(x0 - 1) * 3 + (int)(inputStride * y0)] - pData0[(x0 + 1) * 3 + (int)(inputStride * y0)] - pData0[(x0 + 2) * 3 + (int)(inputStride * y0)];
                if (BgapRight < 0)
                {
                    BgapRight = -BgapRight;
                }

                GgapRight = pData0[(x0 - 2) * 3 + (int)(inputStride * y0) + 1] + pData0[(x0 - 1) * 3 + (int)(inputStride * y0) + 1] - pData0[(x0 + 1) * 3 + (int)(inputStride * y0) + 1] - pData0[(x0 + 2) * 3 + (int)(inputStride * y0) + 1];
                if (GgapRight < 0)
                {
                    GgapRight = -GgapRight;
                }

                RgapRight = pData0[(x0 - 2) * 3 + (int)(inputStride * y0) + 2] + pData0[(x0 - 1) * 3 + (int)(inputStride * y0) + 2] - pData0[(x0 + 1) * 3 + (int)(inputStride * y0) + 2] - pData0[(x0 + 2) * 3 + (int)(inputStride * y0) + 2];
                if (RgapRight < 0)
                {
                    RgapRight = -RgapRight;
                }
                if (BgapRight > nDoubleThreshold ||
                   GgapRight > nDoubleThreshold ||
                   RgapRight > nDoubleThreshold ||
                   pData0[x0 * 3 + (int)(inputStride * y0)] - pData0[x0 * 3 + (int)(inputStride * y0) + 1] > 50 ||
                   pData0[x0 * 3 + (int)(inputStride * y0) + 1] - pData0[x0 * 3 + (int)(inputStride * y0)] > 50 ||
                   pData0[x0 * 3 + (int)(inputStride * y0)] - pData0[x0 * 3 + (int)(inputStride * y0) + 2] > 50 ||
                   pData0[x0 * 3 + (int)(inputStride * y0) + 2] - pData0[x0 * 3 + (int)(inputStride * y0)] > 50 ||
                   pData0[x0 * 3 + (int)(inputStride * y0) + 1] - pData0[x0 * 3 + (int)(inputStride * y0) + 2] > 50 ||
                   pData0[x0 * 3 + (int)(inputStride * y0) + 2] - pData0[x0 * 3 + (int)(inputStride * y0) + 1] > 50)
                {

                    return true;
                }
                return false;
            };


            // Vertical counterpart over rows y0-2..y0+2, with the lower limit 40 and no color
            // test. Valid for y0 in [2, H-3].
            Func<int, int, bool> IfHorizonHoldOn = (x0, y0) =>
            {
                // check is edge or not. When compare with 5 pixels, ---- up2 up1 down1 down2 ---- to define the difference, make sure not the noise.   
                BgapRight = pData0[x0 * 3 + (y0 - 2) * (int)(inputStride)] + pData0[x0 * 3 + (y0 - 1) * (int)(inputStride)] - pData0[x0 * 3 + (y0 + 1) * (int)(inputStride)] - pData0[x0 * 3 + (y0 + 2) * (int)(inputStride)];
                if (BgapRight < 0)
                {
                    BgapRight = -BgapRight;
                }

                GgapRight = pData0[x0 * 3 + (y0 - 2) * (int)(inputStride) + 1] + pData0[x0 * 3 + (y0 - 1) * (int)(inputStride) + 1] - pData0[x0 * 3 + (y0 + 1) * (int)(inputStride) + 1] - pData0[x0 * 3 + (y0 + 2) * (int)(inputStride) + 1];
                if (GgapRight < 0)
                {
                    GgapRight = -GgapRight;
                }

                RgapRight = pData0[x0 * 3 + (y0 - 2) * (int)(inputStride) + 2] + pData0[x0 * 3 + (y0 - 1) * (int)(inputStride) + 2] - pData0[x0 * 3 + (y0 + 1) * (int)(inputStride) + 2] - pData0[x0 * 3 + (y0 + 2) * (int)(inputStride) + 2];
                if (RgapRight < 0)
                {
                    RgapRight = -RgapRight;
                }

                if (BgapRight > (nDoubleThreshold - 10) ||
                    GgapRight > (nDoubleThreshold - 10) ||
                    RgapRight > (nDoubleThreshold - 10))
                {

                    return true;
                }
                return false;
            };


            // Accepts y0 when it is brighter than the row below in all three channels. It then
            // walks down at most 20 rows and stops at the first row whose next row is brighter in
            // all channels, the bottom of the dark step. nEdgeIndex is left at that row, or at
            // y0+19 if no such row appears. It reads up to row y0+20, and on false nEdgeIndex is
            // unchanged.
            Func<int, int, bool> IsUpperEdge = (x0, y0) =>
            {
                if (pData0[x0 * 3 + (int)(inputStride * y0)] > pData0[x0 * 3 + (y0 + 1) * (int)(inputStride)] &&
                    pData0[x0 * 3 + (int)(inputStride * y0) + 1] > pData0[x0 * 3 + (y0 + 1) * (int)(inputStride) + 1] &&
                    pData0[x0 * 3 + (int)(inputStride * y0) + 2] > pData0[x0 * 3 + (y0 + 1) * (int)(inputStride) + 2])
                {
                    for (int i = y0; i < y0 + 20; i++)
                    {
                        nEdgeIndex = i;
                        BgapRight = pData0[x0 * 3 + (i + 1) * (int)(inputStride)] - pData0[x0 * 3 + i * (int)(inputStride)];
                        GgapRight = pData0[x0 * 3 + (i + 1) * (int)(inputStride) + 1] - pData0[x0 * 3 + i * (int)(inputStride) + 1];
                        RgapRight = pData0[x0 * 3 + (i + 1) * (int)(inputStride) + 2] - pData0[x0 * 3 + i * (int)(inputStride) + 2];

                        if (BgapRight > 0 && GgapRight > 0 && RgapRight > 0)
                        {
                            break;
                        }
                    }

                    return true;
                }

                return false;
            };

            // Mirror of IsUpperEdge: requires y0 to be brighter than the row above, then walks up
            // at most 20 rows to the first row whose upper neighbour is brighter. It reads down to
            // row y0-20.
            Func<int, int, bool> IsBottomEdge = (x0, y0) =>
            {
                if (pData0[x0 * 3 + (int)(inputStride * y0)] > pData0[x0 * 3 + (y0 - 1) * (int)(inputStride)] &&
                    pData0[x0 * 3 + (int)(inputStride * y0) + 1] > pData0[x0 * 3 + (y0 - 1) * (int)(inputStride) + 1] &&
                    pData0[x0 * 3 + (int)(inputStride * y0) + 2] > pData0[x0 * 3 + (y0 - 1) * (int)(inputStride) + 2])
                {
                    for (int i = y0; i > y0 - 20; i--)
                    {
                        nEdgeIndex = i;
                        BgapRight = pData0[x0 * 3 + (i - 1) * (int)(inputStride)] - pData0[x0 * 3 + i * (int)(inputStride)];
                        GgapRight = pData0[x0 * 3 + (i - 1) * (int)(inputStride) + 1] - pData0[x0 * 3 + i * (int)(inputStride) + 1];
                        RgapRight = pData0[x0 * 3 + (i - 1) * (int)(inputStride) + 2] - pData0[x0 * 3 + i * (int)(inputStride) + 2];

                        if (BgapRight > 0 && GgapRight > 0 && RgapRight > 0)
                        {
                            break;
                        }
                    }

                    return true;
                }
                return false;
            };



            // Rejects x0 when any channel is below 50. Otherwise it requires x0 to be brighter
            // than x0+1 in all channels before refining the edge position to the right.
            Func<int, int, bool> IsPossibleLeftEdge = (x0, y0) =>
            {
                byte* pdata = (byte*)(void*)inputScan0;

                if (pdata[x0 * 3 + (int)(inputStride * y0)] < 50 ||
                    pdata[x0 * 3 + (int)(inputStride * y0) + 1] < 50 ||
                    pdata[x0 * 3 + (int)(inputStride * y0) + 2] < 50)
                {
                    return false;
                }

                if (pdata[x0 * 3 + (int)(inputStride * y0)] > pdata[(x0 + 1) * 3 + (int)(inputStride * y0)] &&
                    pdata[x0 * 3 + (int)(inputStride * y0) + 1] > pdata[(x0 + 1) * 3 + (int)(inputStride * y0) + 1] &&
                    pdata[x0 * 3 + (int)(inputStride * y0) + 2] > pdata[(x0 + 1) * 3 + (int)(inputStride * y0) + 2])
                {
                    // Walks right at most 10 pixels. It stops where the next pixel is brighter in
                    // all channels (the darkest point of the step) or where the current pixel is
                    // colored, meaning B-G, G-R or R-B beyond ±20. nEdgeIndex holds the stopping
                    // column, or x0+9 if neither test fired; the walk reads up to column x0+10.
                    for (int i = x0; i < x0 + 10; i++)
                    {
                        nEdgeIndex = i;
                        BgapRight = pData0[(i + 1) * 3 + (int)(inputStride * y0)] - pData0[i * 3 + (int)(inputStride * y0)];
                        GgapRight = pData0[(i + 1) * 3 + (int)(inputStride * y0) + 1] - pData0[i * 3 + (int)(inputStride * y0) + 1];
                        RgapRight = pData0[(i + 1) * 3 + (int)(inputStride * y0) + 2] - pData0[i * 3 + (int)(inputStride * y0) + 2];

                        if (BgapRight > 0 && GgapRight > 0 && RgapRight > 0)
                        {
                            break;
                        }

                        BgapRight = pData0[i * 3 + (int)(inputStride * y0)] - pData0[i * 3 + (int)(inputStride * y0) + 1];
                        GgapRight = pData0[i * 3 + (int)(inputStride * y0) + 1] - pData0[i * 3 + (int)(inputStride * y0) + 2];
                        RgapRight = pData0[i * 3 + (int)(inputStride * y0) + 2] - pData0[i * 3 + (int)(inputStride * y0)];

                        if (BgapRight > 20 ||
                            GgapRight > 20 ||
                            RgapRight > 20 ||
                            BgapRight < -20 ||
                            GgapRight < -20 ||
                            RgapRight < -20)
                        {
                            break;
                        }
                    }

                    return true;
                }

                return false;
            };


            // Mirror of IsPossibleLeftEdge for right edges: same brightness floor, requires x0 to
            // be brighter than x0-1, and walks left at most 10 pixels, reading down to column
            // x0-10.
            Func<int, int, bool> IsPossibleRightEdge = (x0, y0) =>
            {
                byte* pdata = (byte*)(void*)inputScan0;

                if (pdata[x0 * 3 + (int)(inputStride * y0)] < 50 ||
                    pdata[x0 * 3 + (int)(inputStride * y0) + 1] < 50 ||
                    pdata[x0 * 3 + (int)(inputStride * y0) + 2] < 50)
                {
                    return false;
                }

                if (pdata[x0 * 3 + (int)(inputStride * y0)] > pdata[(x0 - 1) * 3 + (int)(inputStride * y0)] &&
                    pdata[x0 * 3 + (int)(inputStride * y0) + 1] > pdata[(x0 - 1) * 3 + (int)(inputStride * y0) + 1] &&
                    pdata[x0 * 3 + (int)(inputStride * y0) + 2] > pdata[(x0 - 1) * 3 + (int)(inputStride * y0) + 2])
                {
                    for (int i = x0; i > x0 - 10; i--)
                    {
                        nEdgeIndex = i;
                        BgapRight = pData0[(i - 1) * 3 + (int)(inputStride * y0)] - pData0[i * 3 + (int)(inputStride * y0)];
                        GgapRight = pData0[(i - 1) * 3 + (int)(inputStride * y0) + 1] - pData0[i * 3 + (int)(inputStride * y0) + 1];
                        RgapRight = pData0[(i - 1) * 3 + (int)(inputStride * y0) + 2] - pData0[i * 3 + (int)(inputStride * y0) + 2];

                        if (BgapRight > 0 && GgapRight > 0 && RgapRight > 0)
                        {
                            break;
                        }

                        BgapRight = pData0[i * 3 + (int)(inputStride * y0)] - pData0[i * 3 + (int)(inputStride * y0) + 1];
                        GgapRight = pData0[i * 3 + (int)(inputStride * y0) + 1] - pData0[i * 3 + (int)(inputStride * y0) + 2];
                        RgapRight = pData0[i * 3 + (int)(inputStride * y0) + 2] - pData0[i * 3 + (int)(inputStride * y0)];

                        if (BgapRight > 20 ||
                            GgapRight > 20 ||
                            RgapRight > 20 ||
                            BgapRight < -20 ||
                            GgapRight < -20 ||
                            RgapRight < -20)
                        {
                            break;
                        }
                    }

                    return true;
                }

                return false;
            };

            /////   start   :   Get Convolution Matrix.
            ///


            //Vertical left edge detect   
            for (y = 0; y < nHeight; y++)
            {
                // W/2 stays in place when no column in the left half passes the gradient test.
                nLeftMatrix[y] = nWidth / 2;

                // Starts at 2 because IfVerticalHoldOn reads column x-2.
                for (x = 2; x < nWidth / 2; x++)
                {
                    if (IfVerticalHoldOn(x, y))
                    {
                        // Tries to refine the hit at x, then at x+1, where the bright-to-dark step
                        // may begin one pixel later. If neither refines, the column where the
                        // gradient test fired is kept. The loop variable is overwritten only just
                        // before the break, so scanning does not resume from nEdgeIndex.
                        if (IsPossibleLeftEdge(x, y))
                        {
                            x = nEdgeIndex;
                        }
                        else if (IsPossibleLeftEdge(x + 1, y))
                        {
                            x = nEdgeIndex;
                        }

                        nLeftMatrix[y] = x;
                        break;
                    }
                }
            }

            //Vertical right edge detect   
            for (y = 0; y < nHeight; y++)
            {
                nRightMatrix[y] = nWidth / 2;

                // Starts at W-3 because IfVerticalHoldOn reads column x+2. The fallback refinement
                // is tried one pixel further left.
                for (x = nWidth - 3; x > nWidth / 2; x--)
                {
                    if (IfVerticalHoldOn(x, y))
                    {
                        if (IsPossibleRightEdge(x, y))
                        {
                            x = nEdgeIndex;
                        }
                        else if (IsPossibleRightEdge(x - 1, y))
                        {
                            x = nEdgeIndex;
                        }

                        nRightMatrix[y] = x;
                        break;
                    }
                }
            }

            //Horizon top edge detect   
            for (x = 0; x < nWidth; x++)
            {
                // Every column is scanned from row 2 down to just above H/2. H/2 remains when no
                // row passes.
                nTopMatrix[x] = (int)(nHeight / 2);

                for (y = 2; y < nHeight / 2; y++)
                {
                    if (IfHorizonHoldOn(x, y))
                    {
                        if (IsUpperEdge(x, y))
                        {
                            y = nEdgeIndex;
                        }
                        else if (IsUpperEdge(x, y + 1))
                        {
                            y = nEdgeIndex;
                        }

                        nTopMatrix[x] = y;
                        break;
                    }
                }
            }
            //Horizon bottom edge detect   
            for (x = 0; x < nWidth; x++)
            {
                nBottomMatrix[x] = nHeight / 2;

                // Scans upward from H-3, the last row IfHorizonHoldOn can read around. The
                // fallback refinement is tried one row higher.
                for (y = nHeight - 3; y > nHeight / 2; y--)
                {
                    if (IfHorizonHoldOn(x, y))
                    {
                        if (IsBottomEdge(x, y))
                        {
                            y = nEdgeIndex;
                        }
                        else if (IsBottomEdge(x, y - 1))
                        {
                            y = nEdgeIndex;
                        }

                        nBottomMatrix[x] = y;
                        break;
                    }
                }
            }

            /////   end   :   Get Convolution Matrix.

            // Unlock the bits.
            bmpOriginal.UnlockBits(inputData);
        }


        /// <summary>
        /// Measures each side's angle from the edge arrays inside the given bounds, ignoring 10% at
        /// each end of the range. The range is handed to the GetSkewAngleFrom*Matrix helpers, and
        /// for each side only the angle from the call with the highest counter is kept. The side
        /// with the highest counter overall supplies m_dbDeskewAngle.
        /// </summary>
        public void GetSkewAngleFromMatrix(Bitmap bmpOriginal, int[] nLeftMatrix, int[] nRightMatrix, int[] nTopMatrix, int[] nBottomMatrix, int nTop, int nBottom, int nLeft, int nRight)
        {
            Debug.WriteLine("> Enter GetSkewAngleFromMatrix..");

            int nWidth = bmpOriginal.Width;
            int nHeight = bmpOriginal.Height;
            int x;
            double[] dbAngleMatrix = new double[4];
            int[] nAngleCounter = new int[4];
            int nCompCount = nHeight;
            double dbAngle = 0;
            int nCounter = 0;

            int nStart, nEnd;


            // Example: nTop 100 and nBottom 1100 give a span of 1000, so rows 200..1000 are used
            // (nStart 200, nCompCount 1000).
            nStart = nTop + (nBottom - nTop) / 10;
            nEnd = nStart + 1;
            nCompCount = nBottom - (nBottom - nTop) / 10;
            x = nStart;

            // Each iteration resets nEnd to the full end of the range before the call. The helper
            // may change nStart and nEnd through ref, and the next call resumes at the row after
            // the returned nEnd. The loop repeats only while that returned nEnd is below
            // nCompCount - 1.
            while (nEnd < nCompCount - 1)
            {
                nEnd = nBottom - (nBottom - nTop) / 10;
                // nWidth/2 is the value GetConvolutionMatrix stores for rows with no left edge.
                GetSkewAngleFromLeftMatrix(nLeftMatrix, ref nStart, ref nEnd, ref dbAngle, ref nCounter, nWidth / 2);
                nStart = nEnd + 1;
                // The strict < keeps the first of several equally long results for this side.
                if (nAngleCounter[0] < nCounter)
                {
                    dbAngleMatrix[0] = dbAngle;
                    nAngleCounter[0] = nCounter;
                }
            }

            nStart = nTop + (nBottom - nTop) / 10;
            nEnd = nStart + 1;
            nCompCount = nBottom - (nBottom - nTop) / 10;
            x = nStart;
            while (nEnd < nCompCount - 1)
            {
                nEnd = nBottom - (nBottom - nTop) / 10;

                // Same search over the right-edge array, again passing nWidth/2, the value stored
                // for rows with no right edge.
                GetSkewAngleFromRightMatrix(nRightMatrix, ref nStart, ref nEnd, ref dbAngle, ref nCounter, nWidth / 2);
                nStart = nEnd + 1;
                if (nAngleCounter[1] < nCounter)
                {
                    dbAngleMatrix[1] = dbAngle;
                    nAngleCounter[1] = nCounter;
                }
            }


            // for top and bottom
            nStart = nLeft + (nRight - nLeft) / 10;
            // Top and bottom use columns between nLeft and nRight, again trimmed by 10% at each
            // end.
            nEnd = nStart + 1;
            nCompCount = nRight - (nRight - nLeft) / 10;
            x = nStart;

            // The loop bound here is nCompCount, as for the left and right passes. The nEnd reset
            // inside the loop is what ends it.
            while (nEnd < nCompCount - 1)
            {
                nEnd = nRight - (nRight - nLeft) / 10;

                // nHeight/2 is the value GetConvolutionMatrix stores for columns with no top edge.
                GetSkewAngleFromTopMatrix(nTopMatrix, ref nStart, ref nEnd, ref dbAngle, ref nCounter, nHeight / 2);
                nStart = nEnd + 1;
                if (nAngleCounter[2] < nCounter)
                {
                    dbAngleMatrix[2] = dbAngle;
                    nAngleCounter[2] = nCounter;
                }
            }

            nStart = nLeft + (nRight - nLeft) / 10;
            nEnd = nStart + 1;
            nCompCount = nRight - (nRight - nLeft) / 10;
            x = nStart;
            while (nEnd < nCompCount - 1)
            {
                nEnd = nRight - (nRight - nLeft) / 10;

                // nHeight/2 is likewise the value stored for columns with no bottom edge.
                GetSkewAngleFromBottomMatrix(nBottomMatrix, ref nStart, ref nEnd, ref dbAngle, ref nCounter, nHeight / 2);
                nStart = nEnd + 1;
                if (nAngleCounter[3] < nCounter)
                {
                    dbAngleMatrix[3] = dbAngle;
                    nAngleCounter[3] = nCounter;
                }
            }


            Debug.WriteLine("");
            Debug.WriteLine("Left     angle = " + dbAngleMatrix[0].ToString("#0.##") + ", " + nAngleCounter[0]);
            Debug.WriteLine("Right    angle = " + dbAngleMatrix[1].ToString("#0.##") + ", " + nAngleCounter[1]);
            Debug.WriteLine("Top      angle = " + dbAngleMatrix[2].ToString("#0.##") + ", " + nAngleCounter[2]);
            Debug.WriteLine("Bottom   angle = " + dbAngleMatrix[3].ToString("#0.##") + ", " + nAngleCounter[3]);

            // Chooses the side with the largest counter. On ties the strict > keeps the lower
            // index, in the order left, right, top, bottom.
            int nMaxIndex = 0;
            int nMaxCounter = 0;

            for (x = 0; x < 4; x++)
            {
                if (nAngleCounter[x] > nMaxCounter)
                {
                    nMaxIndex = x;
                    nMaxCounter = nAngleCounter[x];
                }
            }


            // At this point nCompCount holds the column bound from the bottom pass, nRight minus
            // 10% of the span. When both the left and right counters reach it, the
            // larger-magnitude angle wins: right if |left| < |right|, otherwise left. Example:
            // left 0.4° and right -1.2° select index 1.
            if (nAngleCounter[0] >= nCompCount && nAngleCounter[1] >= nCompCount)
            {
                if (Math.Abs(dbAngleMatrix[0]) < Math.Abs(dbAngleMatrix[1]))
                {
                    nMaxIndex = 1;
                }
                else
                {
                    nMaxIndex = 0;
                }
            }


            // Stored negated, then limited to ±15° by resetting anything beyond to 0.
            m_dbDeskewAngle = 0 - dbAngleMatrix[nMaxIndex];
            if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15)
            {
                m_dbDeskewAngle = 0;
            }


            Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        }

        /// <summary>
        /// Finds one extreme point per side from the edge arrays: the smallest left column, the
        /// largest right column, the smallest top row and the largest bottom row. The sign of
        /// m_dbDeskewAngle sets the scan direction, which decides which of several equal extremes
        /// is chosen. The points stay in g_cLeft, g_cRight, g_cTop and g_cBottom, and one
        /// coordinate of each is returned.
        /// </summary>
        public void GetCropCoordinateFromMatrix(Bitmap bmpOriginal, int[] nLeftMatrix, int[] nRightMatrix, int[] nTopMatrix, int[] nBottomMatrix, ref int nTop, ref int nBottom, ref int nLeft, ref int nRight)
        {
            Debug.WriteLine("> Enter GetCropCoordinateFromMatrix..");

            int nWidth = bmpOriginal.Width;
            int nHeight = bmpOriginal.Height;
            int nMaxPixelHeight = nHeight - 1;

            // (0,0) remains when no row has a left edge below W/2. Rows holding the W/2 "no edge"
            // value never qualify because the test is strict.
            g_cLeft.nX = g_cLeft.nY = 0;
            int nMinVal = nWidth / 2;

            // For angle ≥ 0 the scan runs top-down and keeps the topmost row holding the minimum;
            // for a negative angle it runs bottom-up and keeps the bottommost. Example: [120, 118,
            // 118, 125] selects row 1 or row 2 respectively.
            if (m_dbDeskewAngle >= 0)
            {
                for (int x = 0; x < nHeight; x++)
                {
                    if (nLeftMatrix[x] < nMinVal)
                    {
                        nMinVal = nLeftMatrix[x];
                        g_cLeft.nY = x;
                        g_cLeft.nX = nMinVal;
                    }
                }
            }
            else if (m_dbDeskewAngle < 0)
            {
                for (int x = nHeight - 1; x >= 0; x--)
                {
                    if (nLeftMatrix[x] < nMinVal)
                    {
                        nMinVal = nLeftMatrix[x];
                        g_cLeft.nY = x;
                        g_cLeft.nX = nMinVal;
                    }
                }
            }


            // (W-1, 0) remains when no row exceeds the starting value.
            g_cRight.nX = nWidth - 1;
            g_cRight.nY = 0;

            nMinVal = nWidth / 2;

            if (m_dbDeskewAngle < 0)
            {
                // A negative angle scans top-down with strict >, so the topmost row holding the
                // maximum column wins.
                for (int x = 0; x < nHeight; x++)
                {
                    if (nRightMatrix[x] > nMinVal)
                    {
                        nMinVal = nRightMatrix[x];
                        g_cRight.nY = x;
                        g_cRight.nX = nMinVal;
                    }
                }
            }
            else if (m_dbDeskewAngle >= 0)
            {
                for (int x = nHeight - 1; x >= 0; x--)
                {
                    // With >=, an equal value moves the point to the row visited later, so this
                    // bottom-up scan also ends on the topmost row holding the maximum. A row
                    // holding exactly W/2 also qualifies.
                    if (nRightMatrix[x] > nMinVal-1)
                    {
                        nMinVal = nRightMatrix[x];
                        g_cRight.nY = x;
                        g_cRight.nX = nMinVal;
                    }
                }
            }


            // (0,0) remains when no column has a top edge above H/2.
            g_cTop.nX = g_cTop.nY = 0;

            nMinVal = nHeight / 2;

            if (m_dbDeskewAngle >= 0)
            {
                // For angle ≥ 0 the columns are scanned right to left with strict <, so the
                // rightmost column holding the minimum row wins; a negative angle picks the
                // leftmost.
                for (int x = nWidth - 1; x >= 0; x--)
                {
                    if (nTopMatrix[x] < nMinVal)
                    {
                        nMinVal = nTopMatrix[x];
                        g_cTop.nX = x;
                        g_cTop.nY = nMinVal;
                    }
                }
            }
            else if (m_dbDeskewAngle < 0)
            {
                for (int x = 0; x < nWidth; x++)
                {
                    if (nTopMatrix[x] < nMinVal)
                    {
                        nMinVal = nTopMatrix[x];
                        g_cTop.nX = x;
                        g_cTop.nY = nMinVal;
                    }
                }
            }




            // (0, H-1) remains when no column has a bottom edge below H/2.
            g_cBottom.nX = 0;
            g_cBottom.nY = nMaxPixelHeight;
            nMinVal = nHeight / 2;

            if (m_dbDeskewAngle >= 0)
            {
                // For angle ≥ 0 a left-to-right scan with strict > keeps the leftmost column
                // holding the maximum row; a negative angle keeps the rightmost.
                for (int x = 0; x < nWidth; x++)
                {
                    if (nBottomMatrix[x] > nMinVal)
                    {
                        nMinVal = nBottomMatrix[x];
                        g_cBottom.nX = x;
                        g_cBottom.nY = nMinVal;
                    }
                }
            }
            else if (m_dbDeskewAngle < 0)
            {
                for (int x = nWidth - 1; x >= 0; x--)
                {
                    if (nBottomMatrix[x] > nMinVal)
                    {
                        nMinVal = nBottomMatrix[x];
                        g_cBottom.nX = x;
                        g_cBottom.nY = nMinVal;
                    }
                }
            }

            // Only the bounding coordinate of each point is returned. The row of the left and
            // right points and the column of the top and bottom points remain available in the g_c
            // fields.
            nLeft = g_cLeft.nX;
            nRight = g_cRight.nX;
            nTop = g_cTop.nY;
            nBottom = g_cBottom.nY;

        }
    }

}
