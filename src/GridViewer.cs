/*
 * Shows a main grid, filled from the item's query or DMS search, and a sub grid that is refilled
 * from key columns of the main grid's focused row, next to an optional document preview panel.
 * LoadLayout switches to a new item, chooses a user or system layout file for each view and binds
 * both grids. When OnBindData refills the main source, it then calls OnBindSubData and restores
 * the main layout. While _LoadLayoutRunning is set, focus changes are ignored, so binding does not
 * rebind the sub grid partway through. _LastLayoutFileName and _LastSubLayoutFileName hold the
 * layout files applied most recently, and RestoreLayoutView1/2 keep them up to date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

using Gardatra.Common;
using Gardatra.Common.DocumentManagement;
using Gardatra.Common.Permissions.Interfaces;
using Gardatra.DataView.GroupsAndItems;
using Gardatra.DataView.Header;
using Gardatra.DataView.Helper;

namespace Gardatra.DataView
{
    public partial class GridViewer : DevExpress.XtraEditors.XtraUserControl, IDataController
    {
        /// <summary>
        /// The item currently shown. It is null until GetHeaderDisplaySettings or LoadLayout sets
        /// it, and many methods read it without a null check, so they assume one of those has
        /// already run.
        /// </summary>
        private Item _Item;
        /// <summary>
        /// True while LoadLayout or AddToQuery runs. gridView1_FocusedRowChanged and FilterChanged
        /// return early while it is set, so rebinding during a load neither triggers a second
        /// sub-grid bind nor saves a layout.
        /// </summary>
        private bool _LoadLayoutRunning;
        /// <summary>
        /// Weighted-average value and weight field pairs for each view. ApplyFormatStrings rebuilds
        /// them and OnCustomSummaryCalculate looks them up; a view with no entry gets no
        /// weighted-average handling.
        /// </summary>
        private Dictionary<GridView, List<WeightAverageItems>> _WeightAverageFields = new Dictionary<GridView, List<WeightAverageItems>>();
        /// <summary>
        /// Receiver for the sub grid. OnBindSubData replaces it with a new instance each time it
        /// gets past its guards, so it only reflects the row focused last.
        /// </summary>
        internal DataReceiver _SubReceiver;
        internal ConnectionManager _ConManager;
        private RepositoryItemHyperLinkEdit _HyperLink;

        /// <summary>
        /// Receiver for the main grid. It holds the key, filter, date ranges and the
        /// FillTableWasCalled flag that OnBindData uses to decide whether to query again.
        /// </summary>
        internal DataReceiver _Receiver = new DataReceiver();
        private string _SystemSettingsFileName = string.Empty;
        private string _SubSystemSettingsFileName = string.Empty;
        private Gardatra.DataView.Permissions.PermissionHelper _PermissionHelper = new Gardatra.DataView.Permissions.PermissionHelper();
        /// <summary>
        /// Layout files applied last to the main and sub view. With an empty name,
        /// RestoreLayoutView1/2 reapply item formatting to the current columns without reading any
        /// file.
        /// </summary>
        private string _LastLayoutFileName = string.Empty;
        private string _LastSubLayoutFileName = string.Empty;

        public GridViewer()
        {
            InitializeComponent();
            // This is a static setting, so it affects every GridView in the process, not only the
            // two grids of this control.
            GridView.GuessAutoFilterRowValuesFromFilterAfterRestoreLayout = true;
        }

        /// <summary>
        /// True if at least one print layout exists for the current item.
        /// </summary>
        public bool HasPrintLayouts
        {
            get
            {
                // Without an item there is nothing to look up, so the answer is no print layouts.
                if (_Item == null)
                    return false;

                IPermissionController _Security = GardatraMain.Container.ResolveType<IPermissionController>();
                // Layouts in the system directory are counted only when this permission check
                // passes; otherwise only the user's own .repx files count.
                bool _AdminMode = _Security.HasPermission(SysPermission.SideClicks, 4);

                DirectoryInfo userDirectory = new DirectoryInfo(_Item.GetLayoutPrintDir(true, false));
                // Counts .repx report layouts. For example, 0 user files and 2 system files give
                // true only when the permission check passes.
                int _Count = userDirectory.GetFiles("*.repx").Length;

                if (_AdminMode)
                {
                    DirectoryInfo systemDirectory = new DirectoryInfo(_Item.GetLayoutPrintDir(true, true));
                    _Count += systemDirectory.GetFiles("*.repx").Length;
                }

                return _Count > 0;
            }
        }

        internal object DataSource
        {
            get { return gridControl1.DataSource; }
            set { gridControl1.DataSource = value; }
        }

        internal object SubDataSource
        {
            get { return gridControl2.DataSource; }
            set { gridControl2.DataSource = value; }
        }

        private void OnBindData()
        {
            OnBindData(false, true);
        }

        /// <summary>
        /// Fills and binds the main grid; the parameterless overload passes forceFillTable false
        /// and clearDataSource true. When clearDataSource is false, the existing columns are kept
        /// rather than rebuilt.
        /// </summary>
        private void OnBindData(bool forceFillTable, bool clearDataSource)
        {
            // BeginUpdate is paired with EndUpdate in the finally block, so the grid leaves update
            // mode even when loading throws.
            gridControl1.BeginUpdate();
            try
            {
                // The query runs only when it is forced, when the receiver reports that a key
                // change needs one, or when no fill has happened yet. Otherwise the call leaves
                // the grid, sub grid and layout exactly as they are.
                if (forceFillTable || _Receiver.KeyChangeEventNeeded || !_Receiver.FillTableWasCalled)
                {
                    object _DataSource = null;

                    // DMS search items take their rows from the DMS helper, using the receiver's
                    // date range and scope filter. This path marks the receiver as filled itself,
                    // because FillTable is not called here.
                    if (null != _Item.DmsSearchItem)
                    {
                        _DataSource = DmsHelper.GetDataSource(_Item.DmsSearchItem, _Receiver.FromDate, _Receiver.ToDate, _Receiver.ScopeFilter);
                        _Receiver.FillTableWasCalled = true;
                    }
                    else
                    {
                        _DataSource = _Receiver.FillTable();
                    }

                    // Clearing disposes the old source and removes all columns, so the grid
                    // creates its columns from the new source and the layout restore below
                    // reapplies their order and formats.
                    if (clearDataSource)
                    {
                        if (gridControl1.DataSource is IDisposable)
                            ((IDisposable)gridControl1.DataSource).Dispose();

                        gridControl1.DataSource = null;
                        gridControl1.DataMember = null;
                        gridView1.Columns.Clear();
                    }

                    // For a DataSet the grid is pointed at the first table by its name; any other
                    // source type leaves DataMember untouched.
                    DataSet _DataSet = _DataSource as DataSet;
                    if (null != _DataSet && _DataSet.Tables.Count > 0)
                    {
                        gridControl1.DataMember = _DataSet.Tables[0].TableName;
                    }

                    // The previous source is disposed before the new one replaces it. After a
                    // clear above, the source is already null and this step does nothing.
                    if (gridControl1.DataSource is IDisposable)
                        ((IDisposable)gridControl1.DataSource).Dispose();

                    gridControl1.DataSource = _DataSource;

                    // The sub grid reads its keys from the focused row of the freshly bound main
                    // grid, so it is rebound here, before the main layout is restored from
                    // _LastLayoutFileName.
                    OnBindSubData(clearDataSource);
                    RestoreLayoutView1(_LastLayoutFileName);
                }
            }
            finally
            {
                gridControl1.EndUpdate();
            }
        }

        /// <summary>
        /// Creates the hyperlink editor once for gridControl1 and reuses it afterwards. The
        /// Contains check fails on the first call, while _HyperLink is still null, and it also
        /// fails if the editor has been removed from the grid's repository.
        /// </summary>
        private RepositoryItem GetHyperLinkRepository()
        {
            if (!gridControl1.RepositoryItems.Contains(_HyperLink))
            {
                _HyperLink = new RepositoryItemHyperLinkEdit();
                gridControl1.RepositoryItems.Add(_HyperLink);
                _HyperLink.AutoHeight = false;
                _HyperLink.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(OnOpenLink);
                // SingleClick makes a single click on the link cell raise OpenLink.
                _HyperLink.SingleClick = true;
            }

            return _HyperLink;
        }

        /// <summary>
        /// Opens the focused main row the same way a double click does. Setting Handled skips the
        /// editor's own link action.
        /// </summary>
        private void OnOpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
            gridView1.FocusedColumn = null;
            OnDoublceClickXml(gridView1);
            e.Handled = true;
        }

        /// <summary>
        /// Refreshes the preview when it is visible and refills the sub grid from key columns of
        /// gridView1's focused row. When clearDataSource is true, the sub grid's source and columns
        /// are dropped first, so the new source builds fresh columns.
        /// </summary>
        private void OnBindSubData(bool clearDataSource)
        {
            // The preview follows the focused row only while both split panels are shown. A
            // failure to open the document is logged and does not stop the sub-grid refresh.
            if (splitContainerGridsPreview.PanelVisibility == SplitPanelVisibility.Both)
            {
                try
                {
                    previewHandlerHost1.OpenDmsDocument(DmsHelper.BuildDocRef(gridView1.GetRow(gridView1.FocusedRowHandle) as ISearchResultItem));
                }
                catch (Exception _Ex)
                {
                    GardatraMain.Logger.Error("OpenDmsDocument", _Ex);
                }
            }

            gridControl2.BeginUpdate();
            try
            {
                if (clearDataSource)
                {
                    gridControl2.DataSource = null;
                    gridView2.Columns.Clear();
                }

                // Negative handles, such as group rows or the auto-filter row, have no data row,
                // so the sub grid is emptied instead of filled.
                int _RowHandle = gridView1.FocusedRowHandle;
                if (_RowHandle == GridControl.InvalidRowHandle ||
                    _RowHandle == GridControl.AutoFilterRowHandle ||
                    _RowHandle < 0)
                {
                    gridControl2.DataSource = null;
                    gridView2.Columns.Clear();
                    return;
                }

                object _Row = gridView1.GetRow(_RowHandle);

                // Without an item, a connection, a configured SubKey or a data row, the sub grid
                // keeps whatever source it had; the finally block still ends the update.
                if (null == _Item || null == _ConManager)
                    return;

                if (string.IsNullOrEmpty(_Item.SubKey) || null == _Row)
                    return;

                try
                {
                    // Key columns are read by field name from the focused row. An unset SubKey1 to
                    // SubKey4 stays null, and each null becomes an empty string below. For
                    // example, a row whose SubKey column holds 17, with no SubKey1, gives Key "17"
                    // and SubKey1 "".
                    object _Key = gridView1.GetRowCellValue(_RowHandle, _Item.SubKey);
                    object _SubKey1 = null;
                    object _SubKey2 = null;
                    object _SubKey3 = null;
                    object _SubKey4 = null;

                    if (!string.IsNullOrEmpty(_Item.SubKey1))
                        _SubKey1 = gridView1.GetRowCellValue(_RowHandle, _Item.SubKey1);

                    if (!string.IsNullOrEmpty(_Item.SubKey2))
                        _SubKey2 = gridView1.GetRowCellValue(_RowHandle, _Item.SubKey2);

                    if (!string.IsNullOrEmpty(_Item.SubKey3))
                        _SubKey3 = gridView1.GetRowCellValue(_RowHandle, _Item.SubKey3);

                    if (!string.IsNullOrEmpty(_Item.SubKey4))
                        _SubKey4 = gridView1.GetRowCellValue(_RowHandle, _Item.SubKey4);

                    // A fresh receiver is built for each bind and takes over the main receiver's
                    // filter.
                    _SubReceiver = new DataReceiver();
                    if (null != _Receiver)
                        _SubReceiver.ApplyFilter(_Receiver.Filter);

                    // The last Init argument is true for every connection type except ErpAssembly.
                    _SubReceiver.Init(_ConManager, _Item.SubSqlSelect, _ConManager.ConectionType != ConnectionManager.ConnectionType.ErpAssembly);

                    _SubReceiver.Key = Convert.ToString(_Key ?? string.Empty);
                    _SubReceiver.SubKey1 = Convert.ToString(_SubKey1 ?? string.Empty);
                    _SubReceiver.SubKey2 = Convert.ToString(_SubKey2 ?? string.Empty);
                    _SubReceiver.SubKey3 = Convert.ToString(_SubKey3 ?? string.Empty);
                    _SubReceiver.SubKey4 = Convert.ToString(_SubKey4 ?? string.Empty);
                    // The whole focused row object is handed over as Data as well as the key
                    // strings.
                    _SubReceiver.Data = _Row;

                    object _SubDataSource = _SubReceiver.FillSubTable();
                    gridControl2.DataSource = _SubDataSource;

                    // A null sub source leaves the split panels as they were. Only a non-null
                    // source makes both grids visible and restores the sub layout.
                    if (null == _SubDataSource)
                        return;

                    splitContainerGrids.PanelVisibility = SplitPanelVisibility.Both;
                    RestoreLayoutView2(_LastSubLayoutFileName);
                }
                catch (Exception _Ex)
                {
                    // An error while filling the sub grid is logged as a warning and leaves
                    // whatever source was assigned before the failure.
                    GardatraMain.Logger.Warn("OnBindSubData", _Ex);
                }
            }
            finally
            {
                gridControl2.EndUpdate();
            }
        }

        internal object GetCurrentRowObject()
        {
            // Only InvalidRowHandle is filtered out here; every other handle, including negative
            // ones, goes straight to GetRow.
            if (gridView1.FocusedRowHandle == GridControl.InvalidRowHandle)
                return null;

            return gridView1.GetRow(gridView1.FocusedRowHandle);
        }

        /// <summary>
        /// Forgets the remembered layout names, applies the system layouts of both views and then
        /// writes them back through SaveLayout, so the reset persists.
        /// </summary>
        public void ResetLayout()
        {
            _LastLayoutFileName = _LastSubLayoutFileName = string.Empty;
            RestoreLayoutView1(_SystemSettingsFileName);
            RestoreLayoutView2(_SubSystemSettingsFileName);
            SaveLayout();
        }

        private void GridViewer_Load(object sender, EventArgs e)
        {
            // The preview panel starts hidden; ShowPreview or ApplyPreviewUserSettings turn it on.
            splitContainerGridsPreview.PanelVisibility = SplitPanelVisibility.Panel1;
        }

        /// <summary>
        /// Switches the control to a new item: applies its filter and disabled features, picks each
        /// view's layout file and binds both grids. The key is stored even when item is null; the
        /// early return then leaves the grids untouched.
        /// </summary>
        public void LoadLayout(Item item, ConnectionManager connectionManager, string key, Filter filter)
        {
            try
            {
                _Item = item;
                // Dropping the cached grid-events object makes GetGridAssembly create a new one
                // from the new item's assembly settings on first use.
                _ExternalGridEventHandler = null;
                // Set before any binding so that focus changes raised while rebinding are ignored.
                // The finally block clears it on every exit, including the early return.
                _LoadLayoutRunning = true;
                _LastLayoutFileName = _LastSubLayoutFileName = string.Empty;
                _Receiver.Key = key;

                if (_Item == null)
                    return;

                _Receiver.ApplyFilter(filter);

                // Each DisabledFeatures bit that is set turns off the matching customization. For
                // example, a value with only the Sorting bit set disables sorting but still allows
                // moving, resizing, filtering and grouping.
                gridView1.OptionsCustomization.AllowSort = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.Sorting) == 0;
                gridView1.OptionsCustomization.AllowColumnMoving = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.ColumnMove) == 0;
                gridView1.OptionsCustomization.AllowColumnResizing = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.ColumnResize) == 0;
                gridView1.OptionsCustomization.AllowFilter = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.Filter) == 0;
                gridView1.OptionsCustomization.AllowGroup = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.Grouping) == 0;

                _SystemSettingsFileName = _Item.GetSystemSettingsFileName();
                _SubSystemSettingsFileName = _Item.GetSubSystemSettingsFileName();
                _LastLayoutFileName = _Item.GetSettingsFileName(false);
                _LastSubLayoutFileName = _Item.GetSubSettingsFileName(false);

                // The user layout file is preferred; when it does not exist, the system layout
                // file name is used instead.
                if (!File.Exists(_LastLayoutFileName))
                    _LastLayoutFileName = _SystemSettingsFileName;

                if (!File.Exists(_LastSubLayoutFileName))
                    _LastSubLayoutFileName = _SubSystemSettingsFileName;

                // The main grid is bound and laid out before the sub grid, because the sub grid
                // reads its keys from the main grid's focused row.
                OnBindData();
                RestoreLayoutView1(_LastLayoutFileName);
                OnBindSubData(false);
                RestoreLayoutView2(_LastSubLayoutFileName);

                // The same flags are applied again after binding and both layout restores, so the
                // final customization options follow the item's DisabledFeatures.
                gridView1.OptionsCustomization.AllowSort = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.Sorting) == 0;
                gridView1.OptionsCustomization.AllowColumnMoving = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.ColumnMove) == 0;
                gridView1.OptionsCustomization.AllowColumnResizing = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.ColumnResize) == 0;
                gridView1.OptionsCustomization.AllowFilter = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.Filter) == 0;
                gridView1.OptionsCustomization.AllowGroup = (item.Format.DisabledFeatures & FormatInfo.DisabledFeature.Grouping) == 0;

                // When neither sub SQL variant is configured, only the main grid's panel stays
                // visible.
                if (string.IsNullOrEmpty(_Item.SubSqlSelect) && string.IsNullOrEmpty(_Item.SubSqlSelectAccess))
                {
                    splitContainerGrids.PanelVisibility = SplitPanelVisibility.Panel1;
                }
            }
            finally
            {
                _LoadLayoutRunning = false;
            }
        }

        /// <summary>
        /// Turning the preview on opens the focused main row's document at once, rather than
        /// waiting for the next focus change.
        /// </summary>
        public void ShowPreview(bool onOff)
        {
            splitContainerGridsPreview.PanelVisibility = onOff ? SplitPanelVisibility.Both : SplitPanelVisibility.Panel1;

            if (onOff)
            {
                previewHandlerHost1.OpenDmsDocument(DmsHelper.BuildDocRef(gridView1.GetRow(gridView1.FocusedRowHandle) as ISearchResultItem));
            }
        }

        public void ApplyPreviewUserSettings(bool show, int size)
        {
            ShowPreview(show);
            splitContainerGridsPreview.Panel1.MinSize = 50;
            // Sizes below 50 fall back to 250: a stored size of 30 gives 250, while 400 stays 400.
            // MinSize is set first, to 50.
            splitContainerGridsPreview.Panel1.Width = size < 50 ? 250 : size;
        }

        public void GetPreviewUserSettings(out bool visible, out int size)
        {
            visible = splitContainerGridsPreview.PanelVisibility == SplitPanelVisibility.Both;
            // The size returned is the splitter position, which ApplyPreviewUserSettings later
            // takes back as the first panel's width.
            size = splitContainerGridsPreview.SplitterPosition;
        }
    }
}
