// Stand-in for DevExpress.XtraGrid: a grid control showing its view's rows in a WinForms DataGridView.
// The view takes its columns from its data source and keeps the data work real: filter, sort and group,
// row handles (data rows 0..n-1, group rows negative), the focused row and its event, total and group
// summaries (Custom through CustomSummaryCalculate), the layout to and from XML and the export of the
// visible rows. Column menus let the user sort, group, hide, show and filter columns.
namespace DevExpress.XtraGrid.Localization
{
    public enum GridStringId
    {
        MenuColumnSortAscending,
        MenuColumnSortDescending,
        MenuColumnClearSorting,
        MenuColumnGroup,
        MenuColumnUnGroup,
        MenuColumnGroupBox,
        MenuColumnRemoveColumn,
        MenuColumnColumnCustomization,
        MenuColumnFilter,
        MenuColumnFilterEditor,
        MenuColumnClearFilter
    }

    public class GridLocalizer
    {
        public static GridLocalizer Active { get; set; } = new GridLocalizer();

        public virtual string GetLocalizedString(GridStringId id)
        {
            switch (id)
            {
                case GridStringId.MenuColumnSortAscending: return "Sort Ascending";
                case GridStringId.MenuColumnSortDescending: return "Sort Descending";
                case GridStringId.MenuColumnClearSorting: return "Clear Sorting";
                case GridStringId.MenuColumnGroup: return "Group By This Column";
                case GridStringId.MenuColumnUnGroup: return "UnGroup";
                case GridStringId.MenuColumnGroupBox: return "Group By Box";
                case GridStringId.MenuColumnRemoveColumn: return "Remove This Column";
                case GridStringId.MenuColumnColumnCustomization: return "Column Chooser";
                case GridStringId.MenuColumnFilter: return "Filter By This Value...";
                case GridStringId.MenuColumnFilterEditor: return "Filter Editor...";
                default: return "Clear Filter";
            }
        }
    }
}

namespace DevExpress.XtraGrid
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.Data;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraPrinting;

    public class GridSummaryItem
    {
        public GridSummaryItem()
        {
        }

        public GridSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat)
        {
            SummaryType = summaryType;
            FieldName = fieldName;
            DisplayFormat = displayFormat;
        }

        public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }

        /// <summary>
        /// The summary's text for a computed value.
        /// </summary>
        internal string GetDisplayText(object value, bool inGroup)
        {
            if (!string.IsNullOrEmpty(DisplayFormat))
            {
                return Utils.FormatInfo.Format(DisplayFormat, value);
            }
            return SummaryType + "=" + Convert.ToString(value);
        }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
    }

    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridGroupSummaryItem()
        {
        }

        public GridGroupSummaryItem(SummaryItemType summaryType, string fieldName, GridColumn showInGroupColumnFooter, string displayFormat)
            : base(summaryType, fieldName, displayFormat)
        {
            ShowInGroupColumnFooter = showInGroupColumnFooter;
        }

        public GridColumn ShowInGroupColumnFooter { get; set; }
    }

    public class GridGroupSummaryItemCollection : List<GridSummaryItem>
    {
        public GridGroupSummaryItem Add(SummaryItemType summaryType, string fieldName, GridColumn showInGroupColumnFooter, string displayFormat)
        {
            GridGroupSummaryItem item = new GridGroupSummaryItem(summaryType, fieldName, showInGroupColumnFooter, displayFormat);
            Add(item);
            return item;
        }
    }

    public class ViewCollection : List<BaseView>
    {
    }

    public class GridControl : UserControl, ISupportInitialize, IPrintable
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int NewItemRowHandle = int.MinValue + 1;
        public const int AutoFilterRowHandle = -999997;

        private object _DataSource;
        private string _DataMember;
        private BaseView _MainView;
        private int _UpdateCount;

        public GridControl()
        {
            // The grid is always read-only and OptionsBehavior.Editable is not read, so no cell
            // can be edited in place, unlike DevExpress, where an editable view edits cells with
            // their column editors.
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                VirtualMode = true,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                BackgroundColor = SystemColors.Window,
                BorderStyle = System.Windows.Forms.BorderStyle.None
            };
            Footer = new Panel { Dock = DockStyle.Bottom, Height = 22, BackColor = SystemColors.ControlLight };
            Footer.Paint += (s, e) => (MainView as GridView)?.PaintFooter(e.Graphics);
            Controls.Add(Grid);
            Controls.Add(Footer);
            Grid.MouseDoubleClick += (s, e) => OnMouseDoubleClick(new MouseEventArgs(e.Button, e.Clicks, e.X + Grid.Left, e.Y + Grid.Top, e.Delta));
        }

        internal DataGridView Grid { get; }
        internal Panel Footer { get; }
        public ViewCollection ViewCollection { get; } = new ViewCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        public BaseView MainView
        {
            get { return _MainView; }
            set
            {
                // Assigning a view does not hand it the current DataSource. Only setting
                // DataSource or DataMember fills the view, so a view assigned after the data stays
                // empty. DevExpress binds a newly assigned main view to the grid's data.
                _MainView = value;
                if (_MainView != null)
                {
                    _MainView.GridControl = this;
                }
            }
        }

        public object DataSource
        {
            get { return _DataSource; }
            set
            {
                _DataSource = value;
                OnDataChanged();
            }
        }

        public string DataMember
        {
            get { return _DataMember; }
            set
            {
                _DataMember = value;
                OnDataChanged();
            }
        }

        private void OnDataChanged()
        {
            (MainView as GridView)?.SetDataSource(_DataSource, _DataMember);
        }

        internal bool IsUpdateLocked => _UpdateCount > 0;

        public void BeginUpdate()
        {
            _UpdateCount++;
        }

        public void EndUpdate()
        {
            if (_UpdateCount > 0 && --_UpdateCount == 0)
            {
                (MainView as GridView)?.RefreshDisplay();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    using System;
    using System.ComponentModel;

    public class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public virtual GridControl GridControl { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle;
            FocusedRowHandle = focusedRowHandle;
        }

        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class DropInfo
    {
        public int Index { get; set; }
        public bool Valid { get; set; } = true;
    }

    public class DragObjectOverEventArgs : EventArgs
    {
        public DragObjectOverEventArgs(object dragObject, DropInfo dropInfo)
        {
            DragObject = dragObject;
            DropInfo = dropInfo;
        }

        public object DragObject { get; }
        public DropInfo DropInfo { get; }
    }

    public delegate void DragObjectOverEventHandler(object sender, DragObjectOverEventArgs e);
}

namespace DevExpress.XtraGrid.Columns
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Views.Grid;

    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowShowHide { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowAutoFilter { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
    }

    public class GridColumn
    {
        private int _GroupIndex = -1;
        private string _Caption;

        public GridColumn()
        {
        }

        public string FieldName { get; set; } = string.Empty;
        public int Width { get; set; } = 100;
        public GridView View { get; internal set; }
        public RepositoryItem ColumnEdit { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public GridColumnSummaryItem SummaryItem { get; } = new GridColumnSummaryItem();
        public ColumnSortOrder SortOrder { get; set; }
        public int SortIndex { get; set; } = -1;
        internal PropertyDescriptor Property { get; set; }

        public string Caption
        {
            get { return string.IsNullOrEmpty(_Caption) ? FieldName : _Caption; }
            set { _Caption = value; }
        }

        public int VisibleIndex
        {
            get { return View == null ? -1 : View.VisibleOrder.IndexOf(this); }
            set { View?.SetVisibleIndex(this, value); }
        }

        public bool Visible
        {
            get { return VisibleIndex >= 0; }
            set
            {
                if (value != Visible)
                {
                    VisibleIndex = value ? int.MaxValue : -1;
                }
            }
        }

        public int GroupIndex
        {
            get { return _GroupIndex; }
            set
            {
                _GroupIndex = value;
                View?.OnGroupingChanged();
            }
        }

        internal void SetGroupIndexSilent(int index)
        {
            _GroupIndex = index;
        }

        internal Type ValueType => Property == null ? typeof(object) : Property.PropertyType;

        internal object GetValue(object row)
        {
            return Property == null || row == null ? null : Property.GetValue(row);
        }

        internal string GetDisplayText(object value)
        {
            return DisplayFormat.GetDisplayText(value);
        }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        private readonly GridView _View;

        internal GridColumnCollection(GridView view)
        {
            _View = view;
        }

        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);

        public GridColumn ColumnByFieldName(string fieldName)
        {
            return this.FirstOrDefault(c => c.FieldName == fieldName);
        }

        /// <summary>
        /// Columns added here, through AddField or Add, join the visible order at once; in
        /// DevExpress a column added by AddField stays hidden until Visible is set, and AddVisible
        /// is the call that adds a shown one.
        /// </summary>
        public GridColumn AddField(string fieldName)
        {
            GridColumn column = new GridColumn { FieldName = fieldName };
            Add(column);
            return column;
        }

        public new void Add(GridColumn column)
        {
            base.Add(column);
            column.View = _View;
            _View.VisibleOrder.Add(column);
        }

        /// <summary>
        /// The removed columns take their filter conditions with them.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            _View.VisibleOrder.Clear();
            _View.ActiveFilterString = string.Empty;
        }
    }
}

