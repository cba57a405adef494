/*
 * Handles the user's request to change the update state of the selected devices, and passes
 * connection-state changes to the UI thread. The first selected device's status picks the dialog
 * or question to show. After the user confirms, one request carrying the IDs of all selected
 * devices goes out through SendCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace App.Devices
{
  internal sealed partial class UpdateCoordinator : INotifyPropertyChanged, IVersionAware, IUpdateHost
  {
    #region Private methods

    private void UpdateSelectedDevices()
    {
      // With an empty selection the method returns without showing anything or sending a command.
      var selected = selectedItems.Cast<DeviceItem>().ToList();
      if (selected.Count == 0)
        return;

      // Only the first device's status chooses the branch below. Every other selected device is
      // added to the request by ID, whatever its own status.
      var firstUpdate = selected.First().DeviceInfo;

      //  Проверяем, что статус обновления клиента или Ожидает обновления или Срок истёк.

      if (firstUpdate.UpdateStatus == UpdateStatus.Enqueued || firstUpdate.UpdateStatus == UpdateStatus.None)
      {
        // True only for Enqueued. It is handed to the dialog through SetEnqueued before the dialog
        // is shown.
        var enqueue = firstUpdate.UpdateStatus == UpdateStatus.Enqueued;
        //  Обновление уже еще ожидается. Тогда пересмотрим параметры обновления.
        //  Клиент обновления еал не был надписан на обновление. Либо была ошибка, либо пользователь
        //  только что отказался от обновления. Тогда спросим согласие.

        var versionRequest = new ReleaseBranchDialog();

        versionRequest.SetEnqueued(enqueue);
        versionRequest.ShowDialog();

        // A null FinalResult counts as declined, so closing the dialog without a result sends
        // nothing.
        if (versionRequest.FinalResult.GetValueOrDefault(false))
        {
          var request = new DeviceSelectionRequest
          {
            ClientIDList = new List<int>(),
            DelayMinutes = (int)versionRequest.GetDelayMinutes(),
            BranchIndex = versionRequest.BranchSelector.SelectedIndex,
            HasUpdateFails = versionRequest.HasUpdateFails,
            IsUpdateRecomended = versionRequest.IsUpdateRecomended
          };

          foreach (var pair in selected)
            request.ClientIDList.Add(pair.DeviceInfo.ID);

          SendCommand(MessageCode.SendUpdateRequest, request);
        }
      }
      else if (firstUpdate.UpdateStatus == UpdateStatus.Cancelled)
      {
        //  Обновление было отменено из-за ошибки. Дополнительно уточним будет повторять или нет.
        if (MessageService.Current.Ask(ResourceStrings.GetString("Title_Warning"), ResourceStrings.GetString("Message_RepeatUpdate"), MessageBoxImage.Question))
        {
          var request = new DeviceUpdateRequest { ClientIDList = new List<int>() };

          foreach (var pair in selected)
            request.ClientIDList.Add(pair.DeviceInfo.ID);

          // The Cancelled and Updated branches send the same CancelUpdateRequest with the same ID
          // list. Only the question asked first differs. Any other status does nothing.
          SendCommand(MessageCode.CancelUpdateRequest, request);
        }
      }
      else if (firstUpdate.UpdateStatus == UpdateStatus.Updated)
      {
        if (MessageService.Current.Ask(ResourceStrings.GetString("Title_Warning"), ResourceStrings.GetString("Message_UpdateResetStatus"), MessageBoxImage.Question))
        {
          var request = new DeviceUpdateRequest { ClientIDList = new List<int>() };

          foreach (var pair in selected)
            request.ClientIDList.Add(pair.DeviceInfo.ID);

          SendCommand(MessageCode.CancelUpdateRequest, request);
        }
      }
    }

    private void ModifyReleaseBranch(bool hasValue)
    {
      VersionController.WorkModes(ReleaseBranchUpdate, hasValue);
    }

    #endregion

    public void OnConnectionStateChanged(ConnectionState state)
    {
      var handler = new ConnectionStateHandler();
      handler.owner = this;
      handler.state = state;

      // Disconnected states and changes that arrive after closing are dropped. Otherwise the
      // protocol connection is refreshed right away, and the handler runs later on the UI
      // dispatcher through BeginInvoke.
      if (handler.state != ConnectionState.Disconnected && !isClosed)
      {
        ServerProtocol.UpdateConnection(protocolClient.IsLastConnectionInteractive);
        AppHost.GetDispatcher().BeginInvoke(new Action(handler.OnStateChanged));
      }
    }
  }
}
