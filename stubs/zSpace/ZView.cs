// Stand-in for the zSpace zView SDK's ZView component (not the SDK): a device stand-in, initialised when present in the scene,
// that connects to the default viewer and switches between the standard and augmented modes it offers.
using UnityEngine;

namespace zSpace.zView
{
	public class ZView : MonoBehaviour
	{
		public enum ModeType { Standard, Augmented }

		/// <summary>Whether the viewer offers the augmented mode (set as the device is).</summary>
		public bool augmentedModeAvailable = true;

		private bool _initialized;
		private bool _connected;
		private ModeType _mode;

		void Awake()
		{
			_initialized = true;
		}

		public bool IsInitialized()
		{
			return _initialized;
		}

		public void ConnectToDefaultViewer() { _connected = _initialized; }

		public void CloseConnection() { _connected = false; }

		public bool IsConnected() { return _connected; }

		public bool IsModeAvailable(ModeType mode) { return mode == ModeType.Standard || augmentedModeAvailable; }

		/// <summary>Switches to a mode the viewer offers; false when it does not, or when it is the mode already.</summary>
		public bool SetMode(ModeType mode)
		{
			if (!IsModeAvailable(mode) || mode == _mode) return false;
			_mode = mode;
			return true;
		}

		public ModeType GetMode() { return _mode; }
	}
}
