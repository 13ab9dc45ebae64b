/*
 * Drives FormMain end to end: each test reads its paths and FTP settings from appsetting.config
 * through ClientConfig, creates the send and receive folders, starts the form and checks the
 * results on the local disk, where the FTP server's home also lies. The tests cover storing a
 * device ID, uploading and archiving files whose content exceeds fifty characters without holding
 * the window's thread, uploading through a temporary remote folder, and downloading only files
 * named with the APM_DOT prefix.
 */
using HttpState;
using SolriVo;
using SolriVo.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

// FormMain keeps its clients and flags in static fields, and the registration test listens where
// every FormMain posts: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolriVo.Tests
{
    /// <summary>
    /// Runs the jobs through FormMain against the local FTP server that scripts/ftp-server.sh
    /// starts, with the appsetting.config shipped beside the program, while no licence server
    /// answers.
    /// </summary>
    public class FormMainTests
    {
        /// <summary>
        /// The FTP server's root on this machine; a user's uploads land in a folder beneath it
        /// named after FtpUsername.
        /// </summary>
        private const string FtpHome = "/srv/ftpclient";

        /// <summary>
        /// Resolved against the working directory when the class loads, so the tests must run from
        /// the folder holding appsetting.config.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "appsetting.config");

        private static string Setting(string key)
        {
            return new ClientConfig(ConfigPath).GetConfig("cbeAppSetting", key, "");
        }

        private static FormMain StartForm()
        {
            // CreateDirectory leaves existing folders as they are, so repeated runs reuse them.
            Directory.CreateDirectory(Setting("SendPath"));
            Directory.CreateDirectory(Setting("ReceivePath"));
            var form = new FormMain();
            form.InitClinetInfo();
            return form;
        }

        [Fact]
        public void StartShowsSettingsAndSavesDeviceId()
        {
            // Clearing SubjectID first means the check at the end sees only an ID written during
            // this start.
            new ClientConfig(ConfigPath).WriteConfig("cbeAppSetting", "SubjectID", "");
            using (var form = StartForm())
            {
                Assert.Equal(Setting("FtpRegion"), form.Controls["FTPClientLabel"].Text);
                Assert.Equal(Setting("SendPath"), form.Controls["FilePathlbl"].Text);
                Assert.Equal(Setting("ReceivePath"), form.Controls["ReceivePathlbl"].Text);
            }
            Assert.Matches("^[0-9a-f]{32}$", Setting("SubjectID"));
        }

        [Fact]
        public void UploadSendsAndArchivesFilesOverFiftyCharacters()
        {
            var name = "up_" + Guid.NewGuid().ToString("N") + ".txt";
            var sendPath = Setting("SendPath");
            using (var form = StartForm())
            {
                File.WriteAllText(Path.Combine(sendPath, name), new string('x', 51));
                File.WriteAllText(Path.Combine(sendPath, "short_" + name), new string('x', 50));
                var tick = Stopwatch.StartNew();
                // Timer_Tick is private, so reflection calls it; the one-second bound checks that
                // it hands the upload off rather than finishing it inline.
                typeof(FormMain).GetMethod("Timer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
                Assert.True(tick.ElapsedMilliseconds < 1000, "the timer tick held the window's thread");
                // Waits up to 30 seconds for the file to appear anywhere under the bak folder
                // beside SendPath; SpinUntil returns false on timeout, and the asserts below then
                // fail.
                SpinWait.SpinUntil(() => Directory.Exists(sendPath + "/../bak") && Directory.GetFiles(sendPath + "/../bak", name, SearchOption.AllDirectories).Length > 0, 30000);
            }
            Assert.True(File.Exists(Path.Combine(FtpHome, Setting("FtpUsername"), name)));
            // The archived copy must sit exactly once under the bak subfolder named for today in
            // yyyyMMdd form.
            Assert.Single(Directory.GetFiles(Path.Combine(sendPath, "../bak", DateTime.Now.ToString("yyyyMMdd")), name, SearchOption.AllDirectories));
            // The fifty-character file stays in SendPath, so the test deletes it itself.
            Assert.True(File.Exists(Path.Combine(sendPath, "short_" + name)));
            File.Delete(Path.Combine(sendPath, "short_" + name));
        }

        [Fact]
        public void UploadThroughTempFolderEndsInRemoteFolder()
        {
            var name = "tmp_" + Guid.NewGuid().ToString("N") + ".txt";
            var file = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(file, "sent through the temp folder");
            new FTPClient(Setting("FtpRegion"), "tmp", Setting("FtpUsername"), Setting("FtpHost"), Setting("FtpReceiveDir"), int.Parse(Setting("FtpPort"))).Upload(file);
            Assert.True(File.Exists(Path.Combine(FtpHome, Setting("FtpUsername"), name)));
            // Nothing may remain in the tmp folder once the transfer ends.
            Assert.False(File.Exists(Path.Combine(FtpHome, "tmp", name)));
        }

        [Fact]
        public void DownloadMovesApmDotFilesIntoReceiveFolder()
        {
            var name = "APM_DOT_" + Guid.NewGuid().ToString("N");
            var other = "OTHER_" + Guid.NewGuid().ToString("N");
            var remoteFolder = Path.Combine(FtpHome, Setting("FtpLoad"));
            File.WriteAllText(Path.Combine(remoteFolder, name), "pushed");
            File.WriteAllText(Path.Combine(remoteFolder, other), "not pushed");
            using (var form = StartForm())
            {
                form.DownloadPushFile();
            }
            Assert.Equal("pushed", File.ReadAllText(Path.Combine(Setting("ReceivePath"), name)));
            // The file must not be left in the doing subfolder of ReceivePath, and the remote copy
            // must be gone, while the file without the prefix stays on the server.
            Assert.False(File.Exists(Path.Combine(Setting("ReceivePath"), "doing", name)));
            Assert.False(File.Exists(Path.Combine(remoteFolder, name)));
            Assert.True(File.Exists(Path.Combine(remoteFolder, other)));
            File.Delete(Path.Combine(remoteFolder, other));
        }
    }
}
