/*
 * Snapshots the current values of an object's writable properties at construction, and Apply
 * writes those values back onto the same object.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

internal class PropertyCopier
{
    private object _sourceOfTarget;
    private Dictionary<PropertyDescriptor, object> _propValues;

    public PropertyCopier(object source, IEnumerable<PropertyDescriptor> writableProps)
    {
        _sourceOfTarget = source;
        // Read-only descriptors are dropped. A descriptor that appears twice makes ToDictionary
        // throw.
        _propValues = writableProps
            .Where(p => !p.IsReadOnly)
            .ToDictionary(
                p => p,
                p => p.GetValue(source));
    }

    public void Apply()
    {
        foreach (var kv in _propValues)
        {
            kv.Key.SetValue(_sourceOfTarget, kv.Value);
        }
    }
}
