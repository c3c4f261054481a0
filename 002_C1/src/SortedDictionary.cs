using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.DataStructures;

/// <summary>
/// Base node of the red-black tree. Only the key, the two children and the color are stored, with
/// no parent link, so upward moves need an explicit path such as the one TreeCursor keeps.
/// </summary>
[DebuggerDisplay("{Key}, {Color}")]
class TreeNode<TKey> : TreeTraversal<TKey>.ITreeRoot
{
	public TKey Key4;

	public TKey Key
	{
		get { return Key4; }
	}

	internal TreeNode<TKey> Left;
	internal TreeNode<TKey> Right;

	internal NodeColor Color;

	public TreeNode(TKey key)
	{
		this.Key4 = key;
	}

	#region Direction Operations

	/// <summary>
	/// Indexes a child by the sign of a comparison result: negative selects Left and positive
	/// selects Right. Zero has no child, so it throws instead of picking a side.
	/// </summary>
	internal TreeNode<TKey> this[int direction]
	{
		get
		{
			if (direction == 0)
				throw new ArgumentException(EMDataStructures.Strings_directionZeroNotPossible, "direction");

			if (direction < 0)
				return Left;
			else
				return Right;
		}
		set
		{
			if (direction == 0)
				throw new ArgumentException(EMDataStructures.Strings_directionZeroNotPossible, "direction");

			if (direction < 0)
				Left = value;
			else
				Right = value;
		}
	}

	/// <summary>
	/// Indexes a child by side: true is Right and false is Left. This matches the insert code,
	/// where true means the new key compares greater than this node's key.
	/// </summary>
	internal TreeNode<TKey> this[bool direction]
	{
		get
		{
			if (direction)
				return Right;
			else
				return Left;
		}
		set
		{
			if (direction)
				Right = value;
			else
				Left = value;
		}
	}

	#endregion

	/// <summary>
	/// Writes one line per node, prefixed "&lt;" for a left child and "&gt;" for a right child. The
	/// prefix is omitted for the node the dump starts from.
	/// </summary>
	internal void Dump(TreeDumpWriter dumper, bool? tagLeft)
	{
		if (tagLeft != null)
		{
			if ((bool)tagLeft)
				dumper.Write(">");
			else
				dumper.Write("<");
		}

		// Only the first letter of the color name is written, followed by the key. A null key
		// prints as an empty key.
		dumper.WriteLine(Color.ToString()[0] + ":" + (Key4 != null ? Key4.ToString() : null));

		++dumper.indent;
		// The indent is restored in finally, so a throw from a child dump does not leave later
		// output shifted.
		try
		{
			if (Left != null)
				Left.Dump(dumper, false);
			if (Right != null)
				Right.Dump(dumper, true);
		}
		finally
		{
			--dumper.indent;
		}
	}

	/// <summary>
	/// Rotates toward dir: the child on the !dir side becomes the subtree root, and this node
	/// becomes its dir child. The colors are set so the new root is black and the demoted node is
	/// red. Callers must store the returned node in place of this one.
	/// </summary>
	public TreeNode<TKey> RotateSingle(bool dir)
	{
		TreeNode<TKey> save = this[!dir];

		this[!dir] = save[dir];
		save[dir] = this;
		this.Color = NodeColor.Red;
		save.Color = NodeColor.Black;

		return save;
	}
	/// <summary>
	/// First rotates the !dir child the other way, so its inner grandchild moves outward. The
	/// single rotation then lifts that grandchild to the top.
	/// </summary>
	public TreeNode<TKey> RotateDouble(bool dir)
	{
		this[!dir] = this[!dir].RotateSingle(!dir);

		return this.RotateSingle(dir);
	}

	#region TreeNode<TKey> Members

	TreeNode<TKey> TreeTraversal<TKey>.ITreeRoot.RootNode { get { return this; } }

	public IEnumerable<TreeNode<TKey>> PreOrder()
	{
		return TreeTraversal<TKey>.PreOrder(this);
	}
	public IEnumerable<TreeNode<TKey>> InOrder()
	{
		return TreeTraversal<TKey>.InOrder(this);
	}

	public IEnumerable<TreeNode<TKey>> ReverseInOrder()
	{
		return TreeTraversal<TKey>.ReverseInOrder(this);
	}

