/*
 * Copies the listing filters from Globals into the dialog's controls when it is built, and back
 * into Globals only when OK is pressed. OK then writes all seven settings to an XML config file
 * and closes, while Cancel just closes. The config rows keep a fixed order, because the file's
 * reader depends on it.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

namespace CymeDex
{
	/// <summary>
	/// Options dialog for the listing filters kept in Globals. It opens showing the current values;
	/// OK stores them in Globals and in the config file beside the executable, Cancel changes
	/// nothing.
	/// </summary>
	public class OptionsFrm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.CheckBox chHidden;
		private System.Windows.Forms.CheckBox chSystem;
		private System.Windows.Forms.CheckBox chArchive;
		private System.Windows.Forms.CheckBox chViewOnly;
		private System.Windows.Forms.RadioButton rbBMP;
		private System.Windows.Forms.RadioButton rbEXE;
		private System.Windows.Forms.RadioButton rbPSW;
		private System.Windows.Forms.CheckBox chViewOnlySelection;
		private System.Windows.Forms.TextBox txtExtension;
		private System.Windows.Forms.Button butOK;
		private System.Windows.Forms.Button butCancel;

		public OptionsFrm()
		{
			InitializeComponent();
			// Runs after InitializeComponent, because the controls are created there.
			chHidden.Checked = Globals.viewHidden;
			chSystem.Checked = Globals.viewSystem;
			chArchive.Checked = Globals.viewArchive;
			chViewOnly.Checked = Globals.viewOnly;
			// Exactly one radio button ends up checked: any viewWhich other than 1 or 2, such as 0
			// or 5, selects Pictures.
			rbEXE.Checked = Globals.viewWhich == 1;
			rbPSW.Checked = Globals.viewWhich == 2;
			rbBMP.Checked = !rbEXE.Checked && !rbPSW.Checked;
			chViewOnlySelection.Checked = Globals.viewOnlySelection;
			txtExtension.Text = Globals.myExtension;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.chHidden = new System.Windows.Forms.CheckBox();
			this.chSystem = new System.Windows.Forms.CheckBox();
			this.chArchive = new System.Windows.Forms.CheckBox();
			this.chViewOnly = new System.Windows.Forms.CheckBox();
			this.rbBMP = new System.Windows.Forms.RadioButton();
			this.rbEXE = new System.Windows.Forms.RadioButton();
			this.rbPSW = new System.Windows.Forms.RadioButton();
			this.chViewOnlySelection = new System.Windows.Forms.CheckBox();
			this.txtExtension = new System.Windows.Forms.TextBox();
			this.butOK = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			// 
			// chHidden
			// 
			this.chHidden.Location = new System.Drawing.Point(8, 8);
			this.chHidden.Size = new System.Drawing.Size(220, 20);
			this.chHidden.Text = "Show hidden files";
			// 
			// chSystem
			// 
			this.chSystem.Location = new System.Drawing.Point(8, 32);
			this.chSystem.Size = new System.Drawing.Size(220, 20);
			this.chSystem.Text = "Show system files";
			// 
			// chArchive
			// 
			this.chArchive.Location = new System.Drawing.Point(8, 56);
			this.chArchive.Size = new System.Drawing.Size(220, 20);
			this.chArchive.Text = "Show archive files";
			// 
			// chViewOnly
			// 
			this.chViewOnly.Location = new System.Drawing.Point(8, 88);
			this.chViewOnly.Size = new System.Drawing.Size(220, 20);
			this.chViewOnly.Text = "View only:";
			// 
			// rbBMP
			// 
			this.rbBMP.Location = new System.Drawing.Point(24, 112);
			this.rbBMP.Size = new System.Drawing.Size(200, 20);
			this.rbBMP.Text = "Pictures";
			// 
			// rbEXE
			// 
			this.rbEXE.Location = new System.Drawing.Point(24, 134);
			this.rbEXE.Size = new System.Drawing.Size(200, 20);
			this.rbEXE.Text = "Programs";
			// 
			// rbPSW
			// 
			this.rbPSW.Location = new System.Drawing.Point(24, 156);
			this.rbPSW.Size = new System.Drawing.Size(200, 20);
			this.rbPSW.Text = "Documents";
			// 
			// chViewOnlySelection
			// 
			this.chViewOnlySelection.Location = new System.Drawing.Point(8, 188);
			this.chViewOnlySelection.Size = new System.Drawing.Size(220, 20);
			this.chViewOnlySelection.Text = "View only extension:";
			// 
			// txtExtension
			// 
			this.txtExtension.Location = new System.Drawing.Point(24, 212);
			this.txtExtension.Size = new System.Drawing.Size(120, 22);
			this.txtExtension.Text = "";
			// 
			// butOK
			// 
			this.butOK.Location = new System.Drawing.Point(88, 244);
			this.butOK.Size = new System.Drawing.Size(64, 22);
			this.butOK.Text = "OK";
			this.butOK.Click += new System.EventHandler(this.butOK_Click);
			// 
			// butCancel
			// 
			this.butCancel.Location = new System.Drawing.Point(160, 244);
			this.butCancel.Size = new System.Drawing.Size(64, 22);
			this.butCancel.Text = "Cancel";
			this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
			// 
			// OptionsFrm
			// 
			this.ClientSize = new System.Drawing.Size(240, 272);
			this.Controls.Add(this.butCancel);
			this.Controls.Add(this.butOK);
			this.Controls.Add(this.txtExtension);
			this.Controls.Add(this.chViewOnlySelection);
			this.Controls.Add(this.rbPSW);
			this.Controls.Add(this.rbEXE);
			this.Controls.Add(this.rbBMP);
			this.Controls.Add(this.chViewOnly);
			this.Controls.Add(this.chArchive);
			this.Controls.Add(this.chSystem);
			this.Controls.Add(this.chHidden);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Menu = this.mainMenu1;
			this.Text = "Options";
		}
		#endregion

		private void butOK_Click(object sender, System.EventArgs e)
		{
			Globals.viewHidden = chHidden.Checked;
			Globals.viewSystem = chSystem.Checked;
			Globals.viewArchive = chArchive.Checked;
			Globals.viewOnly = chViewOnly.Checked;
			// Maps the buttons back to 0 Pictures, 1 Programs and 2 Documents, so viewWhich is
			// always a valid index for the next line.
			Globals.viewWhich = rbEXE.Checked ? 1 : rbPSW.Checked ? 2 : 0;
			// Picks the group's extension list from a three-element array in the same 0, 1, 2
			// order.
			Globals.ExtensionsArr = new string[][] { Globals.BMP, Globals.EXE, Globals.PSW }[Globals.viewWhich];
			Globals.viewOnlySelection = chViewOnlySelection.Checked;
			// Extensions are compared with their leading dot, as FileInfo.Extension gives them.
			string extension = txtExtension.Text.Trim();
			// An entry of "jpg" or " .jpg " becomes ".jpg", and a blank entry stays empty rather
			// than becoming a lone dot.
			Globals.myExtension = extension.Length == 0 || extension.StartsWith(".") ? extension : "." + extension;
			// Globals is already updated, so a failed write still leaves the new filters in force
			// for this run, and the dialog closes either way.
			writeConfigFile();
			Close();
		}

		private void butCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Writes the settings in the row order that MainFrm.readConfigFile reads: the group number
		/// of View only in row 4 and the extension in row 6.
		/// </summary>
		private void writeConfigFile()
		{
			try
			{
				string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + Globals.ConfigFileName;
				// Collapses the doubled separator produced when the directory name already ends in
				// a backslash.
				path = path.Replace("\\\\", "\\");
				DataSet ds = new DataSet();
				DataTable table = ds.Tables.Add("Table1");
				table.Columns.Add("FileType", typeof(string));
				table.Columns.Add("View", typeof(string));
				// Archive is written before System, unlike the checkbox order. Keep this row
				// order, because rows are read back by position.
				table.Rows.Add(new object[] { "Hidden", Globals.viewHidden ? "1" : "0" });
				table.Rows.Add(new object[] { "Archive", Globals.viewArchive ? "1" : "0" });
				table.Rows.Add(new object[] { "System", Globals.viewSystem ? "1" : "0" });
				table.Rows.Add(new object[] { "ViewOnly", Globals.viewOnly ? "1" : "0" });
				table.Rows.Add(new object[] { "ViewWhich", Globals.viewWhich.ToString() });
				table.Rows.Add(new object[] { "ViewOnlySelection", Globals.viewOnlySelection ? "1" : "0" });
				table.Rows.Add(new object[] { "Extension", Globals.myExtension });
				ds.WriteXml(path);
			}
			catch (Exception exp)
			{
				// A write failure is only reported here and does not stop the Close in
				// butOK_Click.
				MessageBox.Show(exp.Message, "writeConfigFile");
			}
		}
	}
}
