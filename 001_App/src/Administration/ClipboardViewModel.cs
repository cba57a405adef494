using System.Threading;
using System.Windows;

namespace Administration
{
  /// <summary>
  /// Shared singleton holding the selected directory item; it sends a role's network rules to the
  /// server in two steps.
  /// </summary>
  internal sealed class ClipboardViewModel : System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// The status handler is registered once, because the instance is created only once and never
    /// released.
    /// </summary>
    protected ClipboardViewModel()
    {
      MainApplication.Manager.AddStatusChangedHandler(Msg_NetCmd);
    }

    /// <summary>
    /// Set by the server's reply to the rule request; null means the request was refused.
    /// </summary>
    private int? _VoteID;
    private AutoResetEvent _AutoResetEvent = new AutoResetEvent(false);
    /// <summary>
    /// Wait for that reply, in milliseconds, before a timeout is reported.
    /// </summary>
    private int _WaitInterval = 10 * 1000;

    private static ClipboardViewModel _UserManager;
    private static object _Locker = new object();

    public static ClipboardViewModel Instance
    {
      get
      {
        // Double-checked lock, so concurrent first callers still get one instance.
        if (_UserManager == null)
        {
          lock (_Locker)
          {
            if (_UserManager == null)
              _UserManager = new ClipboardViewModel();
          }
        }
        return _UserManager;
      }
    }

    private DirectoryItem _ClipboardItemVMD;
    private RoleNode _SentRole;

    private DirectoryItem GetClipboardItemVMD
    {
      get { return _ClipboardItemVMD; }
    }

    private void SetClipboardItemVMD(DirectoryItem value)
    {
      if (_ClipboardItemVMD != value)
      {
        _ClipboardItemVMD = value;
        RaisePropertyChanged("ClipboardItemVMFull");
      }
    }

    public bool ClipboardItemVMFull
    {
      get { return GetClipboardItemVMD != null; }
    }

    public void SelectItem(DirectoryItem v)
    {
      SetClipboardItemVMD(v);
    }

    private bool _MessageBoxActive;

    private bool IsMessageBoxActive()
    {
      return _MessageBoxActive;
    }

    private void SetMessageBoxActive(bool b)
    {
      _MessageBoxActive = b;
    }

    /// <summary>
    /// The busy flag lets only one send run at a time and is cleared on every exit path, including
    /// after the background wait.
    /// </summary>
    public void StartProfile(int id)
    {
      if (IsMessageBoxActive())
        return;
      SetMessageBoxActive(true);

      if (GetClipboardItemVMD == null)
      {
        SetMessageBoxActive(false);
        return;
      }

      if (GetClipboardItemVMD is RoleNode)
      {
        var fv = GetClipboardItemVMD as RoleNode;
        _SentRole = fv;
        _AutoResetEvent.Reset();
        MainApplication.Manager.ServerProtocol.SendFirewallRule(fv.Name, id);

        // Waiting happens on a background thread so the caller is not blocked for up to ten
        // seconds.
        new Thread(AddResults) {IsBackground = true}.Start();
      }
      else
        SetMessageBoxActive(false);
    }

    private void AddResults()
    {
      // Released by Msg_NetCmd when the server answers REQ_FIREWALLRULE.
      if (_AutoResetEvent.WaitOne(_WaitInterval))
      {
        if (!_VoteID.HasValue)
        {
          SetMessageBoxActive(false);
          return;
        }

        // Each rule is sent under the ID the server granted.
        foreach (var rule in _SentRole.Rules)
          MainApplication.Manager.ServerProtocol.SendRuleCollection(_VoteID.Value, rule.MACAddress,
                                                                   (NetworkProtocol) rule.EthernetType,
                                                                   rule.IPAddress1,
                                                                   rule.IPAddress2,
                                                                   rule.IsIPAddress2Subnet
                                                                     ? AddressMatchMode.Subnet
                                                                     : AddressMatchMode.Normal,
                                                                   (TransportProtocol) rule.ProtocolType,
                                                                   rule.IPPort1,
                                                                   rule.IPPort2);
      }
      else
        MainApplication.ActiveWindow.ShowMessageBoxError("Timeout, bitte versuchen Sie erneut.", MessageBoxImage.Error);

      SetMessageBoxActive(false);
    }

    public void ClearCurrentItem()
    {
      SetClipboardItemVMD(null);
    }

    protected void RaisePropertyChanged(string propertyName)
    {
      var l = PropertyChanged;
      if (l == null)
        return;

      l(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    private void Msg_NetCmd(object sender, MessageEventArgs e)
    {
      var msg = e.MsgData;
      switch (msg.Header.ValueID)
      {
        case MessageCode.REQ_FIREWALLRULE:
          {
            // Replies are accepted only while a send is in progress; otherwise the wait handle is
            // not released.
            if (!IsMessageBoxActive())
              return;

            var vmd = PayloadReader.ReadValues<RuleSetResponse>(msg.Payload);
            _VoteID = null;
            // Only a RuleRequest of 1 grants the ID.
            if (vmd.RuleRequest == 1)
              _VoteID = vmd.ID;
            _AutoResetEvent.Set();
            break;
          }
        case MessageCode.ANS_NETCMD:
          {
            var vmd = PayloadReader.ReadValues<ItemUpdateMessage>(msg.Payload);
            // The selection is cleared only when the update concerns the item still selected.
            if (vmd.Result == 1 && ClipboardItemVMFull && GetClipboardItemVMD.ID == vmd.NetCmdID)
              ClearCurrentItem();
            break;
          }
      }
    }
  }
}
