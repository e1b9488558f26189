using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FlashGrow20.Data;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The environment screen: barcode reader, language, date and time format and capture from
    /// file, over the same contexts as the system options, whose close action saves them.
    /// </summary>
    public class ctrlEnvironment_MV : ctrlEnvironment_System_MV
    {
        public ctrlEnvironment_MV(ProcessContext context) : base(context)
        {
        }

        public List<BarcodeReader> ExistingBarcodeReaders { get { return Context.ImageCaptureContext.ExistingBarcodeReaders; } }

        public bool FromFile
        {
            get { return Context.CaptureFromFile; }
            set { Context.CaptureFromFile = value; NotifyPropertyChanged("FromFile"); }
        }

        /// <summary>
        /// Capture from file is the service user's choice, as the "From File" device is.
        /// </summary>
        public bool FromFileVisible { get { return Context.UserName == Properties.Resources.UsrSAT; } }

        /// <summary>
        /// Saves the changes as the system options do, then applies the language and formats.
        /// </summary>
        public new void CloseAction()
        {
            base.CloseAction();
            Context.setLanguage();
        }

        /// <summary>
        /// Asks the date and time format ("date time", e.g. "dd/MM/yyyy HH:mm:ss"), stores it as
        /// the latest DateAndTimeFormat row and applies it.
        /// </summary>
        public void ButtonDateTimeFormat()
        {
            IStorage storage = Context.SettingsData.storage;
            System.Data.DataTable current = storage.getDataTable("SELECT * FROM DateAndTimeFormat ORDER BY UpdatedTime DESC LIMIT 1;");
            string format;
            using (var dialog = new FlashGrow20.GetStringDialog(Properties.Resources.DateTimeFormat, Properties.Resources.DateTimeFormat + ":"))
            {
                dialog.comboBox.Items.AddRange(new object[] { "yyyy-MM-dd HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "MM/dd/yyyy hh:mm:ss tt", "dd.MM.yyyy HH:mm:ss" });
                if (current.Rows.Count > 0)
                    dialog.comboBox.Text = current.Rows[0]["DateSorting"] + " " + current.Rows[0]["TimeFormat"];
                if (dialog.ShowDialog() != DialogResult.OK || string.IsNullOrWhiteSpace(dialog.comboBox.Text))
                    return;
                format = dialog.comboBox.Text.Trim();
            }
            string date = format.Split(' ')[0], time = format.Substring(date.Length).Trim();
            if (time == string.Empty)
                time = current.Rows.Count > 0 ? current.Rows[0]["TimeFormat"].ToString() : "HH:mm:ss";
            System.DateTime now = System.DateTime.Now;
            storage.ExecuteNonQuery("INSERT INTO DateAndTimeFormat (DateSorting,DateSeparator,TimeSeparator,TimeFormat,UpdatedTime,UTCUpdatedTime) VALUES (@Date,@DateSeparator,@TimeSeparator,@Time,@Now,@UTCNow);",
                new Dictionary<string, string> { { "@Date", date }, { "@DateSeparator", Separator(date, "/") }, { "@TimeSeparator", Separator(time, ":") }, { "@Time", time },
                    { "@Now", now.ToString("yyyy-MM-dd HH:mm:ss.fff") }, { "@UTCNow", now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") } }, true);
            Context.setLanguage();
        }

        static string Separator(string pattern, string otherwise)
        {
            char separator = pattern.FirstOrDefault(c => !char.IsLetter(c));
            return separator == '\0' ? otherwise : separator.ToString();
        }
    }
}
