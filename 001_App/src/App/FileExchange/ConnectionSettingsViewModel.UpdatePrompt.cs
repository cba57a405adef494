/*
 * Handles the update action for the devices selected in the connection settings view, and reacts
 * to connection state changes. HandleUpdateRequest reads the update status of the first selected
 * device. Depending on that status, it shows an update dialog or a yes/no prompt, then sends one
 * server request that lists every selected device. HandleConnectionState queues a callback on the
 * app dispatcher when the state is not Disconnected and isBusy is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ConfirmDialog = MessageBoxes;

namespace App.FileExchange
{
    internal sealed partial class ConnectionSettingsViewModel
    {
        private void HandleUpdateRequest()
        {
            // Cast throws InvalidCastException if any selected entry is not a DeviceListItem.
            var selectedDeviceItems = selectedDevices.Cast<DeviceListItem>().ToList();
            if (selectedDeviceItems.Count == 0)
                return;
            // Only the first selected device's status chooses the branch, but the request still
            // carries the IDs of all selected devices.
            DeviceStatusItem summary = selectedDeviceItems.First().DeviceInfo;
            if (summary.UpdateStatus == StatusCodes.UpdateState.UpdateAvailable ||
                summary.UpdateStatus == StatusCodes.UpdateState.NoUpdates)
            {
                // The flag is true only for UpdateAvailable, so NoUpdates opens the dialog with it
                // set to false.
                bool forceReinstall = summary.UpdateStatus == StatusCodes.UpdateState.UpdateAvailable;
                var dialog = new UpdateDialog();
                dialog.SetForceReinstall(forceReinstall);
                dialog.ShowDialog();

                // A null result, such as a dialog closed without a choice, counts as cancel.
                if (dialog.FinalResult ?? false)
                {
                    DeviceUpdateRequest message = new DeviceUpdateRequest
                    {
                        DeviceIdsToUpdate = new List<int>(),
                        TargetVersionMajor = (int)dialog.GetSelectedVersion(),
                        TargetVersionBranch = dialog.VersionSelector.SelectedIndex,
                        NotifyLicensePostponed = dialog.AutoLicenseExtension,
                        ReinstallCurrentVersion = dialog.AutoExtendRental
                    };
                    foreach (var sd in selectedDeviceItems)
                    {
                        message.DeviceIdsToUpdate.Add(sd.DeviceInfo.ID);
                    }
                    SendMessageToServer(MessageCode.RequestUpdateMessage, message);
                }
            }
            else if (summary.UpdateStatus == StatusCodes.UpdateState.DownloadInProgress)
            {
                // The cancel request is sent only after the user answers Yes.
                if (ConfirmDialog.AskYesNo(StringLookup.Get(-1040929056), StringLookup.Get(-1040960505), MessageBoxImage.Question))
                {
                    DeviceGroupRequest message = new DeviceGroupRequest
                    {
                        DeviceIds = new List<int>()
                    };
                    foreach (var sd in selectedDeviceItems)
                    {
                        message.DeviceIds.Add(sd.DeviceInfo.ID);
                    }
                    SendMessageToServer(MessageCode.RequestUpdateCancelMessage, message);
                }
            }
            else if (summary.UpdateStatus == StatusCodes.UpdateState.DateMismatchReleaseBranch &&
                ConfirmDialog.AskYesNo(StringLookup.Get(-1040929056), StringLookup.Get(-1040960312), MessageBoxImage.Question))
            {
                // The confirmation is part of the branch condition, so answering No ends the
                // method without sending anything.
                DeviceGroupRequest message = new DeviceGroupRequest
                {
                    DeviceIds = new List<int>()
                };
                foreach (var sd in selectedDeviceItems)
                {
                    message.DeviceIds.Add(sd.DeviceInfo.ID);
                }
                SendMessageToServer(MessageCode.RequestUpdateCancelMessage, message);
            }
        }

        private void ApplyVersionChange(bool enable)
        {
            VersionManager c = VersionController;
            var d = ReleaseBranchUpdate;
            bool z = enable;
            // Passes the current ReleaseBranchUpdate value together with the requested enable
            // flag.
            c.SetReleaseBranchUpdateEnabled(d, z);
        }

        public void HandleConnectionState(ConnectionState state)
        {
            var callbackState = new ConnectionCallbackState();
            callbackState.Owner = this;
            callbackState.State = state;
            // A Disconnected state, or a busy view, leaves the method without queuing anything.
            if (callbackState.State != ConnectionState.Disconnected)
            {
                if (!isBusy)
                {
                    // The milestone result is processed synchronously before the callback is
                    // queued.
                    ServerProtocol.ProcessMilestoneResult(serverProtocol.IsLastConnectionInteractive);
                    // BeginInvoke only queues Run on the dispatcher, so this method returns before
                    // the callback executes.
                    AppDispatcherHost.GetDispatcher().BeginInvoke(new Action(callbackState.Run), new object[0]);
                    return;
                }
            }
        }
    }
}
