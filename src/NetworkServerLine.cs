/*
 * One server-list row that shows a match's name and player count; its join button passes that
 * match's network ID to the title UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

public class NetworkServerLine : MonoBehaviour {

	public Text serverInfoText;
	public Text slotInfo;	
	public Button joinButton;

	public void Populate(MatchInfoSnapshot match, Color color){
		serverInfoText.text = match.name;
		slotInfo.text = match.currentSize.ToString() + "/" + match.maxSize.ToString();

		NetworkID networkID = match.networkId;

		// Rows are reused for different matches, so old listeners are cleared or one click would
		// join several.
		joinButton.onClick.RemoveAllListeners();
		joinButton.onClick.AddListener(() => {
			JoinMatch(networkID);
		});

		GetComponent<Image>().color = color;
	}

	private void JoinMatch(NetworkID networkID) {
		titleUI.self.attemptJoinMatch(networkID);
	}
}
