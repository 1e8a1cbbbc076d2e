/*
 * Holds the application's shared scan configuration and runtime state as internal static fields,
 * with no methods of its own. The fields fall into groups: startup paths and ini files, one block
 * per output destination (folder, email, print, PDF, application, OCR, BCR, Dropbox, Google
 * Drive), scanner parameters, image tuning values, the active "Scan to" selection, and lists of
 * file paths. Any code in the assembly reads and writes the same copies directly, so a value set
 * by one window is what another window later reads. Nothing here orders those reads and writes or
 * guards them with locks, so a field read before anything assigns it returns its default value.
 */
using System.Windows;
using System.Windows.Media.Animation;

using System.Security.Principal;


using System.Drawing.Printing;

using System.Collections.Generic; // List를 사용하기 위해 추가
using System.Windows.Interop;
using System.Windows.Threading;

namespace BtnMgr
{
    /// <summary>
    /// The class has no instance members. Each field is static, so there is exactly one copy per
    /// application domain, and creating an instance of the class would carry no state.
    /// </summary>
    public class CScanGlobal
    {
        // 기본셋팅
        internal static string m_strAppPath;                 // 실행 경로
        internal static string m_strLanguageIni;             // 언어셋팅 ini
        internal static string m_strBtnMgrIni;               // 프로그램 설정 ini
        internal static string m_strModel;                   // 모델명 추가 코드
        internal static string m_strBelleRexExe;            // 실행파일
        internal static string m_strBelleRexInTaskManagerName;  // 프로세스 관리자에 나타나는 실행파일
        internal static string m_strProcIniSrc;              // 이미지처리 설정파일(원본)
        internal static string m_strProcIniDst;              // 이미지처리 설정파일(반환값 포함)
        /// <summary>
        /// The explicit 0 matches the default an int already gets, so this initializer does not
        /// change the starting value.
        /// </summary>
        internal static int m_nSCOnly = 0;                   // 스캔만 하기
        internal static int m_nCloseBCR1st;                  // 첫페이지 BCR 완료하면 스캔창 닫기
        internal static int m_nMaxEmailAttach;               // 최대 이메일 첨부 개수
        internal static int m_nMaxPrintPage;                 // 최대 인쇄 페이지 수

        internal static string m_strUserAppDataLocalModel;
        internal static string m_strTempPath;                // 다이얼로그에서 선택된 임시 저장 경로
        internal static string m_strProcPath;                // 이미지 처리가 시작 되어지는 경로
        internal static string m_strOutPath;                 // typeDlg에서 다음 버튼을 누르게 되면 모든 처리 파일은 이 폴더에 위치하게 된다. 다음 button함수를 호출해서도 안된다.
        /// <summary>
        /// Because this is a plain static bool with no locking or volatile marker, code that polls
        /// it from another thread has no memory-visibility guarantee from this declaration alone.
        /// </summary>
        internal static bool m_bSpiScanFileComplete = false; // spi에서 이미지 데이터를 파일 수신이 완료되었음을 의미한다.
        internal static string m_strScanTo;

        internal static int m_nAutoSave;
        internal static int m_nCustomFilenameSelected;
        internal static string m_strCustomFilename;

        /// <summary>
        /// The Folder, Email, PDF, Dropbox and Google Drive blocks each declare the same eight
        /// fields in the same order. The Print, Application, OCR and BCR blocks each declare a
        /// smaller set of fields.
        /// </summary>
        internal static string m_strFolder_Title;
        internal static string m_strFolder_SavePath;
        /// <summary>
        /// The content string and the index below it are separate fields. Assigning one does not
        /// change the other, so code that updates a destination's file type has to set both fields.
        /// </summary>
        internal static string m_strFolder_FileTypeContent;
        internal static int m_nFolder_FileTypeIdx;
        internal static int m_nFolder_SearchablePDF;
        internal static string m_strFolder_OCRLanguage;
        internal static int m_nFolder_OpenAfterProcessingDone;
        internal static int m_nFolder_FileCompression;

        internal static string m_strEmail_Title;
        internal static string m_strEmail_SavePath;
        internal static string m_strEmail_FileTypeContent;
        internal static int m_nEmail_FileTypeIdx;
        internal static int m_nEmail_SearchablePDF;
        internal static string m_strEmail_OCRLanguage;
        internal static int m_nEmail_OpenAfterProcessingDone;
        internal static int m_nEmail_FileCompression;

