using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Model;
using SyriNex.Models;
using SyriNex.Properties;
using SyriNex.ViewModels;
using WPFLocalizeExtension.Engine;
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
        /// on to the plug-ins.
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
