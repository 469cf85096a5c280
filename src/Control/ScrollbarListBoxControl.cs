/*
 * A list control that paints alarm-group entries one row each and draws its own scroll bar beside
 * them. Items live in a fixed-capacity ItemConllection, row rectangles in ClientRect and
 * scroll-bar geometry in clScrollBar. All three are built in OnLoad and rebuilt by UpdateData when
 * the item count outgrows the capacity. Wheel, arrow clicks, track clicks and timer-driven arrow
 * repeat change nFirstIndex, restack the visible rows with ModifyRect and move the box with
 * SetScrollBarPosition; a box drag instead has clScrollBar report the new top row through
 * MoveEvent. Mouse handlers set hover and press flags that OnPaint reads to choose fills, and the
 * public item methods rely on the objects OnLoad creates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using IAlarm;

namespace ForestFirePreventionGeography.Control
{
    public class ScrollbarListBoxControl : UserControl
    {
        #region "Internal class"
        /// <summary>
        /// Holds one rectangle per storage slot, stacked at a fixed row height from location;
        /// ModifyRect later moves the rows of the visible page so that the first visible row sits
        /// at the top.
        /// </summary>
        internal sealed class ClientRect
        {
            private int rectsCount;
            private int height;
            private int width;
            private Rectangle[] rects;
            private Point location;
            private int firstIndex;
            private int nShowSize;

            /// <summary>
            /// count is the capacity, not the number of items, so every slot that can ever hold an
            /// item has a rectangle; with height 12, slot 3 starts at location.Y + 36.
            /// </summary>
            public ClientRect(int count, int nShowSize, Point location, int width, int height)
            {
                this.firstIndex = 0;
                this.nShowSize = nShowSize;
                this.location = location;
                this.width = width;
                this.height = height;
                this.rectsCount = count;
                this.rects = new Rectangle[count];
                for (int i = 0; i < count; i++)
                {
                    this.rects[i] = new Rectangle(location.X, location.Y + i * height, width, height);
                }
            }
            /// <summary>
            /// Restacks the page starting at first: with height 12 and first 3, slot 3 moves to
            /// location.Y and slot 4 to location.Y + 12. Slots above first keep their old Y, but
            /// OnPaint and OnMouseDown only look at slots from the first visible row on. An
            /// out-of-range first leaves every rectangle unchanged.
            /// </summary>
            public void ModifyRect(int first)
            {
                if (first < 0 || first >= rectsCount)
                    return;
                this.firstIndex = first;
                for (int i = first; i < first + nShowSize; i++)
                {
                    this.rects[i].Y = (location.Y + (i - first) * height);
                }
            }
            /// <summary>
            /// An out-of-range index falls back to slot 0 instead of throwing, so callers get a
            /// rectangle for any index.
            /// </summary>
            public Rectangle this[int index]
            {
                get
                {
                    if (index < 0 || index >= rectsCount)
                        return this.rects[0];
                    else
                        return this.rects[index];
                }
            }
        }
        /// <summary>
        /// Fixed-capacity item store; each slot starts as a placeholder object, so reads never
        /// return null.
        /// </summary>
        internal sealed class ItemConllection
        {
            private object[] items;
            private int count;
            public ItemConllection(int count)
            {
                this.count = count;
                this.items = new object[count];
                for (int i = 0; i < this.count; i++)
                {
                    this.items[i] = new object();
                }
            }
            /// <summary>
            /// Reads out of range return slot 0; writes out of range, or writes of null, are
            /// ignored, leaving the placeholder or previous item in place.
            /// </summary>
            public object this[int index]
            {
                get
                {
                    if (index >= 0 && index < this.count)
                        return this.items[index];
                    return this.items[0];
                }
                set
                {
                    if (index >= 0 && index < this.count)
                        if (value != null)
                            this.items[index] = value;
                }
            }
            public int Count { get { return this.count; } }
        }
        /// <summary>
        /// Computes the geometry of the drawn scroll bar inside the strip it is given: an up arrow
        /// at the top, a down arrow at the bottom, the box (scroll) in the track between them, and
        /// a grip (thrumb) in the middle of the box. It maps between box position and first visible
        /// row using fMoveCell, the pixels the box travels per row.
        /// </summary>
        internal sealed class clScrollBar
        {
            /// <summary>
            /// Height in pixels of each arrow; the track is the strip height minus two of these.
            /// </summary>
            private const int ARROW_HEIGHT = 15;

            private int maximum;
            private int minimum;
            private int nShowCount;
            private float fMoveCell;

            private Rectangle rect;
            private Rectangle scroll;
            private Rectangle thrumb;
            private Rectangle arrowUp;
            private Rectangle arrowDown;
            /// <summary>
            /// Raised by MoveScroll with the row index the dragged box now points to.
            /// </summary>
            public EventHandler<EventScrollArgs> MoveEvent;

            public Rectangle RectClient
            {
                get { return this.rect; }
            }
            public Rectangle Scroll
            {
                get { return this.scroll; }
            }
            public Rectangle ArrorUp
            {
                get { return this.arrowUp; }
            }
            public Rectangle ArrorDown
            {
                get { return this.arrowDown; }
            }
            public Rectangle Thrumb
            {
                get { return this.thrumb; }
            }
            /// <summary>
            /// Pixels of box travel per scrolled row, as computed in the constructor and
            /// UpdateScrollInfo.
            /// </summary>
            public float CELL
            {
                get { return this.fMoveCell; }
            }
            /// <summary>
            /// max is the item count and nShowCount the number of rows on one page.
            /// </summary>
            public clScrollBar(int max, int min, int nShowCount, Point ptLocation, Size sizeClient)
            {
                this.maximum = max;
                this.minimum = min;
                this.nShowCount = nShowCount;

                //client
                this.rect = new Rectangle(ptLocation, sizeClient);

                //Scroll
                this.scroll = new Rectangle(ptLocation, sizeClient);
                // The box starts just below the up arrow; Inflate and the width cut inset it one
                // pixel on the left and two on the right.
                scroll.Y = ptLocation.Y + ARROW_HEIGHT;
                scroll.Inflate(-1, 0);
                scroll.Width -= 1;
                // Box height is the track height scaled by the visible share of items: a 204-pixel
                // strip has a 174-pixel track, and with 17 of 34 rows showing, the box is 174 * 17
                // / 34 = 87 pixels.
                scroll.Height = (int)((float)((rect.Height - 2 * ARROW_HEIGHT) * nShowCount) / max);
                // fMoveCell spreads the box's free travel over the rows that can scroll: (174 -
                // 87) / (34 - 17) is about 5.12 pixels per row.
                fMoveCell = rect.Height - 2 * ARROW_HEIGHT - scroll.Height;
                fMoveCell /= max - nShowCount;
                //thrumb
                //arrow
                this.arrowDown = new Rectangle();
                this.arrowUp = new Rectangle();
                this.thrumb = new Rectangle();

                this.arrowUp.X = this.arrowDown.X = scroll.X;
                this.arrowUp.Y = 0;
                // The down arrow ends at the bottom of the strip: with a 204-pixel strip it starts
                // at Y = 189.
                this.arrowDown.Y = this.arrowUp.Y + rect.Height - ARROW_HEIGHT;
                this.arrowUp.Width = this.arrowDown.Width = scroll.Width;
                this.arrowUp.Height = this.arrowDown.Height = ARROW_HEIGHT;
                // The grip covers the middle half of the box's width and one fifth of its height,
                // starting 2/5 down; for an 87-pixel box it is 17 pixels high and starts 34 pixels
                // below the box's top.
                thrumb.X = scroll.X + scroll.Width / 4;
                thrumb.Y = scroll.Y + scroll.Height * 2 / 5;
                thrumb.Height = scroll.Height / 5;
                thrumb.Width = scroll.Width / 2;
            }

            /// <summary>
            /// Resizes the box and recomputes fMoveCell for a new item count, keeping the box's
            /// current top and the strip size; only the grip moves, so that it stays centred in the
            /// resized box.
            /// </summary>
            public void UpdateScrollInfo(int max)
            {
                this.maximum = max;
                scroll.Height = (int)((float)((rect.Height - 2 * ARROW_HEIGHT) * nShowCount) / max);
                fMoveCell = rect.Height - 2 * ARROW_HEIGHT - scroll.Height;
                fMoveCell /= max - nShowCount;


                //thrumb
                thrumb.Y = scroll.Y + scroll.Height * 2 / 5;
                thrumb.Height = scroll.Height / 5;
            }

            /// <summary>
            /// Moves the box by nIncreY pixels and reports the resulting first row through
            /// MoveEvent. Inside the free range, the row is the box's offset below the up arrow
            /// divided by fMoveCell: an offset of 40 pixels at 5.12 pixels per row gives row 7.
            /// </summary>
            public void MoveScroll(int nIncreY)
            {
                int nY = nIncreY + scroll.Y;
                // Past the top limit, the box is pinned to the up arrow and the first row is
                // reported.
                nY = Math.Max(nY, arrowUp.Y + arrowUp.Height);
                if (nY < arrowDown.Y - scroll.Height && nY >= arrowUp.Y + arrowUp.Height)
                {
                    scroll.Y = nY;
                    this.thrumb.Y = scroll.Y + 2 * scroll.Height / 5;
                    int nCount = scroll.Y - arrowUp.Y - arrowUp.Height;
                    EventScrollArgs eArgs = new EventScrollArgs((int)(nCount / fMoveCell));
                    MoveEvent(this, eArgs);
                }
                // At or past the bottom limit, the box is pinned just above the down arrow and the
                // start of the last full page, maximum - nShowCount, is reported directly rather
                // than through the division.
                if (nY >= arrowDown.Y - scroll.Height)
                {
                    nY = arrowDown.Y - scroll.Height;
                    scroll.Y = nY;
                    this.thrumb.Y = scroll.Y + 2 * scroll.Height / 5;
                    EventScrollArgs eArgs = new EventScrollArgs(this.maximum - this.nShowCount);
                    MoveEvent(this, eArgs);
                }
            }
            /// <summary>
            /// Inverse of the drag mapping, used after wheel, arrow and track scrolling, and it
            /// raises no event: row 7 at 5.12 pixels per row puts the box at 15 + 35 = 50.
            /// </summary>
            public void SetScrollBarPosition(int index)
            {
                this.scroll.Y = arrowUp.Y + arrowUp.Height + (int)(index * fMoveCell);
                this.thrumb.Y = scroll.Y + scroll.Height * 2 / 5;
            }
        }
        /// <summary>
        /// Carries the first visible row chosen by a drag on the box.
        /// </summary>
        public class EventScrollArgs : EventArgs
        {
            private int index;
            public EventScrollArgs(int index)
            {
                this.index = index;
            }

            public int Index
            {
                get { return this.index; }
            }
        }
        #endregion

        #region "Members"
        /// <summary>
        /// Capacity step: storage starts at this many slots and grows by it whenever the item count
        /// exceeds the capacity.
        /// </summary>
        private const int SPACE = 500;
        /// <summary>
        /// Width of the scroll-bar strip on the right; item rows get the remaining width minus two
        /// pixels.
        /// </summary>
        private const int SCROLL_WIDTH = 18;

        /// <summary>
        /// Drives arrow auto-repeat while an arrow is held; started in OnLoad.
        /// </summary>
        private Timer tFunc;
        private IContainer components = null;
        
        /// <summary>
        /// Set when a row is pressed and cleared when items are deleted or cleared; the selection
        /// only shows while bSelShow is also set.
        /// </summary>
        private bool bSelected;
        /// <summary>
        /// True while the focused row lies on the visible page; recomputed by UpdateSelectedState
        /// after scrolling.
        /// </summary>
        private bool bSelShow;
        /// <summary>
        /// Index of the top visible row.
        /// </summary>
        private int nFirstIndex;
        /// <summary>
        /// Rows that fit in the control's height, recomputed as Height / ItemHeight.
        /// </summary>
        private int nShowCount;
        /// <summary>
        /// Index of the last pressed row.
        /// </summary>
        private int nFocusIndex;


        /// <summary>
        /// nCount is the number of items in use; nTotalCount is the number of storage slots, a
        /// multiple of SPACE and the size of both the item and the row-rectangle arrays.
        /// </summary>
        private int nCount;
        private int nTotalCount;

        /// <summary>
        /// Set by a double-click on the focused row and cleared when a different row is pressed;
        /// SelectedItem depends on it.
        /// </summary>
        private bool bDoubleClickItem = false;
        /// <summary>
        /// True while the box is being dragged.
        /// </summary>
        private bool bMouseDown = false;
        /// <summary>
        /// Last mouse position during a drag, so that each move passes only the change since the
        /// previous one.
        /// </summary>
        private Point ptDown = new Point();
        /// <summary>
        /// When the held arrow last stepped a row; the timer measures from this before taking the
        /// next step.
        /// </summary>
        private DateTime timeMouseDown = DateTime.Now;

        private ClientRect clientRect;
        private ItemConllection items;
        private clScrollBar scrollBar;
        /// <summary>
        /// bUpArrow and bDownArrow mark an arrow held down; the bOn flags below mark what the
        /// pointer is over, for hover painting.
        /// </summary>
        private bool bUpArrow;
        private bool bDownArrow;
        /// <summary>
        /// Set on hover; the wheel only scrolls while it is true.
        /// </summary>
        private bool bMouseOver = false;
        private bool bOnScrollClient;
        private bool bOnScroll;
        private bool bOnArrowUp;
        private bool bOnArrowDown;
        private int nItemHeight;
        #endregion
        #region "Disposing"
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the timer, so disposing it also releases tFunc.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region "Initialize Component"
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tFunc = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tFunc
            // 
            this.tFunc.Tick += new System.EventHandler(this.tFunc_Tick);
            // 
            // ScrollbarListBoxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ScrollbarListBoxControl";
            this.Size = new System.Drawing.Size(160, 204);
            this.ResumeLayout(false);

        }
        #endregion

        #region "Attributes"
        /// <summary>
        /// Row height in pixels; it takes effect when the row rectangles are next rebuilt, in
        /// OnLoad, in SetControlInfo or when storage grows.
        /// </summary>
        [Category("外观"),
          Browsable(true),
          DisplayName("ItemHeight"),//外观设计器窗口中显示的名称
          DefaultValue(12)]
        public int ItemHeight
        {
            get
            { return this.nItemHeight; }
            set
            { this.nItemHeight = value; }
        }

        //节点被选中
        private bool bItemSelected
        {
            // A row counts as selected only while it is both pressed and on the visible page.
            get { return this.bSelShow && this.bSelected; }
        }
        public bool bFocusItem
        {
            get { return this.bSelShow && this.bSelected; }
        }
        public object FocusItem
        {
            get
            {
                // When no row is selected, a new placeholder object is returned, never null.
                if (this.bFocusItem)
                    return this.items[nFocusIndex];
                return new object();
            }
        }
        public bool bSelectedItem
        {
            // Also requires the double-click flag, so a single press is not enough for
            // SelectedItem.
            get { return this.bSelShow && this.bSelected && this.bDoubleClickItem; }
        }
        public object SelectedItem
        {
            get
            {
                if (this.bSelectedItem)
                    return this.items[nFocusIndex];
                return new object();
            }
        }
        #endregion

        #region "Construction"
        /// <summary>
        /// Sets defaults before the control has a size; row rectangles, storage and the scroll bar
        /// are built later in OnLoad from the size the control has then.
        /// </summary>
        public ScrollbarListBoxControl()
        {
            this.ItemHeight = 12;
            this.nShowCount = 0;
            this.nFirstIndex = 0;
            this.bSelected = false;
            this.nFocusIndex = 0;

            this.nTotalCount = SPACE;
            this.nCount = 0;
            this.bSelShow = false;

            this.bUpArrow = this.bDownArrow = false;
            this.bOnScrollClient = false;
            this.bOnArrowUp = false;
            this.bOnArrowDown = false;

            // All painting happens in OnPaint into a double buffer, which avoids flicker when the
            // mouse handlers invalidate repeatedly.
            this.SetStyle(ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer
                , true);

            InitializeComponent();

            this.BorderStyle = BorderStyle.FixedSingle;
        }
        #endregion
        #region "Overrides"
        /// <summary>
        /// Brings page size, storage and the scroll bar in line with nCount. With Height 204 and
        /// ItemHeight 12, a page is 17 rows.
        /// </summary>
        private void UpdateData()
        {
            nShowCount = this.Height / ItemHeight;

            // Storage has overflowed: capacity grows in steps of SPACE (501 items needs 1000
            // slots), and the rectangles, store and scroll bar are rebuilt at the new size.
            if (nTotalCount < this.nCount)
            {
                while (nTotalCount < this.nCount)
                    nTotalCount += SPACE;

                // Only the first nCount - 1 items are carried over because AddItem raises nCount
                // before calling here and writes the newest item into slot nCount - 1 afterwards.
                object[] tmp = new object[this.nCount - 1];
                for (int i = 0; i < this.nCount - 1; i++)
                {
                    tmp[i] = items[i];
                }

                int nWidthCW = this.Width - SCROLL_WIDTH - 2;
                int nHeight = ItemHeight;
                clientRect = new ClientRect(nTotalCount, nShowCount, new Point(1, 0), nWidthCW, nHeight);
                items = new ItemConllection(nTotalCount);
                // The rebuilt scroll bar starts with its box at the top, and the new instance
                // needs its own MoveEvent subscription.
                scrollBar = new clScrollBar(nCount, 1, nShowCount, new Point(this.Width - SCROLL_WIDTH, 0), new Size(SCROLL_WIDTH, this.Height));
                scrollBar.MoveEvent += new EventHandler<EventScrollArgs>(scrollBar_Scroll);

                for (int i = 0; i < this.nCount - 1; i++)
                {
                    items[i] = tmp[i];
                }
            }
            else
            {
                // Without growth, only the scroll sizing changes; this branch needs the scroll bar
                // created by OnLoad.
                scrollBar.UpdateScrollInfo(nCount);
            }
        }
        /// <summary>
        /// Builds row rectangles, the item store and the scroll bar for the current size and
        /// capacity, then starts the 100 ms auto-repeat timer.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            nShowCount = this.Height / ItemHeight;

            int nWidthCW = this.Width - SCROLL_WIDTH - 2;
            int nHeight = ItemHeight;
            clientRect = new ClientRect(nTotalCount, nShowCount, new Point(1, 0), nWidthCW, nHeight);
            items = new ItemConllection(nTotalCount);
            scrollBar = new clScrollBar(nCount, 1, nShowCount, new Point(this.Width - SCROLL_WIDTH, 0), new Size(SCROLL_WIDTH, this.Height));
            scrollBar.MoveEvent += new EventHandler<EventScrollArgs>(scrollBar_Scroll);

            tFunc.Interval = 100;
            tFunc.Start();
        }
        #region Paint Client
        /// <summary>
        /// Maps each listed AlarmOperate value to the label drawn beside an item; any other value
        /// gives an empty label.
        /// </summary>
        private string GetOperatorType(AlarmOperate type)
        {
            string result = string.Empty;
            switch (type)
            {
                case AlarmOperate.ALARM_OPERATE_CONFIRM_NO_FIRE:
                    result = "确定不为火警";
                    break;
                case AlarmOperate.ALARM_OPERATE_NONE:
                    result = "无操作";
                    break;
                case AlarmOperate.ALARM_OPERATE_OTHERS:
                    result = "其它";
                    break;
                case AlarmOperate.ALARM_OPERATE_UNCONFIRM_FIRE:
                    result = "不确定为火警";
                    break;
                case AlarmOperate.ALARM_OPERATE_CONFIRM_FIRE:
                    result = "确定为火警";
                    break;
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// Paints the background, the selection highlight, the visible rows and, when there is at
        /// least a page of items, the scroll bar, with hover, press and drag states taken from the
        /// mouse-handler flags.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            //client Client 区域
            Graphics g = e.Graphics;
            Brush brushFore = new SolidBrush(this.BackColor);
            g.FillRectangle(brushFore, this.ClientRectangle);
            brushFore.Dispose();

            //first draw selected item
            if (bSelected && this.bSelShow)
            {
                // The highlight is filled before the text so that the row's text stays visible on
                // top of it.
                if (nCount > 0)
                    g.FillRectangle(Brushes.SkyBlue, clientRect[nFocusIndex]);
            }
            // Only rows of the visible page are drawn, and drawing stops at the first item that is
            // not alarm-group info, such as an unfilled placeholder.
            for (int i = nFirstIndex; i < nCount && i < nFirstIndex + nShowCount; i++)
            {
                IAlarm.EventArgsAlarmGroupInfo info = items[i] as IAlarm.EventArgsAlarmGroupInfo;
                if (null == info)
                    break;
                string strOperator = GetOperatorType(info.AlarmOperate);
                Font font = new Font("宋体", 8, FontStyle.Regular);
                // The operation label is placed 2 pixels after the measured width of the item's
                // text, on the same row.
                SizeF sizeItem = g.MeasureString(items[i].ToString(), font);

                g.DrawString(strOperator, font, Brushes.Green, clientRect[i].X + sizeItem.Width + 2, clientRect[i].Y);
                g.DrawString(items[i].ToString(), font, Brushes.Black, clientRect[i].Location);
                font.Dispose();
            }


            // The scroll bar is drawn once the items fill at least one page, while OnMouseClick
            // only acts on it when there are strictly more items than a page.
            if (nCount >= nShowCount)
            {
                //draw Scroll bar		
                g.DrawRectangle(Pens.Gray, scrollBar.RectClient);

                // Every brush and pen created here is disposed at the end of this block.
                Brush brushClient = new LinearGradientBrush(scrollBar.RectClient, Color.FromArgb(200, Color.Gainsboro), Color.FromArgb(150, Color.White), LinearGradientMode.Horizontal);
                Brush brushScroll = new LinearGradientBrush(scrollBar.Scroll, Color.White, Color.DarkGray, LinearGradientMode.Horizontal);
                Brush brushSelected = new LinearGradientBrush(scrollBar.Scroll, Color.FromArgb(200, Color.PaleTurquoise), Color.FromArgb(30, Color.Blue), LinearGradientMode.Horizontal);
                Brush brushArrow = new LinearGradientBrush(scrollBar.Scroll, Color.FromArgb(200, Color.PaleTurquoise), Color.FromArgb(100, Color.Blue), LinearGradientMode.Horizontal);
                Color colorBorder = Color.FromArgb(50, Color.Black);

                Pen penScroll = new Pen(colorBorder);

                g.FillRectangle(brushClient, scrollBar.RectClient);

                if (this.bOnScroll)
                    g.FillRectangle(brushSelected, scrollBar.Scroll);
                else
                    g.FillRectangle(brushScroll, scrollBar.Scroll);

                g.DrawRectangle(penScroll, scrollBar.Scroll);


                // The arrow boxes get a fill and frame only while the pointer is over the strip.
                if (this.bOnScrollClient)
                {
                    g.FillRectangle(brushScroll, scrollBar.ArrorUp);
                    g.DrawRectangle(penScroll, scrollBar.ArrorUp);
                    g.FillRectangle(brushScroll, scrollBar.ArrorDown);
                    g.DrawRectangle(penScroll, scrollBar.ArrorDown);
                }

                // This local ptDown is the down arrow's apex and hides the drag field of the same
                // name within this method.
                Point ptDown = new Point();
                Point ptLeftDown = new Point();
                Point ptRightDown = new Point();

                // The down triangle has its apex at mid-width two thirds of the way down and its
                // base one third down, from 1/5 to 4/5 of the width; the up triangle below mirrors
                // it.
                ptDown.X = scrollBar.ArrorDown.X + scrollBar.ArrorDown.Width / 2;
                ptLeftDown.X = scrollBar.ArrorDown.X + scrollBar.ArrorDown.Width / 5;
                ptRightDown.X = scrollBar.ArrorDown.X + scrollBar.ArrorDown.Width * 4 / 5;

                ptDown.Y = scrollBar.ArrorDown.Y + scrollBar.ArrorDown.Height * 2 / 3;
                ptLeftDown.Y = scrollBar.ArrorDown.Y + scrollBar.ArrorDown.Height / 3;
                ptRightDown.Y = scrollBar.ArrorDown.Y + scrollBar.ArrorDown.Height / 3;

                g.FillPolygon(Brushes.Gray, new Point[3] { ptDown, ptLeftDown, ptRightDown });

                Point ptUp = new Point();
                Point ptLeftUp = new Point();
                Point ptRightUp = new Point();

                ptUp.X = scrollBar.ArrorUp.X + scrollBar.ArrorUp.Width / 2;
                ptLeftUp.X = scrollBar.ArrorUp.X + scrollBar.ArrorUp.Width / 5;
                ptRightUp.X = scrollBar.ArrorUp.X + scrollBar.ArrorUp.Width * 4 / 5;


                ptUp.Y = scrollBar.ArrorUp.Y + scrollBar.ArrorUp.Height / 3;
                ptLeftUp.Y = scrollBar.ArrorUp.Y + scrollBar.ArrorUp.Height * 2 / 3;
                ptRightUp.Y = scrollBar.ArrorUp.Y + scrollBar.ArrorUp.Height * 2 / 3;

                g.FillPolygon(Brushes.Gray, new Point[3] { ptUp, ptLeftUp, ptRightUp });
                // The hover and held-arrow fills are semi-transparent and drawn after the
                // triangles, so they tint the arrows rather than hide them.
                if (this.bOnArrowUp)
                    g.FillRectangle(brushSelected, scrollBar.ArrorUp);
                if (this.bOnArrowDown)
                    g.FillRectangle(brushSelected, scrollBar.ArrorDown);

                if (bDownArrow)
                {
                    g.FillRectangle(brushArrow, scrollBar.ArrorDown);
                }
                if (bUpArrow)
                {
                    g.FillRectangle(brushArrow, scrollBar.ArrorUp);
                }

                HatchBrush brushThrumb = new HatchBrush(HatchStyle.LightHorizontal, Color.White, Color.DarkGray);
                HatchBrush brushThrumbState = new HatchBrush(HatchStyle.LightHorizontal
                    , Color.FromArgb(200, Color.PaleTurquoise)
                    , Color.FromArgb(100, Color.Blue));
                // The drag-state fill replaces the grip fill while the box is dragged.
                if (this.bMouseDown)
                    g.FillRectangle(brushThrumbState, scrollBar.Thrumb);
                else
                    g.FillRectangle(brushThrumb, scrollBar.Thrumb);

                brushClient.Dispose();
                brushScroll.Dispose();
                brushSelected.Dispose();
                brushArrow.Dispose();
                penScroll.Dispose();
                brushThrumb.Dispose();
                brushThrumbState.Dispose();
            }
        }
        #endregion
        #region Scroll event
        /// <summary>
        /// Applies the row chosen by a box drag; it does not repaint, because OnMouseMove
        /// invalidates right after calling MoveScroll.
        /// </summary>
        private void scrollBar_Scroll(object sender, EventScrollArgs e)
        {
            int nIndex = e.Index;
            this.nFirstIndex = nIndex;
            clientRect.ModifyRect(nFirstIndex);
            UpdateSelectedState();
        }
        #endregion
        #region Mouse wheel
        /// <summary>
        /// Wheel scrolling works only after a hover has set bMouseOver. Each wheel event moves one
        /// row whatever the size of the delta: a negative delta scrolls down, bounded so the last
        /// page stays full, and a positive one scrolls up to row 0.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (this.bMouseOver)
            {
                if (e.Delta < 0)
                {
                    if (this.nFirstIndex < nCount - nShowCount)
                    {
                        this.nFirstIndex++;
                        clientRect.ModifyRect(nFirstIndex);
                        scrollBar.SetScrollBarPosition(nFirstIndex);
                    }
                }
                else if (e.Delta > 0)
                {
                    if (this.nFirstIndex > 0)
                    {
                        this.nFirstIndex--;
                        clientRect.ModifyRect(nFirstIndex);
                        scrollBar.SetScrollBarPosition(nFirstIndex);
                    }
                }
                UpdateSelectedState();
                this.Invalidate();

                // Marking the event handled stops any further default processing of this wheel
                // input.
                if (e is HandledMouseEventArgs) (e as HandledMouseEventArgs).Handled = true;
            }

            base.OnMouseWheel(e);
        }
        #endregion
        #region NO Scroll Part For Mouse
        /// <summary>
        /// With nFirstIndex 5 and 17 rows per page, a focus index from 5 to 21 shows as selected;
        /// outside that range the highlight is hidden but the focus is kept.
        /// </summary>
        private void UpdateSelectedState()
        {
            if (nFocusIndex >= nFirstIndex && nFocusIndex <= nFirstIndex + nShowCount - 1)
            {
                this.bSelShow = true;
            }
            else
            {
                this.bSelShow = false;
            }
        }
        /// <summary>
        /// Scroll-bar clicks act only when there are more items than fit on a page. Arrows step one
        /// row; a click on the track above or below the box moves by a page.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            //Check Arrow and rect clientRect
            Point ptClient = e.Location;
            if (nCount > nShowCount)
            {
                if (scrollBar.ArrorUp.Contains(ptClient))
                {
                    if (nFirstIndex > 0)
                    {
                        this.nFirstIndex--;
                        clientRect.ModifyRect(nFirstIndex);
                        scrollBar.SetScrollBarPosition(nFirstIndex);
                        this.Invalidate();
                    }
                }
                else if (scrollBar.ArrorDown.Contains(ptClient))
                {
                    if (nFirstIndex < nCount - nShowCount)
                    {
                        this.nFirstIndex++;
                        clientRect.ModifyRect(nFirstIndex);
                        scrollBar.SetScrollBarPosition(nFirstIndex);
                        this.Invalidate();
                    }
                }
                else if (scrollBar.RectClient.Contains(ptClient) && !this.scrollBar.Scroll.Contains(ptClient))
                {
                    // The arrows are tested first, so this branch covers only the track outside
                    // the box.
                    if (ptClient.Y < scrollBar.Scroll.Y)
                    {
                        nFirstIndex -= nShowCount;
                    }
                    else
                    {
                        nFirstIndex += nShowCount - 1;
                    }
                    // Paging up moves a full nShowCount and paging down nShowCount - 1. With 40
                    // items, 17 rows per page and top row 20, paging down gives 36, cut back to 40
                    // - 17 = 23; paging up from row 10 gives -7, raised to 0.
                    if (nFirstIndex <= 0)
                    {
                        nFirstIndex = 0;
                    }
                    else
                    {
                        if (nFirstIndex >= (nCount - nShowCount))
                        {
                            nFirstIndex = nCount - nShowCount;
                        }
                    }
                    clientRect.ModifyRect(nFirstIndex);
                    scrollBar.SetScrollBarPosition(nFirstIndex);
                    this.Invalidate();
                }

                // Runs after every click while the bar is active, since any branch may have moved
                // the page.
                UpdateSelectedState();
            }
            base.OnMouseClick(e);
        }
        /// <summary>
        /// The press just before a double-click has already moved focus to the row under the
        /// pointer, so this checks that the double-click landed on that focused row.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (this.bItemSelected)
            {
                if (clientRect[this.nFocusIndex].Contains(e.Location))
                {
                    this.bDoubleClickItem = true;
                }
                else
                    this.bDoubleClickItem = false;
            }

            base.OnMouseDoubleClick(e);
        }
        /// <summary>
        /// Focuses the visible row under the pointer, then starts a box drag or arrow auto-repeat,
        /// depending on where the press landed.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            for (int i = this.nFirstIndex; i < nCount && i < nFirstIndex + nShowCount; i++)
            {
                Rectangle rect = clientRect[i];
                if (rect.Contains(e.Location))
                {
                    this.bSelected = true;
                    this.bSelShow = true;
                    // A double-click chose the old row, not this one.
                    if (nFocusIndex != i)
                        this.bDoubleClickItem = false;
                    nFocusIndex = i;
                    break;
                }
            }

            Rectangle rcScroll = scrollBar.Scroll;
            // A press on the box starts a drag, as long as there are more items than fit on one
            // page. A press on an arrow starts auto-repeat, timed from now.
            if (nCount > nShowCount && rcScroll.Contains(e.Location))
            {
                // The drag origin; OnMouseMove measures each move from here and then replaces it.
                ptDown = e.Location;
                this.bMouseDown = true;
            }
            else
            {
                Rectangle rcDown = scrollBar.ArrorDown;
                if (rcDown.Contains(e.Location))
                {
                    bDownArrow = true;
                    timeMouseDown = DateTime.Now;
                }
                else
                {
                    Rectangle rcUp = scrollBar.ArrorUp;
                    if (rcUp.Contains(e.Location))
                    {
                        bUpArrow = true;
                        timeMouseDown = DateTime.Now;
                    }
                }
            }
            this.Invalidate();
            base.OnMouseDown(e);
        }
        /// <summary>
        /// Ticks every 100 ms. While an arrow is held, it steps one row once the Milliseconds part
        /// of the time since the last step exceeds 100, so a held arrow keeps scrolling; the up
        /// arrow is checked first.
        /// </summary>
        private void tFunc_Tick(object sender, EventArgs e)
        {
            if (this.bDownArrow || this.bUpArrow)
            {
                TimeSpan span = DateTime.Now - timeMouseDown;
                if (span.Milliseconds > 100)
                {
                    if (this.bUpArrow)
                    {
                        if (this.nFirstIndex > 0)
                        {
                            this.nFirstIndex--;
                            clientRect.ModifyRect(nFirstIndex);
                            scrollBar.SetScrollBarPosition(nFirstIndex);
                            this.Invalidate();
                        }
                    }
                    else
                    {
                        if (this.nFirstIndex < nCount - nShowCount)
                        {
                            this.nFirstIndex++;
                            clientRect.ModifyRect(nFirstIndex);
                            scrollBar.SetScrollBarPosition(nFirstIndex);
                            this.Invalidate();
                        }
                    }

                    // The step time is restarted only after a step, so the next step waits for the
                    // threshold again.
                    timeMouseDown = DateTime.Now;
                }
            }
        }
        /// <summary>
        /// While dragging, feeds MoveScroll the vertical change since the previous move (from Y 60
        /// to Y 66 moves the box 6 pixels), then refreshes the hover flags for the strip, box and
        /// arrows.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            //Check Option
            if (bMouseDown)
            {
                int nIncreAlongY = e.Y - this.ptDown.Y;
                scrollBar.MoveScroll(nIncreAlongY);
                // Updating the origin keeps each move incremental; otherwise every move would add
                // the whole distance from the press again.
                ptDown = e.Location;
                this.Invalidate();
            }

            if (scrollBar.RectClient.Contains(e.Location))
            {
                this.bOnScrollClient = true;
                this.Invalidate();
            }
            else
            {
                this.bOnScrollClient = false;
                this.Invalidate();
            }

            if (this.scrollBar.Scroll.Contains(e.Location))
            {
                this.bOnScroll = true;
                this.Invalidate();
            }
            else
            {
                this.bOnScroll = false;
                this.Invalidate();
            }

            if (this.scrollBar.ArrorDown.Contains(e.Location))
            {
                this.bOnArrowDown = true;
                this.Invalidate();
            }
            else
            {
                this.bOnArrowDown = false;
                this.Invalidate();
            }

            if (this.scrollBar.ArrorUp.Contains(e.Location))
            {
                this.bOnArrowUp = true;
                this.Invalidate();
            }
            else
            {
                this.bOnArrowUp = false;
            }

            base.OnMouseMove(e);
        }
        /// <summary>
        /// Releasing any button ends a drag and any arrow auto-repeat.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.bMouseDown = false;

            this.bDownArrow = false;
            this.bUpArrow = false;
            this.Invalidate();

            base.OnMouseUp(e);
        }
        /// <summary>
        /// Taking focus on hover lets the control receive wheel input, and setting bMouseOver
        /// enables OnMouseWheel.
        /// </summary>
        protected override void OnMouseHover(EventArgs e)
        {
            this.Focus();
            this.bMouseOver = true;
            base.OnMouseHover(e);
        }
        /// <summary>
        /// Clears every hover flag so no part of the bar stays highlighted after the pointer
        /// leaves; bMouseOver going false also stops wheel scrolling.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            this.bMouseOver = false;
            this.bOnScroll = false;
            this.bOnScrollClient = false;
            this.bOnArrowDown = this.bOnArrowUp = false;
            this.Invalidate();

            base.OnMouseLeave(e);
        }
        #endregion
        #endregion
        #region "Public methods"
        /// <summary>
        /// Removes every item whose GroupID matches the given group, and the count becomes the
        /// number of items left. The item and all stored items must be alarm groups.
        /// </summary>
        public void DeleteItem(object item)
        {
            // The shortcut applies only when the last remaining item is this same object, checked
            // by reference in ItemExisted; the stored object stays in its slot but falls outside
            // nCount.
            int nCountTmp = nCount;
            nCountTmp--;
            if (nCountTmp == 0 && ItemExisted(item))
            {
                //No need to create new collection
                this.nCount = 0;
                this.bSelected = false;
                UpdateData();
            }
            else
            {
                // Otherwise matching is by GroupID, and the remaining items keep their order in a
                // new store of the same capacity: deleting group 7 from [5, 7, 9, 7] leaves [5, 9]
                // and a count of 2.
                ItemConllection items_tmp = new ItemConllection(nTotalCount);
                IAlarm.EventArgsAlarmGroupInfo info_of_item = item as IAlarm.EventArgsAlarmGroupInfo;
                int n = 0;
                for (int i = 0; i < this.nCount; i++)
                {
                    IAlarm.EventArgsAlarmGroupInfo info_of_items = items[i] as IAlarm.EventArgsAlarmGroupInfo;
                    if (info_of_items.GroupID != info_of_item.GroupID)
                    {
                        items_tmp[n++] = items[i];
                    }
                }
                items = items_tmp;
                this.bSelected = false;
                this.nCount = n;
                UpdateData();
                // The page start is kept and the rows are restacked from it; the focus index is
                // not changed.
                clientRect.ModifyRect(nFirstIndex);
            }
            this.Invalidate();
        }
        /// <summary>
        /// The order matters: nCount is raised first so that UpdateData can grow storage and copy
        /// the old items before the new item is written into slot nCount - 1. Adding a 501st item
        /// grows capacity from 500 to 1000, copies 500 items, then stores the new one at index 500.
        /// </summary>
        public void AddItem(object item)
        {
            this.nCount++;

            UpdateData();

            items[nCount - 1] = item;

            clientRect.ModifyRect(nFirstIndex);

            this.Invalidate();
        }
        /// <summary>
        /// Compares by reference, not by GroupID, and scans all nCount items.
        /// </summary>
        public bool ItemExisted(object item)
        {
            bool bResult = false;
            for (int i = 0; i < this.nCount; i++)
            {
                if (items[i] == item)
                {
                    bResult = true;
                }
            }

            return bResult;
        }
        /// <summary>
        /// Resets the count and top row; capacity and the stored objects remain beyond the new
        /// count. The box is moved back to the top here because UpdateData only resizes it.
        /// </summary>
        public void ClearItems()
        {            
            this.nCount = 0;
            this.nFirstIndex = 0;
            this.bSelected = false;
            UpdateData();            
            scrollBar.SetScrollBarPosition(nFirstIndex);
            this.Invalidate();
        }
        /// <summary>
        /// Moves and resizes the control, empties the list and rebuilds the row rectangles and
        /// scroll bar for the new size. UpdateData runs first so that nShowCount matches the new
        /// height; the item store keeps its capacity.
        /// </summary>
        public void SetControlInfo(Point location, Size size)
        {
            this.Location = location;
            this.Size = size;            
            this.nCount = 0;
            this.nFirstIndex = 0;
            UpdateData();
            clientRect = new ClientRect(nTotalCount, nShowCount, new Point(1, 0), this.Width - SCROLL_WIDTH - 2, ItemHeight);

            //clScrollBar                              
            scrollBar = new clScrollBar(nCount, 1, nShowCount, new Point(this.Width - SCROLL_WIDTH, 0), new Size(SCROLL_WIDTH, this.Height));
            // The scroll bar created here replaces the previous one, so the handler is attached to
            // the new instance.
            scrollBar.MoveEvent += new EventHandler<EventScrollArgs>(scrollBar_Scroll);
        }
        #endregion
    }

}