namespace DevExpress.XtraGrid.Menu
{
    using DevExpress.Utils.Menu;
    using DevExpress.XtraGrid.Views.Grid;

    public class GridViewMenu : DXPopupMenu
    {
        public GridViewMenu(GridView view)
        {
            View = view;
        }

        public GridView View { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    using DevExpress.XtraGrid.Columns;

    public class GridHitInfo
    {
        public bool InRow { get; internal set; }
        public bool InColumn { get; internal set; }
        public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; internal set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using DevExpress.Data;
    using DevExpress.Data.Filtering;
    using DevExpress.Export;
    using DevExpress.Utils.Menu;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Localization;
    using DevExpress.XtraGrid.Menu;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;

    public enum DrawFocusRectStyle
    {
        None,
        CellFocus,
        RowFocus
    }

    public enum GroupFooterShowMode
    {
        Hidden,
        VisibleIfExpanded,
        VisibleAlways
    }

    public enum GroupDrawMode
    {
        Default,
        Standard,
        Office2003
    }

    public enum GridMenuType
    {
        User,
        Column,
        Row,
        Footer,
        Group
    }

    public class GridOptionsBehavior
    {
        public bool AllowIncrementalSearch { get; set; }
        public bool AutoExpandAllGroups { get; set; }
        public bool Editable { get; set; } = true;
    }

    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
        public bool ShowGroupSummaryEditorItem { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool UseIndicatorForSelection { get; set; } = true;
    }

    /// <summary>
    /// GridView reads ShowFooter, ShowIndicator, ShowGroupedColumns, ColumnAutoWidth, RowAutoHeight
    /// and EnableAppearanceEvenRow from these options. It draws no group panel, auto filter row or
    /// preview text, which DevExpress shows when ShowGroupPanel, ShowAutoFilterRow or ShowPreview
    /// is set.
    /// </summary>
    public class GridOptionsView
    {
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowIndicator { get; set; } = true;
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowGroupedColumns { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
        public bool ColumnAutoWidth { get; set; } = true;
        public bool AutoCalcPreviewLineCount { get; set; }
        public bool ShowPreview { get; set; }
        public bool ShowPreviewLines { get; set; } = true;
        public bool RowAutoHeight { get; set; }
        public GroupDrawMode GroupDrawMode { get; set; }
    }

    public class GridOptionsCustomization
    {
        public bool AllowSort { get; set; } = true;
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
    }

    public class GridOptionsPrint
    {
        public bool AutoWidth { get; set; } = true;
        public bool ExpandAllGroups { get; set; } = true;
        public bool PrintFilterInfo { get; set; }
        public bool PrintFooter { get; set; } = true;
        public bool PrintGroupFooter { get; set; } = true;
        public bool PrintHeader { get; set; } = true;
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(GridMenuType menuType, GridViewMenu menu, GridHitInfo hitInfo)
        {
            MenuType = menuType;
            Menu = menu;
            HitInfo = hitInfo;
        }

        public GridMenuType MenuType { get; }
        public GridViewMenu Menu { get; }
        public GridHitInfo HitInfo { get; }
        public bool Allow { get; set; } = true;
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class CustomMasterRowEventArgs : EventArgs
    {
        public CustomMasterRowEventArgs(int rowHandle, int relationIndex)
        {
            RowHandle = rowHandle;
            RelationIndex = relationIndex;
        }

        public int RowHandle { get; }
        public int RelationIndex { get; }
    }

    public delegate void CustomMasterRowEventHandler(object sender, CustomMasterRowEventArgs e);

    public class GridView : BaseView
    {
        /// <summary>
        /// A row as shown: a data row (Handle &gt;= 0) or a group row (negative Handle).
        /// </summary>
        private class DisplayRow
        {
            public int Handle;
            public int Level;
            public GridColumn GroupColumn;
            public object GroupValue;
            public List<int> GroupRows;
            public string Key;
        }

        /// <summary>
        /// Not read by this stub, which has no auto filter row for it to fill after a layout is
        /// restored.
        /// </summary>
        public static bool GuessAutoFilterRowValuesFromFilterAfterRestoreLayout { get; set; }

        private IList _Source;
        private List<object> _DataRows = new List<object>();
        private List<DisplayRow> _AllRows = new List<DisplayRow>();
        private List<DisplayRow> _Display = new List<DisplayRow>();
        /// <summary>
        /// This set starts empty and AutoExpandAllGroups is not read, so every group begins
        /// expanded here; in DevExpress group rows start collapsed unless AutoExpandAllGroups is
        /// set.
        /// </summary>
        private readonly HashSet<string> _Collapsed = new HashSet<string>();
        private int _FocusedRowHandle = GridControl.InvalidRowHandle;
        private string _FilterString = string.Empty;
        private bool _Syncing;
        private Form _CustomizationForm;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        internal List<GridColumn> VisibleOrder { get; } = new List<GridColumn>();
        public GridColumnCollection Columns { get; }
        public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public GroupFooterShowMode GroupFooterShowMode { get; set; }
        public string PreviewFieldName { get; set; }
        public GridColumn FocusedColumn { get; set; }

        public event DragObjectOverEventHandler DragObjectOver;
        public event CustomMasterRowEventHandler MasterRowExpanded;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event CustomSummaryEventHandler CustomSummaryCalculate;
        public event EventHandler ShowCustomizationForm;
        public event EventHandler EndGrouping;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event EventHandler GotFocus;

        public override GridControl GridControl
        {
            get { return base.GridControl; }
            set
            {
                if (base.GridControl == value)
                {
                    return;
                }
                base.GridControl = value;
                if (value != null)
                {
                    Attach(value.Grid);
                }
            }
        }

        #region Data

        /// <summary>
        /// The bound list; null while no data source is set.
        /// </summary>
        public object DataSource => _Source;

        public int DataRowCount => _DataRows.Count;

        public int RowCount => _Display.Count;

        internal void SetDataSource(object dataSource, string dataMember)
        {
            object source = dataSource;
            DataSet set = source as DataSet;
            if (set != null)
            {
                source = !string.IsNullOrEmpty(dataMember) && set.Tables.Contains(dataMember) ? set.Tables[dataMember] : set.Tables.Count > 0 ? set.Tables[0] : null;
            }
            if (source is IListSource && !(source is DataTable))
            {
                source = ((IListSource)source).GetList();
            }
            _Source = source is DataTable ? ((DataTable)source).DefaultView : source as IList;
            PropertyDescriptorCollection properties = GetProperties();
            if (Columns.Count == 0)
            {
                foreach (PropertyDescriptor property in properties)
                {
                    Columns.AddField(property.Name);
                }
            }
            foreach (GridColumn column in Columns)
            {
                column.Property = properties.Find(column.FieldName, false);
            }
            // New rows: no row of the old source keeps the focus, the first shown row takes it below.
            _DataRows = new List<object>();
            RefreshData();
            SetFocusedRow(_Display.Count > 0 ? _Display[0].Handle : GridControl.InvalidRowHandle);
        }

        private PropertyDescriptorCollection GetProperties()
        {
            if (_Source is ITypedList)
            {
                return ((ITypedList)_Source).GetItemProperties(null);
            }
            if (_Source != null && _Source.Count > 0)
            {
                return TypeDescriptor.GetProperties(_Source[0]);
            }
            return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
        }

        /// <summary>
        /// Applies filter, sorting and grouping to the bound rows and shows the result.
        /// </summary>
        public void RefreshData()
        {
            object focused = GetRow(_FocusedRowHandle);
            IEnumerable<object> rows = Enumerable.Empty<object>();
            DataView view = _Source as DataView;
            // Filtering applies only when the source is a DataView, such as a bound DataTable or a
            // table of a DataSet. Rows of any other list stay unfiltered whatever the filter
            // string, while DevExpress filters any kind of source. The string is read as a
            // DataView expression, not in DevExpress criteria syntax.
            if (view != null && !string.IsNullOrEmpty(_FilterString))
            {
                try
                {
                    rows = new DataView(view.Table, _FilterString, string.Empty, DataViewRowState.CurrentRows).Cast<object>();
                }
                catch (EvaluateException)
                {
                    // A condition on a column the data lacks: the filter goes, as with a removed column.
                    _FilterString = string.Empty;
                    rows = _Source.Cast<object>();
                }
            }
            else if (_Source != null)
            {
                rows = _Source.Cast<object>();
            }

            List<GridColumn> order = GroupedColumns.Concat(Columns.Where(c => c.GroupIndex < 0 && c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex)).ToList();
            IOrderedEnumerable<object> sorted = null;
            foreach (GridColumn column in order)
            {
                GridColumn c = column;
                Func<object, object> key = r => c.GetValue(r) is DBNull ? null : c.GetValue(r);
                bool descending = c.SortOrder == ColumnSortOrder.Descending;
                sorted = sorted == null
                    ? (descending ? rows.OrderByDescending(key, ValueComparer.Instance) : rows.OrderBy(key, ValueComparer.Instance))
                    : (descending ? sorted.ThenByDescending(key, ValueComparer.Instance) : sorted.ThenBy(key, ValueComparer.Instance));
            }
            _DataRows = (sorted ?? rows).ToList();
            BuildRows();
            // The focused data row keeps the focus where it is still shown (a filtered view holds
            // other row views of the same rows), else the first shown row takes it.
            DataRowView focusedView = focused as DataRowView;
            int handle = focused == null ? _FocusedRowHandle : _DataRows.FindIndex(r => r == focused || (focusedView != null && r is DataRowView && ((DataRowView)r).Row == focusedView.Row));
            if (focused != null && handle >= 0)
            {
                _FocusedRowHandle = handle;
            }
            RefreshDisplay();
            // Rows shown again after an empty view: the first shown row takes the focus, too.
            if (handle < 0 && (focused != null || (_FocusedRowHandle == GridControl.InvalidRowHandle && _Display.Count > 0)))
            {
                int previous = _FocusedRowHandle;
                _FocusedRowHandle = _Display.Count > 0 ? _Display[0].Handle : GridControl.InvalidRowHandle;
                SyncSelection();
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(previous, _FocusedRowHandle));
            }
        }

        private void BuildRows()
        {
            _AllRows = new List<DisplayRow>();
            int nextGroupHandle = -1;
            AddRows(GroupedColumns.ToList(), 0, Enumerable.Range(0, _DataRows.Count).ToList(), string.Empty, ref nextGroupHandle);
            BuildDisplay();
        }

        private void AddRows(List<GridColumn> groups, int level, List<int> handles, string key, ref int nextGroupHandle)
        {
            if (level >= groups.Count)
            {
                _AllRows.AddRange(handles.Select(h => new DisplayRow { Handle = h, Level = level, Key = key }));
                return;
            }
            GridColumn column = groups[level];
            foreach (IGrouping<string, int> group in handles.GroupBy(h => Convert.ToString(column.GetValue(_DataRows[h]))))
            {
                List<int> groupRows = group.ToList();
                string groupKey = key + "/" + column.FieldName + "=" + group.Key;
                _AllRows.Add(new DisplayRow { Handle = nextGroupHandle--, Level = level, GroupColumn = column, GroupValue = column.GetValue(_DataRows[groupRows[0]]), GroupRows = groupRows, Key = groupKey });
                AddRows(groups, level + 1, groupRows, groupKey, ref nextGroupHandle);
            }
        }

        /// <summary>
        /// The rows shown: those not inside a closed group.
        /// </summary>
        private void BuildDisplay()
        {
            _Display = _AllRows.Where(r => !_Collapsed.Any(k => r.Key.StartsWith(k + "/") || (r.GroupColumn == null && r.Key == k))).ToList();
        }

        public object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < _DataRows.Count ? _DataRows[rowHandle] : null;
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            if (column == null)
            {
                return null;
            }
            if (rowHandle < 0)
            {
                DisplayRow group = _AllRows.FirstOrDefault(r => r.Handle == rowHandle);
                return group != null && group.GroupColumn == column ? group.GroupValue : null;
            }
            return column.GetValue(GetRow(rowHandle));
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            return GetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName));
        }

        public bool IsNewItemRow(int rowHandle)
        {
            return rowHandle == GridControl.NewItemRowHandle;
        }

        public BaseView GetDetailView(int rowHandle, int relationIndex)
        {
            // Always null here, since this stub shows no detail views, while DevExpress returns
            // the open detail view of an expanded master row.
            return null;
        }

        public CriteriaOperator ActiveFilterCriteria
        {
            get { return CriteriaOperator.Parse(_FilterString); }
            set { ActiveFilterString = ReferenceEquals(value, null) ? string.Empty : value.ToString(); }
        }

        /// <summary>
        /// The filter in the DataView expression syntax, e.g. "[Ort] = 'Berlin'".
        /// </summary>
        public string ActiveFilterString
        {
            get { return _FilterString; }
            set
            {
                _FilterString = value ?? string.Empty;
                RefreshData();
                UpdateSummary();
            }
        }

        #endregion

        #region Columns and grouping

        public List<GridColumn> VisibleColumns => VisibleOrder.Where(c => c.GroupIndex < 0 || OptionsView.ShowGroupedColumns).ToList();

        public List<GridColumn> GroupedColumns => Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();

        internal void SetVisibleIndex(GridColumn column, int index)
        {
            VisibleOrder.Remove(column);
            if (index >= 0)
            {
                VisibleOrder.Insert(Math.Min(index, VisibleOrder.Count), column);
            }
            RefreshDisplay();
        }

        internal void OnGroupingChanged()
        {
            List<GridColumn> grouped = GroupedColumns;
            for (int i = 0; i < grouped.Count; i++)
            {
                grouped[i].SetGroupIndexSilent(i);
            }
            RefreshData();
            EndGrouping?.Invoke(this, EventArgs.Empty);
        }

        public void ExpandAllGroups()
        {
            _Collapsed.Clear();
            BuildDisplay();
            RefreshDisplay();
        }

        public void CollapseAllGroups()
        {
            foreach (DisplayRow row in _AllRows.Where(r => r.GroupColumn != null))
            {
                _Collapsed.Add(row.Key);
            }
            BuildDisplay();
            RefreshDisplay();
        }

        #endregion

        #region Focus

        public int FocusedRowHandle
        {
            get { return _FocusedRowHandle; }
            set { SetFocusedRow(value); }
        }

        private void SetFocusedRow(int handle)
        {
            int previous = _FocusedRowHandle;
            _FocusedRowHandle = handle;
            SyncSelection();
            if (previous != handle)
            {
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(previous, handle));
            }
        }

