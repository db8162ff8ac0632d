using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using XSOC_Gui;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XSOC_Gui.Tests
{
    /// <summary>
    /// Each test gets a shown guiForm, made in a folder that holds an xsoc.dat, and reaches its
    /// private members the way the program uses them. The board stand-in is on /dev/ttyUSB9.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected const string PORT = "/dev/ttyUSB9";
        private const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        protected static readonly int SAVE_REG_ADDR = (ushort)typeof(guiForm).GetField("SAVE_REG_ADDR", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        private static readonly string sharedDir = NewDir();
        protected static string LastMessage = "";
        private static readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        private readonly HashSet<Form> answering = new HashSet<Form>();
        private readonly List<string> unexpected = new List<string>();
        protected guiForm form;
        protected readonly string dir;

        protected FormTest() : this(sharedDir) { }

        protected FormTest(string dir)
        {
            this.dir = dir;
            Directory.SetCurrentDirectory(dir);
            Application.Idle += AnswerDialogs;
            if (!File.Exists(Path.Combine(dir, "xsoc.dat"))) Answer(DialogResult.OK);
            form = new guiForm();
            form.Show();
            Pump();
        }

        public void Dispose()
        {
            Set("sourceTextChanged", false);
            form.Close();
            form.Dispose();
            Application.Idle -= AnswerDialogs;
            answers.Clear();
            Assert.Empty(unexpected);
        }

        protected static string NewDir()
        {
            string newDir = Path.Combine(Path.GetTempPath(), "xsoc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(newDir);
            return newDir;
        }

        protected static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, ALL).GetValue(owner);
        protected T Get<T>(string name) => Field<T>(form, name);
        protected void Set(string name, object value) => form.GetType().GetField(name, ALL).SetValue(form, value);
        protected object Call(string name, params object[] args) => form.GetType().GetMethod(name, ALL).Invoke(form, args);
        protected void Click(string name) => Get<ToolStripItem>(name).PerformClick();
        protected string Status => Get<ToolStripStatusLabel>("processToolStripStatusLabel").Text;

        /// <summary>Types the text into the box as keys, then Enter.</summary>
        protected void Enter(string box, string text)
        {
            TextBox textBox = Get<TextBox>(box);
            textBox.Text = text;
            typeof(Control).GetMethod("OnKeyPress", ALL).Invoke(textBox, new object[] { new KeyPressEventArgs('\r') });
        }

        /// <summary>Writes a C source, opens it and compiles it from the Build menu.</summary>
        protected void Compile(string name, string source)
        {
            File.WriteAllText(Path.Combine(dir, name + ".c"), source);
            Call("openSourceFile", Path.Combine(dir, name + ".c"));
            Click("compileToolStripMenuItem");
        }

        protected string[] Listing => Get<RichTextBox>("lstRichTextBox").Lines;

        protected void OpenPort()
        {
            // The port's reader reports to the UI thread through this context, as in the program;
            // xunit's own would wait for the reader at the end of the test.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Get<ToolStripComboBox>("portsToolStripComboBox").SelectedItem = PORT;
            Assert.Equal(PORT + " open", Status);
        }

        protected ushort ReadWord(int addr) => (ushort)Call("debmonReadWord", (ushort)addr);
        protected byte ReadByte(int addr) => (byte)Call("debmonReadByte", (ushort)addr);
        protected void WriteWord(int addr, int data) => Call("debmonWriteWord", (ushort)addr, (ushort)data);

        /// <summary>
        /// Sets one user I/O group's register sizes and read-only flags through Settings > User
        /// I/O Names, as a user would.
        /// </summary>
        protected void SetUserIOLayout(int group, bool[] wordSizes, bool[] readOnly, string tabName)
        {
            Answer(dialog =>
            {
                Field<TextBox[]>(dialog, "tabNameTextBoxes")[group].Text = tabName;
                for (int j = 0; j < 4; j++)
                {
                    Field<CheckBox[,]>(dialog, "wordSizeCheckBoxes")[group, j].Checked = wordSizes[j];
                    Field<CheckBox[,]>(dialog, "readOnlyCheckBoxes")[group, j].Checked = readOnly[j];
                }
                Field<Button>(dialog, "okButton").PerformClick();
            });
            // With no port open, reloading the layout reads the board and says so.
            if (!Get<System.IO.Ports.SerialPort>("serialPort1").IsOpen) Answer(DialogResult.OK);
            Click("userIONamesToolStripMenuItem");
        }

        /// <summary>Runs the message loop until the condition holds, five seconds at most.</summary>
        protected static void Pump(Func<bool> done = null)
        {
            Stopwatch waited = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
                Assert.True(waited.ElapsedMilliseconds < 5000, "timed out");
            } while (done != null && !done());
        }

        /// <summary>
        /// Acts on the next modal dialog not yet answered, from inside the message loop that shows it.
        /// </summary>
        protected static void Answer(Action<Form> act)
        {
            answers.Enqueue(act);
        }

        /// <summary>
        /// Answers the next message box and keeps its text in LastMessage.
        /// </summary>
        protected static void Answer(DialogResult result)
        {
            LastMessage = "";
            Answer(dialog =>
            {
                LastMessage = MessageText(dialog);
                dialog.DialogResult = result;
            });
        }

        private static string MessageText(Form dialog) => dialog.GetType().GetField("msgbox_text", ALL)?.GetValue(dialog) as string ?? dialog.Text;

        /// <summary>
        /// Hands a modal dialog to the answer a test gave; one that no test expected is closed and
        /// fails the test, so it cannot hang the run.
        /// </summary>
        private void AnswerDialogs(object sender, EventArgs e)
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f.DialogResult == DialogResult.None);
            if (dialog == null || answering.Contains(dialog)) return;
            Action<Form> act = answers.Count > 0 ? answers.Dequeue() : d => { unexpected.Add(MessageText(d)); d.DialogResult = DialogResult.Cancel; };
            answering.Add(dialog);
            act(dialog);
            answering.Remove(dialog);
        }
    }
}
