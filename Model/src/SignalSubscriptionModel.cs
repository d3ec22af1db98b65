/*
 * Describes one subscription offer with a name, a Days count, a price and a subscribe URL in
 * auto-properties, plus a private, null-guarded helper that raises PropertyChanged by name.
 */
using System.ComponentModel;

namespace Model
{
    public class SignalSubscriptionModel : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public int Days { get; set; }
        public decimal Price { get; set; }
        public string SubscribeUrl { get; set; }

        public event PropertyChangedEventHandler PropertyChanged = null;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
