/*
 * Init adds the component to rootGO only once, so Unity's quit callback can post
 * OnApplicationQuitNotification to the observers registered under that name.
 */
namespace PelteTo
{
	// tells the controllers that the application is quitting
	public class ApplicationQuitController : SpawnedSingleton
	{
		private static ApplicationQuitController _use;

		public static void Init()
		{
			if (!_use && rootGO != null) _use = rootGO.AddComponent<ApplicationQuitController>();
		}

		private void OnApplicationQuit()
		{
			NotificationCenter.DefaultCenter().PostNotification(this, "OnApplicationQuitNotification");
		}
	}
}
