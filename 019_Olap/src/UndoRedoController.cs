/*
 * Links an UndoStack to a C1OlapPage so view-definition changes can be undone and redone. Each
 * change records the definition that was current before it, and undo or redo writes a saved
 * definition string back into the page. Menu clicks and, when the page enables shortcuts, Ctrl+Z
 * and Ctrl+Y commands all route to the same helpers, which refresh the buttons' enabled state
 * afterwards. A data-source change clears the history.
 */
using System;
using System.Windows;
using System.Windows.Input;
using C1.WPF;
using C1.WPF.Olap;

internal class UndoRedoController : UndoStack
{
	C1OlapPage _olapPage;
	C1MenuItem _btnUndo, _btnRedo;
	/// <summary>
	/// Definition as of the last change; GetCurrentState hands this out, so it lags the page by one
	/// change.
	/// </summary>
	string _viewDefState;

	public UndoRedoController(C1OlapPage olapPage, C1MenuItem btnUndo, C1MenuItem btnRedo)
		: base()
	{
		_olapPage = olapPage;
		_btnUndo = btnUndo;
		_btnRedo = btnRedo;
		_btnUndo.Click += _OnUndoRedoClick;
		_btnRedo.Click += _OnUndoRedoClick;
		if (olapPage.ShortcutsEnabled)
		{
			// These gestures are added to the application-wide commands, so each construction adds
			// them again.
			ApplicationCommands.Undo.InputGestures.Add(new KeyGesture(Key.Z, ModifierKeys.Control));
			var cmdUndo = new CommandBinding(ApplicationCommands.Undo, _OnCmdUndoExecuted);
			olapPage.CommandBindings.Add(cmdUndo);
			ApplicationCommands.Redo.InputGestures.Add(new KeyGesture(Key.Y, ModifierKeys.Control));
			var cmdRedo = new CommandBinding(ApplicationCommands.Redo, _OnCmdRedoExecuted);
			olapPage.CommandBindings.Add(cmdRedo);
		}
		_UpdateButtonState();
		_olapPage.ViewDefinitionChanged += _OnViewDefinitionChanged;
		_olapPage.DataSourceChanged += new EventHandler(_OnDataSourceChanged);
		_viewDefState = _olapPage.ViewDefinition;
	}

	void _Undo()
	{
		Undo();
		_UpdateButtonState();
	}

	void _Redo()
	{
		Redo();
		_UpdateButtonState();
	}

	void _OnUndoRedoClick(object sender, EventArgs e)
	{
		// Only a visible button triggers undo or redo.
		if (((FrameworkElement)sender).Visibility == Visibility.Visible)
		{
			if (sender == _btnUndo)
				_Undo();
			else
				_Redo();
		}
	}

	void _OnDataSourceChanged(object sender, EventArgs e)
	{
		Clear();
		_UpdateButtonState();
	}

	void _OnViewDefinitionChanged(object sender, EventArgs e)
	{
		// SaveState runs before the field is updated, so the stored state is the definition from
		// before this change.
		SaveState();
		_UpdateButtonState();
		_viewDefState = _olapPage.ViewDefinition;
	}

	void _UpdateButtonState()
	{
		_btnUndo.IsEnabled = CanUndo;
		_btnRedo.IsEnabled = CanRedo;
	}

	public override object GetCurrentState()
	{
		return _viewDefState;
	}

	public override void ApplySavedState(object state)
	{
		try
		{
			// If the definition no longer fits the model, the error is swallowed and the page
			// keeps its current view.
			_olapPage.ViewDefinition = (string)state;
		}
		catch
		{
			//if changes are made to model, olap engine may fail to apply vd due to missing dims or msrs
		}
	}

	/// <summary>
	/// Overriding Clear keeps the buttons in step with an emptied history whoever calls it.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		_UpdateButtonState();
	}

	void _OnCmdUndoExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		_Undo();
	}

	void _OnCmdRedoExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		_Redo();
	}
}
