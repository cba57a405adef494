namespace App
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Handles messages received from the server.
    /// </summary>
    internal sealed partial class ServerMessageHandler : INotifyPropertyChanged, IServerEventSink, IEventSource
    {
        #region Enum for ServerParamOptionType

        /// <summary>
        /// Enum representing two ServerParamOptionType.
        /// </summary>
        public enum ServerParamOptionType
        {
            /// <summary>ServerParam PublicServerOption type</summary>
            PublicServerOptionType = 0,

            /// <summary>ServerParam PrivateServerOption type</summary>
            PrivateServerOptionType = 1,
        }
        #endregion

        #region Enum for PortOption

        /// <summary>
        /// Enum representing user selected port.
        /// </summary>
        public enum PortOption
        {
            /// <summary>Automatic port selection.</summary>
            PortAuto = 0,

            /// <summary>Port 80.</summary>
            Port80 = 80,

            /// <summary>Port 443.</summary>
            Port443 = 443,

            /// <summary>Port 8888.</summary>
            Port8888 = 8888,

            /// <summary>Port 5935.</summary>
            Port5935 = 5935,
        }
        #endregion

        /// <summary>
        /// Holds the selected device and its owning handler.
        /// </summary>
        private sealed partial class ContextHolder
        {
            /// <summary>
            /// Adds a device node below its parent directory.
            /// </summary>
            internal void AddDeviceNode()
            {
                // DirectoryViewModel[0] is read without a count check here, so this path requires
                // the tree to hold at least one root.
                DirectoryNodeViewModel parent = this.Owner.DirectoryViewModel[0].hcj<DirectoryNodeViewModel>(this.Source.bpe);
                if (parent == null)
                {
                    // When the parent directory is not found, lop(0) is called instead and no node
                    // is added.
                    this.Owner.lop(0);
                    return;
                }

                // DeviceRecord is a value type, since fields are set on a default instance.
                DeviceRecord record = default(DeviceRecord);
                record.bcn = this.Source.bpd;
                record.bco = this.Source.bpf;
                record.bcp = this.Source.bpe;
                // The new node takes its permission mask from the parent directory.
                record.bcq = parent.PermissionMask;
                DirectoryNodeViewModel node = new DirectoryNodeViewModel(record, parent.mjk);
                parent.mli(node);
                // Set after the node is attached to the parent.
                node.IsExpanded = true;
                node.IsSelected = true;
            }
        }

        /// <summary>
        /// Builds the domain root node of the filter view.
        /// </summary>
        private sealed class DomainTreeCapture
        {
            /// <summary>Stores the connection context.</summary>
            public global::ConnectionContext Context;

            /// <summary>Stores the owning handler.</summary>
            public ServerMessageHandler Owner;

            /// <summary>Custom Menu items for the Right Mouse Click</summary>
            internal void BuildDomainTree()
            {
                // The domain root is built only in domain mode; other modes leave the filter view
                // unchanged.
                if (this.Context.cnw != ConnectionMode.Domain)
                {
                    return;
                }

                ManagedItemBase root = this.Owner.DirectoryViewModel.FirstOrDefault();
                if (root == null)
                {
                    return;
                }

                FilterViewModel directoryView = root.hcj<FilterViewModel>(this.Context.cnx);
                if (directoryView == null)
                {
                    return;
                }

                ObservableCollection<ManagedItemBase> items = new ObservableCollection<ManagedItemBase>();
                if (this.Context.cny.fwc.Count > 0)
                {
                    // Only the first record matching IsFlagZero becomes the root; FindIndex gives
                    // -1 when none matches.
                    int index = this.Context.cny.fwc.FindIndex(CommandDelegates.Instance.IsFlagZero);
                    if (index != -1)
                    {
                        // ElementAt returns a copy of the struct, so the change below affects only
                        // this local value.
                        DeviceRecord item = this.Context.cny.fwc.ElementAt(index);

                        item.bco = this.Owner.Domain;

                        // The copy is written back so that fwc, passed to aldadex below, holds
                        // the record with the domain name.
                        this.Context.cny.fwc[index] = item;

                        DirectoryNodeViewModel rootNode = new DirectoryNodeViewModel(item, null);

                        rootNode.aldadex(this.Context.cny.fwc, false, this.Context.cny.fwd, false, this.Context.cny.fwf, false, this.Context.cny.fwe, false, this.Context.cny.fwg, false, true);

                        items.Add(rootNode);
                        // Applied to every node below the root, so selecting a domain node does
                        // not refresh it.
                        rootNode.hck<ManagedItemBase>(node => node.RefreshOnSelected = false);
                    }
                }

                // Always called, so the view is emptied when fwc is empty or has no matching
                // record.
                directoryView.SetItemsSource(items);
            }
        }

        /// <summary>
        /// Delegate implentation for Connect action.
        /// </summary>
        private sealed class ConnectDialogCapture
        {
            /// <summary>Stores the device item.</summary>
            public DeviceNodeViewModel Device;

            /// <summary>Stores the connection credentials.</summary>
            public DeviceCredentials Credentials;

            /// <summary>Stores the owning handler.</summary>
            public ServerMessageHandler Owner;

            /// <summary>
            /// Shows the connect dialog and performs the chosen action.
            /// </summary>
            internal void ShowConnectDialog()
            {
                DialogAction connectAction = new DialogAction(this.Device.DeviceInfo.Name, this.Credentials.bkp, this.Credentials.bkq, this.Credentials.bkr);
                connectAction.ShowDialog();
                var action = connectAction.Result;
                switch (action)
                {
                    case DialogAction.ActionWindow.Connect:
                        ConfirmCapture connect = new ConfirmCapture();
                        // Preset to true, so a device requesting assistance connects without the
                        // confirm step.
                        connect.Confirmed = true;
                        if (!this.Device.DeviceInfo.IsAssistanceRequested)
                        {
                            AppEnvironment.cgp().Invoke(new Action(connect.ConfirmAction), new object[0]);
                        }

                        // Read only after ConfirmAction has run through the Invoke call.
                        if (connect.Confirmed)
                        {
                            this.Device.ConnectCommand.Execute(null);
                        }

                        break;
                    case DialogAction.ActionWindow.ViewDevice:
                        // While disconnected, choosing to view the device does nothing.
                        if (this.Owner.ServerProtocol.ConnectionStatus != ProtocolStatus.Disconnected)
                        {
                            ControlCenterApp.ActiveMainView.NavigateTo(MainWindow.NavigationTarget.ActiveDevices);
                            ControlCenterApp.ActiveMainView.leg.jog();
                            // Expanded and selected only after navigating to the active devices
                            // page.
                            this.Device.IsExpanded = true;
                            this.Device.IsSelected = true;
                        }

                        // Any other dialog result does nothing.
                        break;
                }
            }
        }

        /// <summary>
        /// Delegate implementation for updating a routing rule.
        /// </summary>
        private sealed class RoutingRuleCapture
        {
            /// <summary>Stores the routing rule settings.</summary>
            public RoutingConfig Config;

            /// <summary>Stores the owning handler.</summary>
            public ServerMessageHandler Owner;

            /// <summary>
            /// Updates the matching routing rule of the device.
            /// </summary>
            internal void UpdateRoutingRule()
            {
                // Guards the [0] index below against an empty tree.
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }

                DeviceNodeViewModel deviceItem = this.Owner.DirectoryViewModel[0].hcj<DeviceNodeViewModel>(this.Config.gqi);
                if (deviceItem == null)
                {
                    return;
                }

                ObservableCollection<RoutingRule> routingRules = deviceItem.RoutingRules;
                // Rules are matched by ID; only the first match is updated.
                RoutingRule item = routingRules.FirstOrDefault(search => search.ID == this.Config.gqh);
                if (item == null)
                {
                    return;
                }

                // Each field is applied only when non-empty, so null or empty values keep the
                // rule's current setting.
                if (!string.IsNullOrEmpty(this.Config.gqj))
                {
                    item.SubnetIP = this.Config.gqj;
                }

                if (!string.IsNullOrEmpty(this.Config.gqk))
                {
                    item.SubnetMask = this.Config.gqk;
                }

                if (!string.IsNullOrEmpty(this.Config.gql))
                {
                    item.GatewayIP = this.Config.gql;
                }
            }
        }

        /// <summary>
        /// Delegate implementation for updating a directory entry.
        /// </summary>
        private sealed class EndpointCapture
        {
            /// <summary>Stores the server endpoint.</summary>
            public ServerEndpoint Endpoint;

            /// <summary>Stores the owning handler.</summary>
            public ServerMessageHandler Owner;

            /// <summary>Refreshing the directory tree view
            /// </summary>
            internal void UpdateDirectory()
            {
                if (this.Owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }

                // Only entries whose bwh is zero update a directory; other values are ignored.
                if (this.Endpoint.dyc.bwh == 0)
                {
                    DirectoryNodeViewModel directory = this.Owner.DirectoryViewModel[0].hcj<DirectoryNodeViewModel>(this.Endpoint.dyc.bwg);
                    if (directory == null)
                    {
                        return;
                    }

                    directory.mlh(this.Endpoint.dye);
                }
            }
        }

        /// <summary>
        /// Holds the page kind of a device shell.
        /// </summary>
        private sealed class PageCapture
        {
            /// <summary>Stores the page kind.</summary>
            public DeviceShell.PageKind Page;
        }
    }
}
