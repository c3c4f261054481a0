#pragma warning disable 1591
using System;
using System.IO;
using System.Reflection;

namespace C1.Util.Licensing
{
	/// <summary>
	/// The states a licence can be in.
	/// </summary>
	internal enum LicenseStatus
	{
		/// <summary>No licence was found.</summary>
		Invalid = 0,
		/// <summary>A licence was found but could not be verified.</summary>
		InvalidLicense,
		/// <summary>No licence key; the trial period runs.</summary>
		Expired,
		/// <summary>No licence key and the trial period is over.</summary>
		ProductExpired,
		/// <summary>A verified licence.</summary>
		ProductActivated,
	}

	/// <summary>
	/// A licence of a product.
	/// </summary>
	internal interface ILicense<out T> where T : ProductBase
	{
		LicenseStatus Status { get; }
		int RemainingDays();
		void GetStatus(out LicenseStatus status, out string message);
	}

	/// <summary>
	/// A product that is licensed. Its id is the GUID of its type.
	/// </summary>
	internal abstract class ProductBase
	{
		public Guid ProductId
		{
			get { return GetType().GUID; }
		}

		/// <summary>
		/// Whether a licence found in another assembly than the application's is accepted only
		/// after activation.
		/// </summary>
		public virtual bool RequiresActivation
		{
			get { return false; }
		}
	}

	/// <summary>
	/// The product of this library when no other is named.
	/// </summary>
	internal class DefaultProduct : ProductBase
	{
	}

	/// <summary>
	/// The product this library's licence check asks for.
	/// </summary>
	internal class DataServicesProduct : DefaultProduct
	{
	}

	/// <summary>
	/// A licence built from the data of a licence file, a saved key or an embedded resource.
	/// </summary>
	/// <remarks>
	/// The data of a key is checked by the vendor's licensing service, which is not part of this
	/// code; a key found here is never taken as verified, so the status with a key is
	/// <see cref="LicenseStatus.InvalidLicense"/>. Without a key only the trial period counts.
	/// </remarks>
	internal class LicenseBase<T> : ILicense<T> where T : ProductBase, new()
	{
		internal const int TrialDays = 30;

		private readonly string _nativeData;
		private readonly bool _runtime;
		private readonly DateTime _startDate;

		public LicenseBase(string nativeData, bool runtime, DateTime startDate)
		{
			_nativeData = nativeData;
			_runtime = runtime;
			_startDate = startDate;
		}

		public string NativeData
		{
			get { return _nativeData; }
		}

		public bool IsRuntime
		{
			get { return _runtime; }
		}

		/// <summary>
		/// The contact email of a licence comes from its verified key, which there never is here.
		/// </summary>
		public string ContactEmail
		{
			get { return null; }
		}

		public bool IsFullLicense
		{
			get { return Status == LicenseStatus.ProductActivated; }
		}

		public LicenseStatus Status
		{
			get
			{
				if (!string.IsNullOrEmpty(_nativeData))
					return LicenseStatus.InvalidLicense;
				if (_startDate == DateTime.MinValue)
					return LicenseStatus.Invalid;
				return RemainingDays() > 0 ? LicenseStatus.Expired : LicenseStatus.ProductExpired;
			}
		}

		public int RemainingDays()
		{
			if (_startDate == DateTime.MinValue)
				return 0;
			return Math.Max(0, TrialDays - (DateTime.Today - _startDate.Date).Days);
		}

		public void GetStatus(out LicenseStatus status, out string message)
		{
			status = Status;
			message = status.ToString();
		}
	}

	/// <summary>
	/// Finds the licence of a product.
	/// </summary>
	internal static class LicenseResolver
	{
		/// <summary>
		/// The comma-separated edition codes the licence must hold.
		/// </summary>
		public static string EditionCodes { get; set; }

		public static ILicense<DefaultProduct> ResolveRunTimeLicense(DefaultProduct product)
		{
			Type resolver = typeof(LicenseResolver2<>).MakeGenericType(product.GetType());
			return (ILicense<DefaultProduct>)resolver.GetProperty("RunTimeLicense").GetValue(null, null);
		}

		public static ILicense<DefaultProduct> GetDesignTimeLicense()
		{
			return LicenseResolver2<DefaultProduct>.DesignTimeLicense;
		}

		public static ILicense<DefaultProduct> CreateFallback(DefaultProduct product, bool runtime)
		{
			return new LicenseBase<DefaultProduct>(null, runtime, DateTime.MinValue);
		}
	}

	/// <summary>
	/// Writes a line for each licence lookup to a log file, when the log folder exists.
	/// </summary>
	internal static class LicenseLogger
	{
		public static string BasePath { get; set; }

		private static string LogFolder
		{
			get { return Path.Combine(BasePath ?? string.Empty, "Logs"); }
		}

		public static bool HasLogFolder()
		{
			return BasePath != null && Directory.Exists(LogFolder);
		}

		public static void WriteLog(ProductBase product)
		{
			Assembly entry = Assembly.GetEntryAssembly();
			string line = string.Format("{0:O}\t{1}\t{2}", DateTime.Now, product.ProductId,
				entry == null ? string.Empty : entry.GetName().Name);
			File.AppendAllText(Path.Combine(LogFolder, "license.log"), line + Environment.NewLine);
		}
	}
}
