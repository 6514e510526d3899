using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Events in a running station, driven as a player drives them: loading a save, meteor strikes,
/// shields, trading with a docked ship and refinery requests.
/// </summary>
public class StationEventsTests
{
	const int Z = 15;

	/// <summary>
	/// The cells that the meteors now in the air are falling onto (the loaded game starts paused, so
	/// they hang where they appear, a twentieth of the way down).
	/// </summary>
	static List<cord> MeteorTargets()
	{
		List<cord> cells = Enumerable.Range(0, 64 * 64).Select(n => new cord(n / 64, n % 64, Z)).ToList();
		return Engine.SceneObjects().Where(g => g.name == "Meteor(Clone)").Select(g =>
		{
			Vector3 target = g.transform.position + new Vector3(8, -8, 0) * 0.95f;
			return cells.First(c => Vector2.Distance(playerBuilder.getCellPosition(c.x, c.y, c.z), target) < 0.01f);
		}).ToList();
	}

	[Fact]
	public void SavedStationLoadsFromTheTitle()
	{
		Play.NewGame();
		Play.Sandbox();
		Play.Place("Bed", 33, 33);
		Assert.Equal(6, playerBuilder.itemID[Z, 33, 33]);
		int credits = builderUI.credits;
		string[] crew = meeple.meeps.Select(m => m.meepName).ToArray();
		Play.Save("Mine");
		Play.Place("Bed", 33, 33);
		Scenes.Command("key H");
		Assert.Equal(0, playerBuilder.itemID[Z, 33, 33]);
		Assert.NotEqual(credits, builderUI.credits);

		Play.Click("Menu");
		Play.Click("QuitToTitle");
		Play.Click("Play");
		Play.Click("Singleplayer");
		Play.Click("LoadGameMenu");
		Play.Click("Mine");
		Play.Click("LoadGame");
		Play.Until(() => playerBuilder.self != null && !playerBuilder.self.loading);

		Assert.Equal(6, playerBuilder.itemID[Z, 33, 33]);
		Assert.Equal(credits, builderUI.credits);
		Assert.Equal(crew, meeple.meeps.Select(m => m.meepName));
	}

	[Fact]
	public void MeteorBreaksTheRoomCellItFallsOnAndVentsTheRoom()
	{
		Play.NewGame();
		Play.Sandbox();
		Scenes.Command("key Alpha0");
		cord hit = Assert.Single(MeteorTargets());
		int room = playerBuilder.roomID[hit.z, hit.x, hit.y];
		Assert.NotEqual(0, room);
		List<cord> cells = new List<cord>(playerBuilder.rooms[room]);
		Assert.True(playerBuilder.roomOxygen[room] > 0);

		Play.Click("Speed1");
		Play.Until(() => playerBuilder.cellID[hit.z, hit.x, hit.y] == 0, 2);
		Engine.Run(1);
		// what is left of the room has lost its air
		int left = cells.Where(c => playerBuilder.cellID[c.z, c.x, c.y] != 0).GroupBy(c => playerBuilder.roomID[c.z, c.x, c.y]).OrderByDescending(g => g.Count()).First().Key;
		Assert.True(playerBuilder.roomIsBreached[left]);
		Assert.Equal(0, playerBuilder.roomOxygen[left]);

		// a save renumbers the rooms and a load rebuilds them: the holed room stays breached
		cord kept = cells.First(c => playerBuilder.roomID[c.z, c.x, c.y] == left);
		Play.Save("Holed");
		Assert.True(playerBuilder.roomIsBreached[playerBuilder.roomID[kept.z, kept.x, kept.y]]);
		Play.Load("Holed");
		Assert.True(playerBuilder.roomIsBreached[playerBuilder.roomID[kept.z, kept.x, kept.y]]);
	}

	[Fact]
	public void ShieldGeneratorOnAPoweredHighCircuitChargesTheShieldsThatStopAMeteor()
	{
		Play.NewGame();
		Play.Click("Speed3");
		Play.Sandbox();
		// a transformer against the hull's circuit feeds the generator's high circuit
		Play.Place("Transformer", 28, 33);
		Play.Place("ShieldGenerator", 29, 33, 1);
		Assert.Equal(33, playerBuilder.itemID[Z, 30, 34]);
		Assert.Equal(0, playerBuilder.shieldPower);
		Engine.Run(30);
		Assert.InRange(playerBuilder.shieldPower, 1, playerBuilder.shieldPowerMax);

		// with 5 in hand the shields stop a meteor and spend them
		Play.Until(() => playerBuilder.shieldPower >= 5, 60);
		Scenes.Command("key Space");
		Scenes.Command("key Alpha0");
		cord hit = Assert.Single(MeteorTargets());
		int charge = playerBuilder.shieldPower;
		Scenes.Command("key Space");
		Engine.Run(2);
		Assert.NotEqual(0, playerBuilder.cellID[hit.z, hit.x, hit.y]);
		// the generator may add one meanwhile
		Assert.InRange(playerBuilder.shieldPower, charge - 5, charge - 4);
	}

	[Fact]
	public void BuyingFromADockedShipMovesAResourceAndItsPrice()
	{
		Play.NewGame();
		Play.Click("Speed3");
		cord airlock = playerBuilder.airlocks[0];
		Play.Point(airlock.x, airlock.y);
		Scenes.Command("key T");
		Play.Until(() => trader.ships.Count > 0 && trader.ships[0].canTrade, 200);
		tradeShip ship = trader.ships[0];
		Engine.Click(ship.gameObject);
		Engine.Frame();
		int ore = inventory.inv[0], stock = ship.res[0], credits = builderUI.credits, shipCredits = ship.credits;

		Play.Click("Buy0");
		Assert.Equal(ore + 1, inventory.inv[0]);
		Assert.Equal(stock - 1, ship.res[0]);
		Assert.Equal(credits - builderUI.resourcePrices[0], builderUI.credits);
		Assert.Equal(shipCredits + builderUI.resourcePrices[0], ship.credits);
		Play.Click("CloseTrade");
		Assert.False(tradeShip.trading);
	}

	[Fact]
	public void RefineryRequestBecomesAProductInTheInventory()
	{
		Play.NewGame();
		Play.Click("Speed3");
		int ore = inventory.inv[0];
		Play.Click("RefineryMenuButton");
		Play.Click("Request4");
		Assert.Equal(ore - builderUI.mineralRecipes[4, 0], inventory.inv[0]);
		// a request shows its ticket, and cancelling it before a refiner takes it gives the ores back
		ticket t = Assert.Single(inventory.self.tickets);
		Play.Click("Cancel");
		Assert.Empty(inventory.self.tickets);
		Assert.Equal(0, builderUI.refineryRequest[4]);
		Assert.Equal(ore, inventory.inv[0]);
		Assert.True(t == null);

		Play.Sandbox();
		// against the hull, so on its circuit; the refiner works it
		Play.Place("Refinery", 28, 32, 2);
		Assert.Equal(15, playerBuilder.itemID[Z, 29, 32]);
		Play.Click("Request4");
		Play.Until(() => inventory.inv[4] == 1, 60);
		Assert.Equal(0, builderUI.refineryRequest[4]);
		Assert.Equal(0, builderUI.assignedRequests[4]);
	}
}
