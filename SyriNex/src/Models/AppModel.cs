using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using CA.Framework;
using Model;
using Model.Responses;

namespace SyriNex.Models
{
    /// <summary>
    /// The state of the main window: the four graphs, which of them are shown, the server clock,
    /// the live feed's connection and the language; in a demo session it also invites the user to
    /// go live now and then.
    /// </summary>
    public class AppModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The graph positions in the order the tiles are numbered and walked through.
        /// </summary>
        private static readonly EWindowViewMode[] GraphPositions =
        {
            EWindowViewMode.LeftUpper, EWindowViewMode.RightUpper, EWindowViewMode.LeftLower, EWindowViewMode.RightLower
        };

        private string currentTime;
        private bool isConnected;
        private EWindowViewMode currentViewMode;
        private DispatcherTimer goLiveTimer;
        private GoLiveWindow goLiveWindow;

        public AppModel()
        {
            var graphsSettings = AppController.Services.UserSettings.Graph;

            Graphs = GraphPositions.ToDictionary(x => x, x => new GraphModel(x, graphsSettings.GetSettings(x)));
            currentViewMode = graphsSettings.GraphsMode;
            CurrentLanguage = ApplicationContext.Current.Settings.DefaultLanguage;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when CurrentViewMode changes.
        /// </summary>
        public event EventHandler GraphModeChanged;

        public IDictionary<EWindowViewMode, GraphModel> Graphs { get; private set; }

        /// <summary>
        /// The server's time of day, "HH:mm:ss"; null until the clock has been synchronized.
        /// </summary>
        public string CurrentTime
        {
            get { return currentTime; }
            set
            {
                currentTime = value;
                RaisePropertyChanged("CurrentTime");
            }
        }

        /// <summary>
        /// Whether the live feed is connected, as its last connection event told.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                RaisePropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Which graphs are shown; kept in the user's settings.
        /// </summary>
        public EWindowViewMode CurrentViewMode
        {
            get { return currentViewMode; }
            set
            {
                currentViewMode = value;
                AppController.Services.UserSettings.Graph.GraphsMode = value;
                RaisePropertyChanged("CurrentViewMode");

                var handler = GraphModeChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The culture name of the program's language, e.g. "en-GB".
        /// </summary>
        public string CurrentLanguage { get; set; }

        /// <summary>
        /// The option instances shown in the graphs.
        /// </summary>
        public IEnumerable<int> UsedOptionInstances
        {
            get { return Graphs.Values.Where(x => x.TradeBox != null).Select(x => x.OptionInstanceId).ToList(); }
        }

        /// <summary>
        /// In a demo session with a popup interval, shows the go-live invitation every interval.
        /// </summary>
        public void StartSession(LoginResponse loginResponse)
        {
            StopGoLiveTimer();

            var interval = ApplicationContext.Current.Settings.DemoPopupIntervalMinutes;
            if (!ApplicationContext.Current.Session.IsDemo || interval <= 0)
            {
                return;
            }

            goLiveTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(interval) };
            goLiveTimer.Tick += (sender, args) => ShowGoLiveWindow();
            goLiveTimer.Start();
        }

        public void StopGoLiveTimer()
        {
            if (goLiveTimer != null)
            {
                goLiveTimer.Stop();
                goLiveTimer = null;
            }
        }

        /// <summary>
        /// Shows the graph at the first position after the given one (in tile order, wrapping
        /// round) that has a trade box; nothing changes when no other graph has one.
        /// </summary>
        public void SwitchToNextOpenGraph(EWindowViewMode graphLocation)
        {
            var start = Array.IndexOf(GraphPositions, graphLocation);
            for (var i = 1; i < GraphPositions.Length; i++)
            {
                var position = GraphPositions[(start + i + GraphPositions.Length) % GraphPositions.Length];
                if (Graphs[position].TradeBox != null)
                {
                    CurrentViewMode = position;
                    return;
                }
            }
        }

        private void ShowGoLiveWindow()
        {
            // One invitation at a time: a tick while it is still open shows no second one.
            if (goLiveWindow != null && goLiveWindow.IsVisible)
            {
                return;
            }

            goLiveWindow = new GoLiveWindow();
            var mainWindow = IoC.Resolve<MainWindow>();
            if (mainWindow.IsVisible)
            {
                goLiveWindow.Owner = mainWindow;
            }

            goLiveWindow.Show();
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
