#pragma warning disable 1591

namespace SyvoVel.Localization {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyvoVel.Localization.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string App_AlreadyRunning {
            get {
                return ResourceManager.GetString("App_AlreadyRunning", resourceCulture);
            }
        }
        
        public static string CloudCheckout_AuthTitle {
            get {
                return ResourceManager.GetString("CloudCheckout_AuthTitle", resourceCulture);
            }
        }
        
        public static string CloudCheckout_CashboxNumber {
            get {
                return ResourceManager.GetString("CloudCheckout_CashboxNumber", resourceCulture);
            }
        }
        
        public static string CloudCheckout_DontUse {
            get {
                return ResourceManager.GetString("CloudCheckout_DontUse", resourceCulture);
            }
        }
        
        public static string CloudCheckout_Fiscalization {
            get {
                return ResourceManager.GetString("CloudCheckout_Fiscalization", resourceCulture);
            }
        }
        
        public static string CloudCheckout_FiscalizationCashOnRequest {
            get {
                return ResourceManager.GetString("CloudCheckout_FiscalizationCashOnRequest", resourceCulture);
            }
        }
        
        public static string CloudCheckout_FiscalizationConst {
            get {
                return ResourceManager.GetString("CloudCheckout_FiscalizationConst", resourceCulture);
            }
        }
        
        public static string CloudCheckout_FiscalizationOnRequest {
            get {
                return ResourceManager.GetString("CloudCheckout_FiscalizationOnRequest", resourceCulture);
            }
        }
        
        public static string CloudCheckout_LicenceKey {
            get {
                return ResourceManager.GetString("CloudCheckout_LicenceKey", resourceCulture);
            }
        }
        
        public static string CloudCheckout_SelectServiceType {
            get {
                return ResourceManager.GetString("CloudCheckout_SelectServiceType", resourceCulture);
            }
        }
        
        public static string CloudCheckout_ServiceType {
            get {
                return ResourceManager.GetString("CloudCheckout_ServiceType", resourceCulture);
            }
        }
        
        public static string CloudCheckout_ServiceTypeUpdated {
            get {
                return ResourceManager.GetString("CloudCheckout_ServiceTypeUpdated", resourceCulture);
            }
        }
        
        public static string CloudCheckout_SettingsTitle {
            get {
                return ResourceManager.GetString("CloudCheckout_SettingsTitle", resourceCulture);
            }
        }
        
        public static string CloudCheckout_UseKasaManager {
            get {
                return ResourceManager.GetString("CloudCheckout_UseKasaManager", resourceCulture);
            }
        }
        
        public static string Common_Attention {
            get {
                return ResourceManager.GetString("Common_Attention", resourceCulture);
            }
        }
        
        public static string Common_ComPort {
            get {
                return ResourceManager.GetString("Common_ComPort", resourceCulture);
            }
        }
        
        public static string Common_Connect {
            get {
                return ResourceManager.GetString("Common_Connect", resourceCulture);
            }
        }
        
        public static string Common_ConnectionSettings {
            get {
                return ResourceManager.GetString("Common_ConnectionSettings", resourceCulture);
            }
        }
        
        public static string Common_CriticalError {
            get {
                return ResourceManager.GetString("Common_CriticalError", resourceCulture);
            }
        }
        
        public static string Common_DocumentationFor {
            get {
                return ResourceManager.GetString("Common_DocumentationFor", resourceCulture);
            }
        }
        
        public static string Common_Error {
            get {
                return ResourceManager.GetString("Common_Error", resourceCulture);
            }
        }
        
        public static string Common_Found {
            get {
                return ResourceManager.GetString("Common_Found", resourceCulture);
            }
        }
        
        public static string Common_Login {
            get {
                return ResourceManager.GetString("Common_Login", resourceCulture);
            }
        }
        
        public static string Common_Model {
            get {
                return ResourceManager.GetString("Common_Model", resourceCulture);
            }
        }
        
        public static string Common_NotFound {
            get {
                return ResourceManager.GetString("Common_NotFound", resourceCulture);
            }
        }
        