        public void MoveFirst()
        {
            if (_Display.Count > 0)
            {
                FocusedRowHandle = _Display[0].Handle;
            }
        }

        public void MoveLast()
        {
            if (_Display.Count > 0)
            {
                FocusedRowHandle = _Display[_Display.Count - 1].Handle;
            }
        }

        public GridHitInfo CalcHitInfo(Point point)
        {
            GridHitInfo info = new GridHitInfo();
            DataGridView grid = GridControl.Grid;
            DataGridView.HitTestInfo hit = grid.HitTest(point.X - grid.Left, point.Y - grid.Top);
            if (hit.ColumnIndex >= 0 && hit.ColumnIndex < grid.Columns.Count)
            {
                info.Column = grid.Columns[hit.ColumnIndex].Tag as GridColumn;
                info.InColumn = hit.Type == DataGridViewHitTestType.ColumnHeader;
            }
            if (hit.Type == DataGridViewHitTestType.Cell && hit.RowIndex >= 0 && hit.RowIndex < _Display.Count)
            {
                info.InRow = true;
                info.RowHandle = _Display[hit.RowIndex].Handle;
            }
            return info;
        }

        #endregion

        #region Summaries

        public void UpdateSummary()
        {
            GridControl?.Footer.Invalidate();
            GridControl?.Grid.Invalidate();
        }

