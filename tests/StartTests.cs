using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The start: the title scene as the host builds it, and a new game from it.
/// </summary>
public class StartTests
{
	[Fact]
	public void TitleShowsItsMenuWithTheSavedOptions()
	{
		Play.Title();
		Assert.NotNull(Engine.Find("MainMenu"));
		Assert.Null(Engine.Find("GameTypesMenu"));
		try
		{
			Play.Click("Options");
			Play.Click("GeneralTab");
			Play.Click("SimplePathfinding");
			Play.Click("OptionsConfirm");
			// the next start of the program begins from the defaults
			options.simplerPathfinding = false;
			SceneManager.LoadScene("title");
			Engine.Frame();
			Assert.True(options.simplerPathfinding);
			Assert.NotNull(Engine.Find("MainMenu"));
		}
		finally
		{
			options.simplerPathfinding = false;
		}
	}

	[Fact]
	public void NewGameStartsTheChosenStationWithItsCrew()
	{
		Play.NewGame();
		gameData station = newStations.stations[2];
		Assert.Null(Engine.Find("MainMenu"));
		Assert.NotNull(Engine.Find("InventoryPanel"));
		for (int i = 0; i < station.cellID.Count; i++)
		{
			Assert.Equal(station.cellID[i], playerBuilder.cellID[station.cellzcord[i], station.cellxcord[i], station.cellycord[i]]);
		}
		Assert.Equal(station.meepName, meeple.meeps.ConvertAll(m => m.meepName));
		Assert.All(meeple.meeps, m => Assert.True(m.gameObject.activeInHierarchy));
		Assert.Equal(station.inventory[0], inventory.inv[0]);
	}
}
