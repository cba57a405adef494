using App.Views;
using ControlCenter.Dialogs;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;

internal sealed class DomainOperationLogViewModel : INotifyPropertyChanged
{
    #region Fields

    /// <summary>
    /// Until ResetFilters runs, the enum filters hold their default values, which may not be All.
    /// Null strings are sent as empty strings.
    /// </summary>
    private string _authorName = null;
    private IList<TargetTypeEntry> _targetTypeEntries = null;
    private AuditTargetType _targetType;
    private string _targetName = null;
    private IList<ProductOption> _operationEntries = null;
    private AuditActionType _operation;
    private IList<LicenseOption> _resultEntries = null;
    private AuditResult _result;
    /// <summary>
    /// Both dates default to today, which gives a one-day query window.
    /// </summary>
    private DateTime _fromDate = DateTime.Today;
    private DateTime _toDate = DateTime.Today;
    private RelayCommand _queryCommand = null;
    private RelayCommand _exportCommand = null;
    private RelayCommand _showAuthorHistoryCommand = null;
    private RelayCommand _showTargetHistoryCommand = null;
    private ObservableCollection<DomainOperationLog> _domainOperationLogsList = new ObservableCollection<DomainOperationLog>();
    /// <summary>
    /// Starts as an empty log, not null. CanShowHistory is false for it only if its ids default to
    /// 0.
    /// </summary>
    private DomainOperationLog _selectedDomainOperationLog = new DomainOperationLog();
    /// <summary>
    /// Each map serves two purposes: it feeds the filter ComboBoxes, and it turns server enum
    /// values into display text. Every map needs a NoValue entry, because HandleLoadResponse
    /// indexes it directly for unknown values.
    /// </summary>
    private Dictionary<AuditTargetType, string> _targetTypeToDisplayNameMap = new Dictionary<AuditTargetType, string>
    {
        { AuditTargetType.NoValue, string.Empty },
        { AuditTargetType.All, UIText.Founded_String },
        { AuditTargetType.Machine, UIText.Machine_String },
        { AuditTargetType.Domain, UIText.Domain_String },
        { AuditTargetType.FirewallPolicy, UIText.FirewallPolicy_String },
        { AuditTargetType.FirewallRule, UIText.FirewallRule_String },
        { AuditTargetType.Folder, UIText.Folder_String },
        { AuditTargetType.Group, UIText.Group_String },
        { AuditTargetType.User, UIText.User_String },
        { AuditTargetType.RoutingRule, UIText.RoutingRule_String }
    };
    private Dictionary<AuditActionType, string> _operationToDisplayNameMap = new Dictionary<AuditActionType, string>
    {
        { AuditActionType.NoValue, string.Empty },
        { AuditActionType.All, UIText.Founded_String },
        { AuditActionType.AbortUpdate, UIText.AbortUpdate_String },
        { AuditActionType.RegisterDeviceLicense, UIText.RegisterDeviceLicense_String },
        { AuditActionType.RegisterDomainLicense, UIText.RegisterDomainLicense_String },
        { AuditActionType.ActivateTwoFactorAuthentication, UIText.ActivateTwoFactorAuthentication_String },
        { AuditActionType.AddDevice, UIText.AddDevice_String },
        { AuditActionType.AddFirewallPolicyAssociation, UIText.AddFireWallPolicyAssociation_String },
        { AuditActionType.AddFirewallRule, UIText.AddFirewallRule_String },
        { AuditActionType.AddRoutingRule, UIText.AddRoutingRule_String },
        { AuditActionType.AddUserToGroup, UIText.AddUserToGroup_String },
        { AuditActionType.UserJoinToDomain, UIText.UserJoinToDomain_String },
        { AuditActionType.Login, UIText.Login_String },
        { AuditActionType.Logout, UIText.Logout_String },
        { AuditActionType.AddFirewallPolicy, UIText.AddFirewallPolicy_String },
        { AuditActionType.AddFolder, UIText.AddFolder_String },
        { AuditActionType.AddGroup, UIText.AddGroup_String },
        { AuditActionType.AddPermission, UIText.AddPermission_String },
        { AuditActionType.AddUser, UIText.AddUser_String },
        { AuditActionType.UnregisterDeviceLicense, UIText.UnregisterDeviceLicense_String },
        { AuditActionType.UnregisterDomainLicense, UIText.UnregisterDomainLicense_String },
        { AuditActionType.DeactivateTwoFactorAuthentication, UIText.DeactivateTwoFactorAuthentication_String },
        { AuditActionType.RemoveFirewallPolicy, UIText.RemoveFirewallPolicy_String },
        { AuditActionType.RemoveFolder, UIText.RemoveFolder_String },
        { AuditActionType.RemoveGroup, UIText.RemoveGroup_String },
        { AuditActionType.RemoveUser, UIText.RemoveUser_String },
        { AuditActionType.EditDeviceGeolocation, UIText.EditDeviceGeolocation_String },
        { AuditActionType.EditDeviceNotes, UIText.EditDeviceNotes_String },
        { AuditActionType.EditDomainOptions, UIText.EditDomainOptions_String },
        { AuditActionType.EditDomain, UIText.EditDomain_String },
        { AuditActionType.EditFirewallDefaultAction, UIText.EditFirewallDefaultAction_String },
        { AuditActionType.EditFirewallPolicyAssociation, UIText.EditFireWallPolicyAssociation_String },
        { AuditActionType.EditFirewallRule, UIText.EditFirewallRule_String },
        { AuditActionType.EditRuntimeRequireUserAuthorization, UIText.EditRuntimeRequireUserAuthorization_String },
        { AuditActionType.EditDeviceCanRequestAssistance, UIText.EditDeviceCanRequestAssistance_String },
        { AuditActionType.EditUserCanReceiveAssistanceRequest, UIText.EditUserCanReceiveAssistanceRequest_String },
        { AuditActionType.EditPermission, UIText.EditPermission_String },
        { AuditActionType.EditRoutingRule, UIText.EditRoutingRule_String },
        { AuditActionType.EditUserExpirationDate, UIText.EditUserExpirationDate_String },
        { AuditActionType.EditUserForceTwoFactorActivation, UIText.EditUserForceTwoFactorActivation_String },
        { AuditActionType.EditUserPassword, UIText.EditUserPassword_String },
        { AuditActionType.EditUser, UIText.EditUser_String },
        { AuditActionType.ImportFirewallPolicy, UIText.ImportFirewallPolicy_String },
        { AuditActionType.MoveDevice, UIText.MoveDevice_String },
        { AuditActionType.MoveFirewallPolicy, UIText.MoveFirewallPolicy_String },
        { AuditActionType.MoveFolder, UIText.MoveFolder_String },
        { AuditActionType.MoveGroup, UIText.MoveGroup_String },
        { AuditActionType.MoveUser, UIText.MoveUser_String },
        { AuditActionType.RemoveDevice, UIText.RemoveDevice_String },
        { AuditActionType.RemoveFirewallPolicyAssociation, UIText.RemoveFireWallPolicyAssociation_String },
        { AuditActionType.RemoveFirewallRule, UIText.RemoveFirewallRule_String },
        { AuditActionType.RemovePermission, UIText.RemovePermission_String },
        { AuditActionType.RemoveRoutingRule, UIText.RemoveRoutingRule_String },
        { AuditActionType.RemoveUserFromGroup, UIText.RemoveUserFromGroup_String },
        { AuditActionType.RenameDevice, UIText.RenameDevice_String },
        { AuditActionType.RenameFirewallPolicy, UIText.RenameFirewallPolicy_String },
        { AuditActionType.RenameFolder, UIText.RenameFolder_String },
        { AuditActionType.RenameGroup, UIText.RenameGroup_String },
        { AuditActionType.RenameUser, UIText.RenameUser_String },
        { AuditActionType.ResetDeviceGeolocation, UIText.ResetDeviceGeolocation_String },
        { AuditActionType.ResetTwoFactorAuthentication, UIText.ResetTwoFactorAuthentication_String },
        { AuditActionType.ScheduleUpdate, UIText.ScheduleUpdate_String },
        { AuditActionType.ActivateUserEmail, UIText.ActivateUserEmail_String },
        { AuditActionType.CloseRequestAssistance, UIText.CloseRequestAssistance_String },
        { AuditActionType.AssistanceRequest, UIText.AssistanceRequest_String }
    };
    private Dictionary<AuditResult, string> _resultToDisplayNameMap = new Dictionary<AuditResult, string>
    {
        { AuditResult.NoValue, string.Empty },
        { AuditResult.All, UIText.Founded_String },
        { AuditResult.Failure, UIText.Failure_String },
        { AuditResult.Success, UIText.Success_String },
        { AuditResult.Unauthorized, UIText.Unauthorized_String }
    };

