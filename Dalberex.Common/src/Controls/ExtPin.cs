/*
 * Map pin extended with selection, highlight and special flags and a vehicle code, each of which
 * raises PropertyChanged so that bound views refresh.
 */
using Xamarin.Forms.Maps;

namespace Dalberex.Common.Controls
{
    public sealed class ExtPin : Pin
    {
        private bool _selected;
        private bool _isHighLighted;
        private bool _isSpecial;
        private string _vehicleCode;

        public bool Selected
        {
            get { return _selected; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged; the
            // other notifying setters behave the same way.
            set
            {
                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        public bool IsHighLighted
        {
            get { return _isHighLighted; }
            set
            {
                _isHighLighted = value;
                OnPropertyChanged(nameof(IsHighLighted));
            }
        }

        public bool IsSpecial
        {
            get { return _isSpecial; }
            set
            {
                _isSpecial = value;
                OnPropertyChanged(nameof(IsSpecial));
            }
        }

        public string VehicleCode
        {
            get { return _vehicleCode; }
            set
            {
                _vehicleCode = value;
                OnPropertyChanged(nameof(VehicleCode));
            }
        }

        /// <summary>
        /// PinValue is a plain auto-property, so changing it sends no notification.
        /// </summary>
        public string PinValue { get; set; }

    }
}
