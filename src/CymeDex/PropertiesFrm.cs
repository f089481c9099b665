/*
 * Shows a read-only properties window for one file or folder path. The constructor stores the
 * path. CustomInit then builds a FileInfo from it and fills the icon, name, location, type,
 * timestamp and attribute controls. ChangeLanguages replaces the static captions with strings from
 * the Languages folder. When the form loads, getDirectorySize adds up the bytes of the file, or of
 * every file beneath the folder, into directorySize, and the load handler turns that total into an
 * MB, KB or bytes string. The load handler reads the fInfo field that CustomInit sets, so
 * CustomInit must run before the form is shown.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

using System.IO;
using System.ComponentModel;
using System.Reflection;

#endregion

namespace CymeDex
{
    public class PropertiesFrm : Form
    {
        private IconView iconView;
        private ImageList imageList1;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private Label labName;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label labSize;
        private Label labCreated;
        private Label labModified;
        private Label labAccessed;
        private Label labLocation;
        private Label labType;
        private CheckBox chReadonly;
        private CheckBox chHidden;
        private CheckBox chArchive;
        private CheckBox chSystem;
        private PictureBox picImage;
        /// <summary>
        /// Set once by CustomInit and read again by the load handler as the start of the size walk.
        /// </summary>
        private FileInfo fInfo;
        /// <summary>
        /// Shown as the type text for directories and when the extension cannot be read.
        /// </summary>
        private String folder = "Folder";
        private int nIndex = 0;
        /// <summary>
        /// Running byte total that getDirectorySize adds to across its recursive calls; it starts
        /// at zero and nothing resets it, so it holds one walk per form.
        /// </summary>
        private long directorySize = 0;
        private string FileName = string.Empty;

        /// <summary>
        /// The path must be stored before CustomInit, which reads it; ChangeLanguages then
        /// overwrites the designer captions.
        /// </summary>
        public PropertiesFrm(string FileName)
        {
            this.InitializeComponent();
            this.FileName = FileName;
            this.CustomInit();
            this.ChangeLanguages();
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertiesFrm));
            this.imageList1 = new ImageList();

            this.picImage = new PictureBox();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.labName = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.labSize = new Label();
            this.labCreated = new Label();
            this.labModified = new Label();
            this.labAccessed = new Label();
            this.labLocation = new Label();
            this.labType = new Label();
            this.chReadonly = new CheckBox();
            this.chSystem = new CheckBox();
            this.chHidden = new CheckBox();
            this.chArchive = new CheckBox();

            // Now set the properties of the images of the image lists:
            imageList1.Images.Add((System.Drawing.Image)resources.GetObject("resource"));

            // Set the size of the Image list icons.
            imageList1.ImageSize = new Size(32, 32);

            // Set up the "Large Icon" picture box:
            this.picImage.Location = new System.Drawing.Point(8, 8);
            this.picImage.Size = new System.Drawing.Size(32, 32);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.RoyalBlue;
            this.panel1.Location = new System.Drawing.Point(6, 54);
            this.panel1.Size = new System.Drawing.Size(220, 2);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.RoyalBlue;
            this.panel2.Location = new System.Drawing.Point(6, 134);
            this.panel2.Size = new System.Drawing.Size(220, 2);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.RoyalBlue;
            this.panel3.Location = new System.Drawing.Point(6, 212);
            this.panel3.Size = new System.Drawing.Size(220, 2);
            // 
            // labName
            // 
            this.labName.Location = new System.Drawing.Point(50, 8);
            this.labName.Size = new System.Drawing.Size(180, 34);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 62);
            this.label1.Size = new System.Drawing.Size(68, 20);
            this.label1.Text = "Type:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 86);
            this.label2.Size = new System.Drawing.Size(68, 20);
            this.label2.Text = "Location:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 110);
            this.label3.Size = new System.Drawing.Size(68, 20);
            this.label3.Text = "Size:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 140);
            this.label4.Size = new System.Drawing.Size(68, 20);
            this.label4.Text = "Created:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 164);
            this.label5.Size = new System.Drawing.Size(68, 20);
            this.label5.Text = "Modified:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 220);
            this.label6.Size = new System.Drawing.Size(68, 20);
            this.label6.Text = "Attributes:";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(6, 188);
            this.label7.Size = new System.Drawing.Size(68, 20);
            this.label7.Text = "Accessed:";
            // 
            // labSize
            // 
            this.labSize.Location = new System.Drawing.Point(76, 110);
            this.labSize.Size = new System.Drawing.Size(154, 20);
            // 
            // labCreated
            // 
            this.labCreated.Location = new System.Drawing.Point(76, 140);
            this.labCreated.Size = new System.Drawing.Size(154, 20);
            // 
            // labModified
            // 
            this.labModified.Location = new System.Drawing.Point(76, 164);
            this.labModified.Size = new System.Drawing.Size(154, 20);
            // 
            // labAccessed
            // 
            this.labAccessed.Location = new System.Drawing.Point(76, 188);
            this.labAccessed.Size = new System.Drawing.Size(154, 20);
            // 
            // labLocation
            // 
            this.labLocation.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labLocation.Location = new System.Drawing.Point(76, 86);
            this.labLocation.Size = new System.Drawing.Size(154, 20);
            // 
            // labType
            // 
            this.labType.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labType.Location = new System.Drawing.Point(76, 62);
            this.labType.Size = new System.Drawing.Size(154, 20);
            // 
            // chReadonly
            // 
            this.chReadonly.Enabled = false;
            this.chReadonly.Location = new System.Drawing.Point(76, 220);
            this.chReadonly.Size = new System.Drawing.Size(76, 20);
            this.chReadonly.Text = "Read-only";
            // 
            // chSystem
            // 
            this.chSystem.Enabled = false;
            this.chSystem.Location = new System.Drawing.Point(154, 250);
            this.chSystem.Size = new System.Drawing.Size(76, 20);
            this.chSystem.Text = "System";
            // 
            // chHidden
            // 
            this.chHidden.Enabled = false;
            this.chHidden.Location = new System.Drawing.Point(154, 220);
            this.chHidden.Size = new System.Drawing.Size(76, 20);
            this.chHidden.Text = "Hidden";
            // 
            // chArchive
            // 
            this.chArchive.Enabled = false;
            this.chArchive.Location = new System.Drawing.Point(76, 250);
            this.chArchive.Size = new System.Drawing.Size(76, 20);
            this.chArchive.Text = "Archive";
            // 
            // PropertiesFrm
            // 
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.ClientSize = new System.Drawing.Size(232, 293);
            this.Controls.Add(this.chArchive);
            this.Controls.Add(this.chHidden);
            this.Controls.Add(this.chSystem);
            this.Controls.Add(this.chReadonly);
            this.Controls.Add(this.labType);
            this.Controls.Add(this.labLocation);
            this.Controls.Add(this.labAccessed);
            this.Controls.Add(this.labModified);
            this.Controls.Add(this.labCreated);
            this.Controls.Add(this.labSize);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labName);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.picImage);
            this.Text = "Properties";
            this.Load += new System.EventHandler(this.PropertiesFrm_Load);
        }
        #endregion

        /// <summary>
        /// The size walk runs here on the UI thread under a wait cursor, so a large folder holds
        /// the form until the walk finishes.
        /// </summary>
        private void PropertiesFrm_Load(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // Doubled backslashes in the path are collapsed to one before the walk.
            this.getDirectorySize(fInfo.FullName.Replace("\\\\", "\\"));
            // Integer division picks the unit and the shown value is rounded to two places. For
            // example, 3,145,728 bytes gives 3 MB. 1,536 bytes is 0 MB but 1 KB, so it shows 1.5
            // KB. 500 bytes shows as 500 bytes.
            if (directorySize / (1024 * 1024) > 0) labSize.Text = Math.Round((double)directorySize / (1024 * 1024), 2) + " MB";
            else if (directorySize / 1024 > 0 && directorySize / (1024 * 1024) <= 0) labSize.Text = Math.Round((double)directorySize / 1024, 2) + " KB";
            else labSize.Text = directorySize + " bytes";
            Cursor.Current = Cursors.Default;
        }

        private void CustomInit()
        {
            try
            {
                this.fInfo = new FileInfo(this.FileName);
                //icons
                IconEx ii = new IconEx(this.FileName);
                iconView = new IconView();
                // Any failure while getting or placing the large icon falls back to the first
                // image of imageList1 in the picture box.
                try
                {
                    iconView.Icon = ii.GetLargeIconEx();
                    this.Controls.Add(this.iconView);
                    this.iconView.BringToFront();
                    // The icon view takes the picture box's position and size and sits in front of
                    // it.
                    this.iconView.Bounds = this.picImage.Bounds;
                }
                catch
                {
                    this.picImage.Image = this.imageList1.Images[0];
                }
                //labels
                this.labName.Text = this.fInfo.Name;
                // Paths of 30 or more characters are cut to 29 and marked with a trailing tilde to
                // fit the label width. The root has no directory name and shows none.
                if (fInfo.DirectoryName != null && fInfo.DirectoryName.Length >= 30) this.labLocation.Text = fInfo.DirectoryName.Substring(0, 29) + "~";
                else this.labLocation.Text = fInfo.DirectoryName;
                // A file shows its extension, which is empty for a name without a dot; a directory
                // shows the folder text.
                if ((this.fInfo.Attributes & FileAttributes.Directory) == 0)
                {
                    try
                    {
                        this.labType.Text = this.fInfo.Extension;
                    }
                    catch
                    {
                        this.labType.Text = this.folder;
                    }
                }
                else this.labType.Text = this.folder;

                // Each timestamp is the local short date followed by the short time.
                this.labCreated.Text = this.fInfo.CreationTime.ToShortDateString() + " " + this.fInfo.CreationTime.ToShortTimeString();
                this.labAccessed.Text = this.fInfo.LastAccessTime.ToShortDateString() + " " + this.fInfo.LastAccessTime.ToShortTimeString();
                this.labModified.Text = this.fInfo.LastWriteTime.ToShortDateString() + " " + this.fInfo.LastWriteTime.ToShortTimeString();
                //checkers 
                if ((this.fInfo.Attributes & FileAttributes.Archive) != 0) this.chArchive.Checked = true;
                // Boxes are only ever checked here, never cleared, and they stay disabled, so they
                // only display the attribute flags.
                if ((this.fInfo.Attributes & FileAttributes.ReadOnly) != 0) this.chReadonly.Checked = true;
                if ((this.fInfo.Attributes & FileAttributes.Hidden) != 0) this.chHidden.Checked = true;
                if ((this.fInfo.Attributes & FileAttributes.System) != 0) this.chSystem.Checked = true;
            }
            catch (Exception ex)
            {
                // A failure anywhere above stops filling the remaining controls and is reported
                // with the method name as the caption.
                MessageBox.Show(ex.Message, "PropertiesFrm->CustomInit()");
            }
        }
        /// <summary>
        /// Adds the size of src to directorySize. A plain file sets the total to its length and
        /// returns; a folder has each entry added or walked. Every call has its own catch, so a
        /// failing subfolder shows its own message box and the caller carries on with its remaining
        /// entries.
        /// </summary>
        private void getDirectorySize(String src)
        {
            try
            {
                String[] fileNames;
                FileInfo fName;

                if (!Directory.Exists(src))
                {
                    fName = new FileInfo(src.Replace("\\\\", "\\"));
                    // If the length cannot be read, control falls through to listing src as a
                    // folder, and a failure there ends in the message box below.
                    try
                    {
                        this.directorySize = fName.Length;
                        return;
                    }
                    catch
                    {
                    }
                }
                // Files and subfolders come back in one list and are told apart below by
                // Directory.Exists.
                fileNames = Directory.GetFileSystemEntries(src);

                foreach (string s in fileNames)
                {
                    FileInfo f = new FileInfo(s.Replace("\\\\", "\\"));
                    // Subdirectories recurse into the same running total instead of returning a
                    // value; links are not walked, as here they can lead back up the tree.
                    if (Directory.Exists(s.Replace("\\\\", "\\"))) { if ((f.Attributes & FileAttributes.ReparsePoint) == 0) this.getDirectorySize(s.Replace("\\\\", "\\")); }
                    else
                    {
                        try
                        {
                            this.directorySize += f.Length;
                        }
                        catch
                        {
                            // An entry that is neither a folder nor readable as a file is tried as
                            // a folder, unless it is a link.
                            if ((f.Attributes & FileAttributes.ReparsePoint) == 0) this.getDirectorySize(s.Replace("\\\\", "\\"));
                        }
                    }

                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "getDirectorySize");
            }
        }
        private void ChangeLanguages()
        {
            // The Languages folder sits next to the running assembly. Doubled backslashes are
            // collapsed, as when the directory is a root path that already ends in one.
            String LANG_DIR = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Languages\\";
            LANG_DIR = LANG_DIR.Replace("\\\\", "\\");
            Languages l = new Languages(LANG_DIR);
            // Keys are this prefix plus the control name, such as PropertiesFrm-label1.
            String prefix = "PropertiesFrm-";
            this.label1.Text = l.GetFromStringTable(prefix + "label1");
            this.label2.Text = l.GetFromStringTable(prefix + "label2");
            this.label3.Text = l.GetFromStringTable(prefix + "label3");
            this.label4.Text = l.GetFromStringTable(prefix + "label4");
            this.label5.Text = l.GetFromStringTable(prefix + "label5");
            this.label6.Text = l.GetFromStringTable(prefix + "label6");
            this.label7.Text = l.GetFromStringTable(prefix + "label7");
        }
    }
}
