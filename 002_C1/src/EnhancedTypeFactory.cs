/*
 * Rewrites LINQ lambdas so that object initializers and anonymous-style projections build
 * instances of subclasses emitted at run time. ReplaceMemberInits walks a lambda and handles two
 * shapes. A member initializer of a public, unsealed class is retargeted to a subclass keyed by a
 * PropertyTypeKey. A property-only new expression cast to object becomes an initializer of a class
 * built from a ColumnSetKey. GetOrCreateType emits each type once per equal key, under a lock, and
 * caches it; every emitted type routes row, editing, change-notification and attribute calls
 * through a lazily created ViewItemEnhancementHelper. The returned FieldMap names the public
 * storage fields that rewritten bindings assign directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Reflection.Emit;
using System.Linq.Expressions;
using System.ComponentModel;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Metadata;

internal class EnhancedTypeFactory
{
	/// <summary>
	/// Types whose non-virtual properties may be extended without a storage field.
	/// </summary>
	public static readonly HashSet<Type> ExemptTypes = new HashSet<Type>();

	/// <summary>
	/// Maps each key to the type emitted for it; entries are never removed. The dictionary also
	/// serves as the lock object in GetOrCreateType. A key must not be mutated after it is stored,
	/// because its hash would no longer match its bucket.
	/// </summary>
	private static readonly Dictionary<TypeKey, EmittedTypeInfo> createdTypeCache = new Dictionary<TypeKey, EmittedTypeInfo>();

	/// <summary>
	/// Read and incremented only inside the lock in GetOrCreateType.
	/// </summary>
	private static int emittedTypeCounter;

	public static EmittedTypeInfo GetOrCreateType(TypeKey key)
	{
		// Holding the lock across emission ensures one type per equal key and a distinct counter
		// value for every name.
		lock (createdTypeCache) {
			EmittedTypeInfo info;
			if (!createdTypeCache.TryGetValue(key, out info)) {
				// A counter that is never reused is used as a suffix so names stay unique within the
				// module, also after a failed emit: the first type emitted for a source type named
				// Order is Order_Extended0, the next attempt of any kind gets suffix 1, and so on.
				string typeName = string.Format("{0}_Extended{1}", key.SourceType.Name, emittedTypeCounter++);
				TypeEmitter emitter;
				// ColumnTypeEmitter casts the key to ColumnSetKey and PropertyTypeEmitter casts it
				// to PropertyTypeKey. These are the two key kinds this class creates.
				if (!(key is PropertyTypeKey)) {
					emitter = new ColumnTypeEmitter();
				}
				else {
					emitter = new PropertyTypeEmitter();
				}
				// The cache is written only after Emit returns. If Emit throws, no entry is
				// stored, so a later call with the same key emits again.
				createdTypeCache[key] = info = emitter.Emit(key, typeName);
			}
			return info;
		}
	}

	/// <summary>
	/// Applies one visitor to the whole lambda. Member initializers go to
	/// TryHandleViewInitExpressions, and a property-only new expression cast to object is swapped
	/// for an initializer of an emitted column type. Every replacement keeps the static type of the
	/// node it replaces.
	/// </summary>
	public static LambdaExpression ReplaceMemberInits(LambdaExpression lambda)
	{
		var visited = new Func<Expression, Expression>(e =>
		{
			// A Quote node is handed back as it is instead of being rewritten.
			if (e.NodeType == ExpressionType.Quote) {
				return e;
			}
			var memberInit = e as MemberInitExpression;
			if (memberInit != null) {
				try {
					return TryHandleViewInitExpressions(memberInit);
				}
				catch (PropertyIsNotVirtualException ex) {
					// DefineStoredProperty raises this exception without a lambda, so it is
					// rethrown here with the whole lambda attached.
					throw new PropertyIsNotVirtualException(ex.Property, lambda, ex.ResultType);
				}
			}
			// Matches the shape that ProjectNewLambda produces, for example x => (object)new {
			// x.Id, x.Name }. The result is cast back to object.
			if (e.NodeType == ExpressionType.Convert && e.Type == typeof(object)) {
				NewExpression newExp = AsPropertyNew(((System.Linq.Expressions.UnaryExpression)e).Operand);
				if (newExp != null) {
					return Expression.Convert(CreateColumnTypeInit(newExp), typeof(object));
				}
			}
			// Any other node yields Nothing instead of a rewrite.
			return ExpressionExtensions.Nothing;
		});
		return (LambdaExpression)ExpressionExtensions.Replace(lambda, visited);
	}

	/// <summary>
	/// Determines whether a VB anonymous type initializer has to be expanded.
	/// </summary>
	private static bool IsVBAnonymousTypeToBeExpanded(LambdaExpression lambda, NewExpression newExp)
	{
		if (newExp != lambda.Body) {
			return true;
		}
		ReadOnlyCollection<ParameterExpression> parameters = lambda.Parameters;
		if (parameters.Any(p => p.Name.StartsWith("$VB$"))) {
			return false;
		}
		ReadOnlyCollection<Expression> arguments = newExp.Arguments;
		if (parameters.Count == 2 && arguments.Count == 2) {
			if ((arguments[0] == parameters[0] && arguments[1] == parameters[1])
				|| (arguments[0] == parameters[1] && arguments[1] == parameters[0])) {
				return false;
			}
		}
		if (parameters.Count == 1 && arguments.Count == 2 && arguments[0] == parameters[0]) {
			// (x, group) => new {x.Key, group = group.GroupBy(y => f(x.Key, y))}
			return false;
		}
		if (newExp.Type.Name.StartsWith("VB$AnonymousType") && newExp.Members != null) {
			if (newExp.Members.Count > lambda.Parameters.Count) {
				if (lambda.Parameters.Select((p, i) => newExp.Arguments[i] == p && newExp.Members[i].Name == p.Name).All(b => b)) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the expression as a new expression when all of its members are properties; otherwise null.
	/// </summary>
	internal static NewExpression AsPropertyNew(Expression e)
	{
		// Members is null for a plain constructor call such as new Order(1). Only creations whose
		// every member is a property, like anonymous types, pass this check.
		var newExp = e as NewExpression;
		if (newExp == null || newExp.Members == null || !newExp.Members.All(m => m is PropertyInfo)) {
			return null;
		}
		return newExp;
	}

	/// <summary>
	/// Given an object initializer, this changes its type to a class extended on the fly with the initialized properties.
	/// </summary>
	private static Expression TryHandleViewInitExpressions(MemberInitExpression e)
	{
		// Starts as a default struct whose FieldMap is null. The visitor closure reads it, so it
		// must be reassigned by GetOrCreateType before the bindings are visited.
		EmittedTypeInfo targetType = new EmittedTypeInfo();
		var visited = new Func<MemberBinding, MemberBinding>(
			(MemberBinding m) =>
			{
				var memberAssignment = m as MemberAssignment;
				var property = m.Member as PropertyInfo;
				FieldInfo field;
				// Property assignments that have a storage field are redirected to that field.
				// Every other binding stays on the base member, which is still valid because the
				// emitted type derives from the original one.
				if (memberAssignment != null && property != null && targetType.FieldMap.TryGetValue(property.Name, out field)) {
					return Expression.Bind(field, memberAssignment.Expression);
				}
				return m;
			});

		var nothing = ExpressionExtensions.Nothing;
		ConstructorInfo object__ctor = e.NewExpression.Constructor;
		// Every emitted type carries EnhancedObjectAttribute, which CreatePropertyListImpl sets.
		// This check keeps an already rewritten initializer from being extended again.
		if (e.NewExpression.Type.IsDefined(typeof(EnhancedObjectAttribute), true)) {
			return nothing;
		}
		// The constructor is looked up again on the emitted type. Emit forwards only constructors
		// whose parameter types are globally public, so this check makes the lookup find a match.
		if (object__ctor == null || !object__ctor.IsGloballyPublic() || !object__ctor.GetParameters().All(p => p.ParameterType.IsGloballyPublic())) {
			return nothing;
		}
		// Sealed classes and value types cannot serve as a base type.
		if (e.NewExpression.Type.IsSealed || !e.NewExpression.Type.IsClass) {
			return nothing;
		}
		// Only property bindings are promoted. For new Order(5) { Name = n, Qty = q } the key is
		// (Order, [Name, Qty]).
		var promotedProperties = e.Bindings.OfType<MemberBinding>().Select(m => new { Binding = m, Property = m.Member as PropertyInfo })
			.Where(sp => sp.Property != null)
			.Select(sp => sp.Property)
			.ToList();
		if (!promotedProperties.Any()) {
			return nothing;
		}
		var ext = new PropertyTypeKey(e.NewExpression.Type, promotedProperties);
		var parameterTypes = object__ctor.GetParameters().Select(p => p.ParameterType).ToArray();
		targetType = GetOrCreateType(ext);
		// The same parameter types select the forwarding constructor that CreatePublicConstructor
		// emitted for the original constructor.
		var newCtor = targetType.EmittedType.GetConstructor(parameterTypes);
		var bindings = e.Bindings.Select(visited).ToArray();
		// The cast back to e.Type keeps the surrounding tree typed as before.
		return Expression.Convert(Expression.MemberInit(Expression.New(newCtor, e.NewExpression.Arguments), bindings), e.Type);
	}

	/// <summary>
	/// Turns a new expression with property members into an initializer of a class generated with those properties.
	/// </summary>
	private static Expression CreateColumnTypeInit(NewExpression newExp)
	{
		// Columns are recorded in member order. For new { Id = x.Id, Name = x.Name } the key is
		// [(Id, int), (Name, string)], and the emitted name looks like Object_Extended3 because
		// the source type is object.
		var key = new ColumnSetKey();
		foreach (PropertyInfo member in newExp.Members) {
			key.Columns.Add(Tuple.Create(member.Name, member.PropertyType));
		}
		EmittedTypeInfo info = GetOrCreateType(key);
		var bindings = new MemberBinding[newExp.Members.Count];
		for (int i = 0; i < bindings.Length; i++) {
			var property = (PropertyInfo)newExp.Members[i];
			// This lookup cannot miss: a column key has no base property, so DefineStoredProperty
			// creates a field for every column and ColumnTypeEmitter adds each one to the map.
			FieldInfo field = info.FieldMap[property.Name];
			bindings[i] = Expression.Bind(field, newExp.Arguments[i]);
		}
		// The emitted type is built with its parameterless constructor, forwarded from object.
		return Expression.MemberInit(Expression.New(info.EmittedType), bindings);
	}

	internal static LambdaExpression ProjectNewLambda(LambdaExpression lambda)
	{
		// A property-only body is wrapped in a cast to object, which is the shape
		// ReplaceMemberInits later rewrites.
		NewExpression newExp = AsPropertyNew(lambda.Body);
		if (newExp != null) {
			return Expression.Lambda(Expression.Convert(newExp, typeof(object)), lambda.Parameters.ToArray());
		}
		// A body that is already typed object and wraps such a new expression under its
		// conversions is returned unchanged. Callers receive null for any other body.
		if (lambda.Body.Type == typeof(object) && AsPropertyNew(ExpressionExtensions.StripConversion(lambda.Body)) != null) {
			return lambda;
		}
		return null;
	}

	/// <summary>
	/// This class is created to spark off dynamic class with properties given.
	/// </summary>
	public class TypeKey
	{
		/// <summary>
		/// The default source type is object, so column types derive directly from object.
		/// </summary>
		public virtual Type SourceType { get { return typeof(object); } }
	}

	public class PropertyTypeKey : TypeKey, IEquatable<PropertyTypeKey>
	{
		private readonly Type type;
		public readonly IList<PropertyInfo> properties;
		public override Type SourceType { get { return this.type; } }

		public PropertyTypeKey(Type type, IEnumerable<PropertyInfo> properties)
		{
			this.type = type;
			// Copies the sequence into a read-only list. Later changes to the caller's collection
			// then cannot alter a key held in the cache.
			this.properties = properties.ToList().AsReadOnly();
		}

		public bool Equals(PropertyTypeKey key)
		{
			// Order does not matter. Keys for [Name, Qty] and [Qty, Name] on the same type are
			// equal because the counts match and each property of this key is contained in the
			// other.
			return key.SourceType == this.SourceType && this.properties.Count == key.properties.Count && this.properties.All(key.properties.Contains);
		}

		public override bool Equals(object obj)
		{
			// Guards the type before the cast, so a null or foreign object compares unequal.
			return obj is PropertyTypeKey && this.Equals((PropertyTypeKey)obj);
		}

		public override int GetHashCode()
		{
			// XOR is order-independent, which keeps the hash consistent with the order-free Equals
			// above.
			int result = SourceType.GetHashCode();
			foreach (var property in properties) {
				result ^= property.GetHashCode();
			}
			return result;
		}
	}

	public class ColumnSetKey : TypeKey, IEquatable<ColumnSetKey>
	{
		private List<Tuple<string, Type>> columns;
		/// <summary>
		/// The hash is computed from this list, so it must not change once the key is in the cache.
		/// </summary>
		public List<Tuple<string, Type>> Columns { get { return this.columns; } set { this.columns = value; } }

		public ColumnSetKey()
		{
			this.Columns = new List<Tuple<string, Type>>();
		}

		public bool Equals(ColumnSetKey other)
		{
			return this.Columns.SetEquals(other.Columns);
		}

		public override bool Equals(object obj)
		{
			return obj is ColumnSetKey && this.Equals((ColumnSetKey)obj);
		}

		public override int GetHashCode()
		{
			return this.Columns.GetSequenceHashCode();
		}
	}

	/// <summary>
	/// The default value has a null type and a null map; TryHandleViewInitExpressions starts from
	/// that state.
	/// </summary>
	public struct EmittedTypeInfo
	{
		private Type type;
		private Dictionary<string, FieldInfo> fieldMap;
		public Type EmittedType { get { return this.type; } set { this.type = value; } }
		public Dictionary<string, FieldInfo> FieldMap { get { return this.fieldMap; } set { this.fieldMap = value; } }
	}

	/// <summary>
	/// Emit builds the parts every enhanced type shares. Subclasses supply the column list for the
	/// marker attribute and define the added properties.
	/// </summary>
	private abstract class TypeEmitter
	{
		protected abstract IEnumerable<Tuple<string, Type>> GetColumns(TypeKey key);
		protected abstract void EmitProperties(TypeKey key, TypeBuilder ret, MethodInfo getHelper, Dictionary<string, FieldInfo> dictionary);

		internal EmittedTypeInfo Emit(TypeKey key, string typeName)
		{
			// The emitted type implements IEditableObject, ICustomTypeDescriptor-free descriptors
			// and IViewRowItem itself. A base type that already implements any of the three
			// checked interfaces is rejected.
			if (typeof(System.ComponentModel.IEditableObject).IsAssignableFrom(key.SourceType)) {
				throw new NotSupportedException(EMLiveViews.ViewItemEnhancementBaseTypeImplementsIEditableObject.InvariantFormat(key.SourceType));
			}
			if (typeof(System.ComponentModel.ICustomTypeDescriptor).IsAssignableFrom(key.SourceType)) {
				throw new NotSupportedException(EMLiveViews.ViewItemEnhancementBaseTypeImplementsICustomTypeDescriptor.InvariantFormat(key.SourceType));
			}
			if (typeof(IViewRowItem).IsAssignableFrom(key.SourceType)) {
				throw new NotSupportedException(EMLiveViews.ViewItemEnhancementBaseTypeImplementsIViewRowItem.InvariantFormat(key.SourceType));
			}
			TypeAttributes tattr = TypeAttributes.Public | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit;
			// The full name is prefixed with this factory's full name, for example
			// EnhancedTypeFactory.Order_Extended0, and the type is defined in the shared
			// generation module.
			TypeBuilder typeBuilder = C1.LiveLinq.TypeGeneration.Module.DefineType(typeof(EnhancedTypeFactory).FullName + "." + typeName, tattr, key.SourceType);

			//Create a field and a method to hold IViewRow implementation
			MethodInfo getHelper = CreateHelperField(typeBuilder);
			CreateIViewRowImplementation(typeBuilder, getHelper);
			CreateIEditableObjectImpl(typeBuilder);
			CreateToStringImplementation(typeBuilder, getHelper);

			//Mark the type with the added properties and implement ICustomAttributeProvider.
			IEnumerable<Tuple<string, Type>> columns = this.GetColumns(key);
			CreatePropertyListImpl(typeBuilder, columns, getHelper);

			// Forward the constructors of the base type whose parameter types are public.
			foreach (ConstructorInfo ctor in key.SourceType.GetConstructors()) {
				IEnumerable<ParameterInfo> p = ctor.GetParameters();

				if (p.All(pp => pp.ParameterType.IsGloballyPublic())) {
					CreatePublicConstructor(typeBuilder, ctor);
				}
			}

			//Create public properties for the extra properties we need
			var dictionary = new Dictionary<string, FieldInfo>();
			// The dictionary receives builder fields. These cannot be used in expressions once the
			// type is created, so each one is looked up again by name on the created type below.
			this.EmitProperties(key, typeBuilder, getHelper, dictionary);

			var dict = new EmittedTypeInfo { EmittedType = typeBuilder.CreateType(), FieldMap = new Dictionary<string, FieldInfo>() };
			foreach (var entry in dictionary) {
				dict.FieldMap.Add(entry.Key, dict.EmittedType.GetField(entry.Value.Name));
			}
			return dict;
		}

		/// <summary>
		/// The emitted constructor only loads this and each argument, then calls the base
		/// constructor. Parameter positions start at 1 because position 0 stands for the return
		/// value.
		/// </summary>
		private ConstructorBuilder CreatePublicConstructor(TypeBuilder ret, ConstructorInfo baseClassConstructor)
		{
			var param = baseClassConstructor.GetParameters();
			var paramTypes = param.Select(p => p.ParameterType).ToArray();
			var ctor = ret.DefineConstructor(baseClassConstructor.Attributes, baseClassConstructor.CallingConvention, paramTypes);
			for (int i = 0; i < param.Length; i++) {
				ctor.DefineParameter(i + 1, param[i].Attributes, param[i].Name);
			}
			var ilGenerator = ctor.GetILGenerator();
			ilGenerator.Emit(OpCodes.Ldarg_0);
			for (int i = 0; i < param.Length; i++) {
				ilGenerator.Emit(OpCodes.Ldarg, i + 1);
			}
			ilGenerator.Emit(OpCodes.Call, baseClassConstructor);
			ilGenerator.Emit(OpCodes.Ret);
			return ctor;
		}

		/// <summary>
		/// The field is not set by any constructor. The getter creates the helper on first use,
		/// passing the instance to its single constructor, and returns the stored one on every
		/// later call.
		/// </summary>
		private MethodInfo CreateHelperField(TypeBuilder ret)
		{
			var helperField = ret.DefineField("_____helper", typeof(ViewItemEnhancementHelper), FieldAttributes.Private);
			var getHelper = ret.DefineMethod("___getHelper", MethodAttributes.Private | MethodAttributes.HideBySig, typeof(ViewItemEnhancementHelper), Type.EmptyTypes);
			var gh = getHelper.GetILGenerator();
			var hasHelperInstalled = gh.DefineLabel();
			// if (helper == null) helper = new ViewItemEnhancementHelper(this);
			gh.Emit(OpCodes.Ldarg_0);
			gh.Emit(OpCodes.Ldfld, helperField);
			gh.Emit(OpCodes.Brtrue_S, hasHelperInstalled);
			gh.Emit(OpCodes.Ldarg_0);
			gh.Emit(OpCodes.Ldarg_0);
			gh.Emit(OpCodes.Newobj, typeof(ViewItemEnhancementHelper).GetConstructors().Single());
			gh.Emit(OpCodes.Stfld, helperField);
			gh.MarkLabel(hasHelperInstalled);
			gh.Emit(OpCodes.Ldarg_0);
			gh.Emit(OpCodes.Ldfld, helperField);
			gh.Emit(OpCodes.Ret);
			return getHelper;
		}

		private void CreateIViewRowImplementation(TypeBuilder ret, MethodInfo getHelper)
		{
			ret.AddInterfaceImplementation(typeof(IViewRowItem));
			CreateGetAndSetRow(ret, getHelper);
			// Searches for a base OnPropertyChanged(string) of any visibility; the result may be
			// null.
			var propertyChangedMethod = ret.BaseType.GetMethod("OnPropertyChanged", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string) }, null);
			// Without INotifyPropertyChanged on the base type, the generated implementation
			// supplies its own OnPropertyChanged, which replaces the one found above.
			if (!typeof(System.ComponentModel.INotifyPropertyChanged).IsAssignableFrom(ret.BaseType)) {
				// The base type does not implement INotifyPropertyChanged - we need to define that manually.
				CreateINotifyPropertyChangedImplementation(ret, getHelper, out propertyChangedMethod);
			}
			else {
				// The base type does implement INotifyPropertyChanged - we need to use that.
				var inpc = ret.BaseType.GetInterfaceMap(typeof(System.ComponentModel.INotifyPropertyChanged));
				// With the base implementation, its add and remove accessors are overridden
				// through the interface map, so a subscription reaches both the helper and the
				// base event.
				for (int i = 0; i < inpc.InterfaceMethods.Length; i++) {
					MethodInfo method = null;
					if (inpc.InterfaceMethods[i].Name == "add_PropertyChanged") {
						method = CreateAddOrRemoveEvent(ret, inpc.TargetMethods[i], true, getHelper);
					}
					else if (inpc.InterfaceMethods[i].Name == "remove_PropertyChanged") {
						method = CreateAddOrRemoveEvent(ret, inpc.TargetMethods[i], false, getHelper);
					}
					if (method != null) {
						ret.DefineMethodOverride(method, inpc.InterfaceMethods[i]);
					}
				}
			}
			// Runs last because it needs the OnPropertyChanged chosen by either branch.
			CreateIViewRowItemOnPropertyChanged(ret, getHelper, propertyChangedMethod);
		}

		private void CreateIEditableObjectImpl(TypeBuilder ret)
		{
			var rowGetter = typeof(IViewRowItem).GetMethod("GetRow");
			ret.AddInterfaceImplementation(typeof(System.ComponentModel.IEditableObject));
			foreach (var member in typeof(System.ComponentModel.IEditableObject).GetMethods()) {
				// Family combined with FamANDAssem is 4 | 2 = 6, the Public access value.
				// VtableLayoutMask has the same bit as NewSlot.
				var method = ret.DefineMethod(member.Name, MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.Virtual | MethodAttributes.VtableLayoutMask);
				var il = method.GetILGenerator();
				il.DeclareLocal(typeof(ViewRow));
				var doChange = il.DefineLabel();
				il.Emit(OpCodes.Ldarg_0);
				// Each of BeginEdit, EndEdit and CancelEdit fetches the row through GetRow. It
				// then calls the same interface method on the row, or does nothing when the row is
				// null.
				il.Emit(OpCodes.Callvirt, rowGetter);
				il.Emit(OpCodes.Stloc_0);
				il.Emit(OpCodes.Ldloc_0);
				il.Emit(OpCodes.Brfalse_S, doChange);
				il.Emit(OpCodes.Ldloc_0);
				il.Emit(OpCodes.Callvirt, member);
				il.MarkLabel(doChange);
				il.Emit(OpCodes.Ret);
				ret.DefineMethodOverride(method, member);
			}
		}

		/// <summary>
		/// GetRow and SetRow delegate to the Row property of the helper.
		/// </summary>
		private void CreateGetAndSetRow(TypeBuilder ret, MethodInfo getHelper)
		{
			var attributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.VtableLayoutMask;
			MethodBuilder getRowMethod = ret.DefineMethod("GetRow", attributes);
			getRowMethod.SetReturnType(typeof(ViewRow));
			var il = getRowMethod.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Call, getHelper);
			il.Emit(OpCodes.Call, getHelper.ReturnType.GetMethod("get_Row"));
			il.Emit(OpCodes.Ret);
			MethodBuilder setRowMethod = ret.DefineMethod("SetRow", attributes, CallingConventions.Standard, typeof(void), new Type[] { typeof(ViewRow) });
			setRowMethod.DefineParameter(0, ParameterAttributes.None, "value");
			var il2 = setRowMethod.GetILGenerator();
			il2.Emit(OpCodes.Ldarg_0);
			il2.Emit(OpCodes.Call, getHelper);
			il2.Emit(OpCodes.Ldarg_1);
			il2.Emit(OpCodes.Call, getHelper.ReturnType.GetMethod("set_Row"));
			il2.Emit(OpCodes.Ret);
		}

		/// <summary>
		/// ToString returns whatever the helper's RowToString produces.
		/// </summary>
		private void CreateToStringImplementation(TypeBuilder ret, MethodInfo getHelper)
		{
			var toStringMethod = ret.DefineMethod("ToString", MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.Virtual | MethodAttributes.HideBySig);
			toStringMethod.SetReturnType(typeof(string));
			var il = toStringMethod.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Call, getHelper);
			il.Emit(OpCodes.Call, getHelper.ReturnType.GetMethod("RowToString"));
			il.Emit(OpCodes.Ret);
		}

		private void CreateIViewRowItemOnPropertyChanged(TypeBuilder ret, MethodInfo getHelper, MethodInfo baseOnPropertyMethod)
		{
			// A private method bound to IViewRowItem.OnPropertyChanged through an explicit
			// override.
			var method = ret.DefineMethod("IViewRowItem.OnPropertyChanged", MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(void), new Type[] { typeof(string) });
			method.DefineParameter(1, ParameterAttributes.None, "propertyName");
			ret.DefineMethodOverride(method, typeof(IViewRowItem).GetMethod("OnPropertyChanged"));
			var il = method.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			// The base method is called only when a subclass may reach it, meaning it is public or
			// protected. A private or internal one falls back to the helper. The generated
			// OnPropertyChanged is public because its access bits add up to 6.
			if (baseOnPropertyMethod != null && (baseOnPropertyMethod.IsPublic || baseOnPropertyMethod.IsFamily)) {
				il.Emit(OpCodes.Ldarg_1);
				il.Emit(OpCodes.Call, baseOnPropertyMethod);
			}
			else {
				il.Emit(OpCodes.Call, getHelper);
				il.Emit(OpCodes.Ldarg_1);
				il.Emit(OpCodes.Call, typeof(ViewItemEnhancementHelper).GetMethod("FallbackOnPropertyChanged"));
			}
			il.Emit(OpCodes.Ret);
		}

		/// <summary>
		/// Each generated method forwards its arguments to the helper method of the same name and
		/// signature. OnPropertyChanged is not a member of INotifyPropertyChanged, so GetMethod
		/// yields null and no override is defined for it.
		/// </summary>
		private void CreateINotifyPropertyChangedImplementation(TypeBuilder ret, MethodInfo getHelper, out MethodInfo baseOnPropertyMethod)
		{
			ret.AddInterfaceImplementation(typeof(System.ComponentModel.INotifyPropertyChanged));
			Func<string, MethodBuilder> makeILPRCMethod = delegate(string name)
			{
				var mi = typeof(ViewItemEnhancementHelper).GetMethod(name);
				var parameters = mi.GetParameters();
				var attributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.VtableLayoutMask;
				var method = ret.DefineMethod(mi.Name, attributes, mi.ReturnType, parameters.Select(p => p.ParameterType).ToArray());
				for (int i = 0; i < parameters.Length; i++) {
					method.DefineParameter(i + 1, parameters[i].Attributes, parameters[i].Name);
				}
				var il = method.GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Call, getHelper);
				for (int j = 0; j < parameters.Length; j++) {
					il.Emit(OpCodes.Ldarg, j + 1);
				}
				il.Emit(OpCodes.Call, mi);
				il.Emit(OpCodes.Ret);
				var interfaceMethod = typeof(System.ComponentModel.INotifyPropertyChanged).GetMethod(name);
				if (interfaceMethod != null) {
					ret.DefineMethodOverride(method, interfaceMethod);
				}
				return method;
			};
			var @event = ret.DefineEvent("PropertyChanged", EventAttributes.None,
				typeof(PropertyChangedEventHandler));
			@event.SetAddOnMethod(makeILPRCMethod("add_PropertyChanged"));
			@event.SetRemoveOnMethod(makeILPRCMethod("remove_PropertyChanged"));
			// The generated OnPropertyChanged is handed back to be used as the base method for
			// IViewRowItem.OnPropertyChanged.
			baseOnPropertyMethod = makeILPRCMethod("OnPropertyChanged");
		}

		/// <summary>
		/// The handler is passed to the helper's accessor first and then to the base accessor. The
		/// base accessor is invoked with a non-virtual call, so the override does not recurse.
		/// </summary>
		private MethodInfo CreateAddOrRemoveEvent(TypeBuilder typeBuilder, MethodInfo baseAccessor, bool add, MethodInfo getHelper)
		{
			ParameterInfo parameterInfo = baseAccessor.GetParameters().Single();
			var attributes = FindAttributes(baseAccessor);
			MethodBuilder method = typeBuilder.DefineMethod(baseAccessor.Name, attributes, baseAccessor.ReturnType, new Type[] { parameterInfo.ParameterType });
			method.DefineParameter(1, ParameterAttributes.None, "value");
			var il = method.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Call, getHelper);
			il.Emit(OpCodes.Ldarg_1);
			var helperMethod = add ? "add_PropertyChanged" : "remove_PropertyChanged";
			il.Emit(OpCodes.Call, getHelper.ReturnType.GetMethod(helperMethod));
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldarg_1);
			il.Emit(OpCodes.Call, baseAccessor);
			il.Emit(OpCodes.Ret);
			return method;
		}

		private void CreatePropertyListImpl(TypeBuilder typeBuilder, IEnumerable<Tuple<string, Type>> columns, MethodInfo getHelper)
		{
			// The attribute records the column names and types as two parallel arrays in column
			// order.
			var cab = new CustomAttributeBuilder(typeof(EnhancedObjectAttribute).GetConstructors().Single(),
				new object[] {
					columns.Select(r => r.Item1).ToArray(),
					columns.Select(r => r.Item2).ToArray()
				});
			typeBuilder.SetCustomAttribute(cab);
			typeBuilder.AddInterfaceImplementation(typeof(System.Reflection.ICustomAttributeProvider));
			// Each ICustomAttributeProvider method forwards its arguments to the helper method
			// with the same name and parameter types, bound by an explicit override.
			foreach (var helper in typeof(System.Reflection.ICustomAttributeProvider).GetMethods()) {
				ParameterInfo[] parameterInfos = helper.GetParameters();
				var method = typeBuilder.DefineMethod(helper.Name, MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.Virtual, helper.ReturnType, parameterInfos.Select(p => p.ParameterType).ToArray());
				for (int i = 0; i < parameterInfos.Length; i++) {
					method.DefineParameter(i + 1, ParameterAttributes.None, parameterInfos[i].Name);
				}
				var il = method.GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Call, getHelper);
				for (int j = 0; j < parameterInfos.Length; j++) {
					il.Emit(OpCodes.Ldarg, j + 1);
				}
				il.Emit(OpCodes.Call, getHelper.ReturnType.GetMethod(helper.Name, parameterInfos.Select(p => p.ParameterType).ToArray()));
				il.Emit(OpCodes.Ret);
				typeBuilder.DefineMethodOverride(method, helper);
			}
		}

		/// <summary>
		/// Defines a property on the extended type. Its value is kept in a public storage field, unless the
		/// base property is not virtual and belongs to an exempt type; a non-virtual base property of any
		/// other type is rejected.
		/// </summary>
		protected PropertyBuilder DefineStoredProperty(TypeBuilder ret, string name, Type propertyType, MethodInfo getHelper, PropertyInfo baseClassProperty, out FieldInfo storageField)
		{
			// Use the nearest globally public type as the type of the generated property.
			for (; !propertyType.IsGloballyPublic(); propertyType = propertyType.BaseType) {
			}

			bool mustHaveStorage = true;
			// GetGetMethod(true) includes non-public getters. Only a non-virtual getter can avoid
			// a storage field, and only when the base type or the declaring type is listed in
			// ExemptTypes.
			if (baseClassProperty != null && !baseClassProperty.GetGetMethod(true).IsVirtual) {
				if (!ExemptTypes.Contains(ret.BaseType) && !ExemptTypes.Contains(baseClassProperty.DeclaringType)) {
					throw new PropertyIsNotVirtualException(baseClassProperty, null, ret.BaseType);
				}
				mustHaveStorage = false;
			}
			storageField = null;
			if (mustHaveStorage) {
				// The field is public so that rewritten expressions can bind to it directly. Its
				// descriptor attribute carries the property name, while the property itself is
				// marked Ignore with no name.
				var fb = ret.DefineField("__LiveLinqStorageFor____" + name, propertyType, FieldAttributes.Public);
				fb.SetCustomAttribute(PropertyDescriptor(name));
				storageField = fb;
			}

			PropertyBuilder pb = ret.DefineProperty(name, PropertyAttributes.None, CallingConventions.HasThis, propertyType, null);
			pb.SetCustomAttribute(PropertyDescriptor(null, true));
			pb.SetGetMethod(CreateGetMethod(ret, name, baseClassProperty, getHelper, propertyType, storageField));
			pb.SetSetMethod(CreateSetMethod(ret, name, baseClassProperty, getHelper, propertyType, storageField));
			return pb;
		}

		private CustomAttributeBuilder PropertyDescriptor(string name, bool hide = false)
		{
			var cattr = typeof(PropertyDescriptorAttribute);
			return new CustomAttributeBuilder(cattr.GetConstructors().Single(), EmptyArray<Object>.Instance, new[] { cattr.GetProperty("Name"), cattr.GetProperty("Ignore") }, new Object[] { name, hide });
		}

		/// <summary>
		/// Both access bits together give Public. A virtual base method that is not final adds
		/// PrivateScope, whose value is 0, so the method reuses the base slot and overrides. A
		/// final one gets a new slot instead.
		/// </summary>
		private MethodAttributes FindAttributes(MethodInfo baseClassProperty)
		{
			MethodAttributes ma = MethodAttributes.SpecialName | MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig;
			if (baseClassProperty != null && baseClassProperty.IsVirtual) {
				ma |= MethodAttributes.Virtual;
				if (baseClassProperty.IsFinal) {
					ma |= MethodAttributes.VtableLayoutMask;
				}
				else {
					ma |= MethodAttributes.PrivateScope;
				}
			}
			return ma;
		}

		private MethodBuilder CreateGetMethod(TypeBuilder ret, string name, PropertyInfo baseClassProperty, MethodInfo getHelper, Type propertyType, FieldInfo storageFieldInfo)
		{
			// Reusing the base getter's name lets the emitted getter replace the base property's
			// getter. Without a base property it becomes get_ plus the name.
			var base_get = baseClassProperty != null ? baseClassProperty.GetGetMethod(true) : null;
			string get = (base_get != null) ? base_get.Name : "get_" + name;
			var getm = ret.DefineMethod(get, FindAttributes(base_get), propertyType, Type.EmptyTypes);
			var ilg = getm.GetILGenerator();
			ilg.Emit(OpCodes.Ldarg_0);
			ilg.Emit(OpCodes.Call, getHelper);
			ilg.Emit(OpCodes.Ldstr, name);
			ilg.Emit(OpCodes.Ldarg_0);
			// The stored value comes from the field, or from a non-virtual call to the base
			// getter. It is passed with the name to helper.Get<T>, and the helper's result is
			// returned.
			if (storageFieldInfo != null) {
				ilg.Emit(OpCodes.Ldfld, storageFieldInfo);
			}
			else {
				ilg.Emit(OpCodes.Call, base_get);
			}
			ilg.Emit(OpCodes.Call, getHelper.ReturnType.GetMethod("Get").MakeGenericMethod(getm.ReturnType));
			ilg.Emit(OpCodes.Ret);
			return getm;
		}

		private MethodBuilder CreateSetMethod(TypeBuilder ret, string name, PropertyInfo baseClassProperty, MethodInfo getHelper, Type propertyType, FieldInfo storageFieldInfo)
		{
			var base_set = baseClassProperty != null ? baseClassProperty.GetSetMethod(true) : null;
			string set = (base_set != null) ? base_set.Name : "set_" + name;
			var setm = ret.DefineMethod(set, FindAttributes(base_set), typeof(void), new Type[] { propertyType });
			setm.DefineParameter(1, ParameterAttributes.None, "value");
			var ilSetm = setm.GetILGenerator();
			var end = ilSetm.DefineLabel();
			ilSetm.Emit(OpCodes.Ldarg_0);
			ilSetm.Emit(OpCodes.Call, getHelper);
			ilSetm.Emit(OpCodes.Ldstr, name);
			ilSetm.Emit(OpCodes.Ldarg_1);
			// helper.Set<T> returns a bool. When it returns true the value is not stored;
			// otherwise it goes to the field or to the base setter.
			ilSetm.Emit(OpCodes.Call, getHelper.ReturnType.GetMethod("Set").MakeGenericMethod(propertyType));
			ilSetm.Emit(OpCodes.Brtrue, end);
			ilSetm.Emit(OpCodes.Ldarg_0);
			ilSetm.Emit(OpCodes.Ldarg_1);
			if (storageFieldInfo != null) {
				ilSetm.Emit(OpCodes.Stfld, storageFieldInfo);
			}
			else {
				ilSetm.Emit(OpCodes.Call, base_set);
			}
			ilSetm.MarkLabel(end);
			ilSetm.Emit(OpCodes.Ret);
			return setm;
		}
	}

	private class PropertyTypeEmitter : TypeEmitter
	{
		protected override IEnumerable<Tuple<string, Type>> GetColumns(TypeKey key)
		{
			return ((PropertyTypeKey)key).properties.Select(p => Tuple.Create(p.Name, p.PropertyType));
		}

		protected override void EmitProperties(TypeKey key, TypeBuilder typeBuilder, MethodInfo getHelper, Dictionary<string, FieldInfo> dictionary)
		{
			// A property without storage, meaning a non-virtual property of an exempt type, is
			// left out of the map. Its binding then stays on the base property.
			foreach (var p in ((PropertyTypeKey)key).properties) {
				FieldInfo storageField;
				this.DefineStoredProperty(typeBuilder, p.Name, p.PropertyType, getHelper, p, out storageField);
				if (storageField != null) {
					dictionary.Add(p.Name, storageField);
				}
			}
		}
	}

	private class ColumnTypeEmitter : TypeEmitter
	{
		protected override IEnumerable<Tuple<string, Type>> GetColumns(TypeKey key)
		{
			return ((ColumnSetKey)key).Columns;
		}

		protected override void EmitProperties(TypeKey key, TypeBuilder typeBuilder, MethodInfo getHelper, Dictionary<string, FieldInfo> dictionary)
		{
			foreach (var kv in ((ColumnSetKey)key).Columns) {
				FieldInfo storageField;
				var name = kv.Item1;
				var propertyType = kv.Item2;
				// A null base property always produces a storage field, so every column is added
				// to the map.
				this.DefineStoredProperty(typeBuilder, name, propertyType, getHelper, null, out storageField);
				dictionary.Add(name, storageField);
			}
		}
	}
}
