using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Model;
using SyriNex.Controls;
using SyriNex.Models;
using SyriNex.Properties;
using SyriNex.ViewModels;
using WPFLocalizeExtension.Engine;

namespace SyriNex
{
    /// <summary>
    /// The trading window of a session: the graphs in ChartsGrid, the trade boxes in
    /// TradeBoxesPanel and the plug-in views in LeftSidePanel; the open trades, which can be sold,
    /// and the signals at the bottom; a bug report from the menu. Closing it ends the session and
    /// the program.
    /// </summary>
    public partial class MainWindow : Window
    {
        private EWindowViewMode viewModeBeforeMaximized = EWindowViewMode.AllFour;

        public MainWindow()
        {
            InitializeComponent();

            Title = ApplicationContext.Current.Settings.WindowsTitle;
            Utils.Localization.SetDefaultDictionary(this);
        }

        /// <summary>
        /// Called once the session has started: one GraphControl per graph, placed at its
        /// position in a two by two ChartsGrid, and the trade boxes in TradeBoxesPanel.
        /// </summary>
        public void BindChartsModel(List<GraphModel> chartModels)
        {
            ChartsGrid.Children.Clear();
            ChartsGrid.RowDefinitions.Clear();
            ChartsGrid.ColumnDefinitions.Clear();
            for (var i = 0; i < 2; i++)
            {
                ChartsGrid.RowDefinitions.Add(new RowDefinition());
                ChartsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            foreach (var chartModel in chartModels)
            {
                var location = chartModel.GraphLocation;
                var graph = new GraphControl { Model = chartModel };
                Grid.SetRow(graph, location == EWindowViewMode.LeftLower || location == EWindowViewMode.RightLower ? 1 : 0);
                Grid.SetColumn(graph, location == EWindowViewMode.RightUpper || location == EWindowViewMode.RightLower ? 1 : 0);
                graph.OnMaximizeChange += Graph_OnMaximizeChange;
                ChartsGrid.Children.Add(graph);
            }

            TradeBoxesPanel.Content = new TradeBoxesControl { Width = 260 };

            AppController.AppModel.GraphModeChanged -= AppModel_OnGraphModeChanged;
            AppController.AppModel.GraphModeChanged += AppModel_OnGraphModeChanged;
            ShowViewMode();
        }

        public void SetConfigData(ProviderConfigurationData configData)
        {
            foreach (var graph in ChartsGrid.Children.OfType<GraphControl>())
            {
                graph.InitCandlesProperties(configData.IsCandlesHistoryFetchEnabled, configData.CandleWidths, configData.DefaultCandleWidth, configData.NumberOfCandlesOnGraph);
            }
        }

        private void AppModel_OnGraphModeChanged(object sender, EventArgs e)
        {
            ShowViewMode();
        }

        /// <summary>
        /// Shows the graphs of the current view mode, whose digits name their positions (1 left
        /// upper, 2 left lower, 3 right upper, 4 right lower: 13 is the two upper ones); a row or
        /// column without a shown graph takes no room. Only a graph shown alone is maximized.
        /// </summary>
        private void ShowViewMode()
        {
            var viewMode = AppController.AppModel.CurrentViewMode;
            var positions = ((int)viewMode).ToString(CultureInfo.InvariantCulture);
            var graphs = ChartsGrid.Children.OfType<GraphControl>().ToList();
            foreach (var graph in graphs)
            {
                var location = graph.Model.GraphLocation;
                graph.Visibility = positions.Contains(((int)location).ToString(CultureInfo.InvariantCulture)) ? Visibility.Visible : Visibility.Collapsed;
                graph.Model.IsMaximized = viewMode == location;
            }

            for (var i = 0; i < 2; i++)
            {
                ChartsGrid.RowDefinitions[i].Height = graphs.Any(x => x.Visibility == Visibility.Visible && Grid.GetRow(x) == i) ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
                ChartsGrid.ColumnDefinitions[i].Width = graphs.Any(x => x.Visibility == Visibility.Visible && Grid.GetColumn(x) == i) ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            }
        }

        /// <summary>
        /// A graph's maximize button: a maximized graph gives way to the view shown before it, any
        /// other graph is shown alone.
        /// </summary>
        private void Graph_OnMaximizeChange(EWindowViewMode graphLocation, bool isMaximized)
        {
            var appModel = AppController.AppModel;
            if (isMaximized)
            {
                appModel.CurrentViewMode = viewModeBeforeMaximized;
                return;
            }

            if (!appModel.CurrentViewMode.IsFocusedOnACertainGraph())
            {
                viewModeBeforeMaximized = appModel.CurrentViewMode;
            }

            appModel.CurrentViewMode = graphLocation;
        }

        /// <summary>
        /// Shows the left-side view of each plug-in the session loaded, and passes culture changes
        /// on to the plug-ins. Lists the session's open trades and hosts its signals.
        /// </summary>
        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            foreach (var plugin in AppController.Services.Plugins.GetPlugins())
            {
                var view = plugin.GetLeftSideView();
                if (view != null)
                {
                    LeftSidePanel.Items.Add(new TabItem { Header = plugin.GetCustomData("DisplayName"), Content = view });
                }
            }

            LocalizeDictionary.Instance.PropertyChanged += (s, args) =>
            {
                if (args.PropertyName == "Culture")
                {
                    foreach (var plugin in AppController.Services.Plugins.GetPlugins())
                    {
                        plugin.ChangeCulture(LocalizeDictionary.Instance.Culture.Name);
                    }
                }
            };

            foreach (var column in ApplicationContext.Current.Settings.TradeActionTableColumnsToDisplay)
            {
                OpenTradesGrid.Columns.Add(new DataGridTextColumn { Header = Utils.Localization.GetUIString(column), Binding = new Binding(column) });
            }

            var openTrades = new ListCollectionView(AppController.Services.Data.GetTradeActionRepository().Items)
            {
                Filter = tradeAction => ((TradeActionBasic)tradeAction).Status == ETradeOpenStatus.Opened,
                IsLiveFiltering = true
            };
            openTrades.LiveFilteringProperties.Add("Status");
            OpenTradesGrid.ItemsSource = openTrades;

            var signals = new SignalsControl();
            signals.OnButtonSelectPressed += LoadSignalAsset;
            SignalsPanel.Content = signals;
        }

