/*
 * Tests that drive the title scene and the tutorial through the Play helpers. Each test starts
 * from Play.Title(), then checks what is on screen with Engine.Find and checks game state through
 * the static fields of tutorial, playerBuilder and meeple.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The title's menus and new-game choices, and the tutorial from its start to its first game-driven steps.
/// </summary>
public class TitleAndTutorialTests
{
	/// <summary>
	/// Shows only checks menus named here, so a menu left out of this list could stay open without
	/// any test failing.
	/// </summary>
	static readonly string[] menus = { "MainMenu", "GameTypesMenu", "SingleplayerMenu", "NewGameMenu", "MultiplayerMenu", "HostingMenu", "NewServerMenu", "IPMenu", "ServerListMenu" };

	static void Shows(string menu)
	{
		// Where keeps the list's order, so the check passes only when exactly one listed menu is
		// found and it is the expected one; finding none or two fails.
		Assert.Equal(new[] { menu }, menus.Where(m => Engine.Find(m) != null));
	}

	static void MarkerAt(string marker, string button)
	{
		// Compares the two positions exactly, so the marker must sit precisely on the chosen
		// button.
		Assert.Equal(Engine.Find(button).transform.position, Engine.Find(marker).transform.position);
	}

	[Fact]
	public void TitleMenusShowOneAtATimeAndMarkersFollowChoices()
	{
		Play.Title();
		Shows("MainMenu");
		Play.Click("Play");
		Shows("GameTypesMenu");
		Play.Click("Multiplayer");
		Shows("MultiplayerMenu");
		Play.Click("HostGame");
		Shows("HostingMenu");
		Play.Click("HostNewGame");
		Shows("NewServerMenu");
		Play.Click("NewServerBack");
		Play.Click("HostingBack");
		Play.Click("DirectIP");
		Shows("IPMenu");
		Play.Click("IPBack");
		Play.Click("MultiplayerBack");
		Play.Click("Singleplayer");
		Shows("SingleplayerMenu");
		Play.Click("NewGame");
		Shows("NewGameMenu");
		// These are the choices selected before any click.
		MarkerAt("StationMarker", "Station2");
		MarkerAt("DifficultyMarker", "Difficulty5");
		MarkerAt("ResourceMarker", "Resources2");
		Play.Click("Station0");
		Play.Click("Difficulty1");
		Play.Click("Resources1");
		MarkerAt("StationMarker", "Station0");
		MarkerAt("DifficultyMarker", "Difficulty1");
		MarkerAt("ResourceMarker", "Resources1");
		Play.Click("NewGameBack");
		Play.Click("SingleplayerBack");
		Play.Click("GameTypesBack");
		Shows("MainMenu");
	}

	[Fact]
	public void TitleOffersTheTutorialUntilItIsAnswered()
	{
		Play.Title();
		Assert.NotNull(Engine.Find("TutorialPopup"));
		Play.Click("CloseTutorial");
		Assert.Null(Engine.Find("TutorialPopup"));
		// Reloading the scene and running one frame checks that closing the popup is remembered
		// across a load.
		SceneManager.LoadScene("title");
		Engine.Frame();
		Assert.Null(Engine.Find("TutorialPopup"));
	}

	static void Step(int n)
	{
		// Step(0) also asserts that "TutorialStep-1" is absent.
		Assert.Equal(n, tutorial.progress);
		Assert.NotNull(Engine.Find("TutorialStep" + n));
		Assert.Null(Engine.Find("TutorialStep" + (n - 1)));
	}

	[Fact]
	public void TutorialLoadsItsStationAndGameActionsAdvanceItsSteps()
	{
		Play.Title();
		Play.Click("Play");
		Play.Click("Singleplayer");
		Play.Click("Tutorial");
		// The grids below are read only after the player's builder exists and has finished
		// loading.
		Play.Until(() => playerBuilder.self != null && !playerBuilder.self.loading);
		Assert.True(tutorial.doingTutorial);
		// The last two indices match the coordinates given to ClickCell and Place, as 35,33 below.
		for (int z = 13; z <= 15; z++) Assert.Equal(2, playerBuilder.cellID[z, 31, 34]);
		Assert.Equal(13, playerBuilder.itemID[15, 29, 31]);
		Step(0);
		for (int i = 1; i <= 4; i++)
		{
			Play.Click("TutorialContinue");
			Step(i);
		}
		// step 4 asks for a job: the food unit queued at its flashing cells
		Play.Click("FoodUnit");
		Play.ClickCell(35, 33);
		Assert.Single(meeple.jobs);
		Step(5);
		// a second job is an action for step 4: nothing changes
		Play.Click("Table");
		Play.ClickCell(32, 32);
		// The job count rises to 2 while progress stays at 5.
		Assert.Equal(2, meeple.jobs.Count);
		Step(5);
		// step 5 goes on once the crew has placed the food unit
		Play.Click("Speed3");
		// The second argument bounds how long Until waits.
		Play.Until(() => playerBuilder.itemID[15, 35, 33] == 16, 300);
		Play.Until(() => tutorial.progress == 6 && Engine.Find("TutorialStep6") != null, 10);
		Assert.Null(Engine.Find("TutorialStep5"));
	}

	[Fact]
	public void TutorialTripOutsideVentsOnlyTheAirlocksChamber()
	{
		Play.Title();
		Play.Click("Play");
		Play.Click("Singleplayer");
		Play.Click("Tutorial");
		Play.Until(() => playerBuilder.self != null && !playerBuilder.self.loading);
		int main = playerBuilder.roomID[15, 33, 33];
		int full = playerBuilder.roomOxygen[main];
		// the engineers build the airlock and suits where step 14 flashes, in the north chamber,
		// and keep their air; then a floor outside for them to build
		Play.Place("Suits", 33, 30);
		Play.Place("AirlockIn", 33, 29, 3);
		Play.Place("AirlockOut", 33, 28);
		Play.Click("Speed3");
		// Seeding with 10 and using Append means Min never runs on an empty sequence, even if no
		// role-2 crew exist yet.
		int least = 10;
		Play.Until(() =>
		{
			least = meeple.meeps.Where(m => m.role == 2).Select(m => m.oxygen).Append(least).Min();
			return playerBuilder.itemID[15, 33, 28] == 3 && playerBuilder.itemID[15, 33, 29] == 2 && playerBuilder.itemID[15, 33, 30] == 7;
		}, 300);
		Assert.True(least > 5, "an engineer's oxygen fell to " + least);
		Play.Place("Floor", 33, 27);
		Play.Until(() => tutorial.showOxygen, 300);
		// The airlock's chamber must be fully vented while the main room keeps more than half its
		// starting oxygen; for example, a start of 100 requires above 50.
		Assert.Equal(0, playerBuilder.roomOxygen[playerBuilder.roomID[15, 33, 29]]);
		Assert.True(playerBuilder.roomOxygen[main] > full / 2);
	}
}
