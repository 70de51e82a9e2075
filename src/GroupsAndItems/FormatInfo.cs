/*
 * Holds the serializable display settings for a data grid: feature switches, where a double-click
 * leads, the assembly, class and location of two event providers, and a list of per-column
 * formats. The constructor fills in the defaults. ColumnFormats exposes one mutable list of
 * ColumnFormat entries that callers fill in place. The two Flags enums are combined bitwise to
 * select several menu items or disabled features at once.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Gardatra.DataView.GroupsAndItems
{
    [Serializable()]
    public class FormatInfo
    {
        /// <summary>
        /// The constructor never assigns this, so it starts as None (0). Values combine bitwise,
        /// e.g. Sorting | Grouping = 1 | 16 = 17.
        /// </summary>
        public FormatInfo.DisabledFeature DisabledFeatures { get; set; }
        public FormatInfo.ColumnContextMenu HiddenColumnContextMenuItems { get; set; }
        public FormatInfo()
        {
            this.ShowFooterContextMenu = false;
            this.ShowGroupedColumns = false;
            this.DoubleClickTarget = FormatInfo.FocusTarget.List;
            this.GroupingExpand = true;
            // The default hides the Group and ColumnCustomization menu items, which is 2 | 4 = 6.
            this.HiddenColumnContextMenuItems = FormatInfo.ColumnContextMenu.Group | FormatInfo.ColumnContextMenu.ColumnCustomization;
            this.ShowAutoFilterRow = false;
            this.AllowExport = true;
            this.AllowPrint = true;
            this.AllowNewLayoutPrint = true;
            this.ShowHorizontalScrollbar = false;
            this.ReLoadOnSetFocus = false;
            this.SaveDataOnSetFocus = false;
        }
        public string DoubleClickTableName { get; set; }
        public string DoubleClickIdColumnName { get; set; }
        public FormatInfo.FocusTarget DoubleClickTarget { get; set; }//Edit, List
        public string DoubleClickLinkColumnName { get; set; }
        public string PreviewColumnName { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowGroupedColumns { get; set; }
        public bool ReLoadOnSetFocus { get; set; }
        public bool SaveDataOnSetFocus { get; set; }
        public bool ShowFooterContextMenu { get; set; }
        public bool ShowHorizontalScrollbar { get; set; }
        /// <summary>
        /// DefaultValue only tells designers and serializers what the default is. The actual true
        /// comes from the constructor, so change both together.
        /// </summary>
        [DefaultValue(true)]
        public bool GroupingExpand { get; set; }
        public string GridEventsProviderAssembly { get; set; }
        public string GridEventsProviderClass { get; set; }
        /// <summary>
        /// Each provider is described by three separate properties: assembly, class and location.
        /// Nothing here checks that they are set together.
        /// </summary>
        public Gardatra.DataView.External.AssemblyLocation GridEventsProviderLocation { get; set; }
        public string SQLParseEventsProviderAssembly { get; set; }
        public string SQLParseEventsProviderClass { get; set; }
        public Gardatra.DataView.External.AssemblyLocation SQLParseEventsProviderLocation { get; set; }
        public bool AllowExport { get; set; }
        public bool AllowPrint { get; set; }
        public bool AllowNewLayoutPrint { get; set; }

        /// <summary>
        /// The field initializer gives every new FormatInfo an empty list. Because there is no
        /// setter, callers add and remove entries on the returned list itself. ArrayList is
        /// untyped, so nothing enforces that the entries are ColumnFormat.
        /// </summary>
        private ArrayList _ColumnFormats = new ArrayList();
        public ArrayList ColumnFormats
        {
            get { return _ColumnFormats; }
        }

        [Serializable()]
        public class ColumnFormat
        {
            public FormatInfo.ColumnFormat.FormatType Type { get; set; }
            public string FormatString { get; set; }
            public string FieldName { get; set; }
            public FormatInfo.ColumnFormat.SumType SummaryType { get; set; }
            public string SummaryFormat { get; set; }
            public bool ShowInGroupAlso { get; set; }
            public string WeightFieldName { get; set; }
            public bool MultiLine { get; set; }
            public string Caption { get; set; }

            /// <summary>
            /// Both constructors share this. It does not set Type, Caption or WeightFieldName. The
            /// parameterless constructor therefore leaves Type as Custom, the enum's 0 value, and
            /// those two strings as null, while the other strings become empty.
            /// </summary>
            private void Init()
            {
                this.MultiLine = false;
                this.ShowInGroupAlso = true;
                this.SummaryFormat = string.Empty;
                this.SummaryType = FormatInfo.ColumnFormat.SumType.None;
                this.FieldName = string.Empty;
                this.FormatString = string.Empty;
            }

            public ColumnFormat()
            {
                this.Init();
            }

            /// <summary>
            /// Init runs first so that these arguments overwrite the defaults it writes.
            /// </summary>
            public ColumnFormat(string fieldName, FormatInfo.ColumnFormat.FormatType type, string formatString)
            {
                this.Init();
                this.FieldName = fieldName;
                this.Type = type;
                this.FormatString = formatString;
            }

            public enum FormatType
            {
                Custom,
                DateTime,
                None,
                Numeric
            }

            public enum SumType
            {
                None,
                Average,
                Count,
                Max,
                Min,
                Sum,
                WeightedAverage
            }
        }

        /// <summary>
        /// The members are powers of two, so each one is a separate bit and several can be OR-ed
        /// together.
        /// </summary>
        [Flags]
        public enum ColumnContextMenu
        {
            None = 0,
            ClearFilter = 1,
            Group = 2,
            ColumnCustomization = 4,
            Filter = 8,
            FilterEditor = 16,
            GroupBox = 32,
            UnGroup = 64
        }

        [Flags]
        public enum DisabledFeature
        {
            None = 0,
            Sorting = 1,
            ColumnMove = 2,
            ColumnResize = 4,
            Filter = 8,
            Grouping = 16,
            ShowTablename = 32
        }

        public enum FocusTarget
        {
            List,
            Edit
        }

    }
}
