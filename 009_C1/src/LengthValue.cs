using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The LengthValue structure represents a measurement in a defined unit.
/// </summary>
internal struct LengthValue
{
  /// <summary>
  /// Represents a zero <see cref="LengthValue"/> in document units.
  /// </summary>
  public static readonly LengthValue Empty = new LengthValue(0.0f, LengthUnit.Doc);
  /// <summary>
  /// Represents the number of millimeters per inch.
  /// </summary>
  public const float MillimetresPerInch = 25.4f;
  /// <summary>
  /// Represents the number of document units per inch.
  /// </summary>
  public const float DocumentUnitsPerInch = 300f;
  /// <summary>
  /// Represents the number of typographic points per inch.
  /// </summary>
  public const float PointsPerInch = 72f;
  /// <summary>
  /// Represents the number of twips per inch.
  /// </summary>
  public const float TwipsPerInch = 1440f;
  /// <summary>
  /// Represents the number of picas per inch.
  /// </summary>
  public const float PicasPerInch = 6f;
  /// <summary>
  /// Represents the number of centimeters per inch.
  /// </summary>
  public const float CentimetresPerInch = 2.54f;
  /// <summary>
  /// Represents the number of display units per inch.
  /// </summary>
  public const float DisplayUnitsPerInch = 75f;
  /// <summary>
  /// Represents the number of device-independent pixels per inch.
  /// </summary>
  public const float DipsPerInch = 96f;
  /// <summary>
  /// Contains the measurement unit strings.
  /// </summary>
  private static readonly string[] _unitsToStrings = new string[10]
  {
    "doc",
    "in",
    "mm",
    "pc",
    "pt",
    "tw",
    "inhs",
    "dsp",
    "cm",
    "dip"
  };
  /// <summary>
  /// Maps the measurement unit strings to units.
  /// </summary>
  private static readonly Dictionary<string, LengthUnit> _stringsToUnits = new Dictionary<string, LengthUnit>()
  {
    {
      "doc",
      LengthUnit.Doc
    },
    {
      "in",
      LengthUnit.Inch
    },
    {
      "mm",
      LengthUnit.Millimeter
    },
    {
      "pc",
      LengthUnit.PicaPoint
    },
    {
      "pt",
      LengthUnit.TypographicPoint
    },
    {
      "tw",
      LengthUnit.Twip
    },
    {
      "inhs",
      LengthUnit.InchHighSpeed
    },
    {
      "dsp",
      LengthUnit.DisplayPixel
    },
    {
      "cm",
      LengthUnit.Centimeter
    },
    {
      "dip",
      LengthUnit.DependencyPixel
    }
  };
  private static string TYPE_FROM_STRING_MISMATCH = "String [{0}] does not represent an instance of type [{1}].";
  private float _value;
  private LengthUnit _unit;

