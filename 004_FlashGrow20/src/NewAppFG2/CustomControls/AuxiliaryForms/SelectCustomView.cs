using System.Windows.Forms;
using NewAppFG2.CustomControls.ModelViews;

namespace NewAppFG2.CustomControls.AuxiliaryForms
{
    /// <summary>
    /// Lists the custom views of the views store; OK returns the chosen one.
    /// </summary>
    public class SelectCustomView : Form
    {
        /// <summary>
        /// The display member is set here and the list is bound only once, so it is not reset
        /// later.
        /// </summary>
        private readonly ListBox viewList = new ListBox { Dock = DockStyle.Fill, DisplayMember = nameof(CustomView.ViewName) };

        /// <summary>
        /// Null when nothing is selected or the store has no custom views.
        /// </summary>
        public CustomView SelectedCustomView => viewList.SelectedItem as CustomView;

        public SelectCustomView(ProcessContext context)
        {
            Text = "Custom views";
            StartPosition = FormStartPosition.CenterParent;
            viewList.DataSource = context.viewsData.GetCustomViews();
            Button ok = new Button { Text = Properties.Resources.OK, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = Properties.Resources.Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // Docking is applied from the last added control to the first. The list is added
            // first, so it fills whatever the two bottom buttons leave, and Cancel ends up at the
            // very bottom with OK above it.
            Controls.Add(viewList);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
