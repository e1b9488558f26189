/*
 * Verification screen that binds a model view to the calibration and verification date boxes and
 * the admissible-result labels, picks a verification method through two radio buttons, and runs,
 * saves or discards a count. SetBindings must run before any handler, since it creates _modelView
 * and subscribes to the context's ExtTrigger and the model view's PropertyChanged; ClearBindings
 * removes those subscriptions and resets the context state. An external trigger and the play
 * button share one path, btnPlay_Click, which drops the ExtTrigger subscription while it runs and
 * restores it afterwards.
 */
using System;
using System.Windows.Forms;
using NewAppFG2.CustomControls.ModelViews;
using NewAppFG2.Data;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlVerification : ctrlBase
    {
        /// <summary>
        /// Created on the first SetBindings and reused afterwards; every handler and ClearBindings
        /// dereference it, so they expect SetBindings to have run.
        /// </summary>
        private ctrlVerification_MV _modelView;
        
        /// <summary>
        /// Removes each subscription SetBindings adds, so a later SetBindings does not attach the
        /// same handlers twice.
        /// </summary>
        public override void ClearBindings()
        {
            context.State = ProcessContext.ProcessState.Other;
            context.ExtTrigger -= ExternTrigger;
            _modelView.PropertyChanged -= ModelView_PropertyChanged;
            rbBlackOnWhite.CheckedChanged -= rbBlackOnWhite_CheckedChanged;
            rbWhiteOnBlack.CheckedChanged -= rbWhiteOnBlack_CheckedChanged;
        }

        public override void SetBindings()
        {
            if (_modelView == null)
            {
                _modelView = new ctrlVerification_MV(Context);
            }
            context.State = ProcessContext.ProcessState.Verification;
            context.ExtTrigger += ExternTrigger;

            _modelView.PropertyChanged += ModelView_PropertyChanged;

            // Clearing first lets SetBindings run repeatedly, since WinForms throws an
            // ArgumentException when a second binding targets the same Text property.
            lastCalibrationBox.DataBindings.Clear();
            nextCalibrationBox.DataBindings.Clear();
            txtLastVerificationDate.DataBindings.Clear();
            txtNextVerificationDate.DataBindings.Clear();
            lastCalibrationBox.DataBindings.Add("Text", _modelView, "LastCalibrationTime", true, DataSourceUpdateMode.OnValidation);
            nextCalibrationBox.DataBindings.Add("Text", _modelView, "NextCalibrationTime", true, DataSourceUpdateMode.OnValidation);

            txtLastVerificationDate.DataBindings.Add("Text", _modelView, "LastVerificationTime", true, DataSourceUpdateMode.OnValidation);
            txtNextVerificationDate.DataBindings.Add("Text", _modelView, "NextVerificationTime", true, DataSourceUpdateMode.OnValidation);

            
            // The grid is loaded without the concentration and counted volume columns, from the
            // context's current count results.
            dataDialogPanel1.ShowConcentrationAndCountedVolume = false;
            dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults();
            dataDialogPanel1.Read();
            context.SendToHome();

            lblAdmissible1mm.DataBindings.Clear();
            lblAdmissible2mm.DataBindings.Clear();
            lblAdmissible3mm.DataBindings.Clear();
            lblAdmissible1mm.DataBindings.Add("Text", _modelView, "AdmissibleResults_1mm", true, DataSourceUpdateMode.OnValidation);
            lblAdmissible2mm.DataBindings.Add("Text", _modelView, "AdmissibleResults_2mm", true, DataSourceUpdateMode.OnValidation);
            lblAdmissible3mm.DataBindings.Add("Text", _modelView, "AdmissibleResults_3mm", true, DataSourceUpdateMode.OnValidation);

            // Setting Checked to false and then true makes CheckedChanged fire even if the button
            // was already checked, so the handler always selects its method.
            rbBlackOnWhite.CheckedChanged += rbBlackOnWhite_CheckedChanged;
            rbWhiteOnBlack.CheckedChanged += rbWhiteOnBlack_CheckedChanged;
            rbBlackOnWhite.Checked = false;
            rbBlackOnWhite.Checked = true;
            // ResultViews is built only when absent, after the first method is selected, so the
            // white-on-black handler below finds it non-null.
            if (context.ResultViews == null)
            {
                context.ResultViews = ViewAdapter.getData(0, context.viewsData.storage, Context.MethodContext.Storage, Context);
            }

            // Both buttons share PanelVerificationData, so checking this one unchecks
            // rbBlackOnWhite, whose handler then does nothing; white-on-black ends as the active
            // method.
            rbWhiteOnBlack.Checked = false;
            rbWhiteOnBlack.Checked = true;
        }

        /// <summary>
        /// Marshals a trigger from another thread onto the UI thread, then runs the play path.
        /// </summary>
        private void ExternTrigger ()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ExternTrigger));
                return;
            }

            try
            {
                context.ExtTrigger -= ExternTrigger;
                btnPlay_Click(null, null);
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            finally
            {
                // Removing before adding leaves exactly one subscription, even though
                // btnPlay_Click has already added one back: remove, no-op remove, add, then remove
                // and add again gives one.
                context.ExtTrigger -= ExternTrigger;
                context.ExtTrigger += ExternTrigger;
            }
        }

        private void rbWhiteOnBlack_CheckedChanged(object sender, EventArgs e)
        {
            if (rbWhiteOnBlack.Checked)
            {
                Context.MethodContext.SetCurrentMethodByName("VERIFICATION_WhiteOnBlack");
                if ( Context.ResultViews != null)
                {
                    // Assigning the property to itself runs its setter again after the method
                    // change.
                    Context.ResultViews = Context.ResultViews;
                }
            }
        }

        private void rbBlackOnWhite_CheckedChanged(object sender, EventArgs e)
        {
            if (rbBlackOnWhite.Checked)
            {
                Context.MethodContext.SetCurrentMethodByName("VERIFICATION_BlackOnWhite");
                if (Context.ResultViews != null)
                {
                    Context.ResultViews = Context.ResultViews;
                }
            }
        }

        public ctrlVerification()
        {
            InitializeComponent();
            lblVerification.Text = Properties.Resources.Verify;
            lblImagingDevice.Text = Properties.Resources.ImagingDevice;
            lblLastCalibrationDate.Text = Properties.Resources.LastCalibrationDate;
            nextCalibrationLabel.Text = Properties.Resources.DueCalibrationDate;
            lblLastVerification.Text = Properties.Resources.LastVerificationDate;
            lblNextVerification.Text = Properties.Resources.DueVerificationDate;
            lblVerificationData.Text = Properties.Resources.VerificationData;
            rbBlackOnWhite.Text = Properties.Resources.BlackColoniesOnWhiteBackground;
            rbWhiteOnBlack.Text = Properties.Resources.WhiteColoniesOnBlackBackground;
            lblAdmissibleResults.Text = Properties.Resources.AdmissibleResults;  
        }

        

        /// <summary>
        /// Only CountResults refreshes the grid; other property changes reach the controls through
        /// their data bindings.
        /// </summary>
        private void ModelView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CountResults")
            {
                dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults();
                dataDialogPanel1.Read();
            }
        }

        /// <summary>
        /// Unsubscribes from ExtTrigger while the run is in progress so a trigger in that time is
        /// not handled; exceptions are written to the console and swallowed, and finally
        /// resubscribes.
        /// </summary>
        private void btnPlay_Click(object sender, EventArgs e)
        {
            try
            {
                context.ExtTrigger -= ExternTrigger;
                _modelView.ButtonPlay();
                // Builds text such as "<<label: a, b, c>>" from the three admissible results as
                // they stand after ButtonPlay.
                Context.MethodContext.Comments = "<<" + Properties.Resources.AdmissibleResults + ": " + _modelView.AdmissibleResults_1mm + ", " + _modelView.AdmissibleResults_2mm + ", " + _modelView.AdmissibleResults_3mm + ">>";
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            finally
            {
                context.ExtTrigger += ExternTrigger;
            }
        }

        private void lblAccept_Click(object sender, EventArgs e)
        {
            _modelView.ButtonSaveCount();
            // Re-reads the grid after the save.
            dataDialogPanel1.Read();
        }

        private void lblDiscard_Click(object sender, EventArgs e)
        {
            _modelView.ButtonDiscardNotSavedCountRun();
        }

        private void btnCloseUpToRoot_Click(object sender, EventArgs e)
        {
            // The model view is closed before the control itself.
            _modelView.ButtonClose();
            Closing();
        }
    }
}
