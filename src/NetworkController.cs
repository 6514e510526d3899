/*
 * Lists up to six matchmaker matches in a scrolling panel, reusing pooled row objects. It also
 * creates or joins matches: a successful create starts hosting and changes scene, and a successful
 * join starts a client.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

public class NetworkController : NetworkManager {

	public Scrollbar scroller;
	public RectTransform viewport;

	float viewHeight = 300;
	float lineHeight = 30;

	public Color even = new Color(0,0,0,0.3f);
	public Color odd = new Color(0,0,0,0.15f);

	List<NetworkServerLine> lines = new List<NetworkServerLine>();

	public GameObject ServerLinePrefab;

	public static NetworkManager networkManager;

	void Start() {
		networkManager = this;
	}

	public void RetrieveServers(){
		// Requests page 0 with a page size of 6; ShowServers receives the result.
		networkManager.matchMaker.ListMatches(0, 6, string.Empty, true, 0, 0, ShowServers);
	}

	void ShowServers(bool success, string extendedInfo, List<MatchInfoSnapshot> matches){

		scroller.value = 0;

		// Each pooled row is hidden first, so rows left from a longer earlier list stop showing.
		for(int i = 0; i < lines.Count; i++){
			lines[i].gameObject.SetActive(false);
		}

		for(int i = 0; i < matches.Count; i++){

			// Rows are created only when the list outgrows the pool, so the pool never shrinks.
			if(i < lines.Count) {
				lines[i].gameObject.SetActive(true);
			} else {
				GameObject newLine =  Instantiate(ServerLinePrefab, viewport);
				lines.Add(newLine.GetComponent<NetworkServerLine>());
			}
			// Rows stack down from the top of a viewHeight-tall area; with 300 and 30, row 0 is
			// centred at 135 and row 1 at 105.
			lines[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, viewHeight / 2 - lineHeight * (i + 0.5f));
			
			lines[i].Populate(matches[i], (i%2 == 0) ? odd : even);
		}
	}

	void Disconnect() {
		
	}


	void Join(NetworkID networkId) {
		matchMaker.JoinMatch(networkId, string.Empty, string.Empty, string.Empty, 0, 0, OnMatchJoinAttempt);
	}

	void Host() {
		matchMaker.CreateMatch("Server Name", 4, true, string.Empty, string.Empty, string.Empty, 0, 0, OnMatchCreateAttempt);
	}

	void OnMatchCreateAttempt(bool success, string extendedInfo, MatchInfo matchInfo){
		if(success){
			Debug.Log("match successfully created");

			NetworkServer.Listen(matchInfo, 9000);
			StartHost(matchInfo);

			ServerChangeScene("singleplayer");

		} else {
			Debug.Log("OH NO!!! - match failed to create");
		}
	}

	void OnMatchJoinAttempt(bool success, string extendedInfo, MatchInfo matchInfo){
		if(success){
			Debug.Log("match successfully joined");

			StartClient(matchInfo);

		} else {
			Debug.Log("OH NO!!! - match failed to create");
		}
	}
}
