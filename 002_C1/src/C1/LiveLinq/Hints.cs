using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Xml;

namespace C1.LiveLinq
{
	/// <summary>
	/// Indexing hints in query expressions: calls such as IndexedField or IndexedAttribute that
	/// mark a key as indexed. Strip replaces them by the plain member access they stand for and
	/// tells what index they ask for, as a ConversionResult: Converted for a mandatory index,
	/// Partial for an optional one, Skipped for "use an existing index only", Unchanged when the
	/// expression has no hint.
	/// </summary>
	internal static class Hints
	{
		public static ConversionResult Indexers(IndexingHintAction action)
		{
			switch (action)
			{
				case IndexingHintAction.Mandatory:
					return ConversionResult.Converted;
				case IndexingHintAction.Optional:
					return ConversionResult.Partial;
				default:
					return ConversionResult.Skipped;
			}
		}

		public static bool RequiresIndex(ConversionResult hints)
		{
			return hints == ConversionResult.Converted;
		}

		public static bool AllowsAutoIndex(ConversionResult hints)
		{
			return hints == ConversionResult.Converted || hints == ConversionResult.Partial;
		}

		/// <summary>
		/// Replaces every hint call in the expression by what it stands for; the result is the
		/// strongest hint found.
		/// </summary>
		public static ConversionResult Strip(ref Expression expression)
		{
			var stripper = new HintStripper();
			expression = stripper.Visit(expression);
			return stripper.Result;
		}

		public static ConversionResult ExtractHint(ref Expression expression)
		{
			return Strip(ref expression);
		}

		public static bool AllowsCreation(ConversionResult hints)
		{
			return AllowsAutoIndex(hints);
		}

		public static bool IsRequired(ConversionResult hints)
		{
			return RequiresIndex(hints);
		}

		/// <summary>
		/// Whether the expression still holds a hint call, one that could not be applied.
		/// </summary>
		public static bool HasError(Expression expression)
		{
			var finder = new HintFinder();
			finder.Visit(expression);
			return finder.Found;
		}

		/// <summary>
		/// The error for a required index that the query cannot use.
		/// </summary>
		public static QueryOptimizationException GetException(Expression innerExpression, LambdaExpression predicate)
		{
			return new QueryOptimizationException(StringExtensions.InvariantFormat(EMOptimization.IndexRequired, innerExpression));
		}

		private sealed class HintFinder : ExpressionVisitor
		{
			public bool Found;

			protected override Expression VisitMethodCall(MethodCallExpression node)
			{
				if (GetConverter(node.Method) != null)
					Found = true;
				return base.VisitMethodCall(node);
			}
		}

		public static Exception IndexRequiredError(LambdaExpression keySelector, Exception inner)
		{
			return new InvalidOperationException(StringExtensions.InvariantFormat(EMOptimization.IndexRequired, keySelector), inner);
		}

		/// <summary>
		/// Hint methods only mark a query; called directly they fail.
		/// </summary>
		public static Exception NotSupportedInLinqMode(MethodBase method)
		{
			return new NotSupportedException(StringExtensions.InvariantFormat(EMOptimization.HintNotSupportedInLinqMode, method.Name));
		}

		public static Exception Fault(MethodBase method)
		{
			return NotSupportedInLinqMode(method);
		}

		/// <summary>
		/// The converter of a hint call, or null for any other expression.
		/// </summary>
		internal static IExpressionConverter FindConverter(Expression expression)
		{
			var call = expression as MethodCallExpression;
			return call == null ? null : GetConverter(call.Method);
		}

		internal static HintConverter GetConverter(MethodInfo method)
		{
			var type = method.DeclaringType;
			if (type == null)
				return null;
			var attribute = (HintConverterAttribute)Attribute.GetCustomAttribute(type, typeof(HintConverterAttribute));
			if (attribute == null || !HasHintResult(method))
				return null;
			return (HintConverter)Activator.CreateInstance(attribute.ConverterType, true);
		}

