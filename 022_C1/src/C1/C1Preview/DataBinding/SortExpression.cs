using C1.C1Preview.NativeSerialization;
using C1.C1Preview.Serialization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace C1.C1Preview.DataBinding
{
  /// <summary>
  /// Represents one expression used by sorting procedure.  
  /// </summary>
  [C1ClassSerialization(true)]
  public class SortExpression:IOwnedCollectionItem,ICloneable,IC1NativeSerializable
  {
    /// <summary>
    /// Used as the direction when none is given; the constructor sets the same value.
    /// </summary>
    internal const SortDirectionEnum DefaultDirection=SortDirectionEnum.Ascending;

    [C1ParentReference]
    private SortExpressionCollection _owner;

    [XmlElement("Expression")]
    [C1TypeSerialization(C1TypeSerializationEnum.Content)]
    private Expression _expression;

    [XmlAttribute("Direction")]
    [System.ComponentModel.DefaultValue(SortDirectionEnum.Ascending)]
    private SortDirectionEnum _direction;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal const int box=1;

    /// <summary>
    /// These ids are written to the stream, so changing them breaks reading data saved earlier.
    /// </summary>
    private const int ExpressionId=1;
    private const int DirectionId=2;



    /// <summary>
    /// Creates instance of sort expression.  
    /// </summary>
    public SortExpression()
    {
      _expression = new Expression();
      _direction = SortDirectionEnum.Ascending;
    }
    /// <summary>
    /// Creates instance of sort expression with the specified property values.  
    /// </summary>
    public SortExpression(string expression, SortDirectionEnum direction):this()
    {
      // The expression object already exists from this(), so only its text is set.
      _direction = direction;
      _expression.Text = expression;
    }

    #region Protected methods


    internal virtual void NS_Serialize (SerializationWriter writer)
    {
      // The expression is written only when the check on it passes; when it is absent on read, the
      // freshly created default expression stays.
      if (_expression.ShouldSerialize ()) {
        writer.WriteObj (ExpressionId, _expression, false, false);
      }
      // Direction is written as a long with 0 as the default value passed to the writer.
      writer.WriteInt64 (DirectionId, (long)_direction, 0L);
    }
    internal virtual void NS_Deserialize (SerializationReader reader)
    {
      // The owning collection is taken from the reader's parent context, not from the stream.
      _owner = (SortExpressionCollection)reader.Reader.ComplexOwner;
      while (reader.Next ()) {
        NS_DeserializeProp (reader);
      }
    }
    internal virtual void NS_DeserializeProp (SerializationReader reader)
    {
      // Unrecognised ids are skipped, so the reader tolerates extra properties.
      switch (reader.PropId) {
        case ExpressionId:
          reader.ReadObj (_expression, null, null);
          break;
        case DirectionId:
          _direction = (SortDirectionEnum)reader.ReadInt64();
          break;
      }
    }
    #endregion
    #region Public members

    public void AssignFrom (SortExpression source)
    {
      // Copies the expression into this instance's own Expression object rather than sharing it,
      // so the copy can change independently.
      this._expression.AssignFrom (source._expression); ;
      this._direction = source._direction;
    }

    public SortExpression Clone ()
    {
      // The clone has no owner until it is added to a collection.
      SortExpression c = new SortExpression ();
      c.AssignFrom (this);
      return c;
    }

    #endregion

    #region Properties
    /// <summary>
    /// Gets expression setting used for sorting.
    /// </summary>
    public Expression Expression
    {
      get
      {
        return this._expression;
      }
    }

    /// <summary>
    /// Gets or sets the direction of sorting.
    /// </summary>
    public SortDirectionEnum Direction
    {
      get
      {
        return this._direction;
      }
      set
      {
        this._direction = value;
      }
    }

    /// <summary>
    /// Gets or sets text expression used for sorting.
    /// </summary>
    public string ExpressionText
    {
      get
      {
        return _expression.Text;
      }
      set
      {
        _expression.Text = value;
      }
    }
    #endregion


    #region ICloneable Members

    object ICloneable.Clone ()
    {
      return Clone ();
    }

    #endregion

    #region IOwnedCollectionItem Members

    object IOwnedCollectionItem.Owner
    {
      get
      {
        return _owner;
      }
      // The cast throws if something other than a SortExpressionCollection is assigned.
      set
      {
        _owner = (SortExpressionCollection)value;
      }
    }

    #endregion

    #region IC1NativeSerializable Members

    void IC1NativeSerializable.Serialize (SerializationWriter writer)
    {
      NS_Serialize (writer);
    }

    void IC1NativeSerializable.Deserialize (SerializationReader reader)
    {
      NS_Deserialize (reader);
    }
    #endregion
  }

  /// <summary>
  /// Represents the collection of sort expressions.
  /// </summary>
  public class SortExpressionCollection: OwnedCollection
  {
    /// <summary>
    /// The owner receives the insert, remove, set and clear callbacks for this collection.
    /// </summary>
    public SortExpressionCollection (ICollectionOwner owner):base(owner)
    {
    }
    #region Public members
    /// <summary>
    /// Adds new SortExpression to this collection.
    /// </summary>
    /// <param name="expression">A string representing the expression used for sorting.</param>
    /// <returns>SortExpression which is added.</returns>
    public SortExpression Add (string expression)
    {
      // A single string always sorts ascending.
      return Add (expression, SortDirectionEnum.Ascending);
    }

    /// <summary>
    /// Adds new SortExpression to this collection with the specified direction.
    /// </summary>
    /// <param name="expression">A string representing the expression used for sorting.</param>
    /// <param name="sortDirection">The direciton of sorting.</param>
    /// <returns>SortExpression</returns>
    public SortExpression Add (string expression, SortDirectionEnum sortDirection)
    {
      SortExpression sortExpression = new SortExpression (expression, sortDirection);
      Add (sortExpression);
      return sortExpression;
    }

    /// <summary>
    /// Adds the given SortExpression to this collection.
    /// </summary>
    /// <param name="expression">The SortExpression to add to the collection.</param>
    public int Add (SortExpression expression)
    {
      // Returns the index at which the expression was stored.
      return this.AddInt (expression);
    }

    /// <summary>
    /// Gets or sets the SortExpression with the specified index.
    /// </summary>
    public SortExpression this[int index]
    {
      get
      {
        return (SortExpression)GetByIndex (index);
      }
      set
      {
        SetByIndex (index, value);
      }
    }
    #endregion
  }
}
