using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Slips that gave wrong results in crew choices, storage, traders, the options slider and the
/// save menu, each shown through the game as the player runs it.
/// </summary>
public class CrewTraderSlipsTests
{
	static int Logged(string line)
	{
		return runTimeLog.lines.Count(l => l.txt.text == line);
	}

	/// <summary>
	/// A floor cell of the station with nobody on it, no item on it or on its four neighbours.
	/// </summary>
	static cord FreeFloor()
	{
		int z = playerBuilder.airlocks[0].z;
		for (int x = 17; x < 47; x++)
			for (int y = 17; y < 47; y++)
				if (new[] { new cord(x, y, z), new cord(x + 1, y, z), new cord(x - 1, y, z), new cord(x, y + 1, z), new cord(x, y - 1, z) }.All(c => playerBuilder.cellID[z, c.x, c.y] == 1 && playerBuilder.itemID[z, c.x, c.y] == 0)
					&& !meeple.meeps.Any(m => cord.sameOrAdjacentOrDiagonal(m.p, new cord(x, y, z))))
					return new cord(x, y, z);
		throw new InvalidOperationException("no free floor");
	}

	static meeple Spawn(cord p, int role, bool indoors)
	{
		GameObject g = UnityEngine.Object.Instantiate(playerBuilder.self.meeplePrefab, playerBuilder.getCellPosition(p.x, p.y, p.z), Quaternion.identity);
		meeple m = g.GetComponent<meeple>();
		m.p = p;
		m.role = role;
		m.indoors = indoors;
		m.suited = !indoors;
		m.meepName = "Test " + role;
		Engine.Frame();
		return m;
	}

	/// <summary>
	/// The new game's airlock flagged for trade with T, and a second one built on the far wall in
	/// sandbox mode and flagged too.
	/// </summary>
	static void TwoTradeDocks()
	{
		cord a = playerBuilder.airlocks[0];
		int far = a.y + 1;
		while (playerBuilder.cellID[a.z, a.x, far + 1] != 0)
			far++;
		Play.Sandbox();
		Play.Place("AirlockOut", a.x, far, 1);
		Scenes.Command("key T");
		Play.Point(a.x, a.y);
		Scenes.Command("key T");
		Assert.Equal(new[] { true, true }, playerBuilder.tradeDock);
	}

	[Fact]
	public void CrewFindTheReachableSuitRackGiveOrdersWithNothingAffordableAndFlyOutdoors()
	{
		Play.NewGame();
		Play.Click("Speed3");

		// The nearest rack, a deck up, can't be walked to; the miner suits up at the other one.
		meeple miner = meeple.meeps.Single(m => m.role == 1);
		cord above = new cord(miner.p, 0, 0, 1);
		playerBuilder.cellID[above.z, above.x, above.y] = 1;
		playerBuilder.itemID[above.z, above.x, above.y] = 7;
		playerBuilder.suits.Add(above);
		meeple.jobs.Add(new job(new cord(20, 22, miner.p.z), 1, 500, 0, 0, 0));
		Play.Until(() => miner.suited, 30);
		Assert.Equal(0, Logged("dropped task: can't find suitrack"));

		// Hungry and suited indoors, with only that rack left, a crew member waits until a rack
		// is built beside it and takes the suit off there.
		playerBuilder.suits.RemoveAll(c => !cord.same(c, above));
		meeple suited = Spawn(FreeFloor(), 3, true);
		suited.suited = true;
		suited.hunger = 60;
		Engine.Run(5);
		cord rack = new cord(suited.p, 1, 0, 0);
		playerBuilder.itemID[rack.z, rack.x, rack.y] = 7;
		playerBuilder.suits.Add(rack);
		Play.Until(() => !suited.suited, 30);

		// An official at its order spot beside empty floor, with nothing affordable, orders a
		// salvage and goes on acting.
		meeple official = Spawn(FreeFloor(), 7, true);
		for (int i = 0; i < inventory.inv.Length; i++)
			inventory.editItem(i, -inventory.inv[i]);
		official.demandCell = official.p;
		official.mood(-200, "test");
		Play.Until(() => Logged(official.meepName + " gave an order") == 1, 5);
		official.mood(-200, "test");
		Play.Until(() => playerBuilder.cellInRange(official.demandCell), 5);

		// Crew placed outdoors idle in flight.
		Animator anim = Spawn(new cord(20, 20, miner.p.z), 5, false).GetComponent<Animator>();
		Assert.Equal("meepleFlyidleSE", anim.state);
	}

	[Fact]
	public void FullStorageDefersATileRemovalOnceAndReleasesTheEngineer()
	{
		Play.NewGame();
		Play.Click("Speed3");
		inventory.editItem(0, inventory.maxStorage - inventory.storage);
		cord tile = FreeFloor();
		meeple.jobs.Add(new job(tile, 2, 5, 0, 0, 0));

		Play.Until(() => Logged("task cancelled: storage full") > 0, 30);
		Engine.Run(5);

		Assert.Equal(1, Logged("task cancelled: storage full"));
		Assert.Equal(1, playerBuilder.cellID[tile.z, tile.x, tile.y]);
		job j = Assert.Single(meeple.jobs);
		Assert.True(j.suspended);
		Assert.Equal(0, j.assigned);
		Assert.All(meeple.meeps, m => Assert.Equal(-1, m.currentJob));
	}

