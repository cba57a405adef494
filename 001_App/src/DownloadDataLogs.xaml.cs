using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using App.Views;

using Resources = LocalizationResources.ControlCenterResourceManager;

/// <summary>
/// View model for the log export page: loads the three log lists from the device, builds an export
/// request from the selected entries and reports progress or errors through Message,
/// IsMessageAnError and MessageString.
/// </summary>
internal sealed class LogExportViewModel : INotifyPropertyChanged
{
    List<LogFileEntry> dataloggerList = null;
    List<LogFileEntry> historicalLogList = null;
    List<LogFileEntry> variableTraceList = null;
    bool logsDownloadInProgress = false;

    RelayCommand downloadCommand;

    bool message = true;
    bool messageAnError = false;
    string messageString = Resources.GetString("DownloadingDataLogs");
    DeviceModel device;
    /// <summary>
    /// Timestamp the device sends for a log whose logging has not completed; LastModifiedToString
    /// shows a localized text instead of this date.
    /// </summary>
    readonly DateTime unspecifiedLastModifiedTime = new DateTime(1, 1, 1, 0, 0, 0);

    public LogExportViewModel(DeviceModel device)
    {
        this.device = device;

        dataloggerList = null;
        historicalLogList = null;
        variableTraceList = null;
    }

    /// <summary>
    /// True only after HandleLogListResponse has run, including when the device answered with an
    /// error, because the lists are created before the return code is checked.
    /// </summary>
    public bool HasLoadedLists()
    {
        return ((dataloggerList != null) && (historicalLogList != null) && (variableTraceList != null));
    }

    public List<LogFileEntry> DataloggerList
    {
        get
        {
            return dataloggerList;
        }

        set
        {
            dataloggerList = value;
            RaisePropertyChanged("DataloggerList");
        }
    }

    public List<LogFileEntry> HistoricalLogList
    {
        get
        {
            return historicalLogList;
        }

        set
        {
            historicalLogList = value;
            RaisePropertyChanged("HistoricalLogList");
        }
    }

    public List<LogFileEntry> VariableTraceList
    {
        get
        {
            return variableTraceList;
        }

        set
        {
            variableTraceList = value;
            RaisePropertyChanged("VariableTraceList");
        }
    }

    public string ExportInfo
    {
        get
        {
            return
                LocalizationResources.AppResources.ExportInfo_ExportSelectedWillPerformCconsistencyCheck +
                    LocalizationResources.AppResources.RouterDisplayName +
                    LocalizationResources.AppResources.ExportInfo_BeforeSavingFiles;
        }
    }

    public ICommand DownloadCommand
    {

        get
        {
            if (downloadCommand == null)
            {
                // The command can always execute; an export with nothing selected is dropped
                // inside ExportLogs.
                downloadCommand = new RelayCommand(_ => ExportLogs(), _ => true);
            }

            return downloadCommand;
        }
    }

    public bool CanExport
    {
        get
        {
            // Goes false between sending an export request and receiving its response.
            return !logsDownloadInProgress;
        }
    }

    public bool Message
    {
        get
        {
            return message;
        }

        private set
        {
            message = value;
            RaisePropertyChanged("Message");
        }
    }

    public bool IsMessageAnError
    {
        get
        {
            return messageAnError;
        }

        private set
        {
            messageAnError = value;
            RaisePropertyChanged("IsMessageAnError");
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
            RaisePropertyChanged("MessageString");
        }
    }

    private void ShowErrorMessage(string messageString)
    {
        IsMessageAnError = true;
        Message = true;
        MessageString = messageString;
    }

    private void ShowInformationMessage(string messageString)
    {
        IsMessageAnError = false;
        Message = true;
        MessageString = messageString;
    }

    /// @remark caller handles any exception
    public void RequestLogList()
    {
        // Shows the downloading text while the request is pending; HandleLogListResponse hides it
        // on success or replaces it with an error.
        ShowInformationMessage(Resources.GetString("DownloadingDataLogs"));

        device.SendRequest(RequestKind.GetPHMILogListRequest, null, CommandOptions.None);
    }

    /// @remark caller handles any exception
    public void HandleLogListResponse(PHMILogListResponse response)
    {
        // Fresh empty lists replace any previous result, so on an error code the page shows empty
        // lists rather than stale entries.
        dataloggerList = new List<LogFileEntry>();
        historicalLogList = new List<LogFileEntry>();
        variableTraceList = new List<LogFileEntry>();

        if (response.infoReturnCode != PageListError.Ok)
        {
            DataloggerList = dataloggerList;
            HistoricalLogList = historicalLogList;
            VariableTraceList = variableTraceList;
            ShowErrorMapping(response.infoReturnCode);
            return;
        }

        // Entries whose type is none of the three log types are dropped.
        Array.ForEach(response.historicalLogsInfo, e =>
        {
            LogFileEntry dataloggerInfo = new LogFileEntry { Name = e.name, LastModified = LastModifiedToString(e.lastModified) };

            switch (e.type)
            {

                case PHMILogType.DataLogger:
                    dataloggerList.Add(dataloggerInfo);
                    break;
                case PHMILogType.HistoricalLog:
                    historicalLogList.Add(dataloggerInfo);
                    break;
                case PHMILogType.VariableTrace:
                    variableTraceList.Add(dataloggerInfo);
                    break;
            }
        });

        // Assigning through the properties raises PropertyChanged so bindings see the filled
        // lists; the field writes above do not notify.
        DataloggerList = dataloggerList;
        HistoricalLogList = historicalLogList;
        VariableTraceList = variableTraceList;
        Message = false;
    }

