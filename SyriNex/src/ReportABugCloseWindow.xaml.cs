using System;
using System.Windows;
using CA.Framework;
using WPFLocalizeExtension.Providers;

namespace SyriNex
{
    /// <summary>
    /// The last window of a bug report: says the report has been received, over the main window.
    /// </summary>
    public partial class ReportABugCloseWindow : Window
    {
        public ReportABugCloseWindow()
        {
            InitializeComponent();
            Owner = IoC.Resolve<MainWindow>();

            var translations = ApplicationContext.Current.Settings.Translations;
            try
            {
                ResxLocalizationProvider.SetDefaultDictionary(this, translations + "StringResources");
            }
            catch (Exception)
            {
                Log.DefaultLogger.LogError("Missing resources for translations: " + translations);
            }
        }

        private void CloseButtonClickEvent(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
