/*
 * Puts the item's FormatInfo onto a grid view: captions, display formats, footer and group
 * summaries, multi-line editors, hidden helper columns and the hyperlink column used to open
 * records. ApplyFormatStrings is the entry point. It rebuilds the view's weighted-average list and
 * calls ApplyFormatSettings and ApplyGardatraSettings before working through each ColumnFormat.
 * The RestoreLayoutView methods call it right after reading a layout from XML, so item formatting
 * is laid over the restored layout. GetEditColumnCfgString describes gridView1's column state as
 * one pipe-separated string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DevExpress.XtraGrid.Columns;

namespace Gardatra.DataView
{
    partial class GridViewer
    {
        /// <summary>
        /// Looks a column up by field name first, and only then by caption. If several columns
        /// share the caption, the first in collection order wins; null is returned when neither
        /// matches.
        /// </summary>
        internal static GridColumn GetGridColumn(DevExpress.XtraGrid.Views.Grid.GridView gridView, string fieldNameOrCaption)
        {
            GridColumn _Column = gridView.Columns.ColumnByFieldName(fieldNameOrCaption);
            if (null == _Column)
            {
                foreach (GridColumn column in gridView.Columns)
                {
                    if (column.Caption == fieldNameOrCaption)
                        return column;
                }
            }
            return _Column;
        }

        /// <summary>
        /// Returns "" when the view or its column lists are missing.
        /// </summary>
        internal string GetEditColumnCfgString()
        {
            if((null == gridView1) ||
               (null == gridView1.Columns) ||
               (null == gridView1.VisibleColumns))
                return string.Empty;

            List<string> visibleColumns = new List<string>(from c in gridView1.VisibleColumns.Cast<GridColumn>()
                                                          select c.FieldName);

            List<string> groupColumns = new List<string>(from c in gridView1.GroupedColumns.Cast<GridColumn>().ToArray()
                                                          select c.FieldName);

            List<string> invisibleColumns = new List<string>(from c in gridView1.Columns.Cast<GridColumn>()
                                                           where c.VisibleIndex < 0
                                                           select c.FieldName);

            // Field names are written in three groups, each name followed by '|': visible columns
            // in display order, then grouped columns, then columns with a VisibleIndex below zero,
            // prefixed with '#'. With visible A and B, grouped G and hidden H, the result is
            // "A|B|G|#H|". A grouped column that is also hidden appears twice, as "G|" and as
            // "#G|".
            StringBuilder Sb = new StringBuilder();
            visibleColumns.ForEach(fieldName => Sb.AppendFormat("{0}|", fieldName));
            groupColumns.ForEach(fieldName => Sb.AppendFormat("{0}|", fieldName));
            invisibleColumns.ForEach(fieldName => Sb.AppendFormat("#{0}|", fieldName));

            return Sb.ToString();
        }

        /// <summary>
        /// Sets the display options every view shares. Editing is switched on for the whole view,
        /// while ApplyFormatStrings turns editing off column by column and re-enables it only for
        /// the link column.
        /// </summary>
        private void ApplyGardatraSettings(DevExpress.XtraGrid.Views.Grid.GridView gridView)
        {
            gridView.OptionsView.ShowFooter = true;
            gridView.OptionsView.EnableAppearanceOddRow = false;
            gridView.OptionsView.GroupDrawMode = DevExpress.XtraGrid.Views.Grid.GroupDrawMode.Office2003;
            gridView.OptionsBehavior.Editable = true;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView.OptionsMenu.ShowGroupSummaryEditorItem = true;
            gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;

            // DMS search results carry helper columns named "$suffix$" and "$identifier$"; both
            // are looked up in gridView1.
            if(null != _Item && 
               null != _Item.DmsSearchItem)
            {
                GridColumn _Column = GetGridColumn(gridView1, "$suffix$");
                if (null != _Column)
                {
                    DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit _Edit = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit() 
                    { 
                        NullText = " " 
                    };

                    // The suffix column becomes a fixed first column, 22 pixels wide with no
                    // caption. It shows pictures, with a blank for null values, is excluded from
                    // filtering, hiding and moving, and its footer counts the rows.
                    _Column.Width = 22;
                    _Column.OptionsColumn.AllowSize = true;
                    _Column.ColumnEdit = _Edit;
                    _Column.OptionsFilter.AllowAutoFilter = false;
                    _Column.OptionsFilter.AllowFilter = false;
                    _Column.OptionsColumn.AllowShowHide = false;
                    _Column.OptionsColumn.AllowMove = false;
                    _Column.VisibleIndex = 0;
                    _Column.Caption = string.Empty;
                    _Column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Count;
                }

                // The identifier column stays in the data but is hidden and kept out of the
                // customization form, so the user cannot show it again.
                _Column = GetGridColumn(gridView1, "$identifier$");
                if (null != _Column)
                {
                    _Column.OptionsColumn.ShowInCustomizationForm = false;
                    _Column.Visible = false;
                }
            }
        }

        /// <summary>
        /// Applies the item's formats to gridView; with no item or no format, only the summaries
        /// are recalculated. ApplySummaryItems controls whether each column's footer summary is set
        /// from its ColumnFormat.
        /// </summary>
        private void ApplyFormatStrings(bool ApplySummaryItems, DevExpress.XtraGrid.Views.Grid.GridView gridView)
        {
            if (null != _Item && null != _Item.Format)
            {
                foreach (GridColumn _Column in gridView.Columns)
                {
                    // Columns whose field name starts with "XXX" are hidden and cannot be brought
                    // back through the customization form.
                    if (_Column.FieldName.StartsWith("XXX"))
                    {
                        _Column.OptionsColumn.ShowInCustomizationForm = false;
                        _Column.Visible = false;
                    }

                    _Column.OptionsColumn.AllowEdit = false;
                }

                // The double-click link column gets the shared hyperlink editor and is switched
                // back to editable after the loop above turned editing off for every column.
                if (!string.IsNullOrEmpty(_Item.Format.DoubleClickLinkColumnName))
                {
                    GridColumn _Column = GetGridColumn(gridView1, _Item.Format.DoubleClickLinkColumnName);
                    if (null != _Column)
                    {
                        _Column.ColumnEdit = GetHyperLinkRepository();
                        _Column.OptionsColumn.AllowEdit = true;
                    }
                }

                // The view's weighted-average list is rebuilt on each call, so it reflects the
                // formats last applied to that view. OnCustomSummaryCalculate reads this list.
                _WeightAverageFields[gridView] = new List<WeightAverageItems>();

                // A preview column shows its text in an extra preview area under each data row,
                // with the number of lines calculated from the text. Without one, preview rows are
                // switched off.
                if (!string.IsNullOrEmpty(_Item.Format.PreviewColumnName))
                {
                    gridView.PreviewFieldName = _Item.Format.PreviewColumnName;
                    gridView.OptionsView.AutoCalcPreviewLineCount = true;
                    gridView.OptionsView.ShowPreview = true;
                    gridView.OptionsView.ShowPreviewLines = true;
                }
                else
                {
                    gridView.PreviewFieldName = string.Empty;
                    gridView.OptionsView.ShowPreview = false;
                }

                // Shared settings are applied before the column loop, so the per-column formats
                // below win where they overlap, for example on the $suffix$ summary type.
                ApplyFormatSettings(gridView);
                ApplyGardatraSettings(gridView);
                bool _AsMultilineSet = false;
                foreach (Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat _CF in _Item.Format.ColumnFormats)
                {
                    try
                    {
                        GridColumn _Column = GetGridColumn(gridView, _CF.FieldName);
                        if (null != _Column)
                        {
                            if (!string.IsNullOrEmpty(_CF.Caption))
                            {
                                _Column.Caption = _CF.Caption;
                            }

                            // The display format is reset first. A format type other than Custom,
                            // DateTime or Numeric therefore leaves the column with the reset type,
                            // while FormatString is still assigned.
                            _Column.DisplayFormat.Reset();
                            // A multi-line column gets a memo editor. After the loop, the view
                            // turns on automatic row height so the wrapped text fits.
                            if (_CF.MultiLine)
                            {
                                _AsMultilineSet = true;
                                _Column.ColumnEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
                            }

                            switch (_CF.Type)
                            {
                                case Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat.FormatType.Custom:
                                    _Column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
                                    break;
                                case Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat.FormatType.DateTime:
                                    _Column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                                    break;
                                case Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat.FormatType.Numeric:
                                    _Column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                                    break;
                            }

                            _Column.DisplayFormat.FormatString = _CF.FormatString;

                            if (ApplySummaryItems)
                            {
                                // Each SumType maps to the grid summary type of the same name.
                                // WeightedAverage becomes a Custom summary and registers its value
                                // and weight field pair for OnCustomSummaryCalculate; any other
                                // type switches the summary off.
                                switch (_CF.SummaryType)
                                {
                                    case Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat.SumType.Average:
                                        _Column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Average;
                                        break;
                                    case Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat.SumType.Count:
                                        _Column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Count;
                                        break;
                                    case Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat.SumType.Max:
                                        _Column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Max;
                                        break;
                                    case Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat.SumType.Min:
                                        _Column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Min;
                                        break;
                                    case Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat.SumType.Sum:
                                        _Column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
                                        break;
                                    case Gardatra.DataView.GroupsAndItems.FormatInfo.ColumnFormat.SumType.WeightedAverage:
                                        _Column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Custom;
                                        _WeightAverageFields[gridView].Add(new WeightAverageItems(_CF.FieldName, _CF.WeightFieldName));
                                        break;
                                    default:
                                        _Column.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.None;
                                        break;
                                }

                                // A null or empty SummaryFormat keeps the summary's current
                                // display format.
                                if (null != _CF.SummaryFormat && "" != _CF.SummaryFormat)
                                {
                                    _Column.SummaryItem.DisplayFormat = _CF.SummaryFormat;
                                }

                                // A group summary is added with the same type, field and display
                                // format as the footer. The RestoreLayoutView methods clear
                                // GroupSummary before calling here, so repeated restores do not
                                // pile up these entries.
                                if (_CF.ShowInGroupAlso)
                                {
                                    gridView.GroupSummary.Add(_Column.SummaryItem.SummaryType, _Column.FieldName, _Column, _Column.SummaryItem.DisplayFormat);
                                }
                            }
                        }
                    }
                    catch (Exception _Ex)
                    {
                        // A failure on one column is logged, and the loop carries on with the next
                        // column.
                        Gardatra.Common.GardatraMain.Logger.Warn("ApplyFormatStrings", _Ex);
                    }
                }

                if (_AsMultilineSet)
                    gridView.OptionsView.RowAutoHeight = true;
            }

            // Summaries are recalculated on every call, including when no format was applied.
            gridView.UpdateSummary();
        }

        /// <summary>
        /// Copies the item's view switches onto gridView, so _Item and its Format must be set. The
        /// footer context menu flag drives both the footer menu and the group panel menu, and the
        /// horizontal scrollbar flag turns off automatic column width on gridView1.
        /// </summary>
        private void ApplyFormatSettings(DevExpress.XtraGrid.Views.Grid.GridView gridView)
        {
            gridView.OptionsView.ShowAutoFilterRow = _Item.Format.ShowAutoFilterRow;
            gridView.OptionsMenu.EnableFooterMenu = _Item.Format.ShowFooterContextMenu;
            gridView.OptionsMenu.EnableGroupPanelMenu = _Item.Format.ShowFooterContextMenu;
            gridView.OptionsView.ShowGroupedColumns = _Item.Format.ShowGroupedColumns;
            gridView1.OptionsView.ColumnAutoWidth = !_Item.Format.ShowHorizontalScrollbar;
        }
    }
}
