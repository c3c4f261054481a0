namespace C1.Silverlight.FlexReport.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class C1_FlexReport_Strings : C1.Silverlight.Resources.Common<C1_FlexReport_Strings> {
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string InvalidReportParameters {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_Strings>.ResourceManager.GetString("InvalidReportParameters", resourceCulture);
            }
        }
        public static string InvalidValueForReportParameter {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_Strings>.ResourceManager.GetString("InvalidValueForReportParameter", resourceCulture);
            }
        }
        public static string None {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_Strings>.ResourceManager.GetString("None", resourceCulture);
            }
        }
        public static string Picture {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_Strings>.ResourceManager.GetString("Picture", resourceCulture);
            }
        }
        public static string ReportLinkTagetBookmarkToStringFmt {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_Strings>.ResourceManager.GetString("ReportLinkTagetBookmarkToStringFmt", resourceCulture);
            }
        }
        public static string ReportLinkTagetUrlToStringFmt {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_Strings>.ResourceManager.GetString("ReportLinkTagetUrlToStringFmt", resourceCulture);
            }
        }
        public static string SaveAsFmt {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_Strings>.ResourceManager.GetString("SaveAsFmt", resourceCulture);
            }
        }
        public static string UnsupportedFieldType {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_Strings>.ResourceManager.GetString("UnsupportedFieldType", resourceCulture);
            }
        }
    }
}