        internal static string m_strPrint_Title;
        internal static string m_strPrint_Printer;
        internal static string m_strPrint_SavePath;

        internal static string m_strPDF_Title;
        internal static string m_strPDF_SavePath;
        internal static string m_strPDF_FileTypeContent;
        internal static int m_nPDF_FileTypeIdx;
        internal static int m_nPDF_SearchablePDF;
        internal static string m_strPDF_OCRLanguage;
        internal static int m_nPDF_OpenAfterProcessingDone;
        internal static int m_nPDF_FileCompression;

        internal static string m_strApplication_Title;
        internal static string m_strApplication_Path;
        internal static string m_strApplication_SavePath;
        internal static string m_strApplication_FileTypeContent;
        internal static int m_nApplication_FileTypeIdx;

        internal static string m_strOCR_Title;
        internal static string m_strOCR_SavePath;
        internal static string m_strOCR_FileTypeContent;
        internal static int m_nOCR_FileTypeIdx;
        internal static string m_strOCR_OCRLanguage;
        internal static int m_nOCR_OpenAfterProcessingDone;

        internal static string m_strBCR_Title;
        internal static string m_strBCR_Application;
        internal static string m_strBCR_ApplicationPath;
        internal static string m_strBCR_Language;
        internal static string m_strBCR_SavePath;

        internal static string m_strDropbox_Title; // 다이얼로그 타이틀
        internal static string m_strDropbox_SavePath;
        internal static string m_strDropbox_FileTypeContent;
        internal static int m_nDropbox_FileTypeIdx;
        internal static int m_nDropbox_SearchablePDF;
        internal static string m_strDropbox_OCRLanguage;
        internal static int m_nDropbox_OpenAfterProcessingDone;
        internal static int m_nDropbox_FileCompression;

        internal static string m_strGoogleDrive_Title; // 다이얼로그 타이틀
        internal static string m_strGoogleDrive_SavePath;
        internal static string m_strGoogleDrive_FileTypeContent;
        internal static int m_nGoogleDrive_FileTypeIdx;
        internal static int m_nGoogleDrive_SearchablePDF;
        internal static string m_strGoogleDrive_OCRLanguag;
        internal static int m_nGoogleDrive_OpenAfterProcessingDone;
        internal static int m_nGoogleDrive_FileCompression;

        /// <summary>
        /// Each Idx field and its matching Spi field are stored independently, and nothing in this
        /// class derives one from the other. After changing one of them, the other still holds its
        /// previous value until it is also assigned.
        /// </summary>
        internal static int m_nScanSourceIdx;
        internal static int m_nSpiScanSource; // 내부코드값

        internal static int m_nScanModeIdx;
        internal static int m_nSpiScanMode;   // 내부코드값

        internal static int m_nFrontSideColor;
        internal static int m_nFrontSideGray;
        internal static int m_nFrontSideBW;
        internal static int m_nRareSideColor;
        internal static int m_nRareSideGray;
        internal static int m_nRareSideBW;

        internal static int m_nThickMediaMode;

        /// <summary>
        /// The size is kept as a string, while the scanner dimensions are held in the two separate
        /// ints below. A change to the string leaves the width and height values as they were.
        /// </summary>
        internal static string m_strScanSize;
        internal static int m_nLongSheetLength;   // 사용자가 설정한 긴 시트의 길이 값
        internal static int m_nSpiScanWidth;      // 내부코드값
        internal static int m_nSpiScanHeight;     // 내부코드값

        internal static int m_nSpiScanResolution; // 내부코드값

        internal static string m_strRotationContent;
        internal static int m_nRotationIdx;       // 내부코드값

        internal static int m_nDeskew;
        internal static int m_nBlankPageRemoval;

        internal static int m_nStopScanningAfterMultiFeed;  // 다중급지 감지시 스캔 정지
        internal static int m_nMultiFeedAlarmOn;  // 다중급지 감지시 알람 표시 여부
        internal static int m_nContinueScanAfterLastPage;

        internal static int m_nDocumentProtection;

        internal static int m_nOriginalTypeIdx;

