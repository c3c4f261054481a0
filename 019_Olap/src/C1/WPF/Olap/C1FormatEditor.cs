using System;

using System.Windows;
using System.Windows.Controls;
using C1.Olap;
using C1.WPF;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Globalization;
using C1.WPF.Olap.Resources;

namespace C1.WPF.Olap
{
	/// <summary>
	/// Defines a TemplatePart named "Root" with type of <see cref="Grid"/>
	/// </summary>
	[TemplatePart(Name = C1FormatEditor.RootElementName, Type = typeof(Grid))]
	/// <summary>
	/// Defines a TemplatePart named "ListFormats" with type of <see cref="ListBox"/>
	/// </summary>
	[TemplatePart(Name = C1FormatEditor.ListFormatsElementName, Type = typeof(ListBox))]
	/// <summary>
	/// Defines a TemplatePart named "ChkThousand" with type of <see cref="CheckBox"/>
	/// </summary>
	[TemplatePart(Name = C1FormatEditor.ChkThousandElementName, Type = typeof(CheckBox))]
	/// <summary>
	/// Defines a TemplatePart named "NumDec" with type of <see cref="C1NumericBox"/>
	/// </summary>
	[TemplatePart(Name = C1FormatEditor.NumDecElementName, Type = typeof(C1NumericBox))]
	/// <summary>
	/// Defines a TemplatePart named "TxtCustom" with type of <see cref="TextBox"/>
	/// </summary>
	[TemplatePart(Name = C1FormatEditor.TxtCustomElementName, Type = typeof(TextBox))]
	/// <summary>
	/// Defines a TemplatePart named "LblSample" with type of <see cref="TextBlock"/>
	/// </summary>
	[TemplatePart(Name = C1FormatEditor.LblSampleElementName, Type = typeof(TextBlock))]
	/// <summary>
	/// Defines a TemplatePart named "PDecimals" with type of <see cref="Panel"/>
	/// </summary>
	[TemplatePart(Name = C1FormatEditor.PDecimalsElementName, Type = typeof(Panel))]
	/// <summary>
	/// Defines a TemplatePart named "PCustom" with type of <see cref="Panel"/>
	/// </summary>
	[TemplatePart(Name = C1FormatEditor.PCustomElementName, Type = typeof(Panel))]
	public class C1FormatEditor : Control
	{

		#region ** fields

		internal Grid _elementRoot;
		internal const string RootElementName = "Root";
		internal ListBox _elementListFormats;
		internal const string ListFormatsElementName = "ListFormats";
		internal CheckBox _elementChkThousand;
		internal const string ChkThousandElementName = "ChkThousand";
		internal C1NumericBox _elementNumDec;
		internal const string NumDecElementName = "NumDec";
		internal TextBox _elementTxtCustom;
		internal const string TxtCustomElementName = "TxtCustom";
		internal TextBlock _elementLblSample;
		internal const string LblSampleElementName = "LblSample";
		internal Panel _elementPDecimals;
		internal const string PDecimalsElementName = "PDecimals";
		internal Panel _elementPCustom;
		internal const string PCustomElementName = "PCustom";

		#endregion

		#region ** ctor

		/// <summary>
		/// Identifies the <see cref="TypeCode"/> dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the <see cref="TypeCode"/> dependency property.
		/// </remarks>
		public static readonly DependencyProperty TypeCodeProperty = DependencyProperty.Register(
			"TypeCode", typeof(TypeCode), typeof(C1FormatEditor), new PropertyMetadata(TypeCode.Empty, OnTypeCodeChanged));

		/// <summary>
		/// Gets or sets the type of formatted object. Numeric types and DateTime offer predefined formats.
		/// </summary>
		/// <remarks>
		/// This is a dependency property.
		/// </remarks>
		public TypeCode TypeCode
		{
			get { return (TypeCode)GetValue(TypeCodeProperty); }
			set { SetValue(TypeCodeProperty, value); }
		}
		private static void OnTypeCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var obj = d as C1FormatEditor;
			var oldValue = (TypeCode)e.OldValue;
			obj.OnTypeCodeChanged(oldValue);
		}

