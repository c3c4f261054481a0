/*
 * Validates component licenses through the provider held in gcLicProvider, turns the key text it
 * returns into a LicenseInfo status, and shows an about box. GetLicense and the shorter Validate
 * overloads funnel into the four-argument Validate. That method caches its result in
 * _gcLicenseInfo for types declared in this same assembly and reuses it while it is valid. The
 * Validate overload taking a calling assembly first checks that assembly for a
 * C1ProductInfoAttribute; IsC1Assembly and GetC1Type use the same test to tell C1 assemblies and
 * types apart. LicenseInfo holds the status and derives the evaluation days left, marking itself
 * expired when they run out.
 */
using System;
using System.Reflection;
using System.ComponentModel;
namespace C1.Util.Licensing
{
	internal class ProviderInfo : System.ComponentModel.LicenseProvider
	{
		private static GrapeCity.Common.C1GCWpfLicenseProvider gcLicProvider = new GrapeCity.Common.C1GCWpfLicenseProvider();
		private static string _gcLicenseKey = null;
		internal static LicenseInfo _gcLicenseInfo = null;

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			LicenseInfo licInfo = Validate(type, instance);
			return licInfo;
		}

		#region -------------------- internal methods used by C1 components

		internal static LicenseInfo Validate(Type type, object instance)
		{
			return Validate(type, instance, true);
		}

		internal static LicenseInfo Validate(Type type, object instance, bool showNagDialog)
		{
			return Validate(type, instance, showNagDialog, true);
		}

		internal static LicenseInfo Validate(Type type, object instance, bool showNagDialog, bool useAppDomainTest)
		{
			LicenseInfo licInfo = null;

			// A type counts as top level when it is declared in this same assembly; only such
			// types reuse and refresh the cached result.
			bool isTopLevel = (type != null && type.Assembly.FullName == Assembly.GetExecutingAssembly().FullName);
			if (isTopLevel && _gcLicenseInfo != null && _gcLicenseInfo.IsValid)
			{
				return _gcLicenseInfo;
			}

			LicenseContext currentContext = LicenseManager.CurrentContext;

			string licenseKey = null;
			bool allowExceptions = true;
			// _gcLicenseKey is empty only while the provider call runs and null after it, unless a
			// product key is stored below.
			_gcLicenseKey = string.Empty;
			License lic = gcLicProvider.GetLicense(LicenseManager.CurrentContext, type, instance, allowExceptions);
			_gcLicenseKey = null;
			if (lic != null)
			{
				licenseKey = lic.LicenseKey;
				// The key text is classified by ordinal prefix; a key matching neither prefix
				// leaves licInfo null, which is returned and, for top-level types, cached.
				if (licenseKey.StartsWith("Product License", StringComparison.Ordinal))
				{
					_gcLicenseKey = licenseKey;
					if (licenseKey.Contains("Expired"))
					{
						string msg = new LicenseException(type).Message;
						var _ex = new LicenseException(type, instance, licenseKey, null);
						// The expired key text travels as the inner exception's message, which
						// ProviderInfoWPF searches for "Product License, Expired" to choose its
						// design-time handling.
						throw new LicenseException(type, instance, msg, _ex);
					}
					else
					{
						licInfo = new LicenseInfo(type, c.h);
					}
				}
				else if (licenseKey.StartsWith("Trial License", StringComparison.Ordinal))
				{
					if (licenseKey.Contains("Expired"))
					{
						//evaluation period is over
						licInfo = new LicenseInfo(type, c.i);
					}
					else
					{
						licInfo = new LicenseInfo(type, c.h);
					}
					// The assignment goes through the LicenseInfo setter, so a value of zero or
					// less also switches the status to expired.
					licInfo.EvaluationDaysLeft = gcLicProvider.dw();
				}
			}
			else
			{
				//specifically throwing license exception 
				throw new LicenseException(type);
			}

			//Cache the license only for Top-level C1 types (because we don't
			// want to introduce caching in ALL C1 component validate methods).
			if (isTopLevel)
			{
				_gcLicenseInfo = licInfo;
			}

			return licInfo;
		}

		internal static void _doBreak() { }

		internal static void Nag(Type type, LicenseInfo li, bool designTime)
		{
			// Throws when no evaluation days remain, or at design time when the status reads
			// expired rather than valid.
			if (li.EvaluationDaysLeft <= 0 ||
				(designTime && li != null && !li.IsValid && li.IsExpired)
			)
			{
				//must notify user that license is invalid!
				throw new LicenseException(li.Type);
			}
		}
		#endregion

		#region -------------------- helper methods

		/// <summary>
		/// Validates a license requested from the given calling assembly with the given runtime key.
		/// </summary>
		internal static LicenseInfo Validate(Type type, object instance, Assembly callingAsm, string runtimeKey)
		{
			_doBreak();
			// Only a caller assembly carrying C1ProductInfoAttribute with a key starting "c1v01"
			// is validated; any other gets a status c.j result without the provider being called.
			if (!IsC1Assembly(callingAsm) || !runtimeKey.StartsWith("c1v01"))
			{
				//if called by derived control (from a different assembly), return exception info.
				return new LicenseInfo(type, c.j);
			}
			//else call from base control (i.e. same assembly)
			return Validate(type, instance);
		}

		internal static LicenseInfo newLicenseStatus(LicenseInfo licInfo, string licenseKey)
		{
			// Falls back to the cached top-level result only when no LicenseInfo was passed and a
			// key was.
			if (licInfo == null && licenseKey != null)
			{
				//return that cached instance
				licInfo = _gcLicenseInfo;
			}
			return licInfo;
		}

		#endregion

		#region -------------------- ShowAboutBox

