/*
 * Models the values a report parameter may take, either as a fixed list of value and label pairs
 * or as a binding to a report data source plus one expression for values and one for labels.
 * ReportParameter owns one AllowedValuesDefinition, which owns one BoundLabeledValues and one
 * ReportLabeledValues collection. Edits travel up this owner chain to
 * C1FlexReport.OnReportDefinitionChanged, and they stop quietly wherever an owner is missing.
 * AllowedValuesDefinition.GetLabeledValues uses the fixed list whenever it has items and falls
 * back to the binding only when the list is empty. Each class serializes through a shared static
 * props table that pairs a property name with writer and reader delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using C1.WPF;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// One value and label pair in a fixed allowed-values list. Both parts are script values, and
    /// GetLabeledValues re-evaluates them each time it runs.
    /// </summary>
    public class ReportLabeledValue :
        IOwnedObject,
        ICloneableObject,
        IC1Serializable,
        IChartBinding
    {
        /// <summary>
        /// Set only through IOwnedObject.Owner. While it is null, ParentReport is null and
        /// NotifyReportChanged does nothing.
        /// </summary>
        private ReportLabeledValues _owner;
        private ScriptObjectValue _value;
        private ScriptStringValue _label;
        
        /// <summary>
        /// Both script values are created here and never replaced later. The property setters and
        /// AssignFrom copy into these instances, so _value and _label are never null.
        /// </summary>
        public ReportLabeledValue() 
        {
            _value = new ScriptObjectValue();
            _value.Owner = this;
            _label = new ScriptStringValue();
            _label.Owner = this;
        }

        /// <summary>
        /// Writes straight into the inner values, so no change notification is raised, and none
        /// could reach a report yet because _owner is still null.
        /// </summary>
        public ReportLabeledValue(object value, string label) : this()
        {
            _value.Value = value;
            _label.Value = label;
        }

        /// <summary>
        /// Walks owner, then collection, then report. A detached pair, or a collection whose
        /// definition belongs to a parameter outside a report, produces no notification.
        /// </summary>
        internal void NotifyReportChanged()
        {
            C1FlexReport report = ParentReport;
            if (report != null)
            {
                report.OnReportDefinitionChanged();
            }
        }

        /// <summary>
        /// Copies the source's contents into this object's own script value instances and keeps no
        /// reference to the source's instances. It does not raise a change notification.
        /// </summary>
        public void AssignFrom(ReportLabeledValue source)
        {
            _value.AssignFrom(source._value);
            _label.AssignFrom(source._label);
        }

        /// <summary>
        /// Gives the chart-binding machinery the parent report's script context, or null when the
        /// pair is not attached to a report.
        /// </summary>
        ReportScriptContext IChartBinding.ActiveReport
        {
          get
          {
            if (ParentReport != null)
            {
              return ParentReport.ScriptContext;
            }
            return null;
          }
        }

        /// <summary>
        /// Any change reported through the chart-binding interface is forwarded as a
        /// report-definition change.
        /// </summary>
        void IChartBinding.OnObjectChanged(object value)
        {
            NotifyReportChanged();
        }

        #region IOwnedObject interface implementation
        /// <summary>
        /// The setter casts, so assigning any object that is not a ReportLabeledValues throws
        /// InvalidCastException. Null is accepted and detaches the pair.
        /// </summary>
        object IOwnedObject.Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = (ReportLabeledValues)value;
            }
        }
        #endregion

        #region ICloneableObject interface implementation
        /// <summary>
        /// Cloning works in two steps: this creates an empty pair, and ICloneableObject.AssignFrom
        /// then copies the source into it.
        /// </summary>
        object ICloneableObject.CreateSame()
        {
            return new ReportLabeledValue();
        }

        void ICloneableObject.AssignFrom(object obj)
        {
            AssignFrom((ReportLabeledValue)obj);
        }
        #endregion

        #region IC1Serializable implementation

        /// <summary>
        /// Writes Value and Label as nested objects through the shared props table.
        /// </summary>
        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            _propsTable.Serialize(writer, this);
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            _propsTable.Deserialize(reader, this);
        }

        /// <summary>
        /// Empty because every property is read through the props table registrations.
        /// </summary>
        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }

        #endregion

        public ReportLabeledValues Owner
        {
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// Follows collection, then definition, then parameter, with no null check, so it throws
        /// NullReferenceException on a pair that has no owner. ParentReport checks for this case.
        /// </summary>
        public ReportParameter Parameter
        {
            get
            {
                return _owner.Owner.Owner;
            }
        }
        public C1FlexReport ParentReport
        {
            get
            {
                if (_owner != null)
                {
                    return _owner.Report;
                }
                return null;
            }
        }

        /// <summary>
        /// The setter never replaces the held instance. TryAssignFrom copies into it, and a
        /// notification is raised only when that call reports a change.
        /// </summary>
        public ScriptObjectValue Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_value.TryAssignFrom(value))
                {
                    NotifyReportChanged();
                }
            }
        }

        public ScriptStringValue Label
        {
            get
            {
                return _label;
            }
            set
            {
                if (_label.TryAssignFrom(value))
                {
                    NotifyReportChanged();
                }
            }
        }

        /// <summary>
        /// Registers Value and Label. Each reader fills the existing script value in place rather
        /// than creating a new one.
        /// </summary>
        private class ReportLabeledValuePropsTable : C1PropsTable<ReportLabeledValue>
        {
            private const string ValueProp = "Value";
            private const string LabelProp = "Label";
            public ReportLabeledValuePropsTable()
            {
                RegisterProp(ValueProp, (writer, obj) => writer.WriteObject(ValueProp, obj._value), (reader, obj) => reader.ReadObject(obj._value));
                RegisterProp(LabelProp, (writer, obj) => writer.WriteObject(LabelProp, obj._label), (reader, obj) => reader.ReadObject(obj._label));
            }
        }

        /// <summary>
        /// Shared by all instances. It keeps no per-object state; the target object is passed to
        /// each delegate.
        /// </summary>
        private readonly static ReportLabeledValuePropsTable _propsTable = new ReportLabeledValuePropsTable();
    }

    /// <summary>
    /// Fixed list of allowed values owned by an AllowedValuesDefinition. Report reaches the report
    /// through the definition's parameter.
    /// </summary>
    public class ReportLabeledValues : ReportOwnedCollection<ReportLabeledValue>
    {
        /// <summary>
        /// Internal, so only AllowedValuesDefinition creates the list. The owner is set through the
        /// interface because the base class stores it.
        /// </summary>
        internal ReportLabeledValues(AllowedValuesDefinition owner)
        {
            ((IOwnedObject)this).Owner = owner;

        }
        public AllowedValuesDefinition Owner
        {
            get
            {
                return (AllowedValuesDefinition)base.Owner;
            }
        }
        /// <summary>
        /// Null when there is no owner or when the owning parameter is not part of a C1FlexReport.
        /// </summary>
        public override C1FlexReport Report
        {
            get
            {
                if (Owner != null)
                {
                    return Owner.Owner.ParentReport;
                }
                return null;
            }
        }

    }

    /// <summary>
    /// Data-bound source of allowed values. It names a data source and gives the expressions that
    /// produce each row's value and label. GetLabeledValues uses it only when all three strings are
    /// set and the data source can be found.
    /// </summary>
    public class BoundLabeledValues : IC1Serializable
    {
        private AllowedValuesDefinition _owner;
        private string _dsName;
        private string _exprValue;
        private string _exprLabel;

        internal BoundLabeledValues(AllowedValuesDefinition owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// True when any one of the three strings is set, so a partly filled binding is still
        /// saved.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return !string.IsNullOrEmpty(_dsName) || !string.IsNullOrEmpty(_exprValue) || !string.IsNullOrEmpty(_exprLabel);
        }

        /// <summary>
        /// Clears the fields directly, without a change notification.
        /// </summary>
        internal void Reset()
        {
            _dsName = null;
            _exprValue = null;
            _exprLabel = null;
        }

        internal void NotifyReportChanged()
        {
            C1FlexReport report = ParentReport;
            if (report != null)
            {
                report.OnReportDefinitionChanged();
            }
        }

        /// <summary>
        /// Returns false unless all three strings are set and the data source resolves. It returns
        /// true when the data source references the parameter, or when StringParser.ContainsIdent
        /// finds the parameter's name in the value or label expression. ReportParameter.DependsOn
        /// relies on this.
        /// </summary>
        internal bool UsesParameter(ReportParameter param)
        {
            if (string.IsNullOrEmpty(_dsName))
            {
                return false;
            }
            if (string.IsNullOrEmpty(_exprValue) || string.IsNullOrEmpty(_exprLabel))
            {
                return false;
            }
            DataSource ds = DataSource;
            if (ds == null)
            {
                return false;
            }
            if (ds.IsParameterReferenced(param))
            {
                return true;
            }
            return StringParser.ContainsIdent(_exprValue, param.Name) || StringParser.ContainsIdent(_exprLabel, param.Name);
        }


        /// <summary>
        /// Plain field copy with no notification, in contrast to the property setters.
        /// </summary>
        public void AssignFrom(BoundLabeledValues source)
        {
            _dsName = source._dsName;
            _exprValue = source._exprValue;
            _exprLabel = source._exprLabel;
        }


        #region IC1Serializable implementation

        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            _propsTable.Serialize(writer, this);
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            _propsTable.Deserialize(reader, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }

        #endregion

        public AllowedValuesDefinition Owner
        {
            get
            {
                return _owner;
            }
        }
        public ReportParameter Parameter
        {
            get
            {
                return _owner.Owner;
            }
        }
        /// <summary>
        /// Null when the parameter does not belong to a C1FlexReport.
        /// </summary>
        public C1FlexReport ParentReport
        {
            get
            {
                if (Parameter != null)
                {
                    return Parameter.ParentReport;
                }
                return null;
            }
        }

        /// <summary>
        /// Looked up by name on every read, so the result follows data sources that are added or
        /// renamed later. It is null when no name is set or there is no report.
        /// </summary>
        public DataSource DataSource
        {
            get
            {
                if (string.IsNullOrEmpty(_dsName) || ParentReport == null)
                {
                    return null;
                }
                return ParentReport.DataSources.FindByName(_dsName);
            }
        }

        /// <summary>
        /// Assigning the current value returns early, so only a real change raises a report
        /// notification. The same pattern is used in the two setters below.
        /// </summary>
        public string DataSourceName
        {
            get
            {
                return _dsName;
            }
            set
            {
                if (_dsName == value)
                {
                    return;
                }
                _dsName = value;
                NotifyReportChanged();
            }
        }

        public string ValueExpression
        {
            get
            {
                return _exprValue;
            }
            set
            {
                if (_exprValue == value)
                {
                    return;
                }
                _exprValue = value;
                NotifyReportChanged();
            }
        }
        public string LabelExpression
        {
            get
            {
                return _exprLabel;
            }
            set
            {
                if (_exprLabel == value)
                {
                    return;
                }
                _exprLabel = value;
                NotifyReportChanged();
            }
        }

        /// <summary>
        /// DataSourceName is written only when it is non-empty, while both expressions are always
        /// written. The readers assign the fields directly and bypass the setters, so loading
        /// raises no notifications.
        /// </summary>
        private class BoundLabeledValuesPropsTable : C1PropsTable<BoundLabeledValues>
        {
            private const string DSName = "DataSourceName";
            private const string ExprValue = "ValueExpression";
            private const string ExprLabel = "LabelExpression";
            public BoundLabeledValuesPropsTable()
            {
                RegisterProp(DSName, (writer, obj) => writer.WriteIfNotNullOrEmpty(DSName, obj._dsName), (reader, obj) => obj._dsName = reader.ReadString());
                RegisterProp(ExprValue, (writer, obj) => writer.WriteString(ExprValue, obj._exprValue), (reader, obj) => obj._exprValue = reader.ReadString());
                RegisterProp(ExprLabel, (writer, obj) => writer.WriteString(ExprLabel, obj._exprLabel), (reader, obj) => obj._exprLabel = reader.ReadString());
            }
        }

        private readonly static BoundLabeledValuesPropsTable _propsTable = new BoundLabeledValuesPropsTable();
    }


    /// <summary>
    /// Holds both kinds of allowed-values source for one parameter. The fixed list takes precedence
    /// over the binding whenever it has items.
    /// </summary>
    public class AllowedValuesDefinition : IC1Serializable
    {
        private ReportParameter _owner;
        private BoundLabeledValues _bindings;
        private ReportLabeledValues _values;

        internal AllowedValuesDefinition(ReportParameter owner)
        {
            _owner = owner;
            _bindings = new BoundLabeledValues(this);
            _values = new ReportLabeledValues(this);
        }

        /// <summary>
        /// True when the binding has any string set or the fixed list has at least one item.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return _bindings.ShouldSerialize() || _values.Count > 0;
        }

        internal void ResetAll()
        {
            _bindings.Reset();
            _values.Clear();
        }

        /// <summary>
        /// Decides whether a candidate value is offered. For a multi-value parameter every value
        /// passes. For any other parameter, an empty value passes only if the parameter is
        /// Nullable, and a String parameter without AllowBlank rejects a value whose formatted text
        /// is empty. That last check needs the parameter to belong to a report.
        /// </summary>
        private bool _checkNull(ReportParameter param, object value)
        {
            if (param.MultiValue)
            {
                return true;
            }
            if (C1.WPF.Document.Utils.IsEmpty(value))
            {
                return param.Nullable;
            }
            if ((param.DataType == ParameterType.String) && (!param.AllowBlank) && string.IsNullOrEmpty(param.ParentReport.ScriptContext.FormatValue(value)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Produces the values a user can choose from. With a fixed list, each value is reset and
        /// re-read so that expressions see current state, and a label is evaluated only for values
        /// that pass _checkNull. Otherwise the method returns null for an incomplete or unresolved
        /// binding, an empty array when the data source has no rows, and a list built from one
        /// evaluation per row.
        /// </summary>
        internal IList<LabeledValue> GetLabeledValues()
        {
            ReportParameter p = Owner;
            if (_values.Count > 0)
            {
                List<LabeledValue> result = new List<LabeledValue>();
                for (int i = 0; i < _values.Count; i++)
                {
                    ReportLabeledValue rlv = _values[i];
                    rlv.Value.ResetEvaluation();
                    rlv.Value.InvalidateValue();
                    object v = rlv.Value.Value;
                    if (_checkNull(p, v))
                    {
                        rlv.Label.ResetEvaluation();
                        rlv.Label.InvalidateValue();
                        result.Add(new LabeledValue(v, rlv.Label.Value));
                    }
                }
                return result;
            }
            else
            {
                DataSource ds = _bindings.DataSource;
                if (ds == null || string.IsNullOrEmpty(_bindings.ValueExpression) || string.IsNullOrEmpty(_bindings.LabelExpression))
                {
                    return null;
                }
                // The matching Close in the outer finally runs on every exit, including the early
                // return when there are no rows.
                ds.Open(null);
                try
                {
                    DataHandler handler = ds.DataHandler;
                    handler.MoveFirst();
                    if (handler.EOF())
                    {
                        return new LabeledValue[0];
                    }
                    ReportScriptContext rt = Owner.ParentReport.ScriptContext;
                    // The data scope makes expression identifiers resolve against the handler's
                    // current row. It is popped in finally so the script context's scope stack
                    // stays balanced when evaluation throws.
                    rt.PushScope(new DataScope2(handler, ds, ds.Name));
                    try
                    {
                        // Both expressions are parsed once and then evaluated for every row.
                        CompiledExpression cv = rt.ParseExpression(_bindings.ValueExpression);
                        CompiledExpression cl = rt.ParseExpression(_bindings.LabelExpression);
                        List<LabeledValue> result = new List<LabeledValue>();
                        while (!handler.EOF())
                        {
                            object v, l;
                            // The success flag of TryEvaluate is ignored, and v is whatever the
                            // call leaves in it. For example, with rows that give 1, an empty
                            // value and 3 for a single-value parameter that is not Nullable, only
                            // 1 and 3 are added.
                            rt.TryEvaluate(cv.Operand, null, out v);
                            if (_checkNull(p, v))
                            {
                                rt.TryEvaluate(cl.Operand, null, out l);
                                // Labels from a binding are passed through the script context's
                                // FormatValue, whereas labels from the fixed list are used as the
                                // label script value returns them.
                                result.Add(new LabeledValue(v, rt.FormatValue(l)));
                            }
                            handler.MoveNext();
                        }
                        return result;
                    }
                    finally
                    {
                        rt.PopScope();
                    }

                }
                finally
                {
                    ds.Close();
                }
            }
        }

        /// <summary>
        /// Copies the binding strings and the fixed list contents, without notification.
        /// </summary>
        public void AssignFrom(AllowedValuesDefinition source)
        {
            _bindings.AssignFrom(source._bindings);
            _values.AssignFrom(source._values);
        }
        #region IC1Serializable implementation

        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            _propsTable.Serialize(writer, this);
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            _propsTable.Deserialize(reader, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }

        #endregion

        public ReportParameter Owner
        {
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// Matches the case where GetLabeledValues has nothing to work with: the fixed list is
        /// empty and the binding is incomplete or its data source does not resolve.
        /// </summary>
        public bool Empty
        {
            get
            {
                return _values.Count <= 0 && (_bindings.DataSource == null || string.IsNullOrEmpty(_bindings.LabelExpression) || string.IsNullOrEmpty(_bindings.ValueExpression));
            }
        }

        public BoundLabeledValues Binding
        {
            get
            {
                return _bindings;
            }
        }

        public ReportLabeledValues Values
        {
            get
            {
                return _values;
            }
        }

        /// <summary>
        /// The binding is written only when it has something set, and the fixed list is written as
        /// a collection.
        /// </summary>
        private class AllowedValuesDefinitionPropsTable : C1PropsTable<AllowedValuesDefinition>
        {
            private const string BindingsProp = "Binding";
            private const string ValuesProp = "Values";
            public AllowedValuesDefinitionPropsTable()
            {
                RegisterProp(BindingsProp, (writer, obj) => 
                    { if (obj._bindings.ShouldSerialize()) writer.WriteObject(BindingsProp, obj._bindings); }, 
                    (reader, obj) => reader.ReadObject(obj._bindings));
                RegisterProp(ValuesProp, (writer, obj) => writer.WriteCollection(ValuesProp, obj._values, false, false, false, true), 
                    (reader, obj) => reader.ReadCollection(obj._values));
            }
        }

        private readonly static AllowedValuesDefinitionPropsTable _propsTable = new AllowedValuesDefinitionPropsTable();
    }


    /// <summary>
    /// Report parameter that adds an allowed-values definition, dependency checks against other
    /// parameters, and change notification through its collection.
    /// </summary>
    public class ReportParameter : Parameter, IC1Serializable
    {
        private AllowedValuesDefinition _allowedValuesDef;
        private string _displayText;

        /// <summary>
        /// The definition receives this parameter as owner, so AllowedValuesDefinition.Owner is
        /// never null for definitions created here.
        /// </summary>
        public ReportParameter()
        {
            _allowedValuesDef = new AllowedValuesDefinition(this);
        }

        private bool ShouldSerializeAllowedValuesDefinition()
        {
            return _allowedValuesDef.ShouldSerialize();
        }

        private void ResetAllowedValuesDefinition()
        {
            _allowedValuesDef.ResetAll();
        }


        protected override C1.WPF.Document.Serialization.IC1PropsTable GetPropsTable()
        {
            return _propsTable;
        }


        /// <summary>
        /// Notifies after the base rename so the report learns of the new name.
        /// </summary>
        protected override void SetName(string value)
        {
            base.SetName(value);
            OnPropertyChanged();
        }

        /// <summary>
        /// Routes through the owning collection, which drops the notification while it is inside
        /// BeginUpdate and EndUpdate. A parameter that is not in a ReportParameterCollection does
        /// not notify.
        /// </summary>
        protected override void OnPropertyChanged()
        {
            ReportParameterCollection collection = base.Owner as ReportParameterCollection;
            if (collection != null)
            {
                collection.NotifyReportChanged();
            }
        }


        internal void ResetState()
        { 
        }

        /// <summary>
        /// Resets evaluation only for fixed-list entries. Bound values are evaluated again on every
        /// GetLabeledValues call.
        /// </summary>
        internal void RefreshValues()
        {
            foreach (ReportLabeledValue rlv in _allowedValuesDef.Values)
            {
                rlv.Label.ResetEvaluation();
                rlv.Value.ResetEvaluation();
            }
        }


        /// <summary>
        /// True when the binding's data source or expressions, or any fixed value or label, refer
        /// to p.
        /// </summary>
        internal bool DependsOn(ReportParameter p)
        {
            if (_allowedValuesDef.Binding.UsesParameter(p))
            {
                return true;
            }
            foreach (ReportLabeledValue rlv in _allowedValuesDef.Values)
            {
                if (rlv.Value.UsesParameter(p) || rlv.Label.UsesParameter(p))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects every other parameter of the report that this parameter's allowed values refer
        /// to, according to DependsOn. It needs ParentReport to be set, because a null report
        /// throws at report.Parameters.
        /// </summary>
        internal List<ReportParameter> GetDependentParameters()
        {
            C1FlexReport report = ParentReport;
            List<ReportParameter> list = new List<ReportParameter>();
            foreach (ReportParameter param in report.Parameters)
            {
                if (param != this && DependsOn(param))
                {
                    list.Add(param);
                }
            }
            return list;
        }


        public override object CreateSame()
        {
            return new ReportParameter();
        }

        /// <summary>
        /// Copies the base Parameter state first, and then copies the allowed-values definition
        /// only when the source is also a ReportParameter.
        /// </summary>
        public override void AssignFrom(object source)
        {
            base.AssignFrom(source);
            ReportParameter param = source as ReportParameter;
            if (param != null)
            {
                _allowedValuesDef.AssignFrom(param._allowedValuesDef);
            }
        }


        #region IC1Serializable

        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            _propsTable.Serialize(writer, this);
        }

        void IC1Serializable.Deserialize(C1.WPF.Document.Serialization.C1ReaderBase reader)
        {
            _propsTable.Deserialize(reader, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }

        #endregion

        /// <summary>
        /// Null unless the parameter's document source is a C1FlexReport.
        /// </summary>
        public C1FlexReport ParentReport
        {
            get
            {
                return DocumentSource as C1FlexReport;
            }
        }

        public AllowedValuesDefinition AllowedValuesDefinition
        {
            get
            {
                return _allowedValuesDef;
            }
        }

        /// <summary>
        /// Read-only from outside the assembly and not registered in the props table here.
        /// </summary>
        public string DisplayText
        {
            get { return _displayText; }
            internal set {  _displayText = value; }
        }

        /// <summary>
        /// Extends the base Parameter props table with the allowed-values definition, which is read
        /// into the existing instance.
        /// </summary>
        private class ReportParameterPropsTable : Parameter.PropsTable<ReportParameter>
        {
            private const string PropNameAllowedValuesDefinition = "AllowedValuesDefinition";
            public ReportParameterPropsTable()
            {
                RegisterProp(PropNameAllowedValuesDefinition, 
                    (writer, obj) => writer.WriteObject(PropNameAllowedValuesDefinition, obj.AllowedValuesDefinition, false, false, false), 
                    (reader, obj) => reader.ReadObject(obj.AllowedValuesDefinition));
            }
        }

        private readonly static ReportParameterPropsTable _propsTable = new ReportParameterPropsTable();
    }

    /// <summary>
    /// Parameter collection of a report. Every insert, remove, replace or clear notifies the report
    /// unless an update is in progress.
    /// </summary>
    public class ReportParameterCollection : ParameterCollection
    {
        /// <summary>
        /// Counts open BeginUpdate calls. Nesting works, so two BeginUpdate calls need two
        /// EndUpdate calls before notifications resume.
        /// </summary>
        private int _mutableCounter;

        private bool IsMutable { get { return _mutableCounter != 0; } }

        /// <summary>
        /// Does nothing during an update or when the collection is not owned by a C1FlexReport.
        /// </summary>
        internal void NotifyReportChanged()
        {
            if (IsMutable)
            {
                return;
            }
            var report = Report;
            if (Report != null)
            {
                Report.OnReportDefinitionChanged();
            }
        }

        internal void BeginUpdate()
        {
            _mutableCounter++;
        }

        internal void EndUpdate()
        {          
            _mutableCounter--;
        }

        /// <summary>
        /// Clear reaches ClearItems, whose notification is suppressed because the counter is
        /// non-zero at that point.
        /// </summary>
        internal void ClearWithoutNotify()
        {
            BeginUpdate();
            Clear();
            EndUpdate();
        }


        /// <summary>
        /// Each override performs the base change first and only then notifies, so the report sees
        /// the updated collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            NotifyReportChanged();
        }

        protected override void InsertItem(int index, Parameter item)
        {
            base.InsertItem(index, item);
            NotifyReportChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            NotifyReportChanged();
        }

        protected override void SetItem(int index, Parameter item)
        {
            base.SetItem(index, item);
            NotifyReportChanged();
        }

    
        public C1FlexReport Report 
        {
            get
            {
                return base.Owner as C1FlexReport; 
            }
        }

        /// <summary>
        /// The getter casts, so an element that is not a ReportParameter throws
        /// InvalidCastException.
        /// </summary>
        public new ReportParameter this[int index]
        {
            get
            {
                return (ReportParameter)base[index];
            }
            set
            {
                base[index] = value;
            }
        }

        public new ReportParameter this[string name]
        {
            get
            {
                return (ReportParameter)base[name];
            }
        }
    }
}
