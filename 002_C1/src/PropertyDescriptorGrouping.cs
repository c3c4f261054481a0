/*
 * Groups items by the raw value a property descriptor reads from them. Level and culture are
 * ignored, and a null item yields null.
 */
using System.ComponentModel;
using System.Globalization;
using C1;

internal class PropertyDescriptorGrouping : GroupDescription {

    public PropertyDescriptorGrouping(PropertyDescriptor property) {
        Argument.NotNull(property, "property");
        this.Descriptor = property;
    }

    public PropertyDescriptor Descriptor { get; private set; }

    public override object GroupNameFromItem(object item, int level, CultureInfo culture) {
        if (item == null) return null;
        return Descriptor.GetValue(item);
    }

}
