/*
 * Test harness that runs FormMain in a fresh temporary working folder, drives its protected mouse
 * handlers directly and inspects what it paints and holds. NewWorkFolder must run before Start,
 * because Start and Cameras read relative paths that resolve against the current directory it
 * sets. Start shows the form, waits for the tile cache and pumps messages. The other helpers send
 * synthetic mouse input, render a control into a bitmap, count matching pixels and read non-public
 * fields through reflection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ForestFirePreventionGeography.Tests
{
    /// <summary>
    /// FormMain as Program starts it, in a temporary working folder holding a copy of map/ and
    /// Devices.txt, with its protected mouse handlers reachable.
    /// </summary>
    class TestForm : FormMain
    {
        /// <summary>Tiles of a 2400x1800 map: 12x9, 8x6 and 4x3.</summary>
        public const int TileCount = 168;

        public static string NewWorkFolder()
        {
            // The Guid keeps each run's folder apart. The current directory set below is
            // process-wide, so every relative path afterwards points into this folder.
            string folder = Path.Combine(Path.GetTempPath(), "ffpg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "map"));
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(bin, "map/Map.jpg"), Path.Combine(folder, "map/Map.jpg"));
            File.Copy(Path.Combine(bin, "Devices.txt"), Path.Combine(folder, "Devices.txt"));
            Environment.CurrentDirectory = folder;
            return folder;
        }

        /// <summary>Shows a new form and waits until the tile cache of its map is written.</summary>
        public static TestForm Start()
        {
            TestForm form = new TestForm();
            form.Show();
            // The first line of map/Map.info names the tile folder, so that file must exist by the
            // time Show returns.
            string tiles = "map/" + File.ReadAllLines("map/Map.info")[0];
            // Polls every 20 ms for at most 300 rounds, about six seconds, until 168 jpg files
            // exist in all subfolders. On timeout it carries on without failing.
            for (int i = 0; i < 300 && Directory.GetFiles(tiles, "*.jpg", SearchOption.AllDirectories)
                .Length < TileCount; i++)
                Thread.Sleep(20);
            Pump();
            return form;
        }

        public static void Pump()
        {
            // Five rounds of DoEvents, each followed by a 10 ms sleep, let queued messages such as
            // paints run.
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Every camera of Devices.txt: area, device and its place on the full-size map.</summary>
        public static Tuple<string, string, Point>[] Cameras()
        {
            // Each line splits on commas into area, device, x and y. A line with fewer than four
            // fields, or a non-numeric coordinate, throws.
            return File.ReadAllLines("Devices.txt").Select(line => line.Split(','))
                .Select(f => Tuple.Create(f[0], f[1], new Point(int.Parse(f[2]), int.Parse(f[3])))).ToArray();
        }

        public T Find<T>() where T : System.Windows.Forms.Control
        {
            // Searches only the form's direct child controls. First throws if none of type T
            // exists.
            return Controls.OfType<T>().First();
        }

        public void Drag(Point from, Point to)
        {
            // Only one move is sent between the down and up events, so the handler sees a single
            // jump from `from` to `to`.
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }

        public void Wheel(int delta, Point at)
        {
            // A delta of 120 is one wheel notch.
            OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, delta));
        }

        /// <summary>Turns the wheel up about (400, 300) until the map is at full size.</summary>
        public Point ZoomToFullSize()
        {
            Point centre = new Point(400, 300);
            // Sends MaxTimes - 1 notches. For example, when MaxTimes is 3 it sends two.
            for (int level = 1; level < MaxTimes; level++)
                Wheel(120, centre);
            return centre;
        }

        public void ClickMap(Point at)
        {
            Raise(this, "OnMouseClick", Mouse(at));
        }

        public static MouseEventArgs Mouse(Point at)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0);
        }

        /// <summary>Calls a control's protected handler, as the message loop would.</summary>
        public static void Raise(System.Windows.Forms.Control control, string handler, EventArgs e)
        {
            // The overload is chosen by the argument's type: PaintEventArgs, MouseEventArgs, or
            // else plain EventArgs. Because the lookup is on Control and Invoke dispatches
            // virtually, overrides in the form run. A wrong handler name makes GetMethod return
            // null, and the Invoke call then fails.
            typeof(System.Windows.Forms.Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic,
                null, new[] { e is PaintEventArgs ? typeof(PaintEventArgs) : e is MouseEventArgs ? typeof(MouseEventArgs) : typeof(EventArgs) }, null)
                .Invoke(control, new object[] { e });
        }

        /// <summary>What the control paints on its background, with its Paint subscribers.</summary>
        public static Bitmap Snapshot(System.Windows.Forms.Control control)
        {
            Bitmap bitmap = new Bitmap(control.ClientSize.Width, control.ClientSize.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Only OnPaint is raised, not background painting, so clearing to BackColor
                // provides the background.
                g.Clear(control.BackColor);
                Raise(control, "OnPaint", new PaintEventArgs(g, control.ClientRectangle));
            }
            return bitmap;
        }

        public static int Pixels(Bitmap bitmap, Rectangle area, Func<Color, bool> test)
        {
            int count = 0;
            // Clips the area to the bitmap. A rectangle wholly outside gives a count of 0, and the
            // caller's rectangle, passed by value, is unchanged.
            area.Intersect(new Rectangle(Point.Empty, bitmap.Size));
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (test(bitmap.GetPixel(x, y)))
                        count++;
            return count;
        }

        public static T Field<T>(object owner, string name)
        {
            // Walks up the base types because a non-public GetField lookup on a derived type does
            // not return private fields declared in its bases. The most derived match wins, and a
            // value of the wrong type makes the cast throw.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(name);
        }
    }
}
