/*
 * Keeps a live group join: each outer row holds a child group of the inner rows whose key equals
 * its own. ItemKeys stores each inner row's current key, and _rowsByJoinKey indexes outer rows by
 * key. Both are rebuilt by RebuildCore. Inner inserts, updates and removals are routed through
 * these maps to the matching groups. Outer row replacements move a row between key buckets. After
 * every group change, NotifyRowChanged hands the row to the transformation. ValidateAnyway checks
 * that both maps agree with the rows and the inner view.
 */
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization.LogicalOperators;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

internal abstract class GroupJoinView<X, I, K, Y> : JoinViewBase<X, I, K, Y>, IIndexManager<I, K, I>
{
	internal readonly GroupJoinTransformation GroupTransform;
	private GroupJoinResultInfo _resultInfo;
	/// <summary>
	/// Key of every inner row currently in the view; InsertItem, UpdateItem and RemoveItem keep it
	/// in step with the inner source.
	/// </summary>
	protected Dictionary<Row<I>, K> ItemKeys;
	/// <summary>
	/// A deferred Enumerable.GroupJoin set up in Initialize and enumerated again on each rebuild.
	/// </summary>
	private IEnumerable<GroupJoinPair> _outerToInner;

	protected abstract ICollection<GroupJoinRow> Rows { get; }

	protected abstract void OnRowCreated(GroupJoinRow row);

	protected abstract void ClearRows();

	FunctionView<I, I> IIndexManager<I, K, I>.Subindexes
	{
		get { return IdentityViewHolder<I>.Instance; }
	}

	public override ViewBase<Y> Transformation
	{
		get { return GroupTransform; }
	}

	public override IPropertyProvider ResultInfo
	{
		get
		{
			if (_resultInfo == null)
			{
				_resultInfo = new GroupJoinResultInfo(OuterView.Function, OuterView.View2.ResultInfo, GroupTransform);
			}
			return _resultInfo;
		}
	}

	/// <summary>
	/// Join key to the outer rows whose group has that key; the lists are kept non-empty.
	/// </summary>
	private readonly IDictionary<K, List<GroupJoinRow>> _rowsByJoinKey = new KeyLinkedListMap<K, List<GroupJoinRow>>();

	protected GroupJoinView(ViewSources<X, I, K> sources, GroupJoinTransformation b)
		: base(sources)
	{
		if (Side == SortDirection2.Descending)
		{
			throw new InvalidOperationException(EMLiveViews.GroupJoinUpdateInnerSide);
		}
		GroupTransform = b;
		GroupTransform.View = this;

		// IsUnique is set only when the inner view's RequiresRefresh is true and the lookup's body
		// uses its second parameter, the group.
		if (InnerView.RequiresRefresh() && Lambda.DependsOnParameter(GroupTransform.Lookup.Expression, 1))
		{
			GroupTransform.IsUnique = true;
		}
	}

	protected override void Initialize()
	{
		ItemKeys = new Dictionary<Row<I>, K>();
		// Keys are registered before base.Initialize runs, so ItemKeys and _outerToInner are ready
		// by then.
		foreach (Row<I> item in InnerView.View2)
		{
			ItemKeys.Add(item, InnerView.EvaluateWrapped(item));
		}
		_outerToInner = Enumerable.GroupJoin<Row<X>, Row<I>, K, GroupJoinPair>(OuterView.View2, InnerView.View2, OuterView.FunctionWrapper.AsDelegate(), InnerView.FunctionWrapper.AsDelegate(), (outer, inners) => new GroupJoinPair { Outer = outer, Inners = inners });

		PropertyPath path = PropertyPath.FromLambda(InnerView.Function.Expression);
		if (path != null)
		{
			// Owner is set only when the inner key lambda is a plain property path.
			Owner = InnerView.View2.Properties[path.Name];
		}
		base.Initialize();
	}

	public override OperatorType OpType
	{
		get { return OperatorType.GroupJoin; }
	}

