/*
 * Forwards change notifications from list objects. An IListSource is unwrapped to the list from
 * GetList, and the inner list is remembered against its source so that changes are reported with
 * the source object the caller started with. Listening is delegated to a default listener created
 * per runtime type of the list and cached, with every cached listener feeding the same handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq.Listeners;


internal class ListSourcePropertyChangeListener<TList> : PropertyChangeListener<TList>
{
  /// <summary>
  /// Maps each inner list to the IListSource it came from; created on first use.
  /// </summary>
  private Dictionary<object, IListSource> _listSources;

  private PropertyChangeListener<object> GetListenerForType(Type type)
  {
    PropertyChangeListener<object> listener;

    if (!_instanceListeners.TryGetValue(type, out listener))
    {
      // Created once per type and subscribed once, so repeated starts on lists of one type share a
      // listener.
      _instanceListeners[type] = listener = PropertyChangeListener.CreateDefault(type, wantList: false);
      listener.PropertyChanged += ListItem_PropertyChanged;
    }

    return listener;
  }

  /// <summary>
  /// Turns a sender that is a remembered inner list back into its source; any other object is
  /// returned as is.
  /// </summary>
  private Object ConvertSourceToList(Object item, Boolean keepReference = false)
  {
    Object instance = item;

    if (_listSources != null)
    {
      IListSource listSource;
      if (_listSources.TryGetValue(instance, out listSource))
      {
        if (keepReference)
        {
          _listSources.Remove(instance);
        }
        instance = listSource;
      }
    }

    return instance;
  }

  public override void StartListening(TList list)
  {
    // Null lists are ignored, both here and when stopping.
    if (list == null)
    {
      return;
    }

    Object instance = list;

    IListSource listSource = instance as IListSource;

    if (listSource != null)
    {
      IList innerList = listSource.GetList();
      // When GetList returns null, the source object itself is listened to.
      if (innerList != null)
      {
        if (_listSources == null)
        {
          _listSources = new Dictionary<object, IListSource>();
        }
        _listSources[innerList] = listSource;

        instance = innerList;
      }
    }

    GetListenerForType(instance.GetType()).StartListening(instance);
  }

  public override void StopListening(TList list)
  {
    if (list == null)
    {
      return;
    }

    Object instance = list;

    if (_listSources != null)
    {
      // The map is keyed by inner list, so the source is found by scanning values by reference;
      // the default pair has a null key when nothing matches.
      var entry = _listSources.FirstOrDefault(p => ReferenceEquals(p.Value, instance));
      if (entry.Key != null)
      {
        _listSources.Remove(entry.Key);
        instance = entry.Key;
      }
    }

    GetListenerForType(instance.GetType()).StopListening(instance);
  }

  public override void Clear()
  {
    if (_listSources != null)
    {
      _listSources.Clear();
    }

    // The cached per-type listeners are cleared but kept for reuse.
    foreach (var listener in _instanceListeners.Values)
    {
      listener.Clear();
    }
  }

  public override IEnumerable<string> GetListeningProperties()
  {
    // List changes are not tied to named properties, so none are reported.
    return Enumerable.Empty<string>();
  }

  Dictionary<Type, PropertyChangeListener<object>> _instanceListeners
    = new Dictionary<Type, PropertyChangeListener<object>>();

  private void ListItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    OnPropertyChanged(ConvertSourceToList(sender), e);
  }
}