        private object CalcSummary(GridSummaryItem item, IList<int> handles, bool total)
        {
            GridColumn column = Columns.ColumnByFieldName(item.FieldName);
            List<object> values = handles.Select(h => column == null ? null : column.GetValue(_DataRows[h])).Where(v => v != null && v != DBNull.Value).ToList();
            switch (item.SummaryType)
            {
                case SummaryItemType.Count:
                    return handles.Count;
                case SummaryItemType.Sum:
                    return values.Sum(v => Convert.ToDecimal(v));
                case SummaryItemType.Average:
                    return values.Count == 0 ? 0M : values.Average(v => Convert.ToDecimal(v));
                case SummaryItemType.Min:
                    return values.OrderBy(v => v, ValueComparer.Instance).FirstOrDefault();
                case SummaryItemType.Max:
                    return values.OrderByDescending(v => v, ValueComparer.Instance).FirstOrDefault();
                case SummaryItemType.Custom:
                    CustomSummaryEventArgs args = new CustomSummaryEventArgs { Item = item, IsTotalSummary = total, SummaryProcess = CustomSummaryProcess.Start };
                    CustomSummaryCalculate?.Invoke(this, args);
                    args.SummaryProcess = CustomSummaryProcess.Calculate;
                    foreach (int handle in handles)
                    {
                        args.RowHandle = handle;
                        args.FieldValue = column == null ? null : column.GetValue(_DataRows[handle]);
                        CustomSummaryCalculate?.Invoke(this, args);
                    }
                    args.SummaryProcess = CustomSummaryProcess.Finalize;
                    CustomSummaryCalculate?.Invoke(this, args);
                    return args.TotalValue;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The footer text of a column; empty when the column has no total summary.
        /// </summary>
        public string GetTotalSummaryText(GridColumn column)
        {
            GridColumnSummaryItem item = column.SummaryItem;
            if (item.SummaryType == SummaryItemType.None)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(item.FieldName))
            {
                item.FieldName = column.FieldName;
            }
            return item.GetDisplayText(CalcSummary(item, Enumerable.Range(0, _DataRows.Count).ToList(), true), false);
        }

