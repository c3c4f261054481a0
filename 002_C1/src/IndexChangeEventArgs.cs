using System;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq.Indexing;

/// <summary>
/// Event args used when an index definition gets changed.
/// </summary>
internal class IndexChangeEventArgs<T> : EventArgs {

  /// <summary>
  /// Gets the index definition the change concerns.
  /// </summary>
  public IndexDefinition<T> Definition { get; private set; }

  /// <summary>
  /// Gets the kind of change.
  /// </summary>
  public IndexState Kind { get; private set; }

  // Definition and Kind under the names that the scanner collections read them by.
  public IndexDefinition<T> Element { get { return Definition; } }

  public IndexState Action { get { return Kind; } }

  /// <summary>
  /// Constructor.
  /// </summary>
  public IndexChangeEventArgs(IndexState kind, IndexDefinition<T> definition) {
    // A definition is required only for Clean and Dirty. Other kinds may carry null.
    if (kind == IndexState.Clean || kind == IndexState.Dirty) {
      Argument.NotNull(definition, "definition");
    }
    Kind = kind;
    Definition = definition;
  }
}
