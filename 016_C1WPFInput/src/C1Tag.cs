using System;
using System.Globalization;
using System.Windows.Automation.Peers;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;

namespace C1.WPF.Input
{
    /// <summary>
    /// Represents a tag control.
    /// </summary>
    /// <remarks>
    /// The tag control presents its content as text.
    /// <para>
    /// When the tag is in the edit mode, E.g.: <see cref="IsInEditMode"/> is set to <c>True</c>, 
    /// the content is presented as an editable text content and
    /// the input can be accepted by pressing the Enter key or by removing the focus.
    /// To cancel the edit and restore to the original content, use the Esc key.
    /// </para>
    /// </remarks>
    [TemplatePart(Name = ContentElementName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = EditorElementName, Type = typeof(C1TextBoxBase))]
    [TemplatePart(Name = RemoveElementName, Type = typeof(Button))]
    [LicenseProvider]
    public class C1Tag : ContentControl
	{
        #region ** fields

        private bool _isManualEditing;
        private int _lastCaretPosition;
        #endregion

        #region ** events

        /// <summary>
        /// Occurs before the edited text is accepted as the new content.
        /// </summary>
        /// <remarks>
        /// This event allows to continue editing by setting <c>Cancel</c> property to <c>True</c>.
        /// Pressing Esc cancels the edit without raising this event.
        /// </remarks>
        public event EventHandler<CancelEventArgs> ContentUpdating;

        /// <summary>
        /// Raises the ContentUpdating event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void OnContentUpdating(object sender, CancelEventArgs e)
        {
            if (ContentUpdating != null)
            {
                ContentUpdating(sender, e);
            }
        }

        /// <summary>
        /// Occurs when the remove button (x) is clicked.
        /// </summary>
        public event RoutedEventHandler RemoveButtonClicked;

        /// <summary>
        /// Raises the RemoveButtonClicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> that contains the event data.</param>
        protected virtual void OnRemoveButtonClicked(object sender, RoutedEventArgs e)
        {
            if (RemoveButtonClicked != null)
            {
                RemoveButtonClicked(this, e);
            }
        }

        /// <summary>
        /// Occurs when the tag has been double clicked to enter the edit mode.
        /// </summary>
        internal event RoutedEventHandler EditorClicked;

        /// <summary>
        /// Raises the EditorClicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> that contains the event data.</param>
        private void OnEditorClicked(object sender, RoutedEventArgs e)
        {
            if (EditorClicked != null)
            {
                EditorClicked(this, e);
            }
        }

        /// <summary>
        /// Occurs when the edit has been accepted and the edit mode has ended.
        /// </summary>
        internal event RoutedEventHandler EditEnded;

        /// <summary>
        /// Raises the EditEnded event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> that contains the event data.</param>
        private void OnEditEnded(object sender, RoutedEventArgs e)
        {
            if (EditEnded != null)
            {
                EditEnded(this, e);
            }
        }

        /// <summary>
        /// Occurs when the tag is edited.
        /// </summary>
        public event TagEditedEventHandler TagEdited;

        /// <summary>
        /// Raises the <see cref="TagEdited"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TagEditedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnTagEdited(object sender, TagEditedEventArgs e)
        {
            if (TagEdited != null)
            {
                TagEdited(this, e);
            }
        }
        #endregion ** events

        #region ** properties

        #region ** is in edit mode property
        /// <summary>
        /// Identifies the <see cref="IsInEditMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty =
            DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(C1Tag), new PropertyMetadata(OnIsInEditModeChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the tag control is in the edit mode.
        /// When IsInEditMode is <c>True</c>, the editor is shown,
        /// otherwise the content is shown instead of editor.
        /// </summary>
        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        private static void OnIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as C1Tag;
            var oldValue = (bool)e.OldValue;
            c.OnIsInEditModeChanged(oldValue);
        }

        private void OnIsInEditModeChanged(bool oldValue)
        {
            if (oldValue)
            {
                // Leaving edit mode by any path (accept, Escape, veto on focus loss, or
                // IsEditable/IsTagEditable changing) commits whatever the editor holds at that
                // moment, so every caller sets the editor text first when it wants the old value
                // kept.
                this.Content = _elementEditor.Text; //keep the edited text as content
            }

            UpdateVisualState();
        }
        #endregion ** is in edit mode property

