/*
 * Map tests, each run on a fresh working folder with TestForm. On start, the 2400x1800 map/Map.jpg
 * is cut into 200-pixel tiles for every zoom level, placed under a folder named by the first line
 * of map/Map.info, and a minimap is written. Later starts reuse that folder unless the picture
 * changes. The other tests drive dragging, wheel zoom and the overview frame, and compare map and
 * client points through ClientToMap and MapToClient.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ForestFirePreventionGeography.Control;
using Xunit;

namespace ForestFirePreventionGeography.Tests
{
    public class MapTests
    {
        static string[] Tiles(string md5)
        {
            return Directory.GetFiles("map/" + md5, "*.jpg", SearchOption.AllDirectories);
        }

        [Fact]
        public void FirstLoadCutsEveryLevelLaterLoadsReuseItAndAChangedPictureGetsANewFolder()
        {
            TestForm.NewWorkFolder();
            using (TestForm.Start()) { }
            string[] info = File.ReadAllLines("map/Map.info");
            // The lines after the first hold the picture's width and height.
            Assert.Equal(new[] { "2400", "1800" }, info.Skip(1));
            Assert.True(File.Exists("minimap/MiniMap.jpg"));
            string[] tiles = Tiles(info[0]);
            Assert.Equal(TestForm.TileCount, tiles.Length);
            foreach (string tile in tiles)
                using (Bitmap bitmap = new Bitmap(tile))
                    Assert.Equal(new Size(200, 200), bitmap.Size);

            DateTime written = File.GetLastWriteTimeUtc(tiles[0]);
            using (TestForm.Start()) { }
            // An unchanged picture leaves the tiles unwritten and creates no second folder.
            Assert.Equal(written, File.GetLastWriteTimeUtc(tiles[0]));
            Assert.Single(Directory.GetDirectories("map"));

            using (Bitmap changed = new Bitmap(2400, 1800))
            {
                using (Graphics g = Graphics.FromImage(changed))
                    g.Clear(Color.DarkGreen);
                changed.Save("map/Map.jpg", ImageFormat.Jpeg);
            }
            using (TestForm.Start()) { }
            string md5 = File.ReadAllLines("map/Map.info")[0];
            // A repainted picture gets a new first line and a full new set of tiles.
            Assert.NotEqual(info[0], md5);
            Assert.Equal(TestForm.TileCount, Tiles(md5).Length);
        }

        [Fact]
        public void DragMovesTheMapByTheMouseStepsAndStopsAtItsEdges()
        {
            TestForm.NewWorkFolder();
            using (TestForm form = TestForm.Start())
            {
                Point centre = form.ZoomToFullSize();
                Point before = form.MapLocation;
                form.Drag(centre, new Point(350, 270));
                // Dragging from the centre to (350,270) moves the map by (-50,-30), the mouse's
                // own steps, since the full-size centre is (400,300).
                Assert.Equal(new Point(before.X - 50, before.Y - 30), form.MapLocation);

                form.Drag(centre, new Point(centre.X + 3000, centre.Y + 3000));
                // A 3000-pixel drag right and down stops with the map's corner at the client's
                // corner, (0,0).
                Assert.Equal(Point.Empty, form.MapLocation);
                form.Drag(centre, new Point(centre.X - 3000, centre.Y - 3000));
                Size client = form.ClientSize;
                // Dragged the other way, the map stops where its bottom-right corner meets the
                // client's.
                Assert.Equal(new Point(client.Width - 2400, client.Height - 1800), form.MapLocation);

                // The tile in the far corner came into view and is drawn.
                Color drawn = TestForm.Snapshot(form).GetPixel(client.Width - 1, client.Height - 1);
                Color map;
                using (Bitmap picture = new Bitmap("map/Map.jpg"))
                    map = picture.GetPixel(2399, 1799);
                // A summed RGB difference under 12 allows for JPEG loss in the tiles.
                Assert.True(Math.Abs(drawn.R - map.R) + Math.Abs(drawn.G - map.G) + Math.Abs(drawn.B - map.B) < 12);
            }
        }

        [Fact]
        public void WheelZoomsAboutTheCursorWithinTheLevels()
        {
            TestForm.NewWorkFolder();
            using (TestForm form = TestForm.Start())
            {
                Point cursor = new Point(362, 334);
                float smallest = form.Times;
                form.Wheel(-120, cursor);
                // A wheel step down at the smallest level changes nothing.
                Assert.Equal(smallest, form.Times);

                Point under = form.ClientToMap(cursor);
                form.Wheel(120, cursor);
                Assert.Equal(2f / 3f, form.Times, 3);
                Point after = form.ClientToMap(cursor);
                // The map point under the cursor stays within 3 pixels and maps back to within 2
                // pixels of the cursor.
                Assert.InRange(after.X - under.X, -3, 3);
                Assert.InRange(after.Y - under.Y, -3, 3);
                Point back = form.MapToClient(after);
                Assert.InRange(back.X - cursor.X, -2, 2);
                Assert.InRange(back.Y - cursor.Y, -2, 2);

                form.Wheel(120, cursor);
                form.Wheel(120, cursor);
                // Two more steps reach full size, where the scaled map equals the picture's
                // 2400x1800.
                Assert.Equal(1f, form.Times);
                Assert.Equal(new Size(2400, 1800), form.MapSizeTimes);
            }
        }

        [Fact]
        public void OverviewFrameFollowsTheMapAndMovesItByClickAndDrag()
        {
            TestForm.NewWorkFolder();
            using (TestForm form = TestForm.Start())
            {
                HawEyeControl overview = form.Find<HawEyeControl>();
                Point centre = form.ZoomToFullSize();
                form.Drag(centre, new Point(centre.X - 3000, centre.Y - 3000));
                Rectangle frame = TestForm.Field<Rectangle>(overview, "rectHawVisual");
                // MapLocation is negative once the map is scrolled, so its negation is the visible
                // map origin, scaled to the overview by its size over 2400 and 1800.
                Assert.InRange(frame.X - -form.MapLocation.X * overview.Width / 2400, -1, 1);
                Assert.InRange(frame.Y - -form.MapLocation.Y * overview.Height / 1800, -1, 1);

                TestForm.Raise(overview, "OnMouseClick", TestForm.Mouse(new Point(50, 50)));
                Point shown = form.ClientToMap(new Point(form.Width / 2, form.Height / 2));
                Assert.InRange(shown.X - 600, -15, 15);
                // The click is expected to centre the map on map point (600,450), within 15
                // pixels.
                Assert.InRange(shown.Y - 450, -15, 15);

                frame = TestForm.Field<Rectangle>(overview, "rectHawVisual");
                Point before = form.MapLocation;
                Point grip = new Point(frame.X + 5, frame.Y + 5);
                TestForm.Raise(overview, "OnMouseDown", TestForm.Mouse(grip));
                // The frame is repainted at once while it is dragged, and the click that ends the
                // drag does not move it again.
                TestForm.Pump();
                int paints = 0;
                overview.Paint += delegate { paints++; };
                TestForm.Raise(overview, "OnMouseMove", TestForm.Mouse(new Point(grip.X + 10, grip.Y + 10)));
                Assert.True(paints > 0);
                TestForm.Raise(overview, "OnMouseClick", TestForm.Mouse(new Point(grip.X + 10, grip.Y + 10)));
                TestForm.Raise(overview, "OnMouseUp", TestForm.Mouse(new Point(grip.X + 10, grip.Y + 10)));
                // A 10-pixel frame drag must move the map about 120 across and 90 down; the ranges
                // take in those amounts.
                Assert.InRange(before.X - form.MapLocation.X, 95, 135);
                Assert.InRange(before.Y - form.MapLocation.Y, 75, 105);
            }
        }
    }
}
