/*
 * A list entry for one meeple by id: hovering marks the pointer as over UI and shows that meeple,
 * and clicking toggles the list, moves to it and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class meepleSlot : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	public Image img;
	public Image mood;
	public Text txt;
	public int id;

    public void OnPointerClick(PointerEventData eventData) {
		builderUI.onUI = false;
		builderUI.self.toggleMeepList();
		builderUI.self.goToMeep(id);
		SoundLibrary.self.UIbuttonSound(3);
	}

	public void OnPointerEnter(PointerEventData eventData) {
		builderUI.onUI = true;

		builderUI.self.showMeeple(id);
	}
	public void OnPointerExit(PointerEventData eventData) {
		builderUI.onUI = false;	
	}
}
