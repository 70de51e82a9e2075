/*
 * Shows statistics for a chosen category: a navigation bar of groups and items on the left, and on
 * the right a grid, chart or query view under a header bar. CreateComponent restores a category
 * directory name, which is either a NavPane subdirectory or one of the markers $ERP$ and $DMS$.
 * CreateCurrentCategory turns that name into a Category, opens a connection through
 * InitDataSource, and builds nav-bar groups from the item XML files in each subdirectory.
 * Selecting a link runs OnControllerChange, which saves the old viewer's layout and swaps in the
 * matching viewer, and then OnLayoutChanged, which sets up the header and loads the layout with
 * the current address key. Group collapse state, the selected item and the splitter position are
 * written to files and settings on form closing or splitter moves, and read back when the groups
 * are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gardatra.APUtil;
using Gardatra.ErpConnectBL.Configuration;
using DevExpress.UserSkins;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraNavBar;
using Gardatra.Common;
using Gardatra.DataView.GroupsAndItems;
using log4net;

namespace Gardatra.DataView
{
    /// <summary>
    /// Exposed to COM under the ProgId and Guid given here so a COM host can create it by name. It
    /// derives from the DevExpress XtraUserControl and implements APControlsLib.IVcUserSettings.
    /// Its configuration arrives as an MSXML node in CreateComponent and is written back through
    /// SerializeComponent.
    /// </summary>
    [System.Runtime.InteropServices.ProgId("DataView12.DataPane")]
    [System.Runtime.InteropServices.Guid("988EC00C-DF98-4b4f-81E8-D50EFFF12BDF")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class DataPane : DevExpress.XtraEditors.XtraUserControl, APControlsLib.IVcUserSettings
    {
        /// <summary>
        /// log4net logger for this type. Only the wizard path in CreateOrChangeStatistic writes to
        /// it; the other methods log through the application's shared logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The two XML names carry a leading backslash because they are appended to directory
        /// paths. Collapsed.txt has none and is appended as is to the result of
        /// GetSettingSettingsDir.
        /// </summary>
        private const string STR_Collapsedtxt = "Collapsed.txt";
        private const string STR_SelectedItemxml = "\\SelectedItem.xml";
        private const string STR_Descriptionxml = "\\Description.xml";

        #region Instanz-Variablen
        /// <summary>
        /// Set once a link matching a saved or requested item is selected. If it is still false
        /// after the groups are built, the first link of the first group is selected instead.
        /// </summary>
        private bool _LinkFound;
        /// <summary>
        /// Mirrors EditMode. While it is true the pane shows the category chooser rather than
        /// statistics, and AdressID ignores new keys.
        /// </summary>
        private bool _DesignMode;
        /// <summary>
        /// Reported through ConfigModified. Set when the user picks a category or confirms the
        /// statistic options; cleared by SerializeComponent and DisplayCategoryChooser.
        /// </summary>
        private bool _HasChanged;
        /// <summary>
        /// Current record of the address table. UpdateKey fetches it lazily and
        /// ParentForm_FormClosing releases it, so the next key change fetches a fresh one.
        /// </summary>
        private APDatabaseManagerModuleLib.IAPSingleRecord _SingleRecord;
        private IDataController _CurrentController;
        private string _CategoryDirName = "";
        /// <summary>
        /// Static, so every DataPane instance shares the QueryInfo built by the most recent
        /// CreateByCategory or CreateCurrentCategory call.
        /// </summary>
        private static QueryInfo _QueryInfo;
        private ConnectionManager _CurrentConnectionManager;
        private bool _IsBindingToErp;
        /// <summary>
        /// Item under the last right-click in the nav bar, read by the Change and Delete popup
        /// entries. Every mouse click on the nav bar first resets it to null.
        /// </summary>
        private GroupsAndItems.Item ItemSelected;
        private GroupsAndItems.Item _CurrentItem;
        private string _CurrentKey;
        /// <summary>
        /// Database type of the loaded category, set in InitDataSource. It decides export rights,
        /// right-click menus, statistic visibility, signature checks and MarkLastCreatedStatistic.
        /// </summary>
        private Gardatra.DataView.GroupsAndItems.Category.ExternalDatabaseType _CategoryDBType;
        /// <summary>
        /// The four permission flags are filled once by SetPermissions when the control loads.
        /// </summary>
        private bool _CanDeleteStatistics;
        private bool _CanChangeStatistics;
        private bool _CanCreateStatistics;
        private bool _UserCanSeeStatistics;
        /// <summary>
        /// Maps a category directory name to the statistic paths chosen in the options dialog, each
        /// path cut so it starts at that name. When _ShowOnlySelectedStatistics is on,
        /// ReadItemsForGroup uses the list as a whitelist.
        /// </summary>
        private Dictionary<string, List<string>> _SelectedStatisticItems = new Dictionary<string, List<string>>();
        private bool _ShowOnlySelectedStatistics;
        /// <summary>
        /// The item last handed to OnControllerChange by AdressID. A new key triggers a viewer
        /// switch only when the current item differs from it.
        /// </summary>
        private GroupsAndItems.Item _ItemBefore;
        /// <summary>
        /// Remembers that the document preview was showing when the pane left $DMS$, so
        /// OnLayoutChanged can turn the preview back on when the pane returns.
        /// </summary>
        private bool _DmsPreviewHidden;
        #endregion

        #region Properties 
        /// <summary>
        /// Visibility of the link that starts the statistic wizard. The panelHyperlink around it is
        /// shown or hidden separately by InitDataSource.
        /// </summary>
        public bool ShowStatistics
        {
            get { return this.hyperLinkEdit1.Visible; }
            set { this.hyperLinkEdit1.Visible = value; }
        }


        public IDataController CurrentController
        {
            get { return _CurrentController; }
        }

        public static QueryInfo QueryInfo
        {
            get { return DataPane._QueryInfo; }
        }

        public string CategoryDirName
        {
            get { return _CategoryDirName; }
            set { _CategoryDirName = value; }
        }

        /// <summary>
        /// The handler is removed before anything else, so setting true twice never subscribes
        /// twice. Setting false detaches the handler but leaves _CategoryDirName as it was.
        /// </summary>
        public bool IsBindingToErp
        {
            get { return _IsBindingToErp; }
            set
            {
                Main.ChangedEvent -= OnErpChanged;
                _IsBindingToErp = value;
                if (_IsBindingToErp)
                {
                    _CategoryDirName = "$ERP$";
                    Main.ChangedEvent += OnErpChanged;
                }
            }
        }

        public bool DmsBoundUserControl { get; set; }

        public ConnectionManager CurrentConnectionManager
        {
            get { return _CurrentConnectionManager; }
        }

        public GroupsAndItems.Item CurrentItem
        {
            get { return _CurrentItem; }
        }

        /// <summary>
        /// The value passed in only triggers a refresh; it is never stored. Null, -1 as int or
        /// text, and text that is not an integer are ignored: 42 or "42" proceeds, while "-1" or
        /// "abc" returns. The key actually used is read from the current address record by
        /// UpdateKey.
        /// </summary>
        public object AdressID
        {
            get
            {
                return _CurrentKey;
            }
            set
            {
                if (value == null)
                    return;

                // No viewer is refreshed in design mode, where EditMode has put the category
                // chooser on screen.
                if (_DesignMode)
                    return;

                if (value is int && (int)value == -1)
                    return;

                if (value is string)
                {
                    var result = -1;
                    if (!int.TryParse(value as string, out result))
                        return;

                    if (result == -1)
                        return;
                }

                UpdateKey();

                // If the current item differs from the one used at the previous key change, the
                // viewer is switched and its layout reloaded. OnLayoutChanged hands _CurrentKey to
                // LoadLayout, so no separate OnKeyChanged call is needed on this path.
                if (_CurrentItem != null && _ItemBefore != _CurrentItem)
                {
                    OnControllerChange(_CurrentItem);
                    OnLayoutChanged();
                    _ItemBefore = _CurrentItem;
                    return;
                }
                // With no viewer chosen yet, the selected nav-bar link supplies the item. If there
                // is no such link, the key is only stored.
                if (_CurrentController == null)
                {
                    if (navBarControl1.SelectedLink != null && navBarControl1.SelectedLink.Item != null)
                    {
                        var item = navBarControl1.SelectedLink.Item.Tag as GroupsAndItems.Item;
                        if (item != null)
                        {
                            OnControllerChange(item);
                            OnLayoutChanged();
                            _ItemBefore = _CurrentItem;
                        }
                    }
                }
                else
                {
                    // Otherwise the viewer keeps its item: its layout is saved first, then the
                    // header is told the address changed, then the viewer receives the new key.
                    _CurrentController.SaveLayout();
                    ucHeader1.AddressHasChanged();
                    _CurrentController.OnKeyChanged(_CurrentKey);
                }
            }
        }
        #endregion

        #region Ctor

        /// <summary>
        /// Assigns through the property, so true also sets the $ERP$ directory name and subscribes
        /// to ERP change events.
        /// </summary>
        public DataPane(bool isBindToErp)
            : this()
        {
            this.IsBindingToErp = isBindToErp;
        }
        /// <summary>
        /// BonusSkins.Register makes the DevExpress bonus skins available to this control and its
        /// children.
        /// </summary>
        public DataPane()
        {
            InitializeComponent();
            BonusSkins.Register();
        }

        /// <summary>
        /// Reads the foreign key for the current connection from the address record. The field name
        /// is the connection manager's Key with a leading comma, so Key "ID" reads field ",ID". The
        /// record is fetched only once, while the database is open, and cached in _SingleRecord.
        /// </summary>
        public void UpdateKey()
        {
            if (_SingleRecord == null)
            {
                APDatabaseManagerModuleLib.IAPDatabaseManager mgr = APModules.GetModule(null, APModules.ModTYPE.APDatabaseManager) as APDatabaseManagerModuleLib.IAPDatabaseManager;
                if (mgr.IsDatabaseOpen())
                {
                    _SingleRecord = mgr.GetCurrentSingleRecord(mgr.GetTableIndex(",ADDRESSES"));
                    APModules.SafeReleaseObject(mgr);
                }
            }
            if (_CurrentConnectionManager != null)
            {
                var val = ((APDatabaseManagerModuleLib.IAPDataSource)_SingleRecord.DataSource).GetFieldValue("," + _CurrentConnectionManager.Key);
                OnKeyChanged(Convert.ToString(val));
            }
        }

        /// <summary>
        /// Only stores the key; the viewer is not notified here because AdressID does that itself.
        /// </summary>
        public void OnKeyChanged(string key)
        {
            if (_CurrentKey == key)
                return;

            _CurrentKey = key;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Configures the header for the current item, then loads and shows the viewer's layout. It
        /// does nothing until a viewer, an item and a connection all exist.
        /// </summary>
        private void OnLayoutChanged()
        {
            if (_CurrentController == null)
                return;
            if (_CurrentItem == null)
                return;
            if (_CurrentConnectionManager == null)
                return;


            // For categories of this database type, the Visible permission read in SetPermissions
            // is required. Without it the header is left as it was and no layout is loaded.
            if (_CategoryDBType == GroupsAndItems.Category.ExternalDatabaseType.gardatraDb && !_UserCanSeeStatistics)
                return;

            // settings is a HeaderInfo flag combination chosen by the viewer for this item and
            // connection.
            var settings = _CurrentController.GetHeaderDisplaySettings(_CurrentItem, _CurrentConnectionManager);

            // Without export permission the Export flag is cleared. Subtracting it only when the
            // bit is set keeps the other bits intact, so Export|Filter becomes Filter.
            if (!HasUserExportRight(false))
            {
                if ((settings & HeaderInfo.Export) != 0)
                    settings = settings - (int)HeaderInfo.Export;
            }

            String tableName;
            // The header receives the viewer's filter table name only when the Filter flag is
            // present; otherwise it receives an empty name.
            if ((settings & HeaderInfo.Filter) == HeaderInfo.Filter)
            {
                tableName = _CurrentController.GetFilterTableName();
            }
            else
                tableName = String.Empty;

            ucHeader1.Visible = true;

            // Outside $DMS$ the DMS buttons go before the header builds its print layout entries,
            // and a shown document preview is hidden until the pane is back in $DMS$.
            if (_CategoryDirName != "$DMS$")
            {
                bool previewShown;
                int previewSize;
                ucHeader1.AddAdditionalMenus(new List<Gardatra.Common.DocumentManagement.MenuItem>());
                gridViewer1.GetPreviewUserSettings(out previewShown, out previewSize);
                // The |= keeps an earlier true even if a later call outside $DMS$ reads false, so
                // the preview is still restored once the pane is back in $DMS$.
                _DmsPreviewHidden |= previewShown;
                gridViewer1.ShowPreview(false);
            }
            else if (_DmsPreviewHidden)
            {
                _DmsPreviewHidden = false;
                gridViewer1.ShowPreview(true);
            }

            // In $DMS$ with an application type set, the header gets the document preview button.
            // It is marked visible when the grid's stored preview setting says so.
            if (_CategoryDirName == "$DMS$" && GardatraMain.ApplicationType != APApplicationType.None)
            {
                settings |= HeaderInfo.DocumentPreview;
                bool previewVisible = false;
                int previewWidth = 0;
                gridViewer1.GetPreviewUserSettings(out previewVisible, out previewWidth);
                if (previewVisible)
                {
                    settings |= HeaderInfo.DocumentPreviewVisible;
                }
            }
            // ApplyHeaderSettings returns the header's current filter, which is passed to
            // LoadLayout so the viewer opens with the filter the header shows.
            Gardatra.DataView.Header.Filter currentFilter = ucHeader1.ApplyHeaderSettings(settings, _CurrentItem, tableName);

            // The DMS menus are added after ApplyHeaderSettings. The handler is removed before it
            // is added, so repeated layout changes leave one subscription.
            if (_CategoryDirName == "$DMS$")
            {
                ucHeader1.AddAdditionalMenus(Gardatra.DataView.Helper.DmsHelper.GetMenuItems());
                ucHeader1.CustomButtonPressed -= ucHeader1_CustomButtonPressed;
                ucHeader1.CustomButtonPressed += ucHeader1_CustomButtonPressed;
            }
            // The layout is loaded with the item, connection, current key and filter before the
            // viewer is made visible.
            _CurrentController.LoadLayout(_CurrentItem, _CurrentConnectionManager, _CurrentKey, currentFilter);
            _CurrentController.Show(true);
        }

        /// <summary>
        /// Custom header buttons only reach the grid viewer; while a chart or query view is active
        /// they are ignored.
        /// </summary>
        void ucHeader1_CustomButtonPressed(string name)
        {
            if (_CurrentController is GridViewer)
            {
                GridViewer viewer = (GridViewer)_CurrentController;
                viewer.ButtonPressed(name);
            }
        }

        /// <summary>
        /// Switches the active viewer to the one matching the item's type. The previous viewer's
        /// layout and the header settings are saved first, and the old viewer is hidden only when
        /// the viewer actually changes. The layout itself is loaded later by OnLayoutChanged. An
        /// item of any other type still becomes _CurrentItem while the viewer stays the same.
        /// </summary>
        private void OnControllerChange(GroupsAndItems.Item item)
        {
            if (item == null)
                return;
            if (_CurrentController != null)
            {
                _CurrentController.SaveLayout();
                ucHeader1.SaveSettings();
            }
            _CurrentItem = item;
            switch (_CurrentItem.Type)
            {
                case GroupsAndItems.Item.ItemTypes.Grid:
                    if (gridViewer1 != CurrentController)
                    {
                        if (_CurrentController != null)
                            _CurrentController.Show(false);
                        _CurrentController = gridViewer1;
                    }
                    break;

                case GroupsAndItems.Item.ItemTypes.Chart:
                    if (chartViewer1 != CurrentController)
                    {
                        if (_CurrentController != null)
                            _CurrentController.Show(false);
                        _CurrentController = chartViewer1;
                    }
                    break;
                case GroupsAndItems.Item.ItemTypes.SimpleQuery:
                    if (QueryStartView1 != CurrentController)
                    {
                        if (_CurrentController != null)
                            _CurrentController.Show(false);
                        _CurrentController = QueryStartView1;
                    }
                    break;
            }
        }
        #endregion


        #region IVcUserSettings Members
        /// <summary>
        /// Legt den Entwurfsmodus für die Statistiken fest
        /// </summary>
        public bool EditMode
        {
            get { return _DesignMode; }
            // btnCreateView is updated before the equality check, so it follows every assignment.
            // The chooser is shown only when switching into design mode; leaving design mode
            // redraws nothing here.
            set
            {
                btnCreateView.Visible = !value;
                if (_DesignMode == value)
                    return;
                _DesignMode = value;
                if (_DesignMode)
                    DisplayCategoryChooser();
            }
        }

        /// <summary>
        /// True after a change in the chooser or the options dialog, until the next
        /// SerializeComponent or DisplayCategoryChooser call.
        /// </summary>
        public bool ConfigModified
        {
            get { return _HasChanged; }
        }

        /// <summary>
        /// Liefert die Instanz der DataPane auf der der Control liegt
        /// </summary>
        /// <param name="childControl"></param>
        /// <returns></returns>
        public static DataPane GetInstanceFromControl(Control childControl)
        {
            // The walk begins at the parent, so a DataPane passed in itself is not returned. It
            // stops at the first DataPane ancestor and returns null when the parent chain ends.
            Control ctl = childControl.Parent;
            while (!(ctl is DataPane))
                if (ctl == null)
                    return null;
                else
                    ctl = ctl.Parent;
            return ctl as DataPane;
        }

        /// <summary>
        /// Liefert die Aktuelle Adresse als string
        /// </summary>
        /// <param name="replaceCRLF"></param>
        /// <returns></returns>
        public static string GetCurrentKeyDisplay(bool replaceCRLF)
        {
            // The database manager and record are released in the finally block whether the
            // address text was built or not.
            APDatabaseManagerModuleLib.IAPDatabaseManager mgr = null;
            APDatabaseManagerModuleLib.IAPSingleRecord sr = null;

            try
            {
                mgr = APModules.GetModule(null, APModules.ModTYPE.APDatabaseManager) as APDatabaseManagerModuleLib.IAPDatabaseManager;
                sr = mgr.GetCurrentSingleRecordByName(",ADDRESSES");
                string text = mgr.ExtractAddressString(sr);
                // With replaceCRLF, line breaks become ", " and leading or trailing commas and
                // spaces are trimmed: "Name\r\nStreet\r\n" becomes "Name, Street, " and then
                // "Name, Street".
                if (replaceCRLF)
                {
                    text = text.Replace(Environment.NewLine, ", ");
                    text = text.Trim(", ".ToCharArray());
                }

                return text;
            }
            catch (Exception)
            {
                // Any exception yields an empty string rather than propagating to the caller.
                return "";
            }
            finally
            {
                if (sr != null)
                    APModules.SafeReleaseObject(sr);
                if (mgr != null)
                    APModules.SafeReleaseObject(mgr);
            }
        }

        /// <summary>
        /// Prüft ob der Benutzer den Export-Knopf sehen darf
        /// </summary>
        /// <returns>true oder false je nach Benutzerrecht</returns>
        public bool HasUserExportRight(bool showMessage)
        {
            // Only categories of this database type are subject to the export permission; every
            // other type always returns true without asking the database.
            if (_CategoryDBType != GroupsAndItems.Category.ExternalDatabaseType.gardatraDb)
                return true;

            APDatabaseManagerModuleLib.IAPDatabaseManager mgr = null;
            APDatabaseLib.IAPDatabaseEngine eng = null;
            try
            {
                mgr = APModules.GetModule(null, APModules.ModTYPE.APDatabaseManager) as APDatabaseManagerModuleLib.IAPDatabaseManager;
                eng = mgr.GetDatabaseEngine();
                bool permission = false;
                // The permission comes back through the ref parameter, which starts as false.
                eng.DatabaseSecurity.TestUserPermission(APDatabaseLib.APPermissionTypes.adpExportRecords, ref permission);
                if (!permission)
                {
                    if (showMessage)
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(
                           DataView.Properties.Resources.NoRightsToExport,
                          ProductName,
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Asterisk);
                    }
                    return false;
                }
                else
                    return true;
            }
            catch
            {
                // If the permission check throws, export is allowed and no message is shown.
                return true;
            }
            finally
            {
                if (mgr != null)
                    APModules.SafeReleaseObject(mgr);
                if (eng != null)
                    APModules.SafeReleaseObject(eng);
            }
        }

        /// <summary>
        /// Creates a fresh ConnectionManager for the category's date format and opens the
        /// connection that matches its database type. It returns true when that connection
        /// succeeds, or at once for the types whose create call returns nothing. In every other
        /// case, including exceptions, _CurrentConnectionManager ends up null so later steps see no
        /// connection.
        /// </summary>
        internal bool InitDataSource(Category cat)
        {
            try
            {
                // The statistic link panel is hidden first; only the branch for the database type
                // below can show it again.
                panelHyperlink.Visible = false;
                
                _CurrentConnectionManager = new ConnectionManager(cat.DateFormat);
                _CategoryDBType = cat.DatabaseType;
                if (cat.DatabaseType == GroupsAndItems.Category.ExternalDatabaseType.Wawi)
                {
                    // For Wawi, the connection call returns a program name. It must equal the
                    // category's WawiProgrammName, compared ignoring case.
                    if (string.Compare(
                        _CurrentConnectionManager.CreateWawiConnection(cat.TimeOut),
                        cat.WawiProgrammName, true) == 0)
                        return true;
                }
                else if (cat.DatabaseType == GroupsAndItems.Category.ExternalDatabaseType.OleDb)
                {


                    if (_CurrentConnectionManager.CreateOleDbConnection(
                        cat.ConnectionString,
                        cat.AddressForeignKeyFieldName,
                        cat.TimeOut)
                        )
                        return true;
                }
                else if (cat.DatabaseType == GroupsAndItems.Category.ExternalDatabaseType.SqlServer)
                {
                    if (_CurrentConnectionManager.CreateSqlServerConnection(
                        cat.ConnectionString,
                        cat.AddressForeignKeyFieldName,
                        cat.TimeOut)
                        )
                        return true;
                    
                }
                else if (cat.DatabaseType == GroupsAndItems.Category.ExternalDatabaseType.gardatraDb)
                {
                    APSecurityManagerModuleLib.IAPSecurityManager securityMgr =
                        Gardatra.APUtil.APModules.GetModule(null, Gardatra.APUtil.APModules.ModTYPE.APSecurityManager)
                        as APSecurityManagerModuleLib.IAPSecurityManager;

                    APSecurityManagerModuleLib.IAPSystemInfo info = securityMgr.SystemInfo;

                    // The link panel is shown only when the system reports no custom application
                    // type.
                    panelHyperlink.Visible = (info.CustomType == APSecurityManagerModuleLib.APCustomApplication.None) ;
                    APModules.SafeReleaseObject(info);
                    APModules.SafeReleaseObject(securityMgr);

                    _CurrentConnectionManager.CreateGardatraConnection(cat.AddressForeignKeyFieldName, cat.TimeOut);
                    return true;
                }
                else if (cat.DatabaseType == GroupsAndItems.Category.ExternalDatabaseType.Erp)
                {
                    // ERP needs an active session and DMS needs an application type other than
                    // None; otherwise control falls through to the failure path below.
                    if (Main.CurrentSession != null)
                    {
                        _CurrentConnectionManager.CreateErpSession();
                        return true;
                    }
                }
                else if (cat.DatabaseType == GroupsAndItems.Category.ExternalDatabaseType.Dms)
                {
                    if (GardatraMain.ApplicationType != APApplicationType.None)
                    {
                        _CurrentConnectionManager.CreateDmsSession();
                        return true;
                    }
                }
                else if (cat.DatabaseType == GroupsAndItems.Category.ExternalDatabaseType.ExternalDataSource)
                {
                    _CurrentConnectionManager.CreateExternalDataSource();
                    return true;
                }

                // Reached for an unlisted database type or a connection that did not succeed.
                _CurrentConnectionManager = null;
                return false;
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Error("InitDataSource()", ex);
                _CurrentConnectionManager = null;
                return false;
            }
        }

        /// <summary>
        /// Hooks Closing on the parent form to ParentForm_FormClosing, which persists layout, group
        /// states and the selected item. Nothing is hooked when the control has no parent form yet.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (ParentForm != null)
                ParentForm.Closing += ParentForm_FormClosing;
        }

        /// <summary>
        /// Erzeugt die Oberfläche für das selektierte Datenmodul
        /// </summary>
        /// <param name="cat">Kategorie mit den Zugriffsdaten</param>
        /// <returns></returns>
        public bool CreateByCategory(Category cat)
        {
            // TimeSpanMode is set through the type, so it applies beyond this pane; it is set
            // before the data source for the category is opened. Unlike CreateCurrentCategory,
            // this path builds no nav-bar groups.
            TimeIntervalTypes.TimeSpanMode = cat.DateSpanMode;

            if (!InitDataSource(cat))
            {
                return false;
            }
            splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Both;
            LoadLayout();
            // QueryInfo is rebuilt from the new connection's key and published through the static
            // property.
            DataPane._QueryInfo = new QueryInfo(_CurrentConnectionManager.Key, false);
            return true;
        }

        /// <summary>
        /// $ERP$ resolves through the ERP session. Every other name, $DMS$ included, is a
        /// subdirectory of NavPane under the system directory: "Sales" gives "&lt;system
        /// directory&gt;NavPane\Sales", with no separator added after the system directory.
        /// </summary>
        public string GetCategoryDirectory()
        {
            if (_CategoryDirName == "$ERP$")
                return GetErpDirectoryName();
            else
                return string.Format(
                    @"{0}NavPane\{1}",
                    APModules.ModuleManager.SystemDirectory,
                    _CategoryDirName);
        }

        /// <summary>
        /// $DMS$ has no Description.xml. Its category is built in memory when a DMS is active, the
        /// application type is not None and the active provider supports preview statistics;
        /// otherwise the result is null. Every other name loads Description.xml from the category
        /// directory.
        /// </summary>
        private Category GetCategory(string categoryDirectory)
        {
            if (_CategoryDirName == "$DMS$")
            {
                Gardatra.Common.DocumentManagement.Interfaces.IDmsProviderController dmsMgr = GardatraMain.Container.ResolveType< Gardatra.Common.DocumentManagement.Interfaces.IDmsProviderController>();
                if (dmsMgr.IsDmsActive && GardatraMain.ApplicationType != APApplicationType.None && (dmsMgr.ActiveDmsProvider.Supports & Gardatra.Common.DocumentManagement.Supports.PreviewStatistics) == Gardatra.Common.DocumentManagement.Supports.PreviewStatistics)
                {
                    return new GroupsAndItems.Category()
                    {
                        AddressForeignKeyFieldName = "ID",
                        Caption = "Dokumente",
                        DatabaseType = GroupsAndItems.Category.ExternalDatabaseType.Dms,
                        DateFormat = "yyyyMMdd",
                        DateSpanMode = TimeSpanMode.AllowAll,
                        Name = dmsMgr.ActiveDmsProvider.Caption
                    };
                }
            }
            else
                return Category.Load(categoryDirectory + STR_Descriptionxml);
            return null;
        }
        /// <summary>
        /// Erzeugt die gesamte Oberfläche für das aktuelle Datenmodul
        /// </summary>
        public bool CreateCurrentCategory()
        {
			// Both chooser panels are hidden up front. On failure they stay hidden, and callers
			// such as CreateComponent and OnErpChanged show the chooser again.
			panelConfig.Visible = false;
			panelControlNoConfig.Visible = false;
			string categoryDirectory = GetCategoryDirectory();
            Category cat = GetCategory(categoryDirectory);
            if (cat == null)
                return false;

			TimeIntervalTypes.TimeSpanMode = cat.DateSpanMode;

			if (!InitDataSource(cat))
			{
				return false;
			}
			splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Both;
			LoadLayout();
			DataPane._QueryInfo = new QueryInfo(_CurrentConnectionManager.Key, false);
			// Groups are built last because ReadItemsForGroup relies on the connection manager and
			// database type set by InitDataSource.
			this.CreateGroups(categoryDirectory);
			return true;
		}

        /// <summary>
		/// Erzeugt die Navigationsstruktur
		/// </summary>
		/// <param name="groupsAndItems"></param>
		public void AddGroupRange(Dictionary<Group, List<Item>> groupsAndItems)
        {

            // Builds the nav bar from groups and items supplied in memory rather than from
            // directories. Icons may come from a file path, an Image, or both; when both are set
            // the Image wins because it is added last.
            this.navBarControl1.Items.Clear();
            this.navBarControl1.Groups.Clear();
                     
            
            Item itemToSelect = null;
            _LinkFound = false;

            foreach (Group group in groupsAndItems.Keys)
            {
                NavBarGroup navgroup = new NavBarGroup();
                this.navBarControl1.Groups.Add(navgroup);
                navgroup.Caption = group.Caption;
                navgroup.Name = group.Name;
                navgroup.Tag = group;

                navgroup.Expanded = true;


                if (!string.IsNullOrEmpty(group.Icon))
                {
                    Image groupImage = Image.FromFile(group.Icon);
                    if (groupImage != null)
                    {
                        this.imagesGroup.AddImage(groupImage);
                        // The new image is last in the collection, so its index is Count - 1.
                        navgroup.LargeImageIndex = this.imagesGroup.Images.Count - 1;
                    }
                }
                if (group.Image != null)
                {
                    this.imagesGroup.AddImage(group.Image);
                    navgroup.LargeImageIndex = this.imagesGroup.Images.Count - 1;
                }
                navgroup.GroupStyle = NavBarGroupStyle.LargeIconsText;

                foreach (Item item in groupsAndItems[group])
                {
                    NavBarItem navitem = new NavBarItem();
                    this.navBarControl1.Items.Add(navitem);
                    navgroup.ItemLinks.Add(navitem);
                    navitem.Caption = item.Caption;
                    navitem.Name = item.Name;
                    navitem.Tag = item;
                    navitem.CanDrag = false;

                    if (!string.IsNullOrEmpty(item.Icon))
                    {
                        Image itemImage = Image.FromFile(item.Icon);
                        if (itemImage != null)
                        {
                            this.imagesLinks.AddImage(itemImage);
                            navitem.SmallImageIndex = this.imagesLinks.Images.Count - 1;
                        }
                    }
                    if (item.Image != null)
                    {
                        this.imagesLinks.AddImage(item.Image);
                        navitem.SmallImageIndex = this.imagesLinks.Images.Count - 1;
                    }
                }
            }
            if (this.navBarControl1.Items.Count > 0)
            {
                // Only the first nav item tagged with an Item is examined. SelectedItem.xml is
                // looked for in that item's user category directory, where ParentForm_FormClosing
                // saves the selection, and the loop ends whether or not the file exists.
                foreach (NavBarItem it in this.navBarControl1.Items)
                {
                    if (it.Tag is Item)
                    {
                        var item = it.Tag as Item;
                        var settingsPath = item.GetUserCategoryDir(false);
                        if (!File.Exists(settingsPath + STR_SelectedItemxml))
                            break;

                        itemToSelect = Item.Load(settingsPath + STR_SelectedItemxml);

                        break;
                    }
                }
            }
            if (itemToSelect != null)
            {
                foreach (NavBarGroup group in this.navBarControl1.Groups)
                {
                    foreach (NavBarItemLink navitem in group.ItemLinks)
                    {
                        // Links are matched by item Name; a match expands its group and selects
                        // the link.
                        if (navitem.Item.Tag is Item && (navitem.Item.Tag as Item).Name == itemToSelect.Name)
                        {
                            group.Expanded = true;
                            group.SelectedLink = navitem;
                            navitem.Visible = true;
                            _LinkFound = true;
                            break;
                        }
                    }
                }
            }
            // Without a match, the first link of the first group is selected. With no groups at
            // all, the index access throws and is only logged.
            if (!_LinkFound)
            {
                try
                {
                    this.navBarControl1.Groups[0].SelectedLinkIndex = 0;
                }
                catch (Exception ex)
                {
                    GardatraMain.Logger.Warn("AddGroupRange", ex);
                }
            }
            // With no selected link, _CurrentItem becomes null, so OnControllerChange and
            // OnLayoutChanged both return at once.
            _CurrentItem = this.navBarControl1.SelectedLink?.Item.Tag as GroupsAndItems.Item;
            OnControllerChange(_CurrentItem);
            OnLayoutChanged();
        }

		/// <summary>
		/// Erzeugt die Navigationsstruktur
		/// </summary>
		/// <param name="baseDir"></param>
		private void CreateGroups(string baseDir)
		{
            // The directory check applies only outside $DMS$, whose group is not read from disk.
            if(_CategoryDirName != "$DMS$")
			if (!Directory.Exists(baseDir))
				return;

			this.navBarControl1.Items.Clear();
            this.navBarControl1.Groups.Clear();
            this.splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Both;
            
            Item itemToSelect = null;
            _LinkFound = false;

            // $DMS$ gets one fixed group holding the search items from DmsHelper. Its _FileName is
            // built under NavPane\$DMS$ from the active provider's Name.
            if (_CategoryDirName == "$DMS$")
            {
                Gardatra.Common.DocumentManagement.Interfaces.IDmsProviderController dmsMgr = GardatraMain.Container.ResolveType<Gardatra.Common.DocumentManagement.Interfaces.IDmsProviderController>();
                // With no active DMS, the nav bar is left empty and _CurrentItem is unchanged.
                if (!dmsMgr.IsDmsActive)
                    return;
                string searchName = dmsMgr.ActiveDmsProvider.Name;

                Group dmsGroup = new Group()
                {
                    Caption = "Dokumente",
                    Image = DataView.Properties.Resources.folder_document,
                    Name = "dms",
                    _FileName = string.Format(
                                     @"{0}NavPane\$DMS$\{1}",
                                     APModules.ModuleManager.SystemDirectory,
                                     searchName)
                };
                AddGroupFromDir(dmsGroup, Gardatra.DataView.Helper.DmsHelper.GetSearchItems());
                if (this.navBarControl1.SelectedLink != null)
                {
                    this._CurrentItem = this.navBarControl1.SelectedLink.Item.Tag as GroupsAndItems.Item;
                }
                else
                {
                    this._CurrentItem = null;
                }
            }
            else
            {
                string[] dirs = Directory.GetDirectories(baseDir);
                // With exactly one subdirectory, FixGroupFromDir returns its item if it holds just
                // one. That item is then shown directly with only Panel2 visible and no nav-bar
                // links. Otherwise FixGroupFromDir adds the group, and the code continues as it
                // does for several subdirectories.
                if (dirs.Length == 1)
                {
                    _CurrentItem = FixGroupFromDir(dirs[0]);
                    if (_CurrentItem != null)
                    {
                        this.splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel2;

                        return; //Special Case one Group, one Item display directly the statistic (Call center)
                    }
                }
                else
                {
                    foreach (string dir in dirs)
                        AddGroupFromDir(dir);
                }
            }
            // The selection is restored with the same steps as in AddGroupRange.
            if (this.navBarControl1.Items.Count > 0)
            {
                foreach (NavBarItem it in this.navBarControl1.Items)
                {
                    if (it.Tag is Item)
                    {
                        var item = it.Tag as Item;
                        var settingsPath = item.GetUserCategoryDir(false);
                        if (!File.Exists(settingsPath + STR_SelectedItemxml))
                            break;

                        itemToSelect = Item.Load(settingsPath + STR_SelectedItemxml);

                        break;
                    }
                }
            }
            if (itemToSelect != null)
            {
                foreach (NavBarGroup group in this.navBarControl1.Groups)
                {
                    foreach (NavBarItemLink navitem in group.ItemLinks)
                    {
                        if (navitem.Item.Tag is Item && (navitem.Item.Tag as Item).Name == itemToSelect.Name)
                        {
                            group.Expanded = true;
                            group.SelectedLink = navitem;
                            navitem.Visible = true;
                            _LinkFound = true;
                            break;
                        }
                    }
                }
            }
            if (!_LinkFound)
            {
                try
                {
                    this.navBarControl1.Groups[0].SelectedLinkIndex = 0;
                }
                catch (Exception ex)
                {
                    GardatraMain.Logger.Warn("CreateGroups", ex);
                }
            }
            // Unlike AddGroupRange, no viewer is switched here. RecreateCurrentCategory and
            // OnErpChanged do that with the _CurrentItem set here.
            if (this.navBarControl1.SelectedLink != null)
            {
                this._CurrentItem = this.navBarControl1.SelectedLink.Item.Tag as GroupsAndItems.Item;
            }
            // Spezielles Layout, wenn nur eine Gruppe mit nur einer Statistik in der Directory liegt.
            if (this.navBarControl1.Groups.Count == 1 && this.navBarControl1.Groups[0].ItemLinks.Count == 1)
            {
                this.splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel2;
            }
        }



        /// <summary>
        /// Returns the only item of a directory that holds exactly one. Otherwise it adds the
        /// directory's group and returns null. A missing Group.xml adds nothing, and a failed
        /// Group.Load leaves groupItem null, which the overload ignores.
        /// </summary>
        private Item FixGroupFromDir(string dirName)
        {
            List<Item> items = ReadItemsForGroup(dirName, false, false);
            if (items.Count == 1)
                return items[0];
            else
            {
                if (!File.Exists(dirName + @"\Group.xml"))
                    return null;

                Group groupItem = null;
                try
                {
                    groupItem = Group.Load(dirName + @"\Group.xml");
                }
                catch (Exception ex)
                {
                    GardatraMain.Logger.Warn("Error reading xml ", ex);
                }
                AddGroupFromDir(groupItem, items);
            }
            return null;
        }

        /// <summary>
        /// Directories without Group.xml are skipped. process is false only for an ordinary
        /// category with no items, so an empty group under "Sales" is dropped. Under $ERP$ or $DMS$
        /// the empty group still reaches the overload, which drops empty lists itself. Group.xml is
        /// loaded before the check even when the group is skipped.
        /// </summary>
        private void AddGroupFromDir(string dirName)
        {
            if (!File.Exists(dirName + @"\Group.xml"))
                return;

            Group groupItem = null;

            List<Item> items = ReadItemsForGroup(dirName, false, false);
            bool process = string.Compare(_CategoryDirName, "$ERP$", true) != 0 &&
                     string.Compare(_CategoryDirName, "$DMS$", true) != 0 &&
                     string.Compare(_CategoryDirName, "gardatraEfficiency", true) != 0 &&
                     items.Count == 0
                  ? false : true;

            try
            {
                groupItem = Group.Load(dirName + @"\Group.xml");
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Warn("Error reading xml ", ex);
            }

            if (!process)
                return;

            AddGroupFromDir(groupItem, items);
        }

        /// <summary>
        /// Builds one nav-bar group with a link for each visible item. Each surviving item goes
        /// into navBarControl1.Items at once, and the group itself is added only when at least one
        /// link survived the permission filter.
        /// </summary>
        private void AddGroupFromDir(Group groupItem, List<Item> groupItems)
        {
            if (groupItem == null || groupItems == null)
                return;

            if (groupItems.Count > 0)
            {
                NavBarGroup navgroup = new NavBarGroup();
                navgroup.Caption = groupItem.Caption;
                navgroup.Name = groupItem.Name;
                navgroup.Tag = groupItem;

                // A Collapsed.txt in the group's settings directory, written by
                // ParentForm_FormClosing, restores the collapsed state.
                var collapseFile = groupItem.GetSettingSettingsDir(false) + STR_Collapsedtxt;
                if (File.Exists(collapseFile))
                    navgroup.Expanded = false;
                else
                    navgroup.Expanded = true;

                // An in-memory Image takes precedence over the one ReadImage supplies.
                var groupImage = groupItem.Image ?? groupItem.ReadImage();
                if (groupImage != null)
                {
                    this.imagesGroup.AddImage(groupImage);
                    navgroup.LargeImageIndex = this.imagesGroup.Images.Count - 1;
                }
                navgroup.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.LargeIconsText;

                // ERP permissions apply only under $ERP$ with a current binding and permissions
                // switched on for the current provider. Otherwise permission is null and every
                // item is shown.
                Gardatra.ErpConnectBL.Configuration.Permission.Permission permission =
                    (string.Compare(_CategoryDirName, "$ERP$", true) == 0 &&
                     Main.CurrentBinding != null &&
                     Gardatra.ErpConnectBL.Configuration.Settings.GetUsePermissions(Gardatra.ErpConnectBL.Configuration.Settings.ProviderName))
                  ? Gardatra.ErpConnectBL.Configuration.Settings.GetPermission(Gardatra.ErpConnectBL.Configuration.Settings.ProviderName) : null;

                Gardatra.Common.UserManagement.IUserManagement userMgr = GardatraMain.Container.ResolveType<Gardatra.Common.UserManagement.IUserManagement>();
                List<string> userGroups = userMgr.CurrentUser.Groups.Select(g => g.Shortname)
                                                   .ToList();
                string user = userMgr.CurrentUser.Shortname;

                foreach (Item item in groupItems)
                {
                    // CheckIfVisible receives the user, the short names of the user's groups, the
                    // group name and the item's file name.
                    bool process = permission != null ?
                                         permission.CheckIfVisible(user, userGroups, groupItem.Name, item.GetFileName())
                                       : true;

                    if (!process)
                        continue;

                    NavBarItem navitem = new NavBarItem();
                    navBarControl1.Items.Add(navitem);
                    navgroup.ItemLinks.Add(navitem);
                    navitem.Caption = item.Caption;
                    navitem.Name = item.Name;
                    navitem.Tag = item;
                    navitem.CanDrag = false;

                    var itemImage = item.Image ?? item.ReadImage();
                    if (itemImage != null)
                    {
                        this.imagesLinks.AddImage(itemImage);
                        navitem.SmallImageIndex = this.imagesLinks.Images.Count - 1;
                    }
                }
                if (navgroup.ItemLinks.Count > 0)
                {
                    navBarControl1.Groups.Add(navgroup);
                }
            }
        }

        /// <summary>
        /// _IsCRMVersion caches the answer: 0 means not asked yet, 1 means the system's application
        /// type is nonzero, 2 means it is zero. The security manager is queried only on the first
        /// call.
        /// </summary>
        private bool IsCRMVersion()
        {
            if (_IsCRMVersion ==0)
            {
                APSecurityManagerModuleLib.IAPSecurityManager securityMgr =
                    APModules.GetModule(null, APModules.ModTYPE.APSecurityManager) as APSecurityManagerModuleLib.IAPSecurityManager;

                APSecurityManagerModuleLib.IAPSystemInfo info = securityMgr.SystemInfo;

                _IsCRMVersion = (int)info.ApplicationType != 0?1:2; 

                APModules.SafeReleaseObject(info);
                APModules.SafeReleaseObject(securityMgr);
            }
            return _IsCRMVersion ==1? true: false;
        }

        /// <summary>
        /// Loads every XML item in the directory except group.xml and timespan.xml (names compared
        /// in lower case). It keeps the items that pass the signature, permission and selection
        /// filters; a file that throws while loading or filtering is logged and skipped.
        /// </summary>
        private List<Item> ReadItemsForGroup(string dirName, bool ignoreStatisticSelection, bool ignorePermissions)
        {
            var newItems = new List<Item>();
            string[] names = Directory.GetFiles(dirName, "*.xml");
            // Signatures are checked only when permissions are not ignored, the category type is
            // one of the two named here, the connection is SQL Server and IsCRMVersion is false.
            var readFromWawi = !ignorePermissions &&
                     (_CategoryDBType == Category.ExternalDatabaseType.gardatraDb || _CategoryDBType == Category.ExternalDatabaseType.OleDb)
                  && _CurrentConnectionManager.ConectionType == ConnectionManager.ConnectionType.SqlServer && !IsCRMVersion();
            foreach (string name in names)
            {
                FileInfo fi = new FileInfo(name);
                if (fi.Name.ToLower() == "group.xml")
                    continue;
                if (fi.Name.ToLower() == "timespan.xml")
                    continue;

                try
                {
                    Item z = Item.Load(name);
                    if (z != null)
                    {
                        if (readFromWawi)
                        {
                            if (z.IsSignatureValid() == false)
                                continue;
                        }
                        if (!z.HasUserPermission())
                            continue;
                        // The whitelist applies only when ignoreStatisticSelection is false, the
                        // category is not one of the special names, and
                        // _ShowOnlySelectedStatistics is on. The options dialog passes true for
                        // both ignore flags so it can list every statistic.
                        if (!ignoreStatisticSelection 
                            && string.Compare(_CategoryDirName, "$ERP$", true) != 0 
                            && string.Compare(_CategoryDirName, "$DMS$", true) != 0
                            && string.Compare(_CategoryDirName, "gardatraEfficiency", true) != 0
                            && _ShowOnlySelectedStatistics
                            )
                        {
                            if (!_SelectedStatisticItems.ContainsKey(_CategoryDirName))
                                _SelectedStatisticItems.Add(_CategoryDirName, new List<string>());

                            var zFileName = z.GetFullFileName();
                            // The full path is cut to start at the category name, so
                            // "...\NavPane\Sales\G1\Stat.xml" becomes "Sales\G1\Stat.xml", and
                            // compared with the stored entries ignoring case. If the name is not
                            // in the path, Substring(-1) throws and the catch below logs and skips
                            // the item.
                            string searchFileName = zFileName.Substring(zFileName.IndexOf(_CategoryDirName));
                            bool process = _SelectedStatisticItems[_CategoryDirName]
                                .Where(f => string.Compare(f, searchFileName, true) == 0)
                                .Any();
                            if (!process)
                                continue;

                        }
                        newItems.Add(z);
                    }
                }
                catch (Exception ex)
                {
                    GardatraMain.Logger.Warn("Error reading xml ", ex);
                }
            }
            return newItems;
        }

        /// <summary>
        /// Speichert Layout und Einstellungen vor dem Entladen
        /// </summary>
        public void WillUnload()
        {
            if (_CurrentController != null)
                _CurrentController.SaveLayout();
            ucHeader1.SaveSettings();

            // Saves everything the form-closing handler saves. That handler ignores its arguments,
            // so nulls are passed.
            ParentForm_FormClosing(null, null);
        }

        /// <summary>
        /// Writes CategoryDirName, IsBindingToErp and ShowOnlySelectedStatistics as attributes. It
        /// also rebuilds a SelectedStatisticItems child with one element per category key, named
        /// after that key, holding StatisticItem elements whose StatisticItem attribute is the
        /// stored path. An existing child is reused and emptied, so repeated saves do not pile up
        /// copies.
        /// </summary>
        public void SerializeComponent(object iXMLDOMNodePtr)
        {
            // Cleared first, so ConfigModified reads false after a save even if writing the node
            // fails.
            _HasChanged = false;
            MSXML2.IXMLDOMElement docNode = null;
            try
            {
                if (iXMLDOMNodePtr is MSXML2.IXMLDOMElement)
                {
                    docNode = (MSXML2.IXMLDOMElement)iXMLDOMNodePtr;
                    if (docNode != null)
                    {
                        docNode.setAttribute("CategoryDirName", _CategoryDirName);
                        docNode.setAttribute("IsBindingToErp", IsBindingToErp.ToString());
                        docNode.setAttribute("ShowOnlySelectedStatistics", _ShowOnlySelectedStatistics.ToString());

                        MSXML2.IXMLDOMElement selectedStatisticNode = null;
                        if (docNode != null && docNode.childNodes != null)
                        {
                            foreach (MSXML2.IXMLDOMElement node in docNode.childNodes)
                            {
                                if (node.nodeName == "SelectedStatisticItems")
                                {
                                    selectedStatisticNode = node;
                                    break;
                                }
                            }
                        }                                                                                                                        

                        if (selectedStatisticNode == null)
                        {
                            selectedStatisticNode = docNode.ownerDocument.createElement("SelectedStatisticItems");
                            docNode.appendChild(selectedStatisticNode);
                        }
                        // Removing every child before writing keeps the element an exact image of
                        // _SelectedStatisticItems.
                        while (selectedStatisticNode.firstChild != null)
                            selectedStatisticNode.removeChild(selectedStatisticNode.firstChild);

                        _SelectedStatisticItems.Keys.ToList().ForEach(category =>
                        {

                            MSXML2.IXMLDOMElement categoryNode = docNode.ownerDocument.createElement(category);
                            _SelectedStatisticItems[category].ForEach(fileName =>
                            {
                                MSXML2.IXMLDOMElement statisticItemNode = categoryNode.ownerDocument.createElement("StatisticItem");
                                statisticItemNode.setAttribute("StatisticItem", fileName);
                                categoryNode.appendChild(statisticItemNode);
                            });
                            selectedStatisticNode.appendChild(categoryNode);
                        }); 
                    }
                }
            }
            finally
            {
                // The node is released only when it really is a COM object; docNode, the same
                // object cast to another interface, is released with it.
                if (iXMLDOMNodePtr != null && System.Runtime.InteropServices.Marshal.IsComObject(iXMLDOMNodePtr))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(iXMLDOMNodePtr);
                    if (docNode != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(docNode);
                }
            }
        }

        /// <summary>
        /// Restores the configuration written by SerializeComponent and then builds the pane.
        /// Unknown attributes are ignored, and a DMS-bound control always uses $DMS$. If the
        /// directory name is empty, its Description.xml is missing, or the build fails, the name is
        /// cleared and the chooser is shown instead.
        /// </summary>
        public void CreateComponent(object iXMLDOMNodePtr)
        {
            MSXML2.IXMLDOMNode docNode = null;
            MSXML2.IXMLDOMAttribute attr = null;
            try
            {
                if (iXMLDOMNodePtr is MSXML2.IXMLDOMNode)
                {
                    docNode = (MSXML2.IXMLDOMNode)iXMLDOMNodePtr;

                    foreach (MSXML2.IXMLDOMAttribute item in docNode.attributes)
                    {
                        attr = item;
                        switch (attr.baseName)
                        {
                            case "CategoryDirName":
                                _CategoryDirName = attr.value as string;
                                break;
                            case "IsBindingToErp":
                                // Assigned through the property, so true also sets $ERP$ and
                                // subscribes to ERP changes, overriding a CategoryDirName read
                                // earlier.
                                this.IsBindingToErp = Convert.ToBoolean(attr.value);
                                break;
                            case "ShowOnlySelectedStatistics":
                                _ShowOnlySelectedStatistics = Convert.ToBoolean(attr.value);
                                break;
                        }
                    }
                    // A DMS-bound control ignores the stored directory name.
                    if (DmsBoundUserControl)
                    {
                        _CategoryDirName = "$DMS$";
                    }
                }

                MSXML2.IXMLDOMElement selectedStatisticNode = null;
                if (docNode != null && docNode.childNodes != null)
                {
                    foreach (MSXML2.IXMLDOMElement node in docNode.childNodes)
                    {
                        if (node.nodeName == "SelectedStatisticItems")
                        {
                            selectedStatisticNode = node;
                            break;
                        }
                    }
                }
                // The map is rebuilt from scratch; without a SelectedStatisticItems element it
                // ends up empty.
                _SelectedStatisticItems.Clear();
                if (selectedStatisticNode != null)
                {

                    // Direct children that carry a StatisticItem attribute are collected under one
                    // fixed key, each path cut to start at _CategoryDirName.
                    var statisticNames = new List<string>();

                    foreach (MSXML2.IXMLDOMElement statisticNode in selectedStatisticNode.childNodes)
                    {
                        var statisticFileName = statisticNode.getAttribute("StatisticItem") as string;

                        // Entries whose file no longer exists are dropped.
                        if (!string.IsNullOrEmpty(statisticFileName) && File.Exists(statisticFileName))
                        {
                            var desiredFileName = statisticFileName.Substring(statisticFileName.IndexOf(_CategoryDirName));
                            statisticNames.Add(desiredFileName);
                        }
                    }
                    if (statisticNames.Count > 0)
                    {
                        if (!_SelectedStatisticItems.ContainsKey("Gardatra"))
                            _SelectedStatisticItems.Add("Gardatra", new List<string>());
                        _SelectedStatisticItems["Gardatra"] = statisticNames;
                    }



                    // Each child is then read as a category element named by its node name, and
                    // its StatisticItem paths are cut to start at that name. A path that does not
                    // contain the name throws in Substring and is logged and skipped. The
                    // category's list is replaced even when it ends up empty.
                    foreach (MSXML2.IXMLDOMElement category in selectedStatisticNode.childNodes)
                    {
                        var categoryName = category.nodeName;
                        var categoryList = new List<string>();
                        foreach (MSXML2.IXMLDOMElement statisticNode in category.childNodes)
                        {
                            var statisticFileName = statisticNode.getAttribute("StatisticItem") as string;
                            if (!string.IsNullOrEmpty(statisticFileName))
                            {
                                try
                                {
                                    var desiredFileName = statisticFileName.Substring(statisticFileName.IndexOf(categoryName));
                                    categoryList.Add(desiredFileName);
                                }
                                catch (Exception ex)
                                {
                                    GardatraMain.Logger.Error(this, ex);
                                }
                            }
                        }
                        _SelectedStatisticItems[categoryName] = categoryList;

                    }
                }

                // Same path rule as GetCategoryDirectory.
                var dirName = _CategoryDirName == "$ERP$" ? GetErpDirectoryName()
                                                           : string.Format(
                                                                @"{0}NavPane\{1}",
                                                                APModules.ModuleManager.SystemDirectory,
                                                                _CategoryDirName);
                // $DMS$ skips the Description.xml check because GetCategory builds that category
                // in memory.
                if (_CategoryDirName != "$DMS$" && (_CategoryDirName == "" || !File.Exists(dirName + STR_Descriptionxml)))
                {
                    _CategoryDirName = "";
                    DisplayCategoryChooser();
                }
                else if (!this.CreateCurrentCategory())
                {
                    _CategoryDirName = "";
                    DisplayCategoryChooser();
                }
                else
                {
                    // After a successful build in design mode, the chooser covers the statistics
                    // again.
                    if (_DesignMode)
                        DisplayCategoryChooser();
                }
            }
            finally
            {
                if (iXMLDOMNodePtr != null && System.Runtime.InteropServices.Marshal.IsComObject(iXMLDOMNodePtr))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(iXMLDOMNodePtr);
                    if (docNode != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(docNode);
                    if (attr != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(attr);
                }
            }
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// True while DisplayCategoryChooser fills the combo box, so the SelectedValueChanged
        /// events it causes do not mark the configuration as changed.
        /// </summary>
        private bool initializingComboCategories = false;
        private int _IsCRMVersion;
        /// <summary>
        /// Hides every viewer and the header. Outside design mode it then shows only the
        /// not-configured panel. In design mode it shows the configuration panel with a combo box
        /// listing every NavPane subdirectory that holds a loadable Description.xml, plus an $ERP$
        /// entry and, when an application type is set, a $DMS$ entry.
        /// </summary>
        public void DisplayCategoryChooser()
        {
            initializingComboCategories = true;
            lbDescription.Visible = false;
            btnConfigErp.Visible = false;
            _HasChanged = false;
            gridViewer1.Visible = false;
            chartViewer1.Visible = false;
            ucHeader1.Visible = false;
            QueryStartView1.Visible = false;
            btnStatisticOptions.Visible = false;
            splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel2;
            if (!_DesignMode)
            {
                panelConfig.Visible = false;
                this.panelControlNoConfig.Visible = true;
                return;
            }

            panelConfig.Visible = true;
            panelControlNoConfig.Visible = false;
            if (_CurrentController != null)
                _CurrentController.Show(false);
            cbCategories.Properties.Items.Clear();

            string baseDir = APModules.ModuleManager.SystemDirectory + "NavPane";
            string[] dirs = Directory.GetDirectories(baseDir);

            foreach (string dir in dirs)
            {
                string configFile = dir + STR_Descriptionxml;
                if (File.Exists(configFile))
                {
                    Category cat = Category.Load(configFile);
                    if (cat != null)
                    {
                        // The entry's value is the last path segment, so "...\NavPane\Sales" gives
                        // "Sales". The entry matching the current name, compared ignoring case, is
                        // preselected.
                        string directoryName = dir.Substring(dir.LastIndexOfAny(new[] { '\\', '/' }) + 1);
                        ImageComboBoxItem item = new ImageComboBoxItem(
                            cat.Caption,
                            directoryName);
                        cbCategories.Properties.Items.Add(item);
                        if (string.Compare(this._CategoryDirName, directoryName, true) == 0)
                            cbCategories.SelectedItem = item;
                    }
                }
            }
            ImageComboBoxItem itemAdd = new ImageComboBoxItem(
                            Gardatra.DataView.Properties.Resources.AddValue,
                            "$ERP$");
            cbCategories.Properties.Items.Add(itemAdd);

            if (_CategoryDirName == "$ERP$")
            {
                cbCategories.SelectedItem = itemAdd;
                lbDescription.Visible = true;
                btnConfigErp.Visible = true;
                SetErpLabel();
            }
            // Statistic options are offered only for ordinary categories, not for $ERP$, $DMS$ or
            // the other special name listed.
            if (
                string.Compare(_CategoryDirName, "$ERP$", true) != 0 && 
                string.Compare(_CategoryDirName, "$DMS$", true) != 0 && 
                string.Compare(_CategoryDirName, "gardatraEfficiency", true) != 0)
            {
                btnStatisticOptions.Visible = true;
            }
            if (GardatraMain.ApplicationType != APApplicationType.None)
            {
                ImageComboBoxItem itemAdd1 = new ImageComboBoxItem(
                                Gardatra.DataView.Properties.Resources.DmsStatistic,
                                "$DMS$");
                cbCategories.Properties.Items.Add(itemAdd1);

                if (_CategoryDirName == "$DMS$" || DmsBoundUserControl)
                {
                    cbCategories.SelectedItem = itemAdd1;
                    lbDescription.Visible = true;
                    SetDmsLabel();
                    // A DMS-bound control hides the combo box and its label, because
                    // CreateComponent forces its category to $DMS$ anyway.
                    if (DmsBoundUserControl)
                    {
                        labelControl1.Text = DataView.Properties.Resources.DMSSucheAnsichtenElement;
                        labelControl3.Visible = false;
                        cbCategories.Visible = false;
                    }
                }
            }
            initializingComboCategories = false;
        }

        /// <summary>
        /// Shows the linked company's caption, or a fallback text when no company is current.
        /// </summary>
        private void SetErpLabel()
        {
            lbDescription.Text = Main.CurrentCompany == null 
                               ? DataView.Properties.Resources.FormatValue
                               : String.Format(DataView.Properties.Resources.LinkedCompany, Main.CurrentCompany.Caption);
 
        }

        private void SetDmsLabel()
        {
            Gardatra.Common.DocumentManagement.Interfaces.IDmsProviderController dmsMgr = GardatraMain.Container.ResolveType<Gardatra.Common.DocumentManagement.Interfaces.IDmsProviderController>();

            if (!dmsMgr.IsDmsActive)
            {
                lbDescription.Text = DataView.Properties.Resources.NoDmsConfigured;
                return;
            }
            lbDescription.Text = String.Format(DataView.Properties.Resources.DmsLinked, dmsMgr.ActiveDmsProvider.Caption);
        }

        /// <summary>
        /// Takes the chosen entry's value as the new directory name and updates the chooser's
        /// labels and buttons. The pane itself is built later through btnCreateView.
        /// </summary>
        private void OnSelectedValueChanged(object sender, EventArgs e)
        {
            lbDescription.Visible = false;
            btnConfigErp.Visible = false;
            btnStatisticOptions.Visible = false;
            if (cbCategories.SelectedItem is ImageComboBoxItem)
            {
                ImageComboBoxItem item = cbCategories.SelectedItem as ImageComboBoxItem;
                _CategoryDirName = item.Value.ToString();
                lbDescription.Text = DataView.Properties.Resources.DirectoryName + _CategoryDirName;
                lbDescription.Visible = true;
                if (!initializingComboCategories)
                    _HasChanged = true;
                // IsBindingToErp is reset on every choice and set again only for $ERP$, so the ERP
                // change subscription follows the selection.
                IsBindingToErp = false;
                if (_CategoryDirName == "$ERP$")
                {
                    IsBindingToErp = true;
                    lbDescription.Visible = true;
                    btnConfigErp.Visible = true;
                    SetErpLabel();
                }
                if (_CategoryDirName == "$DMS$")
                {
                    lbDescription.Visible = true;
                    SetDmsLabel();
                }
                if (
                    string.Compare(_CategoryDirName, "$ERP$", true) != 0 && 
                    string.Compare(_CategoryDirName, "$DMS$", true) != 0 &&
                    string.Compare(_CategoryDirName, "gardatraEfficiency", true) != 0)
                {
                    btnStatisticOptions.Visible = true;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Hides all views until a category is built, docks the three viewers to fill the right
        /// panel, and wires the grid and header events. DesignMode here is the WinForms designer
        /// flag, not _DesignMode.
        /// </summary>
        private void DataPane_Load(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            this.chartViewer1.Visible = false;
            this.gridViewer1.Visible = false;
            this.ucHeader1.Visible = false;
            this.QueryStartView1.Visible = false;
            this.lbDescription.Visible = false;
            this.btnConfigErp.Visible = false;
            this.btnStatisticOptions.Visible = false;
            this.gridViewer1.Dock = DockStyle.Fill;
            this.chartViewer1.Dock = DockStyle.Fill;
            this.QueryStartView1.Dock = DockStyle.Fill;

            this.gridViewer1.ItemDoubleClicked += new GridViewer.ItemDubleClickedHandler(gridViewer1_ItemDoubleClicked);
            this.gridViewer1.AddContextMenuItems += new GridViewer.AddContextMenuItemsHandler(gridViewer1_AddContextMenuItems);
            if (!this.DesignMode)
                SetPermissions();
            this.ucHeader1.FilterChanged += new Gardatra.DataView.Header.ucHeader.FilterChangedHandler(ucHeader1_FilterChanged);

            ucHeader1.ButtonPressed += new Gardatra.DataView.Header.ucHeader.ButtonPressedHandler(ucHeader1_ButtonPressed);
            ucHeader1.HasPrintLayouts += new Gardatra.DataView.Header.ucHeader.HasPrintLayoutsEventHandler(ucHeader1_HasPrintLayouts);


        }

        /// <summary>
        /// Answers the header's question whether print layouts exist; the answer is false while no
        /// viewer is active.
        /// </summary>
        private bool ucHeader1_HasPrintLayouts()
        {
            if (_CurrentController == null)
                return false;
            else
                return _CurrentController.HasPrintLayouts;
        }

        /// <summary>
        /// Nothing happens without a viewer. PrintReport passes info to LayoutPrint as a layout
        /// name string, while PrintNewLayout passes null.
        /// </summary>
        void ucHeader1_ButtonPressed(Gardatra.DataView.Header.ucHeader.ActionButton action, object info)


        {
            if (_CurrentController == null)
                return;
            switch (action)
            {
                case Gardatra.DataView.Header.ucHeader.ActionButton.Refresh:
                    _CurrentController.ReloadData();
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.Export:
                    _CurrentController.Export();
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.Print:
                    _CurrentController.SimplePrint();
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.Reset:
                    _CurrentController.ResetSettings();
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.PrintNewLayout:
                    _CurrentController.LayoutPrint(null);
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.PrintReport:
                    _CurrentController.LayoutPrint((string)info);
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.PrintDeleteLayout:
                    _CurrentController.LayoutPrintDelete();
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.AddQuery:
                    _CurrentController.SaveLayout();
                    ucHeader1.SaveSettings();
                    _CurrentController.AddToQuery();
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.ChartFormat:
                    _CurrentController.ChartFormat();
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.PreviewOn:
                    _CurrentController.ShowPreview(true);
                    break;
                case Gardatra.DataView.Header.ucHeader.ActionButton.PreviewOff:
                    _CurrentController.ShowPreview(false);
                    break;
            }
        }

        /// <summary>
        /// Header filter changes go straight to the active viewer; they are dropped while no viewer
        /// is active.
        /// </summary>
        void ucHeader1_FilterChanged(Header.Filter newFilter)
        {
            if (_CurrentController == null)
                return;
            this.CurrentController.FilterChanged(newFilter);
        }

        /// <summary>
        /// Persists the pane's state: the viewer layout, each group's collapsed state as the
        /// presence of Collapsed.txt, and the selected item in SelectedItem.xml. It then releases
        /// the cached address record so that UpdateKey fetches a new one.
        /// </summary>
        private void ParentForm_FormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.CurrentController != null)
            {
                this.CurrentController.SaveLayout();
            }

            foreach (NavBarGroup navgroup in this.navBarControl1.Groups)
            {
                Group grp = navgroup.Tag as Group;
                if (grp != null)
                {
                    // GetSettingSettingsDir(true) is used here for writing, while AddGroupFromDir
                    // reads with false.
                    var collapseFile = grp.GetSettingSettingsDir(true) + STR_Collapsedtxt;
                    if (navgroup.Expanded)
                    {
                        if (File.Exists(collapseFile))
                            File.Delete(collapseFile);
                    }
                    else
                    {
                        if (!File.Exists(collapseFile))
                            File.CreateText(collapseFile).Close();
                    }
                }
            }

            if (navBarControl1.SelectedLink != null && navBarControl1.SelectedLink.Item.Tag is Item)
            {
                var item = navBarControl1.SelectedLink.Item.Tag as Item;
                var settingsPath = item.GetUserCategoryDir(true);
                // _FileName is captured before Save and put back afterwards, so whatever Save
                // leaves in it does not replace the item's own file name.
                var fileName = item._FileName;
                item.Save(settingsPath + STR_SelectedItemxml);
                item._FileName = fileName;
            }

            if (_SingleRecord != null)
            {
                APModules.SafeReleaseObject(_SingleRecord);
                _SingleRecord = null;
            }
        }
        #endregion
        
        /// <summary>
        /// Builds the category again and shows its selected statistic, as OnErpChanged does.
        /// </summary>
        private void RecreateCurrentCategory()
        {
            // _CurrentItem is cleared first, so the viewer is switched only when
            // CreateCurrentCategory found an item to show.
            _CurrentItem = null;
            if (this.CreateCurrentCategory() && _CurrentItem != null)
            {
                OnControllerChange(_CurrentItem);
                this.OnLayoutChanged();
            }
        }

        #region ERP
        /// <summary>
        /// Only company or system changes rebuild the pane. All state for the old connection is
        /// dropped first, so the next OnControllerChange saves no layout for the old viewer.
        /// </summary>
        private void OnErpChanged(object sender, ChangedEventArgs e)
        {
            if (e.Changed == ChangeType.ChangedCompany
                || e.Changed == ChangeType.ChangedSystem)
            {
                _CurrentItem = null;
                _CurrentConnectionManager = null;
                _CurrentController = null;
                _CategoryDirName = "$ERP$";
                if (Main.CurrentBinding != null
                    && this.CreateCurrentCategory())
                {
                    if (_DesignMode)
                    {
                        this.DisplayCategoryChooser();
                        return;
                    }
                    if (_CurrentItem != null)
                    {
                        OnControllerChange(_CurrentItem);
                       
                        this.OnLayoutChanged();
                    }
                }
                else
                {
                    // Without a binding, or when the build fails, the pane falls back to the
                    // chooser with no directory name.
                    _CategoryDirName = "";
                    this.DisplayCategoryChooser();
                }
            }
        }
        #endregion

        private void OnClick(object sender, EventArgs e)
        {
            if (sender == btnConfigErp)
            {
                PubIFLib.ICommandHandler cmd = APModules.ModuleManager.GetModule(
                    "Gardatra.ErpConnectUI") as PubIFLib.ICommandHandler;
                // The configuration command receives the design-mode flag; the label is refreshed
                // afterwards in case the linked company changed.
                if (cmd != null)
                    cmd.OnCommand("SHOWCONFIGDLG", _DesignMode);

                SetErpLabel();
            }
            else if (sender == this.btnCreateView)
            {
                this.RecreateCurrentCategory();
            }
            else if (sender == btnStatisticOptions)
            {
                // The options dialog lists every statistic of every group, read with the selection
                // and permission filters off, and edits the list stored for this category. On OK
                // the list is replaced by the dialog's selection and the configuration is marked
                // changed.
                var categoryDirectory = GetCategoryDirectory();
                Category cat = GetCategory(categoryDirectory);

                List<string> dirs = Directory.GetDirectories(categoryDirectory)
                                             .ToList();
                List<Item> statisticList = new List<Item>();
                dirs.ForEach(dir =>
                {
                    statisticList.AddRange(ReadItemsForGroup(dir, true, true));
                });
                if (!_SelectedStatisticItems.ContainsKey(_CategoryDirName))
                    _SelectedStatisticItems.Add(_CategoryDirName, new List<string>());

                using (Gardatra.DataView.Helper.Statistic.DlgStatisticOptions dlg = new Gardatra.DataView.Helper.Statistic.DlgStatisticOptions(_SelectedStatisticItems[_CategoryDirName], statisticList, _ShowOnlySelectedStatistics))
                {
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        _HasChanged = true;
                        _SelectedStatisticItems[_CategoryDirName] = dlg.SelectedStatistics;
                        _ShowOnlySelectedStatistics = dlg.ShowOnlySelectedStatistics;
                    }
                }

            }
        }

        #region becomes called by backend
        /// <summary>
        /// Returns an empty string without a session. The AppPath base puts the directory under
        /// Module\Extension\Erp in the program directory; any other base uses a fixed Erp subfolder
        /// of the common program files folder.
        /// </summary>
        public static string GetErpDirectoryName()
        {
            if (Main.CurrentSession == null)
                return string.Empty;

            string erpName = Main.CurrentSession.NavPaneDirectoryName;
            if (Main.CurrentBaseDir == ErpProvider.BaseDir.AppPath)
                return string.Format(
                    @"{0}Module\Extension\Erp\{1}",
                    APModules.ModuleManager.ProgramDirectory, erpName);
            else
                return string.Format(
                    @"{0}\gardatra\Erp\{1}", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                   erpName);       
        }

        /// <summary>
        /// Double-clicks are forwarded to the session only under $ERP$ with a current session.
        /// </summary>
        private void gridViewer1_ItemDoubleClicked(object dataRow)
        {
            if (_CategoryDirName == "$ERP$" && Main.CurrentSession != null)
            {
                Main.CurrentSession.RowDoubleClick(dataRow);
            }
        }
        /// <summary>
        /// Commands with a null caption act as separators: they set BeginGroup on the next real
        /// command, so [Open, null, Print] gives Open followed by Print starting a new group. A
        /// null command array adds nothing. $DMS$ menus come from DmsHelper.
        /// </summary>
        private void gridViewer1_AddContextMenuItems(object dataRow, GridViewMenu menu)
        {
            if (_CategoryDirName == "$ERP$")
            {

                if (Main.CurrentSession != null)
                {
                    Gardatra.ErpConnectBL.Interfaces.CommandItem[] commands = Main.CurrentSession.GetContextMenuForRow(dataRow);
                    if (commands == null)
                        return;
                    bool beginGroup = false;
                    foreach (Gardatra.ErpConnectBL.Interfaces.CommandItem cmd in commands)
                    {
                        if (cmd.Caption == null)
                            beginGroup = true;
                        else
                        {
                            DXMenuItemEx menuItem = new DXMenuItemEx(cmd) { BeginGroup = beginGroup };
                            menuItem.Click += CommandMenu_Click;
                            menu.Items.Add(menuItem);
                            beginGroup = false;
                        }
                    }
                }
            }
            else if (_CategoryDirName == "$DMS$")
            {
               Gardatra.DataView.Helper.DmsHelper.AppyConextMenu(dataRow, menu);
            }
        }

        /// <summary>
        /// A DevExpress menu item that carries the ERP command or DMS menu entry it was built from,
        /// so a click handler can hand that object back.
        /// </summary>
        internal class DXMenuItemEx : DevExpress.Utils.Menu.DXMenuItem
        {
            public Gardatra.ErpConnectBL.Interfaces.CommandItem Command { get; set; }
            public object DataRow { get; set; }
            public Gardatra.Common.DocumentManagement.MenuItem MenuItem { get; private set; }

            public DXMenuItemEx(Gardatra.ErpConnectBL.Interfaces.CommandItem cmd)
                : base(cmd.Caption)
            {
                this.Command = cmd;
                this.Image = cmd.Image;
            }

            public DXMenuItemEx(Gardatra.Common.DocumentManagement.MenuItem menu)
                : base(menu.Caption)
            {
                this.MenuItem = menu;
               
                this.Image = menu.Image;
            }
            public DXMenuItemEx()
                : base()
            {
                
            }

            public DXMenuItemEx(string caption)
                : base(caption)
            { }

            public DXMenuItemEx(string caption, EventHandler click)
                : base(caption, click)
            { }

            public DXMenuItemEx(string caption, EventHandler click, Image image)
                : base(caption, click, image)
            { }

            public DXMenuItemEx(string caption, EventHandler click, Image image, Image imageDisabled)
                : base(caption, click, image, imageDisabled) { }
        }
        /// <summary>
        /// The clicked command is paired with the grid's current row at click time.
        /// </summary>
        private void CommandMenu_Click(object sender, EventArgs e)
        {
            if (sender is DXMenuItemEx)
            {
                DXMenuItemEx item = (DXMenuItemEx)sender;
                Main.CurrentSession.ContextMenuItemClicked(item.Command, gridViewer1.GetCurrentRowObject());
            }
        }
        #endregion

        /// <summary>
        /// Reads the item from SelectedLink rather than from the event args, so MarkLinkEntry can
        /// call this handler with null args after setting SelectedLink.
        /// </summary>
        private void navBarControl1_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e)
        {
            var selectedItem = navBarControl1.SelectedLink.Item.Tag as GroupsAndItems.Item;

            if (selectedItem == null)
                return;

            OnControllerChange(selectedItem);
            OnLayoutChanged();
        }

        private void hyperLinkEdit1_OpenLink(object sender, OpenLinkEventArgs e)
        {
            // An empty file name asks the wizard to create a new statistic.
            CreateOrChangeStatistic("");
        }

        /// <summary>
        /// Starts the report wizard through the service manager: the modules service, then the
        /// REPORTWIZARD service, then the STARTREPORTWIZARD function. A missing step in that chain
        /// ends silently, and any exception is logged. Inputs are a fixed report type, the
        /// statistic file (empty for a new one), the category directory name and the grid's column
        /// configuration.
        /// </summary>
        private void CreateOrChangeStatistic(string statisticFileName)
        {
            try
            {
                // Prüfung ob AP-Modul existiert
                APModules.ModuleManager.GetModule("Gardatra.ReportWizard12.CommandHandler");

                log.Debug("Hole ServiceManager");
                //Service-Manager ermitteln
                Gardatra.APServiceManager12.APServiceManager serviceManager = APModules.GetModule(null, APModules.ModTYPE.APServiceManager)
                    as Gardatra.APServiceManager12.APServiceManager;
                if (serviceManager != null)
                {
                    log.Debug("Servicemanager wurde gefunden, versuche ModulesService zu holen");
                    //Modules-Service ermitteln
                    Gardatra.APServiceManager12.IAPService modulesService = serviceManager.FindService(Gardatra.APServiceManager12.APServiceCode.apsvcModules);
                    if (modulesService != null)
                    {
                        log.Debug("ModulesService wurde gefunden, versuche ReportWizard-Service zu holen");
                        //ReportWizard-Service ermitteln
                        Gardatra.APServiceManager12.IAPService reportWizardService = modulesService.FindServiceName("REPORTWIZARD");
                        if (reportWizardService != null)
                        {
                            log.Debug("ReportWizard-Service wurde gefunden, versuche StartReportWizard-Function zu holen");
                            //ReportWizard starten
                            Gardatra.APServiceManager12.IAPFunction reportWizardFunction = reportWizardService.FindFunctionName("STARTREPORTWIZARD");
                            if (reportWizardFunction != null)
                            {
                                log.Debug("ReportWizard-Function gefunden");
                                //Function-Parameter setzen
                                Gardatra.APServiceManager12.IAPParameters parameters = reportWizardFunction.GetInputParameters();
                                parameters.SetValue("REPORTTYPE", "COBRAOA");
                                parameters.SetValue("STATISTICFILENAME", statisticFileName);
                                parameters.SetValue("NAVPANESOURCEDIRECTORY", _CategoryDirName);
                                parameters.SetValue("COLUMNSORTORDER", gridViewer1.GetEditColumnCfgString());

                                log.Debug("Starte Funktion");
                                //Funktion starten
                                reportWizardFunction.ExecuteFunction();

                                //Ergebnis ermitteln
                                Gardatra.APServiceManager12.IAPParameters outputParameters = reportWizardFunction.GetOutputParameters();
                                // When the wizard reports a new statistic, the category is rebuilt
                                // and the new entry is selected by group and link caption. When an
                                // existing statistic was edited, the grid layout is also reset.
                                bool statisticCreated = Convert.ToBoolean(outputParameters.GetValue("NEWOACREATED"));
                                if (statisticCreated)
                                {
                                    string newCategoryName = outputParameters.GetValue("NEWOACATEGORYNAME").ToString();
                                    string newStatisticName = outputParameters.GetValue("NEWOANAME").ToString();

                                    //Neue Statistik markieren
                                    this.CreateCurrentCategory();
                                    this.MarkLinkEntry(newCategoryName, newStatisticName);

                                    if (statisticFileName != "" && gridViewer1 != null)
                                    {
                                        gridViewer1.ResetLayout();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("gardatra-Assistent für neue Statistiken konnte nicht gestartet werden.", ex);
            }
        }

        /// <summary>
        /// Finds the first group whose caption matches ignoring case, expands it, selects the first
        /// matching link and runs the link-click path to switch the viewer. Errors are only logged.
        /// </summary>
        private void MarkLinkEntry(string groupCaption, string linkCaption)
        {
            try
            {
                NavBarGroup group = null;
                foreach (NavBarGroup navgroup in this.navBarControl1.Groups)
                {
                    if ((navgroup != null) &&
                        (string.Compare(navgroup.Caption, groupCaption, true) == 0))
                    {
                        group = navgroup;
                        break;
                    }
                }

                if (group != null)
                {
                    group.Expanded = true;
                    foreach (NavBarItemLink item in group.ItemLinks)
                    {
                        if ((item != null) &&
                            (string.Compare(item.Caption, linkCaption, true) == 0))
                        {
                            this.navBarControl1.SelectedLink = item;
                            navBarControl1_LinkClicked(this, null);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Warn("MarkLinkEntry", ex);
            }
        }

        /// <summary>
        /// The Change/Delete popup appears only on a right-click over a link, only for categories
        /// of this database type, and only with change or delete rights.
        /// </summary>
        private void navBarControl1_MouseClick(object sender, MouseEventArgs e)
        {
            ItemSelected = null;
            if (e.Button == System.Windows.Forms.MouseButtons.Right &&
                 _CategoryDBType == Gardatra.DataView.GroupsAndItems.Category.ExternalDatabaseType.gardatraDb)
            {
                var hit = this.navBarControl1.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
                if (hit != null && hit.InLink)
                {
                    ItemSelected = hit.Link.Item.Tag as GroupsAndItems.Item;
                    if (_CanDeleteStatistics || _CanChangeStatistics)
                    {
                        this.navBarControl1.SelectedLink = hit.Link;
                        // The link is selected and the control's non-public RaiseLinkClicked is
                        // invoked by reflection, so the normal LinkClicked handler switches the
                        // viewer just as a left click would.
                        System.Reflection.MethodInfo raiseLinkClicked = this.navBarControl1.GetType().GetMethod("RaiseLinkClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                        raiseLinkClicked.Invoke(this.navBarControl1, new object[] { hit.Link });
                        if (_CanChangeStatistics)
                        {
                            var fullName = ItemSelected.GetFullFileName();
                            // Change is enabled only when a designer file sits beside the
                            // statistic: "Stat.xml" needs "Stat.xml.Designer", because
                            // Path.ChangeExtension replaces ".xml" with ".xml.Designer".
                            barButtonItemChange.Enabled = File.Exists(Path.ChangeExtension(fullName, "xml.Designer"));
                        }
                        popupMenu1.ShowPopup(this.navBarControl1.PointToScreen(new System.Drawing.Point(e.X, e.Y)));
                    }
                }
            }
        }

        private void barButtonItemDelete_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DeleteEntry(this.ItemSelected);
        }

        /// <summary>
        /// After a Yes, the statistic file is deleted and the category rebuilt. A failed delete
        /// shows its error message; other errors are logged.
        /// </summary>
        private void DeleteEntry(GroupsAndItems.Item itemToDelete)
        {
            APSecurityManagerModuleLib.IAPSecurityManager securityMgr = null;
            try
            {

                if (itemToDelete != null)
                {
                    if (DevExpress.XtraEditors.XtraMessageBox.Show(this,
                               String.Format(Gardatra.DataView.Properties.Resources.QUESTIONDELETEENTRY, itemToDelete.Caption, Environment.NewLine),
                               Application.ProductName,
                               MessageBoxButtons.YesNo)
                                 == System.Windows.Forms.DialogResult.Yes)
                    {
                        try
                        {
                            string statFile = itemToDelete.GetFullFileName();
                            File.Delete(statFile);
                            this.RecreateCurrentCategory();
                        }
                        catch (Exception ex)
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show(this,
                                 Gardatra.DataView.Properties.Resources.ERROR_DELETE_ITEM + Environment.NewLine + ex.Message,
                                 Application.ProductName,
                                 MessageBoxButtons.OK);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Warn("DeleteEntry", ex);
            }
            finally
            {
                if (securityMgr != null)
                    APModules.SafeReleaseObject(securityMgr);
            }
        }

        /// <summary>
        /// Stores the splitter position in the system-scope settings under one fixed key. A missing
        /// manager or settings object skips the write.
        /// </summary>
        public void SaveLayout()
        {
            APSettingsManagerModuleLib.IAPSettingsManager mgr = null;
            APSettingsManagerModuleLib.IAPSettings settings = null;
            try
            {
                mgr = APModules.GetModule(null, APModules.ModTYPE.APSettingsManager)
                    as APSettingsManagerModuleLib.IAPSettingsManager;
                if (mgr != null)
                {
                    settings = mgr.OpenSettings(APSettingsManagerModuleLib.APSettingsScope.apsSettingssystem, string.Empty);
                    if (settings != null)
                    {
                        settings.SetInt32("DataPane:SplitterPosition", this.splitContainerControl1.SplitterPosition);
                        settings.Save();
                    }
                }
            }
            finally
            {
                APModules.SafeReleaseObject(mgr);
                APModules.SafeReleaseObject(settings);
            }
        }
		/// <summary>
		/// SplitterMoved is detached while restoring, so setting the position does not immediately
		/// write it back through SaveLayout. The finally block reattaches it even after an error.
		/// </summary>
		private void LoadLayout()
		{
			this.splitContainerControl1.SplitterMoved -= splitContainerControl1_SplitterMoved;
			APSettingsManagerModuleLib.IAPSettings settings = null;
			APSettingsManagerModuleLib.IAPSettingsManager mgr = null;
            try
            {
                mgr = APModules.GetModule(null, APModules.ModTYPE.APSettingsManager)
                    as APSettingsManagerModuleLib.IAPSettingsManager;
                if (mgr != null)
                {
                    settings = mgr.OpenSettings(APSettingsManagerModuleLib.APSettingsScope.apsSettingssystem, string.Empty);
                    if (settings != null)
                    {
						// Panel1's minimum size is raised to the stored position before the
						// position is set and lowered to 20 afterwards. It therefore ends at 20
						// rather than the 100 set in InitializeComponent.
						this.splitContainerControl1.Panel1.MinSize = settings.GetInt32("DataPane:SplitterPosition");
						this.splitContainerControl1.SplitterPosition = settings.GetInt32("DataPane:SplitterPosition");
						this.splitContainerControl1.Panel1.MinSize = 20;
					}
                }
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Warn("Error loading Layout", ex);
            }
            finally
            {
                APModules.SafeReleaseObject(mgr);
                APModules.SafeReleaseObject(settings);
				this.splitContainerControl1.SplitterMoved += splitContainerControl1_SplitterMoved;
			}
		}

    	private void splitContainerControl1_SplitterMoved(object sender, EventArgs e)
    	{
			SaveLayout();
			
    	}

        private void barButtonItemChange_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (ItemSelected != null)
            {
                CreateOrChangeStatistic(ItemSelected.GetFullFileName());
            }
        }

        /// <summary>
        /// Reads the Dataview permissions into flags and enables the create link and the popup
        /// entries to match. Without an application type, the Change entry is hidden and changing
        /// is never allowed.
        /// </summary>
        private void SetPermissions()
        {
            Gardatra.Common.Permissions.Interfaces.IPermissionController permMgr = GardatraMain.Container.ResolveType<Gardatra.Common.Permissions.Interfaces.IPermissionController>();

            _CanDeleteStatistics = permMgr.HasPermission(Gardatra.Common.Permissions.Interfaces.SysPermission.Dataview, DataView.Permission.Delete);
            if (GardatraMain.ApplicationType == Gardatra.Common.APApplicationType.None)
            {
                _CanChangeStatistics = false;
                this.barButtonItemChange.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
            else
            {
                _CanChangeStatistics = permMgr.HasPermission(Gardatra.Common.Permissions.Interfaces.SysPermission.Dataview, DataView.Permission.Change);
            }
            _CanCreateStatistics = permMgr.HasPermission(Gardatra.Common.Permissions.Interfaces.SysPermission.Dataview, DataView.Permission.Create);

            hyperLinkEdit1.Enabled = _CanCreateStatistics;
            barButtonItemChange.Enabled = _CanChangeStatistics;
            barButtonItemDelete.Enabled = _CanDeleteStatistics;

            _UserCanSeeStatistics = permMgr.HasPermission(Gardatra.Common.Permissions.Interfaces.SysPermission.Dataview, DataView.Permission.Visible);
        }

		/// <summary>
		/// Selects the link whose item Name matches. If a link has been found, it switches the
		/// viewer and layout to it; errors are only logged.
		/// </summary>
		public void SelectItem(Item item)
		{
			try
			{
				if (item != null)
				{
					foreach (NavBarGroup group in this.navBarControl1.Groups)
					{
						foreach (NavBarItemLink navitem in group.ItemLinks)
						{
							if (navitem.Item.Tag is Item && (navitem.Item.Tag as Item).Name == item.Name)
							{
								group.Expanded = true;
								group.SelectedLink = navitem;
								navitem.Visible = true;
								_LinkFound = true;
								break;
							}
						}
					}
					if (_LinkFound)
					{
						this._CurrentItem = this.navBarControl1.SelectedLink.Item.Tag as GroupsAndItems.Item;
						OnControllerChange(_CurrentItem);
						this.OnLayoutChanged();
					}
				}
			}
			catch (Exception ex)
			{
				GardatraMain.Logger.Warn("SelectItem", ex);
			}
		}

		/// <summary>
		/// Selects a statistic created within the last 30 seconds: one saved 10 seconds ago is
		/// shown, one from a minute ago is not.
		/// </summary>
		public void RefreshData()
		{
			this.MarkLastCreatedStatistic(new TimeSpan(0, 0, 30));
		}

		/// <summary>
		/// Works only for this database type. It takes the newest XML file by creation time
		/// anywhere below the category directory and, if that file is no older than interval,
		/// rebuilds the category and selects the item.
		/// </summary>
		private void MarkLastCreatedStatistic(TimeSpan interval)
		{
			if (_CategoryDBType == GroupsAndItems.Category.ExternalDatabaseType.gardatraDb)
			{
				string dirName = Path.Combine(APModules.ModuleManager.SystemDirectory, "NavPane\\" + _CategoryDirName);
				DirectoryInfo dir = new DirectoryInfo(dirName);
				if (dir.Exists)
				{
					List<FileInfo> statisticFileInfos = dir.GetFiles("*.xml", SearchOption.AllDirectories).ToList();
					if (statisticFileInfos.Count > 0)
					{

						statisticFileInfos.Sort(CompareFileInfosByCreationTime);

						var fileInfo = statisticFileInfos[0];
						if ((DateTime.Now - fileInfo.CreationTime) <= interval)
						{
							CreateCurrentCategory();

							var item = Item.Load(fileInfo.FullName);

							SelectItem(item);

						}

					}
				}
			}
		}

		/// <summary>
		/// Compares y before x, so a file created later sorts ahead of one created earlier and
		/// index 0 holds the newest.
		/// </summary>
		private static int CompareFileInfosByCreationTime(FileInfo x, FileInfo y)
		{
			return DateTime.Compare(y.CreationTime, x.CreationTime);
		}

        /// <summary>
        /// Fixes the pane to $DMS$. CreateComponent keeps that name over a stored one, and the
        /// chooser hides the combo box.
        /// </summary>
        internal void BindToDms()
        {
            DmsBoundUserControl = true;
            _CategoryDirName = "$DMS$";
        }



        /// <summary>
        /// Only $DMS$ panes restore the document preview visibility and width from the node. A node
        /// that is not a settings node throws on the cast and is logged. The keys must be spelled
        /// exactly as SaveUserSettings writes them.
        /// </summary>
        public void LoadUserSettings(object node)
        {
            if (node == null)
                return;

            try
            {
                if (_CategoryDirName == "$DMS$")
                {
                    APSettingsManagerModuleLib.IAPSettingsNode settingsNode = (APSettingsManagerModuleLib.IAPSettingsNode)node;
                    bool previewVisible = settingsNode.GetBool("DmsPreviewVisible");
                    int previewWidth = settingsNode.GetInt32("DmsPreviewWitdh");
                    gridViewer1.ApplyPreviewUserSettings(previewVisible, previewWidth);
                }
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Warn("Navepane LoadUserSettings", ex);
            }
        }

        /// <summary>
        /// Writes the grid's current preview visibility and width under the keys LoadUserSettings
        /// reads, only for $DMS$ panes; errors are logged.
        /// </summary>
        public void SaveUserSettings(object node)
        {
            if (node == null)
                return;

            try
            {
                if (_CategoryDirName == "$DMS$")
                {

                    APSettingsManagerModuleLib.IAPSettingsNode settingsNode = (APSettingsManagerModuleLib.IAPSettingsNode)node;
                    bool previewVisible = false;
                    int previewWidth = 0;
                    gridViewer1.GetPreviewUserSettings(out previewVisible, out previewWidth);
                    settingsNode.SetBool("DmsPreviewVisible", previewVisible);
                    settingsNode.SetInt32("DmsPreviewWitdh", previewWidth);
                }
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Warn("Navepane SaveUserSettings", ex);
            }

        }

        #region Designer

        /// <summary>
        /// Holds designer-created components, which Dispose releases when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraNavBar.NavBarItem navBarItem2;
        private DevExpress.XtraEditors.PanelControl panelControlNoConfig;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraEditors.PanelControl panelControlRight;
        private DevExpress.XtraNavBar.NavBarControl navBarControl1;
        private GridViewer gridViewer1;
        private DevExpress.XtraNavBar.NavBarItem navBarItem1;
        private DevExpress.Utils.ImageCollection imagesGroup;
        private DevExpress.Utils.ImageCollection imagesLinks;
        private DevExpress.XtraEditors.PanelControl panelConfig;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.ImageComboBoxEdit cbCategories;
        private DevExpress.XtraEditors.SimpleButton btnCreateView;
        private ChartViewer chartViewer1;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.LabelControl lbDescription;
        private DevExpress.XtraEditors.SimpleButton btnConfigErp;
        private DevExpress.XtraEditors.PanelControl panelHyperlink;
        private DevExpress.XtraEditors.HyperLinkEdit hyperLinkEdit1;
        private DevExpress.XtraBars.PopupMenu popupMenu1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDelete;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private DevExpress.XtraBars.BarButtonItem barButtonItemChange;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private Gardatra.DataView.Header.ucHeader ucHeader1;
        private DevExpress.XtraEditors.PanelControl panelControlHeader;
        private QueryStartView QueryStartView1;
        private DevExpress.XtraEditors.SimpleButton btnStatisticOptions;

        /// <summary>
        /// Unsubscribes from Main.ChangedEvent first, because that event outlives the pane and
        /// would otherwise keep calling OnErpChanged on it after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Main.ChangedEvent -= OnErpChanged;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. navBarControl1 and panelHyperlink share the left split panel,
        /// and the right panel holds the three viewers, the two configuration panels and the
        /// header. The Load, link-click, mouse-click, open-link, button-click and combo-change
        /// handlers used above are wired here, and barManager1 serves the right-click popup.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataPane));
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.navBarControl1 = new DevExpress.XtraNavBar.NavBarControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.navBarItem1 = new DevExpress.XtraNavBar.NavBarItem();
            this.navBarItem2 = new DevExpress.XtraNavBar.NavBarItem();
            this.imagesGroup = new DevExpress.Utils.ImageCollection();
            this.imagesLinks = new DevExpress.Utils.ImageCollection();
            this.panelHyperlink = new DevExpress.XtraEditors.PanelControl();
            this.hyperLinkEdit1 = new DevExpress.XtraEditors.HyperLinkEdit();
            this.panelControlRight = new DevExpress.XtraEditors.PanelControl();
            this.gridViewer1 = new GridViewer();
            this.chartViewer1 = new ChartViewer();
            this.panelControlNoConfig = new DevExpress.XtraEditors.PanelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.panelConfig = new DevExpress.XtraEditors.PanelControl();
            this.btnStatisticOptions = new DevExpress.XtraEditors.SimpleButton();
            this.btnConfigErp = new DevExpress.XtraEditors.SimpleButton();
            this.btnCreateView = new DevExpress.XtraEditors.SimpleButton();
            this.cbCategories = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.lbDescription = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.panelControlHeader = new DevExpress.XtraEditors.PanelControl();
            this.ucHeader1 = new Gardatra.DataView.Header.ucHeader();
            this.QueryStartView1 = new QueryStartView();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu();
            this.barButtonItemChange = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDelete = new DevExpress.XtraBars.BarButtonItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).BeginInit();
            this.navBarControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imagesGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imagesLinks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelHyperlink)).BeginInit();
            this.panelHyperlink.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hyperLinkEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlRight)).BeginInit();
            this.panelControlRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlNoConfig)).BeginInit();
            this.panelControlNoConfig.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelConfig)).BeginInit();
            this.panelConfig.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbCategories.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlHeader)).BeginInit();
            this.panelControlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerControl1
            // 
            resources.ApplyResources(this.splitContainerControl1, "splitContainerControl1");
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.navBarControl1);
            this.splitContainerControl1.Panel1.Controls.Add(this.panelHyperlink);
            this.splitContainerControl1.Panel1.MinSize = 100;
            resources.ApplyResources(this.splitContainerControl1.Panel1, "splitContainerControl1.Panel1");
            this.splitContainerControl1.Panel2.Controls.Add(this.panelControlRight);
            resources.ApplyResources(this.splitContainerControl1.Panel2, "splitContainerControl1.Panel2");
            this.splitContainerControl1.SplitterPosition = 155;
            // 
            // navBarControl1
            // 
            this.navBarControl1.ActiveGroup = null;
            this.navBarControl1.AllowDrop = false;
            this.navBarControl1.AllowSelectedLink = true;
            this.navBarControl1.ContentButtonHint = null;
            this.navBarControl1.Controls.Add(this.barDockControl3);
            this.navBarControl1.Controls.Add(this.barDockControl4);
            this.navBarControl1.Controls.Add(this.barDockControl2);
            this.navBarControl1.Controls.Add(this.barDockControl1);
            resources.ApplyResources(this.navBarControl1, "navBarControl1");
            this.navBarControl1.Items.AddRange(new DevExpress.XtraNavBar.NavBarItem[] {
            this.navBarItem1,
            this.navBarItem2});
            this.navBarControl1.LargeImages = this.imagesGroup;
            this.navBarControl1.Name = "navBarControl1";
            this.navBarControl1.OptionsNavPane.ExpandedWidth = ((int)(resources.GetObject("resource.ExpandedWidth")));
            this.navBarControl1.SmallImages = this.imagesLinks;
            this.navBarControl1.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.navBarControl1_LinkClicked);
            this.navBarControl1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.navBarControl1_MouseClick);
            // 
            // barDockControl3
            // 
            this.barDockControl3.CausesValidation = false;
            resources.ApplyResources(this.barDockControl3, "barDockControl3");
            // 
            // barDockControl4
            // 
            this.barDockControl4.CausesValidation = false;
            resources.ApplyResources(this.barDockControl4, "barDockControl4");
            // 
            // barDockControl2
            // 
            this.barDockControl2.CausesValidation = false;
            resources.ApplyResources(this.barDockControl2, "barDockControl2");
            // 
            // barDockControl1
            // 
            this.barDockControl1.CausesValidation = false;
            resources.ApplyResources(this.barDockControl1, "barDockControl1");
            // 
            // navBarItem1
            // 
            resources.ApplyResources(this.navBarItem1, "navBarItem1");
            this.navBarItem1.Name = "navBarItem1";
            // 
            // navBarItem2
            // 
            resources.ApplyResources(this.navBarItem2, "navBarItem2");
            this.navBarItem2.Name = "navBarItem2";
            // 
            // imagesGroup
            // 
            resources.ApplyResources(this.imagesGroup, "imagesGroup");
            this.imagesGroup.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imagesGroup.ImageStream")));
            // 
            // imagesLinks
            // 
            this.imagesLinks.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imagesLinks.ImageStream")));
            // 
            // panelHyperlink
            // 
            this.panelHyperlink.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelHyperlink.Controls.Add(this.hyperLinkEdit1);
            resources.ApplyResources(this.panelHyperlink, "panelHyperlink");
            this.panelHyperlink.Name = "panelHyperlink";
            // 
            // hyperLinkEdit1
            // 
            resources.ApplyResources(this.hyperLinkEdit1, "hyperLinkEdit1");
            this.hyperLinkEdit1.Name = "hyperLinkEdit1";
            this.hyperLinkEdit1.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("hyperLinkEdit1.Properties.Appearance.BackColor")));
            this.hyperLinkEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.hyperLinkEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.hyperLinkEdit1.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.hyperLinkEdit1_OpenLink);
            // 
            // panelControlRight
            // 
            this.panelControlRight.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlRight.Controls.Add(this.gridViewer1);
            this.panelControlRight.Controls.Add(this.chartViewer1);
            this.panelControlRight.Controls.Add(this.QueryStartView1);
            this.panelControlRight.Controls.Add(this.panelControlNoConfig);
            this.panelControlRight.Controls.Add(this.panelConfig);
            this.panelControlRight.Controls.Add(this.panelControlHeader);
            resources.ApplyResources(this.panelControlRight, "panelControlRight");
            this.panelControlRight.Name = "panelControlRight";
            // 
            // gridViewer1
            // 
            resources.ApplyResources(this.gridViewer1, "gridViewer1");
            this.gridViewer1.Name = "gridViewer1";
            // 
            // chartViewer1
            // 
            resources.ApplyResources(this.chartViewer1, "chartViewer1");
            this.chartViewer1.MinimumSize = new System.Drawing.Size(100, 100);
            this.chartViewer1.Name = "chartViewer1";
            // 
            // panelControlNoConfig
            // 
            this.panelControlNoConfig.Controls.Add(this.labelControl4);
            this.panelControlNoConfig.Controls.Add(this.labelControl6);
            resources.ApplyResources(this.panelControlNoConfig, "panelControlNoConfig");
            this.panelControlNoConfig.Name = "panelControlNoConfig";
            // 
            // labelControl4
            // 
            resources.ApplyResources(this.labelControl4, "labelControl4");
            this.labelControl4.Name = "labelControl4";
            // 
            // labelControl6
            // 
            this.labelControl6.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl6.Appearance.Font")));
            resources.ApplyResources(this.labelControl6, "labelControl6");
            this.labelControl6.Name = "labelControl6";
            // 
            // panelConfig
            // 
            this.panelConfig.Controls.Add(this.btnStatisticOptions);
            this.panelConfig.Controls.Add(this.btnConfigErp);
            this.panelConfig.Controls.Add(this.btnCreateView);
            this.panelConfig.Controls.Add(this.cbCategories);
            this.panelConfig.Controls.Add(this.labelControl3);
            this.panelConfig.Controls.Add(this.lbDescription);
            this.panelConfig.Controls.Add(this.labelControl1);
            resources.ApplyResources(this.panelConfig, "panelConfig");
            this.panelConfig.Name = "panelConfig";
            // 
            // btnStatisticOptions
            // 
            resources.ApplyResources(this.btnStatisticOptions, "btnStatisticOptions");
            this.btnStatisticOptions.Name = "btnStatisticOptions";
            this.btnStatisticOptions.Click += new System.EventHandler(this.OnClick);
            // 
            // btnConfigErp
            // 
            resources.ApplyResources(this.btnConfigErp, "btnConfigErp");
            this.btnConfigErp.Name = "btnConfigErp";
            this.btnConfigErp.Click += new System.EventHandler(this.OnClick);
            // 
            // btnCreateView
            // 
            resources.ApplyResources(this.btnCreateView, "btnCreateView");
            this.btnCreateView.Name = "btnCreateView";
            this.btnCreateView.Click += new System.EventHandler(this.OnClick);
            // 
            // cbCategories
            // 
            resources.ApplyResources(this.cbCategories, "cbCategories");
            this.cbCategories.Name = "cbCategories";
            this.cbCategories.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbCategories.Properties.Buttons"))))});
            this.cbCategories.Properties.DropDownRows = 20;
            this.cbCategories.SelectedValueChanged += new System.EventHandler(this.OnSelectedValueChanged);
            // 
            // labelControl3
            // 
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Name = "labelControl3";
            // 
            // lbDescription
            // 
            resources.ApplyResources(this.lbDescription, "lbDescription");
            this.lbDescription.Name = "lbDescription";
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // panelControlHeader
            // 
            resources.ApplyResources(this.panelControlHeader, "panelControlHeader");
            this.panelControlHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlHeader.Controls.Add(this.ucHeader1);
            this.panelControlHeader.Name = "panelControlHeader";
            // 
            // ucHeader1
            // 
            resources.ApplyResources(this.ucHeader1, "ucHeader1");
            this.ucHeader1.Name = "ucHeader1";
            // 
            // QueryStartView1
            // 
            resources.ApplyResources(this.QueryStartView1, "QueryStartView1");
            this.QueryStartView1.MinimumSize = new System.Drawing.Size(100, 100);
            this.QueryStartView1.Name = "QueryStartView1";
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
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemChange),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemDelete)});
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // barButtonItemChange
            // 
            resources.ApplyResources(this.barButtonItemChange, "barButtonItemChange");
            this.barButtonItemChange.Id = 2;
            this.barButtonItemChange.Name = "barButtonItemChange";
            this.barButtonItemChange.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemChange_ItemClick);
            // 
            // barButtonItemDelete
            // 
            resources.ApplyResources(this.barButtonItemDelete, "barButtonItemDelete");
            this.barButtonItemDelete.Id = 0;
            this.barButtonItemDelete.Name = "barButtonItemDelete";
            this.barButtonItemDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDelete_ItemClick);
            // 
            // barManager1
            // 
            this.barManager1.AllowCustomization = false;
            this.barManager1.AllowMoveBarOnToolbar = false;
            this.barManager1.AllowQuickCustomization = false;
            this.barManager1.AllowShowToolbarsPopup = false;
            this.barManager1.CloseButtonAffectAllTabs = false;
            this.barManager1.DockControls.Add(this.barDockControl1);
            this.barManager1.DockControls.Add(this.barDockControl2);
            this.barManager1.DockControls.Add(this.barDockControl3);
            this.barManager1.DockControls.Add(this.barDockControl4);
            this.barManager1.Form = this.navBarControl1;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItemDelete,
            this.barButtonItem1,
            this.barButtonItemChange});
            this.barManager1.MaxItemId = 3;
            // 
            // barButtonItem1
            // 
            resources.ApplyResources(this.barButtonItem1, "barButtonItem1");
            this.barButtonItem1.Id = 1;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // DataPane
            // 
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "DataPane";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.DataPane_Load);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).EndInit();
            this.navBarControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imagesGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imagesLinks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelHyperlink)).EndInit();
            this.panelHyperlink.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.hyperLinkEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlRight)).EndInit();
            this.panelControlRight.ResumeLayout(false);
            this.panelControlRight.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlNoConfig)).EndInit();
            this.panelControlNoConfig.ResumeLayout(false);
            this.panelControlNoConfig.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelConfig)).EndInit();
            this.panelConfig.ResumeLayout(false);
            this.panelConfig.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbCategories.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlHeader)).EndInit();
            this.panelControlHeader.ResumeLayout(false);
            this.panelControlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
