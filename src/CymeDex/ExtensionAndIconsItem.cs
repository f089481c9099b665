/*
 * Pairs a file extension string with a small and a large Icon. It only stores what it is given,
 * with no checks, and every value can be changed later through its properties.
 */
namespace CymeDex
{
    using System.Drawing;
    public class  ExtensionAndIconsItem
    {
        public ExtensionAndIconsItem(string Ext, Icon smallIcon, Icon largeIcon)
        {
            extension = Ext;
            this.smallIcon = smallIcon;
            this.largeIcon = largeIcon; 
        }

        /// <summary>
        /// Both icons stay null with this constructor until SmallIcon or LargeIcon is set, so
        /// readers must allow for a missing icon.
        /// </summary>
        public ExtensionAndIconsItem(string Ext)
        {
            this.extension = Ext;
        }

        public string Extension
        {
            get
            {
                return this.extension; 
            }

            set
            {
                this.extension = value; 
            }
        }

        public Icon SmallIcon
        {
            get
            {
                return this.smallIcon; 
            }

            set
            {
                this.smallIcon = value; 
            }
        }

        public Icon LargeIcon
        {
            get
            {
                return this.largeIcon; 
            }

            set
            {
                this.largeIcon = value; 
            }
        }
        private string extension; 

        private Icon smallIcon; 

        private Icon largeIcon;
    }
}
