using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    /// <summary>
    /// A binding navigator for moving through the plates of a worksheet, with a check box at its
    /// end to confirm the plate shown.
    /// </summary>
    public class BindingNavigatorEx : BindingNavigator
    {
        /// <summary>
        /// The confirmation check box; bind its Enabled and Checked.
        /// </summary>
        public CheckBox ToolStripCheckBox { get; } = new CheckBox { Text = "OK", BackColor = System.Drawing.Color.Transparent };

        public BindingNavigatorEx() : base(true)
        {
            Items.Remove(AddNewItem);
            Items.Remove(DeleteItem);
            Items.Add(new ToolStripControlHost(ToolStripCheckBox));
        }
    }
}
