/*
 * Exposes a component as a read-only property of itself, typed as the given component type; two
 * such descriptors are equal when their component type and name match.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using C1.LiveLinq;

internal class IdentityPropertyDescriptor : PropertyDescriptorBase2 {
  readonly Type componentType;

  public override Type PropertyType {
    get { return componentType; }
  }

  public override Type ComponentType {
    get { return this.componentType; }
  }

  public IdentityPropertyDescriptor(Type componentType, string name) : base(name, EmptyArray<Attribute>.Instance) {
    this.componentType = componentType;
  }

  protected override void SetValueCore(object component, object value) {
    throw new NotSupportedException();
  }

  /// <summary>
  /// Returns the component unchanged, so reading this property yields the object it was read from.
  /// </summary>
  protected override object GetValueCore(object component) {
    return component;
  }

  public override bool ShouldSerializeValue(object component) {
    return false;
  }

  public override bool SupportsChangeEvents {
    get { return false; }
  }

  public override bool IsReadOnly {
    get { return true; }
  }

  public override bool Equals(object obj) {
    return Equals(obj as IdentityPropertyDescriptor);
  }

  public bool Equals(IdentityPropertyDescriptor that) {
    if (that == null) return false;
    // Equality uses only component type and name, and GetHashCode XORs the hashes of the same two
    // values, so equal descriptors hash alike.
    return this.ComponentType == that.ComponentType && that.Name == this.Name;
  }

  public override int GetHashCode() {
    return this.ComponentType.GetHashCode() ^ this.Name.GetHashCode();
  }
}
