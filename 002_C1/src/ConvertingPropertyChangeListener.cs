using System;
using System.Collections.Generic;
using C1.LiveLinq.Listeners;


#if !SILVERLIGHT
internal class ConvertingPropertyChangeListener<TKey, TValue> : PropertyChangeListener<TValue>
{
  private readonly PropertyChangeListener<TKey> _keyListener;

  public ConvertingPropertyChangeListener(PropertyChangeListener<TKey> keyListener)
  {
    _keyListener = keyListener;
  }

  public override void Clear()
  {
    _keyListener.Clear();
  }

  public override bool Equals(object obj)
  {
    return _keyListener.Equals(obj);
  }

  public override int GetHashCode()
  {
    return _keyListener.GetHashCode();
  }

  public override IEnumerable<string> GetListeningProperties()
  {
    return _keyListener.GetListeningProperties();
  }

  public override event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
  {
    add { _keyListener.PropertyChanged += value; }
    remove { _keyListener.PropertyChanged -= value; }
  }

  public override void StartListening(TValue key)
  {
    _keyListener.StartListening((TKey)(object)key);
  }

  public override void StopListening(TValue key)
  {
    _keyListener.StopListening((TKey)(object)key);
  }

  public override string ToString()
  {
    return _keyListener.ToString();
  }
}
#endif
