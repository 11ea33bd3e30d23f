/*
 * Shows a log row's start time and minutes in a modal dialog, and writes both back only when the
 * dialog closes with OK. Cancel, Escape through CancelButton, or any other result leaves the row
 * untouched.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace MultiprojectTimer
{
    /// <summary>
    /// User form for editing one entry of a task's work log
    /// </summary>
    public class LogForm : Form
    {
        public LogForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Execute the log form
        /// </summary>
        /// <param name="log">existing log row</param>
        public void Execute(TimerDataSet.LogRow log)
        {
            // show the entry
            eStartedAt.Value = log.StartedAt;
            // The box accepts 0 to int.MaxValue, so a Minutes value outside that range makes this
            // assignment throw.
            eMinutes.Value = log.Minutes;

            // run the form; Cancel leaves the row as it was
            if (ShowDialog() != DialogResult.OK)
                return;

            // write the entry back into the row
            log.StartedAt = eStartedAt.Value;
            // The maximum of int.MaxValue keeps the box's value within range of the int cast.
            log.Minutes = (int)eMinutes.Value;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            // The designer's components are released only on an explicit Dispose, not from the
            // finalizer.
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
            this.eStartedAt = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.eMinutes = new System.Windows.Forms.NumericUpDown();
            this.eOK = new System.Windows.Forms.Button();
            this.eCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.eMinutes)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Started:";
            // 
            // eStartedAt
            // 
            this.eStartedAt.CustomFormat = "yyyy-MM-dd HH:mm";
            this.eStartedAt.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.eStartedAt.Location = new System.Drawing.Point(75, 12);
            this.eStartedAt.Name = "eStartedAt";
            this.eStartedAt.Size = new System.Drawing.Size(160, 20);
            this.eStartedAt.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Minutes:";
            // 
            // eMinutes
            // 
            this.eMinutes.Location = new System.Drawing.Point(75, 40);
            this.eMinutes.Maximum = new decimal(new int[] {
            int.MaxValue,
            0,
            0,
            0});
            this.eMinutes.Name = "eMinutes";
            this.eMinutes.Size = new System.Drawing.Size(80, 20);
            this.eMinutes.TabIndex = 3;
            // 
            // eOK
            // 
            this.eOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.eOK.Location = new System.Drawing.Point(79, 76);
            this.eOK.Name = "eOK";
            this.eOK.Size = new System.Drawing.Size(75, 23);
            this.eOK.TabIndex = 4;
            this.eOK.Text = "OK";
            this.eOK.UseVisualStyleBackColor = true;
            // 
            // eCancel
            // 
            this.eCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.eCancel.Location = new System.Drawing.Point(160, 76);
            this.eCancel.Name = "eCancel";
            this.eCancel.Size = new System.Drawing.Size(75, 23);
            this.eCancel.TabIndex = 5;
            this.eCancel.Text = "Cancel";
            this.eCancel.UseVisualStyleBackColor = true;
            // 
            // LogForm
            // 
            this.AcceptButton = this.eOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.eCancel;
            this.ClientSize = new System.Drawing.Size(248, 111);
            this.ControlBox = false;
            this.Controls.Add(this.eCancel);
            this.Controls.Add(this.eOK);
            this.Controls.Add(this.eMinutes);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.eStartedAt);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Work Log";
            ((System.ComponentModel.ISupportInitialize)(this.eMinutes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DateTimePicker eStartedAt;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown eMinutes;
        private System.Windows.Forms.Button eOK;
        private System.Windows.Forms.Button eCancel;
    }
}
