using System.Collections.Generic;
using System.Drawing;

namespace FlashGrow20.PrintingForms
{
    /// <summary>
    /// A block of text drawn inside a rectangle given by InsertPoint, Width and Height, with the
    /// same HorzPadding inset on each side.
    /// </summary>
    public class DrawableText : IDrawable
    {
        private string strValue = string.Empty;

        /// <summary>
        /// Используемые стандартные шаблоны стиля выравнивания текста
        /// </summary>
        public StringFormat Alignments { get; set; }

        public System.Drawing.Color MyFontColor { get; set; } = System.Drawing.Color.Black;
        public double Height { get; set; }
        public double HorzPadding { get; set; }
        public string MyFontFamily { get; set; }
        public float MyFontSize { get; set; }

        /// <summary>
        /// Более расширенный пользовательский стиль выравнивания текста
        /// </summary>
        public StringFormat MyStringFormat { get; set; }

        public string Name { get; set; }
        public double Width { get; set; }

        /// <summary>
        /// Строка для печати
        /// </summary>
        public string StrValue { get { return getStrValue(); } set { strValue = value; TextToPrint = value; } }

        /// <summary>
        /// Преобразованный текст для печати
        /// </summary>
        public string TextToPrint { get; set; }

        public DrawableText()
        {
        }

        /// <summary>
        /// stringFormat is stored in Alignments and used when the text is drawn.
        /// </summary>
        public DrawableText(string value, string myFontFamily, float myFontSize, double width, double height, PointF InsertPoint, StringFormat stringFormat)
        {
            this.StrValue = value;
            this.MyFontFamily = myFontFamily;
            this.MyFontSize = myFontSize;
            this.Width = width;
            this.Height = height;
            this.InsertPoint = InsertPoint;
            this.Alignments = stringFormat;
        }

        private RectangleF GetRectangle()
        {
            // The padding is removed from both sides. For example, a width of 40 with padding 2
            // gives a text area 36 wide starting 2 in.
            return new RectangleF((float)(InsertPoint.X + HorzPadding), (float)(InsertPoint.Y), (float)(Width - 2 * HorzPadding), (float)Height);
        }

        private string getStrValue()
        {
            string result = strValue;

            if (Replacements != null)
            {
                foreach (string key in Replacements.Keys)
                {
                    // Replacements run one after another in dictionary order, so one replacement
                    // can change the output of an earlier one.
                    result = result.Replace(key, Replacements[key]);
                }
            }

            return result;
        }

        public bool Draw(Graphics graphics)
        {
            // The font size is taken in millimetres, the same unit the filler uses to measure
            // text.
            // World units are the millimetres of the page's transform (Formulario.Draw); Mono's
            // GDI+ draws no text measured in millimetre page units.
            using (Font font = new Font(MyFontFamily, MyFontSize, GraphicsUnit.World))
            {
                using (SolidBrush drawingBrush = new SolidBrush(this.MyFontColor))
                {
                    graphics.DrawString(TextToPrint, font, drawingBrush, this.GetRectangle(), this.Alignments);
                }
            }

            return true;
        }

        /// <summary>
        /// Координаты опорной точки
        /// </summary>
        public PointF InsertPoint { get; set; }

        /// <summary>
        /// Смещение
        /// </summary>
        public PointF Offset { get; set; }

        /// <summary>
        /// Заменяем текст (Например, метки на изображения заменить)
        /// </summary>
        public Dictionary<string, string> Replacements { get; set; }
    }
}
