using App.Views;

internal static class UsbInfoMapper
{
	public static PortDeviceInfo BuildDeviceInfo(Package package)
	{
		Section section = package.Header;
		UsbPortInfo usbPortInfo = ToUsbPortInfo(section.Header);
		MountState status = MountState.NotAvailable;
		PortConnectionStatus connectionStatus = package.Body;
		// Connected maps to Unmounted just like Disconnected; any status not named here stays
		// NotAvailable.
		if (connectionStatus == PortConnectionStatus.Disconnected || connectionStatus == PortConnectionStatus.Connected)
		{
			status = MountState.Unmounted;
		}
		else if (connectionStatus == PortConnectionStatus.Unavailable)
		{
			status = MountState.NotAvailable;
		}
		// The device class is carried in the section's Count field as a raw integer;
		// ToDeviceRecord writes it back the same way, so the two must stay in step.
		return new PortDeviceInfo(usbPortInfo, section.Title, status, (UsbDeviceClass)section.Count);
	}

	private static UsbPortInfo ToUsbPortInfo(SectionHeader header)
	{
		return new UsbPortInfo(header.hjv, header.hjw);
	}

	public static Section ToDeviceRecord(PortDeviceInfo deviceInfo)
	{
		Section result = default(Section);
		result.Header = ToSectionHeader(deviceInfo.USBPortInfo);
		result.Title = deviceInfo.Name;
		result.Count = (int)deviceInfo.Type;
		return result;
	}

	private static SectionHeader ToSectionHeader(UsbPortInfo usbPortInfo)
	{
		return new SectionHeader
		{
			hjv = usbPortInfo.jta(),
			hjw = usbPortInfo.jtb()
		};
	}
}
