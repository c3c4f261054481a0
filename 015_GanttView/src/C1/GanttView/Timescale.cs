using System;
using System.Globalization;
using C1.GanttView;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// The units of a timescale tier, from the smallest.
    /// </summary>
    public enum TimescaleUnits
    {
        Minutes, Hours, Days, Weeks, ThirdsOfMonths, Months, Quarters, HalfYears, Years
    }

    public enum ScaleLabelAlignment
    {
        Left, Center, Right, Justify
    }

    /// <summary>
    /// Which instant of a tier cell its label shows.
    /// </summary>
    public enum ScaleLabelInstant
    {
        Start, Middle, End, Range, RangeOverlapped
    }

    /// <summary>
    /// The languages the date labels can be written in.
    /// </summary>
    public enum DateLabelCulture
    {
        English, Japanese, Chinese, Korean
    }

    /// <summary>
    /// A preset of a tier: units, count and label format.
    /// </summary>
    public class TimescaleLevel
    {
        public TimescaleLevel(TimescaleUnits units, int count, string format)
        {
            Units = units;
            Count = count;
            Format = format;
        }

        public TimescaleUnits Units { get; set; }
        public int Count { get; set; }
        public string Format { get; set; }
    }

    /// <summary>
    /// One row of the chart's timescale: its units, how many units a cell spans, and the label.
    /// Units longer than a week are counted by item index: item i is the i-th unit since year 1.
    /// </summary>
    public class ScaleTier
    {
        public TimescaleUnits Units { get; set; } = TimescaleUnits.Days;
        public int Count { get; set; } = 1;
        public string Format { get; set; } = "d";
        public int MinWidth { get; set; } = 20;
        public bool Visible { get; set; } = true;
        public ScaleLabelAlignment Align { get; set; } = ScaleLabelAlignment.Center;
        public ScaleLabelInstant Instant { get; set; } = ScaleLabelInstant.Start;
        public bool UseFiscalYear { get; set; }
        internal CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        /// <summary>Gets the index of the item that holds <paramref name="date"/>.</summary>
        public int GetTierItemIndex(DateTime date) { return TimescaleHelper.GetTierItemIndex(Units, date); }

        /// <summary>Gets the start date of the item at <paramref name="index"/>.</summary>
        public DateTime GetTierItem(int index) { return TimescaleHelper.GetTierItem(Units, index); }

        public int GetValue(DateTime date) { return GetTierItemIndex(date); }
        public DateTime GetDate(int index) { return GetTierItem(index); }

        /// <summary>Counts the days from item <paramref name="from"/> to item <paramref name="to"/>.</summary>
        public int CountDays(int from, int to)
        {
            return (int)(GetTierItem(to) - GetTierItem(from)).TotalDays;
        }

        /// <summary>Formats a date for a label of this tier.</summary>
        public string FormatValue(DateTime date)
        {
            return TimescaleHelper.Format(date, Format, Culture);
        }

        public void CopyFrom(ScaleTier other)
        {
            Units = other.Units;
            Count = other.Count;
            Format = other.Format;
            MinWidth = other.MinWidth;
            Visible = other.Visible;
            Align = other.Align;
            Instant = other.Instant;
            UseFiscalYear = other.UseFiscalYear;
        }
    }

    /// <summary>
    /// The three tiers of the chart's timescale.
    /// </summary>
    public class Timescale
    {
        public Timescale()
        {
            TopTier = new ScaleTier { Units = TimescaleUnits.Weeks, Format = "MMM d, yyyy", MinWidth = 60, Align = ScaleLabelAlignment.Left };
            MiddleTier = new ScaleTier { Units = TimescaleUnits.Days, Format = "ddd", MinWidth = 20 };
            BottomTier = new ScaleTier { Units = TimescaleUnits.Days, Format = "d", MinWidth = 20, Visible = false };
        }

        public ScaleTier TopTier { get; private set; }
        public ScaleTier MiddleTier { get; private set; }
        public ScaleTier BottomTier { get; private set; }

        /// <summary>Gets the highest visible tier, or null.</summary>
        public ScaleTier GetTopTier()
        {
            return TopTier.Visible ? TopTier : MiddleTier.Visible ? MiddleTier : BottomTier.Visible ? BottomTier : null;
        }

        /// <summary>Gets the next visible tier below <paramref name="tier"/>, or null.</summary>
        public ScaleTier GetSmaller(ScaleTier tier)
        {
            if (tier == TopTier)
                return MiddleTier.Visible ? MiddleTier : BottomTier.Visible ? BottomTier : null;
            if (tier == MiddleTier)
                return BottomTier.Visible ? BottomTier : null;
            return null;
        }

        /// <summary>Gets the tier's level: 0 top, 1 middle, 2 bottom.</summary>
        public int GetTierLevel(ScaleTier tier)
        {
            return tier == TopTier ? 0 : tier == MiddleTier ? 1 : 2;
        }
    }

    /// <summary>
    /// The editable settings of one tier in the timescale dialog.
    /// </summary>
    public class TierSettings
    {
        internal bool _useFiscalYear;

        public TierSettings(ScaleTier tier)
        {
            Units = tier.Units;
            Count = tier.Count;
            Format = tier.Format;
            Visible = tier.Visible;
            Align = tier.Align;
            _useFiscalYear = tier.UseFiscalYear;
        }

        public TimescaleUnits Units { get; set; }
        public int Count { get; set; }
        public string Format { get; set; }
        public bool Visible { get; set; }
        public ScaleLabelAlignment Align { get; set; }

        internal void ApplyTo(ScaleTier tier)
        {
            tier.Units = Units;
            tier.Count = Count;
            tier.Format = Format;
            tier.Visible = Visible;
            tier.Align = Align;
            tier.UseFiscalYear = _useFiscalYear;
        }
    }

    /// <summary>
    /// A copy of the view's three tiers that the timescale dialog edits.
    /// </summary>
    public class TimescaleState
    {
        public TimescaleState(C1GanttView view)
        {
            TopTier = new TierSettings(view.Timescale.TopTier);
            MiddleTier = new TierSettings(view.Timescale.MiddleTier);
            BottomTier = new TierSettings(view.Timescale.BottomTier);
        }

        public TierSettings TopTier { get; private set; }
        public TierSettings MiddleTier { get; private set; }
        public TierSettings BottomTier { get; private set; }

        internal void ApplyTo(Timescale timescale)
        {
            TopTier.ApplyTo(timescale.TopTier);
            MiddleTier.ApplyTo(timescale.MiddleTier);
            BottomTier.ApplyTo(timescale.BottomTier);
        }
    }

    /// <summary>
    /// Applies edited timescale settings to the view, undoably.
    /// </summary>
    internal class TimescaleChangeCommand : GanttCommand
    {
        private readonly TimescaleState _previous;
        private readonly TimescaleState _next;

        public TimescaleChangeCommand(C1GanttView view, TimescaleState previous, TimescaleState next) : base(view)
        {
            _previous = previous;
            _next = next;
        }

        protected override void Do()
        {
            Apply(_next);
            // The timescale dialog begins an update before it takes the old state; it ends here.
            View.EndUpdate();
        }
        public override void Undo() { Apply(_previous); }
        public override void Redo() { Apply(_next); }

        private void Apply(TimescaleState state)
        {
            state.ApplyTo(View.Timescale);
            View.RefreshChartHeader();
        }
    }
}