	protected override IEnumerable<Y> CreateQuery()
	{
		BinaryFunction<X, GroupView<K, I>, Y> transformation = GroupTransform.Lookup;
		ParameterExpression param = transformation.FirstParameter;
		ParameterExpression inners = Expression.Parameter(typeof(IEnumerable<I>), "ii");
		// The group parameter of the lookup is replaced by this.CreateGroup(outerKey, ii).Wrapper,
		// with the outer key lambda's body rebound to the lookup's first parameter. For outer x
		// and inners ii, the selector becomes lookup(x, CreateGroup(key(x), ii).Wrapper).
		Expression replacement = Expression.Property(Expression.Call(Expression.Constant(this), _createGroupMethodInfo, Lambda.ExtractBody(OuterView.Function.Expression, param), inners), "Wrapper");
		var resultSelector = Lambda.Function<X, IEnumerable<I>, Y>(transformation.Body.Replace(transformation.SecondParameter, replacement), param, inners);
		resultSelector = (Expression<Func<X, IEnumerable<I>, Y>>)resultSelector.EliminateNulls();
		// The compiled selector runs inside a standard LINQ GroupJoin over the plain items of both
		// views.
		return OuterView.View2.AsItems().GroupJoin(InnerView.View2.AsItems(), OuterView.CreateDestroyOrder(), InnerView.CreateDestroyOrder(), resultSelector.Compile());
	}

	internal IEnumerable<Row<I>> OuterJoinInners(K key)
	{
		// A null key yields no inners. Otherwise every entry of ItemKeys is scanned, so the cost
		// grows with the inner row count.
		if (key == null)
		{
			yield break;
		}
		foreach (KeyValuePair<Row<I>, K> entry in ItemKeys)
		{
			if (EqualityComparer<K>.Default.Equals(key, entry.Value))
			{
				yield return entry.Key;
			}
		}
	}

	ViewArgument<I> IIndexManager<I, K, I>.Entries
	{
		get { return InnerView; }
	}

	protected override int GetCount()
	{
		return Rows.Count;
	}

	K IIndexManager<I, K, I>.Find(I inner)
	{
		return InnerView.SetOwner(inner);
	}

	void IIndexManager<I, K, I>.Clear2()
	{
		ResetSourceLogs();
	}

	public TypedDescriptorCollection Status { get { return InnerView.View2.Properties; } }

	public PropertyDescriptorCollection Descriptors { get { return InnerView.View2.ItemProperties; } }

	SourceCollection2 IIndexManager<I, K, I>.Statistics
	{
		get { return Listeners; }
	}

	public ViewRowPropertyDescriptor Owner { get; set; }

	protected void IndexRow(GroupJoinRow row)
	{
		List<GroupJoinRow> list;
		K key = row.Key;
		if (!_rowsByJoinKey.TryGetValue(key, out list))
		{
			// The first row for a key creates its bucket.
			_rowsByJoinKey[key] = list = new List<GroupJoinRow>();
		}
		list.Add(row);
	}

	protected bool RemoveRow(GroupJoinRow row)
	{
		List<GroupJoinRow> list;
		// The result is true only when the key's bucket held the row. After a removal, an emptied
		// bucket is dropped, and the trailing `|| true` keeps the result true in that case.
		return _rowsByJoinKey.TryGetValue(row.Key, out list) && list.Remove(row) && (list.Count != 0 || _rowsByJoinKey.Remove(row.Key) || true);
	}

	protected IList<GroupJoinRow> RowsFor(K key)
	{
		List<GroupJoinRow> list;
		// An unknown key gives a shared empty list, not a new bucket.
		return _rowsByJoinKey.TryGetValue(key, out list) ? list : EmptyArray<GroupJoinRow>.Instance;
	}

	protected void AddItemKey(Row<I> inner, K innerKey)
	{
		try
		{
			ItemKeys.Add(inner, innerKey);
		}
		catch (ArgumentException)
		{
			// Dictionary.Add throws ArgumentException for a row already present; that case is
			// reported as duplicate rows not being supported.
			throw new InvalidOperationException(StringExtensions.InvariantFormat(EMLiveViews.LiveViewsDuplicatesNotSupported, inner));
		}
	}

