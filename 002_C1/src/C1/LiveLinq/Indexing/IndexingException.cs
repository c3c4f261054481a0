using System;
using System.Runtime.Serialization;

namespace C1.LiveLinq.Indexing {
  /// <summary>
  /// The exception that is thrown when an error occurs processing an Index or IndexDefinition.
  /// </summary>
  [Serializable]
  public class IndexingException : Exception {

    public IndexingException()
      : base() {
    }

    public IndexingException(string message)
      : base(message) {
    }

    public IndexingException(string message, Exception inner)
      : base(message, inner) {
    }

    /// <summary>
    /// Required so that the [Serializable] exception can be rebuilt during deserialization.
    /// </summary>
    protected IndexingException(SerializationInfo info, StreamingContext context)
      : base(info, context) {
    }
  }
}
