using PelteTo;

namespace ObvoRa
{
	// the scenes to load (skeleton: the table of contents issue fills it in)
	public class SceneManager : SpawnedSingleton
	{
		private static SceneManager _use;

		public string caSceneToUse;
		public string caDesktop = "CA_Desktop", caVR, caZSpace, caWeb;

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
		}
	}
}
