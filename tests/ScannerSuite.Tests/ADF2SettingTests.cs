/*
 * Each test gets its own temporary root and points both variables at folders inside it. It then
 * writes the files the cloud-folder lookup reads and checks which folder GeneralUtils returns.
 * Dispose puts the variables back and deletes the root.
 */
using System;
using System.IO;
using System.Text;
using ADF2Setting;
using Xunit;

namespace ScannerSuite.Tests
{
    /// <summary>
    /// The cloud-folder detection the Dropbox and Google Drive pages start from. Under Mono the
    /// application data folders follow XDG_CONFIG_HOME and XDG_DATA_HOME, which each test points
    /// at folders of its own.
    /// </summary>
    public class ADF2SettingTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the Guid gives each test a folder that no
        /// other test writes into.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "adf2setting-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// These are read before the constructor overwrites the variables, so Dispose can restore
        /// them; a null value removes the variable again.
        /// </summary>
        private readonly string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ADF2SettingTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder("config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder("data"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
            Directory.Delete(root, true);
        }

        private string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
        }

        /// <summary>
        /// Writes a file where the code looks for it, with the same Path.Combine the code uses.
        /// </summary>
        private static void WriteAppFile(Environment.SpecialFolder folder, string name, string text)
        {
            string path = Path.Combine(Environment.GetFolderPath(folder), name);
            // Creating the parent folder first lets WriteAllText succeed in a fresh root where
            // nothing exists yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text, Encoding.UTF8);
        }

        [Fact]
        public void DropboxFolderComesFromHostDbBeforeTheSavedFolder()
        {
            string synced = Folder("My Dropbox");
            // The second line is the Base64 of the synced folder's UTF-8 path, and the first line
            // is filler.
            WriteAppFile(Environment.SpecialFolder.ApplicationData, @"Dropbox\host.db",
                "0123456789abcdef\n" + Convert.ToBase64String(Encoding.UTF8.GetBytes(synced)) + "\n");

            // The saved folder exists as well, so the result shows that host.db takes precedence
            // over it.
            Assert.Equal(synced, GeneralUtils.GetDropBoxPath(Folder("saved")));
        }

        [Fact]
        public void DropboxKeepsAnExistingSavedFolderWithoutHostDb()
        {
            string saved = Folder("saved");

            // This root has no host.db, so an existing saved folder comes back as it was given.
            Assert.Equal(saved, GeneralUtils.GetDropBoxPath(saved));
        }

        [Fact]
        public void GoogleDriveFolderIsTheSecondSyncRootInSyncConfig()
        {
            string first = Folder("first root");
            string synced = Folder("Google Drive");
            const string marker = "local_sync_root_pathvalue";
            // The marker appears twice, each time followed by four bytes and then a path ending at
            // a control character. Because the expected answer is the second path, the first one
            // has to be passed over.
            WriteAppFile(Environment.SpecialFolder.LocalApplicationData, @"Google\Drive\sync_config.db",
                "SQLite" + marker + "abcd" + first + "\u001e\u0003\u00045" + marker + "abcd" + synced + "\u0004rest");

            Assert.Equal(synced, GeneralUtils.GetGoogleDrivePath(Folder("saved")));
        }
    }
}
