using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// A cursor that keeps a stack of ancestors, because nodes have no parent link. The counters
/// leftMoves and rightMoves record how many left and right steps the path holds, and the move
/// methods use them to tell whether going up can still succeed.
/// </summary>
[DebuggerDisplay("\\{Current = {Current.Key} \\}")]
class TreeCursor<TKey> : IEnumerator<TreeNode<TKey>>
{
	internal int rightMoves;
	internal int leftMoves;

	readonly TreeNode<TKey> root;


	readonly IComparer<TKey> comparer;


	internal TreeNode<TKey> current;

	/// <summary>
	/// The node the iteration starts from.
	/// </summary>
	public TreeNode<TKey> Start { get { return this.root; } }
	/// <summary>
	/// Current item
	/// </summary>
	public TreeNode<TKey> Current { get { return this.current; } }

	/// <summary>
	/// Parent item, or null
	/// </summary>
	public TreeNode<TKey> Parent
	{
		get
		{
			if (path.Count == 0)
				return null;

			return path.Peek();
		}
	}

	/// <summary>
	/// The trace of all parent nodes.
	/// </summary>
	protected Stack<TreeNode<TKey>> path = new Stack<TreeNode<TKey>>();

	public TreeCursor(TreeNode<TKey> root)
	{
		current = this.root = root;
	}

	public TreeCursor(TreeNode<TKey> root, IComparer<TKey> comparer)
		: this(root)
	{
		this.comparer = comparer;
	}

	public void Reset()
	{
		current = this.root;
		path.Clear();
		rightMoves = leftMoves = 0;
	}

	/// <summary>
	/// The counter that is decremented depends on whether the node just left was its parent's right
	/// child.
	/// </summary>
	public bool MoveUp()
	{
		if (path.Count == 0)
			return false;
		else
		{
			TreeNode<TKey> curr = current;
			current = path.Pop();


			if (current.Right == curr)
				rightMoves--;
			else
				leftMoves--;

			return true;
		}
	}

	public bool MoveLeft()
	{
		if (current.Left == null)
			return false;

		path.Push(current);
		leftMoves++;

		current = current.Left;
		return true;
	}

	public void MoveLeftAll()
	{
		while (this.MoveLeft())
			;
	}

	public bool MoveRight()
	{
		if (current.Right == null)
			return false;

		path.Push(current);
		rightMoves++;

		current = current.Right;
		return true;
	}

	public void MoveRightAll()
	{
		while (MoveRight())
			;
	}

	public bool MoveLeftThenRight()
	{
		if (MoveLeft())
		{
			this.MoveRightAll();
			return true;
		}
		else
			return MoveUpFromLeft();
	}

	/// <summary>
	/// Climbs until the cursor arrives from a right child, which makes the parent the in-order
	/// predecessor. When rightMoves is 0 no such ancestor exists, so the cursor does not move.
	/// </summary>
	public bool MoveUpFromLeft()
	{
		if (rightMoves == 0)
			return false;

		TreeNode<TKey> child;
		do
		{
			child = current;
			this.MoveUp();
		}
		while (current.Right != child);

		return true;
	}

	/// <summary>
	/// In-order successor: the leftmost node of the right subtree if there is one, otherwise the
	/// first ancestor reached from its left side.
	/// </summary>
	public bool MoveNext()
	{
		if (MoveRight())
		{
			this.MoveLeftAll();
			return true;
		}
		else
			return MoveUpFromRight();
	}

	/// <summary>
	/// Pops the path directly instead of calling MoveUp. Each right step passed lowers rightMoves,
	/// and the final left step lowers leftMoves once.
	/// </summary>
	protected bool MoveUpFromRight()
	{
		if (leftMoves == 0)
			return false;

		while (true)
		{
			TreeNode<TKey> child = current;
			current = path.Pop();
			if (current.Right != child)
				break;

			rightMoves--;
		}

		leftMoves--;
		return true;
	}


	void IDisposable.Dispose()
	{
		// does nothing.
	}

	object System.Collections.IEnumerator.Current
	{
		get { return current; }
	}



	/// <summary>
	/// Returns weather this iterator would move left or right and stops if it would had item.
	/// </summary>
	/// <param name="key">Key to find</param>
	/// <param name="comparer">Comparer to look for</param>
	/// <returns>Negative or 0 if we found item</returns>
	public int SeekTo(TKey key, IComparer<TKey> comparer)
	{
		int cmp;
		while (true)
		{
			cmp = comparer.Compare(this.Current.Key4, key);
			if (cmp == 0)
				return cmp;

			if (cmp < 0)
			{
				if (this.MoveRight())
					continue;

			}
			else if (this.MoveLeft())
				continue;

			break;
		}

		return cmp;
	}

	/// <summary>
	/// After stepping right, goes down the full left spine only when the node's key is above upper.
	/// This finds the smallest node in that subtree.
	/// </summary>
	public bool SeekCeiling(TKey upper)
	{
		if (this.MoveRight())
		{
			// check if we should go left if possible
			if (this.Current.Left != null && this.comparer.Compare(this.Current.Key4, upper) > 0)
			{
				do
				{
					this.path.Push(this.current);
					this.leftMoves++;

					this.current = this.current.Left;
				}
				while (this.current.Left != null);
			}

			return true;
		}
		return this.MoveUpFromRight();
	}

	/// <summary>
	/// Mirror of SeekCeiling. After stepping left, goes down the right spine only when the node's
	/// key is below lower.
	/// </summary>
	public bool SeekFloor(TKey lower)
	{
		if (this.MoveLeft())
		{
			// check if we should go right if possible
			if (this.Current.Right != null && this.comparer.Compare(this.Current.Key4, lower) < 0)
			{
				do
				{
					this.path.Push(this.current);
					this.rightMoves++;

					this.current = this.current.Right;
				}
				while (this.current.Right != null);
			}

			return true;
		}
		return this.MoveUpFromLeft();
	}
}
