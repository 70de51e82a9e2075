/*
 * Modal dialog that asks for a format caption and a kind (entry 0 or 1 of the combo box, where 1
 * marks a system format), then creates, copies or renames a ChartFileDescriptor depending on
 * DisplayMode. The caller sets DisplayMode, Formatname and, for New, Manager before showing it.
 * The Load handler fills the controls from Formatname. The OK handler checks the text and sets
 * DialogResult.OK only when the operation succeeds, leaving Formatname on the resulting
 * descriptor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using Gardatra.DataView.Properties;
using System.IO;

namespace Gardatra.DataView.ChartView
{
	internal class DlgFormatName : DevExpress.XtraEditors.XtraForm
	{
		private System.ComponentModel.IContainer components;
		private SimpleButton btnOK;
		private SimpleButton btnCancel;
		private LabelControl labelControl1;
		private ComboBoxEdit comboBoxEdit1;
		private LabelControl labelControl2;
		private TextEdit textEdit1;
		private LabelControl labelControl3;

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgFormatName));
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxEdit1 = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.textEdit1 = new DevExpress.XtraEditors.TextEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // comboBoxEdit1
            // 
            resources.ApplyResources(this.comboBoxEdit1, "comboBoxEdit1");
            this.comboBoxEdit1.Name = "comboBoxEdit1";
            this.comboBoxEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxEdit1.Properties.Buttons"))))});
            this.comboBoxEdit1.Properties.DropDownRows = 20;
            this.comboBoxEdit1.Properties.Items.AddRange(new object[] {
            resources.GetString("comboBoxEdit1.Properties.Items"),
            resources.GetString("comboBoxEdit1.Properties.Items1")});
            this.comboBoxEdit1.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // labelControl2
            // 
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            // 
            // textEdit1
            // 
            resources.ApplyResources(this.textEdit1, "textEdit1");
            this.textEdit1.Name = "textEdit1";
            // 
            // labelControl3
            // 
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Name = "labelControl3";
            // 
            // DlgFormatName
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.textEdit1);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.comboBoxEdit1);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgFormatName";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DlgFormatName_Load);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        public enum Mode
        {
            New,
            Copy,
            Rename,
        }

        public Mode DisplayMode { get; set; }

        public ChartFileDescriptor Formatname { get; set; }

        public ChartManager Manager { get; set; }

		public DlgFormatName() 
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// In Rename mode the kind cannot be changed, since Rename receives only the new caption.
        /// </summary>
        private void DlgFormatName_Load(object sender, EventArgs e)
        {
            if (DisplayMode == Mode.Rename)
            {           
                comboBoxEdit1.Enabled = false;
            }
            
           if (Formatname != null)
           {
               // A system descriptor selects the second entry and any other the first; with no
               // descriptor the first entry is preselected and the caption stays empty.
               comboBoxEdit1.SelectedIndex = Formatname.IsSystem ? 1 : 0;
               textEdit1.Text = Formatname.Caption;
           }
           else
           {
               comboBoxEdit1.SelectedIndex = 0;
           }
        }

        /// <summary>
        /// Each failed check puts focus back on the text box and returns without setting
        /// DialogResult, so the dialog stays open for another try.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(textEdit1.Text))
            {
                textEdit1.Focus();
                return;
            }

            // Rejects any character the platform forbids in file names, so a caption such as "a/b"
            // is refused without a message.
            if (textEdit1.Text.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                textEdit1.Focus();
                return;
            }


            bool isSystem = comboBoxEdit1.SelectedIndex == 1;

            // A null result from CreateNewFormat or CopyTo, or false from Rename, is reported with
            // the already-exists message.
            switch(DisplayMode)
            {
                case Mode.New:
                    Formatname = Manager.CreateNewFormat(textEdit1.Text, isSystem);
                    if (Formatname == null)
                    {
                        XtraMessageBox.Show(Resources.FormatAlreadyExsits);
                        textEdit1.Focus();
                        return;
                    }
                    break;
                case Mode.Copy:
                    ChartFileDescriptor copy = Formatname.CopyTo(textEdit1.Text, isSystem);
                    if (copy == null)
                    {
                        XtraMessageBox.Show(Resources.FormatAlreadyExsits);
                        textEdit1.Focus();
                        return;
                    }

                    // Formatname moves to the copy only on success, so a failed copy leaves the
                    // source descriptor in place.
                    Formatname = copy;

                    break;
                case Mode.Rename:
                    if (!Formatname.Rename(textEdit1.Text))
                    {
                        XtraMessageBox.Show(Resources.FormatAlreadyExsits);
                        textEdit1.Focus();  
                        return;
                    }
                    break;
            }
        
              this.DialogResult = DialogResult.OK;
        }
    }
}
