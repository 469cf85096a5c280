/*
 * Tests ScrollbarListBoxControl on a shown form by raising its protected mouse handlers through
 * TestForm.Raise and reading its private nFirstIndex and nCount through TestForm.Field. Each test
 * calls Shown first, and Shown fixes the geometry that the click points depend on: 17 rows of 12
 * pixels, a scroll bar from x 142, and arrows at y 0 to 15 and 189 to 204.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ForestFirePreventionGeography.Control;
using IAlarm;
using Xunit;

namespace ForestFirePreventionGeography.Tests
{
    public class AlarmListTests
    {
        /// <summary>
        /// The control on a form, set up once it has loaded: 160x204 shows 17 rows of 12, and
        /// its scroll bar is the right 18 pixels, arrows 15 high at the top and bottom.
        /// </summary>
        static ScrollbarListBoxControl Shown(Form form, int count, out EventArgsAlarmGroupInfo[] items)
        {
            ScrollbarListBoxControl list = new ScrollbarListBoxControl();
            form.Controls.Add(list);
            form.Show();
            // Pumping messages lets the control load before SetControlInfo, the same order the
            // example program keeps with its Shown handler.
            TestForm.Pump();
            list.SetControlInfo(Point.Empty, new Size(160, 204));
            items = Enumerable.Range(1, count).Select(i => new EventArgsAlarmGroupInfo(i, (AlarmOperate)(i % 5))).ToArray();
            foreach (EventArgsAlarmGroupInfo item in items)
                list.AddItem(item);
            return list;
        }

        static int First(ScrollbarListBoxControl list)
        {
            return TestForm.Field<int>(list, "nFirstIndex");
        }

        static void Click(ScrollbarListBoxControl list, int x, int y)
        {
            TestForm.Raise(list, "OnMouseClick", TestForm.Mouse(new Point(x, y)));
        }

        static void Wheel(ScrollbarListBoxControl list, int delta)
        {
            TestForm.Raise(list, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 50, 50, delta));
        }

        [Fact]
        public void ItemsAreAddedDeletedByGroupClearedAndFoundByReference()
        {
            using (Form form = new Form())
            {
                EventArgsAlarmGroupInfo[] items;
                ScrollbarListBoxControl list = Shown(form, 5, out items);
                Assert.All(items, item => Assert.True(list.ItemExisted(item)));
                // ItemExisted matches by reference, so a new object with the listed GroupID 1 is
                // not found.
                Assert.False(list.ItemExisted(new EventArgsAlarmGroupInfo(1, items[0].AlarmOperate)));

                // Fewer rows than a page: a drag in the empty scroll bar scrolls nothing.
                TestForm.Raise(list, "OnMouseDown", TestForm.Mouse(new Point(150, 100)));
                TestForm.Raise(list, "OnMouseMove", TestForm.Mouse(new Point(150, 120)));
                TestForm.Raise(list, "OnMouseUp", TestForm.Mouse(new Point(150, 120)));
                // With 5 rows and 17 shown there is nothing to scroll, so the first visible index
                // stays 0.
                Assert.Equal(0, First(list));

                list.DeleteItem(items[2]);
                Assert.False(list.ItemExisted(items[2]));
                Assert.True(list.ItemExisted(items[0]) && list.ItemExisted(items[3]) && list.ItemExisted(items[4]));

                // A group that is not listed removes nothing; one listed twice goes twice.
                EventArgsAlarmGroupInfo absent = new EventArgsAlarmGroupInfo(99, AlarmOperate.ALARM_OPERATE_NONE);
                list.DeleteItem(absent);
                Assert.True(list.ItemExisted(items[4]));
                list.AddItem(new EventArgsAlarmGroupInfo(1, AlarmOperate.ALARM_OPERATE_OTHERS));
                list.DeleteItem(items[0]);
                // Five items, minus items[2], plus a second group 1, make 5. Deleting items[0]
                // leaves 3, so deletion removed both group-1 entries even though ItemExisted tells
                // them apart.
                Assert.Equal(3, TestForm.Field<int>(list, "nCount"));

                list.ClearItems();
                Assert.False(list.ItemExisted(items[0]));
                list.AddItem(items[0]);
                list.DeleteItem(absent);
                Assert.True(list.ItemExisted(items[0]));
            }
        }

        [Fact]
        public void TrackClicksPageAndClampAndStepsStopAtTheEnds()
        {
            using (Form form = new Form())
            {
                EventArgsAlarmGroupInfo[] items;
                ScrollbarListBoxControl list = Shown(form, 40, out items);
                Click(list, 150, 187);
                // With 40 rows and 17 shown, the first index can be at most 23. A click in the
                // track below the thumb pages from 0 to 16, and the next click stops at 23.
                Assert.Equal(16, First(list));
                Click(list, 150, 187);
                Assert.Equal(23, First(list));
                Click(list, 150, 17);
                // Clicks in the track just under the top arrow page back up: 23 to 6, then stop at
                // 0. At y 5, the top arrow scrolls no further.
                Assert.Equal(6, First(list));
                Click(list, 150, 17);
                Assert.Equal(0, First(list));

                Click(list, 150, 5);
                Assert.Equal(0, First(list));
                TestForm.Raise(list, "OnMouseHover", System.EventArgs.Empty);
                Wheel(list, 120);
                Assert.Equal(0, First(list));
                for (int i = 0; i < 30; i++)
                    Wheel(list, -120);
                // Thirty wheel steps down stop at the same end as the track clicks, 23.
                Assert.Equal(23, First(list));
                Click(list, 150, 197);
                Assert.Equal(23, First(list));
                Click(list, 150, 5);
                // The bottom arrow at y 197 cannot pass 23, while the top arrow steps back one
                // row, to 22.
                Assert.Equal(22, First(list));

                // Cleared, the list starts again at its first row.
                list.ClearItems();
                list.AddItem(items[0]);
                TestForm.Raise(list, "OnMouseDown", TestForm.Mouse(new Point(50, 5)));
                // A press on row 0 finds the only item, so clearing must have reset the first
                // index from 22 to 0.
                Assert.Same(items[0], list.FocusItem);
            }
        }

        [Fact]
        public void GrowingPast500ItemsKeepsEveryItem()
        {
            using (Form form = new Form())
            {
                EventArgsAlarmGroupInfo[] items;
                // Every one of the 501 items must still be found after the list grows past 500.
                ScrollbarListBoxControl list = Shown(form, 501, out items);
                Assert.All(items, item => Assert.True(list.ItemExisted(item)));
            }
        }

        [Fact]
        public void SelectionShowsOnlyWhileItsRowIsVisible()
        {
            using (Form form = new Form())
            {
                EventArgsAlarmGroupInfo[] items;
                ScrollbarListBoxControl list = Shown(form, 40, out items);
                // A new size gives new rows: x 90 lies in the scroll bar of a 100 wide list.
                list.SetControlInfo(Point.Empty, new Size(100, 120));
                foreach (EventArgsAlarmGroupInfo item in items)
                    list.AddItem(item);
                // A size of 100x120 gives 10 rows and a scroll bar from x 82, so a press at x 90
                // focuses nothing.
                TestForm.Raise(list, "OnMouseDown", TestForm.Mouse(new Point(90, 50)));
                Assert.False(list.bFocusItem);

                Point row2 = new Point(50, 2 * 12 + 5);
                // y 29 falls in row 2 (24 to 36), so the press focuses items[2] and the
                // double-click selects it.
                TestForm.Raise(list, "OnMouseDown", TestForm.Mouse(row2));
                TestForm.Raise(list, "OnMouseDoubleClick", TestForm.Mouse(row2));
                Assert.Same(items[2], list.FocusItem);
                Assert.Same(items[2], list.SelectedItem);

                TestForm.Raise(list, "OnMouseHover", System.EventArgs.Empty);
                for (int i = 0; i < 3; i++)
                    Wheel(list, -120);
                // Three wheel steps down take row 2 out of view, so focus and selection read
                // false. They are kept, though: one step back shows the focus again.
                Assert.False(list.bFocusItem);
                Assert.False(list.bSelectedItem);
                Wheel(list, 120);
                Assert.True(list.bFocusItem);
            }
        }
    }
}
