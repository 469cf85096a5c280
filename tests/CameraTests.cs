/*
 * End-to-end tests of cameras on the main form, each run on a fresh working folder with a TestForm
 * started from it. Camera places come from TestForm.Cameras as full-size map points and go through
 * MapToClient. Results are read from snapshots by counting pixels of a colour, so the colour tests
 * and pixel counts below are the real assertions. The device list rows are 20 pixels high, and an
 * area's cameras follow it only while the area is expanded.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ForestFirePreventionGeography.Control;
using ForestFirePreventionGeography.MapElement;
using Xunit;

namespace ForestFirePreventionGeography.Tests
{
    public class CameraTests
    {
        static Point Place(string device)
        {
            // Item2 is the device name and Item3 is its full-size map point. First throws if the
            // name is not listed.
            return TestForm.Cameras().First(c => c.Item2 == device).Item3;
        }

        /// <summary>The overview marks its selected camera with a dark blue square.</summary>
        static bool MarkedOnOverview(TestForm form)
        {
            return TestForm.Pixels(TestForm.Snapshot(form.Find<HawEyeControl>()), new Rectangle(0, 0, 200, 200),
                c => c.B > 100 && c.R < 60 && c.G < 60) > 0;
        }

        /// <summary>A selected camera's circle gets a lime fill over its yellow one.</summary>
        static bool Highlighted(TestForm form, Point centre, int radius)
        {
            Rectangle circle = new Rectangle(centre.X - radius, centre.Y - radius, 2 * radius, 2 * radius);
            // A square with sides of 2 × radius around the centre must hold more than radius² lime
            // pixels: for a radius of 25, that is over 625 of 2500.
            return TestForm.Pixels(TestForm.Snapshot(form), circle,
                c => c.G > 200 && c.R > 100 && c.R < 200 && c.B < 120) > radius * radius;
        }

        static UserTest OpenPanel(TestForm form)
        {
            // Returns null when no panel is visible. SingleOrDefault throws if two are visible, so
            // tests with two open panels count them instead.
            return form.Controls.OfType<UserTest>().SingleOrDefault(p => p.Visible);
        }

        [Fact]
        public void ClickOnACameraSelectsItOnTheMapInTheListAndOnTheOverview()
        {
            TestForm.NewWorkFolder();
            using (TestForm form = TestForm.Start())
            {
                form.ClickMap(form.MapToClient(Place("摄像机4")));
                Point camera = form.MapToClient(Place("摄像机5"));
                Assert.False(Highlighted(form, camera, 25));
                // Selecting 摄像机4 first makes the later highlight a change of selection. The click
                // lands 5 right and 15 below 摄像机5's centre, inside its circle.
                form.ClickMap(new Point(camera.X + 5, camera.Y + 15));

                Assert.True(Highlighted(form, camera, 25));
                Assert.True(MarkedOnOverview(form));
                // 西山 is expanded: 东山 0, 西山 20, 摄像机4 40, 摄像机5 60.
                Bitmap list = TestForm.Snapshot(form.Find<DeviceList>());
                // At x 115, y 70 lies in 摄像机5's row (60 to 80), and y 50 lies in 摄像机4's row.
                Assert.Equal(Color.DarkGray.ToArgb(), list.GetPixel(115, 70).ToArgb());
                Assert.NotEqual(Color.DarkGray.ToArgb(), list.GetPixel(115, 50).ToArgb());

                // 摄像机2 stands 600 m high: its circle reaches 47 pixels, not a 500 m camera's 39.
                Point higher = form.MapToClient(Place("摄像机2"));
                // A point 44 pixels to the right lies inside a 47-pixel circle only: 39 × 600/500
                // = 46.8, so the radius grows with height.
                form.ClickMap(new Point(higher.X + 44, higher.Y));
                Assert.True(Highlighted(form, higher, 25));
            }
        }

        [Fact]
        public void ListClickCentresAndHighlightsACameraAndDoubleClickOpensItsPanel()
        {
            TestForm.NewWorkFolder();
            using (TestForm form = TestForm.Start())
            {
                form.ZoomToFullSize();
                DeviceList list = form.Find<DeviceList>();
                TestForm.Raise(list, "OnMouseClick", TestForm.Mouse(new Point(60, 10)));
                // (60,10) expands 东山 at row 0. (60,45) then hits its second camera at 40 to 60,
                // which is 摄像机2.
                TestForm.Raise(list, "OnMouseClick", TestForm.Mouse(new Point(60, 45)));

                Point camera = form.MapToClient(Place("摄像机2"));
                // After ZoomToFullSize, the selected camera lands exactly on the form's centre.
                Assert.Equal(new Point(form.Width / 2, form.Height / 2), camera);
                Assert.True(Highlighted(form, camera, 70));
                Assert.True(MarkedOnOverview(form));
                Assert.Null(OpenPanel(form));

                TestForm.Raise(list, "OnMouseDoubleClick", TestForm.Mouse(new Point(60, 45)));
                UserTest panel = OpenPanel(form);
                Assert.NotNull(panel);
                // The panel opens up and to the right of its camera.
                Assert.True(panel.Left > camera.X && panel.Bottom < camera.Y);
            }
        }

        [Fact]
        public void BlueButtonOpensAPanelThatClosesReopensInPlaceAndFollowsTheMap()
        {
            TestForm.NewWorkFolder();
            using (TestForm form = TestForm.Start())
            {
                Point camera = form.MapToClient(Place("摄像机1"));
                form.Wheel(120, camera);
                TestForm.Pump();
                // At 2/3 the circle's radius is 78 and the button, 39 wide, sits above its corner.
                form.ClickMap(new Point(camera.X - 60, camera.Y - 100));
                UserTest panel = OpenPanel(form);
                Assert.NotNull(panel);
                Assert.True(panel.Left > camera.X && panel.Bottom < camera.Y);
                // This point is a third of the way from the panel's centre to the camera, so green
                // there means the wedge linking them is drawn.
                Point wedge = new Point((camera.X + panel.Left + panel.Right) / 3, (camera.Y + panel.Top + panel.Bottom) / 3);
                Color c = TestForm.Snapshot(form).GetPixel(wedge.X, wedge.Y);
                Assert.True(c.G > 200 && c.R < 150, c.ToString());

                Point stood = panel.Location;
                // A click 4 pixels in from the top-right corner closes the panel.
                TestForm.Raise(panel, "OnMouseClick", TestForm.Mouse(new Point(panel.Width - 4, 4)));
                Assert.Null(OpenPanel(form));
                form.ClickMap(new Point(camera.X - 60, camera.Y - 100));
                Assert.Same(panel, OpenPanel(form));
                // Reopening gives back the same panel within 2 pixels of where it stood.
                Assert.InRange(panel.Left - stood.X, -2, 2);
                Assert.InRange(panel.Top - stood.Y, -2, 2);

                stood = panel.Location;
                TestForm.Raise(panel, "OnMouseDown", TestForm.Mouse(new Point(20, 20)));
                TestForm.Raise(panel, "OnMouseMove", TestForm.Mouse(new Point(10, 30)));
                TestForm.Raise(panel, "OnMouseUp", TestForm.Mouse(new Point(10, 30)));
                // A drag inside the panel from (20,20) to (10,30) moves the panel by (-10,+10).
                Assert.Equal(new Point(stood.X - 10, stood.Y + 10), panel.Location);

                stood = panel.Location;
                form.Drag(new Point(400, 300), new Point(360, 270));
                // Dragging the map by (-40,-30) carries the panel by the same amount.
                Assert.Equal(new Point(stood.X - 40, stood.Y - 30), panel.Location);

                Point held = form.ClientToMap(new Point(panel.Left + panel.Width / 2, panel.Top + panel.Height / 2));
                form.Wheel(120, new Point(400, 300));
                Point now = form.ClientToMap(new Point(panel.Left + panel.Width / 2, panel.Top + panel.Height / 2));
                // Zooming at (400,300) keeps the map point under the panel's centre within 3
                // pixels.
                Assert.InRange(now.X - held.X, -3, 3);
                Assert.InRange(now.Y - held.Y, -3, 3);

                TestForm.Raise(panel, "OnMouseClick", TestForm.Mouse(new Point(panel.Width - 4, 4)));
                // After the panel is closed, calling OpenVideo directly shows it again.
                panel.OpenVideo(form.Times, camera, 10, Point.Empty, true);
                Assert.True(panel.Visible);
            }
        }

        [Fact]
        public void APanelAboveItsCameraHasItsWedgeUnderItsBottomEdge()
        {
            TestForm.NewWorkFolder();
            using (TestForm form = TestForm.Start())
            {
                Point camera = form.MapToClient(Place("摄像机4"));
                form.OpenDevice(null, new DeviceInfoArgs("西山", "摄像机4"));
                UserTest panel = OpenPanel(form);
                // The panel is centred over the camera with its bottom edge 100 pixels above it.
                panel.Location = new Point(camera.X - panel.Width / 2, camera.Y - 100 - panel.Height);
                Bitmap drawn = TestForm.Snapshot(form);
                System.Func<Color, bool> wedge = c => c.G > 200 && c.R < 150;
                Assert.True(wedge(drawn.GetPixel(camera.X, panel.Bottom + 3)));
                // 3 pixels below the bottom edge is wedge green, while 3 pixels above it is inside
                // the panel.
                Assert.False(wedge(drawn.GetPixel(camera.X, panel.Bottom - 3)));
            }
        }

        [Fact]
        public void ClosingTheWindowEndsEveryCamera()
        {
            TestForm.NewWorkFolder();
            TestForm form = TestForm.Start();
            form.OpenDevice(null, new DeviceInfoArgs("东山", "摄像机1"));
            form.OpenDevice(null, new DeviceInfoArgs("西山", "摄像机4"));
            UserTest[] panels = form.Controls.OfType<UserTest>().ToArray();
            Assert.Equal(2, panels.Count(p => p.Visible));
            bool videoShown = true;
            // This handler runs while the form closes, so it sees whether any video panel is still
            // shown at that point.
            form.Closing += delegate { videoShown = form.Controls.OfType<VideoControl>().Any(v => v.Visible); };
            form.Close();
            Assert.All(panels, p => Assert.False(p.Visible));
            // Both camera panels are hidden, and no video panel was still shown when Closing was
            // raised.
            Assert.False(videoShown);
        }

        [Fact]
        public void ListRowsStackUnderTheirAreaAndOnlyVisibleRowsAreHit()
        {
            DeviceListElement element = new DeviceListElement();
            element.LoadDevices(new Dictionary<string, List<string>>
            {
                { "A", new List<string> { "a1", "a2" } },
                { "B", new List<string> { "b1" } },
            });
            // A at 0 expands; a1 at 20, a2 at 40, B moves to 60.
            element.NodeMouseClick(new Point(50, 5));
            element.NodeMouseClick(new Point(50, 45));
            Assert.True(element.bSelNode);
            Assert.Equal("a2", element.SelDevice);
            // (50,65) hits area B, which selects no camera; b1, at 80 to 100, does.
            element.NodeMouseClick(new Point(50, 65));
            Assert.False(element.bSelNode);
            element.NodeMouseClick(new Point(50, 85));
            Assert.Equal("b1", element.SelDevice);

            // Folding A hides a1 and a2 and pulls B up to 20 and b1 to 40.
            element.NodeMouseClick(new Point(50, 5));
            Assert.False(element.bSelNode);
            element.NodeMouseClick(new Point(50, 45));
            Assert.True(element.bSelNode);
            Assert.Equal("b1", element.SelDevice);
            // (50,25) folds B, leaving no row at 40, so the next click selects nothing.
            element.NodeMouseClick(new Point(50, 25));
            element.NodeMouseClick(new Point(50, 45));
            Assert.False(element.bSelNode);
        }
    }
}
