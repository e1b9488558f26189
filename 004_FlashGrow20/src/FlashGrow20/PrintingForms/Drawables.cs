using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using FlashGrow20.Data;

namespace FlashGrow20.PrintingForms
{
    /// <summary>
    /// Something a form draws on a page, at its insertion point, in millimetres.
    /// </summary>
    public interface IDrawable
    {
        bool Draw(Graphics graphics);
        PointF InsertPoint { get; set; }
        PointF Offset { get; set; }
        Dictionary<string, string> Replacements { get; set; }
    }

    /// <summary>
    /// A page of a report: its header, contents and footer, moved by the offset of the template's
    /// settings.
    /// </summary>
    public class Formulario
    {
        public PointF Offset { get; set; }
        public string Orientation { get; set; } = "portrait";
        public DrawableComposite Header { get; set; } = new DrawableComposite();
        public DrawableComposite Contents { get; set; } = new DrawableComposite();
        public DrawableComposite Footer { get; set; } = new DrawableComposite();

        /// <summary>
        /// Draws the page, in millimetres from its top left corner.
        /// </summary>
        public void Draw(Graphics graphics)
        {
            var state = graphics.Save();
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.ScaleTransform(graphics.DpiX / 25.4f, graphics.DpiY / 25.4f);
            graphics.TranslateTransform(Offset.X, Offset.Y);
            Header.Draw(graphics);
            Contents.Draw(graphics);
            Footer.Draw(graphics);
            graphics.Restore(state);
        }
    }

    /// <summary>
    /// A group of drawables drawn in the order they were added.
    /// </summary>
    public class DrawableComposite : IDrawable
    {
        readonly List<IDrawable> objects = new List<IDrawable>();

        public PointF InsertPoint { get; set; }
        public PointF Offset { get; set; }
        public Dictionary<string, string> Replacements { get; set; }

        public void AddObject(IDrawable drawable)
        {
            objects.Add(drawable);
        }

        public bool Draw(Graphics graphics)
        {
            bool drawn = true;
            foreach (IDrawable drawable in objects)
                drawn &= drawable.Draw(graphics);
            return drawn;
        }
    }

    /// <summary>
    /// An image file, drawn with the given width and its own proportions. The folder, file name
    /// or path may hold replacement keys.
    /// </summary>
    public class DrawableBitmap : IDrawable
    {
        public PointF InsertPoint { get; set; }
        public PointF Offset { get; set; }
        public Dictionary<string, string> Replacements { get; set; }
        public double Width { get; set; }
        public string FilePath { get; set; }
        public string Folder { get; set; }
        public string FileName { get; set; }

        string Replace(string text)
        {
            if (text != null && Replacements != null)
                foreach (var pair in Replacements)
                    text = text.Replace(pair.Key, pair.Value);
            return text;
        }

        /// <summary>
        /// False, with nothing drawn, when the image file does not exist.
        /// </summary>
        public bool Draw(Graphics graphics)
        {
            string path = Replace(string.IsNullOrEmpty(FilePath) ? Path.Combine(Folder ?? string.Empty, FileName ?? string.Empty) : FilePath);
            if (!File.Exists(path))
                return false;
            using (Image image = Image.FromFile(path))
                graphics.DrawImage(image, InsertPoint.X, InsertPoint.Y, (float)Width, (float)(Width * image.Height / image.Width));
            return true;
        }
    }

    /// <summary>
    /// A table: a row of header cells and rows of content cells (DrawableTableFiller lays them
    /// out), no taller than MaxHeight.
    /// </summary>
    public class DrawableTable : IDrawable
    {
        public PointF InsertPoint { get; set; }
        public PointF Offset { get; set; }
        public Dictionary<string, string> Replacements { get; set; }
        public float Width { get; set; }
        public float MaxHeight { get; set; }
        public float HeaderHeight { get; set; }
        public float ContentHeight { get; set; }
        public string StrValue { get; set; }
        public DataTable SpecialFormats { get; set; }
        public StringFormat HeaderCellsAlignments { get; set; }
        public StringFormat ContentCellsAlignments { get; set; }
        public Color HeaderFillColor { get; set; }
        public Color ContentFillColor { get; set; }
        public Color HeaderFontColor { get; set; } = Color.Black;
        public Color ContentFontColor { get; set; } = Color.Black;
        public string HeaderFontFamily { get; set; }
        public string ContentFontFamily { get; set; }
        public float HeaderFontSize { get; set; }
        public float ContentFontSize { get; set; }
        public List<DrawableTextBox> HeaderCells { get; } = new List<DrawableTextBox>();
        public List<DrawableTextBox> ContentCells { get; } = new List<DrawableTextBox>();

        public void AddHeaderCell(DrawableTextBox cell)
        {
            cell.Height = HeaderHeight;
            cell.FillColor = HeaderFillColor;
            cell.Alignments = HeaderCellsAlignments;
            HeaderCells.Add(cell);
        }

