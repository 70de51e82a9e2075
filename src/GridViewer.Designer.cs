namespace Gardatra.DataView
{
    partial class GridViewer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridViewer));
            this.splitContainerGrids = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridControl2 = new DevExpress.XtraGrid.GridControl();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.splitContainerGridsPreview = new DevExpress.XtraEditors.SplitContainerControl();
            this.previewHandlerHost1 = new Gardatra.DmsUI.DocPreviewControl.PreviewHandlerHost();
            this.saveFileDialogExport = new System.Windows.Forms.SaveFileDialog();
            this.pmPrint = new DevExpress.XtraBars.PopupMenu(this.components);
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            this.panelControlTimeSpans = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerGrids)).BeginInit();
            this.splitContainerGrids.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerGridsPreview)).BeginInit();
            this.splitContainerGridsPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pmPrint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTimeSpans)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerGrids
            // 
            resources.ApplyResources(this.splitContainerGrids, "splitContainerGrids");
            this.splitContainerGrids.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.splitContainerGrids.Horizontal = false;
            this.splitContainerGrids.Name = "splitContainerGrids";
            this.splitContainerGrids.Panel1.Controls.Add(this.gridControl1);
            resources.ApplyResources(this.splitContainerGrids.Panel1, "splitContainerGrids.Panel1");
            this.splitContainerGrids.Panel2.Controls.Add(this.gridControl2);
            resources.ApplyResources(this.splitContainerGrids.Panel2, "splitContainerGrids.Panel2");
            this.splitContainerGrids.SplitterPosition = 220;
            // 
            // gridControl1
            // 
            resources.ApplyResources(this.gridControl1, "gridControl1");
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridControl1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseDoubleClick);
            // 
            // gridView1
            // 
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
            this.gridView1.GroupSummary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridGroupSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("gridView1.GroupSummary"))), resources.GetString("gridView1.GroupSummary1"), ((DevExpress.XtraGrid.Columns.GridColumn)(resources.GetObject("gridView1.GroupSummary2"))), resources.GetString("gridView1.GroupSummary3"))});
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.AllowIncrementalSearch = true;
            this.gridView1.OptionsBehavior.AutoExpandAllGroups = true;
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsMenu.EnableFooterMenu = false;
            this.gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.UseIndicatorForSelection = false;
            this.gridView1.OptionsView.EnableAppearanceEvenRow = true;
            this.gridView1.OptionsView.ShowFooter = true;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.DragObjectOver += new DevExpress.XtraGrid.Views.Base.DragObjectOverEventHandler(this.OnDragObjectOver);
            this.gridView1.MasterRowExpanded += new DevExpress.XtraGrid.Views.Grid.CustomMasterRowEventHandler(this.OnMasterRowExpanded);
            this.gridView1.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.OnShowGridMenu);
            this.gridView1.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler(this.OnCustomSummaryCalculate);
            this.gridView1.ShowCustomizationForm += new System.EventHandler(this.OnShowCustomizationForm);
            this.gridView1.EndGrouping += new System.EventHandler(this.gridView1_EndGrouping);
            this.gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
            this.gridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            this.gridView1.GotFocus += new System.EventHandler(this.gridView1_GotFocus);
            // 
            // gridControl2
            // 
            resources.ApplyResources(this.gridControl2, "gridControl2");
            this.gridControl2.MainView = this.gridView2;
            this.gridControl2.Name = "gridControl2";
            this.gridControl2.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView2});
            this.gridControl2.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseDoubleClick);
            // 
            // gridView2
            // 
            this.gridView2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridView2.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView2.GridControl = this.gridControl2;
            this.gridView2.GroupSummary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridGroupSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("gridView2.GroupSummary"))), resources.GetString("gridView2.GroupSummary1"), ((DevExpress.XtraGrid.Columns.GridColumn)(resources.GetObject("gridView2.GroupSummary2"))), resources.GetString("gridView2.GroupSummary3"))});
            this.gridView2.Name = "gridView2";
            this.gridView2.OptionsBehavior.AllowIncrementalSearch = true;
            this.gridView2.OptionsBehavior.AutoExpandAllGroups = true;
            this.gridView2.OptionsBehavior.Editable = false;
            this.gridView2.OptionsMenu.EnableFooterMenu = false;
            this.gridView2.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView2.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView2.OptionsSelection.UseIndicatorForSelection = false;
            this.gridView2.OptionsView.EnableAppearanceEvenRow = true;
            this.gridView2.OptionsView.EnableAppearanceOddRow = true;
            this.gridView2.OptionsView.ShowFooter = true;
            this.gridView2.OptionsView.ShowIndicator = false;
            this.gridView2.DragObjectOver += new DevExpress.XtraGrid.Views.Base.DragObjectOverEventHandler(this.OnDragObjectOver);
            this.gridView2.MasterRowExpanded += new DevExpress.XtraGrid.Views.Grid.CustomMasterRowEventHandler(this.OnMasterRowExpanded);
            this.gridView2.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.OnShowGridMenu);
            this.gridView2.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler(this.OnCustomSummaryCalculate);
            this.gridView2.ShowCustomizationForm += new System.EventHandler(this.OnShowCustomizationForm);
            this.gridView2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            // 
            // splitContainerGridsPreview
            // 
            resources.ApplyResources(this.splitContainerGridsPreview, "splitContainerGridsPreview");
            this.splitContainerGridsPreview.Name = "splitContainerGridsPreview";
            this.splitContainerGridsPreview.Panel1.Controls.Add(this.splitContainerGrids);
            resources.ApplyResources(this.splitContainerGridsPreview.Panel1, "splitContainerGridsPreview.Panel1");
            this.splitContainerGridsPreview.Panel2.Controls.Add(this.previewHandlerHost1);
            resources.ApplyResources(this.splitContainerGridsPreview.Panel2, "splitContainerGridsPreview.Panel2");
            this.splitContainerGridsPreview.SplitterPosition = 508;
            // 
            // previewHandlerHost1
            // 
            this.previewHandlerHost1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.previewHandlerHost1, "previewHandlerHost1");
            this.previewHandlerHost1.Name = "previewHandlerHost1";
            this.previewHandlerHost1.StatusMessage = "Dateivorschau";
            // 
            // saveFileDialogExport
            // 
            resources.ApplyResources(this.saveFileDialogExport, "saveFileDialogExport");
            // 
            // pmPrint
            // 
            this.pmPrint.Name = "pmPrint";
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.Images.SetKeyName(0, "text.ico");
            this.imageCollection1.Images.SetKeyName(1, "document_text.ico");
            this.imageCollection1.Images.SetKeyName(2, "text_lock.ico");
            this.imageCollection1.Images.SetKeyName(3, "document_new.ico");
            // 
            // panelControlTimeSpans
            // 
            resources.ApplyResources(this.panelControlTimeSpans, "panelControlTimeSpans");
            this.panelControlTimeSpans.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlTimeSpans.Name = "panelControlTimeSpans";
            // 
            // GridViewer
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainerGridsPreview);
            this.Controls.Add(this.panelControlTimeSpans);
            this.Name = "GridViewer";
            this.Load += new System.EventHandler(this.GridViewer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerGrids)).EndInit();
            this.splitContainerGrids.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerGridsPreview)).EndInit();
            this.splitContainerGridsPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pmPrint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTimeSpans)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraGrid.GridControl gridControl1;
        internal DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private System.Windows.Forms.SaveFileDialog saveFileDialogExport;
        private DevExpress.XtraGrid.GridControl gridControl2;
        internal DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerGrids;
        private DevExpress.XtraBars.PopupMenu pmPrint;
        private DevExpress.XtraEditors.PanelControl panelControlTimeSpans;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerGridsPreview;
        private Gardatra.DmsUI.DocPreviewControl.PreviewHandlerHost previewHandlerHost1;
    }
}
