using UnityEngine;
using UnityEngine.Networking;

public class NetworkLobbyHook : Prototype.NetworkLobby.LobbyHook
{
	/// <summary>
	/// Runs on the server per player once the game scene loads; score starts at 0, lives at 3.
	/// </summary>
	public override void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
	{
		Prototype.NetworkLobby.LobbyPlayer lobby = lobbyPlayer.GetComponent<Prototype.NetworkLobby.LobbyPlayer> ();
		NetworkSpaceship player = gamePlayer.GetComponent<NetworkSpaceship> ();

		player.name = lobby.name;
		player.Networkcolor = lobby.playerColor;
		player.Networkscore = 0;
		player.NetworklifeCount = 3;
	}

}
