/*
 * Downloads and installs an application update described by a login response. When the window
 * loads, the default installer language in the update URL is swapped for the app's current
 * language. The download then starts with one callback for progress and one for completion.
 * Progress is shown in megabytes on the UI thread. A failed download is logged and the window
 * stays open, while a successful one starts installation and ends the process. Cancel stops the
 * download and shuts the application down.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using General.Common;
using Model.Responses;
using SyriNex.Utils;

namespace SyriNex
{
    /// <summary>
    /// Interaction logic for UpdateProgressWindow.xaml
    /// </summary>
    public partial class UpdateProgressWindow : Window
    {
        #region Constants

        /// <summary>
        /// Matched as plain text in the update URL; a URL without this text is left unchanged by
        /// the language swap.
        /// </summary>
        private const string DefaultInstallerLanguage = "en-GB";

        #endregion

        #region Fields

        private readonly LoginResponse lastLoginResponse;

        #endregion

        #region Constructors

        public UpdateProgressWindow(LoginResponse lastLoginResponse)
        {
            this.lastLoginResponse = lastLoginResponse;
            InitializeComponent();
            Title = SyriNex.Utils.Localization.GetUIString("DownloadAndInstallUpdates");
            Loaded += UpdateProgressWindow_Loaded;
            // The shown file name is the text after the last '/', with '+' turned into spaces, so
            // a URL ending in Setup+Pack.exe reads Setup Pack.exe.
            InstallationStatusTextBlock.Text = SyriNex.Utils.Localization.GetUIString("Downloading") + lastLoginResponse.UpdateInfo.UpdateFileUrl.Split('/').Last().Replace('+', ' ')
                                               + " - version " + lastLoginResponse.UpdateInfo.LatestVersion;
        }

        #endregion

        #region Methods

        /// <summary>
        /// UpdateProgressWindow - loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // modify installer language based on current application language
            var currentLanguage = AppController.AppModel.CurrentLanguage;
            lastLoginResponse.UpdateInfo.UpdateFileUrl = lastLoginResponse.UpdateInfo.UpdateFileUrl.Replace(DefaultInstallerLanguage, currentLanguage);

            AppController.Services.Updater.DownloadUpdate(lastLoginResponse.UpdateInfo.UpdateFileUrl, OnDownloadUpdateProgress, OnUpdateDownloaded);
        }

        /// <summary>
        /// Update has been downloaded.
        /// </summary>
        /// <param name="exception">
        /// Exception that has occurred during update downloading.
        /// </param>
        private void OnUpdateDownloaded(Exception exception)
        {
            if (exception != null)
            {
                Log.DefaultLogger.LogError("An error occurred during update downloading.", exception);

                Dispatcher.SafeInvoke(() =>
                                      {
                                      });

                return;
            }

            AppController.Services.Updater.StartUpdateInstallation();

            Dispatcher.SafeInvoke(() =>
                                  {
                                  });

            // Installation has already been started above, so a zero delay just queues the process
            // exit right away.
            ScheduleShutDown(0);
        }

        /// <summary>
        /// File download progress callback.
        /// </summary>
        /// <param name="bytesLoaded">
        /// Loaded bytes count.
        /// </param>
        /// <param name="bytesTotal">
        /// Total bytes count.
        /// </param>
        private void OnDownloadUpdateProgress(long bytesLoaded, long bytesTotal)
        {
            Dispatcher.SafeInvoke(() =>
                            {
                                // Maximum is set before Value so the new byte count isn't clamped
                                // to an older, smaller maximum.
                                UpdateProgressBar.Maximum = bytesTotal;
                                UpdateProgressBar.Value = bytesLoaded;
                                // Bytes are divided by one million, so 2,500,000 bytes shows as
                                // 2.50.
                                DownloadedMegabytesLabel.Text = (bytesLoaded / (double)1000000).ToString("0.00");
                                FileSizeLabel.Text = (bytesTotal / (double)1000000).ToString("0.00");
                            });
        }

        /// <summary>
        /// Schedules shut down.
        /// </summary>
        /// <param name="milliseconds">
        /// Delay length before shut down.
        /// </param>
        private void ScheduleShutDown(int milliseconds)
        {
            // Waits on a thread-pool thread, then runs Environment.Exit(0) through this window's
            // dispatcher, which ends the process without the usual window closing sequence.
            Task.Factory.StartNew(() =>
                                  {
                                      Thread.Sleep(milliseconds);
                                      Dispatcher.Invoke(new Action(() => Environment.Exit(0)));
                                  });
        }

        #endregion

        /// <summary>
        /// Button Cancel - pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            AppController.Services.Updater.CancelDownload();

            Close();
            Application.Current.Shutdown();
            // After the orderly Shutdown request, this also queues a forced exit with code 0.
            ScheduleShutDown(0);
        }
    }
}
