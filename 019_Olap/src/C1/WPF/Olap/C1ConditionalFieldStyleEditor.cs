using System;

using System.Windows;
using System.Windows.Controls;
using C1.Olap;
using C1.WPF;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using C1.WPF.Olap.Resources;
using System.Linq;
using System.Globalization;

namespace C1.WPF.Olap
{
	/// <summary>
	/// Defines a TemplatePart named "Root" with type of <see cref="Grid"/>
	/// </summary>
	[TemplatePart(Name = C1ConditionalFieldStyleEditor.RootElementName, Type = typeof(Grid))]
	/// <summary>
	/// Defines a TemplatePart named "StyleEditor" with type of <see cref="C1FieldStyleEditor"/>
	/// </summary>
	[TemplatePart(Name = C1ConditionalFieldStyleEditor.StyleEditorElementName, Type = typeof(C1FieldStyleEditor))]
	/// <summary>
	/// Defines a TemplatePart named "ConditionType" with type of <see cref="ComboBox"/>
	/// </summary>
	[TemplatePart(Name = C1ConditionalFieldStyleEditor.ConditionTypeElementName, Type = typeof(ComboBox))]
	/// <summary>
	/// Defines a TemplatePart named "Threshold" with type of <see cref="TextBox"/>
	/// </summary>
	[TemplatePart(Name = C1ConditionalFieldStyleEditor.ThresholdElementName, Type = typeof(TextBox))]
	/// <summary>
	/// Defines a TemplatePart named "AboveLabel" with type of <see cref="FrameworkElement"/>
	/// </summary>
	[TemplatePart(Name = C1ConditionalFieldStyleEditor.AboveLabelElementName, Type = typeof(FrameworkElement))]
	/// <summary>
	/// Defines a TemplatePart named "BelowLabel" with type of <see cref="FrameworkElement"/>
	/// </summary>
	[TemplatePart(Name = C1ConditionalFieldStyleEditor.BelowLabelElementName, Type = typeof(FrameworkElement))]
	public class C1ConditionalFieldStyleEditor : Control
	{

		#region ** fields

		private C1OlapConditionalFieldStyle _style;

		internal bool _isLoaded;
		internal Grid _elementRoot;
		internal const string RootElementName = "Root";
		internal C1FieldStyleEditor _elementStyleEditor;
		internal const string StyleEditorElementName = "StyleEditor";
		internal ComboBox _elementConditionType;
		internal const string ConditionTypeElementName = "ConditionType";
		internal TextBox _elementThreshold;
		internal const string ThresholdElementName = "Threshold";
		internal FrameworkElement _elementAboveLabel;
		internal const string AboveLabelElementName = "AboveLabel";
		internal FrameworkElement _elementBelowLabel;
		internal const string BelowLabelElementName = "BelowLabel";

		#endregion

		#region ** ctor

