// The start, standing in for the Unity engine's player: it builds the scenes in code and runs them.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The button wiring of a prefab row (save slot, refinery ticket, server line), made on each copy
/// so that its buttons call that copy's script, as the prefab's own wiring would.
/// </summary>
public class PrefabWiring : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	void Awake()
	{
		foreach (Button b in GetComponentsInChildren<Button>(true))
		{
			b.onClick = new Button.ButtonClickedEvent();
			b.onClick.AddListener(() => SoundLibrary.self.UIbuttonSound(3));
		}
		saveSlot slot = GetComponent<saveSlot>();
		if (slot != null)
		{
			GetComponent<Button>().onClick.AddListener(slot.click);
			transform.Find("DeleteSlot").GetComponent<Button>().onClick.AddListener(slot.deleteSlot);
		}
		ticket t = GetComponent<ticket>();
		if (t != null)
		{
			transform.Find("Plus").GetComponent<Button>().onClick.AddListener(t.increase);
			transform.Find("Minus").GetComponent<Button>().onClick.AddListener(t.decrease);
			transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(t.cancel);
		}
	}

	/// <summary>
	/// A slot's delete button is named after the slot once the slot shows its name, so each one can
	/// be clicked by name.
	/// </summary>
	void Start()
	{
		saveSlot slot = GetComponent<saveSlot>();
		if (slot != null) transform.Find("DeleteSlot").name = "Delete " + slot.txt.text;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		ticket t = GetComponent<ticket>();
		if (t != null) t.hoverOn();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ticket t = GetComponent<ticket>();
		if (t != null) t.hoverOff();
	}
}

/// <summary>
/// A slider handle of the options menu: a press grabs it, so it follows the mouse; the next press
/// lets it go. which: -1 the camera slider, 0 master, 1 sound, 2 music volume.
/// </summary>
public class SliderHandle : MonoBehaviour, IPointerDownHandler
{
	public int which;
	bool held;

	public void OnPointerDown(PointerEventData eventData)
	{
		held = !held;
		if (which < 0)
		{
			if (held) options.self.camSliderDown(); else options.self.camSliderUp();
		}
		else
		{
			if (held) options.self.volumeDown(which); else options.self.volumeUp(which);
		}
	}
}
