/*
 * Routes each packet the server sends to the code that reacts to it, choosing by the command in
 * the packet header. Most commands follow one pattern. The body is read into a response object,
 * which is handed to a small per-command handler whose Owner is this class, and the handler's
 * Apply-style method is queued on the UI dispatcher. Other commands update shared state here
 * directly, such as the directory tree, the domain properties, the sign-in fields and the
 * connected-client entries. Results and failures are shown through AppManager.Notifier, using text
 * from ResourceLookup. After the switch, a packet whose sender id is not among the connected
 * clients is raised again through UnknownSenderMessage, but only for cases that end in break
 * rather than return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using ControlCenterResources;

namespace Accounts.Passwords
{
    internal sealed partial class ServerMessageHandler : System.ComponentModel.INotifyPropertyChanged, IMessageReceiver, ISessionOwner
    {
        /// <summary>
        /// Called with each incoming server message, and the packet's Command picks one case of the
        /// switch. Handlers queued with BeginInvoke run later on the dispatcher thread, after this
        /// method has returned. Code written inline in a case runs on whatever thread raised the
        /// event. Owner and Response must be set on a handler before it is queued, because the
        /// queued delegate reads them only when it runs.
        /// </summary>
        public void OnServerMessage(object sender, ServerMessageEventArgs e)
        {
            // The header supplies the command and, for the check after the switch, the sender id.
            // Data holds the serialized body, which the cases read with
            // PacketSerializer.Deserialize or Protocol.Read depending on the command.
            ServerPacket packet = e.Message;
            ServerCommand command = packet.Header.Command;

            switch (command)
            {
                case ServerCommand.AssistanceSync:
                    {
                        // Each packet gets its own handler object, so two packets of the same
                        // command queued back to back keep separate responses.
                        SyncAssistanceRequest assistanceSync = new SyncAssistanceRequest();
                        assistanceSync.Owner = this;
                        assistanceSync.Response = PacketSerializer.Deserialize<AssistanceSyncInfo>(packet.Data);
                        // This case queues Apply without checking any result field in the
                        // response.
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(assistanceSync.Apply));
                        break;
                    }

                case ServerCommand.DomainCheck:
                    {
                        // A Result of exactly 1 picks the first message. Any other value,
                        // including 0 or an unexpected code, picks the second.
                        if (PacketSerializer.Deserialize<DomainResult>(packet.Data).Result == 1)
                            AppManager.Notifier.Show(ResourceLookup.GetString(719889377));
                        else
                            AppManager.Notifier.Show(ResourceLookup.GetString(719889293));
                        break;
                    }

                case ServerCommand.AccountUpdated:
                    {
                        AccountUpdateResponse accountUpdate;
                        AccountItem account;

                        accountUpdate = PacketSerializer.Deserialize<AccountUpdateResponse>(packet.Data);
                        // FirstOrDefault yields null when DirectoryViewModel is empty, and the
                        // null-conditional then makes account null without calling Find. Account
                        // is also null when no item has the returned id. Both branches below
                        // accept a null account.
                        account = DirectoryViewModel.FirstOrDefault()?.Find<AccountItem>(accountUpdate.AccountId);

                        // On success the notification text is built first, and the local item is
                        // updated only when it was found in the tree.
                        if (accountUpdate.Result == AccountUpdateResult.Success)
                        {
                            StringBuilder message;

                            // The message starts with the success text followed by a line break,
                            // and the checks below append further lines to it.
                            message = new StringBuilder(ResourceLookup.GetString(719889327));
                            message.AppendLine();

                            // The email line is added only when the server reports an email change
                            // with a non-blank address. Which text is used depends on whether the
                            // updated account is the signed-in one, compared against AccountID.
                            // For example, an update for account 7 while AccountID is 7 takes the
                            // first text.
                            if (accountUpdate.EmailChanged && !string.IsNullOrWhiteSpace(accountUpdate.Email))
                            {
                                if (accountUpdate.AccountId == AccountID)
                                {
                                    message.AppendLine(ResourceLookup.GetString(719891701));
                                }
                                else
                                {
                                    message.AppendLine(ResourceLookup.GetString(719889227));
                                }
                            }

                            if (account != null)
                            {
                                if (accountUpdate.NameChanged && !string.IsNullOrEmpty(accountUpdate.NewName))
                                {
                                    account.Name = accountUpdate.NewName;
                                    return;
                                }

                                // The password itself does not come back in the response. Password
                                // and ConfirmPassword are emptied instead, so nothing typed stays
                                // in the item.
                                if (accountUpdate.PasswordChanged)
                                {
                                    account.Password = string.Empty;
                                    account.ConfirmPassword = string.Empty;
                                }
                                if (accountUpdate.ExpirationChanged)
                                    account.ExpirationTime = account.CurrentExpirationTime = new DateTime?(accountUpdate.ExpirationTime);
                                if (accountUpdate.EmailChanged)
                                {
                                    account.EMail = account.CurrentEmail = accountUpdate.Email;
                                    // A new address is marked as not activated, whatever the
                                    // activation state of the old one was.
                                    account.IsEmailActivated = false;
                                }
                                if (accountUpdate.FirstNameChanged)
                                    account.FirstName = account.CurrentFirstName = accountUpdate.FirstName;
                                if (accountUpdate.LastNameChanged)
                                    account.LastName = account.CurrentLastName = accountUpdate.LastName;
                                if (accountUpdate.PhoneChanged)
                                    account.Phone = account.CurrentPhone = accountUpdate.Phone;

                                // These three flags have no Changed marker. They are copied from
                                // every successful response for a found item, whether or not they
                                // were edited.
                                account.MustChangePasswordNextLogin = account.CurrentMustChangePasswordNextLogin = accountUpdate.MustChangePasswordNextLogin;
                                account.ForceTwoFactorActivation = account.CurrentForceTwoFactorActivation = accountUpdate.ForceTwoFactorActivation;
                                account.CanReceiveAssistanceRequest = account.CurrentCanReceiveAssistanceRequest = accountUpdate.CanReceiveAssistanceRequest;

                                // When the updated account is the signed-in one, LoggedUser and
                                // UserName are refreshed from the item. This happens after the
                                // item's fields were updated above, so the new values are used.
                                if (account.ID == AccountID)
                                {
                                    LoggedUser = account.UserDisplayName;
                                    UserName = account.Name;
                                }
                            }

                            // The accumulated text is shown after the model updates. It is also
                            // shown when no local item was found.
                            AppManager.Notifier.Show(message.ToString());
                        }
                        else
                        {
                            // On any failure, the found item's local edits are rolled back through
                            // RevertChanges before the error is shown. When no item was found,
                            // nothing is reverted.
                            account?.RevertChanges();

                            // Each known failure code maps to its own text, shown with the Hand
                            // icon. Unknown and any unlisted value share the generic text.
                            switch (accountUpdate.Result)
                            {
                                case AccountUpdateResult.NameInUse:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719889192), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.AccessDenied:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719889136), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.LimitReached:
                                    // Only this failure appends the text from SupportInfo after
                                    // the resource text.
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719889066) + SupportInfo.GetText(), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.InvalidName:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719888976), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.InvalidPassword:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719888906), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.InvalidEmail:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719888835), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.EmailInUse:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719888772), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.WeakPassword:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719888719), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.NotFound:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719888677), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.InvalidPhone:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719888527), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.PasswordReused:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719888458), MessageBoxImage.Hand);
                                    break;
                                case AccountUpdateResult.Unknown:
                                default:
                                    AppManager.Notifier.Show(ResourceLookup.GetString(719890381), MessageBoxImage.Hand);
                                    break;
                            }
                        }

                        break;
                    }

                case ServerCommand.PasswordReset:
                    {
                        PasswordResetResponse passwordReset;

                        passwordReset = PacketSerializer.Deserialize<PasswordResetResponse>(packet.Data);

                        // EmailSent and Completed are shown as plain notices. Failed, Unknown and
                        // any unlisted value are shown with the Hand icon, and the last two share
                        // one text.
                        switch (passwordReset.Result)
                        {
                            case PasswordResetResult.EmailSent:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890415));
                                break;
                            case PasswordResetResult.Completed:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890231));
                                break;
                            case PasswordResetResult.Failed:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890150), MessageBoxImage.Hand);
                                break;
                            case PasswordResetResult.Unknown:
                            default:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890061), MessageBoxImage.Hand);
                                break;
                        }

                        break;
                    }

                case ServerCommand.AuthSync:
                    {
                        SyncAuthRequest authSync = new SyncAuthRequest();
                        authSync.Owner = this;
                        authSync.Response = PacketSerializer.Deserialize<AuthSyncResponse>(packet.Data);
                        // Only a Result of 1 queues RefreshAuth. Any other value shows a warning,
                        // and the deserialized response is left unused.
                        if (authSync.Response.Result == 1)
                        {
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(authSync.RefreshAuth));
                        }
                        else
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719890005), MessageBoxImage.Warning);
                        }

                        break;
                    }

                case ServerCommand.DeviceSync:
                    {
                        SyncDeviceRequest deviceSync = new SyncDeviceRequest();
                        deviceSync.Owner = this;
                        deviceSync.Response = PacketSerializer.Deserialize<DeviceSyncResponse>(packet.Data);
                        // Device sync uses the same split: Result 1 queues Apply, and any other
                        // value shows a warning instead.
                        if (deviceSync.Response.Result == 1)
                        {
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(deviceSync.Apply));
                        }
                        else
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719889942), MessageBoxImage.Warning);
                        }

                        break;
                    }

                case ServerCommand.DeviceStatus:
                    {
                        DeviceStatusUpdate statusUpdate = new DeviceStatusUpdate();
                        statusUpdate.Owner = this;
                        statusUpdate.Response = PacketSerializer.Deserialize<DeviceStatusResponse>(packet.Data);
                        // A status response whose Result is not 1 is dropped silently, with no
                        // message shown.
                        if (statusUpdate.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(statusUpdate.Apply));
                        break;
                    }

                case ServerCommand.DomainSync:
                    {
                        DomainSyncRequest domainSync = new DomainSyncRequest();
                        domainSync.Owner = this;
                        domainSync.Response = PacketSerializer.Deserialize<DomainSyncResponse>(packet.Data);

                        // A Result of 0 shows a message and stops here, while any other value, not
                        // only 1, queues Apply. The return leaves the method, so the
                        // unknown-sender check after the switch does not run for this packet.
                        if (domainSync.Response.Result == 0)
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719889798));
                            return;
                        }

                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(domainSync.Apply));

                        break;
                    }

                case ServerCommand.ServerInfo:
                    {
                        ServerInfoUpdate serverInfo = new ServerInfoUpdate();
                        serverInfo.Owner = this;
                        serverInfo.Response = PacketSerializer.Deserialize<ServerInfoResponse>(packet.Data);
                        // Queued without a result check, so RefreshServerInfo runs on the
                        // dispatcher with whatever the server sent.
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(serverInfo.RefreshServerInfo));

                        break;
                    }

                case ServerCommand.SessionInfo:
                    {
                        SessionInfo sessionInfo = PacketSerializer.Deserialize<SessionInfo>(packet.Data);
                        // Called directly on the receiving thread with the current and maximum
                        // counts, not through the dispatcher.
                        UpdateSessionInfo(sessionInfo.Current, sessionInfo.Maximum);
                        break;
                    }

                case ServerCommand.ServerConnect:
                    {
                        ServerConnectRequest serverConnect = new ServerConnectRequest();
                        serverConnect.Owner = this;
                        serverConnect.Response = PacketSerializer.Deserialize<ServerConnectResponse>(packet.Data);
                        // Result 1 queues Apply. Anything else shows a message, and nothing is
                        // queued.
                        if (serverConnect.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(serverConnect.Apply));
                        else
                            AppManager.Notifier.Show(ResourceLookup.GetString(719889456));
                        break;
                    }

                case ServerCommand.UserList:
                    {
                        UserListRequest userList = new UserListRequest();
                        userList.Owner = this;
                        userList.Response = PacketSerializer.Deserialize<UserListResponse>(packet.Data);
                        // The user list uses the same split, with its own failure text.
                        if (userList.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(userList.Apply));
                        else
                            AppManager.Notifier.Show(ResourceLookup.GetString(719887233));
                        break;
                    }

                case ServerCommand.License:
                    {
                        LicenseUpdate licenseUpdate = new LicenseUpdate();
                        licenseUpdate.Owner = this;
                        licenseUpdate.Response = PacketSerializer.Deserialize<LicenseResponse>(packet.Data);
                        // A license response whose Result is not 1 is dropped without a message.
                        // The server settings, connection, device refresh, firewall, policy and
                        // group sync cases below behave the same way.
                        if (licenseUpdate.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(licenseUpdate.Apply));
                        break;
                    }

                case ServerCommand.ServerStatus:
                    {
                        ServerStatusUpdate serverStatus = new ServerStatusUpdate();
                        serverStatus.Owner = this;
                        serverStatus.Response = PacketSerializer.Deserialize<ServerStatusResponse>(packet.Data);
                        // Server status shows a message on failure instead of dropping it
                        // silently.
                        if (serverStatus.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(serverStatus.Apply));
                        else
                            AppManager.Notifier.Show(ResourceLookup.GetString(719887180));
                        break;
                    }

                case ServerCommand.ServerSettings:
                    {
                        ServerSettingsUpdate serverSettings = new ServerSettingsUpdate();
                        serverSettings.Owner = this;
                        serverSettings.Response = PacketSerializer.Deserialize<ServerSettingsResponse>(packet.Data);
                        if (serverSettings.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(serverSettings.Apply));
                        break;
                    }

                case ServerCommand.Connection:
                    {
                        ConnectionUpdate connectionUpdate = new ConnectionUpdate();
                        connectionUpdate.Owner = this;
                        connectionUpdate.Response = PacketSerializer.Deserialize<ConnectionResponse>(packet.Data);
                        if (connectionUpdate.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(connectionUpdate.Apply));
                        break;
                    }

                case ServerCommand.DeviceRefresh:
                    {
                        DeviceRefresh deviceRefresh = new DeviceRefresh();
                        deviceRefresh.Owner = this;
                        deviceRefresh.Response = PacketSerializer.Deserialize<DeviceRefreshResponse>(packet.Data);
                        if (deviceRefresh.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(deviceRefresh.Apply));
                        break;
                    }

                case ServerCommand.FirewallRefresh:
                    {
                        FirewallRefresh firewallRefresh = new FirewallRefresh();
                        firewallRefresh.Owner = this;
                        firewallRefresh.Response = PacketSerializer.Deserialize<FirewallResponse>(packet.Data);
                        if (firewallRefresh.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(firewallRefresh.Apply));
                        break;
                    }

                case ServerCommand.PolicyRefresh:
                    {
                        PolicyRefresh policyRefresh = new PolicyRefresh();
                        policyRefresh.Owner = this;
                        policyRefresh.Response = PacketSerializer.Deserialize<PolicyResponse>(packet.Data);
                        if (policyRefresh.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(policyRefresh.Apply));
                        break;
                    }

                case ServerCommand.ClientList:
                    {
                        ClientListUpdate clientList = new ClientListUpdate();
                        clientList.Owner = this;
                        clientList.Response = PacketSerializer.Deserialize<ClientListResponse>(packet.Data);
                        // A failed client list is not dropped. Both lists are replaced with new
                        // empty lists, and Apply is still queued, so it receives empty collections
                        // rather than whatever the failed response held.
                        if (clientList.Response.Result == 0)
                        {
                            clientList.Response.Subscriptions = new List<SubscriptionInfo>();
                            clientList.Response.Reports = new List<ReportRequestInfo>();
                        }
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(clientList.Apply));
                        break;
                    }

                case ServerCommand.GroupSync:
                    {
                        GroupSyncRequest groupSync = new GroupSyncRequest();
                        groupSync.Owner = this;
                        groupSync.Response = PacketSerializer.Deserialize<GroupSyncResponse>(packet.Data);
                        if (groupSync.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(groupSync.Apply));
                        break;
                    }

                case ServerCommand.DomainRefresh:
                    {
                        DomainRefresh domainRefresh = new DomainRefresh();
                        domainRefresh.Owner = this;
                        domainRefresh.Response = PacketSerializer.Deserialize<DomainRefreshResponse>(packet.Data);
                        // Domain refresh, service status, assistance and certificate updates all
                        // use one split: Result 1 queues Apply, and anything else shows that
                        // command's own message.
                        if (domainRefresh.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(domainRefresh.Apply));
                        else
                            AppManager.Notifier.Show(ResourceLookup.GetString(719886795));
                        break;
                    }

                case ServerCommand.ServiceStatus:
                    {
                        ServiceStatusUpdate serviceStatus = new ServiceStatusUpdate();
                        serviceStatus.Owner = this;
                        serviceStatus.Response = PacketSerializer.Deserialize<ServiceStatusResponse>(packet.Data);
                        if (serviceStatus.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(serviceStatus.Apply));
                        else
                            AppManager.Notifier.Show(ResourceLookup.GetString(719886726));
                        break;
                    }

                case ServerCommand.Assistance:
                    {
                        AssistanceUpdate assistanceUpdate = new AssistanceUpdate();
                        assistanceUpdate.Owner = this;
                        assistanceUpdate.Response = PacketSerializer.Deserialize<AssistanceResponse>(packet.Data);
                        if (assistanceUpdate.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(assistanceUpdate.Apply));
                        else
                            AppManager.Notifier.Show(ResourceLookup.GetString(719886783));
                        break;
                    }

                case ServerCommand.ServerCertificate:
                    {
                        ServerCertificateUpdate certificateUpdate = new ServerCertificateUpdate();
                        certificateUpdate.Owner = this;
                        certificateUpdate.Response = PacketSerializer.Deserialize<ServerCertificateResponse>(packet.Data);
                        if (certificateUpdate.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(certificateUpdate.Apply));
                        else
                            AppManager.Notifier.Show(ResourceLookup.GetString(719886598));
                        break;
                    }

                case ServerCommand.DomainSettings:
                    {
                        DomainSettingsUpdate settingsUpdate = new DomainSettingsUpdate();
                        settingsUpdate.Owner = this;
                        settingsUpdate.Response = PacketSerializer.Deserialize<DomainSettingsResponse>(packet.Data);
                        // Only Result 0 is treated as a failure here. Any other value queues Apply
                        // below.
                        if (settingsUpdate.Response.Result == 0)
                        {
                            // Within a failure, a nonzero LimitReached selects a formatted
                            // message. Count and Limit are converted to strings and fill the
                            // format's {0} and {1} placeholders, so Count 10 and Limit 10 put "10"
                            // in both slots. Otherwise a plain failure text is shown, and both
                            // paths return.
                            if (settingsUpdate.Response.LimitReached != 0)
                            {
                                string text = string.Format(ResourceLookup.GetString(719887970), settingsUpdate.Response.Count.ToString(), settingsUpdate.Response.Limit.ToString());
                                AppManager.Notifier.Show(text);
                                return;
                            }
                            AppManager.Notifier.Show(ResourceLookup.GetString(719887822));
                            return;
                        }
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(settingsUpdate.Apply));
                        break;
                    }

                case ServerCommand.PolicyList:
                    {
                        PolicyListUpdate policyList = new PolicyListUpdate();
                        policyList.Owner = this;
                        policyList.Response = PacketSerializer.Deserialize<PolicyListResponse>(packet.Data);
                        // The policy list is queued without any result check.
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(policyList.Apply));

                        break;
                    }

                case ServerCommand.DeviceAssistance:
                    {
                        DeviceAssistanceUpdate deviceAssistance = new DeviceAssistanceUpdate();
                        deviceAssistance.Owner = this;
                        deviceAssistance.Response = PacketSerializer.Deserialize<DeviceAssistanceInfo>(packet.Data);
                        // The device is looked up by the client id in the response. When none is
                        // found, the packet is dropped with return before any field is written.
                        deviceAssistance.Client = GetClient(deviceAssistance.Response.ClientId);

                        if (deviceAssistance.Client == null)
                            return;

                        // Protocol.UndefinedTime marks a missing open date and is mapped to null.
                        // Any other value is combined with the sent offset into a DateTimeOffset.
                        deviceAssistance.Client.DeviceInfo.RequestAssistanceDateOpen = deviceAssistance.Response.OpenDate.Time == Protocol.UndefinedTime ?
                                                                     default(DateTimeOffset?) :
                                                                     new DateTimeOffset(deviceAssistance.Response.OpenDate.Time, deviceAssistance.Response.OpenDate.Offset);

                        // These fields are written on the receiving thread, directly into the
                        // device's info, not through the dispatcher.
                        deviceAssistance.Client.DeviceInfo.RequestAssistanceName = deviceAssistance.Response.Name;
                        deviceAssistance.Client.DeviceInfo.RequestAssistanceContactInformation = deviceAssistance.Response.ContactInformation;
                        deviceAssistance.Client.DeviceInfo.RequestAssistanceDescription = deviceAssistance.Response.Description;

                        // The filtered list is refreshed only after all four request fields are
                        // set, so the filter sees the new data.
                        RefreshFilteredDeviceList();

                        // Apply is queued only when the server asks for a notification and the
                        // device still reports an assistance request. Otherwise, the data update
                        // above is the only effect.
                        if (!deviceAssistance.Response.Notify || !deviceAssistance.Client.DeviceInfo.IsAssistanceRequested)
                            break;

                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(deviceAssistance.Apply));

                        break;
                    }

                case ServerCommand.DeviceActionResult:
                    {
                        ErrorNotifier notifier;
                        DeviceActionResult actionResult;
                        DeviceItem device;
                        string deviceName;

                        notifier = new ErrorNotifier();
                        actionResult = PacketSerializer.Deserialize<DeviceActionResult>(packet.Data);
                        device = GetClient(actionResult.ClientId);
                        // With no matching device the name is empty, so the message is the
                        // resource text alone.
                        deviceName = device != null ? device.DeviceInfo.Name : string.Empty;

                        // Completed uses the Information icon. Denied, Failed and any other status
                        // use Hand, and Failed and unlisted values share one text.
                        switch (actionResult.Status)
                        {
                            case DeviceActionStatus.Completed:
                                notifier.Text = ResourceLookup.GetString(719887869) + deviceName;
                                notifier.Icon = MessageBoxImage.Information;
                                break;
                            case DeviceActionStatus.Denied:
                                notifier.Text = ResourceLookup.GetString(719887790) + deviceName;
                                notifier.Icon = MessageBoxImage.Hand;
                                break;
                            case DeviceActionStatus.Failed:
                            default:
                                notifier.Text = ResourceLookup.GetString(719887735) + deviceName;
                                notifier.Icon = MessageBoxImage.Hand;
                                break;
                        }

                        // The notifier's Show is queued on the dispatcher. This differs from the
                        // AppManager.Notifier calls elsewhere in this method, which are made
                        // directly.
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(notifier.Show));

                        break;
                    }

                case ServerCommand.DomainInfo:
                    {
                        DomainInfo domainInfo;

                        domainInfo = PacketSerializer.Deserialize<DomainInfo>(packet.Data);

                        // Domain and the current domain properties are assigned on the receiving
                        // thread, without the dispatcher. The default assistance name goes through
                        // SetDefaultRequestAssistanceName rather than a property assignment.
                        Domain = domainInfo.Domain;
                        CurrentDomainProperties.City = domainInfo.City;
                        CurrentDomainProperties.CompanyName = domainInfo.CompanyName;
                        CurrentDomainProperties.Address = domainInfo.Address;
                        CurrentDomainProperties.Country = domainInfo.Country;
                        CurrentDomainProperties.State = domainInfo.State;
                        CurrentDomainProperties.Zip = domainInfo.Zip;
                        CurrentDomainProperties.UbiquityLicenseStatus = domainInfo.UbiquityLicenseStatus;
                        CurrentDomainProperties.SetDefaultRequestAssistanceName(domainInfo.DefaultRequestAssistanceName);
                        break;
                    }

                case ServerCommand.DomainOptions:
                    {
                        DomainOptions domainOptions;
                        domainOptions = PacketSerializer.Deserialize<DomainOptions>(packet.Data);
                        // Every option in the message is copied over the current properties, and
                        // none of the copies is conditional.
                        CurrentDomainProperties.ConnectionCommentEnabled = domainOptions.ConnectionCommentEnabled;
                        CurrentDomainProperties.ConnectionLogEnabled = domainOptions.ConnectionLogEnabled;
                        CurrentDomainProperties.StrongPasswordPolicyEnabled = domainOptions.StrongPasswordPolicyEnabled;
                        CurrentDomainProperties.MustChangePasswordNextLogin = domainOptions.MustChangePasswordNextLogin;
                        CurrentDomainProperties.NotificationEmail = domainOptions.NotificationEmail;
                        CurrentDomainProperties.RequireInfoForAssistanceRequest = domainOptions.RequireInfoForAssistanceRequest;
                        break;
                    }

                case ServerCommand.AccountCreated:
                    {
                        AccountCreatedResponse accountCreated;
                        accountCreated = PacketSerializer.Deserialize<AccountCreatedResponse>(packet.Data);
                        // Account, group and installer creation responses are passed whole to
                        // their Create methods, with no result check in this method.
                        CreateAccount(accountCreated);
                        break;
                    }

                case ServerCommand.GroupCreated:
                    {
                        GroupCreatedResponse groupCreated;
                        groupCreated = PacketSerializer.Deserialize<GroupCreatedResponse>(packet.Data);
                        CreateGroup(groupCreated);
                        break;
                    }

                case ServerCommand.InstallerCreated:
                    {
                        InstallerCreatedResponse installerCreated;
                        installerCreated = PacketSerializer.Deserialize<InstallerCreatedResponse>(packet.Data);
                        CreateInstaller(installerCreated);
                        break;
                    }

                case ServerCommand.Pong:
                    {
                        // Nothing is read from the body for Pong. The only effect is calling Set
                        // on serverReplyEvent.
                        serverReplyEvent.Set();
                        break;
                    }

                case ServerCommand.RoleSaved:
                    {
                        RoleResponse role;
                        role = PacketSerializer.Deserialize<RoleResponse>(packet.Data);
                        // The role response goes unchecked to CreateOrEditRole, which decides
                        // between adding and editing.
                        CreateOrEditRole(role);
                        break;
                    }

                case ServerCommand.MailTest:
                    {
                        MailTestResponse mailTest;
                        mailTest = PacketSerializer.Deserialize<MailTestResponse>(packet.Data);
                        // Only MailTestResult.Sent counts as success, and every other value shows
                        // the failure text.
                        if (mailTest.Result == MailTestResult.Sent)
                            AppManager.Notifier.Show(ResourceLookup.GetString(719884536));
                        else
                            AppManager.Notifier.Show(ResourceLookup.GetString(719884443));
                        break;
                    }

                case ServerCommand.SignInState:
                    {
                        SignInStateMessage signInState = PacketSerializer.Deserialize<SignInStateMessage>(packet.Data);
                        // Sign-in state is acted on only while SignedIn is false, and the message
                        // is ignored afterwards. RetryRequired retries, and SessionExpired cancels
                        // and records a reason in LastServerError. Any other state cancels without
                        // recording a reason.
                        if (!SignedIn)
                        {
                            switch (signInState.State)
                            {
                                case SignInState.RetryRequired:
                                    RetrySignIn();
                                    break;
                                case SignInState.SessionExpired:
                                    CancelSignIn();
                                    LastServerError = ResourceLookup.GetString(719884356);
                                    break;
                                default:
                                    CancelSignIn();
                                    break;
                            }
                        }
                        break;
                    }

                case ServerCommand.DeviceTypeChanged:
                    {
                        DeviceTypeUpdate typeUpdate = new DeviceTypeUpdate();
                        typeUpdate.Owner = this;
                        typeUpdate.Response = Protocol.Read<DeviceTypeResponse>(packet.Data);
                        // Any positive Result counts as success here, not only 1. Zero or a
                        // negative value falls through to the error switch, which reads Error
                        // rather than Result.
                        if (typeUpdate.Response.Result > 0)
                        {
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(typeUpdate.Apply));
                            break;
                        }

                        // AlreadyAssigned is shown without an icon argument, unlike the other
                        // errors, and LicenseRequired appends the product web text. Unknown,
                        // Failed and unlisted values share one text.
                        switch (typeUpdate.Response.Error)
                        {
                            case DeviceTypeError.NotFound:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890962), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.AlreadyAssigned:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890942));
                                break;
                            case DeviceTypeError.AccessDenied:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890766), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.InvalidName:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890693), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.InvalidType:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890670), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.Offline:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890497), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.Busy:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890552), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.VersionTooOld:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719890488), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.LicenseRequired:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719892467) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.LimitReached:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719892168), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.Timeout:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719892096), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.NotSupported:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719892072), MessageBoxImage.Hand);
                                break;
                            case DeviceTypeError.Unknown:
                            case DeviceTypeError.Failed:
                            default:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719892031), MessageBoxImage.Hand);
                                break;
                        }
                        break;
                    }

                case ServerCommand.TrafficInfo:
                    {
                        TrafficUpdate trafficUpdate = new TrafficUpdate();
                        trafficUpdate.Owner = this;
                        trafficUpdate.Response = Protocol.Read<TrafficResponse>(packet.Data);
                        // A failed traffic response is not ignored. ResetTraffic is queued on the
                        // dispatcher in place of Apply.
                        if (trafficUpdate.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(trafficUpdate.Apply));
                        else
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(ResetTraffic));
                        break;
                    }

                case ServerCommand.ChangeApplied:
                    {
                        // On Result 1 the success message is shown and then ReloadData is called.
                        // Any other result shows only a warning.
                        if (Protocol.Read<ChangeResponse>(packet.Data).Result == 1)
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719891942), MessageBoxImage.Information);
                            ReloadData();
                        }
                        else
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719891863), MessageBoxImage.Warning);
                        }
                        break;
                    }

                case ServerCommand.Notice:
                    {
                        NoticeMessage notice = Protocol.Read<NoticeMessage>(packet.Data);
                        // The text comes from the server rather than the resources. Type 1 selects
                        // the Warning icon, and every other value, including 0, selects
                        // Information.
                        AppManager.Notifier.Show(notice.Text, notice.Type == 1 ? MessageBoxImage.Warning : MessageBoxImage.Information);
                        break;
                    }

                case ServerCommand.DirectoryItemRenamed:
                    {
                        DirectoryRenameResponse rename = Protocol.Read<DirectoryRenameResponse>(packet.Data);
                        // Result 1 renames the local item when it is found in the tree, and Result
                        // 2 shows a warning. Any other value is ignored without a message.
                        if (rename.Result == 1)
                        {
                            DirectoryItem item = DirectoryViewModel[0].Find<DirectoryItem>(rename.ItemId);
                            if (item != null)
                                item.Name = rename.Name;
                        }
                        else if (rename.Result == 2)
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719891797), MessageBoxImage.Warning);
                        }
                        break;
                    }

                case ServerCommand.DomainSaved:
                    {
                        DomainResult domainResult = Protocol.Read<DomainResult>(packet.Data);
                        // Result 1 is success, 2 and 3 have their own texts, and any other value
                        // shows a further text.
                        if (domainResult.Result == 1)
                        {
                            // When a domain is being created, success shows a three-line message,
                            // queues OnDomainCreated on the dispatcher and then disconnects. The
                            // disconnect runs here at once, so it can happen before the queued
                            // action runs.
                            if (IsCreatingDomain)
                            {
                                StringBuilder message = new StringBuilder(ResourceLookup.GetString(719891717));
                                message.AppendLine();
                                message.AppendLine(ResourceLookup.GetString(719891757));
                                message.AppendLine(ResourceLookup.GetString(719891701));
                                AppManager.Notifier.Show(message.ToString());
                                DispatcherProvider.GetDispatcher().BeginInvoke(new Action(StaticActions.Instance.OnDomainCreated));
                                ServerProtocol.Disconnect(false);
                            }
                            else
                            {
                                // When an existing domain was edited, DomainEdit becomes the
                                // current Domain.
                                Domain = DomainEdit;
                                AppManager.Notifier.Show(ResourceLookup.GetString(719891533));
                            }
                        }
                        else if (domainResult.Result == 2)
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719891568));
                        }
                        else if (domainResult.Result == 3)
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719891477));
                        }
                        else
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719891518));
                        }
                        break;
                    }

                case ServerCommand.DeviceNameChanged:
                    {
                        DeviceNameUpdate nameUpdate = new DeviceNameUpdate();
                        nameUpdate.Owner = this;
                        nameUpdate.Response = Protocol.Read<DeviceNameResponse>(packet.Data);
                        // A Result of 0 shows a message and returns, which also skips the sender
                        // check after the switch. Any other value continues.
                        if (nameUpdate.Response.Result == 0)
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719889877));
                            return;
                        }
                        // Apply is queued, but the matching connected-client entry is renamed
                        // right here on the receiving thread, so that rename can happen before
                        // Apply runs.
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(nameUpdate.Apply));
                        ConnectedClient client = ConnectedClients.FindById(nameUpdate.Response.ClientId);
                        if (client != null)
                            client.DeviceName = nameUpdate.Response.Name;
                        break;
                    }

                case ServerCommand.DeviceStateChanged:
                    {
                        DeviceStateUpdate stateUpdate = new DeviceStateUpdate();
                        stateUpdate.Owner = this;
                        stateUpdate.Response = Protocol.Read<DeviceStateResponse>(packet.Data);
                        // Only Success queues Apply. Each failure status shows its own text with
                        // the Hand icon, and LimitReached also adds the support text.
                        switch (stateUpdate.Response.Status)
                        {
                            case DeviceStateStatus.Success:
                                DispatcherProvider.GetDispatcher().BeginInvoke(new Action(stateUpdate.Apply));
                                break;
                            case DeviceStateStatus.LimitReached:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719889853) + SupportInfo.GetText(), MessageBoxImage.Hand);
                                break;
                            case DeviceStateStatus.NotFound:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719889760), MessageBoxImage.Hand);
                                break;
                            case DeviceStateStatus.AccessDenied:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719889687), MessageBoxImage.Hand);
                                break;
                            case DeviceStateStatus.Rejected:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719889621), MessageBoxImage.Hand);
                                break;
                            case DeviceStateStatus.Offline:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719889494), MessageBoxImage.Hand);
                                break;
                            case DeviceStateStatus.Unknown:
                            default:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719889425), MessageBoxImage.Hand);
                                break;
                        }
                        break;
                    }

                case ServerCommand.DeviceConnected:
                    {
                        DeviceConnectUpdate connectUpdate = new DeviceConnectUpdate();
                        connectUpdate.Owner = this;
                        connectUpdate.Response = Protocol.Read<DeviceConnectResponse>(packet.Data);
                        // Any nonzero Result queues Apply, including a negative one, while 0 is
                        // dropped silently.
                        if (connectUpdate.Response.Result != 0)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(connectUpdate.Apply));
                        break;
                    }

                case ServerCommand.GroupUpdated:
                    {
                        GroupUpdate groupUpdate = new GroupUpdate();
                        groupUpdate.Owner = this;
                        groupUpdate.Response = Protocol.Read<GroupResponse>(packet.Data);
                        // There are three outcomes: 0 shows a message, 1 queues Apply, and any
                        // other value does nothing.
                        if (groupUpdate.Response.Result == 0)
                            AppManager.Notifier.Show(ResourceLookup.GetString(719887130));
                        else if (groupUpdate.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(groupUpdate.Apply));
                        break;
                    }

                case ServerCommand.ProfileUpdated:
                    {
                        ProfileUpdate profileUpdate = new ProfileUpdate();
                        profileUpdate.Owner = this;
                        profileUpdate.Response = Protocol.Read<ProfileResponse>(packet.Data);
                        // Here the failure codes are 0 and -1, each with its own text. Every other
                        // value, not only 1, queues Apply.
                        if (profileUpdate.Response.Result == 0)
                            AppManager.Notifier.Show(ResourceLookup.GetString(719887069));
                        else if (profileUpdate.Response.Result == -1)
                            AppManager.Notifier.Show(ResourceLookup.GetString(719886983));
                        else
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(profileUpdate.Apply));
                        break;
                    }

                case ServerCommand.SessionUpdated:
                    {
                        SessionUpdate sessionUpdate = new SessionUpdate();
                        sessionUpdate.Owner = this;
                        sessionUpdate.Response = Protocol.Read<SessionResponse>(packet.Data);
                        // A Result of 0 shows a message and returns, and any other value queues
                        // Apply.
                        if (sessionUpdate.Response.Result == 0)
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719886964));
                            return;
                        }
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(sessionUpdate.Apply));
                        break;
                    }

                case ServerCommand.ProxySettings:
                    {
                        ProxyUpdate proxyUpdate = new ProxyUpdate();
                        proxyUpdate.Owner = this;
                        proxyUpdate.Response = Protocol.Read<ProxyResponse>(packet.Data);
                        // Only 0 is a failure, and any other value queues Apply.
                        if (proxyUpdate.Response.Result == 0)
                            AppManager.Notifier.Show(ResourceLookup.GetString(719886880));
                        else
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(proxyUpdate.Apply));
                        break;
                    }

                case ServerCommand.FirewallPolicyUpdated:
                    {
                        FirewallPolicyResponse policyResponse = Protocol.Read<FirewallPolicyResponse>(packet.Data);
                        // Result 1 updates the local policy, 2 shows a warning, and other values
                        // are ignored. When the policy is not in the tree, the method ends with
                        // return.
                        if (policyResponse.Result == 1)
                        {
                            FirewallPolicy policy = DirectoryViewModel[0].Find<FirewallPolicy>(policyResponse.PolicyId);
                            if (policy == null)
                                return;
                            // The name is replaced only when the response carries a non-blank one.
                            // The inheritance and default-action fields change only when their
                            // Changed flags are set, so values without a set flag are not applied.
                            if (!string.IsNullOrWhiteSpace(policyResponse.Name))
                                policy.Name = policyResponse.Name;
                            if (policyResponse.InheritanceChanged)
                                policy.DontInheritFirewallPolicies = policyResponse.DontInherit;
                            if (policyResponse.DefaultActionChanged)
                                policy.DefaultFirewallAction = policyResponse.DefaultAction;
                        }
                        else if (policyResponse.Result == 2)
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719886654), MessageBoxImage.Warning);
                        }
                        break;
                    }

                case ServerCommand.DeviceRequest:
                    {
                        DeviceRequestHandler deviceRequest = new DeviceRequestHandler();
                        deviceRequest.Owner = this;
                        deviceRequest.Response = Protocol.Read<DeviceRequestResponse>(packet.Data);
                        // This uses the same failure split as domain settings: a nonzero
                        // LimitReached fills the format with Count and Limit, and otherwise a
                        // plain text is shown. Both paths return, and any nonzero Result queues
                        // Apply. The lookup and query cases below repeat this with their own
                        // texts.
                        if (deviceRequest.Response.Result == 0)
                        {
                            if (deviceRequest.Response.LimitReached != 0)
                            {
                                string text = string.Format(ResourceLookup.GetString(719886472), deviceRequest.Response.Count.ToString(), deviceRequest.Response.Limit.ToString());
                                AppManager.Notifier.Show(text);
                                return;
                            }
                            AppManager.Notifier.Show(ResourceLookup.GetString(719886441));
                            return;
                        }
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(deviceRequest.Apply));
                        break;
                    }

                case ServerCommand.DeviceLookup:
                    {
                        DeviceLookupUpdate lookupUpdate = new DeviceLookupUpdate();
                        lookupUpdate.Owner = this;
                        lookupUpdate.Response = Protocol.Read<DeviceLookupResponse>(packet.Data);
                        if (lookupUpdate.Response.Result == 0)
                        {
                            if (lookupUpdate.Response.LimitReached != 0)
                            {
                                string text = string.Format(ResourceLookup.GetString(719886349), lookupUpdate.Response.Count.ToString(), lookupUpdate.Response.Limit.ToString());
                                AppManager.Notifier.Show(text);
                                return;
                            }
                            AppManager.Notifier.Show(ResourceLookup.GetString(719888367));
                            return;
                        }
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(lookupUpdate.Apply));
                        break;
                    }

                case ServerCommand.DeviceQuery:
                    {
                        DeviceQueryUpdate queryUpdate = new DeviceQueryUpdate();
                        queryUpdate.Owner = this;
                        queryUpdate.Response = Protocol.Read<DeviceQueryResponse>(packet.Data);
                        if (queryUpdate.Response.Result == 0)
                        {
                            if (queryUpdate.Response.LimitReached != 0)
                            {
                                string text = string.Format(ResourceLookup.GetString(719888276), queryUpdate.Response.Count.ToString(), queryUpdate.Response.Limit.ToString());
                                AppManager.Notifier.Show(text);
                                return;
                            }
                            AppManager.Notifier.Show(ResourceLookup.GetString(719888248));
                            return;
                        }
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(queryUpdate.Apply));
                        break;
                    }

                case ServerCommand.UserLookup:
                    {
                        UserLookupUpdate userLookup = new UserLookupUpdate();
                        userLookup.Owner = this;
                        userLookup.Response = PacketSerializer.Deserialize<UserLookupResponse>(packet.Data);
                        // The user lookup uses the same limit handling but reads its body with
                        // PacketSerializer.
                        if (userLookup.Response.Result == 0)
                        {
                            if (userLookup.Response.LimitReached != 0)
                            {
                                string text = string.Format(ResourceLookup.GetString(719888158), userLookup.Response.Count.ToString(), userLookup.Response.Limit.ToString());
                                AppManager.Notifier.Show(text);
                                return;
                            }
                            AppManager.Notifier.Show(ResourceLookup.GetString(719888060));
                            return;
                        }
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(userLookup.Apply));
                        break;
                    }

                case ServerCommand.ServerNotice:
                    {
                        ServerNoticeUpdate noticeUpdate = new ServerNoticeUpdate();
                        noticeUpdate.Owner = this;
                        noticeUpdate.Response = PacketSerializer.Deserialize<ServerNotice>(packet.Data);
                        // Server notices, report requests, subscriptions, reports and billing data
                        // each queue Apply with no result check.
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(noticeUpdate.Apply));
                        break;
                    }

                case ServerCommand.ReportRequest:
                    {
                        ReportRequestUpdate reportRequest = new ReportRequestUpdate();
                        reportRequest.Owner = this;
                        reportRequest.Response = PacketSerializer.Deserialize<ReportRequestInfo>(packet.Data);
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(reportRequest.Apply));
                        break;
                    }

                case ServerCommand.Subscription:
                    {
                        SubscriptionUpdate subscriptionUpdate = new SubscriptionUpdate();
                        subscriptionUpdate.Owner = this;
                        subscriptionUpdate.Response = PacketSerializer.Deserialize<SubscriptionInfo>(packet.Data);
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(subscriptionUpdate.Apply));
                        break;
                    }

                case ServerCommand.Report:
                    {
                        ReportUpdate reportUpdate = new ReportUpdate();
                        reportUpdate.Owner = this;
                        reportUpdate.Response = PacketSerializer.Deserialize<ReportInfo>(packet.Data);
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(reportUpdate.Apply));
                        break;
                    }

                case ServerCommand.Billing:
                    {
                        BillingUpdate billingUpdate = new BillingUpdate();
                        billingUpdate.Owner = this;
                        billingUpdate.Response = PacketSerializer.Deserialize<BillingInfo>(packet.Data);
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(billingUpdate.Apply));
                        break;
                    }

                case ServerCommand.AssistanceRequest:
                    {
                        AssistanceRequestHandler assistanceRequest = new AssistanceRequestHandler();
                        assistanceRequest.Owner = this;
                        assistanceRequest.Response = Protocol.Read<AssistanceRequestResponse>(packet.Data);
                        // Accepted marks the matching connected client as owned. The message names
                        // the device when it is known, and names only the domain when the client
                        // is missing or has no name. Apply is queued in both cases.
                        if (assistanceRequest.Response.Status == AssistanceRequestStatus.Accepted)
                        {
                            ConnectedClient client = ConnectedClients.FindById(assistanceRequest.Response.ClientId);
                            if (client != null)
                                client.IsOwn = true;
                            if (client == null || string.IsNullOrEmpty(client.DeviceName))
                                AppManager.Notifier.Show(ResourceLookup.GetString(719887665) + AppManager.Manager.Domain + ResourceLookup.GetString(719887575));
                            else
                                AppManager.Notifier.Show(ResourceLookup.GetString(719887591) + client.DeviceName + ResourceLookup.GetString(719887610) + AppManager.Manager.Domain + ResourceLookup.GetString(719887511));
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(assistanceRequest.Apply));
                            break;
                        }
                        if (assistanceRequest.Response.Status == AssistanceRequestStatus.Declined)
                        {
                            // A decline is shown as two resource texts joined into one message
                            // with the Hand icon.
                            string text = ResourceLookup.GetString(719887526);
                            text += ResourceLookup.GetString(719887462);
                            AppManager.Notifier.Show(text, MessageBoxImage.Hand);
                            break;
                        }
                        // For any other status on a private server, a connect dialog is shown with
                        // the host and port from the response. Its title and text are read from
                        // AppSettings, with AppResources values passed as defaults. On a
                        // non-private server an error is shown instead.
                        if (IsServerPrivate)
                        {
                            string title = AppSettings.GetInstance().GetValue(ResourceLookup.GetString(719880021), LocalizationResources.AppResources.ConnectServer1);
                            string text = AppSettings.GetInstance().GetValue(ResourceLookup.GetString(719880041), LocalizationResources.AppResources.ConnectServer2);
                            ShowConnectServerDialog(assistanceRequest.Response.Host, assistanceRequest.Response.Port, title, text);
                            break;
                        }
                        AppManager.Notifier.Show(ResourceLookup.GetString(719885271), MessageBoxImage.Hand);
                        break;
                    }

                case ServerCommand.DomainActivation:
                    {
                        DomainResult activation = Protocol.Read<DomainResult>(packet.Data);
                        // Result 1 is success and reloads the data. Any other value is cast to
                        // DomainActivationResult to pick the error text, so a value outside the
                        // enum falls to the default text.
                        if (activation.Result == 1)
                        {
                            AppManager.Notifier.Show(ResourceLookup.GetString(719885204));
                            ReloadData();
                            break;
                        }
                        switch ((DomainActivationResult)activation.Result)
                        {
                            case DomainActivationResult.InvalidKey:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719885240), MessageBoxImage.Hand);
                                break;
                            case DomainActivationResult.KeyInUse:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719885092), MessageBoxImage.Hand);
                                break;
                            case DomainActivationResult.KeyExpired:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719885028), MessageBoxImage.Hand);
                                break;
                            case DomainActivationResult.LicenseRequired:
                                // LicenseRequired uses the same text and product web suffix as the
                                // device-type case.
                                AppManager.Notifier.Show(ResourceLookup.GetString(719892467) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                                break;
                            case DomainActivationResult.DomainNotFound:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719884959), MessageBoxImage.Hand);
                                break;
                            case DomainActivationResult.AccessDenied:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719884807), MessageBoxImage.Hand);
                                break;
                            case DomainActivationResult.AlreadyActivated:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719884862));
                                break;
                            case DomainActivationResult.Timeout:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719884775), MessageBoxImage.Hand);
                                break;
                            case DomainActivationResult.Unknown:
                            default:
                                AppManager.Notifier.Show(ResourceLookup.GetString(719884702), MessageBoxImage.Hand);
                                break;
                        }
                        break;
                    }

                case ServerCommand.LoginResponse:
                    {
                        LoginResponse login = Protocol.Read<LoginResponse>(packet.Data);
                        // This uses Invoke, not BeginInvoke, so the login progress is closed on
                        // the dispatcher and this thread waits for that before checking the
                        // status.
                        DispatcherProvider.GetDispatcher().Invoke(new Action(CloseLoginProgress));
                        if (login.Status == LoginStatus.Authenticated)
                        {
                            // Domain, UserName and AccountID are set before OnSignedIn is invoked,
                            // so it sees the signed-in identity. OnSignedIn also runs
                            // synchronously through Invoke, and CurrentDomainProperties.Refresh
                            // runs only after it finishes.
                            Domain = login.Domain;
                            UserName = login.UserName;
                            AccountID = login.AccountId;
                            DispatcherProvider.GetDispatcher().Invoke(new Action(() => OnSignedIn()));
                            CurrentDomainProperties.Refresh();
                            break;
                        }

                        // Some statuses are shown at once through the notifier. Invalid
                        // credentials, a disabled account and unlisted statuses are stored in
                        // LastServerError instead, and an expired license shows only the support
                        // text.
                        if (login.Status == LoginStatus.PasswordChangeRequired)
                            AppManager.Notifier.Show(ResourceLookup.GetString(719884613));
                        else if (login.Status == LoginStatus.InvalidCredentials)
                            LastServerError = ResourceLookup.GetString(719884660);
                        else if (login.Status == LoginStatus.AccountDisabled)
                            LastServerError = ResourceLookup.GetString(719884552);
                        else if (login.Status == LoginStatus.LicenseExpired)
                            AppManager.Notifier.Show(SupportInfo.GetText(), MessageBoxImage.Hand);
                        else if (login.Status == LoginStatus.ClientOutdated)
                            AppManager.Notifier.Show(ResourceLookup.GetString(719884576), MessageBoxImage.Hand);
                        else if (login.Status == LoginStatus.ServerOutdated)
                            AppManager.Notifier.Show(ResourceLookup.GetString(719884484), MessageBoxImage.Hand);
                        else
                            LastServerError = ResourceLookup.GetString(719884515);

                        // Every status other than Authenticated ends with a disconnect, after its
                        // message or error has been set.
                        ServerProtocol.Disconnect(false);
                        break;
                    }

                case ServerCommand.ContactUpdated:
                    {
                        ContactUpdate contactUpdate = new ContactUpdate();
                        contactUpdate.Owner = this;
                        contactUpdate.Response = PacketSerializer.Deserialize<ContactInfo>(packet.Data);
                        // Contact updates are queued with no result check.
                        DispatcherProvider.GetDispatcher().BeginInvoke(new Action(contactUpdate.Apply));
                        break;
                    }

                case ServerCommand.ServerAlert:
                    {
                        ServerAlertUpdate alertUpdate = new ServerAlertUpdate();
                        alertUpdate.Owner = this;
                        alertUpdate.Response = Protocol.Read<ServerAlertResponse>(packet.Data);
                        // Alerts and license checks queue Apply only on Result 1 and drop other
                        // results silently.
                        if (alertUpdate.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(alertUpdate.Apply));
                        break;
                    }

                case ServerCommand.LicenseCheck:
                    {
                        LicenseCheckUpdate licenseCheck = new LicenseCheckUpdate();
                        licenseCheck.Owner = this;
                        licenseCheck.Response = Protocol.Read<LicenseCheckResponse>(packet.Data);
                        if (licenseCheck.Response.Result == 1)
                            DispatcherProvider.GetDispatcher().BeginInvoke(new Action(licenseCheck.Apply));
                        break;
                    }

                case ServerCommand.DirectoryPolicyChanged:
                    {
                        DirectoryPolicyUpdate policyUpdate = new DirectoryPolicyUpdate();
                        policyUpdate.Response = Protocol.Read<DirectoryPolicyResponse>(packet.Data);
                        // Nothing happens unless Result is 1 and ItemId is nonzero. The item is
                        // then found with the handler's Matches predicate instead of by id, and
                        // reloaded if present.
                        if (policyUpdate.Response.Result != 1 || policyUpdate.Response.ItemId == 0)
                            break;
                        DirectoryItem item = DirectoryViewModel[0].Find<DirectoryItem>(new Predicate<DirectoryItem>(policyUpdate.Matches));
                        if (item != null)
                            item.Reload();
                        break;
                    }

                case ServerCommand.PolicyChanged:
                    {
                        PolicyChangedResponse policyChanged = Protocol.Read<PolicyChangedResponse>(packet.Data);
                        // This uses the same gating as the directory policy case, but the item is
                        // found directly by ItemId.
                        if (policyChanged.Result != 1 || policyChanged.ItemId == 0)
                            break;
                        DirectoryItem item = DirectoryViewModel[0].Find<DirectoryItem>(policyChanged.ItemId);
                        if (item != null)
                            item.Reload();
                        break;
                    }

                case ServerCommand.SessionMessage:
                    {
                        SessionMessage sessionMessage = Protocol.Read<SessionMessage>(packet.Data);
                        // Only a MessageReceived status shows the sender and text, and other
                        // statuses are ignored.
                        if (sessionMessage.Status == LoginStatus.MessageReceived)
                            ShowSessionMessage(sessionMessage.Sender, sessionMessage.Text);
                        break;
                    }

                // Commands not listed do nothing in the switch but still reach the sender check
                // below.
                default:
                    break;
            }

            // A packet whose header SenderId matches no connected client is raised again, in a new
            // ServerMessageEventArgs, through UnknownSenderMessage. The null check skips this when
            // nobody has subscribed, and cases that leave with return never reach this point.
            if (ConnectedClients.FindById(packet.Header.SenderId) == null && UnknownSenderMessage != null)
            {
                UnknownSenderMessage.Invoke(this, new ServerMessageEventArgs() { Message = packet });
            }
        }
    }
}
