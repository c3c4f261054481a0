namespace C1.WPF.FlexReport
{
    using System;

    /// <summary>
    /// A collection of <see cref="SubSection"/> which are the children of a <see cref="Section"/>.
    /// </summary>
    public class SubSectionCollection : ReportObjectList<SubSection>
    {
        /// <summary>
        /// Subsections know their parent section only through this collection, which sets and
        /// clears ParentSection.
        /// </summary>
        private Section parent;

        /// <summary>
        /// Initializes a new instance of <see cref="SubSectionCollection" />.
        /// </summary>
        /// <param name="sec">the parent <see cref="Section"/>.</param>
        internal SubSectionCollection(Section sec)
        {
            this.parent = sec;
        }

        /// <summary>
        /// Clears all <see cref="SubSection"/> in this collections.
        /// </summary>
        internal override void ClearItems()
        {
            // Children are detached first so no subsection keeps pointing at this section.
            foreach (SubSection node in Items)
            {
                node.ParentSection = null;
            }
            Items.Clear();
        }

        /// <summary>
        /// Called when a <see cref="SubSection"/> added.
        /// </summary>
        /// <param name="item"><see cref="SubSection"/> added. The value can be null for reference types.</param>
        internal override void AddItem(SubSection item)
        {
            item.ParentSection = this.parent;
            Items.Add(item);
        }

        /// <summary>
        /// Called when a <see cref="SubSection"/> is removed.
        /// </summary>
        /// <param name="index">Index of item to remove.</param>
        internal override void RemoveItemAt(int index)
        {
            this.Items[index].ParentSection = null;
            this.Items.RemoveAt(index);
        }

        /// <summary>
        /// Move operation
        /// </summary>
        /// <param name="source">Source index.</param>
        /// <param name="target">Target index.</param>
        internal override void MoveItem(int source, int target)
        {
            // Fields store a subsection index, not a reference, so their indexes must be shifted
            // to match before the list itself moves. For example, moving 0 to 2 sends index 0 to 2
            // and shifts 1 and 2 down to 0 and 1.
            C1FlexReport rep = this.Report;
            for (int i = 0; i < rep.UnboundFields.Count; ++i)
            {
                FieldBase field = rep.UnboundFields[i];
                if (field.Section == this.parent.Type)
                {
                    if (field.SubSectionIndex == source)
                    {
                        // Written to the backing field, which skips any logic the SubSectionIndex
                        // setter runs.
                        field.subSectionIndexValue = target;
                    }
                    else if (field.SubSectionIndex > source && field.SubSectionIndex <= target)
                    {
                        field.SubSectionIndex = field.SubSectionIndex - 1;
                    }
                    else if (field.SubSectionIndex < source && field.SubSectionIndex >= target)
                    {
                        field.SubSectionIndex = field.SubSectionIndex + 1;
                    }
                }
            }
            // The list is moved only after every field index is updated.
            this.MoveItem2(source, target);
        }

        /// <summary>
        /// Called when an existing <see cref="SubSection"/> is added to this collection.
        /// </summary>
        /// <param name="item"><see cref="SubSection"/> added. The value can be null for reference types.</param>
        /// <exception cref="Exception">Existing sub section cannot be added twice.</exception>
        internal override void AddWithNotify(SubSection item)
        {
            // One subsection can belong to only one section at a time.
            if (item.ParentSection != null)
            {
                throw new Exception(Strings.SubSectionAlreadyHasParentSection);
            }
            base.AddWithNotify(item);
        }

        /// <summary>
        /// Called when <see cref="SubSection"/> at spcified index is removed from this collection.
        /// </summary>
        /// <param name="index">Index of the item to remove.</param>
        internal override void RemoveAtWithNotify(int index)
        {
            // A section must always keep at least one subsection.
            if (Items.Count <= 1)
            {
                throw new Exception(Strings.SubSectionCollectionCanNotBeEmpty);
            }

            // remove all bound fields
            C1FlexReport rep = this.Report;
            // Loops backwards because fields are removed from the list as it goes.
            for (int i = rep.UnboundFields.Count - 1; i >= 0; --i)
            {
                FieldBase field = rep.UnboundFields[i];
                if (field.Section == this.parent.Type)
                {
                    if (field.SubSectionIndex == index)
                    {
                        // Fields in the removed subsection are deleted from the report; fields in
                        // later subsections move down one index.
                        field.ParentReport = null;
                        rep.UnboundFields.RemoveAt(i);
                    }
                    else if (field.SubSectionIndex > index)
                    {
                        field.SubSectionIndex -= 1;
                    }
                }
            }

            base.RemoveAtWithNotify(index);
        }

        /// <summary>
        /// Called when <see cref="SubSection"/> at spcified index is cleared from this collection.
        /// </summary>
        /// <exception cref="Exception">The subsection collection have at least one sub section.</exception>
        internal override void ClearWithNotify()
        {
            // Clearing would leave the section empty, so it is always refused.
            throw new Exception(Strings.SubSectionCollectionCanNotBeEmpty);
        }

        /// <summary>
        /// Adds a new <see cref="SubSection"/> to interior collection.
        /// </summary>
        /// <returns>New subsection added.</returns>
        public SubSection Add()
        {
            SubSection item = new SubSection();

            this.AddWithNotify(item);

            return item;
        }

        /// <summary>
        /// Removes a subsection at specified index.
        /// When delete a subsection, all its child fields are also deleted.
        /// </summary>
        /// <param name="index">Index of subsection to remove.</param>
        public void RemoveAt(int index)
        {
            this.RemoveAtWithNotify(index);
        }

        /// <summary>
        /// Removes a subsection at specified index.
        /// When delete a subsection, all its child fields are also deleted.
        /// </summary>
        /// <param name="item">Subsection to remove.</param>
        public void Remove(SubSection item)
        {
            int index = this.IndexOf(item);
            if (index >= 0)
            {
                this.RemoveAtWithNotify(index);
            }
        }

        /// <summary>
        /// Gets the <see cref="C1FlexReport"/> that contains the <see cref="SubSectionCollection"/>.
        /// </summary>
        public override C1FlexReport Report
        {
            get
            {
                if (this.parent != null)
                {
                    return this.parent.ParentReport;
                }
                return null;
            }
        }
    }
}
