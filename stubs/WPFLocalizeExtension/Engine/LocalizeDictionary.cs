// Stand-in for WPFLocalizeExtension's LocalizeDictionary: the current culture, and lookups of a
// key in a .resources dictionary embedded in an assembly.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Holds the culture that every lookup uses and finds a key in the resources of an assembly.
    /// A dictionary "X" is the embedded resource named "X.resources" or ending in ".X.resources";
    /// a value that is not found is null. Changing the culture refreshes every localized value.
    /// </summary>
    public sealed class LocalizeDictionary : INotifyPropertyChanged
    {
        public static readonly DependencyProperty DesignCultureProperty = DependencyProperty.RegisterAttached(
            "DesignCulture", typeof(string), typeof(LocalizeDictionary), new PropertyMetadata(null));

        private static readonly LocalizeDictionary instance = new LocalizeDictionary();

        private readonly Dictionary<string, ResourceManager> managers = new Dictionary<string, ResourceManager>();
        private readonly List<WeakReference> listeners = new List<WeakReference>();
        private readonly object syncObj = new object();
        private CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

        private LocalizeDictionary()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static LocalizeDictionary Instance
        {
            get { return instance; }
        }

        public static CultureInfo CurrentCulture
        {
            get { return instance.Culture; }
        }

        public CultureInfo Culture
        {
            get { return culture; }
            set
            {
                if (value == null || Equals(value, culture))
                {
                    return;
                }

                culture = value;
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Culture"));
                }

                RefreshListeners();
            }
        }

        public static void SetDesignCulture(DependencyObject obj, string value)
        {
            obj.SetValue(DesignCultureProperty, value);
        }

        /// <summary>
        /// The value of the key in the dictionary of the named assembly for the culture, or null
        /// when the assembly, the dictionary or the key is missing.
        /// </summary>
        public object GetLocalizedObject(string assemblyName, string dictionaryName, string key, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            var manager = GetResourceManager(assemblyName, dictionaryName);
            return manager == null ? null : manager.GetObject(key, cultureInfo ?? culture);
        }

        internal void AddListener(ILocalizedValueListener listener)
        {
            lock (syncObj)
            {
                listeners.RemoveAll(x => !x.IsAlive);
                listeners.Add(new WeakReference(listener));
            }
        }

        /// <summary>
        /// Tells every living localized value to look its key up again.
        /// </summary>
        internal void RefreshListeners()
        {
            List<ILocalizedValueListener> alive;
            lock (syncObj)
            {
                listeners.RemoveAll(x => !x.IsAlive);
                alive = listeners.Select(x => x.Target as ILocalizedValueListener).Where(x => x != null).ToList();
            }

            foreach (var listener in alive)
            {
                listener.Refresh();
            }
        }

        private ResourceManager GetResourceManager(string assemblyName, string dictionaryName)
        {
            if (string.IsNullOrEmpty(assemblyName) || dictionaryName == null)
            {
                return null;
            }

            var cacheKey = assemblyName + "|" + dictionaryName;
            lock (syncObj)
            {
                ResourceManager manager;
                if (managers.TryGetValue(cacheKey, out manager))
                {
                    return manager;
                }

                var assembly = FindAssembly(assemblyName);
                if (assembly != null)
                {
                    const string suffix = ".resources";
                    var resourceName = assembly.GetManifestResourceNames()
                        .OrderBy(x => x, StringComparer.Ordinal)
                        .FirstOrDefault(x => x == dictionaryName + suffix || x.EndsWith("." + dictionaryName + suffix, StringComparison.Ordinal));
                    if (resourceName != null)
                    {
                        manager = new ResourceManager(resourceName.Substring(0, resourceName.Length - suffix.Length), assembly);
                    }
                }

                managers[cacheKey] = manager;
                return manager;
            }
        }

        private static Assembly FindAssembly(string assemblyName)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == assemblyName);
            if (assembly != null)
            {
                return assembly;
            }

            try
            {
                return Assembly.Load(assemblyName);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A value shown in the UI that must be looked up again when the culture or dictionary changes.
    /// </summary>
    internal interface ILocalizedValueListener
    {
        void Refresh();
    }
}
