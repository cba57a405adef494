/*
 * Presents one managed device to the WPF UI. DeviceDetails holds the device's state, and lazily
 * created RelayCommand properties open dialogs, check domain and license conditions, and send
 * requests through ControlCenterApp.Manager and its ServerProtocol. Server data comes back in
 * through the ApplyDeviceUpdate overloads, which match by GUID or ID before copying flags. It also
 * comes through RefreshFirewallAssociations, RefreshPermissions, CollectPolicies and
 * CollectRoutingNodes, which fill the observable collections or the open firewall policy dialog.
 * Each bound collection is wrapped in a ListCollectionView built in the constructor, two of them
 * with custom sort comparers. Update and rollback actions end with RefreshDeviceState, which asks
 * the server to resend details and, depending on rights and device kind, permissions, firewall
 * associations and routing rules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using ControlCenterUbiquity.Properties;

namespace App
{
    /// <summary>
    /// View model for one device node in a folder tree. It passes the update's ID to
    /// ManagedItemBase and keeps per-device permissions, firewall policy associations and routing
    /// rules alongside DeviceDetails.
    /// </summary>
    internal sealed class DeviceViewModel : ManagedItemBase
    {
        /// <summary>
        /// Assigned only in the constructor. After that, the ApplyDeviceUpdate overloads change
        /// this same instance through SetFlags rather than replacing it.
        /// </summary>
        private DeviceDetails _DeviceInfo;
        public DeviceDetails DeviceInfo
        {
            get { return _DeviceInfo; }
            private set { _DeviceInfo = value; }
        }

        /// <summary>
        /// Set only by EditFirewallPolicyAssociation and cleared when it ends. CollectPolicies and
        /// CollectRoutingNodes deliver their nodes only while it is non-null and drop them at any
        /// other time.
        /// </summary>
        private FirewallPolicyDialog firewallPolicyDialog;

        public DeviceViewModel(DeviceUpdate data, FolderViewModel parent)
            : base(data.ID, parent)
        {
            // Field initializers have already created the three backing collections, so the views
            // can wrap them here. CustomSort keeps associations and permissions ordered by their
            // comparers as items are added.
            _FirewallPolicyAssociationsView = new ListCollectionView(_FirewallPolicyAssociations);
            _FirewallPolicyAssociationsView.CustomSort = new PolicyAssociationComparer();
            _PermissionsView = new ListCollectionView(_Permissions);
            _PermissionsView.CustomSort = new FirewallPermissionComparer();
            _RoutingRulesView = new ListCollectionView(_RoutingRules);
            // DeviceInfo must exist before ApplyDeviceUpdate, which calls SetFlags on it.
            // base(data.ID) has already set ID, so the ID check in that overload matches and the
            // name, flags and path are copied from this first update.
            DeviceInfo = new DeviceDetails(ControlCenterApp.Manager.ServerProtocol);
            ApplyDeviceUpdate(data);
        }

        /// <summary>
        /// Pass-throughs to the manager, so bindings on this view model can read the current
        /// administrator rights.
        /// </summary>
        public Boolean IsAdministratorInRootFolder { get { return ControlCenterApp.Manager.IsAdministratorInRootFolder; } }
        public Boolean IsAdministratorViewDomainOperationLogs { get { return ControlCenterApp.Manager.IsAdministratorViewDomainOperationLogs; } }

        public Boolean ShowActivateLicenseButton
        {
            get
            {
                // True only for installer devices that are not routers and either run on a
                // non-Unix platform or, on Unix, report x86 or x86_64. A Windows installer yields
                // true whatever its CPU, while a Unix installer with any other CPUArchitecture
                // value yields false.
                return DeviceInfo.IsInstaller && !DeviceInfo.IsRouter &&                            
                    (DeviceInfo.OSPlatformID != PlatformID.Unix || 
                     DeviceInfo.CPUArchitecture.Equals(DeviceEnums.CPUArchitecture.x86) ||
                     DeviceInfo.CPUArchitecture.Equals(DeviceEnums.CPUArchitecture.x86_64));
            }
        }

        public override bool HasAssistanceRequested()
        {
            return DeviceInfo.IsAssistanceRequested;
        }

        private ICommand _ConnectCommand;
        /// <summary>
        /// Each command property in this class follows the same pattern: the RelayCommand is
        /// created on first get and that instance is returned afterwards. CanExecute always returns
        /// true here, so the gates below report refusals through message boxes rather than by
        /// disabling the button.
        /// </summary>
        public ICommand ConnectCommand
        {
            get
            {
                if (_ConnectCommand == null)
                {
                    _ConnectCommand = new RelayCommand(
                            (param) =>
                            {
                                // Expiry only matters off the LAN; a device behind the same LAN
                                // skips this check.
                                if (!DeviceInfo.IsBehindSameLAN && ControlCenterApp.Manager.CurrentDomainProperties.UbiquityExpired)
                                {
                                    MessageBoxes.ShowMessageBoxError(Resources.CannotConnectMessageExpired);
                                    return;
                                }

                                // This gate ignores IsBehindSameLAN. Any device with bit 0x100000
                                // set in ProtocolFlags is refused while the domain is
                                // UbiquityXLite, even on the same LAN.
                                if ((DeviceInfo.ProtocolFlags & 0x100000u) > 0u &&
                                     ControlCenterApp.Manager.CurrentDomainProperties.UbiquityXLite)
                                {
                                    MessageBoxes.ShowMessageBoxError(Resources.CannotConnectMessageRemoteAccessInvalid);
                                    return;
                                }

                                // All five conditions must hold to refuse. An off-LAN device
                                // without a valid license is still allowed if the domain has
                                // HasUbiquityXUnlimited or HasDomainBasicConcurrentRuntimeAccess,
                                // or if the device is a mobile runtime.
                                if (!DeviceInfo.IsBehindSameLAN && !DeviceInfo.HasValidUbiquityLicense && 
                                    !ControlCenterApp.Manager.CurrentDomainProperties.HasUbiquityXUnlimited &&
                                    !ControlCenterApp.Manager.CurrentDomainProperties.HasDomainBasicConcurrentRuntimeAccess &&
                                    !DeviceInfo.IsMobileRuntime)
                                {
                                    MessageBoxes.ShowMessageBoxError(Resources.CannotConnectMessageUnregistered);
                                    return;
                                }

                                // Reached only after every gate passed. The request that follows
                                // asks for a desktop session, with its VPN argument false and page
                                // kind Desktop.
                                ErrorReporter.Debug(Resources.RemoteDesktopLaunchedMessage);
                                ErrorReporter.Debug(StringResources.GetString(-2001887517));
                                
                                // desktop connection
                                ControlCenterApp.Manager.CreateRemoteDesktopAuthentication(DeviceInfo.GUID, null, null, false, DeviceShell.PageKind.Desktop);
                            },
                            (param) => true);
                }
                return _ConnectCommand;
            }
        }

        private ICommand _ConnectVPNCommand;
        /// <summary>
        /// Execution goes to ConnectVPNCommand_Execute, which applies its own set of gates.
        /// </summary>
        public ICommand ConnectVPNCommand
        {
            get
            {
                if (_ConnectVPNCommand == null)
                {
                    _ConnectVPNCommand = new RelayCommand(
                            ConnectVPNCommand_Execute,
                            (param) => true);
                }
                return _ConnectVPNCommand;
            }
        }

        private ICommand _CloseRequestedAssistanceCommand;
        public ICommand CloseRequestedAssistanceCommand
        {
            get
            {
                if (_CloseRequestedAssistanceCommand == null)
                {
                    _CloseRequestedAssistanceCommand = new RelayCommand(
                            CloseRequestedAssistanceCommand_Execute,
                            (param) => true);
                }
                return _CloseRequestedAssistanceCommand;
            }
        }

        private ICommand _UpdateCommand;
        public ICommand UpdateCommand
        {
            get
            {
                if (_UpdateCommand == null)
                {
                    _UpdateCommand = new RelayCommand(
                            UpdateCommand_Execute,
                            (param) => true);
                }
                return _UpdateCommand;
            }
        }

        private ICommand _CopyDeviceIDCommand;
        public ICommand CopyDeviceIDCommand
        {
            get
            {
                if (_CopyDeviceIDCommand == null)
                {
                    _CopyDeviceIDCommand = new RelayCommand(
                            CopyDeviceIDCommand_Execute,
                            (param) => true);
                }
                return _CopyDeviceIDCommand;
            }
        }

        private ICommand _BestConnectCommand;
        /// <summary>
        /// Nothing is cached when it forwards: each read re-checks DeviceInfo and prefers desktop
        /// over VPN, so a device available for both gets ConnectCommand. When neither is available,
        /// it returns a cached command whose action does nothing, which keeps bindings supplied
        /// with a non-null command.
        /// </summary>
        public ICommand BestConnectCommand
        {
            get
            {
                if (DeviceInfo.IsAvailableForDesktop)
                {
                    return ConnectCommand;
                }

                if (DeviceInfo.IsAvailableForVPN)
                {
                    return ConnectVPNCommand;
                }

                if (_BestConnectCommand == null)
                {
                    _BestConnectCommand = new RelayCommand(
                            (param) => { },
                            (param) => true);
                }
                return _BestConnectCommand;
            }
        }

        #region Commands

        private ICommand _RenameCommand;
        /// <summary>
        /// Overrides the base rename command. RenameCommand_Execute returns early for devices that
        /// are not installers.
        /// </summary>
        public override ICommand RenameCommand
        {
            get 
            {
                if (_RenameCommand == null)
                {
                    _RenameCommand = new RelayCommand(
                            RenameCommand_Execute,
                            (param) => true);
                }
                return _RenameCommand;
            }
        }

        private ICommand _DeleteCommand;
        /// <summary>
        /// Overrides the base delete command. DeleteCommand_Execute asks for confirmation and acts
        /// only on installer devices.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (_DeleteCommand == null)
                {
                    _DeleteCommand = new RelayCommand(
                            DeleteCommand_Execute,
                            (param) => true);
                }
                return _DeleteCommand;
            }
        }

        /// <summary>
        /// Chooses the action from UpdateStatus. Available and UnableToUpdate open the scheduling
        /// dialog. Pending and PendingReboot both send a RollbackUpdate task after a yes/no prompt
        /// whose text differs. Any other status does nothing. Each branch that sends a task then
        /// calls RefreshDeviceState so the displayed status follows the server.
        /// </summary>
        private void ExecuteUpdate()
        {
            if (DeviceInfo.UpdateStatus == DeviceEnums.UpdateStatusKind.Available || DeviceInfo.UpdateStatus == DeviceEnums.UpdateStatusKind.UnableToUpdate)
            {
                // True for Available and false for UnableToUpdate; LoadSchedule receives this flag
                // to prepare the dialog for the two cases.
                bool bUpdate = DeviceInfo.UpdateStatus == DeviceEnums.UpdateStatusKind.Available;

                UpdateDevice updateDevice = new UpdateDevice();
                updateDevice.LoadSchedule(bUpdate);

                updateDevice.ShowDialog();

                // FinalResult is a nullable bool. A dialog closed without a result counts as
                // cancelled, so nothing is sent.
                if(updateDevice.FinalResult.GetValueOrDefault(false))
                {
                    // The request lists only this device's ID. The channel, the schedule mode
                    // index and the time window come straight from the dialog's controls.
                    var updateDetails = new DeviceActionRequest()
                    {
                        Devices = new List<int> { DeviceInfo.ID },
                        Channel = (int)updateDevice.GetChannel(),
                        ScheduleMode = updateDevice.ScheduleModeCombo.SelectedIndex,
                        StartTime = updateDevice.StartTime,
                        EndTime = updateDevice.EndTime
                    };

                    ControlCenterApp.Manager.CreateTask(MessageType.UpdateDevices, updateDetails);

                    RefreshDeviceState();
                }
            }
            else if (DeviceInfo.UpdateStatus == DeviceEnums.UpdateStatusKind.Pending)
            {//rollback
                if (MessageBoxes.ShowMessageBoxAnswer(Resources.RollbackUpdateTitle, Resources.RollbackUpdateText, MessageBoxImage.Question))
                {          
                    var rollbackDetails = new DeviceIdBatch() { Devices = new List<int> { DeviceInfo.ID } };
                    ControlCenterApp.Manager.CreateTask(MessageType.RollbackUpdate, rollbackDetails);

                    RefreshDeviceState();
                }
            }
            else if (DeviceInfo.UpdateStatus == DeviceEnums.UpdateStatusKind.PendingReboot)
            {
                // Uses the rollback title with the reboot text, and sends the same RollbackUpdate
                // message type as the Pending branch.
                if (MessageBoxes.ShowMessageBoxAnswer(Resources.RollbackUpdateTitle, Resources.RebootToRestoreText, MessageBoxImage.Question))
                {
                    var updateDetails = new DeviceIdBatch() { Devices = new List<int> { DeviceInfo.ID } };
                    ControlCenterApp.Manager.CreateTask(MessageType.RollbackUpdate, updateDetails);

                    RefreshDeviceState();
                }
            }
        }

        private RelayCommand _UnregisterLicenseCommand;
        /// <summary>
        /// Typed as RelayCommand rather than ICommand; the action expects a LicenseInfo as its
        /// command parameter.
        /// </summary>
        public RelayCommand UnregisterLicenseCommand
        {
            get
            {
                if (_UnregisterLicenseCommand == null)
                {
                    _UnregisterLicenseCommand = new RelayCommand(
                            UnregisterLicenseCommand_Execute,
                            (param) => true);
                }
                return _UnregisterLicenseCommand;
            }
        }

        /// <summary>
        /// Does nothing while the server connection is down. Activation-limited licenses need a
        /// confirmation that shows the remaining activations, or show an error when none remain.
        /// Other licenses are unregistered at once, without a prompt.
        /// </summary>
        private void UnregisterLicense(object param)
        {
            if (!ControlCenterApp.Manager.ServerProtocol.IsConnected)
            {
                return;
            }

            // A direct cast, so the command parameter is expected to be a LicenseInfo.
            LicenseInfo license = (LicenseInfo)param;
            if (LicenseKinds.IsActivationLimited(license.Type))
            {
                if (license.GetRemainingActivations() > 0)
                {
                    string message = StringResources.GetString(-2001890914);
                    // The message is built from resource strings plus the remaining count. The ==
                    // 1 test picks one of two resource suffixes, so a count of 1 and a count of 3
                    // get different wording.
                    message = message + StringResources.GetString(-2001890835) + license.GetRemainingActivations();
                    message += license.GetRemainingActivations() == 1 ? StringResources.GetString(-2001891033) : StringResources.GetString(-2001891062);
                    message += StringResources.GetString(-2001891019);
                    if (MessageBoxes.ShowMessageBoxAnswer(StringResources.GetString(-2001890988), message, MessageBoxImage.Question))
                    {
                        ControlCenterApp.Manager.UnregisterLicense(DeviceInfo.GUID, license.SerialNumber);
                    }
                }
                else
                {
                    // Reached when GetRemainingActivations is zero or below; the license stays
                    // registered and only the error is shown.
                    string error = StringResources.GetString(-2001890962);
                    error += StringResources.GetString(-2001891117);
                    MessageBoxes.ShowMessageBoxError(error);
                }
            }
            else
            {
                ControlCenterApp.Manager.UnregisterLicense(DeviceInfo.GUID, license.SerialNumber);
            }
        }

        /// <summary>
        /// True when the list holds a permission for this user ID that is set directly on this
        /// device rather than inherited. AddPermissionCommand uses it to refuse a second direct
        /// entry for the same user.
        /// </summary>
        private bool OperationCoordinationCanSetPermission(int userGroupID)
        {
            return _Permissions.Where(p => (p.UserID == userGroupID) && !p.Inherited).Count() > 0;
        }
        
        /// <summary>
        /// Same test as above, run against GroupID to refuse a second direct entry for the same
        /// group.
        /// </summary>
        private bool OperationCoordinationCanSetGroupPermission(int groupID)
        {
            return _Permissions.Where(p => (p.GroupID == groupID) && !p.Inherited).Count() > 0;
        }
        #endregion

        /// <summary>
        /// Removes every match of the DashRegex resource pattern from DisplayedGUID before copying.
        /// Clipboard access can throw, for instance when another process holds the clipboard open,
        /// so any exception is reported instead of reaching the UI.
        /// </summary>
        private void CopyDeviceIDCommand_Execute(object param)
        {
            try
            {
                string deviceID = Regex.Replace(DeviceInfo.DisplayedGUID, Resources.DashRegex, string.Empty);
                Clipboard.SetDataObject(deviceID);
            }
            catch (Exception ex)
            {
                ErrorReporter.Error(ex);
            }
        }

        /// <summary>
        /// Only installer devices can be renamed. The prompt starts from the current Name, and the
        /// new label is sent only when the dialog result is enabled. Name is not assigned here;
        /// only ApplyDeviceUpdate assigns it.
        /// </summary>
        private void RenameCommand_Execute(object param)
        {
            if (!DeviceInfo.IsInstaller)
            {
                return;
            }

            FlagLabel result = InputDialogs.PromptText(Name, 90);
            if (result.IsEnabled())
            {
                ControlCenterApp.Manager.ServerProtocol.DeviceNameSetting(DeviceInfo.GUID, result.GetLabel(), false, false, false, PolicyDecision.Allow);
            }
        }

        /// <summary>
        /// Installer devices only. Routers and other devices get different confirmation title and
        /// question resources, and deletion is requested by the view model ID, not the GUID.
        /// </summary>
        private void DeleteCommand_Execute(Object param)
        {
            if (!DeviceInfo.IsInstaller)
            {
                return;
            }

            string title = string.Empty;
            string question = string.Empty;
            if (DeviceInfo.IsRouter)
            {
                title = StringResources.GetString(-2001887780);
                question = StringResources.GetString(-2001887768);
            }
            else
            {
                title = StringResources.GetString(-2001887939);
                question = StringResources.GetString(-2001887927);
            }

            if (MessageBoxes.ShowMessageBoxAnswer(title, question, MessageBoxImage.Question))
            {
                ControlCenterApp.Manager.DeleteDevice(ID);
            }
        }

        /// <summary>
        /// Sends the value already held in DeviceInfo; the command parameter is not read.
        /// </summary>
        private void RuntimeRequireUserAuthorizationChangedCommand_Execute(object param)
        {           
            ControlCenterApp.Manager.ServerProtocol.DeviceRuntimeSetting(DeviceInfo.GUID, DeviceInfo.RuntimeRequireUserAuthorization);
        }

        /// <summary>
        /// Sends CanRequestAssistance together with the current expiration date, so both settings
        /// travel in one call.
        /// </summary>
        private void CanRequestAssistanceChangedCommand_Execute(object param) 
        {
            ControlCenterApp.Manager.ServerProtocol.DeviceCanRequestAssistanceSetting(DeviceInfo.GUID, DeviceInfo.CanRequestAssistance, DeviceInfo.RequestAssistanceExpirationDate);
        }

        /// <summary>
        /// Sends only when the date differs from CurrentRequestAssistanceExpirationDate. Because
        /// the new date is copied first, a second call with the same date sends nothing.
        /// </summary>
        private void RequestAssistanceExpirationDateCommand_Execute(object param)
        {
            if (!DeviceInfo.RequestAssistanceExpirationDate.Equals(DeviceInfo.CurrentRequestAssistanceExpirationDate))
            {
                DeviceInfo.CurrentRequestAssistanceExpirationDate = DeviceInfo.RequestAssistanceExpirationDate;

                ControlCenterApp.Manager.ServerProtocol.DeviceCanRequestAssistanceSetting(DeviceInfo.GUID, DeviceInfo.CanRequestAssistance, DeviceInfo.RequestAssistanceExpirationDate);
            }
        }

        /// <summary>
        /// Shared by create (null model) and edit, and active only for network security devices.
        /// BeginInvoke queues the dialog on the dispatcher, so it opens after the current command
        /// handling returns. A new rule goes out as a CreateRoutingRule task with this device's ID.
        /// An existing rule is updated by its own ID with the dialog's subnet, mask and gateway.
        /// </summary>
        private void CreateRoutingRule(RoutingRule routingRuleModel)
        {
            if (!DeviceInfo.IsNetworkSecurity)
            {
                return;
            }

            AppEnvironment.GetDispatcher().BeginInvoke(new Action(() =>
            {
                RoutingRuleDialog routingRuleDialog = new RoutingRuleDialog(routingRuleModel);
                routingRuleDialog.ShowDialog();

                if (routingRuleDialog.FinalResult.GetValueOrDefault(false))
                {
                    if (routingRuleModel == null)
                    {
                        RoutingRuleRequest routingRuleRequest = new RoutingRuleRequest();
                        routingRuleRequest.DeviceId = ID;
                        routingRuleRequest.SubnetIP = routingRuleDialog.SubnetIP;
                        routingRuleRequest.SubnetMask = routingRuleDialog.SubnetMask;
                        routingRuleRequest.GatewayIP = routingRuleDialog.GatewayIP;
                        ControlCenterApp.Manager.CreateTask(MessageType.CreateRoutingRule, routingRuleRequest);
                    }
                    else
                    {
                        ControlCenterApp.Manager.UpdateRoutingRule(routingRuleModel.ID, routingRuleDialog.SubnetIP, routingRuleDialog.SubnetMask, routingRuleDialog.GatewayIP);
                    }
                }
            }), new object[] { });
        }

        /// <summary>
        /// The model is taken with an as-cast before the dispatcher call. The queued action returns
        /// when no parameter was given; otherwise it asks for confirmation and then deletes by the
        /// rule's ID.
        /// </summary>
        private void DeleteRoutingRuleCommand_Execute(object param)
        {
            RoutingRule model = param as RoutingRule;

            if (!DeviceInfo.IsNetworkSecurity)
            {
                return;
            }

            AppEnvironment.GetDispatcher().BeginInvoke(new Action(()=> 
            {
                if (param == null)
                {
                    return;
                }

                if (MessageBoxes.ShowMessageBoxAnswer(Resources.DeleteRoutingRuleTitle,
                    Resources.DeleteRoutingRuleQuestion, MessageBoxImage.Question))
                {
                    ControlCenterApp.Manager.DeleteRoutingRule(model.ID);
                }

            }), new object[] { });
        }

        /// <summary>
        /// Only a FolderViewModel parent has a ParentFolder to return. For any other parent type,
        /// or none, the result is null, and Path then becomes an empty string.
        /// </summary>
        public ParentViewModel ParentFolder
        {
            get
            {
                if (Parent is FolderViewModel)
                {
                    return ((FolderViewModel)Parent).ParentFolder;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Filled and kept in step with the server by RefreshPermissions. The PermissionsView
        /// wrapping it sorts with FirewallPermissionComparer.
        /// </summary>
        private ObservableCollection<FirewallPermission> _Permissions = new ObservableCollection<FirewallPermission>();
        public ObservableCollection<FirewallPermission> Permissions
        {
            get { return _Permissions; }
        }

        /// <summary>
        /// Linear search for the first permission with this ID. With IDs [5, 8, 9] and id 8, the
        /// loop stops at i = 1 and that entry is removed. When nothing matches, the loop ends with
        /// i equal to Count and nothing is removed.
        /// </summary>
        public void RemovePermission(int id)
        {
            int i = 0;
            for (i = 0; i < _Permissions.Count(); i++)
            {
                if (_Permissions[i].ID == id)
                {
                    break;
                }
            }

            if (i < _Permissions.Count())
            {
                _Permissions.RemoveAt(i);
            }
        }

        private FirewallPermission _selectedPermission;

        /// <summary>
        /// Raises PropertyChanged only when the reference changes, so assigning the same permission
        /// again does not notify bindings.
        /// </summary>
        public FirewallPermission SelectedPermission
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

        private ListCollectionView _PermissionsView;

        public ListCollectionView PermissionsView
        {
            get { return _PermissionsView; }
        }

        /// <summary>
        /// Rebuilt in full by RefreshFirewallAssociations. The view wrapping it sorts with
        /// PolicyAssociationComparer.
        /// </summary>
        private readonly ObservableCollection<PolicyAssociation> _FirewallPolicyAssociations = new ObservableCollection<PolicyAssociation>();

        public ObservableCollection<PolicyAssociation> FirewallPolicyAssociations
        {
            get { return _FirewallPolicyAssociations; }
        }

        private readonly ListCollectionView _FirewallPolicyAssociationsView;

        public ListCollectionView FirewallPolicyAssociationsView
        {
            get { return _FirewallPolicyAssociationsView; }
        }

        #region Commands

        private ICommand _CreateFirewallPolicyAssociationCommand;

        public ICommand CreateFirewallPolicyAssociationCommand
        {
            get
            {
                if (_CreateFirewallPolicyAssociationCommand == null)
                {
                    _CreateFirewallPolicyAssociationCommand = new RelayCommand(
                        (param) =>
                        {
                            EditFirewallPolicyAssociation(null);
                        },
                        (param) => true);
                }
                return _CreateFirewallPolicyAssociationCommand;
            }
        }

        private ICommand _EditFirewallPolicyAssociationCommand;

        public ICommand EditFirewallPolicyAssociationCommand
        {
            get
            {
                if (_EditFirewallPolicyAssociationCommand == null)
                {
                    _EditFirewallPolicyAssociationCommand = new RelayCommand(
                        EditFirewallPolicyAssociationCommand_Execute,
                        (param) => true);
                }
                return _EditFirewallPolicyAssociationCommand;
            }
        }

        private ICommand _DeleteFirewallPolicyAssociationCommand;

        public ICommand DeleteFirewallPolicyAssociationCommand
        {
            get
            {
                if (_DeleteFirewallPolicyAssociationCommand == null)
                {
                    _DeleteFirewallPolicyAssociationCommand = new RelayCommand(
                        DeleteFirewallPolicyAssociationCommand_Execute,
                        (param) => true);
                }
                return _DeleteFirewallPolicyAssociationCommand;
            }
        }

        private ICommand _AddPermissionCommand;

        public ICommand AddPermissionCommand
        {
            get
            {
                if (_AddPermissionCommand == null)
                {
                    _AddPermissionCommand = new RelayCommand(
                        (param) => 
                        {
                            // The parameter is a tree node picked by the user; anything else is
                            // ignored. A zero user or group ID means the node is not of that kind,
                            // so each duplicate check runs only for a non-zero ID. Each refusal
                            // shows a message and sends nothing.
                            TreeNodeView node = param as TreeNodeView;
                            if (node == null)
                            {
                                return;
                            }
                            if (node.GetUserId() != 0)
                            {
                                if (OperationCoordinationCanSetPermission(node.GetUserId()))
                                {
                                    MessageBoxes.ShowMessageBox(Resources.UserAlreadyHasPermissionGroup, MessageBoxImage.Asterisk);
                                    return;
                                }  
                            }

                            if (node.GetGroupId() != 0 && OperationCoordinationCanSetGroupPermission(node.GetGroupId()))
                            {
                                MessageBoxes.ShowMessageBox(Resources.UserAlreadyHasPermissionObject, MessageBoxImage.Asterisk);
                                return;
                            }

                            // Only this device's ID and the node's user and group IDs vary; the
                            // other arguments are always zero here.
                            ControlCenterApp.Manager.CreateFirewallPolicyPermission(0, this.ID, node.GetUserId(), node.GetGroupId(), 0, 0);
                        },
                        (param) => true);
                }
                return _AddPermissionCommand;
            }
        }

        private ICommand _RemovePermissionCommand;

        public ICommand RemovePermissionCommand
        {
            get
            {
                if (_RemovePermissionCommand == null)
                {
                    _RemovePermissionCommand = new RelayCommand(
                        (param) =>
                        {
                            // A null parameter is skipped. Otherwise the server is asked to delete
                            // the permission; the local list is not changed here.
                            FirewallPermission permission = (FirewallPermission)param;
                            if (permission != null)
                            {
                                ControlCenterApp.Manager.DeleteFirewallPolicyPermission(permission.ID);
                            }
                        },
                        (param) => { return true; });
                }
                return _RemovePermissionCommand;
            }
        }

        private ICommand _CreateRoutingRuleCommand;

        public ICommand CreateRoutingRuleCommand
        {
            get
            {
                if (_CreateRoutingRuleCommand == null)
                {
                    _CreateRoutingRuleCommand = new RelayCommand(
                        (param) =>
                        {
                           // A null model tells CreateRoutingRule to create a rule rather than
                           // edit one.
                           CreateRoutingRule(null);
                        }, 
                        (param) => true);
                }
                return _CreateRoutingRuleCommand;
            }
        }

        private ICommand _EditRoutingRuleCommand;

        public ICommand EditRoutingRuleCommand
        {
            get
            {
                if (_EditRoutingRuleCommand == null)
                {
                    _EditRoutingRuleCommand = new RelayCommand(
                        EditRoutingRuleCommand_Execute,
                        (param) => true);
                }
                return _EditRoutingRuleCommand;
            }
        }

        private ICommand _DeleteRoutingRuleCommand;

        public ICommand DeleteRoutingRuleCommand
        {
            get
            {
                if (_DeleteRoutingRuleCommand == null)
                {
                    _DeleteRoutingRuleCommand = new RelayCommand(
                        (param) => {
                            DeleteRoutingRuleCommand_Execute(param);
                        },
                        (param) => { return true; });
                }
                return _DeleteRoutingRuleCommand;
            }
        }

        private ICommand _RuntimeRequireUserAuthorizationChangedCommand;

        public ICommand RuntimeRequireUserAuthorizationChangedCommand
        {
            get
            {
                if (_RuntimeRequireUserAuthorizationChangedCommand == null)
                {
                    _RuntimeRequireUserAuthorizationChangedCommand = new RelayCommand(
                        (param) => RuntimeRequireUserAuthorizationChangedCommand_Execute(param),
                        (param) => { return true; });
                }
                return _RuntimeRequireUserAuthorizationChangedCommand;
            }
        }

        private ICommand _CanRequestAssistanceChangedCommand;

        public ICommand CanRequestAssistanceChangedCommand
        {
            get
            {
                if (_CanRequestAssistanceChangedCommand == null)
                {
                    _CanRequestAssistanceChangedCommand = new RelayCommand(
                        (param) => CanRequestAssistanceChangedCommand_Execute(param),
                        (param) => { return true; });
                }
                return _CanRequestAssistanceChangedCommand;
            }
        }

        private ICommand _RequestAssistanceExpirationDateCommand;

        public ICommand RequestAssistanceExpirationDateCommand
        {
            get
            {
                if (_RequestAssistanceExpirationDateCommand == null)
                {
                    _RequestAssistanceExpirationDateCommand = new RelayCommand(
                        (param) => RequestAssistanceExpirationDateCommand_Execute(param),
                        (param) => { return true; });
                }
                return _RequestAssistanceExpirationDateCommand;
            }
        }

        #endregion

        /// <summary>
        /// Wrapped by RoutingRulesView without a custom sort, so the view keeps collection order.
        /// </summary>
        private ObservableCollection<RoutingRule> _RoutingRules = new ObservableCollection<RoutingRule>();
        public ObservableCollection<RoutingRule> RoutingRules
        {
            get { return _RoutingRules; }
        }

        private readonly ListCollectionView _RoutingRulesView;
        public ListCollectionView RoutingRulesView
        {
            get { return _RoutingRulesView; }
        }

        internal void ApplyDeviceUpdate(DeviceInitialization data)
        {
            // Data for another device is ignored. The initialization and status overloads match on
            // GUID bytes and only copy flags, returning nothing.
            if (ByteArrayComparer.AreEqual(data.GUID, DeviceInfo.GUID))
            {
                DeviceInfo.SetFlags(data);
            }
        }

        internal void ApplyDeviceUpdate(DeviceStatusUpdate data)
        {
            if (ByteArrayComparer.AreEqual(data.GUID, DeviceInfo.GUID))
            {
                DeviceInfo.SetFlags(data);
            }
        }

        public DeviceViewModel ApplyDeviceUpdate(DeviceUpdate data)
        {
            // Matches by numeric ID and copies the name, flags and folder path. It returns this
            // when applied and null when the update belongs to another device, so the return value
            // tells the caller whether this device took the update.
            if (data.ID == ID)
            {
                this.Name = data.Name;
                DeviceInfo.SetFlags(data);
                // Path is recomputed from the parent chain on each call, so it reflects the
                // current parent folder.
                DeviceInfo.Path = Path;
                return this;
            }

            return null;
        }

        /// <summary>
        /// Same matching and copying as the DeviceUpdate overload, applied to UnallocatedMachines
        /// data.
        /// </summary>
        public DeviceViewModel ApplyDeviceUpdate(UnallocatedMachines data)
        {
            if (data.ID == ID)
            {
                this.Name = data.Name;
                DeviceInfo.SetFlags(data);
                DeviceInfo.Path = Path;
                return this;
            }

            return null;
        }

        public String Path
        {
            get
            {
                ParentViewModel parent = this.ParentFolder;
                if (parent == null)
                {
                    return String.Empty;
                }

                return parent.Path;
            }
        }

        /// <summary>
        /// Asks the server again for this device's details and raises a change for one property
        /// name taken from the string resources. Permissions are requested only when the details
        /// grant IsAdministratorWriteUsers. Firewall associations and routing rules are requested
        /// only for network security devices.
        /// </summary>
        public override void RefreshDeviceState()
        {
            ServerConnection serverProtocol = ControlCenterApp.Manager.ServerProtocol;

            serverProtocol.RequestDeviceDetails(DeviceInfo.ID);

            OnPropertyChanged(StringResources.GetString(-2001897152));

            if (DeviceInfo.IsAdministratorWriteUsers)
            {
                ControlCenterApp.Manager.RequestPermissions(0, DeviceInfo.ID);
            }

            if (DeviceInfo.IsNetworkSecurity)
            {
                ControlCenterApp.Manager.ServerProtocol.RequestFirewallAssociations(0, ID);
            }

            if (DeviceInfo.IsNetworkSecurity)
            {
                ControlCenterApp.Manager.RequestRoutingRules(ID);
            }
        }

        /// <summary>
        /// Starts at ParentFolder and follows ParentFolder upward until null. At each level it
        /// loads the given policies and gathers every DeviceNode under PolicyRoot, nearest level
        /// first. The gathered nodes are handed on only while the firewall policy dialog is open.
        /// </summary>
        public void CollectPolicies(List<PolicyInfo> policies)
        {
            List<DeviceNode> policyNodes = new List<DeviceNode>();

            for (ParentViewModel parent = this.ParentFolder; parent != null; parent = parent.ParentFolder)
            {
                parent.LoadChildren(policies);
                policyNodes.AddRange((from obj in parent.PolicyRoot.Children where obj is DeviceNode select obj as DeviceNode));
            }

            if (firewallPolicyDialog != null)
            {
                firewallPolicyDialog.LoadPolicies(policyNodes);
            }
        }

        public void CollectRoutingNodes(List<UserData> users, List<MembershipLink> memberships)
        {
            List<UserNode> userNodes = new List<UserNode>();
            List<GroupNode> groupNodes = new List<GroupNode>();

            for (ParentViewModel parent = ParentFolder; parent != null; parent = parent.ParentFolder)
            {
                // Same ancestor walk as CollectPolicies. Here the computer, device and policy
                // lists are empty with false after each, and only the memberships and users
                // arguments are followed by true, so the user and group roots are what the walk
                // reads.
                parent.LoadChildren(new List<ComputerInfo>(), false, new List<DeviceUpdate>(), false, memberships, true, users, true, new List<PolicyInfo>(), false, false);

                userNodes.AddRange(from obj in parent.UserRoot.Children where obj is UserNode select obj as UserNode);
                groupNodes.AddRange(from obj in parent.GroupRoot.Children where obj is GroupNode select obj as GroupNode);
            }

            if (firewallPolicyDialog != null)
            {
                firewallPolicyDialog.LoadUserGroups(userNodes, groupNodes);
            }
        }

        /// <summary>
        /// Replaces the whole list. Each server record becomes a PolicyAssociation: userGroupID
        /// goes into UserID or GroupID and targetBaseID into FolderID or MachineID according to
        /// their entity types, with 0 in the other field.
        /// </summary>
        internal void RefreshFirewallAssociations(List<FirewallPolicyAssociation> associations)
        {
            FirewallPolicyAssociations.Clear();

            foreach (FirewallPolicyAssociation association in associations)
            {
                PolicyAssociation viewModel = new PolicyAssociation(association.baseId);
                viewModel.Allow = (association.firePolicyStatus == PolicyDecision.Allow);
                viewModel.UserID = (association.userGroupType == EntityType.user) ? association.userGroupID : 0;
                viewModel.GroupID = (association.userGroupType == EntityType.group) ? association.userGroupID : 0;
                viewModel.FolderID = (association.targetFolderType == EntityType.folder) ? association.targetBaseID : 0;
                viewModel.MachineID = (association.targetFolderType == EntityType.machine) ? association.targetBaseID : 0;
                viewModel.FirewallPolicyID = association.policyID;
                viewModel.FirewallPolicyName = association.policyName;
                viewModel.UserGroupDisplay = association.userGroupDisplay;
                // Inherited is false only when the target is this exact machine. A folder target,
                // or a machine target with another ID, gives Inherited = true.
                viewModel.Inherited = !((association.targetFolderType == EntityType.machine) && (association.targetBaseID == ID));

                _FirewallPolicyAssociations.Add(viewModel);
            }

            // Re-applies the PolicyAssociationComparer ordering to the view after the bulk
            // rebuild.
            FirewallPolicyAssociationsView.Refresh();

        }

        /// <summary>
        /// Merges the server's list into the existing collection instead of replacing it, keeping
        /// existing FirewallPermission objects for IDs present on both sides. deleteIDs holds the
        /// IDs of the incoming templates. With existing IDs {1, 2, 3} and incoming {2, 3, 4},
        /// newPolicyIDs is {4} and gets added, commonPolicyIDs is {2, 3} and gets updated in place,
        /// and deletedPolicyIDs is {1} and gets removed.
        /// </summary>
        public void RefreshPermissions(PolicyObject data)
        {
            var deleteIDs = new HashSet<int>(from rPermission in data.permissionTemplates select rPermission.ID);
            var existPolicyIDs = new HashSet<int>(from tPermission in Permissions select tPermission.ID);

            var newPolicyIDs = deleteIDs.Except(existPolicyIDs);
            var deletedPolicyIDs = existPolicyIDs.Except(deleteIDs);
            var commonPolicyIDs = deleteIDs.Except(newPolicyIDs);

            foreach (var pr in data.permissionTemplates)
            {
                if (newPolicyIDs.Contains(pr.ID))
                {
                    // New entries are built with the server's sort settings. The last flag is true
                    // when there is no parent folder or the parent folder's ID is 0.
                    _Permissions.Add(new FirewallPermission(pr, data.SortingType, 
                        data.SortReversedType, ParentFolder == null || ParentFolder.ID == 0, false));
                }
                else if (commonPolicyIDs.Contains(pr.ID))
                {
                    // A common ID came from existPolicyIDs, which was taken from this collection,
                    // and nothing is removed before this loop ends, so First finds a match.
                    _Permissions.First(p => p.ID == pr.ID).UpdateFromIt(pr);
                }
            }

            // Iterates over a copy, because removing from an ObservableCollection while
            // enumerating it throws.
            foreach (var permission in _Permissions.ToList())
            {
                if (deletedPolicyIDs.Contains(permission.ID))
                {
                    _Permissions.Remove(permission);
                }
            }
        }

        /// <summary>
        /// Sends the notes already held in DeviceInfo as a SaveDeviceNotes task.
        /// </summary>
        public void SaveNotes()
        {
            DeviceNotesSetting deviceNotesSetting =  new DeviceNotesSetting()
            {
                DeviceId = DeviceInfo.ID,
                Notes = DeviceInfo.Notes
            };

            ControlCenterApp.Manager.CreateTask(MessageType.SaveDeviceNotes, deviceNotesSetting);
        }

        public void SaveLocation()
        {
            DeviceLocationSetting deviceLocationSetting = new DeviceLocationSetting();

            deviceLocationSetting.DeviceId = DeviceInfo.ID;
            deviceLocationSetting.Location = DeviceInfo.DevLocation.GetMarker();
            // Coordinates go out as integers, scaled by 10,000,000 and truncated. A latitude of
            // 12.5 becomes 125000000, and a longitude of 180 gives 1800000000, which is still
            // within Int32 range.
            deviceLocationSetting.Latitude = (int)(DeviceInfo.DevLocation.GetLatitude() * 10000000);
            deviceLocationSetting.Longitude =  (int)(DeviceInfo.DevLocation.GetLongitude() * 10000000);

            ControlCenterApp.Manager.CreateTask(MessageType.SaveDeviceLocation, deviceLocationSetting);
        }

        #region ChangeCommand

        /// <summary>
        /// Uses the same expiry and license gates as ConnectCommand, with two differences: the
        /// license gate has no mobile-runtime exemption, and there is no ProtocolFlags check. A
        /// further gate refuses non-router devices that have no private bridge IP once
        /// ClientVersion reaches FirstVersionWithNewTapFeature; older clients pass it. The session
        /// is then requested with its VPN argument true and page kind Vpn.
        /// </summary>
        private void ConnectVPNCommand_Execute(object param)
        {
            if (!DeviceInfo.IsBehindSameLAN && ControlCenterApp.Manager.CurrentDomainProperties.UbiquityExpired)
            {
                MessageBoxes.ShowMessageBoxError(Resources.CannotConnectMessageExpired);
                return;
            }

            if (!DeviceInfo.IsBehindSameLAN && !DeviceInfo.HasValidUbiquityLicense && 
                !ControlCenterApp.Manager.CurrentDomainProperties.HasDomainBasicConcurrentRuntimeAccess &&
                !ControlCenterApp.Manager.CurrentDomainProperties.HasUbiquityXUnlimited)
            {
                MessageBoxes.ShowMessageBoxError(Resources.CannotConnectMessageUnregistered);
                return;
            }

            if (string.IsNullOrEmpty(DeviceInfo.PrivateBridgeIPDisplay) &&
                (DeviceInfo.ClientVersion >= ClientVersions.FirstVersionWithNewTapFeature) && !DeviceInfo.IsRouter)
            {
                MessageBoxes.ShowMessageBoxError(Resources.WarningNeedStretch);
                return;
            }

            ErrorReporter.Debug(Resources.RemoteDesktopLaunchedMessage);
            ErrorReporter.Debug(StringResources.GetString(-2001887740));
                                
            // VPN connection
            ControlCenterApp.Manager.CreateRemoteDesktopAuthentication(DeviceInfo.GUID, null, null, true, DeviceShell.PageKind.Vpn);
        }

        /// <summary>
        /// Asks for a reason with a message that names the device. Only a confirmed dialog sends
        /// the CloseAssistance task, which carries the device GUID and the entered text.
        /// </summary>
        private void CloseRequestedAssistanceCommand_Execute(object param)
        {
            string buttonOkShort = Resources.OptionButtonOk;
            string message = Resources.MessageToStopAssistanceMessage + DeviceInfo.Name + Resources.MessageToStopAssistanceMessageEnd;

            FlagLabel result = InputDialogs.ShowInputDialog(buttonOkShort, message, true, null, 0, null);
            if (result.IsEnabled())
            {
                AssistanceClosing assistanceClosing = new AssistanceClosing();
                assistanceClosing.DeviceGuid = DeviceInfo.GUID;
                assistanceClosing.Reason = result.GetLabel();
                ControlCenterApp.Manager.CreateTask(MessageType.CloseAssistance, assistanceClosing);

                ErrorReporter.Debug(Resources.ClosedAssistanceTitle + DeviceInfo.Name);
            }
        }

        private void UpdateCommand_Execute(object param)
        {
            ExecuteUpdate();
        }

        private void UnregisterLicenseCommand_Execute(object param)
        {
            UnregisterLicense(param);
        }

        #region FirewallPolicyAssocitationCommandExecutes
        /// <summary>
        /// Shared by create (null) and edit. The dialog is stored in the field before the policy
        /// and user/group requests and before the modal ShowDialog, so CollectPolicies and
        /// CollectRoutingNodes can fill it while it is open. The field is cleared afterwards,
        /// whatever the result.
        /// </summary>
        private void EditFirewallPolicyAssociation(PolicyAssociation viewModel)
        {
            firewallPolicyDialog = new FirewallPolicyDialog(viewModel);
            ControlCenterApp.Manager.RequestFirewallPolicies(0, ID);
            ControlCenterApp.Manager.RequestUsersAndGroups(0, ID);
            firewallPolicyDialog.ShowDialog();

            if (firewallPolicyDialog.FinalResult.GetValueOrDefault(false))
            {
                int selectedPolicyID = firewallPolicyDialog.GetSelectedPolicyId();
                int selectedUserID = firewallPolicyDialog.GetSelectedUserId();
                int selectedGroupID = firewallPolicyDialog.GetSelectedGroupId();
                bool selectedAllow = firewallPolicyDialog.SelectedAction == FirewallPolicyDialog.FirewallAction.Allow;

                if (viewModel == null)
                {
                    ControlCenterApp.Manager.CreatePolicyAssociation(selectedPolicyID, 0, ID, selectedUserID, selectedGroupID, selectedAllow);
                }
                else
                {
                    // Each flag compares the dialog's choice with the edited association.
                    // Switching from Allow to Deny with the same policy and user sets only
                    // bAllowChanged, yet all selected values are sent either way.
                    bool bFirewallPolicyChanged = viewModel.FirewallPolicyID != selectedPolicyID;
                    bool bTargetsChanged = viewModel.UserID != selectedUserID || viewModel.GroupID != selectedGroupID;
                    bool bAllowChanged = viewModel.Allow != selectedAllow;

                    ControlCenterApp.Manager.UpdatePolicyAssociation(viewModel.ID, 0, DeviceInfo.ID, bFirewallPolicyChanged, selectedPolicyID,
                                                    bTargetsChanged, selectedUserID, selectedGroupID, bAllowChanged, selectedAllow);
                }
            }

            firewallPolicyDialog = null;
        }

        private void EditFirewallPolicyAssociationCommand_Execute(object param)
        {
            // Parameters that are not a PolicyAssociation are ignored.
            if (param is PolicyAssociation)
            {
                PolicyAssociation viewModel = param as PolicyAssociation;
                EditFirewallPolicyAssociation(viewModel);
            }
        }

        private void DeleteFirewallPolicyAssociationCommand_Execute(object param)
        {
            // A parameter that is not an association becomes null and is skipped. Deletion uses
            // the association's ID together with this device's ID.
            PolicyAssociation viewModel = param as PolicyAssociation;
            if (viewModel != null)
            {
                ControlCenterApp.Manager.DeletePolicyAssociation(viewModel.ID , 0 , ID);
            }

        }
        #endregion
        #region RoutingRuleCommandExecutes

        private void EditRoutingRuleCommand_Execute(object param)
        {
            // Parameters that are not a RoutingRule are ignored; a rule is passed to
            // CreateRoutingRule, which then edits it instead of creating one.
            if (param is RoutingRule)
            {
                RoutingRule model = param as RoutingRule;

                CreateRoutingRule(model);
            }
        }
        #endregion
        #endregion

    }
}
