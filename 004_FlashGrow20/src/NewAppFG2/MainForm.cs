using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NewAppFG2.CustomControls;

namespace NewAppFG2
{
    /// <summary>
    /// The main window: a tab bar with the screens the user's role may open, the screen of the
    /// selected tab, and the image panel of the plate operation.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// A tab of the bar: the AccessList resource that allows it, its text and image, and the
        /// screen it opens.
        /// </summary>
        public class Tab
        {
            public string Resource, Text;
            public Image Image;
            public Func<ProcessContext, ctrlBase> Create;
        }

        /// <summary>
        /// The tabs whose screens are in the build, in bar order; the first is the home screen.
        /// </summary>
        public static readonly List<Tab> Tabs = new List<Tab>
        {
            new Tab { Resource = "colonyCountBar", Text = Properties.Resources.ColonyCount, Image = Properties.Resources.newProcess1, Create = c => new ctrlColonyCount() },
            new Tab { Resource = "ExternalCounter", Text = Properties.Resources.ManualColonyCounter, Image = Properties.Resources.newProcess1, Create = c => new ctrlColonyCountExternalCounter() },
            new Tab { Resource = "resultsViewBar", Text = Properties.Resources.ViewResults, Image = Properties.Resources.DataManager1, Create = c => new ctrlViewResults() },
            new Tab { Resource = "workSheetBar", Text = Properties.Resources.Worksheet, Image = Properties.Resources.newProcess_petit, Create = c => new DeleteMeWorksheet_Dialog(c) },
            new Tab { Resource = "calibrationBar", Text = Properties.Resources.Calibrate, Image = Properties.Resources.CalibrationBar1, Create = c => new ctrlCalibration() },
            new Tab { Resource = "verifyBar", Text = Properties.Resources.Verify, Image = Properties.Resources.VerifyBar1, Create = c => new ctrlVerification() },
            new Tab { Resource = "environmentBar", Text = Properties.Resources.EnvironmentOptions, Image = Properties.Resources.EnvironmentBar1, Create = c => new ctrlEnvironment() },
            new Tab { Resource = "usersBar", Text = Properties.Resources.User, Image = Properties.Resources.DataManager1, Create = c => new ctrlUsers() },
        };

        readonly ProcessContext context;
        readonly ToolStrip tabBar = new ToolStrip { Name = "tabBar", ImageScalingSize = new Size(32, 32), GripStyle = ToolStripGripStyle.Hidden };
        readonly SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
        readonly ToolStripStatusLabel lblUser = new ToolStripStatusLabel(), lblPixel = new ToolStripStatusLabel();
        ctrlBase screen;

