using System;
using System.Windows.Forms;
using System.Collections;

namespace CymeDex
{  	
  /// <summary>
  /// Re-sorts a ListView in place, always listing folders before files.
  /// </summary>
  public class SorterLV
  {
    private ListView listView1;
    private string Folder = string.Empty;
    
    public SorterLV(ListView listView1,string folder)
    {
      this.listView1 = listView1;
      this.Folder = folder;
    }

    public ListView GetSortedListView(int whichColumn,bool ascending, string filePath)
    {
      int i  = listView1.Items.Count;
      // start the updation
      listView1.BeginUpdate();
  
      // Prepare an array of list, that are to be sorted.
      ArrayList files = new ArrayList(0);
      ArrayList folders = new ArrayList(0);
      //Populate all the files to be sorted.
      for ( int c = 0 ; c < i ; c++ )
      {
        // Rows whose fourth column equals the folder marker go into the folders group. Every row
        // needs at least four sub-items.
        if (listView1.Items[c].SubItems[3].Text == Folder)
        {
          string pathName = filePath + "\\" + listView1.Items[c].SubItems[0].Text;
          // Collapses a doubled separator, for example a root path "\" joined with "\" and a name.
          pathName = pathName.Replace("\\\\","\\");
          folders.Add(new SortWrapper(listView1.Items[c],whichColumn,pathName,false));
        }
        else
        {
          string pathName = filePath + "\\" + listView1.Items[c].SubItems[0].Text;
          pathName = pathName.Replace("\\\\","\\");
          files.Add(new SortWrapper(listView1.Items[c],whichColumn,pathName,true));
        }
      }
      //Sort Folders first with respect to NAmes only , Don't sort for size or something else
      if ( whichColumn == 0)
        folders.Sort(0,folders.Count,new SortWrapper.SortComparer(ascending));

      files.Sort(0,files.Count,new SortWrapper.SortComparer(ascending));
      
      // remove items from 0 to count of the items
      listView1.Items.Clear();
      
      // Add sorted items in the list
      for ( int p = 0 ; p < folders.Count ; p++)
      {
        listView1.Items.Add(((SortWrapper)folders[p]).sortItem);
      }
      for ( int j = 0 ; j < files.Count ; j++)
      {
        listView1.Items.Add(((SortWrapper)files[j]).sortItem);
      }
      // end the updation
      listView1.EndUpdate();
      return listView1;
    }
  }
}
