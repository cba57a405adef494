/*
 * Routes each server message to UI updates or dialogs according to its header type. Most response
 * types follow one pattern: the payload is read into a typed result, a status field is checked,
 * and then either a localized dialog is shown or a new nested handler is built. That handler gets
 * Owner set to this manager and Data set to the payload, and its Apply is queued on the UI
 * dispatcher with BeginInvoke. Some cases change state directly on the calling thread instead,
 * such as domain properties, connection settings, login fields, tracked devices and directory tree
 * items. After the switch, a message whose header DeviceId matches no tracked device is passed on
 * to UnhandledMessage subscribers, but cases that end with return rather than break never reach
 * that step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Threading;
using System.Net.Sockets;
using System.Windows.Controls;
using LocalizationResources;
using System.Security;
using System.ServiceProcess;

namespace App.ServerMessages
{
internal sealed partial class DomainManager : INotifyPropertyChanged, IMessageReceiver
{
    /// <summary>
    /// Each case reads its payload once on the thread that raised the event and defers view work to
    /// the dispatcher. When the status check fails, Apply is never queued for that message.
    /// </summary>
    public void HandleServerMessage(object sender, MessageEventArgs e)
    {
        // The same context drives both the switch and the forwarding at the end of the method, so
        // the header DeviceId used there is the one from the dispatched message.
        MessageContext message = e.Context;
        switch (message.Header.Type)
        {
            case MessageType.RestoreDomainResponse:
                // A status of 1 is the only success value here, and any other value falls through
                // to the Exclamation dialog below. The unpacked result is used inline and not
                // kept.
                if (Sentinels.Unpack<RestoreDomainResult>(message.Payload).Status == 1)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626226), MessageBoxImage.Asterisk);
                    // ReloadDomain runs right after the Asterisk dialog, and the break inside the
                    // block keeps the failure dialog from also being shown.
                    ReloadDomain();
                    break;
                }
                
                AppContext.Dialogs.Show(LocalizedStrings.Get(1097626115), MessageBoxImage.Exclamation);
                break;
            case MessageType.DomainList:
                // A new handler object is built for every message, so two list messages queued one
                // after another each keep their own Data until their Apply runs.
                var domainListHandler = new DomainManager.DomainListHandler();
                domainListHandler.Owner = this;
                domainListHandler.Data = PayloadReader.Read<DomainListData>(message.Payload);
                // BeginInvoke returns at once and Apply runs later on the dispatcher thread, which
                // is why Owner and Data must both be assigned before this call.
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(domainListHandler.Apply));
                break;
            case MessageType.ResendInvitationResponse:
                // Status 1 selects the first message and any other value the second; both use the
                // Show overload without an icon.
                if (PayloadReader.Read<OperationResult>(message.Payload).Status == 1)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626614));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626506));
                }
                break;
            case MessageType.AddUserResponse:
                var addUserHandler = new DomainManager.AddUserHandler();
                addUserHandler.Owner = this;
                addUserHandler.Data = PayloadReader.Read<AddUserResult>(message.Payload);
                // Apply is queued only for status 1, and every other value shows an Exclamation
                // dialog instead, so a failed add leaves the view unchanged.
                if (addUserHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(addUserHandler.Apply));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097627273), MessageBoxImage.Exclamation);
                }
                break;
            case MessageType.AddGroupResponse:
                var addGroupHandler = new DomainManager.AddGroupHandler();
                addGroupHandler.Owner = this;
                addGroupHandler.Data = PayloadReader.Read<AddGroupResult>(message.Payload);
                if (addGroupHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(addGroupHandler.Apply));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097627466), MessageBoxImage.Exclamation);
                }
                break;
            case MessageType.DeleteUserResponse:
                var deleteUserHandler = new DomainManager.DeleteUserHandler();
                deleteUserHandler.Owner = this;
                deleteUserHandler.Data = PayloadReader.Read<DeleteUserResult>(message.Payload);
                // Only status 1 queues Apply, and any other value is dropped without a dialog.
                if (deleteUserHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(deleteUserHandler.Apply));
                }
                break;
            case MessageType.UpdateUserResponse:
                var updateUserHandler = new DomainManager.UpdateUserHandler();
                updateUserHandler.Owner = this;
                updateUserHandler.Data = PayloadReader.Read<UpdateUserResult>(message.Payload);
                // The test is inverted compared with most cases: only 0 counts as failure, so any
                // non-zero status (for example 2) queues Apply. The return after the dialog also
                // skips the forwarding step at the end of the method.
                if (updateUserHandler.Data.Status == 0)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097627610));
                    return;
                }
                
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(updateUserHandler.Apply));
                break;
            case MessageType.UserList:
                var userListHandler = new DomainManager.UserListHandler();
                userListHandler.Owner = this;
                userListHandler.Data = PayloadReader.Read<UserListData>(message.Payload);
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(userListHandler.Apply));
                break;
            case MessageType.ServerInfo:
                // Server info is applied at once on the calling thread through UpdateServerInfo,
                // without going through the dispatcher.
                var serverInfo = PayloadReader.Read<ServerInfoData>(message.Payload);
                UpdateServerInfo(serverInfo.Host, serverInfo.Port);
                break;
            case MessageType.DeleteGroupResponse:
                var deleteGroupHandler = new DomainManager.DeleteGroupHandler();
                deleteGroupHandler.Owner = this;
                deleteGroupHandler.Data = PayloadReader.Read<DeleteGroupResult>(message.Payload);
                // Status 1 removes through Apply and any other value shows a dialog without an
                // icon.
                if (deleteGroupHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(deleteGroupHandler.Apply));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599104));
                }
                break;
            case MessageType.AddGroupMemberResponse:
                var addGroupMemberHandler = new DomainManager.AddGroupMemberHandler();
                addGroupMemberHandler.Owner = this;
                addGroupMemberHandler.Data = PayloadReader.Read<AddGroupMemberResult>(message.Payload);
                // The same success-or-dialog pattern as group deletion, but for adding a member.
                if (addGroupMemberHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(addGroupMemberHandler.Apply));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599345));
                }
                break;
            case MessageType.UpdateGroupResponse:
                var updateGroupHandler = new DomainManager.UpdateGroupHandler();
                updateGroupHandler.Owner = this;
                updateGroupHandler.Data = PayloadReader.Read<UpdateGroupResult>(message.Payload);
                // A failed group update is silent: no dialog is shown and Apply is not queued.
                if (updateGroupHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(updateGroupHandler.Apply));
                }
                
                break;
            case MessageType.AddPolicyResponse:
                var addPolicyHandler = new DomainManager.AddPolicyHandler();
                addPolicyHandler.Owner = this;
                addPolicyHandler.Data = PayloadReader.Read<AddPolicyResult>(message.Payload);
                // The success-or-dialog pattern again, this time for adding a policy.
                if (addPolicyHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(addPolicyHandler.Apply));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599268));
                }
                break;
            case MessageType.UpdatePolicyResponse:
                var updatePolicyHandler = new DomainManager.UpdatePolicyHandler();
                updatePolicyHandler.Owner = this;
                updatePolicyHandler.Data = PayloadReader.Read<UpdatePolicyResult>(message.Payload);
                // The update-policy failure is silent, like the group update above.
                if (updatePolicyHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(updatePolicyHandler.Apply));
                }
                
                break;
            case MessageType.RemoveGroupMemberResponse:
                var removeGroupMemberHandler = new DomainManager.RemoveGroupMemberHandler();
                removeGroupMemberHandler.Owner = this;
                removeGroupMemberHandler.Data = PayloadReader.Read<RemoveGroupMemberResult>(message.Payload);
                // Member removal, user and group moves, and group renames below all share this
                // silent-failure pattern, where only status 1 reaches Apply.
                if (removeGroupMemberHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(removeGroupMemberHandler.Apply));
                }
                
                break;
            case MessageType.MoveUserResponse:
                var moveUserHandler = new DomainManager.MoveUserHandler();
                moveUserHandler.Owner = this;
                moveUserHandler.Data = PayloadReader.Read<MoveUserResult>(message.Payload);
                if (moveUserHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(moveUserHandler.Apply));
                }
                
                break;
            case MessageType.MoveGroupResponse:
                var moveGroupHandler = new DomainManager.MoveGroupHandler();
                moveGroupHandler.Owner = this;
                moveGroupHandler.Data = PayloadReader.Read<MoveGroupResult>(message.Payload);
                if (moveGroupHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(moveGroupHandler.Apply));
                }
                
                break;
            case MessageType.RenameGroupResponse:
                var renameGroupHandler = new DomainManager.RenameGroupHandler();
                renameGroupHandler.Owner = this;
                renameGroupHandler.Data = PayloadReader.Read<RenameGroupResult>(message.Payload);
                if (renameGroupHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(renameGroupHandler.Apply));
                }
                
                break;
            case MessageType.GroupMembers:
                var groupMembersHandler = new DomainManager.GroupMembersHandler();
                groupMembersHandler.Owner = this;
                groupMembersHandler.Data = PayloadReader.Read<GroupMembersData>(message.Payload);
                // Unlike the other cases, Apply is queued whatever the status. On status 0 both
                // lists are replaced with new empty lists before queueing, so Apply receives empty
                // collections rather than whatever the failed payload held.
                if (groupMembersHandler.Data.Status == 0)
                {
                    groupMembersHandler.Data.Memberships = new List<GroupMembership>();
                    groupMembersHandler.Data.Users = new List<UserData>();
                }
                
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(groupMembersHandler.Apply));
                break;
            case MessageType.RenameUserResponse:
                var renameUserHandler = new DomainManager.RenameUserHandler();
                renameUserHandler.Owner = this;
                renameUserHandler.Data = PayloadReader.Read<RenameUserResult>(message.Payload);
                // Only status 1 renames through Apply, and other values are ignored.
                if (renameUserHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(renameUserHandler.Apply));
                }
                
                break;
            case MessageType.AddFolderResponse:
                var addFolderHandler = new DomainManager.AddFolderHandler();
                addFolderHandler.Owner = this;
                addFolderHandler.Data = PayloadReader.Read<AddFolderResult>(message.Payload);
                // Folder add, delete and rename each show their own dialog without an icon when
                // the status is anything other than 1.
                if (addFolderHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(addFolderHandler.Apply));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599659));
                }
                break;
            case MessageType.DeleteFolderResponse:
                var deleteFolderHandler = new DomainManager.DeleteFolderHandler();
                deleteFolderHandler.Owner = this;
                deleteFolderHandler.Data = PayloadReader.Read<DeleteFolderResult>(message.Payload);
                if (deleteFolderHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(deleteFolderHandler.Apply));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599854));
                }
                break;
            case MessageType.RenameFolderResponse:
                var renameFolderHandler = new DomainManager.RenameFolderHandler();
                renameFolderHandler.Owner = this;
                renameFolderHandler.Data = PayloadReader.Read<RenameFolderResult>(message.Payload);
                if (renameFolderHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(renameFolderHandler.Apply));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599799));
                }
                break;
            case MessageType.DeletePolicyResponse:
                var deletePolicyHandler = new DomainManager.DeletePolicyHandler();
                deletePolicyHandler.Owner = this;
                deletePolicyHandler.Data = PayloadReader.Read<DeletePolicyResult>(message.Payload);
                // The success-or-dialog pattern for deleting a policy.
                if (deletePolicyHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(deletePolicyHandler.Apply));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599982));
                }
                break;
            case MessageType.AssignDeviceResponse:
                var assignDeviceHandler = new DomainManager.AssignDeviceHandler();
                assignDeviceHandler.Owner = this;
                assignDeviceHandler.Data = PayloadReader.Read<AssignDeviceResult>(message.Payload);
                // Status 0 is failure. A non-zero LimitReached selects a formatted message whose
                // first and second arguments are Used and Limit as strings; for example Used 10
                // and Limit 10 pass "10" and "10". Otherwise a plain message is shown.
                if (assignDeviceHandler.Data.Status == 0)
                {
                    if (assignDeviceHandler.Data.LimitReached != 0)
                    {
                        var deviceLimitText = string.Format(LocalizedStrings.Get(1097600406), assignDeviceHandler.Data.Used.ToString(), assignDeviceHandler.Data.Limit.ToString());
                        AppContext.Dialogs.Show(deviceLimitText);
                    }
                    else
                    {
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097600564));
                    }
                    
                    // The return ends the method, so a failed assignment is never forwarded to
                    // UnhandledMessage.
                    return;
                }
                
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(assignDeviceHandler.Apply));
                break;
            case MessageType.AssignUserResponse:
                var assignUserHandler = new DomainManager.AssignUserHandler();
                assignUserHandler.Owner = this;
                assignUserHandler.Data = PayloadReader.Read<AssignUserResult>(message.Payload);
                // The same limit-aware failure handling as device assignment, with its own format
                // string and fallback message.
                if (assignUserHandler.Data.Status == 0)
                {
                    if (assignUserHandler.Data.LimitReached != 0)
                    {
                        var userLimitText = string.Format(LocalizedStrings.Get(1097600722), assignUserHandler.Data.Used.ToString(), assignUserHandler.Data.Limit.ToString());
                        AppContext.Dialogs.Show(userLimitText);
                    }
                    else
                    {
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097600678));
                    }
                    
                    // As with device assignment, the return skips the forwarding at the end.
                    return;
                }
                
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(assignUserHandler.Apply));
                break;
            case MessageType.DeviceList:
                // Device and group lists, like the domain and user lists, are queued without any
                // status check, so Apply runs for every such message.
                var deviceListHandler = new DomainManager.DeviceListHandler();
                deviceListHandler.Owner = this;
                deviceListHandler.Data = PayloadReader.Read<DeviceListData>(message.Payload);
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(deviceListHandler.Apply));
                break;
            case MessageType.GroupList:
                var groupListHandler = new DomainManager.GroupListHandler();
                groupListHandler.Owner = this;
                groupListHandler.Data = PayloadReader.Read<GroupListData>(message.Payload);
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(groupListHandler.Apply));
                break;
            // The added-item notifications below (user, membership, folder, group) carry a bare
            // data record with no status, and each one is always queued to Apply.
            case MessageType.UserAdded:
                var userAddedHandler = new DomainManager.UserAddedHandler();
                userAddedHandler.Owner = this;
                userAddedHandler.Data = PayloadReader.Read<UserData>(message.Payload);
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(userAddedHandler.Apply));
                break;
            case MessageType.MembershipAdded:
                var membershipAddedHandler = new DomainManager.MembershipAddedHandler();
                membershipAddedHandler.Owner = this;
                membershipAddedHandler.Data = PayloadReader.Read<GroupMembership>(message.Payload);
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(membershipAddedHandler.Apply));
                break;
            case MessageType.FolderAdded:
                var folderAddedHandler = new DomainManager.FolderAddedHandler();
                folderAddedHandler.Owner = this;
                folderAddedHandler.Data = PayloadReader.Read<FolderData>(message.Payload);
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(folderAddedHandler.Apply));
                break;
            case MessageType.GroupAdded:
                var groupAddedHandler = new DomainManager.GroupAddedHandler();
                groupAddedHandler.Owner = this;
                groupAddedHandler.Data = PayloadReader.Read<GroupData>(message.Payload);
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(groupAddedHandler.Apply));
                break;
            case MessageType.DomainProperties:
                // Domain properties are copied on the calling thread, field by field, into the
                // existing CurrentDomainProperties object rather than replacing it. Domain is set
                // first and the license list is passed last to UpdateLicenses.
                var domainProperties = PayloadReader.Read<DomainPropertiesData>(message.Payload);
                Domain = domainProperties.Domain;
                CurrentDomainProperties.City = domainProperties.City;
                CurrentDomainProperties.CompanyName = domainProperties.CompanyName;
                CurrentDomainProperties.Address = domainProperties.Address;
                CurrentDomainProperties.ContactName = domainProperties.ContactName;
                CurrentDomainProperties.Country = domainProperties.Country;
                CurrentDomainProperties.EMail = domainProperties.EMail;
                CurrentDomainProperties.Phone = domainProperties.Phone;
                CurrentDomainProperties.State = domainProperties.State;
                CurrentDomainProperties.Zip = domainProperties.Zip;
                CurrentDomainProperties.UbiquityLicenseStatus = domainProperties.UbiquityLicenseStatus;
                CurrentDomainProperties.UniQloudLicenseStatus = domainProperties.UniQloudLicenseStatus;
                CurrentDomainProperties.UpdateLicenses(domainProperties.Licenses);
                break;
            case MessageType.ConnectionSettings:
                // Only the three flags are copied, and the other CurrentDomainProperties fields
                // stay as they were.
                var connectionSettings = PayloadReader.Read<ConnectionSettingsData>(message.Payload);
                CurrentDomainProperties.ConnectionCommentEnabled = connectionSettings.CommentEnabled;
                CurrentDomainProperties.ConnectionLogEnabled = connectionSettings.LogEnabled;
                CurrentDomainProperties.StrongPasswordPolicyEnabled = connectionSettings.StrongPasswordPolicyEnabled;
                break;
            case MessageType.ActivationResponse:
                // Status 1 shows a dialog and reloads the domain. Every other status is cast to
                // ActivationError below, which is why 1 must be handled and left with break before
                // the inner switch.
                var activationResult = Sentinels.Unpack<OperationResult>(message.Payload);
                if (activationResult.Status == 1)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097597136));
                    ReloadDomain();
                    break;
                }
                
                // Casting an int to an enum accepts any value, so a status that matches no listed
                // member reaches the default branch and its generic Hand dialog.
                switch ((ActivationError)activationResult.Status)
                {
                    case ActivationError.InvalidKey:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097597164), MessageBoxImage.Hand);
                        break;
                    case ActivationError.KeyInUse:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097597248), MessageBoxImage.Hand);
                        break;
                    case ActivationError.KeyRevoked:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097597184), MessageBoxImage.Hand);
                        break;
                    case ActivationError.LicenseExpired:
                        // The message is the localized text with AppResources.ProductWeb appended
                        // directly, with no separator added by this code.
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097625703) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                        break;
                    case ActivationError.DomainMismatch:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097597387), MessageBoxImage.Hand);
                        break;
                    case ActivationError.ServerUnreachable:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097597347), MessageBoxImage.Hand);
                        break;
                    case ActivationError.AlreadyActivated:
                        // AlreadyActivated is the one activation error shown without the Hand
                        // icon.
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097597546));
                        break;
                    case ActivationError.NotPermitted:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097597443), MessageBoxImage.Hand);
                        break;
                    default:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097597642), MessageBoxImage.Hand);
                        break;
                }
                
                break;
            case MessageType.SessionList:
                var sessionListHandler = new DomainManager.SessionListHandler();
                sessionListHandler.Owner = this;
                sessionListHandler.Data = PayloadReader.Read<SessionListData>(message.Payload);
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(sessionListHandler.Apply));
                break;
            case MessageType.ServerRequest:
                // Requests, responses, events, state and errors from the server are each read and
                // passed to their own On* method on the calling thread. Any dispatching is left to
                // those methods.
                var serverRequest = PayloadReader.Read<ServerRequestData>(message.Payload);
                OnServerRequest(serverRequest);
                break;
            case MessageType.ServerResponse:
                var serverResponse = PayloadReader.Read<ServerResponseData>(message.Payload);
                OnServerResponse(serverResponse);
                break;
            case MessageType.ServerEvent:
                var serverEvent = PayloadReader.Read<ServerEventData>(message.Payload);
                OnServerEvent(serverEvent);
                break;
            case MessageType.ServerAck:
                // No payload is read here. Setting serverAckEvent only signals code that is
                // waiting on that event.
                serverAckEvent.Set();
                break;
            case MessageType.ServerState:
                var serverState = PayloadReader.Read<ServerStateData>(message.Payload);
                OnServerState(serverState);
                break;
            case MessageType.ServerCommandResponse:
                // Here status 0 selects the first message and any non-zero value the second, the
                // reverse of the status-1 checks elsewhere.
                if (PayloadReader.Read<ServerCommandResult>(message.Payload).Status == 0)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097598029));
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097598056));
                }
                break;
            case MessageType.ServerError:
                var serverError = PayloadReader.Read<ServerErrorData>(message.Payload);
                OnServerError(serverError);
                break;
            case MessageType.RenameDeviceResponse:
                var renameDeviceHandler = new DomainManager.RenameDeviceHandler();
                renameDeviceHandler.Owner = this;
                // This and the remaining cases read payloads with Sentinels.Unpack rather than
                // PayloadReader.Read.
                renameDeviceHandler.Data = Sentinels.Unpack<RenameDeviceResult>(message.Payload);
                if (renameDeviceHandler.Data.Status == 0)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097627401));
                    // A failed rename returns, so it is neither applied nor forwarded.
                    return;
                }
                
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(renameDeviceHandler.Apply));
                // The tracked device is renamed on the calling thread right after Apply is queued,
                // so its DeviceName can change before Apply has run. If the id is not tracked,
                // only Apply sees the new name.
                var renamedDevice = devices.Find(renameDeviceHandler.Data.DeviceId);
                if (renamedDevice != null)
                {
                    renamedDevice.DeviceName = renameDeviceHandler.Data.DeviceName;
                }
                break;
            case MessageType.AddDeviceResponse:
                var addDeviceHandler = new DomainManager.AddDeviceHandler();
                addDeviceHandler.Owner = this;
                addDeviceHandler.Data = Sentinels.Unpack<AddDeviceResult>(message.Payload);
                // Success is judged by a positive DeviceId rather than a status field; 0 or a
                // negative id sends the Error code into the switch below.
                if (addDeviceHandler.Data.DeviceId > 0)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(addDeviceHandler.Apply));
                    break;
                }
                
                switch (addDeviceHandler.Data.Error)
                {
                    case AddDeviceError.InvalidDevice:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097629062), MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.AlreadyAdded:
                        // AlreadyAdded is shown without an icon, while every other add-device
                        // error uses the Hand icon.
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097629210));
                        break;
                    case AddDeviceError.DeviceOffline:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097629386), MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.AccessDenied:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097629329), MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.DeviceLimitReached:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097629546), MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.WrongPassword:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097629653), MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.OwnedByOtherDomain:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097629596), MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.VersionMismatch:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097625692), MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.LicenseExpired:
                        // This is the same localized text plus ProductWeb suffix that activation
                        // uses for an expired license.
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097625703) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.Timeout:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097625932), MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.ServerBusy:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097625876), MessageBoxImage.Hand);
                        break;
                    case AddDeviceError.NotSupported:
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097626092), MessageBoxImage.Hand);
                        break;
                    default:
                        // Any error value not listed above shows this generic Hand dialog.
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097626203), MessageBoxImage.Hand);
                        break;
                }
                
                break;
            case MessageType.DirectoryResponse:
                var directoryHandler = new DomainManager.DirectoryHandler();
                directoryHandler.Owner = this;
                directoryHandler.Data = Sentinels.Unpack<DirectoryResult>(message.Payload);
                if (directoryHandler.Data.Status == 1)
                {
                    // On status 1 the break leaves the case before the failure lambda is queued.
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(directoryHandler.Apply));
                    break;
                }
                
                // The failure path is also queued to the dispatcher, so the DirectoryViewModel
                // count is checked on the UI thread at the time the lambda runs.
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(() =>
                {
                    // With an empty directory no dialog appears, so a failure with nothing loaded
                    // is silent.
                    if (DirectoryViewModel.Count == 0)
                    {
                        return;
                    }
                    
                    // The dialog text is two localized strings joined with no separator added by
                    // this code.
                    string directoryText = LocalizedStrings.Get(1097642235);
                    directoryText += LocalizedStrings.Get(1097642318);
                    AppContext.Dialogs.Show(directoryText);
                }));
                break;
            case MessageType.LicenseStatus:
                var licenseStatus = Sentinels.Unpack<LicenseStatusData>(message.Payload);
                // Valid shows a message without an icon, Invalid and Expired each have their own
                // Hand dialog, and any other state shows a fourth Hand dialog.
                if (licenseStatus.State == LicenseState.Valid)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626532));
                }
                else if (licenseStatus.State == LicenseState.Invalid)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626700), MessageBoxImage.Hand);
                }
                else if (licenseStatus.State == LicenseState.Expired)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626738), MessageBoxImage.Hand);
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626990), MessageBoxImage.Hand);
                }
                break;
            case MessageType.DeleteDeviceResponse:
                var deleteDeviceHandler = new DomainManager.DeleteDeviceHandler();
                deleteDeviceHandler.Owner = this;
                deleteDeviceHandler.Data = Sentinels.Unpack<DeleteDeviceResult>(message.Payload);
                // Only 0 and 1 are acted on: 0 shows a dialog and 1 queues Apply, while any other
                // value, such as 2, does nothing.
                if (deleteDeviceHandler.Data.Status == 0)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599386));
                }
                else if (deleteDeviceHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(deleteDeviceHandler.Apply));
                }
                break;
            case MessageType.MoveDeviceResponse:
                var moveDeviceHandler = new DomainManager.MoveDeviceHandler();
                moveDeviceHandler.Owner = this;
                moveDeviceHandler.Data = Sentinels.Unpack<MoveDeviceResult>(message.Payload);
                // Success applies and Denied has its own Hand message. Every other MoveStatus
                // value shares a second Hand message.
                if (moveDeviceHandler.Data.Status == MoveStatus.Success)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(moveDeviceHandler.Apply));
                }
                else if (moveDeviceHandler.Data.Status == MoveStatus.Denied)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097627617), MessageBoxImage.Hand);
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599201), MessageBoxImage.Hand);
                }
                break;
            case MessageType.SetPasswordResponse:
                var setPasswordHandler = new DomainManager.SetPasswordHandler();
                setPasswordHandler.Owner = this;
                setPasswordHandler.Data = Sentinels.Unpack<SetPasswordResult>(message.Payload);
                // Two values are failures here, 0 and -1, and each has its own message. Every
                // other value, such as 1 or 5, queues Apply.
                if (setPasswordHandler.Data.Status == 0)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599573));
                }
                else if (setPasswordHandler.Data.Status == -1)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599599));
                }
                else
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(setPasswordHandler.Apply));
                }
                break;
            case MessageType.AssignPolicyResponse:
                var assignPolicyHandler = new DomainManager.AssignPolicyHandler();
                assignPolicyHandler.Owner = this;
                assignPolicyHandler.Data = Sentinels.Unpack<AssignPolicyResult>(message.Payload);
                // The limit-aware assignment pattern again, with policy-specific format and
                // fallback messages.
                if (assignPolicyHandler.Data.Status == 0)
                {
                    if (assignPolicyHandler.Data.LimitReached != 0)
                    {
                        var policyLimitText = string.Format(LocalizedStrings.Get(1097600104), assignPolicyHandler.Data.Used.ToString(), assignPolicyHandler.Data.Limit.ToString());
                        AppContext.Dialogs.Show(policyLimitText);
                    }
                    else
                    {
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097600201));
                    }
                    
                    // The return skips the forwarding at the end.
                    return;
                }
                
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(assignPolicyHandler.Apply));
                break;
            case MessageType.DeviceChanged:
                // Device changes update directory items directly on the calling thread, without
                // the dispatcher, and only inside the first directory root, DirectoryViewModel[0].
                var deviceChange = Sentinels.Unpack<DeviceChangeData>(message.Payload);
                if (deviceChange.Status == ChangeStatus.Success)
                {
                    // The rename targets the UserItem found by UserId, and an empty NewName or a
                    // missing item leaves names unchanged.
                    if (!string.IsNullOrEmpty(deviceChange.NewName))
                    {
                        var changedUser = DirectoryViewModel[0].FindItem<UserItem>(deviceChange.UserId);
                        if (changedUser != null)
                        {
                            changedUser.Name = deviceChange.NewName;
                        }
                    }
                    
                    // The Note and OwnerId checks are independent of each other and of the rename,
                    // so one success message can change a name and show two dialogs in a row.
                    if (!string.IsNullOrEmpty(deviceChange.Note))
                    {
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097626532));
                    }
                    
                    // A dialog is shown only when OwnerId differs from Sentinels.Empty.
                    if (deviceChange.OwnerId != Sentinels.Empty)
                    {
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097626889));
                    }
                }
                else if (deviceChange.Status == ChangeStatus.Denied)
                {
                    // Denied and NotFound each have their own Hand message, and any other status
                    // shares one more.
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626920), MessageBoxImage.Hand);
                }
                else if (deviceChange.Status == ChangeStatus.NotFound)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097627108), MessageBoxImage.Hand);
                }
                else
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097627371), MessageBoxImage.Hand);
                }
                break;
            case MessageType.GroupRemoved:
                // This filter gets no Owner; it only holds the result, and its Matches method is
                // used as the search predicate.
                var groupRemovalFilter = new DomainManager.GroupRemovalFilter();
                groupRemovalFilter.Data = Sentinels.Unpack<RemoveGroupResult>(message.Payload);
                // Both conditions are needed: status 1 and a non-zero GroupId. A GroupId of 0
                // skips the search even when the status is 1.
                if (groupRemovalFilter.Data.Status == 1 && groupRemovalFilter.Data.GroupId != 0)
                {
                    var removedGroup = DirectoryViewModel[0].FindItem<GroupItem>(new Predicate<GroupItem>(groupRemovalFilter.Matches));
                    if (removedGroup != null)
                    {
                        // Remove is called on the found item directly from this thread; if no
                        // group matches, nothing changes and no dialog appears.
                        removedGroup.Remove();
                    }
                }
                break;
            case MessageType.FolderPolicyChanged:
                var folderPolicy = Sentinels.Unpack<FirewallPolicyData>(message.Payload);
                // Status 1 updates the folder in the first directory root, status 2 shows an
                // Exclamation warning, and any other status is ignored.
                if (folderPolicy.Status == 1)
                {
                    var policyFolder = DirectoryViewModel[0].FindItem<FolderItem>(folderPolicy.FolderId);
                    if (policyFolder == null)
                    {
                        // If the folder is not in the tree the method returns, so this message is
                        // not forwarded either.
                        return;
                    }
                    
                    // A null, empty or whitespace-only name keeps the current folder name.
                    if (!string.IsNullOrWhiteSpace(folderPolicy.Name))
                    {
                        policyFolder.Name = folderPolicy.Name;
                    }
                    
                    // Each setting is copied only when its Changed flag is set. For example, with
                    // InheritanceChanged true and DefaultActionChanged false, only
                    // DontInheritFirewallPolicies is updated.
                    if (folderPolicy.InheritanceChanged)
                    {
                        policyFolder.DontInheritFirewallPolicies = folderPolicy.DontInherit;
                    }
                    
                    if (folderPolicy.DefaultActionChanged)
                    {
                        policyFolder.DefaultFirewallAction = folderPolicy.DefaultAction;
                    }
                }
                else if (folderPolicy.Status == 2)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599926), MessageBoxImage.Exclamation);
                }
                break;
            case MessageType.PolicyRulesResponse:
                var policyRulesHandler = new DomainManager.PolicyRulesHandler();
                policyRulesHandler.Owner = this;
                policyRulesHandler.Data = Sentinels.Unpack<PolicyRulesResult>(message.Payload);
                // Policy rules are applied only on status 1, and any other status is silent.
                if (policyRulesHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(policyRulesHandler.Apply));
                }
                break;
            case MessageType.UserSettingsResponse:
                var userSettingsHandler = new DomainManager.UserSettingsHandler();
                userSettingsHandler.Owner = this;
                userSettingsHandler.Data = Sentinels.Unpack<UserSettingsResult>(message.Payload);
                // Any non-zero status, including negative ones, queues Apply. Only 0 is dropped,
                // and it is dropped without a dialog.
                if (userSettingsHandler.Data.Status != 0)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(userSettingsHandler.Apply));
                }
                break;
            case MessageType.AssignGroupResponse:
                var assignGroupHandler = new DomainManager.AssignGroupHandler();
                assignGroupHandler.Owner = this;
                assignGroupHandler.Data = Sentinels.Unpack<AssignGroupResult>(message.Payload);
                // The limit-aware assignment pattern with group-specific messages.
                if (assignGroupHandler.Data.Status == 0)
                {
                    if (assignGroupHandler.Data.LimitReached != 0)
                    {
                        var groupLimitText = string.Format(LocalizedStrings.Get(1097600229), assignGroupHandler.Data.Used.ToString(), assignGroupHandler.Data.Limit.ToString());
                        AppContext.Dialogs.Show(groupLimitText);
                    }
                    else
                    {
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097600327));
                    }
                    
                    // The return skips the forwarding at the end.
                    return;
                }
                
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(assignGroupHandler.Apply));
                break;
            case MessageType.InviteUserResponse:
                var inviteUserHandler = new DomainManager.InviteUserHandler();
                inviteUserHandler.Owner = this;
                inviteUserHandler.Data = Sentinels.Unpack<InviteUserResult>(message.Payload);
                // Only 0 counts as failure; every other value queues Apply.
                if (inviteUserHandler.Data.Status == 0)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599632));
                }
                else
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(inviteUserHandler.Apply));
                }
                break;
            case MessageType.DomainUserRemoved:
                var domainUser = Sentinels.Unpack<DomainUserData>(message.Payload);
                // Like group removal, both status 1 and a non-zero GroupId are required. The item
                // removed is the GroupItem found by GroupId in the first directory root.
                if (domainUser.Status == 1 && domainUser.GroupId != 0)
                {
                    var userGroup = DirectoryViewModel[0].FindItem<GroupItem>(domainUser.GroupId);
                    if (userGroup != null)
                    {
                        userGroup.Remove();
                    }
                }
                break;
            case MessageType.ItemRenamed:
                var itemRename = Sentinels.Unpack<DeviceRenameData>(message.Payload);
                // Status 1 renames the GroupItem whose id is ItemId, status 2 shows an Exclamation
                // warning, and other values do nothing.
                if (itemRename.Status == 1)
                {
                    var renamedGroup = DirectoryViewModel[0].FindItem<GroupItem>(itemRename.ItemId);
                    if (renamedGroup != null)
                    {
                        renamedGroup.Name = itemRename.NewName;
                    }
                }
                else if (itemRename.Status == 2)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626305), MessageBoxImage.Exclamation);
                }
                break;
            case MessageType.SyncResponse:
                var syncHandler = new DomainManager.SyncHandler();
                syncHandler.Owner = this;
                syncHandler.Data = Sentinels.Unpack<SyncResult>(message.Payload);
                // Sync results are applied only on status 1, and any other status is silent.
                if (syncHandler.Data.Status == 1)
                {
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(syncHandler.Apply));
                }
                break;
            case MessageType.AssignFolderResponse:
                var assignFolderHandler = new DomainManager.AssignFolderHandler();
                assignFolderHandler.Owner = this;
                assignFolderHandler.Data = Sentinels.Unpack<AssignFolderResult>(message.Payload);
                // The limit-aware assignment pattern with folder-specific messages.
                if (assignFolderHandler.Data.Status == 0)
                {
                    if (assignFolderHandler.Data.LimitReached != 0)
                    {
                        var folderLimitText = string.Format(LocalizedStrings.Get(1097600284), assignFolderHandler.Data.Used.ToString(), assignFolderHandler.Data.Limit.ToString());
                        AppContext.Dialogs.Show(folderLimitText);
                    }
                    else
                    {
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097600504));
                    }
                    
                    // The return skips the forwarding at the end.
                    return;
                }
                
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(assignFolderHandler.Apply));
                break;
            case MessageType.DeleteSessionResponse:
                var deleteSessionHandler = new DomainManager.DeleteSessionHandler();
                deleteSessionHandler.Owner = this;
                deleteSessionHandler.Data = Sentinels.Unpack<DeleteSessionResult>(message.Payload);
                // A failed session delete shows a dialog and returns, skipping the forwarding.
                if (deleteSessionHandler.Data.Status == 0)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097599740));
                    return;
                }
                
                DispatcherHost.GetDispatcher().BeginInvoke(new Action(deleteSessionHandler.Apply));
                break;
            case MessageType.ConnectDeviceResponse:
                var connectDeviceHandler = new DomainManager.ConnectDeviceHandler();
                connectDeviceHandler.Owner = this;
                connectDeviceHandler.Data = Sentinels.Unpack<ConnectDeviceResult>(message.Payload);
                // On Connected, the tracked device (if any) is marked IsOwn before the dialog text
                // is built, and Apply is queued only after the Show call.
                if (connectDeviceHandler.Data.Status == ConnectStatus.Connected)
                {
                    var connectedDevice = devices.Find(connectDeviceHandler.Data.DeviceId);
                    if (connectedDevice != null)
                    {
                        connectedDevice.IsOwn = true;
                    }
                    
                    // The device-specific message is used only when the device is tracked and has
                    // a non-empty name. Otherwise a shorter message with only the domain is built
                    // from two other localized pieces.
                    if (connectedDevice == null || string.IsNullOrEmpty(connectedDevice.DeviceName))
                    {
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097600885) + AppContext.Manager.Domain + LocalizedStrings.Get(1097600787));
                    }
                    else
                    {
                        // The text is built by joining localized pieces with the device name and
                        // the manager's Domain in between.
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097600771) + connectedDevice.DeviceName + LocalizedStrings.Get(1097600814) + AppContext.Manager.Domain + LocalizedStrings.Get(1097600979));
                    }
                    
                    DispatcherHost.GetDispatcher().BeginInvoke(new Action(connectDeviceHandler.Apply));
                    break;
                }
                
                // Refused shows a two-part Hand message and stops there; every other non-connected
                // status goes on to the private-server check.
                if (connectDeviceHandler.Data.Status == ConnectStatus.Refused)
                {
                    string refusedText = LocalizedStrings.Get(1097600962);
                    refusedText += LocalizedStrings.Get(1097600898);
                    AppContext.Dialogs.Show(refusedText, MessageBoxImage.Hand);
                    break;
                }
                
                // For a private server, two text lines are read from settings, falling back to the
                // resource defaults when unset. They are passed with the returned host and port to
                // ShowServerConnection instead of showing an error.
                if (IsServerPrivate)
                {
                    // The settings key is itself a localized string, so the key looked up depends
                    // on what LocalizedStrings returns for that id.
                    string serverLine1 = SettingsStore.Current().GetValue(LocalizedStrings.Get(1097648885), LocalizationResources.AppResources.ConnectServer1);
                    string serverLine2 = SettingsStore.Current().GetValue(LocalizedStrings.Get(1097648865), LocalizationResources.AppResources.ConnectServer2);
                    ShowServerConnection(connectDeviceHandler.Data.Host, connectDeviceHandler.Data.Port, serverLine1, serverLine2);
                    break;
                }
                
                // For a non-private server, any status other than Connected or Refused ends with
                // this Hand dialog.
                AppContext.Dialogs.Show(LocalizedStrings.Get(1097596947), MessageBoxImage.Hand);
                break;
            case MessageType.LoginResponse:
                var loginResult = Sentinels.Unpack<LoginResult>(message.Payload);
                // Invoke blocks until ResetView has run on the dispatcher, so the view is reset
                // for every login response, success or failure, before any field changes below.
                DispatcherHost.GetDispatcher().Invoke(new Action(ResetView));
                if (loginResult.Status == LoginStatus.Success)
                {
                    // Domain, UserName and AccountID are set before the synchronous
                    // InitializeView, so the view is built with the new values.
                    // CurrentDomainProperties.Refresh runs only after that has finished.
                    Domain = loginResult.Domain;
                    UserName = loginResult.UserName;
                    AccountID = loginResult.AccountId;
                    DispatcherHost.GetDispatcher().Invoke(new Action(InitializeView));
                    CurrentDomainProperties.Refresh();
                    break;
                }
                
                // Any failed login zeroes AccountID first. Some statuses then show a dialog, while
                // others only record a message in LastServerError for other code to display.
                AccountID = 0;
                if (loginResult.Status == LoginStatus.AlreadyLoggedIn)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097597665));
                }
                else if (loginResult.Status == LoginStatus.WrongPassword)
                {
                    LastServerError = LocalizedStrings.Get(1097597616);
                }
                else if (loginResult.Status == LoginStatus.UnknownUser)
                {
                    LastServerError = LocalizedStrings.Get(1097597788);
                }
                else if (loginResult.Status == LoginStatus.AccessDenied)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097597764), MessageBoxImage.Hand);
                }
                else
                {
                    // Any status not named above stores this generic message.
                    LastServerError = LocalizedStrings.Get(1097597856);
                }
                
                // Every failed login ends with Disconnect(false) after the message has been
                // recorded or shown.
                ServerProtocol.Disconnect(false);
                break;
            case MessageType.CreateDomainResponse:
                var createDomainResult = Sentinels.Unpack<OperationResult>(message.Payload);
                // Status 1 has two paths, chosen by IsCreatingDomain. When creating, a dialog is
                // shown, OnDomainCreated is queued on the dispatcher, and the connection is
                // dropped. Otherwise Domain takes the edited value from DomainEdit.
                if (createDomainResult.Status == 1)
                {
                    if (IsCreatingDomain)
                    {
                        AppContext.Dialogs.Show(LocalizedStrings.Get(1097626257));
                        // OnDomainCreated comes from the shared StaticHandlers instance rather
                        // than a per-message handler, so it uses no message data.
                        DispatcherHost.GetDispatcher().BeginInvoke(new Action(DomainManager.StaticHandlers.Instance.OnDomainCreated));
                        ServerProtocol.Disconnect(false);
                        break;
                    }
                    
                    Domain = DomainEdit;
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626467));
                    break;
                }
                
                // Status 2 has its own message, and every other non-1 status shows the generic one
                // below.
                if (createDomainResult.Status == 2)
                {
                    AppContext.Dialogs.Show(LocalizedStrings.Get(1097626430));
                    break;
                }
                
                AppContext.Dialogs.Show(LocalizedStrings.Get(1097626587));
                break;
            case MessageType.ErrorMessage:
                var errorMessage = Sentinels.Unpack<ErrorMessageData>(message.Payload);
                // A Severity of 1 selects the Exclamation icon, and any other value, including 0,
                // uses Asterisk. The text comes from the server payload, not from the localized
                // strings.
                AppContext.Dialogs.Show(errorMessage.Text, errorMessage.Severity == 1 ? MessageBoxImage.Exclamation : MessageBoxImage.Asterisk);
                break;
        }
        // The forwarding runs after every case that ends with break, and also for header types the
        // switch does not list, since it has no default. It forwards only when the header DeviceId
        // matches no tracked device and at least one subscriber is attached.
        if (devices.Find(message.Header.DeviceId) == null && UnhandledMessage != null)
        {
            MessageEventHandler handler = UnhandledMessage;
            DomainManager forwardSender = this;
            // A new MessageEventArgs carries the received context onward, and this manager is
            // passed as the sender rather than the original one.
            MessageEventArgs forwardArgs = new MessageEventArgs();
            forwardArgs.Context = message;
            handler(forwardSender, forwardArgs);
        }
    }

}
}
