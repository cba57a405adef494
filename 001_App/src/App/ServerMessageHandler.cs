/*
 * Turns each message arriving from the server into effects on the client. HandleMessage reads the
 * envelope's header type and decodes the body with either Serializer.Deserialize or
 * PayloadReader.Read. It then does one of three things: shows a message box, updates shared
 * view-model and domain state in place, or wraps the reply in a small action object whose Apply is
 * queued on the dispatcher returned by AppEnvironment.GetDispatcher(). Most replies carry an
 * integer Result or a status enum that chooses between a success path and localized texts from
 * StringResources. Sign-in, session and redirect replies drive the connection through
 * ClearSession, LoadSession, EndSession, FollowRedirect and ServerProtocol.Disconnect. After the
 * switch, a message whose header device id is unknown to protocol is raised again through
 * MessageReceived.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace App {
    internal sealed partial class ServerMessageHandler : INotifyPropertyChanged, IServerEventSink, IEventSource {

        /// <summary>
        /// Has the shape of an event handler, taking the sender and MessageEventArgs. Work done
        /// directly inside a case runs on the thread that raised the event. Apply methods of action
        /// objects run later on the dispatcher, because BeginInvoke only queues them and returns at
        /// once. Cases that use return instead of break skip the MessageReceived forwarding at the
        /// end of this method.
        /// </summary>
        public void HandleMessage(object sender, MessageEventArgs e) {
            // Only the envelope is used from the event arguments, and that same envelope object is
            // passed on if the message is forwarded at the end.
            MessageEnvelope envelope = e.Envelope;
            // The header type alone selects the branch. A type with no matching case goes straight
            // to the forwarding check after the switch.
            MessageType type = envelope.Header.Type;
            switch (type) {
                case MessageType.DomainPolicySaved: {
                    // Result 1 means the policy was saved. Any other value, such as 0, gets the
                    // single failure text.
                    if (Serializer.Deserialize<ResultReply>(envelope.Body).Result == 1) {
                        MessageBoxes.Show(StringResources.Get(-2001872679));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001872883));
                    break;
                }
                case MessageType.AccountUpdated: {
                    // The reply carries the outcome of an account edit: a status, the account id,
                    // a change flag per field and the new values.
                    AccountUpdateReply reply = Serializer.Deserialize<AccountUpdateReply>(envelope.Body);
                    // The account view model is looked up in the first directory root. It is null
                    // when there is no root or no item with reply.AccountId, and then the steps
                    // below only show messages.
                    AccountViewModel account = DirectoryViewModel.FirstOrDefault()?.FindItem<AccountViewModel>(reply.AccountId);
                    if (reply.Status == AccountUpdateStatus.Success) {
                        // The success text starts with a fixed heading, then AppendLine adds a
                        // line break, and at most one more line may follow below.
                        StringBuilder details = new StringBuilder(StringResources.Get(-2001872853));
                        details.AppendLine();
                        // The extra line is added only when the email changed to a non-blank
                        // address. Which text is used depends on whether the edited account is the
                        // signed-in one, compared through AccountID.
                        if (reply.EmailChanged && !string.IsNullOrWhiteSpace(reply.Email)) {
                            if (reply.AccountId == AccountID) {
                                details.AppendLine(StringResources.Get(-2001872395));
                            } else {
                                details.AppendLine(StringResources.Get(-2001872817));
                            }
                        }
                        if (account != null) {
                            if (reply.NameChanged && !string.IsNullOrEmpty(reply.Name)) {
                                account.Name = reply.Name;
                                return;
                            }
                            // After a confirmed password change, both password fields on the view
                            // model are emptied so the typed value is no longer held there.
                            if (reply.PasswordChanged) {
                                account.Password = string.Empty;
                                account.ConfirmPassword = string.Empty;
                            }
                            if (reply.ExpirationChanged) {
                                // The expiration may be null. It is written to both the Current
                                // baseline and the editable value, so the two agree after the
                                // confirmed save.
                                DateTime? expiration = reply.ExpirationTime;
                                account.CurrentExpirationTime = expiration;
                                account.ExpirationTime = expiration;
                            }
                            if (reply.EmailChanged) {
                                // The new address goes into both the edited and the Current
                                // property, and the account is marked as not email-activated.
                                account.EMail = account.CurrentEmail = reply.Email;
                                account.IsEmailActivated = false;
                            }
                            // First name, last name and phone follow the same pattern as email:
                            // only flagged fields are copied, each into its edited and Current
                            // property.
                            if (reply.FirstNameChanged) {
                                account.FirstName = account.CurrentFirstName = reply.FirstName;
                            }
                            if (reply.LastNameChanged) {
                                account.LastName = account.CurrentLastName = reply.LastName;
                            }
                            if (reply.PhoneChanged) {
                                account.Phone = account.CurrentPhone = reply.Phone;
                            }
                            // These three settings are copied on every successful reply, with no
                            // change flag. Afterwards they always match the server's values.
                            account.MustChangePasswordNextLogin = account.CurrentMustChangePasswordNextLogin = reply.MustChangePasswordNextLogin;
                            account.ForceTwoFactorActivation = account.CurrentForceTwoFactorActivation = reply.ForceTwoFactorActivation;
                            account.CanReceiveAssistanceRequest = account.CurrentCanReceiveAssistanceRequest = reply.CanReceiveAssistanceRequest;
                            // When the edited account is the signed-in one, the displayed user and
                            // UserName are refreshed from the updated view model.
                            if (account.ID == AccountID) {
                                LoggedUser = account.UserDisplayName;
                                UserName = account.Name;
                            }
                        }
                        // The details text is shown whenever the status is Success, whether or not
                        // a view model was found.
                        MessageBoxes.Show(details.ToString());
                        break;
                    }
                    // On any non-success status, pending edits on the view model are discarded
                    // with ResetChanges before the error is reported. The ?. skips this step when
                    // the account was not found.
                    account?.ResetChanges();
                    // Each listed failure status has its own text shown with the Hand icon. Failed
                    // and any unlisted value share the generic text.
                    switch (reply.Status) {
                        case AccountUpdateStatus.NameInUse:
                            MessageBoxes.Show(StringResources.Get(-2001868894), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.EmailInUse:
                            MessageBoxes.Show(StringResources.Get(-2001868822), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.ServerError:
                            // For ServerError, the support contact text from
                            // SupportText.ContactInfo is appended directly after the resource
                            // text.
                            MessageBoxes.Show(StringResources.Get(-2001869024) + SupportText.ContactInfo(), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidName:
                            MessageBoxes.Show(StringResources.Get(-2001868982), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidPassword:
                            MessageBoxes.Show(StringResources.Get(-2001869184), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidEmail:
                            MessageBoxes.Show(StringResources.Get(-2001869113), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidPhone:
                            MessageBoxes.Show(StringResources.Get(-2001869306), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.WeakPassword:
                            MessageBoxes.Show(StringResources.Get(-2001869237), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.InvalidExpiration:
                            MessageBoxes.Show(StringResources.Get(-2001869403), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.AccessDenied:
                            MessageBoxes.Show(StringResources.Get(-2001869557), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.LastAdministrator:
                            MessageBoxes.Show(StringResources.Get(-2001869504), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.NotFound:
                            MessageBoxes.Show(StringResources.Get(-2001869619), MessageBoxImage.Hand);
                            break;
                        case AccountUpdateStatus.Failed:
                        default:
                            MessageBoxes.Show(StringResources.Get(-2001869732), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                case MessageType.SupportRequestResult: {
                    // Sent and Queued are reported with the default icon. Refused, Failed and any
                    // other outcome are shown with Hand.
                    switch (Serializer.Deserialize<SupportRequestReply>(envelope.Body).Outcome) {
                        case RequestOutcome.Sent:
                            MessageBoxes.Show(StringResources.Get(-2001869702));
                            break;
                        case RequestOutcome.Queued:
                            MessageBoxes.Show(StringResources.Get(-2001870014));
                            break;
                        case RequestOutcome.Refused:
                            MessageBoxes.Show(StringResources.Get(-2001869965), MessageBoxImage.Hand);
                            break;
                        case RequestOutcome.Failed:
                        default:
                            MessageBoxes.Show(StringResources.Get(-2001870180), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                case MessageType.DomainDeleted: {
                    // The action object holds the handler and the decoded reply, so its Apply,
                    // queued with BeginInvoke, has everything it needs when it runs later on the
                    // dispatcher. Many cases below repeat this pattern.
                    DomainDeletedAction action = new DomainDeletedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<DomainDeletedReply>(envelope.Body);
                    // Result 0 reports the failure and returns. Any other value, not only 1,
                    // queues the deletion.
                    if (action.Reply.Result == 0) {
                        MessageBoxes.Show(StringResources.Get(-2001870445));
                        return;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.SettingsChanged: {
                    // Settings changes are applied with no result check. License info, schedule
                    // updates, events, alerts and added items below work the same way.
                    SettingsChangedAction action = new SettingsChangedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<SettingsChangedReply>(envelope.Body);
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.Notice: {
                    // Notices are shown at once through ShowNotice with the reply's title and
                    // text, not through an action object.
                    NoticeReply reply = Serializer.Deserialize<NoticeReply>(envelope.Body);
                    ShowNotice(reply.Title, reply.Text);
                    break;
                }
                case MessageType.ReportSent: {
                    ReportSentAction action = new ReportSentAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ReportSentReply>(envelope.Body);
                    // Only Result 1 applies the sent report; any other value shows a failure text.
                    if (action.Reply.Result == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001866787));
                    break;
                }
                case MessageType.ImportResult: {
                    ImportResultAction action = new ImportResultAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ImportResultReply>(envelope.Body);
                    // Only Result 1 is applied. Every other value is dropped without any message.
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ExportResult: {
                    ExportResultAction action = new ExportResultAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ExportResultReply>(envelope.Body);
                    // Only Result 1 applies the export; other values show a failure text.
                    if (action.Reply.Result == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001867501));
                    break;
                }
                case MessageType.LicenseInfo: {
                    LicenseInfoAction action = new LicenseInfoAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<LicenseInfoReply>(envelope.Body);
                    // License info is always queued, whatever the reply contains.
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.AssistanceRequest: {
                    AssistanceRequestAction action = new AssistanceRequestAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<AssistanceRequestReply>(envelope.Body);
                    // The reply is tied to a device view. If FindDeviceView finds none, the
                    // message is dropped with return, which also skips the final forwarding.
                    action.Device = FindDeviceView(action.Reply.DeviceId);
                    if (action.Device == null) {
                        return;
                    }
                    DeviceDetails details = action.Device.DeviceInfo;
                    DateTimeOffset? openedAt;
                    // PayloadReader.EmptyDate marks a missing open time, and a reply carrying it
                    // leaves RequestAssistanceDateOpen null. Otherwise the time and its offset are
                    // combined into a DateTimeOffset. That constructor throws ArgumentException if
                    // the offset is not whole minutes or does not fit the DateTime's Kind, for
                    // example a Utc time with a nonzero offset.
                    if (action.Reply.OpenedAt.Time != PayloadReader.EmptyDate) {
                        openedAt = new DateTimeOffset(action.Reply.OpenedAt.Time, action.Reply.OpenedAt.Offset);
                    } else {
                        openedAt = null;
                    }
                    details.RequestAssistanceDateOpen = openedAt;
                    // Name, contact information and description are copied onto the device details
                    // before UpdateAssistanceRequests runs, so the refresh sees the new request.
                    action.Device.DeviceInfo.RequestAssistanceName = action.Reply.Name;
                    action.Device.DeviceInfo.RequestAssistanceContactInformation = action.Reply.ContactInformation;
                    action.Device.DeviceInfo.RequestAssistanceDescription = action.Reply.Description;
                    // Runs on the receiving thread for every reply whose device was found, even
                    // when no notification follows.
                    UpdateAssistanceRequests();
                    // A notification is queued only when the reply asks for one and the details
                    // still report an assistance request. For example, Notify true with
                    // IsAssistanceRequested false updates the data silently.
                    if (!action.Reply.Notify || !action.Device.DeviceInfo.IsAssistanceRequested) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.DeviceCommandResult: {
                    // This action gets no Handler or Reply. It receives only a finished message
                    // and an icon.
                    DeviceCommandResultAction action = new DeviceCommandResultAction();
                    DeviceCommandResultReply reply = Serializer.Deserialize<DeviceCommandResultReply>(envelope.Body);
                    // The device may be unknown. The ?. then yields null, and concatenation treats
                    // null as empty, so the message is just the resource text with no device name.
                    DeviceViewModel device = FindDeviceView(reply.DeviceId);
                    // Succeeded uses the Asterisk icon. Refused, Failed and any other outcome use
                    // Hand, each with its own text.
                    switch (reply.Outcome) {
                        case CommandOutcome.Succeeded:
                            action.Message = StringResources.Get(-2001868404) + device?.DeviceInfo.Name;
                            action.Icon = MessageBoxImage.Asterisk;
                            break;
                        case CommandOutcome.Refused:
                            action.Message = StringResources.Get(-2001868357) + device?.DeviceInfo.Name;
                            action.Icon = MessageBoxImage.Hand;
                            break;
                        case CommandOutcome.Failed:
                        default:
                            action.Message = StringResources.Get(-2001868542) + device?.DeviceInfo.Name;
                            action.Icon = MessageBoxImage.Hand;
                            break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.DomainInfo: {
                    DomainInfoReply reply = Serializer.Deserialize<DomainInfoReply>(envelope.Body);
                    // Domain identity and descriptive fields are written straight into Domain and
                    // CurrentDomainProperties on the receiving thread.
                    Domain = reply.Domain;
                    CurrentDomainProperties.City = reply.City;
                    CurrentDomainProperties.CompanyName = reply.CompanyName;
                    CurrentDomainProperties.Address = reply.Address;
                    CurrentDomainProperties.Country = reply.Country;
                    CurrentDomainProperties.State = reply.State;
                    CurrentDomainProperties.Zip = reply.Zip;
                    CurrentDomainProperties.UbiquityLicenseStatus = reply.UbiquityLicenseStatus;
                    CurrentDomainProperties.DomainExpirationTime = reply.DomainExpirationTime;
                    // The feature set is passed whole to UpdateFeatures rather than copied field
                    // by field.
                    CurrentDomainProperties.UpdateFeatures(reply.Features);
                    // Listeners are notified only after every field above is assigned, so they
                    // read a complete snapshot of the domain. The second argument is null for this
                    // kind.
                    serverMessageRaised.Invoke(ServerMessageKind.DomainInfo, null);
                    break;
                }
                case MessageType.DomainPolicy: {
                    // Policy flags and notification addresses overwrite the current values. No
                    // dialog, dispatch or notification follows.
                    DomainPolicyReply reply = Serializer.Deserialize<DomainPolicyReply>(envelope.Body);
                    CurrentDomainProperties.ConnectionCommentEnabled = reply.ConnectionCommentEnabled;
                    CurrentDomainProperties.ConnectionLogEnabled = reply.ConnectionLogEnabled;
                    CurrentDomainProperties.StrongPasswordPolicyEnabled = reply.StrongPasswordPolicyEnabled;
                    CurrentDomainProperties.MustChangePasswordNextLogin = reply.MustChangePasswordNextLogin;
                    CurrentDomainProperties.AssistanceRequestNotificationEmail = reply.AssistanceRequestNotificationEmail;
                    CurrentDomainProperties.RequireInfoForAssistanceRequest = reply.RequireInfoForAssistanceRequest;
                    CurrentDomainProperties.AccountingNotificationEmail = reply.AccountingNotificationEmail;
                    break;
                }
                case MessageType.SupportPasswordChanged: {
                    ResultReply reply = Serializer.Deserialize<ResultReply>(envelope.Body);
                    // Result 1 is success: a confirmation is shown and RefreshSettings reloads the
                    // settings.
                    if (reply.Result == 1) {
                        MessageBoxes.Show(StringResources.Get(-2001864795));
                        RefreshSettings();
                        break;
                    }
                    // Any other Result is cast to PasswordChangeError. A value that matches no
                    // listed member lands in the default branch with the generic Hand text.
                    // Unchanged, Expired, Pending, AlreadyUsed and NotAllowed use the overload
                    // without an icon.
                    switch ((PasswordChangeError)reply.Result) {
                        case PasswordChangeError.PasswordsDoNotMatch:
                            MessageBoxes.Show(StringResources.Get(-2001864759), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeError.InvalidPattern:
                            MessageBoxes.Show(StringResources.Get(-2001864899), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeError.WrongPassword:
                            MessageBoxes.Show(StringResources.Get(-2001864835), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeError.LicenseRequired:
                            // LicenseRequired appends the product web address from the localized
                            // app resources to the message.
                            MessageBoxes.Show(StringResources.Get(-2001871625) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                            break;
                        case PasswordChangeError.TooShort:
                            MessageBoxes.Show(StringResources.Get(-2001865038), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeError.TooLong:
                            MessageBoxes.Show(StringResources.Get(-2001865190), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeError.Unchanged:
                            MessageBoxes.Show(StringResources.Get(-2001865133));
                            break;
                        case PasswordChangeError.AccessDenied:
                            MessageBoxes.Show(StringResources.Get(-2001865094), MessageBoxImage.Hand);
                            break;
                        case PasswordChangeError.Expired:
                            MessageBoxes.Show(StringResources.Get(-2001865293));
                            break;
                        case PasswordChangeError.Pending:
                            MessageBoxes.Show(StringResources.Get(-2001865251));
                            break;
                        case PasswordChangeError.AlreadyUsed:
                            MessageBoxes.Show(StringResources.Get(-2001865470));
                            break;
                        case PasswordChangeError.NotAllowed:
                            MessageBoxes.Show(StringResources.Get(-2001865428));
                            break;
                        case PasswordChangeError.Unknown:
                        default:
                            MessageBoxes.Show(StringResources.Get(-2001865578), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                case MessageType.DeviceList:
                    // List replies are decoded and passed to their Process methods on the
                    // receiving thread, unlike the actions that are queued on the dispatcher.
                    ProcessDeviceList(Serializer.Deserialize<DeviceListReply>(envelope.Body));
                    break;
                case MessageType.GroupList:
                    ProcessGroupList(Serializer.Deserialize<GroupListReply>(envelope.Body));
                    break;
                case MessageType.UserList:
                    ProcessUserList(Serializer.Deserialize<UserListReply>(envelope.Body));
                    break;
                case MessageType.Acknowledge:
                    // No body is decoded for Acknowledge; the case only sets the acknowledged
                    // signal.
                    acknowledged.Set();
                    break;
                case MessageType.PolicyList:
                    ProcessPolicyList(Serializer.Deserialize<PolicyListReply>(envelope.Body));
                    break;
                case MessageType.TestMailResult: {
                    // Only MailStatus.Failed shows the failure text. Every other status is
                    // reported with the success text.
                    if (Serializer.Deserialize<TestMailReply>(envelope.Body).Status == MailStatus.Failed) {
                        MessageBoxes.Show(StringResources.Get(-2001865844));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001865815));
                    break;
                }
                case MessageType.SessionState: {
                    SessionStateReply reply = Serializer.Deserialize<SessionStateReply>(envelope.Body);
                    // Session state is acted on only while SignedIn is false. After sign-in, these
                    // replies change nothing.
                    if (!SignedIn) {
                        switch (reply.Status) {
                            // Restored resumes the session. Expired ends it and leaves an error
                            // text, and any other status just ends it.
                            case SessionStatus.Restored:
                                RestoreSession();
                                break;
                            case SessionStatus.Expired:
                                EndSession();
                                // Because this is set after EndSession, LastServerError ends up
                                // holding this text whatever EndSession did to it.
                                LastServerError = StringResources.Get(-2001865776);
                                break;
                            default:
                                EndSession();
                                break;
                        }
                    }
                    break;
                }
                case MessageType.DeviceAdded: {
                    DeviceAddedAction action = new DeviceAddedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<DeviceAddedReply>(envelope.Body);
                    // A positive AddedCount applies the action. With 0 added, Error selects the
                    // text shown.
                    if (action.Reply.AddedCount > 0) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    // Each AddDeviceError has its own text. Pending uses the overload without an
                    // icon. None, Unknown and unlisted values share the generic Hand text, so a
                    // reply with nothing added and Error None still reports a failure.
                    switch (action.Reply.Error) {
                        case AddDeviceError.AlreadyRegistered:
                            MessageBoxes.Show(StringResources.Get(-2001871224), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.Pending:
                            MessageBoxes.Show(StringResources.Get(-2001871108));
                            break;
                        case AddDeviceError.InvalidKey:
                            MessageBoxes.Show(StringResources.Get(-2001871284), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.KeyExpired:
                            MessageBoxes.Show(StringResources.Get(-2001871483), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.KeyInUse:
                            MessageBoxes.Show(StringResources.Get(-2001871380), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.NotFound:
                            MessageBoxes.Show(StringResources.Get(-2001871559), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.AccessDenied:
                            MessageBoxes.Show(StringResources.Get(-2001871502), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.Offline:
                            MessageBoxes.Show(StringResources.Get(-2001871694), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.LicenseLimit:
                            // Reuses the same license text and product web suffix as
                            // PasswordChangeError.LicenseRequired.
                            MessageBoxes.Show(StringResources.Get(-2001871625) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.InvalidName:
                            MessageBoxes.Show(StringResources.Get(-2001871934), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.VersionNotSupported:
                            MessageBoxes.Show(StringResources.Get(-2001871878), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.Timeout:
                            MessageBoxes.Show(StringResources.Get(-2001872030), MessageBoxImage.Hand);
                            break;
                        case AddDeviceError.None:
                        case AddDeviceError.Unknown:
                        default:
                            MessageBoxes.Show(StringResources.Get(-2001872197), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                case MessageType.DomainState: {
                    DomainStateAction action = new DomainStateAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<DomainStateReply>(envelope.Body);
                    // Active 1 applies the domain state. Any other value queues OnDomainInactive
                    // instead, so both outcomes run on the dispatcher.
                    if (action.Reply.Active == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(OnDomainInactive));
                    break;
                }
                case MessageType.PasswordChanged: {
                    // Result 1 confirms with the Asterisk icon and refreshes settings. Other
                    // values show a warning with Exclamation and leave settings as they are.
                    if (PayloadReader.Read<PasswordChangedReply>(envelope.Body).Result == 1) {
                        MessageBoxes.Show(StringResources.Get(-2001872156), MessageBoxImage.Asterisk);
                        RefreshSettings();
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001872365), MessageBoxImage.Exclamation);
                    break;
                }
                case MessageType.ServerMessage: {
                    ServerMessageReply reply = PayloadReader.Read<ServerMessageReply>(envelope.Body);
                    // Level 1 selects the Exclamation icon, and every other level, such as 0 or 2,
                    // selects Asterisk. The text comes straight from the reply, not from
                    // StringResources.
                    MessageBoxes.Show(reply.Text, reply.Level == 1 ? MessageBoxImage.Exclamation : MessageBoxImage.Asterisk);
                    break;
                }
                case MessageType.ScheduleUpdated: {
                    ScheduleUpdatedAction action = new ScheduleUpdatedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ScheduleUpdatedReply>(envelope.Body);
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ItemRenamed: {
                    ItemRenamedReply reply = PayloadReader.Read<ItemRenamedReply>(envelope.Body);
                    // Result 1 renames the computer found by ItemId in the first directory root,
                    // and does nothing if it is absent. Result 2 shows a warning, and other values
                    // are ignored.
                    if (reply.Result == 1) {
                        ComputerViewModel item = DirectoryViewModel[0].FindItem<ComputerViewModel>(reply.ItemId);
                        if (item == null) {
                            break;
                        }
                        // The rename is applied directly on the receiving thread, not through the
                        // dispatcher.
                        item.Name = reply.Name;
                        break;
                    }
                    if (reply.Result != 2) {
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001872299), MessageBoxImage.Exclamation);
                    break;
                }
                case MessageType.DomainSaved: {
                    ResultReply reply = PayloadReader.Read<ResultReply>(envelope.Body);
                    // Result 1 means the domain was saved. Results 2 and 3 each have their own
                    // text, and every other value shares a final text.
                    if (reply.Result == 1) {
                        // When the save created a new domain, a multi-line confirmation is shown,
                        // navigation back to the start view is queued, and the connection is
                        // dropped.
                        if (IsCreatingDomain) {
                            StringBuilder details = new StringBuilder(StringResources.Get(-2001872507));
                            details.AppendLine();
                            details.AppendLine(StringResources.Get(-2001872467));
                            details.AppendLine(StringResources.Get(-2001872395));
                            MessageBoxes.Show(details.ToString());
                            // Navigation is only queued, so it runs on the dispatcher later and
                            // need not happen before Disconnect below returns.
                            AppEnvironment.GetDispatcher().BeginInvoke(new Action(() => {
                                ControlCenterApp.ActiveMainView.NavigateTo(NavigationTarget.Start);
                            }));
                            ServerProtocol.Disconnect(false);
                            break;
                        }
                        // For an edit of an existing domain, DomainEdit becomes Domain only now
                        // that the server has confirmed the save.
                        Domain = DomainEdit;
                        MessageBoxes.Show(StringResources.Get(-2001872563));
                        break;
                    }
                    if (reply.Result == 2) {
                        MessageBoxes.Show(StringResources.Get(-2001872534));
                        break;
                    }
                    if (reply.Result == 3) {
                        MessageBoxes.Show(StringResources.Get(-2001872747));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001872708));
                    break;
                }
                case MessageType.UserUpdated: {
                    UserUpdatedAction action = new UserUpdatedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<UserUpdatedReply>(envelope.Body);
                    // Only Result 1 applies the user update; other values show a warning with
                    // Exclamation.
                    if (action.Reply.Result == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001870108), MessageBoxImage.Exclamation);
                    break;
                }
                case MessageType.UserCreated: {
                    UserCreatedAction action = new UserCreatedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<UserCreatedReply>(envelope.Body);
                    // Only Result 1 adds the created user; other values show a warning with
                    // Exclamation.
                    if (action.Reply.Result == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001870301), MessageBoxImage.Exclamation);
                    break;
                }
                case MessageType.ZoneRemoved: {
                    ZoneRemovedAction action = new ZoneRemovedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ZoneRemovedReply>(envelope.Body);
                    // Removal replies here and in the similar cases below apply only on Result 1
                    // and ignore any other value without a message.
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.DeviceRenamed: {
                    DeviceRenamedAction action = new DeviceRenamedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<DeviceRenamedReply>(envelope.Body);
                    // Result 0 reports the failure and returns. Any other value queues the view
                    // update and also renames the device record held by protocol.
                    if (action.Reply.Result == 0) {
                        MessageBoxes.Show(StringResources.Get(-2001870236));
                        return;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    // The device record in protocol is renamed on the receiving thread straight
                    // away, while the queued Apply may run later. A device unknown to protocol is
                    // skipped.
                    DeviceInfo device = protocol.FindDevice(action.Reply.DeviceId);
                    if (device == null) {
                        break;
                    }
                    device.DeviceName = action.Reply.Name;
                    break;
                }
                case MessageType.DeviceActivated: {
                    DeviceActivatedAction action = new DeviceActivatedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<DeviceActivatedReply>(envelope.Body);
                    // Only Activated applies. Every other status maps to a Hand text, and
                    // ServerError also appends the support contact info.
                    switch (action.Reply.Status) {
                        case ActivationStatus.Activated:
                            AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                            break;
                        case ActivationStatus.ServerError:
                            MessageBoxes.Show(StringResources.Get(-2001870388) + SupportText.ContactInfo(), MessageBoxImage.Hand);
                            break;
                        case ActivationStatus.InvalidKey:
                            MessageBoxes.Show(StringResources.Get(-2001870359), MessageBoxImage.Hand);
                            break;
                        case ActivationStatus.AlreadyActivated:
                            MessageBoxes.Show(StringResources.Get(-2001870558), MessageBoxImage.Hand);
                            break;
                        case ActivationStatus.LimitReached:
                            MessageBoxes.Show(StringResources.Get(-2001870492), MessageBoxImage.Hand);
                            break;
                        case ActivationStatus.KeyExpired:
                            MessageBoxes.Show(StringResources.Get(-2001870621), MessageBoxImage.Hand);
                            break;
                        case ActivationStatus.Failed:
                        default:
                            MessageBoxes.Show(StringResources.Get(-2001870824), MessageBoxImage.Hand);
                            break;
                    }
                    break;
                }
                case MessageType.GroupsChanged: {
                    GroupsChangedAction action = new GroupsChangedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<GroupsChangedReply>(envelope.Body);
                    // Any nonzero Result, not only 1, applies the group changes. Result 0 is
                    // dropped silently.
                    if (action.Reply.Result == 0) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ItemCreated: {
                    ItemCreatedAction action = new ItemCreatedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ItemIdReply>(envelope.Body);
                    // Result 1 applies the created item; other values show a failure text.
                    if (action.Reply.Result == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001870791));
                    break;
                }
                case MessageType.NetworkUpdated: {
                    NetworkUpdatedAction action = new NetworkUpdatedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<NetworkUpdatedReply>(envelope.Body);
                    // Result 1 applies the network update; other values show a failure text.
                    if (action.Reply.Result == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001866872));
                    break;
                }
                case MessageType.MembershipRemoved: {
                    MembershipRemovedAction action = new MembershipRemovedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<MembershipRemovedReply>(envelope.Body);
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.NetworkRemoved: {
                    NetworkRemovedAction action = new NetworkRemovedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<NetworkRemovedReply>(envelope.Body);
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.AlertRemoved: {
                    AlertRemovedAction action = new AlertRemovedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<AlertRemovedReply>(envelope.Body);
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ScheduleRemoved: {
                    ScheduleRemovedAction action = new ScheduleRemovedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ScheduleRemovedReply>(envelope.Body);
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ReportRemoved: {
                    ReportRemovedAction action = new ReportRemovedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ReportRemovedReply>(envelope.Body);
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.DirectoryContents: {
                    DirectoryContentsAction action = new DirectoryContentsAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<DirectoryContentsReply>(envelope.Body);
                    // When the reply reports Count 0, Memberships and Users are replaced with new
                    // empty lists, so Apply gets empty collections rather than whatever the
                    // decoder left in them.
                    if (action.Reply.Count == 0) {
                        action.Reply.Memberships = new List<MembershipLink>();
                        action.Reply.Users = new List<UserData>();
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ApplicationRemoved: {
                    ApplicationRemovedAction action = new ApplicationRemovedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ApplicationRemovedReply>(envelope.Body);
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.DeviceRemoved: {
                    DeviceRemovedAction action = new DeviceRemovedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<DeviceRemovedReply>(envelope.Body);
                    // Result 0 shows a failure text and Result 1 applies. Any other value, such as
                    // 2 or -1, is ignored.
                    if (action.Reply.Result == 0) {
                        MessageBoxes.Show(StringResources.Get(-2001866961));
                        break;
                    }
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.DeviceMoved: {
                    DeviceMovedAction action = new DeviceMovedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<DeviceMovedReply>(envelope.Body);
                    // Results 0 and -1 each have their own text. Every other value, including 1 or
                    // 2, applies the move.
                    if (action.Reply.Result == 0) {
                        MessageBoxes.Show(StringResources.Get(-2001866900));
                        break;
                    }
                    if (action.Reply.Result == -1) {
                        MessageBoxes.Show(StringResources.Get(-2001867118));
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ZoneUpdated: {
                    ZoneUpdatedAction action = new ZoneUpdatedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<ZoneUpdatedReply>(envelope.Body);
                    // Result 0 shows the failure and returns, skipping the final forwarding. Any
                    // other value applies.
                    if (action.Reply.Result == 0) {
                        MessageBoxes.Show(StringResources.Get(-2001867259));
                        return;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.RuleUpdated: {
                    RuleUpdatedAction action = new RuleUpdatedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<RuleUpdatedReply>(envelope.Body);
                    // Result 0 shows the failure and breaks, so forwarding still runs. Any other
                    // value applies the rule update.
                    if (action.Reply.Result == 0) {
                        MessageBoxes.Show(StringResources.Get(-2001867223));
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ItemRemoved: {
                    ItemRemovedAction action = new ItemRemovedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ItemRemovedNotice>(envelope.Body);
                    // Result 1 applies the removal; other values show a failure text.
                    if (action.Reply.Result == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001867170));
                    break;
                }
                case MessageType.UserRemoved: {
                    UserRemovedAction action = new UserRemovedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<UserRemovedReply>(envelope.Body);
                    // Result 1 applies the user removal; other values show a failure text.
                    if (action.Reply.Result == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001867373));
                    break;
                }
                case MessageType.ApplicationUpdated: {
                    ApplicationUpdatedAction action = new ApplicationUpdatedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ApplicationUpdatedReply>(envelope.Body);
                    // Result 1 applies the application update; other values show a failure text.
                    if (action.Reply.Result == 1) {
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001867318));
                    break;
                }
                case MessageType.GroupUpdated: {
                    GroupUpdatedReply reply = PayloadReader.Read<GroupUpdatedReply>(envelope.Body);
                    // Result 1 updates the policy group in place on the receiving thread. Result 2
                    // shows a warning, and other values are ignored.
                    if (reply.Result == 1) {
                        PolicyGroupViewModel group = DirectoryViewModel[0].FindItem<PolicyGroupViewModel>(reply.GroupId);
                        if (group == null) {
                            // A group missing from the first directory root ends handling with
                            // return, so the final forwarding is skipped.
                            return;
                        }
                        // A blank name leaves the current name unchanged. Inheritance and the
                        // default action are copied only when their change flags are set.
                        if (!string.IsNullOrWhiteSpace(reply.Name)) {
                            group.Name = reply.Name;
                        }
                        if (reply.InheritanceChanged) {
                            group.DontInheritFirewallPolicies = reply.DontInheritFirewallPolicies;
                        }
                        if (!reply.DefaultActionChanged) {
                            break;
                        }
                        group.DefaultFirewallAction = reply.DefaultFirewallAction;
                        break;
                    }
                    if (reply.Result != 2) {
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001867445), MessageBoxImage.Exclamation);
                    break;
                }
                case MessageType.GroupCreated: {
                    GroupCreatedAction action = new GroupCreatedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<GroupCreatedReply>(envelope.Body);
                    // Result 0 is a refusal. With LimitReached nonzero, the text is formatted with
                    // Count and Limit; for example, 50 and 50 fill the format's first and second
                    // arguments with "50" and "50". Otherwise a plain failure text is shown. Both
                    // paths return. Any nonzero Result applies the new group.
                    if (action.Reply.Result == 0) {
                        if (action.Reply.LimitReached != 0) {
                            string message = string.Format(StringResources.Get(-2001867631), action.Reply.Count.ToString(), action.Reply.Limit.ToString());
                            MessageBoxes.Show(message);
                            return;
                        }
                        MessageBoxes.Show(StringResources.Get(-2001867536));
                        return;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.RuleCreated: {
                    RuleCreatedAction action = new RuleCreatedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<RuleCreatedReply>(envelope.Body);
                    // Rule creation follows the same refusal, limit and return handling as group
                    // creation, with its own texts.
                    if (action.Reply.Result == 0) {
                        if (action.Reply.LimitReached != 0) {
                            string message = string.Format(StringResources.Get(-2001867748), action.Reply.Count.ToString(), action.Reply.Limit.ToString());
                            MessageBoxes.Show(message);
                            return;
                        }
                        MessageBoxes.Show(StringResources.Get(-2001867654));
                        return;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ZoneCreated: {
                    ZoneCreatedAction action = new ZoneCreatedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<ZoneCreatedReply>(envelope.Body);
                    // Zone creation follows the same refusal, limit and return handling as group
                    // creation, with its own texts.
                    if (action.Reply.Result == 0) {
                        if (action.Reply.LimitReached != 0) {
                            string message = string.Format(StringResources.Get(-2001867867), action.Reply.Count.ToString(), action.Reply.Limit.ToString());
                            MessageBoxes.Show(message);
                            return;
                        }
                        MessageBoxes.Show(StringResources.Get(-2001868031));
                        return;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ApplicationCreated: {
                    ApplicationCreatedAction action = new ApplicationCreatedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ApplicationCreatedReply>(envelope.Body);
                    // Application creation follows the same refusal, limit and return handling,
                    // but decodes its body with Serializer.Deserialize.
                    if (action.Reply.Result == 0) {
                        if (action.Reply.LimitReached != 0) {
                            string message = string.Format(StringResources.Get(-2001867989), action.Reply.Count.ToString(), action.Reply.Limit.ToString());
                            MessageBoxes.Show(message);
                            return;
                        }
                        MessageBoxes.Show(StringResources.Get(-2001868083));
                        return;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ScheduleCreated: {
                    ScheduleCreatedAction action = new ScheduleCreatedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ScheduleCreatedReply>(envelope.Body);
                    // Schedule creation follows the same refusal, limit and return handling, also
                    // decoded with Serializer.Deserialize.
                    if (action.Reply.Result == 0) {
                        if (action.Reply.LimitReached != 0) {
                            string message = string.Format(StringResources.Get(-2001868041), action.Reply.Count.ToString(), action.Reply.Limit.ToString());
                            MessageBoxes.Show(message);
                            return;
                        }
                        MessageBoxes.Show(StringResources.Get(-2001868197));
                        return;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.EventReceived: {
                    EventReceivedAction action = new EventReceivedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<EventReceivedReply>(envelope.Body);
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.UserAdded: {
                    UserAddedAction action = new UserAddedAction();
                    action.Handler = this;
                    // The body decodes directly to UserData, not a reply wrapper, and is always
                    // applied.
                    action.Reply = Serializer.Deserialize<UserData>(envelope.Body);
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.MembershipAdded: {
                    MembershipAddedAction action = new MembershipAddedAction();
                    action.Handler = this;
                    // The body decodes directly to a MembershipLink, which is always applied.
                    action.Reply = Serializer.Deserialize<MembershipLink>(envelope.Body);
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.ApplicationAdded: {
                    ApplicationAddedAction action = new ApplicationAddedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<ApplicationAddedReply>(envelope.Body);
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.NetworkAdded: {
                    NetworkAddedAction action = new NetworkAddedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<NetworkAddedReply>(envelope.Body);
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.DeviceRegistered: {
                    DeviceRegisteredAction action = new DeviceRegisteredAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<DeviceRegisteredReply>(envelope.Body);
                    // On Registered, the device record in protocol is flagged as own. If that
                    // record is missing or has no name, a text without a device name is shown.
                    // Otherwise the name and the domain from ControlCenterApp.Manager are spliced
                    // between resource fragments. The action is then queued.
                    if (action.Reply.Status == RegistrationStatus.Registered) {
                        DeviceInfo device = protocol.FindDevice(action.Reply.DeviceId);
                        if (device != null) {
                            device.IsOwn = true;
                        }
                        if (device == null || string.IsNullOrEmpty(device.DeviceName)) {
                            MessageBoxes.Show(StringResources.Get(-2001868488) + ControlCenterApp.Manager.Domain + StringResources.Get(-2001868446));
                        } else {
                            MessageBoxes.Show(StringResources.Get(-2001868430) + device.DeviceName + StringResources.Get(-2001868657) + ControlCenterApp.Manager.Domain + StringResources.Get(-2001868638));
                        }
                        AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                        break;
                    }
                    if (action.Reply.Status == RegistrationStatus.Rejected) {
                        // A rejected registration shows two resource texts joined into one message
                        // with the Hand icon.
                        string message = StringResources.Get(-2001868621);
                        message += StringResources.Get(-2001868557);
                        MessageBoxes.Show(message, MessageBoxImage.Hand);
                        break;
                    }
                    // For any other status on a private server, the two connect-server addresses
                    // are read from AppSettings, falling back to the localized defaults. They are
                    // passed with the registration key and code to ShowServerConnection. On a
                    // non-private server a plain error is shown instead.
                    if (IsServerPrivate) {
                        string firstServer = AppSettings.GetInstance().GetValue(StringResources.Get(-2001927406), LocalizationResources.AppResources.ConnectServer1);
                        string secondServer = AppSettings.GetInstance().GetValue(StringResources.Get(-2001927378), LocalizationResources.AppResources.ConnectServer2);
                        ShowServerConnection(action.Reply.RegistrationKey, action.Reply.RegistrationCode, firstServer, secondServer);
                        break;
                    }
                    MessageBoxes.Show(StringResources.Get(-2001868702), MessageBoxImage.Hand);
                    break;
                }
                case MessageType.SignInResult: {
                    SignInReply reply = PayloadReader.Read<SignInReply>(envelope.Body);
                    // ClearSession runs synchronously through Invoke, so the previous session
                    // state is cleared on the dispatcher before any field from the new reply is
                    // written.
                    AppEnvironment.GetDispatcher().Invoke(new Action(ClearSession));
                    // On success, Domain, UserName and AccountID are set before LoadSession, which
                    // also runs synchronously, so LoadSession sees the new identity.
                    // CurrentDomainProperties.Reload then runs on the receiving thread.
                    if (reply.Status == ServerStatus.Success) {
                        Domain = reply.Domain;
                        UserName = reply.UserName;
                        AccountID = reply.AccountId;
                        AppEnvironment.GetDispatcher().Invoke(new Action(LoadSession));
                        CurrentDomainProperties.Reload();
                        break;
                    }
                    // Failures either show a dialog (disabled account, server error, unsupported
                    // version, expired license, two-factor required) or only set LastServerError
                    // (invalid credentials, locked account, any other status).
                    if (reply.Status == ServerStatus.AccountDisabled) {
                        MessageBoxes.Show(StringResources.Get(-2001865537));
                    } else if (reply.Status == ServerStatus.InvalidCredentials) {
                        LastServerError = StringResources.Get(-2001865504);
                    } else if (reply.Status == ServerStatus.AccountLocked) {
                        LastServerError = StringResources.Get(-2001865476);
                    } else if (reply.Status == ServerStatus.ServerError) {
                        // ServerError shows only the support contact text, with no resource
                        // prefix.
                        MessageBoxes.Show(SupportText.ContactInfo(), MessageBoxImage.Hand);
                    } else if (reply.Status == ServerStatus.VersionNotSupported) {
                        MessageBoxes.Show(StringResources.Get(-2001865708), MessageBoxImage.Hand);
                    } else if (reply.Status == ServerStatus.LicenseExpired) {
                        MessageBoxes.Show(StringResources.Get(-2001865680), MessageBoxImage.Hand);
                    } else if (reply.Status == ServerStatus.TwoFactorRequired) {
                        MessageBoxes.Show(StringResources.Get(-2001865647), MessageBoxImage.Hand);
                    } else {
                        LastServerError = StringResources.Get(-2001865615);
                    }
                    // Every failed sign-in ends with a disconnect, after the session was already
                    // cleared above.
                    ServerProtocol.Disconnect(false);
                    break;
                }
                case MessageType.AlertReceived: {
                    AlertReceivedAction action = new AlertReceivedAction();
                    action.Handler = this;
                    action.Reply = Serializer.Deserialize<AlertReceivedReply>(envelope.Body);
                    // Alerts are always queued, whatever the reply contains.
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.RuleDeleted: {
                    RuleDeletedAction action = new RuleDeletedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<RuleDeletedReply>(envelope.Body);
                    // Rule and group deletions apply only on Result 1 and ignore other values
                    // silently.
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.GroupDeleted: {
                    GroupDeletedAction action = new GroupDeletedAction();
                    action.Handler = this;
                    action.Reply = PayloadReader.Read<GroupDeletedReply>(envelope.Body);
                    if (action.Reply.Result != 1) {
                        break;
                    }
                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(action.Apply));
                    break;
                }
                case MessageType.DeviceChanged: {
                    // The lookup uses a DeviceChangedFilter that holds the decoded reply. Its
                    // Matches method serves as the predicate for FindItem.
                    DeviceChangedFilter filter = new DeviceChangedFilter();
                    filter.Reply = PayloadReader.Read<DeviceChangedReply>(envelope.Body);
                    // Only Result 1 with a nonzero DeviceId is handled; an id of 0 is skipped.
                    if (filter.Reply.Result != 1 || filter.Reply.DeviceId == 0) {
                        break;
                    }
                    ComputerViewModel changed = DirectoryViewModel[0].FindItem<ComputerViewModel>(new Predicate<ComputerViewModel>(filter.Matches));
                    if (changed == null) {
                        break;
                    }
                    // Refresh is called directly on the receiving thread for the first matching
                    // computer.
                    changed.Refresh();
                    break;
                }
                case MessageType.DeviceStateChanged: {
                    DeviceStateChangedReply reply = PayloadReader.Read<DeviceStateChangedReply>(envelope.Body);
                    // Same checks as DeviceChanged, but the computer is found directly by DeviceId
                    // instead of through a predicate.
                    if (reply.Result != 1 || reply.DeviceId == 0) {
                        break;
                    }
                    ComputerViewModel changed = DirectoryViewModel[0].FindItem<ComputerViewModel>(reply.DeviceId);
                    if (changed == null) {
                        break;
                    }
                    changed.Refresh();
                    break;
                }
                case MessageType.Redirect: {
                    RedirectReply reply = PayloadReader.Read<RedirectReply>(envelope.Body);
                    // Only a reply whose status is Redirect calls FollowRedirect with its host and
                    // port; any other status is ignored.
                    if (reply.Status != ServerStatus.Redirect) {
                        break;
                    }
                    FollowRedirect(reply.Host, reply.Port);
                    break;
                }
            }
            // Runs after the switch. The message is forwarded only when its header DeviceId is
            // unknown to protocol and MessageReceived has subscribers, so messages for a known
            // device stop here. Cases that returned earlier never reach this check.
            if (protocol.FindDevice(envelope.Header.DeviceId) == null && MessageReceived != null) {
                // A new MessageEventArgs wraps the same envelope, with this handler as the sender.
                MessageReceived.Invoke(this, new MessageEventArgs() {
                    Envelope = envelope
                });
            }
        }
    }
}
