using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FlashGrow20.Data;
using NewAppFG2;
using ProcessTools;

namespace FlashGrow20
{
    /// <summary>
    /// The values a plate operation works with, in the units the image processing takes: the
    /// current method's processing values, the device model and calibration of the current
    /// environment, the sizes in pixels of the scaled image, and the results of each colony group.
    /// Values that the operation sets (offsets, plate diameter, valid area, measured levels) are kept
    /// here; until then they come from the method and the calibration.
    /// </summary>
    public class OperationValueSource
    {
        /// <summary>
        /// The settings and results of one colony group (a colony class of the method).
        /// </summary>
        public class Group
        {
            public float pxlMaxDiam, pxlMinDiam;
            public int colonyCount, estim;
            public double countVol, cfuml;
            public ImageProcess.CountMode countMode;
            public string filterString, groupName;
        }

        readonly ProcessContext context;
        readonly List<Group> groups = new List<Group>();

        public OperationValueSource(ProcessContext context)
        {
            this.context = context;
        }

        Method method { get { return context.MethodContext.CurrentMethod; } }
        ImageCaptureContext capture { get { return context.ImageCaptureContext; } }
        DeviceModel model { get { return capture?.DeviceModel; } }
        CalibrationRun calibration { get { return capture?.CalibrationRun; } }
        /// <summary>
        /// Without a method or colony settings the list is empty, so GroupCount is 0.
        /// </summary>
        List<Colony> colonies { get { return method?.colonyClassSettings?.Colonies ?? new List<Colony>(); } }

        #region Colony groups

        public int GroupCount { get { return colonies.Count; } }

        public Group this[int index]
        {
            get
            {
                // Groups are made on first use and then kept, so counts written to a group survive
                // later reads. The settings fields are refilled from the colony on every read.
                while (groups.Count <= index)
                    groups.Add(new Group());
                Group group = groups[index];
                // index must stay below GroupCount: the groups list grows to any index, but this
                // throws past the last colony.
                Colony colony = colonies[index];
                group.pxlMaxDiam = (float)colony.maxDiameter * pxlmmScaled;
                group.pxlMinDiam = (float)colony.minDiameter * pxlmmScaled;
                group.countMode = (ImageProcess.CountMode)colony.CountMode;
                group.filterString = colony.KeptBlobColors ?? string.Empty;
                group.groupName = colony.name;
                return group;
            }
        }

        public void ClearCountResults()
        {
            // Drops the groups along with their counts, and the next read makes fresh ones. The
            // excluded part is reset to 0 as well.
            groups.Clear();
            ExcludedFraction = 0;
        }

        #endregion

        #region Device model and calibration

        public string cameraSN { get { return capture?.ImagingDevice?.CameraSN; } }
        /// <summary>
        /// A model value of 0 or less counts as unset and falls back to the capture context's
        /// value. In that case capture must not be null.
        /// </summary>
        public float mmNominalHeight { get { return model != null && model.NominalHeight > 0 ? model.NominalHeight : capture.NominalHeight; } }
        public float mmNominalDistance { get { return model != null && model.NominalDistance > 0 ? model.NominalDistance : capture.NominalDistance; } }
        /// <summary>
        /// Fixed defaults apply when the model lacks a value: 5 mm, 10 mm and 1536 pixels.
        /// </summary>
        public float mmMaxHorzDev { get { return model != null && model.MaxHorzDev > 0 ? model.MaxHorzDev : 5.0f; } }
        public float mmMaxVertDev { get { return model != null && model.MaxVertDev > 0 ? model.MaxVertDev : 10.0f; } }
        public int nominalPxlHeight { get { return model != null && model.PxlHeight > 0 ? model.PxlHeight : 1536; } }

