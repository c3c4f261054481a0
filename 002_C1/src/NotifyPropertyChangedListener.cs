/*
 * Watches objects that implement INotifyPropertyChanged and passes their PropertyChanged events on
 * through a weak event listener. The reported property names are the public properties of TBase
 * that have both a getter and a setter, computed once per type, whether or not the object raises
 * events for them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Listeners.Weak;


internal class NotifyPropertyChangedListener<TBase> : PropertyChangeListener<TBase> where TBase : class, INotifyPropertyChanged
{
  private readonly EventWeakListener<INotifyPropertyChanged> _propertyListener;

  private static readonly string[] _properties;

  static NotifyPropertyChangedListener()
  {
    _properties = typeof(TBase).GetProperties()
      .Where(p => p.CanWrite && p.CanRead)
      .Select(p => p.Name)
      .ToArray();
  }

  public override IEnumerable<string> GetListeningProperties()
  {
    foreach (string p in _properties)
    {
      yield return p;
    }
  }

  public NotifyPropertyChangedListener()
  {
    _propertyListener = EventWeakListener.NotifyPropertyChanged(OnPropertyChanged);
  }

  public override void StartListening(TBase item)
  {
    _propertyListener.StartListening(item);
  }

  public override void StopListening(TBase item)
  {
    _propertyListener.StopListening(item);
  }

  public override void Clear()
  {
    _propertyListener.Clear();
  }
}
