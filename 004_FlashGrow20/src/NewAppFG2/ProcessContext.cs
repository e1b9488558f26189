using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using FlashGrow20;
using FlashGrow20.CommonTools;
using FlashGrow20.Data;
using NewAppFG2.CustomControls.ModelViews;
using NewAppFG2.Data;

namespace NewAppFG2
{
    /// <summary>
    /// The program's context: its stores, the current user and session, the environment and the
    /// contexts of its jobs, and the plate operation that the screens share.
    /// </summary>
    [System.ComponentModel.TypeDescriptionProvider(typeof(PropertyChangedDescriptionProvider))]
    public partial class ProcessContext : INotifyPropertyChanged
    {
        public enum ProcessState { Other, CountRun, CountSettings, ExternalCounter, SATParams, WorksheetOperation, Verification, ImageCaptureSettings, Calibration, ViewResults }
        public enum eRemoteInputMode { eFolder, eWorksheet }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised when the inactivity time of ImageCaptureContext runs out; the main window goes
        /// back to the log-in.
        /// </summary>
        public event Action SessionExpired;
        public event Action ExtTrigger;

        public SettingsData SettingsData { get; set; }
        public ViewsData viewsData { get; set; }
        public ImagesData ImagesData { get; set; }
        public MethodContext MethodContext { get; set; }
        public ImageCaptureContext ImageCaptureContext { get; set; }
        public PlateOperation PlateOperation { get; set; }
        public ImageManager ImageManager { get; set; }
        public WorksheetContext WorksheetContext { get; set; }
        public Permission Permission { get; set; }

        public IImageHandler ImageHandler { get { return ImageCaptureContext.ImageHandler; } }
        public IFlashDeviceControl FlashDevice { get { return ImageCaptureContext.FlashDevice; } }
        /// <summary>
        /// The external (manual) colony counter found by the counter screen, or null.
        /// </summary>
        public DotComm ExternalCounter { get; set; }

        /// <summary>
        /// False: no licence key was accepted, so the lite roles (role + 1000) apply.
        /// </summary>
        public bool ValidKey { get; set; }

        int userId = -1;
        /// <summary>
        /// Id of the logged-in user in the User table, -1 when nobody is logged in.
        /// </summary>
        public int UserID { get { return userId; } set { userId = value; NotifyPropertyChanged(nameof(UserID)); } }

        ProcessState state;
        public ProcessState State { get { return state; } set { state = value; NotifyPropertyChanged(nameof(State)); } }

        public bool Rejecting { get; set; }

        bool remoteInput;
        eRemoteInputMode remoteInputMode;
        /// <summary>
        /// True when the plates' input values come from the remote input (a folder or a worksheet)
        /// instead of the screen.
        /// </summary>
        public bool RemoteInput { get { return remoteInput; } set { remoteInput = value; NotifyPropertyChanged(nameof(RemoteInput)); NotifyPropertyChanged(nameof(NotRemoteInput)); } }
        public bool NotRemoteInput { get { return !remoteInput; } }
        public eRemoteInputMode RemoteInputMode { get { return remoteInputMode; } set { remoteInputMode = value; NotifyPropertyChanged(nameof(RemoteInputMode)); } }
        public bool CaptureFromFile { get; set; }

        public Form OwnerForm { get; set; }
        public SynchronizationContext UIContext { get; set; }
        public Action<Cursor> ChangeCursor { get; set; }
        public Cursor CurrentCursor { set { ChangeCursor?.Invoke(value); } }

        string pxlInfo;
        public string PxlInfoStatusLabel { get { return pxlInfo; } set { pxlInfo = value; NotifyPropertyChanged(nameof(PxlInfoStatusLabel)); } }

        #region Value limits

        public double DilutionFactorMin { get; set; }
        public double DilutionFactorMax { get; set; }
        public double InoculatedVolumeMin { get; set; }
        public double InoculatedVolumeMax { get; set; }

        /// <summary>
        /// Reads the limits of the dilution factor and the inoculated volume from ValueLimits.
        /// </summary>
        public void LoadValueLimits()
        {
            foreach (DataRow row in SettingsData.storage.getDataTable("SELECT * FROM ValueLimits;").Rows)
            {
                double lower = Convert.ToDouble(row["lowerLimit"]), upper = Convert.ToDouble(row["upperLimit"]);
                if (row["valueName"].ToString() == "DilutionFactor")
                {
                    DilutionFactorMin = lower;
                    DilutionFactorMax = upper;
                }
                else if (row["valueName"].ToString() == "InoculatedVolume")
                {
                    InoculatedVolumeMin = lower;
                    InoculatedVolumeMax = upper;
                }
            }
        }

        /// <summary>
        /// The languages of the Language table (Id, Name, Code).
        /// </summary>
        public DataTable AvailableLanguages
        {
            get { return SettingsData.storage.getDataTable("SELECT Id,Name,Code FROM Language ORDER BY Id;"); }
        }

        static readonly System.Globalization.CultureInfo systemCulture = Thread.CurrentThread.CurrentCulture;

