/*
 * Reads its settings from update.ini in the executable's folder and closes at once unless the
 * UpdateNow value contains "True". When the form loads, a background worker calls StartDownload,
 * which checks the configured URL with a HEAD request and then downloads the setup file
 * asynchronously into a folder under the temp directory. The progress handler redraws the bar, and
 * the completion handler ends running copies of the target program, runs uninstall.bat, runs the
 * downloaded installer silently, relaunches the program on success and then exits. Work off the UI
 * thread reaches controls only through Invoke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Update.Properties;


namespace Update
{
    public partial class ASTUpdater : Form
    {
        /// <summary>
        /// URL taken from the DownloadPath key; it is both checked with the HEAD request and
        /// downloaded.
        /// </summary>
        private string _url;
        private string _setupFileName;
        /// <summary>
        /// Local path of the downloaded setup file, built by GetTempDirectory; StartDownload treats
        /// an empty value as bad input.
        /// </summary>
        private string _fullPathWhereToSave;
        /// <summary>
        /// Taken from the appName key; it is the file name relaunched after a successful install,
        /// and its part before the first dot is the process name that KillRunningInstances ends.
        /// </summary>
        private string _softwareName;
        /// <summary>
        /// Set only by WebClientDownloadCompleted; it is true when the download was neither
        /// cancelled nor failed.
        /// </summary>
        private bool _result;

        /// <summary>
        /// Win32 INI reader: writes the key's value from the given section into the buffer as a
        /// zero-terminated ANSI string, or writes the default "" when the key is absent.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(
           [MarshalAs(UnmanagedType.LPStr)] string lpApplicationName,
           [MarshalAs(UnmanagedType.LPStr)] string lpKeyName,
           [MarshalAs(UnmanagedType.LPStr)] string lpDefault,
           byte[] lpReturnedString,
           int nSize,
           [MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        public ASTUpdater()
        {
            InitializeComponent();
           
            // Terminate Application if updater is not initiated by software
            byte[] bUpdateNow = new byte[1000];
            // The INI path is built from BaseDirectory, the executable's folder, so the current
            // working directory does not matter.
            GetPrivateProfileString("Updater", "UpdateNow", "", bUpdateNow, bUpdateNow.Length, AppDomain.CurrentDomain.BaseDirectory + "update.ini");
            // Bytes up to the first zero become chars one at a time, each byte taken as the char
            // with the same code, so text is read byte for byte and not decoded by a code page.
            string UpdateNow = bUpdateNow.TakeWhile(b => b != 0).Aggregate(string.Empty, (current, b) => current + (char)b);

            // This is a substring test, so "True" anywhere in the value passes. A missing key
            // yields "", and the process exits with code 0 before the form is shown.
            if (!UpdateNow.Contains("True"))
                Environment.Exit(0);


            byte[] bDownloadPath = new byte[1000];
            GetPrivateProfileString("Updater", "DownloadPath", "", bDownloadPath, bDownloadPath.Length, AppDomain.CurrentDomain.BaseDirectory + "update.ini");
            _url = bDownloadPath.TakeWhile(b => b != 0).Aggregate(string.Empty, (current, b) => current + (char)b);


            byte[] bSetupFileName = new byte[1000];
            GetPrivateProfileString("Updater", "SetupFileName", "", bSetupFileName, bSetupFileName.Length, AppDomain.CurrentDomain.BaseDirectory + "update.ini");
            _setupFileName = bSetupFileName.TakeWhile(b => b != 0).Aggregate(string.Empty, (current, b) => current + (char)b);


            _fullPathWhereToSave = GetTempDirectory(_setupFileName);

            byte[] bAppName = new byte[1000];
            GetPrivateProfileString("Updater", "appName", "", bAppName, bAppName.Length, AppDomain.CurrentDomain.BaseDirectory + "update.ini");
            _softwareName = bAppName.TakeWhile(b => b != 0).Aggregate(string.Empty, (current, b) => current + (char)b);

            byte[] bTitle = new byte[1000];
            GetPrivateProfileString("Updater", "title", "", bTitle, bTitle.Length, AppDomain.CurrentDomain.BaseDirectory + "update.ini");
            // The INI title replaces the designer's window text, and the window text becomes empty
            // when the key is missing.
            this.Text = bTitle.TakeWhile(b => b != 0).Aggregate(string.Empty, (current, b) => current + (char)b);



        }

        /// <summary>
        /// Runs on the background worker thread, so every touch of a control goes through Invoke.
        /// It returns false when the path or URL is empty; otherwise it starts the asynchronous
        /// download or shows an error and exits the process.
        /// </summary>
        public bool StartDownload()
        {


            try
            {
                if (String.IsNullOrEmpty(_fullPathWhereToSave) || String.IsNullOrEmpty(_url))
                {
                    Invoke(new Action(() => { MessageBox.Show(this, @"Input parameters are incorrect. Please uninstall the software from control panel and download and install the latest version from www.product-site.example"); }));
                    return false;
                }


                // Makes sure the target folder exists before WebClient writes the file into it.
                Directory.CreateDirectory(Path.GetDirectoryName(_fullPathWhereToSave));
                downloadProgressBar.Invoke(new MethodInvoker(() =>
                {
                    downloadProgressBar.Maximum = 100;
                    downloadProgressBar.Step = 1;
                    downloadProgressBar.Value = 0;
                }));

                // Removes an earlier copy, so the existence and length check in the completion
                // handler sees only this download.
                if (File.Exists(_fullPathWhereToSave))
                {
                    File.Delete(_fullPathWhereToSave);
                }

                //give url of parameter 
                var httpReq = WebRequest.Create(_url) as HttpWebRequest;
                if (httpReq != null)
                {
                    // HEAD asks only for the status line and headers, which tests whether the file
                    // is reachable. Error statuses such as 404 make GetResponse throw, and the
                    // catch below handles that.
                    httpReq.Method = "HEAD";
                    var httpRes = httpReq.GetResponse() as HttpWebResponse;
                    if (httpRes != null)
                    {
                        var httpStatus = httpRes.StatusCode;
                        httpRes.Close();
                        // Only 200 OK goes on to download; any other status falls through to the
                        // error message and exit.
                        if (httpStatus == HttpStatusCode.OK)
                        {
                            using (var webClient = new WebClient())
                            {
                                var uri = new Uri(_url);
                                webClient.DownloadProgressChanged += WebClientDownloadProgressChanged;
                                webClient.DownloadFileCompleted+=new AsyncCompletedEventHandler(WebClientDownloadCompleted);

                                labelProgress.Invoke(new MethodInvoker(() =>
                                    labelProgress.Text = "Please wait updates are being download...."));
                                // Returns at once; the progress and completion events arrive
                                // later.
                                webClient.DownloadFileAsync(uri, _fullPathWhereToSave);

                            }
                            return _result && File.Exists(_fullPathWhereToSave);
                        }
                    }
                }

                Invoke(new Action(() =>
                 MessageBox.Show(this, "Updater is not able to download the update file. Please manually go to the software site to download the software.",
                 "Download Error Message", MessageBoxButtons.OK, MessageBoxIcon.Exclamation)));
                // Exiting ends the whole process, so the final return false is reached in no path
                // through this method.
                Environment.Exit(0);
            }

            catch (Exception)
            {
                Invoke(new Action(() =>
                    MessageBox.Show(this, "Updater is not able to download the update file. Please manually go to the software site to download the software.",
                    "Download Error Message", MessageBoxButtons.OK, MessageBoxIcon.Exclamation)));
                Environment.Exit(0);
            }
            return false;
        }

        /// <summary>
        /// Sets the bar to the reported percent and paints the percent text centred on it: x is
        /// Width/2 minus half the text width, so on the 512-pixel bar a 30-pixel-wide "57%" starts
        /// at 256 - 15 = 241.
        /// </summary>
        private void WebClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {

            // Any exception while updating the bar is swallowed, so a failed progress update does
            // not stop the download.
            try
            {
                downloadProgressBar.Invoke(new MethodInvoker(() =>
                {
                    downloadProgressBar.Value = e.ProgressPercentage;
                    // The text is painted straight onto the control's surface for each event
                    // rather than in a Paint handler.
                    using (Graphics gr = downloadProgressBar.CreateGraphics())
                    {
                        gr.DrawString(e.ProgressPercentage.ToString() + "%",
                        SystemFonts.DefaultFont, Brushes.Blue,
                        new PointF(downloadProgressBar.Width / 2 - (gr.MeasureString(e.ProgressPercentage.ToString() + "%",
                        SystemFonts.DefaultFont).Width / 2.0F),
                        downloadProgressBar.Height / 2 - (gr.MeasureString(e.ProgressPercentage.ToString() + "%",
                        SystemFonts.DefaultFont).Height / 2.0F)));
                    }
                }));
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Runs the install sequence once the file has arrived; every path through it ends in
        /// Environment.Exit except the failed-download branch.
        /// </summary>
        void WebClientDownloadCompleted(object sender, AsyncCompletedEventArgs args)
        {

            try
            {
                // When the download is cancelled or fails, the error text is shown and the form
                // stays open without exiting.
                _result = !args.Cancelled && args.Error == null;
                if (!_result)
                {
                    Invoke(new Action(() =>
                        MessageBox.Show(this, "Error Message:" + args.Error, "Download Error Message", MessageBoxButtons.OK,
                            MessageBoxIcon.Error)));
                }
                else
                {
                    labelProgress.Invoke(new MethodInvoker(() => labelProgress.Text = "Updates are downloaded and and updates are being install."));


                    // A zero-length file counts as missing.
                    if (!(File.Exists(_fullPathWhereToSave) && new FileInfo(_fullPathWhereToSave).Length > 0))
                    {
                        Invoke(new Action(() => MessageBox.Show(this, "Downloaded File not found.")));
                        Environment.Exit(0);
                    }


                    // Running copies of the target are ended before the uninstall and install
                    // steps run.
                    KillRunningInstances();

                    var bUninstallStatus = RunUninstallMsi();

                    // A failed uninstall only changes the label; the install is still attempted.
                    if (!bUninstallStatus)
                        labelProgress.Invoke(new MethodInvoker(() => labelProgress.Text = "Uninstall failed."));

                    var bstatus = RunInstallMsi(_fullPathWhereToSave);


                    if (!bstatus)
                        labelProgress.Invoke(new MethodInvoker(() => labelProgress.Text = "Updates installation failed."));
                    if (bstatus)
                    {
                        Invoke(new Action(() => MessageBox.Show(this, "Software is updated sucessfully.")));
                        // The program is relaunched from the parent of the updater's folder: with
                        // the updater in C:\App\Update and appName Tool.exe, the path is
                        // C:\App\Tool.exe.
                        Process.Start(Path.Combine(Path.GetDirectoryName(Application.StartupPath), _softwareName));
                    }


                    // Exits whether or not the install succeeded.
                    Environment.Exit(0);
                }



            }
            catch (Exception exp)
            {
                // Any exception in the sequence is shown and ends the process.
                Invoke(new Action(() => MessageBox.Show(exp.Message)));
                Environment.Exit(0);
            }
        }

        public bool RunInstallMsi(string sMsiPath)
        {
            try
            {

                labelProgress.Invoke(new MethodInvoker(() => labelProgress.Text = "Starting to install application"));

                // Runs the downloaded file directly with silent, no-restart switches and blocks
                // until it ends; a nonzero exit code counts as failure.
                var pProcess = new Process
                {
                    StartInfo =
                        {
                            FileName = sMsiPath,
                            Arguments = "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART"
                        }
                };
                pProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                pProcess.Start();
                pProcess.WaitForExit();
                if (pProcess.ExitCode != 0)
                    return false;


                labelProgress.Invoke(new MethodInvoker(() => labelProgress.Text = "Application installed successfully!"));

                return true;
            }
            catch
            {
                labelProgress.Invoke(
                    new MethodInvoker(() => labelProgress.Text = "There was a problem installing the application!"));
                return false;
            }
        }

        public void KillRunningInstances()
        {
            Process[] processes = null;
            try
            {
                // The process name is appName up to its first dot, so "Tool.exe" gives "Tool". The
                // first exception stops the loop and is ignored, leaving any later processes
                // running.
                processes = Process.GetProcessesByName(_softwareName.Split('.')[0]);
                foreach (Process process in processes)
                {
                    process.Kill();
                }

            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Runs uninstall.bat by relative name and waits for it. Its exit code is not read, so the
        /// result is true whenever the batch file starts and ends.
        /// </summary>
        public bool RunUninstallMsi()
        {
            try
            {
                labelProgress.Invoke(new MethodInvoker(() => labelProgress.Text = "Starting to uninstall application"));

                var processStartInfo = new ProcessStartInfo("uninstall.bat")
                {
                    WindowStyle = ProcessWindowStyle.Hidden
                };


                var process = Process.Start(processStartInfo);
                process.WaitForExit();

                labelProgress.Invoke(new MethodInvoker(() => labelProgress.Text = "Application uninstalled successfully!"));

                return true;
            }
            catch
            {
                labelProgress.Invoke(
                    new MethodInvoker(() => labelProgress.Text = "There was a problem uninstalling the application!"));
                return false;
            }
        }

        /// <summary>
        /// Builds the temp-folder path: FriendlyName "Update.exe" gives "Update", so the result is
        /// %TEMP%\Update\ plus the file name, and the folder is created. A FriendlyName with no dot
        /// makes IndexOf return -1 and Substring throw, and "" is returned.
        /// </summary>
        private static string GetTempDirectory(String filename)
        {
            try
            {
                var friendlyName = AppDomain.CurrentDomain.FriendlyName;
                var appName = friendlyName.Substring(0, friendlyName.IndexOf('.'));

                string sPathTemp = Path.Combine(Path.GetTempPath(), appName);

                Directory.CreateDirectory(sPathTemp);

                return sPathTemp + @"\" + filename;
            }
            catch (Exception)
            {
                //ignore
            }
            return "";
        }

        /// <summary>
        /// Opens the download folder in the shell; its path is built the same way as in
        /// GetTempDirectory.
        /// </summary>
        private void btnShowDownload_Click(object sender, EventArgs e)
        {
            try
            {
                var friendlyName = AppDomain.CurrentDomain.FriendlyName;
                var appName = friendlyName.Substring(0, friendlyName.IndexOf('.'));

                string sPathTemp = Path.Combine(Path.GetTempPath(), appName);

                Directory.CreateDirectory(sPathTemp);

                Process.Start(sPathTemp);
            }
            catch (Exception)
            {
                //ignore
            }

        }

        private void ASTUpdater_Load(object sender, EventArgs e)
        {
            // RunWorkerAsync throws on a worker that is already running; the IsBusy check prevents
            // a second start.
            if (!backgroundDownloadWorker.IsBusy)
            {
                backgroundDownloadWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Start Download in background thread worker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoDownload(object sender, DoWorkEventArgs e)
        {
            // StartDownload's return value is not used here.
            StartDownload();
        }

        /// <summary>
        /// Background worker has completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
    }
}
