/*
 * Serializable description of a chart: chart type, appearance style, title, argument field with
 * format and scale type, two axes, legend layout and a list of series. SerieInfo and AxeInfo are
 * nested holders for per-series and per-axis settings, and ChartInfo owns one AxeInfo for each
 * axis plus an untyped ArrayList SerieInfos. The code holds no drawing logic, only plain
 * properties with defaults from field initializers and constructors. AppearanceName is the one
 * computed member and maps the style enum to a display string.
 */
using System;
using System.Collections;
using DevExpress.XtraCharts;

namespace Gardatra.DataView.GroupsAndItems
{
	/// <summary>
	/// Serializers that honour this attribute work on the private fields, including auto-property
	/// backing fields, so renaming a field changes the serialized form.
	/// </summary>
	[Serializable]
	public class ChartInfo
	{
        /// <summary>
        /// Only DisableChartEditor is set here; the other defaults come from the field
        /// initializers, for example new axis objects and a visible legend aligned to the top.
        /// </summary>
        public ChartInfo()
        {
            DisableChartEditor = false;
        }

        /// <summary>
        /// Per-series settings whose constructor defaults are: values shown as percent with 2
        /// decimals, the DevExpress pattern {V} for the label and {A}: {V} for the legend, and pie
        /// labels inside.
        /// </summary>
        [Serializable]
        public class SerieInfo
        {
            public SerieInfo()
            {
                this.ValueAsPercent = true;
                this.DisplayPattern = "{V}";
                this.LegendDisplayPattern = "{A}: {V}";
                this.PercentageAccuracy = 2;
                PieSerieInfoInside = true;
            }

            private string _Caption;
            public string Caption
            {
                get { return _Caption; }
                set { _Caption = value; }
            }
            private string _ValueField;
            public string ValueField
            {
                get { return _ValueField; }
                set { _ValueField = value; }
            }

            public string DisplayPattern { get; set; }
            public string LegendDisplayPattern { get; set; }

            /// <summary>
            /// The value axis starts as numerical unless changed.
            /// </summary>
            private ScaleType _ValueScaleType = ScaleType.Numerical;
            public ScaleType ValueScaleType
            {
                get { return _ValueScaleType; }
                set { _ValueScaleType = value; }
            }
			
            private NumericFormat _ValuesFieldFormat;
            public NumericFormat ValuesFieldFormat
            {
                get { return _ValuesFieldFormat; }
                set { _ValuesFieldFormat = value; }
            }
            private bool _LabelSerieVisible;
            public bool LabelSerieVisible
            {
                get { return _LabelSerieVisible; }
                set { _LabelSerieVisible = value; }
            }

            public bool ValueAsPercent { get; set; }

            public int PercentageAccuracy { get; set; }

            public bool PieSerieInfoInside { get; set; }
        }

        /// <summary>
        /// Per-axis settings; by default the axis, its labels and both tickmark kinds are visible
        /// with 4 minor tickmarks, while every gridline option starts off.
        /// </summary>
        [Serializable]
        public class AxeInfo
        {
            public AxeInfo()
            {
            }

            private bool _Visible = true;
            public bool Visible
            {
                get { return _Visible; }
                set { _Visible = value; }
            }

            private bool _Reverse;
            public bool Reverse
            {
                get { return _Reverse; }
                set { _Reverse = value; }
            }

            private string _Caption = "";
            public string Caption
            {
                get { return _Caption; }
                set { _Caption = value; }
            }

            private int _MinorTickmarkCount = 4;
            public int MinorTickmarkCount
            {
                get { return _MinorTickmarkCount; }
                set { _MinorTickmarkCount = value; }
            }

            private bool _MinorTickmarkVisible = true;
            public bool MinorTickmarkVisible
            {
                get { return _MinorTickmarkVisible; }
                set { _MinorTickmarkVisible = value; }
            }

            private bool _MajorTickmarkVisible = true;
            public bool MajorTickmarkVisible
            {
                get { return _MajorTickmarkVisible; }
                set { _MajorTickmarkVisible = value; }
            }

            private bool _GridlinesVisible;
            public bool GridlinesVisible
            {
                get { return _GridlinesVisible; }
                set { _GridlinesVisible = value; }
            }

            private bool _GridlinesMinorVisible;
            public bool GridlinesMinorVisible
            {
                get { return _GridlinesMinorVisible; }
                set { _GridlinesMinorVisible = value; }
            }

            private bool _GridlineInterlaced;
            public bool GridlineInterlaced
            {
                get { return _GridlineInterlaced; }
                set { _GridlineInterlaced = value; }
            }

            private bool _LabelVisible = true;
            public bool LabelVisible
            {
                get { return _LabelVisible; }
                set { _LabelVisible = value; }
            }
            private bool _LabelStaggered;
            public bool LabelStaggered
            {
                get { return _LabelStaggered; }
                set { _LabelStaggered = value; }
            }

