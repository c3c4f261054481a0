/*
 * Builds the data and settings for a report chart field. CreateSeriesColumnData routes each
 * configured series to one of three builders: a grouped builder driven by category and series
 * groups, a builder per data source, or a builder over the report's current data scope. Each
 * builder walks its records, evaluates the series' X and Y expressions into double columns, and
 * appends category labels to one shared ChartData. BuildFlexChart then turns every generated row
 * into a document chart series and copies the axis, option, label, margin, stacking, rotation and
 * type settings. The rest of the class holds those settings, registers their serialization and
 * copies them between instances.
 */
using C1.Chart;
using C1.WPF.Document.FlexChart;
using C1.WPF.Document.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;

namespace C1.WPF.FlexReport
{
	public class FlexChartField : FlexChartFieldBase
	{
		/// <summary>
		/// Joins the values of several series-group levels into one generated series name, for
		/// example "East - Retail" for two series groups.
		/// </summary>
		internal const string c_SeriesLabelsDelimiter = " - ";
		/// <summary>
		/// Joins the values of several category-group levels into one X label when no
		/// XLabelExpression is set.
		/// </summary>
		internal const string c_CategoryLabelsDelimiter = " - ";
		/// <summary>
		/// These defaults feed both the DefaultValue attributes and the serializer writers, which
		/// skip a property whose value equals its default.
		/// </summary>
		private const bool DefaultRotated = false;
		private const C1.Chart.Stacking DefaultStacking = C1.Chart.Stacking.None;
		private const C1.Chart.ChartType DefaultChartType = C1.Chart.ChartType.Column;

		/// <summary>
		/// Accumulator shared by every builder in one build: XItems holds the category labels along
		/// the X axis, and SeriesEntries holds one entry per configured series that produced data.
		/// </summary>
		private class ChartData
		{
			public List<object> XItems = new List<object>();
			public List<SeriesEntry> SeriesEntries = new List<SeriesEntry>();
		}

		/// <summary>
		/// DataType is fixed by the first DateTime or numeric value added and never changes
		/// afterwards; BuildFlexChart falls back to Number when it is still unset.
		/// </summary>
		private class SeriesColumnData
		{
			public C1.Chart.DataType? DataType;
			public List<double> Values = new List<double>();
		}

		/// <summary>
		/// Links a configured series to the chart series generated for it. The grouped builder can
		/// add one row per distinct combination of series-group values; the other builders add
		/// exactly one row.
		/// </summary>
		private class SeriesEntry
		{
			public FlexChart.Series Series;
			public List<SeriesRow> Rows = new List<SeriesRow>();
		}

		/// <summary>
		/// Column layout: index 0 holds the first Y values, index 1 holds X values, and indexes 2
		/// and up hold the remaining Y values. Keys and SortKeys run parallel to the series groups
		/// and are only filled by the grouped builder.
		/// </summary>
		private class SeriesRow
		{
			public C1.WPF.Document.FlexChart.Series ChartSeries;
			public object[] Keys;
			public SortKey[] SortKeys;
			public List<SeriesColumnData> Columns = new List<SeriesColumnData>();

			public class SortKey
			{
				public SortEnum Sort;
				public object Value;
			}
		}

		/// <summary>
		/// SeriesList holds the configured series this builder is responsible for; Build fills
		/// ChartData for them, and updateXValues says whether this builder may add X labels.
		/// </summary>
		private abstract class ChartSeriesBuilder
		{
			public List<FlexChart.Series> SeriesList = new List<FlexChart.Series>();

			public abstract void Build(FlexChartField chart, ChartData data, bool updateXValues);

			private static bool IsIdentifierFirstChar(char ch)
			{
				return ch == '_' || Char.IsLetter(ch);
			}

			private static bool IsIdentifierNextChar(char ch)
			{
				return ch == '_' || ch == '.' || Char.IsLetterOrDigit(ch);
			}

			/// <summary>
			/// Returns the unbracketed text if the whole expression is bracketed. Otherwise it
			/// returns the first run that starts with a letter or underscore and continues with
			/// letters, digits, underscores or dots. For "Orders.Total * 2" the result is
			/// "Orders.Total"; for "1 + x_1" the leading digit and symbols are skipped, giving
			/// "x_1". Returns null for an empty expression or one with no identifier start.
			/// </summary>
			protected string ExtractFieldName(string expr)
			{
				if (String.IsNullOrEmpty(expr))
					return null;

				if (StringParser.IsBracket(expr))
					return StringParser.Unbracket(expr);

				//find the first identifier in expr
				int i = 0;
				while (i < expr.Length && !IsIdentifierFirstChar(expr[i]))
					i++;
				if (i >= expr.Length)
					return null;

				//find the end of the identifier
				int start = i;
				while (i < expr.Length && IsIdentifierNextChar(expr[i]))
					i++;

				return expr.Substring(start, i - start);
			}

			/// <summary>
			/// Converts a value for XItems: null-like values become null, DateTime passes through
			/// unchanged, numbers become double, and anything else becomes the context's formatted
			/// text.
			/// </summary>
			protected static object ToChartValue(ReportScriptContext bindings, object value)
			{
				if (C1.WPF.Document.Utils.IsNull(value))
					return null;
				if (value is DateTime)
					return value;
				if (C1.WPF.Document.Utils.IsNumber(value))
					return C1.WPF.Document.Utils.AsNumber(value);
				return bindings.FormatValue(value);
			}

