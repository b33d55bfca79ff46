using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace PelteTo
{
	// the local keys as stored in LocalLicense.xml, bound to this machine's network hardware addresses
	[Serializable]
	public class LocalLicense
	{
		public LocalKeys_v2 localKeys = new LocalKeys_v2();

		// over the keys, the date and the addresses as written; only LocalKeyController's write sets it
		public string stamp;

		public List<string> GetCurrentMacs()
		{
			return NetworkInterface.GetAllNetworkInterfaces()
				.Select(n => n.GetPhysicalAddress().ToString())
				.Where(mac => mac != string.Empty && mac.Any(c => c != '0'))
				.Distinct().ToList();
		}

		internal void UpdateDate()
		{
			stamp = Stamp();
		}

		public bool IsLicenseValid()
		{
			string refused = null;
			if (localKeys == null || localKeys.systemMacs == null || !localKeys.systemMacs.Intersect(GetCurrentMacs()).Any())
				refused = "it was written on another machine";
			else if (localKeys.lastDate > DateTime.Now)
				refused = "it is dated in the future";
			else if (stamp != Stamp())
				refused = "it was changed after it was written";
			if (refused != null)
				Debug.LogWarning("Local license refused: " + refused);
			return refused == null;
		}

		private string Stamp()
		{
			byte[] data = Encoding.UTF8.GetBytes(Utilities.Serialize(localKeys));
			return Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes("LOCAL_LICENSE_SECRET_PLACEHOLDER"), data));
		}
	}
}
