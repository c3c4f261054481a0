/*
 * Works out whether code runs at design time, and caches the answer in a static three-state field
 * that both IsDesignTime and IsLicensed read after EnsureState. The designer usage mode is checked
 * first. Otherwise the entry assembly or process module name is tested, then the process name,
 * then the app domain manager type. The first match switches the state to design time and installs
 * a design-time license context.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Reflection;

/// <summary>
/// Detects whether the code runs at design time, inside a designer or a test host.
/// </summary>
internal static class DesignTimeDetector
{
	// 0: not determined yet, 1: run time, -1: design time
	private static int _state;

	private static void EnsureState()
	{
		if (_state != 0)
			return;

		if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
		{
			_state = -1;
			return;
		}

		// Run time is stored before the host probes, so a probe that throws leaves the run-time
		// answer in place.
		_state = 1;
		bool designHost = IsDesignHost();
		if (!designHost)
		{
			try
			{
				designHost = IsDevenvProcess();
			}
			catch
			{
			}
		}
		if (!designHost)
		{
			try
			{
				designHost = IsVisualStudioDomain();
			}
			catch
			{
			}
		}
		if (designHost)
		{
			_state = -1;
			try
			{
				// If the license context cannot be replaced, the failure is ignored and the
				// design-time state stays set.
				LicenseManager.CurrentContext = new DesigntimeLicenseContext();
			}
			catch
			{
			}
		}
	}

	internal static bool IsDesignHost()
	{
		bool result = false;
		string name = Assembly.GetEntryAssembly()?.FullName;
		if (name == null)
			name = Process.GetCurrentProcess()?.MainModule?.ModuleName;

		if (!string.IsNullOrEmpty(name))
		{
			result = MatchesHostName(name, "XDesProc", "b03f5f7f11d50a3a")
				|| MatchesHostName(name, "WpfSurface", "b03f5f7f11d50a3a")
				|| MatchesHostName(name, "DesignToolsServer", "31bf3856ad364e35")
				|| MatchesHostName(name, "testhost", "b03f5f7f11d50a3a")
				|| MatchesHostName(name, "UserControlTestContainer", "b03f5f7f11d50a3a")
				|| "testhost.exe".Equals(name);
		}
		return result;
	}

	private static bool IsVisualStudioDomain()
	{
		bool result = false;
		try
		{
			result = string.CompareOrdinal(AppDomain.CurrentDomain.DomainManager?.GetType().Name, "VsAppDomainManager") == 0;
		}
		catch
		{
		}
		return result;
	}

	private static bool IsDevenvProcess()
	{
		bool result = false;
		try
		{
			result = Process.GetCurrentProcess().ProcessName.IndexOf("devenv", StringComparison.OrdinalIgnoreCase) > -1;
		}
		catch
		{
		}
		return result;
	}

	internal static bool IsLicensed
	{
		get
		{
			EnsureState();
			return _state == 1;
		}
	}

	internal static bool IsDesignTime
	{
		get
		{
			EnsureState();
			return _state == -1;
		}
	}

	internal static bool MatchesHostName(string name, string prefix, string suffix)
	{
		bool result = false;
		try
		{
			// Both ends are matched case-insensitively; for example, "testhost, ...,
			// b03f5f7f11d50a3a" passes the testhost check.
			result = name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase);
		}
		catch
		{
		}
		return result;
	}
}
