namespace Gardatra.DataView.Header
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    using Gardatra.Common;
    using Gardatra.Common.DocumentManagement;

    using Gardatra.DataView.GroupsAndItems;

    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Repository;

    partial class ucHeader
	{
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
        private BarManager barManager1;
        private Bar bar1;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;

        private RepositoryItemPopupContainerEdit repositoryItemPopupContainerEdit1;
        private RepositoryItemPopupContainerEdit repositoryItemPopupContainerEdit2;
        private BarButtonItem btnTimeSpan;
        private RepositoryItemPopupContainerEdit repositoryItemPopupContainerEdit3;
        private PopupControlContainer popupTimeSpan;
        private UcTimeSpan ucTimeSpanSelect;
        private BarButtonItem btnTimeSpanCompare;

        private PopupControlContainer popupControlContainer1;
        private UcTimeSpan ucTimeSpanCompare;
        private BarEditItem btnScope;
        private RepositoryItemComboBox repositoryItemComboBox1;
        private BarButtonItem btnRefreh;
        private BarButtonItem btnExport;
        private BarButtonItem btnPrint;
        private BarButtonItem btnReset;
        private PopupMenu popupPrint;
        private BarButtonItem btnPrintList;
        private BarButtonItem btnNewLayout;
        private BarButtonItem btnAddQuery;
        private BarEditItem barItemFilter;
        private RepositoryItemComboBox reposComboFilter;
        private BarEditItem cbChartItems;
        private RepositoryItemComboBox repositoryCBChart;
        private BarButtonItem btnDeleteLayout;
        private BarCheckItem btnPreview;

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
			base.Dispose( disposing );
		}

        #region "Windows Form Designer generated code"

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucHeader));
            DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem2 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem3 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem3 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem4 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem4 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip5 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem5 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem5 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip6 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem6 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem6 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip7 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem7 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem7 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip8 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem8 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem8 = new DevExpress.Utils.ToolTipItem();
            this.label1 = new System.Windows.Forms.Label();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.btnRefreh = new DevExpress.XtraBars.BarButtonItem();
            this.btnTimeSpan = new DevExpress.XtraBars.BarButtonItem();
            this.popupTimeSpan = new DevExpress.XtraBars.PopupControlContainer(this.components);
            this.ucTimeSpanSelect = new Gardatra.DataView.UcTimeSpan();
            this.btnTimeSpanCompare = new DevExpress.XtraBars.BarButtonItem();
            this.popupControlContainer1 = new DevExpress.XtraBars.PopupControlContainer(this.components);
            this.ucTimeSpanCompare = new Gardatra.DataView.UcTimeSpan();
            this.barItemFilter = new DevExpress.XtraBars.BarEditItem();
            this.reposComboFilter = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.btnScope = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.cbChartItems = new DevExpress.XtraBars.BarEditItem();
            this.repositoryCBChart = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.btnPreview = new DevExpress.XtraBars.BarCheckItem();
            this.btnAddQuery = new DevExpress.XtraBars.BarButtonItem();
            this.btnPrint = new DevExpress.XtraBars.BarButtonItem();
            this.popupPrint = new DevExpress.XtraBars.PopupMenu(this.components);
            this.btnPrintList = new DevExpress.XtraBars.BarButtonItem();
            this.btnNewLayout = new DevExpress.XtraBars.BarButtonItem();
            this.btnDeleteLayout = new DevExpress.XtraBars.BarButtonItem();
            this.btnExport = new DevExpress.XtraBars.BarButtonItem();
            this.btnReset = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.repositoryItemPopupContainerEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.repositoryItemPopupContainerEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.repositoryItemPopupContainerEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupTimeSpan)).BeginInit();
            this.popupTimeSpan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainer1)).BeginInit();
            this.popupControlContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reposComboFilter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryCBChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupPrint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit3)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.UseMnemonic = false;
            // 
            // barManager1
            // 
            this.barManager1.AllowCustomization = false;
            this.barManager1.AllowMoveBarOnToolbar = false;
            this.barManager1.AllowQuickCustomization = false;
            this.barManager1.AllowShowToolbarsPopup = false;
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btnTimeSpan,
            this.btnTimeSpanCompare,
            this.btnScope,
            this.btnRefreh,
            this.btnExport,
            this.btnReset,
            this.btnPrint,
            this.btnPrintList,
            this.btnNewLayout,
            this.btnAddQuery,
            this.barItemFilter,
            this.cbChartItems,
            this.btnDeleteLayout,
            this.btnPreview});
            this.barManager1.MaxItemId = 23;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemPopupContainerEdit1,
            this.repositoryItemPopupContainerEdit2,
            this.repositoryItemPopupContainerEdit3,
            this.repositoryItemComboBox1,
            this.reposComboFilter,
            this.repositoryCBChart});
            // 
            // bar1
            // 
            this.bar1.BarName = "Custom 2";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.FloatLocation = new System.Drawing.Point(587, 206);
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnRefreh, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnTimeSpan, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnTimeSpanCompare),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.barItemFilter, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Caption),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnScope, DevExpress.XtraBars.BarItemPaintStyle.Caption),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, this.cbChartItems, "", false, true, true, 174),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPreview, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnAddQuery, true),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnPrint, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.Standard),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnExport),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnReset, true)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DisableClose = true;
            this.bar1.OptionsBar.DisableCustomization = true;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.OptionsBar.UseWholeRow = true;
            resources.ApplyResources(this.bar1, "bar1");
            // 
            // btnRefreh
            // 
            resources.ApplyResources(this.btnRefreh, "btnRefreh");
            this.btnRefreh.Glyph = global::Gardatra.DataView.Properties.Resources.refresh1;
            this.btnRefreh.Id = 7;
            this.btnRefreh.Name = "btnRefreh";
            // 
            // toolTipTitleItem1
            // 
            resources.ApplyResources(toolTipTitleItem1, "toolTipTitleItem1");
            // 
            // toolTipItem1
            // 
            toolTipItem1.LeftIndent = 6;
            resources.ApplyResources(toolTipItem1, "toolTipItem1");
            // 
            // superToolTip1
            // 
            superToolTip1.Items.Add(toolTipTitleItem1);
            superToolTip1.Items.Add(toolTipItem1);
            this.btnRefreh.SuperTip = superToolTip1;
            this.btnRefreh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnRefreh_ItemClick);
            // 
            // btnTimeSpan
            // 
            this.btnTimeSpan.ActAsDropDown = true;
            this.btnTimeSpan.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            resources.ApplyResources(this.btnTimeSpan, "btnTimeSpan");
            this.btnTimeSpan.DropDownControl = this.popupTimeSpan;
            this.btnTimeSpan.Glyph = global::Gardatra.DataView.Properties.Resources.calendar_31;
            this.btnTimeSpan.Id = 3;
            this.btnTimeSpan.Name = "btnTimeSpan";
            // 
            // toolTipTitleItem2
            // 
            resources.ApplyResources(toolTipTitleItem2, "toolTipTitleItem2");
            // 
            // toolTipItem2
            // 
            toolTipItem2.LeftIndent = 6;
            resources.ApplyResources(toolTipItem2, "toolTipItem2");
            // 
            // superToolTip2
            // 
            superToolTip2.Items.Add(toolTipTitleItem2);
            superToolTip2.Items.Add(toolTipItem2);
            this.btnTimeSpan.SuperTip = superToolTip2;
            // 
            // popupTimeSpan
            // 
            this.popupTimeSpan.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.popupTimeSpan.CloseOnOuterMouseClick = false;
            this.popupTimeSpan.Controls.Add(this.ucTimeSpanSelect);
            resources.ApplyResources(this.popupTimeSpan, "popupTimeSpan");
            this.popupTimeSpan.Manager = this.barManager1;
            this.popupTimeSpan.Name = "popupTimeSpan";
            // 
            // ucTimeSpanSelect
            // 
            resources.ApplyResources(this.ucTimeSpanSelect, "ucTimeSpanSelect");
            this.ucTimeSpanSelect.Name = "ucTimeSpanSelect";
            // 
            // btnTimeSpanCompare
            // 
            this.btnTimeSpanCompare.ActAsDropDown = true;
            this.btnTimeSpanCompare.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            resources.ApplyResources(this.btnTimeSpanCompare, "btnTimeSpanCompare");
            this.btnTimeSpanCompare.DropDownControl = this.popupControlContainer1;
            this.btnTimeSpanCompare.Id = 5;
            this.btnTimeSpanCompare.Name = "btnTimeSpanCompare";
            // 
            // toolTipTitleItem3
            // 
            resources.ApplyResources(toolTipTitleItem3, "toolTipTitleItem3");
            // 
            // toolTipItem3
            // 
            toolTipItem3.LeftIndent = 6;
            resources.ApplyResources(toolTipItem3, "toolTipItem3");
            // 
            // superToolTip3
            // 
            superToolTip3.Items.Add(toolTipTitleItem3);
            superToolTip3.Items.Add(toolTipItem3);
            this.btnTimeSpanCompare.SuperTip = superToolTip3;
            // 
            // popupControlContainer1
            // 
            this.popupControlContainer1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.popupControlContainer1.CloseOnOuterMouseClick = false;
            this.popupControlContainer1.Controls.Add(this.ucTimeSpanCompare);
            resources.ApplyResources(this.popupControlContainer1, "popupControlContainer1");
            this.popupControlContainer1.Manager = this.barManager1;
            this.popupControlContainer1.Name = "popupControlContainer1";
            // 
            // ucTimeSpanCompare
            // 
            resources.ApplyResources(this.ucTimeSpanCompare, "ucTimeSpanCompare");
            this.ucTimeSpanCompare.Name = "ucTimeSpanCompare";
            // 
            // barItemFilter
            // 
            resources.ApplyResources(this.barItemFilter, "barItemFilter");
            this.barItemFilter.Edit = this.reposComboFilter;
            this.barItemFilter.Id = 14;
            this.barItemFilter.Name = "barItemFilter";
            // 
            // reposComboFilter
            // 
            resources.ApplyResources(this.reposComboFilter, "reposComboFilter");
            this.reposComboFilter.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("reposComboFilter.Buttons"))))});
            this.reposComboFilter.Name = "reposComboFilter";
            this.reposComboFilter.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // btnScope
            // 
            resources.ApplyResources(this.btnScope, "btnScope");
            this.btnScope.Edit = this.repositoryItemComboBox1;
            this.btnScope.Id = 6;
            this.btnScope.Name = "btnScope";
            // 
            // toolTipTitleItem4
            // 
            resources.ApplyResources(toolTipTitleItem4, "toolTipTitleItem4");
            // 
            // toolTipItem4
            // 
            toolTipItem4.LeftIndent = 6;
            resources.ApplyResources(toolTipItem4, "toolTipItem4");
            // 
            // superToolTip4
            // 
            superToolTip4.Items.Add(toolTipTitleItem4);
            superToolTip4.Items.Add(toolTipItem4);
            this.btnScope.SuperTip = superToolTip4;
            this.btnScope.EditValueChanged += new System.EventHandler(this.btnScope_EditValueChanged);
            // 
            // repositoryItemComboBox1
            // 
            resources.ApplyResources(this.repositoryItemComboBox1, "repositoryItemComboBox1");
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox1.Buttons"))))});
            this.repositoryItemComboBox1.Items.AddRange(new object[] {
            resources.GetString("repositoryItemComboBox1.Items"),
            resources.GetString("repositoryItemComboBox1.Items1"),
            resources.GetString("repositoryItemComboBox1.Items2"),
            resources.GetString("repositoryItemComboBox1.Items3")});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            this.repositoryItemComboBox1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // cbChartItems
            // 
            resources.ApplyResources(this.cbChartItems, "cbChartItems");
            this.cbChartItems.Edit = this.repositoryCBChart;
            this.cbChartItems.Id = 16;
            this.cbChartItems.Name = "cbChartItems";
            this.cbChartItems.EditValueChanged += new System.EventHandler(this.cbChartItems_EditValueChanged);
            // 
            // repositoryCBChart
            // 
            resources.ApplyResources(this.repositoryCBChart, "repositoryCBChart");
            this.repositoryCBChart.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryCBChart.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryCBChart.Name = "repositoryCBChart";
            this.repositoryCBChart.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.repositoryCBChart.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.repositoryCBChart_ButtonClick);
            this.repositoryCBChart.EditValueChanged += new System.EventHandler(this.repositoryCBChart_EditValueChanged);
            // 
            // btnPreview
            // 
            resources.ApplyResources(this.btnPreview, "btnPreview");
            this.btnPreview.Glyph = global::Gardatra.DataView.Properties.Resources.window_split_hor;
            this.btnPreview.Id = 22;
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.btnPreview_CheckedChanged);
            // 
            // btnAddQuery
            // 
            resources.ApplyResources(this.btnAddQuery, "btnAddQuery");
            this.btnAddQuery.Glyph = global::Gardatra.DataView.Properties.Resources.rech_add;
            this.btnAddQuery.Id = 13;
            this.btnAddQuery.Name = "btnAddQuery";
            // 
            // toolTipTitleItem5
            // 
            resources.ApplyResources(toolTipTitleItem5, "toolTipTitleItem5");
            // 
            // toolTipItem5
            // 
            toolTipItem5.LeftIndent = 6;
            resources.ApplyResources(toolTipItem5, "toolTipItem5");
            // 
            // superToolTip5
            // 
            superToolTip5.Items.Add(toolTipTitleItem5);
            superToolTip5.Items.Add(toolTipItem5);
            this.btnAddQuery.SuperTip = superToolTip5;
            this.btnAddQuery.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnAddQuery_ItemClick);
            // 
            // btnPrint
            // 
            this.btnPrint.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            resources.ApplyResources(this.btnPrint, "btnPrint");
            this.btnPrint.DropDownControl = this.popupPrint;
            this.btnPrint.Glyph = global::Gardatra.DataView.Properties.Resources.printer_view;
            this.btnPrint.Id = 10;
            this.btnPrint.Name = "btnPrint";
            // 
            // toolTipTitleItem6
            // 
            resources.ApplyResources(toolTipTitleItem6, "toolTipTitleItem6");
            // 
            // toolTipItem6
            // 
            toolTipItem6.LeftIndent = 6;
            resources.ApplyResources(toolTipItem6, "toolTipItem6");
            // 
            // superToolTip6
            // 
            superToolTip6.Items.Add(toolTipTitleItem6);
            superToolTip6.Items.Add(toolTipItem6);
            this.btnPrint.SuperTip = superToolTip6;
            this.btnPrint.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnPrint_ItemClick);
            // 
            // popupPrint
            // 
            this.popupPrint.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPrintList),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnNewLayout, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnDeleteLayout)});
            this.popupPrint.Manager = this.barManager1;
            this.popupPrint.Name = "popupPrint";
            // 
            // btnPrintList
            // 
            resources.ApplyResources(this.btnPrintList, "btnPrintList");
            this.btnPrintList.Id = 11;
            this.btnPrintList.Name = "btnPrintList";
            this.btnPrintList.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnPrintList_ItemClick);
            // 
            // btnNewLayout
            // 
            resources.ApplyResources(this.btnNewLayout, "btnNewLayout");
            this.btnNewLayout.Id = 12;
            this.btnNewLayout.Name = "btnNewLayout";
            this.btnNewLayout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnNewLayout_ItemClick);
            // 
            // btnDeleteLayout
            // 
            resources.ApplyResources(this.btnDeleteLayout, "btnDeleteLayout");
            this.btnDeleteLayout.Id = 17;
            this.btnDeleteLayout.Name = "btnDeleteLayout";
            this.btnDeleteLayout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDeleteLayout_ItemClick);
            // 
            // btnExport
            // 
            resources.ApplyResources(this.btnExport, "btnExport");
            this.btnExport.Glyph = global::Gardatra.DataView.Properties.Resources.document_out;
            this.btnExport.Id = 8;
            this.btnExport.Name = "btnExport";
            // 
            // toolTipTitleItem7
            // 
            resources.ApplyResources(toolTipTitleItem7, "toolTipTitleItem7");
            // 
            // toolTipItem7
            // 
            toolTipItem7.LeftIndent = 6;
            resources.ApplyResources(toolTipItem7, "toolTipItem7");
            // 
            // superToolTip7
            // 
            superToolTip7.Items.Add(toolTipTitleItem7);
            superToolTip7.Items.Add(toolTipItem7);
            this.btnExport.SuperTip = superToolTip7;
            this.btnExport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnExport_ItemClick);
            // 
            // btnReset
            // 
            resources.ApplyResources(this.btnReset, "btnReset");
            this.btnReset.Glyph = global::Gardatra.DataView.Properties.Resources.view_1_1;
            this.btnReset.Id = 9;
            this.btnReset.Name = "btnReset";
            // 
            // toolTipTitleItem8
            // 
            resources.ApplyResources(toolTipTitleItem8, "toolTipTitleItem8");
            // 
            // toolTipItem8
            // 
            toolTipItem8.LeftIndent = 6;
            resources.ApplyResources(toolTipItem8, "toolTipItem8");
            // 
            // superToolTip8
            // 
            superToolTip8.Items.Add(toolTipTitleItem8);
            superToolTip8.Items.Add(toolTipItem8);
            this.btnReset.SuperTip = superToolTip8;
            this.btnReset.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnReset_ItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            // 
            // repositoryItemPopupContainerEdit1
            // 
            resources.ApplyResources(this.repositoryItemPopupContainerEdit1, "repositoryItemPopupContainerEdit1");
            this.repositoryItemPopupContainerEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemPopupContainerEdit1.Buttons"))))});
            this.repositoryItemPopupContainerEdit1.Name = "repositoryItemPopupContainerEdit1";
            // 
            // repositoryItemPopupContainerEdit2
            // 
            resources.ApplyResources(this.repositoryItemPopupContainerEdit2, "repositoryItemPopupContainerEdit2");
            this.repositoryItemPopupContainerEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemPopupContainerEdit2.Buttons"))))});
            this.repositoryItemPopupContainerEdit2.Name = "repositoryItemPopupContainerEdit2";
            // 
            // repositoryItemPopupContainerEdit3
            // 
            resources.ApplyResources(this.repositoryItemPopupContainerEdit3, "repositoryItemPopupContainerEdit3");
            this.repositoryItemPopupContainerEdit3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemPopupContainerEdit3.Buttons"))))});
            this.repositoryItemPopupContainerEdit3.Name = "repositoryItemPopupContainerEdit3";
            // 
            // ucHeader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.popupControlContainer1);
            this.Controls.Add(this.popupTimeSpan);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ucHeader";
            this.Load += new System.EventHandler(this.ucHeader_Load);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupTimeSpan)).EndInit();
            this.popupTimeSpan.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainer1)).EndInit();
            this.popupControlContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.reposComboFilter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryCBChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupPrint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion
    }
}
