/*
 * Handles events for the colony count settings control. Property changes from the model views are
 * routed by property name either to UI updates or to Context.RefreshOperation, which re-runs plate
 * processing from a chosen step such as Shot, RoiLimits, PreProcess, ScaledMap, BuildBlobs or
 * CountResults. Control events such as clicks, slider mouse-ups and combo changes are passed to
 * the model views or to Context. Many handlers check which tab of tabControlParent is selected, so
 * one property change can have different effects on different tabs. While the code itself sets a
 * combo or tab selection, it detaches the matching selection handler so that the change is not
 * sent back into the model view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using FlashGrow20;
using FlashGrow20.Data;
using NewAppFG2.Properties;
using NewAppFG2.CustomControls.ModelViews;
using ProcessTools;
using TIS.Imaging;
using DialogTools;

namespace NewAppFG2.CustomControls
{
	public partial class ctrlColonyCountSettings : ctrlBase
	{

		#region Initializing Methods

		#region Main

		/// <summary>
		/// Routes notifications from the main model view. Property names not listed here are
		/// ignored. The diameter limits and the mark colour re-run processing from BuildBlobs; the
		/// mark colour first regenerates the count results.
		/// </summary>
		private void _modelView_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "SelectedCountMode":
					// Finds the data-source row whose "Mode" column, parsed as an integer, equals
					// the selected enum value. For example, a mode whose enum value is 2 matches
					// the row whose Mode text is "2". If no row matches, the combo is left
					// unchanged. Int32.Parse throws if a Mode cell is not an integer string.
					foreach (DataRow dr in ((DataTable)twinColorBox.countModeCombo.DataSource).Rows)
					{
						if (Int32.Parse(dr["Mode"].ToString()) == (int)_modelView.SelectedCountMode)
						{
							// Display and value members are set before SelectedValue so that the
							// value is looked up in the "Mode" column.
							twinColorBox.countModeCombo.DisplayMember = "Alias";
							twinColorBox.countModeCombo.ValueMember = "Mode";
							twinColorBox.countModeCombo.SelectedValue = dr["Mode"];
							break;
						}
					}
					break;
				case "CountResults":
					// Rebuilds the results grid from a fresh table built from the count results,
					// then reads it so the grid shows the new rows.
					dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults();
					dataDialogPanel1.Read();
					break;
				case "ExistingMethodColonies":
					FillColonyTabs();
					break;
				case "CurrentColonyClassName":
					RefreshCurrentColonyClass();
					break;
				case "CurrentColonyClassMarkColor":
					// Count results are regenerated before the blob rebuild, so the refresh uses
					// results with the new mark colour.
					Context.GenerateCountResults();
					Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.BuildBlobs);
					break;
				case "MinDiameter":
					Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.BuildBlobs);
					break;
				case "MaxDiameter":
					Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.BuildBlobs);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Updates the selected colony tab, which gets the class boxes, and the twin colour box to
		/// the current class. The tab handler is detached during the update so that changing the
		/// tab here does not fire the user-selection path. It is reattached before the grid is read
		/// and the indicator is refreshed. It is not detached inside try/finally, so an exception
		/// here leaves the handler detached.
		/// </summary>
		private void RefreshCurrentColonyClass()
		{
			tabColonyClasses.SelectedIndexChanged -= tabColonyClasses_SelectedIndexChanged;
			SelectCurrentClass();
			AddControlsToTabpage(tabColonyClasses.SelectedTab);
			SetTwinColorBoxDataSource();
			tabColonyClasses.SelectedIndexChanged += tabColonyClasses_SelectedIndexChanged;
			dataDialogPanel1.Read();
			tabColonyClasses.Invalidate();
			RefreshChangesIndicator();
        }

        #endregion


        #region Image Capture

		/// <summary>
		/// What a change does depends on the selected parent tab. On the image capture tab,
		/// lighting changes update the combo, and diameter and offset changes re-run from
		/// RoiLimits. On the two advanced tabs, exposure and lighting re-run from Shot and
		/// diameters re-run from RoiLimits. On any other tab the change is ignored.
		/// </summary>
		private void _modelViewImageCapture_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (tabControlParent.SelectedTab.Name == "tabImageCapture")
			{
				switch (e.PropertyName)
				{
					case "lightingMode":
						SelectCurrentLightingMode();
						break;
					case "PlateDiameter":
						// PlateDiameter changes do nothing while the image capture tab is shown.
						break;
					case "ImageDiameter":
						// The three count-circle values in PlateOperation.vs are set to null
						// before the RoiLimits refresh, so the refresh does not start from the old
						// circle.
						PlateOperation.vs.countCircleDiameter = null;
						PlateOperation.vs.countCircleX = null;
						PlateOperation.vs.countCircleY = null;
						Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.RoiLimits);
						break;
					case "OffsetX":
						Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.RoiLimits);
						break;
					case "OffsetY":
						Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.RoiLimits);
						break;
					default:
						break;
				}
			}
			else if(tabControlParent.SelectedTab.Name == "tabAdvanced1" || tabControlParent.SelectedTab.Name == "tabAdvanced2")
			{
				switch (e.PropertyName)
				{
					case "ExposureTime":
						if (tabControlParent.SelectedTab.Name != "tabImageCapture")
						{
							Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.Shot);
						}
						break;
					case "lightingMode":
						if (tabControlParent.SelectedTab.Name != "tabImageCapture")
						{
							Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.Shot);
						}
						break;
					case "PlateDiameter":
						Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.RoiLimits);
						break;
					case "ImageDiameter":
						Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.RoiLimits);
						break;
					default:
						break;
				}
			}
		}

		#endregion

		#region Advanced Parameters

		/// <summary>
		/// Each case rebuilds one label from three parts: the resource caption, the model-view
		/// value in parentheses, and the matching value from PlateOperation.vs, joined with no
		/// space. For example, a caption "Flat", a model value 5 and a flatGrad of 3 give "Flat
		/// (5)3".
		/// </summary>
		private void _modelViewAdvancedParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "FlatGradient":
					flatGradLabel.Text = Resources.FlatGradient + " (" + _modelViewAdvancedParameters.FlatGradient.ToString() + ")" + PlateOperation.vs.flatGrad.ToString();
					break;
				case "CrestConnection":
					flatAngleLabel.Text = Resources.CrestConnection + " (" + _modelViewAdvancedParameters.CrestConnection.ToString() + ")" + PlateOperation.vs.flatAngle.ToString();
					break;
				case "FlatDiff":
					flatDifLabel.Text = Resources.FlatDiff + " (" + _modelViewAdvancedParameters.FlatDiff.ToString() + ")" + PlateOperation.vs.flatDif.ToString();
					break;
				case "CtrGradient":
					ctrGradLabel.Text = Resources.CtrGradient + " (" + _modelViewAdvancedParameters.CtrGradient.ToString() + ")" + PlateOperation.vs.ctrGrad.ToString();
					break;
				case "CtrAccutance":
					ctrAcutanceLabel.Text = Resources.CtrAccutance + " (" + _modelViewAdvancedParameters.CtrAccutance.ToString() + ")" + PlateOperation.vs.ctrDif.ToString();
					break;
				case "ThrToBack":
					thrToBackLabel.Text = Resources.ThrToBack + " (" + _modelViewAdvancedParameters.ThrToBack.ToString() + ")" + PlateOperation.vs.thrToBack.ToString();
					break;
				case "ColorThreshold":
					colorThrLabel.Text = Resources.ColorThreshold + " (" + _modelViewAdvancedParameters.ColorThreshold.ToString() + ")" + PlateOperation.vs.colorThr.ToString();
					break;
				case "ChromaWeight":
					chromaWeightLabel.Text = Resources.ChromaWeight + " (" + _modelViewAdvancedParameters.ChromaWeight.ToString() + ")" + PlateOperation.vs.chromaWeight.ToString();
					break;
				case "Latitude":
					latitudeLabel.Text = Resources.LayerLatitude + " (" + _modelViewAdvancedParameters.Latitude.ToString() + ")" + PlateOperation.vs.LayerLatitude.ToString();
					break;
				case "MergeLatitude":
					lblMergeLatitude.Text = Resources.MergeLatitude + " (" + _modelViewAdvancedParameters.MergeLatitude.ToString() + ")" + PlateOperation.vs.mergeLatitude.ToString();
					break;
				case "RidgeAngle":
					lblRidgeAngle.Text = Resources.RidgeAngle + " (" + _modelViewAdvancedParameters.RidgeAngle.ToString() + ")" + PlateOperation.vs.ridgeAngle.ToString();
					break;
				case "MinRelSizeBar":
					// The minimum relative size is shown with two decimals, so 0.5 appears as
					// "0.50".
					lblMinRelSize.Text = Resources.MinimumRelativeSize + " (" + _modelViewAdvancedParameters.MinRelSizeBar.ToString() + ")" + PlateOperation.vs.minRelSize.ToString("0.00");
					break;
				case "ShapeMaxOverlap":
					lblMaxOverlap.Text = Resources.MaxOverlap + " (" + _modelViewAdvancedParameters.ShapeMaxOverlap.ToString() + ")" + PlateOperation.vs.maxOvlap.ToString();
					break;
				case "ShapeMinDistance":
					// The distance label divides minDist by pxlmmScaled before showing it. For
					// example, 20 divided by 4 is shown as 5.
					lblMinDistance.Text = Resources.MinDistance + " (" + _modelViewAdvancedParameters.ShapeMinDistance.ToString() + ")" + (PlateOperation.vs.minDist / PlateOperation.vs.pxlmmScaled).ToString();
					break;
				case "CountResults":
					// Count results from this model view refresh the grid only while one of the
					// advanced tabs is shown.
					if (tabControlParent.SelectedTab.Name == "tabAdvanced1" || tabControlParent.SelectedTab.Name == "tabAdvanced2")
					{
						dataDialogPanel1.DataSource = Context.GetTempoTableFromCountResults();
						dataDialogPanel1.Read();
					}
					break;
				case "FillHoles":
					if (tabControlParent.SelectedTab.Name == "tabAdvanced1" || tabControlParent.SelectedTab.Name == "tabAdvanced2")
					{
						// The wait cursor is shown only around the refresh. It is not restored in
						// a finally block, so if the refresh throws, the wait cursor stays.
						Context.ChangeCursor(Cursors.WaitCursor);
						// FillHoles re-runs processing from ScaledMap, while Smoothing further
						// down re-runs it from PreProcess.
						Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.ScaledMap);
						Context.ChangeCursor(Cursors.Default);
					}
					break;
				case "Smoothing":
					if (tabControlParent.SelectedTab.Name == "tabAdvanced1" || tabControlParent.SelectedTab.Name == "tabAdvanced2")
					{
						Context.ChangeCursor(Cursors.WaitCursor);
						Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.PreProcess);
						Context.ChangeCursor(Cursors.Default);
					}
					break;
				default:
					break;
			}
		}

		#endregion

		#region Options Settings

		/// <summary>
		/// A change of the result group first updates the combo. After that, any property change
		/// from this model view re-runs count results while the options tab is shown, including the
		/// result-group change itself.
		/// </summary>
		private void _modelViewOptionSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentResultGroupId")
				SelectCurrentResultGroup();
            if (tabControlParent.SelectedTab.Name == "tabOptionsSettings")
            {
                Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.CountResults);
            }
        }


		/// <summary>
		/// The handler is detached so that setting SelectedItem here does not push the value back
		/// into the model view. Items are matched by name, and the loop does not stop at the first
		/// match, so the last item with that name wins. If nothing matches, the selection is
		/// unchanged. Reattachment is not in a finally block, so an exception leaves the handler
		/// detached.
		/// </summary>
		private void SelectCurrentResultGroup()
		{
			cmbResultsGroup.SelectedIndexChanged -= cmbResultsGroup_SelectedIndexChanged;

			foreach (ResultsGroup item in cmbResultsGroup.Items)
			{
				if (item.name == _modelViewOptionsSettings.SelectedResultGroup.name)
				{
					cmbResultsGroup.SelectedItem = item;
				}
			}

			cmbResultsGroup.SelectedIndexChanged += cmbResultsGroup_SelectedIndexChanged;
		}

		/// <summary>
		/// Works like the result-group selection, but matches spiral modes by id. The finally block
		/// reattaches the handler even if the loop throws, for example when SelectedSpiralMode is
		/// null.
		/// </summary>
		private void SelectCurrentInoculationMode()
		{
			cmbInoculationMode.SelectedIndexChanged -= cmbInoculationMode_SelectedIndexChanged;

			try
			{
				foreach (SpiralMode item in cmbInoculationMode.Items)
				{
					if (item.id == _modelViewOptionsSettings.SelectedSpiralMode.id)
					{
						cmbInoculationMode.SelectedItem = item;
					}
				}
			}
			finally
			{
				cmbInoculationMode.SelectedIndexChanged += cmbInoculationMode_SelectedIndexChanged;
			}
		}

		#endregion

		#endregion


		private void contextMethodContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ThereAreActiveChanges")
			{
				RefreshChangesIndicator();
			}
		}

		/// <summary>
		/// An asterisk after the title marks unsaved active changes in the method context.
		/// </summary>
		private void RefreshChangesIndicator()
		{
			if (context.MethodContext.ThereAreActiveChanges)
				lblTitle.Text = Resources.ColonyCountSettings + "  *";
			else
				lblTitle.Text = Resources.ColonyCountSettings;
		}


		#region Events Handling

		#region Main Events Handling

		/// <summary>
		/// After the restore, the context state is set to match the selected tab. If the selected
		/// colony tab has no child controls, they are added again.
		/// </summary>
		private void lblDiscardChanges_Click(object sender, EventArgs e)
		{
			_modelView.ButtonRestore();
			SetContextStateMatchingSelectedTab();
			if (tabColonyClasses.SelectedTab.Controls.Count == 0)
			{
				AddControlsToTabpage(tabColonyClasses.SelectedTab);
			}
        }


		private void lblPlay_Click(object sender, EventArgs e)
		{
			_modelView.ButtonPlay();
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			// If the user does not confirm, the method returns before anything is deleted.
			if (!Context.GetUserConfirmationToDeleteMethod(this))
				return;
			_modelView.ButtonDeleteMethod();

		}

		private void btnSelectClassMarkColor_Click(object sender, EventArgs e)
		{
			_modelView.ButtonOpenSelectMarkColor();
		}

		private void lblSave_Click(object sender, EventArgs e)
		{
			_modelView.ButtonSave();
		}

		/// <summary>
		/// After the class is added, plate interaction is disabled and the count-mode handler is
		/// called directly with null sender and arguments, so that handler must not use either of
		/// them.
		/// </summary>
		private void lblAddColony_Click(object sender, EventArgs e)
		{
			_modelView.ButtonAddColonyClass();
			Context.PlateOperation.DisableInteraction();
            countModeCombo_SelectedIndexChanged(null, null);
        }

		private void lblRemoveColony_Click(object sender, EventArgs e)
		{
			// Bindings are cleared before the class is deleted and set again only after the
			// current class has been refreshed. Then the last colony tab is selected and filled
			// with controls, and the count-mode handler runs again with null arguments.
			ClearBindings();
			_modelView.ButtonDeleteColonyClass();
			RefreshCurrentColonyClass();
			SetBindings();

			tabColonyClasses.SelectedIndex = tabColonyClasses.TabCount - 1;
			AddControlsToTabpage(tabColonyClasses.SelectedTab);
            countModeCombo_SelectedIndexChanged(null, null);
        }


		private void btnCloseUpToRoot_Click(object sender, EventArgs e)
		{
			// CloseAction decides whether closing goes ahead. This button closes up to the root,
			// while the button below closes back to the parent only.
			if (_modelView.CloseAction())
			{
				ClosingUpToRoot();
			}
		}

		private void btnReturnToParent_Click(object sender, EventArgs e)
		{
			if (_modelView.CloseAction())
			{
				Closing();
			}
		}

		#endregion

		#region Visualization Mode Ligths Events Handling

		/// <summary>
		/// Hovering a view-mode label shows that overlay on the plate. Leaving the label sets the
		/// view mode back to None.
		/// </summary>
		private void lblViewModeRegion_MouseEnter(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.Region;
		}

		private void lblViewModeRegion_MouseLeave(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.None;
		}

		private void lblViewModeCluster_MouseEnter(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.Cluster;
		}

		private void lblViewModeCluster_MouseLeave(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.None;
		}

		private void lblViewModeBasin_MouseEnter(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.Basin;
		}

		private void lblViewModeBasin_MouseLeave(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.None;
		}

		private void lblViewModeArea_MouseEnter(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.Area;
		}

		private void lblViewModeArea_MouseLeave(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.None;
		}

		#endregion

		#region Image Capture Events Handling

		private void cmbLightingMode_SelectedValueChanged(object sender, EventArgs e)
		{
			// SelectedValue is null when nothing is selected, and then the model view is not
			// changed. The unboxing cast needs the value to be a boxed long, or it throws.
			if (cmbLigthingMode.SelectedValue != null)
			{
				_modelViewImageCapture.SelectedLightingMode = (long)cmbLigthingMode.SelectedValue;
			}
		}


		/// <summary>
		/// Finds the lighting mode in the combo's list whose id equals the current method's
		/// lighting mode, and selects it. The DataSource must be a List of LightingMode, or the
		/// cast throws. If no id matches, the selection is unchanged.
		/// </summary>
		private void SelectCurrentLightingMode()
		{
			foreach (FlashGrow20.Data.LightingMode item in (List<FlashGrow20.Data.LightingMode>)cmbLigthingMode.DataSource)
			{
				if (item.id == Context.MethodContext.CurrentMethod.lightingMode.id)
				{
					cmbLigthingMode.SelectedItem = item;
					break;
				}
			}
		}

		#endregion

		#region Options Settings Events Handling

		private void cmbResultsGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The model view is assigned only when the id differs, so the selection that
			// SelectCurrentResultGroup restored is not set again.
			if (_modelViewOptionsSettings.SelectedResultGroup.id != ((ResultsGroup)cmbResultsGroup.SelectedItem).id)
				_modelViewOptionsSettings.SelectedResultGroup = (ResultsGroup)cmbResultsGroup.SelectedItem;
		}

		private void cmbInoculationMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Compares spiral modes by id, as the results group handler does, before assigning the
			// new mode.
			if (_modelViewOptionsSettings.SelectedSpiralMode.id != ((SpiralMode)cmbInoculationMode.SelectedItem).id)
				_modelViewOptionsSettings.SelectedSpiralMode = (SpiralMode)cmbInoculationMode.SelectedItem;
		}

        #endregion
        #region Select Limits Color Events Handling

        /// <summary>
        /// Each limits-colour button passes straight to the options model view, which handles
        /// choosing the colour.
        /// </summary>
        private void btnColorPlateLimits_Click(object sender, EventArgs e)
		{
			_modelViewOptionsSettings.ButtonSelectPlateLimitsColor();
		}

		private void btnColorImageLimits_Click(object sender, EventArgs e)
		{
			_modelViewOptionsSettings.ButtonSelectImageLimitsColor();
		}

		private void btnColorCountedLimits_Click(object sender, EventArgs e)
		{
			_modelViewOptionsSettings.ButtonSelectCountedLimitsColor();
		}

		private void btnColorSpiralGrid_Click(object sender, EventArgs e)
		{
			_modelViewOptionsSettings.ButtonSelectSpiralGridColor();
		}

		#endregion

		#region Advanced Parameters Events Handling


		/// <summary>
		/// These shape sliders refresh on MouseUp rather than on every value change, so blobs are
		/// rebuilt once when the slider is released.
		/// </summary>
		private void tbMinDistance_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.BuildBlobs);
			Context.ChangeCursor(Cursors.Default);
		}

		private void tbRidgeAngle_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.BuildBlobs);
			Context.ChangeCursor(Cursors.Default);
		}

		private void tbMaxOverlap_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(FlashGrow20.PlateOperation.PrcStep.BuildBlobs);
			Context.ChangeCursor(Cursors.Default);
		}

		#region Help Legends Events Handling

		/// <summary>
		/// The help legends set a view mode on hover. In this code the only leave handler is
		/// HelpParam_MouseLeave, which sets the mode back to None.
		/// </summary>
		private void HelpColors_MouseEnter(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.Cluster;
		}

		private void LayerColors_MouseEnter(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.Layer;
		}

		private void HelpRegion_MouseEnter(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.Region;
		}

		private void HelpArea_MouseEnter(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.Area;
		}

		private void HelpBasin_MouseEnter(object sender, EventArgs e)
		{
			Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.Basin;
		}

		private void HelpParam_MouseLeave(object sender, EventArgs e)
		{
			try
			{
				Context.PlateOperation.ViewMode = FlashGrow20.PlateOperation.TASViewMode.None;
			}
			catch (Exception ex)
			{
				// Any exception from setting the view mode is shown as a message box instead of
				// being passed on.
				MessageBox.Show(ex.Message);
			}
		}

		#endregion

		#region New Segmentation Parameters Handlers

		#region Pre-Processing

		#region Flat Gradient

		/// <summary>
		/// The pre-processing and threshold sliders below re-run from PreProcess on release, so
		/// they start earlier in processing than the BuildBlobs sliders above.
		/// </summary>
		private void flatGradBar_MouseUp(object sender, MouseEventArgs e)
		{

			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(PlateOperation.PrcStep.PreProcess);
			Context.ChangeCursor(Cursors.Default);

		}

		#endregion

		#region Flat Angle

		private void flatAngleBar_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(PlateOperation.PrcStep.PreProcess);
			Context.ChangeCursor(Cursors.Default);
		}

		#endregion

		#region Flat Diff

		private void flatDifBar_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(PlateOperation.PrcStep.PreProcess);
			Context.ChangeCursor(Cursors.Default);
		}

		#endregion

		#region Contrast Parameters

		#region Contrast Gradient

		private void ctrGradBar_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(PlateOperation.PrcStep.PreProcess);
			Context.ChangeCursor(Cursors.Default);
		}
		#endregion

		#region Contrast Accutance

		private void ctrAccutanceBar_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(PlateOperation.PrcStep.PreProcess);
			Context.ChangeCursor(Cursors.Default);
		}

		#endregion

		#endregion

		#region Gray Threshold

		private void thrToBackBar_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(PlateOperation.PrcStep.PreProcess);
			Context.ChangeCursor(Cursors.Default);
		}

		#endregion

		#region Color Threshold

		private void colorThrBar_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(PlateOperation.PrcStep.PreProcess);
			Context.ChangeCursor(Cursors.Default);
		}

		#endregion

		#region Chroma Weight

		private void chromaWeightBar_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(PlateOperation.PrcStep.PreProcess);
			Context.ChangeCursor(Cursors.Default);
		}

		#endregion

		#region Latitude

		private void clrLatitudeBar_MouseUp(object sender, MouseEventArgs e)
		{
			Context.ChangeCursor(Cursors.WaitCursor);
			Context.RefreshOperation(PlateOperation.PrcStep.PreProcess);
			Context.ChangeCursor(Cursors.Default);
		}

		#endregion

		#region Segmentation Paramenters (Hydra)

		#region CC Segmentation

		#region Colony Shape Mode

		/// <summary>
		/// Unlike the sliders, a change of shape mode rebuilds blobs as soon as the selection
		/// changes.
		/// </summary>
		private void cmbShapeMode_SelectedIndexChanged(object sender, EventArgs e)
		{
            Context.ChangeCursor(Cursors.WaitCursor);
            Context.RefreshOperation(PlateOperation.PrcStep.BuildBlobs);
            Context.ChangeCursor(Cursors.Default);
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
