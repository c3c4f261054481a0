using System.Collections.Generic;
using C1.WPF.Document;
using C1.WPF.FlexReport;
using System;
using System.Collections.ObjectModel;

// Helper class that tracks RenderObjects intersecting with the current page.
internal class RenderTracker
{
  // Private container that keeps track of the RenderObjects.
  // The internal class TrackedItem wraps a RenderObject to store additional information.
  private TrackedItemCollection items;

  // Reference to the parent rendering class.
  public C1FlexReport Report;

  // Constructor.
  public RenderTracker(C1FlexReport report)
  {
    Report = (report);
    items = new TrackedItemCollection();
  }

  // Return true if there is a RenderObject in the page that has not been rendered.
  public bool HasPending()
  {
    // An empty tracker has nothing pending and returns false.
    foreach (TrackedItem e in this.items)
    {
      if (!e.Visited)
        return (true);
    }
    return (false);
  }

  // Mark all RenderObjects as rendered.
  public void MarkAllVisited()
  {
    foreach (TrackedItem d in this.items)
    {
      d.Visited = (true);
    }
  }

  // Return true if the RenderObject has been rendered and False if the RenderObject is unknown or
  // exists in the page but it has not been rendered.
  public bool IsVisited(RenderObject target)
  {
    TrackedItem item;
    // An object that was never tracked counts as not visited, the same as one that is tracked but
    // still pending.
    return (items.TryGetItem(target, out item) && item.Visited);
  }

  // Add a RenderObject if doesn't exist in the collection. The default state is unrendered.
  public void Track(RenderObject target)
  {
    // Lookup is by RenderObject key. Tracking an object that is already known leaves its Visited
    // state unchanged, so a rendered object is never reset to pending.
    if (!items.Contains(target))
    {
      items.Add(new TrackedItem()
      {
        Target = (target),
         Visited = (false)
      });
    }
  }

  // Mark a RenderObject as rendered, adding it to the collection if it doesn't exist
  // and assigning the rendered state if the object is already in the page.
  public void MarkVisited(RenderObject target)
  {
    TrackedItem item;
    if (!items.TryGetItem(target, out item))
    {
      item = new TrackedItem();
      item.Target = (target);
      items.Add(item);
    }
    // Set on both paths, so an untracked object becomes known and rendered in one call.
    item.Visited = (true);
  }

  // Wrapper class that stores additional information about the RenderObjects in the current page.
  private class TrackedItem
  {
    public RenderObject Target;       // The RenderObject.
    public bool Visited;              // True if the RenderObject has been rendered. False, otherwise.
  }

  // Custom collection that allows to set the rendered state of an RenderObject and
  // to determine if a RenderObject has been rendered recorded by the RenderTracker class.
  private class TrackedItemCollection : KeyedCollection<RenderObject, TrackedItem>
  {
    // Return the RenderObject from the collection element. Required to implement the KeyedCollection.
    protected override RenderObject GetKeyForItem(TrackedItem item)
    {
      return (item.Target);
    }

    // Get the collection element based on a RenderObject. Returns true if the element exists or false if the
    // RenderObject is not registered in the page.
    public bool TryGetItem(RenderObject target, out TrackedItem item)
    {
      // KeyedCollection builds its lookup dictionary only when the first item is added, so it is
      // null while the collection is empty. Any lookup on an empty tracker must report "not found"
      // here instead of dereferencing it.
      if (this.Dictionary == null)
      {
        item = null;
        return (false);
      }
      return (this.Dictionary.TryGetValue(target, out item));
    }
  }
}
