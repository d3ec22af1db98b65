/*
 * Holds a trading signal's asset, provider, investment type, length text and expiration time in
 * plain auto-properties, and implements INotifyPropertyChanged through a private, null-guarded
 * helper that raises the event by name.
 */
using System;
using System.ComponentModel;

namespace Model
{
    public class SignalModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = null;
        public string AssetName { get; set; }
        public string ProviderName { get; set; }
        public EInvestType Type { get; set; }
        public string Length { get; set; }
        public DateTime Expiration { get; set; }

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
