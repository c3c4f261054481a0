using System.ComponentModel;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.FlexChart;

namespace C1.WPF.FlexReport.FlexChart
{
	/// <summary>
	/// Represents a data grouping for data-bound series.
	/// Adds a grouping level on the item.
	/// Items with matching group values are plotted as a single point.
	/// </summary>
	public class DataGroup : ChartNamedObject
	{
		#region ** fields
		private const SortEnum DefaultSort = SortEnum.Ascending;

		/// <summary>
		/// An expression for defining a custom grouping.
		/// </summary>
		private string _groupExpression;

		/// <summary>
		/// An expression for defining custom sorting.
		/// </summary>
		private string _sortExpression;

		/// <summary>
		/// An expression for defining custom filter.
		/// </summary>
		private string _filterExpression;

		/// <summary>
		/// The filter out name.
		/// </summary>
		private string _filterOutName;

		/// <summary>
		/// An expression for defining custom label.
		/// </summary>
		private string _labelExpression;

		/// <summary>
		/// Sort order.
		/// </summary>
		private SortEnum _sort = DefaultSort;
		#endregion

		#region ** serialization


		// serialization stuff

		private bool ShouldSerializeGroupExpression()
		{
			return !string.IsNullOrEmpty(_groupExpression);
		}

		private bool ShouldSerializeSortExpression()
		{
			return !string.IsNullOrEmpty(_sortExpression);
		}

		private bool ShouldSerializeFilterExpression()
		{
			return !string.IsNullOrEmpty(_filterExpression);
		}

		private bool ShouldSerializeFilterOutName()
		{
			return !string.IsNullOrEmpty(_filterOutName);
		}

		private bool ShouldSerializeLabelExpression()
		{
			return !string.IsNullOrEmpty(_labelExpression);
		}

		/// <summary>
		/// True when any expression is non-empty or the sort order differs from ascending;
		/// LabelExpression counts even though no public property exposes it.
		/// </summary>
		internal bool ShouldSerialize()
		{
			return ShouldSerializeGroupExpression()
				|| ShouldSerializeSortExpression()
				|| ShouldSerializeFilterExpression()
				|| ShouldSerializeFilterOutName()
				|| _sort != DefaultSort
				|| ShouldSerializeLabelExpression();
		}

		// serialization
		internal override IC1PropsTable GetPropsTable()
		{
			return _objectProperties;
		}

		private static readonly DataGroupPropsTable _objectProperties = new DataGroupPropsTable();

		private class DataGroupPropsTable : ChartNamedObject.PropsTable<DataGroup>
		{
			private const string PropGroupExpression = "GroupExpression";
			private const string PropSortExpression = "SortExpression";
			private const string PropFilterExpression = "FilterExpression";
			private const string PropFilterOutName = "FilterOutName";
			private const string PropSort = "Sort";
			private const string PropLabelExpression = "LabelExpression";

			public DataGroupPropsTable()
			{
				// Empty or null expressions are not written, so an empty string comes back as null
				// after a load.
				RegisterProp(PropSortExpression,
					(w, o) => w.WriteIfNotNullOrEmpty(PropSortExpression, o._sortExpression),
					(w, o) => o._sortExpression = w.ReadString());

				RegisterProp(PropFilterExpression,
					(w, o) => w.WriteIfNotNullOrEmpty(PropFilterExpression, o._filterExpression),
					(w, o) => o._filterExpression = w.ReadString());

				RegisterProp(PropFilterOutName,
					(w, o) => w.WriteIfNotNullOrEmpty(PropFilterOutName, o._filterOutName),
					(w, o) => o._filterOutName = w.ReadString());

				RegisterProp(PropGroupExpression,
					(w, o) => w.WriteIfNotNullOrEmpty(PropGroupExpression, o._groupExpression),
					(w, o) => o._groupExpression = w.ReadString());

				RegisterProp(PropLabelExpression,
					(w, o) => w.WriteIfNotNullOrEmpty(PropLabelExpression, o._labelExpression),
					(w, o) => o._labelExpression = w.ReadString());

				// Sort is written only when it differs from Ascending; a missing entry leaves the
				// field at its ascending default.
				RegisterProp(PropSort,
					(w, o) => w.WriteEnum(PropSort, o._sort, DefaultSort),
					(w, o) => o._sort = w.ReadEnum<SortEnum>());

			}
		}
		#endregion