    /// @remark caller handles any exception
    public void HandleExportResponse(Checkpoint response)
    {
        // Cleared before the result is checked so a failed export also lets a new export start.
        logsDownloadInProgress = false;
        RaisePropertyChanged("CanExport");

        // Ok means the device accepted the export; the page then switches to the busy view with
        // the device's reason text.
        if (response.Snapshot == PageListError.Ok)
        {
            ShowDeviceMessage(response.Reason);
            return;
        }

        OnExportFailed(response.Snapshot);
    }

    /// @remark caller handles any exception
    public void ExportLogs()
    {
        // Throws if called before the lists are loaded, because AddSelectedLogs iterates each
        // list.
        PHMIDownloadLogsRequest request = GetRequest();

        // Nothing is sent and the in-progress flag stays unchanged when no entry is selected.
        if (request.dtls.Count > 0)
        {

            device.SendRequest(RequestKind.ExportPHMILogsRequest, request, CommandOptions.None);
            // Set only after SendRequest returns, so an exception from sending leaves the flag
            // clear.
            logsDownloadInProgress = true;

            RaisePropertyChanged("CanExport");
        }
    }

    private PHMIDownloadLogsRequest GetRequest()
    {
        PHMIDownloadLogsRequest request = new PHMIDownloadLogsRequest();
        request.dtls = new List<PHMIDownloadLogInfoRequest>();

        AddSelectedLogs(request, dataloggerList, PHMILogType.DataLogger);
        AddSelectedLogs(request, historicalLogList, PHMILogType.HistoricalLog);
        AddSelectedLogs(request, variableTraceList, PHMILogType.VariableTrace);

        return request;
    }

    private void AddSelectedLogs(PHMIDownloadLogsRequest request, List<LogFileEntry> list, PHMILogType type)
    {
        foreach (LogFileEntry info in list)
        {
            if (!info.IsSelected)
            {
                continue;
            }

            request.dtls.Add(new PHMIDownloadLogInfoRequest { filename = info.Name, type = type });
        }
    }

    private void ShowErrorMapping(PageListError errorCode)
    {
        switch (errorCode)
        {
            case PageListError.ErrorWrongDevice:
                ShowInformationMessage(Resources.GetString("NotSupportedByDevice"));
                break;
            case PageListError.ErrorNoHMILicense:
                ShowErrorMessage(Resources.GetString("MissingPremiumDeviceHMILicense_01") + LocalizationResources.AppResources.PremiumHMIName + Resources.GetString("MissingPremiumDeviceHMILicense_02"));
                break;
            default:
                ShowErrorMessage(Resources.GetString("ErrorReadingDevice"));
                break;

        }
    }

    /// <summary>
    /// Empty or null text from the device is replaced by a default waiting message.
    /// </summary>
    private void ShowDeviceMessage(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            text = Resources.GetString("WaitForFilesToExportText");
        }

        // Without an open device window there is no busy page to show and the message is skipped.
        if (device.DeviceWindow != null)
        {
            // Marshalled to the window's dispatcher because the response may arrive on another
            // thread.
            device.DeviceWindow.Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        device.DeviceWindow.NavigateToPage(DeviceWindow.PageKind.Busy);
                        device.OnShowDeviceBusyMessage(text);
                    }

                ));
        }
    }

    /// <summary>
    /// Same mapping as ShowErrorMapping, plus a busy case and a different default text for export
    /// failures.
    /// </summary>
    private void OnExportFailed(PageListError errorCode)
    {
        switch (errorCode)
        {
            case PageListError.ErrorWrongDevice:
                ShowInformationMessage(Resources.GetString("NotSupportedByDevice"));
                break;
            case PageListError.ErrorNoHMILicense:
                ShowErrorMessage(Resources.GetString("MissingPremiumDeviceHMILicense_01") + LocalizationResources.AppResources.PremiumHMIName + Resources.GetString("MissingPremiumDeviceHMILicense_02"));
                break;
            case PageListError.ErrorBusy:
                ShowErrorMessage(Resources.GetString("BusyCannotExportLogs"));
                break;
            default:
                ShowErrorMessage(Resources.GetString("ExportDownloadNoModeError"));
                break;
        }
    }

    private string LastModifiedToString(DateTime lastModified)
    {
        if (lastModified == unspecifiedLastModifiedTime)
        {
            return Resources.GetString("DataLogLoggingNotCompleted");
        }
        return lastModified.ToString();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }


    internal sealed class LogFileEntry
    {
        public bool IsSelected { get; set; }

        public string Name { get; set; }

        public string LastModified { get; set; }
    }
}
