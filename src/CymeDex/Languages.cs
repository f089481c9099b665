using System;
using System.Data;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;


namespace CymeDex
{
	/// <summary>
	/// Looks up texts in the language assembly named in language.xml. Status stays -1 until that
	/// assembly loads, then becomes 0.
	/// </summary>
	public class Languages
	{
		private  Assembly m_asm;
		private string LocationLangDLL;
		private string m_namespc;
		private string m_tbl;
		private int m_status=-1;

		public int Status
		{
			get { return m_status; }
		}

		#region public functions
		public Languages(string LocationLangDLL)
		{
			this.LocationLangDLL=LocationLangDLL;
			m_namespc=GetLanguageName();
			try
			{
				// The name stored in language.xml names both the assembly file and its resource
				// base name.
				m_asm=Assembly.LoadFrom(LocationLangDLL+m_namespc+".dll");
			}//end try
			catch(System.Exception )
			{
				MessageBox.Show("There was a problem at application startup. Please reinstall.","System Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error,System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return;
			}
			m_tbl=m_namespc;
			m_status=0;
		}
		/// <summary>
		/// Function returns the language
		/// </summary>
		/// <returns></returns>
		public string GetLanguageName()
		{
			string namespc="Language";
			DataSet ds=new DataSet();
			try
			{
				ds.ReadXml(LocationLangDLL+"language.xml");
        		// Only the first cell of the first row of table "Language" is read. That is the
        		// value Lang.LoadLang writes.
        		return ds.Tables[namespc].Rows[0].ItemArray[0].ToString();
			}//end try
			catch(System.Exception )
			{
				MessageBox.Show("The application file language.xml is missing or is corrupt. Please reinstall the application","System Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error,System.Windows.Forms.MessageBoxDefaultButton.Button1);
				// On any read failure the English assembly name is used after the message.
				return "lngEnglish";
			}
		}



		/// <summary>
		/// Selection of text from the string table. 
		/// </summary>
		/// <param name="key">Key with which the string is located. </param>
		/// <returns></returns>
		public string GetFromStringTable(string key)
		{
			// With no table loaded every text is missing.
			if (m_asm==null)
				return "!";
			// The base name repeats the language name, so lngEnglish resolves to resources
			// "lngEnglish.lngEnglish".
			ResourceManager rm=new ResourceManager(m_namespc+"."+m_tbl,m_asm);
			string val=rm.GetString(key);
			if ( val!=null)
				return val;
			else
				return "!";
		}
		/// <summary>
		/// Selection of text from the string table. 
		/// </summary>
		/// <param name="key">Key with which the string is located.</param>
		/// <param name="LocationLangDLL">where lng and language.xml are located</param>
		/// <returns></returns>
		public static string GetFromStringTable(string LocationLangDLL,string key)
		{
			// Reads language.xml and loads the assembly on every call, so a missing file shows its
			// message once per lookup.
			string language=GetLanguageName(LocationLangDLL);
			string tbl=language;
			Assembly asm;
			try
			{
				asm=Assembly.LoadFrom(LocationLangDLL+language+".dll");
			}
			catch(System.Exception )
			{
				// As with no table loaded above, every text is missing.
				return "!";
			}
			ResourceManager rm=new ResourceManager(language+"."+tbl,asm);
			string val=rm.GetString(key);
			if ( val!=null)
				return val;
			else
				return "!";
		}
		/// <summary>
		/// Function returns the language
		/// </summary>
		/// <param name="LocationLangDLL">where lng and language.xml are located</param>
		/// <returns>language used</returns>
		public static string GetLanguageName(string LocationLangDLL)
		{
			string namespc="Language";
			DataSet ds=new DataSet();
			try
			{
				ds.ReadXml(LocationLangDLL+"language.xml");
				return ds.Tables[namespc].Rows[0].ItemArray[0].ToString();
			}//end try
			catch(System.Exception )
			{
				MessageBox.Show("The application file language.xml is missing or is corrupt. Please reinstall the application","System Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error,System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return "lngEnglish";
			}
		}

		#endregion
	}
}
