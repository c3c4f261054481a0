// Stand-in for the pivot engine's row and column keys (C1.Olap.C1OlapKey): the values of the row (or column) fields
// that an output row (or column) stands for, a shorter list for subtotals and none for the grand total, and for
// columns the value field shown.
using System.Collections.Generic;

namespace C1.Olap
{
    /// <summary>
    /// The key of an output row or column.
    /// </summary>
    public class C1OlapKey
    {
        internal C1OlapKey(List<C1OlapField> fields, object[] values, C1OlapField valueField)
        {
            Fields = fields;
            Values = values;
            ValueField = valueField;
        }

        /// <summary>Gets the row (or column) fields when the key was made.</summary>
        public List<C1OlapField> Fields { get; private set; }

        /// <summary>Gets the values of the leading fields; fewer than the fields for subtotals.</summary>
        public object[] Values { get; private set; }

        /// <summary>Gets the value field of a column key, or null.</summary>
        public C1OlapField ValueField { get; private set; }

        /// <summary>
        /// Gets a value formatted by its field.
        /// </summary>
        public string GetFormattedValue(int index)
        {
            return Fields[index].FormatValue(Values[index]);
        }

        internal bool Matches(object item)
        {
            for (int i = 0; i < Values.Length; i++)
                if (!object.Equals(Fields[i].GetValue(item), Values[i]))
                    return false;
            return true;
        }
    }
}