        /// <summary>
        /// Default mode confirms a sell in its popup; in one-click mode the popup sells at once.
        /// </summary>
        private void SellButton_OnClick(object sender, RoutedEventArgs e)
        {
            var sellPopup = new SellPopupWindow((TradeActionBasic)((FrameworkElement)sender).DataContext) { Owner = this };
            sellPopup.Show();

            if (ApplicationContext.Current.Settings.SellMode == SellMode.OneClick)
            {
                sellPopup.SellButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        /// <summary>
        /// Shows the signal's asset in a graph: the open trade box of that asset whose expiry is
        /// nearest the signal's. False when the asset has none.
        /// </summary>
        private bool LoadSignalAsset(string assetName, DateTime expirationTime)
        {
            var tradeBox = AppController.Services.Data.GetTradeBoxRepository().Items
                .Where(x => x.AssetName == assetName && x.OptionStatus == EOptionStatus.Opened)
                .OrderBy(x => Math.Abs((x.ExpirationTime - expirationTime).Ticks))
                .FirstOrDefault();
            if (tradeBox == null)
            {
                return false;
            }

            AppController.LoadOptionIntance(tradeBox.OptionInstanceID);
            return true;
        }

        private void ReportIssue_OnClick(object sender, RoutedEventArgs e)
        {
            new ReportABugMainWindow().Show();
        }

        /// <summary>
        /// In normal mode the user is asked first, unless they chose not to be; after a lost
        /// connection or in maintenance they have already chosen to finish.
        /// </summary>
        private void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            if (ApplicationContext.Current.Settings.MaintenanceMode != MaintenanceMode.Normal || !Settings.Default.ShowDialogBoxBeforeClosingApplication)
            {
                return;
            }

            var question = new DialogView();
            new CloseConfirmationWindow(question) { Owner = this }.ShowDialog();
            e.Cancel = !question.ExitApplication;
        }

        private void MainWindow_OnClosed(object sender, EventArgs e)
        {
            if (ApplicationContext.Current.Session != null)
            {
                AppController.Dispose();
            }

            Settings.Default.Save();
            Application.Current.Shutdown();
        }
    }
}
