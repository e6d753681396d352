using System;
using System.Drawing;
using System.Windows.Forms;

namespace AndoridSyncGuide
{
    /// <summary>
    /// A painted progress bar. Out-of-range values are clamped, never thrown: MaxValue may be
    /// given a length of -1 (no Content-Length) and Value may pass MaxValue.
    /// </summary>
    public class ProgressBar : Control
    {
        private int m_MaxValue = 100;
        private int m_Value = 0;

        public ProgressBar()
        {
            // BackColor = Transparent needs SupportsTransparentBackColor.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public int MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = Math.Max(0, value);
                m_Value = Math.Min(m_Value, m_MaxValue);
                this.Invalidate();
            }
        }

        public int Value
        {
            get { return m_Value; }
            set
            {
                m_Value = Math.Max(0, Math.Min(value, m_MaxValue));
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            if (m_MaxValue > 0 && m_Value > 0)
            {
                int width = (int)((long)(this.Width - 2) * m_Value / m_MaxValue);
                e.Graphics.FillRectangle(SystemBrushes.Highlight, 1, 1, width, this.Height - 2);
            }
            e.Graphics.DrawRectangle(SystemPens.ControlDark, rect);
        }
    }
}
