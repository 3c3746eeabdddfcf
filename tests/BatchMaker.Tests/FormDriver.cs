// Drives the Batch Maker's main form in a test: shows it, calls its members, pumps its messages
// and answers the message boxes and dialogs it opens (their texts are kept in Dialogs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BatchMaker;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BatchMaker.Tests
{
    /// <summary>
    /// Each instance shows one MainForm. Tests must not run in parallel because the environment
    /// variables, the Root folder and Application.OpenForms are shared; the assembly attribute
    /// turns parallel runs off.
    /// </summary>
    internal sealed class FormDriver : IDisposable
    {
        /// <summary>
        /// A new GUID each time the assembly loads, so files from earlier runs never match. All
        /// tests in a run share this folder, so each test needs its own file names.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "BatchMakerTests-" + Guid.NewGuid().ToString("N"));
        public static readonly string OutputFolder = Path.Combine(Root, "output");

        private readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// These are set before the first MainForm is created, so anything that reads them when the
        /// form starts sees these values.
        /// </summary>
        static FormDriver()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("BARTENDER_STANDIN_PRINTERS", "Label Printer");
            Environment.SetEnvironmentVariable("BARTENDER_STANDIN_OUTPUT", OutputFolder);
            Environment.SetEnvironmentVariable("LIBRARY_STANDIN_FOLDER", Path.Combine(Root, "library"));
            Environment.SetEnvironmentVariable("LIBRARY_STANDIN_WORKFOLDER", Path.Combine(Root, "work"));
        }

        public FormDriver(string fileToOpen = null)
        {
            // A WinForms timer also ticks inside a modal dialog's own message loop, so a dialog is
            // answered even while a call is blocked in ShowDialog.
            m_timer.Interval = 50;
            m_timer.Tick += delegate { AnswerDialogs(); };
            m_timer.Start();
            Form = new MainForm();
            Form.FileToOpen = fileToOpen;
            Form.Show();
            // The condition is always false, so this waits the full 200 ms and lets the form
            // finish loading.
            Pump(() => false, 200);
        }

        public MainForm Form { get; private set; }

        /// <summary>The texts of the dialogs the form opened, in order.</summary>
        public readonly List<string> Dialogs = new List<string>();

        /// <summary>How the dialogs are answered.</summary>
        public DialogResult Answer = DialogResult.No;

        public ListView Formats
        {
            get { return Get<ListView>("formatsList"); }
        }

        public T Get<T>(string field)
        {
            // GetField gives null for an unknown name, so a misspelled field ends in a
            // NullReferenceException.
            return (T)typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public object Property(string name)
        {
            return typeof(MainForm).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form, null);
        }

        public object Call(string method, params object[] args)
        {
            MethodInfo info = typeof(MainForm).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                return info.Invoke(Form, args);
            }
            catch (TargetInvocationException ex)
            {
                // The test sees the form's own exception, but this throw replaces its stack trace.
                throw ex.InnerException;
            }
        }

        public void Click(string handler)
        {
            Call(handler, Form, EventArgs.Empty);
        }

        public void AddFormat(string fileName)
        {
            Call("AddLabelFormat", fileName);
            Pump(() => false, 100);
        }

        public void Select(int index)
        {
            Formats.SelectedItems.Clear();
            Formats.Items[index].Selected = true;
            Pump(() => false, 100);
        }

        /// <summary>Types a value into the Value cell of a grid's named row and presses Enter.</summary>
        public void EditCell(string gridControl, string name, string value)
        {
            DataGridView grid = Get<Control>(gridControl).Controls.OfType<DataGridView>().Single();
            // Throws unless exactly one row has that name.
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => Equals(r.Cells["Name"].Value, name));
            grid.CurrentCell = row.Cells["Value"];
            grid.BeginEdit(true);
            grid.EditingControl.Text = value;
            grid.EndEdit();
            Pump(() => false, 100);
        }

        /// <summary>Saves under the given name, as the Save As dialog would.</summary>
        public void SaveAs(string fileName, Seagull.Librarian.SubmitType submitType)
        {
            ((Seagull.Librarian.FileDialog)Property("SaveFileDialog")).FileName = fileName;
            Call("SaveFile", submitType);
        }

        /// <summary>Opens a batch file, as the Open dialog would.</summary>
        public bool Open(string fileName)
        {
            ((Seagull.Librarian.FileDialog)Property("OpenFileDialog")).FileName = fileName;
            return (bool)Call("LoadFile");
        }

        public bool Pump(Func<bool> until, int milliseconds = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (until())
                    return true;
                Thread.Sleep(20);
            }
            // Checked once more after the deadline, so a condition met during the last sleep still
            // counts.
            return until();
        }

        private void AnswerDialogs()
        {
            // ToList takes a copy, because setting DialogResult closes the dialog and changes
            // OpenForms.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (dialog != Form && dialog.Modal)
                {
                    Dialogs.Add(AllText(dialog));
                    dialog.DialogResult = Answer;
                }
            }
        }

        private static string AllText(Control control)
        {
            string text = control.Text + " " + String.Join(" ", control.Controls.Cast<Control>().Select(AllText));
            // a message box draws its text itself and keeps it in a field of its own
            if (control.GetType().Assembly == typeof(Form).Assembly)
            {
                foreach (FieldInfo field in control.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    if (field.FieldType == typeof(string))
                        text += " " + field.GetValue(control);
                }
            }
            return text;
        }

        /// <summary>Writes a label format file for the engine stand-in.</summary>
        public static string WriteFormat(string name, string subStrings = "", string queryPrompts = "")
        {
            string fileName = Path.Combine(Root, name);
            // subStrings and queryPrompts are put in as raw XML, so they must be well-formed
            // elements.
            File.WriteAllText(fileName, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<LabelFormat>\n  <SubStrings>" + subStrings
                + "</SubStrings>\n  <QueryPrompts>" + queryPrompts + "</QueryPrompts>\n</LabelFormat>\n");
            return fileName;
        }

        public void Dispose()
        {
            // Answer is reset to No before Close, so a save prompt is declined and nothing is
            // written.
            Answer = DialogResult.No;
            Form.ValidateTabPageActivity = false;
            Form.Close();
            Pump(() => false, 100);
            Form.Dispose();
            m_timer.Dispose();
        }
    }
}
