using System.Collections.Generic;
using System.ComponentModel;
using C1.Chart;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.FlexChart;

namespace C1.WPF.FlexReport.FlexChart
{
    /// <summary>
    /// Represents the labels that can be attached to each point in the series.
    /// </summary>
    public class DataLabel : DataLabelBase
    {
		#region ** fields

		private const LabelPosition DefaultPosition = LabelPosition.None;

		private LabelPosition _position;

		#endregion

		#region ** ctor

		internal DataLabel(FlexChartField owner)
            : base(owner)
		{
		}

		#endregion

		#region ** object model

        /// <summary>
        /// A label with only a non-default position still counts as changed, so it is saved even
        /// when the base settings are default.
        /// </summary>
        internal override bool ShouldSerialize()
        {
            return base.ShouldSerialize()
				|| _position != DefaultPosition;
        }

        internal override void Reset()
        {
            base.Reset();
			_position = DefaultPosition;
        }

        internal override IC1PropsTable GetPropsTable()
        {
            return _objectProperties;
        }

		/// <summary>
		/// Assign all values of source object to this <see cref="DataLabel"/> instance.
		/// </summary>
		/// <param name="source">Source <see cref="DataLabel"/> to assign from.</param>
		public override void AssignFrom(object source)
		{
			// Base settings are copied even when the source is only a DataLabelBase; Position is
			// copied only from another DataLabel.
			base.AssignFrom(source);
			var beh = source as DataLabel;
			if (beh == null)
			{
				return;
			}
			_position = beh._position;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="DataLabel"/> derived class.
		/// </summary>
		/// <returns>A new <see cref="DataLabel"/> object.</returns>
		public override object CreateSame()
		{
			return new DataLabel((FlexChartField)Owner);
		}

		/// <summary>
		/// Copys the current <see cref="DataLabel"/> instance settings to the destination data label object.
		/// </summary>
		/// <param name="dst">The data label instance to copy the settings to.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void CopyTo(C1.WPF.Document.FlexChart.DataLabelBase dst)
		{
			// dst must be a Document DataLabel; any other DataLabelBase throws an
			// InvalidCastException after the base settings are copied.
			base.CopyTo(dst);
			((C1.WPF.Document.FlexChart.DataLabel)dst).Position = _position;
		}

		#endregion

		#region ** public

		/// <summary>Gets or sets the position of the data labels.</summary>
		[DefaultValue(DefaultPosition)]
		public LabelPosition Position
		{
			get { return _position; }
			set
			{
				if (_position == value)
				{
					return;
				}
				_position = value;
				OnPropertyChanged();
			}
		}

		#endregion


		#region ** serialization

		private static readonly DataLabelPropsTable _objectProperties = new DataLabelPropsTable();

		private class DataLabelPropsTable : DataLabelBase.DataLabelPropsTable<DataLabel>
		{
			private const string PropPosition = "Position";

			public DataLabelPropsTable()
			{
				// Position is written only when it differs from None, so a missing entry loads as
				// the default None.
				RegisterProp(PropPosition,
					(w, o) => w.WriteEnum(PropPosition, o._position, DefaultPosition),
					(w, o) => o._position = w.ReadEnum<LabelPosition>());
			}
		}

		#endregion
	}
}
