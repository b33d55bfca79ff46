using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace PelteTo
{
	// the local keys as stored in LocalLicense.xml, bound to this machine's network hardware addresses
	[Serializable]
	public class LocalLicense
	{
		public LocalKeys_v2 localKeys = new LocalKeys_v2();

		public List<string> GetCurrentMacs()
		{
			return NetworkInterface.GetAllNetworkInterfaces()
				.Select(n => n.GetPhysicalAddress().ToString())
				.Where(mac => mac != string.Empty && mac.Any(c => c != '0'))
				.Distinct().ToList();
		}

		public void UpdateDate()
		{
		}

		public bool IsLicenseValid()
		{
			return false;
		}
	}
}
