namespace ControlCenter.Dialogs
{
    /// <summary>
    /// The domain operation log's column headers and messages (the other half of UIText, beside the
    /// display names in DomainOperationLogViewModel.cs).
    /// </summary>
    public partial class UIText
    {
        public static string LogId { get { return "Log ID"; } }
        public static string AuthorName { get { return "Author"; } }
        public static string TargetType { get { return "Target type"; } }
        public static string TargetName { get { return "Target"; } }
        public static string OperationType { get { return "Operation type"; } }
        public static string Time { get { return "Time"; } }
        public static string Description { get { return "Description"; } }
        public static string FailedtoShowLogContent { get { return "The log cannot be shown. "; } }
        public static string InputResponseResultIsFailure { get { return "The server reported a failure."; } }
        public static string InputNotPermission { get { return "You have no permission to read it."; } }
        public static string FailedToPerformOperationDueToMissingModuleCode { get { return "The operation failed: a module code is missing."; } }
        public static string LogCountPrefix { get { return "Only "; } }
        public static string LogCountSuffix { get { return " log entries were received."; } }
        public static string ContinueToPopUpWarningMessageFromNow { get { return " This warning will show again."; } }
        public static string Fail_NoContentWillConvertToExcelFormat { get { return "There is nothing to export."; } }
        public static string Fail_ExportFile { get { return "The file could not be exported."; } }
        public static string HaveNoLogFromDomain { get { return "The domain has no log entries."; } }
    }
}
