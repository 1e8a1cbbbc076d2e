using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Reflection;
using System.Security.Principal;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Windows.Interop;
using System.Drawing.Imaging;

#region "Localization"
namespace ADF2Setting
{
	/// <summary>
	/// 本地化
	/// </summary>
	public class Localization
	{
		// ResourceManager is a class that will handle resources
		private ResourceManager rm;

		// 从 ini 文件中读取设定值
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

		/// <summary>
		/// 构造函数 读取要本地化的语言种类
		/// </summary>
		public Localization()
		{
			// 现在设置操作系统的语言种类
			int rv;
			int maxsize = 255;
			StringBuilder temp = new StringBuilder(maxsize);

			// 现在获得设定信息
			// 取得表示当前程序运行目录的完整路径
			string tempcurdir = AppDomain.CurrentDomain.BaseDirectory.ToString();
			// BaseDirectory ends with a path separator, so the file name is appended directly.
			string strTempDir = tempcurdir + @"languages.ini";
			// A missing file or key yields the empty default, which matches no code and so falls
			// back to en-US.
			rv = GetPrivateProfileString(@"Settings", @"Lang", "", temp, maxsize, strTempDir);
			string culture = temp.ToString();
			Console.WriteLine("The selected language is {0}", culture);
			// Index i of shortCulture maps to index i of longCulture, so the two arrays must keep
			// the same order and length; "sc" maps to zh-Hans and "tc" to zh-Hant.
			string[] shortCulture = { "en", "de", "es", "fr", "it", "ja", "tr", "ko", "nl", "pt", "ru", "sc", "tc", "pl" };
			string[] longCulture = { "en-US", "de-DE", "es-ES", "fr-FR", "it-IT", "ja-JP", "tr-TR", "ko-KR", "nl-NL", "pt-PT", "ru-RU", "zh-Hans", "zh-Hant", "pl-PL" };

			int counter;
			// counter is left equal to shortCulture.Length only when nothing matched, which the
			// en-US fallback below relies on.
			for (counter = 0; counter < shortCulture.Length; counter++)
			{
				if (0 == culture.CompareTo(shortCulture[counter]))
				{
					Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(longCulture[counter]);
					Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(longCulture[counter]);
					Console.WriteLine("set language culture {0}", longCulture[counter]);
					break;
				}
			}

			// 當配置檔的語言設定不在前面列出的14種語言時, 就採用 en-US
			if (counter == shortCulture.Length)
			{
				Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
				Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
				Console.WriteLine("set language culture {0}", "en-US");
			}
			// GetString looks up resources using CurrentUICulture at call time, so the culture set
			// above decides the language.
			this.rm = new ResourceManager("ADF2Setting.Properties.Resources", Assembly.GetExecutingAssembly());

		}

		/// <summary>
		/// 返回資源中相應的字符串
		/// </summary>
		/// <param name="strForLocalization">資源中字符串關鍵字</param>
		public String GetString(string strForLocalization)
		{
			// Returns null when the key is absent.
			return this.rm.GetString(strForLocalization);
		}

		/// <summary>
		/// 返回掃描檔的相應類型
		/// </summary>
		/// <param name="strContent">MAINWINDOW. XAML 所指定的文檔類型</param>
		public String GetFileType(String strContent)
		{
			// Parallel to strFileTemType: underscores become spaces for display.
			string[] strFileTypeContentInMainWindow = { "Single_Page_PDF(*.pdf)", "Multi-Page_PDF(*.pdf)" };
			string[] strFileTemType = { "Single Page PDF(*.pdf)", "Multi-Page PDF(*.pdf)" };
			for (int i = 0; i < strFileTypeContentInMainWindow.Length; i++)
			{
				if (0 == strContent.CompareTo(strFileTypeContentInMainWindow[i]))
					return (strFileTemType[i]);
			}
			// Unrecognized types are returned unchanged.
			return strContent;

		}
	}

}
#endregion

