/*
 * Pairs an IP assignment mode with the text shown for it; both are set by the constructor and stay
 * writable through the properties.
 */
using System;
using App.Views;

sealed class NetworkInterfaceOption
{
    public NetworkInterfaceOption(AssignmentMode key, String displayName) {
        IPAssignmentMode = key;
        DisplayName = displayName;
    }

    public AssignmentMode IPAssignmentMode {
        get{ return key; }
        set{ key = value; }
    }

    public String DisplayName {
        get {return displayName; }
        set{ displayName = value; }
    }


    private AssignmentMode key;
    private String displayName;
}
