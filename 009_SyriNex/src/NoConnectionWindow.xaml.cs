using System.Windows;
using SyriNex.ViewModels;
using WPFLocalizeExtension.Providers;

namespace SyriNex
{
    /// <summary>
    /// Shown while the streaming connection is lost: retry now (and then every few seconds) or
    /// finish trading.
    /// </summary>
    public partial class NoConnectionWindow : Window
    {
        public NoConnectionWindow()
        {
            InitializeComponent();
            ResxLocalizationProvider.SetDefaultDictionary(this, string.Format("{0}StringResources", ApplicationContext.Current.Settings.Translations));

            DataContext = new ConnectionLostViewModel();
        }

        /// <summary>
        /// Shows the window modally; returns when it is hidden or closed.
        /// </summary>
        public void ShowWindow()
        {
            if (!IsVisible)
            {
                ShowDialog();
            }
        }

        public void HideWindow()
        {
            Hide();
        }
    }
}