namespace ADF2Setting
{
	/// <summary>
	/// The settings window of one scanner button. BtnMgr starts it with the button file and the
	/// button number. It loads the button file into the fields the pages read and write, shows
	/// the page of the chosen destination in frameSetting, saves the fields back under the keys of
	/// the Button.ini template, and tells BtnMgr when it closes.
	/// </summary>
	public partial class MainWindow : Window
	{
		// Scan modes, in the order of every page's scan mode list.
		internal const int SM_COLOR = 0;
		internal const int SM_GRAY = 1;
		internal const int SM_LINEART = 2;
		internal const int SM_MULTICOLOROUTPUT = 3;
		// The lowest resolution, at which the pages hide some sizes and options.
		internal const int SR_100 = 100;
		// BtnMgr refreshes the button and restarts its timer when this arrives.
		private const int WM_USER = 0x0400;

		[DllImport("kernel32")]
		private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Set in the constructor, before any page is made: the pages reach every setting through it.
		/// </summary>
		internal static MainWindow mySelf;
		/// <summary>
		/// The command line: the button file, then the button number.
		/// </summary>
		internal string[] args;
		internal string strSettingFile = string.Empty;
		/// <summary>
		/// Button.ini beside the exe, the template BtnMgr copies to each button file: its keys are
		/// the ones read and written, its values the defaults. Without it the button file, a copy
		/// of it, stands in.
		/// </summary>
		private string m_strTemplateIni;
		private string m_strAppPath;
		private Localization local;

		// From BtnMgr.ini [Info] Ultrasonic (1 unless set to 0) and languages.ini [Settings] Lang.
		internal bool bUltrasonicExist = true;
		internal bool bUI4SimpleChinese = false;

		// The ini tokens of the pages' option lists, in the order of their combo items.
		// ScanSource comes from the button file's ScanSourceContent.
		internal string[] m_strScanSettings_ScanSource;
		internal string[] m_strScanSettings_ScanResolution = { "100", "150", "200", "300", "400", "600", "1200" };
		internal string[] m_strScanSettings_ScanSize = { "Auto", "A4", "A5", "A6", "B5", "B6", "Letter", "Legal", "LongSheet" };
		internal string[] m_strScanSettings_DocumentOrientation = { "None", "90CW", "90CCW", "180", "TextOrientationDetect" };
		internal string[] m_strScanSettings_OriginalType = { "Text", "Photo", "Text/Photo" };
		private string[] m_strColorDropOut = { "None", "Red", "Green", "Blue" };
		/// <summary>
		/// Scan area of each m_strScanSettings_ScanSize entry in 1/100 inch (A4 is 826 x 1169);
		/// SpiScanWidth and SpiScanHeight hold it at the scan resolution. Auto takes the card board
		/// area, as CScanSize does.
		/// </summary>
		private int[] m_intScanSizeW = { 850, 826, 582, 413, 693, 492, 850, 850, 826 };
		private int[] m_intScanSizeH = { 1184, 1169, 826, 583, 984, 693, 1100, 1400, 11800 };
		/// <summary>
		/// SpiScanMode of each scan mode: color 2, gray 1, lineart 0; multi-color output scans in color.
		/// </summary>
		private int[] m_intSpiScanMode = { 2, 1, 0, 2 };

		/// <summary>
		/// The destinations the chooser offers, each with its page, and the caption key of each.
		/// </summary>
		private string[] m_strScanToList = { "Folder", "PDF", "Application", "OCR", "BCR", "Print", "Dropbox", "GoogleDrive" };
		private string[] m_strScanToCaption = { "strFolder", "strPDF", "strApplication", "strOCR", "strBCR", "strPrint", "strDropbox", "strGoogleDrive" };
		/// <summary>
		/// The [ScanTo] values of each destination shown so far, kept while another is shown and
		/// written on save.
		/// </summary>
		private Dictionary<string, string[]> m_ScanToValues = new Dictionary<string, string[]>();

