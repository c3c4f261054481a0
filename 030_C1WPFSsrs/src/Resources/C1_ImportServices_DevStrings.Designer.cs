namespace C1.Silverlight.ImportServices.Resources
{
    /// <summary>
    /// Strongly typed access to the RPL reader's messages in C1_ImportServices_DevStrings.resx.
    /// </summary>
    internal class C1_ImportServices_DevStrings
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager(
                        "C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings",
                        typeof(C1_ImportServices_DevStrings).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Looks up a localized string similar to RPL version {0} is not supported.
        /// </summary>
        internal static string Import_Rpl_NotSupportedVersion
        {
            get { return ResourceManager.GetString("Import_Rpl_NotSupportedVersion", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The child record does not exist.
        /// </summary>
        internal static string Import_Rpl_NotExistChild
        {
            get { return ResourceManager.GetString("Import_Rpl_NotExistChild", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Wrong size value: '{0}'.
        /// </summary>
        internal static string Import_Rpl_WrongSize
        {
            get { return ResourceManager.GetString("Import_Rpl_WrongSize", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Unknown record type 0x{0:X2}.
        /// </summary>
        internal static string Import_Rpl_UnknownRec
        {
            get { return ResourceManager.GetString("Import_Rpl_UnknownRec", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Unknown record type 0x{0:X2}; expected {1}.
        /// </summary>
        internal static string Import_Rpl_UnknownRecord
        {
            get { return ResourceManager.GetString("Import_Rpl_UnknownRecord", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The stream is not an RPL stream: the signature '{0}' is missing.
        /// </summary>
        internal static string Import_Rpl_NotValidRpl
        {
            get { return ResourceManager.GetString("Import_Rpl_NotValidRpl", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The RPL stream has no file marker.
        /// </summary>
        internal static string Import_Rpl_NotValidRplFile
        {
            get { return ResourceManager.GetString("Import_Rpl_NotValidRplFile", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The RPL stream has no version marker.
        /// </summary>
        internal static string Import_Rpl_NotValidRplVersion
        {
            get { return ResourceManager.GetString("Import_Rpl_NotValidRplVersion", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to {0}: record 0x{1:X2} does not hold a value of the expected type.
        /// </summary>
        internal static string Import_Rpl_NotValue
        {
            get { return ResourceManager.GetString("Import_Rpl_NotValue", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Unexpected record in {0}.
        /// </summary>
        internal static string Import_Rpl_UnexpectedRec
        {
            get { return ResourceManager.GetString("Import_Rpl_UnexpectedRec", Culture); }
        }
    }
}
