using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using System.Reflection;

namespace C1.LiveLinq.AdoNet
{
	/// <summary>
	/// Provides extension methods for ADO.NET types.
	/// </summary>
	[RewriterHintConverter(typeof(AdoNetHintConverter))]
	public static class AdoNetExtensions
	{
		/// <summary>
		/// Creates a <see cref="IndexedDataTable{TRow}"/> based on this <see cref="DataTable"/>.
		/// </summary>
		/// <param name="table">The source <see cref="DataTable"/>.</param>
		/// <returns>An <see cref="IndexedDataTable{TRow}"/>.</returns>
		public static IndexedDataTable<DataRow> AsIndexed(this DataTable table)
		{
			return AsIndexed<DataRow>(table);
		}

		/// <summary>
		/// Creates a <see cref="IndexedDataTable{TRow}"/> based on this <see cref="DataTable"/>.
		/// </summary>
		/// <typeparam name="TRow">The type of the <see cref="DataRow"/>.</typeparam>
		/// <param name="table">The source <see cref="DataTable"/>.</param>
		/// <returns>An <see cref="IndexedDataTable{TRow}"/>.</returns>
		public static IndexedDataTable<TRow> AsIndexed<TRow>(this DataTable table) where TRow : DataRow
		{
			Argument.NotNull(table, "table");
			IndexedDataTable<TRow> observable;
			// The wrapper is cached in the table's ExtendedProperties, so every call for one table
			// returns the same instance. A later call with a different TRow than the first will
			// fail on the cast, because the cached instance keeps its original row type.
			if (table.ExtendedProperties.ContainsKey(TableIndexKey))
				observable = (IndexedDataTable<TRow>)table.ExtendedProperties[TableIndexKey];
			else
			{
				// The DataView has no filter or sort here, so at first it lists every row of the
				// table that is not deleted.
				observable = new IndexedDataTable<TRow>(new DataView(table));
				table.ExtendedProperties.Add(TableIndexKey, observable);
			}
			return observable;
		}

		/// <summary>
		/// A private object key cannot collide with string keys that other code stores in
		/// ExtendedProperties.
		/// </summary>
		internal static readonly object TableIndexKey = new object();

		/// <summary>
		/// Creates a <see cref="IndexedDataTable{TRow}"/> based on this <see cref="TypedTableBase{T}"/>.
		/// </summary>
		/// <typeparam name="TRow">The type of the <see cref="DataRow"/>.</typeparam>
		/// <param name="table">The source <see cref="DataTable"/>.</param>
		/// <returns>An <see cref="IndexedDataTable{TRow}"/>.</returns>
		public static IndexedDataTable<TRow> AsIndexed<TRow>(this TypedTableBase<TRow> table) where TRow : DataRow
		{
			return AsIndexed<TRow>((DataTable)table);
		}

		/// <summary>
		/// Creates a LiveView from this <see cref="DataTable"/>.
		/// </summary>
		/// <param name="table">The source <see cref="DataTable"/>.</param>
		/// <returns>A new view.</returns>
		/// <remarks>
		/// The <see cref="View{T}"/> created as a result of calling this method is called a "Live View".
		/// Live Views can transparently intercept changes to the underlying data source so that the 
		/// same view instance can be repeatedly queried after such changes to produced updated results.
		/// For more information about Live Views, see the Overview topic.
		/// </remarks>
		public static View<DataRow> AsLive(this DataTable table)
		{
			return AsLive<DataRow>(table);
		}

		/// <summary>
		/// Creates a LiveView from a this <see cref="DataTable"/>.
		/// </summary>
		/// <typeparam name="TRow">The type of the <see cref="DataRow"/>.</typeparam>
		/// <param name="table">The source <see cref="DataTable"/>.</param>
		/// <returns>A new <see cref="View{T}"/>.</returns>
		/// <remarks>
		/// The <see cref="View{T}"/> created as a result of calling this method is called a "Live View".
		/// Live Views can transparently intercept changes to the underlying data source so that the 
		/// same view instance can be repeatedly queried after such changes to produced updated results.
		/// For more information about Live Views, see the Overview topic.
		/// </remarks>
		public static View<TRow> AsLive<TRow>(this DataTable table) where TRow : DataRow
		{
			// AsLive goes through AsIndexed, so all live views on one table share a single wrapper
			// and its indexes.
			return table.AsIndexed<TRow>().AsLive();
		}