		// [ScanTo]: the destination, the file name, then the values of the chosen destination.
		internal string m_strScanTo;
		internal int m_intScanTo_CustomFilenameSelected;
		internal string m_strScanTo_CustomFilename;
		internal string m_strScanTo_Title;
		internal string m_strScanTo_SavePath;
		internal string m_strScanTo_FileTypeContent;
		internal string m_strScanTo_FileTypeIdx;
		internal string m_strScanTo_SearchablePDF;
		internal string m_strScanTo_OCRLanguage;
		internal string m_strScanTo_OpenAfterDone;
		internal string m_strScanTo_FileCompression;
		internal string m_strScanTo_Printer;
		internal string m_strScanTo_Application;
		internal string m_strScanTo_ApplicationPath;

		// [ScanSettings]
		internal int m_intScanSettings_ScanSource;
		internal int m_intScanSettings_ScanMode;
		internal int m_intScanSettings_FrontSideColor;
		internal int m_intScanSettings_FrontSideGray;
		internal int m_intScanSettings_FrontSideBW;
		internal int m_intScanSettings_RearSideColor;
		internal int m_intScanSettings_RearSideGray;
		internal int m_intScanSettings_RearSideBW;
		internal int m_intScanSettings_MultiPageOutput;
		internal int m_intScanSettings_ThickMediaMode;
		internal int m_intScanSettings_ScanSize;
		internal int m_intScanSettings_LongSheetLength;
		internal int m_intScanSettings_ScanResolution;
		internal int m_intScanSettings_DocumentOrientation;
		internal int m_intScanSettings_Deskew;
		internal int m_intScanSettings_BlankPageRemoval;
		internal int m_intScanSettings_StopScanningAfterMultiFeed;
		internal int m_intScanSettings_MultiFeedAlarmOn;
		internal int m_intScanSettings_ContinueScanAfterLastPage;
		internal int m_intScanSettings_DocumentProtection;
		internal int m_intScanSettings_OrigianlType;
		internal int m_intScanSettings_MergeImages;
		internal int m_intScanSettings_MergeImagesIdx;

		// [ImageAdjustment]
		internal int m_intImageAdjustment_Brightness;
		internal int m_intImageAdjustment_Contrast;
		internal int m_intImageAdjustment_UnsharpMask;
		internal int m_intImageAdjustment_Descreen;
		internal int m_intImageAdjustment_TextEnhanced;
		internal int m_intImageAdjustment_PunchHolesRemoval;
		internal int m_intImageAdjustment_ColorDropOutIdx;
		internal int m_intImageAdjustment_FilterThreshold;
		internal int m_intImageAdjustment_FilterThresholdEnabled;
		internal int m_intImageAdjustment_RotationIdx;

		public MainWindow()
		{
			InitializeComponent();
			mySelf = this;

			string[] strCommandLine = Environment.GetCommandLineArgs();
			args = new string[strCommandLine.Length - 1];
			Array.Copy(strCommandLine, 1, args, 0, args.Length);
			if (args.Length > 0)
				strSettingFile = args[0];

			m_strAppPath = AppDomain.CurrentDomain.BaseDirectory;
			m_strTemplateIni = m_strAppPath + "Button.ini";
			if (!File.Exists(m_strTemplateIni))
				m_strTemplateIni = strSettingFile;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The pages log args[0] and read the button file, so nothing can be shown without it.
			if (args.Length == 0)
			{
				MessageBox.Show("Parameters Error!");
				this.Close();
				return;
			}

			UpdateLocalizeUI();
			vLoadSettings();

			txtButtonCustomName.Text = m_strScanTo_Title;
			for (int i = 0; i < m_strScanToList.Length; i++)
			{
				ComboBoxItem cbi = new ComboBoxItem();
				cbi.Content = local.GetString(m_strScanToCaption[i]);
				cboScanTo.Items.Add(cbi);
			}
			// Selecting the destination shows its page.
			cboScanTo.SelectedIndex = Array.IndexOf(m_strScanToList, m_strScanTo);
		}

