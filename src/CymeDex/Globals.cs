/*
 * Holds program-wide static settings: the config file name, view flags and a selection value,
 * extension groups, and en-US number and date formats.
 */
using System.Globalization;
using System.Windows.Forms;

namespace CymeDex
{
	public class Globals
	{
        public Globals()
        {
            NumberFormatInfo NFI = new NumberFormatInfo();
            NFI.NumberDecimalSeparator = ".";
        }
        
        public static string ConfigFileName = "config.xml";
        

        public static bool viewHidden = false;
        public static bool viewSystem = false;
        public static bool viewArchive = false;
        public static bool viewOnly=false;
        public static bool viewOnlySelection=false;


        public static int viewWhich=0;
        public static string myExtension="";
        public static string[] BMP={".2bp", ".bmp", ".jpg",".gif",".pcx",".pcd",".tif", ".rab"};
        public static string[] EXE={".exe"};
        public static string[] PSW={".psw", ".pwi", ".pxt",".txt", ".zip", };

        public static string[] ExtensionsArr = { 
                                                   "" };


        /// <summary>
        /// Static initializers run in textual order, so ci must stay above NFI and DFI or they
        /// would read a null culture. en-US keeps "." as the decimal separator whatever the device
        /// culture.
        /// </summary>
        private static CultureInfo ci = new CultureInfo("en-US");
        public static NumberFormatInfo NFI = ci.NumberFormat;
        public static DateTimeFormatInfo DFI = ci.DateTimeFormat;
        	
	}
}
