using PelteTo;

namespace ObvoRa
{
	// what the valid keys authorise (skeleton: the licence issue fills it in)
	public class AuthorizeApplication : SpawnedSingleton
	{
		private static AuthorizeApplication _use;

		public bool isAuthorizedForStandalone { get; private set; }
		public bool isAuthorizedForVR { get; private set; }
		public bool isAuthorizedForZSpace { get; private set; }

		public static AuthorizeApplication use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<AuthorizeApplication>();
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
