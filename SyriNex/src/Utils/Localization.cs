using System;
using System.Windows;
using WPFLocalizeExtension.Extensions;
using WPFLocalizeExtension.Providers;

namespace SyriNex.Utils
{
    public static class Localization
    {
        /// <summary>
        /// Looks up a key in the "SyriNex" assembly's dictionary named by the Translations
        /// setting plus "StringResources". On any lookup failure the key itself is returned, so
        /// callers never get null from the catch path.
        /// </summary>
        public static string GetUIString(string key)
        {
            try
            {
                var localizedString  = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("SyriNex",
                                       ApplicationContext.Current.Settings.Translations + "StringResources",
                                       key, WPFLocalizeExtension.Engine.LocalizeDictionary.CurrentCulture);
                return localizedString.ToString();
                
            }
            catch (Exception)
            {
                Log.DefaultLogger.Warn(String.Format("Cannot find '{0}' translations for string '{1}'", WPFLocalizeExtension.Engine.LocalizeDictionary.CurrentCulture, key));
                return key;
            }
        }

        /// <summary>
        /// Sets the window's default dictionary to the Translations setting followed by
        /// "StringResources". If it cannot be set, the error is only logged and the window still
        /// opens.
        /// </summary>
        public static void SetDefaultDictionary(DependencyObject window)
        {
            string translationsName = ApplicationContext.Current.Settings.Translations;
            try
            {
                ResxLocalizationProvider.SetDefaultDictionary(window, string.Format("{0}StringResources", translationsName));
            }
            catch (Exception)
            {
                Log.DefaultLogger.LogError(string.Format("Missing resources for translations: {0}", translationsName));
            }
        }

        public static T GetLocalizedValue<T>(string key)
        {
           // The resource prefix comes from the calling assembly, so the result depends on which
           // assembly makes the call.
           return LocExtension.GetLocalizedValue<T>(System.Reflection.Assembly.GetCallingAssembly().GetName().Name + ":Resources:" + key, null, null);
        }
    }
}
