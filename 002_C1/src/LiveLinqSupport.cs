using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;

/// <summary>
/// Whether a sortable list is sorted.
/// </summary>
internal interface SortState<T>
{
	bool IsSorted { get; }
}

/// <summary>
/// Whether items of type T can be in a deleted state that a view can see (data rows can).
/// </summary>
internal static class DeletedStateHelper<T>
{
	public static bool IsAvailable()
	{
		return typeof(System.Data.DataRow).IsAssignableFrom(typeof(T)) || typeof(System.Data.DataRowView).IsAssignableFrom(typeof(T));
	}
}

/// <summary>
/// Converts source change notices to list change notices.
/// </summary>
internal static class ListChangedArgsFactory
{
	public static ListChangedEventArgs ToListChangedArgs<T>(SourceChangeEventArgs<T> e)
	{
		return ChangeEventArgsExtensions.ToListChangedArgs(e);
	}
}

/// <summary>
/// Copies of values, so that a value recorded now does not change when the original is edited.
/// </summary>
internal static class ValueCopier
{
	private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

	public static T Copy<T>(T value)
	{
		if (value == null || typeof(T).IsValueType)
			return value;
		var cloneable = value as ICloneable;
		if (cloneable != null)
			return (T)cloneable.Clone();
		return (T)MemberwiseCloneMethod.Invoke(value, null);
	}
}

/// <summary>
/// A queue of expressions that can queue the direct children of an expression.
/// </summary>
internal sealed class ExpressionQueue : Queue<Expression>
{
	public void EnqueueChildren(Expression expression)
	{
		new ChildCollector(this, expression).Visit(expression);
	}

	private sealed class ChildCollector : ExpressionVisitor
	{
		private readonly ExpressionQueue _queue;
		private readonly Expression _parent;

		public ChildCollector(ExpressionQueue queue, Expression parent)
		{
			_queue = queue;
			_parent = parent;
		}

		public override Expression Visit(Expression node)
		{
			if (node == null)
				return null;
			if (node == _parent)
				return base.Visit(node);
			_queue.Enqueue(node);
			return node;
		}
	}
}

/// <summary>
/// Enumerates the segments of a property path.
/// </summary>
internal sealed class PropertyDescriptorEnumerator<T> : IEnumerator<T> where T : PropertyDescriptor
{
	private readonly T[] _segments;
	private int _index = -1;

	public PropertyDescriptorEnumerator(T[] segments)
	{
		_segments = segments;
	}

	public T Current
	{
		get { return _segments[_index]; }
	}

	object IEnumerator.Current
	{
		get { return Current; }
	}

	public bool MoveNext()
	{
		if (_index >= _segments.Length)
			return false;
		return ++_index < _segments.Length;
	}

	public void Reset()
	{
		_index = -1;
	}

	public void Dispose()
	{
	}
}

/// <summary>
/// A scanner that is made only when it is first read: the factory runs on every read, so the
/// scanner read is always the current one.
/// </summary>
internal sealed class DeferredScanner<T, TKey> : MergedScanner<T, TKey>
{
	public DeferredScanner(Func<IIndexScanner<T, TKey>> factory, Subindex<T> definition, IndexQuery<T> parent)
		: base(Defer(factory), definition, parent)
	{
	}

	private static IEnumerable<IIndexScanner<T, TKey>> Defer(Func<IIndexScanner<T, TKey>> factory)
	{
		yield return factory();
	}
}

namespace C1
{
	/// <summary>
	/// A state that the code does not expect to reach.
	/// </summary>
	[Serializable]
	internal class InternalException : Exception
	{
		public InternalException()
			: base(EMCommon.InternalError)
		{
		}

		public InternalException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// A consistency check of the part that failed.
	/// </summary>
	[Serializable]
	internal class AssertionException : InvalidOperationException
	{
		public AssertionException(string message)
			: base(message)
		{
		}
	}
}

namespace C1.LiveLinq.TypeGeneration
{
	/// <summary>
	/// The dynamic module that holds the types generated for enhanced view items.
	/// </summary>
	internal static class Module
	{
		private static ModuleBuilder _module;
		private static readonly object _lock = new object();

		public static TypeBuilder DefineType(string name, TypeAttributes attributes, Type parent)
		{
			lock (_lock)
			{
				if (_module == null)
				{
					var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("C1.LiveLinq.TypeGeneration"), AssemblyBuilderAccess.Run);
					_module = assembly.DefineDynamicModule("C1.LiveLinq.TypeGeneration");
				}
				return _module.DefineType(name, attributes, parent);
			}
		}
	}
}
