using App;
using ControlCenter.WebRtc.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ControlCenter.WebRtc
{
    public class WebRtcWebViewController
    {
        private readonly WebView2 webView;
        private TaskCompletionSource<IEnumerable<MediaDevice>> enumerateDevicesTaskCompletionSource;
        private AccountCollection configuration;
        private readonly CallHandlerBase signalling;
        private const string inputMediaDeviceKind = "audioinput";
        private const string outputMediaDeviceKind = "audiooutput";

        public event EventHandler<IceStatusHolder> IceConnectionStatusChanged;
        public event EventHandler<string> WebViewError;

        public WebRtcWebViewController(WebView2 webView, CallHandlerBase signalling)
        {
            this.webView = webView;
            this.signalling = signalling;
            this.webView.CoreWebView2.WebMessageReceived += CoreWebView2_OnWebMessageReceived;
        }

        internal async Task<IEnumerable<MediaDevice>> EnumerateInputDevicesAsync()
        {
            return await EnumerateDevicesAsync("audioinput");
        }

        internal async Task<IEnumerable<MediaDevice>> EnumerateOutputDevicesAsync()
        {
            return await EnumerateDevicesAsync("audiooutput");
        }

        internal async Task<IEnumerable<MediaDevice>> EnumerateDevicesAsync(string deviceKind = "")
        {
            IEnumerable<MediaDevice> devices;
            if (enumerateDevicesTaskCompletionSource != null)
            {
                WebViewError?.Invoke(this, "EnumerateDevices task request is already started.");
                return devices = new MediaDevice[] { };
            }

            enumerateDevicesTaskCompletionSource = new TaskCompletionSource<IEnumerable<MediaDevice>>(TaskCreationOptions.RunContinuationsAsynchronously);
            try
            {
                await RequestEnumerateDevices(deviceKind);
                devices = await enumerateDevicesTaskCompletionSource.Task;
            }
            finally
            {
                enumerateDevicesTaskCompletionSource = null;
            }
            return devices;
        }

        private void CoreWebView2_OnWebMessageReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
        {
            var jMessage = JObject.Parse(e.WebMessageAsJson);
            if (jMessage.TryGetValue("message", out var jMessageType))
            {
                switch ((string)jMessageType)
                {
                    case "SendOffer":
                        SendOffer(jMessage);
                        break;
                    case "SendIceCandidate":
                        SendIceCandidate(jMessage);
                        break;
                    case "EnumerateDevicesResponse":
                        CompleteEnumerateDevicesRequest(jMessage);
                        break;
                    case "IceConnectionStatus":
                        RaiseConnectionStatusEvent(jMessage);
                        break;
                }
            }
        }

        private void SendOffer(JObject jMessage)
        {
            var offer = jMessage.ToObject<RtcOffer>();
            signalling.SendOffer(new TextValue(offer.Sdp), configuration);
        }

        private void SendIceCandidate(JObject jMessage)
        {
            if (jMessage.TryGetValue("candidate", out var jRtcCandidate))
            {
                var rtcCandidate = jRtcCandidate.ToObject<RtcCandidate>();
                signalling.SendCandidate(new TextValuePair(rtcCandidate.Candidate, rtcCandidate.SdpMLineIndex));
            }
        }

        private void CompleteEnumerateDevicesRequest(JObject jMessage)
        {
            try
            {
                var  mediaDevices = jMessage.ToObject<MediaDevices>();
                enumerateDevicesTaskCompletionSource.SetResult(mediaDevices.Devices);
            }
            catch (Exception e)
            {
                enumerateDevicesTaskCompletionSource.SetException(e);
                WebViewError?.Invoke(this, "EnumerateDevices Response Error: " + e.Message);
            }
        }

        private void RaiseConnectionStatusEvent(JObject jMessage)
        {
            var iceConnectionStatus = jMessage.ToObject<RtcIceConnectionStatus>();
            IceConnectionStatusChanged?.Invoke(this, new IceStatusHolder(iceConnectionStatus));
        }

        internal void InitializeAudioConnection(AccountCollection configuration, string inputDeviceId, string outputDeviceId)
        {
            this.configuration = configuration;
            var rtcIceServers = configuration.GetAccounts().Select(e =>
                e.HasDomain() ? new RtcIceServer(new[] { e.GetUserName() }, e.GetDomain(), e.Password) : new RtcIceServer(new[] { e.GetUserName() }, null, null)).ToArray();

            ShellApplication.CurrentMainWindow.Dispatcher.Invoke(() =>
                webView.ExecuteScriptAsync(
                    $"initialize({{remoteIceServers:{JsonConvert.SerializeObject(rtcIceServers)}, inputDeviceId:'{inputDeviceId}', outputDeviceId:'{outputDeviceId}'}});"));
        }

        internal void CloseAudioConnection()
        {
            ShellApplication.CurrentMainWindow.Dispatcher.Invoke(() => DisconnectAsync());
        }

        internal void SetRemoteIceCandidate(TextValuePair candidate)
        {
            ShellApplication.CurrentMainWindow.Dispatcher.Invoke(() =>
                webView.ExecuteScriptAsync($"setRemoteIceCandidate({JsonConvert.SerializeObject(candidate.Text ?? string.Empty)}, {candidate.GetValue()});"));
        }

        internal void SetRemoteAswer(TextValue answer)
        {
            ShellApplication.CurrentMainWindow.Dispatcher.Invoke(() =>
            {
                var lines = JsonConvert.SerializeObject(answer.Text.Split(new[] { @"\r\n" }, StringSplitOptions.None));
                webView.ExecuteScriptAsync($"setRemoteAnswer({lines});");
            });
        }

        private Task RequestEnumerateDevices(string deviceKind)
        {
            return ShellApplication.CurrentMainWindow.Dispatcher.Invoke(() =>
                webView.ExecuteScriptAsync($"enumerateDevices('{deviceKind}');"));
        }

        private Task<string> DisconnectAsync()
        {
            return webView.ExecuteScriptAsync("closeConnection();");
        }
    }
}
