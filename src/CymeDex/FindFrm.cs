/*
 * Provides a file search form. OK walks the whole file system from the root and lists each file or
 * folder whose name contains the typed text, ignoring case, with its small shell icon, parent
 * folder, size and last write time. Each row's image is the one added to ilSmallIcons for it, so
 * nIndex must match that list's count, and both are reset together. Choosing a row opens it
 * through the shell. The View button cycles the list's display mode, and two button captions come
 * from the language tables when the form is built.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.IO;
namespace CymeDex
{
    public class FindFrm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button butOK;
        private System.Windows.Forms.ListView lvFindFiles;
        private InputPanel inputPanel1;
        private MainMenu mainMenu1;
        private System.Windows.Forms.ImageList ilSmallIcons;
        private System.Windows.Forms.TextBox tbFind;
        private System.Windows.Forms.ImageList ilLargeIcons;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button butView;
        private System.Windows.Forms.Button butNewSearch;

        /// <summary>
        /// Image index for the next row: addNewItem assigns it, then advances it, so it has to
        /// equal the number of images in ilSmallIcons.
        /// </summary>
        int nIndex=0;
        public FindFrm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Runs after InitializeComponent so the table texts replace the designer captions; the
            // other controls keep their designer text.
            ChangeLanguages();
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
            this.butOK = new System.Windows.Forms.Button();
            this.lvFindFiles = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.ilLargeIcons = new System.Windows.Forms.ImageList();
            this.ilSmallIcons = new System.Windows.Forms.ImageList();
            this.tbFind = new System.Windows.Forms.TextBox();
            this.butNewSearch = new System.Windows.Forms.Button();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.butView = new System.Windows.Forms.Button();
            // butOK
            this.butOK.Location = new System.Drawing.Point(110, 240);
            this.butOK.Size = new System.Drawing.Size(45, 22);
            this.butOK.Text = "OK";
            this.butOK.Click += new System.EventHandler(this.butOK_Click);
            // lvFindFiles
            this.lvFindFiles.Columns.Add(this.columnHeader1);
            this.lvFindFiles.Columns.Add(this.columnHeader2);
            this.lvFindFiles.Columns.Add(this.columnHeader3);
            this.lvFindFiles.Columns.Add(this.columnHeader4);
            this.lvFindFiles.LargeImageList = this.ilLargeIcons;
            this.lvFindFiles.Location = new System.Drawing.Point(5, 48);
            this.lvFindFiles.Size = new System.Drawing.Size(224, 184);
            this.lvFindFiles.SmallImageList = this.ilSmallIcons;
            this.lvFindFiles.View = System.Windows.Forms.View.Details;
            this.lvFindFiles.SelectedIndexChanged += new System.EventHandler(this.lvFindFiles_SelectedIndexChanged);
            // columnHeader1
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 60;
            // columnHeader2
            this.columnHeader2.Text = "Location";
            this.columnHeader2.Width = 60;
            // columnHeader3
            this.columnHeader3.Text = "Size";
            this.columnHeader3.Width = 60;
            // columnHeader4
            this.columnHeader4.Text = "Modified";
            this.columnHeader4.Width = 60;
            // ilLargeIcons
            this.ilLargeIcons.ImageSize = new System.Drawing.Size(32, 32);
            // ilSmallIcons
            this.ilSmallIcons.ImageSize = new System.Drawing.Size(16, 16);
            // tbFind
            this.tbFind.Location = new System.Drawing.Point(5, 16);
            this.tbFind.Size = new System.Drawing.Size(224, 22);
            this.tbFind.Text = "";
            // butNewSearch
            this.butNewSearch.Location = new System.Drawing.Point(5, 240);
            this.butNewSearch.Size = new System.Drawing.Size(100, 22);
            this.butNewSearch.Text = "New Search";
            this.butNewSearch.Click += new System.EventHandler(butNewSearch_Click);
            // butView
            this.butView.Location = new System.Drawing.Point(160, 240);
            this.butView.Size = new System.Drawing.Size(65, 22);
            this.butView.Text = "View";
            this.butView.Click += new System.EventHandler(this.butView_Click);
            // FindFrm
            this.ClientSize = new System.Drawing.Size(234, 295);
            this.Controls.Add(this.butView);
            this.Controls.Add(this.butNewSearch);
            this.Controls.Add(this.tbFind);
            this.Controls.Add(this.lvFindFiles);
            this.Controls.Add(this.butOK);
            this.Menu = this.mainMenu1;
            this.Text = "zennoDor Explorer";

        }
        #endregion

        private void butOK_Click(object sender, System.EventArgs e)
        {
            // The search runs on the UI thread and can take long since it starts at the root; the
            // buttons come back on both branches below.
            disableButtons();
            Cursor.Current = Cursors.WaitCursor;
            if (lvFindFiles.Items.Count > 0)
                lvFindFiles.Items.Clear();
            // Reset together with clearing the list and its icons so image indexes start again at
            // zero for the new results.
            nIndex = 0;
            ilSmallIcons.Images.Clear();
            // Whitespace-only text searches nothing and leaves the list empty; otherwise the
            // untrimmed text is matched starting from the root.
            if (tbFind.Text.Trim().Length < 1)
            {
                Cursor.Current = Cursors.Default;
                enableButtons();
            }
            else
            {
                searchDirectories("\\", tbFind.Text);
                Cursor.Current = Cursors.Default;
                enableButtons();
            }

        }

        private void disableButtons()
        {
            butOK.Enabled = false;
            butView.Enabled = false;
            butNewSearch.Enabled = false;
        }
        private void enableButtons()
        {
            butOK.Enabled = true;
            butView.Enabled = true;
            butNewSearch.Enabled = true;
        }

        /// <summary>
        /// Depth-first walk adding every matching folder and file. For example, "doc" matches
        /// "MyDocs.txt" because both sides are lowercased. An exception stops only this folder's
        /// remaining entries: the message is shown, and the caller's loop goes on with the next
        /// sibling.
        /// </summary>
        private void searchDirectories(string src, string FileToSearch)
        {
            try
            {

                string[] entries = Directory.GetFileSystemEntries(src);
                FileInfo fi;
                foreach (string entry in entries)
                {
                    // Here entries under the root come back as "\/name", a doubled separator too.
                    string element = entry.Replace("\\/", "\\");
                    fi = new FileInfo(element.Replace("\\\\", "\\"));
                    if (Directory.Exists(element.Replace("\\\\", "\\")))
                    {
                        // The length test only skips names shorter than the search text, which
                        // could not contain it anyway.
                        if ((fi.Name.Length >= FileToSearch.Length)
                            && (fi.Name.ToLower().IndexOf(FileToSearch.ToLower(), 0, fi.Name.Length) > -1))
                            addNewItem(element.Replace("\\\\", "\\"));

                        // Folders are searched recursively whether or not their own name matched;
                        // links are not followed, as here they can lead back up the tree.
                        if ((fi.Attributes & FileAttributes.ReparsePoint) == 0)
                            searchDirectories(element.Replace("\\\\", "\\"), FileToSearch);

                    }
                    else
                    {

                        if ((fi.Name.Length >= FileToSearch.Length)
                            && (fi.Name.ToLower().IndexOf(FileToSearch.ToLower(), 0, fi.Name.Length) > -1))
                            addNewItem(element.Replace("\\\\", "\\"));

                    }
                }
            }
            catch (Exception merr)
            {
                MessageBox.Show(merr.Message, "searchDirectories");
                Cursor.Current = Cursors.Default;
            }
        }

        private void addNewItem(string element)
        {
            try
            {
                FileInfo fi = new FileInfo(element);

                IconEx iext = new IconEx(element);
                // The form's own icon stands in when the shell icon cannot be read, so an image is
                // still added and indexes stay in step.
                Icon iconext = this.Icon;
                try
                {
                    iconext = iext.GetSmallIconEx();
                }
                catch
                {
                }
                this.ilSmallIcons.Images.Add(iconext);
                ListViewItem lvi = new ListViewItem(fi.Name);
                
                //sub item 1
                lvi.SubItems.Add(fi.DirectoryName);
                //sub item 2
                if ((fi.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                {if (fi.Length / 1048576 > 0)
                        lvi.SubItems.Add(Math.Round(fi.Length / 1048576.00, 2).ToString() + " MB");
                    else if ((fi.Length / 1024 > 0) && (fi.Length / 1048576 <= 0))
                        lvi.SubItems.Add(Math.Round(fi.Length / 1024.00, 2).ToString() + " KB");
                    else
                        lvi.SubItems.Add(fi.Length.ToString() + " bytes");
                }
                else
                    lvi.SubItems.Add("Folder" );
                //sub item 3
                lvi.SubItems.Add(fi.LastWriteTime.ToShortDateString() + " " + fi.LastWriteTime.ToShortTimeString());

                // Relies on one image added per item in the same order; the catch below keeps the
                // index on the next image when a failure comes between the Add and here.
                lvi.ImageIndex = nIndex;
                this.lvFindFiles.Items.Add(lvi);
                nIndex++;
            }
            catch (Exception merr)
            {
                nIndex = this.ilSmallIcons.Images.Count;
                MessageBox.Show(merr.Message + "   " + element ,"addNewItem  ");
            }
        }

        /// <summary>
        /// Clears the text, rows and icons, resetting nIndex with them so the next search numbers
        /// its images from zero.
        /// </summary>
        private void butNewSearch_Click(object sender, System.EventArgs e)
        {
            tbFind.Text = "";
            if (lvFindFiles.Items.Count > 0)
                lvFindFiles.Items.Clear();
            nIndex = 0;
            ilSmallIcons.Images.Clear();
        }

        /// <summary>
        /// Rebuilds the path from the Location and Name columns. For a root entry, "\" plus "\"
        /// plus "a.txt" gives "\\a.txt", which the replace collapses to "\a.txt" before the shell
        /// opens it.
        /// </summary>
        private void lvFindFiles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lvFindFiles.FocusedItem == null)
                return;

            string strFile = lvFindFiles.Items[lvFindFiles.FocusedItem.Index].SubItems[1].Text + "\\" + lvFindFiles.Items[lvFindFiles.FocusedItem.Index].SubItems[0].Text;
            strFile = strFile.Replace("\\\\","\\");	


            if (Directory.Exists(strFile))
                Close();
            
            // As in the main list, what the shell cannot open shows the reason.
            try
            {
                System.Diagnostics.Process.Start(strFile);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, "lvFindFiles_SelectedIndexChanged");
            }
            
        }

        /// <summary>
        /// Cycles Details, SmallIcon, LargeIcon, then back to Details; each step depends only on
        /// the current View.
        /// </summary>
        private void butView_Click(object sender, System.EventArgs e)
        {
            if (this.lvFindFiles.View == View.Details)
            {
                this.lvFindFiles.SmallImageList = this.ilSmallIcons;
                this.lvFindFiles.View = View.SmallIcon;
                lvFindFiles.Invalidate();
            }
            else if (this.lvFindFiles.View == View.SmallIcon)
            {
                this.lvFindFiles.LargeImageList = this.ilSmallIcons;
                this.lvFindFiles.View = View.LargeIcon;
                lvFindFiles.Invalidate();
            }
            else if (this.lvFindFiles.View == View.LargeIcon)
            {
                this.lvFindFiles.View = View.Details;
            }
        }

        /// <summary>
        /// Looks for a Languages folder beside the executable. The replace covers an assembly in
        /// the root, where the directory is "\" and the sum would begin with "\\". Keys are the
        /// form prefix plus a control name, such as "FindFrm-butView".
        /// </summary>
        private void ChangeLanguages()
        {
            string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)
                + @"\Languages\";
            path = path.Replace(@"\\",@"\");
            Languages lang = new Languages(path);
            String prefix = @"FindFrm-";


            this.butNewSearch.Text = lang.GetFromStringTable(prefix + "butNewSearch");
            this.butView.Text = lang.GetFromStringTable(prefix + "butView");


        }

    }
}
