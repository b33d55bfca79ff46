/*
 * A component added lazily to rootGO, whose focusCamera returns Camera.main: the first enabled
 * camera tagged MainCamera, or null when there is none.
 */
using UnityEngine;

namespace PelteTo
{
	// the camera the scene is seen through
	public class FocusCamera : SpawnedSingleton
	{
		private static FocusCamera _use;

		public Camera focusCamera
		{
			get { return Camera.main; }
		}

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
