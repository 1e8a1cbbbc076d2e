/*
 * Finds the blank border of a scanned page and crops it off, and adjusts the brightness, contrast
 * and gamma of bitmaps through lookup curves. Border detection samples 25 pixels along each
 * candidate row or column and counts a line as blank when the samples are near black or near
 * white. CaculateAndCropImageDirectory crops at once, while CaculateCropPosBW only reports top,
 * bottom, left and right through ref parameters, in the order the CropWhiteSpace variants take
 * them. Those variants map positions onto a larger source bitmap, either by the size ratio of the
 * two bitmaps or by the g_dbScaleRatio field, and several also narrow the vertical range by the
 * tilt in m_dbDeskewAngle. Many methods dispose the bitmap they were given when they succeed, so
 * callers must use only the returned bitmap afterwards.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using System.Diagnostics;

namespace ScannerImage
{
    partial class ImageProcess
    {
         /// <summary>
         /// nthreshold = 50
         /// </summary>
         public unsafe Bitmap CaculateAndCropImageDirectory(Bitmap bmp, int nthreshold)
         {  //double nthreshold* 10,caculate
             //GammarTable need to use, nthreshold need to * 2.5 * 10
             //C++ cut blank line is nthreshold * 40(eg.210). C# value is 50.

            int w;
            int h;

            int inx;

            int inbottom, inright;
            int outtop, outleft;

            BitmapData inputData;
            IntPtr inputScan0;
            byte* pdata; //saves the pointer to the image data in memory, pdata need use unsafe code

            outtop = 0;
            inbottom = 0;
            outleft = 0;
            inright = 0;

            w = bmp.Width;
            h = bmp.Height;

            // Trims a blank border straight from bmp. LockBits asks for Format24bppRgb, so the
            // pointer arithmetic below can assume three bytes per pixel and rows Stride bytes
            // apart, whatever the bitmap's own format. The lock is held while the edges are
            // scanned and is released before Clone reads the bitmap.
            inputData = bmp.LockBits(new System.Drawing.Rectangle(0, 0,
            bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            inputScan0 = inputData.Scan0;

            pdata = (byte*)(void*)inputScan0; //pdata read image value
         
             // Defaults keep the whole image: if the first scanned line is not blank, the edge
             // stays at 0 or at the last row or column before the 3-pixel margin is applied.
             outtop = 0; inbottom = bmp.Height-1;

             outleft = 0; inright = bmp.Width-1;

             // Tests row xPixelNo. It samples columns 6, 8, ..., 54, which is 25 pixels, and sums
             // each pixel's three bytes to a value in 0..765. A sample passes when the sum is
             // below nthreshold * 30 or within nthreshold * 30 of 765, so near black counts as
             // blank as well as near white. For nthreshold 5 the limit is 150: a sum of 100 or 700
             // passes, while 400 fails and ends the test. The image must be at least 55 pixels
             // wide for these column offsets.
             Func<int, bool> ComparePixelValueXWith255All = (int xPixelNo) =>
             {
                 int xPixel;
                 byte pixelValueR;
                 byte pixelValueG;
                 byte pixelValueB;

                 for (int j = 6; j < 56; j = j + 2)
                 {
                     xPixel = pdata[j * 3 + inputData.Stride * xPixelNo] + pdata[j * 3 + inputData.Stride * xPixelNo + 1] + pdata[j * 3 + inputData.Stride * xPixelNo + 2];

                     if (xPixel < nthreshold * 3 * 10 || 765 - xPixel < nthreshold * 3 * 10)
                     {
                         //do nothing
                     }
                     else
                     {
                         //break out,return false
                         Debug.WriteLine(" > xPixel : " + xPixel + " / Line " + xPixelNo);

                         return false;
                     }
                 }

                 return true;
             };


             // Walks down from row 1 while rows stay blank; outtop ends on the last blank row, and
             // row 0 is never tested.
             inx = 1;
             for (; inx < h - 1; inx++)//inx is vertical
             {
                 if (!ComparePixelValueXWith255All(inx)) break;
                 outtop = inx;
             }

            // Adds a 3-row margin past the last blank line. Example: rows 1 to 40 blank and row 41
            // not gives outtop 40, then 43.
            outtop = outtop + 3;


            //bottom
             inx = h-1;
             // Walks up from the last row, and inbottom keeps the highest blank row reached before
             // content.
             for (; inx >= 1; inx--)//inx is vertical
            {
                if (!ComparePixelValueXWith255All(inx)) break;
                 inbottom = inx;
            }

            // Moves 3 rows up from that row; if the last row already has content, inbottom stays h
            // - 1 and becomes h - 4.
            inbottom = inbottom - 3; 


            // Tests column xPixelNo the same way, but on rows near the bottom of the image, so the
            // image must be at least 55 rows tall.
            Func<int, bool> ComparePixelValuePLeftOrRight = (int xPixelNo) =>
            {   //xPixelNo : The Column Number
                //left and right
                byte pixelValueR;
                byte pixelValueG;
                byte pixelValueB;

                for (int j = 6; j < 56; j = j + 2)//Caculate Pixel 6 - 55
                {
                    // Column samples are taken 6 to 54 rows up from the bottom edge (Height - j),
                    // with rows one stride apart.
                    pixelValueR = pdata[xPixelNo * 3 + (bmp.Height - j) * inputData.Stride];
                    pixelValueG = pdata[xPixelNo * 3 + 1 + (bmp.Height - j) * inputData.Stride];
                    pixelValueB = pdata[xPixelNo * 3 + 2 + (bmp.Height - j) * inputData.Stride];

                    if ((pixelValueR + pixelValueG + pixelValueB) < nthreshold*3*10 || 765 - (pixelValueR + pixelValueG + pixelValueB) < nthreshold*3*10)
                    {
                        //do nothing
                    }
                    else
                    {
                        //break out,return false
                        Debug.WriteLine(" > xPixel : " + (pixelValueR + pixelValueG + pixelValueB) + " / Line " + xPixelNo);

                        return false;
                    }
                }


                return true;
            };

             inx = 1;
             // Left and right edges follow the same pattern as top and bottom, each ending with a
             // 3-column margin inward.
             for (; inx < w - 1; inx++)//left
             {
                if (!ComparePixelValuePLeftOrRight(inx)) break;
                outleft = inx;
             }

            outleft = outleft + 3;

             inx = w - 1;
             for (; inx >= 1; inx--)//right
             {
                if (!ComparePixelValuePLeftOrRight(inx)) break;
                inright = inx;
             }

            inright = inright - 3; 



             // When an edge has crossed the middle and less than 8 columns remain between the
             // edges, that edge is reset to the image border. Example: w 100, outleft 60, inright
             // 55: outleft becomes 0, and inright 55 is kept because it is not below 50.
             if (outleft > w / 2 && inright - outleft < 8) outleft = 0; //if outleft is right area, but left right width too small,make outleft = 0 
             if (inright < w / 2 && inright - outleft < 8) inright = w; //if outleft is left area, but left right width too small,make inright = bmp.width()

            bmp.UnlockBits(inputData);

            int wRevise;
            int hRevise;

             // Width and height are end minus start, with no + 1.
             wRevise = inright - outleft;
             hRevise = inbottom - outtop;
            try
            {
                // The clone keeps bmp's own format. On success bmp is disposed and the caller
                // holds only the crop; on any failure, such as a rectangle outside the image, the
                // untouched bmp is returned instead.
                Bitmap outputBmp = bmp.Clone(new Rectangle(outleft, outtop, wRevise, hRevise), bmp.PixelFormat);
                bmp.Dispose();

                return outputBmp;
             }
            catch (Exception e)
             {
                return bmp;
             }            
         }


        /// <summary>
        /// Finds blank margins with GetPixel, one call per channel per sample, and reports them
        /// through the ref parameters. The bitmap itself is returned unchanged and is not disposed.
        /// Each scan starts 10 pixels in from its edge.
        /// </summary>
        public Bitmap CaculateCropPosBW(Bitmap bmp, int nthreshold, 
            ref Int32 topmost, ref Int32 bottommost, ref Int32 leftmost, ref Int32 rightmost)
        {   //double nthreshold* 10,caculate
            //GammarTable need to use, nthreshold need to * 2.5 * 10

            int w;
            int h;

            int inx;

            // Shared by both lambdas and reset at the start of each test.
            UInt32 avgR = 0, avgG = 0, avgB = 0;

            // Averages 25 samples from columns 6..54 of row yPixelNo, per channel. An average
            // below nthreshold is mirrored to 255 minus it, so a near-black line passes like a
            // near-white one. Example with nthreshold 50: an average of 20 becomes 235, which is
            // above 205, so it passes; an average of 128 fails.
            Func<int, bool> PixelIsWhiteYLine = (int yPixelNo) =>
            {
                avgR = 0; avgG = 0; avgB = 0;
                for (int indexPixelNoToCheck = 6; indexPixelNoToCheck < 56; indexPixelNoToCheck = indexPixelNoToCheck + 2)
                {
                    avgR = avgR + bmp.GetPixel(indexPixelNoToCheck, yPixelNo).R;
                    avgG = avgG + bmp.GetPixel(indexPixelNoToCheck, yPixelNo).G;
                    avgB = avgB + bmp.GetPixel(indexPixelNoToCheck, yPixelNo).B;
                }

                avgR = avgR / 25;//25 Times...
                avgG = avgG / 25;//25 Times...
                avgB = avgB / 25;//25 Times...

                if (avgR < nthreshold) avgR = 255 - avgR;
                if (avgG < nthreshold) avgG = 255 - avgG;
                if (avgB < nthreshold) avgB = 255 - avgB;

                if (avgR > 255 - nthreshold && avgG > 255 - nthreshold && avgB > 255 - nthreshold)
                    return true;
                else
                    return false;
            };

	
            // Same test on column xPixelNo, using rows 6..54.
            Func<int, bool> PixelIsWhiteXLine = (int xPixelNo) =>
            {
                avgR = 0; avgG = 0; avgB = 0;
                for (int indexPixelNoToCheck = 6; indexPixelNoToCheck < 56; indexPixelNoToCheck = indexPixelNoToCheck + 2)
                {

                    avgR = avgR + bmp.GetPixel(xPixelNo, indexPixelNoToCheck).R;
                    avgG = avgG + bmp.GetPixel(xPixelNo, indexPixelNoToCheck).G;
                    avgB = avgB + bmp.GetPixel(xPixelNo, indexPixelNoToCheck).B;
                }

                avgR = avgR / 25;//25 Times...
                avgG = avgG / 25;//25 Times...
                avgB = avgB / 25;//25 Times...

                if (avgR < nthreshold) avgR = 255 - avgR;
                if (avgG < nthreshold) avgG = 255 - avgG;
                if (avgB < nthreshold) avgB = 255 - avgB;

                if (avgR > 255 - nthreshold && avgG > 255 - nthreshold && avgB > 255 - nthreshold)
                    return true;
                else
                    return false;
            };

         

            w = bmp.Width;
            h = bmp.Height;

            avgR = 0;
            avgG = 0;
            avgB = 0;

            // Defaults mean no crop: top 0, bottom Height, left 0, right Width. Each edge keeps
            // the last blank line before the first non-blank one; if the first line scanned
            // already has content, the default stays.
            topmost = 0;
            bottommost = bmp.Height;

            for (inx = 10; inx < h - 11; inx++)
            {
                if (!PixelIsWhiteYLine(inx)) break;
                topmost = inx;
            }

            // Starts at h - 11, which is 10 rows from the last row, matching the 10-row start of
            // the top scan.
            for (inx = h - 11; inx >= 10; inx--)
            {
                if (!PixelIsWhiteYLine(inx)) break;
                bottommost = inx;
            }

            leftmost = 0;
            rightmost = bmp.Width;

            for (inx = 10; inx < w - 11; inx++)
            {
                if (!PixelIsWhiteXLine(inx)) break;
                leftmost = inx;
            }

            for (inx = w - 11; inx >= 10; inx--)
            {
                if (!PixelIsWhiteXLine(inx)) break;
                rightmost = inx;
            }




            return bmp;

      
    }

        /// <summary>
        /// Maps border positions found on bmp onto the larger srcBmp and crops srcBmp there. Left
        /// and right are first moved 3 pixels inward. Each coordinate is then multiplied by the
        /// source size less 4 (width) or 8 (height) and divided by bmp's size. Example: bmp 500
        /// wide, srcBmp 2004 wide and leftmost 20 give 23 * 2000 / 500 = 92, then 96 after the
        /// added 4.
        /// </summary>
        public System.Drawing.Bitmap CropWhiteSpace(Bitmap bmp, Bitmap srcBmp, 
            int topmost, int bottommost, int leftmost, int rightmost)
        {   //=> LINE_TOP; //=> LINE_BOTTOM
    
            leftmost = (leftmost + 3) * (srcBmp.Width - 4) / bmp.Width;
		    rightmost = (rightmost - 3) * (srcBmp.Width - 4) / bmp.Width;
		    topmost = topmost * (srcBmp.Height - 8) / bmp.Height;//use the position of white space to make a border,then delete it

            // A bottom on bmp's last row means no bottom margin, so the full source height is used
            // instead of a scaled value.
            if (bottommost == bmp.Height - 1) bottommost = srcBmp.Height;
            else bottommost = bottommost * (srcBmp.Height - 8) / bmp.Height;

            leftmost = leftmost + 4;//use the position of white space to make a border,then delete it


            int tmpWidth = rightmost - leftmost;
            double curAngle = 0.0; // LeftSide < 0 , RightSide > 0
            int tmpShift = 0;


            // Only the size of the deskew angle matters here; it is converted to radians.
            if (m_dbDeskewAngle > 0) curAngle = m_dbDeskewAngle * Math.PI / 180.0; // LeftSide < 0 , RightSide > 0
            else curAngle = (0 - m_dbDeskewAngle) * Math.PI / 180.0;

            // Vertical drift across the width is rightmost times the tangent of the angle.
            // Example: rightmost 2000 at 1 degree gives 2000 * 0.017455, truncated to 34 rows.
            tmpShift = (int)(rightmost * (Math.Tan(curAngle)));

            // Top is pushed down to at least the drift, and bottom is kept at least drift + 8 rows
            // above the source's lower edge, so the crop leaves out a band as tall as the drift at
            // both ends.
            if (tmpShift > topmost)
            {
                topmost = tmpShift;
            }
            if (tmpShift > srcBmp.Height - 8 - bottommost)
            {
                bottommost = srcBmp.Height - 8 - tmpShift;
            }



            // Height is taken after the deskew limits; width was taken before them, since the
            // deskew step only moves top and bottom.
            int tmpHeight = bottommost - topmost;

            // For 1-bit images the width is rounded up to a multiple of 8, so that rows cover
            // whole bytes. Because + binds tighter than <<, a width of 1001 becomes ((1000 >> 3) +
            // 1) << 3 = 1008, and 1000 stays 1000. If the rounded width overruns the source, 8 is
            // taken back.
            if (srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)//Quality_import use black and white format
            {
                //for black and white
                tmpWidth = ((tmpWidth - 1) >> 3) + 1 << 3;  //offset "-3", donn't take the border  
                if (leftmost + tmpWidth > srcBmp.Width) tmpWidth -= 8;
            }

            // A width or height of 7 or less, including negative values from crossed edges, falls
            // back to the full source size. An extent that overruns is kept, and its start is
            // moved back instead.
            if (tmpWidth <= 7)
            {
                leftmost = 0;
                tmpWidth = srcBmp.Width;
            }
            else if (leftmost + tmpWidth > srcBmp.Width)
            {
                leftmost = srcBmp.Width - tmpWidth;
            }

            if (tmpHeight <= 7)
            {
                topmost = 0;
                tmpHeight = srcBmp.Height;
            }
            else if (topmost + tmpHeight > srcBmp.Height)
            {
                topmost = srcBmp.Height - tmpHeight;
            }

            try
            {
                Debug.WriteLine("LeftSide = " + leftmost + ", SourceBMP width = " + srcBmp.Width + ", Taraget BMP width = " + tmpWidth);
                // On success both input bitmaps are disposed. On OutOfMemoryException only bmp is
                // disposed and srcBmp is returned uncropped. Any other failure is shown in a
                // message box first and then ends the same way.
                System.Drawing.Bitmap outputBmp = srcBmp.Clone(new Rectangle(leftmost, topmost, tmpWidth, tmpHeight), srcBmp.PixelFormat);
                
                bmp.Dispose();
                srcBmp.Dispose();

                return outputBmp;
            }
            catch (OutOfMemoryException e)
            {
                Debug.WriteLine(e.ToString());                
                bmp.Dispose();
                return srcBmp;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());                
                bmp.Dispose();
                return srcBmp;
            }
    }

        /// <summary>
        /// Works like the public CropWhiteSpace, but crops the m_srcBmp field and skips the 3-pixel
        /// insets and the deskew step. A bottom on bmp's last row or at bmp.Height counts as full
        /// height. Only bmp is disposed and m_srcBmp is left alive. Failures are logged or shown in
        /// a message box and then rethrown.
        /// </summary>
        private System.Drawing.Bitmap CropWhiteSpace(Bitmap bmp,
            int topmost, int bottommost, int leftmost, int rightmost)
        {   //=> LINE_TOP; //=> LINE_BOTTOM

            leftmost = leftmost * (m_srcBmp.Width - 4) / bmp.Width;
            rightmost = rightmost * (m_srcBmp.Width - 4) / bmp.Width;
            topmost = topmost * (m_srcBmp.Height - 8) / bmp.Height;//use the position of white space to make a border,then delete it

            // bottommost takes the full source height when it is at or next to the last line.
            // Otherwise it is scaled.
            if (bottommost == bmp.Height - 1 || bottommost == bmp.Height) bottommost = m_srcBmp.Height;
                    else bottommost = bottommost * (m_srcBmp.Height - 8) / bmp.Height;



            // Left gets 4 added after scaling, the same offset the public overload uses.
            leftmost = leftmost + 4;//use the position of white space to make a border,then delete it


            int tmpWidth = rightmost - leftmost;
            int tmpHeight = bottommost - topmost;

            if (m_srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)//Quality_import use black and white format
            {
                //for black and white
                tmpWidth = ((tmpWidth - 1) >> 3) + 1 << 3;  //offset "-3", donn't take the border  
                if (leftmost + tmpWidth > m_srcBmp.Width) tmpWidth -= 8;
            }

            if (tmpWidth <= 7)
            {
                leftmost = 0;
                tmpWidth = m_srcBmp.Width;
            }
            else if (leftmost + tmpWidth > m_srcBmp.Width)
            {
                leftmost = m_srcBmp.Width - tmpWidth;
            }

            if (tmpHeight <= 7)
            {
                topmost = 0;
                tmpHeight = m_srcBmp.Height;
            }
            else if (topmost + tmpHeight > m_srcBmp.Height)
            {
                topmost = m_srcBmp.Height - tmpHeight;
            }

            try
            {
                System.Drawing.Bitmap outputBmp = m_srcBmp.Clone(new Rectangle(leftmost, topmost, tmpWidth, tmpHeight), m_srcBmp.PixelFormat);

                bmp.Dispose();
                return outputBmp;
            }
            catch (OutOfMemoryException e)
            {
                Debug.WriteLine(e.ToString());
                throw e;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());                
                throw e;
            }
         }

        /// <summary>
        /// Scales positions by g_dbScaleRatio instead of by the ratio of bitmap sizes. Every edge
        /// is moved 3 pixels inward before scaling, and the product is truncated. Example: ratio 4
        /// with leftmost 10 and rightmost 500 gives 52 and 1988. It then applies the deskew limits,
        /// 1-bit width rounding and fallbacks of the public CropWhiteSpace.
        /// </summary>
        public System.Drawing.Bitmap CropWhiteSpaceWithRatioAndSkewAngle(Bitmap srcBmp,
                    int topmost, int bottommost, int leftmost, int rightmost)
        {   //=> LINE_TOP; //=> LINE_BOTTOM

            //For Merge multi-images from black and white
            leftmost = (int)((leftmost + 3) * g_dbScaleRatio);
            rightmost = (int)((rightmost - 3) * g_dbScaleRatio);
            topmost = (int)((topmost + 3) * g_dbScaleRatio);
            bottommost = (int)((bottommost - 3) * g_dbScaleRatio);


            System.Diagnostics.Debug.WriteLine(" > Enter CropWhiteSpaceWithRatio...");

            System.Diagnostics.Debug.WriteLine("g_dbScaleRatio = {0}", this.g_dbScaleRatio);

            System.Diagnostics.Debug.WriteLine("topmost ={0}, bottommost = {1}, leftmost = {2}, rightmost = {3}",
                topmost, bottommost, leftmost, rightmost);

            int tmpWidth = rightmost - leftmost;
            double curAngle = 0.0; // LeftSide < 0 , RightSide > 0
            int tmpShift = 0;


            if (m_dbDeskewAngle > 0) curAngle = m_dbDeskewAngle * Math.PI / 180.0; // LeftSide < 0 , RightSide > 0
            else curAngle = (0-m_dbDeskewAngle) * Math.PI / 180.0;

            tmpShift = (int)(rightmost * (Math.Tan(curAngle)));

            if (tmpShift > topmost)
            {
                topmost = tmpShift;
            }
            if (tmpShift > srcBmp.Height - 8 - bottommost )
            {
                bottommost = srcBmp.Height - 8 - tmpShift;
            }


            int tmpHeight = bottommost - topmost;

            if (srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)//Quality_import use black and white format
            {
                //for black and white
                tmpWidth = ((tmpWidth - 1) >> 3) + 1 << 3;  //offset "-3", donn't take the border  
                if (leftmost + tmpWidth > srcBmp.Width) tmpWidth -= 8;
            }

            if (tmpWidth <= 7)
            {
                leftmost = 0;
                tmpWidth = srcBmp.Width;
            }
            else if (leftmost + tmpWidth > srcBmp.Width)
            {
                leftmost = srcBmp.Width - tmpWidth;
            }

            if (tmpHeight <= 7)
            {
                topmost = 0;
                tmpHeight = srcBmp.Height;
            }
            else if (topmost + tmpHeight > srcBmp.Height)
            {
                topmost = srcBmp.Height - tmpHeight;
            }

            try
            {
                Debug.WriteLine("LeftSide = " + leftmost + ", SourceBMP width = " + srcBmp.Width + ", Taraget BMP width = " + tmpWidth);
                // srcBmp is disposed only on success; on any failure it is returned uncropped and
                // not disposed.
                System.Drawing.Bitmap outputBmp = srcBmp.Clone(new Rectangle(leftmost, topmost, tmpWidth, tmpHeight), srcBmp.PixelFormat);

                srcBmp.Dispose();
                return outputBmp;
            }
            catch (OutOfMemoryException e)
            {
                Debug.WriteLine(e.ToString());                
                return srcBmp;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());                
                return srcBmp;
            }
         }

        /// <summary>
        /// Follows the same steps as CropWhiteSpaceWithRatioAndSkewAngle, with the same disposal
        /// and the same fallback on failure.
        /// </summary>
        public System.Drawing.Bitmap CropWhiteSpaceWithRatioAndSkewAngle2(Bitmap srcBmp,
            int topmost, int bottommost, int leftmost, int rightmost)
        {   //=> LINE_TOP; //=> LINE_BOTTOM

            //For Merge multi-images from black and white
            leftmost = (int)((leftmost + 3) * g_dbScaleRatio);
            rightmost = (int)((rightmost - 3) * g_dbScaleRatio);
            topmost = (int)((topmost + 3) * g_dbScaleRatio);
            bottommost = (int)((bottommost - 3) * g_dbScaleRatio);

            System.Diagnostics.Debug.WriteLine(" > Enter CropWhiteSpaceWithRatio...");

            System.Diagnostics.Debug.WriteLine("g_dbScaleRatio = {0}", this.g_dbScaleRatio);

            System.Diagnostics.Debug.WriteLine("topmost ={0}, bottommost = {1}, leftmost = {2}, rightmost = {3}",
                topmost, bottommost, leftmost, rightmost);

            int tmpWidth = rightmost - leftmost;
            double curAngle = 0.0; // LeftSide < 0 , RightSide > 0
            int tmpShift = 0;


            if (m_dbDeskewAngle > 0) curAngle = m_dbDeskewAngle * Math.PI / 180.0; // LeftSide < 0 , RightSide > 0
            else curAngle = (0-m_dbDeskewAngle) * Math.PI / 180.0;

            tmpShift = (int)(rightmost * (Math.Tan(curAngle)));

            if (tmpShift > topmost)
            {
                topmost = tmpShift;
            }
            if (tmpShift > srcBmp.Height - 8 - bottommost )
            {
                bottommost = srcBmp.Height - 8 - tmpShift;
            }


            int tmpHeight = bottommost - topmost;

            if (srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)//Quality_import use black and white format
            {
                //for black and white
                tmpWidth = ((tmpWidth - 1) >> 3) + 1 << 3;  //offset "-3", donn't take the border  
                if (leftmost + tmpWidth > srcBmp.Width) tmpWidth -= 8;
            }

            if (tmpWidth <= 7)
            {
                leftmost = 0;
                tmpWidth = srcBmp.Width;
            }
            else if (leftmost + tmpWidth > srcBmp.Width)
            {
                leftmost = srcBmp.Width - tmpWidth;
            }

            if (tmpHeight <= 7)
            {
                topmost = 0;
                tmpHeight = srcBmp.Height;
            }
            else if (topmost + tmpHeight > srcBmp.Height)
            {
                topmost = srcBmp.Height - tmpHeight;
            }
          

            try
            {
                Debug.WriteLine("LeftSide = " + leftmost + ", SourceBMP width = " + srcBmp.Width + ", Taraget BMP width = " + tmpWidth);
                System.Drawing.Bitmap outputBmp = srcBmp.Clone(new Rectangle(leftmost, topmost, tmpWidth, tmpHeight), srcBmp.PixelFormat);

                srcBmp.Dispose();
                return outputBmp;
            }
            catch (OutOfMemoryException e)
            {
                Debug.WriteLine(e.ToString());                
                return srcBmp;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());                
                return srcBmp;
            }
    }

        /// <summary>
        /// Uses the same ratio scaling and 3-pixel insets as the skew-angle variants but has no
        /// deskew limits. Unlike them it rethrows any failure after logging, and srcBmp is then
        /// left undisposed for the caller.
        /// </summary>
        public System.Drawing.Bitmap CropWhiteSpaceWithRatio(Bitmap srcBmp,
             int topmost, int bottommost, int leftmost, int rightmost)
        {   //=> LINE_TOP; //=> LINE_BOTTOM

            //For Merge multi-images from black and white
            leftmost = (int)((leftmost + 3) * g_dbScaleRatio);
            rightmost = (int)((rightmost - 3) * g_dbScaleRatio);
            topmost = (int)((topmost + 3) * g_dbScaleRatio);
            bottommost = (int)((bottommost - 3) * g_dbScaleRatio);


            System.Diagnostics.Debug.WriteLine(" > Enter CropWhiteSpaceWithRatio...");

            System.Diagnostics.Debug.WriteLine("g_dbScaleRatio = {0}", this.g_dbScaleRatio);

            System.Diagnostics.Debug.WriteLine("topmost ={0}, bottommost = {1}, leftmost = {2}, rightmost = {3}",
                topmost, bottommost, leftmost, rightmost);

            int tmpWidth = rightmost - leftmost;

            int tmpHeight = bottommost - topmost;

            if (srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)//Quality_import use black and white format
            {
                //for black and white
                tmpWidth = ((tmpWidth - 1) >> 3) + 1 << 3;  //offset "-3", donn't take the border  
                if (leftmost + tmpWidth > srcBmp.Width) tmpWidth -= 8;
            }

            if (tmpWidth <= 7)
            {
                leftmost = 0;
                tmpWidth = srcBmp.Width;
            }
            else if (leftmost + tmpWidth > srcBmp.Width)
            {
                leftmost = srcBmp.Width - tmpWidth;
            }

            if (tmpHeight <= 7)
            {
                topmost = 0;
                tmpHeight = srcBmp.Height;
            }
            else if (topmost + tmpHeight > srcBmp.Height)
            {
                topmost = srcBmp.Height - tmpHeight;
            }

            try
            {
                Debug.WriteLine("LeftSide = " + leftmost + ", SourceBMP width = " + srcBmp.Width + ", Taraget BMP width = " + tmpWidth);
                System.Drawing.Bitmap outputBmp = srcBmp.Clone(new Rectangle(leftmost, topmost, tmpWidth, tmpHeight), srcBmp.PixelFormat);

                srcBmp.Dispose();
                return outputBmp;
            }
            catch (OutOfMemoryException e)
            {
                Debug.WriteLine("CropWhiteSpaceWithRatio : " + e.ToString());
                throw e;
            }
            catch (Exception e)
            {
                Debug.WriteLine("CropWhiteSpaceWithRatio : " + e.ToString());
                throw e;
            }
          }





        /// <summary>
        /// Crops bmp at the given positions as they are, with no scaling or margins. Only a
        /// negative width or height falls back to the full extent; any other rectangle goes
        /// straight to Clone, and any exception Clone throws is logged and rethrown. bmp is never
        /// disposed here.
        /// </summary>
        public System.Drawing.Bitmap CropWhiteSpaceDirectory(Bitmap bmp,
           int topmost, int bottommost, int leftmost, int rightmost)
        {   //=> LINE_TOP; //=> LINE_BOTTOM

            int tmpWidth = rightmost - leftmost;
            int tmpHeight = bottommost - topmost;
         

            if (tmpWidth < 0)
            {
                leftmost = 0;
                tmpWidth = bmp.Width;
            }

            if (tmpHeight < 0)
            {
                topmost = 0;
                tmpHeight = bmp.Height;
            }

            try
            {
                System.Drawing.Bitmap outputBmp = bmp.Clone(new Rectangle(leftmost, topmost, tmpWidth, tmpHeight), bmp.PixelFormat);

                return outputBmp;
            }
            catch (OutOfMemoryException e)
            {
                Debug.WriteLine("CropWhiteSpaceDirectory : " + e.ToString());
                throw e;
            }
            catch (Exception e)
            {
                Debug.WriteLine("CropWhiteSpaceDirectory : " + e.ToString());
                throw e;
            }

         }


        /// <summary>
        /// Runs every .jpg and .bmp file in the strSrcFilePath directory through
        /// ContrastAndBrightnessAndGamma and saves each result as JPEG under strDesFilePath plus
        /// the file name, keeping the original extension. With contrast 0, brightness 0 and gamma 1
        /// the curve is close to identity, so the pass mostly re-encodes the images as 24-bit JPEG.
        /// </summary>
        public void ImageEnhance(String strSrcFilePath, String strDesFilePath)
        {
            try
            {
                //data for adjusting images
                int nBrightness;//adjust brightness from 0 to 255
                int nContrast;//adjust contrast from 0 to 255
                double dGamma;//adjust gamma from 0.2 to 5
                nBrightness = 0;
                nContrast = 0;
                dGamma = 1;

                MemoryStream input;
                Bitmap bitmapInput;
                DirectoryInfo directory = new DirectoryInfo(strSrcFilePath);


                var extensions = new[] { ".jpg", ".bmp" };

                // Extensions are compared in lower case, so .JPG and .Bmp also match; only the top
                // directory is searched.
                FileInfo[] files = directory.EnumerateFiles()
                            .Where(f => extensions.Contains(f.Extension.ToLower()))
                            .ToArray();  // materialize the list

                if (files != null)
                {
                    Bitmap bitmapOutput;
                    foreach (FileInfo file in files)
                    {
                        //File name has space                       
                       input = new MemoryStream(System.IO.File.ReadAllBytes(file.FullName));

                        // The file was read fully into memory first, so the file itself is not
                        // held open while the Bitmap uses the stream.
                        bitmapInput = new Bitmap(input);

                        // 1-bit images are skipped. For the others, ContrastAndBrightnessAndGamma
                        // disposes bitmapInput itself, so only the output is disposed here.
                        if (bitmapInput.PixelFormat != PixelFormat.Format1bppIndexed)//can't do black and white!!!
                        {
                            Console.WriteLine(file.FullName + ":ContrastAndBrightnessAndGamma..." +
                                DateTime.Now.ToString("HHmmss") + "-" + DateTime.Now.Millisecond.ToString());
                            bitmapOutput = ContrastAndBrightnessAndGamma(bitmapInput, nContrast, nBrightness, dGamma);
                            Console.WriteLine(file.FullName + ": ContrastAndBrightnessAndGamma...end " +
                                DateTime.Now.ToString("HHmmss") + "-" + DateTime.Now.Millisecond.ToString());
                            // Plain concatenation, so strDesFilePath must end with a path
                            // separator.
                            bitmapOutput.Save(strDesFilePath + file.Name, System.Drawing.Imaging.ImageFormat.Jpeg);
                            bitmapOutput.Dispose();
                        }
                        else
                        {
                            bitmapInput.Dispose();
                        }
                        input.Close();
                        input.Dispose();
                    }
                }



            }
            catch (System.Exception e)
            {
                // Any failure in any file ends the whole batch with one message box.
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }
        }


        /// <summary>
        /// Fills tarGamma with brightness added first and contrast applied around mid-grey.
        /// tarGamma must hold at least 256 entries.
        /// </summary>
        private void GenerateGammaCode(ref byte[] tarGamma, int nContrast, int nBrightness)
        {
            // Contrast 0 gives a scale of 1. Positive values steepen the curve around 0.5 and
            // negative ones flatten it, and -127 gives 0, which maps every input to 127.
            double cScale = Math.Pow((127.0 + nContrast) / 127.0, 2);
            double[] i = new double[256];//creat an empty array of 256

            for (int i2 = 0; i2 < 256; ++i2)
            {
                // Example: nContrast 20 gives (147 / 127)^2, about 1.34, so input 200 with
                // brightness 0 becomes ((0.784 - 0.5) * 1.34 + 0.5) * 255, about 224.6, stored as
                // 224.
                i[i2] = ((((double)i2 + nBrightness) / 255.0 - 0.5) * cScale + 0.5) * 255.0;
                // Clamped before the cast so the byte conversion only sees 0..255.
                if (i[i2] > 255.0)
                {
                    i[i2] = 255.0;
                }
                else if (i[i2] < 0.0)
                {
                    i[i2] = 0.0;
                }

                tarGamma[i2] = (byte)i[i2];
            }
        }

        // it is used on 'Gray Scale'
        public Bitmap ContrastAndBrightnessAndGammaGray(Bitmap sourceBitmap,
            int threshold, int brightness, double dGamma)
        {
            // Copies the 8-bit indexed pixels into a managed buffer and maps each byte through
            // gamma, then brightness and contrast. It writes the result to a new indexed bitmap
            // that uses the source palette. Each index is treated as a grey level, which fits a
            // palette where index i is grey i. Any failure returns sourceBitmap unchanged; on
            // success sourceBitmap is disposed.
            try
            {
                // GET SOURCE BITMAP DATA
                BitmapData sourceData = sourceBitmap.LockBits(new Rectangle(0, 0,
                    sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);

                // The buffer includes the row padding past Width, so those bytes are transformed
                // too, although they are not part of the image.
                byte[] pixelBuffer = new byte[sourceData.Stride * sourceData.Height];

                Marshal.Copy(sourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

                sourceBitmap.UnlockBits(sourceData);

                byte[] gmArr = CreateGammaArray(dGamma);

                double contrast = Math.Pow((127 + threshold) / 127.0, 2);
                double newVal = 0;


                for (int k = 0; k < pixelBuffer.Length; k++)
                {
                    // Gamma lookup first, then brightness, then contrast about mid-grey.
                    newVal = (((gmArr[pixelBuffer[k]] + brightness) / 255.0 - 0.5) * contrast + 0.5) * 255;

                    if (newVal > 255)
                    {
                        newVal = 255;
                    }
                    else if (newVal < 0)
                    {
                        newVal = 0;
                    }

                    pixelBuffer[k] = (byte)newVal;
                }



                Bitmap resultBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height,
                                PixelFormat.Format8bppIndexed);
                // The palette is copied so that index values keep their colours.
                resultBitmap.Palette = sourceBitmap.Palette;

                BitmapData resultData = resultBitmap.LockBits(new Rectangle(0, 0,
                                        resultBitmap.Width, resultBitmap.Height),
                                        ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);

                Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);

                resultBitmap.UnlockBits(resultData);

                sourceBitmap.Dispose();

                return resultBitmap;
            }
            catch (Exception e)
            {
                return sourceBitmap;
            }
        }

        /// <summary>
        /// Applies the same curve as the grey version to each 24-bit pixel, with pointers into both
        /// locked bitmaps. All three byte offsets of a pixel get the same curve, so the storage
        /// order of the channels does not affect the result. On success the source is unlocked and
        /// disposed; failures are logged and rethrown.
        /// </summary>
        public unsafe Bitmap ContrastAndBrightnessAndGamma(Bitmap sourceBitmap, 
            int threshold, int brightness, double dGamma)
        {
            try
            {
                BitmapData resultData;
                BitmapData sourceData;

                // MAKE RESULT BITMAP
                Bitmap resultBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height,
                                PixelFormat.Format24bppRgb);

                resultData = resultBitmap.LockBits(new Rectangle(0, 0,
                    resultBitmap.Width, resultBitmap.Height),
                    ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

                // GET SOURCE BITMAP DATA
                sourceData = sourceBitmap.LockBits(new Rectangle(0, 0,
                    sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);


                byte[] gmArr = CreateGammaArray(dGamma);

                double contrast = Math.Pow((127 + threshold) / 127.0, 2);
                double newValR = 0;
                double newValG = 0;
                double newValB = 0;

                // Rows are located by stride, not by width * 3, because GDI+ pads rows to a
                // multiple of four bytes.
                byte* pSrc = (byte*)sourceData.Scan0;
                byte* pDest = (byte*)resultData.Scan0;


                int nPixel = sourceBitmap.Width;
                int nHeight = sourceBitmap.Height;

                int nSrcStride = sourceData.Stride;
                int nDesStride = resultData.Stride;

                for (int y = 0; y < nHeight; y++)
                {
                    for (int x = 0; x < nPixel; x++)
                    {
                        newValR = (((gmArr[pSrc[x * 3 + (y * nSrcStride)]] + brightness) / 255.0 - 0.5) * contrast + 0.5) * 255;
                        newValG = (((gmArr[pSrc[x * 3 + 1 + (y * nSrcStride)]] + brightness) / 255.0 - 0.5) * contrast + 0.5) * 255;
                        newValB = (((gmArr[pSrc[x * 3 + 2 + (y * nSrcStride)]] + brightness) / 255.0 - 0.5) * contrast + 0.5) * 255;

                        // Each channel is clamped to 0..255 before the byte cast.
                        if (newValR > 255)
                        {
                            newValR = 255;
                        }
                        else if (newValR < 0)
                        {
                            newValR = 0;
                        }

                        if (newValG > 255)
                        {
                            newValG = 255;
                        }
                        else if (newValG < 0)
                        {
                            newValG = 0;
                        }

                        if (newValB > 255)
                        {
                            newValB = 255;
                        }
                        else if (newValB < 0)
                        {
                            newValB = 0;
                        }

                        pDest[x * 3 + (y * nDesStride)] = (byte)newValR;
                        pDest[x * 3 + 1 + (y * nDesStride)] = (byte)newValG;
                        pDest[x * 3 + 2 + (y * nDesStride)] = (byte)newValB;
                    }//end of x
                }//end of y

                sourceBitmap.UnlockBits(sourceData);
                sourceBitmap.Dispose();

                resultBitmap.UnlockBits(resultData);

                return resultBitmap;

            }
            catch (OutOfMemoryException e)
            {
                Debug.WriteLine("Image Process => ContrastAndBrightnessAndGamma Out of memory. " + e.Message);
                throw e;
            }
            catch (Exception e)
            {
                Debug.WriteLine("Image Process => ContrastAndBrightnessAndGamma. " + e.Message);
                throw e;
            }
        }




        /// <summary>
        /// Applies brightness and contrast, without gamma, to a 32-bit ARGB copy of the pixels.
        /// Each 4-byte step changes the first three bytes and leaves the fourth, alpha, as it was.
        /// sourceBitmap is not disposed, and failures are rethrown.
        /// </summary>
        public System.Drawing.Bitmap Contrast(System.Drawing.Bitmap sourceBitmap, int threshold, int brightness)
        {
            try
            {
                // GET SOURCE BITMAP DATA
                BitmapData sourceData = sourceBitmap.LockBits(new Rectangle(0, 0,
                    sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                byte[] pixelBuffer = new byte[sourceData.Stride * sourceData.Height];

                Marshal.Copy(sourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

                sourceBitmap.UnlockBits(sourceData);

                double contrast = Math.Pow((127 + threshold) / 127.0, 2);
                double newValR = 0;
                double newValG = 0;
                double newValB = 0;

                for (int k = 0; k + 3 < pixelBuffer.Length; k += 4)
                {
                    // calculate new pixel value
                    newValR = (((pixelBuffer[k] + brightness) / 255.0 - 0.5) * contrast + 0.5) * 255;
                    newValG = (((pixelBuffer[k + 1] + brightness) / 255.0 - 0.5) * contrast + 0.5) * 255;
                    newValB = (((pixelBuffer[k + 2] + brightness) / 255.0 - 0.5) * contrast + 0.5) * 255;

                    if (newValR > 255)
                    {
                        newValR = 255;
                    }
                    else if (newValR < 0)
                    {
                        newValR = 0;
                    }

                    if (newValG > 255)
                    {
                        newValG = 255;
                    }
                    else if (newValG < 0)
                    {
                        newValG = 0;
                    }

                    if (newValB > 255)
                    {
                        newValB = 255;
                    }
                    else if (newValB < 0)
                    {
                        newValB = 0;
                    }

                    // fill the color buffer
                    pixelBuffer[k] = (byte)newValR;
                    pixelBuffer[k + 1] = (byte)newValG;
                    pixelBuffer[k + 2] = (byte)newValB;
                }



                // new Bitmap(width, height) is 32bppArgb, so the buffer copied from the source
                // fits its rows.
                Bitmap resultBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height);

                BitmapData resultData = resultBitmap.LockBits(new Rectangle(0, 0,
                                        resultBitmap.Width, resultBitmap.Height),
                                        ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

                Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);

                resultBitmap.UnlockBits(resultData);

                return resultBitmap;

            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Builds a 256-entry gamma lookup: output = 255 * (i / 255)^(1 / color), rounded by adding
        /// 0.5 and capped at 255. Example: color 2.2 maps 64 to about 136, so values above 1 lift
        /// dark and mid tones.
        /// </summary>
        private byte[] CreateGammaArray(double color)
        {
            byte[] tempGammaArray = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                tempGammaArray[i] = (byte)i;
            }

            // Exactly 1 returns the identity table and skips the power step; 1.0f widens to
            // exactly 1.0.
            if (color != 1.0f)
            {
                byte[] gammaArray = new byte[256];
                for (int i = 0; i < 256; ++i)
                {
                    gammaArray[i] = (byte)Math.Min(255, (int)((255.0 * Math.Pow(tempGammaArray[i] / 255.0, 1.0 / color)) + 0.5));
                }
                return gammaArray;
            }
            else return tempGammaArray;

        }

        /// <summary>
        /// First stretches 0..235 linearly onto 0..255 and sends anything above 235 to 255, then
        /// applies the same power curve as CreateGammaArray. With low at 0, the below-low branch
        /// never runs. Example: 200 becomes 200 / 235 * 255, truncated to 217, before the gamma
        /// step.
        /// </summary>
        private byte[] CreateDefaultGammaArray(double color)
        {
            byte low = 0;
            byte high = 235;

            byte[] gamma = new byte[256];
            for (int i = 0; i < 256; ++i)
            {
                if (i < low)
                    gamma[i] = 0;
                else
                    if (i > high)
                        gamma[i] = 255;
                    else
                    {
                        gamma[i] = (byte)(((double)(i - low) / (high - low)) * 255.0);
                    }
            }

            byte[] gammaArray = new byte[256];
            for (int i = 0; i < 256; ++i)
            {
                gammaArray[i] = (byte)Math.Min(255, (int)((255.0 * Math.Pow(gamma[i] / 255.0, 1.0 / color)) + 0.5));
            }
            return gammaArray;

        }

        /// <summary>
        /// nGammaTable must hold three blocks of 256 entries: red first, green at
        /// offset 256, and blue at 512. Values are scaled to the 16-bit
        /// range 0..65535.
        /// </summary>
        public void GetGammaTable(ref UInt32[] nGammaTable,
            int contrast, int brightness, double gammaR, double gammaG, double gammaB
            )
        {

            // Builds a 16-bit curve per channel into gmArrayDrv, then packs neighbouring entries
            // in pairs into nGammaTable, which must hold at least 768 values.
            byte[] gammaArrayR = CreateDefaultGammaArray(gammaR);
            byte[] gammaArrayG = CreateDefaultGammaArray(gammaG);
            byte[] gammaArrayB = CreateDefaultGammaArray(gammaB);

            UInt16[] gmArrayDrv = new UInt16[768];
            // Brightness is lowered by 10 and contrast raised by 5 before both are clamped to
            // -127..127, so the values callers pass are offset. Example: contrast 0 becomes 5,
            // giving a scale of (132 / 127)^2, about 1.08.
            brightness -= 10; // <added 2011/12/6 for bad base line>               

            contrast += 5;//<added 2011/12/07 for add gamma curve.>

            if (brightness < -127)
            {
                brightness = -127;
            }
            if (brightness > 127)
            {
                brightness = 127;
            }
            if (contrast < -127)
            {
                contrast = -127;
            }
            if (contrast > 127)
            {
                contrast = 127;
            }
            double cScale = Math.Pow((127.0 + contrast) / 127.0, 2);
            double[] newVal = new double[3];

            for (int i = 0; i < 256; i++)
            {
                // Same curve as the 8-bit methods but multiplied by 65535; brightness is still in
                // 0..255 units and is added before dividing by 255.
                newVal[0] = (((gammaArrayR[i] + brightness) / 255.0 - 0.5) * cScale + 0.5) * 65535.0;
                if (newVal[0] > 65535.0)
                {
                    newVal[0] = 65535.0;
                }
                else if (newVal[0] < 0.0)
                {
                    newVal[0] = 0.0;
                }
                gmArrayDrv[i] = (UInt16)newVal[0];

                newVal[1] = (((gammaArrayG[i] + brightness) / 255.0 - 0.5) * cScale + 0.5) * 65535.0;
                if (newVal[1] > 65535.0)
                {
                    newVal[1] = 65535.0;
                }
                else if (newVal[1] < 0.0)
                {
                    newVal[1] = 0.0;
                }
                gmArrayDrv[i + 256] = (UInt16)newVal[1];

                newVal[2] = (((gammaArrayB[i] + brightness) / 255.0 - 0.5) * cScale + 0.5) * 65535.0;

                if (newVal[2] > 65535.0)
                {
                    newVal[2] = 65535.0;
                }
                else if (newVal[2] < 0.0)
                {
                    newVal[2] = 0.0;
                }
                // gmArrayDrv holds 768 slots, so the blue block must start at 512
                // and still fit inside it.
                gmArrayDrv[i + 512] = (UInt16)newVal[2];
            }

            // Each UInt32 holds entry i in its low 16 bits and entry i + 1 in its high 16 bits,
            // within one channel block. Example: entries 1000 and 1200 give 1000 + (1200 << 16) =
            // 78644200.
            for (int i = 0; i < 256; i++)
            {
                if (i != 255)
                {

                    nGammaTable[i] = (UInt32)(gmArrayDrv[i] + (gmArrayDrv[i + 1] << 16));
                    nGammaTable[i + 256] = (UInt32)(gmArrayDrv[i + 256] +
                        (gmArrayDrv[(i + 256) + 1] << 16));
                    nGammaTable[i + 512] = (UInt32)(gmArrayDrv[i + 512] +
                        (gmArrayDrv[(i + 512) + 1] << 16));
                }
                else
                {
                    // Entry 255 has no next entry in its channel, so it is paired with itself
                    // instead of reading the first value of the next block.
                    nGammaTable[i] = (UInt32)(gmArrayDrv[i] + (gmArrayDrv[i] << 16));
                    nGammaTable[i + 256] = (UInt32)(gmArrayDrv[i + 256] +
                        (gmArrayDrv[(i + 256)] << 16));
                    nGammaTable[i + 512] = (UInt32)(gmArrayDrv[i + 512] +
                        (gmArrayDrv[(i + 512)] << 16));

                }
            }


        }
    }
}
