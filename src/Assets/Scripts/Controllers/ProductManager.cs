/*
 * Maps the current product to four groups of key types, indexed 0 user, 1 standalone, 2 VR and 3
 * zSpace. Each property reads the array for the product at the moment of the call, so changing
 * product switches all four lists at once.
 */
using System.Collections.Generic;
using K = KeyTypeIdLookup.KeyTypeName;

namespace PelteTo
{
	// which product this is and which key types serve it: ObvoRa the CA keys, QuareRa the CS keys
	public class ProductManager : SpawnedSingleton
	{
		public enum Product { ObvoRa, QuareRa }

		private static ProductManager _use;

		public Product product = Product.ObvoRa;

		/// <summary>
		/// These lists are static, and the properties return the list objects themselves rather
		/// than copies. Demo_30Day is a user key for both products.
		/// </summary>
		private static readonly List<K>[] caKeys = {
			new List<K> { K.Zenvilin_Subscription, K.Zenvilin_OneYear, K.Zenvilin_Trial, K.Demo_30Day, K.CAUser_Eternal, K.CAUser_Expires },
			new List<K> { K.CAStandalone, K.CAStandalone_Floating },
			new List<K> { K.VREnabled, K.VREnabled_Floating },
			new List<K> { K.zSpaceEnabled, K.zSpaceEnabled_Floating } };
		private static readonly List<K>[] csKeys = {
			new List<K> { K.Demo_30Day, K.CSUser_Expires },
			new List<K> { K.CSStandalone },
			new List<K> { K.VREnabled_CS },
			new List<K> { K.zSpaceEnabled_CS } };

		private List<K>[] keys { get { return product == Product.ObvoRa ? caKeys : csKeys; } }

		public List<K> userKeyIDs { get { return keys[0]; } }
		public List<K> standaloneKeyIDs { get { return keys[1]; } }
		public List<K> vrKeyIDs { get { return keys[2]; } }
		public List<K> zSpaceKeyIDs { get { return keys[3]; } }

		public static ProductManager use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<ProductManager>();
				}
				return _use;
			}
		}

		private void Awake()
		{
			_use = this;
		}
	}
}
