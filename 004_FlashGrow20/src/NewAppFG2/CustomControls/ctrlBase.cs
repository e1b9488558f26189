using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    /// <summary>
    /// Base of the screens that the main window hosts. A screen may open a child screen in its
    /// place (OpeningSon); closing the child brings its parent back.
    /// </summary>
    public class ctrlBase : UserControl
    {
        protected ProcessContext context;
        readonly Stack<ctrlBase> sons = new Stack<ctrlBase>();
        ctrlBase parentScreen;

        public ProcessContext Context { get { return context; } set { context = value; } }

        /// <summary>
        /// Whether the user's role may use the resource; when not, says so as the screens do (with
        /// the lite-mode notice when the key is not valid).
        /// </summary>
        protected bool Allowed(string resource)
        {
            if (context.Permission.AccessPermissionCurrentUser(resource))
                return true;
            MessageBox.Show(Properties.Resources.NotEnoughtPermissions + (context.ValidKey ? "" : "\n" + Properties.Resources.ModeLiteActive), "SphereFlash®", MessageBoxButtons.OK);
            return false;
        }

        /// <summary>
        /// A labelled row of a screen laid out in code.
        /// </summary>
        protected static void Row(TableLayoutPanel layout, string text, Control control)
        {
            layout.Controls.Add(new Label { Text = text ?? string.Empty, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(control);
        }

        protected static Button Button(string text, Action click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => click();
            return button;
        }

        public virtual void SetBindings() { }
        public virtual void ClearBindings() { }

        /// <summary>
        /// Shows the son in this screen's place, in the same container.
        /// </summary>
        public void OpeningSon(ctrlBase son)
        {
            son.context = context;
            son.parentScreen = this;
            sons.Push(son);
            Control host = Parent;
            ClearBindings();
            host?.Controls.Remove(this);
            son.Dock = DockStyle.Fill;
            host?.Controls.Add(son);
            son.SetBindings();
        }

        /// <summary>
        /// Closes this screen and shows its parent again; a root screen just drops its bindings.
        /// </summary>
        public void Closing()
        {
            ClearBindings();
            if (parentScreen == null)
                return;
            Control host = Parent;
            host?.Controls.Remove(this);
            parentScreen.sons.Pop();
            host?.Controls.Add(parentScreen);
            parentScreen.SetBindings();
            parentScreen = null;
            Dispose();
        }

        /// <summary>
        /// Closes this screen and every screen above it, down to the root of its tab.
        /// </summary>
        public void ClosingUpToRoot()
        {
            ctrlBase screen = this;
            while (screen.parentScreen != null)
            {
                ctrlBase parent = screen.parentScreen;
                screen.Closing();
                screen = parent;
            }
        }
    }
}