	/// <summary>
	/// Plain binary search using the sign of Compare(key, nodeKey). Returns null when no node
	/// compares equal.
	/// </summary>
	internal TreeNode<TKey> FindNode(TKey key, IComparer<TKey> comparer)
	{
		TreeNode<TKey> subtree = this;

		while (subtree != null)
		{
			int dir = comparer.Compare(key, subtree.Key4);
			if (dir == 0)
				break;

			subtree = subtree[dir];
		}

		return subtree;
	}

	public virtual void CopyFrom(TreeNode<TKey> node)
	{
		this.Key4 = node.Key4;
	}

	#endregion

}

/// <summary>
/// A tree node that also carries the value. All nodes in a TreeDictionary are of this type, which
/// the casts to EntryNode rely on.
/// </summary>
sealed class EntryNode<TKey, TValue> : TreeNode<TKey>, IEnumerable<TValue>
{
	public TValue Value;

	public EntryNode(TKey key, TValue value)
		: base(key)
	{
		this.Value = value;
	}

	/// <summary>
	/// Throws InvalidCastException unless the source node is also an EntryNode with the same type
	/// arguments.
	/// </summary>
	public override void CopyFrom(TreeNode<TKey> node)
	{
		EntryNode<TKey, TValue> entry = (EntryNode<TKey, TValue>)node;

		base.CopyFrom(node);
		this.Value = entry.Value;
	}

	#region IEnumerable<TValue> Members