			/// <summary>
			/// Appends exactly one value per call, so every column gets one entry per record and
			/// stays aligned with the others. DateTime is stored as an OLE Automation date and
			/// non-numeric values as NaN. For example, feeding "abc" and then 5 yields NaN, 5.0
			/// with DataType Number.
			/// </summary>
			private static void AddValue(ReportScriptContext bindings, object value, SeriesColumnData column)
			{
				double d;
				if (value is DateTime)
				{
					if (!column.DataType.HasValue)
						column.DataType = C1.Chart.DataType.DateTime;
					d = ((DateTime)value).ToOADate();
				}
				else if (C1.WPF.Document.Utils.IsNumber(value))
				{
					if (!column.DataType.HasValue)
						column.DataType = C1.Chart.DataType.Number;
					d = C1.WPF.Document.Utils.AsNumber(value);
				}
				else
				{
					d = double.NaN;
				}
				column.Values.Add(d);
			}

			/// <summary>
			/// A failed evaluation is treated as null, which AddValue stores as NaN, so the record
			/// still occupies its slot.
			/// </summary>
			protected static void AddValue(ReportScriptContext bindings, ScriptNode expression, SeriesColumnData column)
			{
				object value;
				if (!bindings.TryEvaluate(expression, null, out value))
					value = null;
				AddValue(bindings, value, column);
			}

			/// <summary>
			/// Same as the compiled overload, but evaluates expression text; a failure likewise
			/// becomes a NaN slot.
			/// </summary>
			protected static void AddValue(ReportScriptContext bindings, string expression, SeriesColumnData column)
			{
				object value;
				if (!bindings.TryEvaluateText(expression, null, out value))
					value = null;
				AddValue(bindings, value, column);
			}

			/// <summary>
			/// Compiles the optional label expression and every series' X and Y expressions once
			/// per build. Expressions[i] lines up with series[i]. A parse that returns null throws,
			/// with a message naming the expression and the series.
			/// </summary>
			protected class ExpressionSet
			{
				public CompiledExpression LabelExpression;
				public List<ExpressionPair> Expressions = new List<ExpressionPair>();

				public ExpressionSet(ExpressionCompiler compiler, List<FlexChart.Series> series, string labelExpression)
				{
					if (!String.IsNullOrEmpty(labelExpression))
					{
						LabelExpression = compiler.ParseExpression(labelExpression);
						if (LabelExpression == null)
							throw new Exception(String.Format(Strings.FlexChartFieldInvalidDataLabelExpression, labelExpression));
					}
					for (int i = 0; i < series.Count; i++)
					{
						var s = series[i];
						CompiledExpression xExpression = null;
						if (!String.IsNullOrEmpty(s.XExpression))
						{
							xExpression = compiler.ParseExpression(s.XExpression);
							if (xExpression == null)
								throw new Exception(String.Format(Strings.FlexChartFieldInvalidSeriesXExpression, s.XExpression, s.Name));
						}
						var yExpressions = new CompiledExpression[s.YExpressions.Length];
						for (int yi = 0; yi < yExpressions.Length; yi++)
						{
							yExpressions[yi] = compiler.ParseExpression(s.YExpressions[yi]);
							if (yExpressions[yi] == null)
								throw new Exception(String.Format(Strings.FlexChartFieldInvalidSeriesYExpression, s.YExpressions[yi], yi, s.Name));
						}
						Expressions.Add(new ExpressionPair() { XExpression = xExpression, YExpressions = yExpressions });
					}
				}

				public class ExpressionPair
				{
					public CompiledExpression XExpression;
					public CompiledExpression[] YExpressions;
				}
			}
		}

		/// <summary>
		/// FillSeries first creates one entry and row per series, then reads records from MoveFirst
		/// until EOF. For each record it appends at most one X label and one value to every column
		/// of every series, so all columns end up as long as the record count.
		/// </summary>
		private abstract class DataHandlerSeriesBuilder : ChartSeriesBuilder
		{
			protected void FillSeries(FlexChartField chart, DataHandler dataHandler, ChartData data, bool updateXValues)
			{
				dataHandler.MoveFirst();

				var bindings = chart.ParentReport.ScriptContext;
				// The label expression is only compiled when updateXValues is set, so only the
				// builder that owns the X labels appends to XItems.
				var labelbinding = new ExpressionSet(bindings, SeriesList, updateXValues ? chart.XLabelExpression : null);
				// This builder's entries are appended after those of earlier builders;
				// startSeriesGroupIndex + si finds them again in the record loop.
				int startSeriesGroupIndex = data.SeriesEntries.Count;
				for (int i = 0; i < SeriesList.Count; i++)
				{
					var series = SeriesList[i];
					var expressions = labelbinding.Expressions[i];

					var groupData = new SeriesEntry();
					groupData.Series = series;

					var groupItemData = new SeriesRow();
					groupItemData.ChartSeries = new C1.WPF.Document.FlexChart.Series();
					// Only trend-line series supply a calculator; for other series it stays null.
					groupItemData.ChartSeries.TrendLineCalculator = (series as FlexChart.TrendLine)?.Calculator;
					groupItemData.ChartSeries.Hyperlink = series.Hyperlink.CreateHyperlink();
					groupItemData.ChartSeries.Text = series.Label.Value;
					// When the series label is empty, the name is taken from the first Y
					// expression via ExtractFieldName.
					if (String.IsNullOrEmpty(groupItemData.ChartSeries.Text))
						groupItemData.ChartSeries.Text = ExtractFieldName(series.YExpression); //infer series name from first ValueExpression, examples: Field("Test.Field"), "Test.Field"

					// Column count example: with an X expression and three Y expressions there are
					// four columns (Y0, X, Y1, Y2). With one Y and no X there is only column 0.
					// With two Y and no X, column 1 is created but never filled, so BuildFlexChart
					// gives it null values.
					groupItemData.Columns.Add(new SeriesColumnData());
					if (expressions.XExpression != null || expressions.YExpressions.Length > 1)
					{
						groupItemData.Columns.Add(new SeriesColumnData());
					}
					for (int valueIndex = 1; valueIndex < expressions.YExpressions.Length; valueIndex++)
						groupItemData.Columns.Add(new SeriesColumnData());

					series.CopyTo(groupItemData.ChartSeries);

					groupData.Rows.Add(groupItemData);
					data.SeriesEntries.Add(groupData);
				}

				while (!dataHandler.EOF())
				{
					// One label per record keeps XItems the same length as the value columns
					// filled below.
					if (labelbinding.LabelExpression != null)
					{
						object value;
						bindings.TryEvaluate(labelbinding.LabelExpression.Operand, null, out value);
						data.XItems.Add(ToChartValue(bindings, value));
					}
					for (int si = 0; si < SeriesList.Count; si++)
					{
						var expressions = labelbinding.Expressions[si];
						var g = data.SeriesEntries[startSeriesGroupIndex + si].Rows[0];

						if (expressions.XExpression != null)
						{
							AddValue(bindings, expressions.XExpression.Operand, g.Columns[1]);
						}

						AddValue(bindings, expressions.YExpressions[0].Operand, g.Columns[0]);

						for (int valueIndex = 1; valueIndex < expressions.YExpressions.Length; valueIndex++)
						{
							AddValue(bindings, expressions.YExpressions[valueIndex].Operand, g.Columns[valueIndex + 1]);
						}
					}

					dataHandler.MoveNext();
				}
			}
		}

