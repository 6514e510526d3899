/*
 * When the server loads the game scene for a player, copies the lobby player's name and color onto
 * its NetworkSpaceship and starts it with zero score and three lives.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkLobbyHook : Prototype.NetworkLobby.LobbyHook
{
	public override void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
	{
		Prototype.NetworkLobby.LobbyPlayer lobby = lobbyPlayer.GetComponent<Prototype.NetworkLobby.LobbyPlayer> ();
		NetworkSpaceship spaceship = gamePlayer.GetComponent<NetworkSpaceship> ();

		spaceship.name = lobby.name;
		spaceship.Networkcolor = lobby.playerColor;
		spaceship.Networkscore = 0;
		spaceship.NetworklifeCount = 3;
	}

}
