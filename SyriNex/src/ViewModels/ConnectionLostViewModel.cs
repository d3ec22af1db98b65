/*
 * Backs the connection-lost window. Retry publishes a reconnect command through the event system,
 * shows the window's progress bar and starts a timer. On each tick, every ConectionLostRetryDelay
 * seconds, the timer publishes the command again and clears ExitApplication. Finish sets
 * ExitApplication, closes the window and shuts the application down.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using EventAggregator;
using EventAggregator.Commands;
using SyriNex.Commands;
using SyriNex.Properties;

namespace SyriNex.ViewModels
{
   public class ConnectionLostViewModel {
      private bool exitApplication;

      public ICommand RetryToConnectCommand { get; set; }

      public ICommand FinishTradingCommand { get; set; }

      public DispatcherTimer RetryToConnectTimer;

      public ConnectionLostViewModel() {
         RetryToConnectCommand = new DelegateCommand(RetryToConnect, true);
         FinishTradingCommand = new DelegateCommand(FinishTrading, true);

         RetryToConnectTimer = new DispatcherTimer
         {
            Interval = TimeSpan.FromSeconds(ApplicationContext.Current.Settings.ConectionLostRetryDelay)
         };

         RetryToConnectTimer.Tick += (sender, args) =>
         {
            ExitApplication = false;
            EventSystem.Current.PublishEvent(new RetryConnectToLightstreamerCommand());
         };
      }

      public bool ExitApplication {
         get { return exitApplication; }
         set { exitApplication = value; }
      }

      public void RetryToConnect(object window)
      {
         EventSystem.Current.PublishEvent(new RetryConnectToLightstreamerCommand());
         ((NoConnectionWindow) window).ReconnectProgressBar.Visibility = Visibility.Visible;
         // A DispatcherTimer runs its Tick handler on the dispatcher thread that created it, so
         // the repeated publishes come from the UI thread.
         RetryToConnectTimer.Start();
      }

      public void FinishTrading(object window)
      {
            ExitApplication = true;
            ((Window)window).Close();
            Application.Current.Shutdown();
      }
   }
}
