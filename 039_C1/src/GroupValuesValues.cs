/*
 * Provides script values for group page numbers and group page counts, plus the PageBinding they
 * are bound with. Bind takes a PageBinding holding the rendering fragment and a group context, and
 * the first argument may switch to another group. Bind then returns a holder. That holder asks the
 * group context for the page number or count only when its GetValue runs, so the result follows
 * the page layout done after binding.
 */
using C1.WPF.FlexReport;
using C1.WPF.Document;

internal abstract class GroupPageValueBase : ValueHolder, ScriptCallable
{
	private C1FlexReport thisReport;

	protected abstract object CreateResult(RenderFragment rf, EvaluationContext groupContext);

	public GroupPageValueBase(C1FlexReport rep)
	{
		thisReport = rep;
	}

	/// <summary>
	/// Resolves the argument in this order: a Group, then a name, then a number used as an index
	/// into the report's groups. A string such as "2" is therefore looked up as a name. The number
	/// is truncated, so 1.7 selects Groups[1]. A group with no context here throws ScriptException,
	/// and so does any other kind of argument.
	/// </summary>
	private EvaluationContext CheckGroup(ScriptEvaluator context, EvaluationContext groupContext, object param)
	{
		Group group = param as Group;
		if (group != null)
		{
			EvaluationContext g = groupContext.GetGroupContextValue(group);
			if (g == null)
			{
				throw new ScriptException(string.Format(Strings.ScriptEngineGroupNotFoundForGroupPageValue, group.Name));
			}
			return g;
		}

		string s = param as string;
		if (s != null)
		{
			EvaluationContext g = groupContext.GetGroupContextValue(s);
			if (g == null)
			{
				throw new ScriptException(string.Format(Strings.ScriptEngineGroupNotFoundForGroupPageValue, s));
			}
			return g;
		}

		double n;
		if (ScriptEvaluator.TryGetDouble(param, context.Culture, true, out n))
		{
			group = thisReport.Groups[(int)n];
			EvaluationContext g = groupContext.GetGroupContextValue(group);
			if (g == null)
			{
				throw new ScriptException(string.Format(Strings.ScriptEngineGroupNotFoundForGroupPageValue, group.Name));
			}
			return g;
		}

		throw new ScriptException(string.Format(Strings.ScriptEngineInvalidGroupIdentifierUsedInGroupPageValue, param));
	}

	public object ToDisplayText()
	{
		return "";
	}

	public object Bind(ScriptEvaluator context, object thisValue, params object[] parameters)
	{
		// thisValue must be a PageBinding, or this cast throws.
		PageBinding callParams = (PageBinding)thisValue;
		if (callParams.GroupContext == null)
		{
			throw new ScriptException(Strings.ScriptEngineInvalidUsingOfGroupPageValue);
		}

		EvaluationContext groupContext = callParams.GroupContext;

		if (parameters != null && parameters.Length > 0)
		{
			object value = parameters[0];
			// A missing or null first argument keeps the binding's own group context.
			if (value != null)
			{
				groupContext = CheckGroup(context, groupContext, value);
			}
		}
		return CreateResult(callParams.Fragment, groupContext);
	}

	public object Value(ScriptNode arg)
	{
		return 1;
	}

	public object GetValue()
	{
		return 1;
	}
}

internal class GroupPageByFirst : GroupPageValueBase
{
	public GroupPageByFirst(C1FlexReport rep)
		: base(rep)
	{
	}

	protected override object CreateResult(RenderFragment rf, EvaluationContext groupContext)
	{
		// No page number is computed here. GroupPageItem asks the group context for it on each
		// read.
		return new GroupPageItem { Fragment = rf, GroupContext = groupContext };
	}

	private class GroupPageItem : ValueHolder
	{
		public RenderFragment Fragment;
		public EvaluationContext GroupContext;

		public object GetValue()
		{
			return GroupContext.GetPageNumber(Fragment);
		}
	}
}

internal class GroupPagesValue : GroupPageValueBase
{
	public GroupPagesValue(C1FlexReport rep)
		: base(rep)
	{
	}

	protected override object CreateResult(RenderFragment rf, EvaluationContext groupContext)
	{
		// As with group pages, the count is taken from the group context each time the holder is
		// read.
		return new GroupPagesItem { Fragment = rf, GroupContext = groupContext };
	}

	private class GroupPagesItem : ValueHolder
	{
		public RenderFragment Fragment;
		public EvaluationContext GroupContext;

		public object GetValue()
		{
			return GroupContext.GetPageCount(Fragment);
		}
	}
}

/// <summary>
/// Pairs the fragment where a value is shown with its group context. It is passed to Bind as
/// thisValue.
/// </summary>
internal class PageBinding
{
	public RenderFragment Fragment;
	public EvaluationContext GroupContext;

	public PageBinding(RenderFragment f, EvaluationContext d)
	{
		Fragment = f;
		GroupContext = d;
	}
}
