/*
 * Tests the timer's forms end to end in xUnit. Each test gets its own temp folder, and MainForm's
 * data file resolves into it. A test seeds that file with SaveData, opens forms, presses their
 * buttons and reads private fields through reflection. Modal dialogs block the calling thread, so
 * OnDialog arms a timer before the call that opens one; the timer's tick runs in the dialog's own
 * message loop and drives the dialog to its close. Parallel runs are off because the environment
 * variable, the thread culture and Application.OpenForms are shared by the whole process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MultiprojectTimer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiprojectTimer.Tests
{
    /// <summary>
    /// Drives the forms through their own controls, with the data file in a temp folder
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder and never
        /// sees another test's data file.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), "mpt-" + Guid.NewGuid().ToString("N"));

        public JobTests()
        {
            // On Unix, .NET resolves SpecialFolder.ApplicationData from XDG_CONFIG_HOME, which
            // places MainForm's data file under home.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            // Fixes number formatting, so expected strings such as "1.50" do not depend on the
            // machine's decimal separator.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            // The open forms are copied first because disposing a form removes it from
            // Application.OpenForms, which would break the enumeration.
            foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
                f.Dispose();
            if (Directory.Exists(home))
                Directory.Delete(home, true);
        }

        private string DataFile => Path.Combine(home, "MultiprojectTimer", "TimerData.xml");

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field fails here with a
        /// NullReferenceException.
        /// </summary>
        private static T Get<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static void Set(object o, string name, object value) =>
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

        /// <summary>
        /// PerformClick raises Click only when the button can be selected, so its form must be
        /// shown and the button enabled.
        /// </summary>
        private static void Click(object form, string button) => Get<Button>(form, button).PerformClick();

        /// <summary>
        /// Runs act on the next dialog of type T once it shows
        /// </summary>
        private static void OnDialog<T>(Action<T> act) where T : Form
        {
            // The WinForms timer ticks on the UI thread, and that thread also serves the nested
            // message loop that ShowDialog runs.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T found = null;
                foreach (Form f in Application.OpenForms)
                    if (f is T t && t.Visible) found = t;
                if (found == null) return;
                // The timer is disposed before act runs, because act may open a nested dialog
                // whose message loop would tick this timer again and rerun act.
                timer.Dispose();
                act(found);
            };
            // OnDialog must be called before the call that opens the dialog, because that call
            // does not return until the dialog closes.
            timer.Start();
        }

        /// <summary>
        /// Takes name and minutes pairs and gives each name a new project with one log entry at a
        /// fixed start. It then writes the file and returns the dataset with its rows still
        /// uncommitted.
        /// </summary>
        private TimerDataSet SaveData(params object[] nameMinutes)
        {
            var data = new TimerDataSet();
            for (int i = 0; i < nameMinutes.Length; i += 2)
            {
                var task = data.Task.AddTaskRow((string)nameMinutes[i]);
                data.Log.AddLogRow(task, new DateTime(2026, 1, 2, 9, 0, 0), (int)nameMinutes[i + 1]);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(DataFile));
            data.WriteXml(DataFile);
            return data;
        }

        private static TimerDataSet Read(string file)
        {
            var data = new TimerDataSet();
            data.ReadXml(file);
            return data;
        }

        private static MainForm Open()
        {
            var form = new MainForm();
            form.Show();
            return form;
        }

        private static string[] Row(MainForm form, int i)
        {
            var item = Get<ListView>(form, "eTasks").Items[i];
            return new[] { item.SubItems[0].Text, item.SubItems[1].Text, item.SubItems[2].Text };
        }

        [Fact]
        public void J1_StartsEmptyWithoutFileAndWithTheSavedProjects()
        {
            // With no data file the list starts empty; the second form then loads both seeded
            // projects in file order, one combo name each.
            Assert.Empty(Get<ListView>(Open(), "eTasks").Items);
            SaveData("Alpha", 5, "Beta", 7);
            var form = Open();
            Assert.Equal("Beta", Row(form, 1)[0]);
            Assert.Equal(2, Get<ComboBox>(form, "eProject").Items.Count);
        }

        [Fact]
        public void J3_ListShowsEachProjectsTotal()
        {
            // 60 + 30 minutes give 90, which shows as "1:30" and as 1.5 hours, "1.50".
            var data = SaveData("Alpha", 60);
            data.Log.AddLogRow((TimerDataSet.TaskRow)data.Task.Rows[0], DateTime.Now, 30);
            data.WriteXml(DataFile);
            Assert.Equal(new[] { "Alpha", "1:30", "1.50" }, Row(Open(), 0));
        }

        [Fact]
        public void J4_StartAndStopLogsTheProject()
        {
            var form = Open();
            var name = Get<ComboBox>(form, "eProject");
            // A whitespace-only name trims to nothing, which disables Start.
            name.Text = "  ";
            Assert.False(Get<Button>(form, "eStart").Enabled);
            // The apostrophe and quotes check that such a name survives the name match in
            // stopRunning and the XML round trip.
            name.Text = "Bob's \"work\"";
            Click(form, "eStart");
            var started = Get<DateTime>(form, "startedAt");
            Assert.Equal(started, Get<DateTime>(Get<ProgressAnimator>(form, "eAnimator"), "startedAt"));
            // Backdated by 90.2 minutes, Math.Round of a little over 90.2 gives 90, so the list
            // shows "1:30" and "1.50".
            Set(form, "startedAt", started.AddMinutes(-90.2));
            Click(form, "eStop");
            Assert.Equal(new[] { "Bob's \"work\"", "1:30", "1.50" }, Row(form, 0));
            var log = (TimerDataSet.LogRow)Read(DataFile).Log.Rows[0];
            Assert.Equal(90, log.Minutes);
            Assert.Equal(started.AddMinutes(-90.2), log.StartedAt);
            // Starting and stopping the same name again adds an entry to the existing project
            // instead of creating a second project.
            name.Text = "Bob's \"work\"";
            Click(form, "eStart");
            Click(form, "eStop");
            Assert.Single(Get<ListView>(form, "eTasks").Items);
        }

        [Fact]
        public void J5_StartingAnotherProjectLogsTheRunningOne()
        {
            var form = Open();
            var name = Get<ComboBox>(form, "eProject");
            name.Text = "A";
            Click(form, "eStart");
            // Ten minutes back: starting B logs A first, which gives "0:10" and 10 / 60 = 0.1667,
            // shown as "0.17".
            Set(form, "startedAt", DateTime.Now.AddMinutes(-10));
            name.Text = "B";
            Click(form, "eStart");
            Assert.Equal(new[] { "A", "0:10", "0.17" }, Row(form, 0));
            Assert.Equal("B", Get<string>(form, "running"));
        }

        [Fact]
        public void J6_ClosingWhileRunningLogsAndSaves()
        {
            var form = Open();
            Get<ComboBox>(form, "eProject").Text = "Kept";
            Click(form, "eStart");
            Set(form, "startedAt", DateTime.Now.AddMinutes(-5));
            // Close raises FormClosing, whose stopRunning saves the five minutes; a new form then
            // reads them back as "0:05" and "0.08".
            form.Close();
            Assert.Equal(new[] { "Kept", "0:05", "0.08" }, Row(Open(), 0));
        }

        [Fact]
        public void J7_EditCancelsOrRenamesTheProject()
        {
            SaveData("Old", 5);
            var form = Open();
            Get<ListView>(form, "eTasks").Items[0].Focused = true;
            // Cancel undoes the rename and the deleted entry
            OnDialog<TaskForm>(tf =>
            {
                Get<TextBox>(tf, "eName").Text = "Renamed";
                Get<ListView>(tf, "eLog").Items[0].Focused = true;
                Click(tf, "eDelete");
                Click(tf, "eCancel");
            });
            Click(form, "eEdit");
            // Cancel leaves the name and the deleted 5-minute entry as they were.
            Assert.Equal(new[] { "Old", "0:05", "0.08" }, Row(form, 0));
            Get<ListView>(form, "eTasks").Items[0].Focused = true;
            OnDialog<TaskForm>(tf =>
            {
                Get<TextBox>(tf, "eName").Text = "New";
                Click(tf, "eOK");
            });
            Click(form, "eEdit");
            Assert.Equal("New", Row(form, 0)[0]);
            Assert.Equal("New", ((TimerDataSet.TaskRow)Read(DataFile).Task.Rows[0]).Name);
        }

        [Fact]
        public void J7_BlankNameDisablesOkAndOkWithoutEntriesDeletes()
        {
            var data = SaveData("Keep", 5, "Empty", 7);
            // Committed as MainForm commits loaded rows, so the dialog's changes start from
            // unchanged rows.
            data.AcceptChanges();
            OnDialog<TaskForm>(tf =>
            {
                // A blank name disables OK. Deleting Empty's only entry and pressing OK then
                // removes that project and leaves Keep's project and entry alone.
                Get<TextBox>(tf, "eName").Text = " ";
                Assert.False(Get<Button>(tf, "eOK").Enabled);
                Get<TextBox>(tf, "eName").Text = "Empty";
                Get<ListView>(tf, "eLog").Items[0].Focused = true;
                Click(tf, "eDelete");
                Click(tf, "eOK");
            });
            new TaskForm().Execute((TimerDataSet.TaskRow)data.Task.Rows[1]);
            Assert.Single(data.Task.Rows);
            Assert.Single(data.Log.Rows);
        }

        [Fact]
        public void J8_WorkLogAddEditDeleteInStartOrder()
        {
            var data = SaveData("P", 5);
            var task = (TimerDataSet.TaskRow)data.Task.Rows[0];
            // This entry starts earlier than the seeded one, so in start order it is listed first,
            // as "0:03".
            data.Log.AddLogRow(task, new DateTime(2025, 1, 1), 3);
            OnDialog<TaskForm>(tf =>
            {
                var eLog = Get<ListView>(tf, "eLog");
                Assert.Equal("0:03", eLog.Items[0].SubItems[1].Text);
                // The inner dialog is armed from inside the outer action; the outer timer is
                // already disposed, so only this one ticks.
                OnDialog<LogForm>(lf =>
                {
                    // A new entry opens with 15 minutes and is listed at index 2.
                    Assert.Equal(15, Get<NumericUpDown>(lf, "eMinutes").Value);
                    Click(lf, "eOK");
                });
                Click(tf, "eAdd");
                Assert.Equal("0:15", eLog.Items[2].SubItems[1].Text);
                // Index 1 is the seeded 5-minute entry, changed to 6; deleting index 0 then drops
                // the 3-minute one, which leaves two rows after OK.
                eLog.Items[1].Focused = true;
                OnDialog<LogForm>(lf =>
                {
                    Get<NumericUpDown>(lf, "eMinutes").Value = 6;
                    Click(lf, "eOK");
                });
                Click(tf, "eEdit");
                Assert.Equal("0:06", eLog.Items[1].SubItems[1].Text);
                eLog.Items[0].Focused = true;
                Click(tf, "eDelete");
                Assert.Equal(2, eLog.Items.Count);
                Click(tf, "eOK");
            });
            new TaskForm().Execute(task);
            Assert.Equal(2, data.Log.Rows.Count);
        }

        [Fact]
        public void J9_LogFormWritesOnOkOnly()
        {
            var data = SaveData("P", 5);
            var log = (TimerDataSet.LogRow)data.Log.Rows[0];
            var when = new DateTime(2026, 3, 4, 10, 20, 0);
            // Cancel runs first, so the second pass still sees the row's original start and its 5
            // minutes before OK writes 42 and the new start.
            foreach (var button in new[] { "eCancel", "eOK" })
            {
                OnDialog<LogForm>(lf =>
                {
                    Assert.Equal(log.StartedAt, Get<DateTimePicker>(lf, "eStartedAt").Value);
                    Get<DateTimePicker>(lf, "eStartedAt").Value = when;
                    Get<NumericUpDown>(lf, "eMinutes").Value = 42;
                    Click(lf, button);
                });
                new LogForm().Execute(log);
                Assert.Equal(button == "eOK" ? 42 : 5, log.Minutes);
            }
            Assert.Equal(when, log.StartedAt);
        }

        [Fact]
        public void J10_AnimatorShowsElapsedAndRedrawsAfterResize()
        {
            var animator = new ProgressAnimator { Size = new System.Drawing.Size(200, 40) };
            var form = new Form();
            form.Controls.Add(animator);
            form.Show();
            // Going back 25 h 3 min 4 s, the hours run past 24 rather than wrapping, which gives
            // "25:03:04".
            animator.ResetStartTime(DateTime.Now - new TimeSpan(25, 3, 4));
            var tick = typeof(ProgressAnimator).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
            tick.Invoke(animator, new object[] { null, EventArgs.Empty });
            Assert.Equal("25:03:04", Get<Label>(animator, "eTime").Text);
            // Resizing drops the gbuf buffer and moves the label to Left 60; the next tick builds
            // a new buffer.
            animator.Height = 60;
            Assert.Null(Get<object>(animator, "gbuf"));
            Assert.Equal(60, Get<Label>(animator, "eTime").Left);
            tick.Invoke(animator, new object[] { null, EventArgs.Empty });
            Assert.NotNull(Get<object>(animator, "gbuf"));
        }

        [Fact]
        public void LibFormats()
        {
            // 65 minutes is "1:05", 1500 stays "25:00" past a day, and 20 / 60 = 0.333 rounds to
            // "0.33".
            Assert.Equal("1:05", Lib.MinutesToHM(65));
            Assert.Equal("25:00", Lib.MinutesToHM(1500));
            Assert.Equal("0.33", Lib.MinutesToH(20));
        }
    }
}
