using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Metadata;

/// <summary>
/// Represents a chain of <see cref="PropertyDescriptor"/> objects, from the root to the leaf property.
/// </summary>
internal sealed class PropertyPath : IEnumerable<PropertyDescriptor>
{
    /// <summary>
    /// An empty path.
    /// </summary>
    public static readonly PropertyPath Empty = new PropertyPath(EmptyArray<PropertyDescriptor>.Instance);

    /// <summary>
    /// Instances are treated as immutable and share arrays, for example BuildExpression results are
    /// reused by ToPath without copying.
    /// </summary>
    internal readonly PropertyDescriptor[] segments; // Don't modify this array!
    /// <summary>
    /// Filled lazily by ToDescriptor, or set up front when a CompositePropertyDescriptor builds a
    /// path from itself.
    /// </summary>
    internal PropertyDescriptor cachedDescriptor;

    /// <summary>
    /// The first PropertyDescriptor in this path.
    /// </summary>
    public PropertyDescriptor FirstSegment
    {
        get { return segments.FirstOrDefault(); }
    }

    /// <summary>
    /// The last PropertyDescriptor in this path.
    /// </summary>
    public PropertyDescriptor LastSegment
    {
        get { return segments.LastOrDefault(); }
    }

    /// <summary>
    /// The type of the component of the first member.
    /// </summary>
    public Type FirstComponentType
    {
        get { return FirstSegment == null ? null : FirstSegment.ComponentType; }
    }

    /// <summary>
    /// The type of the property of the last member.
    /// </summary>
    public Type LastPropertyType
    {
        get { return LastSegment == null ? null : LastSegment.PropertyType; }
    }

    /// <summary>
    /// The number of members in this path.
    /// </summary>
    public int Length
    {
        get { return segments.Length; }
    }

    /// <summary>
    /// Whether this path is empty.
    /// </summary>
    public bool IsEmpty
    {
        get { return Length == 0; }
    }

    /// <summary>
    /// The name of the descriptor for the whole path.
    /// </summary>
    public string Name
    {
        get
        {
            var pd = ToDescriptor();
            return pd == null ? String.Empty : pd.Name;
        }
    }

    /// <summary>
    /// An empty path has no descriptor and counts as read-only.
    /// </summary>
    public bool IsTerminalReadOnly
    {
        get
        {
            var pd = ToDescriptor();
            return pd == null || pd.IsReadOnly;
        }
    }

    public PropertyPath(IEnumerable<PropertyDescriptor> pds)
    {
        segments = pds.ToArray();
    }

    public PropertyPath(params PropertyDescriptor[] pds)
    {
        segments = pds.ToArray();
    }

    public PropertyPath(PropertyDescriptor pd)
    {
        segments = new PropertyDescriptor[] { pd };
    }

    /// <summary>
    /// Converts the <see cref="PropertyDescriptor"/> into an array of <see cref="PropertyDescriptor"/>
    /// objects. If the <see cref="PropertyDescriptor"/> provides a path,
    /// then its members are returned, otherwise a new array with the descriptor alone.
    /// </summary>
    private PropertyDescriptor[] ToPath(PropertyDescriptor pd)
    {
        IExpressionSource source = pd as IExpressionSource;
        return source != null ? source.BuildExpression().segments : new PropertyDescriptor[] { pd };
    }

    public PropertyPath PrependSegments(PropertyDescriptor[] pds)
    {
        return new PropertyPath(pds.Concat(segments));
    }

    public PropertyPath Prepend(PropertyDescriptor pd)
    {
        return PrependSegments(ToPath(pd));
    }

    public PropertyPath PrependPath(PropertyPath path)
    {
        return PrependSegments(path.segments);
    }

    public PropertyPath AppendSegments(PropertyDescriptor[] pds)
    {
        return new PropertyPath(segments.Concat(pds));
    }

    public PropertyPath Append(PropertyDescriptor pd)
    {
        return AppendSegments(ToPath(pd));
    }

