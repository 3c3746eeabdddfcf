// The strongly typed access to Resources.resx (the program's texts), in the form the resource
// class generator writes.
namespace LanleTia.Properties {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanleTia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Control_AboutSubTitle {
            get {
                return ResourceManager.GetString("Control_AboutSubTitle", resourceCulture);
            }
        }

        internal static string Control_AdministrativeSetupTitle {
            get {
                return ResourceManager.GetString("Control_AdministrativeSetupTitle", resourceCulture);
            }
        }

        internal static string Control_BTBatch {
            get {
                return ResourceManager.GetString("Control_BTBatch", resourceCulture);
            }
        }

        internal static string Control_BarTenderBatchDescription {
            get {
                return ResourceManager.GetString("Control_BarTenderBatchDescription", resourceCulture);
            }
        }

        internal static string Control_BarTenderLabelFormatDescription {
            get {
                return ResourceManager.GetString("Control_BarTenderLabelFormatDescription", resourceCulture);
            }
        }

        internal static string Control_BarTenderXMLScriptDescription {
            get {
                return ResourceManager.GetString("Control_BarTenderXMLScriptDescription", resourceCulture);
            }
        }

        internal static string Control_DateModified {
            get {
                return ResourceManager.GetString("Control_DateModified", resourceCulture);
            }
        }

        internal static string Control_DefaultTitle {
            get {
                return ResourceManager.GetString("Control_DefaultTitle", resourceCulture);
            }
        }

        internal static string Control_EnterLocation {
            get {
                return ResourceManager.GetString("Control_EnterLocation", resourceCulture);
            }
        }

        internal static string Control_Error {
            get {
                return ResourceManager.GetString("Control_Error", resourceCulture);
            }
        }

        internal static string Control_FileSize {
            get {
                return ResourceManager.GetString("Control_FileSize", resourceCulture);
            }
        }

        internal static string Control_Folder {
            get {
                return ResourceManager.GetString("Control_Folder", resourceCulture);
            }
        }

        internal static string Control_Information {
            get {
                return ResourceManager.GetString("Control_Information", resourceCulture);
            }
        }

        internal static string Control_LabelFormat {
            get {
                return ResourceManager.GetString("Control_LabelFormat", resourceCulture);
            }
        }

        internal static string Control_MainWindowTitle {
            get {
                return ResourceManager.GetString("Control_MainWindowTitle", resourceCulture);
            }
        }

        internal static string Control_MessageReport {
            get {
                return ResourceManager.GetString("Control_MessageReport", resourceCulture);
            }
        }

        internal static string Control_NavigatorLoadingMessage {
            get {
                return ResourceManager.GetString("Control_NavigatorLoadingMessage", resourceCulture);
            }
        }

        internal static string Control_Print {
            get {
                return ResourceManager.GetString("Control_Print", resourceCulture);
            }
        }

        internal static string Control_PrintCompleted {
            get {
                return ResourceManager.GetString("Control_PrintCompleted", resourceCulture);
            }
        }

        internal static string Control_PrintPreviewTitle {
            get {
                return ResourceManager.GetString("Control_PrintPreviewTitle", resourceCulture);
            }
        }

        internal static string Control_PrintSiteDefaultSeed {
            get {
                return ResourceManager.GetString("Control_PrintSiteDefaultSeed", resourceCulture);
            }
        }

        internal static string Control_Run {
            get {
                return ResourceManager.GetString("Control_Run", resourceCulture);
            }
        }

        internal static string Control_RunBtBatch {
            get {
                return ResourceManager.GetString("Control_RunBtBatch", resourceCulture);
            }
        }

        internal static string Control_RunBtBatchDescription {
            get {
                return ResourceManager.GetString("Control_RunBtBatchDescription", resourceCulture);
            }
        }

        internal static string Control_Warning {
            get {
                return ResourceManager.GetString("Control_Warning", resourceCulture);
            }
        }

        internal static string Control_XMLScript {
            get {
                return ResourceManager.GetString("Control_XMLScript", resourceCulture);
            }
        }

        internal static string Language_SystemDefault {
            get {
                return ResourceManager.GetString("Language_SystemDefault", resourceCulture);
            }
        }

        internal static string Message_CantStartBarTender {
            get {
                return ResourceManager.GetString("Message_CantStartBarTender", resourceCulture);
            }
        }

        internal static string Message_CommandLineRootFolderNotFound {
            get {
                return ResourceManager.GetString("Message_CommandLineRootFolderNotFound", resourceCulture);
            }
        }

        internal static string Message_InvalidBarTenderVersion {
            get {
                return ResourceManager.GetString("Message_InvalidBarTenderVersion", resourceCulture);
            }
        }

        internal static string Message_NavigationToFileFailed {
            get {
                return ResourceManager.GetString("Message_NavigationToFileFailed", resourceCulture);
            }
        }

        internal static string Message_NavigationToFolderFailed {
            get {
                return ResourceManager.GetString("Message_NavigationToFolderFailed", resourceCulture);
            }
        }

        internal static string Message_NoBrowserItemsFound {
            get {
                return ResourceManager.GetString("Message_NoBrowserItemsFound", resourceCulture);
            }
        }

        internal static string Message_NoSearchItemsFound {
            get {
                return ResourceManager.GetString("Message_NoSearchItemsFound", resourceCulture);
            }
        }

        internal static string Message_PrintingStatus {
            get {
                return ResourceManager.GetString("Message_PrintingStatus", resourceCulture);
            }
        }

        internal static string Message_RestartRequired {
            get {
                return ResourceManager.GetString("Message_RestartRequired", resourceCulture);
            }
        }

        internal static string Message_RunBtBatchStatus {
            get {
                return ResourceManager.GetString("Message_RunBtBatchStatus", resourceCulture);
            }
        }

        internal static string Message_RunXmlScriptStatus {
            get {
                return ResourceManager.GetString("Message_RunXmlScriptStatus", resourceCulture);
            }
        }

        internal static string Message_Searching {
            get {
                return ResourceManager.GetString("Message_Searching", resourceCulture);
            }
        }

        internal static string Message_Unknown {
            get {
                return ResourceManager.GetString("Message_Unknown", resourceCulture);
            }
        }
    }
}
