using System;
using System.Collections.Generic;
using C1.LiveLinq;
using C1.LiveLinq.DataStructures;

/// <summary>
/// Holds the recursive red-black insert shared by Add and FindOrAdd.
/// </summary>
abstract class RedBlackTreeBase<TKey, TValue> : RedBlackTree2<TKey>
{
	#region Item Management

	/// <summary>
	/// Copies key and value to a new leaf.
	/// </summary>
	protected abstract TreeNode<TKey> CreateNode(TKey key, TValue value);

	#region Alg. 8.4

	/// <summary>
	/// Recursively inserts the given key in the given tree,
	/// taking care of the red black tree conditions.
	/// </summary>
	/// <param name="tree">Root of the tree we are working with</param>
	/// <param name="key">Key we are looking for</param>
	/// <param name="value">Value to insert</param>
	/// <param name="newNode">The found or newly added node.</param>
	/// <param name="added">Was added or not</param>
	/// <returns>The new root of the given sub tree</returns>
	protected virtual TreeNode<TKey> InsertInto(TreeNode<TKey> tree, TKey key, TValue value, out TreeNode<TKey> newNode, out bool added)
	{
		return this.InsertRecursive(tree, key, value, out newNode, out added);
	}

	/// <summary>
	/// Returns the new root of this subtree, which the caller must store back into its child link.
	/// The out parameter added is false when an equal key already exists, and in that case no
	/// rebalancing is done.
	/// </summary>
	TreeNode<TKey> InsertRecursive(TreeNode<TKey> tree, TKey key, TValue value, out TreeNode<TKey> newNode, out bool added)
	{
		if (tree == null)
		{
			added = true;
			return newNode = this.CreateNode(key, value);
		}

		// The step is negative when the node's key is less than the new key. That makes direction
		// true, so the new key goes right.
		int step = KeyComparer.Compare(tree.Key4, key);
		if (step == 0)
		{
			// was already in there
			newNode = tree;
			added = false;
			return tree;
		}

		bool direction = step < 0;

		// insert item in that tree sub level
		tree[direction] = this.InsertRecursive(tree[direction], key, value, out newNode, out added);

		if (!added)
			return tree;

		#region check red black tree condition

		// Rebalancing is done only here, on the way back up, when the child on the insert side is
		// red.
		if (Guard(tree[direction]))
		{
			// double red color
			if (Guard(tree[!direction]))
			{
				// and other node is red too => simply switch color
				tree.Color = NodeColor.Red;
				// Color flip: this node becomes red and both children become black. A red-red pair
				// may then exist further up, which is fixed at a higher level or by blackening the
				// root.
				tree.Left.Color = NodeColor.Black;
				tree.Right.Color = NodeColor.Black;
			}
			else if (Guard(tree[direction][direction]))
			{
				// single rotation
				tree = tree.RotateSingle(!direction);
			}
			else if (Guard(tree[direction][!direction]))
			{
				// double rotation
				tree = tree.RotateDouble(!direction);
			}
		}

		#endregion

		return tree;
	}

	#endregion


	#region Alg. 8.5

	/// <summary>
	/// Inserts a key-value pair in the tree.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="value"></param>
	/// <exception cref="ArgumentException">If the key was already in the tree.</exception>
	public void Add(TKey key, TValue value)
	{
		bool added;
		TreeNode<TKey> findOrNewNode;

		// The root may change after a rotation, so it is reassigned from the insert result before
		// anything else.
		this.Root = this.InsertInto(this.Root, key, value, out findOrNewNode, out added);
		if (!added)
			throw new ArgumentException(EMDataStructures.Strings_keyAlreadyExistsInDictionary);

		this.Count++;
		// The root is forced black after every insert, which undoes a red root left by a color
		// flip at the top.
		this.Root.Color = NodeColor.Black;
	}

	/// <summary>
	/// Adds the given collection of key-value pairs to the tree.
	/// </summary>
	/// <param name="items">The collection of pairs to add.</param>
	public void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items)
	{
		foreach (KeyValuePair<TKey, TValue> item in items)
		{
			this.Add(item.Key, item.Value);
		}
	}

	#endregion

	#region FindOrAdd

	/// <summary>
	/// Gets the node of the given key from the tree, adding a node with the default value if it is missing.
	/// </summary>
	/// <param name="key">Key of the item.</param>
	/// <param name="added">Set if a new node was added.</param>
	/// <returns>The found or newly added node.</returns>
	public TreeNode<TKey> FindOrAdd(TKey key)
	{
		bool added;
		return FindOrAdd(key, out added);
	}

	public TreeNode<TKey> FindOrAdd(TKey key, out bool added)
	{
		TreeNode<TKey> result;

		// A new node gets default(TValue), so the caller is expected to fill in the value through
		// the returned node.
		this.Root = this.InsertInto(this.Root, key, default(TValue), out result, out added);
		if (added)
		{
			this.Count++;
			this.Root.Color = NodeColor.Black;
		}

		return result;
	}

	#endregion

	#endregion

	protected RedBlackTreeBase(IComparer<TKey> comparer)
		: base(comparer)
	{
	}
}
