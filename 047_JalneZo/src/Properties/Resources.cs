/*
 * Opens the embedded WAV resources sound01 to sound07 by building the manifest name
 * "JalneZo.Resources.<name>.wav". Each property read opens a new stream, which the caller then
 * owns.
 */
using System.IO;

namespace JalneZo.Properties
{
    /// <summary>
    /// 埋め込みリソース: サウンド機能の音(Resources/sound01.wav ～ sound07.wav)
    /// </summary>
    internal static class Resources
    {
        private static UnmanagedMemoryStream GetStream(string name)
        {
            // A name with no matching resource gives null, which the cast passes through. A stream
            // of any other type would throw InvalidCastException.
            return (UnmanagedMemoryStream)typeof(Resources).Assembly.GetManifestResourceStream("JalneZo.Resources." + name + ".wav");
        }

        internal static UnmanagedMemoryStream sound01 { get { return GetStream("sound01"); } }
        internal static UnmanagedMemoryStream sound02 { get { return GetStream("sound02"); } }
        internal static UnmanagedMemoryStream sound03 { get { return GetStream("sound03"); } }
        internal static UnmanagedMemoryStream sound04 { get { return GetStream("sound04"); } }
        internal static UnmanagedMemoryStream sound05 { get { return GetStream("sound05"); } }
        internal static UnmanagedMemoryStream sound06 { get { return GetStream("sound06"); } }
        internal static UnmanagedMemoryStream sound07 { get { return GetStream("sound07"); } }
    }
}
