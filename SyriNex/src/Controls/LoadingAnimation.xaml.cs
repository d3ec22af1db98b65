/*
 * A user control that starts the storyboard keyed ElipsesAnimation while it is being constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyriNex.Controls
{
    /// <summary>
    /// Interaction logic for LoadingAnimation.xaml
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        #region Constructors ############################################################################################

        public LoadingAnimation()
        {
            // Loads the markup first, so any resources it declares are available to FindResource
            // below, which throws if the key is missing.
            this.InitializeComponent();

            ((System.Windows.Media.Animation.Storyboard)this.FindResource("ElipsesAnimation")).Begin();
        }
        #endregion
    }
}
