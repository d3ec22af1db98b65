using System;
using System.Windows;

namespace SyriNex
{
    /// <summary>
    /// Shown while the server is in maintenance; closing it ends the program.
    /// </summary>
    public partial class MaintenanceModeWindow : Window
    {
        public MaintenanceModeWindow()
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
