using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Slips that gave wrong results in a running station: tile sprites, removing items, breaches,
/// rooms, the hover readouts and high power after a save, splitting a room, rooms on the grid's
/// edges, air through and around a bulkhead, joining fuel lines and circuits, scrap, salvaging hull,
/// the power readout, meteors and camera follow, crew drawn where they walk, and the light path.
/// </summary>
public class StationSlipsTests
{
	/// <summary>
	/// Places (type 0 tile, 1 item) or salvages (2) as a crew member finishing the job does.
	/// </summary>
	static void Build(int newCellType, int newCell, params cord[] at)
	{
		foreach (cord c in at) playerBuilder.self.changeCell(new job(c, 0, 0, newCell, newCellType, 0));
	}

	/// <summary>
	/// A solar hull cell of the new station's circuit, with nothing on it.
	/// </summary>
	static cord PoweredHull()
	{
		return Enumerable.Range(0, 64 * 64).Select(n => new cord(n / 64, n % 64, 15)).First(c => playerBuilder.cellID[15, c.x, c.y] == 4 && playerBuilder.circuitID[15, c.x, c.y] != 0 && playerBuilder.itemID[15, c.x, c.y] == 0);
	}

	[Fact]
	public void SpriteJoinsFloorsOnAllFourSidesWithAFloorAbove()
	{
		Play.NewGame();
		// up, left, SE and NW neighbours and the cell above, nothing at down; the middle is built last
		Build(0, 1, new cord(31, 30, 5), new cord(30, 31, 5), new cord(30, 29, 5), new cord(29, 30, 5), new cord(30, 30, 6), new cord(30, 30, 5));
		Assert.Same(sprites.tilesheet[1, 119], playerBuilder.tileRens[5, 30, 30].sprite);
	}

	[Fact]
	public void RemovingALabAPlantingBayAndAShieldGeneratorUndoesWhatPlacingThemDid()
	{
		Play.NewGame();
		cord lab = new cord(20, 20, 5), bay = new cord(26, 20, 5), gen1 = new cord(32, 20, 5), gen2 = new cord(38, 20, 5);
		Build(1, 26, lab);
		Assert.Contains(builderUI.researchers, c => playerBuilder.itemID[c.z, c.x, c.y] == 27);
		Build(2, 0, lab);
		Assert.Empty(builderUI.researchers);

		meeple.jobs.Clear();
		Build(1, 23, bay);
		job other = new job(new cord(26, 26, 5), 0, 10, 1, 1, 0);
		meeple.jobs.Add(other);
		meeple.meeps[0].currentJob = 1;
		Build(2, 0, bay);
		Assert.Equal(0, meeple.meeps[0].currentJob);
		Assert.Same(other, Assert.Single(meeple.jobs));

		Build(1, 30, gen1, gen2);
		Build(2, 0, gen1);
		Assert.Equal(100, playerBuilder.shieldPowerMax);
	}

	[Fact]
	public void BreachFlingsEveryUnsuitedCrewMemberBesideItAndBreaksATileWithAJob()
	{
		Play.NewGame();
		cord tile = meeple.meeps[0].p;
		meeple.meeps[1].p = new cord(tile, 1, 0, 0);
		meeple.jobs.Clear();
		meeple.jobs.Add(new job(tile, 0, 10, 1, 1, 0));
		Play.NoException(() => playerBuilder.self.meteorHit(tile));

		Assert.DoesNotContain(meeple.meeps, m => cord.sameOrAdjacentOrDiagonal(m.p, tile));
		Assert.Equal(0, playerBuilder.cellID[tile.z, tile.x, tile.y]);
		Assert.Empty(meeple.jobs);
	}

	[Fact]
	public void RoomFlagsMatchTheRoomsAfterASaveAndALoad()
	{
		Play.NewGame();
		Play.Save("Slips");
		Assert.Equal(playerBuilder.rooms.Count, playerBuilder.roomIsBreached.Count);
		Play.Load("Slips");

		Assert.True(playerBuilder.rooms.Count > 1);
		Assert.Equal(playerBuilder.rooms.Count, playerBuilder.roomIsBreached.Count);
		Assert.Equal(playerBuilder.rooms.Count, playerBuilder.roomIsRecreational.Count);
	}

	[Fact]
	public void PowerReadoutComesBackOverTheSameCircuitAfterATool()
	{
		Play.NewGame();
		playerBuilder pb = playerBuilder.self;
		cord wire = Enumerable.Range(0, 64 * 64).Select(n => new cord(n / 64, n % 64, pb.p.z)).First(c => playerBuilder.circuitID[c.z, c.x, c.y] != 0);
		Vector3 w = playerBuilder.getCellPosition(wire.x, wire.y, wire.z);
		Camera cam = Camera.main;
		float unit = 2 * cam.orthographicSize / Screen.height;
		Assert.Equal("", Scenes.Command("mouse " + ((w.x - cam.transform.position.x) / unit + Screen.width / 2f) + " " + ((w.y - cam.transform.position.y) / unit + Screen.height / 2f)));
		Engine.Frame();
		Assert.True(cord.same(wire, pb.p));
		GameObject powerInfo = builderUI.self.powerInfo;
		Assert.True(powerInfo.activeSelf);

		Play.Click("Floor");
		Engine.Frame();
		Assert.False(powerInfo.activeSelf);
		Play.Click("StopPlacing");
		Play.Point(wire.x, wire.y);
		Engine.Frame();
		Assert.True(powerInfo.activeSelf);
	}

