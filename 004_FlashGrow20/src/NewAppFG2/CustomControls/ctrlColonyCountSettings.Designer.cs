using System;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlColonyCountSettings : ctrlBase
    {
        private void lbl_MouseLeave(object sender, EventArgs e)
        {
            ((Label)sender).BackColor = System.Drawing.Color.LightCyan;
        }

        private void lbl_MouseEnter(object sender, EventArgs e)
        {
            ((Label)sender).BackColor = System.Drawing.Color.FromArgb(217, 240, 241);
        }

        private void btn_MouseLeave(object sender, EventArgs e)
        {
            ((Button)sender).BackColor = System.Drawing.Color.LightCyan;
        }

        private void btn_MouseEnter(object sender, EventArgs e)
        {
            ((Button)sender).BackColor = System.Drawing.Color.FromArgb(217, 240, 241);
        }

    }
}
