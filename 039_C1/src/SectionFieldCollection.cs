/*
 * Holds one section's fields: adding a field stamps it with the section's type, IsMatch selects
 * fields by that type, and Report comes from the section's parent report, or is null without a
 * section.
 */
using System;
using C1.WPF.FlexReport;

internal class SectionFieldCollection : FieldCollectionBase
{
    private Section _section;

    internal SectionFieldCollection(Section sec)
    {
        _section = sec;
    }

    internal override void AddItem(FieldBase item)
    {
        base.AddItem(item);
        item.sectionValue = _section.Type;
    }

    internal override bool IsMatch(FieldBase item)
    {
        return item.Section == _section.Type;
    }

    public override C1FlexReport Report
    {
        get
        {
            return _section == null ? null : _section.ParentReport;
        }
    }
}
