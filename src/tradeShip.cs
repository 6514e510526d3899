/*
 * Holds one trade ship's stock (credits, 16 resource amounts, recruit names with roles matched by
 * index) and its placement, and opens the trade menu when clicked while docked. The static trading
 * flag is set on click and never cleared here, and while it is set it blocks hover and clicks on
 * every ship.
 */
using UnityEngine;
using System.Collections.Generic;

public class tradeShip : MonoBehaviour
{
    public static bool trading = false;

    public bool canTrade;

    public Animator anim;
    public SpriteRenderer animren;
    public SpriteRenderer ren;

    public cord airlock;
    public int rotation;
    public int spriteID;
    public bool offside;
    public int zlevel;

    public int progress;

    public int credits = 100;
    public int[] res = new int[16];

    public List<string> meepName = new List<string>();
    public List<int> meepRole = new List<int>();

    private void OnMouseDown()
    {
        if (canTrade && playerBuilder.self.p.z == zlevel && !trading && !builderUI.onUI && !gameUI.menuOpen)
        {
            builderUI.self.hideTooltip();
            trading = true;
            builderUI.self.openTradeMenu(this);
            if (tutorial.doingTutorial)
            {
                tutorial.self.addProgress(28);
            }
        }
    }

    private void OnMouseOver()
    {
        if (canTrade && playerBuilder.self.p.z == zlevel && !trading && !builderUI.onUI && !gameUI.menuOpen)
        {
            ren.color = Color.gray;
            builderUI.self.showTooltip("Trade");
        }
    }

    private void OnMouseExit()
    {
        // Only undoes a hover tint, and only while the player views the ship's level.
        if (ren.color != Color.white && playerBuilder.self.p.z == zlevel)
        {
            ren.color = Color.white;
            builderUI.self.hideTooltip();
        }
    }

}
