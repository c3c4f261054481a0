// Stand-in for the PDF engine's form field and annotation enums (outside code).
using System.Collections.Generic;

/// <summary>The border style of a form field (PDF /BS /S).</summary>
internal enum FieldBorderStyle
{
    Solid,
    Dashed,
    Beveled,
    Inset,
    Underline
}

/// <summary>How a form field's background is filled.</summary>
internal enum FieldFillMode
{
    None,
    Solid
}

/// <summary>What a toggle field is; None means it is worked out from the field's class.</summary>
internal enum FieldRole
{
    None,
    CheckBox,
    RadioButton
}

/// <summary>The events a button runs actions on.</summary>
internal enum ActionKind
{
    Activate,
    Click,
    Enter,
    Leave,
    Focus,
    MouseDown,
    MouseUp,
    MouseEnter,
    MouseExit,
    MouseLeave
}

/// <summary>The PDF action types a button can run (/S).</summary>
internal enum ActionKind2
{
    Named,
    GoTo,
    Uri,
    Launch,
    ResetForm,
    Hide,
    Show
}

/// <summary>How a push button looks.</summary>
internal enum ButtonAppearance
{
    Standard,
    Flat
}

/// <summary>Where a push button's image sits relative to its caption.</summary>
internal enum BoxLayout
{
    TextOnly,
    ImageOnly,
    ImageAboveText,
    ImageLeftOfText
}

/// <summary>What a field does when it is used.</summary>
internal enum FieldAction
{
    None,
    Submit,
    Reset
}

/// <summary>The icon of a text (comment) annotation (/Name).</summary>
internal enum AnnotationStyle
{
    Note,
    Comment,
    Key,
    Help,
    Paragraph,
    Insert
}

/// <summary>The links of a bookmark in the outline tree.</summary>
internal enum OutlineRelation
{
    Parent,
    First,
    Last,
    Previous,
    Next,
    Count
}

/// <summary>The radio buttons that share one value.</summary>
internal class RadioGroup : List<RadioButtonField>
{
    internal RadioGroup(string name)
    {
        Name = name;
    }

    internal string Name { get; private set; }
}