		static C1ConditionalFieldStyleEditor()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ConditionalFieldStyleEditor), new FrameworkPropertyMetadata(typeof(C1ConditionalFieldStyleEditor)));
		}

		#endregion

		#region ** methods

		private void Init()
		{
			// Runs before the first GetValues so the above/below labels reflect HighValues set
			// before the template was applied.
			OnHighValuesChanged();
			// The condition list is split on '|' and its order must match the ConditionType
			// values, since SelectedIndex is cast straight to ConditionType.
			_elementConditionType.ItemsSource = C1.WPF.Olap.Resources.Resources.StyleConditions.Split('|');
			_elementThreshold.LostFocus += new RoutedEventHandler(elementThreshold_LostFocus);
			GetValues(_style);
		}

		/// <summary>
		/// Updates the controls according to the given conditional style settings.
		/// </summary>
		/// <param name="style">Style containing the desired values.</param>
		public void GetValues(C1OlapConditionalFieldStyle style)
		{
			// Before the template loads, only the style is stored; Init later calls GetValues
			// again with it, so values set early are not lost.
			if (_isLoaded && style != null)
			{
				_elementConditionType.SelectedIndex = (int)style.ConditionType;
				// Written with the current culture, which TryParseDouble also reads, so the text
				// round-trips.
				_elementThreshold.Text = style.Value.ToString();
				_elementStyleEditor.GetValues(style);
			}

			_style = style;
		}

		/// <summary>
		/// Updates the given conditional style settings from the controls.
		/// </summary>
		/// <param name="style">Style to receive the desired values.</param>
		public void ApplyValues(C1OlapConditionalFieldStyle style)
		{
			if (_isLoaded && style != null)
			{
				// Assumes the combo box order equals the ConditionType order; index -1 with
				// nothing selected would still be cast.
				style.ConditionType = (ConditionType)_elementConditionType.SelectedIndex;

				double threshold;
				// An unparsable threshold leaves style.Value unchanged while the other settings
				// are still applied.
				if (TryParseDouble(_elementThreshold.Text, out threshold))
				{
					style.Value = threshold;
				}
				_elementStyleEditor.ApplyValues(style);
			}

			_style = style;
		}

		private void elementThreshold_LostFocus(object sender, RoutedEventArgs e)
		{
			// validate threshold value
			double threshold;
			// Only warns; the text is kept, so ApplyValues later skips the threshold.
			if (!TryParseDouble(_elementThreshold.Text, out threshold))
			{
				MessageBox.Show("Please enter a valid numeric value.");
				return;
			}
		}

		/// <summary>
		/// Takes a string and attempts to parse it, which may be ended with '%' sign indicating a percentage value.
		/// </summary>
		/// <param name="text">String value to convert.</param>
		/// <param name="result">When this method returns, contains the <see cref="double"/> value converted from the <paramref name="text"/> or zero if the text cannot be converted.</param>
		/// <returns>true if parsed successfully; otherwise, false.</returns>
		private bool TryParseDouble(string text, out double result)
		{
			bool isPercent = false;
			// Throws on null text; TextBox.Text is normally never null.
			text = text.Trim();
			// A trailing '%' divides by 100: "25%" gives 0.25 and "25" gives 25.
			if (text.EndsWith("%"))
			{
				isPercent = true;
				text = text.Substring(0, text.Length - 1);
			}
			// NumberStyles.Any also accepts currency symbols, thousands separators and parentheses
			// for negatives.
			if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
			{
				if (isPercent) result /= 100;
				return true;
			}
			return false;
		}


		private void OnHighValuesChanged(bool oldValue)
		{
			OnHighValuesChanged();
		}
		private void OnHighValuesChanged()
		{
			// Template parts are null until loaded; OnApplyTemplate calls this again through Init.
			if (_isLoaded)
			{
				// Exactly one of the two labels is shown at a time.
				_elementAboveLabel.Visibility = HighValues ? Visibility.Visible : Visibility.Collapsed;
				_elementBelowLabel.Visibility = HighValues ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		#endregion

		#region ** object model

		#region ** C1ConditionalFieldStyleEditor custom code

		/// <summary>
		/// Identifies the <see cref="HighValues"/> dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the <see cref="HighValues"/> dependency property.
		/// </remarks>
		public static readonly DependencyProperty HighValuesProperty = DependencyProperty.Register(
			"HighValues", typeof(bool), typeof(C1ConditionalFieldStyleEditor), new PropertyMetadata(OnHighValuesChanged));

		/// <summary>
		/// Determines whether to use high or low values.
		/// </summary>
		/// <remarks>
		/// This is a dependency property.
		/// </remarks>
		public bool HighValues
		{
			get { return (bool)GetValue(HighValuesProperty); }
			set { SetValue(HighValuesProperty, value); }
		}
		private static void OnHighValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Registered for this type only, so the cast does not yield null here.
			var obj = d as C1ConditionalFieldStyleEditor;
			var oldValue = (bool)e.OldValue;
			obj.OnHighValuesChanged(oldValue);
		}
		#endregion

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the<see cref="C1ConditionalFieldStyleEditor"/>class.
		/// </summary>
		public C1ConditionalFieldStyleEditor()
		{

		}

		#endregion

		#region ** event handlers

		#endregion

		#region ** implementation

		private T GetTemplateChild<T>(string childName, bool required, ref string errMessage) where T : class
		{
			DependencyObject child = this.GetTemplateChild(childName);
			PartValidator.ValidatePart(typeof(T), "template part", childName, child, required, ref errMessage);
			return child as T;
		}

		#endregion

		#region ** overrides

		/// <summary>
		/// When overridden in a derived class, this method is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errMessage = string.Empty;
			base.OnApplyTemplate();
			
			// Set before the parts are fetched and cleared again if any part is missing, so the
			// other methods never touch null parts.
			this._isLoaded = true;
			this._elementRoot = this.GetTemplateChild<Grid>(RootElementName, true, ref errMessage);
			this._elementStyleEditor = this.GetTemplateChild<C1FieldStyleEditor>(StyleEditorElementName, true, ref errMessage);
			this._elementConditionType = this.GetTemplateChild<ComboBox>(ConditionTypeElementName, true, ref errMessage);
			this._elementThreshold = this.GetTemplateChild<TextBox>(ThresholdElementName, true, ref errMessage);
			this._elementAboveLabel = this.GetTemplateChild<FrameworkElement>(AboveLabelElementName, true, ref errMessage);
			this._elementBelowLabel = this.GetTemplateChild<FrameworkElement>(BelowLabelElementName, true, ref errMessage);

			if (!string.IsNullOrEmpty(errMessage))
			{
				this._isLoaded = false;
				// With no template there is nothing to report; the control just stays unloaded.
				if (this.Template == null) return;
				// In the designer a bad template leaves the control unloaded instead of throwing.
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ConditionalFieldStyleEditor.\nDetails: {0}", errMessage));
				return;
			}
			this.Init();
		}

		#endregion

		#endregion

	}
}
