using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace C1
{
	/// <summary>
	/// Checks of method arguments.
	/// </summary>
	internal static class Argument
	{
		public static void NotNull<T>(T value, string name)
		{
			if (value == null)
				throw new ArgumentNullException(name);
		}

		/// <summary>
		/// Checks the argument and returns it, for use inside expressions.
		/// </summary>
		public static T ArgNotNull<T>(T value, string name)
		{
			NotNull(value, name);
			return value;
		}

		public static void ThrowIf(bool condition, string name)
		{
			if (condition)
				throw new ArgumentException(name, name);
		}

		public static void NotLess(int value, int minimum, string name)
		{
			if (value < minimum)
				throw new ArgumentOutOfRangeException(name);
		}

		public static void NotGreater(int value, int maximum, string name)
		{
			if (value > maximum)
				throw new ArgumentOutOfRangeException(name);
		}
	}

	/// <summary>
	/// Checks of the part's own consistency; a failed check is an internal error.
	/// </summary>
	internal static class Ensure
	{
		public static void Fail()
		{
			Fail(null);
		}

		public static void Fail(string message)
		{
			throw new AssertionException(message ?? EMCommon.InternalError);
		}

		public static void That(bool condition, string message = null)
		{
			if (!condition)
				Fail(message);
		}

		public static void Not(bool condition, string message = null)
		{
			That(!condition, message);
		}

		public static void Implies(bool condition, bool consequence)
		{
			That(!condition || consequence);
		}

		public static void AreEqual<T>(T expected, T actual)
		{
			if (!EqualityComparer<T>.Default.Equals(expected, actual))
				Fail(StringExtensions.InvariantFormat("Expected {0}, found {1}", expected, actual));
		}

		public static void IsEmpty<T>(IEnumerable<T> items)
		{
			That(!items.Any(), "Empty sequence expected");
		}

		public static void DoesNotContainNulls<T>(IEnumerable<T> items)
		{
			That(items.All(x => x != null), "Null item");
		}
	}

	/// <summary>
	/// Asserts of state that the code relies on.
	/// </summary>
	internal static class Assert
	{
		public static void IsValidEnum<T>(T value) where T : struct
		{
			Ensure.That(Enum.IsDefined(typeof(T), value), "Invalid enum value");
		}

		public static void IsNullOrIs<T>(object value)
		{
			Ensure.That(value == null || value is T, "Unexpected type");
		}
	}

	internal static class StringExtensions
	{
		/// <summary>
		/// Formats with the invariant culture.
		/// </summary>
		public static string InvariantFormat(this string format, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}
	}

	/// <summary>
	/// The exceptions for values and states that an operation does not accept.
	/// </summary>
	internal static class EnumValidator
	{
		/// <summary>
		/// An operation that the algorithm does not support (the flag tells whether it does).
		/// </summary>
		public static Exception NotSupported(bool supported)
		{
			return supported ? new InvalidOperationException(EMCommon.InternalError) : new NotSupportedException();
		}

		public static Exception Throw(bool supported)
		{
			return NotSupported(supported);
		}

		public static Exception InvalidState(bool expected)
		{
			return new InvalidOperationException(EMCommon.InternalError);
		}

		public static Exception UnexpectedValue(object value)
		{
			return new ArgumentOutOfRangeException("value", value, null);
		}

		public static Exception InvalidValue<T>(T value)
		{
			return new ArgumentOutOfRangeException(typeof(T).Name, value, null);
		}
	}
}

/// <summary>
/// An enumerator over no items.
/// </summary>
internal sealed class EmptyEnumerator<T> : System.Collections.Generic.IEnumerator<T>
{
	public static readonly EmptyEnumerator<T> Instance = new EmptyEnumerator<T>();

	public T Current
	{
		get { throw new InvalidOperationException(); }
	}

	object System.Collections.IEnumerator.Current
	{
		get { return Current; }
	}

	public bool MoveNext()
	{
		return false;
	}

	public void Reset()
	{
	}

	public void Dispose()
	{
	}
}

/// <summary>
/// An enumerator over one item.
/// </summary>
internal sealed class SingleEnumerator<T> : System.Collections.Generic.IEnumerator<T>
{
	private readonly T _item;
	private int _position = -1;

	public SingleEnumerator(T item)
	{
		_item = item;
	}

	public T Current
	{
		get
		{
			if (_position != 0)
				throw new InvalidOperationException();
			return _item;
		}
	}

	object System.Collections.IEnumerator.Current
	{
		get { return Current; }
	}

	public bool MoveNext()
	{
		if (_position >= 0)
		{
			_position = 1;
			return false;
		}
		_position = 0;
		return true;
	}

	public void Reset()
	{
		_position = -1;
	}

	public void Dispose()
	{
	}
}
