namespace NationalInstruments.CompactRio.FunctionalSafety.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizedStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizedStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NationalInstruments.CompactRio.FunctionalSafety.Resources.LocalizedStrings", typeof(LocalizedStrings).Assembly);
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
        
        internal static string AbortCommand_Name {
            get {
                return ResourceManager.GetString("AbortCommand_Name", resourceCulture);
            }
        }
        
        internal static string AboutBox_CompilerMissing {
            get {
                return ResourceManager.GetString("AboutBox_CompilerMissing", resourceCulture);
            }
        }
        
        internal static string AboutBox_CompilerVersion {
            get {
                return ResourceManager.GetString("AboutBox_CompilerVersion", resourceCulture);
            }
        }
        
        internal static string AboutBox_CopyrightString {
            get {
                return ResourceManager.GetString("AboutBox_CopyrightString", resourceCulture);
            }
        }
        
        internal static string ActiveHigh {
            get {
                return ResourceManager.GetString("ActiveHigh", resourceCulture);
            }
        }
        
        internal static string ActiveLow {
            get {
                return ResourceManager.GetString("ActiveLow", resourceCulture);
            }
        }
        
        internal static string AddCommentCommand_Name {
            get {
                return ResourceManager.GetString("AddCommentCommand_Name", resourceCulture);
            }
        }
        
        internal static string AddNewDiagramCommand_Name {
            get {
                return ResourceManager.GetString("AddNewDiagramCommand_Name", resourceCulture);
            }
        }
        
        internal static string AddTerminal {
            get {
                return ResourceManager.GetString("AddTerminal", resourceCulture);
            }
        }
        
        internal static string AddVariableCommand_Name {
            get {
                return ResourceManager.GetString("AddVariableCommand_Name", resourceCulture);
            }
        }
        
        internal static string AnalogChannelConfiguration_Dual {
            get {
                return ResourceManager.GetString("AnalogChannelConfiguration_Dual", resourceCulture);
            }
        }
        
        internal static string AnalogChannelConfiguration_Quadruple {
            get {
                return ResourceManager.GetString("AnalogChannelConfiguration_Quadruple", resourceCulture);
            }
        }
        
        internal static string AnalogChannelConfiguration_Single {
            get {
                return ResourceManager.GetString("AnalogChannelConfiguration_Single", resourceCulture);
            }
        }
        
        internal static string AnalogChannelConfiguration_Triple {
            get {
                return ResourceManager.GetString("AnalogChannelConfiguration_Triple", resourceCulture);
            }
        }
        
        internal static string AutoStart {
            get {
                return ResourceManager.GetString("AutoStart", resourceCulture);
            }
        }
        
        internal static string BasicDigitalInputConfiguration_BasicInput {
            get {
                return ResourceManager.GetString("BasicDigitalInputConfiguration_BasicInput", resourceCulture);
            }
        }
        
        internal static string BasicDigitalOutputConfiguration_BasicOutput {
            get {
                return ResourceManager.GetString("BasicDigitalOutputConfiguration_BasicOutput", resourceCulture);
            }
        }
        
        internal static string BuildNumber_Name {
            get {
                return ResourceManager.GetString("BuildNumber_Name", resourceCulture);
            }
        }
        
        internal static string ChangeModuleType_DeleteExtraDiagramsPrompt {
            get {
                return ResourceManager.GetString("ChangeModuleType_DeleteExtraDiagramsPrompt", resourceCulture);
            }
        }
        
        internal static string ChangeModuleType_DeleteExtraDiagramsTitle {
            get {
                return ResourceManager.GetString("ChangeModuleType_DeleteExtraDiagramsTitle", resourceCulture);
            }
        }
        
        internal static string ChannelType_Analog {
            get {
                return ResourceManager.GetString("ChannelType_Analog", resourceCulture);
            }
        }
        
        internal static string ChannelType_DigitalInputs {
            get {
                return ResourceManager.GetString("ChannelType_DigitalInputs", resourceCulture);
            }
        }
        
        internal static string ChannelType_DigitalOutputs {
            get {
                return ResourceManager.GetString("ChannelType_DigitalOutputs", resourceCulture);
            }
        }
        
        internal static string ChannelType_Faults {
            get {
                return ResourceManager.GetString("ChannelType_Faults", resourceCulture);
            }
        }
        
        internal static string ChannelType_None {
            get {
                return ResourceManager.GetString("ChannelType_None", resourceCulture);
            }
        }
        
        internal static string ChannelType_Variables {
            get {
                return ResourceManager.GetString("ChannelType_Variables", resourceCulture);
            }
        }
        
        internal static string CollapseSignals {
            get {
                return ResourceManager.GetString("CollapseSignals", resourceCulture);
            }
        }
        
        internal static string ColumnManager_ChannelModel {
            get {
                return ResourceManager.GetString("ColumnManager_ChannelModel", resourceCulture);
            }
        }
        
        internal static string ColumnManager_ChannelModel_ChannelType {
            get {
                return ResourceManager.GetString("ColumnManager_ChannelModel_ChannelType", resourceCulture);
            }
        }
        
        internal static string ColumnManager_Complementary {
            get {
                return ResourceManager.GetString("ColumnManager_Complementary", resourceCulture);
            }
        }
        
        internal static string ColumnManager_Configuration {
            get {
                return ResourceManager.GetString("ColumnManager_Configuration", resourceCulture);
            }
        }
        
        internal static string ColumnManager_DebounceFilterMicroseconds {
            get {
                return ResourceManager.GetString("ColumnManager_DebounceFilterMicroseconds", resourceCulture);
            }
        }
        
        internal static string ColumnManager_DefaultValue {
            get {
                return ResourceManager.GetString("ColumnManager_DefaultValue", resourceCulture);
            }
        }
        
        internal static string ColumnManager_DiscrepancyCurrent {
            get {
                return ResourceManager.GetString("ColumnManager_DiscrepancyCurrent", resourceCulture);
            }
        }
        
        internal static string ColumnManager_DiscrepancyTime {
            get {
                return ResourceManager.GetString("ColumnManager_DiscrepancyTime", resourceCulture);
            }
        }
        
        internal static string ColumnManager_Failsafe {
            get {
                return ResourceManager.GetString("ColumnManager_Failsafe", resourceCulture);
            }
        }
        
        internal static string ColumnManager_FaultValue {
            get {
                return ResourceManager.GetString("ColumnManager_FaultValue", resourceCulture);
            }
        }
        
        internal static string ColumnManager_FlashPeriod {
            get {
                return ResourceManager.GetString("ColumnManager_FlashPeriod", resourceCulture);
            }
        }
        
        internal static string ColumnManager_Hardware_Name {
            get {
                return ResourceManager.GetString("ColumnManager_Hardware_Name", resourceCulture);
            }
        }
        
        internal static string ColumnManager_HighHighThreshold {
            get {
                return ResourceManager.GetString("ColumnManager_HighHighThreshold", resourceCulture);
            }
        }
        
        internal static string ColumnManager_HighThreshold {
            get {
                return ResourceManager.GetString("ColumnManager_HighThreshold", resourceCulture);
            }
        }
        
        internal static string ColumnManager_Hysteresis {
            get {
                return ResourceManager.GetString("ColumnManager_Hysteresis", resourceCulture);
            }
        }
        
        internal static string ColumnManager_Load {
            get {
                return ResourceManager.GetString("ColumnManager_Load", resourceCulture);
            }
        }
        
        internal static string ColumnManager_LowLowThreshold {
            get {
                return ResourceManager.GetString("ColumnManager_LowLowThreshold", resourceCulture);
            }
        }
        
        internal static string ColumnManager_LowThreshold {
            get {
                return ResourceManager.GetString("ColumnManager_LowThreshold", resourceCulture);
            }
        }
        
        internal static string ColumnManager_Name {
            get {
                return ResourceManager.GetString("ColumnManager_Name", resourceCulture);
            }
        }
        
        internal static string ColumnManager_OverCurrentRecoveryTime {
            get {
                return ResourceManager.GetString("ColumnManager_OverCurrentRecoveryTime", resourceCulture);
            }
        }
        
        internal static string ColumnManager_OverCurrentRecoveryType {
            get {
                return ResourceManager.GetString("ColumnManager_OverCurrentRecoveryType", resourceCulture);
            }
        }
        
        internal static string ColumnManager_ReadbackDelay {
            get {
                return ResourceManager.GetString("ColumnManager_ReadbackDelay", resourceCulture);
            }
        }
        
        internal static string ColumnManager_TestPulsePeriod {
            get {
                return ResourceManager.GetString("ColumnManager_TestPulsePeriod", resourceCulture);
            }
        }
        
        internal static string ColumnManager_TestPulseWidth {
            get {
                return ResourceManager.GetString("ColumnManager_TestPulseWidth", resourceCulture);
            }
        }
        
        internal static string ColumnManager_TrueValue {
            get {
                return ResourceManager.GetString("ColumnManager_TrueValue", resourceCulture);
            }
        }
        
        internal static string CompileCommand_Name {
            get {
                return ResourceManager.GetString("CompileCommand_Name", resourceCulture);
            }
        }
        
        internal static string CompileStatus_Failed {
            get {
                return ResourceManager.GetString("CompileStatus_Failed", resourceCulture);
            }
        }
        
        internal static string CompileStatus_InProgress {
            get {
                return ResourceManager.GetString("CompileStatus_InProgress", resourceCulture);
            }
        }
        
        internal static string CompileStatus_Succeeded {
            get {
                return ResourceManager.GetString("CompileStatus_Succeeded", resourceCulture);
            }
        }
        
        internal static string CompileStatus_SucceededWithWarnings {
            get {
                return ResourceManager.GetString("CompileStatus_SucceededWithWarnings", resourceCulture);
            }
        }
        
        internal static string CompoundStateDefaultName {
            get {
                return ResourceManager.GetString("CompoundStateDefaultName", resourceCulture);
            }
        }
        
        internal static string CompoundStateHelpSummary {
            get {
                return ResourceManager.GetString("CompoundStateHelpSummary", resourceCulture);
            }
        }
        
        internal static string CompoundStateHelpTitle {
            get {
                return ResourceManager.GetString("CompoundStateHelpTitle", resourceCulture);
            }
        }
        
        internal static string CreateWireCommand_Name {
            get {
                return ResourceManager.GetString("CreateWireCommand_Name", resourceCulture);
            }
        }
        
        internal static string CreateWireCommentCommand_Name {
            get {
                return ResourceManager.GetString("CreateWireCommentCommand_Name", resourceCulture);
            }
        }
        
        internal static string DecrementStateMachineViewCommand_Name {
            get {
                return ResourceManager.GetString("DecrementStateMachineViewCommand_Name", resourceCulture);
            }
        }
        
        internal static string DefaultSignalValues {
            get {
                return ResourceManager.GetString("DefaultSignalValues", resourceCulture);
            }
        }
        
        internal static string DefaultValue_False {
            get {
                return ResourceManager.GetString("DefaultValue_False", resourceCulture);
            }
        }
        
        internal static string DefaultValue_Flash {
            get {
                return ResourceManager.GetString("DefaultValue_Flash", resourceCulture);
            }
        }
        
        internal static string DefaultValue_Passthrough {
            get {
                return ResourceManager.GetString("DefaultValue_Passthrough", resourceCulture);
            }
        }
        
        internal static string DefaultValue_True {
            get {
                return ResourceManager.GetString("DefaultValue_True", resourceCulture);
            }
        }
        
        internal static string DeleteStateMachine_Message {
            get {
                return ResourceManager.GetString("DeleteStateMachine_Message", resourceCulture);
            }
        }
        
        internal static string DeleteStateMachine_Title {
            get {
                return ResourceManager.GetString("DeleteStateMachine_Title", resourceCulture);
            }
        }
        
        internal static string DocumentationRightRailSectionName {
            get {
                return ResourceManager.GetString("DocumentationRightRailSectionName", resourceCulture);
            }
        }
        
        internal static string DocumentTabName {
            get {
                return ResourceManager.GetString("DocumentTabName", resourceCulture);
            }
        }
        
        internal static string DualInputConfiguration_DualInput {
            get {
                return ResourceManager.GetString("DualInputConfiguration_DualInput", resourceCulture);
            }
        }
        
        internal static string DualInputTestPulseConfiguration_DualInputWithTestPulse {
            get {
                return ResourceManager.GetString("DualInputTestPulseConfiguration_DualInputWithTestPulse", resourceCulture);
            }
        }
        
        internal static string DualOutputConfiguration_Name {
            get {
                return ResourceManager.GetString("DualOutputConfiguration_Name", resourceCulture);
            }
        }
        
        internal static string DualOutputTestPulseExternalConfiguration_Name {
            get {
                return ResourceManager.GetString("DualOutputTestPulseExternalConfiguration_Name", resourceCulture);
            }
        }
        
        internal static string DualOutputTestPulseInternalConfiguration_Name {
            get {
                return ResourceManager.GetString("DualOutputTestPulseInternalConfiguration_Name", resourceCulture);
            }
        }
        
        internal static string ExpandSignals {
            get {
                return ResourceManager.GetString("ExpandSignals", resourceCulture);
            }
        }
        
        internal static string ExternalReadbackConfiguration_ExternalReadback {
            get {
                return ResourceManager.GetString("ExternalReadbackConfiguration_ExternalReadback", resourceCulture);
            }
        }
        
        internal static string FaultLatchTime_Name {
            get {
                return ResourceManager.GetString("FaultLatchTime_Name", resourceCulture);
            }
        }
        
        internal static string FaultRecoveryConfiguration_AutoRecover {
            get {
                return ResourceManager.GetString("FaultRecoveryConfiguration_AutoRecover", resourceCulture);
            }
        }
        
        internal static string FaultRecoveryConfiguration_FailSafe {
            get {
                return ResourceManager.GetString("FaultRecoveryConfiguration_FailSafe", resourceCulture);
            }
        }
        
        internal static string FaultRecoveryConfiguration_NoRecover {
            get {
                return ResourceManager.GetString("FaultRecoveryConfiguration_NoRecover", resourceCulture);
            }
        }
        
        internal static string FiniteStateMachineDocument_TableEditorName {
            get {
                return ResourceManager.GetString("FiniteStateMachineDocument_TableEditorName", resourceCulture);
            }
        }
        
        internal static string FiniteStateMachineDocumentType_DefaultFileName {
            get {
                return ResourceManager.GetString("FiniteStateMachineDocumentType_DefaultFileName", resourceCulture);
            }
        }
        
        internal static string FiniteStateMachineDocumentType_DisplayName {
            get {
                return ResourceManager.GetString("FiniteStateMachineDocumentType_DisplayName", resourceCulture);
            }
        }
        
        internal static string FiniteStateMachineDocumentType_DocumentName {
            get {
                return ResourceManager.GetString("FiniteStateMachineDocumentType_DocumentName", resourceCulture);
            }
        }
        
        internal static string FunctionalSafetyConfigurationModel_VarNumbered {
            get {
                return ResourceManager.GetString("FunctionalSafetyConfigurationModel_VarNumbered", resourceCulture);
            }
        }
        
        internal static string FunctionalSafetyFeatureSetName {
            get {
                return ResourceManager.GetString("FunctionalSafetyFeatureSetName", resourceCulture);
            }
        }
        
        internal static string GUIDCommand_Name {
            get {
                return ResourceManager.GetString("GUIDCommand_Name", resourceCulture);
            }
        }
        
        internal static string HelpHyperlinkTitle {
            get {
                return ResourceManager.GetString("HelpHyperlinkTitle", resourceCulture);
            }
        }
        
        internal static string IncrementStateMachineViewCommand_Name {
            get {
                return ResourceManager.GetString("IncrementStateMachineViewCommand_Name", resourceCulture);
            }
        }
        
        internal static string LEDConfiguration {
            get {
                return ResourceManager.GetString("LEDConfiguration", resourceCulture);
            }
        }
        
        internal static string Loading_Heavy {
            get {
                return ResourceManager.GetString("Loading_Heavy", resourceCulture);
            }
        }
        
        internal static string Loading_Light {
            get {
                return ResourceManager.GetString("Loading_Light", resourceCulture);
            }
        }
        
        internal static string Loading_Medium {
            get {
                return ResourceManager.GetString("Loading_Medium", resourceCulture);
            }
        }
        
        internal static string Loading_VeryLight {
            get {
                return ResourceManager.GetString("Loading_VeryLight", resourceCulture);
            }
        }
        
        internal static string MakeStateInitial {
            get {
                return ResourceManager.GetString("MakeStateInitial", resourceCulture);
            }
        }
        
        internal static string NI9350 {
            get {
                return ResourceManager.GetString("NI9350", resourceCulture);
            }
        }
        
        internal static string NI9351 {
            get {
                return ResourceManager.GetString("NI9351", resourceCulture);
            }
        }
        
        internal static string RemoveCompoundState {
            get {
                return ResourceManager.GetString("RemoveCompoundState", resourceCulture);
            }
        }
        
        internal static string RemoveStateMachineViewCommand_Name {
            get {
                return ResourceManager.GetString("RemoveStateMachineViewCommand_Name", resourceCulture);
            }
        }
        
        internal static string RemoveVariableCommand_Name {
            get {
                return ResourceManager.GetString("RemoveVariableCommand_Name", resourceCulture);
            }
        }
        
        internal static string ReservedBy {
            get {
                return ResourceManager.GetString("ReservedBy", resourceCulture);
            }
        }
        
        internal static string ReservedConfiguration_Reserved {
            get {
                return ResourceManager.GetString("ReservedConfiguration_Reserved", resourceCulture);
            }
        }
        
        internal static string SafetyModule {
            get {
                return ResourceManager.GetString("SafetyModule", resourceCulture);
            }
        }
        
        internal static string ShowTableDiagram {
            get {
                return ResourceManager.GetString("ShowTableDiagram", resourceCulture);
            }
        }
        
        internal static string SignalValues {
            get {
                return ResourceManager.GetString("SignalValues", resourceCulture);
            }
        }
        
        internal static string SmeeComponentSubtype_FunctionalSafety {
            get {
                return ResourceManager.GetString("SmeeComponentSubtype_FunctionalSafety", resourceCulture);
            }
        }
        
        internal static string SsmPalette_DisplayName {
            get {
                return ResourceManager.GetString("SsmPalette_DisplayName", resourceCulture);
            }
        }
        
        internal static string StateHelpSummary {
            get {
                return ResourceManager.GetString("StateHelpSummary", resourceCulture);
            }
        }
        
        internal static string StateHelpTitle {
            get {
                return ResourceManager.GetString("StateHelpTitle", resourceCulture);
            }
        }
        
        internal static string StateMachineDefaultName {
            get {
                return ResourceManager.GetString("StateMachineDefaultName", resourceCulture);
            }
        }
        
        internal static string StateMachineEditorName {
            get {
                return ResourceManager.GetString("StateMachineEditorName", resourceCulture);
            }
        }
        
        internal static string StateMachineName {
            get {
                return ResourceManager.GetString("StateMachineName", resourceCulture);
            }
        }
        
        internal static string StateMachineTitle {
            get {
                return ResourceManager.GetString("StateMachineTitle", resourceCulture);
            }
        }
        
        internal static string StateName_ErrorLabel {
            get {
                return ResourceManager.GetString("StateName_ErrorLabel", resourceCulture);
            }
        }
        
        internal static string StateName_Label {
            get {
                return ResourceManager.GetString("StateName_Label", resourceCulture);
            }
        }
        
        internal static string StateViewModel_InitialState {
            get {
                return ResourceManager.GetString("StateViewModel_InitialState", resourceCulture);
            }
        }
        
        internal static string StateViewModel_State {
            get {
                return ResourceManager.GetString("StateViewModel_State", resourceCulture);
            }
        }
        
        internal static string SwitchDocumentView {
            get {
                return ResourceManager.GetString("SwitchDocumentView", resourceCulture);
            }
        }
        
        internal static string SwitchStateDiagramViewCommand_Name {
            get {
                return ResourceManager.GetString("SwitchStateDiagramViewCommand_Name", resourceCulture);
            }
        }
        
        internal static string SwitchToDiagramView {
            get {
                return ResourceManager.GetString("SwitchToDiagramView", resourceCulture);
            }
        }
        
        internal static string SwitchToSplitView {
            get {
                return ResourceManager.GetString("SwitchToSplitView", resourceCulture);
            }
        }
        
        internal static string SwitchToTableView {
            get {
                return ResourceManager.GetString("SwitchToTableView", resourceCulture);
            }
        }
        
        internal static string SystemModelNamespaceSchema_UserVisibleFeatureSetName {
            get {
                return ResourceManager.GetString("SystemModelNamespaceSchema_UserVisibleFeatureSetName", resourceCulture);
            }
        }
        
        internal static string TestPulseConfiguration_ExternalOutputTestPulse {
            get {
                return ResourceManager.GetString("TestPulseConfiguration_ExternalOutputTestPulse", resourceCulture);
            }
        }
        
        internal static string TestPulseConfiguration_InternalOutputTestPulse {
            get {
                return ResourceManager.GetString("TestPulseConfiguration_InternalOutputTestPulse", resourceCulture);
            }
        }
        
        internal static string TestPulseConfiguration_TestPulse {
            get {
                return ResourceManager.GetString("TestPulseConfiguration_TestPulse", resourceCulture);
            }
        }
        
        internal static string TransitionConditionCommand_Name {
            get {
                return ResourceManager.GetString("TransitionConditionCommand_Name", resourceCulture);
            }
        }
        
        internal static string TransitionHelpSummary {
            get {
                return ResourceManager.GetString("TransitionHelpSummary", resourceCulture);
            }
        }
        
        internal static string TransitionHelpTitle {
            get {
                return ResourceManager.GetString("TransitionHelpTitle", resourceCulture);
            }
        }
        
        internal static string TransitionPriority {
            get {
                return ResourceManager.GetString("TransitionPriority", resourceCulture);
            }
        }
        
        internal static string UnusedConfiguration_Unused {
            get {
                return ResourceManager.GetString("UnusedConfiguration_Unused", resourceCulture);
            }
        }
    }
}