		/// <summary>
		/// Reads the report's current data scope. FillSeries moves that shared handler from its
		/// first record to EOF, and the walk runs inside the DataCursor's using scope.
		/// </summary>
		private class CurrentScopeSeriesBuilder : DataHandlerSeriesBuilder
		{
			public override void Build(FlexChartField chart, ChartData data, bool updateXValues)
			{
				DataHandler dataHandler = chart.ParentReport.CurrentDataScope.DataHandler;
				using (new DataCursor(dataHandler))
				{
					FillSeries(chart, dataHandler, data, updateXValues);
				}
			}
		}

		/// <summary>
		/// Opens the source and pushes it as the current data scope so series expressions evaluate
		/// against its records. The finally blocks pop the scope and close the source in reverse
		/// order, even when filling throws.
		/// </summary>
		private class DataSourceSeriesBuilder : DataHandlerSeriesBuilder
		{
			public DataSource Source;

			public override void Build(FlexChartField chart, ChartData data, bool updateXValues)
			{
				var report = chart.ParentReport;
				Source.Open(null);
				try
				{
					DataScope subScope = new DataScope2(Source.DataHandler, Source, Source.Name);
					report.PushDataScope(subScope);
					try
					{
						FillSeries(chart, subScope.DataHandler, data, updateXValues);
					}
					finally
					{
						report.PopDataScope();
					}
				}
				finally
				{
					Source.Close();
				}
			}
		}

		/// <summary>
		/// Builds series from the combined category and series group tree. Build sets the fields
		/// below, and the recursive SeriesGroupItem reads them throughout the walk.
		/// </summary>
		private class GroupedSeriesBuilder : ChartSeriesBuilder
		{
			private ChartData _data;
			private FlexChartField _chart;
			private DataHandler _dataHandler;
			private C1FlexReport _report;
			private ReportScriptContext _bindings;

			/// <summary>
			/// Category groups come first and series groups after them, so in SeriesGroupItem a
			/// level below CategoryGroups.Count is a category level. When a group has no sort
			/// expression, its group expression is used as the sort key.
			/// </summary>
			GroupList BuildDataGroups()
			{
				var allgroups = new GroupList();
				foreach (var g in _chart.CategoryGroups)
				{
					allgroups.Add(new GroupDefinition()
					{
						Group = g,
						Name = g.Name,
						Expression = g.GroupExpression,
						Sort = g.Sort,
						SortKey = String.IsNullOrEmpty(g.SortExpression) ? g.GroupExpression : g.SortExpression,
						Filter = g.FilterExpression,
						FilterOutName = g.FilterOutName
					});
				}
				foreach (var g in _chart.SeriesGroups)
				{
					allgroups.Add(new GroupDefinition()
					{
						Group = g,
						Name = g.Name,
						Expression = g.GroupExpression,
						Sort = g.Sort,
						SortKey = String.IsNullOrEmpty(g.SortExpression) ? g.GroupExpression : g.SortExpression,
						Filter = g.FilterExpression,
						FilterOutName = g.FilterOutName
					});
				}
				return allgroups;
			}

			/// <summary>
			/// Returns the first row whose Keys equal values starting at valueOffset, or null.
			/// Example with one category group: values {"Q1","East","Retail"} and offset 1 match a
			/// row keyed {"East","Retail"}. With no series groups Keys is empty, so the first row
			/// always matches and each series gets a single row.
			/// </summary>
			SeriesRow FindSeriesColumn(List<SeriesRow> rows, object[] values, int valueOffset)
			{
				for (int si = 0; si < rows.Count; si++)
				{
					int i;
					for (i = 0; i < rows[si].Keys.Length; i++)
					{
						if (!C1.WPF.Document.Utils.AreObjectsEqual(rows[si].Keys[i], values[valueOffset + i]))
							break;
					}
					if (i >= rows[si].Keys.Length)
						return rows[si];
				}
				return null;
			}

