/*
 * Presents one device or router to the console UI. It holds a DeviceDetails object and three
 * observable lists (permissions, firewall policy associations and routing rules), each wrapped in
 * a ListCollectionView for binding. User actions arrive through RelayCommands that are created on
 * first use; their handlers show confirmation or edit dialogs and then send requests through
 * MainApplication.Manager or its ServerProtocol. Server replies come back later through the Apply,
 * Load, Refresh and Collect methods, which update DeviceInfo in place, rebuild or diff the lists,
 * or feed the association window. That window is shared state: EditPermission sets it only while
 * its modal dialog is open, and the Collect methods fill it only when it is set.
 */
namespace App.Firewall
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    internal sealed class DeviceViewModel : ClipboardItem, IGeolocalizable
    {
        /// <summary>
        /// Details bound by the views. The Apply and TryApplyRename methods update it in place
        /// through UpdateParameters, so bindings made against it stay attached.
        /// </summary>
        private DeviceDetails deviceInfo;

        /// <summary>
        /// Set only while EditPermission's modal dialog is open and cleared right after it.
        /// CollectFirewallPolicies and CollectRoutingRules read it as the signal that there is a
        /// window to fill.
        /// </summary>
        private FirewallPolicyAssociationWindow _firewallPolicyAssociationWindow;

        /// <summary>
        /// This field and the command fields below are created on the first get and then reused, so
        /// a binding that reads the property more than once gets the same command each time.
        /// </summary>
        private RelayCommand _connectCommand;

        private RelayCommand _connectVPNCommand;

        private RelayCommand closeAssistanceRequestCommand;

        private RelayCommand _updateCommand;

        private RelayCommand _copyDeviceIDCommand;

        /// <summary>
        /// Holds only the do-nothing fallback of BestConnectCommand; the other two cases return the
        /// desktop or VPN command instead.
        /// </summary>
        private ICommand _bestConnectCommand;

        private RelayCommand _renameCommand;

        private RelayCommand _deleteCommand;

        private RelayCommand _unregisterLicenseCommand;

        private RelayCommand _createFirewallPolicyAssociationCommand;

        private RelayCommand _editFirewallPolicyAssociationCommand;

        private RelayCommand _deleteFirewallPolicyAssociationCommand;

        private RelayCommand _addPermissionCommand;

        private RelayCommand _removePermissionCommand;

        private RelayCommand _createRoutingRuleCommand;

        private RelayCommand _editRoutingRuleCommand;

        private RelayCommand _deleteRoutingRuleCommand;

        private RelayCommand _remoteControlRequireUserAuthorizationChangedCommand;

        private RelayCommand _remoteControlCanRequestAssistanceChangedCommand;

        private RelayCommand _remoteControlRequestAssistanceExpirationDateCommand;

        /// <summary>
        /// Filled by RefreshPermissions, which diffs it against server data, and reduced by
        /// RemovePermissionById. Its view applies PermissionsComparer.
        /// </summary>
        private ObservableCollection<PermissionEntry> _permissions;

        private PermissionEntry _selectedPermission;

        private ListCollectionView _permissionsView;

        /// <summary>
        /// Readonly: LoadFirewallPolicyAssociations clears and refills this collection rather than
        /// replacing it, so the view built on it in the constructor keeps working.
        /// </summary>
        private readonly ObservableCollection<FirewallRule> _firewallPolicyAssociations;

        private readonly ListCollectionView _firewallPolicyAssociationsView;

        private ObservableCollection<RoutingRule> _routingRules;

        private ListCollectionView _routingRulesView;

        /// <summary>
        /// The lists and views must exist before TryApplyRename runs, and deviceInfo must be
        /// assigned first because TryApplyRename writes into DeviceInfo. Details are copied only
        /// when parent.DeviceId matches ID.
        /// </summary>
        public DeviceViewModel(DeviceRecord parent, DeviceNode node)
          : base(parent.DeviceId, node)
        {
            this._firewallPolicyAssociations = new ObservableCollection<FirewallRule>();
            this._firewallPolicyAssociationsView = new ListCollectionView(_firewallPolicyAssociations);
            // A CustomSort comparer orders the associations. The routing rules view gets no sort,
            // so it shows rules in insertion order.
            _firewallPolicyAssociationsView.CustomSort = new FirewallPolicyAssociation_ByInheritedAndUsername_Comparer();
            this._permissions = new ObservableCollection<PermissionEntry>();
            this._permissionsView = new ListCollectionView(_permissions);
            this._permissionsView.CustomSort = new PermissionsComparer();
            this._routingRules = new ObservableCollection<RoutingRule>();
            this._routingRulesView = new ListCollectionView(_routingRules);
            // Uses the global manager's ServerProtocol, so MainApplication.Manager must be set up
            // before any of these view models is built.
            this.deviceInfo = new DeviceDetails(MainApplication.Manager.ServerProtocol);
            this.TryApplyRename(parent);
        }

        public DeviceDetails DeviceInfo
        {
            get { return this.deviceInfo; }
            private set { this.deviceInfo = value; }
        }

        public bool IsAdministratorInRootFolder
        {
            get { return MainApplication.Manager.IsAdministratorInRootFolder; }
        }

        public bool IsAdministratorViewDomainOperationLogs
        {
            get { return MainApplication.Manager.IsAdministratorViewDomainOperationLogs; }
        }

        /// <summary>
        /// The button shows only for installer devices that are not routers. Platform IDs other
        /// than 4 always show it. On platform 4 it shows for X64, which falls through to true, or
        /// for X86; any other architecture hides it.
        /// </summary>
        public bool ShowActivateLicenseButton
        {
            get
            {
                if (DeviceInfo.IsInstaller && !DeviceInfo.IsRouter)
                {
                    // Worked case: OSPlatformID 4 with X86 fails the X64 test and returns true
                    // from the inner line. The same platform with any third architecture returns
                    // false.
                    if (DeviceInfo.OSPlatformID == 4 && !DeviceInfo.CPUArchitecture.Equals(global::DeviceInfo.CpuArchitecture.X64))
                    {
                        return DeviceInfo.CPUArchitecture.Equals(global::DeviceInfo.CpuArchitecture.X86);
                    }

                    return true;
                }

                return false;
            }
        }

        public override bool IsAssistanceRequested
        {
            get { return DeviceInfo.IsAssistanceRequested; }
        }

        /// <summary>
        /// The parameter is handed to ConnectDesktop, which does not read it.
        /// </summary>
        public ICommand ConnectCommand
        {
            get
            {
                if (_connectCommand == null)
                {
                    _connectCommand = new RelayCommand(param => ConnectDesktop(param));
                }

                return _connectCommand;
            }
        }

        public ICommand ConnectVPNCommand
        {
            // Three checks run in order, and each one shows an error and stops. Devices behind the
            // same LAN skip both license checks. Only when all three pass is a VPN session
            // requested.
            get { return _connectVPNCommand ?? (_connectVPNCommand = new RelayCommand(param =>
                {
                    if (!DeviceInfo.IsBehindSameLAN && MainApplication.Manager.CurrentDomainProperties.UbiquityExpired)
                    {
                        MainApplication.MainWindow.ShowErrorMessage(HelperMessage.UBIQUITY_LICENSE_EXPIRED);
                        return;
                    }

                    // The missing-license error needs every one of these at once: the device is
                    // not on the same LAN, it has no valid license, the domain has neither basic
                    // concurrent access nor the unlimited license, and the domain license status
                    // is something other than NoStatus. A domain with NoStatus never reaches this
                    // error.
                    if (!DeviceInfo.IsBehindSameLAN && !DeviceInfo.HasValidUbiquityLicense && !MainApplication.Manager.CurrentDomainProperties.HasDomainBasicConcurrentRuntimeAccess && !MainApplication.Manager.CurrentDomainProperties.HasUbiquityXUnlimited && MainApplication.Manager.CurrentDomainProperties.UbiquityLicenseStatus != DomainAction.NoStatus)
                    {
                        MainApplication.MainWindow.ShowErrorMessage(HelperMessage.UBIQUITY_LICENSE_MISSING);
                        return;
                    }

                    // Only non-router devices whose client version is at least
                    // MinimumBridgeVersion are rejected for having an empty bridge IP. Older
                    // clients and routers pass with no bridge address.
                    if ((string.IsNullOrEmpty(DeviceInfo.PrivateBridgeIPDisplay) && (DeviceInfo.ClientVersion >= ClientVersions.MinimumBridgeVersion) && (!DeviceInfo.IsRouter)))
                    {
                        MainApplication.MainWindow.ShowErrorMessage(HelperMessage.UBIQUITY_DEVICE_VPN_NOT_CONNECTED);
                        return;
                    }

                    Logger.DebugLog("Auto VPN choice for device ubiquity.");
                    Logger.DebugLog("Will not try desktop connection.");

                    // The fourth argument is true here and false in ConnectDesktop, and the page
                    // kind selects the Vpn view.
                    MainApplication.Manager.RequestRemoteSession(DeviceInfo.GUID, null, null, true, App.Views.DeviceWindow.PageKind.Vpn);
                })); }
        }

        /// <summary>
        /// Asks for confirmation in an input dialog. Only when the result is enabled does it send
        /// the close message, carrying the dialog's label as RequestType.
        /// </summary>
        public ICommand CloseRequestedAssistanceCommand
        {
            get
            {
                if (closeAssistanceRequestCommand == null)
                {
                    closeAssistanceRequestCommand = new RelayCommand((param) =>
                    {
                        string message = "Are you sure you want to close the current request assistance session for device '" + this.DeviceInfo.Name + "' ?";

                        // The returned FlagLabel carries both whether the user confirmed and the
                        // text they entered.
                        FlagLabel res = InputDialogs.ShowInputDialog("Close request assistance", message, true, null, 0, null);
                        if (res.IsEnabled())
                        {
                            CloseDeviceRequestAssistance cdar = default(CloseDeviceRequestAssistance);
                            cdar.DeviceID = this.DeviceInfo.GUID;
                            cdar.RequestType = res.GetLabel();
                            MainApplication.Manager.SendMessage(MessageKind.CloseRequestedAssistance, cdar);

                            Logger.DebugLog("Closed assistance request for device " + this.DeviceInfo.Name);
                        }
                    });
                }

                return closeAssistanceRequestCommand;
            }
        }

        /// <summary>
        /// All of the logic lives in HandleUpdateAction, which picks the action from the device's
        /// current update status.
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                if (_updateCommand == null)
                {
                    _updateCommand = new RelayCommand((param) =>
                    {
                        HandleUpdateAction();
                    }
                    );
                }

                return _updateCommand;
            }
        }

        /// <summary>
        /// Copies DisplayedGUID without the characters &lt; &gt; : " / | ? *; for example
        /// "ab:cd|ef" becomes "abcdef". Any exception from the regex or the clipboard is logged and
        /// not rethrown, so the command never fails toward the UI.
        /// </summary>
        public ICommand CopyDeviceIDCommand
        {
            get
            {
                if (_copyDeviceIDCommand == null)
                {
                    _copyDeviceIDCommand = new RelayCommand(param =>
                    {
                        try
                        {
                            string deviceID = System.Text.RegularExpressions.Regex.Replace(DeviceInfo.DisplayedGUID, @"[<>:""/\|?*]", string.Empty);
                            System.Windows.Clipboard.SetDataObject(deviceID);
                        }
                        catch (Exception e)
                        {
                            Logger.ErrorLog(e);
                        }
                    });
                }

                return _copyDeviceIDCommand;
            }
        }

        /// <summary>
        /// Chosen again on each read from the current availability flags. Desktop wins over VPN.
        /// When neither is available, a cached command that does nothing is returned, so the
        /// binding never gets null.
        /// </summary>
        public ICommand BestConnectCommand
        {
            get
            {
                if (DeviceInfo.IsAvailableForDesktop)
                {
                    return ConnectCommand;
                }
                else if (DeviceInfo.IsAvailableForVPN)
                {
                    return ConnectVPNCommand;
                }
                else
                {
                    if (_bestConnectCommand == null)
                    {
                        _bestConnectCommand = new RelayCommand(param => { });
                    }
                }

                return _bestConnectCommand;
            }
        }

        /// <summary>
        /// Works only for installer devices. The prompt starts from the current Name. On confirm,
        /// only the server rename request is sent; the local Name is not changed here.
        /// </summary>
        public override ICommand RenameCommand
        {
            get
            {
                if (_renameCommand == null)
                {
                    _renameCommand = new RelayCommand(param =>
                    {
                        if (DeviceInfo.IsInstaller == false)
                        {
                            return;
                        }

                        string name = Name;

                        FlagLabel results = InputDialogs.PromptText(name, 90);
                        if (results.IsEnabled())
                        {
                            MainApplication.Manager.ServerProtocol.Device_Rename(this.DeviceInfo.GUID, results.GetLabel(), false, false, false, PolicyAction.Allow);
                        }
                    }
                    );
                }

                return _renameCommand;
            }
        }

        /// <summary>
        /// Works only for installer devices. Routers and ordinary devices get different caption and
        /// message texts. On Yes, the request is sent through SendRetryCount with this item's ID.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RelayCommand(param =>
                    {
                        if (DeviceInfo.IsInstaller == false)
                        {
                            return;
                        }

                        string caption = string.Empty;
                        string message = string.Empty;
                        if (DeviceInfo.IsRouter == true)
                        {
                            caption = HelperMessage.MSG_DELETE_ROUTER_CAPTION;
                            message = HelperMessage.MSG_DELETE_ROUTER;
                        }
                        else
                        {
                            caption = HelperMessage.MSG_DELETE_DEVICE_CAPTION;
                            message = HelperMessage.MSG_DELETE_DEVICE;
                        }

                        if (MainApplication.MainWindow.ConfirmYesNo(caption, message, MessageBoxImage.Question) == true)
                        {
                            MainApplication.Manager.SendRetryCount(this.ID);
                        }
                    }
                    );
                }

                return _deleteCommand;
            }
        }

        /// <summary>
        /// Chooses the action by UpdateStatus. NO_TASK and FAILED open the scheduling form, PATCH
        /// and UPDATE ask for confirmation, and any other status does nothing. Every path that
        /// sends a request then calls OnRefresh so the device is synced again.
        /// </summary>
        private void HandleUpdateAction()
        {
            if ((DeviceInfo.UpdateStatus == global::DeviceInfo.UpdateStatusKind.NO_TASK) || (DeviceInfo.UpdateStatus == global::DeviceInfo.UpdateStatusKind.FAILED))
            {
                // True only for NO_TASK; FAILED passes false, so the form is reset for a retry
                // instead of a new update.
                bool isUpdate = DeviceInfo.UpdateStatus == global::DeviceInfo.UpdateStatusKind.NO_TASK;
                UpdateConfigurationForm uw = new UpdateConfigurationForm();
                uw.ResetToNow(isUpdate);
                uw.ShowDialog();
                if (uw.FinalResult == true)
                {
                    // The task targets only this device. The form's channel becomes Type, the mode
                    // box index becomes When, StartTime becomes DateTime and EndTime becomes
                    // Repeat.
                    TaskOperation_Create createOperation = new TaskOperation_Create
                    {
                        DeviceIDs = new List<int> { DeviceInfo.ID },
                        Type = (int)uw.GetChannel(),
                        When = uw.ModeBox.SelectedIndex,
                        DateTime = uw.StartTime,
                        Repeat = uw.EndTime
                    };

                    MainApplication.Manager.SendMessage(MessageKind.ScheduleUpdate, createOperation);
                    OnRefresh();
                }
            }
            else if (DeviceInfo.UpdateStatus == global::DeviceInfo.UpdateStatusKind.PATCH)
            {
                // PATCH and UPDATE send the same TaskOperation_InstallPatch message; only the
                // confirmation text differs.
                if (MainApplication.MainWindow.ConfirmYesNo(HelperMessage.MSG_UPDATE_DEVICE_CAPTION, HelperMessage.MSG_UPDATE_DEVICE_PATCH, MessageBoxImage.Question) == true)
                {
                    TaskOperation_InstallPatch installPatch = new TaskOperation_InstallPatch
                    {
                        DeviceIDs = new List<int> { DeviceInfo.ID }
                    };
                    MainApplication.Manager.SendMessage(MessageKind.InstallUpdate, installPatch);
                    OnRefresh();
                }
            }
            else if (DeviceInfo.UpdateStatus == global::DeviceInfo.UpdateStatusKind.UPDATE)
            {
                if (MainApplication.MainWindow.ConfirmYesNo(HelperMessage.MSG_UPDATE_DEVICE_CAPTION, HelperMessage.MSG_UPDATE_DEVICE_UPDATE, MessageBoxImage.Question) == true)
                {
                    TaskOperation_InstallPatch installUpdate = new TaskOperation_InstallPatch
                    {
                        DeviceIDs = new List<int> { DeviceInfo.ID }
                    };
                    MainApplication.Manager.SendMessage(MessageKind.InstallUpdate, installUpdate);
                    OnRefresh();
                }
            }
        }

        /// <summary>
        /// The command parameter is passed through to UnregisterLicense as the license group.
        /// </summary>
        public RelayCommand UnregisterLicenseCommand
        {
            get
            {
                if (_unregisterLicenseCommand == null)
                {
                    _unregisterLicenseCommand = new RelayCommand((licenseGroup) => UnregisterLicense(licenseGroup));
                }

                return _unregisterLicenseCommand;
            }
        }

        /// <summary>
        /// Returns silently when the server protocol is not connected. The parameter is cast
        /// directly, so it is expected to be a LicenseGroup.
        /// </summary>
        private void UnregisterLicense(object licenseGroup)
        {
            if (MainApplication.Manager.ServerProtocol.IsConnected == false)
            {
                return;
            }

            LicenseGroup license = (LicenseGroup)licenseGroup;
            // Legacy editions need at least one registered device, and the user must confirm.
            // Other editions are unregistered at once, with no prompt.
            if (LicenseRules.IsLegacyEdition(license.Type) == true)
            {
                if (license.DevicesCount > 0)
                {
                    string message = HelperMessage.MSG_UNREGISTER_UBIQUITY_LICENSE_1;
                    message += Environment.NewLine;
                    // The count is placed in front of a singular or plural text: DevicesCount 1
                    // gives "1" plus the single text, and 3 gives "3" plus the multiple text.
                    message += license.DevicesCount + (license.DevicesCount == 1 ? HelperMessage.MSG_UNREGISTER_LICENSE_2_SINGLE : HelperMessage.MSG_UNREGISTER_LICENSE_2_MULTIPLE);
                    message += HelperMessage.MSG_UNREGISTER_UBIQUITY_LICENSE_3;
                    if (MainApplication.MainWindow.ConfirmYesNo(HelperMessage.MSG_UNREGISTER_LICENSE_CAPTION, message, MessageBoxImage.Question) == true)
                    {
                        MainApplication.Manager.License_Device_Unregister(DeviceInfo.GUID, license.SerialNumber);
                    }
                }
                else
                {
                    // A legacy license with no devices only shows an error, and no unregister
                    // request is sent.
                    string message = HelperMessage.MSG_UNREGISTER_UBIQUITY_LICENSE;
                    message += HelperMessage.MSG_UNREGISTER_LICENSE_1;
                    MainApplication.MainWindow.ShowErrorMessage(message);
                    return;
                }
            }
            else
            {
                MainApplication.Manager.License_Device_Unregister(DeviceInfo.GUID, license.SerialNumber);
            }
        }

        /// <summary>
        /// True when any local entry that is not inherited has UserAssignmentCount equal to the
        /// given ID. Inherited entries never count, so they do not block adding a direct
        /// permission.
        /// </summary>
        private bool isPermissionExists(int userID)
        {
            Func<PermissionEntry, bool> queryLocals = delegate(PermissionEntry permission)
            {
                return permission.UserAssignmentCount == userID && !permission.Inherited;
            };

            return _permissions.Where(queryLocals).Count() > 0;
        }

        /// <summary>
        /// The group version of the same test, comparing GroupAssignmentCount and again ignoring
        /// inherited entries.
        /// </summary>
        private bool isPermissionExistsGroup(int groupID)
        {
            Func<PermissionEntry, bool> queryLocals = delegate(PermissionEntry permission)
            {
                return permission.GroupAssignmentCount == groupID && !permission.Inherited;
            };

            return _permissions.Where(queryLocals).Count() > 0;
        }

        /// <summary>
        /// A null fpa means create and a FirewallRule means edit. The window is stored in the field
        /// before the two requests are sent and before the modal ShowDialog, so any method that
        /// checks the field can reach it while it is open. The field is cleared afterwards whether
        /// or not the user confirmed.
        /// </summary>
        private void EditPermission(FirewallRule fpa)
        {
            _firewallPolicyAssociationWindow = new FirewallPolicyAssociationWindow(fpa);

            MainApplication.Manager.SendCapacityRequest(0, this.ID);
            MainApplication.Manager.SendWriteRequest(0, this.ID);

            _firewallPolicyAssociationWindow.ShowDialog();

            if (_firewallPolicyAssociationWindow.FinalResult == true)
            {
                // The user, group, policy and action are read only after the dialog closes with
                // FinalResult true.
                int policyID = _firewallPolicyAssociationWindow.GetSelectedFirewallPolicyId();
                int userID = _firewallPolicyAssociationWindow.GetSelectedUserId();
                int groupID = _firewallPolicyAssociationWindow.GetSelectedGroupId();
                bool allow = _firewallPolicyAssociationWindow.SelectedAction == FirewallPolicyAssociationWindow.PolicyAction.Allow;

                if (fpa == null)
                {
                    //Create
                    MainApplication.Manager.SendRemoteOptions(policyID, 0, this.ID, userID, groupID, allow);
                }
                else
                {
                    //Edit
                    bool isPolicyDifferent = fpa.FirewallPolicyID != policyID;
                    // Example: an existing rule with user 5 and group 0, edited to user 0 and
                    // group 7, sets this flag to true. The new user and group IDs are sent either
                    // way, and the flags mark which parts changed.
                    bool isUserGroupDifferent = fpa.UserID != userID || fpa.GroupID != groupID;
                    bool isActionDifferent = fpa.Allow != allow;
                    MainApplication.Manager.SendDisplayOptions(fpa.ID, 0, DeviceInfo.ID, isPolicyDifferent, policyID, isUserGroupDifferent, userID,
                                                                                                       groupID, isActionDifferent, allow);
                }
            }

            _firewallPolicyAssociationWindow = null;
        }

        public ICommand CreateFirewallPolicyAssociationCommand
        {
            get
            {
                if (_createFirewallPolicyAssociationCommand == null)
                {
                    _createFirewallPolicyAssociationCommand = new RelayCommand((param) =>
                        {
                            EditPermission(null);
                        }
                         );
                }

                return _createFirewallPolicyAssociationCommand;
            }
        }

        public ICommand EditFirewallPolicyAssociationCommand
        {
            get
            {
                if (_editFirewallPolicyAssociationCommand == null)
                {
                    // The parameter is cast with as, so anything that is not a FirewallRule
                    // arrives as null and opens the dialog in create mode.
                    _editFirewallPolicyAssociationCommand = new RelayCommand((param) => { EditPermission(param as FirewallRule); });
                }

                return _editFirewallPolicyAssociationCommand;
            }
        }

        public ICommand DeleteFirewallPolicyAssociationCommand
        {
            get
            {
                if (_deleteFirewallPolicyAssociationCommand == null)
                {
                    // Deletes with no confirmation. A null parameter, or one that is not a
                    // FirewallRule, is ignored.
                    _deleteFirewallPolicyAssociationCommand = new RelayCommand((param) =>
                    {
                        FirewallRule fpa = param as FirewallRule;
                        if (fpa != null)
                        {
                            MainApplication.Manager.SendPolicyFlags(fpa.ID, 0, this.ID);
                        }
                    }
                     );
                }

                return _deleteFirewallPolicyAssociationCommand;
            }
        }

        public ICommand AddPermissionCommand
        {
            get
            {
                if (_addPermissionCommand == null)
                {
                    // A user or group ID of zero means that side is not set, and its duplicate
                    // check is skipped. When both are set, both checks run. The check only sees
                    // the local, non-inherited entries in _permissions.
                    _addPermissionCommand = new RelayCommand((param) =>
                        {
                            ViewItem ugs = param as ViewItem;

                            if (ugs.UserID != 0)
                            {
                                if (isPermissionExists(ugs.UserID) == true)
                                {
                                    MainApplication.MainWindow.ShowMessage(HelperMessage.MSG_PERMISSION_EXISTS, MessageBoxImage.Information);
                                    return;
                                }
                            }
                            if (ugs.GroupID != 0)
                            {
                                if (isPermissionExistsGroup(ugs.GroupID) == true)
                                {
                                    MainApplication.MainWindow.ShowMessage(HelperMessage.MSG_PERMISSION_EXISTS_GROUP, MessageBoxImage.Information);
                                    return;
                                }
                            }

                            // The add request uses 0 as the first argument and carries this item's
                            // ID with the user and group IDs.
                            MainApplication.Manager.SendDisplayRectangle(0, this.ID, ugs.UserID, ugs.GroupID, 0, 0);
                        }
                        );
                }

                return _addPermissionCommand;
            }
        }

        public ICommand RemovePermissionCommand
        {
            get
            {
                if (_removePermissionCommand == null)
                {
                    // The parameter is cast directly, so it must be a PermissionEntry or null;
                    // null does nothing. Only the server request is sent, and the local list is
                    // not changed here.
                    _removePermissionCommand = new RelayCommand((param) =>
                        {
                            PermissionEntry p = (PermissionEntry)param;
                            if (p != null)
                            {
                                MainApplication.Manager.SendHostCode(p.ObjectId);
                            }
                        }
                        );
                }

                return _removePermissionCommand;
            }
        }

        public ICommand CreateRoutingRuleCommand
        {
            get
            {
                if (_createRoutingRuleCommand == null)
                {
                    // Passing null makes EditRoutingRule open an empty form and create a new rule
                    // on confirm.
                    _createRoutingRuleCommand = new RelayCommand((param) =>
                        {
                            EditRoutingRule(null);
                        }
                        );
                }

                return _createRoutingRuleCommand;
            }
        }

        public ICommand EditRoutingRuleCommand
        {
            get
            {
                if (_editRoutingRuleCommand == null)
                {
                    // A parameter that is not a RoutingRule becomes null and so opens the create
                    // form.
                    _editRoutingRuleCommand = new RelayCommand((param) =>
                        {
                            EditRoutingRule(param as RoutingRule);
                        });
                }

                return _editRoutingRuleCommand;
            }
        }

        public ICommand DeleteRoutingRuleCommand
        {
            get
            {
                if (_deleteRoutingRuleCommand == null)
                {
                    _deleteRoutingRuleCommand = new RelayCommand((param) =>
                        { 
                            DeleteRoutingRule(param); 
                        });
                }

                return _deleteRoutingRuleCommand;
            }
        }

        public ICommand RuntimeRequireUserAuthorizationChangedCommand
        {
            // Sends the value DeviceInfo holds when the command runs, so the bound control must
            // have written the new value into DeviceInfo before the command is invoked.
            get { return _remoteControlRequireUserAuthorizationChangedCommand ?? (_remoteControlRequireUserAuthorizationChangedCommand = new RelayCommand(param => 
                {
                    MainApplication.Manager.ServerProtocol.Device_RuntimeRequireUserAuthorization_Edit(DeviceInfo.GUID, DeviceInfo.RuntimeRequireUserAuthorization);
                })); }
        }

        public ICommand CanRequestAssistanceChangedCommand
        {
            // Sends the current flag together with the current expiration date, so both are resent
            // even when only the flag changed.
            get { return _remoteControlCanRequestAssistanceChangedCommand ?? (_remoteControlCanRequestAssistanceChangedCommand = new RelayCommand(param =>
            {
                MainApplication.Manager.ServerProtocol.Device_CanRequestAssistance_Edit(DeviceInfo.GUID, DeviceInfo.CanRequestAssistance, DeviceInfo.RequestAssistanceExpirationDate);
            })); }
        }

        public ICommand RequestAssistanceExpirationDateCommand
        {
            // Sends only when the date differs from the last one recorded. The recorded date is
            // updated first, so a second run with the same date sends nothing. Example: a new date
            // is sent once and the next identical run is skipped.
            get { return _remoteControlRequestAssistanceExpirationDateCommand ?? (_remoteControlRequestAssistanceExpirationDateCommand = new RelayCommand(param =>
            {
                if (DeviceInfo.RequestAssistanceExpirationDate != DeviceInfo.CurrentRequestAssistanceExpirationDate)
                {
                    DeviceInfo.CurrentRequestAssistanceExpirationDate = DeviceInfo.RequestAssistanceExpirationDate;
                    MainApplication.Manager.ServerProtocol.Device_CanRequestAssistance_Edit(DeviceInfo.GUID, DeviceInfo.CanRequestAssistance, DeviceInfo.RequestAssistanceExpirationDate);
                }
            })); }
        }

        /// <summary>
        /// Null when Parent is not a DeviceNode, which also makes Path empty and stops the folder
        /// walks in the Collect methods at once.
        /// </summary>
        public FolderItem ParentFolder
        {
            get { return Parent is DeviceNode ? (Parent as DeviceNode).ParentFolder : null; }
        }

        public ObservableCollection<PermissionEntry> Permissions
        {
            get { return _permissions; }
        }

        /// <summary>
        /// A linear search that removes only the first entry whose ObjectId matches. With IDs [4,
        /// 9, 9], removing 9 deletes index 1. When nothing matches, index ends equal to Count and
        /// nothing is removed.
        /// </summary>
        public void RemovePermissionById(int permissionID)
        {
            int index = 0;
            for (index = 0; index < _permissions.Count(); index++)
            {
                if (_permissions[index].ObjectId == permissionID)
                {
                    break;
                }
            }

            if (index < _permissions.Count())
            {
                _permissions.RemoveAt(index);
            }
        }

        /// <summary>
        /// Raises the change only when the reference differs, so setting the same entry again does
        /// not notify the binding.
        /// </summary>
        public PermissionEntry SelectedPermission
        {
            get { return _selectedPermission; }
            set
            {
                if (_selectedPermission != value)
                {
                    _selectedPermission = value;
                    OnPropertyChanged("SelectedPermission");
                }
            }
        }

        public ListCollectionView PermissionsView
        {
            get { return _permissionsView; }
        }

        public ObservableCollection<FirewallRule> FirewallPolicyAssociations
        {
            get { return _firewallPolicyAssociations; }
        }

        public ListCollectionView FirewallPolicyAssociationsView
        {
            get { return _firewallPolicyAssociationsView; }
        }

        public ObservableCollection<RoutingRule> RoutingRules
        {
            get { return _routingRules; }
        }

        public ListCollectionView RoutingRulesView
        {
            get { return _routingRulesView; }
        }

        /// <summary>
        /// Updates for other devices are ignored; only a matching GUID updates DeviceInfo.
        /// </summary>
        internal void ApplyFolderUpdate(SynchronizeDeviceInfo sdi)
        {
            if (AddressHelper.GuidEquals(sdi.GUID, DeviceInfo.GUID) == true)
            {
                DeviceInfo.UpdateParameters(sdi);
            }
        }

        /// <summary>
        /// Same guard as ApplyFolderUpdate, for the other kind of update data.
        /// </summary>
        internal void ApplyDeviceUpdate(ku devInfo)
        {
            if (AddressHelper.GuidEquals(devInfo.DeviceGuid, DeviceInfo.GUID) == true)
            {
                DeviceInfo.UpdateParameters(devInfo);
            }
        }

        /// <summary>
        /// Returns this when the record's DeviceId matches ID, so a caller looping over several
        /// models can tell which one took the update; otherwise it returns null. Path is copied
        /// again because it comes from the current parent folder chain.
        /// </summary>
        public DeviceViewModel TryApplyRename(DeviceRecord parent)
        {
            if (parent.DeviceId == ID)
            {
                Name = parent.Name;
                DeviceInfo.UpdateParameters(parent);
                DeviceInfo.Path = Path;
                return this;
            }

            return null;
        }

        /// <summary>
        /// Matches router.FolderID against ID, not a device ID. It then copies the name, details
        /// and path the same way TryApplyRename does.
        /// </summary>
        public DeviceViewModel TryApplyRenameFromLink(Router router)
        {
            if (router.FolderID == ID)
            {
                Name = router.Name;
                DeviceInfo.UpdateParameters(router);
                DeviceInfo.Path = Path;
                return this;
            }

            return null;
        }

        /// <summary>
        /// The path of the nearest parent folder, or empty when there is no parent folder.
        /// </summary>
        public string Path
        {
            get
            {
                if (ParentFolder == null)
                {
                    return string.Empty;
                }

                return ParentFolder.Path;
            }
        }

        /// <summary>
        /// Always asks for a device sync and raises a property change. The later requests depend on
        /// the device's rights flags: user-related data needs IsAdministratorWriteUsers, while
        /// permissions, associations and routing rules each check IsNetworkSecurity separately.
        /// </summary>
        public override void OnRefresh()
        {
            ServerProtocolClient sp = MainApplication.Manager.ServerProtocol;
            sp.Device_Sync(DeviceInfo.ID);
            OnPropertyChanged(Resources2.GetString(884142902));
            if (DeviceInfo.IsAdministratorWriteUsers == true)
            {
                MainApplication.Manager.SendPairValue(0, DeviceInfo.ID);
            }
            if (DeviceInfo.IsNetworkSecurity == true)
            {
                MainApplication.Manager.ServerProtocol.SharedResources_DevicePermissions_Group(0, this.ID);
            }
            if (DeviceInfo.IsNetworkSecurity == true)
            {
                MainApplication.Manager.FirewallPolicy_Association_GetAll(this.ID);
            }
            // The routing rules are asked for under the same right; VpnInitiator routes what they list.
            if (DeviceInfo.IsNetworkSecurity == true)
            {
                // The request object carries only this item's ID.
                MainApplication.Manager.SendMessage(MessageKind.RoutingRulesRequest, new ObjectRequest { Id = this.ID });
            }
        }

        /// <summary>
        /// Walks from the parent folder up to the root. Each folder first refreshes its match lists
        /// from the nodes, then adds its FirewallRulesFolder children, so the nearest folder's
        /// policies come first. The list is handed on only while the association window is open,
        /// but the folder matching runs every time.
        /// </summary>
        public void CollectFirewallPolicies(List<FirewallNodeInfo> nodes)
        {
            List<FirewallRulesFolder> firewallFolders = new List<FirewallRulesFolder>();

            for (FolderItem fvm = ParentFolder; fvm != null; fvm = fvm.ParentFolder)
            {
                // Update association dynamic lists.
                fvm.CollectMatches(nodes);
                // For each folder
                firewallFolders.AddRange(from item in fvm.PermissionCategory.Children where item is FirewallRulesFolder select item as FirewallRulesFolder);
            }

            if (_firewallPolicyAssociationWindow != null)
            {
                _firewallPolicyAssociationWindow.SetFirewallPolicies(firewallFolders);
            }
        }

        /// <summary>
        /// Walks up the folder chain like CollectFirewallPolicies. Each folder is rematched with
        /// only the group and user lists enabled, then its UserEditor children and DeviceLeaf
        /// children are gathered. Both lists go to the association window only while it is open.
        /// </summary>
        public void CollectRoutingRules(List<UserInfo> users, List<GroupAssignment> groups)
        {
            List<UserEditor> userItems = new List<UserEditor>();
            List<DeviceLeaf> deviceItems = new List<DeviceLeaf>();

            for (FolderItem fvm = ParentFolder; fvm != null; fvm = fvm.ParentFolder)
            {
                // Update association dynamic lists.
                fvm.CollectMatchesInChildren(new List<DeviceEntry>(), false, new List<DeviceRecord>(), false, groups, true, users, true, new List<FirewallNodeInfo>(), false, false);
                // For each user
                userItems.AddRange(from item in fvm.PolicyCategory.Children where item is UserEditor select item as UserEditor);

                // For each device
                deviceItems.AddRange(from item in fvm.AssociationCategory.Children where item is DeviceLeaf select item as DeviceLeaf);
            }

            if (_firewallPolicyAssociationWindow != null)
            {
                _firewallPolicyAssociationWindow.SetUserGroups(userItems, deviceItems);
            }
        }

        /// <summary>
        /// Clears and rebuilds the list from the server data. Each owner fills either UserID or
        /// GroupID according to UOwner, and the other stays 0. The target fills FolderID or
        /// MachineID in the same way. Refresh then applies the custom sort again.
        /// </summary>
        internal void LoadFirewallPolicyAssociations(List<FirewallPolicyAssociationInfo> fpaList)
        {
            FirewallPolicyAssociations.Clear();
            foreach (FirewallPolicyAssociationInfo fpa in fpaList)
            {
                FirewallRule fpaItem = new FirewallRule(fpa.ID)
                {
                    Allow = fpa.Allow == PolicyAction.Allow,
                    UserID = fpa.UOwner == BoolFlag.user ? fpa.OwnerID : 0,
                    GroupID = fpa.UOwner == BoolFlag.group ? fpa.OwnerID : 0,
                    FolderID = fpa.TargetType == BoolFlag.folder ? fpa.TargetID : 0,
                    MachineID = fpa.TargetType == BoolFlag.machine ? fpa.TargetID : 0,
                    FirewallPolicyID = fpa.FirewallPolicyID,
                    FirewallPolicyName = fpa.FirewallPolicyName,
                    UserGroupDisplay = fpa.UsernameDomain,
                    Inherited = (fpa.TargetType == BoolFlag.machine && fpa.TargetID == this.ID) ? false : true
                };

                FirewallPolicyAssociations.Add(fpaItem);
            }

            FirewallPolicyAssociationsView.Refresh();
        }

        public void RefreshPermissions(Sheet notify)
        {
            // Both sets are snapshots taken before any change, so adding to _permissions inside
            // the loop does not change how later IDs are classified. Example: current {1, 2} and
            // incoming {2, 3} add 3, update 2 and remove 1.
            HashSet<int> incomingPermissions = new HashSet<int>(notify.Items.Select(x => x.HDomainObjectID));
            HashSet<int> currentPermissions = new HashSet<int>(Permissions.Select(p => p.ObjectId));
            IEnumerable<int> toAdd = incomingPermissions.Except(currentPermissions);
            IEnumerable<int> toRemove = currentPermissions.Except(incomingPermissions);
            // The incoming IDs that are already present locally, which are updated in place rather
            // than replaced.
            IEnumerable<int> toUpdate = incomingPermissions.Except(toAdd);

            foreach (AccessEntryData receivedPermission in notify.Items)
            {
                if (toAdd.Contains(receivedPermission.HDomainObjectID))
                {
                    // New entries take the sheet's Row and Column, plus a flag that is true when
                    // the parent folder's ID is 0.
                    _permissions.Add(new PermissionEntry(receivedPermission, notify.Row, notify.Column, ParentFolder.ID == 0, false));
                }
                else if (toUpdate.Contains(receivedPermission.HDomainObjectID))
                {
                    _permissions.First(p => p.ObjectId == receivedPermission.HDomainObjectID).LoadFromData(receivedPermission);
                }
            }

            // Removal loops over a ToList copy, because removing from the collection while
            // enumerating it directly would throw.
            foreach (PermissionEntry p in _permissions.ToList())
            {
                if (toRemove.Contains(p.ObjectId))
                {
                    _permissions.Remove(p);
                }
            }
        }

        /// <summary>
        /// Sends the notes currently held in DeviceInfo; nothing is read from the UI here.
        /// </summary>
        public void SaveNotes()
        {
            DeviceNotesEdit notesEdit = new DeviceNotesEdit
            {
                DeviceID = DeviceInfo.ID,
                Notes = DeviceInfo.Notes
            };

            MainApplication.Manager.SendMessage(MessageKind.EditDeviceNotesRequest, notesEdit);
        }

        /// <summary>
        /// Scales the coordinates by 1e7 and truncates them to int. For example, 48.8566 becomes
        /// 488566000, and even 180 degrees (1.8e9) fits within int. X is stored as Latitude and Y
        /// as Longitude.
        /// </summary>
        public void SaveLocation()
        {
            DeviceLocationEdit locationEdit = default(DeviceLocationEdit);
            locationEdit.DeviceID = DeviceInfo.ID;
            locationEdit.Address = DeviceInfo.DevLocation.GetCaption();
            locationEdit.Latitude = (int)(DeviceInfo.DevLocation.GetX() * 1e+07);
            locationEdit.Longitude = (int)(DeviceInfo.DevLocation.GetY() * 1e+07);

            MainApplication.Manager.SendMessage(MessageKind.EditMachineGeolocation, locationEdit);
        }

        /// <summary>
        /// Runs the same license checks as the VPN command, in order, stopping at the first
        /// failure. It adds a protocol-flag check tied to the UbiquityXLite domain, exempts mobile
        /// runtimes from the missing-license error, and has no bridge IP check.
        /// </summary>
        private void ConnectDesktop(object param)
        {
            if (!DeviceInfo.IsBehindSameLAN && MainApplication.Manager.CurrentDomainProperties.UbiquityExpired)
            {
                MainApplication.MainWindow.ShowErrorMessage(HelperMessage.UBIQUITY_LICENSE_EXPIRED);
                return;
            }

            // A device with this protocol flag bit set cannot use desktop connection in a
            // UbiquityXLite domain.
            if ((DeviceInfo.ProtocolFlags & 0x100000u) != 0u && MainApplication.Manager.CurrentDomainProperties.UbiquityXLite)
            {
                MainApplication.MainWindow.ShowErrorMessage(Resources2.GetString(884086214));
                return;
            }

            if (!DeviceInfo.IsBehindSameLAN && !DeviceInfo.HasValidUbiquityLicense && !MainApplication.Manager.CurrentDomainProperties.HasUbiquityXUnlimited && !MainApplication.Manager.CurrentDomainProperties.HasDomainBasicConcurrentRuntimeAccess && !DeviceInfo.IsMobileRuntime && MainApplication.Manager.CurrentDomainProperties.UbiquityLicenseStatus != DomainAction.NoStatus)
            {
                MainApplication.MainWindow.ShowErrorMessage(HelperMessage.UBIQUITY_LICENSE_MISSING);
                return;
            }

            Logger.DebugLog("Auto VPN choice for device ubiquity.");
            Logger.DebugLog(Resources2.GetString(884085909));

            MainApplication.Manager.RequestRemoteSession(DeviceInfo.GUID, null, null, false, App.Views.DeviceWindow.PageKind.Desktop);
        }

        /// <summary>
        /// Does nothing without IsNetworkSecurity. The form is queued on the dispatcher, so it
        /// opens after the current command handler has returned. A null rule creates a routing
        /// entry for this router, while an existing rule is edited by its ID.
        /// </summary>
        private void EditRoutingRule(RoutingRule rr)
        {
            if (DeviceInfo.IsNetworkSecurity == false)
            {
                return;
            }

            Dispatcher2.GetDispatcher().BeginInvoke(new Action(() =>
            {
                RoutingRuleForm uw = new RoutingRuleForm(rr);
                uw.ShowDialog();
                if (uw.FinalResult == true)
                {
                    if (rr == null)
                    {
                        RouterPrivateSubnet routerPrivateSubnet = new RouterPrivateSubnet
                        {
                            RouterID = this.ID,
                            SubnetIP = uw.SubnetIP,
                            SubnetMask = uw.SubnetMask,
                            GatewayIP = uw.GatewayIP
                        };

                        MainApplication.Manager.SendMessage(MessageKind.CreateRoutingRuleRequest, routerPrivateSubnet);
                    }
                    else
                    {
                        MainApplication.Manager.SendAssistanceRecord(rr.ID, uw.SubnetIP, uw.SubnetMask, uw.GatewayIP);
                    }
                }
                uw = null;
            }));
        }

        /// <summary>
        /// Uses the same right check and dispatcher queuing as EditRoutingRule, but asks for a
        /// Yes/No confirmation before the delete request is sent with the rule's ID.
        /// </summary>
        private void DeleteRoutingRule(object param)
        {
            // Show message only if user have permissions
            if (DeviceInfo.IsNetworkSecurity == false)
            {
                return;
            }

            // Async update
            Dispatcher2.GetDispatcher().BeginInvoke(new Action(() =>
            {
                RoutingRule rr = param as RoutingRule;
                if (param == null)
                {
                    return;
                }

                if (MainApplication.MainWindow.ConfirmYesNo(HelperMessage.MSG_ROUTERPRIVATESUBNET_DELETE_CAPTION, HelperMessage.MSG_ROUTERPRIVATESUBNET_DELETE, MessageBoxImage.Question) == true)
                {
                    MainApplication.Manager.SendTrafficLimit(rr.ID);
                }
            }));
        }
    }
}
