using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Collects <see cref="PropertyDescriptor"/> objects and turns them into a <see cref="PropertyPath"/>.
/// </summary>
internal class PropertyPathBuffer : LinkedList<PropertyDescriptor>
{
    /// <summary>
    /// The list is copied in its current order, so later changes to the buffer do not affect the
    /// returned path.
    /// </summary>
    public PropertyPath ToPath()
    {
        return new PropertyPath(this);
    }
}
