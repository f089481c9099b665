/*
 * xUnit tests for the dialogs opened from MainFrm: file and folder properties, the search window
 * and the language chooser. Each test passes Dialogs a callback that drives the dialog it is
 * handed and stores what it saw in local variables. The test asserts on those variables once the
 * action that opened the dialog has returned. The language test also builds a resource assembly at
 * run time and edits the shipped language.xml, then restores both in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Windows.Forms;
using CymeDex;
using Xunit;

namespace Explorer.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Joins the Text of the named controls with "|", so one string records a whole dialog.
        /// </summary>
        static string Texts(Form form, params string[] fields)
        {
            return string.Join("|", fields.Select(f => Ui.Control(form, f).Text));
        }

        [Fact]
        public void PropertiesShowTheFocusedFileAndTheSelectedFolderWithItsWholeSize()
        {
            string dir = Ui.NewFolder("a.txt", "sub/", "sub/b");
            // The sizes make the folder total 2048 + 1024 = 3072 bytes, shown as "3 KB", while
            // a.txt alone is "2 KB".
            File.WriteAllBytes(Path.Combine(dir, "a.txt"), new byte[2048]);
            File.WriteAllBytes(Path.Combine(dir, "sub", "b"), new byte[1024]);
            // The up link points back at dir and forms a loop; the exact 3 KB expected shows that
            // nothing reached through it is counted.
            System.Diagnostics.Process.Start("ln", "-s .. " + Path.Combine(dir, "sub", "up")).WaitForExit();
            List<string> shown = new List<string>();
            using (new Dialogs(properties =>
            {
                shown.Add(Texts(properties, "labName", "labType", "labLocation", "labSize", "label1", "label3"));
                Assert.NotNull(Ui.Get<IconView>(properties, "iconView").Icon);
                properties.Close();
            }))
            using (MainFrm form = Ui.Start())
            {
                Ui.Open(form, dir);
                Ui.Focus(form, "a.txt");
                Ui.Click(form, "menuProperties");
                Ui.Tree(form).Focus();
                Ui.Click(form, "contextProperties");
            }
            // Expected locations of 30 characters or more are cut to their first 29 plus "~", so a
            // 40-character path becomes 30 characters.
            System.Func<string, string> cut = location => location.Length < 30 ? location : location.Substring(0, 29) + "~";
            // The first entry comes from the focused file, the second from the folder selected in
            // the tree, whose location is its parent.
            Assert.Equal(new[] { "a.txt|.txt|" + cut(dir) + "|2 KB|Type:|Size:",
                Path.GetFileName(dir) + "|Folder|" + cut(Path.GetDirectoryName(dir)) + "|3 KB|Type:|Size:" }, shown);
        }

        [Fact]
        public void SearchFindsFilesAndFoldersByAFragmentAndItsButtonsWork()
        {
            string dir = Ui.NewFolder("Report.TXT", "other.txt", "reports/", "reports/old-report.doc");
            System.Diagnostics.Process.Start("ln", "-s .. " + Path.Combine(dir, "reports", "up")).WaitForExit();
            string found = null, views = null, blank = null, cleared = null, icons = null;
            bool closed = false;
            using (Dialogs dialogs = new Dialogs(find =>
            {
                ListView results = Ui.Get<ListView>(find, "lvFindFiles");
                ImageList images = Ui.Get<ImageList>(find, "ilSmallIcons");
                // The fragment is in mixed case, yet it matches Report.TXT, the reports folder and
                // old-report.doc below it, but not other.txt.
                Ui.Call(find, "searchDirectories", dir, "rEpOrt");
                found = string.Join(" ", results.Items.Cast<ListViewItem>().Select(i => i.Text + "@" + i.SubItems[1].Text + "@" + i.SubItems[2].Text));
                Button view = (Button)Ui.Control(find, "butView");
                views = string.Join(" ", Enumerable.Range(0, 3).Select(i => { view.PerformClick(); return results.View.ToString(); }));
                ((Button)Ui.Control(find, "butNewSearch")).PerformClick();
                cleared = results.Items.Count + " " + images.Images.Count + Ui.Control(find, "tbFind").Text;
                Ui.Call(find, "searchDirectories", dir, "rEpOrt");
                Ui.Control(find, "tbFind").Text = "  ";
                ((Button)Ui.Control(find, "butOK")).PerformClick();
                blank = results.Items.Count + " " + images.Images.Count;
                Ui.Call(find, "searchDirectories", dir, "rEpOrt");
                icons = string.Join(" ", results.Items.Cast<ListViewItem>().Select(i => i.ImageIndex)) + " of " + images.Images.Count;
                ListViewItem folder = results.Items.Cast<ListViewItem>().First(i => i.Text == "reports");
                results.FocusedItem = folder;
                folder.Selected = true;
                closed = !find.Visible;
            }))
            using (MainFrm form = Ui.Start())
            {
                Ui.Click(form, "menuSearch");
                // The expected sizes equal each file's relative path length, e.g. "Report.TXT" is
                // 10 bytes. Matches in dir come before those in reports, and the up link adds no
                // repeats.
                Assert.Equal("Report.TXT@" + dir + "@10 bytes reports@" + dir + "@Folder old-report.doc@" + Path.Combine(dir, "reports") + "@22 bytes", found);
                // Three presses of the view button step through SmallIcon, LargeIcon and Details.
                Assert.Equal("SmallIcon LargeIcon Details", views);
                // New Search empties the results and their images and blanks the search text, so
                // nothing follows "0 0".
                Assert.Equal("0 0", cleared);
                // A search text of only spaces clears the old results without searching.
                Assert.Equal("0 0", blank);
                // Each of the three results gets its own image, numbered in list order.
                Assert.Equal("0 1 2 of 3", icons);
                // Focusing and selecting a result is enough to close the search window.
                Assert.True(closed);
                Assert.Single(dialogs.Messages);
            }
        }

        /// <summary>Writes a language table of its own: an assembly holding name.name.resources.</summary>
        static void WriteLanguage(string folder, string name, IDictionary<string, string> texts)
        {
            // The resource name repeats the assembly name, e.g. lngTest.lngTest.resources, and the
            // dll is saved into the given folder.
            AssemblyBuilder assembly = System.AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            ModuleBuilder module = assembly.DefineDynamicModule(name, name + ".dll");
            IResourceWriter writer = module.DefineResource(name + "." + name + ".resources", "", ResourceAttributes.Public);
            foreach (KeyValuePair<string, string> text in texts)
                writer.AddResource(text.Key, text.Value);
            assembly.Save(name + ".dll");
        }

        [Fact]
        public void ChoosingALanguageWritesLanguageXmlAndChangesTheTextsAtOnceAndAtStartAndAMissingOneEndsNothing()
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(MainFrm).Assembly.Location), "Languages");
            string languageXml = Path.Combine(folder, "language.xml");
            // Kept so that the finally block can restore the shipped language list.
            string shipped = File.ReadAllText(languageXml);
            WriteLanguage(folder, "lngTest", new Dictionary<string, string> {
                { "MainFrm-strColName", "Nom" }, { "MainFrm-menuItem1", "Fichier" }, { "MainFrm-Text", "Explorateur" } });
            string listed = null, unchosen = null;
            try
            {
                using (new Dialogs(languages =>
                {
                    ListBox list = Ui.Get<ListBox>(languages, "lbLang");
                    listed = string.Join(" ", list.Items.Cast<string>().OrderBy(n => n));
                    ((Button)Ui.Control(languages, "butLoad")).PerformClick();
                    unchosen = languages.Visible + File.ReadAllText(languageXml);
                    list.SelectedItem = "Test";
                    ((Button)Ui.Control(languages, "butLoad")).PerformClick();
                }))
                {
                    using (MainFrm form = Ui.Start())
                    {
                        Assert.Equal("Name", Ui.List(form).Columns[0].Text);
                        Ui.Click(form, "menuLanguages");
                        // The lngTest assembly is listed as Test.
                        Assert.Equal("English Test", listed);
                        // Pressing Load with no item chosen leaves the dialog open and
                        // language.xml unchanged.
                        Assert.Equal(true + shipped, unchosen);
                        Assert.Contains("lngTest", File.ReadAllText(languageXml));
                        // The new texts show in the running window at once. The second Start below
                        // checks that they are also read back at startup.
                        Assert.Equal("Nom", Ui.List(form).Columns[0].Text);
                        Assert.Equal("Fichier", Ui.Get<MenuItem>(form, "menuFile").Text);
                        Assert.Equal("Explorateur", form.Text);
                    }
                    using (MainFrm form = Ui.Start())
                        Assert.Equal("Nom", Ui.List(form).Columns[0].Text);
                }
                File.WriteAllText(languageXml, shipped.Replace("lngEnglish", "lngMissing"));
                using (Dialogs dialogs = new Dialogs())
                using (MainFrm form = Ui.Start())
                {
                    // When language.xml names a missing assembly, startup shows "!" in the column
                    // header and one message, and the window still opens.
                    Assert.Equal("!", Ui.List(form).Columns[0].Text);
                    Assert.Equal(new[] { "There was a problem at application startup. Please reinstall." }, dialogs.Messages);
                }
            }
            finally
            {
                // Restores the shipped file and removes the generated assembly even when an
                // assertion fails.
                File.WriteAllText(languageXml, shipped);
                File.Delete(Path.Combine(folder, "lngTest.dll"));
            }
        }
    }
}
