using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Model;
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
