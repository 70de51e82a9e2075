/*
 * Shows one item's data as a DevExpress chart inside a WinForms control and answers the host's
 * data-controller calls. GetHeaderDisplaySettings prepares the shared DataReceiver with the item's
 * SQL, works out which header features apply, and subscribes to the item's ChartItemChanged event.
 * LoadLayout stores the item, applies filter and key, clears the cached table and creates the
 * ChartManager. A chart change either loads a saved chart file or builds a diagram from ChartInfo,
 * then rebinds every series to one cached table. Filter, key and reload calls refill that table
 * only through GetDataSource; export, print and the wizard act on the chart as shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Gardatra.APUtil;
using Gardatra.Common;
using Gardatra.DataView.ChartView;
using Gardatra.DataView.GroupsAndItems;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using Gardatra.DataView.Header;
using static Gardatra.DataView.GroupsAndItems.ChartInfo;
using Gardatra.DataView.Permissions;

namespace Gardatra.DataView
{
	public class ChartViewer : XtraUserControl, IDataController
	{
		/// <summary>
		/// Set true while LoadLayout runs so FilterChanged stores a new filter without querying; it
		/// is cleared in LoadLayout's finally block and again in CreateStandardDiagramm.
		/// </summary>
		bool _LoadLayoutRunning = false;
		/// <summary>
		/// Holds the SQL, filter, key and date spans; FillTable is the only way the chart's data
		/// table is produced.
		/// </summary>
		private DataReceiver _Receiver = new DataReceiver();
		private ChartManager _ChartManager = null;
		/// <summary>
		/// The format most recently chosen or made standard; ChartFormat hands it to the chart
		/// wizard.
		/// </summary>
		private ChartFileDescriptor _CurrentChartFormat = null;

		/// <summary>
		/// Rebuilds the chart from VisibleItem.ChartInfo. GetDataSource(false) reuses the cached
		/// table when one exists, so rebuilding the layout does not query again.
		/// </summary>
		private void CreateStandardDiagramm()
		{
			object dataSource = GetDataSource(false);

			Diagram diagram;

			// Only Pie3d gets a 3D simple diagram; every other chart mode, lines and points
			// included, is drawn on an XY diagram.
			if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.Pie3d)
				diagram = new SimpleDiagram3D();
			else
				diagram = new XYDiagram();

			Series series = new Series();

			((System.ComponentModel.ISupportInitialize)(this.chartControl1)).BeginInit();

			((System.ComponentModel.ISupportInitialize)(diagram)).BeginInit();
			this.SuspendLayout();

			// 
			// chartControl1
			// 
			string appearanceName = VisibleItem.ChartInfo.AppearanceName;
			if (this.chartControl1.AppearanceName != appearanceName) this.chartControl1.AppearanceName = appearanceName;

			// 
			// diagram
			// 
			if (diagram is DevExpress.XtraCharts.XYDiagram)
			{
				DevExpress.XtraCharts.XYDiagram xyDiagram = (DevExpress.XtraCharts.XYDiagram) diagram;

				// When SwapXYAxes is set, the rotated diagram draws the argument axis vertically,
				// so bars run horizontally.
				xyDiagram.Rotated = VisibleItem.ChartInfo.SwapXYAxes;
				ApplyAxeFormat(VisibleItem.ChartInfo.XAxe, xyDiagram.AxisX);
				ApplyAxeFormat(VisibleItem.ChartInfo.YAxe, xyDiagram.AxisY);
			}

			// 
			// Series
			// 
			this.chartControl1.Series.Clear();

			//Titre
			this.chartControl1.Titles.Clear();
			// Titles were cleared just above, so each rebuild holds at most this one title, and a
			// null or empty title leaves the chart without any.
			if (VisibleItem.ChartInfo.Title != null && VisibleItem.ChartInfo.Title != "")
			{
				ChartTitle title = new ChartTitle();
				this.chartControl1.Titles.Add(title);
				title.Text = VisibleItem.ChartInfo.Title;
			}

			// legend
			if (VisibleItem.ChartInfo.LegendVisible)
			{
				this.chartControl1.Legend.Visible = true;
				this.chartControl1.Legend.AlignmentHorizontal = VisibleItem.ChartInfo.LegendAlignmentHorizontal;
				this.chartControl1.Legend.AlignmentVertical = VisibleItem.ChartInfo.LegendAlignmentVertical;
				this.chartControl1.Legend.Direction = VisibleItem.ChartInfo.LegendDirection;
			}
			else
				this.chartControl1.Legend.Visible = false;

			// 
			// series
			// 
			this.CreateSeries(dataSource);

			_LoadLayoutRunning = false;

			// 
			// chartControl1
			// 
			this.chartControl1.Diagram = diagram;
			this.chartControl1.Name = "chartControl1";

			((System.ComponentModel.ISupportInitialize)(diagram)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chartControl1)).EndInit();

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Adds one series per SerieInfo, in list order. Clearing first means calling it again
		/// replaces the series rather than adding more.
		/// </summary>
		private void CreateSeries(object DataSource)
		{
			
			this.chartControl1.Series.Clear();
			foreach (SerieInfo serieInfo in VisibleItem.ChartInfo.SerieInfos)
			{
				CreateSerie(DataSource, serieInfo);
			}
		}

		/// <summary>
		/// Builds one series from SerieInfo and the shared ChartInfo. Any exception is logged and
		/// shown, and the series is then not added. The finally block still ends the series
		/// initialization.
		/// </summary>
		private void CreateSerie(object DataSource, SerieInfo SerieInfo)
		{
			Series defaultSeries = new Series();
			System.ComponentModel.ISupportInitialize seriesInit = defaultSeries;

			// Default Series
			seriesInit.BeginInit();
			SideBySideBarSeriesLabel seriesLabel1 = new SideBySideBarSeriesLabel();
			System.ComponentModel.ISupportInitialize labelInit = seriesLabel1;

			// SeriesLabel
			labelInit.BeginInit();
			// Bar-style label with a fixed connector line length; its visibility follows the
			// series setting.
			seriesLabel1.LineLength = 28;
			seriesLabel1.Visible = SerieInfo.LabelSerieVisible;
			defaultSeries.Label = seriesLabel1;
			labelInit.EndInit();


			try
			{
				// 
				// serie
				// 
				defaultSeries.ValueScaleType = SerieInfo.ValueScaleType;
				defaultSeries.ArgumentScaleType = VisibleItem.ChartInfo.ArgumentScaleType;

				SeriesViewBase serieView = null;
				// A chart mode not matched here leaves serieView null, so the series keeps the
				// library's default view.
				if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.BarStackedFull)
					serieView = new FullStackedBarSeriesView();
				else if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.BarStacked)
					serieView = new StackedBarSeriesView();
				else if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.Point)
					serieView = new PointSeriesView();
				else if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.Line)
					serieView = new LineSeriesView();
				else if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.StepLine)
					serieView = new StepLineSeriesView();
				else if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.Area)
					serieView = new AreaSeriesView();
				else if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.AreaStacked)
					serieView = new StackedAreaSeriesView();
				else if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.AreaStackedFull)
					serieView = new FullStackedAreaSeriesView();
				else if (VisibleItem.ChartInfo.ChartMode == ChartInfo.ChartType.Pie3d)
					serieView = new Pie3DSeriesView();

				if (serieView != null)
					defaultSeries.View = serieView;


				defaultSeries.PointOptions.ValueNumericOptions.Format = SerieInfo.ValuesFieldFormat;
				defaultSeries.PointOptions.PointView = PointView.ArgumentAndValues;
				defaultSeries.PointOptions.Pattern = SerieInfo.DisplayPattern;

				defaultSeries.PointOptions.ArgumentNumericOptions.Format = VisibleItem.ChartInfo.ArgumentFieldFormat;

				defaultSeries.LegendPointOptions.Pattern = SerieInfo.LegendDisplayPattern;
				defaultSeries.LegendPointOptions.PointView = PointView.ArgumentAndValues;

				// These pie branches only run when the view assigned above yields pie point
				// options or a pie label; other modes skip them.
				if (defaultSeries.PointOptions is PiePointOptions)
				{
					PiePointOptions piePointOptions = (PiePointOptions) defaultSeries.PointOptions;
					piePointOptions.PercentOptions.ValueAsPercent = SerieInfo.ValueAsPercent;
					piePointOptions.PercentOptions.PercentageAccuracy = SerieInfo.PercentageAccuracy;
				}
				if (defaultSeries.LegendPointOptions is PiePointOptions)
				{
					PiePointOptions piePointOptions = (PiePointOptions) defaultSeries.LegendPointOptions;
					piePointOptions.PercentOptions.ValueAsPercent = SerieInfo.ValueAsPercent;
					piePointOptions.PercentOptions.PercentageAccuracy = SerieInfo.PercentageAccuracy;
				}
				if (defaultSeries.Label is PieSeriesLabel) 
				{
					PieSeriesLabel pieLabel1 = (PieSeriesLabel) defaultSeries.Label;
					// Inside labels sit tangentially within the slice and get transparent,
					// borderless black text; otherwise the label is placed at the Node position.
					pieLabel1.Position = SerieInfo.PieSerieInfoInside? PieSeriesLabelPosition.TangentialInside : PieSeriesLabelPosition.Node;
					pieLabel1.ResolveOverlappingMinIndent = 5;
					if (SerieInfo.PieSerieInfoInside)
					{
						defaultSeries.Label.Antialiasing = true;
						defaultSeries.Label.Border.Visible = false;
						defaultSeries.Label.BackColor = Color.Transparent;
						defaultSeries.Label.TextColor = Color.Black;
					}
				}

				// 
				// data
				// 
				if (DataSource != null)
				{
					defaultSeries.DataSource = DataSource;
					defaultSeries.ArgumentDataMember = VisibleItem.ChartInfo.ArgumentField;
					// Each series reads one value column, while all series share the single
					// argument column from ChartInfo.
					defaultSeries.ValueDataMembers.AddRange(new string[] { SerieInfo.ValueField });
				}

				// The caption becomes the series name, which is the text the legend shows for it.
				defaultSeries.Name = SerieInfo.Caption;
				this.chartControl1.Series.Add(defaultSeries);

			}
			catch (Exception e)
			{
				GardatraMain.Logger.Error("Error creating chart Serie", e);
				MessageBox.Show(e.Message);
			}
			finally
			{
				seriesInit.EndInit();
			}
		}

		/// <summary>
		/// Copies an AxeInfo onto a chart axis. The axis title is shown only for a non-null,
		/// non-empty caption.
		/// </summary>
		private static void ApplyAxeFormat(AxeInfo axeInfo, DevExpress.XtraCharts.Axis axe)
		{
			axe.Visible = axeInfo.Visible;
			axe.Reverse = axeInfo.Reverse;
			axe.Title.Visible = (axeInfo.Caption != null && axeInfo.Caption != string.Empty);
			axe.Title.Text = axeInfo.Caption;

			axe.MinorCount = axeInfo.MinorTickmarkCount;
			axe.Tickmarks.Visible = axeInfo.MajorTickmarkVisible;
			axe.Tickmarks.MinorVisible = axeInfo.MinorTickmarkVisible;

			axe.GridLines.Visible = axeInfo.GridlinesVisible;
			axe.GridLines.MinorVisible = axeInfo.GridlinesMinorVisible;
			axe.Interlaced = axeInfo.GridlineInterlaced;
	
			axe.Label.Visible = axeInfo.LabelVisible;
			axe.Label.Staggered = axeInfo.LabelStaggered;
			axe.Label.Angle = axeInfo.LabelAngle;
		}


		private string _SystemSettingsFileName = String.Empty;

		public ChartViewer()
		{
			InitializeComponent();
		}

		private PermissionHelper _PermissionHelper = new PermissionHelper();

		#region IDataController Members

		//Zugriff auf das View Objekt über das Gruppen und Item Object
		public Item VisibleItem { get; private set; }

		/// <summary>
		/// Prepares the control for an item. An item without ChartInfo just hides the control.
		/// Resetting the cached table and the control's source means the next GetDataSource call
		/// queries the receiver with the new filter and key.
		/// </summary>
		public void LoadLayout(Item item, ConnectionManager connectionManager, string key, Filter filter) 
		{
			_LoadLayoutRunning = true;
			VisibleItem = item;
			try
			{
				if (item.ChartInfo == null)
				{
					this.Visible = false;
					return;
				}
				string sqlSelect;
				if (item.SupportsPermission && item.Type == Item.ItemTypes.Chart)
					 sqlSelect = _PermissionHelper.ConvertSQL(item.SqlSelect);
				else
					sqlSelect = item.SqlSelect;
				
				_Receiver.ApplyFilter(filter);
				_Receiver.Key = key;
				
				this._CurrentDataSource = null;
				this.chartControl1.DataSource = null;
				
				this._ChartManager = new ChartManager(item);
				this._CurrentChartFormat = _ChartManager.GetStandardFormat(false);
				// Passes every known format and the standard one to the item's chart-data-source
				// event.
				item.OnChangeChartDataSouce(new ChartDataSourceChangedEventArgs(this._ChartManager.GetAllFormats(), this._CurrentChartFormat));
			}
			catch (Exception e)
			{
				GardatraMain.Logger.Error("Error Load Layout", e);
				MessageBox.Show(e.Message);
			}
			finally
			{
				// Runs on the early return for a missing ChartInfo as well, so the flag never
				// stays set.
				_LoadLayoutRunning = false;
			}
		}

		private void RebindData() { RebindData(true); }
		/// <summary>
		/// With loadData true the table is fetched again; with false the cached table is reused, as
		/// after a chart rebuild. Every series and the control itself get the same object, then
		/// RefreshData redraws.
		/// </summary>
		internal void RebindData(bool loadData)
		{
			this.GetDataSource(loadData);
			foreach (Series serie in this.chartControl1.Series)
			{
				serie.DataSource = this._CurrentDataSource;
			}
			this.chartControl1.DataSource = this._CurrentDataSource;
			this.chartControl1.RefreshData();
		}

		
		private object _CurrentDataSource = null;

		/// <summary>
		/// Lazy cache. Example: GetDataSource(false) twice calls FillTable once;
		/// GetDataSource(true) always calls it again.
		/// </summary>
		private object GetDataSource(bool reload)
		{
			if (reload)
				_CurrentDataSource = null;

			if (_CurrentDataSource == null)
				_CurrentDataSource = _Receiver.FillTable();

			return _CurrentDataSource;
		}

		public void ShowPreview(bool onOff)
		{ }

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Designer generierter Code

		/// <summary> 
		/// Die Verwendung des Codegenerators zum Ändern 
		/// dieser Methode überschreibt wahrscheinlich Ihren Quellcode.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartViewer));
			DevExpress.XtraCharts.SideBySideBarSeriesLabel seriesLabel1 = new DevExpress.XtraCharts.SideBySideBarSeriesLabel();
			this.chartControl1 = new DevExpress.XtraCharts.ChartControl();
			this.saveFileDialogExport = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.chartControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(seriesLabel1)).BeginInit();
			this.SuspendLayout();
			// 
			// chartControl1
			// 
			this.chartControl1.AppearanceName = "Chameleon";
			resources.ApplyResources(this.chartControl1, "chartControl1");
			this.chartControl1.Legend.Visible = false;
			this.chartControl1.Name = "chartControl1";
			this.chartControl1.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
			seriesLabel1.LineVisible = true;
			this.chartControl1.SeriesTemplate.Label = seriesLabel1;
			// 
			// saveFileDialogExport
			// 
			resources.ApplyResources(this.saveFileDialogExport, "saveFileDialogExport");
			// 
			// ChartViewer
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.chartControl1);
			this.Name = "ChartViewer";
			((System.ComponentModel.ISupportInitialize)(seriesLabel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chartControl1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion Vom Designer generierter Code
		internal DevExpress.XtraCharts.ChartControl chartControl1;
		private System.Windows.Forms.SaveFileDialog saveFileDialogExport;
		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region IDataController Members (2)

		public bool HasPrintLayouts { get { return false; } }

		/// <summary>
		/// Prepares the receiver with the item's SQL, converted through PermissionHelper for
		/// permission-aware chart items. It then builds the header flags: Header, Caption and
		/// Toolbar always, plus one flag for each supported feature. Example: period support plus
		/// AllowExport gives Header|Caption|Toolbar|DateTimeFilter|Export.
		/// </summary>
		public HeaderInfo GetHeaderDisplaySettings(Item item, ConnectionManager connectionManager)
		{
			string sqlSelect = item.SqlSelect;
			if(item.SupportsPermission && item.Type == Item.ItemTypes.Chart)
				sqlSelect = _PermissionHelper.ConvertSQL(sqlSelect);

			if (item.Format != null)
			{
				_Receiver.SQLParseEventsProviderAssembly = item.Format.SQLParseEventsProviderAssembly;
				_Receiver.SQLParseEventsProviderClass = item.Format.SQLParseEventsProviderClass;
				_Receiver.SQLParseEventsProviderLocation = item.Format.SQLParseEventsProviderLocation;
			}
			_Receiver.CurrentItemName = item.Name;
			_Receiver.Init(connectionManager, sqlSelect, true);



			HeaderInfo result = HeaderInfo.Header|HeaderInfo.Caption|HeaderInfo.Toolbar;
			if (_Receiver.PeriodSupported) result |= HeaderInfo.DateTimeFilter;
			if (_Receiver.RelationPeriodSupported) result |= HeaderInfo.DateTimeFilterCompare;
			if (_Receiver.SupportScope) result |= HeaderInfo.AddressScope;
			if (item.Format.AllowExport) result |= HeaderInfo.Export;
			if (item.Format.AllowPrint) result |= HeaderInfo.Print;
			// Upper-casing makes the match case-insensitive, so a table named "dbo.Addresses"
			// qualifies once an id column name is also set.
			if (!String.IsNullOrEmpty(item.Format.DoubleClickTableName) && item.Format.DoubleClickTableName.ToUpper().Contains("ADDRESSES") && !String.IsNullOrEmpty(item.Format.DoubleClickIdColumnName)) result |= HeaderInfo.AddToQuery;
			if (!String.IsNullOrEmpty(_Receiver.FilterTableName)) result |= HeaderInfo.Filter;
			if (item.ChartInfo != null && !item.ChartInfo.DisableChartEditor) result |= HeaderInfo.ChartWizard;

			// Removing before adding keeps one subscription however often the host asks for header
			// settings.
			item.ChartItemChanged -= new EventHandler<ChartItemEventArgs>(item_ChartItemChanged);
			item.ChartItemChanged += new EventHandler<ChartItemEventArgs>(item_ChartItemChanged);
			return result;
		}

		/// <summary>
		/// A missing or absent file gives the default diagram; a file that fails to load is
		/// reported and also falls back to it. Either way the series are rebound to the cached
		/// table, and the format is recorded and made standard through the manager.
		/// </summary>
		private void item_ChartItemChanged(object sender, ChartItemEventArgs e)
		{
			if (String.IsNullOrEmpty(e.NewItem.FileName) || !File.Exists(e.NewItem.FileName))
				this.CreateStandardDiagramm();
			else
				try
				{
					this.chartControl1.LoadFromFile(e.NewItem.FileName);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
					CreateStandardDiagramm();
				}
			RebindData(false);
			_CurrentChartFormat = e.NewItem;
			_ChartManager.SetStandardFormat(e.NewItem);
		}

		public string GetFilterTableName()
		{
			return _Receiver.FilterTableName;
		}
		
		/// <summary>
		/// The filter is always stored; the rebind with a fresh query is skipped while LoadLayout
		/// is running.
		/// </summary>
		public void FilterChanged(Filter newFilter)
		{
			_Receiver.ApplyFilter(newFilter);
			if (_LoadLayoutRunning)
				return;
			RebindData();
		}

		public void ResetSettings()
		{
			// Raises the item's data-source event again, with all formats and the result of
			// GetStandardFormat(true).
			this.VisibleItem.OnChangeChartDataSouce(new ChartDataSourceChangedEventArgs(this._ChartManager.GetAllFormats(), this._ChartManager.GetStandardFormat(true)));
		}

		public void Export()
		{
			// Display the Save File dialog.
			saveFileDialogExport.FilterIndex = 1;
			// FilterIndex is reset to 1 each time, so the dialog opens on its first file type.
			saveFileDialogExport.RestoreDirectory = true;
			saveFileDialogExport.AddExtension = true;

			if (!DataPane.GetInstanceFromControl(this).HasUserExportRight(true)) return;

			if (saveFileDialogExport.ShowDialog()== DialogResult.OK)
			{
				try
				{
					// These indices must match the order of entries in the dialog's filter string
					// from resources; an index outside 1 to 5 returns without asking to open a
					// file.
					switch (saveFileDialogExport.FilterIndex)
					{
						case 1:
							chartControl1.ExportToXls(saveFileDialogExport.FileName);
							break;
						case 2:
							chartControl1.ExportToPdf(saveFileDialogExport.FileName);
							break;
						case 3:
							chartControl1.ExportToImage(saveFileDialogExport.FileName, ImageFormat.Bmp);
							break;
						case 4:
							chartControl1.ExportToHtml(saveFileDialogExport.FileName);
							break;
						case 5:
							chartControl1.ExportToMht(saveFileDialogExport.FileName);
							break;
						default:
							return;
					}
					if(XtraMessageBox.Show(Properties.Resources.OpenExport, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						System.Diagnostics.Process.Start(saveFileDialogExport.FileName);
				}
				catch (Exception e)
				{
					GardatraMain.Logger.Error(this, e);
					MessageBox.Show("Error during export:" + e.Message);
				}
			}
		}

		/// <summary>
		/// Looks for printer settings in the user group directory, then the system group directory,
		/// then a category-wide PrinterSettings.xml, and uses new settings if none is found.
		/// Settings changed during the preview are saved under the user group directory.
		/// </summary>
		public void SimplePrint()
		{
			string printerFileName = this.VisibleItem.GetFileName() + ".printer";
			string fileName = this.VisibleItem.GetUserGroupDir(false)+ "\\" + printerFileName;
			if (!File.Exists(fileName))
			{
				fileName = this.VisibleItem.GetSystemGroupDir() + "\\" + printerFileName;
				if (!File.Exists(fileName))
				{
					fileName = this.VisibleItem.GetSystemCategoryDir()+"\\PrinterSettings.xml";
					if (!File.Exists(fileName)) fileName = null;
				}
			}
			PrinterSettings printerSetting = null;
			
			if (fileName != null) printerSetting = DisplayDescription.Load(fileName, typeof(PrinterSettings)) as PrinterSettings;

			if (printerSetting == null) printerSetting = new PrinterSettings();
			printerSetting.ShowPreview(this.chartControl1, this.VisibleItem.Caption, DataPane.GetCurrentKeyDisplay(false), this._Receiver.DateSpan, this._Receiver.DateSpanCompare);

			if (printerSetting.HasChanged())
			{
				printerFileName = this.VisibleItem.GetFileName() + ".printer";
				fileName = this.VisibleItem.GetUserGroupDir(true)+ "\\" + printerFileName;
				DisplayDescription.Save(fileName, typeof (PrinterSettings), printerSetting);
			}
		}

		public void LayoutPrintDelete()
		{ }

		public void LayoutPrint(string layout)
		{ }

		public void ChartFormat()
		{
			DlgChartWizard dlgChartWizard = new DlgChartWizard(this, this._CurrentChartFormat);
			dlgChartWizard.ShowDialog();
		}

		public void SaveLayout()
		{ }

		public void ReloadData() { RebindData(); }

		public void Show(bool Enable) { this.Visible = Enable; }

		public void OnKeyChanged(string key)
		{
			// The key is only compared and stored once series exist. A different key queries again
			// only when the receiver says key changes need it, while the control is redrawn in
			// every case.
			if (_Receiver!=null && chartControl1.Series.Count > 0)
				if (_Receiver.Key!=key)
				{
					_Receiver.Key = key;
					if (_Receiver.KeyChangeEventNeeded) RebindData();
				}
			this.Refresh();
		}

		/// <summary>
		/// Adds the selected items to a user defined address query.
		/// </summary>
		public void AddToQuery()
		{
			// Errors are only logged, so a failed query gives the user no message.
			try
			{
			  string whereAppend = string.Empty;
			  this._Receiver.ExecuteQuerySql(VisibleItem.Format.DoubleClickIdColumnName, whereAppend);
			}
			catch (Exception e)
			{
				GardatraMain.Logger.Error(this, e);
			}
    }

    #endregion
  }
}
