namespace Resources {
    using System.Reflection;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    public class DevExpress_Web_ASPxEditors_v11_1 {
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        internal DevExpress_Web_ASPxEditors_v11_1() {
        }
        
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager manager = new System.Resources.ResourceManager("Resources.DevExpress_Web_ASPxEditors_v11_1", typeof(DevExpress_Web_ASPxEditors_v11_1).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }
        
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ASPxEditorsStringId_Calendar_Cancel {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.Calendar_Cancel", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_Calendar_Clear {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.Calendar_Clear", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_Calendar_OK {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.Calendar_OK", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_Calendar_Today {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.Calendar_Today", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_Captcha_DefaultErrorText {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.Captcha_DefaultErrorText", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_Captcha_DefaultImageAlternateText {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.Captcha_DefaultImageAlternateText", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_Captcha_DefaultTextBoxLabelText {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.Captcha_DefaultTextBoxLabelText", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_Captcha_RefreshText {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.Captcha_RefreshText", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_CheckBox_Checked {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.CheckBox_Checked", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_CheckBox_Unchecked {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.CheckBox_Unchecked", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_CheckBox_Undefined {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.CheckBox_Undefined", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_DefaultErrorText {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.DefaultErrorText", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_FilterConrol_Empty {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterConrol_Empty", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterConrol_EmptyEnter {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterConrol_EmptyEnter", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_FilterControl_AddCondition {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_AddCondition", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_AddConditionHint {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_AddConditionHint", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_AddGroup {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_AddGroup", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_AddValueHint {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_AddValueHint", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_BetweenAnd {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_BetweenAnd", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_Cancel {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_Cancel", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_ClauseType {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_ClauseType", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_ClearFilter {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_ClearFilter", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_GroupType {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_GroupType", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_Not {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_Not", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_OK {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_OK", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_PopupHeaderText {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_PopupHeaderText", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_Remove {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_Remove", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_RemoveConditionHint {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_RemoveConditionHint", resourceCulture);
            }
        }

        public static string ASPxEditorsStringId_FilterControl_ShowFilterControl {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.FilterControl_ShowFilterControl", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_RegExValidationErrorText {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.RegExValidationErrorText", resourceCulture);
            }
        }
        
        public static string ASPxEditorsStringId_RequiredFieldErrorText {
            get {
                return ResourceManager.GetString("ASPxEditorsStringId.RequiredFieldErrorText", resourceCulture);
            }
        }
    }
}
