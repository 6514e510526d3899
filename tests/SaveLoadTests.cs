/*
 * These tests check new games, saving and loading, and the options file. They start games through
 * Play, or write save files as JSON straight into the fresh data folder under "[MSSAVE]" names.
 * Snapshots of the cell and item grids, the crew, the inventory, the credits and the trade ship
 * are taken before a save. Those snapshots are compared again after a load or a failed load.
 * Loaded, Differ, Crew, Ship and Point build the snapshots and aim the pointer.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A new game's station and terrain, a saved station loaded again, and the options file.
/// </summary>
public class SaveLoadTests
{
	/// <summary>
	/// Waits until the station exists and has stopped loading, then runs 0.1 seconds more so that
	/// post-load frames happen.
	/// </summary>
	static void Loaded()
	{
		Play.Until(() => playerBuilder.self != null && !playerBuilder.self.loading);
		Engine.Run(0.1f);
	}

	/// <summary>
	/// Treats the array as 64 by 64 per layer: for flat index i, the layer is i / 4096, x is i / 64
	/// % 64 and y is i % 64, so 4161 maps to [1, 1, 1]. It returns at most five differing indices,
	/// so an empty result means the arrays are equal.
	/// </summary>
	static int[] Differ(int[,,] a, int[,,] b)
	{
		return Enumerable.Range(0, a.Length).Where(i => a[i / 4096, i / 64 % 64, i % 64] != b[i / 4096, i / 64 % 64, i % 64]).Take(5).ToArray();
	}

	static string[] Crew()
	{
		// Builds one string per crew member from name, role, cell, happiness and the non-empty
		// mood reasons, so a single Assert.Equal compares order and every field.
		return meeple.meeps.Select(m => m.meepName + m.role + " " + m.p.x + "," + m.p.y + "," + m.p.z + " " + m.happiness + string.Join("/", m.moodReasons.Where(r => r != ""))).ToArray();
	}

	static string Ship()
	{
		// Assert.Single fails unless exactly one ship is active.
		tradeShip s = Assert.Single(trader.ships, t => t.gameObject.activeSelf);
		return s.airlock.x + "," + s.airlock.y + "," + s.airlock.z + " " + s.credits + " " + string.Join(",", s.res) + " " + string.Join(",", s.meepName);
	}

	/// <summary>
	/// Turns the cell's world position into screen pixels. World units per pixel are twice the
	/// orthographic size over the screen height; for example, size 5 at 1000 pixels gives 0.01, so
	/// a cell 1.5 units right of the camera lands 150 pixels right of centre. The invariant culture
	/// keeps the decimal point a dot.
	/// </summary>
	static void Point(cord c)
	{
		Vector3 w = playerBuilder.getCellPosition(c.x, c.y, c.z);
		Camera cam = Camera.main;
		float unit = 2 * cam.orthographicSize / Screen.height;
		Vector3 o = cam.transform.position;
		Assert.Equal("", Scenes.Command(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", (w.x - o.x) / unit + Screen.width / 2f, (w.y - o.y) / unit + Screen.height / 2f)));
		Assert.Equal(c, playerBuilder.self.p);
	}

	[Fact]
	public void NewGameLoadsTheChosenStationWithTheChosenResourcesAndItsTerrainAndNothingOfTheLastOne()
	{
		Play.NewGame();
		gameData last = newStations.stations[2];
		gameData station = newStations.stations[1];
		Play.Click("Menu");
		Play.Click("QuitToTitle");
		Play.Click("Play");
		Play.Click("Singleplayer");
		Play.Click("NewGame");
		Play.Click("Station1");
		Play.Click("Resources0");
		Play.Click("StartGame");
		Loaded();

		var cells = Enumerable.Range(0, station.cellID.Count).Select(i => new cord(station.cellxcord[i], station.cellycord[i], station.cellzcord[i])).ToList();
		for (int i = 0; i < cells.Count; i++) Assert.Equal(station.cellID[i], playerBuilder.cellID[cells[i].z, cells[i].x, cells[i].y]);
		// Any cell listed for stations[2] that stations[1] does not list must be empty after the
		// new game.
		for (int i = 0; i < last.cellID.Count; i++)
		{
			cord c = new cord(last.cellxcord[i], last.cellycord[i], last.cellzcord[i]);
			if (!cells.Contains(c)) Assert.Equal(0, playerBuilder.cellID[c.z, c.x, c.y]);
		}
		Assert.Equal(station.meepName, meeple.meeps.Select(m => m.meepName));
		// Choosing Resources0 gives the first 16 inventory entries of stations[0].
		Assert.Equal(newStations.stations[0].inventory.Take(16), inventory.inv.Take(16));
		// the terrain: a vein (or scrap on it) begins in each of the twelve windows at the map's edges
		int[] w = { 5, 5, 53, 53, 5, 53, 53, 5, 21, 5, 37, 5, 21, 53, 37, 53, 5, 21, 5, 37, 53, 21, 53, 37 };
		for (int k = 0; k < w.Length; k += 2)
		{
			// The window holds 200 cells: layer 14 + i / 25, x = w[k] + i % 5 and y = w[k + 1] + i
			// / 5 % 5, so i = 27 checks layer 15 at offset (2, 0).
			Assert.Contains(Enumerable.Range(0, 5 * 5 * 8), i => playerBuilder.cellID[14 + i / 25, w[k] + i % 5, w[k + 1] + i / 5 % 5] != 0);
		}
	}

	[Fact]
	public void StationSavedChangedAndLoadedComesBackAsSaved()
	{
		Play.NewGame();
		cord airlock = playerBuilder.airlocks[0];
		Point(airlock);
		// Pressing T with the pointer on the airlock makes it a trade dock.
		Scenes.Command("key T");
		Assert.True(playerBuilder.tradeDock[0]);
		// a ship on its way, and a mood reason
		trader.self.forceNewtrader();
		meeple.meeps[1].mood(-5, "Hungry");
		Play.Click("Speed1");
		// The game runs three seconds at speed 1 and is then paused, so the state stays still
		// while it is snapshotted.
		Scenes.Command("wait 3");
		Scenes.Command("key Space");
		Assert.Equal(0, Time.timeScale);

		// The clones are copies, so later edits to the live grids leave the snapshots alone.
		int[,,] cellIDs = (int[,,])playerBuilder.cellID.Clone(), items = (int[,,])playerBuilder.itemID.Clone();
		string[] meeps = Crew();
		int[] inv = (int[])inventory.inv.Clone();
		int credits = builderUI.credits;
		string ship = Ship();
		Play.Save("Keep");
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "[MSSAVE]Keep")));

		// changes after the save, all undone by the load
		Scenes.Command("key Space");
		playerBuilder.self.changeCell(new job(new cord(2, 2, 0), 0, 0, 4, 0, 0));
		inventory.inv[0] += 9;
		builderUI.credits += 100;
		meeple.meeps[0].mood(-3, "Tired");
		Scenes.Command("wait 5");

		Play.Load("Keep");
		Engine.Run(0.1f);

		Assert.Empty(Differ(cellIDs, playerBuilder.cellID));
		Assert.Empty(Differ(items, playerBuilder.itemID));
		Assert.Equal(meeps, Crew());
		Assert.Equal(inv, inventory.inv);
		Assert.Equal(credits, builderUI.credits);
		// The airlock is found by its coordinates through IndexOf rather than by index 0.
		Assert.True(playerBuilder.tradeDock[playerBuilder.airlocks.IndexOf(airlock)]);
		Assert.Equal(ship, Ship());
	}

	[Fact]
	public void LoadedRenownGivesNoResearchPoint()
	{
		Play.Title();
		gameData save = newStations.stations[2];
		// The save is written by hand with renown 110. After loading, the rank must read 2 while
		// the research points stay exactly as saved.
		save.renown = 110;
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "[MSSAVE]Ranked"), JsonUtility.ToJson(save));
		Play.Click("Play");
		Play.Click("Singleplayer");
		Play.Click("LoadGameMenu");
		Play.Click("Ranked");
		Play.Click("LoadGame");
		// unpaused before the station has loaded
		Play.Click("Speed1");
		Loaded();
		Engine.Run(2);
		Assert.Equal(2, builderUI.rank);
		Assert.Equal(save.research, builderUI.researchPoints);
	}

	[Fact]
	public void FailedLoadKeepsTheRunningStation()
	{
		Play.NewGame();
		int[,,] cellIDs = (int[,,])playerBuilder.cellID.Clone(), items = (int[,,])playerBuilder.itemID.Clone();
		// no slot picked: there is no file to load
		Play.Click("Menu");
		Play.Click("Load");
		Play.Click("LoadGame");
		Play.Click("ConfirmLoad");
		// A second of play passes before the grids are compared, so a late load would still show
		// up.
		Engine.Run(1);
		Assert.Empty(Differ(cellIDs, playerBuilder.cellID));
		Assert.Empty(Differ(items, playerBuilder.itemID));
	}

	[Fact]
	public void SavingOverAClickedSlotWritesTheGameBeingPlayed()
	{
		Play.Title();
		gameData other = newStations.stations[0];
		other.difficulty = 1;
		other.minutesPlayed = 90;
		string path = Path.Combine(Application.persistentDataPath, "[MSSAVE]Other");
		// The slot's save has difficulty 1 and 90 minutes; after the overwrite the file holds the
		// running game's difficulty 5 and 0 minutes.
		File.WriteAllText(path, JsonUtility.ToJson(other));
		Play.NewGameFromTitle();
		Play.Click("Menu");
		Play.Click("Save");
		Play.Click("Other");
		Play.Click("SaveGame");
		Play.Click("ConfirmOverwrite");
		gameData saved = JsonUtility.FromJson<gameData>(File.ReadAllText(path));
		Assert.Equal(5, saved.difficulty);
		Assert.Equal(0, saved.minutesPlayed);
	}

	[Fact]
	public void LoadedOfficialRatesTheHeadquartersOnceItsRoomAndDeskAreLoaded()
	{
		Play.NewGame();
		Play.Sandbox();
		Play.Place("ResearchDesk", 33, 33);
		Play.Click("StopPlacing");
		Play.Point(35, 35);
		// With the pointer at (35, 35), sandbox key 7 brings in a crew member of role 7, whose
		// headquarters rating reasons are recorded.
		Scenes.Command("key Alpha7");
		Engine.Frame();
		string[] rating = meeple.meeps.Single(m => m.role == 7).moodReasons.Where(r => r.EndsWith("headquarters")).ToArray();
		Play.Save("Official");
		Play.Load("Official");
		Engine.Run(0.1f);

		// After the load the same reasons appear twice, the saved ones plus one more rating.
		Assert.Equal(rating.Concat(rating), meeple.meeps.Single(m => m.role == 7).moodReasons.Where(r => r.EndsWith("headquarters")));
	}

	[Fact]
	public void WithoutAnOptionsFileTheDefaultsStand()
	{
		// Takes every public static field of options except constants and the field of type
		// options, and captures their values before the title reads the data folder.
		var fields = typeof(options).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => !f.IsLiteral && f.FieldType != typeof(options)).ToArray();
		object[] defaults = fields.Select(f => f.GetValue(null)).ToArray();
		Play.Title();
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "options")));
		Assert.Equal(defaults, fields.Select(f => f.GetValue(null)));
	}
}
