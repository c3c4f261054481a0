/*
 * Backs a dialog that edits per-field text styles (background and foreground color, font family,
 * style, weight and size, underline, strikethrough) for the tasks selected in a Gantt view. The
 * constructor builds the list of selectable fields and clones the selected task's field styles
 * into a working cache. It then picks what to edit from how many grid columns are selected: all
 * visible columns, a single column, or a span of several. Every editing property reads and writes
 * the current field style, which is one of the cached objects, and the first edit marks the dialog
 * as changed. Confirm passes the cache to an apply command for the selected tasks and then closes
 * the dialog.
 */
using System.Windows.Media;
using C1.GanttView;
using C1.WPF.GanttView;
using System;
using System.Linq;
using System.Collections.Generic;
using C1.WPF;
using System.Windows;
using C1.WPF.Localization;
using System.Windows.Controls;
using C1.WPF.FlexGrid;

internal class FieldStylesViewModel : DialogViewModel
{
	/// <summary>
	/// True when one field is chosen through the combo box; false when several columns were
	/// selected, in which case their names are shown as text instead.
	/// </summary>
	private bool usesFieldComboBox;
	/// <summary>
	/// Set by intChange on the first edit and not cleared here; while set, the select-all option is
	/// disabled and reads as checked.
	/// </summary>
	private bool isStyleChanged;
	private bool isSelectedAllChecked;
	private string mulitTaskNames;
	private ComboItem mCurrentFieldStyleData;
	private Task[] tasks;
	private System.Windows.TextDecorationCollection textDecorations;
	private List<ComboItem> mData;
	/// <summary>
	/// Working copies of field styles; getFieldStyle moves each style it touches to the end, and
	/// Confirm applies the whole list.
	/// </summary>
	private List<FieldStyle> fieldStylesCache;
	private FieldStyle currentFieldStyle;
	/// <summary>
	/// Clone of the task's style whose Field is All or whose FieldName is null, if there is one; it
	/// is the color fallback and the template for fields with no cached style.
	/// </summary>
	private FieldStyle orginalFieldStyle;

	public string FieldLabelText
	{
		get
		{
			if (usesFieldComboBox)
			{
				return C1Localizer.GetString("C1.WPF.GanttView.4", "FieldStylesDialog", "Text_Field", "Field:");
			}
			else
			{
				return C1Localizer.GetString("C1.WPF.GanttView.4", "FieldStylesDialog", "Text_Fields", "Fields:");
			}
		}
	}
	public String MulitTaskNames
	{
		get { return mulitTaskNames; }
	}
	public List<ComboItem> FieldStylesData
	{
		get { return mData; }
	}
	public Visibility ComboBoxVisibility => usesFieldComboBox ? Visibility.Visible : Visibility.Collapsed;

	public Visibility TextBlockVisibility => usesFieldComboBox ? Visibility.Collapsed : Visibility.Visible;

