/*
 * Handles the results of server sign-in and authentication, device status reports, server settings
 * error flags and the session's UI commands. Outcomes from the server connection become either
 * LastServerError text or an error dialog. Most UI work is handed to AppHost2.dht(): BeginInvoke
 * queues it without waiting, and Invoke is used where the caller needs the work finished first.
 * HandleSignInResult and HandleAuthResult share CompleteSignIn as their success path. That path
 * stores the account, queues a device refresh and sets SignedIn and AccessServerValidated. The
 * nested DeviceFilter keeps a selector and its owner so it can find one device in the directory
 * tree and update its license data.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using App.Management;

namespace App.Views
{
    internal sealed partial class FirewallViewModel : INotifyPropertyChanged, IStateNotifier, IDeviceCollection
    {
        #region Public methods

        /// <summary>
        /// Records the message only while there is no connection and none is in progress, so an
        /// error from a live or starting connection does not overwrite LastServerError.
        /// </summary>
        public void SetServerError(string message)
        {
            if (!ServerProtocol.IsConnected && ServerProtocol.ConnectionStatus != cu.Connecting)
            {
                LastServerError = message;
            }
        }

        /// <summary>
        /// BeginInvoke queues DisconnectServer and returns at once, so the caller does not wait for
        /// the disconnect work.
        /// </summary>
        public void QueueDisconnect()
        {
            AppHost2.dht().BeginInvoke(new Action(this.DisconnectServer));
        }

        public void QueueDisconnectedNotice()
        {
            AppHost2.dht().BeginInvoke(new Action(this.NotifyDisconnected));
        }

        public void HandleSignInResult(fv result, int accountID)
        {
            if (accessServerClient.IsLastConnectionInteractive)
            {
                laj();
            }

            // Invoke runs lao to completion before any result case below is handled.
            AppHost2.dht().Invoke(new Action(() => { lao(); }));

            switch (result)
            {
                // Both success variants finish sign-in with the accountID passed in, not the
                // stored AccountID.
                case fv.Success:
                case fv.ProxySuccess:
                    CompleteSignIn(accountID);
                    break;
                case fv.ProxyTimeout:
                    // Most failures only set LastServerError, while ConnectionRefused and
                    // DeviceNotConnected open an error dialog through ShowError.
                    LastServerError = StringTable.ckx(-1248963929);
                    break;
                case fv.ConnectionRefused:
                    ShowError(StringTable.ckx(-1248964188));
                    break;
                case fv.WrongVersion:
                    LastServerError = StringTable.ckx(-1248963957);
                    break;
                case fv.InvalidAccount:
                    LastServerError = StringTable.ckx(-1248964306);
                    break;
                case fv.InvalidPassword:
                    LastServerError = StringTable.ckx(-1248964333);
                    break;
                case fv.InvalidDevice:
                    LastServerError = StringTable.ckx(-1248964355);
                    break;
                case fv.DeviceNotConnected:
                    ShowError(ErrorText.efa() + StringTable.ckx(-1248964377));
                    break;
                case fv.AccountRequired:
                    // AccountID is stored before the dialog is queued because HandleAuthResult's
                    // Success case completes sign-in with the stored AccountID rather than a
                    // parameter.
                    AccountID = accountID;
                    QueueAccountDialog();
                    break;
                case fv.InvalidGatherInfo:
                    LastServerError = StringTable.ckx(-1248964434);
                    break;
                case fv.ClientNotSet:
                    lba();
                    LastServerError = StringTable.ckx(-1248964468);
                    AppHost2.dht().Invoke(new Action(() =>
                    {
                        AppHost.lru.mul(NotificationService.avk.None);
                    }));
                    break;
                default:
                    // Any result not listed above gets one generic error text.
                    LastServerError = StringTable.ckx(-1248964080);
                    break;
            }
        }

        public void CompleteSignIn(int accountID)
        {
            // AccountID is assigned before RefreshDevices is queued, so the queued refresh sees
            // the new account when it runs.
            this.AccountID = accountID;
            AppHost2.dht().BeginInvoke(new Action(RefreshDevices));
            kyp();
            SignedIn = true;
            AccessServerValidated = true;
        }

        private void QueueAccountDialog()
        {
            AppHost2.dht().BeginInvoke(new Action(this.ShowAccountDialog));
        }

        private void DisplayPendingNotice(string title, string message)
        {
            // title, message and this are copied into the state object so that lha can use them
            // later when the queued call runs.
            asw state = new asw();
            state.lgz = this;
            state.lgx = title;
            state.lgy = message;
            AppHost2.dht().BeginInvoke(new Action(state.lha));
        }

        public void HandleAuthResult(alc result)
        {
            // Cancelled and any unlisted result fall through with no change, so a cancelled
            // authentication leaves the current state as it is.
            switch (result)
            {
                case alc.Success:
                    CompleteSignIn(AccountID);
                    break;
                case alc.ConnectionRefused:
                    ShowError(StringTable.ckx(-1248964188));
                    break;
                case alc.DeviceNotConnected:
                    ShowError(ErrorText.efa() + StringTable.ckx(-1248964377));
                    break;
                case alc.InvalidAccount:
                    // This uses a different message key from the InvalidAccount case in
                    // HandleSignInResult.
                    LastServerError = StringTable.ckx(-1248964169);
                    break;
                case alc.Failed:
                    LastServerError = StringTable.ckx(-1248964490);
                    break;
                case alc.Cancelled:
                default:
                    break;
            }
        }

        public void OnConnectionEvent(e connectionEvent)
        {
        }

        public void ReportDeviceStatus(aq status)
        {
            // The kinds are tested one after another and each branch returns, so a status produces
            // at most one message, and a kind matched by no branch produces none.
            if (status.bdd == wz.Message)
            {
                AppHost.lru.mua(StringTable.ckx(-1248964518) + status.bdf);
                return;
            }

            if (status.bdd == wz.Detail)
            {
                // A Detail status places bdf, bdq and bdr between fixed text pieces in a single
                // message.
                AppHost.lru.mua(string.Concat(new string[]
                {
                    StringTable.ckx(-1248964543),
                    status.bdf,
                    StringTable.ckx(-1248964561),
                    status.bdq,
                    StringTable.ckx(-1248962567),
                    status.bdr,
                    StringTable.ckx(-1248962569)
                }));
                return;
            }

            if (status.bdd == wz.Error)
            {
                // Errors use the Hand icon, and the warning kinds below use Exclamation.
                AppHost.lru.mua(StringTable.ckx(-1248962578) + status.bdf + StringTable.ckx(-1248962598), MessageBoxImage.Hand);
                return;
            }

            if (status.bdd == wz.Notice)
            {
                AppHost.lru.mua(StringTable.ckx(-1248962695) + status.bdf + StringTable.ckx(-1248962720));
                return;
            }

            if (status.bdd == wz.LicenseWarning)
            {
                AppHost.lru.mua(StringTable.ckx(-1248962730), MessageBoxImage.Exclamation);
                return;
            }

            if (status.bdd == wz.VersionWarning)
            {
                AppHost.lru.mua(StringTable.ckx(-1248962911), MessageBoxImage.Exclamation);
                return;
            }

            if (status.bdd == wz.StorageWarning)
            {
                AppHost.lru.mua(StringTable.ckx(-1248963019), MessageBoxImage.Exclamation);
                return;
            }

            if (status.bdd == wz.UpdateRequired)
            {
                // The two final cases append the ProductWeb resource to the message.
                AppHost.lru.mua(StringTable.ckx(-1248963043) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Exclamation);
                return;
            }

            if (status.bdd == wz.LicenseExpired)
            {
                AppHost.lru.mua(StringTable.ckx(-1248963236) + LocalizationResources.AppResources.ProductWeb, MessageBoxImage.Exclamation);
            }
        }

        public SendRequest ResolveDeviceModel(aq status)
        {
            atd state = new atd();
            state.lhw = this;
            // lhv starts as null, so the method returns null unless lhx sets it.
            state.lhu = status;
            state.lhv = null;
            // Invoke is used instead of BeginInvoke because lhv is read right after the call.
            AppHost2.dht().Invoke(new Action(state.lhx));
            return state.lhv;
        }

        public void ApplyLicense(SendRequest device)
        {
            ato state = new ato();
            state.ljc = device;
            AppHost2.dht().BeginInvoke(new Action(state.ljd));
        }

        public void ShowDeviceMessage(SendRequest device)
        {
            asr state = new asr();
            state.lgj = device;
            // The device name goes into the formatted text and a fixed suffix is appended; the
            // same text is logged before it is shown.
            state.lgi = string.Format(string.Format(StringTable.ckx(-1248963437), state.lgj.DeviceName) + StringTable.ckx(-1248963474));
            AppLog.dfa(state.lgi);
            AppHost2.dht().Invoke(new Action(state.lgk));
        }

        public void OnStatusEvent(age statusEvent)
        {
        }

        public void OnAlertEvent(aae alertEvent)
        {
        }

        public void HandleCxNotice(cx notice)
        {
        }

        public void OnSessionEvent(nx sessionEvent)
        {
        }

        public void OnDataEvent(dp dataEvent)
        {
        }

        public void QueueRemoteUpdate(ServerStatusResponse response)
        {
            // The response is captured in the state object, and lip reads it when the queued call
            // runs; the two queue methods below follow the same pattern.
            atj state = new atj();
            state.lio = this;
            state.lin = response;
            AppHost2.dht().BeginInvoke(new Action(state.lip));
        }

        private void QueueStateUpdate(ServiceRegistry registry)
        {
            ase state = new ase();
            state.leq = registry;
            AppHost2.dht().BeginInvoke(new Action(state.ler));
        }

        private void QueueDeviceUpdate(ServerLogResponse response)
        {
            arv state = new arv();
            state.ldm = response;
            AppHost2.dht().BeginInvoke(new Action(state.ldn));
        }

        private void ShowErrorFlags(ServerSettingsResponse response)
        {
            // An exact None value gets an information box and an exact Failed value gets an error
            // box; a set Fatal bit wins over every other bit.
            if (response.iwf == ahu.None)
            {
                AppHost.lru.mua(StringTable.ckx(-1248963525), MessageBoxImage.Asterisk);
                return;
            }

            if (response.iwf == ahu.Failed)
            {
                AppHost.lru.mua(StringTable.ckx(-1248963566), MessageBoxImage.Hand);
                return;
            }

            if ((response.iwf & ahu.Fatal) == ahu.Fatal)
            {
                AppHost.lru.mua(StringTable.ckx(-1248961555), MessageBoxImage.Hand);
                return;
            }

            // Each set bit adds its own text. For example, iwf = Address | Credentials gives the
            // address text followed by the credentials text, shown with Exclamation.
            string message = string.Empty;
            if ((response.iwf & ahu.Address) == ahu.Address)
            {
                message += StringTable.ckx(-1248961646);
            }
            if ((response.iwf & ahu.Port) == ahu.Port)
            {
                message += StringTable.ckx(-1248961759);
            }
            if ((response.iwf & ahu.Certificate) == ahu.Certificate)
            {
                message += StringTable.ckx(-1248961808);
            }
            if ((response.iwf & ahu.Credentials) == ahu.Credentials)
            {
                message += StringTable.ckx(-1248961846);
            }
            AppHost.lru.mua(message, MessageBoxImage.Exclamation);
        }

        #endregion

        #region UI Command handlers

        private void LoadServerAddresses()
        {
            // Each address comes from settings, and the ConnectServer1 or ConnectServer2 resource
            // is the default when no value is stored.
            this.accessServerClient.ServerAddress = SettingsStore.hxl().hxv(StringTable.ckx(-1248942226), LocalizationResources.AppResources.ConnectServer1);
            this.accessServerClient.ServerAddress2 = SettingsStore.hxl().hxv(StringTable.ckx(-1248942254), LocalizationResources.AppResources.ConnectServer2);
        }

        private void ShowError(string message)
        {
            aui state = new aui();
            state.llk = message;
            AppHost2.dht().BeginInvoke(new Action(state.lll));
        }

        public void OnServerEvent(ResultCode code, object param)
        {
            // The addresses are reloaded before jeg handles the event, so it works with the
            // current settings values.
            LoadServerAddresses();
            accessServerClient.jeg(code, param);
        }

        public void OnRefreshClick(object sender, RoutedEventArgs args)
        {
            // WaitForValidation can block on accessValidatedEvent, so it runs on a task instead of
            // the calling thread.
            Task.Factory.StartNew(new Action(this.WaitForValidation));
        }

        private void OnResetClick(object parameter)
        {
            ImportFromFileDialog();
        }

        private void ResetSession()
        {
            lam();
            laj();
            // The SignedOut notice is sent only after lam and laj have run.
            UiDispatcher.Invoke(agc.SignedOut, null);
        }

        private void ClearDevices()
        {
            // The selected item is deselected before the directory is cleared. That step happens
            // only when the directory has entries.
            if (this.DirectoryViewModel.Count > 0)
            {
                ant selectedItem = AppHost.lru.mrk.jku.SelectedItem as ant;
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = false;
                }

                AppHost.lru.mrk.jlh();
                AppHost.lru.mrv.kgp();
                DirectoryViewModel.Clear();
            }
            AppHost.lru.mrk.jle();
            AppHost.lru.mrk.GeoViewModel.kkg();

            // A new collection and view replace the old ones. The first sort is descending, and
            // the second, ascending sort orders items that tie on the first.
            this.DeviceViewModel = new DeviceCollection<OrganizationItem>();
            DeviceCollectionView = new System.Windows.Data.ListCollectionView(DeviceViewModel);
            DeviceCollectionView.SortDescriptions.Add(new SortDescription(StringTable.ckx(-1248961907), ListSortDirection.Descending));
            DeviceCollectionView.SortDescriptions.Add(new SortDescription(StringTable.ckx(-1248942402), ListSortDirection.Ascending));

            AppHost.lru.mtn(false);
            AppHost.lru.mrw.mbt().gvt();
            if (AppHost.Manager.ConnectionList.Count > 0)
            {
                AppHost.Manager.ConnectionList.Clear();
            }
            AppHost.lru.mro.mie.Text = String.Empty;
            AppHost.lru.mro.mif.Text = String.Empty;
            AppHost.lru.mro.mig.SelectedDate = DateTime.Today;
            AppHost.lru.mro.mih.SelectedDate = DateTime.Today;

            dje_qYTLJLFKZFBQLMYF8V685RRNLC6XQQMW373Q4E269LEE99K72K5YA2SHFPDH298B484ADE963B5CRV_ejd.Instance.mzi();
            AppHost.lru.mrz.mnx().hhc();
            AppHost.lru.msa.mzq().hhc();
            AppHost.lru.msb.mnr();
            // The connection state is reset to Idle through the backing field.
            connectionStateBacking = DataState.Idle;
        }

        private void RestoreSortOrder()
        {
            try
            {
                // The setting holds name;direction pairs, where the direction is ListSortDirection
                // as an integer (0 for Ascending, 1 for Descending). An empty setting splits into
                // one empty element, which still clears the sort.
                String sortCondition = SettingsStore.hxl().hxv(StringTable.ckx(-1248957887), string.Empty);
                String[] conditions = sortCondition.Split(';');
                if (conditions.Length > 0)
                {
                    DeviceCollectionView.SortDescriptions.Clear();
                }
                // For "Name;0;Status;1;" the split has 5 elements and the bound is 3. i=0 adds
                // Name Ascending, i=2 adds Status Descending, and i=4 stops the loop.
                for (int i = 0; i < conditions.Length - 2; )
                {
                    String columnName = conditions[i];
                    ListSortDirection sortDirection = (ListSortDirection)Convert.ToInt32(conditions[i + 1]);
                    SortDescription sort = new SortDescription(columnName, sortDirection);
                    AppHost.Manager.DeviceCollectionView.SortDescriptions.Add(sort);
                    i += 2;
                }
            }
            catch
            {
            }
        }

        private void RefreshAccount(object parameter)
        {
            PromptForUpdate();
        }

        private void StartUpdateCheck(object parameter)
        {
            ApplyReleaseBranch(true);
        }

        private void OnConnectCommand(object parameter)
        {
            // When the status is not Connecting, SigningIn or Connected, the command calls
            // laz(true). Otherwise it calls lba, so the same command acts differently depending on
            // the connection state.
            if (ServerProtocol.ConnectionStatus != cu.Connecting &&
                ServerProtocol.ConnectionStatus != cu.SigningIn &&
                ServerProtocol.ConnectionStatus != cu.Connected)
            {
                laz(true);
                return;
            }
            lba();
        }

        private void OnSignOutCommand()
        {
            lao();
        }

        private void OnDeviceCommand()
        {
            lan();
        }

        #endregion

        #region On* methods required for UI update

        private void DisconnectServer()
        {
            // lam always runs first. A non-interactive disconnection then leads to kyd(true), and
            // an interactive one leads to kyc.
            lam();
            if (!ServerProtocol.IsLastDisconnectionInteractive)
            {
                kyd(true);
                return;
            }
            kyc();
        }

        private void NotifyDisconnected()
        {
            UiDispatcher.Invoke(agc.Disconnected, null);
        }

        private void RefreshDevices()
        {
            lan();
        }

        private void ShowAccountDialog()
        {
            TextInputDialog dialog = new TextInputDialog();
            // The dialog is modal, and a null FinalResult counts as not confirmed.
            dialog.ShowDialog();
            if (dialog.FinalResult.GetValueOrDefault(false))
            {
                afu request = default(afu);
                request.hjc = dialog.InputTextBox.Text;
                // A confirmed dialog sends the typed text as a SetAccountName request through lbd;
                // otherwise lba runs instead.
                lbd(ResultCode.SetAccountName, request);
                return;
            }
            lba();
        }

        private void WaitForValidation()
        {
            // If validation has not happened yet, the wait blocks until accessValidatedEvent is
            // signalled.
            if (!AccessServerValidated)
            {
                accessValidatedEvent.WaitOne();
            }

            if (CheckUpdateAtStartup)
            {
                // Passes false here, while StartUpdateCheck passes true to the same method.
                ApplyReleaseBranch(false);
            }
        }

        #endregion

        /// <summary>
        /// Holds a device selector and its owning view model. The two matcher delegates are created
        /// on first use and cached in their fields, so later calls reuse them.
        /// </summary>
        private sealed class DeviceFilter
        {
            public all deviceSelector;
            public FirewallViewModel owner;
            public Predicate<OrganizationItem> deviceMatcher;
            public Func<sl, bool> licenseMatcher;

            internal void ApplyLicenseFilter()
            {
                // An empty directory returns at once, because the search starts at the first root
                // item.
                if (owner.DirectoryViewModel.Count == 0)
                {
                    return;
                }

                TreeItem root = owner.DirectoryViewModel[0];
                // bzo searches from the root for an item whose device GUID matches
                // deviceSelector.inn, and nothing happens if none matches.
                OrganizationItem device = root.bzo<OrganizationItem>(deviceMatcher ?? (deviceMatcher = MatchesDeviceGuid));
                if (device == null)
                {
                    return;
                }

                SendRequest model = owner.accessServerClient.jfi(deviceSelector.inn);
                if (model != null && model.LicenseType != default(dje_q8DWFAFXHU2DGQLLX9JBF8R8YQBXGMNGUFNCA6YUHY7SGY296ZSHJ4ZDFFEGGQ5LLSMX5E5XN7XBAV_ejd))
                {
                    // When the model has a non-default license type and anj.iws accepts the type
                    // of the license whose serial number equals deviceSelector.inp, the model's
                    // type is reset to Undefined.
                    if (anj.iws(device.DeviceInfo.Licenses.FirstOrDefault(licenseMatcher ?? (licenseMatcher = MatchesSerialNumber)).Type))
                    {
                        model.LicenseType = dje_q8DWFAFXHU2DGQLLX9JBF8R8YQBXGMNGUFNCA6YUHY7SGY296ZSHJ4ZDFFEGGQ5LLSMX5E5XN7XBAV_ejd.Undefined;
                    }
                }

                // dvu is given the selector's serial number, and then a notice is shown.
                device.DeviceInfo.dvu(deviceSelector.inp);
                AppHost.lru.mua(StringTable.ckx(-1248956930));
            }

            internal bool MatchesDeviceGuid(OrganizationItem device)
            {
                // Matching uses GuidComparer.gjz on the device GUID and deviceSelector.inn, not
                // the == operator.
                return GuidComparer.gjz(device.DeviceInfo.GUID, deviceSelector.inn);
            }

            internal bool MatchesSerialNumber(sl license)
            {
                return license.SerialNumber == deviceSelector.inp;
            }
        }

        private sealed partial class DeviceLicenseHolder
        {
            public alf licenseInfo;
            public FirewallViewModel owner;
        }
    }
}
