/*
 * Adapts a key function to IIndexable<T>: it computes keys by invoking the function and compares
 * them with TKey's default equality. Indexes and subindexes are fetched or created in the given
 * collection under the same function.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;

internal class FunctionKeyAccessor<T, TKey> : IIndexable<T>
{
	public readonly Function<T, TKey> KeyFunction;

	LambdaExpression IIndexable<T>.KeySelector2
	{
		get { return KeyFunction.Expression; }
	}

	public FunctionKeyAccessor(Function<T, TKey> keyFunction)
	{
		KeyFunction = keyFunction;
	}

	public object GetKey(T item)
	{
		return KeyFunction.Invoke(item);
	}

	/// <summary>
	/// The key is cast to TKey, so a key of another type throws InvalidCastException.
	/// </summary>
	public bool MatchesKey(T item, object key)
	{
		return EqualityComparer<TKey>.Default.Equals((TKey)key, KeyFunction.Invoke(item));
	}

	public Subindex<T> GetSubindex(SubindexCollection<T> subindexes)
	{
		return subindexes.GetOrCreate<TKey>(KeyFunction);
	}

	public Index<T> GetIndex(IndexCollection<T> indexes)
	{
		return indexes.GetOrCreate<TKey>(KeyFunction);
	}
}
