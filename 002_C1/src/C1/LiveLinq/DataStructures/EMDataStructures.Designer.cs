namespace C1.LiveLinq.DataStructures {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class EMDataStructures {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal EMDataStructures() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("C1.LiveLinq.DataStructures.EMDataStructures", typeof(EMDataStructures).Assembly);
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

        internal static string Strings_directionZeroNotPossible {
            get {
                return ResourceManager.GetString("Strings_directionZeroNotPossible", resourceCulture);
            }
        }

        internal static string Strings_keyAlreadyExistsInDictionary {
            get {
                return ResourceManager.GetString("Strings_keyAlreadyExistsInDictionary", resourceCulture);
            }
        }

        internal static string Strings_keyWasNotPresentInTheDictionary {
            get {
                return ResourceManager.GetString("Strings_keyWasNotPresentInTheDictionary", resourceCulture);
            }
        }
    }
}
