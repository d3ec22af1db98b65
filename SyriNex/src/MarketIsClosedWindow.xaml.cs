using System;
using System.Windows;

namespace SyriNex
{
    /// <summary>
    /// Shown when the server is not available at the weekend; closing it ends the program.
    /// </summary>
    public partial class MarketIsClosedWindow : Window
    {
        public MarketIsClosedWindow()
        {
            InitializeComponent();
            Title = ApplicationContext.Current.Settings.WindowsTitle;
            Utils.Localization.SetDefaultDictionary(this);
        }

        private void Window_OnClosed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
