using UnityEngine;

namespace PelteTo
{
	// sets up the display handling
	public static class CyberDisplay
	{
		public static void Init()
		{
			if (DisplayManager.use != null) Debug.Log("Display: fullscreen is " + DisplayManager.use.isFullscreen);
		}
	}
}
