/*
 * Holds the workstation's active configuration (system settings, imaging device, device model,
 * calibration run, barcode reader, language and verification rules) and persists it through
 * IStorage. Setting Storage, and each save method, ends in updateEnvironmentValuesFromStorage.
 * That method rebuilds the device lists, reads the newest non-discarded Environment row and
 * reloads the objects it points to. Device, reader, system and environment records are versioned
 * rather than edited: saves insert new rows, mark superseded ones with DiscardedBy and
 * DiscardedTime, and add an Environment row from GetInsertSentence inside one BEGIN…COMMIT script.
 * The class also opens the serial barcode connection and the flash controller, forwards property
 * changes to bindings, and relays barcodes and external trigger signals to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Text;

using DialogTools;
using ProcessTools;

using FlashGrow20.Data;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

using System.ComponentModel;
using NewAppFG2.Data;
using System.Data;

using System.Drawing;
using System.Configuration;
using FlashGrow20.CommonTools;

namespace NewAppFG2
{
    /// <summary>
    /// The provider attribute exposes these properties to designers and data binding through
    /// PropertyChangedDescriptionProvider. As an IObserver of IDisposable, the context disposes
    /// itself in Notify whenever a subject signals it.
    /// </summary>
    [System.ComponentModel.TypeDescriptionProvider(typeof(PropertyChangedDescriptionProvider))]
    public class ImageCaptureContext : Subject<IDisposable>, INotifyPropertyChanged, System.IDisposable, FlashGrow20.CommonTools.IObserver<System.IDisposable>
    {
        #region Global Variables

        /// <summary>
        /// Callback for external trigger signals; FlashDevice wires the flash controller's
        /// ExternalTrigger event to the method below, which forwards to this.
        /// </summary>
        public Action ExtTrigger;
        public delegate void VoidHandler();

        /// <summary>
        /// Does nothing when ExtTrigger is null, so a trigger that arrives before anyone subscribes
        /// is dropped.
        /// </summary>
        private void ExternalTrigger()
        {
            if (ExtTrigger != null)
                ExtTrigger();

        }

        /// <summary>
        /// Serial connection of the selected barcode reader; the CurrentBarcodeReader setter closes
        /// it and replaces it with the result of NewBarcodeConnection.
        /// </summary>
        public FlashGrow20.ComPortConnection barcodeConn { get; set; }
        /// <summary>
        /// Raised with each barcode once BarcodeReceived has stripped its carriage returns.
        /// </summary>
        public event Action<string> newBarcodeHasBeenRead;

        /// <summary>
        /// ASCII ACK byte; FlashCommand compares the first control byte of the flash reply with it
        /// before waiting for the answer token.
        /// </summary>
        public const byte ACK = 6;

        /// <summary>
        /// Id of the Environment row loaded last. GetInsertSentence writes it as PreviousVersion of
        /// the next row, and SaveCalibrationToStorage links new calibration runs to it.
        /// </summary>
        private int _environmentId;
        public int EnvironmentId { get { return _environmentId; } }
        /// <summary>
        /// Null means the active Environment row has no Language, in which case GetInsertSentence
        /// writes SQL null.
        /// </summary>
        private int? _languageId;
        /// <summary>
        /// Stored on the new Environment row by the system and imaging device saves; the barcode,
        /// system and imaging device saves reset it to empty afterwards.
        /// </summary>
        public string ReasonForChange { get; set; }

        private bool _disableExternalCounter;

        public bool DisableExternalCounter
        {
            get { return _disableExternalCounter; }
            set { _disableExternalCounter = value; }
        }


        /// <summary>
        /// Reading the language when none is loaded stores 0 in _languageId, so a later
        /// GetInsertSentence writes 0 instead of null. Setting it narrows the long to int and flags
        /// unsaved changes.
        /// </summary>
        public long SelectedLanguage
        {
            get
            {
                if (_languageId == null)
                    _languageId = 0;

                return _languageId.Value;
            }
            set
            {
                _languageId = (int)value;
                ThereAreActiveChanges = true;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Must be set before ImageHandler is first read, because that getter takes its storage
        /// from imagesData.
        /// </summary>
        public ImagesData imagesData { get; set; }

        private SystemContext systemContext;
        /// <summary>
        /// Created on first access and subscribed once, so its DaysToLapsePwd changes are re-raised
        /// here. The save methods and GetInsertSentence use the systemContext field directly and
        /// rely on this getter having run first.
        /// </summary>
        public SystemContext SystemContext
        {
            get
            {
                if (systemContext == null)
                {
                    systemContext = new SystemContext();
                    systemContext.PropertyChanged += systemContext_PropertyChanged;
                }

                return systemContext;
            }
        }
        void systemContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DaysToLapsePwd is forwarded, matching the DaysToLapsePwd pass-through property;
            // other SystemContext changes are not re-raised.
            if (e.PropertyName == "DaysToLapsePwd")
                NotifyPropertyChanged("DaysToLapsePwd");
        }

        private FlashGrow20.CommonTools.IImageHandler _imageHandler;
        public FlashGrow20.CommonTools.IImageHandler ImageHandler
        {
            get
            {
                // Built lazily as the SQLite handler. The cast needs imagesData.storage to be a
                // SQLiteStorage: a different type throws InvalidCastException on first read, and a
                // null imagesData throws NullReferenceException.
                if(_imageHandler == null)
                {
                    _imageHandler = new FlashGrow20.CommonTools.ImageHandler_SQLite();
                    ((FlashGrow20.CommonTools.ImageHandler_SQLite)_imageHandler).Storage = (FlashGrow20.Data.SQLiteStorage)imagesData.storage;

                }
                return _imageHandler;
            }

        }

        public ImageCaptureContext()
        {
        }

        /// <summary>
        /// Assigning Storage here triggers a full reload through
        /// updateEnvironmentValuesFromStorage; the parameterless constructor loads nothing until
        /// Storage is set.
        /// </summary>
        public ImageCaptureContext(FlashGrow20.Data.IStorage storage)
        {
            Storage = storage;
        }
        #endregion Global Variables

        /// <summary>
        /// Supplies the dilution factor and inoculated volume ranges that the system and imaging
        /// device saves write into ValueLimits, so it must be set before those saves run.
        /// </summary>
        public ProcessContext ProcessContext { get; set; }

        #region Private Variables      

        /// <summary>
        /// Unsaved-changes flag for bindings; setters of tracked settings raise it and
        /// updateEnvironmentValuesFromStorage clears it.
        /// </summary>
        private bool thereAreActiveChanges;

        private FlashGrow20.Data.BarcodeReader _currentBarcodeReader;

        /// <summary>
        /// Device created by RegisterDeviceDialog; it becomes ImagingDevice after the environment
        /// has been reloaded.
        /// </summary>
        private ImagingDevice _candidateDevice;
        /// <summary>
        /// Cache filled by UpdateDeviceModels; ExistingDeviceModels reloads it when it is null or
        /// empty.
        /// </summary>
        private List<DeviceModel> _existingDeviceModels;

        private List<ImagingDevice> _existingImagingDevices;

        // FlashGrow Image Operation properties
        private FlashGrow20.PlateOperation plateOperation;

        private int userId;
        private bool forceNewVerification;
        private String lastVerificationCameraSN;
        private DateTime lastVerificationDate;
        /// <summary>
        /// Loaded from the Environment row; NeedForVerification adds this many days to
        /// LastVerificationDate.
        /// </summary>
        private double daysBetweenVerifications;
        private double minutesForAutomaticLogout;


    #endregion Private Variables
    #region public Properties

        public List<FlashGrow20.Data.BarcodeReader> ExistingBarcodeReaders
        {
            get
            {

                // Not cached: each read queries the non-discarded BarcodeReader rows ordered by
                // Name and builds a fresh list, so callers get new instances every time.
                List<FlashGrow20.Data.BarcodeReader> existingBrs = new List<FlashGrow20.Data.BarcodeReader>();

                System.Data.DataTable existingBrands = Storage.getDataTable("SELECT * FROM BarcodeReader where DiscardedBy is null order by Name;");

                foreach (System.Data.DataRow ibRow in existingBrands.Rows)
                {
                    // Each reader's full record is filled by BarcodeReaderFiller_Storage from its
                    // Id; Convert.ToInt32 handles the object-typed column value.
                    BarcodeReaderFiller_Storage brFillerProv = new BarcodeReaderFiller_Storage(Convert.ToInt32(ibRow["Id"]));
                    existingBrs.Add(brFillerProv.fillBarcodeReader(Storage));

                }

                return existingBrs;

            }
        }

        /// <summary>
        /// Default exposure and gain values kept only in memory; nothing in this class loads them
        /// from storage or saves them.
        /// </summary>
        private float rExposure = 11.11f;
        private float rRedGain = 1.2f;
        private float rBlueGain = 1.2f;

        private float tExposure = 6.18f;
        private float tRedGain = 1.2f;
        private float tBlueGain = 1.2f;

        public float RExposure { set { rExposure = value; } get { return rExposure; } }
        public float RRedGain { set { rRedGain = value; } get { return rRedGain; } }
        public float RBlueGain { set { rBlueGain = value; } get { return rBlueGain; } }

        public float TExposure { set { tExposure = value; } get { return tExposure; } }
        public float TRedGain { set { tRedGain = value; } get { return tRedGain; } }
        public float TBlueGain { set { tBlueGain = value; } get { return tBlueGain; } }

        // Global Configuration Variables
        private IcTools.IcManager icManager;
                
            
        //Properties to access global configuration variables

        public IcTools.IcManager IcManager
        {
            get
            {
                // Created on first access. Dispose reads this property as well, so disposing a
                // context that never used the camera still constructs an IcManager first.
                if (icManager == null)
                {
                    icManager = new IcTools.IcManager();
                }
                return icManager;
            }
        }

        #endregion public Properties

        #region Properties from imagingConfiguration
        private float nominalHeight = 92.0f;
        private float nominalDistance = 200.0f;

        /// <summary>
        /// Tune bar values start at 50, are kept only in memory and appear in no save statement
        /// here.
        /// </summary>
        private int _hueTuneBar = 50;
        private int _satTuneBar = 50;
        private int _lightTuneBar = 50;
        

        public float NominalHeight { get { return nominalHeight; } set { nominalHeight = value; } }
        public float NominalDistance { get { return nominalDistance; } set { nominalDistance = value; } }
        #endregion

        #region Properties from calibration
        private ImagingDevice imagingDevice = new ImagingDevice();
        /// <summary>
        /// Pass-through to SystemContext, so reading it creates the SystemContext on first use; its
        /// change notification arrives through systemContext_PropertyChanged.
        /// </summary>
        public int DaysToLapsePwd { get { return this.SystemContext.DaysToLapsePwd; } set { this.SystemContext.DaysToLapsePwd = value; } }                   

        public int? CalInterval
        {
            get
            {
                // The interval in days lives on ImagingDevice. It reads as null when there is no
                // device or the device has no interval, and NextScheduledCalibrationDate and
                // GetInsertSentence depend on it.
                if (ImagingDevice != null && ImagingDevice.CalInterval.HasValue)
                        return ImagingDevice.CalInterval.Value;
                else
                    return null;
                    
            }
            set
            {
                // Writes straight into the current ImagingDevice and flags that device, not this
                // context, as changed; it requires a non-null ImagingDevice.
                ImagingDevice.CalInterval = value;
                ImagingDevice.ThereAreActiveChanges = true;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Subscribed by the ImagingDevice setter. A DeviceSN change is re-raised under the name
        /// DeviceNumber, and a CalInterval change under this class's CalInterval.
        /// </summary>
        private void imagingDevice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ImagingDevice.DeviceSN):
                    NotifyPropertyChanged("DeviceNumber");
                    break;
                case nameof(ImagingDevice.CalInterval):
                    NotifyPropertyChanged(nameof(CalInterval));
                    break;

            }
        }

        /// <summary>
        /// Public
        /// Loads all existing device models from DB
        /// </summary>
        public List<DeviceModel> ExistingDeviceModels
        {
            get
            {
                // An empty list counts as unloaded, so with no model rows in the table every read
                // runs the query again.
                if (_existingDeviceModels == null || _existingDeviceModels.Count == 0)
                    UpdateDeviceModels();

                return _existingDeviceModels;
            }

        }

        /// <summary>
        /// Public
        /// Loads all existing devices from DB
        /// </summary>
        public List<ImagingDevice> ExistingImagingDevices
        {
            get
            {
                // Same rule as ExistingDeviceModels: an empty device list is queried again on
                // every read.
                if (_existingImagingDevices == null || _existingImagingDevices.Count == 0)
                    UpdateImagingDevices();

                return _existingImagingDevices;
            }
        }

        /// <summary>
        /// Get and Set ImageData
        /// </summary>
        public FlashGrow20.PlateOperation PlateOperation
        {
            set { plateOperation = value; }
            get { return plateOperation; }
        }

        /// <summary>
        /// Rebuilds the list in place from the non-discarded ImagingDevice rows, loading each
        /// device by its Id. Unlike UpdateDeviceModels, it raises no change notification.
        /// </summary>
        public void UpdateImagingDevices()
        {
            if (_existingDeviceModels == null)
                _existingImagingDevices = new List<ImagingDevice>();

            // Clears the existing list object rather than replacing it, so anything holding the
            // list sees the refreshed contents.
            _existingImagingDevices.Clear();

            //Load all devices model on existingDeviceModels list
            System.Data.DataTable existingDevices = storage.getDataTable("SELECT Id FROM ImagingDevice WHERE DiscardedBy IS NULL;");

            // A null table leaves the list empty.
            if (existingDevices != null)
            {
                foreach (System.Data.DataRow deviceRow in existingDevices.Rows)
                {
                    ImagingDevice id = new ImagingDevice();

                    id.getFromStorage(storage, Convert.ToInt32(deviceRow["Id"]));

                    _existingImagingDevices.Add(id);
                }
            }
        }

        /// <summary>
        /// Same reload pattern as UpdateImagingDevices, for DeviceModel rows, followed by a
        /// notification so bound model lists refresh.
        /// </summary>
        private void UpdateDeviceModels()
        {
            if (_existingDeviceModels == null)
                _existingDeviceModels = new List<DeviceModel>();

            _existingDeviceModels.Clear();
            
            //Load all devices model on existingDeviceModels list
            System.Data.DataTable existingModels = storage.getDataTable("SELECT Id FROM DeviceModel WHERE DiscardedBy IS NULL;");

            if (existingModels != null)
            {
                foreach (System.Data.DataRow modelRow in existingModels.Rows)
                {
                    DeviceModel dm = new DeviceModel();

                    dm.getFromStorage(storage, Convert.ToInt32(modelRow["Id"]));



                    _existingDeviceModels.Add(dm);
                }
            }

            NotifyPropertyChanged(nameof(ExistingDeviceModels));
        }

        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        /// <summary>
        /// Indica si se ha configurado la app para forzar la verificación (foto de la hoja de control)
        /// por defecto a false 
        /// </summary>
        public bool ForceNewVerification
        {
            get { return forceNewVerification; }
            set { forceNewVerification = value; }
        }
        /// <summary>
        /// El número de serie de la cámara en la que estamos trabajando.
        /// Se ha llenado con LastVeriication SELECT
        /// </summary>
        public String LastVerificationCameraSN
        {
            get { return lastVerificationCameraSN; }
            set { lastVerificationCameraSN = value; }
        }
        /// <summary>        
        /// Última fecha de verificación realizada. 
        /// Se ha llenado con LastVeriication SELECT
        /// </summary>
        public DateTime LastVerificationDate
        {
            get { return lastVerificationDate; }
            set { lastVerificationDate = value; }
        }
        /// <summary>
        /// Indica el número de dias entre verificaciones. 
        /// </summary>
        public double DaysBetweenVerification
        {
            get { return daysBetweenVerifications; }
            set { daysBetweenVerifications = value; }
        }

        /// <summary>
        /// Time to run out inactivity Session timeout
        /// </summary>
        public double MinutesForAutomaticLogout
        {
            get
            {
                return minutesForAutomaticLogout;
            }
            set
            {
                // The setter also raises ThereAreActiveChanges, so loading this value during
                // updateEnvironmentValuesFromStorage sets the flag; that method clears it again at
                // its end.
                minutesForAutomaticLogout = value;
                NotifyPropertyChanged();

                ThereAreActiveChanges = true;
            }
        }

        private FlashGrow20.Data.IStorage storage;
        public FlashGrow20.Data.IStorage Storage
        {
            get { return storage; }
            // Every assignment, even of the same instance, runs a full reload of the environment
            // from the new storage.
            set
            {
                storage = value;
                updateEnvironmentValuesFromStorage();
            }
        }

        public bool ThereAreActiveChanges
        {
            get { return thereAreActiveChanges; }
            set
            {
                thereAreActiveChanges = value;
                NotifyPropertyChanged();
            }
        }


        public float PxlRoiDiam { set { pxlRoiDiam = value; } get { return pxlRoiDiam; } }

        public float PxlRoiOffX { set { pxlRoiOffX = value; } get { return pxlRoiOffX; } }

        public float PxlRoiOffY { set { pxlRoiOffY = value; } get { return pxlRoiOffY;  } }

        public float MinCountPxlDiam { set { minCountPxlDiam = value; } get { return minCountPxlDiam; } }

        public float MmNominalHeight { set { mmNominalHeight = value; } get { return mmNominalHeight; } }

        public float MmNominalDistance { set { mmNominalDistance = value; } get { return mmNominalDistance; } }

        public float MmCalOffZ { set { mmCalOffZ = value; } get { return mmCalOffZ; } }

        public Size PxlScaledSize { set { pxlScaledSize = value; } get { return pxlScaledSize; } }

        public int PxlHeight { set { pxlHeight = value; } get { return pxlHeight; } }


        public float RIntensity { set { rIntensity = value; } get { return rIntensity; } }
        public float RRedLevel { set { rRedLevel = value; } get { return rRedLevel; } }
        public float RBlueLevel { set { rBlueLevel = value; } get { return rBlueLevel; } }

        public float TIntensity { set { tIntensity = value; } get { return tIntensity; } }
        public float TRedLevel { set { tRedLevel = value; } get { return tRedLevel; } }
        public float TBlueLevel { set { tBlueLevel = value; } get { return tBlueLevel; } }

        public int LightingMode { set { lightingMode = value; } get { return lightingMode; } }

        public float OffsetX { set { offsetX = value; } get { return offsetX; } }
        public float OffsetY { set { offsetY = value; } get { return offsetY; } }
        public float OffsetZ { set { offsetZ = value; } get { return offsetZ; }  }
        
        private DeviceModel deviceModel;
        public DeviceModel DeviceModel { set { deviceModel = value; } get { return deviceModel; } }
        
        #region Tunning info

        // Tunning info ***********

        public int HueTuneBar { set { _hueTuneBar = value; } get { return _hueTuneBar; } }
        public int SatTuneBar { set { _satTuneBar = value; } get { return _satTuneBar; } }
        public int LightTuneBar { set { _lightTuneBar = value; } get { return _lightTuneBar; } }


        #endregion

        // ImagingDevice New Interface
        public DateTime? LastCalibrationDate
        {
            get
            {
                // Taken from CalibrationRun, so it is null when the device has no name, no run was
                // loaded, or the run has no CreatedTime. A "From File" device yields the dummy
                // calibration's time.
                if (CalibrationRun != null && CalibrationRun.CreatedTime.HasValue)
                    return CalibrationRun.CreatedTime;

                return null;
            }
        }



        public DateTime? NextScheduledCalibrationDate
        {
            get
            {

                // Creation time plus CalInterval days: a run created on day D with an interval of
                // 30 is due on D+30. The result is null if either part is missing.
                if (CalibrationRun != null && CalibrationRun.CreatedTime.HasValue && CalInterval.HasValue)
                    return CalibrationRun.CreatedTime.Value.AddDays(CalInterval.Value);

                return null;

            }
        }


        public ImagingDevice ImagingDevice
        {
            get
            {
                return imagingDevice;
            }
            set
            {
                // Each assignment copies the current UserId into the device and subscribes
                // imagingDevice_PropertyChanged; later UserId changes are not pushed to the
                // device.
                imagingDevice = value;
                if (imagingDevice != null)
                {
                    imagingDevice.UserId = UserId;
                    imagingDevice.PropertyChanged += imagingDevice_PropertyChanged;
                }

                // Assigning a device counts as a pending change even during a reload;
                // updateEnvironmentValuesFromStorage clears the flag afterwards.
                ThereAreActiveChanges = true;
                NotifyPropertyChanged();
            }
        }

        public float ExposureTime { set { exposureTime = value; } get { return exposureTime; }  }


        /// <summary>
        /// Backing field for CalibrationRun; the getter bypasses it for unnamed and "From File"
        /// devices.
        /// </summary>
        private CalibrationRun calibrationRun;
        private float rIntensity;
        private float rRedLevel;
        private float rBlueLevel;
        private float tIntensity;
        private float tRedLevel;
        private float tBlueLevel;
        private int lightingMode;
        private float offsetX;
        private float offsetY;
        private float offsetZ;
        private float exposureTime;
        private int pxlHeight;
        private Size pxlScaledSize;
        private float pxlRoiOffY;
        private float pxlRoiOffX;
        private float pxlRoiDiam;
        private float minCountPxlDiam;
        private float mmNominalHeight;
        private float mmNominalDistance;
        private float mmCalOffZ;

        public CalibrationRun CalibrationRun
        {
            get
            {
                // Order matters. The name check runs first, so an unnamed device hides any stored
                // run, and "From File" returns CalibrationRun.DummyCalibration() on each read
                // instead of the field. Reading this with a null ImagingDevice throws.
                if (string.IsNullOrWhiteSpace(ImagingDevice.Name))
                    return null;

                if (ImagingDevice.Name.Equals("From File"))
                    return CalibrationRun.DummyCalibration();
                               
                return calibrationRun;
            }
            set
            {
                calibrationRun = value;
            }
        }


        #endregion Properties from calibration

        public FlashGrow20.Data.BarcodeReader CurrentBarcodeReader
        {
            get { return _currentBarcodeReader; }
            set
            {
                // The reader is stored before reconnecting so that NewBarcodeConnection configures
                // the port from it.
                _currentBarcodeReader = value;

                // Closing the previous port is best effort; any exception is swallowed so that
                // switching readers still goes ahead.
                try
                {
                    if (barcodeConn != null)
                        barcodeConn.Close();

                }
                catch (Exception)
                {

                }


                // If opening fails, the exception is dropped and barcodeConn keeps the previous,
                // already closed connection. A null reader yields a null connection.
                try
                {
                    barcodeConn = NewBarcodeConnection();
                }
                catch (Exception)
                {

                }

                ThereAreActiveChanges = true;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Doubles every single quote so the text fits inside a single-quoted SQL literal, and
        /// turns null into an empty literal; for example, it's becomes it''s.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Saves CurrentBarcodeReader as a new row plus a new Environment row that points at it;
        /// CurrentBarcodeReader must be non-null.
        /// </summary>
        public void SaveBarcodeReaderToStorage()
        {

            // Read local and UTC time
            string currentTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // Timestamps use a fixed-width, year-first format with milliseconds, so they sort as
            // text in time order when queried by CreatedTime.
            string currentUTCTime = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");

            // Both ids are reserved before the script is built; envId becomes the Id of the
            // Environment row added at the end.
            int newId = Storage.getNextId("BarcodeReader");
            int envId = storage.getNextId("Environment");

            StringBuilder sb = new StringBuilder("BEGIN TRANSACTION;\n");

            // Looks up the live row with the same name to choose between a first insert and a
            // versioned replacement.
            string brId = Storage.getString("Select Id from BarcodeReader where name='" + EscapeSql(CurrentBarcodeReader.Name) + "' and discardedBy is null;");
            // The new Id is set on the reader before the script is built, because
            // GetInsertSentence reads CurrentBarcodeReader.Id for the Environment row's
            // BarcodeReader column.
            _currentBarcodeReader.Id = newId;
            // With no live row of that name, the reader is inserted without a PreviousVersion.
            if (string.IsNullOrWhiteSpace(brId))
            {
                sb.Append("Insert Into BarcodeReader (id,name,description,PortName,BaudRate,Parity,DataBits,StopBits,CreatedTime,CreatedBy,UTCCreatedTime)");
                sb.Append(" Values(");
                sb.Append(newId.ToString() + ",'").Append(EscapeSql(CurrentBarcodeReader.Name) + "','").Append(EscapeSql(CurrentBarcodeReader.Description) + "','").Append(EscapeSql(CurrentBarcodeReader.PortName) + "',");
                sb.Append(CurrentBarcodeReader.BaudRate.ToString() + ",").Append(CurrentBarcodeReader.Parity.ToString() + ",").Append(CurrentBarcodeReader.DataBits.ToString() + ",").Append(CurrentBarcodeReader.StopBits.ToString() + ",'");
                sb.Append(currentTime + "',").Append(UserId.ToString() + ",'" + currentUTCTime + "');");
            }
            else
            {
                // Otherwise the new row records the old Id as PreviousVersion, and the old row is
                // then marked discarded with the same timestamps.
                sb.Append("Insert Into BarcodeReader (id,name,description,PortName,BaudRate,Parity,DataBits,StopBits,CreatedTime,CreatedBy,PreviousVersion,UTCCreatedTime)");
                sb.Append(" Values(");
                sb.Append(newId.ToString() + ",'").Append(EscapeSql(CurrentBarcodeReader.Name) + "','").Append(EscapeSql(CurrentBarcodeReader.Description) + "','").Append(EscapeSql(CurrentBarcodeReader.PortName) + "',");
                sb.Append(CurrentBarcodeReader.BaudRate.ToString() + ",").Append(CurrentBarcodeReader.Parity.ToString() + ",").Append(CurrentBarcodeReader.DataBits.ToString() + ",").Append(CurrentBarcodeReader.StopBits.ToString() + ",'");
                sb.Append(currentTime + "',").Append(UserId.ToString() + "," + brId + ",'" + currentUTCTime + "');\n");
                sb.Append("Update BarcodeReader set DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + currentTime + "', UTCDiscardedTime='" + currentUTCTime +
                        "' where id=" + brId + ";\n");
            }

            // The new Environment row joins the same transaction. No earlier Environment row is
            // discarded here, and the reload picks the newest non-discarded row by CreatedTime.
            sb.Append(GetInsertSentence(envId, currentTime, currentUTCTime));
            sb.Append("\nCOMMIT;\n");

            // The whole BEGIN…COMMIT script runs in one call.
            Storage.ExecuteNonQuery(sb.ToString());

            // The reload makes the saved rows the active configuration; it assigns
            // CurrentBarcodeReader again and so reopens the serial port.
            updateEnvironmentValuesFromStorage();
            this.ReasonForChange = "";
        }

        /// <summary>
        /// Persists SystemContext and a new Environment row, and rewrites the two ValueLimits
        /// ranges from ProcessContext.
        /// </summary>
        public void SaveSystemToStorage()
        {
            // Read local and UTC time
            DateTime localTime = DateTime.Now;
            string currentTime = localTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // UTC is derived here from the same local instant, so both timestamps describe one
            // moment.
            string currentUTCTime = localTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff");

            int newId = storage.getNextId("Environment");

            int sysId = systemContext.Id;
            // SaveNew runs on its own before the script; its returned Id is excluded from the
            // discard below so that the new System row stays live.
            int newSysId = systemContext.SaveNew(storage);

            StringBuilder sb = new StringBuilder("BEGIN TRANSACTION;\n");
            sb.Append("Update System set DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + currentTime + "', UTCDiscardedTime='" + currentUTCTime + "' WHERE DiscardedBy is null AND ID <> "
                    + newSysId.ToString() + ";\n");

            // All live Environment rows are discarded before the new one is inserted, which leaves
            // only the new row live.
            sb.Append("Update Environment set DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + currentTime + "', UTCDiscardedTime='" + currentUTCTime + "' WHERE DiscardedBy is null;\n");
            sb.Append(GetInsertSentence(newId, currentTime, currentUTCTime));
            // ReasonForChange goes in a separate update because GetInsertSentence always writes an
            // empty ReasonForChange.
            sb.Append("\nUpdate Environment set ReasonForChange='" + EscapeSql(ReasonForChange) + "' Where Id=" + newId.ToString() + ";\n");

            // The limits come from ProcessContext, which must be non-null; the values are inserted
            // unquoted as produced by ToString().
            sb.Append("\nUpdate ValueLimits set lowerLimit=" + ProcessContext.DilutionFactorMin.ToString() + ", upperLimit = " + ProcessContext.DilutionFactorMax.ToString() +
                                        " Where valueName='DilutionFactor';\n");

            sb.Append("\nUpdate ValueLimits set lowerLimit=" + ProcessContext.InoculatedVolumeMin.ToString() + ", upperLimit = " + ProcessContext.InoculatedVolumeMax.ToString() +
                                        " Where valueName='InoculatedVolume';\n");

            sb.Append("\nCOMMIT;\n");

            storage.ExecuteNonQuery(sb.ToString());

            // The System row is reloaded by its new Id, then the whole environment is reloaded.
            systemContext.getFromStorage(storage, newSysId);
            updateEnvironmentValuesFromStorage();

            this.ReasonForChange = "";
        }

        

        /// <summary>
        /// Versions the current imaging device together with System and Environment; nothing
        /// happens when no device is set.
        /// </summary>
        public void SaveImagingDeviceToStorage()
        {
            if (imagingDevice == null)
                return;

            // Read local and UTC time
            string currentTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string currentUTCTime = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // Read EnvironmentId, systemId and imagind deviceId
            int newEnvId = storage.getNextId("Environment");
     
            int sysId = systemContext.Id;
            // As in SaveSystemToStorage, the new System row is written first and excluded from the
            // discard.
            int newSysId = systemContext.SaveNew(storage);

            int imgDevId;
            // The old Id is captured before SaveNew so that the previous device row can be
            // discarded; a device without an Id puts -1 into that statement.
            if (imagingDevice.Id.HasValue)
                imgDevId =(int) imagingDevice.Id;
            else
                imgDevId = -1;
            
            // SaveNew runs outside the transaction, and GetInsertSentence reads ImagingDevice.Id
            // after this call, so the new Environment row references whatever Id SaveNew leaves on
            // the device.
            imagingDevice.SaveNew(storage);

            //Crear nueva sentencia SQL de Actualización de datos de la base de datos
            StringBuilder sb = new StringBuilder("BEGIN TRANSACTION;\n");
            sb.Append("Update System set DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + currentTime + "', UTCDiscardedTime='" + currentUTCTime + "' WHERE DiscardedBy is null AND ID <> "
                    + newSysId.ToString() + ";\n");

            sb.Append("Update ImagingDevice set DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + currentTime + "', UTCDiscardedTime='" + currentUTCTime + 
                                            "' WHERE Id=" + imgDevId.ToString() + ";\n");
           
            
            // Discards every live Environment row; the new one is inserted right after in the same
            // script.
            sb.Append("Update Environment set DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + currentTime + "', UTCDiscardedTime='" + currentUTCTime + "' WHERE DiscardedBy is null AND Id<>"
                                            + newEnvId.ToString() + ";\n");

            sb.Append(GetInsertSentence(newEnvId, currentTime, currentUTCTime));
            sb.Append("\nUpdate Environment set ReasonForChange='" + EscapeSql(ReasonForChange) + "' Where Id=" + newEnvId.ToString() + ";\n");

            sb.Append("\nUpdate ValueLimits set lowerLimit=" + ProcessContext.DilutionFactorMin.ToString() + ", upperLimit = " + ProcessContext.DilutionFactorMax.ToString() +
                                        " Where valueName='DilutionFactor';\n");

            sb.Append("\nUpdate ValueLimits set lowerLimit=" + ProcessContext.InoculatedVolumeMin.ToString() + ", upperLimit = " + ProcessContext.InoculatedVolumeMax.ToString() +
                                        " Where valueName='InoculatedVolume';\n");

            sb.Append("\nCOMMIT;\n");

            storage.ExecuteNonQuery(sb.ToString());

            updateEnvironmentValuesFromStorage();

            this.ReasonForChange = "";
        }


        /// <summary>
        /// Writes the plate's captured image through ImageHandler and returns the stored path. On
        /// any failure it shows a message box and returns an empty string, so a calibration can
        /// still be saved without the image.
        /// </summary>
        private string SaveCalibrationCapturedImage()
        {
            string path = string.Empty;

            try
            {
                string imgName = "Calibration_";
                path = ImageHandler.SaveImage(imgName, PlateOperation.CapturedImage, FlashGrow20.CommonTools.imageType.captured);
            }
            catch (Exception)
            {
                MessageBox.Show(NewAppFG2.Properties.Resources.ErrorSavingCapturedImage,
                    "Exeption catched.", MessageBoxButtons.OK);
                path = string.Empty;
            }
            return path;
        }

        /// <summary>
        /// Works like the captured-image save, but stores the rendered "Calibration Image" view
        /// obtained from PlateOperation.im; that view must exist or the error path is taken.
        /// </summary>
        private string SaveCalibrationProcessedImage()
        {

            string path = string.Empty;

            try
            {
                string imgName = "Calibration_";
                path = ImageHandler.SaveImage(imgName,
                    PlateOperation.im.GetView("Calibration Image").GetViewImage(true), FlashGrow20.CommonTools.imageType.processed);
            }
            catch (Exception)
            {
                MessageBox.Show(NewAppFG2.Properties.Resources.ErrorSavingCapturedImage,
                    "Exeption catched.", MessageBoxButtons.OK);
                path = string.Empty;
            }

            return path;
            

        }

        /// <summary>
        /// Inserts one CalibrationRun row for the current device and environment after saving both
        /// images; it creates no new Environment row.
        /// </summary>
        public void SaveCalibrationToStorage()
        {

            StringBuilder sbStats = new StringBuilder();
            // Read local and UTC time
            string currentTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string currentUTCTime = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");

            // Timing uses DateTime ticks of 100 ns. After each stage, ticks is advanced by that
            // stage's duration so it marks the start of the next stage.
            long ticks = System.DateTime.Now.Ticks;
            // Save Captured image to temporary storage and get the path
            CalibrationRun.CapturedImage = SaveCalibrationCapturedImage();
            long tCapturedImage = System.DateTime.Now.Ticks - ticks;
            ticks += tCapturedImage;
            // Save Processed image to temporary storage and get the path
            CalibrationRun.ProcessedImage = SaveCalibrationProcessedImage();
            long tProcessecImage = System.DateTime.Now.Ticks - ticks;
            ticks += tProcessecImage;
      
            // CalibrationRun must be non-null and its Comments non-null, because Comments is
            // escaped with Replace directly.
            int newId = storage.getNextId("CalibrationRun");

            //Crear nueva sentencia SQL de Actualización de datos de la base de datos

            StringBuilder sb = new StringBuilder("BEGIN TRANSACTION;\n");

            sb.Append("Insert into CalibrationRun (Id,ImagingDevice,Comments,OffsetX,OffsetY,OffsetZ,TRedLevel,TIntensity,TBlueLevel,RRedLevel,RIntensity,RBlueLevel,");
            sb.Append("CapturedImage,ProcessedImage,CreatedTime,CreatedBy,Environment,UTCCreatedTime) ");
            // Links the run to the device's Id and the current _environmentId.
            sb.Append(" VALUES(" + newId.ToString() + "," + ImagingDevice.Id.ToString() + ",'" + CalibrationRun.Comments.Replace("'", "''") + "',");
            sb.Append(CalibrationRun.OffsetX.ToString() + "," + CalibrationRun.OffsetY.ToString() + "," + CalibrationRun.OffsetZ.ToString() + ",");
            sb.Append(CalibrationRun.TRedLevel.ToString() + "," + CalibrationRun.TIntensity.ToString() + "," + CalibrationRun.TBlueLevel.ToString() + ",");
            sb.Append(CalibrationRun.RRedLevel.ToString() + "," + CalibrationRun.RIntensity.ToString() + "," + CalibrationRun.RBlueLevel.ToString() + ",");
            sb.Append("'" + EscapeSql(CalibrationRun.CapturedImage) + "','" + EscapeSql(CalibrationRun.ProcessedImage) + "','" + currentTime + "'," + UserId.ToString() + "," + _environmentId.ToString() + ",'" + currentUTCTime + "');");


            sb.Append("\nCOMMIT;\n");


            

            storage.ExecuteNonQuery(sb.ToString());

            long tInsertIntoDB = System.DateTime.Now.Ticks - ticks;
            ticks += tInsertIntoDB;

            // The reload fetches CalibrationRun again through getFromStorage with the device's
            // DeviceSN.
            updateEnvironmentValuesFromStorage();

            long tUpdateEnvironment = System.DateTime.Now.Ticks - ticks;
            ticks += tUpdateEnvironment;

            sbStats.Append("Initial time: \n");
            // Dividing ticks by 1,000,000 gives whole tenths of a second: 25,000,000 ticks (2.5 s)
            // becomes 25.
            sbStats.Append("tCapturedImage = ").Append(tCapturedImage / 1000000).Append("\n");
            sbStats.Append("tProcessecImage = ").Append(tProcessecImage / 1000000).Append("\n");
            sbStats.Append("tInsertIntoDB = ").Append(tInsertIntoDB / 1000000).Append("\n");
            sbStats.Append("tUpdateEnvironment = ").Append(tUpdateEnvironment / 1000000).Append("\n");
            
        }

        /// <summary>
        /// Builds the INSERT for a new Environment row from the in-memory settings, chaining it to
        /// the current row through PreviousVersion = _environmentId.
        /// </summary>
        public string GetInsertSentence(int newId, string nowTime, string uTcNowTime)
        {
            StringBuilder sb = new StringBuilder("INSERT INTO \"Environment\" ");
            sb.Append("(Id,System,ImagingDevice,BarcodeReader,Language,MinutesForAutomaticLogout,DaysCalibrationExpirationTime,CreatedTime,CreatedBy,PreviousVersion,UTCCreatedTime,ReasonForChange,DaysBetweenVerifications,ForceVerifications) ");

            // Optional references are written as unquoted SQL null when absent.
            string brIdStr = "null";
            if (CurrentBarcodeReader != null)
                brIdStr = CurrentBarcodeReader.Id.ToString();

            string langStr = "null";
            // Uses the raw field, so an unset language stays null unless SelectedLanguage was read
            // first.
            if (_languageId.HasValue)
                langStr = _languageId.ToString();

            string impDevStr = "null";
            if (ImagingDevice != null )
                if( ImagingDevice.Id.HasValue)
                    impDevStr = ImagingDevice.Id.ToString();

            // CalInterval falls back to 0 when null, ForceNewVerification is written as the text
            // True or False, and ReasonForChange is always empty. systemContext must already exist
            // or this throws.
            sb.Append("VALUES (" + newId.ToString() + "," + systemContext.Id.ToString() + "," + impDevStr + "," 
                                        + brIdStr + "," + langStr + "," + MinutesForAutomaticLogout.ToString() + 
                                        "," + CalInterval.GetValueOrDefault().ToString() + ",'"
                                        + nowTime + "'," + UserId.ToString() + "," + _environmentId.ToString() + ",'" + uTcNowTime + 
                                        "','',"+ DaysBetweenVerification.ToString()+ ", '"+ForceNewVerification.ToString() +"');");


            return sb.ToString();
        }

        /// <summary>
        /// Bandera que informa de si hay que realizar la verificación del funcionamiento del Flash
        /// Se activa a true si ForceVerification y si cumple intervalo entre ForceVeriication mayor que DaysBetweenVerification
        /// </summary>
        public bool NeedForVerification
        {
            get
            {
                // True only when forced verification is on and LastVerificationDate plus
                // DaysBetweenVerification is already past; a last check on day D with 7 days
                // becomes due after D+7. With no verification on record the date is
                // DateTime.MinValue, so a forced check is due.
                if( ForceNewVerification )
                {
                    DateTime lastV = this.LastVerificationDate;
                    if (LastVerificationDate.AddDays(DaysBetweenVerification) < DateTime.Now)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// function that says if it exist a cailbration
        /// </summary>
        /// <returns>The boolean value</returns>
        public bool ExistsCalibration()
        {
            // Depends on LastCalibrationDate, so a "From File" device reports a calibration
            // whenever its dummy run has a CreatedTime.
            if (LastCalibrationDate.HasValue)
                return true;

            return false;
        }

        /// <summary>
        /// Function that returns true if the actual calibration is up to date.
        /// </summary>
        /// <returns>The boolean value</returns>
        public bool IsCalibrationUpToDay()
        {

            // Up to date means the due date from NextScheduledCalibrationDate is still in the
            // future; a missing run, CreatedTime or CalInterval gives false.
            if (LastCalibrationDate.HasValue && NextScheduledCalibrationDate.HasValue)
                if (NextScheduledCalibrationDate.Value > DateTime.Now)
                    return true;
            return false;
        }

        /// <summary>
        /// Rebuilds the active configuration in order: the device lists, then the newest live
        /// Environment row, then its System, barcode reader, imaging device, model and calibration,
        /// and finally the last verification.
        /// </summary>
        public void updateEnvironmentValuesFromStorage()
        {
            StringBuilder sbStats = new StringBuilder();

            long ticks = System.DateTime.Now.Ticks;
            UpdateImagingDevices();
            long tUpdateImagingDevices = System.DateTime.Now.Ticks - ticks;
            ticks += tUpdateImagingDevices;
            UpdateDeviceModels();
            long tUpdateDeviceModels = System.DateTime.Now.Ticks - ticks;
            ticks += tUpdateDeviceModels;

            // Only one Environment row is used: the one with the latest CreatedTime among rows
            // with no DiscardedTime.
            string sqlString = "SELECT * FROM Environment WHERE DiscardedTime IS NULL ORDER BY CreatedTime DESC LIMIT 1;";
            int? sysId = null;
            int? devId = null;
            int? brId = null;
            // Language is reset first, so a row without Language, or no row at all, leaves it
            // null.
            _languageId = null;

            DataTable tabEnv = storage.getDataTable(sqlString);

            // With no live Environment row, the ids stay null, _environmentId keeps its previous
            // value, and only the verification data below is loaded.
            if (tabEnv.Rows.Count > 0)
            {
                // Id and System are parsed without a DBNull check, so both must be present.
                _environmentId = int.Parse(tabEnv.Rows[0]["Id"].ToString());
                sysId = int.Parse(tabEnv.Rows[0]["System"].ToString());

                if (tabEnv.Rows[0]["ImagingDevice"] != DBNull.Value)
                    devId = int.Parse(tabEnv.Rows[0]["ImagingDevice"].ToString());

                if (tabEnv.Rows[0]["BarcodeReader"] != DBNull.Value)
                    brId = int.Parse(tabEnv.Rows[0]["BarcodeReader"].ToString());

                if (tabEnv.Rows[0]["Language"] != DBNull.Value)
                    _languageId = int.Parse(tabEnv.Rows[0]["Language"].ToString());

                // These setters raise ThereAreActiveChanges, which is reset at the end of this
                // method.
                if (tabEnv.Rows[0]["MinutesForAutomaticLogout"] != DBNull.Value)
                    MinutesForAutomaticLogout = double.Parse(tabEnv.Rows[0]["MinutesForAutomaticLogout"].ToString());

                if (tabEnv.Rows[0]["DaysBetweenVerifications"] != DBNull.Value)
                    DaysBetweenVerification = double.Parse(tabEnv.Rows[0]["DaysBetweenVerifications"].ToString());
                // ForceVerifications is cast directly, so the column must come back as a boolean.
                if ( tabEnv.Rows[0]["ForceVerifications"] != DBNull.Value)
                    ForceNewVerification = (bool)tabEnv.Rows[0]["ForceVerifications"] ;

                // CalInterval's setter writes into the ImagingDevice held at this point, before
                // the device is reloaded further down.
                if (tabEnv.Rows[0]["DaysCalibrationExpirationTime"] != DBNull.Value)
                    CalInterval = int.Parse(tabEnv.Rows[0]["DaysCalibrationExpirationTime"].ToString());
                else
                    CalInterval = null;

            }

            long tEnvironmentTable = System.DateTime.Now.Ticks - ticks;
            ticks += tEnvironmentTable;

            //Get Active System

            if (sysId != null)
            {
                // UserId is passed on before the System row is loaded.
                SystemContext.UserId = UserId;
                SystemContext.getFromStorage(storage, (int)sysId);
            
            }

            long tSystemTable = System.DateTime.Now.Ticks - ticks;
            ticks += tSystemTable;

            //Get Active Barcode Reader
            if (brId != null)
            {
                // Assigning CurrentBarcodeReader closes and reopens the serial connection on each
                // reload that finds a reader.
                BarcodeReaderFiller_Storage brFillerProv = new BarcodeReaderFiller_Storage((int)brId);
                CurrentBarcodeReader = brFillerProv.fillBarcodeReader(storage);
            }

            long tBarcodeTable = System.DateTime.Now.Ticks - ticks;
            ticks += tBarcodeTable;

           
            long tImagingDevice = 0, tDeviceModel = 0, tCalibrationRun_newCalibration = 0, tCalibrationRun_getFromStorage = 0;

            //Get Active Imaging Device & Model
            if (devId != null)
            {
                // An existing device object is reloaded in place and keeps its event subscription;
                // a new one goes through the setter, which subscribes it.
                if (ImagingDevice == null)
                    ImagingDevice = new ImagingDevice();
                ImagingDevice.getFromStorage(storage, (int)devId);

                tImagingDevice = System.DateTime.Now.Ticks - ticks;
                ticks += tImagingDevice;

                if (ImagingDevice.DeviceModel != null)
                {
                    if (DeviceModel == null)
                        DeviceModel = new DeviceModel();

                    // The model is loaded only when the device names one, and a model that turns
                    // out to be discarded is dropped.
                    DeviceModel.getFromStorage(storage, (int)ImagingDevice.DeviceModel);

                    if (DeviceModel.DiscardedBy != null)
                        DeviceModel = null;
                }

                tDeviceModel = System.DateTime.Now.Ticks - ticks;
                


                //Get Active Imaging Device calibration
                ticks += tDeviceModel;
                // A CalibrationRun object is created if missing so it can be filled. A "From File"
                // device loads the file calibration; any other device is looked up by DeviceSN.
                if (CalibrationRun == null)
                    CalibrationRun = new CalibrationRun();

                tCalibrationRun_newCalibration = System.DateTime.Now.Ticks - ticks;
                ticks += tCalibrationRun_newCalibration;

                if (ImagingDevice.Name.CompareTo("From File") == 0)
                    CalibrationRun.GetFromFileCalibration();
                else
                    CalibrationRun.getFromStorage(storage, imagingDevice.DeviceSN);

                tCalibrationRun_getFromStorage = System.DateTime.Now.Ticks - ticks;
                ticks += tCalibrationRun_getFromStorage;


                // No matching run leaves Id null, so the run is dropped and LastCalibrationDate
                // and the related checks report none.
                if (CalibrationRun.Id == null)
                    CalibrationRun = null;
            }


            //Get last verification from Database
            sqlString = "Select * from ColonyCountRun join LastVerification on ColonyCountRun.Id = LastVerification.CountRunId;";
            // Verification data comes from ColonyCountRun joined with LastVerification. Only the
            // first row is used, and its CreatedTime column must hold a DateTime.
            DataTable lastVer = storage.getDataTable(sqlString);
            if (lastVer.Rows.Count > 0)
            {
                lastVerificationCameraSN = lastVer.Rows[0]["CameraSN"].ToString();
                LastVerificationDate = (DateTime)lastVer.Rows[0]["CreatedTime"];

            }
            else
            {
                // With no verification on record, the serial is empty and the date is
                // DateTime.MinValue, which makes NeedForVerification true when forced verification
                // is on.
                LastVerificationCameraSN = string.Empty;
                LastVerificationDate = DateTime.MinValue;
            }

            // Clears the flags raised by the setters used above, for both this context and the
            // device.
            ThereAreActiveChanges = false;

            if (imagingDevice != null)
                imagingDevice.ThereAreActiveChanges = false;


            sbStats.Append("Initial time: \n");
            sbStats.Append("tUpdateImagingDevices = ").Append(tUpdateImagingDevices / 1000000).Append("\n");
            sbStats.Append("tUpdateDeviceModels = ").Append(tUpdateDeviceModels / 1000000).Append("\n");
            sbStats.Append("tEnvironmentTable = ").Append(tEnvironmentTable / 1000000).Append("\n");
            sbStats.Append("tSystemTable = ").Append(tSystemTable / 1000000).Append("\n");
            sbStats.Append("tBarcodeTable = ").Append(tBarcodeTable / 1000000).Append("\n");
            sbStats.Append("tImagingDevice = ").Append(tImagingDevice / 1000000).Append("\n");
            sbStats.Append("tImagingDevice = ").Append(tImagingDevice / 1000000).Append("\n");
            sbStats.Append("tDeviceModel = ").Append(tDeviceModel / 1000000).Append("\n");
            sbStats.Append("tCalibrationRun_NewCalibration = ").Append(tCalibrationRun_newCalibration / 1000000).Append("\n");
            sbStats.Append("tCalibrationRun_getFromStorage = ").Append(tCalibrationRun_getFromStorage / 1000000).Append("\n");

            ThereAreActiveChanges = false;

        }



        /// <summary>
        /// Opens a serial connection configured from CurrentBarcodeReader that splits input into
        /// tokens at carriage returns; it returns null when no reader is selected.
        /// </summary>
        public FlashGrow20.ComPortConnection NewBarcodeConnection()
        {
            FlashGrow20.ComPortConnection barcodeConnection = new FlashGrow20.ComPortConnection();

            if (CurrentBarcodeReader == null )
                return null;
            barcodeConnection.serialPort.PortName = CurrentBarcodeReader.PortName;
            barcodeConnection.serialPort.BaudRate = CurrentBarcodeReader.BaudRate;
            barcodeConnection.serialPort.Parity = (Parity)CurrentBarcodeReader.Parity;
            barcodeConnection.serialPort.DataBits = CurrentBarcodeReader.DataBits;
            barcodeConnection.TokenEndStrings = new String[] { "\r" };

            barcodeConnection.ReceivedToken += barcodeConnection_ReceivedToken;
            // Open is called here, so a bad or busy port throws to the caller; the
            // CurrentBarcodeReader setter swallows that exception.
            barcodeConnection.Open();

            return barcodeConnection;
        }

        private void barcodeConnection_ReceivedToken(object sender, String token)
        {
            String barcode = token;
            BarcodeReceived(barcode);

        }

        /// <summary>
        /// Removes every carriage return, then raises newBarcodeHasBeenRead; it can also be called
        /// directly to inject a barcode without a serial port.
        /// </summary>
        public void BarcodeReceived(String bc)
        {
            bc = bc.Replace("\r", string.Empty);
            if (newBarcodeHasBeenRead != null)
                newBarcodeHasBeenRead(bc);
        }


        /// <summary>
        /// Builds, but does not open, the serial link to the flash controller on the device's port:
        /// 9600 baud, even parity, 8 data bits and one stop bit. Replies end at ';' or newline, and
        /// the ASCII ACK and NAK bytes are treated as control characters.
        /// </summary>
        public FlashGrow20.ComPortConnection NewFlashConnection()
        {
            FlashGrow20.ComPortConnection flashConnection = new FlashGrow20.ComPortConnection();
            flashConnection.serialPort.PortName = imagingDevice.PortName;

            flashConnection.serialPort.BaudRate = 9600;
            flashConnection.serialPort.Parity = Parity.Even;
            flashConnection.serialPort.DataBits = 8;
            flashConnection.serialPort.StopBits = StopBits.One;

            flashConnection.TokenEndStrings = new String[] { ";", "\n" };
            flashConnection.ControlStrings = new String[] { "\x06", "\x15" };

            return flashConnection;
        }

        IFlashDeviceControl flashDevice;
        public IFlashDeviceControl FlashDevice 
        {
            get
            {
                // Created once per context from ImagingDevice.CommType, compared
                // case-insensitively. SERIAL uses the device's port, ETHERNET uses its IpAddress
                // and the remotePort app setting, and any other value throws. With no device or no
                // CommType it returns null and caches nothing.
                if (flashDevice == null)
                {

                    string commType = string.Empty;
                    string ipAdress = "127.0.0.1";
                    int portNum = 54555;

                    try
                    {
                        System.Collections.Specialized.NameValueCollection appSettings = ConfigurationManager.AppSettings;

                        if (ImagingDevice == null)
                            return null;

                        if (ImagingDevice.CommType == null)
                            return null;


                        if (ImagingDevice.CommType.ToUpper().CompareTo("SERIAL") == 0)
                            flashDevice = new FlashDeviceControl_SerialComm(ImagingDevice.PortName);
                        else
                        {

                            if (ImagingDevice.CommType.ToUpper().CompareTo("ETHERNET") == 0)
                            {
                                ipAdress = ImagingDevice.IpAddress;
                                // remotePort must exist in the application settings and be an
                                // integer, or this line throws.
                                portNum = int.Parse(appSettings["remotePort"].ToString());

                                flashDevice = new FlashDeviceControl_TCPIP(ipAdress, portNum);
                            }
                            else
                                throw new ApplicationException("Unable to get communication channel!!!");

                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                    // The trigger subscription is made only when the device is created here; a
                    // device assigned through the setter is not wired to ExternalTrigger.
                    flashDevice.ExternalTrigger += new Action(ExternalTrigger);

                }

                return flashDevice;
            }
            set
            {
                flashDevice = value;
            }
        }

        




        FlashGrow20.ComPortConnection flashConnection;
        public FlashGrow20.ComPortConnection FlashConnection
        {
            get
            {
                // Built lazily with NewFlashConnection, which needs ImagingDevice to be set; the
                // connection is not opened here.
                if (flashConnection == null)
                    flashConnection = NewFlashConnection();

                return flashConnection;
            }
        }


        /// <summary>
        /// Reloads CalibrationRun from storage when the device has a serial number, and clears the
        /// device's change flag either way; imagingDevice must be non-null.
        /// </summary>
        public void  RestoreCalibrationRun()
        {
            

            if (imagingDevice.DeviceSN != null)
            {
                if (CalibrationRun == null)
                    CalibrationRun = new CalibrationRun();

                CalibrationRun.getFromStorage(Storage);
            }

            imagingDevice.ThereAreActiveChanges = false;
        }


        public string[] GetJalmenoPorts()
        {
            // Obtenemos todos los puertos serie
            System.Management.ManagementClass classToSearch = new System.Management.ManagementClass("Win32_SerialPort");
            // Enumerates serial ports through the WMI Win32_SerialPort class and returns the
            // DeviceId of each port whose Description matches a fixed string exactly.
            classToSearch.GetInstances();

            List<String> jalmenoPorts = new List<string>();
            foreach (System.Management.ManagementObject x in classToSearch.GetInstances())
            {
                if ((string)x["Description"] == "JALMENO Instruments Flash Control V1.1")
                    jalmenoPorts.Add((string)x["DeviceId"]);
            }

            return jalmenoPorts.ToArray();
        }


        /// <summary>
        /// Sends one command to the flash controller and waits in two stages: first a control byte,
        /// which must be ACK, then a reply token, which must be exactly "C;".
        /// </summary>
        public void FlashCommand(string command, int tout)
        {
            FlashConnection.InitDialog();
            FlashConnection.SendMessage(command);

            // Comprobamos que el hardware del flash esta preparado para aceptar el comando

            int control = FlashConnection.WaitControl(500);
            // Any other control value, such as NAK, aborts before the reply is awaited.
            if (control != ACK)
                throw new ApplicationException("Flash command get no answer.");


            // Comprobamos que el hardware del flash ha aceptado y ejecutado el comando

            String ans = FlashConnection.WaitToken(tout);

            // A null or empty reply is replaced by a placeholder so the error below can index its
            // first character; "Null answer" reports code 78, the value of 'N'.
            if (ans == null || ans == "")
                ans = "Null answer";

            if (ans != "C;")
                throw new ApplicationException("Command execution error: " + (Byte)ans.ToCharArray()[0]);
            }

        /// <summary>
        /// Asks for a device name, stores a new ImagingDevice with default settings, versions the
        /// Environment row and makes the new device current. It returns false when the dialog is
        /// cancelled or a user who is not permitted picks the "From File" name.
        /// </summary>
        public bool RegisterDeviceDialog ()
        {
            FlashGrow20.GetStringDialog d = new FlashGrow20.GetStringDialog("New Imaging Device", "Device Name:");

            if (d.ShowDialog() == DialogResult.Cancel)
            {
                d.Dispose();
                return false;
            }
            if (d.comboBox.Text.CompareTo("From File") == 0)
            {
                // "From File" is allowed only when the current user's name equals one fixed value.
                if (Storage.getString("Select name from user where id=" + UserId.ToString() + ";").CompareTo("S.A.T.") != 0)
                {
                    d.Dispose();
                return false;
                }
            }

            // Leemos la hora local y la UTC
            string currentTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string currentUTCTime = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");

            int envId = storage.getNextId("Environment");

            // Defaults are an automatic port, Ethernet communication, model 0 and a 30-day
            // calibration interval; the Id is reserved before SaveNew.
            _candidateDevice = new ImagingDevice();
            _candidateDevice.Name = d.comboBox.Text;
            _candidateDevice.Id = storage.getNextId("ImagingDevice");
            _candidateDevice.PortName = "Auto detect";
            _candidateDevice.CommType = "Ethernet";
            _candidateDevice.IpAddress = "192.168.233.1";
            _candidateDevice.DeviceModel = 0;
            _candidateDevice.CalInterval = 30;
            _candidateDevice.SaveNew(Storage);
            // The reload below rebuilds _existingImagingDevices from storage, which replaces this
            // in-memory addition.
            _existingImagingDevices.Add(_candidateDevice);
            d.Dispose();

            //Crear nueva sentencia SQL de Actualización de datos de la base de datos
            //Crear sentencia SQL de actualización del archivo Environment

            StringBuilder sb = new StringBuilder("BEGIN TRANSACTION;\n");
            // Discards only the Environment row loaded last, then inserts its successor. The
            // successor is built from the still-current ImagingDevice, because the candidate is
            // assigned only after the reload.
            sb.Append("Update Environment set DiscardedBy=" + UserId.ToString() + ",DiscardedTime='" + currentTime + "', UTCDiscardedTime='" + currentUTCTime + "' WHERE Id="
                + _environmentId.ToString() + ";\n");
            sb.Append(GetInsertSentence(envId, currentTime, currentUTCTime));

            sb.Append("\nCOMMIT;\n");


            storage.ExecuteNonQuery(sb.ToString());

            updateEnvironmentValuesFromStorage();
            // The assignment subscribes to the device and sets ThereAreActiveChanges again after
            // the reload cleared it.
            ImagingDevice = _candidateDevice;
            return true;
        }

        public void RegisterDevice()
        {
            // Hay que realizar esta función antes de salvar la configuraicón del dispositivo porque podemos detectar la cámara.

            if (imagingDevice == null || imagingDevice.CommType == null || imagingDevice.Name == "From File" )
                return;

            // Returns early for no device, no CommType or a "From File" device. Otherwise it
            // initialises the flash port, calls SetLight(false, false), selects the first camera
            // and disposes the flash device, then sets DeviceModel from the camera's name.
            try
            {
                try
                {
                    FlashDevice.DevicePortInit();
                    FlashDevice.SetLight(false, false);
                    IcManager.SelectFirstDevice();
                    FlashDevice.Dispose();
                }
                catch (Exception e)
                {
                    // On failure, the flash serial connection is closed if possible and the
                    // original exception is thrown again.
                    try
                    {
                        flashConnection.Close();
                    }
                    catch
                    { }
                     throw e;
                }


                // Detectamos la cámara y obtenemos su número de serie
                if (icManager.Control.DeviceCurrent.Name.Contains("72BUC02"))
                {
                    // The camera name decides DeviceModel: one name fragment gives 1, another
                    // gives 0, and any other camera throws.
                    imagingDevice.DeviceModel = 1;
                    string sn;
                    IcManager.Control.DeviceCurrent.GetSerialNumber(out sn);
                }

                else
                    if (icManager.Control.DeviceCurrent.Name.Contains("61BUC02"))
                {
                    imagingDevice.DeviceModel = 0;
                    string sn;
                    IcManager.Control.DeviceCurrent.GetSerialNumber(out sn);
                }
                else
                    throw new ApplicationException("Device not supported on this version of Flash&Grow(" + icManager.Control.DeviceCurrent.Name + ")");

            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Observer callback: any notification from the subject disposes this context, whatever the
        /// item.
        /// </summary>
        public void Notify(IDisposable item)
        {
            Dispose();
        }

        public void Dispose()
        {
            // Reading FlashDevice and IcManager goes through their lazy getters, so either may be
            // created only to be disposed. Only NullReferenceException is swallowed; other
            // failures reach the caller.
            try
            {
                if (FlashDevice != null)
                    FlashDevice.Dispose();

                if (IcManager != null)
                    IcManager.Dispose();
            }
            catch (NullReferenceException)
            {

            }
            
        }

        #region Events ------------------------

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        }
        #endregion

    }
}
