using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.XtraEditors;
using Gardatra.DataView.GroupsAndItems;
using DevExpress.Data.Filtering;
namespace Gardatra.DataView
{
    public class UcTimeSpan : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private DevExpress.XtraEditors.ComboBoxEdit cbType;
        private DevExpress.XtraEditors.ComboBoxEdit cbYearSection;
        private DevExpress.XtraEditors.ComboBoxEdit cbYear;
        private DevExpress.XtraEditors.DateEdit dtFrom;
        private DevExpress.XtraEditors.DateEdit dtTo;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Event of timeselected

        DateSpanEventArgs.TimeSpanChangedEventHandler timeSpanChangedHandler;
        public event DateSpanEventArgs.TimeSpanChangedEventHandler TimeSpanChanged
        {
            add { timeSpanChangedHandler = (DateSpanEventArgs.TimeSpanChangedEventHandler)System.Delegate.Combine(timeSpanChangedHandler, value); }
            remove { timeSpanChangedHandler = (DateSpanEventArgs.TimeSpanChangedEventHandler)System.Delegate.Remove(timeSpanChangedHandler, value); }
        }
        #endregion
        [System.ComponentModel.Browsable(false)]
        internal TimeSpanSettings DateSpanSettings
        {
            get
            {
                return _DateSpanSettings;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                _DateSpanSettings = value;
                _DateSpanSettings.TimeSpanChanged += new DateSpanEventArgs.TimeSpanChangedEventHandler(DateSpanChanged);
            }
        }

