/*
 * Dialog for choosing which statistics are shown and whether only the chosen ones appear. OnLoad
 * lists every statistic passed in and checks those whose category-relative file name is in the
 * selection; an empty selection checks all of them. Closing with OK clears the caller's selection
 * list and refills it in place, and copies the checkbox state back. Cancel leaves both unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Gardatra.Common;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Gardatra.DataView;
using Gardatra.DataView.Properties;
using Gardatra.DataView.GroupsAndItems;

namespace Gardatra.DataView.Helper.Statistic
{
    public class DlgStatisticOptions : XtraForm
    {
        private System.ComponentModel.IContainer components;
        private SimpleButton btnOK;
        private SimpleButton btnCancel;
        private CheckEdit checkShowOnlySelectedStatistics;
        private LabelControl labelControl1;
        private CheckedListBoxControl checkStatistics;
        private SimpleButton btnCheckAll;
        private SimpleButton btnUncheckAll;

        /// <summary>
        /// The properties are set before InitializeComponent, and the list is not copied. The
        /// caller's list is the one that OnFormClosing clears and refills.
        /// </summary>
        public DlgStatisticOptions(List<string> selectedStatistics, List<Item> statisticList, Boolean showOnlySelectedStatistics)
            : base()
        {
            SelectedStatistics = selectedStatistics;
            ShowOnlySelectedStatistics = showOnlySelectedStatistics;
            StatisticList = statisticList;
            InitializeComponent();
        }

        public List<string> SelectedStatistics { get; private set; }

        public Boolean ShowOnlySelectedStatistics { get; private set; }

        private List<Item> StatisticList { get; set; }

        /// <summary>
        /// One handler serves both buttons, and it tells them apart by sender.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            if (sender == btnUncheckAll)
            {
                checkStatistics.UnCheckAll();
            }
            else if (sender == btnCheckAll)
            {
                checkStatistics.CheckAll();
            }
        }

        /// <summary>
        /// List entries whose Value is not an Item are skipped. Only fully checked items count.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                this.ShowOnlySelectedStatistics = checkShowOnlySelectedStatistics.Checked;
                SelectedStatistics.Clear();
                foreach (CheckedListBoxItem item in checkStatistics.Items)
                {
                    Item statistic = item.Value as Item;
                    if (statistic != null && item.CheckState == System.Windows.Forms.CheckState.Checked)
                    {
                        SelectedStatistics.Add(GetCategoryFileName(statistic));
                    }
                }

            }
        }

        /// <summary>
        /// The statistic's file name from the category folder on ("Category\Group\Item.xml"), as
        /// DataPane keeps it.
        /// </summary>
        private static string GetCategoryFileName(Item statistic)
        {
            // Example: full name "C:\Stat\Sales\Grp\A.xml" with category dir "C:\Stat\Sales" cuts
            // after the backslash before "Sales", giving "Sales\Grp\A.xml". This needs the full
            // name to begin with the category directory path.
            return statistic.GetFullFileName().Substring(statistic.GetSystemCategoryDir().LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            checkShowOnlySelectedStatistics.Checked = ShowOnlySelectedStatistics;

            StatisticList.ForEach((Item statistic) =>
            {
                // Matches on the file name from the category folder on, ignoring case.
                bool check = SelectedStatistics.Where(f => String.Compare(f, GetCategoryFileName(statistic), true) == 0).Any();
                // An empty selection checks every item.
                if (SelectedStatistics.Count == 0) check = true;
                checkStatistics.Items.Add(statistic, check);
            });

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel close the form through their DialogResult values, with no click handler.
        /// The OK result then drives OnFormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgStatisticOptions));
            this.checkStatistics = new CheckedListBoxControl();
            this.btnOK = new SimpleButton();
            this.btnCancel = new SimpleButton();
            this.checkShowOnlySelectedStatistics = new CheckEdit();
            this.labelControl1 = new LabelControl();
            this.btnCheckAll = new SimpleButton();
            this.btnUncheckAll = new SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.checkStatistics)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkShowOnlySelectedStatistics.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // checkStatistics
            // 
            resources.ApplyResources(this.checkStatistics, "checkStatistics");
            this.checkStatistics.CheckOnClick = true;
            this.checkStatistics.Name = "checkStatistics";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // checkShowOnlySelectedStatistics
            // 
            resources.ApplyResources(this.checkShowOnlySelectedStatistics, "checkShowOnlySelectedStatistics");
            this.checkShowOnlySelectedStatistics.Name = "checkShowOnlySelectedStatistics";
            this.checkShowOnlySelectedStatistics.Properties.Caption = resources.GetString("checkAllowHideStatistics.Properties.Caption");
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = ((Font)(resources.GetObject("labelControl1.Appearance.Font")));
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // btnCheckAll
            // 
            this.btnCheckAll.Image = Resources.checkbox;
            resources.ApplyResources(this.btnCheckAll, "btnCheckAll");
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.Click += new EventHandler(this.OnClick);
            // 
            // btnUncheckAll
            // 
            this.btnUncheckAll.Image = Resources.checkbox_unchecked;
            resources.ApplyResources(this.btnUncheckAll, "btnUncheckAll");
            this.btnUncheckAll.Name = "btnUncheckAll";
            this.btnUncheckAll.Click += new EventHandler(this.OnClick);
            // 
            // DlgStatisticOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnUncheckAll);
            this.Controls.Add(this.btnCheckAll);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.checkShowOnlySelectedStatistics);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.checkStatistics);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgStatisticOptions";
            this.FormClosing += new FormClosingEventHandler(this.OnFormClosing);
            this.Load += new EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.checkStatistics)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkShowOnlySelectedStatistics.Properties)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
