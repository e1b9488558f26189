using System.Windows.Forms;
using FlashGrow20;

namespace NewAppFG2.CustomControls.AuxiliaryForms
{
    /// <summary>
    /// Shows the values the plate operation works with (method, device model, calibration and the
    /// sizes of the scaled image).
    /// </summary>
    public class CommonParameters : Form
    {
        public CommonParameters(ProcessContext context)
        {
            Text = Properties.Resources.CommonValues;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(420, 600);
            Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = PlateOperation.vs, HelpVisible = false, ToolbarVisible = false });
        }
    }
}
