/*
 * Runs as a hidden worker that takes scanned image files listed in an INI file, processes them
 * into intermediate files, and then builds the final output files. The same INI file carries both
 * the settings and a two-way progress channel. Window_Loaded checks the argument count, loads
 * every setting through GetProcIni_NeedItem, creates the image helpers, and starts a one-second
 * timer plus a worker thread running ImgProcessScanFile. The worker polls the INI file and hands
 * each new "In" entry to BMImageProcess, which filters, rotates and converts the image, then saves
 * it with Write2ProcFile and records it under "Proc". Once the counters and flags say scanning has
 * ended, GenerateOutFiles copies or assembles the "Proc" files into the save folder and records
 * them under "Out". The worker then raises m_bCloseProc, which the timer tick on the UI thread
 * reads to close the window.
 */
using System;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;


namespace BelleRex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Variable

        /// <summary>
        /// Polls m_bCloseProc once a second on the UI thread, so the window is closed from the
        /// thread that owns it rather than from the worker.
        /// </summary>
        System.Windows.Forms.Timer m_timer;
        /// <summary>
        /// Set to true by the worker only after its polling loop ends; the timer tick clears it and
        /// closes the window.
        /// </summary>
        bool m_bCloseProc;
        /// <summary>
        /// Runs ImgProcessScanFile for the whole life of the window; started in Window_Loaded and
        /// aborted in Window_Closing if it is still alive.
        /// </summary>
        Thread m_Proc_Thread;
        /// <summary>
        /// Number of "In" entries already handed to BMImageProcess; the next entry to process is
        /// this value plus one, because the INI keys start at 1.
        /// </summary>
        int m_nAlreadyProcessSpiScanFiles;
        /// <summary>
        /// Number of "Proc" entries written so far, which is also the key of the latest one. It can
        /// run ahead of the scanned-file count, because Mixed mode writes up to three files per
        /// page and a page whose processing result is nonzero writes none.
        /// </summary>
        int m_nAlreadyProcessFiles;
        /// <summary>
        /// Language bit flags; each value is a distinct power of two, so several can be combined in
        /// one int.
        /// </summary>
        const int NS_LANGUAGE_CHINESE_TRADITIONAL = 1;
        const int NS_LANGUAGE_CHINESE_SIMPLIFIED = 2;
        const int NS_LANGUAGE_JAPANESE = 4;
        const int NS_LANGUAGE_KOREAN = 8;
        const int NS_LANGUAGE_LATIN = 256;
        const int NS_LANGUAGE_GREEK = 512;
        const int NS_LANGUAGE_RUSSIAN = 1024;
        /// <summary>
        /// Contains every bit of the named language flags above, and it is the value passed to
        /// ImageProcessSetting for every page.
        /// </summary>
        const int NS_LANGUAGE_ALL = 3855;
        /// <summary>
        /// Created in Window_Loaded from the resolution, mode and original type read from the INI
        /// file, so it exists only after GetProcIni_NeedItem has run. It is used both for per-page
        /// processing and for building multi-page TIFF output.
        /// </summary>
        ScannerImage.ImageProcess m_ImageProcess;
        /// <summary>
        /// Stateless-looking helper for turning colour or gray bitmaps into gray or one-bit images;
        /// created once and reused for every page.
        /// </summary>
        ScannerImage.ConvertImage m_ConvertImage;

        /// <summary>
        /// Win32 INI reader: copies the value, or def when the key is missing, into retVal, holding
        /// at most size-1 characters plus the terminator.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// Win32 INI reader for whole numbers: returns def when the key is missing.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);
        /// <summary>
        /// Win32 INI writer: creates the section and key as needed, so progress keys appear on the
        /// first write.
        /// </summary>
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath); 
        #endregion 

        /// <summary>
        /// Only starts both counters at zero; all real setup waits for Window_Loaded, because the
        /// settings come from the INI file named in ShareVars.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            m_nAlreadyProcessSpiScanFiles = 0;
            m_nAlreadyProcessFiles = 0;
        }

        #region ProcIni File Read/Write
        /// <summary>
        /// Loads every setting the worker needs from the "Info" section of the INI file into
        /// ShareVars. The counters and flags read here are read again on every pass of
        /// ImgProcessScanFile; the rest are read only once.
        /// </summary>
        private void GetProcIni_NeedItem()
        {
            // One buffer is reused for every string read; each read replaces its contents before
            // ToString is taken. Values longer than 254 characters come back cut short.
            StringBuilder strTempTemp = new StringBuilder(255);

            ShareVars.m_nScanDone = GetPrivateProfileInt("Info", "ScanDone", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nSpiScanFileComplete = GetPrivateProfileInt("Info", "SpiScanFileComplete", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nSpiScanFileCount = GetPrivateProfileInt("Info", "SpiScanFileCount", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nProcDone = GetPrivateProfileInt("Info", "ProcDone", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nProcFileComplete = GetPrivateProfileInt("Info", "ProcFileComplete", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nProcFileCount = GetPrivateProfileInt("Info", "ProcFileCount", 0, ShareVars.m_strProcIniDst);
            // The default -1 matches neither DoOut branch in ImgProcessScanFile, so the worker
            // keeps polling until DoOut is written as 0 or 1.
            ShareVars.m_nDoOut = GetPrivateProfileInt("Info", "DoOut", -1, ShareVars.m_strProcIniDst);
            ShareVars.m_nOutDone = GetPrivateProfileInt("Info", "OutDone", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nOutFileCount = GetPrivateProfileInt("Info", "OutFileCount", 0, ShareVars.m_strProcIniDst);
           
       
            ShareVars.m_nAutoCrop = GetPrivateProfileInt("Info", "AutoCrop", 0, ShareVars.m_strProcIniDst);
            // Each on/off option is kept both as the raw int and as a bool; any nonzero value,
            // such as 2 or -1, counts as on.
            ShareVars.m_bAutoCrop = (ShareVars.m_nAutoCrop == 0) ? false : true;
            ShareVars.m_nAutoDeskew = GetPrivateProfileInt("Info", "AutoDeskew", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_bAutoDeskew = (ShareVars.m_nAutoDeskew == 0) ? false : true;
            ShareVars.m_nBlankPageRemoval = GetPrivateProfileInt("Info", "BlankPageRemoval", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_bBlankPageRemoval = (ShareVars.m_nBlankPageRemoval == 0) ? false : true;
            ShareVars.m_nAutoRotation = GetPrivateProfileInt("Info", "AutoRotation", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_bAutoRotation = (ShareVars.m_nAutoRotation == 0) ? false : true;
            ShareVars.m_nTextEnhance = GetPrivateProfileInt("Info", "TextEnhance", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_bTextEnhance = (ShareVars.m_nTextEnhance == 0) ? false : true;
            ShareVars.m_nUnsharpMask = GetPrivateProfileInt("Info", "UnsharpMask", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_bUnsharpMask = (ShareVars.m_nUnsharpMask == 0) ? false : true;
            ShareVars.m_nDescreen = GetPrivateProfileInt("Info", "Descreen", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_bDescreen = (ShareVars.m_nDescreen == 0) ? false : true;
            ShareVars.m_nPunchHolesRemoval = GetPrivateProfileInt("Info", "PunchHolesRemoval", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_bPunchHolesRemoval = (ShareVars.m_nPunchHolesRemoval == 0) ? false : true;
            // BMImageProcess treats 1 as 90 degrees, 2 as 270 and 3 as 180, and only when auto
            // rotation is off; any other value leaves the page as is.
            ShareVars.m_nRotation = GetPrivateProfileInt("Info", "Rotation", 0, ShareVars.m_strProcIniDst);
            // 1 selects the red channel and 3 the blue one; every other value, including 0 and 2,
            // falls through to the green branches in BMImageProcess.
            ShareVars.m_nColorDropOutIdx = GetPrivateProfileInt("Info", "ColorDropOutIdx", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nColorDropOutFilterThreshold = GetPrivateProfileInt("Info", "ColorDropOutFilterThreshold", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nColorDropOutFilterThresholdEnable = GetPrivateProfileInt("Info", "ColorDropOutFilterThresholdEnable", 0, ShareVars.m_strProcIniDst);
            
            // When this is nonzero, GenerateOutFiles names outputs from CustomFilename plus a
            // six-digit serial instead of the processed file names.
            ShareVars.m_nCustomFilenameSelected = GetPrivateProfileInt("Info", "CustomFilenameSelected", 0, ShareVars.m_strProcIniDst);
            GetPrivateProfileString("Info", "CustomFilename", "Scanned", strTempTemp, 255, ShareVars.m_strProcIniDst);
            ShareVars.m_strCustomFilename = strTempTemp.ToString();
            // Starting serial for custom names. It defaults to 1, so the first custom name ends in
            // 000001.
            ShareVars.m_nCustomFilenameStartSerialNum = GetPrivateProfileInt("Info", "CustomSerial", 1, ShareVars.m_strProcIniDst);

            GetPrivateProfileString("Info", "ScanTo", "Folder", strTempTemp, 255, ShareVars.m_strProcIniDst);
            ShareVars.m_strScanTo = strTempTemp.ToString();
            GetPrivateProfileString("Info", "FileType", "JPEG(*.jpg)", strTempTemp, 255, ShareVars.m_strProcIniDst);
            ShareVars.m_strFileType = strTempTemp.ToString();
            // Folder for final output files; GenerateOutFiles joins it with a backslash, so it is
            // expected without a trailing separator.
            GetPrivateProfileString("Info", "SavePath", "", strTempTemp, 255, ShareVars.m_strProcIniDst);
            ShareVars.m_strSavePath = strTempTemp.ToString();
            ShareVars.m_nSearchablePDF = GetPrivateProfileInt("Info", "SearchablePDF", 0, ShareVars.m_strProcIniDst);
            GetPrivateProfileString("Info", "SearchableLang", "", strTempTemp, 255, ShareVars.m_strProcIniDst);
            ShareVars.m_strSearchableLang = strTempTemp.ToString();

            // Default 1 gives JPEG quality 80 in Write2ProcFile; 0 gives 95, 2 gives 65, and any
            // other value gives 80.
            ShareVars.m_nFileCompression = GetPrivateProfileInt("Info", "FileCompression", 1, ShareVars.m_strProcIniDst);
            // BMImageProcess uses 0 for 24-bit output, 1 for gray, 2 for one-bit, and 3 for Mixed,
            // which writes per-side selections of all three.
            ShareVars.m_nScanModeIdx = GetPrivateProfileInt("Info", "ScanModeIdx", 0, ShareVars.m_strProcIniDst);

            // Per-side output choices used only in Mixed mode: A is the front side, and B is used
            // for the rear and for single-side pages. A value of 1 turns an output on.
            ShareVars.m_nASide_Color = GetPrivateProfileInt("Info", "AS_C", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nASide_Gray = GetPrivateProfileInt("Info", "AS_G", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nASide_BW = GetPrivateProfileInt("Info", "AS_L", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nBSide_Color = GetPrivateProfileInt("Info", "BS_C", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nBSide_Gray = GetPrivateProfileInt("Info", "BS_G", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nBSide_BW = GetPrivateProfileInt("Info", "BS_L", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nSource = GetPrivateProfileInt("Info", "Source", 0, ShareVars.m_strProcIniDst); //0: Flatbed Unit, 1: ADF-Simplex, 2: ADF-Duplex
            ShareVars.m_nMode = GetPrivateProfileInt("Info", "Mode", 2, ShareVars.m_strProcIniDst); // 0:Monochrome 1:8Bit Grayscale 2:24Bit Color 3:Mixed
            ShareVars.m_nResolution = GetPrivateProfileInt("Info", "Resolution", 200, ShareVars.m_strProcIniDst);
            ShareVars.m_nBrightness = GetPrivateProfileInt("Info", "Brightness", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nContrast = GetPrivateProfileInt("Info", "Contrast", 0, ShareVars.m_strProcIniDst);
            // Base name of the single output file for Multi-TIFF, PDF, PDF/A and OCR document
            // types when no custom filename is selected.
            GetPrivateProfileString("Info", "SpiSaveMainFilename", "", strTempTemp, 255, ShareVars.m_strProcIniDst);
            ShareVars.m_strSpiSaveMainFilename = strTempTemp.ToString();
            // Lowers the one-bit threshold in UpdateValidBrightnessForLineart, but only when the
            // original type is Text (0).
            ShareVars.m_nLineartBrightnessOffset = GetPrivateProfileInt("Info", "LineartBrightnessOffset", 0, ShareVars.m_strProcIniDst);
            ShareVars.m_nOriginalTypeIdx = GetPrivateProfileInt("Info", "OriginalTypeIdx", 0, ShareVars.m_strProcIniDst); // 0: Text, 1: Photo, 2: Halftone Printed, 3: Dithered
        }
        #endregion
        
        #region Process Main
        /// <summary>
        /// Startup sequence: check arguments, hide the window, load settings, create helpers, start
        /// the close-polling timer, then start the worker. Settings must be loaded before
        /// ImageProcess is constructed, because its constructor takes the resolution, mode and
        /// original type.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any count other than exactly 3 closes the window at once, before the timer or thread
            // exist, so Window_Closing finds m_Proc_Thread null.
            if (ShareVars.m_nArgsCount != 3)
            {
                System.Windows.Forms.MessageBox.Show("Parameters Error!");
                this.Close();
                return;
            }

            // The window never shows; it exists only to host the timer, the worker and the close
            // sequence.
            this.Visibility = Visibility.Hidden;
            
            GetProcIni_NeedItem();
            m_ImageProcess = new ScannerImage.ImageProcess(ShareVars.m_nResolution, ShareVars.m_nMode, 0, ShareVars.m_nOriginalTypeIdx);
            m_ConvertImage = new ScannerImage.ConvertImage();

            // The null check means a second Loaded event would reuse the timer, but it would also
            // add a second Tick handler.
            if (m_timer == null)
            {
                m_timer = new System.Windows.Forms.Timer();
            }
            m_timer.Interval = 1000;
            m_timer.Tick += new EventHandler(m_timer_Tick);
            m_timer.Start();

            // The worker is a foreground thread, since IsBackground is never set, so it keeps the
            // process alive until it ends or is aborted.
            m_Proc_Thread = new Thread(new ThreadStart(ImgProcessScanFile));
            m_Proc_Thread.Start();
           
            // Spins until the worker thread has started, so Window_Loaded does not return before
            // processing has started; a worker that has already ended counts as started.
            do
            {

            }while((m_Proc_Thread.ThreadState & System.Threading.ThreadState.Unstarted) != 0);

        }
        /// <summary>
        /// If the window closes while the worker is still polling or processing, the worker is
        /// stopped with Abort; a worker that has already finished is left alone.
        /// </summary>
        void Window_Closing(object sender, CancelEventArgs e)
        {
            if (m_Proc_Thread != null && m_Proc_Thread.IsAlive == true)
            {
                m_Proc_Thread.Abort();
            }
        }
        /// <summary>
        /// Clears the flag and stops and disposes the timer before closing, so no later tick can
        /// call Close a second time.
        /// </summary>
        void m_timer_Tick(object sender, EventArgs e)
        {
            if (m_bCloseProc == true)
            {
                m_bCloseProc = false;
                m_timer.Stop();
                m_timer.Dispose();

                this.Close();
            }
        }

        /// <summary>
        /// Polling loop on the worker thread. Each pass re-reads the scan counters and flags,
        /// processes at most one new scanned file, and then checks whether the run is finished. It
        /// leaves only through one of the two break statements, and then signals the UI thread
        /// through m_bCloseProc.
        /// </summary>
        public void ImgProcessScanFile()
        {
            bool bEscape = true;
           

            // bEscape is never changed, so the loop ends only at a break.
            while (bEscape == true)
            {
                // These four values are read fresh on every pass because they change while this
                // thread runs; the settings from GetProcIni_NeedItem are not re-read.
                ShareVars.m_nDoOut = GetPrivateProfileInt("Info", "DoOut", -1, ShareVars.m_strProcIniDst);
                ShareVars.m_nScanDone = GetPrivateProfileInt("Info", "ScanDone", 0, ShareVars.m_strProcIniDst);
                ShareVars.m_nSpiScanFileComplete = GetPrivateProfileInt("Info", "SpiScanFileComplete", 0, ShareVars.m_strProcIniDst);
                ShareVars.m_nSpiScanFileCount = GetPrivateProfileInt("Info", "SpiScanFileCount", 0, ShareVars.m_strProcIniDst);

                if (ShareVars.m_nSpiScanFileCount > 0)
                {
                    // Only one file is handled per pass, so if SpiScanFileCount jumps from 0 to 3,
                    // three passes are needed to catch up, re-reading the counters between files.
                    if (m_nAlreadyProcessSpiScanFiles != ShareVars.m_nSpiScanFileCount)
                    {
                        Debug.WriteLine("=== Image processing..., m_nAlreadyProcessSpiScanFiles=" + m_nAlreadyProcessSpiScanFiles.ToString() + " , m_nSpiScanFileCount=" + ShareVars.m_nSpiScanFileCount.ToString());
                        // Progress for the current file: Step 1 marks the processing stage,
                        // Current is the one-based file number, and Total is the scanned count
                        // seen in this pass.
                        WritePrivateProfileString("Progress", "Step", "1", ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Progress", "Current", (m_nAlreadyProcessSpiScanFiles + 1).ToString(), ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Progress", "Total", ShareVars.m_nSpiScanFileCount.ToString(), ShareVars.m_strProcIniDst);
                        // "In" keys are one-based, so the file after two processed ones is key 3.
                        BMImageProcess(m_nAlreadyProcessSpiScanFiles + 1);
                        m_nAlreadyProcessSpiScanFiles++;
                        // After each file the three completion flags go back to 0, so a reader
                        // never sees a "done" state left over from before this file was added.
                        WritePrivateProfileString("Info", "ProcFileComplete", "0", ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Info", "ProcDone", "0", ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Info", "OutDone", "0", ShareVars.m_strProcIniDst);
                    }              
                }

                // ProcFileComplete becomes 1 once scanning reports its files complete and every
                // listed file has been processed, even before ScanDone arrives.
                if ((ShareVars.m_nSpiScanFileComplete == 1) && (m_nAlreadyProcessSpiScanFiles == ShareVars.m_nSpiScanFileCount))
                {
                    WritePrivateProfileString("Info", "ProcFileComplete", "1", ShareVars.m_strProcIniDst);
                }

                // All four conditions must hold on the same pass; the DoOut value decides between
                // building outputs and stopping without them. ProcDone is written before
                // GenerateOutFiles runs and OutDone only after it returns.
                if ((ShareVars.m_nSpiScanFileComplete == 1) && (m_nAlreadyProcessSpiScanFiles == ShareVars.m_nSpiScanFileCount)
                     && (ShareVars.m_nDoOut == 1) && (ShareVars.m_nScanDone == 1))
                {
                    Debug.WriteLine("=== SpiScanFileComplete=1, DoOut=1, ScanDone=1..., GenerateOutFiles()");
                    WritePrivateProfileString("Info", "ProcDone", "1", ShareVars.m_strProcIniDst);
                    WritePrivateProfileString("Progress", "Step", "2", ShareVars.m_strProcIniDst);
                    GenerateOutFiles();
                    WritePrivateProfileString("Info", "OutDone", "1", ShareVars.m_strProcIniDst);
                    break;
                }
                else if ((ShareVars.m_nSpiScanFileComplete == 1) && (m_nAlreadyProcessSpiScanFiles == ShareVars.m_nSpiScanFileCount)
                        && (ShareVars.m_nDoOut == 0) && (ShareVars.m_nScanDone == 1))
                {
                    // DoOut 0 ends the run with the processed files left in the processing folder
                    // and no "Out" entries written.
                    Debug.WriteLine("=== SpiScanFileComplete=1, DoOut=0, ScanDone=1..., NO GenerateOutFiles()");
                    WritePrivateProfileString("Info", "ProcDone", "1", ShareVars.m_strProcIniDst);
                    WritePrivateProfileString("Info", "OutDone", "1", ShareVars.m_strProcIniDst);
                    break;
                }
               
            }

            // Read by m_timer_Tick within about a second, which then closes the window.
            m_bCloseProc = true;
        }


        /// <summary>
        /// Processes the scanned file stored under the given "In" key and records each file it
        /// writes as a new "Proc" entry. The work follows one of two paths: a verbatim copy when
        /// nothing needs changing, or a decode, an ImageProcess pass, optional manual rotation and
        /// a mode-specific conversion before saving through Write2ProcFile.
        /// </summary>
        private void BMImageProcess(int nSpiScanFileIndex)
        {
            StringBuilder strTempTemp = new StringBuilder(255);
            String strSrc;
            int nPos;
            String strDstSpiSrcFilename, strFilename;
            Bitmap bmpTempGray = null;
            Bitmap bmpTemp1BppColor = null;

            // The entry must exist and its file name must contain a dot; with the empty default,
            // LastIndexOf returns -1 and the Substring below throws.
            GetPrivateProfileString("In", nSpiScanFileIndex.ToString(), "", strTempTemp, 255, ShareVars.m_strProcIniDst);
            strSrc = strTempTemp.ToString();

            // For a source such as scan\p01A.jpg, the name becomes p01A.jpg and the base name
            // p01A. A path with no backslash gives nPos -1, so the whole string is kept as the
            // name.
            nPos = strSrc.LastIndexOf("\\");
            strDstSpiSrcFilename = strSrc.Substring(nPos + 1, strSrc.Length - (nPos + 1));
            nPos = strDstSpiSrcFilename.LastIndexOf(".");
            strFilename = strDstSpiSrcFilename.Substring(0, nPos);

            // The side sets the direction of manual 90/270 rotation and, in Mixed mode, chooses
            // between the A-side and B-side outputs.
            int nFrontOrRare = IsFrontRareSide(strDstSpiSrcFilename); // front: 0, rear: 1, single side: -1

            // The copy shortcut needs every filter, manual rotation and drop-out filtering off, a
            // scan mode of 0 or 1 and JPEG output. Any other combination goes through full
            // decoding.
            if ((ShareVars.m_nAutoCrop == 0)
                && (ShareVars.m_nAutoDeskew == 0)
                && (ShareVars.m_nBlankPageRemoval == 0)
                && (ShareVars.m_nAutoRotation == 0)
                && (ShareVars.m_nTextEnhance == 0)
                && (ShareVars.m_nUnsharpMask == 0)
                && (ShareVars.m_nDescreen == 0)               
                && (ShareVars.m_nPunchHolesRemoval == 0)           
                && (ShareVars.m_nRotation == 0)                           
                && (ShareVars.m_nColorDropOutFilterThresholdEnable == 0))
            {
                if (ShareVars.m_nScanModeIdx == 0 || ShareVars.m_nScanModeIdx == 1)// No need to process, may save time
                {
                    if (ShareVars.m_strFileType.CompareTo("JPEG(*.jpg)") == 0)
                    {
                        // The copy keeps the scanned name and overwrites any file with that name
                        // in the processing folder; the "Proc" entry and count are written just as
                        // on the full path.
                        System.IO.File.Copy(strSrc, ShareVars.m_strProcPath + "\\" + strDstSpiSrcFilename, true);
                        m_nAlreadyProcessFiles++;
                        WritePrivateProfileString("Proc", m_nAlreadyProcessFiles.ToString(), ShareVars.m_strProcPath + "\\" + strDstSpiSrcFilename, ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Info", "ProcFileCount", m_nAlreadyProcessFiles.ToString(), ShareVars.m_strProcIniDst);

                        return;
                    }
                }
            }

                  
            // Decoding from an in-memory copy means the source file is not held open by the
            // bitmap. The stream is disposed only after the bitmaps are last used.
            MemoryStream writeStream;
            writeStream = new MemoryStream(System.IO.File.ReadAllBytes(strSrc));

            System.Drawing.Bitmap bmpSrc = new Bitmap(writeStream);
            // bmpDst starts as the same object as bmpSrc; OneImageProcess may replace it through
            // the ref argument.
            System.Drawing.Bitmap bmpDst = bmpSrc;
             
             
            // In mode 2, brightness and contrast go to ImageProcessSetting as 0. Brightness still
            // reaches the result through the threshold computed in
            // UpdateValidBrightnessForLineart.
            if (ShareVars.m_nScanModeIdx == 2)
            {
                m_ImageProcess.ImageProcessSetting(ShareVars.m_bAutoCrop, ShareVars.m_bAutoDeskew,
                ShareVars.m_bBlankPageRemoval, ShareVars.m_bAutoRotation, ShareVars.m_bTextEnhance,
                ShareVars.m_bUnsharpMask, ShareVars.m_bDescreen, ShareVars.m_bPunchHolesRemoval,
                NS_LANGUAGE_ALL, ShareVars.m_nSource, 0, 0);
            }
            else
            {
                m_ImageProcess.ImageProcessSetting(ShareVars.m_bAutoCrop, ShareVars.m_bAutoDeskew,
                    ShareVars.m_bBlankPageRemoval, ShareVars.m_bAutoRotation, ShareVars.m_bTextEnhance,
                    ShareVars.m_bUnsharpMask, ShareVars.m_bDescreen, ShareVars.m_bPunchHolesRemoval,
                    NS_LANGUAGE_ALL, ShareVars.m_nSource, ShareVars.m_nBrightness, ShareVars.m_nContrast);
            }

            // A result of 0 means the page continues to output; any other value skips all rotation
            // and saving below, so the page gets no "Proc" entry.
            int nImgProcRet = m_ImageProcess.OneImageProcess(bmpSrc, ref bmpDst);
            // Called right after OneImageProcess whatever its result, before the result is acted
            // on.
            m_ImageProcess.ImageProcessFinished();


            if (nImgProcRet == 0) //0:continue 
            {

                // Manual rotation is used only when auto rotation is off. For 90 and 270, the rear
                // side turns the opposite way from the front, so both sides of a duplex sheet end
                // up upright together; a single-side page (-1) turns as a front. 180 is the same
                // for both sides.
                if ((ShareVars.m_bAutoRotation == false) && (ShareVars.m_nRotation == 1) && (nFrontOrRare != 1))     //AutoRotation not used 90
                {
                    bmpDst.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                else if ((ShareVars.m_bAutoRotation == false) && (ShareVars.m_nRotation == 2) && (nFrontOrRare != 1))//AutoRotation not used 270 
                {
                    bmpDst.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
                else if ((ShareVars.m_bAutoRotation == false) && (ShareVars.m_nRotation == 1) && (nFrontOrRare == 1))//AutoRotation not used 90
                {
                    bmpDst.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
                else if ((ShareVars.m_bAutoRotation == false) && (ShareVars.m_nRotation == 2) && (nFrontOrRare == 1))//AutoRotation not used 270 
                {
                    bmpDst.RotateFlip(RotateFlipType.Rotate90FlipNone);

                }
                else if ((ShareVars.m_bAutoRotation == false) && (ShareVars.m_nRotation == 3))//AutoRotation not used 180
                {
                    bmpDst.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }

                // Mode 0 saves the processed bitmap as is, at 24-bit depth, under the scanned base
                // name.
                if (ShareVars.m_nScanModeIdx == 0)//RGB
                {      
                    
                    // SetResolution changes only the stored DPI, not the pixels, so the file
                    // reports the scan resolution read from the INI file.
                    bmpDst.SetResolution(ShareVars.m_nResolution, ShareVars.m_nResolution);

                    string strDst;
                    strDst = Write2ProcFile(bmpDst, strFilename, 24);
                    m_nAlreadyProcessFiles++;
                    WritePrivateProfileString("Proc", m_nAlreadyProcessFiles.ToString(), strDst, ShareVars.m_strProcIniDst);
                    WritePrivateProfileString("Info", "ProcFileCount", m_nAlreadyProcessFiles.ToString(), ShareVars.m_strProcIniDst);
                }
                else if (ShareVars.m_nScanModeIdx == 1) //Color->Gray                 
                {
                    // Without drop-out filtering, an image that is already 8-bit indexed is reused
                    // directly; filtering always converts, whatever the pixel format.
                    if (ShareVars.m_nColorDropOutFilterThresholdEnable == 0)
                    {
                        if (bmpDst.PixelFormat == PixelFormat.Format8bppIndexed) //already gray
                        {
                            // bmpTempGray now aliases bmpDst, so the disposal at the end reaches
                            // that bitmap through both variables.
                            bmpTempGray = bmpDst;
                        }
                        else if (ShareVars.m_nColorDropOutIdx == 1) //red
                        {
                            bmpTempGray = m_ConvertImage.ColorConvertToGrayByRed(bmpDst);
                        }
                        else if (ShareVars.m_nColorDropOutIdx == 3)  //Blue
                        {
                            bmpTempGray = m_ConvertImage.ColorConvertToGrayByBlue(bmpDst);
                        }
                        else  //Green
                        {
                            bmpTempGray = m_ConvertImage.ColorConvertToGrayByGreen(bmpDst);
                        }
                    }
                    else
                    {
                        if (ShareVars.m_nColorDropOutIdx == 1) //red
                        {
                            bmpTempGray = m_ConvertImage.ColorConvertToGrayByRedWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold);
                        }
                        else if (ShareVars.m_nColorDropOutIdx == 3)  //Blue
                        {
                            bmpTempGray = m_ConvertImage.ColorConvertToGrayByBlueWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold);
                        }
                        else  //Green
                        {
                            bmpTempGray = m_ConvertImage.ColorConvertToGrayByGreenWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold);
                        }
                    }
                       
                    // The converted bitmap is a new object, so its resolution is set here again
                    // rather than inherited from bmpDst.
                    bmpTempGray.SetResolution(ShareVars.m_nResolution, ShareVars.m_nResolution);

                    string strDst;
                    strDst = Write2ProcFile(bmpTempGray, strFilename, 8); 
                    m_nAlreadyProcessFiles++;
                    WritePrivateProfileString("Proc", m_nAlreadyProcessFiles.ToString(), strDst, ShareVars.m_strProcIniDst);
                    WritePrivateProfileString("Info", "ProcFileCount", m_nAlreadyProcessFiles.ToString(), ShareVars.m_strProcIniDst);
                    
                }
                else //BW
                {
                    // Everything not mode 0 or 1 lands here, but only modes 2 and 3 write
                    // anything; any other mode index writes no file for the page.
                    int nBrightnessValue;

                    if (ShareVars.m_nScanModeIdx == 2) //Color->BW
                    {
                        // The threshold is computed once per page and used by whichever one-bit
                        // conversion is chosen below.
                        nBrightnessValue = UpdateValidBrightnessForLineart();

                        if (ShareVars.m_nColorDropOutFilterThresholdEnable == 0)
                        {
                            // The format checks come before the channel choice, so a one-bit or
                            // gray image is never converted by channel; a one-bit image is reused
                            // without change.
                            if (bmpDst.PixelFormat == PixelFormat.Format1bppIndexed) //already BW
                            {
                                bmpTemp1BppColor = bmpDst;
                            }
                            else if (bmpDst.PixelFormat == PixelFormat.Format8bppIndexed)
                            {
                                bmpTemp1BppColor = m_ConvertImage.GrayConvertTo1Bit(bmpDst, nBrightnessValue);
                            }
                            else if (ShareVars.m_nColorDropOutIdx == 1) //red
                            {
                                bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByRed(bmpDst, nBrightnessValue);
                            }
                            else if (ShareVars.m_nColorDropOutIdx == 3)  //Blue
                            {
                                bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByBlue(bmpDst, nBrightnessValue);
                            }
                            else  //Green
                            {
                                bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByGreen(bmpDst, nBrightnessValue);
                            }
                        }
                        else
                        {
                            if (ShareVars.m_nColorDropOutIdx == 1) //red
                            {
                                bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByRedWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold, nBrightnessValue);
                            }
                            else if (ShareVars.m_nColorDropOutIdx == 3)  //Blue
                            {
                                bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByBlueWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold, nBrightnessValue);
                            }
                            else  //Green
                            {
                                bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByGreenWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold, nBrightnessValue);
                            }
                        }
                        
                        // Saved with depth 1, which matters only for BMP output, where
                        // Write2ProcFile turns it into the ColorDepth encoder value.
                        bmpTemp1BppColor.SetResolution(ShareVars.m_nResolution, ShareVars.m_nResolution);

                        string strDst;
                        strDst = Write2ProcFile(bmpTemp1BppColor, strFilename, 1);
                        m_nAlreadyProcessFiles++;
                        WritePrivateProfileString("Proc", m_nAlreadyProcessFiles.ToString(), strDst, ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Info", "ProcFileCount", m_nAlreadyProcessFiles.ToString(), ShareVars.m_strProcIniDst);
                    }
                    else if (ShareVars.m_nScanModeIdx == 3) //Mixed
                    {
                        // Mixed mode can write up to three files for one page, each with a suffix
                        // such as p01A_Color, p01A_Gray or p01A_BW, and each adds its own "Proc"
                        // entry.
                        int nColor, nGray, nBW;

                        // Only the front (0) uses the A-side settings; rear pages (1) and
                        // single-side pages (-1) both use the B-side settings.
                        if (nFrontOrRare == 0) //front
                        {
                            nColor = ShareVars.m_nASide_Color;
                            nGray = ShareVars.m_nASide_Gray;
                            nBW = ShareVars.m_nASide_BW;
                        }
                        else //rare
                        {
                            nColor = ShareVars.m_nBSide_Color;
                            nGray = ShareVars.m_nBSide_Gray;
                            nBW = ShareVars.m_nBSide_BW;
                        }

                        // The colour output saves bmpDst itself, so the gray and one-bit outputs
                        // below still start from the same processed bitmap.
                        if (nColor == 1)
                        {
                            bmpDst.SetResolution(ShareVars.m_nResolution, ShareVars.m_nResolution);                      

                            string strDst;
                            strDst = Write2ProcFile(bmpDst, strFilename + "_Color", 24);
            
                            m_nAlreadyProcessFiles++;
                            WritePrivateProfileString("Proc", m_nAlreadyProcessFiles.ToString(), strDst, ShareVars.m_strProcIniDst);
                            WritePrivateProfileString("Info", "ProcFileCount", m_nAlreadyProcessFiles.ToString(), ShareVars.m_strProcIniDst);
                        }
                        // Unlike mode 1, this always converts by channel, without checking whether
                        // the image is already 8-bit.
                        if (nGray == 1) //Gray
                        {
                            if (ShareVars.m_nColorDropOutFilterThresholdEnable == 0)
                            {
                                if (ShareVars.m_nColorDropOutIdx == 1) //red
                                {
                                    bmpTempGray = m_ConvertImage.ColorConvertToGrayByRed(bmpDst);
                                }
                                else if (ShareVars.m_nColorDropOutIdx == 3)  //Blue
                                {
                                    bmpTempGray = m_ConvertImage.ColorConvertToGrayByBlue(bmpDst);
                                }
                                else  //Green
                                {
                                    bmpTempGray = m_ConvertImage.ColorConvertToGrayByGreen(bmpDst);
                                }
                            }
                            else
                            {

                                if (ShareVars.m_nColorDropOutIdx == 1) //red
                                {
                                    bmpTempGray = m_ConvertImage.ColorConvertToGrayByRedWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold);
                                }
                                else if (ShareVars.m_nColorDropOutIdx == 3)  //Blue
                                {
                                    bmpTempGray = m_ConvertImage.ColorConvertToGrayByBlueWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold);
                                }
                                else  //Green
                                {
                                    bmpTempGray = m_ConvertImage.ColorConvertToGrayByGreenWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold);
                                }
                            }
                            bmpTempGray.SetResolution(ShareVars.m_nResolution, ShareVars.m_nResolution);

                            string strDst;
                            strDst = Write2ProcFile(bmpTempGray, strFilename + "_Gray", 8);
        
                            m_nAlreadyProcessFiles++;
                            WritePrivateProfileString("Proc", m_nAlreadyProcessFiles.ToString(), strDst, ShareVars.m_strProcIniDst);
                            WritePrivateProfileString("Info", "ProcFileCount", m_nAlreadyProcessFiles.ToString(), ShareVars.m_strProcIniDst);
                        }
                        // The one-bit output here also skips the pixel-format checks used in mode
                        // 2 and always converts from bmpDst by channel.
                        if (nBW == 1)//BW
                        {
                            nBrightnessValue = UpdateValidBrightnessForLineart();

                            if (ShareVars.m_nColorDropOutFilterThresholdEnable == 0)
                            {
                                if (ShareVars.m_nColorDropOutIdx == 1) //red
                                {
                                    bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByRed(bmpDst, nBrightnessValue);
                                }
                                else if (ShareVars.m_nColorDropOutIdx == 3)  //Blue
                                {
                                    bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByBlue(bmpDst, nBrightnessValue);
                                }
                                else  //Green
                                {
                                    bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByGreen(bmpDst, nBrightnessValue);
                                }
                            }
                            else
                            {
                                if (ShareVars.m_nColorDropOutIdx == 1) //red
                                {
                                    bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByRedWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold, nBrightnessValue);
                                }
                                else if (ShareVars.m_nColorDropOutIdx == 3)  //Blue
                                {
                                    bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByBlueWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold, nBrightnessValue);
                                }
                                else  //Green
                                {
                                    bmpTemp1BppColor = m_ConvertImage.ColorConvertTo1BitByGreenWithFilter(bmpDst, ShareVars.m_nColorDropOutFilterThreshold, nBrightnessValue);
                                }
                            }
                            bmpTemp1BppColor.SetResolution(ShareVars.m_nResolution, ShareVars.m_nResolution);

                            string strDst;
                            strDst = Write2ProcFile(bmpTemp1BppColor, strFilename + "_BW", 1);
                            m_nAlreadyProcessFiles++;
                            WritePrivateProfileString("Proc", m_nAlreadyProcessFiles.ToString(), strDst, ShareVars.m_strProcIniDst);
                            WritePrivateProfileString("Info", "ProcFileCount", m_nAlreadyProcessFiles.ToString(), ShareVars.m_strProcIniDst);                      
                        }
                    }
                }
            }
          
            // Releases the stream and every bitmap created for this page. Variables left null,
            // such as bmpTempGray in mode 0, are skipped.
            if (writeStream != null)
            {
                writeStream.Dispose();
            }
            if (bmpDst != null)
            {
                bmpDst.Dispose();
            }
            if (bmpTempGray != null)
            {
                bmpTempGray.Dispose();
            }
            if (bmpTemp1BppColor != null)
            {
                bmpTemp1BppColor.Dispose();
            }
            if (bmpSrc != null)
            {
                bmpSrc.Dispose();
            }
        }
        /// <summary>
        /// Turns the brightness setting into a one-bit threshold clamped to 0–255. The midpoint is
        /// 255/2, which is 127 in integer arithmetic; Text originals lower it by the line-art
        /// offset, and Mixed mode ignores brightness because Mixed already passes it to
        /// ImageProcessSetting.
        /// </summary>
        private int UpdateValidBrightnessForLineart()
        {
            // Every branch below assigns nValidBrightness again, so this starting value never
            // reaches the result.
            int nValidBrightness = (255 / 2) - ShareVars.m_nBrightness - ShareVars.m_nLineartBrightnessOffset;
            int nTemp = 0;
            float fMidrange;

            // For a Text original with LineartBrightnessOffset 10, the midpoint is 127 - 10 = 117;
            // for other types it stays 127.
            if (ShareVars.m_nOriginalTypeIdx == 0) //Text
            {
                fMidrange = 255 / 2 - ShareVars.m_nLineartBrightnessOffset;
            }
            else
            {
                fMidrange = 255 / 2;
            }

            // Mixed mode returns the midpoint itself, for example 127 for a non-Text original.
            if (ShareVars.m_nScanModeIdx == 3) //Mixed
            {
                nValidBrightness = (int)fMidrange;
            }
            else
            {
                if (ShareVars.m_nBrightness < 0)
                {
                    // Negative brightness raises the threshold, scaled by (255 - mid) / 127. With
                    // mid 127 and brightness -50, the scale is 128/127 ≈ 1.008, the product -50.39
                    // truncates to -50, and the threshold is 127 + 50 = 177.
                    nValidBrightness = (int)fMidrange - (int)(((255 - (int)fMidrange) / ((float)(255 / 2))) * ShareVars.m_nBrightness);
                }
                else
                {
                    // Positive brightness lowers the threshold, scaled by mid / 127. With mid 127
                    // and brightness 50 the threshold is 127 - 50 = 77; with mid 117 it is 117 -
                    // (int)(0.921 × 50) = 117 - 46 = 71.
                    nValidBrightness = (int)fMidrange - (int)(((int)fMidrange / ((float)(255 / 2))) * ShareVars.m_nBrightness);
                }
            }
                
            // The clamp keeps extreme settings in byte range: brightness 200 with mid 127 gives
            // 127 - 200 = -73, which becomes 0.
            if (nValidBrightness < 0)
            {
                nTemp = 0;
            }
            else if (nValidBrightness > 255)
            {
                nTemp = 255;
            }
            else
            {
                nTemp = nValidBrightness;
            }

            Debug.WriteLine("Threshold for BW: Brightness=" + ShareVars.m_nBrightness.ToString() + ", Threshold=" + nTemp.ToString());
            return nTemp;
        }

        /// <summary>
        /// Saves one bitmap into the processing folder and returns its full path, which the caller
        /// stores as a "Proc" entry. The file type picks the extension and encoder: JPEG, TIFF and
        /// BMP are written in their own format, and every other type, including the multi-page and
        /// OCR document types, is written as a JPEG that GenerateOutFiles assembles later.
        /// </summary>
        private string Write2ProcFile(System.Drawing.Bitmap bmp, string strMainFilename , int nColorDepth)
        {
            string strSavePath = null;
            ImageCodecInfo myImageCodecInfo;
            System.Drawing.Imaging.Encoder myEncoder;
            EncoderParameter myEncoderParameter = null;
            EncoderParameter myEncoderParameter2 = null;
            EncoderParameter myEncoderParameter3 = null;
            EncoderParameters myEncoderParameters = null;

            // File types are matched by exact, case-sensitive comparison with the display strings
            // stored in the INI file.
            if (ShareVars.m_strFileType.CompareTo("JPEG(*.jpg)") == 0)
            {
                strSavePath = ShareVars.m_strProcPath + "\\" + strMainFilename + ".jpg";

                myImageCodecInfo = GetEncoderInfo("image/jpeg");
                myEncoder = System.Drawing.Imaging.Encoder.Quality;

                // Quality follows FileCompression: 0 gives 95, 1 gives 80, 2 gives 65, and
                // anything else falls back to 80. The same mapping is repeated in each JPEG branch
                // below.
                switch (ShareVars.m_nFileCompression)
                {
                    case 2:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)65);
                        break;
                    case 1:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)80);
                        break;
                    case 0:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)95);
                        break;
                    default:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)80);
                        break;
                }

                myEncoderParameters = new EncoderParameters(1);
                myEncoderParameters.Param[0] = myEncoderParameter;
            }
            else if (ShareVars.m_strFileType.CompareTo("TIFF(*.tif)") == 0)
            {
                // TIFF pages ignore nColorDepth and pass only a compression parameter with value
                // 6.
                strSavePath = ShareVars.m_strProcPath + "\\" + strMainFilename + ".tif";

                myImageCodecInfo = GetEncoderInfo("image/tiff");
                myEncoder = System.Drawing.Imaging.Encoder.Compression;       
                myEncoderParameter2 = new EncoderParameter(myEncoder, (long)6);
                myEncoderParameters = new EncoderParameters(1);
                myEncoderParameters.Param[0] = myEncoderParameter2;
            }
            else if (ShareVars.m_strFileType.CompareTo("BMP(*.bmp)") == 0)
            {
                // BMP is the only format where nColorDepth reaches the encoder; it sets both a
                // colour-depth parameter and compression value 6.
                strSavePath = ShareVars.m_strProcPath + "\\" + strMainFilename + ".bmp";

                myImageCodecInfo = GetEncoderInfo("image/bmp");
                myEncoder = System.Drawing.Imaging.Encoder.ColorDepth;
                // Only 24 and 8 are matched exactly; any other depth, including the 1 passed for
                // one-bit pages, is encoded as 1.
                if (nColorDepth == 24)
                {
                    myEncoderParameter = new EncoderParameter(myEncoder, (long)24);
                }
                else if (nColorDepth == 8)
                {
                    myEncoderParameter = new EncoderParameter(myEncoder, (long)8);
                }                    
                else
                {
                    myEncoderParameter = new EncoderParameter(myEncoder, (long)1);
                }

                myEncoder = System.Drawing.Imaging.Encoder.Compression;       
                myEncoderParameter2 = new EncoderParameter(myEncoder, (long)6);
                myEncoderParameters = new EncoderParameters(2);
                myEncoderParameters.Param[0] = myEncoderParameter;
                myEncoderParameters.Param[1] = myEncoderParameter2;
            }
            else if (ShareVars.m_strFileType.CompareTo("Multi-TIFF(*.tif)") == 0)//It will be saved as JPEG first one by one
            {
                strSavePath = ShareVars.m_strProcPath + "\\" + strMainFilename + ".jpg";

                myImageCodecInfo = GetEncoderInfo("image/jpeg");
                myEncoder = System.Drawing.Imaging.Encoder.Quality;

                switch (ShareVars.m_nFileCompression)
                {
                    case 2:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)65);
                        break;
                    case 1:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)80);
                        break;
                    case 0:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)95);
                        break;
                    default:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)80);
                        break;
                }

                myEncoderParameters = new EncoderParameters(1);
                myEncoderParameters.Param[0] = myEncoderParameter;
            }
            else if ((ShareVars.m_strFileType.CompareTo("PDF(*.pdf)") == 0) ||
                    (ShareVars.m_strFileType.CompareTo("PDF/A(*.pdf)") == 0))//It will be saved as JPEG first one by one
            {
                // PDF and PDF/A pages are kept as JPEG files here; GenerateOutFiles passes the
                // list of them to the PDF or OCR step.
                strSavePath = ShareVars.m_strProcPath + "\\" + strMainFilename + ".jpg";

                myImageCodecInfo = GetEncoderInfo("image/jpeg");
                myEncoder = System.Drawing.Imaging.Encoder.Quality;

                switch (ShareVars.m_nFileCompression)
                {
                    case 2:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)65);
                        break;
                    case 1:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)80);
                        break;
                    case 0:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)95);
                        break;
                    default:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)80);
                        break;
                }

                myEncoderParameters = new EncoderParameters(1);
                myEncoderParameters.Param[0] = myEncoderParameter;
            }
            else
            {
                // The OCR document types (RTF, TXT, Excel, HTML) and any unknown type end up here,
                // also as JPEG files.
                strSavePath = ShareVars.m_strProcPath + "\\" + strMainFilename + ".jpg";

                myImageCodecInfo = GetEncoderInfo("image/jpeg");
                myEncoder = System.Drawing.Imaging.Encoder.Quality;
                
                switch (ShareVars.m_nFileCompression)
                {
                    case 2:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)65);
                        break;
                    case 1:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)80);
                        break;
                    case 0:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)95);
                        break;
                    default:
                        myEncoderParameter = new EncoderParameter(myEncoder, (long)80);
                        break;
                }

                myEncoderParameters = new EncoderParameters(1);
                myEncoderParameters.Param[0] = myEncoderParameter;
            }


            // An existing file with the same name is overwritten. The encoder parameter objects
            // are disposed only after Save returns.
            bmp.Save(strSavePath, myImageCodecInfo, myEncoderParameters);
            if (myEncoderParameters != null)
            {
                myEncoderParameters.Dispose();
            }
            if (myEncoderParameter != null)
            {
                myEncoderParameter.Dispose();
            }
            if (myEncoderParameter2 != null)
            {
                myEncoderParameter2.Dispose();
            }
            if (myEncoderParameter3 != null)
            {
                myEncoderParameter3.Dispose();
            }

            // The returned path always uses the extension chosen above, so a JPEG written for PDF
            // output ends in .jpg.
            return strSavePath;
        }
        /// <summary>
        /// Reads the side from the last character before the file extension: p01A.jpg gives 0 and
        /// p01B.jpg gives 1. Any other letter means 0 for the flatbed source (0) and -1 for the ADF
        /// sources.
        /// </summary>
        private int IsFrontRareSide(string strFilename)
        {
            int nPos;
            string strSideName;

            // The name must have at least one character before its last dot; a leading dot or no
            // dot makes the Substring start below 0 and throw.
            nPos = strFilename.LastIndexOf(".");
            strSideName = strFilename.Substring(nPos - 1, 1);
            // The comparison is case-sensitive, so a lower-case a or b is not treated as a side
            // letter.
            if (strSideName.CompareTo("A") == 0)
            {
                return 0;
            }
            else if (strSideName.CompareTo("B") == 0)
            {
                return 1;
            }
            else
            {
                if (ShareVars.m_nSource == 0) //0: Flatbed Unit, 1: ADF-Simplex, 2: ADF-Duplex
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }
        /// <summary>
        /// Linear search over the encoders installed on the system, matching the MIME type exactly.
        /// It returns null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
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
        /// Turns the recorded "Proc" files into final outputs in SavePath and records them under
        /// "Out". Per-page types copy each file; Multi-TIFF, PDF, PDF/A and the OCR types build one
        /// output file. In every case OutFileCount ends as the number of outputs written, or 0 when
        /// none was.
        /// </summary>
        private void GenerateOutFiles()
        {
            Debug.WriteLine("<===== GenerateOutiles");

            StringBuilder strTempTemp = new StringBuilder(255);
            int nProcFileCount, i;
            List<String> strProcFileList = new List<String>();
            String strFilename;

            if (strProcFileList.Count > 0)
            {
                strProcFileList.Clear(); 
            }

            // The count is read back from the INI file rather than taken from
            // m_nAlreadyProcessFiles, so it reflects whatever was last written under "Info".
            nProcFileCount = GetPrivateProfileInt("Info", "ProcFileCount", 0, ShareVars.m_strProcIniDst);
            Debug.WriteLine("GenerateOutFiles, ProcCount=" + nProcFileCount.ToString());
            if (nProcFileCount > 0)
            {
                // The paths are gathered into a list in key order 1..N, and that order becomes
                // page order in multi-page outputs. A missing key adds an empty string.
                for (i = 1; i <= nProcFileCount; i++)
                {
                    GetPrivateProfileString("Proc", i.ToString(), "", strTempTemp, 255, ShareVars.m_strProcIniDst);
                    strFilename = strTempTemp.ToString();
                    strProcFileList.Add(strFilename);
                }

                // Per-page types produce one output for each processed file.
                if ((ShareVars.m_strFileType.CompareTo("JPEG(*.jpg)") == 0)
                    || (ShareVars.m_strFileType.CompareTo("TIFF(*.tif)") == 0)
                    || (ShareVars.m_strFileType.CompareTo("BMP(*.bmp)") == 0)
                   )
                {
                    string strSrc, strDst;
                    int nPos;
                    String strDstFilename;

                    for (i = 1; i <= nProcFileCount; i++)
                    {
                        // Only the file name is kept from the processing path and then joined to
                        // SavePath, so p01A.jpg is copied to SavePath\p01A.jpg.
                        strSrc = strProcFileList[i - 1];
                        nPos = strSrc.LastIndexOf("\\");
                        strDstFilename = strSrc.Substring(nPos + 1, strSrc.Length - (nPos + 1));

                        if (ShareVars.m_nCustomFilenameSelected == 0)
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + strDstFilename;
                        }
                        else
                        {
                            if (ShareVars.m_strFileType.CompareTo("JPEG(*.jpg)") == 0)
                            {
                                // CustomFilename "Scanned" with serial 1 gives Scanned000001.jpg.
                                // D6 pads to six digits but does not truncate, so serial 1234567
                                // gives seven digits.
                                strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".jpg";
                            }
                            else if (ShareVars.m_strFileType.CompareTo("TIFF(*.tif)") == 0)
                            {
                                strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".tif";
                            }
                            else
                            {
                                strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".bmp";
                            }
                            
                            // The serial advances once per copied file, so three files become
                            // …000001, …000002 and …000003.
                            ShareVars.m_nCustomFilenameStartSerialNum++;
                        }

                        // An existing file at the destination is overwritten.
                        System.IO.File.Copy(strSrc, strDst, true);

                        // The count is updated after each copy, so a reader sees it grow as the
                        // files arrive.
                        WritePrivateProfileString("Out", i.ToString(), strDst, ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Info", "OutFileCount", i.ToString(), ShareVars.m_strProcIniDst);
                    }


                }
                else if (ShareVars.m_strFileType.CompareTo("Multi-TIFF(*.tif)") == 0)
                {

                    // Builds one multi-page TIFF from the "Proc" files in list order. A custom
                    // name uses the current serial without advancing it.
                    string strSrc;
                    string strDst;
                    MemoryStream writeStream = null;
                    System.Drawing.Bitmap bmpSrc = null;
                    Boolean bAddTiffImage = false;

                    
                    if (ShareVars.m_nCustomFilenameSelected == 0)
                    {
                        strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strSpiSaveMainFilename + ".tif";
                    }
                    else
                    {
                        strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".tif";
                    }

                    for (i = 1; i <= nProcFileCount; i++)
                    {
                        strSrc = strProcFileList[i - 1];

                        // Each page is decoded from an in-memory copy and disposed as soon as it
                        // has been passed to the TIFF calls.
                        writeStream = new MemoryStream(System.IO.File.ReadAllBytes(strSrc));
                        bmpSrc = new Bitmap(writeStream);
                        // Page 1 starts the file at strDst and every later page is appended, so
                        // the first call must succeed before any AddTiffPage call.
                        if (i == 1) //first Page
                        {
                            bAddTiffImage = m_ImageProcess.MakeFirstTiffPage(bmpSrc, strDst);
                        }
                        else
                        {
                            bAddTiffImage = m_ImageProcess.AddTiffPage(bmpSrc, strDst);
                        }

                        if (writeStream != null)
                        {
                            writeStream.Dispose();
                            
                        }
                        if (bmpSrc != null)
                        {
                            bmpSrc.Dispose();
                            
                        }

                        // The first failed page stops the loop; the pages after it are never read.
                        if (bAddTiffImage == false)
                        {
                            break;
                        }

                    }

                    // EndTiffImage runs only when the last page call succeeded. After a failure
                    // the count is set to 0 and no "Out" entry is written.
                    if (bAddTiffImage == true)
                    {
                        m_ImageProcess.EndTiffImage();

                        WritePrivateProfileString("Out", "1", strDst, ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Info", "OutFileCount", "1", ShareVars.m_strProcIniDst);
                    }
                    else
                    {
                        WritePrivateProfileString("Info", "OutFileCount", "0", ShareVars.m_strProcIniDst);
                    }                   

                }
                else if (ShareVars.m_strFileType.CompareTo("PDF(*.pdf)") == 0)//If "Searchable" is checked, OCR used. Else normal PDF only

                {
                    // Builds one PDF from all "Proc" files: through OCR when SearchablePDF is 1,
                    // and through ImageToPdf otherwise.
                    Debug.WriteLine("GenerateOutFiles, PDF(*.pdf)");
                    
                    string strFilelist = null;
                    string strDst;

                    if (ShareVars.m_nCustomFilenameSelected == 0)
                    {
                        strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strSpiSaveMainFilename + ".pdf";
                    }
                    else
                    {

                        strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".pdf";
                    }

                    // The list starts null and each path is appended with a trailing bar: two
                    // pages give "p01A.jpg|p01B.jpg|" with full paths.
                    foreach (var s in strProcFileList)
                    {
                        strFilelist = strFilelist + s + "|";
                    }

                    // Only the value 1 picks OCR; any other value, such as 2, builds a plain PDF.
                    if (ShareVars.m_nSearchablePDF == 1)
                    {
                        Debug.WriteLine("GenerateOutFiles, PDF(*.pdf), Searchable=1");
                        OCR ocrExecute = new OCR();
                        ocrExecute.OCR_Execute(ShareVars.m_nSearchablePDF, ShareVars.m_strSearchableLang, strFilelist, strDst, "searchable");
                    }
                    else
                    {
                        Debug.WriteLine("GenerateOutFiles, PDF(*.pdf), Searchable=0");
                        ScannerImage.ImageToPdf imageToPdf = new ScannerImage.ImageToPdf();
                        imageToPdf.PDF_Excute(new StringBuilder(strFilelist), new StringBuilder(strDst), null);                      
                    }


                    // Success is judged only by whether a file exists at strDst after the call;
                    // neither call's return value is examined.
                    if (File.Exists(strDst))
                    {
                        WritePrivateProfileString("Out", "1", strDst, ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Info", "OutFileCount", "1", ShareVars.m_strProcIniDst);
                       
                    }
                    else
                    {
                        WritePrivateProfileString("Info", "OutFileCount", "0", ShareVars.m_strProcIniDst);

                    }
                }
                else if (ShareVars.m_strFileType.CompareTo("PDF/A(*.pdf)") == 0)

                {
                    // PDF/A always goes through OCR with the "pdfa" option, whatever SearchablePDF
                    // holds; that value is simply passed on.
                    string strFilelist = null;
                    string strDst;

                    if (ShareVars.m_nCustomFilenameSelected == 0)
                    {
                        strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strSpiSaveMainFilename + ".pdf";
                    }
                    else
                    {
                        strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".pdf";
                    }

                    foreach (var s in strProcFileList)
                    {
                        strFilelist = strFilelist + s + "|";
                    }

                    // The file list has the same bar-terminated form as in the PDF branch.
                    OCR ocrExecute = new OCR();
                    ocrExecute.OCR_Execute(ShareVars.m_nSearchablePDF, ShareVars.m_strSearchableLang, strFilelist, strDst, "pdfa");

                    if (File.Exists(strDst))
                    {
                        WritePrivateProfileString("Out", "1", strDst, ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Info", "OutFileCount", "1", ShareVars.m_strProcIniDst);
                       
                    }
                    else
                    {
                        WritePrivateProfileString("Info", "OutFileCount", "0", ShareVars.m_strProcIniDst);

                    }
                }
                else if ((ShareVars.m_strFileType.CompareTo("RTF(*.rtf)") == 0) || 
                       (ShareVars.m_strFileType.CompareTo("Excel(*.xls)") == 0) || 
                        (ShareVars.m_strFileType.CompareTo("TXT(*.txt)") == 0) ||
                         (ShareVars.m_strFileType.CompareTo("Excel(*.xlsx)") == 0) ||
                          (ShareVars.m_strFileType.CompareTo("HTML(*.htm)") == 0)) 
                {
                    // Document types made by OCR from the page images: the type chosen sets only
                    // the extension, and every one passes the "searchable" option.
                    string strFilelist = null;
                    string strDst;

                    // HTML has no branch of its own and takes the final else, which gives .htm.
                    if (ShareVars.m_nCustomFilenameSelected == 0)
                    {
                        if (ShareVars.m_strFileType.CompareTo("RTF(*.rtf)") == 0)
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strSpiSaveMainFilename + ".rtf";
                        }
                        else if (ShareVars.m_strFileType.CompareTo("TXT(*.txt)") == 0)
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strSpiSaveMainFilename + ".txt";
                        }
                        else if (ShareVars.m_strFileType.CompareTo("Excel(*.xls)") == 0)
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strSpiSaveMainFilename + ".xls";
                        }
                        else if (ShareVars.m_strFileType.CompareTo("Excel(*.xlsx)") == 0)
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strSpiSaveMainFilename + ".xlsx";
                        }
                        else
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strSpiSaveMainFilename + ".htm";
                        }
                    }
                    else
                    {
                        if (ShareVars.m_strFileType.CompareTo("RTF(*.rtf)") == 0)
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".rtf";
                        }
                        else if (ShareVars.m_strFileType.CompareTo("TXT(*.txt)") == 0)
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".txt";
                        }
                        else if (ShareVars.m_strFileType.CompareTo("Excel(*.xls)") == 0)
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".xls";
                        }
                        else if (ShareVars.m_strFileType.CompareTo("Excel(*.xlsx)") == 0)
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".xlsx";
                        }
                        else
                        {
                            strDst = ShareVars.m_strSavePath + "\\" + ShareVars.m_strCustomFilename + ShareVars.m_nCustomFilenameStartSerialNum.ToString("D6") + ".htm";
                        }
                    }

                    foreach (var s in strProcFileList)
                    {
                        strFilelist = strFilelist + s + "|";
                    }

                    // SearchablePDF and the language string are passed unchanged.
                    OCR ocrExecute = new OCR();
                    ocrExecute.OCR_Execute(ShareVars.m_nSearchablePDF, ShareVars.m_strSearchableLang, strFilelist, strDst, "searchable"); 
            

                    // As with PDF, success means a file exists at strDst after the OCR call.
                    if (File.Exists(strDst))
                    {
                        WritePrivateProfileString("Out", "1", strDst, ShareVars.m_strProcIniDst);
                        WritePrivateProfileString("Info", "OutFileCount", "1", ShareVars.m_strProcIniDst);
                    }
                    else
                    {
                        WritePrivateProfileString("Info", "OutFileCount", "0", ShareVars.m_strProcIniDst);
                    }
  
                }
                else
                {
                    // A file type that matches none of the known strings writes no output and
                    // records a count of 0.
                    WritePrivateProfileString("Info", "OutFileCount", "0", ShareVars.m_strProcIniDst);
                }
            }
            else
            {
                // No processed files means no output; the count is set to 0 so a reader never sees
                // an earlier value.
                WritePrivateProfileString("Info", "OutFileCount", "0", ShareVars.m_strProcIniDst);
            }

            Debug.WriteLine("GenerateOutiles =====>");
        }
        #endregion



    }
}
