using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The station's resources: inv holds 20 slots, minerals 0 to 3 and refinery products 4 to 19.
/// storage is their total and maxStorage the room the containers give.
/// </summary>
public class inventory : MonoBehaviour
{
    public static inventory self;
    public static int[] inv = new int[20];
    public static int storage = 0;
    public static int maxStorage = 0;

    // resourceTexts[i] shows mineral slot i, itemTexts[i] product slot i + 4.
    public Text[] resourceTexts;
    public Text[] itemTexts;
    public Text storageText;
    // One ticket is made from ticketPrefab under ticketList for each product with a request.
    public GameObject ticketPrefab;
    public Transform ticketList;
    public float ticketHeight = 30;
    public List<ticket> tickets = new List<ticket>();

    void Awake()
    {
        self = this;
    }

    public static void editItem(int slot, int amount)
    {
        inv[slot] += amount;
        storage += amount;
        if (self != null)
        {
            self.updateResources();
            self.updateInventory(false);
        }
    }

    /// <summary>
    /// The station holds 100 by itself, each small container (8) adds 100 and each large
    /// container (12) 400. storage is recounted from inv.
    /// </summary>
    public void updateStorage()
    {
        maxStorage = 100;
        for (int i = 0; i < playerBuilder.itemID.GetLength(0); i++)
        {
            for (int j = 0; j < playerBuilder.itemID.GetLength(1); j++)
            {
                for (int k = 0; k < playerBuilder.itemID.GetLength(2); k++)
                {
                    if (playerBuilder.itemID[i, j, k] == 8)
                    {
                        maxStorage += 100;
                    }
                    else if (playerBuilder.itemID[i, j, k] == 12)
                    {
                        maxStorage += 400;
                    }
                }
            }
        }
        storage = 0;
        for (int i = 0; i < inv.Length; i++)
        {
            storage += inv[i];
        }
        updateResources();
    }

    public void updateResources()
    {
        for (int i = 0; i < resourceTexts.Length; i++)
        {
            resourceTexts[i].text = inv[i].ToString();
        }
        storageText.text = storage + " / " + maxStorage;
    }

    /// <summary>
    /// Shows the products. With updateTickets a ticket is added for each product that has a
    /// request and none yet; a ticket leaves the list itself when it is cancelled.
    /// </summary>
    public void updateInventory(bool updateTickets)
    {
        for (int i = 0; i < itemTexts.Length; i++)
        {
            itemTexts[i].text = inv[i + 4].ToString();
        }
        if (updateTickets)
        {
            for (int product = 4; product < builderUI.refineryRequest.Length && product < inv.Length; product++)
            {
                bool found = false;
                for (int i = 0; i < tickets.Count; i++)
                {
                    if (tickets[i].id + 4 == product)
                    {
                        found = true;
                    }
                }
                if (builderUI.refineryRequest[product] > 0 && !found)
                {
                    GameObject ticketObject = Instantiate(ticketPrefab, ticketList.position, Quaternion.identity);
                    ticketObject.transform.SetParent(ticketList);
                    ticket t = ticketObject.GetComponent<ticket>();
                    t.setGraphic(product);
                    tickets.Add(t);
                }
            }
            // Tickets are stacked down from ticketList in the order they were made.
            for (int i = 0; i < tickets.Count; i++)
            {
                Vector3 pos = ticketList.position;
                pos.y -= ticketHeight * i * options.UIScale;
                tickets[i].transform.position = pos;
                tickets[i].updateAmount();
            }
        }
    }
}
