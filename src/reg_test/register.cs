/*
 * Shows a registration form where a key is typed into three boxes of four, four and five
 * characters. OK joins the boxes into one string and passes it, with the program name, to
 * zennodor_reg.KeyValidation. Reset clears the boxes and Help shows a localized help message.
 * Captions come from the Languages folder next to the running assembly when the form is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.IO;
using System.Reflection;


namespace reg_test
{
	public class register: System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labKey;
		private System.Windows.Forms.TextBox txtKey;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.Button butOK;
		private System.Windows.Forms.MainMenu mainMenu1;
		private string labKeyText="Enter KEY: ";
		private string labDevIDText="Product Key: ";
		private string helpMess="For any problems concerning this software please write to: ";
		private string progName;
		private string progCode;
		private System.Windows.Forms.TextBox txtKey1;
		private System.Windows.Forms.TextBox txtKey2;
		private System.Windows.Forms.Label labLink;
		private System.Windows.Forms.Button butHelp;
	   
		/// <summary>
		/// ChangeLanguage only touches captions, so it can run before the names are stored.
		/// </summary>
		public register(String progName, String progCode)
		{
			InitializeComponent();
			this.ChangeLanguage();
			this.progName = progName;
			this.progCode = progCode;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{	
			this.labKey = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.btnReset = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.butOK = new System.Windows.Forms.Button();
			this.txtKey1 = new System.Windows.Forms.TextBox();
			this.txtKey2 = new System.Windows.Forms.TextBox();
			this.labLink = new System.Windows.Forms.Label();
			this.butHelp = new System.Windows.Forms.Button();
			// 
			// labKey
			// 
			this.labKey.Location = new System.Drawing.Point(2, 84);
			this.labKey.Size = new System.Drawing.Size(68, 36);
			this.labKey.Text = "Enter KEY: ";
			// 
			// txtKey
			// 
			this.txtKey.Location = new System.Drawing.Point(68, 86);
			this.txtKey.MaxLength = 4;
			this.txtKey.Size = new System.Drawing.Size(46, 22);
			this.txtKey.Text = "";
			this.txtKey.TextChanged += new System.EventHandler(this.txtKey_TextChanged);
			// 
			// btnReset
			// 
			this.btnReset.Location = new System.Drawing.Point(150, 112);
			this.btnReset.Text = "Reset";
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// butOK
			// 
			this.butOK.Location = new System.Drawing.Point(68, 112);
			this.butOK.Text = "OK";
			this.butOK.Click += new System.EventHandler(this.butOK_Click);
			// 
			// txtKey1
			// 
			this.txtKey1.Location = new System.Drawing.Point(118, 86);
			this.txtKey1.MaxLength = 4;
			this.txtKey1.Size = new System.Drawing.Size(46, 22);
			this.txtKey1.Text = "";
			this.txtKey1.TextChanged += new System.EventHandler(this.txtKey1_TextChanged);
			// 
			// txtKey2
			// 
			this.txtKey2.Location = new System.Drawing.Point(168, 86);
			this.txtKey2.MaxLength = 5;
			this.txtKey2.Size = new System.Drawing.Size(54, 22);
			this.txtKey2.Text = "";
			this.txtKey2.TextChanged += new System.EventHandler(this.txtKey2_TextChanged);
			// 
			// labLink
			// 
			this.labLink.Location = new System.Drawing.Point(10, 24);
			this.labLink.Size = new System.Drawing.Size(76, 20);
			this.labLink.Text = "Registration:";
			// 
			// butHelp
			// 
			this.butHelp.Location = new System.Drawing.Point(148, 152);
			this.butHelp.Text = "Help";
			this.butHelp.Click += new System.EventHandler(this.butHelp_Click);
			// 
			// register
			// 
			this.ClientSize = new System.Drawing.Size(244, 273);
			this.Controls.Add(this.butHelp);
			this.Controls.Add(this.labLink);
			this.Controls.Add(this.txtKey2);
			this.Controls.Add(this.txtKey1);
			this.Controls.Add(this.butOK);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.txtKey);
			this.Controls.Add(this.labKey);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Registration Form";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.register_Closing);
			this.Load += new System.EventHandler(this.register_Load);
		}
		#endregion

		//*Form events
		private void register_Load(object sender, System.EventArgs e)
		{
			// Typing starts in the first key box.
			txtKey.Focus();
		}

		private void register_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			this.txtKey.Text="";
			this.txtKey1.Text="";
			this.txtKey2.Text="";
		}

		private void butOK_Click(object sender, System.EventArgs e)
		{
			// The parts are joined with no separator, so ABCD, EFGH and IJKLM give ABCDEFGHIJKLM,
			// at most 13 characters.
			String Key=this.txtKey.Text+this.txtKey1.Text+this.txtKey2.Text;
			zennodor_reg.KeyValidation(Key, this.progName);
		}

		private void ChangeLanguage()
		{
			String LANG_DIR = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Languages\\";
			LANG_DIR=LANG_DIR.Replace("\\\\","\\");
			String LangFile=LANG_DIR;
			// Keys are this prefix plus a name, read through the static GetFromStringTable
			// overload that takes the folder path.
			String pr="REG-2-";
			labKey.Text=CymeDex.Languages.GetFromStringTable(LangFile, pr+"labKeyText");
			// Replaces the built-in English help text that the Help button shows.
			helpMess=CymeDex.Languages.GetFromStringTable(LangFile, pr+"helpMess");
		}

		private void butHelp_Click(object sender, System.EventArgs e)
		{
			// The help text is followed by a fixed contact address.
			MessageBox.Show(helpMess+" support@vendor.example");
		}

		private void txtKey_TextChanged(object sender, System.EventArgs e)
		{
			
		}
 
		private void txtKey1_TextChanged(object sender, System.EventArgs e)
		{
			
		}

		private void txtKey2_TextChanged(object sender, System.EventArgs e)
		{
			
		}

	}
}
