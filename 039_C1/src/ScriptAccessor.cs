/*
 * Resolves and assigns script member paths against live .NET objects through reflection.
 * CurrentObject is the root of the path and is held in the token's value. GetProperty walks the
 * argument list of member names, each of which may be followed by an argument list, through
 * properties, methods, indexers and list indexing. It leaves the final property unread so that the
 * caller can read or write it. GetResolvedValue and SetValue first handle script holders such as
 * Routine, ScriptProperty, ValueHolder and IScriptValue, and use the walk otherwise.
 * SetPropertyValue converts script values to the target property's type through the evaluator's
 * number, date and text conversions; SetContext replaces the token value, which changes what later
 * calls see.
 */
using C1.WPF;
using C1.WPF.Document;
using C1.WPF.FlexReport;
using C1.WPF.FlexReport.ScriptEngine;
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Media;

/// <summary>
/// Represents an expression that accesses an object, its properties, methods and indexers.
/// </summary>
internal class ScriptAccessor : FunctionNode
{
	/// <summary>
	/// Matches public static and instance members without regard to case. Lookups first add
	/// DeclaredOnly, so members declared on the runtime type win over inherited members with the
	/// same name.
	/// </summary>
	const BindingFlags DefaultMethodFlags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.IgnoreCase;

	internal ScriptAccessor(ScriptEvaluator se, ScriptToken tok, ArrayList args)
		: base(se, tok, args)
	{
	}
	/// <summary>
	/// Provides properties that will be run to get or set values.
	/// </summary>
	private void GetProperty(out PropertyInfo lastProperty, out object lastObtained)
	{
		// The walk starts at the token's object. On exit, lastObtained is either the final value
		// or, when lastProperty is set, the object that owns that still unread property.
		lastObtained = CurrentObject;
		lastProperty = null;

		for (int i = 0; i < ArgumentCount; ++i)
		{
			object[] argreal = null;
			Type[] argtype = new Type[0];
			Type current = lastObtained.GetType();

			// A string argument is a member name. An ArrayList that directly follows it holds that
			// member's argument expressions, which are evaluated here.
			if (arguments[i] is string)
			{
				string name = arguments[i] as string;

				// find property or method
				if (i < ArgumentCount - 1 && (arguments[i + 1] is ArrayList))
				{
					// Advancing i consumes the argument list, so the outer loop does not treat it
					// as the next step of the path.
					i++;
					ArrayList args = (ArrayList)arguments[i];
					argreal = new object[args.Count];
					argtype = new Type[args.Count];
					for (int k = 0; k < args.Count; ++k)
					{
						argreal[k] = (args[k] as ScriptNode).Evaluate();
						// Parameter types come from the evaluated runtime values, so overload
						// matching depends on the runtime type each expression produced.
						argtype[k] = argreal[k].GetType();
					}
				}

				// Find properties that have the specified argument types of itself.
				lastProperty = Utils.GetProperty(
					current, name, DefaultMethodFlags | BindingFlags.DeclaredOnly, null, argtype);
				if (lastProperty == null)
				{
					// Find properties that have the compatible types to the specified 
					// argument types of itself. For example, short is compatible to int
					lastProperty = Utils.GetProperty(
						current, name, DefaultMethodFlags, null, argtype);
				}

				if (lastProperty != null)
				{
					// Only an intermediate property is read here. The final property is returned
					// unread, so SetValue can assign it and GetResolvedValue can read it.
					if (lastProperty != null && i < ArgumentCount - 1)
					{
						lastObtained = lastProperty.GetValue(lastObtained, argreal);
						lastProperty = null;
					}
				}
				else
				{
					// Search methods, declared ones first
					MethodInfo mi = Utils.GetMethod(
						current, name, DefaultMethodFlags | BindingFlags.DeclaredOnly, argtype);
					if (mi == null)
						mi = Utils.GetMethod(
							current, name, DefaultMethodFlags, argtype);
					// As a last resort the method is matched by name alone, and each argument is
					// coerced to its parameter type through the host. Any argument that does not
					// convert is passed as null, and a mismatch in parameter count rejects the
					// method.
					if (mi == null)
					{
						mi = current.GetMethod(
							name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
						if (mi != null)
						{
							// check type
							ParameterInfo[] param = mi.GetParameters();
							if (param.Length == argreal.Length)
							{
								for (int q = 0; q < argreal.Length; q++)
								{
									if (!context.Host.TryConvert(argreal[q], param[q].ParameterType, out argreal[q]))
										argreal[q] = null;
								}
							}
							else
							{
								mi = null;
							}
						}
					}
					if (mi != null)
					{
						lastObtained = mi.Invoke(lastObtained, argreal);
						lastProperty = null;
					}
					else
					{
						// If there are arguments but no matching method, the name is treated as
						// indexed access such as Cells(3). The named property is read first,
						// unless the name is Item itself, and its value is then indexed.
						if (argreal != null)
						{
							if (string.Compare(name, "Item", StringComparison.OrdinalIgnoreCase) != 0)
							{
								// first, try to get property (like Cells("3"))
								lastProperty = current.GetProperty(name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly);
								if (lastProperty == null)
									lastProperty = current.GetProperty(name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
								if (lastProperty != null)
								{
									lastObtained = lastProperty.GetValue(lastObtained, null);
									current = lastObtained.GetType();
								}
							}

							// Double arguments are truncated to int for the indexer lookup, so an
							// argument of 2.9 reads index 2.
							for (int k = 0; k < argreal.Length; k++)
							{
								if (argreal[k] is double)
								{
									argreal[k] = (int)((double)argreal[k]);
									argtype[k] = typeof(int);
								}
							}
							lastProperty = Utils.GetProperty(current, "Item",
								DefaultMethodFlags | BindingFlags.DeclaredOnly, null, argtype);
							if (lastProperty == null)
								lastProperty = Utils.GetProperty(current, "Item",
									DefaultMethodFlags, null, argtype);

							if (lastProperty != null)
							{
								lastObtained = lastProperty.GetValue(lastObtained, argreal);
								lastProperty = null;
							}
							else if ((lastObtained is IList) && argtype.Length == 1 && argtype[0] == typeof(int))
							{
								// When no Item indexer matches, a single int argument indexes an
								// IList directly.
								lastObtained = (lastObtained as IList)[(int)argreal[0]];
								lastProperty = null;
							}
							else
							{
								throw new Exception(string.Format(Strings.ScriptEngineExceptionPropertyMethodNotFound, name));
							}
						}
						else
						{
							throw new Exception(string.Format(Strings.ScriptEngineExceptionPropertyMethodNotFound, name));
						}
					}
				}
			}
			else
			{
				// A non-string argument ends the walk. A bracket list is applied through a Value
				// method, first with the raw list items and then with any ScriptNode items
				// evaluated. If neither matches, the walk stops with no property.
				if (arguments[i] is ArrayList)
				{
					// square brackets []
					ArrayList args = (ArrayList)arguments[i];
					argreal = new object[args.Count];
					argtype = new Type[args.Count];
					for (int k = 0; k < args.Count; k++)
					{
						argreal[k] = args[k];
						argtype[k] = argreal[k].GetType();
					}

					MethodInfo mi = Utils.GetMethod(
						current, "Value", DefaultMethodFlags, argtype);
					if (mi != null)
					{
						lastObtained = mi.Invoke(lastObtained, argreal);
						lastProperty = null;
						break;
					}
					else
					{
						for (int k = 0; k < args.Count; k++)
							if (args[k] is ScriptNode)
							{
								argreal[k] = ((ScriptNode)args[k]).Evaluate();
								argtype[k] = argreal[k].GetType();
							}
						mi = Utils.GetMethod(
							current, "Value", DefaultMethodFlags, argtype);
						if (mi != null)
						{
							lastObtained = mi.Invoke(lastObtained, argreal);
							lastProperty = null;
							break;
						}
					}
				}
				lastProperty = null;
				break; // not found
			}
		}
	}

	private void SetPropertyValue(PropertyInfo p, object obj, object value)
	{
		if (p.PropertyType == typeof(byte))
		{
			p.SetValue(obj, (byte)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(sbyte))
		{
			p.SetValue(obj, (sbyte)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(short))
		{
			p.SetValue(obj, (short)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(ushort))
		{
			p.SetValue(obj, (ushort)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(int))
		{
			p.SetValue(obj, (int)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(uint))
		{
			p.SetValue(obj, (uint)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(long))
		{
			p.SetValue(obj, (long)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(ulong))
		{
			p.SetValue(obj, (ulong)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(float))
		{
			p.SetValue(obj, (float)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(double))
		{
			p.SetValue(obj, context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(decimal))
		{
			p.SetValue(obj, (decimal)context.ToDouble(value), null);
			return;
		}
		if (p.PropertyType == typeof(bool))
		{
			// Any nonzero number stores true.
			p.SetValue(obj, context.ToDouble(value) != 0, null);
			return;
		}
		if (p.PropertyType == typeof(DateTime))
		{
			p.SetValue(obj, context.ToDate(value), null);
			return;
		}
		if (p.PropertyType == typeof(string))
		{
			p.SetValue(obj, context.ToText(value), null);
			return;
		}
		// A color property accepts a Color, a color string parsed with the evaluator's culture, or
		// a number taken as an OLE color value; anything else throws.
		if (p.PropertyType == typeof(Color))
		{
			if (value is Color)
			{
				p.SetValue(obj, value, null);
				return;
			}
			if (value is string)
			{
				Color c;
				if (ReportConverter.TryParseColor(value as string, context.Culture, out c))
				{
					p.SetValue(obj, c, null);
					return;
				}
				throw new ScriptException(Strings.ScriptEngineInvalidValueNotColor, new object[] { value });
			}
			double dblValue;
			if (context.TryGetDouble(value, true, out dblValue))
			{
				// The double goes through long before the unchecked int cast. This lets values
				// above int.MaxValue, such as those with a nonzero top byte, keep their bit
				// pattern.
				var colorValue = unchecked((int)(long)context.ToDouble(value));
				Color color;
				// A zero top byte means the number carries no alpha, so 0x0000FF goes to FromOle.
				// A value such as 0x800000FF passes its top byte to FromOleAlpha.
				if ((colorValue & 0xFF000000) == 0)
					color = C1Colors.FromOle(colorValue);  // does not include alpha
				else
					color = C1Colors.FromOleAlpha(colorValue);  // includes alpha
				p.SetValue(obj, color, null);
				return;
			}
			throw new ScriptException(Strings.ScriptEngineInvalidValueNotColor, new object[] { value });
		}

		// assign null doesn't require conversion
		if (Utils.IsNull(value))
		{
			p.SetValue(obj, value, null);
			return;
		}
		if (p.PropertyType == value.GetType())
		{
			p.SetValue(obj, value, null);
			return;
		}
		// Enums are parsed by name, ignoring case. A numeric value is first truncated to int and
		// parsed as its digits, so 2.0 becomes "2". A failed parse falls through to the later
		// conversions.
		if (Utils.IsEnum(p.PropertyType))
		{
			// convert string to enum value if it's possible
			double number;
			var name = Utils.TryAsNumber(value, out number) ? ((int)number).ToString() : context.ToText(value);
			object enumValue;

			// try to parse Enum value (ignore case)
			try
			{
				enumValue = Enum.Parse(p.PropertyType, name, true);
			}
			catch
			{
				enumValue = null;
			}

			if (enumValue != null)
			{
				p.SetValue(obj, enumValue, null);
				return;
			}
		}
		// An IScriptValue property is not replaced. The value is pushed into the object the
		// property already holds, and that object must not be null.
		if (Utils.GetInterface(p.PropertyType, "IScriptValue", false) == typeof(IScriptValue))
		{
			var val = p.GetValue(obj, null) as IScriptValue;
			if (val == null)
				throw new Exception(
					string.Format(Strings.ScriptEngineCannotAssignValueViaIScriptValue,
					obj.GetType().FullName, p.Name));
			val.SetValue(value, context);
			return;
		}
		// Remaining types use the TypeDescriptor converter when it accepts the value's type.
		// Otherwise the value is set as is, and reflection decides whether it fits.
		var tc = TypeDescriptor.GetConverter(p.PropertyType);
		if ((tc != null) && tc.CanConvertFrom(value.GetType()))
		{
			p.SetValue(obj, tc.ConvertFrom(value), null);
			return;
		}
		p.SetValue(obj, value, null);
	}

	/// <summary>
	/// Binds a ScriptCallable to the target together with its argument values; any other object is
	/// replaced by this accessor's evaluated value. Arguments come from the first argument list
	/// when one is present, and otherwise from each argument in turn.
	/// </summary>
	public override void SetContext(object target, ScriptEvaluator evaluator)
	{
		ScriptCallable callable = CurrentObject as ScriptCallable;
		object result;
		if (callable == null)
		{
			result = Evaluate();
		}
		else if (ArgumentCount <= 0)
		{
			result = callable.Bind(context, target, null);
		}
		else
		{
			object[] values;
			ArrayList list = arguments[0] as ArrayList;
			if (list != null)
			{
				values = new object[list.Count];
				for (int k = 0; k < values.Length; k++)
					values[k] = ((ScriptNode)list[k]).Evaluate();
			}
			else
			{
				values = new object[ArgumentCount];
				for (int k = 0; k < values.Length; k++)
					values[k] = GetArgument(k);
			}
			result = callable.Bind(context, target, values);
		}
		// From here on, CurrentObject returns this result instead of the original token value.
		token.Value = result;
		base.SetContext(target, evaluator);
	}

	public override object Evaluate()
	{
		return context.GetValue(this);
	}

	/// <summary>
	/// Gets the object the expression refers to.
	/// </summary>
	public object CurrentObject
	{
		get
		{
			return token.Value;
		}
	}

	/// <summary>
	/// Get the value of the expression.
	/// </summary>
	public object GetResolvedValue()
	{
		object obj = CurrentObject;
		if (Utils.IsNull(obj))
			return null;

		// no need to look for properties if it's a base type value
		var objType = obj.GetType();
		// Strings and value types are returned directly unless a member path follows them.
		if ((obj is string || Utils.IsValueType(objType)) && !(ArgumentCount > 0 && arguments[0] is string))
			return obj;

		// In explicit mode, a callable resolves to its display text.
		if (context.Explicit && obj is ScriptCallable)
		{
			return (obj as ScriptCallable).ToDisplayText();
		}

		if (obj is ScriptProperty)
			return (obj as ScriptProperty).Value;

		if (obj is ValueHolder)
			return (obj as ValueHolder).GetValue();

		// A Routine is invoked with the accessor's raw argument list instead of being walked by
		// reflection.
		if (obj is Routine)
			return (obj as Routine).Invoke(context, arguments);

		PropertyInfo lastProperty;
		GetProperty(out lastProperty, out obj);

		// When the walk yields null, a found property is read without an instance, as a static
		// property; with no property the result is null.
		if (obj == null)
		{
			if (lastProperty != null)
				return lastProperty.GetValue(null, null);
			else
				return null;
		}

		objType = obj.GetType();
		if (lastProperty == null && (obj is string || Utils.IsValueType(objType)))
			return obj;

		if (lastProperty != null)
			return UnwrapValue(lastProperty.GetValue(obj, null));

		// With no member path, an object that exposes a Value property, or else a parameterless
		// Value method, resolves to that value. ValueHolder results are unwrapped.
		if (ArgumentCount == 0)
		{
			lastProperty = objType.GetProperty("Value", DefaultMethodFlags & ~BindingFlags.DeclaredOnly);
			if (lastProperty != null)
				return UnwrapValue(lastProperty.GetValue(obj, null));
			var mi = Utils.GetMethod(objType, "Value",
				BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, new Type[0]);
			if (mi != null)
				return UnwrapValue(mi.Invoke(obj, null));
		}
		return obj;
	}

	private object UnwrapValue(object value)
	{
		var holder = value as ValueHolder;
		if (holder != null)
			return holder.GetValue();
		return value;
	}

	/// <summary>
	/// Assigns value to the target referenced by the expression.
	/// </summary>
	public void SetValue(object value)
	{
		// Routine, ScriptProperty and IScriptValue roots take the value directly without a member
		// walk, so assigning to a Routine sets its result.
		object obj = CurrentObject;
		if (obj is Routine)
		{
			(obj as Routine).Result = value;
			return;
		}
		if (obj is ScriptProperty)
		{
			(obj as ScriptProperty).Value = value;
			return;
		}

		// [IScriptValue] set value
		if (obj is IScriptValue)
		{
			((IScriptValue)obj).SetValue(value, context);
			return;
		}

		PropertyInfo lastProperty;
		GetProperty(out lastProperty, out obj);

		// When the walk ends without a final property, the value goes to a public Value property
		// on the object the walk reached.
		if (lastProperty == null)
		{
			// if no property found to assign, try 
			lastProperty = obj.GetType().GetProperty(
				"Value", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
		}
		SetPropertyValue(lastProperty, obj, value);
	}

}
