// Stand-in for WPFLocalizeExtension's ResxLocalizationProvider: the default dictionary and
// assembly that the localized values of a window read their keys from.
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Providers
{
    /// <summary>
    /// DefaultDictionary and DefaultAssembly are inherited down the element tree from where they
    /// are set. The values set last also serve elements outside any tree (resources).
    /// </summary>
    public static class ResxLocalizationProvider
    {
        public static readonly DependencyProperty DefaultDictionaryProperty = DependencyProperty.RegisterAttached(
            "DefaultDictionary", typeof(string), typeof(ResxLocalizationProvider),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnDefaultChanged));

        public static readonly DependencyProperty DefaultAssemblyProperty = DependencyProperty.RegisterAttached(
            "DefaultAssembly", typeof(string), typeof(ResxLocalizationProvider),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnDefaultChanged));

        internal static string LastDictionary { get; private set; }

        internal static string LastAssembly { get; private set; }

        public static void SetDefaultDictionary(DependencyObject obj, string value)
        {
            obj.SetValue(DefaultDictionaryProperty, value);
        }

        public static string GetDefaultDictionary(DependencyObject obj)
        {
            return (string)obj.GetValue(DefaultDictionaryProperty) ?? LastDictionary;
        }

        public static void SetDefaultAssembly(DependencyObject obj, string value)
        {
            obj.SetValue(DefaultAssemblyProperty, value);
        }

        public static string GetDefaultAssembly(DependencyObject obj)
        {
            return (string)obj.GetValue(DefaultAssemblyProperty) ?? LastAssembly;
        }

        private static void OnDefaultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Inheritance raises this for every descendant too; only the element it was set on
            // records the value and refreshes the localized values.
            if (DependencyPropertyHelper.GetValueSource(d, e.Property).BaseValueSource != BaseValueSource.Local)
            {
                return;
            }

            if (e.Property == DefaultDictionaryProperty)
            {
                LastDictionary = (string)e.NewValue;
            }
            else
            {
                LastAssembly = (string)e.NewValue;
            }

            LocalizeDictionary.Instance.RefreshListeners();
        }
    }
}
