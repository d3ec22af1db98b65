using System.Windows.Controls;
using System.Windows.Media;
using SyriNex.Properties;

namespace SyriNex
{
    public partial class NotificationBox2 : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationBox2"/> class.
        /// </summary>
        public NotificationBox2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        /// <value>The text color.</value>
        public Brush TextColor
        {
            // Reads and writes go straight to txtMessage, so the control keeps no state of its
            // own.
            get
            {
                return txtMessage.Foreground;
            }
            set
            {
                txtMessage.Foreground = value;
            }
        }

        /// <summary>
        /// Gets or sets the message text.
        /// </summary>
        /// <value>The text.</value>
        public string MessageText
        {
            get
            {
                return txtMessage.Text;
            }
            set
            {
                txtMessage.Text = value;
            }
        }

        /// <summary>
        /// Sets the text size.
        /// </summary>
        /// <value>The text size.</value>
        public string TextSize
        {
            set
            {
                // Only whole numbers parse: "14" gives 14, while "12.5", empty or null input
                // throws and leaves the size unchanged.
                txtMessage.FontSize = int.Parse(value);
            }
        }
    }
}
