/*
 * Shows one refinery request in the inventory UI. id is an inventory slot minus 4, and each lookup
 * into sprites, builderUI.refineryRequest or builderUI's request methods adds the 4 back. Plus and
 * minus change the request by one and refresh the text, while cancel clears it and removes the
 * ticket.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class ticket : MonoBehaviour
{
    public Image res;
    public Text amount;
    public Image back;
    public Image minus;
    public Image plus;
    public int id;

    /// <summary>
    /// Indexed by id, not slot: entry 0 belongs to slot 4.
    /// </summary>
    static Color[] backgroundColors = new Color[]
    {
        new Color(0.6f,0.6f,0.6f),
        new Color(0.2f, 0.8f, 0.2f),
        new Color(0.1f,0.5f,0.8f),
        new Color(0.9f,0.9f,0.9f),
        new Color(0.1f,0.8f,0.5f),
        new Color(0.6f,0.1f,0.9f),
        new Color(0.1f,0.7f,0.99f),
        new Color(0.8f,0.1f,0.3f),
        new Color(0.75f,0f,0.9f),
        new Color(0.8f,0.1f,0.1f),
        new Color(0.1f,0.1f,0.8f),
        new Color(1f,0.8f,0.1f),
        new Color(0.9f,0f,0.7f),
        new Color(0.25f,0.9f,0.25f),
        new Color(0.2f,0.2f,0.9f),
        new Color(0.8f,0.1f,0.7f),
    };

    /// <summary>
    /// Passing an inventory slot sets id to slot - 4. Calling with no argument keeps the current id.
    /// Only the upper bound is checked, so the colour table limits id to 0..15.
    /// </summary>
    public void setGraphic(int slot = -1)
    {
        if (slot != -1)
            id = slot - 4;
        if (id < backgroundColors.Length)
        {
            res.sprite = sprites.inventory[id + 4];
            back.color = backgroundColors[id];
            minus.color = backgroundColors[id];
            plus.color = backgroundColors[id];
        }
        else
            Debug.LogError("ticket ID is out of range");
            
    }

    public void updateAmount()
    {
        // Example: a request of 3 shows "X 3".
        amount.text = "X " + builderUI.refineryRequest[id + 4];
    }

    public void increase()
    {
        builderUI.self.increaseRequest(id + 4, 1);
        inventory.self.updateInventory(true);

        updateAmount();
    }

    public void decrease()
    {
        builderUI.self.reduceRequest(id+4, 1);
        inventory.self.updateInventory(true);

        updateAmount();
    }

    public void cancel()
    {
        // Reduces by the full current amount; the ticket is removed only if the request then reads
        // 0.
        builderUI.self.reduceRequest(id + 4, builderUI.refineryRequest[id + 4]);
        if(builderUI.refineryRequest[id + 4] == 0)
        {
            // Leaves the list before updateInventory runs, so the refresh no longer sees it;
            // Unity's Destroy then removes the GameObject at the end of the frame.
            inventory.self.tickets.Remove(this);
            inventory.self.updateInventory(true);
            Destroy(gameObject);
        }
    }

    public void hoverOn()
    {
        builderUI.self.showMineralRecipe(id+4);
    }
    public void hoverOff()
    {
        builderUI.self.hideRecipe();
    }
}
