/*
 * Handles hover, click and delete for one slot row. A static selected reference keeps one
 * highlighted row at a time, and the row's text, which is the slot name, is passed to
 * saveAndLoad.self.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class saveSlot : MonoBehaviour {
	public static saveSlot selected;
	public Text txt;
	public bool loadSlot;
	private Color hover = new Color(1f, 0.6f, 0f, 1f);
	private Color select = new Color(1f, 0.2f, 0f, 1f);
	private Color32 normal = Color.white;
	public void enter(){
		if(selected != this){
			txt.color = hover;
		}
	}
	public void exit(){
		if(selected != this){
			txt.color = normal;
		}
	}
	public void backToNormal(){
		txt.color = normal;
	}
	public void click(){
		if(selected != null){
			selected.backToNormal();
		}
		txt.color = select;
		selected = this;
		if(loadSlot){
			saveAndLoad.self.selectSlot(txt.text);
		}else{
			saveAndLoad.self.selectSaveSlot(txt.text);
		}
	}
	public void deleteSlot(){
		if(loadSlot){
			saveAndLoad.self.deleteLoadSlot(txt.text);
		}else{
			saveAndLoad.self.deleteSaveSlot(txt.text);
		}
	}
}
