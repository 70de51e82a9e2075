namespace Gardatra.DataView.Tests
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Shows controls in a window and plays the user's part in the dialogs they open.
    /// </summary>
    internal static class Ui
    {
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
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible);
                if (dialog != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    answer(dialog);
                }
            };
            timer.Start();
        }

        public static void OnDialog(string typeName, DialogResult result)
        {
            OnDialog(typeName, f => f.DialogResult = result);
        }
    }
}