	public bool SelectedAllEnable
	{
		get { return !isStyleChanged; }
	}
	public bool SelectedAllChecked
	{
		get { return isSelectedAllChecked || isStyleChanged; }
		set
		{
			isSelectedAllChecked = value;
			OnPropertyChanged("SelectedAllChecked");
		}
	}
	public Color BackgroundColor
	{
		get
		{
			// Falls back from the current style to the all-fields style, then to the view's
			// background brush, using white when that brush is not a solid color.
			if (currentFieldStyle.IsChangedBackColor())
			{
				return currentFieldStyle.BackgroundColor;
			}
			if (orginalFieldStyle != null && orginalFieldStyle.IsChangedBackColor())
			{
				return orginalFieldStyle.BackgroundColor;
			}
			return ((view.Background as SolidColorBrush) == null) ? Colors.White : (view.Background as SolidColorBrush).Color;
		}
		set
		{
			// intChange runs before the equality check, so even re-setting the same color marks
			// the dialog as changed.
			intChange();
			if (currentFieldStyle.BackgroundColor != value)
			{
				currentFieldStyle.BackgroundColor = value;
				OnPropertyChanged("BackgroundColor");
			}
		}
	}
	public Color ForegroundColor
	{
		get
		{
			if (currentFieldStyle.IsChangedForeColor())
			{
				return currentFieldStyle.ForegroundColor;
			}
			if (orginalFieldStyle != null && orginalFieldStyle.IsChangedForeColor())
			{
				return orginalFieldStyle.ForegroundColor;
			}
			// The last fallback is the grid's foreground brush, or white when it is not a solid
			// color.
			return (view.Grid.Foreground as SolidColorBrush) == null ? Colors.White : (view.Grid.Foreground as SolidColorBrush).Color;
		}
		set
		{
			intChange();
			if (currentFieldStyle.ForegroundColor != value)
			{
				currentFieldStyle.ForegroundColor = value;
				OnPropertyChanged("ForegroundColor");
			}
		}
	}
	public System.Windows.FontStyle FieldStyleFontStyle
	{
		get
		{
			return currentFieldStyle.FontStyle;
		}
		set
		{
			if (currentFieldStyle.FontStyle != value)
			{
				intChange();
				currentFieldStyle.FontStyle = value;
				OnPropertyChanged("FieldStyleFontStyle");
			}
		}
	}
	public FontWeight FieldStyleFontWeight
	{
		get
		{
			return currentFieldStyle.FontWeight;
		}
		set
		{
			if (currentFieldStyle.FontWeight != value)
			{
				intChange();
				currentFieldStyle.FontWeight = value;
				OnPropertyChanged("FieldStyleFontWeight");
			}
		}
	}
	public FontFamily FieldStyleFontFamily
	{
		get
		{
			return currentFieldStyle.FontFamily;
		}
		set
		{
			// Families are compared by their Source string, so two FontFamily objects for the same
			// face count as equal.
			if (!currentFieldStyle.FontFamily.Source.Equals(value.Source))
			{
				intChange();
				currentFieldStyle.FontFamily = value;
				OnPropertyChanged("FieldStyleFontFamily");
			}
		}
	}
	public double FieldStyleFontSize
	{
		get
		{
			return currentFieldStyle.FontSize;
		}
		set
		{
			if (currentFieldStyle.FontSize != value)
			{
				intChange();
				currentFieldStyle.FontSize = value;
				OnPropertyChanged("FieldStyleFontSize");
			}
		}
	}
	public System.Windows.TextDecorationCollection TextDecorations
	{
		get
		{
			return textDecorations;
		}
		set
		{
			// Setting null and notifying before assigning the new value means listeners always see
			// a change, even when the same collection object is assigned again.
			textDecorations = null;
			OnPropertyChanged("TextDecorations");
			textDecorations = value;
			OnPropertyChanged("TextDecorations");
		}
	}
	public bool Underline
	{
		get
		{
			return currentFieldStyle.Underline;
		}
		set
		{
			if (currentFieldStyle.Underline != value)
			{
				intChange();
				currentFieldStyle.Underline = value;
				// Underline and strikethrough are merged into the style's TextDecorations, which
				// the property above republishes.
				TextDecorations = currentFieldStyle.TextDecorations;
				OnPropertyChanged("Underline");
			}
		}
	}
	public bool Strikethrough
	{
		get
		{
			return currentFieldStyle.Strikethrough;
		}
		set
		{
			if (currentFieldStyle.Strikethrough != value)
			{
				intChange();
				currentFieldStyle.Strikethrough = value;
				TextDecorations = currentFieldStyle.TextDecorations;
				OnPropertyChanged("Strikethrough");
			}
		}
	}
	public ComboItem CurrentField
	{
		get
		{
			return mCurrentFieldStyleData;
		}
		set
		{
			mCurrentFieldStyleData = value;
			// Choosing a field loads or creates its style and re-raises every style property so
			// the editors show it.
			setCurrentFieldStyle(getFieldStyle(value));
			OnPropertyChanged("CurrentField");
		}
	}

	/// <summary>
	/// Visible when at least two tasks are selected; otherwise Hidden, which keeps its layout
	/// space.
	/// </summary>
	public Visibility ShowApplyAllTasks => tasks.Count() >= 2 ? Visibility.Visible : Visibility.Hidden;

