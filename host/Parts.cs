// The start, standing in for the Unity engine's player: it builds the scenes in code and runs them.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panels both scenes hold: the options menu and the save and load menus.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// 22 actions. An action's index is passed to rebindKey and also sets the length of
	/// keycodeText. Rows step down 25 from y 650, so the last row (index 21) is at y 125.
	/// </summary>
	static readonly string[] keyNames = {
		"Move left", "Move right", "Move up", "Move down", "Move left (2nd)", "Move right (2nd)", "Move up (2nd)",
		"Move down (2nd)", "Zoom", "Layer down", "Layer up", "Layer down (2nd)", "Layer up (2nd)", "Home", "Pause",
		"Speed up", "Slow down", "Build", "Salvage", "Cancel", "Rotate", "Trade airlock" };

	/// <summary>
	/// The options object and its menu (inactive until opened). The menu's positions are screen
	/// positions: a grabbed slider follows the mouse's x from 400 (left end) to 800 (right end).
	/// </summary>
	static options Options(Transform canvas, CanvasScaler scaler)
	{
		// Creates the options component on the canvas and hands it the canvas's scaler. Everything
		// after this fills its menu fields.
		options o = Obj("OptionsManager", canvas).AddComponent<options>();
		o.CScaler = scaler;
		GameObject menu = Panel("OptionsMenu", canvas, false);
		o.menu = menu;
		// Tabs pass 0 to 3 to changeOptionsMenu, in the order visual, audio, general, key
		// bindings.
		Btn("VisualTab", menu.transform, "Visual", () => o.changeOptionsMenu(0), 300, 700);
		Btn("AudioTab", menu.transform, "Audio", () => o.changeOptionsMenu(1), 500, 700);
		Btn("GeneralTab", menu.transform, "General", () => o.changeOptionsMenu(2), 700, 700);
		Btn("KeybindingTab", menu.transform, "Key bindings", () => o.changeOptionsMenu(3), 900, 700);
		Btn("OptionsCancel", menu.transform, "Cancel", o.cancelOptions, 500, 100);
		Btn("OptionsConfirm", menu.transform, "Confirm", o.confirmOptions, 700, 100);

		GameObject visual = Panel("VisualMenu", menu.transform);
		o.visualMenu = visual;
		Label("ResolutionCaption", visual.transform, "Resolution", 200, 600);
		// These are button labels only. changeResolution receives the index 0 to 3, not the text.
		string[] res = { "2730 x 1536", "2464 x 1536", "3690 x 2304", "Custom" };
		o.resButtons = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			int n = i;
			// The copy n keeps each lambda's index. Buttons are 200 apart, from x 400 to x 1000.
			o.resButtons[i] = Btn("Resolution" + i, visual.transform, res[i], () => o.changeResolution(n), 400 + 200 * i, 600).transform;
		}
		// The marker starts above the first resolution button, 30 higher than that row.
		o.resMarker = Img("ResolutionMarker", visual.transform, 400, 630).transform;
		o.customWidth = Field("CustomWidth", visual.transform, null, 400, 550);
		o.customHeight = Field("CustomHeight", visual.transform, null, 600, 550);
		Btn("ApplyResolution", visual.transform, "Apply", o.setCustomResolution, 800, 550);
		// This panel is inactive until shown; its timer label starts at "5".
		GameObject timerMenu = Panel("ResolutionTimer", visual.transform, false, 600, 480);
		o.timerMenu = timerMenu;
		Label("KeepResolution", timerMenu.transform, "Keep this resolution?");
		o.timer = Label("Timer", timerMenu.transform, "5", 0, -20);
		Btn("ConfirmResolution", timerMenu.transform, "Keep", o.confirmResolution, 0, -50);
		Btn("Fullscreen", visual.transform, "Fullscreen", o.toggleFullscreen, 400, 400);
		o.fullscreenMarker = Img("FullscreenMarker", visual.transform, 500, 400).gameObject;
		Label("UIScaleCaption", visual.transform, "UI scale", 200, 300);
		// Each scale becomes a button labelled with its percent. For example, 1.25 gives "125%",
		// and the float itself is passed to changeUIScale.
		float[] scales = { 0.75f, 1f, 1.25f, 1.5f, 2f, 3f };
		o.scaleButtons = new Transform[scales.Length];
		for (int i = 0; i < scales.Length; i++)
		{
			// The float is copied for each lambda, just as the integer indices are elsewhere.
			float s = scales[i];
			o.scaleButtons[i] = Btn("Scale" + i, visual.transform, (s * 100) + "%", () => o.changeUIScale(s), 400 + 100 * i, 300).transform;
		}
		o.scaleMarker = Img("ScaleMarker", visual.transform, 400, 330).transform;

		GameObject audio = Panel("AudioMenu", menu.transform, false);
		o.audioMenu = audio;
		// These two empty panels sit at x 400 and x 800, the two ends a grabbed slider moves
		// between.
		o.volumeL = Panel("VolumeLeft", audio.transform, true, 400, 0).transform;
		o.volumeR = Panel("VolumeRight", audio.transform, true, 800, 0).transform;
		// The which values are 0 for master, 1 for sound and 2 for music volume.
		o.masterSlider = Slider("MasterVolume", audio.transform, 0, 600);
		o.masterText = Label("MasterText", audio.transform, "", 900, 600);
		o.soundSlider = Slider("SoundVolume", audio.transform, 1, 500);
		o.soundText = Label("SoundText", audio.transform, "", 900, 500);
		o.musicSlider = Slider("MusicVolume", audio.transform, 2, 400);
		o.musicText = Label("MusicText", audio.transform, "", 900, 400);

		GameObject general = Panel("GeneralMenu", menu.transform, false);
		o.generalMenu = general;
		Label("CameraCaption", general.transform, "Camera sensitivity", 200, 600);
		o.camSliderL = Panel("CameraLeft", general.transform, true, 400, 600).transform;
		o.camSliderR = Panel("CameraRight", general.transform, true, 800, 600).transform;
		// The camera slider uses which -1, setting it apart from the three volume sliders.
		o.camSlider = Slider("CameraSensitivity", general.transform, -1, 600);
		o.camSensitivityText = Label("CameraText", general.transform, "", 900, 600);
		Btn("SimplePathfinding", general.transform, "Simpler pathfinding", () => o.toggleSimplePathfinding(), 400, 500);
		o.pathfindingMarker = Img("PathfindingMarker", general.transform, 500, 500).gameObject;

		GameObject keys = Panel("KeybindingMenu", menu.transform, false);
		o.keybindingMenu = keys;
		o.keycodeText = new Text[keyNames.Length];
		for (int i = 0; i < keyNames.Length; i++)
		{
			int n = i;
			Label("KeyCaption" + i, keys.transform, keyNames[i], 300, 650 - 25 * i);
			// Btn's child "Label" Text is stored, so options can write each action's key onto its
			// rebind button.
			o.keycodeText[i] = Btn("Rebind" + i, keys.transform, "", () => o.rebindKey(n), 500, 650 - 25 * i).transform.Find("Label").GetComponent<Text>();
		}
		Btn("ResetBindings", keys.transform, "Reset to defaults", o.resetDefaultBindings, 800, 650);
		GameObject waiting = Panel("WaitingForKey", keys.transform, false, 800, 400);
		o.waitingForKeyPress = waiting;
		Label("PressAKey", waiting.transform, "Press a key");
		return o;
	}

	/// <summary>
	/// A 20 by 20 handle with an Image, placed at x 400 (the left end), carrying a SliderHandle
	/// with the given which.
	/// </summary>
	static Transform Slider(string name, Transform parent, int which, float y)
	{
		GameObject g = Panel(name, parent, true, 400, y, 20, 20);
		g.AddComponent<Image>();
		g.AddComponent<SliderHandle>().which = which;
		return g.transform;
	}

	/// <summary>
	/// The save and load menus (inactive until opened) and their slot prefabs. In the station scene
	/// the load button asks first.
	/// </summary>
	static saveAndLoad SaveAndLoad(Transform canvas, GameObject loadScreen, bool inGame)
	{
		// Creates saveAndLoad on the canvas and gives it the loading screen panel it was passed.
		saveAndLoad s = Obj("SaveAndLoad", canvas).AddComponent<saveAndLoad>();
		s.loadScreen = loadScreen;

		GameObject load = Panel("LoadMenu", canvas, false, 640, 400);
		s.loadMenu = load;
		Label("LoadTitle", load.transform, "Load game", 0, 300);
		s.selectedLoadSlotName = Label("SelectedLoadSlot", load.transform, "", 300, 200);
		s.screenshotLoadImage = Img("LoadScreenshot", load.transform, 300, 100);
		s.loadScroll = Bar("LoadScroll", load.transform, -50, 0);
		s.loadSlotOrigin = Panel("LoadSlotOrigin", load.transform, true, -200, 250).transform;
		// The slot list's RectTransform starts at 200 by 24, the same size as one slot row.
		s.loadSlotlist = Panel("LoadSlots", load.transform, true, -200, 250, 200, 24).GetComponent<RectTransform>();
		s.loadSlotPrefab = SlotPrefab("LoadSlot");
		// inGame decides which method the Load button calls. The station scene passes true.
		if (inGame)
			Btn("LoadGame", load.transform, "Load", s.loadGameButtonInGame, 300, -250);
		else
			Btn("LoadGame", load.transform, "Load", s.loadGameButton, 300, -250);
		// The lambda reads s.backMenu when clicked, not when built, so it picks up whatever
		// backMenu is set later.
		Btn("LoadBack", load.transform, "Back", () => s.toggleLoadMenu(s.backMenu), -300, -250);
		GameObject deleteLoad = Panel("DeleteLoadMenu", load.transform, false);
		s.deleteLoadMenu = deleteLoad;
		Label("DeleteLoadQuestion", deleteLoad.transform, "Delete this save?");
		Btn("ConfirmDeleteLoad", deleteLoad.transform, "Delete", s.confirmDeleteLoadSlot, -100, -50);
		Btn("CancelDeleteLoad", deleteLoad.transform, "Keep", s.dontDeleteSlot, 100, -50);
		GameObject confirm = Panel("LoadConfirm", load.transform, false);
		s.inGameLoadConfirm = confirm;
		Label("LoadQuestion", confirm.transform, "Unsaved progress will be lost. Load?");
		Btn("ConfirmLoad", confirm.transform, "Load", s.confirmLoad, -100, -50);
		Btn("CancelLoad", confirm.transform, "Cancel", s.cancelLoad, 100, -50);

		GameObject save = Panel("SaveMenu", canvas, false, 640, 400);
		s.saveMenu = save;
		Label("SaveTitle", save.transform, "Save game", 0, 300);
		s.selectedSaveSlotName = Label("SelectedSaveSlot", save.transform, "", 300, 200);
		s.screenshotSaveImage = Img("SaveScreenshot", save.transform, 300, 100);
		s.saveScroll = Bar("SaveScroll", save.transform, -50, 0);
		s.saveSlotOrigin = Panel("SaveSlotOrigin", save.transform, true, -200, 250).transform;
		s.saveSlotlist = Panel("SaveSlots", save.transform, true, -200, 250, 200, 24).GetComponent<RectTransform>();
		s.saveSlotPrefab = SlotPrefab("SaveSlot");
		// The name field shows what is typed in its text, which is what editSaveName reads.
		InputField nameField = Field("SaveName", save.transform, null, 300, -200);
		// The label is a child named "Text" inside the input field.
		s.saveField = Label("Text", nameField.transform, "");
		// The typed value is copied before editSaveName runs, so that call sees the current text
		// rather than the previous one.
		nameField.onValueChanged.AddListener(v => { s.saveField.text = v; s.editSaveName(); });
		Btn("SaveGame", save.transform, "Save", s.saveButton, 300, -250);
		Btn("SaveBack", save.transform, "Back", () => s.toggleSaveMenu(s.backMenu), -300, -250);
		GameObject deleteSave = Panel("DeleteSaveMenu", save.transform, false);
		s.deleteSaveMenu = deleteSave;
		Label("DeleteSaveQuestion", deleteSave.transform, "Delete this save?");
		Btn("ConfirmDeleteSave", deleteSave.transform, "Delete", s.confirmDeleteSaveSlot, -100, -50);
		Btn("CancelDeleteSave", deleteSave.transform, "Keep", s.dontDeleteSlot, 100, -50);
		GameObject overwrite = Panel("OverwriteMenu", save.transform, false);
		s.overwriteMenu = overwrite;
		Label("OverwriteQuestion", overwrite.transform, "Overwrite this save?");
		Btn("ConfirmOverwrite", overwrite.transform, "Overwrite", s.confirmOverwrite, -100, -50);
		Btn("CancelOverwrite", overwrite.transform, "Cancel", s.cancelOverwrite, 100, -50);
		GameObject nullName = Panel("NullNameSave", save.transform, false);
		s.nullNameSave = nullName;
		Label("NullNameWarning", nullName.transform, "Please enter a name for the save");
		Btn("OopsNullSave", nullName.transform, "OK", s.oopsNullSave, 0, -50);
		return s;
	}

	/// <summary>
	/// A slot row: its Text shows the save's name; clicking it selects, its child deletes.
	/// </summary>
	static GameObject SlotPrefab(string name)
	{
		// The Text and Button sit on the row's root. txt is fetched from the root after the Text
		// has been added.
		GameObject p = Engine.Prefab(name);
		RectTransform rt = p.AddComponent<RectTransform>();
		rt.sizeDelta = new Vector2(200, 24);
		p.AddComponent<Text>();
		p.AddComponent<Button>();
		saveSlot slot = p.AddComponent<saveSlot>();
		slot.txt = p.GetComponent<Text>();
		// The delete button is 24 by 24 at x 120, just past the right edge of the 200-wide row.
		GameObject delete = Panel("DeleteSlot", p.transform, true, 120, 0, 24, 24);
		delete.AddComponent<Image>();
		delete.AddComponent<Button>();
		Label("Label", delete.transform, "X");
		// PrefabWiring is added last, after the Text, Button, saveSlot and DeleteSlot child all
		// exist.
		p.AddComponent<PrefabWiring>();
		return p;
	}
}
