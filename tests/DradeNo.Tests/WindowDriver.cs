using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DradeNo.Forms;
using Xunit;
using Rows = System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>;

namespace DradeNo.Tests
{
    /// <summary>
    /// MainForm on a fresh farm; a WinForms timer answers the dialogs a test expects, and records and
    /// dismisses message boxes and any other modal dialog that no answer expects.
    /// </summary>
    internal sealed class MainWindow : IDisposable
    {
        const string LoopError = "Error in the message loop: ";
        public readonly Farm Farm = new Farm();
        public readonly MainForm Form;
        public readonly List<string> Messages = new List<string>();
        readonly List<(Func<Form, bool> Match, Action<Form> Act)> answers = new List<(Func<Form, bool>, Action<Form>)>();
        readonly HashSet<Form> answered = new HashSet<Form>();
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        readonly SynchronizationContext context = SynchronizationContext.Current;

        /// <summary>Prepares the farm (arrange), shows MainForm on it and selects the tab once every tab has loaded.</summary>
        public MainWindow(Action<Farm> arrange = null, int tab = 0)
        {
            Environment.SetEnvironmentVariable("SP_FARM_HOME", Farm.Home);
            // The program runs one farm a process: forget the configuration a previous test's farm left.
            typeof(MLStatisticsInfo).GetField("localConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            arrange?.Invoke(Farm);
            // The workers report to the window's thread, as under Application.Run.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Application.ThreadException += OnError;
            timer.Tick += Tick;
            timer.Start();
            Form = new MainForm();
            Form.Show();
            Until(() => Idle() && Row(CommonStrings.GnrlInfDisabledTimer) != null);
            Tab(tab);
        }

        public T Get<T>(string name) where T : Control => Find<T>(Form, name);

        public void Click(string button) => Click(Form, button);

        public void Click(Control parent, string button) => Find<Button>(parent, button).PerformClick();

        /// <summary>
        /// Clicks the button, pumps until the window is idle and every expected dialog answered, and
        /// returns the texts of the messages shown meanwhile, which must be as many as expected.
        /// </summary>
        public List<string> ClickAndWait(string button, int messages = 0)
        {
            int before = Messages.Count;
            Click(button);
            Settle();
            var shown = Messages.Skip(before).ToList();
            Assert.True(shown.Count == messages, "Messages: " + string.Join(" || ", shown));
            return shown;
        }

        /// <summary>Waits until no tab loads, every expected dialog is answered and late messages had time to show.</summary>
        public void Settle()
        {
            Until(() => Idle() && answers.Count == 0);
            var end = DateTime.Now.AddMilliseconds(300);
            Until(() => DateTime.Now > end);
        }

        public void Tab(int index)
        {
            Get<TabControl>("mainTab").SelectedIndex = index;
            Until(Idle);
        }

        /// <summary>The value of a General information row; null while the row is not there.</summary>
        public string Row(string attribute) => Table(Get<DataGridView>("overallGridView")).Where(r => r["Attribute"] == attribute).Select(r => r["Value"]).FirstOrDefault();

        public void Refresh()
        {
            Click("refreshOverall");
            Until(() => Idle() && Row(CommonStrings.GnrlInfDisabledTimer) != null);
        }

        /// <summary>Selects the rows of the named jobs (if any) on the Timer jobs tab; returns the grid's rows.</summary>
        public Rows Jobs(params string[] names)
        {
            Tab(1);
            var grid = Get<DataGridView>("jobsDtGrdVw");
            if (names.Length > 0)
            {
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().ToList().ForEach(r => r.Selected = names.Contains(Convert.ToString(r.Cells[CommonStrings.JobsTblJobName].Value)));
            }
            return Table(grid);
        }

        public Dictionary<string, string> Job(string name) => Jobs().SingleOrDefault(r => r[CommonStrings.JobsTblJobName] == name);

        /// <summary>Opens the Databases dialog with the statistics database's fields filled, SQL authentication.</summary>
        public StatQueueDatabases Databases(string server, string database)
        {
            Click("databasesBtn");
            var dialog = Open<StatQueueDatabases>();
            Find<RadioButton>(dialog, "statDBRadioBtn").Checked = Find<RadioButton>(dialog, "sqlAuthRadioBtn").Checked = true;
            var fields = new[] { "serverNameStatDB", server, "dbNameStatDB", database, "loginTxt", "sa", "passwordTxt", "sa" };
            for (int i = 0; i < fields.Length; i += 2)
            {
                Find<TextBox>(dialog, fields[i]).Text = fields[i + 1];
            }
            return dialog;
        }

        public void UntilDone(StatQueueDatabases dialog)
        {
            var status = Find<StatusStrip>(dialog, "statusStrip1").Items["toolStripStatusLabel1"];
            Until(() => status.Text == "Completed" && Find<Button>(dialog, "createBtn").Enabled);
            Until(() => Idle() && Row(CommonStrings.GnrlInfDisabledTimer) != null);
            Assert.DoesNotContain(Messages, m => m.StartsWith("Error"));
        }

        public T Open<T>() where T : Form
        {
            Until(() => Application.OpenForms.OfType<T>().Any(f => f.Visible));
            return Application.OpenForms.OfType<T>().Last();
        }

        public void Answer<T>(Action<T> act) where T : Form => answers.Add((f => f is T, f => act((T)f)));

        public void AnswerMessage(string button) => answers.Add((f => f.GetType().Name == "MessageBoxForm", f => All(f).OfType<Button>().First(b => b.Text == button).PerformClick()));

        /// <summary>Answers the next file dialog (Mono's own form) with the path, as a user types it.</summary>
        public void AnswerFile(string path)
        {
            answers.Add((f => Field(f, "owner") is FileDialog, f =>
            {
                var dialog = Field(f, "owner");
                ((ComboBox)Field(dialog, "fileNameComboBox")).Text = path;
                ((Button)Field(dialog, "openSaveButton")).PerformClick();
            }));
        }

        /// <summary>True when no tab of MainForm is loading (its is_*Loading flags).</summary>
        public bool Idle()
        {
            return typeof(MainForm).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(f => f.Name.StartsWith("is_") && f.FieldType == typeof(bool)).All(f => !(bool)f.GetValue(Form));
        }

        public void Until(Func<bool> condition)
        {
            Assert.True(Pump(condition, 90), "Timed out. Messages shown: " + string.Join(" || ", Messages));
            Assert.DoesNotContain(Messages, m => m.StartsWith(LoopError));
        }

        static bool Pump(Func<bool> condition, int seconds)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(20))
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
            }
            return true;
        }

        void OnError(object sender, ThreadExceptionEventArgs e) => Messages.Add(LoopError + e.Exception);

        void Tick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !answered.Contains(f)).ToList())
            {
                bool message = form.GetType().Name == "MessageBoxForm";
                int index = answers.FindIndex(a => a.Match(form));
                if (index < 0 && !message && !form.Modal)
                {
                    // A window the test drives itself.
                    continue;
                }
                if (message || index < 0)
                {
                    Messages.Add(Convert.ToString(Field(form, "msgbox_text") ?? form.GetType().Name + ": " + form.Text));
                }
                Action<Form> act = index >= 0 ? answers[index].Act : message ? f => All(f).OfType<Button>().First().PerformClick() : (Action<Form>)(f => f.Close());
                if (index >= 0)
                {
                    answers.RemoveAt(index);
                }
                answered.Add(form);
                // Acted on from the message loop, not here: the act may open a modal dialog of its own.
                form.BeginInvoke(new Action(() => act(form)));
            }
        }

        public void Dispose()
        {
            try
            {
                Pump(Idle, 30);
                timer.Stop();
                timer.Dispose();
                Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList().ForEach(f => f.Close());
                Form.Close();
                Form.Dispose();
                Application.DoEvents();
            }
            finally
            {
                Application.ThreadException -= OnError;
                SynchronizationContext.SetSynchronizationContext(context);
                Farm.Dispose();
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        public static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public static Rows Table(DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => grid.Columns.Cast<DataGridViewColumn>().ToDictionary(c => c.Name, c => Convert.ToString(r.Cells[c.Index].Value))).ToList();
        }

        /// <summary>A field of an object or of its base types, by name; null when there is none.</summary>
        static object Field(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }
            return null;
        }
    }
}
