/*
 * A window that offers to go live or continue the demo, with its resource dictionary chosen by the
 * translations setting; a missing dictionary is logged instead of stopping the window.
 */
using System;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace SyriNex
{
    /// <summary>
    /// Interaction logic for GoLiveWindow.xaml
    /// </summary>
    public partial class GoLiveWindow : Window
    {
        public GoLiveWindow()
        {
            InitializeComponent();
            var translations = ApplicationContext.Current.Settings.Translations;
            try
            {
                // The dictionary name is the setting plus "StringResources", so "de" gives
                // "deStringResources".
                ResxLocalizationProvider.SetDefaultDictionary(
                    this,
                    string.Format("{0}StringResources", translations));
            }
            catch (Exception)
            {
                Log.DefaultLogger.LogError(
                    string.Format("Missing resources for translations: {0}", translations));
            }
        }

        private void GoLive_OnClick(object sender, RoutedEventArgs e)
        {
            // The window closes before AppController.GoLive runs.
            Close();
            AppController.GoLive();
        }

        private void ContinueDemo_OnClick(object sender, RoutedEventArgs e)
        {
            // Continuing the demo only closes the window.
            Close();
        }


    }
}
