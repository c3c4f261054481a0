namespace C1.Data.Util
{
    /// <summary>
    /// Design-time detection; one logic with DesignTimeDetector (033), which decides it.
    /// </summary>
    internal static class DesignTime
    {
        internal static bool IsInDesignMode
        {
            get { return DesignTimeDetector.IsDesignTime; }
        }
    }
}
