// Stand-in for NAudio.WinForms' WaveIn (the package is not served for net48), holding only the members the program calls; it hands on to NAudio.WinMM's WaveInEvent.
namespace NAudio.Wave
{
    /// <summary>
    /// The wave-in device list.
    /// </summary>
    public static class WaveIn
    {
        public static int DeviceCount
        {
            get { return WaveInEvent.DeviceCount; }
        }

        public static WaveInCapabilities GetCapabilities(int devNumber)
        {
            return WaveInEvent.GetCapabilities(devNumber);
        }
    }
}
