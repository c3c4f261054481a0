/*
 * Property descriptors that read, write and reset one column of a DataRow. RowPropertyDescriptor
 * implements these operations on top of an abstract GetColumn, and ColumnPropertyDescriptor fixes
 * that to a single DataColumn, exposes it as a lambda expression and compares descriptors by that
 * column.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using C1.LiveLinq;

/// <summary>
/// Represents a column
/// </summary>
internal sealed class ColumnPropertyDescriptor : RowPropertyDescriptor
{
	private readonly DataColumn _property;
	public ColumnPropertyDescriptor(DataColumn column)
		: base(column.ColumnName, column.DataType)
	{
		_property = column;
	}

	protected override DataColumn GetColumn(DataRow row)
	{
		return _property;
	}

	public override LambdaExpression AsExpression()
	{
		// The lambda indexes the row by the captured column and returns the value as object.
		return (Expression<System.Func<DataRow, object>>)(r => r[_property]);
	}

	public bool Equals(ColumnPropertyDescriptor obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		// Two descriptors are equal only when they refer to the same column, so distinct columns
		// that share a name are not equal.
		return Equals(obj._property, _property);
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		return Equals(obj as ColumnPropertyDescriptor);
	}

	public override int GetHashCode()
	{
		// The hash code comes from the column, which keeps it consistent with Equals.
		return _property.GetHashCode();
	}
}

/// <summary>
/// An abstract property descriptor over a column of a DataRow.
/// </summary>
internal abstract class RowPropertyDescriptor : PropertyDescriptorBase2, IExpressionProvider
{
	private readonly Type _propertyType;
	protected abstract DataColumn GetColumn(DataRow row);

	public abstract LambdaExpression AsExpression();

	public override Type PropertyType { get { return _propertyType; } }

	public override Type ComponentType { get { return typeof(DataRow); } }

	protected RowPropertyDescriptor(string name, Type propertyType)
		: base(name, EmptyArray<Attribute>.Instance)
	{
		_propertyType = propertyType;
	}

	protected override object GetValueCore(object component)
	{
		var row = component as DataRow;
		// A component that is not a DataRow reads as null, and SetValueCore ignores it.
		if (row == null) return null;
		return row[GetColumn(row)];
	}

	protected override void SetValueCore(object component, object value)
	{
		var row = component as DataRow;
		if (row != null)
		{
			row[GetColumn(row)] = value;
		}
	}

	public override bool CanResetValue(object component)
	{
		return component is DataRow;
	}

	public override void ResetValue(object component)
	{
		var row = (DataRow)component;
		if (row == null) return;
		var column = GetColumn(row);
		// A nullable column is reset to DBNull; any other column gets the default of its data
		// type, for example 0 for an int column.
		if (column.AllowDBNull)
		{
			row[column] = DBNull.Value;
		}
		else
		{
			row[column] = C1.ReflectionExtensions.GetDefaultValue(column.DataType);
		}
	}
}
