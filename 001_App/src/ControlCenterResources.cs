/*
 * Declares data-only structs marked Contract, plus a delegate that receives a CacheEntry. Each
 * field carries a Member ordinal, and in every struct these ordinals start at zero and have no
 * gaps. The structs have only public fields and no behaviour. Some of their fields use enums from
 * App.Views. Because these are value types, copying a struct copies its fields, but array and List
 * fields still refer to the same object.
 */
using System;
using App.Views;

/// <summary>
/// Start (ordinal 2) and End (ordinal 7) are both GridCellInfo values. Decision defaults to Deny,
/// because Deny is zero.
/// </summary>
[Contract]
internal struct SettingsRecord {
    [Member(0)]
    public int Version;
    [Member(1)]
    public int Revision;
    [Member(2)]
    public GridCellInfo Start;
    [Member(3)]
    public bool IsEnabled;
    [Member(4)]
    public int Limit;
    [Member(5)]
    public bool IsLocked;
    [Member(6)]
    public int Count;
    [Member(7)]
    public GridCellInfo End;
    [Member(8)]
    public bool IsDefault;
    [Member(9)]
    public AccessDecision Decision;
}
/// <summary>
/// A copy of this struct shares the same Data array with the original, so writing through either
/// copy changes both.
/// </summary>
[Contract]
internal struct BinaryPayload {
    [Member(0)]
    public byte[] Data;
    [Member(1)]
    public int Length;
}
[Contract]
internal struct ActivityRecord {
    [Member(0)]
    public int Id;
    [Member(1)]
    public int Status;
    [Member(2)]
    public string Title;
    [Member(3)]
    public int Size;
    [Member(4)]
    public string Path;
    [Member(5)]
    public DateTime CreatedAt;
    [Member(6)]
    public DateTime UpdatedAt;
}
[Contract]
internal struct FileDescriptor {
    [Member(0)]
    public byte[] Content;
    [Member(1)]
    public string Name;
    [Member(2)]
    public int Offset;
    [Member(3)]
    public int ChunkLength;
    [Member(4)]
    public string Owner;
    [Member(5)]
    public string Checksum;
}
internal delegate void ResultCallback(CacheEntry entry);
/// <summary>
/// Targets is null in a default instance, and copies of the struct share one list.
/// </summary>
[Contract]
internal struct PermissionGrant {
    [Member(0)]
    public RemoteActionType Action;
    [Member(1)]
    public RequestContext Context;
    [Member(2)]
    public int Attempts;
    [Member(3)]
    public System.Collections.Generic.List<string> Targets;
}
[Contract]
internal struct SlotAssignment {
    [Member(0)]
    public int SlotIndex;
    [Member(1)]
    public GridCellInfo Window;
}
/// <summary>
/// The ordinals run from 0 to 19 in field order. LoginIdentifier defaults to None, and the boolean
/// flags default to false.
/// </summary>
[Contract]
internal struct AccountProfile {
    [Member(0)]
    public string Username;
    [Member(1)]
    public bool IsActive;
    [Member(2)]
    public string FirstName;
    [Member(3)]
    public string LastName;
    [Member(4)]
    public string Email;
    [Member(5)]
    public string Phone;
    [Member(6)]
    public string Department;
    [Member(7)]
    public string Company;
    [Member(8)]
    public string Address;
    [Member(9)]
    public string City;
    [Member(10)]
    public string Notes;
    [Member(11)]
    public DomainAction PrimaryRights;
    [Member(12)]
    public DomainAction SecondaryRights;
    [Member(13)]
    public System.Collections.Generic.List<LicenseRecord> Rules;
    [Member(14)]
    public DateTime CreatedAt;
    [Member(15)]
    public bool IsAdmin;
    [Member(16)]
    public bool IsLocked;
    [Member(17)]
    public bool MustChangePassword;
    [Member(18)]
    public LoginIdentifierType LoginIdentifier;
    [Member(19)]
    public DateTime LastLoginAt;
}
[Contract]
internal struct NamedItem {
    [Member(0)]
    public int Index;
    [Member(1)]
    public string Label;
}
[Contract]
internal struct BlobHeader {
    [Member(0)]
    public int Major;
    [Member(1)]
    public int Minor;
    [Member(2)]
    public int Build;
    [Member(3)]
    public int Patch;
    [Member(4)]
    public int PayloadSize;
    [Member(5)]
    public byte[] Payload;
}