        private string GetGroupText(DisplayRow row)
        {
            string text = string.Format("{0}: {1}", row.GroupColumn.Caption, row.GroupColumn.GetDisplayText(row.GroupValue));
            foreach (GridSummaryItem item in GroupSummary.Where(s => s.SummaryType != SummaryItemType.None))
            {
                text += " (" + item.GetDisplayText(CalcSummary(item, row.GroupRows, false), true) + ")";
            }
            return text;
        }

        internal void PaintFooter(Graphics g)
        {
            DataGridView grid = GridControl.Grid;
            foreach (DataGridViewColumn gridColumn in grid.Columns)
            {
                Rectangle r = grid.GetColumnDisplayRectangle(gridColumn.Index, false);
                string text = GetTotalSummaryText((GridColumn)gridColumn.Tag);
                if (r.Width > 0 && text.Length > 0)
                {
                    g.DrawString(text, grid.Font, SystemBrushes.ControlText, new RectangleF(r.Left + 2, 4, r.Width - 4, 16));
                }
            }
        }

        #endregion

        #region Showing rows in the DataGridView

        private void Attach(DataGridView grid)
        {
            grid.CellValueNeeded += OnCellValueNeeded;
            grid.CellFormatting += OnCellFormatting;
            grid.SelectionChanged += (s, e) =>
            {
                if (!_Syncing && grid.CurrentCell != null && grid.CurrentCell.RowIndex < _Display.Count)
                {
                    SetFocusedRow(_Display[grid.CurrentCell.RowIndex].Handle);
                }
            };
            grid.KeyDown += (s, e) =>
            {
                KeyDown?.Invoke(this, e);
                e.Handled |= e.KeyCode == Keys.Return;
            };
            grid.KeyUp += (s, e) => KeyUp?.Invoke(this, e);
            grid.GotFocus += (s, e) => GotFocus?.Invoke(this, e);
            grid.CellClick += OnCellClick;
            grid.CellMouseClick += OnCellMouseClick;
            grid.ColumnHeaderMouseClick += OnColumnHeaderMouseClick;
            grid.ColumnDisplayIndexChanged += (s, e) =>
            {
                if (!_Syncing)
                {
                    _Syncing = true;
                    List<GridColumn> shown = grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).Select(c => (GridColumn)c.Tag).ToList();
                    VisibleOrder.RemoveAll(shown.Contains);
                    VisibleOrder.InsertRange(0, shown);
                    _Syncing = false;
                }
            };
            grid.ColumnWidthChanged += (s, e) =>
            {
                if (!_Syncing)
                {
                    ((GridColumn)e.Column.Tag).Width = e.Column.Width;
                }
                GridControl.Footer.Invalidate();
            };
            grid.Scroll += (s, e) => GridControl.Footer.Invalidate();
            grid.SizeChanged += (s, e) =>
            {
                // Mono keeps its scroll offset when the grid grows: going to the first row and back
                // shows the rows that now fit, and the scrollbar reaches those that do not.
                DataGridViewCell current = grid.CurrentCell;
                if (!_Syncing && current != null)
                {
                    _Syncing = true;
                    grid.CurrentCell = grid.Rows[0].Cells[current.ColumnIndex];
                    grid.CurrentCell = current;
                    _Syncing = false;
                }
            };
            grid.CellPainting += PaintTextCell;
        }

