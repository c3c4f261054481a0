namespace C1 {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class EMCommon {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal EMCommon() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("C1.EMCommon", typeof(EMCommon).Assembly);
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

        internal static string @as {
            get {
                return ResourceManager.GetString("as", resourceCulture);
            }
        }

        internal static string AnonymousEqualitySupplyEquatable {
            get {
                return ResourceManager.GetString("AnonymousEqualitySupplyEquatable", resourceCulture);
            }
        }

        internal static string CannotCreateNewItem {
            get {
                return ResourceManager.GetString("CannotCreateNewItem", resourceCulture);
            }
        }

        internal static string CannotEvaluateTransformationFunction {
            get {
                return ResourceManager.GetString("CannotEvaluateTransformationFunction", resourceCulture);
            }
        }

        internal static string CannotListenToDataRowWithoutTable {
            get {
                return ResourceManager.GetString("CannotListenToDataRowWithoutTable", resourceCulture);
            }
        }

        internal static string CannotReplaceWhatIsNotContained {
            get {
                return ResourceManager.GetString("CannotReplaceWhatIsNotContained", resourceCulture);
            }
        }

        internal static string EMAdaptersCollectionsCommon_Ex_CannotInsertItemAlreadyPresentInOtherCollection {
            get {
                return ResourceManager.GetString("EMAdaptersCollectionsCommon_Ex_CannotInsertItemAlreadyPresentInOtherCollection", resourceCulture);
            }
        }

        internal static string EMAdaptersCollectionsCommon_Ex_SourceItemsCannotBeNull_Msg {
            get {
                return ResourceManager.GetString("EMAdaptersCollectionsCommon_Ex_SourceItemsCannotBeNull_Msg", resourceCulture);
            }
        }

        internal static string ERR_CreateEmptyItemNotAvailable {
            get {
                return ResourceManager.GetString("ERR_CreateEmptyItemNotAvailable", resourceCulture);
            }
        }

        internal static string ErrorMessage01 {
            get {
                return ResourceManager.GetString("ErrorMessage01", resourceCulture);
            }
        }

        internal static string InternalError {
            get {
                return ResourceManager.GetString("InternalError", resourceCulture);
            }
        }

        internal static string ItemFormatMessage {
            get {
                return ResourceManager.GetString("ItemFormatMessage", resourceCulture);
            }
        }

        internal static string KeyNotFound {
            get {
                return ResourceManager.GetString("KeyNotFound", resourceCulture);
            }
        }

        internal static string LIW_BadlyAllocatedMemory {
            get {
                return ResourceManager.GetString("LIW_BadlyAllocatedMemory", resourceCulture);
            }
        }

        internal static string NewItemNotSupported {
            get {
                return ResourceManager.GetString("NewItemNotSupported", resourceCulture);
            }
        }

        internal static string NotCreateableFunctionNoInitializer {
            get {
                return ResourceManager.GetString("NotCreateableFunctionNoInitializer", resourceCulture);
            }
        }

        internal static string PropertyCanNotBeChanged {
            get {
                return ResourceManager.GetString("PropertyCanNotBeChanged", resourceCulture);
            }
        }

        internal static string RowNotFound {
            get {
                return ResourceManager.GetString("RowNotFound", resourceCulture);
            }
        }

        internal static string SourceSequenceWasModifiedWithoutFiringChangeEvent {
            get {
                return ResourceManager.GetString("SourceSequenceWasModifiedWithoutFiringChangeEvent", resourceCulture);
            }
        }

        internal static string ViewInitializationFailure {
            get {
                return ResourceManager.GetString("ViewInitializationFailure", resourceCulture);
            }
        }

        internal static string aa {
            get {
                return ResourceManager.GetString("aa", resourceCulture);
            }
        }

        internal static string ab {
            get {
                return ResourceManager.GetString("ab", resourceCulture);
            }
        }

        internal static string ac {
            get {
                return ResourceManager.GetString("ac", resourceCulture);
            }
        }

        internal static string al {
            get {
                return ResourceManager.GetString("al", resourceCulture);
            }
        }

        internal static string s {
            get {
                return ResourceManager.GetString("s", resourceCulture);
            }
        }

        internal static string z {
            get {
                return ResourceManager.GetString("z", resourceCulture);
            }
        }
    }
}
