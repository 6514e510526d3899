using System;
using System.Collections.Generic;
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
		NewGameFromTitle();
	}

	/// <summary>
	/// The same from the title already shown.
	/// </summary>
	public static void NewGameFromTitle()
	{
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

	/// <summary>
	/// Runs the steps and checks that the engine's console showed no exception meanwhile.
	/// </summary>
	public static void NoException(Action steps)
	{
		List<string> logged = new List<string>();
		Engine.Logged += logged.Add;
		try { steps(); }
		finally { Engine.Logged -= logged.Add; }
		Assert.DoesNotContain(logged, l => l.Contains("Exception"));
	}

	/// <summary>
	/// Points the mouse at the cell of the layer in view, as the screen shows it.
	/// </summary>
	public static void Point(int x, int y)
	{
		Vector3 w = playerBuilder.getCellPosition(x, y, playerBuilder.self.p.z);
		Camera cam = Camera.main;
		float unit = 2 * cam.orthographicSize / Screen.height;
		Vector3 c = cam.transform.position;
		float sx = (w.x - c.x) / unit + Screen.width / 2f, sy = (w.y - c.y) / unit + Screen.height / 2f;
		Assert.Equal("", Scenes.Command(FormattableString.Invariant($"mouse {sx} {sy}")));
		Assert.True(playerBuilder.self.p.x == x && playerBuilder.self.p.y == y, "pointer missed the cell");
	}

	/// <summary>
	/// Clicks the cell with the tool in hand.
	/// </summary>
	public static void ClickCell(int x, int y)
	{
		Point(x, y);
		Assert.Equal("", Scenes.Command("key Mouse0"));
	}

	/// <summary>
	/// Picks a tool from the build menu, turns it over the cell, and clicks the cell with it.
	/// </summary>
	public static void Place(string tool, int x, int y, int turns = 0)
	{
		Click(tool);
		Point(x, y);
		for (int i = 0; i < turns; i++) Scenes.Command("key R");
		Assert.Equal("", Scenes.Command("key Mouse0"));
	}

	/// <summary>
	/// Saves the running game under the name, from the in-game menu.
	/// </summary>
	public static void Save(string name)
	{
		Click("Menu");
		Click("Save");
		Assert.Equal("", Scenes.Command("type SaveName " + name));
		Click("SaveGame");
	}

	/// <summary>
	/// Loads the save of that name from the in-game menu, run until the new station has loaded.
	/// </summary>
	public static void Load(string name)
	{
		playerBuilder before = playerBuilder.self;
		Click("Menu");
		Click("Load");
		Click(name);
		Click("LoadGame");
		Click("ConfirmLoad");
		Until(() => playerBuilder.self != before && !playerBuilder.self.loading);
	}

	/// <summary>
	/// The developer's sandbox (right shift and slash): tools act at once and the number keys work.
	/// </summary>
	public static void Sandbox()
	{
		Assert.Equal("", Scenes.Command("key RightShift+Slash"));
	}
}
