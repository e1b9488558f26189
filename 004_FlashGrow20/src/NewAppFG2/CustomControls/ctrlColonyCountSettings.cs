/*
 * Declares the fields of a settings control derived from ctrlBase and attaches hover hints to many
 * of them. The fields cover the method name and description, colony class inputs with diameter,
 * limit and colour pickers, image capture inputs, drawing and run options, and two advanced tabs
 * of track bars. Four model-view fields from the ModelViews namespace sit beside the controls.
 * CreateToolTips reads the control fields, so they must already hold their controls before it
 * runs. Each call builds new ToolTip objects and does not reuse earlier ones.
 */
using System.Windows.Forms;

using DialogTools;
using GraphicTools;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlColonyCountSettings : ctrlBase
    {        
        /// <summary>
        /// Model view for the colony count settings themselves. It is private, so only this class
        /// can reach it.
        /// </summary>
        private ModelViews.ctrlColonyCountSettings_MV _modelView;
        /// <summary>
        /// Image capture model view, declared protected, unlike the other three. A class deriving
        /// from this control can therefore read or replace it.
        /// </summary>
        protected ModelViews.ctrlImageCaptureSettings_MV _modelViewImageCapture;
        /// <summary>
        /// Model view for the drawing and run option settings.
        /// </summary>
        private ModelViews.ctrlOptionsSettings_MV _modelViewOptionsSettings;
        /// <summary>
        /// Model view whose type name ties it to the advanced parameters shown on the track bar
        /// tabs.
        /// </summary>
        private ModelViews.ctrlSatParameters_MV _modelViewAdvancedParameters;

        /// <summary>
        /// Container typed as IContainer. None of the ToolTip objects made in CreateToolTips are
        /// added to it, because each one uses the parameterless constructor.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Fields from here down hold the visual controls. CreateToolTips uses them as they stand
        /// when it runs.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel PanelMain;
        private System.Windows.Forms.Panel PanelCaption;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblColonyCount;
        private System.Windows.Forms.Button btnCloseUpToRoot;
        private System.Windows.Forms.Button btnReturnToParent;
        private System.Windows.Forms.GroupBox gbMethodDefinition;
        /// <summary>
        /// Outer tab control. The declared tab pages are colony classes, image capture, options
        /// settings and two advanced pages.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlParent;
        private System.Windows.Forms.TabPage tabPageColonyClasses;
        private System.Windows.Forms.GroupBox gbColonyClasses;
        private System.Windows.Forms.Label lblCFUAlarm;
        /// <summary>
        /// Upper diameter bound for a colony class, paired with minDiamUpDown. Each of the two gets
        /// its own hint in CreateToolTips.
        /// </summary>
        private System.Windows.Forms.NumericUpDown maxDiamUpDown;
        private System.Windows.Forms.Label lblCFUWarning;
        private System.Windows.Forms.Label lblUpper;
        private System.Windows.Forms.Label lblLower;
        /// <summary>
        /// The CFU alarm and warning levels are TextBox controls rather than NumericUpDown. What
        /// they hold is free text until some other code parses it.
        /// </summary>
        private System.Windows.Forms.TextBox CFUAlarmLimitBox;
        private System.Windows.Forms.TextBox CFUWarnLimitBox;
        private System.Windows.Forms.Label lblCFULimits;
        private System.Windows.Forms.TextBox UpperLimitBox;
        private System.Windows.Forms.TextBox lowerLimitBox;
        private System.Windows.Forms.Label lblLowerLimit;
        private System.Windows.Forms.NumericUpDown minDiamUpDown;
        private System.Windows.Forms.Label lblMaxDiameter;
        private System.Windows.Forms.Label lblMinDiameter;
        /// <summary>
        /// Colour pickers come from the DialogTools library referenced above. The fields name the
        /// type in full, so they do not depend on that using directive.
        /// </summary>
        private DialogTools.SingleColorBox scbClassMarkColor;
        private System.Windows.Forms.Label lblClassMarkColor;
        private System.Windows.Forms.TextBox txtColonyClassId;
        private System.Windows.Forms.Label lblColonyClassId;
        /// <summary>
        /// Two-colour picker. CreateToolTips gives it the method settings hint.
        /// </summary>
        private DialogTools.TwinColorBox twinColorBox;
        private System.Windows.Forms.TabPage tabImageCapture;
        private System.Windows.Forms.GroupBox gbCommonValues;
        private System.Windows.Forms.GroupBox gbViewMode;
        private System.Windows.Forms.Label lblViewModeCluster;
        private System.Windows.Forms.Label lblViewModeBasin;
        private System.Windows.Forms.Label lblViewModeArea;
        private System.Windows.Forms.Label lblViewModeRegion;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Label lblMethodDescription;
        private System.Windows.Forms.Label lblMethodName;
        private System.Windows.Forms.TextBox txtMethodName;
        private System.Windows.Forms.TextBox txtMethodDescription;
        private System.Windows.Forms.TextBox txtValidArea;
        private System.Windows.Forms.Label lblValidArea;
        private System.Windows.Forms.Label lblResults;
        /// <summary>
        /// Data dialog panel from DialogTools, declared here but not used by the methods in this
        /// file.
        /// </summary>
        private DialogTools.DataDialogPanel dataDialogPanel1;
        /// <summary>
        /// Declared as a Label even though its name starts with btn. It is the only image capture
        /// control that CreateToolTips gives a hint to.
        /// </summary>
        private System.Windows.Forms.Label btnPerformAutoexposureAndAplyValue;
        private System.Windows.Forms.ComboBox cmbLigthingMode;
        private System.Windows.Forms.CheckBox chkAutomaticExposureTime;
        private System.Windows.Forms.Label offYLabel;
        private System.Windows.Forms.NumericUpDown offYUpDown;
        private System.Windows.Forms.Label offXLabel;
        private System.Windows.Forms.NumericUpDown offXUpDown;
        private System.Windows.Forms.Label lightingModeLabel;
        private System.Windows.Forms.Label imageDiameterLabel;
        private System.Windows.Forms.NumericUpDown imageDiameterUpDown;
        private System.Windows.Forms.Label plateDiameterLabel;
        private System.Windows.Forms.NumericUpDown plateDiameterUpDown;
        private System.Windows.Forms.NumericUpDown exposureUpDown;
        private System.Windows.Forms.Label exposureLabel;
        private System.Windows.Forms.TabPage tabOptionsSettings;
        private System.Windows.Forms.Label lblDrawing;
        private System.Windows.Forms.CheckBox chkPlateDiameter;
        private System.Windows.Forms.CheckBox chkMinDiameter;
        private System.Windows.Forms.CheckBox chkThresholdToBack;
        /// <summary>
        /// These four btnColor fields are Labels, each declared next to a SingleColorBox field for
        /// the same drawing element.
        /// </summary>
        private System.Windows.Forms.Label btnColorSpiralGrid;
        private System.Windows.Forms.Label btnColorCountedLimits;
        private System.Windows.Forms.Label btnColorPlateLimits;
        private System.Windows.Forms.Label btnColorImageLimits;
        private System.Windows.Forms.TextBox txtDilutionFactor;
        private System.Windows.Forms.TextBox txtInoculatedVolume;
        private System.Windows.Forms.ComboBox cmbInoculationMode;
        private System.Windows.Forms.ComboBox cmbResultsGroup;
        private DialogTools.SingleColorBox singleColorCountedLimits;
        private DialogTools.SingleColorBox singleColorSpiralGrid;
        private DialogTools.SingleColorBox singleColorPlateLimits;
        private DialogTools.SingleColorBox singleColorImageLimits;
        private DialogTools.SingleColorBox singleColorBox2;
        private DialogTools.SingleColorBox singleColorBox1;
        private System.Windows.Forms.Label lblRunEditableValues;
        private System.Windows.Forms.CheckBox autoIncCheckBox;
        private System.Windows.Forms.CheckBox manualCorrectionCheckBox;
        private System.Windows.Forms.CheckBox spiralModeCheckBox;
        private System.Windows.Forms.CheckBox resultsGroupCheckBox;
        private System.Windows.Forms.CheckBox dilutionFactorCheckBox;
        private System.Windows.Forms.CheckBox inoculatedVolumeCheckBox;
        private System.Windows.Forms.Label countedLimitsLabel;
        private System.Windows.Forms.Label imageLimitsLabel;
        private System.Windows.Forms.Label gridColorLabel;
        private System.Windows.Forms.NumericUpDown lineThicknessUpDown;
        private System.Windows.Forms.Label lineThicknessLabel;
        private System.Windows.Forms.Label plateLimitsLabel;
        private System.Windows.Forms.TabPage tabAdvanced1;
        /// <summary>
        /// Every TrackBar field in this class is public, fourteen in all, so code outside the class
        /// can read or set them directly. Each of them gets its own hint in CreateToolTips.
        /// </summary>
        public System.Windows.Forms.TrackBar tbMergeLatitude;
        private System.Windows.Forms.Label lblMergeLatitude;
        private System.Windows.Forms.CheckBox chkBackless;
        public System.Windows.Forms.TrackBar clrLatitudeBar;
        private System.Windows.Forms.CheckBox chkFillHoles;
        private System.Windows.Forms.Label lblSmoothing;
        /// <summary>
        /// A NumericUpDown despite the txt prefix. The smoothing hint is attached to it and to
        /// lblSmoothing, but not to chkSmoothing.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtSmoothing;
        private System.Windows.Forms.Label latitudeLabel;
        private System.Windows.Forms.Label clrClusteringLabel;
        private System.Windows.Forms.Label segmentationLabel;
        private System.Windows.Forms.Label thrToBackLabel;
        public System.Windows.Forms.TrackBar thrToBackBar;
        private System.Windows.Forms.Label colorThrLabel;
        public System.Windows.Forms.TrackBar colorThrBar;
        private System.Windows.Forms.Label ctrGradLabel;
        private System.Windows.Forms.Label ctrAcutanceLabel;
        private System.Windows.Forms.Label chromaWeightLabel;
        public System.Windows.Forms.TrackBar chromaWeightBar;
        public System.Windows.Forms.TrackBar ctrAccutanceBar;
        public System.Windows.Forms.TrackBar ctrGradBar;
        private System.Windows.Forms.Label flatGradLabel;
        private System.Windows.Forms.Label flatAngleLabel;
        private System.Windows.Forms.Label flatDifLabel;
        public System.Windows.Forms.TrackBar flatDifBar;
        public System.Windows.Forms.TrackBar flatAngleBar;
        public System.Windows.Forms.TrackBar flatGradBar;
        private System.Windows.Forms.TabPage tabAdvanced2;
        public System.Windows.Forms.TrackBar tbMinRelSize;
        private System.Windows.Forms.Label lblMinRelSize;
        public System.Windows.Forms.TrackBar tbRidgeAngle;
        private System.Windows.Forms.Label lblRidgeAngle;
        public System.Windows.Forms.TrackBar tbMinDistance;
        private System.Windows.Forms.Label lblMaxOverlap;
        public System.Windows.Forms.TrackBar tbMaxOverlap;
        private System.Windows.Forms.Label lblMinDistance;
        private System.Windows.Forms.Label lblColonyDistinction;
        /// <summary>
        /// Inner tab control for the colony class tabs, holding tabPage1 and tabPage2 as declared.
        /// </summary>
        private System.Windows.Forms.TabControl tabColonyClasses;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        /// <summary>
        /// Add and remove colony class actions are Labels. Their hints are set directly on these
        /// labels.
        /// </summary>
        private System.Windows.Forms.Label lblAddColony;
        private System.Windows.Forms.Label lblRemoveColony;
        private System.Windows.Forms.Button btnSelectClassMarkColor;
        private System.Windows.Forms.Button btnPlay;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnDiscardChanges;
        private System.Windows.Forms.CheckBox chkSmoothing;

        /// <summary>
        /// Gives each listed control a hover hint. The text is read from the strongly typed
        /// Properties.Resources class, so it follows that class's current culture. The method does
        /// not create controls. Every field it touches must already be assigned, since SetToolTip
        /// binds the hint to the object the field holds at that moment. Calling it a second time
        /// creates another set of ToolTip objects on the same controls.
        /// </summary>
        private void CreateToolTips()
        {
            // A separate ToolTip is made for each control here, although one ToolTip can serve
            // several controls, as the smoothing pair at the end shows. Each lives only as a local
            // variable and is not stored in a field.
            ToolTip t = new ToolTip();
            t.SetToolTip(this.btnCloseUpToRoot, Properties.Resources.tipReturnToControlPanel);

            // Both navigation buttons get hints: close up to the root and return to the parent.
            ToolTip t2 = new ToolTip();
            t2.SetToolTip(this.btnReturnToParent, Properties.Resources.tipReturnToParent);

            ToolTip t3 = new ToolTip();
            t3.SetToolTip(this.btnPlay, Properties.Resources.tipBtnPlayCountSettings);

            ToolTip t4 = new ToolTip();
            t4.SetToolTip(this.btnDiscardChanges, Properties.Resources.tipBtnDiscardCountSettings);

            ToolTip t5 = new ToolTip();
            t5.SetToolTip(this.lblAddColony, Properties.Resources.tipBtnAddNewColonyClassCountSettings);

            ToolTip t6 = new ToolTip();
            t6.SetToolTip(this.lblRemoveColony, Properties.Resources.tipBtnRemoveColonyCountSettings);

            ToolTip t7 = new ToolTip();
            t7.SetToolTip(this.txtMethodName, Properties.Resources.tipMethodName);

            ToolTip t8 = new ToolTip();
            t8.SetToolTip(this.txtMethodDescription, Properties.Resources.tipMethodDescription);

            ToolTip t10 = new ToolTip();
            t10.SetToolTip(this.lblViewModeBasin, Properties.Resources.tiplblViewModeBasin);

            ToolTip t11 = new ToolTip();
            t11.SetToolTip(this.lblViewModeArea, Properties.Resources.tiplblViewModeArea);

            ToolTip t12 = new ToolTip();
            t12.SetToolTip(this.lblViewModeRegion, Properties.Resources.tiplblViewModeRegion);

            ToolTip t13 = new ToolTip();
            t13.SetToolTip(this.lblViewModeCluster, Properties.Resources.tiplblViewModeCluster);

            ToolTip t14 = new ToolTip();
            t14.SetToolTip(this.btnSave, Properties.Resources.tipBtnSaveCountSettings);

            // The valid area box is the only control here whose hint resource name uses the
            // tooltip_ prefix.
            ToolTip t16 = new ToolTip();
            t16.SetToolTip(this.txtValidArea, Properties.Resources.tooltip_validAreaBox);

            ToolTip t17 = new ToolTip();            
            t17.SetToolTip(this.txtColonyClassId, Properties.Resources.tipTxtColonyClassName);           

            ToolTip t18 = new ToolTip();
            t18.SetToolTip(this.btnSelectClassMarkColor, Properties.Resources.tipBtnSelectClassMarkColor);

            // Hints for the colony class range inputs follow: minimum and maximum diameter, then
            // the lower and upper limit boxes.
            ToolTip t19 = new ToolTip();
            t19.SetToolTip(this.minDiamUpDown, Properties.Resources.tipMinDiamUpDown);
            ToolTip t20 = new ToolTip();
            t20.SetToolTip(this.maxDiamUpDown, Properties.Resources.tipMaxDiamUpDown);
            ToolTip t21 = new ToolTip();
            t21.SetToolTip(this.lowerLimitBox, Properties.Resources.tipLowerLimitBox);
            ToolTip t22 = new ToolTip();
            t22.SetToolTip(this.UpperLimitBox, Properties.Resources.tipUpperLimitBox);

            // The CFU warning and alarm boxes each get their own hint, separate from the lower and
            // upper limit hints above.
            ToolTip tCFUWarning = new ToolTip();
            tCFUWarning.SetToolTip(this.CFUWarnLimitBox, Properties.Resources.tipCfuWarningLevel);

            ToolTip tCFUAlarm = new ToolTip();
            tCFUAlarm.SetToolTip(this.CFUAlarmLimitBox, Properties.Resources.tipCfuAlarmLevel);

            // Twin colour box hint. The single colour boxes declared above get no hint in this
            // method.
            ToolTip tTwinColorBox = new ToolTip();
            tTwinColorBox.SetToolTip(this.twinColorBox, Properties.Resources.tipTwinColorBoxMethodSettings);

            ToolTip tAutoExposure = new ToolTip();
            tAutoExposure.SetToolTip(this.btnPerformAutoexposureAndAplyValue, Properties.Resources.ToolTip_ComputeAutoexposure);

            // Hints for the fourteen track bars follow, in the order flat gradient, flat angle,
            // flat difference, contour gradient, acutance, threshold to back, colour threshold,
            // chroma weight, latitude, merge latitude, maximum overlap, minimum distance, minimum
            // relative size and ridge angle.
            ToolTip toolTipflatGrad = new ToolTip();
            toolTipflatGrad.SetToolTip(this.flatGradBar, Properties.Resources.tipTrackBarFlatGrad);

            ToolTip toolTipFlatAngle = new ToolTip();
            toolTipFlatAngle.SetToolTip(this.flatAngleBar, Properties.Resources.tipTrackBarFlatAngle);

            ToolTip toolTipFlatDif = new ToolTip();
            toolTipFlatDif.SetToolTip(this.flatDifBar, Properties.Resources.tipTrackBarFlatDiff);

            ToolTip toolTipCtrGrad = new ToolTip();
            toolTipCtrGrad.SetToolTip(this.ctrGradBar, Properties.Resources.tipTrackBarContourGradient);

            ToolTip toolTipCtrAccutance = new ToolTip();
            toolTipCtrAccutance.SetToolTip(this.ctrAccutanceBar, Properties.Resources.tipTrackBarAccutance);

            ToolTip toolTipthrToBack = new ToolTip();
            toolTipthrToBack.SetToolTip(this.thrToBackBar, Properties.Resources.tipTrackBarThresholdToBack);

            ToolTip toolTipColorThreshold = new ToolTip();
            toolTipColorThreshold.SetToolTip(this.colorThrBar, Properties.Resources.tipTrackBarColorThreshold);

            ToolTip toolTipChromaWeight = new ToolTip();
            toolTipChromaWeight.SetToolTip(this.chromaWeightBar, Properties.Resources.tipTrackBarChromaWeight);

            ToolTip toolTipLatitude = new ToolTip();
            toolTipLatitude.SetToolTip(this.clrLatitudeBar, Properties.Resources.tipTrackBarLatitude);

            ToolTip toolTipMergeLatitude = new ToolTip();
            toolTipMergeLatitude.SetToolTip(this.tbMergeLatitude, Properties.Resources.tipTrackBarMergeLatitude);

            ToolTip toolTipMaxOverlap = new ToolTip();
            toolTipMaxOverlap.SetToolTip(this.tbMaxOverlap, Properties.Resources.tipTrackBarMaxOverlap);

            ToolTip toolTipMinDistance = new ToolTip();
            toolTipMinDistance.SetToolTip(this.tbMinDistance, Properties.Resources.tipTrackBarMinDistance);

            ToolTip toolTipMinRelSize = new ToolTip();
            toolTipMinRelSize.SetToolTip(this.tbMinRelSize, Properties.Resources.tipTrackBarMinRelSize);

            ToolTip toolTipRidgeAngle = new ToolTip();
            toolTipRidgeAngle.SetToolTip(this.tbRidgeAngle, Properties.Resources.tipTrackBarRidgeAngle);

            // The fill holes and backless check boxes on the first advanced tab get hints.
            // chkThresholdToBack and the other option check boxes do not.
            ToolTip toolTipFillHoles= new ToolTip();
            toolTipFillHoles.SetToolTip(this.chkFillHoles, Properties.Resources.tipFillHoles);

            ToolTip toolTipBackless = new ToolTip();
            toolTipBackless.SetToolTip(this.chkBackless, Properties.Resources.tipBackless);

            // One ToolTip carries the same resource text for both the smoothing label and its
            // numeric input, so hovering over either one shows the same hint.
            ToolTip toolTipSmoothing = new ToolTip();
            toolTipSmoothing.SetToolTip(this.lblSmoothing, Properties.Resources.tipSmoothing);
            toolTipSmoothing.SetToolTip(this.txtSmoothing, Properties.Resources.tipSmoothing);



        }

        private void CreateToolTips_ImageCapture()
        {
          
        }
    }
}
