using System;
using System.Collections.Generic;

// The requests the device node (App.Firewall.DeviceViewModel) sends through the hub for its device:
// an update task, the install of a pending patch or update, and a new routing rule of a router.

/// <summary>
/// Schedules an update task (MessageKind.ScheduleUpdate) for the listed devices: the task's type,
/// when it runs (the schedule form's choice), and its start and repeat date.
/// </summary>
[BinaryContract]
internal struct TaskOperation_Create
{
    [FieldId(0)]
    public List<int> DeviceIDs;
    [FieldId(1)]
    public int Type;
    [FieldId(2)]
    public int When;
    [FieldId(3)]
    public DateTime DateTime;
    [FieldId(4)]
    public DateTime Repeat;
}

/// <summary>Installs the pending patch or update on the listed devices (MessageKind.InstallUpdate).</summary>
[BinaryContract]
internal struct TaskOperation_InstallPatch
{
    [FieldId(0)]
    public List<int> DeviceIDs;
}

/// <summary>A new routing rule of a router (MessageKind.CreateRoutingRuleRequest): the subnet behind it,
/// its mask and the gateway, as the rule form gives them.</summary>
[BinaryContract]
internal struct RouterPrivateSubnet
{
    [FieldId(0)]
    public int RouterID;
    [FieldId(1)]
    public string SubnetIP;
    [FieldId(2)]
    public string SubnetMask;
    [FieldId(3)]
    public string GatewayIP;
}