		internal static void ShowAboutBox(object instance)
		{
			Type type;
			if (gcLicProvider.dv() == null &&
				LicenseManager.UsageMode == LicenseUsageMode.Designtime)
			{
				// For an instance from another assembly, the nearest base type from a C1 assembly
				// is found and that assembly's own ShowAboutBox(object) is invoked by reflection;
				// the null-conditional call skips this if the method is absent.
				if (System.Reflection.Assembly.GetExecutingAssembly() != instance.GetType().Assembly)
				{
					type = GetC1Type(instance);
					type.Assembly.GetType("C1.Util.Licensing.ProviderInfo").
						GetMethod("ShowAboutBox", BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeof(Object) }, null)?.
						Invoke(null, new Object[] { instance });
					return;
				}
				else if (gcLicProvider.dv() == null &&
							LicenseManager.UsageMode == LicenseUsageMode.Designtime)
				{
					// For an instance from this assembly, the license is requested first, with
					// exceptions disallowed, before du is called.
					gcLicProvider.GetLicense(LicenseManager.CurrentContext, instance.GetType(), instance, false);
				}
			}
			gcLicProvider.du(instance);
		}

		private static void ShowAboutBox(Type type, LicenseInfo licInfo)
		{
			{
				// Requires a public parameterless constructor; the instance is created only so it
				// can be passed to du.
				object instance = type.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
				gcLicProvider.du(instance);
			}
		}

		internal static void ShowAboutBox(Type type, LicenseInfo licInfo, bool designTime)
		{
			// Both licInfo and designTime are ignored.
			ShowAboutBox(type, null);
		}

		internal static Type GetC1Type(object instance)
		{
			// Walks from the runtime type up the base chain, stopping before object, and returns
			// the first type declared in a C1 assembly, or null; a user control derived from a C1
			// control yields the C1 base type.
			for (Type type = instance.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				if (IsC1Assembly(type.Assembly))
				{
					return type;
				}
			}
			return null;
		}

		private static bool IsC1Assembly(Assembly asm)
		{
			foreach (object attr in asm.GetCustomAttributes(false))
			{
				// Matches on the attribute's simple type name, so any attribute class named
				// C1ProductInfoAttribute qualifies, whatever its namespace.
				if (attr.GetType().Name == "C1ProductInfoAttribute")
				{
					//Found our C1 signature in the calling assembly
					return true;
				}
			}
			return false;
		}

		#endregion
	}

		internal class LicenseInfo : System.ComponentModel.License
		{
			internal const int EVAL_DURATION = 30;
			//---------------------------------------
			private int _explicitEvalDaysLeft = Int32.MinValue;
			/// <summary>
			/// Defaults to Int32.MaxValue, so unless it is set, the computed days left are 30 -
			/// 2147483647 = -2147483617.
			/// </summary>
			internal int evalDaysElapsed = Int32.MaxValue;

			//---------------------------------------
			public override void Dispose() { }

			public override string LicenseKey
			{
				get { return Key; }
			}

			internal string Key
			{
				get;
				set;
			}

			//CONSTRUCTOR
			internal LicenseInfo(Type type,
				c licenseStatus)
			{
				Type = type;
				LicenseStatus = licenseStatus;
			}
			internal c LicenseStatus
			{
				get;
				set;
			}
			internal Type Type
			{
				get;
				set;
			}
			internal int EvaluationDaysElapsed
			{
				// Reports -1 for status c.Unknown, which makes the computed days left 30 - (-1) =
				// 31.
				get { return LicenseStatus == c.Unknown ? -1 : evalDaysElapsed; }
			}
			internal bool ShouldNag
			{
				get;
				set;
			}
			internal bool IsValid
			{
				get { return LicenseStatus == c.h; }
			}
			internal bool IsExpired
			{
				get { return LicenseStatus == c.i; }
			}
			internal bool IsLocalHost
			{
				get;
				set;
			}
			internal int EvaluationDaysLeft
			{
				get
				{
					// Int32.MinValue marks a value not yet computed; the first read computes and
					// stores it, so later changes to evalDaysElapsed no longer affect it.
					if (_explicitEvalDaysLeft == Int32.MinValue)
					{
						_explicitEvalDaysLeft = LicenseInfo.EVAL_DURATION - EvaluationDaysElapsed;
					}
					return _explicitEvalDaysLeft;
				}
				set
				{
					_explicitEvalDaysLeft = value;
					// Any value of zero or less marks the license expired, and zero is stored as
					// -1. For example, setting 5 keeps the status, while setting 0 stores -1 and
					// makes IsExpired true.
					if (_explicitEvalDaysLeft <= 0)
					{
						if (_explicitEvalDaysLeft == 0)
						{
							_explicitEvalDaysLeft = -1;
						}
						LicenseStatus = c.i;
					}
				}
			}
		}


		[AttributeUsage(AttributeTargets.All, Inherited = false)]

		internal sealed class C1AboutNameAttribute : Attribute
		{
			private string _aboutName;

			public C1AboutNameAttribute(string aboutName)
			{
				_aboutName = aboutName;
			}
			public string AboutName
			{
				get { return _aboutName; }
			}
		}

		//***************************************************************************
		// C1ProductInfoAttribute
		//
		[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class,
		Inherited = false, AllowMultiple = true)]
		internal sealed class C1ProductInfoAttribute : Attribute
		{
			private string _productCode;
			private string _productGUID;

			public C1ProductInfoAttribute(string productCode, string productGUID)
			{
				_productCode = productCode;
				_productGUID = productGUID;
			}
			public string ProductCode
			{
				get { return _productCode; }
			}
			public string ProductGUID
			{
				get { return _productGUID; }
			}
		}
}
