/*
 * Drives a fresh game through Play and Scenes commands and checks the game's static state
 * directly. That state includes the cellID and itemID grids indexed [z, x, y], meeple.jobs,
 * inventory.inv and the builder's view. Build tests compare queued jobs and charged minerals; crew
 * tests speed time up and wait with Play.Until for a needs meter or a grid cell to change. The
 * camera and mining tests steer the view layer with key commands before clicking.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Building by click, the crew's work and needs, the camera's layers, and asteroid mining, in a new
/// game's station (floor 28..38 x 28..37 on layer 15 inside a hull ring; time starts paused).
/// </summary>
public class BuildAndCrewTests
{
	static playerBuilder pb { get { return playerBuilder.self; } }

	static void Key(string key)
	{
		// An empty reply from Scenes.Command is taken as success; any other text fails the test.
		Assert.Equal("", Scenes.Command("key " + key));
	}

	[Fact]
	public void BuildingQueuesChargedJobsCancelRefundsAndSandboxPlacesAtOnce()
	{
		Play.NewGame();
		int[] start = (int[])inventory.inv.Clone();
		Play.Click("Floor");
		Play.ClickCell(26, 30);
		Play.Click("Table");
		Play.ClickCell(33, 33);
		job tile = meeple.jobs.Single(j => j.pos.x == 26);
		job table = meeple.jobs.Single(j => j.pos.x == 33);
		// The job fields as these asserts fix them: a floor tile has newCellType 0 and newCell 1,
		// while the table has newCellType 1 and newCell 4. Both have role 2.
		Assert.Equal(new[] { 0, 1, 2 }, new[] { tile.newCellType, tile.newCell, tile.role });
		Assert.Equal(new[] { 1, 4, 2 }, new[] { table.newCellType, table.newCell, table.role });
		// Each queued build is charged at once from mineral 0: the recipe row is the new cell's id
		// (1 for the floor, 4 for the table).
		Assert.Equal(start[0] - builderUI.tileRecipes[1, 0] - builderUI.itemRecipes[4, 0], inventory.inv[0]);
		Play.Click("CancelJobs");
		Play.ClickCell(26, 30);
		Play.ClickCell(33, 33);
		Assert.Empty(meeple.jobs);
		// Cancelling both jobs must restore the exact starting inventory, every mineral included.
		Assert.Equal(start, inventory.inv);
		Play.Sandbox();
		Play.Click("Floor");
		Play.ClickCell(26, 30);
		Play.Click("Table");
		Play.ClickCell(33, 33);
		// In sandbox mode the same clicks write the grids at once instead of queuing jobs.
		Assert.Equal(1, playerBuilder.cellID[15, 26, 30]);
		Assert.Equal(4, playerBuilder.itemID[15, 33, 33]);
		// salvage takes the item before the floor under it, as a crew member's job does
		Play.Click("Salvage");
		Play.ClickCell(33, 33);
		Assert.Equal(new[] { 1, 0 }, new[] { playerBuilder.cellID[15, 33, 33], playerBuilder.itemID[15, 33, 33] });
		Assert.Empty(meeple.jobs);
		// an airlock door placed on open space has no tile to redraw
		Play.NoException(() => Play.Place("AirlockIn", 26, 26));
		Assert.Equal(2, playerBuilder.itemID[15, 26, 26]);
	}

	[Fact]
	public void BuildClickAfterAnAsteroidWasShownOrdersOnlyTheBuild()
	{
		Play.NewGame();
		// A cellID above 4 is what the mining test treats as asteroid rock; pointing at it sets
		// showingAsteroid, and the build click after it must not also queue mining.
		playerBuilder.cellID[15, 20, 20] = 5;
		Play.Point(20, 20);
		Assert.True(pb.showingAsteroid);
		Play.Place("Floor", 26, 30);
		Assert.Equal(new[] { 0, 1 }, new[] { meeple.jobs.Single().newCellType, meeple.jobs.Single().newCell });
	}

	[Fact]
	public void SalvageKeyOverAnAsteroidOrdersOnlyTheSalvage()
	{
		Play.NewGame();
		playerBuilder.cellID[15, 20, 20] = 5;
		Play.Point(20, 20);
		Key("V");
		Play.ClickCell(27, 30);
		// A salvage job shows newCellType 2, unlike the tile (0) and item (1) jobs.
		Assert.Equal(2, meeple.jobs.Single().newCellType);
	}

	[Fact]
	public void SalvageClickOffTheMapDoesNothing()
	{
		Play.NewGame();
		// A hundred presses of A pan the view far enough that mouse 100 100 lies off the grid,
		// which the next asserts confirm before clicking.
		for (int i = 0; i < 100; i++) Key("A");
		Play.Click("Salvage");
		Assert.Equal("", Scenes.Command("mouse 100 100"));
		Assert.False(playerBuilder.cellInRange(pb.p));
		int[,,] cells = (int[,,])playerBuilder.cellID.Clone();
		Play.NoException(() => Key("Mouse0"));
		// The whole grid is compared with its copy, so any write anywhere fails.
		Assert.Equal(cells, playerBuilder.cellID);
		Assert.Empty(meeple.jobs);
	}

	[Fact]
	public void FloorToolOverTheMapsEdgeRunsWithoutAnException()
	{
		Play.NewGame();
		Play.Click("Floor");
		Play.Point(1, 30);
		// Moving from column 1 to column 0 with the floor tool must not throw at the grid's edge.
		Play.NoException(() => Play.Point(0, 30));
	}

	[Fact]
	public void BuilderBuildsRotatedItemAndSalvageRefundsEightyPercent()
	{
		Play.NewGame();
		Play.Place("FoodUnit", 33, 33, 1);
		Assert.Equal(1, meeple.jobs.Single().rotation);
		Play.Click("Salvage");
		Play.ClickCell(32, 37);
		int[] before = (int[])inventory.inv.Clone();
		Play.Click("Speed3");
		// The wait ends only when the food unit stands at (33,33) and the salvaged bed at (32,37)
		// is gone.
		Play.Until(() => playerBuilder.itemID[15, 33, 33] == 16 && playerBuilder.itemID[15, 32, 37] == 0, 300);
		// turned once, the food unit's part is on +y instead of -x
		Assert.Equal(17, playerBuilder.itemID[15, 33, 34]);
		Assert.Equal(0, playerBuilder.itemID[15, 32, 33]);
		// the bed cost 2 of mineral 0 and 1 of mineral 2: 80 % of each, rounded down
		Assert.Equal(before[0] + 1, inventory.inv[0]);
		Assert.Equal(before[2], inventory.inv[2]);
		// No role-2 job may remain once both jobs are done.
		Assert.Empty(meeple.jobs.Where(j => j.role == 2));
	}

	[Fact]
	public void JanitorCleansTheWaste()
	{
		Play.NewGame();
		Play.Sandbox();
		Play.Point(35, 35);
		Key("Alpha5");
		Key("P");
		List<job> waste = meeple.jobs.Where(j => j.role == 5).ToList();
		Assert.Equal(6, waste.Count);
		Play.Click("Speed3");
		// The wait watches those same six job objects, so waste jobs made later do not hold it up.
		Play.Until(() => !waste.Any(meeple.jobs.Contains), 300);
	}

	[Fact]
	public void BotanistGrowsAndStoresFood()
	{
		Play.NewGame();
		Play.Sandbox();
		Play.Click("PlantingBay");
		Play.ClickCell(36, 34);
		Play.ClickCell(36, 32);
		Play.Click("FoodDispenser");
		Play.ClickCell(34, 35);
		// Three role-6 jobs: one for each planting bay and one for the dispenser.
		Assert.Equal(3, meeple.jobs.Count(j => j.role == 6));
		Play.Click("Speed3");
		Play.Until(() => playerBuilder.storedFood[15, 34, 35] > 0, 600);
	}

	[Fact]
	public void CrewEatSleepAndSuffocate()
	{
		Play.NewGame();
		meeple eater = null, sleeper = null;
		Play.Click("Speed3");
		// a crew member falls hungry after about 155 s and tired after about 400 s
		Play.Until(() => (eater = meeple.meeps.FirstOrDefault(m => m.hunger < 70)) != null, 200);
		// Hunger rising past 90 shows the crew member ate.
		Play.Until(() => eater.hunger > 90, 120);
		Play.Until(() => (sleeper = meeple.meeps.FirstOrDefault(m => m.tiredness < 20)) != null, 400);
		Play.Until(() => sleeper.tiredness > 50, 120);
		// Once rested, the sleeper must stand on a cell holding item 6.
		Assert.Equal(6, playerBuilder.itemID[15, sleeper.p.x, sleeper.p.y]);
		// a crew member put on the hull, outside every room, has no air
		List<meeple> crew = meeple.meeps.ToList();
		Play.Sandbox();
		Play.Point(27, 30);
		Key("Alpha1");
		Engine.Run(8);
		// The new crew member is the only one not in the snapshot taken before the key press.
		meeple outside = meeple.meeps.Except(crew).Single();
		Assert.True(outside.oxygen < 7);
		Assert.True(outside.happiness < 100);
		Assert.Contains("-1 dizzy from low oxygen", outside.moodReasons);
	}

	[Fact]
	public void LayerKeysHomeAndFollowingMoveTheView()
	{
		Play.NewGame();
		Key("Comma");
		Assert.Equal(16, pb.p.z);
		Key("Period");
		Assert.Equal(15, pb.p.z);
		// Twenty presses from layer 15 end at 31, so the layer stops there instead of reaching 35.
		for (int i = 0; i < 20; i++) Key("Comma");
		Assert.Equal(31, pb.p.z);
		Key("H");
		Assert.Equal(15, pb.p.z);
		Vector3 home = playerBuilder.getCellPosition(31, 31, 15);
		// Home puts the camera's x and y on cell (31,31) of layer 15.
		Assert.Equal(new Vector2(home.x, home.y), (Vector2)Camera.main.transform.position);
		// a floor above the hull is built from space: the builder the view follows takes the view up
		Play.Click("Floor");
		Key("Comma");
		Play.ClickCell(33, 27);
		Key("Period");
		Play.Click("StopPlacing");
		Play.Click("Speed3");
		Play.Until(() => meeple.jobs[0].assigned > 0, 30);
		// currentJob holds an index into meeple.jobs, so 0 picks the builder assigned to jobs[0].
		meeple builder = meeple.meeps.Single(m => m.currentJob == 0);
		Engine.Hover(builder.gameObject);
		Engine.Click(builder.gameObject);
		Assert.True(pb.camFollow);
		Play.Until(() => builder.p.z != 15, 120);
		Engine.Frame();
		// One frame after the builder leaves layer 15, the followed view is on the builder's
		// layer.
		Assert.Equal(builder.p.z, pb.p.z);
	}

	[Fact]
	public void ClickingAShownAsteroidQueuesMiningThatGivesItsMineral()
	{
		Play.NewGame();
		// The mineral given by a rock's cellID: ids 6, 7 and 8 give minerals 2, 1 and 3. Id 5
		// gives mineral 0, and ids up to 4 are never chosen.
		int[] mineral = { 0, 0, 0, 0, 0, 0, 2, 1, 3 };
		cord rock = new cord(0, 0, 0);
		int best = int.MaxValue;
		// The nearest rock to (33,33,15) by summed axis distance is found; on a tie the first
		// found is kept, since the test is strict.
		for (int z = 0; z < 32; z++) for (int x = 1; x < 63; x++) for (int y = 1; y < 63; y++)
		{
			int d = System.Math.Abs(x - 33) + System.Math.Abs(y - 33) + System.Math.Abs(z - 15);
			if (playerBuilder.cellID[z, x, y] > 4 && d < best) { best = d; rock = new cord(x, y, z); }
		}
		int id = playerBuilder.cellID[rock.z, rock.x, rock.y];
		while (pb.p.z < rock.z) Key("Comma");
		while (pb.p.z > rock.z) Key("Period");
		Play.Point(rock.x, rock.y);
		Assert.True(pb.showingAsteroid);
		Play.ClickCell(rock.x, rock.y);
		Assert.Contains(meeple.jobs, j => cord.same(j.pos, rock));
		// Every queued job, not only the one on the clicked cell, must be mining (role 1,
		// newCellType 2) on a cell of the same rock id.
		Assert.All(meeple.jobs, j => Assert.Equal(new[] { 1, 2, id }, new[] { j.role, j.newCellType, playerBuilder.cellID[j.pos.z, j.pos.x, j.pos.y] }));
		int before = inventory.inv[mineral[id]];
		Play.Click("Speed3");
		// The mined rock must add at least ten of its mineral.
		Play.Until(() => inventory.inv[mineral[id]] >= before + 10, 600);
	}
}

