using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// A list of report fields.
    /// </summary>
    public abstract class FieldCollection : IEnumerable<FieldBase>
    {
        /// <summary>
        /// Gets the report that holds the fields.
        /// </summary>
        public abstract C1FlexReport Report { get; }

        internal abstract IList<FieldBase> List { get; }

        /// <summary>Gets the number of fields.</summary>
        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>Gets the field at an index.</summary>
        public FieldBase this[int index]
        {
            get { return List[index]; }
        }

        /// <summary>Gets the field with a name (ignoring case), or null.</summary>
        public FieldBase this[string name]
        {
            get
            {
                foreach (FieldBase f in List)
                {
                    if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return f;
                    }
                }
                return null;
            }
        }

        /// <summary>Adds a field.</summary>
        public void Add(FieldBase field)
        {
            AddItem(field);
        }

        internal abstract void AddItem(FieldBase item);

        public IEnumerator<FieldBase> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// All the fields of a report, in z-order.
    /// </summary>
    public class FieldCollection2 : FieldCollection, C1.WPF.Document.Serialization.IC1SerializableCollection
    {
        private readonly C1FlexReport _report;
        private readonly List<FieldBase> _items = new List<FieldBase>();

        internal FieldCollection2(C1FlexReport report)
        {
            _report = report;
        }

        public override C1FlexReport Report
        {
            get { return _report; }
        }

        /// <summary>Gets the stored fields.</summary>
        internal List<FieldBase> Items
        {
            get { return _items; }
        }

        internal override IList<FieldBase> List
        {
            get { return _items; }
        }

        internal override void AddItem(FieldBase item)
        {
            item.ParentReport = _report;
            _items.Add(item);
            _report.OnReportDefinitionChanged();
        }

        void C1.WPF.Document.Serialization.IC1SerializableCollection.Add(object item)
        {
            AddItem((FieldBase)item);
        }

        /// <summary>Removes the field at an index.</summary>
        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
            _report.OnReportDefinitionChanged();
        }
    }
}

/// <summary>
/// The fields of one section or subsection: a view of the report's fields that match it.
/// </summary>
internal abstract class FieldCollectionBase : C1.WPF.FlexReport.FieldCollection
{
    internal override IList<C1.WPF.FlexReport.FieldBase> List
    {
        get
        {
            List<C1.WPF.FlexReport.FieldBase> list = new List<C1.WPF.FlexReport.FieldBase>();
            C1.WPF.FlexReport.C1FlexReport report = Report;
            if (report != null)
            {
                foreach (C1.WPF.FlexReport.FieldBase f in report.UnboundFields)
                {
                    if (IsMatch(f))
                    {
                        list.Add(f);
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Adds the field to the report; the derived collection then marks it as its own.
    /// </summary>
    internal override void AddItem(C1.WPF.FlexReport.FieldBase item)
    {
        Report.UnboundFields.AddItem(item);
    }

    /// <summary>
    /// Gets whether a field of the report belongs to this collection.
    /// </summary>
    internal abstract bool IsMatch(C1.WPF.FlexReport.FieldBase item);
}
