/*
 * A bordered table cell drawn around a DrawableText. Nearly all of its layout and text properties
 * read and write the inner Text object, so both constructors create it and setting a property on
 * the cell changes the text. Row, Column, Name and FillColor belong to the cell itself, and Row
 * and Column default to -1. Draw fills the background when needed, then draws the border, then
 * draws the text.
 */
using System.Collections.Generic;
using System.Drawing;

namespace FlashGrow20.PrintingForms
{
    public class DrawableTextBox : IDrawable
    {
        /// <summary>
        /// Столбец ячейки
        /// </summary>
        public int Column { get; set; } = -1;

        /// <summary>
        /// Используемые стандартные шаблоны стиля выравнивания текста
        /// </summary>
        public StringFormat Alignments { get { return Text.Alignments; } set { Text.Alignments = value; } }

        /// <summary>
        /// Цвет фона
        /// </summary>
        public Color FillColor { get; set; } = System.Drawing.Color.FromArgb(0, 255, 255, 255);
        /// <summary>
        /// Width, height and position are shared with the text, so the text is drawn in the same
        /// rectangle as the border, inset only by HorzPadding.
        /// </summary>
        public double Height { get { return Text.Height; } set { Text.Height = value; } }
        public double HorzPadding { get { return Text.HorzPadding; } set { Text.HorzPadding = value; } }
        public System.Drawing.Color MyFontColor { get { return Text.MyFontColor; } set { Text.MyFontColor = value; } }
        public string MyFontFamily { get { return Text.MyFontFamily; } set { Text.MyFontFamily = value; } }
        public float MyFontSize { get { return Text.MyFontSize; } set { Text.MyFontSize = value; } }

        /// <summary>
        /// Более расширенный пользовательский стиль выравнивания текста
        /// </summary>
        public StringFormat MyStringFormat { get { return Text.MyStringFormat; } set { Text.MyStringFormat = value; } }
        public string Name { get; set; }

        /// <summary>
        /// Строка ячейки
        /// </summary>
        public int Row { get; set; } = -1;
        /// <summary>
        /// Setting this also resets TextToPrint through DrawableText.StrValue, so later text
        /// reformatting must come after it.
        /// </summary>
        public string StrValue { get { return Text.StrValue; } set { Text.StrValue = value; } }

        /// <summary>
        /// Текст внутри ячейки
        /// </summary>
        public DrawableText Text { get; set; }
        public double Width { get { return Text.Width; } set { Text.Width = value; } }

        /// <summary>
        /// Преобразованный текст для печати
        /// </summary>
        public string TextToPrint { get { return Text.TextToPrint; } set { Text.TextToPrint = value; } }

        public DrawableTextBox()
        {
            Text = new DrawableText();
        }

        public DrawableTextBox(string value, string myFontFamily, float myFontSize, double width, double height, PointF InsertPoint, StringFormat stringFormat)
        {
            Text = new DrawableText(value, myFontFamily, myFontSize, width, height, InsertPoint, stringFormat);
        }

        public bool Draw(Graphics graphics)
        {
            // Only the RGB channels are checked. The default, white with zero alpha, skips the
            // fill, while any colour that is not white is filled, even a transparent one.
            if (FillColor.R != 255 || FillColor.G != 255 || FillColor.B != 255)
            {
                using (Brush backgroundBrush = new SolidBrush(FillColor))
                {
                    graphics.FillRectangle(backgroundBrush, (float)InsertPoint.X, (float)InsertPoint.Y, (float)Width, (float)Height);
                }
            }

            // Every cell's border uses this fixed colour with a 0.2-unit pen.
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(-16737371)))
            {
                using (Pen pen = new Pen(brush, 0.2F))
                {
                    graphics.DrawRectangle(pen, (float)InsertPoint.X, (float)InsertPoint.Y, (float)Width, (float)Height);
                }
            }

            // The text is drawn last so the fill does not cover it.
            Text.Draw(graphics);

            return true;
        }

        /// <summary>
        /// Координаты опорной точки
        /// </summary>
        public PointF InsertPoint { get { return Text.InsertPoint; } set { Text.InsertPoint = value; } }

        /// <summary>
        /// Смещение
        /// </summary>
        public PointF Offset { get { return Text.Offset; } set { Text.Offset = value; } }

        /// <summary>
        /// Заменяем текст (Например, метки на изображения заменить)
        /// </summary>
        public Dictionary<string, string> Replacements { get { return Text.Replacements; } set { Text.Replacements = value; } }
    }
}
