using System.Collections.Generic;

// The records the device node (App.Firewall.DeviceViewModel) sends through the hub, and the permission
// list a folder or a device gets back.

/// <summary>Ends the assistance request a device has open (MessageKind.CloseRequestedAssistance): the
/// device's GUID and the text the operator gave when closing it.</summary>
[BinaryContract]
internal struct CloseDeviceRequestAssistance
{
    [FieldId(0)]
    public byte[] DeviceID;
    [FieldId(1)]
    public string RequestType;
}

/// <summary>A device's notes as the operator edited them (MessageKind.EditDeviceNotesRequest).</summary>
[BinaryContract]
internal struct DeviceNotesEdit
{
    [FieldId(0)]
    public int DeviceID;
    [FieldId(1)]
    public string Notes;
}

/// <summary>A device's location as the operator set it (MessageKind.EditMachineGeolocation): the place's
/// text and the coordinates in units of 1e-7 degrees.</summary>
[BinaryContract]
internal struct DeviceLocationEdit
{
    [FieldId(0)]
    public int DeviceID;
    [FieldId(1)]
    public string Address;
    [FieldId(2)]
    public int Latitude;
    [FieldId(3)]
    public int Longitude;
}

/// <summary>
/// The permission list of a folder or a device as the server sends it (the permissions of
/// ComputerPolicyResponse, which the hub hands to the node's RefreshPermissions): the entries, and the two
/// ids each new PermissionEntry keeps (its Position and Depth: the device's and the folder's, as the hub's
/// PermissionAdder fills them).
/// </summary>
[BinaryContract]
internal struct Sheet
{
    [FieldId(0)]
    public List<AccessEntryData> Items;
    [FieldId(1)]
    public int Row;
    [FieldId(2)]
    public int Column;
}
