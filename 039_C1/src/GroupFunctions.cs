/*
 * Gives scripts facts about the current record of a group scope: its value, its 1-based position
 * in its list, and the size of that list. Each function keeps the report context it was built
 * with. Value() uses that context's current scope, while Value(arg) first walks up the scope chain
 * to the scope the argument names, matching a string case-insensitively by name and any other
 * value with == against the scope's Source. The chosen scope must be a GroupScope, otherwise a
 * ScriptException is thrown; its Record is then passed to the subclass.
 */
using System;
using System.Collections.Generic;
using C1.WPF.FlexReport;

internal abstract class GroupFunctionBase
{
    private ReportScriptContext _scriptNode;
    public GroupFunctionBase(ReportScriptContext node)
    {
        _scriptNode = node;
    }

    private DataScope GetExplicitScope(DataScope currentScope, object groupExpression)
    {
        if (groupExpression == null) return currentScope;
        DataScope scope;
        string groupName = groupExpression as string;
        if (groupName != null)
        {
            for (scope = currentScope; scope != null; scope = scope.Parent)
            {
                if (string.Compare(scope.Name, groupName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    break;
                }
            }
        }
        else
        {
            for (scope = currentScope; scope != null; scope = scope.Parent)
            {
                if (scope.Source == groupExpression) break;
            }
        }
        if (scope == null)
        {
            // No scope in the chain matched the argument.
            throw new ScriptException(Strings.ScriptEngineDataScopeNotFound, new object[] { groupExpression });
        }
        return scope;
    }

    protected object EvaluateGroup(ReportScriptContext node, ScriptNode field)
    {
        // Get right current data scope.
        DataScope currentScope = node.CurrentScope;

        if (field != null)
        {
            currentScope = GetExplicitScope(currentScope, field.Evaluate());
        }
        GroupScope groupScope = currentScope as GroupScope;
        // Must be a group scope.
        if (null == groupScope)
        {
            throw new ScriptException(Strings.ScriptEngineNotGroupDataScope, new object[] { currentScope });
        }
        return ComputeFromItem(groupScope.Record);
    }

    protected abstract object ComputeFromItem(DataRecord record);

    public object Value()
    {
        return EvaluateGroup(_scriptNode, null);
    }
    public object Value(ScriptNode arg)
    {
        return EvaluateGroup(_scriptNode, arg);
    }
}


internal class GroupValue : GroupFunctionBase
{
    public GroupValue(ReportScriptContext node) : base(node)
    {
    }
    protected override object ComputeFromItem(DataRecord record)
    {
        return record.Value;
    }
}
internal class GroupRowNumber : GroupFunctionBase
{
    public GroupRowNumber(ReportScriptContext node) : base(node)
    {
    }
    protected override object ComputeFromItem(DataRecord record)
    {
        // IndexOf gives a 0-based position, so the first record returns 1 and the third returns 3.
        return record.List.IndexOf(record) + 1;
    }
}

internal class GroupCount : GroupFunctionBase
{
    public GroupCount(ReportScriptContext node) : base(node)
    {
    }
    protected override object ComputeFromItem(DataRecord record)
    {
        return record.List.Count;
    }
}
