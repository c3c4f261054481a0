using C1.WPF.FlexReport;

/// <summary>
/// Field collection of a <see cref="SubSection"/> for internal use.
/// </summary>
internal class SubSectionFieldCollection : FieldCollectionBase
{
    private SubSection owner;

    internal SubSectionFieldCollection(SubSection owner)
    {
        this.owner = owner;
    }

    internal override void AddItem(FieldBase item)
    {
        base.AddItem(item);
        // Tagging the field with section type and index is what makes it a member; the owner must
        // already have a parent section or this throws.
        item.sectionValue = this.owner.ParentSection.Type;
        item.subSectionIndexValue = this.owner.Index;
    }

    /// <summary>
    /// Checks the containing state of this collection.
    /// </summary>
    /// <param name="item">Field to check.</param>
    /// <returns>True if the specified field is contained in this collection.</returns>
    internal override bool IsMatch(FieldBase item)
    {
        // Membership follows the field's stored values, so it changes whenever the owner's index
        // changes.
        return item.Section == this.owner.ParentSection.Type &&
                item.SubSectionIndex == this.owner.Index;
    }

    /// <summary>
    /// Gets the parent report that the collection belongs to.
    /// Returns null if there is no parent.
    /// </summary>
    public override C1FlexReport Report
    {
        get
        {
            if (this.owner != null)
            {
                return this.owner.ParentReport;
            }
            return null;
        }
    }
}
