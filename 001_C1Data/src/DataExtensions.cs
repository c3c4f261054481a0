using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using C1.Data.ClientViews;
using C1.Data.DataSource;
using C1.Data.Util;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Utils;

namespace C1.Data
{
    /// <summary>
    /// Provides extension methods for $ namespace assemblies.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "Can't support generics at .NET 4 projects")]
    public static class DataExtensions
    {
        #region ** IEnumerable

        /// <summary>
        /// Converts any <see cref="IEnumerable{T}"/> to its entity (non-lightweight) analog and logs it to be saved.
        /// </summary>
        /// <typeparam name="T">The type of objects in the collection.</typeparam>
        /// <param name="query">The original collection.</param>
        /// <param name="scope">The destination scope.</param>
        /// <returns>
        /// Collection of same objects, but logged in the scope.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "We don't need this 'cause of the 'yield return'.")]
        public static IEnumerable<T> ExecuteIn<T>(this IEnumerable<T> query, ClientScope scope)
        {
            // Because the method uses yield, these checks run only when enumeration starts, not at
            // the call.
            Argument.NotNull(query, "query");
            Argument.NotNull(scope, "scope");

            foreach (var v in query)
            {
                // Each item is registered with the scope just before it is handed out, so items
                // the caller never reads are never registered.
                scope.AddRef(v);
                yield return v;
            }
        }

        #endregion ** IEnumerable

        #region ** internal

        /// <summary>
        /// Commas and semicolons both separate entries. Empty entries are dropped and duplicates
        /// removed, so "a,,b;a" gives a and b; null gives an empty sequence.
        /// </summary>
        internal static IEnumerable<string> Split(string text)
        {
            if (text == null)
                return Enumerable.Empty<string>();
            return text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Distinct();
        }

        /// <summary>
        /// Order and repetition are ignored: "a;b" equals "b,a,a", and null equals an empty string.
        /// </summary>
        internal static bool IncludedPropertiesEqual(string pathList1, string pathList2)
        {
            var set = new HashSet<string>(Split(pathList1));
            return set.SetEquals(Split(pathList2));
        }

        #endregion
    }
}
