/*
 * Checks the main window just after start: the smallest zoom level and the tiles cut for it, a
 * lime dot at each camera's place, and the device list at the left with the overview in the right
 * half.
 */
using System.Drawing;
using System.IO;
using ForestFirePreventionGeography.Control;
using Xunit;

namespace ForestFirePreventionGeography.Tests
{
    public class StartTests
    {
        /// <summary>The camera's centre dot: pure lime.</summary>
        static bool Lime(Color c)
        {
            return c.G > 200 && c.R < 100 && c.B < 100;
        }

        [Fact]
        public void MainWindowShowsEveryCameraAtItsPlaceOnTheSmallestLevel()
        {
            TestForm.NewWorkFolder();
            using (TestForm form = TestForm.Start())
            {
                Assert.Equal(1f / form.MaxTimes, form.Times);
                string level = "map/" + File.ReadAllLines("map/Map.info")[0] + "/Map" + (form.MaxTimes - 1);
                // Twelve 200-pixel tiles cover 800x600, which is the 2400x1800 picture at 1/3.
                Assert.Equal(12, Directory.GetFiles(level, "*.jpg").Length);

                Bitmap map = TestForm.Snapshot(form);
                foreach (var camera in TestForm.Cameras())
                {
                    Point pt = form.MapToClient(camera.Item3);
                    Assert.True(TestForm.Pixels(map, new Rectangle(pt.X - 4, pt.Y - 4, 9, 9), Lime) > 0, camera.Item2);
                }
                // There is no lime in the map's top-left 40x40, so lime is not found where no
                // camera stands.
                Assert.Equal(0, TestForm.Pixels(map, new Rectangle(form.MapLocation, new Size(40, 40)), Lime));

                Assert.True(form.Find<DeviceList>().Left < 10);
                Assert.True(form.Find<HawEyeControl>().Left > form.ClientSize.Width / 2);
            }
        }
    }
}
