/*
 * A command run on the server saves the game data, serializes it to JSON and sends it to each
 * client, where non-server clients replace their data and restart loading.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class NetworkCommands : NetworkBehaviour {

	public static NetworkCommands self;

	void Awake() {
		self = this;
	} 

	[Command]
	public void CmdSyncGameData() {
		Debug.Log("sending gameData");
		dataController.saveGameData();
		RpcSyncGameData(JsonUtility.ToJson(dataController.data));
	}

	[ClientRpc]
	public void RpcSyncGameData(string json) {
		// The host also receives this RPC, so the check keeps it from reloading its own data.
		if(!isServer){
			Debug.Log("received and loading gamedata");
			dataController.data = JsonUtility.FromJson<gameData>(json);
			player.receiving = false;
			playerBuilder.self.startLoadSequence();
		} else {
			Debug.Log("not syncing, i am the server");
		}
	}
}