			/// <summary>
			/// Depth-first walk of the group tree. nLevel indexes the combined group list, and a
			/// GroupScope is pushed so expressions see the current group item; it is popped in
			/// finally even on failure.
			/// </summary>
			void SeriesGroupItem(int nLevel, DataRecord groupitem, object[] arrValues, SeriesRow.SortKey[] arrSortValues)
			{
				FlexChart.DataGroup group;
				if (nLevel < _chart.CategoryGroups.Count)
				{
					group = _chart.CategoryGroups[nLevel];
				}
				else
				{
					group = _chart.SeriesGroups[nLevel - _chart.CategoryGroups.Count];
				}

				var binding = new GroupScope(group, group.Name, groupitem, _dataHandler);
				_bindings.PushScope(binding);
				try
				{
					// arrValues and arrSortValues are shared by the whole recursion: each level
					// overwrites its own slot, so slots 0..nLevel always describe the path to the
					// current item.
					arrValues[nLevel] = groupitem.Value;
					arrSortValues[nLevel] = new SeriesRow.SortKey() { Value = groupitem.SortValue, Sort = group.Sort };

					// At the last category level, one X label is added for each distinct category
					// path. With no category groups this level is never reached; Build adds a
					// single null label instead.
					if (nLevel == _chart.CategoryGroups.Count - 1)
					{
						if (String.IsNullOrEmpty(_chart.XLabelExpression))
						{
							var label = _bindings.FormatValue(arrValues[0]);
							for (int i = 1; i < _chart.CategoryGroups.Count; i++)
								label += c_CategoryLabelsDelimiter + _bindings.FormatValue(arrValues[i]);
							_data.XItems.Add(ToChartValue(_bindings, label));
						}
						else
						{
							// The data handler is moved to the bookmark built from this group
							// item's subgroups before XLabelExpression is evaluated.
							_dataHandler.SetBookmark(groupitem.SubGroups.ToLayoutBookmark());
							object value;
							_bindings.TryEvaluateText(_chart.XLabelExpression, string.Empty, out value);
							_data.XItems.Add(ToChartValue(_bindings, _bindings.FormatValue(value)));
						}
					}


					// The leaf level, the last of all the groups, is where every series' Y
					// expressions are evaluated against the current group item.
					if (nLevel == _chart.CategoryGroups.Count + _chart.SeriesGroups.Count - 1)
					{
						_dataHandler.SetBookmark(groupitem.SubGroups.ToLayoutBookmark());
						for (int i = 0; i < SeriesList.Count; i++)
						{
							var series = SeriesList[i];

							// Entries are found by series reference, so the same entry keeps
							// collecting rows across all leaves.
							var seriesdata = _data.SeriesEntries.Find(x => x.Series == series);
							if (seriesdata == null)
							{
								seriesdata = new SeriesEntry() { Series = series };
								_data.SeriesEntries.Add(seriesdata);
							}
							series.Detach();

							string seriesname = series.Label.Value;
							// Looks for the row matching the current series-group values, starting
							// after the category slots; a new row is created on the first
							// occurrence.
							var row = FindSeriesColumn(seriesdata.Rows, arrValues, _chart.CategoryGroups.Count);
							if (row == null)
							{
								row = new SeriesRow();
								object[] values = new object[_chart.SeriesGroups.Count];
								SeriesRow.SortKey[] sortKeys = new SeriesRow.SortKey[_chart.SeriesGroups.Count];
								for (int jj = 0; jj < values.Length; jj++)
								{
									values[jj] = arrValues[jj + _chart.CategoryGroups.Count];
									sortKeys[jj] = arrSortValues[jj + _chart.CategoryGroups.Count];
								}
								row.Keys = values;
								row.SortKeys = sortKeys;
								row.ChartSeries = new C1.WPF.Document.FlexChart.Series();
								row.ChartSeries.TrendLineCalculator = (series as FlexChart.TrendLine)?.Calculator;

								// Name fallback order: the series label, then the series-group
								// values joined by the delimiter, then the field name taken from
								// the first Y expression.
								if (String.IsNullOrEmpty(seriesname))
								{
									if (_chart.SeriesGroups.Count > 0)
									{
										seriesname = _bindings.FormatValue(arrValues[_chart.CategoryGroups.Count]);
										for (int jj = _chart.CategoryGroups.Count + 1; jj < arrValues.Length; jj++)
											seriesname += c_SeriesLabelsDelimiter + _bindings.FormatValue(arrValues[jj]);
									}

									if (String.IsNullOrEmpty(seriesname)) //infer series name from first ValueExpression, examples: Field("Test.Field"), "Test.Field"
										seriesname = ExtractFieldName(series.YExpression);
								}

								row.ChartSeries.Hyperlink = series.Hyperlink.CreateHyperlink();
								series.CopyTo(row.ChartSeries);

								row.ChartSeries.Text = seriesname;

								// Same layout as FillSeries, except the X column is always
								// present, typed Number and left empty, so BuildFlexChart gives it
								// null values.
								row.Columns.Add(new SeriesColumnData());
								row.Columns.Add(new SeriesColumnData() { DataType = C1.Chart.DataType.Number });
								for (int vi = 1; vi < series.YExpressions.Length; vi++)
									row.Columns.Add(new SeriesColumnData());

								seriesdata.Rows.Add(row);
							}
							// Pads with NaN so that value i lines up with XItems[i] when a row
							// first appears under a later category. Example: XItems holds 3 labels
							// and a new row has no values, so two NaNs are added and AddValue
							// supplies the third. The X column is not padded.
							while (row.Columns[0].Values.Count < _data.XItems.Count - 1)
							{
								row.Columns[0].Values.Add(double.NaN);
								for (int vi = 1; vi < series.YExpressions.Length; vi++)
									row.Columns[vi + 1].Values.Add(double.NaN);
							}

							AddValue(_bindings, series.YExpressions[0], row.Columns[0]);

							for (int vi = 1; vi < series.YExpressions.Length; vi++)
								AddValue(_bindings, series.YExpressions[vi], row.Columns[vi + 1]);
						}

						// A leaf has no subgroups left to process, so the walk returns here.
						return; //don't need to deal with subgroups, retreat
					}

					var subgroupitems = (DataContextHolder)groupitem.SubGroups;
					for (int i = 0; i < subgroupitems.Count; i++)
						SeriesGroupItem(nLevel + 1, subgroupitems[i], arrValues, arrSortValues);

				}
				finally
				{
					_bindings.PopScope();
				}
			}

