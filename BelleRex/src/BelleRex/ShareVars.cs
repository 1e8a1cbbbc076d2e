/*
 * Holds application-wide state as static fields, so any class in the assembly can read or change
 * it without passing objects around. App.Application_Startup sets the argument count and, when
 * exactly three arguments arrive, the three path fields. The other groups hold completion counters
 * for the scan, processing and output stages, and the current image-processing, output and scanner
 * settings. Nothing here enforces an order of writes and reads.
 */
using System.Windows;

namespace BelleRex
{
    /// <summary>
    /// All members are static, so each value exists once per process and every reader sees the same
    /// copy.
    /// </summary>
    public class ShareVars
    {
        // global variables by args
        internal static int m_nArgsCount = 0;

        /// <summary>
        /// These three are filled in argument order (ini destination, processing path, output path)
        /// only when exactly three arguments are given; with any other count App leaves them null.
        /// </summary>
        internal static string m_strProcIniDst = null;
        internal static string m_strProcPath = null;
        internal static string m_strOutPath = null;



        // for check processing is complete or not

        internal static int m_nScanDone = 0;
        /// <summary>
        /// Each Complete and Count pair gives progress as a fraction; for example 3 of 10 files
        /// scanned means 30 percent.
        /// </summary>
        internal static int m_nSpiScanFileComplete = 0; // how many image files are scanned
        internal static int m_nSpiScanFileCount = 0;    // how many image files should be scanned
        internal static int m_nProcDone = 0;
        internal static int m_nProcFileComplete = 0; // how many image files are proceeded
        internal static int m_nProcFileCount = 0;    // how many image files should be proceeded
        internal static int m_nDoOut = 0;
        internal static int m_nOutDone = 0;
        internal static int m_nOutFileCount = 0; // how many file output (image, text, pdf) are done

        // Image Proc.
        internal static int m_nAutoCrop;
        /// <summary>
        /// Fields from here on have no initializer, so they start as 0, false or null until
        /// assigned.
        /// </summary>
        internal static bool m_bAutoCrop;
        internal static int m_nAutoDeskew;
        internal static bool m_bAutoDeskew;
        internal static int m_nBlankPageRemoval;
        internal static bool m_bBlankPageRemoval;
        internal static int m_nAutoRotation;
        internal static bool m_bAutoRotation;
        internal static int m_nTextEnhance;
        internal static bool m_bTextEnhance;
        internal static int m_nUnsharpMask;
        internal static bool m_bUnsharpMask;
        internal static int m_nDescreen;
        internal static bool m_bDescreen;
        internal static int m_nPunchHolesRemoval;
        internal static bool m_bPunchHolesRemoval;
        internal static int m_nRotation;
        internal static int m_nColorDropOutIdx;
        internal static int m_nColorDropOutFilterThreshold;
        internal static int m_nColorDropOutFilterThresholdEnable;

        // Output
        internal static int m_nCustomFilenameSelected;
        internal static string m_strCustomFilename;
        internal static int m_nCustomFilenameStartSerialNum;
        internal static string m_strScanTo;
        internal static string m_strFileType;
        internal static string m_strSavePath;
        internal static int m_nSearchablePDF;
        internal static string m_strSearchableLang;
        internal static int m_nFileCompression;

        // Scanner
        internal static int m_nScanModeIdx;
        internal static int m_nASide_Color;
        internal static int m_nASide_Gray;
        internal static int m_nASide_BW;
        internal static int m_nBSide_Color;
        internal static int m_nBSide_Gray;
        internal static int m_nBSide_BW;
        internal static int m_nSource;
        internal static int m_nMode;
        internal static int m_nResolution;
        internal static int m_nBrightness;
        internal static int m_nContrast;
        internal static string m_strSpiSaveMainFilename; // main filename
        internal static int m_nLineartBrightnessOffset;
        internal static int m_nOriginalTypeIdx;

    }
}
