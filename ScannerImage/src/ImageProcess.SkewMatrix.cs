/*
 * Estimates how far a scanned page is rotated and where its edges lie, using edge positions found
 * in a 24-bit locked view of the bitmap. GetSkewAngleWithWeighted1229 does its own edge scan and
 * line fit. The other path has several steps: a GetConvolutionMatrix method fills four edge
 * arrays, a GetSkewAngleFromMatrix method turns them plus a bounding box into an angle, and
 * GetCropCoordinateFromMatrix derives crop limits. Each skew method stores its chosen angle,
 * negated and limited to ±15 degrees, in m_dbDeskewAngle. GetCropCoordinateFromMatrix reads that
 * field to pick its scan directions, so a skew method must run before it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Drawing;
namespace ScannerImage
{
    partial class ImageProcess
    {
        /// <summary>
        /// Fits straight lines to the left and right page edges over the middle 80% of rows and
        /// stores the negated angle of the longest fit in m_dbDeskewAngle.
        /// </summary>
        public unsafe void GetSkewAngleWithWeighted1229(System.Drawing.Bitmap bmpOriginal)
        {
            int cropWidth, cropHeight;
            int x, y;

            System.Diagnostics.Debug.WriteLine("> Enter GetSkewAngleWithWeighted..");

            // m_bmpResize takes the caller's Bitmap reference, not a copy, so later users of the
            // field see the same image.
            m_bmpResize = bmpOriginal;
            cropWidth = m_bmpResize.Width;
            cropHeight = m_bmpResize.Height;
            
            int nRight = cropWidth - 1, nTop, nBottom;
            // Only rows nTop..nBottom are scanned, skipping the top and bottom tenth; for a
            // 1000-row image that is rows 100 to 900, so YCount = 801.
            int nHeight = cropHeight / 10;
            nTop = nHeight;
            nBottom = (cropHeight * 9) / 10;
            int nWidth = cropWidth / 2;

            int YCount = nBottom - nTop + 1;

            // Top & Bottom Matrix
            int[] nWhiteBlackLeft  = new int[YCount];
            // Per-row edge columns, indexed by y - nTop. A left entry of 0 and a right entry of
            // nRight (cropWidth - 1) mean no dark pixel was found in that row, and the runs below
            // treat those values as gaps.
            int[] nWhiteBlackRight = new int[YCount];

            for (y = 0; y < YCount; y++) { nWhiteBlackLeft[y] = 0; nWhiteBlackRight[y] = nRight; }

            // A pixel counts as black only when blue, green and red are all 30 or less.
            int nThreshhold = 30;

            int aB0 = 0;
            int aG0 = 0;
            int aR0 = 0;

            // Format24bppRgb gives three bytes per pixel in blue, green, red order; rows are
            // stepped by Stride because it can exceed Width * 3.
            System.Drawing.Imaging.BitmapData inputData1 =
            bmpOriginal.LockBits(new Rectangle(0, 0,
            bmpOriginal.Width, bmpOriginal.Height),
            System.Drawing.Imaging.ImageLockMode.ReadOnly,
            System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            IntPtr pixelData1 = inputData1.Scan0;
            byte* pdata1 = (byte*)pixelData1;

            // Computes the byte offset of (x, y) and tests the three bytes just before it, read as
            // blue, green and red; aB0, aG0 and aR0 are captured locals shared by every call.
            Func<int, int, bool> isBlackEx1 = (xInput, yInput) =>
                {
                    byte* pPixel1 = pdata1 + yInput * inputData1.Stride + xInput * 3;

                    aB0 = *(pPixel1 - 3);
                    aG0 = *(pPixel1 - 2);
                    aR0 = *(pPixel1 - 1);

                    if (aB0 <= nThreshhold && aG0 <= nThreshhold && aR0 <= nThreshhold)
                        return true;

                    return false;
                };


            // Left scan: for each row, the first black hit from column 0 toward the middle sets
            // the entry to x + 1; a row with no hit in the left half keeps 0.
            for (y = nTop; y <= nBottom; y++)
            {
                for (x = 0; x < nWidth; x++)
                {

                    if (isBlackEx1(x, y))
                    {
                        nWhiteBlackLeft[y - nTop] = x + 1;                       
                        break;
                    }
                }
            }
            // Right scan: walks from cropWidth - 3 down to just past the middle and stores x - 1
            // of the first black hit; rows with none keep nRight.
            for (y = nTop; y <= nBottom; y++)
            {
                for (x = cropWidth - 3; x > nWidth; x--)
                {

                    if (isBlackEx1(x, y))
                    {
                        nWhiteBlackRight[y - nTop] = x - 1;
                        break;
                    }
                }
            }
            bmpOriginal.UnlockBits(inputData1);
            // Four candidate lines: index 0 is the left edge grown from the top, 1 the left edge
            // grown from the bottom, 2 and 3 the same for the right edge. nCountAngle holds how
            // many rows each line spans, which decides the winner.
            double[] dbAngleMatrix = new double[4];
            int[] nCountAngle = new int[4];
            int minLeft = 0;
            int maxLeft = YCount - 1;
            // Neighbouring rows may differ by at most 4 pixels to stay in one line. Once the run
            // passes the middle row, defLineUp or defLineDown fixes a direction, and after that a
            // step may move against it by at most 1 pixel.
            int nMarginOneLineRange = 4;
            Boolean defLineDown = false;
            Boolean defLineUp = false;

            minLeft = 0;
            maxLeft = YCount - 1;

            ///////////////////
            ///  Left Up
            for (x = 0; x < YCount; x++)
            {
                // minLeft becomes the first row with an edge. If every entry is 0 it ends at
                // YCount - 1, the extension loop does nothing, and the line gets angle 0 and count
                // 1.
                minLeft = x;
                if (nWhiteBlackLeft[x] != 0)
                    break;
            }

            for (x = minLeft + 1; x < YCount; x++)
            {
                
                // The run grows while the step is within ±4, the row has an edge and, once a
                // direction is set, the step does not reverse by more than 1. Example: entries 50,
                // 51, 53 pass; 50 followed by 56 stops the run at the 50.
                if (nWhiteBlackLeft[x] - nWhiteBlackLeft[x - 1] <= nMarginOneLineRange &&
                    nWhiteBlackLeft[x - 1] - nWhiteBlackLeft[x] <= nMarginOneLineRange &&
                    (nWhiteBlackLeft[x] <= nWhiteBlackLeft[x - 1] + 1 || defLineUp == false) &&
                    (nWhiteBlackLeft[x] >= nWhiteBlackLeft[x - 1] - 1 || defLineDown == false) &&
                    nWhiteBlackLeft[x] != 0)
                {
                    maxLeft = x;
                    // Direction is judged only past the middle row. A start value larger than the
                    // current one means the edge drifts toward column 0 (defLineUp); a smaller one
                    // means it drifts right (defLineDown).
                    if (maxLeft > YCount / 2)
                    {
                        if (nWhiteBlackLeft[minLeft] > nWhiteBlackLeft[maxLeft])
                            defLineUp = true;
                        else if (nWhiteBlackLeft[minLeft] < nWhiteBlackLeft[maxLeft])
                            defLineDown = true;
                    }

                    continue;
                }
                
                // The first failing row ends the run at the row before it; a run that never fails
                // leaves maxLeft at YCount - 1.
                maxLeft = x - 1;              
                break;
            }

            // Angle in degrees of (upper value - lower value) over the row span. Example: entry 50
            // at row 0 and 57 at row 400 give atan(-7/400) ≈ -1.00 degrees.
            if (minLeft != maxLeft)
                dbAngleMatrix[0] = Math.Atan((double)(nWhiteBlackLeft[minLeft] - nWhiteBlackLeft[maxLeft]) / (maxLeft - minLeft)) * 180 / Math.PI;
            else
                dbAngleMatrix[0] = 0;

            // A fit steeper than 15 degrees either way becomes 0, but its row count is still
            // recorded and can still win.
            if (dbAngleMatrix[0] > 15 || dbAngleMatrix[0] < -15)
                dbAngleMatrix[0] = 0;

            // Inclusive number of rows in the run.
            nCountAngle[0] = maxLeft - minLeft + 1;

            System.Diagnostics.Debug.WriteLine("dbAngleMatrix[0], Min = " + minLeft + ", Max = " + maxLeft);

            ///////////////////
            ///  Left Bottom

            defLineDown = false;
            defLineUp = false;
            // Left Bottom mirrors Left Up: minLeft is the lowest row with an edge, the run grows
            // upward, and maxLeft ends as the top of the run.
            minLeft = YCount - 1;
            maxLeft = 0;

            // Searching up from the last row. If all entries are 0, minLeft ends at 0, the run
            // loop does not run, and the angle is 0 with count 1.
            for (x = YCount; x > 0; x--)
            {
                minLeft = x - 1;
                if (nWhiteBlackLeft[x - 1] != 0)
                    break;
            }

            for (x = minLeft; x > 0; x--)
            {
            

                // Compares row x - 1 with row x below it under the same ±4 step and direction
                // rules; the upper row must have an edge.
                if (nWhiteBlackLeft[x - 1] - nWhiteBlackLeft[x] <= nMarginOneLineRange &&
                    nWhiteBlackLeft[x] - nWhiteBlackLeft[x - 1] <= nMarginOneLineRange &&
                    (nWhiteBlackLeft[x] <= nWhiteBlackLeft[x - 1] + 1 || defLineUp == false) &&
                    (nWhiteBlackLeft[x] >= nWhiteBlackLeft[x - 1] - 1 || defLineDown == false) &&
                    nWhiteBlackLeft[x - 1] != 0)
                {
                    maxLeft = x - 1;
                    // The direction is fixed only once the run is above the middle row; a bottom
                    // value larger than the current upper one sets defLineDown.
                    if (maxLeft < YCount / 2)
                    {
                        if (nWhiteBlackLeft[minLeft] > nWhiteBlackLeft[maxLeft])
                            defLineDown = true;
                        else if (nWhiteBlackLeft[minLeft] < nWhiteBlackLeft[maxLeft])
                            defLineUp = true;
                    }
                    continue;
                }

                // The failing row x - 1 is excluded, so the run's top is x.
                maxLeft = x;
                break;
                
            }

            // Same sign convention as the Left Up fit, (upper value - lower value) over the span,
            // so both left fits agree in sign for the same tilt.
            if (minLeft != maxLeft)
                dbAngleMatrix[1] = Math.Atan((double)(nWhiteBlackLeft[maxLeft] - nWhiteBlackLeft[minLeft]) / (minLeft - maxLeft)) * 180 / Math.PI;
            else
                dbAngleMatrix[1] = 0;

            if (dbAngleMatrix[1] > 15 || dbAngleMatrix[1] < -15)
                dbAngleMatrix[1] = 0;

            // Here minLeft is the lower row, so the span is minLeft - maxLeft + 1.
            nCountAngle[1] = minLeft - maxLeft + 1;

            System.Diagnostics.Debug.WriteLine("dbAngleMatrix[1], Min = " + minLeft + ", Max = " + maxLeft);


            ///////////////////
            ///  Right Up

            defLineDown = false;
            defLineUp = false;

            // The right edge uses nRight as its gap value instead of 0; otherwise the search and
            // run rules match the Left Up block.
            minLeft = 0; maxLeft = YCount - 1;
            for (x = 0; x < YCount; x++)
            {
                minLeft = x;
                if (nWhiteBlackRight[x] != nRight)
                    break;
            }

            for (x = minLeft + 1; x < YCount; x++)
            {


                if (nWhiteBlackRight[x] - nWhiteBlackRight[x - 1] <= nMarginOneLineRange &&
                    nWhiteBlackRight[x - 1] - nWhiteBlackRight[x] <= nMarginOneLineRange &&
                    (nWhiteBlackRight[x] <= nWhiteBlackRight[x - 1] + 1 || defLineUp == false) &&
                    (nWhiteBlackRight[x] >= nWhiteBlackRight[x - 1] - 1 || defLineDown == false) &&
                    nWhiteBlackRight[x] != nRight)
                {
                    maxLeft = x;
                    if (maxLeft > YCount / 2)
                    {
                        if (nWhiteBlackRight[minLeft] > nWhiteBlackRight[maxLeft])
                            defLineUp = true;
                        else if (nWhiteBlackRight[minLeft] < nWhiteBlackRight[maxLeft])
                            defLineDown = true;
                    }

                    continue;
                }

                maxLeft = x - 1;
                break;
                
            }

            // Same formula as the Left Up fit: (upper - lower) / span, in degrees.
            if (minLeft != maxLeft)
                dbAngleMatrix[2] = Math.Atan((double)(nWhiteBlackRight[minLeft] - nWhiteBlackRight[maxLeft]) / (maxLeft - minLeft)) * 180 / Math.PI;
            else
                dbAngleMatrix[2] = 0;

            if (dbAngleMatrix[2] > 15 || dbAngleMatrix[2] < -15)
                dbAngleMatrix[2] = 0;

            nCountAngle[2] = maxLeft - minLeft + 1;

            System.Diagnostics.Debug.WriteLine("dbAngleMatrix[2], Min = " + minLeft + ", Max = " + maxLeft);


            ///////////////////
            ///  Right Bottom

            defLineDown = false;
            defLineUp = false;

            // Right Bottom mirrors Left Bottom on the right-edge array, with nRight as the gap
            // value.
            minLeft = YCount - 1; maxLeft = 0;

            for (x = YCount; x > 0; x--)
            {
                minLeft = x - 1;
                if (nWhiteBlackRight[x - 1] != nRight)
                    break;
            }

            for (x = minLeft; x > 0; x--)
            {

                if (nWhiteBlackRight[x - 1] - nWhiteBlackRight[x] <= nMarginOneLineRange &&
                    nWhiteBlackRight[x] - nWhiteBlackRight[x - 1] <= nMarginOneLineRange &&
                    (nWhiteBlackRight[x] <= nWhiteBlackRight[x - 1] + 1 || defLineUp == false) &&
                    (nWhiteBlackRight[x] >= nWhiteBlackRight[x - 1] - 1 || defLineDown == false) &&
                    nWhiteBlackRight[x - 1] != nRight)
                {
                    maxLeft = x - 1;
                    if (maxLeft < YCount / 2)
                    {
                        if (nWhiteBlackRight[minLeft] > nWhiteBlackRight[maxLeft])
                            defLineDown = true;
                        else if (nWhiteBlackRight[minLeft] < nWhiteBlackRight[maxLeft])
                            defLineUp = true;
                    }

                    continue;
                }

                maxLeft = x;
                break;
                
            }

            if (minLeft != maxLeft)
                dbAngleMatrix[3] = Math.Atan((double)(nWhiteBlackRight[maxLeft] - nWhiteBlackRight[minLeft]) / (minLeft - maxLeft)) * 180 / Math.PI;
            else
                dbAngleMatrix[3] = 0;

            if (dbAngleMatrix[3] > 15 || dbAngleMatrix[3] < -15)
                dbAngleMatrix[3] = 0;

            nCountAngle[3] = minLeft - maxLeft + 1;

            System.Diagnostics.Debug.WriteLine("dbAngleMatrix[3], Min = " + minLeft + ", Max = " + maxLeft);

            System.Diagnostics.Debug.WriteLine("");
            System.Diagnostics.Debug.WriteLine("Left,  Up     angle = " + dbAngleMatrix[0].ToString("#0.##") + ", " + nCountAngle[0]);
            System.Diagnostics.Debug.WriteLine("Left,  Bottom angle = " + dbAngleMatrix[1].ToString("#0.##") + ", " + nCountAngle[1]);
            System.Diagnostics.Debug.WriteLine("Right, Up     angle = " + dbAngleMatrix[2].ToString("#0.##") + ", " + nCountAngle[2]);
            System.Diagnostics.Debug.WriteLine("Right, Bottom angle = " + dbAngleMatrix[3].ToString("#0.##") + ", " + nCountAngle[3]);
            
            // Picks the longest run; on equal counts the lower index wins because only a strictly
            // larger count replaces it.
            int nMaxCount = 0; int nMaxIndex = 0;
            for (int i = 0; i < 4; i++)
            {
                if (nCountAngle[i] > nMaxCount) { nMaxIndex = i; nMaxCount = nCountAngle[i]; }
            }

            // When all four runs span every scanned row, the choice falls to the two top-grown
            // fits and the one with the smaller absolute angle is used; on equal magnitudes the
            // left fit wins.
            if(nCountAngle[0] == YCount && nCountAngle[1] == YCount && nCountAngle[2] == YCount && nCountAngle[3] == YCount)
            {
                if(Math.Abs(dbAngleMatrix[0]) > Math.Abs(dbAngleMatrix[2]))
                    nMaxIndex = 2;
                else
                    nMaxIndex = 0;

            }
            
            // The stored value is the negated fit. Example: a fit of -1.00 gives m_dbDeskewAngle =
            // 1.00.
            m_dbDeskewAngle = 0 - dbAngleMatrix[nMaxIndex];
            
            if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15)
                m_dbDeskewAngle = 0;

            System.Diagnostics.Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        
        }

        /// <summary>
        /// Fills four edge arrays for a page on a light background. nLeftMatrix and nRightMatrix
        /// need at least Height entries, and nTopMatrix and nBottomMatrix need at least Width. Rows
        /// with no hit keep width / 2 and columns with no hit keep height / 2; the later methods
        /// pass or start from these same midpoint values.
        /// </summary>
        public unsafe void GetConvolutionMatrixWithWhiteBackground(System.Drawing.Bitmap bmpOriginal,
                                                          ref int[] nLeftMatrix, ref int[] nRightMatrix,
                                                          ref int[] nTopMatrix, ref int[] nBottomMatrix)
        {

            System.Diagnostics.Debug.WriteLine("> Enter GetConvolutionMatrix..");

            int width = bmpOriginal.Width;
            int height = bmpOriginal.Height;

            for (int y = 0; y < height; y++)
            {
                nLeftMatrix[y] = 0;
                nRightMatrix[y] = width - 1;
            }

            for (int x = 0; x < width; x++)
            {
                nTopMatrix[x] = 0;
                nBottomMatrix[x] = height - 1;
            }

            // Threshold 50 here, looser than the 30 used by GetSkewAngleWithWeighted1229.
            int nThreshhold = 50;

            int aB0 = 0;
            int aG0 = 0;
            int aR0 = 0;

            

            // Locked as 24-bit blue, green, red; Stride is used per row because rows may be
            // padded.
            System.Drawing.Imaging.BitmapData inputData =
               bmpOriginal.LockBits(new Rectangle(0, 0,
               bmpOriginal.Width, bmpOriginal.Height),
               System.Drawing.Imaging.ImageLockMode.ReadOnly,
               System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            IntPtr pixelData = inputData.Scan0;
            byte* pdata = (byte*)pixelData;
            int inputStride = inputData.Stride;

            // isDark: the three bytes before the offset of (x, y) are all 50 or less.
            Func<int, int, bool> isDark = (xInput, yInput) =>
                {
                    byte* pPixel = pdata + yInput * inputStride + xInput * 3;

                    aB0 = *(pPixel - 3);
                    aG0 = *(pPixel - 2);
                    aR0 = *(pPixel - 1);

                    if (aB0 <= nThreshhold && aG0 <= nThreshhold && aR0 <= nThreshhold)
                        return true;

                    return false;
                };



            // isLight: blue and green are at least 50 and red is above 50.
            Func<int, int, bool> isLight = (xInput, yInput) =>
                {
                    byte* pPixel = pdata + yInput * inputStride + xInput * 3;

                    aB0 = *(pPixel - 3);
                    aG0 = *(pPixel - 2);
                    aR0 = *(pPixel - 1);

                    if (aB0 >= nThreshhold && aG0 >= nThreshhold && aR0 > nThreshhold)
                        return true;

                    return false;
                };

            /// Left Check, check PIXEL
          
            for (int y = 0; y < height; y++)
            {
                // Left: the entry defaults to width / 2, then takes the first dark pixel from
                // column 2 toward the middle. Example: width 2000 and a first dark pixel at column
                // 37 give 37; no dark pixel gives 1000.
                nLeftMatrix[y] = width / 2;

                for (int x = 2; x < width / 2; x++)
                {

                    if (isDark(x,y))
                    {
                        nLeftMatrix[y] = x;
                        break;
                    }
                }
            }

            /// Right Check, check PIXEL
            for (int y = 0; y < height; y++)
            {
                // Right: starts at width - 3 and stops before the middle column, keeping width / 2
                // when nothing dark is found.
                nRightMatrix[y] = width / 2;

                for (int x = width - 3; x > width / 2; x--)
                {

                    if (isDark(x,y))
                    {
                        nRightMatrix[y] = x;
                        break;
                    }

                }
            }

            /// Top Check, check PIXEL
            for (int x = 0; x < width; x++)
            {
                // Top: per column, the first light pixel found scanning down from row 2 through
                // the upper half, default height / 2.
                nTopMatrix[x] = height / 2;

                for (int y = 2; y < height / 2; y++)
                {
                    if (isLight(x, y))
                    {
                        nTopMatrix[x] = y;
                        break;

                    }
                }
            }

            /// Bottom Check, check PIXEL
            for (int x = 0; x < width; x++)
            {
                // Bottom: per column, the first light pixel found scanning up from height - 3 to
                // just below the middle, default height / 2.
                nBottomMatrix[x] = height / 2;

                for (int y = height - 3; y > height / 2; y--)
                {
                    if (isLight(x, y))
                    {
                        nBottomMatrix[x] = y;
                        break;

                    }
                }
            }
            bmpOriginal.UnlockBits(inputData);
        }


        /// <summary>
        /// Same outputs, array sizes and midpoint defaults as the white-background version, for a
        /// page on a dark background. The two outermost columns or rows count as a hit when they
        /// are light, and interior side hits need a dark pixel with a light neighbour on the inward
        /// side.
        /// </summary>
        public unsafe void GetConvolutionMatrixWithBlackBackground(System.Drawing.Bitmap bmpOriginal,
                                                          ref int[] nLeftMatrix, ref int[] nRightMatrix,
                                                          ref int[] nTopMatrix, ref int[] nBottomMatrix)
        {

            System.Diagnostics.Debug.WriteLine("> Enter GetConvolutionMatrix..");

            int width = bmpOriginal.Width;
            int height = bmpOriginal.Height;

            for (int y = 0; y < height; y++)
            {
                nLeftMatrix[y] = 0;
                nRightMatrix[y] = width - 1;
            }

            for (int x = 0; x < width; x++)
            {
                nTopMatrix[x] = 0;
                nBottomMatrix[x] = height - 1;
            }

            int nThreshhold = 50;

            int aB0 = 0;
            int aG0 = 0;
            int aR0 = 0;



            System.Drawing.Imaging.BitmapData inputData =
               bmpOriginal.LockBits(new Rectangle(0, 0,
               bmpOriginal.Width, bmpOriginal.Height),
               System.Drawing.Imaging.ImageLockMode.ReadOnly,
               System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            IntPtr pixelData = inputData.Scan0;
            byte* pdata = (byte*)pixelData;
            int inputStride = inputData.Stride;

            Func<int, int, bool> isDark = (xInput, yInput) =>
                {
                    byte* pPixel = pdata + yInput * inputStride + xInput * 3;

                    aB0 = *(pPixel - 3);
                    aG0 = *(pPixel - 2);
                    aR0 = *(pPixel - 1);

                    if (aB0 <= nThreshhold && aG0 <= nThreshhold && aR0 <= nThreshhold)
                        return true;

                    return false;
                };



            Func<int, int, bool> isLight = (xInput, yInput) =>
                {
                    byte* pPixel = pdata + yInput * inputStride + xInput * 3;

                    aB0 = *(pPixel - 3);
                    aG0 = *(pPixel - 2);
                    aR0 = *(pPixel - 1);

                    if (aB0 >= nThreshhold && aG0 >= nThreshhold && aR0 > nThreshhold)
                        return true;

                    return false;
                };


            /// Left Check, check PIXEL
            for (int y = 0; y < height; y++)
            {
                nLeftMatrix[y] = width / 2;

                for (int x = 0; x < width / 2; x ++)
                {
                    // Columns 0 and 1 are tested with isLight alone, so a light page touching the
                    // image border is hit at once.
                    if (x < 2)
                    {
                        if (isLight(x, y))
                        {
                            nLeftMatrix[y] = x;
                            break;
                        }
                    }
                    else
                    {
                        // An interior hit needs a dark pixel with a light pixel at it or just
                        // beyond.
                        if (isDark(x, y) && (isLight(x, y) || isLight(x + 1, y)))
                        {
                                nLeftMatrix[y] = x;
                                break;
                          
                        }
                    }
                   }

            }

            /// Right Check, check PIXEL
            
            for (int y = 0; y < height; y++)
            {
                nRightMatrix[y] = width  / 2;

                // The right scan begins at the last column. Columns width - 1 and width - 2 use
                // isLight alone, and the rest mirror the left test with the light neighbour at x -
                // 1.
                for (int x = width - 1; x > width / 2; x--)
                {
                    if (x > width -3  )
                    {
                        if (isLight(x, y))
                        {                           
                            nRightMatrix[y] = x;
                            break;
                        }
                    }
                    else
                    {
                        if (isDark(x, y) && (isLight(x, y) || isLight(x - 1, y)))
                        {
                            nRightMatrix[y] = x;
                            break;
                        }

                    }

                }
            }

            /// Top Check, check PIXEL
            for (int x = 0; x < width; x++)
            {
                nTopMatrix[x] = height/2 ;

                // The top scan starts at row 0; both branches apply the same light test, so the
                // result is the first light row in the upper half.
                for (int y = 0; y < height/2; y++)
                {
                    if (y < 2)
                    {
                        if (isLight(x, y))
                        {
                            nTopMatrix[x] = y;
                            break;
                        }
                    }
                    else
                    {
                        // Interior rows mark the first pixel brighter than the threshold.
                        if (isLight(x, y))
                        {
                            nTopMatrix[x] = y;
                            break;
                        }
                    }

                }
            }

            /// Bottom Check, check PIXEL
            for (int x = 0; x < width; x++)
            {
                nBottomMatrix[x] = height * 1 /2;
                   

                // The bottom scan starts at the last row and moves up to just below the middle,
                // taking the first light pixel.
                for (int y = height -1; y > height/2 ; y--)
                {
                    if (y > height - 3 )
                    {
                        if (isLight(x, y))
                        {
                            nBottomMatrix[x] = y;
                            break;
                        }
                    }
                    else
                    {
                        if (isLight(x, y))
                        {                          
                                                        nBottomMatrix[x] = y;
                            break;
                        }
                    }
                }
            }
            bmpOriginal.UnlockBits(inputData);
        }

        /// <summary>
        /// Chooses a skew angle from edge arrays filled by GetConvolutionMatrixWithWhiteBackground
        /// within the box nTop..nBottom and nLeft..nRight, and stores its negation in
        /// m_dbDeskewAngle. Each side is passed to a helper that hands back a segment through ref
        /// nX1 and nX2, together with an angle and a count. The side with the largest count
        /// decides.
        /// </summary>
        public void GetSkewAngleFromMatrix(System.Drawing.Bitmap bmpOriginal,
                                          int[] nLeftMatrix, int[] nRightMatrix,
                                          int[] nTopMatrix, int[] nBottomMatrix,
                                          int nTop, int nBottom, int nLeft, int nRight)
        {

            System.Diagnostics.Debug.WriteLine("> Enter GetSkewAngleFromMatrix..");

            int width = bmpOriginal.Width;
            int height = bmpOriginal.Height;

            /// Get skew angle from matrix

            double[] dbAngleMatrix = new double[4];
            int[] nCountAngle = new int[4];

            nCountAngle[0] = 0;
            dbAngleMatrix[0] = 0;
 
            nCountAngle[1] = 0;
            dbAngleMatrix[1] = 0;

            nCountAngle[2] = 0;
            dbAngleMatrix[2] = 0;

            nCountAngle[3] = 0;
            dbAngleMatrix[3] = 0;
                        

            int nAngleTemp = 0;

            double dbAngle = 0;
            int nX1, nX2;
            int nYCountPixel = height;
            double dbSlope = 0;
            

            int i;

            // Only the inner 80% of the box's height is searched. Example: nTop 0 and nBottom 1000
            // give a start row of 100 and an end row (nYCountPixel) of 900.
            i = nTop + (nBottom - nTop) / 10;
            nX1 = i;
            nX2 = i + 1;

            nYCountPixel = nBottom - (nBottom- nTop) / 10;

            // Each pass asks the helper for a segment from nX1 to the end row. The pass repeats
            // only if the helper returns an nX2 below nYCountPixel - 1, and the next pass starts
            // just after that nX2.
            while (nX2 < nYCountPixel -1)
            {
                nX2 = nBottom - (nBottom- nTop) / 10;
                // The constants 2 and width / 2 match the start column and no-hit value of the
                // white-background left scan.
                GetSkewAngleFromLeftMatrix(nLeftMatrix, ref nX1, ref nX2, ref dbAngle, ref nAngleTemp, 2, width / 2);
                
                // A segment replaces the current best only when its count is strictly larger. Its
                // angle is whichever of the helper's angle and
                // GetSkewAngleBySlopeFunctionVertical's result has the smaller magnitude.
                if (nCountAngle[0] < nAngleTemp)
                {
                    nCountAngle[0] = nAngleTemp;

                    dbSlope = GetSkewAngleBySlopeFunctionVertical(nLeftMatrix, nX1, nX2);

                    if (Math.Abs(dbSlope) < Math.Abs(dbAngle))
                        dbAngleMatrix[0] = dbSlope;
                    else
                        dbAngleMatrix[0] = dbAngle;
                }

                nX1 = nX2 + 1;
            }

            i = nTop + (nBottom - nTop) / 10;
            nX1 = i;
            nX2 = i + 1;

            nYCountPixel = nBottom - (nBottom - nTop) / 10;

            while (nX2 < nYCountPixel - 1)
            {
                nX2 = nBottom - (nBottom- nTop) / 10;
                // width - 3 and width / 2 match the right scan's start column and no-hit value.
                GetSkewAngleFromRightMatrix(nRightMatrix, ref nX1, ref nX2, ref dbAngle, ref nAngleTemp, width - 3, width / 2);
                
                if (nCountAngle[1] < nAngleTemp)
                {
                    nCountAngle[1] = nAngleTemp;

                    dbSlope = GetSkewAngleBySlopeFunctionVertical(nRightMatrix, nX1, nX2);

                    if (Math.Abs(dbSlope) < Math.Abs(dbAngle))
                        dbAngleMatrix[1] = dbSlope;
                    else
                        dbAngleMatrix[1] = dbAngle;
                }

                nX1 = nX2 + 1;
            }


            // The top and bottom passes use the inner 80% of nLeft..nRight and loop while nX2 <
            // width - 1. They keep the helper's angle directly, without the slope comparison.
            i = nLeft + (nRight - nLeft) / 10;
            nX1 = i;
            nX2 = i + 1;

            nYCountPixel = nRight - (nRight - nLeft) / 10;

            while (nX2 < width - 1)
            {
                nX2 = nRight - (nRight - nLeft) / 10;
                // 2 and height / 2 mirror the top scan's start row and no-hit value.
                GetSkewAngleFromTopMatrix(nTopMatrix, ref nX1, ref nX2, ref dbAngle, ref nAngleTemp, 2, height / 2);
                nX1 = nX2 + 1;
                if (nCountAngle[2] < nAngleTemp)
                {
                    dbAngleMatrix[2] = dbAngle;
                    nCountAngle[2] = nAngleTemp;
                }
            }

            i = nLeft + (nRight - nLeft) / 10;
            nX1 = i;
            nX2 = i + 1;
            
            nYCountPixel = nRight - (nRight - nLeft) / 10;
            while (nX2 < width - 1)
            {
                nX2 = nRight - (nRight - nLeft) / 10;
                // height - 3 and height / 2 mirror the bottom scan's start row and no-hit value.
                GetSkewAngleFromBottomMatrix(nBottomMatrix, ref nX1, ref nX2, ref dbAngle, ref nAngleTemp, height - 3, height / 2);
                nX1 = nX2 + 1;
                if (nCountAngle[3] < nAngleTemp)
                {
                    dbAngleMatrix[3] = dbAngle;
                    nCountAngle[3] = nAngleTemp;
                }
            }

            System.Diagnostics.Debug.WriteLine("");
            System.Diagnostics.Debug.WriteLine("Left     angle = " + dbAngleMatrix[0].ToString("#0.##") + ", " + nCountAngle[0]);
            System.Diagnostics.Debug.WriteLine("Right    angle = " + dbAngleMatrix[1].ToString("#0.##") + ", " + nCountAngle[1]);
            System.Diagnostics.Debug.WriteLine("Top      angle = " + dbAngleMatrix[2].ToString("#0.##") + ", " + nCountAngle[2]);
            System.Diagnostics.Debug.WriteLine("Bottom   angle = " + dbAngleMatrix[3].ToString("#0.##") + ", " + nCountAngle[3]);

            // The longest count wins, and ties keep the lower index, so left beats right, right
            // beats top, and top beats bottom.
            int nMaxCount = 0; int nMaxIndex = 0;
            for (int k = 0; k < 4; k ++)
            {
                if(nCountAngle[k] > nMaxCount)
                {   nMaxIndex = k; 
                    nMaxCount = nCountAngle[k];
                }
            }

            // nYCountPixel holds the last value set, nRight - (nRight - nLeft) / 10. When both
            // side counts reach it, the side with the larger absolute angle is chosen; equal
            // magnitudes pick the left side.
            if (nCountAngle[0] >= nYCountPixel && nCountAngle[1] >= nYCountPixel)
            {
                if (Math.Abs(dbAngleMatrix[0]) < Math.Abs(dbAngleMatrix[1]))
                    nMaxIndex = 1;
                else
                    nMaxIndex = 0;

            }
            // The result is negated, and a value outside ±15 degrees becomes 0.
            m_dbDeskewAngle = 0 - dbAngleMatrix[nMaxIndex];

            if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15)
                m_dbDeskewAngle = 0;

            System.Diagnostics.Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        }

        /// <summary>
        /// Same selection as GetSkewAngleFromMatrix, for arrays from
        /// GetConvolutionMatrixWithBlackBackground. Only the boundary constants given to the
        /// helpers differ (0, width - 1 and height - 1), matching that method's scans, which begin
        /// at the outermost column or row.
        /// </summary>
        public void GetSkewAngleFromMatrixWithBlackBackground(System.Drawing.Bitmap bmpOriginal,
                              int[] nLeftMatrix, int[] nRightMatrix,
                              int[] nTopMatrix, int[] nBottomMatrix,
                              int nTop, int nBottom, int nLeft, int nRight)
        {

            System.Diagnostics.Debug.WriteLine("> Enter GetSkewAngleFromMatrix..");

            int width = bmpOriginal.Width;
            int height = bmpOriginal.Height;

            /// Get skew angle from matrix

            double[] dbAngleMatrix = new double[4];
            int[] nCountAngle = new int[4];

            nCountAngle[0] = 0;
            dbAngleMatrix[0] = 0;

            nCountAngle[1] = 0;
            dbAngleMatrix[1] = 0;

            nCountAngle[2] = 0;
            dbAngleMatrix[2] = 0;

            nCountAngle[3] = 0;
            dbAngleMatrix[3] = 0;


            int nAngleTemp = 0;

            double dbAngle = 0;
            int nX1, nX2;
            int nYCountPixel = height;
            double dbSlope = 0;


            int i;
            i = nTop + (nBottom - nTop) / 10;
            nX1 = i;
            nX2 = i + 1;

            nYCountPixel = nBottom - (nBottom - nTop) / 10;

            while (nX2 < nYCountPixel - 1)
            {
                nX2 = nBottom - (nBottom - nTop) / 10;
                // 0 and width / 2 match the black-background left scan, which starts at column 0.
                GetSkewAngleFromLeftMatrix(nLeftMatrix, ref nX1, ref nX2, ref dbAngle, ref nAngleTemp, 0, width / 2);

                if (nCountAngle[0] < nAngleTemp)
                {
                    nCountAngle[0] = nAngleTemp;

                    dbSlope = GetSkewAngleBySlopeFunctionVertical(nLeftMatrix, nX1, nX2);

                    if (Math.Abs(dbSlope) < Math.Abs(dbAngle))
                        dbAngleMatrix[0] = dbSlope;
                    else
                        dbAngleMatrix[0] = dbAngle;
                }

                nX1 = nX2 + 1;
            }

            i = nTop + (nBottom - nTop) / 10;
            nX1 = i;
            nX2 = i + 1;

            nYCountPixel = nBottom - (nBottom - nTop) / 10;

            while (nX2 < nYCountPixel - 1)
            {
                nX2 = nBottom - (nBottom - nTop) / 10;
                // width - 1 matches the black-background right scan, which starts at the last
                // column.
                GetSkewAngleFromRightMatrix(nRightMatrix, ref nX1, ref nX2, ref dbAngle, ref nAngleTemp, width - 1, width / 2);

                if (nCountAngle[1] < nAngleTemp)
                {
                    nCountAngle[1] = nAngleTemp;

                    dbSlope = GetSkewAngleBySlopeFunctionVertical(nRightMatrix, nX1, nX2);

                    if (Math.Abs(dbSlope) < Math.Abs(dbAngle))
                        dbAngleMatrix[1] = dbSlope;
                    else
                        dbAngleMatrix[1] = dbAngle;
                }

                nX1 = nX2 + 1;
            }



            i = nLeft + (nRight - nLeft) / 10;
            nX1 = i;
            nX2 = i + 1;

            nYCountPixel = nRight - (nRight - nLeft) / 10;

            while (nX2 < width - 1)
            {
                nX2 = nRight - (nRight - nLeft) / 10;
                // 0 and height / 2 match the black-background top scan, which starts at row 0.
                GetSkewAngleFromTopMatrix(nTopMatrix, ref nX1, ref nX2, ref dbAngle, ref nAngleTemp, 0, height / 2);
                nX1 = nX2 + 1;
                if (nCountAngle[2] < nAngleTemp)
                {
                    dbAngleMatrix[2] = dbAngle;
                    nCountAngle[2] = nAngleTemp;
                }
            }

            i = nLeft + (nRight - nLeft) / 10;
            nX1 = i;
            nX2 = i + 1;

            nYCountPixel = nRight - (nRight - nLeft) / 10;
            while (nX2 < width - 1)
            {
                nX2 = nRight - (nRight - nLeft) / 10;
                // height - 1 matches the black-background bottom scan, which starts at the last
                // row.
                GetSkewAngleFromBottomMatrix(nBottomMatrix, ref nX1, ref nX2, ref dbAngle, ref nAngleTemp, height - 1, height / 2);
                nX1 = nX2 + 1;
                if (nCountAngle[3] < nAngleTemp)
                {
                    dbAngleMatrix[3] = dbAngle;
                    nCountAngle[3] = nAngleTemp;

                }
            }

            System.Diagnostics.Debug.WriteLine("");
            System.Diagnostics.Debug.WriteLine("Left     angle = " + dbAngleMatrix[0].ToString("#0.##") + ", " + nCountAngle[0]);
            System.Diagnostics.Debug.WriteLine("Right    angle = " + dbAngleMatrix[1].ToString("#0.##") + ", " + nCountAngle[1]);
            System.Diagnostics.Debug.WriteLine("Top      angle = " + dbAngleMatrix[2].ToString("#0.##") + ", " + nCountAngle[2]);
            System.Diagnostics.Debug.WriteLine("Bottom   angle = " + dbAngleMatrix[3].ToString("#0.##") + ", " + nCountAngle[3]);

            int nMaxCount = 0; int nMaxIndex = 0;
            for (int k = 0; k < 4; k++)
            {
                if (nCountAngle[k] > nMaxCount)
                {
                    nMaxIndex = k;
                    nMaxCount = nCountAngle[k];
                }
            }

            // Same tie rule as the white-background version, again comparing against the
            // nYCountPixel left by the bottom pass.
            if (nCountAngle[0] >= nYCountPixel && nCountAngle[1] >= nYCountPixel)
            {
                if (Math.Abs(dbAngleMatrix[0]) < Math.Abs(dbAngleMatrix[1]))
                    nMaxIndex = 1;
                else
                    nMaxIndex = 0;

            }
            m_dbDeskewAngle = 0 - dbAngleMatrix[nMaxIndex];

            if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15)
                m_dbDeskewAngle = 0;

            System.Diagnostics.Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        }



        /// <summary>
        /// Turns the edge arrays into crop limits. nLeft and nRight come from the outermost left
        /// and right entries, and nTop and nBottom from the highest top entry and the lowest bottom
        /// entry. The sign of m_dbDeskewAngle, set by a skew method beforehand, picks the scan
        /// direction and so decides which row or column is recorded on ties.
        /// </summary>
        public void GetCropCoordinateFromMatrix(System.Drawing.Bitmap bmpOriginal,
                                          int[] nLeftMatrix, int[] nRightMatrix,
                                          int[] nTopMatrix, int[] nBottomMatrix,
                                          ref int nTop, ref int nBottom, ref int nLeft, ref int nRight)
        {
            System.Diagnostics.Debug.WriteLine("> Enter GetCropCoordinateFromMatrix..");

            int width = bmpOriginal.Width;
            int height = bmpOriginal.Height;

            /// Get crop coordinate from Matrix

            int i; int value;

            // g_cLeft stays (0, 0) when no entry is below width / 2, for example when every row
            // kept the no-hit value.
            g_cLeft.nX = 0;
            g_cLeft.nY = 0;
            value = width / 2;
            // Strict < keeps the first minimum met: the topmost row with the smallest left value
            // for an angle >= 0, the bottommost for a negative angle. Example: entries of 40 at
            // rows 10 and 700 give row 10 at angle 1.0 and row 700 at angle -1.0.
            if (m_dbDeskewAngle >= 0)
            {
                for (i = 0; i < height; i++)
                {
                    if (nLeftMatrix[i] < value)
                    {
                        value = nLeftMatrix[i];
                        g_cLeft.nY = i;
                        g_cLeft.nX = value;
                        
                    }
                }

                     
            }
            else if (m_dbDeskewAngle < 0)
            {
                for (i = height - 1; i >= 0; i--)
                {
                    if (nLeftMatrix[i] < value)
                    {
                        value = nLeftMatrix[i];
                        g_cLeft.nY = i;
                        g_cLeft.nX = value;
                      
                    }
                }
            }

            g_cRight.nX = width - 1;
            g_cRight.nY = 0;
            value = width / 2;
            // For a negative angle the topmost row with the largest right value is kept; entries
            // equal to width / 2 never qualify.
            if (m_dbDeskewAngle < 0)
            {

                for (i = 0; i < height; i++)
                {
                    if (nRightMatrix[i] > value)
                    {
                        value = nRightMatrix[i];
                        g_cRight.nY = i;
                        g_cRight.nX = value;
                      
                    }
                }

            }
            else if (m_dbDeskewAngle >= 0)
            {
                // Scanning bottom-up with > value - 1 accepts equal values, so among equal maxima
                // the topmost row is recorded, and an entry equal to width / 2 also qualifies.
                for (i = height - 1; i >= 0; i--)
                {
                    if (nRightMatrix[i] > value -1)
                    {
                        value = nRightMatrix[i];
                        g_cRight.nY = i;
                        g_cRight.nX = value;

                    }
                }

            }


            // Top: smallest top entry below height / 2. An angle >= 0 scans right to left and
            // keeps the rightmost column among equal minima; a negative angle keeps the leftmost.
            g_cTop.nX = 0;
            g_cTop.nY = 0;
            value = height / 2;

            if (m_dbDeskewAngle >= 0)
            {
                for (i = width - 1; i >= 0; i--)
                {
                    if (nTopMatrix[i] < value)
                    {
                        value = nTopMatrix[i];
                        g_cTop.nX = i;
                        g_cTop.nY = value;

                    }
                }
            }
            else if (m_dbDeskewAngle < 0)
            {
                for (i = 0; i < width; i++)
                {
                    if (nTopMatrix[i] < value)
                    {
                        value = nTopMatrix[i];
                        g_cTop.nX = i;
                        g_cTop.nY = value;

                    }
                }

            }

            // Bottom: largest entry above height / 2. An angle >= 0 keeps the leftmost column
            // among equal maxima, and a negative angle the rightmost; (0, height - 1) stays when
            // nothing exceeds the middle.
            g_cBottom.nX = 0;
            g_cBottom.nY = height - 1;
            value = height / 2;
            if (m_dbDeskewAngle >= 0)
            {
                for (i = 0; i < width; i++)
                {
                    if (nBottomMatrix[i] > value)
                    {
                        value = nBottomMatrix[i];
                        g_cBottom.nX = i;
                        g_cBottom.nY = value;
                            
                     }
                }

            }
            else if (m_dbDeskewAngle < 0)
            {
                for (i = width - 1; i >= 0; i--)
                {
                    if (nBottomMatrix[i] > value)
                    {
                        value = nBottomMatrix[i];
                        g_cBottom.nX = i;
                        g_cBottom.nY = value;
                       
                    }
                }

            }

            // Only one coordinate of each corner is returned through the ref parameters; the other
            // stays in the g_cLeft, g_cRight, g_cTop and g_cBottom fields.
            nLeft = g_cLeft.nX;
            nRight = g_cRight.nX;
            
            nTop = g_cTop.nY;
            nBottom = g_cBottom.nY;
        }
    }
}
