/*
 * Walks a binary tree reachable from an ITreeRoot without recursion, keeping pending nodes on an
 * explicit stack and yielding them lazily as the caller enumerates. A null RootNode yields
 * nothing, and a root with no children is yielded directly without allocating a stack.
 */
using System.Collections.Generic;

static class TreeTraversal<TKey>
{
	#region Traversal Implementation

	public static IEnumerable<TreeNode<TKey>> PreOrder(ITreeRoot source)
	{
		if (source.RootNode == null)
			yield break;

		if (source.RootNode.Left == null && source.RootNode.Right == null)
		{
			yield return source.RootNode;
		}
		else
		{
			Stack<TreeNode<TKey>> trace = new Stack<TreeNode<TKey>>();
			trace.Push(source.RootNode);

			while (trace.Count > 0)
			{
				TreeNode<TKey> node = trace.Pop();
				yield return node;

				// Right is pushed before left so the left child is popped first, giving node, left
				// subtree, right subtree order.
				if (node.Right != null)
					trace.Push(node.Right);
				if (node.Left != null)
					trace.Push(node.Left);
			}
		}
	}

	public static IEnumerable<TreeNode<TKey>> InOrder(ITreeRoot source)
	{
		if (source.RootNode == null)
			yield break;

		if (source.RootNode.Left == null && source.RootNode.Right == null)
		{
			yield return source.RootNode;
		}
		else
		{
			// as in-order
			Stack<TreeNode<TKey>> trace = new Stack<TreeNode<TKey>>();
			// Pushing the whole left spine puts the smallest key on top; for root 5 with children
			// 3 and 8 this yields 3, 5, 8.
			for (TreeNode<TKey> start = source.RootNode; start != null; start = start.Left)
				trace.Push(start);

			while (trace.Count > 0)
			{
				TreeNode<TKey> node = trace.Pop();
				yield return node;

				// Go into left subtree of the right child
				node = node.Right;
				while (node != null)
				{
					trace.Push(node);
					node = node.Left;
				}
			}
		}
	}

	public static IEnumerable<TreeNode<TKey>> ReverseInOrder(ITreeRoot source)
	{
		if (source.RootNode == null)
			yield break;

		if (source.RootNode.Left == null && source.RootNode.Right == null)
		{
			yield return source.RootNode;
		}
		else
		{
			Stack<TreeNode<TKey>> trace = new Stack<TreeNode<TKey>>();
			// Mirror of InOrder: the right spine is pushed first, so keys come out in descending
			// order.
			for (TreeNode<TKey> start = source.RootNode; start != null; start = start.Right)
				trace.Push(start);

			while (trace.Count > 0)
			{
				TreeNode<TKey> node = trace.Pop();
				yield return node;

				// Go into right subtree of the left child
				node = node.Left;
				while (node != null)
				{
					trace.Push(node);
					node = node.Right;
				}
			}
		}
	}

	/// <summary>
	/// TreeNode implements this by returning itself, so any node can serve as a traversal root.
	/// </summary>
	internal interface ITreeRoot
	{
		TreeNode<TKey> RootNode { get; }
	}

	#endregion
}