		#region ** public

		/// <summary>
		/// Gets or sets an expression for the group.
		/// </summary>
		public string GroupExpression
		{
			get
			{
				return _groupExpression;
			}
			set
			{
				// Setting the same value raises no PropertyChanged, so assigning an unchanged
				// expression does not mark the report as modified.
				if (_groupExpression == value)
				{
					return;
				}

				_groupExpression = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets an expression for the filter.
		/// </summary>
		public string FilterExpression
		{
			get
			{
				return _filterExpression;
			}
			set
			{
				if (_filterExpression == value)
				{
					return;
				}

				_filterExpression = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets an expression for the sort.
		/// </summary>
		public string SortExpression
		{
			get
			{
				return _sortExpression;
			}
			set
			{
				if (_sortExpression == value)
				{
					return;
				}

				_sortExpression = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value of the filter out name.
		/// </summary>
		public string FilterOutName
		{
			get
			{
				return _filterOutName;
			}
			set
			{
				if (_filterOutName == value)
				{
					return;
				}

				_filterOutName = value;
				OnPropertyChanged();
			}
		}
		#endregion
		/// <summary>
		/// Gets or sets a flag determining whether sorting will be Ascending.
		/// </summary>
		[DefaultValue(DefaultSort)]
		public SortEnum Sort
		{
			get
			{
				return _sort;
			}
			set
			{
				if (_sort == value)
				{
					return;
				}

				_sort = value;
				OnPropertyChanged();
			}
		}

		#region ** ctor & co

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGroup"/> class.
		/// </summary>
		public DataGroup()
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="DataGroup"/> derived class.
		/// </summary>
		/// <returns>A new <see cref="DataGroup"/> object.</returns>
		public override object CreateSame()
		{
			return new DataGroup();
		}

		/// <summary>
		/// Assign all values of source object to this <see cref="DataGroup"/> instance.
		/// </summary>
		/// <param name="source">Source <see cref="DataGroup"/> to assign from.</param>
		public override void AssignFrom(object source)
		{
			// A null or non-DataGroup source is ignored silently and leaves this group unchanged.
			var other = source as DataGroup;
			if (other == null)
			{
				return;
			}

			// The name kept by ChartNamedObject is not copied here, only the grouping settings.
			_groupExpression = other._groupExpression;
			_sortExpression = other._sortExpression;
			_filterExpression = other._filterExpression;
			_filterOutName = other._filterOutName;
			_sort = other._sort;
			_labelExpression = other._labelExpression;
		}

		/// <summary>
		/// Gets the <see cref="FlexChartFieldBase"/> that owns current element.
		/// </summary>
		public override FlexChartFieldBase Field
		{
			get
			{
				// The owner chain is group to collection to chart field; a group not yet added to
				// a collection has no field.
				var col = Owner;
				return col == null ? null : col.Owner as FlexChartFieldBase;
			}
		}

		/// <summary>
		/// Gets the owner <see cref="DataGroupCollection"/> of this group.
		/// </summary>
		public new DataGroupCollection Owner
		{
			// A group placed in a container that is not a DataGroupCollection throws an
			// InvalidCastException here.
			get { return (DataGroupCollection)base.Owner; }
		}
		#endregion



	}

	/// <summary>
	/// Represents a collection of <see cref="DataGroup"/> instances.
	/// </summary>
	public class DataGroupCollection : C1.WPF.Document.NamedCollection<DataGroup>
	{
	}
}
