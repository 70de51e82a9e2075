/*
 * Connects the data view to the active document management provider by resolving its controller
 * from the container on each call; the class keeps no state of its own. Navigation pane items are
 * built from the enabled search items in the DMS settings. When one is chosen, GetDataSource runs
 * the active search's query, optionally narrowed by address scope and date range, and wraps the
 * result in a DmsDataSource; ApplyColumnSettings then orders that source's grid columns. Row menus
 * combine a fixed "OpenDoc" entry with items from the active search, and ExecuteCommand and the
 * context menu clicks send command names back to the search or to the add-in's OpenDocument.
 */
using System;
using System.Collections.Generic;
using static Gardatra.DataView.DataPane;
using Gardatra.Common.DocumentManagement;
using Gardatra.Common.Database.Interfaces;
using Gardatra.Common.Database.Data;
using Gardatra.Common.DocumentManagement.Interfaces;
using Gardatra.DataView.GroupsAndItems;
using DevExpress.XtraGrid.Views.Base;
using static Gardatra.APUtil.APModules;
using DevExpress.XtraGrid.Columns;
using System.Collections;
using DevExpress.XtraGrid.Menu;
using Gardatra.Common;
using DevExpress.XtraGrid.Views.Grid;
using static Gardatra.DataView.DataReceiver;
using Gardatra.Common.Database.Schema;
using Gardatra.DataView.Properties;

namespace Gardatra.DataView.Helper
{
    static class DmsHelper
    {
        /// <summary>
        /// Name of the dms
        /// </summary>
        /// <returns></returns>
        private static string GetDmsName()
        {
            IDmsProviderController providerController = GardatraMain.Container.ResolveType<IDmsProviderController>();
            // With no active DMS the name is empty, so the item file paths built in GetSearchItems
            // get an empty folder segment between $DMS$ and the index.
            if (!providerController.IsDmsActive) return string.Empty;
            return providerController.ActiveDmsProvider.Name;
        }

        /// <summary>
        /// The controller is resolved afresh each time, so every caller sees whichever search is
        /// active at that moment.
        /// </summary>
        private static IDmsController GetController()
        {
            return GardatraMain.Container.ResolveType<IDmsController>();
        }
        /// <summary>
        /// Retrieves the items for navpane
        /// </summary>
        /// <returns></returns>
        internal static List<Item> GetSearchItems()
        {
            List<Item> items = new List<Item>();

            IDmsController controller = GetController();
            IDmsSettings setting = controller.GetSettings();

            int index = 0;
            string name= GetDmsName();

            // Missing settings or a missing collection at any level yields an empty list rather
            // than an exception.
            if (setting != null && setting.SearchItemCollection != null && setting.SearchItemCollection.SearchItems != null)
            {
                foreach (SearchItem searchItem in setting.SearchItemCollection.SearchItems)
                {
                    // The index is incremented before the Enabled check, so disabled items still
                    // use up a number. For example, if the second of three items is disabled, the
                    // remaining items are named "1" and "3", and each name stays tied to the
                    // item's position in the settings list.
                    index++;
                    if (!searchItem.Enabled) continue;
                    
                    Item newItem = new Item
                    {
                        DmsSearchItem = searchItem,
                        Caption = searchItem.Caption,
                        Name = index.ToString(),
                        _FileName = string.Format("{0}NavPane\\$DMS$\\{1}\\{2}.xml",ModuleManager.SystemDirectory,name,index),
                        Image = Resources.window_next,
                        Format = new FormatInfo()
                        {
                            DisabledFeatures = FormatInfo.DisabledFeature.None,
                            GroupingExpand = true,
                            ShowAutoFilterRow = true,
                            ShowFooterContextMenu = true,
                            HiddenColumnContextMenuItems = FormatInfo.ColumnContextMenu.None
                        }
                    };
                    items.Add(newItem);
                }
            }
            return items;
        }
        internal static object GetDataSource(SearchItem searchItem,DateTime from,DateTime to,ScopeMode scope)
        {
            // Any exception is logged and turned into null, the same value returned for no active
            // search or no result, so callers cannot tell these cases apart.
            try
            {
                IDmsController controller = GetController();
                IDmsSearch Search = controller.GetActiveSearch();
                if (Search == null) return null;

                GardatraMain.Logger.Debug("Calling Dms Query");
                IQueryResult result;
                AdressScope ascope = AdressScope.NoAddress;
                ICurrentViewData currentview = null;
                IEnumerable<Address> currentscope = null;

                // Address scope is worked out only when the item carries the WithAddress flag.
                // Otherwise the scope stays NoAddress and both the view data and the address list
                // stay null.
                if ((searchItem.Options & SearchOptions.WithAddress) == SearchOptions.WithAddress)
                {
                    IDataSourceProvider dataSourceProvider = GardatraMain.Container.ResolveType<IDataSourceProvider>();
                    switch (scope)
                    {
                        case ScopeMode.CurrentAddress:
                            // CurrentAddress passes the addresses table's view data, whereas the
                            // Hierarchie and QueryAddresses cases pass an address enumeration
                            // instead.
                            ascope = AdressScope.Eager;
                            currentview = dataSourceProvider.GetViewData(TableInfo.Addresses);
                            break;
                        case ScopeMode.Hierarchie:
                            ascope = AdressScope.Hierarchie;
                            currentscope = dataSourceProvider.GetAddressDataSource(AddressScope.Hierarchie);
                            break;
                        case ScopeMode.QueryAddresses:
                            ascope = AdressScope.QueryAddresses;
                            currentscope = dataSourceProvider.GetAddressDataSource(AddressScope.QueryAddresses);
                            break;
                        default:
                            // Any other scope mode is sent as Undefined, with neither view data
                            // nor addresses.
                            ascope = AdressScope.Undefined;
                            break;
                    }
                }

                // Only if dms search supports by date
                if ((searchItem.Options & SearchOptions.CommandByDate) == SearchOptions.CommandByDate)
                {
                    // The from and to dates are used only when the item has the CommandByDate
                    // flag; otherwise the overload without dates is called and they are ignored.
                    result = Search.Query(searchItem, ascope, from, to, currentview, currentscope);
                }
                else
                {
                    result = Search.Query(searchItem, ascope, currentview, currentscope);
                }
                if (result == null) return null;
                return new DmsDataSource(result);
            }
            catch (Exception e)
            {
                GardatraMain.Logger.Error("Error DMS getDataSource", e);
                return null;
            }
        }
        internal static void ApplyColumnSettings(GridView gridView, DmsDataSource source)
        {
            // All columns are hidden first, so afterwards only the suffix column and the
            // provider's default columns are visible.
            foreach (GridColumn c in gridView.Columns)
            {
                c.Visible = false;
            }
            // The suffix column is pinned to the first position, and the provider's columns start
            // after it at 1.
            GridViewer.GetGridColumn(gridView, "$suffix$").VisibleIndex = 0;
            int index = 1;
            if (source.Query.DefaultVisibleColumnNames != null)
            {
                //sort the columns in the order the provider commits them
                foreach (string columnName in source.Query.DefaultVisibleColumnNames)
                {
                    GridColumn column = GridViewer.GetGridColumn(gridView, columnName);
                    if (column == null)
                    {
                        GardatraMain.Logger.Warn(string.Format("Dms Column {0} does not exsits", columnName));
                        continue;
                    }
                    // The index advances only for columns that exist, so positions stay
                    // contiguous. For example, defaults A, B, C with B missing give A position 1
                    // and C position 2.
                    column.VisibleIndex = index++;
                }
            }
            gridView.OptionsView.ShowGroupPanel = false;
        }
        internal static void OpenDocument(ISearchResultItem iSearchResultItem)
        {
            IDmsController controller = GetController();
            IDmsSearch Search = controller.GetActiveSearch();
            IDmsAddIn addin = Search as IDmsAddIn;

            // When the active search is missing or is not an IDmsAddIn, the call does nothing.
            if (addin != null)
                addin.OpenDocument(iSearchResultItem.Identifier);
        }
        internal static void ExecuteCommand(ISearchResultItem iSearchResultItem, string name)
        {
            // "OpenDoc" matches the Name of the fixed entry added in GetMenuItems. It is handled
            // here and never passed to the search's ExecuteMenuItem.
            if (name == "OpenDoc")
            {
                OpenDocument(iSearchResultItem);
                return;
            }

            IDmsController controller = GetController();
            IDmsSearch Search = controller.GetActiveSearch();
            if (Search != null)
                Search.ExecuteMenuItem(name, iSearchResultItem);
        }
        /// <summary>
        /// The menu items available for the row
        /// </summary>
        /// <returns></returns>
        internal static List<MenuItem> GetMenuItems()
        {
            List<MenuItem> items = new List<MenuItem>();
            // The fixed open-document entry always comes first, with a separator before it.
            items.Add(new MenuItem
            {
                BeginSeperator = true,
                Caption = Resources.OpenDoc,
                Image=Resources.folder_view,
                Name="OpenDoc",
                Tooltip=Resources.OpenDoc
            });

            IDmsController controller = GetController();
            IDmsSearch Search = controller.GetActiveSearch();
            
            if(Search!=null)
                items.AddRange(Search.ToolbarItems);
            return items;
        }

