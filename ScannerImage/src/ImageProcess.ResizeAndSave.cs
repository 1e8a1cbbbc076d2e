/*
 * Image helpers for a scanned-page pipeline. They rotate colour channels, shrink a page for deskew
 * analysis, find page edges, map crop boxes through the deskew angle, convert to grayscale or
 * 1bpp, write TIFF and JPEG files, and build a brightness/contrast/gamma table. The deskew helpers
 * share instance state: CreateSmallImageForDeskew6/7 store iResolution, g_dbScaleRatio and the top
 * and bottom gap sizes, and CaculateCropPosColorWithFilter7 fills the edge points g_cTop,
 * g_cBottom, g_cLeft and g_cRight. TransformCropPosition then rotates those points by
 * m_dbDeskewAngle, while TransformCropPositionNew scales a small-image box by g_dbScaleRatio and
 * rotates it by the same angle. Multi-page TIFF output keeps the open first page in m_tiff, so
 * MakeFirstTiffPage or the first MakeTiffImage call must come before any appended page and
 * EndTiffImage must close it; SaveToJPEG needs SetJPEGCompressionLevel first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Linq;

namespace ScannerImage
{
    partial class ImageProcess
    {
        /// <summary>
        /// Turns the blue, green and red channels by independent angles about the image centre, so
        /// equal angles give an ordinary rotation and unequal ones shift the colour planes apart.
        /// Mapping runs forward from each source pixel, so some target pixels can receive nothing
        /// and others several values, the last write winning. Target pixels nothing lands on stay
        /// all-zero bytes, which in 32bpp ARGB is transparent black.
        /// </summary>
        public Bitmap RotateImage(Bitmap sourceBitmap, double degreesBlue, double degreesGreen, double degreesRed)
        {
            // Lock the source pixels
            BitmapData sourceData = sourceBitmap.LockBits(
                                                new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                                                ImageLockMode.ReadOnly,
                                                PixelFormat.Format32bppArgb);
            // Get the pixel values
            byte[] sourcePixels = new byte[sourceData.Stride * sourceData.Height];
            // The target buffer has the same stride and height as the source because both are read
            // and written as 32bpp ARGB at the same size.
            byte[] targetPixels = new byte[sourceData.Stride * sourceData.Height];
            Marshal.Copy(sourceData.Scan0, sourcePixels, 0, sourcePixels.Length);
            sourceBitmap.UnlockBits(sourceData);

            // Convert degrees to radians
            degreesBlue = degreesBlue * Math.PI / 180.0;
            degreesGreen = degreesGreen * Math.PI / 180.0;
            degreesRed = degreesRed * Math.PI / 180.0;

            // With integer truncation the centre of a 5-pixel-wide image is column 2, and of a
            // 6-pixel-wide image column 3.
            int imageCenterX = (int)(sourceBitmap.Width / 2.0);
            int imageCenterY = (int)(sourceBitmap.Height / 2.0);
            int originalIndex = 0;
            int rotatedIndex = 0;
            Point SourcePoint = new Point();
            Point TargetPoint = new Point();
            Rectangle Boundaries = new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height);
            // Fix the pixels
            for (int row = 0; row < sourceBitmap.Height; row++)
            {
                for (int col = 0; col < sourceBitmap.Width; col++)
                {
                    // Each pixel in a Format32bppArgb buffer takes 4 bytes in B, G, R, A order, so
                    // offsets +0, +1 and +2 below are blue, green and red, and +3 is alpha.
                    originalIndex = (row * sourceData.Stride) + (col * 4);

                    SourcePoint.X = col;
                    SourcePoint.Y = row;
                    if (originalIndex >= 0 && originalIndex + 3 < sourcePixels.Length)
                    {
                        // Blue
                        TargetPoint = RotateXY(SourcePoint, degreesBlue, imageCenterX, imageCenterY);
                        // The byte offset of the rotated point uses the same stride and 4-byte
                        // step as the source, since the target has identical dimensions.
                        rotatedIndex = (int)Math.Round((double)((TargetPoint.Y * sourceData.Stride) + (TargetPoint.X * 4)), 0);
                        if (Boundaries.Contains(TargetPoint) && rotatedIndex >= 0)
                        {
                            // Besides the rotated pixel itself, each channel value is also written
                            // into the following 4-byte slot (offsets +4 to +7) whenever that slot
                            // is still inside the buffer, and both slots get full alpha 255.
                            if (rotatedIndex + 6 < targetPixels.Length)
                            {
                                targetPixels[rotatedIndex + 4] = sourcePixels[originalIndex];
                                targetPixels[rotatedIndex + 7] = 255;
                            }

                            if (rotatedIndex + 3 < targetPixels.Length)
                            {
                                targetPixels[rotatedIndex] = sourcePixels[originalIndex];
                                targetPixels[rotatedIndex + 3] = 255;
                            }
                        }

                        // Green
                        TargetPoint = RotateXY(SourcePoint, degreesGreen, imageCenterX, imageCenterY);
                        rotatedIndex = (int)Math.Round((double)((TargetPoint.Y * sourceData.Stride) + (TargetPoint.X * 4)), 0);
                        if (Boundaries.Contains(TargetPoint) && rotatedIndex >= 0)
                        {
                            if (rotatedIndex + 6 < targetPixels.Length)
                            {
                                targetPixels[rotatedIndex + 5] = sourcePixels[originalIndex + 1];
                                targetPixels[rotatedIndex + 7] = 255;
                            }
                            if (rotatedIndex + 3 < targetPixels.Length)
                            {
                                targetPixels[rotatedIndex + 1] = sourcePixels[originalIndex + 1];
                                targetPixels[rotatedIndex + 3] = 255;
                            }
                        }


                        // Red
                        TargetPoint = RotateXY(SourcePoint, degreesRed, imageCenterX, imageCenterY);
                        rotatedIndex = (int)Math.Round((double)((TargetPoint.Y * sourceData.Stride) + (TargetPoint.X * 4)), 0);
                        if (Boundaries.Contains(TargetPoint) && rotatedIndex >= 0)
                        {
                            if (rotatedIndex + 6 < targetPixels.Length)
                            {
                                targetPixels[rotatedIndex + 6] = sourcePixels[originalIndex + 2];
                                targetPixels[rotatedIndex + 7] = 255;
                            }


                            if (rotatedIndex + 3 < targetPixels.Length)
                            {
                                targetPixels[rotatedIndex + 2] = sourcePixels[originalIndex + 2];
                                targetPixels[rotatedIndex + 3] = 255;
                            }
                        }
                    }
                }
            }


            // The plain Bitmap(width, height) constructor yields a 32bpp ARGB bitmap, matching the
            // layout of targetPixels, so the whole buffer can be copied in one call.
            Bitmap image = new Bitmap(sourceBitmap.Width, sourceBitmap.Height);
            BitmapData targetData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(targetPixels, 0, targetData.Scan0, targetPixels.Length);
            image.UnlockBits(targetData);
            return image;
        }

        /// <summary>
        /// Rotates source about (offsetX, offsetY) by an angle that must already be in radians, as
        /// RotateImage passes it, and rounds each coordinate to the nearest pixel. With Y growing
        /// downward a positive angle turns clockwise on screen: (10, 0) about (0, 0) by π/2 gives
        /// (0, 10).
        /// </summary>
        public Point RotateXY(Point source, double degrees, int offsetX, int offsetY)
        {
            return new Point
            {
                X = (int)(Math.Round(((source.X - offsetX) * Math.Cos(degrees)) - ((source.Y - offsetY) * Math.Sin(degrees)), 0) + offsetX),
                Y = (int)(Math.Round(((source.X - offsetX) * Math.Sin(degrees)) + ((source.Y - offsetY) * Math.Cos(degrees)), 0) + offsetY),
            };
        }

        /// <summary>
        /// Builds a reduced 24bpp copy of the middle 80% of the page height, at most 1200 rows tall
        /// before the trim. The top and bottom tenth of the page are skipped, and the width keeps
        /// the aspect ratio of the kept band. If memory runs out, the input bitmap itself is
        /// returned, so callers must not assume a new object.
        /// </summary>
        public Bitmap CreateSmallImageForDeskew4(Bitmap bmp)
        {
            try
            {
                int newH = 1200;
                if (bmp.Height < newH)
                {
                    newH = bmp.Height;
                }

                int nOrginalW;
                int nOrginalH; nOrginalH = newH;

                // Example for a 3000×4000 page: newH 1200, nNewStartH 120 doubled to 240, output
                // height 960; nOriginalStartH 400, so source rows 400 to 3599 are drawn.
                int nNewStartH = (int)(newH / 10.0);
                int nOriginalStartH = (int)(bmp.Height / 10.0);
                nNewStartH *= 2;
                nOrginalH = nOrginalH - nNewStartH;

                // Continuing the example, the width is 960 × 3000 / (4000 − 800) = 900.
                // Multiplying before the division keeps precision in integer arithmetic.
                nOrginalW = nOrginalH * (bmp.Width);

                nOrginalW /= bmp.Height - nOriginalStartH * 2;

                Bitmap tmpImage = new Bitmap(nOrginalW, nOrginalH, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(tmpImage))
                {
                    g.DrawImage(bmp, new Rectangle(0, 0, nOrginalW, nOrginalH),
                                         new Rectangle(0, nOriginalStartH, bmp.Width, bmp.Height - 2 * nOriginalStartH),
                                    GraphicsUnit.Pixel);
                }

                return tmpImage;
            }
            catch (OutOfMemoryException exp)
            {
                Debug.WriteLine(exp.ToString());
                // On OutOfMemoryException the caller receives the original, unscaled bitmap.
                return bmp;
            }
        }

        /// <summary>
        /// Scales the whole page to at most 800 rows, keeping the aspect ratio. It also records the
        /// page resolution, the full-to-small scale ratio and the top and bottom gap sizes in
        /// small-image pixels on the instance. TransformCropPositionNew later multiplies
        /// small-image coordinates by the stored ratio.
        /// </summary>
        public Bitmap CreateSmallImageForDeskew6(Bitmap bmp)
        {
            try
            {
                // The resolution is truncated to an integer DPI and reused by the gap calculations
                // below and by the TIFF page methods.
                iResolution = (int)bmp.HorizontalResolution;

                int newH = 800;
                if (bmp.Height < newH)
                {
                    newH = bmp.Height;
                }

                int nOrginalW;
                int nOrginalH; nOrginalH = newH;

                int nOriginalStartH = 0;

                // Example for a 2480×3508 page: 800 × 2480 / 3508 = 565 columns.
                nOrginalW = nOrginalH * bmp.Width;

                nOrginalW /= (bmp.Height - nOriginalStartH * 2);

                // Continuing the example, the ratio is 3508 / 800 ≈ 4.385 full-size rows per
                // small-image row. For a page shorter than 800 rows the ratio is exactly 1.
                g_dbScaleRatio = (double)(bmp.Height - nOriginalStartH * 2) / nOrginalH;

                // At 300 DPI the top gap is 45 / 4.385 ≈ 10.3, stored as 10 small-image pixels,
                // and the bottom gap is 60 / 4.385 ≈ 13.7, stored as 13.
                m_nGapOfTopMost = (int)((iResolution * 0.15f) / g_dbScaleRatio); // 0.150 inch
                m_nGapOfBottomMost = (int)((iResolution * 0.2f) / g_dbScaleRatio); // 0.200 inch

                Bitmap tmpImage = new Bitmap(nOrginalW, nOrginalH, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(tmpImage))
                {
                    g.DrawImage(bmp, new Rectangle(0, 0, nOrginalW, nOrginalH),
                                         new Rectangle(0, nOriginalStartH, bmp.Width, bmp.Height - 2 * nOriginalStartH),
                                    GraphicsUnit.Pixel);
                }

                return tmpImage;
            }
            catch (OutOfMemoryException exp)
            {
                Debug.WriteLine(exp.ToString());
                return bmp;
            }
        }

        /// <summary>
        /// Like CreateSmallImageForDeskew6, but the scaled height is 800 rows only for pages taller
        /// than 1600. Otherwise the height is half the page height, so the image is always reduced
        /// by at least a factor of two. Both gaps use 0.15 inch.
        /// </summary>
        public Bitmap CreateSmallImageForDeskew7(Bitmap bmp, int nSkippedRows = 2 * 4)
        {
            try
            {
                iResolution = (int)bmp.HorizontalResolution;

                int newH = 800;
                // newH << 1 is 1600. A 1200-row page therefore gets newH = 600, and a 1601-row
                // page keeps 800.
                if (bmp.Height <= newH << 1)
                {
                    newH = bmp.Height >> 1;
                }

                int nOrginalW;
                int nOrginalH; nOrginalH = newH;

                nOrginalW = nOrginalH * bmp.Width;
                // The bottom nSkippedRows rows of the page (8 unless given) are left out of both the
                // drawn area and the scale ratio.
                nOrginalW /= bmp.Height - nSkippedRows;

                // For a 1200-row page with the default 8 skipped rows, the ratio is 1192 / 600 ≈
                // 1.987.
                g_dbScaleRatio = (double)(bmp.Height - nSkippedRows) / nOrginalH;

                m_nGapOfTopMost = (int)((iResolution * 0.15f) / g_dbScaleRatio); // 0.150 inch
                m_nGapOfBottomMost = (int)((iResolution * 0.15f) / g_dbScaleRatio); // 0.150 inch

                Bitmap tmpImage = new Bitmap(nOrginalW, nOrginalH, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(tmpImage))
                {
                    g.DrawImage(bmp, new Rectangle(0, 0, nOrginalW, nOrginalH),
                                         new Rectangle(0, 0, bmp.Width, bmp.Height - nSkippedRows),
                                    GraphicsUnit.Pixel);
                }

                return tmpImage;
            }
            catch (OutOfMemoryException exp)
            {
                Debug.WriteLine(exp.ToString());
                return bmp;
            }
        }

        /// <summary>
        /// Rotates the four edge points found by CaculateCropPosColorWithFilter7 by the negated
        /// deskew angle and shifts them so that they stay in positive coordinates of the rotated
        /// page. It then derives the crop edges from the rotated points. When m_dbDeskewAngle is
        /// zero the method returns at once and the ref arguments keep the values they came in with.
        /// </summary>
        public void TransformCropPosition(Bitmap bmp, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            double dbDeskewAngle = 0.0;
            dbDeskewAngle = -m_dbDeskewAngle * Math.PI / 180.0;
            if (m_dbDeskewAngle == 0.0) return;

            // For a positive angle the shift is along X by Height × sin(angle); for a negative
            // angle it is along Y by Width × sin(|angle|). This matches the extra margin a rotated
            // page gains on that side.
            if (m_dbDeskewAngle > 0)
            {
                g_cLeft_0.nX = (int)(g_cLeft.nX * Math.Cos(dbDeskewAngle) + g_cLeft.nY * Math.Sin(dbDeskewAngle) + bmp.Height * (Math.Sin(-dbDeskewAngle)));
                g_cLeft_0.nY = (int)(-g_cLeft.nX * Math.Sin(dbDeskewAngle) + g_cLeft.nY * Math.Cos(dbDeskewAngle));

                g_cRight_0.nX = (int)(g_cRight.nX * Math.Cos(dbDeskewAngle) + g_cRight.nY * Math.Sin(dbDeskewAngle) + bmp.Height * (Math.Sin(-dbDeskewAngle)));
                g_cRight_0.nY = (int)(-g_cRight.nX * Math.Sin(dbDeskewAngle) + g_cRight.nY * Math.Cos(dbDeskewAngle));

                g_cTop_0.nX = (int)(g_cTop.nX * Math.Cos(dbDeskewAngle) + g_cTop.nY * Math.Sin(dbDeskewAngle) + bmp.Height * (Math.Sin(-dbDeskewAngle)));
                g_cTop_0.nY = (int)(-g_cTop.nX * Math.Sin(dbDeskewAngle) + g_cTop.nY * Math.Cos(dbDeskewAngle));

                g_cBottom_0.nX = (int)(g_cBottom.nX * Math.Cos(dbDeskewAngle) + g_cBottom.nY * Math.Sin(dbDeskewAngle) + bmp.Height * (Math.Sin(-dbDeskewAngle)));
                g_cBottom_0.nY = (int)(-g_cBottom.nX * Math.Sin(dbDeskewAngle) + g_cBottom.nY * Math.Cos(dbDeskewAngle));
            }
            else
            {
                g_cLeft_0.nX = (int)(g_cLeft.nX * Math.Cos(dbDeskewAngle) + g_cLeft.nY * Math.Sin(dbDeskewAngle));
                g_cLeft_0.nY = (int)(-g_cLeft.nX * Math.Sin(dbDeskewAngle) + g_cLeft.nY * Math.Cos(dbDeskewAngle) + bmp.Width * (Math.Sin(dbDeskewAngle)));

                g_cRight_0.nX = (int)(g_cRight.nX * Math.Cos(dbDeskewAngle) + g_cRight.nY * Math.Sin(dbDeskewAngle));
                g_cRight_0.nY = (int)(-g_cRight.nX * Math.Sin(dbDeskewAngle) + g_cRight.nY * Math.Cos(dbDeskewAngle) + bmp.Width * (Math.Sin(dbDeskewAngle)));

                g_cTop_0.nX = (int)(g_cTop.nX * Math.Cos(dbDeskewAngle) + g_cTop.nY * Math.Sin(dbDeskewAngle));
                g_cTop_0.nY = (int)(-g_cTop.nX * Math.Sin(dbDeskewAngle) + g_cTop.nY * Math.Cos(dbDeskewAngle) + bmp.Width * (Math.Sin(dbDeskewAngle)));

                g_cBottom_0.nX = (int)(g_cBottom.nX * Math.Cos(dbDeskewAngle) + g_cBottom.nY * Math.Sin(dbDeskewAngle));
                g_cBottom_0.nY = (int)(-g_cBottom.nX * Math.Sin(dbDeskewAngle) + g_cBottom.nY * Math.Cos(dbDeskewAngle) + bmp.Width * (Math.Sin(dbDeskewAngle)));
            }

            // The top edge starts from the rotated top point. It is pulled down to the left or
            // right point's Y only when that point lies lower and within 8 pixels, so nearly level
            // corners narrow the box inward.
            topmost = g_cTop_0.nY;
            if (Math.Abs(topmost - g_cLeft_0.nY) < 8)
            {
                if (topmost < g_cLeft_0.nY) topmost = g_cLeft_0.nY;
            }
            if (Math.Abs(topmost - g_cRight_0.nY) < 8)
            {
                if (topmost < g_cRight_0.nY) topmost = g_cRight_0.nY;
            }

            bottommost = g_cBottom_0.nY;
            if (Math.Abs(bottommost - g_cLeft_0.nY) < 8)
            {
                if (bottommost > g_cLeft_0.nY) bottommost = g_cLeft_0.nY;
            }
            if (Math.Abs(bottommost - g_cRight_0.nY) < 8)
            {
                if (bottommost > g_cRight_0.nY) bottommost = g_cRight_0.nY;
            }

            // Left and right use the top and bottom points' X in the same way: left moves right,
            // and right moves left. The right edge uses a 5-pixel tolerance rather than 8.
            leftmost = g_cLeft_0.nX;
            if (Math.Abs(leftmost - g_cTop_0.nX) < 8)
            {
                if (leftmost < g_cTop_0.nX) leftmost = g_cTop_0.nX;
            }
            if (Math.Abs(leftmost - g_cBottom_0.nX) < 8)
            {
                if (leftmost < g_cBottom_0.nX) leftmost = g_cBottom_0.nX;
            }

            rightmost = g_cRight_0.nX;
            if (Math.Abs(rightmost - g_cTop_0.nX) < 5)
            {
                if (rightmost > g_cTop_0.nX) rightmost = g_cTop_0.nX;
            }
            if (Math.Abs(rightmost - g_cBottom_0.nX) < 5)
            {
                if (rightmost > g_cBottom_0.nX) rightmost = g_cBottom_0.nX;
            }
        }

        /// <summary>
        /// Maps a crop box found on the small image onto the deskewed full-size page. The box is
        /// scaled by g_dbScaleRatio with a small inward margin. The method then recovers the size
        /// of the upright rectangle whose rotated bounding box is that box. Finally it rotates the
        /// box centre into the deskewed page and rebuilds the edges around it.
        /// </summary>
        public void TransformCropPositionNew(Bitmap bmp, int nOrgWidth, int nOrgHeight, ref int topmost, ref int bottommost, ref int leftmost, ref int rightmost)
        {
            double dbAngleRad;
            if (m_dbDeskewAngle > 0) dbAngleRad = m_dbDeskewAngle * Math.PI / 180.0;
            else dbAngleRad = -m_dbDeskewAngle * Math.PI / 180.0;

            // Only the magnitude of the angle is used for sine and cosine. The sign picks the
            // rotation branch below.
            double deltaY = Math.Sin(dbAngleRad);
            double deltaX = Math.Cos(dbAngleRad);
            // Left and top gain 4 small pixels and round up; right and bottom lose 2 and round
            // down. With a ratio of 4, left 10 becomes 14 × 4 + 0.5 = 56, and right 500 becomes
            // 498 × 4 − 0.5 = 1991.
            leftmost = (int)(((leftmost + 4) * g_dbScaleRatio) + 0.5);
            rightmost = (int)(((rightmost - 2) * g_dbScaleRatio) - 0.5);
            topmost = (int)(((topmost + 4) * g_dbScaleRatio) + 0.5);
            bottommost = (int)(((bottommost - 2) * g_dbScaleRatio) - 0.5);
            int nComputeWidth = rightmost - leftmost;
            int nComputeHeight = bottommost - topmost;
            // A w×h rectangle turned by θ has a bounding box W = w·cosθ + h·sinθ and H = w·sinθ +
            // h·cosθ. Solving these gives w = (W·cosθ − H·sinθ) / (cos²θ − sin²θ), and h likewise.
            // The divisor equals cos 2θ, so at angle 0 the size is unchanged.
            int n_Width = (int)((nComputeWidth * deltaX - nComputeHeight * deltaY) / (deltaX * deltaX - deltaY * deltaY));
            int n_Height = (int)((nComputeHeight * deltaX - nComputeWidth * deltaY) / (deltaX * deltaX - deltaY * deltaY));

            // The sum is divided as an integer before conversion to double, so an odd sum drops
            // its half: (56 + 1991) / 2 gives 1023.
            double dblCenterX = (leftmost + rightmost) / 2;
            double dblCenterY = (topmost + bottommost) / 2;
            int n_CenterX;
            int n_CenterY;

            // These branches mirror the offsets in TransformCropPosition: X gets nOrgHeight × sin
            // for positive angles, and Y gets nOrgWidth × sin otherwise. An angle of zero falls to
            // the else branch, where the centre is unchanged.
            if (m_dbDeskewAngle > 0)
            {
                n_CenterX = (int)(dblCenterX * Math.Cos(dbAngleRad) - dblCenterY * Math.Sin(dbAngleRad) + nOrgHeight * (Math.Sin(dbAngleRad)));
                n_CenterY = (int)(dblCenterX * Math.Sin(dbAngleRad) + dblCenterY * Math.Cos(dbAngleRad));
            }
            else
            {
                n_CenterX = (int)(dblCenterX * Math.Cos(dbAngleRad) + dblCenterY * Math.Sin(dbAngleRad));
                n_CenterY = (int)(-dblCenterX * Math.Sin(dbAngleRad) + dblCenterY * Math.Cos(dbAngleRad) + nOrgWidth * (Math.Sin(dbAngleRad)));
            }

            // The new edges are placed symmetrically about the rotated centre, using half of the
            // recovered size on each side.
            int nNewLeft = n_CenterX - n_Width / 2;
            int nNewRight = n_CenterX + n_Width / 2;
            int nNewTop = n_CenterY - n_Height / 2;
            int nNewBottom = n_CenterY + n_Height / 2;
            leftmost = nNewLeft;
            rightmost = nNewRight;
            topmost = nNewTop;
            bottommost = nNewBottom;
        }

        /// <summary>
        /// 알고리즘 - 해당 Bitmap의 픽셀 자체의 컬러 주로 색으로 구별해 보는 방법 
        /// 256(0~255)단계로 흑백으로 픽셀 단계를 낮추는 방법
        /// </summary>
        public Bitmap MakeGrayscale3(Bitmap original)
        {
            //create a blank bitmap the same size as original
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);

            //get a graphics object from the new image
            Graphics g = Graphics.FromImage(newBitmap);

            //create the grayscale ColorMatrix
            ColorMatrix colorMatrix = new ColorMatrix(
               new float[][]
                  {
                     new float[] {.3f, .3f, .3f, 0, 0},
                     new float[] {.59f, .59f, .59f, 0, 0},
                     new float[] {.11f, .11f, .11f, 0, 0},
                     new float[] {0, 0, 0, 1, 0},
                     new float[] {0, 0, 0, 0, 1}
                  });

            //create some image attributes
            ImageAttributes attributes = new ImageAttributes();

            //set the color matrix attribute
            attributes.SetColorMatrix(colorMatrix);

            //draw the original image on the new image
            //using the grayscale color matrix
            g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
               0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);

            //dispose the Graphics object
            g.Dispose();
            // In the colour matrix each row holds the weights of one source channel. Every output
            // R, G and B therefore becomes 0.3·R + 0.59·G + 0.11·B, and alpha passes through
            // unchanged, so pure red (255, 0, 0) becomes gray of about 76. The caller owns and
            // must dispose the returned bitmap.
            return newBitmap;
        }

        /// <summary>
        /// Starts a multi-page LZW TIFF at targetfileName from a copy of bitmap. The copy is held
        /// open in m_tiff so that AddTiffPage can append pages and EndTiffImage can close the file.
        /// It returns false and logs to the debug output on any exception.
        /// </summary>
        public bool MakeFirstTiffPage(Bitmap bitmap, string targetfileName)
        {
            try
            {
                // Working on a copy keeps m_tiff independent of the caller's bitmap.
                Bitmap img = new Bitmap(bitmap);
                m_tiff = img;
                iResolution = (int)bitmap.HorizontalResolution;
                // -- determine bit depth in image --
                PixelFormat format = bitmap.PixelFormat;
                switch (format)
                {
                    case PixelFormat.Format8bppIndexed: // 8-bit grayscale
                        break;

                    case PixelFormat.Format24bppRgb: // 24-bit color
                        break;
                }

                ImageCodecInfo info = GetCodecInfo("image/tiff");

                // set the LZW compression encoder
                EncoderParameters eparams = new EncoderParameters(2);
                EncoderParameter eparam;
                eparam = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
                eparams.Param[0] = eparam;
                // The MultiFrame save flag keeps the file open for further frames; without it a
                // later SaveAdd on m_tiff would not add pages.
                eparam = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                eparams.Param[1] = eparam;

                // save the first Bitmap normally
                m_tiff.SetResolution(iResolution, iResolution);
                // The first page is written with the resolution taken from the source bitmap's
                // horizontal DPI for both axes.
                m_tiff.Save(targetfileName, info, eparams);

                eparam.Dispose();
                eparams.Dispose();

                return true;
            }
            catch (Exception exp)
            {
                Debug.WriteLine(exp.ToString());
                return false;
            }
        }

        /// <summary>
        /// Appends bitmap as another LZW page to the TIFF opened by MakeFirstTiffPage or
        /// MakeTiffImage. m_tiff must already hold that open first page. Failures are logged and
        /// reported as false rather than thrown.
        /// </summary>
        public bool AddTiffPage(Bitmap bitmap, string targetfileName)
        {
            try
            {
                Bitmap img = bitmap;
                // -- determine bit depth in image --
                PixelFormat format = bitmap.PixelFormat;
                switch (format)
                {
                    case PixelFormat.Format8bppIndexed: // 8-bit grayscale
                        break;

                    case PixelFormat.Format24bppRgb: // 24-bit color
                        break;
                }

                // set up encoder for "flush" action
                EncoderParameters eparams = new EncoderParameters(2);
                EncoderParameter eparamFlush;
                // FrameDimensionPage tells the TIFF encoder that the image passed to SaveAdd is a
                // new page.
                eparamFlush = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                EncoderParameter eparam;
                eparam = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
                eparams.Param[0] = eparam;
                eparams.Param[1] = eparamFlush;

                // write 2nd Bitmap to file
                m_tiff.SetResolution(iResolution, iResolution);
                // The resolution set here is the one recorded from the first page and is applied
                // to m_tiff, not to the appended image.
                m_tiff.SaveAdd(img, eparams);

                eparamFlush.Dispose();
                eparams.Dispose();

                return true;
            }
            catch (OutOfMemoryException exp)
            {
                Debug.WriteLine(exp.ToString());
                return false;
            }
            catch (Exception exp)
            {
                Debug.WriteLine(exp.ToString());
                return false;
            }
        }

        /// <summary>
        /// Closes the multi-page TIFF by saving with the Flush flag, then disposes m_tiff. After
        /// this call m_tiff must not be used again until a new first page is saved.
        /// </summary>
        public void EndTiffImage()
        {
            // set up encoder to close file
            EncoderParameter eparam;
            eparam = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.Flush);
            EncoderParameters eparams = new EncoderParameters(1);
            eparams.Param[0] = eparam;
            m_tiff.SaveAdd(eparams);

            // Release resources
            m_tiff.Dispose();
            eparam.Dispose();
            eparams.Dispose();
        }

        /// <summary>
        /// Returns the first installed GDI+ encoder whose MIME type exactly equals mimeType, or
        /// null when none matches.
        /// </summary>
        private static ImageCodecInfo GetCodecInfo(string mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }
        /// <summary>
        /// Converts a BMP to a 1bpp (monochrome) TIFF file.
        /// </summary>
        /// <param name="bitmap">BMP to be converted</param>
        /// <param name="targetfileName">Target file for TIFF</param>
        public void MakeOneTiff1bppFile(Bitmap bitmap, string targetfileName)
        {
            try
            {
                using (System.IO.FileStream stream = new FileStream(targetfileName, FileMode.Create))
                {
                    // TIFF encoder supports compression
                    TiffBitmapEncoder tiffEncoder = new TiffBitmapEncoder { Compression = TiffCompressOption.None };
                    // The bitmap is first written as PNG into the target file itself, to serve as
                    // an intermediate that WPF can decode.
                    bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);

                    stream.Position = 0;

                    // create & cache image in one fell swoop
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = stream;
                    // OnLoad decodes the whole image during EndInit. That matters because the same
                    // stream is emptied with SetLength(0) before the TIFF is written, and a lazily
                    // read image would find no data.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();

                    // set the image in a FormatConvertedBitmap (1bpp required for CCITT 4 encoding)
                    FormatConvertedBitmap convertedBitmap = new FormatConvertedBitmap(bitmapImage, System.Windows.Media.PixelFormats.BlackWhite, BitmapPalettes.BlackAndWhite, 1);

                    // encode single frame
                    tiffEncoder.Frames.Add(BitmapFrame.Create(convertedBitmap));

                    // commit to disk
                    stream.Position = 0;
                    // Truncating the stream first discards the PNG bytes, so the file ends up
                    // holding only the uncompressed single-frame black-and-white TIFF. Any
                    // exception is logged and swallowed, which can leave a partial file.
                    stream.SetLength(0);
                    tiffEncoder.Save(stream);
                }
            }
            catch (Exception exp)
            {
                Debug.WriteLine(exp.ToString());
            }
        }

        /// <summary>
        /// Adds the image file srcfileName to the multi-page TIFF at targetfileName, using
        /// m_bIsFirstTiffPage to decide whether to create the file or append a page. That flag must
        /// be true before the first call. EndTiffImage must be called after the last page to flush
        /// and close the file.
        /// </summary>
        public void MakeTiffImage(string srcfileName, string targetfileName)
        {
            try
            {
                // Bitmap.FromFile keeps the source file open for the bitmap's lifetime, so on the
                // first page the source stays locked until m_tiff is disposed.
                Bitmap bmp = (Bitmap)Bitmap.FromFile(srcfileName);
                using System.IO.MemoryStream msImage = new System.IO.MemoryStream();
                bmp.Save(msImage, System.Drawing.Imaging.ImageFormat.Tiff);

                // On the first page the loaded bitmap becomes m_tiff and is saved with MultiFrame;
                // clearing the flag routes every later call to the append branch.
                if (m_bIsFirstTiffPage)
                {
                    // -- create Bitmap object --
                    m_tiff = bmp;

                    ImageCodecInfo info = GetCodecInfo("image/tiff");

                    // set the encoder and encoder parameters
                    EncoderParameters eparams = new EncoderParameters(2);
                    EncoderParameter eparam;
                    eparam = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
                    eparams.Param[0] = eparam;
                    eparam = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                    eparams.Param[1] = eparam;

                    // save the first TiffBitmap normally
                    m_tiff.Save(targetfileName, info, eparams);
                    m_bIsFirstTiffPage = false;
                }
                else
                {
                    // append source TIFF page to the Bitmap page set; only the first page's bitmap
                    // stays open, as m_tiff, and each appended page is released once written
                    bmp.Dispose();
                    using Image img = Image.FromFile(srcfileName);

                    // -- configure Encoder for SaveAdd to write new page to stream --
                    EncoderParameters encParams = new EncoderParameters(2);
                    EncoderParameter encParam;
                    encParam = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                    encParams.Param[1] = encParam;
                    EncoderParameter encParam2;
                    encParam2 = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
                    encParams.Param[0] = encParam2;
                    // -- save image to end of stream --
                    m_tiff.SaveAdd(img, encParams);
                }
            }
            catch (Exception exp)
            {
                Debug.WriteLine(exp.ToString());
            }
        }

        /// <summary>
        /// Like GetCodecInfo, but it matches the encoder's FormatDescription with a case-sensitive
        /// Equals instead of its MIME type, and returns null when nothing matches.
        /// </summary>
        private ImageCodecInfo getCodecForstring(string type)
        {
            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < info.Length; i++)
            {
                if (info[i].FormatDescription.Equals(type)) return info[i];
            }
            return null;
        }

        /// <summary>
        /// Counts frames along the image's first frame dimension, which for a multi-page TIFF gives
        /// the number of pages.
        /// </summary>
        private int getPageNumber(Image img)
        {
            Guid objGuid = img.FrameDimensionsList[0];
            FrameDimension objDimension = new FrameDimension(objGuid);
            // Gets the total number of frames in the .tiff file
            int noOfPage = img.GetFrameCount(objDimension);
            return noOfPage;
        }

        /// <summary>
        /// Thresholds an image to a new 1bpp bitmap. For each pixel the blue, green and red bytes
        /// are summed (0 to 765); a pixel whose sum is above 500 sets its bit, and any other pixel
        /// leaves it clear. Bits are packed from the most significant bit down, eight pixels per
        /// byte. In the default 1bpp palette a set bit is white.
        /// </summary>
        public Bitmap ConvertToBitonal(Bitmap original)
        {
            int MINIMUM_THRESHOLD = 500;

            Bitmap source = null;

            // If original bitmap is not already in 32 BPP, ARGB format, then convert
            if (original.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
            {
                // Non-ARGB input is redrawn into a temporary 32bpp ARGB copy with the same DPI, so
                // the loop can always step 4 bytes per pixel. That copy is disposed at the end.
                source = new Bitmap(original.Width, original.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                source.SetResolution(original.HorizontalResolution, original.VerticalResolution);
                using (Graphics g = Graphics.FromImage(source))
                {
                    g.DrawImageUnscaled(original, 0, 0);
                }
            }
            else
            {
                source = original;
            }

            // Lock source bitmap in memory
            BitmapData sourceData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height),
                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Copy image data to binary array
            int imageSize = sourceData.Stride * sourceData.Height;
            byte[] sourceBuffer = new byte[imageSize];

            Marshal.Copy(sourceData.Scan0, sourceBuffer, 0, imageSize);
            source.UnlockBits(sourceData);

            // Create destination bitmap
            Bitmap destination = new Bitmap(source.Width, source.Height, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);

            // Lock destination bitmap in memory
            BitmapData destinationData = destination.LockBits(new Rectangle(0, 0, destination.Width, destination.Height),
                ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);

            // Create destination buffer
            imageSize = destinationData.Stride * destinationData.Height;
            byte[] resultBuffer = new byte[imageSize];

            // Iterate lines
            int sourceIndex = 0;
            int destinationIndex = 0;
            int pixelTotal = 0;
            byte destinationValue = 0;
            int pixelValue = 128;
            int height = source.Height;
            int width = source.Width;
            // Example: gray (170, 170, 170) sums to 510 and becomes a set bit, while (160, 160,
            // 160) sums to 480 and stays clear.
            int threshold = MINIMUM_THRESHOLD;

            for (int y = 0; y < height; y++)
            {
                sourceIndex = y * sourceData.Stride;
                destinationIndex = y * destinationData.Stride;
                destinationValue = 0;
                pixelValue = 128;

                // Iterate pixels
                for (int x = 0; x < width; x++)
                {
                    // Compute pixel brightness from blue, green and red
                    pixelTotal = sourceBuffer[sourceIndex] + sourceBuffer[sourceIndex + 1] + sourceBuffer[sourceIndex + 2];
                    // pixelValue is the mask for the current bit: 128 for the first pixel of a
                    // byte, down to 1 for the eighth.
                    if (pixelTotal > threshold)
                    {
                        destinationValue += (byte)pixelValue;
                    }

                    // After the eighth pixel the finished byte is stored and the mask resets for
                    // the next one.
                    if (pixelValue == 1)
                    {
                        resultBuffer[destinationIndex] = destinationValue;
                        destinationIndex++;
                        destinationValue = 0;
                        pixelValue = 128;
                    }
                    else
                    {
                        pixelValue >>= 1;
                    }

                    sourceIndex += 4;
                }

                // Write remaining bits
                if (pixelValue != 128)
                {
                    // A row whose width is not a multiple of 8 ends mid-byte. For width 10 the
                    // last two pixels occupy bits 128 and 64, and that partial byte is stored
                    // here. Each row restarts at its own stride offset, so padding bytes stay
                    // zero.
                    resultBuffer[destinationIndex] = destinationValue;
                }
            }

            // Copy binary image data to destination bitmap
            Marshal.Copy(resultBuffer, 0, destinationData.Scan0, imageSize);

            // Unlock destination bitmap
            destination.UnlockBits(destinationData);
            // The input bitmap is never disposed; only the temporary conversion copy is.
            if (source != original)
                source.Dispose();

            return destination;

        }

        /// <summary>
        /// Prepares the shared JPEG encoder and quality setting used by SaveToJPEG. Level 1 gives
        /// quality 45 and level 2 gives 65; level 3 and any other value give 95. Each call replaces
        /// the stored parameter set with a new one.
        /// </summary>
        public void SetJPEGCompressionLevel(int nLevel)
        {
            System.Drawing.Imaging.Encoder myEncoder;

            g_jgpEncoder = GetCodecInfo("image/jpeg");
            myEncoder = System.Drawing.Imaging.Encoder.Quality;
            g_myEncoderParameters = new EncoderParameters(1);

            EncoderParameter myEncoderParameter;
            switch (nLevel)
            {
                case 1: myEncoderParameter = new EncoderParameter(myEncoder, 45L); break;
                case 2: myEncoderParameter = new EncoderParameter(myEncoder, 65L); break;
                case 3: myEncoderParameter = new EncoderParameter(myEncoder, 95L); break;
                default:
                    myEncoderParameter = new EncoderParameter(myEncoder, 95L);
                    break;
            }
            g_myEncoderParameters.Param[0] = myEncoderParameter;
        }

        /// <summary>
        /// Uses g_jgpEncoder and g_myEncoderParameters as left by the last SetJPEGCompressionLevel
        /// call, so that method must have run first.
        /// </summary>
        public void SaveToJPEG(Bitmap bmp, string strFileName)
        {
            bmp.Save(strFileName, g_jgpEncoder, g_myEncoderParameters);
        }

        /// <summary>
        /// Each getter builds a fresh array, so a caller may modify the returned kernel without
        /// affecting later calls. This Laplacian weights sum to zero, so flat regions give 0 and
        /// isolated changes give a strong response.
        /// </summary>
        public static double[,] Laplacian3x3
        {
            get
            {
                return new double[,]
                {
                        {-1, -1, -1},
                        {-1,  8, -1},
                        {-1, -1, -1}
                };
            }
        }

        /// <summary>
        /// Weights grow from left to right, so the kernel responds to brightness changes across
        /// columns and gives 0 on uniform areas.
        /// </summary>
        public static double[,] Prewitt3x3Horizontal
        {
            get
            {
                return new double[,]
                {
                        {-1, 0, 1},
                        {-1, 0, 1},
                        {-1, 0, 1}
                };
            }
        }

        /// <summary>
        /// The rows weigh the line above against the line below, so the kernel responds to
        /// brightness changes between rows.
        /// </summary>
        public static double[,] Prewitt3x3Vertical
        {
            get
            {
                return new double[,]
                {
                        { 1,  1,  1},
                        { 0,  0,  0},
                        {-1, -1, -1}
                };
            }
        }

        /// <summary>
        /// Three weights of 5 against five of −3 sum to zero. Placing the 5s on the top row favours
        /// edges with brighter content above.
        /// </summary>
        public static double[,] Kirsch3x3Horizontal
        {
            get
            {
                return new double[,]
                {
                        { 5,  5,  5},
                        {-3,  0, -3},
                        {-3, -3, -3}
                };
            }
        }

        /// <summary>
        /// The same weights turned so that the left column carries the 5s, which favours edges with
        /// brighter content on the left.
        /// </summary>
        public static double[,] Kirsch3x3Vertical
        {
            get
            {
                return new double[,]
                {
                        { 5, -3, -3},
                        { 5,  0, -3},
                        { 5, -3, -3}
                };
            }
        }

        /// <summary>
        /// Finds the page edges by scanning rows from the top and bottom and columns from the left
        /// and right. It returns the edge indices by ref and the same bitmap it was given. It also
        /// stores the edge points in g_cTop, g_cBottom, g_cLeft and g_cRight, where the first
        /// coordinate found while scanning each line marks where content started;
        /// TransformCropPosition reads these points later.
        /// </summary>
        public unsafe Bitmap CaculateCropPosColorWithFilter7(Bitmap bmp,
                                                     int nthreshold,
                                                     ref int topmost,
                                                     ref int bottommost,
                                                     ref int leftmost,
                                                     ref int rightmost)
        {
            int w = bmp.Width;
            int h = bmp.Height;
            int nSquareThreshold = nthreshold;
            int nMaxLeftPix = 0, nMaxTopPix = 0;

            // The bitmap is read as 24bpp, and only the first byte of each 3-byte pixel, the blue
            // channel, is examined.
            BitmapData inputData =
                bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                                            ImageLockMode.ReadOnly,
                                            PixelFormat.Format24bppRgb);
            IntPtr input = inputData.Scan0;
            unsafe
            {
                byte* pdata = (byte*)input.ToPointer();

                // A row counts as content as soon as one pixel exceeds 200. Otherwise pixels above
                // nthreshold add 1 each, and darker pixels that differ from the pixel in the row
                // above by more than nthreshold add 2. A score above 3 also marks content.
                // nMaxLeftPix is left at the column where the decision fell, or at the last column
                // for a background row.
                Func<int, bool> IsRowBackground = (r) =>
                {
                    int nIsHighContrast = 0;
                    for (int c = 0; c < w; c++)
                    {
                        nMaxLeftPix = c;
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
                            // The comparison reads row r − 1, so it relies on callers never
                            // passing row 0; the scans start at 1.
                            if (pdata[c * 3 + ((r) * inputData.Stride)] - pdata[c * 3 + ((r - 1) * inputData.Stride)] > nthreshold
                                || pdata[c * 3 + ((r - 1) * inputData.Stride)] - pdata[c * 3 + ((r) * inputData.Stride)] > nthreshold)
                            {
                                nIsHighContrast += 2;
                            }
                        }

                        if (nIsHighContrast > 3)
                        {
                            nMaxLeftPix = c;
                            return false;
                        }
                    }
                    return true;
                };

                // Same test as IsRowBackground, but down a column, comparing each pixel with its
                // left neighbour and recording the deciding row in nMaxTopPix.
                Func<int, bool> IsColBackground = (c) =>
                {
                    int nIsHighContrast = 0;
                    for (int r = 0; r < h; r++)
                    {
                        nMaxTopPix = r;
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
                // topmost advances only on background rows, so it ends on the last background row
                // before the first run of content. Example: if rows 1 to 49 are background and
                // content starts at row 50, topmost is 49.
                topmost = 0;
                bottommost = bmp.Height - 1;

                for (int row = 1; row < h - 1; row++)
                {
                    if (!IsRowBackground(row))
                    {
                        // The X coordinate is stored before the confirming calls, because each of
                        // those calls overwrites nMaxLeftPix.
                        g_cTop.nX = nMaxLeftPix;
                        if (!IsRowBackground(row + 2) &&
                            !IsRowBackground(row + 4) &&
                            !IsRowBackground(row + 6) &&
                            !IsRowBackground(row + 8))
                        {
                            break;
                        }
                    }
                    else
                        topmost = row;
                }

                g_cTop.nY = topmost;

                // A non-background row ends the scan only if the rows 2, 4, 6 and 8 further in are
                // also content; a lone dark row such as a speck is skipped. The && chain stops at
                // the first background row it meets.
                for (int row = h - 1; row >= 1; row--)
                {
                    if (!IsRowBackground(row))
                    {
                        g_cBottom.nX = nMaxLeftPix;
                        if (!IsRowBackground(row - 2) &&
                            !IsRowBackground(row - 4) &&
                            !IsRowBackground(row - 6) &&
                            !IsRowBackground(row - 8))
                        {
                            break;
                        }
                    }
                    else
                        bottommost = row;
                }

                g_cBottom.nY = bottommost;

                leftmost = 0;
                rightmost = bmp.Width - 1;

                // The column scans mirror the row scans, storing the row where content was found
                // into the Y coordinates of g_cLeft and g_cRight.
                for (int col = 1; col < w - 1; col++)
                {
                    if (!IsColBackground(col))
                    {
                        g_cLeft.nY = nMaxTopPix;
                        if (!IsColBackground(col + 2) &&
                            !IsColBackground(col + 4) &&
                            !IsColBackground(col + 6) &&
                            !IsColBackground(col + 8))
                        {
                            break;
                        }
                    }
                    else
                        leftmost = col;
                }

                g_cLeft.nX = leftmost;

                for (int col = w - 1; col >= 1; col--)
                {
                    if (!IsColBackground(col))
                    {
                        g_cRight.nY = nMaxTopPix;
                        if (!IsColBackground(col - 2) &&
                            !IsColBackground(col - 4) &&
                            !IsColBackground(col - 6) &&
                            !IsColBackground(col - 8))
                        {
                            break;
                        }
                    }
                    else
                        rightmost = col;
                }

                g_cRight.nX = rightmost;

                // When the left and right edges collapse to less than 8 columns apart on one side
                // of the centre, that edge is reset to the image border: left becomes 0 and right
                // becomes w.
                if (leftmost > w / 2 && rightmost - leftmost < 8)
                    leftmost = 0;
                if (rightmost < w / 2 && rightmost - leftmost < 8)
                    rightmost = w;

            }

            bmp.UnlockBits(inputData);
            return bmp;
        }

		/// <summary>
		/// Builds a 768-entry table of packed 16-bit levels from a gamma curve plus brightness and
		/// contrast. nGammaTable must hold at least 768 entries. Each entry j carries lut[j] in its
		/// low 16 bits and lut[j + 1] in its high 16 bits, and three identical 256-entry blocks are
		/// written at offsets 0, 256 and 512.
		/// </summary>
		public void GetGammaTable(ref uint[] nGammaTable, int contrast, int brightness, double gamma)
		{
			byte[] gammaArray;
			gammaArray = CreateFullRangeGammaArray(gamma);

			//  Generate lookup table
			ushort[] lut = new ushort[256];  // lookup table for UInt16 color value

			// Brightness is shifted by −10 and contrast by +5 before both are clamped to
			// −127..127, so inputs of 10 and −5 behave as a neutral 0.
			brightness -= 10;
			contrast += 5;

			if (brightness < -127) brightness = -127;
			if (brightness > 127) brightness = 127;

			if (contrast < -127) contrast = -127;
			if (contrast > 127) contrast = 127;

            // The contrast factor is ((127 + contrast) / 127)²: 1 at contrast 0, about 1.08 at 5,
            // and 0 at −127, which flattens every level to 32767.
            double pixel = Math.Pow((127.0 + contrast) / 127.0, 2);

			double value = 0;

			//Calculate new color values with both brightness and contrast
			for (int i = 0; i < gammaArray.Length; i++)
			{
				// Each gamma level is offset by brightness, centred on 0.5, scaled by the contrast
				// factor and expanded to 0..65535. With neutral settings and gamma 1, level 128
				// gives 0.50196 × 65535 ≈ 32896, and level 255 gives 65535.
				value = ((((gammaArray[i] + brightness) / 255.0 - 0.5) * pixel + 0.5) * 65535.0);

				if (value > 65535) value = 65535;
				else if (value < 0) value = 0;

				lut[i] = (ushort)value;
			}

			for (int j = 0; j < 256; j++)
			{
				if (j != 255)
				{
					nGammaTable[j] = (uint)(lut[j] + (lut[j + 1] << 16));
					nGammaTable[j + 256] = (uint)(lut[j] + (lut[j + 1] << 16));
					nGammaTable[j + 512] = (uint)(lut[j] + (lut[j + 1] << 16));
				}
				else
				{ // 마지막값은 ...다음값이 없으니까...쩝..
					// Entry 255 has no following level, so its high half repeats lut[255].
					nGammaTable[j] = (uint)(lut[j] + (lut[j] << 16));
					nGammaTable[j + 256] = (uint)(lut[j] + (lut[j] << 16));
					nGammaTable[j + 512] = (uint)(lut[j] + (lut[j] << 16));
				}
			}
		}

		/// <summary>
		/// Builds a 256-level gamma curve. The first loop stretches the range between shadowValue
		/// and highlightValue; with these fixed at 0 and 255 it maps each level to itself, give or
		/// take floating-point rounding. The second loop then applies the power 1/color.
		/// </summary>
		private byte[] CreateFullRangeGammaArray(double color)
		{
			byte[] gammaArray;
			byte shadowValue = 0;
			byte highlightValue = 255;

			//Initialize gamma array
			byte[] pixels = new byte[256];
			int i;
			for (i = 0; i < 256; i++)
			{
				if (i < shadowValue) pixels[i] = 0;
				else if (i > highlightValue) pixels[i] = 255;
				else pixels[i] = (byte)(((i - shadowValue) / (double)(highlightValue - shadowValue)) * 255);
			}

			gammaArray = new byte[256];
			for (i = 0; i < pixels.Length; i++)
			{
				// The curve is 255·(p/255)^(1/color), rounded and capped at 255. Gamma 1 leaves
				// levels unchanged, and gamma 2.2 lifts level 128 to 186, so values above 1
				// brighten the midtones.
				gammaArray[i] = (byte)(Math.Min(255, (int)((255.0 * Math.Pow(pixels[i] / 255.0, 1.0 / color)) + 0.5)));
			}

			return gammaArray;
		}
    }
}
