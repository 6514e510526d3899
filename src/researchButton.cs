using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class researchButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public string title;
	public string description;
	public researchButton[] requiredTechs;
	public int id;
	public Image img;
	public Button btn;

	/// <summary>
	/// Static registry of every button that has woken; it is never cleared here, so a scene reload
	/// adds buttons again.
	/// </summary>
	public static List<researchButton> allButtons = new List<researchButton>();

	private void Awake() 
	{
		allButtons.Add(this);
		updateAppearance();
	}
	
	public void clickToResearch()
	{
		// Needs the tech not yet researched, one research point and every required tech unlocked;
		// this check runs before the tutorial gate.
		if (!canUnlock())
			return;

		if (tutorial.doingTutorial)
		{
			// During the tutorial only id 3 can be bought.
			if (id != 3) //only research worker 1
				return;

			if (tutorial.progress == 55)
			{
				tutorial.self.addProgressDelayed(55);
				builderUI.self.toggleResearchMenu();
			}
		} 

		// The cost is always exactly one point, matching the minimum canUnlock checks.
		builderUI.researchPoints--;
		builderUI.research[id] = true;
		builderUI.self.setResearchPage();
	}

	private bool canUnlock()
	{
		bool unlockable = true;
		if (builderUI.researchPoints < 1 || builderUI.research[id])
		{
			unlockable = false;
		}
		else
		{
			for (int i = 0; i < requiredTechs.Length; i++)
			{
				if (!builderUI.research[requiredTechs[i].id])
				{
					unlockable = false;
					break;
				}
			}
		}
		return unlockable;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		builderUI.onUI = true;
		builderUI.self.showResearchInfo(title, description);
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		builderUI.onUI = false;
		builderUI.self.hideResearchInfo();
	}

	public void updateAppearance()
	{
		// Researched techs show white and stay clickable, but a click spends nothing; locked ones
		// are black and clickable only when affordable.
		if (builderUI.research[id])
		{
			img.color = Color.white;
			btn.interactable = true;
		}
		else
		{
			if (canUnlock())
			{
				img.color = Color.black;
				btn.interactable = true;
			}
			else
			{
				img.color = Color.black;
				btn.interactable = false;
			}
		}
	}
}