			/// <summary>
			/// When the field has its own data source, it is opened and pushed as the data scope.
			/// Otherwise the current handler's bookmark is saved and restored in finally, because
			/// SeriesGroupItem moves that handler.
			/// </summary>
			public override void Build(FlexChartField chart, ChartData data, bool updateXValues)
			{
				_data = data;
				_chart = chart;
				_report = _chart.ParentReport;
				var groupsource = _chart.GetDataSource();
				if (groupsource != null)
					groupsource.Open(null);
				try
				{
					int reportbookmark = -1;
					if (groupsource != null)
					{
						DataScope subScope = new DataScope2(groupsource.DataHandler, groupsource, groupsource.Name);
						_report.PushDataScope(subScope);
					}
					else
					{
						reportbookmark = _report.CurrentDataScope.DataHandler.GetBookmark();
					}
					try
					{
						_bindings = _report.ScriptContext;
						_dataHandler = _report.CurrentDataScope.DataHandler;

						var allgroups = BuildDataGroups();

						// Builds the group tree for all levels; a null or empty result leaves
						// ChartData unchanged.
						var arrDataGroups = _dataHandler.CreateReportGroups(allgroups, _bindings);

						if (arrDataGroups != null && arrDataGroups.Count > 0)
						{
							// Without category groups every leaf value falls under one category,
							// so a single null label is added first.
							if (_chart.CategoryGroups.Count <= 0)
								_data.XItems.Add(ToChartValue(_bindings, null));

							var arrValues = new object[allgroups.Count];
							var arrSortValues = new SeriesRow.SortKey[allgroups.Count];
							for (int i = 0; i < arrDataGroups.Count; i++)
								SeriesGroupItem(0, arrDataGroups[i], arrValues, arrSortValues);

							//finally, sort
							var comparer = new SeriesSortComparer() { Evaluator = _bindings };
							foreach (var seriesdata in _data.SeriesEntries)
							{
								seriesdata.Rows.Sort(comparer);
							}
						}
					}
					finally
					{
						if (groupsource != null)
						{
							_report.PopDataScope();
						}
						else
						{
							_report.CurrentDataScope.DataHandler.SetBookmark(reportbookmark);
						}
					}
				}
				finally
				{
					if (groupsource != null)
						groupsource.Close();
				}
			}

			/// <summary>
			/// Compares sort keys level by level, skipping levels whose sort is None; the first
			/// non-zero result decides. Example: keys ("East", ascending) and (5, descending)
			/// against ("East", ascending) and (7, descending): the first level is equal, 5 versus
			/// 7 is negative, and descending negates it, so x sorts after y.
			/// </summary>
			private class SeriesSortComparer : IComparer<SeriesRow>
			{
				public ReportScriptContext Evaluator;

				public int Compare(SeriesRow x, SeriesRow y)
				{
					for (int i = 0; i < x.SortKeys.Length; i++)
					{
						if (x.SortKeys[i].Sort != SortEnum.None)
						{
							int result = Evaluator.Converter.Compare(x.SortKeys[i].Value, y.SortKeys[i].Value);
							if (result != 0)
							{
								if (x.SortKeys[i].Sort == SortEnum.Descending)
									result = -result;
								return result;
							}
						}
					}

					return 0;
				}
			}
		}

		/// <summary>
		/// The default Thickness has all four sides at zero; ShouldSerializePlotMargin and the
		/// PlotMargin writer compare against it.
		/// </summary>
		private static readonly System.Windows.Thickness c_DefaultPlotMargin = default(System.Windows.Thickness);

		private bool _bRotated;
		private FlexChart.DataGroupCollection _categoryGroups;
		private FlexChart.DataGroupCollection _seriesGroups;
		private FlexChart.SeriesCollection _series;
		private string m_strXLabelExpression;
		private FlexChart.Axis m_axisX;
		private FlexChart.Axis m_axisY;
		private FlexChart.DataLabel m_dataLabel;
		private FlexChart.ChartOptions m_options;
		private System.Windows.Thickness m_PlotMargin;
		private C1.Chart.Stacking _stacking;
		private C1.Chart.ChartType _type;

		/// <summary>
		/// These ShouldSerialize/Reset pairs decide what gets written. Collections are written only
		/// when non-empty, and the nested objects report for themselves.
		/// </summary>
		internal bool ShouldSerializeXLabelExpression()
		{
			return !String.IsNullOrEmpty(m_strXLabelExpression);
		}

		internal void ResetXLabelExpression()
		{
			m_strXLabelExpression = null;
		}

		internal bool ShouldSerializeCategoryGroups()
		{
			return _categoryGroups.Count > 0;
		}

		internal bool ShouldSerializeSeriesGroups()
		{
			return _seriesGroups.Count > 0;
		}

		internal bool ShouldSerializeSeries()
		{
			return _series.Count > 0;
		}

		internal bool ShouldSerializeAxisX()
		{
			return m_axisX.ShouldSerialize();
		}

		internal void ResetAxisX()
		{
			m_axisX.ResetAll();
		}

		internal bool ShouldSerializeAxisY()
		{
			return m_axisY.ShouldSerialize();
		}

		internal void ResetAxisY()
		{
			m_axisY.ResetAll();
		}

		internal bool ShouldSerializeDataLabel()
		{
			return m_dataLabel.ShouldSerialize();
		}

		internal void ResetDataLabel()
		{
			m_dataLabel.Reset();
		}