		/// <summary>
		/// Identifies the <see cref="Format"/> dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the <see cref="Format"/> dependency property.
		/// </remarks>
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
			"Format", typeof(string), typeof(C1FormatEditor), new PropertyMetadata(string.Empty, OnFormatChanged));

		/// <summary>
		/// Gets or sets the format produced by the control.
		/// </summary>
		/// <remarks>
		/// This is a dependency property.
		/// </remarks>
		public string Format
		{
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}
		private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var obj = d as C1FormatEditor;
			var oldValue = (string)e.OldValue;
			obj.OnFormatChanged(oldValue);
		}


		static C1FormatEditor()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1FormatEditor), new FrameworkPropertyMetadata(typeof(C1FormatEditor)));
		}
		/// <summary>
		/// The sample value for the live preview; LoadFormats replaces it with a number or today's
		/// date to match TypeCode.
		/// </summary>
		private IFormattable _valueSample = 1234.56789;

		#endregion

		#region ** initialization

		private void Init()
		{
			// gets formats and reference values from our resource strings
			_numberFormats = C1.WPF.Olap.Resources.Resources.NumberFormats;
			// Each resource holds '|'-separated format entries used to fill the list.
			_dateFormats = C1.WPF.Olap.Resources.Resources.DateFormats;
			_invalidFormat = C1.WPF.Olap.Resources.Resources.InvalidFormat;


			_elementTxtCustom.TextChanged += new TextChangedEventHandler(elementTxtCustom_TextChanged);
			_elementNumDec.ValueChanged += new EventHandler<PropertyChangedEventArgs<double>>(elementNumDec_ValueChanged);
			_elementChkThousand.Click += new RoutedEventHandler(elementChkThousand_Click);
			_elementListFormats.SelectionChanged += new SelectionChangedEventHandler(elementListFormats_SelectionChanged);
		}
		#endregion

		#region ** methods
		private void C1FormatEditor_Loaded(object sender, RoutedEventArgs e)
		{
			// Makes sure the template parts exist before the lists and parameters are loaded.
			this.ApplyTemplate();
			LoadFormats();
			LoadFormatParameters();
		}

		private void LoadFormats()
		{
			// Before the template is applied the parts are null, so this does nothing; Loaded runs
			// it again later.
			if (_elementListFormats != null)
			{
				// TypeCodes that are neither numeric nor DateTime leave the list empty.
				_elementListFormats.Items.Clear();

				if (IsNumberTypeCode(TypeCode))
				{
					foreach (string formatName in _numberFormats.Split('|'))
					{
						_elementListFormats.Items.Add(formatName);
					}
					_valueSample = 1234.56789;

				}
				else if (TypeCode == TypeCode.DateTime)
				{
					foreach (string formatName in _dateFormats.Split('|'))
					{
						_elementListFormats.Items.Add(formatName);
					}
					_valueSample = DateTime.Today;
				}
			}
		}

		private void LoadFormatParameters()
		{
			if (_elementListFormats != null)
			{
				if (IsNumberTypeCode(TypeCode))
				{
					string format = Format;
					char formatCode = '\0';
					int precision = 0;

					// A format is a letter and a precision, e.g. "n2" gives code 'n' and precision
					// 2; a failed parse leaves precision 0.
					if (!string.IsNullOrEmpty(format))
					{
						// try to find parameters (including custom)
						formatCode = format[0];
						int.TryParse(format.Substring(1), out precision);
					}
					// Format codes are case-sensitive: "N2" goes to custom.
					switch (formatCode)
					{
						// Indexes 0 to 4 assume the number resource lists number, currency,
						// percent, exponential and custom in that order.
						case 'n': // n + thousand + precision
							_elementListFormats.SelectedIndex = 0;
							_elementChkThousand.IsChecked = true;
							_elementNumDec.Value = precision;
							break;

						case 'f': // f + precision
							_elementListFormats.SelectedIndex = 0;
							_elementChkThousand.IsChecked = false;
							_elementNumDec.Value = precision;
							break;

						case 'c': // c + precision
							_elementListFormats.SelectedIndex = 1;
							_elementNumDec.Value = precision;
							break;

						case 'p': // p + precision
							_elementListFormats.SelectedIndex = 2;
							_elementNumDec.Value = precision;
							break;

						case 'e': // e + precision
							_elementListFormats.SelectedIndex = 3;
							_elementNumDec.Value = precision;
							break;

						// Any other format, including an empty one, selects custom and shows the
						// raw text.
						default: // custom
							_elementListFormats.SelectedIndex = 4;
							_elementTxtCustom.Text = format;
							break;
					}
				}
				else if (TypeCode == TypeCode.DateTime)
				{
					// A date format found verbatim in the list is selected; anything else goes to
					// the last entry, taken as custom.
					int formatIndex = _elementListFormats.Items.IndexOf(Format);
					if (formatIndex > -1)
					{
						_elementListFormats.SelectedIndex = formatIndex;
					}
					else
					{
						_elementTxtCustom.Text = Format;
						_elementListFormats.SelectedIndex = _elementListFormats.Items.Count - 1;
					}
				}
			}
		}

		private void UpdateSample()
		{
			try
			{
				// Uses the culture captured once at type load, so later culture changes do not
				// affect the sample.
				_elementLblSample.Text = _valueSample.ToString(Format, _ci);
			}
			catch
			{
				// not a valid format string (e.g. custom format)
				_elementLblSample.Text = _invalidFormat;
			}
		}

		private void FormatCode()
		{
			// Custom (index 4) is left out, so its Format comes from the text box only.
			switch (_elementListFormats.SelectedIndex)
			{
				case 0: // numbers
					// With 3 decimals and thousands checked, Format becomes "n3" and the sample
					// shows 1,234.568 in en-US.
					Format = string.Format("{0}{1}", _elementChkThousand.IsChecked.Value ? 'n' : 'f', _elementNumDec.Value);
					break;

				case 1: // currency
					Format = string.Format("c{0}", _elementNumDec.Value);
					break;

				case 2: // percentages
					Format = string.Format("p{0}", _elementNumDec.Value);
					break;

				case 3: // exponential
					Format = string.Format("e{0}", _elementNumDec.Value);
					break;
			}
		}

		private static bool IsNumberTypeCode(TypeCode code)
		{
			// Depends on TypeCode order: SByte to Decimal covers all integer types plus Single,
			// Double and Decimal.
			if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
			{
				return true;
			}
			return false;
		}
		private void elementTxtCustom_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Setting Format calls OnFormatChanged, which reloads the parameters and can select
			// custom again.
			Format = _elementTxtCustom.Text;
			UpdateSample();
		}

		private void elementNumDec_ValueChanged(object sender, PropertyChangedEventArgs<double> e)
		{
			FormatCode();
			UpdateSample();
		}

		private void elementChkThousand_Click(object sender, RoutedEventArgs e)
		{
			FormatCode();
			UpdateSample();
		}
		private void elementListFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (IsNumberTypeCode(TypeCode))
			{
				// Index 4 is custom in the number list; the decimals panel and thousands box are
				// hidden.
				if (_elementListFormats.SelectedIndex == 4) // custom
				{
					_elementPDecimals.Visibility = Visibility.Collapsed;
					_elementChkThousand.Visibility = Visibility.Collapsed;
					Format = _elementTxtCustom.Text;
					_elementPCustom.Visibility = Visibility.Visible;
				}
				else // number / currency / percentages
				{
					_elementPDecimals.Visibility = Visibility.Visible;
					_elementPCustom.Visibility = Visibility.Collapsed;
					_elementChkThousand.Visibility = (_elementListFormats.SelectedIndex == 0) ? Visibility.Visible : Visibility.Collapsed;
					FormatCode();
					// Repeats the collapse above; the panel stays hidden.
					_elementPCustom.Visibility = Visibility.Collapsed;
				}
			}
			else if (TypeCode == TypeCode.DateTime)
			{
				_elementPDecimals.Visibility = Visibility.Collapsed;
				_elementChkThousand.Visibility = Visibility.Collapsed;
				// For dates the last list entry is custom.
				if (_elementListFormats.SelectedIndex == _elementListFormats.Items.Count - 1) //custom
				{
					Format = _elementTxtCustom.Text;
					_elementPCustom.Visibility = Visibility.Visible;
				}
				else
				{
					// SelectedItem is null when the selection is cleared, which would throw here.
					Format = _elementListFormats.SelectedItem.ToString();
					_elementPCustom.Visibility = Visibility.Collapsed;
				}
			}
			else
			{
				// Types without presets hide all option panels.
				_elementPDecimals.Visibility = Visibility.Collapsed;
				_elementPCustom.Visibility = Visibility.Collapsed;
				_elementChkThousand.Visibility = Visibility.Collapsed;
			}
			UpdateSample();
		}

		// react to TypeCode changes
		private void OnTypeCodeChanged(TypeCode oldValue)
		{
			LoadFormats();
			LoadFormatParameters();
		}
		// react to Format changes
		private void OnFormatChanged(string oldValue)
		{
			LoadFormatParameters();
		}
		#endregion

		#region ** object model

		#region ** C1FormatEditor custom code
		/// <summary>
		/// Static, so read once per type and shared by all instances.
		/// </summary>
		private static CultureInfo _ci = CultureInfo.CurrentUICulture;
		#endregion

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the<see cref="C1FormatEditor"/>class.
		/// </summary>
		public C1FormatEditor()
		{
			// The lists load on Loaded, not in OnApplyTemplate, and load again on each Loaded
			// event.
			this.Loaded += new RoutedEventHandler(C1FormatEditor_Loaded);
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

			this._elementRoot = this.GetTemplateChild<Grid>(RootElementName, true, ref errMessage);
			this._elementListFormats = this.GetTemplateChild<ListBox>(ListFormatsElementName, true, ref errMessage);
			this._elementChkThousand = this.GetTemplateChild<CheckBox>(ChkThousandElementName, true, ref errMessage);
			this._elementNumDec = this.GetTemplateChild<C1NumericBox>(NumDecElementName, true, ref errMessage);
			this._elementTxtCustom = this.GetTemplateChild<TextBox>(TxtCustomElementName, true, ref errMessage);
			this._elementLblSample = this.GetTemplateChild<TextBlock>(LblSampleElementName, true, ref errMessage);
			this._elementPDecimals = this.GetTemplateChild<Panel>(PDecimalsElementName, true, ref errMessage);
			this._elementPCustom = this.GetTemplateChild<Panel>(PCustomElementName, true, ref errMessage);

			if (!string.IsNullOrEmpty(errMessage))
			{
				// With no template there is nothing to report.
				if (this.Template == null) return;
				// In the designer a bad template is ignored instead of throwing.
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1FormatEditor.\nDetails: {0}", errMessage));
				return;
			}
			// Handlers are hooked once per template; applying a new template adds them to the new
			// parts.
			this.Init();
		}

		#endregion

		#endregion

		private string _numberFormats;
		private string _dateFormats;
		private string _invalidFormat;
	}
}
