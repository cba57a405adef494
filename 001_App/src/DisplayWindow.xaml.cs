/*
 * Accumulates per-protocol byte totals from Ethernet frames and turns the largest into display
 * rows. AddPacket classifies each frame into a string key and adds its length to a (total,
 * inbound, outbound) tuple in _PacketDetails. RebuildTopProtocols later sorts those tuples by
 * total and rewrites the observable ProtocolMapList in place. Reset empties the totals but leaves
 * the list as it was.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using App.Views;

internal sealed class ProtocolStatistics : INotifyPropertyChanged
{
    //******************
    // メンバ変数
    //******************
    private int _MaxProtcolList; // ポート情報ウィンドウの最大件数
    /// <summary>
    /// Divisor applied to every byte count in RebuildTopProtocols; a value of zero makes that
    /// division throw DivideByZeroException.
    /// </summary>
    private int _PacketSum; // パケット総数
    private ObservableCollection<Tuple<string, string, string, string, string, string>> _PackTypeList = new ObservableCollection<Tuple<string, string, string, string, string, string>>();
    /// <summary>
    /// Key is the protocol label; Item1 holds all bytes, Item2 inbound bytes and Item3 outbound
    /// bytes.
    /// </summary>
    private Dictionary<string, Tuple<int, int, int>> _PacketDetails = new Dictionary<string, Tuple<int, int, int>>();

    //******************
    // プロパティ定義
    //******************
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string p)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(p));
        }
    }
    /// <summary>
    /// Replacing the collection raises PropertyChanged, while Clear and Add in RebuildTopProtocols
    /// change it in place and rely on the collection's own change events.
    /// </summary>
    public ObservableCollection<Tuple<string, string, string, string, string, string>> ProtocolMapList
    {
        get { return _PackTypeList; }
        set
        {
            _PackTypeList = value;
            OnPropertyChanged("ProtocolMapList");
        }
    }

    //******************
    // メソッド
    //******************
    public ProtocolStatistics(int MaxProtcolList, int PacketSum)
    {
        _MaxProtcolList = MaxProtcolList;
        _PacketSum = PacketSum;
    }

    // パケット解析テーブルにPacket別の情報(パケット数)を積算して更新
    public void AddPacket(byte[] packet, int offset, int length, PacketCountMode dir)
    {
        string key;

        // パケットからプロトコル種類を抽出し分類
        if (MacAddressFormatter.IsIPv6Frame(packet, offset, length) == false)
        {
            MacAddressFormatter.EthernetType eth_proto = MacAddressFormatter.GetEthernetType(packet, offset, length);

            if (eth_proto == MacAddressFormatter.EthernetType.IPv4)
            {
                MacAddressFormatter.IPProtocolType ip_proto = MacAddressFormatter.GetIPProtocol(packet, offset, length);

                // IPプロトコルでTCPとUDPの場合はポート番号で分類
                if (ip_proto == MacAddressFormatter.IPProtocolType.TCP || ip_proto == MacAddressFormatter.IPProtocolType.UDP)
                {
                    UInt16 dport, sport;
                    MacAddressFormatter.GetPort(packet, offset, length, out dport, out sport);

                    int port = (dir == PacketCountMode.Outbound ? dport : sport);

                    // TCP and UDP keys carry a port: the destination port for outbound frames and
                    // the source port otherwise, so an outbound TCP frame to port 443 gives key
                    // TCP.443.
                    key = String.Format("{0}.{1}", Enum.GetName(typeof(MacAddressFormatter.IPProtocolType), ip_proto), port);
                }
                else
                {
                    key = String.Format("{0}", Enum.GetName(typeof(MacAddressFormatter.IPProtocolType), ip_proto));
                }
            }
            else
            {
                key = String.Format("{0}", Enum.GetName(typeof(MacAddressFormatter.EthernetType), eth_proto));
            }
        }
        else
        {
            // Every IPv6 frame is counted under this single key.
            key = "UnKnown";
        }

        if (_PacketDetails != null && _PacketDetails.ContainsKey(key))
        {
            // Tuples are immutable, so each update replaces the entry; any direction other than
            // Outbound counts as inbound. Example: (100, 60, 40) plus an outbound 20-byte frame
            // becomes (120, 60, 60).
            if (dir == PacketCountMode.Outbound)
            {
                _PacketDetails[key] = new Tuple<int, int, int>(_PacketDetails[key].Item1 + length, _PacketDetails[key].Item2, _PacketDetails[key].Item3 + length);
                return;
            }
            _PacketDetails[key] = new Tuple<int, int, int>(_PacketDetails[key].Item1 + length, _PacketDetails[key].Item2 + length, _PacketDetails[key].Item3);
            return;
        }

        // The first frame for a key creates its entry, with the length in the total and in one
        // direction slot.
        if (dir == PacketCountMode.Outbound)
        {
            _PacketDetails.Add(key, new Tuple<int, int, int>(length, 0, length));
            return;
        }
        _PacketDetails.Add(key, new Tuple<int, int, int>(length, length, 0));
    }


    // パケット解析テーブルから指定件数分表示情報を作成する
    public void RebuildTopProtocols(int SumInbound, int SumOutbound)
    {
        // パケット解析テーブルをクリアする
        ProtocolMapList.Clear();

        // 通信量が多い順に必要件数分を対象に実行
        foreach (var packetDetail in _PacketDetails.OrderByDescending(pair => pair.Value.Item1).Take(_MaxProtcolList))
        {
            // Percentages stay 0 when the matching sum is zero, so no division by zero happens
            // there.
            float PerSumInbound = 0;
            float PerSumOutbound = 0;

            if (SumOutbound > 0)
            {
                // The division is done in integers before the float assignment, so the percentage
                // is truncated: 1 * 100 / 3 gives 33.
                PerSumOutbound = (packetDetail.Value.Item3 * 100) / SumOutbound;
            }
            if (SumInbound > 0)
            {
                PerSumInbound = (packetDetail.Value.Item2 * 100) / SumInbound;
            }

            // Rows come in descending order of total, at most _MaxProtcolList of them; the columns
            // are key, total, inbound, inbound percent, outbound and outbound percent, and each
            // byte count is integer-divided by _PacketSum before formatting.
            ProtocolMapList.Add(new Tuple<string, string, string, string, string, string>(
                                                    packetDetail.Key, String.Format("{0}", MacAddressFormatter.HumanReadablePacketSize(packetDetail.Value.Item1 / _PacketSum)), 
                                                    String.Format("{0}", MacAddressFormatter.HumanReadablePacketSize(packetDetail.Value.Item2 / _PacketSum)), 
                                                    String.Format("{0}", PerSumInbound), 
                                                    String.Format("{0}", MacAddressFormatter.HumanReadablePacketSize(packetDetail.Value.Item3 / _PacketSum)), 
                                                    String.Format("{0}", PerSumOutbound)));
        }
    }

    public void Reset()
    {
        if (_PacketDetails != null)
        {
            _PacketDetails.Clear();
        }
    }
}
