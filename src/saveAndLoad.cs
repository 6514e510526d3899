/*
 * Drives the save and load menus. It scans Application.persistentDataPath for files prefixed
 * "[MSSAVE]" and "[MSSSC]", spawns one saveSlot row per save, and answers row clicks by showing
 * the slot name and its screenshot. The private selectedSlot is shared state: selection, delete
 * requests and editSaveName overwrite it, and saving, loading and delete confirmations act on
 * whatever it last holds. Deleting, overwriting and in-game loading pass through confirmation
 * panels first. The static multiplayer flag decides whether a load hosts a match or opens the
 * singleplayer scene.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Prototype.NetworkLobby;

public class saveAndLoad : MonoBehaviour {
	public static saveAndLoad self = null;

	public LobbyManager lobbyManager;

	public GameObject loadMenu;
	public Text selectedLoadSlotName;
	public Image screenshotLoadImage;

	public GameObject saveMenu;
	public Text selectedSaveSlotName;
	public Image screenshotSaveImage;
	public Text saveField;
	public GameObject overwriteMenu;  
	public GameObject inGameLoadConfirm;
	
	public GameObject deleteLoadMenu;
	public GameObject deleteSaveMenu;
	public GameObject nullNameSave;

	public Scrollbar loadScroll;
	public Scrollbar saveScroll;
	public Transform loadSlotOrigin;
	public RectTransform loadSlotlist;
	public Transform saveSlotOrigin;
	public RectTransform saveSlotlist;
	public GameObject loadSlotPrefab;
	public GameObject saveSlotPrefab;
	public GameObject backMenu;
	private List<GameObject> loadSlots = new List<GameObject>();
	private List<GameObject> saveSlots = new List<GameObject>();
	/// <summary>
	/// Holds the slot name without its prefix. An empty string means nothing is chosen, which
	/// saveButton rejects.
	/// </summary>
	private string selectedSlot = "";
	/// <summary>
	/// Holds the full paths from the latest createLoadSlots or createSaveSlots scan. The select and
	/// delete methods search this cached list rather than rescanning.
	/// </summary>
	private string[] savefiles;
	private string[] screenshotFiles;
	private float yinc = 24;

	public GameObject loadScreen;

	/// <summary>
	/// This is static, so another menu can set it before the load menu opens. It is cleared when
	/// the load menu closes or when a load consumes it.
	/// </summary>
	public static bool multiplayer = false;

	void Awake() {
		self = this;
	}
	/// <summary>
	/// backMenu is shown exactly when the load menu is hidden, so opening swaps one panel for the
	/// other and rebuilds the rows from disk.
	/// </summary>
	public void toggleLoadMenu(GameObject backToMenu){
		backMenu = backToMenu;
		loadMenu.SetActive(!loadMenu.activeSelf);
		backMenu.SetActive(!loadMenu.activeSelf);
		if (loadMenu.activeSelf == true) {
			clearInfo ();
			clearSlots ();
			createLoadSlots ();
		} 
		else{
			multiplayer = false;
		}
	}
	public void toggleSaveMenu(GameObject backToMenu){
		backMenu = backToMenu;
		saveMenu.SetActive (!saveMenu.activeSelf);
		backMenu.SetActive (!saveMenu.activeSelf);


		if (saveMenu.activeSelf == true) {
			clearInfo ();
			clearSlots ();
			createSaveSlots ();
		}
	}
	/// <summary>
	/// Both lists must be emptied because the create methods start at the list's current Count.
	/// Leftover entries would make them skip that many files.
	/// </summary>
	public void clearSlots(){
		for (int i = 0; i < saveSlots.Count; i++){
			Destroy (saveSlots [i]);
		}
		for (int i = 0; i < loadSlots.Count; i++){
			Destroy (loadSlots [i]);
		}
		saveSlots.Clear ();
		loadSlots.Clear ();
	}
	public void selectSlot(string slotname){
		selectedSlot = slotname;
		selectedLoadSlotName.text = selectedSlot;
		for (int i = 0; i < savefiles.Length; i++) {
			if (File.Exists (savefiles [i])) {
				// The slot name is the text after the first ']'. For example, a path ending in
				// "[MSSAVE]base1" gives parts[1] = "base1".
				string[] parts = savefiles [i].Split (']');
				if (parts [1] == slotname) {
					dataController.loadGameData (savefiles [i]);
				}
			}
		}

		// Screenshots are rescanned on every selection, so one written after the last slot scan is
		// still found.
		screenshotFiles = Directory.GetFiles (Application.persistentDataPath, "[MSSSC]*");
		bool foundscreenshot = false;
		for (int a = 0; a < screenshotFiles.Length; a++) {
			if (File.Exists (screenshotFiles [a])) {
				string[] parts = screenshotFiles [a].Split (']');
				if (parts[1] == slotname) {
					foundscreenshot = true;
					byte[] fileData = File.ReadAllBytes (screenshotFiles[a]);
					// The previous screenshot's sprite and texture are released before a new pair is made.
					if (screenshotLoadImage.sprite != null) {
						Destroy (screenshotLoadImage.sprite.texture);
						Destroy (screenshotLoadImage.sprite);
					}
					// The starting size comes from the image rect, but LoadImage resizes the
					// texture to the PNG's own dimensions. That is why the sprite rect reads
					// tex.width and tex.height afterwards.
					Texture2D tex = new Texture2D ((int)screenshotLoadImage.rectTransform.rect.width, (int)screenshotLoadImage.rectTransform.rect.height);
					tex.LoadImage (fileData);
					screenshotLoadImage.sprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
				}
			}
		}
		// A black tint marks a slot with no screenshot; white shows the loaded sprite untinted.
		if (!foundscreenshot) {
			screenshotLoadImage.color = Color.black;
		} else {
			screenshotLoadImage.color = Color.white;
		}
	} 
	public void selectSaveSlot(string slotname){
		selectedSlot = slotname;
		selectedSaveSlotName.text = selectedSlot;
		// Filling saveField means an immediate save targets this same name, which saveButton then
		// routes to the overwrite prompt.
		saveField.text = selectedSlot;
		for (int i = 0; i < savefiles.Length; i++) {
			if (File.Exists (savefiles [i])) {
				string[] parts = savefiles [i].Split (']');
				if (parts [1] == slotname) {
					dataController.loadGameData (savefiles [i]);
				}
			}
		}

		screenshotFiles = Directory.GetFiles (Application.persistentDataPath, "[MSSSC]*");
		bool foundscreenshot = false;
		for (int a = 0; a < screenshotFiles.Length; a++) {
			if (File.Exists (screenshotFiles [a])) {
				string[] parts = screenshotFiles [a].Split (']');
				if (parts[1] == slotname) {
					foundscreenshot = true;
					byte[] fileData = File.ReadAllBytes (screenshotFiles[a]);
					// The previous screenshot's sprite and texture are released before a new pair is made.
					if (screenshotSaveImage.sprite != null) {
						Destroy (screenshotSaveImage.sprite.texture);
						Destroy (screenshotSaveImage.sprite);
					}
					Texture2D tex = new Texture2D ((int)screenshotSaveImage.rectTransform.rect.width, (int)screenshotSaveImage.rectTransform.rect.height);
					tex.LoadImage (fileData);
					screenshotSaveImage.sprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
				}
			}
		}
		if (!foundscreenshot) {
			screenshotSaveImage.color = Color.black;
		} else {
			screenshotSaveImage.color = Color.white;
		}
	} 
	/// <summary>
	/// Only records the name and opens the confirmation panel; the file is removed in
	/// confirmDeleteLoadSlot.
	/// </summary>
	public void deleteLoadSlot(string slotname){
		deleteLoadMenu.SetActive (true);
		selectedSlot = slotname;
	}
	public void deleteSaveSlot(string slotname){
		deleteSaveMenu.SetActive (true);
		selectedSlot = slotname;
	}
	/// <summary>
	/// Every cached path whose name part equals slotname is deleted.
	/// </summary>
	private void deleteSlot(string slotname){
		for (int i = 0; i < savefiles.Length; i++) {
			if (File.Exists (savefiles [i])) {
				string[] parts = savefiles [i].Split (']');
				if (parts [1] == slotname) {
					Debug.Log ("deleting slot");
					File.Delete (savefiles [i]);
				}
			}
		}
	} 
	/// <summary>
	/// The list is cleared and rescanned after deleting so that the removed slot's row disappears.
	/// </summary>
	public void confirmDeleteLoadSlot(){
		deleteLoadMenu.SetActive (false);
		deleteSlot(selectedSlot);
		clearInfo ();
		clearSlots ();
		createLoadSlots ();
	}
	public void confirmDeleteSaveSlot(){
		deleteSaveMenu.SetActive (false);
		deleteSlot(selectedSlot);
		clearInfo ();
		clearSlots ();
		createSaveSlots ();
	}
	public void dontDeleteSlot(){
		deleteSaveMenu.SetActive (false);
		deleteLoadMenu.SetActive (false);
	}
	private void createLoadSlots(){
		savefiles = Directory.GetFiles (Application.persistentDataPath, "[MSSAVE]*");
		// Height is (24 + 24 per save) × UIScale; for example, three saves at scale 1 give 96.
		loadSlotlist.sizeDelta = new Vector2(loadSlotlist.rect.width, (24 + yinc*savefiles.Length)*options.UIScale);
		loadSlotlist.position = loadSlotOrigin.position;
		for (int i = loadSlots.Count; i < savefiles.Length; i++) {
			if (File.Exists (savefiles [i])) {
				Vector3 spawnpos = loadSlotOrigin.position;
				// Row i sits (24·i + 12) × UIScale below the origin: row 0 at 12, row 1 at 36 at
				// scale 1.
				spawnpos.y -= (yinc * i+12)*options.UIScale;
				string[] parts = savefiles [i].Split (']');
				GameObject newSlot = Instantiate (loadSlotPrefab, spawnpos, Quaternion.identity);
				newSlot.transform.localScale = new Vector3 (options.UIScale, options.UIScale, options.UIScale);
				loadSlots.Add (newSlot);
				newSlot.transform.SetParent (loadSlotlist, true);
				newSlot.GetComponent<Text> ().text = parts [1];
				// This flag routes the row's click and delete to the load-menu handlers.
				newSlot.GetComponent<saveSlot> ().loadSlot = true;
			}
		}
	}
	private void createSaveSlots(){
		savefiles = Directory.GetFiles (Application.persistentDataPath, "[MSSAVE]*");
		saveSlotlist.sizeDelta = new Vector2(saveSlotlist.rect.width, (24 + yinc*savefiles.Length)*options.UIScale);
		saveSlotlist.position = saveSlotOrigin.position;
		for (int i = saveSlots.Count; i < savefiles.Length; i++) {
			if (File.Exists (savefiles [i])) {
				Vector3 spawnpos = saveSlotOrigin.position;
				spawnpos.y -= (yinc * i+12)*options.UIScale;
				string[] parts = savefiles [i].Split (']');
				GameObject newSlot = Instantiate (saveSlotPrefab, spawnpos, Quaternion.identity);
				newSlot.transform.localScale = new Vector3 (options.UIScale, options.UIScale, options.UIScale);
				saveSlots.Add (newSlot);
				newSlot.transform.SetParent (saveSlotlist, true);
				newSlot.GetComponent<Text> ().text = parts [1];
			}
		}
	}
	public void editSaveName(){
		selectedSlot = saveField.text;
	}
	public void saveButton(){
		// Both tests check for an empty name. A nameless save opens the nullNameSave warning
		// instead.
		if(selectedSlot!=string.Empty && selectedSlot != ""){
			// If a file with this name already exists, the save goes through overwriteMenu, whose
			// confirmOverwrite calls writeSave.
			string path = Path.Combine (Application.persistentDataPath, "[MSSAVE]" + selectedSlot);
			if(File.Exists(path)){
				overwriteMenu.SetActive(true);
			}
			else{
				writeSave();
			}
		}
		else{
			nullNameSave.SetActive(true);
		}
	}	
	public void loadGameButtonInGame(){
		inGameLoadConfirm.SetActive (true);
	}
	public void confirmLoad(){
		loadGameButton ();
	}
	public void cancelLoad(){
		inGameLoadConfirm.SetActive (false);
	}
	public void loadGameButton(){
		// The path is built from selectedSlot alone, so confirmLoad loads whichever slot name was
		// set last.
		string path = Path.Combine (Application.persistentDataPath, "[MSSAVE]" + selectedSlot);
		if (File.Exists (path)) {
			// Game data is reset before the file is read, and the load screen is shown before
			// hosting or the scene change begins.
			dataController.resetCurrentGameData ();
			loadScreen.SetActive (true);
			dataController.loadGameData(path);
			if(multiplayer){
				multiplayer = false;
				titleUI.self.hostMatch();
			}
			else{
				SceneManager.LoadScene("singleplayer");
			}
		} 
		else {
			Debug.LogError ("   -   could not retrieve save file (file path does not exist)   -   ");
		}
	}

	public void oopsNullSave(){
		nullNameSave.SetActive (false);
	}
	private void clearInfo(){
		selectedSaveSlotName.text = string.Empty;
		selectedLoadSlotName.text = string.Empty;
		screenshotLoadImage.color = Color.black;
		screenshotSaveImage.color = Color.black;
		loadScroll.value = 1;
		saveScroll.value = 1;
	}
	private void writeSave(){
		// The four assignment calibrations run first, ahead of saveGameData and the file write.
		playerBuilder.self.calibrateRoomAssignment ();
		playerBuilder.self.calibrateCircuitAssignment ();
		playerBuilder.self.calibrateHighCircuitAssignment ();
        playerBuilder.self.calibrateFuelLineAssignment();

        dataController.saveGameData ();
		dataController.saveGameDataToFile(selectedSlot);
		// toggleSaveMenu hides the save menu and re-shows backMenu, and the next line hides
		// backMenu as well. Both menus are therefore inactive when saveScreenshot is called.
		toggleSaveMenu (backMenu);
		backMenu.SetActive (false);
		gameUI.menuOpen = false;
		dataController.saveScreenshot (selectedSlot);
		clearInfo ();
		clearSlots ();
	}
	public void confirmOverwrite(){
		writeSave();
		overwriteMenu.SetActive(false);
	}
	public void cancelOverwrite(){
		overwriteMenu.SetActive(false);
	}
}