        public static string Common_Password {
            get {
                return ResourceManager.GetString("Common_Password", resourceCulture);
            }
        }
        
        public static string Common_PortInUse {
            get {
                return ResourceManager.GetString("Common_PortInUse", resourceCulture);
            }
        }
        
        public static string Common_Save {
            get {
                return ResourceManager.GetString("Common_Save", resourceCulture);
            }
        }
        
        public static string Common_Success {
            get {
                return ResourceManager.GetString("Common_Success", resourceCulture);
            }
        }
        
        public static string Common_TestAccount {
            get {
                return ResourceManager.GetString("Common_TestAccount", resourceCulture);
            }
        }
        
        public static string Common_UnexpectedError {
            get {
                return ResourceManager.GetString("Common_UnexpectedError", resourceCulture);
            }
        }
        
        public static string Common_UsedBy {
            get {
                return ResourceManager.GetString("Common_UsedBy", resourceCulture);
            }
        }
        
        public static string Common_Version {
            get {
                return ResourceManager.GetString("Common_Version", resourceCulture);
            }
        }
        
        public static string Error_CloudCheckoutDisabled {
            get {
                return ResourceManager.GetString("Error_CloudCheckoutDisabled", resourceCulture);
            }
        }
        
        public static string Error_CloudCheckoutHttpRequest {
            get {
                return ResourceManager.GetString("Error_CloudCheckoutHttpRequest", resourceCulture);
            }
        }
        
        public static string Error_CloudCheckoutIsNull {
            get {
                return ResourceManager.GetString("Error_CloudCheckoutIsNull", resourceCulture);
            }
        }
        
        public static string Error_CloudCheckoutJsonReader {
            get {
                return ResourceManager.GetString("Error_CloudCheckoutJsonReader", resourceCulture);
            }
        }
        
        public static string Error_CloudCheckoutNotSupported {
            get {
                return ResourceManager.GetString("Error_CloudCheckoutNotSupported", resourceCulture);
            }
        }
        
        public static string Error_JsonParse {
            get {
                return ResourceManager.GetString("Error_JsonParse", resourceCulture);
            }
        }
        
        public static string Error_KkmDisabled {
            get {
                return ResourceManager.GetString("Error_KkmDisabled", resourceCulture);
            }
        }
        
        public static string Error_KktDriverNotFound {
            get {
                return ResourceManager.GetString("Error_KktDriverNotFound", resourceCulture);
            }
        }
        
        public static string Error_PrinterIsNull {
            get {
                return ResourceManager.GetString("Error_PrinterIsNull", resourceCulture);
            }
        }
        
        public static string Error_QRDisplayDisabled {
            get {
                return ResourceManager.GetString("Error_QRDisplayDisabled", resourceCulture);
            }
        }
        
        public static string Error_ReceiptPrinterIsNull {
            get {
                return ResourceManager.GetString("Error_ReceiptPrinterIsNull", resourceCulture);
            }
        }
        
        public static string Error_ScalesDisabled {
            get {
                return ResourceManager.GetString("Error_ScalesDisabled", resourceCulture);
            }
        }
        
        public static string Error_TerminalDisabled {
            get {
                return ResourceManager.GetString("Error_TerminalDisabled", resourceCulture);
            }
        }
        
        public static string Error_UnknownApplicationCommand {
            get {
                return ResourceManager.GetString("Error_UnknownApplicationCommand", resourceCulture);
            }
        }
        
        public static string Error_UnknownCloudCheckoutCommand {
            get {
                return ResourceManager.GetString("Error_UnknownCloudCheckoutCommand", resourceCulture);
            }
        }
        
        public static string Error_UnknownKkmCommand {
            get {
                return ResourceManager.GetString("Error_UnknownKkmCommand", resourceCulture);
            }
        }
        
        public static string Error_UnknownQRDisplayCommand {
            get {
                return ResourceManager.GetString("Error_UnknownQRDisplayCommand", resourceCulture);
            }
        }
        
        public static string Error_UnknownReceiptPrinterCommand {
            get {
                return ResourceManager.GetString("Error_UnknownReceiptPrinterCommand", resourceCulture);
            }
        }
        
