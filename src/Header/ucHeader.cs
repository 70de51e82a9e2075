/*
 * Provides the toolbar header shown above a data view. ApplyHeaderSettings receives a HeaderInfo
 * bit set and the current Item, shows or hides each toolbar part, loads that item's saved time
 * spans, scope and filter list, and returns the resulting Filter. Later user changes in the two
 * time span controls, the scope combo or the filter combo go through RaiseFilterChanged, which
 * builds a fresh Filter with GetFilter, fires FilterChanged and refreshes the headline label.
 * Button clicks become ActionButton values raised through ButtonPressed. SaveSettings writes the
 * visible time spans and the scope back to the item's user group directory, and the print
 * drop-down is rebuilt from .repx files found in two layout directories.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Gardatra.Common.DocumentManagement;
using Gardatra.Common.Permissions.Interfaces;
using Gardatra.DataView.GroupsAndItems;


namespace Gardatra.DataView.Header
{
	/// <summary>
	/// Zusammenfassung für ucHeader.
	/// </summary>
	public partial class ucHeader : DevExpress.XtraEditors.XtraUserControl
	{
        #region "Fields and Constants"

        /// <summary>
        /// Receives the Filter that GetFilter builds whenever a time span, the scope or the filter
        /// selection changes while no loading is in progress.
        /// </summary>
        public delegate void FilterChangedHandler (Filter newFilter);
        /// <summary>
        /// info is null for every action except PrintReport, which passes the full path of the
        /// chosen .repx layout file.
        /// </summary>
        public delegate void ButtonPressedHandler (ActionButton action, object info);
        /// <summary>
        /// Receives the Name of a button that AddAdditionalMenus added, which is the only way a
        /// subscriber can tell those buttons apart.
        /// </summary>
        public delegate void CustomButtonPressedHandler (string name);
        
        /// <summary>
        /// These names carry a leading backslash because SaveSettings and the scope load append
        /// them to a directory by plain string concatenation, while ApplyTimeSettings uses
        /// Path.Combine with the bare names instead.
        /// </summary>
        private const string STR_TimeSpanxml = "\\TimeSpan.xml";
        private const string STR_TimeSpanComparexml = "\\TimeSpanCompare.xml";
        private const string STR_Scopetxt = "\\Scope.txt";

        /// <summary>
        /// Placeholders that GetHeadlineText replaces in the item's headline text: the current key
        /// display, the query count and the external query count.
        /// </summary>
        private const string STR_CURRENT_ADDRESS = "%CURRENT_ADDRESS%";
        private const string STR_QUERY_COUNT = "%QUERY_COUNT%";
        private const string STR_QUERY_EXTERNAL_COUNT = "%QUERY_EXTERNAL_COUNT%";

        /// <summary>
        /// Captions captured from the designer at Load and later used as string.Format patterns, so
        /// any {0} in them receives the span text or the table's user-level name.
        /// </summary>
        private string _TimeSpanFormat = string.Empty;
        private string _TimeSpanCompareFormat = string.Empty;
        private string _FilterFormat = string.Empty;
        
        /// <summary>
        /// Appended to both layout print directories in GetDefaultPrintLayout; the first line of
        /// that file names the default .repx layout.
        /// </summary>
        private const string _PrintSettingsFilename = "\\DefaultLayout.txt";

        public event FilterChangedHandler FilterChanged;
        public event ButtonPressedHandler ButtonPressed;
        public event CustomButtonPressedHandler CustomButtonPressed;
        /// <summary>
        /// Asked by BuildReportPopup whether any layouts exist; the delete-layout entry is enabled
        /// only when a subscriber returns true.
        /// </summary>
        public event HasPrintLayoutsEventHandler HasPrintLayouts;
        
        /// <summary>
        /// Set by GetHeadlineText when the headline contains the current-address placeholder, so
        /// AddressHasChanged rebuilds the label only when the label text depends on the address.
        /// </summary>
        private bool _CurrentAddressIncluded = false;
        
        /// <summary>
        /// Check items created for layout files, kept so that the next BuildReportPopup can remove
        /// them from barManager1 before it creates new ones.
        /// </summary>
        private List<DevExpress.XtraBars.BarItem> _ReportsItems = new List<DevExpress.XtraBars.BarItem>();
        /// <summary>
        /// Number of bar manager items present at Load; AddAdditionalMenus deletes every item past
        /// this index before it adds the new menus.
        /// </summary>
        private int _ButtonCount = 0;
        /// <summary>
        /// The Item whose settings are shown; the ChartDataSourceChanged subscription, SaveSettings
        /// and the print handlers all work on it.
        /// </summary>
        private Item _CurrentItem = null;
        /// <summary>
        /// Table name of the last filter list built, compared in ApplyHeaderSettings to decide
        /// whether the previous filter choice is kept.
        /// </summary>
        private string _FilterTableName = null;
        /// <summary>
        /// True while ApplyHeaderSettings sets control values, so that RaiseFilterChanged ignores
        /// the change events those assignments cause.
        /// </summary>
        private bool _IsLoading = false;
        /// <summary>
        /// The chart descriptor last forwarded to the item, cleared on every ApplyHeaderSettings
        /// call; cbChartItems_EditValueChanged forwards a selection only when it differs from this
        /// one.
        /// </summary>
        private ChartView.ChartFileDescriptor _LastDescriptor = null;

        #endregion

        public ucHeader() : base()
        {
            // Dieser Aufruf ist für den Windows Form-Designer erforderlich.
            InitializeComponent();
        }

        /// <summary>
        /// In the designer the event wiring and caption formatting are skipped, because the time
        /// span controls have no runtime data there.
        /// </summary>
        private void ucHeader_Load (object sender, System.EventArgs e)
		{
            if(DesignMode)
            {
                // DesignMode
                return;
            }
            _ButtonCount = barManager1.Items.Count;    
            _TimeSpanFormat = btnTimeSpan.Caption;
            _TimeSpanCompareFormat = btnTimeSpanCompare.Caption;
            _FilterFormat = barItemFilter.Caption;
            
            // After the initial caption is set, every span change in either control updates its
            // own caption and raises FilterChanged.
            ucTimeSpanSelect.TimeSpanChanged += new DateSpanEventArgs.TimeSpanChangedEventHandler(ucTimeSpanSelect_TimeSpanChanged);
            SetTimeSpanButtonCaption();
                        
            ucTimeSpanCompare.TimeSpanChanged += new DateSpanEventArgs.TimeSpanChangedEventHandler(ucTimeSpanCompare_TimeSpanChanged);
            SetTimeSpanCompareButtonCaption();
        }
        
        /// <summary>
        /// Returns null when the Header or Toolbar bit is missing; otherwise returns GetFilter's
        /// result, even when an exception was logged part way through the setup.
        /// </summary>
        public Filter ApplyHeaderSettings(HeaderInfo headerInfo, Item currentItem, string filterTableName)
        {
            // The old item's chart subscription is removed before _CurrentItem is replaced, so the
            // previous item stops updating this control's chart list.
            _LastDescriptor = null;
            if (_CurrentItem != null)
            {
                _CurrentItem.ChartDataSourceChanged -= new EventHandler<ChartView.ChartDataSourceChangedEventArgs>(this.ChartLayoutsDataSourceChanged);
            }
            _CurrentItem = currentItem;
            // _CurrentItem is already switched at this point, so a hidden header still saves and
            // prints against the new item.
            if ((headerInfo & HeaderInfo.Header ) == 0)
            {
                this.Visible = false;
                return null;
            }
            
            Visible = true;
            // Set before any control value is assigned; the finally block clears it on every exit
            // path, including the early return when the toolbar is hidden.
            _IsLoading = true;
            try
            {
                #region "Toolbar"

                // With the toolbar bit cleared, the method returns before the scope, label,
                // buttons and filter are updated, so those keep the state of the previous item.
                if ((headerInfo & HeaderInfo.Toolbar) == 0)
                {
                    bar1.Visible = false;                   
                    return null;
                }

                bar1.Visible = true;

                // Each time span button is shown only when its flag is set, and its control loads
                // that item's user file with the system file passed as the second choice.
                ApplyTimeSettings(btnTimeSpan, (headerInfo & HeaderInfo.DateTimeFilter) != 0, currentItem, "TimeSpan.xml", ucTimeSpanSelect);
                ApplyTimeSettings(btnTimeSpanCompare, (headerInfo & HeaderInfo.DateTimeFilterCompare) != 0, currentItem, "TimeSpanCompare.xml", ucTimeSpanCompare);
                
                // The captions are set here explicitly after loading, because the load itself runs
                // while _IsLoading is set.
                SetTimeSpanButtonCaption();
                SetTimeSpanCompareButtonCaption();

                #region "Scope"

                if ((headerInfo & HeaderInfo.AddressScope) == 0)
                {
                    btnScope.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                }
                else
                {                    
                    btnScope.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                    // The saved scope is used as an index into the four combo entries; a stored
                    // value past the last entry makes the indexer throw, and the outer catch logs
                    // it.
                    int scope = LoadScopeSettings(currentItem.GetUserGroupDir(false) + STR_Scopetxt);
                    btnScope.EditValue = repositoryItemComboBox1.Items[scope];  
                }

                #endregion

                // The label stays visible only if the Caption bit is set and the resolved headline
                // is not empty; the true argument refreshes query info once for the counts.
                label1.Visible = (headerInfo & HeaderInfo.Caption) == HeaderInfo.Caption;
                if (label1.Visible)
                {
                    label1.Text = GetHeadlineText(true);
                    if( string.IsNullOrEmpty(label1.Text) )
                    {
                        label1.Visible = false;
                    }
                }
                
                // Each remaining toolbar button follows its own HeaderInfo bit, mapped to Never or
                // Always.
                btnExport.Visibility = (headerInfo & HeaderInfo.Export) == 0 ? DevExpress.XtraBars.BarItemVisibility.Never : DevExpress.XtraBars.BarItemVisibility.Always;
                btnPrint.Visibility = (headerInfo & HeaderInfo.Print) == 0 ? DevExpress.XtraBars.BarItemVisibility.Never : DevExpress.XtraBars.BarItemVisibility.Always;
                cbChartItems.Visibility = (headerInfo & HeaderInfo.ChartWizard) == 0 ? DevExpress.XtraBars.BarItemVisibility.Never : DevExpress.XtraBars.BarItemVisibility.Always;
                btnReset.Visibility = (headerInfo & HeaderInfo.Reset)  == 0 ? DevExpress.XtraBars.BarItemVisibility.Never : DevExpress.XtraBars.BarItemVisibility.Always;
                btnAddQuery.Visibility = (headerInfo & HeaderInfo.AddToQuery)  == 0 ? DevExpress.XtraBars.BarItemVisibility.Never : DevExpress.XtraBars.BarItemVisibility.Always;
                btnPreview.Visibility = (headerInfo & HeaderInfo.DocumentPreview) == 0 ? DevExpress.XtraBars.BarItemVisibility.Never : DevExpress.XtraBars.BarItemVisibility.Always;
                // The preview toggle starts checked only when both preview bits are set and the
                // button itself is visible.
                btnPreview.Checked = ((headerInfo & HeaderInfo.DocumentPreviewVisible) == HeaderInfo.DocumentPreviewVisible) &&  (btnPreview.Visibility == DevExpress.XtraBars.BarItemVisibility.Always);

                // The previous item's subscription was removed at the start, so the item has a
                // single one however often ApplyHeaderSettings runs for it.
                _CurrentItem.ChartDataSourceChanged += new EventHandler<ChartView.ChartDataSourceChangedEventArgs>(this.ChartLayoutsDataSourceChanged);
                    
                // Without the PrintLayout bit the button uses Default style, which
                // btnPrint_ItemClick checks to raise a plain Print; with it, the layout drop-down
                // is rebuilt for this item.
                if ((headerInfo & HeaderInfo.PrintLayout) == 0)
                {
                    btnPrint.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Default;
                }
                else
                {
                    btnPrint.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
                    BuildReportPopup (currentItem);
                }

                #region "Filter"

                // The handler is detached before the list is cleared and reset, so these
                // assignments never reach barItemFilter_EditValueChanged; it is reattached only
                // when a table definition is found.
                barItemFilter.EditValueChanged -= new EventHandler(this.barItemFilter_EditValueChanged);
                // A list of the same table stands on the filter chosen before, another on the
                // empty entry.
                string chosenFilter = filterTableName == _FilterTableName ? Convert.ToString(barItemFilter.EditValue) : string.Empty;
                _FilterTableName = filterTableName;
		        reposComboFilter.Items.Clear();
                // The empty first entry means "no filter": it is not a FilterItem, so GetFilter
                // gives an empty filter expression for it.
                reposComboFilter.Items.Add(string.Empty);
                barItemFilter.EditValue = string.Empty;

                if( (headerInfo & HeaderInfo.Filter) == 0 )
                {
                    barItemFilter.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                }
                else
                {
                    barItemFilter.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                    
                    // A failed table lookup is logged and then handled the same way as a table
                    // that does not exist.
                    APDatabaseManagerModuleLib.IAPDatabaseManager databaseManager = APUtil.APModules.GetModule(null, APUtil.APModules.ModTYPE.DatabaseManager) as APDatabaseManagerModuleLib.IAPDatabaseManager;
                    APDatabaseLib.IAPDatabaseEngine engine = databaseManager.GetDatabaseEngine();
                    APDatabaseLib.IAPTableDef tableDefinition = null;
                    try
                    {
                        tableDefinition = engine.TableDefinitions.GetTableDefByName("," + filterTableName);
                    }
                    catch(Exception ex)
                    {
                         Gardatra.Common.GardatraMain.Logger.Error (this, ex);
                    }

                    // A missing table leaves the combo disabled, with the table name in the
                    // caption and only the empty entry in the list.
                    if ( tableDefinition == null )
                    {
                        barItemFilter.Enabled = false;
                        barItemFilter.Caption = filterTableName + " nicht vorhanden";
                    }
                    else
                    {
                        barItemFilter.Enabled = true;
                        barItemFilter.Caption = string.Format(_FilterFormat, tableDefinition.UserLevelName);
                        APDatabaseLib.IAPFilters filters = tableDefinition.Filters;
                        foreach( APDatabaseLib.IAPFilter filter in filters)
                        {
                            reposComboFilter.Items.Add (new FilterItem(filter));
                            // chosenFilter is the string form of the previous EditValue; an entry
                            // is selected again when its filter Name equals that string, and if
                            // several match, the last one wins.
                            if (filter.Name == chosenFilter)
                            {
                                barItemFilter.EditValue = reposComboFilter.Items[reposComboFilter.Items.Count - 1];
                            }
                        }
                        barItemFilter.EditValueChanged += new EventHandler(this.barItemFilter_EditValueChanged); 
                    }
                }

                #endregion
                #endregion
            }
            catch(Exception ex)
            {
                // Any failure during setup is logged; the method still returns the filter built
                // from whatever state the controls reached.
                Gardatra.Common.GardatraMain.Logger.Error (this, ex);
            }
            finally
            {
                _IsLoading = false;
            }
            return GetFilter ();
        }
        
        /// <summary>
        /// Repeated calls replace the extra buttons rather than adding more, because everything
        /// past _ButtonCount is removed first. New Ids continue after MaxItemId: with MaxItemId 23,
        /// the first menu gets 24 and the next 25.
        /// </summary>
        internal void AddAdditionalMenus (List<MenuItem> additionalMenus)
        {
            while( barManager1.Items.Count > _ButtonCount )
            {
                barManager1.Items.RemoveAt( _ButtonCount );
            }
            int nextId = barManager1.MaxItemId+1;
            foreach( MenuItem menuItem in additionalMenus )
            {
                DevExpress.XtraBars.BarButtonItem menu = new DevExpress.XtraBars.BarButtonItem() 
                    { Glyph = menuItem.Image, Name = menuItem.Name, Id = nextId++ };

                menu.SuperTip = new DevExpress.Utils.SuperToolTip ();
                menu.SuperTip.Items.Add (new DevExpress.Utils.ToolTipItem() { LeftIndent = 6, Text = menuItem.Tooltip });
                menu.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler (this.btn_ItemClick);
                menu.Caption = menuItem.Caption;

                barManager1.Items.Add (menu);
                // BeginSeperator puts a group separator before the new link on the toolbar.
                bar1.ItemLinks.Add(menu, menuItem.BeginSeperator);
            }
        }

        /// <summary>
        /// Forwards only the item's Name; nothing happens when no subscriber is attached.
        /// </summary>
        private void btn_ItemClick (Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if( CustomButtonPressed != null )
            {
                CustomButtonPressed (e.Item.Name);
            }
        }

		private void barItemFilter_EditValueChanged(object sender, System.EventArgs e)
		{
            RaiseFilterChanged ();
		}

		/// <summary>
		/// The caption is updated before the filter is raised, so it shows the new span even while
		/// loading suppresses the event.
		/// </summary>
		private void ucTimeSpanSelect_TimeSpanChanged(object sender, DateSpanEventArgs args)
		{
            SetTimeSpanButtonCaption();
            RaiseFilterChanged ();
		}

        private void ucTimeSpanCompare_TimeSpanChanged(object sender, DateSpanEventArgs args)
        {
            SetTimeSpanCompareButtonCaption();
            RaiseFilterChanged ();
        }

        /// <summary>
        /// Builds the Filter from the current state of all controls. If anything throws, the error
        /// is logged and the partly filled Filter is returned. Mode is the index of the selected
        /// scope entry cast to ScopeMode, so the combo's entry order must match the enum numbering;
        /// an EditValue that is not in the list gives IndexOf -1.
        /// </summary>
        private Filter GetFilter()
        {
            Filter NewFilter = new Filter();
            try
            {                  
                // DateSpanEventArgs turns the stored span settings into concrete From and To
                // dates; the compare span below goes through the same path.
                DateSpanEventArgs timeSpan = new DateSpanEventArgs (ucTimeSpanSelect.DateSpanSettings);
                NewFilter.DateSpan = ucTimeSpanSelect.DateSpanSettings;
                NewFilter.From = timeSpan.From;
                NewFilter.To = timeSpan.To;

                timeSpan = new DateSpanEventArgs (ucTimeSpanCompare.DateSpanSettings);
                NewFilter.DateSpanCompare = ucTimeSpanCompare.DateSpanSettings;
                NewFilter.FromCompare = timeSpan.From;
                NewFilter.ToCompare = timeSpan.To;
                    
                NewFilter.Mode = (DataReceiver.ScopeMode) repositoryItemComboBox1.Items.IndexOf(btnScope.EditValue);
                if(barItemFilter.EditValue is FilterItem)
                {
                    NewFilter.FilterExpression = ((FilterItem)barItemFilter.EditValue).GetSqlFilter();
                }
                else
                {
                    NewFilter.FilterExpression = string.Empty;
                }
            }
            catch(Exception ex)
            {
                 Gardatra.Common.GardatraMain.Logger.Error (this, ex);
            }
            return NewFilter;
        }

        private string GetHeadlineText (bool callQueryInfo)
        {
            if (_CurrentItem == null)
            {
                return string.Empty;
            }
            string headline;
            if (btnScope.Visibility == DevExpress.XtraBars.BarItemVisibility.Always)
            {                
                switch ((DataReceiver.ScopeMode) repositoryItemComboBox1.Items.IndexOf (btnScope.EditValue))
                {
                    case DataReceiver.ScopeMode.CurrentAddress:
                        headline = _CurrentItem.HeadLineCurrentAddress;
                        break;
                    case DataReceiver.ScopeMode.QueryAddresses:
                        headline = _CurrentItem.HeadLineQueryAddresses;
                        break;
                    case DataReceiver.ScopeMode.Hierarchie:
                        headline = _CurrentItem.HeadLineHierarchie;
                        break;
                    case DataReceiver.ScopeMode.AllAddresses:
                        headline = _CurrentItem.HeadLineAllAddresses;
                        break;
                    default:
                        headline = string.Empty;
                        break;
                }

                if (string.IsNullOrEmpty (headline))
                {
                    headline = _CurrentItem.HeadLine;
                }
            }
            else
            {
                headline = _CurrentItem.HeadLine;
            }

            // Reset before the empty-headline return, so a missing headline also marks the address
            // as not shown.
            _CurrentAddressIncluded = false;
            if ( string.IsNullOrEmpty(headline) )
            {
                return string.Empty;
            }
            string result = headline;

            try   
            {
                bool callInfo = false;
                // Each placeholder is tested against the original headline, while replacements
                // build up in result.
                if( headline.IndexOf (STR_CURRENT_ADDRESS) >= 0)
                {
                    result = result.Replace(STR_CURRENT_ADDRESS , DataPane.GetCurrentKeyDisplay (true));
                    _CurrentAddressIncluded = true;
                }
                if( headline.IndexOf (STR_QUERY_COUNT) >= 0)
                {
                    if( callQueryInfo )
                    {
                        DataPane.QueryInfo.Refresh ();
                    }
                    callInfo = true;
                    result = result.Replace(STR_QUERY_COUNT, DataPane.QueryInfo.QueryCount.ToString ());
                }
                if( headline.IndexOf (STR_QUERY_EXTERNAL_COUNT) >= 0)
                {
                    if( !callInfo )
                    {
                        if( callQueryInfo )
                        {
                            DataPane.QueryInfo.Refresh ();
                        }
                        callInfo = true;
                    }
                    result = result.Replace(STR_QUERY_EXTERNAL_COUNT, DataPane.QueryInfo.QueryWawiCount.ToString ());
                }
            }
            catch(Exception ex)
            {
                 Gardatra.Common.GardatraMain.Logger.Error (this, ex);
            }

            return result;           
        }

        /// <summary>
        /// The label is refreshed only when it shows the current address, and FilterChanged is
        /// raised only in the CurrentAddress and Hierarchie scopes; the other modes raise nothing
        /// here.
        /// </summary>
        public void AddressHasChanged()
        {
            if( _CurrentAddressIncluded == true )
            {
                label1.Text = GetHeadlineText (false);
            }
            Filter filter = GetFilter ();
            if( filter.Mode == DataReceiver.ScopeMode.CurrentAddress || filter.Mode == DataReceiver.ScopeMode.Hierarchie )
            {
                RaiseFilterChanged();
            }
        }
        
        /// <summary>
        /// A hidden button skips loading entirely. Otherwise the user file from
        /// GetUserGroupDir(false) and the system file are both handed to the control; load errors
        /// are logged and the button stays visible.
        /// </summary>
        private void ApplyTimeSettings(DevExpress.XtraBars.BarButtonItem btn, bool isVisible, Item item, string fileName, UcTimeSpan uc)
        {
            if (!isVisible)
            {
                btn.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                return;
            }

            try
            {
                btn.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                string localFile = System.IO.Path.Combine (item.GetSystemGroupDir(), fileName);
                string userFile = System.IO.Path.Combine (item.GetUserGroupDir(false), fileName);
                uc.LoadTimeSpanSettings(userFile, localFile);
            }
            catch(Exception ex)
            {
                 Gardatra.Common.GardatraMain.Logger.Error (this, ex);
            }
        }

        /// <summary>
        /// Returns the integer on the file's first line. A missing file, a negative number, an
        /// empty file (ReadLine gives null, so Parse throws) or text that cannot be parsed all give
        /// 0. For example, "2" gives 2.
        /// </summary>
        public static int LoadScopeSettings(string fileName)
        {
            try
            {         
                if (!File.Exists(fileName))
                {
                    return 0;
                }
                StreamReader reader = File.OpenText(fileName);
                string firstLine = reader.ReadLine();
                reader.Close();
                reader.Dispose();
                int scope = int.Parse(firstLine);
                if (scope < 0)
                {
                    return 0;
                }
                return scope;
            }
            catch(Exception ex)
            {
                 Gardatra.Common.GardatraMain.Logger.Error ("LoadScopeSettings", ex);
                 return 0;
            }
        }

        /// <summary>
        /// The old file is always deleted first, and scope 0 is stored as no file at all, which
        /// LoadScopeSettings reads back as 0. A negative scope such as -1 is written, and the load
        /// turns it into 0.
        /// </summary>
        public static void SaveScopeSettings(string fileName, int scope)
        {
            try
            {       
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);                                  
                }
                if (scope == 0 )
                {
                    return ;
                }            
                StreamWriter writer = File.CreateText(fileName);
                writer.WriteLine(scope);
                writer.Close();
                writer.Dispose();
           }
            catch(Exception ex)
            {
                 Gardatra.Common.GardatraMain.Logger.Error ("SaveScopeSettings", ex);
            }
        }

        /// <summary>
        /// Only the controls that are currently visible have their state saved, each to its own
        /// file in GetUserGroupDir(true).
        /// </summary>
        internal void SaveSettings ()
        {
            if (_CurrentItem == null)
            {
                return;
            }
            _CurrentItem.GetSettingsFileName (true);

            if(btnTimeSpan.Visibility == DevExpress.XtraBars.BarItemVisibility.Always )
            {
                ucTimeSpanSelect.SaveTimeSpanSettings (_CurrentItem.GetUserGroupDir (true) + STR_TimeSpanxml);
            }
            if(btnTimeSpanCompare.Visibility == DevExpress.XtraBars.BarItemVisibility.Always )
            {
                ucTimeSpanCompare.SaveTimeSpanSettings (_CurrentItem.GetUserGroupDir (true) + STR_TimeSpanComparexml );
            }
            if ( btnScope.Visibility == DevExpress.XtraBars.BarItemVisibility.Always )
            {
                SaveScopeSettings(_CurrentItem.GetUserGroupDir (true) + STR_Scopetxt, repositoryItemComboBox1.Items.IndexOf( btnScope.EditValue));
            }
        }

		/// <summary>
		/// While the control has no settings, the button keeps its previous caption, which at Load
		/// is still the raw format text.
		/// </summary>
		private void SetTimeSpanButtonCaption()
		{
            if (ucTimeSpanSelect.DateSpanSettings == null)
            {
                return;
            }

			this.btnTimeSpan.Caption = string.Format (_TimeSpanFormat , ucTimeSpanSelect.DateSpanSettings.ToString());
		}

		private void SetTimeSpanCompareButtonCaption()
		{
            if (ucTimeSpanCompare.DateSpanSettings == null)
            {
                return;
            }

			this.btnTimeSpanCompare.Caption = string.Format (_TimeSpanCompareFormat , ucTimeSpanCompare.DateSpanSettings.ToString());
		}

        /// <summary>
        /// Does nothing while loading or when no one listens; in that case GetFilter is not called
        /// and the label is not refreshed. The label is refreshed after the handlers return, with
        /// callQueryInfo false so QueryInfo is not refreshed here; if a handler throws, the label
        /// refresh is skipped and the error is logged.
        /// </summary>
        private void RaiseFilterChanged ()
        {
            if (_IsLoading)
            {
                return;
            }
            if( FilterChanged != null )
            {
                Filter newFilter = GetFilter (); 
                try
                {
                    FilterChanged (newFilter);
                    if (label1.Visible)
                    {
                        label1.Text = GetHeadlineText(false);
                    }
                }
                catch(Exception ex)
                {
                    Gardatra.Common.GardatraMain.Logger.Error (this, ex);
                }
            }
        }

        /// <summary>
        /// A scope change also changes which headline GetHeadlineText picks, which the label
        /// refresh inside RaiseFilterChanged shows.
        /// </summary>
        private void btnScope_EditValueChanged(object sender, System.EventArgs e)
        {
            RaiseFilterChanged ();
        }
        #region "Button Clicks"
        /// <summary>
        /// Values passed through ButtonPressed; PreviewOn and PreviewOff come from the toggle's
        /// checked state after it changes.
        /// </summary>
        public enum ActionButton
	    {
                Refresh,
                Export,
                Print,
                PrintReport,
                PrintNewLayout,
                PrintDeleteLayout,
                Reset,
                AddQuery,
                ChartFormat,
                PreviewOn,
                PreviewOff,
	    }

        /// <summary>
        /// Handler exceptions are logged and swallowed, so callers such as the layout handlers
        /// always go on to rebuild the popup.
        /// </summary>
        private void RaiseAction (ActionButton actionButton, object info)
        {
            if (ButtonPressed != null)
            {
                try
                {
                    ButtonPressed (actionButton, info);
                }
                catch(Exception ex)
                {
                    Gardatra.Common.GardatraMain.Logger.Error (this, ex);
                }
            }
        }

        private void btnRefreh_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RaiseAction (ActionButton.Refresh, null);
        }

        private void btnExport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RaiseAction (ActionButton.Export, null);
        }

        private void btnReset_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RaiseAction (ActionButton.Reset, null);
        }

        private void btnAddQuery_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RaiseAction (ActionButton.AddQuery, null);
        }

        private void btnPreview_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RaiseAction (btnPreview.Checked? ActionButton.PreviewOn : ActionButton.PreviewOff , null);
        }
        
        /// <summary>
        /// Refills the chart combo from the item's data source and selects ItemToSelect; that
        /// selection goes through cbChartItems_EditValueChanged, which forwards it only when it
        /// differs from _LastDescriptor.
        /// </summary>
        private void ChartLayoutsDataSourceChanged(object sender, ChartView.ChartDataSourceChangedEventArgs e)
        {
            repositoryCBChart.Items.Clear();
            foreach(ChartView.ChartFileDescriptor fd in e.DataSource)
            {
                repositoryCBChart.Items.Add (fd);
            }
            cbChartItems.EditValue = e.ItemToSelect;
        }

        /// <summary>
        /// Only the Ellipsis-kind button raises ChartFormat; the drop-down button opens the list as
        /// usual.
        /// </summary>
        private void repositoryCBChart_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if( e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis)
            {
                RaiseAction (ActionButton.ChartFormat, null);
            }
        }
        
        private void repositoryCBChart_EditValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Values that are not chart descriptors are ignored, and an unchanged descriptor is not
        /// sent to the item a second time.
        /// </summary>
        private void cbChartItems_EditValueChanged(object sender, EventArgs e)
        {
            if(cbChartItems.EditValue is ChartView.ChartFileDescriptor)
            {
                ChartView.ChartFileDescriptor fd = (ChartView.ChartFileDescriptor)cbChartItems.EditValue;
                if( fd.CompareTo (_LastDescriptor) != 0 )
                {
                    _LastDescriptor = fd;
                    _CurrentItem.OnChartItemChanged(new ChartView.ChartItemEventArgs(_LastDescriptor));
                }
            }
       }

        #endregion

        public delegate bool HasPrintLayoutsEventHandler ();
        /// <summary>
        /// Rebuilds the print drop-down: it removes the old links and the layout items created last
        /// time, adds the print-list entry, then one check item per .repx in
        /// GetLayoutPrintDir(false, false) with image 1 and then in GetLayoutPrintDir(false, true)
        /// with image 2. Only the first layout found in either directory starts a group. The item
        /// whose path equals the default layout is checked. New and delete entries appear only when
        /// the format allows them, the application type is known and the permission check passes.
        /// </summary>
        void BuildReportPopup (Item currentItem)
        {
            try
            {
                popupPrint.ItemLinks.Clear();
                foreach (DevExpress.XtraBars.BarItem item in _ReportsItems)
                {
                    barManager1.Items.Remove(item);
                }
                _ReportsItems.Clear();

                popupPrint.ItemLinks.Add(btnPrintList);

                bool beginGroup = true;
                string dir = currentItem.GetLayoutPrintDir(false, false);
                string defaultLayout = GetDefaultPrintLayout(currentItem);
                if (Directory.Exists(dir) )
                {
                    string[] files = Directory.GetFiles(dir, "*.repx");
                    foreach (string file in files)
                    {
                        DevExpress.XtraBars.BarCheckItem item = new DevExpress.XtraBars.BarCheckItem(barManager1);
                        item.Name = "mnuLayout";
                        item.ImageIndex = 1;
                        item.Caption = LayoutPrint.Helper.GetLayoutName(file);
                        item.Tag = file;
                        item.Checked = (file == defaultLayout);
                        item.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ButtonItem_ItemClick);
                        popupPrint.ItemLinks.Add(item, beginGroup);
                        _ReportsItems.Add(item);
                        beginGroup = false;
                    }
                }

                dir = currentItem.GetLayoutPrintDir(false, true);
                if (Directory.Exists(dir) )
                {
                    string[] files = Directory.GetFiles(dir, "*.repx");
                    foreach (string file in files)
                    {
                        DevExpress.XtraBars.BarCheckItem item = new DevExpress.XtraBars.BarCheckItem(barManager1);
                        item.Name = "mnuLayout";
                        item.ImageIndex = 2;
                        item.Caption = LayoutPrint.Helper.GetLayoutName(file);
                        item.Tag = file;
                        item.Checked = (file == defaultLayout);
                        item.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ButtonItem_ItemClick);
                        popupPrint.ItemLinks.Add(item, beginGroup);
                        _ReportsItems.Add(item);
                        beginGroup = false;
                    }
                }

                if (currentItem.Format.AllowNewLayoutPrint)
                {
                    if (Gardatra.Common.GardatraMain.ApplicationType != Gardatra.Common.APApplicationType.Unknown)
                    {
                        IPermissionController permission = Gardatra.Common.GardatraMain.Container.ResolveType<IPermissionController>();
                        if (permission.HasPermission (Gardatra.Common.Permissions.Interfaces.SysPermission.NewPrintLayout, (int)Gardatra.Common.Permissions.Interfaces.QualifierBits.BitTwo))
                        {
                          
                            popupPrint.ItemLinks.Add(btnNewLayout, true);

                            popupPrint.ItemLinks.Add(btnDeleteLayout, true);
                            // Delete starts disabled and is enabled only when a HasPrintLayouts
                            // subscriber reports that layouts exist.
                            btnDeleteLayout.Enabled = false;
                            if( HasPrintLayouts != null)
                            {
                                if( HasPrintLayouts () )
                                {
                                    btnDeleteLayout.Enabled = true;
                                }
                            }
                       }
                    }
                }
            }
            catch (Exception ex)
            {
                Gardatra.Common.GardatraMain.Logger.Error(this, ex);
            }
        }

        /// <summary>
        /// The popup is rebuilt after the action, so the menu shows the layout files as they are
        /// once the handler has finished.
        /// </summary>
        private void btnDeleteLayout_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try            
            {
                RaiseAction (ActionButton.PrintDeleteLayout, null);
                BuildReportPopup (_CurrentItem);
            }
            catch (Exception ex)
            {
                Gardatra.Common.GardatraMain.Logger.Error(this, ex);
            }
        }

        private void btnNewLayout_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RaiseAction (ActionButton.PrintNewLayout, null);
                BuildReportPopup (_CurrentItem);
            }
            catch (Exception ex)
            {
                Gardatra.Common.GardatraMain.Logger.Error(this, ex);
            }
        }

        /// <summary>
        /// Default style, or no default layout in the drop-down style, raises a plain Print;
        /// otherwise the default layout's path goes out with PrintReport and the popup is rebuilt.
        /// </summary>
        private void btnPrint_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if(btnPrint.ButtonStyle == DevExpress.XtraBars.BarButtonStyle.Default)
            {
                RaiseAction (ActionButton.Print, null);
                return;
            }

            string printFile = GetDefaultPrintLayout(_CurrentItem);
            if( string.IsNullOrEmpty (printFile) )
            {
                RaiseAction (ActionButton.Print, null);
                return;
            }
            try
            {
                RaiseAction (ActionButton.PrintReport, printFile);
                BuildReportPopup (_CurrentItem);
            }
            catch (Exception ex)
            {
                Gardatra.Common.GardatraMain.Logger.Error(this, ex);
            }
        }

        private void btnPrintList_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RaiseAction (ActionButton.Print, null);
        }

        /// <summary>
        /// The Tag holds the full .repx path set in BuildReportPopup.
        /// </summary>
        private void ButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RaiseAction (ActionButton.PrintReport, (string) e.Item.Tag);
                BuildReportPopup(_CurrentItem);
            }
            catch (Exception ex)
            {
                Gardatra.Common.GardatraMain.Logger.Error(this, ex);
            }
        }
  
        /// <summary>
        /// The settings file in GetLayoutPrintDir(false, false) takes precedence over the one in
        /// GetLayoutPrintDir(false, true). Returns its first line, an empty string when neither
        /// file exists or reading fails, or null for an empty file; btnPrint_ItemClick treats both
        /// empty results as "no default".
        /// </summary>
        private static string GetDefaultPrintLayout(Item currentItem)
        {
            string printFile = "";

            string settingsUserFilename = currentItem.GetLayoutPrintDir(false, false);
            settingsUserFilename += _PrintSettingsFilename;

            string settingsApplicationFilename = currentItem.GetLayoutPrintDir(false, true);
            settingsApplicationFilename += _PrintSettingsFilename;   

            try
            {
                string printSettingsFileName = string.Empty;

                if (File.Exists (settingsUserFilename))
                {
                    printSettingsFileName = settingsUserFilename;
                }
                else
                {
                    if (File.Exists (settingsApplicationFilename))
                    {
                        printSettingsFileName = settingsApplicationFilename;
                    }
                }
 
                if (printSettingsFileName != string.Empty)
                {
                    StreamReader reader = File.OpenText(printSettingsFileName);
                    printFile = reader.ReadLine ();
                    reader.Close();
                    reader.Dispose();
                } 
            }
            catch(Exception ex)
            {
                 Gardatra.Common.GardatraMain.Logger.Error ("GetDefaultPrintLayout", ex);
            }
            
            return printFile;
        }
    }
}
