/*
 * Starts SignInService with a source folder holding model files and a manifest.xml. UpdatesURL is
 * pointed at the service's updates/ path. Each test drives the Settings_UpdateModels panel through
 * check, download, cancel and okay. It asserts which buttons are visible, the feedback text, the
 * controller state and the contents of installed model files.
 */
using System.Collections.Generic;
using System.IO;
using PelteTo;
using ServiceStandIn;
using UnityEngine;
using Xunit;

public class UpdatesTests : PlayerTest, System.IDisposable
{
	private readonly string source;
	private readonly SignInService service;
	private Settings_UpdateModels panel;

	public UpdatesTests()
	{
		source = Directory.CreateDirectory(Path.Combine(dataFolder, "source")).FullName;
		service = SignInService.Start(0, source);
		// The source starts with two models, so the first check reports 2 updates.
		Publish(new UpdatesController.Model { Name = "heart.model", Version = 1 }, new UpdatesController.Model { Name = "skull.model", Version = 2 });
		AdditionalPlayerConfig.use.currentConfig.UpdatesURL = service.BaseUrl + "updates/";
		panel = Panel();
	}

	private static Settings_UpdateModels Panel()
	{
		Settings_UpdateModels p = Make<Settings_UpdateModels>("ModelUpdates");
		p.CheckUpdatesBtn = new GameObject("Check");
		p.DownloadUpatesBtn = new GameObject("Download");
		p.CancelBtn = new GameObject("Cancel");
		p.OkayBtn = new GameObject("Okay");
		p.FeedbackTxt = Make<UILabel>("Feedback");
		Engine.Frame();
		return p;
	}

	/// <summary>
	/// Each file holds "name vVersion", so Installed can tell which version arrived. The manifest
	/// lists every model passed in.
	/// </summary>
	private void Publish(params UpdatesController.Model[] models)
	{
		foreach (UpdatesController.Model m in models) File.WriteAllText(Path.Combine(source, m.Name), m.Name + " v" + m.Version);
		Utilities.SerializeToFile(new List<UpdatesController.Model>(models), Path.Combine(source, "manifest.xml"));
	}

	private string Installed(string name)
	{
		string file = Path.Combine(UpdatesController.use.modelsFolder, name);
		// Returns null when the model has not been installed.
		return File.Exists(file) ? File.ReadAllText(file) : null;
	}

	/// <summary>
	/// The check button hides at once. The wait then allows up to 5 seconds to leave the Checking
	/// state.
	/// </summary>
	private void Check()
	{
		panel.ClickOnCheckForUpdates();
		Assert.False(panel.CheckUpdatesBtn.activeSelf);
		Assert.True(Engine.Until(() => UpdatesController.use.currentState != UpdatesController.UpdateState.Checking, 5));
	}

	[Fact]
	public void CheckFindsTheNewModelsAndDownloadPutsThemInPlace()
	{
		Assert.True(panel.CheckUpdatesBtn.activeSelf);
		Check();
		Assert.StartsWith("2 ", panel.FeedbackTxt.text);
		Assert.True(panel.DownloadUpatesBtn.activeSelf);

		panel.ClickOnDownloadUpdates();
		Assert.True(panel.CancelBtn.activeSelf);
		Assert.True(Engine.Until(() => panel.OkayBtn.activeSelf, 5));
		Assert.Equal("heart.model v1", Installed("heart.model"));
		Assert.Equal("skull.model v2", Installed("skull.model"));
		Assert.Equal(UpdatesController.UpdateState.Finished, UpdatesController.use.currentState);
		// The panel shows the controller's own feedback text.
		Assert.Equal(panel.FeedbackTxt.text, UpdatesController.use.GetCurrentFeedback());

		panel.ClickOnOkay();
		Check();
		Assert.Equal("The models are up to date", panel.FeedbackTxt.text);
		Assert.True(panel.OkayBtn.activeSelf);

		// a newer version on the source is an update again
		Publish(new UpdatesController.Model { Name = "heart.model", Version = 1 }, new UpdatesController.Model { Name = "skull.model", Version = 3 });
		panel.ClickOnOkay();
		Check();
		// Only skull changed, from version 2 to 3, so one update is found.
		Assert.StartsWith("1 ", panel.FeedbackTxt.text);
		Assert.Empty(errors);
	}

	[Fact]
	public void AnUnreachableSourceIsReportedAndAReopenedPanelShowsIt()
	{
		service.Stop();
		Check();
		Assert.Equal(UpdatesController.UpdateState.Finished, UpdatesController.use.currentState);
		Assert.StartsWith("Could not check for updates: ", panel.FeedbackTxt.text);
		Assert.True(panel.OkayBtn.activeSelf);
		string shown = panel.FeedbackTxt.text;

		Object.Destroy(panel.gameObject);
		// A newly made panel picks up the finished state and message from the controller.
		panel = Panel();
		Assert.Equal(shown, panel.FeedbackTxt.text);
		Assert.True(panel.OkayBtn.activeSelf);

		// With updates disabled, a new panel deactivates its own GameObject.
		AdditionalPlayerConfig.use.currentConfig.DisableUpdates = true;
		Settings_UpdateModels hidden = Make<Settings_UpdateModels>("ModelUpdates");
		Assert.False(hidden.gameObject.activeSelf);
	}

	[Fact]
	public void CancelKeepsTheCompletedFilesAndShowsCheckAgain()
	{
		Check();
		panel.ClickOnDownloadUpdates();
		// Cancel arrives after heart is in place. Heart stays installed, skull never arrives in
		// the next frames, the state returns to Start, and a new check finds 1 update.
		Assert.True(Engine.Until(() => Installed("heart.model") != null, 5));
		panel.ClickOnCancel();
		Assert.True(panel.CheckUpdatesBtn.activeSelf);
		Assert.Equal(UpdatesController.UpdateState.Start, UpdatesController.use.currentState);
		Engine.Frames(3);
		Assert.Null(Installed("skull.model"));
		Assert.True(panel.CheckUpdatesBtn.activeSelf);

		Check();
		Assert.StartsWith("1 ", panel.FeedbackTxt.text);
	}

	public new void Dispose()
	{
		service.Stop();
		base.Dispose();
	}
}