        public static string Error_UnknownScalesCommand {
            get {
                return ResourceManager.GetString("Error_UnknownScalesCommand", resourceCulture);
            }
        }
        
        public static string Error_UnknownTerminalCommand {
            get {
                return ResourceManager.GetString("Error_UnknownTerminalCommand", resourceCulture);
            }
        }
        
        public static string Error_UnsupportedLanguage {
            get {
                return ResourceManager.GetString("Error_UnsupportedLanguage", resourceCulture);
            }
        }
        
        public static string Hw_DisableGpu {
            get {
                return ResourceManager.GetString("Hw_DisableGpu", resourceCulture);
            }
        }
        
        public static string Hw_DisableGpuHint {
            get {
                return ResourceManager.GetString("Hw_DisableGpuHint", resourceCulture);
            }
        }
        
        public static string Hw_DisableGpuSaved {
            get {
                return ResourceManager.GetString("Hw_DisableGpuSaved", resourceCulture);
            }
        }
        
        public static string Hw_Display {
            get {
                return ResourceManager.GetString("Hw_Display", resourceCulture);
            }
        }
        
        public static string Hw_QRDisplayNotUsed {
            get {
                return ResourceManager.GetString("Hw_QRDisplayNotUsed", resourceCulture);
            }
        }
        
        public static string Hw_QRDisplaySettingsUpdated {
            get {
                return ResourceManager.GetString("Hw_QRDisplaySettingsUpdated", resourceCulture);
            }
        }
        
        public static string Hw_QRDisplayStatus {
            get {
                return ResourceManager.GetString("Hw_QRDisplayStatus", resourceCulture);
            }
        }
        
        public static string Hw_ReceiptPrinterName {
            get {
                return ResourceManager.GetString("Hw_ReceiptPrinterName", resourceCulture);
            }
        }
        
        public static string Hw_ReceiptPrinterNotUsed {
            get {
                return ResourceManager.GetString("Hw_ReceiptPrinterNotUsed", resourceCulture);
            }
        }
        
        public static string Hw_ReceiptPrinterSettingsUpdated {
            get {
                return ResourceManager.GetString("Hw_ReceiptPrinterSettingsUpdated", resourceCulture);
            }
        }
        
        public static string Hw_ReceiptPrinterStatus {
            get {
                return ResourceManager.GetString("Hw_ReceiptPrinterStatus", resourceCulture);
            }
        }
        
        public static string Hw_ReceiptSize {
            get {
                return ResourceManager.GetString("Hw_ReceiptSize", resourceCulture);
            }
        }
        
        public static string Hw_ScalesNotUsed {
            get {
                return ResourceManager.GetString("Hw_ScalesNotUsed", resourceCulture);
            }
        }
        
        public static string Hw_ScalesSettingsUpdated {
            get {
                return ResourceManager.GetString("Hw_ScalesSettingsUpdated", resourceCulture);
            }
        }
        
        public static string Hw_ScalesStatus {
            get {
                return ResourceManager.GetString("Hw_ScalesStatus", resourceCulture);
            }
        }
        
        public static string Hw_ScannerNotUsed {
            get {
                return ResourceManager.GetString("Hw_ScannerNotUsed", resourceCulture);
            }
        }
        
        public static string Hw_ScannerSettingsUpdated {
            get {
                return ResourceManager.GetString("Hw_ScannerSettingsUpdated", resourceCulture);
            }
        }
        
        public static string Hw_ScannerStatus {
            get {
                return ResourceManager.GetString("Hw_ScannerStatus", resourceCulture);
            }
        }
        
        public static string Hw_SelectedReceiptSize {
            get {
                return ResourceManager.GetString("Hw_SelectedReceiptSize", resourceCulture);
            }
        }
        
        public static string Hw_TabGeneral {
            get {
                return ResourceManager.GetString("Hw_TabGeneral", resourceCulture);
            }
        }
        
        public static string Hw_TabQRDisplay {
            get {
                return ResourceManager.GetString("Hw_TabQRDisplay", resourceCulture);
            }
        }
        
