using System.IO;
using UnityEngine;

namespace PelteTo
{
	// where the application keeps its data (licence, log): a folder under the player's persistent data path
	public class PathManager : SpawnedSingleton
	{
		private static PathManager _use;

		public string commonApplicationData;

		public static PathManager use
		{
			get {
				if (!_use)
				{
					if (rootGO == null) return null;
					_use = rootGO.AddComponent<PathManager>();
				}
				return _use;
			}
		}

		public static void Init()
		{
			if (use == null) return;
			Directory.CreateDirectory(use.commonApplicationData);
			Debug.Log("Application data folder: " + use.commonApplicationData);
		}

		private void Awake()
		{
			_use = this;
			commonApplicationData = Path.Combine(Application.persistentDataPath, "ApplicationData");
		}
	}
}
