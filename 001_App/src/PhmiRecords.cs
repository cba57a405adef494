using System;
using System.Collections.Generic;

// The records the device window exchanges with a device's PHMI (its web pages and its logs), binary
// records like the SDK's.

/// <summary>
/// The status a device's PHMI answers with. PhmiScreenViewModel calls Ok okCode; its errorCode is the
/// one failure it words apart.
/// </summary>
internal enum PageListError
{
    Ok,
    ErrorWrongDevice,
    ErrorNoHMILicense,
    ErrorBusy,
    errorCode,
    okCode = Ok,
}

/// <summary>
/// The folder a PHMI log is in.
/// </summary>
internal enum PHMILogType
{
    DataLogger,
    HistoricalLog,
    VariableTrace,
}

/// <summary>
/// A page of the device's PHMI (DeviceListResult.phmiPages).
/// </summary>
[BinaryContract]
internal struct Note
{
    [FieldId(0)]
    public string Text;
}

/// <summary>
/// The device's answer to GetPHMIWebPagesListRequest.
/// </summary>
[BinaryContract]
internal struct DeviceListResult
{
    [FieldId(0)]
    public PageListError status;
    [FieldId(1)]
    public List<Note> phmiPages;
}

/// <summary>
/// A log in the device's answer to GetPHMILogListRequest.
/// </summary>
[BinaryContract]
internal struct PHMILogInfo
{
    [FieldId(0)]
    public string name;
    [FieldId(1)]
    public DateTime lastModified;
    [FieldId(2)]
    public PHMILogType type;
}

/// <summary>
/// The device's answer to GetPHMILogListRequest.
/// </summary>
[BinaryContract]
internal struct PHMILogListResponse
{
    [FieldId(0)]
    public PageListError infoReturnCode;
    [FieldId(1)]
    public PHMILogInfo[] historicalLogsInfo;
}

/// <summary>
/// A log to export (PHMIDownloadLogsRequest.dtls).
/// </summary>
[BinaryContract]
internal struct PHMIDownloadLogInfoRequest
{
    [FieldId(0)]
    public string filename;
    [FieldId(1)]
    public PHMILogType type;
}

/// <summary>
/// The ExportPHMILogsRequest: the logs to export.
/// </summary>
[BinaryContract]
internal struct PHMIDownloadLogsRequest
{
    [FieldId(0)]
    public List<PHMIDownloadLogInfoRequest> dtls;
}

/// <summary>
/// The device's answer to ExportPHMILogsRequest: its status and the text it shows while it exports.
/// </summary>
[BinaryContract]
internal struct Checkpoint
{
    [FieldId(0)]
    public PageListError Snapshot;
    [FieldId(1)]
    public string Reason;
}
