/*
 * Pairs an observable source with an IndexCollection built over it. Enumeration reads straight
 * from the source, and the interface Indexes property returns that same collection typed as
 * ScannerCollection.
 */
using System.Collections;
using System.Collections.Generic;
using C1.LiveLinq;
using C1.LiveLinq.Indexing;

internal class ObservableIndexedSource<T> : IIndexedSource<T>, IEnumerable<T>
{
	private IndexCollection<T> _indexes;

	public IndexCollection<T> Indexes
	{
		get { return _indexes; }
		private set { _indexes = value; }
	}

	ScannerCollection<T> IIndexedSource<T>.Indexes { get { return Indexes; } }

	public ObservableIndexedSource(IObservableSource<T> source)
	{
		// The indexes are created once here, and the private setter keeps them from being replaced
		// later.
		this.Indexes = new IndexCollection<T>(source);
		_source = source;
	}

	private readonly IEnumerable<T> _source;

	#region IEnumerable<T> Members

	public IEnumerator<T> GetEnumerator()
	{
		return _source.GetEnumerator();
	}

	#endregion

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