		private void UpdateLocalizeUI()
		{
			local = new Localization();

			// The Dropbox and Google Drive pages save to Baidu Yun and Weiyun for Simplified Chinese.
			StringBuilder temp = new StringBuilder(255);
			GetPrivateProfileString("Settings", "Lang", "", temp, 255, m_strAppPath + "languages.ini");
			bUI4SimpleChinese = temp.ToString().Equals("sc");
			if (bUI4SimpleChinese)
			{
				m_strScanToCaption[6] = "strBaiduYun";
				m_strScanToCaption[7] = "strWeiYun";
			}

			this.Title = local.GetString("strJobSetting");
			lblScanTo.Content = local.GetString("strScanTo");
			lblButtonName.Content = local.GetString("strEnterJobName");
			btnOK.Content = local.GetString("strOK");
			btnCancel.Content = local.GetString("strCancel");
			btnApply.Content = local.GetString("strApply");
		}

		/// <summary>
		/// Reads a key of the button file; a key it lacks takes the template's value.
		/// </summary>
		private string strReadKey(string strSection, string strKey)
		{
			StringBuilder temp = new StringBuilder(255);
			GetPrivateProfileString(strSection, strKey, "", temp, 255, m_strTemplateIni);
			string strDefault = temp.ToString();
			GetPrivateProfileString(strSection, strKey, strDefault, temp, 255, strSettingFile);
			return temp.ToString();
		}

		private int iReadKey(string strSection, string strKey)
		{
			int iValue = 0;
			int.TryParse(strReadKey(strSection, strKey), out iValue);
			return iValue;
		}

		/// <summary>
		/// Writes a key into the button file, if the template holds it: the template is the one list
		/// of the button file's keys.
		/// </summary>
		private void vWriteKey(string strSection, string strKey, string strValue)
		{
			StringBuilder temp = new StringBuilder(255);
			GetPrivateProfileString(strSection, strKey, "?", temp, 255, m_strTemplateIni);
			if (temp.ToString() != "?")
				WritePrivateProfileString(strSection, strKey, strValue ?? string.Empty, strSettingFile);
		}

		private void vWriteKey(string strSection, string strKey, int iValue)
		{
			vWriteKey(strSection, strKey, iValue.ToString());
		}

		/// <summary>
		/// The [ScanTo] keys of a destination, in the order of strGetScanToValues. Keys the template
		/// lacks for that destination are neither read nor written.
		/// </summary>
		private string[] strScanToKeys(string strTarget)
		{
			string strLanguage = strTarget + "_OCRLanguage";
			if (strTarget == "GoogleDrive") strLanguage = "GoogleDrive_OCRLanguag";
			if (strTarget == "BCR") strLanguage = "BCR_Language";
			string strAppPath = (strTarget == "Application") ? "Application_Path" : strTarget + "_ApplicationPath";

			return new string[] { strTarget + "_Title", strTarget + "_SavePath", strTarget + "_FileTypeContent",
				strTarget + "_FileTypeIdx", strTarget + "_SearchablePDF", strLanguage, strTarget + "_OpenAfterProcessingDone",
				strTarget + "_FileCompression", strTarget + "_Printer", strTarget + "_Application", strAppPath };
		}

		private string[] strGetScanToValues()
		{
			return new string[] { m_strScanTo_Title, m_strScanTo_SavePath, m_strScanTo_FileTypeContent,
				m_strScanTo_FileTypeIdx, m_strScanTo_SearchablePDF, m_strScanTo_OCRLanguage, m_strScanTo_OpenAfterDone,
				m_strScanTo_FileCompression, m_strScanTo_Printer, m_strScanTo_Application, m_strScanTo_ApplicationPath };
		}