    public PropertyPath AppendPath(PropertyPath path)
    {
        return AppendSegments(path.segments);
    }

    /// <summary>
    /// Returns a new path with the first PropertyDescriptor removed.
    /// </summary>
    public PropertyPath Tail()
    {
        return SkipSegments(1);
    }

    /// <summary>
    /// Returns a new path with the first count PropertyDescriptors removed.
    /// </summary>
    /// <param name="count">The number of members to remove.</param>
    public PropertyPath SkipSegments(int count)
    {
        // Zero returns this same instance instead of a copy.
        if (count == 0)
            return this;
        return new PropertyPath(segments.Skip(count));
    }

    /// <summary>
    /// Returns a new path with the last PropertyDescriptor removed.
    /// </summary>
    public PropertyPath Parent()
    {
        return TakeSegments(1);
    }

    /// <summary>
    /// Returns a new path with the last count PropertyDescriptors removed.
    /// </summary>
    /// <param name="count">The number of members to remove.</param>
    public PropertyPath TakeSegments(int count)
    {
        // Keeps the first Length minus count segments; zero returns this same instance.
        if (count == 0)
            return this;
        return new PropertyPath(this.Take(segments.Length - count));
    }

    /// <summary>
    /// Returns whether the specified path is a prefix of this path,
    /// i.e. whether this path contains all members of the specified path
    /// with the exception that it can have additional members at the end.
    /// </summary>
    /// <param name="path">The path to check.</param>
    /// <returns>True if the specified path is a prefix of this path.</returns>
    public bool StartsWith(PropertyPath path)
    {
        return StartsWithSegments(path.segments);
    }

