/*
 * Draws a scaled-down overview map with a red frame marking the part of the large map in view,
 * green dots for devices and a blue square for the selected device. The user moves the frame by
 * dragging it or by clicking to centre it. Each such move repaints the control and reports the
 * frame centre, as a fraction of the control size, to the owning FormMap through MoveMapForHawEye.
 * In the other direction, the large map calls SetVisualInfo to reposition and resize the frame.
 * InitHawEye must run before the mouse moves the frame, since it supplies the form that receives
 * those reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace ForestFirePreventionGeography.Control
{
    public class HawEyeControl : UserControl
    {
        const string MiniMapFile = "minimap\\MiniMap.jpg";
        /// <summary>
        /// Starts as a blank 200 by 200 bitmap from the constructor and is replaced by InitHawEye;
        /// OnPaint draws it unscaled at the top-left corner.
        /// </summary>
        Bitmap miniMap;
        FormMap parent_frm = null;
        /// <summary>
        /// The red frame in control pixels; drags and clicks keep it inside a one- to two-pixel
        /// border, and SetVisualInfo sizes it from the large map's visible area.
        /// </summary>
        Rectangle rectHawVisual;
        Size mapSize;
        /// <summary>
        /// Device positions keyed by area, then by device, already scaled to control pixels by
        /// InitHawEye so OnPaint and SetCurSelDeviceInfo use them directly.
        /// </summary>
        Dictionary<string, Dictionary<string, Point>> mapPtDevices = new Dictionary<string, Dictionary<string, Point>>();
        /// <summary>
        /// True only while a press that started inside the frame is held; it gates dragging and
        /// makes SetVisualInfo ignore updates from the large map.
        /// </summary>
        bool isMouseDown = false;
        // 拖动过, 松开时的单击不再移动
        bool isDragged = false;
        /// <summary>
        /// Last mouse position; OnMouseMove advances it on every event, so each delta is measured
        /// from the previous move rather than from the press.
        /// </summary>
        Point ptDown = new Point();
        // 鹰眼控制地图上的点
        Point ptCurSel = new Point();
        // 用来标记地图上点的
        bool bHasChool = false;

        private System.ComponentModel.IContainer components = null;

        public HawEyeControl()
        {
            InitializeComponent();

            // Double-buffered user painting avoids flicker, since UpdateMap repaints on every drag
            // step.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            miniMap = new Bitmap(200, 200);
            rectHawVisual = new Rectangle(0, 0, 200, 200);
            mapSize = new Size(200, 200);
            mapPtDevices = new Dictionary<string, Dictionary<string, Point>>();
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Resets the frame to cover the whole control inside a 2-pixel margin until the large
            // map sends its first SetVisualInfo.
            rectHawVisual = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
        }
        // 绘制地图
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawImage(miniMap, 0, 0);
            g.DrawRectangle(Pens.Red, rectHawVisual);
            foreach (var area in mapPtDevices)
            {
                foreach (var device in area.Value)
                {
                    // A 5 by 5 dot starting 2 pixels up and left, so it is centred on the scaled
                    // device point.
                    g.FillEllipse(Brushes.Green, device.Value.X - 2, device.Value.Y - 2, 5, 5);
                }
            }
            if (bHasChool)
            {
                // A 10 by 10 square centred on the selected device; bHasChool stays true once any
                // device has been selected.
                g.DrawRectangle(Pens.DarkBlue, ptCurSel.X - 5, ptCurSel.Y - 5, 10, 10);
            }
        }

        // 按下进行拖动
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            ptDown = e.Location;
            isDragged = false;
            // A press outside the frame starts no drag, though the click that follows can still
            // recentre the frame.
            if (rectHawVisual.Contains(ptDown))
                isMouseDown = true;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int dX = 0;
            int dY = 0;
            Point ptMove = e.Location;
            if (isMouseDown)
            {
                dX = ptMove.X - ptDown.X;
                dY = ptMove.Y - ptDown.Y;
                // Any nonzero movement marks a drag, so OnMouseClick skips recentring when the
                // button is released.
                if (dX != 0 || dY != 0)
                    isDragged = true;

                // Each axis is clamped separately. For example, on a control 200 wide with a frame
                // 50 wide at X 140 and dX 15, 140 + 50 + 15 = 205 exceeds 198, so X becomes 148
                // and the right edge sits at 198.
                if (rectHawVisual.X + dX <= 1)
                    rectHawVisual.X = 1;
                else if (rectHawVisual.X + rectHawVisual.Width + dX > this.Width - 2)
                    rectHawVisual.X = this.Width - 2 - rectHawVisual.Width;
                else
                    rectHawVisual.X += dX;
                if (rectHawVisual.Y + dY <= 1)
                    rectHawVisual.Y = 1;
                else if (rectHawVisual.Y + rectHawVisual.Height + dY > this.Height - 2)
                    rectHawVisual.Y = this.Height - 2 - rectHawVisual.Height;
                else
                    rectHawVisual.Y += dY;

                UpdateMap();
            }
            ptDown = ptMove;
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            isMouseDown = false;
        }
        // 单击进行移动
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // The click that ends a drag of the frame leaves the frame where it was dragged.
            if (isDragged)
                return;

            Point ptClick = e.Location;
            int iHalfWidth = rectHawVisual.Width / 2;
            int iHalfHeight = rectHawVisual.Height / 2;
            // Clamps the click so the centred frame stays inside a 2-pixel margin. For example,
            // with Width 200 and a frame 60 wide (half 30), a click at X 185 gives 215 >= 198, so
            // X becomes 168 and the frame spans 138 to 198.
            if (ptClick.X + iHalfWidth >= this.Width - 2)
                ptClick.X = this.Width - iHalfWidth - 2;
            else if (ptClick.X - iHalfWidth <= 2)
                ptClick.X = 2 + iHalfWidth;
            if (ptClick.Y + iHalfHeight >= this.Height - 2)
                ptClick.Y = this.Height - iHalfHeight - 2;
            else if (ptClick.Y - iHalfHeight <= 2)
                ptClick.Y = 2 + iHalfHeight;
            rectHawVisual.X = ptClick.X - iHalfWidth;
            rectHawVisual.Y = ptClick.Y - iHalfHeight;

            UpdateMap();
        }
        // 更新地图
        private void UpdateMap()
        {
            // Repaints the frame at its new place before the large map moves.
            Invalidate();
            Update();
            // The frame centre as a fraction of the control size. For example, a frame at X 50 and
            // 40 wide on a 200-wide control gives (50 + 20) / 200 = 0.35. parent_frm must already
            // have been set by InitHawEye.
            float xScale = (rectHawVisual.X + rectHawVisual.Width / 2f) / this.Width;
            float yScale = (rectHawVisual.Y + rectHawVisual.Height / 2f) / this.Height;
            parent_frm.MoveMapForHawEye(xScale, yScale);
        }
        // 初始化鹰眼地图及其数据
        public void InitHawEye(FormMap frm, Bitmap miniMap, Dictionary<string, Dictionary<string, Point>> devicesPt, Size mapSize)
        {
            this.parent_frm = frm;
            this.miniMap = miniMap;
            this.mapSize = mapSize;
            Dictionary<string, Point> tmpAreaDevicePt;
            Point ptTmp;
            // Adds one entry per area, so a second call that repeats an area key throws from
            // Dictionary.Add. Positions are scaled by control size over mapSize using the size at
            // call time, with the cast truncating: a device at (500, 250) on a 2000 by 1000 map in
            // a 200 by 100 control lands at (50, 25).
            foreach (var devices in devicesPt)
            {
                tmpAreaDevicePt = new Dictionary<string, Point>();
                this.mapPtDevices.Add(devices.Key, tmpAreaDevicePt);
                foreach (var dev in devices.Value)
                {
                    ptTmp = new Point();
                    ptTmp.X = (int)((float)dev.Value.X / mapSize.Width * this.Width);
                    ptTmp.Y = (int)((float)dev.Value.Y / mapSize.Height * this.Height);
                    tmpAreaDevicePt.Add(dev.Key, ptTmp);
                }
            }
        }
        // 在地图移动时地图调用该接口对其进行更新
        public void SetVisualInfo(Rectangle rectSrcMap, Rectangle rectVisual)
        {
            // Ignored during a drag so that reports from the moving large map do not pull the
            // frame away from the mouse.
            if (isMouseDown) return;

            // Position and size are both scaled by the control size over the source map size. For
            // example, with a 2000-wide source map, a visible area at X 500 and 400 wide, and a
            // 200-wide control, the frame gets X 50 and width 40.
            float xRateW = (float)rectVisual.Width / rectSrcMap.Width;
            float yRateH = (float)rectVisual.Height / rectSrcMap.Height;

            // 计算偏移量
            float xOffset = (float)rectVisual.X / rectSrcMap.Width;
            float yOffset = (float)rectVisual.Y / rectSrcMap.Height;
            rectHawVisual.Location = new Point((int)(xOffset * this.Size.Width), (int)(yOffset * this.Size.Height));
            rectHawVisual.Size = new Size((int)(xRateW * this.Size.Width), (int)(yRateH * this.Size.Height));
            // Only the width and height are cut back when the frame runs past the right or bottom
            // edge, leaving a 2-pixel margin; the position is kept.
            if (rectHawVisual.X + rectHawVisual.Width > this.Width)
                rectHawVisual.Width = this.Width - 2 - rectHawVisual.X;
            if (rectHawVisual.Y + rectHawVisual.Height > this.Height)
                rectHawVisual.Height = this.Height - 2 - rectHawVisual.Y;
            this.Invalidate();
        }
        // 更改点
        public void SetCurSelDeviceInfo(string area, string device)
        {
            // Unknown area or device keys leave the previous selection and drawing unchanged.
            if (mapPtDevices.ContainsKey(area))
            {
                if (mapPtDevices[area].ContainsKey(device))
                {
                    bHasChool = true;
                    ptCurSel = mapPtDevices[area][device];
                    this.Invalidate();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
