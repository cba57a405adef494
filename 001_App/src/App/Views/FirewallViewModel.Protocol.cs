/*
 * Handles each message arriving from the service connection by switching on its header operation
 * code. The payload in message.Data is deserialized into the reply or event type for that code,
 * and its Result or Status field decides what happens next: either a message is shown through
 * AppHost.Current.Info, or a small action object is queued whose Apply method later runs on the
 * dispatcher through BeginInvoke. Each action object is given this view model as owner and the
 * deserialized response before it is queued, and Apply works from those two fields. A few cases
 * change view-model, directory or device state directly inside the handler instead. After the
 * switch, a message whose sender accessServerClient does not return as a device is passed on to
 * accessServerChecker, but any case that exits with return instead of break skips that step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace App.Views {
    internal sealed partial class FirewallViewModel : INotifyPropertyChanged, IStateNotifier, IDeviceCollection {
        /// <summary>
        /// Entry point for every service message. The handler itself does not marshal to the UI
        /// thread. Work that must touch bound UI state is queued with BeginInvoke, which returns at
        /// once, so the queued Apply methods run after this method has returned. Login is the
        /// exception: it uses the synchronous Invoke.
        /// </summary>
        public void OnProtocolEvent(object sender, ServiceEventArgs eventData) {
            ServiceMessage message = eventData.Message;
            // The operation code in the header is the only thing that selects a branch. Operation
            // codes that are not listed fall to the empty default case and then reach only the
            // forwarding check at the end.
            ResultCode operation = message.Header.Operation;
            switch(operation) {
                // A server notice is shown only while its status is NoticePending. Any other
                // status is ignored.
                case ResultCode.NoticeEvent:
                    NoticeMessage notice = MessageHelper.Deserialize<NoticeMessage>(message.Data);
                    if(notice.Status == ServerStatus.NoticePending) {
                        DisplayPendingNotice(notice.Title, notice.Text);
                    }
                    break;
                // Rename reply. A Result of 0 is treated as failure: a message is shown and the
                // method returns, which also skips the forwarding at the end. Any other Result
                // queues the rename for the UI and updates the cached device entry.
                case ResultCode.DeviceSettingsReply:
                    DeviceRenamedAction deviceRenamed = new DeviceRenamedAction();
                    deviceRenamed.owner = this;
                    deviceRenamed.response = MessageHelper.Deserialize<DeviceSettings>(message.Data);
                    if(deviceRenamed.response.Result == 0) {
                        AppHost.Current.Info(StringTable.GetString(-1248966715));
                        return;
                    }
                    // Apply is queued, not run here, so the next lines update the device cache in
                    // accessServerClient without waiting for the UI update.
                    AppHost2.GetDispatcher().BeginInvoke(new Action(deviceRenamed.Apply));
                    // The device that accessServerClient keeps for this ID gets the new name
                    // directly. The null check covers an ID that the client no longer knows.
                    SendRequest renamedDevice = accessServerClient.GetDevice(deviceRenamed.response.DeviceID);
                    if(renamedDevice != null) {
                        renamedDevice.DeviceName = deviceRenamed.response.DeviceName;
                    }
                    break;
                // Add-user reply. A positive UserID alone counts as success, whatever Status says.
                // Status is looked at only when UserID is 0 or negative.
                case ResultCode.AddUserReply:
                    UserAddedAction userAdded = new UserAddedAction();
                    userAdded.owner = this;
                    userAdded.response = MessageHelper.Deserialize<AddUserResponse>(message.Data);
                    if(userAdded.response.UserID > 0) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(userAdded.Apply));
                        break;
                    }
                    // Each failure status maps to its own localized text. InvitationSent is shown
                    // with the default icon, while the other statuses are shown with the Hand
                    // icon.
                    switch(userAdded.response.Status) {
                        case AddUserStatus.AccessDenied:
                            AppHost.Current.Info(StringTable.GetString(-1248955247), MessageBoxImage.Hand);
                            break;
                        case AddUserStatus.InvitationSent:
                            AppHost.Current.Info(StringTable.GetString(-1248955347));
                            break;
                        case AddUserStatus.NameAlreadyExists:
                            AppHost.Current.Info(StringTable.GetString(-1248953379), MessageBoxImage.Hand);
                            break;
                        case AddUserStatus.EmailAlreadyExists:
                            AppHost.Current.Info(StringTable.GetString(-1248953434), MessageBoxImage.Hand);
                            break;
                        case AddUserStatus.InvalidName:
                            AppHost.Current.Info(StringTable.GetString(-1248953539), MessageBoxImage.Hand);
                            break;
                        case AddUserStatus.InvalidEmail:
                            AppHost.Current.Info(StringTable.GetString(-1248953630), MessageBoxImage.Hand);
                            break;
                        case AddUserStatus.InvalidPassword:
                            AppHost.Current.Info(StringTable.GetString(-1248953685), MessageBoxImage.Hand);
                            break;
                        case AddUserStatus.GroupNotFound:
                            AppHost.Current.Info(StringTable.GetString(-1248953749), MessageBoxImage.Hand);
                            break;
                        // The license-limit text has the product web resource appended to it, so
                        // the message ends with that string.
                        case AddUserStatus.LicenseLimitExceeded:
                            AppHost.Current.Info(StringTable.GetString(-1248953808) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                            break;
                        case AddUserStatus.InvalidPhone:
                            AppHost.Current.Info(StringTable.GetString(-1248954021), MessageBoxImage.Hand);
                            break;
                        case AddUserStatus.InvalidExpiration:
                            AppHost.Current.Info(StringTable.GetString(-1248954077), MessageBoxImage.Hand);
                            break;
                        case AddUserStatus.NotAllowed:
                            AppHost.Current.Info(StringTable.GetString(-1248954181), MessageBoxImage.Hand);
                            break;
                        // Any status not listed above, including ones added to the enum later,
                        // shows one generic failure text.
                        default:
                            AppHost.Current.Info(StringTable.GetString(-1248954260), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                // License reply for the device filter. Only a Result of 1 applies the filter.
                // Every other value falls through to the lambda below.
                case ResultCode.DeviceLicenseReply:
                    DeviceFilter deviceFilter = new DeviceFilter();
                    deviceFilter.owner = this;
                    deviceFilter.deviceSelector = MessageHelper.Deserialize<DeviceLicenseResponse>(message.Data);
                    if(deviceFilter.deviceSelector.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(deviceFilter.ApplyLicenseFilter));
                        break;
                    }
                    // The directory emptiness check runs inside the queued lambda, so it uses the
                    // Count at the moment the dispatcher executes it, not the Count when the reply
                    // arrived. With an empty directory nothing is shown.
                    AppHost2.GetDispatcher().BeginInvoke(new Action(() => {
                        if(DirectoryViewModel.Count == 0) {
                            return;
                        }
                        // Two localized fragments are joined into one message body before it is
                        // shown.
                        string licenseText = StringTable.GetString(-1248971313);
                        licenseText += StringTable.GetString(-1248971420);
                        AppHost.Current.Info(licenseText);
                    }));
                    break;
                // Three outcomes: a Result of 0 shows a failure message, 1 queues Apply, and any
                // other value is dropped silently.
                case ResultCode.NodeLocationReply:
                    NodeLocationAction nodeLocation = new NodeLocationAction();
                    nodeLocation.owner = this;
                    nodeLocation.response = MessageHelper.Deserialize<NodeLocation>(message.Data);
                    if(nodeLocation.response.Result == 0) {
                        AppHost.Current.Info(StringTable.GetString(-1248967432));
                        break;
                    }
                    if(nodeLocation.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(nodeLocation.Apply));
                    }
                    break;
                // The group-add reply is decided entirely by Status. Only Ok queues the UI update,
                // and every other status only shows a message.
                case ResultCode.AddGroupReply:
                    GroupAddedAction groupAdded = new GroupAddedAction();
                    groupAdded.owner = this;
                    groupAdded.response = MessageHelper.Deserialize<AddGroupResponse>(message.Data);
                    switch(groupAdded.response.Status) {
                        case AddGroupStatus.Ok:
                            AppHost2.GetDispatcher().BeginInvoke(new Action(groupAdded.Apply));
                            break;
                        case AddGroupStatus.InvalidName:
                            // For an invalid name, the text from ErrorText.Get() is appended to
                            // the localized prefix, so the user sees what that call reports along
                            // with the generic text.
                            AppHost.Current.Info(StringTable.GetString(-1248966819) + ErrorText.Get(), MessageBoxImage.Hand);
                            break;
                        case AddGroupStatus.AccessDenied:
                            AppHost.Current.Info(StringTable.GetString(-1248966862), MessageBoxImage.Hand);
                            break;
                        case AddGroupStatus.AlreadyExists:
                            AppHost.Current.Info(StringTable.GetString(-1248966917), MessageBoxImage.Hand);
                            break;
                        case AddGroupStatus.ParentNotFound:
                            AppHost.Current.Info(StringTable.GetString(-1248966971), MessageBoxImage.Hand);
                            break;
                        case AddGroupStatus.LicenseLimitExceeded:
                            AppHost.Current.Info(StringTable.GetString(-1248967100), MessageBoxImage.Hand);
                            break;
                        default:
                            AppHost.Current.Info(StringTable.GetString(-1248967167), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                // Move reply. 0 and -1 each have their own message. Every other value, for example
                // 1 or 2, is treated as success and queues Apply.
                case ResultCode.MoveNodeReply:
                    NodeMovedAction nodeMoved = new NodeMovedAction();
                    nodeMoved.owner = this;
                    nodeMoved.response = MessageHelper.Deserialize<MoveNodeResponse>(message.Data);
                    if(nodeMoved.response.Result == 0) {
                        AppHost.Current.Info(StringTable.GetString(-1248967491));
                        break;
                    }
                    if(nodeMoved.response.Result == -1) {
                        AppHost.Current.Info(StringTable.GetString(-1248967541));
                        break;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(nodeMoved.Apply));
                    break;
                // Bulk user delete. Result 0 means the delete did not go through, and the method
                // returns after the message, which skips the forwarding step. A non-zero Result
                // queues the removal in the UI.
                case ResultCode.DeleteUsersReply:
                    UsersRemovedAction usersRemoved = new UsersRemovedAction();
                    usersRemoved.owner = this;
                    usersRemoved.response = MessageHelper.Deserialize<NodeIdSet>(message.Data);
                    if(usersRemoved.response.Result == 0) {
                        // When some items failed, the format string receives ProcessedCount and
                        // TotalCount as its two arguments. For example, 3 processed out of 5
                        // become "3" and "5". With FailedCount 0 a fixed text is shown instead.
                        if(usersRemoved.response.FailedCount != 0) {
                            string usersText = string.Format(StringTable.GetString(-1248966006), usersRemoved.response.ProcessedCount.ToString(), usersRemoved.response.TotalCount.ToString());
                            AppHost.Current.Info(usersText);
                            return;
                        }
                        AppHost.Current.Info(StringTable.GetString(-1248966103));
                        return;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(usersRemoved.Apply));
                    break;
                // Membership-change event. It is ignored unless Result is 1 and a non-zero GroupID
                // is given. GroupMatch receives only the response and no owner, because its
                // predicate needs nothing else.
                case ResultCode.GroupMembersChangedEvent:
                    GroupMatch groupMatch = new GroupMatch();
                    groupMatch.response = MessageHelper.Deserialize<GroupMembersResponse>(message.Data);
                    if(groupMatch.response.Result != 1 || groupMatch.response.GroupID == 0) {
                        break;
                    }
                    // The tree search starts at the first root of DirectoryViewModel and uses
                    // GroupMatch.Matches as the predicate. A group that is not found is skipped. A
                    // found group is asked to reload through Refresh.
                    GroupItem matchedGroup = DirectoryViewModel[0].Find<GroupItem>(new Predicate<GroupItem>(groupMatch.Matches));
                    if(matchedGroup != null) {
                        matchedGroup.Refresh();
                    }
                    break;
                // Firewall policy reply for a folder. Result 1 updates the folder in place, 2
                // shows a warning, and any other value is ignored.
                case ResultCode.FirewallPolicyReply:
                    FirewallPolicyResponse policy = MessageHelper.Deserialize<FirewallPolicyResponse>(message.Data);
                    if(policy.Result == 1) {
                        DirectoryItem folder = DirectoryViewModel[0].Find<DirectoryItem>(policy.FolderID);
                        // A folder that is no longer in the tree ends the whole method with
                        // return, so this message is not forwarded at the end.
                        if(folder == null) {
                            return;
                        }
                        // Each property is copied only when the reply says it changed. A blank or
                        // whitespace-only name is never written over the existing folder name.
                        if(!string.IsNullOrWhiteSpace(policy.Name)) {
                            folder.Name = policy.Name;
                        }
                        if(policy.DontInheritChanged) {
                            folder.DontInheritFirewallPolicies = policy.DontInheritFirewallPolicies;
                        }
                        if(policy.DefaultActionChanged) {
                            folder.DefaultFirewallAction = policy.DefaultFirewallAction;
                        }
                        break;
                    }
                    if(policy.Result == 2) {
                        AppHost.Current.Info(StringTable.GetString(-1248965924), MessageBoxImage.Exclamation);
                    }
                    break;
                // A saved rule is applied only when Result is 1. Other results produce no message
                // at all.
                case ResultCode.SaveRuleReply:
                    RuleSavedAction ruleSaved = new RuleSavedAction();
                    ruleSaved.owner = this;
                    ruleSaved.response = MessageHelper.Deserialize<RuleSaveResponse>(message.Data);
                    if(ruleSaved.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(ruleSaved.Apply));
                    }
                    break;
                // Reorder reply. Unlike most cases here, any non-zero Result counts as success.
                case ResultCode.RuleOrderReply:
                    RuleOrderAction ruleOrder = new RuleOrderAction();
                    ruleOrder.owner = this;
                    ruleOrder.response = MessageHelper.Deserialize<RuleOrderResponse>(message.Data);
                    if(ruleOrder.response.Result != 0) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(ruleOrder.Apply));
                    }
                    break;
                // Bulk group delete follows the same scheme as users: Result 0 shows a
                // partial-failure or a general message and returns, and a non-zero Result queues
                // Apply.
                case ResultCode.DeleteGroupsReply:
                    GroupsRemovedAction groupsRemoved = new GroupsRemovedAction();
                    groupsRemoved.owner = this;
                    groupsRemoved.response = MessageHelper.Deserialize<GroupIdSet>(message.Data);
                    if(groupsRemoved.response.Result == 0) {
                        if(groupsRemoved.response.FailedCount != 0) {
                            string groupsText = string.Format(StringTable.GetString(-1248966131), groupsRemoved.response.ProcessedCount.ToString(), groupsRemoved.response.TotalCount.ToString());
                            AppHost.Current.Info(groupsText);
                            return;
                        }
                        AppHost.Current.Info(StringTable.GetString(-1248966237));
                        return;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(groupsRemoved.Apply));
                    break;
                // Import fails only on Result 0. Every other value queues Apply.
                case ResultCode.ImportReply:
                    ImportAction import = new ImportAction();
                    import.owner = this;
                    import.response = MessageHelper.Deserialize<ImportResponse>(message.Data);
                    if(import.response.Result == 0) {
                        AppHost.Current.Info(StringTable.GetString(-1248965646));
                        break;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(import.Apply));
                    break;
                // Group change event. It is ignored unless Result is 1 and GroupID is non-zero.
                // Otherwise the group is looked up by ID in the first directory root and refreshed
                // if it is present.
                case ResultCode.GroupChangedEvent:
                    GroupUpdateResponse groupUpdate = MessageHelper.Deserialize<GroupUpdateResponse>(message.Data);
                    if(groupUpdate.Result != 1 || groupUpdate.GroupID == 0) {
                        break;
                    }
                    GroupItem updatedGroup = DirectoryViewModel[0].Find<GroupItem>(groupUpdate.GroupID);
                    if(updatedGroup != null) {
                        updatedGroup.Refresh();
                    }
                    break;
                // Group rename. Result 1 writes the new name straight onto the tree item, 2 shows
                // a warning, and other values are ignored.
                case ResultCode.RenameGroupReply:
                    RenameGroupResponse renameGroup = MessageHelper.Deserialize<RenameGroupResponse>(message.Data);
                    if(renameGroup.Result == 1) {
                        GroupItem renamedGroup = DirectoryViewModel[0].Find<GroupItem>(renameGroup.GroupID);
                        if(renamedGroup != null) {
                            renamedGroup.Name = renameGroup.Name;
                        }
                        break;
                    }
                    if(renameGroup.Result == 2) {
                        AppHost.Current.Info(StringTable.GetString(-1248952362), MessageBoxImage.Exclamation);
                    }
                    break;
                // Connection settings are applied only when Result is 1. Any other result is
                // dropped without a message.
                case ResultCode.ConnectionSettingsReply:
                    ConnectionSettingsAction connectionSettings = new ConnectionSettingsAction();
                    connectionSettings.owner = this;
                    connectionSettings.response = MessageHelper.Deserialize<ConnectionSettings>(message.Data);
                    if(connectionSettings.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(connectionSettings.Apply));
                    }
                    break;
                // Bulk device delete follows the same shape as the user, group, rule and alert
                // deletes: Result 0 reports and returns, and a non-zero Result applies.
                case ResultCode.DeleteDevicesReply:
                    DevicesRemovedAction devicesRemoved = new DevicesRemovedAction();
                    devicesRemoved.owner = this;
                    devicesRemoved.response = MessageHelper.Deserialize<NodeIds>(message.Data);
                    if(devicesRemoved.response.Result == 0) {
                        if(devicesRemoved.response.FailedCount != 0) {
                            string devicesText = string.Format(StringTable.GetString(-1248966266), devicesRemoved.response.ProcessedCount.ToString(), devicesRemoved.response.TotalCount.ToString());
                            AppHost.Current.Info(devicesText);
                            return;
                        }
                        AppHost.Current.Info(StringTable.GetString(-1248966374));
                        return;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(devicesRemoved.Apply));
                    break;
                // Here the deserialized object is stored in licenseInfo rather than response.
                // Result 0 shows a message and returns, skipping the forwarding step.
                case ResultCode.DeviceLicenseInfoReply:
                    DeviceLicenseHolder licenseHolder = new DeviceLicenseHolder();
                    licenseHolder.owner = this;
                    licenseHolder.licenseInfo = MessageHelper.Deserialize<DeviceLicenseInfo>(message.Data);
                    if(licenseHolder.licenseInfo.Result == 0) {
                        AppHost.Current.Info(StringTable.GetString(-1248967642));
                        return;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(licenseHolder.Apply));
                    break;
                // Device registration. Registered marks the device as own and reports it, Rejected
                // shows an error, and any other status either offers a private-server connection
                // prompt or shows a generic error.
                case ResultCode.RegisterDeviceReply:
                    DeviceRegisteredAction deviceRegistered = new DeviceRegisteredAction();
                    deviceRegistered.owner = this;
                    deviceRegistered.response = MessageHelper.Deserialize<DeviceRegistrationResponse>(message.Data);
                    if(deviceRegistered.response.Status == RegistrationStatus.Registered) {
                        // The cached device is flagged as own before the message is built. If the
                        // client has no entry for this ID, the flag is not set and the wording
                        // without a device name is used.
                        SendRequest registeredDevice = accessServerClient.GetDevice(deviceRegistered.response.DeviceID);
                        if(registeredDevice != null) {
                            registeredDevice.IsOwn = true;
                        }
                        // The device name is placed between two localized fragments, and the
                        // manager's domain comes after it. When the name is missing or empty, a
                        // shorter message carries only the domain.
                        if(registeredDevice == null || string.IsNullOrEmpty(registeredDevice.DeviceName)) {
                            AppHost.Current.Info(StringTable.GetString(-1248964895) + AppHost.Manager.Domain + StringTable.GetString(-1248964933));
                        } else {
                            AppHost.Current.Info(StringTable.GetString(-1248964949) + registeredDevice.DeviceName + StringTable.GetString(-1248964968) + AppHost.Manager.Domain + StringTable.GetString(-1248964997));
                        }
                        AppHost2.GetDispatcher().BeginInvoke(new Action(deviceRegistered.Apply));
                        break;
                    }
                    // A rejection message is built from two localized pieces and shown with the
                    // Hand icon. The case ends with break, so the message still reaches the
                    // forwarding check.
                    if(deviceRegistered.response.Status == RegistrationStatus.Rejected) {
                        string rejectedText = StringTable.GetString(-1248965004);
                        rejectedText += StringTable.GetString(-1248965068);
                        AppHost.Current.Info(rejectedText, MessageBoxImage.Hand);
                        break;
                    }
                    // For a private server, the two prompt texts come from the settings store
                    // under two keys, with the localized ConnectServer1 and ConnectServer2
                    // resources as fallbacks. The server address and port from the reply are
                    // passed to the prompt.
                    if(IsServerPrivate) {
                        string firstServerText = SettingsStore.GetInstance().GetValue(StringTable.GetString(-1248942226), LocalizationResources.AppResources.ConnectServer1);
                        string secondServerText = SettingsStore.GetInstance().GetValue(StringTable.GetString(-1248942254), LocalizationResources.AppResources.ConnectServer2);
                        ShowConnectServerPrompt(deviceRegistered.response.ServerAddress, deviceRegistered.response.ServerPort, firstServerText, secondServerText);
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248965189), MessageBoxImage.Hand);
                    break;
                // Login reply. The current session is signed out first. Invoke is synchronous, so
                // sign-out has finished on the dispatcher before the account fields below are set
                // or an error is recorded.
                case ResultCode.LoginReply:
                    LoginResponse login = MessageHelper.Deserialize<LoginResponse>(message.Data);
                    AppHost2.GetDispatcher().Invoke(new Action(OnSignOutCommand));
                    // On successful authentication, Domain, UserName and AccountID are set before
                    // OnDeviceCommand runs, again synchronously, and the domain properties are
                    // loaded last. The successful path breaks before the disconnect below.
                    if(login.Status == ServerStatus.Authenticated) {
                        Domain = login.Domain;
                        UserName = login.UserName;
                        AccountID = login.AccountID;
                        AppHost2.GetDispatcher().Invoke(new Action(OnDeviceCommand));
                        CurrentDomainProperties.Load();
                        break;
                    }
                    // Failed logins report in two ways. Some statuses open a message box, while
                    // InvalidCredentials, AccountLocked and any unlisted status only set
                    // LastServerError for the view to display.
                    if(login.Status == ServerStatus.PasswordExpired) {
                        AppHost.Current.Info(StringTable.GetString(-1248963882));
                    } else if(login.Status == ServerStatus.InvalidCredentials) {
                        LastServerError = StringTable.GetString(-1248963929);
                    } else if(login.Status == ServerStatus.AccountLocked) {
                        LastServerError = StringTable.GetString(-1248963957);
                    } else if(login.Status == ServerStatus.InvalidPassword) {
                        AppHost.Current.Info(ErrorText.Get(), MessageBoxImage.Hand);
                    } else if(login.Status == ServerStatus.LicenseExpired) {
                        AppHost.Current.Info(StringTable.GetString(-1248963981), MessageBoxImage.Hand);
                    } else if(login.Status == ServerStatus.DomainDisabled) {
                        AppHost.Current.Info(StringTable.GetString(-1248964009), MessageBoxImage.Hand);
                    } else if(login.Status == ServerStatus.TwoFactorRequired) {
                        AppHost.Current.Info(StringTable.GetString(-1248964048), MessageBoxImage.Hand);
                    } else {
                        LastServerError = StringTable.GetString(-1248964080);
                    }
                    // Every failed login status reaches this point, so the connection is closed
                    // after the error has been reported.
                    ServerProtocol.Disconnect(false);
                    break;
                // Domain creation or edit. Result 1 while IsCreatingDomain shows a multi-line
                // confirmation, completes the shared DomainCreatedAction and disconnects. Result 1
                // otherwise adopts DomainEdit as the current domain.
                case ResultCode.AddDomainReply:
                    DomainOperationResponse addDomain = MessageHelper.Deserialize<DomainOperationResponse>(message.Data);
                    if(addDomain.Result == 1) {
                        if(IsCreatingDomain) {
                            // The first line is passed to the StringBuilder constructor, and
                            // AppendLine adds each of the two following lines after a line break.
                            StringBuilder createdText = new StringBuilder(StringTable.GetString(-1248952410));
                            createdText.AppendLine();
                            createdText.AppendLine(StringTable.GetString(-1248952450));
                            createdText.AppendLine(StringTable.GetString(-1248952522));
                            AppHost.Current.Info(createdText.ToString());
                            AppHost2.GetDispatcher().BeginInvoke(new Action(DomainCreatedAction.Instance.Complete));
                            ServerProtocol.Disconnect(false);
                            break;
                        }
                        Domain = DomainEdit;
                        AppHost.Current.Info(StringTable.GetString(-1248952610));
                        break;
                    }
                    // Results 2 and 3 each have their own message. Any other value, including 0
                    // and negative numbers, gets the generic failure text.
                    if(addDomain.Result == 2) {
                        AppHost.Current.Info(StringTable.GetString(-1248952653));
                        break;
                    }
                    if(addDomain.Result == 3) {
                        AppHost.Current.Info(StringTable.GetString(-1248952682));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248952723));
                    break;
                // The server-provided text is shown as is. Severity 1 selects the exclamation
                // icon, and any other severity uses the asterisk icon.
                case ResultCode.NotificationReply:
                    NotificationResponse notification = MessageHelper.Deserialize<NotificationResponse>(message.Data);
                    AppHost.Current.Info(notification.Text, notification.Severity == 1 ? MessageBoxImage.Exclamation : MessageBoxImage.Asterisk);
                    break;
                // On a successful restore, the domain settings are reopened after the message so
                // the restored values are shown.
                case ResultCode.RestoreDomainReply:
                    if(MessageHelper.Deserialize<DomainRestoreResponse>(message.Data).Result == 1) {
                        AppHost.Current.Info(StringTable.GetString(-1248954299), MessageBoxImage.Asterisk);
                        ShowDomainSettings();
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248954348), MessageBoxImage.Exclamation);
                    break;
                // The RulesEvent through ServicesEvent push events carry no result check. Each
                // payload is always queued for its action's Apply. They deserialize through
                // AppServices instead of MessageHelper.
                case ResultCode.RulesEvent:
                    RulesAction rules = new RulesAction();
                    rules.owner = this;
                    rules.response = AppServices.Deserialize<RuleInfo>(message.Data);
                    AppHost2.GetDispatcher().BeginInvoke(new Action(rules.Apply));
                    break;
                case ResultCode.ZonesEvent:
                    ZonesAction zones = new ZonesAction();
                    zones.owner = this;
                    zones.response = AppServices.Deserialize<ZoneInfo>(message.Data);
                    AppHost2.GetDispatcher().BeginInvoke(new Action(zones.Apply));
                    break;
                case ResultCode.UserEvent:
                    UserRecordAction userRecord = new UserRecordAction();
                    userRecord.owner = this;
                    userRecord.response = AppServices.Deserialize<UserRecord>(message.Data);
                    AppHost2.GetDispatcher().BeginInvoke(new Action(userRecord.Apply));
                    break;
                case ResultCode.GroupEvent:
                    GroupReferenceAction groupReference = new GroupReferenceAction();
                    groupReference.owner = this;
                    groupReference.response = AppServices.Deserialize<GroupReference>(message.Data);
                    AppHost2.GetDispatcher().BeginInvoke(new Action(groupReference.Apply));
                    break;
                case ResultCode.ApplicationsEvent:
                    ApplicationsAction applications = new ApplicationsAction();
                    applications.owner = this;
                    applications.response = AppServices.Deserialize<ApplicationInfo>(message.Data);
                    AppHost2.GetDispatcher().BeginInvoke(new Action(applications.Apply));
                    break;
                case ResultCode.ServicesEvent:
                    ServicesAction services = new ServicesAction();
                    services.owner = this;
                    services.response = AppServices.Deserialize<ServiceInfo>(message.Data);
                    AppHost2.GetDispatcher().BeginInvoke(new Action(services.Apply));
                    break;
                // Bulk rule delete follows the same Result-0 report-and-return scheme as the other
                // bulk deletes.
                case ResultCode.DeleteRulesReply:
                    RulesRemovedAction rulesRemoved = new RulesRemovedAction();
                    rulesRemoved.owner = this;
                    rulesRemoved.response = AppServices.Deserialize<RuleIdSet>(message.Data);
                    if(rulesRemoved.response.Result == 0) {
                        if(rulesRemoved.response.FailedCount != 0) {
                            string rulesText = string.Format(StringTable.GetString(-1248966404), rulesRemoved.response.ProcessedCount.ToString(), rulesRemoved.response.TotalCount.ToString());
                            AppHost.Current.Info(rulesText);
                            return;
                        }
                        AppHost.Current.Info(StringTable.GetString(-1248966562));
                        return;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(rulesRemoved.Apply));
                    break;
                // The list replies below share one pattern: Result 1 queues Apply. Where a message
                // follows, any other result shows it. Where none follows, the failure is silent.
                case ResultCode.RuleListReply:
                    RuleListAction ruleList = new RuleListAction();
                    ruleList.owner = this;
                    ruleList.response = AppServices.Deserialize<RuleListResponse>(message.Data);
                    if(ruleList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(ruleList.Apply));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248967198));
                    break;
                case ResultCode.ZoneListReply:
                    ZoneListAction zoneList = new ZoneListAction();
                    zoneList.owner = this;
                    zoneList.response = AppServices.Deserialize<ZoneListResponse>(message.Data);
                    if(zoneList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(zoneList.Apply));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248965681));
                    break;
                case ResultCode.ApplicationListReply:
                    ApplicationListAction applicationList = new ApplicationListAction();
                    applicationList.owner = this;
                    applicationList.response = AppServices.Deserialize<ApplicationListResponse>(message.Data);
                    if(applicationList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(applicationList.Apply));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248968635), MessageBoxImage.Exclamation);
                    break;
                case ResultCode.ContextReply:
                    ContextAction context = new ContextAction();
                    context.owner = this;
                    context.response = AppServices.Deserialize<Context>(message.Data);
                    if(context.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(context.Apply));
                    }
                    break;
                case ResultCode.ServiceListReply:
                    ServiceListAction serviceList = new ServiceListAction();
                    serviceList.owner = this;
                    serviceList.response = AppServices.Deserialize<ServiceListResponse>(message.Data);
                    if(serviceList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(serviceList.Apply));
                    }
                    break;
                case ResultCode.ConfigSourceReply:
                    ConfigSourceAction configSource = new ConfigSourceAction();
                    configSource.owner = this;
                    configSource.response = AppServices.Deserialize<ConfigSource>(message.Data);
                    if(configSource.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(configSource.Apply));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248965740));
                    break;
                case ResultCode.PortListReply:
                    PortListAction portList = new PortListAction();
                    portList.owner = this;
                    portList.response = AppServices.Deserialize<PortListResponse>(message.Data);
                    if(portList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(portList.Apply));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248968700), MessageBoxImage.Exclamation);
                    break;
                case ResultCode.AddressListReply:
                    AddressListAction addressList = new AddressListAction();
                    addressList.owner = this;
                    addressList.response = AppServices.Deserialize<AddressListResponse>(message.Data);
                    if(addressList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(addressList.Apply));
                    }
                    break;
                case ResultCode.ScheduleListReply:
                    ScheduleListAction scheduleList = new ScheduleListAction();
                    scheduleList.owner = this;
                    scheduleList.response = AppServices.Deserialize<ScheduleListResponse>(message.Data);
                    if(scheduleList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(scheduleList.Apply));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248967279));
                    break;
                case ResultCode.ProfileListReply:
                    ProfileListAction profileList = new ProfileListAction();
                    profileList.owner = this;
                    profileList.response = AppServices.Deserialize<ProfileListResponse>(message.Data);
                    if(profileList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(profileList.Apply));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248965805));
                    break;
                case ResultCode.InterfaceListReply:
                    InterfaceListAction interfaceList = new InterfaceListAction();
                    interfaceList.owner = this;
                    interfaceList.response = AppServices.Deserialize<InterfaceListResponse>(message.Data);
                    if(interfaceList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(interfaceList.Apply));
                    }
                    break;
                case ResultCode.MachineInfoReply:
                    MachineInfoAction machineInfo = new MachineInfoAction();
                    machineInfo.owner = this;
                    machineInfo.response = AppServices.Deserialize<MachineInfo>(message.Data);
                    if(machineInfo.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(machineInfo.Apply));
                    }
                    break;
                // The membership reply always queues Apply. On Result 0 the group and user lists
                // are replaced with new empty lists first, so Apply sees no members instead of
                // whatever the failed reply carried.
                case ResultCode.MembershipReply:
                    MembershipAction membership = new MembershipAction();
                    membership.owner = this;
                    membership.response = AppServices.Deserialize<MembershipResponse>(message.Data);
                    if(membership.response.Result == 0) {
                        membership.response.Groups = new List<GroupReference>();
                        membership.response.Users = new List<UserRecord>();
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(membership.Apply));
                    break;
                case ResultCode.StatusSourceReply:
                    StatusSourceAction statusSource = new StatusSourceAction();
                    statusSource.owner = this;
                    statusSource.response = AppServices.Deserialize<StatusSource>(message.Data);
                    if(statusSource.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(statusSource.Apply));
                    }
                    break;
                case ResultCode.AlertListReply:
                    AlertListAction alertList = new AlertListAction();
                    alertList.owner = this;
                    alertList.response = AppServices.Deserialize<AlertListResponse>(message.Data);
                    if(alertList.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(alertList.Apply));
                    }
                    break;
                case ResultCode.DeleteAlertsReply:
                    AlertsRemovedAction alertsRemoved = new AlertsRemovedAction();
                    alertsRemoved.owner = this;
                    alertsRemoved.response = AppServices.Deserialize<AlertIdSet>(message.Data);
                    if(alertsRemoved.response.Result == 0) {
                        if(alertsRemoved.response.FailedCount != 0) {
                            string alertsText = string.Format(StringTable.GetString(-1248966608), alertsRemoved.response.ProcessedCount.ToString(), alertsRemoved.response.TotalCount.ToString());
                            AppHost.Current.Info(alertsText);
                            return;
                        }
                        AppHost.Current.Info(StringTable.GetString(-1248964660));
                        return;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(alertsRemoved.Apply));
                    break;
                case ResultCode.AccessRulesEvent:
                    AccessRulesAction accessRules = new AccessRulesAction();
                    accessRules.owner = this;
                    accessRules.response = AppServices.Deserialize<AccessRuleList>(message.Data);
                    AppHost2.GetDispatcher().BeginInvoke(new Action(accessRules.Apply));
                    break;
                // Server status updates are not handled here. They are passed to
                // QueueRemoteUpdate, which decides how and when they are processed.
                case ResultCode.ServerStatusEvent:
                    ServerStatusResponse serverStatus = AppServices.Deserialize<ServerStatusResponse>(message.Data);
                    QueueRemoteUpdate(serverStatus);
                    break;
                // Service registry snapshots are passed to QueueStateUpdate rather than applied
                // directly.
                case ResultCode.ServiceRegistryEvent:
                    ServiceRegistry serviceRegistry = AppServices.Deserialize<ServiceRegistry>(message.Data);
                    QueueStateUpdate(serviceRegistry);
                    break;
                // The refresh event carries no payload and only signals refreshEvent, so whatever
                // waits on that signal can continue.
                case ResultCode.RefreshEvent:
                    refreshEvent.Set();
                    break;
                // Device status is applied through UpdateDeviceStatus with just the device ID and
                // status, without a dispatcher hop in this method.
                case ResultCode.DeviceStatusEvent:
                    DeviceStatusResponse deviceStatus = AppServices.Deserialize<DeviceStatusResponse>(message.Data);
                    UpdateDeviceStatus(deviceStatus.DeviceID, deviceStatus.Status);
                    break;
                // Activation reply: Result 1 shows the success text, and any other value shows the
                // failure text.
                case ResultCode.DomainActivationReply:
                    if(AppServices.Deserialize<DomainOperationResponse>(message.Data).Result == 1) {
                        AppHost.Current.Info(StringTable.GetString(-1248952766));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248952802));
                    break;
                // Seven domain settings are copied one by one into CurrentDomainProperties.
                // Settings in the reply that are not listed here are not applied.
                case ResultCode.UpdateDomainSettingsEvent:
                    DomainSettingsResponse domainSettings = AppServices.Deserialize<DomainSettingsResponse>(message.Data);
                    CurrentDomainProperties.ConnectionCommentEnabled = domainSettings.ConnectionCommentEnabled;
                    CurrentDomainProperties.ConnectionLogEnabled = domainSettings.ConnectionLogEnabled;
                    CurrentDomainProperties.StrongPasswordPolicyEnabled = domainSettings.StrongPasswordPolicyEnabled;
                    CurrentDomainProperties.MustChangePasswordNextLogin = domainSettings.MustChangePasswordNextLogin;
                    CurrentDomainProperties.AssistanceRequestNotificationEmail = domainSettings.AssistanceRequestNotificationEmail;
                    CurrentDomainProperties.RequireInfoForAssistanceRequest = domainSettings.RequireInfoForAssistanceRequest;
                    CurrentDomainProperties.AccountingNotificationEmail = domainSettings.AccountingNotificationEmail;
                    break;
                case ResultCode.DeviceRegistryEvent:
                    DeviceRegistryAction deviceRegistry = new DeviceRegistryAction();
                    deviceRegistry.owner = this;
                    deviceRegistry.response = AppServices.Deserialize<DeviceRegistry>(message.Data);
                    AppHost2.GetDispatcher().BeginInvoke(new Action(deviceRegistry.Apply));
                    break;
                // Server log entries go to QueueDeviceUpdate, the same kind of queued path used
                // for status and registry updates.
                case ResultCode.ServerLogEvent:
                    ServerLogResponse serverLog = AppServices.Deserialize<ServerLogResponse>(message.Data);
                    QueueDeviceUpdate(serverLog);
                    break;
                case ResultCode.NetworkEvent:
                    NetworkAction network = new NetworkAction();
                    network.owner = this;
                    network.response = AppServices.Deserialize<NetworkInfo>(message.Data);
                    AppHost2.GetDispatcher().BeginInvoke(new Action(network.Apply));
                    break;
                // Server settings are passed to ShowErrorFlags, which handles them. Nothing else
                // happens for this code.
                case ResultCode.ServerSettingsEvent:
                    ServerSettingsResponse serverSettings = AppServices.Deserialize<ServerSettingsResponse>(message.Data);
                    ShowErrorFlags(serverSettings);
                    break;
                // State 0 selects the first message. Every non-zero state selects the second.
                case ResultCode.TestConnectionReply:
                    if(AppServices.Deserialize<ConnectionTestResponse>(message.Data).State == 0) {
                        AppHost.Current.Info(StringTable.GetString(-1248964101));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248964136));
                    break;
                // Domain info event. The address, license and expiry fields are copied into
                // CurrentDomainProperties, and only then is the remaining license date
                // recalculated from the license type. Finally the domain-properties license event
                // is raised through UiDispatcher.
                case ResultCode.AddDomainEvent:
                    DomainInfoResponse domainInfo = AppServices.Deserialize<DomainInfoResponse>(message.Data);
                    Domain = domainInfo.Domain;
                    CurrentDomainProperties.City = domainInfo.City;
                    CurrentDomainProperties.CompanyName = domainInfo.CompanyName;
                    CurrentDomainProperties.Address = domainInfo.Address;
                    CurrentDomainProperties.Country = domainInfo.Country;
                    CurrentDomainProperties.State = domainInfo.State;
                    CurrentDomainProperties.Zip = domainInfo.Zip;
                    CurrentDomainProperties.UbiquityLicenseStatus = domainInfo.UbiquityLicenseStatus;
                    CurrentDomainProperties.DomainExpirationTime = domainInfo.ExpirationTime;
                    CurrentDomainProperties.UpdateUbiquityLicenseRemainingDate(domainInfo.UbiquityLicenseType);
                    UiDispatcher.Invoke(Event.UpdateDomainPropertiesLicensesEvent, null);
                    break;
                // Settings save: Result 1 queues Apply, and anything else shows a failure message.
                case ResultCode.SaveSettingsReply:
                    SettingsSavedAction settingsSaved = new SettingsSavedAction();
                    settingsSaved.owner = this;
                    settingsSaved.response = AppServices.Deserialize<SettingsResponse>(message.Data);
                    if(settingsSaved.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(settingsSaved.Apply));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248967346));
                    break;
                // Policy apply fails only on Result 0, which shows a message and returns, skipping
                // the forwarding at the end.
                case ResultCode.ApplyPolicyReply:
                    PolicyAppliedAction policyApplied = new PolicyAppliedAction();
                    policyApplied.owner = this;
                    policyApplied.response = AppServices.Deserialize<PolicyApplyResponse>(message.Data);
                    if(policyApplied.response.Result == 0) {
                        AppHost.Current.Info(StringTable.GetString(-1248966764));
                        return;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(policyApplied.Apply));
                    break;
                // Export: Result 1 queues Apply, and any other value shows a failure message.
                case ResultCode.ExportReply:
                    ExportAction export = new ExportAction();
                    export.owner = this;
                    export.response = AppServices.Deserialize<ExportResponse>(message.Data);
                    if(export.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(export.Apply));
                        break;
                    }
                    AppHost.Current.Info(StringTable.GetString(-1248965868));
                    break;
                // Sync results other than 1 are dropped without any message.
                case ResultCode.SyncReply:
                    SyncAction sync = new SyncAction();
                    sync.owner = this;
                    sync.response = AppServices.Deserialize<SyncResponse>(message.Data);
                    if(sync.response.Result == 1) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(sync.Apply));
                    }
                    break;
                // The assistance status selects the text. Sent and Queued are informational, while
                // Rejected and unknown statuses use the Hand icon.
                case ResultCode.DeviceAssistanceReply:
                    switch(AppServices.Deserialize<DeviceAssistanceResponse>(message.Data).Status) {
                        case AssistanceStatus.Sent:
                            AppHost.Current.Info(StringTable.GetString(-1248968285));
                            break;
                        case AssistanceStatus.Queued:
                            AppHost.Current.Info(StringTable.GetString(-1248968485));
                            break;
                        case AssistanceStatus.Rejected:
                            AppHost.Current.Info(StringTable.GetString(-1248968524), MessageBoxImage.Hand);
                            break;
                        default:
                            AppHost.Current.Info(StringTable.GetString(-1248968563), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                // User update reply. The user is looked up in the first directory root if there is
                // one. With an empty directory the null-conditional gives null, and the updates to
                // the item are skipped.
                case ResultCode.UpdateUserReply:
                    UserUpdateResponse userUpdate = AppServices.Deserialize<UserUpdateResponse>(message.Data);
                    UserItem updatedUser = DirectoryViewModel.FirstOrDefault()?.Find<UserItem>(userUpdate.UserID);
                    // On Ok, the confirmation text starts with a fixed line. An extra line about
                    // the e-mail change is added only when the e-mail changed to a non-blank
                    // value, and the wording depends on whether the edited user is the signed-in
                    // account.
                    if(userUpdate.Status == AccountUpdateStatus.Ok) {
                        StringBuilder updateText = new StringBuilder(StringTable.GetString(-1248952836));
                        updateText.AppendLine();
                        if(userUpdate.EmailChanged && !string.IsNullOrWhiteSpace(userUpdate.Email)) {
                            if(userUpdate.UserID == AccountID) {
                                updateText.AppendLine(StringTable.GetString(-1248952522));
                            } else {
                                updateText.AppendLine(StringTable.GetString(-1248952872));
                            }
                        }
                        if(updatedUser != null) {
                            // A name change on a found user is written and then the method returns
                            // at once. In that case the other field updates, the confirmation
                            // message and the forwarding at the end do not run.
                            if(userUpdate.NameChanged && !string.IsNullOrEmpty(userUpdate.Name)) {
                                updatedUser.Name = userUpdate.Name;
                                return;
                            }
                            // After a password change, both password entry fields on the item are
                            // cleared.
                            if(userUpdate.PasswordChanged) {
                                updatedUser.Password = string.Empty;
                                updatedUser.ConfirmPassword = string.Empty;
                            }
                            if(userUpdate.ExpirationChanged) {
                                // Each changed field is written to both the editable value and its
                                // Current copy, so the item holds the saved value in both places.
                                // An e-mail change also clears IsEmailActivated.
                                updatedUser.ExpirationTime = updatedUser.CurrentExpirationTime = userUpdate.ExpirationTime;
                            }
                            if(userUpdate.EmailChanged) {
                                updatedUser.EMail = updatedUser.CurrentEmail = userUpdate.Email;
                                updatedUser.IsEmailActivated = false;
                            }
                            if(userUpdate.FirstNameChanged) {
                                updatedUser.FirstName = updatedUser.CurrentFirstName = userUpdate.FirstName;
                            }
                            if(userUpdate.LastNameChanged) {
                                updatedUser.LastName = updatedUser.CurrentLastName = userUpdate.LastName;
                            }
                            if(userUpdate.PhoneChanged) {
                                updatedUser.Phone = updatedUser.CurrentPhone = userUpdate.Phone;
                            }
                            // These three flags are copied every time, whether or not the reply
                            // marks them as changed.
                            updatedUser.MustChangePasswordNextLogin = updatedUser.CurrentMustChangePasswordNextLogin = userUpdate.MustChangePasswordNextLogin;
                            updatedUser.ForceTwoFactorActivation = updatedUser.CurrentForceTwoFactorActivation = userUpdate.ForceTwoFactorActivation;
                            updatedUser.CanReceiveAssistanceRequest = updatedUser.CurrentCanReceiveAssistanceRequest = userUpdate.CanReceiveAssistanceRequest;
                            // When the edited user is the signed-in account, the displayed login
                            // name and UserName are refreshed from the item.
                            if(updatedUser.ID == AccountID) {
                                LoggedUser = updatedUser.UserDisplayName;
                                UserName = updatedUser.Name;
                            }
                        }
                        AppHost.Current.Info(updateText.ToString());
                        break;
                    }
                    // On any failure, the found item's pending edits are discarded through
                    // ResetChanges before the status-specific message is shown.
                    updatedUser?.ResetChanges();
                    switch(userUpdate.Status) {
                        case AccountUpdateStatus.AccessDenied:
                            AppHost.Current.Info(StringTable.GetString(-1248952965), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.UserNotFound:
                            AppHost.Current.Info(StringTable.GetString(-1248953037), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidPassword:
                            // For an invalid password, the text from ErrorText.Get() is appended
                            // after the localized prefix.
                            AppHost.Current.Info(StringTable.GetString(-1248953095) + ErrorText.Get(), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.NameAlreadyExists:
                            AppHost.Current.Info(StringTable.GetString(-1248953133), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.EmailAlreadyExists:
                            AppHost.Current.Info(StringTable.GetString(-1248953191), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidEmail:
                            AppHost.Current.Info(StringTable.GetString(-1248953248), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidName:
                            AppHost.Current.Info(StringTable.GetString(-1248953305), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.LicenseLimitExceeded:
                            AppHost.Current.Info(StringTable.GetString(-1248967716), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidExpiration:
                            AppHost.Current.Info(StringTable.GetString(-1248967802), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidPhone:
                            AppHost.Current.Info(StringTable.GetString(-1248967908), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.TwoFactorRequired:
                            AppHost.Current.Info(StringTable.GetString(-1248967975), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.NotAllowed:
                            AppHost.Current.Info(StringTable.GetString(-1248968098), MessageBoxImage.Hand);
                            break;
                        default:
                            AppHost.Current.Info(StringTable.GetString(-1248968243), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                // Sign-in state is acted on only while not signed in. SessionExpired tries
                // RestoreSignIn, AccountDisabled shows the sign-in view with an error, and every
                // other state just shows the sign-in view.
                case ResultCode.SignInStateEvent:
                    SignInStateResponse signInState = AppServices.Deserialize<SignInStateResponse>(message.Data);
                    if(!SignedIn) {
                        switch(signInState.State) {
                            case SignInState.SessionExpired:
                                RestoreSignIn();
                                break;
                            case SignInState.AccountDisabled:
                                ShowSignIn();
                                LastServerError = StringTable.GetString(-1248964169);
                                break;
                            default:
                                ShowSignIn();
                                break;
                        }
                    }
                    break;
                // Assistance request event. The device is resolved by key through
                // ResolveOnUiThread. If no device is found, the method returns without forwarding.
                case ResultCode.RequestAssistanceEvent:
                    AssistanceRequestAction assistance = new AssistanceRequestAction();
                    assistance.owner = this;
                    assistance.response = AppServices.Deserialize<AssistanceRequestResponse>(message.Data);
                    assistance.device = ResolveOnUiThread(assistance.response.DeviceKey);
                    if(assistance.device == null) {
                        return;
                    }
                    DeviceUpdateInfo assistanceInfo = assistance.device.DeviceInfo;
                    // A timestamp equal to MessageHelper.EmptyDate means no open date, and it is
                    // stored as null. Otherwise the time is combined with its offset into a
                    // DateTimeOffset.
                    if(assistance.response.Opened.Time == MessageHelper.EmptyDate) {
                        assistanceInfo.RequestAssistanceDateOpen = null;
                    } else {
                        assistanceInfo.RequestAssistanceDateOpen = new DateTimeOffset(assistance.response.Opened.Time, assistance.response.Opened.Offset);
                    }
                    assistance.device.DeviceInfo.RequestAssistanceName = assistance.response.Name;
                    assistance.device.DeviceInfo.RequestAssistanceContactInformation = assistance.response.ContactInformation;
                    assistance.device.DeviceInfo.RequestAssistanceDescription = assistance.response.Description;
                    // The device's request fields are written before RefreshAssistanceRequests
                    // runs, so the refresh sees the new values.
                    RefreshAssistanceRequests();
                    // A notification is queued only when the server asks for one and the device
                    // still shows an assistance request after the update.
                    if(assistance.response.Notify && assistance.device.DeviceInfo.IsAssistanceRequested) {
                        AppHost2.GetDispatcher().BeginInvoke(new Action(assistance.Apply));
                    }
                    break;
                // Device action result. The device is resolved first, and an unknown device ends
                // the method. The status picks a prefix and icon, and the device name is appended
                // to the text. Show is queued on the dispatcher.
                case ResultCode.DeviceActionEvent:
                    DeviceNotice deviceNotice = new DeviceNotice();
                    DeviceActionResponse deviceAction = AppServices.Deserialize<DeviceActionResponse>(message.Data);
                    OrganizationItem actionDevice = ResolveOnUiThread(deviceAction.DeviceKey);
                    if(actionDevice == null) {
                        return;
                    }
                    switch(deviceAction.Status) {
                        case DeviceActionStatus.Succeeded:
                            deviceNotice.text = StringTable.GetString(-1248964707) + actionDevice.DeviceInfo.Name;
                            deviceNotice.image = MessageBoxImage.Asterisk;
                            break;
                        case DeviceActionStatus.Denied:
                            deviceNotice.text = StringTable.GetString(-1248964756) + actionDevice.DeviceInfo.Name;
                            deviceNotice.image = MessageBoxImage.Hand;
                            break;
                        default:
                            deviceNotice.text = StringTable.GetString(-1248964837) + actionDevice.DeviceInfo.Name;
                            deviceNotice.image = MessageBoxImage.Hand;
                            break;
                    }
                    AppHost2.GetDispatcher().BeginInvoke(new Action(deviceNotice.Show));
                    break;
                // Domain delete. Result 1 is success and reopens the domain settings. Every other
                // value is cast to DomainDeleteStatus to choose a message.
                case ResultCode.DeleteDomainReply:
                    DomainOperationResponse deleteDomain = AppServices.Deserialize<DomainOperationResponse>(message.Data);
                    if(deleteDomain.Result == 1) {
                        AppHost.Current.Info(StringTable.GetString(-1248965242));
                        ShowDomainSettings();
                        break;
                    }
                    switch((DomainDeleteStatus) deleteDomain.Result) {
                        case DomainDeleteStatus.AccessDenied:
                            AppHost.Current.Info(StringTable.GetString(-1248965294), MessageBoxImage.Hand);
                            break;
                        case DomainDeleteStatus.NotFound:
                            AppHost.Current.Info(StringTable.GetString(-1248965394), MessageBoxImage.Hand);
                            break;
                        case DomainDeleteStatus.LicensesExist:
                            AppHost.Current.Info(StringTable.GetString(-1248965458), MessageBoxImage.Hand);
                            break;
                        // This case uses the same string key as the add-user license-limit text,
                        // with the product web resource appended in the same way.
                        case DomainDeleteStatus.LicenseRequired:
                            AppHost.Current.Info(StringTable.GetString(-1248953808) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                            break;
                        case DomainDeleteStatus.AccountsExist:
                            AppHost.Current.Info(StringTable.GetString(-1248965525), MessageBoxImage.Hand);
                            break;
                        case DomainDeleteStatus.DevicesExist:
                            AppHost.Current.Info(StringTable.GetString(-1248965629), MessageBoxImage.Hand);
                            break;
                        // Scheduled, AlreadyScheduled, Cancelled and EmailSent are outcomes shown
                        // with the default icon. The remaining statuses are shown as errors.
                        case DomainDeleteStatus.Scheduled:
                            AppHost.Current.Info(StringTable.GetString(-1248963628));
                            break;
                        case DomainDeleteStatus.InvalidPassword:
                            AppHost.Current.Info(StringTable.GetString(-1248963677), MessageBoxImage.Hand);
                            break;
                        case DomainDeleteStatus.AlreadyScheduled:
                            AppHost.Current.Info(StringTable.GetString(-1248963724));
                            break;
                        case DomainDeleteStatus.Cancelled:
                            AppHost.Current.Info(StringTable.GetString(-1248963762));
                            break;
                        case DomainDeleteStatus.EmailSent:
                            AppHost.Current.Info(StringTable.GetString(-1248963813));
                            break;
                        default:
                            AppHost.Current.Info(StringTable.GetString(-1248963843), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                default:
                    break;
            }
            // Every case that ends with break, and unlisted codes, reach this check. If the
            // header's sender ID does not resolve to a device in accessServerClient and a checker
            // handler is set, the same message is passed on to that handler.
            if(accessServerClient.GetDevice(message.Header.SenderID) == null && accessServerChecker != null) {
                ServiceMessageHandler checker = accessServerChecker;
                // A new ServiceEventArgs wraps the unchanged message, and it is invoked with this
                // view model as sender.
                ServiceEventArgs forwarded = new ServiceEventArgs();
                forwarded.Message = message;
                checker.Invoke(this, forwarded);
            }
        }
    }
}