        public static string Hw_TabReceiptPrinter {
            get {
                return ResourceManager.GetString("Hw_TabReceiptPrinter", resourceCulture);
            }
        }
        
        public static string Hw_TabScales {
            get {
                return ResourceManager.GetString("Hw_TabScales", resourceCulture);
            }
        }
        
        public static string Hw_TabScanner {
            get {
                return ResourceManager.GetString("Hw_TabScanner", resourceCulture);
            }
        }
        
        public static string Hw_TabTerminal {
            get {
                return ResourceManager.GetString("Hw_TabTerminal", resourceCulture);
            }
        }
        
        public static string Hw_TerminalAlfa {
            get {
                return ResourceManager.GetString("Hw_TerminalAlfa", resourceCulture);
            }
        }
        
        public static string Hw_TerminalNotUsed {
            get {
                return ResourceManager.GetString("Hw_TerminalNotUsed", resourceCulture);
            }
        }
        
        public static string Hw_TerminalSber {
            get {
                return ResourceManager.GetString("Hw_TerminalSber", resourceCulture);
            }
        }
        
        public static string Hw_TerminalSettingsUpdated {
            get {
                return ResourceManager.GetString("Hw_TerminalSettingsUpdated", resourceCulture);
            }
        }
        
        public static string Hw_TerminalStatus {
            get {
                return ResourceManager.GetString("Hw_TerminalStatus", resourceCulture);
            }
        }
        
        public static string Hw_UseReceiptPrinting {
            get {
                return ResourceManager.GetString("Hw_UseReceiptPrinting", resourceCulture);
            }
        }
        
        public static string Kkm_Advanced {
            get {
                return ResourceManager.GetString("Kkm_Advanced", resourceCulture);
            }
        }
        
        public static string Kkm_Atol {
            get {
                return ResourceManager.GetString("Kkm_Atol", resourceCulture);
            }
        }
        
        public static string Kkm_CashRegisterType {
            get {
                return ResourceManager.GetString("Kkm_CashRegisterType", resourceCulture);
            }
        }
        
        public static string Kkm_DontUse {
            get {
                return ResourceManager.GetString("Kkm_DontUse", resourceCulture);
            }
        }
        
        public static string Kkm_DriverInstalled {
            get {
                return ResourceManager.GetString("Kkm_DriverInstalled", resourceCulture);
            }
        }
        
        public static string Kkm_DriverRequired {
            get {
                return ResourceManager.GetString("Kkm_DriverRequired", resourceCulture);
            }
        }
        
        public static string Kkm_NoDriversForPrinter {
            get {
                return ResourceManager.GetString("Kkm_NoDriversForPrinter", resourceCulture);
            }
        }
        
        public static string Kkm_PrinterDrivers {
            get {
                return ResourceManager.GetString("Kkm_PrinterDrivers", resourceCulture);
            }
        }
        
        public static string Kkm_SelectCloudCheckoutType {
            get {
                return ResourceManager.GetString("Kkm_SelectCloudCheckoutType", resourceCulture);
            }
        }
        
        public static string Kkm_SelectType {
            get {
                return ResourceManager.GetString("Kkm_SelectType", resourceCulture);
            }
        }
        
        public static string Kkm_ShtrihM {
            get {
                return ResourceManager.GetString("Kkm_ShtrihM", resourceCulture);
            }
        }
        
        public static string Kkm_TypeCloudCheckout {
            get {
                return ResourceManager.GetString("Kkm_TypeCloudCheckout", resourceCulture);
            }
        }
        
        public static string Kkm_TypeKkm {
            get {
                return ResourceManager.GetString("Kkm_TypeKkm", resourceCulture);
            }
        }
        
        public static string Kkm_TypeUpdated {
            get {
                return ResourceManager.GetString("Kkm_TypeUpdated", resourceCulture);
            }
        }
        
        public static string KkmOptions_Commands {
            get {
                return ResourceManager.GetString("KkmOptions_Commands", resourceCulture);
            }
        }
        
        public static string KkmOptions_CopyLastReceipt {
            get {
                return ResourceManager.GetString("KkmOptions_CopyLastReceipt", resourceCulture);
            }
        }
        
