// Stand-in for the Unity engine: assets (Texture2D with real pixels, Sprite, AudioClip, RuntimeAnimatorController) and Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// pixels are kept bottom row first, as Unity does; PNG rows go top down
	public class Texture2D : Object
	{
		Color32[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public bool LoadImage(byte[] data)
		{
			BigGustave.Png img;
			try { img = BigGustave.Png.Open(data); }
			catch (Exception) { return false; }
			width = img.Width;
			height = img.Height;
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					var p = img.GetPixel(x, height - 1 - y);
					pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
				}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			var png = BigGustave.PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					var c = pixels[y * width + x];
					png.SetPixel(new BigGustave.Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
				}
			using (var ms = new MemoryStream())
			{
				png.Save(ms);
				return ms.ToArray();
			}
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, name = texture.name };
		}
	}

	public class AudioClip : Object { }
	public class RuntimeAnimatorController : Object { }

	// Unity's Resources folder: Resources/<path>.<ext> beside the program. An asset is loaded once:
	// every load of a path returns the same object.
	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string File(string path, string ext) { return Path.Combine(AppContext.BaseDirectory, "Resources", path + ext); }

		// a new start loads every asset afresh
		internal static void Unload() { loaded.Clear(); }

		public static Object Load(string path) { return Load<Object>(path); }
		public static T Load<T>(string path) where T : Object
		{
			if (loaded.TryGetValue(path, out var hit)) return hit as T;
			Object o = null;
			if (System.IO.File.Exists(File(path, ".wav"))) o = new AudioClip();
			else if (System.IO.File.Exists(File(path, ".controller"))) o = new RuntimeAnimatorController();
			else if (System.IO.File.Exists(File(path, ".png")))
			{
				var tex = new Texture2D(1, 1);
				tex.LoadImage(System.IO.File.ReadAllBytes(File(path, ".png")));
				o = tex;
			}
			else return null;
			o.name = Path.GetFileName(path);
			loaded[path] = o;
			return o as T;
		}

		// a sheet is cut into square cells as tall as the image was imported, left to right; the cells
		// share the path's texture
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var tex = Load<Texture2D>(path);
			if (tex == null) return new T[0];
			var imported = new Texture2D(1, 1);
			imported.LoadImage(System.IO.File.ReadAllBytes(File(path, ".png")));
			var cells = new List<T>();
			for (int i = 0; i < imported.width / imported.height; i++)
			{
				var s = Sprite.Create(tex, new Rect(i * imported.height, 0, imported.height, imported.height), new Vector2(0.5f, 0.5f));
				s.name = tex.name + "_" + i;
				cells.Add(s as T);
			}
			return cells.ToArray();
		}
	}
}
