/*
 * Implements a singly linked, append-only sequence that tracks both head and tail, so Add runs in
 * constant time. Enumeration walks from head and returns items in insertion order, and items
 * cannot be removed.
 */
using C1.LiveLinq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

[DebuggerTypeProxy(typeof(CollectionDebugView))]
internal class NodeSequence<T> : IEnumerable<T>
{
	private Node head, tail;

	public virtual void Add(T item)
	{
		if (tail != null)
		{
			// The new node is linked after the current tail, and then tail moves to it.
			tail = tail.Next = new Node(item);
			return;
		}
		// When the sequence is empty, the first node becomes both head and tail.
		head = tail = new Node(item);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return ((IEnumerable<T>)this).GetEnumerator();
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (var node = head; node != null; node = node.Next)
		{
			yield return node.Value;
		}
	}

	public bool IsEmpty
	{
		get { return head == null; }
	}

	private class Node
	{
		public readonly T Value;
		public Node Next;

		public Node(T item)
		{
			Value = item;
		}
	}
}
