/*
 * Decides whether two expression trees have the same shape, node by node, and gives hashes that
 * agree with that test, so that trees such as key selectors can serve as keys of a dictionary or
 * set. Equal walks both trees in step, carrying two scope lists that hold the lambda parameters
 * currently bound on each side. A lambda pushes its parameters for the length of its body and pops
 * them afterwards, and parameter nodes are matched by their position in these lists. Hash reads
 * only the top levels and leaves out what the options let differ, such as parameter names or
 * operand order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace C1.LiveLinq.Expressions
{
	/// <summary>
	/// Compares expression trees by structure: two key selectors written separately but alike are
	/// equal. With ParametersByIndex, parameters match by their position in the lambda rather than
	/// by name; with IgnoreOrder, the operands of commutative operators may be swapped.
	/// </summary>
	internal sealed class ExpressionEqualityComparer : IEqualityComparer<Expression>
	{
		private readonly ExpressionComparisonOptions _options;

		public ExpressionEqualityComparer(ExpressionComparisonOptions options)
		{
			_options = options;
		}

		public bool Equals(Expression x, Expression y)
		{
			// Each comparison starts with empty scopes, so parameters of lambdas met in earlier
			// comparisons never leak into it.
			return Equal(x, y, new List<ParameterExpression>(), new List<ParameterExpression>());
		}

		public int GetHashCode(Expression obj)
		{
			// Only three levels below the root are hashed; trees that differ only deeper share a
			// hash and are told apart by Equal.
			return Hash(obj, 3);
		}

		private bool ByIndex
		{
			get { return (_options & ExpressionComparisonOptions.ParametersByIndex) != 0; }
		}

		private bool Equal(Expression x, Expression y, List<ParameterExpression> xScope, List<ParameterExpression> yScope)
		{
			// This also covers two nulls, such as the missing targets of two static member reads.
			if (ReferenceEquals(x, y))
				return true;
			// The casts of y below rely on this check: a node of the same kind as x is taken to be
			// of the same class.
			if (x == null || y == null || x.NodeType != y.NodeType || x.Type != y.Type)
				return false;

			switch (x)
			{
				case LambdaExpression lx:
				{
					var ly = (LambdaExpression)y;
					if (lx.Parameters.Count != ly.Parameters.Count)
						return false;
					// The scope lengths are saved so that exactly this lambda's parameters are
					// removed after its body, keeping both scopes in step with the nesting.
					int xCount = xScope.Count, yCount = yScope.Count;
					xScope.AddRange(lx.Parameters);
					yScope.AddRange(ly.Parameters);
					bool result = lx.Parameters.Select(p => p.Type).SequenceEqual(ly.Parameters.Select(p => p.Type))
						&& Equal(lx.Body, ly.Body, xScope, yScope);
					// Removal runs whether or not the bodies matched, because the caller's scopes
					// are reused for the sibling nodes.
					xScope.RemoveRange(xCount, xScope.Count - xCount);
					yScope.RemoveRange(yCount, yScope.Count - yCount);
					return result;
				}
				case ParameterExpression px:
				{
					var py = (ParameterExpression)y;
					// LastIndexOf finds the innermost binding, so a nested lambda that reuses a
					// parameter shadows the outer one; for x => x.A and y => y.A both parameters
					// sit at 0, so they are equal under ParametersByIndex but not otherwise, as
					// the names x and y differ.
					int xi = xScope.LastIndexOf(px), yi = yScope.LastIndexOf(py);
					if (xi >= 0 || yi >= 0)
						return ByIndex ? xi == yi : xi == yi && px.Name == py.Name;
					// Neither parameter is bound by a lambda inside the trees, so free parameters
					// can only match by name.
					return px.Name == py.Name;
				}
				case ConstantExpression cx:
					// Values are compared with object.Equals, so two boxed 5s are equal, and so
					// are two nulls.
					return Equals(cx.Value, ((ConstantExpression)y).Value);
				case MemberExpression mx:
				{
					var my = (MemberExpression)y;
					return mx.Member == my.Member && Equal(mx.Expression, my.Expression, xScope, yScope);
				}
				case MethodCallExpression callx:
				{
					var cally = (MethodCallExpression)y;
					return callx.Method == cally.Method && Equal(callx.Object, cally.Object, xScope, yScope)
						&& AllEqual(callx.Arguments, cally.Arguments, xScope, yScope);
				}
				case System.Linq.Expressions.UnaryExpression ux:
				{
					var uy = (System.Linq.Expressions.UnaryExpression)y;
					return ux.Method == uy.Method && Equal(ux.Operand, uy.Operand, xScope, yScope);
				}
				case BinaryExpression bx:
				{
					var by = (BinaryExpression)y;
					if (bx.Method != by.Method)
						return false;
					if (Equal(bx.Left, by.Left, xScope, yScope) && Equal(bx.Right, by.Right, xScope, yScope))
						return true;
					// The swapped comparison is tried only after the ordered one fails, so under
					// IgnoreOrder a + b matches b + a, while a - b never matches b - a because
					// Subtract is not commutative.
					return (_options & ExpressionComparisonOptions.IgnoreOrder) != 0 && IsCommutative(bx.NodeType)
						&& Equal(bx.Left, by.Right, xScope, yScope) && Equal(bx.Right, by.Left, xScope, yScope);
				}
				case NewExpression nx:
				{
					var ny = (NewExpression)y;
					return nx.Constructor == ny.Constructor && AllEqual(nx.Arguments, ny.Arguments, xScope, yScope);
				}
				case ConditionalExpression qx:
				{
					var qy = (ConditionalExpression)y;
					return Equal(qx.Test, qy.Test, xScope, yScope) && Equal(qx.IfTrue, qy.IfTrue, xScope, yScope)
						&& Equal(qx.IfFalse, qy.IfFalse, xScope, yScope);
				}
				case TypeBinaryExpression tx:
				{
					var ty = (TypeBinaryExpression)y;
					return tx.TypeOperand == ty.TypeOperand && Equal(tx.Expression, ty.Expression, xScope, yScope);
				}
				case InvocationExpression ix:
				{
					var iy = (InvocationExpression)y;
					return Equal(ix.Expression, iy.Expression, xScope, yScope) && AllEqual(ix.Arguments, iy.Arguments, xScope, yScope);
				}
				case NewArrayExpression ax:
					return AllEqual(ax.Expressions, ((NewArrayExpression)y).Expressions, xScope, yScope);
				default:
					// Kinds without a case here, such as member initializers, fall back to
					// comparing their printed text.
					return x.ToString() == y.ToString();
			}
		}

		private bool AllEqual(ReadOnlyCollection<Expression> xs, ReadOnlyCollection<Expression> ys, List<ParameterExpression> xScope, List<ParameterExpression> yScope)
		{
			// Argument lists match only pairwise in order, even under IgnoreOrder.
			if (xs.Count != ys.Count)
				return false;
			for (int i = 0; i < xs.Count; i++)
			{
				if (!Equal(xs[i], ys[i], xScope, yScope))
					return false;
			}
			return true;
		}

		private static bool IsCommutative(ExpressionType type)
		{
			switch (type)
			{
				case ExpressionType.Add:
				case ExpressionType.Multiply:
				case ExpressionType.And:
				case ExpressionType.AndAlso:
				case ExpressionType.Or:
				case ExpressionType.OrElse:
				// Equal and NotEqual count as commutative, so x == 1 matches 1 == x when order is
				// ignored.
				case ExpressionType.Equal:
				case ExpressionType.NotEqual:
				case ExpressionType.ExclusiveOr:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// A hash of the shape near the root: node kinds, types and members, never parameter
		/// names, so that equal expressions hash alike under every option.
		/// </summary>
		private static int Hash(Expression node, int depth)
		{
			// A missing node, such as the target of a static member read, hashes to 0.
			if (node == null)
				return 0;
			int hash = ((int)node.NodeType * 397) ^ node.Type.GetHashCode();
			if (depth == 0)
				return hash;
			switch (node)
			{
				case LambdaExpression lambda:
					return hash ^ (Hash(lambda.Body, depth - 1) * 31);
				case MemberExpression member:
					return hash ^ member.Member.GetHashCode() ^ (Hash(member.Expression, depth - 1) * 31);
				case MethodCallExpression call:
					// Neither the target nor the arguments are hashed, so calls of one method are
					// told apart only by Equal.
					return hash ^ call.Method.GetHashCode();
				case System.Linq.Expressions.UnaryExpression unary:
					return hash ^ (Hash(unary.Operand, depth - 1) * 31);
				case BinaryExpression binary:
					// Commutative operands may come in either order, so they are combined without
					// regard to order.
					return hash ^ Hash(binary.Left, depth - 1) ^ Hash(binary.Right, depth - 1);
				default:
					return hash;
			}
		}
	}
}
