namespace Gardatra.DataView.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Shows controls in a window and plays the user's part in the dialogs they open.
    /// </summary>
    internal static class Ui
    {
        private static readonly List<Timer> _Answering = new List<Timer>();

        public static Form Show(Control control)
        {
            Form form = new Form { Width = 1100, Height = 700 };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// A private field of the control, as the user sees it on the screen.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            FieldInfo field = null;
            while (field == null && type != null)
            {
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                type = type.BaseType;
            }
            return (T)field.GetValue(owner);
        }

        /// <summary>
        /// When the next dialog whose type name is typeName opens, answer does the user's part on it;
        /// with no answer the dialog is closed with the given result.
        /// </summary>
        public static void OnDialog(string typeName, Action<Form> answer)
        {
            OnDialog(f => f.GetType().Name == typeName, answer);
        }

        public static void OnDialog(Func<Form, bool> match, Action<Form> answer)
        {
            DateTime until = DateTime.Now.AddSeconds(20);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => match(f) && f.Visible);
                if (dialog != null || DateTime.Now > until)
                {
                    timer.Stop();
                    timer.Dispose();
                    _Answering.Remove(timer);
                }
                if (dialog != null)
                {
                    answer(dialog);
                }
            };
            _Answering.Add(timer);
            timer.Start();
        }

        /// <summary>
        /// The test is over: answers still waiting for a dialog are dropped, so they do not answer
        /// the next test's dialogs.
        /// </summary>
        public static void StopAnswering()
        {
            _Answering.ForEach(t => t.Dispose());
            _Answering.Clear();
        }

        /// <summary>
        /// Answers the next file dialog: the file type at filterIndex (1-based) and the file name.
        /// </summary>
        public static void SaveAs(string fileName, int filterIndex)
        {
            OnDialog("DialogForm", dialog =>
            {
                ComboBox[] boxes = dialog.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToArray();
                boxes[0].SelectedIndex = filterIndex - 1;
                boxes[1].Text = fileName;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
            });
        }

        /// <summary>
        /// Answers the next message box; returns a function telling whether one was shown.
        /// </summary>
        public static Func<bool> AnswerMessage(DialogResult result)
        {
            bool shown = false;
            OnDialog("MessageBoxForm", dialog =>
            {
                shown = true;
                dialog.DialogResult = result;
            });
            return () => shown;
        }

        /// <summary>
        /// The user clicks a statistic in the navigation bar.
        /// </summary>
        public static void OpenStatistic(DataPane pane, string caption)
        {
            DevExpress.XtraNavBar.NavBarControl navBar = Field<DevExpress.XtraNavBar.NavBarControl>(pane, "navBarControl1");
            DevExpress.XtraNavBar.NavBarItemLink link = navBar.Groups.SelectMany(g => g.ItemLinks).First(l => l.Caption == caption);
            navBar.SelectedLink = link;
            typeof(DevExpress.XtraNavBar.NavBarControl).GetMethod("RaiseLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(navBar, new object[] { link });
            Application.DoEvents();
        }

        public static void OnDialog(string typeName, DialogResult result)
        {
            OnDialog(typeName, f => f.DialogResult = result);
        }
    }
}
