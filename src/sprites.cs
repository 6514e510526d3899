/*
 * Prepares the game's sprites in Awake. It first overwrites the assigned tile and roof textures
 * with any matching PNGs in persistentDataPath. It then writes every texture back out as PNG, and
 * finally loads sprite sheets from Resources into static arrays. Files are numbered from 1, so
 * "tile-1-0.png" maps to tileTextures[0].
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class sprites : MonoBehaviour {
	void Awake(){
		loadTexturesFromFile ();
		saveTexturesToFile ();
		implementSpriteSheets ();
	}
	/// <summary>
	/// The first index is the 1-based sheet number, so row 0 stays empty. A tileTextures.Length
	/// above 8, or a sheet holding more than 140 sprites, throws IndexOutOfRangeException.
	/// </summary>
	public static Sprite[,] tilesheet = new Sprite[9,140];
	public static Sprite[,] roofsheet = new Sprite[9,140];
	public static Sprite[] furniture;
	public static Sprite[] ghosts;
	public static Sprite[] scaffolding;
	public static Sprite[] wires;
	public static Sprite[] largewires;
	public static Sprite[] pipes;
	public static Sprite[] inventory;
	public static Sprite[] poops;
	public Texture2D[] tileTextures;
	public Texture2D[] roofTextures;
	private void loadTexturesFromFile(){
		for(int i = 1; i < roofTextures.Length+1; i++){
			if (File.Exists(Application.persistentDataPath + "/roof-" + i + "-0.png")){
				byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/roof-" + i + "-0.png");
				// LoadImage replaces the texture's pixels and size with the file's contents. When
				// no file exists, the assigned texture is left as it is.
				roofTextures[i-1].LoadImage (fileData);
			}
		}
		for(int i = 1; i < tileTextures.Length+1; i++){
			if (File.Exists(Application.persistentDataPath + "/tile-" + i + "-0.png")){
				//load wall texture
				byte[] fileData = File.ReadAllBytes (Application.persistentDataPath + "/tile-" + i + "-0.png");
				tileTextures[i-1].LoadImage (fileData);
			}
		}
	}
	private void saveTexturesToFile(){
		for(int i = 1; i < roofTextures.Length+1; i++){
			// This runs after loading, so each file ends up with either its previous contents or
			// the assigned texture, and missing files are created.
			File.WriteAllBytes(Application.persistentDataPath + "/roof-"+i+"-0.png", roofTextures[i-1].EncodeToPNG());
		}
		for(int i = 1; i < tileTextures.Length+1; i++){
			File.WriteAllBytes (Application.persistentDataPath + "/tile-"+i+"-0.png", tileTextures[i-1].EncodeToPNG());
		}

	}
	private void implementSpriteSheets(){
		for(int sheet = 1; sheet < tileTextures.Length+1; sheet++){
			Sprite[] wallsprites = Resources.LoadAll<Sprite> ("Sprites/originals/tile-"+sheet+"-0");
			for (int i = 0; i < wallsprites.Length; i++) {
				// Stored at index sheet, not sheet-1, matching the 1-based file numbering.
				tilesheet [sheet, i] = wallsprites [i];
			}
			// Roof sheets are counted with tileTextures.Length, the same count used for tile
			// sheets.
			Sprite[] roofsprites = Resources.LoadAll<Sprite> ("Sprites/originals/roof-"+sheet+"-0");
			for (int i = 0; i < roofsprites.Length; i++) {
				roofsheet [sheet, i] = roofsprites [i];
			}
		}

		furniture = Resources.LoadAll<Sprite>("Sprites/originals/furniture");
		ghosts = Resources.LoadAll<Sprite>("Sprites/originals/ghosts");
		scaffolding = Resources.LoadAll<Sprite>("Sprites/originals/scaffolding");
		wires = Resources.LoadAll<Sprite>("Sprites/originals/wires");
		largewires = Resources.LoadAll<Sprite>("Sprites/originals/largewires");
		pipes = Resources.LoadAll<Sprite>("Sprites/originals/pipes");
		inventory = Resources.LoadAll<Sprite>("Sprites/resources");
		poops = Resources.LoadAll<Sprite>("Sprites/poo");
	}
}
