namespace C1.LiveLinq.Indexing {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class EMIndexing {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal EMIndexing() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager Resources {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("C1.LiveLinq.Indexing.EMIndexing", typeof(EMIndexing).Assembly);
                    resourceMan = temp;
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

        internal static string AlgorithmOrderingNotSupported {
            get {
                return Resources.GetString("Algorithm_OrderingNotSupported", resourceCulture);
            }
        }

        internal static string BindingListDoesNotSupportChangeNotification {
            get {
                return Resources.GetString("BindingList_DoesnotSupportChangeNotification", resourceCulture);
            }
        }

        internal static string ForeignSubindex {
            get {
                return Resources.GetString("ForeignSubindex", resourceCulture);
            }
        }

        internal static string IIndexScannerIsImplementedByUser {
            get {
                return Resources.GetString("IIndexScannerIsImplementedByUser", resourceCulture);
            }
        }

        internal static string IndexCollectionDuplicateKeySelector {
            get {
                return Resources.GetString("IndexCollection_DuplicateKeySelector", resourceCulture);
            }
        }

        internal static string IndexDefInvalidKeyType {
            get {
                return Resources.GetString("IndexDef_InvalidKeyType", resourceCulture);
            }
        }

        internal static string IndexedGroupInvalidAncestorLevel {
            get {
                return Resources.GetString("IndexedGroup_InvalidAncestorLevel", resourceCulture);
            }
        }

        internal static string RangeJoinOrderingNotSupported {
            get {
                return Resources.GetString("RangeJoin_OrderingNotSupported", resourceCulture);
            }
        }

        internal static string RBIndexMoreThanOneMatch {
            get {
                return Resources.GetString("RB_IndexMoreThanOneMatch", resourceCulture);
            }
        }

        internal static string RBIndexDuplicateItem {
            get {
                return Resources.GetString("RBIndex_DuplicateItem", resourceCulture);
            }
        }

        internal static string ExceptionFactory {
            get {
                return Resources.GetString("RBIndex_ExceptionInIdGetter", resourceCulture);
            }
        }

        internal static string RBIndexGroupThetaJoinNotSupported {
            get {
                return Resources.GetString("RBIndex_GroupThetaJoinNotSupported", resourceCulture);
            }
        }

        internal static string RBIndexInvalidSubindexKeyType {
            get {
                return Resources.GetString("RBIndex_InvalidSubindexKeyType", resourceCulture);
            }
        }

        internal static string RBIndexItemNotFound {
            get {
                return Resources.GetString("RBIndex_ItemNotFound", resourceCulture);
            }
        }

        internal static string RBIndexKeyIsNotString {
            get {
                return Resources.GetString("RBIndex_KeyIsNotString", resourceCulture);
            }
        }

        internal static string RBIndexNoElements {
            get {
                return Resources.GetString("RBIndex_NoElements", resourceCulture);
            }
        }

        internal static string RBIndexNullsNotSupported {
            get {
                return Resources.GetString("RBIndex_NullsNotSupported", resourceCulture);
            }
        }

        internal static string RBIndexSubindexIsDead {
            get {
                return Resources.GetString("RBIndex_SubindexIsDead", resourceCulture);
            }
        }

        internal static string RBIndexUnsupportedAlgorithmOfSubindex {
            get {
                return Resources.GetString("RBIndex_UnsupportedAlgorithmOfSubindex", resourceCulture);
            }
        }

        internal static string RBIndexValueWasntRemovedWhileModify {
            get {
                return Resources.GetString("RBIndex_ValueWasntRemovedWhileModify", resourceCulture);
            }
        }

        internal static string RBUniqueIndexDuplicateKeyItem {
            get {
                return Resources.GetString("RBUniqueIndex_DuplicateKeyItem", resourceCulture);
            }
        }

        internal static string SubindexInUniqueIndex {
            get {
                return Resources.GetString("SubindexInUniqueIndex", resourceCulture);
            }
        }

        internal static string UnknownIndexingAlgorithm {
            get {
                return Resources.GetString("UnknownIndexingAlgorithm", resourceCulture);
            }
        }
            internal static string BadIndex {
            get {
                return Resources.GetString("BadIndex", resourceCulture);
            }
        }

        internal static string CannotFindItem {
            get {
                return Resources.GetString("CannotFindItem", resourceCulture);
            }
        }

        internal static string DefinitionMustBeInScanner {
            get {
                return Resources.GetString("DefinitionMustBeInScanner", resourceCulture);
            }
        }

        internal static string DuplicateItem {
            get {
                return Resources.GetString("DuplicateItem", resourceCulture);
            }
        }

        internal static string GetIndexOfEmptyNotSupported {
            get {
                return Resources.GetString("GetIndexOfEmptyNotSupported", resourceCulture);
            }
        }

        internal static string HashComputationFailed {
            get {
                return Resources.GetString("HashComputationFailed", resourceCulture);
            }
        }

        internal static string IndexUnsupported {
            get {
                return Resources.GetString("IndexUnsupported", resourceCulture);
            }
        }

        internal static string IndexingMustInheritRootIndexOrSpecialIndex {
            get {
                return Resources.GetString("IndexingMustInheritRootIndexOrSpecialIndex", resourceCulture);
            }
        }

        internal static string QueriesWorkOnOnlyStringIndices {
            get {
                return Resources.GetString("QueriesWorkOnOnlyStringIndices", resourceCulture);
            }
        }

        internal static string StringKeyExpected {
            get {
                return Resources.GetString("StringKeyExpected", resourceCulture);
            }
        }

        internal static string UseLookupToGroupCoIndexedIndices {
            get {
                return Resources.GetString("UseLookupToGroupCoIndexedIndices", resourceCulture);
            }
        }

        internal static string l {
            get {
                return Resources.GetString("l", resourceCulture);
            }
        }

        internal static string q {
            get {
                return Resources.GetString("q", resourceCulture);
            }
        }
    }
}
