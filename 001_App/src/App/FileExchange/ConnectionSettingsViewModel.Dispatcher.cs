/*
 * Routes each message the server sends to this connection-settings view model. HandleServerMessage
 * switches on the header code, decodes the payload into a response type and reacts to its status
 * or result field. Most successful outcomes are wrapped in a small callback object that holds this
 * view model as Owner and the decoded Response, and its Apply method is queued on the application
 * dispatcher. Most failures show a dialog whose text is looked up by number through StringLookup.
 * Some cases change state directly: the directory tree, the domain properties, the signed-in
 * account fields or the server connection. After the switch, a message whose source id matches no
 * device known to serverProtocol is raised on UnhandledMessageReceived, but cases that return
 * early skip that step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using ConfirmDialog = MessageBoxes;

namespace App.FileExchange
{
    internal sealed partial class ConnectionSettingsViewModel : System.ComponentModel.INotifyPropertyChanged, IServerMessageSink, IServerSessionAware
    {
        /// <summary>
        /// Called with each incoming server message, and Header.Code picks one case. Codes with no
        /// case fall to the empty default and reach only the forwarding check at the end. Inside a
        /// case, break leads on to that check, while return leaves the method without it, so
        /// turning one into the other changes which messages UnhandledMessageReceived sees. The
        /// value that means success differs per code: many cases act only on Status 1, while others
        /// show a dialog on 0 and apply any other value.
        /// </summary>
        public void HandleServerMessage(object sender, ServerMessageEventArgs args)
        {
            // Only the header's Code and SourceId and the Payload are read from the message, and
            // the same message object is passed on at the end.
            ServerMessage message = args.Message;
            // Each case decodes the payload with exactly one of PayloadSerializer or
            // CompressedPayloadSerializer, so a case moved or copied must keep the decoder it uses
            // now.
            switch (message.Header.Code)
            {
                // Only a Result of ServerResult.Redirect leads anywhere. Any other result is
                // dropped without a dialog and goes on to the forwarding check.
                case MessageCode.SessionRedirect:
                {
                    SessionRedirectResponse redirect = PayloadSerializer.Deserialize<SessionRedirectResponse>(message.Payload);
                    if (redirect.Result == ServerResult.Redirect)
                    {
                        // ConnectToRedirect is called directly on the receiving thread with the
                        // host and port from the payload, not through the dispatcher.
                        ConnectToRedirect(redirect.Host, redirect.Port);
                    }
                    break;
                }
                // Status 0 shows a dialog and returns, which skips the forwarding check. Any other
                // status queues rename.Apply and then renames the matching device held by
                // serverProtocol.
                case MessageCode.DeviceRenamed:
                {
                    // The callback gets this view model as Owner and the decoded response before
                    // Apply is queued, because the queued Apply takes no arguments and these
                    // fields are all this call hands to it.
                    DeviceRenameCallback rename = new DeviceRenameCallback();
                    rename.Owner = this;
                    rename.Response = PayloadSerializer.Deserialize<DeviceRenameResponse>(message.Payload);
                    if (rename.Response.Status == 0)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040958643));
                        return;
                    }
                    // BeginInvoke only queues Apply, so it can run after the device name below has
                    // already been set on this thread.
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(rename.Apply), new object[] { });
                    // The name is written here on the receiving thread as well as through the
                    // callback. If FindDevice returns null for the DeviceId, only the callback
                    // sees the new name.
                    ExchangeDevice device = serverProtocol.FindDevice(rename.Response.DeviceId);
                    if (device != null)
                    {
                        device.DeviceName = rename.Response.DeviceName;
                    }
                    break;
                }
                // A positive GrantedCount, for example 1, counts as success: activation.Apply is
                // queued and the Error field is never read. A count of 0 or below falls through to
                // the error switch, which maps each LicenseError to its own looked-up text.
                case MessageCode.LicenseActivated:
                {
                    LicenseActivationCallback activation = new LicenseActivationCallback();
                    activation.Owner = this;
                    activation.Response = PayloadSerializer.Deserialize<LicenseActivationResponse>(message.Payload);
                    // The break inside this branch ends the outer case, so a success shows no
                    // dialog.
                    if (activation.Response.GrantedCount > 0)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(activation.Apply), new object[] { });
                        break;
                    }
                    // Each branch shows one dialog. AlreadyActivated alone uses the default image,
                    // the others use MessageBoxImage.Hand, and any Error value not listed gets the
                    // default text.
                    switch (activation.Response.Error)
                    {
                        case LicenseError.InvalidKey:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040960336), MessageBoxImage.Hand);
                            break;
                        case LicenseError.AlreadyActivated:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959708));
                            break;
                        case LicenseError.Expired:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959500), MessageBoxImage.Hand);
                            break;
                        case LicenseError.Revoked:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959555), MessageBoxImage.Hand);
                            break;
                        case LicenseError.LimitReached:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959916), MessageBoxImage.Hand);
                            break;
                        case LicenseError.WrongProduct:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959775), MessageBoxImage.Hand);
                            break;
                        case LicenseError.Blocked:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959826), MessageBoxImage.Hand);
                            break;
                        case LicenseError.ServerError:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040961170), MessageBoxImage.Hand);
                            break;
                        case LicenseError.ContactSupport:
                            // The product web address from AppResources is appended straight after
                            // the looked-up text, with no separator added here.
                            // PasswordChangeStatus.ContactSupport below builds the same text.
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040961197) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                            break;
                        case LicenseError.InvalidDomain:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040961410), MessageBoxImage.Hand);
                            break;
                        case LicenseError.TrialUsed:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040961498), MessageBoxImage.Hand);
                            break;
                        case LicenseError.NotAllowed:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040961314), MessageBoxImage.Hand);
                            break;
                        default:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040960665), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                // Status 1 queues domainLoad.Apply. Any other value, for example 0 or 2, queues
                // ResetDirectory instead, so both outcomes reach the directory through the
                // dispatcher and neither shows a dialog.
                case MessageCode.DomainLoaded:
                {
                    DomainLoadCallback domainLoad = new DomainLoadCallback();
                    domainLoad.Owner = this;
                    domainLoad.Response = PayloadSerializer.Deserialize<DomainLoadResponse>(message.Payload);
                    if (domainLoad.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(domainLoad.Apply), new object[] { });
                    }
                    else
                    {
                        // ResetDirectory is a method of this view model, so it is wrapped directly
                        // in the Action without a callback object.
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(ResetDirectory), new object[] { });
                    }
                    break;
                }
                // Status 0 shows a dialog and Status 1 queues invitation.Apply. Any other value,
                // such as 2, does nothing here. Unlike DeviceRenamed, the failure branch breaks
                // rather than returns, so it still reaches the forwarding check.
                case MessageCode.InvitationSent:
                {
                    InvitationCallback invitation = new InvitationCallback();
                    invitation.Owner = this;
                    invitation.Response = PayloadSerializer.Deserialize<InvitationResponse>(message.Payload);
                    if (invitation.Response.Status == 0)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972408));
                    }
                    else if (invitation.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(invitation.Apply), new object[] { });
                    }
                    break;
                }
                // Only ServerCheckStatus.Ok queues check.Apply. Each other named status shows its
                // own Hand dialog, and a value outside the named ones shows the default text.
                case MessageCode.ServerChecked:
                {
                    ServerCheckCallback check = new ServerCheckCallback();
                    check.Owner = this;
                    check.Response = PayloadSerializer.Deserialize<ServerCheckResponse>(message.Payload);
                    switch (check.Response.Status)
                    {
                        case ServerCheckStatus.Ok:
                            AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(check.Apply), new object[] { });
                            break;
                        case ServerCheckStatus.LicenseProblem:
                            // The contact text from SupportInfo is appended to the looked-up
                            // message, the same pairing used for UserUpdateStatus.LicenseLimit.
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958491) + SupportInfo.GetContactText(), MessageBoxImage.Hand);
                            break;
                        case ServerCheckStatus.VersionMismatch:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958522), MessageBoxImage.Hand);
                            break;
                        case ServerCheckStatus.Unreachable:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958577), MessageBoxImage.Hand);
                            break;
                        case ServerCheckStatus.Blocked:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958899), MessageBoxImage.Hand);
                            break;
                        case ServerCheckStatus.Maintenance:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958772), MessageBoxImage.Hand);
                            break;
                        default:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958799), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                // Two status values count as failures, 0 and -1, and each has its own text. Every
                // other value, for example 1 or 7, is taken as success and queues reset.Apply.
                case MessageCode.TwoFactorReset:
                {
                    TwoFactorResetCallback reset = new TwoFactorResetCallback();
                    reset.Owner = this;
                    reset.Response = PayloadSerializer.Deserialize<TwoFactorResetResponse>(message.Payload);
                    if (reset.Response.Status == 0)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972731));
                    }
                    else if (reset.Response.Status == -1)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972737));
                    }
                    else
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(reset.Apply), new object[] { });
                    }
                    break;
                }
                // ExternalServerConfigured, InstallerCreated, ScriptCreated, ExportCompleted and
                // ImportCompleted share one shape. Status 0 with HasDetails nonzero shows a
                // formatted error, Status 0 without details shows a plain failure text, and both
                // return early. Any nonzero status queues Apply.
                case MessageCode.ExternalServerConfigured:
                {
                    ExternalServerCallback externalServer = new ExternalServerCallback();
                    externalServer.Owner = this;
                    externalServer.Response = PayloadSerializer.Deserialize<ExternalServerResponse>(message.Payload);
                    if (externalServer.Response.Status == 0)
                    {
                        if (externalServer.Response.HasDetails != 0)
                        {
                            string text = string.Format(StringLookup.Get(-1040972226), externalServer.Response.ErrorLine.ToString(), externalServer.Response.ErrorPosition.ToString());
                            ConfirmDialog.ShowMessage(text);
                            return;
                        }
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972071));
                        return;
                    }
                    // Reached only for a nonzero Status, because both Status 0 branches above
                    // return.
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(externalServer.Apply), new object[] { });
                    break;
                }
                // FolderDeleteMatch holds the response so that its Matches method can serve as the
                // predicate for FindDescendant. It gets no Owner, and nothing is queued on the
                // dispatcher.
                case MessageCode.FolderDeleted:
                {
                    FolderDeleteMatch match = new FolderDeleteMatch();
                    match.Response = PayloadSerializer.Deserialize<FolderDeleteResponse>(message.Payload);
                    // Both Status 1 and a nonzero FolderId are required. A FolderId of 0 is never
                    // searched for, even with a success status.
                    if (match.Response.Status == 1 && match.Response.FolderId != 0)
                    {
                        // The search starts at index 0 of DirectoryViewModel, so a root entry must
                        // be present when this case runs.
                        FolderItem folder = DirectoryViewModel[0].FindDescendant<FolderItem>(new Predicate<FolderItem>(match.Matches));
                        if (folder != null)
                        {
                            // The folder is removed on the receiving thread. A folder that is not
                            // found is skipped without a message.
                            folder.Remove();
                        }
                    }
                    break;
                }
                // The matching group is changed in place on the receiving thread, with no
                // callback. Status 2 shows a warning, and any other status besides 1 is ignored.
                case MessageCode.PolicyGroupUpdated:
                {
                    PolicyGroupUpdateResponse update = PayloadSerializer.Deserialize<PolicyGroupUpdateResponse>(message.Payload);
                    if (update.Status == 1)
                    {
                        // A group id with no match returns early, so this message skips the
                        // forwarding check, while a non-success status breaks normally.
                        PolicyGroupItem group = DirectoryViewModel[0].FindDescendant<PolicyGroupItem>(update.GroupId);
                        if (group == null)
                        {
                            return;
                        }
                        // A name that is null, empty or only whitespace, such as "  ", leaves the
                        // group's old name in place.
                        if (!string.IsNullOrWhiteSpace(update.Name))
                        {
                            group.Name = update.Name;
                        }
                        // The inheritance and default-action values are copied only when their
                        // Changed flags are set, so a false flag keeps the current value even if
                        // the payload holds another one.
                        if (update.InheritanceChanged)
                        {
                            group.DontInheritFirewallPolicies = update.DontInherit;
                        }
                        if (update.DefaultActionChanged)
                        {
                            group.DefaultFirewallAction = update.DefaultAction;
                        }
                    }
                    else if (update.Status == 2)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972188), MessageBoxImage.Exclamation);
                    }
                    break;
                }
                // Only Status 1 queues settings.Apply. Every other value is dropped without a
                // dialog. AccessRulesSaved below follows the same rule.
                case MessageCode.SettingsSaved:
                {
                    SettingsSaveCallback settings = new SettingsSaveCallback();
                    settings.Owner = this;
                    settings.Response = PayloadSerializer.Deserialize<SettingsSaveResponse>(message.Payload);
                    if (settings.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(settings.Apply), new object[] { });
                    }
                    break;
                }
                case MessageCode.GroupsLoaded:
                {
                    GroupListCallback groups = new GroupListCallback();
                    groups.Owner = this;
                    groups.Response = PayloadSerializer.Deserialize<GroupListResponse>(message.Payload);
                    // The callback is queued only when Count is nonzero, so for an empty group
                    // list Apply is never called.
                    if (groups.Response.Count != 0)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(groups.Apply), new object[] { });
                    }
                    break;
                }
                // Same failure handling as ExternalServerConfigured, with its own pair of
                // templates.
                case MessageCode.InstallerCreated:
                {
                    InstallerCallback installer = new InstallerCallback();
                    installer.Owner = this;
                    installer.Response = PayloadSerializer.Deserialize<InstallerResponse>(message.Payload);
                    if (installer.Response.Status == 0)
                    {
                        if (installer.Response.HasDetails != 0)
                        {
                            string text = string.Format(StringLookup.Get(-1040972107), installer.Response.ErrorLine.ToString(), installer.Response.ErrorPosition.ToString());
                            ConfirmDialog.ShowMessage(text);
                            return;
                        }
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040973481));
                        return;
                    }
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(installer.Apply), new object[] { });
                    break;
                }
                // Status 0 shows a dialog, and every other value queues template.Apply. Both paths
                // break, so both reach the forwarding check.
                case MessageCode.TemplateSaved:
                {
                    TemplateSaveCallback template = new TemplateSaveCallback();
                    template.Owner = this;
                    template.Response = PayloadSerializer.Deserialize<TemplateSaveResponse>(message.Payload);
                    if (template.Response.Status == 0)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972666));
                    }
                    else
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(template.Apply), new object[] { });
                    }
                    break;
                }
                // Same effect as FolderDeleted, but the folder is looked up by FolderId directly
                // instead of through a predicate object. Status 1 and a nonzero id are both
                // needed.
                case MessageCode.FolderRemoved:
                {
                    FolderRemoveResponse removal = PayloadSerializer.Deserialize<FolderRemoveResponse>(message.Payload);
                    if (removal.Status == 1 && removal.FolderId != 0)
                    {
                        FolderItem folder = DirectoryViewModel[0].FindDescendant<FolderItem>(removal.FolderId);
                        if (folder != null)
                        {
                            folder.Remove();
                        }
                    }
                    break;
                }
                // Status 1 renames the found folder in place, Status 2 shows a warning, and other
                // statuses are ignored. A FolderId with no match in the tree is skipped without a
                // message.
                case MessageCode.FolderRenamed:
                {
                    FolderRenameResponse rename = PayloadSerializer.Deserialize<FolderRenameResponse>(message.Payload);
                    if (rename.Status == 1)
                    {
                        FolderItem folder = DirectoryViewModel[0].FindDescendant<FolderItem>(rename.FolderId);
                        if (folder != null)
                        {
                            folder.Name = rename.Name;
                        }
                    }
                    else if (rename.Status == 2)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040960563), MessageBoxImage.Exclamation);
                    }
                    break;
                }
                case MessageCode.AccessRulesSaved:
                {
                    AccessRulesCallback rules = new AccessRulesCallback();
                    rules.Owner = this;
                    rules.Response = PayloadSerializer.Deserialize<AccessRulesResponse>(message.Payload);
                    if (rules.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(rules.Apply), new object[] { });
                    }
                    break;
                }
                // Same failure handling as ExternalServerConfigured, with its own pair of
                // templates.
                case MessageCode.ScriptCreated:
                {
                    ScriptCallback script = new ScriptCallback();
                    script.Owner = this;
                    script.Response = PayloadSerializer.Deserialize<ScriptResponse>(message.Payload);
                    if (script.Response.Status == 0)
                    {
                        if (script.Response.HasDetails != 0)
                        {
                            string text = string.Format(StringLookup.Get(-1040973518), script.Response.ErrorLine.ToString(), script.Response.ErrorPosition.ToString());
                            ConfirmDialog.ShowMessage(text);
                            return;
                        }
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040973394));
                        return;
                    }
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(script.Apply), new object[] { });
                    break;
                }
                // Status 0 shows a dialog and returns early. Any other status queues report.Apply.
                case MessageCode.ReportCreated:
                {
                    ReportCallback report = new ReportCallback();
                    report.Owner = this;
                    report.Response = PayloadSerializer.Deserialize<ReportResponse>(message.Payload);
                    if (report.Response.Status == 0)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972590));
                        return;
                    }
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(report.Apply), new object[] { });
                    break;
                }
                // There are three outcomes. Added marks the device as own, confirms it and queues
                // Apply. Rejected shows a joined error text. Any other status either starts a
                // login on a private server or shows an error.
                case MessageCode.DeviceAdded:
                {
                    DeviceAddCallback added = new DeviceAddCallback();
                    added.Owner = this;
                    added.Response = PayloadSerializer.Deserialize<DeviceAddResponse>(message.Payload);
                    if (added.Response.Status == DeviceAddStatus.Added)
                    {
                        // IsOwn is set on the receiving thread before the dialog is shown and
                        // before Apply is queued. This happens only when serverProtocol already
                        // knows the DeviceId.
                        ExchangeDevice device = serverProtocol.FindDevice(added.Response.DeviceId);
                        if (device != null)
                        {
                            device.IsOwn = true;
                        }
                        // The shorter text is used both when the device is unknown and when its
                        // name is null or empty. Otherwise the name is placed between two
                        // looked-up fragments, followed by the current domain from Shell.Manager
                        // and a closing fragment.
                        if (device == null || string.IsNullOrEmpty(device.DeviceName))
                        {
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040972911) + Shell.Manager.Domain + StringLookup.Get(-1040973233));
                        }
                        else
                        {
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040973217) + device.DeviceName + StringLookup.Get(-1040973272) + Shell.Manager.Domain + StringLookup.Get(-1040973297));
                        }
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(added.Apply), new object[] { });
                        break;
                    }
                    if (added.Response.Status == DeviceAddStatus.Rejected)
                    {
                        // The two looked-up fragments are joined with no separator added here and
                        // shown as one Hand dialog.
                        string text = StringLookup.Get(-1040973284);
                        text += StringLookup.Get(-1040973092);
                        ConfirmDialog.ShowMessage(text, MessageBoxImage.Hand);
                        break;
                    }
                    // On a private server, two server addresses are read from SettingsStore, with
                    // the AppResources values passed as the fallback argument. A login then starts
                    // with the account name and token from the payload. On a server that is not
                    // private, only an error dialog is shown.
                    if (IsServerPrivate)
                    {
                        string firstServer = SettingsStore.GetInstance().GetString(StringLookup.Get(-1040915976), LocalizationResources.AppResources.ConnectServer1);
                        string secondServer = SettingsStore.GetInstance().GetString(StringLookup.Get(-1040916028), LocalizationResources.AppResources.ConnectServer2);
                        StartLoginFlow(added.Response.AccountName, added.Response.AccountToken, firstServer, secondServer);
                        break;
                    }
                    ConfirmDialog.ShowMessage(StringLookup.Get(-1040970417), MessageBoxImage.Hand);
                    break;
                }
                // CheckServerSettings runs first for every result. LoginSucceeded fills in the
                // account, loads the directory and refreshes the domain properties. Every other
                // result shows a dialog or sets LastServerError and then disconnects.
                case MessageCode.LoginCompleted:
                {
                    LoginResponse login = PayloadSerializer.Deserialize<LoginResponse>(message.Payload);
                    // Invoke is used here instead of BeginInvoke. With the standard WPF Dispatcher
                    // it waits until the delegate has run, so the settings check finishes before
                    // the login result is acted on.
                    AppDispatcherHost.GetDispatcher().Invoke(new Action(() => CheckServerSettings()), new object[] { });
                    if (login.Result == ServerResult.LoginSucceeded)
                    {
                        // Domain, UserName and AccountID are set before LoadDirectory is invoked
                        // and before Refresh, so anything those steps read from these properties
                        // already holds the new account.
                        Domain = login.Domain;
                        UserName = login.UserName;
                        AccountID = login.AccountId;
                        AppDispatcherHost.GetDispatcher().Invoke(new Action(LoadDirectory), new object[] { });
                        CurrentDomainProperties.Refresh();
                        break;
                    }
                    // AccountLocked, LicenseExpired, VersionNotSupported and AccessDenied raise a
                    // dialog. InvalidCredentials, UnknownDomain and any unlisted result only set
                    // LastServerError, which shows nothing by itself here.
                    if (login.Result == ServerResult.AccountLocked)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040969731));
                    }
                    else if (login.Result == ServerResult.InvalidCredentials)
                    {
                        LastServerError = StringLookup.Get(-1040969774);
                    }
                    else if (login.Result == ServerResult.UnknownDomain)
                    {
                        LastServerError = StringLookup.Get(-1040969794);
                    }
                    else if (login.Result == ServerResult.LicenseExpired)
                    {
                        // LicenseExpired shows only the SupportInfo contact text, with no
                        // looked-up text in front of it.
                        ConfirmDialog.ShowMessage(SupportInfo.GetContactText(), MessageBoxImage.Hand);
                    }
                    else if (login.Result == ServerResult.VersionNotSupported)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040969850), MessageBoxImage.Hand);
                    }
                    else if (login.Result == ServerResult.AccessDenied)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040970142), MessageBoxImage.Hand);
                    }
                    else
                    {
                        LastServerError = StringLookup.Get(-1040970173);
                    }
                    // Every failure result reaches this call, so a failed login always closes the
                    // connection.
                    ServerProtocol.Disconnect(false);
                    break;
                }
                // For Status 1 with IsCreatingDomain set, a three-line message is shown,
                // OnDomainCreated is queued and the connection is closed. For Status 1 otherwise,
                // DomainEdit is copied into Domain and confirmed. Statuses 2 and 3 have their own
                // texts, and any other value, such as 0, a generic one.
                case MessageCode.DomainCreated:
                {
                    StatusResponse created = PayloadSerializer.Deserialize<StatusResponse>(message.Payload);
                    if (created.Status == 1)
                    {
                        if (IsCreatingDomain)
                        {
                            // The builder starts with the first text, then AppendLine adds a line
                            // break and two more lines. The last of these uses the same lookup
                            // number as the email note in UserUpdated.
                            StringBuilder text = new StringBuilder(StringLookup.Get(-1040960579));
                            text.AppendLine();
                            text.AppendLine(StringLookup.Get(-1040960619));
                            text.AppendLine(StringLookup.Get(-1040960979));
                            ConfirmDialog.ShowMessage(text.ToString());
                            // OnDomainCreated is reached through StaticCallbacks.Instance rather
                            // than a callback holding this view model.
                            AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(StaticCallbacks.Instance.OnDomainCreated), new object[] { });
                            // The disconnect is requested on the receiving thread right after
                            // OnDomainCreated is queued, so the queued call can run after the
                            // disconnect has started.
                            ServerProtocol.Disconnect(false);
                            break;
                        }
                        // Domain takes the edited value only on this branch. During domain
                        // creation it is left unchanged.
                        Domain = DomainEdit;
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040960779));
                    }
                    else if (created.Status == 2)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040960810));
                    }
                    else if (created.Status == 3)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040960883));
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040958108));
                    }
                    break;
                }
                // The server-supplied text is shown as it is, with no lookup. Level 1 selects the
                // Exclamation image, and any other level, for example 0 or 2, selects Asterisk.
                case MessageCode.ServerNotice:
                {
                    NoticeResponse notice = PayloadSerializer.Deserialize<NoticeResponse>(message.Payload);
                    ConfirmDialog.ShowMessage(notice.Text, notice.Level == 1 ? MessageBoxImage.Exclamation : MessageBoxImage.Asterisk);
                    break;
                }
                // Status 1 confirms and calls FinishAccountChange. Any other value is cast to
                // PasswordChangeStatus and mapped to a text, so FinishAccountChange runs only on
                // success.
                case MessageCode.PasswordChanged:
                {
                    StatusResponse change = PayloadSerializer.Deserialize<StatusResponse>(message.Payload);
                    if (change.Status == 1)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040970446));
                        FinishAccountChange();
                        break;
                    }
                    // The cast accepts any integer. A value with no named member goes to the
                    // default text, and PendingConfirmation is the only listed outcome shown
                    // without the Hand image.
                    switch ((PasswordChangeStatus)change.Status)
                    {
                        case PasswordChangeStatus.WrongPassword:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040970258), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeStatus.TooWeak:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040970366), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeStatus.RecentlyUsed:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040970686), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeStatus.ContactSupport:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040961197) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                            break;
                        case PasswordChangeStatus.AccountLocked:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040970745), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeStatus.NotAllowed:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040970561), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeStatus.PendingConfirmation:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040969884));
                            break;
                        case PasswordChangeStatus.Expired:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040969889), MessageBoxImage.Hand);
                            break;
                        default:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040969980), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                // Status 1 gives an Asterisk dialog and the same FinishAccountChange follow-up as
                // a successful password change. Any other status gives an Exclamation dialog and
                // no account change.
                case MessageCode.EmailConfirmed:
                {
                    if (PayloadSerializer.Deserialize<ConfirmationResponse>(message.Payload).Status == 1)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040960676), MessageBoxImage.Asterisk);
                        FinishAccountChange();
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040960753), MessageBoxImage.Exclamation);
                    }
                    break;
                }
                // From this case on, payloads are decoded with CompressedPayloadSerializer instead
                // of PayloadSerializer. List-style cases such as this one queue Apply without
                // checking any status.
                case MessageCode.SessionsLoaded:
                {
                    SessionListCallback sessions = new SessionListCallback();
                    sessions.Owner = this;
                    sessions.Response = CompressedPayloadSerializer.Deserialize<SessionListResponse>(message.Payload);
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(sessions.Apply), new object[] { });
                    break;
                }
                case MessageCode.ScheduleLoaded:
                {
                    ScheduleCallback schedule = new ScheduleCallback();
                    schedule.Owner = this;
                    schedule.Response = CompressedPayloadSerializer.Deserialize<ScheduleResponse>(message.Payload);
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(schedule.Apply), new object[] { });
                    break;
                }
                // ScheduleLoaded, ScriptReceived, TaskReceived, AlertReceived and EventLogReceived
                // all queue their callback unconditionally. Several of their response types are
                // entry classes decoded directly, with no status wrapper.
                case MessageCode.ScriptReceived:
                {
                    ScriptEntryCallback scriptEntry = new ScriptEntryCallback();
                    scriptEntry.Owner = this;
                    scriptEntry.Response = CompressedPayloadSerializer.Deserialize<ScriptEntry>(message.Payload);
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(scriptEntry.Apply), new object[] { });
                    break;
                }
                case MessageCode.TaskReceived:
                {
                    TaskEntryCallback taskEntry = new TaskEntryCallback();
                    taskEntry.Owner = this;
                    taskEntry.Response = CompressedPayloadSerializer.Deserialize<TaskEntry>(message.Payload);
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(taskEntry.Apply), new object[] { });
                    break;
                }
                case MessageCode.AlertReceived:
                {
                    AlertCallback alert = new AlertCallback();
                    alert.Owner = this;
                    alert.Response = CompressedPayloadSerializer.Deserialize<AlertEntry>(message.Payload);
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(alert.Apply), new object[] { });
                    break;
                }
                case MessageCode.EventLogReceived:
                {
                    EventLogCallback eventLog = new EventLogCallback();
                    eventLog.Owner = this;
                    eventLog.Response = CompressedPayloadSerializer.Deserialize<EventLogEntry>(message.Payload);
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(eventLog.Apply), new object[] { });
                    break;
                }
                // Same failure handling as ExternalServerConfigured, although this payload is
                // decoded with the compressed serializer.
                case MessageCode.ExportCompleted:
                {
                    ExportCallback export = new ExportCallback();
                    export.Owner = this;
                    export.Response = CompressedPayloadSerializer.Deserialize<ExportResponse>(message.Payload);
                    if (export.Response.Status == 0)
                    {
                        if (export.Response.HasDetails != 0)
                        {
                            string text = string.Format(StringLookup.Get(-1040973436), export.Response.ErrorLine.ToString(), export.Response.ErrorPosition.ToString());
                            ConfirmDialog.ShowMessage(text);
                            return;
                        }
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040973590));
                        return;
                    }
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(export.Apply), new object[] { });
                    break;
                }
                // Status 1 applies, and any other value, for example 0, shows one fixed failure
                // text. GroupCreated, GroupDeleted, RoleSaved, GroupRenamed, ApiKeyCreated and
                // GroupMoved follow the same rule with their own texts.
                case MessageCode.WebhookSaved:
                {
                    WebhookCallback webhook = new WebhookCallback();
                    webhook.Owner = this;
                    webhook.Response = CompressedPayloadSerializer.Deserialize<WebhookResponse>(message.Payload);
                    if (webhook.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(webhook.Apply), new object[] { });
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040958826));
                    }
                    break;
                }
                case MessageCode.GroupCreated:
                {
                    GroupCreateCallback groupCreate = new GroupCreateCallback();
                    groupCreate.Owner = this;
                    groupCreate.Response = CompressedPayloadSerializer.Deserialize<GroupCreateResponse>(message.Payload);
                    if (groupCreate.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(groupCreate.Apply), new object[] { });
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040971909));
                    }
                    break;
                }
                // BackupCreated and BackupRestored show their failure texts with the Exclamation
                // image, whereas the webhook, group and role cases use the default image.
                case MessageCode.BackupCreated:
                {
                    BackupCallback backup = new BackupCallback();
                    backup.Owner = this;
                    backup.Response = CompressedPayloadSerializer.Deserialize<BackupResponse>(message.Payload);
                    if (backup.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(backup.Apply), new object[] { });
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040959283), MessageBoxImage.Exclamation);
                    }
                    break;
                }
                // Status 1 applies, and a failure is dropped without a dialog. AlertRuleSaved,
                // DeploymentSaved, CertificateUpdated, NotificationSettingsSaved,
                // PatchPolicySaved, SoftwarePolicySaved and TagSaved follow the same rule.
                case MessageCode.MaintenanceWindowSaved:
                {
                    MaintenanceCallback maintenance = new MaintenanceCallback();
                    maintenance.Owner = this;
                    maintenance.Response = CompressedPayloadSerializer.Deserialize<MaintenanceResponse>(message.Payload);
                    if (maintenance.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(maintenance.Apply), new object[] { });
                    }
                    break;
                }
                case MessageCode.AlertRuleSaved:
                {
                    AlertRuleCallback alertRule = new AlertRuleCallback();
                    alertRule.Owner = this;
                    alertRule.Response = CompressedPayloadSerializer.Deserialize<AlertRuleResponse>(message.Payload);
                    if (alertRule.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(alertRule.Apply), new object[] { });
                    }
                    break;
                }
                case MessageCode.GroupDeleted:
                {
                    GroupDeleteCallback groupDelete = new GroupDeleteCallback();
                    groupDelete.Owner = this;
                    groupDelete.Response = CompressedPayloadSerializer.Deserialize<GroupDeleteResponse>(message.Payload);
                    if (groupDelete.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(groupDelete.Apply), new object[] { });
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040971972));
                    }
                    break;
                }
                case MessageCode.BackupRestored:
                {
                    RestoreCallback restore = new RestoreCallback();
                    restore.Owner = this;
                    restore.Response = CompressedPayloadSerializer.Deserialize<RestoreResponse>(message.Payload);
                    if (restore.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(restore.Apply), new object[] { });
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040959348), MessageBoxImage.Exclamation);
                    }
                    break;
                }
                case MessageCode.DeploymentSaved:
                {
                    DeploymentCallback deployment = new DeploymentCallback();
                    deployment.Owner = this;
                    deployment.Response = CompressedPayloadSerializer.Deserialize<DeploymentResponse>(message.Payload);
                    if (deployment.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(deployment.Apply), new object[] { });
                    }
                    break;
                }
                case MessageCode.RoleSaved:
                {
                    RoleCallback role = new RoleCallback();
                    role.Owner = this;
                    role.Response = CompressedPayloadSerializer.Deserialize<RoleResponse>(message.Payload);
                    if (role.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(role.Apply), new object[] { });
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972511));
                    }
                    break;
                }
                case MessageCode.GroupRenamed:
                {
                    GroupRenameCallback groupRename = new GroupRenameCallback();
                    groupRename.Owner = this;
                    groupRename.Response = CompressedPayloadSerializer.Deserialize<GroupRenameResponse>(message.Payload);
                    if (groupRename.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(groupRename.Apply), new object[] { });
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040971801));
                    }
                    break;
                }
                case MessageCode.CertificateUpdated:
                {
                    CertificateCallback certificate = new CertificateCallback();
                    certificate.Owner = this;
                    certificate.Response = CompressedPayloadSerializer.Deserialize<CertificateResponse>(message.Payload);
                    if (certificate.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(certificate.Apply), new object[] { });
                    }
                    break;
                }
                case MessageCode.NotificationSettingsSaved:
                {
                    NotificationCallback notification = new NotificationCallback();
                    notification.Owner = this;
                    notification.Response = CompressedPayloadSerializer.Deserialize<NotificationResponse>(message.Payload);
                    if (notification.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(notification.Apply), new object[] { });
                    }
                    break;
                }
                // Apply is queued whatever the status. On Status 0 the Tasks and Scripts lists are
                // first replaced with new empty lists, so Apply receives empty collections rather
                // than whatever the payload held.
                case MessageCode.ScriptsAndTasksLoaded:
                {
                    ScriptTaskListCallback lists = new ScriptTaskListCallback();
                    lists.Owner = this;
                    lists.Response = CompressedPayloadSerializer.Deserialize<ScriptTaskListResponse>(message.Payload);
                    if (lists.Response.Status == 0)
                    {
                        lists.Response.Tasks = new List<TaskEntry>();
                        lists.Response.Scripts = new List<ScriptEntry>();
                    }
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(lists.Apply), new object[] { });
                    break;
                }
                case MessageCode.PatchPolicySaved:
                {
                    PatchCallback patch = new PatchCallback();
                    patch.Owner = this;
                    patch.Response = CompressedPayloadSerializer.Deserialize<PatchResponse>(message.Payload);
                    if (patch.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(patch.Apply), new object[] { });
                    }
                    break;
                }
                case MessageCode.SoftwarePolicySaved:
                {
                    SoftwarePolicyCallback software = new SoftwarePolicyCallback();
                    software.Owner = this;
                    software.Response = CompressedPayloadSerializer.Deserialize<SoftwarePolicyResponse>(message.Payload);
                    if (software.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(software.Apply), new object[] { });
                    }
                    break;
                }
                // Same failure handling as ExternalServerConfigured, with its own pair of
                // templates.
                case MessageCode.ImportCompleted:
                {
                    ImportCallback import = new ImportCallback();
                    import.Owner = this;
                    import.Response = CompressedPayloadSerializer.Deserialize<ImportResponse>(message.Payload);
                    if (import.Response.Status == 0)
                    {
                        if (import.Response.HasDetails != 0)
                        {
                            string text = string.Format(StringLookup.Get(-1040973632), import.Response.ErrorLine.ToString(), import.Response.ErrorPosition.ToString());
                            ConfirmDialog.ShowMessage(text);
                            return;
                        }
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972940));
                        return;
                    }
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(import.Apply), new object[] { });
                    break;
                }
                case MessageCode.InventoryLoaded:
                {
                    InventoryCallback inventory = new InventoryCallback();
                    inventory.Owner = this;
                    inventory.Response = CompressedPayloadSerializer.Deserialize<InventoryResponse>(message.Payload);
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(inventory.Apply), new object[] { });
                    break;
                }
                // Device status, device list, session and connection updates are handed straight
                // to their Apply* methods of this view model on the receiving thread, with no
                // callback object and no dispatcher call here.
                case MessageCode.DeviceStatusChanged:
                {
                    DeviceStatusUpdate status = CompressedPayloadSerializer.Deserialize<DeviceStatusUpdate>(message.Payload);
                    ApplyDeviceStatus(status);
                    break;
                }
                case MessageCode.DeviceListChanged:
                {
                    DeviceListUpdate list = CompressedPayloadSerializer.Deserialize<DeviceListUpdate>(message.Payload);
                    ApplyDeviceList(list);
                    break;
                }
                // Reads no payload. It only calls Set on the keepAliveSignal field, which code
                // elsewhere in this class can observe.
                case MessageCode.KeepAlive:
                {
                    keepAliveSignal.Set();
                    break;
                }
                case MessageCode.ItemsMoved:
                {
                    ItemsMovedResponse moved = CompressedPayloadSerializer.Deserialize<ItemsMovedResponse>(message.Payload);
                    // The moved item ids and the target id go straight to MoveItems, with no
                    // status check.
                    MoveItems(moved.ItemIds, moved.TargetId);
                    break;
                }
                // Status 1 shows one text and any other value another. Nothing else changes.
                case MessageCode.TestEmailSent:
                {
                    if (CompressedPayloadSerializer.Deserialize<StatusResponse>(message.Payload).Status == 1)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040958143));
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040958155));
                    }
                    break;
                }
                // Copies six option values onto CurrentDomainProperties on the receiving thread.
                // Each one is overwritten whether or not it changed, and no dialog or callback is
                // involved.
                case MessageCode.DomainOptionsLoaded:
                {
                    DomainOptionsResponse options = CompressedPayloadSerializer.Deserialize<DomainOptionsResponse>(message.Payload);
                    CurrentDomainProperties.ConnectionCommentEnabled = options.ConnectionCommentEnabled;
                    CurrentDomainProperties.ConnectionLogEnabled = options.ConnectionLogEnabled;
                    CurrentDomainProperties.StrongPasswordPolicyEnabled = options.StrongPasswordPolicyEnabled;
                    CurrentDomainProperties.MustChangePasswordNextLogin = options.MustChangePasswordNextLogin;
                    CurrentDomainProperties.NotificationEmail = options.NotificationEmail;
                    CurrentDomainProperties.RequireInfoForAssistanceRequest = options.RequireInfoForAssistanceRequest;
                    break;
                }
                case MessageCode.DevicePropertiesLoaded:
                {
                    DevicePropertiesCallback properties = new DevicePropertiesCallback();
                    properties.Owner = this;
                    properties.Response = CompressedPayloadSerializer.Deserialize<DevicePropertiesResponse>(message.Payload);
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(properties.Apply), new object[] { });
                    break;
                }
                case MessageCode.SessionChanged:
                {
                    SessionUpdate session = CompressedPayloadSerializer.Deserialize<SessionUpdate>(message.Payload);
                    ApplySessionUpdate(session);
                    break;
                }
                case MessageCode.DeviceGroupsLoaded:
                {
                    DeviceGroupCallback deviceGroups = new DeviceGroupCallback();
                    deviceGroups.Owner = this;
                    deviceGroups.Response = CompressedPayloadSerializer.Deserialize<DeviceGroupResponse>(message.Payload);
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(deviceGroups.Apply), new object[] { });
                    break;
                }
                case MessageCode.ConnectionChanged:
                {
                    ConnectionUpdate connection = CompressedPayloadSerializer.Deserialize<ConnectionUpdate>(message.Payload);
                    ApplyConnectionUpdate(connection);
                    break;
                }
                // Here Status 0 selects the first text and every other value the second, the
                // reverse of the cases that test for 1.
                case MessageCode.EmailVerificationSent:
                {
                    if (CompressedPayloadSerializer.Deserialize<EmailVerificationResponse>(message.Payload).Status == 0)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040970194));
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040970229));
                    }
                    break;
                }
                // Sets Domain and then seven address and license fields on
                // CurrentDomainProperties, all on the receiving thread. ApplyFeatures is called
                // last with the feature data from the payload.
                case MessageCode.DomainInfoLoaded:
                {
                    DomainInfoResponse info = CompressedPayloadSerializer.Deserialize<DomainInfoResponse>(message.Payload);
                    Domain = info.Domain;
                    CurrentDomainProperties.City = info.City;
                    CurrentDomainProperties.CompanyName = info.CompanyName;
                    CurrentDomainProperties.Address = info.Address;
                    CurrentDomainProperties.Country = info.Country;
                    CurrentDomainProperties.State = info.State;
                    CurrentDomainProperties.Zip = info.Zip;
                    CurrentDomainProperties.UbiquityLicenseStatus = info.LicenseStatus;
                    CurrentDomainProperties.ApplyFeatures(info.Features);
                    break;
                }
                case MessageCode.ApiKeyCreated:
                {
                    ApiKeyCallback apiKey = new ApiKeyCallback();
                    apiKey.Owner = this;
                    apiKey.Response = CompressedPayloadSerializer.Deserialize<ApiKeyResponse>(message.Payload);
                    if (apiKey.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(apiKey.Apply), new object[] { });
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040972294));
                    }
                    break;
                }
                // Status 0 shows a dialog and returns early. Any other status queues
                // profile.Apply.
                case MessageCode.ProfileSaved:
                {
                    ProfileCallback profile = new ProfileCallback();
                    profile.Owner = this;
                    profile.Response = CompressedPayloadSerializer.Deserialize<ProfileResponse>(message.Payload);
                    if (profile.Response.Status == 0)
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040958660));
                        return;
                    }
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(profile.Apply), new object[] { });
                    break;
                }
                case MessageCode.GroupMoved:
                {
                    GroupMoveCallback groupMove = new GroupMoveCallback();
                    groupMove.Owner = this;
                    groupMove.Response = CompressedPayloadSerializer.Deserialize<GroupMoveResponse>(message.Payload);
                    if (groupMove.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(groupMove.Apply), new object[] { });
                    }
                    else
                    {
                        ConfirmDialog.ShowMessage(StringLookup.Get(-1040971844));
                    }
                    break;
                }
                case MessageCode.TagSaved:
                {
                    TagCallback tag = new TagCallback();
                    tag.Owner = this;
                    tag.Response = CompressedPayloadSerializer.Deserialize<TagResponse>(message.Payload);
                    if (tag.Response.Status == 1)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(tag.Apply), new object[] { });
                    }
                    break;
                }
                // Connected and ConnectedWithWarnings use the default image. Failed and any
                // unlisted result use Hand.
                case MessageCode.ConnectionTested:
                {
                    switch (CompressedPayloadSerializer.Deserialize<ConnectionTestResponse>(message.Payload).Result)
                    {
                        case ConnectionTestResult.Connected:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959145));
                            break;
                        case ConnectionTestResult.ConnectedWithWarnings:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959377));
                            break;
                        case ConnectionTestResult.Failed:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959396), MessageBoxImage.Hand);
                            break;
                        default:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959435), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                // On Success the local user item is updated and a summary dialog is shown. On any
                // other status the item's edits are rolled back with RevertChanges and an error
                // for that status is shown.
                case MessageCode.UserUpdated:
                {
                    UserUpdateResponse update = CompressedPayloadSerializer.Deserialize<UserUpdateResponse>(message.Payload);
                    // FirstOrDefault with ?. yields null when DirectoryViewModel is empty, unlike
                    // the [0] index used in the folder cases. A user id with no match also leaves
                    // user null.
                    UserAccountItem user = DirectoryViewModel.FirstOrDefault()?.FindDescendant<UserAccountItem>(update.UserId);
                    if (update.Status == UserUpdateStatus.Success)
                    {
                        // The summary starts with a fixed text and a line break. A second line is
                        // added only when the email changed to a non-blank value.
                        StringBuilder text = new StringBuilder(StringLookup.Get(-1040958185));
                        text.AppendLine();
                        if (update.EmailChanged && !string.IsNullOrWhiteSpace(update.Email))
                        {
                            // The wording depends on whether the edited user is the signed-in
                            // account, that is, whether UserId equals AccountID.
                            if (update.UserId == AccountID)
                            {
                                text.AppendLine(StringLookup.Get(-1040960979));
                            }
                            else
                            {
                                text.AppendLine(StringLookup.Get(-1040957957));
                            }
                        }
                        if (user != null)
                        {
                            if (update.NameChanged && !string.IsNullOrEmpty(update.Name))
                            {
                                user.Name = update.Name;
                                return;
                            }
                            // A password reset clears both local password fields. No new password
                            // is read from the payload.
                            if (update.PasswordReset)
                            {
                                user.Password = string.Empty;
                                user.ConfirmPassword = string.Empty;
                            }
                            // Each gated field is written to both the editable property and its
                            // Current counterpart, so the two hold the same value afterwards.
                            if (update.ExpirationChanged)
                            {
                                user.ExpirationTime = user.CurrentExpirationTime = update.ExpirationTime;
                            }
                            // A changed email also sets IsEmailActivated to false for the new
                            // address.
                            if (update.EmailChanged)
                            {
                                user.EMail = user.CurrentEmail = update.Email;
                                user.IsEmailActivated = false;
                            }
                            if (update.FirstNameChanged)
                            {
                                user.FirstName = user.CurrentFirstName = update.FirstName;
                            }
                            if (update.LastNameChanged)
                            {
                                user.LastName = user.CurrentLastName = update.LastName;
                            }
                            if (update.PhoneChanged)
                            {
                                user.Phone = user.CurrentPhone = update.Phone;
                            }
                            // These three flags are copied on every successful update, whether or
                            // not they changed, unlike the fields above that depend on their
                            // Changed flags.
                            user.MustChangePasswordNextLogin = user.CurrentMustChangePasswordNextLogin = update.MustChangePassword;
                            user.ForceTwoFactorActivation = user.CurrentForceTwoFactorActivation = update.ForceTwoFactor;
                            user.CanReceiveAssistanceRequest = user.CurrentCanReceiveAssistanceRequest = update.CanReceiveAssistance;
                            // When the edited item is the signed-in account, LoggedUser and
                            // UserName take the item's new display name and login name.
                            if (user.ID == AccountID)
                            {
                                LoggedUser = user.UserDisplayName;
                                UserName = user.Name;
                            }
                        }
                        // The summary dialog is shown whether or not the user was found in the
                        // tree.
                        ConfirmDialog.ShowMessage(text.ToString());
                        break;
                    }
                    // RevertChanges runs before the error dialog, and only when the user item was
                    // found.
                    user?.RevertChanges();
                    switch (update.Status)
                    {
                        case UserUpdateStatus.NameInUse:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958050), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.EmailInUse:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958378), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.LicenseLimit:
                            // The SupportInfo contact text is appended after the looked-up limit
                            // message.
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958440) + SupportInfo.GetContactText(), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.InvalidEmail:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958218), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.WeakPassword:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040958280), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.InvalidName:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040957597), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.NotAllowed:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040957662), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.UserNotFound:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040957449), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.PasswordReused:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040957539), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.InvalidPhone:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040957897), MessageBoxImage.Hand);
                            break;
                        case UserUpdateStatus.InvalidExpiration:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040957704), MessageBoxImage.Hand);
                            break;
                        default:
                            ConfirmDialog.ShowMessage(StringLookup.Get(-1040959115), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                // Acts only while SignedIn is false. When it is true, the message is ignored here
                // and only reaches the forwarding check.
                case MessageCode.SessionClosed:
                {
                    SessionClosedResponse closed = CompressedPayloadSerializer.Deserialize<SessionClosedResponse>(message.Payload);
                    if (!SignedIn)
                    {
                        // Reconnect connects again with the current settings. AccountRemoved
                        // resets the account and sets LastServerError. Any other reason only
                        // resets the account.
                        switch (closed.Reason)
                        {
                            case CloseReason.Reconnect:
                                ConnectWithCurrentSettings();
                                break;
                            case CloseReason.AccountRemoved:
                                ResetAccount();
                                LastServerError = StringLookup.Get(-1040970014);
                                break;
                            default:
                                ResetAccount();
                                break;
                        }
                    }
                    break;
                }
                // The device is fetched by DeviceId and kept on the callback. If there is none,
                // the method returns early and skips the forwarding check.
                case MessageCode.AssistanceRequestChanged:
                {
                    AssistanceRequestCallback assistance = new AssistanceRequestCallback();
                    assistance.Owner = this;
                    assistance.Response = CompressedPayloadSerializer.Deserialize<AssistanceRequestResponse>(message.Payload);
                    assistance.Device = ExecuteOnUiThread(assistance.Response.DeviceId);
                    if (assistance.Device == null)
                    {
                        return;
                    }
                    DeviceStatusItem info = assistance.Device.DeviceInfo;
                    DateTimeOffset? openedAt;
                    // PayloadSerializer.EmptyDate marks a missing date. A matching value gives a
                    // null RequestAssistanceDateOpen, and any other value is combined with the
                    // sent offset into a DateTimeOffset.
                    if (assistance.Response.OpenedAt.Value != PayloadSerializer.EmptyDate)
                    {
                        openedAt = new DateTimeOffset(assistance.Response.OpenedAt.Value, assistance.Response.OpenedAt.Offset);
                    }
                    else
                    {
                        openedAt = null;
                    }
                    // The date, name, contact information and description are written to
                    // DeviceInfo on the receiving thread before RefreshAssistanceRequests is
                    // called.
                    info.RequestAssistanceDateOpen = openedAt;
                    assistance.Device.DeviceInfo.RequestAssistanceName = assistance.Response.Name;
                    assistance.Device.DeviceInfo.RequestAssistanceContactInformation = assistance.Response.ContactInformation;
                    assistance.Device.DeviceInfo.RequestAssistanceDescription = assistance.Response.Description;
                    RefreshAssistanceRequests();
                    // Checked after the new values are stored and the request list refreshed. A
                    // message with Notify false updates the device without queuing Apply.
                    if (assistance.Response.Notify && assistance.Device.DeviceInfo.IsAssistanceRequested)
                    {
                        AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(assistance.Apply), new object[] { });
                    }
                    break;
                }
                case MessageCode.DeviceCommandCompleted:
                {
                    // MessageCallback is created before the device lookup, so it is simply
                    // discarded if the device is missing.
                    MessageCallback notice = new MessageCallback();
                    DeviceCommandResponse command = CompressedPayloadSerializer.Deserialize<DeviceCommandResponse>(message.Payload);
                    DeviceListItem device = ExecuteOnUiThread(command.DeviceId);
                    if (device == null)
                    {
                        return;
                    }
                    // The device name from DeviceInfo follows a prefix chosen by Result. Completed
                    // uses Asterisk, while Rejected and any other result use Hand.
                    switch (command.Result)
                    {
                        case CommandResult.Completed:
                        {
                            notice.Text = StringLookup.Get(-1040973019) + device.DeviceInfo.Name;
                            notice.Image = MessageBoxImage.Asterisk;
                            break;
                        }
                        case CommandResult.Rejected:
                        {
                            notice.Text = StringLookup.Get(-1040973036) + device.DeviceInfo.Name;
                            notice.Image = MessageBoxImage.Hand;
                            break;
                        }
                        default:
                        {
                            notice.Text = StringLookup.Get(-1040972881) + device.DeviceInfo.Name;
                            notice.Image = MessageBoxImage.Hand;
                            break;
                        }
                    }
                    // Only Show is queued. The text and image are filled in on the receiving
                    // thread first.
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(notice.Show), new object[] { });
                    break;
                }
                default:
                    break;
            }
            // Runs after every case that breaks, including handled codes and the empty default.
            // Cases that return never get here. A message is raised only when its SourceId matches
            // no device in serverProtocol and at least one handler is attached.
            if (serverProtocol.FindDevice(message.Header.SourceId) == null && UnhandledMessageReceived != null)
            {
                // Handlers receive this view model as sender and a new ServerMessageEventArgs
                // wrapping the same message object.
                UnhandledMessageReceived.Invoke(this, new ServerMessageEventArgs() { Message = message });
            }
        }
    }
}
