/*
 * Holds the settings for one table column (header texts, source field, type, format, visibility
 * and position) and sorts columns by display position through an IComparer, so a list of columns
 * can be ordered with List.Sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FlashAndGrowViewsConfigurator
{
    public class Column
    {
        public int Id { get; set; }
        public int OriginalId { get; set; }
        public int View { get; set; }
        public string OriginalHeaderText { get; set; }
        public string HeaderText { get; set; }
        public string ResourcesHeaderText { get; set; }
        public string FieldOnSource { get; set; }
        public string Type { get; set; }
        public string Format { get; set; }
        public bool Visible { get; set; }
        public int Position { get; set; }
    }


    class MyListComparator : IComparer<Column>
    {
        public int Compare(Column x, Column y)
        {
            // Orders columns by ascending Position: for positions 3 and 5 the result is -2, so the
            // column at 3 comes first; equal positions give 0.
            return x.Position - y.Position;
        }
    }
}
