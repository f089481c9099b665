/*
 * Pairs a list view item with the column to sort by and the file's last write time and length, so
 * a comparer can order items by size, date or text. The nested comparer treats column 1 as size,
 * column 2 as date and any other column as subitem text, and flips the sign for descending order.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace CymeDex
{  	
  public class SortWrapper
    {
      internal ListViewItem sortItem;
      internal int sortColumn;
      internal DateTime dt;
      internal double size;
      internal bool isFile = true;

      #region   Constructor
      /// <summary>
      /// Length is read only for files; folders leave size at its default of zero.
      /// </summary>
      public SortWrapper(ListViewItem Item, int iColumn, string pathFile, bool isFile)
      {
          System.IO.FileInfo fInfo = new System.IO.FileInfo(pathFile);
          sortItem = Item;
          sortColumn = iColumn;
          dt = fInfo.LastWriteTime;
          this.isFile = isFile;
          if (this.isFile)
              size = fInfo.Length;
      }
      #endregion

      #region   Public properties
      public string Text
      {
        get { return sortItem.SubItems[sortColumn].Text; }
      }

      /// <summary>
      /// Folders report zero size, so they tie with each other under a size sort.
      /// </summary>
      public double Size
      {
          get { if (isFile) return size; else return 0; }
      }

      public DateTime DT
      {
          get { return dt; }
      }
      #endregion

      public class SortComparer : IComparer
      {
        private bool ascending;

        #region   Constructor
        public SortComparer(bool asc)
        {
            ascending = asc;
        }
        #endregion

      #region   IComparer implementation.
        public int Compare(object x, object y) 
        {
          SortWrapper wrapperX = (SortWrapper)x;
          SortWrapper wrapperY = (SortWrapper)y;
          string stringX,stringY;


          stringX = wrapperX.sortItem.SubItems[wrapperX.sortColumn].Text;
          stringY = wrapperY.sortItem.SubItems[wrapperY.sortColumn].Text;

          double size1 = wrapperX.Size;
          double size2 = wrapperY.Size;
          DateTime dt1 = wrapperX.DT;
          DateTime dt2 = wrapperY.DT;
          // The column is read from wrapperX alone; with ascending false a result of 1 becomes -1,
          // reversing the order.
          if (wrapperX.sortColumn == 1) // Sort based on file size
              return (new CaseInsensitiveComparer()).Compare(size1, size2) * (ascending ? 1 : -1);
          else if (wrapperX.sortColumn == 2) // Sort based on date time
              return (new CaseInsensitiveComparer()).Compare(dt1, dt2) * (ascending ? 1 : -1);
          else
              return (new CaseInsensitiveComparer()).Compare( stringX, stringY ) * (ascending ? 1 : -1);
        }

      #endregion
      }
    }
}
