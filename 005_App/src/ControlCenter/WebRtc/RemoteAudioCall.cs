/*
 * Runs one remote audio call. The media side lives in a WebView2 driven by
 * WebRtcWebViewController, and a RemoteAudioAutoToggler acts as the signalling channel. The
 * constructor wires the signalling events and loads the saved device labels. SetWebViewController
 * has to be called before ToggleAudioAsync or StartAsync, because those paths use the controller
 * without a null check. ToggleAudioAsync is the entry point: it either stops and raises
 * AudioCallStopped, or resolves the saved labels to enumerated devices and starts. ICE status and
 * WebView errors flow back into Status, IsEnabled and an error dialog, and bindings are updated
 * through PropertyChanged.
 */
using App;
using ControlCenter.WebRtc.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ControlCenter.WebRtc
{
    internal class RemoteAudioCall : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only from the stop branch of ToggleAudioAsync, not from Stop or Dispose.
        /// </summary>
        public event Action AudioCallStopped;

        /// <summary>
        /// Settings keys under which the chosen device labels, not device ids, are persisted.
        /// </summary>
        private const string InputAudioDeviceKey = "InputAudioDevice";
        private const string OutputAudioDeviceKey = "OutputAudioDevice";

        private readonly CallHandlerBase signalling;
        private readonly ConfigurationProvider configurationProvider;

        private WebRtcWebViewController webRtcWebViewController;

        /// <summary>
        /// Filled by CheckSelectedDevicesAsync and cleared by Stop, so the labels are matched
        /// against the current device list again on every start.
        /// </summary>
        private MediaDevice selectedInputDevice;
        private MediaDevice selectedOutputDevice;

        public RemoteAudioCall(Device device, ConfigurationProvider configurationProvider)
        {
            this.configurationProvider = configurationProvider;
            // The toggler receives this instance, and its events are subscribed right after,
            // before any controller exists.
            signalling = new RemoteAudioAutoToggler(device, this);
            SetSignallingHandlers();
            Status = IceConnectionStatus.New;
            LoadSelectedAudioDevices();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The setter also raises AudioToggleText, because that text is derived from this flag and
        /// bindings would not refresh it otherwise.
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
                OnPropertyChanged(nameof(AudioToggleText));
            }
        }
        private bool isEnabled;

        public string AudioToggleText => IsEnabled ? Strings.Stop : Strings.Start;
        public IceConnectionStatus Status
        {
            get => status;
            set
            {
                status = value;
                OnPropertyChanged(nameof(Status));
            }
        }
        private IceConnectionStatus status;
        /// <summary>
        /// Guards ToggleAudioAsync against overlapping runs; changing it raises no PropertyChanged.
        /// </summary>
        public bool IsToggling
        {
            get => isToggling;
            private set => isToggling = value;
        }
        private bool isToggling;

        public void SetWebViewController(WebView2 webView)
        {
            // Each call replaces the controller that the signalling handlers forward candidates
            // and answers to.
            webRtcWebViewController = new WebRtcWebViewController(webView, signalling);
            webRtcWebViewController.IceConnectionStatusChanged += OnConnectionStateChanged;
            webRtcWebViewController.WebViewError += OnWebViewError;
        }

        private void SetSignallingHandlers()
        {
            // The null-conditional calls drop signalling messages that arrive before
            // SetWebViewController has run.
            signalling.CallStatusChanged += candidate =>
            {
                webRtcWebViewController?.SetRemoteIceCandidate(candidate);
            };

            signalling.MessageReceived += answer =>
            {
                webRtcWebViewController?.SetRemoteAswer(answer);
            };

            // A remote close runs through the toggle, so an enabled call stops, sends a hangup and
            // raises AudioCallStopped; HandleTaskResult logs and shows any exception from that
            // task.
            signalling.ConnectionClosed += () =>
                ToggleAudioAsync().ContinueWith(HandleTaskResult);
        }

        public string SelectedInputDeviceLabel
        {
            get => selectedInputDeviceLabel;
            private set => selectedInputDeviceLabel = value;
        }
        private string selectedInputDeviceLabel;

        public string SelectedOutputDeviceLabel
        {
            get => selectedOutputDeviceLabel;
            private set => selectedOutputDeviceLabel = value;
        }
        private string selectedOutputDeviceLabel;

        public async Task<IReadOnlyList<string>> GetInputDeviceLabelsAsync()
        {
            // Returns an empty list until a controller is attached, rather than throwing.
            if (webRtcWebViewController == null) return new string[0];

            var devices = await webRtcWebViewController.EnumerateInputDevicesAsync();
            return devices.Select(e => e.Label).ToList();
        }

        public async Task<IReadOnlyList<string>> GetOutputDeviceLabelsAsync()
        {
            if (webRtcWebViewController == null) return new string[0];

            var devices = await webRtcWebViewController.EnumerateOutputDevicesAsync();
            return devices.Select(e => e.Label).ToList();
        }

        public void SaveSelectedInputDevice(string selectedInputDevice)
        {
            SelectedInputDeviceLabel = selectedInputDevice;
            SaveSelectedDevice(SelectedInputDeviceLabel, InputAudioDeviceKey);
        }

        public void SaveSelectedOutputDevice(string selectedOutputDevice)
        {
            SelectedOutputDeviceLabel = selectedOutputDevice;
            SaveSelectedDevice(SelectedOutputDeviceLabel, OutputAudioDeviceKey);
        }

        public void SaveSelectedDevice(string selectedDeviceName, string configurationKey)
        {
            // The settings write and save run on the thread pool, and the task is not awaited, so
            // this returns before the value is stored.
            Task.Run(() =>
            {
                AudioDeviceSettings.GetInstance().SetValue(configurationKey, selectedDeviceName);
                AudioDeviceSettings.GetInstance().Save();
            });
        }

        private void LoadSelectedAudioDevices()
        {
            // Restores the labels saved by SaveSelectedDevice so the last choice is used when the
            // next call starts.
            SelectedInputDeviceLabel = AudioDeviceSettings.GetInstance().GetValue(InputAudioDeviceKey, string.Empty);
            SelectedOutputDeviceLabel = AudioDeviceSettings.GetInstance().GetValue(OutputAudioDeviceKey, string.Empty);
        }

        public async Task ToggleAudioAsync()
        {
            // A second toggle while one is running returns at once and is not queued.
            if (IsToggling) return;

            try
            {
                IsToggling = true;

                if (IsEnabled)
                {
                    Stop();
                    AudioCallStopped?.Invoke();
                    IsEnabled = false;
                    return;
                }

                // IsEnabled is set before StartAsync so the toggle already shows Stop, and Status
                // stays Checking until the controller reports an ICE state.
                if (await CheckSelectedDevicesAsync())
                {
                    IsEnabled = true;
                    Status = IceConnectionStatus.Checking;
                    await StartAsync();
                }
            }
            finally
            {
                IsToggling = false;
            }
        }

        public async Task StartAsync()
        {
            AccountCollection configuration = await configurationProvider.GetStunConfigurationAsync();
            // Empty device ids are passed whenever no device was resolved.
            webRtcWebViewController.InitializeAudioConnection(configuration,
                selectedInputDevice?.DeviceId ?? string.Empty,
                selectedOutputDevice?.DeviceId ?? string.Empty);
        }

        /// <summary>
        /// Sends a hangup whether or not a call is active, so Dispose also signals the remote side.
        /// </summary>
        public void Stop()
        {
            signalling.SendHangup();
            webRtcWebViewController?.CloseAudioConnection();
            Status = IceConnectionStatus.Closed;
            selectedInputDevice = null;
            selectedOutputDevice = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task<bool> CheckSelectedDevicesAsync()
        {
            // Labels are compared with ==, which is ordinal and case-sensitive. If two devices
            // share a label, FirstOrDefault takes the first one in enumeration order.
            var devices = await webRtcWebViewController.EnumerateDevicesAsync(string.Empty);
            selectedInputDevice = devices.Where(IsSelectedInputDevice).FirstOrDefault();
            selectedOutputDevice = devices.Where(IsSelectedOutputDevice).FirstOrDefault();
            
            bool areDevicesSelected = selectedInputDevice != null && selectedOutputDevice != null;
            // The dialog is marshalled to the main window's dispatcher, and Invoke waits until
            // that delegate returns, because this may run off the UI thread.
            if (!areDevicesSelected)
                ShellApplication.CurrentMainWindow.Dispatcher.Invoke(() =>
                    MessageBoxes.ShowChoice(Strings.AudioDeviceErrorMessage, Strings.AudioCallFailTitle,
                        IconKind.Warning, false, Strings.ConnectDeviceConfigurationWindowTitle));

            return areDevicesSelected;
        }
        private bool IsSelectedInputDevice(MediaDevice x)
        {
            return x.Label == SelectedInputDeviceLabel;
        }

        private bool IsSelectedOutputDevice(MediaDevice x)
        {
            return x.Label == SelectedOutputDeviceLabel;
        }

        private void OnConnectionStateChanged(object sender, IceStatusHolder e)
        {
            Status = e.GetStatus().ConnectionStatus;
            // Only Failed clears IsEnabled so the toggle reads Start again; every other state only
            // updates Status.
            if (Status == IceConnectionStatus.Failed)
            {
                IsEnabled = false;
                HandleError(Strings.AudioCallFail);
            }
        }

        private void OnWebViewError(object sender, string e)
        {
            HandleError(e);
        }

        private static void HandleTaskResult(Task t)
        {
            if (t.Exception != null)
            {
                // For example, an AggregateException gives its own message, then an empty line,
                // then each inner exception message on its own line joined with "\n".
                var fullMessage = t.Exception.Message +
                    Environment.NewLine +
                    Environment.NewLine +
                    string.Join("\n", t.Exception.InnerExceptions.Select(e => e.Message));

                HandleError(fullMessage);
            }
        }

        /// <summary>
        /// Logs first and then shows the message through the dispatcher, so it is callable from
        /// controller events and task continuations on any thread.
        /// </summary>
        private static void HandleError(string errorMessage)
        {
            Logger.LogError(errorMessage);
            ShellApplication.CurrentMainWindow.Dispatcher.Invoke(() =>
                MessageBoxes.ShowChoice(errorMessage, Strings.RealWebex, IconKind.Error, false,
                    Strings.ConnectDeviceConfigurationWindowTitle));
        }
    }
}
