using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace App.Firewall
{
    /// <summary>
    /// The hub as the web API client's CommandHost (the client asks it for the web API's address, which the
    /// access server gives: MessageKind.WebApiUrl, whose reply the dispatcher hands to the client), and the
    /// update of the selected devices (UpdateCommand).
    /// </summary>
    internal sealed partial class ServerManager : CommandHost
    {
        /// <summary>Asks the access server for the web API's address (connecting without signing in when needed).</summary>
        public void RequestWebApiUrl()
        {
            protocolClient.RequestWebApiUrl();
        }

        /// <summary>
        /// Acts on every selected device, but the first one's update state picks what is done: an update
        /// to schedule (the schedule dialog, whose "now" item is offered only while the update state is
        /// UpToDate), or an update to install once the user confirms.
        /// </summary>
        private void StartUpdate()
        {
            IList selected = SelectedDevices;
            List<DeviceViewModel> devices = selected == null ? new List<DeviceViewModel>() : selected.OfType<DeviceViewModel>().ToList();
            if (devices.Count == 0)
            {
                return;
            }
            List<int> ids = devices.Select(device => device.DeviceInfo.ID).ToList();
            DeviceInfo.UpdateStatusKind status = devices[0].DeviceInfo.UpdateStatus;
            if (status == DeviceInfo.UpdateStatusKind.NO_TASK || status == DeviceInfo.UpdateStatusKind.FAILED)
            {
                UpdateConfigurationForm form = new UpdateConfigurationForm();
                form.ResetToNow(status == DeviceInfo.UpdateStatusKind.NO_TASK);
                form.ShowDialog();
                if (form.FinalResult == true)
                {
                    // The mode box's index is the schedule mode the server reads.
                    SendMessage(MessageKind.ScheduleUpdate, new TaskOperation_Create { DeviceIDs = ids, Type = (int)form.GetChannel(), When = form.ModeBox.SelectedIndex, DateTime = form.StartTime, Repeat = form.EndTime });
                }
            }
            else if (status == DeviceInfo.UpdateStatusKind.PATCH || status == DeviceInfo.UpdateStatusKind.UPDATE)
            {
                string message = status == DeviceInfo.UpdateStatusKind.PATCH ? HelperMessage.MSG_UPDATE_DEVICE_PATCH : HelperMessage.MSG_UPDATE_DEVICE_UPDATE;
                if (MainApplication.Messages.Confirm(HelperMessage.MSG_UPDATE_DEVICE_CAPTION, message, MessageBoxImage.Question))
                {
                    SendMessage(MessageKind.InstallUpdate, new DeviceIdBatch { DeviceIds = ids });
                }
            }
        }
    }
}