		internal bool ShouldSerializeOptions()
		{
			return m_options.ShouldSerialize();
		}

		internal void ResetOptions()
		{
			m_options.Reset();
		}

		internal bool ShouldSerializePlotMargin()
		{
			return m_PlotMargin != c_DefaultPlotMargin;
		}

		internal void ResetPlotMargin()
		{
			m_PlotMargin = c_DefaultPlotMargin;
		}

		/// <summary>
		/// Returns the single static registry shared by every instance of this field.
		/// </summary>
		internal override C1.WPF.Document.Serialization.IC1PropsTable GetPropsTable()
		{
			return _props;
		}

		/// <summary>
		/// Every series is attached for the duration of serialization and detached again by
		/// OnAfterSerialize; the base hooks run first.
		/// </summary>
		internal override void OnBeforeSerialize()
		{
			base.OnBeforeSerialize();
			foreach (var series in _series)
				series.Attach();
		}

		internal override void OnAfterSerialize()
		{
			base.OnAfterSerialize();
			foreach (var series in _series)
				series.Detach();
		}

		private static readonly PropsRegistry<FlexChartField> _props = new PropsRegistry<FlexChartField>();
		/// <summary>
		/// Registers a writer and a reader for each property by name. Writers skip empty
		/// collections, empty text and values equal to their defaults. Readers pass the field's
		/// existing collections and objects to the reader rather than creating new ones.
		/// </summary>
		internal class PropsRegistry<T> : FlexChartFieldBase.FlexChartFieldSerializer<FlexChartField> where T : FlexChartField
		{
			private const string PROP_CATEGORYGROUPS = "CategoryGroups";
			private const string PROP_SERIESGROUPS = "SeriesGroups";
			private const string PROP_SERIES = "Series";
			private const string PROP_XLABELEXPRESSION = "XLabelExpression";
			private const string PROP_AXISX = "AxisX";
			private const string PROP_AXISY = "AxisY";
			private const string PROP_DATALABEL = "DataLabel";
			private const string PROP_OPTIONS = "Options";
			private const string PROP_PLOTMARGIN = "PlotMargin";
			private const string PROP_ROTATED = "Rotated";
			private const string PROP_STACKING = "Stacking";
			private const string PROP_CHARTTYPE = "ChartType";

