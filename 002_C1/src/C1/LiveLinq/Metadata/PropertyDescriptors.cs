/*
 * PropertyDescriptorBase2 routes the sealed GetValue and SetValue through a component-type check
 * and a read-only check before calling the abstract cores, so subclasses only supply raw access.
 * PropertyDescriptorDecorator wraps an existing descriptor and can replace its name, component
 * type, property type and read-only flag, while forwarding metadata and the rest of the calls to
 * it. Calls that touch a component pass it through GetTarget first; subclasses can override
 * GetTarget to reach an object nested in the component. The decorator's equality compares the
 * wrapped descriptor, the runtime type and the read-only override. PropertyDescriptorAttribute
 * only stores an Ignore flag and a Name.
 */
using System;
using System.ComponentModel;
using C1;
using C1.LiveLinq.Listeners;
using System.Linq;
using System.Linq.Expressions;

abstract class PropertyDescriptorBase2 : System.ComponentModel.PropertyDescriptor, IListenerProvider
{
    protected abstract void SetValueCore(object component, object value);
    protected abstract object GetValueCore(object component);
    protected PropertyDescriptorBase2(string name, Attribute[] attrs)
        : base(name, attrs)
    { }
    protected PropertyDescriptorBase2(MemberDescriptor descr)
        : base(descr)
    { }
    protected PropertyDescriptorBase2(MemberDescriptor descr, Attribute[] attrs)
        : base(descr, attrs)
    { }

    public virtual bool IsPublic
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// A component is valid when it is non-null and its runtime type is ComponentType or derives
    /// from it; with ComponentType equal to object, any non-null component passes.
    /// </summary>
    protected virtual bool IsValidComponent(object component)
    {
        return component != null && this.ComponentType.IsAssignableFrom(component.GetType());
    }
    /// <summary>
    /// Writes to an invalid component or a read-only property are dropped silently, with no
    /// exception.
    /// </summary>
    sealed public override void SetValue(object component, object value)
    {
        if (this.IsValidComponent(component) && !this.IsReadOnly)
            SetValueCore(component, value);
    }

    /// <summary>
    /// A null or mismatched component yields null instead of an exception, so callers cannot tell
    /// it apart from a stored null.
    /// </summary>
    sealed public override object GetValue(object component)
    {
        if (!this.IsValidComponent(component))
            return null;
        return GetValueCore(component);
    }

    public override bool CanResetValue(object component)
    {
        return !this.IsReadOnly;
    }
    /// <summary>
    /// Reset writes the result of GetDefaultValue for PropertyType through SetValue, so the same
    /// validity and read-only guards apply.
    /// </summary>
    public override void ResetValue(object component)
    {
        this.SetValue(component, this.PropertyType.GetDefaultValue());
    }
    public override bool ShouldSerializeValue(Object component)
    {
        return true;
    }
    public override bool IsReadOnly
    {
        get
        {
            return false;
        }
    }

    public override string ToString()
    {
        return DescribeProperty(this);
    }

    /// <summary>
    /// For example, a writable property Age of type Int32 gives "Age: System.Int32", and a
    /// read-only one adds ", read only"; a null PropertyType leaves nothing after the colon.
    /// </summary>
    internal static string DescribeProperty(System.ComponentModel.PropertyDescriptor prop)
    {
        string result = prop.Name + ": " + prop.PropertyType?.ToString();
        if (prop.IsReadOnly)
            result += ", read only";
        return result;
    }

    /// <summary>
    /// The listener is built from ComponentType alone, so every descriptor with the same component
    /// type gets the same kind of default listener.
    /// </summary>
    public virtual PropertyChangeListener<object> CreateListener()
    {
        return PropertyChangeListener.CreateDefault(this.ComponentType);
    }
}

