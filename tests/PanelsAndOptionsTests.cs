/*
 * Each test starts a game through Play in a fresh data folder, drives it with Scenes commands and
 * clicks, then checks the static state of the game's classes and the scene objects. The areas
 * covered are research, the log, options, the edited tile images, sounds, music and the crew list.
 * Tests that change options snapshot those static fields first and restore them in a finally
 * block. This is needed because the game keeps its settings in statics that every later test
 * reads. Drag and Sounds are shared helpers for the slider and audio checks.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The station's panels (research, log, crew list and mood), speed, options, sounds and the
/// player's edited tile and roof images.
/// </summary>
public class PanelsAndOptionsTests
{
	/// <summary>
	/// Moves a slider by clicking it, moving the mouse to x at height 0 and clicking again,
	/// asserting an empty reply as Play.Click does.
	/// </summary>
	static void Drag(string slider, float x)
	{
		Play.Click(slider);
		Assert.Equal("", Scenes.Command("mouse " + x + " 0"));
		Play.Click(slider);
	}

	static AudioSource Sounds()
	{
		// Last skips destroyed or null sources and takes the most recently added one named
		// "sounds".
		return AudioHandler.SoundSources.Last(s => s != null && s.name == "sounds");
	}

	// the clip of the last PlayOneShot, which the stand-in's AudioSource keeps (not Unity API)
	static string Played(AudioSource s)
	{
		return s.lastOneShot.name;
	}

	[Fact]
	public void ResearchBuysATechOnlyWhenItsRequirementsAreMet()
	{
		Play.NewGame();
		Assert.False(builderUI.research[3] || builderUI.research[4]);
		// Two points pay for exactly techs 3 and 4, so the final zero also shows that the refused
		// click and the repeat click spent nothing.
		builderUI.researchPoints = 2;
		Play.Click("ResearchMenuButton");
		// Tech 4 is refused while tech 3 is missing.
		Play.Click("Research4");
		Assert.False(builderUI.research[4]);
		Play.Click("Research3");
		Assert.True(builderUI.research[3]);
		// a researched tech clicked again spends nothing
		Play.Click("Research3");
		Play.Click("Research4");
		Assert.True(builderUI.research[4]);
		Assert.Equal(0, builderUI.researchPoints);
		Assert.Equal("0", Engine.Find("ResearchPoints").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void LogShowsLinesClearsThemAndFocusesALinesCell()
	{
		Play.NewGame();
		runTimeLog.self.log("plain line");
		runTimeLog.self.log("line with a cell", new cord(20, 25, 14));
		Play.Click("ExpandLog");
		Vector3 before = Camera.main.transform.position;
		// A line logged without a cell leaves the camera untouched.
		Play.Click("plain line");
		Assert.Equal(before, Camera.main.transform.position);
		Play.Click("line with a cell");
		Vector3 cell = playerBuilder.getCellPosition(20, 25, 14);
		// Focusing a line's cell switches the view to its layer and centres the camera's x and y
		// on that cell.
		Assert.Equal(14, playerBuilder.self.p.z);
		Assert.Equal(new Vector2(cell.x, cell.y), (Vector2)Camera.main.transform.position);
		Assert.Equal("line with a cell", runTimeLog.self.txt.text);
		runTimeLog.self.clear();
		// Clearing blanks every line's text and closes the expanded log, so no object named Log
		// remains.
		Assert.All(runTimeLog.lines, l => Assert.Equal("", l.txt.text));
		Assert.Null(Engine.Find("Log"));
	}

	[Fact]
	public void OptionsRebindScaleAndVolumeAreSavedAndACustomResolutionRevertsUnlessKept()
	{
		// Snapshots every public static field of options, so the finally block puts all of them
		// back even if an assertion fails midway.
		var saved = typeof(options).GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => f, f => f.GetValue(null));
		try
		{
			Play.Title();
			Play.Click("Options");
			Play.Click("KeybindingTab");
			// The next key pressed after Rebind14 becomes the pause key.
			Play.Click("Rebind14");
			Scenes.Command("key P");
			Assert.Equal(KeyCode.P, options.pause);
			Play.Click("AudioTab");
			Drag("MasterVolume", 700);
			Assert.Equal(0.75f, options.masterVolume, 3);
			Play.Click("VisualTab");
			Play.Click("Scale3");
			Play.Click("Resolution3");
			Scenes.Command("type CustomWidth 1000");
			Scenes.Command("type CustomHeight 700");
			Play.Click("ApplyResolution");
			// applied twice: the first countdown no longer reverts the kept resolution
			Play.Click("ApplyResolution");
			Play.Click("ConfirmResolution");
			// Seven game seconds outlast the countdown, and the confirmed custom setting 3 with
			// width 1000 stays.
			Scenes.Command("wait 7");
			Assert.Equal(3, options.resolutionSetting);
			Assert.Equal(1000, Screen.width);
			// Applying again without confirming starts the timer, and when it runs out the setting
			// falls back to 1.
			Play.Click("ApplyResolution");
			Assert.NotNull(Engine.Find("ResolutionTimer"));
			Scenes.Command("wait 7");
			Assert.Equal(1, options.resolutionSetting);
			Assert.Equal(2464, Screen.width);
			Play.Click("OptionsConfirm");

			// what is in force now comes from the options file, read when the station starts
			options.pause = KeyCode.Space;
			// These values differ from the saved ones, so the checks after the new game can only
			// pass if the options file is read on start.
			options.masterVolume = 0.5f;
			options.UIScale = 1;
			Play.NewGameFromTitle();
			Assert.Equal(0.75f, options.masterVolume, 3);
			Assert.Equal(1.5f, options.self.CScaler.scaleFactor);
			Play.Click("Speed2");
			// Space is no longer the pause key, so speed 2 holds until P toggles the pause on and
			// off.
			Scenes.Command("key Space");
			Assert.Equal(2, Time.timeScale);
			Scenes.Command("key P");
			Assert.Equal(0, Time.timeScale);
			Assert.Equal("PAUSED", Engine.Find("Speed").GetComponent<UnityEngine.UI.Text>().text);
			Scenes.Command("key P");
			Assert.Equal(2, Time.timeScale);
		}
		finally
		{
			foreach (var f in saved) f.Key.SetValue(null, f.Value);
		}
	}

	[Fact]
	public void EditedTileImageIsReadBackAndWrittenOut()
	{
		Play.Title();
		// Builds a 3 by 2 red image with an alpha channel; i % 3 gives x 0 to 2 and i / 3 gives y
		// 0 to 1, so i = 4 sets pixel (1, 1).
		var red = BigGustave.PngBuilder.Create(3, 2, true);
		for (int i = 0; i < 6; i++) red.SetPixel(255, 0, 0, i % 3, i / 3);
		var png = new MemoryStream();
		red.Save(png);
		string tile = Path.Combine(Application.persistentDataPath, "tile-1-0.png");
		// The file goes into the data folder before the station starts, because the sheets are
		// read then.
		File.WriteAllBytes(tile, png.ToArray());
		Play.NewGameFromTitle();
		// a floor tile draws from the edited sheet
		Texture2D edited = playerBuilder.tileRens[15, 30, 30].sprite.texture;
		// The sprite's texture must be the very object held first in tileTextures, with the PNG's
		// 3 by 2 size.
		Assert.Same(Engine.Find("Sprites").GetComponent<sprites>().tileTextures[0], edited);
		Assert.Equal(3, edited.width);
		Assert.Equal(2, edited.height);
		// The edited file is left byte for byte as written, while the roof sheet is written out by
		// the game and can be decoded.
		Assert.Equal(png.ToArray(), File.ReadAllBytes(tile));
		Texture2D roof = new Texture2D(1, 1);
		Assert.True(roof.LoadImage(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "roof-8-0.png"))));
		Assert.Equal(120, roof.width);
	}

	[Fact]
	public void UiAndDoorSoundsPlayAtTheOptionsVolume()
	{
		float sound = options.soundVolume, master = options.masterVolume;
		try
		{
			Play.NewGame();
			Play.Click("Menu");
			Play.Click("GameOptions");
			Play.Click("AudioTab");
			// Dragging to x 500 sets the sound level so that the UI source and each crew member's
			// source play at 0.25 times the master volume.
			Drag("SoundVolume", 500);
			Play.Click("OptionsConfirm");
			Assert.Equal(0.25f * master, Sounds().volume, 3);
			Assert.Equal("click1", Played(Sounds()));
			Assert.Equal(0.25f * master, meeple.meeps[0].aud.volume, 3);
			// Places item 1 at (30, 32) on layer 15 as a finished job would, and animating it
			// plays doorOpen on the same source at the same volume.
			playerBuilder.self.changeCell(new job(new cord(30, 32, 15), 0, 0, 1, 1, 0));
			Assert.Equal(1, playerBuilder.itemID[15, 30, 32]);
			playerBuilder.animateItem(30, 32, 15);
			Assert.Equal("doorOpen", Played(Sounds()));
			Assert.Equal(0.25f * master, Sounds().volume, 3);
		}
		finally
		{
			options.soundVolume = sound;
			options.masterVolume = master;
		}
	}

	[Fact]
	public void MusicLoopsAtTheMusicVolumeAndFollowsItsSlider()
	{
		float music = options.musicVolume;
		try
		{
			Play.Title();
			AudioSource source = Engine.Find("AudioHandler").GetComponent<AudioSource>();
			// The music source on the AudioHandler object already loops at the title, at the music
			// volume times the master volume.
			Assert.True(source.isPlaying && source.loop);
			Assert.Equal(music * options.masterVolume, source.volume, 3);
			Play.Click("Options");
			Play.Click("AudioTab");
			// The volume follows the slider at once, before the options are confirmed.
			Drag("MusicVolume", 500);
			Assert.Equal(0.25f * options.masterVolume, source.volume, 3);
		}
		finally
		{
			options.musicVolume = music;
		}
	}

	[Fact]
	public void CrewListHasASlotEachFollowsTheClickedOneAndShowsItsMood()
	{
		Play.NewGame();
		meeple m = meeple.meeps[1];
		m.mood(-5, "Hungry");
		Play.Click("Crew");
		// Collects the slots from the scene, and their texts must list the crew names in
		// meeple.meeps order.
		meepleSlot[] slots = Engine.SceneObjects().Select(g => g.GetComponent<meepleSlot>()).Where(s => s != null).ToArray();
		Assert.Equal(meeple.meeps.Select(x => x.meepName), slots.Select(s => s.txt.text));
		Assert.Equal("", Scenes.Command("hover " + m.meepName));
		Assert.Equal(m.meepName, Engine.Find("MeepName").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Contains("-5 Hungry", builderUI.self.meepMood.Select(t => t.text));
		// Clicking the second slot closes the list and follows crew member 1, and one frame moves
		// the camera onto it.
		Engine.Click(slots[1].gameObject);
		Engine.Frame();
		Assert.Null(Engine.Find("CrewList"));
		Assert.True(playerBuilder.self.camFollow);
		Assert.Equal(1, playerBuilder.self.camFollowID);
		Assert.Equal((Vector2)m.transform.position, (Vector2)Camera.main.transform.position);
	}
}
