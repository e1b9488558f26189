/*
 * Shows a DataTable as a stacked grid: a bold header row followed by one row box per data row,
 * each with a name label, a drawn colour mark and number boxes. Setting DataSource rebuilds the
 * child controls, so RelBoxSize and ShowConcentrationAndCountedVolume must be set before it to
 * reach the new boxes. Read then fills the boxes from the table and colours them against the row's
 * limits, and Write copies the count and concentration text back into columns 2 and 4. Rows are
 * found by their position in Controls, where row i sits at index Controls.Count - 2 - i.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DialogTools
{
    public class DataDialogPanel : Panel
    {
        public Color AlarmColorBackground { get; } = Color.LightPink;
        public Color WarningColorBackground { get; } = Color.LightYellow;
        /// <summary>
        /// When false, the concentration and counted-volume columns are hidden; BuildControls reads
        /// it for the header and Read reads it for each row.
        /// </summary>
        public bool ShowConcentrationAndCountedVolume { get; set; } = true;
        public bool ReadOnly { get; set; } = true;

        public int RowHeight { get; set; } = 25;

        public enum EventId { RowSelected }
        public GenericEventHandler Event;

        /// <summary>
        /// The setter rebuilds all child controls at once.
        /// </summary>
        public DataTable DataSource {
            get { return dataTable; }
            set { dataTable = value; BuildControls(); } }
        private DataTable dataTable;

        public int[] RelBoxSize { get; set; }

        public DataDialogPanel()
        {
        }

        /// <summary>
        /// A null table collapses the panel to 1 pixel and leaves any existing children in place.
        /// Rows are added last-first and the header after them. Docked controls are laid out from
        /// the end of the collection, so the header lands on top, followed by row 0, row 1 and so
        /// on.
        /// </summary>
        private void BuildControls()
        {
            if (dataTable == null)
            {
                Height = 1;
                return;
            }
            Controls.Clear();
            for(int i = dataTable.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dataRow = dataTable.Rows[i];
                RowBox rowBox = new RowBox(dataRow);
                rowBox.RelBoxSize = RelBoxSize;
                rowBox.Enter += new EventHandler(rowBox_Enter);
                Controls.Add(rowBox);
            }
            HeaderBox headerBox = new HeaderBox(dataTable, ShowConcentrationAndCountedVolume);
            headerBox.RelBoxSize = RelBoxSize;
            Controls.Add(headerBox);
            // Allows 25 pixels for each row plus one for the header, matching the fixed box
            // heights.
            Height = (dataTable.Rows.Count + 1) * 25;
        }

        /// <summary>
        /// Returns every row label to the window colour, undoing SetHighlight.
        /// </summary>
        public void ResetHighlights()
        {
            foreach (Control control in Controls)
            {
                RowBox rowBox = control as RowBox;
                if (rowBox != null)
                {
                    foreach (Control childControl in rowBox.Controls)
                    {
                        if (childControl.Name == "RowBoxLabel")
                            childControl.BackColor = SystemColors.Window;
                    }
                }
            }
        }

        /// <summary>
        /// The inverse of the layout order. With three rows, Controls holds row 2, row 1, row 0 and
        /// the header, so row 0 at index 2 gives 4 - 2 - 2 = 0.
        /// </summary>
        public int RowBoxIdx(RowBox rowBox)
        {
            int idx = Controls.IndexOf(rowBox);
            return Controls.Count - 2 - idx;
        }

        /// <summary>
        /// The Count column must hold a value, since Field&lt;int&gt; cannot read DBNull, and a
        /// missing limit is not checked. Example: count 12 with lower 5 and upper 10 is out of
        /// limits; with upper null it is not.
        /// </summary>
        bool CountOutOfLimits(DataRow dataRow)
        {
            int count = dataRow.Field<int>("Count");
            long? lowerLimit = dataRow.Field<long?>("LowerLimit");
            long? upperLimit = dataRow.Field<long?>("UpperLimit");
            if (lowerLimit != null && count < lowerLimit || upperLimit != null && count > upperLimit)
                return true;
            return false;
        }

        // 0 if no warning or alarm, 1 if warning, 2 if alarm
        int ConcentrationOutOfLimits(DataRow dataRow)
        {
            // The direction comes from the limits: when warning <= alarm, higher concentrations
            // are worse; otherwise lower ones are. Example: warning 100, alarm 1000 and CFU 500
            // give 1; warning 50, alarm 10 and CFU 20 give 1, while CFU 5 gives 2. A null CFU
            // gives 0.
            int wasAlarm = 0;
            float? cfu = dataRow.Field<float?>("CFU/ml");
            if (cfu != null)
            {
                double? warning = dataRow.Field<double?>("CFUWarning");
                double? alarm = dataRow.Field<double?>("CFUAlarm");
                if (warning != null && alarm != null)
                {
                    if (warning.Value <= alarm.Value)
                    {
                        if (cfu > alarm)
                            wasAlarm = 2;
                        else if (cfu > warning)
                            wasAlarm = 1;
                    }
                    else
                    {
                        if (cfu < alarm)
                            wasAlarm = 2;
                        else if (cfu < warning)
                            wasAlarm = 1;
                    }
                }
                else
                {
                    // With one limit missing, each limit that is present is compared as an upper
                    // bound.
                    if (alarm != null && cfu > alarm)
                        wasAlarm = 2;
                    if (warning != null && cfu > warning)
                        wasAlarm = 1;
                }
            }
            return wasAlarm;
        }

        /// <summary>
        /// Assumes the boxes were built from this same table. Columns are read by index: 1 as an
        /// ARGB mark colour, 2 as the int count, and 4 and 5 as nullable floats. Box indexes follow
        /// the order RowBox adds them: 1 is the raw count, 2 is the second count box (used here for
        /// concentration), and 3 is the counted volume.
        /// </summary>
        public void Read()
        {
            if (DataSource == null)
                return;
            for (int i = 0; i < DataSource.Rows.Count; i++)
            {
                RowBox rowBox = Controls[Controls.Count - 2 - i] as RowBox;
                DataRow dataRow = DataSource.Rows[i];
                rowBox.MarkColor = Color.FromArgb(dataRow.Field<int>(1));
                NumberBox rawCountBox = rowBox.Controls[1] as NumberBox;
                int rawCount = dataRow.Field<int>(2);
                rawCountBox.Text = rawCount.ToString();
                rawCountBox.BackColor = CountOutOfLimits(dataRow) ? AlarmColorBackground : SystemColors.Window;
                NumberBox concentrationBox = rowBox.Controls[2] as NumberBox;
                concentrationBox.Visible = ShowConcentrationAndCountedVolume;
                float? concentration = dataRow.Field<float?>(4);
                // E2 gives scientific notation with two decimals, so 12345 becomes 1.23E+004; a
                // null concentration clears the box.
                concentrationBox.Text = concentration != null ? concentration.Value.ToString("E2") : null;
                int concentrationLevel = ConcentrationOutOfLimits(dataRow);
                // Alarm outranks warning, and level 0 restores the window colour.
                concentrationBox.BackColor = concentrationLevel == 2 ? AlarmColorBackground : concentrationLevel == 1 ? WarningColorBackground : SystemColors.Window;
                NumberBox countedVolumeBox = rowBox.Controls[3] as NumberBox;
                countedVolumeBox.Visible = ShowConcentrationAndCountedVolume;
                float? countedVolume = dataRow.Field<float?>(5);
                countedVolumeBox.Value = countedVolume != null ? countedVolume.Value.ToString() : null;
            }
        }

        /// <summary>
        /// Writes the text of boxes 1 and 2 of each row into columns 2 and 4. An empty
        /// concentration becomes DBNull, so the column stays null instead of holding an empty
        /// string. DataSource must be set before calling.
        /// </summary>
        public void Write()
        {
            for (int i = 0; i < DataSource.Rows.Count; i++)
            {
                LineBox lineBox = Controls[Controls.Count - 2 - i] as LineBox;
                DataRow dataRow = DataSource.Rows[i];
                dataRow[2] = (lineBox.Controls[1] as NumberBox).Text;
                string concentrationText = (lineBox.Controls[2] as NumberBox).Text;
                dataRow[4] = string.IsNullOrEmpty(concentrationText) ? (object)DBNull.Value : concentrationText;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        private void rowBox_Enter(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// Header row with the bold captions of columns 0, 2, 4 and 5, in the same order as a RowBox's
    /// label and number boxes; the last two follow the show flag.
    /// </summary>
    class HeaderBox : LineBox
    {
        public bool ShowConcentrationAndCountedVolume { get; set; }

        public HeaderBox(DataTable dataTable, bool showConcentrationAndCountedVolume)
        {
            ShowConcentrationAndCountedVolume = showConcentrationAndCountedVolume;
            Height = 25;
            LabelPos = 10;
            DataColumn dc = dataTable.Columns[0];
            Label labelColumn0 = new Label();
            labelColumn0.Height = 25;
            labelColumn0.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            labelColumn0.Text = dc.Caption;
            Controls.Add(labelColumn0);
            dc = dataTable.Columns[2];
            Label labelColumn1 = new Label();
            labelColumn1.Height = 25;
            labelColumn1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            labelColumn1.Text = dc.Caption;
            labelColumn1.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(labelColumn1);
            dc = dataTable.Columns[4];
            Label labelColumn2 = new Label();
            labelColumn2.Height = 25;
            labelColumn2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            labelColumn2.Text = dc.Caption;
            labelColumn2.Visible = ShowConcentrationAndCountedVolume;
            labelColumn2.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(labelColumn2);
            dc = dataTable.Columns[5];
            Label labelColumn3 = new Label();
            labelColumn3.Height = 25;
            labelColumn3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            labelColumn3.Text = dc.Caption;
            labelColumn3.Visible = ShowConcentrationAndCountedVolume;
            labelColumn3.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(labelColumn3);
            Dock = DockStyle.Top;
        }

        /// <summary>
        /// Shows all four captions.
        /// </summary>
        public HeaderBox(DataTable dataTable) : this(dataTable, true)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
    }
    /// <summary>
    /// One table row: a label with the Class text, three read-only number boxes and an X mark
    /// painted in MarkColor.
    /// </summary>
    public class RowBox : LineBox
    {
        public enum EventId { LabelClick }
        public Color MarkColor { get; set; }

        public RowBox(DataRow dataRow)
        {
            Height = 25;
            // Reads the MarkColor column as an int ARGB value; Read later overwrites it from
            // column 1.
            MarkColor = Color.FromArgb(dataRow.Field<int>("MarkColor"));
            LabelPos = 10;
            Label label = new Label();
            label.Height = 25;
            label.Text = dataRow.Field<string>("Class");
            label.Click += new EventHandler(this.label_Click);
            // Label.Tag and this row's Tag point at each other, so a handler holding either
            // control can reach the other.
            label.Tag = this;
            Tag = label;
            label.Name = "RowBoxLabel";
            Controls.Add(label);

            NumberBox box = new NumberBox();
            box.Height = 25;
            box.BackColor = Color.White;
            box.BorderStyle = BorderStyle.FixedSingle;
            box.Name = "rawCountBox";
            box.TextAlign = HorizontalAlignment.Right;
            box.ValueName = "rCount";
            box.format = "D";
            box.ReadOnly = true;
            box.Enter += new EventHandler(dataBox_Enter);
            Controls.Add(box);
            box = new NumberBox();
            box.Height = 25;
            box.BackColor = Color.White;
            box.BorderStyle = BorderStyle.FixedSingle;
            box.Name = "totCountBox";
            box.TextAlign = HorizontalAlignment.Right;
            box.ValueName = "tCount";
            box.format = "D";
            box.ReadOnly = true;
            box.Enter += new EventHandler(dataBox_Enter);
            Controls.Add(box);
            box = new NumberBox();
            box.Height = 25;
            box.BackColor = Color.White;
            box.BorderStyle = BorderStyle.FixedSingle;
            box.Name = "countedVolume";
            box.TextAlign = HorizontalAlignment.Right;
            box.ValueName = "CountVol";
            box.format = "0.000";
            box.ReadOnly = true;
            box.Enter += new EventHandler(dataBox_Enter);
            Controls.Add(box);

            Dock = DockStyle.Top;
        }

        public void SetHighlight(bool value)
        {
            // Finds the label by its name; if no such label exists, the array is empty and the
            // indexing throws.
            Control[] controls = Controls.Find("RowBoxLabel", false);
            controls[0].BackColor = value ? Color.Yellow : SystemColors.Window;
        }

        private void dataBox_Enter(object sender, EventArgs e)
        {
        }

        private void label_Click(object sender, EventArgs e)
        {
            // Clicking the name moves focus to the first number box, which sits at index 1 after
            // the label.
            Controls[1].Focus();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws a two-pixel X from x 0 to 8 and from y 6 to Height - 11, which is y 14 for the
            // 25-pixel rows.
            Pen pen = new Pen(MarkColor, 2);
            e.Graphics.DrawLine(pen, 0, 6, 8, Height - 11);
            e.Graphics.DrawLine(pen, 8, 6, 0, Height - 11);
            pen.Dispose();
        }
    }
}