    #endregion

    #region Properties

    /// <summary>
    /// 선택된 관리자의 이름
    /// </summary>
    public string AuthorName
    {
        get { return _authorName; }
        set
        {
            _authorName = value;
            OnPropertyChanged("AuthorName");
        }
    }

    /// <summary>
    /// ComboBox의 ItemsSource로 사용될 TargetType 목록
    /// </summary>
    public IList<TargetTypeEntry> TargetTypeEntries
    {
        get
        {
            // The list is built once on first read and then cached. Changes to the map afterwards
            // are not reflected.
            if (_targetTypeEntries == null)
            {
                _targetTypeEntries = new List<TargetTypeEntry>();

                // Dictionary enumeration follows insertion order as long as nothing is removed. In
                // practice that keeps the ComboBox order as written in the map, with All first.
                foreach (var item in _targetTypeToDisplayNameMap)
                {
                    // NoValue is only a fallback label for unknown server values, so it is kept
                    // out of the selectable list.
                    if (item.Key == AuditTargetType.NoValue)
                    {
                        continue;
                    }

                    _targetTypeEntries.Add(new TargetTypeEntry(item.Key, item.Value));
                }
            }

            return _targetTypeEntries;
        }
    }

    /// <summary>
    /// 선택된 검색 대상 유형
    /// </summary>
    public AuditTargetType TargetType
    {
        get { return _targetType; }
        set
        {
            _targetType = value;
            OnPropertyChanged("TargetType");
        }
    }