namespace C1.LiveLinq.Metadata
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PropertyDescriptorAttribute : Attribute
    {
        private bool _ignore;
        private string _name;

        public bool Ignore 
        {
            get { return this._ignore; }
            set { this._ignore = value; }
        }

        public string Name 
        {
            get { return this._name; }
            set { this._name = value; }
        }
    }

    #region class PropertyDescriptorDecorator

    /// <summary>
    /// Minimally invasive decorator of PropertyDescriptor. Useful for creating slightly modified PropertyDescriptors.
    /// Unlike a raw PropertyDescriptor, the GetValue/SetValue methods do not require that the component be of the right type,
    /// as defined by the ComponentType property. Instead, it is expected that the component is an object that contains within it
    /// one or more objects of the type defined by ComponentType. Thus, in order to perform the Get/Set, a GetTarget method is
    /// called that returns the actual target object.
    /// </summary>
    internal class PropertyDescriptorDecorator : PropertyDescriptorBase2, IExpressionProvider
    {
        #region Fields

        /// <summary>
        /// The wrapped descriptor supplies all metadata and does every actual read, write, reset
        /// and change subscription.
        /// </summary>
        protected readonly System.ComponentModel.PropertyDescriptor _baseProperty;
        private readonly Type _componentType;
        /// <summary>
        /// Null means no override, so IsReadOnly falls back to the wrapped descriptor.
        /// </summary>
        private readonly bool? _isReadOnly;
        private readonly string _name;
        private readonly Type _propertyType;

        #endregion

        #region Properties

        public override Type ComponentType
        {
            get { return this._componentType; }
        }

        public override Type PropertyType
        {
            get { return this._propertyType; }
        }

        public override bool IsPublic
        {
            get { return _baseProperty.IsPublic(); }
        }

        public override string Name
        {
            get { return _name; }
        }

        #endregion

        internal PropertyDescriptorDecorator(System.ComponentModel.PropertyDescriptor baseProperty)
            : this(baseProperty, baseProperty.ComponentType)
        {
        }

        internal PropertyDescriptorDecorator(System.ComponentModel.PropertyDescriptor baseProperty, Type componentType)
            : this(baseProperty, componentType, null)
        {
        }

        internal PropertyDescriptorDecorator(System.ComponentModel.PropertyDescriptor baseProperty, Type componentType, bool? isReadOnly)
            : this(null, baseProperty, componentType, null, isReadOnly)
        {
        }

        /// <summary>
        /// The base constructor copies the wrapped descriptor's name and attributes, so base.Name
        /// stays the wrapped name even when name replaces it. A null name or propertyType falls
        /// back to the wrapped descriptor, but componentType is used exactly as given.
        /// </summary>
        internal PropertyDescriptorDecorator(string name, System.ComponentModel.PropertyDescriptor baseProperty, Type componentType, Type propertyType, bool? isReadOnly)
            : base(baseProperty)
        {
            _baseProperty = baseProperty;
            _componentType = componentType;
            _name = name ?? _baseProperty.Name;
            _propertyType = propertyType ?? _baseProperty.PropertyType;
            _isReadOnly = isReadOnly;
        }

        /// <summary>
        /// Function which gets the component instance out of the given component.
        /// Allows the component to be a object containing within it an object of the right type.
        /// </summary>
        /// <param name="component">The component to get the target from.</param>
        /// <returns>The target object.</returns>
        public virtual object GetTarget(object component)
        {
            return component;
        }

        /// <summary>
        /// IsValidComponent has already been checked against the outer component, before GetTarget
        /// runs, so ComponentType must fit the object callers pass in, not the inner target.
        /// </summary>
        protected override object GetValueCore(object component)
        {
            return _baseProperty.GetValue(GetTarget(component));
        }

        protected override void SetValueCore(object component, object value)
        {
            // Repeats the read-only check that SetValue makes, so direct calls from subclasses are
            // guarded too.
            if (!IsReadOnly)
                _baseProperty.SetValue(GetTarget(component), value);
        }

        public override AttributeCollection Attributes
        {
            get { return _baseProperty.Attributes; }
        }

        public override string Category
        {
            get { return _baseProperty.Category; }
        }

        public override string Description
        {
            get { return _baseProperty.Description; }
        }

        public override bool IsBrowsable
        {
            get { return _baseProperty.IsBrowsable; }
        }

        public override bool DesignTimeOnly
        {
            get { return _baseProperty.DesignTimeOnly; }
        }

        /// <summary>
        /// A renamed property shows its new name; for example, wrapping FirstName under the name
        /// Label shows "Label". Without a rename, the wrapped descriptor's display name is used.
        /// </summary>
        public override string DisplayName
        {
            get { return Name != base.Name ? Name : base.DisplayName; }
        }

        #region Wrapped general methods

        public override void AddValueChanged(object component, EventHandler handler)
        {
            _baseProperty.AddValueChanged(GetTarget(component), handler);
        }

        /// <summary>
        /// Reset is possible only when this decorator is writable and the wrapped descriptor can
        /// reset the target.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return !IsReadOnly && _baseProperty.CanResetValue(GetTarget(component));
        }

        /// <summary>
        /// The instance is passed on unchanged, without GetTarget, unlike the value and event
        /// methods.
        /// </summary>
        public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
        {
            return _baseProperty.GetChildProperties(instance, filter);
        }

        public override object GetEditor(Type editorBaseType)
        {
            return _baseProperty.GetEditor(editorBaseType);
        }

        public override void RemoveValueChanged(object component, EventHandler handler)
        {
            _baseProperty.RemoveValueChanged(GetTarget(component), handler);
        }

        public override void ResetValue(object component)
        {
            if (!IsReadOnly)
                _baseProperty.ResetValue(GetTarget(component));
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _baseProperty.ShouldSerializeValue(GetTarget(component));
        }

        #endregion

        public override TypeConverter Converter
        {
            get { return _baseProperty.Converter; }
        }

        public override bool IsLocalizable
        {
            get { return _baseProperty.IsLocalizable; }
        }

        public override bool SupportsChangeEvents
        {
            get { return _baseProperty.SupportsChangeEvents; }
        }

        // Override to allow an explicitly specified value for read-only explicitly specified for this property.
        public override bool IsReadOnly
        {
            // An explicit false reports the property as writable even when the wrapped one is
            // read-only; the write then goes to the wrapped SetValue.
            get { return _isReadOnly ?? _baseProperty.IsReadOnly; }
        }

        #region Equals

        /// <summary>
        /// The runtime type check keeps subclasses with different GetTarget logic from comparing
        /// equal to a plain decorator over the same property.
        /// </summary>
        public bool Equals(PropertyDescriptorDecorator obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            return base.Equals(obj) // name & type
                && GetType() == obj.GetType()
                && obj._baseProperty.Equals(_baseProperty)
                && obj._isReadOnly.Equals(_isReadOnly);
        }

        /// <summary>
        /// A plain decorator with no read-only override counts as equal to the descriptor it wraps.
        /// The reverse comparison depends on the wrapped descriptor's own Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            // Consider overridden equals first
            var spdd = obj as PropertyDescriptorDecorator;
            if (spdd != null)
                return Equals(spdd);

            // then the case in which we behave identically with and without PropertyDescriptorDecorator
            return GetType() == typeof(PropertyDescriptorDecorator)
                && !_isReadOnly.HasValue
                && _baseProperty.Equals(obj);
        }

        /// <summary>
        /// The read-only override affects the hash only when it is set, matching Equals, which
        /// compares it.
        /// </summary>
        public override int GetHashCode()
        {
            int result = _baseProperty.GetHashCode() ^ GetType().GetHashCode();

            if (_isReadOnly.HasValue)
                result ^= _isReadOnly.GetHashCode();

            return result;
        }
        #endregion

        /// <summary>
        /// The decorator exposes an expression only when the wrapped descriptor can provide one;
        /// otherwise the result is null.
        /// </summary>
        LambdaExpression IExpressionProvider.AsExpression()
        {
            IExpressionProvider de = _baseProperty as IExpressionProvider;
            return de == null ? null : de.AsExpression();
        }
    }
    #endregion
}
