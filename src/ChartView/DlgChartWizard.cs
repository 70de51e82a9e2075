/*
 * Lets the user pick, create, copy, edit, rename and delete chart formats for the viewer's visible
 * item. On load, a ChartManager built from ChartViewer.VisibleItem supplies the formats to a
 * BindingList bound to the list box, so adding to or removing from _Formats updates the list
 * directly. Each selection change pushes the chosen format to the visible item, and the edit and
 * new buttons run the DevExpress chart wizard on the viewer's own chart control before saving it
 * to the format's file.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraCharts.Wizard;
using DevExpress.XtraEditors;
using System;
using System.Linq;
using Gardatra.DataView.Properties;

namespace Gardatra.DataView.ChartView
{
    internal partial class DlgChartWizard : XtraForm
    {
        /// <summary>
        /// Both properties are set before InitializeComponent, and they are read later in the Load
        /// handler.
        /// </summary>
        public DlgChartWizard(ChartViewer chart, ChartFileDescriptor currentItem)
        {
            this.SelectedItem = currentItem;
            this.ChartViewer = chart;
            InitializeComponent();
        }

        public ChartFileDescriptor SelectedItem { get; private set; }
        public ChartViewer ChartViewer { get; private set; }
        private ChartManager _Manager;
        private BindingList<ChartFileDescriptor> _Formats;
        /// <summary>
        /// True while the Load handler binds and preselects, so the SelectedIndexChanged raised by
        /// setting DataSource and SelectedItem does not push a format to the viewer.
        /// </summary>
        private bool _LoadingInProgress = false;

        private void btnCopy_Click(object sender, EventArgs e)
        {
            ChartFileDescriptor current = GetCurrentSelected(true);

            if (current == null) return;
            DlgFormatName dlg = new DlgFormatName();
            dlg.DisplayMode = DlgFormatName.Mode.Copy;
            dlg.Manager = _Manager;
            dlg.Formatname = current;
            if (dlg.ShowDialog() != DialogResult.OK) return;
            this._Formats.Add(dlg.Formatname);
            this.listBoxControl1.SelectedItem = dlg.Formatname; 
       }

        private DialogResult ShowDevExWizard()
        {
            ChartWizard wiz = new ChartWizard(this.ChartViewer.chartControl1);
            _ = wiz.DataPage;
            var res = wiz.ShowDialog();
            // Rebinds the viewer after the wizard closes, whether it was accepted or cancelled.
            this.ChartViewer.RebindData(false);
            return res;
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            ChartFileDescriptor current = GetCurrentSelected(true);

            if (current == null) return;

            if (this.ShowDevExWizard() == DialogResult.OK)
            {
                // Saves the chart control, as changed by the wizard, into the selected format's
                // file; on cancel nothing is written.
                this.ChartViewer.chartControl1.SaveToFile(current.FileName);
            }
      }

        private void btnNew_Click(object sender, EventArgs e)
        {
            DlgFormatName dlg = new DlgFormatName();
            dlg.Manager = _Manager;
            dlg.DisplayMode = DlgFormatName.Mode.New;
            if (dlg.ShowDialog() != DialogResult.OK) return;

            // The name is chosen first; if the wizard is then cancelled, no file is saved and the
            // new descriptor is not added to the list.
            if (this.ShowDevExWizard() == DialogResult.OK)
            {
                this.ChartViewer.chartControl1.SaveToFile(dlg.Formatname.FileName);
                this._Formats.Add(dlg.Formatname);
                this.listBoxControl1.SelectedItem = dlg.Formatname;
            }
        }

      private void btnDelete_Click(object sender, EventArgs e)
        {
            ChartFileDescriptor current = GetCurrentSelected(true);

            if (current == null) return;

            if (XtraMessageBox.Show(string.Format(Resources.DeleteFormat, current.Caption), Resources.DelFormatCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            current.Delete();
            _Formats.Remove(current);
        }

        /// <summary>
        /// With ignoreStandard true, an entry whose FileName is null or empty counts as no
        /// selection, which is how the file-based buttons skip it; with false any descriptor is
        /// returned. A selection that is not a ChartFileDescriptor, including none, gives null.
        /// </summary>
        ChartFileDescriptor GetCurrentSelected(bool ignoreStandard)
        {
            if (!(this.listBoxControl1.SelectedItem is ChartFileDescriptor)) return null;
            ChartFileDescriptor current = this.listBoxControl1.SelectedItem as ChartFileDescriptor;
            if (!ignoreStandard) return current;
            if (string.IsNullOrEmpty(current.FileName)) return null;
            return current;

        }

        private void DlgChartWizard_Load(object sender, EventArgs e)
        {
            _LoadingInProgress = true; 
            _Manager = new ChartManager(this.ChartViewer.VisibleItem);
            _Formats = new BindingList<ChartFileDescriptor>(_Manager.GetAllFormats().ToList());
            this.listBoxControl1.DataSource = _Formats;
            // Preselects the entry that compares equal to the item passed to the constructor; if
            // none matches, FirstOrDefault gives null and the list has no selection.
            var selected = (from format in _Formats where format.CompareTo(this.SelectedItem) == 0 select format).FirstOrDefault();
            this.listBoxControl1.SelectedItem = selected;

            _LoadingInProgress = false; 
        }

        private void btnRename_Click(object sender, EventArgs e)
        {
            ChartFileDescriptor current = GetCurrentSelected(true);

            if (current == null) return;

            DlgFormatName dlg = new DlgFormatName();
            dlg.DisplayMode = DlgFormatName.Mode.Rename;
            dlg.Manager = _Manager;
            dlg.Formatname = current;
            dlg.ShowDialog();
        }

        private void RefreshView()
        {
            ChartFileDescriptor current = GetCurrentSelected(false);

            if (current == null) return;

            this.ChartViewer.VisibleItem.OnChangeChartDataSouce(new ChartDataSourceChangedEventArgs(_Formats, current));
        }

        private void listBoxControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._LoadingInProgress) return; 
            ChartFileDescriptor current = GetCurrentSelected(false);
            if (current == null) return;

            RefreshView();
            // Buttons change only when a descriptor is selected; otherwise they keep their
            // previous state.
            bool hasFile = !string.IsNullOrEmpty(current.FileName); 
            this.btnEdit.Enabled = hasFile;
            this.btnRename.Enabled = hasFile;
            this.btnDelete.Enabled = hasFile;
            this.btnCopy.Enabled = hasFile;
        }
    }
}
