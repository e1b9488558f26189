/*
 * Keeps the colony-count settings panel in step with the image processing. Each caption pairs a
 * slider position from the advanced-parameters model view with the live value in the static
 * FlashGrow20.PlateOperation.vs. Toggling the backless checkbox re-runs processing from the
 * ScaledMap step. The autoexposure button hands its work to the image-capture model view. Both
 * handlers show a wait cursor while their synchronous work runs.
 */
using System;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlColonyCountSettings : ctrlBase
    {
        /// <summary>
        /// Each label reads as the localized caption, then the slider position in parentheses, then
        /// the value currently held in vs, so the slider position and the applied value can differ
        /// in scale.
        /// </summary>
        private void ShowSliderValues()
        {
            flatGradLabel.Text = Properties.Resources.FlatGradient + " (" + _modelViewAdvancedParameters.FlatGradient.ToString() + ")" + FlashGrow20.PlateOperation.vs.flatGrad.ToString();
            flatAngleLabel.Text = Properties.Resources.CrestConnection + " (" + _modelViewAdvancedParameters.CrestConnection.ToString() + ")" + FlashGrow20.PlateOperation.vs.flatAngle.ToString();
            flatDifLabel.Text = Properties.Resources.FlatDiff + " (" + _modelViewAdvancedParameters.FlatDiff.ToString() + ")" + FlashGrow20.PlateOperation.vs.flatDif.ToString();
            ctrGradLabel.Text = Properties.Resources.CtrGradient + " (" + _modelViewAdvancedParameters.CtrGradient.ToString() + ")" + FlashGrow20.PlateOperation.vs.ctrGrad.ToString();
            ctrAcutanceLabel.Text = Properties.Resources.CtrAccutance + " (" + _modelViewAdvancedParameters.CtrAccutance.ToString() + ")" + FlashGrow20.PlateOperation.vs.ctrDif.ToString();
            thrToBackLabel.Text = Properties.Resources.ThresholdToBackground + " (" + _modelViewAdvancedParameters.ThrToBack.ToString() + ")" + FlashGrow20.PlateOperation.vs.thrToBack.ToString();
            colorThrLabel.Text = Properties.Resources.ColorThreshold + " (" + _modelViewAdvancedParameters.ColorThreshold.ToString() + ")" + FlashGrow20.PlateOperation.vs.colorThr.ToString();
            chromaWeightLabel.Text = Properties.Resources.ChromaWeight + " (" + _modelViewAdvancedParameters.ChromaWeight.ToString() + ")" + FlashGrow20.PlateOperation.vs.chromaWeight.ToString();
            latitudeLabel.Text = Properties.Resources.LayerLatitude + " (" + _modelViewAdvancedParameters.Latitude.ToString() + ")" + FlashGrow20.PlateOperation.vs.LayerLatitude.ToString();
            lblMergeLatitude.Text = Properties.Resources.MergeLatitude + " (" + _modelViewAdvancedParameters.MergeLatitude.ToString() + ")" + FlashGrow20.PlateOperation.vs.mergeLatitude.ToString();
            lblMaxOverlap.Text = Properties.Resources.MaxOverlap + " (" + _modelViewAdvancedParameters.ShapeMaxOverlap.ToString() + ")" + FlashGrow20.PlateOperation.vs.maxOvlap.ToString();
            // This value is not shown raw: vs.minDist is divided by vs.pxlmmScaled, so a minDist
            // of 30 with a factor of 6 displays as 5.
            lblMinDistance.Text = Properties.Resources.MinDistance + " (" + _modelViewAdvancedParameters.ShapeMinDistance.ToString() + ")" + (FlashGrow20.PlateOperation.vs.minDist / FlashGrow20.PlateOperation.vs.pxlmmScaled).ToString();
            lblRidgeAngle.Text = Properties.Resources.RidgeAngle + " (" + _modelViewAdvancedParameters.RidgeAngle.ToString() + ")" + FlashGrow20.PlateOperation.vs.ridgeAngle.ToString();
            // The "0.00" format shows minRelSize with two decimals, so 0.456 displays as 0.46.
            lblMinRelSize.Text = Properties.Resources.MinimumRelativeSize + " (" + _modelViewAdvancedParameters.MinRelSizeBar.ToString() + ")" + FlashGrow20.PlateOperation.vs.minRelSize.ToString("0.00");
        }

        private void chkBackless_CheckedChanged(object sender, EventArgs e)
        {
            // The wait cursor stays up while RefreshOperation runs on the UI thread, and is reset
            // only once that call returns.
            Context.ChangeCursor(Cursors.WaitCursor);
            Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap); // All process steps must be updated
            Context.ChangeCursor(Cursors.Default);
        }

        private void btnPerformAutoexposureAndAplyValue_Click(object sender, EventArgs e)
        {
            Context.ChangeCursor(Cursors.WaitCursor);

            // The image-capture model view does the autoexposure work, and this handler only wraps
            // the call with the cursor change.
            _modelViewImageCapture.ButtonSetAutoExposure();

            Context.ChangeCursor(Cursors.Default);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer's components container is disposed only on an explicit Dispose
            // (disposing is true) and only if it was created, and the base class is always called
            // afterwards.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