		/// <summary>
		/// Creates a LiveView from a this <see cref="TypedTableBase{T}"/>.
		/// </summary>
		/// <typeparam name="TRow">The type of the <see cref="DataRow"/>.</typeparam>
		/// <param name="table">The source <see cref="DataTable"/>.</param>
		/// <returns>A new <see cref="View{T}"/>.</returns>
		/// <remarks>
		/// The <see cref="View{T}"/> created as a result of calling this method is called a "Live View".
		/// Live Views can transparently intercept changes to the underlying data source so that the 
		/// same view instance can be repeatedly queried after such changes to produced updated results.
		/// For more information about Live Views, see the Overview topic.
		/// </remarks>
		public static View<TRow> AsLive<TRow>(this TypedTableBase<TRow> table) where TRow : DataRow
		{
			return AsLive<TRow>((DataTable)table);
		}

		/// <summary>
		/// Provides a rewriter-hint implementation for extension methods in System.Data.DataRowExtensions.
		/// </summary>
		internal sealed class AdoNetHintConverter : HintConverter
		{
			public override ConversionResult Convert(ref Expression expression)
			{
				// This converter is only attached to calls of the three-argument IndexedField
				// overloads. The arguments are therefore the row, the column selector and the hint
				// action, and the cast is never null.
				var methodCallExpression = expression as MethodCallExpression;

				// The overload is chosen by the static type of the column argument (int, string or
				// DataColumn). The call is rewritten to the matching DataRowExtensions.Field
				// method with the same generic argument.
				var fieldMethodToUse = s_fieldMethods[methodCallExpression.Arguments[1].Type];
				var currentMethod = fieldMethodToUse.MakeGenericMethod(methodCallExpression.Method.GetGenericArguments());
				expression = Expression.Call(null, currentMethod, methodCallExpression.Arguments[0], methodCallExpression.Arguments[1]);
				// The action argument is evaluated now, while the tree is being rewritten. It must
				// therefore be computable without a row.
				return Hints.Indexers(methodCallExpression.Arguments[2].Eval<IndexingHintAction>());
			}

			/// <summary>
			/// This maps each two-parameter Field overload by its second parameter type. For
			/// example, string maps to Field&lt;T&gt;(DataRow, string).
			/// </summary>
			private static readonly Dictionary<Type, MethodInfo> s_fieldMethods =
				typeof(DataRowExtensions).GetMember("Field").OfType<MethodInfo>()
					.Where(m => m.GetParameters().Length == 2)
					.ToDictionary(m => m.GetParameters()[1].ParameterType);

			/// <summary>
			/// Only the three-parameter overloads are mapped, keyed the same way, so a call that
			/// has no action gets its full form.
			/// </summary>
			private static readonly Dictionary<Type, MethodInfo> s_fullIndexedMethods =
				typeof(AdoNetExtensions).GetMember("IndexedField").OfType<MethodInfo>()
					.Where(m => m.GetParameters().Length == 3)
					.ToDictionary(m => m.GetParameters()[1].ParameterType);

			protected override Expression FixVariableSettingCore(Expression expression)
			{
				var methodCallExpression = expression as MethodCallExpression;
				var methodInfo = s_fullIndexedMethods[methodCallExpression.Arguments[1].Type];
				return FixVariableSettingWorker(methodCallExpression, methodInfo);
			}
		}