        float? calOffX, calOffY, calOffZ;
        /// <summary>
        /// A value set here wins over the calibration run's value; with neither, the result is 0.
        /// </summary>
        public float mmCalOffX { get { return calOffX ?? calibration?.OffsetX ?? 0; } set { calOffX = value; } }
        public float mmCalOffY { get { return calOffY ?? calibration?.OffsetY ?? 0; } set { calOffY = value; } }
        public float mmCalOffZ { get { return calOffZ ?? calibration?.OffsetZ ?? 0; } set { calOffZ = value; } }
        public float Circularity70mm;

        /// <summary>
        /// Height in mm of what the camera sees at the plate, after the height offset of the
        /// calibration.
        /// </summary>
        public float mmRealHeight { get { return mmNominalHeight * (mmNominalDistance - mmCalOffZ) / mmNominalDistance; } }

        public float rExposure { get { return model != null && model.RExposure > 0 ? model.RExposure : capture.RExposure; } }
        public float rRedGain { get { return model != null && model.RRedGain > 0 ? model.RRedGain : capture.RRedGain; } }
        public float rBlueGain { get { return model != null && model.RBlueGain > 0 ? model.RBlueGain : capture.RBlueGain; } }
        public float tExposure { get { return model != null && model.TExposure > 0 ? model.TExposure : capture.TExposure; } }
        public float tRedGain { get { return model != null && model.TRedGain > 0 ? model.TRedGain : capture.TRedGain; } }
        public float tBlueGain { get { return model != null && model.TBlueGain > 0 ? model.TBlueGain : capture.TBlueGain; } }
        /// <summary>
        /// The nominal and initial values are the current ones; nothing here tells them apart.
        /// </summary>
        public float rNomExposure { get { return rExposure; } }
        public float rNomRedGain { get { return rRedGain; } }
        public float rNomBlueGain { get { return rBlueGain; } }
        public float tNomExposure { get { return tExposure; } }
        public float tNomRedGain { get { return tRedGain; } }
        public float tNomBlueGain { get { return tBlueGain; } }
        public float rfIniExp { get { return rExposure; } }
        public float trIniExp { get { return tExposure; } }

        float? rInt, rRed, rBlue, tInt, tRed, tBlue;
        public float rIntensity { get { return rInt ?? calibration?.RIntensity ?? 0; } set { rInt = value; } }
        public float rRedLevel { get { return rRed ?? calibration?.RRedLevel ?? 0; } set { rRed = value; } }
        public float rBlueLevel { get { return rBlue ?? calibration?.RBlueLevel ?? 0; } set { rBlue = value; } }
        public float tIntensity { get { return tInt ?? calibration?.TIntensity ?? 0; } set { tInt = value; } }
        public float tRedLevel { get { return tRed ?? calibration?.TRedLevel ?? 0; } set { tRed = value; } }
        public float tBlueLevel { get { return tBlue ?? calibration?.TBlueLevel ?? 0; } set { tBlue = value; } }
        /// <summary>
        /// Plain fields with no calibration fallback; they start at 0.
        /// </summary>
        public float rNomIntensity, rNomRedLevel, rNomBlueLevel, tNomIntensity, tNomRedLevel, tNomBlueLevel;

        /// <summary>
        /// Drops the values measured by a calibration run, so the stored calibration is used again.
        /// </summary>
        public void ClearCalibrationValues()
        {
            calOffX = calOffY = calOffZ = null;
            rInt = rRed = rBlue = tInt = tRed = tBlue = null;
        }

        /// <summary>
        /// A bar at 50 gives a hue shift of 0 and 100 percent saturation and lightness.
        /// </summary>
        public int hueTune { get { return capture.HueTuneBar - 50; } }
        public int satPercent { get { return capture.SatTuneBar * 2; } }
        public int lightPercent { get { return capture.LightTuneBar * 2; } }

        #endregion

        #region Capture

        float? exposure;
        /// <summary>
        /// Exposure of the method in ms, or the one found by the automatic exposure.
        /// </summary>
        public float exposureTime { get { return exposure ?? (float)method.exposureTime; } set { exposure = value; } }
        public int lightMode { get { return (int)method.lightingMode.id; } }

