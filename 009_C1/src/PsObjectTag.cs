using System;
using GrapeCity.Documents.PostScript;

#nullable disable

/// <summary>Represents an object in Postscript language.</summary>
internal abstract class PsObjectTag : IEquatable<PsObjectTag>
{
  /// <summary>Gets the type of the Postscript object.</summary>
  private readonly PsObjectType objectType;

  /// <summary>Checks if the current object is equal to another one.</summary>
  /// <param name="other">Another object.</param>
  /// <returns>True if the current and the other object are equal, otherwise - false.</returns>
  public abstract bool Equals(PsObjectTag other);

  /// <summary>
  /// The type is fixed here and never changes afterwards because the field is readonly. The
  /// internal constructor limits subclasses to this assembly.
  /// </summary>
  internal PsObjectTag(PsObjectType objectType) => this.objectType = objectType;

  /// <summary>
  /// ToString prints this value in angle brackets, so a subclass without its own ToString shows
  /// only its type.
  /// </summary>
  public PsObjectType ObjectType => this.objectType;

  /// <summary>Checks if the current object is equal to another one.</summary>
  /// <param name="obj">Another object.</param>
  /// <returns>True if the current and the other object are equal, otherwise - false.</returns>
  public override bool Equals(object obj) => obj is PsObjectTag && this.Equals((PsObjectTag) obj);

  public override int GetHashCode() => base.GetHashCode();

  /// <summary>Gets string representation of the Postscript object.</summary>
  /// <returns>String representation of the Postscript object.</returns>
  public override string ToString() => string.Format("<{0}>", this.objectType);
}