		private void vSetScanToValues(string[] strValues)
		{
			m_strScanTo_Title = strValues[0];
			m_strScanTo_SavePath = strValues[1];
			m_strScanTo_FileTypeContent = strValues[2];
			m_strScanTo_FileTypeIdx = strValues[3];
			m_strScanTo_SearchablePDF = strValues[4];
			m_strScanTo_OCRLanguage = strValues[5];
			m_strScanTo_OpenAfterDone = strValues[6];
			m_strScanTo_FileCompression = strValues[7];
			m_strScanTo_Printer = strValues[8];
			m_strScanTo_Application = strValues[9];
			m_strScanTo_ApplicationPath = strValues[10];
		}

		private void vReadScanToValues(string strTarget)
		{
			string[] strKeys = strScanToKeys(strTarget);
			string[] strValues = new string[strKeys.Length];
			for (int i = 0; i < strKeys.Length; i++)
				strValues[i] = strReadKey("ScanTo", strKeys[i]);
			vSetScanToValues(strValues);
		}

		/// <summary>
		/// An index read from the file, or 0 when it lies outside a list of iCount entries.
		/// </summary>
		private int iValidIndex(int iIndex, int iCount)
		{
			return (iIndex >= 0 && iIndex < iCount) ? iIndex : 0;
		}

		private void vLoadSettings()
		{
			bUltrasonicExist = GetPrivateProfileInt("Info", "Ultrasonic", 1, m_strAppPath + "BtnMgr.ini") != 0;

			// A destination without a page here, such as Email, opens on the first one.
			m_strScanTo = strReadKey("ScanTo", "ScanTo");
			if (Array.IndexOf(m_strScanToList, m_strScanTo) < 0)
				m_strScanTo = m_strScanToList[0];
			m_intScanTo_CustomFilenameSelected = iReadKey("ScanTo", "CustomFilenameSelected");
			m_strScanTo_CustomFilename = strReadKey("ScanTo", "CustomFilename");
			vReadScanToValues(m_strScanTo);

			m_strScanSettings_ScanSource = strReadKey("ScanSettings", "ScanSourceContent").Split(' ');
			m_intScanSettings_ScanSource = iValidIndex(iReadKey("ScanSettings", "ScanSourceIdx"), m_strScanSettings_ScanSource.Length);
			m_intScanSettings_ScanMode = iValidIndex(iReadKey("ScanSettings", "ScanModeIdx"), m_intSpiScanMode.Length);
			m_intScanSettings_MultiPageOutput = (m_intScanSettings_ScanMode == SM_MULTICOLOROUTPUT) ? 1 : 0;
			m_intScanSettings_FrontSideColor = iReadKey("ScanSettings", "FrontSideColor");
			m_intScanSettings_FrontSideGray = iReadKey("ScanSettings", "FrontSideGray");
			m_intScanSettings_FrontSideBW = iReadKey("ScanSettings", "FrontSideBW");
			m_intScanSettings_RearSideColor = iReadKey("ScanSettings", "RareSideColor");
			m_intScanSettings_RearSideGray = iReadKey("ScanSettings", "RareSideGray");
			m_intScanSettings_RearSideBW = iReadKey("ScanSettings", "RareSideBW");
			m_intScanSettings_ThickMediaMode = iReadKey("ScanSettings", "ThickMediaMode");
			m_intScanSettings_ScanSize = iValidIndex(Array.IndexOf(m_strScanSettings_ScanSize, strReadKey("ScanSettings", "ScanSize")), m_strScanSettings_ScanSize.Length);
			m_intScanSettings_LongSheetLength = iReadKey("ScanSettings", "LongSheetLength");
			m_intScanSettings_ScanResolution = iValidIndex(Array.IndexOf(m_strScanSettings_ScanResolution, strReadKey("ScanSettings", "SpiScanResolution")), m_strScanSettings_ScanResolution.Length);
			m_intScanSettings_DocumentOrientation = iValidIndex(iReadKey("ScanSettings", "RotationIdx"), m_strScanSettings_DocumentOrientation.Length);
			m_intScanSettings_Deskew = iReadKey("ScanSettings", "Deskew");
			m_intScanSettings_BlankPageRemoval = iReadKey("ScanSettings", "BlankPageRemoval");
			m_intScanSettings_StopScanningAfterMultiFeed = iReadKey("ScanSettings", "StopScanningAfterMultiFeed");
			m_intScanSettings_MultiFeedAlarmOn = iReadKey("ScanSettings", "MultiFeedAlarmOn");
			m_intScanSettings_ContinueScanAfterLastPage = iReadKey("ScanSettings", "ContinueScanAfterLastPage");
			m_intScanSettings_DocumentProtection = iReadKey("ScanSettings", "DocumentProtection");
			m_intScanSettings_OrigianlType = iValidIndex(iReadKey("ScanSettings", "OriginalTypeIdx"), m_strScanSettings_OriginalType.Length);
			m_intScanSettings_MergeImages = iReadKey("ScanSettings", "MergeImagesEnable");
			m_intScanSettings_MergeImagesIdx = iValidIndex(iReadKey("ScanSettings", "MergeImagesSelectedIdx"), 2);

			m_intImageAdjustment_Brightness = iReadKey("ImageAdjustment", "Brightness");
			m_intImageAdjustment_Contrast = iReadKey("ImageAdjustment", "Contrast");
			m_intImageAdjustment_UnsharpMask = iReadKey("ImageAdjustment", "UnsharpMask");
			m_intImageAdjustment_Descreen = iReadKey("ImageAdjustment", "Descreen");
			m_intImageAdjustment_TextEnhanced = iReadKey("ImageAdjustment", "TextEnhanced");
			m_intImageAdjustment_PunchHolesRemoval = iReadKey("ImageAdjustment", "PunchHolesRemoval");
			m_intImageAdjustment_ColorDropOutIdx = iValidIndex(iReadKey("ImageAdjustment", "ColorDropOutIdx"), m_strColorDropOut.Length);
			m_intImageAdjustment_FilterThreshold = iReadKey("ImageAdjustment", "ColorDropOutFilterThreshold");
			m_intImageAdjustment_FilterThresholdEnabled = iReadKey("ImageAdjustment", "ColorDropOutFilterThresholdEnable");
			m_intImageAdjustment_RotationIdx = iValidIndex(iReadKey("ImageAdjustment", "ImageRotationIdx"), 4);
		}

