/*
 * A user control that shows one device's status: the machine host name, the local IP, the device's
 * unreachable-IP list, a colour-coded round-trip value and a set of VPN indicators. Assigning
 * Device stores the device, subscribes to change events on the device and on its vpnInitiator, and
 * then forces a first refresh. The event handlers do no drawing themselves. They queue
 * RefreshVpnMode, UpdateNonReachableIpList or RefreshRoundTripColor on the control's dispatcher,
 * and those methods read the stored device and set text, brushes and visibility.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace App.Views
{
	internal sealed partial class DeviceStatusView : UserControl
	{
		private DeviceInfo2 _device;

		public DeviceStatusView(DeviceInfo2 device)
		{
			this.InitializeComponent();
			// The host-name lookup is queued on the dispatcher, so it runs after the constructor
			// returns rather than inside it.
			base.Dispatcher.BeginInvoke(new Action(delegate
			{
				string hostName = Dns.GetHostName();
				this.HostNameText.Text = hostName;
			}), new object[0]);
			// Device is assigned before DataContext is set, so events are wired and fields are
			// filled before bindings see the view model built from the same device.
			this.Device = device;
			base.DataContext = new UserTapIpViewModel(device);
		}

		/// <summary>
		/// The Device getter reads the backing field, not this dependency property, so only values
		/// assigned through the Device setter get event wiring.
		/// </summary>
		public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register(StringTable.GetString(739809049), typeof(DeviceInfo2), typeof(DeviceStatusView));

		public DeviceInfo2 Device
		{
			get
			{
				return this._device;
			}
			set
			{
				this._device = value;
				base.SetValue(DeviceStatusView.DeviceProperty, value);
				// The value must be non-null and must have a non-null vpnInitiator, or these
				// subscriptions throw.
				value.PropertyChanged += this.OnDevicePropertyChanged;
				value.vpnInitiator.PropertyChanged += this.OnVpnInitiatorPropertyChanged;
				base.Dispatcher.BeginInvoke(new Action(delegate
				{
					// The local IP comes from the shared manager and has one substring replaced
					// before it is shown.
					this.LocalIpText.Text = ShellApplication.Manager.LocalIP.Replace(StringTable.GetString(739810722), StringTable.GetString(739805216));
				}), new object[0]);
				// The VPN section is only ever collapsed here and is never made visible again by
				// this setter.
				if (!this._device.SupportsVPN)
				{
					this.VpnSection.Visibility = Visibility.Collapsed;
				}
				this.ApplyVpnMode();
				// A null sender with one of the watched property names makes the handler fill the
				// unreachable list and the round-trip colour right away, without waiting for a
				// real change.
				this.OnDevicePropertyChanged(null, new PropertyChangedEventArgs(StringTable.GetString(739835729)));
			}
		}

		private void OnVpnInitiatorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only this one property of the initiator triggers a VPN refresh, and the refresh is
			// queued on the dispatcher so the visibility changes run on the control's thread.
			if (e.PropertyName == StringTable.GetString(739835719))
			{
				this.RoundTripText.Dispatcher.BeginInvoke(new Action(this.RefreshVpnMode), new object[0]);
			}
		}

		private void ApplyVpnMode()
		{
			// When connected, canvases 1 and 3 are shown. In client mode canvas 2, the primary
			// text, the connecting bar and rectangles 3 and 4 are also shown; in any other mode
			// the standby bar and rectangles 1 and 2 are shown instead. When not connected, every
			// indicator is collapsed.
			bool flag = this._device.vpnMode == VpnMode.Client;
			if (this._device.vpnInitiator.vpnStatus == VpnClientBase.VpnState.Connected)
			{
				this.StatusCanvas3.Visibility = Visibility.Visible;
				this.StatusCanvas1.Visibility = Visibility.Visible;
				this.StatusCanvas2.Visibility = (flag ? Visibility.Visible : Visibility.Collapsed);
				this.StatusPrimaryText.Visibility = (flag ? Visibility.Visible : Visibility.Collapsed);
				this.ConnectingProgressBar.Visibility = (flag ? Visibility.Visible : Visibility.Collapsed);
				this.StandbyProgressBar.Visibility = (flag ? Visibility.Collapsed : Visibility.Visible);
				this.StatusRectangle1.Visibility = (flag ? Visibility.Collapsed : Visibility.Visible);
				this.StatusRectangle3.Visibility = (flag ? Visibility.Visible : Visibility.Collapsed);
				this.StatusRectangle2.Visibility = (flag ? Visibility.Collapsed : Visibility.Visible);
				this.StatusRectangle4.Visibility = (flag ? Visibility.Visible : Visibility.Collapsed);
				return;
			}
			this.StatusCanvas3.Visibility = Visibility.Collapsed;
			this.StatusCanvas1.Visibility = Visibility.Collapsed;
			this.StatusCanvas2.Visibility = Visibility.Collapsed;
			this.StandbyProgressBar.Visibility = Visibility.Collapsed;
			this.ConnectingProgressBar.Visibility = Visibility.Collapsed;
			this.StatusPrimaryText.Visibility = Visibility.Collapsed;
			this.StatusRectangle1.Visibility = Visibility.Collapsed;
			this.StatusRectangle3.Visibility = Visibility.Collapsed;
			this.StatusRectangle2.Visibility = Visibility.Collapsed;
			this.StatusRectangle4.Visibility = Visibility.Collapsed;
		}

		private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			// Four property names refresh both the unreachable list and the colour, while the
			// fifth refreshes only the colour.
			if (propertyName == StringTable.GetString(739835767) || propertyName == StringTable.GetString(739835751) || propertyName == StringTable.GetString(739835729) || propertyName == StringTable.GetString(739835674))
			{
				this.HostNameText.Dispatcher.BeginInvoke(new Action(this.UpdateNonReachableIpList), new object[0]);
				this.RoundTripText.Dispatcher.BeginInvoke(new Action(this.RefreshRoundTripColor), new object[0]);
				return;
			}
			if (propertyName == StringTable.GetString(739835663))
			{
				this.RoundTripText.Dispatcher.BeginInvoke(new Action(this.RefreshRoundTripColor), new object[0]);
			}
		}

		private void UpdateRoundTripColor()
		{
			// A disconnected device is always shown in the bad brush, whatever its round-trip
			// time.
			if (this._device.IsDeviceDisconnected)
			{
				this.RoundTripText.Foreground = NetworkQuality.BadBrush;
				return;
			}
			Brush foreground;
			// The thresholds are inclusive. For example, 160 is good, 200 and 320 are warning, and
			// 321 is bad.
			if (this._device.RoundTripTime <= 160L)
			{
				foreground = NetworkQuality.GoodBrush;
			}
			else if (this._device.RoundTripTime <= 320L)
			{
				foreground = NetworkQuality.WarningBrush;
			}
			else
			{
				foreground = NetworkQuality.BadBrush;
			}
			this.RoundTripText.Foreground = foreground;
		}

		private void RefreshVpnMode()
		{
			this.ApplyVpnMode();
		}

		private void UpdateNonReachableIpList()
		{
			// A null or empty display string clears the text, and any other value has one
			// substring replaced before it is shown.
			if (!string.IsNullOrEmpty(this.Device.DeviceInfo.NonReachableIPDisplay))
			{
				this.NonReachableIpText.Text = this.Device.DeviceInfo.NonReachableIPDisplay.Replace(StringTable.GetString(739835596), StringTable.GetString(739805216));
				return;
			}
			this.NonReachableIpText.Text = string.Empty;
		}

		private void RefreshRoundTripColor()
		{
			this.UpdateRoundTripColor();
		}
	}
}