        #region ** is editable property
        /// <summary>
        /// Identifies the <see cref="IsEditable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool), typeof(C1Tag), new PropertyMetadata(true, OnIsEditableChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the tag control is editable.
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        private static void OnIsEditableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as C1Tag;
            var oldValue = (bool)e.OldValue;
            c.OnIsEditableChanged(oldValue);
        }

        private void OnIsEditableChanged(bool oldValue)
        {
            // Ending edit mode here commits the current editor text as Content without raising
            // ContentUpdating.
            if (IsInEditMode)
            {
                // Changing IsEditable while in Edit mode should end edit mode 
                IsInEditMode = false;
            }
        }
        #endregion ** is editable property

        #region ** is tag editable property
        /// <summary>
        /// Identifies the <see cref="IsTagEditable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTagEditableProperty =
            DependencyProperty.Register("IsTagEditable", typeof(bool), typeof(C1Tag), new PropertyMetadata(true, OnIsTagEditableChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the tag itself is editable.
        /// </summary>
        public bool IsTagEditable
        {
            get { return (bool)GetValue(IsTagEditableProperty); }
            set { SetValue(IsTagEditableProperty, value); }
        }

        private static void OnIsTagEditableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as C1Tag;
            var oldValue = (bool)e.OldValue;
            c.OnIsTagEditableChanged(oldValue);
        }

        private void OnIsTagEditableChanged(bool oldValue)
        {
            // As with IsEditable, this commits the editor text without asking listeners.
            if (IsInEditMode)
            {
                // Changing IsTagEditable while in Edit mode should end edit mode 
                IsInEditMode = false;
            }
        }
        #endregion ** is tag editable property

        #endregion ** properties

        #region ** object model
        /// <summary>
        /// Initializes a new instance of the <see cref="C1Tag"/> class.
        /// </summary>
        public C1Tag()
        {
            Initialize();
        }

        private void Initialize()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1Tag), this);
            // Registered with handledEventsToo set to true so Enter and Escape still reach this
            // handler when the editor or a parent has already marked the key as handled. It is
            // attached to the whole tag, but acts only while the tag is in edit mode.
            this.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(_elementEditor_KeyDown), true);
            this.MouseLeftButtonDown += C1Tag_MouseLeftButtonDown;
            this.MouseDoubleClick += C1Tag_MouseDoubleClick;
            this.LostFocus += C1Tag_LostFocus;
        }

        /// <summary>
        /// Shows either the editor or the content, depending on <see cref="IsInEditMode"/>.
        /// </summary>
        protected internal void UpdateVisualState()
        {
            if (_elementEditor == null || _elementContent == null)
            {
                return;
            }

            if (IsInEditMode)
            {
                _elementEditor.Opacity = 1d;
                _elementEditor.IsTabStop = true;
                _elementEditor.IsHitTestVisible = true;
                _elementContent.Visibility = Visibility.Collapsed;
                return;
            }

            // Opacity is set to float.Epsilon rather than Visibility.Collapsed, so the editor
            // stays in the layout while looking hidden. With IsTabStop and hit testing also turned
            // off, it cannot take focus by tab or mouse.
            _elementEditor.Opacity = float.Epsilon;
            _elementEditor.IsTabStop = false;
            _elementEditor.IsHitTestVisible = false;
            _elementContent.Visibility = Visibility.Visible;
            // The shown content is taken from the editor text, not from Content, so the two can
            // differ after Content is set from outside while not editing.
            _elementContent.Content = _elementEditor.Text;
        }

        internal void BeginEdit(string text, int pos, int length)
        {
            // While the flag is set, TextChanged does not raise TagEdited, so text set by the
            // program is not reported as a user edit. Select then runs with the new text, and pos
            // plus length must lie within it.
            _isManualEditing = true;
            _elementEditor.Text = text;
            _elementEditor.Select(pos, length);
            _isManualEditing = false;
        }

        internal void CancelEdit(string text)
        {
            // The text is set before edit mode ends so that this string becomes the new Content
            // through the commit in OnIsInEditModeChanged.
            _elementEditor.Text = text;
            IsInEditMode = false;
        }

        internal bool IsCaretLeft()
        {
            // True when the caret has not moved right since the last selection change was
            // recorded, for example 3 >= 3 or 5 >= 2.
            return _lastCaretPosition >= _elementEditor.SelectionStart;
        }

        internal string EditorString
        {
            get
            {
                return _elementEditor.Text;
            }
        }

        #region ** template stuffs

        #region ** ApplyTemplate
        static C1Tag()
        {
            // Override the default Style for this control. For more information see http://msdn.microsoft.com/en-us/library/ms771552(v=vs.100).aspx
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1Tag), new FrameworkPropertyMetadata(typeof(C1Tag)));
        }
        internal bool _isLoaded;
        internal ContentPresenter _elementContent;                // Content part
        internal const string ContentElementName = "Content";
        internal C1TextBoxBase _elementEditor;                              // Editor part
        internal const string EditorElementName = "Editor";
        internal Button _elementRemove;                             // Remove part
        internal const string RemoveElementName = "Remove";

        public override void OnApplyTemplate()
        {
            string appliedTemplatePartDetails = string.Empty;
            base.OnApplyTemplate();

            _isLoaded = true;
            // Every part is marked required, so a template lacking any of them fails in
            // OnApplyTemplate.
            _elementContent = GetTemplateChild<ContentPresenter>(ContentElementName, true, ref appliedTemplatePartDetails);
            _elementEditor = GetTemplateChild<C1TextBoxBase>(EditorElementName, true, ref appliedTemplatePartDetails);
            if (_elementEditor != null)
            {
                AttachEditorHandlers();
            }
            _elementRemove = GetTemplateChild<Button>(RemoveElementName, true, ref appliedTemplatePartDetails);
            if (_elementRemove != null)
            {
                AttachRemoveButtonHandlers();
            }
            // Any missing or mistyped required part clears _isLoaded, and outside design mode this
            // throws with the collected details. The handlers of the parts that were found are
            // still attached before the throw.
            if (!string.IsNullOrEmpty(appliedTemplatePartDetails))
            {
                _isLoaded = false;
                if (this.Template != null)
                {
                    // don't throw any exceptions at design time.
                    if (!PlatformIndependent.IsInDesignMode(this))
                    {
                        // UpdateVisualState returns early while the editor or content part is
                        // missing, so a partial template shows nothing changed at design time.
                        throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1Tag.\nDetails: {0}", appliedTemplatePartDetails));
                    }
                }
            }
        }

        /// <summary>
        /// Get the required template part.
        /// </summary>
        /// <typeparam name="T">The type of the template part.</typeparam>
        /// <param name="name">The name of the template part.</param>
        /// <param name="isRequired">Whether the template part is required.</param>
        /// <param name="appliedTemplatePartDetails">
        /// The supplied and expected details of the part.
        /// An empty string means that the template part meets the requirements.
        /// </param>
        /// <returns>
        /// The required template part, or <c>null</c> if the part is not found or is not
        /// of the expected type.
        /// </returns>
        private T GetTemplateChild<T>(string name, bool isRequired, ref string appliedTemplatePartDetails) where T : class
        {
            DependencyObject elementOriginal = GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, elementOriginal, isRequired, ref appliedTemplatePartDetails);
            return elementOriginal as T;
        }

        /// <summary>
        /// Get the required resource.
        /// </summary>
        /// <typeparam name="T">The type of the resource.</typeparam>
        /// <param name="element">The element containing the resources.</param>
        /// <param name="name">The name of the resource.</param>
        /// <param name="isRequired">Whether the resource is required.</param>
        /// <param name="appliedTemplatePartDetails">
        /// The supplied and expected details of the part.
        /// An empty string means that the template part meets the requirements.
        /// </param>
        /// <returns>
        /// The required resource, or <c>null</c> if the resource is not found or is not
        /// of the expected type.
        /// </returns>
        private static T GetTemplateResource<T>(FrameworkElement element, string name, bool isRequired, ref string appliedTemplatePartDetails) where T : class
        {
            object elementOriginal = element.Resources[name];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, elementOriginal, isRequired, ref appliedTemplatePartDetails);
            return elementOriginal as T;
        }

        private static Storyboard GetTemplateStoryboard(FrameworkElement element, string name, bool isRequired, ref string appliedTemplatePartDetails)
        {
            return GetTemplateResource<Storyboard>(element, name, isRequired, ref appliedTemplatePartDetails);
        }
        #endregion ** ApplyTemplate

        private void AttachEditorHandlers()
        {
            _elementEditor.TextChanged += _elementEditor_TextChanged;
            _elementEditor.SelectionChanged += _elementEditor_SelectionChanged;
        }

        private void _elementEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Store for future use as GotFocus is fired too late
            _lastCaretPosition = _elementEditor.SelectionStart;
        }

        private void AttachRemoveButtonHandlers()
        {
            _elementRemove.Click += _elementRemove_Click;
        }

        private void _elementRemove_Click(object sender, RoutedEventArgs e)
        {
            OnRemoveButtonClicked(sender, e);
        }

        private void _elementEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only user typing raises TagEdited, with the editor's current text.
            if (!_isManualEditing)
            {
                OnTagEdited(this, new TagEditedEventArgs(_elementEditor.Text));
            }
        }
        #endregion ** template stuffs

        #region ** interaction support

        /// <summary>
        /// Marking the press handled stops it from bubbling to parents that would otherwise take
        /// focus on a click.
        /// </summary>
        private void C1Tag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // avoid the DataGrid getting the focus when clicking on EditEle
            e.Handled = true;
        }

        private void C1Tag_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Both IsEditable and IsTagEditable must be true, and a double click while already
            // editing is left unhandled so it reaches the editor as usual.
            if (!IsInEditMode && IsEditable && IsTagEditable)
            {
                IsInEditMode = true;
                _elementEditor.Focus();
                // The caret is placed after the last character, for example at 4 for "news".
                _elementEditor.SelectionStart = _elementEditor.Text.Length;
                OnEditorClicked(this, new RoutedEventArgs());
                e.Handled = true;
            }
        }

        private void _elementEditor_KeyDown(object sender, KeyEventArgs e)
        {
            // Outside edit mode the keys are left to their target, e.g. Enter on the remove button.
            if (!IsInEditMode)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    // Passing true keeps focus in the editor if a listener vetoes the change.
                    AcceptUpdates(true);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    // The editor is reset before IsInEditMode is cleared so that the commit in
                    // OnIsInEditModeChanged writes back the unchanged content (a null Content as an
                    // empty text). ContentUpdating is not raised here.
                    _elementEditor.Text = Convert.ToString(this.Content);        // cancel the input
                    IsInEditMode = false;
                    e.Handled = true;
                    break;
            }
        }


        private void C1Tag_LostFocus(object sender, RoutedEventArgs e)
        {
            // Passing false because focus is already leaving, so a veto restores the old content
            // instead of holding the editor open. Nothing is accepted while not editing.
            if (IsInEditMode)
            {
                AcceptUpdates(false);
            }
        }

        private void AcceptUpdates(bool setfocus)
        {
            // An unchanged text ends edit mode without raising ContentUpdating, so listeners are
            // only asked to veto a real change. Equals is called on the editor text, which is
            // never null for a text box, while a null or non-string Content makes this comparison
            // false and goes on to ask listeners.
            if (this.EditorString.Equals(this.Content as string))
            {
                IsInEditMode = false;

                OnEditEnded(this, new RoutedEventArgs());
                return;
            }

            CancelEventArgs e = new CancelEventArgs();
            OnContentUpdating(this, e);
            if (!e.Cancel)
            {
                IsInEditMode = false;
                OnEditEnded(this, new RoutedEventArgs());
                return;
            }
            else
            {
                // On a veto, Enter keeps the editor open with all text selected so the user can
                // correct it. Leaving the field cannot keep focus, so the old content is put back
                // into the editor and edit mode ends instead.
                if (setfocus)
                {
                    _elementEditor.Focus();
                    _elementEditor.SelectAll();
                }
                else
                {
                    // The editor text must be restored before IsInEditMode is cleared, because
                    // leaving edit mode copies the editor text into Content; in the other order
                    // the vetoed text would still become the new content.
                    _elementEditor.Text = Convert.ToString(Content);        // Restore from tag
                    IsInEditMode = false;
                }
            }
        }
        #endregion ** interaction support

        #endregion ** object model
    }
}
