using System.Configuration;

namespace TaxDeed.WPF.Properties
{
    // Generated from Settings.settings: the user settings that the client reads and writes.
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AllowBlankSearchText { get { return (bool)this["AllowBlankSearchText"]; } set { this["AllowBlankSearchText"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CheckPrinter { get { return (string)this["CheckPrinter"]; } set { this["CheckPrinter"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CheckRequestSearchCaseNumbers { get { return (bool)this["CheckRequestSearchCaseNumbers"]; } set { this["CheckRequestSearchCaseNumbers"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ConnectionLogin { get { return (string)this["ConnectionLogin"]; } set { this["ConnectionLogin"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ConnectionName { get { return (string)this["ConnectionName"]; } set { this["ConnectionName"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public double DocImageWindowHeight { get { return (double)this["DocImageWindowHeight"]; } set { this["DocImageWindowHeight"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public double DocImageWindowLeft { get { return (double)this["DocImageWindowLeft"]; } set { this["DocImageWindowLeft"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DocImageWindowMaximised { get { return (bool)this["DocImageWindowMaximised"]; } set { this["DocImageWindowMaximised"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public double DocImageWindowTop { get { return (double)this["DocImageWindowTop"]; } set { this["DocImageWindowTop"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public double DocImageWindowWidth { get { return (double)this["DocImageWindowWidth"]; } set { this["DocImageWindowWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue("400")]
        public double DocumentColWidth { get { return (double)this["DocumentColWidth"]; } set { this["DocumentColWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExpandSearchGridRows { get { return (bool)this["ExpandSearchGridRows"]; } set { this["ExpandSearchGridRows"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FeeExportPath { get { return (string)this["FeeExportPath"]; } set { this["FeeExportPath"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FeeImportPath { get { return (string)this["FeeImportPath"]; } set { this["FeeImportPath"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ImagePrinter { get { return (string)this["ImagePrinter"]; } set { this["ImagePrinter"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LabelPrinter { get { return (string)this["LabelPrinter"]; } set { this["LabelPrinter"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public double MainWindowHeight { get { return (double)this["MainWindowHeight"]; } set { this["MainWindowHeight"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public double MainWindowLeft { get { return (double)this["MainWindowLeft"]; } set { this["MainWindowLeft"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MainWindowMaximised { get { return (bool)this["MainWindowMaximised"]; } set { this["MainWindowMaximised"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public double MainWindowTop { get { return (double)this["MainWindowTop"]; } set { this["MainWindowTop"] = value; } }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public double MainWindowWidth { get { return (double)this["MainWindowWidth"]; } set { this["MainWindowWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue("150")]
        public double ParamterRowHeight { get { return (double)this["ParamterRowHeight"]; } set { this["ParamterRowHeight"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ReceiptSearchCaseNumbers { get { return (bool)this["ReceiptSearchCaseNumbers"]; } set { this["ReceiptSearchCaseNumbers"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ReportExportPath { get { return (string)this["ReportExportPath"]; } set { this["ReportExportPath"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ReportImportPath { get { return (string)this["ReportImportPath"]; } set { this["ReportImportPath"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ReportPrinter { get { return (string)this["ReportPrinter"]; } set { this["ReportPrinter"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowSummaryFees { get { return (bool)this["ShowSummaryFees"]; } set { this["ShowSummaryFees"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SkipReportScreenCache { get { return (bool)this["SkipReportScreenCache"]; } set { this["SkipReportScreenCache"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseWindowsLogin { get { return (bool)this["UseWindowsLogin"]; } set { this["UseWindowsLogin"] = value; } }
    }
}
