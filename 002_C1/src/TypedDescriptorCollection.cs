/*
 * Read-only property descriptor collection that holds ViewRowPropertyDescriptor entries. It serves
 * both as the framework PropertyDescriptorCollection and as IList<ViewRowPropertyDescriptor>. The
 * constructor stamps each descriptor with its position through IPropertyDescriptorInfo.Index, so a
 * descriptor's Index matches its slot. Typed indexers hide the base ones and cast their results.
 * The explicit list members forward to base methods, so mutating calls such as Add, Insert, Remove
 * and Clear throw NotSupportedException, since the base collection is read-only.
 */
using C1.LiveLinq.LiveViews;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Diagnostics;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Indexing;

[DebuggerTypeProxy(typeof(CollectionDebugView))]
class TypedDescriptorCollection : PropertyDescriptorCollection, IList<ViewRowPropertyDescriptor>
{
	/// <summary>
	/// Shared instance with no descriptors.
	/// </summary>
	internal static readonly TypedDescriptorCollection Empty = new TypedDescriptorCollection(EmptyArray<ViewRowPropertyDescriptor>.Instance);

	/// <summary>
	/// Example: descriptors a and b get Index 0 and 1.
	/// </summary>
	internal TypedDescriptorCollection(ViewRowPropertyDescriptor[] properties)
		: base(properties.Cast<PropertyDescriptor>().ToArray(), true)
	{
		for (int i = 0; i < properties.Length; i++)
		{
			((IPropertyDescriptorInfo)properties[i]).Index = i;
		}
	}


	/// <summary>
	/// Wraps the untyped base enumerator; the constructor only admits ViewRowPropertyDescriptor
	/// entries, so every cast succeeds.
	/// </summary>
	public IEnumerator<ViewRowPropertyDescriptor> GetEnumerator()
	{
		IEnumerator enumerator = base.GetEnumerator();
		while (enumerator.MoveNext())
		{
			yield return enumerator.Current as ViewRowPropertyDescriptor;
		}
	}

	/// <summary>
	/// Goes through the typed enumerator and yields each entry's Descriptor as exposed by
	/// IPropertyDescriptorInfo.
	/// </summary>
	internal IEnumerable<PropertyDescriptor> EnumerateDescriptors()
	{
		foreach (IPropertyDescriptorInfo pd in this)
		{
			yield return pd.Descriptor;
		}
	}
	new public ViewRowPropertyDescriptor this[int index]
	{
		get { return (ViewRowPropertyDescriptor)((PropertyDescriptorCollection)this)[index]; }
	}

	new public ViewRowPropertyDescriptor this[string name]
	{
		get { return (ViewRowPropertyDescriptor)((PropertyDescriptorCollection)this)[name]; }
	}

	int IList<ViewRowPropertyDescriptor>.IndexOf(ViewRowPropertyDescriptor item)
	{
		return IndexOf((PropertyDescriptor)item);
	}

	void IList<ViewRowPropertyDescriptor>.Insert(int index, ViewRowPropertyDescriptor item)
	{
		Insert(index, (PropertyDescriptor)item);
	}

	/// <summary>
	/// Reading goes through the typed indexer, and writing always throws.
	/// </summary>
	ViewRowPropertyDescriptor IList<ViewRowPropertyDescriptor>.this[int index]
	{
		get { return this[index]; }
		set { throw new NotSupportedException(); }
	}

	void ICollection<ViewRowPropertyDescriptor>.Add(ViewRowPropertyDescriptor item)
	{
		Add((PropertyDescriptor)item);
	}

	bool ICollection<ViewRowPropertyDescriptor>.Contains(ViewRowPropertyDescriptor item)
	{
		return Contains((PropertyDescriptor)item);
	}

	void ICollection<ViewRowPropertyDescriptor>.CopyTo(ViewRowPropertyDescriptor[] array, int arrayIndex)
	{
		CollectionExtensions.CopyToArray<ViewRowPropertyDescriptor>(this, array, arrayIndex);
	}

	/// <summary>
	/// Reports the base collection's read-only flag, which the constructor set to true.
	/// </summary>
	bool ICollection<ViewRowPropertyDescriptor>.IsReadOnly
	{
		get { return ((IList)this).IsReadOnly; }
	}

	bool ICollection<ViewRowPropertyDescriptor>.Remove(ViewRowPropertyDescriptor item)
	{
		Remove((PropertyDescriptor)item);
		return true;
	}

	void IList<ViewRowPropertyDescriptor>.RemoveAt(int index)
	{
		RemoveAt(index);
	}

	int ICollection<ViewRowPropertyDescriptor>.Count
	{
		get { return Count; }
	}

	void ICollection<ViewRowPropertyDescriptor>.Clear()
	{
		Clear();
	}
}