	[Fact]
	public void HungryCrewPassAFoodUnitWithoutAMealAndAStoreOutOfReachAndBoxedInCrewPushedStillEat()
	{
		Play.NewGame();
		Play.Click("Speed3");
		// The station's food unit (38,29) holds meals; one beside the crew member holds less than
		// a meal, and a nearer one a deck up can't be reached.
		playerBuilder.storedFood[15, 38, 29] = 30;
		cord c = FreeFloor();
		playerBuilder.itemID[c.z, c.x, c.y] = 17;
		playerBuilder.itemRotation[c.z, c.x, c.y] = 0;
		playerBuilder.itemID[c.z, c.x + 1, c.y] = 16;
		playerBuilder.storedFood[c.z, c.x + 1, c.y] = 5;
		playerBuilder.cellID[c.z + 1, c.x - 1, c.y] = 1;
		playerBuilder.itemID[c.z + 1, c.x - 1, c.y] = 16;
		playerBuilder.storedFood[c.z + 1, c.x - 1, c.y] = 20;
		meeple beside = Spawn(new cord(c.x - 1, c.y, c.z), 3, true);

		// Pushed with hull on every side, a crew member stays put.
		cord b = FreeFloor();
		meeple boxed = Spawn(b, 3, true);
		cord[] around = { new cord(b, 1, 0, 0), new cord(b, -1, 0, 0), new cord(b, 0, 1, 0), new cord(b, 0, -1, 0) };
		foreach (cord a in around) playerBuilder.cellID[a.z, a.x, a.y] = 4;
		boxed.move();
		Engine.Frame();
		foreach (cord a in around) playerBuilder.cellID[a.z, a.x, a.y] = 1;

		beside.hunger = 60;
		boxed.hunger = 60;
		Play.Until(() => beside.hunger >= 70 && boxed.hunger >= 70, 60);
	}

	[Fact]
	public void ReloadedTradeShipsKeepTheirCargoAndDoNotPayAgain()
	{
		Play.NewGame();
		Play.Click("Speed3");
		TwoTradeDocks();
		// Rank 3, so each docking brings an officer and two leave the rank one officer short.
		builderUI.renown = builderUI.ranks[2];
		trader.self.forceNewtrader();
		Engine.Frame();
		trader.self.forceNewtrader();
		Play.Until(() => trader.ships.Count == 2 && trader.ships.All(s => s.progress > 800), 60);
		Engine.Frame();
		int[][] cargo = trader.ships.Select(s => (int[])s.res.Clone()).ToArray();
		int credits = builderUI.credits;
		int renown = builderUI.renown;
		int crew = meeple.meeps.Count;

		Play.Save("Traders");
		Play.Load("Traders");
		Play.Until(() => trader.ships.Count == 2 && trader.ships.All(s => s.canTrade));
		Engine.Run(1);

		Assert.Equal(cargo, trader.ships.Select(s => s.res).ToArray());
		Assert.Equal(credits, builderUI.credits);
		Assert.Equal(renown, builderUI.renown);
		Assert.Equal(crew, meeple.meeps.Count);

		// Both docks hold a reloaded ship, so no third ship is sent.
		trader.self.forceNewtrader();
		Engine.Frame();
		Assert.Equal(2, trader.ships.Count(s => s.gameObject.activeSelf));
	}

	[Fact]
	public void SomethingBesideTheAirlockBlocksTheTradeDock()
	{
		Play.NewGame();
		cord airlock = playerBuilder.airlocks[0];
		Play.Point(airlock.x, airlock.y);
		Scenes.Command("key T");
		Assert.True(playerBuilder.tradeDock[0]);
		Scenes.Command("key T");

		// The airlock faces -y: hull on the strip's cell one out and one along.
		playerBuilder.cellID[airlock.z, airlock.x + 1, airlock.y - 1] = 4;
		Scenes.Command("key T");

		Assert.False(playerBuilder.tradeDock[0]);
		Assert.False(trader.isDockable(airlock));
		Assert.Contains(new cord(airlock.x + 1, airlock.y - 1, airlock.z), trader.getCellsBlockingDock(airlock));
	}

	[Fact]
	public void TopRankBringsAnOfficerWithTheNextTrader()
	{
		Play.NewGame();
		Play.Click("Speed3");
		Play.Point(playerBuilder.airlocks[0].x, playerBuilder.airlocks[0].y);
		Scenes.Command("key T");
		builderUI.renown = builderUI.ranks[builderUI.ranks.Length - 1];
		trader.self.forceNewtrader();

		Play.Until(() => meeple.meeps.Any(m => m.role == 7), 60);
	}

	[Fact]
	public void CameraSliderStartsWhereItsDragPutsTheSensitivity()
	{
		Play.Title();
		Play.Click("Options");
		Play.Click("GeneralTab");
		options o = options.self;
		float left = o.camSliderL.position.x;
		float right = o.camSliderR.position.x;
		Assert.Equal(left + 0.7f * (right - left), o.camSlider.position.x, 3);
		Assert.Equal("80%", o.camSensitivityText.text);

		Assert.Equal("", Scenes.Command(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", o.camSlider.position.x, o.camSlider.position.y)));
		Play.Click("CameraSensitivity");
		Engine.Frame();
		Play.Click("CameraSensitivity");

		Assert.Equal(0.4f, options.cameraSensitivity, 3);
		Assert.Equal("80%", o.camSensitivityText.text);
	}

	[Fact]
	public void SavingWithoutANameAsksForOne()
	{
		Play.NewGame();
		Play.Click("Menu");
		Play.Click("Save");
		Play.Click("SaveGame");

		Assert.NotNull(Engine.Find("NullNameSave"));
		Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "[MSSAVE]*"));
	}
}
