namespace Gardatra.DataView.Example
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// The shell's window: an address chooser (the CRM's current address) and the shell's design mode
    /// switch above the pane, below it a line telling what the pane last handed to the host. The pane is
    /// a DataPane or, as the shell creates it for a DMS view, a DmsDataView.
    /// </summary>
    internal class HostForm : Form
    {
        private readonly DemoHost _Host;
        private readonly DataPane _Pane;
        private readonly ToolStripComboBox _Address = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
        private readonly ToolStripButton _Design = new ToolStripButton("Entwurfsmodus") { CheckOnClick = true };
        private readonly MSXML2.DOMDocument _Settings = new MSXML2.DOMDocument();
        private int _AddressId;

        public HostForm(DemoHost host, string category, int addressId, bool design, bool dmsView)
        {
            _Host = host;
            _Pane = dmsView ? new Helper.Dms.DmsDataView() : new DataPane();
            _Pane.Dock = DockStyle.Fill;
            _AddressId = addressId;
            _Design.Checked = design;
            Text = "Gardatra DataView - Beispiel";
            Width = 1200;
            Height = 760;
            _Settings.loadXML(File.Exists(host.SettingsFile) ? File.ReadAllText(host.SettingsFile) : "<DataPane CategoryDirName=\"Demo\"/>");
            if (category != null)
            {
                // The saved ERP binding would put $ERP$ in place of the category given.
                _Settings.documentElement.setAttribute("CategoryDirName", category);
                _Settings.documentElement.setAttribute("IsBindingToErp", (category == "$ERP$").ToString());
            }

            ToolStrip shell = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
            shell.Items.Add(new ToolStripLabel("Adresse:"));
            shell.Items.Add(_Address);
            shell.Items.Add(new ToolStripSeparator());
            shell.Items.Add(_Design);
            _Address.Items.AddRange(DemoHost.Addresses.Select(a => (object)(a.Key + " - " + a.Value[1])).ToArray());
            StatusStrip status = new StatusStrip();
            ToolStripStatusLabel news = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            status.Items.Add(news);
            Timer watch = new Timer { Interval = 300 };
            watch.Tick += (s, e) => news.Text = _Host.TakeNews()?.Replace("&", "&&") ?? news.Text;
            watch.Start();
            Controls.Add(_Pane);
            Controls.Add(shell);
            Controls.Add(status);
        }

        /// <summary>
        /// Once the pane is on the screen the shell hands it its settings and the current address.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _Host.MoveToAddress(_AddressId);
            _Address.SelectedIndex = DemoHost.Addresses.Keys.ToList().IndexOf(_AddressId);
            _Address.SelectedIndexChanged += (s, args) => MoveToAddress(DemoHost.Addresses.Keys.ElementAt(_Address.SelectedIndex));
            _Pane.CreateComponent(_Settings.documentElement);
            _Pane.LoadUserSettings(_Host.UserSettings);
            _Pane.AdressID = _AddressId;
            _Pane.EditMode = _Design.Checked;
            _Design.CheckedChanged += (s, args) => _Pane.EditMode = _Design.Checked;
        }

        private void MoveToAddress(int id)
        {
            _AddressId = id;
            _Host.MoveToAddress(id);
            _Pane.AdressID = id;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            _Pane.WillUnload();
            _Pane.SaveUserSettings(_Host.UserSettings);
            _Host.SaveUserSettings();
            _Pane.SerializeComponent(_Settings.documentElement);
            File.WriteAllText(_Host.SettingsFile, _Settings.Document.OuterXml);
            base.OnFormClosing(e);
        }
    }
}