    /// <summary>
    /// 선택된 대상 이름
    /// </summary>
    public string TargetName
    {
        get { return _targetName; }
        set
        {
            _targetName = value;
            OnPropertyChanged("TargetName");
        }
    }

    /// <summary>
    /// ComboBox의 ItemsSource로 사용될 Operation 목록
    /// </summary>
    public IList<ProductOption> OperationEntries
    {
        get
        {
            if (_operationEntries == null)
            {
                _operationEntries = new List<ProductOption>();

                foreach (var item in _operationToDisplayNameMap)
                {
                    // Same rule as TargetTypeEntries: NoValue never appears in the ComboBox.
                    if (item.Key == AuditActionType.NoValue)
                    {
                        continue;
                    }

                    _operationEntries.Add(new ProductOption(item.Key, item.Value));
                }
            }

            return _operationEntries;
        }
    }

    /// <summary>
    /// 선택된 작업 유형
    /// </summary>
    public AuditActionType Operation
    {
        get { return _operation; }
        set
        {
            _operation = value;
            OnPropertyChanged("Operation");
        }
    }

    /// <summary>
    /// ComboBox의 ItemsSource로 사용될 Result 목록
    /// </summary>
    public IList<LicenseOption> ResultEntries
    {
        get
        {
            if (_resultEntries == null)
            {
                _resultEntries = new List<LicenseOption>();

                foreach (var item in _resultToDisplayNameMap)
                {
                    // Same rule as TargetTypeEntries: NoValue never appears in the ComboBox.
                    if (item.Key == AuditResult.NoValue)
                    {
                        continue;
                    }

                    _resultEntries.Add(new LicenseOption(item.Key, item.Value));
                }
            }

            return _resultEntries;
        }
    }

    /// <summary>
    /// 선택된 작업 결과
    /// </summary>
    public AuditResult Result
    {
        get { return _result; }
        set
        {
            _result = value;
            OnPropertyChanged("Result");
        }
    }

    /// <summary>
    /// 로그를 조회 시작 날짜
    /// </summary>
    public DateTime FromDate
    {
        get { return _fromDate; }
        set
        {
            _fromDate = value;
            OnPropertyChanged("FromDate");
        }
    }

    /// <summary>
    /// 로그를 조회 끝 날짜
    /// </summary>
    public DateTime ToDate
    {
        get { return _toDate; }
        set
        {
            _toDate = value;
            OnPropertyChanged("ToDate");
        }
    }

    /// <summary>
    /// 로그 조회 대상 도메인에 대한 작업 로그 목록
    /// </summary>
    public ObservableCollection<DomainOperationLog> DomainOperationLogsList
    {
        get { return _domainOperationLogsList; }
        set
        {
            _domainOperationLogsList = value;
            OnPropertyChanged("DomainOperationLogsList");
        }
    }

    /// <summary>
    /// 목록에서 선택된 항목
    /// </summary>
    public DomainOperationLog SelectedDomainOperationLog
    {
        get { return _selectedDomainOperationLog; }
        set
        {
            _selectedDomainOperationLog = value;
            OnPropertyChanged("SelectedDomainOperationLog");
            // CanShowHistory has no setter and depends only on the selection, so its change is
            // raised from here.
            OnPropertyChanged("CanShowHistory");
        }
    }

