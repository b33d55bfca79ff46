/*
 * Two test classes. StartUpTests runs LoadCommonControllers for two frames. It checks the data
 * folder under the test's dataFolder, the license, the Linux platform, and that Application.Quit
 * clears Controller.rootGO. NotificationTests checks that NotificationCenter calls a handler found
 * by the notification name, with or without a Notification argument, and that it skips observers
 * that were removed or destroyed.
 */
using System.IO;
using PelteTo;
using UnityEngine;
using Xunit;

public class StartUpTests : PlayerTest
{
	[Fact]
	public void StartCreatesTheControllersAndTheDataFolderAndQuitReachesController()
	{
		Make<LoadCommonControllers>();
		// Two frames give the controllers' start-up work time to finish.
		Engine.Frames(2);

		Assert.Empty(errors);
		Assert.True(Directory.Exists(PathManager.use.commonApplicationData));
		Assert.StartsWith(dataFolder, PathManager.use.commonApplicationData);
		Assert.True(LocalKeyController.use.myLicense != null);
		Assert.Equal(ApplicationVariables.OSPlatform.Linux, ApplicationVariables.use.osPlatform);
		Assert.NotNull(Controller.rootGO);

		Application.Quit();
		// The assertion follows Quit directly, so rootGO is cleared within the Quit call.
		Assert.Null(Controller.rootGO);
	}
}

public class NotificationTests : PlayerTest
{
	private class Observer : MonoBehaviour
	{
		public int plain;
		public Notification received;

		/// <summary>
		/// Both handlers are private, and the test shows the center still reaches them by name.
		/// </summary>
		private void Plain() { plain++; }

		private void WithData(Notification n) { received = n; }
	}

	[Fact]
	public void PostReachesPrivateHandlersWithAndWithoutTheNotification()
	{
		Observer observer = Make<Observer>();
		NotificationCenter.DefaultCenter().AddObserver(observer, "Plain");
		NotificationCenter.DefaultCenter().AddObserver(observer, "WithData");

		NotificationCenter.DefaultCenter().PostNotification(observer, "Plain");
		// The sender, name and data all come back in the Notification passed to WithData.
		NotificationCenter.DefaultCenter().PostNotification(observer, "WithData", 42);

		Assert.Equal(1, observer.plain);
		Assert.Equal("WithData", observer.received.name);
		Assert.Equal(42, (int)observer.received.data);
		Assert.Same(observer, observer.received.sender);
	}

	[Fact]
	public void RemovedAndDestroyedObserversAreNotCalled()
	{
		Observer removed = Make<Observer>();
		Observer destroyed = Make<Observer>();
		NotificationCenter.DefaultCenter().AddObserver(removed, "Plain");
		NotificationCenter.DefaultCenter().AddObserver(destroyed, "Plain");
		NotificationCenter.DefaultCenter().RemoveObserver(removed, "Plain");
		Object.Destroy(destroyed.gameObject);

		NotificationCenter.DefaultCenter().PostNotification(null, "Plain");

		Assert.Equal(0, removed.plain);
		Assert.Equal(0, destroyed.plain);
		// An empty error list shows that posting to the destroyed observer raised nothing.
		Assert.Empty(errors);
	}
}
