using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Double = System.Double;
using Boolean = System.Boolean;
using Int32 = System.Int32;
using Count = System.Collections.Generic.List<ActionElement.ActionEntry>;
using PdfAcrofieldFlags = C1.WPF.Pdf.PdfAcrofieldFlags;

/// <summary>
/// Represents functional of a form object button.
/// </summary>
class ActionElement : FormFieldBase
{
	#region Declaration Section
	internal ButtonAppearance	Appearance;
	internal ActionSet2				Actions;
	internal int			Priority;
	internal BoxLayout			Layout;
	internal Image		Image;
	internal bool			Pressed;
	#endregion

	#region Constructor Section
	/// <summary>
	/// Initializes a new instance of the button.
	/// </summary>
	public ActionElement()
	{
		// Opaque light grey, replacing the transparent border set by the base constructor.
		BorderColor = Color.FromArgb(255, 192, 192, 192);

		Actions = new ActionSet2(this);

		// Set only here. The other flag setters toggle only their own bits, so this bit stays.
		Flags |= PdfAcrofieldFlags.PushButton;
	}
	#endregion

	#region Определения свойств

	public ButtonAppearance ButtonStyle
	{
		get
		{
			return Appearance;
		}

		set
		{
			this.Appearance = value;
		}
	}

	public Image ButtonImage
	{
		get
		{
			return Image;
		}

		set
		{
			this.Image = value;
		}
	}

	public bool IsHighlighted
	{
		get
		{
			return Pressed;
		}

		set
		{
			this.Pressed = value;
		}
	}

	#endregion
	
	#region Public folder
	/// <summary>
	/// Gets information about the actions that apply to the button.
	/// </summary>
	public ActionSet2 ActionSet
	{
		get
		{
			return Actions;
		}
	}

	/// <summary>
	/// Gets or sets an object containing the button action.
	/// </summary>
	public ActionEntry PrimaryAction
	{
		get
		{
			// The primary action is the first Activate entry; null when the list is empty.
			return Actions[ActionKind.Activate].Count > 0 ? Actions[ActionKind.Activate][0] : null;
		}

		set
		{
			// Replaces every Activate action with at most one; null just clears the list.
			Actions[ActionKind.Activate].Clear();
			if (null != value) 
				Actions[ActionKind.Activate].Add(value);
		}
	}

	#endregion

	internal override C1.WPF.Pdf.PdfFieldType FieldType
	{
		get
		{
			return C1.WPF.Pdf.PdfFieldType.PushButton;
		}
	}

	#region nested class ActionEntry
	// A class that describes a click action on a button or a change in a field
	internal class ActionEntry
	{
		#region Declaration Section

		private ActionKind2 kind; // Action type
		private String argument; // Data related to the selected action type.

		#endregion

		#region Constructor Section
		/// <summary>
		/// Initializes a new instance of the action with the named type and no data.
		/// </summary>
		public ActionEntry()
			: this(ActionKind2.Named, String.Empty) { }

		/// <summary>
		/// Initializes a new instance of the action and defines its type.
		/// </summary>
		/// <param name="kind"></param>
		public ActionEntry(ActionKind2 kind) : this(kind, String.Empty) { }

		/// <summary>
		/// Initializes a new instance of the action and defines its type and data.
		/// </summary>
		/// <param name="kind"></param>
		/// <param name="argument"></param>
		public ActionEntry(ActionKind2 kind, String argument)
		{
			this.kind = kind;
			this.argument = argument;
		}
		#endregion

		#region Определения свойств

		/// <summary>
		/// Gets or sets the action type.
		/// </summary>
		public ActionKind2 Kind
		{
			get
			{
				return kind;
			}

			set
			{
				this.kind = value;
			}
		}

		/// <summary>
		/// Gets or sets the data associated with the active type.
		/// </summary>
		public String Argument
		{
			get
			{
				return argument;
			}

			set
			{
				argument = value;
			}
		}

		/// <summary>
		/// Gets or sets the page index associated with the button when the action is selected.
		/// </summary>
		public int PageNumber
		{
			get
			{
				int page;
				// Returns -1 when Argument is not an integer. The setter overwrites Argument with
				// the number's text.
				return int.TryParse(Argument, out page)
					? page
					: -1;
			}

			set
			{
				Argument = value.ToString();
			}
		}