        public MainForm(ProcessContext context)
        {
            this.context = context;
            Text = Application.ProductName;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.WorkingArea;
            StatusStrip status = new StatusStrip();
            status.Items.AddRange(new ToolStripItem[] { lblUser, lblPixel });
            split.Panel2.Controls.Add(context.ImageManager.Panel);
            // The fill split goes first. Docking lays out from the last control in the collection,
            // so the tab bar and status strip take their edges before the split fills what is
            // left.
            Controls.AddRange(new Control[] { split, tabBar, status });
            split.SplitterDistance = 450;
            context.OwnerForm = this;
            // This is read after the form's base constructor has created a control on this thread,
            // which installs the Windows Forms context, so posts through it reach the UI thread.
            context.UIContext = System.Threading.SynchronizationContext.Current;
            context.ChangeCursor = cursor => Cursor = cursor;
            // BeginInvoke queues the log-in on the form's thread, whatever thread raised the
            // event, and lets the raising code return first.
            context.SessionExpired += () => BeginInvoke(new Action(LogInAgain));
            context.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(ProcessContext.PxlInfoStatusLabel)) lblPixel.Text = context.PxlInfoStatusLabel; };
            BuildTabBar();
        }

        /// <summary>
        /// Rebuilds the bar for the logged-in user and shows the home screen.
        /// </summary>
        public void BuildTabBar()
        {
            tabBar.Items.Clear();
            foreach (Tab tab in Tabs)
            {
                // The permission key is the tab's resource with the tabbar_ prefix. Tabs the user
                // may not open get no button.
                if (!context.Permission.AccessPermissionCurrentUser("tabbar_" + tab.Resource))
                    continue;
                Tab t = tab;
                // The button name is the tab's resource. AskForCalibrationOrVerification finds
                // buttons by it, and ShowScreen checks the button that carries it.
                ToolStripButton button = new ToolStripButton(t.Text, t.Image) { Name = t.Resource, TextImageRelation = TextImageRelation.ImageAboveText };
                button.Click += (s, e) => ShowScreen(t);
                tabBar.Items.Add(button);
            }
            // Log out and About are named so ShowHome can skip them when it looks for the first
            // tab.
            ToolStripButton logOut = new ToolStripButton("Log out") { Name = "logOut", Alignment = ToolStripItemAlignment.Right };
            logOut.Click += (s, e) => { context.LogOut(); LogInAgain(); };
            ToolStripButton about = new ToolStripButton("About") { Name = "about", Alignment = ToolStripItemAlignment.Right };
            about.Click += (s, e) =>
            {
                ImagingDevice device = context.ImageCaptureContext.ImagingDevice;
                using (About box = new About { CameraSerialNumber = device?.CameraSN, DeviceSerialNumber = device?.DeviceSN })
                    box.ShowDialog(this);
            };
            tabBar.Items.Add(logOut);
            tabBar.Items.Add(about);
            lblUser.Text = context.UserName;
            // Home is shown first, so that a due calibration or verification can then replace it.
            ShowHome();
            AskForCalibrationOrVerification();
        }

        /// <summary>
        /// Opens the calibration tab when the system forces a new calibration once the device's
        /// one has expired, or the verification tab when a forced verification is due.
        /// </summary>
        void AskForCalibrationOrVerification()
        {
            ImageCaptureContext capture = context.ImageCaptureContext;
            // A due calibration wins over a due verification.
            string resource = capture.SystemContext.ForceNewCalibration && !capture.IsCalibrationUpToDay() ? "calibrationBar"
                : capture.NeedForVerification ? "verifyBar" : null;
            ToolStripItem tab = resource == null ? null : tabBar.Items[resource];
            // There is no message when nothing is due, nor when the user's role has no button for
            // the due tab.
            if (tab == null)
                return;
            MessageBox.Show(this, resource == "calibrationBar" ? Properties.Resources.DueCalibrationDate : Properties.Resources.DueVerificationDate, Application.ProductName);
            // PerformClick goes through the button's Click handler, so the screen opens exactly as
            // on a user click.
            tab.PerformClick();
        }

        void ShowHome()
        {
            // Home is the first tab button, in Tabs order, that the user may open. With none, the
            // screen area stays empty and no button is checked.
            foreach (ToolStripItem item in tabBar.Items)
                if (item is ToolStripButton button && item.Name != "logOut" && item.Name != "about")
                {
                    button.PerformClick();
                    return;
                }
            ShowScreen(null);
        }

        void ShowScreen(Tab tab)
        {
            context.reInitSessionTimer();
            if (screen != null)
            {
                // The old screen's bindings are cleared and it leaves the panel before it is
                // disposed.
                screen.ClearBindings();
                split.Panel1.Controls.Clear();
                screen.Dispose();
                screen = null;
            }
            // Only the opened tab's button stays checked. Log out and About never match a resource
            // of Tabs.
            foreach (ToolStripItem item in tabBar.Items)
                if (item is ToolStripButton button)
                    button.Checked = tab != null && item.Name == tab.Resource;
            if (tab == null)
                return;
            screen = tab.Create(context);
            // Context is set and the screen is docked in the panel before SetBindings runs.
            screen.Context = context;
            screen.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(screen);
            screen.SetBindings();
        }

        /// <summary>
        /// Hides the window until someone logs in; closes the program when the log-in is cancelled.
        /// </summary>
        void LogInAgain()
        {
            // The open screen is disposed before the window hides.
            ShowScreen(null);
            Hide();
            using (LoginDialog login = new LoginDialog(context))
            {
                // Any result but OK, including closing the dialog, closes the main form.
                if (login.ShowDialog() != DialogResult.OK)
                {
                    Close();
                    return;
                }
            }
            // The bar is rebuilt for the role of whoever logged in.
            BuildTabBar();
            Show();
        }
    }
}