	protected ChildGroupView<I, K, I> CreateGroup(K key)
	{
		return CreateGroup(key, OuterJoinInners(key));
	}

	private ChildGroupView<I, K, I> CreateGroup(K key, IEnumerable<I> inners)
	{
		// Wraps plain items as rows of the inner view. This overload is reached through
		// _createGroupMethodInfo from the query built in CreateQuery.
		return CreateGroup(key, inners.Select<I, Row<I>>(item => new DataViewRow<I>(item, InnerView.View2)));
	}

	protected ChildGroupView<I, K, I> CreateGroup(K key, IEnumerable<Row<I>> inners)
	{
		var group = new ChildGroupView<I, K, I>(this, key);
		// The group is initialized empty before the inners are added one by one.
		group.EnsureInitialized(false);
		foreach (var inner in inners)
		{
			// The group's AddItem is used here to put each inner row into the new group;
			// InsertItem and UpdateItem use it the same way.
			group.AddItem(inner, false);
		}
		return group;
	}

	protected GroupJoinRow CreateRow(Row<X> outer)
	{
		return CreateRowWithKey(outer, OuterView.EvaluateWrapped(outer));
	}

	protected GroupJoinRow CreateRowWithKey(Row<X> outer, K key)
	{
		var inners = key == null
			? Enumerable.Empty<Row<I>>()
			: OuterJoinInners(key);

		return CreateRowWithInners(outer, key, inners);
	}

	protected GroupJoinRow CreateRowWithInners(Row<X> outer, K key, IEnumerable<Row<I>> inners)
	{
		var group = CreateGroup(key, inners);
		// The row's item is the transformation applied to the outer item and the group wrapper.
		return new GroupJoinRow(outer, group, GroupTransform.Combine(outer.Item, group.Wrapper), this);
	}

	internal override void ValidateAnyway(bool suppressItemValidation)
	{
		base.ValidateAnyway(suppressItemValidation);

		// Rows with a null key must have empty groups, as CreateRowWithKey gives them no inners.
		foreach (var row in Rows.Where(x => x.Key == null))
		{
			Ensure.IsEmpty<Row<I>>(row.Group);
		}

		Ensure.AreEqual(InnerView.View2.Count, ItemKeys.Count);
		foreach (Row<I> item in InnerView.View2)
		{
			Ensure.AreEqual(InnerView.EvaluateWrapped(item), ItemKeys[item]);
		}

		foreach (var row in Rows)
		{
			// Every row must sit in the bucket of its current key, and the bucket sizes must add
			// up to the row count.
			Ensure.That(_rowsByJoinKey[row.Key].Contains(row));
		}
		Ensure.AreEqual(Rows.Count, _rowsByJoinKey.Values.Sum(x => x.Count));
	}

	protected void ForEachRowWithKey(K key, Action<GroupJoinRow, int> action)
	{
		if (key == null) return;
		// When ordinals are needed, all rows are scanned and each match gets its position in Rows.
		// For rows keyed a, b, a and key a, the action runs with (row0, 0) and (row2, 2).
		// Otherwise only the key's bucket is visited and the index passed is -1.
		if (_provideItemOrdinals && Type == Visibility.Group)
		{
			int itemIndex = 0;
			foreach (var row in Rows)
			{
				if (row.MatchesKey(key)) action(row, itemIndex);
				itemIndex++;
			}
		}
		else
		{
			foreach (var row in RowsFor(key))
			{
				action(row, -1);
			}
		}
	}

	protected void InsertItem(Row<I> inner, bool reset)
	{
		K key = InnerView.EvaluateWrapped(inner);
		// The key is stored first, so a duplicate inner row throws before any group changes.
		AddItemKey(inner, key);
		ForEachRowWithKey(key, (row, index) =>
		{
			row.Group.AddItem(inner, true);
			NotifyRowChanged(row, index);
		});
	}

