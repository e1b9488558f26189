using System.ComponentModel;
using FlashGrow20.Data;
using NewAppFG2.CustomControls.ModelViews;

namespace NewAppFG2
{
    /// <summary>
    /// The program's context: its stores, the current user and the contexts of its jobs.
    /// </summary>
    public partial class ProcessContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public SettingsData SettingsData { get; set; }
        public ViewsData viewsData { get; set; }
        public ImagesData ImagesData { get; set; }
        public MethodContext MethodContext { get; set; }

        /// <summary>
        /// Id of the logged-in user in the User table.
        /// </summary>
        public int UserID { get; set; }

        public void CreateCustomView(CustomView view)
        {
            viewsData.CreateCustomView(view);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
