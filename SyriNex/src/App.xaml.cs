/*
 * Loads the application's services when the App object is created and stores the per-user
 * configuration file path in the user settings. On startup it replaces the generic resource
 * dictionary with one named after the configured operator.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using SyriNex.BusinessLogic;

namespace SyriNex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            Startup += App_Startup;

            AppController.Build();
            AppController.Services.UserSettings.Graph.UserSettingsPath = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            var defaultDictionary = new ResourceDictionary();

            try
            {
                // For an OperatorName of X this points to Resources/Specific/XDictionary.xaml. If
                // that file can't be loaded, setting Source throws before anything is removed, so
                // the generic dictionary stays in place and only a warning is logged.
                defaultDictionary.Source = new Uri(string.Format("Resources/Specific/{0}Dictionary.xaml", ApplicationContext.Current.Settings.OperatorName), UriKind.Relative);

                var defaultDictionaryUri = new Uri("/SyriNex;component/Resources/Specific/DefaultDictionary.xaml", UriKind.Relative);
                var genericDictionary = Current.Resources.MergedDictionaries.FirstOrDefault(dictionary => dictionary.Source == defaultDictionaryUri);

                Current.Resources.MergedDictionaries.Remove(genericDictionary);
                Current.Resources.MergedDictionaries.Add(defaultDictionary);
            }
            catch (Exception)
            {
               Log.DefaultLogger.Warn("No specific dictionary identified");
            }
        }
    }
}
