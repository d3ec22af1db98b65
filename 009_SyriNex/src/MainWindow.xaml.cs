using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Model;
using SyriNex.Controls;
using SyriNex.Models;
using SyriNex.Properties;
using SyriNex.ViewModels;
using WPFLocalizeExtension.Providers;

namespace SyriNex
{
    /// <summary>
    /// The trading window of a session: the graphs in ChartsGrid, the trade boxes in
    /// TradeBoxesPanel and the plug-in views in LeftSidePanel. Closing it ends the session and the
    /// program.
    /// </summary>
    public partial class MainWindow : Window
    {
        private EWindowViewMode viewModeBeforeMaximized = EWindowViewMode.AllFour;

        public MainWindow()
        {
            InitializeComponent();

            Title = ApplicationContext.Current.Settings.WindowsTitle;
            ResxLocalizationProvider.SetDefaultDictionary(this, string.Format("{0}StringResources", ApplicationContext.Current.Settings.Translations));
        }

        /// <summary>
        /// The session's graphs, in tile order.
        /// </summary>
        public List<GraphModel> ChartModels { get; private set; }

        /// <summary>
        /// The provider's configuration of the session (candle widths and the like).
        /// </summary>
        public ProviderConfigurationData ConfigData { get; private set; }

        /// <summary>
        /// Called once the session has started: one GraphControl per graph, placed at its
        /// position in a two by two ChartsGrid, and the trade boxes in TradeBoxesPanel.
        /// </summary>
        public void BindChartsModel(List<GraphModel> chartModels)
        {
            ChartModels = chartModels;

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
            ConfigData = configData;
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
