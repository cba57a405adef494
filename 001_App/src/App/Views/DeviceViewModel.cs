using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace App.Views
{
    internal sealed class DeviceViewModel : TreeItem
    {
        //--------------------------------------------------

        private PolicySelectionDialog meDlg;

        //--------------------------------------------------

        private byte[] guid;
        private RemoteDevice deviceInfo;

        private ICommand connectCommand;
        private ICommand connectVPNCommand;
        private ICommand closeRequestedAssistanceCommand;
        private ICommand updateCommand;
        private ICommand copyDeviceIDCommand;
        private ICommand bestConnectCommand;
        private ICommand renameCommand;
        private ICommand deleteCommand;
        private RelayCommand unregisterLicenseCommand;
        private ICommand createFirewallPolicyAssociationCommand;
        private ICommand editFirewallPolicyAssociationCommand;
        private ICommand deleteFirewallPolicyAssociationCommand;
        private ICommand addPermissionCommand;
        private ICommand removePermissionCommand;
        private ICommand createRoutingRuleCommand;
        private ICommand editRoutingRuleCommand;
        private ICommand deleteRoutingRuleCommand;
        private ICommand runtimeRequireUserAuthorizationChangedCommand;
        private ICommand canRequestAssistanceChangedCommand;
        private ICommand requestAssistanceExpirationDateCommand;

        private ObservableCollection<AccessEntry> permissions;
        private AccessEntry selectedPermission;
        private ListCollectionView permissionsView;
        private readonly ObservableCollection<RuleRequest> firewallPolicyAssociations;
        private readonly ListCollectionView firewallPolicyAssociationsView;
        private ObservableCollection<RoutingRule> routingRules;
        private ListCollectionView routingRulesView;

        //--------------------------------------------------

        public DeviceViewModel(CatalogEntry2 mchData, FolderItem p)
            : base(mchData.DeviceId, p)
        {
            //--------------------------------------------------

            firewallPolicyAssociations = new ObservableCollection<RuleRequest>();
            firewallPolicyAssociationsView = new ListCollectionView(firewallPolicyAssociations);
            firewallPolicyAssociationsView.CustomSort = new ItemComparer();

            permissions = new ObservableCollection<AccessEntry>();
            permissionsView = new ListCollectionView(permissions);
            permissionsView.CustomSort = new PermissionComparer();

            routingRules = new ObservableCollection<RoutingRule>();
            routingRulesView = new ListCollectionView(routingRules);

            //--------------------------------------------------

            DeviceInfo = new RemoteDevice(ShellApplication.Manager.ServerProtocol);

            DeviceGUID = mchData.DeviceGuid;

            // Applies the initial catalog data; it matches because base was given the same
            // DeviceId.
            ApplyUpdate(mchData);
        }

        //--------------------------------------------------

        public byte[] DeviceGUID
        {
            get { return guid; }
            private set { guid = value; }
        }

        //--------------------------------------------------

        public RemoteDevice DeviceInfo
        {
            get { return deviceInfo; }
            private set { deviceInfo = value; }
        }

        public bool IsAdministratorInRootFolder
        {
            get
            {
                return ShellApplication.Manager.IsAdministratorInRootFolder;
            }
        }

        public bool IsAdministratorViewDomainOperationLogs
        {
            get
            {
                return ShellApplication.Manager.IsAdministratorViewDomainOperationLogs;
            }
        }

        //--------------------------------------------------

        public bool ShowActivateLicenseButton
        {
            get
            {
                // The button is never shown for routers or for devices that are not installer
                // builds.
                if (DeviceInfo.IsInstaller == false || DeviceInfo.IsRouter)
                {
                    return false;
                }

                // On platform 4, only x86 and x64 builds get the activate button; every other
                // architecture hides it.
                if (DeviceInfo.OSPlatformID == 4 && DeviceInfo.CPUArchitecture.Equals(CpuArchitecture.X86) == false && DeviceInfo.CPUArchitecture.Equals(CpuArchitecture.X64) == false)
                {
                    return false;
                }

                return true;
            }
        }

        //--------------------------------------------------

        public override bool CanRequestAssistance()
        {
            return DeviceInfo.IsAssistanceRequested;
        }

        //--------------------------------------------------

        public ICommand ConnectCommand
        {
            get
            {
                if (connectCommand == null)
                {
                    connectCommand = new RelayCommand(
                        //execute
                        ConnectCommand_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return connectCommand;
            }
        }

        public ICommand ConnectVPNCommand
        {
            get
            {
                if (connectVPNCommand == null)
                {
                    connectVPNCommand = new RelayCommand(
                        //execute
                        ConnectVPNCommand_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return connectVPNCommand;
            }
        }

        public ICommand CloseRequestedAssistanceCommand
        {
            get
            {
                if (closeRequestedAssistanceCommand == null)
                {
                    closeRequestedAssistanceCommand = new RelayCommand(
                        (object obj) =>
                        {
                            string title = ResourceStrings.Get(739821077);
                            string message = ResourceStrings.Get(739784163) + DeviceInfo.Name + ResourceStrings.Get(739784096);
                            FlagLabel result = InputDialogs.ShowInputDialog(title, message, true, null, 0, null);

                            // Nothing is sent or logged if the dialog is cancelled.
                            if (result.IsEnabled())
                            {
                                //--------------------------------------------------

                                CloseAssistanceRequest request = default(CloseAssistanceRequest);
                                request.DeviceGuid = DeviceInfo.GUID;
                                request.Message = result.GetLabel();
                                ShellApplication.Manager.Send(RequestKind.CloseRequestedAssistance, request);

                                //add it to the log

                                Logger.Info(ResourceStrings.Get(739784063) + DeviceInfo.Name);
                            }
                        },
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return closeRequestedAssistanceCommand;
            }
        }

        public ICommand UpdateCommand
        {
            get
            {
                if (updateCommand == null)
                {
                    updateCommand = new RelayCommand(
                        //execute
                        UpdateCommand_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return updateCommand;
            }
        }

        public ICommand CopyDeviceIDCommand
        {
            get
            {
                if (copyDeviceIDCommand == null)
                {
                    copyDeviceIDCommand = new RelayCommand(
                        //execute
                        (object obj) =>
                        {
                            try
                            {
                                // The pattern strips formatting from the shown GUID before
                                // copying; clipboard failures, such as the clipboard being locked
                                // by another process, are logged rather than thrown.
                                string deviceID = Regex.Replace(DeviceInfo.DisplayedGUID, ResourceStrings.Get(739783992), string.Empty);
                                Clipboard.SetDataObject(deviceID);
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e);
                            }
                        },
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return copyDeviceIDCommand;
            }
        }

        //--------------------------------------------------

        public ICommand BestConnectCommand
        {
            // The command is chosen each time the property is read: desktop first, then VPN, else
            // a command that does nothing, so bindings must re-read it when availability changes.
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
                    if (bestConnectCommand == null)
                    {
                        bestConnectCommand = new RelayCommand(
                            //execute
                            (object obj) =>
                            {
                            },
                            //canExecute
                            (object obj) =>
                            {
                                return true;
                            });
                    }
                    return bestConnectCommand;
                }
            }
        }

        //--------------------------------------------------

        public override ICommand RenameCommand
        {
            get
            {
                if (renameCommand == null)
                {
                    renameCommand = new RelayCommand(
                        //execute
                        (object obj) =>
                        {
                            // Rename and delete do nothing for devices that are not installer
                            // builds, even though the commands can always execute.
                            if (DeviceInfo.IsInstaller == false)
                            {
                                return;
                            }

                            //rename machine

                            FlagLabel inputResult = InputDialogs.PromptText(Name, 90);

                            if (inputResult.IsEnabled())
                            {
                                // The name is sent to the server; Name here is only changed when
                                // an update comes back.
                                ShellApplication.Manager.ServerProtocol.RenameDevice(DeviceInfo.GUID, inputResult.GetLabel(), false, false, false, AccessDecision.Allow);
                            }
                        },
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }
                return renameCommand;
            }
        }

        public override ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new RelayCommand(
                        //execute
                        (object obj) =>
                        {
                            if (DeviceInfo.IsInstaller == false)
                            {
                                return;
                            }

                            //warning message

                            string caption = string.Empty;
                            string message = string.Empty;

                            if (DeviceInfo.IsRouter)
                            {
                                caption = ResourceStrings.Get(739783974);
                                message = ResourceStrings.Get(739783898);
                            }
                            else
                            {
                                caption = ResourceStrings.Get(739783809);
                                message = ResourceStrings.Get(739783861);
                            }

                            //ask for confirmation

                            if (ShellApplication.Messages.AskYesNo(caption, message, MessageBoxImage.Question) == true)
                            {
                                // Deletes by the tree item ID, not the device GUID.
                                ShellApplication.Manager.DeleteDevice(ID);
                            }
                        },
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }
                return deleteCommand;
            }
        }

        //--------------------------------------------------

        private void UpdateWindow()
        {
            // Taken before the dialog so the dialog can start in edit mode for an update that is
            // already scheduled.
            bool bIsScheduleUpdate = DeviceInfo.UpdateStatus == UpdateStatusKind.Scheduled;

            // Scheduled and Idle open the schedule dialog, while Pending and Failed only offer to
            // abort; any other status does nothing.
            if (DeviceInfo.UpdateStatus == UpdateStatusKind.Scheduled || DeviceInfo.UpdateStatus == UpdateStatusKind.Idle)
            {
                ScheduleDialog udgWnd = new ScheduleDialog();

                udgWnd.ResetToNow(bIsScheduleUpdate);
                udgWnd.ShowDialog();

                if (udgWnd.FinalResult == true)
                {
                    ScheduleUpdateRequest udgParam = new ScheduleUpdateRequest();

                    // The request takes a list of machines, but only this one is sent.
                    udgParam.MachineIds = new List<int>() { DeviceInfo.ID };
                    udgParam.Frequency = (int)udgWnd.GetChannel();
                    // The weekday is the combo box index as given, so the item order in the dialog
                    // must match what the server expects.
                    udgParam.WeekDay = udgWnd.ModeBox.SelectedIndex;
                    udgParam.StartTime = udgWnd.StartTime;
                    udgParam.EndTime = udgWnd.EndTime;

                    ShellApplication.Manager.Send(RequestKind.ScheduleUpdate, udgParam);

                    //refresh the machine info

                    Refresh();
                }
            }
            else if (DeviceInfo.UpdateStatus == UpdateStatusKind.Pending)
            {
                if (ShellApplication.Messages.AskYesNo(ResourceStrings.Get(739819711), ResourceStrings.Get(739783149), MessageBoxImage.Question))
                {
                    AbortUpdateRequest udgParam = default(AbortUpdateRequest);

                    udgParam.MachineIds = new List<int>() { DeviceInfo.ID };

                    ShellApplication.Manager.Send(RequestKind.AbortScheduledUpdate, udgParam);

                    Refresh();
                }
            }
            else if (DeviceInfo.UpdateStatus == UpdateStatusKind.Failed)
            {
                if (ShellApplication.Messages.AskYesNo(ResourceStrings.Get(739819711), ResourceStrings.Get(739783080), MessageBoxImage.Question))
                {
                    AbortUpdateRequest udgParam = default(AbortUpdateRequest);

                    udgParam.MachineIds = new List<int>() { DeviceInfo.ID };

                    ShellApplication.Manager.Send(RequestKind.AbortScheduledUpdate, udgParam);

                    Refresh();
                }
            }
        }

        public RelayCommand UnregisterLicenseCommand
        {
            get
            {
                if (unregisterLicenseCommand == null)
                {
                    unregisterLicenseCommand = new RelayCommand(
                        //execute
                        (object obj) =>
                        {
                            LicenseUnregister(obj);
                        },
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return unregisterLicenseCommand;
            }
        }

        private void LicenseUnregister(object obj)
        {
            if (ShellApplication.Manager.ServerProtocol.IsConnected == false)
            {
                return;
            }

            //get license data

            LicenseInfo license = (LicenseInfo)obj;

            //Is it possible to unregister this license ?

            if (LicenseRules.IsLegacyEdition(license.Type) == true)
            {
                if (license.GetTrialDays() > 0)
                {
                    string msg;

                    msg = ResourceStrings.Get(739783008);
                    msg += ResourceStrings.Get(739782865) + license.GetTrialDays().ToString();

                    // Exactly 1 day uses the singular text; 0 cannot reach here because of the
                    // check above.
                    if (license.GetTrialDays() == 1)
                    {
                        msg += ResourceStrings.Get(739782891);
                    }
                    else
                    {
                        msg += ResourceStrings.Get(739782900);
                    }

                    msg += ResourceStrings.Get(739782809);

                    //Ask confirmation

                    if (ShellApplication.Messages.AskYesNo(ResourceStrings.Get(739782846), msg, MessageBoxImage.Question) == true)
                    {
                        ShellApplication.Manager.UnregisterLicense(DeviceInfo.GUID, license.SerialNumber);
                    }
                }
                else
                {
                    // license is empty.

                    string msg;

                    msg = ResourceStrings.Get(739782736);
                    msg += ResourceStrings.Get(739782719);

                    ShellApplication.Messages.ShowMessage(msg);
                }
            }
            else
            {
                // Non-legacy licences are released at once without asking.
                ShellApplication.Manager.UnregisterLicense(DeviceInfo.GUID, license.SerialNumber);
            }
        }

        private bool PermissionExistsInEditList(int activeUserID)
        {
            // Only explicit (non-inherited) entries count as duplicates, so adding a user who
            // already has an inherited permission is allowed.
            return Permissions.Where(p => p.UserAssignmentCount == activeUserID && !p.Inherited).Count() > 0;
        }

        private bool PermissionExistsInEditList_Group(int groupAdminID)
        {
            return Permissions
                .Where(p => p.GroupAssignmentCount == groupAdminID && !p.Inherited)
                .Count() > 0;
        }

        //------------------------------------------------------

        private void firewallPolicyAssociationDlg(RuleRequest fwPolicyAss)
        {
            // The dialog must be stored before the requests go out, because their replies are fed
            // into meDlg by RefreshParentFolderItems and RefreshFolderAssociations.
            meDlg = new PolicySelectionDialog(fwPolicyAss);
            ShellApplication.Manager.RequestFirewallPolicies(0, ID);
            ShellApplication.Manager.RequestUsersAndGroups(0, ID);

            meDlg.ShowDialog();

            if (meDlg.FinalResult == true)
            {
                int selectedPolicyID = meDlg.GetChosenPolicyId();
                int selectedUserID = meDlg.GetChosenUserId();
                int selectedGroupID = meDlg.GetChosenGroupId();
                bool allow = meDlg.SelectedAction == PolicySelectionDialog.FirewallAction.Allow;

                //new or edit ?

                if (fwPolicyAss == null)
                {
                    //new policy

                    ShellApplication.Manager.CreateFirewallPolicyAssociation(selectedPolicyID,
                        0,
                        ID,
                        selectedUserID,
                        selectedGroupID,
                        allow);
                }
                else
                {
                    //Change the association
                    bool isPolicyChanged = fwPolicyAss.FirewallPolicyID != selectedPolicyID;
                    // User and group are treated as one subject, so changing either sends both
                    // ids.
                    bool isUserChanged = fwPolicyAss.UserID != selectedUserID || fwPolicyAss.GroupID != selectedGroupID;
                    bool isConnectionAllowanceChanged = fwPolicyAss.Allow != allow;

                    ShellApplication.Manager.EditFirewallPolicyAssociation(fwPolicyAss.ID,
                    0,
                    DeviceInfo.ID,
                    isPolicyChanged,
                    selectedPolicyID,
                    isUserChanged,
                    selectedUserID,
                    selectedGroupID,
                    isConnectionAllowanceChanged,
                    allow);
                }
            }

            // Cleared so that late server replies no longer try to load data into a closed dialog.
            meDlg = null;
        }

        //------------------------------------------------------

        public ICommand CreateFirewallPolicyAssociationCommand
        {
            get
            {
                if (createFirewallPolicyAssociationCommand == null)
                {
                    createFirewallPolicyAssociationCommand = new RelayCommand(
                        //execute
                        (object obj) =>
                        {
                            firewallPolicyAssociationDlg(null);
                        },
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return createFirewallPolicyAssociationCommand;
            }
        }

        public ICommand EditFirewallPolicyAssociationCommand
        {
            get
            {
                if (editFirewallPolicyAssociationCommand == null)
                {
                    editFirewallPolicyAssociationCommand = new RelayCommand(
                        //execute
                        firewallPolicyAssociationEditCommand_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return editFirewallPolicyAssociationCommand;
            }
        }

        public ICommand DeleteFirewallPolicyAssociationCommand
        {
            get
            {
                if (deleteFirewallPolicyAssociationCommand == null)
                {
                    deleteFirewallPolicyAssociationCommand = new RelayCommand(
                        //execute
                        firewallPolicyAssociationDeleteCommand_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return deleteFirewallPolicyAssociationCommand;
            }
        }

        //------------------------------------------------------

        public ICommand AddPermissionCommand
        {
            get
            {
                if (addPermissionCommand == null)
                {
                    addPermissionCommand = new RelayCommand(
                        //execute
                        addPermission_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return addPermissionCommand;
            }
        }

        public ICommand RemovePermissionCommand
        {
            get
            {
                if (removePermissionCommand == null)
                {
                    removePermissionCommand = new RelayCommand(
                        (obj) =>
                        {
                            AccessEntry p = (AccessEntry)obj;
                            if (p != null)
                            {
                                ShellApplication.Manager.RemovePermission(p.ObjectId);
                            }
                        },
                        (obj) =>
                        {
                            return true;
                        });
                }

                return removePermissionCommand;
            }
        }

        //------------------------------------------------------

        public ICommand CreateRoutingRuleCommand
        {
            get
            {
                if (createRoutingRuleCommand == null)
                {
                    createRoutingRuleCommand = new RelayCommand(
                        //execute
                        createRoutingRule_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return createRoutingRuleCommand;
            }
        }

        public ICommand EditRoutingRuleCommand
        {
            get
            {
                if (editRoutingRuleCommand == null)
                {
                    editRoutingRuleCommand = new RelayCommand(
                        //execute
                        editRoutingRule_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return editRoutingRuleCommand;
            }
        }

        public ICommand DeleteRoutingRuleCommand
        {
            get
            {
                if (deleteRoutingRuleCommand == null)
                {
                    deleteRoutingRuleCommand = new RelayCommand(
                        //execute
                        deleteRoutingRule_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return deleteRoutingRuleCommand;
            }
        }

        public ICommand RuntimeRequireUserAuthorizationChangedCommand
        {
            get
            {
                if (runtimeRequireUserAuthorizationChangedCommand == null)
                {
                    runtimeRequireUserAuthorizationChangedCommand = new RelayCommand(
                        //execute
                        runtimeRequireUserAuthorizationChangedCommand_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return runtimeRequireUserAuthorizationChangedCommand;
            }
        }

        public ICommand CanRequestAssistanceChangedCommand
        {
            get
            {
                if (canRequestAssistanceChangedCommand == null)
                {
                    canRequestAssistanceChangedCommand = new RelayCommand(
                        //execute
                        canRequestAssistanceChangedCommand_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return canRequestAssistanceChangedCommand;
            }
        }

        public ICommand RequestAssistanceExpirationDateCommand
        {
            get
            {
                if (requestAssistanceExpirationDateCommand == null)
                {
                    requestAssistanceExpirationDateCommand = new RelayCommand(
                        //execute
                        expirationDateRequestAssistanceChangedCommand_Execute,
                        //canExecute
                        (object obj) =>
                        {
                            return true;
                        });
                }

                return requestAssistanceExpirationDateCommand;
            }
        }

        //------------------------------------------------------

        private void routingRuleDlg(RoutingRule rule)
        {
            if (DeviceInfo.IsNetworkSecurity == false)
            {
                return;
            }

            // The dialog opens later through the dispatcher, so this method returns before the
            // user answers.
            AppDispatcher.GetDispatcher().BeginInvoke(new Action(() =>
            {
                RoutingRuleDialog ruleDlg = new RoutingRuleDialog(rule);
                ruleDlg.ShowDialog();

                if (ruleDlg.FinalResult == true)
                {
                    if (rule == null)
                    {
                        //new rule

                        RoutingRuleData ruleData = new RoutingRuleData()
                        {
                            DeviceId = ID,
                            SubnetIP = ruleDlg.SubnetIP,
                            SubnetMask = ruleDlg.SubnetMask,
                            GatewayIP = ruleDlg.GatewayIP
                        };
                        ShellApplication.Manager.Send(RequestKind.CreateRoutingRuleRequest, ruleData);
                    }
                    else
                    {
                        ShellApplication.Manager.EditRoutingRule(rule.ID, ruleDlg.SubnetIP, ruleDlg.SubnetMask, ruleDlg.GatewayIP);
                    }
                }
            }));
        }

        //------------------------------------------------------

        public FirewallFolder ParentFolder
        {
            get
            {
                if (Parent is FolderItem) return (Parent as FolderItem).ParentFolder;
                else return null;
            }
        }

        public ObservableCollection<AccessEntry> Permissions
        {
            get { return permissions; }
        }

        public void RemovePermissionById(int id)
        {
            int i;

            // After the loop, i equals Count when no match is found, and in that case nothing is
            // removed.
            for (i = 0; i < permissions.Count(); i++)
            {
                if (permissions[i].ObjectId == id) break;
            }

            if (i < permissions.Count)
            {
                permissions.RemoveAt(i);
            }
        }

        public AccessEntry SelectedPermission
        {
            get { return selectedPermission; }
            set
            {
                if (selectedPermission != value)
                {
                    selectedPermission = value;
                    OnPropertyChanged(ResourceStrings.Get(739783670));
                }
            }
        }

        public ListCollectionView PermissionsView
        {
            get { return permissionsView; }
        }

        public ObservableCollection<RuleRequest> FirewallPolicyAssociations
        {
            get { return firewallPolicyAssociations; }
        }
        public ListCollectionView FirewallPolicyAssociationsView
        {
            get { return firewallPolicyAssociationsView; }
        }

        public ObservableCollection<RoutingRule> RoutingRules
        {
            get { return routingRules; }
        }
        public ListCollectionView RoutingRulesView
        {
            get { return routingRulesView; }
        }

        internal void ApplyUpdate(DeviceRecord2 args)
        {
            DeviceRecord2 vdca = args;

            // Records for another device are ignored; the id compared is the GUID held in
            // DeviceInfo, not in DeviceGUID.
            if (Clock.AreEqual(vdca.DeviceGuid, DeviceInfo.GUID) == false)
            {
                return;
            }

            DeviceInfo.UpdateFromRecord(args);
        }

        internal void ApplyUpdate(DeviceStatusRecord args)
        {
            DeviceStatusRecord vdca = args;

            if (Clock.AreEqual(vdca.DeviceGuid, DeviceInfo.GUID) == false)
            {
                return;
            }

            DeviceInfo.UpdateFromStatus(args);
        }

        public DeviceViewModel ApplyUpdate(CatalogEntry2 args)
        {
            // Returns this when the record matched and was applied, or null when it belongs to
            // another device, so callers can search a list of view models.
            if (args.DeviceId == ID)
            {
                Name = args.DeviceName;

                DeviceInfo.UpdateFromDetails(args);
                // Path is copied from the folder chain on every update so DeviceInfo follows moves
                // between folders.
                DeviceInfo.Path = Path;

                return this;
            }

            return null;
        }

        public DeviceViewModel ApplyUpdate(DeviceFullDetails args)
        {
            if (args.DeviceId == ID)
            {
                Name = args.DeviceName;

                DeviceInfo.UpdateFromFullDetails(args);
                DeviceInfo.Path = Path;

                return this;
            }

            return null;
        }

        public string Path
        {
            get
            {
                FirewallFolder p = ParentFolder;
                if (p == null) return string.Empty;
                else return p.Path;
            }
        }

        //------------------------------------------------------

        //refresh machine details: Info, licenses, permissions

        public override void Refresh()
        {
            //----------------------------------------------------------------------

            //refresh machine

            ShellApplication.Manager.ServerProtocol.RequestDeviceData(DeviceInfo.ID);

            OnPropertyChanged(ResourceStrings.Get(739777002));

            //----------------------------------------------------------------------

            //don't get if user can't manage users

            if (DeviceInfo.IsAdministratorWriteUsers)
            {
                ShellApplication.Manager.RequestDeviceUsers(0, DeviceInfo.ID);
            }

            //----------------------------------------------------------------------

            if (DeviceInfo.IsNetworkSecurity)
            {
                ShellApplication.Manager.ServerProtocol.RequestPermissions(0, ID);
            }

            //----------------------------------------------------------------------

            //it's a device, get firewall policy associations

            if (DeviceInfo.IsNetworkSecurity)
            {
                ShellApplication.Manager.RequestFirewallPolicyAssociations(ID);
            }
        }

        //Goes up the parent chain and collects the firewall policies of each folder
        public void RefreshParentFolderItems(List<VersionPair> filters)
        {
            var Children = new List<FirewallPolicy>();

            // Walks from the nearest folder up to the root, so policies of closer folders are
            // added to the list before those of ancestors.
            for (FirewallFolder f = ParentFolder; f != null; f = f.ParentFolder)
            {
                f.CollectMatches(filters);
                Children.AddRange(
                        f.PermissionCategory.Children
                            .Where(x => x is FirewallPolicy)
                            .Select(x => x as FirewallPolicy));
            }

            // meDlg is only set while the policy dialog is open, so replies that arrive after it
            // closes are ignored here.
            if (meDlg != null)
            {
                // filtered Firewall Policies to meDlg
                meDlg.LoadPolicies(Children);
            }
        }

        //Goes up the parent chain and collects the users and groups of each folder
        public void RefreshFolderAssociations(List<LabelItem> machineFilters, List<CatalogLink> groupFilters)
        {
            var ControlUsers = new List<ControlUser>();
            var ControlGroups = new List<ControlGroup>();

            for (FirewallFolder f = ParentFolder; f != null; f = f.ParentFolder)
            {
                f.CollectMatchesInChildren(new List<CatalogItem>(), false, new List<CatalogEntry2>(), false, groupFilters, true, machineFilters, true, new List<VersionPair>(), false, false);
                ControlUsers.AddRange(
                        f.PolicyCategory.Children
                            .Where(x => x is ControlUser)
                            .Select(x => x as ControlUser));
                ControlGroups.AddRange(
                        f.AssociationCategory.Children
                            .Where(x => x is ControlGroup)
                            .Select(x => x as ControlGroup));
            }

            // Same guard as for policies: user and group data only reach an open association
            // dialog.
            if (meDlg != null)
            {
                meDlg.LoadUserGroups(ControlUsers, ControlGroups);
            }
        }

        //--------------------------------------------------

        //refresh network security policy associations

        internal void SetFirewallPolicyAssociations(List<PolicyAssociationData> aL)
        {
            PolicyAssociationData aD;

            // The list is rebuilt from scratch on every server reply, so any edits in the view
            // that have not been sent are lost.
            FirewallPolicyAssociations.Clear();

            foreach (PolicyAssociationData item in aL)
            {
                aD = item;

                // Only one of UserID or GroupID and one of FolderID or MachineID is set per row;
                // the other stays 0.
                firewallPolicyAssociations.Add(new RuleRequest(aD.AssociationId)
                {
                    Allow = aD.Action == AccessDecision.Allow,
                    UserID = aD.SubjectKind == GridCellInfo.user ? aD.SubjectId : 0,
                    GroupID = aD.SubjectKind == GridCellInfo.group ? aD.SubjectId : 0,
                    FolderID = aD.TargetKind == GridCellInfo.folder ? aD.TargetId : 0,
                    MachineID = aD.TargetKind == GridCellInfo.machine ? aD.TargetId : 0,
                    FirewallPolicyID = aD.PolicyId,
                    FirewallPolicyName = aD.PolicyName,
                    UserGroupDisplay = aD.SubjectDisplay,
                    Inherited = aD.TargetKind == GridCellInfo.machine && aD.TargetId == ID ? false : true
                });
            }

            // The custom sort is applied again after the bulk rebuild.
            FirewallPolicyAssociationsView.Refresh();
        }

        public void SynchronizePermissions(Sheet detailsOut)
        {
            // A duplicate PermissionId in the incoming items collapses to one id here, but the
            // loop below still visits each item, so a duplicate new id adds two entries.
            HashSet<int> incomingPermissions = new HashSet<int>(detailsOut.Items.Select(up => up.PermissionId));

            HashSet<int> permID = new HashSet<int>(Permissions.Select(p => p.ObjectId));

            // Except is lazy, so add, remove and existingInBoth are evaluated on each Contains
            // call; permID is a fixed HashSet snapshot, so later Adds to permissions do not change
            // them.
            var add = incomingPermissions.Except(permID);
            var remove = permID.Except(incomingPermissions);
            // Ids present both locally and in the incoming sheet, e.g. incoming {1,2,3} and local
            // {2,3,4} give add {1}, remove {4}, both {2,3}.
            var existingInBoth = incomingPermissions.Except(add);

            foreach (var up in detailsOut.Items)
            {
                if (add.Contains(up.PermissionId))
                {
                    // The last argument marks new entries as not inherited, and the root flag
                    // comes from the parent folder id being 0; ParentFolder must be non-null here
                    // or this throws.
                    permissions.Add(new AccessEntry(up, detailsOut.Row, detailsOut.Column, this.ParentFolder.ID == 0, false));
                }
                else if (existingInBoth.Contains(up.PermissionId))
                {
                    // First throws if the server reports an id that is in both sets but no longer
                    // in the list; existingInBoth is built from the incoming set, so every id it
                    // holds was found in permissions when permID was taken.
                    var edit = permissions.First(p => p.ObjectId == up.PermissionId);
                    edit.LoadFromData(up);
                }
            }

            // Iterates a copy because removing from the observable collection while enumerating it
            // would throw.
            foreach (var item in permissions.ToList())
            {
                if (remove.Contains(item.ObjectId))
                {
                    permissions.Remove(item);
                }
            }
        }

        //--------------------------------------------------

        public void EditDeviceNotes()
        {
            DeviceNotesRequest emnReq = new DeviceNotesRequest();
            emnReq.DeviceId = DeviceInfo.ID;
            emnReq.Notes = DeviceInfo.Notes;
            ShellApplication.Manager.Send(RequestKind.EditDeviceNotesRequest, emnReq);
        }

        public void EditMachineGeolocation()
        {
            //prepare struct
            var geocoordreq = new GeolocationRequest
            {
                DeviceId = DeviceInfo.ID,    //deviceID
                Source = DeviceInfo.DevLocation.GetSource(), //source of location data
                Latitude = (int)(DeviceInfo.DevLocation.GetLatitude() * 10000000),       //latitude with precision to 7th digit after decimal point
                Longitude = (int)(DeviceInfo.DevLocation.GetLongitude() * 10000000)     //longitude with precision to 7th digit after decimal point
            };

            //send edit machine geolocation request
            ShellApplication.Manager.Send(RequestKind.EditMachineGeolocation, geocoordreq);
        }

        //--------------------------------------------------

        private void ConnectCommand_Execute(object obj)
        {
            // Here the expiry message is only a warning and the connection still goes ahead,
            // whereas the VPN path below returns at the same check.
            if (DeviceInfo.IsBehindSameLAN == false && (ShellApplication.Manager.CurrentDomainProperties.UbiquityExpired == true))
            {
                ShellApplication.Messages.ShowMessage(ResourceStrings.Get(739783663));
            }

            // Flag bit 0x100000 together with the XLite domain property blocks the desktop
            // connection entirely.
            if ((DeviceInfo.ProtocolFlags & 0x100000u) > 0 && ShellApplication.Manager.CurrentDomainProperties.UbiquityXLite)
            {
                ShellApplication.Messages.ShowMessage(ResourceStrings.Get(739783426));
                return;
            }

            // The licence block applies only off-LAN, when no device or domain licence covers the
            // session, the device is not a mobile runtime, and the domain has some licence status;
            // with status None the connection is allowed.
            if (DeviceInfo.IsBehindSameLAN == false && DeviceInfo.HasValidUbiquityLicense == false && ShellApplication.Manager.CurrentDomainProperties.HasUbiquityXUnlimited == false && ShellApplication.Manager.CurrentDomainProperties.HasDomainBasicConcurrentRuntimeAccess == false && DeviceInfo.IsMobileRuntime == false && ShellApplication.Manager.CurrentDomainProperties.UbiquityLicenseStatus != UbiquityLicenseState.None)
            {
                ShellApplication.Messages.ShowMessage(ResourceStrings.Get(739783262));
                return;
            }

            Logger.Info(ResourceStrings.Get(739783180));
            Logger.Info(ResourceStrings.Get(739783215));

            //open direct console or ubiquity client
            ShellApplication.Manager.OpenSession(DeviceInfo.GUID, null, null, false, DeviceWindow.PageKind.Desktop);
        }

        private void ConnectVPNCommand_Execute(object obj)
        {
            if (DeviceInfo.IsBehindSameLAN == false && (ShellApplication.Manager.CurrentDomainProperties.UbiquityExpired == true))
            {
                ShellApplication.Messages.ShowMessage(ResourceStrings.Get(739783663));
                return;
            }

            if (DeviceInfo.IsBehindSameLAN == false && DeviceInfo.HasValidUbiquityLicense == false && ShellApplication.Manager.CurrentDomainProperties.HasDomainBasicConcurrentRuntimeAccess == false && ShellApplication.Manager.CurrentDomainProperties.HasUbiquityXUnlimited == false && ShellApplication.Manager.CurrentDomainProperties.UbiquityLicenseStatus != UbiquityLicenseState.None)
            {
                ShellApplication.Messages.ShowMessage(ResourceStrings.Get(739783262));
                return;
            }

            // Newer clients that have no private bridge IP cannot open VPN, but routers are exempt
            // from this check.
            if (string.IsNullOrEmpty(DeviceInfo.PrivateBridgeIPDisplay) && DeviceInfo.ClientVersion >= Limits.MinPrivateBridgeVersion && !DeviceInfo.IsRouter)
            {
                ShellApplication.Messages.ShowMessage(ResourceStrings.Get(739775047));
                return;
            }

            Logger.Info(ResourceStrings.Get(739783180));
            Logger.Info(ResourceStrings.Get(739784142));

            //open direct console or ubiquity client
            ShellApplication.Manager.OpenSession(DeviceInfo.GUID, null, null, true, DeviceWindow.PageKind.Vpn);
        }

        private void UpdateCommand_Execute(object obj)
        {
            UpdateWindow();
        }

        //------------------------------------------------------

        private void firewallPolicyAssociationEditCommand_Execute(object obj)
        {
            if (obj is RuleRequest)
            {
                firewallPolicyAssociationDlg((obj as RuleRequest));
            }
        }

        private void firewallPolicyAssociationDeleteCommand_Execute(object obj)
        {
            RuleRequest selectedFWPolicyAss;

            if (obj is RuleRequest)
            {
                selectedFWPolicyAss = (obj as RuleRequest);

                //Send the request

                ShellApplication.Manager.DeleteFirewallPolicyAssociation(selectedFWPolicyAss.ID, 0, ID);
            }
        }

        //------------------------------------------------------

        private void addPermission_Execute(object obj)
        {
            // The parameter is expected to be a ListEntry; anything else makes entry null and the
            // next line throws.
            ListEntry entry = obj as ListEntry;

            //check whether the user already has an explicit permission

            if (entry.GetUserId() != 0 && PermissionExistsInEditList(entry.GetUserId()) == true)
            {
                ShellApplication.Messages.ShowNotice(ResourceStrings.Get(739783776), MessageBoxImage.Asterisk);
                return;
            }

            //check whether the group already has an explicit permission

            if (entry.GetGroupId() != 0 && PermissionExistsInEditList_Group(entry.GetGroupId()) == true)
            {
                ShellApplication.Messages.ShowNotice(ResourceStrings.Get(739783738), MessageBoxImage.Asterisk);
                return;
            }

            //add user/group

            ShellApplication.Manager.AddPermission(0, ID, entry.GetUserId(), entry.GetGroupId(), 0, 0);
        }

        //------------------------------------------------------

        private void createRoutingRule_Execute(object obj)
        {
            routingRuleDlg(null);
        }

        private void editRoutingRule_Execute(object obj)
        {
            if (obj is RoutingRule)
            {
                routingRuleDlg(obj as RoutingRule);
            }
        }

        private void deleteRoutingRule_Execute(object obj)
        {
            if (DeviceInfo.IsNetworkSecurity == false)
            {
                return;
            }

            // Deletion is queued on the dispatcher, so the confirmation runs after the command
            // returns.
            AppDispatcher.GetDispatcher().BeginInvoke(new Action(() =>
            {
                RoutingRule rule = obj as RoutingRule;

                // This tests obj, not the cast result, so a non-null obj of another type gets past
                // here and rule.ID throws below.
                if (obj == null)
                {
                    //rule isn't selected

                    return;
                }

                if (ShellApplication.Messages.AskYesNo(ResourceStrings.Get(739774005), ResourceStrings.Get(739783123), MessageBoxImage.Question) == false)
                {
                    return;
                }

                ShellApplication.Manager.DeleteRoutingRule(rule.ID);
            }));
        }

        private void runtimeRequireUserAuthorizationChangedCommand_Execute(object obj)
        {
            ShellApplication.Manager.ServerProtocol.SetRuntimeRequireUserAuthorization(DeviceInfo.GUID, DeviceInfo.RuntimeRequireUserAuthorization);
        }

        private void canRequestAssistanceChangedCommand_Execute(object obj)
        {
            ShellApplication.Manager.ServerProtocol.SetAssistanceRequestSettings(DeviceInfo.GUID, DeviceInfo.CanRequestAssistance, DeviceInfo.RequestAssistanceExpirationDate);
        }

        private void expirationDateRequestAssistanceChangedCommand_Execute(object obj)
        {
            DateTime? a = DeviceInfo.RequestAssistanceExpirationDate;
            DateTime? b = DeviceInfo.CurrentRequestAssistanceExpirationDate;

            // Sends only when the date actually changed, and records the sent value first so that
            // repeated triggers with the same date do nothing.
            if (a != b)
            {
                DeviceInfo.CurrentRequestAssistanceExpirationDate = DeviceInfo.RequestAssistanceExpirationDate;

                ShellApplication.Manager.ServerProtocol.SetAssistanceRequestSettings(DeviceInfo.GUID, DeviceInfo.CanRequestAssistance, DeviceInfo.RequestAssistanceExpirationDate);
            }
        }
    }
}
