using System;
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
