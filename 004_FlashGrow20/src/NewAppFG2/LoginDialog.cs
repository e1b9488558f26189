using System.Drawing;
using System.Windows.Forms;

namespace NewAppFG2
{
    /// <summary>
    /// Asks for a user name and password until ProcessContext.LogIn accepts them or the user
    /// cancels.
    /// </summary>
    public class LoginDialog : Form
    {
        readonly ProcessContext context;
        readonly TextBox txtUser = new TextBox { Name = "txtUser", Location = new Point(110, 16), Width = 180 };
        readonly TextBox txtPassword = new TextBox { Name = "txtPassword", Location = new Point(110, 48), Width = 180, UseSystemPasswordChar = true };
        readonly Label lblMessage = new Label { Location = new Point(12, 80), Size = new Size(280, 20), ForeColor = Color.Red };

        public LoginDialog(ProcessContext context)
        {
            this.context = context;
            Text = Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(304, 140);
            // OK has no DialogResult, so a failed attempt keeps the dialog open; Cancel closes it
            // with Cancel.
            Button ok = new Button { Text = "OK", Location = new Point(134, 106) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 106) };
            ok.Click += (s, e) => TryLogIn();
            Controls.AddRange(new Control[] {
                new Label { Text = Properties.Resources.UserName, Location = new Point(12, 19), AutoSize = true }, txtUser,
                new Label { Text = "Password", Location = new Point(12, 51), AutoSize = true }, txtPassword, lblMessage, ok, cancel });
            // Enter tries the login and Escape cancels.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        void TryLogIn()
        {
            if (context.LogIn(txtUser.Text, txtPassword.Text))
            {
                // Setting DialogResult closes the modal dialog with OK.
                DialogResult = DialogResult.OK;
                return;
            }
            lblMessage.Text = "Wrong user name or password.";
            // The user name is kept; only the password is cleared for another try.
            txtPassword.Clear();
            txtPassword.Focus();
        }
    }
}
