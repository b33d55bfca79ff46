/*
 * Holds the stereo settings in fields that other code reads. Awake restores stereoEffect from
 * PlayerPrefs when a value is saved and registers for two notifications, which NotificationCenter
 * delivers by method name through SendMessage.
 */
using UnityEngine;

namespace PelteTo
{
	// stereoscopic 3D: the stereo effect and the eye order follow the VR settings' notifications
	public class VRController : SpawnedSingleton
	{
		private static VRController _use;

		public static bool canDoVR;
		public float stereoEffect = 0.5f;
		public bool enableStereoscopic;
		public bool eyesFlipped;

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
			if (PlayerPrefs.HasKey("ObvoRa_VREffect"))
				stereoEffect = PlayerPrefs.GetFloat("ObvoRa_VREffect");
			NotificationCenter.DefaultCenter().AddObserver(this, "VR_SetStereoEffect");
			NotificationCenter.DefaultCenter().AddObserver(this, "VR_FlipEyes");
		}

		private void VR_SetStereoEffect(Notification n)
		{
			// The posted data must be a boxed float; any other type, e.g. a double, throws
			// InvalidCastException.
			stereoEffect = (float)n.data;
		}

		private void VR_FlipEyes()
		{
			eyesFlipped = !eyesFlipped;
			Debug.Log("VR eyes flipped: " + eyesFlipped);
		}
	}
}
