/*
 * Answers the modal dialogs a form opens and records their text. A UI-thread timer scans
 * Application.OpenForms every 100 ms, sends each new modal form through Describe into Seen, and
 * applies the next queued action to it. The static helpers build those actions, pump messages, and
 * read private fields. The static constructor edits PATH once per process, before any test starts
 * a process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Answers the modal dialogs that a form opens, in order, from a timer of the UI thread, and
    /// keeps what each of them showed.
    /// </summary>
    public sealed class DialogDriver : IDisposable
    {
        /// <summary>
        /// Entries appear in the order the dialogs were first noticed, which is the index the tests
        /// assert on.
        /// </summary>
        public readonly List<string> Seen = new List<string>();
        private readonly Queue<Action<Form>> answers;
        /// <summary>
        /// Each form is answered once, because HashSet.Add returns false for a form still open from
        /// an earlier tick.
        /// </summary>
        private readonly HashSet<Form> handled = new HashSet<Form>();
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, and only while messages are pumped,
        /// including inside a modal loop.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 100 };

        static DialogDriver()
        {
            // netsh.exe of stubs/ stands in for Windows' netsh.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the base directory to the first folder holding stubs; trimming '/'
            // makes GetDirectoryName return the parent rather than the same folder.
            while (!Directory.Exists(Path.Combine(root, "stubs"))) {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            // Putting the folder first lets its netsh be found before any other; the ':' separator
            // is the Unix PATH form.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
            // A fresh path per process, so every run starts with an empty netsh state.
            Environment.SetEnvironmentVariable("NETSH_STUB_STATE", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
        }

        public DialogDriver(params Action<Form>[] answers)
        {
            this.answers = new Queue<Action<Form>>(answers);
            timer.Tick += (s, e) => AnswerOpenDialogs();
            timer.Start();
        }

        public static Action<Form> Answer(DialogResult result)
        {
            return form => form.DialogResult = result;
        }

        /// <summary>
        /// Types the path into an open or save file dialog and confirms it.
        /// </summary>
        public static Action<Form> ChooseFile(string path)
        {
            return form => {
                // The first editable combo box takes the path, and the first button not labelled
                // Cancel confirms it.
                form.Controls.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
                form.Controls.OfType<Button>().First(b => b.Text != "Cancel").PerformClick();
            };
        }

        public static void Pump(Func<bool> until)
        {
            // Gives up after 20 seconds, failing with "timed out".
            var end = DateTime.Now.AddSeconds(20);
            while (!until()) {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static T Get<T>(object target, string field)
        {
            // Reads only instance non-public fields declared on the runtime type of the target.
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static string Describe(Control control)
        {
            // When the control has a msgbox_text field, its value is added to the control's Text.
            var field = control.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            string text = control.Text + "\n" + (field == null ? "" : field.GetValue(control));
            // Adds the text of every child control recursively, one per line.
            return control.Controls.Cast<Control>().Aggregate(text, (all, child) => all + "\n" + Describe(child));
        }

        public void Dispose()
        {
            timer.Dispose();
        }

        private void AnswerOpenDialogs()
        {
            // ToList takes a snapshot first, because answering can close forms and change
            // OpenForms while it is being read.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && handled.Add(f)).ToList()) {
                // When the queue is empty, every later dialog gets OK.
                Seen.Add(Describe(form));
                (answers.Count > 0 ? answers.Dequeue() : Answer(DialogResult.OK))(form);
            }
        }
    }
}