    /// <summary>
    /// 목록의 선택된 항목에 관리자나 대상 관련 버튼의 표시 여부에 영향을 받는 프로퍼티
    /// </summary>
    public bool CanShowHistory
    {
        get
        {
            // All four checks must pass. A row whose author id or target id is 0 gets no history
            // buttons. The default empty DomainOperationLog that the field starts with is expected
            // to fail here.
            if (SelectedDomainOperationLog != null &&
                SelectedDomainOperationLog.AuthorId != 0 &&
                SelectedDomainOperationLog.TargetId != 0 &&
                SelectedDomainOperationLog.TargetType != null)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 입력한 조건을 가지고 관련된 로그를 조회하는 커맨드
    /// </summary>
    public RelayCommand QueryCommand
    {
        get
        {
            if (_queryCommand == null)
            {
                _queryCommand = new RelayCommand(OnQueryCommand, (o) => true);
            }

            return _queryCommand;
        }
    }

    /// <summary>
    /// 조회한 로그 목록을 XLS 형식으로 내보내는 커맨드
    /// </summary>
    public RelayCommand ExportCommand
    {
        get
        {
            if (_exportCommand == null)
            {
                _exportCommand = new RelayCommand(OnExportCommand, (o) => true);
            }

            return _exportCommand;
        }
    }

    /// <summary>
    /// 이력을 조회하기 위한 커맨드
    /// </summary>
    public RelayCommand ShowAuthorHistoryCommand
    {
        get
        {
            if (_showAuthorHistoryCommand == null)
            {
                _showAuthorHistoryCommand = new RelayCommand(OnShowAuthorHistoryCommand, (o) => true);
            }

            return _showAuthorHistoryCommand;
        }
    }

    /// <summary>
    /// 이력을 조회하기 위한 커맨드
    /// </summary>
    public RelayCommand ShowTargetHistoryCommand
    {
        get
        {
            if (_showTargetHistoryCommand == null)
            {
                _showTargetHistoryCommand = new RelayCommand(OnShowTargetHistoryCommand, (o) => true);
            }

            return _showTargetHistoryCommand;
        }
    }

    #endregion

    #region Functions

    private void OnQueryCommand(object o)
    {
        // The request is only sent here. Results arrive later through HandleLoadResponse, which
        // refills DomainOperationLogsList.
        ShellApplication.Manager.SendCommand(RequestKind.DomainOperationLogsRequest, BuildQuery());
    }

    /// <summary>The query of the filters on screen, for any author and any target id.</summary>
    internal DomainOperationLogFilter BuildQuery()
    {
        var start = FromDate;
        // Moves the end to the last second of ToDate, so a single-day range (both dates today)
        // covers that whole day, e.g. 00:00:00 to 23:59:59. Sub-second times after 23:59:59 fall
        // outside the range.
        var end = ToDate.AddDays(1).AddSeconds(-1);
        // DateTimeOffset built from a Local or Unspecified DateTime takes the machine's local
        // offset, so the server receives local wall-clock times together with their offset.
        var dto_start = new DateTimeOffset(start);
        var dto_end = new DateTimeOffset(end);
        var data = new DomainOperationLogFilter
        {
            AuthorName = (AuthorName == null) ? string.Empty : AuthorName,
            AuthorId = -1,
            TargetType = TargetType,
            TargetName = (TargetName == null) ? string.Empty : TargetName,
            TargetId = -1,
            Operation = Operation,
            Result = Result,
            StartTimestamp = new RequestContext(dto_start.DateTime, dto_start.Offset),
            EndTimestamp = new RequestContext(dto_end.DateTime, dto_end.Offset)
        };

        return data;
    }

    private void OnExportCommand(object o)
    {
        // Export works only on what is already listed. It does not send a new query.
        if (DomainOperationLogsList.Count == 0)
        {
            ShellApplication.Messages.MessageBoxTranslator(UIText.Fail_NoContentWillConvertToExcelFormat, MessageBoxImage.Hand);
            return;
        }

        // Strips every "DC=" marker from the domain string for use in the file name. The second
        // Replace on the next line then has nothing left to remove.
        string domainNameOmittedDomainString = ShellApplication.Manager.Domain.Replace("DC=", string.Empty);
        SaveFileDialog save = new SaveFileDialog();
        // The "s" format of DateTimeOffset contains colons, e.g. 2020-01-02T03:04:05, and ':' is
        // not allowed in Windows file names.
        save.FileName = string.Format("{0:s}_Daltador_{1:s}_report.xls", DateTimeOffset.Now, domainNameOmittedDomainString.Replace("DC=", string.Empty));
        save.DefaultExt = ".xls";
        save.Filter = "Excel 2003 WorkSheet data (.xls)|*.xls";

        if (save.ShowDialog() == true)
        {
            // The export is sorted by Time ascending on a copy, so the on-screen order is left
            // untouched.
            List<DomainOperationLog> valueChekingList = DomainOperationLogsList.ToList();
            valueChekingList.Sort((x, y) => x.Time.CompareTo(y.Time));

            // 이전에 저장한 파일이 있다면 지운다.
            try
            {
                // Delete is needed because AppendText would otherwise add to an existing file.
                // Failures are ignored, and a missing file is not an error for File.Delete.
                System.IO.File.Delete(save.FileName);
            }
            catch
            {
            }

            try
            {
                using (System.IO.StreamWriter c = System.IO.File.AppendText(save.FileName))
                {
                    // Fields are separated by the culture's list separator, e.g. ',' or ';', so
                    // the file is delimited text despite the .xls extension. Values that contain
                    // the separator are not quoted and will shift columns.
                    string lineSeperatorString = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                    // The header has nine columns, starting with LogId, but each data row writes
                    // eight fields with no id. Row fields therefore sit one column to the left of
                    // their headers.
                    c.WriteLine(UIText.LogId + lineSeperatorString + UIText.AuthorName + lineSeperatorString + UIText.TargetType + lineSeperatorString + UIText.TargetName + lineSeperatorString + UIText.OperationType + lineSeperatorString + "Operation" + lineSeperatorString + UIText.Time + lineSeperatorString + UIText.Description + lineSeperatorString + "Result");
                    // Writes an empty line between the header and the data.
                    c.WriteLine(string.Empty);

                    foreach (var log in valueChekingList)
                    {
                        var logString = log.AuthorName
                            + lineSeperatorString
                            + ((int)log.TargetType.Type).ToString()
                            + lineSeperatorString
                            + log.TargetType.DisplayName
                            + lineSeperatorString
                            + log.TargetName
                            + lineSeperatorString
                            + ((int)log.Operation.Type).ToString()
                            + lineSeperatorString
                            + log.Operation.DisplayName
                            + lineSeperatorString
                            + log.Time.ToString("s")
                            + lineSeperatorString
                            + log.Description
                            + lineSeperatorString
                            + log.Result.DisplayName;
                        c.WriteLine(logString);
                    }

                    // The using block already disposes the writer, so this Close is redundant but
                    // harmless.
                    c.Close();
                }
            }
            catch (Exception ec)
            {
                Logger.SaveLogWithSpecifiedLevel("[Log] Failed to write log " + ec.Message);
                ShellApplication.Messages.MessageBoxTranslator(UIText.Fail_ExportFile, MessageBoxImage.Hand);
                return;
            }
        }
    }

    private void OnShowAuthorHistoryCommand(object o)
    {
        ShowHistory(AuthorHistoryQuery());
    }

    private void OnShowTargetHistoryCommand(object o)
    {
        ShowHistory(TargetHistoryQuery());
    }

    /// <summary>
    /// The selected row's author's history: that author, any target id. It is always requested as a
    /// User target, whatever type the selected row's target has.
    /// </summary>
    internal DomainOperationLogFilter AuthorHistoryQuery()
    {
        return HistoryQuery(SelectedDomainOperationLog.AuthorId, -1, AuditTargetType.User);
    }

    /// <summary>
    /// The selected row's target's history: any author, that target. This assumes CanShowHistory was
    /// true. A row with a null TargetType would throw here, because the command's can-execute always
    /// returns true.
    /// </summary>
    internal DomainOperationLogFilter TargetHistoryQuery()
    {
        return HistoryQuery(-1, SelectedDomainOperationLog.TargetId, SelectedDomainOperationLog.TargetType.Type);
    }

    private static DomainOperationLogFilter HistoryQuery(int authorId, int targetId, AuditTargetType targetType)
    {
        // The upper bound is one day minus one second after the current moment, so entries stamped
        // a little in the future still match.
        var end = DateTime.Now.AddDays(1).AddSeconds(-1);
        // With DateTimeOffset.MinValue as the start, the history has no lower date limit. Its
        // DateTime and zero Offset go out unchanged.
        var dto_start = DateTimeOffset.MinValue;
        var dto_end = new DateTimeOffset(end);
        // The history query ignores every on-screen filter except the ids and target type passed
        // in. Operation and result are forced to All.
        var data = new DomainOperationLogFilter
        {
            AuthorName = string.Empty,
            AuthorId = authorId,
            TargetType = targetType,
            TargetName = string.Empty,
            TargetId = targetId,
            Operation = AuditActionType.All,
            Result = AuditResult.All,
            StartTimestamp = new RequestContext(dto_start.DateTime, dto_start.Offset),
            EndTimestamp = new RequestContext(dto_end.DateTime, dto_end.Offset)
        };

        return data;
    }

    private void ShowHistory(DomainOperationLogFilter data)
    {
        // Filters are reset before sending, so the on-screen fields do not describe the history
        // results that are about to arrive. The list is also cleared now, ahead of the response.
        ResetFilters();
        ShellApplication.Manager.SendCommand(RequestKind.DomainOperationLogsRequest, data);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string prop)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }

    public void ResetFilters()
    {
        // Restores the same defaults the filter fields would be given for a fresh query: All for
        // enums, today for both dates.
        AuthorName = string.Empty; // Author Name의 경우 따로 조회 조건의 데이터를 받지 않기 때문에 default값을 넣어준다.
        Operation = AuditActionType.All;
        TargetType = AuditTargetType.All;
        TargetName = string.Empty; // Target Name의 경우 따로 조회 조건의 데이터를 받지 않기 때문에 default값을 넣어준다.
        Result = AuditResult.All;

        FromDate = DateTime.Today;
        ToDate = DateTime.Today;

        // The list is cleared in place rather than replaced, so bindings to the existing
        // collection stay valid.
        DomainOperationLogsList.Clear();
    }

    internal void HandleLoadResponse(DomainOperationLogsResponse response)
    {
        string stringForException = UIText.FailedtoShowLogContent;

        switch (response.Result)
        {
            case ResponseStatus.Failure:
                stringForException += UIText.InputResponseResultIsFailure;
                ShellApplication.Messages.MessageBoxTranslator(stringForException, MessageBoxImage.Hand);
                Logger.SaveLogWithSpecifiedLevel(stringForException);
                return;
            case ResponseStatus.InsufficientPermissions:
                stringForException += UIText.InputNotPermission;
                ShellApplication.Messages.MessageBoxTranslator(stringForException, MessageBoxImage.Hand);
                Logger.SaveLogWithSpecifiedLevel(stringForException);
                return;
            case ResponseStatus.ModuleCodeNotFound:
                // Here the message is replaced rather than appended, so it does not begin with the
                // FailedtoShowLogContent prefix.
                stringForException = UIText.FailedToPerformOperationDueToMissingModuleCode;
                ShellApplication.Messages.MessageBoxTranslator(stringForException);
                Logger.SaveLogWithSpecifiedLevel(stringForException);
                return;
            case ResponseStatus.PartialResult:
                // For PartialResult the warning shows how many entries were received, and those
                // entries are still listed below.
                string warningMessage = UIText.LogCountPrefix + response.Logs.Count.ToString() + UIText.LogCountSuffix;
                warningMessage += UIText.ContinueToPopUpWarningMessageFromNow;

                ShellApplication.Messages.MessageBoxTranslator(
                        warningMessage,
                        MessageBoxImage.Exclamation);
                break;
            case ResponseStatus.Success:
                break;
            // Any other status is dropped with no message and no log entry.
            default:
                return;
        }

        // The list is cleared only for Success and PartialResult. Failure, permission errors and
        // unknown statuses return earlier and leave the previous results on screen.
        DomainOperationLogsList.Clear();

        // An empty response clears the list and then tells the user that nothing was found.
        if (response.Logs.Count == 0)
        {
            ShellApplication.Messages.MessageBoxTranslator(UIText.HaveNoLogFromDomain);
            return;
        }

        ListLogs(response);
    }

    /// <summary>Adds a row to DomainOperationLogsList for each entry of the answer.</summary>
    internal void ListLogs(DomainOperationLogsResponse response)
    {
        foreach (var entity in response.Logs)
        {
            // 수신된 Enum 형식을 기준으로 알맞은 ComboBoxItem을 찾는 과정이다.
            ProductOption itemOperation = null;
            TargetTypeEntry itemTargetType = null;
            LicenseOption itemResult = null;

            // The three maps are keyed by enum value. Values the client does not know fall back to
            // the NoValue entry, which shows as an empty string instead of throwing.
            if (_operationToDisplayNameMap.ContainsKey(entity.TargetRef))
            {
                itemOperation = new ProductOption(entity.TargetRef, _operationToDisplayNameMap[entity.TargetRef]);
            }
            else
            {
                var key = AuditActionType.NoValue;

                itemOperation = new ProductOption(key, _operationToDisplayNameMap[key]);
            }

            if (_targetTypeToDisplayNameMap.ContainsKey(entity.OwnerRef))
            {
                itemTargetType = new TargetTypeEntry(entity.OwnerRef, _targetTypeToDisplayNameMap[entity.OwnerRef]);
            }
            else
            {
                var key = AuditTargetType.NoValue;

                itemTargetType = new TargetTypeEntry(key, _targetTypeToDisplayNameMap[key]);
            }

            if (_resultToDisplayNameMap.ContainsKey(entity.SourceRef))
            {
                itemResult = new LicenseOption(entity.SourceRef, _resultToDisplayNameMap[entity.SourceRef]);
            }
            else
            {
                var key = AuditResult.NoValue;

                itemResult = new LicenseOption(key, _resultToDisplayNameMap[key]);
            }


            DomainOperationLogsList.Add(
                new DomainOperationLog
                {
                    AuthorName = (entity.Tags.Count > 0) ? entity.Tags[0] : string.Empty,
                    AuthorId = entity.Start,
                    TargetType = itemTargetType,
                    TargetName = (entity.Tags.Count > 1) ? entity.Tags[1] : string.Empty,
                    TargetId = entity.End,
                    Operation = itemOperation,
                    Result = itemResult,
                    Time = new DateTimeOffset(entity.Route.Moment.Ticks, entity.Route.Offset).ToLocalTime(),
                    Description = GetDescriptionFormat(entity.Tags, GetResourcesStringFromStringId(entity.Count, response.DescriptionMessages))
                });
        }
    }

    /// <summary>
    /// 설명을 담은 포맷 문자열과 삽입될 내용 문자열을 이용하여 요구되는 설명을 제공한다.
    /// </summary>
    /// <param name="formatParameter"> "{0:s} 님이 {1:s} 님을 그룹에 초대하였습니다."와 같이 삽입될 부분이 포함된 포맷 문자열</param>
    /// <param name="insertParameter">formatParameter에 {n}된 순서대로 들어갈 내용 컨테이너</param>
    /// <returns>설명 문자열</returns>
    private string GetDescriptionFormat(List<string> insertParameter, string formatParameter)
    {
        string returnString;

        try
        {
            // string.Format throws FormatException when the format references an index beyond the
            // number of Tags or is malformed. It also throws ArgumentNullException for a null
            // format. All of these are logged and produce an empty description.
            returnString = string.Format(formatParameter, insertParameter.ToArray());
        }
        catch
        {
            string exceptionMessage = "[DomaiOperationLogDialogResources.cs] FormatParameter가 format 형식이 아님";
            exceptionMessage += " | Parameter : " + formatParameter;

            Logger.SaveLogWithSpecifiedLevel(exceptionMessage);

            returnString = string.Empty;
        }

        return returnString;
    }

    /// <summary>
    /// 설명 ID를 이용하여 컨테이너에서 설명 문자열을 찾는다.
    /// </summary>
    /// <param name="resourceStringId">찾으려고 하는 문자열의 ID</param>
    /// <param name="resourceStringContainer">설명 ID와 문자열을 담은 컨테이너</param>
    /// <returns>찾은 문자열, 없으면 빈 문자열</returns>
    private string GetResourcesStringFromStringId(int resourceStringId, List<DescriptionMessage> resourceStringContainer)
    {
        // When several entries share a ModuleCode, the first one wins. The lookup scans the list
        // twice for every entry.
        if (resourceStringContainer.Exists(x => x.ModuleCode == resourceStringId))
        {
            // 인입된 모듈코드가 모듈코드 리스트에 존재 시
            return resourceStringContainer.Find(x => x.ModuleCode == resourceStringId).Text;
        }
        else
        {
            // 인입된 모듈코드가 모듈코드 리스트에 미존재 시
            Logger.SaveLogWithSpecifiedLevel("[DomaiOperationLogDialogResources.cs] | The ModuleCode not exists. " + resourceStringId.ToString());
            return string.Empty;
        }
    }

    #endregion
}

namespace ControlCenter.Dialogs
{
    #region Object Used By Another Class

