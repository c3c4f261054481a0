/*
 * Describes an editor that exposes its text and a text pointer, raises key and word-hover events,
 * and shows or hides a description tooltip for an expression item.
 */
using System.Windows.Documents;
using C1.ExpressionEditor.Engine;

interface IDescriptionEditor
{
	string Text { get; set; }

	TextPointer Pointer { get; set; }


	event System.Windows.Input.KeyEventHandler KeyDown;
	event C1.WPF.ExpressionEditor.WordLocationEventHandler WordMouseEnter;
	event System.EventHandler WordMouseLeave;

	void ShowDescriptionToolTip(ExpressionItem item, double x, double y);
	void ShowDescriptionToolTip(ExpressionItem item, double x, double y,int extraX);
	void HideDescriptionToolTip();
}
