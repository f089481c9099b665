using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CymeDex;
using Registry = Microsoft.Win32.Registry;
using RegistryKey = Microsoft.Win32.RegistryKey;

namespace Explorer.Tests
{
    /// <summary>
    /// Drives the program in this process as a person would: the main window made and shown as
    /// Main does, its listings waited for, its controls and handlers reached by name. The registry
    /// store and every folder the tests make lie in a temporary folder of this run's own.
    /// </summary>
    static class Ui
    {
        public static readonly string Store = Path.Combine(Path.GetTempPath(), "explorer-tests-" + Guid.NewGuid().ToString("N"));
        static int folders;

        static Ui()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Store, "registry"));
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Store, true);
        }

        /// <summary>Makes a new folder holding the given entries: a name ending in / is a folder.</summary>
        public static string NewFolder(params string[] entries)
        {
            string dir = Path.Combine(Store, "f" + ++folders);
            Directory.CreateDirectory(dir);
            foreach (string entry in entries)
                if (entry.EndsWith("/"))
                    Directory.CreateDirectory(Path.Combine(dir, entry));
                else
                    File.WriteAllText(Path.Combine(dir, entry), entry);
            return dir;
        }

        /// <summary>Forgets the trial, so that the next start is a first start.</summary>
        public static void FreshTrial()
        {
            Registry.LocalMachine.DeleteSubKeyTree("HKEY_LOCAL_MACHINE", false);
        }

        /// <summary>The program's trial key: the one key that the program made under SOFTWARE.</summary>
        public static RegistryKey TrialKey()
        {
            RegistryKey software = Registry.LocalMachine.OpenSubKey("HKEY_LOCAL_MACHINE\\SOFTWARE");
            RegistryKey maker = software.OpenSubKey(software.GetSubKeyNames().Single());
            return maker.OpenSubKey(maker.GetSubKeyNames().Single(), true);
        }

        /// <summary>A first start of the main window, shown and with its first listing done.</summary>
        public static MainFrm Start()
        {
            FreshTrial();
            MainFrm form = new MainFrm();
            form.Show();
            WaitListing(form);
            return form;
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        /// <summary>Calls a control's protected On... method, as the event it raises comes in.</summary>
        public static void Raise(Control control, string method, EventArgs args)
        {
            Type type = control.GetType();
            while (type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly) == null)
                type = type.BaseType;
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(control, new object[] { args });
        }

        public static void Toolbar(MainFrm form, string button)
        {
            Raise(Get<ToolBar>(form, "toolBar1"), "OnButtonClick", new ToolBarButtonClickEventArgs(Get<ToolBarButton>(form, button)));
            WaitListing(form);
        }

        public static void Click(object form, string menuItem)
        {
            Get<MenuItem>(form, menuItem).PerformClick();
            if (form is MainFrm)
                WaitListing((MainFrm)form);
        }

        /// <summary>Pumps messages until the main window's listing thread has ended.</summary>
        public static void WaitListing(MainFrm form)
        {
            DateTime deadline = DateTime.Now.AddSeconds(60);
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            while (Get<Thread>(form, "threadAddFiles").IsAlive && DateTime.Now < deadline);
            Application.DoEvents();
        }

        /// <summary>Selects a folder in the tree, one level at a time from the root, as a person would.</summary>
        public static void Open(MainFrm form, string path)
        {
            TreeView tree = Tree(form);
            TreeNode node = tree.Nodes[0];
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                node = node.Nodes.Cast<TreeNode>().First(n => n.Text == part);
                tree.SelectedNode = node;
                WaitListing(form);
            }
        }

        public static TreeView Tree(MainFrm form)
        {
            return Get<TreeView>(form, "tvExplorer");
        }

        public static ListView List(MainFrm form)
        {
            return Get<ListView>(form, "lvFiles");
        }

        public static string[] Names(MainFrm form)
        {
            return List(form).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        /// <summary>Focuses the list item with this name; with choose, selects it too, as a tap does.</summary>
        public static void Focus(MainFrm form, string name, bool choose = false)
        {
            ListView list = List(form);
            list.Focus();
            ListViewItem item = list.Items.Cast<ListViewItem>().First(i => i.Text == name);
            list.FocusedItem = item;
            item.Selected = choose;
        }

        public static Control Control(Form form, string field)
        {
            return Get<Control>(form, field);
        }
    }

    /// <summary>
    /// Answers the modal dialogs that open while it lives, from the message loop they run. A
    /// message box is answered with the next of the given answers, or else its last button, and
    /// its text is kept; any other dialog is handed to the handler, after the tick, so that the
    /// message boxes it opens are answered in turn. A dialog with no handler is closed.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        public readonly List<Form> Opened = new List<Form>();
        readonly Queue<string> answers;
        readonly Action<Form> handler;
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        public Dialogs(params string[] answers) : this(null, answers)
        {
        }

        public Dialogs(Action<Form> handler, params string[] answers)
        {
            this.answers = new Queue<string>(answers);
            this.handler = handler;
            timer.Tick += Tick;
            timer.Start();
        }

        void Tick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Visible || !form.Modal || Opened.Contains(form))
                    continue;
                Opened.Add(form);
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(form));
                    List<Button> buttons = form.Controls.OfType<Button>().ToList();
                    string answer = answers.Count > 0 ? answers.Dequeue() : buttons.Last().Text;
                    buttons.First(b => b.Text == answer).PerformClick();
                }
                else if (handler != null)
                    form.BeginInvoke((MethodInvoker)(() => handler(form)));
                else
                    form.Close();
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
