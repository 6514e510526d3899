// The start, standing in for the Unity engine's player: it builds the scenes in code and runs them.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The station scene ("singleplayer", also the scene a match moves to): the builder, the crew and
/// trader prefabs, the game's menus, log, inventory, tutorial popups, options and save and load.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Builds the station scene, registered as "singleplayer". It creates the camera, sound and
	/// handler objects, the sprite sheets, the canvas and loading screen, and the builder and
	/// trader. It then builds the menus in order: Options and SaveAndLoad come before UIPrefabs
	/// reads them, BugReporter comes before GameMenu takes its result, and Interface comes last
	/// among the panels that use the builder.
	/// </summary>
	public static void Singleplayer()
	{
		GameObject cam = Obj("Main Camera", null);
		// The MainCamera tag is what Unity's Camera.main looks up.
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographicSize = 9;
		cam.transform.position = new Vector3(0, 26, -10);
		cam.AddComponent<CameraController>();

		GameObject audio = Obj("AudioHandler", null);
		audio.AddComponent<AudioHandler>();
		// Every button built by Btn plays a sound through SoundLibrary.self, so this object
		// belongs to the scene before any click.
		Obj("SoundLibrary", null).AddComponent<SoundLibrary>();
		UIHandler ui = Obj("UIHandler", null).AddComponent<UIHandler>();
		Obj("NetworkCommands", null).AddComponent<NetworkCommands>();

		sprites sheets = Obj("Sprites", null).AddComponent<sprites>();
		sheets.tileTextures = new Texture2D[8];
		sheets.roofTextures = new Texture2D[8];
		// the sheets' own textures, which the tiles' sprites are cut from
		for (int i = 0; i < 8; i++)
		{
			// Sheet names are 1-based: i 0 loads "tile-1-0", and i 7 loads "tile-8-0".
			sheets.tileTextures[i] = Resources.Load<Texture2D>("Sprites/originals/tile-" + (i + 1) + "-0");
			sheets.roofTextures[i] = Resources.Load<Texture2D>("Sprites/originals/roof-" + (i + 1) + "-0");
		}

		// The canvas is 1280 by 800. This is the space the panels' x and y positions are given in.
		GameObject canvas = Panel("Canvas", null, true, 0, 0, 1280, 800);
		CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
		canvas.AddComponent<UIpane>(); // the pointer over any panel is over the interface
		Transform c = canvas.transform;
		GameObject uiGroup = Panel("UIGroup", c);

		GameObject loadScreen = Panel("LoadingScreen", c, false, 640, 400);
		Text loadingText = Label("LoadingText", loadScreen.transform, "Loading...");

		playerBuilder pb = Obj("PlayerBuilder", null).AddComponent<playerBuilder>();
		pb.loadingScreen = loadScreen;
		pb.loadingText = loadingText;
		pb.UIgroup = uiGroup;
		pb.highlighter = Obj("Highlighter", null);
		pb.highlighter.AddComponent<SpriteRenderer>();
		// The highlighters start as an empty array rather than null.
		pb.highlighters = new GameObject[0];
		// The selectors are 1 by 1 placeholder sprites, each named after its field.
		pb.normalSelector = Blank("normalSelector");
		pb.workSelector = Blank("workSelector");
		pb.workSelectorItem = Blank("workSelectorItem");
		pb.salvageSelector = Blank("salvageSelector");
		pb.cancelSelector = Blank("cancelSelector");
		pb.tilePrefabs = TilePrefab();
		pb.furniturePrefab = Prefab("Furniture", typeof(SpriteRenderer), typeof(Animator));
		pb.jobGridPrefab = Prefab("JobGrid", typeof(SpriteRenderer));
		pb.powericonPrefab = Prefab("PowerIcon", typeof(SpriteRenderer));
		// The meeple prefab gets its components in this order: renderer, then animator, then
		// meeple script.
		pb.meeplePrefab = Prefab("Meeple", typeof(SpriteRenderer), typeof(Animator), typeof(meeple));

		trader tr = Obj("Trader", null).AddComponent<trader>();
		tr.traderPrefab = TraderPrefab();
		tr.traderSprites = new Sprite[8];
		for (int i = 0; i < tr.traderSprites.Length; i++) tr.traderSprites[i] = Blank("trader" + i);

		options o = Options(c, scaler);
		// true selects the in-game Load button, which goes through the confirm panel.
		saveAndLoad s = SaveAndLoad(c, loadScreen, true);
		// UIPrefabs is filled in this order: canvas, options, saveAndLoad, audio handler.
		ui.UIPrefabs = new GameObject[] { canvas, o.gameObject, s.gameObject, audio };

		Inventory(uiGroup.transform);
		Log(uiGroup.transform);
		bugReporter bugs = BugReporter(c);
		Tutorial(c);
		Interface(c, uiGroup.transform, pb);
		GameMenu(c, uiGroup.transform, bugs);
	}

	static Sprite Blank(string name)
	{
		// Makes a 1 by 1 sprite with a centred pivot, named so it can be told apart.
		Sprite sp = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		sp.name = name;
		return sp;
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		// Components are added in the order given, after Engine.Prefab creates the object.
		GameObject p = Engine.Prefab(name);
		foreach (Type t in components) p.AddComponent(t);
		return p;
	}

	/// <summary>
	/// A tile: its renderer, and the roof's renderer as its first child.
	/// </summary>
	static GameObject TilePrefab()
	{
		GameObject p = Prefab("Tile", typeof(SpriteRenderer));
		// The roof is the tile's first child, with its own SpriteRenderer.
		Obj("Roof", p.transform).AddComponent<SpriteRenderer>();
		return p;
	}

	/// <summary>
	/// A trade ship: the hull's renderer, and its engine's animation as a child.
	/// </summary>
	static GameObject TraderPrefab()
	{
		// The hull's SpriteRenderer comes from Prefab. tradeShip then reads it back with
		// GetComponent.
		GameObject p = Prefab("TradeShip", typeof(SpriteRenderer));
		tradeShip ship = p.AddComponent<tradeShip>();
		ship.ren = p.GetComponent<SpriteRenderer>();
		GameObject engine = Obj("Engine", p.transform);
		ship.animren = engine.AddComponent<SpriteRenderer>();
		ship.anim = engine.AddComponent<Animator>();
		return p;
	}

	static void Inventory(Transform parent)
	{
		GameObject panel = Panel("InventoryPanel", parent, true, 1100, 600);
		inventory inv = panel.AddComponent<inventory>();
		inv.resourceTexts = new Text[4];
		// Four mineral lines from y 150 to y 90, then 16 product lines from y 60 to y -240. All of
		// them start at "0".
		for (int i = 0; i < 4; i++) inv.resourceTexts[i] = Label("Mineral" + i, panel.transform, "0", 0, 150 - 20 * i);
		inv.itemTexts = new Text[16];
		for (int i = 0; i < 16; i++) inv.itemTexts[i] = Label("Product" + i, panel.transform, "0", 0, 60 - 20 * i);
		inv.storageText = Label("Storage", panel.transform, "", 0, 180);
		// The ticket list hangs from the UI group, not from the inventory panel, at x 900.
		inv.ticketList = Panel("Tickets", parent, true, 900, 600).transform;
		inv.ticketPrefab = TicketPrefab();
	}

	/// <summary>
	/// A refinery order: the product's icon, the amount, and buttons to raise, lower and cancel it.
	/// </summary>
	static GameObject TicketPrefab()
	{
		GameObject p = Engine.Prefab("Ticket");
		p.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 30);
		ticket t = p.AddComponent<ticket>();
		t.back = p.AddComponent<Image>();
		t.res = Img("Resource", p.transform, -80, 0);
		t.amount = Label("Amount", p.transform, "", -20, 0);
		// The three 24 by 24 buttons (minus, plus, cancel) sit 30 apart at x 30, 60 and 90. Each
		// has a "Label" child.
		GameObject minus = Panel("Minus", p.transform, true, 30, 0, 24, 24);
		t.minus = minus.AddComponent<Image>();
		minus.AddComponent<Button>();
		Label("Label", minus.transform, "-");
		GameObject plus = Panel("Plus", p.transform, true, 60, 0, 24, 24);
		t.plus = plus.AddComponent<Image>();
		plus.AddComponent<Button>();
		Label("Label", plus.transform, "+");
		GameObject cancel = Panel("Cancel", p.transform, true, 90, 0, 24, 24);
		cancel.AddComponent<Image>();
		cancel.AddComponent<Button>();
		Label("Label", cancel.transform, "X");
		// PrefabWiring is added after every child and component exists.
		p.AddComponent<PrefabWiring>();
		return p;
	}

	/// <summary>
	/// The log: the newest line in the small log, every line in the large one; a line logged with a
	/// cell takes the camera there when clicked.
	/// </summary>
	static void Log(Transform parent)
	{
		// The whole log starts inactive, at 400 by 200.
		GameObject full = Panel("Log", parent, false, 200, 100, 400, 200);
		// The runTimeLog sits on its own active object, apart from the inactive panel it controls.
		runTimeLog log = Obj("RunTimeLog", parent).AddComponent<runTimeLog>();
		log.fullLog = full;
		GameObject small = Panel("SmallLog", full.transform);
		log.smallLog = small;
		log.txt = Label("LastLogLine", small.transform, "");
		Btn("ExpandLog", small.transform, "Show log", log.toggleLog, 150, 0);
		// Only the large log starts inactive. Both Show and Hide call toggleLog.
		GameObject large = Panel("LargeLog", full.transform, false);
		log.largeLog = large;
		Btn("CollapseLog", large.transform, "Hide log", log.toggleLog, 150, 100);
		log.scroll = Bar("LogScroll", large.transform, 210, 0);
		log.content = Panel("LogContent", large.transform, true, 0, 0, 400, 20).GetComponent<RectTransform>();
		log.origin = Panel("LogOrigin", large.transform, true, 0, 100).transform;
		// The line prefab is 400 wide, with a loggedLine component whose txt is the Text on the
		// same object.
		GameObject line = Engine.Prefab("LogLine");
		line.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 20);
		line.AddComponent<loggedLine>().txt = line.AddComponent<Text>();
		log.linePrefab = line;
	}

	static bugReporter BugReporter(Transform canvas)
	{
		bugReporter bugs = Obj("BugReporter", canvas).AddComponent<bugReporter>();
		GameObject menu = Panel("BugMenu", canvas, false, 640, 400);
		bugs.bugMenu = menu;
		Label("BugTitle", menu.transform, "Report a bug", 0, 200);
		// The report text is an InputField with no change listener.
		bugs.txt = Field("BugText", menu.transform, null, 0, 100);
		Btn("ToggleScreenshot", menu.transform, "Attach a screenshot", bugs.toggleScreen, -100, 0);
		bugs.mrker1 = Img("ScreenshotMarker", menu.transform, 0, 0).gameObject;
		Btn("ToggleSaveFile", menu.transform, "Attach the save", bugs.toggleSavefile, -100, -40);
		bugs.mrker2 = Img("SaveFileMarker", menu.transform, 0, -40).gameObject;
		Btn("SendReport", menu.transform, "Send", bugs.sendReport, 100, -100);
		Btn("CloseBugReport", menu.transform, "Close", bugs.toggleBugReporter, -100, -100);
		GameObject disclaimer = Panel("Sending", menu.transform, false, 0, -150);
		bugs.disclaimer = disclaimer;
		Label("SendingText", disclaimer.transform, "Sending...");
		GameObject oops = Panel("Oops", menu.transform, false, 0, -180);
		bugs.oops = oops;
		Label("OopsText", oops.transform, "The report could not be sent.");
		// The mail server is a setting: the environment variable SMTP_HOST, else this machine.
		bugs.smtp = Environment.GetEnvironmentVariable("SMTP_HOST") ?? "localhost";
		return bugs;
	}

	/// <summary>
	/// The tutorial's popups, one a step (shown from the saved step on); a step that no game action
	/// advances has a Continue button.
	/// </summary>
	static void Tutorial(Transform canvas)
	{
		tutorial tut = Obj("TutorialManager", canvas).AddComponent<tutorial>();
		tut.titleScreen = false;
		// There are 64 steps, one popup each, numbered 0 to 63.
		const int steps = 64;
		// Steps listed here get no button.
		int[] byGame = { 4, 5, 10, 14, 19, 21, 24, 25, 27, 28, 36, 42, 46, 55, 61 };
		tut.popups = new GameObject[steps];
		// This array is allocated at full length but no entries are set here.
		tut.optional = new GameObject[steps];
		for (int i = 0; i < steps; i++)
		{
			int n = i;
			// Each popup is a canvas child at x 640, y 700, inactive until shown.
			GameObject pop = Panel("TutorialStep" + i, canvas, false, 640, 700);
			Label("TutorialText", pop.transform, "Tutorial step " + i);
			// The last step (63) gets Close instead of Continue. pop is declared inside the loop,
			// so each Close lambda closes its own popup. Otherwise a step gets Continue only if it
			// is missing from byGame: step 3 calls addProgress(3), while step 4 gets no button.
			if (i == steps - 1) Btn("TutorialClose", pop.transform, "Close", () => tut.closeOptional(pop), 0, -40);
			else if (Array.IndexOf(byGame, i) < 0) Btn("TutorialContinue", pop.transform, "Continue", () => tut.addProgress(n), 0, -40);
			tut.popups[i] = pop;
		}
		GameObject oxygen = Panel("OxygenPopup", canvas, false, 640, 400);
		tut.oxygenPopup = oxygen;
		Label("OxygenText", oxygen.transform, "A room lost its air to space. Seal it, then let life support refill it.");
		Btn("CloseOxygenPopup", oxygen.transform, "OK", () => tut.closeOptional(oxygen), 0, -40);
		GameObject promo = Panel("Promo", canvas, false, 640, 400);
		tut.promo = promo;
		Label("PromoText", promo.transform, "Enjoying the game? Tell a friend.");
		Btn("ClosePromo", promo.transform, "Close", () => tut.closeOptional(promo), 0, -50);
		// An empty inactive panel, with no text or buttons added here.
		GameObject titlePopup = Panel("TutorialPopup", canvas, false);
		tut.titlepopup = titlePopup;
	}
}
