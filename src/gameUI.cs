using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

/// <summary>
/// The in-game menu. menuOpen is set while it is open, and playerBuilder and tradeShip ignore
/// input then. The save, load and options menus take it as their back menu: they hide it while
/// they are open and show it again when they close.
/// </summary>
public class gameUI : MonoBehaviour {

    public static bool menuOpen = false;

    public GameObject menu;
    public bugReporter reporter;

    void Awake() {
        menuOpen = false;
    }

    public void toggleMenu() {
        menuOpen = !menuOpen;
        menu.SetActive(menuOpen);
    }

    public void openSaveMenu() {
        saveAndLoad.self.toggleSaveMenu(menu);
    }

    public void openLoadMenu() {
        saveAndLoad.self.toggleLoadMenu(menu);
    }

    public void openOptions() {
        options.self.toggleMenu(menu);
    }

    /// <summary>
    /// Closes the menu and opens the bug reporter, which pauses the game.
    /// </summary>
    public void reportBug() {
        menuOpen = false;
        menu.SetActive(false);
        reporter.toggleBugReporter();
    }

    /// <summary>
    /// In a match, the host stops it and a joined player leaves it before the title loads.
    /// </summary>
    public void quitToTitle() {
        menuOpen = false;
        if (NetworkServer.active) {
            NetworkManager.singleton.StopHost();
        } else if (NetworkManager.singleton.isNetworkActive) {
            NetworkManager.singleton.StopClient();
        }
        SceneManager.LoadScene("title");
    }
}