		#endregion

		#region Внутренние методы
		internal int GetObjectCount(PdfWriter writer)
		{
			// Launch needs two PDF objects, the action and a file spec written right after it;
			// every other kind needs one. This count must match what WriteAction emits, because
			// the Next references and GoTo offsets are built from it.
			return Kind != ActionKind2.Launch ? 1 : 2;
		}

		internal void WriteAction(PdfWriter writer, ActionElement owner, bool hasNext)
		{
			// Later objects are addressed relative to this number: the Launch file spec at +1 and
			// the next chained action at + GetObjectCount.
			int objectNumber = writer.BeginObject("Push button action (acrofield)");
			writer.BeginDictionary();
			switch (Kind)
			{
			case ActionKind2.Named:
				// The argument is written as a PDF name, hence the leading "/".
				writer.WriteEntry("N", String.Format("/{0}", Argument));
				writer.WriteEntry("S", "/Named");
				break;
			case ActionKind2.Uri:
				writer.WriteEntry("URI", Argument, true);
				writer.WriteEntry("S", "/URI");
				break;
			case ActionKind2.Launch:
				writer.WriteEntry("F", writer.FormatReference(objectNumber + 1));
				writer.WriteEntry("S", "/Launch");
				writer.WriteEntry("NewWindow", "true");
				break;
			case ActionKind2.GoTo:
				// The target is an object number relative to this action. The page index (never
				// below 0) plus 4 starts the offset; later actions and fields add their objects
				// below. For example, PageNumber 3 with nothing else gives 2 + 4 = 6.
				int offset = Math.Max(0, PageNumber - 1) + 4; // +1 for the information obj and +1 for the page obj # and +1 for the preference dic # and +1 for the named dest #
				int found = 0; // keep track of when our form is so that we get the correct page number.
				// Only actions enumerated after the first entry equal to this one add their object
				// counts.
				foreach (Count list in owner.ActionSet)
					foreach (ActionEntry entry in list)
					{
						if (found != 0)
							offset += entry.GetObjectCount(writer);
						else if (entry.Equals(this))
							found = 1;
					}
				int ownerIndex = writer.AcroFields.IndexOf(owner);
				// Adds GetObjectCount(writer) for every entry of writer.AcroFields after the owner's
				// position, and for every entry whose Field is a RadioButtonField.
				for (int i = writer.AcroFields.Count; --i >= 0; )
					if (i > ownerIndex || writer.AcroFields[i].Field is RadioButtonField)
						offset += writer.AcroFields[i].GetObjectCount(writer);
				writer.WriteEntry("D", string.Format("[{0}/Fit]", writer.FormatReference(objectNumber + offset)));
				writer.WriteEntry("S", "/GoTo");
				break;
			case ActionKind2.ResetForm:
				StringBuilder fields = new StringBuilder();
				// With a null or empty Argument, no Fields key is written. Names are split on
				// space, comma or semicolon; adjacent separators yield empty names written as ().
				if (!string.IsNullOrEmpty(Argument))
				{
					foreach (string fieldName in Argument.Split(new char[] {' ', ',', ';'}))
						fields.AppendFormat("({0})", fieldName);
					writer.WriteEntry("Fields", string.Format("[{0}]", fields.ToString()));
				}
				writer.WriteEntry("Flags", "0");
				writer.WriteEntry("S", "/ResetForm");
				break;
			case ActionKind2.Show:
				// Show is written as a Hide action with H false; Hide relies on the PDF default
				// for H.
				writer.WriteEntry("H", "false");
				writer.WriteEntry("S", "/Hide");
				writer.WriteEntry("T", Argument, true);
				break;
			case ActionKind2.Hide:
				writer.WriteEntry("S", "/Hide");
				writer.WriteEntry("T", Argument, true);
				break;
			}
			if (hasNext)
			{
				// Points at the object right after this action's own objects, so the next action
				// in the chain must be written immediately after them.
				writer.WriteEntry("Next", string.Format("{0} 0 R", objectNumber + GetObjectCount(writer)));
			}
			writer.EndDictionary();
			writer.EndObject();
			// The file spec is written after the action is closed, so it lands at objectNumber + 1
			// as the F key expects. Directory separators become '/'.
			if (Kind == ActionKind2.Launch)
			{
				writer.BeginObject("File name (acrofield)");
				writer.BeginDictionary();
				writer.WriteEntry("F", Argument.Replace(Path.DirectorySeparatorChar, '/'), true);
				writer.WriteEntry("Type", "/Filespec");
				writer.EndDictionary();
				writer.EndObject();
			}
		}
		#endregion
	}
	#endregion

