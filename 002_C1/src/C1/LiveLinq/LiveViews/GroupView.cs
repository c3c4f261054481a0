/*
 * Wraps one group of a grouping view. The key comes from the root operation cast to a grouping of
 * typed rows, and the elements are enumerated through the base view. The group keeps no
 * maintenance state of its own: maintenance mode, deferred maintenance, rebuild, maintain and
 * purge all go to the parent view, found through the root operation's owner. Static descriptors
 * let binding code read Key and Content as properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace C1.LiveLinq.LiveViews
{
    [DebuggerDisplay("\\{ Count= {Count}, Key= {Key} \\}")]
    [DebuggerTypeProxy(typeof(CollectionDebugView))]
    public sealed class GroupView<TKey, TElement> : View<TElement>, IGrouping<TKey, TElement>
    {
        internal GroupView(ViewImpl<TElement> view) : base(view)
        {
        }

		public TKey Key
		{
			get
			{
				return (RootOp as IGrouping<TKey, TypedViewRow<TElement>>).Key;
			}
		}

		internal IEnumerable<TElement> Content
		{
			get 
			{
				// Returns the group itself, so Content enumerates the same elements as the view.
				return this;
			}
        }

        public override string ToString()
		{
			// The braces are passed as arguments so the format string needs no escaping; e.g. 3
			// rows with key A give "{ Count = 3, Key = A }".
			return String.Format("{0} Count = {1}, Key = {2} {3}", '{', RootOp.Count, Key, '}');
		}

		internal IGroupView<TRow, TKey, TElement> AsJoinOp<TRow>()
		{
			return RootOp as IGroupView<TRow, TKey, TElement>;
		}

        public View Parent
        {
            get
            {
                return (RootOp as IViewOwner).View.Wrapper;
            }
        }

        public override ViewMaintenanceMode MaintenanceMode
        {
            get
            {
                return Parent.MaintenanceMode;
            }
            set
            {
                Parent.MaintenanceMode = value;
            }
        }

        public override bool DeferredMaintenance          
        {
          get
          {
              return Parent.DeferredMaintenance;
          }
        }

        public override void Rebuild()
        {
            Parent.Rebuild();
        }

        public override void Maintain()
        {
            Parent.Maintain();
        }

        public override void PurgeEmptyGroups()
        {
            Parent.PurgeEmptyGroups();
        }

		internal static readonly PropertyDescriptor KeyDescriptor = new ReflectedPropertyDescriptor(typeof(GroupView<TKey, TElement>), "Key");

		internal static readonly PropertyDescriptor ContentDescriptor = new ReflectedPropertyDescriptor(typeof(GroupView<TKey, TElement>), "Content");
    }
}
