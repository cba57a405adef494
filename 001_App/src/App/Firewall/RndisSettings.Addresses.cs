namespace App.Firewall
{
	// The other part of RndisSettings, the routing table's entry: the address and mask of the route, as the
	// routing form edits them and the router reports and is sent them.
	internal sealed partial class RndisSettings
	{
		private string ipAddress;
		private string subnetMask;

		public string IpAddress
		{
			get
			{
				return ipAddress;
			}
			set
			{
				if (value != ipAddress)
				{
					ipAddress = value;
					RaisePropertyChanged("IpAddress");
				}
			}
		}

		public string SubnetMask
		{
			get
			{
				return subnetMask;
			}
			set
			{
				if (value != subnetMask)
				{
					subnetMask = value;
					RaisePropertyChanged("SubnetMask");
				}
			}
		}

		/// <summary>The routing form's first check: the address and the mask are both IPv4 addresses.</summary>
		public bool HasValidAddresses()
		{
			return IsValid();
		}
	}
}
