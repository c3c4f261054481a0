/*
 * Builds and reshapes property descriptors for component types. Reflection collects readable
 * non-indexed properties and non-private fields, level by level from the type up through its base
 * types, and keeps the first descriptor found for each name. CreateProperties picks the source:
 * TypeDescriptor when a description provider attribute is present, reflection with column-name
 * accessors for DataRow subclasses, and plain reflection otherwise. The exposure helpers drop
 * hidden or non-browsable descriptors, unwrap Nullable types and mark their results with
 * IPreparedForExposion, so a second pass returns those results unchanged. The other helpers build
 * comparers, lambda expressions, read-only wrappers and transactional wrappers.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;

using C1.LiveLinq.Collections;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Listeners;
using IElementTypeProvider = C1.LiveLinq.Metadata.IElementTypeProvider;
using Expression = System.Linq.Expressions.Expression;

#endregion

namespace C1.LiveLinq.Metadata
{
    internal static partial class PropertyDescriptorExtensions
    {
        /// <summary>
        /// Returns null for write-only properties, indexed properties and any member that is
        /// neither a property nor a field, so callers have to filter out nulls.
        /// </summary>
        internal static PropertyDescriptorBase CreatePropertyDescriptor(MemberInfo member, Type componentType)
        {
            var property = member as PropertyInfo;
            if (property != null)
            {
                // An indexer needs index arguments that a single-component GetValue cannot supply,
                // so it gets no descriptor.
                if (!property.CanRead || property.GetIndexParameters().Length != 0)
                {
                    return null;
                }

                return new ReflectedPropertyDescriptor(property);
            }

            var field = member as FieldInfo;
            if (field != null)
            {
                return new FieldDescriptor(field);
            }

            return null;
        }

        /// <summary>
        /// For a bracketed name, returns the text inside the first balanced pair. For example,
        /// "&lt;Name&gt;k__BackingField" reaches count 0 at index 5 and gives Substring(1, 4) =
        /// "Name", and "&lt;A&lt;B&gt;&gt;x" gives "A&lt;B&gt;". Without a bracketed name, it
        /// strips one leading "_" or "$", so "_count" becomes "count". Otherwise it returns null.
        /// </summary>
        private static string ObtainPropertyName(FieldInfo field)
        {
            var name = field.Name;
            // A name that starts with '<' but never closes its brackets falls through to the
            // prefix check below.
            if (name.Length >= 3 && name[0] == '<')
            {
                var count = 1;
                for (var idx = 1; idx < name.Length; idx++)
                {
                    var ch = name[idx];
                    if (ch == '<')
                    {
                        count++;
                    }
                    else if (ch == '>')
                    {
                        if (--count == 0)
                        {
                            return name.Substring(1, idx - 1);
                        }
                    }
                }
            }

            if (field.Name.StartsWith("_") || field.Name.StartsWith("$"))
            {
                return field.Name.Substring(1);
            }

            return null;
        }

        private static bool PropertyIsAllowed(PropertyInfo prop)
        {
            // Only properties declared on DataRow itself are rejected, such as ItemArray.
            // Properties added by a derived row type still pass.
            if (prop.DeclaringType == typeof(DataRow))
            {
                return false;
            }

            return true;
        }

        public static IEnumerable<PropertyDescriptorBase> GetClrPropertiesAndFields(Type componentType)
        {
            // Walks the whole hierarchy rather than only the members declared on componentType.
            return GetClrPropertiesAndFields(componentType, false);
        }

        public static IEnumerable<PropertyDescriptorBase> GetClrPropertiesAndFields(this Type componentType, bool declaredOnly)
        {
            // DeclaredOnly makes each GetMembers call return just one level of the hierarchy, and
            // the loop below climbs the levels itself.
            var flags = ReflectionExtensions.AllInstanceMembers | BindingFlags.DeclaredOnly;

            // Holds the names already taken. Because the loop runs from the most derived type
            // towards object, a derived member hides a base member that has the same descriptor
            // name.
            var properties = new HashSet<string>();
            var descriptors = new List<PropertyDescriptorBase>();

            for (Type currentCompType = componentType; currentCompType != null; currentCompType = currentCompType.BaseType) // accessing btype.GetProperties includes properties of base types, which we don't want.
            {

                // Keeps allowed properties and non-private fields that LiveLinq may see, skips
                // members whose PropertyDescriptorAttribute has Ignore set, and drops members for
                // which CreatePropertyDescriptor returns null.
                var query = from m in currentCompType.GetMembers(flags)
                            where (
                                    (m.MemberType == MemberTypes.Property && PropertyIsAllowed(m as PropertyInfo))
                                    || (m.MemberType == MemberTypes.Field && !(((FieldInfo)m).IsPrivate))
                                )
                                && (m.IsVisibleToLiveLinq())
                            let atr = (PropertyDescriptorAttribute)Attribute.GetCustomAttribute(m, typeof(PropertyDescriptorAttribute))
                            where !(atr != null && atr.Ignore) // ignore properties marked as such
                            let descr = CreatePropertyDescriptor(m, componentType)
                            where descr != null
                            select new { Member = m, Descriptor = descr };

                foreach (var item in query)
                {
                    // HashSet.Add returns false for a name that is already present, so only the
                    // first descriptor with a given name is kept.
                    if (properties.Add(item.Descriptor.Name))
                    {
                        descriptors.Add(item.Descriptor);
                    }
                }

                // With declaredOnly set, only members declared directly on componentType are
                // returned.
                if (declaredOnly)
                {
                    break;
                }
            }

            return descriptors;
        }

        /// <summary>
        /// Presents a Nullable&lt;T&gt; property as plain T, so that binding sees, for example, int
        /// instead of int?. A null value passes through as null.
        /// </summary>
        private class NonNullablePropertyDescriptor<T> : PropertyDescriptorDecorator, IPreparedForExposion where T : struct
        {
            public NonNullablePropertyDescriptor(PropertyDescriptor property)
                : base(property)
            {
            }
            public override Type PropertyType
            {
                get
                {
                    return typeof(T);
                }
            }
            protected override object GetValueCore(object component)
            {
                var value = base.GetValueCore(component);
                // A boxed Nullable<T> is either null or a boxed T. This test therefore matches any
                // non-null T value, which is unboxed and boxed again as T.
                if (value is T?)
                {
                    var nullable = (T?)value;
                    value = nullable.HasValue ? (object)nullable.Value : null;
                }
                return value;
            }
            /// <summary>
            /// Null values and T values are forwarded to the wrapped descriptor as they are.
            /// </summary>
            protected override void SetValueCore(object component, object value)
            {
                if (value == null)
                {
                    value = null;
                }
                else if (value is T)
                {
                    value = (T)value;
                }
                base.SetValueCore(component, value);
            }
        }

        /// <summary>
        /// The marker interface tells GetExposedProperties that the contents were already filtered,
        /// so the collection is returned as it is.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private class ExposedPropertyDescriptorCollection : PropertyDescriptorCollection, IPreparedForExposion
        {
            public ExposedPropertyDescriptorCollection(PropertyDescriptor[] properties)
                : base(properties)
            {
            }
        }

        /// <summary>
        /// A read-only item property list that carries the marker interface, so
        /// GetExposedProperties returns it unchanged.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private class ExposedItemProperties : ReadOnlyCollection<ItemPropertyInfo>, IPreparedForExposion
        {
            public ExposedItemProperties(IEnumerable<ItemPropertyInfo> props)
                : base(props.ToList())
            {
            }
        }

        internal static PropertyDescriptorCollection CreateProperties(this Type componentType)
        {
            // The inherit flag is true, so a provider attribute on a base type also routes here.
            // The custom provider then supplies the properties through TypeDescriptor.
            if (componentType.IsDefined(typeof(TypeDescriptionProviderAttribute), true))
            {
                var props = TypeDescriptor.GetProperties(componentType);

                if (props.Count == 0)
                {
                    return PropertyDescriptorCollection.Empty;
                }

                // Copies the descriptors into a new array so the returned collection does not
                // share storage with TypeDescriptor's collection.
                var descrs = new PropertyDescriptor[props.Count];
                for (var i = 0; i < descrs.Length; i++)
                {
                    descrs[i] = props[i];
                }

                return new PropertyDescriptorCollection(descrs);
            }

            // Typed row classes start from reflection. Each property marked with
            // GeneratedCodeAttribute is then replaced by a ColumnNameAccessor built from its name
            // and type, while fields and other properties keep their reflected descriptors.
            if (componentType.IsSubclassOf(typeof(DataRow)))
            {
                // return strongly typed column properties with full row support
                var descrs = GetClrPropertiesAndFields(componentType).Cast<PropertyDescriptor>().ToArray();
                for (var i = 0; i < descrs.Length; i++)
                {
                    var clrPropDescr = descrs[i] as ReflectedPropertyDescriptor;
                    if (clrPropDescr != null && clrPropDescr.Property.IsDefined(typeof(System.CodeDom.Compiler.GeneratedCodeAttribute), false))
                    {
                        descrs[i] = new ColumnNameAccessor(clrPropDescr.Property.Name, clrPropDescr.Property.PropertyType);
                    }
                }
                return new PropertyDescriptorCollection(descrs);
            }

            return CreateClrMemberPropertyDescriptors(componentType);
        }

        internal static PropertyDescriptorCollection CreateClrMemberPropertyDescriptors(Type componentType)
        {
            // Plain reflection over the whole hierarchy, used when no provider attribute or
            // DataRow base applies.
            return new PropertyDescriptorCollection(GetClrPropertiesAndFields(componentType).Cast<PropertyDescriptor>().ToArray());
        }

        /// <summary>
        /// Looks up by member name first. If that finds nothing, it tries the name given in the
        /// member's PropertyDescriptorAttribute, and it returns null if neither matches.
        /// </summary>
        internal static PropertyDescriptor FindByMember(this PropertyDescriptorCollection collection, MemberInfo member)
        {
            member = member.Normalize();
            var descriptor = collection[member.Name];
            if (descriptor == null)
            {
                var attr = (PropertyDescriptorAttribute)Attribute.GetCustomAttribute(member, typeof(PropertyDescriptorAttribute));
                if (attr != null && !string.IsNullOrEmpty(attr.Name))
                {
                    descriptor = collection[attr.Name];
                }
            }
            return descriptor;
        }

        /// <summary>
        /// Maps each descriptor through the selector and drops null results, so the array can be
        /// shorter than the input. Empty input returns a shared empty array.
        /// </summary>
        internal static PropertyDescriptor[] SelectArray(this PropertyDescriptorCollection properties, Func<PropertyDescriptor, PropertyDescriptor> selector)
        {
            if (properties.Count == 0)
            {
                return EmptyArray<PropertyDescriptor>.Instance;
            }
            var result = new List<PropertyDescriptor>(properties.Count);
            for (var idx = 0; idx < properties.Count; idx++)
            {
                var item = selector(properties[idx]);
                if (item != null)
                {
                    result.Add(item);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// An empty result, including the case where the selector rejects every descriptor, becomes
        /// PropertyDescriptorCollection.Empty.
        /// </summary>
        internal static PropertyDescriptorCollection SelectCollection(this PropertyDescriptorCollection properties, Func<PropertyDescriptor, PropertyDescriptor> selector)
        {
            var propArray = SelectArray(properties, selector);
            if (propArray.Length == 0)
            {
                return PropertyDescriptorCollection.Empty;
            }
            return new PropertyDescriptorCollection(propArray);
        }

        /// <summary>
        /// Returns the same instance when the types already match. Otherwise it wraps the
        /// descriptor so that values pass through convertMethod.
        /// </summary>
        internal static PropertyDescriptor Cast(this PropertyDescriptor property, Type destType, MethodInfo convertMethod)
        {
            if (property.PropertyType == destType)
            {
                return property;
            }
            return new ConvertingPropertyDescriptor(property, destType, convertMethod);
        }

        internal static PropertyDescriptorCollection MakeReadOnly(this PropertyDescriptorCollection properties)
        {
            return properties.SelectCollection(p => p.MakeReadOnly());
        }

        /// <summary>
        /// A descriptor that is already read-only is returned as it is, so wrappers are not
        /// stacked.
        /// </summary>
        internal static PropertyDescriptor MakeReadOnly(this PropertyDescriptor property)
        {
            if (property.IsReadOnly)
            {
                return property;
            }
            return new PropertyDescriptorDecorator(property, property.ComponentType, true);
        }

        /// <summary>
        /// Uses the Default option, which rethrows when values of incompatible types are compared.
        /// </summary>
        internal static IComparer<T> CreateItemComparer<T>(PropertyDescriptor property, bool ascending)
        {
            return CreateItemComparer<T>(property, ascending, DifferentTypeComparison.Default);
        }

        internal static IComparer<T> CreateItemComparer<T>(this PropertyDescriptor property, bool ascending, DifferentTypeComparison options)
        {
            TypeInfo.IsComparable(property.PropertyType);
            // The sort key is read through the descriptor for every comparison.
            return CreateItemComparer<T>(x => property.GetValue(x), property.PropertyType, ascending, options);
        }

        /// <summary>
        /// The value comparison returns 0 for the same reference. Null and DBNull sort before every
        /// other value. A key type without IComparable may be compared through a chosen display
        /// property or through ToString. The rest goes to Comparer.Default, and descending order
        /// negates the whole comparer.
        /// </summary>
        internal static IComparer<T> CreateItemComparer<T>(Func<T, object> sortKeySelector, Type sortKeyType, bool ascending, DifferentTypeComparison options)
        {
            var useCompareProperty = false;
            PropertyInfo compareProperty = null;
            // A null sortKeyType skips the display-property lookup, so values go straight to
            // Comparer.Default.
            if (sortKeyType != null && !ReflectionExtensions.ImplementsInterface(sortKeyType, typeof(IComparable)))
            {
                useCompareProperty = ReflectionExtensions.TryChooseDisplayProperty(sortKeyType, out compareProperty, false);
            }

            var valueComparer = new Comparison<object>((x, y) =>
            {
                // Also returns 0 for two nulls, or for two DBNull values, because DBNull.Value is
                // a single instance.
                if (object.ReferenceEquals(x, y))
                {
                    return 0;
                }

                if (x == null || x == DBNull.Value)
                {
                    return -1;
                }
                else if (y == null || y == DBNull.Value)
                {
                    return 1;
                }

                // The substitution applies only when both values are of sortKeyType. If no display
                // property was chosen, a non-atomic type falls back to comparing ToString results.
                if (useCompareProperty && sortKeyType.IsInstanceOfType(x) && sortKeyType.IsInstanceOfType(y))
                {
                    if (compareProperty != null)
                    {
                        x = compareProperty.GetValue(x, null);
                        y = compareProperty.GetValue(y, null);
                    }
                    else if (!sortKeyType.IsAtomic())
                    {
                        x = x.ToString();
                        y = y.ToString();
                    }
                }

                try
                {
                    // Comparer.Default throws ArgumentException when neither value implements
                    // IComparable, or when the values are of types that cannot be compared, such
                    // as an int and a string.
                    return System.Collections.Comparer.Default.Compare(x, y);
                }
                catch (ArgumentException)
                {
                    if (options == DifferentTypeComparison.Default)
                    {
                        throw;
                    }
                    // With CompareTypeNames, mismatched values are ordered by type name. For
                    // example, an Int32 sorts before a String because "Int32" compares lower than
                    // "String".
                    return x.GetType().Name.CompareTo(y.GetType().Name);
                }
            });

            var result = ComparerExtensions.CreateComparer<T>((x, y) => valueComparer(sortKeySelector(x), sortKeySelector(y)));

            if (!ascending)
            {
                result = result.Negate<T>();
            }

            return result;
        }

        /// <summary>
        /// A name is hidden when it is a public instance property declared directly on DataRow,
        /// DataRowView or DependencyObject. The lookup uses the exact ComponentType, so only
        /// descriptors whose component type is one of those three are checked. Listener providers
        /// then decide for themselves, and every other descriptor counts as public.
        /// </summary>
        public static bool IsPublic(this PropertyDescriptor propertyDescriptor)
        {
            HashSet<string> hiddenProps;
            if (_hiddenProperties.TryGetValue(propertyDescriptor.ComponentType, out hiddenProps) && hiddenProps.Contains(propertyDescriptor.Name))
            {
                return false;
            }
            var listenerProvider = propertyDescriptor as IListenerProvider;
            return listenerProvider == null || listenerProvider.IsPublic;
        }

        /// <summary>
        /// Built once, when the type is initialized, from the properties each of the three types
        /// declares itself.
        /// </summary>
        private static Dictionary<Type, HashSet<string>> _hiddenProperties = new[] { typeof(DataRow), typeof(DataRowView), typeof(DependencyObject) }.ToDictionary(t => t, t => new HashSet<string>(from m in t.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance) select m.Name));

        /// <summary>
        /// Uses the descriptor's own listener if it provides one, and otherwise a default listener
        /// for the component type.
        /// </summary>
        public static PropertyChangeListener<object> CreateListener(this PropertyDescriptor propertyDescriptor)
        {
            var listenerProvider = propertyDescriptor as IListenerProvider;
            if (listenerProvider != null)
            {
                return listenerProvider.CreateListener();
            }
            return PropertyChangeListener.CreateDefault(propertyDescriptor.ComponentType);
        }

        public static IEnumerable<PropertyDescriptor> PublicOnly(this PropertyDescriptorCollection baseCollection)
        {
            return from PropertyDescriptor pd in baseCollection where pd.IsPublic() select pd;
        }

        /// <summary>
        /// An optional hook that is consulted before Nullable unwrapping. A null result from it
        /// falls through to the default handling.
        /// </summary>
        internal static Func<PropertyDescriptor, PropertyDescriptor> DelegatePrepareForExposion = null;

        /// <summary>
        /// Steps in order: an already prepared descriptor is returned as it is; a null, non-public
        /// or non-browsable descriptor yields null and is dropped; the hook runs next; a
        /// Nullable&lt;T&gt; property is then unwrapped; anything else is returned unchanged.
        /// </summary>
        private static PropertyDescriptor PrepareForExposion(PropertyDescriptor property)
        {
            if (property is IPreparedForExposion)
            {
                return property;
            }

            if (property == null || !property.IsPublic() || !property.IsBrowsable)
            {
                return null;
            }

            if (DelegatePrepareForExposion != null)
            {
                var prepared = DelegatePrepareForExposion(property);
                if (prepared != null)
                {
                    return prepared;
                }
            }

            // T is only known at run time, so the generic wrapper is built through reflection. For
            // example, an int? property becomes NonNullablePropertyDescriptor<int>.
            if (property.PropertyType.IsOfGenericType(typeof(Nullable<>)))
            {
                return ReflectionExtensions.CreateInstance<PropertyDescriptor>(
                    typeof(NonNullablePropertyDescriptor<>).MakeGenericType(Nullable.GetUnderlyingType(property.PropertyType)),
                    new object[] { property }
                    );
            }

            return property;
        }

        /// <summary>
        /// Resolves the item's Descriptor to a PropertyDescriptor. A PropertyInfo is mapped by name
        /// through its declaring type's properties, and anything unresolved is returned unchanged.
        /// </summary>
        private static ItemPropertyInfo PrepareForExposion(ItemPropertyInfo property)
        {
            var propertyDescriptor = property.Descriptor as PropertyDescriptor;
            if (propertyDescriptor == null)
            {
                var propertyInfo = property.Descriptor as PropertyInfo;
                if (propertyInfo != null)
                {
                    if (propertyInfo.DeclaringType != null)
                    {
                        propertyDescriptor = TypeInfo.GetProperties(propertyInfo.DeclaringType)[propertyInfo.Name];
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            if (propertyDescriptor != null)
            {
                var exposed = PrepareForExposion(propertyDescriptor);
                // Only when exposure changed the descriptor is a new ItemPropertyInfo built. It
                // keeps the original name but takes the exposed type, and a dropped descriptor
                // removes the item.
                if (!ReferenceEquals(exposed, propertyDescriptor))
                {
                    if (exposed == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new ItemPropertyInfo(property.Name, exposed.PropertyType, exposed);
                    }
                }
            }

            return property;
        }

        /// <summary>
        /// The properties as data binding's item property infos.
        /// </summary>
        public static ReadOnlyCollection<ItemPropertyInfo> ToItemPropertyInfos(this PropertyDescriptorCollection properties)
        {
            // Wraps every descriptor without filtering, passing its name, its type and the
            // descriptor itself.
            return new ReadOnlyCollection<ItemPropertyInfo>(properties.Cast<PropertyDescriptor>()
                .Select(p => new ItemPropertyInfo(p.Name, p.PropertyType, p)).ToList());
        }

        public static PropertyDescriptorCollection GetExposedProperties(this PropertyDescriptorCollection properties)
        {
            // A collection that was already exposed is returned as it is. Otherwise the result is
            // filtered and wrapped in the marker collection.
            if (properties is IPreparedForExposion)
            {
                return properties;
            }

            var exposedProperties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor prop in properties)
            {
                var exposed = PrepareForExposion(prop);
                if (exposed != null)
                {
                    exposedProperties.Add(exposed);
                }
            }
            return new ExposedPropertyDescriptorCollection(exposedProperties.ToArray());
        }

        public static IEnumerable<ItemPropertyInfo> GetExposedProperties(this IEnumerable<ItemPropertyInfo> properties)
        {
            if (!(properties is IPreparedForExposion))
            {
                // The iterator is lazy and runs PrepareForExposion again on each enumeration.
                properties = GetExposedPropertiesIterator(properties);
            }
            return properties;
        }

        private static IEnumerable<ItemPropertyInfo> GetExposedPropertiesIterator(IEnumerable<ItemPropertyInfo> properties)
        {
            foreach (var prop in properties)
            {
                var exposed = PrepareForExposion(prop);
                if (exposed != null)
                {
                    yield return exposed;
                }
            }
        }

        public static ReadOnlyCollection<ItemPropertyInfo> GetExposedProperties(this ReadOnlyCollection<ItemPropertyInfo> properties)
        {
            if (properties is IPreparedForExposion)
            {
                return properties;
            }
            // Materializes the filtered sequence into a plain read-only list.
            return properties.AsEnumerable().GetExposedProperties().ToList().AsReadOnly();
        }

        /// <summary>
        /// Gets the exposed properties of itemType, then follows listAccessors into nested lists.
        /// </summary>
        public static PropertyDescriptorCollection GetItemProperties(Type itemType, PropertyDescriptor[] listAccessors)
        {
            var propDescrs = TypeInfo.GetProperties(itemType).GetExposedProperties();
            return ApplyListAccessors(propDescrs, listAccessors);
        }

        /// <summary>
        /// The first accessor is looked up by name among the item properties, and the element type
        /// of its value drives a recursive call with the remaining accessors. For example, [Orders]
        /// on a customer type yields the properties of the order element type. A missing name or a
        /// non-sequence property yields Empty.
        /// </summary>
        internal static PropertyDescriptorCollection ApplyListAccessors(PropertyDescriptorCollection itemProps, PropertyDescriptor[] listAccessors)
        {
            if (listAccessors != null && listAccessors.Length > 0)
            {
                var firstProp = itemProps[listAccessors[0].Name];

                if (firstProp != null)
                {
                    var sublist = firstProp.GetElementType();

                    if (sublist != null)
                    {
                        return GetItemProperties(
                            sublist,
                            listAccessors.Skip(1).ToArray()
                        );
                    }
                }

                return PropertyDescriptorCollection.Empty;
            }

            return itemProps;
        }

        public static PropertyDescriptor CreateIndexer(PropertyInfo property, LambdaExpression getter, LambdaExpression setter)
        {
            return new ReflectedPropertyDescriptor(property, getter, setter);
        }

        /// <summary>
        /// Builds x =&gt; x.Member, with a parameter of the member's declaring type.
        /// </summary>
        public static LambdaExpression ToExpression(this MemberInfo propertyOrField)
        {
            var param = Expression.Parameter(propertyOrField.DeclaringType, "x");
            return Expression.Lambda(Expression.MakeMemberAccess(param, propertyOrField), param);
        }

        /// <summary>
        /// Tries three sources in order: the descriptor's own expression, a member with the
        /// descriptor's name on the component type, and finally x =&gt;
        /// (PropertyType)descriptor.GetValue((object)x) with the descriptor embedded as a constant.
        /// </summary>
        public static LambdaExpression ToExpression(this PropertyDescriptor propertyDescriptor)
        {
            var expressionProvider = propertyDescriptor as IExpressionProvider;
            if (expressionProvider != null)
            {
                var expr = expressionProvider.AsExpression();
                if (expr != null)
                {
                    return expr;
                }
            }

            var prop = propertyDescriptor.ComponentType.GetMember(propertyDescriptor.Name).FirstOrDefault();
            if (prop != null)
            {
                return ToExpression(prop);
            }

            var paramX = Expression.Parameter(propertyDescriptor.ComponentType, "x");
            var arg0 = (Expression)paramX;

            // GetValue takes object, so a parameter of a value type or any other type is converted
            // to object first.
            if (arg0.Type != typeof(object))
            {
                arg0 = Expression.Convert(arg0, typeof(object));
            }

            Expression getValue = Expression.Call(Expression.Constant(propertyDescriptor), "GetValue", Type.EmptyTypes, arg0);

            if (getValue.Type != propertyDescriptor.PropertyType)
            {
                getValue = Expression.Convert(getValue, propertyDescriptor.PropertyType);
            }

            return Expression.Lambda(getValue, paramX);
        }

        /// <summary>
        /// Uses the provider's element type when the descriptor has one. Otherwise it derives the
        /// element type from the property's type, and ApplyListAccessors treats a null result as
        /// "not a list".
        /// </summary>
        public static Type GetElementType(this PropertyDescriptor property)
        {
            var provider = property as IElementTypeProvider;
            if (provider == null)
            {
                return property.PropertyType.GetSequenceElementType();
            }
            return provider.ElementType;
        }

        /// <summary>
        /// Each wrapper runs its writes inside the transaction's scope. Reads are unchanged.
        /// </summary>
        internal static PropertyDescriptorCollection WithTransaction(this PropertyDescriptorCollection properties, ITransaction tran)
        {
            return properties.SelectCollection(p => new TransactanablePropertyDescriptor(p, tran));
        }

        private class TransactanablePropertyDescriptor : PropertyDescriptorDecorator
        {
            private readonly ITransaction _transaction;

            public TransactanablePropertyDescriptor(PropertyDescriptor basePropertyDescriptor, ITransaction transaction)
                : base(basePropertyDescriptor)
            {
                _transaction = transaction;
            }

            protected override void SetValueCore(object component, object value)
            {
                // The using block disposes the scope after the write, even when the write throws.
                using (_transaction.Scope())
                {
                    base.SetValueCore(component, value);
                }
            }
        }

        /// <summary>
        /// Pairs each item property with the updater at the same index, so a non-null
        /// updaterProperties must be at least as long as itemProperties. A null array gives every
        /// row property no updater.
        /// </summary>
        internal static TypedDescriptorCollection CreateRowProperties(this PropertyDescriptorCollection itemProperties, PropertyBinding[] updaterProperties)
        {
            if (itemProperties.Count == 0)
            {
                return TypedDescriptorCollection.Empty;
            }

            var result = new ViewRowPropertyDescriptor[itemProperties.Count];
            for (var i = 0; i < itemProperties.Count; i++)
            {
                PropertyBinding updater = null;
                if (updaterProperties != null)
                {
                    updater = updaterProperties[i];
                }
                result[i] = new ViewRowPropertyDescriptor(itemProperties[i], updater);
            }

            return new TypedDescriptorCollection(result);
        }

        internal static PropertyDescriptor ToProperty(this LambdaExpression expression)
        {
            var path = PropertyPath.FromLambda(expression);
            // Returns null when the lambda does not describe a property path.
            return path == null ? null : path.ToDescriptor();
        }

        /// <summary>
        /// Default rethrows comparison errors between mismatched types. CompareTypeNames orders
        /// such values by type name instead.
        /// </summary>
        internal enum DifferentTypeComparison
        {
            Default,
            CompareTypeNames
        }
    }
}
