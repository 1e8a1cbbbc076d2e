/*
 * Loads scanned page images, optionally deskews and crops them to the page area, drops blank
 * pages, and runs a chain of enhancement passes over the result. The caller constructs it with
 * resolution and color mode, then calls ImageProcessSetting to turn features on, then calls
 * OneImageProcess for each page (or vImageProcessForOneImage for a file), and finally calls
 * ImageProcessFinished. Feature flags, brightness/contrast and the blank threshold live in fields
 * that those calls share. Native libraries are reached through P/Invoke declarations for
 * orientation detection, punch-hole removal, denoise, edge correction, color matching and photo
 * refresh.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;


namespace ScannerImage
{
    internal partial class ImageProcess
    {
        #region ENGINE Define
        /// <summary>
        /// Document-type codes stored in m_nDocumentType. Both constructors default to PHOTO_TYPE.
        /// In OneImageProcess only TEXT_TYPE changes behaviour: it adds an extra contrast pass
        /// after punch-hole removal.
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
        /// Bit flags that can be OR-ed together and are handed to AutoRotationInit by
        /// ImageProcessSetting. NS_LANGUAGE_ALL (0x0f0f) sets every named bit plus 0x0800, which
        /// has no named flag.
        /// </summary>
        private const int NS_LANGUAGE_CHINESE_TRADITIONAL = 0x0001;
        private const int NS_LANGUAGE_CHINESE_SIMPLIFIED = 0x0002;
        private const int NS_LANGUAGE_JAPANESE = 0x0004;
        private const int NS_LANGUAGE_KOREAN = 0x0008;
        private const int NS_LANGUAGE_LATIN = 0x0100;
        private const int NS_LANGUAGE_GREEK = 0x0200;
        private const int NS_LANGUAGE_RUSSIAN = 0x0400;
        private const int NS_LANGUAGE_ALL = 0x0f0f;
        #endregion

        private Bitmap m_srcBmp;
        private Bitmap m_bmpResize;
        private Double m_dbStdDev = 0;
        private double m_dbDeskewAngle;
        private bool m_bIsFirstTiffPage = true;
        private Bitmap m_tiff;

        /// <summary>
        /// iResolution drives the gap values and the descreen strength. imgFormat comes from the
        /// scan color mode given to the constructor, not from each bitmap, and it decides whether
        /// the lineart text-enhance branch runs.
        /// </summary>
        internal int iResolution;
        internal PixelFormat imgFormat;
        private EncoderParameters g_myEncoderParameters;
        private ImageCodecInfo g_jgpEncoder;
        /// <summary>
        /// Divides the resolution in the gap formulas. The constructors and both
        /// ImageProcessSetting overloads set it to 1.0, so the gaps are plain fractions of the
        /// resolution.
        /// </summary>
        double g_dbScaleRatio = 1.0;

        private CoordinateXY g_cTop;
        private CoordinateXY g_cBottom;
        private CoordinateXY g_cLeft;
        private CoordinateXY g_cRight;
        private CoordinateXY g_cTop_0;
        private CoordinateXY g_cBottom_0;
        private CoordinateXY g_cLeft_0;
        private CoordinateXY g_cRight_0;

        private bool m_bIsAutoCrop;                         // 自動裁剪
        private bool m_bIsAutoDeskew;
        private bool m_bIsBlankPageRemoval;
        private bool m_bIsAutoRotation;                     // 方向檢測
        private bool m_bIsTextEnhacne;                      // 文字增強
        private bool m_bIsUnsharpMask;
        private bool m_bIsDescreen;
        private bool m_bIsRemovePunchHole;

        private int m_nGapOfTopMost;                                        // 畫上方切線時，高度的比例
        private int m_nGapOfBottomMost;                                     // 畫下方切線時，高度的比例
        private int m_nLineartBrightness;                                   // Lineart的亮度
        private int m_nDocumentType;                                       // 文件類別 ( 0 : Text , 1 : Photo, 2 : Text and Photo )

        #region ImageProcess setting

        // ScanAteway Setting
        private int m_nScanSource;
        /// <summary>
        /// Clamped to the range -127..127 in OneImageProcess before use. Both fields are reset to 0
        /// by the short ImageProcessSetting overload.
        /// </summary>
        private int m_nBrightness;
        private int m_nContrast;
        private int m_nResolution;

        // Image setting
        private bool m_bIsWhitBackground;
        private bool m_bIsInvert;

        // Enhance setting
        private bool m_bIsEdgeCorrection;
        /// <summary>
        /// Zero skips the despeckle step; any other value is passed on to Despeckle.
        /// </summary>
        private int m_nDenoise;

        // custom setting
        private int m_nBlankPageThreshold;

        // Other
        private bool m_bIsColorMatch;

        /// <summary>
        /// Like m_bIsColorMatch, this enables one optional pass in OneImageProcess. That pass runs
        /// after unsharp masking and before the brightness/contrast/gamma step.
        /// </summary>
        private bool m_bIsPhotoRefresh;
        #endregion

        /// <summary>
        /// Orientation-detection entry points used around auto rotation. MarshalAs(LPStr) overrides
        /// CharSet.Unicode, so the database path is sent as an ANSI string.
        /// </summary>
        [DllImport("nsOrientation.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool nsInitDocumentOrientation([MarshalAs(UnmanagedType.LPStr)] string DBPath);

        [DllImport("nsOrientation.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsSetDocumentLanguage(long language);

        [DllImport("nsOrientation.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsSetNormalText(bool bNormalText);

        /// <summary>
        /// The orientation is returned through the ref Orientation argument and the rejection flag
        /// through bRejected. WidthByte is passed separately from Width, so a row stride that
        /// differs from the pixel width can be described.
        /// </summary>
        [DllImport("nsOrientation.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern bool nsGetDocumentOrientation(IntPtr pBinaryImage, int Width, int Height, int WidthByte, Int16 Resolution, ref int Orientation, ref bool bRejected);

        [DllImport("nsOrientation.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsTermDocumentOrientation();
        #region Image process dll

        /// <summary>
        /// Native image filters that take source and destination IP_MAT structures by reference and
        /// report success as a bool.
        /// </summary>
        [DllImport("nsIPfeature.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int nsIPfeature();

        [DllImport("nsIPfeature.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsIPRemovePunchHoles(ref IP_MAT pSrc, ref IP_MAT pDst);

        [DllImport("nsIPfeature.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsIPDenoiseByBilateralFilter(ref IP_MAT pSrc, ref IP_MAT pDst, double sigma);

        [DllImport("nsIPfeature.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsIPEdgeCorrection(ref IP_MAT pSrc, ref IP_MAT pDst);

        [DllImport("nsIPfeature.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsIPDespeckleByMedianFilter(ref IP_MAT pSrc, ref IP_MAT pDst, int ksize);

        /// <summary>
        /// EntryPoint binds the same exported names from a second library under _W suffixes, so
        /// both libraries can be declared side by side. OneImageProcess takes the _W punch-hole
        /// path when the background is white.
        /// </summary>
        [DllImport("nsIPfeature_W.dll", EntryPoint = "nsIPfeature", CallingConvention = CallingConvention.Cdecl)]
        public static extern int nsIPfeature_W();

        [DllImport("nsIPfeature_W.dll", EntryPoint = "nsIPRemovePunchHoles", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsIPRemovePunchHoles_W(ref IP_MAT pSrc, ref IP_MAT pDst);

        [DllImport("nsIPfeature_W.dll", EntryPoint = "nsIPDenoiseByBilateralFilter", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsIPDenoiseByBilateralFilter_W(ref IP_MAT pSrc, ref IP_MAT pDst, double sigma);

        [DllImport("nsIPfeature_W.dll", EntryPoint = "nsIPEdgeCorrection", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool nsIPEdgeCorrection_W(ref IP_MAT pSrc, ref IP_MAT pDst);

        #endregion

        /// <summary>
        /// Declared with StdCall, unlike the Cdecl imports above. The first call sets a file name,
        /// and ColorMatchFun then works on raw pixel data given as lines, width and a BGR flag.
        /// </summary>
        [DllImport("ColorMatch.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetColorMatchFileName(string strCMFileName);
        [DllImport("ColorMatch.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorMatchFun(IntPtr pData, int Lines, int Width, Int16 IsBGR);
        /// <summary>
        /// Win32 call that reads a key from an INI-style file into retVal, copying at most size
        /// characters and using def when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);
        [DllImport("PhotoRefresh.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RefreshPhoto(BITMAPINFOHEADER pBitmapInfoHeader, IntPtr pData);

        /// <summary>
        /// Default setup: 300 dpi, 24-bit color, photo document type, white background. Feature
        /// flags keep their false defaults until ImageProcessSetting is called.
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
            g_dbScaleRatio = 1.0F;
            m_dbDeskewAngle = 0;
            // With iResolution 300 and ratio 1.0: top gap = 300 × 0.15 = 45 and bottom gap = 300 ×
            // 0.20 = 60, both truncated to int.
            m_nGapOfTopMost = (int)((float)iResolution * 0.15F / g_dbScaleRatio);
            m_nGapOfBottomMost = (int)((float)iResolution * 0.20F / g_dbScaleRatio);
            m_nLineartBrightness = 0;
            m_nDocumentType = PHOTO_TYPE;

            #region ImageProcess setting

            // ScanAteway Setting
            m_nScanSource = 1;
            m_nBrightness = 0;
            m_nContrast = 0;

            // Image setting
            m_bIsWhitBackground = true;

            #endregion
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but resolution, lineart brightness,
        /// document type and background come from the caller, and the pixel format follows
        /// scanColorMode.
        /// </summary>
        public ImageProcess(int resolution = 300, int scanColorMode = 2, int nLineartBrightness = 0, int nDocumentType = PHOTO_TYPE, bool IsWhiteBackground = true)
        {
            Debug.WriteLine("Image Process IsWhiteBackground = " + IsWhiteBackground);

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
            g_dbScaleRatio = 1.0F;
            m_dbDeskewAngle = 0;
            // BnW gives 1bpp indexed and CGrey gives 8bpp indexed. Any other mode keeps the 24bpp
            // default set just above.
            if (scanColorMode == (int)DeviceConfigInformation.ScanColorMode.BnW)   // Black and White
            {
                imgFormat = PixelFormat.Format1bppIndexed;
            }
            else if (scanColorMode == (int)DeviceConfigInformation.ScanColorMode.CGrey)  // Grayscale
                imgFormat = PixelFormat.Format8bppIndexed;

            m_nGapOfTopMost = (int)((float)iResolution * 0.15F / g_dbScaleRatio);
            m_nGapOfBottomMost = (int)((float)iResolution * 0.20F / g_dbScaleRatio);
            m_nLineartBrightness = nLineartBrightness;
            m_nDocumentType = nDocumentType;

            #region ImageProcess setting

            // ScanAteway Setting
            m_nScanSource = 1;
            m_nBrightness = 0;
            m_nContrast = 0;

            // Image setting
            m_bIsWhitBackground = IsWhiteBackground;

            #endregion
        }
        /// <summary>
        /// Short form: stores the feature flags and resets every other setting to its default (scan
        /// source 1, brightness and contrast 0, no invert or edge correction, denoise 0, blank
        /// threshold 5, no color match or photo refresh).
        /// </summary>
        public void ImageProcessSetting(bool bIsAutoCrop = false, bool bIsAutoDeskew = false, bool bIsBlankPageRemoval = false, bool bIsAutoRotation = false, bool bIsTextEnhance = false, bool bIsUnsharpMask = false, bool bIsDescreen = false, bool bIsRemovePunchHole = false, int nLanguage = NS_LANGUAGE_ALL)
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
                int nLang = NS_LANGUAGE_ALL;
                // Uses the caller's language only if it contains at least one named language bit.
                // For example, 0 or 0x0800 alone both become NS_LANGUAGE_ALL, while 0x0100 passes
                // Latin through. Extra unnamed bits ride along when a named bit is present.
                if ((nLanguage & (NS_LANGUAGE_CHINESE_TRADITIONAL | NS_LANGUAGE_CHINESE_SIMPLIFIED | NS_LANGUAGE_JAPANESE | NS_LANGUAGE_KOREAN | NS_LANGUAGE_LATIN | NS_LANGUAGE_GREEK | NS_LANGUAGE_RUSSIAN)) != 0)
                    nLang = nLanguage;
                // Auto rotation is initialised here, at setting time, so ImageProcessFinished must
                // later be called to release it through AutoRotationEnd.
                AutoRotationInit(nLang);
            }

            g_dbScaleRatio = 1.0F;

            // ScanAteway Setting
            m_nScanSource = 1;
            m_nBrightness = 0;
            m_nContrast = 0;

            m_bIsInvert = false;

            m_bIsEdgeCorrection = false;
            m_nDenoise = 0;
            m_nBlankPageThreshold = 5;
            m_bIsColorMatch = false;
            m_bIsPhotoRefresh = false;
        }
        /// <summary>
        /// Full form: stores every feature flag and every numeric setting from the arguments. Its
        /// defaults match the values the short form forces.
        /// </summary>
        public void ImageProcessSetting(bool bIsAutoCrop = false, bool bIsAutoDeskew = false, bool bIsBlankPageRemoval = false, bool bIsAutoRotation = false, bool bIsTextEnhance = false, bool bIsUnsharpMask = false, bool bIsDescreen = false, bool bIsRemovePunchHole = false, int nLanguage = NS_LANGUAGE_ALL, int nScanSource = 1, int nBrightness = 0, int nContrast = 0, bool bIsInvert = false, bool bIsEdgeCorrection = false, int nDenoise = 0, int nBlankPageThreshold = 5, bool bIsColorMatch = false, bool bIsPhotoRefresh = false)
        {
            Debug.WriteLine("ImageProcess ImageProcessSetting .......");
            Debug.WriteLine("Auto Crop = " + bIsAutoCrop);
            Debug.WriteLine("Auto Deskew = " + bIsAutoDeskew);
            Debug.WriteLine("BlankPageRemoval = " + bIsBlankPageRemoval);
            Debug.WriteLine("Auto Rotation = " + bIsAutoRotation);
            Debug.WriteLine("Text Enhance = " + bIsTextEnhance);
            Debug.WriteLine("UnsharpMask = " + bIsUnsharpMask);
            Debug.WriteLine("Descreen = " + bIsDescreen);
            Debug.WriteLine("RemovePunchHole = " + bIsRemovePunchHole);
            Debug.WriteLine("Brightness = " + nBrightness);
            Debug.WriteLine("Contrast = " + nContrast);
            Debug.WriteLine("Invert = " + bIsInvert);
            Debug.WriteLine("EdgeCorrection = " + bIsEdgeCorrection);
            Debug.WriteLine("Denoise = " + nDenoise);
            Debug.WriteLine("nBlankPageThreshold = " + nBlankPageThreshold);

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
                int nLang = NS_LANGUAGE_ALL;
                if ((nLanguage & (NS_LANGUAGE_CHINESE_TRADITIONAL | NS_LANGUAGE_CHINESE_SIMPLIFIED | NS_LANGUAGE_JAPANESE | NS_LANGUAGE_KOREAN | NS_LANGUAGE_LATIN | NS_LANGUAGE_GREEK | NS_LANGUAGE_RUSSIAN)) != 0)
                    nLang = nLanguage;
                AutoRotationInit(nLang);
            }

            g_dbScaleRatio = 1.0F;

            // ScanAteway Setting
            m_nScanSource = 1;

            // The caller's scan source replaces the 1 written just above. A value of 0 sends
            // OneImageProcess down the flatbed-only path.
            m_nScanSource = nScanSource;
            m_nBrightness = nBrightness;
            m_nContrast = nContrast;

            m_bIsInvert = bIsInvert;

            m_bIsEdgeCorrection = bIsEdgeCorrection;
            m_nDenoise = nDenoise;
            m_nBlankPageThreshold = nBlankPageThreshold;
            m_bIsColorMatch = bIsColorMatch;
            m_bIsPhotoRefresh = bIsPhotoRefresh;
        }
        /// <summary>
        /// Pairs with the AutoRotationInit call in ImageProcessSetting. Nothing is released when
        /// rotation was off.
        /// </summary>
        public void ImageProcessFinished()
        {
            if (m_bIsAutoRotation)
            {
                AutoRotationEnd();
            }
        }

        /// <summary>
        /// Processes one file to another. It uses its own crop, deskew and blank arguments rather
        /// than the m_bIsAutoCrop/m_bIsAutoDeskew/m_bIsBlankPageRemoval fields, but the blank
        /// threshold still comes from m_nBlankPageThreshold. It returns 0 when processing finished,
        /// 1 for a blank page, 2 on out-of-memory and 3 on any other exception. When both crop and
        /// blank removal are off, nothing is written and 0 is returned.
        /// </summary>
        public int vImageProcessForOneImage(string strSrcFile, string strDesFile, bool m_bAutoCrop, bool m_bDeskew, bool m_bBlankPageRemoval)
        {
            System.IO.MemoryStream fileStream = null;
            Bitmap srcBmp;
            Bitmap destBmp;
            int success = 0;
            int blankPageStatus = 0;
            bool bIsWhiteBackground = true;
            try
            {
                int threshold = 40;                 // 二值化之阀值，阀值增大，可认定图像中非空白部分范围增大，裁剪范围增大
                // Loads the file bytes into memory so the Bitmap is built from a stream rather
                // than holding the file open. The stream must stay open until srcBmp is disposed,
                // because GDI+ reads from it for the bitmap's lifetime.
                fileStream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(strSrcFile));
                srcBmp = new Bitmap(fileStream);
                Bitmap m_bmpResize6 = null;

                if (srcBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                    bIsWhiteBackground = true;
                else
                    bIsWhiteBackground = false;

                if (m_bAutoCrop)
                {
                    Debug.WriteLine("Crop File {0} Width:{1},Height:{2}", strSrcFile, srcBmp.Width, srcBmp.Height);

                    #region v2.0

                    // Crop and skew analysis work on the bitmap returned here, not on the full
                    // source.
                    m_bmpResize6 = CreateSmallImageForDeskew7(srcBmp);          // min(3300,width/3*2+(0.1+0.1)*width)
                    

                    if (m_bDeskew)
                    {
                        Console.WriteLine("Process ==> deskew");
                        // The angle is measured on the analysis bitmap, but the rotation is
                        // applied to the full source, which replaces srcBmp before cropping.
                        GetSkewAngleWithConvolutionAndMatrix(m_bmpResize6);
                        srcBmp = DoSkewWithWhiteBackGround(srcBmp);
                    }

                    int nTop = 0, nBottom = 0, nLeft = 0, nRight = 0;
                    // Replaces the earlier 40 just before the crop-position search, so 100 is the
                    // value that search actually receives.
                    threshold = 100;
                    m_bmpResize6 = CaculateCropPosColorWithWeighted1229(m_bmpResize6, threshold, ref nTop, ref nBottom, ref nLeft, ref nRight);
                    // Converts the coordinates found on the analysis bitmap before they are used
                    // against the source.
                    TransformCropPosition(m_bmpResize6, ref nTop, ref nBottom, ref nLeft, ref nRight);

                    // If the coordinates cover the whole analysis bitmap, no crop is made and the
                    // (possibly deskewed) source is saved unchanged.
                    if (nTop == 0 && nBottom == m_bmpResize6.Height && nLeft == 0 && nRight == m_bmpResize6.Width)
                    {
                        destBmp = srcBmp;
                    }
                    else
                    {
                        destBmp = CropWhiteSpaceWithRatioAndSkewAngle2(srcBmp, nTop, nBottom, nLeft, nRight);
                    }

                    if (m_bBlankPageRemoval)
                    {
                        Console.WriteLine("Process ==> Blank Page Check");
                        if (!IsBlankPage(destBmp, m_nBlankPageThreshold))
                        {
                            // 1bpp results always go to BMP. Other formats follow the source
                            // extension: only ".BMP" or ".bmp" keep BMP, and any other spelling or
                            // extension, ".Bmp" included, is saved as JPEG.
                            if (destBmp.PixelFormat == PixelFormat.Format1bppIndexed)
                                destBmp.Save(strDesFile, ImageFormat.Bmp);
                            else
                            {
                                if (System.IO.Path.GetExtension(strSrcFile) == ".BMP" || System.IO.Path.GetExtension(strSrcFile) == ".bmp")
                                    destBmp.Save(strDesFile, ImageFormat.Bmp);
                                else
                                    destBmp.Save(strDesFile, ImageFormat.Jpeg);
                            }

                            System.Threading.Thread.Sleep(100);
                            success++;
                        }
                        else
                        {
                            Debug.WriteLine("File " + strDesFile + " is blank page.");
                            blankPageStatus = 1;
                        }
                    }
                    else
                    {
                        if (destBmp.PixelFormat == PixelFormat.Format1bppIndexed)
                            destBmp.Save(strDesFile, ImageFormat.Bmp);
                        else
                        {
                            if (System.IO.Path.GetExtension(strSrcFile) == ".BMP" || System.IO.Path.GetExtension(strSrcFile) == ".bmp")
                                destBmp.Save(strDesFile, ImageFormat.Bmp);
                            else
                                destBmp.Save(strDesFile, ImageFormat.Jpeg);
                        }
                        success++;
                    }
                    destBmp.Dispose();

                    #endregion

                }
                else if (m_bBlankPageRemoval)
                {
                    Console.WriteLine("Process ==> Blank Page Check");
                    // Blank-page detection without cropping is run on the bitmap returned by
                    // CreateSmallImage, not on the full source.
                    destBmp = CreateSmallImage(srcBmp);
                    if (!IsBlankPage(destBmp, m_nBlankPageThreshold))
                    {
                        // A non-blank page is copied byte for byte, overwriting any existing
                        // destination, so no re-encoding takes place.
                        System.IO.File.Copy(strSrcFile, strDesFile, true);
                        success++;
                    }
                    else
                    {
                        Debug.WriteLine("File " + strDesFile.ToString() + " is blank page.");
                        blankPageStatus = 1;
                    }
                    destBmp.Dispose();
                }

                // Bitmaps are disposed before the stream is closed, keeping the stream alive for
                // as long as GDI+ may read from it.
                if (srcBmp != null)
                    srcBmp.Dispose();
                if(m_bmpResize6 != null)
                    m_bmpResize6.Dispose();
                fileStream.Close();
                fileStream.Dispose();
                return blankPageStatus;
            }
            catch (OutOfMemoryException oom)
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
                // Only the stream is released on failure; the error text is shown in a message box
                // and the code 2 or 3 is returned.
                MessageBox.Show(oom.ToString());
                return success = 2;
            }
            catch (Exception err)
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
                MessageBox.Show(err.ToString());
                return success = 3;
            }
        }

        /// <summary>
        /// Processes one bitmap in memory and hands the result back through destBmp. It returns 0
        /// for a kept page (destBmp set), 1 for a blank page (destBmp null), 2 on out-of-memory and
        /// 3 on other errors. Geometry comes first (flatbed crop, or feeder crop/deskew/blank
        /// check), then enhancement passes in a fixed order: rotation, punch holes, edge
        /// correction, descreen, despeckle, unsharp mask, color match, photo refresh,
        /// brightness/contrast/gamma and invert.
        /// </summary>
        public int OneImageProcess(Bitmap srcBmp, ref Bitmap destBmp)
        {
            int blankPageStatus = 0;
            bool bIsLineart = false;
            if (srcBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
                bIsLineart = true;
            
            try
            {
                float time = srcBmp.HorizontalResolution;
                int threshold = 40;                 // 二值化之阀值，阀值增大，可认定图像中非空白部分范围增大，裁剪范围增大
                int s_Width = srcBmp.Width;
                int s_Height = srcBmp.Height;

                if (m_nScanSource == 0)                                     // 非自動送紙的時候只做AutoCrop
                {
                    if (m_bIsAutoCrop)
                    {
                        // Exceptions rethrown by AutoDeskewCropOnFlatbedScan land in the catches
                        // below, becoming code 2 or 3.
                        Bitmap saveBitmap = AutoDeskewCropOnFlatbedScan(srcBmp);
                        destBmp = saveBitmap;
                    }
                    else
                        destBmp = srcBmp;
                }
                else
                {
                    #region AutoCrop
                    if (m_bIsAutoCrop)
                    {
                        System.Diagnostics.Debug.WriteLine("Image Process starting...");

                        #region v2.1 - v2.0
                        Bitmap m_bmpResize6 = null;
                        // The background colour picks both the analysis-bitmap routine and the
                        // matrix routine, so black-background scans use the ...9 and
                        // BlackBackground variants throughout.
                        if (m_bIsWhitBackground == false)
                            m_bmpResize6 = CreateSmallImageForDeskew9(srcBmp);          // min(3300,width/3*2+(0.1+0.1)*width)
                        else
                            m_bmpResize6 = CreateSmallImageForDeskew7(srcBmp);          // min(3300,width/3*2+(0.1+0.1)*width)
                        // The top and bottom arrays are sized by the analysis bitmap's height, and
                        // the left and right arrays by its width. The matrix routines fill them by
                        // ref.
                        int[] n_actBottom = new int[m_bmpResize6.Height];
                        int[] n_actTop = new int[m_bmpResize6.Height];
                        int[] n_actRight = new int[m_bmpResize6.Width];
                        int[] n_actLeft = new int[m_bmpResize6.Width];

                        if (!m_bIsWhitBackground)
                            GetConvolutionMatrixWithBlackBackground(m_bmpResize6, ref n_actTop, ref n_actBottom, ref n_actLeft, ref n_actRight);
                        else
                            GetConvolutionMatrixWithWhiteBackground(m_bmpResize6, ref n_actTop, ref n_actBottom, ref n_actLeft, ref n_actRight);

                        int c_nTop = 0, c_nBottom = 0, c_nLeft = 0, c_nRight = 0;
                        // Crop coordinates are taken from the matrix before deskew, on the
                        // unrotated analysis bitmap. The deskew-angle routines then reuse the same
                        // arrays and coordinates.
                        GetCropCoordinateFromMatrix(m_bmpResize6, n_actTop, n_actBottom, n_actLeft, n_actRight, ref c_nTop, ref c_nBottom, ref c_nLeft, ref c_nRight);

                        if (m_bIsAutoDeskew)
                        {
                            Debug.WriteLine("Process ==> deskew");

                            if(!m_bIsWhitBackground)
                                GetSkewAngleFromMatrixWithBlackBackground(m_bmpResize6, n_actTop, n_actBottom, n_actLeft, n_actRight, c_nTop, c_nBottom, c_nLeft, c_nRight);
                            else
                                GetSkewAngleFromMatrix(m_bmpResize6, n_actTop, n_actBottom, n_actLeft, n_actRight, c_nTop, c_nBottom, c_nLeft, c_nRight);
                            // srcBmp now refers to the rotated image. s_Width and s_Height were
                            // captured at the top, so the pre-deskew dimensions are what
                            // TransformCropPositionNew receives.
                            srcBmp = DoSkewWithWhiteBackGround(srcBmp);
                        }

                        TransformCropPositionNew(srcBmp, s_Width, s_Height, ref c_nTop, ref c_nBottom, ref c_nLeft, ref c_nRight);
                        Bitmap cropBmp = CropWhiteSpaceDirectory(srcBmp, c_nTop, c_nBottom, c_nLeft, c_nRight);

                        // The blank test runs on the cropped full-size bitmap. A blank page leaves
                        // destBmp null and status 1, and enhancement is then skipped.
                        if (m_bIsBlankPageRemoval)
                        {
                            if (!IsBlankPage(cropBmp, m_nBlankPageThreshold))
                            {
                                destBmp = cropBmp;

                            }
                            else
                            {
                                destBmp = null;
                                blankPageStatus = 1;
                            }
                        }
                        else
                        {
                            destBmp = cropBmp;
                        }

                        // Disposes whichever bitmap srcBmp refers to at this point, which is the
                        // rotated one when deskew ran. The analysis bitmap is then released as
                        // well.
                        if (srcBmp != null)
                            srcBmp.Dispose();
                        if (m_bmpResize6 != null)
                            m_bmpResize6.Dispose();
                        #endregion
                    }
                    #endregion
                    #region Blank Page Only
                    else if (m_bIsBlankPageRemoval)
                    {
                        Console.WriteLine("Process ==> Blank Page Check");
                        Bitmap smallBitmap = CreateSmallImage(srcBmp);
                        if (!IsBlankPage(smallBitmap, m_nBlankPageThreshold))
                        {
                            // A kept page passes the caller's own bitmap on to enhancement, so the
                            // in-place passes below act on it directly.
                            destBmp = srcBmp;
                        }
                        else
                        {
                            destBmp = null;
                            blankPageStatus = 1;
                        }
                        smallBitmap.Dispose();
                    }
                    #endregion
                    else
                    {
                        destBmp = srcBmp;
                    }
                }

                GC.Collect();
                #region Image Enhancement

                // Blank pages stop here with destBmp null and status 1; no enhancement pass runs.
                if (destBmp == null)
                {
                    srcBmp.Dispose();
                    return blankPageStatus;
                }

                // Passes that return a new bitmap replace destBmp through destBmpTemp. Passes that
                // return bool act on destBmp and only their success is logged.
                Bitmap destBmpTemp = destBmp;

                if (m_bIsAutoRotation)
                {
                    destBmpTemp = AutoRotation(destBmp);
                    destBmp = destBmpTemp;
                }
                if (m_bIsRemovePunchHole)
                {
                    // Black backgrounds use the nsIPfeature library path and white backgrounds use
                    // the _W library path.
                    if (!m_bIsWhitBackground)
                    {
                        if (!xRemovePunchHoles(destBmp))
                            Debug.WriteLine("Remove Punch Hole failed....");
                    }
                    else
                    {
                        if (!xRemovePunchHoles_W(destBmp))
                            Debug.WriteLine("Remove Punch Hole failed....");
                    }
                    // Arguments follow the order used at the final call: contrast 18, brightness
                    // -5, gamma 0.92. For any other document type, destBmpTemp still equals
                    // destBmp, so the assignment below leaves it unchanged.
                    if (m_nDocumentType == TEXT_TYPE)                    // text 才做
                        destBmpTemp = ContrastAndBrightnessAndGamma(destBmp, 18, -5, 0.92);
                    destBmp = destBmpTemp;
                }

                if (m_bIsEdgeCorrection)
                {
                    if (!EdgeCorrection(destBmp))
                        Debug.WriteLine("Remove Punch Hole failed....");
                }

                // Integer division, then capped at 300. For example, 300 dpi gives 150, 600 gives
                // 300, and 1200 gives 600, which is capped to 300.
                double maxStrength = iResolution / 2;
                if (maxStrength > 300)
                    maxStrength = 300;
                if (m_bIsDescreen)
                {
                    if (!DeNoise(destBmp, maxStrength))
                        Debug.WriteLine("DeNoise failed....");
                }
                
                if (m_nDenoise != 0)
                {
                    if (!Despeckle(destBmp, m_nDenoise))
                        Debug.WriteLine("Despeckle failed....");
                }

                if (m_bIsUnsharpMask)
                {
                    destBmpTemp = UnsharpGaussian3x3(destBmp, 1.5f);
                    destBmp = destBmpTemp;
                }

                if (m_bIsColorMatch)
                {
                    ColorMatch(ref destBmp);
                }

                if (m_bIsPhotoRefresh)
                {
                    PhotoRefresh(ref destBmp);
                }

                // Neutral values. The final adjustment runs only if one of them changes below.
                int brightness = 0;
                int contrast = 0;
                float gamma = 1.0f;
                // For Text
                if (m_bIsTextEnhacne && imgFormat == PixelFormat.Format1bppIndexed)
                {
                    // Lineart text enhance adds the lineart brightness to the user brightness,
                    // adds 10 to contrast and uses gamma 0.7. For example, 100 + 50 = 150 clamps
                    // to 127, and contrast 120 + 10 = 130 clamps to 127.
                    if (m_nLineartBrightness + m_nBrightness > 127)
                        brightness = 127;
                    else if (m_nLineartBrightness + m_nBrightness < -127)
                        brightness = -127;
                    else
                        brightness = m_nLineartBrightness + m_nBrightness;

                    if (m_nContrast + 10 > 127)
                        contrast = 127;
                    else if (m_nContrast + 10 < -127)
                        contrast = -127;
                    else
                        contrast = m_nContrast + 10;
                    
                    gamma = 0.7f;
                }
                else if (m_bIsTextEnhacne)
                {
                    // Non-lineart text enhance uses the user brightness alone, with the same +10
                    // contrast and gamma 0.7.
                    if (m_nBrightness > 127)
                        brightness = 127;
                    else if (m_nBrightness < -127)
                        brightness = -127;
                    else
                        brightness = m_nBrightness;

                    if (m_nContrast + 10 > 127)
                        contrast = 127;
                    else if (m_nContrast + 10 < -127)
                        contrast = -127;
                    else
                        contrast = m_nContrast + 10;

                    gamma = 0.7f;
                }
                else
                {
                    // Without text enhance, only the clamped user values are applied and gamma
                    // stays at 1.0.
                    if (m_nBrightness > 127)
                        brightness = 127;
                    else if (m_nBrightness < -127)
                        brightness = -127;
                    else
                        brightness = m_nBrightness;

                    if (m_nContrast > 127)
                        contrast = 127;
                    else if (m_nContrast < -127)
                        contrast = -127;
                    else
                        contrast = m_nContrast;
                }

                // With all settings at 0 and text enhance off, this step is skipped. With text
                // enhance on and zero settings, contrast 10 and gamma 0.7 still trigger it.
                if (brightness != 0 || contrast != 0 || gamma != 1.0f)
                {
                    destBmpTemp = ContrastAndBrightnessAndGamma(destBmp, contrast, brightness, gamma);
                    destBmp = destBmpTemp;
                }

                // Runs last, so inversion sees every earlier adjustment.
                if (m_bIsInvert)
                {
                    ColorInvert(ref destBmp);
                }

                #endregion
                return blankPageStatus;
            }
            catch (OutOfMemoryException oom)
            {
                // Only out-of-memory is reported in a message box; other errors are logged and
                // returned as 3. destBmp may already hold a partly processed image when either
                // code is returned.
                Debug.WriteLine("OneImageProcess : " + oom.Message.ToString());
                MessageBox.Show(oom.ToString());
                return blankPageStatus = 2;
            }
            catch (Exception err)
            {
                Debug.WriteLine("OneImageProcess : " + err.Message.ToString());
                return blankPageStatus = 3;
            }
        }

        #region For Flatbed scanner
        /// <summary>
        /// Flatbed path: it finds crop coordinates and a skew angle on a filtered analysis bitmap,
        /// then rotates and crops the full source. Errors are logged and rethrown.
        /// </summary>
        public Bitmap AutoDeskewCropOnFlatbedScan(Bitmap srcBmp)
        {
            string strDesFile = string.Empty;
            bool bIsWhiteBackground = true;
            try
            {
                int threshold = 100;                 // 二值化之阀值，阀值增大，可认定图像中非空白部分范围增大，裁剪范围增大

                if (srcBmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                    bIsWhiteBackground = true;
                else
                    bIsWhiteBackground = false;

                System.Drawing.Bitmap bmpFiltered = null;
                // Every analysis step below reassigns m_bmpResize6 to the result of the previous
                // step.
                System.Drawing.Bitmap m_bmpResize6 = CreateSmallImageForDeskew6(srcBmp);
                // Increase contrast to get better Crop position
                if (m_nDocumentType == TEXT_TYPE)
                {
                    // Every document-type branch, including unlisted values, makes the same
                    // Contrast(10, -10) call before edge detection.
                    m_bmpResize6 = Contrast(m_bmpResize6, 10, -10);
                }
                else if (m_nDocumentType == PHOTOTEXT_TYPE)
                {
                    m_bmpResize6 = Contrast(m_bmpResize6, 10, -10);
                }
                else if (m_nDocumentType == PHOTO_TYPE)
                {
                    m_bmpResize6 = Contrast(m_bmpResize6, 10, -10);
                }
                else
                    m_bmpResize6 = Contrast(m_bmpResize6, 10, -10);

                // 0.1111… is 1/9, the weight that makes nine equal 3x3 cells sum to one.
                m_bmpResize6 = ConvolutionFilterForMean3x3Blur(m_bmpResize6, 0.1111111111111111, 0);
                m_bmpResize6 = ConvolutionFilter(m_bmpResize6, true);
                // Keeps the filtered bitmap, because the next call reassigns m_bmpResize6.
                bmpFiltered = m_bmpResize6;

                int nTop = 0, nBottom = 0, nLeft = 0, nRight = 0;
                m_bmpResize6 = CaculateCropPosColorWithFilter7(m_bmpResize6, threshold, ref nTop, ref nBottom, ref nLeft, ref nRight);
                
                // The skew angle is measured only inside the detected crop area of the filtered
                // bitmap.
                bmpFiltered = CropWhiteSpaceDirectory(bmpFiltered, nTop, nBottom, nLeft, nRight);
                
                if (m_bIsAutoDeskew)
                {
                    GetSkewAngle6(bmpFiltered);
                    // Coordinates are converted only when deskewing. Without deskew, the raw
                    // analysis coordinates go straight to CropWhiteSpaceWithRatio.
                    TransformCropPosition(m_bmpResize6, ref nTop, ref nBottom, ref nLeft, ref nRight);
                }

                // Disposed only after TransformCropPosition has read it. The variable is then
                // reused for the full-size result.
                m_bmpResize6.Dispose();

                Debug.WriteLine("Before DoSkew : " + System.DateTime.Now.ToString("hhmmss.fff"));
                // Deskew rotates the full source. Otherwise the caller's bitmap itself is passed
                // to the crop.
                if (m_bIsAutoDeskew)
                    m_bmpResize6 = DoSkewForFlatbed(srcBmp);
                else
                    m_bmpResize6 = srcBmp;

                m_bmpResize6 = CropWhiteSpaceWithRatio(m_bmpResize6, nTop, nBottom, nLeft, nRight);

                Debug.WriteLine("After CropImage : " + System.DateTime.Now.ToString("hhmmss.fff"));
                Debug.WriteLine("");

                GC.Collect();

                return m_bmpResize6;
            }
            catch (System.OutOfMemoryException oom)
            {
                Debug.WriteLine("AutoDeskewCropOnFlatbedScan - OutOfMemoryException " + System.DateTime.Now.ToString("hhmmss.fff"));
                // Rethrown so that OneImageProcess maps the failure to code 2 (out-of-memory) or
                // code 3 (any other error).
                throw oom;
            }
            catch (Exception err)
            {
                Debug.WriteLine("AutoDeskewCropOnFlatbedScan : " + err.Message.ToString());
                throw err;
            }
        }
        #endregion
    }
}