        #endregion

        #region Sizes of the scaled image

        public int pxlScaledHeight { get { return (int)method.imageResolution.height; } }
        /// <summary>
        /// Square: the width is taken equal to the height.
        /// </summary>
        public Size pxlScaledSize { get { return new Size(pxlScaledHeight, pxlScaledHeight); } }
        /// <summary>
        /// Example: a nominal height of 100 mm at a distance of 200 mm, with a Z offset of 20,
        /// gives a real height of 90 mm. A 900-pixel image then gives 10 pixels per mm.
        /// </summary>
        public float pxlmmScaled { get { return pxlScaledHeight / mmRealHeight; } }
        public float pxlScaledOffX { get { return mmCalOffX * pxlmmScaled; } }
        /// <summary>
        /// Y changes sign here, unlike X: at 10 pixels per mm, an offset of -2 mm gives 20 pixels.
        /// </summary>
        public float pxlScaledOffY { get { return -mmCalOffY * pxlmmScaled; } }

        float? plateDiam;
        public float mmPlateDiam { get { return plateDiam ?? (float)method.plateDiameter; } set { plateDiam = value; } }
        public float mmRoiDiam { get { return (float)method.imageDiameter; } }
        public float mmRoiOffX { get { return (float)method.offsetX; } }
        public float mmRoiOffY { get { return (float)method.offsetY; } }
        public float pxlPlateDiam { get { return mmPlateDiam * pxlmmScaled; } }
        /// <summary>
        /// The plate can be no wider than the image is high.
        /// </summary>
        public float pxlMaxPlateDiam { get { return pxlScaledHeight; } }
        public float pxlRoiDiam { get { return mmRoiDiam * pxlmmScaled; } }
        /// <summary>
        /// The valid area is at least 10 mm across.
        /// </summary>
        public float pxlMinRoiDiam { get { return 10.0f * pxlmmScaled; } }
        public float pxlRoiOffX { get { return mmRoiOffX * pxlmmScaled; } }
        public float pxlRoiOffY { get { return mmRoiOffY * pxlmmScaled; } }
        public float ProcessImageDiameter { get { return pxlRoiDiam; } }
        /// <summary>
        /// At least one pixel wide: 0.05 mm at 10 pixels per mm gives 0.5, which is raised to 1.
        /// </summary>
        public float pxlLineWidth { get { return Math.Max(1.0f, (float)method.lineWidth * pxlmmScaled); } }

        float? circleX, circleY, circleDiameter;
        /// <summary>
        /// The valid area; set to null, it goes back to the method's image circle.
        /// </summary>
        public float? countCircleX { get { return circleX ?? pxlRoiOffX; } set { circleX = value; } }
        /// <summary>
        /// Nullable only so that null can reset it; the getter never returns null.
        /// </summary>
        public float? countCircleY { get { return circleY ?? pxlRoiOffY; } set { circleY = value; } }
        public float? countCircleDiameter { get { return circleDiameter ?? ProcessImageDiameter; } set { circleDiameter = value; } }

        /// <summary>
        /// The stored colours are ARGB integers, so their alpha is taken from the value as well.
        /// </summary>
        public Color plateLimitsColor { get { return Color.FromArgb((int)method.plateLimitsColor); } }
        public Color imageLimColor { get { return Color.FromArgb((int)method.imageLimitsColor); } }
        public Color countRegionColor { get { return Color.FromArgb((int)method.countedLimitsColor); } }
        public Color spiralGridColor { get { return Color.FromArgb((int)method.SpiralGridColor); } }

        #endregion

        #region Processing values of the method

