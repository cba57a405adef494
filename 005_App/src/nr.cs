/*
 * View model for a page that lists a device's log files in three folders and exports the selected
 * ones. RequestLogList asks the device for the list, and ApplyLogList takes the reply, sorts the
 * entries into the three lists and raises change notifications. The download command runs
 * ExportLogs, which sends the selected entries and turns CanExport off. ApplyExportResult turns it
 * back on and either queues a save on the device window's dispatcher or shows a status message.
 * Message, IsMessageAnError and MessageString drive the on-screen status box. LogBatchEventArgs,
 * at the end, only wraps a list of RoutingRuleDto.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

#region Classes
/// <summary>
/// Contains information for the UserInterface that will help dispaly the Download and Export page information.
/// </summary>
internal sealed class DataloggerViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Each list stays null until ApplyLogList runs; IsLoaded checks all three.
    /// </summary>
    private List<LogEntry> dataloggerList;
    private List<LogEntry> historicalLogList;
    private List<LogEntry> variableTraceList;
    private RelayCommand downloadCommand;
    private bool isExporting;
    /// <summary>
    /// Starts true, so the status box shows until a successful list reply clears it.
    /// </summary>
    private bool hasMessage = true;
    private bool isMessageAnError;
    private string messageString = string.Empty;
    private Device device;

    public DataloggerViewModel(Device mfh)
    {
        device = mfh;
        dataloggerList = null;
        historicalLogList = null;
        variableTraceList = null;
    }

    /// <summary>
    /// Equal to DateTime.MinValue; FormatDate shows a placeholder text in place of this date.
    /// </summary>
    private static DateTime emptyDate = new DateTime(1, 1, 1, 0, 0, 0);

    /// <summary>
    /// Becomes true once ApplyLogList has run, even after an error reply, because both of its paths
    /// assign all three lists.
    /// </summary>
    public bool IsLoaded()
    {
        return dataloggerList != null && historicalLogList != null && variableTraceList != null;
    }

    public List<LogEntry> DataloggerList
    {
        get
        {
            return dataloggerList;
        }

        set
        {
            // The setter notifies even when the same instance is assigned again, which
            // ApplyLogList relies on after filling the backing field directly.
            dataloggerList = value;
            OnPropertyChanged("DataloggerList");
        }
    }

    public List<LogEntry> HistoricalLogList
    {
        get
        {
            return historicalLogList;
        }

        set
        {
            historicalLogList = value;
            OnPropertyChanged("HistoricalLogList");
        }
    }

    public List<LogEntry> VariableTraceList
    {
        get
        {
            return variableTraceList;
        }

        set
        {
            variableTraceList = value;
            OnPropertyChanged("VariableTraceList");
        }
    }
    public string ExportInfo
    {
        get
        {
            // Built from a resolved prefix, the router display name and the fixed suffix " NG".
            return StringResolver.fgm(1213847461) + LocalizationResources.AppResources.RouterDisplayName + " NG";
        }
    }

    public ICommand DownloadCommand
    {
        get
        {
            if (downloadCommand == null)
            {
                // Created on first read and always executable; the busy state is exposed
                // separately through CanExport.
                downloadCommand = new RelayCommand(t => ExportLogs(), t => true);
            }
            return downloadCommand;
        }
    }

    public bool CanExport
    {
        get
        {
            return !isExporting;
        }
    }

    /// <summary>
    /// Whether the status box is visible; ShowError and ShowInfo set it, and a successful list
    /// reply clears it.
    /// </summary>
    public bool Message
    {
        get
        {
            return hasMessage;
        }

        private set
        {
            hasMessage = value;
            OnPropertyChanged("Message");
        }
    }

    public bool IsMessageAnError
    {
        get
        {
            return isMessageAnError;
        }

        private set
        {
            isMessageAnError = value;
            OnPropertyChanged("IsMessageAnError");
        }
    }

    public string MessageString
    {
        get
        {
            return messageString;
        }

        private set
        {
            messageString = value;
            OnPropertyChanged("MessageString");
        }
    }

    /// <summary>
    /// Each helper sets the error flag, then visibility, then text, so every call raises three
    /// change notifications.
    /// </summary>
    private void ShowError(string text)
    {
        IsMessageAnError = true;
        Message = true;
        MessageString = text;
    }

    private void ShowInfo(string text)
    {
        IsMessageAnError = false;
        Message = true;
        MessageString = text;
    }

    public void RequestLogList()
    {
        ShowInfo(string.Empty);	// Used to clear the on-screen status message boxes.
        // The reply is not returned here; it is handled later by ApplyLogList.
        device.SendMessage(CallOperation.GetPHMILogListRequest, null, SendOptions2.PHMIMitPort);
    }

    public void ApplyLogList(HMILogsList list)
    {
        // The lists are replaced before the status check, so an error leaves them empty rather
        // than showing stale entries, and the error path raises change notifications for them.
        dataloggerList = new List<LogEntry>();
        historicalLogList = new List<LogEntry>();
        variableTraceList = new List<LogEntry>();
        if (list.Status != HMILogStatus.Ok)
        {
            DataloggerList = dataloggerList;
            HistoricalLogList = historicalLogList;
            VariableTraceList = variableTraceList;
            ShowLogListError(list.Status);
            return;
        }
        // Each log's value is its formatted date, and logs whose folder matches none of the three
        // cases are dropped.
        foreach (HMILogInfo info in list.Logs)
        {
            LogEntry entry = new LogEntry
            {
                Name = info.Name
            };
            entry.SetValue(FormatDate(info.Date));
            LogEntry item = entry;
            switch (info.Folder)
            {
                case HMILogFolders.DataLogger:
                    dataloggerList.Add(item);
                    break;
                case HMILogFolders.Historical:
                    historicalLogList.Add(item);
                    break;
                case HMILogFolders.VariableTrace:
                    variableTraceList.Add(item);
                    break;
            }
        }
        DataloggerList = dataloggerList;
        HistoricalLogList = historicalLogList;
        VariableTraceList = variableTraceList;
        // The status box is hidden only on success.
        Message = false;
    }

    public void ApplyExportResult(ExportPHMILogsResp response)
    {
        // Export is re-enabled before the status is checked, so a retry is possible after a
        // failure.
        isExporting = false;
        OnPropertyChanged("CanExport");
        if (response.Status == HMILogStatus.Ok)
        {
            SaveExportedLogs(response.Path);
            return;
        }
        else
        {
            ShowExportError(response.Status);
            return;
        }
    }

    public void ExportLogs()
    {
        ExportPHMILogsReq eq = new ExportPHMILogsReq
        {
            Logs = new List<HMILogExportItem>()
        };

        // The calls run in this folder order, so request items come data logger first, then
        // historical, then variable trace.
        AddSelected(eq, dataloggerList, HMILogFolders.DataLogger);
        AddSelected(eq, historicalLogList, HMILogFolders.Historical);
        AddSelected(eq, variableTraceList, HMILogFolders.VariableTrace);

        // With nothing selected, no request is sent and CanExport stays as it was.
        if (eq.Logs.Count > 0)
        {
            device.SendMessage(CallOperation.ExportPHMILogsRequest, eq, SendOptions2.PHMIMitPort);
            isExporting = true;
            OnPropertyChanged("CanExport");
        }
    }

    /// <summary>
    /// Parameters request: the export request, entries: the listed logs, folder: HMILogFolders type.
    /// This method will loop through the entries and take only the 
    /// entries that have the IsSelected = true then add the entries to 
    /// the export request. 
    /// </summary>
    private void AddSelected(ExportPHMILogsReq request, List<LogEntry> entries, HMILogFolders folder)
    {
        LogEntry selectedItem = default;
        foreach (LogEntry entry in entries)
        {
            if (!entry.IsSelected())
            {
                continue;
            }

            selectedItem = entry;
            request.Logs.Add(new HMILogExportItem()
            {
                LogName = selectedItem.Name,
                LogFolder = folder
            });
        }
    }

    /// <summary>
    /// InvalidFunction is shown as information rather than an error, HmiBusy builds its text around
    /// the premium HMI name, and every other status gets a generic error.
    /// </summary>
    private void ShowLogListError(HMILogStatus status)
    {
        switch (status)
        {
            case HMILogStatus.InvalidFunction:
                ShowInfo(StringResolver.fgm(1213846700));
                break;
            case HMILogStatus.HmiBusy:
                ShowError(StringResolver.fgm(1213846765) + LocalizationResources.AppResources.PremiumHMIName + StringResolver.fgm(1213846593));
                break;
            default:
                ShowError(StringResolver.fgm(1213846646));
                break;
        }
    }

    private void SaveExportedLogs(string path)
    {
        // A null or empty path is replaced by a resolved default before saving.
        if (string.IsNullOrEmpty(path))
        {
            path = StringResolver.fgm(1213846964);
        }
        Action a = default;
        a = () =>
        {
            // The wait cursor is set here and is not reset anywhere in this class.
            device.DeviceWindow.ChangeDeviceWindowCursor(System.Windows.Input.Cursors.Wait);
            device.SaveLogs(path);
        };
        // The save is queued with BeginInvoke on the window's dispatcher and runs later; with no
        // device window, nothing is saved and no message is shown.
        if (device.DeviceWindow != null)
        {
            device.DeviceWindow.Dispatcher.BeginInvoke(a);
        }
    }
    /// <summary>
    /// Uses the same mapping as the list errors, adds a specific message for HmiNotFound, and uses
    /// a different generic message for other statuses.
    /// </summary>
    private void ShowExportError(HMILogStatus status)
    {
        switch (status)
        {
            case HMILogStatus.InvalidFunction:
                ShowInfo(StringResolver.fgm(1213846700));
                break;
            case HMILogStatus.HmiBusy:
                ShowError(StringResolver.fgm(1213846765) + LocalizationResources.AppResources.PremiumHMIName + StringResolver.fgm(1213846593));
                break;
            case HMILogStatus.HmiNotFound:
                ShowError(StringResolver.fgm(1213846996));
                break;
            default:
                ShowError(StringResolver.fgm(1213846821));
                break;
        }
    }

    private string FormatDate(DateTime date)
    {
        if (date == emptyDate)
        {
            return StringResolver.fgm(1213833930);
        }
        else
        {
            // Any other date uses DateTime.ToString, so its text follows the current culture.
            return date.ToString();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// This class will help display the list of logs and downloaded status.
    /// </summary>
    internal sealed class LogEntry
    {
        /// <summary>
        /// Set from outside through SetSelected and read by AddSelected during export.
        /// </summary>
        private bool selected;
        private string name;
        /// <summary>
        /// Holds the display date text that ApplyLogList sets.
        /// </summary>
        private string value;

        public bool IsSelected()
        {
            return selected;
        }

        public void SetSelected(bool isSelected)
        {
            selected = isSelected;
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string GetValue()
        {
            return value;
        }

        public void SetValue(string text)
        {
            value = text;
        }
    }
}

internal sealed partial class LogBatchEventArgs : EventArgs
{
    private readonly List<RoutingRuleDto> entries;

    public LogBatchEventArgs(List<RoutingRuleDto> e)
    {
        // The list is stored as passed, not copied, so GetEntries returns the caller's own list.
        entries = e;
    }

    /// <summary>
    /// A single shared instance, so every use of Empty sees the same object.
    /// </summary>
    public static readonly LogBatchEventArgs Empty = new LogBatchEventArgs();

    public List<RoutingRuleDto> GetEntries()
    {
        return entries;
    }
}
#endregion