	#region nested class ActionSet2
	/// <summary>
	/// Holds one action list per ActionKind, all created up front and never null for known kinds.
	/// </summary>
	internal class ActionSet2 : IEnumerable
	{
		#region Declaration Section

		// Описания возможных действий
		private Count mouseDownActions;
		private Count mouseUpActions;
		private Count mouseEnterActions;
		private Count mouseExitActions;
		private Count focusActions; // A list of actions that are performed when the button focus is acquired (5.0+)
		private Count activateActions;

		private ActionElement owner; // Создатель данного экземпляра класса (ссылка на объявивший его объект).

		#endregion

		#region Constructor Section
		/// <summary>
		/// Initializes a new instance of the action set.
		/// </summary>
		internal ActionSet2(ActionElement owner)
		{
			mouseDownActions = new Count();
			mouseUpActions = new Count();
			mouseEnterActions = new Count();
			mouseExitActions = new Count();
			focusActions = new Count();
			activateActions = new Count();

			this.owner = owner;
		}
		#endregion

		#region Определения свойств
		public Count MouseDownActions
		{
			get
			{
				return mouseDownActions;
			}
		}

		public Count MouseUpActions
		{
			get
			{
				return mouseUpActions;
			}
		}

		public Count MouseEnterActions
		{
			get
			{
				return mouseEnterActions;
			}
		}

		public Count MouseExitActions
		{
			get
			{
				return mouseExitActions;
			}
		}

		public Count FocusActions
		{
			get
			{
				return focusActions;
			}
		}

		public Count ActivateActions
		{
			get
			{
				return activateActions;
			}
		}

		public ActionElement Owner
		{
			get
			{
				return owner;
			}
		}
		#endregion

		#region Методы доступа по индексу
		public Count this[ActionKind change]
		{
			get
			{
				switch (change)
				{
				case ActionKind.MouseDown: 
					return mouseDownActions;
				case ActionKind.MouseUp: 
					return mouseUpActions;
				case ActionKind.MouseEnter: 
					return mouseEnterActions;
				case ActionKind.MouseExit: 
					return mouseExitActions;
				case ActionKind.Focus: 
					return focusActions;
				case ActionKind.Activate: 
					return activateActions;
				default: 
					// Unknown kinds give null. The two-argument getter then returns null and the
					// setter throws.
					return null;
				}
			}
		}

		public ActionEntry this[ActionKind change, int index]
		{
			get
			{
				Count list = this[change];
				// An index outside a known list throws from List.
				return null != list ? list[index] : null;
			}

			set
			{
				Count list = this[change];
				if (null == list)
					throw new ArgumentOutOfRangeException("change");
				list[index] = value;
			}
		}
		#endregion

		#region Public folder
		public void ClearAll()
		{
			mouseDownActions.Clear();
			mouseUpActions.Clear();
			mouseEnterActions.Clear();
			mouseExitActions.Clear();
			focusActions.Clear();
			activateActions.Clear();
		}
		#endregion

		#region IEnumerable
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ActionSetEnumerator(this);
		}

		private class ActionSetEnumerator : IEnumerator
		{
			private bool started;
			public ActionKind CurrentKind;
			public ActionSet2 Source;

			public ActionSetEnumerator(ActionSet2 source)
			{
				CurrentKind = ActionKind.Activate;
				Source = source;
			}

			private Count NextList(ref ActionKind kind)
			{
				Count list = null;
				if (!started)
				{
					started = true;
					kind--;
				}
				while ((null == list || 0 == list.Count) && kind < ActionKind.Activate)
					list = Source[++kind];
				return null == list ? new Count() : list;
			}

			public object Current
			{
				get
				{
					return Source[CurrentKind];
				}
			}

			public bool MoveNext()
			{
				return NextList(ref this.CurrentKind).Count > 0;
			}

			public void Reset()
			{
				CurrentKind = ActionKind.Activate;
				started = false;
			}
		}
		#endregion
	}
	#endregion
}
