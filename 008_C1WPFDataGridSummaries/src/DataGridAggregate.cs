using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.IO;
using System.Xml;
using System.Xml.Linq;
namespace C1.WPF.DataGrid.Summaries
{
    /// <summary>
    /// Defines an aggregate function.
    /// </summary>
    public abstract class DataGridAggregate : DependencyObject
    {
        /// <summary>
        /// Identifies the <see cref="AggregateFunctions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AggregateFunctionsProperty = DependencyProperty.RegisterAttached("AggregateFunctions", typeof(DataGridAggregatesCollection), typeof(DataGridAggregate), new PropertyMetadata(
            (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            {
                // This callback runs once per column; the column is expected to be a
                // DataGridColumn, as nothing else carries this attached property meaningfully.
                var col = d as DataGridColumn;
                var oldCollection = e.OldValue as DataGridAggregatesCollection;
                // A fresh lambda is built on every change, so the removal below never matches the
                // handler added in an earlier call; old collections keep their subscription.
                NotifyCollectionChangedEventHandler handler = (s, ev) =>
                    col.Refresh(true, false, true);
                if (oldCollection != null)
                    oldCollection.CollectionChanged -= handler;
                var newCollection = e.NewValue as DataGridAggregatesCollection;
                if (newCollection != null)
                    newCollection.CollectionChanged += handler;
                // Refresh immediately so cells show the new aggregate set without waiting for a
                // collection change.
                col.Refresh(true, false, true);
            })
        );

        /// <summary>
        /// Gets the <see cref="AggregateFunctions"/> attached to the specified DataGridColumn.
        /// </summary>
        /// <param name="column">The DataGridColumn to get.</param>
        /// <returns>The object that represents the collection of aggregates.</returns>
        public static DataGridAggregatesCollection GetAggregateFunctions(DataGridColumn column)
        {
            return (DataGridAggregatesCollection)column.GetValue(AggregateFunctionsProperty);
        }

        /// <summary>
        /// Assigns <see cref="AggregateFunctions"/> to the specified DataGridColumn.
        /// </summary>
        /// <param name="column">The DataGridColumn to assign.</param>
        /// <param name="aggregates">The object that represents the collection of aggregates.</param>
        public static void SetAggregateFunctions(DataGridColumn column, DataGridAggregatesCollection aggregates)
        {
            column.SetValue(AggregateFunctionsProperty, aggregates);
        }

