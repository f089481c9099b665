/*
 * Checks a first start: the tree's root node is a backslash, and a folder lists its subfolders
 * before its files, each sorted by name. No text of the menu, the list's context menu or the title
 * is a lone "!", and no message box opened.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CymeDex;
using Xunit;

namespace Explorer.Tests
{
    public class StartTests
    {
        static IEnumerable<MenuItem> Items(Menu menu)
        {
            // Flattens a menu recursively: each item is followed by all its submenu items at any
            // depth.
            return menu.MenuItems.Cast<MenuItem>().SelectMany(item => new[] { item }.Concat(Items(item)));
        }

        [Fact]
        public void StartShowsTheRootAndListsAFolderFoldersFirstInTheLanguagesTexts()
        {
            string dir = Ui.NewFolder("b.txt", "a.txt", "zdir/", "adir/");
            using (Dialogs dialogs = new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                Assert.Equal("\\", Ui.Tree(form).Nodes[0].Text);
                Ui.Open(form, dir);
                Assert.Equal(new[] { "adir", "zdir", "a.txt", "b.txt" }, Ui.Names(form));
                List<string> texts = Items(form.Menu).Concat(Items(Ui.List(form).ContextMenu)).Select(item => item.Text).ToList();
                texts.Add(form.Text);
                Assert.DoesNotContain("!", texts);
                Assert.Equal("Explorer", form.Text);
                Assert.Contains("About", texts);
                Assert.Empty(dialogs.Messages);
            }
        }
    }
}
