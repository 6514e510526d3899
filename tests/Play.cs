using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Starts the game as the start (host/) does, in a fresh data folder, and drives it with typed commands.
/// </summary>
public static class Play
{
	public static void Title()
	{
		string dir = Path.Combine(Path.GetTempPath(), "station-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
		Engine.Reset();
		player.receiving = false;
		dataController.resetCurrentGameData();
		meeple.jobs.Clear();
		Scenes.Register();
		SceneManager.LoadScene("title");
		Engine.Frame();
	}

	public static void Click(string name)
	{
		Assert.Equal("", Scenes.Command("click " + name));
	}

	/// <summary>
	/// A new game from the title with the default choices, run until the station has loaded.
	/// </summary>
	public static void NewGame()
	{
		Title();
		Click("Play");
		Click("Singleplayer");
		Click("NewGame");
		Click("StartGame");
		Until(() => playerBuilder.self != null && !playerBuilder.self.loading);
	}

	/// <summary>
	/// Runs frames until the condition holds, failing after the given game seconds.
	/// </summary>
	public static void Until(Func<bool> done, float seconds = 60)
	{
		for (float t = 0; !done(); t += Engine.FrameStep)
		{
			Assert.True(t < seconds, "timed out");
			Engine.Frame();
		}
	}
}
