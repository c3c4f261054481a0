/*
 * Analyzes a view's selector lambda into columns, then uses that analysis to answer property,
 * filter and binding questions about the view's items. A PathVisitor walks the selector once. A
 * body that is a bare member path becomes a join key; anonymous-type constructors and member
 * initializers are split into one column per member, collected in a ColumnMap. ViewBase keeps that
 * map and either consults it or forwards to the join source at the key's position. FunctionView is
 * the single-source case: its constructor runs the analysis, and its rows are refreshed through
 * ReplaceItem, which tries an in-place property update before computing a new item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using ParameterExpression = System.Linq.Expressions.ParameterExpression;

namespace C1.LiveLinq
{
	/// <summary>
	/// Base for views whose items of type T come from a selector: subclasses supply the item
	/// expression, the source for each parameter position, ComputeItem and IsEnabled, and fill
	/// columnMap during construction; until then IsInitialized is false and most queries return
	/// empty results.
	/// </summary>
	[DebuggerDisplay("{Function}")]
	internal abstract class ViewBase<T> : IPropertyProvider, IFilterCheck
	{
		/// <summary>
		/// Records which selector parameter (0 for the first, 1 for the second) and which member
		/// path the whole selector body reduces to, as in x =&gt; x.A.B.
		/// </summary>
		internal class JoinKey
		{
			internal readonly int Position;

			internal readonly PropertyPath Path;

			// Position and Path under the names that ViewImpl reads them by.
			internal int SourceOrdinal { get { return Position; } }

			internal PropertyPath Remainder { get { return Path; } }

			public JoinKey(int position, PropertyPath path)
			{
				Position = position;
				Path = path;
			}
		}

		/// <summary>
		/// Maps each column's key name to its node; a non-null Key means the selector was a single
		/// path and the map holds no columns to consult.
		/// </summary>
		internal class ColumnMap : Dictionary<string, ExpressionNode>
		{
			private JoinKey key;

			public JoinKey Key
			{
				get
				{
					return key;
				}
				set
				{
					key = value;
				}
			}

			public bool IsJoin
			{
				get
				{
					return Key != null;
				}
			}

			public void AddColumn(ExpressionNode column)
			{
				// Depth is the map size before insertion, so columns are numbered 0, 1, 2 in add
				// order; re-adding a name replaces the entry without growing the map.
				column.Depth = base.Count;
				this[column.KeyPath.Name] = column;
			}

			/// <summary>
			/// Returns the first column whose key path is a prefix of the given path, so a column
			/// keyed A answers for A.B.C; with several candidates the dictionary's enumeration
			/// order decides.
			/// </summary>
			internal bool TryFindColumn(PropertyPath path, out ExpressionNode column)
			{
				using (Dictionary<string, ExpressionNode>.ValueCollection.Enumerator enumerator = base.Values.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ExpressionNode current = enumerator.Current;
						if (path.StartsWith(current.KeyPath))
						{
							column = current;
							return true;
						}
					}
				}
				column = null;
				return false;
			}

			internal ExpressionNode FindColumn(PropertyPath path)
			{
				TryFindColumn(path, out ExpressionNode column);
				return column;
			}
		}

		/// <summary>
		/// Each Visit returns true only when the visited subexpression was fully turned into
		/// columns; memberPath is the stack of members from the outer constructor or initializer
		/// down to the node being visited.
		/// </summary>
		internal abstract class PathVisitor<TLeft, TRight> : ExpressionVisitor<bool>
		{
			private readonly LinkedList<MemberInfo> memberPath = new LinkedList<MemberInfo>();

			private ParameterExpression firstParameter;

			private ParameterExpression secondParameter;

			private ColumnMap columns;

			private IMemberBindingProvider leftParameterSet;

			private IMemberBindingProvider rightParameterSet;

			/// <summary>
			/// Lambdas are compared structurally with parameters matched by position, so the same
			/// source expression written with different parameter names finds the same recorded
			/// path.
			/// </summary>
			private readonly Dictionary<LambdaExpression, PropertyPath> knownPaths = new Dictionary<LambdaExpression, PropertyPath>(new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex));

			public IMemberBindingProvider LeftParameterSet
			{
				get
				{
					return leftParameterSet;
				}
				set
				{
					leftParameterSet = value;
				}
			}

			public IMemberBindingProvider RightParameterSet
			{
				get
				{
					return rightParameterSet;
				}
				set
				{
					rightParameterSet = value;
				}
			}

			/// <summary>
			/// Returns null when the body can be neither parsed as a key nor fully split into
			/// columns; the finally block clears per-call state so the visitor can be reused, while
			/// knownPaths carries over between calls.
			/// </summary>
			public ColumnMap Analyze(LambdaExpression lambda)
			{
				firstParameter = lambda.Parameters[0];
				secondParameter = ((lambda.Parameters.Count == 2) ? lambda.Parameters[1] : null);
				columns = new ColumnMap();
				try
				{
					// The key form is tried first, so a plain path selector never produces
					// columns.
					bool matched = TryParseKey(lambda);
					if (!matched)
					{
						Expression body = ExpressionExtensions.StripConversion(lambda.Body);
						matched = Visit(body);
					}
					return matched ? columns : null;
				}
				finally
				{
					columns = null;
					memberPath.Clear();
				}
			}

			protected abstract ExpressionNode CreateNode(LambdaExpression selector, LambdaExpression source, PropertyPath path);

			protected abstract LambdaExpression GetSelector(int index);

			/// <summary>
			/// Only the first path seen for an equivalent source lambda is kept; later columns with
			/// the same source reuse it through CreateColumn.
			/// </summary>
			private void AddColumn(ExpressionNode column)
			{
				columns.AddColumn(column);
				if (column.Path != null)
				{
					LambdaExpression lambda = Expressions.Lambda.RemoveResultConversion(column.Lambda);
					if (!knownPaths.TryGetValue(lambda, out var existing))
					{
						knownPaths.Add(lambda, column.Path);
					}
				}
			}

			protected ExpressionNode CreateColumn(LambdaExpression selector, LambdaExpression source)
			{
				knownPaths.TryGetValue(Expressions.Lambda.RemoveResultConversion(source), out PropertyPath path);
				return CreateNode(selector, source, path);
			}

			protected static LambdaExpression AdjustReturnType(LambdaExpression selector, LambdaExpression source)
			{
				return C1.LiveLinq.Expressions.Lambda.MakeReturnType(source, selector.Body.Type);
			}

			/// <summary>
			/// A parameter other than the first gives position 1; parsing fails, and column
			/// analysis follows, when the body is not a pure member path.
			/// </summary>
			private bool TryParseKey(LambdaExpression lambda)
			{
				PropertyPath path = PropertyPath.ParseExpression(lambda.Body, true, out ParameterExpression parameter);
				if (path == null)
				{
					return false;
				}
				int position = (parameter != firstParameter) ? 1 : 0;
				columns.Key = new JoinKey(position, path);
				return true;
			}

			/// <summary>
			/// Any node without a more specific visit becomes a leaf column: the selector reads the
			/// current member path from the result, and the source evaluates the node over the
			/// original parameters. At top level memberPath is empty, so such a body fails the
			/// analysis.
			/// </summary>
			protected override bool DefaultVisit(Expression node)
			{
				LambdaExpression selector = BuildMemberLambda();
				if (selector == null)
				{
					return false;
				}
				LambdaExpression source = ((secondParameter != null) ? Expressions.Lambda.Function(node, firstParameter, secondParameter) : Expressions.Lambda.Function(node, firstParameter));
				AddColumn(CreateColumn(selector, source));
				return true;
			}

			private static PropertyDescriptorCollection GetTypeProperties(Type type)
			{
				return (type == typeof(T)) ? TypeInfo.GetProperties<T>() : TypeInfo.GetProperties(type);
			}

			/// <summary>
			/// A reference to a parameter that does not belong to the analyzed lambda cannot be
			/// mapped; otherwise the source is the identity, or the first or second selector when
			/// the lambda has two parameters.
			/// </summary>
			protected override bool VisitParameter(ParameterExpression node)
			{
				if (node != firstParameter && node != secondParameter)
				{
					return false;
				}
				LambdaExpression selector = BuildMemberLambda();
				if (selector == null)
				{
					return false;
				}
				LambdaExpression source = ((secondParameter != null) ? ((node != firstParameter) ? SelectorLambdas<TLeft, TRight>.SecondLambda : SelectorLambdas<TLeft, TRight>.FirstLambda) : IdentitySelector<TLeft>.IdentityExpression);
				AddColumn(CreateColumn(selector, source));
				return true;
			}

			/// <summary>
			/// Example: members [Outer.Inner, Inner.Value] give x =&gt; x.Inner.Value, with x typed
			/// as Outer; a Convert is inserted whenever the running expression's type is not
			/// assignable to the next member's declaring type.
			/// </summary>
			private LambdaExpression BuildMemberLambda()
			{
				if (memberPath.Count == 0)
				{
					return null;
				}
				ParameterExpression parameter = Expression.Parameter(memberPath.First.Value.DeclaringType, "x");
				Expression body = parameter;
				foreach (MemberInfo member in memberPath)
				{
					if (!member.DeclaringType.IsAssignableFrom(body.Type))
					{
						body = Expression.Convert(body, member.DeclaringType);
					}
					body = Expression.MakeMemberAccess(body, ReflectionExtensions.Normalize(member));
				}
				return Expression.Lambda(body, parameter);
			}

			/// <summary>
			/// Members is null for ordinary constructor calls, which cannot be mapped; for
			/// anonymous types each argument is visited under its member, and finally pops the
			/// member even when the visit fails or throws.
			/// </summary>
			protected override bool VisitNew(NewExpression node)
			{
				if (node.Members == null)
				{
					return false;
				}
				for (int i = 0; i < node.Members.Count; i++)
				{
					memberPath.AddLast(node.Members[i]);
					try
					{
						Expression argument = ExpressionExtensions.StripConversion(node.Arguments[i]);
						if (Visit(argument))
						{
							continue;
						}
						return false;
					}
					finally
					{
						memberPath.RemoveLast();
					}
				}
				return true;
			}

			protected override bool VisitMemberInit(MemberInitExpression node)
			{
				bool matched = VisitBindings(node.Bindings, node.NewExpression.Type);
				// The | operator evaluates both sides, so the base visit always runs, and the
				// result is true if either side returned true.
				return matched | base.VisitMemberInit(node);
			}

			/// <summary>
			/// A list binding fails the whole analysis; nested member bindings recurse with the
			/// member's value type; assignments are visited under their member, just as constructor
			/// arguments are.
			/// </summary>
			private bool VisitBindings(IEnumerable<MemberBinding> bindings, Type type)
			{
				GetTypeProperties(type);
				foreach (MemberBinding item in bindings)
				{
					if (item.BindingType == MemberBindingType.ListBinding)
					{
						return false;
					}
					if (item.BindingType == MemberBindingType.MemberBinding)
					{
						MemberMemberBinding memberBinding = item as MemberMemberBinding;
						if (!VisitBindings(memberBinding.Bindings, ReflectionExtensions.GetValueType(memberBinding.Member)))
						{
							return false;
						}
						continue;
					}
					MemberAssignment assignment = item as MemberAssignment;
					memberPath.AddLast(assignment.Member);
					try
					{
						if (!Visit(ExpressionExtensions.StripConversion(assignment.Expression)))
						{
							return false;
						}
					}
					finally
					{
						memberPath.RemoveLast();
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Deduplicates positioned items by source position and path, so several bindings that land
		/// on the same source path share one item and one parent handle.
		/// </summary>
		private class JoinIndex : Dictionary<JoinIndex.IndexKey, PositionedItem>
		{
			public struct IndexKey
			{
				public PropertyPath Path;

				public int Position;

				public bool Equals(IndexKey other)
				{
					if (object.Equals(other.Path, Path))
					{
						return other.Position == Position;
					}
					return false;
				}

				public override bool Equals(object obj)
				{
					if (obj == null)
					{
						return false;
					}
					if (obj.GetType() != typeof(IndexKey))
					{
						return false;
					}
					return Equals((IndexKey)obj);
				}

				public override int GetHashCode()
				{
					return (((Path != null) ? Path.GetHashCode() : 0) * 397) ^ Position;
				}
			}

			public bool TryGet(int position, PropertyPath path, out PositionedItem item)
			{
				IndexKey key = new IndexKey
				{
					Position = position,
					Path = path
				};
				return TryGetValue(key, out item);
			}

			public void AddItem(int position, PropertyPath path, PositionedItem item)
			{
				IndexKey key = new IndexKey
				{
					Position = position,
					Path = path
				};
				Add(key, item);
			}
		}

		/// <summary>
		/// Decides, for a source parameter position, whether bindings resolved there stay active.
		/// </summary>
		protected delegate bool RowPredicate(int index);

		/// <summary>
		/// Items of anonymous types are never updated in place; ApplyRowValues returns false for
		/// them.
		/// </summary>
		private readonly bool isAnonymous = ReflectionExtensions.IsAnonymous(typeof(T));

		internal ColumnMap columnMap;

		private C1.LiveLinq.LiveViews.ViewImpl<T> view;

		/// <summary>
		/// While nonzero, ReplaceItem suppresses its early Added notification unless the row has
		/// pins.
		/// </summary>
		internal int suspendDepth;

		internal IEnumerable<ExpressionNode> GetColumns()
		{
			return columnMap.Values;
		}

		public ExpressionBase FindColumn(string name)
		{
			return columnMap.Values.Where((ExpressionNode column) => column.KeyPath.Name == name).FirstOrDefault();
		}

		/// <summary>
		/// Join form: the key path is prefixed, so key A.B and path C ask the source about A.B.C.
		/// Column form: a null path describes the whole row; otherwise the first column whose key
		/// is a prefix of the path is returned.
		/// </summary>
		public ExpressionBase GetInfo(PropertyPath path)
		{
			if (columnMap == null)
			{
				return null;
			}
			if (columnMap.IsJoin)
			{
				IPropertyProvider source = GetJoinSource(columnMap.Key.Position);
				if (source == null)
				{
					return null;
				}
				PropertyPath keyPath = columnMap.Key.Path;
				if (path != null)
				{
					keyPath = keyPath.AppendPath(path);
				}
				return source.GetInfo(keyPath);
			}
			if (path == null)
			{
				return new ExpressionRow(ItemExpression);
			}
			return columnMap.FindColumn(path);
		}

		public LambdaExpression ItemExpression => GetExpression();

		protected abstract LambdaExpression GetExpression();

		protected abstract IPropertyProvider GetJoinSource(int index);

		/// <summary>
		/// OnViewAssigned runs only when the reference actually changes.
		/// </summary>
		public C1.LiveLinq.LiveViews.ViewImpl<T> View
		{
			get
			{
				return view;
			}
			set
			{
				if (view != value)
				{
					view = value;
					OnViewAssigned();
				}
			}
		}

		public abstract T ComputeItem(Row<T> row);

		protected virtual void OnViewAssigned()
		{
		}

		public bool IsInitialized => columnMap != null;

		public bool IsJoined => columnMap.IsJoin;

		public abstract bool IsEnabled { get; }

		internal JoinKey JoinKeyValue => columnMap.Key;

		/// <summary>
		/// Writes each column's recomputed value into the existing item through its property
		/// descriptor and sets changed when any value differs. It returns false when the item
		/// cannot be updated in place, or when a differing value targets a read-only terminal
		/// property, so that the caller builds a new item instead.
		/// </summary>
		protected bool ApplyRowValues(Row<T> row, int index, out bool changed)
		{
			changed = false;
			T item = row.Item;
			if (typeof(T).IsValueType || isAnonymous || columnMap == null || item == null)
			{
				return false;
			}
			using (Dictionary<string, ExpressionNode>.ValueCollection.Enumerator enumerator = columnMap.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ExpressionNode current = enumerator.Current;
					object value = current.GetRowValue(row);
					object oldValue = current.KeyPath.ToDescriptor().GetValue(item);
					if (!Equals(value, oldValue))
					{
						if (current.KeyPath.IsTerminalReadOnly)
						{
							return false;
						}
						changed = true;
						current.KeyPath.ToDescriptor().SetValue(item, value);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// ItemReplacements is raised for the duration and lowered in finally, so it stays balanced
		/// on exceptions. If the in-place update succeeds, Added is raised again when something
		/// changed or the view is enabled. Otherwise a new item is computed; a disabled view whose
		/// row already contains it returns false without replacing it.
		/// </summary>
		protected bool ReplaceItem(Row<T> row, bool enabled, int index, bool notify)
		{
			row.ItemReplacements++;
			try
			{
				if (row.HasPins || ((enabled & notify) && suspendDepth == 0))
				{
					View.OnChanged(row, ChangeKind.Added, index);
				}
				if (columnMap != null && !IsJoined && ApplyRowValues(row, index, out var changed))
				{
					if (changed | enabled)
					{
						View.OnChanged(row, ChangeKind.Added, index);
					}
					return true;
				}
				T item = ComputeItem(row);
				if (!enabled && row.Contains(item))
				{
					return false;
				}
				T oldItem = row.Item;
				row.Item = item;
				View.OnReplaced(row, oldItem, index);
				return true;
			}
			finally
			{
				row.ItemReplacements--;
			}
		}

		/// <summary>
		/// Runs after bindings have been given parents. A binding keeps updates only if its parent
		/// is updatable, or, when it has no parent, if it is orphaned and its descriptor is
		/// writable.
		/// </summary>
		protected void ReleaseRows(PropertyBinding[] bindings)
		{
			for (int i = 0; i < bindings.Length; i++)
			{
				PropertyBinding binding = bindings[i];
				if (!((binding.Parent == null) ? (binding.IsOrphan && !binding.Descriptor.IsReadOnly) : binding.Parent.IsUpdatable))
				{
					binding.DisableUpdate();
				}
			}
		}

		/// <summary>
		/// Maps this view's bindings to bindings on its source and returns the new parent bindings;
		/// the result is empty before analysis.
		/// </summary>
		protected PropertyBinding[] ProcessRows(PropertyBinding[] bindings, RowPredicate predicate)
		{
			if (columnMap == null)
			{
				return EmptyArray<PropertyBinding>.Instance;
			}
			if (columnMap.IsJoin)
			{
				return ProcessJoinRows(bindings, predicate);
			}
			return ProcessColumnRows(bindings, predicate);
		}

		/// <summary>
		/// It is sufficient to expand sources; transformation functions may introduce
		/// additional parameter expressions, but we should never encounter them. 
		/// </summary>
		private PropertyBinding[] ProcessJoinRows(PropertyBinding[] bindings, RowPredicate predicate)
		{
			ParameterExpression parameterExpression = ExpressionExtensions.Expand(ItemExpression.Body, (Expression e) => e.NodeType != ExpressionType.Lambda).OfType<ParameterExpression>().Single();
			// The position of the single parameter used by the body is the source position passed
			// to the predicate; a rejected position yields no parents.
			int index = ItemExpression.Parameters.IndexOf(parameterExpression);
			if (!predicate.Invoke(index))
			{
				return EmptyArray<PropertyBinding>.Instance;
			}
			PropertyBinding[] array = new PropertyBinding[bindings.Length];
			for (int i = 0; i < bindings.Length; i++)
			{
				PropertyBinding binding = bindings[i];
				// Each parent binding is the child's accessor prefixed with the key path, e.g. key
				// Customer and accessor Name give Customer.Name.
				binding.Parent = (array[i] = new PropertyBinding(binding.Accessor.PrependPath(columnMap.Key.Path)));
			}
			return array;
		}

		/// <summary>
		/// length is the matched key's segment count; CreateItem uses it as the offset to skip.
		/// </summary>
		private ExpressionNode FindColumnFor(PropertyPath path, out int length)
		{
			foreach (ExpressionNode item in GetColumns())
			{
				PropertyPath keyPath = item.KeyPath;
				if (path.StartsWith(keyPath))
				{
					length = keyPath.Length;
					return item;
				}
			}
			length = 0;
			return null;
		}

		/// <summary>
		/// Resolves each binding to its owning column and to a positioned source item; bindings
		/// with equal source position and path share one item. Only handles of items the predicate
		/// marked are returned.
		/// </summary>
		private PropertyBinding[] ProcessColumnRows(IEnumerable<PropertyBinding> bindings, RowPredicate predicate)
		{
			JoinIndex index = new JoinIndex();
			using (IEnumerator<PropertyBinding> enumerator = bindings.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PropertyBinding binding = enumerator.Current;
					int offset;
					ExpressionNode column = FindColumnFor(binding.Accessor, out offset);
					binding.Owner = column;
					if (binding.Owner == null)
					{
						// No column owns the binding, but some column lies beneath its accessor,
						// so the binding is marked detached rather than simply skipped.
						if (GetColumns().Any((ExpressionNode c) => c.KeyPath.StartsWith(binding.Accessor)))
						{
							binding.MarkDetached();
						}
						continue;
					}
					PositionedItem item = CreateItem(binding, offset);
					if (item != null)
					{
						// The mark is set on the fresh item before lookup; when an equal item
						// already exists, that item and its own mark are kept.
						item.IsMarked = predicate(item.Position);
						if (index.TryGet(binding.Owner.SortOrder, item.Payload, out var existing))
						{
							item = existing;
						}
						else
						{
							index.AddItem(binding.Owner.SortOrder, item.Payload, item);
						}
						binding.Parent = item.Handle;
					}
					// Bindings without a source item, or whose item's position was rejected,
					// cannot write through.
					if (item == null || !item.IsMarked)
					{
						binding.DisableUpdate();
					}
				}
			}
			return index.Values.Where((PositionedItem i) => i.IsMarked).Select((PositionedItem i) => i.Handle).ToArray();
		}

		/// <summary>
		/// Example: a column keyed Total with Path Order.Amount and accessor Total.Value yields
		/// Order.Amount.Value. A matching column without a path yields the accessor minus its key
		/// segments; an accessor that is exactly the key yields null.
		/// </summary>
		private static PositionedItem CreateItem(PropertyBinding binding, int offset)
		{
			if (binding.Owner == null)
			{
				return null;
			}
			PropertyPath path = null;
			if (binding.Owner.Path != null)
			{
				path = binding.Owner.Path;
				PropertyPath rest = binding.Accessor.SkipSegments(binding.Owner.KeyPath.Length);
				if (rest.Length > 0)
				{
					path = path.AppendPath(rest);
				}
			}
			else if (binding.Owner.Matches() && binding.Accessor.Length != offset)
			{
				path = binding.Accessor.SkipSegments(offset);
			}
			if (path == null)
			{
				return null;
			}
			return new PositionedItem(path, binding.Owner.SortOrder);
		}

		/// <summary>
		/// Join form forwards the prefixed path. Otherwise, a path at or above a column returns
		/// that column's verdict at once, and a path below a column asks that column's source about
		/// the remainder.
		/// </summary>
		public bool Accepts(PropertyPath path)
		{
			if (columnMap == null)
			{
				return false;
			}
			if (columnMap.IsJoin)
			{
				IFilterCheck source = GetJoinSource(columnMap.Key.Position);
				return source != null && source.Accepts(columnMap.Key.Path.AppendPath(path));
			}
			foreach (ExpressionNode item in GetColumns())
			{
				PropertyPath keyPath = item.KeyPath;
				if (keyPath.StartsWith(path))
				{
					return IsColumnSatisfied(item);
				}
				if (path.StartsWith(keyPath))
				{
					PropertyPath rest = path.SkipSegments(item.KeyPath.Length);
					IFilterCheck joinView = GetJoinView(item);
					if (joinView != null && joinView.Accepts(rest))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Join form accepts only its own position, and accepts it outright when the key path is
		/// empty. Column form accepts a position when any column at that position is satisfied.
		/// </summary>
		public bool AcceptsIndex(int index)
		{
			if (columnMap == null)
			{
				return false;
			}
			if (columnMap.IsJoin)
			{
				if (columnMap.Key.Position != index)
				{
					return false;
				}
				if (columnMap.Key.Path.Length == 0)
				{
					return true;
				}
				IPropertyProvider source = GetJoinSource(index);
				return source != null && source.Accepts(columnMap.Key.Path);
			}
			return columnMap.Values.Where((ExpressionNode column) => column.SortOrder == index).Any(IsColumnSatisfied);
		}

		/// <summary>
		/// A column with a source path needs its source to accept that path; otherwise the column
		/// must match, and a value-typed terminal also requires an enabled source.
		/// </summary>
		public bool IsColumnSatisfied(ExpressionNode column)
		{
			IFilterCheck joinView = GetJoinView(column);
			if (column.Path != null)
			{
				return joinView != null && joinView.Accepts(column.Path);
			}
			return column.Matches() && (!column.KeyPath.LastPropertyType.IsValueType || (joinView?.IsEnabled ?? false));
		}

		protected IFilterCheck GetJoinView(ExpressionNode column)
		{
			return GetJoinSource(column.SortOrder);
		}

		/// <summary>
		/// OrderBy is stable, so properties without a column index get int.MaxValue and keep their
		/// input order at the end.
		/// </summary>
		public PropertyDescriptorCollection SortProperties(PropertyDescriptorCollection properties)
		{
			return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().OrderBy(GetPropertyOrder).ToArray());
		}

		/// <summary>
		/// Falls back to a lookup by the path's name when no column or row info is found.
		/// </summary>
		public int? GetIndex(PropertyPath path)
		{
			ExpressionBase info = GetInfo(path) ?? FindColumn(path.Name);
			return info?.Depth;
		}

		private int GetSortIndex(PropertyPath path)
		{
			return GetIndex(path) ?? int.MaxValue;
		}

		internal static PropertyDescriptorCollection GetRowProperties(PropertyPath path)
		{
			return TypeInfo.GetProperties(path.LastPropertyType);
		}

		/// <summary>
		/// Join views delegate to their source. At the root, properties of the row type (or T) are
		/// sorted by column order. Below a mapped column the source describes the remainder. A path
		/// that ends exactly at a column of an IViewRowItem type lists that type's properties in
		/// the order of the nested columns.
		/// </summary>
		public PropertyDescriptorCollection GetProperties(PropertyPath path)
		{
			if (columnMap != null)
			{
				if (columnMap.IsJoin)
				{
					JoinKey key = columnMap.Key;
					IPropertyProvider source = GetJoinSource(key.Position);
					if (source != null)
					{
						return source.GetProperties(key.Path.AppendPath(path));
					}
				}
				else
				{
					if (path.Length == 0)
					{
						return SortProperties(TypeInfo.GetProperties(GetRowType() ?? typeof(T)));
					}
					ExpressionNode column = GetInfo(path) as ExpressionNode;
					if (column != null)
					{
						if (column.Path != null || column.Matches())
						{
							IPropertyProvider joinSource = GetJoinSource(column.SortOrder);
							if (joinSource != null)
							{
								PropertyPath rest = path.SkipSegments(column.KeyPath.Length);
								if (column.Path != null)
								{
									rest = column.Path.AppendPath(rest);
								}
								return joinSource.GetProperties(rest);
							}
						}
						if (path.Length == column.KeyPath.Length)
						{
							Type type = GetRowTypeOf(column);
							if (type != null)
							{
								IEnumerable<PropertyDescriptor> enumerable = TypeInfo.GetProperties(type).Cast<PropertyDescriptor>();
								return new PropertyDescriptorCollection(enumerable.OrderBy((PropertyDescriptor descriptor) => GetSortIndex(column.KeyPath.Append(descriptor))).ToArray());
							}
						}
					}
				}
			}
			return (path.Length == 0) ? TypeInfo.GetProperties<T>() : GetRowProperties(path);
		}

		public PropertyDescriptorCollection GetDefaultProperties()
		{
			return GetProperties(PropertyPath.Empty);
		}

		public Type GetRowType()
		{
			return GetRowTypeOf(GetInfo(null));
		}

		/// <summary>
		/// Returns only IViewRowItem types found after stripping conversions; any other type yields
		/// null.
		/// </summary>
		public Type GetRowTypeOf(ExpressionBase info)
		{
			if (info != null)
			{
				Expression body = ExpressionExtensions.StripConversion(info.Lambda.Body);
				if (typeof(IViewRowItem).IsAssignableFrom(body.Type))
				{
					return body.Type;
				}
			}
			return null;
		}

		private int GetPropertyOrder(PropertyDescriptor descriptor)
		{
			return GetSortIndex(PropertyPath.FromDescriptor(descriptor));
		}
	}
	/// <summary>
	/// Single-source view over one function: every column has SortOrder 0, and GetJoinSource
	/// ignores its index and always returns the one source.
	/// </summary>
	internal sealed class FunctionView<TSource, T> : ViewBase<T>, IRowTransformer
	{
		private Function<TSource, T> originalFunction;

		private Function<TSource, T> function;

		private readonly IPropertyProvider source;

		/// <summary>
		/// A separate flag rather than a null check caches a null inverse as well.
		/// </summary>
		private bool inverseCreated;

		private Func<T, TSource> inverse;

		/// <summary>
		/// Computed once from AcceptsIndex(0) on first read and never refreshed.
		/// </summary>
		private bool? isEnabled;

		public Function<TSource, T> Function
		{
			get
			{
				return function;
			}
			private set
			{
				function = value;
			}
		}

		protected override LambdaExpression GetExpression()
		{
			return Function.Expression;
		}

		/// <summary>
		/// Hides the base GetColumns without overriding it, so base-class code still enumerates
		/// columns; this one returns the function's delegate.
		/// </summary>
		public new Func<TSource, T> GetColumns()
		{
			return Function.AsDelegate();
		}

		Type IRowTransformer.TargetType => typeof(T);

		protected override IPropertyProvider GetJoinSource(int index)
		{
			return source;
		}

		internal sealed class FunctionViewBuilder : PathVisitor<TSource, TSource>
		{
			/// <summary>
			/// The generic arguments are the source parameter type, the selector parameter type
			/// (the view's item type) and the selector's result type, which is the column value
			/// type.
			/// </summary>
			protected override ExpressionNode CreateNode(LambdaExpression selector, LambdaExpression source, PropertyPath path)
			{
				source = PathVisitor<TSource, TSource>.AdjustReturnType(selector, source);
				ParameterExpression sourceParameter = source.Parameters[0];
				ParameterExpression selectorParameter = selector.Parameters[0];
				return ReflectionExtensions.CreateInstance<ExpressionNode>(typeof(FunctionView<,>.FunctionColumn<>).MakeGenericType(sourceParameter.Type, selectorParameter.Type, selector.Body.Type), new object[3] { selector, source, path });
			}

			protected override LambdaExpression GetSelector(int index)
			{
				return IdentitySelector<TSource>.IdentityExpression;
			}
		}

		/// <summary>
		/// SortOrder is always 0, matching the single source position used by AcceptsIndex(0) and
		/// GetJoinView.
		/// </summary>
		internal sealed class FunctionColumn<TValue> : ExpressionNode
		{
			private readonly Function<TSource, TValue> function;

			private readonly Function<T, TValue> itemFunction;

			public override LambdaExpression Lambda => function.Expression;

			public override int SortOrder => 0;

			public override LambdaExpression SourceLambda => itemFunction.Expression;

			public FunctionColumn(LambdaExpression selector, LambdaExpression source, PropertyPath path)
				: this(Expressions.Lambda.ToFunc<T, TValue>(selector as Expression<Func<T, TValue>>), Expressions.Lambda.ToFunc<TSource, TValue>(source as Expression<Func<TSource, TValue>>), path)
			{
			}

			public FunctionColumn(Function<T, TValue> itemFunction, Function<TSource, TValue> function, PropertyPath path)
			{
				this.function = function;
				// When the builder found no recorded path, the path is derived from the function
				// body.
				Path = path ?? PropertyPath.FromExpression(function.Body, function.Parameter);
				this.itemFunction = itemFunction;
			}

			public override bool MatchesFilter(bool exact)
			{
				return function.IsIdentityFunction(exact);
			}

			/// <summary>
			/// Chained rows evaluate the function on their parent item directly. Other rows supply
			/// their raw value, read through the holder's row when present; any failure, including
			/// the cast to TSource, is wrapped with the function's text.
			/// </summary>
			public override object GetRowValue(ViewRow row)
			{
				if (row is ChainedItem<TSource, T> item)
				{
					return function.Invoke(item.ParentItem);
				}
				IViewRowHolder holder = row as IViewRowHolder;
				object value = (holder == null) ? row.Value : holder.Row.ValueInternal;
				try
				{
					return function.Invoke((TSource)value);
				}
				catch (Exception inner)
				{
					throw new TargetInvocationException(StringExtensions.InvariantFormat(EMCommon.aa, function.Expression), inner);
				}
			}
		}

		public FunctionView(Function<TSource, T> function, IPropertyProvider source, bool enhanceTypes = true)
		{
			Function<TSource, T> current = function;
			originalFunction = current;
			// Member initializers may be rewritten into enhanced types first, and the function is
			// replaced only when the rewrite changed the expression. A null column map means
			// analysis failed and the view stays uninitialized.
			ViewBuildStep.Run(delegate
			{
				if (enhanceTypes)
				{
					LambdaExpression lambdaExpression = EnhancedTypeFactory.ReplaceMemberInits(current.Expression);
					if (lambdaExpression != current.Expression)
					{
						current = new Function<TSource, T>(lambdaExpression);
					}
				}
				columnMap = new FunctionViewBuilder().Analyze(current.Expression);
			});
			Function = current;
			this.source = source;
		}

		/// <summary>
		/// Evaluates the possibly rewritten function; errors report the original function that was
		/// passed in.
		/// </summary>
		public T FindColumn(TSource item)
		{
			try
			{
				return Function.Invoke(item);
			}
			catch (Exception inner)
			{
				throw new InvalidOperationException(StringExtensions.InvariantFormat(EMCommon.aa, originalFunction), inner);
			}
		}

		public Func<T, TSource> Inverse
		{
			get
			{
				if (!inverseCreated)
				{
					inverse = (Func<T, TSource>)Function.Invert();
					inverseCreated = true;
				}
				return inverse;
			}
		}

		public bool ApplyRow(Row<T> row, int index, bool notify)
		{
			return ReplaceItem(row, IsEnabled, index, notify);
		}

		public override T ComputeItem(Row<T> row)
		{
			ChainedItem<TSource, T> item = row as ChainedItem<TSource, T>;
			// Reads the parent item of the chained row and evaluates the function on it.
			return FindColumn(item.ParentItem);
		}

		public FunctionView<TSource, T> Clone()
		{
			// The shallow copy shares the column map and cached inverse; resetting View detaches
			// the clone from this view's live view.
			FunctionView<TSource, T> clone = (FunctionView<TSource, T>)MemberwiseClone();
			clone.View = null;
			return clone;
		}

		public FunctionView<TSource, TResult> Compose<TResult>(Function<TSource, TResult> function, bool enhanceTypes = true)
		{
			// Builds a view of the given function over the same source.
			return new FunctionView<TSource, TResult>(function, source, enhanceTypes);
		}

		public bool IsIdentity => Function.IsIdentityFunction();

		public override string ToString()
		{
			return Function.ToString();
		}

		public override bool IsEnabled
		{
			get
			{
				if (!isEnabled.HasValue)
				{
					isEnabled = AcceptsIndex(0);
				}
				return isEnabled.Value;
			}
		}

		public PropertyBinding[] Transform(PropertyBinding[] bindings)
		{
			// Every position is accepted, since this view has a single source.
			return ProcessRows(bindings, (int index) => true);
		}

		public void Initialize(IIndexInitializer initializer, PropertyBinding[] bindings)
		{
			// The order is required: Transform assigns the parents that the initializer receives
			// and that ReleaseRows then checks for updatability.
			PropertyBinding[] transformed = Transform(bindings);
			initializer.Init(transformed);
			ReleaseRows(bindings);
		}
	}
	/// <summary>
	/// Row-level info that carries the whole item lambda; GetInfo returns it for a null path in
	/// column form.
	/// </summary>
	internal class ExpressionRow : ExpressionBase
	{
		private LambdaExpression lambda;

		public override LambdaExpression Lambda => lambda;

		public ExpressionRow(LambdaExpression lambda)
		{
			this.lambda = lambda;
		}
	}
}
