/*
 * Holds one group row's settings: the group type, an optional field name and a sort direction.
 * Each setter raises PropertyChanged only when the value actually changes. A new row has type
 * None, a null direction and an empty field name.
 */
using C1.WPF.GanttView;
using System.ComponentModel;

internal class GroupItem : INotifyPropertyChanged
{
	private bool? isAscend;
	private GroupType type;
	private string fieldName;

	public event PropertyChangedEventHandler PropertyChanged;
	private void OnPropertyChanged(string attributeName)
	{
		if (PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(attributeName));
	}

	public bool? IsAscend
	{
		get
		{
			return isAscend;
		}
		set
		{
			if (isAscend != value)
			{
				isAscend = value;
				OnPropertyChanged("IsAscend");
			}
		}
	}

	public string FieldName
	{
		get
		{
			return fieldName;
		}
		set
		{
			if (fieldName != value)
			{
				fieldName = value;
				OnPropertyChanged("FieldName");
			}
		}
	}
	public GroupType Type
	{
		get { return type; }
		set
		{
			if (type != value)
			{
				type = value;
				OnPropertyChanged("Type");
			}
		}
	}

	public GroupItem()
	{
		type = GroupType.None;
		isAscend = null;
		fieldName = "";
	}
}
