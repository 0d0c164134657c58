/*
 * Base comparer for list columns that remembers which column is sorted and in which direction.
 * Subclasses supply Compare, and flipDirection updates the state on each header click before the
 * list re-sorts.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace SylaNex
{
    public abstract class ColumnSorter : System.Collections.IComparer
    {

        public int Column { get; set; }
        public SortOrder Order { get; set; }

        public ColumnSorter(int colIndex)
        {
            Column = colIndex;
            Order = SortOrder.None;
        }

        public abstract int Compare(object a, object b);

        /// <summary>
        /// A click on the current column toggles the order, so None or Descending becomes
        /// Ascending, and returns true. A new column, say 2 after 0, resets to Ascending and
        /// returns false.
        /// </summary>
        public bool flipDirection(int column)
        {
            if (column == Column) // sort the other way
            {
                if (Order == SortOrder.Ascending)
                {
                    Order = SortOrder.Descending;
                }
                else
                {
                    Order = SortOrder.Ascending;
                }
                return true; //updateflipUI
            }
            else
            {
                Column = column;
                Order = SortOrder.Ascending;
                return false;
            }
        }
    }

}
