/*
 * Holds one interface's IP address, subnet mask and kind, and raises a change notification when
 * the kind changes. Two static tables translate each kind to its resource display string and back.
 */
using System;
using System.Collections.Generic;

namespace App.Views
{
    internal sealed class InterfaceConfig : Entity
    {
        public enum InterfaceKind
        {
            LAN, WAN
        }

        public readonly static Dictionary<InterfaceKind, string> KindNames = new Dictionary<InterfaceKind, string>
        {
            [InterfaceKind.LAN] = Resource.ETHERNET,
            [InterfaceKind.WAN] = Resource.WLAN
        };

        /// <summary>
        /// Must stay the exact inverse of KindNames; a new kind needs an entry in both tables.
        /// </summary>
        public readonly static Dictionary<string, InterfaceConfig.InterfaceKind> KindsByName = new Dictionary<string, InterfaceKind>
        {
           [Resource.ETHERNET] = InterfaceConfig.InterfaceKind.LAN,
           [Resource.WLAN] = InterfaceConfig.InterfaceKind.WAN
        };

        public InterfaceConfig()
        {
            _NetworkInterface = InterfaceKind.LAN;
        }

        public InterfaceConfig(InterfaceConfig network)
        {
            IpAddress = network.IpAddress;
            SubnetMask = network.SubnetMask;
            // The field starts at LAN, so copying a WAN kind also raises a change notification.
            NetworkInterface = network.NetworkInterface;
        }

        public bool HasValidAddressAndMask()
        {
            if(IpHelper.IsNotNull(IpAddress) && IpHelper.IsNotNull(SubnetMask)) {
                return true;
            }
            return false;
        }

        private InterfaceKind _NetworkInterface;

        public InterfaceKind NetworkInterface
        {
            get { return _NetworkInterface; }
            set
            {
                // Notifies only on a real change, so assigning the same kind raises nothing.
                if (value != _NetworkInterface)
                {
                    _NetworkInterface = value;
                    NotifyPropertyChanged("NetworkInterface");
                }
            }
        }

        public bool IsNetworkAddress()
        {
            UInt32 ipnum = IpHelper.ToUInt32(IpAddress);
            UInt32 submasknum = IpHelper.ToUInt32(SubnetMask);

            return (ipnum & ~submasknum) == 0;
        }
    }
}