	public ICollection<FontFamily> SystemFontFamily
	{
		get
		{
			return Fonts.SystemFontFamilies;
		}
	}

	public List<FontStyle> SystemFontStyles
	{
		get
		{
			// A new list is built on each read.
			return CreateFontStyles();
		}
	}

	public List<FontWeight> SystemFontWeights
	{
		get
		{
			return CreateFontWeight();
		}
	}


	public FieldStylesViewModel(C1GanttView gView)
	   : base(gView)
	{
		// Must run first: the branches below index mData.
		CreateFiledData();
		fieldStylesCache = new List<FieldStyle>();
		tasks = view.GetSelectedTasks();
		orginalFieldStyle = null;
		// Every style is cloned into the cache, and the all-fields style is also kept separately
		// as orginalFieldStyle.
		foreach (FieldStyle fieldStyle in view.SelectedTask.FieldStyles)
		{
			if (fieldStyle.Field == StyleField.All || fieldStyle.FieldName == null)
				orginalFieldStyle = fieldStyle.Clone();
			fieldStylesCache.Add(fieldStyle.Clone());
		}
		var selectedRange = view.Grid.Selection;
		var selectedCols = view.Columns.Where(col => col.Visible);
		// The branch depends on the selected column span. For example, with 5 visible columns a
		// span of 5 edits the All item, a span of 1 edits that column's field, and a span of 3
		// lists the three field names as text.
		usesFieldComboBox = true;
		if (selectedRange.ColumnSpan.Equals(selectedCols.Count()))
		{
			CurrentField = mData[0];
		}
		else if (selectedRange.ColumnSpan < 2)
		{
			// LeftColumn is used as a position within the visible columns only.
			BaseColumn selCol = selectedCols.ToArray()[selectedRange.LeftColumn];
			CurrentField = getCurrentCSFieldStyle(selCol);
		}
		else
		{
			usesFieldComboBox = false;
			List<string> fieldNames = new List<string>();
			for (int i = selectedRange.LeftColumn; i <= selectedRange.RightColumn; i++)
			{
				// Each column's style is fetched so that it exists in the cache; columns that map
				// to All are left out of the displayed names.
				var fieldStyle = getCurrentCSFieldStyle(selectedCols.ToArray()[i]);
				if (!fieldStyle.Value.Equals(StyleField.All))
				{
					fieldNames.Add(fieldStyle.Name);
				}
				getFieldStyle(fieldStyle);
			}
			mulitTaskNames = string.Join(",", fieldNames.ToArray());
			// The last cache entry is the style the loop touched last, because getFieldStyle moves
			// each style it returns to the end.
			setCurrentFieldStyle(fieldStylesCache.Last());
		}
		// Seeds the preview decorations from whichever style ended up current.
		textDecorations = currentFieldStyle.TextDecorations;
	}

