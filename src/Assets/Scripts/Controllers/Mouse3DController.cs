
namespace PelteTo
{
	// the 3D mouse: whether the hardware platform uses it
	public class Mouse3DController : SpawnedSingleton
	{
		private static Mouse3DController _use;

		public bool enable3DMouse;

		public static Mouse3DController use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<Mouse3DController>();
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