		private static bool HasHintResult(MethodInfo method)
		{
			return method.ReturnType == typeof(XHint) || method.Name.StartsWith("Indexed", StringComparison.Ordinal);
		}

		private sealed class HintStripper : ExpressionVisitor
		{
			public ConversionResult Result = ConversionResult.Unchanged;

			protected override Expression VisitMethodCall(MethodCallExpression node)
			{
				var visited = base.VisitMethodCall(node);
				var call = visited as MethodCallExpression;
				if (call == null)
					return visited;
				var converter = GetConverter(call.Method);
				if (converter == null)
					return visited;
				Expression converted = converter.FixVariableSetting(call);
				var result = converter.Convert(ref converted);
				if (Result == ConversionResult.Unchanged || result == ConversionResult.Converted)
					Result = result;
				return converted;
			}
		}
	}

	/// <summary>
	/// Rewrites the hint calls of one class of hint methods.
	/// </summary>
	internal abstract class HintConverter : IExpressionConverter
	{
		public abstract ConversionResult Convert(ref Expression expression);

		public Expression Visit(Expression expression)
		{
			Hints.Strip(ref expression);
			return expression;
		}

		/// <summary>
		/// The call in its full form, with every optional argument given.
		/// </summary>
		public Expression FixVariableSetting(Expression expression)
		{
			return FixVariableSettingCore(expression);
		}

		protected virtual Expression FixVariableSettingCore(Expression expression)
		{
			return expression;
		}

		/// <summary>
		/// Calls the full form of a hint method with the call's arguments and the default hint
		/// action for a missing last argument.
		/// </summary>
		protected static Expression FixVariableSettingWorker(MethodCallExpression call, MethodInfo fullMethod)
		{
			if (fullMethod.IsGenericMethodDefinition)
				fullMethod = fullMethod.MakeGenericMethod(call.Method.GetGenericArguments());
			var arguments = call.Arguments.ToList();
			if (arguments.Count < fullMethod.GetParameters().Length)
				arguments.Add(Expression.Constant(IndexingHintAction.Mandatory));
			return Expression.Call(fullMethod, arguments);
		}
	}

	/// <summary>
	/// Names the hint converter of a class of hint methods.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	internal class HintConverterAttribute : Attribute
	{
		public HintConverterAttribute(Type converterType)
		{
			ConverterType = converterType;
		}

		public Type ConverterType { get; private set; }
	}

	/// <summary>
	/// A hint converter whose hint calls may also be rewritten to their full form.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	internal sealed class RewriterHintConverterAttribute : HintConverterAttribute
	{
		public RewriterHintConverterAttribute(Type converterType)
			: base(converterType)
		{
		}
	}

	/// <summary>
	/// Rewrites the XML hints (IndexedAttribute, IndexedElement) to the attribute or element
	/// access they stand for.
	/// </summary>
	internal sealed class XmlHintConverter : HintConverter
	{
		public override ConversionResult Convert(ref Expression expression)
		{
			var call = (MethodCallExpression)expression;
			var arguments = call.Arguments;
			var action = IndexingHintAction.Mandatory;
			var last = arguments[arguments.Count - 1];
			if (last.Type == typeof(IndexingHintAction))
			{
				action = last.Eval<IndexingHintAction>();
				arguments = new System.Collections.ObjectModel.ReadOnlyCollection<Expression>(arguments.Take(arguments.Count - 1).ToList());
			}

			var target = arguments[0];
			if (arguments.Count == 1)
				expression = target;
			else if (call.Method.Name == "IndexedAttribute")
				expression = Expression.Call(target, typeof(XElement).GetMethod("Attribute", new[] { typeof(XName) }), arguments[1]);
			else
				expression = Expression.Call(target, typeof(XContainer).GetMethod("Element", new[] { typeof(XName) }), arguments[1]);
			return Hints.Indexers(action);
		}
	}
}