        /// <summary>
        /// Values fixed here, not taken from the method: no enhancing, MaxGradFlux contours,
        /// kernels within 8 pixels and 50 percent, and 3 primary steps.
        /// </summary>
        public bool enhance { get { return false; } }
        public int smoothing { get { return (int)method.smoothing; } }
        /// <summary>
        /// Blob smoothing and the minimum contour values reuse the method's smoothing and contour
        /// values.
        /// </summary>
        public int blobSmoothing { get { return (int)method.smoothing; } }
        public int flatGrad { get { return (int)method.FlatGradient; } }
        public int flatAngle { get { return (int)method.CrestConnection; } }
        public int flatDif { get { return (int)method.FlatDiff; } }
        public int ctrGrad { get { return (int)method.CtrGradient; } }
        public int ctrDif { get { return (int)method.CtrAccutance; } }
        public int minCtrGrad { get { return (int)method.CtrGradient; } }
        public int minCtrDif { get { return (int)method.CtrAccutance; } }
        public ImageProcess.CtrMode ctrMode { get { return ImageProcess.CtrMode.MaxGradFlux; } }
        /// <summary>
        /// 8 squared, which is 64.
        /// </summary>
        public int maxKernDistSqr { get { return maxKernDist * maxKernDist; } }
        public int maxKernDist { get { return 8; } }
        public int minKernPcent { get { return 50; } }
        public int thrToBack { get { return (int)method.ThrToBack; } }
        public bool backless { get { return method.Backless > 0; } }
        public int primSteps { get { return 3; } }
        public int colorThr { get { return (int)method.ColorThreshold; } }
        public int mergeLatitude { get { return method.MergeLatitude; } }
        public int chromaWeight { get { return (int)method.ChromaWeight; } }
        public int LayerLatitude { get { return (int)method.Latitude; } }
        public ImageProcess.ShapeMode shapeMode { get { return (ImageProcess.ShapeMode)method.ShapeMode; } }
        public bool fillHoles { get { return method.FillHoles; } }
        /// <summary>
        /// Largest colony diameter in pixels. With no colonies it is 0, as Max would throw on an
        /// empty list.
        /// </summary>
        public float maxBlobSize { get { return colonies.Count == 0 ? 0 : colonies.Max(c => (float)c.maxDiameter) * pxlmmScaled; } }
        /// <summary>
        /// The method's bars run from 0 to 100: the ridge angle is in hundredths of a radian, the
        /// overlap and relative size are fractions, and 50 is a minimum distance of one pixel.
        /// </summary>
        public float ridgeAngle { get { return method.RidgeAngle / 100.0f; } }
        public float maxOvlap { get { return method.ShapeMaxOverlap / 100.0f; } }
        /// <summary>
        /// A distance bar of 100 gives 2 pixels, and 25 gives half a pixel.
        /// </summary>
        public float minDist { get { return method.ShapeMinDistance / 50.0f; } }
        public float minRelSize { get { return method.MinRelSizeBar / 100.0f; } }

        #endregion

        #region Inoculation

        public int spiralMode { get { return (int)method.spiralMode.id; } }
        public double? inoculatedVolume { get { return method.inoculatedVolume; } }
        /// <summary>
        /// With no limit in the spiral mode, the count limit is int.MaxValue.
        /// </summary>
        public int limCount { get { return (int)(method.spiralMode.LimCount ?? int.MaxValue); } }
        public float[] spiralVolumes
        {
            get
            {
                SpiralMode m = method.spiralMode;
                // Always six volumes; a missing one is 0.
                return new[] { m.volume1, m.volume2, m.volume3, m.volume4, m.volume5, m.volume6 }.Select(v => (float)(v ?? 0)).ToArray();
            }
        }
        /// <summary>
        /// Diameters in mm of the seven circles that bound the six rings of the spiral grid, evenly
        /// spaced over the image circle.
        /// </summary>
        public float[] gridDiam { get { return Enumerable.Range(0, 7).Select(i => mmRoiDiam * i / 6.0f).ToArray(); } }

        /// <summary>
        /// Percentage of the plate left out of the count.
        /// </summary>
        public float ExcludedFraction;

        #endregion
    }
}
