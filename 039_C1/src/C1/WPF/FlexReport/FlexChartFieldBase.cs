/*
 * Abstract report field that builds a chart through its subclass, wraps it in a chart section and
 * places that section in the report's render tree. It holds the chart settings shared by every
 * chart field: data source name, font, header, footer, legend, plot style, palette and tooltip
 * text. CreateRenderObject calls CreateChartSection, which calls BuildFlexChart. Chart styles are
 * created lazily and are shared through StyleSheets. Any exception during that build turns into an
 * error block. Font edits raise this field's change notification, and the font's parent follows
 * ParentReport. A nested serializer pairs a writer and a reader for each property and writes
 * mostly non-default values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.FlexReport.FlexChart;

namespace C1.WPF.FlexReport
{
	public abstract class FlexChartFieldBase : FieldBase, IChartAxis
	{
		private const C1.Chart.Palette DefaultPalette = C1.Chart.Palette.Standard;
		/// <summary>
		/// ShouldSerializeToolTipText compares against this text, so only changed tooltip text is
		/// saved.
		/// </summary>
		private const string DefaultToolTipText = "{value}";

		private string _dataSourceName;
		private FontHolder _font;
		private ChartTitle _header;
		private ChartTitle _footer;
		private Legend _legend;
		private ChartStyle _plotStyle;
		private C1.Chart.Palette _palette;
		private string _toolTopText = DefaultToolTipText;

		/// <summary>
		/// Called once per CreateChartSection, so each render object gets a fresh chart; exceptions
		/// thrown here are caught by CreateRenderObject.
		/// </summary>
		protected abstract C1.WPF.Document.FlexChart.ChartBase BuildFlexChart();

		public FlexChartFieldBase()
		{
			// The font starts without a parent; the ParentReport setter later links it to the
			// report's font.
			_font = new FontHolder((FontHolder)null);
			// Any edit made directly on the font holder then surfaces as a change of this field.
			_font.PropertyChanged += HandleFontPropertyChanged;
			_header = new ChartTitle(this);
			_footer = new ChartTitle(this);
			_legend = new Legend(this);
			_plotStyle = new ChartStyle(this, Font);
		}

		#region default values
		/// <summary>
		/// Null and empty names both count as "no data source" and are not saved.
		/// </summary>
		internal bool ShouldSerializeDataSourceName()
		{
			return !string.IsNullOrEmpty(_dataSourceName);
		}

		internal void ResetDataSourceName()
		{
			_dataSourceName = null;
		}

		internal bool ShouldSerializeFont()
		{
			return _font.ShouldSerialize();
		}

		internal void ResetFont()
		{
			_font.Reset();
		}

		internal bool ShouldSerializeHeader()
		{
			return _header.ShouldSerialize();
		}

		internal void ResetHeader()
		{
			_header.Reset();
		}

		internal bool ShouldSerializeFooter()
		{
			return _footer.ShouldSerialize();
		}

		internal void ResetFooter()
		{
			_footer.Reset();
		}

		internal bool ShouldSerializeLegend()
		{
			return _legend.ShouldSerialize();
		}

		internal void ResetLegend()
		{
			_legend.Reset();
		}

		internal bool ShouldSerializePlotStyle()
		{
			return _plotStyle.ShouldSerialize();
		}

		internal void ResetPlotStyle()
		{
			_plotStyle.Reset();
		}

		internal bool ShouldSerializeToolTipText()
		{
			// Any text other than the default, including an empty string, is saved.
			return _toolTopText != DefaultToolTipText;
		}

		internal void ResetToolTipText()
		{
			_toolTopText = DefaultToolTipText;
		}
		#endregion

		#region internal
		/// <summary>
		/// Re-raises a font change as a change of this field; subclasses may override to react
		/// further.
		/// </summary>
		internal virtual void HandleFontPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged();
		}

		/// <summary>
		/// Builds one style from the field's core properties and registers it report-wide; callers
		/// first check StyleSheets.ChartStyles for null, so it is built once until cleared.
		/// </summary>
		private void CreateChartStyles()
		{
			var style = new FieldBaseStyle();
			SetCoreProperties(style);
			StyleSheets.RegisterChartStyles(style);
		}

		/// <summary>
		/// The chart render must exist before the fragment is created, because the fragment wraps
		/// it; split rules and bounds are copied from the field's layout.
		/// </summary>
		private ChartSection CreateChartSection()
		{
			var section = new ChartSection(this);
			var chart = BuildFlexChart();
			section.ChartRender = new RenderFlexChart();
			section.ChartRender.Chart = chart;
			section.ChartFragment = new RenderFlexChartFragment(section.ChartRender);
			section.SplitRule = SplitHorzBehavior;
			section.PageSplitRule = SplitVertBehavior;
			if (StyleSheets.ChartStyles == null)
				CreateChartStyles();
			section.ChartRender.Style.Parents = StyleSheets.ChartStyles;
			section.Bounds = LayoutBounds;
			return section;
		}

		/// <summary>
		/// Charts never grow or shrink with content, and they never split across pages, so their
		/// size is the field's own size.
		/// </summary>
		internal override AutoSizeBehavior GetHorizontalAutoSize()
		{
			return AutoSizeBehavior.None;
		}

		internal override AutoSizeBehavior GetVerticalAutoSize()
		{
			return AutoSizeBehavior.None;
		}

		internal override SplitBehavior GetHorizontalSplit()
		{
			return SplitBehavior.Never;
		}

		internal override SplitBehavior GetVerticalSplit()
		{
			return SplitBehavior.Never;
		}

		/// <summary>
		/// The requested width is ignored; the chart height is the field height.
		/// </summary>
		internal override double MeasureHeight(double width)
		{
			return GetFieldHeight();
		}

		internal override double MeasureWidth(double height)
		{
			return GetFieldWidth();
		}

		internal override void MeasureContent(out double width, out double height)
		{
			width = GetFieldWidth();
			height = GetFieldHeight();
		}

		/// <summary>
		/// If anything in the build throws, an error block is created instead. The block's message
		/// is formatted with the field's Name. Either way, the element is added to the parent's
		/// render area and fragment list and gets the field's split rules and bounds.
		/// </summary>
		internal override FieldElement CreateRenderObject(SubSectionFragment parent)
		{
			FieldElement element;
			try
			{
				element = CreateChartSection();
				if (StyleSheets.ChartStyles == null)
					CreateChartStyles();
				element.Render.Style.Parents = StyleSheets.ChartStyles;
			}
			catch (System.Exception ex)
			{
				element = ParentReport.CreateErrorBlock(this, string.Format(Strings.FlexChartCanNotRender + "\r\n\r\n", Name), ex);
			}
			parent.RenderArea.ChildObjects.Add(element.Render);
			parent.Fragment2.ChildFragments.Add(element.Fragment);
			element.SplitRule = SplitHorzBehavior;
			element.PageSplitRule = SplitVertBehavior;
			element.Bounds = LayoutBounds;
			return element;
		}

		/// <summary>
		/// Restores the chart style parents only for chart sections, and only when the shared chart
		/// styles were cleared after the element was created.
		/// </summary>
		internal override void UpdateRenderObject(FieldElement element)
		{
			if (element is ChartSection && StyleSheets.ChartStyles == null)
			{
				CreateChartStyles();
				element.Render.Style.Parents = StyleSheets.ChartStyles;
			}
		}

		/// <summary>
		/// Subclasses override this to copy series or axes as well, and usually call this base
		/// version for the title, legend, plot and palette settings.
		/// </summary>
		internal virtual void CopyChartSettings(C1.WPF.Document.FlexChart.ChartBase chart)
		{
			_ = Font.EffectiveFont;
			Header.CopyTo(chart.Header);
			Footer.CopyTo(chart.Footer);
			Legend.CopyTo(chart.Legend);
			PlotStyle.CopyTo(chart.PlotStyle);
			chart.Palette = _palette;
		}

		/// <summary>
		/// Returns null when no name is set. A set name that matches no report data source throws
		/// with that name in the message.
		/// </summary>
		protected DataSource GetDataSource()
		{
			if (string.IsNullOrEmpty(_dataSourceName))
				return null;
			var ds = ParentReport.DataSources.FindByName(_dataSourceName);
			if (ds == null)
				throw new System.Exception(string.Format(Strings.FlexChartDataSourceNotFound, _dataSourceName));
			return ds;
		}
		#endregion

		/// <summary>
		/// The base class copies common field settings first; a source that is not a chart field
		/// stops there. The sub-objects are updated in place, so the header, footer, legend and
		/// plot style stay bound to this field.
		/// </summary>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);
			var src = source as FlexChartFieldBase;
			if (src == null)
				return;

			_dataSourceName = src._dataSourceName;
			_font.UpdateFrom(src._font);
			_header.AssignFrom(src._header);
			_footer.AssignFrom(src._footer);
			_legend.AssignFrom(src._legend);
			_plotStyle.AssignFrom(src._plotStyle);
			_toolTopText = src._toolTopText;
			_palette = src._palette;
		}

		/// <summary>
		/// Keeps the font's parent in step with the report; detaching the field gives the font a
		/// null parent.
		/// </summary>
		public override C1FlexReport ParentReport
		{
			get => base.ParentReport;
			internal set
			{
				base.ParentReport = value;
				_font.Parent = value?.Font;
			}
		}
		public string DataSourceName
		{
			get => _dataSourceName;
			set
			{
				if (_dataSourceName == value)
					return;
				_dataSourceName = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Values are copied into the existing holder; UpdateFrom returning false means nothing
		/// changed, so no notification is raised.
		/// </summary>
		public FontHolder Font
		{
			get => _font;
			set
			{
				if (!_font.UpdateFrom(value))
					return;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// These sub-objects have no setters and are edited in place.
		/// </summary>
		public ChartTitle Header => _header;
		public ChartTitle Footer => _footer;
		public Legend Legend => _legend;
		public ChartStyle PlotStyle => _plotStyle;
		internal string ToolTipText
		{
			get => _toolTopText;
			set
			{
				if (_toolTopText == value)
					return;
				_toolTopText = value;
				OnPropertyChanged();
			}
		}
		[DefaultValue(DefaultPalette)]
		public C1.Chart.Palette Palette
		{
			get => _palette;
			set
			{
				if (_palette == value)
					return;
				_palette = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Lets axis objects reach the field that owns them.
		/// </summary>
		FlexChartFieldBase IChartAxis.Field => this;

		/// <summary>
		/// Each RegisterProp pairs a property name with a writer and a reader. The readers assign
		/// the fields directly and bypass the setters, so loading raises no change notifications.
		/// </summary>
		internal class FlexChartFieldSerializer<T> : FieldSerializerBase<T> where T : FlexChartFieldBase
		{
			private const string PropDataSourceName = "DataSourceName";
			private const string PropFont = "Font";
			private const string PropHeader = "Header";
			private const string PropFooter = "Footer";
			private const string PropLegend = "Legend";
			private const string PropPlotStyle = "PlotStyle";
			private const string PropToolTipText = "ToolTipText";
			private const string PropPalette = "Palette";

			public FlexChartFieldSerializer()
			{
				RegisterProp(PropDataSourceName,
					(writer, field) => writer.WriteIfNotNullOrEmpty(PropDataSourceName, field._dataSourceName),
					(reader, field) => field._dataSourceName = reader.ReadString());
				RegisterProp(PropFont,
					(writer, field) => FontSerializer2.WriteFont(writer, PropFont, field._font),
					(reader, field) => FontSerializer2.ReadFont(reader, field._font));
				// Header, footer, legend and plot style are written only when they differ from
				// their defaults, and are read back into the existing instances.
				RegisterProp(PropHeader,
					(writer, field) =>
					{
						if (field.ShouldSerializeHeader())
							writer.WriteObject(PropHeader, field._header, false, false);
					},
					(reader, field) => reader.ReadObject(field._header, null));
				RegisterProp(PropFooter,
					(writer, field) =>
					{
						if (field.ShouldSerializeFooter())
							writer.WriteObject(PropFooter, field._footer, false, false);
					},
					(reader, field) => reader.ReadObject(field._footer, null));
				RegisterProp(PropLegend,
					(writer, field) =>
					{
						if (field.ShouldSerializeLegend())
							writer.WriteObject(PropLegend, field._legend, false, false);
					},
					(reader, field) => reader.ReadObject(field._legend, null));
				RegisterProp(PropPlotStyle,
					(writer, field) =>
					{
						if (field.ShouldSerializePlotStyle())
							writer.WriteObject(PropPlotStyle, field._plotStyle, false, false);
					},
					(reader, field) => reader.ReadObject(field._plotStyle, null));
				RegisterProp(PropToolTipText,
					(writer, field) =>
					{
						if (field.ShouldSerializeToolTipText())
							writer.WriteString(PropToolTipText, field._toolTopText);
					},
					(reader, field) => field._toolTopText = reader.ReadString());
				// DefaultPalette is passed to WriteEnum as the default value for this property.
				RegisterProp(PropPalette,
					(writer, field) => writer.WriteEnum<C1.Chart.Palette>(PropPalette, field._palette, DefaultPalette),
					(reader, field) => field._palette = reader.ReadEnum<C1.Chart.Palette>());
			}
		}
	}
}
