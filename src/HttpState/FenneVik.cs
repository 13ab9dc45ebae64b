/*
 * Starts the Windows Forms application and supplies helpers: a recursive local directory copy and
 * move, an FTP client that uploads, renames, downloads and lists files in one configured remote
 * folder, a countdown event that releases waiters after a set number of signals, and a property
 * holder for a link item. Each FTP method builds a new FtpWebRequest from the host, port and paths
 * fixed at construction, so calls share no connection. Upload can stage a file in a temporary
 * remote folder and then rename it into place. Download writes to a local .tmp file, renames it,
 * and then deletes the remote copy.
 */
using SolriVo;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

[assembly: log4net.Config.XmlConfigurator(Watch = true)]

namespace HttpState {
    internal static class Launcher {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread, for example for the
        /// clipboard and common dialogs.
        /// </summary>
        [STAThread]
        private static void Main() {
            Application.Run(new FormMain());
        }
    }
}

namespace SolriVo.Utils {
    public class FileUtils {
        public FileUtils() {
        }

        /// <summary>
        /// Copies files first, then recurses into each subdirectory, so the whole tree is rebuilt
        /// under toDir with the same relative names.
        /// </summary>
        public static void CopyDir(string fromDir, string toDir) {
            // A missing source is silently ignored and nothing is created.
            if (Directory.Exists(fromDir)) {
                if (!Directory.Exists(toDir)) Directory.CreateDirectory(toDir);
                foreach (var file in Directory.GetFiles(fromDir)) {
                    var fileName = Path.GetFileName(file);
                    var destFileName = Path.Combine(toDir, fileName);
                    // This File.Copy overload throws if the destination file already exists, so
                    // copying into a populated target can fail partway through.
                    File.Copy(file, destFileName);
                }
                foreach (var subDir in Directory.GetDirectories(fromDir)) {
                    var subDirName = Path.GetFileName(subDir);
                    var destSubDir = Path.Combine(toDir, subDirName);
                    CopyDir(subDir, destSubDir);
                }
            }
        }

        /// <summary>
        /// Implemented as copy-then-delete, so it also works across volumes, where Directory.Move
        /// would fail.
        /// </summary>
        public static void MoveDir(string fromDir, string toDir) {
            if (Directory.Exists(fromDir)) {
                CopyDir(fromDir, toDir);
                // Runs only if CopyDir returned without throwing, so a failed copy leaves the
                // source intact, possibly next to a partial target.
                Directory.Delete(fromDir, true);
            }
        }
    }

    public class FTPClient {
        public FTPClient() {
            remoteHost = "";
            remoteTmpPath = "";
            remotePath = "";
            remoteUser = "";
            remotePass = "";
            remotePort = 21;
        }

        public FTPClient(string remoteHost, string remoteTmpPath, string remotePath, string remoteUser,
                         string remotePass, int remotePort) {
            this.remoteHost = remoteHost;
            this.remotePort = remotePort;
            this.remoteTmpPath = remoteTmpPath;
            this.remotePath = remotePath;
            this.remoteUser = remoteUser;
            this.remotePass = remotePass;
        }

        private static readonly ILog log = LogManager.GetLogger(typeof (FTPClient));

        /// <summary>
        /// Built lazily by the first single-argument CreateRequest call and reused by Upload, Rname
        /// and Download.
        /// </summary>
        private NetworkCredential credential;

        private bool credentialCreated;

        private string hostValue;

        private int portValue;

        private string tmpPathValue;

        private string pathValue;

        private string userValue;

        private string passValue;

        /// <summary>
        /// Sets KeepAlive to false, so each request closes its control connection when done.
        /// </summary>
        private FtpWebRequest CreateRequest(string uri) {
            var ftpWebRequest = (FtpWebRequest) WebRequest.Create(uri);
            if (!credentialCreated) {
                credential = new NetworkCredential(remoteUser, remotePass);
                credentialCreated = true;
            }
            ftpWebRequest.Credentials = credential;
            ftpWebRequest.KeepAlive = false;
            return ftpWebRequest;
        }

        /// <summary>
        /// Used by Dir, which passes a new credential instead of the cached one.
        /// </summary>
        private FtpWebRequest CreateRequest(string uri,
                                            NetworkCredential requestCredential) {
            var ftpWebRequest = (FtpWebRequest) WebRequest.Create(uri);
            ftpWebRequest.Credentials = requestCredential;
            ftpWebRequest.KeepAlive = false;
            return ftpWebRequest;
        }

        private string remoteHost {
            get { return hostValue; }
            set { hostValue = value; }
        }

        private int remotePort {
            get { return portValue; }
            set { portValue = value; }
        }

        private string remoteTmpPath {
            get { return tmpPathValue; }
            set { tmpPathValue = value; }
        }

