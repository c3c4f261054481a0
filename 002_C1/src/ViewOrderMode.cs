/*
 * Maps the public ViewOrder values to order modes and back, with null standing for NotPreserved.
 * Preserved and PartiallyPreserved are singletons recognized by reference. Combine defines how
 * modes merge: Preserved yields the other mode, and PartiallyPreserved survives only against
 * Preserved.
 */
using System;
using C1.LiveLinq.LiveViews;

internal abstract class ViewOrderMode
{
  public abstract ViewOrderMode Combine(ViewOrderMode other);

  public static ViewOrderMode FromViewOrder(ViewOrder order)
  {
    switch (order)
    {
      case ViewOrder.Preserved:
        return Preserved;
      case ViewOrder.PartiallyPreserved:
        return PartiallyPreserved;
      case ViewOrder.NotPreserved:
        return null;
      default:
        // Any value outside the three handled members throws.
        throw new ArgumentOutOfRangeException("order");
    }
  }

  public static ViewOrder ToViewOrder(ViewOrderMode order)
  {
    if (order == null)
    {
      return ViewOrder.NotPreserved;
    }
    else if (object.ReferenceEquals(order, Preserved))
    {
      return ViewOrder.Preserved;
    }
    else if (object.ReferenceEquals(order, PartiallyPreserved))
    {
      return ViewOrder.PartiallyPreserved;
    }

    // Other modes, such as an OrderDescriptor, map to NotPreserved.
    return ViewOrder.NotPreserved;
  }

  protected ViewOrderMode()
  {
  }

  public static ViewOrderMode Preserved = new PreservedOrder();
  public static ViewOrderMode PartiallyPreserved = new PartiallyPreservedOrder();

  private sealed class PreservedOrder : ViewOrderMode
  {
    public override ViewOrderMode Combine(ViewOrderMode other)
    {
      return other;
    }
  }

  private sealed class PartiallyPreservedOrder : ViewOrderMode
  {
    public override ViewOrderMode Combine(ViewOrderMode other)
    {
      // PartiallyPreserved.Combine(Preserved) gives PartiallyPreserved, while Combine(null) or
      // Combine(PartiallyPreserved) gives null.
      return (object.ReferenceEquals(other, Preserved)) ? (ViewOrderMode)this : null;
    }
  }
}
