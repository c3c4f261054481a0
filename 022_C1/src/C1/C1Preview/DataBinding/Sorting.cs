/*
 * Keeps the list of sort expressions for one C1DataBinding and saves and loads it through the
 * native serializer. The collection is created once in the constructor and never replaced, so
 * AssignFrom and deserialization fill it in place. Writing stores the whole collection under
 * ExpressionsPropId. Reading first takes the owner from the reader's ComplexOwner, then loops over
 * the stored properties, handing each to NS_DeserializeProp. Collection change notifications reach
 * the ICollectionOwner handlers, which all do nothing.
 */
using C1.C1Preview.NativeSerialization;
using C1.C1Preview.Serialization;
using System.ComponentModel;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace C1.C1Preview.DataBinding
{
  [C1ClassSerialization(true)]
  public class Sorting:ICollectionOwner, IC1NativeSerializable
  {

    [C1ParentReference]
    private C1DataBinding _owner;

    [XmlElement("Expressions")]
    [C1TypeSerialization(C1TypeSerializationEnum.Content)]
    [C1CollectionSerialization(false, false)]
    private SortExpressionCollection _expressions;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal const int ExpressionsPropId=1;


    internal Sorting ()
    {
      // Passing this registers the Sorting instance as the collection's ICollectionOwner.
      _expressions = new SortExpressionCollection (this);
    }
    internal Sorting (C1DataBinding owner):this()
    {
      _owner = owner;
    }
    internal virtual void NS_Serialize (SerializationWriter writer)
    {
      writer.WriteCollection (ExpressionsPropId, _expressions, CollectionSerializer.Instance, false);
    }
    internal virtual void NS_Deserialize (SerializationReader reader)
    {
      // The owner comes from the reader's context, not the stream, because NS_Serialize never
      // writes the parent reference.
      _owner = (C1DataBinding)reader.Reader.ComplexOwner;
      while (reader.Next ()) {
        NS_DeserializeProp (reader);
      }
    }
    internal virtual void NS_DeserializeProp (SerializationReader reader)
    {
      // Ids other than ExpressionsPropId are ignored, so unknown properties in the stream are skipped.
      switch (reader.PropId) {
        case ExpressionsPropId:
          reader.ReadObj (_expressions, CollectionSerializer.Instance, null);
          break;
      }
    }

    /// <summary>
    /// Same test as Defined: an empty collection means no sorting is set up.
    /// </summary>
    internal bool HasExpressions ()
    {
      return _expressions.Count > 0;
    }

    public void AssignFrom (Sorting source)
    {
      // Fills the existing collection from the source, so this instance keeps its own collection
      // object and owner link.
      _expressions.AssignFrom (source._expressions);
    }

    #region Properties
    public bool Defined
    {
      get
      {
        return _expressions.Count > 0;
      }
    }

    public SortExpressionCollection Expressions
    {
      get
      {
        return this._expressions;
      }
    }
    #endregion


    #region ICollectionOwner Members

    /// <summary>
    /// Notifications are accepted and ignored, because Sorting keeps no state that depends on the
    /// list contents.
    /// </summary>
    void ICollectionOwner.OnClear (object list)
    {
    }

    void ICollectionOwner.OnClearComplete (object list)
    {
    }

    void ICollectionOwner.OnInsert (object list,int index,object value)
    {
    }

    void ICollectionOwner.OnInsertComplete (object list,int index,object value)
    {
    }

    void ICollectionOwner.OnRemove (object list,int index,object value)
    {
    }

    void ICollectionOwner.OnRemoveComplete (object list,int index,object value)
    {
    }

    void ICollectionOwner.OnSet (object list,int index,object oldValue,object newValue)
    {
    }

    void ICollectionOwner.OnSetComplete (object list,int index,object oldValue,object newValue)
    {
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

}