        /// <summary>
        /// Identifies the <see cref="ResultTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ResultTemplateProperty = DependencyProperty.Register("ResultTemplate", typeof(DataTemplate), typeof(DataGridAggregate), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> used to display the result of the aggregate computation for cells.
        /// </summary>
        public DataTemplate ResultTemplate
        {
            get { return (DataTemplate)GetValue(ResultTemplateProperty); }
            set { SetValue(ResultTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ResultFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AggregateFormatProperty = DependencyProperty.Register("ResultFormat", typeof(string), typeof(DataGridAggregate), new PropertyMetadata("{0}"));

        /// <summary>
        /// Gets or sets the stringFormat that is used to display the result of the aggregate computation.
        /// </summary>
        public string ResultFormat
        {
            get { return (string)GetValue(AggregateFormatProperty); }
            set { SetValue(AggregateFormatProperty, value); }
        }

        /// <summary>
        /// Computes the result of the aggregate.
        /// </summary>
        /// <param name="rows">The collection of rows.</param>
        /// <param name="column">The column to compute for.</param>
        /// <param name="recursive">if set to <c>true</c> the function is applied recursively on sub-groups.</param>
        /// <returns>The aggregate result.</returns>
        public abstract object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive);

        /// <summary>
        /// Builds the display element for one aggregate: the raw result is the content and the
        /// template applies ResultFormat, unless an explicit ResultTemplate is set.
        /// </summary>
        public virtual System.Windows.Controls.ContentPresenter GetResult(DataGridRowCollection rows, DataGridColumn column, bool recursive)
        {
            var contentpresenter = new ContentPresenter();
            var result = Compute(rows, column, recursive);
            contentpresenter.ContentTemplate = ResultTemplate ?? GetDataTemplateFromString(ResultFormat);
            contentpresenter.Content = result;
            return contentpresenter;
        }


        /// <summary>
        /// Plain text form used for copy and export; any failure, including a format string that
        /// does not match, yields an empty string rather than an exception.
        /// </summary>
        public virtual string GetResultText(DataGridRowCollection rows, DataGridColumn column, bool recursive)
        {
            try
            {
                var result = Compute(rows, column, recursive);
                return string.Format(this.ResultFormat, result);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Turns a composite format such as "Total: {0} units" into a horizontal StackPanel of
        /// TextBlocks: "Total: ", a {Binding} to the result, then " units". Format specifiers such
        /// as "{0:N2}" are not recognised; only the exact "{0}" becomes a binding.
        /// </summary>
        public static DataTemplate GetDataTemplateFromString(string stringFormat)
        {
                // Escaped braces are masked with "__" (same length) so "{{0}}" is not taken as a
                // placeholder; indices found in the masked copy stay valid for the unmasked
                // original.
                string modifiedFormat = stringFormat.Replace("{" + "{", "__").ReplaceFromEnd("}}", "__");
                int startIndex = 0, index;
                string xaml = "";
                do
                {
                    index = modifiedFormat.IndexOf("{0}", startIndex);
                    string constant = "";
                    if (index >= 0)
                    {
                        // Literal text is cut from the original string, not the masked one, so
                        // escaped braces are restored by the next step.
                        constant = stringFormat.Substring(startIndex, index - startIndex);
                        startIndex = index + 3;
                    }
                    else
                    {
                        constant = stringFormat.Substring(startIndex);
                    }
                    if (constant.Length > 0)
                    {
                        constant = constant.Replace("{{", "{").Replace("}}", "}");
                        // XAttribute escapes the literal, so characters such as "<", "&" or a
                        // quote in the format do not break the generated XAML; the leading "{}"
                        // keeps a literal starting with "{" from being read as a markup extension.
                        xaml += string.Format("<TextBlock {0}/>", new XAttribute("Text", "{}" + constant));
                    }
                    if (index >= 0)
                    {
                        xaml += "<TextBlock Text=\"{Binding}\"/>";
                    }
                }
                while (index >= 0);

                return XamlReader.Load(XmlReader.Create(new StringReader("<DataTemplate " +
                                                                          "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
                                                                          "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
                                                                          "<StackPanel Orientation=\"Horizontal\">" + xaml + "</StackPanel></DataTemplate>"))) as
                    DataTemplate;
        }
    }

    /// <summary>
    /// Base for numeric-style aggregates: the result goes through the column's own converter,
    /// format and culture, so totals look like the column's cells.
    /// </summary>
    public abstract class DataGridAggregateWithFormat : DataGridAggregate
    {
        public override ContentPresenter GetResult(DataGridRowCollection rows, DataGridColumn column, bool recursive)
        {
            var contentpresenter = new ContentPresenter();
            var result = Compute(rows, column, recursive);
            // Falls back to a numeric converter when the column is unbound or its binding has no
            // converter.
            var converter = column is DataGridBoundColumn && ((column as DataGridBoundColumn).Binding.Converter != null) ? (column as DataGridBoundColumn).Binding.Converter : new DataGridNumericConverter();
            var format = column is DataGridBoundColumn ? (column as DataGridBoundColumn).Format : null;
            var culture = column is DataGridBoundColumn && (column as DataGridBoundColumn).Binding.ConverterCulture != null ? (column as DataGridBoundColumn).Binding.ConverterCulture : System.Globalization.CultureInfo.CurrentCulture;
            contentpresenter.ContentTemplate = ResultTemplate ?? GetDataTemplateFromString(ResultFormat);
            contentpresenter.Content = converter.Convert(result, typeof(string), format, culture);
            return contentpresenter;
        }

    }

    /// <summary>
    /// ReplaceFromEnd reverses the string, replaces, and reverses back; for a symmetric pattern
    /// like "}}" this pairs braces from the right, so "}}}" becomes "}__" instead of "__}".
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// Replaces occurrences of a value, scanning the string from its end.
        /// </summary>
        public static string ReplaceFromEnd(this string source, string oldValue, string newValue)
        {
            return new string(new string(source.Reverse().ToArray()).Replace(oldValue, newValue).Reverse().ToArray());
        }
    }
}