		/// <summary>
		/// Writes every field back under BtnMgr's keys, with the scanner values that follow from
		/// them, and marks the button as set.
		/// </summary>
		private void vSaveSettings()
		{
			m_strScanTo_Title = txtButtonCustomName.Text;
			m_ScanToValues[m_strScanTo] = strGetScanToValues();

			vWriteKey("ScanTo", "ScanTo", m_strScanTo);
			vWriteKey("ScanTo", "CustomFilenameSelected", m_intScanTo_CustomFilenameSelected);
			vWriteKey("ScanTo", "CustomFilename", m_strScanTo_CustomFilename);
			foreach (KeyValuePair<string, string[]> target in m_ScanToValues)
			{
				string[] strKeys = strScanToKeys(target.Key);
				for (int i = 0; i < strKeys.Length; i++)
					vWriteKey("ScanTo", strKeys[i], target.Value[i]);
			}

			string strScanSource = m_strScanSettings_ScanSource[m_intScanSettings_ScanSource];
			vWriteKey("ScanSettings", "ScanSourceContent", string.Join(" ", m_strScanSettings_ScanSource));
			vWriteKey("ScanSettings", "ScanSourceIdx", m_intScanSettings_ScanSource);
			vWriteKey("ScanSettings", "SpiScanSource", strScanSource == "Flatbed" ? 0 : (strScanSource == "Duplex" ? 5 : 4));
			vWriteKey("ScanSettings", "ScanModeIdx", m_intScanSettings_ScanMode);
			vWriteKey("ScanSettings", "SpiScanMode", m_intSpiScanMode[m_intScanSettings_ScanMode]);
			vWriteKey("ScanSettings", "FrontSideColor", m_intScanSettings_FrontSideColor);
			vWriteKey("ScanSettings", "FrontSideGray", m_intScanSettings_FrontSideGray);
			vWriteKey("ScanSettings", "FrontSideBW", m_intScanSettings_FrontSideBW);
			vWriteKey("ScanSettings", "RareSideColor", m_intScanSettings_RearSideColor);
			vWriteKey("ScanSettings", "RareSideGray", m_intScanSettings_RearSideGray);
			vWriteKey("ScanSettings", "RareSideBW", m_intScanSettings_RearSideBW);
			vWriteKey("ScanSettings", "ThickMediaMode", m_intScanSettings_ThickMediaMode);

			// A long sheet given a length in mm scans that length.
			int iSize = m_intScanSettings_ScanSize;
			int iHeight = m_intScanSizeH[iSize];
			if (m_strScanSettings_ScanSize[iSize] == "LongSheet" && m_intScanSettings_LongSheetLength > 0)
				iHeight = (int)(m_intScanSettings_LongSheetLength * 100 / 25.4);
			vWriteKey("ScanSettings", "ScanSize", m_strScanSettings_ScanSize[iSize]);
			vWriteKey("ScanSettings", "LongSheetLength", m_intScanSettings_LongSheetLength);
			// The driver takes the scan area in pixels at the scan resolution.
			int iDPI = Convert.ToInt32(m_strScanSettings_ScanResolution[m_intScanSettings_ScanResolution]);
			vWriteKey("ScanSettings", "SpiScanWidth", m_intScanSizeW[iSize] * iDPI / 100);
			vWriteKey("ScanSettings", "SpiScanHeight", iHeight * iDPI / 100);
			vWriteKey("ScanSettings", "SpiScanResolution", iDPI);
			vWriteKey("ScanSettings", "RotationContent", m_strScanSettings_DocumentOrientation[m_intScanSettings_DocumentOrientation]);
			vWriteKey("ScanSettings", "RotationIdx", m_intScanSettings_DocumentOrientation);
			vWriteKey("ScanSettings", "Deskew", m_intScanSettings_Deskew);
			vWriteKey("ScanSettings", "BlankPageRemoval", m_intScanSettings_BlankPageRemoval);
			vWriteKey("ScanSettings", "StopScanningAfterMultiFeed", m_intScanSettings_StopScanningAfterMultiFeed);
			vWriteKey("ScanSettings", "MultiFeedAlarmOn", m_intScanSettings_MultiFeedAlarmOn);
			vWriteKey("ScanSettings", "ContinueScanAfterLastPage", m_intScanSettings_ContinueScanAfterLastPage);
			vWriteKey("ScanSettings", "DocumentProtection", m_intScanSettings_DocumentProtection);
			vWriteKey("ScanSettings", "OriginalTypeIdx", m_intScanSettings_OrigianlType);
			vWriteKey("ScanSettings", "MergeImagesEnable", m_intScanSettings_MergeImages);
			vWriteKey("ScanSettings", "MergeImagesSelectedIdx", m_intScanSettings_MergeImagesIdx);

			vWriteKey("ImageAdjustment", "Brightness", m_intImageAdjustment_Brightness);
			vWriteKey("ImageAdjustment", "Contrast", m_intImageAdjustment_Contrast);
			vWriteKey("ImageAdjustment", "UnsharpMask", m_intImageAdjustment_UnsharpMask);
			vWriteKey("ImageAdjustment", "Descreen", m_intImageAdjustment_Descreen);
			vWriteKey("ImageAdjustment", "TextEnhanced", m_intImageAdjustment_TextEnhanced);
			vWriteKey("ImageAdjustment", "PunchHolesRemoval", m_intImageAdjustment_PunchHolesRemoval);
			vWriteKey("ImageAdjustment", "ColorDropOutContent", m_strColorDropOut[m_intImageAdjustment_ColorDropOutIdx]);
			vWriteKey("ImageAdjustment", "ColorDropOutIdx", m_intImageAdjustment_ColorDropOutIdx);
			vWriteKey("ImageAdjustment", "ColorDropOutFilterThreshold", m_intImageAdjustment_FilterThreshold);
			vWriteKey("ImageAdjustment", "ColorDropOutFilterThresholdEnable", m_intImageAdjustment_FilterThresholdEnabled);
			vWriteKey("ImageAdjustment", "ImageRotationIdx", m_intImageAdjustment_RotationIdx);

			vWriteKey("Settings", "SettingDone", 1);
		}

