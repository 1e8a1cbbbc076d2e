/*
 * Estimates how far a scanned page is tilted by tracing the dark margins on its left and right
 * sides, and rotates a bitmap by a given angle onto a larger black canvas. GetSkewAngle7 and
 * GetSkewAngle6 run the same steps with different constants. They lock the bitmap, record for each
 * row where the left and right dark borders end, fit straight runs to those border columns from
 * the top and from the bottom of each side, and keep the angle of the longest run. Both store the
 * bitmap in m_bmpResize, which the GetPixel-based helpers in the IsBlack region read, and write
 * their result to m_dbDeskewAngle instead of returning it. RotateImage touches no shared state and
 * takes ownership of the bitmap it is given.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Threading;
using System.Windows;
using System.Diagnostics;

namespace ScannerImage
{
    partial class ImageProcess
    {
        /// <summary>
        /// Measures skew in stages over one bitmap: find the border column of each row, fit
        /// straight runs to the left and right border columns, turn each run's slope into degrees,
        /// then pick one. LockBits hands the pixels over as 24bpp RGB whatever the stored format.
        /// The bitmap is unlocked before the angle arithmetic starts.
        /// </summary>
        public void GetSkewAngle7(Bitmap bmpOriginal)
        {
            // Stored so the GetPixel helpers read the same image; the scans below use the locked
            // pixel buffer instead.
            m_bmpResize = bmpOriginal;

            int i, j;
            int nW = m_bmpResize.Width;
            int nH = m_bmpResize.Height;


            int w = nW - 1;
            // Only the middle 80% of rows is examined, skipping the top and bottom tenth. E.g. nH
            // = 1000 gives rows 100..900, so arrCount = 801 and index k stands for row h1 + k.
            int h1 = nH / 10;
            int h2 = nH * 9 / 10;

            // Left scans stop before nMiddle and right scans stop above it, so the two sides never
            // search the same columns; a border that reaches the middle is capped there.
            int nMiddle = nW / 2;
            int arrCount = h2 - h1 + 1;
            // arrFirst[k] and arrLast[k] are the first and last content columns of row h1 + k.
            // Their defaults, 0 and nW - 1, mean no dark border was found on that side, and the
            // line fitting below treats them as gaps that end a run.
            int[] arrFirst = new int[arrCount];
            int[] arrLast = new int[arrCount];
            for (i = 0; i < arrCount; i++)
            {
                arrFirst[i] = 0;
                arrLast[i] = nW - 1;
            }

            int width = bmpOriginal.Width;
            int height = bmpOriginal.Height;

            // A pixel counts as dark only when all three channels are below this value.
            const int nThreshhold = 30;

            // Stride and PixelFormat
            // 24bit RGB bitmap: Stride = bmpData.Width * 3
            // Stride accommodates padding for 32bit alignment
            BitmapData bmpData = bmpOriginal.LockBits(
                new Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr ptr = bmpData.Scan0;
            // Reads raw bytes: pixel (x0, y0) starts at x0 * 3 + y0 * Stride, and Stride is used
            // instead of width * 3 because rows can carry padding. Memory order is blue, green,
            // red, but all three bytes are tested, so the order does not matter. The pointer is
            // valid only while the bits are locked, so every call must happen before UnlockBits.
            Func<int, int, bool> isBlack = (x0, y0) =>
            {
                unsafe
                {
                    byte* pData = (byte*)(void*)ptr;
                    // .. pixel processing ..
                    if (pData[x0 * 3 + y0 * bmpData.Stride] < nThreshhold
                        && pData[x0 * 3 + 1 + y0 * bmpData.Stride] < nThreshhold
                        && pData[x0 * 3 + 2 + y0 * bmpData.Stride] < nThreshhold
                        )
                        return true;
                    else
                        return false;
                }
            };
            // Each row walks right from column 0 and stops at the first dark pixel followed by two
            // non-dark ones, storing the column after it. Example: dark at 0..11 and light at 12
            // and 13 gives 12; a lone light speck at 12 with 13 dark is skipped. A light column 0
            // gives 0, dark up to nMiddle - 1 gives nMiddle, and any other row keeps 0.
            for (j = h1; j <= h2; j++)
            {
                for (i = 0; i < nMiddle; i++)
                {
                    if (isBlack(i, j))
                    {
                        if (!isBlack(i + 1, j) && !isBlack(i + 2, j))
                        {
                            arrFirst[j - h1] = i + 1;
                            break;
                        }
                        if (i == nMiddle - 1)
                            arrFirst[j - h1] = i + 1;
                    }
                    else if (i == 0)
                    {
                        arrFirst[j - h1] = 0;
                        break;
                    }
                }
            }
            // Mirror of the left scan, walking left from the last column down to nMiddle + 1.
            // Example with nW = 1000: dark at 990..999 and light at 989 and 988 gives arrLast =
            // 989. A light last column gives nW - 1, and dark all the way down to nMiddle + 1
            // gives nMiddle.
            for (j = h1; j <= h2; j++)
            {
                for (i = nW - 1; i > nMiddle; i--)
                {
                    if (isBlack(i, j))
                    {
                        if (!isBlack(i - 1, j) && !isBlack(i - 2, j))
                        {
                            arrLast[j - h1] = i - 1;
                            break;
                        }
                        if (i == nMiddle + 1)
                            arrLast[j - h1] = i - 1;
                    }
                    else if (i == nW - 1)
                    {
                        arrLast[j - h1] = nW - 1;
                        break;
                    }
                }
            }
            // Must follow both scans: after this the buffer behind isBlack's pointer is released,
            // and the remaining work uses only the two column arrays.
            bmpOriginal.UnlockBits(bmpData);

            //get line



            int nMin = 0;
            int nMax = arrCount - 1;
            // Largest change in border column between neighbouring rows that still counts as the
            // same straight edge; a bigger jump ends the run.
            int nRemoveCount = 2;   //Value to calibrate..
            // Indices 0 and 1 hold the left border measured from the top and from the bottom, and
            // 2 and 3 the right border likewise; arrCount1 holds how many rows each run covers.
            double[] arrAngle = new double[4];
            int[] arrCount1 = new int[4];
            bool bUp = false;
            bool bDown = false;
            //arrFirst - ↙   +  up
            nMin = 0;
            nMax = arrCount - 1;
            // nMin becomes the first row with a left border. If no row has one, the loop ends with
            // nMin = arrCount - 1, the run below cannot grow, and the result is angle 0 with a
            // count of 1.
            for (i = 0; i < arrCount; i++)
            {
                nMin = i;
                if (arrFirst[i] != 0) break;
            }
            for (i = nMin + 1; i < arrCount; i++)
            {
                // A run ends on a jump bigger than nRemoveCount, on a row with no border, or, once
                // a direction is fixed, on a step of exactly 2 against it. Example: 50, 50, 49,
                // 49, 48 all continue; a following 45, a jump of 3, stops the run with nMax at the
                // 48.
                if (arrFirst[i] - arrFirst[i - 1] > nRemoveCount ||
                    arrFirst[i - 1] - arrFirst[i] > nRemoveCount ||
                    arrFirst[i] > arrFirst[i - 1] + 1 && bDown != false ||
                    arrFirst[i] < arrFirst[i - 1] - 1 && bUp != false ||
                    arrFirst[i] == 0)
                {
                    nMax = i - 1;
                    break;
                }
                else
                {
                    nMax = i;
                }
                // Only after the run passes the middle row is its direction taken from its
                // endpoints: bDown when the column has fallen going down the page, bUp when it has
                // risen.
                if (nMax > arrCount / 2)
                {
                    if (arrFirst[nMin] > arrFirst[nMax])
                    {
                        bDown = true;
                    }
                    else if (arrFirst[nMin] < arrFirst[nMax])
                    {
                        bUp = true;
                    }
                }
            }
            if (nMin != nMax)
            {
                // Slope in columns per row, turned into degrees; the double casts keep the
                // division from truncating. Example: 50 at nMin = 0 and 40 at nMax = 573 give
                // atan(10 / 573), about +1.0 degree. A positive angle means the border moves left
                // going down the page.
                arrAngle[0] = Math.Atan((double)(arrFirst[nMin] - (double)arrFirst[nMax]) / (nMax - nMin)) * 180 / Math.PI;
            }
            else
            {
                arrAngle[0] = 0;
            }
            // Rows covered, counting both ends.
            arrCount1[0] = nMax - nMin + 1;
            Debug.WriteLine("dbAngleMatrix[0], Min = " + nMin + ", Max = " + nMax);

            //arrFirst - ↘   -  down
            bUp = false;
            bDown = false;
            // Same fit run upward from the last row that has a left border; if none has one, nMin
            // reaches 0, the loop below does not run and the angle is 0.
            nMin = arrCount - 1;
            nMax = 0;
            for (i = arrCount; i > 0; i--)
            {
                nMin = i - 1;
                if (arrFirst[i - 1] != 0) break;
            }
            for (i = nMin; i > 0; i--)
            {
                // The step is judged between row i - 1 and the row below it, and the run stops
                // with nMax = i when row i - 1 has no border. bUp and bDown still mean rising or
                // falling going down the page, so the endpoint test below is reversed.
                if (arrFirst[i - 1] - arrFirst[i] > nRemoveCount ||
                    arrFirst[i] - arrFirst[i - 1] > nRemoveCount ||
                    arrFirst[i] > arrFirst[i - 1] + 1 && bDown != false ||
                        arrFirst[i] < arrFirst[i - 1] - 1 && bUp != false ||
                        arrFirst[i - 1] == 0)
                {
                    nMax = i;
                    break;
                }
                else
                {
                    nMax = i - 1;
                }
                if (nMax < arrCount / 2)
                {
                    if (arrFirst[nMin] > arrFirst[nMax])
                    {
                        bUp = true;
                    }
                    else if (arrFirst[nMin] < arrFirst[nMax])
                    {
                        bDown = true;
                    }
                }
            }
            if (nMin != nMax)
            {
                // Upper row minus lower row over the rows between, the same sign as arrAngle[0].
                // E.g. 40 at nMax = 10 and 50 at nMin = 583 give atan(-10 / 573), about -1.0
                // degree.
                arrAngle[1] = Math.Atan((double)(arrFirst[nMax] - arrFirst[nMin]) / (nMin - nMax)) * 180 / Math.PI;
            }
            else
            {
                arrAngle[1] = 0;
            }
            arrCount1[1] = nMin - nMax + 1;
            Debug.WriteLine("dbAngleMatrix[1], Min = " + nMin + ", Max = " + nMax);


            //arrSecond - ↗   +  up
            bUp = false;
            bDown = false;
            nMin = 0;
            nMax = arrCount - 1;
            // Right-side runs treat w (nW - 1) as the no-border value, the way the left side
            // treats 0.
            for (i = 0; i < arrCount; i++)
            {
                nMin = i;
                if (arrLast[i] != w) break;
            }
            for (i = nMin + 1; i < arrCount; i++)
            {
                if (arrLast[i - 1] - arrLast[i] > nRemoveCount ||
                    arrLast[i] - arrLast[i - 1] > nRemoveCount ||
                    arrLast[i] > arrLast[i - 1] + 1 && bDown != false ||
                    arrLast[i] < arrLast[i - 1] - 1 && bUp != false ||
                    arrLast[i] == w)
                {
                    nMax = i - 1;
                    break;
                }
                else
                {
                    nMax = i;
                }
                if (nMax > arrCount / 2)
                {
                    if (arrLast[nMin] > arrLast[nMax])
                    {
                        bDown = true;
                    }
                    else if (arrLast[nMin] < arrLast[nMax])
                    {
                        bUp = true;
                    }
                }
            }
            if (nMin != nMax)
            {
                // Same convention as the left side: positive when the right border moves left
                // going down, e.g. 950 at the top and 940 573 rows lower give about +1.0 degree.
                arrAngle[2] = Math.Atan((double)(arrLast[nMin] - (double)arrLast[nMax]) / (nMax - nMin)) * 180 / Math.PI;
            }
            else
            {
                arrAngle[2] = 0;
            }
            arrCount1[2] = nMax - nMin + 1;
            Debug.WriteLine("dbAngleMatrix[2], Min = " + nMin + ", Max = " + nMax);

            //arrSecond - ↘   -  down
            bUp = false;
            bDown = false;
            // Bottom-up fit of the right border, mirroring the left-side bottom-up pass with w as
            // the gap value.
            nMin = arrCount - 1;
            nMax = 0;
            for (i = arrCount; i > 0; i--)
            {
                nMin = i - 1;
                if (arrLast[i - 1] != w) break;
            }
            for (i = nMin; i > 0; i--)
            {
                if (arrLast[i] - arrLast[i - 1] > nRemoveCount ||
                    arrLast[i - 1] - arrLast[i] > nRemoveCount ||
                    arrLast[i] > arrLast[i - 1] + 1 && bDown != false ||
                        arrLast[i] < arrLast[i - 1] - 1 && bUp != false ||
                        arrLast[i - 1] == w)
                {
                    nMax = i;
                    break;
                }
                else
                {
                    nMax = i - 1;
                }
                if (nMax < arrCount / 2)
                {
                    if (arrLast[nMin] > arrLast[nMax])
                    {
                        bUp = true;
                    }
                    else if (arrLast[nMin] < arrLast[nMax])
                    {
                        bDown = true;
                    }
                }
            }
            if (nMin != nMax)
            {
                // Upper minus lower over the rows between, so all four angles share one sign
                // convention.
                arrAngle[3] = Math.Atan((double)(arrLast[nMax] - arrLast[nMin]) / (nMin - nMax)) * 180 / Math.PI;
            }
            else
            {
                arrAngle[3] = 0;
            }
            arrCount1[3] = nMin - nMax + 1;
            Debug.WriteLine("dbAngleMatrix[3], Min = " + nMin + ", Max = " + nMax);

            // Debug.WriteLine output appears only in builds with DEBUG defined.
            Debug.WriteLine("");
            Debug.WriteLine("Left,  Up     angle = " + arrAngle[0].ToString("#0.##") + ", " + arrCount1[0]);
            Debug.WriteLine("Left,  Bottom angle = " + arrAngle[1].ToString("#0.##") + ", " + arrCount1[1]);
            Debug.WriteLine("Right, Up     angle = " + arrAngle[2].ToString("#0.##") + ", " + arrCount1[2]);
            Debug.WriteLine("Right, Bottom angle = " + arrAngle[3].ToString("#0.##") + ", " + arrCount1[3]);

            int n1 = 0;
            int n2 = 0;
            // Picks the run covering the most rows. Because the test is strict, a tie keeps the
            // lower index, so left beats right and top-down beats bottom-up.
            for (i = 0; i < 4; i++)
            {
                if (arrCount1[i] > n2)
                {
                    n1 = i;
                    n2 = arrCount1[i];
                }
            }

            // When all four runs span every row, length cannot decide. The top-down left and right
            // angles are compared instead and the one smaller in magnitude is used; on a tie the
            // left one wins.
            if (arrCount1[0] == arrCount && arrCount1[1] == arrCount && arrCount1[2] == arrCount && arrCount1[3] == arrCount)
            {
                if (Math.Abs(arrAngle[0]) > Math.Abs(arrAngle[2]))
                {
                    n1 = 2;
                }
                else
                {
                    n1 = 0;
                }
            }
            // Stored negated: a border measured at +1.0 degree yields -1.0.
            m_dbDeskewAngle = -arrAngle[n1];
            // Anything beyond 15 degrees either way is replaced by 0, so the page is reported as
            // not skewed.
            if (m_dbDeskewAngle > 15 || m_dbDeskewAngle < -15)
                m_dbDeskewAngle = 0;
            Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        }

        /// <summary>
        /// Same stages as GetSkewAngle7 with stricter settings: every channel must be below 20 to
        /// count as dark, neighbouring rows may differ by only 1 column, any step against an
        /// established direction ends a run, and results up to 30 degrees are kept.
        /// </summary>
        public void GetSkewAngle6(Bitmap bmpOriginal)
        {
            m_bmpResize = bmpOriginal;

            int i, j;
            int nW = m_bmpResize.Width;
            int nH = m_bmpResize.Height;


            int w = nW - 1;
            int h1 = nH / 10;
            int h2 = nH * 9 / 10;

            int nMiddle = nW / 2;
            int arrCount = h2 - h1 + 1;
            int[] arrFirst = new int[arrCount];
            int[] arrLast = new int[arrCount];
            for (i = 0; i < arrCount; i++)
            {
                arrFirst[i] = 0;
                arrLast[i] = nW - 1;
            }

            int width = bmpOriginal.Width;
            int height = bmpOriginal.Height;

            // Lower than GetSkewAngle7's 30, so dark-grey border pixels count as content and the
            // border column comes out smaller.
            const int nThreshhold = 20;

            // Stride and PixelFormat
            // 24bit RGB bitmap: Stride = bmpData.Width * 3
            // Stride accommodates padding for 32bit alignment
            BitmapData bmpData = bmpOriginal.LockBits(
                new Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            IntPtr ptr = bmpData.Scan0;
            Func<int, int, bool> isBlack = (x0, y0) =>
            {
                unsafe
                {
                    byte* pData = (byte*)(void*)ptr;
                    // .. pixel processing ..
                    if (pData[x0 * 3 + y0 * bmpData.Stride] < nThreshhold
                        && pData[x0 * 3 + 1 + y0 * bmpData.Stride] < nThreshhold
                        && pData[x0 * 3 + 2 + y0 * bmpData.Stride] < nThreshhold
                        )
                        return true;
                    else
                        return false;
                }
            };
            for (j = h1; j <= h2; j++)
            {
                for (i = 0; i < nMiddle; i++)
                {
                    if (isBlack(i, j))
                    {
                        if (!isBlack(i + 1, j) && !isBlack(i + 2, j))
                        {
                            arrFirst[j - h1] = i + 1;
                            break;
                        }
                        if (i == nMiddle - 1)
                            arrFirst[j - h1] = i + 1;
                    }
                    else if (i == 0)
                    {
                        arrFirst[j - h1] = 0;
                        break;
                    }
                }
            }
            for (j = h1; j <= h2; j++)
            {
                for (i = nW - 1; i > nMiddle; i--)
                {
                    if (isBlack(i, j))
                    {
                        if (!isBlack(i - 1, j) && !isBlack(i - 2, j))
                        {
                            arrLast[j - h1] = i - 1;
                            break;
                        }
                        if (i == nMiddle + 1)
                            arrLast[j - h1] = i - 1;
                    }
                    else if (i == nW - 1)
                    {
                        arrLast[j - h1] = nW - 1;
                        break;
                    }
                }
            }
            bmpOriginal.UnlockBits(bmpData);

            //get line



            int nMin = 0;
            int nMax = arrCount - 1;
            // With 1, a border may shift at most one column per row; e.g. 50, 49, 47 stops the run
            // at the 49.
            int nRemoveCount = 1;   //Value to calibrate..
            double[] arrAngle = new double[4];
            int[] arrCount1 = new int[4];
            bool bUp = false;
            bool bDown = false;
            //arrFirst - ↙   +  up
            nMin = 0;
            nMax = arrCount - 1;
            for (i = 0; i < arrCount; i++)
            {
                nMin = i;
                if (arrFirst[i] != 0) break;
            }
            for (i = nMin + 1; i < arrCount; i++)
            {
                // The direction tests have no + 1 slack here, so once bDown or bUp is set, a
                // single-column step the other way ends the run.
                if (arrFirst[i] - arrFirst[i - 1] > nRemoveCount ||
                    arrFirst[i - 1] - arrFirst[i] > nRemoveCount ||
                    arrFirst[i] > arrFirst[i - 1] && bDown != false ||
                    arrFirst[i] < arrFirst[i - 1] && bUp != false ||
                    arrFirst[i] == 0)
                {
                    nMax = i - 1;
                    break;
                }
                else
                {
                    nMax = i;
                }
                if (nMax > arrCount / 2)
                {
                    if (arrFirst[nMin] > arrFirst[nMax])
                    {
                        bDown = true;
                    }
                    else if (arrFirst[nMin] < arrFirst[nMax])
                    {
                        bUp = true;
                    }
                }
            }
            if (nMin != nMax)
            {
                arrAngle[0] = Math.Atan((double)(arrFirst[nMin] - (double)arrFirst[nMax]) / (nMax - nMin)) * 180 / Math.PI;
            }
            else
            {
                arrAngle[0] = 0;
            }
            arrCount1[0] = nMax - nMin + 1;
            Debug.WriteLine("dbAngleMatrix[0], Min = " + nMin + ", Max = " + nMax);

            //arrFirst - ↘   -  down
            bUp = false;
            bDown = false;
            nMin = arrCount - 1;
            nMax = 0;
            for (i = arrCount; i > 0; i--)
            {
                nMin = i - 1;
                if (arrFirst[i - 1] != 0) break;
            }
            for (i = nMin; i > 0; i--)
            {
                if (arrFirst[i - 1] - arrFirst[i] > nRemoveCount ||
                    arrFirst[i] - arrFirst[i - 1] > nRemoveCount ||
                    arrFirst[i] > arrFirst[i - 1] && bDown != false ||
                        arrFirst[i] < arrFirst[i - 1] && bUp != false ||
                        arrFirst[i - 1] == 0)
                {
                    nMax = i;
                    break;
                }
                else
                {
                    nMax = i - 1;
                }
                if (nMax < arrCount / 2)
                {
                    if (arrFirst[nMin] > arrFirst[nMax])
                    {
                        bUp = true;
                    }
                    else if (arrFirst[nMin] < arrFirst[nMax])
                    {
                        bDown = true;
                    }
                }
            }
            if (nMin != nMax)
            {
                arrAngle[1] = Math.Atan((double)(arrFirst[nMax] - arrFirst[nMin]) / (nMin - nMax)) * 180 / Math.PI;
            }
            else
            {
                arrAngle[1] = 0;
            }
            arrCount1[1] = nMin - nMax + 1;
            Debug.WriteLine("dbAngleMatrix[1], Min = " + nMin + ", Max = " + nMax);


            //arrSecond - ↗   +  up
            bUp = false;
            bDown = false;
            nMin = 0;
            nMax = arrCount - 1;
            for (i = 0; i < arrCount; i++)
            {
                nMin = i;
                if (arrLast[i] != w) break;
            }
            for (i = nMin + 1; i < arrCount; i++)
            {
                if (arrLast[i - 1] - arrLast[i] > nRemoveCount ||
                    arrLast[i] - arrLast[i - 1] > nRemoveCount ||
                    arrLast[i] > arrLast[i - 1] && bDown != false ||
                    arrLast[i] < arrLast[i - 1] && bUp != false ||
                    arrLast[i] == w)
                {
                    nMax = i - 1;
                    break;
                }
                else
                {
                    nMax = i;
                }
                if (nMax > arrCount / 2)
                {
                    if (arrLast[nMin] > arrLast[nMax])
                    {
                        bDown = true;
                    }
                    else if (arrLast[nMin] < arrLast[nMax])
                    {
                        bUp = true;
                    }
                }
            }
            if (nMin != nMax)
            {
                arrAngle[2] = Math.Atan((double)(arrLast[nMin] - (double)arrLast[nMax]) / (nMax - nMin)) * 180 / Math.PI;
            }
            else
            {
                arrAngle[2] = 0;
            }
            arrCount1[2] = nMax - nMin + 1;
            Debug.WriteLine("dbAngleMatrix[2], Min = " + nMin + ", Max = " + nMax);

            //arrSecond - ↘   -  down
            bUp = false;
            bDown = false;
            nMin = arrCount - 1;
            nMax = 0;
            for (i = arrCount; i > 0; i--)
            {
                nMin = i - 1;
                if (arrLast[i - 1] != w) break;
            }
            for (i = nMin; i > 0; i--)
            {
                if (arrLast[i] - arrLast[i - 1] > nRemoveCount ||
                    arrLast[i - 1] - arrLast[i] > nRemoveCount ||
                    arrLast[i] > arrLast[i - 1] && bDown != false ||
                        arrLast[i] < arrLast[i - 1] && bUp != false ||
                        arrLast[i - 1] == w)
                {
                    nMax = i;
                    break;
                }
                else
                {
                    nMax = i - 1;
                }
                if (nMax < arrCount / 2)
                {
                    if (arrLast[nMin] > arrLast[nMax])
                    {
                        bUp = true;
                    }
                    else if (arrLast[nMin] < arrLast[nMax])
                    {
                        bDown = true;
                    }
                }
            }
            if (nMin != nMax)
            {
                arrAngle[3] = Math.Atan((double)(arrLast[nMax] - arrLast[nMin]) / (nMin - nMax)) * 180 / Math.PI;
            }
            else
            {
                arrAngle[3] = 0;
            }
            arrCount1[3] = nMin - nMax + 1;
            Debug.WriteLine("dbAngleMatrix[3], Min = " + nMin + ", Max = " + nMax);

            Debug.WriteLine("");
            Debug.WriteLine("Left,  Up     angle = " + arrAngle[0].ToString("#0.##") + ", " + arrCount1[0]);
            Debug.WriteLine("Left,  Bottom angle = " + arrAngle[1].ToString("#0.##") + ", " + arrCount1[1]);
            Debug.WriteLine("Right, Up     angle = " + arrAngle[2].ToString("#0.##") + ", " + arrCount1[2]);
            Debug.WriteLine("Right, Bottom angle = " + arrAngle[3].ToString("#0.##") + ", " + arrCount1[3]);

            int n1 = 0;
            int n2 = 0;
            for (i = 0; i < 4; i++)
            {
                if (arrCount1[i] > n2)
                {
                    n1 = i;
                    n2 = arrCount1[i];
                }
            }

            if (arrCount1[0] == arrCount && arrCount1[1] == arrCount && arrCount1[2] == arrCount && arrCount1[3] == arrCount)
            {
                if (Math.Abs(arrAngle[0]) > Math.Abs(arrAngle[2]))
                {
                    n1 = 2;
                }
                else
                {
                    n1 = 0;
                }
            }
            m_dbDeskewAngle = -arrAngle[n1];
            // The accepted range is twice that of GetSkewAngle7.
            if (m_dbDeskewAngle > 30 || m_dbDeskewAngle < -30)
                m_dbDeskewAngle = 0;
            Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
        }

        #region IsBlack
        /// <summary>
        /// True when pixel (x, y) and its right neighbour differ by more than 10 in red, green and
        /// blue alike. Reads m_bmpResize through GetPixel, so x + 1 must lie inside the image, and
        /// GetPixel fails while that bitmap is locked by LockBits.
        /// </summary>
        private bool IsBlackLeftEdge(int x, int y)
        {
            int nThreshhold = 10;
            Color cr1 = m_bmpResize.GetPixel(x, y);
            Color cr2 = m_bmpResize.GetPixel(x + 1, y);
            if (cr1.R - cr2.R > nThreshhold || cr2.R - cr1.R > nThreshhold)
                if (cr1.G - cr2.G > nThreshhold || cr2.G - cr1.G > nThreshhold)
                    if (cr1.B - cr2.B > nThreshhold || cr2.B - cr1.B > nThreshhold)
                        return true;
            return false;
        }
        /// <summary>
        /// Same three-channel test against the left neighbour, so x must be at least 1.
        /// </summary>
        private bool IsBlackRightEdge(int x, int y)
        {
            int nThreshhold = 10;
            Color cr1 = m_bmpResize.GetPixel(x, y);
            Color cr2 = m_bmpResize.GetPixel(x - 1, y);
            if (cr1.R - cr2.R > nThreshhold || cr2.R - cr1.R > nThreshhold)
                if (cr1.G - cr2.G > nThreshhold || cr2.G - cr1.G > nThreshhold)
                    if (cr1.B - cr2.B > nThreshhold || cr2.B - cr1.B > nThreshhold)
                        return true;
            return false;
        }

        /// <summary>
        /// GetPixel counterpart of the darkness test in GetSkewAngle7's scan: dark only when every
        /// channel is below 30.
        /// </summary>
        private bool IsBlack3(int x, int y)
        {
            Color cr1 = m_bmpResize.GetPixel(x, y);
            int nThreshhold = 30;
            if (cr1.R < nThreshhold && cr1.G < nThreshhold && cr1.B < nThreshhold)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Looser darkness test: channel values up to 99 still count. Example: (90, 80, 95) is dark
        /// here but not for IsBlack3.
        /// </summary>
        private bool IsBlack(int x, int y)
        {
            Color cr1 = m_bmpResize.GetPixel(x, y);
            int nThreshhold = 100;
            if (cr1.R < nThreshhold && cr1.G < nThreshhold && cr1.B < nThreshhold)
                return true;
            else
                return false;
        }
        #endregion IsBlack
        /// <summary>
        /// Rotates sourceBmp by degrees onto a canvas 10% larger in each direction, filled with
        /// black. Example: 1000 x 800 becomes 1100 x 880. The source bitmap
        /// is disposed here, so callers must not use it afterwards.
        /// </summary>
        public Bitmap RotateImage(Bitmap sourceBmp, double degrees)
        {
            // Casting truncates: a 999-pixel side gives 1098.9, so 1098.
            int newWidth = (int)(sourceBmp.Width * 1.1);
            int newHeight = (int)(sourceBmp.Height * 1.1);

            // new Bitmap(int, int) creates a 32bpp ARGB image whatever the source's pixel format.
            Bitmap bmpRotateImg = new Bitmap(newWidth, newHeight);
            // Copying the source DPI keeps each pixel at the same physical size as in the source.
            bmpRotateImg.SetResolution(sourceBmp.HorizontalResolution, sourceBmp.VerticalResolution);

            // The try/finally releases the Graphics even if drawing throws.
            Graphics g = Graphics.FromImage(bmpRotateImg);
            try
            {
                // 黒で塗りつぶす
                g.FillRectangle(System.Drawing.Brushes.Black, 0, 0, newWidth, newHeight);
                // RotateTransform turns about the canvas origin at the top-left, not the centre.
                // The origin is first moved to the canvas centre and the image is drawn centred on
                // it, so the page turns about its middle. Areas the image does not cover stay black.
                g.TranslateTransform(newWidth / 2f, newHeight / 2f);
                // With the y axis pointing down, positive degrees turn the page clockwise on
                // screen.
                g.RotateTransform((float)degrees);
                // Offsetting by half the source size centres the page on the moved origin. For
                // 1000 x 800 at 5 degrees, the turned page spans about 1066 x 884 pixels, so its
                // top and bottom tips reach just past the 880-pixel canvas and are cut off.
                g.DrawImage(sourceBmp, -sourceBmp.Width / 2f, -sourceBmp.Height / 2f);
            }
            finally
            {
                g.Dispose();
            }
            // Reached only after drawing succeeds; if an exception escapes the try, the source is
            // not disposed and stays with the caller.
            sourceBmp.Dispose();
            return bmpRotateImg;
        }
    }

}
