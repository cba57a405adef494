using App.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

/// <summary>
/// Counts bytes per remote address and lists the busiest ones. Each entry holds total, output and
/// input byte counts, the IP text and the hardware address text.
/// </summary>
sealed class AddressTrafficViewModel : INotifyPropertyChanged
{
    #region ViewModel

    int topCount;
    int unitDivisor;

    ObservableCollection<Tuple<string, string, string, string, string, string, string>> addressMapList = new ObservableCollection<Tuple<string, string, string, string, string, string, string>>();

    Dictionary<string, Tuple<int, int, int, string, string>> traffic = new Dictionary<string, Tuple<int, int, int, string, string>>();

    /// <summary>
    /// tCount limits how many entries RefreshAddressMap lists. divisor scales byte counts before
    /// unit formatting.
    /// </summary>
    public AddressTrafficViewModel(int tCount, int divisor)
    {
        topCount = tCount;
        unitDivisor = divisor;
    }

    public ObservableCollection<Tuple<string, string, string, string, string, string, string>> AddressMapList { get => addressMapList; set { addressMapList = value; RaisePropertyChanged("AddressMapList"); } }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Functional

    public void RecordPacket(byte[] packet, int offset, int dLength, PacketCountMode mode)
    {
        string rAddress = string.Empty;
        byte[] byMacRAddress = null;
        string rHardAdd = string.Empty;
        string rPCAdd;

        // When the header check passes, every such packet is counted under the single key "IPv6".
        if (!MacAddressFormatter.IsIPv6Frame(packet, offset, dLength))
        {
            // Input packets are keyed by their source, and everything else by their destination,
            // so the key always names the remote peer.
            if (mode == PacketCountMode.Input)
            {
                if (MacAddressFormatter.GetEthernetType(packet, offset, dLength) == MacAddressFormatter.EthernetType.IPv4)
                    MacAddressFormatter.GetSourceIpAddress(packet, offset, dLength, out rAddress);

                MacAddressFormatter.GetSourceMacAddress(packet, offset, dLength, out byMacRAddress);
            }
            else
            {
                if (MacAddressFormatter.GetEthernetType(packet, offset, dLength) == MacAddressFormatter.EthernetType.IPv4)
                    MacAddressFormatter.GetDestinationIpAddress(packet, offset, dLength, out rAddress);

                MacAddressFormatter.GetDestinationMacAddress(packet, offset, dLength, out byMacRAddress);
            }

            rHardAdd = MacAddressFormatter.ConvertMacHexaToString(byMacRAddress);

            rPCAdd = rAddress + "/" + rHardAdd;
        }
        else
        {
            rAddress = string.Empty;
            rHardAdd = "IPv6";
            rPCAdd = "IPv6";
        }

        if (traffic != null && traffic.ContainsKey(rPCAdd))
        {
            // Current connection counter has to increment
            if (mode == PacketCountMode.Input)
            {
                // Input adds to the total (Item1) and the input count (Item3). Counts are int and
                // can overflow on long captures.
                traffic[rPCAdd] = new Tuple<int, int, int, string, string>(traffic[rPCAdd].Item1 + dLength, traffic[rPCAdd].Item2, traffic[rPCAdd].Item3 + dLength, rAddress, rHardAdd);
            }
            else
            {
                traffic[rPCAdd] = new Tuple<int, int, int, string, string>(traffic[rPCAdd].Item1 + dLength, traffic[rPCAdd].Item2 + dLength, traffic[rPCAdd].Item3, rAddress, rHardAdd);
            }
        }
        else
        {
            // Add a new connection entry
            if (mode == PacketCountMode.Input)
            {
                traffic.Add(rPCAdd, new Tuple<int, int, int, string, string>(dLength, 0, dLength, rAddress, rHardAdd));
            }
            else
            {
                traffic.Add(rPCAdd, new Tuple<int, int, int, string, string>(dLength, dLength, 0, rAddress, rHardAdd));
            }
        }
    }

    /// <summary>
    /// Rebuilds the list in place, ordered by total bytes, keeping at most topCount entries.
    /// </summary>
    public void RefreshAddressMap(int outputTotal, int inputTotal)
    {
        AddressMapList.Clear();
        KeyValuePair<string, Tuple<int, int, int, string, string>> keyValue;

        foreach (var tuple in (traffic.OrderByDescending((kv) => kv.Value.Item1).Take(topCount)))
        {
            float per_temp = 0;
            float per_total = 0;

            keyValue = tuple;

            if (inputTotal > 0)
            {
                // The division is done on integers before storing to float, so percentages are
                // whole numbers: 1 of 3 bytes gives 33, shown as "33.00". A zero total leaves the
                // percentage at 0.
                per_temp = (keyValue.Value.Item3 * 100) / inputTotal;
            }

            if (outputTotal > 0)
            {
                per_total = (keyValue.Value.Item2 * 100) / outputTotal;
            }

            // Columns in order: IP, hardware address, total, output, output percent, input, input
            // percent. The byte division by unitDivisor is also an integer division.
            AddressMapList.Add(new Tuple<string, string, string, string, string, string, string>(keyValue.Value.Item4, keyValue.Value.Item5,
                string.Format("{0:f2}", (MacAddressFormatter.GetUnitAutomatically(keyValue.Value.Item1 / unitDivisor))),
                string.Format("{0:f2}", (MacAddressFormatter.GetUnitAutomatically(keyValue.Value.Item2 / unitDivisor))),
                string.Format("{0:f2}", per_total),
                string.Format("{0:f2}", (MacAddressFormatter.GetUnitAutomatically(keyValue.Value.Item3 / unitDivisor))),
                string.Format("{0:f2}", per_temp)));
        }
    }

    public void ClearTraffic()
    {
        if (traffic != null) traffic.Clear();
    }

    #endregion
}
