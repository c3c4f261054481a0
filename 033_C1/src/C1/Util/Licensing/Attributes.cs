using System;

namespace C1.Util.Licensing
{
	/// <summary>
	/// Association between an embedded component and its identifier in a given product.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	sealed class C1AboutNameAttribute : Attribute
	{
		/// <summary>
		/// Name shown for the component in the About box and the nag box.
		/// </summary>
		private string _aboutName;
		/// <summary>
		/// Initializes a new instance of the <see cref="C1AboutNameAttribute"/> class.
		/// </summary>
		/// <param name="aboutName">Name of the control given in AboutBox and NagBox.</param>
		public C1AboutNameAttribute(string aboutName)
		{
			_aboutName = aboutName;
		}

		public string AboutName
		{
			get
			{
				return _aboutName;
			}
		}
	}

	/// <summary>
	/// Association between an assembly and its product identifier.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	sealed class C1ProductInfoAttribute : Attribute
	{
		private string _productCode;
		private string _productGUID;
		/// <summary>
		/// Initializes a new instance of the <see cref="C1ProductInfoAttribute"/> class.
		/// </summary>
		/// <param name="productCode">A string containing the product's internal code. (i.e. C1CommonsV10)</param>
		/// <param name="productGUID">Guid associated with the product.</param>
		public C1ProductInfoAttribute(string productCode, string productGUID)
		{
			_productCode = productCode;
			_productGUID = productGUID;
		}

		/// <summary>
		/// Gets the product code attribute.
		/// </summary>
		public string ProductCode
		{
			get
			{
				return _productCode;
			}
		}

		/// <summary>
		/// Gets the product GUID attribute.
		/// </summary>
		public string ProductGUID
		{
			get
			{
				return _productGUID;
			}
		}
	}
}
