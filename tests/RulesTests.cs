using UnityEngine;
using Xunit;

/// <summary>
/// The station's rules as a player meets them on the starting station (layer 15: floor x 28 to 38,
/// y 28 to 37, solar hull around it, beds at y 37 for x 28 to 32): placing, walking, power and
/// storage.
/// </summary>
public class RulesTests
{
	const int Z = 15;

	static bool Refused()
	{
		return playerBuilder.self.highlighter.GetComponent<SpriteRenderer>().color.g == 0;
	}

	/// <summary>
	/// Waits for the crew to build what was placed.
	/// </summary>
	static void Built(int x, int y, int item)
	{
		Play.Click("Speed3");
		Play.Until(() => playerBuilder.itemID[Z, x, y] == item, 300);
	}

	[Fact]
	public void RefineryIsRefusedOnlyWhereItsSupportMeetsABed()
	{
		Play.NewGame();
		Play.Click("Refinery");
		bool[] refused = new bool[4];
		for (int r = 0; r < 4; r++)
		{
			Play.Point(30, 36);
			refused[r] = Refused();
			Assert.Equal("", Scenes.Command("key " + options.rotateKey));
		}
		// rotation 1 faces +y, where the bed at (30, 37) stands
		Assert.Equal(new[] { false, true, false, false }, refused);
		Assert.Equal("", Scenes.Command("key " + options.rotateKey));
		Input.PressMouse(0);
		Engine.Frame();
		Assert.Empty(meeple.jobs);
		Assert.Equal("", Scenes.Command("key " + options.rotateKey));
		Input.PressMouse(0);
		Engine.Frame();
		job placed = Assert.Single(meeple.jobs);
		Assert.Equal(new cord(30, 36, Z), placed.pos);
		Assert.Equal(2, placed.rotation);
	}

	[Fact]
	public void CrewWalkOnBareFloorOnly()
	{
		Play.NewGame();
		Assert.True(pathfinding.checkCellWalkable(new cord(30, 36, Z)));
		Assert.False(pathfinding.checkCellWalkable(new cord(30, 37, Z)));
		Assert.False(pathfinding.checkCellWalkable(new cord(27, 36, Z)));
		Assert.False(pathfinding.checkCellWalkable(new cord(20, 36, Z)));
	}

	[Fact]
	public void WireJoinsAPowerCellToTheSolarHull()
	{
		Play.NewGame();
		Play.Place("PowerCell", 29, 33);
		Built(29, 33, 20);
		Assert.NotEqual(playerBuilder.circuitID[Z, 27, 33], playerBuilder.circuitID[Z, 29, 33]);
		Play.Place("Wire", 28, 33);
		Built(28, 33, 21);
		Assert.NotEqual(0, playerBuilder.circuitID[Z, 27, 33]);
		Assert.Equal(playerBuilder.circuitID[Z, 27, 33], playerBuilder.circuitID[Z, 29, 33]);
	}

	[Fact]
	public void SalvagedPowerCellAtTheEndOfACircuitNoLongerCounts()
	{
		Play.NewGame();
		int circuit = playerBuilder.circuitID[Z, 28, 30];
		// a second power cell beside the station's own at (28, 30)
		Play.Place("PowerCell", 29, 30);
		Built(29, 30, 20);
		Assert.Equal(100, playerBuilder.maxPower[circuit]);
		Play.Place("Salvage", 29, 30);
		Play.Until(() => playerBuilder.itemID[Z, 29, 30] == 0, 300);
		Assert.Equal(50, playerBuilder.maxPower[circuit]);
		Assert.DoesNotContain(new cord(29, 30, Z), playerBuilder.circuits[circuit]);
	}

	[Fact]
	public void BuiltContainerRaisesStorage()
	{
		Play.NewGame();
		int before = inventory.maxStorage;
		Play.Place("SmallContainer", 33, 33);
		Built(33, 33, 8);
		Assert.Equal(before + 100, inventory.maxStorage);
	}
}
