// Stand-in for the pivot engine's field filter (C1.Olap.C1OlapFilter, FilterCondition): a list of values to show
// and up to two conditions joined by and/or. The engine keeps the source records that pass every active field's filter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace C1.Olap
{
    /// <summary>
    /// One comparison of a custom filter.
    /// </summary>
    public class FilterCondition
    {
        /// <summary>Gets or sets the comparison.</summary>
        public ConditionOperator Operator { get; set; }

        /// <summary>Gets or sets the value compared against.</summary>
        public object Parameter { get; set; }

        /// <summary>Gets whether the condition compares anything.</summary>
        public bool IsActive
        {
            get { return Operator != ConditionOperator.None; }
        }

        /// <summary>
        /// Gets whether a value passes the condition.
        /// </summary>
        public bool Apply(object value)
        {
            if (!IsActive)
                return true;
            string text = value == null ? string.Empty : value.ToString();
            string param = Parameter == null ? string.Empty : Parameter.ToString();
            switch (Operator)
            {
                case ConditionOperator.BeginsWith: return text.StartsWith(param, StringComparison.CurrentCultureIgnoreCase);
                case ConditionOperator.EndsWith: return text.EndsWith(param, StringComparison.CurrentCultureIgnoreCase);
                case ConditionOperator.Contains: return text.IndexOf(param, StringComparison.CurrentCultureIgnoreCase) > -1;
                case ConditionOperator.DoesNotContain: return text.IndexOf(param, StringComparison.CurrentCultureIgnoreCase) < 0;
            }
            int cmp = Compare(value, Parameter);
            switch (Operator)
            {
                case ConditionOperator.Equals: return cmp == 0;
                case ConditionOperator.NotEquals: return cmp != 0;
                case ConditionOperator.GreaterThan: return cmp > 0;
                case ConditionOperator.GreaterThanOrEqualTo: return cmp >= 0;
                case ConditionOperator.LessThan: return cmp < 0;
                case ConditionOperator.LessThanOrEqualTo: return cmp <= 0;
            }
            return true;
        }

        static int Compare(object value, object param)
        {
            if (value == null || value == DBNull.Value || param == null)
                return (value == null || value == DBNull.Value ? 0 : 1) - (param == null ? 0 : 1);
            try
            {
                if (!(value is string) && param.GetType() != value.GetType())
                    param = Convert.ChangeType(param, value.GetType(), CultureInfo.CurrentCulture);
                return Comparer.Default.Compare(value, param);
            }
            catch (Exception)
            {
                return string.Compare(value.ToString(), param.ToString(), StringComparison.CurrentCultureIgnoreCase);
            }
        }

        internal void CopyFrom(FilterCondition other)
        {
            Operator = other.Operator;
            Parameter = other.Parameter;
        }
    }

    /// <summary>
    /// The filter of a <see cref="C1OlapField"/>.
    /// </summary>
    public class C1OlapFilter : INotifyPropertyChanged
    {
        object[] _showValues;

        /// <summary>
        /// Initializes a filter for a field.
        /// </summary>
        public C1OlapFilter(C1OlapField field)
        {
            Field = field;
            Condition1 = new FilterCondition();
            Condition2 = new FilterCondition();
        }

        /// <summary>Gets the field the filter belongs to.</summary>
        public C1OlapField Field { get; private set; }

        /// <summary>Gets the first condition.</summary>
        public FilterCondition Condition1 { get; private set; }

        /// <summary>Gets the second condition.</summary>
        public FilterCondition Condition2 { get; private set; }

        /// <summary>Gets or sets whether both conditions must pass (else either).</summary>
        public bool AndConditions { get; set; }

        /// <summary>
        /// Gets the values listed by a copy of the filter (taken when it was copied), or null for the field's values.
        /// </summary>
        public IList Values { get; private set; }

        /// <summary>
        /// Gets or sets the values to show, or null to show all.
        /// </summary>
        public object[] ShowValues
        {
            get { return _showValues; }
            set
            {
                _showValues = value;
                OnChanged();
            }
        }

        /// <summary>Gets whether a custom condition is set.</summary>
        public bool IsCustomFilterActive
        {
            get { return Condition1.IsActive || Condition2.IsActive; }
        }

        /// <summary>Gets whether the filter hides anything.</summary>
        public bool IsActive
        {
            get { return _showValues != null || IsCustomFilterActive; }
        }

        /// <summary>
        /// Gets whether a value passes the filter.
        /// </summary>
        public bool Apply(object value)
        {
            if (_showValues != null && !_showValues.Contains(value))
                return false;
            if (!IsCustomFilterActive)
                return true;
            if (!Condition2.IsActive)
                return Condition1.Apply(value);
            if (!Condition1.IsActive)
                return Condition2.Apply(value);
            return AndConditions
                ? Condition1.Apply(value) && Condition2.Apply(value)
                : Condition1.Apply(value) || Condition2.Apply(value);
        }

        /// <summary>
        /// Gets each value of the field as the field formats it, and whether the filter shows it.
        /// </summary>
        public Dictionary<string, bool> GetValuesDictionary()
        {
            var dct = new Dictionary<string, bool>();
            foreach (object value in Values ?? Field.Values)
            {
                string key = Field.FormatValue(value);
                if (!dct.ContainsKey(key))
                    dct[key] = _showValues == null || _showValues.Contains(value);
            }
            return dct;
        }

        /// <summary>
        /// Removes the value list and the conditions.
        /// </summary>
        public void Clear()
        {
            Condition1.Operator = Condition2.Operator = ConditionOperator.None;
            Condition1.Parameter = Condition2.Parameter = null;
            AndConditions = false;
            ShowValues = null;
        }

        /// <summary>
        /// Creates a detached copy that an editor can change.
        /// </summary>
        public C1OlapFilter CreateCopy()
        {
            var copy = new C1OlapFilter(Field);
            copy.Values = Values ?? Field.Values;
            copy.CopyFrom(this);
            return copy;
        }

        /// <summary>
        /// Creates a detached copy that an editor can change.
        /// </summary>
        public C1OlapFilter Clone()
        {
            return CreateCopy();
        }

        /// <summary>
        /// Takes the settings of another filter.
        /// </summary>
        public void Copy(C1OlapFilter filter)
        {
            CopyFrom(filter);
            OnChanged();
        }

        /// <summary>
        /// Takes the settings that an editor made on a copy.
        /// </summary>
        public void Save(C1OlapFilter filter)
        {
            Copy(filter);
        }

        void CopyFrom(C1OlapFilter filter)
        {
            Condition1.CopyFrom(filter.Condition1);
            Condition2.CopyFrom(filter.Condition2);
            AndConditions = filter.AndConditions;
            _showValues = filter._showValues == null ? null : (object[])filter._showValues.Clone();
        }

        void OnChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("IsActive"));
            // only the field's own filter drives the engine; editors' copies don't
            if (Field != null && Field.Filter == this)
                Field.OnChanged();
        }

        /// <summary>Fires when the filter changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
