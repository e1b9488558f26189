using System.ComponentModel;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// Base of the screens' model views: the program's context and change notification for the
    /// bindings.
    /// </summary>
    [TypeDescriptionProvider(typeof(PropertyChangedDescriptionProvider))]
    public class ModelView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ProcessContext Context { get; set; }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
