/*
 * Supplies a line study's label text as a bindable Value holding a direction marker picked by the
 * optional IsCall flag set at construction. Each NotifyDataChanged call recomputes the marker and
 * assigns it to Value, which raises PropertyChanged only when the text differs.
 */
using System.ComponentModel;
using ModulusFE.Interfaces;
using ModulusFE.LineStudies;
using SyriNex.Properties;

namespace SyriNex
{
    public class CustomHorLineValueGetter : IValueBridge<LineStudy>, INotifyPropertyChanged
    {
        public CustomHorLineValueGetter()
        {
        }

        public CustomHorLineValueGetter(bool isCall)
        {
            IsCall = isCall;
        }

        /// <summary>
        /// Null after the parameterless constructor, so NotifyDataChanged then yields an empty
        /// string.
        /// </summary>
        private bool? IsCall { get; set; }

        private string _value = string.Empty;

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_value == value)
                    return;

                _value = value;
                InvokePropertyChanged(new PropertyChangedEventArgs("Value"));
            }
        }

        public void AttachDataSupplier(LineStudy lineStudy, System.Type[] parameterTypes)
        {

        }

        public void NotifyDataChanged(params object[] values)
        {
            if (!IsCall.HasValue)
                Value = string.Empty;
            else if (IsCall.Value)
                Value = "▲ ";
            else
                Value = "▼ ";
        }

        /// <summary>
        /// The empty default handler lets InvokePropertyChanged raise the event without a null
        /// check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public void InvokePropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged(this, e);
        }
    }
}
