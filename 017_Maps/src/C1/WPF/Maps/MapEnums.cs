using System;
using System.ComponentModel;

namespace C1.WPF.Maps
{
    /// <summary>
    /// Specifies how images are cached.
    /// </summary>
    public enum ImageCacheMode
    {
        /// <summary>Images are cached in memory.</summary>
        Memory = 0,
        /// <summary>Images are cached in local files.</summary>
        LocalFile = 1,
        /// <summary>Images are not cached.</summary>
        None = 2,
    }

    /// <summary>
    /// Specifies the position of a label.
    /// </summary>
    [Flags]
    public enum LabelPosition
    {
        /// <summary>Center.</summary>
        Center = 0,
        /// <summary>Left.</summary>
        Left = 1,
        /// <summary>Right.</summary>
        Right = 2,
        /// <summary>Top.</summary>
        Top = 3,
        /// <summary>Bottom.</summary>
        Bottom = 4,
    }

    /// <summary>
    /// Specifies the visibility of a label.
    /// </summary>
    public enum LabelVisibility
    {
        /// <summary>The label hides automatically.</summary>
        AutoHide = 0,
        /// <summary>The label is hidden.</summary>
        Hidden = 1,
        /// <summary>The label is visible.</summary>
        Visible = 2,
    }

    /// <summary>
    /// Specifies the format of latitude/longitude values.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Please use the LongLatFormat instead.")]
    public enum LatLongFormat
    {
        /// <summary>Signed degrees.</summary>
        SignedDegrees = 0,
        /// <summary>Degrees and minutes.</summary>
        DegreesMinutes = 1,
        /// <summary>Degrees, minutes and seconds.</summary>
        DegreesMinutesSeconds = 2,
    }

    /// <summary>
    /// Specifies the format of longitude/latitude values.
    /// </summary>
    public enum LongLatFormat
    {
        /// <summary>Signed degrees.</summary>
        SignedDegrees = 0,
        /// <summary>Degrees and minutes.</summary>
        DegreesMinutes = 1,
        /// <summary>Degrees, minutes and seconds.</summary>
        DegreesMinutesSeconds = 2,
    }

    /// <summary>
    /// Specifies the style of the map tiles.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum MapStyle
    {
        /// <summary>Aerial tiles.</summary>
        Aerial = 0,
        /// <summary>Aerial tiles with labels.</summary>
        AerialWithLabels = 1,
        /// <summary>Road tiles.</summary>
        Road = 2,
    }
}
