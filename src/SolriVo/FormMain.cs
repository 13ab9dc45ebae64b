/*
 * Runs a tray-resident Windows Forms client that moves files between local folders and FTP
 * servers. On load it reads appsetting.config, registers with the SDK helper, builds an upload
 * client and a download client, and watches the send folder. Watcher events and a 30-second timer
 * start upload passes, and a 10-second timer starts download passes. An upload pass moves each
 * qualifying file into send/doing, uploads it, then moves it into a per-pass backup folder. A
 * download pass lists remote files, fetches each into receive/doing, then moves it into the
 * receive folder. Both passes hand files to the thread pool, wait on a counted event, clear a
 * static busy flag, and do nothing while the SDK callback reports the device may not run.
 */
namespace SolriVo
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// All transfer state is static, so watcher threads, pool threads and the form share it; the
    /// instance holds only the SDK helper and the controls.
    /// </summary>
    public class FormMain : System.Windows.Forms.Form
    {
        private static log4net.ILog _log4net = log4net.LogManager.GetLogger(typeof(FormMain));

        /// <summary>
        /// Set in the constructor and queried again on every pass, so SendPath, FileType and
        /// ReceivePath are read fresh each time.
        /// </summary>
        private static HttpState.ClientConfig configHelper;

        /// <summary>
        /// Upload client; if construction throws it stays null and every upload pass returns false
        /// at once.
        /// </summary>
        private static Utils.FTPClient ftp = null;
        /// <summary>
        /// Download client, used by download passes and their pool workers.
        /// </summary>
        private static Utils.FTPClient ftpLoad = null;
        /// <summary>
        /// Starts true and changes only in RegisterEventHandler; both passes read it at their
        /// start.
        /// </summary>
        private static bool canRun = true;
        private Utils.NbiotSdkHelper cbeSdk = new Utils.NbiotSdkHelper();

        private static Utils.ZipUtils zipUtils = new Utils.ZipUtils();

        private System.ComponentModel.IContainer components;
        private NotifyIcon notifyIcon;
        private Label statusCaptionLabel;
        private Label monitorLabel;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem exitToolStripMenuItem;
        private Label emptyLabel;
        private OpenFileDialog openFileDialog;
        private Label regionLabel;
        private Label warningLabel;
        private Label FilePathlbl;
        private Label filePathCaptionLabel;
        private Label ReceivePathlbl;
        private Label receivePathCaptionLabel;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Timer loadTimer;
        private Label FTPClientLabel;
        private Label ftpClientCaptionLabel;

        public FormMain()
        {
            this.InitializeComponent();
            // The path comes from the current directory, not the executable's folder, so the
            // process must start in the folder that holds appsetting.config.
            configHelper = new HttpState.ClientConfig(Directory.GetCurrentDirectory() + "\\appsetting.config");
        }

        /// <summary>
        /// Shared buffer that GetFiles appends to and returns.
        /// </summary>
        private static string fileStr = "";

        /// <summary>
        /// Busy flag for upload passes, set only inside UpLoadReceiveFile_lock so at most one pass
        /// gets past the check at a time.
        /// </summary>
        private static bool UpLoadReceiveFile_flag = false;
        private static readonly object UpLoadReceiveFile_lock = new object();
        /// <summary>
        /// Busy flag for download passes, checked and set by DownloadPushFile.
        /// </summary>
        private static bool thLoadFile_flag = false;

		public void ShowStatusMessage(string msg)
		{
			this.monitorLabel.Text = msg;
		}

		private void FormMain_Load(object sender, EventArgs e)
		{
			this.LoadClient();
		}

		/// <summary>
		/// Runs on the window's thread from the Load event, so the status label shows the finished
		/// text only after InitClinetInfo returns.
		/// </summary>
		private void LoadClient()
		{
			this.ShowStatusMessage("正在初始化...");
			this.InitClinetInfo();
			this.ShowStatusMessage("初始化完成。");
		}
        /// <summary>
        /// 初始化应用数据信息
        /// </summary>
        /// <returns></returns>
		public bool InitClinetInfo()
		{
			// Returns true in every case; each client that fails to build is logged and left null,
			// and the watcher is still started.
			string ftpRegion = configHelper.GetConfig("cbeAppSetting", "FtpRegion", "");
			string ftpLoadPath = configHelper.GetConfig("cbeAppSetting", "FtpLoad", "");
			string ftpUser = configHelper.GetConfig("cbeAppSetting", "FtpHost", "");
			string ftpPass = configHelper.GetConfig("cbeAppSetting", "FtpReceiveDir", "");
			string ftpTmpPath = configHelper.GetConfig("cbeAppSetting", "FtpPassword", "");
			string ftpPort = configHelper.GetConfig("cbeAppSetting", "FtpPort", "");
			string ftpPath = configHelper.GetConfig("cbeAppSetting", "FtpUsername", "");
			string sendPath = configHelper.GetConfig("cbeAppSetting", "SendPath", "");
			string fileType = configHelper.GetConfig("cbeAppSetting", "FileType", "");
			string receivePath = configHelper.GetConfig("cbeAppSetting", "ReceivePath", "");
			// RegisterEventHandler is passed in so that canRun follows what the SDK reports; the
			// returned value is stored as SubjectID, and a failed write is only logged.
			string result = this.cbeSdk.StartRegisterDevice(new Utils.NbiotSdkHelper.OnDeviceRegisterDelegate(this.RegisterEventHandler), "1");
			try
			{
				configHelper.WriteConfig("cbeAppSetting", "SubjectID", result);
			}
			catch (Exception ex)
			{
				FormMain._log4net.Debug(ex.Message);
			}
			this.FTPClientLabel.Text = ftpRegion;
			this.FilePathlbl.Text = sendPath;
			this.ReceivePathlbl.Text = receivePath;
			try
			{
				// Convert.ToInt32 throws FormatException on an empty or non-numeric FtpPort; the
				// catch then leaves ftp null.
				ftp = new Utils.FTPClient(ftpRegion, ftpTmpPath, ftpPath, ftpUser, ftpPass, Convert.ToInt32(ftpPort));
			}
			catch (Exception ex)
			{
				FormMain._log4net.Error("Contoso FTPClient构建ftp客户端遇到异常:" + ex.Message);
			}
			try
			{
				// The download client is built with no temp folder and FtpLoad as its remote folder; if
				// it fails, ftpLoad stays null and downloads are skipped.
				FormMain.ftpLoad = new Utils.FTPClient(ftpRegion, "", ftpLoadPath, ftpUser, ftpPass, Convert.ToInt32(ftpPort));
			}
			catch (Exception ex)
			{
				FormMain._log4net.Error("Contoso FTPClient构建下LOAD客户端遇到异常:" + ex.Message);
			}
			// The watcher filter is FileType when set, otherwise "APM_DOT_*".
			if (!string.IsNullOrEmpty(fileType))
			{
				monitor(sendPath, fileType);
			}
			else
			{
				monitor(sendPath, "APM_DOT_*");
			}
			return true;
		}
		/// <summary>
		/// Only stores the flag, so a change affects the next pass, not one already running.
		/// </summary>
		private void RegisterEventHandler(Utils.NbiotDeviceRegisterEventArgs arg)
		{
			canRun = arg.IsCanRun;
		}
		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Application.Exit();
		}
		private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
		{
		}
		/// <summary>
		/// Only a user close is turned into hiding to the tray; the Exit menu calls
		/// Application.Exit, whose close reason is not UserClosing, so it closes the form.
		/// </summary>
		private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				this.WindowState = FormWindowState.Minimized;
				this.notifyIcon.Visible = true;
				base.Hide();
			}
		}

        /// <summary>
        /// Toggles between hidden-in-tray and a restored, activated window.
        /// </summary>
        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.Visible)
            {
                this.WindowState = FormWindowState.Minimized;
                this.notifyIcon.Visible = true;
                base.Hide();
            }
            else
            {
                this.Visible = true;
                this.WindowState = FormWindowState.Normal;
                base.Activate();
            }
        }

        /// <summary>
        /// Walks the directory, then each subdirectory recursively, appending every matching file's
        /// full path plus "|" to fileStr; for example, a.txt and sub\b.txt under C:\x give
        /// "C:\x\a.txt|C:\x\sub\b.txt|". A missing directory or a blank pattern appends nothing.
        /// </summary>
        public static string GetFiles(DirectoryInfo directory, string pattern)
		{
			if (directory.Exists && pattern.Trim() != string.Empty)
			{
				FileInfo[] files = directory.GetFiles(pattern);
				for (int i = 0; i < files.Length; i++)
				{
					FileInfo file = files[i];
					FormMain.fileStr = FormMain.fileStr + file.FullName + "|";
				}
				DirectoryInfo[] directories = directory.GetDirectories();
				for (int i = 0; i < directories.Length; i++)
				{
					DirectoryInfo subDir = directories[i];
					FormMain.GetFiles(subDir, pattern);
				}
			}
			return FormMain.fileStr;
		}
		/// <summary>
		/// If the folder does not exist, no watcher is made and only the 30-second timer starts
		/// uploads. Subdirectories are included, so a file moved into send/doing can raise its own
		/// event.
		/// </summary>
		private static void monitor(string filePath, string filter)
		{
			if (!Directory.Exists(filePath))
			{
				return;
			}
			FileSystemWatcher watch = new FileSystemWatcher
			{
				Path = filePath,
				Filter = filter
			};
			watch.Changed += new FileSystemEventHandler(FormMain.watch_Changed);
			watch.Created += new FileSystemEventHandler(FormMain.watch_Changed);
			watch.Deleted += new FileSystemEventHandler(FormMain.watch_Changed);
			watch.Renamed += new RenamedEventHandler(FormMain.watch_Renamed);
			watch.EnableRaisingEvents = true;
			watch.NotifyFilter = (NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.CreationTime | NotifyFilters.LastAccess | NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.Security);
			watch.IncludeSubdirectories = true;
		}
		/// <summary>
		/// Every Created or Changed event starts a full pass over the send folder, not just over
		/// e.FullPath. Deleted events do nothing, and renames go to the empty watch_Renamed.
		/// </summary>
		private static void watch_Changed(object sender, FileSystemEventArgs e)
		{
            WatcherChangeTypes changeTypes = e.ChangeType;

            if (changeTypes == WatcherChangeTypes.Created)
            {
                watch_Created(sender, e);
            }
			else
			{
                if (changeTypes == WatcherChangeTypes.Changed)
                {
                    watch_Changed2(sender, e);
                    return;
                }
                if (changeTypes == WatcherChangeTypes.Deleted)
				{
					FormMain.watch_Deleted(sender, e);
				}
			}
		}
		private static void watch_Created(object sender, FileSystemEventArgs e)
		{
			FormMain.UpLoadReceiveCIQFile();
		}
		private static void watch_Changed2(object sender, FileSystemEventArgs e)
		{
			FormMain.UpLoadReceiveCIQFile();
		}
		private static void watch_Deleted(object sender, FileSystemEventArgs e)
		{
		}
		private static void watch_Renamed(object sender, RenamedEventArgs e)
		{
		}
		/// <summary>
		/// Milliseconds since the Unix epoch after converting to UTC; a time one second past
		/// midnight UTC on the epoch day gives 1000.0.
		/// </summary>
		public static double GetTimestamp(DateTime d)
		{
			return (d.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds;
		}

        public static bool UpLoadReceiveCIQFile()
        {
            // The 5-second wait comes before the busy check, so every watcher event or timer tick
            // holds its thread that long even while another pass runs.
            System.Threading.Thread.Sleep(5000);
            if (!FormMain.canRun)
            {
                FormMain._log4net.Debug("sdk pakg expired.");
                return false;
            }
            if (FormMain.ftp == null)
            {
                FormMain._log4net.Info("ftp init error.");
                return false;
            }
            // Check and set happen under one lock, so of two racing callers only one proceeds and
            // the other returns false.
            lock (FormMain.UpLoadReceiveFile_lock)
            {
                if (FormMain.UpLoadReceiveFile_flag)
                {
                    return false;
                }
                else
                {
                    FormMain.UpLoadReceiveFile_flag = true;
                }
            }
            bool result;
            try
            {
                FormMain._log4net.Info("upload local file to remote...");
                string path = configHelper.GetConfig("cbeAppSetting", "SendPath", "");
                string fileType = configHelper.GetConfig("cbeAppSetting", "FileType", "");
                DirectoryInfo currentDir = new DirectoryInfo(path);
                // Only top-level files are listed, so the doing subfolder is not rescanned. An
                // empty folder returns true without creating any folders.
                FileInfo[] files = currentDir.GetFiles();
                if (files.Length == 0)
                {
                    result = true;
                }
                else
                {
                    double timestamp = FormMain.GetTimestamp(DateTime.Now);
                    // Staging folder under the send folder; a file sits here only while it is
                    // being uploaded.
                    string sendDoingPath = currentDir.FullName + "/doing";
                    if (!Directory.Exists(sendDoingPath))
                    {
                        Directory.CreateDirectory(sendDoingPath);
                    }
                    // Backup folder is the send folder's parent, then bak, the day as yyyyMMdd,
                    // and the pass's millisecond timestamp, so each pass writes to its own folder.
                    string sendBakCurrentPath = string.Concat(new object[]
					{
						currentDir.Parent.FullName,
						"/bak/",
						DateTime.Now.ToString("yyyyMMdd"),
						"/",
						timestamp
					});
                    if (!Directory.Exists(sendBakCurrentPath))
                    {
                        Directory.CreateDirectory(sendBakCurrentPath);
                    }
                    // Sized to every listed file; each file signals once, either from the worker's
                    // finally block or from the else branch below for a skipped name.
                    var loadEvent = new Utils.MutipleThreadResetEvent(files.Length);
                    for (int i = 0; i < files.Length; i++)
                    {
                        FileInfo finfo = files[i];
                        if (!string.IsNullOrEmpty(fileType))
                        {
                            // EndsWith is a case-sensitive suffix test, so a FileType of ".txt"
                            // skips "A.TXT".
                            if (finfo.Name.EndsWith(fileType))
                            {
                                try
                                {
                                    ThreadPool.QueueUserWorkItem(
                                        new WaitCallback(SendIllegalPushFileByThreadPool),
                                        new UploadWorkItem(sendDoingPath, sendBakCurrentPath, finfo, loadEvent));
                                }
                                catch (NotSupportedException)
                                {
                                    Console.WriteLine("The thread pool has been started.");
                                }
                            }
                            else
                            {
                                loadEvent.SetOne();
                            }
                        }
                        else
                        {
                            try
                            {
                                ThreadPool.QueueUserWorkItem(
                                    new WaitCallback(SendIllegalPushFileByThreadPool),
                                    new UploadWorkItem(sendDoingPath, sendBakCurrentPath, finfo, loadEvent));
                            }
                            catch (NotSupportedException)
                            {
                                Console.WriteLine("The thread pool has been started.");
                            }
                        }
                    }
                    // Waits for all counted signals, so the busy flag stays set until every upload
                    // worker has finished.
                    loadEvent.WaitAll();
                }
            }
            catch (Exception ex)
            {
                FormMain._log4net.Error("upload file to remote error." + ex.Message);
            }
            // Cleared after the catch, so an exception in listing or folder creation does not
            // block later passes; the method reports true even then.
            FormMain.UpLoadReceiveFile_flag = false;
            result = true;
            return result;
        }

        /// <summary>
        /// Files of 50 characters or fewer are left in place and are seen again by later passes. A
        /// file is uploaded from doing and then moved to backup; if the upload or second move
        /// throws, it stays in doing, which later passes do not scan.
        /// </summary>
        private static void SendIllegalPushFileByThreadPool(object state)
        {
            UploadWorkItem sendParameter = (UploadWorkItem)state;
            FileInfo finfo = sendParameter.finfo;
            string sendDoingPath = sendParameter.sendDoingPath;
            string sendBakCurrentPath = sendParameter.sendBakCurrentPath;
            Utils.MutipleThreadResetEvent doneEvent = sendParameter.doneEvent;
            try
            {
                string text = File.ReadAllText(finfo.FullName);

                //文件内容长度大于50个字符时
                if (text.Length > 50)
                {
                    File.Move(finfo.FullName, sendDoingPath + @"/" + finfo.Name);
                    _log4net.Info("线程ID为：" + finfo.FullName + "-----" + Thread.CurrentThread.ManagedThreadId.ToString());
                    ftp.Upload(sendDoingPath + @"/" + finfo.Name);
                    _log4net.Info("线程ID为：" + finfo.FullName + "-----" + Thread.CurrentThread.ManagedThreadId.ToString());
                    File.Move(sendDoingPath + @"/" + finfo.Name, sendBakCurrentPath + @"/" + finfo.Name);
                }
            }
            catch (Exception ex)
            {
                FormMain._log4net.Error("线程ID为：" + finfo.FullName + " error." + ex.Message + "--" + Thread.CurrentThread.ManagedThreadId.ToString());
            }
            finally
            {
                doneEvent.SetOne();
            }
        }

        /// <summary>
        /// 下载ftp文件
        /// </summary>
        public void DownloadPushFile()
        {
            // Returns silently while a download pass is already running.
            if (FormMain.thLoadFile_flag)
            {
                return;
            }
            if (!canRun)
            {
                _log4net.Debug("sdk pakg expired.");
                return;
            }

            if (ftpLoad == null)
            {
                _log4net.Info("ftp for load init error.");
                thLoadFile_flag = false;
                return;
            }
            else
            {
                thLoadFile_flag = true;
            }
            try
            {
                string receivePath = configHelper.GetConfig("cbeAppSetting", "ReceivePath", "");
                string receiveDoingPath = new System.IO.DirectoryInfo(receivePath).FullName + "/doing";
                if (!System.IO.Directory.Exists(receiveDoingPath))
                {
                    System.IO.Directory.CreateDirectory(receiveDoingPath);
                }
                _log4net.Info("Get remote file list...");
                // Lists with the fixed pattern "APM_DOT_*", whatever FileType says.
                List<string> lstRemoteFile = ftpLoad.Dir("APM_DOT_*");
                if (lstRemoteFile == null || (lstRemoteFile != null && lstRemoteFile.Count <= 0))
                {
                    thLoadFile_flag = false;
                    return;
                }
                _log4net.Info("Multiple thread process started.");
                // One count per listed name; each worker signals in its finally block, including
                // skipped names.
                Utils.MutipleThreadResetEvent loadEvent = new Utils.MutipleThreadResetEvent(lstRemoteFile.Count);
                foreach (string remoteFile in lstRemoteFile)
                {
                    try
                    {
                        //下载推送文件信息(拷贝文件字节流)
                        System.Threading.ThreadPool.QueueUserWorkItem(
                            new System.Threading.WaitCallback(DownloadPushFileByThreadPool),
                                                                        new DownloadWorkItem(receiveDoingPath, receivePath, remoteFile, loadEvent));
                    }
                    catch (NotSupportedException)
                    {
                        _log4net.Error("The thread pool has been started.");
                    }
                }
                loadEvent.WaitAll();
            }
            catch (Exception ex)
            {
                _log4net.Error("download file from remote error." + ex.Message);
            }
            // Cleared after the catch, so a bad receive folder or a failed listing or download
            // still lets the next 10-second tick try again.
            thLoadFile_flag = false;
        }

        //利用线程池下载文件的函数
        private static void DownloadPushFileByThreadPool(Object state)
        {
            // Downloads one remote file into the staging folder, then moves it into the receive
            // folder, so the receive folder only gets finished files.
            DownloadWorkItem downParams = (DownloadWorkItem)state;
            string remoteFile = downParams.remoteFile;
            string receiveDoingPath = downParams.receiveDoingPath;
            System.IO.DirectoryInfo currentDir = new System.IO.DirectoryInfo(downParams.receivePath);
            Utils.MutipleThreadResetEvent doneEvent = downParams.doneEvent;
            try
            {
                // The return is inside try, so the finally block still signals doneEvent for a
                // rejected name.
                if (!IsPlainFileName(remoteFile))
                {
                    _log4net.Error("Download file:" + remoteFile + " skipped, invalid file name.--" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                    return;
                }
                _log4net.Info("Download remote file: " + remoteFile + "-----" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                //下载ftp文件到本地
                ftpLoad.Download(remoteFile, receiveDoingPath, remoteFile);
                _log4net.Info("Download file:" + remoteFile + " downloaded--" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
                // File.Move throws if a file of the same name is already in the receive folder;
                // the error is logged and the download stays in doing.
                System.IO.File.Move(receiveDoingPath + @"/" + remoteFile, currentDir.FullName + @"/" + remoteFile);
            }
            catch (Exception ex)
            {
                _log4net.Error("Download file:" + remoteFile + " error." + ex.Message + "--" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
            }
            finally
            {
                doneEvent.SetOne();
            }
        }
        /// <summary>
        /// Rejects empty names, ".", "..", and any name with a character from
        /// GetInvalidFileNameChars, which on Windows includes both path separators, so the name
        /// cannot point outside the staging folder.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "." && name != "..";
        }
        /// <summary>
        /// Each tick queues a full upload pass; overlapping passes return false at the busy check.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The pass sleeps and waits for its uploads, so it runs on a pool thread, not the window's.
            ThreadPool.QueueUserWorkItem(state => UpLoadReceiveCIQFile());
        }
        /// <summary>
        /// Unlike Timer_Tick, runs DownloadPushFile on the window's thread, so the window waits
        /// until the whole download pass ends.
        /// </summary>
        private void LoadTimer_Tick(object sender, EventArgs e)
        {
            DownloadPushFile();
        }

        /// <summary>
        /// components holds the tray icon, its menu and the timers, so disposing it removes the
        /// icon and stops the ticks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tray icon, Exit menu and labels, and enables two timers: timer every 30000 ms
        /// for uploads and loadTimer every 10000 ms for downloads. Ticks arrive once the message
        /// loop runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusCaptionLabel = new System.Windows.Forms.Label();
            this.monitorLabel = new System.Windows.Forms.Label();
            this.emptyLabel = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.regionLabel = new System.Windows.Forms.Label();
            this.warningLabel = new System.Windows.Forms.Label();
            this.FilePathlbl = new System.Windows.Forms.Label();
            this.filePathCaptionLabel = new System.Windows.Forms.Label();
            this.ReceivePathlbl = new System.Windows.Forms.Label();
            this.receivePathCaptionLabel = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.loadTimer = new System.Windows.Forms.Timer(this.components);
            this.FTPClientLabel = new System.Windows.Forms.Label();
            this.ftpClientCaptionLabel = new System.Windows.Forms.Label();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "FTP客户端";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(101, 26);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.exitToolStripMenuItem.Text = "退出";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // statusCaptionLabel
            // 
            this.statusCaptionLabel.AutoSize = true;
            this.statusCaptionLabel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.statusCaptionLabel.Location = new System.Drawing.Point(21, 92);
            this.statusCaptionLabel.Name = "statusCaptionLabel";
            this.statusCaptionLabel.Size = new System.Drawing.Size(54, 12);
            this.statusCaptionLabel.TabIndex = 0;
            this.statusCaptionLabel.Text = "运行状态：";
            // 
            // monitorLabel
            // 
            this.monitorLabel.AutoSize = true;
            this.monitorLabel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.monitorLabel.ForeColor = System.Drawing.Color.Blue;
            this.monitorLabel.Location = new System.Drawing.Point(110, 92);
            this.monitorLabel.Name = "monitorLabel";
            this.monitorLabel.Size = new System.Drawing.Size(68, 12);
            this.monitorLabel.TabIndex = 1;
            this.monitorLabel.Text = "--";
            // 
            // emptyLabel
            // 
            this.emptyLabel.AutoSize = true;
            this.emptyLabel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.emptyLabel.Location = new System.Drawing.Point(21, 22);
            this.emptyLabel.Name = "emptyLabel";
            this.emptyLabel.Size = new System.Drawing.Size(0, 12);
            this.emptyLabel.TabIndex = 3;
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog";
            // 
            // regionLabel
            // 
            this.regionLabel.AutoSize = true;
            this.regionLabel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.regionLabel.ForeColor = System.Drawing.Color.Blue;
            this.regionLabel.Location = new System.Drawing.Point(110, 22);
            this.regionLabel.Name = "regionLabel";
            this.regionLabel.Size = new System.Drawing.Size(68, 12);
            this.regionLabel.TabIndex = 13;
            this.regionLabel.Text = "--";
            // 
            // warningLabel
            // 
            this.warningLabel.AutoSize = true;
            this.warningLabel.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.warningLabel.ForeColor = System.Drawing.Color.Red;
            this.warningLabel.Location = new System.Drawing.Point(322, 123);
            this.warningLabel.Name = "warningLabel";
            this.warningLabel.Size = new System.Drawing.Size(44, 16);
            this.warningLabel.TabIndex = 15;
            this.warningLabel.Text = "已过期";
            this.warningLabel.Visible = false;
            // 
            // FilePathlbl
            // 
            this.FilePathlbl.AutoSize = true;
            this.FilePathlbl.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FilePathlbl.ForeColor = System.Drawing.Color.Blue;
            this.FilePathlbl.Location = new System.Drawing.Point(110, 46);
            this.FilePathlbl.Name = "FilePathlbl";
            this.FilePathlbl.Size = new System.Drawing.Size(68, 12);
            this.FilePathlbl.TabIndex = 17;
            this.FilePathlbl.Text = "--";
            // 
            // filePathCaptionLabel
            // 
            this.filePathCaptionLabel.AutoSize = true;
            this.filePathCaptionLabel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.filePathCaptionLabel.Location = new System.Drawing.Point(21, 46);
            this.filePathCaptionLabel.Name = "filePathCaptionLabel";
            this.filePathCaptionLabel.Size = new System.Drawing.Size(61, 12);
            this.filePathCaptionLabel.TabIndex = 16;
            this.filePathCaptionLabel.Text = "发送路径：";
            // 
            // ReceivePathlbl
            // 
            this.ReceivePathlbl.AutoSize = true;
            this.ReceivePathlbl.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ReceivePathlbl.ForeColor = System.Drawing.Color.Blue;
            this.ReceivePathlbl.Location = new System.Drawing.Point(110, 67);
            this.ReceivePathlbl.Name = "ReceivePathlbl";
            this.ReceivePathlbl.Size = new System.Drawing.Size(68, 12);
            this.ReceivePathlbl.TabIndex = 19;
            this.ReceivePathlbl.Text = "--";
            // 
            // receivePathCaptionLabel
            // 
            this.receivePathCaptionLabel.AutoSize = true;
            this.receivePathCaptionLabel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.receivePathCaptionLabel.Location = new System.Drawing.Point(21, 67);
            this.receivePathCaptionLabel.Name = "receivePathCaptionLabel";
            this.receivePathCaptionLabel.Size = new System.Drawing.Size(61, 12);
            this.receivePathCaptionLabel.TabIndex = 18;
            this.receivePathCaptionLabel.Text = "接收路径：";
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 30000;
            this.timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // loadTimer
            // 
            this.loadTimer.Enabled = true;
            this.loadTimer.Interval = 10000;
            this.loadTimer.Tick += new System.EventHandler(this.LoadTimer_Tick);
            // 
            // FTPClientLabel
            // 
            this.FTPClientLabel.AutoSize = true;
            this.FTPClientLabel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FTPClientLabel.ForeColor = System.Drawing.Color.Blue;
            this.FTPClientLabel.Location = new System.Drawing.Point(110, 22);
            this.FTPClientLabel.Name = "FTPClientLabel";
            this.FTPClientLabel.Size = new System.Drawing.Size(68, 12);
            this.FTPClientLabel.TabIndex = 21;
            this.FTPClientLabel.Text = "--";
            // 
            // ftpClientCaptionLabel
            // 
            this.ftpClientCaptionLabel.AutoSize = true;
            this.ftpClientCaptionLabel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ftpClientCaptionLabel.Location = new System.Drawing.Point(21, 22);
            this.ftpClientCaptionLabel.Name = "ftpClientCaptionLabel";
            this.ftpClientCaptionLabel.Size = new System.Drawing.Size(61, 12);
            this.ftpClientCaptionLabel.TabIndex = 20;
            this.ftpClientCaptionLabel.Text = "FTP区域：";
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(468, 142);
            this.Controls.Add(this.FTPClientLabel);
            this.Controls.Add(this.ftpClientCaptionLabel);
            this.Controls.Add(this.ReceivePathlbl);
            this.Controls.Add(this.receivePathCaptionLabel);
            this.Controls.Add(this.FilePathlbl);
            this.Controls.Add(this.filePathCaptionLabel);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.regionLabel);
            this.Controls.Add(this.emptyLabel);
            this.Controls.Add(this.monitorLabel);
            this.Controls.Add(this.statusCaptionLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FTP客户端";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region 文件系统监听类/执行文件事件
        /// <summary>
        /// Carries one file's arguments through QueueUserWorkItem's single state object; all items
        /// of one pass share the same doneEvent.
        /// </summary>
        private class UploadWorkItem
        {
            private string sDoingPath;
            string sBakCurrentPath;
            System.IO.FileInfo fInfo;
            Utils.MutipleThreadResetEvent dEvent;
            //文件系统监听器内接收到事件传参调用
            public UploadWorkItem(string sendDoingPath, string sendBakCurrentPath, FileInfo finfo,
                                 Utils.MutipleThreadResetEvent doneEvent)
            {
                this.sendDoingPath = sendDoingPath;
                this.sendBakCurrentPath = sendBakCurrentPath;
                this.finfo = finfo;
                this.doneEvent = doneEvent;
            }
            public string sendDoingPath
            {
                get { return sDoingPath; }
                set { sDoingPath = value; }
            }
            public string sendBakCurrentPath
            {
                get { return sBakCurrentPath; }
                set { sBakCurrentPath = value; }
            }
            public FileInfo finfo
            {
                get { return fInfo; }
                set { fInfo = value; }
            }
            public Utils.MutipleThreadResetEvent doneEvent
            {
                get { return dEvent; }
                set { dEvent = value; }
            }
        }
        #endregion

        #region 文件下载运行...
        /// <summary>
        /// 下载文件时所需传递的参数类
        /// </summary>
        private class DownloadWorkItem
        {
            private string recDoingPath;
            private string recPath;
            private string remoteFName;
            private Utils.MutipleThreadResetEvent dEvent;
            /// <summary>
            /// receivePath is the final folder and receiveDoingPath the staging folder inside it;
            /// all items of one pass share doneEvent.
            /// </summary>
            public DownloadWorkItem(string receiveDoingPath, string receivePath, string remoteFile, Utils.MutipleThreadResetEvent doneEvent)
            {
                this.receiveDoingPath = receiveDoingPath;
                this.receivePath = receivePath;
                this.remoteFile = remoteFile;
                this.doneEvent = doneEvent;
            }
            public string receiveDoingPath
            {
                get { return recDoingPath; }
                set { recDoingPath = value; }
            }
            public string receivePath
            {
                get { return recPath; }
                set { recPath = value; }
            }
            public string remoteFile
            {
                get { return remoteFName; }
                set { remoteFName = value; }
            }
            public Utils.MutipleThreadResetEvent doneEvent
            {
                get { return dEvent; }
                set { dEvent = value; }
            }
        }
        #endregion
    }
}
