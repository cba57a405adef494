using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace App
{
    internal sealed partial class ServerMessageHandler : System.ComponentModel.INotifyPropertyChanged, IServerEventSink, IEventSource
    {
        #region Commands
        /// <summary>
        /// Acts on every item in deviceItems, but only the first item's update status picks the
        /// branch, so a mixed selection is treated as if all devices were in that state.
        /// </summary>
        private void ShowUpdatePrompt()
        {
            var selectedItems = (from item in deviceItems.Cast<DeviceListItem>() select item).ToList();

            // With an empty selection there is no first device to read a status from, so nothing
            // is prompted or sent.
            if (selectedItems.Count == 0) return;

            var deviceInfo = selectedItems.First().DeviceInfo;

            DeviceActionRequest scheduleRequest;
            DeviceIdBatch installBatch, scheduledBatch;

            // A status of 0 also opens the schedule dialog, but LoadSchedule gets false then,
            // since only Available counts as an available update.
            if (deviceInfo.UpdateStatus == DeviceEnums.UpdateStatusKind.Available || deviceInfo.UpdateStatus == 0)
            {
                bool isAvailable = deviceInfo.UpdateStatus == DeviceEnums.UpdateStatusKind.Available;

                var scheduleWindow = new UpdateScheduleWindow();
                scheduleWindow.LoadSchedule(isAvailable);
                scheduleWindow.ShowDialog();

                // FinalResult is compared with true, so a closed or cancelled dialog (false or
                // null) sends nothing.
                if (scheduleWindow.FinalResult == true)
                {
                    scheduleRequest = new DeviceActionRequest { DeviceIds = new List<int>() };

                    scheduleRequest.Channel = (int)scheduleWindow.GetChannel();

                    // The combo's selected index goes straight into ScheduleMode, so the order of
                    // the combo's items must match the values the server expects.
                    scheduleRequest.ScheduleMode = scheduleWindow.ScheduleModeCombo.SelectedIndex;

                    scheduleRequest.StartTime = scheduleWindow.StartTime;
                    scheduleRequest.EndTime = scheduleWindow.EndTime;

                    foreach (var item in selectedItems)
                    {
                        scheduleRequest.DeviceIds.Add(item.DeviceInfo.ID);
                    }

                    SendCommand(MessageType.ScheduleUpdate, scheduleRequest);
                }
            }
            else if (deviceInfo.UpdateStatus == DeviceEnums.UpdateStatusKind.ReadyForInstall)
            {
                //Install the update, subject to confirmation
                //We could write confirmation prompt into the user app, but I thought it'd would be better to centralise it here

                if (MessageBoxes.Confirm(StringResources.Get(-2001909099), StringResources.Get(-2001871077), MessageBoxImage.Question))
                {
                    installBatch = new DeviceIdBatch { DeviceIds = new List<int>() };

                    foreach (var item in selectedItems)
                    {
                        installBatch.DeviceIds.Add(item.DeviceInfo.ID);
                    }

                    SendCommand(MessageType.InstallUpdate, installBatch);
                }
            }
            else if (deviceInfo.UpdateStatus == DeviceEnums.UpdateStatusKind.InstallScheduled)
            {
                //Install the update, subject to confirmation
                //We could write confirmation prompt into the user app, but I thought it'd would be better to centralise it here

                if (MessageBoxes.Confirm(StringResources.Get(-2001909099), StringResources.Get(-2001871024), MessageBoxImage.Question))
                {
                    scheduledBatch = new DeviceIdBatch { DeviceIds = new List<int>() };

                    foreach (var item in selectedItems)
                    {
                        scheduledBatch.DeviceIds.Add(item.DeviceInfo.ID);
                    }

                    // Scheduled installs are sent as InstallUpdate, like downloaded ones; only the
                    // confirmation text differs.
                    SendCommand(MessageType.InstallUpdate, scheduledBatch);
                }
            }
        }
        #endregion

        #region Private methods

        private void ApplyReleaseBranch(bool enabled)
        {
            VersionController.SetReleaseBranch(ReleaseBranchUpdate, enabled);
        }

        #endregion

        #region Event handlers
        public void OnConnectionRequested(ConnectionRequestKind request)
        {
            // A request value of 0 is ignored.
            if (request != 0)
            {
                // While busy, the request is dropped rather than queued, so no reconnect happens
                // later.
                if (!isBusy)
                {
                    ServerProtocol.Reconnect(protocol.IsLastConnectionInteractive);

                    AppEnvironment.GetDispatcher().BeginInvoke(new Action(() =>
                    {
                    }));
                }
            }
        }
        #endregion
    }
}
