using System;
using System.Collections.Generic;

// The messages of the device window's processes, files and system info pages, each sent under the
// RequestKind of its name. A device answers a change of its files (new folder, delete, rename, upload)
// with the changed folder's listing.

/// <summary>
/// One process of the device's process list, with the values 003's ControlCenterSDK.ProcessInfo holds
/// (the serializer carries no fractions, so the CPU usage is in whole percent, as the page shows it).
/// </summary>
[BinaryContract]
internal struct ProcessRecord
{
    [FieldId(0)] public string Name;
    [FieldId(1)] public uint CpuUsage;
    [FieldId(2)] public uint MemoryUsage;
    [FieldId(3)] public uint ProcessId;
}

/// <summary>The device's processes (RequestKind.ProcessListReply, the answer to ProcessListRequest).</summary>
[BinaryContract]
internal struct ProcessListReply
{
    [FieldId(0)] public List<ProcessRecord> Processes;
}

/// <summary>Ends a process of the device (RequestKind.KillProcessRequest).</summary>
[BinaryContract]
internal struct KillProcessRequest
{
    [FieldId(0)] public uint ProcessId;
}

/// <summary>One entry of a device folder's listing.</summary>
[BinaryContract]
internal struct FileRecord
{
    [FieldId(0)] public string Name;
    [FieldId(1)] public bool IsDirectory;
    [FieldId(2)] public long Size;
    [FieldId(3)] public DateTime LastWriteTime;
}

/// <summary>
/// A path on the device: the folder to list (FolderListRequest), to create (CreateFolderRequest) or the
/// file to send back (FileDownloadRequest).
/// </summary>
[BinaryContract]
internal struct FilePathRequest
{
    [FieldId(0)] public string Path;
}

/// <summary>The entries of a device folder (RequestKind.FolderListReply).</summary>
[BinaryContract]
internal struct FolderListReply
{
    [FieldId(0)] public string Path;
    [FieldId(1)] public List<FileRecord> Items;
}

/// <summary>Deletes files and folders of the device (RequestKind.DeleteFilesRequest).</summary>
[BinaryContract]
internal struct DeleteFilesRequest
{
    [FieldId(0)] public string Folder;
    [FieldId(1)] public List<string> Paths;
}

/// <summary>Renames a file or folder of the device (RequestKind.RenameFileRequest).</summary>
[BinaryContract]
internal struct RenameFileRequest
{
    [FieldId(0)] public string Path;
    [FieldId(1)] public string NewName;
}

/// <summary>
/// A file's content: sent to the device (FileUploadRequest) or sent back by it (FileDownloadReply).
/// </summary>
[BinaryContract]
internal struct FileContent
{
    [FieldId(0)] public string Path;
    [FieldId(1)] public byte[] Content;
}

/// <summary>The device's memory in kilobytes (RequestKind.MemoryInfoReply, the answer to MemoryInfoRequest).</summary>
[BinaryContract]
internal struct MemoryInfoReply
{
    [FieldId(0)] public ulong TotalMemory;
    [FieldId(1)] public ulong AvailableMemory;
}
