// Stand-in for the Unity engine: Input, KeyCode, Application, Screen, SystemInfo, PlayerPrefs, JsonUtility, Random, ScreenCapture, SceneManager, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public enum KeyCode
	{
		Tab = 9, Space = 32, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Less = 60, Equals = 61, Greater = 62,
		// every letter, so that a key binding can take any of them
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	// The host sets the state: keys pressed together are down, and held, for the next frame.
	public static class Input
	{
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; private set; }

		public static void PressKey(KeyCode k) { down.Add(k); }
		public static void PressMouse(int button) { PressKey(KeyCode.Mouse0 + button); }
		public static void SetMousePosition(Vector3 p) { mousePosition = p; }

		public static bool GetKey(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static float GetAxisRaw(string name) { return 0; } // no wheel

		internal static void EndFrame() { down.Clear(); }
		internal static void Clear() { EndFrame(); mousePosition = new Vector3(0, 0, 0); }
	}

	public static class Application
	{
		// the setting PERSISTENT_DATA_PATH, else a folder in the user's home
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".spacestation");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		// no window to close and no browser: both are logged, and Quit ends the start after this frame
		public static void Quit() { Debug.Log("Application.Quit"); Engine.Quitting = true; }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum GraphicsDeviceType { Null = 4 }

	// answered from the machine where .NET can tell; there is no graphics device
	public static class SystemInfo
	{
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.Null; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static int maxTextureSize { get { return 16384; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int processorFrequency { get { return 0; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public static class PlayerPrefs
	{
		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		static Dictionary<string, int> Read()
		{
			return System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, int>();
		}
		public static int GetInt(string key) { return Read().TryGetValue(key, out var v) ? v : 0; }
		public static void SetInt(string key, int value)
		{
			var d = Read();
			d[key] = value;
			System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(d));
		}
	}

	// as Unity: public fields (not [NonSerialized]), no properties; a list read back replaces the old one
	public static class JsonUtility
	{
		class Fields : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				return t.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => (f.Attributes & FieldAttributes.NotSerialized) == 0).Cast<MemberInfo>().ToList();
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
			{
				var p = base.CreateProperty(member, ms);
				p.Readable = p.Writable = true;
				return p;
			}
		}
		static JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new Fields(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};
		public static string ToJson(object obj) { return obj == null ? "" : JsonConvert.SerializeObject(obj, settings); }
		public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
	}

	public static class Random
	{
		internal static System.Random rng = new System.Random();
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return (float)(min + (max - min) * (rng.Next() / (double)(int.MaxValue - 1))); }
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename)
		{
			var path = Path.IsPathRooted(filename) ? filename : Path.Combine(Directory.GetCurrentDirectory(), filename);
			System.IO.File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// as in Unity, the load happens at the end of the frame (or at the start of the next one when called between frames)
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
	}
}
