/*
 * Abstract base for RTF style sheet entries, holding what the style subclasses share: name,
 * display name, culture, id, priority, sort order and base style. Initialize sets the culture to
 * the current UI culture and the id to -1, the value the subclass readers test to see that no id
 * has been read yet. Reset runs Initialize again but leaves the other fields unchanged.
 */
using System.Globalization;

/// <summary>
/// Base class of RTF style.
/// </summary>
internal abstract class Style2 : RtfNode2
{
    // Declarations
    private CultureInfo cultureInfo;
    private Style2 basedOnStyle;
    private string displayName;
    private string name;
    private int priority;
    private int sortOrder;
    private int id;

    /// <summary>
    /// Control word of this style kind.
    /// </summary>
    internal abstract string ElementName { get; }

    internal Style2()
    {
        this.Initialize();
    }

    internal Style2(RtfNode2 owner)
        : base(owner)
    {
        this.Initialize();
    }

    private void Initialize()
    {
        this.cultureInfo = System.Globalization.CultureInfo.CurrentUICulture;
        // -1 marks an unset id; StyleCollection.Add replaces any negative id with the next free
        // number.
        this.id = -1;
    }

    // Public Properties

    /// <summary>
    /// The name of the style.
    /// </summary>
    public string Name
    {
        get
        {
            // Name never returns null; an unset name reads as empty.
            if (this.name == null)
                return string.Empty;
            return this.name;
        }

        set
        {
            this.name = value;
        }
    }

    /// <summary>
    /// The name in Display.
    /// </summary>
    public string DisplayName
    {
        get
        {
            // Falls back to Name, so an unset display name reads the same as the style name.
            if (this.displayName == null)
                return this.Name;
            return this.displayName;
        }

        set
        {
            this.displayName = value;
        }
    }

    /// <summary>
    /// The name of the style as text.
    /// </summary>
    public string NameText
    {
        get
        {
            // Reads and writes the same field as Name.
            if (this.name == null)
                return "";
            return this.name;
        }

        set
        {
            this.name = value;
        }
    }
   
    /// <summary>
    /// The CultureInfo for formatting.
    /// </summary>
    public CultureInfo Culture
    {
        get
        {
            // Initialize fills this field, so the default culture is returned only after Culture
            // has been set to null.
            if (this.cultureInfo == null)
                return DefaultValues.DefaultCulture;
            return this.cultureInfo;
        }
        set
        {
            this.cultureInfo = value;
        }
    }

    /// <summary>
    /// Unique ID.
    /// </summary>
    internal int StyleId
    {
        get
        {
            return this.id;
        }

        set
        {
            this.id = value;
        }
    }

    internal int Priority
    {
        get
        {
            return this.priority;
        }

        set
        {
            this.priority = value;
        }
    }

    internal int SortOrder
    {
        get
        {
            return this.sortOrder;
        }

        set
        {
            this.sortOrder = value;
        }
    }

    internal Style2 BasedOn
    {
        get
        {
            return this.basedOnStyle;
        }

        set
        {
            this.basedOnStyle = value;
        }
    }

    internal override void Reset()
    {
        base.Reset();
        // Only the culture and the id are restored; name, priority, sort order and base style keep
        // their values.
        this.Initialize();
    }
}
