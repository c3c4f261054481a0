/*
 * Builds the state behind a timescale settings dialog for a C1GanttView and applies it back to the
 * view. The constructor takes a TimescaleState from the view, fills a per-unit table that maps
 * label format strings to sample text for the view's culture, and picks the first tab whose tier
 * is visible. Bound properties read and write the three tiers on that state; changing a tier's
 * unit republishes that tier's format and example lists and resets its format to the unit's first
 * format. ApplyAndClose checks that tick sizes do not grow from top to bottom, then runs a
 * TimescaleChangeCommand that gets both the view's current state and the edited one, and closes
 * the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.WPF;
using C1.WPF.Extended;
using C1.WPF.GanttView;
using C1.WPF.Localization;
using System.Globalization;

/// <summary>
/// Dialog model whose tier properties all read and write the single TimescaleState held in
/// _timeScaleData, so nothing reaches the gantt view until ApplyAndClose runs the change command.
/// </summary>
internal class TimescaleViewModel : DialogViewModel
{
    /// <summary>
    /// Edited timescale settings. It is set once in the constructor and is later passed as the
    /// target state of the change command.
    /// </summary>
    private TimescaleState _timeScaleData;
    /// <summary>
    /// Index of the selected tier tab. SetTabIndex keeps it in the range 0 to 3, where 3 is chosen
    /// when no tier is visible.
    /// </summary>
    private int _tabSelectedIndex;
    /// <summary>
    /// Command that re-runs SetTabIndex, so the selected tab can follow changes to tier visibility.
    /// </summary>
    private RelayCommand _updataTierVisibiltyCommand;
    /// <summary>
    /// Per-unit table keyed by label format string, with the sample text for that format as the
    /// value. The Keys and Values of one inner dictionary enumerate in matching order, so the
    /// format list and the example list for a unit line up index by index.
    /// </summary>
    private Dictionary<TimescaleUnits, Dictionary<string, string>> _formatsAndExamples;

    /// <summary>
    /// Exposes the same TimescaleState object that ApplyAndClose passes to the change command.
    /// </summary>
    public TimescaleState CurrentState
    {
        get { return _timeScaleData; }
    }
    /// <summary>
    /// Raises change notification on every set, even when the value is unchanged.
    /// </summary>
    public int TabSelectedIndex
    {
        get { return _tabSelectedIndex; }
        set
        {
            _tabSelectedIndex = value;
            Notify("TabSelectedIndex");
        }
    }

    #region ItemSource
    /// <summary>
    /// Each get builds a new dictionary of localized names, so bindings that read it again get
    /// fresh instances rather than a shared one.
    /// </summary>
    public Dictionary<TimescaleUnits, string> TimescaleUnitsItems { get { return GetTimeScaleUnitsDictionary(); } }
    public Dictionary<ScaleLabelInstant, string> ScaleLabelInstantItems { get { return GetScaleLabelInstants(); } }
    public Dictionary<ScaleLabelAlignment, string> ScaleLabelAlignmentItems { get { return GetScaleLabelAlignment(); } }
    /// <summary>
    /// These lists are tied to the tier's current unit. The unit setters raise notification on them
    /// so bound lists reload when the unit changes.
    /// </summary>
    public List<string> TopFormatItems { get { return GetFormats(TopUnit); } }
    public List<string> MiddleFormatItems { get { return GetFormats(MiddleUnit); } }
    public List<string> BottomFormatItems { get { return GetFormats(BottomUnit); } }
    /// <summary>
    /// Sample texts in the same order as the matching format list, because both come from one inner
    /// dictionary of _formatsAndExamples.
    /// </summary>
    public List<string> TopExampleItems { get { return GetExamples(TopUnit); } }
    public List<string> MiddleExampleItems { get { return GetExamples(MiddleUnit); } }
    public List<string> BottomExampleItems { get { return GetExamples(BottomUnit); } }
    #endregion

    #region ViewModel
    /// <summary>
    /// Direct access to the tier objects for bindings that need tier settings not wrapped by a
    /// notifying property below.
    /// </summary>
    public TierSettings TopTierData { get { return _timeScaleData.TopTier; } }
    public TierSettings MiddleTierData { get { return _timeScaleData.MiddleTier; } }
    public TierSettings BottomTierData { get { return _timeScaleData.BottomTier; } }
    /// <summary>
    /// Writes the tier's _useFiscalYear field directly and notifies under its own property name;
    /// the Middle and Bottom versions below work the same way on their tiers.
    /// </summary>
    public bool TopUseFiscalYear
    {
        get { return _timeScaleData.TopTier._useFiscalYear; }
        set
        {
            _timeScaleData.TopTier._useFiscalYear = value;
            Notify("TopUseFiscalYear");
        }
    }
    public bool MiddleUseFiscalYear
    {
        get { return _timeScaleData.MiddleTier._useFiscalYear; }
        set
        {
            _timeScaleData.MiddleTier._useFiscalYear = value;
            Notify("MiddleUseFiscalYear");
        }
    }
    public bool BottomUseFiscalYear
    {
        get { return _timeScaleData.BottomTier._useFiscalYear; }
        set
        {
            _timeScaleData.BottomTier._useFiscalYear = value;
            Notify("BottomUseFiscalYear");
        }
    }
    /// <summary>
    /// Format setters store the string as given, without checking that it is in the current unit's
    /// format list; the unit setters are what keep the two in step.
    /// </summary>
    public string TopFormat
    {
        get { return TopTierData.Format; }
        set
        {
            TopTierData.Format = value;
            Notify("TopFormat");
        }
    }
    public string MiddleFormat
    {
        get { return MiddleTierData.Format; }
        set
        {
            MiddleTierData.Format = value;
            Notify("MiddleFormat");
        }
    }
    public string BottomFormat
    {
        get { return BottomTierData.Format; }
        set
        {
            BottomTierData.Format = value;
            Notify("BottomFormat");
        }
    }
    /// <summary>
    /// Changing the unit changes which formats are valid, so the setter refreshes the format and
    /// example lists and sets the tier to the new unit's first format before reporting the unit
    /// itself. Middle and Bottom repeat this logic for their own tiers.
    /// </summary>
    public TimescaleUnits TopUnit
    {
        get { return TopTierData.Units; }
        set
        {
            // The equality guard keeps a reassignment of the same unit from overwriting a format
            // the user already picked.
            if (TopTierData.Units != value)
            {
                TopTierData.Units = value;
                Notify("TopFormatItems");
                Notify("TopExampleItems");
                // Index 0 is the first key enumerated from the unit's table. Every unit gets at
                // least two entries in SetFormatsAndExamples, so the index always exists.
                TopFormat = GetFormats(value)[0];
                Notify("TopUnit");
            }
        }
    }
    /// <summary>
    /// Same flow as TopUnit, applied to the middle tier and its Middle list notifications.
    /// </summary>
    public TimescaleUnits MiddleUnit
    {
        get { return MiddleTierData.Units; }
        set
        {
            if (MiddleTierData.Units != value)
            {
                MiddleTierData.Units = value;
                Notify("MiddleFormatItems");
                Notify("MiddleExampleItems");
                MiddleFormat = GetFormats(value)[0];
                Notify("MiddleUnit");
            }
        }
    }
    /// <summary>
    /// Same flow as TopUnit, applied to the bottom tier and its Bottom list notifications.
    /// </summary>
    public TimescaleUnits BottomUnit
    {
        get { return BottomTierData.Units; }
        set
        {
            if (BottomTierData.Units != value)
            {
                BottomTierData.Units = value;
                Notify("BottomFormatItems");
                Notify("BottomExampleItems");
                BottomFormat = GetFormats(value)[0];
                Notify("BottomUnit");
            }
        }
    }
    /// <summary>
    /// Created in the constructor and never replaced, so a binding can read it once.
    /// </summary>
    public RelayCommand UpdataTierVisibiltyCommand { get { return _updataTierVisibiltyCommand; } }
    #endregion

    /// <summary>
    /// Order matters here: the state must exist before SetTabIndex reads tier visibility, and the
    /// format table must be built before any bound getter calls GetFormats or GetExamples, which
    /// would otherwise index a null table.
    /// </summary>
    public TimescaleViewModel(C1GanttView ganttView) : base(ganttView)
    {
        // initialize the view model
        _timeScaleData = new TimescaleState(this._ganttView);
        // The table is built once per dialog instance. The sample texts therefore reflect the
        // clock at construction and are not refreshed while the dialog stays open.
        SetFormatsAndExamples();
        // Selects the initial tab from the tiers' starting visibility.
        SetTabIndex();
        // The command only re-selects the tab. It does not change any tier settings.
        _updataTierVisibiltyCommand = new RelayCommand(this.SetTabIndex);
    }
    /// <summary>
    /// Picks the first visible tier, checked top to bottom. For example, with the top tier hidden
    /// and the middle and bottom tiers visible, the index becomes 1.
    /// </summary>
    private void SetTabIndex()
    {
        if (TopTierData.Visible)
        {
            TabSelectedIndex = 0;
        }
        else if (MiddleTierData.Visible)
        {
            TabSelectedIndex = 1;
        }
        else if (BottomTierData.Visible)
        {
            TabSelectedIndex = 2;
        }
        else
        {
            // No tier is visible, so the selection falls to the tab after the three tier tabs.
            TabSelectedIndex = 3;
        }
    }

    /// <summary>
    /// Returns false when a visible tier has a larger TimescaleUnits value than the nearest visible
    /// tier above it, so hidden tiers are skipped in the comparison. Per the mismatch message, a
    /// larger value stands for more time per tick. Example: top hidden, middle Months, bottom Days.
    /// If Days ranks below Months in the enum, the check passes; swap the two and the bottom check
    /// fails.
    /// </summary>
    private bool IsUnitSizeMatch()
    {
        // Years is the starting bound when the top tier is hidden. With that bound the first
        // visible tier below is compared against Years.
        TimescaleUnits top = TimescaleUnits.Years;
        if (_timeScaleData.TopTier.Visible)
        {
            top = _timeScaleData.TopTier.Units;
        }
        // A hidden middle tier is skipped entirely, so a visible bottom tier is then compared
        // directly with the top tier or with the Years default.
        if (_timeScaleData.MiddleTier.Visible)
        {
            // The middle tier would have a coarser unit than the tier above it, which is the
            // mismatch ApplyAndClose reports.
            if (_timeScaleData.MiddleTier.Units > top)
            {
                return false;
            }
            // The middle unit becomes the bound for the bottom tier.
            top = _timeScaleData.MiddleTier.Units;
        }
        // The bottom tier only needs to be checked against the nearest visible tier above it. The
        // top-to-middle pair was already checked.
        if ((_timeScaleData.BottomTier.Visible) && (_timeScaleData.BottomTier.Units > top))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fills every TimescaleUnits value with a dictionary from format string to sample text. Sets
    /// that depend on language are chosen by culture prefix. Collection initializers and Add throw
    /// on a repeated key, so a format must not appear twice for one unit in any one language path,
    /// including entries added after the initial block. The first entry written for a unit is the
    /// default the unit setters fall back to.
    /// </summary>
    private void SetFormatsAndExamples()
    {
        _formatsAndExamples = new Dictionary<TimescaleUnits, Dictionary<string, string>>();
        // The language choice comes from the gantt view's culture. GetSample, however, renders the
        // samples with CultureInfo.CurrentCulture.
        CultureInfo culture = this._ganttView.CultureInfo;
        // Maps the culture name prefix to one of four label languages, with every other culture
        // falling to English. For example, "ja-JP" yields Japanese and "de-DE" yields English.
        // Because every path ends in one of the four values, each switch below always matches a
        // case.
        DateLabelCulture language = culture.Name.StartsWith("ja") ? DateLabelCulture.Japanese 
            : (culture.Name.StartsWith("ko") ? DateLabelCulture.Korean
            : (culture.Name.StartsWith("zh") ? DateLabelCulture.Chinese
            : DateLabelCulture.English));

        // Minutes
        _formatsAndExamples[TimescaleUnits.Minutes] = new Dictionary<string, string>
        {
            { "tt a:ii", GetSample("tt a:ii") },
            { "uu:ii", GetSample("uu:ii", " (00...23)") },
            { "i", GetSample("i") }
        };

        // Hours
        if (culture.Name.StartsWith("ja"))
        {
            // Japanese culture gets a separate pair of leading hour formats. The shared hour
            // formats are appended after the if/else for every culture.
            _formatsAndExamples[TimescaleUnits.Hours] = new Dictionary<string, string>
            {
                { "n d w, tt a", GetSample("n d w, tt a") },
                { "n d, tt a'時'", GetSample("n d, tt a'時'") }
            };
        }
        else
        {
            // Non-Japanese leading hour formats. The first key here is the default hour format
            // after a unit change.
            _formatsAndExamples[TimescaleUnits.Hours] = new Dictionary<string, string>
            {
                { "www nnn d, tt a", GetSample("www nnn d, tt a") },
                { "nnn d, tt a", GetSample("nnn d, tt a") }
            };
        }
        // These adds run for every culture and must not repeat keys from either leading block
        // above, or Add throws.
        _formatsAndExamples[TimescaleUnits.Hours].Add("m/d tt a", GetSample("m/d tt a"));
        _formatsAndExamples[TimescaleUnits.Hours].Add("tt a:ii", GetSample("tt a:ii"));
        _formatsAndExamples[TimescaleUnits.Hours].Add("tt a", GetSample("tt a"));
        _formatsAndExamples[TimescaleUnits.Hours].Add("a", GetSample("a"));
        _formatsAndExamples[TimescaleUnits.Hours].Add("uu:ii", GetSample("uu:ii", " (00...23)"));
        _formatsAndExamples[TimescaleUnits.Hours].Add("uu", GetSample("uu", " (00...23)"));

        // Days
        if (culture.Name.StartsWith("ja"))
        {
            // Japanese base day formats. The Japanese case of the language switch below then adds
            // day-of-month and day-of-year entries to this same dictionary.
            _formatsAndExamples[TimescaleUnits.Days] = new Dictionary<string, string>
            {
                { "'yy, n, d, w", GetSample("'yy, n, d, w") },
                { "nnnn d'日' (www)", GetSample("nnnn d'日' (www)") },
                { "n d w", GetSample("n d w") },
                { "n d wwww", GetSample("n d wwww") },
                { "m/d w", GetSample("m/d w") },
                { "m/d wwww", GetSample("m/d wwww") },
                { "d w", GetSample("d w") },
                { "d wwww", GetSample("d wwww") },
                { "\\'yy, nnn, d,", GetSample("\\'yy, nnn, d,") },
                { "n d", GetSample("n d") },
                { "wwww", GetSample("wwww") },
                { "w", GetSample("w") },
                { "yy/m/d", GetSample("yy/m/d") },
                { "sd", GetSample("sd") },
                { "yy/mm/d w", GetSample("yy/mm/d w") },
                { "m/d", GetSample("m/d") }
            };
        }
        else
        {
            // Base day formats for all non-Japanese cultures. The Korean, Chinese and English
            // cases of the following switch append their language entries to this dictionary.
            _formatsAndExamples[TimescaleUnits.Days] = new Dictionary<string, string>
            {
                { "www nnn d, \\'yy", GetSample("www nnn d, \\'yy") },
                { "www nnnn d", GetSample("www nnnn d") },
                { "www nnn d", GetSample("www nnn d") },
                { "www n d", GetSample("www n d") },
                { "ww n d", GetSample("ww n d") },
                { "w n d", GetSample("w n d") },
                { "www m/d", GetSample("www m/d") },
                { "ww m/d", GetSample("ww m/d") },
                { "w m/d", GetSample("w m/d") },
                { "www d", GetSample("www d") },
                { "ww d", GetSample("ww d") },
                { "w d", GetSample("w d") },
                { "wd", GetSample("wd") },
                { "nnn d, \\'yy", GetSample("nnn d, \\'yy") },
                { "nnn d", GetSample("nnn d") },
                { "n d", GetSample("n d") },
                { "wwww", GetSample("wwww") },
                { "www", GetSample("www") },
                { "ww", GetSample("ww") },
                { "w", GetSample("w") },
                { "m/d/yy", GetSample("m/d/yy") },
                { "sd", GetSample("sd") },
                { "www m/d/yy", GetSample("www m/d/yy") },
                { "m/d", GetSample("m/d") }
            };
        }
        // Appends day formats for the label language, with a suffix shown after the sample. The
        // keys chosen in each case must differ from those already in the base list used for that
        // language.
        switch (language)
        {
            case DateLabelCulture.Korean:
                // The second argument of GetSample is appended to the rendered text as given, so
                // any spacing in the suffix is part of the string.
                _formatsAndExamples[TimescaleUnits.Days].Add("d'일'", GetSample("d'일'", " (달의 날)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("yyyy'년' b", GetSample("yyyy'년' b", " (년의 날)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("b \\'yy", GetSample("b \\'yy", " (년의 날)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("b", GetSample("b", " (년의 날)"));
                break;
            case DateLabelCulture.Chinese:
                _formatsAndExamples[TimescaleUnits.Days].Add("d'日'", GetSample("d'日'", " (月的一天)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("b yyyy", GetSample("b yyyy", " (年中的一天)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("b \\'yy", GetSample("b \\'yy", " (年中的一天)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("b", GetSample("b", " (年中的一天)"));
                break;
            case DateLabelCulture.Japanese:
                _formatsAndExamples[TimescaleUnits.Days].Add("d'日'", GetSample("d'日'", " (日にち)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("yyyy'年' '第'b'日'", GetSample("yyyy'年' '第'b'日'", " (年間通算日)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("b \\'yy", GetSample("b \\'yy", "(年間通算日)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("'第'b'日'", GetSample("'第'b'日'", " (年間通算日)"));
                break;
            case DateLabelCulture.English:
                _formatsAndExamples[TimescaleUnits.Days].Add("d", GetSample("d", " (Day of Month)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("b yyyy", GetSample("b yyyy", " (Day of Year)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("b \\'yy", GetSample("b \\'yy", " (Day of Year)"));
                _formatsAndExamples[TimescaleUnits.Days].Add("b", GetSample("b", " (Day of Year)"));
                break;
        }
        
        // Weeks
        if (culture.Name.StartsWith("ja"))
        {
            // The Japanese branch builds the full week list in one initializer. The shared week
            // formats added in the else branch are never applied to it.
            _formatsAndExamples[TimescaleUnits.Weeks] = new Dictionary<string, string>
            {
                {"yyyy'年'nnd'日'", GetSample("yyyy'年'nnd'日'") },
                {"\\'yy, nnn, d,", GetSample("\\'yy, nnn, d,")},
                {"nn d '日'", GetSample("nn d '日'") },
                {"n d", GetSample("n d") },
                {"yy/m/d", GetSample("yy/m/d")},
                {"sd", GetSample("sd")},
                {"m/d", GetSample("m/d")},
                {"d'日'", GetSample("d'日'" ," (日にち)")},
                {"d w", GetSample("d w")},
                {"yy/mm/d w", GetSample("yy/mm/d w")},
                {"\\'yy, n, d, w", GetSample("\\'yy, n, d, w") },
                {"nnd'日' w", GetSample("nnd'日' w") },
                {"n d w", GetSample("n d w") },
                {"n d wwww", GetSample("n d wwww")},
                {"m/d w", GetSample("m/d w") },
                {"m/d wwww", GetSample("m/d wwww")},
                {"yyyy k", GetSample("yyyy k")},
                {"\\'yy k", GetSample("\\'yy k")},
                {"'第'k'週'", GetSample("'第'k'週'" ,"(年間通算週)") },
                {"k w", GetSample("k w")},
                {"'第'k'週' w{1,2,3,4,5,6,7} '日'", GetSample("'第'k'週' w{1,2,3,4,5,6,7} '日'", " (週間通算日)")},
            };
        }
        else
        {
            // The empty dictionary is created first so the language switches and the shared adds
            // below can all append to it in order.
            _formatsAndExamples[TimescaleUnits.Weeks] = new Dictionary<string, string>();
            // Only Korean, Chinese and English are handled here, because Japanese cultures took
            // the branch above. The leading entries added here become the first week formats.
            switch (language)
            {
                case DateLabelCulture.Korean:
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnnn d, yyyy", GetSample("nnnn d, yyyy"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnn d, \\'yy", GetSample("nnn d, \\'yy"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnnn d'일'", GetSample("nnnn d'일'"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnn d", GetSample("nnn d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("n d", GetSample("n d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("m/d/yy", GetSample("m/d/yy"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("sd", GetSample("sd"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("m/d", GetSample("m/d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("d'일'", GetSample("d'일'", " (달의 날)"));
                    break;
                case DateLabelCulture.Chinese:
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnnn d, yyyy", GetSample("nnnn d, yyyy"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnn d, \\'yy", GetSample("nnn d, \\'yy"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnnn d", GetSample("nnnn d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnn d", GetSample("nnn d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("n d", GetSample("n d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("m/d/yy", GetSample("m/d/yy"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("sd", GetSample("sd"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("m/d", GetSample("m/d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("d'日'", GetSample("d'日'", " (月的一天)"));
                    break;
                case DateLabelCulture.English:
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnnn d, yyyy", GetSample("nnnn d, yyyy"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnn d, \\'yy", GetSample("nnn d, \\'yy"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnnn d", GetSample("nnnn d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("nnn d", GetSample("nnn d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("n d", GetSample("n d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("m/d/yy", GetSample("m/d/yy"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("sd", GetSample("sd"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("m/d", GetSample("m/d"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("d", GetSample("d", " (Day of Month)"));
                    break;
            }
            // Shared week formats for every non-Japanese culture, placed after the
            // language-specific leading entries and before the week-of-year entries.
            _formatsAndExamples[TimescaleUnits.Weeks].Add("www d", GetSample("www d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("www m/d/yy", GetSample("www m/d/yy"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("www nnnn d, \\'yy", GetSample("www nnnn d, \\'yy"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("www nnn d, \\'yy", GetSample("www nnn d, \\'yy"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("www nnnn d", GetSample("www nnnn d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("www nnn d", GetSample("www nnn d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("ww nnn d", GetSample("ww nnn d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("w nnn d", GetSample("w nnn d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("www n d", GetSample("www n d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("ww n d", GetSample("ww n d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("w n d", GetSample("w n d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("www m/d", GetSample("www m/d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("ww m/d", GetSample("ww m/d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("w m/d", GetSample("w m/d"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("yyyy k", GetSample("yyyy k"));
            _formatsAndExamples[TimescaleUnits.Weeks].Add("\\'yy k", GetSample("\\'yy k"));
            // Adds week-of-year formats with language-specific suffixes at the end of the list.
            // The Japanese label language cannot reach this switch.
            switch (language)
            {
                case DateLabelCulture.Korean:
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("k", GetSample("k", " (주올해의)")); // Week for year
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("www k", GetSample("www k"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("w{1,2,3,4,5,6,7} k", GetSample("w{1,2,3,4,5,6,7} k", " (일 주)"));
                    break;
                case DateLabelCulture.Chinese:
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("k", GetSample("k", " (星期的一年)")); // Week for year
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("www k", GetSample("www k"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("w{1,2,3,4,5,6,7} k", GetSample("w{1,2,3,4,5,6,7} k", " (日 周)"));
                    break;
                case DateLabelCulture.English:
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("k", GetSample("k", " (Week of Year)")); // Week for year
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("www k", GetSample("www k"));
                    _formatsAndExamples[TimescaleUnits.Weeks].Add("w{1,2,3,4,5,6,7} k", GetSample("w{1,2,3,4,5,6,7} k", " (Day Week)"));
                    break;
            }
        }

        // Third of months
        _formatsAndExamples[TimescaleUnits.ThirdsOfMonths] = new Dictionary<string, string>();
        // Each case replaces the empty dictionary created above with a complete list. That empty
        // entry still guarantees a key for this unit if no case ran.
        switch (language)
        {
            case DateLabelCulture.Korean:
                // These Korean keys must stay distinct within this one initializer, or the
                // initializer throws while the dialog is being built.
                _formatsAndExamples[TimescaleUnits.ThirdsOfMonths] = new Dictionary<string, string>
                {
                    { "d'일'",       GetSample("d'일'", " (달의 날)")},
                    { "e{B,M,E}", GetSample("e{B,M,E}")},
                    { "e{시작,중간,끝}", GetSample("e{시작,중간,끝}")},
                    { "m/d", GetSample("m/d")},
                    { "m/e{B,M,E}", GetSample("m/e{B,M,E}")},
                    { "nnnn e{시작,중간,끝}", GetSample("nnnn e{시작,중간,끝}")},
                    { "nnn d", GetSample("nnn d")},
                    { "nnn e{B,M,E}", GetSample("nnn e{B,M,E}")},
                    { "nnnn d", GetSample("nnnn d")},
                    { "m/d/yy", GetSample("m/d/yy")},
                    { "sd", GetSample("sd")},
                    { "m/e{B,M,E}/yy", GetSample("m/e{B,M,E}/yy")},
                    { "nnn d, \\'yy", GetSample("nnn d, \\'yy")},
                    { "nnn e{B,M,E}, \\'yy", GetSample("nnn e{B,M,E}, \\'yy") },
                    { "nnnn d, yyyy", GetSample("nnnn d, yyyy")},
                    { "yyyy'년' nnnn e{시작,중간,끝}", GetSample("yyyy'년' nnnn e{시작,중간,끝}")},
                };
                break;
            case DateLabelCulture.Japanese:
                _formatsAndExamples[TimescaleUnits.ThirdsOfMonths] = new Dictionary<string, string>
                {
                    { "d'日'",       GetSample("d'日'", " (日にち)")},
                    { "e{B,M,E}", GetSample("e{B,M,E}") },
                    { "e{上旬,中旬,下旬}", GetSample("e{上旬,中旬,下旬}") },
                    { "m/d", GetSample("m/d") },
                    { "m/e{B,M,E}", GetSample("m/e{B,M,E}") },
                    { "nn e{上旬,中旬,下旬}", GetSample("nn e{上旬,中旬,下旬}") },
                    { "n d", GetSample("n d") },
                    { "n e{B,M,E}", GetSample("n e{B,M,E}") },
                    { "nn d'日'", GetSample("nn d'日'") },
                    { "yy/m/d", GetSample("yy/m/d") },
                    { "sd", GetSample("sd") },
                    { "yy/m/e{B,M,E}", GetSample("yy/m/e{B,M,E}") },
                    { "\\'yy, nnn, d,", GetSample("\\'yy, nnn, d,") },
                    { "\\'yy, n, e{B,M,E}", GetSample("\\'yy, n, e{B,M,E}") },
                    { "yyyy'年'nnd'日'", GetSample("yyyy'年'nnd'日'") },
                    { "yyyy'年'nne{上旬,中旬,下旬}", GetSample("yyyy'年'nne{上旬,中旬,下旬}") }
                };
                break;
            case DateLabelCulture.Chinese :
                _formatsAndExamples[TimescaleUnits.ThirdsOfMonths] = new Dictionary<string, string>
                {
                    { "d'日'",       GetSample("d'日'", " (月的一天)")}, 
                    { "e{B,M,E}", GetSample("e{B,M,E}")},
                    { "e{上旬,中旬,下旬}", GetSample("e{上旬,中旬,下旬}")},
                    { "m/d", GetSample("m/d") },
                    { "m/e{B,M,E}", GetSample("m/e{B,M,E}") },
                    { "nnnne{上旬,中旬,下旬}", GetSample("nnnne{上旬,中旬,下旬}") },
                    { "nnn d", GetSample("nnn d") },
                    { "nnn e{B,M,E}", GetSample("nnn e{B,M,E}")},
                    { "nnnn d", GetSample("nnnn d") },
                    { "m/d/yy", GetSample("m/d/yy")},
                    { "sd", GetSample("sd")},
                    { "m/e{B,M,E}/yy", GetSample("m/e{B,M,E}/yy")},
                    { "nnn d, \\'yy", GetSample("nnn d, \\'yy")},
                    { "nnn e{B,M,E}, \\'yy", GetSample("nnn e{B,M,E}, \\'yy") },
                    { "nnnn d, yyyy", GetSample("nnnn d, yyyy")},
                    { "yyyy'年'nnnne{上旬,中旬,下旬}", GetSample("yyyy'年'nnnne{上旬,中旬,下旬}")},
                };
                break;
            case DateLabelCulture.English :
                _formatsAndExamples[TimescaleUnits.ThirdsOfMonths] = new Dictionary<string, string>
                {
                    { "d",       GetSample("d", " (Day of Month)")},
                    { "e{B,M,E}", GetSample("e{B,M,E}")},
                    { "e{Beginning,Middle,End}", GetSample("e{Beginning,Middle,End}")},
                    { "m/d", GetSample("m/d") },
                    { "m/e{B,M,E}", GetSample("m/e{B,M,E}") },
                    { "nnnn e{Beginning,Middle,End}", GetSample("nnnn e{Beginning,Middle,End}") },
                    { "nnn d", GetSample("nnn d") },
                    { "nnn e{B,M,E}", GetSample("nnn e{B,M,E}")},
                    { "nnnn d", GetSample("nnnn d") },
                    { "m/d/yy", GetSample("m/d/yy")},
                    { "sd", GetSample("sd")},
                    { "m/e{B,M,E}/yy", GetSample("m/e{B,M,E}/yy")},
                    { "nnn d, \\'yy", GetSample("nnn d, \\'yy")},
                    { "nnn e{B,M,E}, \\'yy", GetSample("nnn e{B,M,E}, \\'yy") },
                    { "nnnn d, yyyy", GetSample("nnnn d, yyyy")},
                    { "nnnn e{Beginning,Middle,End} yyyy", GetSample("nnnn e{Beginning,Middle,End} yyyy")},
                };
                break;
        }

        // Months
        _formatsAndExamples[TimescaleUnits.Months] = new Dictionary<string, string>();
        if (culture.Name.StartsWith("ja"))
        {
            // Japanese month formats. This branch tests the culture name rather than the language
            // value, which picks the same cultures.
            _formatsAndExamples[TimescaleUnits.Months] = new Dictionary<string, string>
            {
                {"yyyy'年' nn", GetSample("yyyy'年' nn")},
                {"\\'yy n", GetSample("\\'yy n")},
                {"nn", GetSample("nn")},
                {"n", GetSample("n")},
                {"m'月'", GetSample("m'月'")},
                {"mm'月'", GetSample("mm'月'")},
                {"\\'yy m", GetSample("\\'yy m")},
            };
        }
        else
        {
            // Month formats for all other cultures. The first key is the default month format
            // after a unit change.
            _formatsAndExamples[TimescaleUnits.Months] = new Dictionary<string, string>
            {
                {"nnnn yyyy", GetSample("nnnn yyyy")},
                {"nnn \\'yy", GetSample("nnn \\'yy")},
                {"nnnn", GetSample("nnnn")}, 
                {"nnn", GetSample("nnn")}, 
                {"n", GetSample("n")}, 
                {"m", GetSample("m")},
                {"m \\'yy", GetSample("m \\'yy")},
                {"m/yy", GetSample("m/yy")},
            };
        }

        // Quarters
        _formatsAndExamples[TimescaleUnits.Quarters] = new Dictionary<string, string>();
        // Each case replaces the dictionary with two language-specific leading entries. The Adds
        // that follow then require the Quarters entry to exist, which the initial empty dictionary
        // guarantees.
        switch (language)
        {
            case DateLabelCulture.Korean:
                _formatsAndExamples[TimescaleUnits.Quarters] = new Dictionary<string, string>
                {
                    { "'올' q{1,2,3,4} '분기'", GetSample("'올' q{1,2,3,4} '분기'")},
                    { "yyyy'년 올' q{1,2,3,4} '분기'", GetSample("yyyy'년 올' q{1,2,3,4} '분기'")},
                };
                break;
            case DateLabelCulture.Chinese:
                _formatsAndExamples[TimescaleUnits.Quarters] = new Dictionary<string, string>
                {
                    { "q{第一,第二,第三,第四}'季度'", GetSample("q{第一,第二,第三,第四}'季度'")},
                    { "yyyy'年'q{第一,第二,第三,第四}'季度'", GetSample("yyyy'年'q{第一,第二,第三,第四}'季度'")}
                };
                break;
            case DateLabelCulture.Japanese:
                _formatsAndExamples[TimescaleUnits.Quarters] = new Dictionary<string, string>
                {
                    { "q{第1,第2,第3,第4}'四半期'", GetSample("q{第1,第2,第3,第4}'四半期'")},
                    { "yyyy'年' q{第1,第2,第3,第4}'四半期'", GetSample("yyyy'年' q{第1,第2,第3,第4}'四半期'") }
                };
                break;
            case DateLabelCulture.English:
                _formatsAndExamples[TimescaleUnits.Quarters] = new Dictionary<string, string>
                {
                    { "q{1st,2nd,3rd,4th} 'Quarter'", GetSample("q{1st,2nd,3rd,4th} 'Quarter'")},
                    { "'Qtr' q, yyyy", GetSample("'Qtr' q, yyyy")}
                };
                break;
        }
        // Appends the numeric quarter formats. Japanese gets four and every other culture five, so
        // these keys must not collide with the leading entries of any language.
        if (culture.Name.StartsWith("ja"))
        {
            _formatsAndExamples[TimescaleUnits.Quarters].Add("'Qtr' q", GetSample("'Qtr' q"));
            _formatsAndExamples[TimescaleUnits.Quarters].Add("\\'yy 'Q'q", GetSample("\\'yy 'Q'q"));
            _formatsAndExamples[TimescaleUnits.Quarters].Add("'Q'q", GetSample("'Q'q"));
            _formatsAndExamples[TimescaleUnits.Quarters].Add("q", GetSample("q"));
        }
        else
        {
            _formatsAndExamples[TimescaleUnits.Quarters].Add("'Qtr' q", GetSample("'Qtr' q"));
            _formatsAndExamples[TimescaleUnits.Quarters].Add("'Q'q \\'yy", GetSample("'Q'q \\'yy"));
            _formatsAndExamples[TimescaleUnits.Quarters].Add("'Q'q", GetSample("'Q'q"));
            _formatsAndExamples[TimescaleUnits.Quarters].Add("q", GetSample("q"));
            _formatsAndExamples[TimescaleUnits.Quarters].Add("q'Q'yy", GetSample("q'Q'yy"));
        }

        // Half years
        _formatsAndExamples[TimescaleUnits.HalfYears] = new Dictionary<string, string>();
        // Each language gets a complete half-year list. The Japanese list has one entry fewer than
        // the others.
        switch (language)
        {
            case DateLabelCulture.Korean:
                _formatsAndExamples[TimescaleUnits.HalfYears] = new Dictionary<string, string>
                {
                    { "'년' h{상,하}'반기'", GetSample("'년' h{상,하}'반기'")},
                    { "yyyy'년' h{상,하}'반기'", GetSample("yyyy'년' h{상,하}'반기'")},
                    { "h{상,하}'반기'", GetSample("h{상,하}'반기'")},
                    { "'H'h \\'yy", GetSample("'H'h \\'yy")},
                    { "'H'h", GetSample("'H'h")},
                    { "h", GetSample("h")},
                    { "h'H'yy", GetSample("h'H'yy")}
                };
                break;
            case DateLabelCulture.Chinese:
                _formatsAndExamples[TimescaleUnits.HalfYears] = new Dictionary<string, string>
                {
                    { "h{上,下}'半年'", GetSample("h{上,下}'半年'")},
                    { "yyyy'年'h{上,下}'半'", GetSample("yyyy'年'h{上,下}'半'")},
                    { "h{上,下}'半'", GetSample("h{上,下}'半'")},
                    { "'H'h \\'yy", GetSample("'H'h \\'yy")},
                    { "'H'h", GetSample("'H'h")},
                    { "h", GetSample("h")},
                    { "h'H'yy", GetSample("h'H'yy")}
                };
                break;
            case DateLabelCulture.Japanese:
                _formatsAndExamples[TimescaleUnits.HalfYears] = new Dictionary<string, string>
                {
                    { "h{上,下}'半期'", GetSample("h{上,下}'半期'")},
                    { "yyyy'年' h{上,下}'期'", GetSample("yyyy'年' h{上,下}'期'")},
                    { "h{上,下}'期'", GetSample("h{上,下}'期'")},
                    { "\\'yy 'H'h", GetSample("\\'yy 'H'h")},
                    { "'H'h", GetSample("'H'h")},
                    { "h", GetSample("h")},
                };
                break;
            case DateLabelCulture.English:
                _formatsAndExamples[TimescaleUnits.HalfYears] = new Dictionary<string, string>
                {
                    { "h{1st,2nd} 'Half'", GetSample("h{1st,2nd} 'Half'")},
                    { "'Half' h, yyyy", GetSample("'Half' h, yyyy")},
                    { "'Half' h", GetSample("'Half' h")},
                    { "'H'h \\'yy", GetSample("'H'h \\'yy")},
                    { "'H'h", GetSample("'H'h")},
                    { "h", GetSample("h")},
                    { "h'H'yy", GetSample("h'H'yy")}
                };
                break;
        }

        // Years
        _formatsAndExamples[TimescaleUnits.Years] = new Dictionary<string, string>
        {
            {"yyyy", GetSample("yyyy")}, 
            {"\\'yy", GetSample("\\'yy")}, 
            {"yy", GetSample("yy")}, 
            {"sy", GetSample("sy")}, 
        };
    }
    /// <summary>
    /// Renders the current local time with the format through TimescaleHelper and appends the
    /// optional suffix. An empty format yields the localized "(none)" item text instead of a
    /// formatted date. Example: GetSample("uu", " (00...23)") returns the formatted time followed
    /// by " (00...23)".
    /// </summary>
    private string GetSample(string format, string common = null)
    {
        // The length check means an empty format never reaches TimescaleHelper.Format. The
        // localizer call supplies "(none)" as its fallback text.
        string result = format.Length > 0 ? TimescaleHelper.Format(DateTime.Now, format, CultureInfo.CurrentCulture) : C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "NoneListItem", "(none)");
        // A null suffix leaves the rendered text unchanged. An empty suffix is appended with no
        // visible effect.
        if (common != null)
        {
            result += common;
        }
        return result;
    }
    /// <summary>
    /// Returns a new list on each call, so callers can change it without touching the table. An
    /// unknown unit would throw KeyNotFoundException, but SetFormatsAndExamples fills all nine
    /// units.
    /// </summary>
    private List<string> GetFormats(TimescaleUnits units)
    {
        return new List<string>(this._formatsAndExamples[units].Keys);
    }
    /// <summary>
    /// Values enumerate in the same order as Keys, so the example at index i belongs to the format
    /// at index i from GetFormats.
    /// </summary>
    private List<string> GetExamples(TimescaleUnits units)
    {
        return new List<string>(this._formatsAndExamples[units].Values);
    }

    /// <summary>
    /// Maps each of the nine units to its localized display name. Each lookup supplies English
    /// fallback text.
    /// </summary>
    private Dictionary<TimescaleUnits, string> GetTimeScaleUnitsDictionary()
    {
        Dictionary<TimescaleUnits, string> dictionary = new Dictionary<TimescaleUnits, string>
        {
            { TimescaleUnits.Minutes, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TimeScaleUnits_Minutes", "Minutes")},
            { TimescaleUnits.Hours, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TimeScaleUnits_Hours", "Hours")},
            { TimescaleUnits.Days, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TimeScaleUnits_Days", "Days")},
            { TimescaleUnits.Weeks, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TimeScaleUnits_Weeks", "Weeks")},
            { TimescaleUnits.ThirdsOfMonths, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TimeScaleUnits_ThirdsOfMonths", "Thirds Of Months")},
            { TimescaleUnits.Months, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TimeScaleUnits_Months", "Months")},
            { TimescaleUnits.Quarters, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TimeScaleUnits_Quarters", "Quarters")},
            { TimescaleUnits.HalfYears, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TimeScaleUnits_HalfYears", "Half Years")},
            { TimescaleUnits.Years, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TimeScaleUnits_Years", "Years")}
        };
        return dictionary;
    }
    /// <summary>
    /// Localized names for the label instants, built fresh on each call.
    /// </summary>
    private Dictionary<ScaleLabelInstant, string> GetScaleLabelInstants()
    {
        Dictionary<ScaleLabelInstant, string> dictionary = new Dictionary<ScaleLabelInstant, string>
        {
            { ScaleLabelInstant.Start, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ScaleLabelInstant_Start", "Start")},
            { ScaleLabelInstant.End,C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ScaleLabelInstant_End", "End")},
            { ScaleLabelInstant.Middle, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ScaleLabelInstant_Middle", "Middle")},
            { ScaleLabelInstant.Range, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ScaleLabelInstant_Range", "Range")},
            { ScaleLabelInstant.RangeOverlapped, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ScaleLabelInstant_RangeOverlapped", "Range Overlapped")}
        };
        return dictionary;
    }
    /// <summary>
    /// Localized names for the three label alignments, built fresh on each call.
    /// </summary>
    private Dictionary<ScaleLabelAlignment, string> GetScaleLabelAlignment()
    {
        Dictionary<ScaleLabelAlignment, string> dictionary = new Dictionary<ScaleLabelAlignment, string>
        {
            { ScaleLabelAlignment.Left, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ScaleLabelAlignment_Left", "Left")},
            { ScaleLabelAlignment.Center, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ScaleLabelAlignment_Center", "Center")},
            { ScaleLabelAlignment.Right, C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ScaleLabelAlignment_Right", "Right")}
        };
        return dictionary;
    }

    
    /// <summary>
    /// Applies the edited state only when the tier units pass IsUnitSizeMatch. If they fail, the
    /// dialog stays open after the message box so the user can correct them.
    /// </summary>
    internal override void ApplyAndClose(object obj)
    {
        // Validation comes first, so an invalid edit never starts an update on the gantt view.
        if (IsUnitSizeMatch())               
        {
            _ganttView.BeginUpdate();
            // The previous state is read from the view before the command executes, so it captures
            // the settings in effect before this dialog's changes are applied.
            TimescaleState previousState = new TimescaleState(_ganttView);
            // The command receives both the earlier state and the edited state, rather than the
            // dialog writing tier settings to the view itself.
            TimescaleChangeCommand cmd = new TimescaleChangeCommand(_ganttView, previousState, _timeScaleData);
            cmd.Execute();
            // Closing happens only after the command has executed.
            this.CloseCommand.Execute(obj);
        }
        else
        {
            // Explains the failed unit check; the text and title are localized with English
            // fallbacks.
            MessageBox.Show(C1Localizer.GetString("C1.WPF.GanttView.4", "TimeScaleDialog", "Error_UnitSizeMismatch", "Unit size mismatch: An upper tier has less time per tick\nthan one of the tiers below it."),
                            C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "Title_TimeScale", "Timescale"),
                            MessageBoxButton.OK);                
        }
    }

    /// <summary>
    /// Closes at most one open drop-down per call and returns false when it did, so true means
    /// nothing was open. Combo boxes are checked before color pickers, so a color picker is closed
    /// only on a call that finds no combo box open.
    /// </summary>
    internal override bool TryCloseDropDowns(UserControl target)
    {
        // The "as" cast gives null for any control that is not TimescaleOptions; the calls below
        // then operate on that null reference.
        TimescaleOptions options = target as TimescaleOptions;
        // Both queries are deferred, so the IsDropDownOpen filter runs while the loops enumerate.
        // The color picker query is never enumerated when a combo box was open.
        var comboBoxes = options.GetChildren<C1ComboBox>().Where(c => c.IsDropDownOpen);
        var colorPickers = options.GetChildren<C1ColorPicker>().Where(c => c.IsDropDownOpen);
        // The loop body returns on its first pass, so only the first open combo box found is
        // closed.
        foreach (var box in comboBoxes)
        {
            box.IsDropDownOpen = false;
            return false;
        }
        // Reached only when no combo box was open. Again only the first open color picker is
        // closed.
        foreach (var box in colorPickers)
        {
            box.IsDropDownOpen = false;
            return false;
        }
        // No drop-down was open, so the caller may go ahead.
        return true;
    }
}
