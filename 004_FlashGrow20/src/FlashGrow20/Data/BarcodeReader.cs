/*
 * Holds the serial-port settings and descriptive fields of a barcode reader as a bindable object.
 * Every property setter stores its value and then calls NotifyPropertChanged with that property's
 * name, so any listener on PropertyChanged, such as a data binding, sees the change. The defaults
 * are 9600 baud, parity 0, 8 data bits and 1 stop bit.
 */
using DialogTools;
using NewAppFG2;
using System.ComponentModel;
using System.IO.Ports;

namespace FlashGrow20.Data
{
    public class BarcodeReader : INotifyPropertyChanged
    {
        public long Id { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private string _name = "Barcode Reader";
        public string Name
        {

            get { return _name; }
            // The event is raised on every assignment, even when the new value equals the old one.
            set
            {
                _name = value;
                NotifyPropertChanged(nameof(Name));
            }
        }
        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                NotifyPropertChanged(nameof(Description));
            }
        }
        private string _portName;
        public string PortName
        {
            get { return _portName; }
            set
            {
                _portName = value;
                NotifyPropertChanged(nameof(PortName));
            }
        }
        /// <summary>
        /// This backing field is public, as are those for Parity, DataBits and StopBits, so
        /// assigning them directly changes the value without raising PropertyChanged.
        /// </summary>
        public int _baudRate = 9600;
        public int BaudRate
        {
            get { return _baudRate; }
            set
            {
                _baudRate = value;
                NotifyPropertChanged(nameof(BaudRate));
            }
        }

        public int _parity = 0;
        public int Parity
        {
            get { return _parity; }
            set
            {
                _parity = value;
                NotifyPropertChanged(nameof(Parity));
            }
        }
        public int _dataBits = 8;
        public int DataBits
        {
            get { return _dataBits; }
            set
            {
                _dataBits = value;
                NotifyPropertChanged(nameof(DataBits));
            }
        }
        public int _stopBits = 1;
        public int StopBits
        {
            get { return _stopBits; }
            set
            {
                _stopBits = value;
                NotifyPropertChanged(nameof(StopBits));
            }
        }
        public long? PreviousVersion { get; set; }
        public long CreatedBy { get; set; }

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so with no subscribers a setter
        /// just stores the value.
        /// </summary>
        public void NotifyPropertChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
