/*
 * Runs a bug-report window that gathers diagnostics, sends them to a service and then hands over
 * to a closing window. The constructor makes a fresh working folder on the last fixed drive and
 * writes the user's category and message into a text file. It then starts a worker thread that
 * runs four collection steps and then the send step. Each step shows progress through icons and
 * text colours marshalled to the UI thread, and on an exception adds itself to FailedMethods.
 * Retry re-runs the queued steps, Continue re-runs only the send, and the working folder is
 * deleted before the window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CA.Framework;
using SyriNex.BusinessLogic;
using WPFLocalizeExtension.Providers;
using System.Windows.Media;
using SyriNex.Controls;

namespace SyriNex
{
    /// <summary>
    /// Interaction logic for ReportABugProgressWindow.xaml
    /// </summary>
    public partial class ReportABugProgressWindow : Window
    {
        /// <summary>
        /// Multicast list of steps that threw; null means nothing is pending. Steps add themselves
        /// in their catch blocks, and retry removes each one before re-running it, so a step that
        /// fails again appears only once.
        /// </summary>
        private event NoArgsMethod FailedMethods;
        private delegate void NoArgsMethod();

        /// <summary>
        /// Root of the last fixed drive in the order DriveInfo returns them, e.g. "D:\". The
        /// constructor extends it with the working folder name and a trailing backslash, and every
        /// other path field is built from it.
        /// </summary>
        string path = DriveInfo.GetDrives().Where(drive => drive.DriveType == DriveType.Fixed).LastOrDefault().Name;
        string appMainWindowScreenshot;
        string fileWithColectedData;
        string archiveWithColectedFiles;
        bool filesSent;
        string emailNotificationBody;
        /// <summary>
        /// Files read into the report: the screenshot, the text file, then any user attachments.
        /// Sending reads every one, so a file that was never written makes the send fail.
        /// </summary>
        List<string> allCollectedFiles;

        /// <summary>
        /// attachedFilesPath may be null, in which case only the screenshot and the text file are
        /// sent.
        /// </summary>
        public ReportABugProgressWindow(List<string> attachedFilesPath, string userMessage, string issueCategory)
        {  
            InitializeComponent();
            string translations = ApplicationContext.Current.Settings.Translations;
            try
            {
                // A missing resource dictionary for the chosen translation is only logged, and the
                // window still opens.
                ResxLocalizationProvider.SetDefaultDictionary(this, String.Format("{0}StringResources", translations));
            }
            catch (System.Exception)
            {
                Log.DefaultLogger.LogError(String.Format("Missing resources for translations: {0}", translations));
            }
            this.Owner = CA.Framework.IoC.Resolve<MainWindow>();

            // Any folder left from an earlier report is removed with its contents, so the text
            // file starts empty and only this report's files are sent.
            if (Directory.Exists(path + "FolderWithColectedData"))
                Directory.Delete(path + "FolderWithColectedData", true);

            Directory.CreateDirectory(path + "FolderWithColectedData");
            // From here on path ends with a backslash, e.g. "D:\FolderWithColectedData\".
            // DeleteCreatedFiles relies on that trailing character.
            path += "FolderWithColectedData\\";
            appMainWindowScreenshot = path + "MainWindowScreenshot.jpg";
            fileWithColectedData = path + "ColectedData.txt";
            archiveWithColectedFiles = path + "Data.zip";
            string issueCategoryString = "Issue category: " + Environment.NewLine + issueCategory + Environment.NewLine + Environment.NewLine ;
            string userMessageString =  "User message:" + Environment.NewLine + userMessage + Environment.NewLine + Environment.NewLine;
            addDataToTextFile(issueCategoryString);
            addDataToTextFile(userMessageString);
            // The same category and message text also becomes the notification body, separate from
            // the file's contents.
            emailNotificationBody = issueCategoryString + userMessageString;

            allCollectedFiles = new List<string>() {appMainWindowScreenshot, fileWithColectedData};
            if (attachedFilesPath != null) 
            {
                foreach (string filePath in attachedFilesPath)
                {
                    allCollectedFiles.Add(filePath);
                }
            }

            // The steps run off the UI thread, which is why every UI update below goes through the
            // Dispatcher. FailedMethods is checked only after both the collection and the send
            // have run.
            Thread collectDataThread = new Thread(() =>
            {
                CollectData();
                SendCollectedData();
                if (FailedMethods != null) { ShowRetryContinueButtons(true); }
                else
                {
                    DeleteCreatedFiles();
                    ShowCloseWindow();
                }
            });
            collectDataThread.Start();
        }

        private void RetryButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // Retry runs on a new thread because the steps block on network, WMI and sleeps.
            // RetryFailedSteps hides the buttons itself.
            Thread RetryThread = new Thread(new ThreadStart(() =>
            {
                RetryFailedSteps();
            }));
            RetryThread.Start();
        }

        private void ContinueButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // Continue only re-runs the send step, and it runs on the UI thread. filesSent is set
            // by SendCollectedData and keeps the window open on failure.
            // Like a retry, the step leaves FailedMethods before it runs, so a failure lists it once.
            FailedMethods -= new NoArgsMethod(SendCollectedData);
            SendCollectedData();
            if (!filesSent)
                return;
            ShowCloseWindow();
            DeleteCreatedFiles();
        }

        private void CloseButtonClickEvent(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SaveScreenshot()
        {
            try
            {
                ShowLoadingIcon(SavingScreenShotStatusImage);
                SetInProcessTextColor(SavingScreenshotText);
                // The hide and focus are only queued, so the 500 ms pause below gives the UI
                // thread time to run them before the active window is captured.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Hide();
                    this.Owner.Focus();
                }));
                System.Threading.Thread.Sleep(500);
                var img = SyriNex.Controls.Helpers.ScreenCapture.CaptureActiveWindow();

                img.Save(appMainWindowScreenshot, System.Drawing.Imaging.ImageFormat.Jpeg);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Show();
                }));
                ShowSuccessIcon(SavingScreenShotStatusImage);
                SetSuccessTextColor(SavingScreenshotText);
            }
            catch (Exception)
            {
                FailedMethods += new NoArgsMethod(SaveScreenshot);
                // The window is shown again on failure too, because it was hidden before the
                // capture.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Show();
                }));
                ShowErrorIcon(SavingScreenShotStatusImage);
                SetErrorTextColor(SavingScreenshotText);
            }
        }

        private void CheckInternetSpeed()
        {
            try {
                ShowLoadingIcon(CheckingInternetSpeedStatusImage);
                SetInProcessTextColor(ChechingInternetText);
                Uri url = new Uri("https://downloads.platform-services.example/installers/TestImage.bmp");
                WebClient webClient = new WebClient();
                double lastTime = Environment.TickCount;
                string dest = path + "speedtest.bmp";
                webClient.DownloadFile(url, dest);
                double now = Environment.TickCount;
                // Tick counts are milliseconds, so sec is elapsed seconds. For a 2,000,000-byte
                // file in 4,000 ms, integer division gives 2000 and speed is 2000 / 4 = 500.
                double sec = System.Math.Floor(now - lastTime) / 1000.0;
                double speed = System.Math.Round((new FileInfo(dest).Length / 1000) / sec);
                addDataToTextFile("Download Speed:" + speed + " kb\\sec");
                // On an exception before this line the downloaded file stays behind until the
                // whole working folder is deleted.
                File.Delete(dest);
                ShowSuccessIcon(CheckingInternetSpeedStatusImage);
                SetSuccessTextColor(ChechingInternetText);}
             catch (Exception)
                    {
                        FailedMethods += new NoArgsMethod(CheckInternetSpeed);
                        ShowErrorIcon(CheckingInternetSpeedStatusImage);
                        SetErrorTextColor(ChechingInternetText);
                    }


        }

        /// <summary>
        /// Builds one host's block: its resolved name, every address and alias each followed by a
        /// semicolon, then a blank line. Dns.GetHostEntry throws when the host cannot be resolved,
        /// and that exception reaches the caller's catch.
        /// </summary>
        private string ResolveDNS(string host)
        {
            //Resolve a host name or IP address.
            IPHostEntry hostEntry = new IPHostEntry();
            hostEntry = Dns.GetHostEntry(host);
            string results = "";
            results = results + host + ":" + Environment.NewLine;
            results = results + "Name: " + hostEntry.HostName + ";" + Environment.NewLine;
            results = results + "Adress: ";
            foreach (IPAddress ipAddress in hostEntry.AddressList)
            {
                results = results + ipAddress + ";";
            }
            results = results + Environment.NewLine;
            results = results + "Aliases: ";
            foreach (string aliasName in hostEntry.Aliases)
            {
                results = results + aliasName + ";";
            }
            results = results + Environment.NewLine;
            results = results + Environment.NewLine;
            return results;
        } 

        private void CollectAppAndEnvironmentData()
        {
            try
                    {
            ShowLoadingIcon(CollectingAppDataStatusImage);
            SetInProcessTextColor(CollectinAppDataText);
            // Both lists are built before anything is written, so an exception in any query or
            // setting leaves the file without either section.
            List<String> appData = new List<string>()
            {
                "Date and time: " + DateTime.UtcNow.ToString(),
                "User Name: " + ApplicationContext.Current.Session.UserDetails.UserName,
                "Operator Name:" + ApplicationContext.Current.Settings.OperatorName ,
                "Operator ID: " + ApplicationContext.Current.Settings.OperatorId.ToString(),
                "Live/Demo :" + (ApplicationContext.Current.Session.IsDemo? "Demo" : "Live"),
                "Aplication version:" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()
            };

            // RAM is the capacity of the first memory module only, converted from bytes to
            // megabytes, e.g. 8589934592 / 1024 / 1024 = 8192.
            List<string> enviromentData = new List<string>()
        {
        "Operating system: " + new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem").Get()
                .OfType<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault(),
            "CPU info: " + new ManagementObjectSearcher("select * from Win32_Processor").Get()
                .Cast<ManagementObject>().First()["Name"].ToString(),
            "CPU cores: " + Environment.ProcessorCount.ToString(),
            "RAM: " + (Int64.Parse(new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory").Get()
          .Cast<ManagementObject>().First()["Capacity"].ToString()) / 1024 / 1024).ToString(),
            "Platform: "+ (Environment.Is64BitOperatingSystem ? "x64" : "x32"),
            "Installed.Net versions: " + Environment.NewLine + getDotNetVersions()
        };
            addDataToTextFile(Environment.NewLine + "Aplication data: " + Environment.NewLine);
            foreach (var data in appData)
            {
                addDataToTextFile(data);
            }
            addDataToTextFile(Environment.NewLine + "Environment data: " + Environment.NewLine);
            foreach (var data in enviromentData)
            {
                addDataToTextFile(data);
            }
            ShowSuccessIcon(CollectingAppDataStatusImage);
            SetSuccessTextColor(CollectinAppDataText);
            }
             catch (Exception)
             {
                ShowErrorIcon(CollectingAppDataStatusImage);
                SetErrorTextColor(CollectinAppDataText);
                 FailedMethods += new NoArgsMethod(CollectAppAndEnvironmentData);
             }
        }

        private void CollectDNSData()
        {
            try
            {
                ShowLoadingIcon(ConectivityCheckStatusImage);
                SetInProcessTextColor(RunningConectivityText);
                // The server URL is stripped down to a host name before resolving. The external
                // server is set only in CySec mode. Every host named must resolve for the step to
                // succeed.
                string dnsData = "DNS :" + Environment.NewLine + Environment.NewLine +
                    ResolveDNS("api.platform-services.example") +
                    (ApplicationContext.Current.Settings.UseExternalServer ? ResolveDNS(ApplicationContext.Current.Settings.ExternalServerUrl.Replace("http://", "").Replace("/Client.svc/", "").Replace("/client.svc/", "")) : string.Empty) +
                    ResolveDNS("historicdata.chart-data.example");
                // Nothing is written unless all lookups succeed, because the whole text is built
                // in one expression first.
                addDataToTextFile(dnsData);
                ShowSuccessIcon(ConectivityCheckStatusImage);
                SetSuccessTextColor(RunningConectivityText);
            }
            catch (Exception)
            {
                ShowErrorIcon(ConectivityCheckStatusImage);
                SetErrorTextColor(RunningConectivityText);
                FailedMethods += new NoArgsMethod(CollectDNSData);
            }
        }

        /// <summary>
        /// Steps run in this fixed order and each catches its own exception, so one failure never
        /// stops the later steps.
        /// </summary>
        private void CollectData()
        {
            SaveScreenshot();
            CollectDNSData();
            CollectAppAndEnvironmentData();
            CheckInternetSpeed();    
        }

        /// <summary>
        /// Shared by the worker thread, Continue and Retry. It records the outcome in filesSent for
        /// Continue and queues itself on failure.
        /// </summary>
        private void SendCollectedData()
        {
                try
                {
            ShowLoadingIcon(SendingReportStatusImage);
            SetInProcessTextColor(SendingReportText);
            
            if (File.Exists(archiveWithColectedFiles))
                File.Delete(archiveWithColectedFiles);
            SendNotification();
            ShowSuccessIcon(SendingReportStatusImage);
            SetSuccessTextColor(SendingReportText);
            filesSent = true;
                }
                catch (Exception)
                {
                    FailedMethods += new NoArgsMethod(SendCollectedData);
                    ShowErrorIcon(SendingReportStatusImage);
                    SetErrorTextColor(SendingReportText);
                    filesSent = false;
                }
        }
     
        /// <summary>
        /// Collects every file's bytes keyed by the name GetFileName gives. A second file with the
        /// same name is skipped, so only the first is sent. A missing file makes File.ReadAllBytes
        /// throw, and a non-zero ErrorCode is turned into an exception; SendCollectedData catches
        /// both.
        /// </summary>
        private void SendNotification()
        {
            var files = new Dictionary<string, byte[]>();
            foreach (var filePath in allCollectedFiles)
            {
                if (!files.ContainsKey(GetFileName(filePath)))
                    files.Add(GetFileName(filePath), File.ReadAllBytes(filePath));
            }

            IServicesConnector conn = IoC.Resolve<IServicesConnector>("SyriNex");
            if(conn.SendUserReportedIssue(new Model.Requests.SendUserReportedIssueRequest()
            { EmailNotificationBody = emailNotificationBody,
                userName = ApplicationContext.Current.Session.UserDetails.UserName,
                files = files, operatorID = ApplicationContext.Current.Settings.OperatorId}).ErrorCode !=0)
            throw new Exception();
        }

        /// <summary>
        /// Trims the trailing backslash and removes the working folder with everything in it, e.g.
        /// "D:\FolderWithColectedData\" becomes "D:\FolderWithColectedData".
        /// </summary>
        private void DeleteCreatedFiles()
        {
            Directory.Delete(path.Substring(0, path.Length - 1), true);
        }

        private void RetryFailedSteps()
        {
            ShowRetryContinueButtons(false);
            if (FailedMethods != null)
            {
                bool sendQueued = false;
                // GetInvocationList returns a copy, so removing entries while looping is allowed.
                // A step that fails again re-adds itself to the now shrinking list.
                foreach (NoArgsMethod method in FailedMethods.GetInvocationList())
                {
                FailedMethods -= method;
                // Delegates are equal when they wrap the same method on the same instance, so this
                // detects whether the send was among the queued steps.
                if (method.Equals(new NoArgsMethod(SendCollectedData)))
                    sendQueued = true;
                method();
                }
                // A round that leaves nothing failed sends the report again with what it now holds,
                // unless the send itself ran in it.
                if (!sendQueued && FailedMethods == null)
                    SendCollectedData();
            }
            // Closing needs an empty list. Any step still failing brings the Retry and Continue
            // buttons back.
            if (FailedMethods == null){
                DeleteCreatedFiles();
                ShowCloseWindow();
                }
            else ShowRetryContinueButtons(true);    
        }

        private string getDotNetVersions()
        {
            string netRegistryKey =
                @"SOFTWARE\Microsoft\NET Framework Setup\NDP";
            string versions = "";
            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(netRegistryKey);
            var subkeys = key.GetSubKeyNames();
            // The loop starts at 1, so the first subkey name is never listed. A subkey without an
            // SP value still prints "SP" with nothing after it, because concatenating null gives
            // an empty string.
            for (int i =1; i < subkeys.Length; i++)
            {
                var info = "Microsoft .NET Framework " + subkeys[i].ToString()
                           + "  SP" + key.OpenSubKey(subkeys[i]).GetValue("SP");
                versions = versions + info + Environment.NewLine;
            }
            return versions;        
        }

        private void addDataToTextFile(string text)
        {
            // File.AppendText creates the file if needed. The writer is disposed after each line,
            // so the file is closed between writes and between steps.
            StreamWriter log = File.AppendText(fileWithColectedData);
            log.WriteLine(text);
            log.Dispose();
        }

        private void ShowRetryContinueButtons(bool show)
        {
            // The buttons and their info text are shown or hidden together, queued to the UI
            // thread.
            if(show)
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ContinueButton.Visibility = Visibility.Visible;
                RetryButton.Visibility = Visibility.Visible;
                FailedActionsInfoText.Visibility = Visibility.Visible;
            }));
            else
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ContinueButton.Visibility = Visibility.Collapsed;
                    RetryButton.Visibility = Visibility.Collapsed;
                    FailedActionsInfoText.Visibility = Visibility.Collapsed;
                }));
        }

        private void ShowLoadingIcon(Border iconContainer)
        {
            // Each icon helper replaces the Border's single child with a new control on the UI
            // thread, so the last queued call decides which icon is shown.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LoadingAnimation loadingIcon = new LoadingAnimation();
                iconContainer.Child = loadingIcon;
            }));
        }

        private void ShowSuccessIcon(Border iconContainer)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SuccessIcon succesIcon = new SuccessIcon();
                iconContainer.Child = succesIcon;
            }));
        }

        private void ShowErrorIcon(Border iconContainer)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ErrorIcon errorIcon = new ErrorIcon();
                iconContainer.Child = errorIcon;
            }));
        }

        private void SetInProcessTextColor(TextBlock textBlock)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                textBlock.Foreground = Brushes.White;
            }));
        }

        private void SetSuccessTextColor(TextBlock textBlock)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // FindResource throws if the key is not found in the window's resources.
                textBlock.Foreground = (Brush)this.FindResource("WhiteBlueTextColor");
            }));
        }

        private void SetErrorTextColor(TextBlock textBlock)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                textBlock.Foreground = (Brush)this.FindResource("OrangeFailColor");
            }));
        }

        private void ShowCloseWindow()
        {
            // Runs on the UI thread: this window closes and a new closing window is shown.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Close();
                ReportABugCloseWindow closeWindow = new ReportABugCloseWindow();
                closeWindow.Show();
            }));
        }

        private string GetFileName(string path)
        {
            string fileName ="";
            // Scans back from the end for the last backslash and returns the rest with that
            // backslash turned into a space, e.g. "C:\a\b.txt" gives " b.txt". Index 0 is not
            // checked, so a path with no backslash after it gives an empty string.
            for (int i = path.Length - 1; i > 0; i--)
            {
                if (path[i] == '\\')
                {
                    fileName = path.Substring(i, path.Length - i).Replace('\\', ' ');
                    break;
                }
            }
            return fileName;
        }
    }
}