	protected void ReplaceItem(Row<I> inner, bool reset, bool refresh, I newValue)
	{
		K oldKey;
		if (!ItemKeys.TryGetValue(inner, out oldKey))
		{
			throw ErrorFactory.InvalidInnerUpdate(inner);
		}
		UpdateItem(inner, reset, refresh, newValue, oldKey, action => ForEachRowWithKey(oldKey, action));
	}

	protected void UpdateItem(Row<I> inner, bool reset, bool refresh, I newValue, K oldKey, Action<Action<GroupJoinRow, int>> forEachOldRow)
	{
		K newKey = InnerView.EvaluateWrapped(inner);
		bool keyChanged = !EqualityComparer<K>.Default.Equals(oldKey, newKey);
		if (oldKey != null)
		{
			// Groups under the old key first take the update. If the key changed, they then drop
			// the item. When the key goes from 1 to 2, rows keyed 1 update and remove it, and rows
			// keyed 2 then add it below.
			forEachOldRow((row, index) =>
			{
				row.Group.UpdateItem(inner, refresh, newValue);
				if (keyChanged)
				{
					row.Group.RemoveItem(inner, newValue);
				}
				NotifyRowChanged(row, index);
			});
		}
		if (!keyChanged)
		{
			return;
		}
		// ItemKeys is written only when the key changed, and before the new-key groups receive the
		// item.
		ItemKeys[inner] = newKey;
		ForEachRowWithKey(newKey, (row, index) =>
		{
			row.Group.AddItem(inner, true);
			NotifyRowChanged(row, index);
		});
	}

	protected void NotifyRowChanged(GroupJoinRow row, int index)
	{
		GroupTransform.TryRemove(row, index, true);
	}

	protected void RemoveItem(Row<I> inner, I oldValue)
	{
		K oldKey;
		// Dictionary.Remove with an out value removes the entry and returns the old key in one
		// call. An unregistered row throws.
		if (!ItemKeys.Remove(inner, out oldKey))
		{
			throw ErrorFactory.InvalidInnerUpdate(inner);
		}

		ForEachRowWithKey(oldKey, (row, index) =>
		{
			// A matching group that does not contain the item is treated as an invalid update.
			if (!row.Group.RemoveItem(inner, oldValue))
			{
				throw ErrorFactory.InvalidInnerUpdate(inner);
			}
			NotifyRowChanged(row, index);
		});
	}

	protected void ReplaceRow(GroupJoinRow row, int index, bool reset)
	{
		// TryAdd runs first. A deleted row, or one whose outer key is unchanged, keeps its group.
		GroupTransform.TryAdd(row, index, !reset);
		if (row.IsDeleted)
		{
			return;
		}
		K key = OuterView.EvaluateWrapped(row.ParentItem);
		if (row.MatchesKey(key))
		{
			return;
		}
		ChildGroupView<I, K, I> group = CreateGroup(key);
		Y newItem = GroupTransform.Combine(row.ParentItem.Item, group.Wrapper);
		bool notify = !row.ItemEquals(newItem) || GroupTransform.IsUnique;
		Y oldItem = row.Item;
		// RemoveRow must run before Group is reassigned, because Key is read from Group and the
		// row is removed from its old key's bucket.
		RemoveRow(row);
		row.Group = group;
		row.Item = newItem;
		IndexRow(row);
		// A replace is raised when the combined item differs or IsUnique is set.
		if (notify)
		{
			OnReplaced(row, oldItem, index);
		}
	}

	protected override void RebuildCore()
	{
		ClearRows();
		_rowsByJoinKey.Clear();
		ItemKeys.Clear();
		foreach (var pair in _outerToInner)
		{
			K key = OuterView.EvaluateWrapped(pair.Outer);
			// Rows take their inners straight from the group join, so ItemKeys being empty at this
			// point does not affect them. It is filled afterwards.
			GroupJoinRow row = CreateRowWithInners(pair.Outer, key, pair.Inners);
			OnRowCreated(row);
			IndexRow(row);
		}
		foreach (Row<I> item in InnerView.View2)
		{
			AddItemKey(item, InnerView.EvaluateWrapped(item));
		}
	}

