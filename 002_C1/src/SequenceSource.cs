using System.Collections.Generic;
using C1;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Optimization.LogicalOperators;

/// <summary>
/// Leaf node wrapping a plain sequence; indexes and index queries are available only when the
/// wrapped sequence itself provides them.
/// </summary>
internal class SequenceSource<t> : QuerySource<t>
{
  private IEnumerable<t> sequence;
  private static Beta beta;

  public IEnumerable<t> Sequence
  {
    get { return this.sequence; }
    private set { this.sequence = value; }
  }

  public override IndexQuery<t> CreateIndexQuery()
  {
    // Returns null unless the sequence is itself an index query.
    return this.Sequence as IndexQuery<t>;
  }

  public SequenceSource(IEnumerable<t> sequence)
    : base(OperatorType.Relation)
  {
    Argument.NotNull<IEnumerable<t>>(sequence, "sequence");
    this.Sequence = sequence;

    if (beta == null)
    {
      beta = new Beta();
    }
  }

  public override IEnumerator<t> GetEnumerator()
  {
    return this.Sequence.GetEnumerator();
  }

  public override ScannerCollection<t> Indexes
  {
    get
    {
      var iq = this.Sequence as IIndexedSource<t>;
      if (iq == null)
      {
        return ScannerCollection<t>.cut;
      }
      return iq.Indexes;
    }
  }
}
