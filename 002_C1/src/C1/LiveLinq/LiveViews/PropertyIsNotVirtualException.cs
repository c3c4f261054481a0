using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// Occurs when a property needed for item enhancement is not virtual
	/// </summary>
	[Serializable]
	public class PropertyIsNotVirtualException : Exception
	{
		public PropertyInfo Property
		{
			get;
			private set;
		}

		public LambdaExpression Context
		{
			get;
			private set;
		}

		public Type ResultType
		{
			get;
			private set;
		}

		internal PropertyIsNotVirtualException(PropertyInfo property, LambdaExpression context, Type resultType)
		{
			Property = property;
			Context = context;
			ResultType = resultType;
		}

		public override string Message
		{
			get
			{
				// A missing context is shown as "Unknown".
				return StringExtensions.InvariantFormat(EMLiveViews.ViewItemEnhancementPropertyNotVirtual, Property, Context ?? (object)"Unknown", ResultType);
			}
		}

		/// <summary>
		/// Constructor called when deserializing an exception.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected PropertyIsNotVirtualException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
