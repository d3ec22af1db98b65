/*
 * Runs the application's life cycle from static entry points. Build wires the IoC container, the
 * services, the plug-in store and AppModel. StartSession then opens a demo or live session, and
 * Dispose logs out and ends it. The container-made instance listens for connection events and,
 * with the maintenance methods, swaps the visible windows and flips the shared MaintenanceMode
 * setting, which each mode method checks or sets. LoadOptionIntance hands a trade box to a graph
 * of the current view, and ApplyModulusFixes hooks indicator dialogs as they appear. Build must
 * run first, since every other member reads Services, AppModel or the container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CA.Framework;
using CA.Framework.Logging;
using CA.Framework.Trading;
using Castle.Core;
using EventAggregator;
using EventAggregator.Events;
using General.Common;
using ModulusFE.Indicators;
using Model;
using Model.Responses;
using SyriNex.BusinessLogic;
using SyriNex.BusinessLogic.DataFlow.Repository;
using SyriNex.BusinessLogic.Services;
using SyriNex.BusinessLogic.Windsor;
using SyriNex.Models;
using SyriNex.Utils;
using SyriNex.ViewModels;
using IDisposable = System.IDisposable;

namespace SyriNex
{
	/// <summary>
	/// Главный контроллер приложения для управления  работы приложения.
	/// </summary>
	public class AppController : ISubscriber<ConnectionLostEvent>, ISubscriber<ConnectionEstablishedEvent>
	{
		/// <summary>
		/// Indicator dialogs that already have the closing and key handlers, so a later Deactivated
		/// pass does not hook the same window twice; entries leave on Closing.
		/// </summary>
		private static readonly List<Window> indicatorDialogs = new List<Window>();
		// Holds the session's clock, whose timer would otherwise be collected.
		private static TimeSyncronizer timeSyncronizer;
		public static IServicesProvider Services { get; private set; }
		public static AppModel AppModel { get; private set; }

		/// <summary>
		/// Конструктор контроллера.
		/// Подписывается на все типы событий, с которыми работает.
		/// </summary>
		public AppController()
		{
			EventSystem.Current.SubsribeEvent(this);
		}

		#region Public Methods

		/// <summary>
		/// Шаг 1. Регистрация и инициализация контейнера IoC. <br />
		/// Создание сервиса опроса провайдера котировок. <br />
		/// Создание модели ViewModel.
		/// </summary>
		public static void Build()
		{
			// Registration has to come before any IoC.Resolve call below.
			WindsorContainerWrapper.Register();

			UnobservedExceptionHandler.AttachToCurrentProcess();

			// Caps concurrent HTTP connections per host for requests that go through
			// ServicePointManager, such as WebRequest and WebClient.
			ServicePointManager.DefaultConnectionLimit = 10;
			Services = IoC.Resolve<IServicesProvider>();
			// The login sends the names of the installed plug-ins, so they are found first.
			Services.Plugins.InitializePluginsStore();
			AppModel = new AppModel();

			// The container's instance subscribes to the connection events.
			IoC.Resolve<AppController>();
		}

		/// <summary>
		/// Starts a new session with the specified user's credentials.
		/// </summary>
		public static void StartSession(string userName, LoginResponse loginData, bool isDemo)
		{
			// Demo and live differ only in which ApplicationContext start is called; the later
			// steps are shared.
			if (isDemo)
			{
				ApplicationContext.Current.StartDemoSession(userName, loginData);
			}
			else
			{
				ApplicationContext.Current.StartLiveSession(userName, loginData);
			}

			// The context session exists before the model, services and plug-ins start from the
			// same login data; plug-ins load with the configuration of the session just started.
			AppModel.StartSession(loginData);
			Services.StartServices(loginData);
			Services.Plugins.LoadPlugins(ApplicationContext.Current.Settings.PluginsConfiguration);

			// Replaces any synchronizer left in the static field by an earlier session.
			timeSyncronizer = new TimeSyncronizer(AppModel, IoC.Resolve<IClientUpdaterProviderServices>());
		}

		/// <summary>
		/// Current datetime with time zone offset from the datetime of the server
		/// </summary>
		public static DateTime GetCurrentTimeWithOffset()
		{
			try
			{
				// The clock itself: its "HH:mm:ss" text would take the machine's date, a day off
				// whenever the server's day is not the machine's.
				return ApplicationContext.Current.Settings.CurrentTime;
			}
			catch (Exception e)
			{
				Log.DefaultLogger.LogError(e.Message, e);
			}

			return ApplicationContext.Current.Settings.CurrentTime;
		}

		/// <summary>
		/// Shuts down current application session and navigates to the GO_LIVE url.
		/// </summary>
		public static void GoLive()
		{
			// The URL is opened only when configured; shutdown and restart happen either way.
			if (!String.IsNullOrEmpty(ApplicationContext.Current.Settings.GoLiveUrl))
			{
				CommonServices.NavigateToUrl(ApplicationContext.Current.Settings.GoLiveUrl);
			}

			// Shutdown only asks the application to exit, so the lines after it still run and
			// launch a fresh process from the same assembly's location; a failed launch is only
			// logged.
			Application.Current.Shutdown();

			try
			{
				// http://stackoverflow.com/questions/4111050/how-to-restart-a-wpf-application-programmatically
				Process.Start(Application.ResourceAssembly.Location);
			}
			catch (Exception e)
			{
				Log.DefaultLogger.LogError("Failed to restart the application after GO LIVE click", e);
			}
		}

		public static void LoadOptionIntance(int optionInstanceID, string assetName = null, ETradeBoxType? tradeBoxType = null)
		{
			List<GraphModel> liveGraphModels;

			// Picks the graphs of the current view: a single quadrant takes the graphs located
			// there, each paired mode takes both of its quadrants, and AllFour or any other mode
			// takes every graph.
			switch (AppModel.CurrentViewMode)
			{
				case EWindowViewMode.LeftUpper:
					liveGraphModels = AppModel.Graphs.Values.Where(c => c.GraphLocation == EWindowViewMode.LeftUpper).ToList();
					break;
				case EWindowViewMode.RightUpper:
					liveGraphModels = AppModel.Graphs.Values.Where(c => c.GraphLocation == EWindowViewMode.RightUpper).ToList();
					break;
				case EWindowViewMode.LeftLower:
					liveGraphModels = AppModel.Graphs.Values.Where(c => c.GraphLocation == EWindowViewMode.LeftLower).ToList();
					break;
				case EWindowViewMode.RightLower:
					liveGraphModels = AppModel.Graphs.Values.Where(c => c.GraphLocation == EWindowViewMode.RightLower).ToList();
					break;
				case EWindowViewMode.LeftUpperAndRightUpper:
					liveGraphModels = AppModel.Graphs.Values
						.Where(c => c.GraphLocation == EWindowViewMode.LeftUpper || c.GraphLocation == EWindowViewMode.RightUpper)
						.ToList();
					break;
				case EWindowViewMode.LeftUpperAndLeftLower:
					liveGraphModels = AppModel.Graphs.Values
						.Where(c => c.GraphLocation == EWindowViewMode.LeftUpper || c.GraphLocation == EWindowViewMode.LeftLower)
						.ToList();
					break;
				case EWindowViewMode.AllFour:
					liveGraphModels = AppModel.Graphs.Values.ToList();
					break;
				default:
					liveGraphModels = AppModel.Graphs.Values.ToList();
					break;
			}

			// A graph without a trade box is preferred; when all have one, the graph with the
			// smallest InitTime is reused. Example: in LeftUpperAndLeftLower, with LeftUpper
			// holding a trade box and LeftLower empty, LeftLower is chosen.
			var graphAssigned = liveGraphModels.FirstOrDefault(x => x.TradeBox == null);
			if (graphAssigned == null)
			{
				var minDateTime = liveGraphModels.Min(x => x.InitTime);
				graphAssigned = liveGraphModels.FirstOrDefault(c => c.InitTime == minDateTime) ?? liveGraphModels.First();
			}

			// An existing trade box for the option instance wins; only when none exists and both
			// an asset name and a type are given is a preferred one looked up, with
			// AppModel.UsedOptionInstances passed along.
			var tradeBox = Services.Data.GetTradeBoxRepository().Items.FirstOrDefault(x => x.OptionInstanceID == optionInstanceID);

			// skip this code if assigned tradeboxes exist.
			if ( tradeBox == null && !string.IsNullOrEmpty( assetName ) && tradeBoxType.HasValue)
			{
				tradeBox = ((TradeBoxRepository)Services.Data.GetTradeBoxRepository()).GetPreferredTradeBox(tradeBoxType.Value, assetName, AppModel.UsedOptionInstances);		
			}
			// When no trade box is found, the chosen graph keeps its current one.
			if (tradeBox != null) graphAssigned.TradeBox = tradeBox;
		}

		public static void ApplyModulusFixes( Window mainWindow )
		{
			// the following action should be activated on parent form focusing.
			Application.Current.Activated += (sender, args) =>
			{
				for (int i = Application.Current.Windows.Count, j = 2; j < i; j++)
				{
					Window ow = Application.Current.Windows[j];
					if (ow is IndicatorDialog)
					{
						ow.Focus();
					}
				}
			};

			// modulus fe indicator dialogs are loaded async, so
			mainWindow.Deactivated += (sender, args) =>
			{
				// this code is for fixing the modulus error.
				for ( int i = Application.Current.Windows.Count, j = 2; j < i; j++ )
				{
					Window ow = Application.Current.Windows[j];
					if ( ow is IndicatorDialog && !indicatorDialogs.Contains( ow ) )
					{
						indicatorDialogs.Add( ow );
						ow.Closing += IndicatorDialogClosing;
						ow.KeyDown += IndicatorDialogKeyDown;

						// Hide window's close button:
						InteropHelper.HideWindowCloseButton( ow );
					}
				}
			};
		}

		private static void IndicatorDialogKeyDown( object sender, KeyEventArgs e )
		{
			// Alt+F4 reaches WPF as Key.System with SystemKey F4; marking it handled keeps the
			// keyboard from closing the dialog.
			if ( e.Key == Key.System && e.SystemKey == Key.F4 )
			{
				e.Handled = true;
			}
		}

		private static void IndicatorDialogClosing( object sender, CancelEventArgs e )
		{
			// Untracks and unhooks the dialog so the static list and its handlers do not keep a
			// closed window.
			var dialog = ( Window )sender;
			indicatorDialogs.Remove( dialog );
			dialog.Closing -= IndicatorDialogClosing;
			dialog.KeyDown -= IndicatorDialogKeyDown;
		}

		/// <summary>
		/// Завершение сессии: выход пользователя на сервере, остановка всех сервисов и закрытие текущей сессии.
		/// Выход выполняется в отдельном потоке, Main-поток ожидает его не дольше 5 секунд.
		/// </summary>
		public static void Dispose()
		{
			// Logout runs on a pool thread while the services stop on this one.
			Task logoutTask = Task.Factory.StartNew(Logout);

			Services.StopServices();

			// Waits at most 5000 ms, then ends the session even if logout is still running. Logout
			// catches its own exceptions, so a failed logout does not make this wait throw.
			logoutTask.Wait(5000);

			ApplicationContext.Current.EndSession();
		}

		private static void Logout()
		{
			try
			{
				// Failures, including a failed resolve, are logged and swallowed, so Dispose
				// carries on.
				var connector = IoC.Resolve<IServicesConnector>();
				connector.Logout(ApplicationContext.Current.Session.UserIdentification);
			}
			catch (Exception e)
			{
				Log.DefaultLogger.LogError("Failed to logout", e);
			}
		}

		#endregion

		#region Maintenance, Normal Modes

		private static void HideAllOpenedWindows()
		{
			// Hides every application window, the main one included, without closing any.
			foreach (Window win in Application.Current.Windows)
			{
				win.Visibility = Visibility.Hidden;
			}
		}

		public static void StartNormalMode()
		{
			// Runs later on the UI thread; the check runs there too, so it sees the mode as of
			// that moment.
			Application.Current.Dispatcher.BeginInvoke((Action)(() =>
			{
				if (!CanStartNormalMode()) return;

				HideAllOpenedWindows();

				MainWindow mainWin = IoC.Resolve<MainWindow>();

				mainWin.Show();

				ApplicationContext.Current.Settings.MaintenanceMode = MaintenanceMode.Normal;
			}));
		}

		private static bool CanStartNormalMode()
		{
			MainWindow mainWin = IoC.Resolve<MainWindow>();
			// Normal mode starts only from InMaintenance, with a resolved main window and
			// Lightstreamer reported on.
			return ApplicationContext.Current.Settings.MaintenanceMode == MaintenanceMode.InMaintenance 
				&& mainWin != null 
				&& ApplicationContext.Current.Settings.LightstreamerIsOn;
		}

		public static void StartMaintenanceMode(object sender, object args)
		{
			// CurrentTime is text parsed with DateTime.Parse. A weekend time shows the
			// market-closed window; any other time, or a null CurrentTime, shows the maintenance
			// window. Both branches set InMaintenance only once the UI thread runs them.
			if (AppModel.CurrentTime != null && DateTime.Parse(AppModel.CurrentTime).IsWeekendTime())
			{
				Application.Current.Dispatcher.BeginInvoke((Action)(() =>
				{
					HideAllOpenedWindows();

					MarketIsClosedWindow win = IoC.Resolve<MarketIsClosedWindow>();
					win.Show();

					ApplicationContext.Current.Settings.MaintenanceMode = MaintenanceMode.InMaintenance;
				}));
			}
			else
			{
				Application.Current.Dispatcher.BeginInvoke((Action)(() =>
				{
					HideAllOpenedWindows();

					MaintenanceModeWindow win = IoC.Resolve<MaintenanceModeWindow>();
					win.Show();
					
					ApplicationContext.Current.Settings.MaintenanceMode = MaintenanceMode.InMaintenance;
				}));
			}
		}

		private static void StartConnectionLostMode()
		{
			// The mode is checked and set on the calling thread before dispatching. A second lost
			// event, or one arriving during maintenance, therefore shows no second window.
			if (ApplicationContext.Current.Settings.MaintenanceMode == MaintenanceMode.InMaintenance) return;
			ApplicationContext.Current.Settings.MaintenanceMode = MaintenanceMode.InMaintenance;

			Application.Current.Dispatcher.BeginInvoke((Action)(() =>
			{
				NoConnectionWindow noConnectionWindow = IoC.Resolve<NoConnectionWindow>();
				noConnectionWindow.Owner = IoC.Resolve<MainWindow>();
				noConnectionWindow.WindowStyle = WindowStyle.None;
				noConnectionWindow.ResizeMode = ResizeMode.NoResize;
				noConnectionWindow.ShowWindow();

				// Read after ShowWindow returns; when the view model asks to exit, the main window
				// is closed.
				if (((ConnectionLostViewModel)noConnectionWindow.DataContext).ExitApplication)
					IoC.Resolve<MainWindow>().Close();

			}));
		}

		private void StartConnectionEstablishedMode()
		{
			// Mirrors the lost-connection guard: only a change away from maintenance hides the
			// window, stops the retry timer and collapses the progress bar.
			if (ApplicationContext.Current.Settings.MaintenanceMode == MaintenanceMode.Normal) return;

			ApplicationContext.Current.Settings.MaintenanceMode = MaintenanceMode.Normal;

			Application.Current.Dispatcher.BeginInvoke((Action)(() =>
			{
				NoConnectionWindow noConnectionWindow = IoC.Resolve<NoConnectionWindow>();
				noConnectionWindow.HideWindow();
				((ConnectionLostViewModel)noConnectionWindow.DataContext).RetryToConnectTimer.Stop();
				noConnectionWindow.ReconnectProgressBar.Visibility = Visibility.Collapsed;
			}));
		}

		#endregion

		#region IEventSubscriber implementation

		public void OnEventHandler(ConnectionLostEvent e)
		{
			// IsConnected is updated before the mode switch, whatever the current mode.
			AppModel.IsConnected = false;
			StartConnectionLostMode();
		}

		public void OnEventHandler(ConnectionEstablishedEvent e)
		{
			AppModel.IsConnected = true;
			StartConnectionEstablishedMode();
		}

		#endregion
	}
}
