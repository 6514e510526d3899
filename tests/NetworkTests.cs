/*
 * Runs host, client and server list in one process against the stubbed networking. The constructor
 * opens the title for each test, and Dispose resets the engine and clears player.receiving so no
 * state leaks into the next test. Helpers click through the title menus, run frames until the
 * station has loaded, and list matches from a second NetworkMatch as another machine would. Each
 * test then checks the station, the inventory or the spawned players against what was saved, sent
 * or clicked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Multiplayer in one process: hosting from the title, the server list and joining, the station sent
/// to a joining client, a remote player's click, speed, quitting a match, and the lobby hook.
/// </summary>
public class NetworkTests : IDisposable
{
	public NetworkTests()
	{
		Play.Title();
	}

	public void Dispose()
	{
		Engine.Reset();
		player.receiving = false;
	}

	static void Click(string name)
	{
		Assert.Equal("", Scenes.Command("click " + name));
	}

	static void RunUntilLoaded()
	{
		// Frames run until playerBuilder exists and has stopped loading, capped at 2000, and the
		// assert then fails if loading never ended.
		for (int i = 0; i < 2000 && (playerBuilder.self == null || playerBuilder.self.loading); i++) Engine.Frame();
		Assert.False(playerBuilder.self.loading);
	}

	static List<MatchInfoSnapshot> ListedMatches()
	{
		List<MatchInfoSnapshot> seen = null;
		// The callback stores the listed matches, and one frame lets the reply arrive. If no reply
		// comes, null is returned.
		new GameObject("OtherMatchMaker").AddComponent<NetworkMatch>().ListMatches(0, 6, "", true, 0, 0, (ok, info, m) => seen = m);
		Engine.Frame();
		return seen;
	}

	/// <summary>
	/// Hosts a station saved as "Shared" through the host menu's load game.
	/// </summary>
	static void HostSavedStation()
	{
		gameData station = newStations.stations[0];
		// The file name carries the [MSSAVE] prefix the save files use, so the host load menu
		// offers it as "Shared".
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "[MSSAVE]Shared"), JsonUtility.ToJson(station));
		Click("Play");
		Click("Multiplayer");
		Click("HostGame");
		Click("HostLoadGame");
		Click("Shared");
		Click("LoadGame");
		RunUntilLoaded();
		// Only the first saved cell is checked, as proof the save was loaded.
		Assert.Equal(station.cellID[0], playerBuilder.cellID[station.cellzcord[0], station.cellxcord[0], station.cellycord[0]]);
	}

	[Fact]
	public void NetworkHostingANewGameListsTheMatchAndStartsTheChosenStation()
	{
		gameData station = newStations.stations[2];
		Click("Play");
		Click("Multiplayer");
		Click("HostGame");
		Click("HostNewGame");
		Assert.Equal("", Scenes.Command("type MatchName Alpha"));
		Click("CreateMatch");
		RunUntilLoaded();

		Assert.Contains(ListedMatches(), m => m.name == "Alpha");
		// Only the first 16 inventory entries are compared with station 2's.
		Assert.Equal(station.inventory.Take(16), inventory.inv.Take(16));
		Assert.Equal(station.meepName, meeple.meeps.Select(m => m.meepName));

		// a speed key, as the buttons, goes through the local player to every player's game
		builderUI other = new GameObject("OtherPlayersGame").AddComponent<builderUI>();
		// This disabled builderUI stands for another player's game; only its speed text is
		// checked.
		other.enabled = false;
		other.speedText = new GameObject("OtherSpeed").AddComponent<UnityEngine.UI.Text>();
		Click("Speed1");
		Assert.Equal("", Scenes.Command("key Equals"));
		// Speed1 then Equals must show x2 in the other game, so the key went out to every player.
		Assert.Equal("x2", other.speedText.text);
	}

	[Fact]
	public void NetworkQuittingAHostedMatchToTheTitleEndsItAndAGameAloneHasNoPlayer()
	{
		HostSavedStation();
		Click("Menu");
		Click("QuitToTitle");
		Assert.Empty(ListedMatches());

		Play.NewGameFromTitle();
		Click("Speed2");
		// A single-player game has no player object, yet the speed button still sets timeScale to
		// 2.
		Assert.True(player.self == null);
		Assert.Equal(2, Time.timeScale);
	}

	[Fact]
	public void NetworkClientJoinsFromTheServerListAndLoadsTheServersStation()
	{
		gameData station = newStations.stations[1];
		// the remote server: its listed match and the scene it plays in
		new GameObject("RemoteServer").AddComponent<NetworkMatch>().CreateMatch("Remote", 4, true, "", "", "", 0, 0, (ok, info, m) => { });
		// Joining loads this scene name as a client would when entering the remote match.
		NetworkManager.networkSceneName = "singleplayer";
		Engine.Frame();

		titleUI.self.showServerList();
		Engine.Frame();
		NetworkController net = (NetworkController)NetworkManager.singleton;
		NetworkServerLine row = net.viewport.GetComponentsInChildren<NetworkServerLine>(true).Single();
		Assert.Equal("Remote", row.serverInfoText.text);
		Engine.Click(row.joinButton.gameObject);
		for (int i = 0; i < 5; i++) Engine.Frame();

		// joined as a client: the station waits for the server's data
		Assert.False(NetworkServer.active);
		Assert.True(playerBuilder.self.loading);
		// Before the server's data arrives, the station's first saved cell is still empty.
		Assert.Equal(0, playerBuilder.cellID[station.cellzcord[0], station.cellxcord[0], station.cellycord[0]]);

		// The RPC is called directly, in place of the server sending the station.
		NetworkCommands.self.RpcSyncGameData(JsonUtility.ToJson(station));
		RunUntilLoaded();

		Assert.False(player.receiving);
		for (int i = 0; i < station.cellID.Count; i++)
			Assert.Equal(station.cellID[i], playerBuilder.cellID[station.cellzcord[i], station.cellxcord[i], station.cellycord[i]]);
	}

	[Fact]
	public void NetworkRemoteClickPlacesTheJobALocalClickWould()
	{
		HostSavedStation();
		// With time stopped, inventory changes come only from the two clicks.
		Time.timeScale = 0;
		int[] before = (int[])inventory.inv.Clone();

		// a local click on (40,40,15) with the floor chosen
		Click("Floor");
		Camera cam = Camera.main;
		Vector3 world = playerBuilder.getCellPosition(40, 40, 15);
		// Unit is world units per screen pixel for the orthographic camera. The mouse is set to
		// the cell's offset from the camera, divided by unit, plus the screen centre; for example,
		// size 5 and height 1000 give 0.01, so a cell 1.5 units right of the camera lies 150
		// pixels right of centre.
		float unit = 2 * cam.orthographicSize / Screen.height;
		Input.SetMousePosition(new Vector3((world.x - cam.transform.position.x) / unit + Screen.width / 2f, (world.y - cam.transform.position.y) / unit + Screen.height / 2f, 0));
		Engine.Frame();
		Input.PressMouse(0);
		Engine.Frame();
		job local = meeple.jobs.Single(j => j.pos.x == 40 && j.pos.y == 40 && j.pos.z == 15);
		int[] afterLocal = (int[])inventory.inv.Clone();

		// a remote player's click on (42,40,15) reaches the server as its command
		GameObject remote = UnityEngine.Object.Instantiate(NetworkManager.singleton.playerPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		Engine.Frame();
		// this process still speaks through its own player
		Assert.True(player.self.isLocalPlayer);
		// The command is not public, so it is called by reflection on the remote player's
		// component, with the cell and the two ints the test passes.
		typeof(player).GetMethod("CmdTryMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(remote.GetComponent<player>(), new object[] { new cord(42, 40, 15), 0, 1 });
		job sent = meeple.jobs.Single(j => j.pos.x == 42 && j.pos.y == 40 && j.pos.z == 15);

		Assert.Equal(new[] { local.role, local.newCell, local.newCellType, local.rotation }, new[] { sent.role, sent.newCell, sent.newCellType, sent.rotation });
		// The remote click must cost what the local one did: the first click's drop from before
		// must equal the second click's drop, mineral by mineral.
		for (int i = 0; i < before.Length; i++) Assert.Equal(before[i] - afterLocal[i], afterLocal[i] - inventory.inv[i]);
	}

	[Fact]
	public void NetworkLobbyHookGivesTheGamePlayerTheLobbyPlayersNameAndColour()
	{
		GameObject lobbyPlayer = Engine.Prefab("Ada");
		lobbyPlayer.AddComponent<Prototype.NetworkLobby.LobbyPlayer>().playerColor = Color.red;
		GameObject ship = Engine.Prefab("Ship");
		// The prefab's lifeCount of 1 differs from the 3 expected later, so the test can tell that
		// the hook sets it.
		ship.AddComponent<NetworkSpaceship>().lifeCount = 1;
		GameObject lobby = new GameObject("Lobby");
		Prototype.NetworkLobby.LobbyManager manager = lobby.AddComponent<Prototype.NetworkLobby.LobbyManager>();
		lobby.AddComponent<NetworkLobbyHook>();
		manager.lobbyPlayerPrefab = lobbyPlayer.GetComponent<Prototype.NetworkLobby.LobbyPlayer>();
		manager.playerPrefab = ship;

		manager.StartHost();
		Engine.Frame();
		// Two frames let the host start and spawn the lobby and game players.
		Engine.Frame();

		NetworkSpaceship spawned = Engine.SceneObjects().Select(g => g.GetComponent<NetworkSpaceship>()).Single(s => s != null);
		GameObject lobbyCopy = Engine.SceneObjects().Single(g => g.GetComponent<Prototype.NetworkLobby.LobbyPlayer>() != null);
		// The spawned ship must take its name and colour from the lobby player's copy in the
		// scene, with score 0 and three lives.
		Assert.Equal(lobbyCopy.name, spawned.name);
		Assert.Equal(Color.red, spawned.color);
		Assert.Equal(0, spawned.score);
		Assert.Equal(3, spawned.lifeCount);
	}
}
