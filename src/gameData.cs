/*
 * Holds game state as public fields with no methods: background settings, separate lists for
 * tiles, items, meeps, jobs, rooms, food and ships, fixed-size resource and research arrays, and
 * single counters. Every field has an initializer, so a new instance starts with empty lists,
 * zero-filled arrays and the defaults set here, never null. Nothing in the class ties related
 * lists to the same length, so any code that fills or reads them must keep them in step itself.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Marks the class as serializable, so its public fields, lists and arrays included, can be saved
/// and loaded as a single object.
/// </summary>
[System.Serializable]
public class gameData {
    public Color bgColor = Color.white;
    /// <summary>
    /// Defaults to -1 rather than 0, so code reading it must allow for a negative value.
    /// </summary>
    public int bgSprite = -1;
    public List<int> cellxcord = new List<int>(); //the settings for each grid tile
    public List<int> cellycord = new List<int>();
    public List<int> cellzcord = new List<int>();
    public List<int> cellID = new List<int>();
    public List<bool> cellbreached = new List<bool>();
    public List<int> itemxcord = new List<int>(); //the settings for each object in the base, and more for meeps
    public List<int> itemycord = new List<int>();
    public List<int> itemzcord = new List<int>();
    public List<int> itemID = new List<int>();
    public List<int> itemRotation = new List<int>();
    public List<int> meepxcord = new List<int>();
    public List<int> meepycord = new List<int>();
    public List<int> meepzcord = new List<int>();
    public List<string> meepName = new List<string>();
    public List<int> meeprole = new List<int>();
    public List<int> meepjob = new List<int>();
    public List<int> meepOxygen = new List<int>();
    public List<int> meepMood = new List<int>();
    public List<bool> meepSuited = new List<bool>();
    public List<int> meepRoom = new List<int>();
    public List<bool> meepIndoors = new List<bool>(); //Mood causes
    /// <summary>
    /// Eight separate string lists, one per slot from 0 to 7, instead of a nested list; adding a
    /// slot means adding another field here.
    /// </summary>
    public List<string> meepMoodReason0 = new List<string>();
    public List<string> meepMoodReason1 = new List<string>();
    public List<string> meepMoodReason2 = new List<string>();
    public List<string> meepMoodReason3 = new List<string>();
    public List<string> meepMoodReason4 = new List<string>();
    public List<string> meepMoodReason5 = new List<string>();
    public List<string> meepMoodReason6 = new List<string>();
    public List<string> meepMoodReason7 = new List<string>();
    /// <summary>
    /// Job positions are stored as whole Vector3Int values, unlike cells, items and meeps, which
    /// split x, y and z across three int lists.
    /// </summary>
    public List<Vector3Int> jobcord = new List<Vector3Int>();//job settings
    public List<int> jobStartingProgress = new List<int>();
    public List<int> jobProgress = new List<int>();
    public List<int> jobAssigned = new List<int>();
    public List<int> jobRole = new List<int>();
    public List<int> jobNewCell = new List<int>();
    public List<int> jobCellType = new List<int>();
    public List<int> jobRotation = new List<int>();
    public List<bool> jobSuspended = new List<bool>();
    public List<int> roomOxygen = new List<int>(); //Info about how oxygenated each layer of the base is
    public List<int> circuitPower = new List<int>();
    public List<int> highCircuitPower = new List<int>();
    public List<int> fuelAmount = new List<int>();
    public List<Vector3Int> foodPos = new List<Vector3Int>();
    public List<int> foodAmount = new List<int>();
    /// <summary>
    /// Each of these three arrays holds exactly 20 entries, starting at zero; any index of 20 or
    /// more throws IndexOutOfRangeException.
    /// </summary>
    public int[] inventory=new int[20]; //General Resources
    public int[] refineryRequest = new int[20]; //Refinery requests, for adding to the inventory up above when the refinery is done
    public int[] assignedRequests = new int[20];//From the marketeering system, resources waiting to be assigned once a ship has docked
    public int credits;
    public int renown;
    public int research = 1;
    /// <summary>
    /// Nine flags, all false on a new instance; research above starts at 1.
    /// </summary>
    public bool[] researchTree = new bool[9];
    public int meteorTimer;
    public List<Vector3Int> docks = new List<Vector3Int>(); //Info about the ships currently docked/going to dock
    public List<Vector3Int> shipPos = new List<Vector3Int>();
    public List<int> shipSprite = new List<int>();
    public List<int> shipRotation = new List<int>();
    public List<bool> shipOffside = new List<bool>();
    public List<int> shipCredits = new List<int>();
    public List<int> shipRecruits = new List<int>();
    public List<int> shipMeepRoles = new List<int>();
    public List<string> shipMeepNames = new List<string>();
    public List<int> shipResources = new List<int>();
    public List<int> shipProgress = new List<int>();
    public int minutesPlayed;
    public int difficulty;
    /// <summary>
    /// Starts at 15 on a new instance, while the other int counters here start at 0.
    /// </summary>
    public int lastLayer=15;
    public bool doingTutorial;
    public int tutorialProgress;
}