  /// <summary>
  /// Initializes a new instance of the <see cref="LengthValue"/> structure.
  /// </summary>
  /// <param name="measurementString">A string that specifies the value and unit for the <see cref="LengthValue"/>.</param>
  public LengthValue(string measurementString)
  {
    // The parse writes both fields directly. On failure the constructor throws instead of leaving
    // a zero value.
    if (LengthValue.TryParse(measurementString, out this._value, out this._unit))
      return;
    throw new Exception(string.Format(LengthValue.TYPE_FROM_STRING_MISMATCH, measurementString, typeof (LengthValue)));
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="LengthValue"/> structure.
  /// </summary>
  /// <param name="value">The size of the <see cref="LengthValue"/>, specified in the <see cref="Unit"/>.</param>
  /// <param name="unit">Specifies the unit of measure for the new <see cref="LengthValue"/>.</param>
  public LengthValue(float value, LengthUnit unit)
  {
    this._value = value;
    this._unit = unit;
  }

  /// <summary>
  /// Returns a string representation of the <see cref="LengthValue"/>. 
  /// </summary>
  /// <returns>A string representation of the <see cref="LengthValue"/>. </returns>
  public override string ToString() => this._value.ToString(CultureInfo.InvariantCulture) + LengthValue.GetSuffix(this._unit);

  /// <param name="toUnit"> The unit of the value which will be converted to. </param>
  public float ConvertTo(LengthUnit toUnit) => LengthValue.ConvertUnits(this._value, this._unit, toUnit);

  /// <summary>
  /// Gets the actual size of the <see cref="LengthValue"/>, specified in the <see cref="Unit"/>.
  /// </summary>
  /// <returns>The 32-bit floating-point number that represents the amount of unit of width specified in the <see cref="LengthValue"/>.</returns>
  public float Value => this._value;

  /// <summary>
  /// Specifies the unit of measure for this <see cref="LengthValue"/>.
  /// </summary>
  /// <returns>Specifies the unit of measure for this <see cref="LengthValue"/>.</returns>
  public LengthUnit Unit => this._unit;

  /// <summary>
  /// Returns <see cref="LengthUnit"/> equivalent of a unit string.
  /// </summary>
  /// <param name="unitString">String that represents a <see cref="LengthUnit"/>.</param>
  /// <param name="unit"><see cref="LengthUnit"/>.</param>
  /// <returns>True if a <see cref="LengthUnit"/> is returned successfully.</returns>
  public static bool TryParseUnit(string unitString, ref LengthUnit unit)
  {
    if (string.IsNullOrEmpty(unitString))
      return false;
    // The unit table keys are lower case, so "MM" and "mm" both match.
    unitString = unitString.ToLower();
    return LengthValue._stringsToUnits.TryGetValue(unitString, out unit);
  }

  /// <summary>
  /// Gets the string for the passed in unit.
  /// </summary>
  /// <param name="unit">The <see cref="LengthUnit"/>.</param>
  /// <returns>A string that represents the unit.</returns>
  public static string GetSuffix(LengthUnit unit) => LengthValue._unitsToStrings[(int) unit];

  /// <summary>
  /// Conversion to a string uses the same format as ToString. Conversion from a string throws on
  /// invalid input.
  /// </summary>
  public static implicit operator string(LengthValue value) => value.ToString();

  public static implicit operator LengthValue(string value) => new LengthValue(value);

  /// <summary>
  /// Parses string into unit and value component.
  /// </summary>
  /// <param name="s">The string to parse.</param>
  /// <param name="value">The value component.</param>
  /// <param name="unit">The unit component.</param>
  /// <returns>True if the string is parsed successfully.</returns>
  public static bool TryParse(string s, out float value, out LengthUnit unit)
  {
    value = 0.0f;
    unit = LengthUnit.Doc;
    if (string.IsNullOrEmpty(s))
      return false;
    // Walks back over trailing letters to find where the unit starts. For example, "12.5mm" splits
    // into "12.5" and "mm".
    int index = s.Length - 1;
    while (index >= 0 && char.IsLetter(s, index))
      --index;
    // A string made only of letters has no number and fails.
    if (index < 0)
      return false;
    // The number is read with the invariant culture, so the decimal separator is always a dot. The
    // unit match ignores case.
    if (!float.TryParse(s.Substring(0, index + 1), NumberStyles.Any, CultureInfo.InvariantCulture, out value) || !LengthValue.TryParseUnit(s.Substring(index + 1), ref unit))
      return false;
    return true;
  }

  /// <summary>
  /// Return a <see cref="LengthValue"/> value given a string representation of the class instance.
  /// If the representation is not possible <see cref="Empty"/> is returned.
  /// </summary>
  /// <param name="s">String to parse.</param>
  /// <param name="measureSupportedUnit">Out argument <see cref="LengthValue"/>.</param>
  /// <returns>True if a <see cref="LengthValue"/> is returned successfully.</returns>
  public static bool TryParse(
    string s,
    out LengthValue measureSupportedUnit)
  {
    float value;
    LengthUnit unit;
    if (LengthValue.TryParse(s, out value, out unit))
    {
      measureSupportedUnit = new LengthValue(value, unit);
      return true;
    }
    measureSupportedUnit = LengthValue.Empty;
    return false;
  }

  /// <summary>
  /// Return a <see cref="LengthValue"/> value given a string representation of the class instance.
  /// If the representation is not possible an exception is thrown.
  /// </summary>
  /// <param name="s">String to parse.</param>
  public static LengthValue Parse(string s)
  {
    LengthValue measureSupportedUnit;
    if (LengthValue.TryParse(s, out measureSupportedUnit))
      return measureSupportedUnit;
    throw new Exception(string.Format(LengthValue.TYPE_FROM_STRING_MISMATCH, s, typeof (LengthValue)));
  }

  /// <summary>
  /// Treats value as a count of pixels at dpi pixels per inch and returns that length in toUnit.
  /// For example, 96 at 96 dpi gives 300 in Doc. Infinities pass through unchanged.
  /// </summary>
  public static float ConvertFromPixels(float value, float dpi, LengthUnit toUnit)
  {
    if (double.IsPositiveInfinity(value) || double.IsNegativeInfinity(value))
      return value;
    switch (toUnit)
    {
      case LengthUnit.Doc:
        return value * LengthValue.DocumentUnitsPerInch / dpi;
      case LengthUnit.Inch:
        return value / dpi;
      case LengthUnit.InchHighSpeed:
        // InchHighSpeed counts 100 units per inch. It has no constant of its own.
        return value * 100f / dpi;
      case LengthUnit.Millimeter:
        return value * LengthValue.MillimetresPerInch / dpi;
      case LengthUnit.PicaPoint:
        return value * LengthValue.PicasPerInch / dpi;
      case LengthUnit.TypographicPoint:
        return value * LengthValue.PointsPerInch / dpi;
      case LengthUnit.Twip:
        return value * LengthValue.TwipsPerInch / dpi;
      case LengthUnit.DisplayPixel:
        return value * LengthValue.DisplayUnitsPerInch / dpi;
      case LengthUnit.Centimeter:
        return value * LengthValue.CentimetresPerInch / dpi;
      case LengthUnit.DependencyPixel:
        return value * LengthValue.DipsPerInch / dpi;
      default:
        throw new ArgumentException();
    }
  }

  /// <summary>
  /// Turns a length in fromUnit into pixels at dpi pixels per inch. For example, 72 points at 96
  /// dpi gives 96.
  /// </summary>
  public static float ConvertToPixels(float value, LengthUnit fromUnit, float dpi)
  {
    if (double.IsPositiveInfinity(value) || double.IsNegativeInfinity(value))
      return value;
    switch (fromUnit)
    {
      case LengthUnit.Doc:
        return value / LengthValue.DocumentUnitsPerInch * dpi;
      case LengthUnit.Inch:
        return value * dpi;
      case LengthUnit.InchHighSpeed:
        return value / 100f * dpi;
      case LengthUnit.Millimeter:
        return value / LengthValue.MillimetresPerInch * dpi;
      case LengthUnit.PicaPoint:
        return value / LengthValue.PicasPerInch * dpi;
      case LengthUnit.TypographicPoint:
        return value / LengthValue.PointsPerInch * dpi;
      case LengthUnit.Twip:
        return value / LengthValue.TwipsPerInch * dpi;
      case LengthUnit.DisplayPixel:
        return value / LengthValue.DisplayUnitsPerInch * dpi;
      case LengthUnit.Centimeter:
        return value / LengthValue.CentimetresPerInch * dpi;
      case LengthUnit.DependencyPixel:
        return value / LengthValue.DipsPerInch * dpi;
      default:
        throw new ArgumentException();
    }
  }

  /// <summary>
  /// Determines the value conversion, given incoming value, its unit and a unit to 
  /// convert to.
  /// </summary>
  /// <param name="value">Incoming value.</param>
  /// <param name="fromUnit">Unit of value parameter.</param>
  /// <param name="toUnit">Unit to convert to.</param>
  /// <returns>Float value of converted Value.</returns>
  public static float ConvertUnits(float value, LengthUnit fromUnit, LengthUnit toUnit)
  {
    // Infinite values and same-unit requests are returned unchanged. An unknown unit throws
    // ArgumentException.
    if (fromUnit == toUnit || double.IsPositiveInfinity(value) || double.IsNegativeInfinity(value))
      return value;
    // Converts to inches first, then from inches to the target unit. For example, 150 Doc is 0.5
    // inch, which gives 36 points.
    float inches = 0.0f;
    switch (fromUnit)
    {
      case LengthUnit.Doc:
        inches = value / LengthValue.DocumentUnitsPerInch;
        break;
      case LengthUnit.Inch:
        inches = value;
        break;
      case LengthUnit.InchHighSpeed:
        inches = value / 100f;
        break;
      case LengthUnit.Millimeter:
        inches = value / LengthValue.MillimetresPerInch;
        break;
      case LengthUnit.PicaPoint:
        inches = value / LengthValue.PicasPerInch;
        break;
      case LengthUnit.TypographicPoint:
        inches = value / LengthValue.PointsPerInch;
        break;
      case LengthUnit.Twip:
        inches = value / LengthValue.TwipsPerInch;
        break;
      case LengthUnit.DisplayPixel:
        inches = value / LengthValue.DisplayUnitsPerInch;
        break;
      case LengthUnit.Centimeter:
        inches = value / LengthValue.CentimetresPerInch;
        break;
      case LengthUnit.DependencyPixel:
        inches = value / LengthValue.DipsPerInch;
        break;
      default:
        throw new ArgumentException();
    }
    switch (toUnit)
    {
      case LengthUnit.Doc:
        return inches * LengthValue.DocumentUnitsPerInch;
      case LengthUnit.Inch:
        return inches;
      case LengthUnit.InchHighSpeed:
        return inches * 100f;
      case LengthUnit.Millimeter:
        return inches * LengthValue.MillimetresPerInch;
      case LengthUnit.PicaPoint:
        return inches * LengthValue.PicasPerInch;
      case LengthUnit.TypographicPoint:
        return inches * LengthValue.PointsPerInch;
      case LengthUnit.Twip:
        return inches * LengthValue.TwipsPerInch;
      case LengthUnit.DisplayPixel:
        return inches * LengthValue.DisplayUnitsPerInch;
      case LengthUnit.Centimeter:
        return inches * LengthValue.CentimetresPerInch;
      case LengthUnit.DependencyPixel:
        return inches * LengthValue.DipsPerInch;
      default:
        throw new ArgumentException();
    }
  }
}
