using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PelteTo;
using UnityEngine;
using Xunit;

// The tests share the engine's static state: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a new run of the player, with its own empty data folder, and collects what is logged as an error.
public abstract class PlayerTest : IDisposable
{
	protected readonly string dataFolder;
	protected readonly List<string> errors = new List<string>();

	protected PlayerTest()
	{
		// Reset comes first, so the steps below set up a player that nothing from an earlier test
		// has touched.
		Engine.Reset();
		dataFolder = Directory.CreateTempSubdirectory("program-tests-").FullName;
		Application.persistentDataPath = dataFolder;
		// ApplicationVariables names a Windows path for the saved platform; elsewhere that is a file name in the current folder.
		Directory.SetCurrentDirectory(dataFolder);
		// The field is private and static, so it is cleared through reflection for every new test.
		typeof(Controller).GetField("ApplicationShuttingDown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		VRController.canDoVR = false;
		SystemInfo.graphicsDeviceVersion = "NULL 1.0 [1.0]";
		Application.logMessageReceived += CollectErrors;
	}

	private void CollectErrors(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception) errors.Add(condition);
	}

	/// <summary>A new run of the player on the same data folder, as a restart would be.</summary>
	protected void Restart()
	{
		// Only the engine is reset. The data folder and what was saved in it stay, so a test can
		// read its settings back after a restart.
		Engine.Reset();
		Application.persistentDataPath = dataFolder;
	}

	/// <summary>A GameObject with the component, as a scene would hold it.</summary>
	protected static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}

	public void Dispose()
	{
		// The handler is removed before the reset, so errors logged while tearing down are not
		// added to a finished test.
		Application.logMessageReceived -= CollectErrors;
		Engine.Reset();
		// The current folder is moved out of the data folder first, since some platforms refuse to
		// delete the folder in use.
		Directory.SetCurrentDirectory(Path.GetTempPath());
		Directory.Delete(dataFolder, true);
	}
}
