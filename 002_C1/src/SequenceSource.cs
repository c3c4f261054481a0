/*
 * Leaf node over a plain sequence, with enumeration passed straight through. An index query and
 * indexes are available only when the wrapped sequence itself implements the indexing interfaces;
 * otherwise it gives null and an empty collection.
 */
using System.Collections.Generic;
using C1;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Optimization.LogicalOperators;

internal class SequenceSource<T> : QuerySource<T>
{
  private IEnumerable<T> sequence;
  private static Beta beta;

  public IEnumerable<T> Sequence
  {
    get { return this.sequence; }
    private set { this.sequence = value; }
  }

  public override IndexQuery<T> CreateIndexQuery()
  {
    return this.Sequence as IndexQuery<T>;
  }

  public SequenceSource(IEnumerable<T> sequence)
    : base(OperatorType.Relation)
  {
    Argument.NotNull<IEnumerable<T>>(sequence, "sequence");
    this.Sequence = sequence;

    if (beta == null)
    {
      beta = new Beta();
    }
  }

  public override IEnumerator<T> GetEnumerator()
  {
    return this.Sequence.GetEnumerator();
  }

  /// <summary>
  /// Casts the sequence to IIndexedSource directly instead of going through CreateIndexQuery.
  /// </summary>
  public override ScannerCollection<T> Indexes
  {
    get
    {
      var iq = this.Sequence as IIndexedSource<T>;
      if (iq == null)
      {
        return ScannerCollection<T>.Empty;
      }
      return iq.Indexes;
    }
  }
}
