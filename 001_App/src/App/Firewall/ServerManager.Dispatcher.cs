/*
 * Routes each message the server sends to the code that acts on it, chosen by the kind in the
 * envelope's header. Most kinds parse the body with MessageParser.Parse or MessageDecoder.Decode
 * and check a result code. They then either show a message box through MainApplication.MainWindow
 * or queue a small handler object through Dispatcher2; the handler holds this manager as Owner and
 * the parsed reply, and its Apply-style method runs later. Other kinds change state at once on the
 * thread that calls HandleMessage, such as device names, directory leaves, domain properties and
 * the wait handle. After the switch, an envelope whose header device is unknown to protocolClient
 * is passed on to messageReceived subscribers, unless its case returned early; ApplyDomainInfo
 * copies a DomainInfo reply into CurrentDomainProperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
namespace App.Firewall
{
  internal sealed partial class ServerManager : INotifyPropertyChanged, IRemoteSessionHost, IServerSession
  {
    /// <summary>
    /// Acts on one received envelope according to its header kind, then may forward it. Cases that
    /// end with return rather than break skip the final forwarding step. For example, an AddAccount
    /// reply with Result 0 returns after its message, so messageReceived never sees it, while a
    /// DeleteAccount failure breaks and can still be forwarded. Work queued with BeginInvoke is not
    /// waited for. Only the SignIn case uses Invoke, which the SignIn comments describe as
    /// synchronous.
    /// </summary>
    public void HandleMessage(object sender, MessageReceivedArgs args)
    {
      // The switch reads only the envelope's Header.Kind and Body. Header.DeviceId is read after
      // the switch, where the same envelope is reused in a new MessageReceivedArgs.
      MessageEnvelope envelope = args.Envelope;
      MessageKind kind = envelope.Header.Kind;
      // Each handled kind has its own case, and some request kinds share a reply case. Kinds not
      // listed reach default, which does nothing before the forwarding step.
      switch (kind)
      {
        case MessageKind.Notice:
        {
          // A notice is shown only when its Result is NoticeAvailable. Any other result drops the
          // notice with no message.
          NoticeMessage notice = MessageParser.Parse<NoticeMessage>(envelope.Body);
          if (notice.Result != ResultCode.NoticeAvailable)
            break;
          // ShowNotice is called directly on the thread that calls HandleMessage, not queued
          // through Dispatcher2.
          this.ShowNotice(notice.Title, notice.Text);
          break;
        }
        case MessageKind.RenameDevice:
        {
          // The handler object carries this manager and the parsed reply into the queued Apply
          // call, because an Action delegate takes no arguments. The same pattern of Owner,
          // Message and Apply recurs in most cases below.
          ServerManager.RenameDeviceHandler handler = new ServerManager.RenameDeviceHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<RenameDeviceResponse>(envelope.Body);
          // Result 0 is a failed rename. A message is shown and the method returns, so the
          // ChatDevice keeps its old name and the envelope skips the forwarding step at the end.
          if (handler.Message.Result == 0)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107282));
            return;
          }
          // HandleMessage does not wait for the queued Apply. The ChatDevice held by
          // protocolClient is renamed right away in the steps below, on this thread.
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          // A device id that protocolClient does not know leaves only the queued Apply to act on
          // the rename.
          ChatDevice device = this.protocolClient.GetDevice(handler.Message.DeviceId);
          if (device == null)
            break;
          device.DeviceName = handler.Message.DeviceName;
          break;
        }
        case MessageKind.Connect:
        {
          ServerManager.ConnectHandler handler = new ServerManager.ConnectHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<ConnectResponse>(envelope.Body);
          // A positive SessionId means the connection was set up, and Apply is queued. Zero or a
          // negative value falls to the error switch. For example, SessionId 12 queues Apply,
          // while SessionId 0 with Error Timeout shows the timeout message.
          if (handler.Message.SessionId > 0)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          ConnectError error = handler.Message.Error;
          // Each known ConnectError gets its own resource string. Most use the Hand icon, but
          // AlreadyConnected uses the default icon. The handler object is not queued on any error
          // path.
          switch (error)
          {
            case ConnectError.DeviceOffline:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884102398), MessageBoxImage.Hand);
              break;
            }
            case ConnectError.AlreadyConnected:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884102282));
              break;
            }
            case ConnectError.AccessDenied:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884102202), MessageBoxImage.Hand);
              break;
            }
            case ConnectError.SessionLimit:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884103155), MessageBoxImage.Hand);
              break;
            }
            case ConnectError.Timeout:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884103066), MessageBoxImage.Hand);
              break;
            }
            case ConnectError.VersionMismatch:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884102991), MessageBoxImage.Hand);
              break;
            }
            case ConnectError.ServiceStopped:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884102916), MessageBoxImage.Hand);
              break;
            }
            case ConnectError.Rejected:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884102852), MessageBoxImage.Hand);
              break;
            }
            case ConnectError.LicenseExpired:
            {
              // LicenseExpired appends the product web address from AppResources to its message.
              // The LicenseRequired case of the registration reply shows the same string and
              // address.
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884102785) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
              break;
            }
            case ConnectError.Busy:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101556), MessageBoxImage.Hand);
              break;
            }
            case ConnectError.NotAssigned:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101516), MessageBoxImage.Hand);
              break;
            }
            case ConnectError.Disabled:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101396), MessageBoxImage.Hand);
              break;
            }
            // Unknown, Failed and any value not named in this switch share one generic message.
            case ConnectError.Unknown:
            case ConnectError.Failed:
            default:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101325), MessageBoxImage.Hand);
              break;
            }
          }
          break;
        }
        case MessageKind.LoadDirectory:
        {
          ServerManager.DataUpdater handler = new ServerManager.DataUpdater();
          handler.Owner = this;
          // This handler keeps the reply in Config rather than Message, and its queued method is
          // Execute rather than Apply. SessionState replies that arrive while signed in jump to
          // this case and are parsed the same way.
          handler.Config = MessageParser.Parse<DeviceChangeArgs>(envelope.Body);
          // Only Result 1 loads the directory. Every other value takes the failure branch.
          if (handler.Config.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Execute), new object[] {});
          }
          else
          {
            Dispatcher2.Get().BeginInvoke(new Action(delegate
            {
              // The count is read when the queued delegate runs, not when the reply arrives. With
              // no directory entries at that time, the failure passes without a message.
              if (this.DirectoryViewModel.Count == 0)
                return;
              // The message is two resource strings joined with +; no separator is added here.
              string text = Resources2.GetString(884087576);
              text += Resources2.GetString(884087461);
              MainApplication.MainWindow.ShowMessage(text);
            }), new object[] {});
          }
          break;
        }
        // A deleted folder (the folder's Delete, sent under SessionTimeout): DeviceMover finds it under
        // its parent's folder category, not as the parent's own child, so it asks for the parent's
        // directory again (SessionState), and that reload drops the folder.
        case MessageKind.SessionTimeout:
        // Both kinds are parsed as a NodeMove, and DeviceMover.MoveDeviceEntry applies the move on
        // the dispatcher queue.
        case MessageKind.CreateGroup:
        {
          ServerManager.DeviceMover handler = new ServerManager.DeviceMover();
          handler.Owner = this;
          handler.Move = MessageParser.Parse<NodeMove>(envelope.Body);
          // Result 0 shows a failure message and Result 1 queues the move. Any other value is
          // ignored: for example, Result 2 does nothing and shows nothing.
          if (handler.Move.Result == 0)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106585));
            break;
          }
          if (handler.Move.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.MoveDeviceEntry), new object[] {});
          break;
        }
        case MessageKind.SaveAccountSettings:
        {
          ServerManager.AccountSettingsHandler handler = new ServerManager.AccountSettingsHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<SaveAccountSettingsResponse>(envelope.Body);
          // Only Success queues Apply. Every failure shows a message and leaves the handler
          // unused; all named failures and the fallback use the Hand icon.
          SaveSettingsResult result = handler.Message.Result;
          switch (result)
          {
            case SaveSettingsResult.Success:
            {
              Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
              break;
            }
            case SaveSettingsResult.ServerError:
            {
              // Only ServerError appends ErrorFormatter.GetDetails() to its resource string. The
              // account update's ServerError case builds its message the same way.
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108218) + ErrorFormatter.GetDetails(), MessageBoxImage.Hand);
              break;
            }
            case SaveSettingsResult.NameInUse:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108191), MessageBoxImage.Hand);
              break;
            }
            case SaveSettingsResult.InvalidName:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108116), MessageBoxImage.Hand);
              break;
            }
            case SaveSettingsResult.InvalidPassword:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108050), MessageBoxImage.Hand);
              break;
            }
            case SaveSettingsResult.InvalidEmail:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107925), MessageBoxImage.Hand);
              break;
            }
            // Unknown and any value not named here share one generic message.
            case SaveSettingsResult.Unknown:
            default:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107886), MessageBoxImage.Hand);
              break;
            }
          }
          break;
        }
        case MessageKind.AddComputer:
        {
          ServerManager.AddComputerHandler handler = new ServerManager.AddComputerHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<AddComputerResponse>(envelope.Body);
          // Result 0 and Result -1 each have their own message. Any other value, such as 1 or 2,
          // queues Apply.
          if (handler.Message.Result == 0)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106522));
            break;
          }
          if (handler.Message.Result == -1)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106468));
            break;
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.AddAccount:
        {
          ServerManager.AddAccountHandler handler = new ServerManager.AddAccountHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<AddAccountResponse>(envelope.Body);
          // Result 0 is a refusal, and LimitReached chooses between a quota message and a plain
          // one. Both paths return, so this envelope skips the forwarding step.
          if (handler.Message.Result == 0)
          {
            if (handler.Message.LimitReached != 0)
            {
              // Used and Allowed fill the resource string's two placeholders in that order. For
              // example, Used 10 and Allowed 10 pass "10" and "10" to string.Format.
              string text = string.Format(Resources2.GetString(884106983), handler.Message.Used.ToString(), handler.Message.Allowed.ToString());
              MainApplication.MainWindow.ShowMessage(text);
              return;
            }
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106886));
            return;
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A user added to a group (the group's Add user, sent under CoordinatePair): the group asks for
        // its lists again.
        case MessageKind.CoordinatePair:
        // Both kinds are read as a DeleteComputerResponse. The matching leaf is removed directly
        // on this thread, not through the dispatcher.
        case MessageKind.DeleteComputer:
        {
          // DeleteComputerMatcher holds the reply so that its Matches method can serve as the
          // Predicate given to Find. Unlike the other handlers, it is given no Owner.
          ServerManager.DeleteComputerMatcher matcher = new ServerManager.DeleteComputerMatcher();
          matcher.Message = MessageParser.Parse<DeleteComputerResponse>(envelope.Body);
          // Nothing happens unless Result is 1 and ComputerId is nonzero. A success that names
          // computer id 0 is therefore ignored.
          if (matcher.Message.Result != 1 || matcher.Message.ComputerId == 0)
            break;
          // The search starts at the first entry of DirectoryViewModel and considers only
          // DeviceLeaf nodes. No match ends the case quietly.
          DeviceLeaf computer = this.DirectoryViewModel[0].Find<DeviceLeaf>(new Predicate<DeviceLeaf>(matcher.Matches));
          if (computer == null)
            break;
          computer.RemoveFromServer();
          break;
        }
        // A folder renamed, or its inheritance or default action changed (sent under AccessRights).
        case MessageKind.AccessRights:
        case MessageKind.UpdateFolder:
        {
          // Both kinds are read as an UpdateFolderResponse and applied in place on this thread,
          // not through a queued handler.
          UpdateFolderResponse response = MessageParser.Parse<UpdateFolderResponse>(envelope.Body);
          if (response.Result == 1)
          {
            // A folder id that is not found under the first directory entry ends the method with
            // return, which also skips the forwarding step.
            FolderItem folder = this.DirectoryViewModel[0].Find<FolderItem>(response.FolderId);
            if (folder == null)
              return;
            // Each part of the folder changes only when the reply says so. A blank or
            // whitespace-only name keeps the old name, and the two Changed flags gate the
            // inheritance and default-action updates separately.
            if (!string.IsNullOrWhiteSpace(response.Name))
            {
              folder.Name = response.Name;
            }
            if (response.InheritanceChanged)
            {
              folder.DontInheritFirewallPolicies = response.DontInherit;
            }
            if (!response.DefaultActionChanged)
              break;
            folder.DefaultFirewallAction = response.DefaultAction;
            break;
          }
          // Result 2 shows a warning with the Exclamation icon. Values other than 1 and 2 are
          // ignored.
          if (response.Result != 2)
            break;
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107069), MessageBoxImage.Exclamation);
          break;
        }
        case MessageKind.MoveComputer:
        {
          ServerManager.MoveComputerHandler handler = new ServerManager.MoveComputerHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<MoveComputerResponse>(envelope.Body);
          // Only Result 1 queues the move; other results show nothing.
          if (handler.Message.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A user's groups (the user's refresh, sent under Counter).
        case MessageKind.Counter:
        case MessageKind.AssignComputers:
        {
          ServerManager.AssignComputersHandler handler = new ServerManager.AssignComputersHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<AssignComputersResponse>(envelope.Body);
          // Any nonzero Result queues Apply, including negative values. Only 0 is ignored, and it
          // shows no message.
          if (handler.Message.Result == 0)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A folder's new group (CreateGroupExecute, sent under DeviceOwner) is answered as an added group.
        case MessageKind.DeviceOwner:
        case MessageKind.AddUserGroup:
        {
          ServerManager.AddUserGroupHandler handler = new ServerManager.AddUserGroupHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<AddUserGroupResponse>(envelope.Body);
          // Refusals are handled as in the AddAccount case, with this case's own strings:
          // LimitReached picks the quota message or a plain failure. The method returns either
          // way.
          if (handler.Message.Result == 0)
          {
            if (handler.Message.LimitReached != 0)
            {
              string text = string.Format(Resources2.GetString(884106858), handler.Message.Used.ToString(), handler.Message.Allowed.ToString());
              MainApplication.MainWindow.ShowMessage(text);
              return;
            }
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106764));
            return;
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A user deleted (the user's Delete, sent under IdleTimeout) is taken out of its folder.
        case MessageKind.IdleTimeout:
        case MessageKind.DeleteAccount:
        {
          ServerManager.DeleteAccountHandler handler = new ServerManager.DeleteAccountHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<DeleteAccountResponse>(envelope.Body);
          // Result 0 shows a failure and breaks rather than returns, so the envelope can still
          // reach the forwarding step. Any nonzero result queues Apply.
          if (handler.Message.Result == 0)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106335));
            break;
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A user taken out of a group (the group's Remove user, sent under RangeSetting): the group
        // asks for its lists again.
        case MessageKind.RangeSetting:
        case MessageKind.RemoveComputer:
        {
          RemoveComputerResponse response = MessageParser.Parse<RemoveComputerResponse>(envelope.Body);
          // As in DeleteComputer, only Result 1 with a nonzero ComputerId acts. Here the leaf is
          // found by id directly, not through a matcher object, and is removed on this thread.
          if (response.Result != 1 || response.ComputerId == 0)
            break;
          DeviceLeaf computer = this.DirectoryViewModel[0].Find<DeviceLeaf>(response.ComputerId);
          if (computer == null)
            break;
          computer.RemoveFromServer();
          break;
        }
        // A group renamed (the group's Rename, sent under AdminCode).
        case MessageKind.AdminCode:
        case MessageKind.RenameComputer:
        {
          // On Result 1 the new name is written straight to the found leaf on this thread. Result
          // 2 shows a warning, and other values show nothing.
          RenameComputerResponse response = MessageParser.Parse<RenameComputerResponse>(envelope.Body);
          if (response.Result == 1)
          {
            DeviceLeaf computer = this.DirectoryViewModel[0].Find<DeviceLeaf>(response.ComputerId);
            if (computer == null)
              break;
            computer.Name = response.Name;
            break;
          }
          if (response.Result != 2)
            break;
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101155), MessageBoxImage.Exclamation);
          break;
        }
        case MessageKind.SetComputerPolicy:
        {
          ServerManager.ComputerPolicyHandler handler = new ServerManager.ComputerPolicyHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<ComputerPolicyResponse>(envelope.Body);
          // Only Result 1 queues Apply; a failure shows no message.
          if (handler.Message.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A permission the server added (the answer to SendDisplayRectangle) and one it removed (the
        // answer to SendHostCode, the removed permission's record). In both a nonzero folder id wins
        // over the device id.
        case MessageKind.DisplayRectangle:
        {
          ServerManager.PermissionAdder handler = new ServerManager.PermissionAdder();
          handler.Owner = this;
          // There is no result check: every DisplayRectangle reply queues AddPermissionEntry with
          // the parsed record.
          handler.Permission = MessageParser.Parse<PermissionRecord>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.AddPermissionEntry), new object[] {});
          break;
        }
        case MessageKind.HostCode:
        {
          // The parsed record is captured by the delegate below, so the queued removal reads it
          // when it runs.
          PermissionRecord removed = MessageParser.Parse<PermissionRecord>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(delegate
          {
            if (this.DirectoryViewModel.Count == 0)
              return;
            // The first nonzero id decides the search. FolderId 7 with DeviceId 3 searches only
            // folder 7, and FolderId 0 with DeviceId 3 searches device 3. With both ids 0, nothing
            // is removed, and a node that is not found is skipped by the ?. operator.
            if (removed.FolderId != 0)
              this.DirectoryViewModel[0].FindDescendant<FolderItem>(removed.FolderId)?.RemovePermissionById(removed.Id);
            else if (removed.DeviceId != 0)
              this.DirectoryViewModel[0].FindDescendant<DeviceViewModel>(removed.DeviceId)?.RemovePermissionById(removed.Id);
          }), new object[] {});
          break;
        }
        case MessageKind.AddFirewallRule:
        {
          ServerManager.AddFirewallRuleHandler handler = new ServerManager.AddFirewallRuleHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<AddFirewallRuleResponse>(envelope.Body);
          // Refusals are handled as in the AddAccount case, with this case's strings, and return.
          // Any Result other than 0 queues Apply.
          if (handler.Message.Result == 0)
          {
            if (handler.Message.LimitReached != 0)
            {
              string text = string.Format(Resources2.GetString(884105683), handler.Message.Used.ToString(), handler.Message.Allowed.ToString());
              MainApplication.MainWindow.ShowMessage(text);
              return;
            }
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884105591));
            return;
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.FolderRequest:
        {
          ServerManager.FolderPolicyListHandler handler = new ServerManager.FolderPolicyListHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<FolderRequestResponse>(envelope.Body);
          // A failed answer gives the picker an empty list, so it does not wait for ever.
          if (handler.Message.Result == 0)
            handler.Message.Policies = new List<FirewallNodeInfo>();
          // Apply is queued whatever the Result, carrying either the server's list or the empty
          // list set above.
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.ResetClientDeviceId:
        {
          ServerManager.UserTreeHandler handler = new ServerManager.UserTreeHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<UserTreeResponse>(envelope.Body);
          // Result 0 is ignored without a message; any other value queues Apply.
          if (handler.Message.Result == 0)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.DeleteFolder:
        {
          ServerManager.DeleteFolderHandler handler = new ServerManager.DeleteFolderHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<DeleteFolderResponse>(envelope.Body);
          // Result 0 shows a failure and returns, skipping the forwarding step. The DeleteAccount
          // failure, by contrast, breaks.
          if (handler.Message.Result == 0)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106355));
            return;
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.JoinDomain:
        {
          ServerManager.JoinDomainHandler handler = new ServerManager.JoinDomainHandler();
          handler.Owner = this;
          handler.Message = MessageParser.Parse<JoinDomainResponse>(envelope.Body);
          // Joined marks protocolClient's device as own, shows a confirmation and queues Apply.
          // Refused shows a two-part error. Any other result opens a private server connection
          // when IsServerPrivate is set, and shows an error otherwise.
          if (handler.Message.Result == JoinResult.Joined)
          {
            ChatDevice device = this.protocolClient.GetDevice(handler.Message.DeviceId);
            if (device != null)
            {
              device.IsOwn = true;
            }
            // A missing device or an empty DeviceName gives a message without a device name.
            // Otherwise the name is placed between two resource strings, ahead of the manager's
            // Domain.
            if (device == null || string.IsNullOrEmpty(device.DeviceName))
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106062) + MainApplication.Manager.Domain + Resources2.GetString(884106004));
            }
            else
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884105988) + device.DeviceName + Resources2.GetString(884105977) + MainApplication.Manager.Domain + Resources2.GetString(884105940));
            }
            // Apply is queued only after the ShowMessage call has returned.
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          if (handler.Message.Result == JoinResult.Refused)
          {
            string text = Resources2.GetString(884105925);
            text += Resources2.GetString(884105861);
            MainApplication.MainWindow.ShowMessage(text, MessageBoxImage.Hand);
            break;
          }
          if (this.IsServerPrivate)
          {
            // Each caption is read from AppConfig under a key taken from a resource string.
            // ConnectServer1 or ConnectServer2 from AppResources is passed as the second argument.
            string firstCaption = AppConfig.GetInstance().GetValue(Resources2.GetString(884115812), LocalizationResources.AppResources.ConnectServer1);
            string secondCaption = AppConfig.GetInstance().GetValue(Resources2.GetString(884115800), LocalizationResources.AppResources.ConnectServer2);
            // The reply's Address and Port are used for the new connection, together with the two
            // captions.
            this.OpenPrivateServerConnection(handler.Message.Address, handler.Message.Port, firstCaption, secondCaption);
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884105748), MessageBoxImage.Hand);
          break;
        }
        case MessageKind.SignIn:
        {
          SignInResponse response = MessageParser.Parse<SignInResponse>(envelope.Body);
          // EndSignIn runs through Invoke before the result is examined, whatever the result is.
          Dispatcher2.Get().Invoke(new Action(this.EndSignIn), new object[] {});
          // Only SignedIn takes the success path. Every other code goes through ResetAccount
          // before its message or error text.
          if (response.Result == ResultCode.SignedIn)
          {
            this.Domain = response.Domain;
            UserName = response.UserName;
            this.AccountID = response.AccountId;
            // Domain, user name and account ID are set first, and CompleteSignIn then runs
            // synchronously. It therefore sees the new values, and CurrentDomainProperties.ResetLicenseState
            // runs only after it has returned.
            Dispatcher2.Get().Invoke(new Action(delegate
            {
              this.CompleteSignIn(this.AccountID);
            }), new object[] {});
            CurrentDomainProperties.ResetLicenseState();
            break;
          }
          // A refused sign-in signs out as the user's sign-out does (ResetAccount): the connection
          // closes and is not retried. The error is set after it, for the sign-in view to show.
          this.ResetAccount();
          // Some codes show a message box and others only set LastServerError; a code not named
          // here sets a generic LastServerError text. For example, InvalidCredentials sets
          // LastServerError with no box, while AccountLocked shows a box and does not set
          // LastServerError here.
          if (response.Result == ResultCode.AccountLocked)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884113097));
          }
          else if (response.Result == ResultCode.InvalidCredentials)
          {
            this.LastServerError = Resources2.GetString(884113046);
          }
          else if (response.Result == ResultCode.AccountDisabled)
          {
            this.LastServerError = Resources2.GetString(884113034);
          }
          else if (response.Result == ResultCode.ServerError)
          {
            // ServerError shows only ErrorFormatter.GetDetails(), with no resource string before
            // it.
            MainApplication.MainWindow.ShowMessage(ErrorFormatter.GetDetails(), MessageBoxImage.Hand);
          }
          else if (response.Result == ResultCode.VersionNotSupported)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112994), MessageBoxImage.Hand);
          }
          else if (response.Result == ResultCode.DomainExpired)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112966), MessageBoxImage.Hand);
          }
          else if (response.Result == ResultCode.TooManyAttempts)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112935), MessageBoxImage.Hand);
          }
          else
          {
            this.LastServerError = Resources2.GetString(884112903);
          }
          break;
        }
        case MessageKind.CreateDomain:
        {
          StatusResponse response = MessageParser.Parse<StatusResponse>(envelope.Body);
          // Result 1 has two outcomes. While IsCreatingDomain is set, the new-domain text is
          // shown, the home panel is queued and the connection is closed. Otherwise Domain takes
          // DomainEdit's value and a short confirmation is shown.
          if (response.Result == 1)
          {
            if (this.IsCreatingDomain)
            {
              // The text is the first string, a line break, and then two more strings, each ending
              // in a line break.
              StringBuilder text = new StringBuilder(Resources2.GetString(884102131));
              text.AppendLine();
              text.AppendLine(Resources2.GetString(884102107));
              text.AppendLine(Resources2.GetString(884102019));
              MainApplication.MainWindow.ShowMessage(text.ToString());
              Dispatcher2.Get().BeginInvoke(new Action(delegate
              {
                MainApplication.MainWindow.ShowPanel(PanelKind.DeviceGroup.Home);
              }), new object[] {});
              // Disconnect(false) is called on this thread and is not held back until the queued
              // ShowPanel has run.
              ServerProtocol.Disconnect(false);
              break;
            }
            this.Domain = this.DomainEdit;
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101947));
            break;
          }
          // Results 2 and 3 have their own messages. All other values, 0 included, share the
          // fallback.
          if (response.Result == 2)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101916));
            break;
          }
          if (response.Result == 3)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101859));
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101834));
          break;
        }
        case MessageKind.Announcement:
        {
          ServerNotice notice = MessageParser.Parse<ServerNotice>(envelope.Body);
          // Severity 1 shows the Exclamation icon. Every other severity, 0 included, shows
          // Asterisk.
          MainApplication.MainWindow.ShowMessage(notice.Text, notice.Severity == 1 ? MessageBoxImage.Exclamation : MessageBoxImage.Asterisk);
          break;
        }
        case MessageKind.UpdateDomain:
        {
          // Only Result 1 asks for a domain refresh. A failure shows a warning and leaves the
          // current domain details as they are.
          if (MessageParser.Parse<UpdateDomainResponse>(envelope.Body).Result == 1)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101266), MessageBoxImage.Asterisk);
            this.RequestDomainRefresh();
          }
          else
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101221), MessageBoxImage.Exclamation);
          }
          break;
        }
        // A group's users (the group's refresh, sent under Flag).
        case MessageKind.Flag:
        case MessageKind.LoadAccountGroups:
        {
          ServerManager.AccountGroupListHandler handler = new ServerManager.AccountGroupListHandler();
          handler.Owner = this;
          // This case and most of the cases after it read bodies with MessageDecoder.Decode rather
          // than MessageParser.Parse. Load replies like this one have no result check, so Apply is
          // queued for every reply.
          handler.Message = MessageDecoder.Decode<AccountGroupList>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.LoadComputerDetails:
        {
          ServerManager.ComputerDetailsHandler handler = new ServerManager.ComputerDetailsHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<SynchronizeDeviceInfo>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.LoadUser:
        {
          ServerManager.UserInfoHandler handler = new ServerManager.UserInfoHandler();
          handler.Owner = this;
          // Like the other load replies, the user info is queued without a result check.
          handler.Message = MessageDecoder.Decode<UserInfo>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A group's name (the group's refresh, sent under BufferSize).
        case MessageKind.BufferSize:
        case MessageKind.LoadGroupAssignment:
        {
          ServerManager.GroupAssignmentHandler handler = new ServerManager.GroupAssignmentHandler();
          handler.Owner = this;
          // Here a single GroupAssignment is the whole body. The LoadAssignments case reads lists
          // of the same type inside AssignmentList.Groups.
          handler.Message = MessageDecoder.Decode<GroupAssignment>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.LoadFolderDetails:
        {
          ServerManager.FolderDetailsHandler handler = new ServerManager.FolderDetailsHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<FolderDetails>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.LoadPolicies:
        {
          ServerManager.PolicyListHandler handler = new ServerManager.PolicyListHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<PolicyList>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.AddAccountGroup:
        {
          ServerManager.AddAccountGroupHandler handler = new ServerManager.AddAccountGroupHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<AddAccountGroupResponse>(envelope.Body);
          // Refusals follow the AddAccount pattern with this case's own strings, and return. Any
          // other Result queues Apply.
          if (handler.Message.Result == 0)
          {
            if (handler.Message.LimitReached != 0)
            {
              string text = string.Format(Resources2.GetString(884105565), handler.Message.Used.ToString(), handler.Message.Allowed.ToString());
              MainApplication.MainWindow.ShowMessage(text);
              return;
            }
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884105403));
            return;
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.SaveRuleSet:
        {
          ServerManager.RuleSetHandler handler = new ServerManager.RuleSetHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<RuleSetResponse>(envelope.Body);
          // Result 1 queues Apply. Every other value shows the same failure message with the
          // default icon.
          if (handler.Message.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107855));
          break;
        }
        // A firewall policy deleted (the policy's Delete, sent under ConnectionLimit) is taken out of
        // its folder.
        case MessageKind.ConnectionLimit:
        case MessageKind.DeleteRule:
        {
          ServerManager.RuleDeleteHandler handler = new ServerManager.RuleDeleteHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<RuleDeleteNotice>(envelope.Body);
          // Only Result 1 removes the rule; any other value shows a failure.
          if (handler.Message.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106280));
          break;
        }
        case MessageKind.SaveSchedule:
        {
          ServerManager.ScheduleHandler handler = new ServerManager.ScheduleHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<ScheduleResponse>(envelope.Body);
          // Result 1 queues Apply. A failure uses the Exclamation icon, unlike the rule-set
          // failure above.
          if (handler.Message.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107410), MessageBoxImage.Exclamation);
          break;
        }
        // A new folder (the folder's New folder, sent under SelectDevice) is added under its parent.
        case MessageKind.SelectDevice:
        case MessageKind.UpdateGroup:
        {
          ServerManager.UpdateHandler handler = new ServerManager.UpdateHandler();
          // This handler takes Owner2 and Settings, and its queued method is CreateFolderNode. The
          // other handlers use Owner, Message and Apply.
          handler.Owner2 = this;
          handler.Settings = MessageDecoder.Decode<ConnectionUpdateArgs>(envelope.Body);
          // Only Result 1 creates the node; anything else is ignored without a message.
          if (handler.Settings.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.CreateFolderNode), new object[] {});
          break;
        }
        // An edited packet-filter rule (sent under EthernetFrame) takes its changed fields.
        case MessageKind.EthernetFrame:
        case MessageKind.UpdateRule:
        {
          ServerManager.UpdateRuleHandler handler = new ServerManager.UpdateRuleHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<UpdateRuleResponse>(envelope.Body);
          // Only Result 1 applies the changed fields; failures are silent.
          if (handler.Message.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A deleted packet-filter rule (sent under Range) is taken out of its policy.
        case MessageKind.Range:
        case MessageKind.SaveComment:
        {
          ServerManager.CommentHandler handler = new ServerManager.CommentHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<CommentResponse>(envelope.Body);
          // Result 1 queues Apply; any other value shows a failure message with the default icon.
          if (handler.Message.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107237));
          break;
        }
        case MessageKind.SaveAlert:
        {
          ServerManager.AlertHandler handler = new ServerManager.AlertHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<AlertResponse>(envelope.Body);
          if (handler.Message.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107349), MessageBoxImage.Exclamation);
          break;
        }
        case MessageKind.UpdateComputerGroup:
        {
          ServerManager.ComputerGroupHandler handler = new ServerManager.ComputerGroupHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<ComputerGroupResponse>(envelope.Body);
          // Only Result 1 queues Apply; failures are silent.
          if (handler.Message.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // An edited routing rule (the device's rule editor, sent under AssistanceRecord) updates its row.
        case MessageKind.AssistanceRecord:
        case MessageKind.SaveFirewallPolicy:
        {
          ServerManager.FirewallPolicyHandler handler = new ServerManager.FirewallPolicyHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<FirewallPolicyResponse>(envelope.Body);
          if (handler.Message.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106750));
          break;
        }
        // A device's routing rules: the rule the server created, the whole list when the device's
        // details load, and the rule it removed. Each comes back under its request's kind.
        case MessageKind.CreateRoutingRuleRequest:
        {
          ServerManager.RoutingRuleAdder handler = new ServerManager.RoutingRuleAdder();
          handler.Owner = this;
          // None of the three routing replies has a result check, and each handler's method is
          // queued as decoded. The added rule is decoded as a RoutingRequest, the list as a
          // RoutingSource and the removal as a RoutingRuleRemoval.
          handler.Source = MessageDecoder.Decode<RoutingRequest>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.AddRoutingRule), new object[] {});
          break;
        }
        case MessageKind.RoutingRulesRequest:
        {
          ServerManager.RoutingRulesReplacer handler = new ServerManager.RoutingRulesReplacer();
          handler.Owner = this;
          handler.Source = MessageDecoder.Decode<RoutingSource>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.ReplaceRoutingRules), new object[] {});
          break;
        }
        case MessageKind.TrafficLimit:
        {
          ServerManager.RoutingRuleRemover handler = new ServerManager.RoutingRuleRemover();
          handler.Owner = this;
          handler.Args = MessageDecoder.Decode<RoutingRuleRemoval>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.RemoveRoutingRule), new object[] {});
          break;
        }
        case MessageKind.SaveServiceSettings:
        {
          ServerManager.ServiceSettingsHandler handler = new ServerManager.ServiceSettingsHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<ServiceSettingsResponse>(envelope.Body);
          if (handler.Message.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107196));
          break;
        }
        case MessageKind.UpdatePartition:
        {
          ServerManager.PartitionHandler handler = new ServerManager.PartitionHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<PartitionResponse>(envelope.Body);
          // Only Result 1 queues Apply; failures are silent.
          if (handler.Message.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // The policies the association dialog offers (asked under CapacityRequest) go to the folder's
        // or device's open dialog.
        case MessageKind.CapacityRequest:
        case MessageKind.UpdateAccountGroup:
        {
          ServerManager.AccountGroupHandler handler = new ServerManager.AccountGroupHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<AccountGroupResponse>(envelope.Body);
          // Only Result 1 queues Apply; other results do nothing in this case.
          if (handler.Message.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // The users and groups the association dialog offers (asked under WriteRequest).
        case MessageKind.WriteRequest:
        case MessageKind.LoadAssignments:
        {
          ServerManager.AssignmentListHandler handler = new ServerManager.AssignmentListHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<AssignmentList>(envelope.Body);
          // As with FolderRequest, a failed answer becomes empty Groups and Users lists, and Apply
          // is still queued, so the dialog gets a result either way.
          if (handler.Message.Result == 0)
          {
            handler.Message.Groups = new List<GroupAssignment>();
            handler.Message.Users = new List<UserInfo>();
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.UpdateConnectionSettings:
        {
          ServerManager.ConnectionSettingsHandler handler = new ServerManager.ConnectionSettingsHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<ConnectionSettingsResponse>(envelope.Body);
          if (handler.Message.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A policy association removed (the association's Remove, sent under PolicyFlags): the reply
        // names it as the request did.
        case MessageKind.PolicyFlags:
        {
          ServerManager.PolicyAssociationRemover handler = new ServerManager.PolicyAssociationRemover();
          handler.Owner = this;
          // The reply is decoded as the same PolicyFlagsRequest type that the request used, and
          // the removal is queued with no result check.
          handler.Association = MessageDecoder.Decode<PolicyFlagsRequest>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.RemovePolicyAssociation), new object[] {});
          break;
        }
        // An edited policy association (the dialog's OK on an association, sent under DisplayOptions).
        case MessageKind.DisplayOptions:
        case MessageKind.UpdateDevicePolicy:
        {
          ServerManager.DevicePolicyHandler handler = new ServerManager.DevicePolicyHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<DevicePolicyResponse>(envelope.Body);
          // Only Result 1 queues Apply; failures are silent.
          if (handler.Message.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        // A new policy association (the dialog's OK on a new one, sent under RemoteOptions).
        case MessageKind.RemoteOptions:
        case MessageKind.AddPolicy:
        {
          ServerManager.AddPolicyHandler handler = new ServerManager.AddPolicyHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<AddPolicyResponse>(envelope.Body);
          // Refusals follow the AddAccount pattern with this case's strings and return, so the
          // envelope skips the forwarding step.
          if (handler.Message.Result == 0)
          {
            if (handler.Message.LimitReached != 0)
            {
              string text = string.Format(Resources2.GetString(884105345), handler.Message.Used.ToString(), handler.Message.Allowed.ToString());
              MainApplication.MainWindow.ShowMessage(text);
              return;
            }
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884105261));
            return;
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.LoadRules:
        {
          ServerManager.RuleListHandler handler = new ServerManager.RuleListHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<RuleList>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.SendInvitation:
        {
          // Result 1 shows the sent message; every other value shows the failure message.
          if (MessageDecoder.Decode<StatusResponse>(envelope.Body).Result == 1)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101807));
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884101755));
          break;
        }
        // A user renamed (sent under UpdateUser) or edited (the user's and the account pages' Save,
        // sent under EditUserRequestV2).
        case MessageKind.UpdateUser:
        case MessageKind.EditUserRequestV2:
        case MessageKind.UpdateAccount:
        {
          // The account is looked up before the result is checked, because the failure path needs
          // it for RevertChanges. FirstOrDefault()?. gives null when DirectoryViewModel is empty
          // instead of indexing into it.
          AccountUpdateResponse response = MessageDecoder.Decode<AccountUpdateResponse>(envelope.Body);
          UserEditor account = this.DirectoryViewModel.FirstOrDefault()?.Find<UserEditor>(response.AccountId);
          if (response.Result == AccountUpdateResult.Success)
          {
            StringBuilder text = new StringBuilder(Resources2.GetString(884101725));
            text.AppendLine();
            // The email note is added only when the email changed to a non-blank value. A
            // different line is used when the changed account is the signed-in one, that is, when
            // AccountId equals this.AccountID.
            if (response.EmailChanged && !string.IsNullOrWhiteSpace(response.Email))
            {
              if (response.AccountId == this.AccountID)
              {
                text.AppendLine(Resources2.GetString(884102019));
              }
              else
              {
                text.AppendLine(Resources2.GetString(884101689));
              }
            }
            if (account != null)
            {
              if (response.NameChanged && !string.IsNullOrEmpty(response.Name))
              {
                account.Name = response.Name;
                return;
              }
              // A password change clears both password fields to empty strings; no value from the
              // reply is stored.
              if (response.PasswordChanged)
              {
                account.Password = string.Empty;
                account.ConfirmPassword = string.Empty;
              }
              if (response.ExpirationChanged)
              {
                // Each changed field is written to both the edited value and its Current copy, so
                // the two agree after a successful save.
                account.ExpirationTime = (account.CurrentExpirationTime = new Nullable<DateTime>(response.ExpirationTime));
              }
              if (response.EmailChanged)
              {
                account.EMail = (account.CurrentEmail = response.Email);
                account.IsEmailActivated = false;
              }
              if (response.FirstNameChanged)
              {
                account.FirstName = (account.CurrentFirstName = response.FirstName);
              }
              if (response.LastNameChanged)
              {
                account.LastName = (account.CurrentLastName = response.LastName);
              }
              if (response.PhoneChanged)
              {
                account.Phone = (account.CurrentPhone = response.Phone);
              }
              // These three flags are copied on every success, with no Changed check, into both
              // the edited and the Current values.
              account.MustChangePasswordNextLogin = (account.CurrentMustChangePasswordNextLogin = response.MustChangePassword);
              account.ForceTwoFactorActivation = (account.CurrentForceTwoFactorActivation = response.ForceTwoFactor);
              account.CanReceiveAssistanceRequest = (account.CurrentCanReceiveAssistanceRequest = response.CanReceiveAssistance);
              // When the edited account is the signed-in one, LoggedUser and UserName take the
              // account's new display name and name.
              if (account.ID == this.AccountID)
              {
                LoggedUser = account.UserDisplayName;
                UserName = account.Name;
              }
            }
            // The success message is shown whether or not the account was found in the directory.
            MainApplication.MainWindow.ShowMessage(text.ToString());
            break;
          }
          // On any failure the account, if found, drops its unsaved edits before the reason is
          // shown.
          account?.RevertChanges();
          switch (response.Result)
          {
            case AccountUpdateResult.NameInUse:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108756), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.WeakPassword:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108700), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.ServerError:
            {
              // Only ServerError appends ErrorFormatter.GetDetails() to its message.
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108630) + ErrorFormatter.GetDetails(), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.InvalidName:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108604), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.InvalidPassword:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108534), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.InvalidEmail:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108465), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.EmailInUse:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108400), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.InvalidPhone:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108349), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.AccessDenied:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884109267), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.NotFound:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884109181), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.LastAdministrator:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884109110), MessageBoxImage.Hand);
              break;
            }
            case AccountUpdateResult.InvalidExpiration:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108987), MessageBoxImage.Hand);
              break;
            }
            // Unknown and any value not named here share the generic failure text.
            case AccountUpdateResult.Unknown:
            default:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108842), MessageBoxImage.Hand);
              break;
            }
          }
          break;
        }
        case MessageKind.ActivateLicense:
        {
          // Only the Result is read. Activated and AlreadyActivated use the default icon, while
          // InvalidKey and the rest use Hand; nothing is refreshed here.
          LicenseResult result = MessageDecoder.Decode<LicenseResponse>(envelope.Body).Result;
          switch (result)
          {
            case LicenseResult.Activated:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108812));
              break;
            }
            case LicenseResult.AlreadyActivated:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107572));
              break;
            }
            case LicenseResult.InvalidKey:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107525), MessageBoxImage.Hand);
              break;
            }
            case LicenseResult.Unknown:
            default:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107498), MessageBoxImage.Hand);
              break;
            }
          }
          break;
        }
        // A group deleted (the group's Delete, sent under LogLevel) is taken out of its node.
        case MessageKind.LogLevel:
        case MessageKind.DeleteAccountGroup:
        {
          ServerManager.DeleteAccountGroupHandler handler = new ServerManager.DeleteAccountGroupHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<DeleteAccountGroupResponse>(envelope.Body);
          // Result 0 shows a failure and returns; any other value queues Apply.
          if (handler.Message.Result == 0)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884108261));
            return;
          }
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.LoadSessions:
        {
          ServerManager.SessionListHandler handler = new ServerManager.SessionListHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<SessionList>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.ConnectionComment:
        {
          ConnectionComment comment = MessageDecoder.Decode<ConnectionComment>(envelope.Body);
          // The comment is applied directly on this thread, not queued.
          this.SetConnectionComment(comment.ConnectionId, comment.Comment);
          break;
        }
        case MessageKind.ConnectionLogsRequest:
          // The events of the connection the details page shows (ConnectionLogViewModel.RequestLogs).
          this.ScheduleStatusUpdate(MessageDecoder.Decode<StatusUpdate>(envelope.Body));
          break;
        case MessageKind.DomainOperationLogsRequest:
        {
          // The answer to the operation log's query or to a history it asked for, listed on its page.
          DomainOperationLogsResponse logs = MessageDecoder.Decode<DomainOperationLogsResponse>(envelope.Body);
          // GetCriteria() is called when the queued action runs, so the logs go to whatever
          // criteria the service panel holds at that time.
          Dispatcher2.Get().BeginInvoke(new Action(() => MainApplication.MainWindow.servicePanel.GetCriteria().HandleLoadResponse(logs)));
          break;
        }
        // An imported firewall policy (the import picker's OK, sent under TimeRange) is added to the
        // folder.
        case MessageKind.TimeRange:
        case MessageKind.CopyRuleSet:
        {
          ServerManager.RuleSetCopyHandler handler = new ServerManager.RuleSetCopyHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<RuleSetCopyResponse>(envelope.Body);
          // Result 1 adds the copied rule set; every other value shows a failure.
          if (handler.Message.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884106667));
          break;
        }
        case MessageKind.UpdateReport:
        {
          ServerManager.ReportUpdateHandler handler = new ServerManager.ReportUpdateHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<ReportUpdateResponse>(envelope.Body);
          // Only Result 1 queues Apply. Failures are silent, unlike the SaveReport case below,
          // which shows a message.
          if (handler.Message.Result != 1)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.SaveReport:
        {
          ServerManager.ReportHandler handler = new ServerManager.ReportHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<ReportResponse>(envelope.Body);
          if (handler.Message.Result == 1)
          {
            Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
            break;
          }
          MainApplication.MainWindow.ShowMessage(Resources2.GetString(884107109));
          break;
        }
        // A firewall policy renamed (the policy's Rename, sent under GroupFlag).
        case MessageKind.GroupFlag:
        case MessageKind.LoadRuleDetails:
        {
          ServerManager.RuleDetailsHandler handler = new ServerManager.RuleDetailsHandler();
          handler.Owner = this;
          // Rule details are queued with no result check.
          handler.Message = MessageDecoder.Decode<RuleDetails>(envelope.Body);
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.AssistanceRequest:
        {
          ServerManager.AssistanceRequestHandler handler = new ServerManager.AssistanceRequestHandler();
          handler.Owner = this;
          handler.Message = MessageDecoder.Decode<AssistanceRequest>(envelope.Body);
          // A device id with no match ends the method with return, so the request is dropped and
          // not forwarded.
          handler.Device = this.FindDevice(handler.Message.DeviceId);
          if (handler.Device == null)
            return;
          // Opened.Moment equal to MessageParser.EmptyTime means no open time, and it becomes null.
          // Otherwise the time and offset are combined into a DateTimeOffset.
          handler.Device.DeviceInfo.RequestAssistanceDateOpen = ((handler.Message.Opened.Moment == MessageParser.EmptyTime ? new Nullable<DateTimeOffset>() : new Nullable<DateTimeOffset>(new DateTimeOffset(handler.Message.Opened.Moment, handler.Message.Opened.Offset))));
          // The request fields are written on this thread before anything is queued, and
          // UpdateAssistanceFlag then runs with them in place.
          handler.Device.DeviceInfo.RequestAssistanceName = handler.Message.Name;
          handler.Device.DeviceInfo.RequestAssistanceContactInformation = handler.Message.Contact;
          handler.Device.DeviceInfo.RequestAssistanceDescription = handler.Message.Description;
          this.UpdateAssistanceFlag();
          // The request is shown only when the reply asks for it and the device's
          // IsAssistanceRequested is true. Otherwise the stored fields are kept and nothing is
          // queued.
          if (!handler.Message.ShowRequest || !handler.Device.DeviceInfo.IsAssistanceRequested)
            break;
          Dispatcher2.Get().BeginInvoke(new Action(handler.Apply), new object[] {});
          break;
        }
        case MessageKind.DeviceStatus:
        {
          ServerManager.DeviceStatusNotice notice = new ServerManager.DeviceStatusNotice();
          DeviceStatus status = MessageDecoder.Decode<DeviceStatus>(envelope.Body);
          // Status for a device that FindDevice does not match is dropped without a message.
          DeviceViewModel device = this.FindDevice(status.DeviceId);
          if (device == null)
            break;
          // Connected uses Asterisk; Disconnected, Failed and any other state use Hand. Each text
          // is a resource prefix followed by the device's name.
          switch (status.State)
          {
            case DeviceState.Connected:
            {
              notice.Text = Resources2.GetString(884106234) + device.DeviceInfo.Name;
              notice.Icon = MessageBoxImage.Asterisk;
              break;
            }
            case DeviceState.Disconnected:
            {
              notice.Text = Resources2.GetString(884106189) + device.DeviceInfo.Name;
              notice.Icon = MessageBoxImage.Hand;
              break;
            }
            case DeviceState.Failed:
            default:
            {
              notice.Text = Resources2.GetString(884106100) + device.DeviceInfo.Name;
              notice.Icon = MessageBoxImage.Hand;
              break;
            }
          }
          // Only Show is queued. The text and icon were chosen on this thread.
          Dispatcher2.Get().BeginInvoke(new Action(notice.Show), new object[] {});
          break;
        }
        // The domain's details, asked for under DomainRefresh (sign-in, DomainPage, after a save or a
        // licence change).
        case MessageKind.DomainRefresh:
        case MessageKind.DomainInfo:
        {
          // The domain info is decoded and applied directly; ApplyDomainInfo raises
          // DomainInfoUpdated when it is done.
          this.ApplyDomainInfo(MessageDecoder.Decode<DomainInfo>(envelope.Body));
          break;
        }
        // The domain's options, asked for under DomainState (sign-in, OptionsPage).
        case MessageKind.DomainState:
        case MessageKind.DomainOptions:
        {
          DomainOptions options = MessageDecoder.Decode<DomainOptions>(envelope.Body);
          // Seven options are copied as sent. Unlike ApplyDomainInfo, this case raises no
          // StatusEvents notice itself.
          CurrentDomainProperties.ConnectionCommentEnabled = options.ConnectionCommentEnabled;
          CurrentDomainProperties.ConnectionLogEnabled = options.ConnectionLogEnabled;
          CurrentDomainProperties.StrongPasswordPolicyEnabled = options.StrongPasswordPolicyEnabled;
          CurrentDomainProperties.MustChangePasswordNextLogin = options.MustChangePasswordNextLogin;
          CurrentDomainProperties.AssistanceRequestNotificationEmail = options.AssistanceRequestNotificationEmail;
          CurrentDomainProperties.RequireInfoForAssistanceRequest = options.RequireInfoForAssistanceRequest;
          CurrentDomainProperties.AccountingNotificationEmail = options.AccountingNotificationEmail;
          break;
        }
        // The domain pages' licence register and renew (DomainLicense) and unregister (UnregisterLicense)
        // are answered as a registration is.
        case MessageKind.DomainLicense:
        case MessageKind.UnregisterLicense:
        case MessageKind.RegisterDomain:
        {
          StatusResponse response = MessageDecoder.Decode<StatusResponse>(envelope.Body);
          // Result 1 confirms and asks for fresh domain details. Other values are cast to
          // RegistrationResult to choose a message.
          if (response.Result == 1)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112851));
            this.RequestDomainRefresh();
            break;
          }
          switch ((RegistrationResult) response.Result)
          {
            case RegistrationResult.DomainExists:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112831), MessageBoxImage.Hand);
              break;
            }
            case RegistrationResult.InvalidName:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112715), MessageBoxImage.Hand);
              break;
            }
            case RegistrationResult.InvalidEmail:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112651), MessageBoxImage.Hand);
              break;
            }
            case RegistrationResult.LicenseRequired:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884102785) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
              break;
            }
            case RegistrationResult.ServerError:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112580), MessageBoxImage.Hand);
              break;
            }
            case RegistrationResult.AccessDenied:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112492), MessageBoxImage.Hand);
              break;
            }
            // Pending, EmailSent, AlreadyRegistered, CodeSent and Expired use the default icon;
            // the other named results and the fallback use Hand.
            case RegistrationResult.Pending:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112421));
              break;
            }
            case RegistrationResult.InvalidCode:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884112396), MessageBoxImage.Hand);
              break;
            }
            case RegistrationResult.EmailSent:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884113349));
              break;
            }
            case RegistrationResult.AlreadyRegistered:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884113323));
              break;
            }
            case RegistrationResult.CodeSent:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884113268));
              break;
            }
            case RegistrationResult.Expired:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884113242));
              break;
            }
            case RegistrationResult.Unknown:
            default:
            {
              MainApplication.MainWindow.ShowMessage(Resources2.GetString(884113120), MessageBoxImage.Hand);
              break;
            }
          }
          break;
        }
        case MessageKind.AccountList:
        {
          AccountList accounts = MessageDecoder.Decode<AccountList>(envelope.Body);
          // The account, group and computer lists and the statistics are applied directly on this
          // thread, without a result check or the dispatcher.
          this.ApplyAccountList(accounts);
          break;
        }
        case MessageKind.GroupList:
        {
          GroupList groups = MessageDecoder.Decode<GroupList>(envelope.Body);
          this.ApplyGroupList(groups);
          break;
        }
        case MessageKind.ComputerList:
        {
          ComputerList computers = MessageDecoder.Decode<ComputerList>(envelope.Body);
          this.ApplyComputerList(computers);
          break;
        }
        case MessageKind.Synchronized:
        {
          // Releases whatever waits on waitHandle. The body of this message is not read.
          this.waitHandle.Set();
          break;
        }
        case MessageKind.Statistics:
        {
          Statistics statistics = MessageDecoder.Decode<Statistics>(envelope.Body);
          this.ApplyStatistics(statistics);
          break;
        }
        case MessageKind.TestEmail:
        {
          // Result 0 shows one message and any other value shows the other.
          if (MessageDecoder.Decode<TestEmailResponse>(envelope.Body).Result == 0)
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884111866));
          }
          else
          {
            MainApplication.MainWindow.ShowMessage(Resources2.GetString(884111839));
          }
          break;
        }
        case MessageKind.SessionState:
        {
          // Once signed in, this kind answers SendSessionState (sign-in, Reload, a selected folder,
          // a re-sync): the directory from the folder asked for, read as a LoadDirectory reply.
          if (this.SignedIn)
            goto case MessageKind.LoadDirectory;
          // Reached only while not signed in; the body is then read as a SessionStateMessage
          // instead of as directory data.
          SessionStateMessage message = MessageDecoder.Decode<SessionStateMessage>(envelope.Body);
          // Session state replies are acted on only while not signed in.
          if (!this.SignedIn)
          {
            switch (message.State)
            {
              case SessionStatus.Restored:
              {
                // Restored resumes the session without calling ResetSession.
                this.ResumeSession();
                break;
              }
              case SessionStatus.Rejected:
              {
                // A rejected session is reset first, and then given a reason in LastServerError.
                // Any other state that is not Restored is reset, then HandleSessionState acts on it
                // (where the server asks for a new password, the password change dialog opens).
                this.ResetSession();
                this.LastServerError = Resources2.GetString(884111782);
                break;
              }
              default:
              {
                this.ResetSession();
                this.HandleSessionState(message.State);
                break;
              }
            }
          }
          break;
        }
        case MessageKind.WebApiUrl:
        {
          // The web API's address the client asked for (CommandHost); a connection made only to ask
          // for it is closed again.
          UrlReceiver client = MainApplication.GetConfiguration();
          // Without a configuration receiver the URL is dropped, but the disconnect check below
          // still runs.
          if (client != null)
          {
            client.OnUrlReceived(MessageParser.Parse<TextPacket>(envelope.Body).Text);
          }
          if (this.IsSendingMessagesBeforeLogin && !this.SignedIn)
          {
            // Disconnect is called with true here, and with false after a new domain is created.
            ServerProtocol.Disconnect(true);
          }
          break;
        }
        default:
        {
          break;
        }
      }
      // After the switch, the envelope is passed on only when protocolClient knows no device with
      // the header's DeviceId and messageReceived has a subscriber. Cases that returned never
      // reach this point. For example, a Connect failure whose header names an unknown device is
      // forwarded after its message box.
      if (this.protocolClient.GetDevice(envelope.Header.DeviceId) == null && this.messageReceived != null)
      {
        // A new MessageReceivedArgs wraps the same envelope, with this manager as the sender.
        this.messageReceived.Invoke(this, new MessageReceivedArgs() {Envelope = envelope});
      }
    }

    /// <summary>
    /// Takes the domain's details from a DomainInfo reply (the dispatcher, and ScheduleServerSync's
    /// ReplaceDomainAction on the UI thread).
    /// </summary>
    private void ApplyDomainInfo(DomainInfo info)
    {
      // Domain details are copied field by field, and then listeners are told through
      // StatusEvents that the domain info was updated.
      this.Domain = info.Domain;
      // Each field is taken as sent, with no check for null or empty values.
      this.CurrentDomainProperties.City = info.City;
      this.CurrentDomainProperties.CompanyName = info.CompanyName;
      this.CurrentDomainProperties.Address = info.Address;
      this.CurrentDomainProperties.Country = info.Country;
      this.CurrentDomainProperties.State = info.State;
      this.CurrentDomainProperties.Zip = info.Zip;
      this.CurrentDomainProperties.UbiquityLicenseStatus = info.LicenseStatus;
      this.CurrentDomainProperties.DomainExpirationTime = info.ExpirationTime;
      // Features go through LoadDomainLicenses rather than a plain assignment.
      this.CurrentDomainProperties.LoadDomainLicenses(info.Features);
      // The notice is raised with a null argument, after every field above and the licences have
      // been set.
      this.StatusEvents.Invoke(NotificationKind.DomainInfoUpdated, (object) null);
    }
  }
}
