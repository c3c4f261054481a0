/*
 * Decides once whether the code runs inside a design or test host and caches the answer in
 * _designCheck: 0 means not yet checked, 1 runtime and -1 design time. The first read of IsRuntime
 * or IsDesignTime runs CheckDesignTime. That check accepts the license manager's design-time mode
 * first; otherwise it tries the host-name, domain-manager and process-name probes in turn,
 * stopping at the first match and ignoring their exceptions. A design-time result also installs a
 * design-time license context.
 */
using System;
using System.Diagnostics;
using System.Reflection;

internal static class DesignModeDetector
{
    private static int _designCheck = 0;
    private static void CheckDesignTime()
    {
        if (_designCheck == 0)
        {
            if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
            {
                _designCheck = -1;
                return;
            }

            // Set to runtime before probing, so the probes run only once and a probe that throws
            // leaves the runtime answer.
            _designCheck = 1;
            bool isDT = false;
            isDT = IsDesignToolsHost();
            if (!isDT)
            {
                try
                {
                    isDT = CheckDomainManager();
                }
                catch { }
            }
            if (!isDT)
            {
                try
                {
                    isDT = CheckCurrentProcess();
                }
                catch { }
            }
            if (isDT)
            {
                _designCheck = -1;
                try
                {
                    System.ComponentModel.LicenseManager.CurrentContext = new System.ComponentModel.Design.DesigntimeLicenseContext();
                }
                catch { }
            }
        }
    }

    internal static bool IsDesignToolsHost()
    {
        bool isDT = false;
        // The entry assembly's full name if there is one, else the main module's file name; if
        // both are missing, matching is skipped and the result is false.
        var procName = Assembly.GetEntryAssembly()?.FullName ?? Process.GetCurrentProcess()?.MainModule?.ModuleName;
        if (!string.IsNullOrEmpty(procName))
        {
            isDT = MatchesProcessName(procName, "XDesProc", "b03f5f7f11d50a3a") ||
                MatchesProcessName(procName, "WpfSurface", "b03f5f7f11d50a3a") ||
                MatchesProcessName(procName, "DesignToolsServer", "31bf3856ad364e35") ||
                MatchesProcessName(procName, "testhost", "b03f5f7f11d50a3a") ||
                MatchesProcessName(procName, "UserControlTestContainer", "b03f5f7f11d50a3a") ||
                string.Equals(procName, "testhost.exe");
        }
        return isDT;
    }

    private static bool CheckDomainManager()
    {
        bool isDT = false;

        try
        {
            isDT = string.CompareOrdinal(AppDomain.CurrentDomain.DomainManager?.GetType().Name, "VsAppDomainManager") == 0;
        }
        catch { }

        return isDT;
    }

    private static bool CheckCurrentProcess()
    {
        bool isDT = false;

        try
        {
            isDT = System.Diagnostics.Process.GetCurrentProcess().ProcessName.IndexOf("devenv", StringComparison.OrdinalIgnoreCase) > -1;
        }
        catch { }

        return isDT;
    }

    internal static bool IsRuntime
    {
        get
        {
            CheckDesignTime();
            return _designCheck == 1;
        }
    }

    internal static bool IsDesignTime
    {
        get
        {
            CheckDesignTime();
            return _designCheck == -1;
        }
    }

    internal static bool MatchesProcessName(string procName, string prefix, string pktToken)
    {
        var isDT = false;
        try
        {
            // Case-insensitive prefix and suffix test on the name; a null name throws inside the
            // try and yields false.
            isDT = procName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && procName.EndsWith(pktToken, StringComparison.OrdinalIgnoreCase);
        }
        catch { }

        return isDT;
    }
}
