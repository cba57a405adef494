/*
 * Converts stored port records to UsbPortItem models and back, copying the name, the two
 * port-detail values and the numeric device kind; ToDeviceRecord drops the mount state.
 */
using App;

internal static class DeviceInfoMapper2
{
	public static UsbPortItem ToDeviceModel(PortDescriptor descriptor)
	{
		PortIdentity identity = descriptor.icf;
		PortDetails usbPortInfo = ToPortDetails(identity.bdg);
		// zk.Free and zk.Available both map to Unmounted; every other value becomes NotAvailable.
		return new UsbPortItem(usbPortInfo, identity.bdh, (descriptor.icg == zk.Free || descriptor.icg == zk.Available) ? MountState.Unmounted : MountState.NotAvailable, (DeviceKind)identity.bdi);
	}

	private static PortDetails ToPortDetails(ca info)
	{
		return new PortDetails(info.biv, info.biw);
	}

	public static PortIdentity ToDeviceRecord(UsbPortItem item)
	{
		return new PortIdentity
		{
			bdg = ToPortInfo(item.USBPortInfo),
			bdh = item.Name,
			bdi = (int)item.Type
		};
	}

	private static ca ToPortInfo(PortDetails details)
	{
		return new ca
		{
			biv = details.etw(),
			biw = details.etx()
		};
	}
}