			public PropsRegistry()
			{
				this.RegisterProp(PROP_CATEGORYGROUPS, delegate(C1WriterBase w, FlexChartField obj) { if (obj.ShouldSerializeCategoryGroups()) w.WriteCollection(PROP_CATEGORYGROUPS, obj._categoryGroups, false, false, false, true); }, (C1ReaderBase r, FlexChartField obj) => r.ReadCollection(obj._categoryGroups, null));
				this.RegisterProp(PROP_SERIESGROUPS, delegate(C1WriterBase w, FlexChartField obj) { if (obj.ShouldSerializeSeriesGroups()) w.WriteCollection(PROP_SERIESGROUPS, obj._seriesGroups, false, false, false, true); }, (C1ReaderBase r, FlexChartField obj) => r.ReadCollection(obj._seriesGroups, null));
				this.RegisterProp(PROP_SERIES, delegate(C1WriterBase w, FlexChartField obj) { if (obj.ShouldSerializeSeries()) w.WriteCollection(PROP_SERIES, obj._series, false, false, false, true); }, (C1ReaderBase r, FlexChartField obj) => r.ReadCollection(obj._series, null));
				this.RegisterProp(PROP_XLABELEXPRESSION, (C1WriterBase w, FlexChartField obj) => w.WriteIfNotNullOrEmpty(PROP_XLABELEXPRESSION, obj.m_strXLabelExpression), (C1ReaderBase r, FlexChartField obj) => obj.m_strXLabelExpression = r.ReadString());
				this.RegisterProp(PROP_AXISX, delegate(C1WriterBase w, FlexChartField obj) { if (obj.ShouldSerializeAxisX()) w.WriteObject(PROP_AXISX, obj.m_axisX, false, false); }, (C1ReaderBase r, FlexChartField obj) => r.ReadObject(obj.m_axisX, null));
				this.RegisterProp(PROP_AXISY, delegate(C1WriterBase w, FlexChartField obj) { if (obj.ShouldSerializeAxisY()) w.WriteObject(PROP_AXISY, obj.m_axisY, false, false); }, (C1ReaderBase r, FlexChartField obj) => r.ReadObject(obj.m_axisY, null));
				this.RegisterProp(PROP_DATALABEL, delegate(C1WriterBase w, FlexChartField obj) { if (obj.ShouldSerializeDataLabel()) w.WriteObject(PROP_DATALABEL, obj.m_dataLabel, false, false); }, (C1ReaderBase r, FlexChartField obj) => r.ReadObject(obj.m_dataLabel, null));
				this.RegisterProp(PROP_OPTIONS, delegate(C1WriterBase w, FlexChartField obj) { if (obj.ShouldSerializeOptions()) w.WriteObject(PROP_OPTIONS, obj.m_options, false, false); }, (C1ReaderBase r, FlexChartField obj) => r.ReadObject(obj.m_options, null));
				this.RegisterProp(PROP_PLOTMARGIN, (C1WriterBase w, FlexChartField obj) => w.WriteThickness(PROP_PLOTMARGIN, obj.m_PlotMargin, c_DefaultPlotMargin), (C1ReaderBase r, FlexChartField obj) => obj.m_PlotMargin = r.ReadThickness());
				this.RegisterProp(PROP_ROTATED, (C1WriterBase w, FlexChartField obj) => w.WriteBool(PROP_ROTATED, obj._bRotated, DefaultRotated), (C1ReaderBase r, FlexChartField obj) => obj._bRotated = r.ReadBool());
				this.RegisterProp(PROP_STACKING, (C1WriterBase w, FlexChartField obj) => w.WriteEnum<C1.Chart.Stacking>(PROP_STACKING, obj._stacking, DefaultStacking), (C1ReaderBase r, FlexChartField obj) => obj._stacking = r.ReadEnum<C1.Chart.Stacking>());
				this.RegisterProp(PROP_CHARTTYPE, (C1WriterBase w, FlexChartField obj) => w.WriteEnum<C1.Chart.ChartType>(PROP_CHARTTYPE, obj._type, DefaultChartType), (C1ReaderBase r, FlexChartField obj) => obj._type = r.ReadEnum<C1.Chart.ChartType>());
			}
		}
		/// <summary>Binding.CategoryGroups.</summary>
		public FlexChart.DataGroupCollection CategoryGroups
		{
			get
			{
				return _categoryGroups;
			}
		}
		/// <summary>Binding.SeriesGroups.</summary>
		public FlexChart.DataGroupCollection SeriesGroups
		{
			get
			{
				return _seriesGroups;
			}
		}
		/// <summary>
		/// A collection of <see cref="C1.WPF.FlexReport.FlexChart.Series"/> objects that specifies the appearance information of each series to be charted.
		/// </summary>
		public FlexChart.SeriesCollection Series
		{
			get
			{
				return _series;
			}
		}
		/// <summary>
		/// An expression to be evaluated for the purpose of obtaining values for the axis labels.
		/// </summary>
		public string XLabelExpression
		{
			get
			{
				return m_strXLabelExpression;
			}
			set
			{
				// Assigning the same text again does not raise a change notification.
				if (m_strXLabelExpression == value)
				{
					return;
				}
				m_strXLabelExpression = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets the <see cref="C1.WPF.FlexReport.FlexChart.Axis"/> object that represents the X-axis of the chart.
		/// </summary>
		public FlexChart.Axis AxisX
		{
			get
			{
				return m_axisX;
			}
		}
		/// <summary>
		/// Gets the <see cref="C1.WPF.FlexReport.FlexChart.Axis"/> object that represents the Y-axis of the chart.
		/// </summary>
		public FlexChart.Axis AxisY
		{
			get
			{
				return m_axisY;
			}
		}
		/// <summary>
		/// Gets the <see cref="C1.WPF.FlexReport.FlexChart.DataLabel"/> object that specify the text properties of the labels in the chart.
		/// </summary>
		public FlexChart.DataLabel DataLabel
		{
			get
			{
				return m_dataLabel;
			}
		}
		/// <summary>
		/// Gets the <see cref="C1.WPF.FlexReport.FlexChart.ChartOptions"/> object that specifies the visual options for the chart.
		/// </summary>
		public FlexChart.ChartOptions Options
		{
			get
			{
				return m_options;
			}
		}
		/// <summary>
		/// Gets or sets a <see cref="System.Windows.Thickness"/> that specifies the space outside the borders of the plot area,
		/// where Left element sets number of pixels to be cut from left, Top element - from top, Right - from right, Bottom - from bottom.
		/// </summary>
		public System.Windows.Thickness PlotMargin
		{
			get
			{
				return m_PlotMargin;
			}
			set
			{
				if (m_PlotMargin == value)
				{
					return;
				}
				m_PlotMargin = value;
				OnPropertyChanged();
			}
		}


		/// <summary>
		/// Gets or sets a value that specifies whether the chart should be rotated 90 degrees.
		/// </summary>
		[DefaultValue(DefaultRotated)]
		public bool Rotated
		{
			get
			{
				return _bRotated;
			}
			set
			{
				if (_bRotated == value)
				{
					return;
				}
				_bRotated = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets a 'Stacking' property that specifies how series are stacked in a chart.
		/// </summary>
		[DefaultValue(DefaultStacking)]
		public virtual C1.Chart.Stacking Stacking
		{
			get
			{
				return _stacking;
			}
			set
			{
				if (_stacking == value)
				{
					return;
				}
				_stacking = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets a 'Type' that sets the type of the chart.
		/// </summary>
		[DefaultValue(DefaultChartType)]
		public C1.Chart.ChartType ChartType
		{
			get
			{
				return _type;
			}
			set
			{
				if (_type == value)
				{
					return;
				}
				_type = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The cast requires a document FlexChart Chart and throws InvalidCastException for any
		/// other ChartBase. The base settings are copied first, then this field's settings.
		/// </summary>
		internal override void CopyChartSettings(ChartBase chart)
		{
			base.CopyChartSettings(chart);

			var flexChart = (C1.WPF.Document.FlexChart.Chart)chart;
			m_axisX.CopyTo(flexChart.AxisX);
			m_axisY.CopyTo(flexChart.AxisY);
			m_options.CopyTo(flexChart.Options);
			m_dataLabel.CopyTo(flexChart.DataLabel);

			flexChart.PlotMargin = m_PlotMargin;
			flexChart.Stacking = _stacking;
			flexChart.Rotated = _bRotated;
			flexChart.ChartType = _type;
		}

		/// <summary>
		/// Series are emitted in the order of the Series collection and, within a series, in row
		/// order, which the grouped builder sorted. A configured series with no entry in ChartData
		/// adds nothing.
		/// </summary>
		protected override ChartBase BuildFlexChart()
		{
			var coldata = CreateSeriesColumnData();

			var chart = new C1.WPF.Document.FlexChart.Chart();
			chart.XItems = coldata.XItems;

			chart.Series.Clear();
			foreach (var series in Series)
			{
				var groupdata = coldata.SeriesEntries.Find(x => x.Series == series);
				if (groupdata != null)
				{
					foreach (var group in groupdata.Rows)
					{
						chart.Series.Add(group.ChartSeries);

						foreach (var column in group.Columns)
						{
							var scol = new C1.WPF.Document.FlexChart.SeriesColumn();
							// A column that never received a DateTime or number defaults to
							// Number, and an empty column gets null values instead of an empty
							// array.
							scol.DataType = column.DataType.HasValue ? column.DataType.Value : C1.Chart.DataType.Number;
							scol.Values = column.Values.Count > 0 ? column.Values.ToArray() : null;
							group.ChartSeries.Columns.Add(scol);
						}
					}
				}
			}

			CopyChartSettings(chart);
			return chart;
		}

		/// <summary>
		/// Keeps one builder per distinct DataSource, so all series sharing a source are read in
		/// one pass; the list is created lazily through the ref parameter.
		/// </summary>
		private void AddSourceBuilder(ref List<DataSourceSeriesBuilder> builders, DataSource ds, FlexChart.Series series)
		{
			if (builders == null)
				builders = new List<DataSourceSeriesBuilder>();
			var builder = builders.Find(x => x.Source == ds);
			if (builder == null)
			{
				builder = new DataSourceSeriesBuilder() { Source = ds };
				builders.Add(builder);
			}
			builder.SeriesList.Add(series);
		}

		/// <summary>
		/// Routes each series: grouped when the field has groups and the series has neither its own
		/// data source nor an X expression; the named data source when one is set, throwing if it
		/// is not found; otherwise the field's data source or, when that is null, the current
		/// scope. Any series without Y expressions throws before anything is built.
		/// </summary>
		private ChartData CreateSeriesColumnData()
		{
			GroupedSeriesBuilder groupsbuilder = null;
			CurrentScopeSeriesBuilder currentbuilder = null;
			List<DataSourceSeriesBuilder> groupsourcebuilders = null;

			bool hasGroups = CategoryGroups.Count > 0 || SeriesGroups.Count > 0;

			foreach (var series in _series)
			{
				if (!series.HasYExpressions)
					throw new Exception(String.Format(Strings.FlexChartSeriesYExpressionsNotSpecified, series.Name));

				if (hasGroups && String.IsNullOrEmpty(series.DataSourceName) && String.IsNullOrEmpty(series.XExpression))
				{
					if (groupsbuilder == null)
						groupsbuilder = new GroupedSeriesBuilder();
					groupsbuilder.SeriesList.Add(series);
				}
				else if (!String.IsNullOrEmpty(series.DataSourceName))
				{
					var ds = ParentReport.DataSources.FindByName(series.DataSourceName);
					if (ds == null)
						throw new Exception(String.Format(Strings.FlexChartSeriesDataSourceNotFound, series.DataSourceName, series.Name));
					AddSourceBuilder(ref groupsourcebuilders, ds, series);
				}
				else
				{
					var ds = GetDataSource();
					if (ds != null)
					{
						AddSourceBuilder(ref groupsourcebuilders, ds, series);
					}
					else
					{
						if (currentbuilder == null)
							currentbuilder = new CurrentScopeSeriesBuilder();
						currentbuilder.SeriesList.Add(series);
					}
				}
			}

			// Builders run in a fixed order that decides who writes the X labels. The grouped
			// builder always does. The current-scope builder does only when there is no grouped
			// builder. Data-source builders do only when neither of the others exists, and then
			// each of them appends labels.
			var coldata = new ChartData();
			if (groupsbuilder != null)
				groupsbuilder.Build(this, coldata, true);
			if (currentbuilder != null)
				currentbuilder.Build(this, coldata, groupsbuilder == null);
			if (groupsourcebuilders != null)
			{
				bool updateXValues = groupsbuilder == null && currentbuilder == null;
				foreach (var builder in groupsourcebuilders)
				{
					builder.Build(this, coldata, updateXValues);
				}
			}

			return coldata;
		}

		/// <summary>
		/// The collections and settings objects are created here with this field as owner;
		/// PlotMargin starts at the all-zero default.
		/// </summary>
		public FlexChartField()
		{
			_categoryGroups = new FlexChart.DataGroupCollection() { Owner = this };
			_seriesGroups = new FlexChart.DataGroupCollection() { Owner = this };
			_series = new FlexChart.SeriesCollection() { Owner = this };

			m_axisX = new FlexChart.AxisX(this);
			m_axisY = new FlexChart.AxisY(this);
			m_dataLabel = new FlexChart.DataLabel(this);
			m_options = new FlexChart.ChartOptions(this);
			m_PlotMargin = c_DefaultPlotMargin;
		}

		/// <summary>
		/// Returns a fresh, empty field; callers copy state into it through AssignFrom.
		/// </summary>
		protected internal override ReportObject CreateSame()
		{
			return new FlexChartField();
		}

		/// <summary>
		/// Base properties are copied first. If the source is not a FlexChartField, nothing more is
		/// copied. Otherwise the collections and nested settings objects are assigned in place, and
		/// the scalar settings are copied directly without raising change notifications.
		/// </summary>
		public override void AssignFrom(C1.WPF.FlexReport.ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);

			var src = source as FlexChartField;
			if (src == null)
				return;

			_categoryGroups.AssignFrom(src._categoryGroups);
			_seriesGroups.AssignFrom(src.SeriesGroups);
			_series.AssignFrom(src._series);

			m_strXLabelExpression = src.m_strXLabelExpression;
			m_axisX.AssignFrom(src.m_axisX);
			m_axisY.AssignFrom(src.m_axisY);
			m_dataLabel.AssignFrom(src.m_dataLabel);
			m_options.AssignFrom(src.m_options);
			m_PlotMargin = src.m_PlotMargin;
			_bRotated = src._bRotated;
			_stacking = src._stacking;
			_type = src._type;
		}
	}
}
