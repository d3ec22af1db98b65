using System.Windows.Controls;

namespace SyriNex.Controls
{
    /// <summary>
    /// The mark of a step that failed.
    /// </summary>
    public partial class ErrorIcon : UserControl
    {
        public ErrorIcon()
        {
            InitializeComponent();
        }
    }
}