		private void cboScanTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The destination left keeps its values, for saving and for coming back to it.
			m_strScanTo_Title = txtButtonCustomName.Text;
			m_ScanToValues[m_strScanTo] = strGetScanToValues();

			m_strScanTo = m_strScanToList[cboScanTo.SelectedIndex];
			if (m_ScanToValues.ContainsKey(m_strScanTo))
				vSetScanToValues(m_ScanToValues[m_strScanTo]);
			else
				vReadScanToValues(m_strScanTo);
			txtButtonCustomName.Text = m_strScanTo_Title;

			Page page;
			switch (m_strScanTo)
			{
				case "PDF": page = new SettingPDF(); break;
				case "Application": page = new SettingApplication(); break;
				case "OCR": page = new SettingOCR(); break;
				case "BCR": page = new SettingBCR(); break;
				case "Print": page = new SettingPrint(); break;
				case "Dropbox": page = new SettingDropBox(); break;
				case "GoogleDrive": page = new SettingGoogleDrive(); break;
				default: page = new SettingFolder(); break;
			}
			frameSetting.Navigate(page);
		}

		/// <summary>
		/// A page of an earlier destination, brought back from the frame's journal, would write its
		/// values into the current one, so the journal keeps none.
		/// </summary>
		private void frameSetting_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			while (frameSetting.CanGoBack)
				frameSetting.RemoveBackEntry();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			vSaveSettings();
			this.Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void btnApply_Click(object sender, RoutedEventArgs e)
		{
			vSaveSettings();
		}

