/*
 * Declares the shared vocabulary of a live LINQ library: two DataRow property descriptors, plus
 * the enums, delegates and interfaces that query operator nodes, indexes, index scanners, views,
 * listeners and transactions use to talk to one another. ColumnNameAccessor and
 * ColumnIndexAccessor are the only types here with bodies. Each finds a DataColumn on the row it
 * is given and can also return the same column read as a lambda expression tree. The operator-node
 * interfaces form one hierarchy rooted at IQueryNode, so every node can be asked to add a filter
 * or an ordering, and single-input and two-input nodes can be cloned onto new inputs. The
 * remaining enums and interfaces hold no logic of their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization.LogicalOperators;

/// <summary>
/// Reads a DataRow column chosen by name. The column is looked up again on every call against the
/// row's own table, so one descriptor serves any table that has a column with that name.
/// </summary>
internal sealed class ColumnNameAccessor : RowPropertyDescriptor
{
	/// <summary>
	/// Holds the same string as the property name: the descriptor's name and the column it reads
	/// are always identical.
	/// </summary>
	private readonly string _columnName;
	public ColumnNameAccessor(string propertyName, Type propertyType)
		: base(propertyName, propertyType)
	{
		_columnName = propertyName;
	}
	/// <summary>
	/// The string indexer of DataColumnCollection returns null for an unknown name rather than
	/// throwing, which is why the null check follows. Without it, callers would receive a null
	/// column and fail later with a less specific error.
	/// </summary>
	protected override DataColumn GetColumn(DataRow row)
	{
		var column = row.Table.Columns[_columnName];
		if (column == null)
		{
			// The message names both the missing column and the table it was looked up in, so a
			// row from the wrong table can be told apart from a misspelled name.
			throw new ArgumentException(StringExtensions.InvariantFormat(ExceptionMessages.BadColumnName, _columnName, row.Table.TableName));
		}
		return column;
	}
	/// <summary>
	/// Builds an r =&gt; r[name] lambda over DataRow that returns object, so value-type cells come
	/// back boxed. The lambda captures the field, so the tree reads the name through this instance.
	/// It does not go through GetColumn, so a missing column surfaces as the DataRow indexer's own
	/// exception rather than the BadColumnName message.
	/// </summary>
	public override LambdaExpression AsExpression()
	{
		Expression<Func<DataRow, object>> result =
			r => r[_columnName];
		return result;
	}
}

/// <summary>
/// Reads a DataRow column chosen by position. The descriptor's name is built from the index, so
/// index 3 gives the property name "Column3". Two accessors with the same index therefore share a
/// name even if their tables differ.
/// </summary>
internal sealed class ColumnIndexAccessor : RowPropertyDescriptor
{
	private readonly int _columnIndex;
	public ColumnIndexAccessor(int columnIndex, Type propertyType)
		: base("Column" + columnIndex, propertyType)
	{
		_columnIndex = columnIndex;
	}
	/// <summary>
	/// No range check is made here; an index outside the table's column count is left to the
	/// DataColumnCollection indexer to reject. The index is applied to whatever table the row
	/// belongs to, so the same position can mean different columns in different tables.
	/// </summary>
	protected override DataColumn GetColumn(DataRow row)
	{
		return row.Table.Columns[_columnIndex];
	}
	/// <summary>
	/// Mirrors GetColumn as an r =&gt; r[index] tree returning object. The captured field keeps the
	/// tree tied to this instance's index.
	/// </summary>
	public override LambdaExpression AsExpression()
	{
		Expression<Func<DataRow, object>> result =
			r => r[_columnIndex];
		return result;
	}
}

internal enum ActionKind
{
	None = 0,
	Insert = 1,
	Update = 2,
	Delete = 3,
	Refresh = 4,
	Reset = 5,
	Sync = 6,
	Complete = 7
}

internal enum CodeKind
{
	Constant = 0,
	Parameter = 1,
	Member = 2,
	Call = 3,
	Add = 4,
	Subtract = 5,
	Multiply = 6,
	Divide = 7,
	Modulo = 8,
	Negate = 9,
	Not = 10,
	And = 11,
	Or = 12,
	Equal = 13,
	NotEqual = 14,
	Less = 15,
	LessOrEqual = 16,
	Greater = 17,
	GreaterOrEqual = 18,
	Convert = 19,
	New = 20,
	Index = 21,
	Conditional = 22,
	Lambda = 23,
	Invoke = 24,
	Coalesce = 25,
	Power = 26,
	LeftShift = 27,
	RightShift = 28,
	ExclusiveOr = 29,
	Identity = 30,
	Unary = 31,
	Binary = 32,
	Other = 33
}

/// <summary>
/// Convert takes the expression by ref, so an implementation can replace the caller's expression in
/// place while the returned ConversionResult reports what it did.
/// </summary>
internal interface IExpressionConverter
{
	/// <summary>
	/// The result and the ref argument go together: callers read the possibly replaced expression
	/// only after checking the result.
	/// </summary>
	ConversionResult Convert(ref Expression expression);
	Expression Visit(Expression expression);
}

internal enum ConversionResult
{
	Unchanged = 0,
	Converted = 1,
	Partial = 2,
	Failed = 3,
	Skipped = 4
}

internal interface IOriginalListProvider
{
	object OriginalList { get; }
}

internal interface IValueMatcher
{
	bool Matches(object value);
}

/// <summary>
/// Extends ICollection&lt;T&gt; with one extra operation, so any consumer that holds it as a plain
/// collection cannot reach InvalidateCache.
/// </summary>
internal interface ICacheableCollection<T> : ICollection<T>
{
	void InvalidateCache();
}

internal interface IExpressionSource
{
	PropertyPath BuildExpression();
}

internal interface IOrderedSequence<T> : IEnumerable<T>
{
	OrderSpec<T> Order { get; }
}

/// <summary>
/// Combines list access with the raw Items list and a by-name property reader, so a sorting or
/// filtering view can read item values without knowing T's members.
/// </summary>
internal interface IIndexedList<T> : IList<T>
{
	void Reindex();
	void Rebuild();
	IList<T> Items { get; }
	object GetPropertyValue(T item, string propertyName);
}

/// <summary>
/// A list that a sortable view sorts and filters.
/// </summary>
internal interface ISortableSource<T> : IIndexedList<T>
{
}

internal interface IFactory
{
	object Create();
}

internal interface IValidatable
{
	void Validate();
}

internal interface IChangeNotifier
{
	event EventHandler Changed;
	/// <summary>
	/// Pairs a change event with a flag that can be polled, so a caller can check state without
	/// having subscribed.
	/// </summary>
	bool HasChanges { get; }
}

internal enum LoadState
{
	Loading = 0,
	Loaded = 1
}

internal interface IActivatable
{
	bool IsActive { get; }
}

/// <summary>
/// Predicate nodes are two-input nodes, since the interface derives from IBinaryNode. Negate
/// returns a node instead of flipping IsNegated, which has only a getter.
/// </summary>
internal interface IPredicateNode : IBinaryNode, IOperatorNode, IQueryNode
{
	LambdaExpression Predicate { get; }
	bool IsNegated { get; }
	IPredicateNode Negate();
}

/// <summary>
/// Direction has only a getter, so a different sort direction is obtained through WithOrder, which
/// returns an IOrderNode.
/// </summary>
internal interface IOrderNode : IBinaryNode, IOperatorNode, IQueryNode
{
	LambdaExpression KeySelector { get; }
	LambdaExpression ThenKeySelector { get; }
	LambdaExpression Selector { get; }
	Order Direction { get; }
	bool IsStable { get; }
	IOrderNode WithOrder(Order order);
}

internal interface IProjectionNode : ISingleSourceNode, IOperatorNode, IQueryNode
{
	LambdaExpression Projection { get; }
	LambdaExpression Selector { get; }
}

/// <summary>
/// Clone takes the new source, keys and selector together, so a keyed node is rebuilt as a whole
/// rather than edited member by member.
/// </summary>
internal interface IKeyedNode : ISingleSourceNode, IOperatorNode, IQueryNode
{
	IList<IKeyComponent> Keys { get; }
	LambdaExpression PrimaryKeySelector { get; }
	LambdaExpression SecondaryKeySelector { get; }
	IKeyedNode Clone(IOperatorNode source, IEnumerable<IKeyComponent> keys, LambdaExpression selector);
}

/// <summary>
/// The two inputs are read-only; Clone is the only way shown to put a node over different inputs.
/// </summary>
internal interface IBinaryNode : IOperatorNode, IQueryNode
{
	IOperatorNode Left { get; }
	IOperatorNode Right { get; }
	IBinaryNode Clone(IOperatorNode left, IOperatorNode right);
}

/// <summary>
/// The root of the node hierarchy: every operator node, whatever its input count, inherits these
/// members through IOperatorNode.
/// </summary>
internal interface IQueryNode
{
	IWhereNode Where(LambdaExpression predicate, ViewOrderMode order);
	IOrderByNode OrderBy(IList<IKeyComponent> keys);
	IKeyComponent CreateOrderingKey(LambdaExpression keySelector, Order order);
}

/// <summary>
/// OpType reports one of the OperatorType values. IsOptimized and OrderIsRemoved are settable flags
/// that the interface lets any holder of the node change.
/// </summary>
internal interface IOperatorNode : IQueryNode
{
	OperatorType OpType { get; }
	bool IsOptimized { get; set; }
	bool OrderIsRemoved { get; set; }
	Type ItemType { get; }
}

internal interface IOrderByNode : ISingleSourceNode, IOperatorNode, IQueryNode
{
	IList<IKeyComponent> Keys { get; }
}

internal interface ISelectNode : ISingleSourceNode, IOperatorNode, IQueryNode
{
	LambdaExpression Selector { get; }
}

/// <summary>
/// As with IOrderNode, Order is read-only and a new ordering mode comes from WithOrder; Clone
/// replaces both the source and the predicate at once.
/// </summary>
internal interface IWhereNode : ISingleSourceNode, IOperatorNode, IQueryNode
{
	LambdaExpression Predicate { get; }
	IWhereNode Clone(IOperatorNode source, LambdaExpression predicate);
	ViewOrderMode Order { get; }
	bool IsOrdered { get; }
	IWhereNode WithOrder(ViewOrderMode order);
}

/// <summary>
/// Entries is the node's single input, and Clone(source) gives the same operation over a different
/// input.
/// </summary>
internal interface ISingleSourceNode : IOperatorNode, IQueryNode
{
	IOperatorNode Entries { get; }
	ISingleSourceNode Clone(IOperatorNode source);
}

internal interface IListenerProvider
{
	bool IsPublic { get; }
	PropertyChangeListener<object> CreateListener();
}

internal interface IExpressionProvider
{
	LambdaExpression AsExpression();
}

/// <summary>
/// Returns a descriptor collection on demand, so callers receive the properties when they invoke it
/// rather than when it is stored.
/// </summary>
internal delegate PropertyDescriptorCollection PropertyDescriptorsProvider();

/// <summary>
/// Names bound to the same number are interchangeable: a switch cannot list both an alias and its
/// base member as case labels, because that would be a duplicate label and fail to compile.
/// </summary>
internal enum ChangeKind
{
	None = 0,
	Added = 1,
	Changed = 2,
	Removed = 3,
	Moved = 4,
	Reset = 5,
	// The same kinds under the names that the views use: an item added, edited in place,
	// replaced by another, removed, or the whole collection reset.
	Added2 = None,
	/// <summary>
	/// Each alias takes the value of the member it names, so Edited is 1 like Added, Replaced is 2
	/// like Changed, and Reset2 is 4 like Moved.
	/// </summary>
	Edited = Added,
	Replaced = Changed,
	Removed2 = Removed,
	Reset2 = Moved
}

internal interface IPropertyDescriptorInfo
{
	int Index { get; set; }
	PropertyDescriptor Descriptor { get; }
	bool IsReadOnly { get; }
	PropertyBinding Owner { get; }
	bool IsVisible { get; set; }
	IPropertyDescriptorInfo WithVisibility(bool visible);
}

internal interface IIndexInitializer
{
	void Init(PropertyBinding[] bindings);
}

internal interface IIndexable<T>
{
	LambdaExpression KeySelector2 { get; }
	object GetKey(T item);
	bool MatchesKey(T item, object key);
	Subindex<T> GetSubindex(SubindexCollection<T> subindexes);
	Index<T> GetIndex(IndexCollection<T> indexes);
}

internal enum SortDirection2
{
	Unsorted = 0,
	Ascending = 1,
	Descending = 2
}

internal enum Visibility
{
	Hidden = 0,
	Shown = 1,
	Group = 2
}

internal delegate void ChangeHandler<TArgs>(object sender, TArgs e);

internal enum ScanMode
{
	Full = 0,
	Range = 1,
	Point = 2,
	Prefix = 3,
	Custom = 4
}

internal interface IIndexVisitor<T>
{
	void Visit(Row<T> row, NodeChangeArgs args);
}

internal enum NodeKind
{
	Relation = 0,
	Filter = 1,
	Project = 2,
	Join = 3,
	Group = 4,
	Sort = 5,
	Union = 6,
	Concat = 7,
	Aggregate = 8,
	Other = 9
}

/// <summary>
/// TryAdd and TryRemove take the row's position and a notify flag and report success as a bool, so
/// a caller learns of a rejected row without an exception.
/// </summary>
internal interface IIndexFlags<T>
{
	bool IsUnique { get; }
	bool IsSorted { get; }
	bool TryAdd(Row<T> row, int position, bool notify);
	bool TryRemove(Row<T> row, int position, bool notify);
}

/// <summary>
/// Adds to the index flags a settable View, a combining function and one key selector for each side
/// of a combined result.
/// </summary>
internal interface IViewSource<TFirst, TSecond, TResult> : IIndexFlags<TResult>
{
	ViewImpl<TResult> View { get; set; }
	BinaryFunction<TFirst, TSecond, TResult> Lookup { get; }
	TResult Combine(TFirst first, TSecond second);
	Func<TResult, TFirst> FirstKeySelector { get; }
	Func<TResult, TSecond> SecondKeySelector { get; }
}

internal interface IMemberBindingProvider
{
	PropertyDescriptorCollection GetDescriptors(MemberBinding binding);
}

internal interface IFilterCheck
{
	bool Accepts(PropertyPath path);
	bool AcceptsIndex(int index);
	bool IsEnabled { get; }
}

internal interface IPropertyProvider : IFilterCheck
{
	PropertyDescriptorCollection GetProperties(PropertyPath path);
	ExpressionBase GetInfo(PropertyPath path);
}

internal interface IRowTransformer
{
	PropertyBinding[] Transform(PropertyBinding[] bindings);
	Type TargetType { get; }
}

internal interface IViewRowHolder
{
	ViewRow Row { get; }
}

/// <summary>
/// Joins index key extraction, plain comparison and ordering-key behaviour in one type. Comparer
/// works on object, so keys are compared after boxing.
/// </summary>
internal interface IKeyComparer<T> : IIndexable<T>, IComparer<T>, IKeyComponent<T>, IKeyComponent
{
	IComparer<object> Comparer { get; }
	bool IsDescending { get; }
}

internal interface IIndexManager<TSource, TKey, TElement>
{
	ViewArgument<TSource> Entries { get; }
	TKey Find(TSource item);
	SourceCollection2 Statistics { get; }
	void Clear2();
	FunctionView<TSource, TElement> Subindexes { get; }
	TypedDescriptorCollection Status { get; }
	bool IsDeletedStateAvailable { get; }
	PropertyDescriptorCollection Descriptors { get; }
	void RebuildRecursive();
	bool Maintain(bool force);
	void Rebuild();
	bool EnsureInitialized(bool force);
	void OnExpectedToBeLoaded();
	ViewRowPropertyDescriptor Owner { get; set; }
}

internal interface IViewOwner
{
	ViewImpl View { get; }
	int Count { get; }
}

/// <summary>
/// Groups expose their members as Row&lt;TElement&gt; while being filled with Row&lt;TSource&gt;;
/// ToGroupItem converts from the element form back to the source form.
/// </summary>
internal interface IGroupView<TSource, TKey, TElement> : IGrouping<TKey, Row<TElement>>, IEnumerable<Row<TElement>>, IEnumerable, IViewOwner
{
	void UpdateItem(Row<TSource> row, bool notify, TSource item);
	void AddItem(Row<TSource> row, bool notify);
	bool RemoveItem(Row<TSource> row, TSource item);
	void Clear3();
	bool Contains2(Row<TSource> row);
	bool IsLoaded { get; set; }
	IEnumerable<Row<TSource>> Items { get; }
	bool IsDirty { get; set; }
	Row<GroupView<TKey, TElement>> Wrapper2 { get; set; }
	GroupView<TKey, TElement> Wrapper { get; }
	void Refresh();
	bool EnsureInitialized(bool force);
	IEnumerable<ViewRow> AsRowSequence();
	Row<TSource> ToGroupItem(Row<TElement> row);
}

internal interface IValueHolder
{
	object Value { get; }
}

/// <summary>
/// The generic Value hides IValueHolder.Value, so the same object gives a T through
/// ILazyValue&lt;T&gt; and an object through IValueHolder.
/// </summary>
internal interface ILazyValue<T> : IValueHolder
{
	Func<object, T> Factory { get; set; }
	object RawValue { get; set; }
	new T Value { get; }
	T GetValue(bool allowExceptions);
}

internal enum ExpressionNodeKind
{
	/// <summary>
	/// Every member has an explicit value, running from 0 to 175 without gaps, so a new kind must
	/// take 176 or above to leave the existing numbers unchanged.
	/// </summary>
	Create = 0,
	Update = 1,
	Delete = 2,
	Insert = 3,
	Move = 4,
	Reset = 5,
	Clear = 6,
	Add = 7,
	Remove = 8,
	Replace = 9,
	Modify = 10,
	Refresh = 11,
	Rebuild = 12,
	Initialize = 13,
	Load = 14,
	Unload = 15,
	Attach = 16,
	Detach = 17,
	Commit = 18,
	Rollback = 19,
	Begin = 20,
	End = 21,
	Suspend = 22,
	Resume = 23,
	Flush = 24,
	Sync = 25,
	Merge = 26,
	Split = 27,
	Group = 28,
	Ungroup = 29,
	Sort = 30,
	Filter = 31,
	Project = 32,
	Join = 33,
	Aggregate = 34,
	Count = 35,
	Sum = 36,
	Min = 37,
	Max = 38,
	Average = 39,
	First = 40,
	Last = 41,
	Skip = 42,
	Take = 43,
	Distinct = 44,
	Union = 45,
	Intersect = 46,
	Except = 47,
	Concat = 48,
	Zip = 49,
	Select = 50,
	Where = 51,
	OrderBy = 52,
	ThenBy = 53,
	Reverse = 54,
	Contains = 55,
	IndexOf = 56,
	Find = 57,
	Lookup = 58,
	Subscribe = 59,
	Unsubscribe = 60,
	Notify = 61,
	Validate = 62,
	Serialize = 63,
	Deserialize = 64,
	Export = 65,
	Import = 66,
	Lock = 67,
	Unlock = 68,
	Activate = 69,
	Deactivate = 70,
	Open = 71,
	Close = 72,
	Save = 73,
	Discard = 74,
	Restore = 75,
	Archive = 76,
	Publish = 77,
	Retract = 78,
	Accept = 79,
	Reject = 80,
	Approve = 81,
	Cancel = 82,
	Retry = 83,
	Timeout = 84,
	Expire = 85,
	Pause = 86,
	Continue = 87,
	// The kinds of the aggregate views, each its own key in the view cache.
	AggregateItems = 88,
	AggregateWithResultSelector = 89,
	CountAll = 90,
	CountWhere = 91,
	SumInt = 92,
	SumNullableInt = 93,
	SumIntBy = 94,
	SumNullableIntBy = 95,
	SumDecimal = 96,
	SumNullableDecimal = 97,
	SumDecimalBy = 98,
	SumNullableDecimalBy = 99,
	SumLong = 100,
	SumNullableLong = 101,
	SumLongBy = 102,
	SumNullableLongBy = 103,
	SumDouble = 104,
	SumNullableDouble = 105,
	SumDoubleBy = 106,
	SumNullableDoubleBy = 107,
	SumFloat = 108,
	SumNullableFloat = 109,
	SumFloatBy = 110,
	SumNullableFloatBy = 111,
	MinInt = 112,
	MinIntBy = 113,
	MinNullableInt = 114,
	MinNullableIntBy = 115,
	MaxInt = 116,
	MaxIntBy = 117,
	MaxNullableInt = 118,
	MaxNullableIntBy = 119,
	MinDecimal = 120,
	MinDecimalBy = 121,
	MinNullableDecimal = 122,
	MinNullableDecimalBy = 123,
	MaxDecimal = 124,
	MaxDecimalBy = 125,
	MaxNullableDecimal = 126,
	MaxNullableDecimalBy = 127,
	MinLong = 128,
	MinLongBy = 129,
	MinNullableLong = 130,
	MinNullableLongBy = 131,
	MaxLong = 132,
	MaxLongBy = 133,
	MaxNullableLong = 134,
	MaxNullableLongBy = 135,
	MinDouble = 136,
	MinDoubleBy = 137,
	MinNullableDouble = 138,
	MinNullableDoubleBy = 139,
	MaxDouble = 140,
	MaxDoubleBy = 141,
	MaxNullableDouble = 142,
	MaxNullableDoubleBy = 143,
	MinFloat = 144,
	MinFloatBy = 145,
	MinNullableFloat = 146,
	MinNullableFloatBy = 147,
	MaxFloat = 148,
	MaxFloatBy = 149,
	MaxNullableFloat = 150,
	MaxNullableFloatBy = 151,
	MinGeneric = 152,
	MinGenericBy = 153,
	MaxGeneric = 154,
	MaxGenericBy = 155,
	AverageInt = 156,
	AverageNullableInt = 157,
	AverageIntBy = 158,
	AverageNullableIntBy = 159,
	AverageDecimal = 160,
	AverageNullableDecimal = 161,
	AverageDecimalBy = 162,
	AverageNullableDecimalBy = 163,
	AverageLong = 164,
	AverageNullableLong = 165,
	AverageLongBy = 166,
	AverageNullableLongBy = 167,
	AverageDouble = 168,
	AverageNullableDouble = 169,
	AverageDoubleBy = 170,
	AverageNullableDoubleBy = 171,
	AverageFloat = 172,
	AverageNullableFloat = 173,
	AverageFloatBy = 174,
	AverageNullableFloatBy = 175
}

internal interface IListenerLifecycle
{
	void Start();
	void Stop();
}

internal enum ListenState
{
	Inactive = 0,
	Active = 1
}

internal interface IHashable<T>
{
	int ComputeHash(T item);
	bool IsEmpty { get; }
}

internal enum IndexState
{
	Clean = 0,
	Dirty = 1
}

internal interface IIndexRemover<T>
{
	bool Remove(IndexDefinition<T> definition);
}

internal interface IJoinableIndex<T, TKey> : IIndexScanner<T, TKey>, IIndexScanner<T>
{
	/// <summary>
	/// Each overload returns an IOrderedSequence&lt;TResult&gt;, so the join result carries its
	/// ordering through OrderSpec for later operators to use.
	/// </summary>
	IOrderedSequence<TResult> Join<T2, TResult>(IEnumerable<T2> source, C1.LiveLinq.Expressions.Function<T2, TKey> keySelector, JoinSpec<T, T2, TResult> spec);
	IOrderedSequence<TResult> Join<T2, TResult>(IIndexScanner<T2, TKey> source, JoinSpec<T, T2, TResult> spec);
	IOrderedSequence<TResult> GroupJoin<T2, TResult>(IIndexScanner<T2, TKey> source, JoinSpec<T, IEnumerable<T2>, TResult> spec);
	IOrderedSequence<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, C1.LiveLinq.Expressions.Function<T2, TKey> keySelector, JoinSpec<IEnumerable<T>, T2, TResult> spec);
	IOrderedSequence<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, C1.LiveLinq.Expressions.Function<T2, TKey> keySelector, JoinSpec<T, IEnumerable<T2>, TResult> spec);
}

internal interface IFlaggable
{
	bool IsFlagged { get; set; }
}

internal interface IUpdateBatch
{
	void BeginUpdate();
	void EndUpdate();
}

internal enum OptionKind
{
	None = 0,
	Primary = 1,
	Secondary = 2,
	Tertiary = 3,
	Quaternary = 4,
	Quinary = 5,
	Senary = 6
}

namespace C1.LiveLinq
{
	internal interface IItemFactoryProvider
	{
		/// <summary>
		/// The type argument is supplied per call, so one provider can return factories for any
		/// item type.
		/// </summary>
		ItemFactory<T> Provide<T>();
	}

	/// <summary>
	/// Clone builds a component with the given selector and order rather than changing this one,
	/// since both properties have only getters.
	/// </summary>
	internal interface IKeyComponent
	{
		LambdaExpression KeySelector { get; }
		Order Order { get; }
		IKeyComponent Clone(LambdaExpression keySelector, Order order);
		Object ToOrderKey();
	}

	internal interface IKeyComponent<T> : IKeyComponent
	{
		/// <summary>
		/// OrderBy starts an ordering and ThenBy extends one already started, so in a list of keys
		/// the first component uses OrderBy and each later one uses ThenBy.
		/// </summary>
		IOrderedEnumerable<T> OrderBy(IEnumerable<T> source);
		IOrderedEnumerable<T> ThenBy(IOrderedEnumerable<T> source);
	}

	public interface IObservableSource<T> : IEnumerable<T>
	{
		event EventHandler<SourceChangeEventArgs<T>> Changed;

		void EnableItemOrdinals();

		bool SupportsItemOrdinals { get; }
		bool IsDeletedStateAvailable { get; }
		Func<T> CreateNew { get; }
	}

	/// <summary>
	/// No explicit values are given, so Mandatory is 0 and is what an uninitialized field of this
	/// type holds.
	/// </summary>
	public enum IndexingHintAction
	{
		Mandatory,
		Optional,
		UseExistingIndex
	}

	/// <summary>
	/// Unordered is 0, so a default Order means no ordering.
	/// </summary>
	public enum Order
	{
		Unordered,
		Ascending,
		Descending,
		/// <summary>
		/// No order, under the names that the index scans use.
		/// </summary>
		None = Unordered,
		/// <summary>
		/// None and Default are aliases of Unordered, so all three compare equal and are
		/// indistinguishable at run time.
		/// </summary>
		Default = Unordered
	}

	public enum SourceChangeType
	{
		Add,
		Modify,
		Remove,
		Reset
	}

	/// <summary>
	/// Flags values are combined bitwise: ShowTime with ShowCallingMethodName gives 3. Default is
	/// 2, the same bit as ShowCallingMethodName, so the default turns on the calling-method name
	/// but not the time.
	/// </summary>
	[Flags]
	internal enum TraceMessageParameters
	{
		None = 0,
		Default = 2,
		ShowTime = 1,
		ShowCallingMethodName = 2
	}

	#region Transaction handling
	public enum TransactionState
	{
		Open,
		Committing,
		Committed,
		RollingBack,
		RolledBack,
	}

	/// <summary>
	/// Disposable, so a using block covers its lifetime; Scope returns a separate IDisposable for a
	/// narrower region inside it.
	/// </summary>
	public interface ITransaction : IDisposable
	{
		TransactionState State { get; }
		IDisposable Scope();
		void Commit();
		void Rollback();
		bool HasChanges { get; }
	}
	#endregion
}

namespace C1.LiveLinq.DataStructures
{
	internal enum NodeColor
	{
		Red = 0,
		Black = 1
	}
}

namespace C1.LiveLinq.Expressions
{
	/// <summary>
	/// Options combine bitwise: IgnoreOrder together with ParametersByIndex is 3, and None (0)
	/// combined with any value leaves that value unchanged.
	/// </summary>
	[Flags]
	internal enum ExpressionComparisonOptions
	{
		/// <summary>
		/// No special expression comparison options are used.
		/// </summary>
		None = 0x0,
		/// <summary>
		/// Requests expression comparison to treat different but commutative operations as equal.
		/// </summary>
		IgnoreOrder = 0x1,
		/// <summary>
		/// Requests expression comparison to match parameters positionally, ignoring their names.
		/// </summary>
		ParametersByIndex = 0x2,
	}
}

namespace C1.LiveLinq.Indexing
{
	public interface IIndexedSource<T> : IEnumerable<T>
	{
		ScannerCollection<T> Indexes { get; }
	}
}

namespace C1.LiveLinq.Indexing.Search
{
	/// <summary>
	/// Non-generic scanner with object keys. Every query method that takes an Order argument lets
	/// the caller choose the result order per call.
	/// </summary>
	public interface IIndexScanner<T>
	{
		IIndexScanner<T> ParentScanner { get; }
		IndexDefinition<T> Definition { get; }
		IndexQuery<T> All(Order order);
		bool ContainsKey(object key);
		int KeyCount { get; }
		IndexQuery<T> Find(object key);
		IndexQuery<T> FindKeys(IEnumerable keys, Order order);
		IndexQuery<T> FindGreater(object key, bool inclusive, Order order);
		IndexQuery<T> FindLess(object key, bool inclusive, Order order);
		IndexQuery<T> FindBetween(object min, bool minInclusive, object max, bool maxInclusive, Order order);
		IndexQuery<T, string> FindStartingWith(string value, Func<string, bool> keyPredicate, Order order);
		IEnumerable<TResult> Join<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<T, T2, TResult> resultSelector, JoinOperator op);
		IEnumerable<TResult> Join<T2, TResult>(IIndexScanner<T2> source, Func<T, T2, TResult> resultSelector, JoinOperator op);
		IEnumerable<TResult> GroupJoin<T2, TResult>(IIndexScanner<T2> source, Func<T, IEnumerable<T2>, TResult> resultSelector);
		IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<IEnumerable<T>, T2, TResult> resultSelector);
		IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<T, IEnumerable<T2>, TResult> resultSelector);
	}

	/// <summary>
	/// All, ContainsKey, Find and FindKeys are redeclared with typed keys and hide the object-keyed
	/// members. A caller gets the typed forms through this interface and the object forms through
	/// IIndexScanner&lt;T&gt;. The range methods also add a key predicate.
	/// </summary>
	public interface IIndexScanner<T, TKey> : IIndexScanner<T>
	{
		IndexQuery<T, TKey> All(Order order);
		IEnumerable<TKey> Keys(Order order);
		bool ContainsKey(TKey key);
		IndexQuery<T, TKey> Find(TKey key);
		IndexQuery<T, TKey> FindKeys(IEnumerable<TKey> keys, Order order);
		IndexQuery<T, TKey> FindGreater(TKey key, bool inclusive, Func<TKey, bool> keyPredicate, Order order);
		IndexQuery<T, TKey> FindLess(TKey key, bool inclusive, Func<TKey, bool> keyPredicate, Order order);
		IndexQuery<T, TKey> FindBetween(TKey min, bool minInclusive, TKey max, bool maxInclusive, Func<TKey, bool> keyPredicate, Order order);
		IEnumerable<TResult> Join<T2, TResult>(IEnumerable<T2> source, Func<T2, TKey> keySelector, Func<T, T2, TResult> resultSelector, JoinOperator op);
		IEnumerable<TResult> Join<T2, TResult>(IIndexScanner<T2, TKey> source, Func<T, T2, TResult> resultSelector, JoinOperator op);
		IEnumerable<TResult> GroupJoin<T2, TResult>(IIndexScanner<T2, TKey> source, Func<T, IEnumerable<T2>, TResult> resultSelector);
		IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, TKey> keySelector, Func<IEnumerable<T>, T2, TResult> resultSelector);
		IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, TKey> keySelector, Func<T, IEnumerable<T2>, TResult> resultSelector);
	}

	/// <summary>
	/// Equal is 0, so an unset JoinOperator means an equality join.
	/// </summary>
	public enum JoinOperator
	{
		Equal,
		Less,
		LessOrEqual,
		Greater,
		GreaterOrEqual,
		/// <summary>
		/// The equality join, under the names that the index joins use.
		/// </summary>
		Inner = Equal,
		/// <summary>
		/// Inner and InnerJoin are aliases of Equal and cannot be told apart from it at run time.
		/// </summary>
		InnerJoin = Equal
	}
}

namespace C1.LiveLinq.Listeners
{
	internal interface IListener
	{
		void Clear();
	}

	/// <summary>
	/// TItem is contravariant, so a listener of a base item type can be used wherever a listener of
	/// a derived item type is expected.
	/// </summary>
	internal interface IListener<in TItem> : IListener
	{
		void StartListening(TItem item);
		void StopListening(TItem item);
	}
}

namespace C1.LiveLinq.LiveViews
{
	public enum DataBindingMode
	{
		Default = 0,
		WPF = 1,
		WinForms = 2
	}

	internal interface IViewArgument : IDisposable
	{
		void ResetChangePointer();
		Boolean LogHasChanges { get; }
		ViewImpl View { get; }
		void StartListening();
		ViewImpl Owner { get; }
		void RequestChangeNotificationsFor(PropertyPath path);
	}

	/// <summary>
	/// Marked with EditorBrowsable(Never) so that code-completion lists hide it, even though it is
	/// public.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IViewRowItem
	{
		ViewRow GetRow();
		void SetRow(ViewRow row);
		void OnPropertyChanged(string propertyName);
	}

	/// <summary>
	/// Default is 0, so an uninitialized field of this type means Default rather than Deferred or
	/// Immediate.
	/// </summary>
	public enum ViewMaintenanceMode
	{
		Default = 0,
		Deferred = 1,
		Immediate = 2
	}

	public enum ViewOrder
	{
		/// <summary>
		/// Do not preserve the order of items.
		/// </summary>
		NotPreserved = 0,
		/// <summary>
		/// Preserve the order of items where possible (this is a best-effort).
		/// </summary>
		PartiallyPreserved = 1,
		/// <summary>
		/// Ensure that the resulting sequence preserves the order of its input.
		/// </summary>
		Preserved = 2,
		/// <summary>
		/// Not preserved, under the name that the projection views use.
		/// </summary>
		Unordered = NotPreserved
	}

	public enum ViewRowState
	{
		/// <summary>
		/// The row is unmodified.
		/// </summary>
		Unmodified = 0,
		/// <summary>
		/// The row has been modified since it was created.
		/// </summary>
		Modified = 1,
		/// <summary>
		/// The row is newly added.
		/// </summary>
		New = 2,
		/// <summary>
		/// The row was newly added then removed.
		/// </summary>
		Detached = 3
	}
}

namespace C1.LiveLinq.Metadata
{
	internal interface IElementTypeProvider
	{
		Type ElementType { get; }
	}
}

namespace C1.LiveLinq.Optimization.LogicalOperators
{
	/// <summary>
	/// Values are implicit and numbered in declaration order, Relation being 0. Inserting a member
	/// shifts every later value.
	/// </summary>
	internal enum OperatorType
	{
		Relation,
		Selection,   //Where clause operator type
		Projection,  //Select clause operator type
		Join,
		CartesianProduct,
		Expansion,   //SelectMany clause operator type
		Ordering,    //OrderBy clause operator type
		Grouping,
		GroupJoin,
		Aggregation,
		Other,
		Union,
		Concat
	}
}
