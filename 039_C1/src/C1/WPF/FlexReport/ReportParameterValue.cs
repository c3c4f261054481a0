/*
 * One named parameter value in a report's parameter collection, holding a script-evaluated value.
 * A change of name or value, or a chart-binding change, marks the owning report's definition
 * changed. Name and Value are serialized by hand.
 */
using System.ComponentModel;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
	public class ReportParameterValue : NamedObject, IC1Serializable, IChartBinding
	{
		private ScriptObjectValue _value;

		private const string PropName = "Name";
		private const string PropValue = "Value";

		#region object model
		public ReportParameterValue()
		{
			// Owning the value lets it report changes back through IChartBinding.
			_value = new ScriptObjectValue { Owner = this };
		}

		[Browsable(false)]
		public C1FlexReport ParentReport => Owner?.Owner?.Report;
		[Browsable(false)]
		public new ReportParameterValues Owner => (ReportParameterValues)base.Owner;
		public ScriptObjectValue Value
		{
			get => _value;
			set
			{
				// TryAssignFrom returning false means nothing changed, so no notification is sent.
				if (!_value.TryAssignFrom(value))
					return;
				OnValueChanged();
			}
		}
		#endregion

		#region default value
		private bool ShouldSerializeValue()
		{
			return _value.ShouldSerialize(null);
		}

		private void ResetValue()
		{
			_value.ResetAll();
		}
		#endregion

		#region internal
		/// <summary>
		/// A value not yet attached to a report changes nothing else.
		/// </summary>
		private void OnValueChanged()
		{
			var owner = ParentReport;
			owner?.OnReportDefinitionChanged();
		}
		#endregion

		#region overrides
		protected override void SetName(string value)
		{
			base.SetName(value);
			OnValueChanged();
		}

		ReportScriptContext IChartBinding.ActiveReport => ParentReport?.ScriptContext;

		void IChartBinding.OnObjectChanged(object sender)
		{
			OnValueChanged();
		}

		public override object CreateSame()
		{
			return new ReportParameterValue();
		}

		/// <summary>
		/// Sources of another type are ignored; setting Name goes through SetName, so it also
		/// notifies the report.
		/// </summary>
		public override void AssignFrom(object source)
		{
			var src = source as ReportParameterValue;
			if (src != null)
			{
				Name = src.Name;
				_value.AssignFrom(src._value);
			}
		}
		#endregion
		#region IC1serializable implementation

		void IC1Serializable.Serialize(C1WriterBase writer)
		{
			writer.WriteIfNotNullOrEmpty(PropName, Name);
			if (_value.ShouldSerialize(null))
				writer.WriteObject(PropValue, _value, false, false);

		}

		/// <summary>
		/// Properties other than Name and Value get no case in this switch.
		/// </summary>
		void IC1Serializable.Deserialize(C1ReaderBase reader)
		{
			while (reader.ReadProp())
			{
				switch (reader.PropName)
				{
					case PropName:
						Name = reader.ReadString();
						break;
					case PropValue:
						reader.ReadObject(_value);
						break;
				}
			}
		}

		void IC1Serializable.ReadProp(C1ReaderBase reader)
		{
		}
		#endregion
	}
}
