using System.Windows;
using SyriNex.Utils;

namespace SyriNex
{
    /// <summary>
    /// Interaction logic for UpdateInvitationPopup.xaml
    /// </summary>
    public partial class UpdateInvitationPopup : Window
    {
        public UpdateInvitationPopup()
        {
            InitializeComponent();
            Utils.Localization.SetDefaultDictionary(this);
            // The title is localized at runtime rather than in XAML.
            Title = SyriNex.Utils.Localization.GetUIString("NewInstallationPackageIsReady");
        }

        /// <summary>
        /// Button - 'Yes' pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YesButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
