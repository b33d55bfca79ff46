
namespace PelteTo
{
	// stereoscopic 3D (skeleton: the settings issue fills it in)
	public class VRController : SpawnedSingleton
	{
		private static VRController _use;

		public static bool canDoVR;
		public float stereoEffect = 0.5f;
		public bool enableStereoscopic;

		public static VRController use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<VRController>();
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