        private TimeSpanSettings _DateSpanSettings = new TimeSpanSettings();

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UcTimeSpan));
            this.cbType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cbYearSection = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cbYear = new DevExpress.XtraEditors.ComboBoxEdit();
            this.dtFrom = new DevExpress.XtraEditors.DateEdit();
            this.dtTo = new DevExpress.XtraEditors.DateEdit();
            ((System.ComponentModel.ISupportInitialize)(this.cbType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbYearSection.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbYear.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtFrom.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtFrom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTo.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTo.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cbType
            // 
            resources.ApplyResources(this.cbType, "cbType");
            this.cbType.Name = "cbType";
            this.cbType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbType.Properties.Buttons"))))});
            this.cbType.Properties.DropDownRows = 20;
            this.cbType.Properties.Items.AddRange(new object[] {
            resources.GetString("cbType.Properties.Items"),
            resources.GetString("cbType.Properties.Items1"),
            resources.GetString("cbType.Properties.Items2"),
            resources.GetString("cbType.Properties.Items3"),
            resources.GetString("cbType.Properties.Items4")});
            this.cbType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbType.SelectedIndexChanged += new System.EventHandler(this.cbType_SelectedIndexChanged);
            // 
            // cbYearSection
            // 
            resources.ApplyResources(this.cbYearSection, "cbYearSection");
            this.cbYearSection.Name = "cbYearSection";
            this.cbYearSection.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbYearSection.Properties.Buttons"))))});
            this.cbYearSection.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbYearSection.SelectedIndexChanged += new System.EventHandler(this.cbYearSection_SelectedIndexChanged);
            // 
            // cbYear
            // 
            resources.ApplyResources(this.cbYear, "cbYear");
            this.cbYear.Name = "cbYear";
            this.cbYear.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbYear.Properties.Buttons"))))});
            this.cbYear.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbYear.SelectedIndexChanged += new System.EventHandler(this.cbYear_SelectedIndexChanged);
            // 
            // dtFrom
            // 
            resources.ApplyResources(this.dtFrom, "dtFrom");
            this.dtFrom.Name = "dtFrom";
            this.dtFrom.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("dtFrom.Properties.Buttons"))))});
            this.dtFrom.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.dtFrom.EditValueChanged += new System.EventHandler(this.dtFrom_EditValueChanged);
            // 
            // dtTo
            // 
            resources.ApplyResources(this.dtTo, "dtTo");
            this.dtTo.Name = "dtTo";
            this.dtTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("dtTo.Properties.Buttons"))))});
            this.dtTo.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.dtTo.EditValueChanged += new System.EventHandler(this.dtTo_EditValueChanged);
            // 
            // UcTimeSpan
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dtTo);
            this.Controls.Add(this.dtFrom);
            this.Controls.Add(this.cbYear);
            this.Controls.Add(this.cbYearSection);
            this.Controls.Add(this.cbType);
            this.Name = "UcTimeSpan";
            this.Load += new System.EventHandler(this.UcTimeSpan_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cbType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbYearSection.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbYear.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtFrom.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtFrom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTo.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTo.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region contructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public UcTimeSpan()
        {
            InitializeComponent();
            _DateSpanSettings.TimeSpanChanged += new DateSpanEventArgs.TimeSpanChangedEventHandler(DateSpanChanged);
        }
        #endregion

        #region Serialization of settings
        /// <summary>
        /// Load the settings for the UcTimeSpan
        /// </summary>
        /// <param name="fileName">The filename used for the serialization</param>
        /// <param name="fileNamePrio2">A second file to use if the first is not there. The
        /// purpose is as follows: If the first filename is a user specific setting then on the first
        /// use this file may not be there, so the fileNamePrio2 contains the default settings.</param>
        public void LoadTimeSpanSettings(string fileName, string fileNamePrio2)
        {
            if (System.IO.File.Exists(fileName))
            {
                _DateSpanSettings = (TimeSpanSettings)DisplayDescription.Load(fileName, typeof(TimeSpanSettings));
                if (_DateSpanSettings == null)
                {
                    _DateSpanSettings = new TimeSpanSettings();
                }
                _DateSpanSettings.TimeSpanChanged += new DateSpanEventArgs.TimeSpanChangedEventHandler(DateSpanChanged);
            }
            else if (System.IO.File.Exists(fileNamePrio2))
            {
                _DateSpanSettings = (TimeSpanSettings)DisplayDescription.Load(fileNamePrio2, typeof(TimeSpanSettings));
                if (_DateSpanSettings == null)
                {
                    _DateSpanSettings = new TimeSpanSettings();
                }
                _DateSpanSettings.TimeSpanChanged += new DateSpanEventArgs.TimeSpanChangedEventHandler(DateSpanChanged);
            }
            ApplySettings();
            _DateSpanSettings.HasChanged = false;
        }

        private void DateSpanChanged(object sender, DateSpanEventArgs args)
        {
            if (timeSpanChangedHandler != null)
            {
                timeSpanChangedHandler(this, args);
            }
        }

        /// <summary>
        /// Save the Settings of the Timespan
        /// </summary>
        /// <param name="fileName">The file to write the information to</param>
        public void SaveTimeSpanSettings(string fileName)
        {
            if (_DateSpanSettings.HasChanged)
            {
                try
                {
                    DisplayDescription.Save(fileName, typeof(TimeSpanSettings), _DateSpanSettings);
                }
                catch (Exception e)
                {
                    Gardatra.Common.GardatraMain.Logger.Error("SaveTimeSpanSettings", e);
                }
                _DateSpanSettings.HasChanged = false;
            }

        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Fill the combobox with the month
        /// </summary>
        private void FillMonthCombo()
        {
            if (cbYearSection.Properties.Items.Count == 12)
            {
                cbYearSection.SelectedIndex = DateSpanSettings.Month - 1;
                return;
            }
            cbYearSection.Properties.Items.Clear();
            for (int i = 1; i <= 12; i++)
            {
                DateTime tempDate = new DateTime(2000, i, 1);
                cbYearSection.Properties.Items.Add(tempDate.ToString("MMMM"));
            }
            cbYearSection.SelectedIndex = DateSpanSettings.Month - 1;
        }

        /// <summary>
        /// Fill the combobox with the quarter
        /// </summary>
        private void FillQuartalCombo()
        {
            if (cbYearSection.Properties.Items.Count == 4)
            {
                cbYearSection.SelectedIndex = DateSpanSettings.Quarter - 1;
                return;
            }
            cbYearSection.Properties.Items.Clear();
            for (int i = 1; i <= 4; i++)
            {
                cbYearSection.Properties.Items.Add(
                    string.Format("{0}. Quartal", i));
            }
            cbYearSection.SelectedIndex = DateSpanSettings.Quarter - 1;
        }
        #endregion

        #region User interaction
        /// <summary>
        /// Apply all the participants of the timespan object to the controls
        /// </summary>
        private void ApplySettings()
        {
            cbType.Properties.Items.Clear();
            cbType.Properties.Items.AddRange(TimeIntervalTypes.DisplayItems);
            cbType.SelectedIndex = (int)DateSpanSettings.SelectedType;
            cbYear.SelectedItem = DateSpanSettings.Year;
            dtFrom.DateTime = DateSpanSettings.From;
            dtTo.DateTime = DateSpanSettings.To;
        }

        /// <summary>
        /// The user changed the selected time range
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void cbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            IntervalTypes intervalType = TimeIntervalTypes.FromIndex(cbType.SelectedIndex);
            switch (intervalType)
            {
                case IntervalTypes.Month:
                    dtFrom.Visible = dtTo.Visible = false;
                    cbYearSection.Visible = true;
                    cbYear.Visible = true;
                    FillMonthCombo();
                    break;
                case IntervalTypes.Quarter:
                    dtFrom.Visible = dtTo.Visible = false;
                    cbYearSection.Visible = true;
                    cbYear.Visible = true;
                    FillQuartalCombo();
                    break;
                case IntervalTypes.Year:
                    dtFrom.Visible = dtTo.Visible = false;
                    cbYearSection.Visible = false;
                    cbYear.Visible = true;
                    break;
                case IntervalTypes.All:
                    dtFrom.Visible = dtTo.Visible = cbYearSection.Visible = cbYear.Visible = false;
                    break;
                case IntervalTypes.Free:
                    dtFrom.Visible = dtTo.Visible = true;
                    cbYearSection.Visible = false;
                    cbYear.Visible = false;
                    break;
            }
            DateSpanSettings.SelectedType = (SelectedType)cbType.SelectedIndex;
        }

        /// <summary>
        /// The user changed the term of the interval
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void cbYearSection_SelectedIndexChanged(object sender, EventArgs e)
        {
            IntervalTypes intervalType = TimeIntervalTypes.FromIndex(cbType.SelectedIndex);
            switch (intervalType)
            {
                case IntervalTypes.Month:
                    DateSpanSettings.Month = cbYearSection.SelectedIndex + 1;
                    break;
                case IntervalTypes.Quarter:
                    DateSpanSettings.Quarter = cbYearSection.SelectedIndex + 1;
                    FillQuartalCombo();
                    break;
            }
        }

        /// <summary>
        /// The user changed the selected year
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void cbYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbYear.SelectedItem is int)
            DateSpanSettings.Year = (int)cbYear.SelectedItem;
        }

        /// <summary>
        /// The user changed the end date of the interval
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void dtTo_EditValueChanged(object sender, EventArgs e)
        {
            DateSpanSettings.To = dtTo.DateTime;
        }

        /// <summary>
        /// The user changed the start date of the interval
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void dtFrom_EditValueChanged(object sender, EventArgs e)
        {
            DateSpanSettings.From = dtFrom.DateTime;
        }

        /// <summary>
        /// Load the complete Usercontrol
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void UcTimeSpan_Load(object sender, EventArgs e)
        {
            int lastYear = DateTime.Today.Year + 10;
            for (int i = 1990; i <= lastYear; i++)
            {
                cbYear.Properties.Items.Add(i);
            }
            ApplySettings();
        }

        #endregion
    }

}
