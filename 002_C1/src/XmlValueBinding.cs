/*
 * A property descriptor that reads and writes a typed value stored as text in an XML container,
 * with subclasses supplying how the text is read, written and cleared. The constructor fixes the
 * property type, its TypeDescriptor converter and a predicate, chosen by type, that decides which
 * values clear the text. Reading parses the text with the converter. Writing stores
 * value.ToString() or clears the text. Equality adds XmlName to the base equality.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;

internal abstract class XmlValueBinding<TComponent> : PropertyDescriptorBase2 where TComponent : XContainer
{
	private readonly TypeConverter _converter;
	private readonly bool _isNullable;

	// returns true if the given value should be converted to NULL
	// note: this is a field in order to ensure it is compiled once
	private Func<object, bool> _convertToNull;

	private Type _propertyType;

	private XName _propertyName;

	protected abstract string ReadText(TComponent component);

	protected abstract void WriteText(TComponent component, string serializedValue);

	protected abstract void ClearValue(TComponent component);

	public XName XmlName
	{
		get
		{
			return _propertyName;
		}
		private set
		{
			_propertyName = value;
		}
	}

	public override Type PropertyType
	{
		get { return _propertyType; }
	}

	public override Type ComponentType
	{
		get
		{

			return typeof(TComponent);
		}
	}

	/// <summary>
	/// The predicate is built by rewriting a template written for int?: every Convert and TypeIs
	/// node is rebuilt to target the given type. Any other node makes the replacer return
	/// ExpressionExtensions.Nothing.
	/// </summary>
	private Expression<Func<object, bool>> GetIsNotNullExpression(Type type)
	{
		Expression<Func<object, bool>> expr = x =>
			(x is int?)
			? false
			: !((int?)x).HasValue;
		return Expression.Lambda<Func<object, bool>>(expr.Body.Replace(
			e =>
			{
				switch (e.NodeType)
				{
					case ExpressionType.Convert:
						return Expression.Convert(((System.Linq.Expressions.UnaryExpression)e).Operand, type);
					case ExpressionType.TypeIs:
						return Expression.TypeIs(((TypeBinaryExpression)e).Expression, type);
				}
				return ExpressionExtensions.Nothing;
			}),
			expr.Parameters.ToArray());
	}


	/// <summary>
	/// The name of the attribute or element that holds the value.
	/// </summary>
	protected XName ElementName
	{
		get { return XmlName; }
	}

	protected XmlValueBinding(XName propertyName, Type propertyType)
		: base(propertyName.ToString(), EmptyArray<Attribute>.Instance)
	{
		XmlName = propertyName;
		_propertyType = propertyType;
		_converter = TypeDescriptor.GetConverter(propertyType);
		_isNullable = propertyType.IsOfGenericType(typeof(Nullable<>));
		
		if (_isNullable)
		{
			// Nullable types use the compiled predicate. Non-nullable value types never map to
			// null, and reference types map only null itself.
			_convertToNull = GetIsNotNullExpression(propertyType).Compile();
		}
		else
		{
			if (propertyType.IsValueType)
			{
				_convertToNull = x => false;
			}
			else
			{
				_convertToNull = x => x == null;
			}
		}
	}

	protected sealed override object GetValueCore(object component)
	{
		var xcomponent = (TComponent)component;

		var valueString = ReadText(xcomponent);
		// Missing text is returned as null. For string properties the text is returned unchanged,
		// including an empty string.
		if ((valueString == null) || _propertyType == typeof(string))
		{
			return valueString;
		}
		// For non-string types, empty text gives null instead of being passed to the converter.
		if (valueString.Length == 0)
		{
			return null;
		}
		// For example, an int property holding the text "42" returns the boxed integer 42.
		return _converter.ConvertFromString(valueString);
	}

	protected sealed override void SetValueCore(object component, object value)
	{
		var xcomponent = (TComponent)component;

		// A null value always clears the text, and for nullable types the predicate is checked as
		// well. For example, the value 5 for an int? property writes "5".
		if ((value == null) || (_isNullable && _convertToNull(value)))
		{
			ClearValue(xcomponent);
		}
		else
		{
			WriteText(xcomponent, value.ToString());
		}
	}

	public bool Equals(XmlValueBinding<TComponent> obj)
	{
		if (obj == null) { return false; }
		// Reference equality is checked first as a shortcut.
		if (this == obj) { return true; }

		return
			base.Equals(obj)
			&& Object.Equals(obj.XmlName, XmlName);
	}

	public override bool Equals(object obj)
	{
		if (obj == null) { return false; }
		if (this == obj) { return true; }
		// Any object that is not an XmlValueBinding becomes null through the as cast and compares
		// unequal.
		return Equals(obj as XmlValueBinding<TComponent>);
	}

	public override int GetHashCode()
	{
		// The multiplication binds before the XOR, so the base hash is multiplied by 397 and then
		// combined with the XmlName hash. Equal bindings agree on both parts, so their hashes
		// match.
		return base.GetHashCode() * 397 ^ this.XmlName.GetHashCode();
	}
}
