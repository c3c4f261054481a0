/*
 * Backs a group-by dialog: a bindable list of group rows that starts with one empty row, plus a
 * maintain-hierarchy flag read from the view's current group definition. On confirm, each row
 * whose type is not None becomes a group object, and the list is applied to the view through a
 * command before the dialog closes. Resetting first undoes the view's group definition.
 */
using C1.GanttView;
using C1.WPF.GanttView;
using System;
using System.Linq;
using System.Collections.Generic;
using C1.WPF;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;

internal class GroupByViewModel : DialogViewModel
{
	private bool isMaintain;
	private BindingList<GroupItem> groupItems;

	public BindingList<GroupItem> GroupItemsSource
	{
		get
		{
			return groupItems;
		}
	}

	public bool IsMaintain
	{
		get
		{
			return isMaintain;
		}
		set
		{
			if (isMaintain != value)
			{
				isMaintain = value;
				OnPropertyChanged("IsMaintain");
			}
		}
	}
	public GroupByViewModel(C1GanttView gView) : base(gView)
	{
		groupItems = new BindingList<GroupItem>();
		groupItems.Add(new GroupItem());
		isMaintain = gView.GroupDefinition.MaintainHierarchy;
	}
	/// <summary>
	/// Each group sorts ascending when IsAscend is null. Status groups use the progress line's
	/// status date, or today when none is set. Types without a case return null.
	/// </summary>
	private BaseGroup getBaseGroup(GroupItem gData)
	{
		switch (gData.Type)
		{
			case GroupType.ConstraintType:
				return new ConstraintTypeGroup((gData.IsAscend.HasValue ? gData.IsAscend.Value : true));
			case GroupType.Duration:
				return new DurationGroup((gData.IsAscend.HasValue ? gData.IsAscend.Value : true));
			case GroupType.Milestones:
				return new MilestonesGroup((gData.IsAscend.HasValue ? gData.IsAscend.Value : true));
			case GroupType.Resource:
				return new ResourceGroup((gData.IsAscend.HasValue ? gData.IsAscend.Value : true));
			case GroupType.Status:
				var date = view.ProgressLine.StatusDate ?? DateTime.Today;
				return new StatusGroup(date, gData.IsAscend.HasValue ? gData.IsAscend.Value : true);
			case GroupType.TaskComplete:
				return new TaskCompleteGroup((gData.IsAscend.HasValue ? gData.IsAscend.Value : true));
			case GroupType.TaskMode:
				return new TaskModeGroup((gData.IsAscend.HasValue ? gData.IsAscend.Value : true));
			case GroupType.CustomField:
				return new CustomFieldGroup(gData.FieldName, (gData.IsAscend.HasValue ? gData.IsAscend.Value : true));
			default:
				return null;
		}
	}
	internal override void Confirm(object parameter)
	{
		List<BaseGroup> baseGroups = new List<BaseGroup>();
		foreach(var data in groupItems)
		{
			if(data.Type != GroupType.None)
			{
				// Rows left at None are skipped.
				baseGroups.Add(getBaseGroup(data));
			}
		}
		var command = new ApplyGroupsCommand(view);
		command.showEditGroupDefinition(baseGroups, isMaintain);
		command.Execute();
		CloseCommand.Execute(parameter);
	}
	/// <summary>
	/// Closes the first open combo box and returns false; returns true when none was open.
	/// </summary>
	internal override bool TryCloseDropDowns(UserControl content)
	{
		GroupByEditor editor = content as GroupByEditor;
		var comboxs = editor.GetChildren<C1.WPF.C1ComboBox>().Where(c => c.IsDropDownOpen);
		if (comboxs.Count() > 0)
		{
			comboxs.First().IsDropDownOpen = false;
			return false;
		}
		return true;
	}

    internal override void ResetGroups()
    {
        // Undoes the view's group definition before the base reset runs.
        view.UndoGroupDefinition();
        base.ResetGroups();
    }
}
