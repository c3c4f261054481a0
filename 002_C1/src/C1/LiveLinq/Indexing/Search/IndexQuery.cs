using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Linq.Expressions;
using System.Globalization;
using C1.LiveLinq.Expressions;
namespace C1.LiveLinq.Indexing.Search {
  /// <summary>
  /// Specifies the result of an index query.
  /// </summary>
  /// <typeparam name="T">Generic parameter that indicates the type of element in the source object.</typeparam>
  public abstract class IndexQuery<T> : IIndexedSource<T>, IOrderedSequence<T>
  {
    /// <summary>
    /// Keeps one scanner per subindex of the query's index definition, at the same positions as in
    /// Subindexes, so a subindex's Index can be used directly as a list position.
    /// </summary>
    class SwitchScanners : ScannerCollection<T>
    {
      IndexQuery<T> query;

      List<IIndexScanner<T>> subindexes;

      C1.LiveLinq.Listeners.Weak.EventWeakListenerManager listenerManager;

      public SwitchScanners(IndexQuery<T> query)
      {
        this.query = query;
        // No subindex class exists to create, so a query on this result sorts and groups plainly.
        AutoAdd = false;

        // Seeds the list from the subindexes that exist now; later additions and removals arrive
        // through Changed.
        this.subindexes = new List<IIndexScanner<T>>(query.Definition2.Subindexes.Count);

        foreach (var subindex in query.Definition2.Subindexes)
          this.subindexes.Add(query.Subindex(subindex));

        // The listener is held weakly, so this collection does not keep the definition's handlers
        // alive on its own account.
        listenerManager = new C1.LiveLinq.Listeners.Weak.EventWeakListenerManager();

        listenerManager.StartListening<IndexDefinition<T>, EventHandler<IndexChangeEventArgs<T>>, IndexChangeEventArgs<T>>(
          query.Definition2, (index, handler) => index.Changed += handler, (index, handler) => index.Changed -= handler, 
          OnSubindexesChanged, (handler) => (sender, args) => handler(sender, args));
      }

      private void OnSubindexesChanged(object sender, IndexChangeEventArgs<T> e)
      {
        // Bumped before anything else, so the change counter has already moved when handlers run.
        this.version++;

        OnChanged(e);

        // Only direct subindexes of this definition change the list; events for other elements are
        // still forwarded above.
        if (e.Element is Subindex<T> index && index.Parent == query.Definition2)
        {
          switch (e.Action)
          {
            case IndexState.Clean:

              // Clean means a subindex was added; insert at its own Index so positions stay
              // aligned with Subindexes.
              this.subindexes.Insert(index.Index, query.Subindex(index));

              break;
            case IndexState.Dirty:
              
              // Dirty means a subindex was removed; drop the scanner at the position it held.
              this.subindexes.RemoveAt(index.Index);

              break;
          }
        }
      }

      internal override bool IsLive { get { return true; } }

      /// <summary>
      /// Adding a new subindex raises Changed synchronously, and the handler inserts its scanner at
      /// the subindex's Index; a reused subindex already has its scanner there, so the scanner is
      /// taken at that position. The cast gives null if the key type does not match K.
      /// </summary>
      internal override IIndexScanner<T, K> GetOrCreateScanner<K>(Function<T, K> key, bool descending, bool isEqualityComparer, IndexingAlgorithm algorithm, CultureInfo culture, out bool reused)
      {
        var subindex = query.Definition2.Subindexes.AddSubindex(key, descending, isEqualityComparer, algorithm, culture, out reused);

        return this.subindexes[subindex.Index] as IIndexScanner<T, K>;
      }

      internal override IIndexScanner<T> FindScanner(LambdaExpression definition)
      {
        // Positions match Subindexes, so the found subindex's Index picks its scanner; null when
        // no subindex matches.
        var subindex = query.Definition2.Subindexes.Find(definition);

        if (subindex == null) return null;

        return this.subindexes[subindex.Index];
      }

      public override IEnumerator<IIndexScanner<T>> GetEnumerator()
      {
        return this.subindexes.GetEnumerator();
      }

      internal override bool ContainsScanner(IIndexScanner<T> scanner)
      {
        return subindexes.Contains(scanner);
      }

      /// <summary>
      /// Remove and Clear act on the definition; the scanner list then follows through the change
      /// events.
      /// </summary>
      internal override bool RemoveDefinition(IndexDefinition<T> definition)
      {
        return ((IIndexRemover<T>)query.Definition2.Subindexes).Remove(definition);
      }

