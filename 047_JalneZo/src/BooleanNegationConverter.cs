/*
 * Value converter that inverts a bool in both binding directions, so a control can show the
 * opposite of a source flag.
 */
using System;
using System.Windows.Data;

namespace JalneZo
{
    /// <summary>
    /// A converter that takes in a boolean and gives you the opposite.
    /// </summary>
    public class BooleanNegationConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Any non-bool value, null included, becomes false instead of an error.
            if ( value is bool )
            {
                bool b = ( bool )value;
                return !b;
            }
            else
                return false;
        }

        /// <summary>
        /// Mirrors Convert, so a two-way binding writes back the negation.
        /// </summary>
        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if ( value is bool )
            {
                bool b = ( bool )value;
                return !b;
            }
            else
                return false;
        }
    }
}
