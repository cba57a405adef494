/*
 * Holds one device's properties, set and read through get/set pairs and properties, and derives a
 * text description and several yes/no answers from them. Description formats the first one or two
 * entries of Addresses. The capability and presence checks combine deviceType, the capability
 * flags and the link speed, and the flag checks require every bit of the named flag to be set.
 */
using System;
using System.Collections.Generic;

sealed class DeviceRecord
{
    Guid m_gClassGuid;

    /// <summary>
    /// The constructor creates this list empty, so Description reads Count safely unless a caller
    /// replaces this public field with null.
    /// </summary>
    public List<byte[]> Addresses;
    /// <summary>
    /// IsUeaCapable and IsPresentOnNetwork compare this value against the thresholds 1009 and 1011
    /// to choose which rule applies.
    /// </summary>
    public ushort deviceType;

    uint m_iVendorId;
    string m_sManufacturer;
    string m_sFriendlyName;
    uint m_iLinkSpeed;
    string m_sInstanceId;
    DeviceStatus m_eDeviceStatus;
    uint m_iProductId;
    string m_sParentId;
    string m_sLocation;
    int m_iSlotIndex;
    DeviceFlags m_eCapabilityFlags;
    bool m_bPresent;
    string m_sDriverName;
    DeviceKind m_eDeviceKind;

    public DeviceRecord()
    {
        Addresses = new List<byte[]>();
    }

    public Guid GetClassGuid()
    {
        return m_gClassGuid;
    }

    public void SetClassGuid(Guid gClassGuid)
    {
        m_gClassGuid = gClassGuid;
    }

    /// <summary>
    /// Chosen by Addresses.Count: two entries give a text with both formatted, one entry gives a
    /// shorter text with that one, and zero or three or more give an empty string.
    /// </summary>
    public string Description
    {
        get
        {
            if (Addresses.Count == 2)
            {
                return ResourceStrings.blv(739901339) + RouterConfigurationViewModel.FormatMacAddress(Addresses[0]) + ResourceStrings.blv(739901316) + RouterConfigurationViewModel.FormatMacAddress(Addresses[1]);
            }
            else if (Addresses.Count == 1)
            {
                return ResourceStrings.blv(739901362) + RouterConfigurationViewModel.FormatMacAddress(Addresses[0]);
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public uint GetVendorId()
    {
        return this.m_iVendorId;
    }

    public void SetVendorId(uint iVendorId)
    {
        this.m_iVendorId = iVendorId;
    }

    public string Manufacturer
    {
        get
        {
            return m_sManufacturer;
        }
        set
        {
            m_sManufacturer = value;
        }
    }

    public string FriendlyName
    {
        get
        {
            return m_sFriendlyName;
        }
        set
        {
            m_sFriendlyName = value;
        }
    }

    public uint GetLinkSpeed()
    {
        return this.m_iLinkSpeed;
    }

    public void SetLinkSpeed(uint iLinkSpeed)
    {
        this.m_iLinkSpeed = iLinkSpeed;
    }

    public string InstanceId
    {
        get
        {
            return m_sInstanceId;
        }
        set
        {
            m_sInstanceId = value;
        }
    }

    public DeviceStatus GetDeviceStatus()
    {
        return m_eDeviceStatus;
    }

    public void SetDeviceStatus(DeviceStatus eDeviceStatus)
    {
        m_eDeviceStatus = eDeviceStatus;
    }

    /// <summary>
    /// From 1009 up, only the UeaCapable flag counts. Below 1009, either that flag or a link speed
    /// under Limits.LinkSpeedLimit is enough. For example, type 1000 with no flags and a speed
    /// below the limit gives true.
    /// </summary>
    public bool IsUeaCapable
    {
        get
        {
            if (this.deviceType >= 1009)
            {
                return (this.GetCapabilityFlags() & DeviceFlags.UeaCapable) == DeviceFlags.UeaCapable;
            }

            if ((this.GetCapabilityFlags() & DeviceFlags.UeaCapable) == DeviceFlags.UeaCapable)
            {
                return true;
            }

            return this.GetLinkSpeed() < Limits.LinkSpeedLimit;
        }
    }

    /// <summary>
    /// Splits on three ranges. Below 1009 it uses the same flag-or-speed rule as IsUeaCapable, and
    /// from 1009 to 1011 only the UeaCapable flag counts. Above 1011 only PresentOnNetwork counts,
    /// so for type 1012 the UeaCapable flag alone gives false.
    /// </summary>
    public bool IsPresentOnNetwork()
    {
        if (this.deviceType < 1009)
        {
            if ((this.GetCapabilityFlags() & DeviceFlags.UeaCapable) == DeviceFlags.UeaCapable)
            {
                return true;
            }

            return this.GetLinkSpeed() < Limits.LinkSpeedLimit;
        }

        if (this.deviceType >= 1009 && this.deviceType <= 1011)
        {
            return (this.GetCapabilityFlags() & DeviceFlags.UeaCapable) == DeviceFlags.UeaCapable;
        }

        return (this.GetCapabilityFlags() & DeviceFlags.PresentOnNetwork) == DeviceFlags.PresentOnNetwork;
    }

    /// <summary>
    /// As with the other flag checks here, the result is true only when every bit of
    /// DeviceFlags.Enabled is set in the stored value.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            return (this.GetCapabilityFlags() & DeviceFlags.Enabled) == DeviceFlags.Enabled;
        }
    }

    public uint GetProductId()
    {
        return this.m_iProductId;
    }

    public void SetProductId(uint iProductId)
    {
        this.m_iProductId = iProductId;
    }

    public string ParentId
    {
        get
        {
            return m_sParentId;
        }
        set
        {
            m_sParentId = value;
        }
    }

    public bool IsRemovable()
    {
        return (this.GetCapabilityFlags() & DeviceFlags.Removable) == DeviceFlags.Removable;
    }

    public bool IsHidden()
    {
        return (this.GetCapabilityFlags() & DeviceFlags.Hidden) == DeviceFlags.Hidden;
    }

    public string Location
    {
        get
        {
            return m_sLocation;
        }
        set
        {
            m_sLocation = value;
        }
    }

    public int GetSlotIndex()
    {
        return m_iSlotIndex;
    }

    public void SetSlotIndex(int iSlotIndex)
    {
        m_iSlotIndex = iSlotIndex;
    }

    public DeviceFlags GetCapabilityFlags()
    {
        return m_eCapabilityFlags;
    }

    public void SetCapabilityFlags(DeviceFlags eCapabilityFlags)
    {
        m_eCapabilityFlags = eCapabilityFlags;
    }

    public bool IsPresent
    {
        get
        {
            return m_bPresent;
        }
        set
        {
            m_bPresent = value;
        }
    }

    public string DriverName
    {
        get
        {
            return m_sDriverName;
        }
        set
        {
            m_sDriverName = value;
        }
    }

    public DeviceKind GetDeviceKind()
    {
        return m_eDeviceKind;
    }

    public void SetDeviceKind(DeviceKind eDeviceKind)
    {
        m_eDeviceKind = eDeviceKind;
    }

    /// <summary>
    /// True only for DeviceKind.Removed; IsPresent is a separate stored value and is not consulted
    /// here.
    /// </summary>
    public bool IsRemoved
    {
        get
        {
            return (this.GetDeviceKind() == DeviceKind.Removed);
        }
    }
}
