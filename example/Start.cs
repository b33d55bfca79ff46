// The start: does Unity's part and no more. It puts LoadCommonControllers on a GameObject as the first scene does, the
// controllers that a menu scene holds on another, and runs frames (paced to the clock) until stopped with Ctrl+C,
// or for the number of seconds given as the first argument.
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using PelteTo;

public static class Start
{
	public static void Main(string[] args)
	{
		bool stop = false;
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };
		double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.MaxValue;

		GameObject firstScene = new GameObject("LoadCommonControllers");
		firstScene.AddComponent<LoadCommonControllers>();

		GameObject menuScene = new GameObject("MenuControllers");
		menuScene.AddComponent<CodeController>();
		menuScene.AddComponent<ResetPasswordController>();
		menuScene.AddComponent<RegistrationController>();

		while (!stop && !Engine.quitRequested && Time.time < seconds)
		{
			Engine.Frame();
			Thread.Sleep(TimeSpan.FromSeconds(Engine.deltaTime));
		}
		Application.Quit();
	}
}
