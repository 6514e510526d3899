using UnityEngine;

/// <summary>
/// The UI parts of the scene; slot 3 carries the AudioHandler.
/// </summary>
public class UIHandler : MonoBehaviour {
	public static UIHandler self;
	public GameObject[] UIPrefabs;

	void Awake() {
		self = this;
	}
}