	/// <summary>
	/// Maps a grid column to its combo item. Property columns match on the integer value of their
	/// task property against StyleField, and custom columns match on name; for example, a property
	/// column whose Property has the same integer value as StyleField.Duration returns the Duration
	/// item. Anything unmatched maps to the All item at index 0.
	/// </summary>
	private ComboItem getCurrentCSFieldStyle(BaseColumn column)
	{
		foreach (var item in mData)
		{

			if (column is TaskPropertyColumn && ((int)(StyleField)item.Value).Equals((int)(column as TaskPropertyColumn).Property))
			{
				return item;

			}
			else if (column is CustomFieldColumn && item.Name.Equals((column as CustomFieldColumn).Name))
			{
				return item;
			}
		}
		return mData[0];
	}
	private void setCurrentFieldStyle(FieldStyle fieldStyle)
	{
		currentFieldStyle = fieldStyle;
		OnPropertyChanged("BackgroundColor");
		OnPropertyChanged("ForegroundColor");
		OnPropertyChanged("FieldStyleFontFamily");
		OnPropertyChanged("FieldStyleFontStyle");
		OnPropertyChanged("FieldStyleFontWeight");
		OnPropertyChanged("FieldStyleFontSize");
		OnPropertyChanged("Underline");
		OnPropertyChanged("Strikethrough");
	}
	/// <summary>
	/// Resolves a style in this order: the last cached style whose FieldName is null or equals the
	/// item's name; otherwise a clone of the all-fields style; otherwise a newly created style.
	/// Whatever is returned is placed at the end of the cache.
	/// </summary>
	private FieldStyle getFieldStyle(ComboItem fieldData)
	{
		if (orginalFieldStyle != null)
		{
			// Retargets the stored all-fields style to the chosen field, so clones taken from it
			// carry that field and name.
			orginalFieldStyle.Field = (StyleField)fieldData.Value;
			orginalFieldStyle.FieldName = fieldData.Name;
		}
		var cachedStyles = fieldStylesCache.Where(fs => (fs.FieldName == null || fs.FieldName.Equals(fieldData.Name)));
		FieldStyle fieldStyle = cachedStyles.ToArray().Count() > 0 ? cachedStyles.ToArray().Last() : orginalFieldStyle != null ? orginalFieldStyle.Clone() : null;
		if(fieldStyle == null)
		{
			fieldStyle = FieldStyleCollection.CreateFieldStyle((StyleField)fieldData.Value, fieldData.Name);
			if (tasks.Length == 1)
			{
				var task = tasks[0];
				// For a single summary task, group task or the project summary, a new style starts
				// from the view's fonts: group fonts for SummaryTask2, summary fonts otherwise.
				if (task is SummaryTask2 || task.Summary || task.Equals(view.ProjectSummary))
				{
					fieldStyle.FontFamily = task is SummaryTask2 ? view.GroupFontFamily : view.SummaryFontFamily;
					fieldStyle.FontSize = task is SummaryTask2 ? view.GroupFontSize : view.SummaryFontSize;
					fieldStyle.FontWeight = task is SummaryTask2 ? view.GroupFontWeight : view.SummaryFontWeight;
				}
			}
		}
		if(fieldStyle != null)
		{
			if (fieldStyle.Field.Equals(StyleField.All))
			{
				// Choosing an All style drops every per-field entry, so only the all-fields style
				// is left to apply.
				fieldStylesCache.Clear();
			}
			// Removing and re-adding moves the style to the end of the cache.
			if (fieldStylesCache.Contains(fieldStyle))
			{
				fieldStylesCache.Remove(fieldStyle);
				fieldStylesCache.Add(fieldStyle);
			}
			else
			{
				fieldStylesCache.Add(fieldStyle);
			}
		}
		return fieldStyle;
	}
	private List<FontStyle> CreateFontStyles()
	{
		return new List<FontStyle>{
			FontStyles.Normal,
			FontStyles.Italic,
			FontStyles.Oblique
		};
	}
	private List<FontWeight> CreateFontWeight()
	{
		return new List<FontWeight>{
			FontWeights.Normal,
			FontWeights.Black,
			FontWeights.Bold,
			FontWeights.DemiBold,
			FontWeights.ExtraBlack,
			FontWeights.ExtraBold,
			FontWeights.ExtraLight,
			FontWeights.Heavy,
			FontWeights.Light,
			FontWeights.Medium,
			FontWeights.Regular,
			FontWeights.SemiBold,
			FontWeights.Thin,
			FontWeights.UltraBlack,
			FontWeights.UltraBold,
			FontWeights.UltraLight
		};
	}
	/// <summary>
	/// Builds the fixed task-property items with All first at index 0, which is the fallback used
	/// elsewhere. It then adds one item per custom field column; these all carry
	/// StyleField.CustomField and differ only by name.
	/// </summary>
	private void CreateFiledData()
	{
		mData = new List<ComboItem>();
		mData.Add(new ComboItem { Value = StyleField.All, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_All", "All") });
		mData.Add(new ComboItem { Value = StyleField.Name, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_TaskName", "Task Name") });
		mData.Add(new ComboItem { Value = StyleField.Mode, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_TaskMode", "Task Mode") });
		mData.Add(new ComboItem { Value = StyleField.Duration, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Duration", "Duration") });
		mData.Add(new ComboItem { Value = StyleField.DurationUnits, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_DurationUnits", "Duration Units") });
		mData.Add(new ComboItem { Value = StyleField.Start, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Start", "Start") });
		mData.Add(new ComboItem { Value = StyleField.Finish, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Finish", "Finish") });
		mData.Add(new ComboItem { Value = StyleField.PercentComplete, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_PercentComplete", "% Complete") });
		mData.Add(new ComboItem { Value = StyleField.ConstraintType, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_ConstraintType", "Constraint Type") });
		mData.Add(new ComboItem { Value = StyleField.ConstraintDate, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_ConstraintDate", "Constraint Date") });
		mData.Add(new ComboItem { Value = StyleField.Predecessors, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Predecessors", "Predecessors") });
		mData.Add(new ComboItem { Value = StyleField.Deadline, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Deadline", "Deadline") });
		mData.Add(new ComboItem { Value = StyleField.Calendar, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Calendar", "Calendar") });
		mData.Add(new ComboItem { Value = StyleField.ResourceNames, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_ResourceNames", "Resource Names") });
		mData.Add(new ComboItem { Value = StyleField.Notes, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Notes", "Notes") });
		foreach (var column in view.Columns)
		{
			if(column is CustomFieldColumn)
			{
				var customColumn = column as CustomFieldColumn;
				mData.Add(new ComboItem { Value = StyleField.CustomField, Name = customColumn.Name });
			}
		}
	}
	/// <summary>
	/// Acts only on the first change, and notifies both select-all properties because their getters
	/// read isStyleChanged.
	/// </summary>
	private void intChange()
	{
		if (!isStyleChanged)
		{
			isStyleChanged = true;
			OnPropertyChanged("SelectedAllEnable");
			OnPropertyChanged("SelectedAllChecked");
		}
	}
	/// <summary>
	/// Copies every attribute of the current style onto each cached per-field style, skipping All
	/// entries, so the fields in a multi-column selection end up identical.
	/// </summary>
	private void updateNotSelectedStyle()
	{
		foreach (var fs in fieldStylesCache)
		{
			if (fs.Field != StyleField.All)
			{
				fs.BackgroundColor = currentFieldStyle.BackgroundColor;
				fs.ForegroundColor = currentFieldStyle.ForegroundColor;
				fs.FontSize = currentFieldStyle.FontSize;
				fs.FontStyle = currentFieldStyle.FontStyle;
				fs.FontFamily = currentFieldStyle.FontFamily;
				fs.FontWeight = currentFieldStyle.FontWeight;
				fs.Underline = currentFieldStyle.Underline;
				fs.Strikethrough = currentFieldStyle.Strikethrough;
			}
		}
	}
	internal override void Confirm(object parameter)
	{
		// Nothing is applied unless a style was edited or select-all was ticked; the dialog closes
		// either way.
		if (isStyleChanged || isSelectedAllChecked)
		{
			// Copying to the other fields happens only in multi-column (text) mode.
			if (currentFieldStyle != null && !usesFieldComboBox && SelectedAllChecked)
			{
				updateNotSelectedStyle();
			}
			new ApplyFieldStylesCommand(view, tasks, fieldStylesCache).Execute();
		}
		CloseCommand.Execute(parameter);
	}
	/// <summary>
	/// Closes at most one open drop-down per call, color pickers before combo boxes, and returns
	/// false when it closed one. It returns true when none was open, and passes content that is not
	/// this editor to the base class.
	/// </summary>
	internal override bool TryCloseDropDowns(UserControl content)
	{
		FieldStylesOptions editor = content as FieldStylesOptions;
		if (editor != null)
		{
			var colorPickers = editor.GetChildren<C1.WPF.Extended.C1ColorPicker>().Where(cp => cp.IsDropDownOpen);
			var comboxs = editor.GetChildren<C1.WPF.C1ComboBox>().Where(c => c.IsDropDownOpen);
			if (colorPickers.Count() > 0)
			{
				colorPickers.First().IsDropDownOpen = false;
				return false;
			}
			if (comboxs.Count() > 0)
			{
				comboxs.First().IsDropDownOpen = false;
				return false;
			}
			return true;
		}
		return base.TryCloseDropDowns(content);
	}
}