        /// <summary>
        /// Paints a text cell with its text as it is: "&" is no mnemonic prefix.
        /// </summary>
        internal static void PaintTextCell(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.FormattedValue is string)
            {
                e.Paint(e.ClipBounds, e.PaintParts & ~DataGridViewPaintParts.ContentForeground);
                Color color = (e.State & DataGridViewElementStates.Selected) != 0 ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
                Rectangle bounds = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width - 2, e.CellBounds.Height - 2);
                TextRenderer.DrawText(e.Graphics, (string)e.FormattedValue, e.CellStyle.Font, bounds, color, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPrefix);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shows the visible columns and rows again.
        /// </summary>
        internal void RefreshDisplay()
        {
            if (GridControl == null || GridControl.IsUpdateLocked)
            {
                return;
            }
            DataGridView grid = GridControl.Grid;
            _Syncing = true;
            grid.RowCount = 0;
            grid.Columns.Clear();
            foreach (GridColumn column in VisibleColumns)
            {
                bool image = column.ColumnEdit is RepositoryItemPictureEdit || typeof(Image).IsAssignableFrom(column.ValueType) || column.ValueType == typeof(Icon);
                DataGridViewColumn gridColumn = image ? (DataGridViewColumn)new DataGridViewImageColumn { ImageLayout = DataGridViewImageCellLayout.Zoom } : new DataGridViewTextBoxColumn();
                gridColumn.Name = column.FieldName;
                gridColumn.HeaderText = column.Caption;
                gridColumn.Width = Math.Max(column.Width, 10);
                gridColumn.FillWeight = gridColumn.Width; // filling the width, a column keeps its share
                gridColumn.Tag = column;
                gridColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
                gridColumn.HeaderCell.SortGlyphDirection = column.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : column.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
                gridColumn.Resizable = OptionsCustomization.AllowColumnResizing && column.OptionsColumn.AllowSize ? DataGridViewTriState.True : DataGridViewTriState.False;
                grid.Columns.Add(gridColumn);
            }
            grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            grid.AutoSizeRowsMode = OptionsView.RowAutoHeight ? DataGridViewAutoSizeRowsMode.AllCells : DataGridViewAutoSizeRowsMode.None;
            grid.DefaultCellStyle.WrapMode = OptionsView.RowAutoHeight ? DataGridViewTriState.True : DataGridViewTriState.False;
            grid.AllowUserToOrderColumns = OptionsCustomization.AllowColumnMoving;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
            grid.AlternatingRowsDefaultCellStyle.BackColor = OptionsView.EnableAppearanceEvenRow ? Color.FromArgb(240, 244, 250) : grid.DefaultCellStyle.BackColor;
            grid.RowCount = grid.Columns.Count == 0 ? 0 : _Display.Count;
            GridControl.Footer.Visible = OptionsView.ShowFooter;
            _Syncing = false;
            SyncSelection();
            UpdateSummary();
        }

        private void SyncSelection()
        {
            DataGridView grid = GridControl?.Grid;
            int index = _Display.FindIndex(r => r.Handle == _FocusedRowHandle);
            if (grid == null || _Syncing || index < 0 || grid.Columns.Count == 0 || index >= grid.RowCount)
            {
                return;
            }
            _Syncing = true;
            grid.CurrentCell = grid.Rows[index].Cells[0];
            _Syncing = false;
        }

