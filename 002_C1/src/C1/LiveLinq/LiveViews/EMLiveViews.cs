/*
 * Serves the localized message strings used by the live-view code from an embedded resource set,
 * with one static read-only property per message. Each property passes its own fixed key, together
 * with the Culture override, to the shared ResourceManager. Every lookup therefore goes through
 * one lazily created manager and uses whatever culture was last assigned. No call order is
 * required: the first property read creates the manager, and later reads reuse it.
 */
namespace C1.LiveLinq.LiveViews
{
	[global::System.Runtime.CompilerServices.CompilerGenerated]
	[global::System.Diagnostics.DebuggerNonUserCode()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	class EMLiveViews {

		/// <summary>
		/// Stays null until ResourceManager is first read; after that it holds the one manager that
		/// every property uses.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;

		/// <summary>
		/// Null until Culture is set; with a null culture, GetString falls back to the calling
		/// thread's current UI culture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;

		/// <summary>
		/// Has an empty body; all members are static, so an instance carries no state.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal EMLiveViews() {
			
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				// The check and the assignment are not locked, so concurrent first reads may each
				// construct a manager; whichever is assigned last is the one kept and returned
				// afterwards.
				if ((resourceMan == null)) {
					// The base name is the namespace-qualified resource name, searched for in the
					// assembly that contains this class. If no embedded resource matches it,
					// nothing fails here; GetString later throws MissingManifestResourceException.
					var temp = new global::System.Resources.ResourceManager("C1.LiveLinq.LiveViews.EMLiveViews", typeof(EMLiveViews).Assembly);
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

		/// <summary>
		/// This and each property below returns whatever GetString yields for its key, and that is
		/// null if the resource set has no entry of that name. Nothing is cached per property, so a
		/// new Culture takes effect on the next read.
		/// </summary>
		internal static string AggregationViewCantBeMaintainedWithoutAttachView {
			get {
				// Keys take the form prefix_name, while the property names drop the underscore;
				// only the key string decides which entry is found.
				return ResourceManager.GetString("AggregationView_CantBeMaintainedWithoutAttachView", resourceCulture);
			}
		}

		internal static string AggregationViewCantBeUpdateTarget {
			get {
				return ResourceManager.GetString("AggregationView_CantBeUpdateTarget", resourceCulture);
			}
		}

		internal static string AggregationViewEmptySource {
			get {
				return ResourceManager.GetString("AggregationView_EmptySource", resourceCulture);
			}
		}

		internal static string BinaryViewBothArgumentsAreUpdateTargets {
			get {
				return ResourceManager.GetString("BinaryView_BothArgumentsAreUpdateTargets", resourceCulture);
			}
		}

		internal static string GroupCantBeUpdateTarget {
			get {
				return ResourceManager.GetString("Group_CantBeUpdateTarget", resourceCulture);
			}
		}

		internal static string GroupPuringNotEmptyGroup {
			get {
				return ResourceManager.GetString("Group_PuringNotEmptyGroup", resourceCulture);
			}
		}

		internal static string GroupingCantBeUpdateTarget {
			get {
				return ResourceManager.GetString("Grouping_CantBeUpdateTarget", resourceCulture);
			}
		}

		internal static string GroupingViewGroupIsRemoving {
			get {
				return ResourceManager.GetString("GroupingView_GroupIsRemoving", resourceCulture);
			}
		}

		internal static string GroupJoinUpdateInnerSide {
			get {
				return ResourceManager.GetString("GroupJoin_UpdateInnerSide", resourceCulture);
			}
		}

		internal static string ListenerHandleImmediateModeHandle {
			get {
				// The key is spelled differently from the property name; the lookup matches the
				// key exactly, so the key, not the property name, must agree with the resource
				// entry.
				return ResourceManager.GetString("ListenerHandle_ImmedaiteModeHandle", resourceCulture);
			}
		}

		internal static string LiveViewsDuplicatesNotSupported {
			get {
				return ResourceManager.GetString("LiveViews_DuplicatesNotSupported", resourceCulture);
			}
		}

		internal static string LiveViewsNullNotSupported {
			get {
				return ResourceManager.GetString("LiveViews_NullNotSupported", resourceCulture);
			}
		}

		internal static string MetaForeignPropertyDescriptor {
			get {
				return ResourceManager.GetString("Meta_ForeignPropertyDescriptor", resourceCulture);
			}
		}

		internal static string MetaMemberInTypeIsNotAccessible {
			get {
				// As above, this key's spelling differs from the property name, and only the key
				// has to match the resource entry.
				return ResourceManager.GetString("Meta_MemberInTypeIsNotAccessble", resourceCulture);
			}
		}

		internal static string MetaMemberIsNotAccessible {
			get {
				// Same key spelling as the previous property; the two entries differ only by the
				// "InType" part.
				return ResourceManager.GetString("Meta_MemberIsNotAccessble", resourceCulture);
			}
		}

		internal static string MetaPropertyNotFound {
			get {
				return ResourceManager.GetString("Meta_PropertyNotFound", resourceCulture);
			}
		}

		internal static string NewRowIsAdded {
			get {
				return ResourceManager.GetString("NewRow_IsAdded", resourceCulture);
			}
		}

		internal static string NewRowIsDeleted {
			get {
				return ResourceManager.GetString("NewRow_IsDeleted", resourceCulture);
			}
		}

		internal static string RowIsAlreadyDetached {
			get {
				return ResourceManager.GetString("Row_IsAlreadyDetached", resourceCulture);
			}
		}

		internal static string RowIsDetached {
			get {
				return ResourceManager.GetString("Row_IsDetached", resourceCulture);
			}
		}

		internal static string RowIsNotUpdatable {
			get {
				return ResourceManager.GetString("Row_IsNotUpdatable", resourceCulture);
			}
		}

		internal static string SourceUpdaterCannotCommitRemovedRow {
			get {
				return ResourceManager.GetString("SourceUpdater_CannotCommitRemovedRow", resourceCulture);
			}
		}

		internal static string TransactionItemsAreNotEnhanced {
			get {
				return ResourceManager.GetString("Transaction_ItemsAreNotEnhanced", resourceCulture);
			}
		}

		internal static string ViewAddingListenerToDeferredView {
			get {
				return ResourceManager.GetString("View_AddingListenerToDeferredView", resourceCulture);
			}
		}

		internal static string ViewAlreadyHasAttachedViews {
			get {
				return ResourceManager.GetString("View_AlreadyHasAttachedViews", resourceCulture);
			}
		}

		internal static string ViewAlreadyHasAViewWithoutKeySpecified {
			get {
				return ResourceManager.GetString("View_AlreadyHasAViewWithoutKeySpecified", resourceCulture);
			}
		}

		/// <summary>
		/// This key has two underscores, so the resource entry must carry both of them.
		/// </summary>
		internal static string ViewAttachViewInvalidKey {
			get {
				return ResourceManager.GetString("View_AttachView_InvalidKey", resourceCulture);
			}
		}

		internal static string ViewGetListItemsAreNotEnhanced {
			get {
				return ResourceManager.GetString("View_GetList_ItemsAreNotEnhanced", resourceCulture);
			}
		}

		internal static string ViewHasListeners {
			get {
				return ResourceManager.GetString("View_HasListeners", resourceCulture);
			}
		}

		internal static string ViewInvalidOrdinalInOrderedView {
			get {
				return ResourceManager.GetString("View_InvalidOrdinalInOrderedView", resourceCulture);
			}
		}

		internal static string ViewIsAlreadyAttached {
			get {
				return ResourceManager.GetString("View_IsAlreadyAttached", resourceCulture);
			}
		}

		internal static string ViewIsReadOnly {
			get {
				return ResourceManager.GetString("View_IsReadOnly", resourceCulture);
			}
		}

		internal static string ViewNoResultSelector {
			get {
				return ResourceManager.GetString("View_NoResultSelector", resourceCulture);
			}
		}

		internal static string ViewOpNotSupported {
			get {
				return ResourceManager.GetString("View_OpNotSupported", resourceCulture);
			}
		}

		internal static string ViewResultSelectorWithAnonymousTypeExpected {
			get {
				return ResourceManager.GetString("View_ResultSelectorWithAnonymousTypeExpected", resourceCulture);
			}
		}

		internal static string ViewSourceOfOrderedViewDoesntSupportOrdinals {
			get {
				return ResourceManager.GetString("View_SourceOfOrderedViewDoesntSupportOrdinals", resourceCulture);
			}
		}

		internal static string ViewTransactionWithComplexProperties {
			get {
				return ResourceManager.GetString("View_TransactionWithComplexProperties", resourceCulture);
			}
		}

		internal static string ViewItemEnhancementBaseTypeImplementsICustomTypeDescriptor {
			get {
				return ResourceManager.GetString("ViewItemEnhancement_BaseTypeImplementsICustomTypeDescriptor", resourceCulture);
			}
		}

		internal static string ViewItemEnhancementBaseTypeImplementsIEditableObject {
			get {
				return ResourceManager.GetString("ViewItemEnhancement_BaseTypeImplementsIEditableObject", resourceCulture);
			}
		}

		internal static string ViewItemEnhancementBaseTypeImplementsIViewRowItem {
			get {
				return ResourceManager.GetString("ViewItemEnhancement_BaseTypeImplementsIViewRowItem", resourceCulture);
			}
		}

		internal static string ViewItemEnhancementNonDynamicAnonymous {
			get {
				return ResourceManager.GetString("ViewItemEnhancement_NonDynamicAnonymous", resourceCulture);
			}
		}

		internal static string ViewItemEnhancementPropertyNotVirtual {
			get {
				return ResourceManager.GetString("ViewItemEnhancement_PropertyNotVirtual", resourceCulture);
			}
		}

		internal static string ViewRowCollectionRecursiveEndNew {
			get {
				// Here too the key's spelling differs from the property name, and the key alone
				// must match the resource entry.
				return ResourceManager.GetString("ViewRowCollection_ResursiveEndNew", resourceCulture);
			}
		}

		/// <summary>
		/// Adding a message takes a resource entry plus a property like this one that calls
		/// GetString with the same key.
		/// </summary>
		internal static string XmlAdditionTargetIsNull {
			get {
				return ResourceManager.GetString("Xml_AdditionTargetIsNull", resourceCulture);
			}
		}
	}
}
