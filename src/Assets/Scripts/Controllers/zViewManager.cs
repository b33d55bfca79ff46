using System;
using UnityEngine;

namespace PelteTo
{
	// the zView connection (skeleton: the settings issue fills it in)
	public class zViewManager : SpawnedSingleton
	{
		public enum AvailableGUIMode { standard, standardAndAugmented, standardNoAugmented }
		public enum Mode { standard, augmented }

		private static zViewManager _use;

		public event Action OnChange;

		public bool isConnected { get; private set; }
		public AvailableGUIMode availableGUI { get; private set; }
		public Mode mode { get; private set; }

		public static zViewManager use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<zViewManager>();
				}
				return _use;
			}
		}

		private void Awake()
		{
			_use = this;
		}

		public void ToggleZViewConnection() { }
		public void SetZViewModeStandard() { }
		public void SetZViewModeAugmented() { }
		public void Disconnect() { }
	}
}
