/*
 * Animates elapsed time on a 50 ms timer. Each tick paints one pie wedge, in a slowly drifting
 * colour, into an off-screen buffer the size of a Height by Height square and renders it to the
 * control. A label beside the square shows the time since startedAt. The buffer is created lazily
 * on the first tick and dropped on resize so the next tick rebuilds it at the new size.
 * ResetStartTime sets a new start and makes the next tick refresh the label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace MultiprojectTimer
{
    /// <summary>
    /// Graphical user control for showing elapsed time
    /// </summary>
    public class ProgressAnimator : UserControl
    {
        public ProgressAnimator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each tick draws a 10° wedge and advances deg by that much, so a full turn takes 36
        /// ticks, which is 1.8 s at the 50 ms interval.
        /// </summary>
        private const int COLORDELTA = 12;
        private const int DEGDELTA = 10;
        private const int MINCOLOR = 5;
        private int red = MINCOLOR;
        private int green = MINCOLOR;
        private int blue = MINCOLOR;
        /// <summary>
        /// Per-channel steps; each channel bounces between 0 and 255. For example, red runs 5, 8, …
        /// 254; the next value, 257, is clamped to 255 and the step flips to -3.
        /// </summary>
        private int redD = 3;
        private int blueD = 5;
        private int greenD = 7;
        private int deg = 0;

        private DateTime startedAt = DateTime.Now;

        private const int REDOLABELCOUNT = 5;
        private int labelcount = 0;

        BufferedGraphics gbuf;
        Graphics gtarget;

        public void ResetStartTime(DateTime t)
        {
            startedAt = t;
            labelcount = REDOLABELCOUNT;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (gbuf == null)
            {
                gtarget = CreateGraphics();
                // The buffer covers only the square the pie fills, and is tied to a Graphics kept
                // in gtarget so both can be disposed together.
                gbuf = BufferedGraphicsManager.Current.Allocate(gtarget, new Rectangle(0, 0, Height, Height));
                gbuf.Graphics.Clear(BackColor);
            }

            using (Brush b = new SolidBrush(Color.FromArgb(red, green, blue)))
            {
                gbuf.Graphics.FillPie(b, 0, 0, Height, Height, deg, DEGDELTA);
            }
            gbuf.Render();

            deg += DEGDELTA;
            if (deg >= 360)
            {
                deg -= 360;
            }

            red += redD;
            if (red > 255) { red = 255; redD = -redD; }
            else if (red < 0) { red = 0; redD = -redD; }

            green += greenD;
            if (green > 255) { green = 255; greenD = -greenD; }
            else if (green < 0) { green = 0; greenD = -greenD; }

            blue += blueD;
            if (blue > 255) { blue = 255; blueD = -blueD; }
            else if (blue < 0) { blue = 0; blueD = -blueD; }

            // The label refreshes every sixth tick (300 ms). ResetStartTime presets the count to 5
            // so the very next tick refreshes it.
            if (++labelcount > REDOLABELCOUNT)
            {
                labelcount = 0;
                eTime.Text = Lib.TimeSpanToHMS(DateTime.Now.Subtract(startedAt));
            }
        }

        private void ProgressAnimator_Resize(object sender, EventArgs e)
        {
            // Keeps the label just right of the Height-wide square.
            eTime.Top = Height / 2 - 8;
            eTime.Left = Height;
            // Disposing and dropping the buffer and its target forces new ones sized to the new
            // Height on the next tick.
            if (gbuf != null) { gbuf.Dispose(); gtarget.Dispose(); }
            gbuf = null;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && gbuf != null) { gbuf.Dispose(); gtarget.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.eTime = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 50;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // eTime
            // 
            this.eTime.AutoSize = true;
            this.eTime.Location = new System.Drawing.Point(85, 69);
            this.eTime.Name = "eTime";
            this.eTime.Size = new System.Drawing.Size(43, 13);
            this.eTime.TabIndex = 0;
            this.eTime.Text = "0:00:00";
            // 
            // ProgressAnimator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.eTime);
            this.Name = "ProgressAnimator";
            this.Resize += new System.EventHandler(this.ProgressAnimator_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label eTime;
    }
}
