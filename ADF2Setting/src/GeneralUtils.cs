/*
 * Finds the local sync folder of several cloud-storage clients (Dropbox, Google Drive and two
 * registry-registered Yun clients). It also offers a few system lookups: the default mail client,
 * printer page settings, a directory listing and byte-pattern searches. Each Get...Path method
 * works in the same order. It reads the client's own data (a copied config file, or registry keys
 * under HKEY_CURRENT_USER), then applies the shared static flag bForceAutoSearch, then falls back
 * to the caller's current path if that directory exists, and finally to a guessed default folder.
 * The Dropbox and Google Drive readers both copy to the same Documents\temp.db, so they must not
 * run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Printing;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;         //TextWrapping
using System.Runtime.InteropServices; //DllImport
using System.Drawing.Printing;

using File = System.IO.File;

namespace ADF2Setting
{
    internal class GeneralUtils
    {
        /// <summary>
        /// DocumentPropertiesW from winspool. Because SetLastError is set, a failure code can be
        /// read with Marshal.GetLastWin32Error right after a call.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW",
                   SetLastError = true,
                   ExactSpelling = true,
                   CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd,
                                                     IntPtr hPrinter,
                                                     [MarshalAs(UnmanagedType.LPWStr)]
                                                     string pDeviceName,
                                                     IntPtr pDevModeOutput,
                                                     IntPtr pDevModeInput, int fMode);
        /// <summary>
        /// Global-memory calls from kernel32, used in this order: GlobalLock turns a handle into a
        /// pointer, GlobalUnlock releases that pointer, and GlobalFree releases the handle.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GlobalFree(IntPtr handle);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GlobalUnlock(IntPtr handle);

        /// <summary>
        /// When true, the path lookups skip every fallback. Dropbox and Google Drive return null on
        /// failure, and the Yun lookups return whatever the registry search left in their result,
        /// which can be null or empty.
        /// </summary>
        internal static bool bForceAutoSearch = false;

        #region GetDropBoxPath
        public static string GetDropBoxPath(string strCurrPath)
        {
            // host.db is looked for under the roaming application-data folder first, then under
            // the local one.
            string dropBoxPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            string dropboxDbPath = Path.Combine(dropBoxPath, @"Dropbox\host.db");
            if (!File.Exists(dropboxDbPath))
            {
                dropBoxPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                dropboxDbPath = Path.Combine(dropBoxPath, @"Dropbox\host.db");
            }
            System.Diagnostics.Debug.WriteLine("Searching for the DropBox Sync Folder." + dropboxDbPath.ToString());

            try
            {
                // The database is copied over any existing Documents\temp.db and read from the
                // copy.
                string tempFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "temp.db");

                if (File.Exists(dropboxDbPath))
                {
                    File.Copy(dropboxDbPath, tempFile, true);
                    string[] dbRead = File.ReadAllLines(tempFile);
                    // The second line of host.db is Base64 text, and its UTF-8 decoding is taken
                    // as the sync path. A file with fewer than two lines, or invalid Base64,
                    // throws and is caught below.
                    byte[] base64EncodedBytes = System.Convert.FromBase64String(dbRead[1]);
                    string parsePath = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);

                    System.Diagnostics.Debug.WriteLine("parse path string (1) " + parsePath);

                    if (File.Exists(tempFile))
                        File.Delete(tempFile);

                    // The decoded path is used only if that directory exists; otherwise control
                    // falls through to the fallbacks.
                    if (Directory.Exists(parsePath))
                        return parsePath;
                }
            }
            catch (Exception Max)
            {
                System.Diagnostics.Debug.WriteLine(Max.Message);
            }

            if (bForceAutoSearch)
            {
                System.Diagnostics.Debug.WriteLine("Searching for the DropBox Sync Folder Failed.");
                return null;
            }

            // An existing path from the caller takes precedence over any guessed location.
            if ((!string.IsNullOrEmpty(strCurrPath)) && Directory.Exists(strCurrPath))
                return strCurrPath;

            // Last resort: the first subdirectory of the user profile whose full path contains
            // "dropbox" in any letter case, in GetDirectories order. If none matches,
            // UserProfile\Dropbox is returned whether or not it exists.
            dropBoxPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            DirectoryInfo parent = new DirectoryInfo(dropBoxPath);
            foreach (DirectoryInfo dirItruths in parent.GetDirectories())
            {
                if (dirItruths.FullName.ToLower().Contains("dropbox"))
                {
                    System.Diagnostics.Debug.WriteLine("DropBox sync folder: " + dirItruths.FullName);
                    return dirItruths.FullName;
                }
            }
            return Path.Combine(dropBoxPath, "Dropbox");
        }
        #endregion

        #region getDefaultMailClient
        public static string getDefaultMailClient()
        {
            try
            {
                // Reads the default value of HKLM\SOFTWARE\Clients\Mail. If the key exists but has
                // no default value, "none" is returned. If the key is missing, GetValue gives
                // null, ToString throws, and the catch returns a fixed client name.
                object v = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Clients\Mail", "", "none");
                return v.ToString();
            }
            catch(Exception ec)
            {
                System.Diagnostics.Debug.WriteLine(ec.Message);
                return "Microsoft Outlook";
            }
        }
        #endregion

        #region IsHigherThanWinXP
        /// <summary>
        /// True only on the NT platform with a major version above 5; GetGoogleDrivePath uses it to
        /// choose between the user profile and Documents.
        /// </summary>
        private static bool IsHigherThanWinXP()
        {
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            return ((osInfo.Platform == PlatformID.Win32NT) &&
                (osInfo.Version.Major > 5));
        }
        #endregion

        #region IndexOf()
        /// <summary>
        /// Simple search that returns the start index of the first occurrence of searchFor in
        /// searchIn, or -1 if either array is null or nothing matches. Example: searching {1,2,3,4}
        /// for {3,4} matches at i = 2, tempIndex ends at 4, and 4 - 2 = 2 is returned.
        /// </summary>
        private static int IndexOf(byte[] searchIn, byte[] searchFor)
        {
            if (searchIn != null && searchFor != null)
            {
                if (searchFor.Length > searchIn.Length)
                    return 0;

                for (int i = 0; i <= searchIn.Length - searchFor.Length; i++)
                {
                    int tempIndex = i;
                    bool isMatch = true;
                    for (int x = 0; x < searchFor.Length; x++)
                    {
                        if (searchIn[tempIndex] != searchFor[x])
                        {
                            isMatch = false;
                            break;
                        }
                        if (tempIndex < searchIn.Length) tempIndex++;
                    }
                    if (isMatch)
                        return (tempIndex - searchFor.Length);
                }
            }
            return -1;
        }
        #endregion

        #region IndexOfBytes
        /// <summary>
        /// Searches array[startIndex .. startIndex+count-1], carrying a match length fidx across
        /// the FindIndex predicate calls. FindIndex stops on the byte that completes the pattern,
        /// so the start index is that index minus the length plus one. Example: array {5,1,2,3}
        /// with pattern {1,2,3} moves fidx through 0,1,2,3; FindIndex returns 3, and 3 - 3 + 1 = 1.
        /// </summary>
        public int IndexOfBytes(byte[] array, byte[] pattern, int startIndex, int count)
        {
            int index;
            int fidx = 0;
            index = Array.FindIndex<byte>(array, startIndex, count,
                  delegate (byte b)
                  {
                      // On a mismatch, the run restarts at 1 if this byte equals the pattern's
                      // first byte, otherwise at 0.
                      fidx = (b == pattern[fidx]) ? fidx + 1 : ((b == pattern[0]) ? 1 : 0);
                      return (fidx == pattern.Length);
                  });

            return index < 0 ? -1 : index - fidx + 1;
        }
        #endregion

        #region GetGoogleDrivePath
        public static string GetGoogleDrivePath(string strCurrPath)
        {
            string googlePath = string.Empty;
            System.Diagnostics.Debug.WriteLine("Searching for the Google Drive Sync Folder.");
            // sync_config.db is looked for under local application data, first directly in
            // Google\Drive and then in its user_default subfolder.
            string googleDbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"Google\Drive\sync_config.db");
            if (!File.Exists(googleDbPath))
            {
                googleDbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"Google\Drive\user_default\sync_config.db");
            }

            try
            {
                string tempFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "temp.db");
                if (File.Exists(googleDbPath))
                {
                    File.Copy(googleDbPath, tempFolder, true);
                    // The copied database is read as plain UTF-8 text, and the path is cut out by
                    // string searches rather than by a database query.
                    string strParse = File.ReadAllText(tempFolder, Encoding.UTF8);
                    // Moves to a fixed offset of 29 characters from the start of the first
                    // occurrence of the key text.
                    strParse = strParse.Substring(strParse.IndexOf("local_sync_root_pathvalue") + 29);

                    string parsePath;
                    byte[] bArray = new byte[4] { 30, 3, 4, 53 };
                    // The first value ends at the marker built from bArray and is only logged. A
                    // missing marker gives -1, Substring(0, -1) throws, and the catch sends
                    // control to the fallbacks.
                    int length = strParse.IndexOf(System.Text.Encoding.UTF8.GetString(bArray));
                    parsePath = strParse.Substring(0, length);

                    System.Diagnostics.Debug.WriteLine("parse path string (2) " + parsePath);

                    strParse = strParse.Substring(length);
                    // The search restarts after the first value. The path actually used therefore
                    // comes from the second occurrence of the key and ends at the first byte 4
                    // after it.
                    strParse = strParse.Substring(strParse.IndexOf("local_sync_root_pathvalue") + 29);

                    byte[] bFinalArray = new byte[1] { 4 };
                    length = strParse.IndexOf(System.Text.Encoding.UTF8.GetString(bFinalArray));
                    parsePath = strParse.Substring(0, length);
                    System.Diagnostics.Debug.WriteLine("parse path string (3) " + parsePath);
                    string strGoogleDrive = parsePath.ToString();
                    if (File.Exists(tempFolder))
                        File.Delete(tempFolder);

                    // The parsed path is used only if that directory exists.
                    if (Directory.Exists(strGoogleDrive))
                        return strGoogleDrive;
                }
            }
            catch (Exception Max)
            {
                System.Diagnostics.Debug.WriteLine("method 2 Exception: " + Max.Message);
            }

            if (bForceAutoSearch)
            {
                System.Diagnostics.Debug.WriteLine("Searching for the Google Drive Sync Folder Failed.");
                return null;
            }

            if ((!string.IsNullOrEmpty(strCurrPath)) && Directory.Exists(strCurrPath))
                return strCurrPath;

            //Last resort
            if (IsHigherThanWinXP())
                googlePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            else
                googlePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            
            DirectoryInfo parent = new DirectoryInfo(googlePath);
            string path = Path.Combine(googlePath, "Google Drive");

            foreach (DirectoryInfo dirItruths in parent.GetDirectories())
            {
                if (dirItruths.FullName.ToLower().Contains("google"))
                {
                    System.Diagnostics.Debug.WriteLine("Google Drive sync folder: " + dirItruths.FullName);
                    return dirItruths.FullName;
                }
            }
            return path;
        }
        #endregion

        /// <summary>
        /// Returns the first name in strNameSpace whose key under MyComputer\NameSpace has a
        /// default value equal, by ordinal case-sensitive comparison, to strYunName, or an empty
        /// string if none matches. A missing subkey or default value yields null, the ToString call
        /// throws, and that entry is skipped.
        /// </summary>
        private static string SearchYunNameSpace(string[] strNameSpace, string strYunName)
        {
            string strCategoryPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MyComputer\\NameSpace";
            string strFindYunNameSpace = "";
            string strYunTemp;
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
            RegistryKey subKey;

            for (int i = 0; i < strNameSpace.Length; i++)
            {
                try
                {
                    string strBranchKeyPath = strCategoryPath + "\\" + strNameSpace[i].ToString();
                    subKey = key.OpenSubKey(strBranchKeyPath);
                    strYunTemp = subKey.GetValue("").ToString();
                    if (!string.IsNullOrEmpty(strYunTemp))
                    {
                        if (strYunTemp.Equals(strYunName))
                        {
                            strFindYunNameSpace = strNameSpace[i].ToString();
                            break;
                        }
                    }
                }
                catch(Exception eEX)
                {
                    System.Diagnostics.Debug.WriteLine("Try to search Yun NameSpace Exception: " + eEX.Message);
                    continue;
                }
            }
            return strFindYunNameSpace;
        }

        /// <summary>
        /// Reads the Target value under CLSID\&lt;namespace&gt;\Instance\InitPropertyBag in
        /// HKEY_CURRENT_USER. An empty namespace, which is what SearchYunNameSpace returns on no
        /// match, gives an empty string without opening the key. A missing key or value throws
        /// inside the try and also gives an empty string.
        /// </summary>
        private static string GetYunLocalTarget(string strYunNameSpace)
        {
            string strYunSubKey = "\\Instance\\InitPropertyBag";
            string strTargetKeyPath = "SOFTWARE\\Classes\\CLSID\\" + strYunNameSpace + strYunSubKey;
            RegistryView rView = RegistryView.Registry32;

            // Opening the base key with an explicit view selects the 64-bit registry view on a
            // 64-bit OS, even from a 32-bit process.
            if (Environment.Is64BitOperatingSystem)
                rView = RegistryView.Registry64;
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, rView);

            string strYunLocalTarget = string.Empty;
            if (!string.IsNullOrEmpty(strYunNameSpace))
            {
                try
                {
                    key = key.OpenSubKey(strTargetKeyPath);
                    strYunLocalTarget = key.GetValue("Target").ToString();
                }
                catch(Exception eEY)
                {
                    System.Diagnostics.Debug.WriteLine("Try to Get Yun Local Target Exception: " + eEY.Message);
                }
            }
            return strYunLocalTarget;
        }

        /// <summary>
        /// Fallback for when neither the registry nor the caller supplies a path: the fixed folder
        /// name inside Documents, which is neither created nor checked.
        /// </summary>
        private static string GetBaiduYunDefaultPath()
        {
            string strBaiduYunPath = string.Empty;

            strBaiduYunPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            DirectoryInfo parent = new DirectoryInfo(strBaiduYunPath);
            string path = Path.Combine(strBaiduYunPath, "百度云同步盘");
            return path;
        }

        /// <summary>
        /// Finds the namespace entry whose default value is the fixed folder name, then returns its
        /// registry Target without checking that the directory exists. Without bForceAutoSearch, a
        /// null or empty result falls back to an existing strCurrPath and then to
        /// GetBaiduYunDefaultPath.
        /// </summary>
        public static string GetBaiduYunPath(string strCurrPath)
        {
            /*
             * BaiduYun Name Space:
             * HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{26004c4a-971f-4830-99ab-074c4cb2364a} : 百度云同步盘
             * BaiduYun Local Path:
             * HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID\{26004c4a-971f-4830-99ab-074c4cb2364a}\Instance\InitPropertyBag:Target:D:\百度云同步盘
             */
            string strBaiduYunPath = "";

            try
            {
                string[] strNameSpace;
                string strBaiduNameSpace;
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
                string strKeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MyComputer\\NameSpace";
                RegistryKey subKey = key.OpenSubKey(strKeyPath);
                if (subKey != null)
                {
                    strNameSpace = subKey.GetSubKeyNames();
                    strBaiduYunPath = strNameSpace[0].ToString();
                    if (strNameSpace.Length > 0)
                    {
                        //Get Yun Name Space GUID
                        strBaiduNameSpace = SearchYunNameSpace(strNameSpace, "百度云同步盘");
                        //Get folder: HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID\{26004c4a-971f-4830-99ab-074c4cb2364a}\Instance\InitPropertyBag:Target:D:\百度云同步盘
                        strBaiduYunPath = GetYunLocalTarget(strBaiduNameSpace);
                    }
                }
                else
                {
                    // A missing NameSpace key yields null, which the checks below treat the same
                    // as an empty result.
                    strBaiduYunPath = null;
                }
            }
            catch(Exception eEz)
            {
                System.Diagnostics.Debug.WriteLine("Try to search BaiduYun Sync Path Exception: " + eEz.Message);
            }
            

            if (bForceAutoSearch)
                return strBaiduYunPath;

            if (!string.IsNullOrEmpty(strBaiduYunPath))
                return strBaiduYunPath;

            if ((!string.IsNullOrEmpty(strCurrPath)) && Directory.Exists(strCurrPath))
                return strCurrPath;

            return GetBaiduYunDefaultPath();
        }

        #region GetAllDirectorys
        /// <summary>
        /// Lists only the immediate subdirectories, as full paths; a directory that does not exist
        /// makes Directory.GetDirectories throw.
        /// </summary>
        public static List<string> GetAllDirectorys(string directory)
        {
            return Directory.GetDirectories(directory).ToList();
        }
        #endregion

        /// <summary>
        /// A fixed path on drive D, returned without checking that it exists.
        /// </summary>
        private static string GetWeiYunDefaultPath()
        {
            string strSpecialPath = string.Empty;

            strSpecialPath = @"D:\微云同步盘";
            return strSpecialPath;
        }

        /// <summary>
        /// Same lookup and fallback order as GetBaiduYunPath, but it matches a different namespace
        /// default value and ends at GetWeiYunDefaultPath.
        /// </summary>
        public static string GetWeiYunPath(string strCurrPath)
        {
            /*
             * WeiYun Name Space:
             * HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{7BF4C7BC-3808-48BA-B2C3-D9D617DA7FE6} : 微云
             * WeiYun Local Path:
             * HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID\{7BF4C7BC-3808-48BA-B2C3-D9D617DA7FE6}\Instance\InitPropertyBag : Target : D:\微云同步盘
             */
            string strSpecialPath = "";

            try
            {
                string[] strNameSpace;
                string strYunNameSpace;
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
                string strKeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MyComputer\\NameSpace";
                RegistryKey subKey = key.OpenSubKey(strKeyPath);
                if (subKey != null)
                {
                    strNameSpace = subKey.GetSubKeyNames();
                    strSpecialPath = strNameSpace[0].ToString();
                    if (strNameSpace.Length > 0)
                    {
                        //Get Yun Name Space GUID
                        strYunNameSpace = SearchYunNameSpace(strNameSpace, "微云");
                        //Get folder: HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID\{7BF4C7BC-3808-48BA-B2C3-D9D617DA7FE6}\Instance\InitPropertyBag : Target : D:\微云同步盘
                        strSpecialPath = GetYunLocalTarget(strYunNameSpace);
                    }
                }
                else
                {
                    strSpecialPath = null;
                }
            }
            catch(Exception eEA)
            {
                System.Diagnostics.Debug.WriteLine("Try to search WeiYun Sync Path Exception: " + eEA.Message);
            }

            if (bForceAutoSearch)
                return strSpecialPath;

            if (!string.IsNullOrEmpty(strSpecialPath))
                return strSpecialPath;

            if ((!string.IsNullOrEmpty(strCurrPath)) && Directory.Exists(strCurrPath))
                return strCurrPath;

            return GetWeiYunDefaultPath();
        }

        #region GetPrinterPageInfo()
        /// <summary>
        /// With no name, returns the default page settings of whichever installed printer reports
        /// itself as the default, or null if none does. With a name, returns that printer's default
        /// page settings without first checking that the name is installed.
        /// </summary>
        public static PageSettings GetPrinterPageInfo(string printerName)
        {
            if (string.IsNullOrEmpty(printerName))
            {
                foreach (var pname in PrinterSettings.InstalledPrinters)
                {
                    var ps = new PrinterSettings();
                    ps.PrinterName = pname.ToString();
                    if (ps.IsDefaultPrinter)
                        return ps.DefaultPageSettings;
                }
                return null;
            }
            else
            {
                var ps = new PrinterSettings();
                ps.PrinterName = printerName;
                return ps.DefaultPageSettings;
            }
        }
        #endregion
    }

}
