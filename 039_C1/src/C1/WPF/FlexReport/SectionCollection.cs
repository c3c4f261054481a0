using System;
using System.Windows;
using C1.WPF.Document;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Represents the collection of Section objects in C1FlexReport object.
    /// </summary>
    public class SectionCollection : ReportObjectList<Section>
    {
        /// <summary>
        /// The sections are stored in SectionTypeEnum order, so a section's index is its type.
        /// </summary>
        private C1FlexReport _parentReport;

        internal SectionCollection(C1FlexReport report)
        {
            _parentReport = report;
        }

        internal override void ClearItems()
        {
            foreach (var item in Items)
            {
                item.ParentReport = null;
            }
            Items.Clear();
        }

        internal override void AddItem(Section item)
        {
            item.ParentReport = _parentReport;
            Items.Add(item);
        }

        internal override void RemoveItemAt(int index)
        {
            Items[index].ParentReport = null;
            Items.RemoveAt(index);
        }

        /// <summary>
        /// Sections can only be added or removed through the internal methods; the notifying
        /// variants always throw.
        /// </summary>
        internal override void AddWithNotify(Section item)
        {
            throw new InvalidOperationException();
        }

        internal override void RemoveAtWithNotify(int index)
        {
            throw new InvalidOperationException();
        }

        internal override void ClearWithNotify()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Only the missing slots from the current count up to 5 + 2*groupLevel are added, so
        /// calling it again with a larger level keeps existing sections.
        /// </summary>
        internal void AddDefaultSections(int groupLevel)
        {
            string[] names = new[] { "Detail", "Header", "Footer", "PageHeader", "PageFooter" };
            int olds = Items.Count;
            for (int count = 5 + groupLevel * 2, i = olds; i < count; i++)
            {
                // Slots after the five fixed sections alternate header and footer per group: with
                // groupLevel 2, slots 5..8 are Group0Header, Group0Footer, Group1Header,
                // Group1Footer.
                string name = i < 5 ? names[i] : string.Format(System.Globalization.CultureInfo.CurrentCulture, "Group{0}{1}", i % 2 != 0 ? "Header" : "Footer", (i - 5) / 2);
                // The slot index is cast to SectionTypeEnum, so the enum values must follow this
                // same order.
                Section sn = new Section(_parentReport, (SectionTypeEnum)i, name, false);
                // Items.Add is used directly here, so these sections do not go through AddItem.
                Items.Add(sn);
            }
        }

        internal override void CopyItemsFrom(ReportObjectCollection<Section> source)
        {
            ClearItems();
            foreach (var item in source)
            {
                Section sn = (Section)item.CreateSame();
                sn.AssignFrom(item, true);
                // The type is copied as well so that each copy keeps its slot's identity.
                sn.Type = item.Type;
                AddItem(sn);
            }
        }

        /// <summary>
        /// Find the section object at report with the specified section type.
        /// </summary>
        public Section FindSection(SectionTypeEnum sectionType)
        {
            // Returns null for an out-of-range type, where the indexer throws instead.
            if ((int)sectionType < 0 || (int)sectionType >= Items.Count)
            {
                return null;
            }
            return Items[(int)sectionType];
        }

        /// <summary>
        /// Gets the parent object.
        /// </summary>
        public override C1FlexReport Report
        {
            get
            {
                return _parentReport;
            }
        }

        /// <summary>
        /// Gets a Section object with specified SectionType at this collection.
        /// </summary>
        /// <param name="index">The section object with the specified SectionType object.</param>
        public Section this[SectionTypeEnum index]
        {
            get
            {
                return Items[(int)index];
            }


        }

        /// <summary>
        /// Gets the body section (same as this[SectionTypeEnum.Detail]).
        /// </summary>
        public Section Detail
        {
            get
            {
                return this[SectionTypeEnum.Detail];
            }
        }

        /// <summary>
        /// Gets the header section (same as this[SectionTypeEnum.Header]).
        /// </summary>
        public Section Header
        {
            get
            {
                return this[SectionTypeEnum.Header];
            }
        }

        /// <summary>
        /// Gets the footer section (same as this[SectionTypeEnum.Footer]).
        /// </summary>
        public Section Footer
        {
            get
            {
                return this[SectionTypeEnum.Footer];
            }
        }

        /// <summary>
        /// Gets the page header section (same as this[SectionTypeEnum.PageHeader]).
        /// </summary>
        public Section PageHeader
        {
            get
            {
                return this[SectionTypeEnum.PageHeader];
            }
        }

        /// <summary>
        /// Gets the page footer section (same as this[SectionTypeEnum.PageFooter]).
        /// </summary>
        public Section PageFooter
        {
            get
            {
                return this[SectionTypeEnum.PageFooter];
            }
        }
    }
}
