namespace GallaVan.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.3.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection LocalAccessDirectory {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["LocalAccessDirectory"]));
            }
            set {
                this["LocalAccessDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection DcoAccessDirectory {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["DcoAccessDirectory"]));
            }
            set {
                this["DcoAccessDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection USBDirectory {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["USBDirectory"]));
            }
            set {
                this["USBDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DisplayMethod {
            get {
                return ((int)(this["DisplayMethod"]));
            }
            set {
                this["DisplayMethod"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection FavoriteList {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["FavoriteList"]));
            }
            set {
                this["FavoriteList"] = value;
            }
        }
    }
}