		/// <summary>
		/// BtnMgr waits for WM_USER+1 to refresh the button from the file and scan again. Its
		/// window title is BtnMgr.ini [Info] Model. Nothing is posted when no button file was
		/// loaded, nor without a Model, as an empty title matches any untitled window.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			StringBuilder temp = new StringBuilder(255);
			GetPrivateProfileString("Info", "Model", "", temp, 255, m_strAppPath + "BtnMgr.ini");
			if (args.Length == 0 || temp.Length == 0)
				return;
			IntPtr hWnd = FindWindow(null, temp.ToString());
			if (hWnd != IntPtr.Zero)
				PostMessage(hWnd, WM_USER + 1, IntPtr.Zero, IntPtr.Zero);
		}

		private bool bIsFlatbed()
		{
			return m_strScanSettings_ScanSource[m_intScanSettings_ScanSource].ToLower().Contains("flatbed");
		}

		/// <summary>
		/// Legal is longer than the flatbed glass, so it is offered for the feeder only.
		/// </summary>
		internal bool bIsLegalCanEnable()
		{
			return !bIsFlatbed();
		}

		/// <summary>
		/// A long sheet runs through the feeder as single pages, and its full height must stay
		/// within the 65535 pixels of a JPEG file at the chosen resolution.
		/// </summary>
		internal bool bIsLongSheetCanEnable(string strFileType)
		{
			if (bIsFlatbed() || m_intScanSettings_MergeImages == 1)
				return false;
			int iHeight = m_intScanSizeH[Array.IndexOf(m_strScanSettings_ScanSize, "LongSheet")];
			int iReso = Convert.ToInt32(m_strScanSettings_ScanResolution[m_intScanSettings_ScanResolution]);
			return !(strFileType.ToLower().Contains("jpg") && iHeight * iReso / 100 > 65535);
		}

		/// <summary>
		/// The date part of a default file name, as BtnMgr names a scan after its start time.
		/// </summary>
		internal string CurrentTimeToString()
		{
			return DateTime.Now.ToString("yyyyMMddHHmmss");
		}
	}
}