    /// <summary>
    /// Returns whether the specified path is a prefix of this path,
    /// i.e. whether this path contains all members of the specified path
    /// with the exception that it can have additional members at the end.
    /// </summary>
    /// <param name="path">The path to check.</param>
    /// <returns>True if the specified path is a prefix of this path.</returns>
    public bool StartsWithSegments(params PropertyDescriptor[] path)
    {
        // Comparing both ways lets either side's element Equals decide a match, so a descriptor
        // whose Equals accepts the other counts even if the reverse does not.
        if (path.Length > Length)
            return false;

        var query = this.Take(path.Length);
        return (query.SequenceEqual(path) || path.SequenceEqual(query));
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<PropertyDescriptor> GetEnumerator()
    {
        return new PropertyDescriptorEnumerator<PropertyDescriptor>(segments);
    }

    public PropertyDescriptor this[int index]
    {
        get { return segments[index]; }
    }

    public override string ToString()
    {
        return segments.ConcatString(pd => pd.Name, ".");
    }

    /// <summary>
    /// Returns a <see cref="PropertyDescriptor"/> for the whole path.
    /// The result is cached.
    /// </summary>
    /// <returns>The descriptor, or null if the path is empty.</returns>
    public PropertyDescriptor ToDescriptor()
    {
        // A cached null is never kept, so an empty path rebuilds each time; it costs nothing
        // because BuildDescriptor returns null directly.
        if (cachedDescriptor == null)
        {
            cachedDescriptor = BuildDescriptor(null, null);
        }

        return cachedDescriptor;
    }

    public PropertyDescriptor ToDescriptorAppended(PropertyDescriptor after)
    {
        return BuildDescriptor(null, after);
    }

    /// <summary>
    /// Returns a <see cref="PropertyDescriptor"/> for the whole path,
    /// optionally extended by one descriptor at either end.
    /// </summary>
    /// <param name="before">An additional descriptor to prepend.</param>
    /// <param name="after">An additional descriptor to append.</param>
    /// <returns>The resulting descriptor.</returns>
    public PropertyDescriptor BuildDescriptor(PropertyDescriptor before, PropertyDescriptor after)
    {
        // Only cases with nothing to combine skip the composite: an empty path yields after,
        // possibly null, and a single segment with no after yields that segment itself. A before
        // argument is dropped in both cases.
        switch (Length)
        {
            case 0:
                return after == null ? null : after;
            case 1:
                if (after == null)
                    return this.FirstSegment;
                break;
        }

        return new CompositePropertyDescriptor(GetPath(before, after));
    }

    /// <summary>
    /// Builds before, then the segments, then after; for a path of two segments with both ends
    /// given the array has four entries.
    /// </summary>
    private PropertyDescriptor[] GetPath(PropertyDescriptor before, PropertyDescriptor after)
    {
        if (Length == 0 && after == null && before == null)
            return EmptyArray<PropertyDescriptor>.Instance;

        int numPds = Length;

        if (after != null)
            ++numPds;

        if (before != null)
            ++numPds;

        PropertyDescriptor[] pds = new PropertyDescriptor[numPds];

        if (before != null)
        {
            pds[0] = before;
        }

        this.segments.CopyTo(pds, before == null ? 0 : 1);

        if (after != null)
            pds[pds.Length - 1] = after;

        return pds;
    }

    public static implicit operator PropertyDescriptor(PropertyPath path)
    {
        return path.ToDescriptor();
    }

    public static PropertyPath FromDescriptor(PropertyDescriptor pd)
    {
        IExpressionSource source = pd as IExpressionSource;
        return source != null ? source.BuildExpression() : new PropertyPath(pd);
    }

    public bool Equals(PropertyPath obj)
    {
        if (obj == null)
        {
            return false;
        }

        // Check whether the compared object is reference equal to the current object.
        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        return segments.SequenceEqual(obj.segments);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Only exact PropertyPath instances can be equal; the class is sealed so this matches any
        // non-null PropertyPath.
        if (obj.GetType() != typeof(PropertyPath))
        {
            return false;
        }

        // Return true if the fields match:
        return Equals((PropertyPath)obj);
    }

    /// <summary>
    /// Order-insensitive like the composite's hash, so equal paths hash equally while reversed
    /// paths also collide.
    /// </summary>
    public override int GetHashCode()
    {
        int code = 0;

        foreach (var item in segments)
        {
            code ^= item.GetHashCode();
        }

        return code;
    }

    /// <summary>
    /// Converts a LambdaExpression into a PropertyPath.
    /// </summary>
    /// <param name="e">The LambdaExpression to convert.</param>
    /// <returns>A PropertyPath if the expression path parameter matches the lambda parameter, otherwise null.</returns>
    public static PropertyPath FromLambda(LambdaExpression e)
    {
        return FromExpression(e.Body, e.Parameters[0]);
    }

    /// <summary>
    /// Converts an Expression into a PropertyPath.
    /// </summary>
    /// <param name="e">The expression to convert.</param>
    /// <param name="p">The parameter in the expression to use as the start of the path.</param>
    /// <returns>A PropertyPath if the expression path parameter matches the specified parameter, otherwise null.</returns>
    public static PropertyPath FromExpression(Expression e, ParameterExpression p)
    {
        ParameterExpression outParameter;
        PropertyPath path = Parse(e, out outParameter);
        // A path rooted at some other parameter, or at no parameter, yields null.
        return outParameter != p ? null : path;
    }

    /// <summary>
    /// Converts an Expression into a PropertyPath.
    /// </summary>
    /// <param name="e">The expression to convert.</param>
    /// <param name="p">The parameter found at the start of the path.</param>
    /// <returns>A PropertyPath if the path starts at a parameter, otherwise null.</returns>
    public static PropertyPath Parse(Expression e, out ParameterExpression p)
    {
        return ParseExpression(e, false, out p);
    }

    /// <summary>
    /// Converts an Expression into a PropertyPath.
    /// </summary>
    /// <param name="e">The expression to convert.</param>
    /// <param name="allowEmpty">Whether to allow an empty path.</param>
    /// <param name="p">The parameter found at the start of the path.</param>
    /// <returns>A PropertyPath if the path starts at a parameter, otherwise null.</returns>
    public static PropertyPath ParseExpression(Expression e, bool allowEmpty, out ParameterExpression p)
    {
        var converter = new PathBuilder();
        return converter.Build(e, allowEmpty, out p);
    }

    /// <summary>
    /// Converts a LambdaExpression into a list of dependent PropertyPaths.
    /// </summary>
    /// <param name="e">The LambdaExpression to convert.</param>
    /// <returns>A list of dependent PropertyPaths.</returns>
    public static IEnumerable<KeyValuePair<ParameterExpression, PropertyPath>> ExtractPaths(LambdaExpression e)
    {
        // Breadth-first search of the body: each node that is a path rooted at one of the lambda's
        // parameters is recorded whole and not searched further; anything else has its children
        // queued.
        var deps = new List<KeyValuePair<ParameterExpression, PropertyPath>>();

        ExpressionQueue queue = new ExpressionQueue();
        queue.Enqueue(e.Body);

        while (queue.Count > 0)
        {
            ParameterExpression p;
            Expression expression = queue.Dequeue();
            PropertyPath path = Parse(expression, out p);

            if (path == null || !e.Parameters.Contains(p))
            {
                queue.EnqueueChildren(expression);
            }
            else
            {
                deps.Add(new KeyValuePair<ParameterExpression, PropertyPath>(p, path));
            }
        }

        return deps;
    }

    private class PathBuilder
    {
        private LinkedList<PropertyDescriptor> _descriptors;

        /// <summary>
        /// Peels accessors from the outermost expression inward, so each is added at the front and
        /// the finished list runs from root to leaf.
        /// </summary>
        public PropertyPath Build(Expression e, bool allowEmpty, out ParameterExpression p)
        {
            _descriptors = new LinkedList<PropertyDescriptor>();

            Expression exp = e;
            while (true)
            {
                Expression inner;
                PropertyDescriptor pd = GetNextDescriptor(exp, out inner);
                if (pd == null)
                    break;

                _descriptors.AddFirst(pd);

                exp = inner;
            }

            // Conversions around the root are stripped, so a cast parameter still counts as the
            // root.
            p = exp.StripConversion() as ParameterExpression;
            if (p == null)
                return null;

            // A bare parameter with no accessors is an empty path, returned only when allowEmpty
            // is set.
            if (_descriptors.Count == 0)
            {
                return allowEmpty ? PropertyPath.Empty : null;
            }

            return new PropertyPath(_descriptors);
        }

        private const string OpConvert = "op_Explicit";
        private const string XmlExtensions = "C1.LiveLinq.Xml.XmlExtensions";
        private const string AttributeMethodName = "IndexedAttribute";
        /// <summary>
        /// The extension method name that marks an indexed element lookup.
        /// </summary>
        private const string ElementMethodName = "IndexedElement";

        /// <summary>
        /// Order matters: the XML cast test runs before the plain member test so x.Element(n).Value
        /// is read as one XML binding rather than a Value property on an element.
        /// </summary>
        private PropertyDescriptor GetNextDescriptor(Expression e, out Expression operand)
        {
            return
                GetCast(e, out operand) ??
                GetMember(e, out operand) ??
                GetIndexedProperty(e, out operand) ??
                TryGetField(e, out operand) ??
                GetDescriptor(e, out operand) ??
                GetPropertyDescriptorGetValue(e, out operand);
        }

        private static PropertyDescriptor GetMember(Expression e, out Expression operand)
        {
            operand = null;

            if (e.NodeType != ExpressionType.MemberAccess)
                return null;

            MemberExpression mex = (e as MemberExpression);

            // Static members have no object to read from and so cannot be part of a path.
            if (mex.Expression == null)
                return null;

            PropertyDescriptor pd = C1.LiveLinq.TypeInfo.GetProperties(mex.Member.DeclaringType).FindByMember(mex.Member.Normalize());

            if (pd == null)
                return null;

            operand = mex.Expression;

            return pd;
        }

        private static PropertyDescriptor GetIndexedProperty(Expression e, out Expression operand)
        {
            operand = null;
            if (e.NodeType != ExpressionType.Call)
                return null;

            MethodCallExpression mce = e as MethodCallExpression;

            if (mce.Object == null)
                return null;

            // Only method calls that normalize to a property, such as indexer getters, are
            // handled; the index arguments become part of the getter lambda.
            PropertyInfo pi = mce.Method.Normalize() as PropertyInfo;
            if (pi == null)
                return null;

            operand = mce.Object;
            LambdaExpression getter = CreateGetterLambda(mce);
            LambdaExpression setter = null;
            MethodInfo setMethod = pi.GetSetMethod(true);
            if (setMethod != null)
            {
                // Create setter lambda
                setter = CreateSetterLambda(getter, setMethod);
            }

            return pi.CreateIndexer(getter, setter);
        }

        private static LambdaExpression CreateGetterLambda(MethodCallExpression mce)
        {
            Expression newObject;
            ParameterExpression p;

            // The getter is rewritten over a fresh parameter so it no longer depends on the
            // expression that produced the object.
            if (mce.Object.NodeType == ExpressionType.Parameter)
            {
                p = mce.Object as ParameterExpression;
                newObject = mce;
            }
            else
            {
                p = Expression.Parameter(mce.Object.Type, "x");
                newObject = mce.Replace(mce.Object, p);
            }

            return Expression.Lambda(newObject, p);
        }

        /// <summary>
        /// The setter takes the getter's index arguments followed by the new value, matching the
        /// argument order of a property set method.
        /// </summary>
        private static LambdaExpression CreateSetterLambda(LambdaExpression getter, MethodInfo setMethod)
        {
            ParameterExpression objParam = getter.Parameters[0];
            ParameterExpression valueParam = Expression.Parameter(getter.Body.Type, "value");
            MethodCallExpression currentMce = getter.Body as MethodCallExpression;
            var args = new Expression[currentMce.Arguments.Count + 1];
            currentMce.Arguments.CopyTo(args, 0);
            args[args.Length-1] = valueParam;
            Expression newMce = Expression.Call(objParam, setMethod, args);
            return Expression.Lambda(newMce, objParam, valueParam);
        }

        private static PropertyDescriptor GetDescriptor(Expression e, out Expression operand)
        {
            operand = null;
            if (e.NodeType != ExpressionType.Call)
                return null;

            MethodCallExpression mce = (MethodCallExpression)e;

            if (!typeof(PropertyDescriptor).IsAssignableFrom(mce.Method.DeclaringType)
                || mce.Method.Name != "GetValue"
                || mce.Arguments.Count != 1)
            {
                return null;
            }

            // The descriptor object itself is evaluated now, so it must not depend on a lambda
            // parameter.
            if (mce.Object == null || mce.Object.Contains(ExpressionType.Parameter))
                return null;

            operand = mce.Arguments[0];

            return mce.Object.Eval<PropertyDescriptor>();
        }

        private static PropertyDescriptor GetCast(Expression e, out Expression operand)
        {
            operand = null;

            Type returnType;

            if (e.NodeType == ExpressionType.Convert)
            {
                System.Linq.Expressions.UnaryExpression ue = (e as System.Linq.Expressions.UnaryExpression);
                // Only explicit conversions declared on XElement or XAttribute count; other
                // conversions fall through to the cast descriptor handled later.
                if (ue.Method == null || ue.Method.Name != OpConvert)
                    return null;

                if (ue.Method.DeclaringType != typeof(XElement) &&
                    ue.Method.DeclaringType != typeof(XAttribute))
                {
                    return null;
                }

                e = ue.Operand;
                returnType = ue.Type;
            }
            else if (e.NodeType == ExpressionType.MemberAccess)
            {
                // A string Value property is read through to the element or attribute call below
                // it, with string as the result type.
                var property = (e as MemberExpression).Member.Normalize() as PropertyInfo;
                if (property == null || property.Name != "Value" || property.PropertyType != typeof(string))
                    return null;

                e = (e as MemberExpression).Expression;
                returnType = typeof(string);
            }
            else
            {
                returnType = e.Type;
            }

            if (e.NodeType != ExpressionType.Call )
                return null;

            MethodCallExpression mce = e as MethodCallExpression;
            MethodInfo method = mce.Method;
            Expression name = mce.Arguments.ElementAtOrDefault(0);

            operand = mce.Object;

            bool isAttribute;

            if (method.DeclaringType == typeof(XContainer))
            {
                if (method.Name != "Element")
                    return null;

                isAttribute = false;
            }
            else if (method.DeclaringType == typeof(XElement))
            {
                if (method.Name != "Attribute")
                    return null;

                isAttribute = true;
            }
            else if (method.DeclaringType != null && method.DeclaringType.FullName == XmlExtensions)
            {
                if (method.Name == AttributeMethodName)
                    isAttribute = true;
                else if (method.Name == ElementMethodName)
                    isAttribute = false;
                else
                    return null;

                // These extension methods are static, so the element and the name are the first
                // two arguments rather than the call target.
                operand = mce.Arguments[0];
                name = mce.Arguments[1];
            }
            else
            {
                return null;
            }

            // The name is evaluated at parse time, so a name that depends on the parameter cannot
            // become a fixed binding.
            if (name.Contains(ExpressionType.Parameter))
                return null;

            XName n = name.Eval<XName>();

            if (isAttribute)
                return new XmlAttributeValueBinding(n, returnType);
            else
                return new XmlElementValueBinding(n, returnType);
        }

        private static PropertyDescriptor TryGetField(Expression e, out Expression operand)
        {
            operand = null;

            if (e.NodeType != ExpressionType.Call)
                return null;

            var mce = e as MethodCallExpression;
            // Only the two-argument Field overload is accepted; the row is the first argument and
            // the column selector the second.
            if (mce.Method.DeclaringType == typeof(DataRowExtensions))
            {
                if (mce.Method.Name != "Field" || mce.Arguments.Count != 2)
                    return null;
            }
            else if (mce.Method.DeclaringType == typeof(C1.LiveLinq.AdoNet.AdoNetExtensions))
            {
                if (mce.Method.Name != "IndexedField")
                    return null;
            }
            else
            {
                return null;
            }

            operand = mce.Arguments[0];
            return TryGetField(mce, operand, mce.Arguments[1]);
        }

        private static PropertyDescriptor TryGetField(Expression e, Expression operand, Expression nameOrIndex)
        {
            if (nameOrIndex.Contains(ExpressionType.Parameter))
                return null;

            // The call's return type gives the value type the accessor reports.
            Type fieldType = e.Type;

            if (nameOrIndex.Type == typeof(DataColumn))
            {
                return new ColumnPropertyDescriptor(nameOrIndex.Eval<DataColumn>());
            }

            if (nameOrIndex.Type == typeof(string))
            {
                return new ColumnNameAccessor(nameOrIndex.Eval<string>(), fieldType);
            }
            else if (nameOrIndex.Type == typeof(int))
            {
                return new ColumnIndexAccessor(nameOrIndex.Eval<int>(), fieldType);
            }

            return null;
        }

        /// <summary>
        /// Tried last: a conversion over any other accessor wraps that accessor in a cast
        /// descriptor, keeping the converted type and any conversion method.
        /// </summary>
        private PropertyDescriptor GetPropertyDescriptorGetValue(Expression e, out Expression operand)
        {
            operand = null;
            if (e.NodeType != ExpressionType.Convert)
            {
                return null;
            }

            System.Linq.Expressions.UnaryExpression unaryExpression = (System.Linq.Expressions.UnaryExpression)e;

            PropertyDescriptor pd = GetNextDescriptor(unaryExpression.Operand, out operand);
            if (pd == null)
                return null;

            return pd.Cast(unaryExpression.Type, unaryExpression.Method);
        }
    }
}
