using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq.LiveViews;

/// <summary>
/// Listens along a property path of its items: to the change notices of every object on the
/// path (from the item down to the value at the end, and to that value as a collection), and
/// reports a change of the item whenever one of them changes. The path is listened to again
/// from a changed object down, since the objects after it may be others now.
/// </summary>
internal sealed class PropertyPathListener : PropertyChangeListener<ViewRow>
{
	private readonly PropertyPath _path;
	private readonly int _depth;
	private readonly bool _wantCollection;
	private readonly Dictionary<ViewRow, List<Action>> _subscriptions = new Dictionary<ViewRow, List<Action>>();

	/// <param name="path">The path from the item.</param>
	/// <param name="depth">How many segments of the path to listen along (the whole path when
	/// larger).</param>
	/// <param name="wantCollection">Whether the value at the end is listened to as a collection.</param>
	public PropertyPathListener(PropertyPath path, int depth, bool wantCollection)
	{
		_path = path;
		_depth = Math.Min(Math.Max(depth, 1), path.Length);
		_wantCollection = wantCollection;
	}

	public override void StartListening(ViewRow item)
	{
		if (item == null || _subscriptions.ContainsKey(item))
			return;
		var list = new List<Action>();
		_subscriptions.Add(item, list);
		Subscribe(item, list);
	}

	private void Subscribe(ViewRow row, List<Action> list)
	{
		object current = row;
		for (int i = 0; current != null; i++)
		{
			var notifying = current as INotifyPropertyChanged;
			if (notifying != null && i < _depth)
			{
				var segmentName = _path[i].Name;
				PropertyChangedEventHandler handler = (s, e) =>
				{
					if (e.PropertyName == null || e.PropertyName == segmentName)
						Renew(row);
				};
				notifying.PropertyChanged += handler;
				list.Add(() => notifying.PropertyChanged -= handler);
			}
			if (i >= _depth)
			{
				var collection = current as INotifyCollectionChanged;
				if (_wantCollection && collection != null)
				{
					NotifyCollectionChangedEventHandler handler = (s, e) => Report(row);
					collection.CollectionChanged += handler;
					list.Add(() => collection.CollectionChanged -= handler);
				}
				break;
			}
			current = _path[i].GetValue(current);
		}
	}

	private void Renew(ViewRow row)
	{
		List<Action> list;
		if (!_subscriptions.TryGetValue(row, out list))
			return;
		foreach (var unsubscribe in list)
			unsubscribe();
		list.Clear();
		Subscribe(row, list);
		Report(row);
	}

	private void Report(ViewRow row)
	{
		OnPropertyChanged(row, new PropertyChangedEventArgs(_path.FirstSegment.Name));
	}

	public override void StopListening(ViewRow item)
	{
		List<Action> list;
		if (item == null || !_subscriptions.TryGetValue(item, out list))
			return;
		foreach (var unsubscribe in list)
			unsubscribe();
		_subscriptions.Remove(item);
	}

	public override void Clear()
	{
		foreach (var list in _subscriptions.Values)
		{
			foreach (var unsubscribe in list)
				unsubscribe();
		}
		_subscriptions.Clear();
	}

	public override IEnumerable<string> GetListeningProperties()
	{
		return new[] { _path.FirstSegment.Name };
	}
}
