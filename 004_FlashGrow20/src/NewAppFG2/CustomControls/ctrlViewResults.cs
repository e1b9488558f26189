/*
 * Drives the side panel for viewing results. SetBindings sets the process state to ViewResults and
 * binds the view combo to the model view's ExistingViews and SelectedView, then applies
 * permissions, refreshes results and shows the grid. ClearBindings resets the state, drops the
 * bindings and hides the grid. Each button checks one permission string before opening a dialog or
 * starting archiving; when the check fails it shows a not-enough-permissions message, with an
 * extra line when Context.ValidKey is false.
 */
using FlashAndGrowViewsConfigurator;
using NewAppFG2.CustomControls.AuxiliaryForms;
using NewAppFG2.CustomControls.ModelViews;
using System;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlViewResults : ctrlBase
    {
        /// <summary>
        /// Created on the first SetBindings call and kept afterwards; the close and custom-view
        /// handlers use it, so they rely on SetBindings having run first.
        /// </summary>
        private ctrlViewResults_MV _modelView;

        public ctrlViewResults()
        {
            InitializeComponent();
            // Replaces the designer's literal texts with resource strings, so the labels follow
            // the resource language.
            SetTexts();
        }

        private void SetTexts()
        {
            btnAddCustomView.Text = Properties.Resources.AddCustomView;
            lblTitle.Text = NewAppFG2.Properties.Resources.ViewResults;
            lblView.Text = NewAppFG2.Properties.Resources.View;
        }

        public override void SetBindings()
        {
            // A later rebind reuses the same model view, so the view it has selected survives a
            // ClearBindings/SetBindings cycle.
            if (_modelView == null) _modelView = new ctrlViewResults_MV(Context);

            context.State = ProcessContext.ProcessState.ViewResults;

            // Members are set before DataSource is bound, so items show Name while SelectedValue
            // carries Id.
            cmbView.ValueMember = "Id";
            cmbView.DisplayMember = "Name";
            // Never means the combo does not write back to the list; SelectedView, by contrast, is
            // updated on each selection change.
            cmbView.DataBindings.Add("DataSource", _modelView, "ExistingViews", true, DataSourceUpdateMode.Never);
            cmbView.DataBindings.Add("SelectedValue", _modelView, "SelectedView", true, DataSourceUpdateMode.OnPropertyChanged);

            SetPermissions();
            RefreshViewResults();
            ShowResultsGrid();
        }

        public override void ClearBindings()
        {
            context.State = ProcessContext.ProcessState.Other;

            // Without clearing, the next SetBindings would add a second binding to the same
            // properties, which Windows Forms rejects with an ArgumentException.
            cmbView.DataBindings.Clear();
            HideResultsGrid();
        }

        private void SetPermissions()
        {
            cmbView.Enabled = Context.Permission.AccessPermissionCurrentUser("SelectView");
        }

        private void RefreshViewResults()
        {
            _modelView.RefreshViewResults();
        }
        private void Archive()
        {
            global::CommonTools.GetDateDialog frmDate = new global::CommonTools.GetDateDialog();
            // Cancelling either the date dialog or the long-process warning leaves before any
            // archiving starts.
            if (frmDate.ShowDialog(this) != DialogResult.OK) return;

            if (MessageBox.Show(this, Properties.Resources.WarningLongProcess, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK) return;

            Context.ChangeCursor(Cursors.WaitCursor);
            try
            {
                // A failure is shown in a message box instead of propagating out of the click
                // handler.
                Context.Archive(frmDate.Date, frmDate.OnlyImages);

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Archive Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Sits after the catch, so the default cursor also returns after an error has been
            // shown.
            Context.ChangeCursor(Cursors.Default);
        }

        private void lblClose_Click(object sender, EventArgs e)
        {
            _modelView.ButtonClose();
            Closing();
        }

        private void btnManageResultsGroup_Click(object sender, EventArgs e)
        {
            // On refusal, the nested if/else picks between the plain message and the message plus
            // the lite-mode notice, depending on Context.ValidKey.
            if (Context.Permission.AccessPermissionCurrentUser("CreateResultsGroup"))
            {
                // The dialog receives the DeleteMethod permission as a flag; once it closes, the
                // method context reloads its results groups.
                ManageResultsGroups frm = new ManageResultsGroups(Context.MethodContext.Storage,Context.UserID, Context.Permission.AccessPermissionCurrentUser("DeleteMethod"));
                frm.ShowDialog();
                Context.MethodContext.UpdateResultsGroup();
            }
            else
                if (Context.ValidKey)
                MessageBox.Show(Properties.Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
            else
                MessageBox.Show(NewAppFG2.Properties.Resources.NotEnoughtPermissions + "\n" +Properties.Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);
        }

        private void btnAuditTrail_Click(object sender, EventArgs e)
        {
            if (Context.Permission.AccessPermissionCurrentUser("btn_AuditTrail"))
            {
                FlashGrow20.AuditTrail.frmAuditTrail frm = new FlashGrow20.AuditTrail.frmAuditTrail(Context.MethodContext.Storage, Context.reInitSessionTimer);
                frm.ShowDialog();
            }
            else
                if (Context.ValidKey)
                    MessageBox.Show(Properties.Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
            else
                MessageBox.Show(NewAppFG2.Properties.Resources.NotEnoughtPermissions + "\n" + Properties.Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);

        }

        private void btnPurge_Click(object sender, EventArgs e)
        {
            // Builds a new Data.Permission from storage and context here, rather than using
            // Context.Permission.
            Data.Permission per = new Data.Permission(context.MethodContext.Storage, context);
            if (per.AccessPermissionCurrentUser("ctrl_btnPurga"))
            {
                Archive();
            }
            else
                if (Context.ValidKey)
                    MessageBox.Show(Properties.Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
            else
                MessageBox.Show(NewAppFG2.Properties.Resources.NotEnoughtPermissions + "\n" + Properties.Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);
        }
        private void btnCustomViews_Click(object sender, EventArgs e)
        {
            Data.Permission per = new Data.Permission(context.MethodContext.Storage, context);
            if (per.AccessPermissionCurrentUser("DeleteMethod"))
            {


                frmCustomView frm = new frmCustomView(Context);
                frm.ShowDialog(this);
                // After the dialog closes, the view list is reloaded, the display and value
                // members are set again, and the results are refreshed to match.
                _modelView.RefreshExistingViews();
                cmbView.ValueMember = "Id";
                cmbView.DisplayMember = "Name";

                _modelView.RefreshViewResults();

            }
            else
                if (Context.ValidKey)
                    MessageBox.Show(Properties.Resources.NotEnoughtPermissions, "SphereFlash®", MessageBoxButtons.OK);
            else
                MessageBox.Show(NewAppFG2.Properties.Resources.NotEnoughtPermissions + "\n" + Properties.Resources.ModeLiteActive, "SphereFlash®", MessageBoxButtons.OK);

        }
    }
}
