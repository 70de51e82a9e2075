/*
 * Handles user interaction with the two grids: context menus, column dragging, double clicks,
 * keys, detail-row expansion and the custom weighted-average summary. A double click or Return
 * turns the focused row into a record id, then either opens the record through the view manager or
 * shows a record dialog for dynamic extension tables. A double click can also hand the row to an
 * external IGridEvents object built from the item's assembly settings. Callers hook in through the
 * AddContextMenuItems and ItemDoubleClicked events. Column menu items and column drops are
 * restricted by the bit flags in the item's HiddenColumnContextMenuItems.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Win32;

using Gardatra.APUtil;
using APDatabaseManagerModuleLib;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Menu;
using DevExpress.Data;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;

using Gardatra.DataView.Helper;

using Gardatra.LayoutPrint;

using Gardatra.DmsUI;
using Gardatra.DataView.GroupsAndItems;
using Gardatra.DataView.Header;
using Gardatra.DataView.Properties;

using Gardatra.Common;
using Gardatra.Common.Database.Interfaces;
using Gardatra.Common.TableTemplates;
using Gardatra.Common.DocumentManagement;
using Gardatra.Common.GridControls.Interfaces;

using DevExpress.XtraGrid.Localization;
using Gardatra.Common.Database.Data;
using Gardatra.Common.Database.BusinessObjects.Schema;
using Gardatra.Common.UnitOfWorkManagement;
using Gardatra.Common.Database.Schema;
using APViewManagerModuleLib;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Gardatra.DataView
{
    public partial class GridViewer
    {
        #region AddDocumentMenu

        // Prototyp of event Handler
        public delegate void AddContextMenuItemsHandler(object dataRow, GridViewMenu menu);

        // The reference to the special (additional) context menu items
        private AddContextMenuItemsHandler _AddContextMenuItemsHandler;

        /// <summary>
        /// Provides the capability to add special (additional) context menu items 
        /// to the local context menu of the Gardatra grid control.
        /// </summary>

        public event AddContextMenuItemsHandler AddContextMenuItems
        {
            add { _AddContextMenuItemsHandler += value; }
            remove { _AddContextMenuItemsHandler -= value; }
        }

        #endregion

        #region ItemDubleClicked

        /// <summary>
        /// dataRow is the row object under the mouse when the double click happened.
        /// </summary>
        public delegate void ItemDubleClickedHandler(object dataRow);

        private ItemDubleClickedHandler _ItemDoubleClickedHandler;

        public event ItemDubleClickedHandler ItemDoubleClicked
        {
            add { _ItemDoubleClickedHandler += value; }
            remove { _ItemDoubleClickedHandler -= value; }
        }

        #endregion

        #region DoublceClickBehavior

        /// <summary>
        /// Created by GetGridAssembly the first time it is needed and kept until LoadLayout clears
        /// it for the next item.
        /// </summary>
        private IGridEvents _ExternalGridEventHandler = null;

        /// <summary>
        /// Wired to both grid controls, so the view is taken from whichever control sent the click.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            GridControl _Grid = sender as GridControl;
            if (null == _Grid)
                return;

            GridView _View = _Grid.MainView as GridView;
            if (null == _View)
                return;

            // Clicks outside row areas, such as on headers or empty space, are ignored.
            GridHitInfo _HitInfo = _View.CalcHitInfo(new Point(e.X, e.Y));
            if (!_HitInfo.InRow)
                return;

            object dataRow = _View.GetRow(_HitInfo.RowHandle);

            // For DMS search items, a double click only opens the row's document, and none of the
            // handlers below run.
            if (_Item.DmsSearchItem != null)
            {
                if (dataRow is ISearchResultItem)
                    Helper.DmsHelper.OpenDocument(dataRow as ISearchResultItem);

                return;
            }

            // Nothing below runs unless something has subscribed to ItemDoubleClicked. The record
            // that OnDoublceClickXml opens comes from the focused row, while the event gets the
            // row under the mouse.
            if (_ItemDoubleClickedHandler != null && _View.FocusedRowHandle != GridControl.InvalidRowHandle)
            {
                // A configured double-click table takes precedence; the external assembly is used
                // only when no table name is set.
                if (!string.IsNullOrEmpty(_Item.Format.DoubleClickTableName))
                {
                    this.OnDoublceClickXml(_View);
                }
                else if (!string.IsNullOrEmpty(_Item.Format.GridEventsProviderAssembly))
                {
                    // The null-conditional call skips the callback when no external object could
                    // be created.
                    GetGridAssembly()?.RowDoubleClicked(dataRow);
                }

                _ItemDoubleClickedHandler(dataRow);
            }
        }

        /// <summary>
        /// Returns the cached handler, or builds one from the item's assembly name, class and
        /// location. A null result is not kept, so the next call tries again.
        /// </summary>
        private IGridEvents GetGridAssembly()
        {
            if (_ExternalGridEventHandler != null)
                return _ExternalGridEventHandler;

            External.AssemblyActivator<IGridEvents> _Act = new External.AssemblyActivator<IGridEvents>();
            _Act.AssemblyName     = _Item.Format.GridEventsProviderAssembly;
            _Act.ClassName        = _Item.Format.GridEventsProviderClass;
            _Act.Location         = _Item.Format.GridEventsProviderLocation;
            _ExternalGridEventHandler = _Act.CreateObject();

            return _ExternalGridEventHandler;
        }

        /// <summary>
        /// Opens the record behind the focused row of gridView. It reads the id column named in the
        /// item's format, converts the value to an integer id and navigates to that record. A
        /// missing column, a null cell, an id of 0 or an unknown table ends the method without
        /// action.
        /// </summary>
        private void OnDoublceClickXml(GridView gridView)
        {
            DevExpress.XtraGrid.Columns.GridColumn _Column = gridView.Columns.ColumnByFieldName(_Item.Format.DoubleClickIdColumnName);

            if (null == _Column)
                return;

            object cellValue = gridView.GetRowCellValue(gridView.FocusedRowHandle, _Column);
            if (null == cellValue)
                return;

            int _Id = 0;

            // For the ",ADDRESSES" table on a connection whose key is not "ID", the receiver maps
            // the cell value to a record id. In every other case the cell text is parsed as an
            // integer, and text that does not parse leaves the id at 0.
            if (_ConManager.Key != "ID" && string.Compare(_Item.Format.DoubleClickTableName, ",ADDRESSES") == 0)
            {
                _Id = _Receiver.GetIDFromValue(cellValue);
            }
            else if (cellValue != null)
            {
                int.TryParse(cellValue.ToString(), out _Id);
            }

            // 0 stands for no record, so a cell holding "0" or "abc" ends here.
            if (0 == _Id)
            {
                return;
            }

            IAPViewManagerExtensions1 _APViewManager = null;
            try
            {
                var tableInfoProvider = Gardatra.Common.GardatraMain.Container.ResolveType<Gardatra.Common.Database.Interfaces.IDatabaseSchema>();
                var tableInfo         = tableInfoProvider.GetTableByName(_Item.Format.DoubleClickTableName);

                if (tableInfo == null)
                    return;

                _APViewManager = APModules.GetModule(null, APModules.ModTYPE.APViewManager) as IAPViewManagerExtensions1;

                string _SearchString = _Id.ToString();

                // For the Edit target on tables that are not dynamic extensions, the edit view
                // name is appended. For example, id 1234 on a table whose logical name is X gives
                // "1234,EDITX", and GotoItem below is called with ",X"; any other target leaves
                // just "1234".
                if (_Item.Format.DoubleClickTarget == FormatInfo.FocusTarget.Edit && tableInfo.GetTableType != TableType.DynamicExtension)
                {
                    _SearchString += ",EDIT" + tableInfo.LogicalName;
                }

                // Dynamic extension tables are edited in a record dialog instead of the view
                // manager. On OK, the unit of work is committed, all data sources of that table
                // are reloaded, and this grid reloads as well.
                if (_Item.Format.DoubleClickTarget == FormatInfo.FocusTarget.Edit && tableInfo.GetTableType == TableType.DynamicExtension)
                {
                    ITableTemplateControllerUI   extensionController  = Gardatra.Common.GardatraMain.Container.ResolveType<ITableTemplateControllerUI>();
                    IDataSourceProvider          tableProvider        = Gardatra.Common.GardatraMain.Container.ResolveType<IDataSourceProvider>();
                    GardatraUnitOfWork              unitOfWork           = Gardatra.Common.GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork;
                    var                          _Dataobject          = unitOfWork.GetObjectByKey(tableInfo.GetXPClassInfo(), _Id) as DynamicClass;
                    Gardatra.Common.Database.Interfaces.ICurrentViewData _CurData             = tableProvider.GetXpoCurrentViewData(_Dataobject);

                    if (extensionController.ShowRecordDialog(ref _CurData, false, false) == DialogResult.OK)
                    {
                        unitOfWork.CommitChanges();

                        IGridController  gridContoller   = Gardatra.Common.GardatraMain.Container.ResolveType<IGridController>();

                        gridContoller.ReloadTableDataSources(tableInfo.LogicalName, false);
                        ReloadData();
                    }

                    // The view data is disposed whether or not the dialog was confirmed, and the
                    // method returns without calling GotoItem.
                    _CurData.Dispose();

                    return;
                }

                _APViewManager.GotoItem(string.Concat(",", tableInfo.LogicalName), _SearchString);
            }
            catch (Exception e)
            {
                // Errors from the schema lookup, navigation or dialog are logged and not passed
                // on; the finally block releases the view manager module on every path.
                GardatraMain.Logger.Error("OnDoublceClickXml Error", e);
            }
            finally
            {
                APModules.SafeReleaseObject(_APViewManager);
            }
        }
        #endregion

        /// <summary>
        /// Handles custom summaries for both views; a view without an entry in _WeightAverageFields
        /// is left alone.
        /// </summary>
        private void OnCustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
        {
            if (!_WeightAverageFields.ContainsKey((GridView)sender))
                return;

            // A group summary collects its rows' handles; at the Finalize step the weighted
            // average runs over these rows, for a total summary over all rows.
            if (!e.IsTotalSummary && e.SummaryProcess == CustomSummaryProcess.Start)
                e.TotalValue = new List<int>();
            else if (!e.IsTotalSummary && e.SummaryProcess == CustomSummaryProcess.Calculate)
                ((List<int>)e.TotalValue).Add(e.RowHandle);

            if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            {
                GridView view = sender as GridView;
                try
                {
                    foreach (WeightAverageItems weightAverage in _WeightAverageFields[view])
                    {
                        // A total summary is matched by identity with the column's footer summary
                        // item, and a group summary by its field name. Each registered pair whose
                        // value field matches sets the result.
                        if (e.Item == view.Columns[weightAverage.ValueField].SummaryItem || (!e.IsTotalSummary && ((GridSummaryItem)e.Item).FieldName == weightAverage.ValueField))
                        {
                            // The collected row handles are passed on with the weight and value
                            // field names. For a total summary, TotalValue was never set to a
                            // list, so null is passed.
                            e.TotalValue = WeightAverageItems.GetWeightedAverage(view, weightAverage.WeightField, weightAverage.ValueField, e.TotalValue as List<int>);
                        }
                    }
                }
                catch (Exception _Ex)
                {
                    // A calculation error is logged and also shown in a message box.
                    GardatraMain.Logger.Error("OnCustomSummaryCalculate", _Ex);
                    MessageBox.Show("Error calculation WeightedAverage: " + _Ex.Message);
                }

            }
        }

        #region Customize Grid and Subgrid

        private void OnShowCustomizationForm(object sender, EventArgs e)
        {
            GridView view = sender as GridView;
            if (view != null)
            {
                // The customization form is kept in front of other windows while the user drags
                // columns from the grid.
                view.CustomizationForm.TopMost = true;
                view.CustomizationForm.BringToFront();
            }
        }

        /// <summary>
        /// Finds a menu item by comparing its caption with the grid's current localized text for
        /// id, so a built-in item whose caption was changed is not found; returns null when nothing
        /// matches.
        /// </summary>
        private DevExpress.Utils.Menu.DXMenuItem GetItemByStringId(DXPopupMenu menu, GridStringId id)
        {
            foreach (DevExpress.Utils.Menu.DXMenuItem m in ((DXSubMenuItem)menu).Items)
            {
                if (m.Caption == GridLocalizer.Active.GetLocalizedString(id))
                    return m;
            }

            return null;
        }

        /// <summary>
        /// A drop with a negative index hides the dragged column. When the item hides the column
        /// customization menu item, every such drop is refused; otherwise only the last visible
        /// column is protected, so the view keeps at least one visible column.
        /// </summary>
        private void OnDragObjectOver(object sender, DragObjectOverEventArgs e)
        {
            if ((_Item.Format.HiddenColumnContextMenuItems & FormatInfo.ColumnContextMenu.ColumnCustomization) != 0)
            {
                GridColumn _Column = e.DragObject as GridColumn;
                if (null != _Column && e.DropInfo.Index < 0)
                {
                    e.DropInfo.Valid = false;
                }
            }
            else
            {
                GridColumn _Column = e.DragObject as GridColumn;
                if (null != _Column &&
                    _Column.View.VisibleColumns.Count == 1 &&
                    _Column.View.VisibleColumns[0] == _Column &&
                    e.DropInfo.Index < 0)
                {
                    e.DropInfo.Valid = false;
                }
            }
        }

        private void OnMasterRowExpanded(object sender, CustomMasterRowEventArgs e)
        {
            GridView _DetailView;

            // The detail view is taken from the view that raised the event; any sender other than
            // gridView1 is treated as gridView2.
            if (sender != gridView1)
                _DetailView = gridView2.GetDetailView(e.RowHandle, e.RelationIndex) as GridView;
            else
                _DetailView = gridView1.GetDetailView(e.RowHandle, e.RelationIndex) as GridView;

            if (null != _DetailView)
            {
                // The detail view gets the item's formats and summaries, and then both top-level
                // views are restored again from the user layout file names.
                ApplyFormatStrings(true, _DetailView);

                string _SubLayoutName = _Item.GetSubSettingsFileName(false);
                string _LayoutName = _Item.GetSettingsFileName(false);

                RestoreLayoutView1(_LayoutName);
                RestoreLayoutView2(_SubLayoutName);
            }
        }

        /// <summary>
        /// Row menus can be extended by AddContextMenuItems subscribers; column menus lose the
        /// items that the item's format hides.
        /// </summary>
        private void OnShowGridMenu(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {

            if (e.MenuType == GridMenuType.Row)
            {
                // Subscribers are called only when a focused data row exists, and they receive the
                // menu so they can add their own items.
                if (_AddContextMenuItemsHandler != null)
                {
                    // Fetch the currently focused grid data row
                    object dataRow = GetCurrentRowObject();
                    if (dataRow != null)
                    {
                        // Invoke the handler of the AddContextMenuItems event...
                        // ...and provide the special context menu as a parameter
                        _AddContextMenuItemsHandler(dataRow, e.Menu);
                    }
                }
            }
            else if (e.MenuType == GridMenuType.Column)
            {
                DXMenuItem itm;

                // Each set bit in HiddenColumnContextMenuItems hides the matching built-in item,
                // which is found through its localized caption; an item that cannot be found is
                // left alone.
                if ((_Item.Format.HiddenColumnContextMenuItems & FormatInfo.ColumnContextMenu.ClearFilter) != 0)
                {
                    itm = GetItemByStringId(e.Menu, GridStringId.MenuColumnClearFilter);
                    if (null != itm)
                        itm.Visible = false;
                }

                if ((_Item.Format.HiddenColumnContextMenuItems & FormatInfo.ColumnContextMenu.ColumnCustomization) != 0)
                {
                    itm = GetItemByStringId(e.Menu, GridStringId.MenuColumnColumnCustomization);
                    if (null != itm)
                        itm.Visible = false;
                }

                if ((_Item.Format.HiddenColumnContextMenuItems & FormatInfo.ColumnContextMenu.Filter) != 0)
                {
                    itm = GetItemByStringId(e.Menu, GridStringId.MenuColumnFilter);
                    if (null != itm)
                        itm.Visible = false;
                }

                if ((_Item.Format.HiddenColumnContextMenuItems & FormatInfo.ColumnContextMenu.FilterEditor) != 0)
                {
                    itm = GetItemByStringId(e.Menu, GridStringId.MenuColumnFilterEditor);
                    if (null != itm)
                        itm.Visible = false;
                }

                if ((_Item.Format.HiddenColumnContextMenuItems & FormatInfo.ColumnContextMenu.Group) != 0)
                {
                    itm = GetItemByStringId(e.Menu, GridStringId.MenuColumnGroup);
                    if (null != itm)
                        itm.Visible = false;
                }

                // The group box and ungroup items are removed instead of hidden and are found by
                // their Tag. The loop runs backwards so that RemoveAt does not shift items still
                // to be checked.
                if ((_Item.Format.HiddenColumnContextMenuItems & FormatInfo.ColumnContextMenu.GroupBox) != 0)
                {
                    for (int i = ((DXSubMenuItem)e.Menu).Items.Count - 1; i >= 0; i--)
                    {
                        if (GridStringId.MenuColumnGroupBox.Equals(((DXSubMenuItem)e.Menu).Items[i].Tag))
                            ((DXSubMenuItem)e.Menu).Items.RemoveAt(i);
                    }
                }

                if ((_Item.Format.HiddenColumnContextMenuItems & FormatInfo.ColumnContextMenu.UnGroup) != 0)
                {
                    for (int i = ((DXSubMenuItem)e.Menu).Items.Count - 1; i >= 0; i--)
                    {
                        if (GridStringId.MenuColumnUnGroup.Equals(((DXSubMenuItem)e.Menu).Items[i].Tag))
                            ((DXSubMenuItem)e.Menu).Items.RemoveAt(i);
                    }
                }
            }
        }

        #endregion

        #region Grid Key Down
        /// <summary>
        /// This handler is also wired to gridView2's KeyDown. Return opens the record in whichever
        /// grid sent the key.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // End and Home jump to the last and first row of the view that raised the key.
                case Keys.Return:
                    OnDoublceClickXml(sender as GridView);
                    break;
                case Keys.End:
                    if (sender is GridView)
                    {
                        GridView _View = sender as GridView;
                        _View.MoveLast();
                    }
                    break;
                case Keys.Home:
                    if (sender is GridView)
                    {
                        GridView _View = sender as GridView;
                        _View.MoveFirst();
                    }
                    break;
            }
        }

        #endregion
    }

}
