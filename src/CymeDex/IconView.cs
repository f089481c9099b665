/*
 * Windows Forms control that holds one icon and draws it at its top-left corner, repainting
 * whenever a new icon is assigned.
 */
using System.Windows.Forms;
using System.Drawing;

namespace CymeDex
{
    /// <summary>
    /// IconView: simple view of THE ICON
    /// </summary>
    public class IconView : Control
    {
        Icon m_Icon = null;
        /// <summary>
        /// Property: Icon
        /// </summary>
        public Icon Icon { get { return m_Icon; } set { m_Icon = value; Invalidate(); } }

        public IconView() { InitializeComponent(); }
        private void InitializeComponent() 
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // With no icon set nothing is drawn; otherwise the icon keeps its own size rather than
            // being scaled to the control.
            if (m_Icon!= null)
                e.Graphics.DrawIcon(m_Icon, 0, 0);
        }
    }
}
