using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlColonyCountSettings : ctrlBase
    {
        /// <summary>
        /// Creates every control field of the screen, named after its field, and lays them out: a
        /// caption, the method's name and description, the tabs of the method (colony classes,
        /// image capture, options, advanced values) and below them the results, view modes and the
        /// play, save and discard buttons.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            foreach (FieldInfo field in typeof(ctrlColonyCountSettings).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (!typeof(Control).IsAssignableFrom(field.FieldType) || field.GetValue(this) != null)
                    continue;
                Control control = (Control)Activator.CreateInstance(field.FieldType);
                control.Name = field.Name;
                field.SetValue(this, control);
            }
            SuspendLayout();
            Size = new Size(440, 810);
            BackColor = Color.White;

            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 44));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            tableLayoutPanel1.Controls.Add(PanelCaption, 0, 0);
            tableLayoutPanel1.Controls.Add(PanelMain, 0, 1);
            PanelCaption.Dock = PanelMain.Dock = DockStyle.Fill;
            PanelCaption.BackColor = Color.LightCyan;
            lblColonyCount.SetBounds(4, 4, 150, 36);
            lblColonyCount.Image = Properties.Resources.newProcess_petit;
            lblColonyCount.ImageAlign = ContentAlignment.MiddleLeft;
            lblColonyCount.TextAlign = ContentAlignment.MiddleRight;
            lblTitle.SetBounds(160, 4, 160, 36);
            lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            btnReturnToParent.SetBounds(326, 4, 40, 36);
            btnReturnToParent.Image = Properties.Resources.ReturnToParent;
            btnCloseUpToRoot.SetBounds(370, 4, 40, 36);
            btnCloseUpToRoot.Text = "X";
            PanelCaption.Controls.AddRange(new Control[] { lblColonyCount, lblTitle, btnReturnToParent, btnCloseUpToRoot });
            Controls.Add(tableLayoutPanel1);

            gbMethodDefinition.Dock = DockStyle.Fill;
            PanelMain.Controls.Add(gbMethodDefinition);
            Rows(gbMethodDefinition, 16, new Control[] { lblMethodName, txtMethodName }, new Control[] { lblMethodDescription, txtMethodDescription }, new Control[] { btnDelete });
            tabControlParent.SetBounds(6, 110, 410, 420);
            tabControlParent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tabControlParent.TabPages.AddRange(new[] { tabPageColonyClasses, tabImageCapture, tabOptionsSettings, tabAdvanced1, tabAdvanced2 });
            gbCommonValues.SetBounds(6, 534, 410, 200);
            gbCommonValues.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel2.SetBounds(6, 738, 410, 44);
            tableLayoutPanel2.ColumnCount = 3;
            for (int i = 0; i < 3; i++)
                tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
            foreach (Button button in new[] { btnPlay, btnSave, btnDiscardChanges })
            {
                button.Dock = DockStyle.Fill;
                button.BackColor = Color.LightCyan;
                tableLayoutPanel2.Controls.Add(button);
            }
            btnPlay.Text = "Play";
            btnSave.Image = Properties.Resources.AcceptButton1;
            btnDiscardChanges.Image = Properties.Resources.DiscardButton1;
            gbMethodDefinition.Controls.AddRange(new Control[] { tabControlParent, gbCommonValues, tableLayoutPanel2 });

            tabColonyClasses.Dock = DockStyle.Fill;
            tabColonyClasses.TabPages.AddRange(new[] { tabPage1, tabPage2 });
            tabPageColonyClasses.Controls.Add(tabColonyClasses);
            gbColonyClasses.Dock = DockStyle.Fill;
            gbColonyClasses.Size = new Size(390, 330);
            Rows(gbColonyClasses, 16, new Control[] { lblColonyClassId, txtColonyClassId, lblAddColony, lblRemoveColony },
                new Control[] { lblClassMarkColor, scbClassMarkColor, btnSelectClassMarkColor }, new Control[] { lblMinDiameter, minDiamUpDown },
                new Control[] { lblMaxDiameter, maxDiamUpDown }, new Control[] { lblLowerLimit, lblLower, lowerLimitBox }, new Control[] { null, lblUpper, UpperLimitBox },
                new Control[] { lblCFULimits, lblCFUWarning, CFUWarnLimitBox }, new Control[] { null, lblCFUAlarm, CFUAlarmLimitBox },
                new Control[] { twinColorBox });
            lblAddColony.Text = "+";
            lblRemoveColony.Text = "-";
            btnSelectClassMarkColor.Text = "...";
            twinColorBox.Size = new Size(380, 120);
            foreach (NumericUpDown diameter in new[] { minDiamUpDown, maxDiamUpDown })
            {
                diameter.DecimalPlaces = 2;
                diameter.Increment = 0.05m;
                diameter.Maximum = 100;
            }

            gbViewMode.Size = new Size(380, 44);
            Rows(tabImageCapture, 8, new Control[] { gbViewMode }, new Control[] { lightingModeLabel, cmbLigthingMode }, new Control[] { chkAutomaticExposureTime },
                new Control[] { exposureLabel, exposureUpDown, btnPerformAutoexposureAndAplyValue }, new Control[] { plateDiameterLabel, plateDiameterUpDown }, new Control[] { imageDiameterLabel, imageDiameterUpDown },
                new Control[] { offXLabel, offXUpDown }, new Control[] { offYLabel, offYUpDown });
            btnPerformAutoexposureAndAplyValue.Text = "Auto";
            exposureUpDown.Maximum = 10000;
            exposureUpDown.DecimalPlaces = 2;
            foreach (NumericUpDown size in new[] { plateDiameterUpDown, imageDiameterUpDown })
                size.Maximum = 200;
            foreach (NumericUpDown offset in new[] { offXUpDown, offYUpDown })
            {
                offset.Minimum = -50;
                offset.Maximum = 50;
                offset.DecimalPlaces = 2;
            }
            Label[] viewModes = { lblViewModeBasin, lblViewModeArea, lblViewModeRegion, lblViewModeCluster };
            for (int i = 0; i < viewModes.Length; i++)
                viewModes[i].SetBounds(8 + 92 * i, 18, 86, 20);
            gbViewMode.Controls.AddRange(viewModes);
            lblViewModeBasin.Text = "Basin";
            lblViewModeArea.Text = "Area";
            lblViewModeRegion.Text = "Region";
            lblViewModeCluster.Text = "Cluster";

            Rows(tabOptionsSettings, 8, new Control[] { lblDrawing }, new Control[] { plateLimitsLabel, singleColorPlateLimits, btnColorPlateLimits },
                new Control[] { imageLimitsLabel, singleColorImageLimits, btnColorImageLimits }, new Control[] { countedLimitsLabel, singleColorCountedLimits, btnColorCountedLimits },
                new Control[] { gridColorLabel, singleColorSpiralGrid, btnColorSpiralGrid }, new Control[] { lineThicknessLabel, lineThicknessUpDown },
                new Control[] { lblRunEditableValues }, new Control[] { resultsGroupCheckBox, cmbResultsGroup }, new Control[] { spiralModeCheckBox, cmbInoculationMode },
                new Control[] { inoculatedVolumeCheckBox, txtInoculatedVolume }, new Control[] { dilutionFactorCheckBox, txtDilutionFactor },
                new Control[] { chkThresholdToBack, chkMinDiameter }, new Control[] { chkPlateDiameter, chkSmoothing }, new Control[] { manualCorrectionCheckBox, autoIncCheckBox },
                new Control[] { singleColorBox1, singleColorBox2 });
            foreach (Label colorButton in new[] { btnColorPlateLimits, btnColorImageLimits, btnColorCountedLimits, btnColorSpiralGrid })
                colorButton.Text = "...";
            lineThicknessUpDown.DecimalPlaces = 1;
            lineThicknessUpDown.Increment = 0.1m;

            Rows(tabAdvanced1, 8, new Control[] { segmentationLabel }, new Control[] { flatGradLabel, flatGradBar }, new Control[] { flatAngleLabel, flatAngleBar },
                new Control[] { flatDifLabel, flatDifBar }, new Control[] { ctrGradLabel, ctrGradBar }, new Control[] { ctrAcutanceLabel, ctrAccutanceBar },
                new Control[] { clrClusteringLabel }, new Control[] { thrToBackLabel, thrToBackBar }, new Control[] { colorThrLabel, colorThrBar },
                new Control[] { chromaWeightLabel, chromaWeightBar }, new Control[] { latitudeLabel, clrLatitudeBar }, new Control[] { lblMergeLatitude, tbMergeLatitude },
                new Control[] { lblSmoothing, txtSmoothing, chkFillHoles, chkBackless });
            Rows(tabAdvanced2, 8, new Control[] { lblColonyDistinction }, new Control[] { lblMinDistance, tbMinDistance }, new Control[] { lblMaxOverlap, tbMaxOverlap },
                new Control[] { lblRidgeAngle, tbRidgeAngle }, new Control[] { lblMinRelSize, tbMinRelSize });
            foreach (TrackBar bar in new[] { flatGradBar, flatAngleBar, flatDifBar, ctrGradBar, ctrAccutanceBar, thrToBackBar, colorThrBar, chromaWeightBar, clrLatitudeBar,
                tbMergeLatitude, tbMinDistance, tbMaxOverlap, tbRidgeAngle, tbMinRelSize })
            {
                bar.Maximum = 100;
                bar.TickFrequency = 10;
                bar.AutoSize = false;
                bar.Size = new Size(200, 28);
            }
            txtSmoothing.Maximum = 10;

            Rows(gbCommonValues, 16, new Control[] { lblResults }, new Control[] { dataDialogPanel1 }, new Control[] { lblValidArea, txtValidArea });
            dataDialogPanel1.Size = new Size(390, 110);
            ResumeLayout(false);
        }

        /// <summary>
        /// Places the rows of controls in the container from the top, each row's controls side by
        /// side; labels size to their text, and their row is placed again when they do. A null
        /// leaves a label's place empty.
        /// </summary>
        static void Rows(Control container, int top, params Control[][] rows)
        {
            int y = top;
            foreach (Control[] row in rows)
            {
                int rowTop = y, height = 0;
                foreach (Control control in row)
                {
                    if (control == null)
                        continue;
                    if (control is Label || control is CheckBox)
                    {
                        control.AutoSize = true;
                        control.SizeChanged += (sender, e) => Place(row, rowTop);
                    }
                    else if (control is TextBox || control is ComboBox || control is NumericUpDown || control is DialogTools.SingleColorBox)
                        control.Width = control is DialogTools.SingleColorBox ? 160 : 110;
                    container.Controls.Add(control);
                    height = Math.Max(height, control.Height);
                }
                Place(row, rowTop);
                y += height + 6;
            }
        }

        static void Place(Control[] row, int y)
        {
            int x = 8;
            foreach (Control control in row)
            {
                if (control == null)
                {
                    x += 126;
                    continue;
                }
                control.Location = new Point(x, y + 2);
                x += Math.Max(control.Width, control is Label || control is CheckBox ? 120 : 0) + 6;
            }
        }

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
