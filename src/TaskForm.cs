using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace MultiprojectTimer
{
    /// <summary>
    /// User form for editing a task
    /// </summary>
    public class TaskForm : Form
    {
        public TaskForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Execute the task form
        /// </summary>
        /// <param name="task">existing task row</param>
        public void Execute(TimerDataSet.TaskRow task)
        {
            // The row is kept in a field so the Add, Edit and Delete handlers can reach it and its
            // dataset.
            this.task = task;

            // set the task name
            eName.Text = task.Name;     // task name
            // Called by hand because setting Text may not raise the event when the value is
            // unchanged, and OK must reflect the initial name.
            eName_TextChanged(null, null);

            // and build the task log
            buildLog();

            // run the form
            if (ShowDialog() != DialogResult.OK)
            {
                // reject all the changes in the task
                task.Table.DataSet.RejectChanges();
                // Cancel rejects changes across the whole dataset, not just this task, so any log
                // rows added, edited or deleted in this dialog are undone too.
                return;
            }

            // set the task name
            task.Name = eName.Text;

            // A task left with no log entries is deleted rather than kept empty; AcceptChanges
            // then commits the deletion along with the other changes.
            if (eLog.Items.Count == 0)
            {
                // no log items, so delete the task
                task.Delete();
            }
            // save the changes
            task.Table.DataSet.AcceptChanges();
        }

        /// <summary>
        /// Rebuild the task log from the dataset - useful for updating the display list
        /// after adding or removing records
        /// </summary>
        private void buildLog()
        {
            // empty the log table
            eLog.Items.Clear();

            // get child records
            TimerDataSet.LogRow[] dr = (TimerDataSet.LogRow[])task.Table.ChildRelations[0].ChildTable.Select("TaskNo=" + task.TaskNo, "StartedAt");

            // Rows come from the first child relation of the task table, filtered by TaskNo and
            // sorted by StartedAt, so the list shows sessions in time order.
            foreach(TimerDataSet.LogRow lr in dr)
            {
                ListViewItem item = new ListViewItem(new string[]{lr.StartedAt.ToString(), Lib.MinutesToHM(lr.Minutes)});
                // The row is stored in Tag so Edit and Delete act on the dataset row directly
                // rather than on the displayed text.
                item.Tag = lr;
                eLog.Items.Add(item);
            }
        }

        /// <summary>
        /// Handle text change changes which now the same as enabled changes - if there is a task name, then 
        /// we can OK. Otherwise we cannot !
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eName_TextChanged(object sender, EventArgs e)
        {
            // OK is enabled only when the name has something other than whitespace.
            eOK.Enabled = eName.Text.Trim().Length > 0;
        }

        /// <summary>
        /// Process a double-click as hitting the edit list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eLog_DoubleClick(object sender, EventArgs e)
        {
            eEdit_Click(sender, e);
        }

        /// <summary>
        /// Add a new log item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eAdd_Click(object sender, EventArgs e)
        {
            // add a new log record
            TimerDataSet.LogRow r = ((TimerDataSet)task.Table.DataSet).Log.AddLogRow(task, DateTime.Now, 15);
            // The new row is already in the Log table before the dialog opens, with the current
            // time and 15 minutes as defaults.
            using(LogForm lf = new LogForm())
            {
                // edit the new record
                lf.Execute(r);
            }
            // rebuild the list
            buildLog();
        }

        /// <summary>
        /// Edit an existing log record
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eEdit_Click(object sender, EventArgs e)
        {
            // The focused item is used, so Edit and Delete act on nothing when no row has focus.
            ListViewItem li = eLog.FocusedItem;
            if (li == null)
                return;

            // edit the existing record
            TimerDataSet.LogRow r = (TimerDataSet.LogRow)li.Tag;
            using(LogForm lf = new LogForm())
            {
                lf.Execute(r);
            }
            buildLog();
        }

        /// <summary>
        /// Delete an existing log record
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eDelete_Click(object sender, EventArgs e)
        {
            ListViewItem li = eLog.FocusedItem;
            if (li == null)
                return;

            // delete the existing record
            ((System.Data.DataRow)li.Tag).Delete();
            // The list is rebuilt because deleted rows drop out of Select, so the removed entry
            // disappears from view.
            buildLog();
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
        /// In general, you should never need to edit this routine. It is used by
        /// the form editor to push design information about the form into C# objects
        /// that fine-tune the new form against properties established by the lable
        /// and text controls placed on the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.eName = new System.Windows.Forms.TextBox();
            this.eLog = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.eOK = new System.Windows.Forms.Button();
            this.eCancel = new System.Windows.Forms.Button();
            this.eAdd = new System.Windows.Forms.Button();
            this.eEdit = new System.Windows.Forms.Button();
            this.eDelete = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Project:";
            // 
            // eName
            // 
            this.eName.Location = new System.Drawing.Point(75, 10);
            this.eName.Name = "eName";
            this.eName.Size = new System.Drawing.Size(212, 20);
            this.eName.TabIndex = 1;
            this.eName.TextChanged += new System.EventHandler(this.eName_TextChanged);
            // 
            // eLog
            // 
            this.eLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.eLog.FullRowSelect = true;
            this.eLog.Location = new System.Drawing.Point(6, 19);
            this.eLog.Name = "eLog";
            this.eLog.Size = new System.Drawing.Size(267, 176);
            this.eLog.TabIndex = 2;
            this.eLog.UseCompatibleStateImageBehavior = false;
            this.eLog.View = System.Windows.Forms.View.Details;
            this.eLog.DoubleClick += new System.EventHandler(this.eLog_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Worked Starting";
            this.columnHeader1.Width = 133;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Time";
            this.columnHeader2.Width = 81;
            // 
            // eOK
            // 
            this.eOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.eOK.Location = new System.Drawing.Point(215, 261);
            this.eOK.Name = "eOK";
            this.eOK.Size = new System.Drawing.Size(75, 23);
            this.eOK.TabIndex = 3;
            this.eOK.Text = "OK";
            this.eOK.UseVisualStyleBackColor = true;
            // 
            // eCancel
            // 
            this.eCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.eCancel.Location = new System.Drawing.Point(296, 261);
            this.eCancel.Name = "eCancel";
            this.eCancel.Size = new System.Drawing.Size(75, 23);
            this.eCancel.TabIndex = 3;
            this.eCancel.Text = "Cancel";
            this.eCancel.UseVisualStyleBackColor = true;
            // 
            // eAdd
            // 
            this.eAdd.Location = new System.Drawing.Point(280, 67);
            this.eAdd.Name = "eAdd";
            this.eAdd.Size = new System.Drawing.Size(75, 23);
            this.eAdd.TabIndex = 4;
            this.eAdd.Text = "Add";
            this.eAdd.UseVisualStyleBackColor = true;
            this.eAdd.Click += new System.EventHandler(this.eAdd_Click);
            // 
            // eEdit
            // 
            this.eEdit.Location = new System.Drawing.Point(280, 96);
            this.eEdit.Name = "eEdit";
            this.eEdit.Size = new System.Drawing.Size(75, 23);
            this.eEdit.TabIndex = 4;
            this.eEdit.Text = "Edit";
            this.eEdit.UseVisualStyleBackColor = true;
            this.eEdit.Click += new System.EventHandler(this.eEdit_Click);
            // 
            // eDelete
            // 
            this.eDelete.Location = new System.Drawing.Point(280, 125);
            this.eDelete.Name = "eDelete";
            this.eDelete.Size = new System.Drawing.Size(75, 23);
            this.eDelete.TabIndex = 4;
            this.eDelete.Text = "Delete";
            this.eDelete.UseVisualStyleBackColor = true;
            this.eDelete.Click += new System.EventHandler(this.eDelete_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.eLog);
            this.groupBox1.Controls.Add(this.eDelete);
            this.groupBox1.Controls.Add(this.eAdd);
            this.groupBox1.Controls.Add(this.eEdit);
            this.groupBox1.Location = new System.Drawing.Point(16, 36);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(363, 205);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Work Log";
            // 
            // TaskForm
            // 
            this.AcceptButton = this.eOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.eCancel;
            this.ClientSize = new System.Drawing.Size(388, 295);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.eCancel);
            this.Controls.Add(this.eOK);
            this.Controls.Add(this.eName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaskForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Task";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox eName;
        private System.Windows.Forms.ListView eLog;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button eOK;
        private System.Windows.Forms.Button eCancel;
        private System.Windows.Forms.Button eAdd;
        private System.Windows.Forms.Button eEdit;
        private System.Windows.Forms.Button eDelete;
        private System.Windows.Forms.GroupBox groupBox1;
        private TimerDataSet.TaskRow task;
    }
}
