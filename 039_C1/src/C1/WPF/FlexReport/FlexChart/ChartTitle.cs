using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.FlexChart;

namespace C1.WPF.FlexReport.FlexChart
{
	/// <summary>
	/// Represents a title in the chart axis, series or whole flex chart element.
	/// </summary>
	public class ChartTitle : ChartObject, IChartAxis
	{
		#region ** fields

		private const bool DefaultBorder = false;
		private const HorizontalAlignment DefaultHorizontalAlignment = HorizontalAlignment.Center;

		private string _content;
		private bool _border;
		private HorizontalAlignment _horizontalAlignment = HorizontalAlignment.Center;
		private ChartStyle _style;
		private ChartStyle _borderStyle;

		#endregion ** fields

		#region ** ctor

		internal ChartTitle(FlexChartFieldBase owner)
		{
			Owner = owner;
			// Both styles start from the owner's font; with a null owner they start without one.
			_style = new ChartStyle(this, owner != null ? owner.Font : null);
			_borderStyle = new ChartStyle(this, owner != null ? owner.Font : null);
		}

		#endregion ** ctor

		#region ** object model

		// serialization stuff
		internal bool ShouldSerializeContent()
		{
			return !string.IsNullOrEmpty(_content);
		}

		internal void ResetContent()
		{
			_content = null;
		}

		internal bool ShouldSerializeStyle()
		{
			return _style.ShouldSerialize();
		}

		internal void ResetStyle()
		{
			_style.Reset();
		}

		internal bool ShouldSerializeBorderStyle()
		{
			return _borderStyle.ShouldSerialize();
		}

		internal void ResetBorderStyle()
		{
			_borderStyle.Reset();
		}

		/// <summary>
		/// True when any setting differs from its default; an owner can skip writing the whole
		/// title when this is false.
		/// </summary>
		internal virtual bool ShouldSerialize()
		{
			return ShouldSerializeContent()
				|| _border
				|| _horizontalAlignment != DefaultHorizontalAlignment
				|| _style.ShouldSerialize()
				|| _borderStyle.ShouldSerialize();
		}

		/// <summary>
		/// Returns every setting to the value ShouldSerialize treats as default, so ShouldSerialize
		/// is false right after a reset.
		/// </summary>
		internal virtual void Reset()
		{
			ResetContent();
			_border = false;
			_horizontalAlignment = DefaultHorizontalAlignment;
			_style.Reset();
			_borderStyle.Reset();
		}

		internal override IC1PropsTable GetPropsTable()
		{
			return _objectProperties;
		}

		#endregion ** object model

		#region ** public

		/// <summary>Returns the containing series, axis or chart element for the title.</summary>
		public override FlexChartFieldBase Field
		{
			get { return (FlexChartFieldBase)Owner; }
		}

		/// <summary>Gets or sets the text of the title.</summary>
		public string Content
		{
			get { return _content; }
			set
			{
				if (_content == value)
				{
					return;
				}
				_content = value;
				OnPropertyChanged();
			}
		}

		/// <summary>Gets or sets a value indicating whether drawing border around title.</summary>
		[DefaultValue(DefaultBorder)]
		public bool Border
		{
			get { return _border; }
			set
			{
				if (_border == value)
				{
					return;
				}
				_border = value;
				OnPropertyChanged();
			}
		}

		/// <summary>Gets or sets the horizontal alignment of this item within its parent.</summary>
		[DefaultValue(DefaultHorizontalAlignment)]
		public HorizontalAlignment HorizontalAlignment
		{
			get { return _horizontalAlignment; }
			set
			{
				if (_horizontalAlignment == value)
				{
					return;
				}
				_horizontalAlignment = value;
				OnPropertyChanged();
			}
		}

		/// <summary>Gets title style.</summary>
		public ChartStyle Style
		{
			get { return _style; }
		}

		/// <summary>Gets border style.</summary>
		public ChartStyle BorderStyle
		{
			get { return _borderStyle; }
		}
		#endregion

		#region ** IC1Cloneable

		/// <summary>Assign all values of source object to this <see cref="ChartObject"/> instance.</summary>
		/// <param name="source">Source <see cref="ChartObject"/> to assign from.</param>
		public override void AssignFrom(object source)
		{
			// A source that is not a ChartTitle throws an InvalidCastException; a null source
			// throws a NullReferenceException on the next line.
			ChartTitle st = (ChartTitle)source;
			_content = st._content;
			_border = st._border;
			_horizontalAlignment = st._horizontalAlignment;
			// Styles are copied into the existing instances instead of being replaced, so Style
			// and BorderStyle keep their identity.
			_style.AssignFrom(st._style);
			_borderStyle.AssignFrom(st._borderStyle);
		}

		/// <summary>Creates a new instance of the <see cref="ChartObject"/> derived class.</summary>
		/// <returns>A new <see cref="ChartObject"/> object.</returns>
		public override object CreateSame()
		{
			// The copy is made with a null owner, so it holds no link to any series, axis or chart
			// until an owner is set.
			return new ChartTitle(null);
		}

		/// <summary>Copys the current <see cref="ChartObject"/> instance settings to the destination object.</summary>
		/// <param name="dst">The <see cref="ChartObject"/> instance to be cloned.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CopyTo(C1.WPF.Document.FlexChart.ChartTitle dst)
		{
			// Style objects on the destination are filled in place; only the scalar settings are
			// assigned.
			dst.Border = _border;
			_borderStyle.CopyTo(dst.BorderStyle);
			dst.Content = _content;
			dst.HorizontalAlignment = _horizontalAlignment;
			_style.CopyTo(dst.Style);
		}

		#endregion

		#region ** serialization

		private static readonly ChartTitlePropsTable _objectProperties = new ChartTitlePropsTable();

		/// <summary>
		/// Each entry pairs a property name with a writer and a reader; the names are the keys in
		/// saved reports, so renaming one breaks loading of older files.
		/// </summary>
		private class ChartTitlePropsTable : C1PropsTable<ChartTitle>
		{
			private const string PropContent = "Content";
			private const string PropBorder = "Border";
			private const string PropHorzAlign = "HorizontalAlignment";
			private const string PropStyle = "Style";
			private const string PropBorderStyle = "BorderStyle";


			public ChartTitlePropsTable()
			{
				RegisterProp(PropContent, (w, o) =>
				{
					// An empty string is not written, so after a load it comes back as null, not
					// as an empty string.
					if (o.ShouldSerializeContent())
					{
						w.WriteString(PropContent, o._content);
					}
				}, (w, o) => o._content = w.ReadString());

				RegisterProp(PropBorder,
					(w, o) => w.WriteBool(PropBorder, o._border, DefaultBorder),
					(w, o) => o._border = w.ReadBool());

				RegisterProp(PropHorzAlign,
					(w, o) => w.WriteEnum(PropHorzAlign, o._horizontalAlignment, DefaultHorizontalAlignment),
					(w, o) => o._horizontalAlignment = w.ReadEnum<HorizontalAlignment>());

				RegisterProp(PropStyle,
					(w, o) =>
					{
						if (o.ShouldSerializeStyle())
						{
							w.WriteObject(PropStyle, o._style);
						}
					},
					(r, o) => r.ReadObject(o._style));

				RegisterProp(PropBorderStyle,
					(w, o) =>
					{
						if (o.ShouldSerializeBorderStyle())
						{
							w.WriteObject(PropBorderStyle, o._borderStyle);
						}
					},
					(r, o) => r.ReadObject(o._borderStyle));
			}
		}

		#endregion
	}

}
