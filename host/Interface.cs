// The start, standing in for the Unity engine's player: it builds the scenes in code and runs them.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The station scene's interface: builderUI's panels and prefabs, the build buttons (which pick the
/// builder's tool), speed, crew list, research, refinery and trade menus, and the in-game menu.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The loop that builds the tile buttons starts at index 1, so the empty first entry never
	/// becomes a button. A tile's index here is both its button's name and label and the placing
	/// number sent with type 0. For example, PowerGrate sends 3.
	/// </summary>
	static readonly string[] tileNames = { "", "Floor", "Ladder", "PowerGrate", "SolarHull" };
	// the items the player places (the others are footprint parts); ids as playerBuilder.loadAnimators names them
	static readonly int[] buildItems = { 1, 2, 3, 4, 5, 6, 7, 8, 12, 13, 14, 16, 18, 20, 21, 22, 23, 25, 26, 28, 29, 30, 34, 35, 36, 37, 38 };
	/// <summary>
	/// This array is indexed by item id rather than by position in buildItems, so ids that are not
	/// built are empty strings. It has 39 entries (ids 0 to 38), and every id in buildItems has a
	/// non-empty name. Any id added to buildItems must stay below the length, or the lookup throws
	/// IndexOutOfRangeException.
	/// </summary>
	static readonly string[] itemNames = {
		"", "Bulkhead", "AirlockIn", "AirlockOut", "Table", "Chair", "Bed", "Suits", "SmallContainer", "", "", "",
		"LargeContainer", "LifeSupport", "Refinery", "", "FoodUnit", "", "ResearchDesk", "", "PowerCell", "Wire", "PotPlant",
		"PlantingBay", "", "FoodDispenser", "Lab", "", "Transformer", "LargeWire", "ShieldGenerator", "", "", "",
		"FuelProcessor", "FuelLine", "EngineCore", "Injector", "Ignitor" };

	/// <summary>
	/// Creates the builderUI component and fills its fields, then wires each menu button to
	/// builderUI or playerBuilder methods. Singleplayer calls it after the inventory, log, bug
	/// reporter and tutorial are built, passing the canvas, the UI group and the playerBuilder it
	/// made.
	/// </summary>
	static void Interface(Transform canvas, Transform group, playerBuilder pb)
	{
		builderUI b = Obj("BuilderUI", canvas).AddComponent<builderUI>();

		// With a null parent, the grid is a scene root object drawn by a SpriteRenderer, not a
		// panel on the canvas.
		GameObject grid = Obj("Grid", null);
		grid.AddComponent<SpriteRenderer>();
		b.grid = grid;
		// cell (31,31) of the layer in view is at the camera's height on loading (playerBuilder.readGameSave)
		b.firstCellOrigin = Obj("FirstCellOrigin", null).transform;
		// The parent is null, so this position is in world units rather than canvas coordinates.
		b.firstCellOrigin.position = new Vector3(0, -5, 0);

		// hover readouts, shown at the pointer
		b.xyzText = Label("CursorCell", group, "", 60, 680);
		// Readout returns the inactive panel and hands back its Text. The panel goes into the
		// ...Info field and the Text into the matching ...txt field.
		b.roomInfo = Readout("RoomInfo", canvas, out b.roomOxygentxt);
		b.powerInfo = Readout("PowerInfo", canvas, out b.roomPowertxt);
		b.highPowerInfo = Readout("HighPowerInfo", canvas, out b.highPowertxt);
		b.shieldInfo = Readout("ShieldInfo", canvas, out b.shieldInfotxt);
		b.fuelInfo = Readout("FuelInfo", canvas, out b.fuelInfotxt);
		// For food and dock only the Text is stored on builderUI. The panel itself is not kept in
		// any field.
		Readout("FoodInfo", canvas, out b.foodInfo);
		Readout("DockInfo", canvas, out b.dockInfo);
		b.dockInfo.text = "Trade dock";
		// The rotate and meteor Texts are locals. Their text is set once here, and builderUI keeps
		// only the panel.
		Text rotate;
		b.rotateInfo = Readout("RotateInfo", canvas, out rotate);
		rotate.text = "R to rotate";
		Text meteor;
		// Unlike the other readouts, the meteor warning is parented to the UI group rather than
		// directly to the canvas.
		b.meteorText = Readout("MeteorWarning", group, out meteor);
		meteor.text = "Meteor shower!";
		GameObject tooltip = Readout("Tooltip", canvas, out b.tooltipText);
		b.tooltip = tooltip;
		b.cursorInfo = Label("CursorInfo", canvas, "", 0, 0, false);

		b.speedText = Label("Speed", group, "", 640, 700);
		// The four speed buttons send 0 to 3 to changeSpeed. They sit 40 apart, from x 560 to 680,
		// on y 670.
		Btn("Pause", group, "||", () => b.changeSpeed(0), 560, 670);
		Btn("Speed1", group, "x1", () => b.changeSpeed(1), 600, 670);
		Btn("Speed2", group, "x2", () => b.changeSpeed(2), 640, 670);
		Btn("Speed3", group, "x3", () => b.changeSpeed(3), 680, 670);
		b.creditsText = Label("Credits", group, "", 800, 700);
		b.renownText = Label("Renown", group, "", 900, 700);

		// the build menu: a tool is a placing type (0 tile, 1 item, 2 salvage, 3 cancel) and number
		GameObject build = Panel("BuildMenu", group, true, 40, 300);
		for (int i = 1; i < tileNames.Length; i++)
		{
			// C# shares one for-loop variable across all iterations, so each lambda needs its own
			// copy. Without the copy, every tile button would send 5 (tileNames.Length), the value
			// i has when the loop ends.
			int n = i;
			// Tile buttons stack 25 apart in the first column: Floor (i 1) at y 275 down to
			// SolarHull (i 4) at y 200.
			Btn(tileNames[i], build.transform, tileNames[i], () => { pb.changePlacingType(0); pb.changePlacingNumber(n); }, 0, 300 - 25 * i);
		}
		for (int i = 0; i < buildItems.Length; i++)
		{
			// n is the item id, not the loop index. For example, i 8 gives id 12, LargeContainer.
			// Item buttons fill a second column at x 170, and the last one (i 26, Ignitor) lands
			// at y -350.
			int n = buildItems[i];
			Btn(itemNames[n], build.transform, itemNames[n], () => { pb.changePlacingType(1); pb.changePlacingNumber(n); }, 170, 300 - 25 * i);
		}
		// Salvage and cancel differ only in placing type (2 and 3); both pass placing number 1.
		Btn("Salvage", build.transform, "Salvage", () => { pb.changePlacingType(2); pb.changePlacingNumber(1); }, 0, 150);
		Btn("CancelJobs", build.transform, "Cancel jobs", () => { pb.changePlacingType(3); pb.changePlacingNumber(1); }, 0, 125);
		Btn("StopPlacing", build.transform, "Inspect", pb.stopPlacing, 0, 100);

		GameObject mine = Panel("MineMenu", canvas, false);
		b.mineMenu = mine;
		Label("MineText", mine.transform, "Click to mine");
		b.mineIcon = Img("MineIcon", mine.transform, 0, -20);

		// crew list and mood panel
		Btn("Crew", group, "Crew", b.toggleMeepList, 1000, 670);
		// The crew list starts inactive and is shown and hidden only through the Crew button's
		// toggleMeepList.
		GameObject list = Panel("CrewList", group, false, 1000, 500);
		b.meepList = list;
		b.meepListContent = Panel("CrewListContent", list.transform, true, 0, 130).transform;
		b.meepleSlotPrefab = MeepSlotPrefab();
		GameObject mood = Panel("MeepMenu", canvas, false);
		b.meepMenu = mood;
		b.meepName = Label("MeepName", mood.transform, "", 0, 80);
		b.meepRole = Label("MeepRole", mood.transform, "", 0, 60);
		b.meepRoleImage = Img("MeepRoleImage", mood.transform, -80, 70);
		b.meepMoodBar = Img("MeepMoodBar", mood.transform, 0, 40);
		b.moodIndexLeft = Panel("MoodIndexLeft", mood.transform, true, -50, 40);
		b.moodIndexRight = Panel("MoodIndexRight", mood.transform, true, 50, 40);
		b.meepMoodIndex = Img("MeepMoodIndex", mood.transform, 0, 40).gameObject;
		// Eight mood lines, 20 apart, from y 20 down to y -120.
		b.meepMood = new Text[8];
		for (int i = 0; i < 8; i++) b.meepMood[i] = Label("MeepMood" + i, mood.transform, "", 0, 20 - 20 * i);
		// One blank sprite per entry of meeple.roles, so icon index and role index line up.
		b.meepleRoleIcon = new Sprite[meeple.roles.Length];
		for (int i = 0; i < b.meepleRoleIcon.Length; i++) b.meepleRoleIcon[i] = Blank("role" + i);

		// research: one button a tech; recruits of some roles need a tech (builderUI.meepleTechRequired)
		Btn("ResearchMenuButton", group, "Research", b.toggleResearchMenu, 1080, 670);
		GameObject research = Panel("ResearchMenu", group, false, 640, 400);
		b.researchMenu = research;
		b.researchPointsText = Label("ResearchPoints", research.transform, "", 0, 250);
		Btn("CloseResearch", research.transform, "Close", b.toggleResearchMenu, 0, -250);
		GameObject info = Panel("ResearchInfo", research.transform, false, 300, 0);
		b.researchInfo = info;
		b.researchTitle = Label("ResearchTitle", info.transform, "", 0, 20);
		b.researchDescription = Label("ResearchDescription", info.transform, "", 0, 0);
		// Techs are laid out three to a row. For example, i 4 has column 1 and row 1, which puts
		// it at x -100, y 90.
		researchButton[] techs = new researchButton[builderUI.research.Length];
		for (int i = 0; i < techs.Length; i++)
		{
			// Btn receives a null action, so the first listener is the click sound.
			// clickToResearch is added after it and runs second.
			Button btn = Btn("Research" + i, research.transform, "", null, -200 + 100 * (i % 3), 150 - 60 * (i / 3));
			researchButton tech = btn.gameObject.AddComponent<researchButton>();
			tech.id = i;
			tech.btn = btn;
			tech.img = btn.GetComponent<Image>();
			tech.title = "Research " + (i + 1);
			tech.description = "";
			btn.onClick.AddListener(tech.clickToResearch);
			techs[i] = tech;
		}
		// This is a separate pass because requiredTechs refers to techs[3], which has to exist
		// before any tech can point to it.
		for (int i = 0; i < techs.Length; i++)
		{
			// IndexOf gives the first role whose required tech is i, or -1 if there is none. Role
			// 0 is excluded by the test below.
			int role = System.Array.IndexOf(builderUI.meepleTechRequired, i);
			if (role > 0)
			{
				techs[i].title = meeple.roles[role] + " training";
				techs[i].description = "Traders bring " + meeple.roles[role].ToLower() + "s to recruit.";
			}
			// A tech that trains a role (role above 0), other than tech 0 and tech 3, requires
			// tech 3. Every other tech requires nothing.
			techs[i].requiredTechs = i > 0 && role > 0 && i != 3 ? new researchButton[] { techs[3] } : new researchButton[0];
			// Btn gives each button a child named "Label", so the title is written there after it
			// has been settled.
			techs[i].transform.Find("Label").GetComponent<Text>().text = techs[i].title;
		}

		// refinery and laboratory requests; the tickets are in the inventory panel
		Btn("RefineryMenuButton", group, "Refinery", b.toggleRefineryMenu, 1160, 670);
		GameObject refinery = Panel("RefineryMenu", group, false, 640, 400);
		b.refineryMenu = refinery;
		// There are 16 products, ids 4 to 19, labelled 1 to 16 and laid out four per row. For
		// example, q 9 is index 5, which is column 1 and row 1, at x -70, y 160.
		for (int q = 4; q < 20; q++)
		{
			int n = q;
			Btn("Request" + q, refinery.transform, "Product " + (q - 3), () => b.requestProduct(n), -200 + 130 * ((q - 4) % 4), 200 - 40 * ((q - 4) / 4));
		}
		Btn("CloseRefinery", refinery.transform, "Close", b.toggleRefineryMenu, 0, -250);
		GameObject recipe = Panel("RecipeInfo", canvas, false);
		b.recipeInfo = recipe;
		// Four mineral lines, 20 apart, in the recipe panel.
		b.recipeAmounts = new Text[4];
		for (int i = 0; i < 4; i++) b.recipeAmounts[i] = Label("RecipeMineral" + i, recipe.transform, "", 0, -20 * i);

		// trading with a docked ship
		GameObject trade = Panel("TradeMenu", group, false, 640, 400);
		b.tradeMenu = trade;
		b.tradeCreditsText = Label("TradeCredits", trade.transform, "", 0, 300);
		// 16 stock rows, 25 apart. Each row's Buy and Sell buttons pass the row index.
		b.tradeStock = new Text[16];
		for (int i = 0; i < 16; i++)
		{
			int n = i;
			b.tradeStock[i] = Label("Stock" + i, trade.transform, "", -200, 260 - 25 * i);
			Btn("Buy" + i, trade.transform, "Buy", () => b.buyResource(n), -20, 260 - 25 * i);
			Btn("Sell" + i, trade.transform, "Sell", () => b.sellResource(n), 60, 260 - 25 * i);
		}
		// Nine recruit rows sit beside the stock rows at the same heights. Each row's Recruit
		// button passes its index.
		b.recruitTexts = new Text[9];
		for (int i = 0; i < 9; i++)
		{
			int n = i;
			b.recruitTexts[i] = Label("RecruitInfo" + i, trade.transform, "", 250, 260 - 25 * i);
			Btn("Recruit" + i, trade.transform, "Recruit", () => b.recruit(n), 430, 260 - 25 * i);
		}
		Btn("CloseTrade", trade.transform, "Close", b.closeTradeMenu, 0, -200);

		b.meteorPrefab = Prefab("Meteor", typeof(SpriteRenderer));
		b.flashPrefab = Prefab("CellFlash", typeof(SpriteRenderer));
		b.creditIconPrefab = Prefab("CreditIcon", typeof(SpriteRenderer));
		// Five chunk prefabs, each with only a SpriteRenderer.
		b.chunkPrefabs = new GameObject[5];
		for (int i = 0; i < 5; i++) b.chunkPrefabs[i] = Prefab("Chunk" + i, typeof(SpriteRenderer));
	}

	/// <summary>
	/// A panel with one Text, hidden until the game shows it.
	/// </summary>
	static GameObject Readout(string name, Transform parent, out Text text)
	{
		// The panel uses Panel's defaults: inactive, 100 by 100, at 0,0. Its Text child is named
		// after the panel with "Text" appended.
		GameObject g = Panel(name, parent, false);
		text = Label(name + "Text", g.transform, "");
		return g;
	}

	/// <summary>
	/// A row of the crew list: role icon, mood colour and name; clicking it follows the crew member.
	/// </summary>
	static GameObject MeepSlotPrefab()
	{
		// The row is 200 wide. The Text sits on the root itself, with the role icon at the left
		// edge (x -90) and the mood image at the right edge (x 90).
		GameObject p = Engine.Prefab("MeepSlot");
		p.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 30);
		meepleSlot slot = p.AddComponent<meepleSlot>();
		slot.txt = p.AddComponent<Text>();
		slot.img = Img("RoleIcon", p.transform, -90, 0);
		slot.mood = Img("Mood", p.transform, 90, 0);
		return p;
	}

	/// <summary>
	/// Builds gameUI and its menu panel on the canvas. The Menu button on the UI group and the
	/// menu's Resume button both call toggleMenu, so the same action opens and closes the menu.
	/// </summary>
	static void GameMenu(Transform canvas, Transform group, bugReporter bugs)
	{
		gameUI g = Obj("GameUI", canvas).AddComponent<gameUI>();
		g.reporter = bugs;
		GameObject menu = Panel("GameMenu", canvas, false, 640, 400);
		g.menu = menu;
		Btn("Menu", group, "Menu", g.toggleMenu, 1240, 700);
		Btn("Resume", menu.transform, "Resume", g.toggleMenu, 0, 100);
		Btn("Save", menu.transform, "Save", g.openSaveMenu, 0, 60);
		Btn("Load", menu.transform, "Load", g.openLoadMenu, 0, 20);
		Btn("GameOptions", menu.transform, "Options", g.openOptions, 0, -20);
		Btn("ReportBug", menu.transform, "Report a bug", g.reportBug, 0, -60);
		Btn("QuitToTitle", menu.transform, "Quit to title", g.quitToTitle, 0, -100);
	}
}
