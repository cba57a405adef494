/*
 * Runs a modal dialog for editing one packet filter rule, matched by MAC address, Ethernet type,
 * IP protocol, IPv4 address (single, range or subnet) and TCP/UDP port (single or range). The
 * dialog is its own DataContext, so its option dictionaries, Selected...Option properties and
 * Is... flags are the surface the XAML binds to. Each Selected...Option setter raises
 * PropertyChanged, keeps the Is... flags in step and reruns ValidateDataStates, which turns the OK
 * button on only when every active option has its values entered. The FilterRule constructor first
 * runs the parameterless one and then maps the rule's fields back onto options and editors. The
 * MACAddress, IPAddress1/2, IPPort1/2, EthernetType and ProtocolType getters turn the current
 * selections back into rule values, with each filter that does not apply falling back to the
 * Defaults pair.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using App.Views;

namespace App
{
    /// <summary>
    /// Interaction logic for FilterRuleDialog.xaml
    /// </summary>
    internal sealed partial class FilterRuleDialog : ModernDialog, INotifyPropertyChanged
    {
        /// <summary>
        /// Last result of ValidateDataStates; read and changed through IsValid so a change raises a
        /// notification.
        /// </summary>
        private bool isValid;
        /// <summary>
        /// Backing fields for the Selected...Option properties. Assigning these directly skips the
        /// setters, so no notification, no flag update and no validation happen.
        /// </summary>
        private EthernetTypes.EthernetType selectedEthernetTypeOption;
        private FilterRuleDialog.MACAddressFilterOption selectedMACAddressOption;
        public FilterRuleDialog.IPAddressFilterOption selectedIPAddressOption;
        private FilterRuleDialog.IPPortFilterOption selectedIPPortOption;
        private EthernetTypes.IPProtocolType selectedProtocolTypeOption;
        /// <summary>
        /// Flags derived from the selected options by the setters below, each with its own property
        /// so it can raise its own change notification; all start false, which matches the Any
        /// options.
        /// </summary>
        private bool isSingleMACAddress;
        private bool isSingleIPPort;
        private bool isRangeIPPort;
        public bool isSingleIPAddress;
        public bool isRangeIPAddress;
        public bool isSubnetIPAddress;

        /// <summary>
        /// Display tables for the option lists, filled once in the constructor with Dictionary.Add,
        /// which throws on a repeated key, so each enum value appears at most once per table.
        /// </summary>
        private System.Collections.Generic.Dictionary<FilterRuleDialog.MACAddressFilterOption, string> macAddressOptionsDictionary = new System.Collections.Generic.Dictionary<FilterRuleDialog.MACAddressFilterOption, string>();
        private System.Collections.Generic.Dictionary<EthernetTypes.EthernetType, string> ethernetTypeOptionsDictionary = new System.Collections.Generic.Dictionary<EthernetTypes.EthernetType, string>();
        private System.Collections.Generic.Dictionary<FilterRuleDialog.IPAddressFilterOption, string> iPAddressOptionsDictionary = new System.Collections.Generic.Dictionary<FilterRuleDialog.IPAddressFilterOption, string>();
        private System.Collections.Generic.Dictionary<FilterRuleDialog.IPPortFilterOption, string> iPPortOptionsDictionary = new System.Collections.Generic.Dictionary<FilterRuleDialog.IPPortFilterOption, string>();
        private System.Collections.Generic.Dictionary<EthernetTypes.IPProtocolType, string> protocolTypeOptionsDictionary = new System.Collections.Generic.Dictionary<EthernetTypes.IPProtocolType, string>();

        /// <summary>
        /// Builds the option tables, sets every selection to Any and sets up the OK and Cancel
        /// buttons; the FilterRule overload chains to this one before it loads a rule.
        /// </summary>
        public FilterRuleDialog () : base()
        {
            // Must run first: ValidateDataStates sets OkButton.IsEnabled, and the other methods
            // read the editor controls.
            this.InitializeComponent();
            // Binding to the dialog itself lets the XAML reach the dictionaries and
            // Selected...Option properties directly.
            this.DataContext = this;
            // Each Any entry, here and in the other four tables, uses the same StringResources.inz
            // key, so all the tables show the same label for Any.
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Any                                     , StringResources.inz(-2001886152));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.ARP                                     , StringResources.inz(-2001886412));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.WOL                                     , StringResources.inz(-2001886406));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.TRILL                                   , StringResources.inz(-2001886392));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.DECnet_Phase_IV                         , StringResources.inz(-2001886354));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Reverse_ARP                             , StringResources.inz(-2001886344));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.AppleTalk                               , StringResources.inz(-2001886570));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.AppleTalk_ARP                           , StringResources.inz(-2001886550));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.IEEE_802_1Q_AND_802_1AQ                 , StringResources.inz(-2001886522));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.IPX_0x8137                              , StringResources.inz(-2001886491));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.IPX_0x8138                              , StringResources.inz(-2001886471));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.QNX_Qnet                                , StringResources.inz(-2001886691));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.IPv4                                    , StringResources.inz(-2001886674));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.IPv6                                    , StringResources.inz(-2001886667));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Ethernet_flow_control                   , StringResources.inz(-2001886662));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.IEEE_802_3                              , StringResources.inz(-2001886626));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.CobraNet                                , StringResources.inz(-2001886596));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.MPLS_unicast                            , StringResources.inz(-2001886835));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.MPLS_multicast                          , StringResources.inz(-2001886822));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.PPPoE_Discovery_Stage                   , StringResources.inz(-2001886795));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.PPPoE_Session_Stage                     , StringResources.inz(-2001886775));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Jumbo_Frames                            , StringResources.inz(-2001886737));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.HomePlug_1_0_MME                        , StringResources.inz(-2001886724));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.IEEE_802_1X                             , StringResources.inz(-2001886955));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.PROFINET                                , StringResources.inz(-2001886923));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.HyperSCSI                               , StringResources.inz(-2001886899));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.AoE                                     , StringResources.inz(-2001886883));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.EtherCAT                                , StringResources.inz(-2001886859));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.IEEE_802_1ad_AND_802_1aq                , StringResources.inz(-2001887098));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Ethernet_Powerlink                      , StringResources.inz(-2001887070));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.LLDP                                    , StringResources.inz(-2001887047));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.SERCOS_III                              , StringResources.inz(-2001887003));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.HomePlug_AVMME                          , StringResources.inz(-2001886988));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Media_Redundancy_Protocol_IEC62439_2    , StringResources.inz(-2001887218));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.MAC_security_IEEE_802_1AE               , StringResources.inz(-2001887181));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Precision_Time_Protocol_IEEE_1588       , StringResources.inz(-2001887151));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.IEEE_802_1ag_CFM_Protocol               , StringResources.inz(-2001883257));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.FCoE                                    , StringResources.inz(-2001883234));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.FCoE_Initialization_Protocol            , StringResources.inz(-2001883229));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.RoCE                                    , StringResources.inz(-2001883206));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.HSR                                     , StringResources.inz(-2001883185));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Ethernet_Configuration_Testing_Protocol , StringResources.inz(-2001883179));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Q_in_Q                                  , StringResources.inz(-2001883385));
            this.EthernetTypeOptionsDictionary.Add (EthernetTypes.EthernetType.Veritas_LLT                             , StringResources.inz(-2001883382));

            // Because EthernetTypes.IPProtocolType.Any and IPv4 are both added as keys, Add would
            // throw if they were equal; the same holds for every pair in each table.
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.Any                 , StringResources.inz(-2001886152));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.HOPOPT              , StringResources.inz(-2001883368));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ICMP                , StringResources.inz(-2001883349));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IGMP                , StringResources.inz(-2001883344));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPv4                , StringResources.inz(-2001883323));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ST                  , StringResources.inz(-2001883318));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.TCP                 , StringResources.inz(-2001883311));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.CBT                 , StringResources.inz(-2001883289));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.EGP                 , StringResources.inz(-2001883283));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IGP                 , StringResources.inz(-2001883277));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.BBN_RCC_MON         , StringResources.inz(-2001883271));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.NVPII               , StringResources.inz(-2001883497));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.PUP                 , StringResources.inz(-2001883494));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ARGUS               , StringResources.inz(-2001883488));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.EMCON               , StringResources.inz(-2001883468));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.XNET                , StringResources.inz(-2001883464));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.CHAOS               , StringResources.inz(-2001883443));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.MUX                 , StringResources.inz(-2001883439));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.UDP                 , StringResources.inz(-2001883417));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.DCN_MEAS            , StringResources.inz(-2001883411));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.HMP                 , StringResources.inz(-2001883394));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.PRM                 , StringResources.inz(-2001883644));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.XNS_IDP             , StringResources.inz(-2001883638));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.TRUNK_1             , StringResources.inz(-2001883620));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.TRUNK_2             , StringResources.inz(-2001883602));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.LEAF_1              , StringResources.inz(-2001883600));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.LEAF_2              , StringResources.inz(-2001883581));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.RDP                 , StringResources.inz(-2001883562));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IRTP                , StringResources.inz(-2001883557));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ISO_TP4             , StringResources.inz(-2001883552));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.NETBLT              , StringResources.inz(-2001883534));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.MFE_NSP             , StringResources.inz(-2001883771));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.MERIT_INP           , StringResources.inz(-2001883753));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.DCCP                , StringResources.inz(-2001883737));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType._3PC                , StringResources.inz(-2001883732));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IDPR                , StringResources.inz(-2001883726));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.XTP                 , StringResources.inz(-2001883705));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.DDP                 , StringResources.inz(-2001883699));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IDPR_CMTP           , StringResources.inz(-2001883693));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.TP_PLUS_PLUS        , StringResources.inz(-2001883677));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IL                  , StringResources.inz(-2001883672));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPv6                , StringResources.inz(-2001883649));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SDRP                , StringResources.inz(-2001883900));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPv6_Route          , StringResources.inz(-2001883895));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPv6_Frag           , StringResources.inz(-2001883880));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IDRP                , StringResources.inz(-2001883864));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.RSVP                , StringResources.inz(-2001883843));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.GRE                 , StringResources.inz(-2001883838));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.MHRP                , StringResources.inz(-2001883832));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.BNA                 , StringResources.inz(-2001883811));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ESP                 , StringResources.inz(-2001883805));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.AH                  , StringResources.inz(-2001883799));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.I_NLSP              , StringResources.inz(-2001883792));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SWIPE               , StringResources.inz(-2001884029));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.NARP                , StringResources.inz(-2001884009));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.MOBILE              , StringResources.inz(-2001884004));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.TLSP                , StringResources.inz(-2001883985));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SKIP                , StringResources.inz(-2001883980));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPv6_ICMP           , StringResources.inz(-2001883975));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPv6_NoNxt          , StringResources.inz(-2001883959));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPv6_Opts           , StringResources.inz(-2001883944));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.CFTP                , StringResources.inz(-2001883928));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SAT_EXPAK           , StringResources.inz(-2001883907));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.KRYPTOLAN           , StringResources.inz(-2001884147));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.RVD                 , StringResources.inz(-2001884131));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPPC                , StringResources.inz(-2001884125));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SAT_MON             , StringResources.inz(-2001884120));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.VISA                , StringResources.inz(-2001884102));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPCV                , StringResources.inz(-2001884081));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.CPNX                , StringResources.inz(-2001884076));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.CPHB                , StringResources.inz(-2001884071));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.WSN                 , StringResources.inz(-2001884050));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.PVP                 , StringResources.inz(-2001884044));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.BR_SAT_MON          , StringResources.inz(-2001884038));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SUN_ND              , StringResources.inz(-2001884279));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.WB_MON              , StringResources.inz(-2001884260));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.WB_EXPAK            , StringResources.inz(-2001884241));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ISO_IP              , StringResources.inz(-2001884240));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.VMTP                , StringResources.inz(-2001884221));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SECURE_VMTP         , StringResources.inz(-2001884216));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.VINES               , StringResources.inz(-2001884186));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.TTP_IPTM            , StringResources.inz(-2001884182));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.NSFNET_IGP          , StringResources.inz(-2001884168));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.DGP                 , StringResources.inz(-2001884393));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.TCF                 , StringResources.inz(-2001884387));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.EIGRP               , StringResources.inz(-2001884381));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.OSPF                , StringResources.inz(-2001884361));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.Sprite_RPC          , StringResources.inz(-2001884356));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.LARP                , StringResources.inz(-2001884341));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.MTP                 , StringResources.inz(-2001884336));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.AX_DOT_25           , StringResources.inz(-2001884314));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPIP                , StringResources.inz(-2001884310));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.MICP                , StringResources.inz(-2001884289));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SCC_SP              , StringResources.inz(-2001884540));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ETHERIP             , StringResources.inz(-2001884521));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ENCAP               , StringResources.inz(-2001884519));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.GMTP                , StringResources.inz(-2001884499));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IFMP                , StringResources.inz(-2001884494));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.PNNI                , StringResources.inz(-2001884473));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.PIM                 , StringResources.inz(-2001884468));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ARIS                , StringResources.inz(-2001884462));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SCPS                , StringResources.inz(-2001884441));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.QNX                 , StringResources.inz(-2001884436));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.A_SLASH_N           , StringResources.inz(-2001884430));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPComp              , StringResources.inz(-2001884424));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SNP                 , StringResources.inz(-2001884661));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.Compaq_Peer         , StringResources.inz(-2001884655));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPX_in_IP           , StringResources.inz(-2001884625));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.VRRP                , StringResources.inz(-2001884609));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.PGM                 , StringResources.inz(-2001884604));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.L2TP                , StringResources.inz(-2001884598));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.DDX                 , StringResources.inz(-2001884577));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IATP                , StringResources.inz(-2001884571));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.STP                 , StringResources.inz(-2001884566));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SRP                 , StringResources.inz(-2001884560));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.UTI                 , StringResources.inz(-2001884794));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SMP                 , StringResources.inz(-2001884788));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SM                  , StringResources.inz(-2001884782));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.PTP                 , StringResources.inz(-2001884775));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IS_IS_over_IP       , StringResources.inz(-2001884753));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.FIRE                , StringResources.inz(-2001884741));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.CRTP                , StringResources.inz(-2001884736));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.CRUDP               , StringResources.inz(-2001884715));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SSCOPMCE            , StringResources.inz(-2001884711));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.IPLT                , StringResources.inz(-2001884694));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SPS                 , StringResources.inz(-2001884673));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.PIPE                , StringResources.inz(-2001884923));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.SCTP                , StringResources.inz(-2001884918));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.FC                  , StringResources.inz(-2001884897));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.RSVP_E2E_IGNO       , StringResources.inz(-2001884890));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.MobilityHeader      , StringResources.inz(-2001884880));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.UDPLite             , StringResources.inz(-2001884854));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.MPLS_in_IP          , StringResources.inz(-2001884836));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.manet               , StringResources.inz(-2001884821));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.HIP                 , StringResources.inz(-2001884801));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.Shim6               , StringResources.inz(-2001885051));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.WESP                , StringResources.inz(-2001885047));
            this.ProtocolTypeOptionsDictionary.Add (EthernetTypes.IPProtocolType.ROHC                , StringResources.inz(-2001885026));

            // The Single entries for IP address, MAC address and port share one resource key, as
            // the Any entries do.
            this.IPAddressOptionsDictionary.Add (FilterRuleDialog.IPAddressFilterOption.Any, StringResources.inz(-2001886152));
            this.IPAddressOptionsDictionary.Add (FilterRuleDialog.IPAddressFilterOption.SingleIP, StringResources.inz(-2001885021));

            this.MACAddressOptionsDictionary.Add (FilterRuleDialog.MACAddressFilterOption.Any, StringResources.inz(-2001886152));
            this.MACAddressOptionsDictionary.Add (FilterRuleDialog.MACAddressFilterOption.Single, StringResources.inz(-2001885021));

            this.IPPortOptionsDictionary.Add (FilterRuleDialog.IPPortFilterOption.Any, StringResources.inz(-2001886152));
            this.IPPortOptionsDictionary.Add (FilterRuleDialog.IPPortFilterOption.SinglePort, StringResources.inz(-2001885021));
            
            // RangeIP and RangePort share one resource key. These entries are added after the MAC
            // and port Single entries, but each still goes into its own table.
            this.IPAddressOptionsDictionary.Add (FilterRuleDialog.IPAddressFilterOption.SubnetIP, StringResources.inz(-2001885002));
            this.IPAddressOptionsDictionary.Add (FilterRuleDialog.IPAddressFilterOption.RangeIP, StringResources.inz(-2001884999));
            this.IPPortOptionsDictionary.Add (FilterRuleDialog.IPPortFilterOption.RangePort, StringResources.inz(-2001884999));

            // For the three enums declared in this class, Any is 0, the same as the fields'
            // default, so these setters find no change and return without notifying or validating;
            // whether the two EthernetTypes assignments fire depends on those enums' values.
            this.SelectedMACAddressOption                   = FilterRuleDialog.MACAddressFilterOption.Any;
            this.SelectedEthernetTypeOption                 = EthernetTypes.EthernetType.Any;
            this.SelectedIPAddressOption                    = FilterRuleDialog.IPAddressFilterOption.Any;
            this.SelectedIPPortOption                       = FilterRuleDialog.IPPortFilterOption.Any;
            this.SelectedProtocolTypeOption                 = EthernetTypes.IPProtocolType.Any;

			// Replaces ModernDialog's button list so that only OK and Cancel are shown.
			var temp = new System.Collections.Generic.List<Button>();
			temp.Add (this.OkButton);
			temp.Add (this.CancelButton);
			this.Buttons = temp;
            
            // Called directly because the assignments above may all be no-ops. With MAC Any and an
            // Ethernet type that is not IPv4 (Any and IPv4 are distinct keys), every check passes,
            // so the dialog opens with OK enabled.
            this.ValidateDataStates();
        }
        
        /// <summary>
        /// Loads an existing rule into the dialog. The chained constructor has already set every
        /// selection to Any, which the branches below rely on.
        /// </summary>
        public FilterRuleDialog(FilterRule filter) 
            : this()
        {
            // A null or empty MAC array both mean Any.
            if (filter.MACAddress == null || filter.MACAddress.Length == 0)
            {
                this.SelectedMACAddressOption = FilterRuleDialog.MACAddressFilterOption.Any;
            }
            else 
            {
                // The option is set before the editor is filled, so the validation run by this
                // setter reads the editor before the rule's MAC bytes are assigned.
                this.SelectedMACAddressOption = FilterRuleDialog.MACAddressFilterOption.Single;
                this.singleMACAddressFilterOptionData.MACAddress = filter.MACAddress;
            }

            // The subnet flag is tested first: a subnet rule always loads as SubnetIP, holding the
            // address and its mask, whatever the two values are.
            if (!filter.IsIPAddress2Subnet)
            {
                // The Defaults pair is tested before equality, so a pair matching Defaults.fss and
                // Defaults.fst loads as Any even if both values are the same.
                if (filter.IPAddress1 == Defaults.fss && filter.IPAddress2 == Defaults.fst)
                {
                    this.SelectedIPAddressOption = FilterRuleDialog.IPAddressFilterOption.Any;
                }
                else if (filter.IPAddress1 == filter.IPAddress2) 
                {
                    // Equal bounds load as SingleIP. This mirrors the getters, which read the one
                    // single-address editor for both IPAddress1 and IPAddress2.
                    this.SelectedIPAddressOption = FilterRuleDialog.IPAddressFilterOption.SingleIP;
                    this.singleIPAddressFilterOptionData.IPAddressAsUInt32 = filter.IPAddress1;
                }
                else
                {
                    // The previous option is Any here, so UpdateIPAddressOptions copies nothing,
                    // and both range editors are filled explicitly.
                    this.SelectedIPAddressOption = FilterRuleDialog.IPAddressFilterOption.RangeIP;
                    this.rangeIPAddress1FilterOptionData.IPAddressAsUInt32 = filter.IPAddress1;      
                    this.rangeIPAddress2FilterOptionData.IPAddressAsUInt32 = filter.IPAddress2;
                }
            }
            else
            {
                // Address and mask go into the two subnet editors, which IPAddress1 and IPAddress2
                // read back in the same order.
                this.SelectedIPAddressOption = FilterRuleDialog.IPAddressFilterOption.SubnetIP;
                this.subnetIPAddress1FilterOptionData.IPAddressAsUInt32 = filter.IPAddress1;
                this.subnetIPAddress2FilterOptionData.IPAddressAsUInt32 = filter.IPAddress2;
            }

            // Same pattern as the addresses, without a subnet case: the Defaults pair gives Any,
            // equal ports give SinglePort, otherwise RangePort. For example, ports 80 and 80 give
            // SinglePort holding 80.
            if (filter.IPPort1 == Defaults.fsu && filter.IPPort2 == Defaults.fsv)
            {
                this.SelectedIPPortOption = FilterRuleDialog.IPPortFilterOption.Any;
            }
            else if (filter.IPPort1 == filter.IPPort2) 
            {
                this.SelectedIPPortOption = FilterRuleDialog.IPPortFilterOption.SinglePort;
                this.singleIPPortFilterOptionData.PortNumber = filter.IPPort1;
            }
            else
            {
                this.SelectedIPPortOption = FilterRuleDialog.IPPortFilterOption.RangePort;
                // The previous port option is Any, so UpdateIPPortOptions copies nothing, and both
                // range editors are filled here.
                this.rangeIPPort1FilterOptionData.PortNumber = filter.IPPort1;      
                this.rangeIPPort2FilterOptionData.PortNumber = filter.IPPort2;
            }

            // Set last, after the address and port editors hold the rule's values, so any
            // validation these setters run sees the loaded data. Address and port options are
            // loaded even when the type is not IPv4; the getters ignore them in that case.
            this.SelectedEthernetTypeOption = filter.EthernetType;
            this.SelectedProtocolTypeOption = filter.ProtocolType;
        }

        /// <summary>
        /// Mirrors the last validation result. It notifies only on an actual change, so repeated
        /// validations that give the same answer stay quiet.
        /// </summary>
        public bool IsValid
        {
            get { return this.isValid; }
            set
            {
                if (value != this.isValid)
                {
                    this.isValid = value;
                    // This key is also the one FilterOptionData_PropertyChanged listens for.
                    this.OnPropertyChanged (StringResources.inz(-2001884979));
                }
            }
        }

        /// <summary>
        /// First address bound of the rule. It comes from the editor for the current option only
        /// when the Ethernet type is IPv4 and the option is not Any; otherwise it is Defaults.fss.
        /// For example, with ARP selected and RangeIP chosen, this still returns Defaults.fss.
        /// </summary>
        public uint? IPAddress1
        {
            get
            {
                if (this.IsIP)
                {
                    var temp = this.GetIPAddressFilterOptionData(this.SelectedIPAddressOption, true);
                    if (temp != null)
                    {
                        // May pass on a null from an empty editor; ValidateDataStates treats that
                        // as incomplete input.
                        return temp.IPAddressAsUInt32;
                    }
                }
                return Defaults.fss;
            }
        }

        /// <summary>
        /// Second bound, resolved like IPAddress1 but with the second editor of a range or subnet
        /// and Defaults.fst as the fallback. For SingleIP both bounds read the same editor, so a
        /// single address becomes an equal pair.
        /// </summary>
        public uint? IPAddress2
        {
            get
            {
                if (this.IsIP)
                {
                    var temp = this.GetIPAddressFilterOptionData(this.SelectedIPAddressOption, false);
                    if (temp != null)
                    {
                        return temp.IPAddressAsUInt32;
                    }
                }
                return Defaults.fst;
            }
        }

        /// <summary>
        /// Maps an option to the editor that holds its value: null for Any and for any undefined
        /// value, the single editor for SingleIP whatever ip1 is, and the first or second editor
        /// for RangeIP and SubnetIP as chosen by ip1.
        /// </summary>
        private IpAddressBox GetIPAddressFilterOptionData (
            FilterRuleDialog.IPAddressFilterOption filterOption, bool ip1)
        {
            switch (filterOption)
            {
                case FilterRuleDialog.IPAddressFilterOption.Any:
                    return null;

                case FilterRuleDialog.IPAddressFilterOption.SingleIP:
                    return this.singleIPAddressFilterOptionData;

                case FilterRuleDialog.IPAddressFilterOption.RangeIP:
                    return ip1 ? this.rangeIPAddress1FilterOptionData : this.rangeIPAddress2FilterOptionData;

                case FilterRuleDialog.IPAddressFilterOption.SubnetIP:
                    return ip1 ? this.subnetIPAddress1FilterOptionData : this.subnetIPAddress2FilterOptionData;
            }
            return null;
        }

        /// <summary>
        /// MAC bytes for the rule. These come from the editor only when Single is selected and are
        /// null for Any. The Ethernet type does not gate this value, unlike the address and port
        /// values.
        /// </summary>
        public byte[] MACAddress
        {
            get
            {
                switch (this.SelectedMACAddressOption)
                {
                    case FilterRuleDialog.MACAddressFilterOption.Single:
                        return this.singleMACAddressFilterOptionData.MACAddress;
                }
                return null;
            }
        }

        /// <summary>
        /// First port bound. The editor's value applies only when the type is IPv4 and the protocol
        /// is TCP or UDP; otherwise Defaults.fsu is returned. For example, IPv4 with ICMP and a
        /// port range selected still yields Defaults.fsu.
        /// </summary>
        public ushort? IPPort1
        {
            get
            {
                if (this.IsTCPorUDP)
                {
                    var temp = this.GetIPPortFilterOptionData(this.SelectedIPPortOption, true);
                    if (temp != null)
                    {
                        return temp.PortNumber;
                    }
                }
                return Defaults.fsu;
            }
        }

        /// <summary>
        /// Second port bound, falling back to Defaults.fsv. For SinglePort both bounds read the
        /// same editor, giving an equal pair that the FilterRule constructor reads back as
        /// SinglePort.
        /// </summary>
        public ushort? IPPort2
        {
            get
            {
                if (this.IsTCPorUDP)
                {
                    var temp = this.GetIPPortFilterOptionData(this.SelectedIPPortOption, false);
                    if (temp != null)
                    {
                        return temp.PortNumber;
                    }
                }
                return Defaults.fsv;
            }
        }

        /// <summary>
        /// Port version of GetIPAddressFilterOptionData: null for Any or an undefined value, the
        /// single editor whatever port1 is, and for RangePort the first or second editor as chosen
        /// by port1.
        /// </summary>
        private PortFilter GetIPPortFilterOptionData (
            FilterRuleDialog.IPPortFilterOption filterOption, bool port1)
        {
            switch (filterOption)
            {
                case FilterRuleDialog.IPPortFilterOption.Any:
                    return null;

                case FilterRuleDialog.IPPortFilterOption.SinglePort:
                    return this.singleIPPortFilterOptionData;

                case FilterRuleDialog.IPPortFilterOption.RangePort:
                    return port1 ? this.rangeIPPort1FilterOptionData : this.rangeIPPort2FilterOptionData;
            }
            return null;
        }

        /// <summary>
        /// Returns the selection as is, with no fallback.
        /// </summary>
        public EthernetTypes.EthernetType EthernetType
        {
            get
            {
                return this.SelectedEthernetTypeOption;
            }
        }

        /// <summary>
        /// Returns the selected protocol even when the Ethernet type is not IPv4; only the port
        /// getters depend on that combination.
        /// </summary>
        public EthernetTypes.IPProtocolType ProtocolType
        {
            get
            {
                return this.SelectedProtocolTypeOption;
            }
        }

        /// <summary>
        /// Each table property returns the same instance filled by the constructor, for the option
        /// lists to bind to.
        /// </summary>
        public System.Collections.Generic.Dictionary<FilterRuleDialog.MACAddressFilterOption, string> MACAddressOptionsDictionary
        {
            get
            {
                return this.macAddressOptionsDictionary;
            }
        }

        public System.Collections.Generic.Dictionary<EthernetTypes.EthernetType, string> EthernetTypeOptionsDictionary
        {
            get
            {
                return this.ethernetTypeOptionsDictionary;
            }
        }

        public System.Collections.Generic.Dictionary<FilterRuleDialog.IPAddressFilterOption, string> IPAddressOptionsDictionary
        {
            get
            {
                return this.iPAddressOptionsDictionary;
            }
        }

        public System.Collections.Generic.Dictionary<FilterRuleDialog.IPPortFilterOption, string> IPPortOptionsDictionary
        {
            get
            {
                return this.iPPortOptionsDictionary;
            }
        }

        public System.Collections.Generic.Dictionary<EthernetTypes.IPProtocolType, string> ProtocolTypeOptionsDictionary
        {
            get
            {
                return this.protocolTypeOptionsDictionary;
            }
        }

        /// <summary>
        /// A change raises three notifications. The third key is also raised by
        /// SelectedProtocolTypeOption, and whether the address and port options apply depends on
        /// this selection.
        /// </summary>
        public EthernetTypes.EthernetType SelectedEthernetTypeOption
        {
            get { return this.selectedEthernetTypeOption; }
            set
            {
                if (value != this.selectedEthernetTypeOption)
                {
                    this.selectedEthernetTypeOption = value;
                    this.OnPropertyChanged (StringResources.inz(-2001884961));
                    this.OnPropertyChanged (StringResources.inz(-2001884930));
                    this.OnPropertyChanged (StringResources.inz(-2001885181));
                    // Runs after the field is set, because IsIP and IsTCPorUDP read the field
                    // directly.
                    this.ValidateDataStates();
                }
            }
        }

        /// <summary>
        /// Keeps IsSingleMACAddress equal to (option == Single) and revalidates, since only Single
        /// requires MAC bytes.
        /// </summary>
        public FilterRuleDialog.MACAddressFilterOption SelectedMACAddressOption
        {
            get 
            { 
                return this.selectedMACAddressOption; 
            }
            set
            {
                if (value != this.selectedMACAddressOption)
                {
                    this.selectedMACAddressOption = value;
                    this.OnPropertyChanged (StringResources.inz(-2001885166));
                    this.IsSingleMACAddress = this.selectedMACAddressOption == FilterRuleDialog.MACAddressFilterOption.Single;
                    this.ValidateDataStates();
                }
            }
        }

        public FilterRuleDialog.IPAddressFilterOption SelectedIPAddressOption
        {
            get 
            { 
                return this.selectedIPAddressOption; 
            }
            set
            {
                if (value != this.selectedIPAddressOption)
                {
                    // Must run before the field is overwritten: the helper reads the editor of the
                    // option being left, which it finds through the old value passed here.
                    UpdateIPAddressOptions (selectedIPAddressOption, value);

                    this.selectedIPAddressOption = value;
                    this.OnPropertyChanged (StringResources.inz(-2001885133));
                    // These three flags end up with at most one of them true, and all are false
                    // for Any.
                    this.IsSingleIPAddress = this.selectedIPAddressOption == FilterRuleDialog.IPAddressFilterOption.SingleIP;
                    this.IsRangeIPAddress = this.selectedIPAddressOption == FilterRuleDialog.IPAddressFilterOption.RangeIP;
                    this.IsSubnetIPAddress = this.selectedIPAddressOption == FilterRuleDialog.IPAddressFilterOption.SubnetIP;
                    this.ValidateDataStates();
                }
            }
        }

        private void UpdateIPAddressOptions (FilterRuleDialog.IPAddressFilterOption lastOption, FilterRuleDialog.IPAddressFilterOption newOption)
        {
            var dest = GetIPAddressFilterOptionData (lastOption, true);
            if (dest != null)
            {
                // The source editor is skipped so it is not written onto itself.
                if (dest != this.singleIPAddressFilterOptionData)
                {
                    this.singleIPAddressFilterOptionData.IPAddressAsUInt32 = dest.IPAddressAsUInt32;
                }
                if (dest != this.rangeIPAddress1FilterOptionData)
                {
                    this.rangeIPAddress1FilterOptionData.IPAddressAsUInt32 = dest.IPAddressAsUInt32;
                }
                if (dest != this.subnetIPAddress1FilterOptionData)
                {
                    this.subnetIPAddress1FilterOptionData.IPAddressAsUInt32 = dest.IPAddressAsUInt32;
                }
            }
        }

        /// <summary>
        /// Same sequence as SelectedIPAddressOption: carry the value over from the old option,
        /// store, notify, update the two port flags, then revalidate.
        /// </summary>
        public FilterRuleDialog.IPPortFilterOption SelectedIPPortOption
        {
            get 
            { 
                return this.selectedIPPortOption; 
            }
            set
            {
                if (value != this.selectedIPPortOption)
                {
                    UpdateIPPortOptions (selectedIPPortOption, value);

                    this.selectedIPPortOption = value;
                    this.OnPropertyChanged (StringResources.inz(-2001885099));
                    this.IsSingleIPPort = this.selectedIPPortOption == FilterRuleDialog.IPPortFilterOption.SinglePort;
                    this.IsRangeIPPort = this.selectedIPPortOption == FilterRuleDialog.IPPortFilterOption.RangePort;
                    this.ValidateDataStates();
                }
            }
        }

        /// <summary>
        /// Port version of UpdateIPAddressOptions: the single port or range start of the option
        /// being left is copied into whichever of those two editors is not the source. The range
        /// end is left alone.
        /// </summary>
        private void UpdateIPPortOptions (FilterRuleDialog.IPPortFilterOption lastOption, FilterRuleDialog.IPPortFilterOption newOption)
        {
            var dest = GetIPPortFilterOptionData (lastOption, true);
            if (dest != null)
            {
                if (dest != this.singleIPPortFilterOptionData)
                {
                    this.singleIPPortFilterOptionData.PortNumber = dest.PortNumber;
                }
                if (dest != this.rangeIPPort1FilterOptionData)
                {
                    this.rangeIPPort1FilterOptionData.PortNumber = dest.PortNumber;
                }
            }
        }

        /// <summary>
        /// Changes whether IsTCPorUDP holds, so the port checks in ValidateDataStates can switch on
        /// or off. It raises the same extra key as the Ethernet type setter.
        /// </summary>
        public EthernetTypes.IPProtocolType SelectedProtocolTypeOption
        {
            get { return this.selectedProtocolTypeOption; }
            set
            {
                if (value != this.selectedProtocolTypeOption)
                {
                    this.selectedProtocolTypeOption = value;
                    this.OnPropertyChanged (StringResources.inz(-2001885078));
                    this.OnPropertyChanged (StringResources.inz(-2001885181));
                    this.ValidateDataStates();
                }
            }
        }

        /// <summary>
        /// SubnetMask only for SubnetIP, where the second bound is a mask rather than an address;
        /// IPAddress otherwise, Any included.
        /// </summary>
        public AddressType IPAddress2Type
        {
            get
            {
                if (this.SelectedIPAddressOption == FilterRuleDialog.IPAddressFilterOption.SubnetIP)
                {
                    return AddressType.SubnetMask;
                }
                return AddressType.IPAddress;
            }
        }

        /// <summary>
        /// True only for the IPv4 Ethernet type; IPv6 and every other type make the address and
        /// port filters inactive.
        /// </summary>
        public bool IsIP
        {
            get
            {
                return this.selectedEthernetTypeOption == EthernetTypes.EthernetType.IPv4;
            }
        }

        /// <summary>
        /// True only for IPv4 together with TCP or UDP. For example, IPv4 with UDP gives true, IPv6
        /// with UDP gives false, and IPv4 with ICMP gives false.
        /// </summary>
        public bool IsTCPorUDP
        {
            get
            {
                if (this.IsIP)
                {
                    if (this.selectedProtocolTypeOption == EthernetTypes.IPProtocolType.TCP ||
                        this.selectedProtocolTypeOption == EthernetTypes.IPProtocolType.UDP)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Set only by SelectedMACAddressOption. Like the other Is... flags, it notifies only when
        /// the value actually changes.
        /// </summary>
        public bool IsSingleMACAddress
        {
            get { return this.isSingleMACAddress; }
            set
            {
                if (value != this.isSingleMACAddress)
                {
                    this.isSingleMACAddress = value;                     
                    this.OnPropertyChanged (StringResources.inz(-2001881207));
                }
            }
        }

        public bool IsSingleIPPort
        {
            get { return this.isSingleIPPort; }
            set
            {
                if (value != this.isSingleIPPort)
                {
                    this.isSingleIPPort = value;                     
                    this.OnPropertyChanged (StringResources.inz(-2001881184));
                }
            }
        }

        public bool IsRangeIPPort
        {
            get { return this.isRangeIPPort; }
            set
            {
                if (value != this.isRangeIPPort)
                {
                    this.isRangeIPPort = value;                     
                    this.OnPropertyChanged (StringResources.inz(-2001881157));
                }
            }
        }

        /// <summary>
        /// Set by SelectedIPAddressOption together with IsRangeIPAddress and IsSubnetIPAddress.
        /// </summary>
        public bool IsSingleIPAddress
        {
            get { return this.isSingleIPAddress; }
            set
            {
                if (value != this.isSingleIPAddress)
                {
                    this.isSingleIPAddress = value;                     
                    this.OnPropertyChanged (StringResources.inz(-2001881129));
                }
            }
        }

        public bool IsRangeIPAddress
        {
            get { return this.isRangeIPAddress; }
            set
            {
                if (value != this.isRangeIPAddress)
                {
                    this.isRangeIPAddress = value;                     
                    this.OnPropertyChanged (StringResources.inz(-2001881105));
                }
            }
        }

        public bool IsSubnetIPAddress
        {
            get { return this.isSubnetIPAddress; }
            set
            {
                if (value != this.isSubnetIPAddress)
                {
                    this.isSubnetIPAddress = value;
                    this.OnPropertyChanged (StringResources.inz(-2001881096));
                }
            }
        }

        /// <summary>
        /// Recomputes whether the current input makes a complete rule. It starts from true and ANDs
        /// in one check per active filter, then pushes the result to both the OK button and
        /// IsValid.
        /// </summary>
        void ValidateDataStates()
        {
            bool isValid = true;

            // A Single MAC option needs non-null bytes from the editor.
            if (this.SelectedMACAddressOption == FilterRuleDialog.MACAddressFilterOption.Single)
            {
                isValid &= this.MACAddress != null;
            }

            // Address and port checks apply only to IPv4; for any other type the entries on those
            // editors are ignored and cannot block OK.
            if (this.IsIP)
            {
                if (this.SelectedIPAddressOption != FilterRuleDialog.IPAddressFilterOption.Any)
                {
                    uint? u;
                    // Both getters go through the same temporary; && stops after a null first
                    // bound, so IPAddress2 is read only when IPAddress1 has a value.
                    isValid &= ((u = this.IPAddress1) != null) && ((u = this.IPAddress2) != null);
                }
                // Ports count only for TCP or UDP with a non-Any option. For example, IPv4, UDP
                // and RangePort with the end port left empty gives a null IPPort2, so OK is
                // disabled.
                if (this.IsTCPorUDP && this.SelectedIPPortOption != FilterRuleDialog.IPPortFilterOption.Any)
                {
                    isValid &= this.IPPort1 != null && this.IPPort2 != null;
                }
            }

            // The button is set directly as well as through IsValid, so OK follows each validation
            // even when IsValid does not change.
            this.OkButton.IsEnabled = isValid;
            this.IsValid = isValid;
        }
        
        /// <summary>
        /// Reruns validation when a sender raises a notification with the same key IsValid uses;
        /// notifications with any other property name are ignored.
        /// </summary>
        void FilterOptionData_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == StringResources.inz(-2001884979))
            {
                this.ValidateDataStates();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected void OnPropertyChanged (string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler (this, new System.ComponentModel.PropertyChangedEventArgs (propertyName));
            }
        }

        /// <summary>
        /// Any is 0, equal to the default of selectedIPAddressOption, so the field starts in the
        /// Any state before any setter runs.
        /// </summary>
        public enum IPAddressFilterOption
        {
            Any = 0,
            SingleIP = 1,
            RangeIP = 2,
            SubnetIP = 3,
        }

        /// <summary>
        /// Any is 0, the default of selectedIPPortOption; there is no subnet form for ports.
        /// </summary>
        public enum IPPortFilterOption
        {
            Any = 0,
            SinglePort = 1,
            RangePort = 2,
        }

        /// <summary>
        /// Any is 0, matching the field default; the FilterRule constructor maps a null or empty
        /// MAC array to Any.
        /// </summary>
        public enum MACAddressFilterOption
        {
            Any = 0,
            Single = 1,
        }
    }
}
