/*
 * Implements a keyed red-black tree base that keeps its root and node count in public fields and
 * orders keys only through the comparer given to its constructor. Range, below and above queries
 * each choose one of three walks from the Order argument: a pruned stack walk, a forward cursor
 * walk or a backward cursor walk. Joins advance two ordered enumerators or cursors in lockstep and
 * yield NodePair values. Key matches line up a sorted sequence with one cursor and yield
 * ElementNodePair values. Remove is a single top-down pass that recolours and rotates on the way
 * down. Navigation is delegated to TreeCursor and TreeTraversal, and TreeTraversal reads the root
 * through the explicit ITreeRoot.RootNode property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.Expressions;

/// <summary>
/// Provides an abstract base-class for a red-black tree keyed by <typeparamref name="TKey"/>.
/// </summary>
/// <typeparam name="TKey">The type of item in the collection.</typeparam>
internal abstract class RedBlackTree2<TKey> : TreeTraversal<TKey>.ITreeRoot
{
	/// <summary>
	/// Null means the tree is empty; every query checks it first and returns nothing, or only
	/// unpaired items for the left-outer joins and matches.
	/// </summary>
	public TreeNode<TKey> Root;
	/// <summary>
	/// Decremented by Remove only when a node is actually taken out, and zeroed by Clear; code that
	/// adds nodes has to keep it equal to the number of nodes.
	/// </summary>
	public int Count;
	/// <summary>
	/// The only ordering used by searches, joins, matches and range checks; assigned once in the
	/// constructor, which rejects null.
	/// </summary>
	public readonly IComparer<TKey> KeyComparer;

	/// <summary>
	/// Enumerates the nodes whose keys lie between two bounds, in the given order.
	/// </summary>
	public IEnumerable<TreeNode<TKey>> EnumerateRange(TKey lower, bool lowerInclusive, TKey upper, bool upperInclusive, Func<TKey, bool> filter, Order order)
	{
		// Each case returns a lazy object, so the bounds are compared and the root is read only
		// when enumeration starts, not here; an unknown order throws at call time.
		switch (order)
		{
			case Order.Unordered:
				return new UnorderedRangeEnumerable(this, lower, lowerInclusive, upper, upperInclusive, filter);
			case Order.Ascending:
				return new AscendingRangeEnumerable(this, lower, lowerInclusive, upper, upperInclusive, filter);
			case Order.Descending:
				return new DescendingRangeEnumerable(this, lower, lowerInclusive, upper, upperInclusive, filter);
			default:
				throw EnumValidator.InvalidValue<Order>(order);
		}
	}

	/// <summary>
	/// Both enumerators must already stand on a node, since Current is read without a check.
	/// </summary>
	private int CompareCurrent(IEnumerator<TreeNode<TKey>> left, IEnumerator<TreeNode<TKey>> right)
	{
		return KeyComparer.Compare(left.Current.Key4, right.Current.Key4);
	}

	/// <summary>
	/// Merge join of two trees walked in the same order; yields one pair for each key present in
	/// both. switchValue flips the comparer's sign so that a negative result always means this side
	/// is behind in walk order. Example, descending with this at 5 and that at 7: Compare gives a
	/// negative value, times -1 is positive, so that advances to a smaller key, which is correct
	/// because 7 comes before 5 in a descending walk.
	/// </summary>
	public IEnumerable<NodePair> InnerJoin(RedBlackTree2<TKey> otherTree, bool ascending)
	{
		if (Root == null || otherTree.Root == null)
		{
			yield break;
		}

		Order order = ascending ? Order.Ascending : Order.Descending;
		int switchValue = ascending ? 1 : -1;

		using (var thiz = EnumerateOrdered(order).GetEnumerator())
		using (var that = otherTree.EnumerateOrdered(order).GetEnumerator())
		{
			// After a match both sides advance together; when either side runs out the outer loop
			// ends.
			while (thiz.MoveNext() && that.MoveNext())
			{
				int comparison = switchValue * CompareCurrent(thiz, that);
				// Advances whichever side is behind until the keys are equal; running out on
				// either side ends the whole join, since no later match is possible.
				while (comparison != 0)
				{
					if (comparison < 0)
					{
						if (!thiz.MoveNext())
						{
							yield break;
						}
					}
					else if (!that.MoveNext())
					{
						yield break;
					}

					comparison = switchValue * CompareCurrent(thiz, that);
				}

				// A match on a null key is not yielded; for a value-type TKey this test is never
				// true.
				if (thiz.Current.Key4 == null)
				{
					continue;
				}

				yield return new NodePair { First = thiz.Current, Second = that.Current };
			}
		}
	}

	/// <summary>
	/// Left-outer merge: each node of this tree is yielded once, with Second set to the equal-keyed
	/// node of the other tree or left null. An empty other tree yields every node of this tree
	/// unpaired.
	/// </summary>
	public IEnumerable<NodePair> OuterJoin(RedBlackTree2<TKey> otherTree, bool ascending)
	{
		if (Root == null)
		{
			yield break;
		}

		Order order = ascending ? Order.Ascending : Order.Descending;
		int switchValue = ascending ? 1 : -1;

		if (otherTree.Root == null)
		{
			foreach (var node in EnumerateOrdered(order))
			{
				yield return new NodePair { First = node };
			}

			yield break;
		}

		using (var thiz = EnumerateOrdered(order).GetEnumerator())
		using (var that = otherTree.EnumerateOrdered(order).GetEnumerator())
		{
			// Both trees are non-empty at this point, so both first moves succeed and Current is
			// valid.
			thiz.MoveNext();
			that.MoveNext();

			while (true)
			{
				int comparison = switchValue * CompareCurrent(thiz, that);
				// This side is behind, so its node has no partner in the other tree.
				if (comparison < 0)
				{
					yield return new NodePair { First = thiz.Current };

					if (thiz.MoveNext())
					{
						continue;
					}

					yield break;
				}

				// The other side is behind; its node is skipped without a yield, and once it runs
				// out the rest of this tree is flushed below.
				if (comparison > 0)
				{
					if (that.MoveNext())
					{
						continue;
					}

					break;
				}

				// A null key is yielded with no partner, in line with the inner join that never
				// pairs null keys.
				yield return new NodePair { First = thiz.Current, Second = thiz.Current.Key4 != null ? that.Current : null };

				if (!thiz.MoveNext())
				{
					yield break;
				}

				// This side has already moved onto a node that has not been yielded; the flush
				// loop below emits it first.
				if (!that.MoveNext())
				{
					break;
				}
			}

			// Every path that reaches here leaves thiz on an unyielded node, hence do-while rather
			// than while.
			do
			{
				yield return new NodePair { First = thiz.Current };
			}
			while (thiz.MoveNext());
		}
	}

	private int CompareCurrentToKey(IEnumerator<TreeNode<TKey>> nodes, TKey key)
	{
		return KeyComparer.Compare(nodes.Current.Key4, key);
	}

	/// <summary>
	/// Inner match between the tree and any sequence: elements whose key is in the tree are paired
	/// with that node, and other elements are dropped. Several elements with the same key each pair
	/// with the same node, because the cursor stays put until the element key moves past it.
	/// </summary>
	public IEnumerable<ElementNodePair<TElement>> MatchKeys<TElement>(IEnumerable<TElement> innerSequence, Function<TElement, TKey> innerKeySelector, bool ascending)
	{
		// If the inner sequence is unsorted we must sort it.
		if (!Sequence.IsOrderedSequence(innerSequence, innerKeySelector.Expression, ascending))
		{
			// Orders elements by their projected keys with KeyComparer, passing the direction so
			// the sorted order fits the merge that follows.
			IComparer<TElement> comparerWithKeyProjection = ComparerExtensions.Project(KeyComparer, innerKeySelector.AsDelegate(), ascending);
			innerSequence = Sequence.OrderBy(innerSequence, comparerWithKeyProjection);
		}

		return ascending
			? MatchKeysAscending(innerSequence, innerKeySelector.AsDelegate())
			: MatchKeysDescending(innerSequence, innerKeySelector.AsDelegate());
	}

	/// <summary>
	/// Assumes sortedSequence is ascending under KeyComparer. The cursor from CreateCursor starts
	/// at the root, not at the smallest key.
	/// </summary>
	private IEnumerable<ElementNodePair<TInner>> MatchKeysAscending<TInner>(IEnumerable<TInner> sortedSequence, Func<TInner, TKey> keySelector)
	{
		if (Root == null)
		{
			yield break;
		}

		using (var cursor = CreateCursor())
		using (var elements = sortedSequence.GetEnumerator())
		{
			if (!elements.MoveNext())
			{
				yield break;
			}

			// Walks left from the root while the cursor key exceeds the first element key, so the
			// forward merge starts near that key instead of at the minimum. Example: root 50 with
			// left chain 25, 12, 6 and first key 10 stops at 6, then MoveNext steps forward from
			// there.
			TKey firstKey = keySelector(elements.Current);
			while (KeyComparer.Compare(cursor.Current.Key4, firstKey) > 0)
			{
				if (!cursor.MoveLeft())
				{
					break;
				}
			}

			do
			{
				TKey key = keySelector(elements.Current);
				while (true)
				{
					// A cursor key below the element key means the tree side is behind and the
					// cursor moves forward. Otherwise the element has no node and the next element
					// is taken. Either side running out ends the match.
					int comp = CompareCurrentToKey(cursor, key);
					if (comp == 0)
					{
						break;
					}

					if (comp < 0)
					{
						if (!cursor.MoveNext())
						{
							yield break;
						}
					}
					else
					{
						if (!elements.MoveNext())
						{
							yield break;
						}

						key = keySelector(elements.Current);
					}
				}

				// Matches on a null key are skipped; continue jumps to the loop condition, which
				// moves to the next element.
				if (cursor.Current.Key4 == null)
				{
					continue;
				}

				yield return new ElementNodePair<TInner> { Node = cursor.Current, Element = elements.Current };
			}
			while (elements.MoveNext());
		}
	}

	/// <summary>
	/// Mirror of the ascending match for a descending sequence: the cursor first moves right while
	/// its key is below the first element key, then steps backward with MoveLeftThenRight.
	/// </summary>
	private IEnumerable<ElementNodePair<TInner>> MatchKeysDescending<TInner>(IEnumerable<TInner> sortedSequence, Func<TInner, TKey> keySelector)
	{
		if (Root == null)
		{
			yield break;
		}

		using (var cursor = CreateCursor())
		using (var elements = sortedSequence.GetEnumerator())
		{
			if (!elements.MoveNext())
			{
				yield break;
			}

			TKey firstKey = keySelector(elements.Current);
			while (CompareCurrentToKey(cursor, firstKey) < 0)
			{
				if (!cursor.MoveRight())
				{
					break;
				}
			}

			do
			{
				TKey key = keySelector(elements.Current);
				while (true)
				{
					int comp = CompareCurrentToKey(cursor, key);
					if (comp == 0)
					{
						break;
					}

					// In a descending walk a cursor key below the element key means the element
					// side is behind, so the element advances, not the cursor.
					if (comp < 0)
					{
						if (!elements.MoveNext())
						{
							yield break;
						}

						key = keySelector(elements.Current);
					}
					else if (!cursor.MoveLeftThenRight())
					{
						yield break;
					}
				}

				if (cursor.Current.Key4 == null)
				{
					continue;
				}

				yield return new ElementNodePair<TInner> { Node = cursor.Current, Element = elements.Current };
			}
			while (elements.MoveNext());
		}
	}

	/// <summary>
	/// Left-outer match: each element of the sequence is yielded exactly once in sorted order, with
	/// Node set when the tree holds its key and null otherwise.
	/// </summary>
	public IEnumerable<ElementNodePair<TElement>> MatchKeysOrdered<TElement>(IEnumerable<TElement> innerSequence, Function<TElement, TKey> innerKeySelector, bool ascending)
	{
		// If the inner sequence is unsorted we must sort it.
		if (!Sequence.IsOrderedSequence(innerSequence, innerKeySelector.Expression, ascending))
		{
			IComparer<TElement> comparerWithKeyProjection = ComparerExtensions.Project(KeyComparer, innerKeySelector.AsDelegate(), ascending);
			innerSequence = Sequence.OrderBy(innerSequence, comparerWithKeyProjection);
		}

		return ascending
			? MatchKeysOrderedAscending(innerSequence, innerKeySelector.AsDelegate())
			: MatchKeysOrderedDescending(innerSequence, innerKeySelector.AsDelegate());
	}

	/// <summary>
	/// With an empty tree every element comes back unpaired, still in the sorted order.
	/// </summary>
	private IEnumerable<ElementNodePair<TInner>> MatchKeysOrderedAscending<TInner>(IEnumerable<TInner> sortedSequence, Func<TInner, TKey> keySelector)
	{
		if (Root == null)
		{
			foreach (var anElement in sortedSequence)
			{
				yield return new ElementNodePair<TInner> { Element = anElement };
			}

			yield break;
		}

		using (var cursor = CreateCursor())
		using (var elements = sortedSequence.GetEnumerator())
		{
			if (!elements.MoveNext())
			{
				yield break;
			}

			TKey firstKey = keySelector(elements.Current);
			while (KeyComparer.Compare(cursor.Current.Key4, firstKey) > 0)
			{
				if (!cursor.MoveLeft())
				{
					break;
				}
			}

			// Set when the cursor runs off the end before reaching the current element's key. The
			// current element and all later ones are then yielded unpaired by the flush below.
			bool treeExhausted = false;
			do
			{
				TKey key = keySelector(elements.Current);
				// The cursor only moves forward until its key is at or above the element key; a
				// positive result after that means no node has this key.
				int comp = CompareCurrentToKey(cursor, key);
				if (comp < 0)
				{
					while (cursor.MoveNext())
					{
						comp = CompareCurrentToKey(cursor, key);
						if (comp >= 0)
						{
							break;
						}
					}

					// A negative comparison here means MoveNext failed before reaching the key.
					if (comp < 0)
					{
						treeExhausted = true;
						break;
					}
				}

				if (comp == 0)
				{
					// An element with a null key is yielded without a node even when the comparer
					// reports a match.
					yield return new ElementNodePair<TInner> { Element = elements.Current, Node = key != null ? cursor.Current : null };
				}
				else
				{
					yield return new ElementNodePair<TInner> { Element = elements.Current };
				}
			}
			while (elements.MoveNext());

			// False when the loop ended because the elements ran out, so there is nothing left to
			// flush.
			if (treeExhausted)
			{
				do
				{
					yield return new ElementNodePair<TInner> { Element = elements.Current };
				}
				while (elements.MoveNext());
			}
		}
	}

	/// <summary>
	/// Descending mirror of the ordered match: the cursor moves right to start, then steps backward
	/// while its key is above the element key.
	/// </summary>
	private IEnumerable<ElementNodePair<TInner>> MatchKeysOrderedDescending<TInner>(IEnumerable<TInner> sortedSequence, Func<TInner, TKey> keySelector)
	{
		if (Root == null)
		{
			foreach (var anElement in sortedSequence)
			{
				yield return new ElementNodePair<TInner> { Element = anElement };
			}

			yield break;
		}

		using (var cursor = CreateCursor())
		using (var elements = sortedSequence.GetEnumerator())
		{
			if (!elements.MoveNext())
			{
				yield break;
			}

			TKey firstKey = keySelector(elements.Current);
			while (CompareCurrentToKey(cursor, firstKey) < 0)
			{
				if (!cursor.MoveRight())
				{
					break;
				}
			}

			bool treeExhausted = false;
			do
			{
				TKey key = keySelector(elements.Current);
				int comp = CompareCurrentToKey(cursor, key);
				if (comp > 0)
				{
					while (cursor.MoveLeftThenRight())
					{
						comp = CompareCurrentToKey(cursor, key);
						if (comp <= 0)
						{
							break;
						}
					}

					// A positive comparison here means the backward walk ran out before reaching
					// the key.
					if (comp > 0)
					{
						treeExhausted = true;
						break;
					}
				}

				if (comp == 0)
				{
					yield return new ElementNodePair<TInner> { Element = elements.Current, Node = key != null ? cursor.Current : null };
				}
				else
				{
					yield return new ElementNodePair<TInner> { Element = elements.Current };
				}
			}
			while (elements.MoveNext());

			if (treeExhausted)
			{
				do
				{
					yield return new ElementNodePair<TInner> { Element = elements.Current };
				}
				while (elements.MoveNext());
			}
		}
	}

	/// <summary>
	/// Gives TreeTraversal the starting node for its PreOrder, InOrder and ReverseInOrder walks.
	/// </summary>
	TreeNode<TKey> TreeTraversal<TKey>.ITreeRoot.RootNode
	{
		get
		{
			return Root;
		}
	}

	protected RedBlackTree2(IComparer<TKey> keyComparer)
	{
		Argument.NotNull(keyComparer, "keyComparer");

		KeyComparer = keyComparer;
	}

	/// <summary>
	/// Removes the node with the given key when <paramref name="removeRootOnTrue"/> agrees.
	/// </summary>
	/// <returns>The removed node; otherwise null.</returns>
	public TreeNode<TKey> Remove(TKey key, Func<TreeNode<TKey>, bool> removeRootOnTrue)
	{
		if (Root == null)
		{
			return null;
		}

		// Sentinel whose Right is the root, so the root can be rotated or unlinked by the same
		// parent-link code as any other node; Root is read back from head.Right at the end. Its
		// key is never compared.
		TreeNode<TKey> head = new EntryNode<TKey, int>(default(TKey), 0) { Right = Root };

		TreeNode<TKey> n = head, p = null;
		TreeNode<TKey> foundNode = null;
		// True steps to the right child; it starts true so the first step goes from the sentinel
		// to the root.
		bool isAscentOfKey = true;
		// Null until a node with an equal key is met; after that it holds the predicate's verdict
		// on that node.
		bool? found = null;

		// Search and push a red down.
		while (n[isAscentOfKey] != null)
		{
			bool lastAscent = isAscentOfKey;
			TreeNode<TKey> g = p;
			p = n;
			n = n[isAscentOfKey];

			int comp = KeyComparer.Compare(n.Key4, key);

			if (comp == 0)
			{
				foundNode = n;
				found = removeRootOnTrue(foundNode);
			}

			isAscentOfKey = comp < 0;

			// Before moving down past a black node whose next child on the path is also black, one
			// of them is made red so the node finally unlinked is not a lone black.
			if (IsBlack(n) && IsBlack(n[isAscentOfKey]))
			{
				// The child of n away from the path is red: a single rotation toward the path
				// lifts it above n, and it becomes the new parent p.
				if (Guard(n[!isAscentOfKey]))
				{
					p = p[lastAscent] = n.RotateSingle(isAscentOfKey);
				}
				else if (IsBlack(n[isAscentOfKey]))
				{
					// s is the sibling of n. At the first step p is the sentinel and s is its
					// empty left link, so this block is skipped there.
					TreeNode<TKey> s = p[!lastAscent];
					if (s != null)
					{
						// Sibling with two black children: a colour flip makes n and s red and p
						// black, with no rotation.
						if (IsBlack(s.Left) && IsBlack(s.Right))
						{
							// Recolor the nodes.
							p.Color = NodeColor.Black;
							s.Color = NodeColor.Red;
							n.Color = NodeColor.Red;
						}
						else
						{
							// g is non-null here because p is the sentinel only at the first step,
							// where s is null. pp records which side of g holds p, so the rotated
							// subtree goes back into the same slot.
							bool pp = g.Right == p;

							// A red inner child of the sibling, the one facing n, needs a double
							// rotation; a red outer child needs a single one.
							if (Guard(s[lastAscent]))
							{
								g[pp] = p.RotateDouble(lastAscent);
							}
							else if (Guard(s[!lastAscent]))
							{
								g[pp] = p.RotateSingle(lastAscent);
							}

							// Fix colors
							TreeNode<TKey> sr = g[pp];
							sr.Color = NodeColor.Red;
							n.Color = NodeColor.Red;
							sr.Left.Color = NodeColor.Black;
							sr.Right.Color = NodeColor.Black;
						}
					}
				}
			}
		}

		// Deletion by value swap: the found node takes the content of n, then n is spliced out.
		// The loop stopped where n's child on the path is null, so n has at most one child, and
		// n[n.Left == null] picks that child or null. Example: when n is the found node itself, it
		// copies from itself and its parent is linked to n.Right.
		if (foundNode != null && found == true)
		{
			// Replace the item we want to delete with n (replace values, not nodes).
			foundNode.CopyFrom(n);
			p[p.Right == n] = n[n.Left == null];
		}

		// Rotations may have replaced the root, so it is read back from the sentinel and forced
		// black.
		Root = head.Right;
		if (Root != null)
		{
			Root.Color = NodeColor.Black;
		}

		// When the predicate refused or no key matched, nothing is removed and Count is unchanged,
		// but the recolourings and rotations made on the way down remain.
		if (found == true)
		{
			Count--;
			return foundNode;
		}

		return null;
	}

	/// <summary>
	/// Removes the node with the given key.
	/// </summary>
	/// <param name="key">The key to remove.</param>
	/// <returns>True if a node was removed; false otherwise.</returns>
	public bool ContainsValue(TKey key)
	{
		// The predicate accepts every match, so the node with this key is taken out of the tree
		// and the result reports whether one existed.
		return Remove(key, node => true) != null;
	}

	/// <summary>
	/// Removes all of the items from the tree.
	/// </summary>
	public void Clear()
	{
		// Only the root reference is dropped; no node is visited.
		Root = null;
		Count = 0;
	}

	/// <summary>
	/// Gets a value indicating whether the tree contains a specified key.
	/// </summary>
	/// <param name="key">The key to locate.</param>
	/// <returns>True if the key maps to a node in the tree; false otherwise.</returns>
	public bool ContainsKey(TKey key)
	{
		return FindNode(key) != null;
	}

	/// <summary>
	/// Gets whether a node is red.
	/// </summary>
	/// <param name="node">The node to evaluate.</param>
	/// <returns>True if the node is red; false otherwise.</returns>
	protected static bool Guard(TreeNode<TKey> node)
	{
		return node != null && node.Color == NodeColor.Red;
	}

	/// <summary>
	/// Gets whether a node is black.
	/// </summary>
	/// <param name="node">The node to evaluate.</param>
	/// <returns>True if the node is black or null; false if node is a non-null red node.</returns>
	protected static bool IsBlack(TreeNode<TKey> node)
	{
		return node == null || node.Color == NodeColor.Black;
	}

	/// <summary>
	/// Searches for a node within the tree with the given key.
	/// </summary>
	/// <param name="key">The key to locate.</param>
	/// <returns>The node whose key is the key provided. Otherwise null.</returns>
	public TreeNode<TKey> FindNode(TKey key)
	{
		if (Root == null)
		{
			return null;
		}

		// The search runs from the root with KeyComparer, and an empty tree returns null without
		// searching.
		return Root.FindNode(key, KeyComparer);
	}

	/// <summary>
	/// Enumerates the nodes whose keys are below the given key, in the given order.
	/// </summary>
	public IEnumerable<TreeNode<TKey>> EnumerateBelow(TKey key, bool inclusive, Func<TKey, bool> filter, Order order)
	{
		// The chosen iterators are lazy; an unknown order throws at call time, because this method
		// does not use yield.
		switch (order)
		{
			case Order.Unordered:
				return EnumerateBelowUnordered(key, inclusive, filter);
			case Order.Ascending:
				return EnumerateBelowAscending(key, inclusive, filter);
			case Order.Descending:
				return EnumerateBelowDescending(key, inclusive, filter);
			default:
				throw new ArgumentOutOfRangeException("order");
		}
	}

	/// <summary>
	/// Stack walk that prunes by key: a node below the key has its whole left subtree below the
	/// key, which is yielded without comparisons, while only its right subtree still needs checks.
	/// A node at or above the key can lead to results only through its left child. Example, key 20
	/// with root 30: 30 fails and its left child 10 is pushed; 10 passes, so 10 and its whole left
	/// subtree are yielded and its right child is pushed.
	/// </summary>
	private IEnumerable<TreeNode<TKey>> EnumerateBelowUnordered(TKey key, bool inclusive, Func<TKey, bool> filter)
	{
		if (Root == null)
		{
			yield break;
		}

		var st = new Stack<TreeNode<TKey>>();
		st.Push(Root);

		while (st.Count > 0)
		{
			TreeNode<TKey> n = st.Pop();
			int comp = KeyComparer.Compare(n.Key4, key);

			if (comp < 0)
			{
				if (filter == null || filter(n.Key4))
				{
					yield return n;
				}

				// Everything to the left of n is smaller than the key.
				if (n.Left != null)
				{
					// Separate filter-free loops avoid a delegate call per node.
					if (filter == null)
					{
						foreach (var nn in n.Left.PreOrder())
						{
							yield return nn;
						}
					}
					else
					{
						foreach (var nn in n.Left.PreOrder())
						{
							if (filter(nn.Key4))
							{
								yield return nn;
							}
						}
					}
				}

				if (n.Right != null)
				{
					st.Push(n.Right);
				}
			}
			else
			{
				if (comp == 0 && inclusive && (filter == null || filter(n.Key4)))
				{
					yield return n;
				}

				if (n.Left != null)
				{
					st.Push(n.Left);
				}
			}
		}
	}

	/// <summary>
	/// Starts at the smallest key and walks forward until a key passes the bound; the filter only
	/// suppresses yields and never stops the walk.
	/// </summary>
	private IEnumerable<TreeNode<TKey>> EnumerateBelowAscending(TKey key, bool inclusive, Func<TKey, bool> filter)
	{
		if (Root == null)
		{
			yield break;
		}

		using (var cursor = new TreeCursor<TKey>(Root))
		{
			cursor.MoveLeftAll();

			if (filter == null)
			{
				do
				{
					int comp = KeyComparer.Compare(cursor.Current.Key4, key);
					if (comp > 0 || comp == 0 && !inclusive)
					{
						break;
					}

					yield return cursor.Current;
				}
				while (cursor.MoveNext());
			}
			else
			{
				do
				{
					int comp = KeyComparer.Compare(cursor.Current.Key4, key);
					if (comp > 0 || comp == 0 && !inclusive)
					{
						break;
					}

					if (filter(cursor.Current.Key4))
					{
						yield return cursor.Current;
					}
				}
				while (cursor.MoveNext());
			}
		}
	}

	/// <summary>
	/// Descend stops at a node next to the key in order, so every node before it in a backward walk
	/// lies below the key and needs no comparison. Example, keys 10, 20, 30 with root 20 and key
	/// 25: the walk goes 20 then 30 and stops with a positive result, so 30 is skipped and the
	/// backward steps yield 20 and then 10.
	/// </summary>
	private IEnumerable<TreeNode<TKey>> EnumerateBelowDescending(TKey key, bool inclusive, Func<TKey, bool> filter)
	{
		if (Root == null)
		{
			yield break;
		}

		using (var cursor = new TreeCursor<TKey>(Root))
		{
			int comp = Descend(cursor, key);

			if (comp < 0 || comp == 0 && inclusive)
			{
				if (filter == null || filter(cursor.Current.Key4))
				{
					yield return cursor.Current;
				}
			}

			if (filter == null)
			{
				while (cursor.MoveLeftThenRight())
				{
					yield return cursor.Current;
				}
			}
			else
			{
				while (cursor.MoveLeftThenRight())
				{
					if (filter(cursor.Current.Key4))
					{
						yield return cursor.Current;
					}
				}
			}
		}
	}

	/// <summary>
	/// Enumerates the nodes whose keys are above the given key, in the given order.
	/// </summary>
	public IEnumerable<TreeNode<TKey>> EnumerateAbove(TKey key, bool inclusive, Func<TKey, bool> filter, Order order)
	{
		switch (order)
		{
			case Order.Unordered:
				return EnumerateAboveUnordered(key, inclusive, filter);
			case Order.Ascending:
				return EnumerateAboveAscending(key, inclusive, filter);
			case Order.Descending:
				return EnumerateAboveDescending(key, inclusive, filter);
			default:
				throw EnumValidator.InvalidValue<Order>(order);
		}
	}

	/// <summary>
	/// Mirror of the unordered below walk: for a node above the key, its whole right subtree
	/// qualifies and only its left child needs checks.
	/// </summary>
	private IEnumerable<TreeNode<TKey>> EnumerateAboveUnordered(TKey key, bool inclusive, Func<TKey, bool> filter)
	{
		if (Root == null)
		{
			yield break;
		}

		var st = new Stack<TreeNode<TKey>>();
		st.Push(Root);

		while (st.Count > 0)
		{
			TreeNode<TKey> n = st.Pop();
			int comp = KeyComparer.Compare(n.Key4, key);

			if (comp > 0)
			{
				if (filter == null || filter(n.Key4))
				{
					yield return n;
				}

				// Everything to the right of n is larger than the key.
				if (n.Right != null)
				{
					if (filter == null)
					{
						foreach (var nn in n.Right.PreOrder())
						{
							yield return nn;
						}
					}
					else
					{
						foreach (var nn in n.Right.PreOrder())
						{
							if (filter(nn.Key4))
							{
								yield return nn;
							}
						}
					}
				}

				if (n.Left != null)
				{
					st.Push(n.Left);
				}
			}
			else
			{
				if (comp == 0 && inclusive && (filter == null || filter(n.Key4)))
				{
					yield return n;
				}

				if (n.Right != null)
				{
					st.Push(n.Right);
				}
			}
		}
	}

	/// <summary>
	/// Mirror of the descending below walk: every node after the stopping node in key order is
	/// above the key.
	/// </summary>
	private IEnumerable<TreeNode<TKey>> EnumerateAboveAscending(TKey key, bool inclusive, Func<TKey, bool> filter)
	{
		if (Root == null)
		{
			yield break;
		}

		using (var cursor = new TreeCursor<TKey>(Root))
		{
			int comp = Descend(cursor, key);

			if (comp > 0 || comp == 0 && inclusive)
			{
				if (filter == null || filter(cursor.Current.Key4))
				{
					yield return cursor.Current;
				}
			}

			if (filter == null)
			{
				while (cursor.MoveNext())
				{
					yield return cursor.Current;
				}
			}
			else
			{
				while (cursor.MoveNext())
				{
					if (filter(cursor.Current.Key4))
					{
						yield return cursor.Current;
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts at the largest key and walks backward until a key falls below the bound.
	/// </summary>
	private IEnumerable<TreeNode<TKey>> EnumerateAboveDescending(TKey key, bool inclusive, Func<TKey, bool> filter)
	{
		if (Root == null)
		{
			yield break;
		}

		using (var cursor = new TreeCursor<TKey>(Root))
		{
			cursor.MoveRightAll();

			if (filter == null)
			{
				do
				{
					int comp = KeyComparer.Compare(cursor.Current.Key4, key);
					if (comp < 0 || comp == 0 && !inclusive)
					{
						break;
					}

					yield return cursor.Current;
				}
				while (cursor.MoveLeftThenRight());
			}
			else
			{
				do
				{
					int comp = KeyComparer.Compare(cursor.Current.Key4, key);
					if (comp < 0 || comp == 0 && !inclusive)
					{
						break;
					}

					if (filter(cursor.Current.Key4))
					{
						yield return cursor.Current;
					}
				}
				while (cursor.MoveLeftThenRight());
			}
		}
	}

	/// <summary>
	/// Walks the cursor down from the root towards the given key.
	/// </summary>
	/// <returns>The comparison of the node where the walk stopped with the key.</returns>
	private int Descend(TreeCursor<TKey> cursor, TKey key)
	{
		// Follows the search path for the key and returns the comparison at the last node reached:
		// zero on an exact hit, otherwise the nearest node on the path lacking a child in the
		// needed direction. Example, keys 10, 20, 30 with root 20 and key 15: 20 is above, so it
		// moves left to 10; 10 is below with no right child, so it returns a negative value with
		// the cursor on 10.
		while (true)
		{
			int comp = KeyComparer.Compare(cursor.Current.Key4, key);
			if (comp < 0)
			{
				if (!cursor.MoveRight())
				{
					return comp;
				}
			}
			else if (comp == 0 || !cursor.MoveLeft())
			{
				return comp;
			}
		}
	}

	public IEnumerable<TreeNode<TKey>> EnumerateAll()
	{
		// Unordered means a pre-order walk from the root.
		return EnumerateOrdered(Order.Unordered);
	}

	/// <summary>
	/// Enumerates the nodes of this tree in the given order.
	/// </summary>
	/// <param name="order">The order to enumerate the tree.</param>
	/// <returns>The tree's items.</returns>
	public IEnumerable<TreeNode<TKey>> EnumerateOrdered(Order order)
	{
		// An unknown order throws at call time, before any enumeration.
		switch (order)
		{
			case Order.Unordered:
				return TreeTraversal<TKey>.PreOrder(this);
			case Order.Ascending:
				return TreeTraversal<TKey>.InOrder(this);
			case Order.Descending:
				return TreeTraversal<TKey>.ReverseInOrder(this);
			default:
				throw new ArgumentOutOfRangeException("order");
		}
	}

	/// <summary>
	/// Overriden.
	/// </summary>
	/// <returns>The tree in string format.</returns>
	public override string ToString()
	{
		// An empty tree gives an empty string; otherwise the root dumps the tree through
		// TreeDumpWriter into a StringWriter, and the writer is disposed before the text is read.
		if (Root == null)
		{
			return string.Empty;
		}

		var builder = new StringWriter();
		using (var writer = new TreeDumpWriter(builder))
		{
			Root.Dump(writer, null);
		}

		return builder.ToString();
	}

	/// <summary>
	/// Yields a pair only for keys present in both trees, in the requested direction.
	/// </summary>
	public IEnumerable<NodePair> JoinOuter(RedBlackTree2<TKey> otherTree, bool ascending)
	{
		return !ascending
			? IntersectDescending(otherTree)
			: IntersectAscending(otherTree);
	}

	/// <summary>
	/// Cursor-based intersection: instead of stepping one node at a time, the lagging cursor seeks
	/// the ceiling of the other's key, which can skip whole runs of non-matching nodes.
	/// </summary>
	private IEnumerable<NodePair> IntersectAscending(RedBlackTree2<TKey> otherTree)
	{
		if (Root == null || otherTree.Root == null)
		{
			yield break;
		}

		using (var thiz = CreateCursor())
		using (var that = otherTree.CreateCursor())
		{
			// thiz goes to its smallest key, and that moves left from its root while its key is
			// above thiz's key, so both start near the low end.
			thiz.MoveLeftAll();
			while (KeyComparer.Compare(thiz.Current.Key4, that.Current.Key4) < 0)
			{
				if (!that.MoveLeft())
				{
					break;
				}
			}

			while (true)
			{
				int comparison = CompareCurrent(thiz, that);
				if (comparison > 0)
				{
					// A failed ceiling seek means no node at or above the key remains, so no
					// further match is possible.
					if (that.SeekCeiling(thiz.current.Key4))
					{
						continue;
					}

					yield break;
				}

				if (comparison < 0)
				{
					if (thiz.SeekCeiling(that.current.Key4))
					{
						continue;
					}

					yield break;
				}

				if (thiz.Current.Key4 != null)
				{
					yield return new NodePair { First = thiz.Current, Second = that.Current };
				}

				// After a match thiz steps forward and that seeks the ceiling of the new key;
				// failure on either side ends the intersection.
				if (!(thiz.MoveNext() && that.SeekCeiling(thiz.current.Key4)))
				{
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Descending mirror: both cursors start at the high end, and the lagging side seeks the floor
	/// of the other's key.
	/// </summary>
	private IEnumerable<NodePair> IntersectDescending(RedBlackTree2<TKey> otherTree)
	{
		if (Root == null || otherTree.Root == null)
		{
			yield break;
		}

		using (var thiz = CreateCursor())
		using (var that = otherTree.CreateCursor())
		{
			thiz.MoveRightAll();
			while (KeyComparer.Compare(thiz.Current.Key4, that.Current.Key4) > 0)
			{
				if (!that.MoveRight())
				{
					break;
				}
			}

			while (true)
			{
				int comparison = CompareCurrent(thiz, that);
				if (comparison > 0)
				{
					if (thiz.SeekFloor(that.current.Key4))
					{
						continue;
					}

					yield break;
				}

				if (comparison < 0)
				{
					if (that.SeekFloor(thiz.current.Key4))
					{
						continue;
					}

					yield break;
				}

				if (thiz.Current.Key4 != null)
				{
					yield return new NodePair { First = thiz.Current, Second = that.Current };
				}

				if (!(thiz.MoveLeftThenRight() && that.SeekFloor(thiz.current.Key4)))
				{
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Left-outer join: each node of this tree is yielded once, paired with the other tree's node
	/// when its key is equal.
	/// </summary>
	public IEnumerable<NodePair> JoinInner(RedBlackTree2<TKey> otherTree, bool ascending)
	{
		return !ascending
			? LeftJoinDescending(otherTree)
			: LeftJoinAscending(otherTree);
	}

	/// <summary>
	/// Cursor form of the left-outer merge; the other tree is advanced by ceiling seeks, while this
	/// tree steps one node at a time so every node is yielded.
	/// </summary>
	private IEnumerable<NodePair> LeftJoinAscending(RedBlackTree2<TKey> otherTree)
	{
		if (Root == null)
		{
			yield break;
		}

		if (otherTree.Root == null)
		{
			foreach (var node in EnumerateOrdered(Order.Ascending))
			{
				yield return new NodePair { First = node };
			}

			yield break;
		}

		using (var thiz = CreateCursor())
		using (var that = otherTree.CreateCursor())
		{
			thiz.MoveLeftAll();
			while (KeyComparer.Compare(thiz.Current.Key4, that.Current.Key4) < 0)
			{
				if (!that.MoveLeft())
				{
					break;
				}
			}

			while (true)
			{
				int comparison = CompareCurrent(thiz, that);
				if (comparison > 0)
				{
					if (that.SeekCeiling(thiz.current.Key4))
					{
						continue;
					}

					// The other tree has no node at or above thiz's current key; the break leaves
					// that node unyielded for the flush below.
					break;
				}

				if (comparison < 0)
				{
					yield return new NodePair { First = thiz.Current };

					if (thiz.MoveNext())
					{
						continue;
					}

					yield break;
				}

				yield return new NodePair { First = thiz.Current, Second = thiz.Current.Key4 != null ? that.Current : null };

				if (!thiz.MoveNext())
				{
					yield break;
				}

				// thiz has already moved onto an unyielded node, which the flush emits when the
				// seek fails.
				if (!that.SeekCeiling(thiz.current.Key4))
				{
					break;
				}
			}

			do
			{
				yield return new NodePair { First = thiz.Current };
			}
			while (thiz.MoveNext());
		}
	}

	/// <summary>
	/// Descending mirror of the cursor left-outer join, using backward steps and floor seeks.
	/// </summary>
	private IEnumerable<NodePair> LeftJoinDescending(RedBlackTree2<TKey> otherTree)
	{
		if (Root == null)
		{
			yield break;
		}

		if (otherTree.Root == null)
		{
			foreach (var node in EnumerateOrdered(Order.Descending))
			{
				yield return new NodePair { First = node };
			}

			yield break;
		}

		using (var thiz = CreateCursor())
		using (var that = otherTree.CreateCursor())
		{
			thiz.MoveRightAll();
			while (KeyComparer.Compare(thiz.Current.Key4, that.Current.Key4) > 0)
			{
				if (!that.MoveRight())
				{
					break;
				}
			}

			while (true)
			{
				int comparison = CompareCurrent(thiz, that);
				if (comparison > 0)
				{
					yield return new NodePair { First = thiz.Current };

					if (thiz.MoveLeftThenRight())
					{
						continue;
					}

					yield break;
				}

				if (comparison < 0)
				{
					if (that.SeekFloor(thiz.current.Key4))
					{
						continue;
					}

					break;
				}

				yield return new NodePair { First = thiz.Current, Second = thiz.Current.Key4 != null ? that.Current : null };

				if (!thiz.MoveLeftThenRight())
				{
					yield break;
				}

				if (!that.SeekFloor(thiz.current.Key4))
				{
					break;
				}
			}

			do
			{
				yield return new NodePair { First = thiz.Current };
			}
			while (thiz.MoveLeftThenRight());
		}
	}

	/// <summary>
	/// Unlike the cursors built directly in the range, below and above walks, this one is given
	/// KeyComparer; the joins and matches that call SeekCeiling and SeekFloor use cursors from
	/// here.
	/// </summary>
	public TreeCursor<TKey> CreateCursor()
	{
		return new TreeCursor<TKey>(Root, KeyComparer);
	}

	/// <summary>
	/// Enumerates the nodes whose keys lie between two bounds.
	/// </summary>
	private abstract class RangeEnumerable : IEnumerable<TreeNode<TKey>>
	{
		/// <summary>
		/// One shared empty enumerator, returned whenever the bounds or an empty tree rule out any
		/// node.
		/// </summary>
		private static readonly IEnumerator<TreeNode<TKey>> Empty = EmptyEnumerator<TreeNode<TKey>>.Instance;

		protected readonly RedBlackTree2<TKey> Tree;
		protected readonly TKey Lower;
		protected readonly bool LowerInclusive;
		protected readonly TKey Upper;
		protected readonly bool UpperInclusive;
		protected readonly Func<TKey, bool> Filter;

		protected RangeEnumerable(RedBlackTree2<TKey> tree, TKey lower, bool lowerInclusive, TKey upper, bool upperInclusive, Func<TKey, bool> filter)
		{
			Tree = tree;
			Filter = filter;
			Lower = lower;
			Upper = upper;
			LowerInclusive = lowerInclusive;
			UpperInclusive = upperInclusive;
		}

		protected abstract IEnumerator<TreeNode<TKey>> CreateEnumerator();

		/// <summary>
		/// Checks run on every call, so each enumeration sees the tree as it is at that moment.
		/// Lower above Upper yields nothing. Equal bounds yield at most one node, and only when
		/// both ends are inclusive. Example: bounds 5 and 5, both inclusive, return the node found
		/// for 5; with either end exclusive nothing is returned.
		/// </summary>
		public IEnumerator<TreeNode<TKey>> GetEnumerator()
		{
			if (Tree.Root == null)
			{
				return Empty;
			}

			int comparison = Tree.KeyComparer.Compare(Lower, Upper);
			if (comparison > 0)
			{
				return Empty;
			}

			if (comparison < 0)
			{
				return CreateEnumerator();
			}

			if (!LowerInclusive || !UpperInclusive)
			{
				return Empty;
			}

			TreeNode<TKey> node = Tree.FindNode(Lower);
			if (node == null)
			{
				return Empty;
			}

			return new SingleEnumerator<TreeNode<TKey>>(node);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	private class UnorderedRangeEnumerable : RangeEnumerable
	{
		public UnorderedRangeEnumerable(RedBlackTree2<TKey> tree, TKey lower, bool lowerInclusive, TKey upper, bool upperInclusive, Func<TKey, bool> filter)
			: base(tree, lower, lowerInclusive, upper, upperInclusive, filter)
		{
		}

		/// <summary>
		/// A yield-based body, so the walk runs lazily. st holds nodes that may lie at or below
		/// Lower. temp holds nodes already known to be above Lower, which then need only the Upper
		/// check.
		/// </summary>
		protected override IEnumerator<TreeNode<TKey>> CreateEnumerator()
		{
			var st = new Stack<TreeNode<TKey>>();
			Stack<TreeNode<TKey>> temp = null;
			st.Push(Tree.Root);
			// Compare(key, Upper) < upperLimit means at most Upper when inclusive and strictly
			// below when exclusive. Example: a key equal to Upper gives 0, and 0 < 1 passes only
			// in the inclusive case.
			int upperLimit = UpperInclusive ? 1 : 0;

			while (st.Count > 0)
			{
				TreeNode<TKey> n = st.Pop();
				int comp = Tree.KeyComparer.Compare(n.Key4, Lower);

				// At or below Lower the left subtree is entirely out of range, so only the right
				// child is pushed.
				if (comp <= 0)
				{
					if (comp == 0 && LowerInclusive && (Filter == null || Filter(n.Key4)))
					{
						yield return n;
					}

					if (n.Right != null)
					{
						st.Push(n.Right);
					}

					continue;
				}

				// n is above Lower, but its left subtree can still hold keys at or below Lower, so
				// it goes back onto st.
				if (Tree.KeyComparer.Compare(n.Key4, Upper) < upperLimit && (Filter == null || Filter(n.Key4)))
				{
					yield return n;
				}

				if (n.Left != null)
				{
					st.Push(n.Left);
				}

				if (n.Right == null)
				{
					continue;
				}

				// temp is created once and drained fully each time, so it is empty whenever it is
				// reused.
				if (temp == null)
				{
					temp = new Stack<TreeNode<TKey>>();
				}

				// Everything to the right of n is above the lower bound.
				temp.Push(n.Right);

				while (temp.Count > 0)
				{
					TreeNode<TKey> m = temp.Pop();
					comp = Tree.KeyComparer.Compare(m.Key4, Upper);

					// At or above Upper the right subtree is out of range; only the left child can
					// still qualify.
					if (comp >= 0)
					{
						if (comp == 0 && UpperInclusive && (Filter == null || Filter(m.Key4)))
						{
							yield return m;
						}

						if (m.Left != null)
						{
							temp.Push(m.Left);
						}

						continue;
					}

					if (Filter == null || Filter(m.Key4))
					{
						yield return m;
					}

					// Everything to the left of m lies within the range.
					if (m.Left != null)
					{
						// A leaf is yielded directly rather than through a PreOrder enumerator.
						if (m.Left.Left == null && m.Left.Right == null)
						{
							if (Filter == null || Filter(m.Left.Key4))
							{
								yield return m.Left;
							}
						}
						else if (Filter == null)
						{
							foreach (var nn in m.Left.PreOrder())
							{
								yield return nn;
							}
						}
						else
						{
							foreach (var nn in m.Left.PreOrder())
							{
								if (Filter(nn.Key4))
								{
									yield return nn;
								}
							}
						}
					}

					if (m.Right != null)
					{
						temp.Push(m.Right);
					}
				}
			}
		}
	}

	private class AscendingRangeEnumerable : RangeEnumerable
	{
		public AscendingRangeEnumerable(RedBlackTree2<TKey> tree, TKey lower, bool lowerInclusive, TKey upper, bool upperInclusive, Func<TKey, bool> filter)
			: base(tree, lower, lowerInclusive, upper, upperInclusive, filter)
		{
		}

		/// <summary>
		/// After Descend to Lower, one forward step is enough to reach the first node in range: the
		/// successor of a node below Lower, or of an equal node with an exclusive bound, is above
		/// Lower. Example, keys 10, 20, 30 with Lower 15: the walk stops on 10 with a negative
		/// result, and MoveNext moves to 20.
		/// </summary>
		protected override IEnumerator<TreeNode<TKey>> CreateEnumerator()
		{
			using (var cursor = new TreeCursor<TKey>(Tree.Root))
			{
				int comp = Tree.Descend(cursor, Lower);

				if (comp < 0 || comp == 0 && !LowerInclusive)
				{
					if (!cursor.MoveNext())
					{
						yield break;
					}
				}

				if (Filter == null)
				{
					do
					{
						comp = Tree.KeyComparer.Compare(cursor.Current.Key4, Upper);
						if (comp > 0 || comp == 0 && !UpperInclusive)
						{
							break;
						}

						yield return cursor.Current;
					}
					while (cursor.MoveNext());
				}
				else
				{
					do
					{
						comp = Tree.KeyComparer.Compare(cursor.Current.Key4, Upper);
						if (comp > 0 || comp == 0 && !UpperInclusive)
						{
							break;
						}

						if (Filter(cursor.Current.Key4))
						{
							yield return cursor.Current;
						}
					}
					while (cursor.MoveNext());
				}
			}
		}
	}

	private class DescendingRangeEnumerable : RangeEnumerable
	{
		public DescendingRangeEnumerable(RedBlackTree2<TKey> tree, TKey lower, bool lowerInclusive, TKey upper, bool upperInclusive, Func<TKey, bool> filter)
			: base(tree, lower, lowerInclusive, upper, upperInclusive, filter)
		{
		}

		/// <summary>
		/// Mirror of the ascending walk: it descends to Upper, takes one backward step when the
		/// stopping node is out of range, then walks backward until a key falls below Lower.
		/// </summary>
		protected override IEnumerator<TreeNode<TKey>> CreateEnumerator()
		{
			using (var cursor = new TreeCursor<TKey>(Tree.Root))
			{
				int comp = Tree.Descend(cursor, Upper);

				if (comp > 0 || comp == 0 && !UpperInclusive)
				{
					if (!cursor.MoveLeftThenRight())
					{
						yield break;
					}
				}

				if (Filter == null)
				{
					do
					{
						comp = Tree.KeyComparer.Compare(cursor.Current.Key4, Lower);
						if (comp < 0 || comp == 0 && !LowerInclusive)
						{
							break;
						}

						yield return cursor.Current;
					}
					while (cursor.MoveLeftThenRight());
				}
				else
				{
					do
					{
						comp = Tree.KeyComparer.Compare(cursor.Current.Key4, Lower);
						if (comp < 0 || comp == 0 && !LowerInclusive)
						{
							break;
						}

						if (Filter(cursor.Current.Key4))
						{
							yield return cursor.Current;
						}
					}
					while (cursor.MoveLeftThenRight());
				}
			}
		}
	}

	/// <summary>
	/// A pair of nodes matched from two trees.
	/// </summary>
	public struct NodePair
	{
		/// <summary>
		/// Node from the tree the join was called on; null only in the empty-tree case of the
		/// cursor intersection, which yields nothing.
		/// </summary>
		public TreeNode<TKey> First;
		/// <summary>
		/// Node with the equal key from the other tree, or null when the left-outer joins find no
		/// partner or the key is null.
		/// </summary>
		public TreeNode<TKey> Second;

		public bool Equals(NodePair obj)
		{
			// Nodes are compared with object.Equals, so two pairs are equal only if each side's
			// nodes are equal by that node type's own Equals.
			return object.Equals(obj.First, First) && object.Equals(obj.Second, Second);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is NodePair))
			{
				return false;
			}

			return Equals((NodePair)obj);
		}

		public override int GetHashCode()
		{
			// A null member counts as 0; multiplying by 397 before the xor keeps swapped pairs
			// from usually hashing alike.
			return ((First != null ? First.GetHashCode() : 0) * 397) ^ (Second != null ? Second.GetHashCode() : 0);
		}
	}

	/// <summary>
	/// A node matched with an element of a sequence.
	/// </summary>
	public struct ElementNodePair<TElement>
	{
		/// <summary>
		/// Null when the ordered matches found no node for the element's key, or the key was null.
		/// </summary>
		public TreeNode<TKey> Node;
		public TElement Element;

		public bool Equals(ElementNodePair<TElement> obj)
		{
			return object.Equals(obj.Node, Node) && object.Equals(obj.Element, Element);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is ElementNodePair<TElement>))
			{
				return false;
			}

			return Equals((ElementNodePair<TElement>)obj);
		}

		public override int GetHashCode()
		{
			// Same 397-multiply and xor scheme as NodePair, with null members hashing as 0.
			return ((Node != null ? Node.GetHashCode() : 0) * 397) ^ (Element == null ? 0 : Element.GetHashCode());
		}
	}

	/// <summary>
	/// A node together with a sequence of elements.
	/// </summary>
	public struct ElementSource<TElement>
	{
		public TreeNode<TKey> Node;
		public IEnumerable<TElement> Elements;
	}
}
