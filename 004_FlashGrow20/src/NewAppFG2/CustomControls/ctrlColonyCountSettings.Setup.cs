/*
 * Builds the colony-count method settings control. The constructor first creates the designer
 * controls, then replaces their captions with resource strings and wires click, hover and mouse-up
 * handlers for the buttons, labels, color pickers and segmentation track bars. The accept and
 * reject color boxes share one context-menu handler that translates the menu item texts each time
 * a menu opens, by matching their English captions. ClearBindings tears down the data bindings and
 * several event subscriptions on the model views, the color boxes and the input controls. It also
 * sets the process state to Other, turns off selected-image display and repaints.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Management;

using GraphicTools;
using DialogTools;
using ProcessTools;
using TIS.Imaging;
using NewAppFG2.Properties;


namespace NewAppFG2.CustomControls
{
	public partial class ctrlColonyCountSettings : ctrlBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ctrlColonyCountSettings()
            : base()
        {
			// The designer method has to run first because it creates every control used below;
			// until it runs those fields are null, and the first caption assignment would throw a
			// NullReferenceException.
			InitializeComponent();

            //Localization:
            lblColonyCount.Text = Properties.Resources.ColonyCount;
            // Captions come from Properties.Resources, whose generated properties look strings up
            // through a ResourceManager, so the text follows the culture-specific resources that
            // are available.
            lblTitle.Text = Properties.Resources.MethodSettings;
            gbMethodDefinition.Text = Properties.Resources.MethodDefinition;
            gbCommonValues.Text = Properties.Resources.CommonValues;
            lblMethodName.Text = Properties.Resources.MethodName;
            lblMethodDescription.Text = Properties.Resources.MethodDescription;
            btnDelete.Text = Properties.Resources.DeleteMethod;
            gbViewMode.Text = Properties.Resources.ViewMode;
            lblResults.Text = Properties.Resources.Results;
            lblValidArea.Text = Properties.Resources.ValidArea;
            tabPageColonyClasses.Text = Properties.Resources.tabColonyClasses;
            lblColonyClassId.Text = Properties.Resources.ColonyClassId;
            lblClassMarkColor.Text = Properties.Resources.ClassMarkColor;
            lblMinDiameter.Text = Properties.Resources.MinDiameter;
            lblMaxDiameter.Text = Properties.Resources.MaxDiameter;
            // lblLowerLimit and countedLimitsLabel, further down, both show the CountedLimits
            // resource string.
            lblLowerLimit.Text = Properties.Resources.CountedLimits;
            lblLower.Text = Properties.Resources.Lower;
            lblUpper.Text = Properties.Resources.Upper;
            lblCFULimits.Text = Properties.Resources.CFUmlLimits;
            lblCFUWarning.Text = Properties.Resources.Warning;
            lblCFUAlarm.Text = Properties.Resources.Alarm;
            tabImageCapture.Text = Properties.Resources.ImageCapture;
            lightingModeLabel.Text = Properties.Resources.LightingMode;
            chkAutomaticExposureTime.Text = Properties.Resources.AutomaticExposureTime;
            exposureLabel.Text = Properties.Resources.ExposureTime;
            plateDiameterLabel.Text = Properties.Resources.PlateDiameter;
            imageDiameterLabel.Text = Properties.Resources.ImageDiameter;
            offXLabel.Text = Properties.Resources.ImageOffX;                        
            offYLabel.Text = Properties.Resources.ImageOffY;
            tabOptionsSettings.Text = Properties.Resources.tabOptionSettings;
            lblDrawing.Text = Properties.Resources.Drawing;
            plateLimitsLabel.Text = Properties.Resources.PlateLimits;
            imageLimitsLabel.Text = Properties.Resources.ImageLimits;
            countedLimitsLabel.Text = Properties.Resources.CountedLimits;
            gridColorLabel.Text = Properties.Resources.SpiralGrid;
            lineThicknessLabel.Text = Properties.Resources.LineThickness;
            lblRunEditableValues.Text = Properties.Resources.RunEditableValues;
            resultsGroupCheckBox.Text = Properties.Resources.ResultsGroup;
            spiralModeCheckBox.Text = Properties.Resources.InoculationMode;
            inoculatedVolumeCheckBox.Text = Properties.Resources.InoculatedVolume;
            dilutionFactorCheckBox.Text = Properties.Resources.DilutionFactor;
            chkThresholdToBack.Text = Properties.Resources.ThresholdToBackground;
            chkMinDiameter.Text = Properties.Resources.chkMinDiameter;
            chkPlateDiameter.Text = Properties.Resources.chkPlateDiameter;
            manualCorrectionCheckBox.Text = Properties.Resources.InteractiveColonyCounting;
            autoIncCheckBox.Text = Properties.Resources.Autoincrementplateid;
            chkSmoothing.Text = Properties.Resources.chkSmoothing;
            tabAdvanced1.Text = Properties.Resources.tabAdvanced1;
            chkFillHoles.Text = Properties.Resources.FillHoles;
            lblSmoothing.Text = Properties.Resources.Smoothing;
            segmentationLabel.Text = Properties.Resources.Segmentation;
            clrClusteringLabel.Text = Properties.Resources.ColorClustering;
			chkBackless.Text = Properties.Resources.Backless;
			tabAdvanced2.Text = Properties.Resources.tabAdvanced2;
            lblColonyDistinction.Text = Properties.Resources.ColonyDistinction;

            //Events
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // Buttons share the btn_MouseEnter/btn_MouseLeave hover pair, and the add/remove
            // labels share lbl_MouseEnter/lbl_MouseLeave, so hover styling stays the same across
            // controls of each kind.
            this.btnPerformAutoexposureAndAplyValue.Click += new EventHandler(btnPerformAutoexposureAndAplyValue_Click);
            this.lblAddColony.Click += new EventHandler(lblAddColony_Click);
            this.lblAddColony.MouseEnter += new EventHandler(lbl_MouseEnter);
            this.lblAddColony.MouseLeave += new EventHandler(lbl_MouseLeave);
            // btnPlay, btnDiscardChanges and btnSave route their clicks to handlers named with an
            // lbl prefix; the names are kept as they are.
            this.btnPlay.Click += new EventHandler(lblPlay_Click);
            this.btnPlay.MouseEnter += new EventHandler(btn_MouseEnter);
            this.btnPlay.MouseLeave += new EventHandler(btn_MouseLeave);
            this.lblRemoveColony.Click += new EventHandler(lblRemoveColony_Click);
            this.lblRemoveColony.MouseEnter += new EventHandler(lbl_MouseEnter);
            this.lblRemoveColony.MouseLeave += new EventHandler(lbl_MouseLeave);
            this.btnDiscardChanges.Click += new EventHandler(lblDiscardChanges_Click);
            this.btnDiscardChanges.MouseEnter += new EventHandler(btn_MouseEnter);
            this.btnDiscardChanges.MouseLeave += new EventHandler(btn_MouseLeave);
            this.btnSave.Click += new EventHandler(lblSave_Click);
            this.btnSave.MouseEnter += new EventHandler(btn_MouseEnter);
            this.btnSave.MouseLeave += new EventHandler(btn_MouseLeave);
            this.tableLayoutPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel1_Paint);
            //-----------------------------
            this.btnCloseUpToRoot.Click += new System.EventHandler(this.btnCloseUpToRoot_Click);
            // These two navigation buttons only get click handlers here; no hover styling is
            // attached to them.
            this.btnReturnToParent.Click += new System.EventHandler(this.btnReturnToParent_Click);

            // Tooltips are created once, in the constructor, so they last for the control's whole
            // lifetime; ClearBindings does not remove them.
            this.CreateToolTips();

            this.tabColonyClasses.SelectedIndexChanged += new System.EventHandler(this.tabColonyClasses_SelectedIndexChanged);
            this.btnSelectClassMarkColor.Click += new System.EventHandler(this.btnSelectClassMarkColor_Click);

            this.twinColorBox.countModeLabel.Text = Properties.Resources.CountMode;
            this.twinColorBox.acceptColorsLabel.Text = Properties.Resources.AcceptColors;
            // The label and its color box point to each other through Tag, so a handler that
            // receives either one as sender can reach its partner with a cast of Tag. The reject
            // pair below is linked the same way.
            this.twinColorBox.acceptColorsLabel.Tag = this.twinColorBox.acceptColorsBox;
            this.twinColorBox.acceptColorsBox.Tag = this.twinColorBox.acceptColorsLabel;
            // Both color boxes' context menus share colorJointBox_Opening. Opening fires before a
            // menu is shown, so the item texts are already localized when the user first sees
            // them.
            this.twinColorBox.acceptColorsBox.ContextMenuStrip.Opening += new CancelEventHandler(colorJointBox_Opening);
            this.twinColorBox.rejectColorsLabel.Text = Properties.Resources.RejectColors;
            this.twinColorBox.rejectColorsLabel.Tag = this.twinColorBox.rejectColorsBox;
            this.twinColorBox.rejectColorsBox.Tag = this.twinColorBox.rejectColorsLabel;
            this.twinColorBox.rejectColorsBox.ContextMenuStrip.Opening += new CancelEventHandler(colorJointBox_Opening);


            //Events
            this.lblViewModeCluster.MouseEnter += new EventHandler(lblViewModeCluster_MouseEnter);
            this.lblViewModeBasin.MouseEnter += new EventHandler(lblViewModeBasin_MouseEnter);
            this.lblViewModeArea.MouseEnter += new EventHandler(lblViewModeArea_MouseEnter);
            this.lblViewModeRegion.MouseEnter += new EventHandler(lblViewModeRegion_MouseEnter);
            this.lblViewModeCluster.MouseLeave += new EventHandler(lblViewModeCluster_MouseLeave);
            this.lblViewModeBasin.MouseLeave += new EventHandler(lblViewModeBasin_MouseLeave);
            this.lblViewModeArea.MouseLeave += new EventHandler(lblViewModeArea_MouseLeave);
            this.lblViewModeRegion.MouseLeave += new EventHandler(lblViewModeRegion_MouseLeave);
            // The image-capture tooltips are built after the view-mode hover handlers and before
            // the color buttons are wired; the order carries no data between these steps.
            this.CreateToolTips_ImageCapture();
            // Each drawing-color button has its own click handler, one per drawn element: spiral
            // grid, counted limits, plate limits and image limits.
            this.btnColorSpiralGrid.Click += new EventHandler(btnColorSpiralGrid_Click);
            this.btnColorCountedLimits.Click += new EventHandler(btnColorCountedLimits_Click);
            this.btnColorPlateLimits.Click += new EventHandler(btnColorPlateLimits_Click);
            this.btnColorImageLimits.Click += new EventHandler(btnColorImageLimits_Click);

            this.chkBackless.CheckedChanged += new EventHandler(this.chkBackless_CheckedChanged);

            // Segmentation track bars:
            flatGradBar.MouseUp += new MouseEventHandler(this.flatGradBar_MouseUp);
			// MouseEnter selects a help topic for each bar, and several bars share one topic
			// (flatAngleBar and flatDifBar both use HelpArea). Every bar with help leaves through
			// the same HelpParam_MouseLeave handler.
			flatGradBar.MouseEnter += new System.EventHandler(this.HelpBasin_MouseEnter);
			flatGradBar.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);

			flatAngleBar.MouseUp += new MouseEventHandler(this.flatAngleBar_MouseUp);
			flatAngleBar.MouseEnter += new System.EventHandler(this.HelpArea_MouseEnter);
			flatAngleBar.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);

			flatDifBar.MouseUp += new MouseEventHandler(this.flatDifBar_MouseUp);
			flatDifBar.MouseEnter += new System.EventHandler(this.HelpArea_MouseEnter);
			flatDifBar.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);

			ctrGradBar.MouseUp += new MouseEventHandler(this.ctrGradBar_MouseUp);
			ctrGradBar.MouseEnter += new System.EventHandler(this.HelpRegion_MouseEnter);
			ctrGradBar.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);

			ctrAccutanceBar.MouseUp += new MouseEventHandler(this.ctrAccutanceBar_MouseUp);
			ctrAccutanceBar.MouseEnter += new System.EventHandler(this.HelpRegion_MouseEnter);
			ctrAccutanceBar.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);

			thrToBackBar.MouseUp += new MouseEventHandler(this.thrToBackBar_MouseUp);
			thrToBackBar.MouseEnter += new System.EventHandler(this.HelpColors_MouseEnter);
			thrToBackBar.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);

			colorThrBar.MouseUp += new MouseEventHandler(this.colorThrBar_MouseUp);
			colorThrBar.MouseEnter += new System.EventHandler(this.HelpColors_MouseEnter);
			colorThrBar.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);

			chromaWeightBar.MouseUp += new MouseEventHandler(this.chromaWeightBar_MouseUp);
			// chromaWeightBar, clrLatitudeBar and tbMergeLatitude all show the LayerColors help on
			// hover.
			chromaWeightBar.MouseEnter += new EventHandler(this.LayerColors_MouseEnter);
			chromaWeightBar.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);

			clrLatitudeBar.MouseEnter += new EventHandler(this.LayerColors_MouseEnter);
			clrLatitudeBar.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);
			clrLatitudeBar.MouseUp += new MouseEventHandler(this.clrLatitudeBar_MouseUp);

			tbMergeLatitude.MouseEnter += new EventHandler(this.LayerColors_MouseEnter);
			tbMergeLatitude.MouseLeave += new System.EventHandler(this.HelpParam_MouseLeave);
			// tbMergeLatitude releases into clrLatitudeBar_MouseUp, so a single handler serves
			// both latitude bars.
			tbMergeLatitude.MouseUp += new MouseEventHandler(this.clrLatitudeBar_MouseUp);

			// These last four bars get MouseUp handlers but no hover help.
			tbMaxOverlap.MouseUp += new MouseEventHandler(this.tbMaxOverlap_MouseUp);
			tbMinDistance.MouseUp += new MouseEventHandler(this.tbMinDistance_MouseUp);
			tbRidgeAngle.MouseUp += new MouseEventHandler(this.tbRidgeAngle_MouseUp);
			// tbMinRelSize shares tbMinDistance_MouseUp with tbMinDistance.
			tbMinRelSize.MouseUp += new MouseEventHandler(this.tbMinDistance_MouseUp);

		}

		/// <summary>
		/// Wired here to the Opening event of both color boxes' menus, so sender is the
		/// ContextMenuStrip about to open, and the loop walks its items.
		/// </summary>
		private void colorJointBox_Opening(object sender, CancelEventArgs e)
		{
			// Localization of colorJointBox
			foreach (ToolStripItem colorJointToolStripItem in (sender as ContextMenuStrip).Items)
			{
				// Items are matched on their current text, and only the nine English captions
				// listed are replaced. For example, "Merge Pair" becomes Resources.MergePair on
				// the first opening. On later openings the text no longer equals "Merge Pair"
				// (unless the translation is identical), so no case matches and the item is left
				// as it is. Unlisted items are never changed.
				switch (colorJointToolStripItem.Text)
				{
					case "Clear All":
						colorJointToolStripItem.Text = Properties.Resources.ClearAll;
						break;
					case "Accept All":
						colorJointToolStripItem.Text = Properties.Resources.AcceptAll;
						break;
					case "Reject All":
						colorJointToolStripItem.Text = Properties.Resources.RejectAll;
						break;
					case "Split All":
						colorJointToolStripItem.Text = Properties.Resources.SplitAll;
						break;
					case "Merge All":
						colorJointToolStripItem.Text = Properties.Resources.MergeAll;
						break;
					case "Merge Pair":
						colorJointToolStripItem.Text = Properties.Resources.MergePair;
						break;
					case "Accept Layer":
						colorJointToolStripItem.Text = Properties.Resources.AcceptLayer;
						break;
					case "Reject Layer":
						colorJointToolStripItem.Text = Properties.Resources.RejectLayer;
						break;
					case "Split Layer":
						colorJointToolStripItem.Text = Properties.Resources.SplitLayer;
						break;
				}
			}
		}

		/// <summary>
		/// Detaches this control from its data so that it can be bound again later. It mirrors the
		/// bindings and subscriptions on the model views and input controls, including the
		/// accept/reject boxes, and finishes with a repaint.
		/// </summary>
		public override void ClearBindings()
        {
            // The process state is set to Other before any binding is removed.
            Context.State = ProcessContext.ProcessState.Other;

            //properties
            txtMethodName.DataBindings.Clear();
            twinColorBox.DataBindings.Clear();
            txtMethodDescription.DataBindings.Clear();
            txtColonyClassId.DataBindings.Clear();
            scbClassMarkColor.DataBindings.Clear();
            txtValidArea.DataBindings.Clear();
            minDiamUpDown.DataBindings.Clear();
            maxDiamUpDown.DataBindings.Clear();
            lowerLimitBox.DataBindings.Clear();
            UpperLimitBox.DataBindings.Clear();
            CFUWarnLimitBox.DataBindings.Clear();
            CFUAlarmLimitBox.DataBindings.Clear();

            // Removing these handlers means later PropertyChanged notifications from the method
            // context and the model view no longer call into this control. Removing a handler that
            // is not attached does nothing.
            context.MethodContext.PropertyChanged -= this.contextMethodContext_PropertyChanged;
            _modelView.PropertyChanged -= this._modelView_PropertyChanged;


            // Removing a freshly created delegate works because delegate equality compares the
            // target and the method, so it matches the instance that was added earlier.
            twinColorBox.Event -= new GenericEventHandler(twinColorBox_Event);
            // Controls lists only the direct children of this control, which is why the accept and
            // reject boxes nested inside twinColorBox get their Enter handlers removed separately
            // below.
            foreach (Control ctrl in Controls)
            {
                ctrl.Enter -= new EventHandler(Control_Enter);
            }
            twinColorBox.acceptColorsBox.Enter -= new EventHandler(Control_Enter);
            twinColorBox.rejectColorsBox.Enter -= new EventHandler(Control_Enter);
            // The accept and reject labels' click handlers are removed in the same pass as their
            // boxes' Enter handlers.
            twinColorBox.acceptColorsLabel.Click -= new EventHandler(this.interactiveLabel_Click);
            twinColorBox.rejectColorsLabel.Click -= new EventHandler(this.interactiveLabel_Click);

            // The add and remove colony labels carry data bindings too, which are cleared with the
            // rest.
            lblAddColony.DataBindings.Clear();
            lblRemoveColony.DataBindings.Clear();

            // Image-capture tab: exposure, geometry and lighting bindings, plus the lighting-mode
            // change handler.
            chkAutomaticExposureTime.DataBindings.Clear();
            exposureUpDown.DataBindings.Clear();
            plateDiameterUpDown.DataBindings.Clear();
            imageDiameterUpDown.DataBindings.Clear();
            offXUpDown.DataBindings.Clear();
            offYUpDown.DataBindings.Clear();
            cmbLigthingMode.DataBindings.Clear();
            cmbLigthingMode.SelectedValueChanged -= new EventHandler(this.cmbLightingMode_SelectedValueChanged);

            // The image-capture model view is detached on its own, separately from _modelView
            // above.
            _modelViewImageCapture.PropertyChanged -= this._modelViewImageCapture_PropertyChanged;

            // Options tab: drawing colors, line thickness, the editable-value check boxes and the
            // inoculation and results-group inputs.
            singleColorPlateLimits.DataBindings.Clear();
            singleColorImageLimits.DataBindings.Clear();
            singleColorCountedLimits.DataBindings.Clear();
            singleColorSpiralGrid.DataBindings.Clear();
            lineThicknessUpDown.DataBindings.Clear();
            resultsGroupCheckBox.DataBindings.Clear();
            spiralModeCheckBox.DataBindings.Clear();
            dilutionFactorCheckBox.DataBindings.Clear();
            inoculatedVolumeCheckBox.DataBindings.Clear();
            manualCorrectionCheckBox.DataBindings.Clear();
            autoIncCheckBox.DataBindings.Clear();
            cmbInoculationMode.DataBindings.Clear();
            cmbResultsGroup.DataBindings.Clear();
            chkPlateDiameter.DataBindings.Clear();
            chkSmoothing.DataBindings.Clear();
            chkThresholdToBack.DataBindings.Clear();
            chkMinDiameter.DataBindings.Clear();
            txtDilutionFactor.DataBindings.Clear();
            txtInoculatedVolume.DataBindings.Clear();
            // The selection-change and validation handlers are removed along with the bindings, so
            // these inputs no longer run their handlers once unbound.
            cmbInoculationMode.SelectedIndexChanged -= new EventHandler(this.cmbInoculationMode_SelectedIndexChanged);
            cmbResultsGroup.SelectedIndexChanged -= new EventHandler(this.cmbResultsGroup_SelectedIndexChanged);
            txtDilutionFactor.Validating -= new CancelEventHandler(this.txtDilutionFactor_Validating);
            txtInoculatedVolume.Validating -= new CancelEventHandler(this.txtInoculatedVolume_Validating);
            // Segmentation
            txtSmoothing.DataBindings.Clear();
            flatGradBar.DataBindings.Clear();
            flatAngleBar.DataBindings.Clear();
            flatDifBar.DataBindings.Clear();
            ctrGradBar.DataBindings.Clear();
            ctrAccutanceBar.DataBindings.Clear();
            thrToBackBar.DataBindings.Clear();
            colorThrBar.DataBindings.Clear();
            chromaWeightBar.DataBindings.Clear();
            clrLatitudeBar.DataBindings.Clear();
            tbMergeLatitude.DataBindings.Clear();
            txtSmoothing.DataBindings.Clear();
            tbMinDistance.DataBindings.Clear();
            tbMaxOverlap.DataBindings.Clear();
            tbRidgeAngle.DataBindings.Clear();
            chkFillHoles.DataBindings.Clear();
			chkBackless.DataBindings.Clear();
			tbMinRelSize.DataBindings.Clear();


            // Turns off display of the selected image in the shared context once the bindings are
            // gone.
            Context.EnableShowSelectedImage = false;


            // Refresh invalidates the control and its children and repaints them immediately
            // instead of waiting for the next paint message.
            Refresh();
		}


	}
}
