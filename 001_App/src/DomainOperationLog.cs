using System;

/// <summary>
/// One row of the domain's operation log (DomainOperationLogViewModel.DomainOperationLogsList): who
/// did what to which target, when, with which result, and the description the server's text for
/// the operation gives.
/// </summary>
internal sealed class DomainOperationLog
{
    public string AuthorName { get; set; }

    public int AuthorId { get; set; }

    public TargetTypeEntry TargetType { get; set; }

    public string TargetName { get; set; }

    public int TargetId { get; set; }

    public ProductOption Operation { get; set; }

    public LicenseOption Result { get; set; }

    public DateTimeOffset Time { get; set; }

    public string Description { get; set; }
}
