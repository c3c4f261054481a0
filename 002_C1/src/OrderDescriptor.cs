/*
 * Wraps a list of ordering key components as a view order mode. Combining it with any other mode
 * returns this descriptor unchanged, and the enumerable constructor copies the keys into a new
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq;

internal sealed class OrderDescriptor : ViewOrderMode
{
  private IList<IKeyComponent> keys;

  public IList<IKeyComponent> Keys
  {
    get { return this.keys; }
    private set { this.keys = value; }
  }

  public OrderDescriptor(IList<IKeyComponent> keys)
  {
    this.Keys = keys;
  }

  public OrderDescriptor(IEnumerable<IKeyComponent> keys)
    : this((IList<IKeyComponent>)keys.ToList())
  {
  }

  public override ViewOrderMode Combine(ViewOrderMode other)
  {
    return this;
  }
}
