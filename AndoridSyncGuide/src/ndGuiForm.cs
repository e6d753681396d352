/*
 * Draws a form whose background image is cut by four margins and stretched to fit, with two
 * overlay images on top, and lets a borderless form be dragged by a dashed outline. Each image,
 * location or margin setter stores its value and invalidates, so OnPaint redraws from the stored
 * fields. Setting the margin string also sets MinimumSize. The mouse handlers share m_MouseDown,
 * isDrag, theRectangle and startPoint: press records the grab point and bounds, move redraws the
 * outline, and release erases it and moves the form. OnLoad calls InitControls and then
 * SetInterface, which are empty here, so derived forms can fill them in.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace AndoridSyncGuide
{
    public class ndGuiForm : System.Windows.Forms.Form
    {
        //属性变量
        private Point m_MousePoint = new Point(0, 0);           //鼠标按下时的位置
        /// <summary>
        /// Set on press only when the form is borderless. MouseMove needs it before it tracks a
        /// drag. MouseUp clears it only when a drag took place.
        /// </summary>
        private bool m_MouseDown = false;                       //鼠标按下标志
        private Image m_GuiBackground = null;                   //背景图片
        /// <summary>
        /// Edge sizes in pixels of the image parts that are copied at fixed size. The middle parts
        /// are stretched to fill the rest of the client area.
        /// </summary>
        private ndGuiSplitStructure m_Split = new ndGuiSplitStructure(0, 0, 0, 0);           //图片切割范围
        private Image m_GuiTitlemark = null;                    //右上角图片
        private Point m_GuiTitlemarkLocation = new Point(0, 0); //右上角图片坐标
        private Image m_GuiWatermark = null;                    //右下角图片
        private Point m_GuiWatermarkLocation = new Point(0, 0); //右下角图片坐标

        //背景图片
        public Image ndGuiBackground
        {
            get { return m_GuiBackground; }
            set
            {
                m_GuiBackground = value;
                //强制刷新，调用OnPaint
                this.Invalidate();
            }
        }
        //右上角图片
        public Image ndGuiTitlemark
        {
            get { return m_GuiTitlemark; }
            set
            {
                m_GuiTitlemark = value;
                //强制刷新，调用OnPaint
                this.Invalidate();
            }
        }
        //右下角图片
        public Image ndGuiWatermark
        {
            get { return m_GuiWatermark; }
            set
            {
                m_GuiWatermark = value;
                //强制刷新，调用OnPaint
                this.Invalidate();
            }
        }
        //图片切割范围
        [Category("PriviZo 属性"), Description("背景图片的切割位置（Width1,Height1,Width2,Height2）")]
        public string ndSplit
        {
            // Returns the four margins as "Width1,Height1,Width2,Height2".
            get { return m_Split.GetString; }
            set 
            {
                // Text that cannot be parsed gives all-zero margins. MinimumSize keeps the fixed
                // edges from overlapping: "10,30,10,20" gives a minimum of 20 x 50.
                m_Split = new ndGuiSplitStructure(value);
                this.MinimumSize = new Size(m_Split.Width1 + m_Split.Width2, m_Split.Height1 + m_Split.Height2);
                //强制刷新，调用OnPaint
                this.Invalidate();
            }
        }
        //右上角图片坐标
        public Point ndGuiTitlemarkLocation
        {
            get { return m_GuiTitlemarkLocation; }
            set
            {
                m_GuiTitlemarkLocation = value;
                //强制刷新，调用OnPaint
                this.Invalidate();
            }
        }
        //右下角图片坐标
        public Point ndGuiWatermarkLocation
        {
            get { return m_GuiWatermarkLocation; }
            set
            {
                m_GuiWatermarkLocation = value;
                //强制刷新，调用OnPaint
                this.Invalidate();
            }
        }

        //重绘窗体
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            //绘图控件
            Graphics g = e.Graphics;
            // The background is drawn first so that the two overlay images below paint over it.
            if (m_GuiBackground != null)
            {
                // This picks the slicing mode. If either width is zero, only the top and bottom
                // strips are kept at their height, and all parts stretch across the full width.
                // Otherwise, if either height is zero, only the left and right strips are kept at
                // their width. Otherwise nine parts are drawn: the corners at source size, the
                // edges stretched along one axis and the centre along both. With all margins zero,
                // the first mode draws the whole image stretched.
                if ((m_Split.Width1 == 0) || (m_Split.Width2 == 0))
                {
                    //绘制背景上部
                    g.DrawImage(m_GuiBackground, new Rectangle(0, 0, this.ClientRectangle.Width, m_Split.Height1), new Rectangle(0, 0, m_GuiBackground.Width, m_Split.Height1), GraphicsUnit.Pixel);
                    //绘制背景中部
                    g.DrawImage(m_GuiBackground, new Rectangle(0, m_Split.Height1, this.ClientRectangle.Width, this.ClientRectangle.Height - (m_Split.Height1 + m_Split.Height2)), new Rectangle(0, m_Split.Height1, m_GuiBackground.Width, m_GuiBackground.Height - (m_Split.Height1 + m_Split.Height2)), GraphicsUnit.Pixel);
                    //绘制背景下部
                    g.DrawImage(m_GuiBackground, new Rectangle(0, this.ClientRectangle.Height - m_Split.Height2, this.ClientRectangle.Width, m_Split.Height2), new Rectangle(0, m_GuiBackground.Height - m_Split.Height2, m_GuiBackground.Width, m_Split.Height2), GraphicsUnit.Pixel);
                }
                else if ((m_Split.Height1 == 0) || (m_Split.Height2 == 0))
                {
                    //绘制背景左部
                    g.DrawImage(m_GuiBackground, new Rectangle(0, 0, m_Split.Width1, this.ClientRectangle.Height), new Rectangle(0, 0, m_Split.Width1, m_GuiBackground.Height), GraphicsUnit.Pixel);
                    //绘制背景中部
                    g.DrawImage(m_GuiBackground, new Rectangle(m_Split.Width1, 0, this.ClientRectangle.Width - (m_Split.Width1 + m_Split.Width2), this.ClientRectangle.Height), new Rectangle(m_Split.Width1, 0, m_GuiBackground.Width - (m_Split.Width1 + m_Split.Width2), m_GuiBackground.Height), GraphicsUnit.Pixel);
                    //绘制背景右部
                    g.DrawImage(m_GuiBackground, new Rectangle(this.ClientRectangle.Width - m_Split.Width2, 0, m_Split.Width2, this.ClientRectangle.Height), new Rectangle(m_GuiBackground.Width - m_Split.Width2, 0, m_Split.Width2, m_GuiBackground.Height), GraphicsUnit.Pixel);
                }
                else
                {
                    //绘制背景左上角
                    g.DrawImage(m_GuiBackground, new Rectangle(0, 0, m_Split.Width1, m_Split.Height1), new Rectangle(0, 0, m_Split.Width1, m_Split.Height1), GraphicsUnit.Pixel);
                    //绘制背景中上部
                    g.DrawImage(m_GuiBackground, new Rectangle(m_Split.Width1, 0, this.ClientRectangle.Width - (m_Split.Width1 + m_Split.Width2), m_Split.Height1), new Rectangle(m_Split.Width1, 0, m_GuiBackground.Width - (m_Split.Width1 + m_Split.Width2), m_Split.Height1), GraphicsUnit.Pixel);
                    //绘制背景右上角
                    g.DrawImage(m_GuiBackground, new Rectangle(this.ClientRectangle.Width - m_Split.Width2, 0, m_Split.Width2, m_Split.Height1), new Rectangle(m_GuiBackground.Width - m_Split.Width2, 0, m_Split.Width2, m_Split.Height1), GraphicsUnit.Pixel);
                    //绘制背景左中部
                    g.DrawImage(m_GuiBackground, new Rectangle(0, m_Split.Height1, m_Split.Width1, this.ClientRectangle.Height - (m_Split.Height1 + m_Split.Height2)), new Rectangle(0, m_Split.Height1, m_Split.Width1, m_GuiBackground.Height - (m_Split.Height1 + m_Split.Height2)), GraphicsUnit.Pixel);
                    //绘制背景中部
                    g.DrawImage(m_GuiBackground, new Rectangle(m_Split.Width1, m_Split.Height1, this.ClientRectangle.Width - (m_Split.Width1 + m_Split.Width2), this.ClientRectangle.Height - (m_Split.Height1 + m_Split.Height2)), new Rectangle(m_Split.Width1, m_Split.Height1, m_GuiBackground.Width - (m_Split.Width1 + m_Split.Width2), m_GuiBackground.Height - (m_Split.Height1 + m_Split.Height2)), GraphicsUnit.Pixel);
                    //绘制背景右中部
                    g.DrawImage(m_GuiBackground, new Rectangle(this.ClientRectangle.Width - m_Split.Width2, m_Split.Height1, m_Split.Width2, this.ClientRectangle.Height - (m_Split.Height1 + m_Split.Height2)), new Rectangle(m_GuiBackground.Width - m_Split.Width2, m_Split.Height1, m_Split.Width2, m_GuiBackground.Height - (m_Split.Height1 + m_Split.Height2)), GraphicsUnit.Pixel);
                    //绘制背景左下角
                    g.DrawImage(m_GuiBackground, new Rectangle(0, this.ClientRectangle.Height - m_Split.Height2, m_Split.Width1, m_Split.Height2), new Rectangle(0, m_GuiBackground.Height - m_Split.Height2, m_Split.Width1, m_Split.Height2), GraphicsUnit.Pixel);
                    //绘制背景中下部
                    g.DrawImage(m_GuiBackground, new Rectangle(m_Split.Width1, this.ClientRectangle.Height - m_Split.Height2, this.ClientRectangle.Width - (m_Split.Width1 + m_Split.Width2), m_Split.Height2), new Rectangle(m_Split.Width1, m_GuiBackground.Height - m_Split.Height2, m_GuiBackground.Width - (m_Split.Width1 + m_Split.Width2), m_Split.Height2), GraphicsUnit.Pixel);
                    //绘制背景右下角
                    g.DrawImage(m_GuiBackground, new Rectangle(this.ClientRectangle.Width - m_Split.Width2, this.ClientRectangle.Height - m_Split.Height2, m_Split.Width2, m_Split.Height2), new Rectangle(m_GuiBackground.Width - m_Split.Width2, m_GuiBackground.Height - m_Split.Height2, m_Split.Width2, m_Split.Height2), GraphicsUnit.Pixel);
                }
            }
            // The title mark uses its location as a plain top-left offset from the client origin,
            // at the image's own size.
            if (m_GuiTitlemark != null)
            {
                //绘制右上角图片
                g.DrawImage(m_GuiTitlemark, m_GuiTitlemarkLocation.X, m_GuiTitlemarkLocation.Y, m_GuiTitlemark.Width, m_GuiTitlemark.Height);
            }
            // The watermark location is measured back from the bottom-right corner. With a 300 x
            // 200 client and location (50, 40), the image's top-left is at (250, 160).
            if (m_GuiWatermark != null)
            {
                //绘制右下角图片
                g.DrawImage(m_GuiWatermark, this.ClientRectangle.Width - m_GuiWatermarkLocation.X, this.ClientRectangle.Height - m_GuiWatermarkLocation.Y, m_GuiWatermark.Width, m_GuiWatermark.Height);
            }
        }

        //窗体大小改变时刷新窗体
        private void MainForm_Resize(object sender, EventArgs e)
        {
            //强制刷新，调用OnPaint
            this.Invalidate();
        }

        //鼠标按下事件
        private void ndGuiForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Dragging is handled only for borderless forms; bordered forms keep the normal
            // title-bar move.
            if (this.FormBorderStyle == FormBorderStyle.None)//如果窗体的边框显示为None
            {
                m_MouseDown = true;
                // For a borderless form the client origin matches the form origin, so this yields
                // the cursor's offset inside the form. That offset is the grab point that later
                // moves are measured from.
                startPoint = this.PointToClient(new Point(this.Left + e.X, this.Top + e.Y));
                // Starts the outline at the form's current bounds in screen coordinates.
                theRectangle = new Rectangle(this.Left, this.Top, Size.Width, Size.Height);
            }
        }
        /// <summary>
        /// Becomes true once the first outline has been drawn. MouseUp acts only when it is set.
        /// </summary>
        private bool isDrag = false;
        /// <summary>
        /// The outline currently drawn on screen, in screen coordinates.
        /// </summary>
        Rectangle theRectangle = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// The cursor offset inside the form when the button was pressed.
        /// </summary>
        Point startPoint = new Point(0, 0);

        //鼠标移动事件
        private void ndGuiForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.FormBorderStyle == FormBorderStyle.None && m_MouseDown) //移动窗口
            {
                if (e.Button == MouseButtons.Left)
                {
                    // The first move draws the outline at the original bounds, so the erase call
                    // just after has a frame to cancel.
                    if (!isDrag)
                    {
                        isDrag = true;
                        ControlPaint.DrawReversibleFrame(theRectangle, ControlPaint.ContrastControlDark, System.Windows.Forms.FrameStyle.Dashed);
                    }
                    Point endPoint = this.PointToScreen(new Point(e.X, e.Y));
                    // Drawing a reversible frame again at the same rectangle erases it, so the old
                    // outline is removed before the new one is drawn.
                    ControlPaint.DrawReversibleFrame(theRectangle, ControlPaint.ContrastControlDark, System.Windows.Forms.FrameStyle.Dashed);
                    // The new top-left is the cursor's screen position minus the grab offset.
                    // Grabbed at (10, 5) with the cursor at (400, 300), the outline goes to (390,
                    // 295).
                    theRectangle = new Rectangle(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y, this.Width, this.Height);
                    ControlPaint.DrawReversibleFrame(theRectangle, ControlPaint.ContrastControlDark, System.Windows.Forms.FrameStyle.Dashed);
                }
            }
        }

        //鼠标释放事件
        private void ndGuiForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A press and release with no left-button move never sets isDrag, so nothing is moved
            // or reset here.
            if (this.FormBorderStyle == FormBorderStyle.None && isDrag) //释放鼠标时移动窗体
            {
                this.SuspendLayout();
                if (isDrag)
                {
                    // Erases the last outline. Without this the dashed frame would stay on screen
                    // after the form moves.
                    ControlPaint.DrawReversibleFrame(theRectangle, ControlPaint.ContrastControlDark, System.Windows.Forms.FrameStyle.Dashed);
                }
                // The form jumps to the outline's last position, and the layout is resumed
                // afterwards.
                this.Location = new Point(theRectangle.X, theRectangle.Y);
                this.ResumeLayout(true);
                isDrag = false;
                m_MouseDown = false;
                // Clears the drag state so the next press starts from fresh bounds.
                theRectangle = new Rectangle(0, 0, 0, 0);
                startPoint = new Point(0, 0);
            }
        }

        /// <summary>
        /// Wires the handlers and sets the default size through InitializeComponent.
        /// </summary>
        public ndGuiForm()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }

        /// <summary>
        /// Hooks the three mouse handlers that make up the drag. It also hooks Resize, because the
        /// stretched parts depend on the client size and must be redrawn.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ndGuiForm
            // 
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "ndGuiForm";
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ndGuiForm_MouseUp);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ndGuiForm_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ndGuiForm_MouseDown);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Lets the form see key events before its child controls.
            this.KeyPreview = true;
            // Derived forms build controls first and then apply their look. This order lets
            // SetInterface use the controls that InitControls created.
            InitControls();
            SetInterface();
            // Processes any pending paint at once, before the bounds work below.
            this.Update();
            //查找主显示器
            if (this.FormBorderStyle == FormBorderStyle.None)
            {
                // Takes the working area of the screen showing the form, so a maximized borderless
                // form is limited to that area.
                Rectangle rect = Screen.FromControl(this).WorkingArea;
                // The X offset is reduced modulo the width of the screen at (0, 0). For example,
                // 1920 with a width of 1920 becomes 0.
                rect.X = rect.X % Screen.GetBounds(new Point(0, 0)).Width;
                this.MaximizedBounds = rect;
            }
            // Gives the form focus after loading.
            this.Activate();
        }

        protected virtual void InitControls()
        {
        }

        protected virtual void SetInterface()
        {
        }
    }
}
