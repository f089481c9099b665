/*
 * xUnit tests for MainFrm's main window: the folder tree and file list, the shortened location
 * text, back, up and history, the view and sort menus, refresh, and dragging the strip between
 * tree and list. Most tests open a scratch folder and act through menus, toolbar buttons or raised
 * control events. They compare whole list columns as space-joined strings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CymeDex;
using Xunit;

namespace Explorer.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Joins one subitem column of every list row with spaces, so an empty cell shows as an
        /// extra space, as in the two leading spaces of folder rows.
        /// </summary>
        static string Column(MainFrm form, int column)
        {
            return string.Join(" ", Ui.List(form).Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text));
        }

        [Fact]
        public void SelectingAFolderRebuildsItsChildrenShowsItsPathAndListsItSized()
        {
            string dir = Ui.NewFolder("zz/", "aa/", "small.txt");
            File.WriteAllBytes(Path.Combine(dir, "k.bin"), new byte[2560]);
            File.WriteAllBytes(Path.Combine(dir, "m.bin"), new byte[1572864]);
            using (new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, dir);
                // Child folders are rebuilt in name order, aa before zz.
                Assert.Equal(new[] { "aa", "zz" }, Ui.Tree(form).SelectedNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
                string location = Ui.Get<TextBox>(form, "tbLocation").Text;
                // The location keeps only the last 30 characters of dir, with '/' turned into '\',
                // after the "\...~" prefix.
                Assert.Equal("\\...~" + dir.Replace('/', '\\').Substring(dir.Length - 30), location);
                Assert.Equal("aa zz k.bin m.bin small.txt", Column(form, 0));
                // 2560 / 1024 = 2.5 KB and 1572864 / 1048576 = 1.5 MB, while small.txt stays in
                // bytes. Folders have an empty size.
                Assert.Equal("  2.5 KB 1.5 MB 9 bytes", Column(form, 1));
                // Folders are listed first, and the type column shows "Folder" or the file's
                // extension.
                Assert.Equal("Folder Folder .bin .bin .txt", Column(form, 3));
            }
        }

        [Fact]
        public void PathsPast35CharactersAreShortenedAndDoubleSeparatorsCollapsed()
        {
            using (new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                // A doubled leading separator collapses to one.
                Assert.Equal("\\tmp\\a", Ui.Call(form, "getFormatedPath", "\\\\tmp\\a"));
                string path = "\\\\" + new string('x', 20) + "\\" + new string('y', 13);
                Assert.Equal(36, path.Length);
                // For this 36-character input the result is "\...~" followed by its last 30
                // characters.
                Assert.Equal("\\...~" + path.Substring(6), Ui.Call(form, "getFormatedPath", path));
            }
        }

        [Fact]
        public void BackUpAndChoosingInTheListMoveThroughFoldersStoppingAtTheRoot()
        {
            string dir = Ui.NewFolder("sub/", "run.sh");
            string marker = Path.Combine(dir, "ran");
            // The script touches marker when run, so the test can later see that choosing run.sh
            // in the list launched it.
            File.WriteAllText(Path.Combine(dir, "run.sh"), "#!/bin/sh\ntouch '" + marker + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "run.sh")).WaitForExit();
            using (Dialogs dialogs = new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Rectangle toolbar = Ui.Get<ToolBar>(form, "toolBar1").Bounds;
                // The toolbar must not overlap the location box, the tree or the list.
                Assert.DoesNotContain(new Control[] { Ui.Get<TextBox>(form, "tbLocation"), Ui.Tree(form), Ui.List(form) }, c => c.Bounds.IntersectsWith(toolbar));
                Ui.Open(form, dir);
                Ui.Focus(form, "run.sh", true);
                Ui.Focus(form, "sub", true);
                Ui.WaitListing(form);
                Assert.Equal("sub", Ui.Tree(form).SelectedNode.Text);
                // Back returns from sub to dir, Up goes to dir's parent, and Back again returns to
                // dir.
                Ui.Toolbar(form, "backTBB");
                Assert.Equal(Path.GetFileName(dir), Ui.Tree(form).SelectedNode.Text);
                Ui.Toolbar(form, "upTBB");
                Assert.Equal(Path.GetFileName(Ui.Store), Ui.Tree(form).SelectedNode.Text);
                Ui.Toolbar(form, "backTBB");
                Assert.EndsWith(Path.GetFileName(dir), Ui.Get<TextBox>(form, "tbLocation").Text);
                Ui.Tree(form).SelectedNode = Ui.Tree(form).Nodes[0];
                Ui.WaitListing(form);
                // At the root, Up leaves the root selected, and the following Back lands on that
                // same root node.
                Ui.Toolbar(form, "upTBB");
                Ui.Toolbar(form, "backTBB");
                Assert.Same(Ui.Tree(form).Nodes[0], Ui.Tree(form).SelectedNode);
                Assert.Empty(dialogs.Messages);
            }
            // The launched script runs on its own, so the test polls for its marker for up to 100
            // × 50 ms = 5 seconds.
            for (int wait = 0; wait < 100 && !File.Exists(marker); wait++)
                System.Threading.Thread.Sleep(50);
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void TheHistoryKeepsTheLastTenFolders()
        {
            TreeNode[] nodes = Enumerable.Range(0, 12).Select(i => new TreeNode("n" + i)).ToArray();
            TreeNodeArray history = new TreeNodeArray(nodes[0]);
            foreach (TreeNode node in nodes.Skip(1))
                history.AddNewNode(node);
            string back = string.Join(" ", Enumerable.Range(0, 10).Select(i => history.GetPreviousNode().Text));
            // Only the last ten nodes, n2 to n11, are kept. Going back from n11 yields n10 down to
            // n2, and once the oldest is reached, further calls keep returning n2.
            Assert.Equal("n10 n9 n8 n7 n6 n5 n4 n3 n2 n2", back);
        }

        [Fact]
        public void ViewMenuSwitchesTheListsView()
        {
            using (new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                ListView list = Ui.List(form);
                Ui.Click(form, "menuLargeIcons");
                Assert.Equal(View.LargeIcon, list.View);
                // Choosing large icons also switches the list to the large image list.
                Assert.Same(Ui.Get<ImageList>(form, "ilLargeIcons"), list.LargeImageList);
                Ui.Click(form, "menuSmallIcons");
                Assert.Equal(View.SmallIcon, list.View);
                Ui.Click(form, "menuList");
                Assert.Equal(View.List, list.View);
                Ui.Click(form, "menuDetails");
                Assert.Equal(View.Details, list.View);
            }
        }

        [Fact]
        public void SortingByEachColumnKeepsFoldersFirstAndEachRepeatReverses()
        {
            string dir = Ui.NewFolder("b/", "a/", "y.txt", "x.zip", "z.bmp");
            File.WriteAllBytes(Path.Combine(dir, "y.txt"), new byte[30]);
            File.WriteAllBytes(Path.Combine(dir, "z.bmp"), new byte[10]);
            File.WriteAllBytes(Path.Combine(dir, "x.zip"), new byte[20]);
            // The write dates give the order y.txt, x.zip, z.bmp, the reverse of sizes 30, 20 and
            // 10, so each sort key yields a different order.
            File.SetLastWriteTime(Path.Combine(dir, "z.bmp"), new DateTime(2020, 1, 3));
            File.SetLastWriteTime(Path.Combine(dir, "y.txt"), new DateTime(2020, 1, 1));
            File.SetLastWriteTime(Path.Combine(dir, "x.zip"), new DateTime(2020, 1, 2));
            // All files get the same later access time, so the date column must come from the
            // write times.
            foreach (string file in Directory.GetFiles(dir)) File.SetLastAccessTime(file, new DateTime(2021, 6, 1));
            using (new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, dir);
                Ui.Click(form, "menuByName");
                Assert.Equal("a b x.zip y.txt z.bmp", Column(form, 0));
                Ui.Raise(Ui.List(form), "OnColumnClick", new ColumnClickEventArgs(0));
                // Clicking the sorted column reverses it, and folders still come first, now b
                // before a.
                Assert.Equal("b a z.bmp y.txt x.zip", Column(form, 0));
                Ui.Click(form, "menuBySize");
                // Switching to a new key sorts ascending: 10, 20, 30 bytes.
                Assert.Equal("b a z.bmp x.zip y.txt", Column(form, 0));
                Ui.Raise(Ui.List(form), "OnColumnClick", new ColumnClickEventArgs(1));
                Assert.Equal("b a y.txt x.zip z.bmp", Column(form, 0));
                Ui.Click(form, "menuByDate");
                Assert.Equal("b a y.txt x.zip z.bmp", Column(form, 0));
                Ui.Click(form, "menuByDate");
                // A second press of the same menu item reverses the order, like a column click.
                Assert.Equal("b a z.bmp x.zip y.txt", Column(form, 0));
                Func<int, string> date = day => new DateTime(2020, 1, day).ToShortDateString() + " " + new DateTime(2020, 1, day).ToShortTimeString();
                // Folders show empty dates, and the files show their write times, newest first.
                Assert.Equal("  " + date(3) + " " + date(2) + " " + date(1), Column(form, 2));
                Ui.Click(form, "menuByType");
                // By type the order is .bmp, .txt, .zip, which the column click below reverses.
                Assert.Equal("b a z.bmp y.txt x.zip", Column(form, 0));
                Ui.Raise(Ui.List(form), "OnColumnClick", new ColumnClickEventArgs(3));
                Assert.Equal("b a x.zip y.txt z.bmp", Column(form, 0));
            }
        }

        [Fact]
        public void RefreshRereadsTheDiskFromTheParentFolder()
        {
            string dir = Ui.NewFolder();
            using (new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, dir);
                // late is made in Ui.Store, the parent of dir, so it only shows if Refresh rereads
                // from the parent, which then becomes selected.
                Directory.CreateDirectory(Path.Combine(Ui.Store, "late"));
                Ui.Click(form, "menuRefresh");
                Ui.WaitListing(form);
                Assert.Equal(Path.GetFileName(Ui.Store), Ui.Tree(form).SelectedNode.Text);
                Assert.Contains("late", Ui.Names(form));
                Assert.Contains("late", Ui.Tree(form).SelectedNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void DraggingTheStripResizesTreeAndListAndExitCloses()
        {
            using (new Dialogs())
            {
                MainFrm form = Ui.Start();
                TreeView tree = Ui.Tree(form);
                ListView list = Ui.List(form);
                int treeHeight = tree.Height, listTop = list.Top, listBottom = list.Bottom;
                // Presses 2 pixels below the tree, moves 20 pixels down and releases there.
                Ui.Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, tree.Bottom + 2, 0));
                Ui.Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 100, tree.Bottom + 22, 0));
                Ui.Raise(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 100, tree.Bottom + 22, 0));
                // The tree grows by 20 while the list's top moves down 20 and its bottom stays
                // put, so the list shrinks by the same amount.
                Assert.Equal(treeHeight + 20, tree.Height);
                Assert.Equal(listTop + 20, list.Top);
                Assert.Equal(listBottom, list.Bottom);
                Ui.Click(form, "menuExit");
                // Exit disposes the window, which is why form is not in a using block.
                Assert.True(form.IsDisposed);
            }
        }
    }
}
