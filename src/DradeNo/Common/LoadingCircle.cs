/*
 * Draws a spinning busy indicator. A 50 ms timer, running only while the control has a window
 * handle, advances the index of the leading spoke and invalidates the control. OnPaint then shades
 * each spoke by how far it trails that index. The radius and spoke-count setters clamp their
 * values and repaint at once.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DradeNo.Common
{
    /// <summary>
    /// A busy indicator: a ring of spokes between two radii, redrawn by a timer so that a bright
    /// spoke runs round the ring and the spokes behind it fade.
    /// </summary>
    public class LoadingCircle : Control
    {
        private readonly Timer timer = new Timer();
        private int outerCircleRadius = 20;
        private int innerCircleRadius = 10;
        private int numberSpoke = 12;
        /// <summary>
        /// Index of the leading spoke, kept in 0..numberSpoke-1 by the modulo in Timer_Tick and the
        /// reset in the NumberSpoke setter.
        /// </summary>
        private int position;

        public LoadingCircle()
        {
            // Double-buffered owner drawing avoids flicker at 20 repaints a second, and
            // ResizeRedraw keeps the ring centred after a resize.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            this.ForeColor = Color.SteelBlue;
            this.timer.Interval = 50;
            this.timer.Tick += new EventHandler(this.Timer_Tick);
        }

        public int OuterCircleRadius
        {
            get { return this.outerCircleRadius; }
            set { this.outerCircleRadius = Math.Max(1, value); this.Invalidate(); }
        }

        public int InnerCircleRadius
        {
            get { return this.innerCircleRadius; }
            set { this.innerCircleRadius = Math.Max(0, value); this.Invalidate(); }
        }

        public int NumberSpoke
        {
            get { return this.numberSpoke; }
            // At least one spoke keeps every division and modulo by numberSpoke nonzero, and the
            // leading spoke restarts at index 0.
            set { this.numberSpoke = Math.Max(1, value); this.position = 0; this.Invalidate(); }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.timer.Start();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            this.timer.Stop();
            base.OnHandleDestroyed(e);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Only a shown circle moves; one turn takes about 25 ticks whatever the spoke count.
            if (!this.Visible)
            {
                return;
            }
            // With 12 spokes the step is Math.Max(1, 0) = 1; with 50 spokes it is 2.
            this.position = (this.position + Math.Max(1, this.numberSpoke / 25)) % this.numberSpoke;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float cx = this.Width / 2f;
            float cy = this.Height / 2f;
            // Spoke width is the inner circumference shared among the spokes, clamped to 2..6 px:
            // radius 10 and 12 spokes give 62.8/12 ≈ 5.2.
            float thickness = Math.Max(2f, Math.Min(6f, (float)(2 * Math.PI * this.innerCircleRadius / this.numberSpoke)));
            for (int i = 0; i < this.numberSpoke; i++)
            {
                // Age 0 is the leading spoke; older spokes get paler.
                int age = (this.position - i + this.numberSpoke) % this.numberSpoke;
                // Alpha stays above 40 because age is below numberSpoke; with 12 spokes, age 11
                // gives 255 - 2365/12 = 58.
                int alpha = 255 - age * 215 / this.numberSpoke;
                // Index 0 points straight up, and because screen y grows downward, higher indices
                // run clockwise.
                double angle = 2 * Math.PI * i / this.numberSpoke - Math.PI / 2;
                float dx = (float)Math.Cos(angle);
                float dy = (float)Math.Sin(angle);
                using (Pen pen = new Pen(Color.FromArgb(alpha, this.ForeColor), thickness))
                {
                    pen.StartCap = LineCap.Round;
                    pen.EndCap = LineCap.Round;
                    g.DrawLine(pen, cx + dx * this.innerCircleRadius, cy + dy * this.innerCircleRadius,
                        cx + dx * this.outerCircleRadius, cy + dy * this.outerCircleRadius);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is in no components container, so it is released here.
                this.timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
