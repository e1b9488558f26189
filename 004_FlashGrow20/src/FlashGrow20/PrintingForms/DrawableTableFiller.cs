/*
 * Builds the header and content cells of a DrawableTable from a DataTable, which is either passed
 * in or loaded from storage by running the table's StrValue as a query. fill lays the cells out on
 * an even grid from the table's InsertPoint, applies per-column special formats, then fits the
 * text. Fitting measures each column's smallest spare width, shrinks columns that have room and
 * gives the freed width to columns that lack it. If some columns still lack width, row heights
 * grow instead. Every step edits the cells in the table's HeaderCells and ContentCells lists in
 * place, so fill must add them before any fitting lookup.
 */
using FlashGrow20.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

namespace FlashGrow20.PrintingForms
{
    class DrawableTableFiller
    {
        /// <summary>
        /// Target table; fill adds cells to it and the fitting steps resize and move those cells.
        /// </summary>
        private DrawableTable drawableTable;

        /// <summary>
        /// Source rows; its column and row counts also bound every loop in the fitting steps.
        /// </summary>
        private DataTable dataTable;

        /// <summary>
        /// Storage is queried only when StrValue has non-empty text between SELECT and FROM,
        /// matched case-insensitively; "select a, b from t" qualifies. Otherwise the DataTable has
        /// no columns and fill adds nothing.
        /// </summary>
        public DrawableTableFiller(DrawableTable drawableTable, IStorage storage)
        {
            this.drawableTable = drawableTable;

            string text = drawableTable.StrValue;

            string from = GetTextBetween(text, "SELECT", "FROM");

            this.dataTable = String.IsNullOrEmpty(from) 
                ? new DataTable() 
                : storage.getDataTable(text);
        }

        public DrawableTableFiller(DrawableTable drawableTable, DataTable dataTable)
        {
            this.drawableTable = drawableTable;
            this.dataTable = dataTable;
        }

        /// <summary>
        /// Returns the trimmed text after the first left marker and before the next right marker,
        /// or null when either marker is missing. For "SELECT x FROM t", start is 0 + 6 = 6, end is
        /// 9, and Substring(6, 3) gives " x ", trimmed to "x".
        /// </summary>
        private static string GetTextBetween(string text, string left, string right)
        {
            int start = text.IndexOf(left, 0, StringComparison.OrdinalIgnoreCase);

            if (start < 0)
            {
                return null;
            }

            start += left.Length;

            int end = text.IndexOf(right, start, StringComparison.OrdinalIgnoreCase);

            if (end < 0)
            {
                return null;
            }

            return text.Substring(start, end - start).Trim();
        }

        public void fill()
        {
            // With no columns there are no cells, and returning here also avoids dividing the
            // width by zero.
            if (dataTable.Columns.Count == 0)
            {
                return;
            }

            // Each column starts with an equal share of the table width, for example 180 / 4 = 45.
            double columnWidth = (float)(drawableTable.Width / dataTable.Columns.Count);

            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                DataColumn dataColumn = dataTable.Columns[i];

                DrawableTextBox cell = new DrawableTextBox();
                // Row -1 marks a header cell; content rows start at 0.
                cell.Row = -1;
                cell.Column = i;
                cell.TextToPrint = dataColumn.ColumnName;
                cell.Width = columnWidth;
                // Header cells sit on the table's top edge, shifted right by i column widths.
                cell.InsertPoint = System.Drawing.PointF.Add(this.drawableTable.InsertPoint, new System.Drawing.SizeF(((float)(i * columnWidth)), 0));
                cell.MyFontColor = drawableTable.HeaderFontColor;
                cell.MyFontFamily = drawableTable.HeaderFontFamily;
                cell.MyFontSize = (float)drawableTable.HeaderFontSize;

                drawableTable.AddHeaderCell(cell);
            }

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dataRow = dataTable.Rows[i];

                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    DataColumn dataColumn = dataTable.Columns[j];

                    DrawableTextBox cell = new DrawableTextBox();
                    cell.Row = i;
                    cell.Column = j;
                    // DBNull values print as an empty string.
                    cell.TextToPrint = dataRow.ItemArray[j].ToString();
                    cell.Width = columnWidth;
                    // Content rows sit below the header, with a fixed ContentHeight each. With
                    // HeaderHeight 10 and ContentHeight 6, row 2 starts 10 + 2 * 6 = 22 below the
                    // table's point.
                    cell.InsertPoint = System.Drawing.PointF.Add(this.drawableTable.InsertPoint, new System.Drawing.SizeF(((float)(j * columnWidth)), (float)(drawableTable.HeaderHeight + i * drawableTable.ContentHeight)));
                    cell.MyFontColor = drawableTable.ContentFontColor;
                    cell.MyFontFamily = drawableTable.ContentFontFamily;
                    cell.MyFontSize = (float)drawableTable.ContentFontSize;