		/// <summary>
		/// Mimics the behavior of <see cref="DataRowExtensions.Field{T}(DataRow, string)"/>, but marks the field as indexed.
		/// </summary>
		/// <typeparam name="T">The field's type.</typeparam>
		/// <param name="row">The <see cref="DataRow"/>.</param>
		/// <param name="columnIndex">Index of the column.</param>
		/// <returns>The field's value.</returns>
		public static T IndexedField<T>(this DataRow row, int columnIndex)
		{
			// These methods are only markers inside query expressions and are replaced before
			// execution. A direct call always throws.
			throw Hints.Fault(MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// Mimics the behavior of <see cref="DataRowExtensions.Field{T}(DataRow, DataColumn)"/>, but marks the field as indexed.
		/// </summary>
		/// <typeparam name="T">The field's type.</typeparam>
		/// <param name="row">The <see cref="DataRow"/>.</param>
		/// <param name="column">The <see cref="DataColumn"/>.</param>
		/// <returns>The field's value.</returns>
		public static T IndexedField<T>(this DataRow row, DataColumn column)
		{
			throw Hints.Fault(MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// Mimics the behavior of <see cref="DataRowExtensions.Field{T}(DataRow, string)"/>, but marks the field as indexed.
		/// </summary>
		/// <typeparam name="T">The field's type.</typeparam>
		/// <param name="row">The <see cref="DataRow"/>.</param>
		/// <param name="columnName">The column name.</param>
		/// <returns>The field's value.</returns>
		public static T IndexedField<T>(this DataRow row, string columnName)
		{
			throw Hints.Fault(MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// Mimics the behavior of <see cref="DataRowExtensions.Field{T}(DataRow, int)" />, but marks the field as indexed.
		/// </summary>
		/// <typeparam name="T">The field's type.</typeparam>
		/// <param name="row">The <see cref="DataRow" />.</param>
		/// <param name="columnIndex">Index of the column.</param>
		/// <param name="action">The <see cref="IndexingHintAction" /> to use for the resulting indexed access.</param>
		/// <returns>The field's value.</returns>
		public static T IndexedField<T>(this DataRow row, int columnIndex, IndexingHintAction action)
		{
			throw Hints.Fault(MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// Mimics the behavior of <see cref="DataRowExtensions.Field{T}(DataRow, DataColumn)" />, but marks the field as indexed.
		/// </summary>
		/// <typeparam name="T">The field's type.</typeparam>
		/// <param name="row">The <see cref="DataRow" />.</param>
		/// <param name="column">The <see cref="DataColumn" />.</param>
		/// <param name="action">The <see cref="IndexingHintAction" /> to use for the resulting indexed access.</param>
		/// <returns>The field's value.</returns>
		public static T IndexedField<T>(this DataRow row, DataColumn column, IndexingHintAction action)
		{
			throw Hints.Fault(MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// Mimics the behavior of <see cref="DataRowExtensions.Field{T}(DataRow, string)" />, but marks the field as indexed.
		/// </summary>
		/// <typeparam name="T">The field's type.</typeparam>
		/// <param name="row">The <see cref="DataRow" />.</param>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="action">The <see cref="IndexingHintAction" /> to use for the resulting indexed access.</param>
		/// <returns>The field's value.</returns>
		public static T IndexedField<T>(this DataRow row, string columnName, IndexingHintAction action)
		{
			throw Hints.Fault(MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// Only tables that already have a cached wrapper are affected. A wrapper created during a
		/// batch is not told about the batch. If one is created before EndUpdate, it receives an
		/// EndUpdate without a matching BeginUpdate.
		/// </summary>
		private static void BeginEndUpdateCore(DataSet dataSet, bool begin)
		{
			foreach (DataTable table in dataSet.Tables)
			{
				// this depends on the BeginUpdate() and EndUpdate() calls being nested correctly
				if (table.ExtendedProperties.Contains(TableIndexKey))
				{
					var indexedTable = table.ExtendedProperties[TableIndexKey] as IUpdateBatch;
					if (begin)
					{
						indexedTable.BeginUpdate();
					}
					else
					{
						indexedTable.EndUpdate();
					}
				}
			}
		}

		internal static readonly object DataSetUpdateKey = new object();

		/// <summary>
		/// Enter a batch update state for the source DataSet to suppress all change notifications.
		/// </summary>
		/// <param name="dataSet">The dataSet.</param>
		/// <remarks>
		/// 	<para>This should be used in pair with <see cref="EndUpdate" />.</para>
		/// 	<para>
		/// 		While you are in the state (which means after you call <see cref="BeginUpdate" />
		/// 		and before you call <see cref="EndUpdate" />), the source dataSet will suppress
		/// 		all change notifications, so that derived view could be better optimized.
		/// 	</para>
		/// </remarks>
		public static void BeginUpdate(this DataSet dataSet)
		{
			Argument.NotNull(dataSet, "dataSet");
			// The nesting depth is kept in the DataSet's ExtendedProperties. A missing entry
			// counts as depth 0.
			int count = 0;
			if (dataSet.ExtendedProperties.ContainsKey(DataSetUpdateKey))
			{
				count = (int)dataSet.ExtendedProperties[DataSetUpdateKey];
			}

			// Only the outermost BeginUpdate reaches the tables. For example, Begin, Begin, End,
			// End suspends once and resumes once.
			if (count == 0)
			{
				BeginEndUpdateCore(dataSet, true);
			}

			dataSet.ExtendedProperties[DataSetUpdateKey] = ++count;            
		}

		/// <summary>
		/// Exit the batch update state for the source DataSet.
		/// </summary>
		/// <param name="dataSet">The dataSet.</param>
		/// <remarks>
		/// <para>
		/// This should be used in pair with <see cref="BeginUpdate" />.
		/// </para>
		/// </remarks>
		public static void EndUpdate(this DataSet dataSet)
		{
			Argument.NotNull(dataSet, "dataSet");
			int count = 0;
			if (dataSet.ExtendedProperties.ContainsKey(DataSetUpdateKey))
			{
				count = (int)dataSet.ExtendedProperties[DataSetUpdateKey];
			}

			// An EndUpdate without a matching BeginUpdate does nothing, so the depth never drops
			// below zero.
			if (count == 0) return;
			dataSet.ExtendedProperties[DataSetUpdateKey] = --count;
			if (count == 0)
			{
				BeginEndUpdateCore(dataSet, false);
			}
		}
	}
}
