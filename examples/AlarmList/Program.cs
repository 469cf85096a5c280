using System;
using System.Drawing;
using System.Windows.Forms;
using ForestFirePreventionGeography.Control;
using IAlarm;

namespace AlarmList
{
    /// <summary>
    /// Example of the alarm list control on a form of another program: about 40 alarm groups, the
    /// double-clicked group in the title, and a button that deletes the focused group.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Form form = new Form();
            form.Text = "报警列表";
            form.ClientSize = new Size(240, 260);

            ScrollbarListBoxControl list = new ScrollbarListBoxControl();
            // The control builds its rows and scroll bar in its OnLoad, after raising Load, so it is
            // set up once the form is shown.
            form.Shown += delegate
            {
                list.SetControlInfo(new Point(10, 10), new Size(220, 204));
                for (int i = 0; i < 40; i++)
                    list.AddItem(new EventArgsAlarmGroupInfo(i + 1, (AlarmOperate)(i % 5)));
            };
            list.MouseDoubleClick += delegate
            {
                if (list.bSelectedItem)
                    form.Text = list.SelectedItem.ToString();
            };

            Button delete = new Button();
            delete.Text = "删除";
            delete.Location = new Point(10, 224);
            delete.Click += delegate
            {
                if (list.bFocusItem)
                    list.DeleteItem(list.FocusItem);
            };

            form.Controls.Add(list);
            form.Controls.Add(delete);
            Application.Run(form);
        }
    }
}
