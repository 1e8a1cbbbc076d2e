/*
 * Runs scanned page images through a configurable chain of cleanup steps: cropping of white
 * borders, deskewing, blank-page detection, orientation correction through nsOrientation.dll,
 * punch-hole removal, denoising, sharpening, tone adjustment and upscaling. A constructor fixes
 * the resolution, target color mode and document type. An ImageProcessSetting overload then stores
 * the feature flags and, when auto rotation is on, starts the orientation engine, which
 * ImageProcessFinished shuts down after the last page. OneImageProcess works on an in-memory
 * bitmap and returns 0 for kept, 1 for blank, 2 for out of memory and 3 for other errors. The
 * file-based methods load each image through a memory stream, crop it and write BMP or JPEG
 * output; edges are found on a separate working copy, and the positions are transformed before the
 * page itself is cut.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

namespace ScannerImage

{
    partial class ImageProcess
    {
        /// <summary>
        /// Document type codes compared with m_nDocumentType and m_nDocType. TEXT_TYPE also
        /// triggers an extra tone pass after punch-hole removal in OneImageProcess.
        /// </summary>
        private const int TEXT_TYPE = 0;
        private const int PHOTO_TYPE = 1;
        private const int PHOTOTEXT_TYPE = 2;
        private const int NS_UNKNOWN = -1;
        private const int NS_TO_TOP = 0;
        private const int NS_TO_BOTTOM = 1;
        private const int NS_TO_LEFT = 2;
        private const int NS_TO_RIGHT = 3;
        /// <summary>
        /// Language values are single bits that can be ORed together. The seven named flags
        /// together make 1807, which is the mask ImageProcessSetting tests.
        /// </summary>
        private const int NS_LANGUAGE_CHINESE_TRADITIONAL = 1;
        private const int NS_LANGUAGE_CHINESE_SIMPLIFIED = 2;
        private const int NS_LANGUAGE_JAPANESE = 4;
        private const int NS_LANGUAGE_KOREAN = 8;
        private const int NS_LANGUAGE_LATIN = 256;
        private const int NS_LANGUAGE_GREEK = 512;
        private const int NS_LANGUAGE_RUSSIAN = 1024;
        private const int NS_LANGUAGE_ALL = 3855;

        /// <summary>
        /// Holds the bitmap decoded by CropAImage; that method disposes it before it returns true.
        /// </summary>
        private Bitmap m_srcBmp = null;

        private double m_dbStdDev = 0;
        private Bitmap m_bmpResize = null;
        private double m_dbDeskewAngle = 0;
        private Bitmap m_tiff = null;
        /// <summary>
        /// Scan resolution in DPI, used for the border gaps and the denoise sigma. m_nResolution
        /// gets the same value in both constructors and alone decides whether the page is upscaled.
        /// </summary>
        internal int iResolution = 300;
        /// <summary>
        /// Target color mode taken from scanColorMode, not from any bitmap. It is only checked to
        /// pick the 1bpp text-enhancement branch.
        /// </summary>
        internal PixelFormat imgFormat;
        bool m_bIsFirstTiffPage = true;
        bool m_bIsAutoCrop;
        bool m_bIsAutoDeskew;
        bool m_bIsBlankPageRemoval;
        bool m_bIsAutoRotation;
        bool m_bIsTextEnhacne;
        bool m_bIsUnsharpMask;
        bool m_bIsDescreen;
        bool m_bIsRemovePunchHole;
        /// <summary>
        /// Border gaps in pixels, derived in the constructors from the resolution; at 300 DPI they
        /// come to 45 and 60.
        /// </summary>
        int m_nGapOfTopMost;
        int m_nGapOfBottomMost;
        /// <summary>
        /// Offset added to m_nBrightness only when text enhancement runs with a 1bpp target format.
        /// </summary>
        int m_nLineartBrightness;
        int m_nDocumentType;      // 0:text,1:photo,2:photo&text
        int m_nScanSource;        // 0:flatbed
        /// <summary>
        /// User brightness and contrast; OneImageProcess clamps both to the range -127..127 before
        /// use.
        /// </summary>
        int m_nBrightness;
        int m_nContrast;
        int m_nResolution = 300;
        /// <summary>
        /// Document type read by the flatbed crop path. The default constructor sets it to 0 while
        /// m_nDocumentType is set to 1.
        /// </summary>
        int m_nDocType = 0;


        private EncoderParameters g_myEncoderParameters = null;
        private ImageCodecInfo g_jgpEncoder = null;
        private CoordinateXY g_cTop;
        private CoordinateXY g_cBottom;
        private CoordinateXY g_cLeft;
        private CoordinateXY g_cRight;
        private CoordinateXY g_cTop_0;
        private CoordinateXY g_cBottom_0;
        private CoordinateXY g_cLeft_0;
        private CoordinateXY g_cRight_0;
        /// <summary>
        /// Divisor in the gap formulas. It is 1.0 in both constructors and is reset to 1.0 by both
        /// settings overloads.
        /// </summary>
        private double g_dbScaleRatio = 1.0;

        /// <summary>
        /// Defaults to 300 DPI, 24-bit color, a lineart brightness of -50 and scan source 1, which
        /// selects the non-flatbed path in OneImageProcess.
        /// </summary>
        public ImageProcess()
        {
            iResolution = 300;
            m_nResolution = 300;
            imgFormat = PixelFormat.Format24bppRgb;
            g_cTop = new CoordinateXY();
            g_cBottom = new CoordinateXY();
            g_cLeft = new CoordinateXY();
            g_cRight = new CoordinateXY();
            g_cTop_0 = new CoordinateXY();
            g_cBottom_0 = new CoordinateXY();
            g_cLeft_0 = new CoordinateXY();
            g_cRight_0 = new CoordinateXY();
            g_dbScaleRatio = 1.0;
            m_dbDeskewAngle = 0.0;

            // gap of top and bottom 
            m_nGapOfTopMost = (int)(iResolution * 0.15f / g_dbScaleRatio);
            m_nGapOfBottomMost = (int)(iResolution * 0.2f / g_dbScaleRatio);

            m_nLineartBrightness = -50;
            m_nDocumentType = 1;
            m_nScanSource = 1;
            m_nBrightness = 0;
            m_nContrast = 0;
            m_nDocType = 0;
        }
        /// <summary>
        /// Resolution feeds both resolution fields, and nDocumentType fills both document type
        /// fields. scanColorMode picks only the recorded target format; no bitmap is converted
        /// here.
        /// </summary>
        public ImageProcess(int resolution, int scanColorMode, int nLineartBrightness, int nDocumentType)
        {
            iResolution = resolution;
            m_nResolution = resolution;
            imgFormat = PixelFormat.Format24bppRgb;
            g_cTop = new CoordinateXY();
            g_cBottom = new CoordinateXY();
            g_cLeft = new CoordinateXY();
            g_cRight = new CoordinateXY();
            g_cTop_0 = new CoordinateXY();
            g_cBottom_0 = new CoordinateXY();
            g_cLeft_0 = new CoordinateXY();
            g_cRight_0 = new CoordinateXY();
            
            g_dbScaleRatio = 1.0;
            m_dbDeskewAngle = 0.0;

            // scan color mode: 0:Black&White, 1:256gray, else:24bit rgb color
            if (scanColorMode == 0)
            {
                imgFormat = PixelFormat.Format1bppIndexed;

            }
            else if (scanColorMode == 1)
            {
                imgFormat = PixelFormat.Format8bppIndexed;
            }

            // gap of top and bottom 
            m_nGapOfTopMost = (int)(iResolution * 0.15f / g_dbScaleRatio);
            m_nGapOfBottomMost = (int)(iResolution * 0.2f / g_dbScaleRatio);

            m_nLineartBrightness = nLineartBrightness;
            m_nDocumentType = nDocumentType;
            m_nScanSource = 1;
            m_nBrightness = 0;
            m_nContrast = 0;
            m_nDocType = nDocumentType;
        }

        /// <summary>
        /// Stores the feature flags, then resets the scan source to 1 and brightness and contrast
        /// to 0. Any values set by the other overload are therefore lost.
        /// </summary>
        public void ImageProcessSetting(
            bool bIsAutoCrop = false,
            bool bIsAutoDeskew = false,
            bool bIsBlankPageRemoval = false,
            bool bIsAutoRotation = false,
            bool bIsTextEnhance = false,
            bool bIsUnsharpMask = false,
            bool bIsDescreen = false,
            bool bIsRemovePunchHole = false,
            int nLanguage = NS_LANGUAGE_ALL
            )
        {
            m_bIsAutoCrop = bIsAutoCrop;
            m_bIsAutoDeskew = bIsAutoDeskew;
            m_bIsBlankPageRemoval = bIsBlankPageRemoval;
            m_bIsAutoRotation = bIsAutoRotation;
            m_bIsTextEnhacne = bIsTextEnhance;
            m_bIsUnsharpMask = bIsUnsharpMask;
            m_bIsDescreen = bIsDescreen;
            m_bIsRemovePunchHole = bIsRemovePunchHole;

            // A language value with none of the seven named bits, such as 0, falls back to
            // NS_LANGUAGE_ALL. A value of 4 (Japanese) is passed through unchanged.
            if (m_bIsAutoRotation)
            {
                int lang = NS_LANGUAGE_ALL;
                if((nLanguage & 1807) != 0)
                {
                    lang = nLanguage;
                }
                else
                {
                    lang = NS_LANGUAGE_ALL;
                }
                // Runs on every settings call that enables rotation; ImageProcessFinished ends the
                // session.
                AutoRotationInit(lang);
            }

            g_dbScaleRatio = 1.0;
            m_nScanSource = 1;
            m_nBrightness = 0;
            m_nContrast = 0;
        }

        /// <summary>
        /// Same as the shorter overload, but also takes the scan source, brightness and contrast. A
        /// scan source of 0 routes OneImageProcess to the flatbed crop path.
        /// </summary>
        public void ImageProcessSetting(
            bool bIsAutoCrop = false,
            bool bIsAutoDeskew = false,
            bool bIsBlankPageRemoval = false,
            bool bIsAutoRotation = false,
            bool bIsTextEnhance = false,
            bool bIsUnsharpMask = false,
            bool bIsDescreen = false,
            bool bIsRemovePunchHole = false,
            int nLanguage = NS_LANGUAGE_ALL,
            int nScanSource = 1,
            int nBrightness = 0,
            int nContrast = 0
            )
        {
            m_bIsAutoCrop = bIsAutoCrop;
            m_bIsAutoDeskew = bIsAutoDeskew;
            m_bIsBlankPageRemoval = bIsBlankPageRemoval;
            m_bIsAutoRotation = bIsAutoRotation;
            m_bIsTextEnhacne = bIsTextEnhance;
            m_bIsUnsharpMask = bIsUnsharpMask;
            m_bIsDescreen = bIsDescreen;
            m_bIsRemovePunchHole = bIsRemovePunchHole;

            if (m_bIsAutoRotation)
            {
                int lang = NS_LANGUAGE_ALL;
                if ((nLanguage & 1807) != 0)
                {
                    lang = nLanguage;
                }
                else
                {
                    lang = NS_LANGUAGE_ALL;
                }
                AutoRotationInit(lang);
            }

            g_dbScaleRatio = 1.0;
            m_nScanSource = 1;
            m_nScanSource = nScanSource;
            m_nBrightness = nBrightness;
            m_nContrast = nContrast;
        }

        /// <summary>
        /// Call once after the last page. AutoRotationEnd runs only if the most recent settings
        /// call left rotation enabled.
        /// </summary>
        public void ImageProcessFinished()
        {
            if (m_bIsAutoRotation)
            {
                AutoRotationEnd();
            }
        }


        /// <summary>
        /// The path is marshaled as an ANSI LPStr string; the parameter-level MarshalAs takes
        /// precedence over CharSet.Unicode.
        /// </summary>
        [DllImport("nsOrientation.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsInitDocumentOrientation([MarshalAs(UnmanagedType.LPStr)] string DBPath);
        [DllImport("nsOrientation.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsSetDocumentLanguage(long language);
        [DllImport("nsOrientation.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsSetNormalText(bool bNormalText);
        /// <summary>
        /// Takes a pointer to a binary image, its width, height and row stride in bytes, and the
        /// resolution as a short. It returns the detected orientation and a rejection flag through
        /// the ref parameters.
        /// </summary>
        [DllImport("nsOrientation.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsGetDocumentOrientation(
        IntPtr pBinaryImage, int Width, int Height, int WidthByte/*byte*/,
        short Resolution, ref int Orientation, ref bool bRejected
        );

        [DllImport("nsOrientation.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsTermDocumentOrientation();



 

        [DllImport("nsIPfeature.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 nsIPfeature();

        /// <summary>
        /// Source and destination IP_MAT structures are passed by reference to the native routine.
        /// </summary>
        [DllImport("nsIPfeature.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsIPRemovePunchHoles(ref IP_MAT pSrc, ref IP_MAT pDst);


        /// <summary>
        /// sigma sets the strength of the bilateral filter.
        /// </summary>
        [DllImport("nsIPfeature.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsIPDenoiseByBilateralFilter(ref IP_MAT pSrc, ref IP_MAT pDst, double sigma);




        /// <summary>
        /// The three bool parameters are used instead of the instance flags. Returns 1 for a blank
        /// page, 2 for out of memory, 3 for any other exception and 0 otherwise. When neither crop
        /// nor blank removal is requested, nothing is written.
        /// </summary>
        public int vImageProcessForOneImage(string strSrcFile, string strDesFile, bool m_bAutoCrop, bool m_bDeskew, bool m_bBlankPageRemoval)
        {
            MemoryStream ms = null;
            Bitmap bmp;
            int nSavedPageCount = 0;
            int nBlankPageCount = 0;

            try
            {
                int nDarkWeightedValue = 40;
                // Decoding from a byte copy leaves the source file unlocked. The stream must stay
                // open while bmp is alive, so it is closed only after the bitmaps are disposed.
                ms = new MemoryStream(File.ReadAllBytes(strSrcFile));
                bmp = new Bitmap(ms);
                Bitmap bmpCroped;
                Bitmap bmpResize = null;

                PixelFormat imageFormat = bmp.PixelFormat;

                // Crop white space.
                if (m_bAutoCrop)
                {
                    Debug.WriteLine("Crop File {0} Width:{1},Height:{2}", strSrcFile, bmp.Width, bmp.Height);

                    // Working copy used for edge and skew detection; the full-size bmp is only
                    // rotated and cut.
                    bmpResize = CreateSmallImageForDeskew7(bmp);

                    if (m_bDeskew)
                    {
                        Console.WriteLine("Process ==> deskew");
                        // The angle is measured on the working copy, and then bmp is replaced by
                        // the rotated full image.
                        GetSkewAngleWithConvolutionAndMatrix(bmpResize);
                        bmp = DoSkewWithWhiteBackGround(bmp);

                    }
                    int iTop = 0;
                    int iBottom = 0;
                    int iLeft = 0;
                    int iRight = 0;

                    // Weight 100 replaces the initial 40 for the crop search on this path.
                    nDarkWeightedValue = 100;
                    // Returns the bitmap that replaces bmpResize and fills the four edges, which
                    // TransformCropPosition then adjusts.
                    bmpResize = CaculateCropPosColorWithWeighted1229(bmpResize, nDarkWeightedValue, ref iTop, ref iBottom, ref iLeft, ref iRight);
                    TransformCropPosition(bmpResize, ref iTop, ref iBottom, ref iLeft, ref iRight);
                    // Edges equal to the full working-copy frame mean there is nothing to trim, so
                    // the page is used as is.
                    if (iTop == 0 && iBottom == bmpResize.Height && iLeft == 0 && iRight == bmpResize.Width)
                    {
                        bmpCroped = bmp;
                    }
                    else
                    {
                        bmpCroped = CropWhiteSpaceWithRatioAndSkewAngle2(bmp, iTop, iBottom, iLeft, iRight);
                    }
                    // The blank check runs on the cropped page, so trimmed borders do not count
                    // toward content.
                    if (m_bBlankPageRemoval)
                    {
                        Console.WriteLine("Process ==> Blank Page Check");
                        if (!IsBlankPage(bmpCroped))
                        {
                            // Output format rule: 1bpp pages are always saved as BMP. Other pages
                            // are saved as BMP when the source extension is exactly ".BMP" or
                            // ".bmp", and as JPEG otherwise.
                            if (bmpCroped.PixelFormat == PixelFormat.Format1bppIndexed)
                            {
                                bmpCroped.Save(strDesFile, ImageFormat.Bmp);
                            }
                            else
                            {
                                if (Path.GetExtension(strSrcFile) == ".BMP" || Path.GetExtension(strSrcFile) == ".bmp")
                                {
                                    bmpCroped.Save(strDesFile, ImageFormat.Bmp);
                                }
                                else
                                {
                                    bmpCroped.Save(strDesFile, ImageFormat.Jpeg);
                                }
                            }
                            Thread.Sleep(100);
                            nSavedPageCount++;
                        }
                        else
                        {
                            Debug.WriteLine("File " + strDesFile + " is blank page.");
                            // 1 is the blank-page return code; no file is written for this page.
                            nBlankPageCount = 1;
                        }
                    }
                    else
                    {
                        if (bmpCroped.PixelFormat == PixelFormat.Format1bppIndexed)
                        {
                            bmpCroped.Save(strDesFile, ImageFormat.Bmp);
                        }
                        else
                        {
                            if (Path.GetExtension(strSrcFile) == ".BMP" || Path.GetExtension(strSrcFile) == ".bmp")
                            {
                                bmpCroped.Save(strDesFile, ImageFormat.Bmp);
                            }
                            else
                            {
                                bmpCroped.Save(strDesFile, ImageFormat.Jpeg);
                            }
                        }
                        nSavedPageCount++;
                    }
                    bmpCroped.Dispose();
                }
                else if (m_bBlankPageRemoval)
                {
                    Console.WriteLine("Process ==> Blank Page Check");
                    bmpCroped = CreateSmallImage(bmp);

                    if (!IsBlankPage(bmpCroped))
                    {
                        File.Copy(strSrcFile, strDesFile, true);
                        nSavedPageCount++;
                    }
                    else
                    {
                        Debug.WriteLine("File " + strDesFile.ToString() + " is blank page.");
                        nBlankPageCount = 1;
                    }

                    bmpCroped.Dispose();
                }

                if (bmp != null)
                {
                    bmp.Dispose();
                }


                if (bmpResize != null)
                {
                    bmpResize.Dispose();
                }


                ms.Close();
                ms.Dispose();

                return nBlankPageCount;
            }
            catch (OutOfMemoryException ee)
            {
                if (ms != null)
                {
                    ms.Close();
                    ms.Dispose();
                }

                MessageBox.Show(ee.ToString());
                return nBlankPageCount = 2;//outofmemory

            }
            catch (Exception ex)
            {
                if (ms != null)
                {
                    ms.Close();
                    ms.Dispose();
                }

                MessageBox.Show(ex.ToString());
                return nBlankPageCount = 3;
            }
        }

        /// <summary>
        /// Uses the instance flags set by ImageProcessSetting. The order is crop/deskew/blank
        /// check, rotation, punch holes, descreen, sharpen, tone, upscale. destBmp may end up as
        /// srcBmp itself or as a new bitmap. It is null only when the page is judged blank.
        /// </summary>
        public int OneImageProcess(Bitmap srcBmp, ref Bitmap destBmp)
        {
            int nWorkResult = 0;

            PixelFormat imageFormat = srcBmp.PixelFormat;
            try
            {
                float resolution = srcBmp.HorizontalResolution;
                int resX = srcBmp.Width;
                int resY = srcBmp.Height;

                // Scan source 0 takes the flatbed path: it crops (with optional deskew) only when
                // auto crop is on, and applies no blank check.
                if(m_nScanSource == 0)
                {
                    if (m_bIsAutoCrop)
                    {
                        Bitmap bmpCroped = AutoDeskewCropOnFlatbedScan(srcBmp);
                        destBmp = bmpCroped;
                    }
                    else
                    {
                        destBmp = srcBmp;
                        
                    }
                }
                else
                {
                    // Crop white space.
                    if (m_bIsAutoCrop)
                    {
                        Debug.WriteLine("Image Process starting...");

                        Bitmap bmpResize = CreateSmallImageForDeskew7(srcBmp);

                        // Two profiles are sized by height and two by width. One
                        // GetConvolutionMatrix pass fills them, and both crop and skew detection
                        // use them.
                        int[] convolutionx = new int[bmpResize.Height];
                        int[] convolutiony = new int[bmpResize.Height];

                        int[] convolutionx2 = new int[bmpResize.Width];
                        int[] convolutiony2 = new int[bmpResize.Width];

                        GetConvolutionMatrix(bmpResize, ref convolutionx, ref convolutiony, ref convolutionx2, ref convolutiony2);

                        int iTop = 0;
                        int iBottom = 0;
                        int iLeft = 0;
                        int iRight = 0;


                        // Crop edges are found on the unrotated working copy, before any deskew.
                        GetCropCoordinateFromMatrix(bmpResize, convolutionx, convolutiony, convolutionx2, convolutiony2, ref iTop, ref iBottom, ref iLeft, ref iRight);

                        if (m_bIsAutoDeskew)
                        {
                            Debug.WriteLine("Process ==> deskew");
                            GetSkewAngleFromMatrix(bmpResize, convolutionx, convolutiony, convolutionx2, convolutiony2, iTop, iBottom, iLeft, iRight);

                            srcBmp = DoSkewWithWhiteBackGround(srcBmp);
                        }

                        // resX and resY were read from the page as passed in, before deskew
                        // replaced srcBmp, so the transform gets the original dimensions.
                        TransformCropPositionNew(srcBmp, resX, resY, ref iTop, ref iBottom, ref iLeft, ref iRight);

                        Bitmap bmpCroped = CropWhiteSpaceDirectory(srcBmp, iTop, iBottom, iLeft, iRight);


                        if (m_bIsBlankPageRemoval)
                        {
                            if (!IsBlankPage(bmpCroped))
                            {
                                destBmp = bmpCroped;
                            }
                            else
                            {
                                destBmp = null;
                                nWorkResult = 1;
                            }
                        }
                        else
                        {
                            destBmp = bmpCroped;
                        }

                        // Disposes the bitmap currently in srcBmp (the deskewed one if deskew
                        // ran); only the cropped result survives in destBmp.
                        if (srcBmp != null)
                        {
                            srcBmp.Dispose();
                        }

                        if (bmpResize != null)
                        {
                            bmpResize.Dispose();
                        }

                    }
                    else if (m_bIsBlankPageRemoval)
                    {
                        Console.WriteLine("Process ==> Blank Page Check");
                        Bitmap bmpCroped = CreateSmallImage(srcBmp);
                        if (!IsBlankPage(bmpCroped))
                        {
                            destBmp = srcBmp;
                        }
                        else
                        {
                            destBmp = null;
                            nWorkResult = 1;
                        }
                        
                    }
                    else
                    {
                        destBmp = srcBmp;
                    }
                }


                System.GC.Collect();

                // if page is removed by blank page check..
                if(destBmp == null)
                {
                    srcBmp.Dispose();

                    return nWorkResult;
                }

                Bitmap tmpBmp = destBmp;

                ///////////////
                // ROTATION //
                /////////////
                if (m_bIsAutoRotation)
                {
                    // AutoRotation returns the bitmap that replaces destBmp for all later steps.
                    tmpBmp = AutoRotation(destBmp);
                    destBmp = tmpBmp;
                }

                ///////////////////////
                // Remove punch hole //
                /////////////////////
                if (m_bIsRemovePunchHole)
                {
                    // The return value only decides whether a debug message is written; the
                    // pipeline continues either way.
                    if (!xRemovePunchHoles(destBmp))
                    {
                        Debug.WriteLine("Remove Punch Hole failed....");
                    }

                    if(m_nDocumentType == TEXT_TYPE)
                    {
                        // Text documents get an extra tone pass with contrast 18, brightness -5
                        // and gamma 0.92. The argument order matches the call further down.
                        tmpBmp = ContrastAndBrightnessAndGamma(destBmp, 18, -5, 0.92);
                    }



                    destBmp = tmpBmp;

                }


                //////////////////////
                /// De-noise/Descreen
                ////////////////////
                double sigma = iResolution >> 1;
                if (sigma > 300)
                {
                    sigma = 300;
                }

                // Short-circuit evaluation means DeNoise runs only when descreen is enabled.
                if (m_bIsDescreen && !DeNoise(destBmp, sigma))
                {
                    Debug.WriteLine("Remove Punch Hole failed....");
                }


                /////////////
                ///Sharpen
                ///////////
                if (m_bIsUnsharpMask)
                {
                    tmpBmp = UnsharpGaussian3x3(destBmp, 1.5F);




                    destBmp = tmpBmp;
                }

                int adjBrightness = 0;
                int adjContrast = 0;
                float adjGammaCorrection = 1.0F;
                // Example with defaults (lineart -50, brightness 0, contrast 0). A 1bpp
                // text-enhanced page gets brightness -50, contrast 10 and gamma 0.7. A color
                // text-enhanced page gets brightness 0, contrast 10 and gamma 0.7.
                if (m_bIsTextEnhacne && imgFormat == PixelFormat.Format1bppIndexed)
                {
                    if ((m_nLineartBrightness + m_nBrightness) > 127)
                        adjBrightness = 127;
                    else if ((m_nLineartBrightness + m_nBrightness) < -127)
                        adjBrightness = -127;
                    else
                        adjBrightness = m_nLineartBrightness + m_nBrightness;

                    if (m_nContrast + 10 > 127)
                        adjContrast = 127;
                    else if (m_nContrast + 10 < -127)
                        adjContrast = -127;
                    else
                        adjContrast = m_nContrast + 10;

                    adjGammaCorrection = 0.7F;
                }
                else if (m_bIsTextEnhacne)
                {
                    //----- brightness
                    if (m_nBrightness > 127)
                        adjBrightness = 127;
                    else if (m_nBrightness < -127)
                        adjBrightness = -127;
                    else
                        adjBrightness = m_nBrightness;

                    //----- contrast
                    if (m_nContrast + 10 > 127)
                        adjContrast = 127;
                    else if (m_nContrast + 10 < -127)
                        adjContrast = -127;
                    else
                        adjContrast = m_nContrast + 10;
                    adjGammaCorrection = 0.7F;
                }
                else
                {
                    //----- brightness
                    if (m_nBrightness > 127)
                        adjBrightness = 127;
                    else if (m_nBrightness < -127)
                        adjBrightness = -127;
                    else
                        adjBrightness = m_nBrightness;

                    //----- contrast
                    if (m_nContrast > 127)
                        adjContrast = 127;
                    else if (m_nContrast < -127)
                        adjContrast = -127;
                    else
                        adjContrast = m_nContrast;
                }

                // Neutral values skip the tone pass entirely. Without text enhancement and with
                // zero brightness and contrast, destBmp is left untouched.
                if (adjBrightness != 0 || adjContrast != 0 || adjGammaCorrection != 1.0)
                {
                    tmpBmp = ContrastAndBrightnessAndGamma(destBmp, adjContrast, adjBrightness, adjGammaCorrection);
                    destBmp = tmpBmp;
                }

                // For Large Resolution..
                if(m_nResolution > 1200)
                {
                    tmpBmp = CreateLargeScaleImage(destBmp, m_nResolution);
                    destBmp = tmpBmp;

                }

                return nWorkResult;
            }
            catch (OutOfMemoryException ee)
            {
                MessageBox.Show(ee.ToString());
                return nWorkResult = 2;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return nWorkResult = 3;
            }
        }

        /// <summary>
        /// Flatbed crop. Edges are found on a contrast-adjusted, blurred and filtered working copy,
        /// and the skew is measured on that copy cut to the content. The full page is then rotated
        /// if deskew is on and cut. On any exception srcBmp is returned unchanged.
        /// </summary>
        public Bitmap AutoDeskewCropOnFlatbedScan(System.Drawing.Bitmap srcBmp)
        {
            string strSrcFile = string.Empty;

            try
            {
                int nDarkWeightedValue = 100;
                PixelFormat imageFormat = srcBmp.PixelFormat;

                Bitmap bmpResize = CreateSmallImageForDeskew6(srcBmp);

                // Every document type branch applies the same Contrast(10, -10) to the working
                // copy.
                if (m_nDocType == TEXT_TYPE)
                {
                    bmpResize = Contrast(bmpResize, 10, -10);
                }
                else if (m_nDocType == PHOTO_TYPE)
                {
                    bmpResize = Contrast(bmpResize, 10, -10);
                }
                else if (m_nDocType == PHOTOTEXT_TYPE)
                {
                    bmpResize = Contrast(bmpResize, 10, -10);
                }
                else
                {
                    bmpResize = Contrast(bmpResize, 10, -10);
                }

                // A 3x3 mean blur (each weight 1/9) is followed by ConvolutionFilter, before edge
                // detection.
                bmpResize = ConvolutionFilterForMean3x3Blur(bmpResize, 1.0 / 9, 0);

                bmpResize = ConvolutionFilter(bmpResize, true);

                // Keeps a reference to the filtered copy, because the crop search below assigns
                // its result to bmpResize.
                Bitmap bmpResizeClone = bmpResize;

                int iTop = 0;
                int iBottom = 0;
                int iLeft = 0;
                int iRight = 0;

                bmpResize = CaculateCropPosColorWithFilter7(bmpResize, nDarkWeightedValue, ref iTop, ref iBottom, ref iLeft, ref iRight);

                // Cuts the filtered copy to the detected region so that GetSkewAngle6 measures the
                // content only.
                var modifiedImage = CropWhiteSpaceDirectory(bmpResizeClone, iTop, iBottom, iLeft, iRight);

                if (m_bIsAutoDeskew)
                {
                    GetSkewAngle6(modifiedImage);
                    // Edge positions are transformed only when deskew is on; otherwise they reach
                    // CropWhiteSpaceWithRatio as found on the working copy.
                    TransformCropPosition(bmpResize, ref iTop, ref iBottom, ref iLeft, ref iRight);
                }




                bmpResize.Dispose();

                System.Diagnostics.Debug.WriteLine("Before DoSkew : " + DateTime.Now.ToString("hhmmss.fff"));

                if (m_bIsAutoDeskew)
                {
                    bmpResize = DoSkewForFlatbed(srcBmp);
                }
                else
                {
                    // Without deskew, the original srcBmp is cut directly.
                    bmpResize = srcBmp;
                }




                bmpResize = CropWhiteSpaceWithRatio(bmpResize, iTop, iBottom, iLeft, iRight);
                System.Diagnostics.Debug.WriteLine("After CropImage : " + DateTime.Now.ToString("hhmmss.fff"));
                System.Diagnostics.Debug.WriteLine("");
                System.GC.Collect();

                return bmpResize;
            }
            catch (OutOfMemoryException e2)
            {
                System.Diagnostics.Debug.WriteLine("AutoDeskewCropOnFlatbedScan -OutOfMemoryException " + DateTime.Now.ToString("hhmmss.fff"));
                MessageBox.Show(e2.Message);

                return srcBmp;
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
                return srcBmp;
            }
        }

        /// <summary>
        /// Crops one file into strDesFile. Returns false for a missing source, a tiny source or any
        /// exception, and true otherwise.
        /// </summary>
        public bool CropAImage(string strSrcFile, string strDesFile)
        {
            MemoryStream ms = null;

            try
            {

                int valueThreshold = 40;



                FileInfo tgtFile = new FileInfo(strSrcFile);
                if (!tgtFile.Exists)
                {
                    Console.WriteLine("file: {0} is not exist.", strSrcFile);
                    return (false);
                }


                // Source files of 62 bytes or less are deleted and reported as failures.
                if (tgtFile.Length <= 62)
                {
                    File.Delete(strSrcFile);
                    return (false);
                }


                Console.WriteLine("Crop the image {0:G} to {1:G}", strSrcFile, strDesFile);
                ms = new MemoryStream(File.ReadAllBytes(strSrcFile));
                m_srcBmp = new Bitmap(ms);
                Bitmap bmpCroped;
                int top = 0;
                int bottom = 0;
                int left = 0;
                int right = 0;

                bmpCroped = CreateSmallImage(m_srcBmp);
                // The threshold is 5 for 1bpp pages and 40 for all others.
                if (m_srcBmp.PixelFormat == PixelFormat.Format1bppIndexed)
                    valueThreshold = 5;
                bmpCroped = CaculateCropPosColor(bmpCroped, valueThreshold, ref top, ref bottom, ref left, ref right);

                // No trimmable border: the source file is copied unchanged to the destination.
                if (top == 0 && bottom == bmpCroped.Height && left == 0 && right == bmpCroped.Width)
                {
                    File.Copy(strSrcFile, strDesFile, true);
                    bmpCroped.Dispose();
                }
                else
                {
                    bmpCroped = CropWhiteSpace(bmpCroped, top, bottom, left, right);

                    if (bmpCroped.PixelFormat == PixelFormat.Format1bppIndexed)
                    {
                        bmpCroped.Save(strDesFile, ImageFormat.Bmp);
                    }
                    else
                    {

                        if (Path.GetExtension(strSrcFile) == ".BMP" || Path.GetExtension(strSrcFile) == ".bmp")
                        {
                            bmpCroped.Save(strDesFile, ImageFormat.Bmp);
                        }
                        else
                        {
                            bmpCroped.Save(strDesFile, ImageFormat.Jpeg);
                        }
                    }

                    bmpCroped.Dispose();


                }
                m_srcBmp.Dispose();
                ms.Close();
                ms.Dispose();

                return true;
            }
            catch (OutOfMemoryException)
            {
                if (ms != null)
                {
                    ms.Close();
                    ms.Dispose();
                }

                MessageBox.Show("Insufficient memory.");
                return false;
            }
            catch (Exception ex)
            {
                if (ms != null)
                {
                    ms.Close();
                    ms.Dispose();
                }

                MessageBox.Show(ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// Batch crop of every .jpg and .bmp file in a directory. Each output name is
        /// strDesFilePath followed directly by the file name, so the path must end with a
        /// separator. Each source file is deleted after it is handled.
        /// </summary>
        public void ImageCrop(string strSrcFilePath, string strDesFilePath)
        {
            MemoryStream ms = null;
            Bitmap bmp;

            try
            {
                int nDarkWeightedValue = 40;

                DirectoryInfo sourceDir = new DirectoryInfo(strSrcFilePath);
                if (!sourceDir.Exists)
                {
                    return;
                }

                string[] extensions = { ".jpg", ".bmp" };

                // Extensions are lowercased before matching, so ".JPG" and ".Bmp" files are
                // included.
                FileInfo[] files = sourceDir.EnumerateFiles().Where(f => extensions.Contains(f.Extension.ToLower())).ToArray();

                foreach (var file in files)
                {
                    // Files of 62 bytes or less are deleted and skipped.
                    if (file.Length <= 62)
                    {
                        File.Delete(file.FullName);
                        continue;
                    }

                    ms = new MemoryStream(File.ReadAllBytes(file.FullName));
                    bmp = new Bitmap(ms);
                    Bitmap bmpCroped;
                    int top = 0;
                    int bottom = 0;
                    int left = 0;
                    int right = 0;
                    bmpCroped = CreateSmallImage(bmp);

                    // Reset for each file, because a previous 1bpp file lowered it to 5.
                    nDarkWeightedValue = 40;
                    if (bmp.PixelFormat == PixelFormat.Format1bppIndexed)
                        nDarkWeightedValue = 5;
                    bmpCroped = CaculateCropPosColor(bmpCroped, nDarkWeightedValue, ref top, ref bottom, ref left, ref right);                    

                    if (top == 0 && bottom == bmpCroped.Height && left == 0 && right == bmpCroped.Width)
                    {
                        File.Copy(file.FullName, strDesFilePath + file.Name, true);
                    }
                    else
                    {
                        bmpCroped = CropWhiteSpace(bmpCroped, bmp, top, bottom, left, right);
                        if (bmpCroped.PixelFormat == PixelFormat.Format1bppIndexed)
                        {
                            bmpCroped.Save(strDesFilePath + file.Name, ImageFormat.Bmp);
                        }
                        else
                        {
                            if (Path.GetExtension(file.FullName) == ".BMP" || Path.GetExtension(file.FullName) == ".bmp")
                            {
                                bmpCroped.Save(strDesFilePath + file.Name, ImageFormat.Bmp);
                            }
                            else
                            {
                                bmpCroped.Save(strDesFilePath + file.Name, ImageFormat.Jpeg);
                            }
                            Thread.Sleep(200);
                        }
                    }

                    

                    bmpCroped.Dispose();
                    bmp.Dispose();
                    ms.Close();
                    ms.Dispose();

                    // Deletes the source after both the copy and the save paths.
                    File.Delete(file.FullName);
                }
            }
            catch (OutOfMemoryException eee)
            {
                if (ms != null)
                {
                    ms.Close();
                    ms.Dispose();
                }

                MessageBox.Show(eee.ToString());
            }
            catch (Exception ex)
            {
                if (ms != null)
                {
                    ms.Close();
                    ms.Dispose();
                }

                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Enlarges the page into a new 24-bit bitmap tagged with the given resolution and disposes
        /// the input. On out of memory it returns the input unchanged.
        /// </summary>
        public Bitmap CreateLargeScaleImage(Bitmap bmp, int resolution)
        {
            try
            {
                // Integer division: 2400 gives a factor of 2 and 3000 also gives 2, so a 1000x1400
                // page becomes 2000x2800; 1800 gives 1, which keeps the size.
                int scaleRatio = resolution / 1200;
                int newWidth = bmp.Width * scaleRatio;
                int newHeight = bmp.Height * scaleRatio;

                Bitmap newBmp = new Bitmap(newWidth, newHeight, PixelFormat.Format24bppRgb);
                newBmp.SetResolution(resolution, resolution);
                using (Graphics g = Graphics.FromImage(newBmp))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(bmp, new Rectangle(0, 0, newWidth, newHeight), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                }

                bmp.Dispose();

                return newBmp;
            }
            catch(OutOfMemoryException ee)
            {
                Debug.WriteLine("Large Scale Conversion failed(OutOfMemoryException):{0}", ee.Message);
                return bmp;

            }
        }
    }
}
