/*
 * Commands that the header bar and callers run on the grid viewer: export, simple print,
 * report-layout printing, adding grid rows to a query, and the IDataController notifications for
 * key, filter and reset. GetHeaderDisplaySettings is called first for an item. It sets the item
 * and connection, initialises the main receiver with the item's SQL and returns the header
 * features the item supports. Layouts are saved to each view's user settings file and restored
 * from _LastLayoutFileName and _LastSubLayoutFileName, with item formatting reapplied after every
 * restore. Printer settings are looked up in the user group directory, then the system group
 * directory, then the system category directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Win32;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;

using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraNavBar;
using System.Windows.Forms;

using Gardatra.Common;
using Gardatra.Common.DocumentManagement;
using Gardatra.DataView.GroupsAndItems;
using Gardatra.DataView.Header;
using Gardatra.DataView.Helper;
using Gardatra.DataView.Properties;
using Gardatra.LayoutPrint;

namespace Gardatra.DataView
{
    public partial class GridViewer
    {
        /// <summary>
        /// Exports the content of the Gardatra grid control to a file.
        /// The method will display a standard Windows File Save As... dialog box
        /// and export the items to .XLS, .PDF, .RTF, .HTML or .TXT file depending on the choice
        /// made by the user inside the file save as dialog. 
        /// </summary>
        public void Export()
        {
            // The dialog's filter list comes from the resources. FilterIndex is 1-based, and the
            // switch below assumes the order xls, pdf, rtf, html, txt.
            saveFileDialogExport.FilterIndex = 1;
            saveFileDialogExport.RestoreDirectory = true;
            saveFileDialogExport.AddExtension = true;

            if (saveFileDialogExport.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    switch (saveFileDialogExport.FilterIndex)
                    {
                        case 1 /* xls */:
                            gridView1.ExportToXls(saveFileDialogExport.FileName);
                            break;

                        case 2 /* pdf */:
                            gridView1.ExportToPdf(saveFileDialogExport.FileName);
                            break;

                        case 3 /* rtf */:
                            gridView1.ExportToRtf(saveFileDialogExport.FileName);
                            break;

                        case 4 /* html */:
                            gridView1.ExportToHtml(saveFileDialogExport.FileName);
                            break;

                        case 5 /* txt */:
                            gridView1.ExportToText(saveFileDialogExport.FileName);
                            break;

                        // An index outside 1 to 5 returns without exporting and without the open
                        // prompt.
                        default:
                            return;
                    }


                    // After a successful export, the user may open the file; Process.Start hands
                    // it to the program associated with its extension.
                    if (XtraMessageBox.Show(Resources.OpenExport, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == System.Windows.Forms.DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start(saveFileDialogExport.FileName);
                    }
                }
                catch (Exception _Ex)
                {
                    
                    // Export and open errors are logged and shown in a message box, and the method
                    // does not rethrow.
                    GardatraMain.Logger.Error("Error during exporte", _Ex);
                    MessageBox.Show("Error during export:" + _Ex.Message);
                }
            }
        }

        /// <summary>
        /// Lets the user delete report layouts from the user and system print directories through
        /// the layout print dialog.
        /// </summary>
        private void DeleteLayout()
        {
            string userDir = _Item.GetLayoutPrintDir(true, false);
            string systemDir = _Item.GetLayoutPrintDir(true, true);

            using (Gardatra.LayoutPrint.DlgDelete _Delete = new Gardatra.LayoutPrint.DlgDelete(userDir, systemDir))
            {
                _Delete.ShowDialog(this);
            }
        }

        /// <summary>
        /// Asks for a new layout name, builds a report for it and opens it in the design preview.
        /// It returns the file name the preview ends with, or "" when the user cancels, gives no
        /// name, or the report cannot be built.
        /// </summary>
        private string NewLayout()
        {
            string _Result = "";

            string userDir = _Item.GetLayoutPrintDir(true, false);
            string systemDir = _Item.GetLayoutPrintDir(true, true);

            Gardatra.LayoutPrint.DlgAskNewName _DlgName = new Gardatra.LayoutPrint.DlgAskNewName(userDir, systemDir, false);
            if (_DlgName.ShowDialog(this) == DialogResult.OK)
            {
                _Result = _DlgName.NewFileName;
            }
            _DlgName.Dispose();

            if (!string.IsNullOrEmpty(_Result))
            {
                if (BuildNewReport(_Result))
                {
                    _Result = ShowPreview(_Result);
                }
                else
                {
                    _Result = "";
                }
            }

            return _Result;
        }

        /// <summary>
        /// Builds a new report file from gridControl1, taking orientation, margins, header and
        /// footer from the item's printer settings. For an item file name F, the lookup tries
        /// F.printer in the user group directory, then F.printer in the system group directory,
        /// then PrinterSettings.xml in the system category directory. If none exists, or loading
        /// returns null, default PrinterSettings are used.
        /// </summary>
        private bool BuildNewReport(string filename)
        {
            // Load PrinterSettings
            string _PrinterSettingsFileName = _Item.GetFileName() + ".printer";
            string _SettingsFileName = _Item.GetUserGroupDir(false) + "\\" + _PrinterSettingsFileName;

            if (!File.Exists(_SettingsFileName))
            {
                _SettingsFileName = _Item.GetSystemGroupDir() + "\\" + _PrinterSettingsFileName;
                if (!File.Exists(_SettingsFileName))
                {
                    _SettingsFileName = _Item.GetSystemCategoryDir() + "\\PrinterSettings.xml";
                    if (!File.Exists(_SettingsFileName))
                    {
                        _SettingsFileName = null;
                    }
                }
            }



            PrinterSettings _Pr = null;
            if (null != _SettingsFileName)
            {
                _Pr = GroupsAndItems.DisplayDescription.Load(_SettingsFileName, typeof(PrinterSettings)) as PrinterSettings;
            }

            if (null == _Pr)
            {
                _Pr = new PrinterSettings();
            }

            // Create parameters for Layout
            ParametersCreate _ParamC = new ParametersCreate();
            _ParamC.Landscape = _Pr.Landscape;
            _ParamC.Margins = new System.Drawing.Printing.Margins(_Pr.LeftMargin, _Pr.RightMargin, _Pr.TopMargin, _Pr.BottomMargin);
            _ParamC.Header.Font = _Pr.Header.CreateFont();
            _ParamC.Header.LeftText = _Pr.Header.LeftText;
            _ParamC.Header.MiddleText = _Pr.Header.MiddleText;
            _ParamC.Header.RightText = _Pr.Header.RightText;
            _ParamC.Footer.Font = _Pr.Footer.CreateFont();
            _ParamC.Footer.LeftText = _Pr.Footer.LeftText;
            _ParamC.Footer.MiddleText = _Pr.Footer.MiddleText;
            _ParamC.Footer.RightText = _Pr.Footer.RightText;

            LayoutPrintParams _Params = GetLayoutPrintParams();

            Gardatra.LayoutPrint.BuildNewReport _Build = new Gardatra.LayoutPrint.BuildNewReport();
            return _Build.Run(filename, gridControl1, _Params, _ParamC);
        }

        /// <summary>
        /// Opens filename in the design and preview dialog with the current grid data. It returns
        /// the file name the dialog holds when it closes, which may differ from the one passed in.
        /// </summary>
        private string ShowPreview(string filename)
        {
            LayoutPrintParams _Params = GetLayoutPrintParams();

            Gardatra.LayoutPrint.DlgDesignPreview _Dlg = new DlgDesignPreview();

            object dataSource;

            // An active grid filter is turned into SQL and the receiver builds a separate data
            // source from it; without a filter, the grid's own source is passed on.
            if (!object.ReferenceEquals(gridView1.ActiveFilterCriteria, null))
            {
                string _SqlProgram = Gardatra.Common.Utilities.FilterCriteriaToSQLConverter.GetSQLSyntax(gridView1.ActiveFilterCriteria);
                dataSource = _Receiver.CreateNewDataSource(_SqlProgram);
            }
            else
            {
                dataSource = gridControl1.DataSource;
            }

            _Dlg.Init(filename, _Item.GetLayoutPrintDir(true, false), _Item.GetLayoutPrintDir(true, true), dataSource, _Params, _Item.Format.AllowExport);
            try
            {
                _Dlg.ShowDialog(this);
            }
            catch (InvalidCastException e)
            {
                // An InvalidCastException from the dialog is logged, and the stored
                // designer-position key under HKEY_CURRENT_USER is deleted with its whole subtree.
                GardatraMain.Logger.Error(e);

                string _OldKey = @"Software\gardatra\Settings\LayoutPrint\DesignPos";
                Registry.CurrentUser.DeleteSubKeyTree(_OldKey);
            }

            filename = _Dlg.Filename;
            _Dlg.Dispose();

            return filename;
        }

        /// <summary>
        /// Macro handling for LayoutPrint
        /// </summary>
        private LayoutPrintParams GetLayoutPrintParams()
        {
            // Values for the layout print macros: the item caption, the display text of the
            // current key, both date ranges, and both date spans as text.
            return new LayoutPrintParams
            {
                DocTitle = _Item.Caption,
                Address = DataPane.GetCurrentKeyDisplay(false),
                TimeStart = _Receiver.FromDate,
                TimeEnd = _Receiver.ToDate,
                TimeVglStart = _Receiver.FromVglDate,
                TimeVglEnd = _Receiver.ToVglDate,
                TimeSpan1 = _Receiver.DateSpan.ToString(),
                TimeSpan2 = _Receiver.DateSpanCompare.ToString()
            };
        }

        #region Load GridViewer
        /// <summary>
        /// Prepares the control for item and returns the header parts it needs. Header, caption,
        /// toolbar and reset are always on; date filter, comparison filter, address scope, export,
        /// print, add-to-query and filter are added when the item and the receiver support them.
        /// </summary>
        public HeaderInfo GetHeaderDisplaySettings(Item item, ConnectionManager connectionManager)
        {
            _ConManager = connectionManager;
            // The header asks for the item's print layouts (HasPrintLayouts) before LoadLayout.
            _Item = item;
            string _SqlSelect = "";

            // Only grid items that support permissions have their SQL rewritten by the permission
            // helper.
            if (item.SupportsPermission && item.Type == Gardatra.DataView.GroupsAndItems.Item.ItemTypes.Grid)
            {
                _SqlSelect = _PermissionHelper.ConvertSQL(item.SqlSelect);
            }
            else
            {
                _SqlSelect = item.SqlSelect;
            }

            // When Format is null, the receiver keeps the SQL parse provider settings it already
            // had.
            if (item.Format != null)
            {
                _Receiver.SQLParseEventsProviderAssembly = item.Format.SQLParseEventsProviderAssembly;
                _Receiver.SQLParseEventsProviderClass = item.Format.SQLParseEventsProviderClass;
                _Receiver.SQLParseEventsProviderLocation = item.Format.SQLParseEventsProviderLocation;
            }

            _Receiver.CurrentItemName = item.Name;
            // The receiver is initialised after the parse provider settings are assigned, and
            // before its PeriodSupported, RelationPeriodSupported, SupportScope and
            // FilterTableName values are read below.
            _Receiver.Init(connectionManager, _SqlSelect, true);

            HeaderInfo _hi = HeaderInfo.Header | HeaderInfo.Caption | HeaderInfo.Toolbar | HeaderInfo.Reset;

            if (item.DmsSearchItem != null)
            {
                // A DMS search turns on the date filter and address scope according to its search
                // options. The receiver checks below may set the same bits again, which leaves the
                // combined value unchanged.
                if ((item.DmsSearchItem.Options & SearchOptions.UseDates) == SearchOptions.UseDates)
                {
                    _hi |= HeaderInfo.DateTimeFilter;
                }

                if ((item.DmsSearchItem.Options & SearchOptions.UseSearchScope) == SearchOptions.UseSearchScope)
                {
                    _hi |= HeaderInfo.AddressScope;
                }
            }

            if (_Receiver.PeriodSupported)
            {
                _hi |= HeaderInfo.DateTimeFilter;
            }

            if (_Receiver.RelationPeriodSupported)
            {
                _hi |= HeaderInfo.DateTimeFilterCompare;
            }

            if (_Receiver.SupportScope)
            {
                _hi |= HeaderInfo.AddressScope;
            }

            if (item.Format.AllowExport)
            {
                _hi |= HeaderInfo.Export;
            }

            // Allowing print enables both the simple print button and the layout print button.
            if (item.Format.AllowPrint)
            {
                _hi |= HeaderInfo.Print;
                _hi |= HeaderInfo.PrintLayout;
            }

            // The add-to-query button needs a double-click table whose upper-cased name contains
            // "ADDRESSES", plus an id column. A table named ",addresses" qualifies; a missing id
            // column does not.
            if (!string.IsNullOrEmpty(item.Format.DoubleClickTableName) && item.Format.DoubleClickTableName.ToUpper().Contains("ADDRESSES")
                && !string.IsNullOrEmpty(item.Format.DoubleClickIdColumnName))
            {
                _hi |= HeaderInfo.AddToQuery;
            }

            if (!string.IsNullOrEmpty(_Receiver.FilterTableName))
            {
                _hi |= HeaderInfo.Filter;
            }

            return _hi;
        }

        public string GetFilterTableName()
        {
            return _Receiver.FilterTableName;
        }

        #region IDataController Members
        /// <summary>
        /// Shows or hides the whole control.
        /// </summary>
        public void Show(bool Enable)
        {
            this.Visible = Enable;
        }

        /// <summary>
        /// Rebinds the main grid only when the key actually changes; the comparison is
        /// case-sensitive, so "A1" and "a1" count as different keys. With forceFillTable false,
        /// OnBindData queries again only when the receiver reports KeyChangeEventNeeded or has not
        /// been filled yet.
        /// </summary>
        public void OnKeyChanged(string key)
        {
            try
            {
                if (null == _Receiver || string.Compare(_Receiver.Key, key, false) == 0)
                    return;

                _Receiver.Key = key;
                OnBindData(false, false);

                if (_Item != null)
                {
                    string _SubLayoutName = _Item.GetSubSettingsFileName(false);
                    string _LayoutName = _Item.GetSettingsFileName(false);

                    // After binding, both views are restored from the user layout file names, and
                    // the sub panel is shown only when the item has a SubKey.
                    RestoreLayoutView1(_LayoutName);
                    RestoreLayoutView2(_SubLayoutName);
                    splitContainerGrids.PanelVisibility = string.IsNullOrEmpty(_Item.SubKey) ? DevExpress.XtraEditors.SplitPanelVisibility.Panel1 : DevExpress.XtraEditors.SplitPanelVisibility.Both;
                }
            }
            finally
            {
                // The loading flag is cleared on every exit from this method.
                _LoadLayoutRunning = false;
            }
        }

        /// <summary>
        /// The new filter reaches the receiver at once, but during a load the method stops there.
        /// Otherwise the current layout is saved first, so the rebind can restore it.
        /// </summary>
        public void FilterChanged(Filter newFilter)
        {
            _Receiver.ApplyFilter(newFilter);

            if (_LoadLayoutRunning)
                return;

            SaveLayout();
            _LastLayoutFileName = _Item.GetSettingsFileName(false);
            _LastSubLayoutFileName = _Item.GetSubSettingsFileName(false);

            // A grid with no rows is rebound with its source and columns cleared and then restored
            // from the user settings file, while a grid with rows keeps its columns. For example,
            // RowCount 0 passes clearDataSource true.
            bool _Empty = (0 == gridView1.RowCount);
            string _NewResetFile = _Empty ? _Item.GetSettingsFileName(false) : string.Empty;

            OnBindData(true, _Empty);

            if (_Empty)
                RestoreLayoutView1(_NewResetFile);
        }

        /// <summary>
        /// Restores the system layout. Without a system layout file, the grid is simply refetched
        /// and reformatted; with one, the layout is read and the customization flags are reset from
        /// the item file on disk.
        /// </summary>
        public void ResetSettings()
        {
            if (string.IsNullOrEmpty(_SystemSettingsFileName))
            {
                _LastLayoutFileName = _LastSubLayoutFileName = string.Empty;
                _Receiver.FillTableWasCalled = false;
                OnBindData();
            }
            else
            {
                _LastLayoutFileName = _LastSubLayoutFileName = string.Empty;
                RestoreLayoutView1(_SystemSettingsFileName);

                if (_Item != null && File.Exists(_Item._FileName))
                {
                    // The flags come from the item as stored in its file, not from the Item object
                    // held in memory.
                    Item storedItem = Item.Load(_Item._FileName);
                    if (storedItem != null)
                    {
                        //reset right clicks
                        gridView1.OptionsCustomization.AllowSort = (storedItem.Format.DisabledFeatures & FormatInfo.DisabledFeature.Sorting) == 0;
                        gridView1.OptionsCustomization.AllowColumnMoving = (storedItem.Format.DisabledFeatures & FormatInfo.DisabledFeature.ColumnMove) == 0;
                        gridView1.OptionsCustomization.AllowColumnResizing = (storedItem.Format.DisabledFeatures & FormatInfo.DisabledFeature.ColumnResize) == 0;
                        gridView1.OptionsCustomization.AllowFilter = (storedItem.Format.DisabledFeatures & FormatInfo.DisabledFeature.Filter) == 0;
                        gridView1.OptionsCustomization.AllowGroup = (storedItem.Format.DisabledFeatures & FormatInfo.DisabledFeature.Grouping) == 0;
                    }
                }
                else
                {
                    // Without a stored item file, the data are refetched and rebound instead.
                    _Receiver.FillTableWasCalled = false;
                    OnBindData();
                }
            }

            // Both branches end by applying the system sub layout and writing the result to the
            // user layout files.
            RestoreLayoutView2(_SubSystemSettingsFileName);
            SaveLayout();
        }

        /// <summary>
        /// Forces a new query: clearing FillTableWasCalled makes OnBindData fill again. The layout
        /// is saved before and restored afterwards, so the reload keeps the user's column setup.
        /// </summary>
        public void ReloadData()
        {
            _Receiver.FillTableWasCalled = false;
            SaveLayout();
            _LastLayoutFileName = _Item.GetSettingsFileName(false);
            _LastSubLayoutFileName = _Item.GetSubSettingsFileName(false);

            OnBindData();
            RefreshAllLayouts();
        }

        public void LayoutPrintDelete()
        {
            DeleteLayout();
        }

        /// <summary>
        /// Prints with a report layout. The given path counts only if it names a .repx file in the
        /// user or system print directory, compared case-insensitively after backslashes are turned
        /// into the platform separator. Anything else, including null, starts the new-layout flow
        /// instead.
        /// </summary>
        public void LayoutPrint(string layout)
        {
            var _Security = GardatraMain.Container.ResolveType<Common.Permissions.Interfaces.IPermissionController>();
            _Security.HasPermission(Common.Permissions.Interfaces.SysPermission.SideClicks, 4);

            string userDir = _Item.GetLayoutPrintDir(true, false);
            string systemDir = _Item.GetLayoutPrintDir(true, true);

            var userDirectory = new DirectoryInfo(userDir);
            var systemDirectory = new DirectoryInfo(systemDir);
            var _FileList     = new List<FileInfo>(userDirectory.GetFiles("*.repx"));
            _FileList.AddRange(systemDirectory.GetFiles("*.repx"));
            bool _ExistLayout = _FileList.Exists(file => String.Compare(file.FullName, (layout ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar), true) == 0);

            if (!_ExistLayout)
                layout = null;

            string _FileName = layout;

            if (string.IsNullOrEmpty(layout))
            {
                _FileName = NewLayout();
            }
            else
            {
                // A listed layout whose file no longer exists produces an error message, and its
                // name is still stored as the default below.
                if (File.Exists(layout))
                {
                    _FileName = ShowPreview(layout);
                }
                else
                {
                    XtraMessageBox.Show(string.Format(Resources.ERROR_File_Not_found, layout), Resources.LayoutPrintTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The layout the user ended with becomes the default; after a cancelled new layout
            // this is "".
            SaveDefaultPrintLayout(_FileName);
        }

        /// <summary>
        /// Replaces DefaultLayout.txt in the user print directory with one line holding
        /// defaultLayoutName; a null name writes an empty line. Errors are logged and not passed
        /// on.
        /// </summary>
        private void SaveDefaultPrintLayout(string defaultLayoutName)
        {
            try
            {
                string defaultLayoutFile = _Item.GetLayoutPrintDir(true, false);
                defaultLayoutFile += @"\DefaultLayout.txt";

                if (File.Exists(defaultLayoutFile))
                {
                    File.Delete(defaultLayoutFile);
                }

                if (!string.IsNullOrEmpty(defaultLayoutFile))
                {
                    var _FileWriter = File.CreateText(defaultLayoutFile);
                    _FileWriter.WriteLine(defaultLayoutName);
                    _FileWriter.Close();
                    _FileWriter.Dispose();
                }
            }
            catch (Exception e)
            {
                GardatraMain.Logger.Error(this, e);
            }
        }

        public void ChartFormat()
        {
        }

        /// <summary>
        /// Prints gridControl1 through the printer settings preview, using the same three-place
        /// settings lookup as BuildNewReport. Settings changed in the preview are saved as
        /// F.printer in the user group directory, even when they were read from a system file.
        /// </summary>
        public void SimplePrint()
        {
            // Load PrinterSettings
            string _PrinterSettingsFileName = _Item.GetFileName() + ".printer";
            string _SettingsFileName = string.Format(@"{0}\{1}", _Item.GetUserGroupDir(false), _PrinterSettingsFileName);

            if (!File.Exists(_SettingsFileName))
            {
                _SettingsFileName = _Item.GetSystemGroupDir() + "\\" + _PrinterSettingsFileName;
                if (!File.Exists(_SettingsFileName))
                {
                    _SettingsFileName = _Item.GetSystemCategoryDir() + "\\PrinterSettings.xml";
                    if (!File.Exists(_SettingsFileName))
                    {
                        _SettingsFileName = null;
                    }
                }
            }

            PrinterSettings _Pr = null;
            if (null != _SettingsFileName)
            {
                _Pr = GroupsAndItems.DisplayDescription.Load(_SettingsFileName, typeof(PrinterSettings)) as PrinterSettings;
            }

            if (null == _Pr)
            {
                _Pr = new PrinterSettings();
            }

            _Pr.ShowPreview(gridControl1, _Item.Caption, DataPane.GetCurrentKeyDisplay(false), _Receiver.DateSpan, _Receiver.DateSpanCompare);

            if (_Pr.HasChanged())
            {
                _PrinterSettingsFileName = _Item.GetFileName() + ".printer";
                _SettingsFileName = string.Format(@"{0}\{1}", _Item.GetUserGroupDir(true), _PrinterSettingsFileName);

                GroupsAndItems.DisplayDescription.Save(_SettingsFileName, typeof(PrinterSettings), _Pr);
            }
        }

        /// <summary>
        /// Passes the grid's records to the receiver's query. The loading flag is raised meanwhile
        /// so focus changes are ignored, and it is cleared at the end, since errors are caught and
        /// logged.
        /// </summary>
        public void AddToQuery()
        {
            _LoadLayoutRunning = true;

            try
            {
                if (_ConManager.Key != "ID" && string.Compare(_Item.Format.DoubleClickTableName, ",ADDRESSES") == 0)
                {
                    // For the ",ADDRESSES" table on a connection key other than "ID", the id
                    // column value of each row counted in DataRowCount is collected, skipping
                    // nulls.
                    List<object> _AddressIdElements = new List<object>();

                    for (int i = 0; i < gridView1.DataRowCount; i++)
                    {
                        GridColumn _Column = gridView1.Columns.ColumnByFieldName(_Item.Format.DoubleClickIdColumnName);
                        if (null != _Column)
                        {
                            object _Value = gridView1.GetRowCellValue(i, _Column);
                            if (null != _Value)
                            {
                                _AddressIdElements.Add(_Value);
                            }
                        }
                    }

                    _Receiver.ExecuteQuerySql(_AddressIdElements);
                }
                else
                {
                    // Otherwise the receiver gets the id column name and the active grid filter as
                    // SQL, or "" when no filter is set.
                    string _SqlProgram = "";

                    if (!object.ReferenceEquals(gridView1.ActiveFilterCriteria, null))
                    {
                        _SqlProgram = Gardatra.Common.Utilities.FilterCriteriaToSQLConverter.GetSQLSyntax(gridView1.ActiveFilterCriteria);
                    }

                    _Receiver.ExecuteQuerySql(_Item.Format.DoubleClickIdColumnName, _SqlProgram);
                }
            }
            catch (Exception _ex)
            {
                GardatraMain.Logger.Error(this, _ex);
            }

            _LoadLayoutRunning = false;
        }

        #region Layout
        /// <summary>
        /// Writes each view's layout to its user settings file. The sub view is saved only when the
        /// item has a SubKey, and a view without a data source is not saved.
        /// </summary>
        public void SaveLayout()
        {
            if (_Item == null)
                return;

            string _LayoutName = _Item.GetSettingsFileName(true);

            string _SubLayoutName = null;
            if (!string.IsNullOrEmpty(_Item.SubKey))
                _SubLayoutName = _Item.GetSubSettingsFileName(true);

            if (!string.IsNullOrEmpty(_LayoutName) && null != gridView1.DataSource)
            {
                gridView1.SaveLayoutToXml(_LayoutName);
            }

            if (!string.IsNullOrEmpty(_SubLayoutName) && null != gridView2.DataSource)
            {
                gridView2.SaveLayoutToXml(_SubLayoutName);
            }
        }

        /// <summary>
        /// Saves only the sub layout, and only when the sub grid shows rows, so an empty sub grid
        /// does not overwrite a stored layout.
        /// </summary>
        public void SaveSubLayout()
        {
            if (_Item == null)
                return;

            string _SubLayoutName = null;
            if (!string.IsNullOrEmpty(_Item.SubKey))
                _SubLayoutName = _Item.GetSubSettingsFileName(true);

            if (!string.IsNullOrEmpty(_SubLayoutName) && gridView2.RowCount > 0)
            {
                gridView2.SaveLayoutToXml(_SubLayoutName);
            }
        }

        /// <summary>
        /// Reapplies the last used sub layout; with an empty name, only formatting is reapplied.
        /// </summary>
        public void RefreshSubLayout()
        {
            if (_Item != null)
            {
                RestoreLayoutView2(_LastSubLayoutFileName);
            }
        }

        public void RefreshLayout()
        {
            if (_Item != null)
            {
                RestoreLayoutView1(_LastLayoutFileName);
            }
        }

        public void RefreshAllLayouts()
        {
            RefreshLayout();
            RefreshSubLayout();
        }

        /// <summary>
        /// Reads a layout file into gridView1 and lays item formatting on top, and the file name
        /// becomes _LastLayoutFileName. Group summaries are cleared first because
        /// ApplyFormatStrings adds them again from the item format.
        /// </summary>
        private void RestoreLayoutView1(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                this.gridControl1.BeginUpdate();
                this.gridView1.GroupSummary.Clear();

                _LastLayoutFileName = fileName;

                this.gridControl1.SuspendLayout();
                // Formatting comes after the restore, so captions, formats and summaries from the
                // item override those stored in the layout file.
                this.gridView1.RestoreLayoutFromXml(fileName);
                ApplyFormatStrings(true, gridView1);
                ApplyGardatraSettings(gridView1);
                ApplyFormatSettings(gridView1);
                this.gridControl1.ResumeLayout();

                this.gridControl1.EndUpdate();
                gridControl1.Invalidate();
            }
            else
            {
                // Without a file, only formatting is applied to the current columns; DMS sources
                // are also made read-only and get the DMS helper's column settings. This branch
                // reads _Item, so an item must be set.
                this.gridView1.GroupSummary.Clear();
                ApplyFormatStrings(true, gridView1);
                ApplyGardatraSettings(gridView1);
                ApplyFormatSettings(gridView1);

                if(null != _Item.DmsSearchItem  &&
                   gridControl1.DataSource is Helper.DmsDataSource)
                {
                    ApplyGardatraSettings(gridView1);
                    ApplyFormatSettings(gridView1);
                    gridView1.OptionsBehavior.Editable = false;
                    DmsHelper.ApplyColumnSettings(gridView1, gridControl1.DataSource as Helper.DmsDataSource);
                }
            }
        }

        /// <summary>
        /// Runs the same steps as RestoreLayoutView1 for the sub view, without the DMS column
        /// handling.
        /// </summary>
        private void RestoreLayoutView2(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {

                this.gridControl2.BeginUpdate();
                this.gridView2.GroupSummary.Clear();

                _LastSubLayoutFileName = fileName;

                this.gridControl2.SuspendLayout();
                this.gridView2.RestoreLayoutFromXml(fileName);
                ApplyFormatStrings(true, gridView2);
                ApplyGardatraSettings(gridView2);
                ApplyFormatSettings(gridView2);
                this.gridControl2.ResumeLayout();

                this.gridControl2.EndUpdate();
                this.gridControl2.Invalidate();
            }
            else
            {
                this.gridView2.GroupSummary.Clear();
                ApplyFormatStrings(true, gridView2);
                ApplyGardatraSettings(gridView2);
                ApplyFormatSettings(gridView2);
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