      public override int Count { get { return subindexes.Count; } }

      public override bool Remove(LambdaExpression definition)
      {
        return query.Definition2.Subindexes.Remove(definition);
      }

      public override void Clear()
      {
        query.Definition2.Subindexes.Clear();
      }
    }

    ScannerCollection<T> scanners;

    internal abstract IIndexScanner<T> GetScanner();

    /// <summary>
    /// The index definition behind this query's scanner; the scanner collection mirrors its
    /// subindexes.
    /// </summary>
    internal IndexDefinition<T> Definition2
    {
      get
      {
        return this.Scanner.Definition;
      }
    }

    /// <summary>
    /// Null means the result carries no sort order.
    /// </summary>
    internal virtual OrderSpec<T> Order
    {
      get
      {
        return null;
      }
    }

    OrderSpec<T> IOrderedSequence<T>.Order
    {
      get
      {
        return this.Order;
      }
    }

    internal IIndexScanner<T> Scanner
    {
      get
      {
        return this.GetScanner();
      }
    }

    internal IndexQuery()
    {
    }

    /// <summary>
    /// Gets a collection of <see cref="IIndexScanner{T}"/> built on the same items as this query.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <b>NOTE</b>: Keep in mind any scanner obtained using this property will not take into account current search restrictions,
    /// as those are only applied in the query result. If you need to apply filtering, you can use the method <see cref="Subindex(Subindex{T})"/>
    /// providing a subindex created using the property <see cref="IndexDefinition{T}.Subindexes"/>.
    /// </para>
    /// </remarks>
    public ScannerCollection<T> Indexes 
    {
      // Built lazily and cached, so a query that never asks for Indexes sets up no scanners or
      // listener.
      get
      {
        if (this.scanners == null)
          this.scanners = new SwitchScanners(this);

        return this.scanners;
      }    
    }

    /// <summary>
    /// Creates an index scanner based on a subindex of this query.
    /// </summary>
    /// <typeparam name="TKey">The type of the subindex key elements.</typeparam>
    /// <param name="definition">The subindex definition.</param>
    /// <returns>An <see cref="IIndexScanner{T, TKey}"/> result.</returns>
    /// <remarks>
    /// <para>
    /// The returned index is based on the same items as this query, but it is independent of this query,
    /// that means it will not apply any filtering from this query.
    /// </para>
    /// </remarks>
    /// <seealso cref="IndexDefinition{T}.Subindexes"/>
    public virtual IIndexScanner<T, TKey> Subindex<TKey>(Subindex<T, TKey> definition)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Creates an index scanner based on a subindex of this query.
    /// </summary>
    /// <param name="definition">Subindex definition.</param>
    /// <returns>A scanner for this query using the provided subindex.</returns>
    /// <remarks>
    /// <para>
    /// The returned index is based on the same items as this query, but it is independent of this query,
    /// that means it will not apply any filtering from this query.
    /// </para>
    /// </remarks>
    /// <seealso cref="IndexDefinition{T}.Subindexes"/>
    public IIndexScanner<T> Subindex(Subindex<T> definition)
    {
      // Checked here so a null definition fails on this argument before any scanner is created.
      Argument.NotNull(definition, "definition");
      return definition.CreateScanner(this);
    } 

    /// <summary>
    /// Gets the parent query, if any; otherwise, <see langword="null"/>.
    /// </summary>
    internal IndexQuery<T> Parent
    {
      get
      {
        return this.GetParent();
      }
    }

    internal virtual IndexQuery<T> GetParent()
    {
      return null;
    }

    internal virtual bool SupportsClone
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Derived queries that support cloning must override this; otherwise the call throws.
    /// </summary>
    internal virtual IndexQuery<T> Clone(IIndexScanner<T> index)
    {
      throw EnumValidator.Throw(this.SupportsClone);
    }

    internal virtual bool CanGroupByKey
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Groups the result by the key defined for the first level index.
    /// </summary>
    /// <returns>A <see cref="GroupingQuery{T}"/> result.</returns>
    public virtual GroupingQuery<T> GroupByUntypedKey()
    {
      // Throws unless a derived query that can group by key overrides this.
      throw EnumValidator.Throw(this.CanGroupByKey);
    }

    #region IEnumerable

    /// <summary>
    /// Obtains an enumerator for the result of this query.
    /// </summary>
    /// <returns>A <see cref="IEnumerator{T}"/> result.</returns>
    public abstract IEnumerator<T> GetEnumerator();

    System.Collections.IEnumerator
    System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion
  }
}
