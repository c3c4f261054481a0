namespace C1.Silverlight.FlexReport.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class C1_FlexReport_DevStrings : C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings> {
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
        public static string Busy {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("Busy", resourceCulture);
            }
        }
        public static string ChartFieldEmptyCategoryGroupExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldEmptyCategoryGroupExpression", resourceCulture);
            }
        }
        public static string ChartFieldEmptySeriesDataValueExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldEmptySeriesDataValueExpression", resourceCulture);
            }
        }
        public static string ChartFieldEmptySeriesGroupExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldEmptySeriesGroupExpression", resourceCulture);
            }
        }
        public static string ChartFieldEvaluateExpressionFailed {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldEvaluateExpressionFailed", resourceCulture);
            }
        }
        public static string ChartFieldExceptionAlarmZonesUniqueName {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldExceptionAlarmZonesUniqueName", resourceCulture);
            }
        }
        public static string ChartFieldExceptionItemNotBelong {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldExceptionItemNotBelong", resourceCulture);
            }
        }
        public static string ChartFieldExceptionPositiveValues {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldExceptionPositiveValues", resourceCulture);
            }
        }
        public static string ChartFieldGroupingFailed {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldGroupingFailed", resourceCulture);
            }
        }
        public static string ChartFieldLessSeriesDataValueLength {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldLessSeriesDataValueLength", resourceCulture);
            }
        }
        public static string ChartFieldNoSeriesValues {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ChartFieldNoSeriesValues", resourceCulture);
            }
        }
        public static string DataSourceAdoNetProviderNotRegistered {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceAdoNetProviderNotRegistered", resourceCulture);
            }
        }
        public static string DataSourceCanNotOpen {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceCanNotOpen", resourceCulture);
            }
        }
        public static string DataSourceCanNotUseMultiValueParameterInStoredProcedure {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceCanNotUseMultiValueParameterInStoredProcedure", resourceCulture);
            }
        }
        public static string DataSourceFieldAlreadyExists {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceFieldAlreadyExists", resourceCulture);
            }
        }
        public static string DataSourceGroupExpressionInvalid {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceGroupExpressionInvalid", resourceCulture);
            }
        }
        public static string DataSourceGroupFilterExpressionInvalid {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceGroupFilterExpressionInvalid", resourceCulture);
            }
        }
        public static string DataSourceGroupingError {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceGroupingError", resourceCulture);
            }
        }
        public static string DataSourceGroupSortExpressionInvalid {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceGroupSortExpressionInvalid", resourceCulture);
            }
        }
        public static string DataSourceInvalidCalculatedFieldExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceInvalidCalculatedFieldExpression", resourceCulture);
            }
        }
        public static string DataSourceInvalidFilterExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceInvalidFilterExpression", resourceCulture);
            }
        }
        public static string DataSourceNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceNotFound", resourceCulture);
            }
        }
        public static string DataSourceObjectCannotUsed {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceObjectCannotUsed", resourceCulture);
            }
        }
        public static string DataSourceSortExpressionInvalid {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceSortExpressionInvalid", resourceCulture);
            }
        }
        public static string ExceptionCapacityNonNegative {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ExceptionCapacityNonNegative", resourceCulture);
            }
        }
        public static string ExceptionIndexNonNegative {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ExceptionIndexNonNegative", resourceCulture);
            }
        }
        public static string ExceptionKeyType {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ExceptionKeyType", resourceCulture);
            }
        }
        public static string ExceptionValueType {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ExceptionValueType", resourceCulture);
            }
        }
        public static string ExceptionWhileBuildingListOfAllowedValues {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ExceptionWhileBuildingListOfAllowedValues", resourceCulture);
            }
        }
        public static string FailedToCreateCustomField {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FailedToCreateCustomField", resourceCulture);
            }
        }
        public static string FailedToLoadCustomFieldAssembly {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FailedToLoadCustomFieldAssembly", resourceCulture);
            }
        }
        public static string FieldNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FieldNotFound", resourceCulture);
            }
        }
        public static string IndexOutOfRange {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("IndexOutOfRange", resourceCulture);
            }
        }
        public static string InvalidColumnCount {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("InvalidColumnCount", resourceCulture);
            }
        }
        public static string InvalidFieldDimensions {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("InvalidFieldDimensions", resourceCulture);
            }
        }
        public static string InvalidPictureHolderParameter {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("InvalidPictureHolderParameter", resourceCulture);
            }
        }
        public static string InvalidReportDefinition {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("InvalidReportDefinition", resourceCulture);
            }
        }
        public static string InvalidValue {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("InvalidValue", resourceCulture);
            }
        }
        public static string ItemNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ItemNotFound", resourceCulture);
            }
        }
        public static string LabelOffsetCannotBeNegative {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("LabelOffsetCannotBeNegative", resourceCulture);
            }
        }
        public static string MarginsCannotBeNegative {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("MarginsCannotBeNegative", resourceCulture);
            }
        }
        public static string NoReportDefinitions {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("NoReportDefinitions", resourceCulture);
            }
        }
        public static string ParagraphItemAlreadyHasParentParagraphField {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ParagraphItemAlreadyHasParentParagraphField", resourceCulture);
            }
        }
        public static string ReportNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ReportNotFound", resourceCulture);
            }
        }
        public static string ScriptEngineAssignmentAfterForExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineAssignmentAfterForExpected", resourceCulture);
            }
        }
        public static string ScriptEngineCannotAssignNewValueToConstant {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineCannotAssignNewValueToConstant", resourceCulture);
            }
        }
        public static string ScriptEngineCannotAssignValueViaIScriptValue {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineCannotAssignValueViaIScriptValue", resourceCulture);
            }
        }
        public static string ScriptEngineDataScopeNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineDataScopeNotFound", resourceCulture);
            }
        }
        public static string ScriptEngineEndFunctionExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineEndFunctionExpected", resourceCulture);
            }
        }
        public static string ScriptEngineEndIfExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineEndIfExpected", resourceCulture);
            }
        }
        public static string ScriptEngineEndSubExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineEndSubExpected", resourceCulture);
            }
        }
        public static string ScriptEngineEqualExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineEqualExpected", resourceCulture);
            }
        }
        public static string ScriptEngineErrorPos {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineErrorPos", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionBadExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionBadExpression", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionBadToken {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionBadToken", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionEvaluateExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionEvaluateExpression", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionExpression", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionInfiniteLoop {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionInfiniteLoop", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionInvalidHEXNumber {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionInvalidHEXNumber", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionMatchDateDelimiter {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionMatchDateDelimiter", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionMatchQuote {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionMatchQuote", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionMissingParameters {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionMissingParameters", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionNonEmptyStringExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionNonEmptyStringExpected", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionParseExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionParseExpression", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionPropertyMethodNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionPropertyMethodNotFound", resourceCulture);
            }
        }
        public static string ScriptEngineExceptionTooManyParameters {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExceptionTooManyParameters", resourceCulture);
            }
        }
        public static string ScriptEngineExpressionExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineExpressionExpected", resourceCulture);
            }
        }
        public static string ScriptEngineGroupNotFoundForGroupPageValue {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineGroupNotFoundForGroupPageValue", resourceCulture);
            }
        }
        public static string ScriptEngineInvalidConstantDeclaration {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineInvalidConstantDeclaration", resourceCulture);
            }
        }
        public static string ScriptEngineInvalidGroupIdentifierUsedInGroupPageValue {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineInvalidGroupIdentifierUsedInGroupPageValue", resourceCulture);
            }
        }
        public static string ScriptEngineInvalidUsingOfGroupPageValue {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineInvalidUsingOfGroupPageValue", resourceCulture);
            }
        }
        public static string ScriptEngineInvalidValueNotBool {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineInvalidValueNotBool", resourceCulture);
            }
        }
        public static string ScriptEngineInvalidValueNotColor {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineInvalidValueNotColor", resourceCulture);
            }
        }
        public static string ScriptEngineInvalidValueNotDateTime {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineInvalidValueNotDateTime", resourceCulture);
            }
        }
        public static string ScriptEngineInvalidValueNotNumber {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineInvalidValueNotNumber", resourceCulture);
            }
        }
        public static string ScriptEnginelvalueExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEnginelvalueExpected", resourceCulture);
            }
        }
        public static string ScriptEngineNameOfFunctionExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineNameOfFunctionExpected", resourceCulture);
            }
        }
        public static string ScriptEngineNameOfSubExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineNameOfSubExpected", resourceCulture);
            }
        }
        public static string ScriptEngineNearErrorPos {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineNearErrorPos", resourceCulture);
            }
        }
        public static string ScriptEngineNextExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineNextExpected", resourceCulture);
            }
        }
        public static string ScriptEngineNotGroupDataScope {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineNotGroupDataScope", resourceCulture);
            }
        }
        public static string ScriptEngineScriptFailedToExecute {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineScriptFailedToExecute", resourceCulture);
            }
        }
        public static string ScriptEngineSyntaxError {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineSyntaxError", resourceCulture);
            }
        }
        public static string ScriptEngineThenExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineThenExpected", resourceCulture);
            }
        }
        public static string ScriptEngineToExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineToExpected", resourceCulture);
            }
        }
        public static string ScriptEngineUnbalancedParenthesis {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineUnbalancedParenthesis", resourceCulture);
            }
        }
        public static string ScriptEngineUnexpectedEndOfExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineUnexpectedEndOfExpression", resourceCulture);
            }
        }
        public static string ScriptEngineUnnamedScriptFailedToExecute {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineUnnamedScriptFailedToExecute", resourceCulture);
            }
        }
        public static string ScriptEngineVariableNotInitialized {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineVariableNotInitialized", resourceCulture);
            }
        }
        public static string ScriptEngineWendExpected {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("ScriptEngineWendExpected", resourceCulture);
            }
        }
        public static string SectionHeightCanNotBeSet {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("SectionHeightCanNotBeSet", resourceCulture);
            }
        }
        public static string SubreportCanNotRender {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("SubreportCanNotRender", resourceCulture);
            }
        }
        public static string SubreportParameterNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("SubreportParameterNotFound", resourceCulture);
            }
        }
        public static string SubSectionAlreadyHasParentSection {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("SubSectionAlreadyHasParentSection", resourceCulture);
            }
        }
        public static string SubSectionCollectionCanNotBeEmpty {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("SubSectionCollectionCanNotBeEmpty", resourceCulture);
            }
        }
        public static string SubSectionRenderHeightNotCalculated {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("SubSectionRenderHeightNotCalculated", resourceCulture);
            }
        }
        public static string DataSourceIListSourceCannotUsed1 {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceIListSourceCannotUsed1", resourceCulture);
            }
        }
        public static string DataSourceIListSourceCannotUsed2 {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceIListSourceCannotUsed2", resourceCulture);
            }
        }
        public static string DataSourceIListSourceCannotUsed3 {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("DataSourceIListSourceCannotUsed3", resourceCulture);
            }
        }
        public static string FlexChartCanNotRender {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FlexChartCanNotRender", resourceCulture);
            }
        }
        public static string FlexChartSeriesYExpressionsNotSpecified {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FlexChartSeriesYExpressionsNotSpecified", resourceCulture);
            }
        }
        public static string FlexChartSeriesDataSourceNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FlexChartSeriesDataSourceNotFound", resourceCulture);
            }
        }
        public static string FlexChartFieldInvalidDataLabelExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FlexChartFieldInvalidDataLabelExpression", resourceCulture);
            }
        }
        public static string FlexChartFieldInvalidSeriesXExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FlexChartFieldInvalidSeriesXExpression", resourceCulture);
            }
        }
        public static string FlexChartFieldInvalidSeriesYExpression {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FlexChartFieldInvalidSeriesYExpression", resourceCulture);
            }
        }
        public static string XmlLinkCanNotOpenFile {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("XmlLinkCanNotOpenFile", resourceCulture);
            }
        }
        public static string XmlLinkTableNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("XmlLinkTableNotFound", resourceCulture);
            }
        }
    
        public static string FlexChartDataSourceNotFound {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("FlexChartDataSourceNotFound", resourceCulture);
            }
        }
        public static string NameAlreadyExists {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("NameAlreadyExists", resourceCulture);
            }
        }
        public static string NameCantBeNullOrEmpty {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("NameCantBeNullOrEmpty", resourceCulture);
            }
        }
    
        public static string Null {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("Null", resourceCulture);
            }
        }
        public static string InvalidString {
            get {
                return C1.Silverlight.Resources.Common<C1_FlexReport_DevStrings>.ResourceManager.GetString("InvalidString", resourceCulture);
            }
        }
    }
}
