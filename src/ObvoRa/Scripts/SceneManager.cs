/*
 * Holds the name of the scene to load, read in Awake from the CA_LastCAScene player preference.
 * When no preference is saved it falls back to caDesktop's value, and the four names are plain
 * public fields.
 */
using PelteTo;
using UnityEngine;

namespace ObvoRa
{
	// the scenes to load; the last chosen one is remembered
	public class SceneManager : SpawnedSingleton
	{
		private static SceneManager _use;

		public string caSceneToUse;
		public string caDesktop = "CA_Desktop", caVR = "CA_VR", caZSpace = "CA_zSpace", caWeb = "CA_Web";

		public static SceneManager use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<SceneManager>();
				}
				return _use;
			}
		}

		private void Awake()
		{
			_use = this;
			caSceneToUse = PlayerPrefs.GetString("CA_LastCAScene", caDesktop);
		}
	}
}
