/*
 * Sets the static builderUI.onUI flag while the pointer is over this pane, and clears it on exit
 * or click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIpane : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	public void OnPointerClick(PointerEventData eventData)
	{
		builderUI.onUI = false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		builderUI.onUI = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		builderUI.onUI = false;
	}
}
