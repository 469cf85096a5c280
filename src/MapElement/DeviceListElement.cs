/*
 * Lays out a two-level list of areas and their devices as fixed-size rows and draws it; area rows
 * expand or fold, and device rows can be selected. LoadDevices flattens the input into one
 * NodeInfo array in which each area row is followed directly by its device rows. Expanding or
 * folding walks the rows after that area and restacks each visible one 20 pixels below the
 * previous, using the shared rectLast as the running position. NodeMouseClick and SelectNode
 * update the selection fields that DrawNodes uses to paint the highlight. LoadDevices must run
 * before any drawing or clicking, since it builds the array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;

namespace ForestFirePreventionGeography.MapElement
{
    public class DeviceListElement
    {
        Dictionary<string, List<string>> devices;
        public Point SrcPoint;
        /// <summary>
        /// Flat row list in input order: an area row, then its device rows, then the next area.
        /// </summary>
        NodeInfo[] nodes;
        /// <summary>
        /// A copy of the selected row's rectangle taken when it was chosen; it does not follow
        /// later restacking.
        /// </summary>
        Rectangle SelRect;

        public bool IsExpand { get; set; }

        /// <summary>
        /// Controls whether DrawNodes fills SelRect; SelArea and SelDevice keep their values after
        /// it is cleared.
        /// </summary>
        public bool bSelNode;
        public string SelDevice { get; set; }
        public string SelArea { get; set; }
        #region
        /// <summary>
        /// Area rows are NodeWidth wide; device rows are indented by NodeChildWidth and are
        /// ChildWidth wide, so both end 120 pixels from the left.
        /// </summary>
        const int NodeWidth = 120;
        const int ChildWidth = 110;
        const int NodeHeight = 20;
        const int NodeChildWidth = 10;
        #endregion

        #region
        Font newFont = new Font("Arial Black", 10, FontStyle.Regular);
        #endregion
        // 构造函数
        public DeviceListElement()
        {
            devices = new Dictionary<string, List<string>>();
            SrcPoint = new Point(0, 0);
            SelRect = new Rectangle();
            bSelNode = false;
        }

        // 结点信息类
        sealed class NodeInfo
        {
            public bool isChild;
            public string area;
            public string device;
            public bool IsVisible { get; set; }
            public Rectangle nodeRect;
            public bool IsExpand;
            public NodeInfo()
            {
                area = device = string.Empty;
                IsVisible = true;
                nodeRect = new Rectangle();
            }
            public void SetYPos(int y)
            {
                this.nodeRect.Y = y;
            }
        }
        /// <summary>
        /// Rectangle of the last row placed, shared by ExpandTheNode and FoldTheNode while they
        /// restack rows.
        /// </summary>
        Rectangle rectLast = new Rectangle();

        // 外层接口
        public void LoadDevices(Dictionary<string, List<string>> devices)
        {
            this.devices = devices;
            this.IsExpand = false;
            // Resets the origin so that a reload lays out rows from the top-left.
            SrcPoint.X = SrcPoint.Y = 0;
            InitData();
        }
        // 绘制出树节点
        public void DrawNodes(Graphics g)
        {
            // The highlight is filled before the rows so that borders and text draw over it.
            if (bSelNode)
                g.FillRectangle(Brushes.DarkGray, SelRect);
            for(int i=0;i<nodes.Length;i++)
            {
                if (nodes[i].IsVisible)
                {
                    g.DrawRectangle(Pens.Black, nodes[i].nodeRect);
                    if (nodes[i].isChild)
                    {
                        g.DrawString(nodes[i].device, newFont, Brushes.Black, nodes[i].nodeRect);
                    }
                    else
                    {
                        // + 图
                        g.DrawString("+", newFont, Brushes.Black, nodes[i].nodeRect.Location);
                        // The area name is shifted right by NodeChildWidth to leave room for the
                        // plus sign.
                        g.DrawString(nodes[i].area, newFont, Brushes.Black, nodes[i].nodeRect.X + NodeChildWidth, nodes[i].nodeRect.Y);
                    }
                }
            }
        }
        // 初始化数据
        private void InitData()
        {
            // The first pass counts one row per area plus one per device; for example, area A with
            // two devices and area B with none give 4 rows.
            int iNodeArea = 0;
            int iAllCount = 0;
            foreach (var dev in devices)
            {
                iAllCount++;
                foreach (var device in dev.Value)
                    iAllCount++;
            }
            nodes = new NodeInfo[iAllCount];
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = new NodeInfo();
            }
            iAllCount = 0;
            foreach (var dev in devices)
            {
                nodes[iAllCount].isChild = false;
                nodes[iAllCount].IsVisible = true;
                nodes[iAllCount].nodeRect.X = this.SrcPoint.X;
                // Area rows are stacked by area index alone because every device row starts
                // hidden; device rows get no Y until an expand places them.
                nodes[iAllCount].nodeRect.Y = SrcPoint.Y + iNodeArea * NodeHeight;
                nodes[iAllCount].nodeRect.Width = NodeWidth;
                nodes[iAllCount].nodeRect.Height = NodeHeight;
                nodes[iAllCount].area = dev.Key;
                nodes[iAllCount].IsExpand = false;
                iAllCount++;
                iNodeArea++;
                foreach (var device in dev.Value)
                {
                    nodes[iAllCount].nodeRect.X = this.SrcPoint.X + NodeChildWidth;
                    nodes[iAllCount].nodeRect.Width = ChildWidth;
                    nodes[iAllCount].nodeRect.Height = NodeHeight;

                    nodes[iAllCount].isChild = true;
                    nodes[iAllCount].area = dev.Key;
                    nodes[iAllCount].device = device;
                    nodes[iAllCount].IsVisible = false;
                    iAllCount++;
                }
            }
        }
        // 设置区域内的设备节点可视
        private void ExpandTheNode(string Area)
        {
            int i = 0;
            // The first node with a matching area is its area row, because each area row precedes
            // its devices; an unknown area returns without change.
            while (i < nodes.Length && nodes[i].area != Area)
                i++;
            if (i == nodes.Length) return;
            rectLast = nodes[i].nodeRect;
            nodes[i].IsExpand = true;
            // Example: areas A (devices a1, a2) and B start at Y 0 and 20. Expanding A places a1
            // at 20 and a2 at 40 and moves B to 60; later visible rows are pushed down the same
            // way, and hidden rows are skipped.
            for (int j = i + 1; j < nodes.Length; j++)
            {
                if (nodes[j].area == Area && nodes[j].isChild)
                {
                    nodes[j].SetYPos(rectLast.Y + NodeHeight);
                    nodes[j].IsVisible = true;
                    rectLast = nodes[j].nodeRect;
                }
                else
                {
                    if (nodes[j].IsVisible)
                    {
                        nodes[j].SetYPos(rectLast.Y + NodeHeight);
                        rectLast = nodes[j].nodeRect;
                    }
                }
            }
        }
        // 树节点收缩
        private void FoldTheNode(string Area)
        {
            int i = 0;
            while (i < nodes.Length && nodes[i].area != Area)
                i++;
            if (i == nodes.Length) return;
            rectLast = nodes[i].nodeRect;
            nodes[i].IsExpand = false;
            for (int j = i + 1; j < nodes.Length; j++)
            {
                // Folding hides this area's devices and pulls later visible rows up; after folding
                // A in the example above, B returns to Y 20.
                if (nodes[j].area == Area && nodes[j].isChild)
                {
                    nodes[j].IsVisible = false;
                }
                else
                {
                    if (nodes[j].IsVisible)
                    {
                        nodes[j].SetYPos(rectLast.Y + NodeHeight);
                        rectLast = nodes[j].nodeRect;
                    }
                }
            }
        }
        // 选中区域内的设备节点并展开该区域
        public void SelectNode(string Area, string Device)
        {
            // The area is expanded first so the device row has its current position before SelRect
            // copies it. If no device matches, the area stays expanded and the previous selection
            // is kept.
            ExpandTheNode(Area);
            for (int i = 0; i < nodes.Length; i++)
            {
                if (nodes[i].isChild && nodes[i].area == Area && nodes[i].device == Device)
                {
                    this.SelArea = Area;
                    this.SelDevice = Device;
                    this.SelRect = nodes[i].nodeRect;
                    bSelNode = true;
                }
            }
        }
        // 节点鼠标单击通知
        public void NodeMouseClick(Point pt)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                // Rows are tested in array order and the first hit ends the loop. Hidden device
                // rows keep stale rectangles, so their visibility is checked before hit testing,
                // while area rows are always visible.
                if (false == nodes[i].isChild)
                {
                    if (nodes[i].nodeRect.Contains(pt))
                    {
                        if (nodes[i].IsExpand)
                            FoldTheNode(nodes[i].area);
                        else
                            ExpandTheNode(nodes[i].area);
                        // Toggling an area clears the highlight, since SelRect would otherwise
                        // mark a position that the restacking may have moved.
                        bSelNode = false;
                        break;
                    }
                }
                else
                {
                    if (nodes[i].IsVisible && nodes[i].nodeRect.Contains(pt))
                    {
                        this.SelArea = nodes[i].area;
                        this.SelDevice = nodes[i].device;
                        this.SelRect = nodes[i].nodeRect;
                        bSelNode = true;
                        break;
                    }
                    // Each device row that misses clears the flag, so a click that hits no row
                    // drops the highlight whenever the list has device rows.
                    bSelNode = false;
                }
            }
        }
    }
}
