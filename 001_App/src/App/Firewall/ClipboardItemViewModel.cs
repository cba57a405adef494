using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading;

namespace App.Firewall
{
    sealed class ClipboardItemViewModel : INotifyPropertyChanged
    {
        protected ClipboardItemViewModel() {

            MainApplication.Manager.AddStatusHandler(new MessageHandler((sender, call) => {
                MessageEnvelope message = call.Envelope;
                switch (message.Header.Kind)
                {
                    case MessageKind.SaveRuleSet:
                        {
                            if (!firewallRuleChanging())
                                break;
                            RuleSetResponse response = MessageDecoder.Decode<RuleSetResponse>(message.Body);
                            CachedItemID = null;
                            if (response.Result == 1)
                                CachedItemID = response.RuleSetId;
                            waitingForResult.Set();
                        }
                        break;
                    case MessageKind.DeleteRule:
                        {
                            RuleDeleteNotice deleteNotice = MessageDecoder.Decode<RuleDeleteNotice>(message.Body);
                            if(deleteNotice.Result == 1
                                && ClipboardItemVMFull && CopiedClipboardItemDetail.ID == deleteNotice.RuleId)
                                ClearCurrentItem();
                        }
                        break;
                }
            }));
        }

        private static ClipboardItemViewModel instance;
        private static object instanceLock = new object();
        public static ClipboardItemViewModel Instance
        {
            get
            {
                if (instance == null)
                    lock (instanceLock)
                        if(instance == null)
                            instance = new ClipboardItemViewModel();
                return instance;
            }
        }
        private ClipboardItem copiedClipboardItemDetail;
        private ClipboardItem CopiedClipboardItemDetail {
            get { return copiedClipboardItemDetail; }
        }

        private bool isFirewallRuleChanging;
        private bool firewallRuleChanging()
        {
            return this.isFirewallRuleChanging;
        }
        private void setFirewallRuleChanging(bool firewallRuleChanging)
        {
            this.isFirewallRuleChanging = firewallRuleChanging;
        }

        private void setCopiedClipboardItemDetail(ClipboardItem copiedClipboardItemDetail) {
            if (this.copiedClipboardItemDetail != copiedClipboardItemDetail) {
                this.copiedClipboardItemDetail = copiedClipboardItemDetail;
                OnPropertyChanged(Resources2.GetString(884092291));
            }
        }
        public bool ClipboardItemVMFull
        {
            get { return CopiedClipboardItemDetail != null; }
        }

        int? CachedItemID;
        public void ApplyItem(ClipboardItem copiedClipboardItemDetail)
        {
            setCopiedClipboardItemDetail(copiedClipboardItemDetail);
        }
        public void ApplyRules(int itemType)
        {
            if (firewallRuleChanging())
                return;
            
            //还没启动
            setFirewallRuleChanging(true);
            if(CopiedClipboardItemDetail == null)
            {
                setFirewallRuleChanging(false);
                return;
            }
            if (CopiedClipboardItemDetail is FirewallRulesFolder)
            {
                FirewallRulesFolder rulesFolder = CopiedClipboardItemDetail as FirewallRulesFolder;
                //写入规则&在这里等着
                waitingForResult.Reset();
                MainApplication.Manager.ServerProtocol.dmb(rulesFolder.Name, itemType);
                //等待
                new Thread(new ThreadStart(() => {
                    if (waitingForResult.WaitOne(waitingTime))
                    {
                        if (!CachedItemID.HasValue)
                        {
                            setFirewallRuleChanging(false);
                            return;
                        }

                        //拿到服务端返回的
                        foreach (FirewallRule frChange in rulesFolder.Rules)
                        {
                            MainApplication.Manager.ServerProtocol.dmc(
                                CachedItemID.Value, frChange.MACAddress, (EthernetProtocol)frChange.EthernetType, frChange.IPAddress1, frChange.IPAddress2,
                                frChange.IsIPAddress2Subnet ? IpAddressKind.Subnet : IpAddressKind.Range, (ProtocolKind)frChange.ProtocolType, frChange.IPPort1, frChange.IPPort2);
                        }
                    } else {
                        MainApplication.MainWindow.muf(Resources2.GetString(884092285), System.Windows.MessageBoxImage.Error);
                    }
                    setFirewallRuleChanging(false);
                })) { IsBackground = true }.Start();
            } else {
                setFirewallRuleChanging(false);
            }
        }

        AutoResetEvent waitingForResult = new AutoResetEvent(false);
        int waitingTime = 10000;

        public void ClearCurrentItem()
        {
            setCopiedClipboardItemDetail(null);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