        /// <summary>
        /// Applies the environment's language to the texts, and to the formats the system's
        /// culture with the custom separators of the System options and the latest date and time
        /// format.
        /// </summary>
        public void setLanguage()
        {
            string code = SettingsData.storage.getString("SELECT Code FROM Language WHERE Id=@Id;",
                new Dictionary<string, string> { { "@Id", ImageCaptureContext.SelectedLanguage.ToString() } });
            System.Globalization.CultureInfo culture = (System.Globalization.CultureInfo)systemCulture.Clone();
            SystemContext system = ImageCaptureContext.SystemContext;
            if (!system.UseSystemDecimalSeparator && !string.IsNullOrEmpty(system.DecimalSeparator))
                culture.NumberFormat.NumberDecimalSeparator = system.DecimalSeparator;
            if (!system.UseSystemListSeparator && !string.IsNullOrEmpty(system.ListSeparator))
                culture.TextInfo.ListSeparator = system.ListSeparator;
            DataTable format = SettingsData.storage.getDataTable("SELECT * FROM DateAndTimeFormat ORDER BY UpdatedTime DESC LIMIT 1;");
            if (format.Rows.Count > 0)
            {
                culture.DateTimeFormat.ShortDatePattern = format.Rows[0]["DateSorting"].ToString();
                culture.DateTimeFormat.DateSeparator = format.Rows[0]["DateSeparator"].ToString();
                culture.DateTimeFormat.TimeSeparator = format.Rows[0]["TimeSeparator"].ToString();
                culture.DateTimeFormat.LongTimePattern = format.Rows[0]["TimeFormat"].ToString();
            }
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = code == string.Empty ? culture : System.Globalization.CultureInfo.GetCultureInfo(code);
        }

        #endregion

        #region Log-in and session

        readonly System.Windows.Forms.Timer sessionTimer = new System.Windows.Forms.Timer();
        int sessionId = -1;

        /// <summary>
        /// Checks the name and password against the active users. A good pair opens a session
        /// (a Session row) for the user; a wrong one is written to FailedLogins.
        /// </summary>
        public bool LogIn(string userName, string password)
        {
            IStorage storage = SettingsData.storage;
            string hash = PasswordHash(password);
            string id = storage.getString("SELECT Id FROM User WHERE Name=@Name AND Password=@Password AND DiscardedBy IS NULL;",
                new Dictionary<string, string> { { "@Name", userName ?? string.Empty }, { "@Password", hash } });
            DateTime now = DateTime.Now;
            var times = new Dictionary<string, string> { { "@Time", now.ToString("yyyy-MM-dd HH:mm:ss.fff") }, { "@UTCTime", now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") } };
            if (string.IsNullOrEmpty(id))
            {
                times.Add("@Name", userName ?? string.Empty);
                storage.ExecuteNonQuery("INSERT INTO FailedLogins (UserName,CreatedTime,UTCCreatedTime) VALUES (@Name,@Time,@UTCTime);", times, true);
                return false;
            }
            UserID = int.Parse(id);
            sessionId = storage.getNextId("Session");
            times.Add("@Id", sessionId.ToString());
            times.Add("@UserId", id);
            storage.ExecuteNonQuery("INSERT INTO Session (Id,UserId,StartTime,UTCStartTime) VALUES (@Id,@UserId,@Time,@UTCTime);", times, true);
            ImageCaptureContext.UserId = UserID;
            MethodContext.UserId = UserID;
            WorksheetContext.UserId = UserID;
            reInitSessionTimer();
            StartRemoteControl();
            return true;
        }

        /// <summary>
        /// The name of the logged-in user.
        /// </summary>
        public string UserName
        {
            get { return SettingsData.storage.getString("SELECT Name FROM User WHERE Id=@Id;", new Dictionary<string, string> { { "@Id", UserID.ToString() } }); }
        }

        /// <summary>
        /// The password as the User table keeps it: SHA1 of its UTF-8 bytes, in base64.
        /// </summary>
        public static string PasswordHash(string password)
        {
            using (var sha = new System.Security.Cryptography.SHA1CryptoServiceProvider())
                return Convert.ToBase64String(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }

        /// <summary>
        /// Closes the current session: its end time is written and nobody is logged in.
        /// </summary>
        public void LogOut()
        {
            sessionTimer.Stop();
            StopRemoteControl();
            if (sessionId >= 0)
            {
                DateTime now = DateTime.Now;
                SettingsData.storage.ExecuteNonQuery("UPDATE Session SET EndTime=@Time, UTCEndTime=@UTCTime WHERE Id=@Id;",
                    new Dictionary<string, string> { { "@Time", now.ToString("yyyy-MM-dd HH:mm:ss.fff") }, { "@UTCTime", now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") }, { "@Id", sessionId.ToString() } }, true);
            }
            sessionId = -1;
            UserID = -1;
        }

        /// <summary>
        /// Starts the inactivity time again, MinutesForAutomaticLogout of the environment.
        /// </summary>
        public void reInitSessionTimer()
        {
            sessionTimer.Stop();
            double minutes = ImageCaptureContext.MinutesForAutomaticLogout;
            if (UserID < 0 || minutes <= 0)
                return;
            sessionTimer.Interval = (int)Math.Min(int.MaxValue, minutes * 60000);
            sessionTimer.Start();
        }

        void sessionTimer_Tick(object sender, EventArgs e)
        {
            LogOut();
            SessionExpired?.Invoke();
        }

        public ProcessContext()
        {
            sessionTimer.Tick += sessionTimer_Tick;
        }

        #endregion

        /// <summary>
        /// Brings the shared image panel back to its default, empty state, so that a screen opening
        /// does not show the views another screen left there.
        /// </summary>
        public void SendToHome()
        {
            PlateOperation?.DisableInteraction();
            ImageManager?.ClearImagePanels();
        }

        public void Toast(string message)
        {
            if (OwnerForm != null)
                MessageBox.Show(OwnerForm, message, OwnerForm.Text);
            else
                Console.WriteLine(message);
        }

        public void CreateCustomView(CustomView view)
        {
            viewsData.CreateCustomView(view);
        }

        /// <summary>
        /// Forwards the trigger button of the flash unit.
        /// </summary>
        internal void RaiseExtTrigger()
        {
            ExtTrigger?.Invoke();
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
