/*
 * Lays out a 3D column chart. A renderer base keeps a lazily created map from point-label visuals
 * to 3D anchor points and exposes its abstract hooks through IRenderer3D, and the bar renderer
 * builds on it. The bar renderer's ComputeSize and ComputeBounds each call AnalyzeData first to
 * fill the group statistics. ComputeBounds stores the world box that ConfigureAxis later reads to
 * decide which axes get ranges. CreateElements turns every series value into a positioned bar
 * element and label anchor, and ApplyTransform projects those anchors to place the labels on a
 * canvas. PieInfo is a value type describing one pie slice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Base class for all 3D renderers.
    /// </summary>
    public abstract class BaseRenderer3D : BaseRenderer, IRenderer3D
    {
        /// <summary>
        /// Maps each point-label visual to the 3D point it belongs to. CreateElements clears and
        /// refills it, and ApplyTransform reads it to place the labels.
        /// </summary>
        private Dictionary<Visual, Point3D> _labelPositions;

        /// <summary>
        /// Returns the world-space data box for the chart; Renderer3D caches its result for axis
        /// setup.
        /// </summary>
        internal abstract Rect3D ComputeBounds(Size range);
        /// <summary>
        /// Builds the 3D elements for every series; dataOffset shifts the Z position of the first
        /// series row.
        /// </summary>
        internal abstract FrameworkElement3D[] CreateElements(double dataOffset);

        /// <summary>
        /// Created on first access, so callers never see null.
        /// </summary>
        internal Dictionary<Visual, Point3D> LabelPositions
        {
            get
            {
                if (_labelPositions == null)
                {
                    _labelPositions = new Dictionary<Visual, Point3D>();
                }
                return _labelPositions;
            }
        }

        /// <summary>
        /// Default proportions of the plot box are a unit cube; a renderer returns other ratios to
        /// stretch one axis.
        /// </summary>
        internal virtual Size3D ComputeSize()
        {
            return new Size3D(1, 1, 1);
        }

        #region IRenderer3D
        /// <summary>
        /// The explicit interface members only forward to the internal virtual or abstract methods,
        /// so derived classes override those rather than the interface.
        /// </summary>
        Rect3D IRenderer3D.ComputeBounds(Size range)
        {
            return ComputeBounds(range);
        }
        FrameworkElement3D[] IRenderer3D.CreateElements(double dataOffset)
        {
            return CreateElements(dataOffset);
        }
        Size3D IRenderer3D.ComputeSize()
        {
            return ComputeSize();
        }
        PlotLayout IRenderer3D.GetPlotLayout()
        {
            return GetPlotLayout();
        }
        #endregion

        /// <summary>
        /// Null means this renderer supplies no plot layout of its own.
        /// </summary>
        internal virtual PlotLayout GetPlotLayout()
        {
            return null;
        }

        /// <summary>
        /// Instantiates a 3D element from a template and renders it with the given context. If the
        /// template's content is not a FrameworkElement3D, it falls back to the renderer's own
        /// Symbol template. The style is set before Render is called, and the method returns null
        /// when there is no template or neither template yields a FrameworkElement3D.
        /// </summary>
        protected FrameworkElement3D CreateObjectFromTemplate(DataTemplate templ, Style style, RenderContext rc)
        {
            if (templ == null)
                return null;

            var uie3d = templ.LoadContent() as FrameworkElement3D;
            if (uie3d == null)
            {
                templ = Symbol as DataTemplate;
                if (templ != null)
                    uie3d = templ.LoadContent() as FrameworkElement3D;
            }
            if (uie3d != null)
            {
                if (style != null)
                    uie3d.Style = style;
                ((IPlotElement)uie3d).Render(rc);
            }
            return uie3d;
        }

        /// <summary>
        /// Rewrites each mesh position in place from data to view coordinates through
        /// CoordConverter, one axis per flag; components whose flag is false keep their values.
        /// </summary>
        void ConvertPositions(MeshGeometry3D mesh, bool convertX, bool convertY, bool convertZ)
        {
            Point3DCollection pp = mesh.Positions;
            int count = pp.Count;
            for (int i = 0; i < count; i++)
            {
                Point3D p = pp[i];
                if (convertX)
                    p.X = CoordConverter.ConvertX(pp[i].X);
                if (convertY)
                    p.Y = CoordConverter.ConvertY(pp[i].Y);
                if (convertZ)
                    p.Z = CoordConverter.ConvertZ(pp[i].Z);
                // Point3D is a struct, so the modified copy has to be stored back into the
                // collection.
                pp[i] = p;
            }
        }
    }

    /// <summary>
    /// Provides 3D bar chart.
    /// </summary>
    public class Renderer3D : BaseRenderer3D
    {
        /// <summary>
        /// Data box from the last ComputeBounds call, possibly with X and Y swapped when inverted;
        /// Empty until then. ConfigureAxis only adds ranges for axes whose size here is positive.
        /// </summary>
        Rect3D _worldBounds = Rect3D.Empty;

        const int StepsPerDegree = 96;

        /// <summary>Initializes a new instance of the <see cref="Renderer3D"/> class.</summary>
        public Renderer3D()
        {
            // set default symbol to bar
            Symbol = barSymbol;
        }

        private static DataTemplate barSymbol;

        /// <summary>
        /// Builds one sealed DataTemplate with a single Bar3D as its visual tree; every instance
        /// uses it as its default Symbol.
        /// </summary>
        static Renderer3D()
        {
            DataTemplate symbol = new DataTemplate();
            FrameworkElementFactory barEle = new FrameworkElementFactory(typeof(Bar3D));
            symbol.VisualTree = barEle;
            symbol.Seal();
            barSymbol = symbol;
        }

        /// <summary>Gets or sets a value indicating whether bars of different data series are placed side by side in one row.</summary>
        public static readonly DependencyProperty IsClusteredProperty =
            DependencyProperty.Register("IsClustered", typeof(bool), typeof(Renderer3D), new PropertyMetadata(false));

        /// <summary>
        /// When true, all series share one Z row and are shifted side by side along the category
        /// axis instead of each getting its own row.
        /// </summary>
        public bool IsClustered
        {
            get { return (bool)GetValue(IsClusteredProperty); }
            set { SetValue(IsClusteredProperty, value); }
        }

        /// <summary>
        /// Default 1. This value is used as the top end of the BarPosition blend passed to each
        /// bar, and as the running start of that blend between stacked segments.
        /// </summary>
        public static readonly DependencyProperty SizeAtTopProperty =
            DependencyProperty.Register("SizeAtTop", typeof(double), typeof(Renderer3D), new PropertyMetadata((double)1));

        public double SizeAtTop
        {
            get { return (double)GetValue(SizeAtTopProperty); }
            set { SetValue(SizeAtTopProperty, value); }
        }

        #region virtual methods
        /// <summary>
        /// Returns the X proportion from the number of data points relative to the series count.
        /// Example: not clustered or stacked, 20 points and 4 series gives X = min(10, 5) = 5, so
        /// (5,1,1). With 2 points and 8 series, Z becomes min(10, 0.25) = 0.25 instead. A clustered
        /// chart with 30 points gives (10,1,1), and no data falls back to the unit cube.
        /// </summary>
        internal override Size3D ComputeSize()
        {
            AnalyzeData(IsStacked);
            double dataLen = _groupInfo.DataLength;
            double count = _groupInfo.SeriesCount;
            const double sizeX = 10;
            if (dataLen > 0 && count > 0)
            {
                if (IsClustered || IsStacked)
                {
                    return new Size3D(Math.Min(sizeX, dataLen), 1, 1);
                }
                else
                {
                    if (count < dataLen)
                        return new Size3D(Math.Min(sizeX, dataLen / count), 1, 1);
                    return new Size3D(1, 1, Math.Min(sizeX, dataLen / count));
                }
            }
            return base.ComputeSize();
        }
        #endregion

        #region ComputeBounds
        internal override Rect3D ComputeBounds(Size range)
        {
            AnalyzeData(IsStacked);

            Rect3D bounds = new Rect3D();
            // Half an item width of padding on both X ends, but only when the symbol needs a point
            // offset; otherwise the box ends exactly at the first and last X.
            double dx = GetRequiredPointOffset(VisualHelper.GetSymbolSize(false, Symbol))[0] > 0 ? 0.5 * GetItemWidth() : 0;
            // NaN means no extra lower limit is imposed on the value axis.
            double minimum = GetMinimumY();

            if (_groupInfo.SeriesCount > 0 && _groupInfo.DataLength > 0)
            {
                // With real X values the box spans MinX..MaxX. Otherwise points are placed by
                // index, so 5 points span 0..4.
                if (_groupInfo.MaxPointCountPerSeries >= 2)
                {
                    bounds.X = _groupInfo.MinX;
                    bounds.SizeX = _groupInfo.MaxX - _groupInfo.MinX;
                }
                else
                {
                    bounds.X = 0;
                    bounds.SizeX = _groupInfo.DataLength - 1;
                }

                bounds.X -= dx;
                bounds.SizeX += 2 * dx;
                // Starting Z at -0.5 with one unit per row centres row i on Z = i. For example, 3
                // unclustered series span -0.5..2.5.
                bounds.Z = -0.5;
                bounds.SizeZ = IsClustered || IsStacked ? 1 : _groupInfo.SeriesCount;
                double minVal = 0, maxVal = 0;

                // Percentage stacking scales the stored extremes by 100; equal extremes fall back
                // to a full 0..100 range.
                if (IsStacked100)
                {
                    minVal = _groupInfo.MinVerticalValues[0] * 100.0;
                    maxVal = _groupInfo.MaxVerticalValues[0] * 100.0;
                    if (minVal == maxVal)
                    {
                        minVal = 0;
                        maxVal = 100;
                    }
                    bounds.Y = minVal;
                    bounds.SizeY = maxVal - minVal;
                }
                else if (IsStacked)
                {
                    // Stacked ranges always include zero. Example: stacked extremes 5..20 become
                    // 0..20, and -8..-2 become -8..0.
                    minVal = _groupInfo.MinVerticalValues[0];
                    maxVal = _groupInfo.MaxVerticalValues[0];
                    if (maxVal < 0)
                        maxVal = 0;
                    if (minVal > 0)
                        minVal = 0;
                    bounds.Y = minVal;
                    bounds.SizeY = maxVal - minVal;
                }
                else
                {
                    // Plain bars widen a degenerate range by 10% of its value: 50..50 becomes
                    // 45..55. A 0..0 range stays empty because the delta is 0.
                    minVal = _groupInfo.MinVerticalValues[0];
                    maxVal = _groupInfo.MaxVerticalValues[0];
                    if (!double.IsNaN(minimum))
                        minVal = Math.Min(minVal, minimum);
                    if (minVal == maxVal)
                    {
                        double delta = Math.Abs(minVal * 0.1);
                        minVal -= delta;
                        maxVal += delta;
                    }
                    bounds.Y = minVal;
                    bounds.SizeY = maxVal - minVal;
                }
            }
            // In inverted charts values run along X and categories along Y, so the X and Y extents
            // swap.
            if (Inverted)
                bounds = new Rect3D(bounds.Y, bounds.X,
                                    bounds.Z, bounds.SizeY, bounds.SizeX, bounds.SizeZ);
            // Cached for ConfigureAxis, which runs after this method.
            _worldBounds = bounds;
            return bounds;
        }

        #endregion

        #region ConfigureAxis
        /// <summary>
        /// Every axis is forced to show all labels. X and Y get tick positions from
        /// CalcInterestingValues. The category axis (X normally, Y when inverted) takes its labels
        /// from _dataRect when that is set, and otherwise uses the computed labels. Z gets one tick
        /// per series row, and other axis types get nothing more.
        /// </summary>
        internal override void ConfigureAxis(Axis a, double dataOffset)
        {
            a.ForceShowAllLabels = true;
            switch (a.AxisType)
            {
                default:
                    return;
                case AxisType.Y:
                    if (_worldBounds.SizeY > 0)
                    {
                        var values = AxisTickInfo.CalcInterestingValues(a.VisualMinimum, a.VisualMaximum, a);
                        if (_dataRect != null && Inverted)
                            a.AddWorldRange(values.Positions, _dataRect);
                        else
                            a.AddWorldRange(values.Positions, values.Labels);
                    }
                    break;
                case AxisType.X:
                    if (_worldBounds.SizeX > 0)
                    {
                        var values = AxisTickInfo.CalcInterestingValues(a.VisualMinimum, a.VisualMaximum, a);
                        if (_dataRect != null && !Inverted)
                            a.AddWorldRange(values.Positions, _dataRect);
                        else
                            a.AddWorldRange(values.Positions, values.Labels);
                    }
                    break;
                case AxisType.Z:
                    if (_worldBounds.SizeZ > 0)
                    {
                        // SizeZ equals the series count in the non-clustered, non-stacked case, so
                        // this yields one tick per series row.
                        int count = (int)_worldBounds.SizeZ;
                        // Clustered and stacked bars share a single row, so no per-series Z labels
                        // are produced.
                        if (IsClustered || IsStacked)
                            count = 0;
                        if (count > 0)
                        {
                            double[] values = new double[count];
                            string[] labels = new string[count];
                            for (int i = 0; i < count; i++)
                            {
                                // Ticks sit at the row centres shifted by dataOffset, the same
                                // offset CreateElements uses for Z.
                                values[i] = i + dataOffset;
                                string label = _seriesInfos[i].Label;
                                if (!string.IsNullOrEmpty(label))
                                    labels[i] = label;
                                else
                                    labels[i] = "Series " + i.ToString();
                            }
                            a.AddWorldRange(values, labels);
                        }
                    }
                    break;
            }
        }

        #endregion

        #region CreateElements
        /// <summary>
        /// Builds bar elements series by series, point by point, plus one connection element per
        /// series when a connection template exists; it returns null when there is no series or no
        /// data. Bar half-widths are converted to screen units first. Stacked modes carry running
        /// totals across series in the per-point arrays. The Z row advances per series only in the
        /// unclustered, unstacked mode. LabelPositions is cleared here and refilled with one anchor
        /// per created label.
        /// </summary>
        internal override FrameworkElement3D[] CreateElements(double dataOffset)
        {
            LabelPositions.Clear();
            int dataSetsCount = _groupInfo.SeriesCount;
            int nDataLength = _groupInfo.DataLength;

            if (dataSetsCount == 0 || nDataLength == 0)
                return null;

            var list = new List<FrameworkElement3D>();
            // Starts as half of SizeX in world units; both half-widths are converted to screen
            // units below.
            double width = SizeX * 0.5, expandX = width;
            // Screen coordinate of value 0 on the value axis, i.e. the bar baseline; stacking
            // moves it per segment.
            double screenY = -1;
            // Fallback category position for points without X values: the point index. It is reset
            // to 0 after each series.
            double columnID = 0;

            double realOffset = dataOffset;
            if (Inverted)
            {
                width = Math.Abs(CoordConverter.ConvertY(width) - CoordConverter.ConvertY(0));
                screenY = CoordConverter.ConvertX(0);
            }
            else
            {
                width = Math.Abs(CoordConverter.ConvertX(width) - CoordConverter.ConvertX(0));
                screenY = CoordConverter.ConvertY(0);
            }
            expandX = Math.Abs(CoordConverter.ConvertZ(expandX) - CoordConverter.ConvertZ(0));
            // Both half-widths take the smaller screen size so the footprint is square. Example:
            // SizeX 0.8 gives 0.4 world units; if that maps to 12 along X and 9 along Z, both
            // become 9.
            width = expandX = Math.Min(width, expandX);

            // Clustering splits the slot among series: 9 with 3 series gives 3 per bar.
            if (IsClustered)
                width = expandX = width / dataSetsCount;

            // we need some internal storage
            double[] crossUp = new double[nDataLength];
            // crossUp holds the running stacked total per point, used for the labels and the
            // BarPosition blend. The positive and negative arrays stack the bar boxes separately,
            // so negative values grow down from zero.
            double[] crossUpNeg = IsStacked ? new double[nDataLength] : null;
            double[] crossUpPos = IsStacked ? new double[nDataLength] : null;

            for (int nSeriesIndex = 0; nSeriesIndex < dataSetsCount; nSeriesIndex++)
            {
                var si = _seriesInfos[nSeriesIndex];
                var d = si as DataSeries;
                // A style is taken from the plotter on first render and kept on the series for
                // later passes.
                if (d.ActualShapeStyle == null)
                    d.ActualShapeStyle = _plotter.GetCurrentStyle();

                ShapeStyle cs = d.ActualShapeStyle;

                // Row 0 holds the values; row 1, when present, holds the X positions.
                double[,] p = si.GetValues();
                int nDataItems = p != null ? p.GetLength(1) : 0;
                int nSubItems = p != null ? p.GetLength(0) : 0;

                RenderContext rc = new RenderContext(this, d, nDataItems);
                rc.ViewBounds = CoordConverter.ViewBounds;

                FrameworkElement3D uie3d = null;

                for (int nPoint = 0; nPoint < nDataItems; nPoint++)
                {
                    // The point colour scheme picks a style per point index instead of per series.
                    if (ColorScheme == ColorScheme.Point)
                    {
                        cs = _plotter.GetCurrentStyle(nPoint);
                    }
                    double screenX = 0, screenY0 = columnID;
                    // Z screen coordinate of this series' row.
                    double realX = CoordConverter.ConvertZ(realOffset);

                    if (nSubItems >= 2)
                        screenY0 = p[1, nPoint];
                    double v = p[0, nPoint];
                    // Computed before stacking replaces NaN by 0, so a missing point still gets no
                    // label.
                    bool hasMissingVal = double.IsNaN(v) || double.IsNaN(screenY0);

                    if (IsStacked && double.IsNaN(v))
                        v = 0;
                    // screenX is the bar height relative to the baseline and screenY0 the category
                    // position; the value and category axes swap when inverted.
                    if (Inverted)
                    {
                        screenX = CoordConverter.ConvertX(v) - screenY;
                        screenY0 = CoordConverter.ConvertY(screenY0);
                    }
                    else
                    {
                        screenX = CoordConverter.ConvertY(v) - screenY;
                        screenY0 = CoordConverter.ConvertX(screenY0);
                    }

                    // offset1 and offset2 form the BarPosition blend for the bar's bottom and top;
                    // unstacked bars use 1 and SizeAtTop.
                    double offset1 = 1;
                    double offset2 = SizeAtTop;
                    if (IsStacked)
                    {
                        if (nSeriesIndex > 0)
                            rc.PrepareClusteredValues(crossUp[nPoint]);

                        // Each stacked segment starts where the previous series' total for this
                        // point ended.
                        if (Inverted)
                            screenY = CoordConverter.ConvertX(crossUp[nPoint]);
                        else
                            screenY = CoordConverter.ConvertY(crossUp[nPoint]);

                        if (nSeriesIndex == 0)
                        {
                            offset1 = 1;
                        }
                        else
                        {
                            // Example: percentage stacking, SizeAtTop 0.5, 40% below this segment
                            // gives offset1 = 0.5 + (1 - 0.4) × 0.5 = 0.8. The first series always
                            // starts at 1.
                            if (IsStacked100)
                                offset1 = offset2 + (1f - crossUp[nPoint] * 0.01) * (1f - offset2);
                            else if (_groupInfo.Stacked[0, nPoint] != 0)
                                offset1 = offset2 + (1f - crossUp[nPoint] / _groupInfo.Stacked[0, nPoint]) * (1f - offset2);
                        }

                        // In percentage mode v becomes its share of the point total; a zero total
                        // leaves the running total unchanged.
                        if (IsStacked100)
                        {
                            if (_groupInfo.Stacked[0, nPoint] != 0)
                                crossUp[nPoint] += 100.0 * v / _groupInfo.Stacked[0, nPoint];
                        }
                        else
                            crossUp[nPoint] += v;

                        // Continuing the example, if this segment adds 30% (total 70%), offset2 =
                        // 0.5 + 0.3 × 0.5 = 0.65. The last series ends at SizeAtTop.
                        if (nSeriesIndex == dataSetsCount - 1)
                            offset2 = SizeAtTop;
                        else
                        {
                            if (IsStacked100)
                                offset2 += (1f - crossUp[nPoint] * 0.01) * (1f - offset2);
                            else if (_groupInfo.Stacked[0, nPoint] != 0)
                                offset2 += (1f - crossUp[nPoint] / _groupInfo.Stacked[0, nPoint]) * (1f - offset2);
                        }

                        // The height is recomputed from the new stacked top, so the label anchor
                        // sits at the top of the stack.
                        if (Inverted)
                            screenX = CoordConverter.ConvertX(crossUp[nPoint]) - screenY;
                        else
                            screenX = CoordConverter.ConvertY(crossUp[nPoint]) - screenY;
                    }
                    else if (IsClustered)
                    {
                        // Spreads series symmetrically around the category: with expandX 3 and 3
                        // series the shifts are -6, 0 and +6.
                        screenY0 += 2 * expandX * nSeriesIndex - expandX * (dataSetsCount - 1);
                    }

                    // The series' own symbol wins; the renderer's symbol is used only for series
                    // with a custom style.
                    DataTemplate symbolTemplate = d.Symbol as DataTemplate;
                    if (symbolTemplate == null && d.CustomStyle)
                        symbolTemplate = Symbol as DataTemplate;
                    // The current point is the top of the bar (baseline plus height), with X and Y
                    // swapped when inverted.
                    if (Inverted)
                        rc.SetPoint(nPoint, screenY + screenX, screenY0, realX);
                    else
                        rc.SetPoint(nPoint, screenY0, screenY + screenX, realX);

                    DataPoint dp = d.GetDataPoint(nSeriesIndex, nPoint);

                    Visual pointLabel = null;
                    // The label's DataContext is the data point, and its anchor is the bar-top
                    // point just set.
                    if (d.PointLabelTemplate != null && !hasMissingVal)
                    {
                        pointLabel = d.PointLabelTemplate.LoadContent() as Visual;
                        if (pointLabel != null)
                        {
                            if (pointLabel is FrameworkElement)
                            {
                                ((FrameworkElement)pointLabel).DataContext = dp;
                            }
                            LabelPositions.Add(pointLabel, rc.Current);
                        }
                    }

                    // A bar is built when the series has a symbol template or an editor template.
                    if (symbolTemplate != null || d._editorSymbolTemplate != null)
                    {
                        Rect3D barBounds = Rect3D.Empty;
                        // The stacked box is rebuilt from separate positive and negative totals.
                        // Example: values 5, -3 and 4 at one point give boxes 0..5, 0..-3 and
                        // 5..9.
                        if (IsStacked)
                        {
                            double val = p[0, nPoint];
                            if (double.IsNaN(val))
                                val = 0;

                            double sy0 = val >= 0 ? crossUpPos[nPoint] : crossUpNeg[nPoint];
                            double sy1 = val >= 0 ? crossUpPos[nPoint] + val : crossUpNeg[nPoint] + val;
                            // The percentage mode scales both box ends to percent of the point
                            // total.
                            if (IsStacked100 && _groupInfo.Stacked[0, nPoint] != 0)
                            {
                                sy0 = sy0 * 100.0 / _groupInfo.Stacked[0, nPoint];
                                sy1 = sy1 * 100.0 / _groupInfo.Stacked[0, nPoint];
                            }
                            if (Inverted)
                            {
                                screenY = CoordConverter.ConvertX(sy0);
                                screenX = CoordConverter.ConvertX(sy1) - screenY;
                            }
                            else
                            {
                                screenY = CoordConverter.ConvertY(sy0);
                                screenX = CoordConverter.ConvertY(sy1) - screenY;
                            }
                            if (val >= 0)
                                crossUpPos[nPoint] += val;
                            else
                                crossUpNeg[nPoint] += val;
                        }

                        // Negative heights are flipped so the box keeps a positive size, spanning
                        // from the top down to the baseline.
                        if (screenX < 0)
                            barBounds = new Rect3D(screenY0 - width, screenY + screenX, realX - expandX,
                                width * 2, -screenX, expandX * 2);
                        else
                            barBounds = new Rect3D(screenY0 - width, screenY, realX - expandX,
                                width * 2, screenX, expandX * 2);
                        // Swaps the box's X and Y extents for inverted charts.
                        if (Inverted)
                            barBounds = new Rect3D(barBounds.Y, barBounds.X, barBounds.Z, barBounds.SizeY, barBounds.SizeX, barBounds.SizeZ);

                        rc.Bounds = barBounds;

                        if (symbolTemplate != null)
                        {
                            // The element is created even for hidden series, but only visible ones
                            // are added to the result and get a tooltip.
                            uie3d = CreateObjectFromTemplate(symbolTemplate, d.SymbolStyle, rc);
                            if (uie3d != null)
                            {
                                uie3d.RenderReferenceObject = pointLabel;
                                uie3d.DataContext = dp;
                                uie3d.DataPoint = dp;
                                uie3d.SetBlendColor(cs);
                                uie3d.Name = d.GetItemName(nSeriesIndex, nPoint);
                                // Carries the bottom and top blend offsets computed in the
                                // stacking step.
                                uie3d._blend = new BarPosition(offset1, offset2);
                                if (d.Visibility == Visibility.Visible)
                                {
                                    list.Add(uie3d);
                                    AttachTooltip(d, uie3d);
                                }
                            }
                        }
                        else
                        {
                            // add outline rectangle
                            BarShape3D bar = new BarShape3D
                            {
                                EdgeSmoothing = 0,
                                Style = PlotStyle.Point
                            };
                            // Editor marker: a small white box centred on the current point, 0.25
                            // × SizeX across for stacked bars and 0.15 × SizeX otherwise, 1.05 ×
                            // SizeX deep.
                            uie3d = new FrameworkElement3D(bar)
                            {
                                DataPoint = dp,
                                Material = new SpecularMaterial(Brushes.Transparent, 0),
                                Fill = Brushes.White
                            };
                            double sizeX = ((BaseRenderer)rc.Renderer).SizeX;
                            Point3D p3d = rc.Current;
                            if (IsStacked)
                                bar._sz = new Size3D(0.25 * sizeX, 0.25 * sizeX, 1.05 * sizeX);
                            else
                                bar._sz = new Size3D(0.15 * sizeX, 0.15 * sizeX, 1.05 * sizeX);
                            bar._loc = new Point3D(p3d.X - 0.5 * bar._sz.X, p3d.Y - 0.5 * bar._sz.Y, p3d.Z - 0.5 * bar._sz.Z);
                            list.Add(uie3d);
                            AttachTooltip(d, uie3d);
                        }
                    }
                    // Moves the fallback category position to the next point index.
                    columnID++;
                }

                if (p != null)
                {
                    // The series' own connection template wins over the renderer's.
                    DataTemplate conn = d.Connection as DataTemplate;
                    if (conn == null)
                        conn = Connection as DataTemplate;
                    // The connection gets a box depth of one share of the series count.
                    rc.Bounds = new Rect3D(0, 0, 0, 0, 0, 1.0 / dataSetsCount);
                    uie3d = CreateObjectFromTemplate(conn, d.ConnectionStyle, rc);
                    if (uie3d != null)
                    {
                        uie3d.DataPoint = new DataPoint(d, nSeriesIndex, -1, null);
                        // The connection style is assigned once from the plotter and reused.
                        if (d.ActualConnectionStyle == null)
                            d.ActualConnectionStyle = _plotter.GetCurrentStyle(false);
                        uie3d.SetBlendColor(d.ActualConnectionStyle);
                        if (d.Visibility == Visibility.Visible)
                            list.Add(uie3d);
                    }
                }

                // Only unclustered, unstacked series each occupy their own Z row.
                if (!IsClustered && !IsStacked)
                    realOffset++;
                columnID = 0;
            } // for (nSeriesIndex)

            return list.ToArray();
        }
        #endregion

        #region Renderer overrides

        internal override RendererKind Kind
        {
            get
            {
                return RendererKind.Column;
            }
        }

        // positions the point labels at the projected locations of their points
        internal override void ApplyTransform(Matrix3D transform3D, Matrix transform)
        {
            // Each anchor goes through the 3D transform, then the 2D transform, and the label is
            // centred on the result using its measured size. Non-UIElement visuals are skipped.
            foreach (KeyValuePair<Visual, Point3D> pair in LabelPositions)
            {
                UIElement element = pair.Key as UIElement;
                if (element != null)
                {
                    Point3D p3d = transform3D.Transform(pair.Value);
                    Point pt = transform.Transform(new Point(p3d.X, p3d.Y));
                    Size size = VisualHelper.GetElementSize(element);
                    pt = new Point(pt.X - size.Width * 0.5, pt.Y - size.Height * 0.5);
                    Canvas.SetLeft(element, pt.X);
                    Canvas.SetTop(element, pt.Y);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Geometry of one pie slice; angles are in degrees. InnerRadius is clamped to 0..1. Equality
    /// and the hash both ignore Offset.
    /// </summary>
    public struct PieInfo
    {
        public Point Center;
        public double RadiusX;
        public double RadiusY;
        public double Angle;
        public double Sweep;
        public double Height;
        public double InnerRadius;
        public double Offset;
        public PieInfo(Point center, double radiusX, double radiusY, double inner,
            double angle, double sweep, double height, double offset = 0)
        {
            Center = center;
            RadiusX = radiusX;
            RadiusY = radiusY;
            InnerRadius = inner;
            Angle = angle;
            Sweep = sweep;
            Height = height;
            if (InnerRadius > 1)
                InnerRadius = 1;
            else if (InnerRadius < 0)
                InnerRadius = 0;
            Offset = offset;
        }

        public override int GetHashCode()
        {
            return Center.GetHashCode() ^ Angle.GetHashCode() ^ Height.GetHashCode() ^
                InnerRadius.GetHashCode() ^ RadiusX.GetHashCode() ^ RadiusY.GetHashCode() ^
                Sweep.GetHashCode();
        }
        /// <summary>
        /// Compares every field except Offset with exact double equality.
        /// </summary>
        public static bool operator ==(PieInfo pie1, PieInfo pie2)
        {
            return pie1.Angle == pie2.Angle && pie1.Center == pie2.Center &&
                pie1.Height == pie2.Height && pie1.InnerRadius == pie2.InnerRadius &&
                pie1.RadiusX == pie2.RadiusX && pie1.RadiusY == pie2.RadiusY && pie1.Sweep == pie2.Sweep;
        }
        public static bool operator !=(PieInfo pie1, PieInfo pie2)
        {
            return !(pie1 == pie2);
        }
        public bool Equals(PieInfo value)
        {
            return this == value;
        }
        public override bool Equals(object obj)
        {
            // Returns false for null or any other type.
            if (obj == null || !(obj is PieInfo))
            {
                return false;
            }
            PieInfo pie = (PieInfo)obj;
            return this == pie;
        }

        // offset of the middle of the slice's outer edge from the center
        internal Point GetMidPoint()
        {
            // Example: Angle 0, Sweep 90, RadiusX 2, RadiusY 1 gives 45°, so the midpoint is
            // (1.414, 0.707).
            double angle = (Math.PI / 180.0) * (Angle + 0.5 * Sweep);
            double xb = RadiusX * Math.Cos(angle);
            double yb = RadiusY * Math.Sin(angle);
            return new Point(xb, yb);
        }
    }
}
