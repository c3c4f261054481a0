/*
 * Merges several property-change listeners into one. Each property name is owned by the first
 * listener that reports it, and a listener's events are forwarded only for the names it owns, so a
 * property watched by two listeners is raised once. Start, stop and clear go to every inner
 * listener in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1;
using C1.LiveLinq.Listeners;


internal class CompositePropertyChangeListener<TBase> : PropertyChangeListener<TBase>
{
  private readonly PropertyChangeListener<TBase>[] _baseListeners;
  private readonly HashSet<string>[] _groups;

  public CompositePropertyChangeListener(params PropertyChangeListener<TBase>[] listeners)
  {
    Argument.NotNull(listeners, "listeners");

    _baseListeners = new PropertyChangeListener<TBase>[listeners.Length];
    // A private copy keeps later edits to the caller's array from changing the set of listeners.
    listeners.CopyTo(_baseListeners, 0);

    _groups = new HashSet<string>[listeners.Length];

    for (int i = 0; i < listeners.Length; i++)
    {
      // Example: A reports {X, Y}, B reports {Y, Z}; the groups become {X, Y} and {Z}, so a Y
      // change from B is dropped.
      _groups[i] = new HashSet<string>(listeners[i].GetListeningProperties()
        .Where(property => !Enumerable.Range(0, i).Any(j => _groups[j].Contains(property))));
    }

    for (int i = 0; i < listeners.Length; i++)
    {
      // The for variable is shared by all iterations, so each handler captures its own copy of the
      // index.
      int local = i;

      _baseListeners[local].PropertyChanged += (sender, e) =>
      {
        // A null name means all properties changed and is passed on from any listener.
        if (e.PropertyName == null || _groups[local].Contains(e.PropertyName))
        {
          OnPropertyChanged(sender, e);
        }
      };
    }
  }

  public override void StartListening(TBase item)
  {
    for (int i = 0; i < _baseListeners.Length; i++)
    {
      _baseListeners[i].StartListening(item);
    }
  }

  public override void StopListening(TBase item)
  {
    for (int i = 0; i < _baseListeners.Length; i++)
    {
      _baseListeners[i].StopListening(item);
    }
  }

  public override void Clear()
  {
    for (int i = 0; i < _baseListeners.Length; i++)
    {
      _baseListeners[i].Clear();
    }
  }

  public override IEnumerable<string> GetListeningProperties()
  {
    return _groups.SelectMany(g => g);
  }
}
