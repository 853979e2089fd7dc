namespace DLPConsoleWPF.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FullMetadata {
            get {
                return ((bool)(this["FullMetadata"]));
            }
            set {
                this["FullMetadata"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ConfirmExit {
            get {
                return ((bool)(this["ConfirmExit"]));
            }
            set {
                this["ConfirmExit"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ConfirmScanStop {
            get {
                return ((bool)(this["ConfirmScanStop"]));
            }
            set {
                this["ConfirmScanStop"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UseOldData {
            get {
                return ((bool)(this["UseOldData"]));
            }
            set {
                this["UseOldData"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ExtractArchives {
            get {
                return ((bool)(this["ExtractArchives"]));
            }
            set {
                this["ExtractArchives"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AnalizeExe {
            get {
                return ((bool)(this["AnalizeExe"]));
            }
            set {
                this["AnalizeExe"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DeleteAfterScan {
            get {
                return ((bool)(this["DeleteAfterScan"]));
            }
            set {
                this["DeleteAfterScan"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ScanRecicleBin {
            get {
                return ((bool)(this["ScanRecicleBin"]));
            }
            set {
                this["ScanRecicleBin"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ScanTemp {
            get {
                return ((bool)(this["ScanTemp"]));
            }
            set {
                this["ScanTemp"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ScanBrowserCache {
            get {
                return ((bool)(this["ScanBrowserCache"]));
            }
            set {
                this["ScanBrowserCache"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ScanWindowFolder {
            get {
                return ((bool)(this["ScanWindowFolder"]));
            }
            set {
                this["ScanWindowFolder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int PreffixSize {
            get {
                return ((int)(this["PreffixSize"]));
            }
            set {
                this["PreffixSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int SufixSize {
            get {
                return ((int)(this["SufixSize"]));
            }
            set {
                this["SufixSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultLogin {
            get {
                return ((string)(this["DefaultLogin"]));
            }
            set {
                this["DefaultLogin"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultPassword {
            get {
                return ((string)(this["DefaultPassword"]));
            }
            set {
                this["DefaultPassword"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Scans")]
        public string ScansFolder {
            get {
                return ((string)(this["ScansFolder"]));
            }
            set {
                this["ScansFolder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("sa")]
        public string DefaultDBLogin {
            get {
                return ((string)(this["DefaultDBLogin"]));
            }
            set {
                this["DefaultDBLogin"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("YOUR_DB_PASSWORD")]
        public string DefaultDBPassword {
            get {
                return ((string)(this["DefaultDBPassword"]));
            }
            set {
                this["DefaultDBPassword"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("localhost")]
        public string DefaultDBServer {
            get {
                return ((string)(this["DefaultDBServer"]));
            }
            set {
                this["DefaultDBServer"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsDefaultIntegratedCredentials {
            get {
                return ((bool)(this["IsDefaultIntegratedCredentials"]));
            }
            set {
                this["IsDefaultIntegratedCredentials"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection PatternDefaultSelectionCollection {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["PatternDefaultSelectionCollection"]));
            }
            set {
                this["PatternDefaultSelectionCollection"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsHelpVisible {
            get {
                return ((bool)(this["IsHelpVisible"]));
            }
            set {
                this["IsHelpVisible"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3334")]
        public int ScannerPortInNetworkMode {
            get {
                return ((int)(this["ScannerPortInNetworkMode"]));
            }
            set {
                this["ScannerPortInNetworkMode"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3335")]
        public int ScannerPortInAppletMode {
            get {
                return ((int)(this["ScannerPortInAppletMode"]));
            }
            set {
                this["ScannerPortInAppletMode"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OtherPSPSLocations {
            get {
                return ((string)(this["OtherPSPSLocations"]));
            }
            set {
                this["OtherPSPSLocations"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int ScannerHostQueue {
            get {
                return ((int)(this["ScannerHostQueue"]));
            }
            set {
                this["ScannerHostQueue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int ScannerTotalQueue {
            get {
                return ((int)(this["ScannerTotalQueue"]));
            }
            set {
                this["ScannerTotalQueue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ScannerSelfDelete {
            get {
                return ((bool)(this["ScannerSelfDelete"]));
            }
            set {
                this["ScannerSelfDelete"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RiskH1 {
            get {
                return ((int)(this["RiskH1"]));
            }
            set {
                this["RiskH1"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int RiskH2 {
            get {
                return ((int)(this["RiskH2"]));
            }
            set {
                this["RiskH2"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RiskM1 {
            get {
                return ((int)(this["RiskM1"]));
            }
            set {
                this["RiskM1"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int RiskM2 {
            get {
                return ((int)(this["RiskM2"]));
            }
            set {
                this["RiskM2"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int RiskL1 {
            get {
                return ((int)(this["RiskL1"]));
            }
            set {
                this["RiskL1"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50000")]
        public int RiskL2 {
            get {
                return ((int)(this["RiskL2"]));
            }
            set {
                this["RiskL2"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Bub_StartCount {
            get {
                return ((int)(this["Bub_StartCount"]));
            }
            set {
                this["Bub_StartCount"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Bub_HelpActivated {
            get {
                return ((bool)(this["Bub_HelpActivated"]));
            }
            set {
                this["Bub_HelpActivated"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Bub_SystemSettingsActivated {
            get {
                return ((bool)(this["Bub_SystemSettingsActivated"]));
            }
            set {
                this["Bub_SystemSettingsActivated"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Bub_ReprofileCellActivated {
            get {
                return ((bool)(this["Bub_ReprofileCellActivated"]));
            }
            set {
                this["Bub_ReprofileCellActivated"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Bub_FirstScanCreated {
            get {
                return ((bool)(this["Bub_FirstScanCreated"]));
            }
            set {
                this["Bub_FirstScanCreated"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Bub_FirstBinocularClicked {
            get {
                return ((bool)(this["Bub_FirstBinocularClicked"]));
            }
            set {
                this["Bub_FirstBinocularClicked"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Bub_DetailsPageWasOpened {
            get {
                return ((bool)(this["Bub_DetailsPageWasOpened"]));
            }
            set {
                this["Bub_DetailsPageWasOpened"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Bub_DetailsPageWasPopulated {
            get {
                return ((bool)(this["Bub_DetailsPageWasPopulated"]));
            }
            set {
                this["Bub_DetailsPageWasPopulated"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MultiThreadProcessing {
            get {
                return ((bool)(this["MultiThreadProcessing"]));
            }
            set {
                this["MultiThreadProcessing"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int SlowFileTimeout {
            get {
                return ((int)(this["SlowFileTimeout"]));
            }
            set {
                this["SlowFileTimeout"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double Left {
            get {
                return ((double)(this["Left"]));
            }
            set {
                this["Left"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double Top {
            get {
                return ((double)(this["Top"]));
            }
            set {
                this["Top"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double Width {
            get {
                return ((double)(this["Width"]));
            }
            set {
                this["Width"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double Height {
            get {
                return ((double)(this["Height"]));
            }
            set {
                this["Height"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WindowState {
            get {
                return ((int)(this["WindowState"]));
            }
            set {
                this["WindowState"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SettingsLeft {
            get {
                return ((double)(this["SettingsLeft"]));
            }
            set {
                this["SettingsLeft"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SettingsTop {
            get {
                return ((double)(this["SettingsTop"]));
            }
            set {
                this["SettingsTop"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SettingsWidth {
            get {
                return ((double)(this["SettingsWidth"]));
            }
            set {
                this["SettingsWidth"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SettingsHeight {
            get {
                return ((double)(this["SettingsHeight"]));
            }
            set {
                this["SettingsHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SettingsCriteriaColumnWidth {
            get {
                return ((double)(this["SettingsCriteriaColumnWidth"]));
            }
            set {
                this["SettingsCriteriaColumnWidth"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int CheckOfflineTimeout {
            get {
                return ((int)(this["CheckOfflineTimeout"]));
            }
            set {
                this["CheckOfflineTimeout"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("7")]
        public int CheckAccessDeniedTimeout {
            get {
                return ((int)(this["CheckAccessDeniedTimeout"]));
            }
            set {
                this["CheckAccessDeniedTimeout"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public ulong MaxHitsPerFileForPattern {
            get {
                return ((ulong)(this["MaxHitsPerFileForPattern"]));
            }
            set {
                this["MaxHitsPerFileForPattern"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public ulong MaxCutOffFilesForPattern {
            get {
                return ((ulong)(this["MaxCutOffFilesForPattern"]));
            }
            set {
                this["MaxCutOffFilesForPattern"] = value;
            }
        }
    }
}
