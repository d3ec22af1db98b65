/*
 * Drives sign-in for the application window. It reads the credentials, asks the
 * operator-configuration service for settings, swaps in a client connector when those settings
 * call for one, and then calls the platform login. The platform result is merged into
 * lastLoginResponse, which later steps read: session start, chart binding, the update popup and
 * UpdateNow_OnClick. Login work runs on background tasks under LockObject, and every control
 * access is marshalled back through the Dispatcher. The file also handles watermarks, the update
 * download and shutdown, and declares native monitor structs for sizing a maximized window to the
 * work area.
 */
using System.Runtime.InteropServices;
using CA.Framework;
using Castle.MicroKernel.Registration;
using System.Windows;
using System;
using System.Threading;
using System.Threading.Tasks;
using Model;
using System.Collections.Generic;
using WPFLocalizeExtension.Providers;
using SyriNex.BusinessLogic;
using SyriNex.Utils;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SyriNex.Models;
using Model.Responses;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;
using General.Common;
using SyriNex.Properties;

namespace SyriNex
{
    public partial class LoginWindow
    {
        /// <summary>
        /// Guards the whole of PerformLogin, so a second click during a login waits for the first
        /// to end rather than running alongside it.
        /// </summary>
        private readonly object LockObject = new object();
        /// <summary>
        /// Set only after a successful login, so a login queued behind the lock returns at once.
        /// After a failed login it stays false, so the user can try again.
        /// </summary>
        private bool loginFinished = false;

        /// <summary>
        /// Resolved once in the constructor and shown only after a successful login on an active
        /// site. The same instance receives the chart models and config data.
        /// </summary>
        MainWindow appWindow;
        private List<GraphModel> ChartModeltList;
        /// <summary>
        /// Filled by GetOperatorConfigs, then overwritten field by field by MapConfigurations. It
        /// is read later by UpdateNow_OnClick for the update file URL, so that handler depends on a
        /// login having run first.
        /// </summary>
        private Model.Responses.LoginResponse lastLoginResponse;

        /// <summary>
        /// Initializes a new instance of the LoginWindow class.
        /// </summary>
        public LoginWindow()
        {
            // Forces the Normal state as soon as the native window exists, so the window never
            // opens minimized or maximized.
            SourceInitialized += new System.EventHandler((s, a) => WindowState = System.Windows.WindowState.Normal);
            InitializeComponent();

            Title = ApplicationContext.Current.Settings.WindowsTitle;

            string translationsName = ApplicationContext.Current.Settings.Translations;
            try
            {
                // The dictionary name is the configured translations value followed by
                // "StringResources", e.g. "En" gives "EnStringResources". If lookup throws, the
                // error is logged and the window keeps its default strings.
                ResxLocalizationProvider.SetDefaultDictionary(this, string.Format("{0}StringResources", translationsName));
            }
            catch (Exception)
            {
                Log.DefaultLogger.LogError(string.Format("Missing resources for translations: {0}", translationsName));
            }

            // A saved username is prefilled and focus moves to the password box. Otherwise the
            // username watermark is shown, because the box starts empty.
            if (!string.IsNullOrEmpty(SyriNex.Properties.Settings.Default.Username))
            {
                txtUsername.Text = SyriNex.Properties.Settings.Default.Username;
                txtPassword.Focus();
            }
            else
            {
                UserNameWatermark.Visibility = System.Windows.Visibility.Visible;
            }

            ProductVersion.Text = AppController.Services.Updater.CurrentVersion;


            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            // QuickDemoOnly shows only the quick demo button. It hides the credential inputs and the
            // login button and shrinks the window to a height of 320.
            QuickDemoLoginButton.Visibility = ApplicationContext.Current.Settings.DemoModeToUse == DemoMode.QuickDemo ||
                                              ApplicationContext.Current.Settings.DemoModeToUse == DemoMode.DemoAndQuickDemo ||
                                              ApplicationContext.Current.Settings.DemoModeToUse == DemoMode.QuickDemoOnly
                ? Visibility.Visible
                : Visibility.Collapsed;
            // The demo controls appear for Demo and DemoAndQuickDemo only. QuickDemo and
            // QuickDemoOnly get just the quick demo button set above.
            DemoControlsBox.Visibility = ApplicationContext.Current.Settings.DemoModeToUse == DemoMode.Demo ||
                                         ApplicationContext.Current.Settings.DemoModeToUse == DemoMode.DemoAndQuickDemo
                ? Visibility.Visible
                : Visibility.Collapsed;
            InputsGrid.Visibility = ApplicationContext.Current.Settings.DemoModeToUse == DemoMode.QuickDemoOnly
                ? Visibility.Collapsed
                : Visibility.Visible;
            LoginButton.Visibility = ApplicationContext.Current.Settings.DemoModeToUse == DemoMode.QuickDemoOnly
                ? Visibility.Collapsed
                : Visibility.Visible;

            SignUpLabels.Visibility = ApplicationContext.Current.Settings.ShowSignUpPageUrl;
            if (ApplicationContext.Current.Settings.DemoModeToUse == DemoMode.QuickDemoOnly)
            {
                this.Height = 320;
            }

            // Resolved before login so the same window object is ready to bind after PerformLogin
            // succeeds.
            appWindow = IoC.Resolve<MainWindow>();
        }

