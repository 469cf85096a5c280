/*
 * Shows the areas and cameras through a DeviceListElement filled from VideoBase.GetAreaDeviceList,
 * which draws the rows and hit-tests clicks. A click that lands on a camera centres that camera on
 * the main form and makes it the current device. A double-click on the selected camera raises
 * OpenVideo. InitDevice has to run before any click, since it sets the main form that those
 * handlers call.
 */
using System;
using System.Windows.Forms;
using ForestFirePreventionGeography.MapElement;
using Video;

namespace ForestFirePreventionGeography
{
    /// <summary>
    /// The camera list at the top left of the main form; DeviceListElement draws and hit-tests
    /// its rows.
    /// </summary>
    public class DeviceList : UserControl
    {
        private DeviceListElement element = new DeviceListElement();
        private FormMain frmMain;

        public event EventHandler<DeviceInfoArgs> OpenVideo;

        public void InitDevice(FormMain frm)
        {
            this.frmMain = frm;
            element.LoadDevices(VideoBase.GetAreaDeviceList());
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            element.DrawNodes(e.Graphics);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            element.NodeMouseClick(e.Location);
            if (element.bSelNode)
            {
                frmMain.FocusNodeAtCenter(element.SelArea, element.SelDevice);
                frmMain.SetCurDeviceInfo(element.SelArea, element.SelDevice);
            }
            this.Invalidate();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Without a selected camera or a handler, a double-click does nothing, not even a
            // repaint.
            if (element.bSelNode && OpenVideo != null)
            {
                OpenVideo(this, new DeviceInfoArgs(element.SelArea, element.SelDevice));
                frmMain.Invalidate();
            }
        }

        public void ChangeToNowSelDevice(string area, string device)
        {
            element.SelectNode(area, device);
            this.Invalidate();
        }
    }
}
