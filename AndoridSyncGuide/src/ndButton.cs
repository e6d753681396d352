using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AndoridSyncGuide
{
    /// <summary>
    /// Skinned button, the sibling of ndGuiForm. It draws the image of the mouse state (leave,
    /// hover, down) nine-sliced by ndSplit, then its icon and its text.
    /// </summary>
    public class ndButton : Control, ISupportInitialize
    {
        private Image m_ImageMouseLeave = null;     //鼠标离开时图片
        private Image m_ImageMouseHover = null;     //鼠标经过时图片
        private Image m_ImageMouseDown = null;      //鼠标按下时图片
        private Image m_IconImage = null;           //图标
        private ndGuiSplitStructure m_Split = new ndGuiSplitStructure(0, 0, 0, 0);
        private string m_Text = "";
        private ContentAlignment m_TextAlign = ContentAlignment.MiddleCenter;
        private ContentAlignment m_IconImageAlign = ContentAlignment.MiddleLeft;
        private Color m_TextColor = Color.Black;
        private Font m_TextFont = Control.DefaultFont;
        private bool m_IconHoldPlace = true;
        private bool m_MouseHover = false;
        private bool m_MouseDown = false;

        public ndButton()
        {
            // BackColor = Transparent needs SupportsTransparentBackColor.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public Image ndImageMouseLeave
        {
            get { return m_ImageMouseLeave; }
            set { m_ImageMouseLeave = value; this.Invalidate(); }
        }
        public Image ndImageMouseHover
        {
            get { return m_ImageMouseHover; }
            set { m_ImageMouseHover = value; this.Invalidate(); }
        }
        public Image ndImageMouseDown
        {
            get { return m_ImageMouseDown; }
            set { m_ImageMouseDown = value; this.Invalidate(); }
        }
        public Image ndIconImage
        {
            get { return m_IconImage; }
            set { m_IconImage = value; this.Invalidate(); }
        }
        //图片切割范围
        [Category("PriviZo 属性"), Description("背景图片的切割位置（Width1,Height1,Width2,Height2）")]
        public string ndSplit
        {
            get { return m_Split.GetString; }
            set { m_Split = new ndGuiSplitStructure(value); this.Invalidate(); }
        }
        public string ndText
        {
            get { return m_Text; }
            set { m_Text = value; this.Invalidate(); }
        }
        public ContentAlignment ndTextAlign
        {
            get { return m_TextAlign; }
            set { m_TextAlign = value; this.Invalidate(); }
        }
        public ContentAlignment ndIconImageAlign
        {
            get { return m_IconImageAlign; }
            set { m_IconImageAlign = value; this.Invalidate(); }
        }
        public Color ndTextColor
        {
            get { return m_TextColor; }
            set { m_TextColor = value; this.Invalidate(); }
        }
        public Font ndTextFont
        {
            get { return m_TextFont; }
            set { m_TextFont = value; this.Invalidate(); }
        }
        /// <summary>
        /// The text keeps clear of the icon; otherwise it is laid over the whole button.
        /// </summary>
        public bool ndIconHoldPlace
        {
            get { return m_IconHoldPlace; }
            set { m_IconHoldPlace = value; this.Invalidate(); }
        }
        public bool ndAutoSize { get; set; }
        public bool ndIconMore { get; set; }
        public Image ndImageMore { get; set; }
        public bool ndShowToolTipOnButton { get; set; }
        public string ndToolTip { get; set; }
        public Color ndToolTipColor { get; set; }
        public Font ndToolTipFont { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            this.Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            m_MouseHover = true;
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            m_MouseHover = false;
            m_MouseDown = false;
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            m_MouseDown = e.Button == MouseButtons.Left;
            this.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_MouseDown = false;
            this.Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (!this.Enabled) this.Capture = false;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Image state = !this.Enabled ? m_ImageMouseLeave : m_MouseDown ? m_ImageMouseDown : m_MouseHover ? m_ImageMouseHover : m_ImageMouseLeave;
            if (state != null)
            {
                DrawSplit(g, state);
            }
            Rectangle textRect = this.ClientRectangle;
            if (m_IconImage != null)
            {
                Rectangle icon = Align(m_IconImage.Size, Rectangle.Inflate(this.ClientRectangle, -3, -3), m_IconImageAlign);
                if (this.Enabled)
                {
                    g.DrawImage(m_IconImage, icon);
                }
                else
                {
                    ControlPaint.DrawImageDisabled(g, m_IconImage, icon.X, icon.Y, Color.Transparent);
                }
                if (m_IconHoldPlace && Horizontal(m_IconImageAlign) == StringAlignment.Near)
                {
                    textRect = Rectangle.FromLTRB(icon.Right + 2, textRect.Top, textRect.Right, textRect.Bottom);
                }
                else if (m_IconHoldPlace && Horizontal(m_IconImageAlign) == StringAlignment.Far)
                {
                    textRect = Rectangle.FromLTRB(textRect.Left, textRect.Top, icon.Left - 2, textRect.Bottom);
                }
            }
            if (!string.IsNullOrEmpty(m_Text))
            {
                using (StringFormat format = new StringFormat())
                using (Brush brush = new SolidBrush(this.Enabled ? m_TextColor : SystemColors.GrayText))
                {
                    format.Alignment = Horizontal(m_TextAlign);
                    format.LineAlignment = Vertical(m_TextAlign);
                    g.DrawString(m_Text, m_TextFont ?? this.Font, brush, textRect, format);
                }
            }
        }

        // Nine-slice rule of ndGuiForm: corners keep their size, edges stretch along one axis, the
        // centre along both; parts whose size is zero are skipped. Each part is placed by its corner
        // points, which libgdiplus also draws right when only one axis is stretched.
        private void DrawSplit(Graphics g, Image img)
        {
            int[] dx = { 0, m_Split.Width1, this.Width - m_Split.Width2, this.Width };
            int[] dy = { 0, m_Split.Height1, this.Height - m_Split.Height2, this.Height };
            int[] sx = { 0, m_Split.Width1, img.Width - m_Split.Width2, img.Width };
            int[] sy = { 0, m_Split.Height1, img.Height - m_Split.Height2, img.Height };
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (dx[i + 1] > dx[i] && dy[j + 1] > dy[j] && sx[i + 1] > sx[i] && sy[j + 1] > sy[j])
                    {
                        Point[] dest = { new Point(dx[i], dy[j]), new Point(dx[i + 1], dy[j]), new Point(dx[i], dy[j + 1]) };
                        g.DrawImage(img, dest, Rectangle.FromLTRB(sx[i], sy[j], sx[i + 1], sy[j + 1]), GraphicsUnit.Pixel);
                    }
                }
            }
        }

        // ContentAlignment: 0x111 are the left values, 0x222 the centre ones, 0x444 the right ones;
        // below 0x10 is the top row, below 0x100 the middle row.
        private static StringAlignment Horizontal(ContentAlignment align)
        {
            return ((int)align & 0x111) != 0 ? StringAlignment.Near : ((int)align & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
        }

        private static StringAlignment Vertical(ContentAlignment align)
        {
            return (int)align < 0x10 ? StringAlignment.Near : (int)align < 0x100 ? StringAlignment.Center : StringAlignment.Far;
        }

        private static Rectangle Align(Size size, Rectangle bounds, ContentAlignment align)
        {
            int x = Horizontal(align) == StringAlignment.Near ? bounds.Left : Horizontal(align) == StringAlignment.Center ? bounds.Left + (bounds.Width - size.Width) / 2 : bounds.Right - size.Width;
            int y = Vertical(align) == StringAlignment.Near ? bounds.Top : Vertical(align) == StringAlignment.Center ? bounds.Top + (bounds.Height - size.Height) / 2 : bounds.Bottom - size.Height;
            return new Rectangle(new Point(x, y), size);
        }
    }
}
