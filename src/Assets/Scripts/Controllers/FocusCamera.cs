using UnityEngine;

namespace PelteTo
{
	// the scene's camera (skeleton: the settings issue fills it in)
	public class FocusCamera : SpawnedSingleton
	{
		private static FocusCamera _use;

		public Camera focusCamera;

		public static FocusCamera use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<FocusCamera>();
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
