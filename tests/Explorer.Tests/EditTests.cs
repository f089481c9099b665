/*
 * xUnit tests for MainFrm's file operations: new folder, delete, copy, cut, paste and rename. Each
 * test builds a scratch folder and acts through menus, context items, toolbar buttons and panel
 * buttons. It then checks the disk, the tree or list, and the exact sequence of message texts in
 * dialogs.Messages. Where answers are passed to Dialogs, they line up one for one with the
 * expected questions.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CymeDex;
using Xunit;

namespace Explorer.Tests
{
    public class EditTests
    {
        /// <summary>
        /// Presses a panel button, then calls WaitListing so that the caller's next check sees the
        /// listing after the button's work.
        /// </summary>
        static void Press(Form form, string button)
        {
            ((Button)Ui.Control(form, button)).PerformClick();
            Ui.WaitListing((MainFrm)form);
        }

        [Fact]
        public void NewFolderIsMadeInTheSelectedFolderWithoutLeadingSpaces()
        {
            string dir = Ui.NewFolder();
            using (Dialogs dialogs = new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, dir);
                TreeNode folder = Ui.Tree(form).SelectedNode;
                // No list item is focused, so the new folder goes into the folder selected in the
                // tree.
                Assert.Null(Ui.List(form).FocusedItem);
                Ui.Toolbar(form, "newFolderTBB");
                Assert.True(Ui.Control(form, "panNewFolder").Visible);
                // Leading spaces are dropped: "  fresh" creates a folder named fresh.
                Ui.Control(form, "txtDir").Text = "  fresh";
                Press(form, "butCreateDir");
                Assert.True(Directory.Exists(Path.Combine(dir, "fresh")));
                // The new folder also appears as a child of the selected tree node, and the panel
                // closes.
                Assert.Contains("fresh", folder.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.False(Ui.Control(form, "panNewFolder").Visible);
                Assert.Empty(dialogs.Messages);
            }
        }

        [Fact]
        public void NewFolderRefusesBlankForbiddenAndExistingNames()
        {
            string dir = Ui.NewFolder("old/");
            using (Dialogs dialogs = new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, dir);
                Ui.Click(form, "menuNewFolder");
                // Four refused names: a blank one, two with forbidden characters, and one that
                // already exists.
                foreach (string name in new[] { "   ", "a*b", "a\"b", "old" })
                {
                    Ui.Control(form, "txtDir").Text = name;
                    Press(form, "butCreateDir");
                }
                Assert.Equal(new[] { "old" }, Directory.GetDirectories(dir).Select(Path.GetFileName));
                // There are only three messages for four names, because the blank name is refused
                // without any message.
                Assert.Equal(new[] { "A file name cannot contain any of the following characters: \\/:?\"<>|",
                    "A file name cannot contain any of the following characters: \\/:?\"<>|",
                    "There is already a directory with the same name." }, dialogs.Messages);
                // The panel stays open after refusals until its Cancel button is pressed.
                Assert.True(Ui.Control(form, "panNewFolder").Visible);
                Press(form, "butDirCancel");
                Assert.False(Ui.Control(form, "panNewFolder").Visible);
            }
        }

        [Fact]
        public void DeleteRemovesAFocusedFileOrTheSelectedFolderOnlyAfterConfirming()
        {
            // Dot-named entries are listed and deleted like any other. .sub is not empty, so
            // deleting it must remove its contents too.
            string dir = Ui.NewFolder("keep.txt", "gone.txt", ".sub/", ".sub/inner.txt");
            using (Dialogs dialogs = new Dialogs("Cancel", "OK", "OK", "OK"))
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, dir);
                Ui.Focus(form, "keep.txt");
                Ui.Click(form, "menuDelete");
                Ui.Focus(form, "gone.txt", true);
                Ui.Click(form, "contextDelete");
                Assert.Equal(new[] { "keep.txt" }, Directory.GetFiles(dir).Select(Path.GetFileName));
                Assert.DoesNotContain("gone.txt", Ui.Names(form));
                Ui.Open(form, Path.Combine(dir, ".sub"));
                Ui.Toolbar(form, "DeleteTBB");
                Assert.False(Directory.Exists(Path.Combine(dir, ".sub")));
                Assert.Equal(Path.GetFileName(dir), Ui.Tree(form).SelectedNode.Text);
                // Cancel answers the first question and keeps keep.txt, and the Access denied
                // message follows. The next two OK answers delete gone.txt and then .sub, after
                // which the tree selects dir again.
                Assert.Equal(new[] { "Are you sure you want to delete file: 'keep.txt'?", "Access denied",
                    "Are you sure you want to delete file: 'gone.txt'?", "Are you sure you want to delete folder: '.sub'?" }, dialogs.Messages);
            }
        }

        [Fact]
        public void CopyAndCutThenPasteCopyAndMoveFilesAndFolders()
        {
            string from = Ui.NewFolder("copied.txt", "moved.txt", ".tree/", ".tree/leaf.txt", "cut.txt", "kept.txt");
            string to = Ui.NewFolder();
            using (Dialogs dialogs = new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, from);
                Ui.Focus(form, "copied.txt");
                Ui.Click(form, "menuCopy");
                Ui.Open(form, to);
                Ui.Click(form, "menuPaste");
                Ui.Open(form, from);
                Ui.Focus(form, "moved.txt");
                Ui.Click(form, "contextCut");
                Ui.Open(form, to);
                Ui.Click(form, "contextPaste");
                Ui.Open(form, Path.Combine(from, ".tree"));
                Ui.Click(form, "contextCopy");
                Ui.Open(form, to);
                Ui.Click(form, "menuPaste");
                // A later plain Copy, or a Rename that is cancelled, leaves the cut item alone.
                Ui.Open(form, from);
                Ui.Focus(form, "cut.txt");
                Ui.Click(form, "menuCut");
                Ui.Focus(form, "kept.txt");
                Ui.Click(form, "menuCopy");
                Ui.Open(form, to);
                Ui.Click(form, "menuPaste");
                Ui.Open(form, from);
                Ui.Focus(form, "cut.txt");
                Ui.Click(form, "menuCut");
                Ui.Focus(form, "kept.txt");
                Ui.Click(form, "contextRename");
                Press(form, "butRenCancel");
                Ui.Open(form, to);
                Ui.Click(form, "menuPaste");
                // Ordinal order puts ".tree" first, because '.' sorts before letters whatever the
                // culture.
                Assert.Equal(new[] { ".tree", "copied.txt", "kept.txt" }, Directory.GetFileSystemEntries(from).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
                // In the end cut.txt exists only in the target folder, kept.txt is in both
                // folders, and .tree was copied whole.
                Assert.Equal(new[] { ".tree", "copied.txt", "cut.txt", "kept.txt", "moved.txt" }, Directory.GetFileSystemEntries(to).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
                // Each file's content equals its relative path, so this checks that leaf.txt was
                // copied unchanged inside the copied .tree.
                Assert.Equal(".tree/leaf.txt", File.ReadAllText(Path.Combine(to, ".tree", "leaf.txt")));
                Assert.Empty(dialogs.Messages);
            }
        }

        [Fact]
        public void PasteAsksBeforeOverwritingAndNeverPutsAFolderIntoItself()
        {
            string from = Ui.NewFolder("same.txt", "tree/", "tree/sub/");
            string to = Ui.NewFolder("same.txt");
            File.WriteAllText(Path.Combine(from, "same.txt"), "new");
            // The single No answers the overwrite question, so the target's same.txt keeps its old
            // text instead of "new".
            using (Dialogs dialogs = new Dialogs("No"))
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, from);
                Ui.Focus(form, "same.txt");
                Ui.Click(form, "menuCopy");
                Ui.Open(form, to);
                Ui.Click(form, "menuPaste");
                Assert.Equal("same.txt", File.ReadAllText(Path.Combine(to, "same.txt")));
                Ui.Open(form, Path.Combine(from, "tree"));
                Ui.Click(form, "menuCopy");
                // Pasting tree into itself and then into its own sub folder are both refused, each
                // with the same message, and nothing is created.
                Ui.Click(form, "menuPaste");
                Ui.Open(form, Path.Combine(from, "tree", "sub"));
                Ui.Click(form, "menuPaste");
                Assert.Equal(new[] { "sub" }, Directory.GetFileSystemEntries(Path.Combine(from, "tree")).Select(Path.GetFileName));
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(from, "tree", "sub")));
                string refused = "Directory can not be Copied. Make sure directory is not write-protected or in use.";
                Assert.Equal(new[] { "There is already a file with the same name. Do you want to overwrite it?", refused, refused }, dialogs.Messages);
            }
        }

        [Fact]
        public void RenameRenamesAFileAndAFolderAndLeavesForbiddenOrUnchangedNames()
        {
            string dir = Ui.NewFolder("old.txt", ".folder/");
            using (Dialogs dialogs = new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, dir);
                // Three attempts in turn: the unchanged name does nothing, "a:b" is refused with a
                // message, and new.txt renames the file.
                foreach (string name in new[] { "old.txt", "a:b", "new.txt" })
                {
                    // Focuses the file under whichever name it currently has.
                    Ui.Focus(form, File.Exists(Path.Combine(dir, "old.txt")) ? "old.txt" : "new.txt");
                    Ui.Click(form, "contextRename");
                    Assert.True(Ui.Control(form, "panRename").Visible);
                    Ui.Control(form, "tbRename").Text = name;
                    Press(form, "butRenOK");
                    // The rename panel closes after each attempt, including the refused one.
                    Assert.False(Ui.Control(form, "panRename").Visible);
                    Ui.Open(form, dir);
                }
                Ui.Open(form, Path.Combine(dir, ".folder"));
                Ui.Click(form, "contextRename");
                Ui.Control(form, "tbRename").Text = "renamed";
                Press(form, "butRenOK");
                // The dot-named folder is renamed too, and the single message comes from "a:b".
                Assert.Equal(new[] { "new.txt", "renamed" }, Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal(new[] { "A file name cannot contain any of the following characters: \\/:?\"<>|" }, dialogs.Messages);
            }
        }
    }
}
