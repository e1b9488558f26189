/*
 * A dialog that shows a current name and collects a replacement for it. The caller sets
 * currentMethodName, which also rewrites the label, and subscribes to nameChanged. Clicking OK
 * stores the trimmed text in newMethodName, raises nameChanged, then closes and disposes the form,
 * so the handler should read newMethodName while the event runs.
 */
using NewAppFG2;
using System;
using System.Windows.Forms;

namespace FlashGrow20.Data
{
    public partial class ChangeMethodName : Form
    {
        private string _currentMethodName = "";
        public string currentMethodName { 
            get { return _currentMethodName; } 
            set { _currentMethodName = value; 
                lblCurrentName.Text = NewAppFG2.Properties.Resources.CurrentName + " " + _currentMethodName;
            } 
        }
        private string _newMethodName = "";
        public string newMethodName { get { return _newMethodName; } }
        public event EventHandler nameChanged;

        public ChangeMethodName()
        {
            InitializeComponent();
            lblCurrentName.Text = NewAppFG2.Properties.Resources.CurrentName;
            lblNewName.Text = NewAppFG2.Properties.Resources.NewName;
            btnAceptar.Text = NewAppFG2.Properties.Resources.OK;
            this.Text = NewAppFG2.Properties.Resources.ChangeMethodName;
        }
        private void btnAceptar_Click(object sender, EventArgs e)
        {
            _newMethodName = txtNewName.Text.Trim();
            // The event is invoked directly, so a handler must be subscribed before OK is clicked.
            nameChanged.Invoke(this, null);
            Close();
            Dispose();
        }
    }
}
