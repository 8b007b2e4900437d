namespace Evvinor.Plugin.DeviceVideo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.ArrayList ColumnHeaders {
            get {
                return ((global::System.Collections.ArrayList)(this["ColumnHeaders"]));
            }
            set {
                this["ColumnHeaders"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.ArrayList ColumnHeaderSize {
            get {
                return ((global::System.Collections.ArrayList)(this["ColumnHeaderSize"]));
            }
            set {
                this["ColumnHeaderSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("76")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double VideoImageHeaderSize {
            get {
                return ((double)(this["VideoImageHeaderSize"]));
            }
            set {
                this["VideoImageHeaderSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int VideoThumbnailType {
            get {
                return ((int)(this["VideoThumbnailType"]));
            }
            set {
                this["VideoThumbnailType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int VideoListViewType {
            get {
                return ((int)(this["VideoListViewType"]));
            }
            set {
                this["VideoListViewType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("187.5")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double VideoDayThumbnailSize {
            get {
                return ((double)(this["VideoDayThumbnailSize"]));
            }
            set {
                this["VideoDayThumbnailSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("187.5")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double VideoMonthThumbnailSize {
            get {
                return ((double)(this["VideoMonthThumbnailSize"]));
            }
            set {
                this["VideoMonthThumbnailSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("187.5")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double VideoYearThumbnailSize {
            get {
                return ((double)(this["VideoYearThumbnailSize"]));
            }
            set {
                this["VideoYearThumbnailSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("187.5")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double VideoFolderThumbnailSize {
            get {
                return ((double)(this["VideoFolderThumbnailSize"]));
            }
            set {
                this["VideoFolderThumbnailSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool VideoDayThumbnailSortKind {
            get {
                return ((bool)(this["VideoDayThumbnailSortKind"]));
            }
            set {
                this["VideoDayThumbnailSortKind"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool VideoOtherThumbnailSortKind {
            get {
                return ((bool)(this["VideoOtherThumbnailSortKind"]));
            }
            set {
                this["VideoOtherThumbnailSortKind"] = value;
            }
        }
    }
}
