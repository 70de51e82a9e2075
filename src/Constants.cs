using System;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using Gardatra.DataView;

namespace Gardatra.DataView
{
  public interface IDataController
  {
    void LayoutPrintDelete();

    void SaveLayout();

    /// <summary>
    /// Read saved Layout
    /// </summary>
    void LoadLayout(GroupsAndItems.Item item, ConnectionManager connectionManager, string key, Header.Filter filter);

    void Show(bool enable);

    void OnKeyChanged(string key);

    HeaderInfo GetHeaderDisplaySettings(GroupsAndItems.Item item, ConnectionManager connectionManager);

    string GetFilterTableName();

    void ResetSettings();

    void ReloadData();

    void Export();

    void SimplePrint();

    void LayoutPrint(string layout);

    void AddToQuery();

    void ChartFormat();

    void ShowPreview(bool onOff);

    bool HasPrintLayouts { get; }

    void FilterChanged(Header.Filter newFilter);
  }

  /// <summary>
  /// Bit flags; combine with |, for example Header | Toolbar | Export = 1 + 4 + 64 = 69.
  /// </summary>
  [Flags]
  public enum HeaderInfo : int
  {
    None = 0,
    Header = 1,
    Caption = 2,
    Toolbar = 4,
    DateTimeFilter = 8,
    DateTimeFilterCompare = 16,
    AddressScope = 32,
    Export = 64,
    Print = 128,
    PrintLayout = 256,
    Reset = 512,
    AddToQuery = 1024,
    Filter = 2048,
    ChartWizard = 4096,
    DocumentPreview = 8192,
    DocumentPreviewVisible = 16384
  }

  /// <summary>
  /// Restrict the DateFilter to allow Months only
  /// </summary>
  public enum TimeSpanMode
  {
    /// <summary>
    /// Allow To Choose all available filters
    /// </summary>
    AllowAll,
    /// <summary>
    /// Allow only monthsstarting with current year  - current year +2.
    /// As there is no interface event when to update MonthYear Range, the range will kept fixed until application will be closed
    /// </summary>
    MonthRange,
  }

  /// <summary>
  /// The selected Pseudowings - "Period"
  /// </summary>
  public enum SelectedType
  {
    Month,
    Quarter,
    Year,
    All,
    Free,
  }

  /// <summary>
  /// Satdard Contextmenu Item for a certain Row
  /// </summary>
  public class ContextMenuItem
  {
    /// <summary>
    /// CommandName is the string handed back through ContextMenuItemClicked when the entry is
    /// clicked.
    /// </summary>
    public ContextMenuItem(string caption, string command)
    {
      Caption = caption;
      CommandName = command;
    }

    /// <summary>
    /// Caption of menuitem
    /// </summary>
    public string Caption { get; set; }
    /// <summary>
    /// Command of Menutiem, will be provided by Interface class if Item is clicked.
    /// </summary>
    public string CommandName { get; set; }
    /// <summary>
    /// optional imae for menuitem
    /// </summary>
    public System.Drawing.Image Image { get; set; }
    /// <summary>
    /// optional marker to  identify a leadin seperator
    /// </summary>
    public bool BeginSeperator { get; set; }
  }

  /// <summary>
  /// Called before and after the component's own SQL parsing; each method returns the SQL text to
  /// continue with.
  /// </summary>
  public interface IParseSQLEvents
  {
    // Preparse SQL for Variables which are not known from inside component
    string BeforeInternalParse(string sql, string itemName);
    string AfterInternalParse(string sql, string itemName);
  }


  /// <summary>
  /// IGridEvents provides a standard interface for outsider events.
  /// </summary>
  public interface IGridEvents
  {
    // Event: Row was doubleclicked. Parameter row is of type DataRow
    void RowDoubleClicked(object row);

    // Event: Occurs if selection inside Treelist changed.
    void RowClicked(object row);

    // Event: Focus on Row changed. Parameter row is of type DataRow
    void RowSelected(object row);

    /// <summary>
    /// returns a list of strings to describe the name of Contextmenu items.
    /// If null, context popup will be not shown. 
    /// </summary>
    List<ContextMenuItem> ContextMenu { get; }

    /// <summary>
    /// Receives the clicked entry from ContextMenu together with the row it was opened on.
    /// </summary>
    void ContextMenuItemClicked(ContextMenuItem item, object row);
  }
}
