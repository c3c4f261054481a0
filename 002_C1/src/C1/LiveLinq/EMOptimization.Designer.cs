namespace C1 {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class EMOptimization {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal EMOptimization() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("C1.EMOptimization", typeof(EMOptimization).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string BadRangeSource {
            get {
                return ResourceManager.GetString("BadRangeSource", resourceCulture);
            }
        }

        internal static string HintNotSupportedInLinqMode {
            get {
                return ResourceManager.GetString("HintNotSupportedInLinqMode", resourceCulture);
            }
        }

        internal static string IndexRequired {
            get {
                return ResourceManager.GetString("IndexRequired", resourceCulture);
            }
        }

        internal static string RangeNotSupported {
            get {
                return ResourceManager.GetString("RangeNotSupported", resourceCulture);
            }
        }

        internal static string StartsWithNotSupported {
            get {
                return ResourceManager.GetString("StartsWithNotSupported", resourceCulture);
            }
        }

        internal static string e {
            get {
                return ResourceManager.GetString("e", resourceCulture);
            }
        }
    }
}
