using System.Windows.Controls;

namespace SyriNex.Controls
{
    /// <summary>
    /// The mark of a step that succeeded.
    /// </summary>
    public partial class SuccessIcon : UserControl
    {
        public SuccessIcon()
        {
            InitializeComponent();
        }
    }
}