            /// <summary>
            /// Left at 0 unless set, so labels are not rotated by default.
            /// </summary>
            private int _LabelAngle;
            public int LabelAngle
            {
                get { return _LabelAngle; }
                set { _LabelAngle = value; }
            }
        }

        public enum AppereanceStyle
        {
            Chameleon,
            InAFog,
            NatureColors,
            NorthernLights,
            PastelKit,
            TerracottaPie,
            TheTrees
        }

		public enum ChartType
		{
			Bar,
			BarStacked,
			BarStackedFull,
			Point,
			Line,
			StepLine, 
			Area,
			AreaStacked,
			AreaStackedFull,
			Pie3d
		}

		
		#region Properties-------------------------------------------------------

        /// <summary>
        /// Not initialized, so a new ChartInfo starts with the first style, Chameleon.
        /// </summary>
        private AppereanceStyle _Appearance;
        public AppereanceStyle Appearance
        {
            get { return _Appearance; }
            set { _Appearance = value; }
        }

        /// <summary>
        /// Maps each style to its spaced display name, for example NorthernLights gives "Northern
        /// Lights"; a value outside the enum, such as one cast from an integer, falls back to
        /// "Nature Colors".
        /// </summary>
        public string AppearanceName
        {
            get
            {
                switch (this.Appearance)
                {
                    case AppereanceStyle.Chameleon:
                        return "Chameleon";
                    case AppereanceStyle.InAFog:
                        return "In A Fog";
                    case AppereanceStyle.NatureColors:
                        return "Nature Colors";
                    case AppereanceStyle.NorthernLights:
                        return "Northern Lights";
                    case AppereanceStyle.PastelKit:
                        return "Pastel Kit";
                    case AppereanceStyle.TerracottaPie:
                        return "Terracotta Pie";
                    case AppereanceStyle.TheTrees:
                        return "The Trees";
                    default:
                        return "Nature Colors";
                }
            }
        }

		private string _Title;
		public string Title
		{
			get { return _Title; }
			set { _Title = value; }
		}
			
		/// <summary>
		/// Not initialized, so a new chart starts as Bar, the first enum value.
		/// </summary>
		private ChartType _ChartMode;
		public ChartType ChartMode
		{
			get { return _ChartMode; }
			set { _ChartMode = value; }
		}
			
		private bool _SwapXYAxes;
		public bool SwapXYAxes
		{
			get { return _SwapXYAxes; }
			set { _SwapXYAxes = value; }
		}
			
		private string _Argument;
		public string ArgumentField
		{
			get { return _Argument; }
			set { _Argument = value; }
		}
			
		private NumericFormat _ArgumentFieldFormat;
		public NumericFormat ArgumentFieldFormat
		{
			get { return _ArgumentFieldFormat; }
			set { _ArgumentFieldFormat = value; }
		}
			

		private ScaleType _ArgumentScaleType;
		public ScaleType ArgumentScaleType
		{
			get { return _ArgumentScaleType; }
			set { _ArgumentScaleType = value; }
		}

		/// <summary>
		/// Each ChartInfo gets its own AxeInfo objects at construction; the setters can replace
		/// them with other instances.
		/// </summary>
		private AxeInfo _XAxe = new AxeInfo();
		public AxeInfo XAxe
		{
			get { return _XAxe; }
			set { _XAxe = value; }
		}

		private AxeInfo _YAxe = new AxeInfo();
		public AxeInfo YAxe
		{
			get { return _YAxe; }
			set { _YAxe = value; }
		}
			
		/// <summary>
		/// The legend starts at the top with entries running bottom to top; the horizontal
		/// alignment keeps its enum default.
		/// </summary>
		private LegendAlignmentVertical _LegendAlignmentVertical = LegendAlignmentVertical.Top;
		public LegendAlignmentVertical LegendAlignmentVertical
		{
			get { return _LegendAlignmentVertical; }
			set { _LegendAlignmentVertical = value; }
		}
			
		private LegendAlignmentHorizontal _LegendAlignmentHorizontal;
		public LegendAlignmentHorizontal LegendAlignmentHorizontal
		{
			get { return _LegendAlignmentHorizontal; }
			set { _LegendAlignmentHorizontal = value; }
		}
			
		private LegendDirection _LegendDirection = LegendDirection.BottomToTop;
		public LegendDirection LegendDirection
		{
			get { return _LegendDirection; }
			set { _LegendDirection = value; }
		}
		/// <summary>
		/// Has no setter, so series are added and removed on the existing list; ArrayList accepts
		/// objects of any type.
		/// </summary>
		private ArrayList _SerieInfos = new ArrayList();
		public ArrayList SerieInfos
		{
			get { return _SerieInfos; }
		}
		

		private bool _LegendVisible = true;
		public bool LegendVisible
		{
			get { return _LegendVisible; }
			set { _LegendVisible = value; }
		}
        public string DefaultChartName { get; set; }

        public bool DisableChartEditor { get; set; }

		#endregion
	}
}
