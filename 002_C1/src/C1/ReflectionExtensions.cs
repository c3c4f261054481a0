using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace C1
{
	/// <summary>
	/// Reflection helpers: instances of generic types built at run time, element and value types,
	/// member access, and compiled property getters and setters.
	/// </summary>
	internal static class ReflectionExtensions
	{
		public const BindingFlags AllInstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static T CreateInstance<T>(this Type type, params object[] arguments)
		{
			return (T)Activator.CreateInstance(type, AllInstanceMembers, null, arguments, null);
		}

		/// <summary>
		/// The element type of a sequence type (IEnumerable&lt;T&gt;), or null.
		/// </summary>
		public static Type GetSequenceElementType(this Type type)
		{
			if (type == null || type == typeof(string))
				return null;
			if (type.IsArray)
				return type.GetElementType();
			var sequence = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
				? type
				: type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
			return sequence == null ? null : sequence.GetGenericArguments()[0];
		}

		public static object GetDefaultValue(this Type type)
		{
			return type != null && type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		public static bool IsAnonymous(this Type type)
		{
			return type.IsDefined(typeof(CompilerGeneratedAttribute), false)
				&& type.Name.Contains("AnonymousType");
		}

		/// <summary>
		/// Whether the type is, derives from or implements a constructed form of the generic
		/// type definition.
		/// </summary>
		public static bool IsOfGenericType(this Type type, Type genericDefinition)
		{
			for (var current = type; current != null; current = current.BaseType)
			{
				if (current.IsGenericType && current.GetGenericTypeDefinition() == genericDefinition)
					return true;
			}
			return type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericDefinition);
		}

		/// <summary>
		/// The type's constructor without parameters, if it has one (non-public ones too when
		/// asked).
		/// </summary>
		public static ConstructorInfo GetParameterlessConstructor(this Type type, bool nonPublic)
		{
			var flags = BindingFlags.Instance | BindingFlags.Public | (nonPublic ? BindingFlags.NonPublic : 0);
			return type.GetConstructor(flags, null, Type.EmptyTypes, null);
		}

		/// <summary>
		/// Whether values of the type are compared as wholes (primitives, strings, dates,
		/// enums, and their nullable forms) rather than by their properties.
		/// </summary>
		public static bool IsAtomic(this Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
				|| type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
		}

		/// <summary>
		/// Whether views show the member: a public, non-static member not hidden from the
		/// designer.
		/// </summary>
		public static bool IsVisibleToLiveLinq(this MemberInfo member)
		{
			var browsable = (System.ComponentModel.BrowsableAttribute)Attribute.GetCustomAttribute(member, typeof(System.ComponentModel.BrowsableAttribute));
			return GetAccessModifier(member) == OptionKind.None && (browsable == null || browsable.Browsable);
		}

		public static bool ImplementsInterface(Type type, Type interfaceType)
		{
			return interfaceType.IsAssignableFrom(type);
		}

		/// <summary>
		/// The type of a property's or field's value.
		/// </summary>
		public static Type GetValueType(MemberInfo member)
		{
			var property = member as PropertyInfo;
			if (property != null)
				return property.PropertyType;
			var field = member as FieldInfo;
			if (field != null)
				return field.FieldType;
			var method = member as MethodInfo;
			return method != null ? method.ReturnType : null;
		}

		/// <summary>
		/// The member as its declaring type has it, so that the same member reached through
		/// different types compares equal.
		/// </summary>
		public static T Normalize<T>(this T member) where T : MemberInfo
		{
			if (member == null || member.DeclaringType == null || member.ReflectedType == member.DeclaringType)
				return member;
			return member.DeclaringType.GetMember(member.Name, member.MemberType, AllInstanceMembers | BindingFlags.Static)
				.OfType<T>().FirstOrDefault() ?? member;
		}

		/// <summary>
		/// The property that a method is an accessor of, or the method itself.
		/// </summary>
		public static MemberInfo Normalize(this MethodInfo method)
		{
			if (method == null || method.DeclaringType == null || !method.IsSpecialName)
				return method;
			var property = method.DeclaringType.GetProperties(AllInstanceMembers | BindingFlags.Static)
				.FirstOrDefault(p => p.GetGetMethod(true) == method || p.GetSetMethod(true) == method);
			return (MemberInfo)property ?? method;
		}

		/// <summary>
		/// None for a public member, Primary for any other.
		/// </summary>
		public static OptionKind GetAccessModifier(MemberInfo member)
		{
			bool isPublic;
			var property = member as PropertyInfo;
			var field = member as FieldInfo;
			var method = member as MethodBase;
			if (property != null)
				isPublic = property.GetGetMethod() != null;
			else if (field != null)
				isPublic = field.IsPublic;
			else if (method != null)
				isPublic = method.IsPublic;
			else
				isPublic = false;
			return isPublic ? OptionKind.None : OptionKind.Primary;
		}

		public static bool IsValidValue(Type type, object value)
		{
			if (value == null)
				return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
			return (Nullable.GetUnderlyingType(type) ?? type).IsInstanceOfType(value);
		}

		/// <summary>
		/// For a type that does not compare by itself, a public property of it that does
		/// (a "Name" property first), to compare its instances by.
		/// </summary>
		public static bool TryChooseDisplayProperty(Type type, out PropertyInfo property, bool includeNonPublic)
		{
			var flags = BindingFlags.Instance | BindingFlags.Public | (includeNonPublic ? BindingFlags.NonPublic : 0);
			var candidates = type.GetProperties(flags)
				.Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && typeof(IComparable).IsAssignableFrom(p.PropertyType))
				.ToList();
			property = candidates.FirstOrDefault(p => p.Name == "Name") ?? candidates.FirstOrDefault();
			return property != null;
		}

		/// <summary>
		/// The descriptor of an indexed property read (and written) by the given lambdas.
		/// </summary>
		public static System.ComponentModel.PropertyDescriptor CreateIndexer(this PropertyInfo property, LambdaExpression getter, LambdaExpression setter)
		{
			return new ReflectedPropertyDescriptor(property, getter, setter);
		}

		/// <summary>
		/// The names that the selector gives the items, joined by the separator.
		/// </summary>
		public static string ConcatString<T>(this IEnumerable<T> items, Func<T, string> selector, string separator)
		{
			return string.Join(separator, items.Select(selector));
		}

		public static Func<object, object> CreatePropertyGetter(PropertyInfo property)
		{
			var instance = Expression.Parameter(typeof(object), "x");
			var body = Expression.Convert(Expression.Property(Expression.Convert(instance, property.DeclaringType), property), typeof(object));
			return Expression.Lambda<Func<object, object>>(body, instance).Compile();
		}

		public static Action<object, object> CreatePropertySetter(PropertyInfo property)
		{
			var instance = Expression.Parameter(typeof(object), "x");
			var value = Expression.Parameter(typeof(object), "value");
			var body = Expression.Assign(Expression.Property(Expression.Convert(instance, property.DeclaringType), property),
				Expression.Convert(value, property.PropertyType));
			return Expression.Lambda<Action<object, object>>(body, instance, value).Compile();
		}

		/// <summary>
		/// Whether code in another assembly can see the type: it and all the types it is nested
		/// in, and all its type arguments, are public.
		/// </summary>
		public static bool IsGloballyPublic(this Type type)
		{
			if (type.IsGenericParameter)
				return true;
			if (type.IsArray || type.IsByRef || type.IsPointer)
				return type.GetElementType().IsGloballyPublic();
			if (!(type.IsPublic || type.IsNestedPublic))
				return false;
			if (type.IsNested && !type.DeclaringType.IsGloballyPublic())
				return false;
			return !type.IsGenericType || type.GetGenericArguments().All(IsGloballyPublic);
		}

		public static bool IsGloballyPublic(this MethodBase method)
		{
			return method.IsPublic && method.DeclaringType.IsGloballyPublic();
		}
	}
}
