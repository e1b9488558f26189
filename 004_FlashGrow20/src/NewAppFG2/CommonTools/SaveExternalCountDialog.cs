using System.Globalization;
using System.Windows.Forms;
using FlashGrow20.Data;

namespace NewAppFG2.CommonTools.ModalDialogs
{
    /// <summary>
    /// Confirms a count of the external counter: the count, the inoculated volume and the dilution
    /// factor, and the count per ml they give. OK keeps the volume and the dilution as the current
    /// method's, which the stored run takes.
    /// </summary>
    public class SaveExternalCountDialog : Form
    {
        readonly SpiralMode spiralMode;
        readonly int count;
        readonly ProcessContext context;
        readonly TextBox volume = new TextBox { Width = 120 };
        readonly TextBox dilution = new TextBox { Width = 120 };
        readonly Label result = new Label { AutoSize = true };

        public SaveExternalCountDialog(SpiralMode spiralMode, int count, double? inoculatedVolume, double? dilutionFactor, ProcessContext context)
        {
            this.spiralMode = spiralMode;
            this.count = count;
            this.context = context;
            Text = Properties.Resources.ManualColonyCounter;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            volume.Text = AsText(CountedVolume(spiralMode, inoculatedVolume));
            volume.Enabled = spiralMode.id == 0;
            dilution.Text = AsText(dilutionFactor);
            TableLayoutPanel layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            foreach (Control[] row in new[] {
                new Control[] { new Label { Text = Properties.Resources.Count, AutoSize = true }, new Label { Text = count.ToString(), AutoSize = true } },
                new Control[] { new Label { Text = Properties.Resources.InoculatedVolume, AutoSize = true }, volume },
                new Control[] { new Label { Text = Properties.Resources.DilutionFactor, AutoSize = true }, dilution },
                new Control[] { new Label { Text = Properties.Resources.Concentration, AutoSize = true }, result } })
                layout.Controls.AddRange(row);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            layout.Controls.AddRange(new Control[] { ok, cancel });
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
            volume.TextChanged += (s, e) => ShowCount();
            dilution.TextChanged += (s, e) => ShowCount();
            ShowCount();
        }

        static string AsText(double? value) { return value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty; }

        static double? Value(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : (double?)null;
        }

        double? Calculated { get { return Calculate(spiralMode, count, Value(volume.Text), Value(dilution.Text)); } }

        void ShowCount()
        {
            result.Text = Calculated?.ToString("0.00E+000") ?? "-";
        }

        /// <summary>
        /// The count per ml with the volume and dilution shown, or 0 when they give none.
        /// </summary>
        public double CalculatedCount { get { return Calculated ?? 0; } }

        /// <summary>
        /// The volume counted: a spread plate (mode 0) takes the inoculated volume, the other modes
        /// their own volume (volume6) when they have one.
        /// </summary>
        public static double? CountedVolume(SpiralMode spiralMode, double? inoculatedVolume)
        {
            return spiralMode.id == 0 ? inoculatedVolume : spiralMode.volume6 ?? inoculatedVolume;
        }

        /// <summary>
        /// Count × dilution factor / counted volume; none without a positive volume and a dilution.
        /// </summary>
        public static double? Calculate(SpiralMode spiralMode, int count, double? inoculatedVolume, double? dilutionFactor)
        {
            double? volume = CountedVolume(spiralMode, inoculatedVolume);
            if (volume == null || volume <= 0 || dilutionFactor == null)
                return null;
            return count * dilutionFactor / volume;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                context.MethodContext.CurrentInoculatedVolume = Value(volume.Text);
                context.MethodContext.CurrentDilutionFactor = Value(dilution.Text);
            }
            base.OnFormClosing(e);
        }
    }
}
