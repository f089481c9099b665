/*
 * Tests that choices made in the options dialog reach the static Globals filter settings and are
 * read back on the next start, and that the main window's file visibility check follows those
 * settings. Both tests can change config.xml next to the program's assembly and the shared Globals
 * flags. The constructor keeps the file's text, and Dispose writes it back and clears the view
 * flags, so one test cannot leak its settings into another. Dialogs hands the options form to the
 * given lambda once it opens modally.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CymeDex;
using Xunit;

namespace Explorer.Tests
{
    public class OptionsTests : IDisposable
    {
        readonly string config = Path.Combine(Path.GetDirectoryName(typeof(MainFrm).Assembly.Location), "config.xml");
        /// <summary>
        /// Text of config.xml as it was before the test; Dispose writes it back.
        /// </summary>
        readonly string shipped;

        public OptionsTests()
        {
            shipped = File.ReadAllText(config);
        }

        public void Dispose()
        {
            File.WriteAllText(config, shipped);
            Globals.viewHidden = Globals.viewSystem = Globals.viewArchive = Globals.viewOnly = Globals.viewOnlySelection = false;
        }

        [Fact]
        public void OkSetsTheFiltersAndTheNextStartReadsThemBack()
        {
            // Runs when the options dialog opens from the menu click below. It ticks hidden,
            // view-only, the EXE group and view-only-selection, types an extension without its
            // dot, and confirms with OK.
            using (new Dialogs(options =>
            {
                ((CheckBox)Ui.Control(options, "chHidden")).Checked = true;
                ((CheckBox)Ui.Control(options, "chViewOnly")).Checked = true;
                ((RadioButton)Ui.Control(options, "rbEXE")).Checked = true;
                ((CheckBox)Ui.Control(options, "chViewOnlySelection")).Checked = true;
                Ui.Control(options, "txtExtension").Text = "txt";
                ((Button)Ui.Control(options, "butOK")).PerformClick();
            }))
            {
                using (MainFrm form = Ui.Start())
                {
                    Ui.Click(form, "menuOptions");
                    Ui.WaitListing(form);
                }
                // Clears the in-memory values before a second start, so the asserts below pass
                // only if that start reads them back from config.xml.
                Globals.viewHidden = Globals.viewOnly = Globals.viewOnlySelection = false;
                Globals.ExtensionsArr = new[] { "" };
                Ui.Start().Dispose();
            }
            Assert.True(Globals.viewHidden);
            Assert.False(Globals.viewSystem);
            Assert.True(Globals.viewOnly);
            // The EXE radio button comes back as viewWhich 1 and as the very Globals.EXE array,
            // and the typed "txt" comes back with a leading dot.
            Assert.Equal(1, Globals.viewWhich);
            Assert.Same(Globals.EXE, Globals.ExtensionsArr);
            Assert.True(Globals.viewOnlySelection);
            Assert.Equal(".txt", Globals.myExtension);
        }

        [Fact]
        public void ListingFiltersFollowHiddenSystemGroupAndExtension()
        {
            // Each file holds its own name as content. .f.txt is then made hidden.
            string dir = Ui.NewFolder("a.bmp", "b.exe", "c.txt", "d.dll", "e", ".f.txt");
            // Hidden together with another attribute is still hidden.
            File.SetAttributes(Path.Combine(dir, ".f.txt"), FileAttributes.Hidden | FileAttributes.ReadOnly);
            using (new Dialogs())
            using (MainFrm form = Ui.Start())
            {
                // Names of the files that the private isFileVisible accepts, sorted ordinally so
                // the leading dot puts .f.txt first.
                Func<string> visible = () => string.Join(" ", Directory.GetFiles(dir).Select(f => new FileInfo(f))
                    .Where(f => (bool)Ui.Call(form, "isFileVisible", f)).Select(f => f.Name).OrderBy(n => n, StringComparer.Ordinal));
                // With the defaults, d.dll and the hidden .f.txt are both left out until hidden
                // and system files are shown.
                Assert.Equal("a.bmp b.exe c.txt e", visible());
                Globals.viewHidden = Globals.viewSystem = true;
                Assert.Equal(".f.txt a.bmp b.exe c.txt d.dll e", visible());
                Globals.viewOnly = true;
                Globals.ExtensionsArr = Globals.BMP;
                Assert.Equal("a.bmp", visible());
                Globals.viewOnlySelection = true;
                Globals.myExtension = ".TXT";
                // The selection extension matches regardless of case and adds its files to the BMP
                // group, so ".TXT" brings c.txt and .f.txt back beside a.bmp.
                Assert.Equal(".f.txt a.bmp c.txt", visible());
                Globals.viewOnly = false;
                // With view-only off, the selection extension filters alone and only the .txt
                // files remain.
                Assert.Equal(".f.txt c.txt", visible());
            }
        }
    }
}
