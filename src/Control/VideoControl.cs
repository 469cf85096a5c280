/*
 * A camera's video panel placed on the map form: it is built hidden and parented to that form.
 * SetVideoInfo sizes it to a zoom fraction of 352x288 and centres it on a given point, and
 * MovePosition shifts it. CloseVideo closes the video in the base class, raises CloseEvent, then
 * hides the panel.
 */
using System.Drawing;
using Video;

namespace ForestFirePreventionGeography.Control
{
    /// <summary>
    /// A camera's video panel on the map form. It starts hidden and is placed the way UserTest
    /// places itself.
    /// </summary>
    public class VideoControl : VideoBase
    {
        private const int MAX_WIDTH = 352;
        private const int MAX_HEIGHT = 288;

        public event UserTest.CloseCallback CloseEvent;

        public VideoControl(FormMap frm)
        {
            this.Parent = frm;
            this.Visible = false;
        }

        public override void CloseVideo()
        {
            base.CloseVideo();
            if (CloseEvent != null)
                CloseEvent();
            this.Visible = false;
        }

        public void MovePosition(int offX, int offY)
        {
            this.Location = new Point(this.Location.X + offX, this.Location.Y + offY);
        }

        public void SetVideoInfo(float times, Point ptShow, int R)
        {
            // With times 0.5 the panel is 176x144, and centring it on (400,300) puts its corner at
            // (312,228).
            this.Size = new Size((int)(times * MAX_WIDTH), (int)(times * MAX_HEIGHT));
            ptShow.X -= Width / 2;
            ptShow.Y -= Height / 2;
            this.Location = ptShow;
        }
    }
}