        internal static int m_nMergeImagesEnable;
        internal static int m_nMergeImagesSelectedIdx;

        internal static int m_nBrightness;
        internal static int m_nContrast;

        internal static int m_nUnsharpMask;         // 선명도 - Text Enhanced
        internal static int m_nDescreen;            // 인쇄물안깨지게 - Text Enhanced
        internal static int m_nTextEnhanced;
        internal static int m_nPunchHolesRemoval;

        internal static string m_strColorDropOutContent;
        internal static int m_nColorDropOutIdx;     // 내부코드값
        internal static int m_nColorDropOutFilterThreshold;
        internal static int m_nColorDropOutFilterThresholdEnable;

        // text opotimization
        internal static double m_dbTextGamma;           // Gamma
        internal static int m_nTextBrightness;          // 밝기
        internal static int m_nTextContrast;            // 대비

        // photo optimization
        internal static double m_dbPhotoGamma;          // Gamma
        internal static int m_nPhotoBrightness;         // 밝기
        internal static int m_nPhotoContrast;           // 대비

        // Text/Photo optimization
        internal static double m_dbTextPhotoGamma;      // Gamma
        internal static int m_nTextPhotoBrightness;     // 밝기
        internal static int m_nTextPhotoContrast;       // 대비

        // Lineart optimization
        internal static int m_nLineartBrightnessOffset;

        // Flatbed scanning options
        internal static double m_dbFlatbedTextGamma;        // Gamma
        internal static int m_nFlatbedTextBrightness;       // 밝기
        internal static int m_nFlatbedTextContrast;         // 대비
        internal static double m_dbFlatbedPhotoGamma;       // Gamma
        internal static int m_nFlatbedPhotoBrightness;      // 밝기
        internal static int m_nFlatbedPhotoContrast;        // 대비
        internal static double m_dbFlatbedTextPhotoGamma;   // Gamma
        internal static int m_nFlatbedTextPhotoBrightness;  // 밝기
        internal static int m_nFlatbedTextPhotoContrast;    // 대비

        /////////////////////////////////////// Scan to~ 에서 사용한다~

        internal static string m_strScanTo_Title;

        /// <summary>
        /// These fields have the same shape as the per-destination blocks above, except that the
        /// file type is held only as a string with no matching index field.
        /// </summary>
        internal static string m_strScanTo_SavePath;
        internal static string m_strScanTo_FileType;
        internal static int m_nScanTo_SearchablePDF;
        internal static string m_strScanTo_OCRLanguage;
        internal static int m_nScanTo_OpenAfterProcessingDone;
        internal static int m_nScanTo_FileCompression;

        internal static string m_strSpiSaveMainFilename;
        internal static int m_nCustomFilenameStartSerialNum;
        internal static bool m_bContinueScan;             // Continue Scan 버튼이 눌러진 경우

        /////////////////////////////////////// spi에서 사용함

        internal static bool m_bImgProcByProcess = true;
        internal static bool m_bImgProcByThread = false;
        /// <summary>
        /// Each list is created once during type initialization and then shared by all users.
        /// Calling Clear empties it for every holder of the reference, while assigning a new list
        /// leaves anyone holding the old reference still pointing at the old contents.
        /// List&lt;T&gt; has no internal locking, so access from more than one thread needs outside
        /// synchronization.
        /// </summary>
        internal static List<string> m_strSpiScanFileList = new List<string>();
        internal static List<string> m_strSpiPrvFileList = new List<string>();
        internal static List<string> m_strImgProcFileList = new List<string>();
        internal static List<string> m_strOutFileList = new List<string>();
        internal static List<string> m_strSaveFileList = new List<string>();

        /// <summary>
        /// The explicit 0 here matches the int default.
        /// </summary>
        internal static int m_nSpiOpenResult = 0;

        internal static string m_strBrowseSavePath;

        /// <summary>
        /// The three window references start as null and stay null until assigned. Code that
        /// dereferences them before assignment will throw a NullReferenceException.
        /// </summary>
        internal static MainWindow mainWindow = null;
        internal static ScanWindow scanWindow = null;
        internal static InfoWindow infoWindow = null;

        /// <summary>
        /// This field has no initializer, so it reads as 0 until assigned.
        /// </summary>
        internal static int m_nMyCancelScanDlgResult;

    }
}
