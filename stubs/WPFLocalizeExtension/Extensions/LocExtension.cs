// Stand-in for WPFLocalizeExtension's {lex:Loc} markup extension: binds a property to the value
// of a key in the default dictionary of the element's window.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Extensions
{
    /// <summary>
    /// {lex:Loc Key} gives the key's value from the default dictionary and assembly of the target
    /// element (see ResxLocalizationProvider), or the key itself when there is none. The value
    /// follows later changes of the culture and of the default dictionary.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class LocExtension : MarkupExtension
    {
        public LocExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            var targetObject = target == null ? null : target.TargetObject as DependencyObject;
            var targetProperty = target == null ? null : target.TargetProperty as DependencyProperty;

            if (targetObject == null || targetProperty == null)
            {
                // In a template the target is not an element yet: WPF asks again for each copy.
                if (target != null && target.TargetObject != null && !(target.TargetObject is DependencyObject) && target.TargetObject.GetType().Name == "SharedDp")
                {
                    return this;
                }

                return Lookup(null, Key) ?? Key;
            }

            var value = new LocalizedValue(targetObject, Key);
            var binding = new Binding("Value") { Source = value, Mode = BindingMode.OneWay };
            return binding.ProvideValue(serviceProvider);
        }

        /// <summary>
        /// A key of the form "Assembly:Dictionary:Key" read from that dictionary and converted to
        /// T; the default of T when it is missing or does not convert.
        /// </summary>
        public static T GetLocalizedValue<T>(string key, DependencyObject target, DependencyProperty property)
        {
            var parts = (key ?? string.Empty).Split(':');
            object value = parts.Length == 3
                ? LocalizeDictionary.Instance.GetLocalizedObject(parts[0], parts[1], parts[2], LocalizeDictionary.CurrentCulture)
                : Lookup(target, key);

            if (value is T)
            {
                return (T)value;
            }

            var converter = TypeDescriptor.GetConverter(typeof(T));
            if (value is string && converter.CanConvertFrom(typeof(string)))
            {
                try
                {
                    return (T)converter.ConvertFromInvariantString((string)value);
                }
                catch (Exception)
                {
                }
            }

            return default(T);
        }

        /// <summary>
        /// The key's value in the default dictionary seen from the element (or the ones set last).
        /// </summary>
        internal static object Lookup(DependencyObject element, string key)
        {
            var assembly = element == null ? ResxLocalizationProvider.LastAssembly : ResxLocalizationProvider.GetDefaultAssembly(element);
            var dictionary = element == null ? ResxLocalizationProvider.LastDictionary : ResxLocalizationProvider.GetDefaultDictionary(element);
            return LocalizeDictionary.Instance.GetLocalizedObject(assembly, dictionary, key, LocalizeDictionary.CurrentCulture);
        }

        /// <summary>
        /// The bound source of one {lex:Loc}: looks the key up for its element.
        /// </summary>
        private sealed class LocalizedValue : INotifyPropertyChanged, ILocalizedValueListener
        {
            private readonly WeakReference element;
            private readonly string key;

            public LocalizedValue(DependencyObject element, string key)
            {
                this.element = new WeakReference(element);
                this.key = key;
                LocalizeDictionary.Instance.AddListener(this);
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public object Value
            {
                get { return Lookup(element.Target as DependencyObject, key) ?? key; }
            }

            public void Refresh()
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Value"));
                }
            }
        }
    }
}
