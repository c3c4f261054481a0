/*
 * Wraps a chain of property descriptors, root first, so that the whole chain reads and writes like
 * one property of the root component. The constructor flattens nested composites into one array,
 * and every accessor walks that array. Reads go from the root to the leaf, while writes recurse
 * down and copy value-type intermediates back on the way up. The component type comes from the
 * root segment and the property type from the leaf. Equality and hashing depend only on the
 * segments, and a PropertyPath built here hands back this instance as its cached descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using C1.LiveLinq.Metadata;

/// <summary>
/// Represents a chain of <see cref="PropertyDescriptor"/> objects as a single descriptor.
/// </summary>
internal sealed class CompositePropertyDescriptor : PropertyDescriptorBase2, IExpressionSource
{
    /// <summary>
    /// Segments run from root to leaf and hold no CompositePropertyDescriptor after construction,
    /// so index 0 takes the caller's component.
    /// </summary>
    private readonly PropertyDescriptor[] _pds;

    private static IEnumerable<PropertyDescriptor> Flatten(IEnumerable<PropertyDescriptor> pds)
    {
        return pds.SelectMany(FlattenPropertyDescriptors);
    }

    /// <summary>
    /// A composite inside a composite expands recursively into its own segments, so [A,
    /// composite(B, C)] becomes [A, B, C].
    /// </summary>
    private static IEnumerable<PropertyDescriptor> FlattenPropertyDescriptors(PropertyDescriptor pd)
    {
        CompositePropertyDescriptor composite = pd as CompositePropertyDescriptor;
        if (composite == null)
        {
            return new PropertyDescriptor[] { pd };
        }
        else
        {
            return Flatten(composite._pds);
        }
    }

    /// <summary>
    /// The sequence must not be empty, because Last() throws on an empty one; the attributes come
    /// from the leaf's property type.
    /// </summary>
    public CompositePropertyDescriptor(IEnumerable<PropertyDescriptor> pds)
        : base("CompositePropertyDescriptor", Attribute.GetCustomAttributes(pds.Last().PropertyType))
    {
        _pds = Flatten(pds).ToArray();
    }

    private PropertyDescriptor First
    {
        // Index Length - 1 holds the leaf segment.
        get { return _pds[_pds.Length - 1]; }
    }

    private PropertyDescriptor Last
    {
        // Index 0 holds the root segment, which accepts the outer component.
        get { return _pds[0]; }
    }

    public override Type ComponentType
    {
        get { return Last.ComponentType; }
    }

    public override Type PropertyType
    {
        get { return First.PropertyType; }
    }

    public override string Name
    {
        get
        {
            var sb = new StringBuilder();
            // Segments Customer, Address and City give "Customer.Address.City".
            for (int i = 0; i < _pds.Length; i++)
            {
                if (i > 0) sb.Append('.');
                sb.Append(_pds[i].Name);
            }

            return sb.ToString();
        }
    }

    public override bool IsBrowsable
    {
        get { return _pds.All(pd => pd.IsBrowsable); }
    }

    public override bool ShouldSerializeValue(object component)
    {
        // The leaf segment decides, applied to the object that owns it, which GetLast reaches.
        return First.ShouldSerializeValue(GetLast(component));
    }

    public override bool IsPublic
    {
        get { return _pds.All(pd => pd.IsPublic()); }
    }

    public override bool IsReadOnly
    {
        get
        {
            if (First.IsReadOnly)
            {
                return true; // The leaf property cannot be set.
            }

            // The loop walks from the root and checks every intermediate; each value type in the
            // chain has to be written back.
            for (int i = 0; i < _pds.Length - 1; i++)
            {
                if (!_pds[i].PropertyType.IsValueType) continue; // Only value types have to be written back to their owner.
                if (_pds[i].IsReadOnly)
                {
                    return true; // A value in the chain cannot be written back.
                }
            }

            return false;
        }
    }

    protected override object GetValueCore(object component)
    {
        object value = component;

        // Each segment's result becomes the component passed to the next segment.
        for (int i = 0; i < _pds.Length; i++)
        {
            value = _pds[i].GetValue(value);
        }

        return value;
    }

    protected override void SetValueCore(object component, object value)
    {
        SetValueCore(component, 0, value);
    }

    /// <summary>
    /// i is the segment handled at this depth, so the call at depth 0 receives the root component.
    /// </summary>
    private void SetValueCore(object component, int i, object value)
    {
        PropertyDescriptor pd = _pds[i];

        if (i < _pds.Length - 1)
        {
            object subComponent = pd.GetValue(component);

            SetValueCore(subComponent, i + 1, value);

            // GetValue on a struct property yields a boxed copy, so the change made deeper down
            // must be stored back into the owner or it is lost; with Bounds.Location.X, the
            // Location box is written into Bounds, then Bounds into the root.
            if (pd.PropertyType.IsValueType)
            {
                pd.SetValue(component, subComponent);
            }
        }
        else
        {
            pd.SetValue(component, value);
        }
    }

    private object GetLast(object component)
    {
        // The loop stops one segment short of the leaf, so the result is the leaf's owner.
        for (int i = 0; i < _pds.Length - 1; i++)
        {
            component = _pds[i].GetValue(component);
        }

        return component;
    }

    PropertyPath IExpressionSource.BuildExpression()
    {
        // A lone segment that can build its own path is asked for it directly.
        if (_pds.Length == 1 && _pds[0] is IExpressionSource)
        {
            return (_pds[0] as IExpressionSource).BuildExpression();
        }
        // Setting cachedDescriptor makes the path's ToDescriptor return this instance instead of a
        // new composite.
        return new PropertyPath(_pds) { cachedDescriptor = this };
    }

    public bool Equals(CompositePropertyDescriptor propertyDescriptor)
    {
        if (propertyDescriptor == null)
        {
            return false;
        }

        if (ReferenceEquals(propertyDescriptor, this))
        {
            return true;
        }

        // The comparison is order-sensitive, so A.B and B.A are unequal.
        return _pds.SequenceEqual(propertyDescriptor._pds);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        return Equals(obj as CompositePropertyDescriptor);
    }

    public override int GetHashCode()
    {
        int hash = 0;

        for (int i = 0; i < _pds.Length; i++)
        {
            // XOR ignores order, and equal sequences still produce equal hashes, as the
            // order-sensitive Equals requires.
            hash ^= _pds[i].GetHashCode();
        }

        return hash;
    }
}