                    // A special format can change the printed text or the font colour before the
                    // cell is stored.
                    cell = specialFormats(cell, dataColumn);

                    drawableTable.AddContentCell(cell);
                }
            }

            // Fitting runs only after every cell exists, because getCell and getColumnSurpluses
            // find the cells by row and column.
            fitTextIntoBoxes();
        }

        /// <summary>
        /// Finds the SpecialFormats row whose name equals the column name and applies only the
        /// first match. Doubling apostrophes keeps a name that contains one a valid filter literal.
        /// </summary>
        private DrawableTextBox specialFormats(DrawableTextBox cell, DataColumn dataColumn)
        {
            if (drawableTable.SpecialFormats == null)
            {
                return cell;
            }

            var rows = drawableTable.SpecialFormats.Select(String.Format("name = '{0}'", dataColumn.ColumnName.Replace("'", "''")));

            if (rows == null || rows.Length == 0)
            {
                return cell;
            }

            double value;

            // The type comparison ignores case; any type other than real and color leaves the cell
            // unchanged.
            switch (rows[0].Field<string>("type").ToLower())
            {
                case "real":
                    // Text that does not parse as a number is left as it is. Otherwise it is
                    // reformatted with the row's format string, for example "3.14159" with "0.00"
                    // becomes "3.14".
                    if (double.TryParse(cell.TextToPrint, out value))
                    {
                        cell.TextToPrint = value.ToString(rows[0].Field<string>("format"));
                    }

                    break;

                case "color":

                    // Text of the form label{number} is expected: the integer between the first
                    // braces becomes the ARGB font colour and the text is cut before the brace.
                    // For example, "Late{255}" prints "Late" in Color.FromArgb(255).
                    int left = cell.TextToPrint.IndexOf('{');
                    int right = cell.TextToPrint.IndexOf('}', left + 1);

                    cell.MyFontColor = Color.FromArgb(Int32.Parse(cell.TextToPrint.Substring(left + 1, right - left - 1)));
                    cell.TextToPrint = cell.TextToPrint.Substring(0, left);

                    break;

                default: break;
            }

            return cell;
        }

        /// <summary>
        /// Расштирение столбцов, если данные не влазят
        /// </summary>
        /// <returns>Возвращает, удалось ли полностью вписать тексты</returns>
        private bool fitColumnWidth()
        {
            //Определяем размеры столбцов с учетом диапазона изменений
            double[] columnSurpluses = getColumnSurpluses();

            //Уменишаем столбцы с большим диапазоном изменений
            double reducedColumnWidth = reduceColumnWidths(columnSurpluses);

            //Выделяем самый маленький положительный промежуток
            int columnIndex = getColumnIndexToExpand(reducedColumnWidth, columnSurpluses);

            // Each pass fully covers the deficient column with the smallest shortfall that is
            // still below the remaining freed width. With 20 freed and shortfalls -5 and -12, the
            // column at -5 gets 5 (15 left), then the column at -12 gets 12 (3 left), then the
            // loop stops.
            while (columnIndex >= 0)
            {
                //Увеличиваем размер
                double minimalSurplus = Math.Abs(columnSurpluses[columnIndex]);

                expandColumn(columnIndex, minimalSurplus);

                // A zero surplus keeps the column from being chosen again and from counting as
                // deficient below.
                columnSurpluses[columnIndex] = 0;
                reducedColumnWidth -= minimalSurplus;

                columnIndex = getColumnIndexToExpand(reducedColumnWidth, columnSurpluses);
            }

            //Если есть столбцы с недостачей, то разделить остаток на них
            int deficientColumnCount = 0;

            // Columns still negative are those the freed width could not cover in full.
            for (int j = 0; j < columnSurpluses.Length; j++)
            {
                if (columnSurpluses[j] < 0)
                {
                    deficientColumnCount++;
                }
            }

            if (deficientColumnCount > 0)
            {
                // The leftover width is split equally; for example, 3 left over with 2 deficient
                // columns gives 1.5 each. Those columns remain too narrow, so the method returns
                // false and the caller grows row heights.
                double surplusPart = Math.Abs(reducedColumnWidth) / deficientColumnCount;

                for (int j = 0; j < columnSurpluses.Length; j++)
                {
                    if (columnSurpluses[j] < 0)
                    {
                        expandColumn(j, surplusPart);

                        columnSurpluses[j] = 0;
                        reducedColumnWidth -= surplusPart;
                    }
                }

                return false;
            }

            //Если же есть остаток, то равномерно распределить
            int columnCount = columnSurpluses.Length;

            // Spare width is spread evenly only when it exceeds half a unit per column. For
            // example, 6 spare over 4 columns gives 1.5 each, while 1 spare is kept back and the
            // table ends up narrower.
            if (reducedColumnWidth > (double)columnCount * 0.5)
            {
                double surplusPart = Math.Abs(reducedColumnWidth) / columnCount;

                for (int j = 0; j < columnSurpluses.Length; j++)
                {
                    expandColumn(j, surplusPart);

                    columnSurpluses[j] = 0;
                    reducedColumnWidth -= surplusPart;
                }
            }

            return true;
        }

        /// <summary>
        /// Each row grows by its largest overflow, which is the height of the wrapped text minus
        /// the cell height, and all of that row's cells get the same height. The growth of earlier
        /// rows is summed and first shifts every later row down, so rows never overlap; if row 0
        /// grows by 4, row 1 moves down 4.
        /// </summary>
        private void fitRowHeight()
        {
            double totalExpansion = 0;

            for (int rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++)
            {
                List<DrawableTextBox> rowCells = new List<DrawableTextBox>();

                double maxExpansion = 0;

                for (int columnIndex = 0; columnIndex < dataTable.Columns.Count; columnIndex++)
                {
                    DrawableTextBox cell = getCell(rowIndex, columnIndex);

                    rowCells.Add(cell);

                    cell.InsertPoint = PointF.Add(cell.InsertPoint, new SizeF(0, (float)totalExpansion));

                    // Measuring with the cell width as the limit makes the text wrap, so the
                    // height counts the wrapped lines. Height is capped at the table's MaxHeight
                    // minus its header.
                    SizeF layoutArea = new SizeF((float)cell.Width, (float)(drawableTable.MaxHeight - drawableTable.HeaderHeight));

                    SizeF textSize = getCellTextSize(cell, layoutArea);

                    if (maxExpansion < textSize.Height - cell.Height)
                    {
                        maxExpansion = textSize.Height - cell.Height;
                    }
                }

                if (maxExpansion > 0)
                {
                    totalExpansion += maxExpansion;

                    foreach(DrawableTextBox cell in rowCells)
                    {
                        cell.Height += maxExpansion;
                    }
                }
            }
        }

        /// <summary>
        /// Row heights are adjusted only when column widths alone could not fit every text.
        /// </summary>
        private void fitTextIntoBoxes()
        {
            if (!fitColumnWidth())
            {
                fitRowHeight();
            }
        }

        /// <summary>
        /// The first argument is the width still free to hand out. A column qualifies when its
        /// surplus is negative and its shortfall is strictly smaller than that width. The smallest
        /// shortfall wins, and the first column wins a tie; -1 means no column qualifies.
        /// </summary>
        private int getColumnIndexToExpand(double columnSurplus, double[] columnSurpluses)
        {
            int columnIndex = -1;
            double minimalSurplus = 0;

            for (int i = 0; i < columnSurpluses.Length; i++)
            {
                if (Math.Abs(columnSurpluses[i]) < columnSurplus && columnSurpluses[i] < 0)
                {
                    if (columnIndex < 0)
                    {
                        columnIndex = i;
                        minimalSurplus = columnSurpluses[i];
                    }
                    else if (Math.Abs(minimalSurplus) > Math.Abs(columnSurpluses[i]))
                    {
                        columnIndex = i;
                        minimalSurplus = columnSurpluses[i];
                    }
                }
            }

            return columnIndex;
        }

        /// <summary>
        /// Widens one column in both the content and header lists and shifts every column to its
        /// right by the same amount, so the columns stay adjacent.
        /// </summary>
        private void expandColumn(int columnIndex, double width)
        {
            foreach (DrawableTextBox cell in drawableTable.ContentCells)
            {
                if (cell.Column == columnIndex)
                {
                    //Увеличиваем ширину
                    cell.Width += width;
                    continue;
                }

                if (cell.Column > columnIndex)
                {
                    cell.InsertPoint = PointF.Add(cell.InsertPoint, new SizeF((float)width, 0));
                }
            }

            foreach (DrawableTextBox cell in drawableTable.HeaderCells)
            {
                if (cell.Column == columnIndex)
                {
                    //Увеличиваем ширину
                    cell.Width += width;
                    continue;
                }

                if (cell.Column > columnIndex)
                {
                    cell.InsertPoint = PointF.Add(cell.InsertPoint, new SizeF((float)width, 0));
                }
            }
        }

        private SizeF getCellTextSize(DrawableTextBox cell)
        {
            // Text is measured on a 300 dpi bitmap with millimetre page units and a font sized in
            // those units, so the result is in the same units as cell widths. With no layout
            // width, the text is measured as one unwrapped line.
            using (Bitmap bitmap = new Bitmap(2100, 2970))
            {
                bitmap.SetResolution(300, 300);

                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.PageUnit = GraphicsUnit.Millimeter;

                    using (Font font = new Font(cell.MyFontFamily, cell.MyFontSize, graphics.PageUnit))
                    {
                        return graphics.MeasureString(cell.TextToPrint, font);
                    }
                }
            }
        }

        private SizeF getCellTextSize(DrawableTextBox cell, SizeF layoutArea)
        {
            using (Bitmap bitmap = new Bitmap(2100, 2970))
            {
                bitmap.SetResolution(300, 300);

                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.PageUnit = GraphicsUnit.Millimeter;

                    using (Font font = new Font(cell.MyFontFamily, cell.MyFontSize, graphics.PageUnit))
                    {
                        return graphics.MeasureString(cell.TextToPrint, font, layoutArea);
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan of all content cells; returns null when no cell has that row and column.
        /// </summary>
        private DrawableTextBox getCell(int rowIndex, int columnIndex)
        {
            foreach (DrawableTextBox cell in drawableTable.ContentCells)
            {
                if (cell.Row == rowIndex && cell.Column == columnIndex)
                {
                    return cell;
                }
            }

            return null;
        }

        /// <summary>
        /// For each column, gives the smallest value of cell width minus text width over the header
        /// and every content cell; positive means spare room and negative means the widest text
        /// does not fit. With width 45, header text 20 and widest content 52, the result is -7.
        /// </summary>
        private double[] getColumnSurpluses()
        {
            double[] result = new double[dataTable.Columns.Count];

            for (int j = 0; j < dataTable.Columns.Count; j++)
            {
                // Indexing by position relies on fill having added the header cells in column
                // order.
                DrawableTextBox cell = drawableTable.HeaderCells[j];

                SizeF textCellSizeF = getCellTextSize(cell);

                double surplus = cell.Width - textCellSizeF.Width;

                result[j] = surplus;
            }

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    DrawableTextBox cell = getCell(i, j);

                    SizeF textCellSizeF = getCellTextSize(cell);

                    double surplus = cell.Width - textCellSizeF.Width;

                    if (result[j] > surplus)
                    {
                        result[j] = surplus;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Shrinks each column with spare room by exactly that amount and shifts every column left
        /// by the width freed by the columns before it. Returns the total freed width. With
        /// surpluses [10, -5, 3], column 0 shrinks 10, column 1 shifts 10, column 2 shrinks 3 and
        /// shifts 10, and the total is 13.
        /// </summary>
        private double reduceColumnWidths(double[] columnSurpluses)
        {
            double totalReduce = 0;

            //Для всех столбцов
            for (int j = 0; j < columnSurpluses.Length; j++)
            {
                //Если есть столбец с маленьким диапазоном изменений
                double reduce = columnSurpluses[j];

                foreach (DrawableTextBox cell in drawableTable.HeaderCells)
                {
                    if (cell.Column == j)
                    {
                        if (reduce > 0)
                        {
                            //Уменьшаем размер
                            cell.Width -= reduce;
                        }

                        // The shift uses the total before this column's own reduction, because
                        // shrinking a column moves only its right edge.
                        cell.InsertPoint = PointF.Subtract(cell.InsertPoint, new SizeF((float)totalReduce, 0));
                    }
                }

                //Сдвигаем все столбцы справа от него
                foreach (DrawableTextBox cell in drawableTable.ContentCells)
                {
                    if (cell.Column == j)
                    {
                        if (reduce > 0)
                        {
                            //Уменьшаем размер
                            cell.Width -= reduce;
                        }

                        cell.InsertPoint = new PointF(cell.InsertPoint.X - (float)totalReduce, cell.InsertPoint.Y);
                    }
                }

                if (reduce > 0)
                {
                    totalReduce += reduce;
                }
            }

            return totalReduce;
        }
    }
}
