using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.Olap;
using C1.WPF;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using C1.WPF.Extended;
using System.Globalization;

namespace C1.WPF.Olap
{
	/// <summary>
	/// Defines a TemplatePart named "Root" with type of <see cref="Grid"/>
	/// </summary>
	[TemplatePart(Name = C1FieldStyleEditor.RootElementName, Type = typeof(Grid))]
	/// <summary>
	/// Defines a TemplatePart named "BackgroundPicker" with type of <see cref="C1ColorPicker"/>
	/// </summary>
	[TemplatePart(Name = C1FieldStyleEditor.BackgroundPickerElementName, Type = typeof(C1ColorPicker))]
	/// <summary>
	/// Defines a TemplatePart named "ForegroundPicker" with type of <see cref="C1ColorPicker"/>
	/// </summary>
	[TemplatePart(Name = C1FieldStyleEditor.ForegroundPickerElementName, Type = typeof(C1ColorPicker))]
	/// <summary>
	/// Defines a TemplatePart named "BoldCheckBox" with type of <see cref="CheckBox"/>
	/// </summary>
	[TemplatePart(Name = C1FieldStyleEditor.BoldCheckBoxElementName, Type = typeof(CheckBox))]
	/// <summary>
	/// Defines a TemplatePart named "ClearButton" with type of <see cref="Button"/>
	/// </summary>
	[TemplatePart(Name = C1FieldStyleEditor.ClearButtonElementName, Type = typeof(Button))]
	public class C1FieldStyleEditor : Control
	{

		#region ** fields

		private C1OlapFieldStyle _style;

		internal bool _isLoaded;
		internal Grid _elementRoot;
		internal const string RootElementName = "Root";
		internal C1ColorPicker _elementBackgroundPicker;
		internal const string BackgroundPickerElementName = "BackgroundPicker";
		internal C1ColorPicker _elementForegroundPicker;
		internal const string ForegroundPickerElementName = "ForegroundPicker";
		internal CheckBox _elementBoldCheckBox;
		internal const string BoldCheckBoxElementName = "BoldCheckBox";
		internal Button _elementClearButton;
		internal const string ClearButtonElementName = "ClearButton";

		#endregion

		#region ** ctor

		static C1FieldStyleEditor()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1FieldStyleEditor), new FrameworkPropertyMetadata(typeof(C1FieldStyleEditor)));
		}

		#endregion

		#region ** methods

		private void Init()
		{
			_elementClearButton.Click += elementClearButton_Click;
			GetValues(_style);
		}

		/// <summary>
		/// Updates the controls according to the given conditional style settings.
		/// </summary>
		/// <param name="style">Style containing the desired values.</param>
		public void GetValues(C1OlapFieldStyle style)
		{
			if (_isLoaded && style != null)
			{
				// Transparent stands for "no color", mapped back to null by ApplyValues.
				_elementBackgroundPicker.SelectedColor = style.BackColor ?? Colors.Transparent;
				_elementForegroundPicker.SelectedColor = style.ForeColor ?? Colors.Transparent;
				// A null FontBold clears the check box.
				if (style.FontBold != null)
				{
					_elementBoldCheckBox.IsChecked = (style.FontBold.HasValue && style.FontBold.Value);
				}
				else
				{
					_elementBoldCheckBox.IsChecked = false;
				}
			}

			_style = style;
		}

		/// <summary>
		/// Updates the given conditional style settings from the controls.
		/// </summary>
		/// <param name="style">Style to receive the desired values.</param>
		public void ApplyValues(C1OlapFieldStyle style)
		{
			if (_isLoaded && style != null)
			{
				// A color deliberately picked as Transparent cannot be told from "none" and is
				// stored as null.
				if (_elementBackgroundPicker.SelectedColor == Colors.Transparent)
				{
					style.BackColor = null;
				}
				else
				{
					style.BackColor = _elementBackgroundPicker.SelectedColor;
				}
				if (_elementForegroundPicker.SelectedColor == Colors.Transparent)
				{
					style.ForeColor = null;
				}
				else
				{
					style.ForeColor = _elementForegroundPicker.SelectedColor;
				}
				// Bold is only ever true or null; unchecked and indeterminate both store null
				// rather than false.
				style.FontBold = null;
				if (_elementBoldCheckBox.IsChecked != null)
				{
					if (_elementBoldCheckBox.IsChecked.Value)
					{
						style.FontBold = true;
					}
				}
			}

			_style = style;
		}

		/// <summary>
		/// Only resets the controls; the style changes when ApplyValues is called.
		/// </summary>
		private void elementClearButton_Click(object sender, RoutedEventArgs e)
		{
			_elementBackgroundPicker.SelectedColor = Colors.Transparent;
			_elementForegroundPicker.SelectedColor = Colors.Transparent;
			_elementBoldCheckBox.IsChecked = false;
		}

		#endregion

		#region ** object model

		#region ** C1FieldStyleEditor custom code

		#endregion

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the<see cref="C1FieldStyleEditor"/>class.
		/// </summary>
		public C1FieldStyleEditor()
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
			
			this._isLoaded = true;
			this._elementRoot = this.GetTemplateChild<Grid>(RootElementName, true, ref errMessage);
			this._elementBackgroundPicker = this.GetTemplateChild<C1ColorPicker>(BackgroundPickerElementName, true, ref errMessage);
			this._elementForegroundPicker = this.GetTemplateChild<C1ColorPicker>(ForegroundPickerElementName, true, ref errMessage);
			this._elementBoldCheckBox = this.GetTemplateChild<CheckBox>(BoldCheckBoxElementName, true, ref errMessage);
			this._elementClearButton = this.GetTemplateChild<Button>(ClearButtonElementName, true, ref errMessage);

			if (!string.IsNullOrEmpty(errMessage))
			{
				this._isLoaded = false;
				// With no template there is nothing to report; the control just stays unloaded.
				if (this.Template == null) return;
				// In the designer a bad template leaves the control unloaded instead of throwing.
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1FieldStyleEditor.\nDetails: {0}", errMessage));
				return;
			}
			this.Init();
		}

		#endregion

		#endregion

	}
}
