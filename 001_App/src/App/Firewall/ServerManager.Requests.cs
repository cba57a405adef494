using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace App.Firewall
{
    internal sealed partial class ServerManager : INotifyPropertyChanged, IRemoteSessionHost, IServerSession
    {
        /// <summary>
        /// Copies the delegate to a local first, so a handler removed on another thread between the
        /// null check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler;        
            handler = this.propertyChanged;          
            if (handler == null)
            {           
                return;           
            }
            handler(this, new PropertyChangedEventArgs(propertyName));

        }

        /// <summary>
        /// A plain field setter that raises no change notification.
        /// </summary>
        public DomainProperties CurrentDomainProperties
        {
            get { return domainProperties; }
       
            set 
            {
                domainProperties = value;
            }
        }
        public bool IsCreatingDomain
        {
            get
            {
                return protocolClient.IsCreatingDomain;
            }
        }
        public bool IsSendingMessagesBeforeLogin
        {
            get
            {
                return protocolClient.IsSendingMessagesBeforeLogin;
            }
        }

        public VersionChecker VersionController
        {
            get { return versionCtrl; }
            set { versionCtrl = value; }
        }

        /// <summary>
        /// The value is written to the registry only when it changes. validatedEvent is set only on
        /// the change to true; setting false does not reset it here.
        /// </summary>
        public bool AccessServerValidated
        {
            get { return accessValidated; }
            set
            {
                if (accessValidated != value)
                {
                    accessValidated = value;
                    // Stored as the text bool.TrueString or bool.FalseString rather than as a
                    // number.
                    AppConfig.GetInstance().SaveToRegistry("AccessServerValidated", value ? bool.TrueString : bool.FalseString);
                    if (accessValidated)
                    {
                        validatedEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Queues the refresh asynchronously on the UI dispatcher, so the caller does not wait for
        /// it.
        /// </summary>
        private void ScheduleRefresh()
        {
            var dispatcher = UiDispatcher.GetDispatcher();
            dispatcher.BeginInvoke((Action)RefreshView);
        }
        /// <summary>
        /// The flag travels in a StateUpdater object whose Run is queued on the UI dispatcher.
        /// </summary>
        private void ScheduleStateUpdate(bool flag)
        {
            StateUpdater updater = new StateUpdater();
            updater.Owner2 = this;
            updater.IsEnabled = flag;
            UiDispatcher.GetDispatcher().BeginInvoke(new Action(updater.ApplyConnectionState));
        }

        /// <summary>
        /// Registry value 1 gives Basic and 2 gives Full. A missing value (default 0) or any other
        /// number gives None.
        /// </summary>
        private AuthMode GetAuthenticationMode()
        {
            int num = AppConfig.GetInstance().LoadIntegerFromRegistry("RebroadcastModeSupported", 0);
            if (num == 1)
            {
                return AuthMode.Basic;
            }
            if (num == 2)
            {
                return AuthMode.Full;
            }

            return AuthMode.None;

        }
        /// <summary>
        /// Uses the same mapping as GetAuthenticationMode but reads a different registry key.
        /// Unknown values fall through to None.
        /// </summary>
        private AuthMode GetPasswordPolicyMode()
        {
            switch (AppConfig.GetInstance().LoadIntegerFromRegistry("SoundSupportLevel", 0))
            {
                default:
                    break;
                case 0:
                    return AuthMode.None;
                case 1:
                    return AuthMode.Basic;
                case 2:
                    return AuthMode.Full;
            }

            return AuthMode.None;

        }

        /// <summary>
        /// Reads the proxy settings from the registry and pushes them into the given client's
        /// ProxySettings. The type defaults to 1, the port to 80, and the strings to empty.
        /// </summary>
        private void LoadProxySettings(ServerProtocolClient localServerProtocol)
        {
            ProxyType = (ProxyKind)AppConfig.GetInstance().LoadIntegerFromRegistry("ProxyType", 1);
            ProxyAddress = AppConfig.GetInstance().LoadStringFromRegistry("ProxyAddress", string.Empty);
            ProxyPort = AppConfig.GetInstance().LoadIntegerFromRegistry("ProxyPort", 80);
            ProxyUserName = AppConfig.GetInstance().LoadStringFromRegistry("ProxyUserName", string.Empty);
            ProxyPassword = AppConfig.GetInstance().LoadStringFromRegistry("ProxyPassword", string.Empty);

            // A stored port of 0 is treated as unset and replaced with 80, so 0 is never passed
            // on.
            if (ProxyPort == 0)
            {
                ProxyPort = 80;
            }

            localServerProtocol.ProxySettings.Type = ProxyType;
            localServerProtocol.ProxySettings.SetProxyAddress(ProxyAddress);
            localServerProtocol.ProxySettings.SetProxyPort(ProxyPort);
            localServerProtocol.ProxySettings.SetProxyUserName(ProxyUserName);
            localServerProtocol.ProxySettings.SetProxyPassword(ProxyPassword);

        }

        /// <summary>
        /// Uses the UpdateUser command with only HasPassword set.
        /// </summary>
        public void SendAuthorizationRequest(string login, string password)
        {
            LoginRequest obj = new LoginRequest();
            obj.HasPassword = true;
            obj.Login = login;
            obj.Password = password;
            SendMessage(CommandCode.UpdateUser, obj);
        }

        public void RequestRefresh()
        {
            SendMessage(CommandCode.Refresh, null);
        }

        public void SendSessionEvent(int connectionId, string comment, int result, string supervisorPublicIp, DateTime connectionTime, DateTime disconectionTime)
        {
            ServerProtocol.AddConnectionLogEntry(connectionId, comment, result, supervisorPublicIp, connectionTime, disconectionTime);
        }
        public void RequestDeviceLogout(int deviceId)
        {
            ServerProtocol.LogoutDevice(deviceId);
        }
        public void SendDomainInfo(string domainName, string companyName, string contactName, string contactEmail)
        {
            DomainInfoRequest message = new DomainInfoRequest()
            {
                DomainName = domainName,
                CompanyName = companyName,
                ContactName = contactName,
                ContactEmail = contactEmail
            };
            SendMessage(null, CommandCode.DomainInfo, message);
        }
        /// <summary>
        /// Takes its address fields from CurrentDomainProperties, so that must be set before this
        /// is called.
        /// </summary>
        public void SaveDomainContact()
        {
            DomainContact message = new DomainContact()
            {
                QName = DomainEdit,
                DomainAddress = CurrentDomainProperties.Address,
                DomainCity = CurrentDomainProperties.City,
                DomainCompany = CurrentDomainProperties.CompanyName,
                DomainCountry = CurrentDomainProperties.Country,
                DomainState = CurrentDomainProperties.State,
                DomainZip = CurrentDomainProperties.Zip
            };

            protocolClient.CreateOrModifyDomain(message);
        }


        /// <summary>
        /// Sends the policy values from CurrentDomainProperties, which must not be null.
        /// </summary>
        public void SaveDomainOptions()
        {
            DomainOptions message = new DomainOptions()
            {
                MustChangePasswordNextLogin = CurrentDomainProperties.MustChangePasswordNextLogin,
                ConnectionCommentEnabled = CurrentDomainProperties.ConnectionCommentEnabled,
                ConnectionLogEnabled = CurrentDomainProperties.ConnectionLogEnabled,
                AccountingNotificationEmail = CurrentDomainProperties.AccountingNotificationEmail,
                AssistanceRequestNotificationEmail = CurrentDomainProperties.AssistanceRequestNotificationEmail,
                RequireInfoForAssistanceRequest = CurrentDomainProperties.RequireInfoForAssistanceRequest,
                StrongPasswordPolicyEnabled = CurrentDomainProperties.StrongPasswordPolicyEnabled
            };
            protocolClient.ModifyDomainPolicies(message);
        }

        public void RequestDomainRefresh()
        {
            SendMessage(CommandCode.DomainRefresh, null);
        }

        public void RequestDomainUsers()
        {
            SendMessage(CommandCode.DomainUsers, null);
        }

        public void RequestDomainState()
        {
            SendMessage(CommandCode.DomainState, null);
        }

        /// <summary>
        /// Access to the server is allowed before the account is created.
        /// </summary>
        public void CreateDomainAccount(string failedLogin, string succeedLogin, string password, string userName, string DescriptionEdit, string SSOCode)
        {
            AllowAccessToServer();
            protocolClient.CreateAccount(DomainEdit, failedLogin, succeedLogin, password, userName, DescriptionEdit, SSOCode, CurrentDomainProperties);
        }

        public void SendSessionTimeout(int value)
        {
            CommandIntA message = new CommandIntA()
            {
                Value = value
            };
            SendMessage(null, CommandCode.SessionTimeout, message);
        }

        public void SendIdleTimeout(int value)
        {
            CommandIntB message = new CommandIntB()
            {
                Value = value
            };

            SendMessage(null, CommandCode.IdleTimeout, message);
        }

        public void SendRetryCount(int value)
        {
            CommandIntC message = new CommandIntC()
            {
                Value = value
            };
            SendMessage(null, CommandCode.RetryCount, message);
        }

        public void SendLogLevel(int value)
        {
            CommandIntD message = new CommandIntD()
            {
                Value = value
            };

            SendMessage(null, CommandCode.LogLevel, message);
        }

        public void SendConnectionLimit(int limit)
        {
            ConnectionLimitRequest message = new ConnectionLimitRequest()
            {
                Limit = limit
            };
            SendMessage(CommandCode.ConnectionLimit, message);
        }

        /// <summary>
        /// A groupId of 0 means "not set explicitly". In that case fallbackGroupId is sent, marked
        /// Inherited. For example, (5, 0, 7) sends GroupId 7 as Inherited, while (5, 3, 7) sends 3
        /// as Explicit.
        /// </summary>
        public void SendPolicyFlags(int parentGroupId, int groupId, int fallbackGroupId)
        {
            int num = groupId != 0 ? groupId : fallbackGroupId;
            PolicyFlagsRequest message = new PolicyFlagsRequest()
            {
                ParentGroupId = parentGroupId,
                GroupId = num,
                GroupIdSource = groupId != 0 ? BoolFlag.Explicit : BoolFlag.Inherited
            };
            SendMessage(CommandCode.PolicyFlags, message);
        }

        public void SendRangeSetting(int id, int value)
        {
            RangeSetting message = new RangeSetting()
            {
                Id = id,
                Value = value
            };
            SendMessage(null, CommandCode.RangeSetting, message);
        }

        public void SendTrafficLimit(int limit)
        {
            TrafficLimitRequest message = new TrafficLimitRequest()
            {
                Limit = limit
            };
            SendMessage(CommandCode.TrafficLimit, message);
        }

        /// <summary>
        /// Sends an UpdateUser message in which only the name is flagged as present.
        /// </summary>
        public void SendNotificationText(int accountId, string name)
        {
            LoginRequest obj = new LoginRequest();
            obj.AccountId = accountId;
            obj.HasName = true;
            obj.Name = name;
            SendMessage(CommandCode.UpdateUser, obj);
        }

        /// <summary>
        /// Each Has* flag is true only when its string is non-null. A null therefore marks the
        /// field as absent, while an empty string is still sent as a value. ExpirationDate and
        /// MustChangePassword are always sent.
        /// </summary>
        public void SendFullUserRecord(int accountId, string name, string password, string login, bool mustChangePassword, DateTime expirationDate, string description, string email, string phone, string code)
        {
            LoginRequest message = new LoginRequest()
            {
                AccountId = accountId,
                HasName = name != null,
                Name = name,
                HasPassword = password != null,
                Login = login,
                Password = password,
                MustChangePassword = mustChangePassword,
                ExpirationDate = expirationDate,
                HasDescription = description != null,
                Description = description,
                HasEmail = email != null,
                Email = email,
                HasPhone = phone != null,
                Phone = phone,
                HasCode = code != null,
                Code = code
            };
            SendMessage(CommandCode.UpdateUser, message);
        }

        public void SendAdminCode(int id, string text)
        {
            NotificationText message = new NotificationText()
            {
                Id = id,
                Text = text
            };
            SendMessage(null, CommandCode.AdminCode, message);
        }

        public void SendAccessRights(int unitId, string name, bool disableRemoteInput, bool disableLocalInput, bool blockLocalInputInactivity, DisplayFlags soundSupport)
        {
            UserRecord message = new UserRecord()
            {
                UnitID = unitId,
                Name = name,
                DisableRemoteInput = disableRemoteInput,
                DisableLocalInput = disableLocalInput,
                BlockLocalInputInactivity = blockLocalInputInactivity,
                SoundSupport = soundSupport
            };

            SendMessage(null, CommandCode.AccessRights, message);
        }
        public void SendGroupFlag(int unitId, string name, bool autoSelectWindow)
        {
            GroupFlagRequest message = new GroupFlagRequest()
            {
                UnitID = unitId,
                Name = name,
                AutoSelectWindow = autoSelectWindow
            };

            SendMessage(CommandCode.GroupFlag, message);
        }
        public void SendAssistanceRecord(int groupId, string name, string failedLoginMessage, string succeedLoginMessage)
        {
            AssistanceRecord message = new AssistanceRecord()
            {
                GroupId = groupId,
                Name = name,
                FailedLoginMessage = failedLoginMessage,
                SucceedLoginMessage = succeedLoginMessage
            };
            SendMessage(CommandCode.AssistanceRecord, message);
        }

        public void SendPortPair(int first, int second)
        {
            PortPair message = new PortPair()
            {
                First = first,
                Second = second
            };
            SendMessage(null, CommandCode.PortPair, message);
        }

        public void SendSizePair(int width, int height)
        {
            SizePair message = new SizePair()
            {
                Width = width,
                Height = height
            };
            SendMessage(null, CommandCode.SizePair, message);
        }

        public void SendBoundsPair(int lower, int upper)
        {
            BoundsPair message = new BoundsPair()
            {
                Lower = lower,
                Upper = upper
            };
            SendMessage(null, CommandCode.BoundsPair, message);
        }

        public void SendSequencePair(int first, int second)
        {
            SequencePair message = new SequencePair()
            {
                First = first,
                Second = second
            };
            SendMessage(CommandCode.SequencePair, message);
        }

        public void SendRangeOrder(int id, int value)
        {
            RangeOrder message = new RangeOrder()
            {
                Value = value,
                Id = id
            };
            SendMessage(CommandCode.RangeOrder, message);
        }

        public void SendCoordinatePair(int x, int y)
        {
            CoordinatePair message = new CoordinatePair()
            {
                X = x,
                Y = y
            };
            SendMessage(null, CommandCode.CoordinatePair, message);
        }

        /// <summary>
        /// The value is sent only when the operator confirms the prompt; a cancel sends nothing.
        /// </summary>
        public void SendDeviceSelection(int deviceId)
        {
            FlagLabel selection = InputDialogs.PromptWithPrompt(StringTable.GetString(884134062), StringTable.GetString(884134018), 90);
            if (selection.IsEnabled())
            {
                protocolClient.SelectDevice(deviceId, selection.GetLabel());
            }
        }

        /// <summary>
        /// Nothing is sent unless the dialog's FinalResult is true. A null result counts as cancel.
        /// </summary>
        public void PromptAndSendCredentials(int deviceId)
        {
            CreateUserDialog dataContext = new CreateUserDialog();
            dataContext.ShowDialog();
            if (dataContext.FinalResult.GetValueOrDefault(false))
            {
                DeviceOwnerRequest message = new DeviceOwnerRequest()
                {
                    Name = dataContext.NameBox.Text,
                    DeviceId = deviceId,
                    Password = dataContext.NewPasswordBox.Password,
                    Email = dataContext.EmailBox.Text,
                    MustChangePasswordNextLogin = dataContext.MustChangePasswordNextLogin
                };
                SendMessage(null, CommandCode.DeviceCredentials, message);
            }

        }

        /// <summary>
        /// The value chosen in the prompt is sent as Timeout for this device, and only after
        /// confirmation.
        /// </summary>
        public void SendDeviceOwner(int deviceId)
        {
            FlagLabel selection = InputDialogs.PromptWithPrompt(StringTable.GetString(884104103), StringTable.GetString(884104088), 90);
            if (selection.IsEnabled())
            {
                DeviceTimeoutRequest message = new DeviceTimeoutRequest()
                {
                    Timeout = selection.GetLabel(),
                    DeviceId = deviceId
                };
                SendMessage(null, CommandCode.DeviceOwner, message);
            }
        }

        /// <summary>
        /// Note the argument order: the selected value comes first and deviceId second.
        /// </summary>
        public void SendDeviceGroup(int deviceId)
        {
            FlagLabel selection = InputDialogs.PromptWithPrompt(StringTable.GetString(884104052), StringTable.GetString(884104040), 90);
            if (selection.IsEnabled())
            {
                ServerProtocol.AssignDeviceGroup(selection.GetLabel(), deviceId);
            }
        }

        /// <summary>
        /// Same zero-means-unset rule as SendPolicyFlags. A zero targetId or limitId is replaced by
        /// its fallback, and the source or state flag records which value was used.
        /// </summary>
        public void SendRemoteOptions(int groupId, int targetId, int fallbackTargetId, int fallbackLimitId, int limitId, bool blockRemote)
        {
            RemoteOptions message = new RemoteOptions()
            {
                GroupId = groupId,
                TargetId = targetId != 0 ? targetId : fallbackTargetId,
                TargetSource = targetId != 0 ? BoolFlag.Explicit : BoolFlag.Inherited,
                LimitId = limitId != 0 ? limitId : fallbackLimitId,
                LimitState = limitId != 0 ? BoolFlag.Enabled : BoolFlag.Disabled,
                BlockRemote = blockRemote ? DisplayFlags.Allow : DisplayFlags.Deny
            };
            SendMessage(CommandCode.RemoteOptions, message);
        }

        public void SendDisplayOptions(int groupId, int targetId, int fallbackTargetId, bool firstOption, int level, bool secondOption, int limitId, int fallbackLimitId, bool thirdOption, bool blockRemote)
        {
            DisplayOptions message = new DisplayOptions()
            {
                GroupId = groupId,
                TargetId = targetId != 0 ? targetId : fallbackTargetId,
                TargetSource = targetId != 0 ? BoolFlag.Explicit : BoolFlag.Inherited,
                FirstOption = firstOption,
                Level = level,
                SecondOption = secondOption,
                LimitId = limitId != 0 ? limitId : fallbackLimitId,
                LimitState = limitId != 0 ? BoolFlag.Disabled : BoolFlag.Enabled,
                ThirdOption = thirdOption,
                BlockRemote = blockRemote ? DisplayFlags.Allow : DisplayFlags.Deny
            };
            SendMessage(CommandCode.DisplayOptions, message);
        }

        public void SendDisplayRectangle(int left, int top, int width, int height, int unusedFirst, int unusedSecond)
        {
            DisplayRectangle message = new DisplayRectangle()
            {
                Left = left,
                Top = top,
                Width = width,
                Height = height,
                HorizontalFlags = ConnectionFlags.None,
                VerticalFlags = ConnectionFlags.None
            };
            SendMessage(null, CommandCode.DisplayRectangle, message);
        }

        public void SendHostCode(int deviceId)
        {
            HostCodeRequest message = new HostCodeRequest()
            {
                DeviceId = deviceId
            };
            SendMessage(null, CommandCode.HostCode, message);
        }

        public void SetBranchPermissions(int objectId, ConnectionFlags allowMask, ConnectionFlags denyMask)
        {
            DualFlagRequest message = new DualFlagRequest()
            {
                DeviceId = objectId,
                FirstFlags = allowMask,
                SecondFlags = denyMask
            };
            SendMessage(null, CommandCode.DualFlags, message);
        }

        public void RequestLogout()
        {
            SendMessage(CommandCode.Logout, null);
        }

        public void SendPairValue(int id, int value)
        {
            PairValueRequest message = new PairValueRequest()
            {
                Id = id,
                Value = value
            };
            SendMessage(CommandCode.PairValue, message);
        }

        /// <summary>
        /// The state is set to Loading before the request is sent, so the UI shows loading while
        /// the reply is pending.
        /// </summary>
        public void SendSessionState(int state)
        {
            CurrentDataState = ServerState.Loading;
            SessionStateRequest message = new SessionStateRequest()
            {
                State = state,
                Resolution = ResolutionCode.Default
            };

            SendMessage(CommandCode.SessionState, message);
        }

        public void RequestSystemInfo()
        {
            SendMessage(CommandCode.SystemInfo, null);
        }

        /// <summary>
        /// Rebuilds ConnectionList from the server records. The list is cleared before the empty
        /// check, so an empty result leaves no stale entries and shows a status message instead.
        /// </summary>
        public void RefreshConnectionList(List<ConnectionRecord> records)
        {
            ConnectionList.Clear();
            if (records.Count == 0)
            {
                MainApplication.MainWindow.ShowMessage("No hay log de conexiones todavia");
                return;
            }
            foreach (ConnectionRecord request in records)
            {
                this.ConnectionList.Add(new ConnectionInfo
                {
                    DeviceID = request.UID,
                    UserID = request.MyAccountID,
                    DeviceName = request.MachineName,
                    UserName = request.MyFailedLogin,
                    ConnectionTime = new DateTimeOffset(request.StartConnection.TimeStamp, request.StartConnection.TimeZoneBias),
                    DisconnectionTime = new DateTimeOffset(request.FinishConnection.TimeStamp, request.FinishConnection.TimeZoneBias),
                    ConnectionID = request.ConnectionID,
                    HasComment = request.HasComment,
                    SupervisorPublicIP = request.SupervisorPublicIP
                });
            }
        }

        /// <summary>
        /// First throws InvalidOperationException if no entry in ConnectionList has this id, so the
        /// comment must arrive for a connection that is already listed.
        /// </summary>
        private void SetConnectionComment(int connectionId, string comment)
        {
            (from x in ConnectionList
             where x.ConnectionID == connectionId
             select x).First<ConnectionInfo>().Comment = comment;
            // The comment is stored on the entry first and then shown; showing it is queued on the
            // main window's dispatcher.
            ShowComment(comment);
        }

        public void ShowComment(string command)
        {
            CommentUpdater updater = new CommentUpdater();
            updater.Text = command;
            MainApplication.MainWindow.Dispatcher.BeginInvoke(new Action(updater.ShowTextDialog));
        }

        /// <summary>
        /// Updates whose FrameCount is 0 are dropped without touching the UI. Any other update is
        /// handled later on the UI dispatcher.
        /// </summary>
        public void OnConnectionUpdated(ConnectionUpdateArgs update)
        {
            UpdateHandler handler = new UpdateHandler();
            handler.Owner2 = this;
            handler.Settings = update;
            if (handler.Settings.FrameCount != 0)
            {
                UiDispatcher.GetDispatcher().BeginInvoke(new Action(handler.CreateFolderNode));
            }
        }

        public void OnDeviceChanged(DeviceChangeArgs change)
        {
            DataUpdater updater = new DataUpdater();
            updater.Owner = this;
            updater.Config = change;
            UiDispatcher.GetDispatcher().BeginInvoke(new Action(updater.Execute));
        }

        /// <summary>
        /// Only the first entry of DirectoryViewModel is checked. An empty model clears the flag.
        /// </summary>
        private void UpdateAssistanceFlag()
        {
            if (MainApplication.Manager.DirectoryViewModel.Count > 0)
            {
                DirectoryView unit = MainApplication.Manager.DirectoryViewModel[0];
                AtLeastOneAssistanceRequested = unit.HasAssistanceRequest();
            }
            else
            {
                AtLeastOneAssistanceRequested = false;
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool AtLeastOneAssistanceRequested
        {
            get { return assistanceRequested; }
            set
            {
                if (assistanceRequested != value)
                {
                    assistanceRequested = value;
                    this.OnPropertyChanged("AtLeastOneAssistanceRequested");
                }
            }
        }

        /// <summary>
        /// Opens a remote-desktop session, or reuses the window already open for it. With a session
        /// id, the existing window is found by that id; without one, it is found by machine and
        /// user name. When a window exists, the work is queued on that window's own dispatcher and
        /// no new request is sent.
        /// </summary>
        public void RequestRemoteSession(byte[] sessionId, string machineName, string userName, bool isInteractive, SessionKey session)
        {
            SessionHolder holder = new SessionHolder();
            holder.Session = session;
            if (sessionId != null)
            {
                DeviceWindowUpdater updater = new DeviceWindowUpdater();
                updater.Context = holder;
                updater.Device2 = protocolClient.GetDeviceWindow(sessionId);
                if (updater.Device2 != null && updater.Device2.DeviceWindow != null)
                {
                    updater.Device2.DeviceWindow.Dispatcher.BeginInvoke(new Action(updater.Execute));
                    return;
                }
            }
            else
            {
                DeviceWindowOpener opener = new DeviceWindowOpener();
                opener.OpenDevice = protocolClient.GetDeviceWindow(machineName, userName);
                if (opener.OpenDevice != null && opener.OpenDevice.DeviceWindow != null)
                {
                    opener.OpenDevice.DeviceWindow.Dispatcher.BeginInvoke(new Action(opener.Run));
                    return;
                }
            }
            // Reached only when no open device window was found for the request. The session key
            // is cached under its session id before the request goes out, so it is already stored
            // when the server answers. Requests that have no session id are never cached.
            if (sessionId != null)
            {
                sessionCache[sessionId] = holder.Session;
            }
            // The encoding is read from the registry on every request, so a changed setting
            // applies to the next session without a restart.
            protocolClient.RemoteDesktopEncoding = GetRemoteDesktopEncoding();
            protocolClient.RequestRemoteDesktop(sessionId, machineName, userName, isInteractive);
        }

        /// <summary>
        /// Asks the operator for the supervisor password and sends it with the attempt id. It then
        /// blocks the calling thread for up to 5000 ms waiting on waitHandle, and returns after the
        /// timeout even if nothing signals. A cancelled dialog sends nothing and does not wait.
        /// </summary>
        public void ShowAuthDialog(byte[] sessionId, int attemptId, SessionKeyStore owner)
        {
            App.Views.InputDialog dataContext = new App.Views.InputDialog();
            dataContext.Owner = owner;
            dataContext.ShowDialog();
            if (dataContext.FinalResult.GetValueOrDefault(false))
            {
                SendDeviceCredentials(sessionId, attemptId, dataContext.HostView.ValueTextBox.Text);
                waitHandle.WaitOne(5000);
            }
        }

        private void SendDeviceCredentials(byte[] sessionId, int attemptId, string password)
        {
            ServerProtocol.SendSupervisorPassword(sessionId, attemptId, password);
        }


        /// <summary>
        /// Maps the stored "RemoteDesktopEncoding" setting to the value handed to the protocol
        /// client: 0 gives 2, 1 gives 65538, and any other value, including the default of 2 used
        /// when nothing is stored, gives 1.
        /// </summary>
        private static uint GetRemoteDesktopEncoding()
        {
            int num = AppConfig.GetInstance().LoadIntegerFromRegistry("RemoteDesktopEncoding", 2);
            if (num == 0)
            {
                return 2u;
            }
            if (num == 1)
            {
                return 65538u;
            }

            return 1u;
        }

        public void SendPackage(ChatDevice device)
        {
            ServerProtocolClient client = protocolClient;
            ChatDevice messageParameters = device;
            client.SendDevicePackage(messageParameters);
        }

        /// <summary>
        /// Starting a session is a SendSessionState call with state 0.
        /// </summary>
        public void RequestSessionStart()
        {
            SendSessionState(0);
        }

        /// <summary>
        /// Unlike the other UI updates here, this uses Invoke. It blocks until UpdateUi has run on
        /// the UI thread.
        /// </summary>
        public void InvokeRefreshUi()
        {
            UiDispatcher.GetDispatcher().Invoke(new Action(UpdateUi));
        }
    }
}
