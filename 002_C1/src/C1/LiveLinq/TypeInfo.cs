/*
 * Caches per-type metadata in static fields of a nested generic class, so each value is computed
 * once per type argument: a property descriptor collection, a read-only version of it, and whether
 * the type is comparable. Generic members read the cache directly; the Type-based overloads reach
 * the same cache by closing a private generic method over the type through reflection and invoking
 * it.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using C1.LiveLinq.Metadata;
using System.Windows;

namespace C1.LiveLinq
{
    internal static class TypeInfo
    {
        /// <summary>
        /// Found by name, so renaming IsComparableLateBind or GetPropertiesLateBound would leave
        /// these null.
        /// </summary>
        static readonly MethodInfo _isComparableMethod = typeof(TypeInfo).GetMethod("IsComparableLateBind", BindingFlags.Static | BindingFlags.NonPublic);
        static readonly MethodInfo _getPropertiesMethod = typeof(TypeInfo).GetMethod("GetPropertiesLateBound", BindingFlags.Static | BindingFlags.NonPublic);

        static bool IsComparableLateBind<T>()       { return GenericStore<T>.IsComparable; }
        public static bool IsComparable<T>()        { return IsComparableLateBind<T>(); }
        public static bool IsComparable(Type type)  { return (bool)_isComparableMethod.MakeGenericMethod(type).Invoke(null, null); }


        private class GenericStore<T>
        {
            /// <summary>
            /// Static readonly fields of GenericStore&lt;T&gt; are initialized once per T, the
            /// first time that closed type is used.
            /// </summary>
            public static readonly PropertyDescriptorCollection Properties = PropertyDescriptorExtensions.CreateProperties(typeof(T));
            /// <summary>
            /// Field initializers run in textual order, so Properties is already set when this copy
            /// is made.
            /// </summary>
            public static readonly PropertyDescriptorCollection ReadOnlyProperties = Properties.MakeReadOnly();
            public static readonly bool IsComparable = ComputeIsComparable();

            static bool ComputeIsComparable()
            {
                var type = typeof(T);

                // Directly comparable: String, DateTime
                if (typeof(IComparable<T>).IsAssignableFrom(type))
                {
                    return true;
                }

                // Nullable<Double>, Nullable<int>
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    // For int?, Nullable<int> does not implement IComparable<int?>, so the test
                    // checks that int implements IComparable<int>.
                    var argType = type.GetGenericArguments()[0];
                    if (typeof(IComparable<>).MakeGenericType(argType).IsAssignableFrom(argType))
                    {
                        return true;
                    }
                }

                // Object which implements the untyped IComparable instead of typed IComparable<T>
                return typeof(IComparable).IsAssignableFrom(type);
            }
        }

        public static PropertyDescriptorCollection GetProperties<T>()
        {
            return GetProperties<T>(false);
        }

        public static PropertyDescriptorCollection GetProperties<T>(bool makeReadOnly)
        {
            if (makeReadOnly)
                return GenericStore<T>.ReadOnlyProperties;

            return GenericStore<T>.Properties;
        }

        internal static PropertyDescriptorCollection GetPropertiesLateBound<T>()
        {
            return GetProperties<T>(false);
        }

        public static PropertyDescriptorCollection GetProperties(Type type)
        {
            // DateTime skips the reflection call and reads its cache directly.
            if (type == typeof(DateTime))
                return GetProperties<DateTime>();
            // The as cast gives null if the invoked method returns something other than a
            // PropertyDescriptorCollection.
            return _getPropertiesMethod.MakeGenericMethod(type).Invoke(null, null) as PropertyDescriptorCollection;
        }
    }
}