        private string remotePath {
            get { return pathValue; }
            set { pathValue = value; }
        }

        private string remoteUser {
            get { return userValue; }
            set { userValue = value; }
        }

        private string remotePass {
            get { return passValue; }
            set { passValue = value; }
        }

        /// <summary>
        /// Sends the local file under its own name only, so any directory part of strFileName is
        /// dropped on the server.
        /// </summary>
        public void Upload(string strFileName) {
            var uploaded = false;
            var fileInfo = new FileInfo(strFileName);
            var remotePath = this.remotePath;
            // Staging applies only when a temp path is set and differs from the target path.
            // Otherwise the file goes straight into remotePath.
            if (!string.IsNullOrEmpty(remoteTmpPath) && !this.remotePath.Equals(remoteTmpPath))
                remotePath = remoteTmpPath;
            var uriString = "ftp://" + remoteHost + ":" + remotePort + "/" + remotePath + "/" + fileInfo.Name;
            var ftpWebRequest = CreateRequest(uriString);
            ftpWebRequest.Method = WebRequestMethods.Ftp.UploadFile;
            ftpWebRequest.UseBinary = true;
            ftpWebRequest.UsePassive = true;
            ftpWebRequest.ContentLength = fileInfo.Length;
            var buffer = new byte[2048];
            var fileStream = fileInfo.OpenRead();
            try {
                try {
                    var requestStream = ftpWebRequest.GetRequestStream();
                    try {
                        int count;
                        do {
                            count = fileStream.Read(buffer, 0, buffer.Length);
                            requestStream.Write(buffer, 0, count);
                        } while (count >= buffer.Length);
                        requestStream.Close();
                    } finally {
                        if (requestStream != null) requestStream.Dispose();
                    }
                    uploaded = true;
                } catch (Exception ex) {
                    log.Error("PublicResource:" + ex.Message);
                    // Logs and rethrows, so the rename step below is never reached after a failed
                    // transfer.
                    throw;
                } finally {
                    fileStream.Close();
                }
            } finally {
                if (fileStream != null) fileStream.Dispose();
            }
            ftpWebRequest = null;
            if (uploaded && !string.IsNullOrEmpty(remoteTmpPath) && !this.remotePath.Equals(remoteTmpPath))
                try {
                    ftpWebRequest = CreateRequest(uriString);
                    ftpWebRequest.Method = WebRequestMethods.Ftp.Rename;
                    ftpWebRequest.RenameTo = "../" + this.remotePath + "/" + fileInfo.Name;
                    ftpWebRequest.UseBinary = true;
                    var ftpWebResponse = (FtpWebResponse) ftpWebRequest.GetResponse();
                    ftpWebResponse.GetResponseStream().Close();
                    ftpWebResponse.Close();
                } catch (Exception ex) {
                    log.Error(string.Concat("重命名失败:", uriString, " remoteTmpPath:", remoteTmpPath, "/", fileInfo.Name, " msg:", ex.Message));
                    throw;
                }
            ftpWebRequest = null;
        }

        /// <summary>
        /// Only the file-name part of strFileName selects the remote file in remotePath. The server
        /// resolves newFileName relative to that file's location.
        /// </summary>
        public void Rname(string strFileName, string newFileName) {
            var fileInfo = new FileInfo(strFileName);
            var uriString = "ftp://" + remoteHost + ":" + remotePort + "/" + remotePath + "/" + fileInfo.Name;
            var ftpWebRequest = CreateRequest(uriString);
            ftpWebRequest.Method = WebRequestMethods.Ftp.Rename;
            ftpWebRequest.RenameTo = newFileName;
            ftpWebRequest.UseBinary = true;
            var ftpWebResponse = (FtpWebResponse) ftpWebRequest.GetResponse();
            ftpWebResponse.GetResponseStream().Close();
            ftpWebResponse.Close();
        }

