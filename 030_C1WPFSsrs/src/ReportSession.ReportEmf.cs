namespace C1.WPF.Ssrs
{
    partial class ReportSession
    {
        internal abstract partial class ReportImage
        {
            /// <summary>
            /// The image output format sent as OutputFormat in the device info.
            /// </summary>
            protected readonly string format;

            internal ReportImage(string format)
            {
                this.format = format;
            }
        }

        /// <summary>EMF pages of the image renderer.</summary>
        internal class ReportEmf : ReportSession.ReportImage
        {
            internal ReportEmf()
                : base("EMF")
            {
            }
        }
    }
}
