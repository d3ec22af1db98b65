// Stand-in for WPFLocalizeExtension's LocProxy: an element whose Result is the localized value of
// the key given as Source.
using System.Windows;
using WPFLocalizeExtension.Extensions;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Source is a key (an enum value gives its name); Result is its value in the default
    /// dictionary, or null when the key is missing. Result follows culture and dictionary changes.
    /// </summary>
    public class LocProxy : FrameworkElement, ILocalizedValueListener
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(object), typeof(LocProxy), new PropertyMetadata(null, (d, e) => ((LocProxy)d).Refresh()));

        private static readonly DependencyPropertyKey ResultPropertyKey = DependencyProperty.RegisterReadOnly(
            "Result", typeof(string), typeof(LocProxy), new PropertyMetadata(null));

        public static readonly DependencyProperty ResultProperty = ResultPropertyKey.DependencyProperty;

        public LocProxy()
        {
            LocalizeDictionary.Instance.AddListener(this);
        }

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string Result
        {
            get { return (string)GetValue(ResultProperty); }
        }

        public void Refresh()
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke((System.Action)Refresh);
                return;
            }

            var key = Source == null ? null : Source.ToString();
            var value = LocExtension.Lookup(this, key);
            SetValue(ResultPropertyKey, value == null ? null : value.ToString());
        }
    }
}
