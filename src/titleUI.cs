/*
 * Runs the title screen: menu panels, new-game options, and starting singleplayer, tutorial or
 * networked matches. Awake sets the static self, fades the cover image out and adds an audio
 * source to AudioHandler.SoundSources; Start starts the matchmaker that hostMatch and
 * attemptJoinMatch rely on. Each show method calls hideMenus and then enables one panel. The
 * select methods store button indices and move the marker objects onto the chosen buttons;
 * newStation later reads those same indices to fill dataController.data before the "singleplayer"
 * scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;
public class titleUI : NetworkBehaviour {

	public GameObject changeLog;


    public Image screen;
	public GameObject mainMenu;
	public GameObject singeplayerMenu;
	public GameObject multiplayerMenu;
	public GameObject newGameMenu;
	public GameObject gameTypesMenu;
	public GameObject serverListMenu;
    public GameObject IPMenu;
	public GameObject hostingMenu;
	public GameObject NewServerMenu;
    public GameObject loadScreen;

	public Button[] stationChoices;
	public Button[] difficultyChoices;
	public Button[] resourceChoices;

	public GameObject stationMarker;
	public GameObject difficultyMarker;
	public GameObject resourceMarker;
	public string matchName = "";
	public string matchPassword = "";
	/// <summary>
	/// Defaults are used directly as array indices by setNewGameMarkers and newStation, so they
	/// must stay in range of the button arrays and newStations.stations.
	/// </summary>
	int stationChoice = 2;
	int difficultyChoice = 5;
	int resourceChoice = 2;
	public static titleUI self;
	AudioSource aud;

	void Awake() {
		self = this;
		// WaitForSeconds runs on scaled time, so a time scale of 0 would stall fadeoutScreen.
		Time.timeScale = 1;
        screen.gameObject.SetActive(true);
		StartCoroutine(fadeoutScreen());

        aud = gameObject.AddComponent<AudioSource>();
        // Volume is the product of the two option settings, e.g. 0.5 sound and 0.8 master gives
        // 0.4.
        aud.volume = options.soundVolume * options.masterVolume;
        AudioHandler.SoundSources.Add(aud);
    }

    public void toggleChangeLog()
    {
        changeLog.SetActive(!changeLog.activeSelf);
    }

	void Start ()
	{
 
        // matchMaker is used by hostMatch, attemptJoinMatch and RetrieveServers, so it is started
        // before any menu button can reach them.
        NetworkManager.singleton.StartMatchMaker();

	}

    public void playSound(AudioClip clip)
    {
        aud.PlayOneShot(clip);
    }

	/// <summary>
	/// Hides the menu panels only; changeLog and loadScreen keep their state.
	/// </summary>
	void hideMenus() {
		mainMenu.SetActive(false);
        singeplayerMenu.SetActive(false);
		multiplayerMenu.SetActive(false);
		newGameMenu.SetActive(false);
		gameTypesMenu.SetActive(false);
        IPMenu.SetActive(false);
        serverListMenu.SetActive(false);
        hostingMenu.SetActive(false);
        NewServerMenu.SetActive(false);
	}

	public void changeMatchName(InputField field) {
		matchName = field.text;
	}
	public void changeMatchPass(InputField field) {
		matchPassword = field.text;
	}

	public void showNewGameMenu() {
		hideMenus();
		setNewGameMarkers();
		newGameMenu.SetActive(true);
	}


	public void showGameTypesMenu() {
		hideMenus();
		gameTypesMenu.SetActive(true);
	}
	public void showMainMenu() {
		hideMenus();
		mainMenu.SetActive(true);
	}
	public void showSingleplayerMenu() {
		hideMenus();
		singeplayerMenu.SetActive(true);
	}
	public void showMultiplayerMenu() {
		hideMenus();
		multiplayerMenu.SetActive(true);
	}
	public void showHostMenu() {
		hideMenus();
		hostingMenu.SetActive(true);
	}
	public void showNewHostMenu() {
		hideMenus();
		NewServerMenu.SetActive(true);
	}
	public void showServerList() {
		hideMenus();
		serverListMenu.SetActive(true);
		((NetworkController)NetworkManager.singleton).RetrieveServers();
	}



    public void hostLoadGame()
    {
        // Only sets the multiplayer flag; no match is created here.
        saveAndLoad.multiplayer = true;
    }

    public void hostNewGame() { 
        newStation();
    }

    public void attemptJoinMatch(NetworkID networkId) {
        NetworkManager.singleton.matchMaker.JoinMatch(networkId, "", "", "", 0, 0, OnMatchJoinAttempt);
    }
	public void hostMatch() {
		// Creates an advertised match for up to 4 players using the name and password typed into
		// the input fields.
		NetworkManager.singleton.matchMaker.CreateMatch(matchName, 4, true, matchPassword, "", "", 0, 0, OnMatchCreateAttempt);
    }



    private void OnMatchCreateAttempt(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (success)
        {
            Debug.Log("match successfully created");
			// The host listens on port 9000, starts, then switches every connected client to the
			// "singleplayer" scene.
			NetworkServer.Listen(matchInfo, 9000);
			NetworkManager.singleton.StartHost(matchInfo);
            NetworkManager.singleton.ServerChangeScene("singleplayer");
        }
        else {
            Debug.Log("OH NO!!! - match failed to create");
        }
    }
    private void OnMatchJoinAttempt(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (success)
        {
            Debug.Log("match successfully joined");
            // Raises player.receiving before the client starts and loads the server's scene, so
            // the station waits for the server's data.
            player.receiving = true;
            Debug.Log("waiting to load");
            NetworkManager.singleton.StartClient(matchInfo);
        }
        else
        {
            Debug.Log("OH NO!!! - match failed to create");
        }
    }


    public void showIP() {
        hideMenus();
        IPMenu.SetActive(true);
    }

    public void showOptionsMenu() {
        options.self.toggleMenu(mainMenu);
	}


	void setNewGameMarkers() {
		// Each marker jumps to the button at the stored index, so an out-of-range choice throws
		// here.
		stationMarker.transform.position = stationChoices[stationChoice].transform.position;
		difficultyMarker.transform.position = difficultyChoices[difficultyChoice].transform.position;
		resourceMarker.transform.position = resourceChoices[resourceChoice].transform.position;
	}

    public void linkTo(string url) {
        Application.OpenURL(url);
    }
	
	/// <summary>
	/// choice is not range-checked; it must be a valid index into the matching button array.
	/// </summary>
	public void selectStartingStation(int choice)
	{
		stationChoice = choice;
		setNewGameMarkers();
	}
	public void selectDifficulty(int choice)
	{
		difficultyChoice = choice;
		setNewGameMarkers();
	}
	public void selectResources(int choice)
	{
		resourceChoice = choice;
		setNewGameMarkers();
	}
	public void startTutorial() {
		// The tutorial ignores the player's selections and uses a fixed station and difficulty 5.
		tutorial.doingTutorial = true;
        loadScreen.SetActive(true);
        dataController.resetCurrentGameData();
        dataController.data = newStations.tutorialStation;
        for (int i = 0; i < 16; i++)
        {
            dataController.data.inventory[i] = newStations.tutorialStation.inventory[i];
        }
        dataController.data.difficulty = 5;

        // The tutorial uses resource terrain generation, while newStation uses
        // generateMatrixTerrain.
        terrainGenerator.generateAllResourceTerrain();
        

		SceneManager.LoadScene("singleplayer");
	}

	public void startGame() {
		loadScreen.SetActive(true);
		newStation();
        SceneManager.LoadScene("singleplayer");
	}

	void newStation() {
		dataController.resetCurrentGameData();
        // The layout comes from stationChoice but the first 16 inventory slots come from the
        // station at resourceChoice; with station 0 and resources 2, station 0 receives station
        // 2's starting inventory.
        dataController.data = newStations.stations[stationChoice];
        for(int i = 0; i < 16; i++)
        {
			dataController.data.inventory[i] = newStations.stations[resourceChoice].inventory[i];
		}
		// The difficulty index is stored as the difficulty value itself, so the default index 5
		// equals the tutorial's fixed 5.
		dataController.data.difficulty = difficultyChoice;

        terrainGenerator.generateMatrixTerrain();
	}

	public void quit() {
		Application.Quit();
	}
    IEnumerator fadeoutScreen() {
        yield return new WaitForSeconds(0.3f);
        Color col = screen.color;
        // Lowers alpha by 0.02 fifty times, 1.0 in total, over about 1.25 seconds after a 0.3
        // second delay; the image stays active afterward.
        for (int i = 0; i < 50; i++) { 
            col.a -= 0.02f;
            screen.color = col;
            yield return new WaitForSeconds(.025f);
        }
    }
}