	public override void InitUpdaterProperties(PropertyBinding[] bindings)
	{
		GroupTransform.InitializeWith(OuterView.View2, Side, bindings);
	}

	protected override IEnumerable<KeyValuePair<int, PropertyPath>> GetUsedPropertyPaths()
	{
		// Only property paths of parameter 0, the outer side, are reported.
		return base.GetUsedPropertyPaths().Where(x => x.Key == 0);
	}

	protected override IEnumerable<PropertyDescriptor> GetPropertiesOfParameterNestedCollection(int parameterIndex)
	{
		if (parameterIndex != 1)
		{
			return base.GetPropertiesOfParameterNestedCollection(parameterIndex);
		}
		// Parameter 1, the group, exposes the inner view's public properties.
		return InnerView.View2.PublicProperties.Cast<PropertyDescriptor>();
	}

	protected static readonly bool TraceEnabled = Trace.IsEnabledFor(typeof(GroupJoinView<,,,>));

	/// <summary>
	/// Reflection lookup of the non-public CreateGroup(K, IEnumerable&lt;I&gt;) overload, which the
	/// expression in CreateQuery calls.
	/// </summary>
	private static readonly MethodInfo _createGroupMethodInfo = typeof(GroupJoinView<X, I, K, Y>).GetMethod("CreateGroup", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(K), typeof(IEnumerable<I>) }, null);

	protected class GroupJoinRow : ChainedItem<X, Y>
	{
		public ChildGroupView<I, K, I> Group;

		public Row<X> ParentItem { get { return Parent; } }

		internal override object GroupValue { get { return Group.Wrapper; } }

		public K Key { get { return Group.Key; } }

		public bool MatchesKey(K innerKey)
		{
			return EqualityComparer<K>.Default.Equals(Key, innerKey);
		}

		internal GroupJoinRow(Row<X> outer, ChildGroupView<I, K, I> group, Y item, GroupJoinView<X, I, K, Y> owner)
			: base(outer, item, owner)
		{
			Group = group;
		}

		public override string ToString()
		{
			return String.Format("{0} Outer = {1}, Inners = {2} {3}", '{', ParentItem, Group, '}');
		}
	}

	public class GroupJoinTransformation : LiveQuery<X, GroupView<K, I>, Y>
	{
		public GroupJoinTransformation(BinaryFunction<X, GroupView<K, I>, Y> function, IPropertyProvider first, IPropertyProvider second)
			: base(function, first, second)
		{
		}

		public new GroupJoinTransformation GetColumns()
		{
			return (GroupJoinTransformation)Clone();
		}
	}

	private class GroupJoinResultInfo : IPropertyProvider, IFilterCheck
	{
		private GroupJoinTransformation _transformation;
		private readonly bool _keyDependsOnItems;

		public GroupJoinResultInfo(Function<X, K> keySelector, IPropertyProvider outerInfo, GroupJoinTransformation transformation)
		{
			_transformation = transformation;
			// When EvaluateWith holds for the outer key selector, every path, parameter index 1
			// and the enabled state are accepted. Otherwise each check goes to the transformation.
			_keyDependsOnItems = LiveViewExtensions.EvaluateWith(keySelector, outerInfo);
		}

		public bool Accepts(PropertyPath path)
		{
			return _keyDependsOnItems || _transformation.Accepts(path);
		}

		public bool AcceptsIndex(int index)
		{
			if (index == 1 && _keyDependsOnItems)
			{
				return true;
			}
			return _transformation.AcceptsIndex(index);
		}

		public bool IsEnabled
		{
			get
			{
				if (_keyDependsOnItems)
				{
					return true;
				}
				return _transformation.IsEnabled;
			}
		}

		public ExpressionBase GetInfo(PropertyPath path)
		{
			return _transformation.GetInfo(path);
		}

		public PropertyDescriptorCollection GetProperties(PropertyPath path)
		{
			return _transformation.GetProperties(path);
		}
	}

	private struct GroupJoinPair
	{
		public Row<X> Outer;
		public IEnumerable<Row<I>> Inners;
	}
}
