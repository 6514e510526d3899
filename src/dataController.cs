using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the record of the station being played (data) and moves it between the running game, the
/// save files and the options file. playerBuilder.readGameSave reads data back into the game, so
/// saveGameData writes every list in the order the loader reads it.
/// </summary>
public static class dataController
{
	public static gameData data = new gameData();
	/// <summary>
	/// The record the running game was loaded from (playerBuilder.startLoadSequence sets it): the
	/// save and load menus read the clicked file into data.
	/// </summary>
	public static gameData playing = new gameData();

	static string optionsPath
	{
		get { return Path.Combine(Application.persistentDataPath, "options"); }
	}

	/// <summary>
	/// Starts a fresh record and empties the static grids, which outlive the scene: the loader only
	/// writes the cells and items a save lists, so anything of the last station would stay behind.
	/// The network lists are rebuilt by the loader's assemble calls.
	/// </summary>
	public static void resetCurrentGameData()
	{
		data = new gameData();

		playerBuilder.cellID = new int[32, 64, 64];
		playerBuilder.itemID = new int[32, 64, 64];
		playerBuilder.itemRotation = new int[32, 64, 64];
		playerBuilder.breachedTile = new bool[32, 64, 64];
		playerBuilder.roomID = new int[32, 64, 64];
		playerBuilder.circuitID = new int[32, 64, 64];
		playerBuilder.highCircuitID = new int[32, 64, 64];
		playerBuilder.fuellineID = new int[32, 64, 64];
		playerBuilder.shieldPower = playerBuilder.shieldPowerMax = 0;

		tutorial.sub1 = tutorial.sub2 = tutorial.sub3 = tutorial.sub4 = tutorial.sub5 = tutorial.sub6 = tutorial.sub7 = 0;
		tutorial.showOxygen = false;
	}

	public static void loadGameData(string fullPath)
	{
		data = JsonUtility.FromJson<gameData>(File.ReadAllText(fullPath));
	}

