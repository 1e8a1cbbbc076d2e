/*
 * Pixel-level operations on System.Drawing bitmaps: 3x3 convolution filters (a two-kernel gradient
 * filter, Gaussian and mean blurs, a single-pass unsharp mask), a byte-wise difference blend,
 * wrappers that pass bitmap pixels to native routines for page orientation, punch-hole removal and
 * denoising, and a side-by-side merge. Each convolution method locks the source as 24bpp and
 * slides the kernel over every pixel except a border as wide as the kernel's half-width. It then
 * scales the sum by factor plus bias, clamps it to 0..255 and writes into a new 24bpp bitmap.
 * Several of these methods dispose the bitmaps they are given, so the caller hands ownership over.
 * Orientation runs GetOrientation, which packs the image into 1-bit rows for the native call, then
 * RotateImage turns that same bitmap in place. The punch-hole and denoise wrappers lock the bitmap
 * in its own format, describe it in an IP_MAT, and let the native call work directly on the locked
 * pixels.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace ScannerImage
{
    partial class ImageProcess
    {
        #region ConvolotionBlur



        /// <summary>
        /// 3x3 Gaussian Blur Filter Sinyal Keluaran
        /// G(x,y)=I(x-1,y-1)*1+I(x-1,y)*2+I(x-1,y+1)*1+I(x+1,y-1)*1+I(x+1,y)*2
        /// +I(x+1,y+1)*1+I(x,y-1)*2+I(x,y)*4+I(x,y+1)*2/16;
        /// </summary>
        public static double[,] GaussianBlur3x3
        {
            get
            {
                // A new array is built on every get, so a caller may change the returned kernel
                // without affecting later callers. The weights sum to 16, so a blur that keeps
                // brightness needs a factor of 1/16.
                return new double[,]
                {
                {1, 2, 1},
                {2, 4, 2},
                {1, 2, 1}
                };
            }
        }


        /// <summary>
        /// Edge-style filter: convolves each channel with the two kernels from Prewitt3x3Horizontal
        /// and Prewitt3x3Vertical and writes the gradient magnitude per channel. It works on a
        /// managed copy of the pixels. The source bitmap is disposed before returning, so the
        /// caller must not use it afterwards.
        /// </summary>
        public Bitmap ConvolutionFilter(Bitmap sourceBitmap, bool grayscale = false)
        {
            // Both matrices are read with indices 0..2 in each dimension because filterOffset
            // below is fixed at 1, so they must be at least 3x3.
            double[,] filterMatrixX = Prewitt3x3Horizontal;
            double[,] filterMatrixY = Prewitt3x3Vertical;

            BitmapData inBitmapData = sourceBitmap.LockBits
                    (new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                    ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            // The stride covers the padded row length, so both buffers hold whole 24bpp rows.
            // outPixelBuffer starts all zero, and the loops never write border pixels, so the
            // result has a black one-pixel frame.
            byte[] inPixelBuffer = new byte[inBitmapData.Stride * inBitmapData.Height];
            byte[] outPixelBuffer = new byte[inBitmapData.Stride * inBitmapData.Height];

            Marshal.Copy(inBitmapData.Scan0, inPixelBuffer, 0, inPixelBuffer.Length);

            // Unlocking right after the copy is possible because every later step reads only
            // inPixelBuffer and not the bitmap memory.
            sourceBitmap.UnlockBits(inBitmapData);
            //Convert image to grayscale -> grayscale = nilai rata rata RGB -> 
            if (grayscale == true)
            {
                float blue = 0;
                // Walks each row in steps of 3 up to Width*3, so the row padding is skipped and
                // the triplets stay on pixel boundaries.
                for (int y = 0; y < inBitmapData.Height; y++)
                for (int k = y * inBitmapData.Stride; k < y * inBitmapData.Stride + inBitmapData.Width * 3; k += 3)
                {
                    // Weighted sum of the blue, green and red bytes. For example, B=100, G=200,
                    // R=50 gives 11 + 118 + 15 = 144, and the cast truncates any fraction. The
                    // same value is then written to all three channels, so the gradients below
                    // come out equal per channel.
                    blue = inPixelBuffer[k] * .11f;
                    blue += inPixelBuffer[k + 1] * .59f;
                    blue += inPixelBuffer[k + 2] * .30f;

                    inPixelBuffer[k] = (byte)blue;
                    inPixelBuffer[k + 1] = inPixelBuffer[k];
                    inPixelBuffer[k + 2] = inPixelBuffer[k];

                }
            }
            double blueGradientX = 0.0;
            double greenGradientX = 0.0;
            double redGradientX = 0.0;

            double blueGradientY = 0.0;
            double greenGradientY = 0.0;
            double redGradientY = 0.0;

            double blueTotal = 0.0;
            double greenTotal = 0.0;
            double redTotal = 0.0;

            // A fixed offset of 1 means a 3x3 window. The outer loops start at 1 and stop at
            // size-2, so every neighbour read stays inside the image. For a width or height under
            // 3 the loops do not run, and the result is entirely zero.
            int filterOffset = 1;
            int calcOffset = 0;
            int byteOffset = 0;


            for (int offsetY = filterOffset; offsetY < sourceBitmap.Height - filterOffset; offsetY++)
            {
                for (int offsetX = filterOffset; offsetX < sourceBitmap.Width - filterOffset; offsetX++)
                {
                    //init color total
                    blueTotal = 0.0;
                    greenTotal = 0.0;
                    redTotal = 0.0;

                    //init matrix X
                    blueGradientX = 0.0;
                    greenGradientX = 0.0;
                    redGradientX = 0.0;

                    //init matrix Y
                    blueGradientY = 0.0;
                    greenGradientY = 0.0;
                    redGradientY = 0.0;

                    // Byte index of the centre pixel. With stride 300, x=5 and y=2, it is 2*300 +
                    // 5*3 = 615, which is the blue byte; green and red follow at +1 and +2.
                    byteOffset = offsetY * inBitmapData.Stride + offsetX * 3;

                    //Looping matrix 3x3
                    for (int filterY = -filterOffset; filterY <= filterOffset; filterY++)
                    {
                        for (int filterX = -filterOffset; filterX <= filterOffset; filterX++)
                        {
                            // Steps one pixel (3 bytes) sideways per filterX and one row (stride
                            // bytes) per filterY. Adding filterOffset maps -1..1 to matrix indices
                            // 0..2.
                            calcOffset = byteOffset + (filterX * 3) + (filterY * inBitmapData.Stride);

                            blueGradientX += (double)(inPixelBuffer[calcOffset]) *
                            filterMatrixX[filterY + filterOffset, filterX + filterOffset];

                            greenGradientX += (double)(inPixelBuffer[calcOffset + 1]) *
                                    filterMatrixX[filterY + filterOffset, filterX + filterOffset];

                            redGradientX += (double)(inPixelBuffer[calcOffset + 2]) *
                                    filterMatrixX[filterY + filterOffset, filterX + filterOffset];

                            blueGradientY += (double)(inPixelBuffer[calcOffset]) *
                                    filterMatrixY[filterY + filterOffset, filterX + filterOffset];

                            greenGradientY += (double)(inPixelBuffer[calcOffset + 1]) *
                                    filterMatrixY[filterY + filterOffset, filterX + filterOffset];

                            redGradientY += (double)(inPixelBuffer[calcOffset + 2]) *
                                    filterMatrixY[filterY + filterOffset, filterX + filterOffset];

                        }
                    }

                    // Gradient = sqrt( Gx^2 + Gy^2 )
                    blueTotal = Math.Sqrt(blueGradientX * blueGradientX + blueGradientY * blueGradientY);

                    greenTotal = Math.Sqrt(greenGradientX * greenGradientX + greenGradientY * greenGradientY);

                    redTotal = Math.Sqrt(redGradientX * redGradientX + redGradientY * redGradientY);

                    // Magnitudes are capped so they fit a byte. For example, Gx=30 and Gy=40 give
                    // 50 and are kept, while Gx=300 and Gy=400 give 500 and become 255.
                    if (blueTotal > 255)
                    { blueTotal = 255; }
                    else if (blueTotal < 0)
                    { blueTotal = 0; }

                    if (greenTotal > 255)
                    { greenTotal = 255; }
                    else if (greenTotal < 0)
                    { greenTotal = 0; }

                    if (redTotal > 255)
                    { redTotal = 255; }
                    else if (redTotal < 0)
                    { redTotal = 0; }

                    // Format24bppRgb stores each pixel as blue, green, red in memory, so offsets
                    // 0, 1 and 2 line up with the channel names.
                    outPixelBuffer[byteOffset] = (byte)(blueTotal);
                    outPixelBuffer[byteOffset + 1] = (byte)(greenTotal);
                    outPixelBuffer[byteOffset + 2] = (byte)(redTotal);
                }
            }

            // The result is created and locked as 24bpp, matching the layout of the output buffer.
            Bitmap resultImage = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format24bppRgb);

            BitmapData resultData = resultImage.LockBits(new Rectangle(0, 0,
                                                resultImage.Width, resultImage.Height),
                                                ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            // The output buffer was sized from the source's 24bpp stride. The result has the same
            // width and format, so its row layout matches and a single bulk copy places every row
            // correctly.
            Marshal.Copy(outPixelBuffer, 0, resultData.Scan0, outPixelBuffer.Length);
            resultImage.UnlockBits(resultData);

            // The source is disposed here, so the caller owns only the returned bitmap.
            sourceBitmap.Dispose();
            return resultImage;
        }

        /// <summary>
        /// Gets a 3x3 Mean Filter
        /// </summary>
        public static double[,] Mean3x3
        {
            get
            {
                // A new array is built on every get. All nine weights are 1, so the raw sum is
                // nine times the neighbourhood mean; a factor of 1/9 is needed for a true average.
                return new double[,]
                {
                        { 1, 1, 1},
                        { 1, 1, 1},
                        { 1, 1, 1},
                };
            }
        }


        /// <summary>
        /// Blurs with the GaussianBlur3x3 kernel on a managed copy of the pixels. With the default
        /// factor of 1, a flat region of value 100 sums to 1600 and is clamped to 255, while a
        /// factor of 0.0625 returns it to 100. The source is disposed before returning.
        /// </summary>
        public Bitmap ConvolutionFilterForGussianBlur(Bitmap sourceBitmap, double factor = 1, int bias = 0)
        {
            BitmapData inBitmapData = sourceBitmap.LockBits
                    (new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                    ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            // Reading the property yields a private copy, so the kernel can be indexed freely
            // inside the loops.
            double[,] filterMatrix = GaussianBlur3x3;

            byte[] inPixelBuffer = new byte[inBitmapData.Stride * inBitmapData.Height];
            byte[] outPixelBuffer = new byte[inBitmapData.Stride * inBitmapData.Height];

            Marshal.Copy(inBitmapData.Scan0, inPixelBuffer, 0, inPixelBuffer.Length);

            sourceBitmap.UnlockBits(inBitmapData);

            double blue = 0.0;
            double green = 0.0;
            double red = 0.0;

            int filterWidth = filterMatrix.GetLength(1);
            int filterHeight = filterMatrix.GetLength(0);

            // Half the kernel width: (3 - 1) / 2 = 1. This sets both the border that is skipped
            // and the range of the inner loops.
            int filterOffset = (filterWidth - 1) / 2;
            int calcOffset = 0;

            int byteOffset = 0;

            for (int offsetY = filterOffset; offsetY < sourceBitmap.Height - filterOffset; offsetY++)
            {
                for (int offsetX = filterOffset; offsetX < sourceBitmap.Width - filterOffset; offsetX++)
                {
                    blue = 0;
                    green = 0;
                    red = 0;

                    byteOffset = offsetY * inBitmapData.Stride + offsetX * 3;

                    for (int filterY = -filterOffset; filterY <= filterOffset; filterY++)
                    {
                        for (int filterX = -filterOffset; filterX <= filterOffset; filterX++)
                        {
                            calcOffset = byteOffset + (filterX * 3) + (filterY * inBitmapData.Stride);

                            blue += (double)(inPixelBuffer[calcOffset]) *
                            filterMatrix[filterY + filterOffset, filterX + filterOffset];

                            green += (double)(inPixelBuffer[calcOffset + 1]) *
                                    filterMatrix[filterY + filterOffset, filterX + filterOffset];

                            red += (double)(inPixelBuffer[calcOffset + 2]) *
                                    filterMatrix[filterY + filterOffset, filterX + filterOffset];
                        }
                    }

                    // Factor scales the weighted sum and bias shifts it. With factor 0.0625 and
                    // bias 10, a sum of 1600 becomes 100 + 10 = 110.
                    blue = factor * blue + bias;
                    green = factor * green + bias;
                    red = factor * red + bias;

                    // Clamping keeps the value inside 0..255 so the byte cast below does not wrap
                    // around.
                    blue = (blue > 255 ? 255 : (blue < 0 ? 0 : blue));
                    green = (green > 255 ? 255 : (green < 0 ? 0 : green));
                    red = (red > 255 ? 255 : (red < 0 ? 0 : red));

                    outPixelBuffer[byteOffset] = (byte)(blue);
                    outPixelBuffer[byteOffset + 1] = (byte)(green);
                    outPixelBuffer[byteOffset + 2] = (byte)(red);
                }
            }

            Bitmap resultImage = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format24bppRgb);

            BitmapData resultData = resultImage.LockBits(new Rectangle(0, 0,
                                                resultImage.Width, resultImage.Height),
                                                ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            Marshal.Copy(outPixelBuffer, 0, resultData.Scan0, outPixelBuffer.Length);
            resultImage.UnlockBits(resultData);

            // Ownership of the source ends here; only resultImage remains valid for the caller.
            sourceBitmap.Dispose();
            return resultImage;
        }


        /// <summary>
        /// Applies Mean 3x3 Filter to an image.
        /// </summary>
        /// <param name="factor">The averaging factor.</param>
        /// <param name="bias">The averaging bias.</param>
        public unsafe Bitmap ConvolutionFilterForMean3x3Blur(Bitmap sourceBitmap, double factor = 1, int bias = 0)
        {
            //Lock existing image for read process
            BitmapData inputBD = sourceBitmap.LockBits(
                new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            // Mean blur that reads and writes the locked bitmap memory through pointers instead of
            // managed copies. Both bitmaps stay locked until the loops finish. Border pixels of
            // the new bitmap are never written by the loops.
            double[,] filterMatrix = Mean3x3;

            Bitmap filteredBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format24bppRgb);
            BitmapData filteredBitmapData = filteredBitmap.LockBits(new Rectangle(0, 0, filteredBitmap.Width, filteredBitmap.Height),
                                                ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            double blue = 0.0;
            double green = 0.0;
            double red = 0.0;

            int filterWidth = filterMatrix.GetLength(1);
            int filterHeight = filterMatrix.GetLength(0);

            int filterOffset = (filterWidth - 1) / 2;
            int calcOffset = 0;

            int byteOffset = 0;

            // The input stride is also used to address the output; both are 24bpp of the same
            // width, so their row layouts match.
            int stride = inputBD.Stride;
            int width = sourceBitmap.Width;
            int height = sourceBitmap.Height;

            // The pointers are valid only while both bitmaps are locked, which is why the unlocks
            // come after the loops.
            byte* inputPixel = (byte*)inputBD.Scan0;
            byte* outputPixel = (byte*)filteredBitmapData.Scan0;
            for (int offsetY = filterOffset; offsetY < height - filterOffset; offsetY++)
            {
                for (int offsetX = filterOffset; offsetX < width - filterOffset; offsetX++)
                {
                    blue = 0;
                    green = 0;
                    red = 0;

                    byteOffset = offsetY * stride + offsetX * 3;

                    for (int filterY = -filterOffset; filterY <= filterOffset; filterY++)
                    {
                        for (int filterX = -filterOffset; filterX <= filterOffset; filterX++)
                        {
                            calcOffset = byteOffset + (filterX * 3) + (filterY * stride);

                            blue += inputPixel[calcOffset] * filterMatrix[filterY + filterOffset, filterX + filterOffset];

                            green += inputPixel[calcOffset + 1] * filterMatrix[filterY + filterOffset, filterX + filterOffset];

                            red += inputPixel[calcOffset + 2] * filterMatrix[filterY + filterOffset, filterX + filterOffset];
                        }
                    }

                    // With factor 1/9 and bias 0, nine neighbours of value 90 sum to 810 and give
                    // back 90. With the default factor of 1, the same sum is clamped to 255.
                    blue = factor * blue + bias;
                    green = factor * green + bias;
                    red = factor * red + bias;

                    blue = (blue > 255 ? 255 : (blue < 0 ? 0 : blue));
                    green = (green > 255 ? 255 : (green < 0 ? 0 : green));
                    red = (red > 255 ? 255 : (red < 0 ? 0 : red));

                    outputPixel[byteOffset] = (byte)(blue);
                    outputPixel[byteOffset + 1] = (byte)(green);
                    outputPixel[byteOffset + 2] = (byte)(red);
                }
            }

            sourceBitmap.UnlockBits(inputBD);
            filteredBitmap.UnlockBits(filteredBitmapData);

            // The source is disposed after unlocking, so the caller keeps only filteredBitmap.
            sourceBitmap.Dispose();
            return filteredBitmap;
        }
        #endregion ConvolotionBlur

        #region UnsharpMask

        /// <summary>
        /// Gets a 3x3 Gaussian Filter.
        /// </summary>
        /// <value>
        /// The <c>Gaussian 3x3 Filter</c> is:
        /// { 1, 2, 1},
        /// { 2, 4, 2},
        /// { 1, 2, 1},
        /// </value>
        public static double[,] Gaussian3x3
        {
            get
            {
                // A new array on every get, with weights summing to 16. UnsharpGaussian3x3 passes
                // 0.0625 (1/16) as the scale for this kernel.
                return new double[,]
                {
                        { 1, 2, 1},
                        { 2, 4, 2},
                        { 1, 2, 1},
                };
            }
        }

        /// <summary>
        /// Sharpens by blurring with Gaussian3x3 scaled by 1/16 and pushing each pixel away from
        /// its blurred value by factor. A larger factor gives stronger sharpening. The source is
        /// handed to UnsharpMaskOneStep, which disposes it on success.
        /// </summary>
        public Bitmap UnsharpGaussian3x3(Bitmap sourceBitmap,float factor = 1)
        {
            Bitmap resultImage = UnsharpMaskOneStep(sourceBitmap, Gaussian3x3, 0.0625,factor);

            return resultImage;
        }

        #endregion UnsharpMask

        /// <summary>
        /// Applies a convolution filter.
        /// </summary>
        /// <param name="factor">The averaging factor.</param>
        /// <param name="bias">The averaging bias.</param>
        /// 
        private static unsafe Bitmap ConvolutionFilter(Bitmap sourceBitmap, double[,] filterMatrix,
                                                      double factor = 1, int bias = 0, bool grayscale = false)
        {
            //Lock existing image for read process
            BitmapData inputBD = sourceBitmap.LockBits(
                new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            //Create image resulted
            Bitmap filteredBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format24bppRgb);

            //Create lock bit
            BitmapData filteredBitmapData = filteredBitmap.LockBits(
                new Rectangle(0, 0, filteredBitmap.Width, filteredBitmap.Height),
                ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            // use image to 8 bit word
            byte* inputPixel = (byte*)inputBD.Scan0;
            // Both pointers address locked bitmap memory and are used only until the UnlockBits
            // calls at the end.
            byte* outputPixel = (byte*)filteredBitmapData.Scan0;
            int stride = inputBD.Stride;
            int width = sourceBitmap.Width;
            int height = sourceBitmap.Height;
            // Total locked bytes, stride times height; the grayscale loop below uses this as its
            // bound.
            int maximmumBytes = inputBD.Stride * inputBD.Height;

            //Convert image to grayscale -> grayscale = nilai rata rata RGB ->
            if (grayscale == true)
            {
                float RGB = 0;
                for (int k = 0; k + 3 < maximmumBytes; k += 3)
                {
                    // Weighted grey value from blue, green and red, copied into all three
                    // channels.
                    RGB = inputPixel[k] * .11f;
                    RGB += inputPixel[k + 1] * .59f;
                    RGB += inputPixel[k + 2] * .30f;

                    inputPixel[k] = (byte)RGB;
                    inputPixel[k + 1] = inputPixel[k];
                    inputPixel[k + 2] = inputPixel[k];

                }
            }
            double blue = 0.0;
            double green = 0.0;
            double red = 0.0;

            int filterWidth = filterMatrix.GetLength(1);
            int filterHeight = filterMatrix.GetLength(0);
            // Half-width of the supplied kernel. A 5x5 matrix gives 2, which skips a two-pixel
            // border and reads a 5x5 window. The row count is not used, so the kernel is treated
            // as square.
            int filterOffset = (filterWidth - 1) / 2;

            int calcOffset = 0;
            int byteOffset = 0;

            for (int offsetY = filterOffset; offsetY < height - filterOffset; offsetY++)
            {
                for (int offsetX = filterOffset; offsetX < width - filterOffset; offsetX++)
                {
                    blue = 0.0;
                    green = 0.0;
                    red = 0.0;

                    byteOffset = offsetY * stride + offsetX * 3;

                    for (int filterY = -filterOffset; filterY <= filterOffset; filterY++)
                    {
                        for (int filterX = -filterOffset; filterX <= filterOffset; filterX++)
                        {
                            calcOffset = byteOffset + (filterX * 3) + (filterY * stride);

                            blue += inputPixel[calcOffset] * filterMatrix[filterY + filterOffset, filterX + filterOffset];

                            green += inputPixel[calcOffset + 1] * filterMatrix[filterY + filterOffset, filterX + filterOffset];

                            red += inputPixel[calcOffset + 2] * filterMatrix[filterY + filterOffset, filterX + filterOffset];
                        }
                    }

                    // Factor and bias are applied after the full window sum, before clamping. For
                    // example, a sum of 400 with factor 0.5 and bias -20 gives 180.
                    blue = factor * blue + bias;
                    green = factor * green + bias;
                    red = factor * red + bias;

                    if (blue > 255)
                    { blue = 255; }
                    else if (blue < 0)
                    { blue = 0; }

                    if (green > 255)
                    { green = 255; }
                    else if (green < 0)
                    { green = 0; }

                    if (red > 255)
                    { red = 255; }
                    else if (red < 0)
                    { red = 0; }

                    outputPixel[byteOffset] = (byte)(blue);
                    outputPixel[byteOffset + 1] = (byte)(green);
                    outputPixel[byteOffset + 2] = (byte)(red);
                }
            }

            //Unlocking all image data space
            sourceBitmap.UnlockBits(inputBD);
            // Unlike the public filters, this method leaves the source undisposed, so the caller
            // still owns both bitmaps.
            filteredBitmap.UnlockBits(filteredBitmapData);

            //Return modified image
            return filteredBitmap;
        }


        /// <summary>
        /// Adds the factor-weighted difference between two images to the first image.
        /// </summary>
        /// <param name="factor">The weight of the difference.</param>
        private static unsafe Bitmap SubtractAddFactorImage(Bitmap subtractFrom, Bitmap subtractValue, float factor = 1)
        {
            //Lock existing image for read process
            BitmapData subtractBD = subtractFrom.LockBits(
                new Rectangle(0, 0, subtractFrom.Width, subtractFrom.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            //Create new image
            Bitmap resultingImage = new Bitmap(subtractFrom.Width, subtractFrom.Height, PixelFormat.Format24bppRgb);

            //Some data are locked and ready to be modified
            BitmapData resultingBD = resultingImage.LockBits(
                new Rectangle(0, 0, resultingImage.Width, resultingImage.Height),
                ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            //Lock the image to subtract
            BitmapData subtractValueBD = subtractValue.LockBits(
                new Rectangle(0, 0, subtractValue.Width, subtractValue.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            //R = R + (R - R')x
            //G = G + (G - G')x
            //B = B + (B - B')x

            //initial byte point
            double blue = 0.0;
            double green = 0.0;
            double red = 0.0;

            // All three buffers share the 24bpp format. resultingImage has subtractFrom's size, so
            // totalSize also bounds reads from inputPixel, and maximmumBytes bounds reads from
            // subtractPixel.
            byte* inputPixel = (byte*)subtractBD.Scan0;
            byte* subtractPixel = (byte*)subtractValueBD.Scan0;
            byte* outputPixel = (byte*)resultingBD.Scan0;

            //Copy maximum bytte
            int maximmumBytes = subtractValueBD.Stride * subtractValueBD.Height;

            //Total size pixel image
            int totalSize = resultingBD.Stride * resultingBD.Height;

            //Loop image -> 3 -> r g b
            for (int i = 0; i + 3 < totalSize && i + 3 < maximmumBytes; i += 3)
            {
                // Each byte gets the same formula: value + (value - other) * factor. With 200 and
                // 180 at factor 1.5, the result is 200 + 30 = 230. Because the formula is
                // identical for every byte, the channel names do not affect the result.
                blue = inputPixel[i] + ((inputPixel[i] - subtractPixel[i]) * factor);
                green = inputPixel[i + 1] + ((inputPixel[i + 1] - subtractPixel[i + 1]) * factor);
                red = inputPixel[i + 2] + ((inputPixel[i + 2] - subtractPixel[i + 2]) * factor);

                // Negative results happen when the second image is brighter and factor is large
                // enough. They are clamped to 0, and results above 255 are clamped to 255.
                blue = (blue < 0 ? 0 : (blue > 255 ? 255 : blue));
                green = (green < 0 ? 0 : (green > 255 ? 255 : green));
                red = (red < 0 ? 0 : (red > 255 ? 255 : red));

                outputPixel[i] = (byte)(blue);
                outputPixel[i + 1] = (byte)(green);
                outputPixel[i + 2] = (byte)(red);
            }

            //Unlocking object image
            resultingImage.UnlockBits(resultingBD);
            subtractFrom.UnlockBits(subtractBD);
            subtractValue.UnlockBits(subtractValueBD);

            //destroying object image to clean
            subtractFrom.Dispose();
            // Both inputs are disposed here, so the caller must not use either one afterwards;
            // only the returned image stays valid.
            subtractValue.Dispose();

            //Calling garbage collector the clean the resource spaces etc
            GC.Collect();

            //Return resulting image
            return resultingImage;
        }


        /// <summary>
        /// Single-pass unsharp mask. For each interior pixel it computes the kernel sum, scales it
        /// by factor1 plus bias, and clamps it into a blurred value. The output is then original +
        /// (original - blurred) * factor2, clamped again. On success the source is disposed and a
        /// new bitmap is returned. On any exception the source itself is returned.
        /// </summary>
        private static unsafe Bitmap UnsharpMaskOneStep(Bitmap sourceBitmap, double[,] filterMatrix,
                                                        double factor1=1.0, float factor2=1, int bias = 0, bool grayscale = false)
        {
            // On any exception the catch unlocks the source, releases the output and returns the
            // source unfiltered.
            BitmapData inputBD = null;
            // Declared outside the try so the catch can see what was locked or created before the
            // failure.
            Bitmap filteredBitmap = null;
            try
            {
                //Lock existing image for read process
                inputBD = sourceBitmap.LockBits(
                    new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                    ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                //Create image resulted
                filteredBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format24bppRgb);

                //Create lock bit
                BitmapData filteredBitmapData = filteredBitmap.LockBits(
                    new Rectangle(0, 0, filteredBitmap.Width, filteredBitmap.Height),
                    ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

                // use image to 8 bit word
                byte* inputPixel = (byte*)inputBD.Scan0;
                byte* outputPixel = (byte*)filteredBitmapData.Scan0;
                int stride = inputBD.Stride;
                int width = sourceBitmap.Width;
                int height = sourceBitmap.Height;
                // Used as the bound of the grayscale loop.
                int maximmumBytes = inputBD.Stride * inputBD.Height;

                //Convert image to grayscale -> grayscale = nilai rata rata RGB ->
                if (grayscale == true)
                {
                    float RGB = 0;
                    for (int k = 0; k + 3 < maximmumBytes; k += 3)
                    {
                        RGB = inputPixel[k] * .11f;
                        RGB += inputPixel[k + 1] * .59f;
                        RGB += inputPixel[k + 2] * .30f;

                        inputPixel[k] = (byte)RGB;
                        inputPixel[k + 1] = inputPixel[k];
                        inputPixel[k + 2] = inputPixel[k];

                    }
                }
                double blue = 0.0;
                double green = 0.0;
                double red = 0.0;

                // Half-width of the kernel. For Gaussian3x3 it is 1, so the first and last rows
                // and columns are not written.
                int filterWidth = filterMatrix.GetLength(1);
                int filterHeight = filterMatrix.GetLength(0);
                int filterOffset = (filterWidth - 1) / 2;

                int calcOffset = 0;
                int byteOffset = 0;

                for (int offsetY = filterOffset; offsetY < height - filterOffset; offsetY++)
                {
                    for (int offsetX = filterOffset; offsetX < width - filterOffset; offsetX++)
                    {
                        blue = 0.0;
                        green = 0.0;
                        red = 0.0;

                        byteOffset = offsetY * stride + offsetX * 3;

                        for (int filterY = -filterOffset; filterY <= filterOffset; filterY++)
                        {
                            for (int filterX = -filterOffset; filterX <= filterOffset; filterX++)
                            {
                                calcOffset = byteOffset + (filterX * 3) + (filterY * stride);

                                blue += inputPixel[calcOffset] * filterMatrix[filterY + filterOffset, filterX + filterOffset];

                                green += inputPixel[calcOffset + 1] * filterMatrix[filterY + filterOffset, filterX + filterOffset];

                                red += inputPixel[calcOffset + 2] * filterMatrix[filterY + filterOffset, filterX + filterOffset];
                            }
                        }

                        // Worked example with Gaussian3x3 and factor1 0.0625: a centre of 120 with
                        // all eight neighbours at 100 sums to 4*120 + 12*100 = 1680, which scales
                        // to 105.
                        blue = factor1 * blue + bias;
                        green = factor1 * green + bias;
                        red = factor1 * red + bias;

                        if (blue > 255)
                        { blue = 255; }
                        else if (blue < 0)
                        { blue = 0; }

                        if (green > 255)
                        { green = 255; }
                        else if (green < 0)
                        { green = 0; }

                        if (red > 255)
                        { red = 255; }
                        else if (red < 0)
                        { red = 0; }

                        //original pixel += (original pixel - blur piksel) * factor
                        blue = inputPixel[byteOffset] + ((inputPixel[byteOffset] - blue) * factor2);
                        // Continuing the example with factor2 1: 120 + (120 - 105) * 1 = 135, so
                        // the pixel moves away from its blurred value. Where the centre equals the
                        // blur, it is unchanged.
                        green = inputPixel[byteOffset + 1] + ((inputPixel[byteOffset + 1] - green) * factor2);
                        red = inputPixel[byteOffset + 2] + ((inputPixel[byteOffset + 2] - red) * factor2);

                        // The second clamp is needed because the sharpening step can overshoot in
                        // both directions. For example, 250 + (250 - 200) * 1 = 300 becomes 255.
                        if (blue > 255)
                        { blue = 255; }
                        else if (blue < 0)
                        { blue = 0; }

                        if (green > 255)
                        { green = 255; }
                        else if (green < 0)
                        { green = 0; }

                        if (red > 255)
                        { red = 255; }
                        else if (red < 0)
                        { red = 0; }

                        outputPixel[byteOffset] = (byte)(blue);
                        outputPixel[byteOffset + 1] = (byte)(green);
                        outputPixel[byteOffset + 2] = (byte)(red);
                    }
                }

                //Unlocking all image data space
                sourceBitmap.UnlockBits(inputBD);
                // The source is unlocked before it is disposed, and from here on only
                // filteredBitmap belongs to the caller.
                sourceBitmap.Dispose();

                filteredBitmap.UnlockBits(filteredBitmapData);

                //Return modified image
                return filteredBitmap;
            }
            catch (Exception e)
            {
                // The catch unlocks the source only if the lock succeeded, and disposes any partly
                // built output. It returns the still-valid source, so on failure the caller gets
                // its own bitmap back unfiltered.
                Debug.WriteLine(e.Message);
                if (inputBD != null) sourceBitmap.UnlockBits(inputBD);
                filteredBitmap?.Dispose();
                return sourceBitmap;
            }
        }

        #region AutoRotation

        // auto rotation
        private void AutoRotationInit(int nLanguage)
        {
            // Passes the application's base directory to nsInitDocumentOrientation, then sets the
            // language with nsSetDocumentLanguage, in that order. AutoRotationEnd makes the
            // matching nsTermDocumentOrientation call.
            Debug.WriteLine("Image Process => AutoRotationInit  nLang = "+nLanguage);
            
            // get app folder path
            string strPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
            // init library
            nsInitDocumentOrientation(strPath);
            // set language
            nsSetDocumentLanguage(nLanguage);
        }

        /// <summary>
        /// Asks the native routine for an orientation code and rotates the bitmap by that code. The
        /// rotation happens in place, so the returned bitmap is the same object as srcBmp.
        /// </summary>
        public Bitmap AutoRotation(System.Drawing.Bitmap srcBmp)
        {
            int nOrientationResult = this.GetOrientation(srcBmp);
            // Codes other than 1, 2 and 3, including the initial -1 if the native call leaves it
            // unchanged, return the bitmap untouched.
            Bitmap mBmp = RotateImage(srcBmp, nOrientationResult);
            return mBmp;

        }

        private int GetOrientation(System.Drawing.Bitmap srcBmp)
        {
            int width = srcBmp.Width;
            int height = srcBmp.Height;
            // The horizontal resolution is truncated to a short. For example, 299.9 becomes 299.
            short sDPI = (short)srcBmp.HorizontalResolution;
            // Row size of the packed 1-bit image, rounded up to a multiple of 4 bytes. For width
            // 100: (131 >> 5) = 4, and 4 << 2 = 16 bytes, which is 128 bits with 28 bits of
            // padding.
            int nBytesOfRow = (((srcBmp.Width + 31) >> 5) << 2);
            // These are filled through ref by the native call. nOrientation keeps -1 if the call
            // does not set it.
            int nOrientation = -1;
            bool bIsFlipped = true;

            // The native call receives packed 1-bit rows whose width matches nBytesOfRow, since
            // ConvertBitmap1Bit uses the same rounding.
            byte[] resultByte = ConvertBitmap1Bit(srcBmp);

            // For a byte array this size equals the array length, because each element takes one
            // byte.
            int nSize = Marshal.SizeOf(resultByte[0]) * resultByte.Length;
            IntPtr pnt = Marshal.AllocHGlobal(nSize);
            try
            {
                Marshal.Copy(resultByte, 0, pnt, resultByte.Length);

                // The native routine reads from unmanaged memory, so the managed array is copied
                // into an HGlobal block first.
                nsGetDocumentOrientation(pnt, width, height, nBytesOfRow, sDPI, ref nOrientation, ref bIsFlipped);
            }
            finally
            {
                // The block is freed in finally, so it is released even if the native call throws.
                Marshal.FreeHGlobal(pnt);
            }

            return nOrientation;
        }

        /// <summary>
        /// Counterpart of AutoRotationInit; it calls nsTermDocumentOrientation.
        /// </summary>
        private void AutoRotationEnd()
        {
            nsTermDocumentOrientation();
        }


        /// <summary>
        /// Thresholds the green channel of each pixel and packs the result into 1-bit rows, most
        /// significant bit first. Each row is padded to a multiple of 4 bytes. A set bit marks a
        /// pixel whose green value is below 128. The bitmap is unlocked in finally even if the copy
        /// fails.
        /// </summary>
        private byte[] ConvertBitmap1Bit(System.Drawing.Bitmap bitmap)
        {
            BitmapData bitmapData = null;
            byte[] cvBytes = null;
            // Bit masks indexed by pixel position within a byte. Pixel 0 takes the top bit (128)
            // and pixel 7 the lowest (1).
            byte[] msbBits = { 128, 64, 32, 16, 8, 4, 2, 1 };
            int threshold = 128;

            try
            {
                bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height)
                      , System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                // Bytes per packed output row, rounded up to whole 32-bit words. Width 33 gives
                // (64 >> 5) << 2 = 8 bytes.
                int skipBytes = ((bitmap.Width + 31) >> 5) << 2;
                int resultLength = bitmap.Height * skipBytes;

                // create result byte array
                cvBytes = new byte[resultLength];

                IntPtr scanline;    // Scan0
                int scanLineLength;   // WIDTH(BITS) * 3
                int height;
                byte[] scanLine;
                byte[] cvLine;
                byte[] result;

                height = bitmap.Height;
                // The stride includes the 24bpp row padding, so stepping by it reaches the next
                // row's first pixel.
                scanLineLength = bitmapData.Stride;

                result = cvBytes;

                scanline = bitmapData.Scan0;

                scanLine = new byte[scanLineLength];
                cvLine = new byte[skipBytes];

                for (int row = 0; row < height; ++row)
                {
                    // One full source row, padding included, is copied into a reusable managed
                    // buffer.
                    Marshal.Copy(scanline, scanLine, 0, scanLine.Length);
                    // The line buffer is reused for each row, so it is cleared before OR-ing bits
                    // in.
                    Array.Clear(cvLine, 0, skipBytes);

                    for (int i = 0; i < bitmap.Width; i++)
                    {
                        // Index i*3+1 is the green byte of pixel i, because 24bpp pixels are
                        // stored as blue, green, red.
                        if (scanLine[i * 3 + 1] < threshold)
                        {
                            // Pixel 10, for example, goes into byte 10/8 = 1 with mask msbBits[2]
                            // = 32.
                            cvLine[i / 8] |= msbBits[i % 8];
                        }
                    }

                    // Rows are placed back to back at skipBytes spacing, so row r starts at byte
                    // r*skipBytes.
                    Buffer.BlockCopy(cvLine, 0, result, skipBytes * row, skipBytes);

                    // Advances the unmanaged row pointer by one stride to the next source row.
                    scanline = scanline + scanLineLength;
                }
            }
            finally
            {
                if (bitmapData != null)
                {
                    bitmap.UnlockBits(bitmapData);
                }
            }

            return cvBytes;
        }

        /// <summary>
        /// Rotates srcBmp in place and returns the same instance. Code 1 turns it 180 degrees, 2
        /// turns it 90 degrees clockwise, 3 turns it 270 degrees clockwise, and any other code
        /// leaves it unchanged.
        /// </summary>
        public Bitmap RotateImage(System.Drawing.Bitmap srcBmp, int nRotateDirection)
        {
            switch (nRotateDirection)
            {
                case 1:
                    srcBmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case 2:
                    srcBmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;
                case 3:
                    srcBmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
                default:
                    break;
            }
            return srcBmp;
        }

        /// <summary>
        /// Expands packed 1-bit data into a 32bpp image and saves it at fileName with the extension
        /// changed to .jpg. A set bit becomes white (255) and a clear bit becomes black (0).
        /// </summary>
        public void SaveBitmap(string fileName, int width, int height, byte[] imageData)
        {
            byte[] msbBits = { 128, 64, 32, 16, 8, 4, 2, 1 };

            // Four bytes per pixel, with no row padding, because the stride passed below is
            // exactly width*4.
            byte[] data = new byte[width * height * 4];
            int k = 0; byte value;
            for (int i = 0; i < width * height; i++)
            {
                // The bit index runs continuously over width*height, so imageData is read as rows
                // packed with no padding between them. Pixel 13, for example, tests byte 1 against
                // mask 4.
                if ((imageData[i / 8] & msbBits[i % 8]) == 0)
                {
                    value = (byte)0;
                }
                else
                {
                    value = (byte)255;
                }
                data[k++] = value;
                data[k++] = value;
                data[k++] = value;
                // The fourth byte of each pixel is written as zero; Format32bppRgb does not use it
                // as alpha.
                data[k++] = 0x00;
            }
            unsafe
            {
                // The array is pinned because the Bitmap constructor below wraps the given memory
                // rather than owning it, so the buffer must stay in place for as long as the image
                // exists.
                fixed (byte* ptr = data)
                {
                    // The using block disposes the wrapping bitmap inside the fixed block, before
                    // the pin is released.
                    using (Bitmap image = new Bitmap(width, height, width * 4,
                        System.Drawing.Imaging.PixelFormat.Format32bppRgb, new IntPtr(ptr)))
                    {
                        image.Save(Path.ChangeExtension(fileName, ".jpg"));
                    }
                }
            }
        }
        #endregion AutoRotation

        #region PunchHolesDetection

        /// <summary>
        /// Image matrix passed to the native image processing library
        /// </summary>
        public struct IP_MAT
        {
            /// <summary>
            /// Passed by ref to the native calls. A C# struct is laid out sequentially by default,
            /// so the field order here is the layout the native side reads.
            /// </summary>
            public int bBitDepth;       // 1, 8, 24, or 32
            public int nChannel;        // 1, 3 or 4
            public int nBytesOfRow;     // byte alignment, must be multiple of 4;
            public int nRows;           // image height
            public int nCols;           // image width
            public IntPtr pData;         // array to store image data
            public int nDPI;            // DPI
        }

        /// <summary>
        /// Removes punch holes by letting the native routine modify the bitmap's pixels in place.
        /// It returns false when nsIPfeature does not return 42, when the bitmap is null, when the
        /// pixel format is not one of four accepted ones, or when the native call fails. In each of
        /// these cases the bitmap is left unlocked.
        /// </summary>
        public bool xRemovePunchHoles(System.Drawing.Bitmap pBitmap)
        {
            if (nsIPfeature() != 42) return false;
            if (pBitmap == null) return false;
            // Only 8bpp indexed, 24bpp RGB, and 32bpp ARGB or RGB pass. Every other format returns
            // false before anything is locked.
            if (pBitmap.PixelFormat != PixelFormat.Format8bppIndexed && pBitmap.PixelFormat != PixelFormat.Format24bppRgb &&
                pBitmap.PixelFormat != PixelFormat.Format32bppArgb && pBitmap.PixelFormat != PixelFormat.Format32bppRgb)
            {
                return false;
            }

            IP_MAT pmatInput = new IP_MAT();
            PixelFormat pf = pBitmap.PixelFormat;
            // The lock uses the bitmap's own format with ReadWrite access, so the native routine
            // sees the real pixel layout and its changes land in the bitmap.
            BitmapData imgInput = pBitmap.LockBits(new Rectangle(0, 0, pBitmap.Width, pBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, pBitmap.PixelFormat);
            // bBitDepth is 8 for every accepted format. Only nChannel changes with the format: 1
            // for indexed, 3 for 24bpp, and 4 for both 32bpp formats.
            pmatInput.bBitDepth = 8;
            if (pf == PixelFormat.Format8bppIndexed)
            {
                pmatInput.nChannel = 1;
            }
            else if (pf == PixelFormat.Format24bppRgb)
            {
                pmatInput.nChannel = 3;
            }
            else
            {
                pmatInput.nChannel = 4;
            }
            pmatInput.nRows = pBitmap.Height;
            pmatInput.nCols = pBitmap.Width;
            // The resolution is rounded to the nearest integer. For example, 299.7 + 0.5 = 300.2,
            // which truncates to 300.
            pmatInput.nDPI = (int)(pBitmap.HorizontalResolution + 0.5f);
            pmatInput.nBytesOfRow = imgInput.Stride;
            // Points at the locked pixel memory, which stays valid only until UnlockBits, so the
            // native call must finish before unlocking.
            pmatInput.pData = imgInput.Scan0;

            // The same struct is passed as both input and output, so the result is written over
            // the input pixels.
            if (!nsIPRemovePunchHoles(ref pmatInput, ref pmatInput))
            {
                pBitmap.UnlockBits(imgInput);
                return false;
            }

            pBitmap.UnlockBits(imgInput);

            return true;
        }

        /// <summary>
        /// Same conversion as ConvertBitmap1Bit. Green values below 128 set a bit, most significant
        /// bit first, and each row is padded to a multiple of 4 bytes. Width 20, for example, gives
        /// 4-byte rows with 12 bits of padding.
        /// </summary>
        private byte[] ConvertBitmapToByte(System.Drawing.Bitmap bitmap)
        {
            BitmapData bitmapData = null;
            byte[] cvBytes = null;
            byte[] msbBits = { 128, 64, 32, 16, 8, 4, 2, 1 };
            int threshold = 128;

            try
            {
                bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height)
                      , ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                int skipBytes = ((bitmap.Width + 31) >> 5) << 2;
                int resultLength = bitmap.Height * skipBytes;

                // create result byte array
                cvBytes = new byte[resultLength];

                IntPtr scanline;    // Scan0
                int scanLineLength;   // WIDTH(BITS) * 3
                int height;
                byte[] scanLine;
                byte[] cvLine;
                byte[] result;

                height = bitmap.Height;
                scanLineLength = bitmapData.Stride;

                result = cvBytes;

                scanline = bitmapData.Scan0;

                scanLine = new byte[scanLineLength];
                cvLine = new byte[skipBytes];

                for (int row = 0; row < height; ++row)
                {
                    Marshal.Copy(scanline, scanLine, 0, scanLine.Length);
                    Array.Clear(cvLine, 0, skipBytes);

                    for (int i = 0; i < bitmap.Width; i++)
                    {
                        if (scanLine[i * 3 + 1] < threshold)
                        {
                            cvLine[i / 8] |= msbBits[i % 8];
                        }
                    }

                    Buffer.BlockCopy(cvLine, 0, result, skipBytes * row, skipBytes);

                    scanline = scanline + scanLineLength;
                }
            }
            finally
            {
                if (bitmapData != null)
                {
                    bitmap.UnlockBits(bitmapData);
                }
            }

            return cvBytes;
        }
        #endregion

        #region FastDeNoise

        /// <summary>
        /// BilateralFilter
        /// </summary>
        /// <param name="pBitmap">Input image</param>
        /// <param name="dbSigma">If you use a larger kernel then it is slower. But, the larger kernel (a larger noise level or
        /// a larger parameter given by the sigma option) does not necessarily  mean better
        /// results. Setting to 2~4 is suitable for most cases.</param>
        public bool DeNoise(System.Drawing.Bitmap pBitmap, double dbSigma)
        {
            // Bilateral-filter denoising done in place by the native routine. The checks and their
            // false results match xRemovePunchHoles: nsIPfeature must return 42, the bitmap must
            // not be null, and the format must be one of the four accepted ones. dbSigma is passed
            // to the native call unchanged.
            if (nsIPfeature() != 42) return false;
            if (pBitmap == null) return false;
            if (pBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed &&
                pBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb &&
                pBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb &&
                pBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppRgb)
            {
                return false;
            }

            IP_MAT pmatInput = new IP_MAT();
            PixelFormat pf = pBitmap.PixelFormat;
            // Locked ReadWrite in the bitmap's own format so the native filter can overwrite the
            // pixels directly.
            BitmapData imgInput = pBitmap.LockBits(new Rectangle(0, 0, pBitmap.Width, pBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, pBitmap.PixelFormat);
            pmatInput.bBitDepth = 8;
            if (pf == PixelFormat.Format8bppIndexed)
            {
                pmatInput.nChannel = 1;
            }
            else if (pf == PixelFormat.Format24bppRgb)
            {
                pmatInput.nChannel = 3;
            }
            else
            {
                pmatInput.nChannel = 4;
            }
            pmatInput.nRows = pBitmap.Height;
            pmatInput.nCols = pBitmap.Width;
            pmatInput.nDPI = (int)(pBitmap.HorizontalResolution + 0.5f);
            pmatInput.nBytesOfRow = imgInput.Stride;
            pmatInput.pData = imgInput.Scan0;

            // Input and output are the same struct, so the denoised result replaces the original
            // pixels. The bitmap is unlocked on both the failure and success paths.
            if (!nsIPDenoiseByBilateralFilter(ref pmatInput, ref pmatInput, dbSigma))
            {
                pBitmap.UnlockBits(imgInput);
                return false;
            }

            pBitmap.UnlockBits(imgInput);

            return true;
        }


        #endregion


        #region MergeTwoImages

        /// <summary>
        /// Places pBitmap1 on the left and pBitmap2 directly to its right in a new bitmap. Neither
        /// input is disposed, so the caller owns all three bitmaps.
        /// </summary>
        public Bitmap MergeTwoImages(Bitmap pBitmap1, Bitmap pBitmap2)
        {
            // The width is the sum of both widths and the height is the taller of the two. For
            // example, 800x600 and 500x700 give 1300x700.
            Bitmap bitmap = new Bitmap((pBitmap1.Width + pBitmap2.Width), Math.Max(pBitmap1.Height, pBitmap2.Height));

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Both images are drawn with their top edges at y = 0, so a shorter image leaves
                // an undrawn strip below it.
                g.DrawImage(pBitmap1, 0, 0);
                g.DrawImage(pBitmap2, pBitmap1.Width, 0);
            }
            return bitmap;
        }

        #endregion MergeTwoImages
    }
}
