using System.Windows;
using SyriNex.ViewModels;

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
            Utils.Localization.SetDefaultDictionary(this);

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