        /// <summary>
        /// Builds the list in a fixed order: LeftUpper, RightUpper, LeftLower, RightLower.
        /// appWindow.BindChartsModel receives it in that order. It is called only after
        /// StartSession in the success path.
        /// </summary>
        private void SetChartModels()
        {
            this.ChartModeltList = new List<GraphModel>
            {
                AppController.AppModel.Graphs[EWindowViewMode.LeftUpper],
                AppController.AppModel.Graphs[EWindowViewMode.RightUpper],
                AppController.AppModel.Graphs[EWindowViewMode.LeftLower],
                AppController.AppModel.Graphs[EWindowViewMode.RightLower]
            };
        }

        /// <summary>
        /// Checks the fields in order: an empty username takes focus first, then an empty password.
        /// Only when both are filled does a login task start.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AppController.Services.TBTracker.TrackLoginWindowClick("Login");
            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                txtUsername.Focus();
            }
            else if (string.IsNullOrEmpty(txtPassword.Password))
            {
                txtPassword.Focus();
            }
            else
            {
                // The live radio button maps to DemoMode.None and any other choice to
                // DemoMode.Demo. .Value assumes IsChecked is not null.
                DemoMode demoMode = RbLive.IsChecked.Value ? DemoMode.None : DemoMode.Demo;

                // Runs on a worker task so the UI thread stays free to show the loading image
                // while the network calls block.
                Task.Factory.StartNew(() => PerformLogin(demoMode));
            }
        }

        /// <summary>
        /// Skips field validation. PerformLogin still builds LoginData from whatever the boxes
        /// hold, but the platform call for this mode is QuickDemoLogin, which takes no credentials.
        /// </summary>
        private void QuickDemoButton_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() => PerformLogin(DemoMode.QuickDemo));
        }

        /// <summary>
        /// Steps, in order: read the inputs on the UI thread, fetch operator configs, possibly
        /// replace the default connector, call the platform login, merge the results, then branch
        /// on the merged error code. SetConnector must run before the unnamed resolve below, or the
        /// older default connector would be used.
        /// </summary>
        private void PerformLogin(DemoMode demoMode)
        {
            // prevent parallel login's
            lock (LockObject)
            {
                // Another login already succeeded while this call waited on the lock, so it does
                // nothing.
                if (loginFinished) return;

                string userName = string.Empty;
                Model.LoginData login = null;
                // This method runs on a worker task, so the controls are read and the loading
                // state is set through the Dispatcher. userName and login are captured here for
                // the calls that follow.
                CommonServices.SafeInvoke(this.Dispatcher, DispatcherPriority.DataBind, () =>
                {
                    imgLoading.Visibility = Visibility.Visible;
                    lblErrorMessage.Text = string.Empty;

                    userName = txtUsername.Text;

                    login = new LoginData(ApplicationContext.Current.Settings.OperatorId, txtUsername.Text, txtPassword.Password, AppController.Services.Updater.CurrentVersion)
                    {
                        DemoMode = demoMode,
                        InstalledPlugins = AppController.Services.Plugins.GetPluginNamesList().ToArray(),
                        ProductId = AppController.Services.UserSettings.Graph.ProductId,
                    };
                });

                // The named "SyriNex" registration is used to fetch the operator configuration.
                // The actual sign-in further down goes through whatever connector is the default
                // once SetConnector has run.
                IServicesConnector connector = IoC.Resolve<IServicesConnector>("SyriNex");
                // An ErrorCode of -1 from this call is treated as a failed configuration fetch.
                // The user sees the general error and the platform login is never attempted.
                lastLoginResponse = connector.GetOperatorConfigs(login);

                if (lastLoginResponse.ErrorCode == -1)
                {
                    CommonServices.SafeInvoke(this.Dispatcher, DispatcherPriority.DataBind,
                    () =>
                    {
                        imgLoading.Visibility = Visibility.Hidden;
                        lblErrorMessage.Text = Utils.Localization.GetUIString("LoginErrorGeneral");
                        Log.DefaultLogger.LogError("GetOperatorConfigs null reference exception");
                    });
                    return;
                }

                // Only the Client provider mode changes the registrations, so for other modes the
                // unnamed resolve below returns whatever was the default before.
                SetConnector(lastLoginResponse);

                IServicesConnector currentConnector = IoC.Resolve<IServicesConnector>();
                // QuickDemo calls the credential-less login; every other mode sends the LoginData
                // built above.
                Model.Responses.LoginResponse platformLoginResponse = demoMode == DemoMode.QuickDemo ? currentConnector.QuickDemoLogin() : currentConnector.Login(login);

                // After this merge, lastLoginResponse.ErrorCode holds the platform login's code,
                // not the config fetch's. The success test below therefore judges the platform
                // login.
                MapConfigurations(lastLoginResponse, platformLoginResponse);

                if (lastLoginResponse.ErrorCode == 0)
                {
                    // On successfull login move on

                    Log.DefaultLogger.Warn("Login succeded - " + ApplicationContext.Current.Settings.OperatorName);
                    // Set inside the lock before the UI work is dispatched, so any login waiting
                    // on the lock will return at once.
                    loginFinished = true;
                    SyriNex.Properties.Settings.Default.Username = userName;

                    CommonServices.SafeInvoke(this.Dispatcher, DispatcherPriority.DataBind, () =>
                    {
                        // UpdateInfo on the response decides whether the modal update invitation
                        // is shown before the session starts.
                        if (lastLoginResponse.UpdateInfo != null)
                        {
                            UpdateInvitationPopup updatePopup = new UpdateInvitationPopup { ShowInTaskbar = false, Topmost = true, ResizeMode = ResizeMode.NoResize, Owner = Application.Current.MainWindow };
                            bool? result = updatePopup.ShowDialog();

                            // Only an explicit true result counts as accepted. A dialog closed
                            // with false or null skips both the acceptance report and the progress
                            // window.
                            if(result.HasValue && result.Value)
                                AppController.Services.Updater.UpdateSuggestionAccepted(login.ProviderID.ToString(), login.ProductId.ToString());

                            // Hides the login window and shows the progress window modally. The
                            // code below still runs once that dialog closes.
                            if (result == true)
                            {
                                Hide();
                                var progressWin = new UpdateProgressWindow(lastLoginResponse) { ShowInTaskbar = false, Topmost = true, ResizeMode = ResizeMode.NoResize, Owner = Application.Current.MainWindow };
                                progressWin.ShowDialog();
                            }
                        }

                        // QuickDemoOnly clears the go-live link and restricts the languages to
                        // "en-GB" before the configuration reaches the session and the main
                        // window.
                        if (ApplicationContext.Current.Settings.DemoModeToUse == DemoMode.QuickDemoOnly)
                        {
                            lastLoginResponse.ProviderConfigurationData.GoLiveUrl = null;
                            lastLoginResponse.ProviderConfigurationData.Languages = new[] { "en-GB"};
                        }

                        // The last argument is true for every demo mode the window can pass in and
                        // false only for DemoMode.None, which is a live login.
                        AppController.StartSession(userName, lastLoginResponse, demoMode == DemoMode.Demo || demoMode == DemoMode.DemoAndQuickDemo || demoMode == DemoMode.QuickDemo || demoMode == DemoMode.QuickDemoOnly);

                        SetChartModels();
                        appWindow.BindChartsModel(ChartModeltList);
                        appWindow.SetConfigData(lastLoginResponse.ProviderConfigurationData);
						
						AppController.Services.Tracker.TrackSuccessfulLogin(ApplicationContext.Current.Settings.OperatorId.ToString());

                        // Resolved again after the possible re-registration, so the site-state
                        // query goes through the current default connector. The operator name
                        // comes from OperatorConfigs, indexed by the ProviderOperatorName enum
                        // value.
                        IServicesConnector connectr = IoC.Resolve<IServicesConnector>(); 
                        var obj = new Model.Requests.GetOperatorSiteStateRequest
                        {
                            operatorName = lastLoginResponse.OperatorConfigs[(int)EApplicationConfig.ProviderOperatorName]
                        };

                        GetOperatorSiteStateResponse resp = connectr.GetOperatorSiteState(obj);
                        // An inactive site starts maintenance mode instead of showing appWindow.
                        // In that branch the login window is neither hidden nor has its loading
                        // image cleared.
                        if (!resp.isActive)
                        {
                            AppController.StartMaintenanceMode(null, null);
                        }
                        else
                        {
                            appWindow.Show();
                            AppController.ApplyModulusFixes(appWindow);

                            imgLoading.Visibility = Visibility.Hidden;
                            Hide();
                        }
                    });
                }
                else
                {
                    AppController.Services.Tracker.TrackUnsuccessfulLogin(ApplicationContext.Current.Settings.OperatorId + " - " + lastLoginResponse.ErrorCode);

                    // Failure path: the error is tracked with the operator id and code, e.g. "5 -
                    // 3", and shown in the message label.
                    CommonServices.SafeInvoke(this.Dispatcher, DispatcherPriority.DataBind,
                    () =>
                    {
                        imgLoading.Visibility = Visibility.Hidden;

                        var errorCode = (EErrorLogin) lastLoginResponse.ErrorCode;
                        // The message label was cleared when the attempt began, so a code outside
                        // these four cases leaves it empty. The failure is still logged below.
                        switch (errorCode)
                            {
                                case EErrorLogin.IPIsBlocked:
                                    lblErrorMessage.Text = Utils.Localization.GetUIString("LoginIPBlocked");
                                    break;
                                case EErrorLogin.AccountIsLocked:
                                    lblErrorMessage.Text = Utils.Localization.GetUIString("LoginAccountIsLocked");
                                    break;
                                case EErrorLogin.AccountNotFound:
                                    lblErrorMessage.Text = Utils.Localization.GetUIString("LoginUserPass");
                                    break;
                                case EErrorLogin.GeneralError:
                                    lblErrorMessage.Text = Utils.Localization.GetUIString("LoginErrorGeneral");
                                    break;
                            }
                        Log.DefaultLogger.Warn("Login failed - " + lastLoginResponse.ErrorCode + " - " + lastLoginResponse.ErrorMessage);
                    });
                }
            }
        }

        /// <summary>
        /// Keeps the operator settings from the config response and overlays the trader, currency,
        /// investment limits and session fields from the platform response. The currency symbol
        /// that remains comes from the platform's CurrencyID, because the later assignment replaces
        /// the first.
        /// </summary>
        private void MapConfigurations(Model.Responses.LoginResponse lastLoginResponse, Model.Responses.LoginResponse platformLoginResponse)
        {
            lastLoginResponse.CurrencySymbol = GetCurrencySymbol(lastLoginResponse.CurrencyID);

            // The copied ErrorCode is what PerformLogin tests for success after this call.
            lastLoginResponse.ErrorCode = platformLoginResponse.ErrorCode;
            lastLoginResponse.TraderFirstName = platformLoginResponse.TraderFirstName;
            lastLoginResponse.TraderLastName = platformLoginResponse.TraderLastName;
            lastLoginResponse.CurrencySymbol = GetCurrencySymbol(platformLoginResponse.CurrencyID);
            lastLoginResponse.CurrencyText = platformLoginResponse.CurrencyText;
            lastLoginResponse.LotAmount = platformLoginResponse.LotAmount;
            lastLoginResponse.MaxInvestmentAmount = platformLoginResponse.MaxInvestmentAmount;
            lastLoginResponse.MinInvestmentAmount = platformLoginResponse.MinInvestmentAmount;
            lastLoginResponse.InvestmentIntervalAmount = platformLoginResponse.InvestmentIntervalAmount;
            lastLoginResponse.TraderID = platformLoginResponse.TraderID;
            lastLoginResponse.CurrencyID = platformLoginResponse.CurrencyID;
            lastLoginResponse.SessionID = platformLoginResponse.SessionID;
        }

        /// <summary>
        /// Only the Client provider mode gets a new connector. Each call registers it under a fresh
        /// GUID name and marks it as the default, so later unnamed resolves return an MPConnector
        /// built from these configurations. Other provider modes leave the registrations as they
        /// are.
        /// </summary>
        private void SetConnector(Model.Responses.LoginResponse configurations)
        {
            if (configurations.ProviderMode == EProviderMode.Client)
            {
                var mpConnector = IoC.GetContainer();
                mpConnector.Register(
                    Component.For<IServicesConnector>()
                            .UsingFactoryMethod(() => new MPConnector(configurations))
                            .Named(Guid.NewGuid().ToString())
                            .IsDefault()
                        );
            }
        }

        /// <summary>
        /// Maps an integer ID to a display symbol. Several IDs share a symbol, e.g. 36, 840, 344
        /// and 554 all give "$". Any ID not listed, including 0, falls to the default "€".
        /// </summary>
        private string GetCurrencySymbol(int languageID)
        {
            string strCurrencySymbol = string.Empty;

            switch (languageID)
            {
                case 36:
                    strCurrencySymbol = "$";
                    break;
                case 392:
                    strCurrencySymbol = "¥";
                    break;
                case 826:
                    strCurrencySymbol = "£";
                    break;
                case 840:
                    strCurrencySymbol = "$";
                    break;
                case 156:
                    strCurrencySymbol = "¥";
                    break;
                case 710:
                    strCurrencySymbol = "R";
                    break;
                // 344 and 554 fall through to the same branch and both yield "$".
                case 344:
                case 554:
                    strCurrencySymbol = "$";
                    break;
                case 978:
                    strCurrencySymbol = "€";
                    break;
                case 208:
                    strCurrencySymbol = "kr.";
                    break;
                default:
                    strCurrencySymbol = "€";
                    break;
            }

            return strCurrencySymbol;
        }

        /// <summary>
        /// Hides the watermark on focus only when the box is empty. A filled box already covers it.
        /// </summary>
        private void txtUsername_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtUsername.Text.Length == 0)
            {
                UserNameWatermark.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the watermark again only if the user left the box empty.
        /// </summary>
        private void txtUsername_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtUsername.Text.Length == 0)
            {
                UserNameWatermark.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void txtPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtPassword.Password.Length == 0)
            {
                PasswordWatermark.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void txtPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtPassword.Password.Length == 0)
            {
                PasswordWatermark.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Cancels any running update download before closing the window, then shuts down the whole
        /// application rather than just this window.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            AppController.Services.TBTracker.TrackLoginWindowClick("Close");
            AppController.Services.Updater.CancelDownload();
            Close();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Swaps the button for the progress bar and starts the download. It assumes
        /// lastLoginResponse and its UpdateInfo were set by an earlier login.
        /// </summary>
        private void UpdateNow_OnClick(object sender, RoutedEventArgs e)
        {
            UpdateNowBtn.Visibility = System.Windows.Visibility.Collapsed;
            UpdateProgressBar.Visibility = System.Windows.Visibility.Visible;
            lblErrorMessage.Text = SyriNex.Utils.Localization.GetUIString("UpdateDownload");

            AppController.Services.Updater.DownloadUpdate(lastLoginResponse.UpdateInfo.UpdateFileUrl, OnDownloadUpdateProgress, OnUpdateDownloaded);
        }

        /// <summary>
        /// The updater may call back from a non-UI thread, so the bar is set through the
        /// Dispatcher. Maximum becomes the total, e.g. 500 of 2000 bytes fills a quarter.
        /// </summary>
        private void OnDownloadUpdateProgress(long bytesLoaded, long bytesTotal)
        {
            CommonServices.SafeInvoke(Dispatcher, () =>
            {
                UpdateProgressBar.Maximum = bytesTotal;
                UpdateProgressBar.Value = bytesLoaded;
            });
        }

        /// <summary>
        /// On error the message is shown and the application keeps running. On success installation
        /// starts and the process exits shortly after.
        /// </summary>
        private void OnUpdateDownloaded(Exception exception)
        {
            if (exception != null)
            {
                Log.DefaultLogger.LogError("An error occurred during update downloading.", exception);
                CommonServices.SafeInvoke(Dispatcher, () =>
                {
                    lblErrorMessage.Text = SyriNex.Utils.Localization.GetUIString("UpdateError");
                });

                return;
            }

            AppController.Services.Updater.StartUpdateInstallation();
            CommonServices.SafeInvoke(Dispatcher, () =>
            {
                lblErrorMessage.Text = SyriNex.Utils.Localization.GetUIString("UpdateInstall");
            });
            
            // The one-second delay lets the install message appear before the process ends.
            ScheduleShutDown(1000);
        }

        /// <summary>
        /// Sleeps on a worker task so the UI thread is not blocked, then calls Environment.Exit(0)
        /// through the Dispatcher. That ends the process at once with code 0, without a normal
        /// application shutdown.
        /// </summary>
        private void ScheduleShutDown(int milliseconds)
        {
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(milliseconds);

                Dispatcher.Invoke(new Action(() => Environment.Exit(0)));
            });
        }

        /// <summary>
        /// Reads the native MINMAXINFO from lParam, changes its maximized position and size, and
        /// writes it back in place. If no monitor handle comes back, the struct is written back
        /// unchanged.
        /// </summary>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // MonitorFromWindow with this flag returns the monitor nearest the window, so the
            // result is expected to be a real monitor.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            // GetMonitorInfo fills the passed MONITORINFO object, whose cbSize is already set by
            // its field initializer.
            if (monitor != System.IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);

                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // Example: monitor (0,0,1920,1080) with work area (0,0,1920,1040) gives position
                // (-8,-8) and size (1936,1056). The offsets are measured from the monitor, so a
                // taskbar on the left or top shifts the position.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left) - 8;
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top) - 8;
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left) + 16;
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top) + 16;
            }

            // True releases the old unmanaged contents at lParam before the modified struct is
            // copied over them.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Returns a monitor handle for the window, chosen by the flags argument.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// MONITORINFO is a class, so it is marshalled by reference and the native call can fill
        /// its rectangles.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Sequential layout keeps the four ints in the order native code expects: left, top,
        /// right, bottom.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public static readonly RECT Empty = new RECT();

            public int Width
            {
                get { return Math.Abs(this.right - this.left); }  // Abs needed for BIDI OS
            }

            public int Height
            {
                // Unlike Width, this is not wrapped in Abs, so a rectangle with bottom above top
                // gives a negative height.
                get { return this.bottom - this.top; }
            }

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }


            public RECT(RECT rcSrc)
            {
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            /// <summary>
            /// Zero or negative extent on either axis counts as empty, e.g. (10,0,10,5) is empty
            /// because left equals right.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return left >= right || top >= bottom;
                }
            }
            // Return a user friendly representation of this struct
            public override string ToString()
            {
                // Uses the field-by-field == operator, so only a rectangle with all four sides
                // zero prints as empty.
                if (this == RECT.Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
            public override int GetHashCode()
            {
                // Sums the field hashes, so mirrored rectangles collide. With int hashes equal to
                // the values, (1,2,3,4) and (4,3,2,1) both give 10.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }

            /// <summary>
            /// Two rectangles are equal only when all four sides match. Equals and != both rely on
            /// this operator.
            /// </summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }

            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Field order and sequential layout must match the native MONITORINFO, because
        /// GetMonitorInfo writes into this object directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            ///  The structure size
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            /// <summary>
            /// The monitor rectangle
            /// </summary>
            public RECT rcMonitor = new RECT();

            /// <summary>
            /// The work area rectangle
            /// </summary>
            public RECT rcWork = new RECT();

            /// <summary>
            /// The flags
            /// </summary>
            public int dwFlags = 0;
        }

        /// <summary>
        /// Two ints in x, y order, matching the native point layout read by Marshal.PtrToStructure.
        /// </summary>
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// The five points must keep this order. Marshal maps them by position onto the native
        /// struct at lParam, and only ptMaxSize and ptMaxPosition are changed.
        /// </summary>
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        /// <summary>
        /// The window starts topmost so it appears above other windows. A background task clears
        /// that after one second, on the UI thread.
        /// </summary>
        private void LoginWindow_OnInitialized(object sender, EventArgs e)
        {
            this.Topmost = true;

            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(1000);
                CommonServices.BeginSafeInvoke(this.Dispatcher, () => this.Topmost = false);
            });
        }

        /// <summary>
        /// Hovering the window clears topmost before the one-second timer does.
        /// </summary>
        private void LoginWindow_OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.Topmost = false;
        }

        /// <summary>
        /// Tracks the click using the button's Tag. If the click unchecked the toggle, it is
        /// checked again, so clicking the selected option never leaves the group without a
        /// selection.
        /// </summary>
        private void Tgb_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as ToggleButton;
            AppController.Services.TBTracker.TrackLoginWindowClick(btn.Tag.ToString());
            
            if (btn != null)
            {
                if (!btn.IsChecked.Value) { btn.IsChecked = true; }
            }
        }

        /// <summary>
        /// Opens the configured sign-up page. SignUpLabels visibility comes from ShowSignUpPageUrl
        /// in the constructor.
        /// </summary>
        private void SignUpButtonClickEvent(object sender, RoutedEventArgs e)
        {
            CommonServices.NavigateToUrl(ApplicationContext.Current.Settings.SignUpPageUrl);
        }
        
    }
}