	[Fact]
	public void ClicksAndKeysStillActAfterASaveRenumbersTheRoomAndCircuitUnderThePointer()
	{
		Play.NewGame();
		Play.Sandbox();
		// a layer up, the menu button lies over open space, where the pointer rests while saving
		Scenes.Command("key Comma");
		Assert.Equal("", Scenes.Command("hover Menu"));
		cord under = playerBuilder.self.p;
		// the middle power grate, under the button, joins two rooms and two circuits: the save
		// renumbers them
		Play.Place("PowerGrate", under.x - 1, under.y);
		Play.ClickCell(under.x + 1, under.y);
		Play.ClickCell(under.x, under.y);
		Play.Click("StopPlacing");
		Play.NoException(() =>
		{
			Play.Save("Hover");
			Play.Click("Speed1");
			Scenes.Command("key Space");
		});
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void TransformerGoesOnMakingHighPowerAfterASave()
	{
		Play.NewGame();
		cord hull = PoweredHull(), wire = new cord(20, 20, 15);
		// a large wire laid and salvaged leaves a gap in the high circuits' numbers
		Build(1, 29, wire);
		Build(2, 0, wire);
		Build(1, 28, hull);
		Play.Click("Speed3");
		System.Func<int> high = () => playerBuilder.highCircuitPower[playerBuilder.highCircuitID[hull.z, hull.x, hull.y]];
		Play.Until(() => high() > 0, 60);
		// the save comes in the middle of a conversion cycle
		Engine.Run(0.6f);
		Play.Save("High");
		int saved = high();
		Play.Until(() => high() > saved, 60);
	}

	[Fact]
	public void SalvagingAFloorThatSplitsAFullRoomLeavesEachPartAtAHundredPercent()
	{
		Play.NewGame();
		Build(0, 1, new cord(20, 20, 15), new cord(21, 20, 15), new cord(22, 20, 15));
		playerBuilder.roomOxygen[playerBuilder.roomID[15, 20, 20]] = 30;
		Build(2, 0, new cord(21, 20, 15));
		Play.Point(22, 20);
		Engine.Frame();
		Assert.Equal("100%", builderUI.self.roomOxygentxt.text);
	}

	[Fact]
	public void FloorAndBulkheadComeAndGoOnTheGridsEdges()
	{
		Play.NewGame();
		foreach (cord c in new[] { new cord(30, 30, 31), new cord(30, 30, 0), new cord(0, 30, 15) })
		{
			Build(0, 1, c);
			Build(2, 0, c);
			Build(0, 1, c);
			Build(1, 1, c);
			Build(2, 0, c);
			Build(2, 0, c);
			Assert.Equal(new[] { 0, 0, 0 }, new[] { playerBuilder.cellID[c.z, c.x, c.y], playerBuilder.itemID[c.z, c.x, c.y], playerBuilder.roomID[c.z, c.x, c.y] });
		}
	}

	[Fact]
	public void ABulkheadLeavesNoRoomWithMoreAirThanItsCellsHold()
	{
		Play.NewGame();
		// on the hull beside the main room it stands in no room and splits none
		int main = playerBuilder.roomID[15, 33, 30], air = playerBuilder.roomOxygen[main];
		Build(1, 1, new cord(39, 30, 15));
		Assert.Equal(air, playerBuilder.roomOxygen[main]);
		// across a full corridor, the room of the cell it stands on keeps only that cell's share
		Build(0, 1, new cord(20, 20, 5), new cord(21, 20, 5), new cord(22, 20, 5));
		playerBuilder.roomOxygen[playerBuilder.roomID[5, 20, 20]] = 30;
		Build(1, 1, new cord(21, 20, 5));
		Assert.All(Enumerable.Range(1, playerBuilder.rooms.Count - 1), r => Assert.InRange(playerBuilder.roomOxygen[r], 0, playerBuilder.rooms[r].Count * 10));
	}

	[Fact]
	public void JoinedFuelLinesAndCircuitsKeepWhatBothHeld()
	{
		Play.NewGame();
		Build(0, 1, new cord(20, 20, 5), new cord(21, 20, 5), new cord(22, 20, 5), new cord(20, 22, 5), new cord(21, 22, 5), new cord(22, 22, 5));
		Build(1, 34, new cord(20, 20, 5), new cord(22, 20, 5));
		Build(1, 20, new cord(20, 22, 5), new cord(22, 22, 5));
		playerBuilder.fuelAmount[playerBuilder.fuellineID[5, 20, 20]] = playerBuilder.fuelAmount[playerBuilder.fuellineID[5, 22, 20]] = 100;
		playerBuilder.circuitPower[playerBuilder.circuitID[5, 20, 22]] = playerBuilder.circuitPower[playerBuilder.circuitID[5, 22, 22]] = 50;
		// a fuel line and a wire between the two
		Build(1, 35, new cord(21, 20, 5));
		Build(1, 21, new cord(21, 22, 5));
		Assert.Equal(200, playerBuilder.fuelAmount[playerBuilder.fuellineID[5, 21, 20]]);
		Assert.Equal(100, playerBuilder.circuitPower[playerBuilder.circuitID[5, 21, 22]]);
	}

	[Fact]
	public void ScrapLandsOnTheVeinsLayers()
	{
		Engine.Reset();
		dataController.resetCurrentGameData();
		terrainGenerator.generateScrap();
		gameData d = dataController.data;
		Assert.NotEmpty(d.cellzcord);
		// layers 14 to 21, give or take the jitter and the pieces' own depth
		Assert.All(d.cellzcord, z => Assert.InRange(z, 10, 25));
	}

	[Fact]
	public void OpeningTheAirlockChambersBulkheadKeepsTheAir()
	{
		Play.NewGame();
		// the bulkhead at (33, 27) joins the main room to the chamber beyond it
		int main = playerBuilder.roomID[15, 33, 28], chamber = playerBuilder.roomID[15, 33, 26];
		playerBuilder.roomOxygen[chamber] = 0;
		int air = playerBuilder.roomOxygen[main];
		playerBuilder.animateItem(33, 27, 15);
		Assert.True(playerBuilder.roomOxygen[main] + playerBuilder.roomOxygen[chamber] >= air - 2);
	}

	[Fact]
	public void SalvagedHullCellLeavesItsCircuit()
	{
		Play.NewGame();
		cord hull = PoweredHull();
		Build(2, 0, hull);
		Assert.Equal(0, playerBuilder.circuitID[hull.z, hull.x, hull.y]);
	}

	[Fact]
	public void SolarHullScrapOnTheMapsEdgeRunsWithoutAnException()
	{
		Play.NewGame();
		playerBuilder.cellID[15, 0, 30] = 4;
		Play.Save("Edge");
		Play.Load("Edge");
		Play.NoException(() =>
		{
			Play.Click("Speed1");
			Engine.Run(1);
		});
	}

	[Fact]
	public void MeteorsReachTheLastCellOfTheLastRoomAndFollowStopsWhenTheCrewMemberIsGone()
	{
		Play.NewGame();
		playerBuilder pb = playerBuilder.self;
		pb.camFollow = true;
		pb.camFollowID = meeple.meeps.Count;
		Engine.Frame();
		Assert.False(pb.camFollow);

		Build(0, 1, new cord(30, 30, 5), new cord(30, 31, 5));
		List<cord> room = playerBuilder.rooms[playerBuilder.rooms.Count - 1];
		Assert.Equal(2, room.Count);
		Vector3 target = playerBuilder.getCellPosition(room[1].x, room[1].y, room[1].z) - new Vector3(0, 0, 0.1f);
		Vector3 first = Vector3.Lerp(target + new Vector3(-8, 8, 0), target, 1 / 20f);
		// paused, meteors hang where they appear; the sandbox key drops one a press
		builderUI.self.setSpeed(0);
		pb.toggleJobTasking();
		for (int i = 0; i < 100; i++) Scenes.Command("key Alpha0");
		Assert.Contains(Engine.SceneObjects(), g => g.name == "Meteor(Clone)" && Vector2.Distance(g.transform.position, first) < 0.001f);
	}

	[Fact]
	public void CrewAreDrawnOnTheCellTheyWalkedTo()
	{
		Play.NewGame();
		meeple m = meeple.meeps[0];
		cord from = m.p;
		m.move();
		Play.Click("Speed1");
		Play.Until(() => !m.inAction, 10);
		Assert.False(cord.same(from, m.p));
		Vector3 cell = playerBuilder.getCellPosition(m.p.x, m.p.y, m.p.z);
		Assert.True(Vector2.Distance(cell, m.transform.position) < 0.01f);
	}

	[Fact]
	public void LightPathClimbsBetweenLayersOnlyThroughClimbableTiles()
	{
		dataController.resetCurrentGameData();
		cord low = new cord(20, 20, 3), high = new cord(20, 20, 4);
		playerBuilder.cellID[3, 20, 20] = playerBuilder.cellID[4, 20, 20] = 1;
		Assert.Empty(pathfinding.getLightPath(low, high, true));
		playerBuilder.cellID[3, 20, 20] = playerBuilder.cellID[4, 20, 20] = 2;
		Assert.NotEmpty(pathfinding.getLightPath(low, high, true));
	}
}
