using System.Collections.Generic;
using System.Windows.Forms;
using GraphicTools;

namespace FlashGrow20
{
    /// <summary>
    /// The image views of the current operation (captured, processed, calibration, colour cube)
    /// and the image panel of the main window that shows the selected one.
    /// </summary>
    public class ImageManager
    {
        readonly Dictionary<string, ImageView> views = new Dictionary<string, ImageView>();

        public ViewControl Panel { get; } = new ViewControl { Dock = DockStyle.Fill };

        public Cursor pointCursor = Cursors.Cross;

        /// <summary>
        /// Adds the view, replacing one of the same name.
        /// </summary>
        public void AddView(ImageView view)
        {
            if (Panel.currentView != null && Panel.currentView.name == view.name)
                Panel.SetView(null);
            views[view.name] = view;
        }

        public ImageView GetView(string name)
        {
            ImageView view;
            return views.TryGetValue(name, out view) ? view : null;
        }

        public void SelectView(string name)
        {
            Panel.SetView(GetView(name));
            Panel.Refresh();
        }

        public void RefreshView(string name)
        {
            ImageView view = GetView(name);
            if (view == null)
                return;
            view.Invalidate();
            if (Panel.currentView == view)
                Panel.Refresh();
        }

        /// <summary>
        /// Rebuilds the panel's tool buttons when the view is the one shown.
        /// </summary>
        public void UpdateViewTools(string name)
        {
            if (Panel.currentView != null && Panel.currentView == GetView(name))
                Panel.RefreshCaptionButtons();
        }

        /// <summary>
        /// Empties the image panel; the views are kept.
        /// </summary>
        public void ClearImagePanels()
        {
            Panel.SetView(null);
        }

        public void ClearImageViews()
        {
            ClearImagePanels();
            views.Clear();
        }

        public void Refresh()
        {
            Panel.Refresh();
        }
    }
}
