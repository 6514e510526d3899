using UnityEngine;

/// <summary>
/// loading is true while playerBuilder reads a save.
/// </summary>
public class CameraController : MonoBehaviour {
	public static CameraController self;
	public bool loading = false;

	void Awake() {
		self = this;
	}
}