        public static string KkmOptions_DriverTest {
            get {
                return ResourceManager.GetString("KkmOptions_DriverTest", resourceCulture);
            }
        }
        
        public static string KkmOptions_OldLoanPayment {
            get {
                return ResourceManager.GetString("KkmOptions_OldLoanPayment", resourceCulture);
            }
        }
        
        public static string KkmOptions_ReportOfd {
            get {
                return ResourceManager.GetString("KkmOptions_ReportOfd", resourceCulture);
            }
        }
        
        public static string KkmOptions_ReportX {
            get {
                return ResourceManager.GetString("KkmOptions_ReportX", resourceCulture);
            }
        }
        
        public static string KkmOptions_Settings {
            get {
                return ResourceManager.GetString("KkmOptions_Settings", resourceCulture);
            }
        }
        
        public static string KkmOptions_Tspiot {
            get {
                return ResourceManager.GetString("KkmOptions_Tspiot", resourceCulture);
            }
        }
        
        public static string KkmOptions_Utilities {
            get {
                return ResourceManager.GetString("KkmOptions_Utilities", resourceCulture);
            }
        }
        
        public static string Main_CashRegisterSettings {
            get {
                return ResourceManager.GetString("Main_CashRegisterSettings", resourceCulture);
            }
        }
        
        public static string Main_CloudCheckoutSettings {
            get {
                return ResourceManager.GetString("Main_CloudCheckoutSettings", resourceCulture);
            }
        }
        
        public static string Main_ConnectionNotEstablished {
            get {
                return ResourceManager.GetString("Main_ConnectionNotEstablished", resourceCulture);
            }
        }
        
        public static string Main_HardwareSettings {
            get {
                return ResourceManager.GetString("Main_HardwareSettings", resourceCulture);
            }
        }
        
        public static string Main_KktErrorTitle {
            get {
                return ResourceManager.GetString("Main_KktErrorTitle", resourceCulture);
            }
        }
        
        public static string Main_KktTitle {
            get {
                return ResourceManager.GetString("Main_KktTitle", resourceCulture);
            }
        }
        
        public static string Main_NewVersionAvailable {
            get {
                return ResourceManager.GetString("Main_NewVersionAvailable", resourceCulture);
            }
        }
        
        public static string Main_NewVersionPrompt {
            get {
                return ResourceManager.GetString("Main_NewVersionPrompt", resourceCulture);
            }
        }
        
        public static string Main_NewVersionTitle {
            get {
                return ResourceManager.GetString("Main_NewVersionTitle", resourceCulture);
            }
        }
        
        public static string Main_PrinterCashDrawerOpen {
            get {
                return ResourceManager.GetString("Main_PrinterCashDrawerOpen", resourceCulture);
            }
        }
        
        public static string Main_PrinterCoverClosed {
            get {
                return ResourceManager.GetString("Main_PrinterCoverClosed", resourceCulture);
            }
        }
        
        public static string Main_PrinterCoverOpen {
            get {
                return ResourceManager.GetString("Main_PrinterCoverOpen", resourceCulture);
            }
        }
        
        public static string Main_PrinterNoPaper {
            get {
                return ResourceManager.GetString("Main_PrinterNoPaper", resourceCulture);
            }
        }
        
        public static string Main_PrinterPaperNearEnd {
            get {
                return ResourceManager.GetString("Main_PrinterPaperNearEnd", resourceCulture);
            }
        }
        
        public static string Main_PrinterPaperPresent {
            get {
                return ResourceManager.GetString("Main_PrinterPaperPresent", resourceCulture);
            }
        }
        
        public static string Main_PrinterStatus {
            get {
                return ResourceManager.GetString("Main_PrinterStatus", resourceCulture);
            }
        }
        
        public static string Main_ReloadPage {
            get {
                return ResourceManager.GetString("Main_ReloadPage", resourceCulture);
            }
        }
        
        public static string Main_ServiceConnected {
            get {
                return ResourceManager.GetString("Main_ServiceConnected", resourceCulture);
            }
        }
        
