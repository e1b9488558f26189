/*
 * A view-model for the image capture settings screen that binds exposure, plate and image
 * geometry, offsets, lighting mode and image resolution to the current method in
 * ProcessContext.MethodContext. Lookup lists for resolutions and lighting modes are loaded lazily
 * from storage and cached in two fields, which the Selected setters then search. A method-context
 * change while the process is in the ImageCaptureSettings state re-runs the operation from the
 * CountResults step, and geometry edits clear the cached count circle on PlateOperation.vs so it
 * is recomputed. CloseAction saves pending edits and then reloads the method from storage to drop
 * anything unsaved.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using FlashGrow20;
using FlashGrow20.Data;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// Reads and writes Context.MethodContext.CurrentMethod directly, so edits take effect on the
    /// shared method immediately and are only undone by CloseAction reloading it.
    /// </summary>
    public class ctrlImageCaptureSettings_MV : ModelView
    {
        private List<ImageResolution> _existingImageResolution;
        private List<LightingMode> _existingLightingMode;

        public ctrlImageCaptureSettings_MV(ProcessContext context)
        {
            Context = context;
            Context.PropertyChanged += Context_PropertyChanged;
            Context.MethodContext.PropertyChanged += MethodContext_PropertyChanged;
        }

        /// <summary>
        /// The refresh runs for every property name before the switch, so any change to the method
        /// while on this screen re-runs counting.
        /// </summary>
        private void MethodContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Context.State == ProcessContext.ProcessState.ImageCaptureSettings)
            {
                Context.RefreshOperation(PlateOperation.PrcStep.CountResults);
            }
            switch (e.PropertyName)
            {
                case "ExposureTime":
                    NotifyPropertyChanged("AutomaticExposureTime");
                    NotifyPropertyChanged("ExposureTime");
                    break;
                case "lightingMode":
                    NotifyPropertyChanged("lightingMode");
                    break;
                case "PlateDiameter":
                    NotifyPropertyChanged("PlateDiameter");
                    break;
                default:
                    break;
            }
        }

        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
        }


        #region Current Method properties
        /// <summary>
        /// An exposureTime of 0 means automatic. Setting true writes 0; setting false while
        /// currently automatic asks the plate operation for an automatic exposure value, skipped
        /// when capturing from file; setting false while already manual does nothing.
        /// </summary>
        public bool AutomaticExposureTime
        {
            get => Context.MethodContext.CurrentMethod.exposureTime == 0; set
            {
                if (value)
                {
                    Context.MethodContext.CurrentMethod.exposureTime = 0;
                    NotifyPropertyChanged("AutomaticExposureTime");
                    NotifyPropertyChanged("ExposureTime");
                }
                else if (AutomaticExposureTime)
                {
                    if (!Context.CaptureFromFile)
                    {
                        Context.PlateOperation.SetAutoExposure();
                    }
                    NotifyPropertyChanged("AutomaticExposureTime");
                    NotifyPropertyChanged("ExposureTime");
                }
            }
        }
        public double ExposureTime
        {
            get => Context.MethodContext.CurrentMethod.exposureTime; set
            {
                Context.MethodContext.CurrentMethod.exposureTime = value;
                NotifyPropertyChanged("AutomaticExposureTime");
                NotifyPropertyChanged("ExposureTime");
            }
        }
        /// <summary>
        /// Clears the stored count circle diameter and centre, then refreshes from the RoiLimits
        /// step, and only after that stores the new diameter.
        /// </summary>
        public double PlateDiameter
        {
            get => Context.MethodContext.CurrentMethod.plateDiameter; set
            {
                PlateOperation.vs.countCircleDiameter = null;
                PlateOperation.vs.countCircleX = null;
                PlateOperation.vs.countCircleY = null;
                Context.RefreshOperation(PlateOperation.PrcStep.RoiLimits);
                Context.MethodContext.CurrentMethod.plateDiameter = value;
                NotifyPropertyChanged("PlateDiameter");
            }
        }
        /// <summary>
        /// ImageDiameter, OffsetX and OffsetY each clear only the matching count circle value and
        /// do not trigger a refresh.
        /// </summary>
        public double ImageDiameter
        {
            get => Context.MethodContext.CurrentMethod.imageDiameter; set
            {
                PlateOperation.vs.countCircleDiameter = null;
                Context.MethodContext.CurrentMethod.imageDiameter = value;
                NotifyPropertyChanged("ImageDiameter");
            }
        }

        public double OffsetX
        {
            get => Context.MethodContext.CurrentMethod.offsetX; set
            {
                PlateOperation.vs.countCircleX = null;
                Context.MethodContext.CurrentMethod.offsetX = value;
                NotifyPropertyChanged("OffsetX");
            }
        }

        public double OffsetY
        {
            get => Context.MethodContext.CurrentMethod.offsetY; set
            {
                PlateOperation.vs.countCircleY = null;
                Context.MethodContext.CurrentMethod.offsetY = value;
                NotifyPropertyChanged("OffsetY");
            }
        }

        /// <summary>
        /// Cached after the first non-empty load; if the table returns no rows, the query runs
        /// again on every read. Id, Width and Height are parsed with long.Parse, so a non-numeric
        /// value throws.
        /// </summary>
        public List<ImageResolution> ExistingImagingResolution
        {
            get
            {
                if (_existingImageResolution == null || _existingImageResolution.Count == 0)
                {
                    _existingImageResolution = new List<ImageResolution>();
                    DataTable table = Context.MethodContext.Storage.getDataTable("Select * from ImageResolution;");
                    foreach (DataRow row in table.Rows)
                    {
                        ImageResolution newItem = new ImageResolution();
                        newItem.id = long.Parse(row["id"].ToString());
                        newItem.name = row["Name"].ToString();
                        newItem.width = long.Parse(row["Width"].ToString());
                        newItem.height = long.Parse(row["Height"].ToString());
                        _existingImageResolution.Add(newItem);
                    }
                }
                return _existingImageResolution;
            }
        }

        /// <summary>
        /// Rows named 'None' are excluded by the query, so that mode is never offered for
        /// selection.
        /// </summary>
        public List<LightingMode> ExistingLightingMode
        {
            get
            {
                if (_existingLightingMode == null || _existingLightingMode.Count == 0)
                {
                    _existingLightingMode = new List<LightingMode>();
                    DataTable table = Context.MethodContext.Storage.getDataTable("Select * from LightingMode Where Name <>'None';");
                    foreach (DataRow row in table.Rows)
                    {
                        LightingMode newItem = new LightingMode();
                        newItem.id = long.Parse(row["id"].ToString());
                        newItem.name = row["Name"].ToString();
                        _existingLightingMode.Add(newItem);
                    }
                }
                return _existingLightingMode;
            }
        }

        /// <summary>
        /// The setter searches the cached _existingLightingMode list, so ExistingLightingMode must
        /// have been read first; an id not in the list leaves the method unchanged and raises no
        /// notification.
        /// </summary>
        public long SelectedLightingMode
        {
            get => Context.MethodContext.CurrentMethod.lightingMode.id;
            set
            {
                foreach (LightingMode lightingMode in _existingLightingMode)
                {
                    if (lightingMode.id == value)
                    {
                        Context.MethodContext.CurrentMethod.lightingMode = lightingMode;
                        NotifyPropertyChanged("lightingMode");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Like SelectedLightingMode, but it depends on ExistingImagingResolution having been read
        /// first and raises no PropertyChanged on success.
        /// </summary>
        public long SelectedImageResolution
        {
            get => Context.MethodContext.CurrentMethod.imageResolution.id;
            set
            {
                foreach (ImageResolution imageResolution in _existingImageResolution)
                {
                    if (imageResolution.id == value)
                    {
                        Context.MethodContext.CurrentMethod.imageResolution = imageResolution;
                        break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Recomputes automatic exposure on demand, except when capturing from file; either way
        /// both exposure properties are re-notified.
        /// </summary>
        public void ButtonSetAutoExposure()
        {
            if (!Context.CaptureFromFile)
            {
                Context.PlateOperation.SetAutoExposure();
            }
            NotifyPropertyChanged("AutomaticExposureTime");
            NotifyPropertyChanged("ExposureTime");
        }

        public void ButtonPlay()
        {
            Context.RunCountOperation();
        }

        /// <summary>
        /// Returns false only when a save was attempted and SaveCountSettings reported failure; in
        /// that case the operation and method are left as they are so the user can keep editing.
        /// </summary>
        public bool CloseAction()
        {
            bool ret = true;
            if (Context.MethodContext.ThereAreActiveChanges)
            {
                ret = Context.SaveCountSettings();
            }
            if (ret)
            {
                //Revert changes in method settings
                Context.ClearOperation();
                RestoreMethod();
            }
            return ret;
        }

        //We need to revert all changes in the Method settings
        private void RestoreMethod()
        {
            Context.MethodContext.SetCurrentMethodById(Context.MethodContext.CurrentMethod.Id);
        }
    }
}
