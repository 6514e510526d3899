// The start, standing in for the Unity engine's player: it builds the scenes in code and runs them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scenes the scripts load by name, built as the scene files would build them, and the typed
/// commands of the start. A test calls Register, loads a scene and drives it with Command.
/// </summary>
public static partial class Scenes
{
	public const string Help = "commands: click NAME | hover NAME | key KEYCODE[+KEYCODE...] | mouse X Y | wait SECONDS | type NAME TEXT | screen | quit";

	public static void Register()
	{
		Engine.RegisterScene("title", Title);
		Engine.RegisterScene("singleplayer", Singleplayer);
	}

	/// <summary>
	/// Runs one typed command and returns what it shows: "" when nothing, null for quit.
	/// </summary>
	public static string Command(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return "";
		string command = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
		switch (command)
		{
			case "click":
			case "hover":
				GameObject go = Clickable(rest);
				if (go == null) return "no active object named '" + rest + "'";
				// the pointer goes to the object's place on screen, and is over it for a frame
				if (go.transform is RectTransform) Input.SetMousePosition(go.transform.position);
				Engine.Hover(go);
				Engine.Frame();
				if (command == "click")
				{
					Engine.Click(go);
					Engine.Frame();
				}
				return "";
			case "key":
				List<KeyCode> keys = new List<KeyCode>();
				foreach (string name in rest.Split('+'))
				{
					KeyCode key;
					if (!Enum.TryParse(name.Trim(), true, out key)) return "no key named '" + name.Trim() + "'";
					keys.Add(key);
				}
				foreach (KeyCode key in keys) Input.PressKey(key);
				Engine.Frame();
				return "";
			case "mouse":
				string[] xy = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				float x, y;
				if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					|| !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
					return "usage: mouse X Y";
				Input.SetMousePosition(new Vector3(x, y, 0));
				Engine.Hover(null);
				Engine.Frame();
				return "";
			case "wait":
				float seconds;
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "usage: wait SECONDS";
				Engine.Run(seconds);
				return "";
			case "type":
				string[] nt = rest.Split(new[] { ' ' }, 2);
				GameObject fieldObject = Engine.Find(nt[0]);
				InputField field = fieldObject == null ? null : fieldObject.GetComponent<InputField>();
				if (field == null) return "no active input field named '" + nt[0] + "'";
				field.text = nt.Length > 1 ? nt[1] : "";
				Engine.Frame();
				return "";
			case "screen":
				return ScreenText();
			case "quit":
				return null;
		}
		return Help;
	}

	/// <summary>
	/// The active object of that name; else the active button whose label reads it (save slots and
	/// other rows made at run time are found by their text).
	/// </summary>
	static GameObject Clickable(string name)
	{
		GameObject go = Engine.Find(name);
		if (go != null) return go;
		GameObject byText = null;
		foreach (GameObject g in Engine.SceneObjects())
		{
			if (!g.activeInHierarchy) continue;
			if (string.Equals(g.name, name, StringComparison.OrdinalIgnoreCase)) return g;
			Text t = g.GetComponent<Text>();
			if (byText != null || t == null || t.text != name) continue;
			Transform parent = g.transform.parent;
			if (g.GetComponent<Button>() == null && parent != null && parent.GetComponent<Button>() != null) byText = parent.gameObject;
			else if (g.GetComponent<Button>() != null || g.GetComponent<UnityEngine.EventSystems.IPointerClickHandler>() != null) byText = g;
		}
		return byText;
	}

	/// <summary>
	/// The text of every active Text, in scene order. A button's label is shown as [NAME] text, so
	/// the name to click is on screen.
	/// </summary>
	static string ScreenText()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject g in Engine.SceneObjects())
		{
			if (!g.activeInHierarchy) continue;
			foreach (Text t in g.GetComponents<Text>())
			{
				if (string.IsNullOrEmpty(t.text)) continue;
				Transform parent = g.transform.parent;
				if (g.GetComponent<Button>() != null) sb.AppendLine("[" + g.name + "] " + t.text);
				else if (parent != null && parent.GetComponent<Button>() != null) sb.AppendLine("[" + parent.name + "] " + t.text);
				else sb.AppendLine(g.name + ": " + t.text);
			}
		}
		return sb.ToString().TrimEnd('\n', '\r');
	}

	// --- parts a scene file is made of ---

	static GameObject Obj(string name, Transform parent, bool active = true)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent, false);
		if (!active) g.SetActive(false);
		return g;
	}

	static GameObject Panel(string name, Transform parent, bool active = true, float x = 0, float y = 0, float w = 100, float h = 100)
	{
		GameObject g = new GameObject(name);
		RectTransform rt = g.AddComponent<RectTransform>();
		if (parent != null) rt.SetParent(parent, false);
		rt.anchoredPosition = new Vector2(x, y);
		rt.sizeDelta = new Vector2(w, h);
		if (!active) g.SetActive(false);
		return g;
	}

	static Text Label(string name, Transform parent, string text, float x = 0, float y = 0, bool active = true)
	{
		Text t = Panel(name, parent, active, x, y, 160, 20).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Image Img(string name, Transform parent, float x = 0, float y = 0, bool active = true)
	{
		return Panel(name, parent, active, x, y, 32, 32).AddComponent<Image>();
	}

	/// <summary>
	/// A button with its label as a child Text; every button also plays the click, as the scene's
	/// buttons do.
	/// </summary>
	static Button Btn(string name, Transform parent, string label, UnityAction onClick, float x = 0, float y = 0, bool active = true)
	{
		GameObject g = Panel(name, parent, active, x, y, 160, 30);
		g.AddComponent<Image>();
		Button b = g.AddComponent<Button>();
		Label("Label", g.transform, label);
		if (onClick != null) b.onClick.AddListener(onClick);
		b.onClick.AddListener(() => SoundLibrary.self.UIbuttonSound(3));
		return b;
	}

	static InputField Field(string name, Transform parent, UnityAction<string> changed, float x = 0, float y = 0)
	{
		GameObject g = Panel(name, parent, true, x, y, 160, 30);
		g.AddComponent<Image>();
		InputField f = g.AddComponent<InputField>();
		if (changed != null) f.onValueChanged.AddListener(changed);
		return f;
	}

	static Scrollbar Bar(string name, Transform parent, float x = 0, float y = 0)
	{
		return Panel(name, parent, true, x, y, 20, 200).AddComponent<Scrollbar>();
	}

	static T Child<T>(GameObject g, string name) where T : Component
	{
		return g.transform.Find(name).GetComponent<T>();
	}
}