        internal static void AppyConextMenu(object dataRow, GridViewMenu menu)
        {
            // Rows that are not search results get no DMS entries added to the menu.
            if (!(dataRow is ISearchResultItem)) return;

            IDmsController controller = GetController();
            IDmsSearch Search = controller.GetActiveSearch();

            if (Search != null)
            {
                IEnumerable<MenuItem> dmsmenu = Search.GetContextMenu(dataRow as ISearchResultItem);
                if (dmsmenu != null)
                {
                    foreach (MenuItem mi in dmsmenu)
                    {
                        DXMenuItemEx item = new DXMenuItemEx(mi);
                        // The row is stored on the item so the click handler can read both the
                        // command name and the row back from the clicked sender.
                        item.DataRow = dataRow;
                        item.BeginGroup = mi.BeginSeperator;
                        // The handler captures the search instance that was active when the menu
                        // was built, not the one active at click time.
                        item.Click += delegate(object sender, EventArgs e)
                        {
                            if (sender is DXMenuItemEx)
                            {
                                DXMenuItemEx dxmi = (DXMenuItemEx)sender;
                                Search.ExecuteMenuItem(dxmi.MenuItem.Name, dxmi.DataRow as ISearchResultItem);
                            }
                        };
                        menu.Items.Add(item);
                    }
                }
            }
        }

        internal static string BuildDocRef(ISearchResultItem iSearchResultItem)
        {
            // A null item gives an empty reference without touching the controller.
            if (iSearchResultItem == null) return string.Empty;
            try
            {
                IDmsController controller = GetController();
                IDmsSearch Search = controller.GetActiveSearch();

                IDmsAddIn dmsAdd = (Search as IDmsAddIn);
                // For add-in name X, suffix pdf and identifier 42 the reference is X*pdf#42. If
                // the active search is not an IDmsAddIn, the resulting exception is logged and an
                // empty string is returned.
                return string.Format("{0}*{1}#{2}", dmsAdd.Name, iSearchResultItem.Suffix, iSearchResultItem.Identifier);
            }
            catch (Exception e)
            {
                GardatraMain.Logger.Error("Error building DocRef", e);
                return string.Empty;
            }
        }
    }
}
