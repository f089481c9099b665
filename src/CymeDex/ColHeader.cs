/*
 * A list view column header that also remembers a sort direction, set when constructed.
 */
using System.Windows.Forms;

namespace CymeDex
{
	public class ColHeader: System.Windows.Forms.ColumnHeader
	{
		public bool ascending;
		public ColHeader( string text, int width, HorizontalAlignment align, bool asc)
		{
			this.Text = text;
			this.Width = width;
			this.TextAlign = align;
			ascending = asc;
		}
	}
}
