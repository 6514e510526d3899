/*
 * Plays the game's named sounds. Each public method loads one AudioClip from a fixed Resources
 * path at call time and hands it to AudioHandler.PlaySound, so nothing is cached between calls.
 * Other scripts reach it through the static self reference set in Awake.
 */
using UnityEngine;

public class SoundLibrary : MonoBehaviour {
	/// <summary>
	/// Holds the most recently awakened instance; it stays null until some SoundLibrary has run
	/// Awake.
	/// </summary>
	public static SoundLibrary self;
	void Awake(){
		self = this;
	}

	/// <summary>
	/// sound picks a clip: 0 to 2 are the poly tones, 3 to 7 the clicks, 8 the negative tone; any
	/// other value plays nothing.
	/// </summary>
	public void UIbuttonSound(int sound){
		// Each case loads its clip fresh. If a path has no asset, Resources.Load returns null and
		// that null is what PlaySound receives.
		switch(sound){
		case 0:
			AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/poly_low"));
			break;
		case 1:
			AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/poly_med"));
			break;
		case 2:
			AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/poly_high"));
			break;
		case 3:
			AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click1"));
			break;
		case 4:
			AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click2"));
			break;
		case 5:
			AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click3"));
			break;
		case 6:
			AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click4"));
			break;
		case 7:
			AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/click5"));
			break;
		case 8:
			AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/UI/poly_negative"));
			break;
		}
	}
	public void DoorOpen(){
		AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/doorOpen"));
	}
	public void DoorClose(){
		AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/doorClose"));
	}
	/// <summary>
	/// The airlock has two opening and two closing clips, each with its own method, so the caller
	/// picks the variant.
	/// </summary>
	public void AirlockOpen1(){
		AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/airlockOpen1"));
	}
	public void AirlockOpen2(){
		AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/airlockOpen2"));
	}
	public void AirlockClose1(){
		AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/airlockClose1"));
	}
	public void AirlockClose2(){
		AudioHandler.PlaySound((AudioClip)Resources.Load("Audio/Furniture/airlockClose2"));
	}
}
