using System.ComponentModel;
using FlashGrow20.Data;

namespace NewAppFG2
{
    /// <summary>
    /// The methods (count settings) of the settings store and the one in use.
    /// </summary>
    public partial class MethodContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IStorage Storage { get; set; }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
