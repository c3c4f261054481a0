/*
 * Decides at run time whether the library may be used, by mapping a resolved license to a small
 * state number that either passes or throws an UnauthorizedAccessException.
 * LicenseManager.Validate first asks TrustedKeyAttribute.IsCallerTrusted whether some caller on
 * the stack matches an assembly-level pattern; a match is cached and no license is read. Otherwise
 * it resolves the run-time license through LicenseResolver and caches the state in _state.
 * LicenseResolver2<T> is a per-product resolver that caches per thread. It looks for a saved key
 * in the ComponentModel license context, then in ".gclicx" manifest resources of loaded
 * assemblies, reads design-time key files from a machine folder and can write a key back into a
 * context.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using System.ComponentModel;
using System;
using C1.Util.Licensing;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Licenser関連に使用するマネージャークラスです。
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// Backing field for LicenseFeatures; stays null until the first read or assignment.
        /// </summary>
        internal static string licenseFeatures;
		static bool _showned;

		/// <summary>
		/// Gets or sets the comma-separated list of edition codes used for validation.
		/// </summary>
		internal static string LicenseFeatures
		{
			// The null-coalescing branch stores the built-in list on first read, so later reads
			// return the same string; assigning null makes the next read restore the built-in
			// list.
			get { return (licenseFeatures ?? (licenseFeatures += "SE,DS,S6,S8,BZ,AJ,AH,WU,XI,XA,XE")); }
			set { licenseFeatures = value; }
		}

		/// <summary>
		/// States: 0 no license object, 1 missing or invalid key, 2 product expired, 3 any other
		/// status, 4 activated or trusted caller, 5 trial still running. Validate returns normally
		/// for 4 and 5 and throws through _ShowMessage for every other state.
		/// </summary>
		internal static void Validate()
		{
			// Set only after a successful trusted-caller check, which then short-circuits every
			// later call.
			if (_validatedByAttribute)
				return;

			// daysLeft supplies the {0} placeholder of the trial message.
			int? daysLeft = null; // 残りのトライアル日数。
			int state = 0;
			if (_Is_DEMO())
			{
				ILicense<DefaultProduct> license = _ReadDesignLicense();
				LicenseStatus status = license.Status;
				if (status != LicenseStatus.ProductActivated && status == LicenseStatus.Expired)
				{
					var error = new LicenseErrorState();
					daysLeft = new Nullable<int>(license.RemainingDays());
					if (status == 0 || status == LicenseStatus.InvalidLicense)
						state = 1;
					else if (status == LicenseStatus.ProductExpired)
						state = 2;
					else
						state = 3;
					error.ErrorMessage = _GetString(status == 0 ? 0 : state - 1, daysLeft);
					_ShowMessage(error.ErrorMessage, error.Throw);
				}
			}
			// _state starts at int.MinValue, and only 4 is reused as a final result; any other
			// cached value is recomputed on the next call.
			if (_state != 4)
			{
				// The trust check inspects the current call stack, so its answer depends on who
				// calls Validate; it is cached only when true.
				if (TrustedKeyAttribute.IsCallerTrusted())
				{
					_validatedByAttribute = true;
					_state = state = 4;
				}
				else
				{
					// When this returns null, state stays 0 and _state is left unchanged.
					ILicense<DefaultProduct> l = _RuntimeRead();
					if (l != null)
					{
						LicenseStatus licKey = l.Status;
						// Activated maps to 4; Expired (a running trial) maps to 5 and records the
						// remaining days; zero or InvalidLicense maps to 1; ProductExpired maps to
						// 2; anything else maps to 3.
						if (licKey == LicenseStatus.ProductActivated)
							state = 4;
						else if (state < 4 && licKey == LicenseStatus.Expired)
						{
							state = 5;
							daysLeft = new Nullable<int>(l.RemainingDays());
						}
						else if (licKey == 0 || licKey == LicenseStatus.InvalidLicense)
							state = 1;
						else if (licKey == LicenseStatus.ProductExpired)
							state = 2;
						else
							state = 3;
						// Storing 4 here lets later calls skip the lookup entirely.
						_state = state;
					}
				}
			}
			else
				state = _state;
			// The message index is state - 1, so ProductExpired (state 2) selects index 1, and
			// state 0 gives -1, which _GetString resets to 0. The Throw delegate raises
			// UnauthorizedAccessException carrying that text.
			if (state < 4 || state > 5)
			{
				var trial = new LicenseTrialState();
				trial.ErrorMessage = _GetString(state - 1, daysLeft);
				_ShowMessage(trial.ErrorMessage, trial.Throw);
				return;
			}
			// A trial selects index 4, the message with the remaining-days placeholder, e.g.
			// daysLeft 12 fills in 12. _showned limits this to the first trial validation in the
			// process, and with no action _ShowMessage invokes nothing.
			if (state == 5 && !_showned)
			{
				_showned = true;
				string text = _GetString(state - 1, daysLeft);
				_ShowMessage(text);
			}
		}

		/// <summary>
		/// Negative indexes fall back to 0. Formatting happens only when the text contains {0}, and
		/// a null parameter formats as an empty string.
		/// </summary>
		static string _GetString(int state, int? parameter)
		{
			string[] texts = LicenseMessages;
			if (state < 0 || state > texts.Length)
				state = 0;
			string text = texts[state];
			if (text.IndexOf("{0}") > -1)
				text = string.Format(text, parameter);
			return text;		
		}

		/// <summary>
		/// Only the optional action runs, which for failure states is a Throw method; the text
		/// argument itself is not used here.
		/// </summary>
		static void _ShowMessage(string text, Action action = null)
		{
			if(action != null)
				action.Invoke();
		}

		/// <summary>
		/// Publishes the current LicenseFeatures to the resolver before resolving, so the lookup
		/// sees any value set earlier.
		/// </summary>
		static ILicense<DefaultProduct> _RuntimeRead()
		{
			LicenseResolver.EditionCodes = LicenseFeatures;
			return LicenseResolver.ResolveRunTimeLicense(_product);
		}

		static ILicense<DefaultProduct> _ReadDesignLicense()
		{
			LicenseResolver.EditionCodes = LicenseFeatures;
			ILicense<DefaultProduct> license = LicenseResolver.GetDesignTimeLicense();
			if (license != null)
			{
				LicenseStatus status;
				string message;
				license.GetStatus(out status, out message);
			}
			else
				license = LicenseResolver.CreateFallback(_product, false);
			return license;
		}

		static bool _Is_DEMO()
		{
            return false;
        }

		/// <summary>
		/// Indexed by state - 1: missing or invalid key, expired key, expired trial, valid license,
		/// and trial with a {0} remaining-days placeholder.
		/// </summary>
		internal static string[] LicenseMessages = new string[]
		{
			"VelteNor のライセンスキーが無効か見つかりません。",
			"VelteNor のライセンスキーの有効期間が終了しました新しいキーでアプリケーションをリビルドしてください。",
			"VelteNor のトライアル期間が終了しました。", // no-localize
			"VelteNor のライセンスは有効です。",	// no-localize
			"このアプリケーションは VelteNor のトライアル版を使用してビルドされています。トライアル期間はあと {0} 日です。",
		};

		/// <summary>
		/// Product instance handed to the run-time resolver.
		/// </summary>
		private static DefaultProduct _product = new DataServicesProduct();
		static bool _validatedByAttribute = false;
		/// <summary>
		/// int.MinValue marks "not evaluated yet"; see the note on 4 in Validate.
		/// </summary>
		static int _state = int.MinValue;

		/// <summary>
		/// Its Throw method is passed as the failure action, so ErrorMessage must be set before
		/// _ShowMessage runs.
		/// </summary>
		private sealed class LicenseErrorState
		{
			public string ErrorMessage;

			internal void Throw()
			{
				throw new UnauthorizedAccessException(ErrorMessage);
			}
		}

		/// <summary>
		/// Same shape as LicenseErrorState; used for failures reached through the run-time path.
		/// </summary>
		private sealed class LicenseTrialState
		{
			public string ErrorMessage;

			internal void Throw()
			{
				throw new UnauthorizedAccessException(ErrorMessage);
			}
		}
	} // End of LicenseManager Class
}

/// <summary>
/// Each closed type over T has its own cached fields. T must be constructible because fresh
/// instances are created to read ProductId and RequiresActivation.
/// </summary>
internal static class LicenseResolver2<T> where T : ProductBase, new()
{
	/// <summary>
	/// ThreadStatic means every thread resolves and caches its own license on first access, hence
	/// the lazy null checks below.
	/// </summary>
	[global::System.ThreadStatic]
	private static LicenseBase<T> _designerLicense;
	[global::System.ThreadStatic]
	private static LicenseBase<T> _licenseInfo;
	public static LicenseBase<T> DesignTimeLicense
	{
		get
		{
			if (LicenseResolver2<T>._designerLicense == null)
			{
				LicenseResolver2<T>._designerLicense = LicenseResolver2<T>.GetDesignTimeLicenseInfo(System.Activator.CreateInstance<T>());
			}
			return LicenseResolver2<T>._designerLicense;
		}
	}
	public static LicenseBase<T> RunTimeLicense
	{
		get
		{
			// Resolved once per thread and then served from cache, including the empty fallback
			// license.
			if (LicenseResolver2<T>._licenseInfo == null)
			{
				LicenseBase<T> licenseInfo = null;
				try
				{
					// Clears the current context and reads it back, so the lookup uses the context
					// LicenseManager supplies by default; the saved context is then put back.
					LicenseContext savedContext = System.ComponentModel.LicenseManager.CurrentContext;
					System.ComponentModel.LicenseManager.CurrentContext = null;
					licenseInfo = LicenseResolver2<T>.GetLicenseInfo(System.ComponentModel.LicenseManager.CurrentContext);
					System.ComponentModel.LicenseManager.CurrentContext = savedContext;
				}
				catch
				{
				}
				// Embedded resources are consulted when the context gave nothing or gave an
				// Invalid license. An existing Invalid license is replaced only by an embedded
				// full license.
				if (licenseInfo == null || licenseInfo.Status == LicenseStatus.Invalid)
				{
					LicenseBase<T> embeddedLicenseInfo = LicenseResolver2<T>.GetEmbeddedLicenseInfo(System.Activator.CreateInstance<T>());
					if (licenseInfo == null || (embeddedLicenseInfo != null && embeddedLicenseInfo.IsFullLicense))
					{
						licenseInfo = embeddedLicenseInfo;
					}
				}
				if (licenseInfo == null)
				{
					// Guarantees a non-null result: no data, run-time flag set, minimum start
					// date.
					licenseInfo = new LicenseBase<T>(null, true, System.DateTime.MinValue);
				}
				try
				{
					// The log folder defaults to the license folder. Logging errors are swallowed,
					// so they never change the returned license.
					if (LicenseLogger.BasePath == null)
					{
						LicenseLogger.BasePath = LicenseResolver2<T>.GetLicenseFolder();
					}
					if (LicenseLogger.HasLogFolder())
					{
						LicenseLogger.WriteLog(System.Activator.CreateInstance<T>());
					}
				}
				catch
				{
				}
				LicenseResolver2<T>._licenseInfo = licenseInfo;
			}
			return LicenseResolver2<T>._licenseInfo;
		}
	}
	/// <summary>
	/// Uses the shared application-data folder, or the per-user local one when the platform is
	/// Unix, MacOSX or 128, and appends a fixed subfolder name.
	/// </summary>
	internal static string GetLicenseFolder()
	{
		bool flag = true;
		int num = (int)System.Environment.OSVersion.Platform;
		int num2 = num;
		if (num2 == (int)System.PlatformID.Unix || num2 == (int)System.PlatformID.MacOSX || num2 == 128)
		{
			flag = false;
		}
		return System.IO.Path.Combine(System.Environment.GetFolderPath(flag ? System.Environment.SpecialFolder.CommonApplicationData : System.Environment.SpecialFolder.LocalApplicationData), "GrapeCity");
	}
	/// <summary>
	/// Reads two optional, trimmed text files under folder/productId: ".license" holds the key and
	/// ".data" holds the encoded trial start. A missing file leaves its value null, and the result
	/// is built as a design-time (non run-time) license.
	/// </summary>
	private static LicenseBase<T> GetDesignTimeLicenseInfo(T instance)
	{
		string text = null;
		string text2 = null;
		string path = LicenseResolver2<T>.GetLicenseFolder();
		string path2 = System.IO.Path.Combine(path, instance.ProductId.ToString(), ".license");
		if (System.IO.File.Exists(path2))
		{
			text = System.IO.File.ReadAllText(path2);
			if (!string.IsNullOrEmpty(text))
			{
				text = text.Trim();
			}
		}
		string path3 = System.IO.Path.Combine(path, instance.ProductId.ToString(), ".data");
		if (System.IO.File.Exists(path3))
		{
			text2 = System.IO.File.ReadAllText(path3);
			if (!string.IsNullOrEmpty(text2))
			{
				text2 = text2.Trim();
			}
		}
		System.DateTime trialStartDate = LicenseResolver2<T>.GetTrialStartDate(instance.ProductId, text2);
		return new LicenseBase<T>(text, false, trialStartDate);
	}
	/// <summary>
	/// Both GUIDs give 16 bytes, taken as 8 pairs. For pair i, if the XOR at 2i equals the XOR at
	/// 2i+1, that value becomes byte i of a 64-bit number; otherwise byte i is 0xFF. For example,
	/// XORs 0x1A and 0x1A give byte 0x1A. The number goes to DateTime.FromBinary, and any parse
	/// failure yields MinValue.
	/// </summary>
	private static System.DateTime GetTrialStartDate(System.Guid guid, string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return System.DateTime.MinValue;
		}
		System.DateTime minValue = System.DateTime.MinValue;
		try
		{
			byte[] array = guid.ToByteArray();
			byte[] array2 = System.Guid.Parse(value).ToByteArray();
			long num = 0L;
			for (int i = 0; i < 8; i++)
			{
				long num2 = 255L;
				if ((array[i * 2] ^ array2[i * 2]) == (array[i * 2 + 1] ^ array2[i * 2 + 1]))
				{
					num2 = (byte)(array[i * 2] ^ array2[i * 2]);
				}
				num |= (num2 & 255L) << 8 * i;
			}
			minValue = System.DateTime.FromBinary(num);
		}
		catch
		{
		}
		return minValue;
	}
	/// <summary>
	/// Write-only; assigning a context saves the design-time key into it.
	/// </summary>
	public static LicenseContext WriteLicenseContextProp
	{
		set
		{
			LicenseResolver2<T>.SaveLicenseKey(value);
		}
	}
	/// <summary>
	/// Saves "date;nativeData", where the date is today, or MinValue for an Invalid license,
	/// serialized with ToBinary in invariant culture. Reading back needs exactly three ';' parts,
	/// so the native data must itself contain exactly one ';'. Nothing is saved when there is no
	/// native data.
	/// </summary>
	public static void SaveLicenseKey(LicenseContext context)
	{
		LicenseBase<T> designTimeLicense = LicenseResolver2<T>.DesignTimeLicense;
		string nativeData = designTimeLicense?.NativeData;
		if (string.IsNullOrEmpty(nativeData))
		{
			return;
		}
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		System.DateTime date = (designTimeLicense.Status == LicenseStatus.Invalid) ? System.DateTime.MinValue : System.DateTime.Today;
		list.Add(date.ToBinary().ToString(System.Globalization.CultureInfo.InvariantCulture));
		list.Add(nativeData);
		string value = string.Join(";", list);
		context.SetSavedLicenseKey(new LicenseResolver2<T>.LicensedTypeDelegate(), value);
	}
	/// <summary>
	/// Tries the key without an assembly first, then each loaded assembly. The flag is set when the
	/// key comes from an assembly whose public key token differs from the entry assembly's.
	/// </summary>
	private static LicenseBase<T> GetLicenseInfo(LicenseContext context)
	{
		bool flag = false;
		LicenseResolver2<T>.LicensedTypeDelegate typeDelegator = new LicenseResolver2<T>.LicensedTypeDelegate();
		string savedLicenseKey = context.GetSavedLicenseKey(typeDelegator, null);
		if (string.IsNullOrEmpty(savedLicenseKey))
		{
			System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
			System.Reflection.Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
			for (int i = 0; i < assemblies.Length; i++)
			{
				System.Reflection.Assembly assembly = assemblies[i];
				savedLicenseKey = context.GetSavedLicenseKey(typeDelegator, assembly);
				if (!string.IsNullOrEmpty(savedLicenseKey))
				{
					// A key from an assembly with the entry assembly's token is accepted like a
					// direct key.
					if (LicenseResolver2<T>.IsSameKeyToken(assembly, entryAssembly))
					{
						break;
					}
					flag = true;
					break;
				}
			}
		}
		if (string.IsNullOrEmpty(savedLicenseKey))
		{
			return null;
		}
		string[] array = savedLicenseKey.Split(new char[]
		{
			';'
		});
		// Expected form is date;part;part, and parts two and three are rejoined as the native
		// data.
		if (array.Length != 3)
		{
			return null;
		}
		System.DateTime startDate = System.DateTime.FromBinary(long.Parse(array[0], System.Globalization.CultureInfo.InvariantCulture));
		LicenseBase<T> licenseInfo = new LicenseBase<T>(array[1] + ";" + array[2], true, startDate);
		// A key from a differently signed assembly is kept for products that don't require
		// activation only if the contact email contains the marker text.
		if (flag)
		{
			if (!System.Activator.CreateInstance<T>().RequiresActivation)
			{
				string contactEmail = licenseInfo.ContactEmail;
				if (string.IsNullOrEmpty(contactEmail) || !contactEmail.Contains("[plugin-lic]"))
				{
					return null;
				}
			}
			return licenseInfo;
		}
		return licenseInfo;
	}
	/// <summary>
	/// Search order: a resource in the entry assembly issued to itself; then a resource in any
	/// loaded assembly issued for the entry assembly; then any resource issued to its own assembly.
	/// That last one is kept only for activation products or with the marker email. Without an
	/// entry assembly, the third search result is returned unconditionally.
	/// </summary>
	private static LicenseBase<T> GetEmbeddedLicenseInfo(T instance)
	{
		System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
		if (entryAssembly != null)
		{
			LicenseBase<T> licenseInfo = LicenseResolver2<T>.GetLicenseInfo(instance, entryAssembly, null);
			if (licenseInfo != null)
			{
				return licenseInfo;
			}
			licenseInfo = LicenseResolver2<T>.FindLicenseInfo(instance, entryAssembly);
			if (licenseInfo != null)
			{
				return licenseInfo;
			}
			licenseInfo = LicenseResolver2<T>.FindLicenseInfo(instance, null);
			if (licenseInfo != null)
			{
				if (instance.RequiresActivation)
				{
					return licenseInfo;
				}
				string contactEmail = licenseInfo.ContactEmail;
				if (!string.IsNullOrEmpty(contactEmail) && contactEmail.Contains("[plugin-lic]"))
				{
					return licenseInfo;
				}
			}
			return null;
		}
		return LicenseResolver2<T>.FindLicenseInfo(instance, null);
	}
	/// <summary>
	/// Returns the first match in AppDomain load order, or null.
	/// </summary>
	private static LicenseBase<T> FindLicenseInfo(T instance, System.Reflection.Assembly target)
	{
		System.Reflection.Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
		for (int i = 0; i < assemblies.Length; i++)
		{
			System.Reflection.Assembly assembly = assemblies[i];
			LicenseBase<T> licenseInfo = LicenseResolver2<T>.GetLicenseInfo(instance, assembly, target);
			if (licenseInfo != null)
			{
				return licenseInfo;
			}
		}
		return null;
	}
	private static LicenseBase<T> GetLicenseInfo(T instance, System.Reflection.Assembly assembly, System.Reflection.Assembly target)
	{
		LicenseBase<T> licenseInfo = null;
		// Dynamic assemblies are skipped.
		if (assembly.IsDynamic)
		{
			return licenseInfo;
		}
		string[] manifestResourceNames = assembly.GetManifestResourceNames();
		for (int i = 0; i < manifestResourceNames.Length; i++)
		{
			string text = manifestResourceNames[i];
			// Only ".gclicx" resources are considered, case-insensitively; a failing resource is
			// ignored and the scan moves on.
			if (text.EndsWith(".gclicx", System.StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					System.IO.Stream srcStream = assembly.GetManifestResourceStream(text);
					licenseInfo = LicenseResolver2<T>.GetLicenseInfo(instance, assembly, target, srcStream);
				}
				catch
				{
				}
				if (licenseInfo != null)
				{
					break;
				}
			}
		}
		return licenseInfo;
	}
	/// <summary>
	/// Reads every line and takes the first one that starts with the ProductId string, ignoring
	/// case.
	/// </summary>
	private static LicenseBase<T> GetLicenseInfo(T instance, System.Reflection.Assembly assembly, System.Reflection.Assembly target, System.IO.Stream srcStream)
	{
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		using (System.IO.StreamReader streamReader = new System.IO.StreamReader(srcStream))
		{
			while (!streamReader.EndOfStream)
			{
				list.Add(streamReader.ReadLine());
			}
		}
		string text = instance.ProductId.ToString();
		string text2 = null;
		foreach (string text3 in list)
		{
			if (!string.IsNullOrEmpty(text3) && text3.StartsWith(text, System.StringComparison.OrdinalIgnoreCase))
			{
				text2 = text3;
				break;
			}
		}
		if (!string.IsNullOrEmpty(text2))
		{
			return LicenseResolver2<T>.GetLicenseInfo(assembly, target, text2);
		}
		return null;
	}
	/// <summary>
	/// A line has five ';' parts: product id, binary start date, a Base64 UTF-8 message naming the
	/// licensed assembly, and two native-data parts. Malformed numbers or Base64 throw here and are
	/// swallowed by the resource-scanning caller.
	/// </summary>
	private static LicenseBase<T> GetLicenseInfo(System.Reflection.Assembly assembly, System.Reflection.Assembly target, string value)
	{
		string[] array = value.Split(new char[]
		{
			';'
		});
		if (array.Length != 5)
		{
			return null;
		}
		System.DateTime startDate = System.DateTime.FromBinary(long.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture));
		string userMessage = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(array[2]));
		string nativeData = array[3] + ";" + array[4];
		// Tries the message against target plus this assembly first. If that fails, it accepts a
		// message naming only the resource assembly when the resource and target share a public
		// key token.
		if (LicenseResolver2<T>.ValidateProviderKeyTokens(assembly, target, userMessage))
		{
			return new LicenseBase<T>(nativeData, true, startDate);
		}
		if (target != null && LicenseResolver2<T>.ValidateProviderKeyTokens(assembly, null, userMessage) && LicenseResolver2<T>.IsSameKeyToken(assembly, target))
		{
			return new LicenseBase<T>(nativeData, true, startDate);
		}
		return null;
	}
	/// <summary>
	/// With a target, the message must begin with "targetToken." or "targetName.", which is
	/// stripped. The rest must equal the assembly's key token or a file or module name. For
	/// example, "ABCD1234.App" with target token ABCD1234 leaves "App".
	/// </summary>
	private static bool ValidateProviderKeyTokens(System.Reflection.Assembly assembly, System.Reflection.Assembly target, string userMessage)
	{
		if (target != null)
		{
			bool flag = false;
			string text = LicenseResolver2<T>.GetKeyToken(target);
			if (!string.IsNullOrEmpty(text))
			{
				flag = LicenseResolver2<T>.RemoveStart(ref userMessage, text);
			}
			if (!flag)
			{
				string name = target.GetName().Name;
				if (!string.IsNullOrEmpty(name))
				{
					flag = LicenseResolver2<T>.RemoveStart(ref userMessage, name);
				}
			}
			if (!flag)
			{
				return false;
			}
		}
		string keyToken = LicenseResolver2<T>.GetKeyToken(assembly);
		if (!string.IsNullOrEmpty(keyToken) && userMessage.Equals(keyToken, System.StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}
		return LicenseResolver2<T>.HasPublicKeyToken(assembly, userMessage);
	}
	/// <summary>
	/// When the entry assembly has no Location, its name is compared with the executable name from
	/// the command line. Then each loaded module name is compared, using ScopeName for names in
	/// angle brackets.
	/// </summary>
	private static bool HasPublicKeyToken(System.Reflection.Assembly assembly, string name)
	{
		name = LicenseResolver2<T>.TrimExtension(name);
		if (string.IsNullOrEmpty(assembly.Location) && assembly == System.Reflection.Assembly.GetEntryAssembly())
		{
			string[] commandLineArgs = System.Environment.GetCommandLineArgs();
			if (commandLineArgs != null && commandLineArgs.Length != 0)
			{
				string name2 = LicenseResolver2<T>.TrimExtension(new System.IO.FileInfo(commandLineArgs[0]).Name);
				if (string.Compare(name2, name, System.StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
		}
		System.Reflection.Module[] loadedModules = assembly.GetLoadedModules();
		for (int i = 0; i < loadedModules.Length; i++)
		{
			System.Reflection.Module module = loadedModules[i];
			string text = LicenseResolver2<T>.TrimExtension(module.Name);
			if (text.StartsWith("<") && text.EndsWith(">"))
			{
				text = LicenseResolver2<T>.TrimExtension(module.ScopeName);
			}
			if (string.Compare(text, name, System.StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns the token as hex with dashes removed, e.g. bytes 0xB7, 0x7A give "B77A", or an empty
	/// string when unsigned or on error.
	/// </summary>
	private static string GetKeyToken(System.Reflection.Assembly assembly)
	{
		try
		{
			byte[] publicKeyToken = assembly.GetName().GetPublicKeyToken();
			if (publicKeyToken != null && publicKeyToken.Length != 0)
			{
				return System.BitConverter.ToString(publicKeyToken).Replace("-", string.Empty);
			}
		}
		catch
		{
		}
		return string.Empty;
	}
	/// <summary>
	/// An unsigned first assembly never matches, even when the other one is also unsigned.
	/// </summary>
	private static bool IsSameKeyToken(System.Reflection.Assembly assembly, System.Reflection.Assembly target)
	{
		string keyToken = LicenseResolver2<T>.GetKeyToken(assembly);
		if (!string.IsNullOrEmpty(keyToken))
		{
			string keyToken2 = LicenseResolver2<T>.GetKeyToken(target);
			if (string.Compare(keyToken, keyToken2, System.StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Strips "start." case-insensitively; an empty start counts as a match and leaves source
	/// unchanged.
	/// </summary>
	private static bool RemoveStart(ref string source, string start)
	{
		if (string.IsNullOrEmpty(start))
		{
			return true;
		}
		string value = start + ".";
		if (source.StartsWith(value, System.StringComparison.OrdinalIgnoreCase))
		{
			source = source.Substring(value.Length);
			return true;
		}
		return false;
	}
	/// <summary>
	/// Removes only a trailing ".exe" or ".dll", in any case.
	/// </summary>
	private static string TrimExtension(string value)
	{
		if (value.EndsWith(".exe", System.StringComparison.OrdinalIgnoreCase) || value.EndsWith(".dll", System.StringComparison.OrdinalIgnoreCase))
		{
			value = value.Substring(0, value.Length - 4);
		}
		return value;
	}
	/// <summary>
	/// A TypeDelegator over T that reports ProductId as its assembly-qualified name, so license
	/// contexts store and find keys by product id.
	/// </summary>
	private class LicensedTypeDelegate : System.Reflection.TypeDelegator
	{
		public override string AssemblyQualifiedName
		{
			get
			{
				return System.Activator.CreateInstance<T>().ProductId.ToString();
			}
		}
		public LicensedTypeDelegate() : base(typeof(T))
		{
		}
	}
}

[global::System.AttributeUsage(global::System.AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
internal sealed class LicenseMarkerAttribute : global::System.Attribute
{
	// Empty.
}

/// <summary>
/// Each string is a pattern of ';'-separated fragments that must appear in a caller's assembly full
/// name.
/// </summary>
[global::System.AttributeUsage(global::System.AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
internal sealed class TrustedKeyAttribute : global::System.Attribute
{
	private string[] _pkgctx;
	public TrustedKeyAttribute(params string[] pkgctx)
	{
		Packages = pkgctx;
	}

	private string[] Packages
	{
		get { return _pkgctx; }
		set { _pkgctx = value; }
	}

	/// <summary>
	/// Returns the full name of the assembly declaring the frame's method, or null when any part is
	/// missing or reflection fails.
	/// </summary>
	static string GetAssemblyNameFromStackFrame(StackFrame callerStackFrame)
	{
		string asmname = null;
		try
		{
			MethodBase mtdbase = callerStackFrame.GetMethod();
			if(mtdbase != null)
			{
				Type mtdType = mtdbase.ReflectedType;
				if(mtdType != null)
				{
					Assembly mtdAssembly = mtdType.Assembly;
					if(mtdAssembly != null)
						asmname = mtdAssembly.FullName;
				}
			}
		}
		catch
		{
			asmname = null;
		}
		return asmname;
	}

	/// <summary>
	/// Returns true when some stack frame comes from another assembly, signed differently from this
	/// one, whose full name contains every fragment of one pattern in order.
	/// </summary>
	internal static bool IsCallerTrusted()
	{
		TrustedKeyAttribute[] pkgAttrib = null;
		try
		{
			pkgAttrib = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(TrustedKeyAttribute), false) as TrustedKeyAttribute[];
		}
		catch
		{
			pkgAttrib = null;
		}
		if(pkgAttrib != null && pkgAttrib.Length > 0)
		{
			List<string> tmp = new List<string>();
			foreach(TrustedKeyAttribute pg in pkgAttrib)
			{
				string[] pkgctx = pg.Packages;
				if(pkgctx != null && pkgctx.Length > 0)
					tmp.AddRange(pkgctx);
			}
			if(tmp != null && tmp.Count > 0)
			{
				Assembly thisinst = Assembly.GetExecutingAssembly();
				string thisinstName = thisinst.FullName;
				// This assembly's full name must contain a PublicKeyToken part past index 0;
				// otherwise the check returns false.
				int thisinstPubkeyIdx = thisinstName.LastIndexOf("PublicKeyToken=", StringComparison.OrdinalIgnoreCase);
				if (thisinstPubkeyIdx > 0)
				{
					string thisinstPubkey = thisinstName.Substring(thisinstPubkeyIdx);
					var stacktrace = new StackTrace().GetFrames();
					if(stacktrace != null && stacktrace.Length > 0)
					{
						foreach (var sf in stacktrace)
						{
							string asmname = GetAssemblyNameFromStackFrame(sf);
							// Frames from this assembly or with unknown assemblies are skipped.
							if (asmname == thisinstName || asmname == null)
								continue;
							int anPubkeyIdx = asmname.LastIndexOf("PublicKeyToken=", StringComparison.OrdinalIgnoreCase);
							string anPubkey = asmname.Substring(anPubkeyIdx);
							// Callers signed with this assembly's own token are skipped, so only
							// differently signed callers can match.
							if (anPubkey == thisinstPubkey)
								continue;
							foreach(string pkg in tmp)
							{
								string[] pkgParts = pkg.Split(';');
								if(pkgParts != null && pkgParts.Length > 0)
								{
									int idx = 0;
									// idx moves past each found fragment, so later fragments must
									// follow earlier ones; a miss leaves idx at -1.
									foreach(string p in pkgParts)
									{
										idx = asmname.IndexOf(p, idx, StringComparison.OrdinalIgnoreCase);
										if(idx < 0)
											break;
										idx += p.Length;
									}
									// The first pattern that is fully matched makes the caller
									// trusted.
									if(idx >= 0)
										return true;
								}
							} // foreach (string pkg in tmp)
						} // foreach (var sf in stacktrace)
					}
				}	
			}
		}
		return false;
	}
}