        public static string Main_ServiceConnectionError {
            get {
                return ResourceManager.GetString("Main_ServiceConnectionError", resourceCulture);
            }
        }
        
        public static string Main_TitleCloudShop {
            get {
                return ResourceManager.GetString("Main_TitleCloudShop", resourceCulture);
            }
        }
        
        public static string Ofd_ErrorDocumentNumber {
            get {
                return ResourceManager.GetString("Ofd_ErrorDocumentNumber", resourceCulture);
            }
        }
        
        public static string Ofd_ErrorFnCommand {
            get {
                return ResourceManager.GetString("Ofd_ErrorFnCommand", resourceCulture);
            }
        }
        
        public static string Ofd_FirstNotSentDateTime {
            get {
                return ResourceManager.GetString("Ofd_FirstNotSentDateTime", resourceCulture);
            }
        }
        
        public static string Ofd_FirstNotSentNumber {
            get {
                return ResourceManager.GetString("Ofd_FirstNotSentNumber", resourceCulture);
            }
        }
        
        public static string Ofd_FnErrorCode {
            get {
                return ResourceManager.GetString("Ofd_FnErrorCode", resourceCulture);
            }
        }
        
        public static string Ofd_FnErrorText {
            get {
                return ResourceManager.GetString("Ofd_FnErrorText", resourceCulture);
            }
        }
        
        public static string Ofd_FnNoErrors {
            get {
                return ResourceManager.GetString("Ofd_FnNoErrors", resourceCulture);
            }
        }
        
        public static string Ofd_NetworkErrorCode {
            get {
                return ResourceManager.GetString("Ofd_NetworkErrorCode", resourceCulture);
            }
        }
        
        public static string Ofd_NetworkErrorText {
            get {
                return ResourceManager.GetString("Ofd_NetworkErrorText", resourceCulture);
            }
        }
        
        public static string Ofd_NetworkNoErrors {
            get {
                return ResourceManager.GetString("Ofd_NetworkNoErrors", resourceCulture);
            }
        }
        
        public static string Ofd_NotSentCount {
            get {
                return ResourceManager.GetString("Ofd_NotSentCount", resourceCulture);
            }
        }
        
        public static string Ofd_OfdErrorCode {
            get {
                return ResourceManager.GetString("Ofd_OfdErrorCode", resourceCulture);
            }
        }
        
        public static string Ofd_OfdErrorText {
            get {
                return ResourceManager.GetString("Ofd_OfdErrorText", resourceCulture);
            }
        }
        
        public static string Ofd_OfdNoErrors {
            get {
                return ResourceManager.GetString("Ofd_OfdNoErrors", resourceCulture);
            }
        }
        
        public static string Ofd_ReportFailed {
            get {
                return ResourceManager.GetString("Ofd_ReportFailed", resourceCulture);
            }
        }
        
        public static string Ofd_ReportFailedWithData {
            get {
                return ResourceManager.GetString("Ofd_ReportFailedWithData", resourceCulture);
            }
        }
        
        public static string Ofd_ReportTitle {
            get {
                return ResourceManager.GetString("Ofd_ReportTitle", resourceCulture);
            }
        }
        
        public static string Result_Error {
            get {
                return ResourceManager.GetString("Result_Error", resourceCulture);
            }
        }
        
        public static string Result_Failure {
            get {
                return ResourceManager.GetString("Result_Failure", resourceCulture);
            }
        }
        
        public static string Result_Success {
            get {
                return ResourceManager.GetString("Result_Success", resourceCulture);
            }
        }
        
        public static string Sber_Busy {
            get {
                return ResourceManager.GetString("Sber_Busy", resourceCulture);
            }
        }
        
        public static string Sber_Error {
            get {
                return ResourceManager.GetString("Sber_Error", resourceCulture);
            }
        }
        
        public static string Sber_PinpadBusy {
            get {
                return ResourceManager.GetString("Sber_PinpadBusy", resourceCulture);
            }
        }
        
        public static string Sber_Timeout {
            get {
                return ResourceManager.GetString("Sber_Timeout", resourceCulture);
            }
        }
        