        public void AddContentCell(DrawableTextBox cell)
        {
            cell.Height = ContentHeight;
            cell.FillColor = ContentFillColor;
            cell.Alignments = ContentCellsAlignments;
            ContentCells.Add(cell);
        }

        /// <summary>
        /// Rows that would reach below MaxHeight are left out.
        /// </summary>
        public bool Draw(Graphics graphics)
        {
            foreach (DrawableTextBox cell in HeaderCells)
                cell.Draw(graphics);
            foreach (DrawableTextBox cell in ContentCells)
                if (MaxHeight <= 0 || cell.InsertPoint.Y + cell.Height <= InsertPoint.Y + MaxHeight)
                    cell.Draw(graphics);
            return true;
        }
    }

    /// <summary>
    /// A list of names and values, one pair a line: the name box, then the value box.
    /// </summary>
    public class DrawableProperties : IDrawable
    {
        public PointF InsertPoint { get; set; }
        public PointF Offset { get; set; }
        public Dictionary<string, string> Replacements { get; set; }
        /// <summary>
        /// What DrawablePropertiesFiller lists: "Name:Column" pairs separated by ';' taken from a
        /// table, or a query whose columns are listed.
        /// </summary>
        public string Data { get; set; }
        public float PropertyHeight { get; set; }
        public StringFormat PropertyNameAlignments { get; set; }
        public Color PropertyNameFillColor { get; set; }
        public Color PropertyNameFontColor { get; set; } = Color.Black;
        public string PropertyNameFontFamily { get; set; }
        public float PropertyNameFontSize { get; set; }
        public float PropertyNameWidth { get; set; }
        public StringFormat PropertyValueAlignments { get; set; }
        public Color PropertyValueFillColor { get; set; }
        public Color PropertyValueFontColor { get; set; } = Color.Black;
        public string PropertyValueFontFamily { get; set; }
        public float PropertyValueFontSize { get; set; }
        public float PropertyValueWidth { get; set; }
        public List<KeyValuePair<string, string>> Properties { get; } = new List<KeyValuePair<string, string>>();

        DrawableTextBox Box(string text, float x, float y, float width, string family, float size, Color font, Color fill, StringFormat alignments)
        {
            return new DrawableTextBox(text, family, size, width, PropertyHeight, new PointF(x, y), alignments) { Alignments = alignments, MyFontColor = font, FillColor = fill };
        }

        public bool Draw(Graphics graphics)
        {
            float y = InsertPoint.Y;
            foreach (var property in Properties)
            {
                Box(property.Key, InsertPoint.X, y, PropertyNameWidth, PropertyNameFontFamily, PropertyNameFontSize, PropertyNameFontColor, PropertyNameFillColor, PropertyNameAlignments).Draw(graphics);
                Box(property.Value, InsertPoint.X + PropertyNameWidth, y, PropertyValueWidth, PropertyValueFontFamily, PropertyValueFontSize, PropertyValueFontColor, PropertyValueFillColor, PropertyValueAlignments).Draw(graphics);
                y += PropertyHeight;
            }
            return true;
        }
    }

    /// <summary>
    /// Fills a properties list from the first row of a table, or of the query in Data run on a
    /// store. A column the table lacks gives an empty value.
    /// </summary>
    public class DrawablePropertiesFiller
    {
        readonly DrawableProperties properties;
        readonly DataTable table;
        readonly bool allColumns;

        public DrawablePropertiesFiller(DrawableProperties properties, DataTable table)
        {
            this.properties = properties;
            this.table = table;
        }

        public DrawablePropertiesFiller(DrawableProperties properties, IStorage storage)
        {
            this.properties = properties;
            table = storage == null || string.IsNullOrWhiteSpace(properties.Data) ? new DataTable() : storage.getDataTable(properties.Data);
            allColumns = true;
        }

        public void Fill()
        {
            DataRow row = table.Rows.Count > 0 ? table.Rows[0] : null;
            IEnumerable<string[]> pairs = allColumns || string.IsNullOrWhiteSpace(properties.Data)
                ? table.Columns.Cast<DataColumn>().Select(c => new[] { c.ColumnName, c.ColumnName })
                : properties.Data.Split(';').Where(p => p.Trim().Length > 0).Select(p => p.Split(':').Select(s => s.Trim()).ToArray());
            foreach (string[] pair in pairs)
            {
                string column = pair[pair.Length - 1];
                string value = row != null && table.Columns.Contains(column) ? row[column].ToString() : string.Empty;
                properties.Properties.Add(new KeyValuePair<string, string>(pair[0], value));
            }
        }
    }
}

namespace NewAppFG2.PrintingForms
{
    /// <summary>
    /// Named settings of the ApplicationSettings table.
    /// </summary>
    public class SimpleConfiguration
    {
        readonly IStorage storage;

        public SimpleConfiguration(IStorage storage)
        {
            this.storage = storage;
        }

        public string GetValue(string key)
        {
            return storage.getString("SELECT Value FROM ApplicationSettings WHERE Name=@Name;", new Dictionary<string, string> { { "@Name", key } });
        }
    }
}