        private void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex >= _Display.Count)
            {
                return;
            }
            DisplayRow row = _Display[e.RowIndex];
            GridColumn column = (GridColumn)((DataGridView)sender).Columns[e.ColumnIndex].Tag;
            if (row.GroupColumn != null)
            {
                e.Value = e.ColumnIndex == 0 ? new string(' ', row.Level * 4) + GetGroupText(row) : null;
                return;
            }
            object value = column.GetValue(_DataRows[row.Handle]);
            if (((DataGridView)sender).Columns[e.ColumnIndex] is DataGridViewImageColumn)
            {
                e.Value = value is Icon ? ((Icon)value).ToBitmap() : value as Image;
                return;
            }
            e.Value = column.GetDisplayText(value);
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex >= _Display.Count)
            {
                return;
            }
            DisplayRow row = _Display[e.RowIndex];
            DataGridView grid = (DataGridView)sender;
            if (row.GroupColumn != null)
            {
                e.CellStyle.BackColor = SystemColors.ControlLight;
                e.CellStyle.Font = new Font(grid.Font, FontStyle.Bold);
                e.CellStyle.WrapMode = DataGridViewTriState.False;
            }
            else if (((GridColumn)grid.Columns[e.ColumnIndex].Tag).ColumnEdit is RepositoryItemHyperLinkEdit)
            {
                e.CellStyle.ForeColor = Color.Blue;
                e.CellStyle.Font = new Font(grid.Font, FontStyle.Underline);
            }
        }

        /// <summary>
        /// A click on a group row opens or closes it; a click on a link cell opens the link.
        /// </summary>
        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _Display.Count || e.ColumnIndex < 0)
            {
                return;
            }
            DisplayRow row = _Display[e.RowIndex];
            // A single click anywhere on a group row opens or closes it in this stub; DevExpress
            // toggles a group by its expand button or by a double-click.
            if (row.GroupColumn != null)
            {
                if (!_Collapsed.Remove(row.Key))
                {
                    _Collapsed.Add(row.Key);
                }
                BuildDisplay();
                RefreshDisplay();
                return;
            }
            GridColumn column = (GridColumn)((DataGridView)sender).Columns[e.ColumnIndex].Tag;
            RepositoryItemHyperLinkEdit link = column.ColumnEdit as RepositoryItemHyperLinkEdit;
            if (link != null && column.OptionsColumn.AllowEdit)
            {
                FocusedRowHandle = row.Handle;
                FocusedColumn = column;
                link.RaiseOpenLink(this, GetRowCellValue(row.Handle, column));
            }
        }

        private void OnCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || e.RowIndex < 0 || e.RowIndex >= _Display.Count)
            {
                return;
            }
            FocusedRowHandle = _Display[e.RowIndex].Handle;
            GridViewMenu menu = new GridViewMenu(this);
            PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(GridMenuType.Row, menu, new GridHitInfo { InRow = true, RowHandle = FocusedRowHandle });
            PopupMenuShowing?.Invoke(this, args);
            if (args.Allow && menu.Items.Count > 0)
            {
                DataGridView grid = (DataGridView)sender;
                Rectangle cell = grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                menu.ShowPopup(grid, new Point(cell.Left + e.X, cell.Top + e.Y));
            }
        }

        private void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            GridColumn column = (GridColumn)grid.Columns[e.ColumnIndex].Tag;
            if (e.Button == MouseButtons.Left && OptionsCustomization.AllowSort)
            {
                // A left click sorts by this column alone and always clears the other columns'
                // sorting; DevExpress adds the column to the existing sort when Shift is held.
                SortBy(column, column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending);
            }
            else if (e.Button == MouseButtons.Right && OptionsMenu.EnableColumnMenu)
            {
                GridViewMenu menu = CreateColumnMenu(column);
                // The column menu opens whatever a handler sets in Allow, unlike the row menu
                // above. In DevExpress, Allow = false keeps the menu closed.
                PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(GridMenuType.Column, menu, new GridHitInfo { InColumn = true, Column = column }));
                Rectangle header = grid.GetCellDisplayRectangle(e.ColumnIndex, -1, false);
                menu.ShowPopup(grid, new Point(header.Left + e.X, header.Top + e.Y));
            }
        }

        #endregion

        #region Column menu and customization

        private void SortBy(GridColumn column, ColumnSortOrder order)
        {
            foreach (GridColumn other in Columns.Where(c => c != column && c.GroupIndex < 0))
            {
                other.SortOrder = ColumnSortOrder.None;
                other.SortIndex = -1;
            }
            column.SortOrder = order;
            column.SortIndex = order == ColumnSortOrder.None ? -1 : 0;
            RefreshData();
        }

        private GridViewMenu CreateColumnMenu(GridColumn column)
        {
            GridViewMenu menu = new GridViewMenu(this);
            Action<GridStringId, bool, bool, Action> add = (id, enabled, beginGroup, action) =>
                menu.Items.Add(new DXMenuItem(GridLocalizer.Active.GetLocalizedString(id), (s, e) => action()) { Tag = id, Enabled = enabled, BeginGroup = beginGroup });
            bool sort = OptionsCustomization.AllowSort;
            bool group = OptionsCustomization.AllowGroup;
            bool filter = OptionsCustomization.AllowFilter && column.OptionsFilter.AllowFilter;
            add(GridStringId.MenuColumnSortAscending, sort, false, () => SortBy(column, ColumnSortOrder.Ascending));
            add(GridStringId.MenuColumnSortDescending, sort, false, () => SortBy(column, ColumnSortOrder.Descending));
            add(GridStringId.MenuColumnClearSorting, sort, false, () => SortBy(column, ColumnSortOrder.None));
            add(GridStringId.MenuColumnGroup, group && column.GroupIndex < 0, true, () => column.GroupIndex = GroupedColumns.Count);
            add(GridStringId.MenuColumnUnGroup, group && column.GroupIndex >= 0, false, () => column.GroupIndex = -1);
            add(GridStringId.MenuColumnGroupBox, group, false, () => OptionsView.ShowGroupPanel = !OptionsView.ShowGroupPanel);
            add(GridStringId.MenuColumnRemoveColumn, column.OptionsColumn.AllowShowHide, true, () => column.Visible = false);
            add(GridStringId.MenuColumnColumnCustomization, true, false, ShowCustomization);
            add(GridStringId.MenuColumnFilter, filter, true, () => FilterByFocusedValue(column));
            add(GridStringId.MenuColumnFilterEditor, filter, false, EditFilter);
            add(GridStringId.MenuColumnClearFilter, _FilterString.Length > 0, false, () => ActiveFilterString = string.Empty);
            return menu;
        }

        private void FilterByFocusedValue(GridColumn column)
        {
            object value = GetRowCellValue(FocusedRowHandle, column);
            string condition = value == null || value == DBNull.Value
                ? string.Format("[{0}] IS NULL", column.FieldName)
                : string.Format(CultureInfo.InvariantCulture, value is string || value is DateTime ? "[{0}] = '{1}'" : "[{0}] = {1}", column.FieldName, value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''"));
            ActiveFilterString = string.IsNullOrEmpty(_FilterString) ? condition : "(" + _FilterString + ") AND " + condition;
        }

        /// <summary>
        /// The filter editor here is a plain text box holding the raw filter string, where
        /// DevExpress opens a dialog that builds conditions from the columns.
        /// </summary>
        private void EditFilter()
        {
            using (Form form = new Form { Text = GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnFilterEditor), Width = 480, Height = 120, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                TextBox box = new TextBox { Text = _FilterString, Dock = DockStyle.Top };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(box);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog(GridControl) == DialogResult.OK)
                {
                    ActiveFilterString = box.Text;
                }
            }
        }

        /// <summary>
        /// The customization form lists the hidden columns; a double-click shows one again.
        /// </summary>
        public Form CustomizationForm => _CustomizationForm;

        private void ShowCustomization()
        {
            if (_CustomizationForm == null || _CustomizationForm.IsDisposed)
            {
                ListBox list = new ListBox { Dock = DockStyle.Fill };
                _CustomizationForm = new Form { Text = GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnColumnCustomization), Width = 200, Height = 260, FormBorderStyle = FormBorderStyle.SizableToolWindow };
                _CustomizationForm.Controls.Add(list);
                Action fill = () =>
                {
                    list.Items.Clear();
                    list.Items.AddRange(Columns.Where(c => !c.Visible && c.OptionsColumn.ShowInCustomizationForm).Select(c => (object)c.Caption).ToArray());
                };
                list.DoubleClick += (s, e) =>
                {
                    GridColumn column = Columns.FirstOrDefault(c => !c.Visible && c.Caption == (string)list.SelectedItem);
                    if (column != null)
                    {
                        column.Visible = true;
                        fill();
                    }
                };
                _CustomizationForm.Activated += (s, e) => fill();
                fill();
            }
            _CustomizationForm.Show(GridControl);
            ShowCustomizationForm?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Layout

        /// <summary>
        /// The XML is this stub's own format, a GridLayout element with one Column element per
        /// column, not the serialized layout DevExpress writes, so a layout file written by one is
        /// not taken over by the other.
        /// </summary>
        public void SaveLayoutToXml(string fileName)
        {
            XElement root = new XElement("GridLayout", new XAttribute("Filter", _FilterString));
            foreach (GridColumn column in Columns)
            {
                root.Add(new XElement("Column",
                    new XAttribute("FieldName", column.FieldName),
                    new XAttribute("Caption", column.Caption),
                    new XAttribute("VisibleIndex", column.VisibleIndex),
                    new XAttribute("Width", column.Width),
                    new XAttribute("SortOrder", column.SortOrder),
                    new XAttribute("SortIndex", column.SortIndex),
                    new XAttribute("GroupIndex", column.GroupIndex)));
            }
            root.Save(fileName);
        }

        /// <summary>
        /// Columns of the layout that the view has take the stored settings; the others keep theirs.
        /// </summary>
        public void RestoreLayoutFromXml(string fileName)
        {
            XElement root = XElement.Load(fileName);
            List<KeyValuePair<int, GridColumn>> visible = new List<KeyValuePair<int, GridColumn>>();
            foreach (XElement element in root.Elements("Column"))
            {
                GridColumn column = Columns.ColumnByFieldName((string)element.Attribute("FieldName"));
                if (column == null)
                {
                    continue;
                }
                column.Caption = (string)element.Attribute("Caption");
                column.Width = (int)element.Attribute("Width");
                column.SortOrder = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), (string)element.Attribute("SortOrder"));
                column.SortIndex = (int)element.Attribute("SortIndex");
                column.SetGroupIndexSilent((int)element.Attribute("GroupIndex"));
                int index = (int)element.Attribute("VisibleIndex");
                VisibleOrder.Remove(column);
                if (index >= 0)
                {
                    visible.Add(new KeyValuePair<int, GridColumn>(index, column));
                }
            }
            VisibleOrder.InsertRange(0, visible.OrderBy(v => v.Key).Select(v => v.Value));
            _FilterString = (string)root.Attribute("Filter") ?? string.Empty;
            OnGroupingChanged();
        }

        #endregion

        #region Export

        /// <summary>
        /// The rows as shown: caption row, then each shown row's texts, then the footer's texts.
        /// </summary>
        internal List<string[]> GetExportRows()
        {
            List<GridColumn> columns = VisibleColumns;
            List<string[]> rows = new List<string[]> { columns.Select(c => c.Caption).ToArray() };
            foreach (DisplayRow row in _Display)
            {
                rows.Add(row.GroupColumn != null
                    ? columns.Select((c, i) => i == 0 ? GetGroupText(row) : string.Empty).ToArray()
                    : columns.Select(c => c.GetDisplayText(c.GetValue(_DataRows[row.Handle]))).ToArray());
            }
            if (OptionsView.ShowFooter && columns.Any(c => c.SummaryItem.SummaryType != SummaryItemType.None))
            {
                rows.Add(columns.Select(GetTotalSummaryText).ToArray());
            }
            return rows;
        }

        public void ExportToXls(string fileName)
        {
            TableExport.WriteXls(fileName, GetExportRows());
        }

        public void ExportToPdf(string fileName)
        {
            TableExport.WritePdf(fileName, GetExportRows());
        }

        public void ExportToRtf(string fileName)
        {
            TableExport.WriteRtf(fileName, GetExportRows());
        }

        public void ExportToHtml(string fileName)
        {
            TableExport.WriteHtml(fileName, GetExportRows(), null);
        }

        public void ExportToText(string fileName)
        {
            TableExport.WriteText(fileName, GetExportRows());
        }

        #endregion

        internal void RaiseDragObjectOver(DragObjectOverEventArgs e)
        {
            DragObjectOver?.Invoke(this, e);
        }

        internal void RaiseMasterRowExpanded(CustomMasterRowEventArgs e)
        {
            MasterRowExpanded?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Orders cell values: empty first, then by the values' own order, else by their text.
    /// </summary>
    internal class ValueComparer : IComparer<object>
    {
        internal static readonly ValueComparer Instance = new ValueComparer();

        public int Compare(object x, object y)
        {
            if (x == null || y == null)
            {
                return x == null ? (y == null ? 0 : -1) : 1;
            }
            if (x.GetType() == y.GetType() && x is IComparable)
            {
                return ((IComparable)x).CompareTo(y);
            }
            return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCulture);
        }
    }
}
