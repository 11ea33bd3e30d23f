using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace MultiprojectTimer
{
    /// <summary>
    /// Main window: the projects with their totals, and the timer
    /// </summary>
    public class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();

            // read the saved data; no file means no projects
            if (File.Exists(DataFile))
            {
                data.ReadXml(DataFile);
            }
            // Loaded rows are committed so that TaskForm's Cancel, which rejects all changes,
            // cannot undo them.
            data.AcceptChanges();

            buildList();
            eProject_TextChanged(null, null);
        }

        /// <summary>
        /// The data file: MultiprojectTimer/TimerData.xml under the user's application data
        /// </summary>
        private static string DataFile
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MultiprojectTimer");
                return Path.Combine(folder, "TimerData.xml");
            }
        }

        /// <summary>
        /// Commit the changes and write the data file
        /// </summary>
        private void save()
        {
            data.AcceptChanges();
            Directory.CreateDirectory(Path.GetDirectoryName(DataFile));
            data.WriteXml(DataFile);
        }

        /// <summary>
        /// Rebuild the project list and the project names from the dataset
        /// </summary>
        private void buildList()
        {
            eTasks.Items.Clear();
            // Clearing the names may clear the typed text too, so it is put back afterwards.
            string name = eProject.Text;
            eProject.Items.Clear();

            foreach (TimerDataSet.TaskRow task in data.Task.Rows)
            {
                // total the project's log
                int minutes = 0;
                foreach (TimerDataSet.LogRow lr in data.Log.Select("TaskNo=" + task.TaskNo))
                {
                    minutes += lr.Minutes;
                }

                ListViewItem item = new ListViewItem(new string[] { task.Name, Lib.MinutesToHM(minutes), Lib.MinutesToH(minutes) });
                item.Tag = task;
                eTasks.Items.Add(item);
                eProject.Items.Add(task.Name);
            }
            eProject.Text = name;
        }

        /// <summary>
        /// Log the running project, if any: one entry from its start time, adding the project
        /// when it is new
        /// </summary>
        private void stopRunning()
        {
            if (running == null)
                return;

            // The name is compared row by row, not in a Select filter, so it may hold any
            // character.
            TimerDataSet.TaskRow task = null;
            foreach (TimerDataSet.TaskRow t in data.Task.Rows)
            {
                if (t.Name == running)
                {
                    task = t;
                    break;
                }
            }
            if (task == null)
            {
                task = data.Task.AddTaskRow(running);
            }

            int minutes = (int)Math.Round(DateTime.Now.Subtract(startedAt).TotalMinutes);
            data.Log.AddLogRow(task, startedAt, minutes);
            running = null;

            save();
            buildList();
        }

        /// <summary>
        /// Start is enabled only while there is a project name, as OK in the task form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eProject_TextChanged(object sender, EventArgs e)
        {
            eStart.Enabled = eProject.Text.Trim().Length > 0;
        }

        /// <summary>
        /// Start timing the named project, logging the running one first
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eStart_Click(object sender, EventArgs e)
        {
            stopRunning();

            running = eProject.Text;
            startedAt = DateTime.Now;
            eAnimator.ResetStartTime(startedAt);
        }

        /// <summary>
        /// Stop timing and log the running project
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eStop_Click(object sender, EventArgs e)
        {
            stopRunning();
        }

        /// <summary>
        /// Edit the focused project in the task form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eEdit_Click(object sender, EventArgs e)
        {
            ListViewItem li = eTasks.FocusedItem;
            if (li == null)
                return;

            using (TaskForm tf = new TaskForm())
            {
                tf.Execute((TimerDataSet.TaskRow)li.Tag);
            }
            buildList();
            save();
        }

        /// <summary>
        /// Process a double-click as hitting the edit button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eTasks_DoubleClick(object sender, EventArgs e)
        {
            eEdit_Click(sender, e);
        }

        /// <summary>
        /// Log the running project before the window closes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            stopRunning();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.eProject = new System.Windows.Forms.ComboBox();
            this.eStart = new System.Windows.Forms.Button();
            this.eStop = new System.Windows.Forms.Button();
            this.eAnimator = new MultiprojectTimer.ProgressAnimator();
            this.eTasks = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.eEdit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Project:";
            // 
            // eProject
            // 
            this.eProject.Location = new System.Drawing.Point(62, 12);
            this.eProject.Name = "eProject";
            this.eProject.Size = new System.Drawing.Size(190, 21);
            this.eProject.TabIndex = 1;
            this.eProject.TextChanged += new System.EventHandler(this.eProject_TextChanged);
            // 
            // eStart
            // 
            this.eStart.Location = new System.Drawing.Point(258, 10);
            this.eStart.Name = "eStart";
            this.eStart.Size = new System.Drawing.Size(60, 23);
            this.eStart.TabIndex = 2;
            this.eStart.Text = "Start";
            this.eStart.UseVisualStyleBackColor = true;
            this.eStart.Click += new System.EventHandler(this.eStart_Click);
            // 
            // eStop
            // 
            this.eStop.Location = new System.Drawing.Point(324, 10);
            this.eStop.Name = "eStop";
            this.eStop.Size = new System.Drawing.Size(60, 23);
            this.eStop.TabIndex = 3;
            this.eStop.Text = "Stop";
            this.eStop.UseVisualStyleBackColor = true;
            this.eStop.Click += new System.EventHandler(this.eStop_Click);
            // 
            // eAnimator
            // 
            this.eAnimator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eAnimator.Location = new System.Drawing.Point(16, 42);
            this.eAnimator.Name = "eAnimator";
            this.eAnimator.Size = new System.Drawing.Size(368, 40);
            this.eAnimator.TabIndex = 4;
            // 
            // eTasks
            // 
            this.eTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eTasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.eTasks.FullRowSelect = true;
            this.eTasks.Location = new System.Drawing.Point(16, 90);
            this.eTasks.Name = "eTasks";
            this.eTasks.Size = new System.Drawing.Size(368, 190);
            this.eTasks.TabIndex = 5;
            this.eTasks.UseCompatibleStateImageBehavior = false;
            this.eTasks.View = System.Windows.Forms.View.Details;
            this.eTasks.DoubleClick += new System.EventHandler(this.eTasks_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Project";
            this.columnHeader1.Width = 200;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Time";
            this.columnHeader2.Width = 70;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Hours";
            this.columnHeader3.Width = 70;
            // 
            // eEdit
            // 
            this.eEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.eEdit.Location = new System.Drawing.Point(309, 288);
            this.eEdit.Name = "eEdit";
            this.eEdit.Size = new System.Drawing.Size(75, 23);
            this.eEdit.TabIndex = 6;
            this.eEdit.Text = "Edit";
            this.eEdit.UseVisualStyleBackColor = true;
            this.eEdit.Click += new System.EventHandler(this.eEdit_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 323);
            this.Controls.Add(this.eEdit);
            this.Controls.Add(this.eTasks);
            this.Controls.Add(this.eAnimator);
            this.Controls.Add(this.eStop);
            this.Controls.Add(this.eStart);
            this.Controls.Add(this.eProject);
            this.Controls.Add(this.label1);
            this.Name = "MainForm";
            this.Text = "Multiproject Timer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox eProject;
        private System.Windows.Forms.Button eStart;
        private System.Windows.Forms.Button eStop;
        private ProgressAnimator eAnimator;
        private System.Windows.Forms.ListView eTasks;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Button eEdit;
        private TimerDataSet data = new TimerDataSet();
        private string running;
        private DateTime startedAt;
    }
}
