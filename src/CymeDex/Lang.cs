/*
 * Lets the user pick the interface language from the lng*.dll files in a language folder, and
 * saves the choice to language.xml in that same folder. The constructor fills the list from the
 * folder, then labels the form's own menu and button through Languages. Choosing an entry copies
 * its name into the disabled text box. Load, from the button or the menu, writes the file and
 * closes the form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;


namespace CymeDex
{
	public class Lang : System.Windows.Forms.Form
	{
		#region private variables
		/// <summary>
		/// Folder holding the language files. Text is appended to it directly, so it must end with
		/// a path separator.
		/// </summary>
		private string LocationLangDLL;
		private System.Windows.Forms.ListBox lbLang;
		private System.Windows.Forms.TextBox txtSelectedLng;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuLoad;
		private System.Windows.Forms.Button butLoad;
		#endregion

		#region constructor, destructor, initialize

		public Lang(string LocationLangDLL)
		{
			this.LocationLangDLL=LocationLangDLL;
			InitializeComponent();
			FillListBox();
			if ( !SetLanguage())
				Application.Exit();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
			this.txtSelectedLng = new System.Windows.Forms.TextBox();
			this.butLoad = new System.Windows.Forms.Button();
			this.lbLang = new System.Windows.Forms.ListBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuLoad = new System.Windows.Forms.MenuItem();
            // 
			// txtSelectedLng
			// 
			this.txtSelectedLng.Enabled = false;
			this.txtSelectedLng.Location = new System.Drawing.Point(12, 24);
			this.txtSelectedLng.Size = new System.Drawing.Size(148, 22);
			this.txtSelectedLng.Text = "";
			// 
			// butLoad
			// 
			this.butLoad.Location = new System.Drawing.Point(168, 24);
			this.butLoad.Size = new System.Drawing.Size(56, 22);
			this.butLoad.Text = "Load";
			this.butLoad.Click += new System.EventHandler(this.butLoad_Click);
			// 
			// lbLang
			// 
			this.lbLang.Location = new System.Drawing.Point(12, 72);
			this.lbLang.Size = new System.Drawing.Size(212, 142);
			this.lbLang.SelectedIndexChanged += new System.EventHandler(this.lbLang_SelectedIndexChanged);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuFile);
			// 
			// menuFile
			// 
			this.menuFile.MenuItems.Add(this.menuExit);
			this.menuFile.MenuItems.Add(this.menuLoad);
			this.menuFile.Text = "File";
			// 
			// menuExit
			// 
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuLoad
			// 
			this.menuLoad.Text = "Load";
			this.menuLoad.Click += new System.EventHandler(this.menuLoad_Click);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(234, 272);
			this.Controls.Add(this.lbLang);
			this.Controls.Add(this.butLoad);
			this.Controls.Add(this.txtSelectedLng);
			this.MaximizeBox=false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox=false;
			this.Text = "Language settings";
		}
		#endregion
		#region functions

		private void FillListBox()
		{
			string[] allFiles=Directory.GetFiles(LocationLangDLL,"lng*.dll");
			lbLang.Items.Clear();
			string language;
			for ( int i=0;i<allFiles.Length;i++)
			{
				language=Path.GetFileName(allFiles[i]);
				// For a file such as lngGerman.dll, Substring(3) gives German.dll, and dropping
				// the last four characters gives German, the name shown.
				language=language.Substring(3);
				language=language.Substring(0,language.Length-4);
				lbLang.Items.Add(language);
			}


		}
		private bool SetLanguage()
		{
			
			// Each caption is looked up under this prefix plus the control name. Languages returns
			// "!" for any key it cannot find.
			string prefix="LangFrm-";
			Languages lng=new Languages(LocationLangDLL);
			this.Text=lng.GetFromStringTable(prefix+"frmName");
			menuFile.Text=lng.GetFromStringTable(prefix+"menuFile");
			menuExit.Text=lng.GetFromStringTable(prefix+"menuExit");
			menuLoad.Text=lng.GetFromStringTable(prefix+"menuLoad");
			butLoad.Text=lng.GetFromStringTable(prefix+"butLoad");

			return true;
		}

		private void LoadLang()
		{
			// With no language chosen there is nothing to load.
			if (txtSelectedLng.Text.Length==0)
				return;
			DataSet ds=new DataSet();
			string namespc="Language";
			object[] objects=new object[1];
			ds.Tables.Add(namespc);
			ds.Tables[namespc].Columns.Add("Lang",System.Type.GetType("System.String"));
			System.Data.DataRow dr=ds.Tables[namespc].NewRow();
            try
			{
				// The lng prefix is put back so the saved value matches the DLL file name that
				// Languages loads.
				objects[0]="lng"+txtSelectedLng.Text;
				dr.ItemArray=objects;
				ds.Tables[namespc].Rows.Add(dr);
				ds.WriteXml(LocationLangDLL+"language.xml");
				this.Close();
			}
			catch
			{	
					objects[0]="lngEnglish";
					dr.ItemArray=objects;
					// If the failure came from WriteXml, the row is already in the table, so it is
					// added only while still detached.
					if (dr.RowState==DataRowState.Detached)
						ds.Tables[namespc].Rows.Add(dr);
					ds.WriteXml(LocationLangDLL+"language.xml");
                    this.Close();
			}
		}

		#endregion
		#region events

		private void lbLang_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			
			txtSelectedLng.Text=lbLang.SelectedItem.ToString();
		}

		private void butLoad_Click(object sender, System.EventArgs e)
		{
			LoadLang();
		}

		private void menuLoad_Click(object sender, System.EventArgs e)
		{
			LoadLang();
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}


		#endregion
	}
}
