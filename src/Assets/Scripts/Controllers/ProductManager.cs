using System.Collections.Generic;

namespace PelteTo
{
	// which product this is and which key types serve it (skeleton: the licence issue fills it in)
	public class ProductManager : SpawnedSingleton
	{
		public enum Product { ObvoRa, QuareRa }

		private static ProductManager _use;

		public Product product = Product.ObvoRa;
		public List<KeyTypeIdLookup.KeyTypeName> userKeyIDs = new List<KeyTypeIdLookup.KeyTypeName>();
		public List<KeyTypeIdLookup.KeyTypeName> standaloneKeyIDs = new List<KeyTypeIdLookup.KeyTypeName>();
		public List<KeyTypeIdLookup.KeyTypeName> vrKeyIDs = new List<KeyTypeIdLookup.KeyTypeName>();
		public List<KeyTypeIdLookup.KeyTypeName> zSpaceKeyIDs = new List<KeyTypeIdLookup.KeyTypeName>();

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
