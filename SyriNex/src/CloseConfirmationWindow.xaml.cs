using System.Windows;
using SyriNex.ViewModels;

namespace SyriNex
{
    /// <summary>
    /// Asks whether to finish trading and close the program; the answer is in the DialogView's
    /// ExitApplication once the window is closed (false when it is closed without an answer).
    /// </summary>
    public partial class CloseConfirmationWindow : Window
    {
        private readonly DialogView dialogView;

        public CloseConfirmationWindow(DialogView dialogView)
        {
            InitializeComponent();
            Utils.Localization.SetDefaultDictionary(this);

            this.dialogView = dialogView;
            DataContext = dialogView;
            DontShowAgain.IsChecked = !dialogView.ShowInFuture;
        }

        private void DontShowAgain_OnClick(object sender, RoutedEventArgs e)
        {
            dialogView.ShowInFuture = DontShowAgain.IsChecked != true;
        }
    }
}
