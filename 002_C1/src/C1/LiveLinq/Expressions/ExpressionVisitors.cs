/*
 * Two visitor bases over System.Linq.Expressions trees. ExpressionVisitor<TResult> sends a node to
 * a typed method chosen by its node kind and never descends by itself, so a subclass that needs
 * the children calls Visit on them. ExpressionVisitorBase rewrites instead: its Visit is entered
 * for every node. Calling the base Visit hands the node to an inner walker that rebuilds it from
 * its children, and each child comes back through the overridden Visit.
 */
using System.Linq.Expressions;

namespace C1.LiveLinq.Expressions
{
	/// <summary>
	/// A visitor that computes a value of type TResult for an expression: each kind of node goes
	/// to its Visit method, and every kind a subclass does not handle to DefaultVisit.
	/// </summary>
	internal abstract class ExpressionVisitor<TResult>
	{
		protected abstract TResult DefaultVisit(Expression node);

		public virtual TResult Visit(Expression node)
		{
			// A null node still yields a result, through DefaultVisit with null.
			if (node == null)
				return DefaultVisit(null);
			switch (node.NodeType)
			{
				case ExpressionType.Parameter:
					return VisitParameter((ParameterExpression)node);
				case ExpressionType.New:
					return VisitNew((NewExpression)node);
				case ExpressionType.MemberInit:
					return VisitMemberInit((MemberInitExpression)node);
				case ExpressionType.MemberAccess:
					return VisitMember((MemberExpression)node);
				case ExpressionType.Call:
					return VisitMethodCall((MethodCallExpression)node);
				case ExpressionType.Constant:
					return VisitConstant((ConstantExpression)node);
				case ExpressionType.Lambda:
					return VisitLambda((LambdaExpression)node);
				case ExpressionType.Conditional:
					return VisitConditional((ConditionalExpression)node);
				// The remaining kinds are told apart by class: every arithmetic, comparison or
				// logical node goes to VisitBinary, every unary one such as Convert or Not to
				// VisitUnary, and anything else, such as TypeIs or Invoke, to DefaultVisit.
				default:
					if (node is BinaryExpression)
						return VisitBinary((BinaryExpression)node);
					if (node is System.Linq.Expressions.UnaryExpression)
						return VisitUnary((System.Linq.Expressions.UnaryExpression)node);
					return DefaultVisit(node);
			}
		}

		/// <summary>
		/// Each typed method falls back to DefaultVisit, so a subclass overrides only the kinds it
		/// handles.
		/// </summary>
		protected virtual TResult VisitParameter(ParameterExpression node)
		{
			return DefaultVisit(node);
		}

		protected virtual TResult VisitNew(NewExpression node)
		{
			return DefaultVisit(node);
		}

		protected virtual TResult VisitMemberInit(MemberInitExpression node)
		{
			return DefaultVisit(node);
		}

		protected virtual TResult VisitMember(MemberExpression node)
		{
			return DefaultVisit(node);
		}

		protected virtual TResult VisitMethodCall(MethodCallExpression node)
		{
			return DefaultVisit(node);
		}

		protected virtual TResult VisitConstant(ConstantExpression node)
		{
			return DefaultVisit(node);
		}

		protected virtual TResult VisitLambda(LambdaExpression node)
		{
			return DefaultVisit(node);
		}

		protected virtual TResult VisitConditional(ConditionalExpression node)
		{
			return DefaultVisit(node);
		}

		protected virtual TResult VisitBinary(BinaryExpression node)
		{
			return DefaultVisit(node);
		}

		protected virtual TResult VisitUnary(System.Linq.Expressions.UnaryExpression node)
		{
			return DefaultVisit(node);
		}
	}
}

/// <summary>
/// A rewriting visitor: Visit is called for every node, first for the root; the base
/// implementation rebuilds the node from its visited children.
/// </summary>
internal abstract class ExpressionVisitorBase
{
	private readonly Walker _walker;

	protected ExpressionVisitorBase()
	{
		_walker = new Walker(this);
	}

	/// <summary>
	/// Rewrites an expression.
	/// </summary>
	public Expression Apply(Expression expression)
	{
		return Visit(expression);
	}

	protected virtual Expression Visit(Expression expression)
	{
		// The walker rebuilds the node from its children, each visited again through this method;
		// an override that returns without calling this leaves the node's subtree unvisited.
		return _walker.VisitChildren(expression);
	}

	private sealed class Walker : ExpressionVisitor
	{
		private readonly ExpressionVisitorBase _owner;

		public Walker(ExpressionVisitorBase owner)
		{
			_owner = owner;
		}

		public override Expression Visit(Expression node)
		{
			// Child visits made by the library walker go back to the owner's overridable Visit,
			// which lets a subclass see every node.
			return node == null ? null : _owner.Visit(node);
		}

		internal Expression VisitChildren(Expression node)
		{
			// This is kept apart from Visit: a child visit here would be sent straight back to the
			// owner, so the owner's default Visit would loop without end.
			return node == null ? null : base.Visit(node);
		}
	}
}