	public static void saveGameDataToFile(string slotName)
	{
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "[MSSAVE]" + slotName), JsonUtility.ToJson(data));
	}

	/// <summary>
	/// The load menu reads it back with Texture2D.LoadImage, so it is a PNG file.
	/// </summary>
	public static void saveScreenshot(string slotName)
	{
		ScreenCapture.CaptureScreenshot(Path.Combine(Application.persistentDataPath, "[MSSSC]" + slotName));
	}

	/// <summary>
	/// Rebuilds data from the running game. It starts from a new record, since picking a slot in the
	/// save menu has just read another file into data; only the fields the game never changes while
	/// playing are carried over, from the record it was loaded from.
	/// </summary>
	public static void saveGameData()
	{
		gameData d = new gameData();
		d.bgColor = playing.bgColor;
		d.bgSprite = playing.bgSprite;
		d.minutesPlayed = playing.minutesPlayed;
		d.difficulty = playing.difficulty;

		//cells and items, layer by layer
		for (int z = 0; z < playerBuilder.cellID.GetLength(0); z++)
		{
			for (int x = 0; x < playerBuilder.cellID.GetLength(1); x++)
			{
				for (int y = 0; y < playerBuilder.cellID.GetLength(2); y++)
				{
					if (playerBuilder.cellID[z, x, y] != 0)
					{
						d.cellxcord.Add(x);
						d.cellycord.Add(y);
						d.cellzcord.Add(z);
						d.cellID.Add(playerBuilder.cellID[z, x, y]);
						d.cellbreached.Add(playerBuilder.breachedTile[z, x, y]);
					}
					// Every covered cell of a large item is saved too: the loader places items
					// without their footprints.
					if (playerBuilder.itemID[z, x, y] != 0)
					{
						d.itemxcord.Add(x);
						d.itemycord.Add(y);
						d.itemzcord.Add(z);
						d.itemID.Add(playerBuilder.itemID[z, x, y]);
						d.itemRotation.Add(playerBuilder.itemRotation[z, x, y]);
						// The loader checks dock q against airlock q, and the airlocks come back in
						// the order of this list, so each airlock gets an entry; one not open for
						// trade gets a cell that matches none.
						if (builderUI.airlockEntrancefurniture.Contains(playerBuilder.itemID[z, x, y]))
						{
							int airlockIndex = playerBuilder.airlocks.IndexOf(new cord(x, y, z));
							if (airlockIndex != -1 && playerBuilder.tradeDock[airlockIndex])
							{
								d.docks.Add(new Vector3Int(x, y, z));
							}
							else
							{
								d.docks.Add(new Vector3Int(-1, -1, -1));
							}
						}
					}
					if (playerBuilder.storedFood[z, x, y] != 0)
					{
						d.foodPos.Add(new Vector3Int(x, y, z));
						d.foodAmount.Add(playerBuilder.storedFood[z, x, y]);
					}
				}
			}
		}

		//jobs
		for (int i = 0; i < meeple.jobs.Count; i++)
		{
			job j = meeple.jobs[i];
			d.jobcord.Add(new Vector3Int(j.pos.x, j.pos.y, j.pos.z));
			d.jobStartingProgress.Add(j.startingProgress);
			d.jobProgress.Add(j.progress);
			d.jobAssigned.Add(j.assigned);
			d.jobRole.Add(j.role);
			d.jobNewCell.Add(j.newCell);
			d.jobCellType.Add(j.newCellType);
			d.jobRotation.Add(j.rotation);
			d.jobSuspended.Add(j.suspended);
		}

		//meeps
		for (int i = 0; i < meeple.meeps.Count; i++)
		{
			meeple m = meeple.meeps[i];
			if (m == null)
				continue;
			d.meepxcord.Add(m.p.x);
			d.meepycord.Add(m.p.y);
			d.meepzcord.Add(m.p.z);
			d.meepName.Add(m.meepName);
			d.meeprole.Add(m.role);
			d.meepjob.Add(m.currentJob);
			d.meepOxygen.Add(m.oxygen);
			d.meepMood.Add(m.happiness);
			d.meepSuited.Add(m.suited);
			d.meepRoom.Add(playerBuilder.roomID[m.p.z, m.p.x, m.p.y]);
			d.meepIndoors.Add(m.indoors);
			// Eight slots a meep, newest last; missing older reasons are left blank in front.
			List<string> reasons = new List<string>();
			for (int r = m.moodReasons.Count; r < 8; r++)
			{
				reasons.Add("");
			}
			for (int r = Math.Max(0, m.moodReasons.Count - 8); r < m.moodReasons.Count; r++)
			{
				reasons.Add(m.moodReasons[r]);
			}
			d.meepMoodReason0.Add(reasons[0]);
			d.meepMoodReason1.Add(reasons[1]);
			d.meepMoodReason2.Add(reasons[2]);
			d.meepMoodReason3.Add(reasons[3]);
			d.meepMoodReason4.Add(reasons[4]);
			d.meepMoodReason5.Add(reasons[5]);
			d.meepMoodReason6.Add(reasons[6]);
			d.meepMoodReason7.Add(reasons[7]);
		}

		//networks, by the index the assemble calls give them again on loading
		d.roomOxygen.AddRange(playerBuilder.roomOxygen);
		d.circuitPower.AddRange(playerBuilder.circuitPower);
		d.highCircuitPower.AddRange(playerBuilder.highCircuitPower);
		d.fuelAmount.AddRange(playerBuilder.fuelAmount);

		//resources, requests and stats
		Array.Copy(inventory.inv, d.inventory, Math.Min(inventory.inv.Length, d.inventory.Length));
		Array.Copy(builderUI.refineryRequest, d.refineryRequest, Math.Min(builderUI.refineryRequest.Length, d.refineryRequest.Length));
		Array.Copy(builderUI.assignedRequests, d.assignedRequests, Math.Min(builderUI.assignedRequests.Length, d.assignedRequests.Length));
		d.credits = builderUI.credits;
		d.renown = builderUI.renown;
		d.research = builderUI.researchPoints;
		d.researchTree = (bool[])builderUI.research.Clone();
		d.meteorTimer = playerBuilder.self.meteorTimer;
		d.lastLayer = playerBuilder.self.p.z;
		d.doingTutorial = tutorial.doingTutorial;
		d.tutorialProgress = tutorial.progress;

		//trade ships on their way, docked or leaving; a free ship of the pool is inactive
		for (int k = 0; k < trader.ships.Count; k++)
		{
			tradeShip s = trader.ships[k];
			if (s == null || !s.gameObject.activeSelf)
				continue;
			d.shipPos.Add(new Vector3Int(s.airlock.x, s.airlock.y, s.airlock.z));
			d.shipSprite.Add(s.spriteID);
			d.shipRotation.Add(s.rotation);
			d.shipOffside.Add(s.offside);
			d.shipCredits.Add(s.credits);
			d.shipRecruits.Add(s.meepName.Count);
			d.shipMeepNames.AddRange(s.meepName);
			d.shipMeepRoles.AddRange(s.meepRole);
			for (int i = 0; i < 16; i++)
			{
				d.shipResources.Add(s.res[i]);
			}
			d.shipProgress.Add(s.progress);
		}

		data = d;
	}

	/// <summary>
	/// With no options file the defaults in options stay in force: a fresh optionsData holds 0 for
	/// the volumes, the camera and the UI scale.
	/// </summary>
	public static void loadOptionsData()
	{
		if (!File.Exists(optionsPath))
			return;
		optionsData o = JsonUtility.FromJson<optionsData>(File.ReadAllText(optionsPath));

		options.moveLeft = o.moveLeft;
		options.moveRight = o.moveRight;
		options.moveUp = o.moveUp;
		options.moveDown = o.moveDown;
		options.secondarymoveLeft = o.secondarymoveLeft;
		options.secondarymoveRight = o.secondarymoveRight;
		options.secondarymoveUp = o.secondarymoveUp;
		options.secondarymoveDown = o.secondarymoveDown;
		options.zoom = o.zoom;
		options.downLayer = o.downLayer;
		options.upLayer = o.upLayer;
		options.secondarydownLayer = o.secondarydownLayer;
		options.secondaryupLayer = o.secondaryupLayer;
		options.homeKey = o.homeKey;
		options.pause = o.pause;
		options.speedup = o.speedup;
		options.slowdown = o.slowdown;
		options.buildkey = o.buildkey;
		options.salvagekey = o.salvagekey;
		options.cancelkey = o.cancelkey;
		options.rotateKey = o.rotateKey;
		options.toggleTradeAirlock = o.toggleTradeAirlock;

		options.masterVolume = o.masterVolume;
		options.soundVolume = o.soundVolume;
		options.musicVolume = o.musicVolume;
		options.cameraSensitivity = o.cameraSensitivity;
		options.UIScale = o.UIscale;
		options.resolutionSetting = o.resolution;
		options.fullscreen = o.fullscreen;
		options.simplerPathfinding = o.simplePaths;
		options.self.customWidth.text = o.customWidth.ToString();
		options.self.customHeight.text = o.customHeight.ToString();
	}

	public static void saveOptionsData()
	{
		optionsData o = new optionsData();

		o.moveLeft = options.moveLeft;
		o.moveRight = options.moveRight;
		o.moveUp = options.moveUp;
		o.moveDown = options.moveDown;
		o.secondarymoveLeft = options.secondarymoveLeft;
		o.secondarymoveRight = options.secondarymoveRight;
		o.secondarymoveUp = options.secondarymoveUp;
		o.secondarymoveDown = options.secondarymoveDown;
		o.zoom = options.zoom;
		o.downLayer = options.downLayer;
		o.upLayer = options.upLayer;
		o.secondarydownLayer = options.secondarydownLayer;
		o.secondaryupLayer = options.secondaryupLayer;
		o.homeKey = options.homeKey;
		o.pause = options.pause;
		o.speedup = options.speedup;
		o.slowdown = options.slowdown;
		o.buildkey = options.buildkey;
		o.salvagekey = options.salvagekey;
		o.cancelkey = options.cancelkey;
		o.rotateKey = options.rotateKey;
		o.toggleTradeAirlock = options.toggleTradeAirlock;

		o.masterVolume = options.masterVolume;
		o.soundVolume = options.soundVolume;
		o.musicVolume = options.musicVolume;
		o.cameraSensitivity = options.cameraSensitivity;
		o.UIscale = options.UIScale;
		o.resolution = options.resolutionSetting;
		o.fullscreen = options.fullscreen;
		o.simplePaths = options.simplerPathfinding;
		// A field that does not hold a number keeps the record's default size.
		int w, h;
		if (Int32.TryParse(options.self.customWidth.text, out w))
			o.customWidth = w;
		if (Int32.TryParse(options.self.customHeight.text, out h))
			o.customHeight = h;

		File.WriteAllText(optionsPath, JsonUtility.ToJson(o));
	}
}
