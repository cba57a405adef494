using System.Collections.Generic;
using App.Views;

// The records of the domain operation log (DomainOperationLogViewModel, the SearchPage): the query it
// sends (RequestKind.DomainOperationLogsRequest) and the reply it lists.

/// <summary>
/// A query of the domain's operation log: the author (by name, or by id for one author's history, -1 for
/// any), the target's type, its name and its id (for one target's history, -1 for any), the operation, the
/// result and the time span.
/// </summary>
[BinaryContract]
internal struct DomainOperationLogFilter
{
    [FieldId(0)]
    public string AuthorName;
    [FieldId(1)]
    public int AuthorId;
    [FieldId(2)]
    public AuditTargetType TargetType;
    [FieldId(3)]
    public string TargetName;
    [FieldId(4)]
    public int TargetId;
    [FieldId(5)]
    public AuditActionType Operation;
    [FieldId(6)]
    public AuditResult Result;
    [FieldId(7)]
    public RequestContext StartTimestamp;
    [FieldId(8)]
    public RequestContext EndTimestamp;
}

/// <summary>
/// The server's answer to a log query: its status, the entries found and the description texts their
/// Count values point to (DescriptionMessage.ModuleCode).
/// </summary>
[BinaryContract]
internal struct DomainOperationLogsResponse
{
    [FieldId(0)]
    public ResponseStatus Result;
    [FieldId(1)]
    public List<DomainOperationLogEntry> Logs;
    [FieldId(2)]
    public List<DescriptionMessage> DescriptionMessages;
}

/// <summary>
/// One logged operation: the operation (TargetRef), the target's type (OwnerRef), the result (SourceRef),
/// the author's and the target's names followed by the other values of the description (Tags), the
/// author's id (Start), the target's id (End), the time (Route) and the code of its description text
/// (Count).
/// </summary>
[BinaryContract]
internal struct DomainOperationLogEntry
{
    [FieldId(0)]
    public AuditActionType TargetRef;
    [FieldId(1)]
    public AuditTargetType OwnerRef;
    [FieldId(2)]
    public AuditResult SourceRef;
    [FieldId(3)]
    public List<string> Tags;
    [FieldId(4)]
    public int Start;
    [FieldId(5)]
    public int End;
    [FieldId(6)]
    public RequestContext Route;
    [FieldId(7)]
    public int Count;
}

/// <summary>A description's format text ({0}, {1}... take an entry's Tags) under its code.</summary>
[BinaryContract]
internal struct DescriptionMessage
{
    [FieldId(0)]
    public int ModuleCode;
    [FieldId(1)]
    public string Text;
}

/// <summary>
/// The status of a log query's answer, as HandleLoadResponse handles them.
/// </summary>
internal enum ResponseStatus
{
    Failure,
    InsufficientPermissions,
    ModuleCodeNotFound,
    PartialResult,
    Success,
}
