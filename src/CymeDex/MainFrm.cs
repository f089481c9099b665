/*
 * Runs a two-pane file explorer form, with a folder tree above a file list, a draggable gap
 * between them, menus, a toolbar, one context menu shared by both panes, and inline panels for
 * creating and renaming folders. Selecting a tree node runs afterSelect, which rebuilds that
 * node's children from disk, records the node in tnArray for the Back button, and calls
 * DoThreading. DoThreading starts a worker running UpdateListView, which reads folders and then
 * files and hands each row to the UI thread through Invoke. The worker and the UI thread share
 * lvi, iconSmall, iconLarge and the closeRequested and ThreadStopped flags, and closeRequested
 * also decides whether the form may close. Copy and Cut store a source path that Paste later
 * copies into the selected folder, deleting the source when the cut flag is set.
 */
namespace CymeDex
{
  using System;
  using System.Drawing;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Threading;
  using System.Data;
  using System.IO;
  using System.Diagnostics;
  using System.Reflection;

  public class MainFrm : Form
  {
    /// <summary>
    /// Built in CustomInit from two fixed strings; MainFrm_Load calls its progResgister before the
    /// first folder is listed.
    /// </summary>
    reg_test.zennodor_reg register;
    /// <summary>
    /// Cache of ExtensionAndIconsItem entries, one per file extension whose icon was extracted, so
    /// later files with that extension reuse the icons. UpdateListView adds to it and never looks
    /// up ".exe" in it.
    /// </summary>
    private System.Collections.ArrayList ArrayExtensionAndIconsItem = new System.Collections.ArrayList();
    /// <summary>
    /// DoThreading puts a fresh Thread here each time it starts a listing, because a Thread object
    /// cannot be started a second time.
    /// </summary>
    private Thread threadAddFiles;
    /// <summary>
    /// The row the worker has just built. WorkerUpdate adds whatever this holds, and Invoke blocks
    /// until that is done, so the worker never overwrites a row before the UI thread has taken it.
    /// </summary>
    private ListViewItem lvi;
    /// <summary>
    /// The worker sets these two before invoking AddImageToImageList. They start as the form's
    /// icon, and when extraction throws they keep the previous file's icons.
    /// </summary>
    private Icon iconSmall;
    private Icon iconLarge;
    /// <summary>
    /// Raised when a worker is started and lowered when a worker stops early on a closeRequested
    /// check.
    /// </summary>
    private int CounterThread = 0;
    /// <summary>
    /// Has two roles. For the worker it is a stop request, checked before each row is handed over.
    /// For OnClosing it is permission to close. UpdateListView clears it when it starts.
    /// DoThreading, a finished or failed listing, and OnClosing set it.
    /// </summary>
    private bool closeRequested = false;
    /// <summary>
    /// True while no listing worker is running. DoThreading sets it false just before it starts a
    /// thread, and the worker sets it true on every way out.
    /// </summary>
    private bool ThreadStopped = true;
    private System.Windows.Forms.ToolBar toolBar1;
    private System.Windows.Forms.ImageList imgLst;
    private System.Windows.Forms.ImageList imgLstTreeView;
    private System.Windows.Forms.MainMenu mainMenu1;
    /// <summary>
    /// Splitter drag state. isMouseDown is set only when the press lands in the gap that isBetween
    /// checks, and pntDown holds the last mouse position so each move applies only the new
    /// distance.
    /// </summary>
    private bool isMouseDown = false;
    private Point pntDown;
    /// <summary>
    /// While a drag is in progress the form background shows ColorDown, and ColorUp puts the
    /// default back.
    /// </summary>
    private Color ColorDown = Color.DarkGray;
    private Color ColorUp = Color.Gainsboro;
    private System.Windows.Forms.TextBox tbLocation;
    private System.Windows.Forms.ToolBarButton upTBB;
    private System.Windows.Forms.ToolBarButton newFolderTBB;
    private System.Windows.Forms.MenuItem menuFile;
    private System.Windows.Forms.MenuItem menuView;
    private System.Windows.Forms.MenuItem menuExit;
    private System.Windows.Forms.MenuItem menuFileSeparator2;
    /// <summary>
    /// One direction flag per sortable column. Each sort passes the flag and then flips it, so the
    /// first click sorts ascending and repeated clicks alternate.
    /// </summary>
    private bool ascendingName = true;
    private bool ascendingSize = true;
    private bool ascendingDate = true;
    private bool ascendingType = true;
    private System.Windows.Forms.MenuItem menuNewFolder;
    private System.Windows.Forms.MenuItem menuFileSeparator1;
    /// <summary>
    /// Text written into the type column of folder rows. It is also handed to SorterLV.
    /// </summary>
    private string Folder = "Folder";
    private System.Windows.Forms.ToolBarButton backTBB;
    private System.Windows.Forms.ToolBarButton DeleteTBB;
    private System.Windows.Forms.MenuItem menuDetails;
    private System.Windows.Forms.MenuItem menuList;
    private System.Windows.Forms.MenuItem menuLargeIcons;
    private System.Windows.Forms.MenuItem menuSmallIcons;
    private System.Windows.Forms.ImageList ilLargeIcons;
    private System.Windows.Forms.ImageList ilSmallIcons;
    private System.Windows.Forms.MenuItem menuViewSeparator1;
    private System.Windows.Forms.MenuItem menuArrange;
    private System.Windows.Forms.MenuItem menuBySize;
    private System.Windows.Forms.MenuItem menuByName;
    private System.Windows.Forms.MenuItem menuByDate;
    /// <summary>
    /// Navigation history. It is built in MainFrm_Load around the root node, afterSelect adds each
    /// selected node, and the Back button asks it for the previous one.
    /// </summary>
    private TreeNodeArray tnArray;
    private System.Windows.Forms.MenuItem menuEdit;
    private System.Windows.Forms.MenuItem menuDelete;
    private System.Windows.Forms.MenuItem menuEditSeparator1;
    private System.Windows.Forms.MenuItem menuCopy;
    private System.Windows.Forms.MenuItem menuCut;
    private System.Windows.Forms.MenuItem menuPaste;
    private System.Windows.Forms.MenuItem menuEditSeparator2;
    /// <summary>
    /// True when the pending paste source came from Cut. PasteFileOrFolder then deletes the source
    /// once the copy has succeeded, and clears the flag.
    /// </summary>
    private bool CutFlag = false;
    private System.Windows.Forms.MenuItem menuOptions;
    private System.Windows.Forms.MenuItem menuProperties;
    private System.Windows.Forms.MenuItem menuLanguages;
    private System.Windows.Forms.MenuItem menuFileSeparator4;
    private System.Windows.Forms.MenuItem menuRefresh;
    private System.Windows.Forms.MenuItem menuFileSeparator3;
    private System.Windows.Forms.MenuItem menuAbout;
    private System.Windows.Forms.MenuItem menuFileSeparator5;
    /// <summary>
    /// Default column header texts. ChangeLanguages replaces them from the language table.
    /// </summary>
    private string strColName = "Name";
    private string strColType = "Type";
    private string strColSize = "Size";
    private string strColModified = "Modified";
    /// <summary>
    /// The "##" in strMess1, strMess10 and strMess11 is replaced with a file or folder name before
    /// the text is shown.
    /// </summary>
    private string strMess1 = "File: ## is missing. Please reinstall application.";
    private string strMess2 = "config.xml file is either missing or corrupt.";
    private System.Windows.Forms.Panel panNewFolder;
    private System.Windows.Forms.Button butDirCancel;
    private System.Windows.Forms.Label labDirName;
    private System.Windows.Forms.TextBox txtDir;
    private System.Windows.Forms.Button butCreateDir;
    private System.Windows.Forms.TextBox tbNewFolderBack;
    private string strMess3 = "There is already a directory with the same name.";
    private System.Windows.Forms.MenuItem menuByType;
    private string strMess4 = "You cannot Cut/Delete/Rename System folders";
    private string strMess5 = "You cannot delete System folders";
    private string strMess6 = "There is already a file with the same name. Do you want to overwrite it?";
    private string strMess7 = "File successfully copied. Source file is not deleted. Make sure file is not in use or write-protected.";
    private string strMess8 = "There is already a folder with the same name. Do you want to overwrite it?";
    private string strMess9 = "Folder successfully copied. Source folder is not deleted. Make sure folder is not system, in use or write-protected.";
    private string strMess10 = "Are you sure you want to delete file: '##'?";
    private string strMess11 = "Are you sure you want to delete folder: '##'?";
    private string strMess12 = "Cannot delete file or folder. Make sure you have selected a file or folder and it is not in use or write-protected.";
    private System.Windows.Forms.TreeView tvExplorer;
    private System.Windows.Forms.ListView lvFiles;
    private System.Windows.Forms.PictureBox ascendImage;
    private System.Windows.Forms.ImageList ascendImageList;
    /// <summary>
    /// Full path of the file or folder to paste, or null until the first Copy or Cut. Both Paste
    /// items stay disabled until CopyFile sets it.
    /// </summary>
    private string pathToFileOrFolderToCopy;
    /// <summary>
    /// Set by Rename and read by butRenOK_Click. It is kept apart from the paste source, so opening
    /// a rename does not change what Paste will copy.
    /// </summary>
    private string pathToFileOrFolderToRename;
    private System.Windows.Forms.Panel panRename;
    private System.Windows.Forms.Button butRenCancel;
    private System.Windows.Forms.Label labNewName;
    private System.Windows.Forms.TextBox tbRename;
    private System.Windows.Forms.Button butRenOK;
    private System.Windows.Forms.TextBox tbRenameBack;
    private string strMess13 = "A file name cannot contain any of the following characters: \\/:?\"<>|";
    private string strMess14 = "File can not be renamed. Make sure file is not write-protected or in use.";
    private string strMess15 = "Directory can not be renamed. Make sure directory is not write-protected or in use.";
    private string strMess16 = "Directory can not be Copied. Make sure directory is not write-protected or in use.";
    private System.Windows.Forms.MenuItem contextOpen;
    private System.Windows.Forms.MenuItem contextCut;
    private System.Windows.Forms.MenuItem contextCopy;
    private System.Windows.Forms.MenuItem contextPaste;
    private System.Windows.Forms.MenuItem contextDelete;
    private System.Windows.Forms.MenuItem contextRename;
    private System.Windows.Forms.MenuItem contextProperties;
    private System.Windows.Forms.ContextMenu contextMenu1;
    private System.Windows.Forms.MenuItem contextNewFolder;
    private System.Windows.Forms.MenuItem menuViewSeparator2;
    private System.Windows.Forms.MenuItem menuSearch;
    private System.Windows.Forms.ImageList imageList1;
    
