// Stand-in for Unity's Network Lobby sample: the lobby hook, the lobby player and manager, and the sample's spaceship player.
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
	// Put beside a LobbyManager: it is told when the server has loaded the game scene for a player.
	public abstract class LobbyHook : MonoBehaviour
	{
		public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer) { }
	}

	// A player's entry in the lobby; its object's name is the player's name.
	public class LobbyPlayer : NetworkBehaviour
	{
		public Color playerColor = Color.white;
	}

	public class LobbyManager : NetworkManager
	{
		public LobbyPlayer lobbyPlayerPrefab;

		// This process's lobby entry, kept across scene loads.
		LobbyPlayer lobbyPlayer;

		internal override void OnLocalPlayerSpawned(GameObject gamePlayer)
		{
			if (lobbyPlayer == null && lobbyPlayerPrefab != null)
			{
				lobbyPlayer = Instantiate(lobbyPlayerPrefab.gameObject, new Vector3(0, 0, 0), Quaternion.identity).GetComponent<LobbyPlayer>();
				DontDestroyOnLoad(lobbyPlayer.gameObject);
			}
			LobbyHook hook = GetComponent<LobbyHook>();
			if (NetworkServer.active && hook != null && lobbyPlayer != null)
				hook.OnLobbyServerSceneLoadedForPlayer(this, lobbyPlayer.gameObject, gamePlayer);
		}
	}
}

// The lobby sample's game player. The Network* properties write the synchronised values.
public class NetworkSpaceship : NetworkBehaviour
{
	public Color color = Color.white;
	public int score;
	public int lifeCount;

	public Color Networkcolor { get { return color; } set { color = value; } }
	public int Networkscore { get { return score; } set { score = value; } }
	public int NetworklifeCount { get { return lifeCount; } set { lifeCount = value; } }
}
