/*
 * Holds a static table of the five Japanese eras from 1868 on, each with an id, an inclusive date
 * range and kanji and romaji names. When the type is first used, the static constructor binds a
 * new JapaneseCalendar to a ja-JP culture. It then walks the calendar's era ids and overwrites any
 * table name still holding a "?" or "??" placeholder with the name the culture reports.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Reflection;


class JapaneseEra : ICloneable
{
    public int Id { get; private set; }
    public DateTime StartDate { get; private set; }
    public DateTime EndDate { get; private set; }
    public string KanjiName { get; private set; }
    public string RomajiName { get; private set; }
    public string KanjiAbbreviation { get; private set; }
    public string RomajiAbbreviation { get; private set; }

    public static readonly DateTime EarliestDate = new DateTime(1868, 9, 8);
    /// <summary>
    /// Each EndDate is one tick before the next era's StartDate, so no date falls in two eras. For
    /// example, 1989-01-08 00:00 is in Heisei, not Showa.
    /// </summary>
    public bool Contains(DateTime date)
    {
        return date >= StartDate && date <= EndDate;
    }
    public static JapaneseCalendar Calendar { get; private set; }
    public static readonly JapaneseEra[] Eras = new JapaneseEra[]
    {
        new JapaneseEra(1, new DateTime(1868, 9, 8), new DateTime(1912, 7, 30).AddTicks(-1), "明治", "明", "Meiji", "M"),
        new JapaneseEra(2, new DateTime(1912, 7, 30), new DateTime(1926, 12, 25).AddTicks(-1), "大正", "大", "Taisho", "T"),
        new JapaneseEra(3, new DateTime(1926, 12, 25), new DateTime(1989, 1, 8).AddTicks(-1), "昭和", "昭", "Showa", "S"),
        new JapaneseEra(4, new DateTime(1989, 1, 8), new DateTime(2019, 5, 1).AddTicks(-1), "平成", "平", "Heisei", "H"),
        new JapaneseEra(5, new DateTime(2019, 5, 1), new DateTime(2088, 1, 1).AddTicks(-1), "令和", "令", "Reiwa", "R"),
    };
    public JapaneseEra(int eraNumber, DateTime startDate, DateTime endDate, string eraName,
        string eraNameAbbreviated, string eraNameAlphabet, string eraNameAlphabetAbbreviated)
    {
        Id = eraNumber;
        StartDate = startDate;
        EndDate = endDate;
        KanjiName = eraName;
        KanjiAbbreviation = eraNameAbbreviated;
        RomajiName = eraNameAlphabet;
        RomajiAbbreviation = eraNameAlphabetAbbreviated;
    }

    static JapaneseEra()
    {
        // Static field initializers run before this body, so Eras is already filled when
        // FillEasName searches it.
        if (Calendar == null)
        {
            FillEasName();
        }
    }

    public object Clone()
    {
        return MemberwiseClone();
    }

    public override string ToString()
    {
        return KanjiName;
    }

    static void FillEasName()
    {
        // establish our own calendar with custom era names

        Calendar = new JapaneseCalendar();
        
        CultureInfo culture = new CultureInfo("ja-JP");
        culture.DateTimeFormat.Calendar = Calendar;
        var dfi = culture.DateTimeFormat;
        // The names and nAbbrs arrays are built in ascending id order, so index i matches keys[i].
        // The abbrs array is read by the same index, so it must have at least keys.Length entries.
        // First throws if the calendar reports an id that is not in the table.
        var keys = Calendar.Eras.OrderBy(a => a).ToArray();
        var abbrs = dfi.GetAbbreviatedEraNames(keys.Length);
        var nAbbrs = keys.Select(k => dfi.GetAbbreviatedEraName(k)).ToArray();
        var names = keys.Select(k => dfi.GetEraName(k)).ToArray();
        for (int i = 0; i < keys.Length; i++)
        {
            int key = keys[i];
            var era = Eras.First(e => e.Id == key);

            if (era.KanjiName == "??")
            {
                era.KanjiName = names[i];
            }
            if (era.RomajiAbbreviation == "?")
            {
                era.RomajiAbbreviation = abbrs[i];
            }
            if (era.KanjiAbbreviation == "?")
            {
                era.KanjiAbbreviation = nAbbrs[i];
            }
        }
    }
}
static class EraExtensions
{
    internal static string[] GetAbbreviatedEraNames(this DateTimeFormatInfo dtfi, int count)
    {
        // Returns the non-public AbbreviatedEnglishEraNames array as is, regardless of count.
        PropertyInfo pi = dtfi.GetType().GetProperty("AbbreviatedEnglishEraNames", BindingFlags.NonPublic | BindingFlags.Instance);
        if (pi != null)
        {
            return (string[]) pi.GetValue(dtfi, null);
        }

        // Without that property, the result has count entries of "?", with the first five replaced
        // by M, T, S, H and R; for count 3 it is M, T, S.
        var l = Enumerable.Repeat("?", count).ToArray();
        if (count > 0) l[0] = "M";
        if (count > 1) l[1] = "T";
        if (count > 2) l[2] = "S";
        if (count > 3) l[3] = "H";
        if (count > 4) l[4] = "R";

        return l;
    }
}