    public MainFrm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      // The form icon comes from the resources in InitializeComponent. Using it as the first value
      // means AddImageToImageList always has an icon to add.
      this.iconSmall = this.Icon;
      this.iconLarge = this.Icon;
      // Adds the four list columns, which ChangeLanguages indexes as Columns[0] to Columns[3].
      CustomInit();
      // The column headers built in CustomInit take the language's texts here.
      ChangeLanguages();
      // This thread is never started: DoThreading replaces it before each listing.
      this.threadAddFiles = new Thread(new ThreadStart(UpdateListView));
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainFrm));
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.menuFile = new System.Windows.Forms.MenuItem();
      this.menuNewFolder = new System.Windows.Forms.MenuItem();
      this.menuFileSeparator1 = new System.Windows.Forms.MenuItem();
      this.menuRefresh = new System.Windows.Forms.MenuItem();
      this.menuFileSeparator2 = new System.Windows.Forms.MenuItem();
      this.menuOptions = new System.Windows.Forms.MenuItem();
      this.menuProperties = new System.Windows.Forms.MenuItem();
      this.menuFileSeparator3 = new System.Windows.Forms.MenuItem();
      this.menuLanguages = new System.Windows.Forms.MenuItem();
      this.menuFileSeparator4 = new System.Windows.Forms.MenuItem();
      this.menuAbout = new System.Windows.Forms.MenuItem();
      this.menuFileSeparator5 = new System.Windows.Forms.MenuItem();
      this.menuExit = new System.Windows.Forms.MenuItem();
      this.menuEdit = new System.Windows.Forms.MenuItem();
      this.menuDelete = new System.Windows.Forms.MenuItem();
      this.menuEditSeparator1 = new System.Windows.Forms.MenuItem();
      this.menuCopy = new System.Windows.Forms.MenuItem();
      this.menuCut = new System.Windows.Forms.MenuItem();
      this.menuPaste = new System.Windows.Forms.MenuItem();
      this.menuEditSeparator2 = new System.Windows.Forms.MenuItem();
      this.menuView = new System.Windows.Forms.MenuItem();
      this.menuDetails = new System.Windows.Forms.MenuItem();
      this.menuList = new System.Windows.Forms.MenuItem();
      this.menuLargeIcons = new System.Windows.Forms.MenuItem();
      this.menuSmallIcons = new System.Windows.Forms.MenuItem();
      this.menuViewSeparator1 = new System.Windows.Forms.MenuItem();
      this.menuArrange = new System.Windows.Forms.MenuItem();
      this.menuByName = new System.Windows.Forms.MenuItem();
      this.menuBySize = new System.Windows.Forms.MenuItem();
      this.menuByDate = new System.Windows.Forms.MenuItem();
      this.menuByType = new System.Windows.Forms.MenuItem();
      this.menuViewSeparator2 = new System.Windows.Forms.MenuItem();
      this.menuSearch = new System.Windows.Forms.MenuItem();
      this.imgLstTreeView = new System.Windows.Forms.ImageList();
      this.toolBar1 = new System.Windows.Forms.ToolBar();
      this.backTBB = new System.Windows.Forms.ToolBarButton();
      this.upTBB = new System.Windows.Forms.ToolBarButton();
      this.newFolderTBB = new System.Windows.Forms.ToolBarButton();
      this.DeleteTBB = new System.Windows.Forms.ToolBarButton();
      this.imgLst = new System.Windows.Forms.ImageList();
      this.tbLocation = new System.Windows.Forms.TextBox();
      this.ilLargeIcons = new System.Windows.Forms.ImageList();
      this.ilSmallIcons = new System.Windows.Forms.ImageList();
      this.panNewFolder = new System.Windows.Forms.Panel();
      this.butDirCancel = new System.Windows.Forms.Button();
      this.labDirName = new System.Windows.Forms.Label();
      this.txtDir = new System.Windows.Forms.TextBox();
      this.butCreateDir = new System.Windows.Forms.Button();
      this.tbNewFolderBack = new System.Windows.Forms.TextBox();
      this.tvExplorer = new System.Windows.Forms.TreeView();
      this.contextMenu1 = new System.Windows.Forms.ContextMenu();
      this.contextOpen = new System.Windows.Forms.MenuItem();
      this.contextCut = new System.Windows.Forms.MenuItem();
      this.contextCopy = new System.Windows.Forms.MenuItem();
      this.contextPaste = new System.Windows.Forms.MenuItem();
      this.contextDelete = new System.Windows.Forms.MenuItem();
      this.contextRename = new System.Windows.Forms.MenuItem();
      this.contextNewFolder = new System.Windows.Forms.MenuItem();
      this.contextProperties = new System.Windows.Forms.MenuItem();
      this.lvFiles = new System.Windows.Forms.ListView();
      this.ascendImage = new System.Windows.Forms.PictureBox();
      this.ascendImageList = new System.Windows.Forms.ImageList();
      this.panRename = new System.Windows.Forms.Panel();
      this.butRenCancel = new System.Windows.Forms.Button();
      this.labNewName = new System.Windows.Forms.Label();
      this.tbRename = new System.Windows.Forms.TextBox();
      this.butRenOK = new System.Windows.Forms.Button();
      this.tbRenameBack = new System.Windows.Forms.TextBox();
      this.imageList1 = new System.Windows.Forms.ImageList();

      this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuFile, this.menuEdit, this.menuView});

      this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
      this.menuNewFolder, this.menuFileSeparator1, this.menuRefresh, this.menuFileSeparator2,
      this.menuOptions, this.menuProperties, this.menuFileSeparator3,
      this.menuLanguages, this.menuFileSeparator4, this.menuAbout, this.menuFileSeparator5, this.menuExit});
      this.menuFile.Text = "File";
      this.menuNewFolder.Text = "New Folder";
      this.menuNewFolder.Click += new EventHandler(this.menuNewFolder_Click);
      this.menuFileSeparator1.Text = "-";
      this.menuRefresh.Text = "Refresh";
      this.menuRefresh.Click += new EventHandler(this.menuRefresh_Click);
      this.menuFileSeparator2.Text = "-";
      this.menuOptions.Text = "Options";
      this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
      this.menuProperties.Text = "Properties";
      this.menuProperties.Click += new System.EventHandler(this.menuProperties_Click);
      this.menuFileSeparator3.Text = "-";
      this.menuLanguages.Text = "Languages";
      this.menuLanguages.Click += new System.EventHandler(this.menuLanguages_Click);
      this.menuFileSeparator4.Text = "-";
      this.menuAbout.Text = "About cymeDex";
      this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
      this.menuFileSeparator5.Text = "-";
      this.menuExit.Text = "Exit";
      this.menuExit.Click += new System.EventHandler(this.menuExit_Click);

      this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
      this.menuDelete, this.menuEditSeparator1, this.menuCopy, this.menuCut,
      this.menuPaste, this.menuEditSeparator2});
      this.menuEdit.Text = "Edit";
      this.menuDelete.Text = "Delete";
      this.menuDelete.Click += new EventHandler(this.menuDelete_Click);
      this.menuEditSeparator1.Text = "-";
      this.menuCopy.Text = "Copy";
      this.menuCopy.Click += new System.EventHandler(this.menuCopy_Click);
      this.menuCut.Text = "Cut";
      this.menuCut.Click += new System.EventHandler(this.menuCut_Click);
      this.menuPaste.Enabled = false;
      this.menuPaste.Text = "Paste";
      this.menuPaste.Click += new System.EventHandler(this.menuPaste_Click);
      this.menuEditSeparator2.Text = "-";

      this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
      this.menuDetails, this.menuList, this.menuLargeIcons, this.menuSmallIcons, this.menuViewSeparator1, this.menuArrange
      , this.menuViewSeparator2, this.menuSearch});
      this.menuView.Text = "View";
      this.menuDetails.Text = "Details";
      this.menuDetails.Click += new EventHandler(this.menuDetails_Click);
      this.menuList.Text = "List";
      this.menuList.Click += new EventHandler(this.menuList_Click);
      this.menuLargeIcons.Text = "Large Icons";
      this.menuLargeIcons.Click += new EventHandler(this.menuLargeIcons_Click);
      this.menuSmallIcons.Text = "Small Icons";
      this.menuSmallIcons.Click += new EventHandler(this.menuSmallIcons_Click);
      this.menuViewSeparator1.Text = "-";
      this.menuArrange.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
      this.menuByName, this.menuBySize, this.menuByDate, this.menuByType});
      this.menuArrange.Text = "Arrange Files...";
      this.menuByName.Text = "by Name";
      this.menuByName.Click += new EventHandler(this.menuByName_Click);
      this.menuBySize.Text = "by Size";
      this.menuBySize.Click += new EventHandler(this.menuBySize_Click);
      this.menuByDate.Text = "by Date";
      this.menuByDate.Click += new EventHandler(this.menuByDate_Click);
      this.menuByType.Text = "by Type";
      this.menuByType.Click += new EventHandler(this.menuByType_Click);
      this.menuViewSeparator2.Text = "-";
      this.menuSearch.Text = "Search...";
      this.menuSearch.Click += new EventHandler(this.menuSearch_Click);

      this.imgLstTreeView.Images.Add((System.Drawing.Image)(resources.GetObject("resource")));
      this.imgLstTreeView.Images.Add((System.Drawing.Image)(resources.GetObject("resource1")));
      this.imgLstTreeView.Images.Add((System.Drawing.Image)(resources.GetObject("resource2")));
      this.imgLstTreeView.ImageSize = new System.Drawing.Size(16, 16);

      this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
      this.backTBB, this.upTBB, this.newFolderTBB, this.DeleteTBB});
      this.toolBar1.ImageList = this.imgLst;
      // Below the list, where the handheld keeps it in the menu bar; at the top the location box
      // and the tree cover it.
      this.toolBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);

      this.backTBB.ImageIndex = 0;
      this.upTBB.ImageIndex = 1;
      this.newFolderTBB.ImageIndex = 2;
      this.DeleteTBB.ImageIndex = 5;

      this.imgLst.Images.Add((System.Drawing.Image)(resources.GetObject("resource3")));
      this.imgLst.Images.Add((System.Drawing.Image)(resources.GetObject("resource4")));
      this.imgLst.Images.Add((System.Drawing.Image)(resources.GetObject("resource5")));
      this.imgLst.Images.Add((System.Drawing.Image)(resources.GetObject("resource6")));
      this.imgLst.Images.Add((System.Drawing.Image)(resources.GetObject("resource7")));
      this.imgLst.Images.Add((System.Drawing.Image)(resources.GetObject("resource8")));
      this.imgLst.ImageSize = new System.Drawing.Size(16, 16);

      this.tbLocation.Enabled = false;
      this.tbLocation.Location = new System.Drawing.Point(0, -1);
      this.tbLocation.Size = new System.Drawing.Size(240, 22);
      this.tbLocation.Text = "";

      this.ilLargeIcons.ImageSize = new System.Drawing.Size(32, 32);
      this.ilSmallIcons.ImageSize = new System.Drawing.Size(16, 16);

      this.panNewFolder.BackColor = System.Drawing.Color.Gainsboro;
      this.panNewFolder.Controls.Add(this.butDirCancel);
      this.panNewFolder.Controls.Add(this.labDirName);
      this.panNewFolder.Controls.Add(this.txtDir);
      this.panNewFolder.Controls.Add(this.butCreateDir);
      this.panNewFolder.Controls.Add(this.tbNewFolderBack);
      this.panNewFolder.Location = new System.Drawing.Point(40, 56);
      this.panNewFolder.Size = new System.Drawing.Size(168, 144);
      this.panNewFolder.Visible = false;

      this.butDirCancel.Location = new System.Drawing.Point(75, 92);
      this.butDirCancel.Size = new System.Drawing.Size(72, 22);
      this.butDirCancel.Text = "Cancel";
      this.butDirCancel.Click += new System.EventHandler(this.butDirCancel_Click);

      this.labDirName.Location = new System.Drawing.Point(27, 28);
      this.labDirName.Size = new System.Drawing.Size(118, 18);
      this.labDirName.Text = "New Directory:";

      this.txtDir.Location = new System.Drawing.Point(27, 52);
      this.txtDir.Size = new System.Drawing.Size(120, 22);
      this.txtDir.Text = "";

      this.butCreateDir.Location = new System.Drawing.Point(27, 92);
      this.butCreateDir.Size = new System.Drawing.Size(32, 22);
      this.butCreateDir.Text = "OK";
      this.butCreateDir.Click += new System.EventHandler(this.butCreateDir_Click);

      this.tbNewFolderBack.BackColor = System.Drawing.SystemColors.ScrollBar;
      this.tbNewFolderBack.Enabled = false;
      this.tbNewFolderBack.Location = new System.Drawing.Point(4, 4);
      this.tbNewFolderBack.Multiline = true;
      this.tbNewFolderBack.ReadOnly = true;
      this.tbNewFolderBack.Size = new System.Drawing.Size(160, 136);
      this.tbNewFolderBack.Text = "";

      this.tvExplorer.ContextMenu = this.contextMenu1;
      this.tvExplorer.ImageList = this.imgLstTreeView;
      this.tvExplorer.Location = new System.Drawing.Point(0, 22);
      this.tvExplorer.SelectedImageIndex = 1;
      this.tvExplorer.Size = new System.Drawing.Size(240, 132);
      this.tvExplorer.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvExplorer_AfterSelect);

      this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
      this.contextOpen, this.contextCut, this.contextCopy, this.contextPaste
      , this.contextDelete, this.contextRename, this.contextNewFolder, this.contextProperties});
      this.contextOpen.Text = "Open";
      this.contextOpen.Click += new EventHandler(this.contextOpen_Click);
      this.contextCut.Text = "Cut";
      this.contextCut.Click += new EventHandler(this.contextCut_Click);
      this.contextCopy.Text = "Copy";
      this.contextCopy.Click += new EventHandler(this.contextCopy_Click);
      this.contextPaste.Enabled = false;
      this.contextPaste.Text = "Paste";
      this.contextPaste.Click += new EventHandler(this.contextPaste_Click);
      this.contextDelete.Text = "Delete";
      this.contextDelete.Click += new EventHandler(this.contextDelete_Click);
      this.contextRename.Text = "Rename";
      this.contextRename.Click += new EventHandler(this.contextRename_Click);
      this.contextNewFolder.Text = "New Folder";
      this.contextNewFolder.Click += new EventHandler(this.contextNewFolder_Click);
      this.contextProperties.Text = "Properties";
      this.contextProperties.Click += new EventHandler(this.contextProperties_Click);

      this.lvFiles.ContextMenu = this.contextMenu1;
      this.lvFiles.LargeImageList = this.ilSmallIcons;
      this.lvFiles.Location = new System.Drawing.Point(0, 160);
      this.lvFiles.Size = new System.Drawing.Size(240, 110);
      this.lvFiles.SmallImageList = this.ilSmallIcons;
      this.lvFiles.View = View.Details;
      this.lvFiles.SelectedIndexChanged += new System.EventHandler(this.lvFiles_SelectedIndexChanged);

      this.ascendImage.Image = (System.Drawing.Image)(resources.GetObject("ascendImage.Image"));
      this.ascendImage.Location = new System.Drawing.Point(24, 166);
      this.ascendImage.Size = new System.Drawing.Size(8, 4);
      this.ascendImage.Visible = false;
      this.ascendImageList.Images.Add((System.Drawing.Image)(resources.GetObject("resource9")));
      this.ascendImageList.Images.Add((System.Drawing.Image)(resources.GetObject("resource10")));
      this.ascendImageList.ImageSize = new System.Drawing.Size(8, 4);

      this.panRename.BackColor = System.Drawing.Color.Gainsboro;
      this.panRename.Controls.Add(this.butRenCancel);
      this.panRename.Controls.Add(this.labNewName);
      this.panRename.Controls.Add(this.tbRename);
      this.panRename.Controls.Add(this.butRenOK);
      this.panRename.Controls.Add(this.tbRenameBack);
      this.panRename.Location = new System.Drawing.Point(40, 56);
      this.panRename.Size = new System.Drawing.Size(166, 144);
      this.panRename.Visible = false;

      this.butRenCancel.Location = new System.Drawing.Point(75, 92);
      this.butRenCancel.Size = new System.Drawing.Size(72, 22);
      this.butRenCancel.Text = "Cancel";
      this.butRenCancel.Click += new System.EventHandler(this.butRenCancel_Click);

      this.labNewName.Location = new System.Drawing.Point(27, 28);
      this.labNewName.Size = new System.Drawing.Size(118, 18);
      this.labNewName.Text = "New Name:";

      this.tbRename.Location = new System.Drawing.Point(27, 52);
      this.tbRename.Size = new System.Drawing.Size(120, 22);
      this.tbRename.Text = "";

      this.butRenOK.Location = new System.Drawing.Point(27, 92);
      this.butRenOK.Size = new System.Drawing.Size(32, 22);
      this.butRenOK.Text = "OK";
      this.butRenOK.Click += new System.EventHandler(this.butRenOK_Click);

      this.tbRenameBack.BackColor = System.Drawing.SystemColors.ScrollBar;
      this.tbRenameBack.Enabled = false;
      this.tbRenameBack.Location = new System.Drawing.Point(4, 4);
      this.tbRenameBack.Multiline = true;
      this.tbRenameBack.ReadOnly = true;
      this.tbRenameBack.Size = new System.Drawing.Size(160, 136);
      this.tbRenameBack.Text = "";
      this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
      // 
      // MainFrm
      // 
      this.BackColor = System.Drawing.Color.Gainsboro;
      this.ClientSize = new System.Drawing.Size(234, 300);

      this.Controls.Add(this.panRename);
      this.Controls.Add(this.ascendImage);
      this.Controls.Add(this.panNewFolder);
      this.Controls.Add(this.lvFiles);
      this.Controls.Add(this.tbLocation);
      this.Controls.Add(this.tvExplorer);
      this.Controls.Add(this.toolBar1);
      this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
      this.MaximizeBox = false;
      this.Menu = this.mainMenu1;
      this.Text = "zennoDor Explorer";
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainFrm_MouseDown);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.MainFrm_Closing);
      this.Load += new EventHandler(this.MainFrm_Load);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainFrm_MouseUp);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainFrm_MouseMove);
    }
    #endregion

    #region Init and Load
    static void Main()
    {
      // Blocks until the form closes, which OnClosing allows only while closeRequested is true.
      Application.Run(new MainFrm());
    }

    /// <summary>
    /// Adds the list columns in the order Name, Size, Modified, Type. That order matches the column
    /// indexes that lvFiles_ColumnClick maps to sorts and the order in which UpdateListView adds
    /// sub-items.
    /// </summary>
    private void CustomInit()
    {
      this.lvFiles.Columns.Add(new ColHeader(strColName, 115, HorizontalAlignment.Left, true));
      this.lvFiles.Columns.Add(new ColHeader(strColSize, 60, HorizontalAlignment.Left, true));
      this.lvFiles.Columns.Add(new ColHeader(strColModified, 60, HorizontalAlignment.Left, true));
      this.lvFiles.Columns.Add(new ColHeader(strColType, 40, HorizontalAlignment.Left, true));

      // Column clicks go to lvFiles_ColumnClick, which sorts by the clicked column.
      this.lvFiles.ColumnClick += new ColumnClickEventHandler(lvFiles_ColumnClick);
      this.register = new reg_test.zennodor_reg("cymeDex", "EX1");  // register application
    }

    /// <summary>
    /// Order matters here. The config is read first, so the Globals filters are set before any file
    /// is listed, and the check runs before the tree is filled.
    /// </summary>
    private void MainFrm_Load(object sender, System.EventArgs e)
    {
      readConfigFile();
      register.progResgister();
      // A refused trial calls Application.Exit, which OnClosing turns down while setting
      // closeRequested; the form is closed once Load is over, and nothing more is loaded.
      if (closeRequested)
      {
        BeginInvoke(new EventHandler(CloseForm));
        return;
      }
      // Adds the root node "\" and fills it with the top-level folders.
      addNode("\\");
      // The history must exist before the selection below, because afterSelect records every
      // selected node in it.
      tnArray = new TreeNodeArray(tvExplorer.Nodes[0]);
      tvExplorer.Nodes[0].Expand();
      // Setting SelectedNode raises AfterSelect, so this line triggers the first listing through
      // afterSelect and DoThreading.
      tvExplorer.SelectedNode = tvExplorer.Nodes[0];
      tvExplorer.SelectedNode.ImageIndex = 2;
    }

    /// <summary>
    /// Reads the config XML next to the executable into a DataSet and copies its settings into
    /// Globals. When the file is missing it shows strMess1 and returns, leaving Globals unchanged.
    /// Any exception while reading or parsing, including a missing column or a bad index, shows
    /// strMess2 instead.
    /// </summary>
    private void readConfigFile()
    {
      try
      {
        string callerDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        DataSet ds = new DataSet();
        string path = callerDir + "\\" + Globals.ConfigFileName;
        // Collapses doubled backslashes. Example: when the executable sits at the root, the
        // directory is "\", so "\" + "\" + name becomes "\\name", which this turns into "\name".
        path = path.Replace("\\\\", "\\");
        if (!System.IO.File.Exists(path))
        {
          MessageBox.Show(strMess1.Replace("##", Globals.ConfigFileName), "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
          return;
        }
        ds.ReadXml(path);

        // Each row names a setting in its FileType column. A View value of "0" turns the setting
        // off, and any other value turns it on.
        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
          switch (ds.Tables[0].DefaultView[i]["FileType"].ToString())
          {
              case "Hidden":
              if (ds.Tables[0].DefaultView[i]["View"].ToString() == "0")
                Globals.viewHidden = false;
              else
                Globals.viewHidden = true;
              break;

            case "Archive":
              if (ds.Tables[0].DefaultView[i]["View"].ToString() == "0")
                Globals.viewArchive = false;
              else
                Globals.viewArchive = true;
              break;

            case "System":
              if (ds.Tables[0].DefaultView[i]["View"].ToString() == "0")
                Globals.viewSystem = false;
              else
                Globals.viewSystem = true;
              break;

            case "ViewOnly":
              if (ds.Tables[0].DefaultView[i]["View"].ToString() == "0")
              {
                Globals.viewOnly = false;
                Globals.viewWhich = -1;
              }
              else
              {
                Globals.viewOnly = true;
                // Takes the index from the View column of row 4 of the default view, whatever row
                // i is. The value picks one of the three extension arrays below (0, 1 or 2); any
                // other number throws, and the catch reports it.
                Globals.viewWhich = int.Parse(ds.Tables[0].DefaultView[4]["View"].ToString());
                // Builds an array of the three extension lists and keeps only the one at
                // viewWhich, which isFileVisible then uses as the only allowed extensions.
                Globals.ExtensionsArr = new string[][] { Globals.BMP, Globals.EXE, Globals.PSW }[Globals.viewWhich];
              }
              break;

            case "ViewOnlySelection":
              if (ds.Tables[0].DefaultView[i]["View"].ToString() == "0")
                Globals.viewOnlySelection = false;
              else
              {
                Globals.viewOnlySelection = true;
                // The single extension for ViewOnlySelection comes from the View column of row 6
                // of the default view.
                Globals.myExtension = ds.Tables[0].DefaultView[6]["View"].ToString();
              }
              break;
          }
        }
      }
      catch
      {
        MessageBox.Show(strMess2, "Info", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
      }
    }
    #endregion

    #region Main and  User Controls
    /// <summary>
    /// Moves the split by the distance since the last event. Example: press at y 157 and move to y
    /// 167, so the distance is 10. The tree grows by 10, the list's top moves down 10 and its
    /// height shrinks by 10. Both height branches amount to subtracting the distance, and a
    /// distance of 0 leaves the height alone.
    /// </summary>
    private void MainFrm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (isMouseDown)
      {
        this.tvExplorer.Height = this.tvExplorer.Height + (e.Y - this.pntDown.Y);
        this.lvFiles.Location = new Point(this.lvFiles.Location.X, this.lvFiles.Location.Y + (e.Y - this.pntDown.Y));
        if (e.Y - this.pntDown.Y > 0)
          this.lvFiles.Height = this.lvFiles.Height - (e.Y - this.pntDown.Y);
        else if (e.Y - this.pntDown.Y < 0)
          this.lvFiles.Height = this.lvFiles.Height + Math.Abs(e.Y - this.pntDown.Y);
        this.Invalidate();
        // Storing the current point makes the next move apply only its own distance, not the total
        // since the press.
        this.pntDown.X = e.X;
        this.pntDown.Y = e.Y;
      }
    }

    private void MainFrm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (isMouseDown)
      {
        isMouseDown = false;
        this.BackColor = this.ColorUp;
      }
    }

    /// <summary>
    /// The form only receives mouse events over its own surface. Here that surface is mainly the
    /// gap between the tree and the list, and isBetween limits drags to it.
    /// </summary>
    private void MainFrm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (isBetween(e))
      {
        isMouseDown = true;
        pntDown.X = e.X;
        pntDown.Y = e.Y;
        this.BackColor = ColorDown;
      }
    }

    /// <summary>
    /// True only when the point is inside the form's width and strictly below the tree's bottom and
    /// above the list's top. With the designer layout the tree ends at 22 + 132 = 154 and the list
    /// starts at 160, so y values 155 to 159 qualify.
    /// </summary>
    private bool isBetween(MouseEventArgs e)
    {
      if (e.X > 0 && e.X < this.Width)
        if (e.Y > (this.tvExplorer.Height + this.tvExplorer.Location.Y))
          if (e.Y < this.lvFiles.Location.Y)
            return true;
      return false;
    }

    private void menuExit_Click(object sender, System.EventArgs e)
    {
      // Goes through OnClosing, so while a listing runs the first attempt only stops the worker
      // and a second attempt closes.
      this.Close();
    }

    private void menuAbout_Click(object sender, System.EventArgs e)
    {
      //About cymeDex
      reg_test.register r = new reg_test.register("cymeDex", "EX1");  // register application and open dialog form
      // Shown modally, then disposed at once, since a modal dialog is not disposed when it closes.
      r.ShowDialog();
      r.Dispose();

    }

    private void menuDelete_Click(object sender, System.EventArgs e)
    {
      //Delete
      DeleteFileOrFolder();
    }

    private void menuProperties_Click(object sender, System.EventArgs e)
    {
      //Properties
      showProperties();
    }

    private void menuRefresh_Click(object sender, System.EventArgs e)
    {
      //Refresh
      RefreshItems(tvExplorer.SelectedNode);
    }

    private void menuSearch_Click(object sender, System.EventArgs e)
    {
      //Search...
      FindFrm findFrm = new FindFrm();
      // Modal search dialog. The main form waits until it closes.
      findFrm.ShowDialog();
      findFrm.Dispose();
    }

    private void menuLanguages_Click(object sender, System.EventArgs e)
    {
      // Path of the Languages folder beside the executable. The Replace collapses the doubled
      // backslash that appears when the executable sits at the root.
      string callerDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Languages\\";
      callerDir = callerDir.Replace("\\\\", "\\");
      Lang l = new Lang(callerDir);
      l.ShowDialog();
      l.Dispose();
      // Reloads every form text after the dialog, so a language picked there shows at once.
      ChangeLanguages();
    }
    //  Main and  User Controls
    #endregion

    #region Menu
    private void menuNewFolder_Click(object sender, System.EventArgs e)
    {
      //New Folder
      newFolder();
    }

    private void menuByName_Click(object sender, System.EventArgs e)
    {
      //by Name
      sortByName();
    }

    private void menuBySize_Click(object sender, System.EventArgs e)
    {
      //by Size
      sortBySize();
    }

    private void menuByType_Click(object sender, System.EventArgs e)
    {
      sortByType();
    }

    private void menuByDate_Click(object sender, EventArgs e)
    {
      //by Date
      sortByDate();
    }

    private void menuList_Click(object sender, EventArgs e)
    {
      //View->List
      lvFiles.View = View.List;
    }

    private void menuDetails_Click(object sender, EventArgs e)
    {
      //View->Details
      lvFiles.View = View.Details;
    }

    private void menuLargeIcons_Click(object sender, EventArgs e)
    {
      //View->Large Icons
      lvFiles.View = View.LargeIcon;
      // The designer points LargeImageList at the 16-pixel list. This line swaps in the 32-pixel
      // list, which AddImageToImageList fills in step with the small one, so image indexes still
      // match.
      lvFiles.LargeImageList = ilLargeIcons;
      lvFiles.Invalidate();
    }

    private void menuSmallIcons_Click(object sender, EventArgs e)
    {
      //View->Small Icons
      lvFiles.View = View.SmallIcon;
    }

    private void menuItem28_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Keeps the selected node before the dialog so RefreshItems can relist from it afterwards,
    /// which applies any changed filters in Globals.
    /// </summary>
    private void menuOptions_Click(object sender, EventArgs e)
    {
      //Options
      TreeNode tn = this.tvExplorer.SelectedNode;
      OptionsFrm frm = new OptionsFrm();
      frm.ShowDialog();
      frm.Dispose();
      RefreshItems(tn);
    }

    private void menuCopy_Click(object sender, System.EventArgs e)
    {
      //Copy
      CopyFile();
    }

    private void menuCut_Click(object sender, System.EventArgs e)
    {
      //Cut
      CutFileOrFolder();
    }

    private void menuPaste_Click(object sender, System.EventArgs e)
    {
      //Paste
      PasteFileOrFolder();
    }

    private void contextNewFolder_Click(object sender, System.EventArgs e)
    {
      newFolder();
    }

    /// <summary>
    /// The context menu handlers wrap the shared operations so that any exception shows a message
    /// titled with the action instead of escaping the event.
    /// </summary>
    private void contextCut_Click(object sender, System.EventArgs e)
    {
      //Cut
      try
      {
        CutFileOrFolder();
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "ContextMenu CUT");
      }
    }

    private void contextPaste_Click(object sender, System.EventArgs e)
    {
      //Paste
      try
      {
        PasteFileOrFolder();
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "ContextMenu Paste");
      }
    }

    private void menuItem37_Click(object sender, EventArgs e)
    {
      //Context Menu-> Open
      string PathToFile = tvExplorer.SelectedNode.FullPath.Replace("\\\\", "\\");
      try
      {
        try
        {
          PathToFile = PathToFile + "\\" + this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text;
        }
        catch { }
        PathToFile = PathToFile.Replace("\\\\", "\\");
        System.IO.File.Open(PathToFile, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
      }
      catch (System.Exception exp)
      {
        MessageBox.Show(exp.Message);
      }
    }

    private void contextCopy_Click(object sender, System.EventArgs e)
    {
      //Context Menu->Copy
      try
      {
        CopyFile();
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "ContextMenu Copy");
      }
    }

    private void contextDelete_Click(object sender, System.EventArgs e)
    {
      //Context Menu->Delete
      try
      {
        DeleteFileOrFolder();
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "ContextMenu Delete");
      }
    }

    private void contextProperties_Click(object sender, System.EventArgs e)
    {
      //Context Menu->Properties...
      try
      {
        showProperties();
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "ContextMenu Delete");
      }
    }

    private void contextOpen_Click(object sender, System.EventArgs e)
    {
      //Context Menu->Open
      try
      {
        // Combines the tree folder and the focused list item's name. Without a focused item
        // FocusedItem is null, this line throws, and the catch shows the message. Process.Start
        // then opens the file with its associated program.
        string PathToFile = tvExplorer.SelectedNode.FullPath + "\\" + this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text;
        PathToFile = PathToFile.Replace("\\\\", "\\");
        Process.Start(PathToFile);
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.MessageBox.Show(exp.Message, "menuItem37_Click_1 -> Process.Start()");
      }
    }

    private void contextRename_Click(object sender, System.EventArgs e)
    {
      //Context Menu->Rename
      try
      {
        Rename();
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "ContextMenu Rename");
      }
    }

    /// <summary>
    /// Creates a folder named by txtDir inside the selected tree folder, then closes the panel and
    /// relists. An empty or all-space name returns quietly with the panel still open, and a name
    /// with forbidden characters gets isNameCorrect's message.
    /// </summary>
    private void butCreateDir_Click(object sender, System.EventArgs e)
    {
      // Create New Directory butCreateDir_Click
      try
      {
        if (txtDir.Text.Replace(" ", "").Length == 0 || !isNameCorrect(this.txtDir.Text))
          return;

        string tnSelected = "";
        // Strips leading spaces by finding the first prefix that contains a non-space character
        // and keeping the text from that character on. Example: for "  new" the prefixes " " and "
        // " are blank, then "  n" is not at i = 3, so Substring(2, 3) leaves "new". Trailing
        // spaces are kept.
        for (int i = 1; i < txtDir.Text.Length; i++)
        {
          if (txtDir.Text.Substring(0, i).Replace(" ", "") == string.Empty)
          {
            continue;
          }
          else
          {
            txtDir.Text = txtDir.Text.Substring(i - 1, txtDir.Text.Length + 1 - i);
            break;
          }
        }
        // The root's FullPath is "\" and is used as it is. For a child, FullPath starts with the
        // doubled separator ("\\Docs"), so removing one character and adding a separator gives
        // "\Docs\", and the new path becomes "\Docs\new".
        if (tvExplorer.SelectedNode.FullPath.Length <= 1)
          tnSelected = tvExplorer.SelectedNode.FullPath;
        else
          tnSelected = tvExplorer.SelectedNode.FullPath.Remove(0, 1) + "\\";
        if (Directory.Exists(tnSelected + this.txtDir.Text))
        {
          MessageBox.Show(strMess3, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
          return;
        }

        Directory.CreateDirectory(tnSelected + this.txtDir.Text);
        txtDir.Text = "";
        // Rebuilds the selected node's children so the new folder appears in the tree before the
        // panel closes.
        addNode(tvExplorer.SelectedNode);
        tvExplorer.SelectedNode.Expand();
        this.panNewFolder.Visible = false;
        this.lvFiles.Enabled = true;
        this.tvExplorer.Enabled = true;
        this.toolBar1.Enabled = true;
        // RefreshItems on a non-root node selects that node's parent, so the view moves up one
        // level after the folder is created.
        RefreshItems(tvExplorer.SelectedNode);
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "butCreateDir_Click");
      }
    }

    /// <summary>
    /// Closes the panel and re-enables the controls newFolder disabled. The typed text stays in
    /// txtDir for the next time.
    /// </summary>
    private void butDirCancel_Click(object sender, System.EventArgs e)
    {
      // Cancel  dirCancel_Click
      this.panNewFolder.Visible = false;
      this.lvFiles.Enabled = true;
      this.tvExplorer.Enabled = true;
      this.toolBar1.Enabled = true;
    }

    /// <summary>
    /// Makes the panel behave like a dialog: the list, the tree and the toolbar stay disabled until
    /// OK succeeds or Cancel is pressed.
    /// </summary>
    private void newFolder()
    {
      // New Folder newFolder
      this.panNewFolder.BringToFront();
      this.panNewFolder.Visible = true;
      this.lvFiles.Enabled = false;
      this.tvExplorer.Enabled = false;
      this.toolBar1.Enabled = false;
    }

    /// <summary>
    /// Buttons are told apart by the ImageIndex the designer gave them: 0 Back, 1 Up, 2 New Folder
    /// and 5 Delete. Any exception is swallowed so a toolbar click never shows an error.
    /// </summary>
    private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
    {
      // Toolbar buttons toolBar1_ButtonClick
      try
      {
        switch (e.Button.ImageIndex)
        {
          case 0:
            this.tvExplorer.Focus();
            try
            {
              // Reading Parent.Index throws at the root, where Parent is null. The catch then
              // selects the root, so Back and Up on the root just reselect it.
              int i = this.tvExplorer.SelectedNode.Parent.Index;
              tvExplorer.SelectedNode = tnArray.GetPreviousNode();
            }
            catch { tvExplorer.SelectedNode = tvExplorer.Nodes[0]; }
            break;
          case 1:
            this.tvExplorer.Focus();
            try
            {
              int i = this.tvExplorer.SelectedNode.Parent.Index;
              // Selecting the parent raises AfterSelect, which lists that folder and records it in
              // the history.
              tvExplorer.SelectedNode = tvExplorer.SelectedNode.Parent;
            }
            catch { tvExplorer.SelectedNode = tvExplorer.Nodes[0]; }
            break;
          case 2:
            this.newFolder();
            break;
          case 5:
            DeleteFileOrFolder();
            break;
          case 6:
            break;
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Returns false, with a message, when any direct entry of the folder carries the System
    /// attribute. Only the first level is examined, not the folder itself or deeper subfolders. Any
    /// error, such as an unreadable folder, also shows a message and returns false, so the delete
    /// is refused.
    /// </summary>
    private bool deleteableFolder(string path)
    {
      //this function will not allow to delete system folders
      try
      {
        DirectoryInfo d = new DirectoryInfo(path);
        System.IO.FileSystemInfo[] d_files = d.GetFileSystemInfos();
        foreach (System.IO.FileSystemInfo fi in d_files)
        {
          // Masks out the System flag so that entries with other flags set beside it are caught as
          // well.
          if ((fi.Attributes & System.IO.FileAttributes.System) == System.IO.FileAttributes.System)   // Check if directory's attribute are System
          {
            MessageBox.Show(strMess4, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            return false;  //system folder can not be deleted!
          }
          else if (fi.Attributes.ToString() == "4")
          {
            MessageBox.Show(strMess5, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            return false;
          }
        }
        return true;  // We are safe, there is no file with system attribute
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message);
        return false;  //something is wrong let's not allow to delete this folder
      }
    }

    private void tvExplorer_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
    {
      afterSelect();
    }

    /// <summary>
    /// Keeps the tree, the location box, the history and the list in step with the selection.
    /// Children are rebuilt first so the tree matches the disk, and only then is the listing
    /// started.
    /// </summary>
    private void afterSelect()
    {
      try
      {
        string selectedNode = tvExplorer.SelectedNode.FullPath;
        addNode(tvExplorer.SelectedNode);
        this.tbLocation.Text = getFormatedPath(tvExplorer.SelectedNode.FullPath);
        tnArray.AddNewNode(tvExplorer.SelectedNode);
        DoThreading();
      }
      catch (Exception exp)
      {
        MessageBox.Show("Error: " + exp.Message, "afterSelect()");
      }
    }

    /// <summary>
    /// Shortens long paths for the location box. Beyond 35 characters it keeps "\...~" followed by
    /// the last 30 characters; for example, a 40-character path becomes a 35-character string. On
    /// error it returns the input unchanged.
    /// </summary>
    private string getFormatedPath(string FullPath)
    {
      string cleanPath = FullPath;
      try
      {
        if (FullPath.Length > 35)
          cleanPath = "\\...~" + cleanPath.Substring(cleanPath.Length - 30, 30);
        return cleanPath.Replace("\\\\", "\\");
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "getFormatedPath");
        return cleanPath;
      }
    }

    /// <summary>
    /// Adds a top-level node with the given text and then fills the first top-level node with the
    /// folder's subdirectories. It always fills Nodes[0], so it suits only the single root added in
    /// MainFrm_Load.
    /// </summary>
    private void addNode(string Path)
    {
      try
      {
        DirectoryInfo di = new DirectoryInfo(Path);
        tvExplorer.Nodes.Add(Path);
        tvExplorer.Nodes[0].Nodes.Clear();
        foreach (System.IO.DirectoryInfo s in di.GetDirectories())
          tvExplorer.Nodes[0].Nodes.Add(s.ToString());
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "addNode(TreeNode node, string Path)");
      }
    }

    /// <summary>
    /// Rebuilds the children of node from disk, sorted by name. Child nodes of folders that still
    /// exist are kept, so the nodes that the history holds stay in the tree.
    /// </summary>
    private void addNode(TreeNode node)
    {
      try
      {
        // The root is "\" and FullPath joins with "\", so a child "Docs" has FullPath "\\Docs".
        // Collapsing the doubled separator gives the real path "\Docs". This pattern repeats
        // wherever FullPath becomes a file path.
        string Path = node.FullPath.Replace("\\\\", "\\");
        DirectoryInfo di = new DirectoryInfo(Path);
        // Existing children are keyed by their text, so a folder that is still on disk gets its
        // old node back with its own children and expanded state.
        Hashtable kept = new Hashtable();
        foreach (TreeNode child in node.Nodes)
          kept[child.Text] = child;
        node.Nodes.Clear();
        string[] si = new string[di.GetDirectories().Length];

        int i = 0;
        foreach (System.IO.DirectoryInfo s in di.GetDirectories())
        {
          si[i] = s.Name;
          i++;
        }
        // Sorting the names sets the order in which the child nodes are added under the node.
        Array.Sort(si);
        foreach (string s in si)
          node.Nodes.Add(kept.Contains(s) ? (TreeNode)kept[s] : new TreeNode(s));
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "addNode(TreeNode node)");
      }
    }

    /// <summary>
    /// Filters a file by the Globals options, in order. Hidden files drop out unless viewHidden is
    /// set. Files ending in .dll, .cpl, .drv or .htp drop out unless viewSystem is set. Under
    /// viewOnly, a file passes only with an extension from ExtensionsArr or, when viewOnlySelection
    /// is also set, myExtension. Otherwise viewOnlySelection alone allows only myExtension.
    /// Comparisons ignore case and include the dot, as FileInfo.Extension does. On error the file
    /// is shown.
    /// </summary>
    private bool isFileVisible(System.IO.FileInfo fi)
    {
      try
      {
        if (!Globals.viewHidden && (fi.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden) //means there is H attribute
        {
          return false;
        }

        if (!Globals.viewSystem)
          if (fi.Extension.ToLower() == ".dll" || fi.Extension.ToLower() == ".cpl" || fi.Extension.ToLower() == ".drv" || fi.Extension.ToLower() == ".htp")
          {
            return false;
          }

        if (Globals.viewOnly)//if it is set to show only "View only" file types
        {
          foreach (string extension in Globals.ExtensionsArr)
            if (fi.Extension.ToLower() == extension.ToLower())
              return true;
          if (Globals.viewOnlySelection)
            if (fi.Extension.ToLower() == Globals.myExtension.ToLower()) return true;
          return false;
        }
        else
          if (Globals.viewOnlySelection)//show only "selected" file type
          if (fi.Extension.ToLower() != Globals.myExtension.ToLower())
            return false;
        return true;
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "isFileVisible");
        return true;
      }
    }

    /// <summary>
    /// The try only checks that a list item is focused. With none, or with none selected, nothing
    /// happens.
    /// </summary>
    private void lvFiles_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      try
      {
        // Here the event also comes when the chosen item is removed, with the focus left on
        // another item that nobody chose.
        if (this.lvFiles.SelectedItems.Count == 0)
          return;
        string PathToFile = this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text;
        string FullPathToFile = tvExplorer.SelectedNode.FullPath + "\\" + this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text;
        FullPathToFile = FullPathToFile.Replace("\\\\", "\\");
      }
      catch
      {
        return;
      }
      // Choosing an item opens it right away: folders are entered and files are started.
      lvFilesSelectItem();
    }

    /// <summary>
    /// Opens the focused list item. When its attributes are exactly Directory it enters the folder
    /// through openDirectory. Otherwise a tree child with the same name is selected and expanded,
    /// which also catches folders with extra attributes. Only when neither matches is the path
    /// passed to Process.Start.
    /// </summary>
    private void lvFilesSelectItem()
    {
      try
      {

        string PathToFile = tvExplorer.SelectedNode.FullPath + "\\" + this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text;
        PathToFile = PathToFile.Replace("\\\\", "\\");
        System.IO.FileInfo fi = new System.IO.FileInfo(PathToFile);
        if (fi.Attributes == FileAttributes.Directory)
        {
          openDirectory(this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text);
          return;
        }
        foreach (TreeNode tn in tvExplorer.SelectedNode.Nodes)
          if (tn.Text == this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text)
          {
            this.tvExplorer.SelectedNode = tn;
            tvExplorer.SelectedNode.Expand();
            return;
          }
        Process.Start(PathToFile);
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.MessageBox.Show(exp.Message, "lvFilesSelectItem");
      }
    }

    /// <summary>
    /// Expands the current node so its children exist, then selects the child named dirName. That
    /// raises AfterSelect and lists the folder. With no matching child nothing changes.
    /// </summary>
    private void openDirectory(string dirName)
    {
      try
      {
        tvExplorer.SelectedNode.Expand();
        foreach (TreeNode tn in tvExplorer.SelectedNode.Nodes)
          if (tn.Text == dirName)
          {
            this.tvExplorer.SelectedNode = tn;
            tvExplorer.SelectedNode.Expand();
            return;
          }
      }
      catch (Exception exp)
      {
        MessageBox.Show(dirName + " - " + exp.Message, "openDirectory()");
      }
    }

    /// <summary>
    /// The four sort methods share one shape: a SorterLV over the list, a column index (0 name, 1
    /// size, 2 date, 3 type) and that column's direction flag, which is flipped after the sort.
    /// BeginUpdate and EndUpdate hold repainting back until the reordered list is complete.
    /// </summary>
    private void sortByName()
    {
      SorterLV Sorter = null;
      try
      {
        Sorter = new SorterLV(lvFiles, Folder);
        lvFiles.BeginUpdate();
        Sorter.GetSortedListView(0, ascendingName, tvExplorer.SelectedNode.FullPath);
        ascendingName = !ascendingName;
        lvFiles.EndUpdate();
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.MessageBox.Show(exp.Message, "sortByName()");
      }
    }

    private void sortBySize()
    {
      //sort by size
      SorterLV Sorter = null;
      try
      {
        Sorter = new SorterLV(lvFiles, Folder);
        lvFiles.BeginUpdate();
        Sorter.GetSortedListView(1, ascendingSize, tvExplorer.SelectedNode.FullPath);
        ascendingSize = !ascendingSize;
        lvFiles.EndUpdate();
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        System.Windows.Forms.MessageBox.Show(exp.Message, "sortBySize()");
      }
    }

    private void sortByDate()
    {
      //sort by Date
      SorterLV Sorter = null;
      try
      {
        Sorter = new SorterLV(lvFiles, Folder);
        lvFiles.BeginUpdate();
        Sorter.GetSortedListView(2, ascendingDate, tvExplorer.SelectedNode.FullPath);
        ascendingDate = !ascendingDate;
        lvFiles.EndUpdate();
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        System.Windows.Forms.MessageBox.Show(exp.Message, "sortBySize()");
      }
    }

    private void sortByType()
    {
      SorterLV Sorter = null;
      try
      {
        Sorter = new SorterLV(lvFiles, Folder);
        lvFiles.BeginUpdate();
        Sorter.GetSortedListView(3, ascendingType, tvExplorer.SelectedNode.FullPath);
        ascendingType = !ascendingType;
        lvFiles.EndUpdate();
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.MessageBox.Show(exp.Message, "sortByName()");
      }
    }

    private void CutFileOrFolder()
    {
      try
      {
        // Takes the item first, so that the check below looks at what is being cut.
        CopyFile();
        // Only these exact two paths are refused. When the cut is refused, CopyFile has already
        // stored the path as a plain copy, and Paste refuses the same paths.
        if (pathToFileOrFolderToCopy == "\\Windows" || pathToFileOrFolderToCopy == "\\Storage Card")
        {
          MessageBox.Show(strMess4, "Info", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
          System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
          return;
        }
        // Set after CopyFile, which clears it for a plain copy, so that the next paste deletes the
        // source once the copy has succeeded.
        CutFlag = true;
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.MessageBox.Show(exp.Message, "CutFileOrFolder");
      }
    }

    /// <summary>
    /// Stores the path to paste and enables both Paste items. With no focused list item the inner
    /// catch leaves the selected tree folder itself as the source.
    /// </summary>
    private void CopyFile()
    {
      // Copy
      try
      {
        string PathToFile = tvExplorer.SelectedNode.FullPath.Replace("\\\\", "\\");
        try
        {
          PathToFile = PathToFile + "\\" + this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text;
        }
        catch { }
        PathToFile = PathToFile.Replace("\\\\", "\\");
        // A new source is a plain copy until Cut marks it.
        pathToFileOrFolderToCopy = PathToFile;
        CutFlag = false;
        contextPaste.Enabled = true;
        menuPaste.Enabled = true;
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.MessageBox.Show(exp.Message, "CopyFile");
      }
    }

    /// <summary>
    /// Copies the stored source into the selected tree folder under its own name, asking first when
    /// a same-named entry is there. After a cut it deletes the source and disables Paste. The wait
    /// cursor is reset before every return, and any exception is reported under "PasteFile".
    /// </summary>
    private void PasteFileOrFolder()
    {
      // Paste
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      try
      {
        if (pathToFileOrFolderToCopy == "\\Windows" || pathToFileOrFolderToCopy == "\\Storage Card")
        {
          MessageBox.Show(strMess4, "Info", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
          System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
          return;
        }

        // Example: source "\Docs\a.txt" with the tree on "Temp", whose FullPath is "\\Temp", gives
        // the destination "\Temp\a.txt".
        string PathToFile = tvExplorer.SelectedNode.FullPath.Replace("\\\\", "\\");
        System.IO.FileInfo fi = new System.IO.FileInfo(pathToFileOrFolderToCopy);
        DirectoryInfo di = new DirectoryInfo(PathToFile);
        string destination = PathToFile + "\\" + fi.Name;
        destination = destination.Replace("\\\\", "\\");
        // fi may point at a folder. Whether that folder exists picks the file or the folder branch,
        // whatever other attributes it has, and fi.Name gives the new name in both.
        if (!Directory.Exists(pathToFileOrFolderToCopy))
        {
          // Looks for a file with the source's name among the target folder's files. Answering No
          // ends the paste and leaves CutFlag as it was.
          foreach (System.IO.FileInfo fi2 in di.GetFiles())
            if (fi.Name == fi2.Name)
            {
              if (DialogResult.Yes != MessageBox.Show(strMess6, "Info", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
              {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return;
              }
              // The overwrite flag is true because the user has just agreed to replace the
              // existing file.
              System.IO.File.Copy(pathToFileOrFolderToCopy, destination, true);
              if (CutFlag)
              {
                CutFlag = false;
                try
                {
                  // Deleting the source only after the copy means a failed copy never loses it. If
                  // the delete fails, strMess7 says the copy stands. CutFlag is already cleared,
                  // so a later paste only copies.
                  File.Delete(pathToFileOrFolderToCopy);
                  contextPaste.Enabled = false;
                  menuPaste.Enabled = false;
                }
                catch
                {
                  MessageBox.Show(strMess7, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
              }
              RefreshItems(tvExplorer.SelectedNode);
              System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
              return;
            }
          // No name clash: the same copy, optional delete and refresh as above, without asking.
          System.IO.File.Copy(pathToFileOrFolderToCopy, destination, true);
          if (CutFlag)
          {
            CutFlag = false;
            try
            {
              File.Delete(pathToFileOrFolderToCopy);
              contextPaste.Enabled = false;
              menuPaste.Enabled = false;
            }
            catch
            {
              MessageBox.Show(strMess7, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
          }
          RefreshItems(tvExplorer.SelectedNode);
          System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
          return;
        }
        else
        {
          DirectoryInfo dirDeleter = new DirectoryInfo(pathToFileOrFolderToCopy);

          // Refuses to paste a folder into itself or into one of its own subfolders.
          if (!canPasteDir(destination, pathToFileOrFolderToCopy))
          {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            MessageBox.Show(strMess16, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            return;
          }
          // A same-named folder in the target is overwritten only after confirmation. Answering No
          // also drops a pending cut, so a later paste only copies.
          foreach (System.IO.DirectoryInfo di2 in di.GetDirectories())
            if (fi.Name == di2.Name)
            {
              if (DialogResult.Yes != MessageBox.Show(strMess8, "Info", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
              {
                if (CutFlag)
                  CutFlag = false;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return;
              }
              // Copying into an existing folder merges the two. Same-named files are replaced, and
              // files found only in the target stay.
              copyDirectory(pathToFileOrFolderToCopy, destination);
              if (CutFlag)
              {
                CutFlag = false;
                try
                {
                  // Recursive delete of the source tree, which runs only after copyDirectory has
                  // returned without throwing.
                  Directory.Delete(pathToFileOrFolderToCopy, true);
                  contextPaste.Enabled = false;
                  menuPaste.Enabled = false;
                }
                catch
                {
                  MessageBox.Show(strMess9, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
              }
              tvExplorer.SelectedNode.Nodes.Add(fi.Name);
              RefreshItems(tvExplorer.SelectedNode);
              System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
              return;
            }
          copyDirectory(pathToFileOrFolderToCopy, destination);
          if (CutFlag)
          {
            CutFlag = false;
            try
            {
              Directory.Delete(pathToFileOrFolderToCopy, true);
              contextPaste.Enabled = false;
              menuPaste.Enabled = false;
            }
            catch
            {
              MessageBox.Show(strMess9, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
          }
          tvExplorer.SelectedNode.Nodes.Add(fi.Name);
          RefreshItems(tvExplorer.SelectedNode);
          System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        System.Windows.Forms.MessageBox.Show(exp.Message, "PasteFile");
      }
    }

    /// <summary>
    /// Copies src into dst recursively. Example: src "\A", dst "\B\A": dst becomes "\B\A\" and is
    /// created if missing, a file "\A\x.txt" goes to "\B\A\x.txt", and a subfolder "\A\S" recurses
    /// into "\B\A\S". Existing files are overwritten.
    /// </summary>
    private void copyDirectory(string src, string dst)
    {
      // The trailing separator lets each child name be appended directly. An empty dst throws
      // here, and the caller's catch reports it.
      if (dst[dst.Length - 1] != Path.DirectorySeparatorChar)
        dst += Path.DirectorySeparatorChar;
      if (!Directory.Exists(dst)) Directory.CreateDirectory(dst);
      string[] fileSystemEntries = Directory.GetFileSystemEntries(src);
      foreach (string str in fileSystemEntries)
      {
        if (Directory.Exists(str))
          copyDirectory(str, dst + Path.GetFileName(str));
        else
          File.Copy(str, dst + Path.GetFileName(str), true);
      }
    }

    /// <summary>
    /// Walks up from the parent of targetDir and returns false when one of those parents equals
    /// sourceDir. It returns true once a parent does not exist or is shorter than sourceDir.
    /// Example: for target "\A\B\C" and source "\A", "\A\B" differs, then "\A" matches, so the
    /// result is false. sourceDir is compared in the full form that FileInfo gives the parents. Any
    /// error also returns false.
    /// </summary>
    private bool canPasteDir(string targetDir, string sourceDir)
    {
      try
      {
        // Converts sourceDir to its full form so that the plain string comparisons below match the
        // way DirectoryInfo names the parents.
        sourceDir = new DirectoryInfo(sourceDir).FullName;
        // Treating the target as a file makes fi.Directory its parent folder, so each call goes up
        // one level.
        System.IO.FileInfo fi = new System.IO.FileInfo(targetDir);
        if (!fi.Directory.Exists)
          return true;
        if (fi.Directory.FullName.Length < sourceDir.Length)
          return true;
        if (fi.Directory.FullName == sourceDir)
          return false;
        return canPasteDir(fi.Directory.FullName, sourceDir);
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message);
        return false;
      }
    }
    
    /// <summary>
    /// Deletes the focused list item or, when none is focused, the selected tree folder. Files are
    /// confirmed and then deleted. Folders must pass deleteableFolder, are confirmed and then
    /// deleted with all their contents. Any failure shows strMess12.
    /// </summary>
    private void DeleteFileOrFolder()
    {
      try
      {
        string PathToFile = tvExplorer.SelectedNode.FullPath.Replace("\\\\", "\\");
        try
        {
          PathToFile = PathToFile + "\\" + this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text;
        }
        catch { }
        PathToFile = PathToFile.Replace("\\\\", "\\");
        System.IO.FileInfo fi = new System.IO.FileInfo(PathToFile);
        // Anything that does not exist as a folder goes through the file branch. A missing path
        // then fails at File.Delete or earlier and ends in the strMess12 message.
        if (!Directory.Exists(PathToFile))
        {
          // Button2, Cancel, is the default, so pressing Enter does not delete.
          if (DialogResult.OK != MessageBox.Show(strMess10.Replace("##", this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text), "Info", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            return;

          File.Delete(PathToFile);

          try
          {
            // Removing the row directly avoids relisting the folder. If that fails, for example
            // because the focus moved, RefreshItems relists instead.
            this.lvFiles.Items.Remove(this.lvFiles.Items[this.lvFiles.FocusedItem.Index]);
          }
          catch
          {
            RefreshItems(tvExplorer.SelectedNode);
          }
          return;
        }
        else
        {
          // The system-file check runs before the question, so a refused folder is never offered
          // for deletion.
          if (!deleteableFolder(PathToFile))
            return;


          if (DialogResult.OK != MessageBox.Show(strMess11.Replace("##", fi.Name), "Question", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            return;
          Directory.Delete(PathToFile, true);
          // Selects the parent of the tree's current folder, which relists through afterSelect.
          // When the deleted folder was a list item, this moves one level above the folder that
          // held it.
          tvExplorer.SelectedNode = tvExplorer.SelectedNode.Parent;
        }
      }
      catch
      {
        MessageBox.Show(strMess12, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        return;
      }
    }

    /// <summary>
    /// Column indexes follow the order CustomInit added the headers. Any other index does nothing.
    /// </summary>
    private void lvFiles_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      switch (e.Column)
      {
        case 0:
          sortByName();
          break;
        case 1:
          sortBySize();
          break;
        case 2:
          sortByDate();
          break;
        case 3:
          sortByType();
          break;
      }
    }

    /// <summary>
    /// Shows PropertiesFrm for the selected tree folder when the tree has focus, otherwise for the
    /// focused list item. With no focused item it returns without a message.
    /// </summary>
    private void showProperties()
    {
      //Properties
      try
      {
        string PathToFile = String.Empty;
        if (tvExplorer.Focused)
          PathToFile = tvExplorer.SelectedNode.FullPath;
        else
        {
          try
          {
            PathToFile = tvExplorer.SelectedNode.FullPath + "\\" + this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text;
          }
          catch { return; }
        }
        PathToFile = PathToFile.Replace("\\\\", "\\");
        PropertiesFrm frmProperties = new PropertiesFrm(PathToFile);
        frmProperties.ShowDialog();
        frmProperties.Dispose();
      }
      catch (System.Exception exp)
      {
        System.Windows.Forms.MessageBox.Show(exp.Message, "showProperties()");
      }
    }

    /// <summary>
    /// For a node with a parent it selects the parent, which relists through AfterSelect, and
    /// rebuilds the parent's children, so the view moves up one level. For the root, reading
    /// Parent.Index throws, and the catch path rebuilds the root's children, clears the list and
    /// starts a fresh listing.
    /// </summary>
    private void RefreshItems(TreeNode tn)
    {
      try
      {
        try
        {
          int i = tn.Parent.Index;
          this.tvExplorer.SelectedNode = tn.Parent;
          addNode(tvExplorer.SelectedNode);
          return;
        }
        catch
        {
          addNode(tvExplorer.SelectedNode);
        }

        this.lvFiles.Items.Clear();
        this.DoThreading();
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "RefreshItems");
      }
    }

    /// <summary>
    /// Opens the rename panel with the name of the focused list item, or of the selected tree
    /// folder when no item is focused. The target path is kept in pathToFileOrFolderToRename, apart
    /// from the paste source that Copy and Cut keep.
    /// </summary>
    private void Rename()
    {
      try
      {
        this.panRename.Visible = true;
        this.lvFiles.Enabled = false;
        this.tvExplorer.Enabled = false;
        string PathToFile = tvExplorer.SelectedNode.FullPath.Replace("\\\\", "\\");
        try
        {
          PathToFile = PathToFile + "\\" + this.lvFiles.Items[this.lvFiles.FocusedItem.Index].Text;
        }
        catch { }
        PathToFile = PathToFile.Replace("\\\\", "\\");
        System.IO.FileInfo fi1 = new System.IO.FileInfo(PathToFile);
        // FileInfo.Name gives the last path segment for folders as well as files, so the box
        // starts with the current name.
        tbRename.Text = fi1.Name;
        pathToFileOrFolderToRename = PathToFile;
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "Rename");
      }
    }

    /// <summary>
    /// Returns false, after showing strMess13, at the first character that is one of \ / " : ? *
    /// &lt; &gt; |. Matching characters break out of the switch to the message, while the default
    /// continue goes on to the next character. Example: "a:b" passes 'a' and stops at ':'. An empty
    /// string returns true.
    /// </summary>
    private bool isNameCorrect(string folderName)
    {
      try
      {
        foreach (char word in folderName.ToCharArray())
        {
          switch (word)
          {
            case '\\': break;
            case '/': break;
            case '\"': break;
            case ':': break;
            case '?': break;
            case '*': break;
            case '<': break;
            case '>': break;
            case '|': break;
            default:
              continue;
          }
          MessageBox.Show(strMess13);
          return false;
        }
        return true;
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "isNameCorrect");
        return false;
      }
    }

    /// <summary>
    /// Applies the name typed in the rename panel. An unchanged name, a name with forbidden
    /// characters, or a target of exactly "\Windows" or "\Storage Card" just closes the panel.
    /// Otherwise the entry is moved to the new name in the same folder, and failures show strMess14
    /// or strMess15.
    /// </summary>
    private void butRenOK_Click(object sender, System.EventArgs e)
    {
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      try
      {
        System.IO.FileInfo fi1 = new System.IO.FileInfo(pathToFileOrFolderToRename);
        if (tbRename.Text == fi1.Name || !isNameCorrect(this.tbRename.Text)
          || pathToFileOrFolderToRename == "\\Windows" || pathToFileOrFolderToRename == "\\Storage Card")
        {
          System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
          this.panRename.Visible = false;
          this.lvFiles.Enabled = true;
          this.tvExplorer.Enabled = true;
          return;
        }
        // Example: renaming "\Docs\a.txt" to "b.txt" gives "\Docs\b.txt". Collapsing handles a
        // root-level entry, whose DirectoryName is "\".
        string pathToFile = fi1.DirectoryName + "\\" + tbRename.Text;
        pathToFile = pathToFile.Replace("\\\\", "\\");

        // Directory.Exists picks the folder branch. Anything else is treated as a file and moved
        // with File.Move.
        if (!Directory.Exists(pathToFileOrFolderToRename))
        {
          try
          {
            System.IO.File.Move(pathToFileOrFolderToRename, pathToFile);
          }
          catch
          {
            MessageBox.Show(strMess14, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            this.panRename.Visible = false;
            this.lvFiles.Enabled = true;
            this.tvExplorer.Enabled = true;
            RefreshItems(tvExplorer.SelectedNode);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            return;
          }
        }
        else
        {
          try
          {
            System.IO.Directory.Move(pathToFileOrFolderToRename, pathToFile);
          }
          catch
          {
            MessageBox.Show(strMess15, "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            this.panRename.Visible = false;
            this.lvFiles.Enabled = true;
            this.tvExplorer.Enabled = true;
            RefreshItems(tvExplorer.SelectedNode);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            return;
          }
        }

        this.panRename.Visible = false;
        this.lvFiles.Enabled = true;
        this.tvExplorer.Enabled = true;
        // RefreshItems moves the selection up to the parent of a non-root node, so the renamed
        // entry is seen from one level higher.
        RefreshItems(tvExplorer.SelectedNode);
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

      }
      catch (Exception exp)
      {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        MessageBox.Show(exp.Message, "butRenOK_Click");
      }
    }

    private void butRenCancel_Click(object sender, System.EventArgs e)
    {
      this.panRename.Visible = false;
      this.lvFiles.Enabled = true;
      this.tvExplorer.Enabled = true;
    }

    /// <summary>
    /// Each string is looked up as "MainFrm-" plus the field or control name; the menu items and
    /// labNewName keep the keys that the language tables give them (menuItem1 for the File menu,
    /// and so on).
    /// </summary>
    private void ChangeLanguages()
    {
      string LangDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Languages\\";
      LangDir = LangDir.Replace("\\\\", "\\");
      // Each call reads one string from the language tables in the Languages folder beside the
      // executable.
      Languages l = new Languages(LangDir);
      string left = "MainFrm-";
      strColName = l.GetFromStringTable(left + "strColName");
      strColType = l.GetFromStringTable(left + "strColType");
      strColSize = l.GetFromStringTable(left + "strColSize");
      strColModified = l.GetFromStringTable(left + "strColModified");
      lvFiles.Columns[0].Text = strColName;
      lvFiles.Columns[1].Text = strColSize;
      lvFiles.Columns[2].Text = strColModified;
      lvFiles.Columns[3].Text = strColType;
      // The constructor calls ChangeLanguages before MainFrm_Load, so readConfigFile already shows
      // the language table's strMess1 and strMess2 rather than the defaults.
      strMess1 = l.GetFromStringTable(left + "strMess1");
      strMess2 = l.GetFromStringTable(left + "strMess2");
      strMess3 = l.GetFromStringTable(left + "strMess3");
      strMess4 = l.GetFromStringTable(left + "strMess4");
      strMess5 = l.GetFromStringTable(left + "strMess5");
      strMess6 = l.GetFromStringTable(left + "strMess6");
      strMess7 = l.GetFromStringTable(left + "strMess7");
      strMess8 = l.GetFromStringTable(left + "strMess8");
      strMess9 = l.GetFromStringTable(left + "strMess9");
      strMess10 = l.GetFromStringTable(left + "strMess10");
      strMess11 = l.GetFromStringTable(left + "strMess11");
      strMess12 = l.GetFromStringTable(left + "strMess12");
      strMess13 = l.GetFromStringTable(left + "strMess13");
      strMess14 = l.GetFromStringTable(left + "strMess14");
      strMess15 = l.GetFromStringTable(left + "strMess15");
      strMess16 = l.GetFromStringTable(left + "strMess16");
      this.Text = l.GetFromStringTable(left + "Text");
      this.labNewName.Text = l.GetFromStringTable(left + "label1");
      this.butRenCancel.Text = l.GetFromStringTable(left + "butRenCancel");
      this.contextNewFolder.Text = l.GetFromStringTable(left + "menuItem38");
      this.contextProperties.Text = l.GetFromStringTable(left + "menuItem46");
      this.contextRename.Text = l.GetFromStringTable(left + "menuItem44");
      this.contextDelete.Text = l.GetFromStringTable(left + "menuItem41");
      this.contextPaste.Text = l.GetFromStringTable(left + "menuItem42");
      this.contextCopy.Text = l.GetFromStringTable(left + "menuItem40");
      this.contextCut.Text = l.GetFromStringTable(left + "menuItem39");
      this.contextOpen.Text = l.GetFromStringTable(left + "menuItem37");
      this.labDirName.Text = l.GetFromStringTable(left + "labDirName");
      this.butDirCancel.Text = l.GetFromStringTable(left + "butDirCancel");
      this.menuByType.Text = l.GetFromStringTable(left + "menuItem36");
      this.menuByDate.Text = l.GetFromStringTable(left + "menuItem20");
      this.menuBySize.Text = l.GetFromStringTable(left + "menuItem18");
      this.menuByName.Text = l.GetFromStringTable(left + "menuItem19");
      this.menuArrange.Text = l.GetFromStringTable(left + "menuItem17");
      this.menuSmallIcons.Text = l.GetFromStringTable(left + "menuItem13");
      this.menuLargeIcons.Text = l.GetFromStringTable(left + "menuItem15");
      this.menuFile.Text = l.GetFromStringTable(left + "menuItem1");
      this.menuNewFolder.Text = l.GetFromStringTable(left + "menuItem9");
      this.menuRefresh.Text = l.GetFromStringTable(left + "menuItem33");
      this.menuOptions.Text = l.GetFromStringTable(left + "menuItem29");
      this.menuProperties.Text = l.GetFromStringTable(left + "menuItem30");
      this.menuLanguages.Text = l.GetFromStringTable(left + "menuItem31");
      this.menuAbout.Text = l.GetFromStringTable(left + "menuItem5");
      this.menuExit.Text = l.GetFromStringTable(left + "menuItem3");
      this.menuEdit.Text = l.GetFromStringTable(left + "menuItem21");
      this.menuDelete.Text = l.GetFromStringTable(left + "menuItem22");
      this.menuCopy.Text = l.GetFromStringTable(left + "menuItem24");
      this.menuCut.Text = l.GetFromStringTable(left + "menuItem25");
      this.menuPaste.Text = l.GetFromStringTable(left + "menuItem26");
      this.menuView.Text = l.GetFromStringTable(left + "menuItem2");
      this.menuDetails.Text = l.GetFromStringTable(left + "menuItem12");
      this.menuList.Text = l.GetFromStringTable(left + "menuItem14");
      this.menuSearch.Text = l.GetFromStringTable(left + "menuItem7");

    }
    #endregion

    #region Threads UpdateView
    /// <summary>
    /// Starts a listing of the selected folder on a worker thread, or first waits for a running
    /// worker to stop. Setting closeRequested asks any running worker to quit at its next check
    /// before it adds another row.
    /// </summary>
    public void DoThreading()
    {
      try
      {
        // Clearing at once on the UI thread empties the list even before a new worker reaches its
        // own clear.
        lvFiles.Items.Clear();
        this.closeRequested = true;
        if (this.ThreadStopped)
        {
          // Marked running before it starts, so that a second call in the meantime waits for it.
          this.ThreadStopped = false;
          this.threadAddFiles = new Thread(new ThreadStart(UpdateListView));
          this.threadAddFiles.Start();
          CounterThread++;
        }
        else
        {
          // The old worker is still running. Pumping messages lets its pending Invoke calls finish
          // so it can reach a closeRequested check, asked again each round, as a worker that has
          // just started clears it. Once ThreadStopped is true, afterSelect rebuilds the tree
          // children, records the node in tnArray and calls back into DoThreading.
          while (!this.ThreadStopped)
          {
            this.closeRequested = true;
            Application.DoEvents();
          }
          afterSelect();
        }
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "DoThreading");
      }
    }

    /// <summary>
    /// Worker body. It reads the selected folder's subfolders and then its files, each in sorted
    /// order, and hands every row to the UI thread through Invoke. Before each hand-over it checks
    /// closeRequested and, when set, marks itself stopped and returns. All exits set ThreadStopped
    /// so DoThreading can go on.
    /// </summary>
    public void UpdateListView()
    {
      // Clearing the flag withdraws the stop request that DoThreading set just before this start.
      closeRequested = false;
      ThreadStopped = false;
      try
      {
        #region Add Folders
        string FullPath = tvExplorer.SelectedNode.FullPath.Replace("\\\\", "\\");
        DirectoryInfo di = new DirectoryInfo(FullPath);
        // Resets the list and both image lists on the UI thread, leaving the folder image at index
        // 0 of each.
        this.lvFiles.Invoke(new System.EventHandler(ClearItems)); //To Clear the list of items
        // File images start at 1 because slot 0 holds the folder image that every folder row uses.
        int index = 1;
        string[] si = new string[di.GetDirectories().Length];
        int i = 0;
        foreach (System.IO.DirectoryInfo s in di.GetDirectories())
        {
          si[i] = s.Name;
          i++;
        }
        Array.Sort(si);
        foreach (string s in si)
        {
          lvi = new ListViewItem(s);
          lvi.SubItems.Add("");
          lvi.SubItems.Add("");
          lvi.SubItems.Add(Folder);
          lvi.ImageIndex = 0;
          if (closeRequested)
          {
            CounterThread--;
            ThreadStopped = true;
            return;
          }
          // Invoke waits until the UI thread has added this row, so lvi is safe to replace
          // afterwards.
          this.lvFiles.Invoke(new System.EventHandler(WorkerUpdate)); //To add images in list view
        }
        #endregion

        #region Add files
        string[] fi2 = new string[di.GetFiles().Length];
        int i2 = 0;
        foreach (System.IO.FileInfo s in di.GetFiles())
        {
          fi2[i2] = s.Name;
          i2++;
        }
        Array.Sort(fi2);
        string pathToFile;
        System.IO.FileInfo fi;
        foreach (string s in fi2)
        {
          pathToFile = FullPath + "\\" + s;
          pathToFile = pathToFile.Replace("\\\\", "\\");
          fi = new System.IO.FileInfo(pathToFile);

          // Hidden or filtered files get neither a row nor an image, so they do not use up an
          // index.
          if (!isFileVisible(fi))
          {
            continue;
          }
          else
          {
            bool foundExtension = false;
            // Executables are never looked up in the cache, so each gets the icon extracted from
            // its own file.
            if (fi.Extension != ".exe")
            {
              foreach (ExtensionAndIconsItem ext in ArrayExtensionAndIconsItem)
                if (fi.Extension == ext.Extension)
                {
                  iconSmall = ext.SmallIcon;
                  iconLarge = ext.LargeIcon;
                  // Each visible file adds exactly one image pair, either here or in the
                  // extraction branch, so the image lists stay aligned with index. Example: the
                  // first visible file gets image 1, right after the folder image.
                  this.Invoke(new System.EventHandler(this.AddImageToImageList));
                  foundExtension = true;
                }
            }
            if (!foundExtension)
            {
              // Extracts the file's own icons. When either extraction throws, that icon keeps the
              // value it had, from the previous file or the form icon.
              IconEx ii = new IconEx(pathToFile);
              try
              {
                iconSmall = ii.GetSmallIconEx();
              }
              catch { }
              try
              {
                iconLarge = ii.GetLargeIconEx();
              }
              catch { }
              this.Invoke(new System.EventHandler(this.AddImageToImageList));
              ArrayExtensionAndIconsItem.Add(new ExtensionAndIconsItem(fi.Extension, iconSmall, iconLarge));
            }
            lvi = new ListViewItem(fi.Name);
            // Picks a size unit by integer division. Example: 1,572,864 bytes is at least 1 MB and
            // shows "1.5 MB"; 2,048 bytes shows "2 KB"; 500 bytes shows "500 bytes". Values are
            // rounded to two decimals.
            if (fi.Length / 1048576 > 0) lvi.SubItems.Add(Math.Round((fi.Length / 1048576.0), 2).ToString() + " MB"); else if (fi.Length / 1024 > 0 && fi.Length / 1048576 <= 0) lvi.SubItems.Add(Math.Round((fi.Length / 1024.0), 2).ToString() + " KB"); else lvi.SubItems.Add(fi.Length.ToString() + " bytes");
            // Short date and time follow the current culture's formats.
            lvi.SubItems.Add(fi.LastWriteTime.ToShortDateString() + " " + fi.LastWriteTime.ToShortTimeString());
            lvi.SubItems.Add(fi.Extension);
            lvi.ImageIndex = index;
            if (closeRequested)
            {
              CounterThread--;
              ThreadStopped = true;
              return;
            }
            this.lvFiles.Invoke(new System.EventHandler(WorkerUpdate));
            index++;
          }
        }
        #endregion

        // A finished listing sets closeRequested, which also lets the next close request through
        // OnClosing.
        closeRequested = true;
        ThreadStopped = true;

      }
      catch (Exception exp)
      {
        // On any error the worker reports the exception and marks itself stopped, so a waiting
        // DoThreading can go on.
        closeRequested = true;
        MessageBox.Show(exp.Message, "UpdateAddFiles");
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        ThreadStopped = true;
      }
    }

    public void WorkerUpdate(Object sender, EventArgs e)
    {
      AddListViewImage();
    }

    /// <summary>
    /// Runs on the UI thread through Invoke. It adds the worker's current row while a worker is
    /// marked running, and otherwise starts the listing again through DoThreading. On error it
    /// requests a stop and clears the list.
    /// </summary>
    private void AddListViewImage()
    {
      try
      {
        if (!ThreadStopped)
          lvFiles.Items.Add(lvi);
        else
          DoThreading();
      }
      catch (Exception)
      {
        closeRequested = true;
        ClearItems();
      }
    }

    public void ClearItems(Object sender, EventArgs e)
    {
      ClearItems();
    }

    /// <summary>
    /// Empties the list and both image lists, then puts the first tree image back at index 0 of
    /// each, which folder rows use.
    /// </summary>
    private void ClearItems()
    {
      try
      {
        lvFiles.Items.Clear();
        ilLargeIcons.Images.Clear();
        ilSmallIcons.Images.Clear();
        ilLargeIcons.Images.Add(imgLstTreeView.Images[0]);
        ilSmallIcons.Images.Add(imgLstTreeView.Images[0]);
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "ClearItems");
      }
    }

    /// <summary>
    /// Adds the large and the small icon together, so an image index means the same in both lists.
    /// </summary>
    public void AddImageToImageList(Object sender, EventArgs e)
    {
      try
      {
        this.ilLargeIcons.Images.Add(this.iconLarge);
        this.ilSmallIcons.Images.Add(this.iconSmall);
      }
      catch (Exception exp)
      {
        MessageBox.Show(exp.Message, "AddImageToImageList");
      }
    }

    /// <summary>
    /// Called through BeginInvoke from MainFrm_Load, so the form closes only after Load has
    /// returned.
    /// </summary>
    private void CloseForm(Object o, EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Cancels a close while closeRequested is false, but sets it in the same step, which both
    /// stops a running worker and lets the next close attempt pass. Example: closing during a
    /// listing is refused once, and a second close goes through.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      if (!closeRequested)
        e.Cancel = true;
      this.closeRequested = true;
    }

    private void MainFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      this.closeRequested = true;
    }
    #endregion
  }
}
