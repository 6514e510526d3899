// The start, standing in for the Unity engine's player: it builds the scenes in code and runs them.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title scene: the menus, new game choices, options, load menu, change log and matchmaking.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Captions for the first three choices; any further station or resource choice is labelled
	/// "Station n" or "Resources n".
	/// </summary>
	static readonly string[] stationNames = { "Small station", "Medium station", "Large station" };
	static readonly string[] resourceNames = { "Few resources", "Some resources", "Many resources" };

	public static void Title()
	{
		GameObject cam = Obj("Main Camera", null);
		// The MainCamera tag is what Camera.main looks up.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// At z -10 the camera sits in front of the z 0 plane it looks at.
		cam.transform.position = new Vector3(0, 0, -10);

		// the managers; slot 3 of the UI parts carries the AudioHandler (options reaches it there)
		GameObject audio = Obj("AudioHandler", null);
		audio.AddComponent<AudioHandler>();
		Obj("SoundLibrary", null).AddComponent<SoundLibrary>();
		UIHandler ui = Obj("UIHandler", null).AddComponent<UIHandler>();

		// The canvas is 1280 by 800, so menus placed at 640, 400 sit at its centre.
		GameObject canvas = Panel("Canvas", null, true, 0, 0, 1280, 800);
		CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
		Transform c = canvas.transform;

		titleUI title = Obj("TitleUI", null).AddComponent<titleUI>();
		GameObject loadScreen = Panel("LoadingScreen", c, false, 640, 400);
		Label("LoadingText", loadScreen.transform, "Loading...");
		title.loadScreen = loadScreen;

		options o = Options(c, scaler);
		saveAndLoad s = SaveAndLoad(c, loadScreen, false);
		// This is built after Options and SaveAndLoad, whose objects fill slots 1 and 2.
		ui.UIPrefabs = new GameObject[] { canvas, o.gameObject, s.gameObject, audio };

		tutorial tut = Obj("TutorialManager", null).AddComponent<tutorial>();
		tut.titleScreen = true;
		// The title scene has no tutorial steps, so both lists are empty rather than null.
		tut.popups = new GameObject[0];
		tut.optional = new GameObject[0];
		GameObject popup = Panel("TutorialPopup", c, false, 640, 400);
		tut.titlepopup = popup;
		Label("TutorialQuestion", popup.transform, "New here? Play the tutorial.");
		Btn("StartTutorial", popup.transform, "Play the tutorial", tut.startTutorial, -100, -50);
		Btn("CloseTutorial", popup.transform, "No thanks", tut.closeTutorial, 100, -50);
		GameObject promo = Panel("Promo", c, false, 640, 400);
		tut.promo = promo;
		Label("PromoText", promo.transform, "Enjoying the game? Tell a friend.");
		// closeOptional is given the panel to close.
		Btn("ClosePromo", promo.transform, "Close", () => tut.closeOptional(promo), 0, -50);

		GameObject main = Panel("MainMenu", c, true, 640, 400);
		title.mainMenu = main;
		Label("GameTitle", main.transform, "Space Station", 0, 200);
		Btn("Play", main.transform, "Play", title.showGameTypesMenu, 0, 100);
		Btn("Options", main.transform, "Options", title.showOptionsMenu, 0, 60);
		Btn("ChangeLog", main.transform, "Change log", title.toggleChangeLog, 0, 20);
		Btn("Quit", main.transform, "Quit", title.quit, 0, -20);

		GameObject types = Panel("GameTypesMenu", c, false, 640, 400);
		title.gameTypesMenu = types;
		Btn("Singleplayer", types.transform, "Singleplayer", title.showSingleplayerMenu, 0, 100);
		Btn("Multiplayer", types.transform, "Multiplayer", title.showMultiplayerMenu, 0, 60);
		Btn("GameTypesBack", types.transform, "Back", title.showMainMenu, 0, -20);

		GameObject single = Panel("SingleplayerMenu", c, false, 640, 400);
		title.singeplayerMenu = single;
		Btn("NewGame", single.transform, "New game", title.showNewGameMenu, 0, 100);
		Btn("Tutorial", single.transform, "Tutorial", title.startTutorial, 0, 60);
		// Passes the menu the load menu is opened from, as the hosting button below does.
		Btn("LoadGameMenu", single.transform, "Load game", () => s.toggleLoadMenu(single), 0, 20);
		Btn("SingleplayerBack", single.transform, "Back", title.showGameTypesMenu, 0, -20);

		GameObject newGame = Panel("NewGameMenu", c, false, 640, 400);
		title.newGameMenu = newGame;
		// Both rows get one button per entry of newStations.stations, so there are as many
		// resource choices as stations.
		int stations = newStations.stations.Length;
		title.stationChoices = new Button[stations];
		title.resourceChoices = new Button[stations];
		Label("StationCaption", newGame.transform, "Starting station", -300, 200);
		Label("ResourceCaption", newGame.transform, "Starting resources", -300, 0);
		for (int i = 0; i < stations; i++)
		{
			int n = i;
			// Buttons are 120 apart from x -100: index 2 sits at x 140.
			title.stationChoices[i] = Btn("Station" + i, newGame.transform, i < stationNames.Length ? stationNames[i] : "Station " + (i + 1), () => title.selectStartingStation(n), -100 + 120 * i, 200);
			title.resourceChoices[i] = Btn("Resources" + i, newGame.transform, i < resourceNames.Length ? resourceNames[i] : "Resources " + (i + 1), () => title.selectResources(n), -100 + 120 * i, 0);
		}
		Label("DifficultyCaption", newGame.transform, "Difficulty", -300, 100);
		// Six difficulties; the button labelled 1 passes 0.
		title.difficultyChoices = new Button[6];
		for (int i = 0; i < 6; i++)
		{
			int n = i;
			title.difficultyChoices[i] = Btn("Difficulty" + i, newGame.transform, (i + 1).ToString(), () => title.selectDifficulty(n), -100 + 60 * i, 100);
		}
		title.stationMarker = Img("StationMarker", newGame.transform).gameObject;
		title.difficultyMarker = Img("DifficultyMarker", newGame.transform).gameObject;
		title.resourceMarker = Img("ResourceMarker", newGame.transform).gameObject;
		Btn("StartGame", newGame.transform, "Start", title.startGame, 200, -200);
		Btn("NewGameBack", newGame.transform, "Back", title.showSingleplayerMenu, -200, -200);

		GameObject multi = Panel("MultiplayerMenu", c, false, 640, 400);
		title.multiplayerMenu = multi;
		Btn("HostGame", multi.transform, "Host a game", title.showHostMenu, 0, 100);
		Btn("ServerList", multi.transform, "Join a game", title.showServerList, 0, 60);
		Btn("DirectIP", multi.transform, "Direct IP", title.showIP, 0, 20);
		Btn("MultiplayerBack", multi.transform, "Back", title.showGameTypesMenu, 0, -20);

		GameObject hosting = Panel("HostingMenu", c, false, 640, 400);
		title.hostingMenu = hosting;
		// hostNewGame runs before the new server menu is shown.
		Btn("HostNewGame", hosting.transform, "New game", () => { title.hostNewGame(); title.showNewHostMenu(); }, 0, 100);
		Btn("HostLoadGame", hosting.transform, "Load game", () => { title.hostLoadGame(); s.toggleLoadMenu(hosting); }, 0, 60);
		Btn("HostingBack", hosting.transform, "Back", title.showMultiplayerMenu, 0, -20);

		GameObject newServer = Panel("NewServerMenu", c, false, 640, 400);
		title.NewServerMenu = newServer;
		Label("MatchNameCaption", newServer.transform, "Server name", -200, 100);
		InputField matchName = Field("MatchName", newServer.transform, null, 0, 100);
		// The listener passes the field itself, not the typed value v.
		matchName.onValueChanged.AddListener(v => title.changeMatchName(matchName));
		Label("MatchPasswordCaption", newServer.transform, "Password", -200, 60);
		InputField matchPass = Field("MatchPassword", newServer.transform, null, 0, 60);
		matchPass.onValueChanged.AddListener(v => title.changeMatchPass(matchPass));
		Btn("CreateMatch", newServer.transform, "Host", title.hostMatch, 0, 0);
		Btn("NewServerBack", newServer.transform, "Back", title.showHostMenu, 0, -40);

		GameObject serverList = Panel("ServerListMenu", c, false, 640, 400);
		title.serverListMenu = serverList;
		Btn("ServerListBack", serverList.transform, "Back", title.showMultiplayerMenu, 0, -250);

		GameObject ip = Panel("IPMenu", c, false, 640, 400);
		title.IPMenu = ip;
		Label("IPCaption", ip.transform, "Direct IP", 0, 100);
		Btn("IPBack", ip.transform, "Back", title.showMultiplayerMenu, 0, -40);

		GameObject changeLog = Panel("ChangeLogPanel", c, false, 640, 400);
		title.changeLog = changeLog;
		Label("ChangeLogTitle", changeLog.transform, "Change log", 0, 300);
		Btn("CloseChangeLog", changeLog.transform, "Close", title.toggleChangeLog, 0, -300);

		// drawn last, over the menus, until it has faded
		Image cover = Img("Cover", c);
		cover.color = Color.black;
		title.screen = cover;

		// Made after the server list panel, since its scroller and viewport are children of that
		// panel.
		NetworkController net = Obj("NetworkManager", null).AddComponent<NetworkController>();
		net.scroller = Bar("ServerScroll", serverList.transform, 250, 0);
		net.viewport = Panel("ServerViewport", serverList.transform, true, 0, 0, 400, 300).GetComponent<RectTransform>();
		net.ServerLinePrefab = ServerLinePrefab();
		net.playerPrefab = PlayerPrefab();
	}

	static GameObject ServerLinePrefab()
	{
		GameObject p = Engine.Prefab("ServerLine");
		RectTransform rt = p.AddComponent<RectTransform>();
		rt.sizeDelta = new Vector2(400, 30);
		p.AddComponent<Image>();
		NetworkServerLine line = p.AddComponent<NetworkServerLine>();
		line.serverInfoText = Label("ServerInfo", p.transform, "", -100, 0);
		line.slotInfo = Label("SlotInfo", p.transform, "", 100, 0);
		GameObject join = Panel("JoinServer", p.transform, true, 170, 0, 60, 30);
		join.AddComponent<Image>();
		line.joinButton = join.AddComponent<Button>();
		Label("Label", join.transform, "Join");
		p.AddComponent<PrefabWiring>();
		return p;
	}

	/// <summary>
	/// The network player object the manager makes for this process in a match.
	/// </summary>
	static GameObject PlayerPrefab()
	{
		GameObject p = Engine.Prefab("Player");
		p.AddComponent<player>();
		return p;
	}
}
