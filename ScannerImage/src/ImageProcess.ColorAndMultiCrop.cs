/*
 * Analyses and corrects the colours of scanned bitmaps, and finds several crop rectangles on one
 * page through a native library. AutoColorDetect averages blocks of pixels to decide whether a
 * page holds colour. ColorInvert and ImageAutoLevel rewrite pixels directly through locked 24-bit
 * buffers. ColorMatch and PhotoRefresh lock a bitmap and hand its buffer to native routines.
 * MultiCropRect may shrink a high-resolution scan first, then calls GetMultiCropRect. That method
 * marshals a RECT array to the native MultiCropRect export, and the caller then scales the
 * returned rectangles and flips their vertical coordinates back onto the source image.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Forms;
using System.Reflection;

namespace ScannerImage
{
    partial class ImageProcess
    {
        /// <summary>
        /// Native stdcall export from MultiCrop.dll. The header travels by value, pData points at
        /// the locked pixel rows, and ptrRect points at an unmanaged block of RECT structures that
        /// is read back after the call. The instance method of the same name below is an overload
        /// told apart by its argument types, so calls that pass a header resolve here.
        /// </summary>
        [DllImport("MultiCrop.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "MultiCropRect")]
        public static extern int MultiCropRect(BITMAPINFOHEADER pBitmapInfoHeader, IntPtr pData, IntPtr ptrRect);

        /// <summary>
        /// Returns true as soon as one sampled block looks coloured, and false if no block does.
        /// </summary>
        public unsafe bool AutoColorDetect(Bitmap input)
        {
            Bitmap pImage = input;
            bool bSignal = false;
            // This starting value is never read, because num is reassigned for each bright block
            // before the comparison uses it.
            Int64 num = 200;

            //整圖都會計算，由640的大小去換算
            int size = input.Width / 640;
            // A width of 2550 gives 3, which is raised to 10. A width of 12800 gives 20. An image
            // smaller than one block leaves both loops empty and returns false.
            if (size < 10) size = 10;

            pImage = input;
            // Lock the bitmap's bits.  
            Rectangle rect = new Rectangle(0, 0, input.Width, input.Height);
            // Locking as Format24bppRgb gives three bytes per pixel in blue, green, red order, and
            // the offsets below depend on that. The finally block keeps the unlock paired with
            // this lock.
            System.Drawing.Imaging.BitmapData pImageData = input.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            try
            {
                byte* pdata = (byte*)(void*)pImageData.Scan0;
                int width = pImage.Width;
                int height = pImage.Height;
                int inputStride = pImageData.Stride;

                int x = 0;
                int y = 0;
                Int64 nRed = 0, nGreen = 0, nBlue = 0, nTotal = 0;
                int nCount = 0;
                // Blocks sit on a grid that steps by size, and the bound skips the final block row
                // and column. With height 100 and size 10, h stops at 80, so rows 90 to 99 are
                // never sampled.
                for (int h = 0; h < height - size; h += size)
                {
                    for (int w = 0; w < width - size; w += size)
                    {
                        nRed = nGreen = nBlue = 0;
                        nCount = 0;
                        // Here x counts rows and y counts columns inside the block. The column
                        // offset is therefore (w + y) * 3 and the row offset is (h + x) * stride,
                        // with +2 for red, +1 for green and +0 for blue.
                        for (x = 0; x < size; x++)
                            for (y = 0; y < size; y++)
                            {
                                nRed += pdata[((w + y) * 3 + 2) + ((h + x) * inputStride)];
                                nGreen += pdata[((w + y) * 3 + 1) + ((h + x) * inputStride)];
                                nBlue += pdata[((w + y) * 3) + ((h + x) * inputStride)];
                                nCount++;
                            }

                        // nCount always equals size * size here, and integer division truncates
                        // each average.
                        nRed /= nCount;
                        nGreen /= nCount;
                        nBlue /= nCount;

                        nTotal = (nRed + nGreen + nBlue) / 3;

                        // Only blocks whose mean brightness is above 80 are tested, so dark areas
                        // never count as colour.
                        if (nTotal > 80)
                        {
                            num = nTotal / 2;
                            // A block counts as colour when any two channels differ by more than
                            // half the mean. For example, R=200, G=100, B=100 gives a mean of 133
                            // and a threshold of 66, and R-G=100 exceeds it.
                            if ((nRed - nGreen) > num || (nGreen - nRed) > num || (nGreen - nBlue) > num || (nBlue - nGreen) > num || (nBlue - nRed) > num || (nRed - nBlue) > num)
                            {
                                bSignal = true;
                                break;
                            }
                        }
                    }
                    // The inner break leaves only the column loop, so this check is needed to stop
                    // the row loop as well.
                    if (bSignal)
                        break;
                }
            }
            finally
            {
                input.UnlockBits(pImageData);
            }
            return bSignal;
        }

        /// <summary>
        /// Inverts every channel of every pixel in place. The bitmap passed in is modified, and the
        /// ref itself is never reassigned.
        /// </summary>
        public unsafe void ColorInvert(ref Bitmap input)
        {
            System.Drawing.Imaging.BitmapData pImageData = input.LockBits(new Rectangle(0, 0, input.Width, input.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            try
            {
                byte* pdata = (byte*)(void*)pImageData.Scan0;
                int width = input.Width;
                int height = input.Height;
                int inputStride = pImageData.Stride;

                //將各畫素值取反 255-原畫素值
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Complementing a byte and casting back gives 255 minus the value, so 200
                        // becomes 55. Rows are addressed by stride, so padding bytes at the end of
                        // each row are left untouched.
                        pdata[x * 3 + y * inputStride] = (byte)~(pdata[x * 3 + y * inputStride]);
                        pdata[x * 3 + 1 + y * inputStride] = (byte)~(pdata[x * 3 + 1 + y * inputStride]);
                        pdata[x * 3 + 2 + y * inputStride] = (byte)~(pdata[x * 3 + 2 + y * inputStride]);
                    }
                }
            }
            finally
            {
                input.UnlockBits(pImageData);
            }
        }

        /// <summary>
        /// Looks up a colour-match table name in Mtwm.ini, which sits beside the executing
        /// assembly. It passes the table's full path to SetColorMatchFileName and then hands the
        /// locked pixels to ColorMatchFun.
        /// </summary>
        public void ColorMatch(ref Bitmap pBitmap)
        {
            int result;

            // CodeBase is a URI, so it goes through UriBuilder and UnescapeDataString to become a
            // file path. That path's directory locates both the ini file and the table.
            string appPath = Assembly.GetExecutingAssembly().CodeBase;
            var uri = new UriBuilder(appPath);
            var iniPath = Uri.UnescapeDataString(uri.Path);
            String exeDir = Path.GetDirectoryName(iniPath);

            string ApplicationPath;
            ApplicationPath = exeDir + "\\Mtwm.ini";

            System.Text.StringBuilder sbtemp;
            int ctemp;

            sbtemp = new System.Text.StringBuilder(255);
            // The first lookup reads a section name from the CaseInfo section, and that name
            // selects the section for the second lookup.
            ctemp = GetPrivateProfileString("CaseInfo", "DSSectionName", "", sbtemp, 255, ApplicationPath);
            string sValue;
            sValue = sbtemp.ToString();

            // The same builder is reused, so after this call sbtemp holds the CMTable value, which
            // is then joined to the assembly directory.
            ctemp = GetPrivateProfileString(sValue, "CMTable", "", sbtemp, 255, ApplicationPath);
            String sNewValue;
            sNewValue = exeDir + "\\" + sbtemp.ToString();

            SetColorMatchFileName(sNewValue);

            // The bitmap is locked in its own pixel format, so the buffer has that format's
            // layout. ColorMatchFun receives only the scan pointer, the height, the width and an
            // IsBGR flag of 1.
            BitmapData bitmapData = pBitmap.LockBits(new Rectangle(0, 0, pBitmap.Width, pBitmap.Height), ImageLockMode.ReadWrite, pBitmap.PixelFormat);
            int nHeight = pBitmap.Height; //圖片高度
            int nWidth = pBitmap.Width; //圖片寬度

            Int16 IsBGR = 1;
            IntPtr Scan0 = bitmapData.Scan0;
            result = ColorMatchFun(Scan0, nHeight, nWidth, IsBGR); //做色版匹配
            pBitmap.UnlockBits(bitmapData);
        }

        public void PhotoRefresh(ref Bitmap pBitmap)
        {
            int result;

            BitmapData bitmapData = pBitmap.LockBits(new Rectangle(0, 0, pBitmap.Width, pBitmap.Height), ImageLockMode.ReadWrite, pBitmap.PixelFormat);

            // The header describes an uncompressed 24-bit image: biSize 40 is the header's own
            // size, with one plane and compression 0.
            BITMAPINFOHEADER pBitmapInfoHeader = new BITMAPINFOHEADER();

            pBitmapInfoHeader.biSize = 40;
            pBitmapInfoHeader.biWidth = pBitmap.Width;
            pBitmapInfoHeader.biHeight = pBitmap.Height;
            pBitmapInfoHeader.biPlanes = 1;
            pBitmapInfoHeader.biBitCount = 24;
            pBitmapInfoHeader.biCompression = 0;
            // Computed as width times height times three, so a 1000 by 800 image gives 2,400,000.
            pBitmapInfoHeader.biSizeImage = pBitmap.Width * pBitmap.Height * 3;
            // A width of 2550 at 300 dpi gives 2550 / 300 = 8.5, and 8.5 * 100 / 2.54 ≈ 334.6,
            // which is truncated to 334.
            pBitmapInfoHeader.biXPelsPerMeter = (int)((pBitmap.Width / pBitmap.HorizontalResolution) * 100 / 2.54);
            pBitmapInfoHeader.biYPelsPerMeter = (int)((pBitmap.Height / pBitmap.VerticalResolution) * 100 / 2.54);
            pBitmapInfoHeader.biClrUsed = 0;
            pBitmapInfoHeader.biClrImportant = 0;

            IntPtr Scan0 = bitmapData.Scan0;
            result = RefreshPhoto(pBitmapInfoHeader, Scan0);
            pBitmap.UnlockBits(bitmapData);
        }

        /// <summary>
        /// The native call fills lpRect. The return value is the number of leading entries that
        /// were found, and those entries are converted back to source pixel coordinates.
        /// </summary>
        public int MultiCropRect(ref Bitmap srcBitmap, RECT[] lpRect)
        {
            int num;
            int nOriginalImageDecreaseTime = 1;
            Bitmap srcBitmap2 = srcBitmap;

            // Only the horizontal resolution sets the factor, rounded to the nearest integer: 300
            // dpi gives 3, 600 dpi gives 6 and 250 dpi gives 3. If only the vertical resolution
            // exceeds 100, for example 96 by 200, the factor is 1 and a same-size copy is made.
            if ((srcBitmap.HorizontalResolution > 100) || (srcBitmap.VerticalResolution > 100))
            {
                nOriginalImageDecreaseTime = (int)(srcBitmap.HorizontalResolution / 100 + 0.5);
                srcBitmap2 = this.CreateSmallImageForMultiCrop(srcBitmap, nOriginalImageDecreaseTime);
            }
            else
            {
                srcBitmap2 = srcBitmap;
            }

            num = this.GetMultiCropRect(ref srcBitmap2, lpRect);

            for (int i = 0; i < num; i++)
            {
                lpRect[i].left *= nOriginalImageDecreaseTime;
                lpRect[i].right *= nOriginalImageDecreaseTime;
                // The top value is saved before bottom is overwritten. With a reduced height of
                // 1000, a factor of 3, and a returned top of 100 and bottom of 300, the new top is
                // (1000-300-1)*3 = 2097 and the new bottom is (1000-100-1)*3 = 2697.
                int nTempTop = srcBitmap2.Height - lpRect[i].bottom - 1;
                lpRect[i].bottom = (srcBitmap2.Height - lpRect[i].top - 1) * nOriginalImageDecreaseTime;
                lpRect[i].top = nTempTop * nOriginalImageDecreaseTime;

                // Right, top and bottom are clamped to the source image, while left is only
                // scaled.
                if (lpRect[i].right >= srcBitmap.Width)
                    lpRect[i].right = srcBitmap.Width - 1;
                if (lpRect[i].top < 0)
                    lpRect[i].top = 0;
                if (lpRect[i].bottom >= srcBitmap.Height)
                    lpRect[i].bottom = srcBitmap.Height - 1;
            }
            return num;
        }
        /// <summary>
        /// Returns a new 24-bit copy shrunk by an integer factor, so 2550x3300 with a factor of 3
        /// becomes 850x1100. On OutOfMemoryException it returns bmp itself.
        /// </summary>
        private Bitmap CreateSmallImageForMultiCrop(Bitmap bmp, int nScaleDownTime)
        {
            try
            {
                int nHeight, nWidth;
                nHeight = bmp.Height / nScaleDownTime;
                nWidth = bmp.Width / nScaleDownTime;
                Bitmap retImg = new Bitmap(nWidth, nHeight, PixelFormat.Format24bppRgb);

                using (Graphics g = Graphics.FromImage(retImg))
                {
                    g.InterpolationMode = InterpolationMode.High; //set high quality 

                    //draw image with new size
                    g.DrawImage(bmp, new System.Drawing.Rectangle(0, 0, nWidth, nHeight), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                }
                return (retImg);
            }
            catch (OutOfMemoryException outOfMem)
            {
                Debug.WriteLine(outOfMem.ToString());
            }
            return bmp;
        }

        /// <summary>
        /// Copies lpRecVer into one contiguous unmanaged block and lets the native export fill it.
        /// It then copies every element back into the array and returns the native result.
        /// </summary>
        private int GetMultiCropRect(ref Bitmap pBitmap, RECT[] lpRecVer)
        {
            int result = 0;

            // The buffer is locked as 24-bit to match the header's biBitCount of 24.
            BitmapData bitmapData = pBitmap.LockBits(new Rectangle(0, 0, pBitmap.Width, pBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            BITMAPINFOHEADER pBitmapInfoHeader = new BITMAPINFOHEADER();

            pBitmapInfoHeader.biSize = 40;
            pBitmapInfoHeader.biWidth = pBitmap.Width;
            pBitmapInfoHeader.biHeight = pBitmap.Height;
            pBitmapInfoHeader.biPlanes = 1;
            pBitmapInfoHeader.biBitCount = 24;
            pBitmapInfoHeader.biCompression = 0;
            pBitmapInfoHeader.biSizeImage = pBitmap.Width * pBitmap.Height * 3;
            pBitmapInfoHeader.biXPelsPerMeter = (int)((pBitmap.Width / pBitmap.HorizontalResolution) * 100 / 2.54);
            pBitmapInfoHeader.biYPelsPerMeter = (int)((pBitmap.Height / pBitmap.VerticalResolution) * 100 / 2.54);
            pBitmapInfoHeader.biClrUsed = 0;
            pBitmapInfoHeader.biClrImportant = 0;

            IntPtr Scan0 = bitmapData.Scan0;
            IntPtr poutRect;
            int nRectSize = Marshal.SizeOf(typeof(RECT));
            //allocate memory  
            poutRect = Marshal.AllocHGlobal(lpRecVer.Length * nRectSize);
            IntPtr tmp = poutRect;
            for (int i = 0; i < lpRecVer.Length; i++)
            {
                //convert structure to IntPtr  
                Marshal.StructureToPtr(lpRecVer[i], tmp, false);
                // The pointer is advanced through long arithmetic so that 64-bit addresses are not
                // truncated.
                tmp = (IntPtr)((long)tmp + nRectSize);
            }
            result = MultiCropRect(pBitmapInfoHeader, Scan0, poutRect);
            //rebuild structure from IntPtr  
            tmp = poutRect;
            for (int i = 0; i < lpRecVer.Length; i++)
            {
                lpRecVer[i] = (RECT)Marshal.PtrToStructure(tmp, typeof(RECT));
                tmp = (IntPtr)((long)tmp + nRectSize);
            }
            // The unmanaged block has to stay allocated until the copy back is finished, and it is
            // released here.
            Marshal.FreeHGlobal(poutRect);
            pBitmap.UnlockBits(bitmapData);
            return result;
        }

        /// <summary>
        /// Returns a new 24-bit bitmap with each channel's levels stretched, leaving the input
        /// pixels unchanged. The histograms may come from a resized copy, but the mapping is always
        /// applied to the full input.
        /// </summary>
        public unsafe Bitmap ImageAutoLevel(Bitmap input)
        {
            Bitmap pImage;
            bool bReSize;
            // 2048 * 2048 is 4,194,304 pixels.
            if ((input.Width * input.Height) > (2048 * 2048))
                bReSize = true;
            else
                bReSize = false;

            int nSize = input.Width / 640;
            if (nSize == 0)
                nSize = 1;


            int nMaxWidth;
            int nMaxHeight;

            //計算直方圖之前，超過2048*2048解析度的檔案先縮圖來加速
            if (bReSize)
            {
                nMaxWidth = 2400;
                nMaxHeight = 2400;

                // The shorter side becomes 2400 and the aspect ratio is kept, so 4000x3000 becomes
                // 3200x2400. This applies even when the short side was smaller: 3000x1400 becomes
                // 5142x2400.
                if (input.Width > input.Height)
                    nMaxWidth = input.Width * nMaxHeight / input.Height;
                else if (input.Width < input.Height)
                    nMaxHeight = input.Height * nMaxWidth / input.Width;

                pImage = new Bitmap(nMaxWidth, nMaxHeight, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(pImage))
                {
                    g.DrawImage(input, new Rectangle(0, 0, nMaxWidth, nMaxHeight), new Rectangle(0, 0, input.Width, input.Height), GraphicsUnit.Pixel);
                }
            }
            else
                pImage = input;

            Bitmap retImg;
            //Force the image to be 24bppRgb
            retImg = new Bitmap(input.Width, input.Height, PixelFormat.Format24bppRgb);
            retImg.SetResolution(input.HorizontalResolution, input.VerticalResolution);
            BitmapData retImageData = retImg.LockBits(new Rectangle(0, 0, retImg.Width, retImg.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            BitmapData inputData = input.LockBits(new Rectangle(0, 0, input.Width, input.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData pImageData;
            // Without resizing, pImageData is the same lock as inputData. A bitmap cannot be
            // locked twice, so finally unlocks pImage only in the resize case.
            if (bReSize)
                pImageData = pImage.LockBits(new Rectangle(0, 0, pImage.Width, pImage.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            else
                pImageData = inputData;


            try
            {
                byte* pdata = (byte*)(void*)pImageData.Scan0;
                int width = pImage.Width;
                int height = pImage.Height;
                int inputStride = pImageData.Stride;
                int r, g, b;
                int index = 0;
                int[] RedDistribution = new int[256];
                int[] GreenDistribution = new int[256];
                int[] BlueDistribution = new int[256];
                Array.Clear(RedDistribution, 0, 256);
                Array.Clear(GreenDistribution, 0, 256);
                Array.Clear(BlueDistribution, 0, 256);

                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        // Byte 0 of each pixel is counted in RedDistribution and byte 2 in
                        // BlueDistribution. The thresholds below are applied to the same byte
                        // positions, so each histogram matches the byte it adjusts.
                        r = (int)pdata[x * 3 + y * inputStride];
                        g = (int)pdata[x * 3 + 1 + y * inputStride];
                        b = (int)pdata[x * 3 + 2 + y * inputStride];

                        RedDistribution[r]++;
                        GreenDistribution[g]++;
                        BlueDistribution[b]++;
                        index++;
                    }
                }

                // The clip count is 0.2% of the sampled pixels, so 2400x3200 = 7,680,000 gives
                // 15,360.
                int nCount = index / 500;
                int nLowerWhiteR, nUpperBlackR, nLowerWhiteG, nUpperBlackG, nLowerWhiteB, nUpperBlackB, nTemp;
                int tmp = 0;
                int count = 0;
                nLowerWhiteR = 255;
                nLowerWhiteG = 255;
                nLowerWhiteB = 255;
                nUpperBlackR = 0;
                nUpperBlackG = 0;
                nUpperBlackB = 0;
                nTemp = 0;
                // White is the lowest bin whose count from the top reaches nCount. For example,
                // with nCount 100, bin 255 holding 60 and bin 254 holding 50, the total reaches
                // 110 at 254, the loop stops at 253, and white becomes 254. If the total never
                // reaches nCount, white stays 255.
                for (tmp = 255; tmp >= 0; tmp--)
                {
                    if (count < nCount)
                        count = count + RedDistribution[tmp];
                    else
                    {
                        nLowerWhiteR = tmp + 1;
                        break;
                    }
                }
                // Black is found the same way from the bottom. If fewer than 500 pixels were
                // sampled, nCount is 0 and both loops stop at once, giving black -1 and white 256.
                for (tmp = 0; tmp < 256; tmp++)
                {
                    if (nTemp < nCount)
                        nTemp = nTemp + RedDistribution[tmp];
                    else
                    {
                        nUpperBlackR = tmp - 1;
                        break;
                    }
                }

                count = 0;
                nTemp = 0;
                for (tmp = 255; tmp >= 0; tmp--)
                {
                    if (count < nCount)
                        count = count + GreenDistribution[tmp];
                    else
                    {
                        nLowerWhiteG = tmp + 1;
                        break;
                    }
                }
                for (tmp = 0; tmp < 256; tmp++)
                {
                    if (nTemp < nCount)
                        nTemp = nTemp + GreenDistribution[tmp];
                    else
                    {
                        nUpperBlackG = tmp - 1;
                        break;
                    }
                }

                count = 0;
                nTemp = 0;
                for (tmp = 255; tmp >= 0; tmp--)
                {
                    if (count < nCount)
                        count = count + BlueDistribution[tmp];
                    else
                    {
                        nLowerWhiteB = tmp + 1;
                        break;
                    }
                }
                for (tmp = 0; tmp < 256; tmp++)
                {
                    if (nTemp < nCount)
                        nTemp = nTemp + BlueDistribution[tmp];
                    else
                    {
                        nUpperBlackB = tmp - 1;
                        break;
                    }
                }

                byte* inputdata = (byte*)(void*)inputData.Scan0;
                byte* outputdata = (byte*)(void*)retImageData.Scan0;
                int inputWidth = input.Width;
                int inputHeight = input.Height;
                int inputdataStride = inputData.Stride;
                int outputstride = retImageData.Stride;
                // With black 20 and white 230, the scale is 255 / 210 ≈ 1.214. If black equals
                // white, the scale is infinite, but every value then takes one of the two clipping
                // branches.
                double nRedtemp = 255.0 / (nLowerWhiteR - nUpperBlackR);
                double nGreentemp = 255.0 / (nLowerWhiteG - nUpperBlackG);
                double nBluetemp = 255.0 / (nLowerWhiteB - nUpperBlackB);
                //依灰階值去調整整張圖片
                for (int y = 0; y < inputHeight; y++)
                {
                    for (int x = 0; x < inputWidth; x++)
                    {
                        // Values at or below black become 0 and values at or above white become
                        // 255. Others are stretched and rounded, so 125 becomes 105 * 1.214 + 0.5
                        // ≈ 128.
                        if (inputdata[x * 3 + y * inputdataStride] <= nUpperBlackR)
                            outputdata[x * 3 + y * outputstride] = 0;
                        else if (inputdata[x * 3 + y * inputdataStride] >= nLowerWhiteR)
                            outputdata[x * 3 + y * outputstride] = 255;
                        else
                            outputdata[x * 3 + y * outputstride] = (byte)((inputdata[x * 3 + y * inputdataStride] - nUpperBlackR) * nRedtemp + 0.5);
                        if (inputdata[x * 3 + 1 + y * inputdataStride] <= nUpperBlackG)
                            outputdata[x * 3 + 1 + y * outputstride] = 0;
                        else if (inputdata[x * 3 + 1 + y * inputdataStride] >= nLowerWhiteG)
                            outputdata[x * 3 + 1 + y * outputstride] = 255;
                        else
                            outputdata[x * 3 + 1 + y * outputstride] = (byte)((inputdata[x * 3 + 1 + y * inputdataStride] - nUpperBlackG) * nGreentemp + 0.5);
                        if (inputdata[x * 3 + 2 + y * inputdataStride] <= nUpperBlackB)
                            outputdata[x * 3 + 2 + y * outputstride] = 0;
                        else if (inputdata[x * 3 + 2 + y * inputdataStride] >= nLowerWhiteB)
                            outputdata[x * 3 + 2 + y * outputstride] = 255;
                        else
                            outputdata[x * 3 + 2 + y * outputstride] = (byte)((inputdata[x * 3 + 2 + y * inputdataStride] - nUpperBlackB) * nBluetemp + 0.5);
                    }
                }
            }
            finally
            {
                // The resized copy is unlocked and disposed here, while retImg is returned to the
                // caller, who owns it.
                input.UnlockBits(inputData);
                if (bReSize)
                {
                    pImage.UnlockBits(pImageData);
                    pImage.Dispose();
                }


                retImg.UnlockBits(retImageData);
            }

            return retImg;
        }
    }
}
