/*
 * Raises property changes for objects that signal them through per-property events named after the
 * property plus "Changed". The static constructor scans TBase once per type for such events whose
 * handler type is EventHandler or EventHandler<EventArgs> and whose prefix matches a public
 * property, and keeps a weak-listener factory and cached event arguments for each. Each instance
 * then builds one weak listener per matched property, and start, stop and clear go to all of them.
 * A type with no events at all leaves the instance inert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Listeners.Weak;


internal class EventPropertyChangeListener<TBase> : PropertyChangeListener<TBase>
{
  private readonly EventWeakListener<TBase>[] _listeners;

  const string ChangedSuffix = "Changed";

  class EventBinding
  {
    public EventWeakListener.Factory<TBase, EventArgs> PrepareListener;

    public PropertyChangedEventArgs changedArgs;
  }

  /// <summary>
  /// Stays null when TBase declares no events; an empty map means events exist but none matched.
  /// </summary>
  private static readonly Dictionary<PropertyInfo, EventBinding> _events;

  static EventPropertyChangeListener()
  {
    var events = typeof(TBase).GetEvents();

    if (events.Length == 0)
    {
      return;
    }

    // Public properties that share a name, for example through hiding with new or overloaded
    // indexers, are grouped so that one is kept per name.
    var properties = typeof(TBase).GetProperties().GroupBy(p => p.Name)
      .ToDictionary(g => g.Key, g => g.First());
    _events = new Dictionary<PropertyInfo, EventBinding>();

    foreach (var e in events)
    {
      if (!(e.EventHandlerType == typeof(EventHandler) ||
          e.EventHandlerType == typeof(EventHandler<EventArgs>)))
      {
        continue;
      }

      // Example: an event named TextChanged gives the name Text, which must match a public
      // property.
      if (!e.Name.EndsWith(ChangedSuffix))
      {
        continue;
      }

      string name = e.Name.Substring(0, e.Name.Length - ChangedSuffix.Length);
      PropertyInfo property;
      
      if (properties.TryGetValue(name, out property))
      {
        // Indexing rather than Add lets a later event for the same property replace the earlier
        // one without throwing.
        _events[property] = new EventBinding
        {
          PrepareListener = EventWeakListener.Prepare<TBase, EventArgs>(e),
          changedArgs = new PropertyChangedEventArgs(property.Name)
        };
      }
    }
  }

  public EventPropertyChangeListener()
  {
    if (_events == null)
    {
      return;
    }

    _listeners = new EventWeakListener<TBase>[_events.Count];
    
    int i = 0;
    foreach (var p in _events)
    {
      // The cached arguments are reused for every change of this property, so no new object is
      // made per event.
      EventHandler<EventArgs> handler = (sender, args) =>
        OnPropertyChanged(sender, p.Value.changedArgs);

      _listeners[i] = p.Value.PrepareListener(handler);
      i++;
    }
  }

  public override void StartListening(TBase item)
  {
    // Null only when the type has no events, in which case there is nothing to attach to.
    if (_listeners == null)
    {
      return;
    }

    for (int i = 0; i < _listeners.Length; i++)
    {
      _listeners[i].StartListening(item);
    }
  }

  public override void StopListening(TBase item)
  {
    if (_listeners == null)
    {
      return;
    }

    for (int i = 0; i < _listeners.Length; i++)
    {
      _listeners[i].StopListening(item);
    }
  }

  public override void Clear()
  {
    if (_listeners == null)
    {
      return;
    }

    for (int i = 0; i < _listeners.Length; i++)
    {
      _listeners[i].Clear();
    }
  }

  public override IEnumerable<string> GetListeningProperties()
  {
    if (_events != null)
    {
      foreach (string n in _events.Keys.Select(p => p.Name))
      {
        yield return n;          
      }
    }
  }

  /// <summary>
  /// With no listeners nothing can raise the event, so subscriptions are not stored.
  /// </summary>
  public override event PropertyChangedEventHandler PropertyChanged
  {
    add
    {
      if (_listeners != null)
      {
        base.PropertyChanged += value;
      }
    }
    remove
    {
      if (_listeners != null)
      {
        base.PropertyChanged -= value;
      }
    }
  }
}
