using System;
using UnityEngine;

namespace PelteTo
{
	public class DisplayManager : SpawnedSingleton
	{
		private static DisplayManager _use;

		public event Action<bool> OnFullscreenFlip;

		public static DisplayManager use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<DisplayManager>();
				}
				return _use;
			}
		}

		public bool isFullscreen
		{
			get { return Screen.fullScreen; }
		}

		public void ToggleFullscreen()
		{
			Screen.fullScreen = !Screen.fullScreen;
			Debug.Log("Fullscreen is " + Screen.fullScreen);
			if (OnFullscreenFlip != null) OnFullscreenFlip(Screen.fullScreen);
		}

		private void Awake()
		{
			_use = this;
		}
	}
}