    public partial class UIText
    {
        public static string Machine_String { get { return "Machine"; } }
        public static string Domain_String { get { return "Domain"; } }
        public static string FirewallPolicy_String { get { return "Firewall Policy"; } }
        public static string FirewallRule_String { get { return "Firewall Rule"; } }
        public static string Folder_String { get { return "Folder"; } }
        public static string Group_String { get { return "Group"; } }
        public static string User_String { get { return "User"; } }
        public static string RoutingRule_String { get { return "Routing Rule"; } }
        /// <summary>
        /// This label is shared by the All entry in all three maps.
        /// </summary>
        public static string Founded_String { get { return "* 검색됨"; } }
        public static string AbortUpdate_String { get { return "Abort Update"; } }
        public static string RegisterDeviceLicense_String { get { return "디바이스 라이선스 승인"; } }
        public static string RegisterDomainLicense_String { get { return "라이선스 활성화"; } }
        public static string ActivateTwoFactorAuthentication_String { get { return "이중 인증 활성화"; } }
        public static string AddDevice_String { get { return "디바이스 추가됨"; } }
        public static string AddFireWallPolicyAssociation_String { get { return "방화벽 정책 연결 추가"; } }
        public static string AddFirewallRule_String { get { return "방화벽 규칙 추가"; } }
        public static string AddRoutingRule_String { get { return "라우팅 규칙 추가"; } }
        public static string AddUserToGroup_String { get { return "사용자 그룹 초대"; } }
        public static string UserJoinToDomain_String { get { return "사용자 그룹 참여"; } }
        public static string Login_String { get { return "로그인"; } }
        public static string Logout_String { get { return "로그아웃"; } }
        public static string AddFirewallPolicy_String { get { return "방화벽 정책 추가됨"; } }
        public static string AddFolder_String { get { return "폴더 생성"; } }
        public static string AddGroup_String { get { return "그룹 생성"; } }
        public static string AddPermission_String { get { return "그룹 권한 추가됨"; } }
        public static string AddUser_String { get { return "신규 사용자 생성"; } }
        public static string UnregisterDeviceLicense_String { get { return "디바이스 라이선스 승인 취소"; } }
        public static string UnregisterDomainLicense_String { get { return "라이선스 비활성화"; } }
        public static string DeactivateTwoFactorAuthentication_String { get { return "이중 인증 비활성화"; } }
        public static string RemoveFirewallPolicy_String { get { return "방화벽 정책 삭제"; } }
        public static string RemoveFolder_String { get { return "폴더 삭제"; } }
        public static string RemoveGroup_String { get { return "그룹 삭제"; } }
        public static string RemoveUser_String { get { return "사용자 삭제"; } }
        public static string EditDeviceGeolocation_String { get { return "디바이스 위치 재설정"; } }
        public static string EditDeviceNotes_String { get { return "디바이스 별표 변경"; } }
        public static string EditDomainOptions_String { get { return "클라이언트 설치 옵션 변경"; } }
        public static string EditDomain_String { get { return "도메인 편집"; } }
        public static string EditFirewallDefaultAction_String { get { return "방화벽 기본 정책 편집"; } }
        public static string EditFireWallPolicyAssociation_String { get { return "방화벽 정책 연결 편집"; } }
        public static string EditFirewallRule_String { get { return "방화벽 규칙 편집"; } }
        public static string EditRuntimeRequireUserAuthorization_String { get { return "사용자 승인 사용 옵션 편집"; } }
        public static string EditDeviceCanRequestAssistance_String { get { return "원격 지원 요청 수신 기능 변경"; } }
        public static string EditUserCanReceiveAssistanceRequest_String { get { return "원격 지원 요청 송신 기능 변경"; } }
        public static string EditPermission_String { get { return "그룹 권한 편집"; } }
        public static string EditRoutingRule_String { get { return "라우팅 규칙 편집"; } }
        public static string EditUserExpirationDate_String { get { return "사용자 계정 만료일 편집"; } }
        public static string EditUserForceTwoFactorActivation_String { get { return "두 단계 인증 강제 실시 편집"; } }
        public static string EditUserPassword_String { get { return "사용자 암호 변경"; } }
        public static string EditUser_String { get { return "사용자가 편집 됨"; } }
        public static string ImportFirewallPolicy_String { get { return "방화벽 정책으로 설정 가져오기"; } }
        public static string MoveDevice_String { get { return "폴더에서 디바이스 이동"; } }
        public static string MoveFirewallPolicy_String { get { return "폴더에서 방화벽 정책 이동"; } }
        public static string MoveFolder_String { get { return "폴더 이동"; } }
        public static string MoveGroup_String { get { return "폴더에서 그룹 이동"; } }
        public static string MoveUser_String { get { return "폴더에서 사용자 이동"; } }
        public static string RemoveDevice_String { get { return "폴더에서 디바이스 제거"; } }
        public static string RemoveFireWallPolicyAssociation_String { get { return "방화벽 정책 연결 제거"; } }
        public static string RemoveFirewallRule_String { get { return "방화벽 규칙 제거"; } }
        public static string RemovePermission_String { get { return "그룹 권한 제거됨"; } }
        public static string RemoveRoutingRule_String { get { return "라우팅 규칙 제거"; } }
        /// <summary>
        /// This is the same text as AddUserToGroup_String, so the two actions cannot be told apart
        /// by label.
        /// </summary>
        public static string RemoveUserFromGroup_String { get { return "사용자 그룹 초대"; } }
        public static string RenameDevice_String { get { return "디바이스 이름 변경"; } }
        public static string RenameFirewallPolicy_String { get { return "방화벽 정책 이름 변경"; } }
        public static string RenameFolder_String { get { return "폴더 이름 변경"; } }
        public static string RenameGroup_String { get { return "그룹 이름 변경"; } }
        public static string RenameUser_String { get { return "사용자 이름 변경"; } }
        public static string ResetDeviceGeolocation_String { get { return "디바이스 지리 위치 초기화"; } }
        public static string ResetTwoFactorAuthentication_String { get { return "두 단계 인증 리셋"; } }
        public static string ScheduleUpdate_String { get { return "별표 업데이트 예정"; } }
        public static string ActivateUserEmail_String { get { return "관리자 Email 활성화시킴"; } }
        public static string CloseRequestAssistance_String { get { return "원격 지원 요청 종료"; } }
        public static string AssistanceRequest_String { get { return "원격 지원 시작"; } }
        public static string Failure_String { get { return "실패"; } }
        public static string Success_String { get { return "성공"; } }
        public static string Unauthorized_String { get { return "권한 부족"; } }

    }

    #endregion
}