        public static string Sber_UserCancel {
            get {
                return ResourceManager.GetString("Sber_UserCancel", resourceCulture);
            }
        }
        
        public static string Shtrih_DescriptionNotFound {
            get {
                return ResourceManager.GetString("Shtrih_DescriptionNotFound", resourceCulture);
            }
        }
        
        public static string Shtrih_FnCryptoExhausted {
            get {
                return ResourceManager.GetString("Shtrih_FnCryptoExhausted", resourceCulture);
            }
        }
        
        public static string Shtrih_FnCryptoUrgent {
            get {
                return ResourceManager.GetString("Shtrih_FnCryptoUrgent", resourceCulture);
            }
        }
        
        public static string Shtrih_FnMemoryOverflow {
            get {
                return ResourceManager.GetString("Shtrih_FnMemoryOverflow", resourceCulture);
            }
        }
        
        public static string Shtrih_FnOfdTimeout {
            get {
                return ResourceManager.GetString("Shtrih_FnOfdTimeout", resourceCulture);
            }
        }
        
        public static string Shtrih_NetConnected {
            get {
                return ResourceManager.GetString("Shtrih_NetConnected", resourceCulture);
            }
        }
        
        public static string Shtrih_NetNoIp {
            get {
                return ResourceManager.GetString("Shtrih_NetNoIp", resourceCulture);
            }
        }
        
        public static string Shtrih_NetNotIpPacket {
            get {
                return ResourceManager.GetString("Shtrih_NetNotIpPacket", resourceCulture);
            }
        }
        
        public static string Shtrih_NetPingFailed {
            get {
                return ResourceManager.GetString("Shtrih_NetPingFailed", resourceCulture);
            }
        }
        
        public static string Shtrih_NetRawSocket {
            get {
                return ResourceManager.GetString("Shtrih_NetRawSocket", resourceCulture);
            }
        }
        
        public static string Shtrih_NetTimeout {
            get {
                return ResourceManager.GetString("Shtrih_NetTimeout", resourceCulture);
            }
        }
        
        public static string Shtrih_NetZeroIp {
            get {
                return ResourceManager.GetString("Shtrih_NetZeroIp", resourceCulture);
            }
        }
        
        public static string Tspiot_Host {
            get {
                return ResourceManager.GetString("Tspiot_Host", resourceCulture);
            }
        }
        
        public static string Tspiot_Port {
            get {
                return ResourceManager.GetString("Tspiot_Port", resourceCulture);
            }
        }
        
        public static string Tspiot_RequestError {
            get {
                return ResourceManager.GetString("Tspiot_RequestError", resourceCulture);
            }
        }
        
        public static string Tspiot_Title {
            get {
                return ResourceManager.GetString("Tspiot_Title", resourceCulture);
            }
        }
        
        public static string Tspiot_ValidationFailed {
            get {
                return ResourceManager.GetString("Tspiot_ValidationFailed", resourceCulture);
            }
        }
        
        public static string Update_CloseConfirm {
            get {
                return ResourceManager.GetString("Update_CloseConfirm", resourceCulture);
            }
        }
        
        public static string Update_Downloading {
            get {
                return ResourceManager.GetString("Update_Downloading", resourceCulture);
            }
        }
        
        public static string Update_DownloadingDriver {
            get {
                return ResourceManager.GetString("Update_DownloadingDriver", resourceCulture);
            }
        }
        
        public static string Update_DownloadingUpdate {
            get {
                return ResourceManager.GetString("Update_DownloadingUpdate", resourceCulture);
            }
        }
        
        public static string Update_NoConnection {
            get {
                return ResourceManager.GetString("Update_NoConnection", resourceCulture);
            }
        }
        
        public static string Update_PrinterTypeUnknown {
            get {
                return ResourceManager.GetString("Update_PrinterTypeUnknown", resourceCulture);
            }
        }
        
        public static string Update_Progress {
            get {
                return ResourceManager.GetString("Update_Progress", resourceCulture);
            }
        }
        
        public static string Update_RemainingTime {
            get {
                return ResourceManager.GetString("Update_RemainingTime", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
