/*
 * Backs an editable table of port-forwarding rules for a router settings screen. The view edits a
 * detached copy in CurrentTableEntry, and selecting a row copies it there. The save command
 * validates the copy and either writes it back onto the selected row or appends a new row, while
 * the remove command deletes the selected row. A parallel list of keys built from protocol,
 * external adapter and external port keeps that triple unique across rows. Saves and removals set
 * the shared settings' ApplyDNAT, which Reset clears, and IsSupported is re-announced when the
 * shared settings change router or USB mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Input;
using App.Network;

internal sealed class PortForwardingViewModel : INotifyPropertyChanged
{
    private bool isExpanded;
    private PropertyChangedEventHandler propertyChanged;
    /// <summary>
    /// Editing buffer bound to the form. It is never itself a row of TableEntries, so edits reach
    /// the table only through the save command.
    /// </summary>
    private PortMappingRule currentEntry;
    /// <summary>
    /// The row chosen in the table, or null when the form describes a new rule.
    /// </summary>
    private PortMappingRule selectedEntry;
    private System.Collections.ObjectModel.ObservableCollection<PortMappingRule>
        tableEntries = new System.Collections.ObjectModel.ObservableCollection<PortMappingRule>();

    RouterSettingsViewModel settings;
    /// <summary>
    /// Holds one key per row of TableEntries, built by BuildRuleKey. Every addition or removal of a
    /// row must update this list as well, because save and remove look keys up here by IndexOf.
    /// </summary>
    System.Collections.Generic.List<string> ruleKeys = new System.Collections.Generic.List<string>();
    RelayCommand newCommand;
    RelayCommand saveCommand;
    RelayCommand removeCommand;

    public PortForwardingViewModel(RouterSettingsViewModel model)
    {
        newCommand = null;
        removeCommand = null;
        saveCommand = null;
        currentEntry = new PortMappingRule();
        // settings must be assigned before Reset runs, because Reset writes ApplyDNAT on it.
        settings = model;
        settings.PropertyChanged += OnSettingsPropertyChanged;
        Reset();
    }

    private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only these two settings feed IsSupported, so only they make the view query it again.
        if(e.PropertyName == "SelectedRouter" || e.PropertyName == "IsUSB") {
            RaisePropertyChanged("IsSupported");
        }
    }

    public bool IsExpanded
    {
        get { return isExpanded; }
        set
        {
            if(isExpanded != value)
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
    }

    public bool IsSupported
    {
        get
        {
            // USB mode counts as supported whatever router is selected.
            if(settings.IsUSB)
                return true;

            bool supported = false;
            RouterInfo router = settings.SelectedRouter;
            if(router != null)
            {
                // A selected router qualifies by firmware build 1009 or higher, or else by a
                // protocol level not below FirmwareLimits.MinimumProtocolLevel. For example, build
                // 1008 with a lower protocol level yields false. With no router selected the
                // result is false.
                supported = (router.FirmwareBuild >= 1009 || !(router.GetProtocolLevel() < FirmwareLimits.MinimumProtocolLevel));
            }

            // Reading this property collapses the panel when the result is false, which can itself
            // raise IsExpanded.
            if(!supported)
                IsExpanded = false;

            return supported;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            // Uses the same compare-and-swap retry loop as the remove accessor, so subscriptions
            // made from several threads are not lost.
            PropertyChangedEventHandler handler = propertyChanged;
            PropertyChangedEventHandler assumption;
            do
            {
                assumption = handler;
                PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)
                    Delegate.Combine(assumption, value);
                handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newValue, assumption);
            } while(handler != assumption);
        }

        remove
        {
            PropertyChangedEventHandler handler = propertyChanged;
            PropertyChangedEventHandler assumption;
            do
            {
                assumption = handler;
                PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)
                    Delegate.Remove(assumption, value);
                handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newValue, assumption);
            } while(handler != assumption);
        }
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = propertyChanged;
        if(handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public System.Collections.ObjectModel.ObservableCollection<PortMappingRule> TableEntries
    {
        get { return tableEntries; }
    }

    public PortMappingRule CurrentTableEntry
    {
        get { return currentEntry; }
        set
        {
            // This is a reference comparison, so assigning a fresh empty rule always notifies.
            if(value != currentEntry)
            {
                currentEntry = value;
                RaisePropertyChanged("CurrentTableEntry");
            }
        }
    }

    public PortMappingRule SelectedTableEntry
    {
        get { return selectedEntry; }
        set
        {
            selectedEntry = value;
            if(value != null)
            {
                // Copies every field so the form can be edited or abandoned without touching the
                // row. A null selection leaves CurrentTableEntry as it was.
                CurrentTableEntry = new PortMappingRule() {
                    Name = selectedEntry.Name,
                    InternalIp = selectedEntry.InternalIp,
                    InternalAdapter = selectedEntry.InternalAdapter,
                    InternalPort = selectedEntry.InternalPort,
                    ExternalAdapter = selectedEntry.ExternalAdapter,
                    ExternalPort = selectedEntry.ExternalPort,
                    Protocol = selectedEntry.Protocol,
                    TranslateSource = selectedEntry.TranslateSource,
                    Enable = selectedEntry.Enable
                };
            }

            RaisePropertyChanged("SelectedTableEntry");
        }
    }

    public ICommand NewTableEntryCommand
    {
        get
        {
            // Commands are created on first access and can always execute.
            if(newCommand == null)
                newCommand = new RelayCommand(new Action<object>(NewEntry),
                    parameter => true);
            return newCommand;
        }
    }

    public ICommand SaveTableEntryCommand
    {
        get
        {
            if(saveCommand == null)
                saveCommand = new RelayCommand(new Action<object>(
                    (parameter) => {
                        // The checks run in this order, and the first failure posts its message
                        // and abandons the save, leaving the table, the keys and ApplyDNAT
                        // untouched.
                        if(!CurrentTableEntry.IsInternalIpValid()) {
                            AppDialogs.Messages.PostMessage(StringTable.ahn(-74284745),
                                System.Windows.MessageBoxImage.Hand);
                            return;
                        }

                        if(!CurrentTableEntry.ArePortsValid()) {
                            AppDialogs.Messages.PostMessage(StringTable.ahn(-74284861),
                                System.Windows.MessageBoxImage.Hand);
                            return;
                        }

                        // Accepts one or more digits, ASCII letters or commas, so an empty name
                        // fails.
                        if(!Regex.IsMatch(CurrentTableEntry.Name, @"^[\d,a-z,A-Z]+$")) {
                            AppDialogs.Messages.PostInfo(StringTable.ahn(-74284889));
                            return;
                        }
                        // A rule must forward between two different adapters.
                        if(CurrentTableEntry.InternalAdapter == CurrentTableEntry.ExternalAdapter) {
                            AppDialogs.Messages.PostMessage(StringTable.ahn(-74285033),
                                System.Windows.MessageBoxImage.Hand);
                            return;
                        }
                        string newKey = BuildRuleKey(PortMappingRule.protocolNames[CurrentTableEntry.Protocol], PortMappingRule.interfaceTypeNames[CurrentTableEntry.ExternalAdapter], CurrentTableEntry.ExternalPort);
                        // Editing an existing row excludes its own key from the duplicate check.
                        // Only a changed key is tested, and it then replaces the old key in
                        // ruleKeys.
                        if(SelectedTableEntry != null)
                        {
                            string oldKey = BuildRuleKey(PortMappingRule.protocolNames[selectedEntry.Protocol], PortMappingRule.interfaceTypeNames[selectedEntry.ExternalAdapter], selectedEntry.ExternalPort);
                            if(newKey != oldKey)
                            {
                                if(RuleExists(newKey))
                                {
                                    ShowRuleExistsWarning();
                                    return;
                                }
                                ruleKeys.RemoveAt(ruleKeys.IndexOf(oldKey));
                                ruleKeys.Add(newKey);
                            }
                            // Writes onto the existing row object, so the table keeps the same
                            // item and CurrentTableEntry stays in the form after saving.
                            selectedEntry.Name = CurrentTableEntry.Name;
                            selectedEntry.InternalIp = CurrentTableEntry.InternalIp;
                            selectedEntry.InternalAdapter = CurrentTableEntry.InternalAdapter;
                            selectedEntry.InternalPort = CurrentTableEntry.InternalPort;
                            selectedEntry.ExternalAdapter = CurrentTableEntry.ExternalAdapter;
                            selectedEntry.ExternalPort = CurrentTableEntry.ExternalPort;
                            selectedEntry.Protocol = CurrentTableEntry.Protocol;
                            selectedEntry.TranslateSource = CurrentTableEntry.TranslateSource;
                            selectedEntry.Enable = CurrentTableEntry.Enable;
                        } else
                        {
                            // For a new row, the key is registered before a copy is added, and the
                            // form then gets a fresh empty rule.
                            if(RuleExists(newKey))
                            {
                                ShowRuleExistsWarning();
                                return;
                            }
                            ruleKeys.Add(newKey);
                            TableEntries.Add(new PortMappingRule() {
                                Name = CurrentTableEntry.Name,
                                InternalIp = CurrentTableEntry.InternalIp,
                                InternalAdapter = CurrentTableEntry.InternalAdapter,
                                InternalPort = CurrentTableEntry.InternalPort,
                                ExternalAdapter = CurrentTableEntry.ExternalAdapter,
                                ExternalPort = CurrentTableEntry.ExternalPort,
                                Protocol = CurrentTableEntry.Protocol,
                                TranslateSource = CurrentTableEntry.TranslateSource,
                                Enable = CurrentTableEntry.Enable
                            });
                            CurrentTableEntry = new PortMappingRule();
                        }

                        // Reached only when a save succeeds.
                        settings.ApplyDNAT = true;
                    }),
                    parameter => true);
            return saveCommand;
        }
    }

    public ICommand RemoveTableEntryCommand
    {
        get
        {
            if(removeCommand == null)
                removeCommand = new RelayCommand(new Action<object>(RemoveEntry),
                    parameter => true);
            return removeCommand;
        }
    }

    /// <summary>
    /// Both option lists are the shared static name maps that the rule keys and warning messages
    /// are also built from.
    /// </summary>
    public Dictionary<PortMappingRule.NetworkInterfaceType, string> NetworkInterfaceOptions
    {
        get { return PortMappingRule.interfaceTypeNames; }
    }

    public Dictionary<PortMappingRule.ProtocolType, string> ProtocolTypeOptions
    {
        get { return PortMappingRule.protocolNames; }
    }

    public void Reset()
    {
        // Clears rows and keys together so they stay in step, then empties the form and selection
        // and clears the pending ApplyDNAT flag.
        IsExpanded = false;
        TableEntries.Clear();
        ruleKeys.Clear();
        CurrentTableEntry = new PortMappingRule();
        SelectedTableEntry = null;

        settings.ApplyDNAT = false;
    }

    public void AddEntry(PortMappingRule entry)
    {
        // Registers a row without a duplicate check and without setting ApplyDNAT.
        string key = BuildRuleKey(PortMappingRule.protocolNames[entry.Protocol], PortMappingRule.interfaceTypeNames[entry.ExternalAdapter], entry.ExternalPort);
        ruleKeys.Add(key);
        TableEntries.Add(entry);
    }

    private string BuildRuleKey(string protocol, string adapter, string port)
    {
        string prefix;
        // Picks one of two prefixes depending on whether the protocol name matches a pattern, so
        // protocols that match alike share a prefix. The key is the prefix, the adapter name, a
        // separator and the port.
        if(Regex.IsMatch(protocol, StringTable.ahn(-74284429)))
            prefix = StringTable.ahn(-74284529);
        else
            prefix = StringTable.ahn(-74284520);

        return prefix + adapter + StringTable.ahn(-74284298) + port;
    }

    private bool RuleExists(string key)
    {
        // A linear search over ruleKeys for an exact string match.
        return ruleKeys.Contains(key);
    }

    private void ShowRuleExistsWarning()
    {
        // Built from currentEntry, which is the rule being saved, not the row it collided with.
        AppDialogs.Messages.PostMessage(StringTable.ahn(-74284542) +
            PortMappingRule.protocolNames[currentEntry.Protocol] + StringTable.ahn(-74284508)
            + PortMappingRule.interfaceTypeNames[currentEntry.ExternalAdapter] + StringTable.ahn(-74284600)
            + currentEntry.ExternalPort + StringTable.ahn(-74284564),
            System.Windows.MessageBoxImage.Hand);
    }

    private void NewEntry(object parameter)
    {
        // Clears the form first. The null selection then copies nothing back into it.
        CurrentTableEntry = new PortMappingRule();
        SelectedTableEntry = null;
    }

    private void RemoveEntry(object parameter)
    {
        // Without a selection nothing is removed and ApplyDNAT keeps its value.
        if(selectedEntry == null)
            return;
        settings.ApplyDNAT = true;

        // The key is rebuilt from the row's current fields, which the save path keeps in step with
        // ruleKeys.
        string key = BuildRuleKey(PortMappingRule.protocolNames[selectedEntry.Protocol], PortMappingRule.interfaceTypeNames[selectedEntry.ExternalAdapter], selectedEntry.ExternalPort);

        ruleKeys.RemoveAt(ruleKeys.IndexOf(key));
        TableEntries.Remove(SelectedTableEntry);
    }
}