        /// <summary>
        /// Removes the remote file after a successful download, so each file can be fetched only
        /// once.
        /// </summary>
        public void Download(string strFileName, string strFolder, string strNewFileName) {
            var uriString = "ftp://" + remoteHost + ":" + remotePort + "/" + remotePath + "/" + strFileName;
            var tmpFileName = strFolder + "/" + strNewFileName + ".tmp";
            var ftpWebRequest = CreateRequest(uriString);
            ftpWebRequest.Method = WebRequestMethods.Ftp.DownloadFile;
            ftpWebRequest.UseBinary = true;
            ftpWebRequest.UsePassive = true;
            using (var ftpWebResponse = (FtpWebResponse) ftpWebRequest.GetResponse()) {
                using (var responseStream = ftpWebResponse.GetResponseStream()) {
                    // FileMode.CreateNew throws if a leftover .tmp file with the same name already
                    // exists.
                    using (var fileStream = new FileStream(tmpFileName, FileMode.CreateNew)) {
                        try {
                            var buffer = new byte[2048];
                            int count;
                            do {
                                count = responseStream.Read(buffer, 0, buffer.Length);
                                fileStream.Write(buffer, 0, count);
                            } while (count != 0);
                            responseStream.Close();
                            fileStream.Flush();
                            fileStream.Close();
                        } catch (Exception ex) {
                            fileStream.Close();
                            // Removes the partial temp file, so a failed download leaves no .tmp
                            // behind.
                            File.Delete(tmpFileName);
                            log.Error("下载失败:" + uriString + " msg" + ex.Message);
                            throw;
                        }
                    }
                    responseStream.Close();
                }
                ftpWebResponse.Close();
            }
            try {
                // File.Move throws if the final name already exists. The remote delete below then
                // never runs, so the server copy is kept.
                File.Move(tmpFileName, strFolder + "/" + strNewFileName);
                ftpWebRequest = CreateRequest(uriString);
                ftpWebRequest.Method = WebRequestMethods.Ftp.DeleteFile;
                ftpWebRequest.GetResponse().Close();
            } catch (Exception ex) {
                log.Error("删除失败:" + uriString + " msg" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// searchPattern is appended to the folder URI, so the server applies any wildcard. Returns
        /// an empty list when the listing is empty.
        /// </summary>
        public List<string> Dir(string searchPattern) {
            var list = new List<string>();
            try {
                var uriString = "ftp://" + remoteHost + ":" + remotePort + "/" + remotePath + "/" + searchPattern;
                var ftpWebRequest = CreateRequest(uriString, new NetworkCredential(remoteUser, remotePass));
                ftpWebRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                ftpWebRequest.UsePassive = true;
                ftpWebRequest.UseBinary = true;
                var listing = GetResponseText(ftpWebRequest);
                // Line endings are normalised to CR before splitting. "a.txt\r\nb.txt\r\n" becomes
                // "a.txt\rb.txt", which gives ["a.txt", "b.txt"].
                listing = listing.Replace("\r\n", "\r").TrimEnd(new[] { '\r' });
                listing = listing.Replace("\n", "\r");
                if (listing != string.Empty) {
                    list.AddRange(listing.Split(new[] { '\r' }));
                }
                ftpWebRequest = null;
                return list;
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the whole response body as one string before returning, so large listings are held
        /// in memory.
        /// </summary>
        private string GetResponseText(FtpWebRequest request) {
            var result = "";
            using (var ftpWebResponse = (FtpWebResponse) request.GetResponse()) {
                var responseStream = ftpWebResponse.GetResponseStream();
                try {
                    // Encoding.Default is the system ANSI code page on .NET Framework, so
                    // non-ASCII file names decode according to the machine's locale.
                    using (var streamReader = new StreamReader(responseStream, Encoding.Default)) {
                        result = streamReader.ReadToEnd();
                        streamReader.Close();
                    }
                    responseStream.Close();
                } finally {
                    if (responseStream != null) {
                        responseStream.Dispose();
                    }
                }
                ftpWebResponse.Close();
            }
            return result;
        }
    }

    /// <summary>
    /// A countdown latch: WaitAll blocks until SetOne has been called as many times as the
    /// constructor's total.
    /// </summary>
    public class MutipleThreadResetEvent : IDisposable {
        private readonly ManualResetEvent resetEvent;

        private readonly int total;

        /// <summary>
        /// Kept as a long so Interlocked.Decrement can update it atomically from several threads.
        /// </summary>
        private long remaining;

        public MutipleThreadResetEvent(int total) {
            this.total = total;
            remaining = total;
            resetEvent = new ManualResetEvent(false);
        }

        public void SetOne() {
            // The event is set only on the call that brings the count to exactly zero. Later calls
            // drive it negative, and the event stays set. With a total of zero, no call reaches
            // zero.
            if (Interlocked.Decrement(ref remaining) == 0L) resetEvent.Set();
        }

        public void WaitAll() {
            // A ManualResetEvent stays signalled once set, so any number of waiters, including
            // late ones, pass through.
            resetEvent.WaitOne();
        }

        public void Dispose() {
            resetEvent.Dispose();
        }
    }

    /// <summary>
    /// Holds the href, text, optional image, raw markup and kind of one link entry, with no logic
    /// of its own.
    /// </summary>
    public class AItem {
        private string href;

        private string text;

        private ImgItem img;

        private string html;

        private AType type;

        public string Href {
            get { return href; }
            set { href = value; }
        }

        public string Text {
            get { return text; }
            set { text = value; }
        }

        public ImgItem Img {
            get { return img; }
            set { img = value; }
        }

        public string Html {
            get { return html; }
            set { html = value; }
        }

        public AType Type {
            get { return type; }
            set { type = value; }
        }
    }
}
