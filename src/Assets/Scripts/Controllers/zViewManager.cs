/*
 * Wraps the scene's ZView so that callers never hold it directly. Every property and action goes
 * through the zView getter, which finds and caches the object but yields null until it is
 * initialised, so before then each call does nothing or returns a default. Actions that change
 * state log the new connection and mode and then raise OnChange.
 */
using System;
using UnityEngine;
using zSpace.zView;

namespace PelteTo
{
	// the zView connection and its mode, over the scene's ZView
	public class zViewManager : SpawnedSingleton
	{
		public enum AvailableGUIMode { standard, standardAndAugmented, standardNoAugmented }
		public enum Mode { standard, augmented }

		private static zViewManager _use;
		private ZView _zView;

		public event Action OnChange;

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

		// the scene's ZView once it is initialised, else null
		private ZView zView
		{
			get {
				// While no ZView is found the cached field stays null, so the search runs again on
				// every access.
				if (!_zView) _zView = FindObjectOfType(typeof(ZView)) as ZView;
				return (_zView && _zView.IsInitialized()) ? _zView : null;
			}
		}

		public bool isConnected
		{
			get { return zView != null && zView.IsConnected(); }
		}

		public AvailableGUIMode availableGUI
		{
			get {
				if (zView == null) return AvailableGUIMode.standard;
				return zView.IsModeAvailable(ZView.ModeType.Augmented) ? AvailableGUIMode.standardAndAugmented : AvailableGUIMode.standardNoAugmented;
			}
		}

		public Mode mode
		{
			get { return (zView != null && zView.GetMode() == ZView.ModeType.Augmented) ? Mode.augmented : Mode.standard; }
		}

		public void ToggleZViewConnection()
		{
			if (isConnected)
			{
				Disconnect();
			}
			else if (zView != null)
			{
				zView.ConnectToDefaultViewer();
				Changed();
			}
		}

		public void SetZViewModeStandard()
		{
			// SetMode's result decides whether OnChange fires, so a refused mode change notifies
			// no one.
			if (zView != null && zView.SetMode(ZView.ModeType.Standard)) Changed();
		}

		public void SetZViewModeAugmented()
		{
			if (zView != null && zView.SetMode(ZView.ModeType.Augmented)) Changed();
		}

		public void Disconnect()
		{
			if (!isConnected) return;
			zView.CloseConnection();
			Changed();
		}

		private void Changed()
		{
			Debug.Log("zView connected: " + isConnected + ", mode: " + mode);
			if (OnChange != null) OnChange();
		}
	}
}
