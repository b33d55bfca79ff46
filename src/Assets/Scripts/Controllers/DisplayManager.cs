/*
 * Keeps one DisplayManager on rootGO. The use getter adds it on first access when none exists yet,
 * and Awake also records any instance created another way. It reads and flips Screen.fullScreen,
 * raising OnFullscreenFlip with the requested state.
 */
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
				// Unity's bool conversion treats a destroyed component as absent, so a new one is
				// added; a null rootGO returns null and caches nothing.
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
			bool fullscreen = !Screen.fullScreen; // the switch applies only at the end of the frame
			Screen.fullScreen = fullscreen;
			Debug.Log("Fullscreen is " + fullscreen);
			if (OnFullscreenFlip != null) OnFullscreenFlip(fullscreen);
		}

		private void Awake()
		{
			_use = this;
		}
	}
}
