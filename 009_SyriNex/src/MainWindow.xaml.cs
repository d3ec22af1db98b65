using System;
using System.Collections.Generic;
using System.ComponentModel;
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
using WPFLocalizeExtension.Providers;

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

        public void BindChartsModel(List<GraphModel> chartModels)
        {
            ChartModels = chartModels;
        }

        public void SetConfigData(ProviderConfigurationData configData)
        {
            ConfigData = configData;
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