	/// <summary>
	/// Yields the values of this node's whole subtree in pre-order, not only this node's own value.
	/// </summary>
	public IEnumerator<TValue> GetEnumerator()
	{
		if (this.Left == null && this.Right == null)
		{
			yield return this.Value;
		}
		else
		{
			Stack<EntryNode<TKey, TValue>> trace = new Stack<EntryNode<TKey, TValue>>();
			trace.Push(this);

			EntryNode<TKey, TValue> node;
			while (trace.Count > 0)
			{
				// as depth-first
				node = trace.Pop();
				yield return node.Value;

				// Right is pushed before Left so that Left is popped first, which gives node, left
				// subtree, right subtree.
				if (node.Right != null)
					trace.Push((EntryNode<TKey, TValue>)node.Right);
				if (node.Left != null)
					trace.Push((EntryNode<TKey, TValue>)node.Left);
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}

	#endregion
}

/// <summary>
/// Keys are unique. Add throws on a duplicate, while FindOrAdd returns the existing node.
/// </summary>
sealed class TreeDictionary<TKey, TValue> : RedBlackTreeBase<TKey, TValue>, IEnumerable<TValue>, IValidatable
{
	/// <summary>
	/// Every node is created here, so each node in this tree can be cast to EntryNode.
	/// </summary>
	protected override TreeNode<TKey> CreateNode(TKey key, TValue value)
	{
		return new EntryNode<TKey, TValue>(key, value);
	}

	#region Methods

	/// <summary>
	/// Tries the get the item with the given key, and returns weather its found or not.
	/// If the Item is found then the corresponding value is stored in the out variable.
	/// </summary>
	/// <param name="key">Key of the item whose value we are looking for</param>
	/// <param name="value">After the completion of the method this parameter will hold
	/// the value corresponding to the key given, if the item is not found
	/// then this will hold the default value of type TValue</param>
	/// <returns>A value which denotes weather item is found or not</returns>
	public bool TryGetValue(TKey key, out TValue value)
	{
		// Assigned before the lookup, so a missing key leaves default(TValue) in the out
		// parameter.
		value = default(TValue);

		EntryNode<TKey, TValue> result = (EntryNode<TKey, TValue>)this.FindNode(key);
		if (result == null)
			return false;

		value = result.Value;
		return true;
	}

	/// <summary>
	/// Gets the value corresponding to the key given, if the value
	/// with the given key is not found then it throws the Key not found exception.
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public TValue GetValue(TKey key)
	{
		TValue value;
		if (!this.TryGetValue(key, out value))
			throw new KeyNotFoundException(string.Format(EMDataStructures.Strings_keyWasNotPresentInTheDictionary, key));

		return value;
	}

	#endregion

	#region Indexers

	/// <summary>
	/// Represents the element with the given key,
	/// if the key is not found then it will throw an KeyNotFoundException
	/// </summary>
	public TValue this[TKey key]
	{
		get
		{
			return this.GetValue(key);
		}
	}

	#endregion

	#region Constructors

	/// <summary>
	/// Creates a <see cref="TreeDictionary&lt;K, V&gt;"/>
	/// </summary>
	public TreeDictionary()
		: this(Comparer<TKey>.Default)
	{
	}
	/// <summary>
	/// Creates a <see cref="TreeDictionary&lt;K, V&gt;"/> using the given <see cref="IComparer&lt;K&gt;"/>
	/// </summary>
	/// <param name="comparer">The <see cref="IComparer&lt;K&gt;"/> which is to be used</param>
	public TreeDictionary(IComparer<TKey> comparer)
		: base(comparer)
	{
	}

	#endregion

	#region Class Operations

	/// <summary>
	/// The cast in foreach assumes every node is an EntryNode, which CreateNode guarantees.
	/// </summary>
	static IEnumerable<TValue> SelectValues(IEnumerable<TreeNode<TKey>> nodes)
	{
		foreach (EntryNode<TKey, TValue> n in nodes)
		{
			yield return n.Value;
		}
	}

	#region Iteration

	/// <summary>
	/// Yields values from EnumerateBelow. The key bound, inclusiveness, filter and order are passed
	/// through unchanged.
	/// </summary>
	public IEnumerable<TValue> Range(TKey key, bool inclusive, Func<TKey, bool> filter, Order order)
	{
		return SelectValues(
			this.EnumerateBelow(key, inclusive, filter, order));
	}

	public IEnumerable<TValue> ReverseRange(TKey key, bool inclusive, Func<TKey, bool> filter, Order order)
	{
		return SelectValues(
			this.EnumerateAbove(key, inclusive, filter, order));
	}

	/// <summary>
	/// Both bounds and their inclusiveness are passed to EnumerateRange. The values come back in
	/// that method's order.
	/// </summary>
	public IEnumerable<TValue> Between(TKey lower, bool lowerInclusive, TKey upper, bool upperInclusive, Func<TKey, bool> filter, Order order)
	{
		return SelectValues(
			this.EnumerateRange(lower, lowerInclusive, upper, upperInclusive, filter, order));
	}

	#endregion

	#endregion

	#region IEnumerable<TValue> Members

	/// <summary>
	/// Retrieves an enumerator on all tree values stepping down from the root.
	/// </summary>
	/// <returns>A stack based <see cref="Enumerator2"/></returns>
	public Enumerator2 GetStackEnumerator()
	{
		return new Enumerator2(this);
	}

	#region Nested Types

	/// <summary>
	/// Represents a depth-first enumerator over a <see cref="TreeDictionary&lt;v, T&gt;"/>
	/// </summary>
	public struct Enumerator2 : IEnumerator<TValue>
	{
		readonly TreeDictionary<TKey, TValue> tree;
		readonly Stack<EntryNode<TKey, TValue>> itsStack;
		TValue current;

		internal Enumerator2(TreeDictionary<TKey, TValue> tree)
		{
			this.tree = tree;
			this.current = default(TValue);

			this.itsStack = new Stack<EntryNode<TKey, TValue>>();

			this.Reset();
		}

		#region IEnumerator<TValue> Members

		/// <summary>
		/// Releases all resources used by this <see cref="TreeDictionary&lt;k, T&gt;.Enumerator2"/>
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Left is pushed before Right, so Right is popped first. The order is therefore node,
		/// right subtree, left subtree, which is the mirror of EntryNode's own enumeration.
		/// </summary>
		public bool MoveNext()
		{
			if (itsStack.Count == 0)
				return false;

			EntryNode<TKey, TValue> currentStackNode = itsStack.Pop();
			current = currentStackNode.Value;

			if (currentStackNode.Left != null)
				itsStack.Push(currentStackNode.Left as EntryNode<TKey, TValue>);
			if (currentStackNode.Right != null)
				itsStack.Push(currentStackNode.Right as EntryNode<TKey, TValue>);

			return true;
		}

		/// <summary>
		/// Starts again from the root, using the root that is current at the time Reset is called.
		/// For an empty tree, MoveNext returns false at once.
		/// </summary>
		public void Reset()
		{
			itsStack.Clear();
			if (tree.Root != null)
				itsStack.Push(tree.Root as EntryNode<TKey, TValue>);
		}

		public TValue Current
		{
			get
			{
				return current;
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				return this.Current;
			}
		}

		#endregion
	}

	#endregion

	#region IEnumerable<TValue> Members

	IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
	{
		return this.GetStackEnumerator();
	}

	#endregion

	#region IEnumerable Members

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return this.GetStackEnumerator();
	}

	#endregion

	#endregion

	#region IValidatable Members

	internal void Validate()
	{
		throw new InternalException("This code should not called in release!");
	}

	void IValidatable.Validate()
	{
		this.Validate();
	}

	#endregion
}
