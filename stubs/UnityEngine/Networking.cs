// Stand-in for the Unity engine: UNet (UnityEngine.Networking, .Match, .Types) in one process. The host is server and client, a [Command] or [ClientRpc] method is an ordinary call, and the match maker keeps its matches in the process.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong { }
}

namespace UnityEngine.Networking.Match
{
	public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

	public class MatchInfo
	{
		public NetworkID networkId;
	}

	public class MatchInfoSnapshot
	{
		public NetworkID networkId;
		public string name;
		public int maxSize;
		public int currentSize;
	}

	// The match maker. Its matches live in this process; each request is answered on the next frame, as the service answers later.
	public class NetworkMatch : MonoBehaviour
	{
		class Listed
		{
			public NetworkID networkId;
			public string name, password;
			public int maxSize, currentSize;
			public bool advertise;
			public NetworkMatch owner;

			public MatchInfoSnapshot Snapshot()
			{
				return new MatchInfoSnapshot { networkId = networkId, name = name, maxSize = maxSize, currentSize = currentSize };
			}
		}

		static List<Listed> matches = new List<Listed>();
		static ulong lastId;

		public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			// The creator is the match's first member.
			Listed m = new Listed { networkId = (NetworkID)(++lastId), name = matchName ?? "", password = matchPassword ?? "", maxSize = (int)matchSize, currentSize = 1, advertise = matchAdvertise, owner = this };
			matches.Add(m);
			return StartCoroutine(Answer(callback, true, "", new MatchInfo { networkId = m.networkId }));
		}

		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			List<MatchInfoSnapshot> found = new List<MatchInfoSnapshot>();
			foreach (Listed m in matches)
			{
				if (!m.advertise || (filterOutPrivateMatchesFromResults && m.password != "")) continue;
				if (!string.IsNullOrEmpty(matchNameFilter) && m.name.IndexOf(matchNameFilter, StringComparison.OrdinalIgnoreCase) < 0) continue;
				found.Add(m.Snapshot());
			}
			int first = Math.Max(startPageNumber, 0) * resultPageSize;
			List<MatchInfoSnapshot> page = found.GetRange(Math.Min(first, found.Count), Math.Max(0, Math.Min(resultPageSize, found.Count - first)));
			return StartCoroutine(Answer(callback, true, "", page));
		}

		public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			Listed m = matches.Find(x => x.networkId == netId);
			string error = m == null ? "match not found" : m.password != (matchPassword ?? "") ? "wrong password" : m.currentSize >= m.maxSize ? "match is full" : null;
			if (error != null) return StartCoroutine(Answer<MatchInfo>(callback, false, error, null));
			m.currentSize++;
			return StartCoroutine(Answer(callback, true, "", new MatchInfo { networkId = m.networkId }));
		}

		IEnumerator Answer<T>(DataResponseDelegate<T> callback, bool success, string extendedInfo, T response)
		{
			yield return null;
			callback(success, extendedInfo, response);
		}

		// A match goes when its host's match maker goes.
		void OnDestroy()
		{
			matches.RemoveAll(x => x.owner == this);
		}
	}
}

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute { }

	public sealed class NetworkServer
	{
		public static bool active { get; internal set; }

		public static bool Listen(MatchInfo matchInfo, int listenPort)
		{
			active = true;
			return true;
		}
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		// One process: the server's objects are this process's objects.
		public bool isServer { get { return NetworkServer.active; } }

		// True on the player object that the NetworkManager spawned for this process.
		public bool isLocalPlayer { get; internal set; }
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		// The scene the server last moved to; a client that starts loads it.
		public static string networkSceneName = "";

		public GameObject playerPrefab;
		public NetworkMatch matchMaker;
		public bool isNetworkActive;

		GameObject localPlayer;

		void Awake()
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		public void StartMatchMaker()
		{
			matchMaker = gameObject.AddComponent<NetworkMatch>();
		}

		public void StartHost(MatchInfo info)
		{
			NetworkServer.Listen(info, 7777);
			StartNetwork();
		}

		public void StartHost()
		{
			StartHost(null);
		}

		public void StartClient(MatchInfo info)
		{
			StartNetwork();
			if (!string.IsNullOrEmpty(networkSceneName)) SceneManager.LoadScene(networkSceneName);
		}

		// The host's match maker goes with it, and its match with that.
		public void StopHost()
		{
			NetworkServer.active = false;
			networkSceneName = "";
			Destroy(matchMaker);
			StopClient();
		}

		public void StopClient()
		{
			isNetworkActive = false;
			if (localPlayer != null) Destroy(localPlayer);
		}

		public void ServerChangeScene(string newSceneName)
		{
			networkSceneName = newSceneName;
			SceneManager.LoadScene(newSceneName);
		}

		void StartNetwork()
		{
			if (isNetworkActive) return;
			isNetworkActive = true;
			StartCoroutine(KeepLocalPlayer());
		}

		// From the frame after the start, and again after each scene load (which destroys the old one),
		// the local player is made from playerPrefab in the current scene.
		IEnumerator KeepLocalPlayer()
		{
			while (isNetworkActive)
			{
				yield return null;
				if (isNetworkActive && localPlayer == null && playerPrefab != null)
				{
					localPlayer = Instantiate(playerPrefab, new Vector3(0, 0, 0), Quaternion.identity);
					foreach (NetworkBehaviour nb in localPlayer.GetComponents<NetworkBehaviour>()) nb.isLocalPlayer = true;
					OnLocalPlayerSpawned(localPlayer);
				}
			}
		}

		internal virtual void OnLocalPlayerSpawned(GameObject gamePlayer) { }

		// Destroying the manager ends the session it ran.
		void OnDestroy()
		{
			if (isNetworkActive) StopHost();
		}
	}
}
