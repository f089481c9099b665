using System;
using System.Windows.Forms;

namespace CymeDex
{
  	
	/// <summary>
	/// Fixed history of ten nodes. Slot zero holds the starting node.
	/// </summary>
	public class TreeNodeArray
	{
      private TreeNode[] tnArray;
      private int currentNodeIndex = 0;
      public TreeNodeArray(TreeNode tn)
      {
        tnArray = new TreeNode[10];
        tnArray[0]=tn;
      }

      public int CurrentNodeIndex
      {
        get {  return currentNodeIndex; }
        set { currentNodeIndex = value; }
      }
      //Return previous node and decrement current node index.
      public TreeNode GetPreviousNode()
      {
        // At the first slot the index stays put, so the starting node keeps being returned.
        if (currentNodeIndex > 0)
          currentNodeIndex--;
        return tnArray[currentNodeIndex];
      }
      //New node can be added only up to a node.Beyond which addition is reordered.
      public void AddNewNode(TreeNode tn)
      {
        try{
          // Array can accomodate upto a certain number of folders.
          if (CurrentNodeIndex < tnArray.Length-1)
          {
            //If current node is the node to be added, return.
            if (CurrentNodeIndex>0&&tnArray[CurrentNodeIndex] == tn)
              return;
            //If current node is not the same, 
            //(1) increment the current node index.
            //(2) add the node at array[i]
            CurrentNodeIndex++;
            tnArray[CurrentNodeIndex]=tn;
          }
          else //If Array is at its full strength, then reorder the nodes.
            reOrder(tn);
        }
        catch(Exception exc)
        {
          MessageBox.Show(exc.Message,"AddNewNode");
        }
      }
      //Used when all the elements in arrays are exhausted.
      //Used to remove old nodes without changing the array size.
      private void reOrder(TreeNode tn)
      {
        try{
          // With ten slots, entries 1 to 9 move to 0 to 8 and the new node takes slot 9, dropping
          // the oldest.
          for (int i = 0 ; i<tnArray.Length ; i++)
          {
            if ( i + 1 < tnArray.Length )
              tnArray[i] = tnArray[i+1];
            else
              tnArray[i] = tn;
          }
        }
        catch(Exception exc)
        {
          MessageBox.Show(exc.Message,"reOrder");
        }
      }
    }
}
