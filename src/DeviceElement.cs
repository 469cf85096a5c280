/*
 * Represents one device on the map form: it draws the device's coverage circle, camera view
 * sector, name and an open button straight onto the form, and turns clicks on them into selection
 * and opening of its panels. The constructor reads position and height from a VideoControl and
 * creates a UserTest panel over the form. Each paint stores the hit areas that the next click
 * tests, so clicks only work after a paint. Selection lives in a static DeviceState shared by
 * every instance. Map resizes must be bracketed by OnPreMapOnSize and OnPostMapOnSize so open
 * panels keep their map positions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ForestFirePreventionGeography.Control;

namespace ForestFirePreventionGeography
{
    class DeviceElement
    {
        /// <summary>
        /// Coverage circle radius in map units, replaced in the constructor; it also caps the
        /// sector's inner radius, and twice it caps the outer one.
        /// </summary>
        private readonly int _MaxRadius = 100;
        /// <summary>
        /// Floor for both view sector radii.
        /// </summary>
        private readonly int _MinRadius = 10;

        /// <summary>
        /// Static, so a selection made through one device is seen by every instance.
        /// </summary>
        private static DeviceState deviceState = new DeviceState();
        /// <summary>
        /// 单位 m
        /// </summary>
        private uint high = 500;

        public string Area
        {
            get
            {
                return area;
            }
        }

        public string Device
        {
            get
            {
                return device;
            }
        }

        public Point Location
        {
            get
            {
                return location;
            }
        }

        /// <summary>
        /// 获取设备高度信息
        /// </summary>
        public uint High
        {
            get
            {
                return high;
            }
        }

        /// <summary>
        /// Pan angle in degrees at the centre of the view sector; 0 points along the positive x
        /// axis and GDI+ angles grow clockwise.
        /// </summary>
        public short VideoHorizon
        {
            set
            {
                videoHorizon = value;
            }
            get
            {
                return videoHorizon;
            }
        }

        /// <summary>
        /// Tilt in degrees; a negative tilt gives positive ground distances from high divided by
        /// the tangent.
        /// </summary>
        public short VideoVertical
        {
            set
            {
                videoVertical = value;
            }
            get
            {
                return videoVertical;
            }
        }

        public short RecordHorizon
        {
            set
            {
                recordHorizon = value;
            }
            get
            {
                return recordHorizon;
            }
        }

        public short RecordVertical
        {
            set
            {
                recordVertical = value;
            }
            get
            {
                return recordVertical;
            }
        }

        public UInt16 Zoom
        {
            set
            {
                zoom = value;
            }
            get
            {
                return zoom;
            }
        }

        private short videoHorizon = 0;
        private short videoVertical = -30;
        private short recordHorizon = 0;
        private short recordVertical = 330;
        private UInt16 zoom = 1;

        /// <summary>
        /// 设备报警 报警范围
        /// </summary>
        private List<Point> AlarmAngle = new List<Point>();

        /// <summary>
        /// 添加监听报警
        /// </summary>
        /// <param name="point"></param>
        public void AddAlarm(Point point)
        {
            // Duplicates are ignored, so each point is stored once.
            if (!AlarmAngle.Contains(point))
                AlarmAngle.Add(point);
        }

        /// <summary>
        /// 删除监听报警
        /// </summary>
        /// <param name="point"></param>
        public void RemoveAlarm(Point point)
        {
            // A point not in the list is ignored.
            if (AlarmAngle.Contains(point))
                AlarmAngle.Remove(point);
        }

        //================Method And Data=======================//

        /// <summary>
        /// 用户移动历史
        /// </summary>
        private Point userHistory = new Point();
        /// <summary>
        /// True until the user panel is closed once; OpenDevice passes it so the first opening
        /// places the panel beside the device and later ones reuse userHistory.
        /// </summary>
        private bool first = true;
        /// <summary>
        /// 视频移动历史
        /// </summary>
        private Point videoHistory = new Point();

        private FormMap parent = null;

        /// <summary>
        /// Bounding box of the coverage circle from the last paint; a click anywhere in the box,
        /// including its corners outside the circle, selects the device.
        /// </summary>
        private RectangleF rectClient = new RectangleF();

        /// <summary>
        /// Replaced on every paint by a size scaled with Times.
        /// </summary>
        Font centerFont = new Font("宋体", 1.5f,FontStyle.Bold);
        private VideoControl video = null;
        private UserTest user = null;
        /// <summary>
        /// Open button from the last paint; empty until the first paint, so no click opens the
        /// panel before then.
        /// </summary>
        private Rectangle rectOpenVideoBtn;
        /// <summary>
        /// 主要进行地理设备相关操作及数据获取
        /// </summary>
        public DeviceElement(FormMap parent,
                              string area,
                              string device)
        {
            this.parent = parent;
            // Subscribing to the form's Paint and MouseClick makes this object draw and hit-test
            // on the form itself rather than in a control of its own.
            this.parent.Paint += parent_Paint;
            this.area = area;
            this.device = device;

            this.parent.MouseClick += MouseClick;

            // The control is initialised here so its longitude, latitude and height can be read
            // below.
            video = new VideoControl(parent);
            video.Initialize(area, device);
            video.CloseEvent += video_CloseEvent;

            // Location is in map coordinates, X from longitude and Y from latitude; parent_Paint
            // converts it with MapToClient.
            location = new Point(Convert.ToInt32(video.Longitude), Convert.ToInt32(video.Latitude));
            high = video.High;
            // The radius comes from the device's real height. With high 500 and MapScale 12.658
            // it gives 118. It divides by zero if MapScale is 0.
            _MaxRadius = (int)(high * 3 / this.parent.MapScale);

            user = new UserTest(parent);
            // Latitude goes first to match Init's parameter order.
            user.Init(location.Y, location.X, (int)high);
            user.CloseEvent += user_CloseEvent;
        }

        /// <summary>
        /// Runs before the panel hides, so its Location is still current: stores the panel centre
        /// in map coordinates for the next OpenDevice and clears first. A 352 by 288 panel at (734,
        /// 94) has centre (910, 238) before conversion.
        /// </summary>
        void user_CloseEvent()
        {
            first = false;
            userHistory = user.Location;
            userHistory.X += user.Width / 2;
            userHistory.Y += user.Height / 2;
            userHistory = parent.ClientToMap(userHistory);
        }

        /// <summary>
        /// Stores the video panel's centre in map coordinates in the same way.
        /// </summary>
        void video_CloseEvent()
        {
            videoHistory = video.Location;
            videoHistory.X += video.Width / 2;
            videoHistory.Y += video.Height / 2;
            videoHistory = parent.ClientToMap(videoHistory);
        }

        /// <summary>
        /// Both hit areas come from the last paint; one click can both open the panel and select
        /// the device, and every click on the form repaints it.
        /// </summary>
        void MouseClick(object sender, MouseEventArgs e)
        {
            Point pt = e.Location;
            if (rectOpenVideoBtn.Contains(pt))
            {
                OpenDevice();
            }
            if (rectClient.Contains(e.X, e.Y))
            {
                ChangeSelState();
            }
            this.parent.Invalidate();
        }

        /// <summary>
        /// Only selects, so clicking an already selected device does nothing; FormMain is told only
        /// when the map form is a FormMain.
        /// </summary>
        private void ChangeSelState()
        {
            if (!deviceState.BSelected(Area, Device))
            {
                deviceState.SetSelInfo(Area, Device);
                FormMain formMain = this.parent as FormMain;
                if(formMain!=null)formMain.SetCurDeviceInfoForMapSel(Area, device);
            }
        }

        void parent_Paint(object sender, PaintEventArgs e)
        {
            Graphics G = e.Graphics;
            G.SmoothingMode = SmoothingMode.AntiAlias;
            // Converted on each paint so panning and zooming move the drawing.
            Point pt = parent.MapToClient(location);

            // With _MaxRadius 118 and Times 0.5 the circle has radius 59 inside a 118 px square.
            float radius = _MaxRadius * parent.Times;
            RectangleF rect = new RectangleF(pt.X - radius, pt.Y - radius, radius * 2, radius * 2);
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(100, Color.Yellow)))
                G.FillEllipse(brush, rect);

            using (Pen pen = new Pen(Color.Lime, 2))
                G.DrawEllipse(pen, rect);

            Rectangle rectCenter = new Rectangle(pt.X - 5, pt.Y - 5, 10, 10);
            G.FillEllipse(Brushes.Lime, rectCenter);


            // Saved for MouseClick's hit test.
            rectClient = rect;
            if (deviceState.BSelected(Area, Device))
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(100, Color.Lime)))
                    G.FillEllipse(brush, rectClient);
            }

            // Height is passed in map units, high over MapScale, about 39.5 for 500 and 12.658;
            // zoom is given as 3, and the sector is drawn with blue edges and a red fill.
            DrawVideoRegion(G, pt, high / parent.MapScale, videoHorizon, videoVertical, 3, parent.Times, Color.FromArgb(100, Color.Blue), Color.FromArgb(200, Color.Red));

            string showName = this.Area + " " + this.Device;
           // A new Font is made on every paint so the label grows with the map scale, and the last
           // one is released. With Times 0.1 this is 1.5 points.
           centerFont.Dispose();
           centerFont = new Font("宋体", 1.5f * (parent.Times*10), FontStyle.Bold);
            SizeF size = G.MeasureString(showName, centerFont);
            G.DrawString(showName, centerFont, Brushes.Black, pt.X - (int)(size.Width / 2),pt.Y - 2 );

            // The open button is a square half the radius wide sitting on the box's top-left
            // corner; radius 59 gives 29 px at (pt.X - 59, pt.Y - 88).
            int btnSide = (int)radius / 2;
            rectOpenVideoBtn = new Rectangle((int)rect.X, (int)rect.Y - btnSide, btnSide, btnSide);
            G.FillRectangle(Brushes.Blue, rectOpenVideoBtn);
        }


        /// <param name="point">设备在屏幕上的位置</param>
        private void DrawVideoRegion(Graphics G,
                                     Point point,
                                     float high,
                                     short horizon,
                                     short vertical,
                                     UInt16 zoom,
                                     float times,
                                     Color colorDraw,
                                     Color colorFill
            )
        {
            // Draws the camera view as a ring sector: the pan angle centres the arc, and the
            // tilt's upper and lower edges give inner and outer ground distances as height over
            // tangent. Zero height, zoom or scale draws nothing.
            if (high == 0 || zoom == 0 || times == 0)
                return;

            float width = 0;
            float height = 0;

            // Half-angles of the view in degrees; zoom 3 gives about 10.9 and 8.9, and a higher
            // zoom narrows both.
            width = (float)(Math.Atan2(352, 610 * zoom) * 180 / Math.PI);
            height = (float)(Math.Atan2(288, 610 * zoom) * 180 / Math.PI);


            //水平左右范围
            float angleXLeft = horizon - width;
            float angleXRight = horizon + width;
            //垂直上下范围
            float angleYUp = vertical - height;
            float angleYDown = vertical + height;

            //第一个半径
            float R1 = (float)(high / Math.Tan((-angleYUp) * Math.PI / 180));
            if (R1 < _MinRadius)
                R1 = _MinRadius;
            R1 = Math.Min(_MaxRadius, Math.Max(_MinRadius, R1));

            // tan(360 − a) equals tan(−a), so the defaults give tan(21.1) and R2 near 103. If R2
            // falls below R1 it becomes twice _MaxRadius, which keeps the ring's width positive.
            float R2 = (float)(high / Math.Tan((360 - angleYDown) * Math.PI / 180));
            if (R2 < R1)
                R2 = _MaxRadius * 2;
            R2 = Math.Min(_MaxRadius * 2, Math.Max(_MinRadius, R2));

            #region 模拟显示 演示视域范围的实心显示方式
            // Both circles are scaled by times for the screen.
            RectangleF rect = new RectangleF(point.X - R1 * times, point.Y - R1 * times, R1 * 2 * times, R1 * 2 * times);


            Pen pen = new Pen(colorDraw, 2);
            G.DrawEllipse(pen, rect);

            GraphicsPath path1 = new GraphicsPath();

            // The inner arc sweeps clockwise from angleXLeft to angleXRight, the outer arc sweeps
            // back the other way, and closing the figure joins their ends into the ring sector.
            path1.AddArc(rect, angleXLeft, width * 2);

            RectangleF rect1 = new RectangleF(point.X - R2 * times, point.Y - R2 * times, R2 * 2 * times, R2 * 2 * times);
            G.DrawEllipse(pen, rect1);

            path1.AddArc(rect1, angleXRight, -width * 2);
            path1.CloseAllFigures();
            using (SolidBrush brush = new SolidBrush(colorFill))
                G.FillPath(brush, path1);
            pen.Dispose();
            path1.Dispose();
            #endregion
        }

        /// <summary>
        /// Moves both panels by the same client offset so they keep their place relative to each
        /// other.
        /// </summary>
        public void ModifyDevicePosition(int offX, int offY)
        {
            video.MovePosition(offX, offY);
            user.MovePosition(offX, offY);
        }

        /// <summary>
        /// Analysis, recording and cruising are stopped before the video is closed and the encoder
        /// logged out. If anything throws first the user panel stays visible; only
        /// NullReferenceException is caught and written to the console, others propagate.
        /// </summary>
        public void ExitDevice()
        {
            try
            {
                video.Visible = false;
                if (video.IsOpened)
                {
                    //进行关闭
                    if (video.IsAnalyzing)
                        video.StopAnalyze();
                    if (video.IsRecording)
                        video.StopRecord();
                    if (video.IsCruising)
                        video.StopCruise();
                    video.CloseVideo();
                    video.LogoutEncoder();
                }
                user.Visible = false;
            }
            catch (NullReferenceException e)
            {
                Console.WriteLine("DeviceElement 关闭Video Exception :" + e.Message);
            }
        }

        /// <summary>
        /// Copies the video control's pan and tilt into the values the next paint uses for the view
        /// sector; the form must repaint to show them.
        /// </summary>
        public void ModifyAngel()
        {
            VideoHorizon = video.nUDHorizon;
            VideoVertical = video.nUDVertical;
        }

        public void OpenDevice()
        {
            if (!video.IsInitialized)
            {

                video.Initialize(Area, Device);
            }
            Point pt = parent.MapToClient(location);

            // Same screen radius formula as the drag limit in UserTest, used here for the opening
            // offset.
            int R = (int)(video.High * 3 * parent.Times / parent.MapScale);

            user.Visible = true;
            // first and userHistory come from the last close of the panel; before any close the
            // panel opens beside the device.
            user.OpenVideo(parent.Times, pt, R,userHistory,first);

            // Raises the panel above the form's other child controls.
            user.BringToFront();
        }

        /// <summary>
        /// Selects without notifying FormMain, unlike a click.
        /// </summary>
        public void SetSeletedState()
        {
            deviceState.SetSelInfo(Area, Device);
        }

        private string area;
        private string device;

        private Point location;

        /// <summary>
        /// 视图地图整体放大，主要处理 视频 小园玩家位置
        /// </summary>

        private Point videoPt = new Point();
        private Point userPt = new Point();
        /// <summary>
        /// Call before the map's scale or size changes: saves the centre of each visible panel in
        /// map coordinates so OnPostMapOnSize can restore it.
        /// </summary>
        public void OnPreMapOnSize()
        {
            //视频框视图
            if (video != null && video.Visible)
            {
                videoPt = video.Location;
                videoPt.X += video.Width / 2;
                videoPt.Y += video.Height / 2;
                videoPt = parent.ClientToMap(videoPt);
            }
            //小园
            if (user != null && user.Visible)
            {
                userPt = user.Location;
                userPt.X += user.Width / 2;
                userPt.Y += user.Height / 2;
                userPt = parent.ClientToMap(userPt);
            }
        }

        /// <summary>
        /// Call after the change: converts the saved centres back to client coordinates, then
        /// resizes and recentres each visible panel for the new Times. It uses whatever the last
        /// OnPreMapOnSize stored.
        /// </summary>
        public void OnPostMapOnSize()
        {
            if (video != null && video.Visible)
            {
                videoPt = parent.MapToClient(videoPt);
                int R = (int)(video.High * 3 * parent.Times / parent.MapScale);

                video.SetVideoInfo(parent.Times, videoPt, R);
            }
            if (user != null && user.Visible)
            {
                userPt = parent.MapToClient(userPt);
                // Uses the video control's height, which the constructor also copied into the user
                // panel.
                int R = (int)(video.High * 3 * parent.Times / parent.MapScale);
                user.SetVideoInfo(parent.Times, userPt, R);
            }
        }
    }
}
