/*
 * Shows a movable yellow panel on the map form for one device and links it to the device's map
 * position with a translucent green triangle drawn on the form. The owner calls Init with the
 * device's latitude, longitude and height, then OpenVideo or SetVideoInfo to size and place the
 * panel; OnLoad hides it until then. Dragging works on an outline: mouse down copies the bounds
 * into rectVideo, mouse moves shift that outline within a radius of the device and repaint the
 * form, and mouse up moves the control there. Clicking the small box in the top-right corner
 * raises CloseEvent, hides the panel and repaints the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ForestFirePreventionGeography.Control
{
    /// <summary>
    /// The constructor makes the map form its parent, so Location and the form's client coordinates
    /// are the same space, which the triangle and drag math rely on.
    /// </summary>
    public class UserTest : UserControl
    {
        #region Constant
        /// <summary>
        /// 视频宽
        /// </summary>
        private const int MAX_WIDTH = 352;

        /// <summary>
        /// 视频高
        /// </summary>
        private const int MAX_HEIGHT = 288;
        #endregion
        #region Variable

        #region Outer
        /// <summary>
        /// Signature for CloseEvent; OnMouseClick raises it before hiding the panel, so a handler
        /// still sees the panel's final Location and Size.
        /// </summary>
        public delegate void CloseCallback();
        public event CloseCallback CloseEvent;
        /// <summary>
        /// Height, longitude and latitude come from Init; longitude and latitude are map
        /// coordinates passed to MapToClient, and height feeds the drag radius.
        /// </summary>
        private int High = 0;
        private int Longitude = 0;
        private int Latitude = 0;
        /// <summary>
        /// Set by the first OpenVideo; together with the caller's first flag it decides whether the
        /// panel reopens at a saved spot or beside the device.
        /// </summary>
        private bool bExisted = false;
        /// <summary>
        /// The map form whose Paint and MouseMove the panel hooks and whose MapToClient, Times,
        /// MapScale and OffPoint it reads.
        /// </summary>
        FormMap frmParent;
        #endregion

        #region Inner
        /// <summary>
        /// 播放器原始大小
        /// </summary>
        private int nOldWidth;
        private int nOldHeight;

        private Rectangle rectSrcClient;
        /// <summary>
        /// Close box in panel client coordinates, recomputed by UpdateData when the size changes;
        /// OnPaint outlines it and OnMouseClick hit-tests it.
        /// </summary>
        private Rectangle rectClose;

        /// <summary>
        /// True between a mouse down on the panel and the next mouse up; it turns OnMouseMove into
        /// dragging and makes the form's paint draw the outline.
        /// </summary>
        private bool isMouseDown;
        /// <summary>
        /// Last mouse position in panel client coordinates; the control itself stays still while
        /// dragging, so the difference between two moves is the outline's shift.
        /// </summary>
        private Point curMouse;
        /// <summary>
        /// Drag outline in form client coordinates; only OnMouseUp copies it back to Location.
        /// </summary>
        private Rectangle rectVideo;


        #endregion
        #endregion

        #region Util Method
        public UserTest(FormMap frm)
        {
            this.frmParent = frm;
            // Setting Parent adds the control to the form, so it is laid out and painted over the
            // map.
            this.Parent = frm;
            // 这个调用是 Windows.Forms 窗体设计器所必需的。
            InitializeComponent();
            this.rectVideo = new Rectangle();

            //获得当前控制鼠标位置
            this.curMouse = new Point();

            //原始矩形
            this.rectSrcClient = new Rectangle();
            this.rectClose = new Rectangle();

            //视频呈现
            this.Visible = true;

            // A 150 by 150 size holds until OpenVideo or SetVideoInfo applies the video size.
            this.Width = this.Height = 150;

            // The form's paint draws the drag outline and the triangle, and each mouse move over
            // the form shifts the panel by the form's OffPoint.
            frmParent.Paint += frmParent_Paint;
            frmParent.MouseMove += frmParent_MouseMove;// 鼠标移动的消息

        }

        /// <summary>
        /// Argument order is latitude, longitude, height; until this runs all three are 0 and the
        /// triangle points at wherever map point (0, 0) lands.
        /// </summary>
        public void Init(int la, int lon, int hi)
        {
            High = hi;
            Longitude = lon;
            Latitude = la;
        }

        /// <summary>
        /// Places the close box 2 px from the top and right edges at one sixth of each side; for
        /// 150 by 150 it is 25 by 25 at (123, 2). Call it after each resize, as SetVideoInfo and
        /// OpenVideo do, or the box keeps the old size.
        /// </summary>
        private void UpdateData()
        {
            this.rectClose.Y = 2;
            this.rectClose.Width = Width / 6;
            this.rectClose.Height = Height / 6;
            this.rectClose.X = Width - 2 - this.rectClose.Width;

            //重绘播放区域
            Invalidate();
        }

        /// <summary>
        /// WinForms raises this before the control is first shown; it records the starting bounds,
        /// sizes the close box, then hides the panel so it only appears through OpenVideo.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //进行刷新矩形区域
            this.rectSrcClient.Location = this.Location;
            this.rectSrcClient.Size = this.Size;

            UpdateData();
            nOldHeight = Size.Height;
            nOldWidth = Size.Width;

            this.Visible = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // 绘制关闭
            Graphics g = e.Graphics;
            // Only the close box outline is drawn; the rest of the panel shows its yellow
            // background.
            g.DrawRectangle(Pens.Black, this.rectClose);

        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Point clientPoint = e.Location;
            // e.Location is in panel client coordinates, the same space as rectClose.
            if (this.rectClose.Contains(clientPoint))
            {
                // Raised before hiding so handlers can still read the panel's position; the form
                // is then repainted to clear the triangle drawn on it.
                this.CloseEvent();
                this.Visible = false;
                //重绘地图
                this.Parent.Invalidate();
            }
        }


        /// <summary>
        /// Returns the square; flipping the sign first does not change it, and in an unchecked
        /// context a magnitude above 46340 wraps around int.
        /// </summary>
        private int GetSqure(int n)
        {
            if (n < 0)
                n = n * -1;
            return n * n;
        }

        /// <summary>
        /// Repaints the form, whose Paint handler draws the outline; the panel itself does not move
        /// until mouse up.
        /// </summary>
        private void UpdateVideoFrame()
        {
            this.Parent.Invalidate();
        }

        /// <summary>
        /// Device position converted to form client coordinates for the current map view.
        /// </summary>
        private Point GetSrcPos()
        {
            return frmParent.MapToClient(new Point(Longitude, Latitude));
        }
        /// <summary>
        /// Starts a drag with the outline exactly over the panel.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.isMouseDown = true;
            this.rectVideo.Location = this.Location;
            this.rectVideo.Size = this.Size;
            this.curMouse = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.isMouseDown)
            {
                // R is the device's radius on screen and the outline centre must stay within five
                // times it of the device; High 500, Times 1 and MapScale 12.658 give R 118 and a
                // limit of 590 px.
                int R = (int)(High * 3 * frmParent.Times / frmParent.MapScale);
                int R1 = R * 5;
                int Xe = e.Location.X - curMouse.X;
                int Ye = e.Location.Y - curMouse.Y;
                // Compares squared distances from the moved outline's centre to the device point,
                // avoiding a square root; a step that would leave the circle is dropped whole.
                if (GetSqure(this.rectVideo.X + Width / 2 + Xe - GetSrcPos().X) + GetSqure(this.rectVideo.Y + Height / 2 + Ye - GetSrcPos().Y) <= GetSqure(R1))
                {
                    this.rectVideo.X += Xe;
                    this.rectVideo.Y += Ye;
                }
                // Updated even when a step is rejected, so the dropped amount is never made up and
                // the outline lags the cursor by it.
                curMouse = e.Location;
                UpdateVideoFrame();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The panel moves to where its outline was dragged.
            if (this.isMouseDown)
            {
                this.Location = this.rectVideo.Location;
                // The outline is aligned with the new location so the next drag starts from it.
                this.rectVideo.Location = this.Location;
                this.isMouseDown = false;
                // Repaints the form so the outline vanishes and the triangle is redrawn to the new
                // position.
                this.frmParent.Invalidate();
            }
            this.isMouseDown = false;
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void frmParent_MouseMove(object sender, MouseEventArgs e)
        {
            // Each mouse move over the form, with or without a button, adds the form's OffPoint to
            // the panel's position, so the panel stays put only while OffPoint is (0, 0).
            MovePosition(frmParent.OffPoint.X, frmParent.OffPoint.Y);
        }
        void frmParent_Paint(object sender, PaintEventArgs e)
        {
            // 如果需要进行平移视频
            Graphics g = e.Graphics;
            // The outline is drawn on the form beneath the panel control, so only its parts
            // outside the panel show.
            if (this.isMouseDown)
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawRectangle(Pens.Black, this.rectVideo);
            }
            if (this.Visible == true)
            {
                // Device point in client coordinates; it is the triangle's apex.
                Point SrcP = frmParent.MapToClient(new Point(Longitude, Latitude));

                Point wedgeA = new Point();
                Point wedgeB = new Point();
                int width = this.Width;
                int height = this.Height;
                Point ltPt = this.Location;//左上
                Point lbPt = new Point(ltPt.X, ltPt.Y + height);//左下
                Point rtPt = new Point(ltPt.X + width, ltPt.Y);//右上
                Point rbPt = new Point(ltPt.X + width, ltPt.Y + height);//右下


                // Picks two corners by where the device lies around the panel: a device beside an
                // edge uses that edge's two corners, a diagonal one the two corners across the
                // panel, so the triangle meets the panel's outline.
                switch (GetVideoDirection(ltPt, lbPt, rtPt, rbPt, SrcP, Size))
                {
                    case 0:
                        wedgeA = rtPt;
                        wedgeB = lbPt;
                        break;
                    case 1:
                        wedgeA = rtPt;
                        wedgeB = rbPt;
                        break;
                    case 2:
                        wedgeA = ltPt;
                        wedgeB = rbPt;
                        break;
                    case 3:
                        wedgeA = ltPt;
                        wedgeB = rtPt;
                        break;
                    case 4:
                        wedgeA = rtPt;
                        wedgeB = lbPt;
                        break;
                    case 5:
                        wedgeA = ltPt;
                        wedgeB = lbPt;
                        break;
                    case 6:
                        wedgeA = ltPt;
                        wedgeB = rbPt;
                        break;
                    case 7:
                        wedgeA = rbPt;
                        wedgeB = lbPt;
                        break;
                    default:
                        break;
                }
                Point[] wedge = {  SrcP,
                             wedgeA,
                             wedgeB
                         };


                // Alpha 170 of 255 keeps the map visible through the triangle.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(170, Color.Lime)))
                    g.FillPolygon(brush, wedge);
            }
        }
        /// <summary>
        /// 默认为右上
        /// </summary>
        private int GetVideoDirection(Point ltPt, Point lbPt, Point rtPt, Point rbPt, Point srcPt, Size videoSize)
        {

            // Sorts the device point into eight regions around the panel: 0 below-right, 1 right,
            // 2 above-right, 3 above, 4 above-left, 5 left, 6 below-left, 7 below, tested in that
            // order so a point on a boundary takes the first match. A point inside the panel
            // matches none and keeps 0. Example: a 150 by 150 panel at (100, 100) with the device
            // at (300, 400) gives 0, as 250 ≤ 300 and 250 ≤ 400.
            int res = 0;

            if (rtPt.X <= srcPt.X && rbPt.Y <= srcPt.Y)
            {
                res = 0;
            }
            else if (rtPt.X <= srcPt.X && rtPt.Y >= srcPt.Y - videoSize.Height && rtPt.Y <= srcPt.Y)
            {
                res = 1;
            }
            else if (rtPt.X <= srcPt.X && rtPt.Y >= srcPt.Y)
            {
                res = 2;
            }
            else if (rtPt.Y >= srcPt.Y && rtPt.X >= srcPt.X && rtPt.X <= srcPt.X + videoSize.Width)
            {
                res = 3;
            }
            else if (ltPt.X >= srcPt.X && ltPt.Y >= srcPt.Y)
            {
                res = 4;
            }
            else if (ltPt.X >= srcPt.X && ltPt.Y >= srcPt.Y - videoSize.Height && ltPt.Y <= srcPt.Y)
            {
                res = 5;
            }
            else if (ltPt.X >= srcPt.X && lbPt.Y <= srcPt.Y)
            {
                res = 6;
            }
            else if (rbPt.Y <= srcPt.Y && rbPt.X >= srcPt.X && rbPt.X <= srcPt.X + videoSize.Width)
            {
                res = 7;
            }
            return res;
        }

        public void MovePosition(int offX, int offY)
        {
            this.Location = new Point(this.Location.X + offX, this.Location.Y + offY);
        }

        /// <summary>
        /// Resizes the panel to the video size scaled by times and centres it on ptShow; times 0.5
        /// with ptShow (400, 300) gives 176 by 144 at (312, 228). Update repaints at once instead
        /// of waiting for the message loop.
        /// </summary>
        public void SetVideoInfo(float times, Point ptShow, int R)
        {
            int width = (int)(times * MAX_WIDTH);
            int len = (int)(times * MAX_HEIGHT);


            this.Size = new Size(width, len);
            UpdateData();

            ptShow.X -= Width / 2;
            ptShow.Y -= Height / 2;
            this.Location = ptShow;
            Update();
        }

        /// <summary>
        /// Sizes the panel like SetVideoInfo, then places and shows it. Once opened before and with
        /// first false, it is centred on the saved map point his; otherwise its top-left goes Width
        /// right of the device and Height above it, both shifted back by R. With times 1, device at
        /// (500, 500) and R 118 the panel is 352 by 288 at (734, 94).
        /// </summary>
        public void OpenVideo(float times, Point ptShow, int R, Point his, bool first)
        {
            int width = (int)(times * MAX_WIDTH);
            int len = (int)(times * MAX_HEIGHT);
            this.Size = new Size(width, len);

            if (bExisted && !first)
            {
                ptShow = frmParent.MapToClient(his);
                ptShow.X -= Width / 2;
                ptShow.Y -= Height / 2;
            }
            else
            {
                ptShow.X += Width;
                ptShow.Y -= Height;
                ptShow.Y -= R;
                ptShow.X -= R;
            }
            this.Location = ptShow;
            // Runs after the resize so the close box matches the new size.
            UpdateData();
            Invalidate();
            this.Visible = true;
            bExisted = true;
        }

        #region Component Designer generated code

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is only non-null when the designer added components to the container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UserTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Yellow;
            this.Name = "UserTest";
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion
        #endregion
    }
}
