using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

/// <summary>
/// Listens to property changes of the items it is told to listen to.
/// </summary>
internal interface IPropertyChangeListener<in T>
{
	event PropertyChangedEventHandler PropertyChanged;
	void StartListening(T item);
	void StopListening(T item);
	void Clear();
}

/// <summary>
/// Base of the listeners that report property changes of items: a subclass hooks the item's
/// own change notification and raises PropertyChanged with the item as sender.
/// </summary>
public abstract class PropertyChangeListener<T> : IPropertyChangeListener<T>
{
	private PropertyChangedEventHandler _propertyChanged;

	public virtual event PropertyChangedEventHandler PropertyChanged
	{
		add { _propertyChanged += value; }
		remove { _propertyChanged -= value; }
	}

	protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		var handler = _propertyChanged;
		if (handler != null)
			handler(sender, e);
	}

	public abstract void StartListening(T item);

	public abstract void StopListening(T item);

	public abstract void Clear();

	/// <summary>
	/// The names of the properties whose changes this listener reports.
	/// </summary>
	public abstract IEnumerable<string> GetListeningProperties();

	/// <summary>
	/// A listener that listens to nothing.
	/// </summary>
	public static readonly PropertyChangeListener<T> Empty = new EmptyListener();

	public static PropertyChangeListener<T> cph
	{
		get { return Empty; }
	}

	/// <summary>
	/// The listener for items of type T: the change notifications that the type offers
	/// (INotifyPropertyChanged, "XxxChanged" events, data rows, list sources), combined.
	/// </summary>
	public static PropertyChangeListener<T> CreateDefault()
	{
		return CreateDefault(true);
	}

	internal PropertyChangeListener()
	{
	}

	internal static PropertyChangeListener<T> CreateDefault(bool wantList)
	{
		var type = typeof(T);
		var listeners = new List<PropertyChangeListener<T>>();

		if (typeof(DataRowView).IsAssignableFrom(type))
			listeners.Add(Create(typeof(DataRowViewListener<>)));
		else if (typeof(DataRow).IsAssignableFrom(type))
			listeners.Add(Create(typeof(DataRowColumnListener<>)));
		else
		{
			if (typeof(INotifyPropertyChanged).IsAssignableFrom(type) && type.IsClass)
				listeners.Add(Create(typeof(NotifyPropertyChangedListener<>)));
			if (type.GetEvents().Any(e => e.Name.EndsWith("Changed") && e.Name != "PropertyChanged"))
				listeners.Add(new EventPropertyChangeListener<T>());
			if (wantList && typeof(IListSource).IsAssignableFrom(type))
				listeners.Add(new ListSourcePropertyChangeListener<T>());
		}

		if (listeners.Count == 0)
			return Empty;
		if (listeners.Count == 1)
			return listeners[0];
		return new CompositePropertyChangeListener<T>(listeners.ToArray());
	}

	private static PropertyChangeListener<T> Create(Type genericListener)
	{
		return (PropertyChangeListener<T>)Activator.CreateInstance(genericListener.MakeGenericType(typeof(T)));
	}

	private sealed class EmptyListener : PropertyChangeListener<T>
	{
		public override void StartListening(T item)
		{
		}

		public override void StopListening(T item)
		{
		}

		public override void Clear()
		{
		}

		public override IEnumerable<string> GetListeningProperties()
		{
			return Enumerable.Empty<string>();
		}
	}
}

/// <summary>
/// Creates listeners for items whose type is known only at run time.
/// </summary>
internal static class PropertyChangeListener
{
	public static PropertyChangeListener<object> CreateDefault(Type type, bool wantList = true)
	{
		if (type == typeof(object))
			return PropertyChangeListener<object>.CreateDefault(wantList);
		var method = typeof(PropertyChangeListener).GetMethod("CreateConverting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
			.MakeGenericMethod(type);
		return (PropertyChangeListener<object>)method.Invoke(null, new object[] { wantList });
	}

	private static PropertyChangeListener<object> CreateConverting<TItem>(bool wantList)
	{
		return new ConvertingPropertyChangeListener<TItem, object>(PropertyChangeListener<TItem>.CreateDefault(wantList));
	}
}

/// <summary>
/// Listens once per item however many times it is started for it: the inner listener is started
/// for the first start and stopped for the last stop.
/// </summary>
internal sealed class DefaultPropertyChangeListener<T> : IPropertyChangeListener<T>
{
	private readonly PropertyChangeListener<T> _inner;
	private readonly Dictionary<object, int> _counts = new Dictionary<object, int>();

	public DefaultPropertyChangeListener(PropertyChangeListener<T> inner)
	{
		_inner = inner;
	}

	public event PropertyChangedEventHandler PropertyChanged
	{
		add { _inner.PropertyChanged += value; }
		remove { _inner.PropertyChanged -= value; }
	}

	public void StartListening(T item)
	{
		if (item == null)
			return;
		int count;
		_counts.TryGetValue(item, out count);
		_counts[item] = count + 1;
		if (count == 0)
			_inner.StartListening(item);
	}

	public void StopListening(T item)
	{
		int count;
		if (item == null || !_counts.TryGetValue(item, out count))
			return;
		if (count > 1)
		{
			_counts[item] = count - 1;
			return;
		}
		_counts.Remove(item);
		_inner.StopListening(item);
	}

	public void Clear()
	{
		_counts.Clear();
		_inner.Clear();
	}
}
