// Stand-in for the Unity engine: components that keep state and draw or play nothing (SpriteRenderer, Animator, AudioSource, Camera).

namespace UnityEngine
{
	public class SpriteRenderer : Component
	{
		public bool enabled = true;
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		internal string state;
		public void Play(string stateName) { state = stateName; }
		public void SetInteger(string name, int value) { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		internal AudioClip lastOneShot;
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { lastOneShot = c; }
	}

	public class Camera : Behaviour
	{
		// the first enabled camera on an active object tagged MainCamera
		static Camera found;
		public static Camera main
		{
			get
			{
				if (IsMain(found)) return found;
				foreach (var g in Engine.SceneObjects())
					if (IsMain(g.GetComponent<Camera>())) return found = g.GetComponent<Camera>();
				return null;
			}
		}
		static bool IsMain(Camera c) { return c != null && c.enabled && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy; }
		public float orthographicSize = 5;

		// orthographic: the screen's height spans 2 * orthographicSize world units about the camera's position
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = 2 * orthographicSize / Screen.height;
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
	}
}
