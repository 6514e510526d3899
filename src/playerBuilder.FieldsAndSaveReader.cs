/*
 * Restores a saved station from dataController.data into static world grids and lists, and breaks
 * hull cells in a spreading chain. Grids are indexed [z, x, y] with 32 layers of 64 by 64 cells,
 * and parallel lists are indexed by room, circuit, fuel line, airlock or bed number. readGameSave
 * is a coroutine that pauses game time, clears old state and then rebuilds in a fixed order:
 * cells, items, docks, jobs, meeples, rooms and oxygen, circuits, fuel lines, food, inventory,
 * requests, traders and research. It yields often so the loading text can update between frames.
 * destroyCell may remove a cell and then start itself on the neighbours with a smaller chance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class playerBuilder : MonoBehaviour
{
	/// <summary>
	/// Height of one layer for the camera: readGameSave sets camera y to 26 + zdiff * layer, so
	/// layer 2 gives 26 + 2.625 = 28.625.
	/// </summary>
	public static float zdiff = 1.3125f;
	public static float xdiff = 1f;
	public static float ydiff = 0.5f;
	public static int shieldPower = 0;
	public static int shieldPowerMax = 0;

	/// <summary>
	/// Every grid below is indexed [z, x, y], so z runs 0 to 31 and x and y run 0 to 63.
	/// destroyCell only breaks a cell whose cellID is above 0.
	/// </summary>
	public static int[,,] cellID = new int[32, 64, 64];
	public static int[,,] roomID = new int[32, 64, 64];
	public static int[,,] circuitID = new int[32, 64, 64];
	public static int[,,] highCircuitID = new int[32, 64, 64];
	public static int[,,] fuellineID = new int[32, 64, 64];

	/// <summary>
	/// Indexed by room number, the same index as rooms; destroyCell zeroes roomOxygen[r] for the
	/// room r whose cord list holds the cell.
	/// </summary>
	public static List<int> roomOxygen = new List<int>();
	public static List<bool> roomIsRecreational = new List<bool>();
	public static List<bool> roomIsBreached = new List<bool>();
	/// <summary>
	/// readGameSave writes these lists by position after the matching assemble call, so saved
	/// values land on the circuit or line that the rebuild puts at the same index.
	/// </summary>
	public static List<int> circuitPower = new List<int>();
	public static List<int> highCircuitPower = new List<int>();
	public static List<int> fuelAmount = new List<int>();
	public static List<int> maxPower = new List<int>();
	public static List<int> maxHighPower = new List<int>();
	public static List<int> maxFuel = new List<int>();

	public static List<List<cord>> circuits = new List<List<cord>>();
	public static List<List<cord>> highCircuits = new List<List<cord>>();
	public static List<List<cord>> fuelLines = new List<List<cord>>();

	public static List<List<cord>> rooms = new List<List<cord>>();
	public static List<cord> shieldGenerators = new List<cord>();
	public static List<cord> suits = new List<cord>();
	public static List<cord> seating = new List<cord>();
	public static List<cord> beds = new List<cord>();
	public static List<bool> privateBed = new List<bool>();
	public static List<cord> desks = new List<cord>();

	public static int[,,] itemID = new int[32, 64, 64];
	public static int[,,] itemRotation = new int[32, 64, 64];
	public static int[,,] storedFood = new int[32, 64, 64];

	public static bool[,,] creatingOxygen = new bool[32, 64, 64];
	public static bool[,,] creatingPower = new bool[32, 64, 64];
	public static bool[,,] creatingHighPower = new bool[32, 64, 64];
	public static bool[,,] creatingFood = new bool[32, 64, 64];
	public static bool[,,] breachedTile = new bool[32, 64, 64];

	public static Animator[,,] itemAnims = new Animator[32, 64, 64];
	public static SpriteRenderer[,,] itemRens = new SpriteRenderer[32, 64, 64];
	public static GameObject[,,] tiles = new GameObject[32, 64, 64];
	public static GameObject[,,] items = new GameObject[32, 64, 64];
	public static GameObject[,,] jobTiles = new GameObject[32, 64, 64];
	public static GameObject[,,] powerIcons = new GameObject[32, 64, 64];
	public static GameObject[,,] scaffold = new GameObject[32, 64, 64];

	public static SpriteRenderer[,,] tileRens = new SpriteRenderer[32, 64, 64];
	public static SpriteRenderer[,,] roofRens = new SpriteRenderer[32, 64, 64];
	public static SpriteRenderer[,,] scaffoldRens = new SpriteRenderer[32, 64, 64];
	public static SpriteRenderer[,,] jobRens = new SpriteRenderer[32, 64, 64];

	/// <summary>
	/// Parallel to airlocks by index. readGameSave reads airlocks[q] and writes tradeDock[q] for
	/// every saved dock, so both lists must already hold that many entries once items are placed.
	/// </summary>
	public static List<cord> airlocks = new List<cord>();
	public static List<bool> tradeDock = new List<bool>();

	public static int viewSettingTop = 0;
	public static int viewSettingBot = 0;

	public static bool devTools = false;
	public static bool showRoof = false;

	/// <summary>
	/// Runs over many frames. Setting timeScale to 0 freezes scaled time for the whole load, and
	/// the loading flags are cleared only in the last step.
	/// </summary>
	public IEnumerator readGameSave(DateTime timeBegin)
	{
		Time.timeScale = 0f;
		builderUI.self.toggleSpeed();

		//reset everything
		Vector3 pos = Camera.main.transform.position;
		// Puts the camera over the last viewed layer before anything is rebuilt, so the cells that
		// appear during loading are on the shown layer.
		pos.y = 26 + zdiff * dataController.data.lastLayer;
		Camera.main.transform.position = pos;
		setLayer(dataController.data.lastLayer);
		CameraController.self.loading = true;

		// Emptied before any cell or item is recommissioned, so entries from the previous station
		// cannot remain at the indexes that the dock and bed steps read.
		desks.Clear();
		beds.Clear();
		privateBed.Clear();
		airlocks.Clear();
		tradeDock.Clear();
		seating.Clear();
		suits.Clear();
		shieldGenerators.Clear();
		builderUI.refineries.Clear();
		builderUI.researchers.Clear();

		loadingText.text = "resetting old data...";
		// The flag grids are replaced with fresh all-false arrays. cellID, itemID and breachedTile
		// are not reset here, and storedFood is replaced later.
		creatingOxygen = new bool[32, 64, 64];
		creatingPower = new bool[32, 64, 64];
		creatingHighPower = new bool[32, 64, 64];
		creatingFood = new bool[32, 64, 64];

		meeple.jobs.Clear();
		for (int q = 0; q < meeple.meeps.Count; q++)
		{
			// The null check skips meeples whose objects are already destroyed, because a
			// destroyed Unity object compares equal to null.
			if (meeple.meeps[q] != null)
				Destroy(meeple.meeps[q].gameObject);
		}
		meeple.meeps.Clear();

		//set meteor timer
		loadingText.text = "creating tile cells...";
		meteorTimer = dataController.data.meteorTimer;

		//set cells
		int workSinceYield = 0;
		// The save holds each cell as four parallel lists (x, y, z, id) that share one index.
		for (int q = 0; q < dataController.data.cellID.Count; q++)
		{
			CommissionCellChange(dataController.data.cellxcord[q], dataController.data.cellycord[q], dataController.data.cellzcord[q], dataController.data.cellID[q]);

			// cellbreached may be shorter than cellID. Cells past its end keep whatever
			// breachedTile already holds.
			if (q < dataController.data.cellbreached.Count)
				breachedTile[dataController.data.cellzcord[q], dataController.data.cellxcord[q], dataController.data.cellycord[q]] = dataController.data.cellbreached[q];

			// Work budget: a cell whose cellID is 5 after commissioning costs 1, and any other
			// cell costs 8. A yield happens once the total passes 21, so three non-5 cells (8, 16,
			// 24) take one frame, as do 22 cells of id 5.
			workSinceYield++;
			if (cellID[dataController.data.cellzcord[q], dataController.data.cellxcord[q], dataController.data.cellycord[q]] != 5)
				workSinceYield += 7;
			
			if (workSinceYield > 21)
			{
				workSinceYield = 0;
				yield return null;
			}
		}//end of cell making

		loadingText.text = "placing objects and furniture...";
		//item loop
		for (int q = 0; q < dataController.data.itemID.Count; q++)
		{
			CommissionItemChange(dataController.data.itemxcord[q], dataController.data.itemycord[q], dataController.data.itemzcord[q], dataController.data.itemID[q], dataController.data.itemRotation[q], true);

			// Each item costs 1 and the loop yields once the total passes 12. If 20 is carried
			// over from the cells, the first item yields at once.
			workSinceYield++;
			// workSinceYield carries over from the cell loop, so the first item yield may come sooner than
			// 13 items.
			if (workSinceYield > 12)
			{
				workSinceYield = 0;
				yield return null;
			}
		}//end of item making!

		loadingText.text = "arranging airlocks...";
		//calculate trade docks
		for (int q = 0; q < dataController.data.docks.Count; q++)
		{
			// Marks a dock only when airlock q and saved dock q have the same coordinates, so the
			// docks only match if airlocks are rebuilt in their saved order.
			if (airlocks[q].z == dataController.data.docks[q].z && airlocks[q].x == dataController.data.docks[q].x && airlocks[q].y == dataController.data.docks[q].y)
				tradeDock[q] = true;
		}

		loadingText.text = "loading job orders...";
		//jobs!
		for (int q = 0; q < dataController.data.jobRole.Count; q++)
		{
			// The job is built from its saved fields and then given its assigned, starting
			// progress and suspended state before its cell overlay is refreshed. Each job takes a
			// frame of its own.
			meeple.jobs.Add(new job(new cord(dataController.data.jobcord[q]), dataController.data.jobRole[q], dataController.data.jobProgress[q], dataController.data.jobNewCell[q], dataController.data.jobCellType[q], dataController.data.jobRotation[q]));
			meeple.jobs[meeple.jobs.Count-1].assigned = dataController.data.jobAssigned[q];
			meeple.jobs[meeple.jobs.Count - 1].startingProgress = dataController.data.jobStartingProgress[q];
			meeple.jobs[meeple.jobs.Count - 1].suspended = dataController.data.jobSuspended[q];
			updateJobCell(dataController.data.jobcord[q].x, dataController.data.jobcord[q].y, dataController.data.jobcord[q].z, false);

			yield return null;
		}

		loadingText.text = "calculating storage space...";
		// Called after cells, items and jobs are restored, so the capacity is computed from the
		// rebuilt station.
		inventory.self.updateStorage();

		loadingText.text = "spawning meeple...";
		//spawn meeps
		for (int q = 0; q < dataController.data.meepjob.Count; q++)
		{
			cord pos3 = new cord(dataController.data.meepxcord[q], dataController.data.meepycord[q], dataController.data.meepzcord[q]);

			Vector3 pos2 = getCellPosition(pos3.x, pos3.y, pos3.z);
			// Moves the meeple 0.005 along z from the cell's position so it does not sit at the
			// cell's exact depth.
			pos2.z -= 0.005f;
			GameObject temp = Instantiate(meeplePrefab, pos2, Quaternion.identity);

			meeple tempscript = temp.GetComponent<meeple>();
			tempscript.p.x = pos3.x;
			tempscript.p.y = pos3.y;
			tempscript.p.z = pos3.z;

			tempscript.currentJob = dataController.data.meepjob[q];
			tempscript.role = dataController.data.meeprole[q];
			tempscript.suited = dataController.data.meepSuited[q];
			tempscript.indoors = dataController.data.meepIndoors[q];
			tempscript.oxygen = dataController.data.meepOxygen[q];
			tempscript.meepName = dataController.data.meepName[q];
			tempscript.happiness = dataController.data.meepMood[q];
			// The eight mood reasons are restored only when meepMoodReason0 has an entry for this
			// meeple. Otherwise the prefab's own list is kept, and the lists for reasons 1 to 7
			// are assumed to be at least as long as reason 0.
			if (dataController.data.meepMoodReason0.Count > q)
			{
				tempscript.moodReasons.Clear();
				tempscript.moodReasons.Add(dataController.data.meepMoodReason0[q]);
				tempscript.moodReasons.Add(dataController.data.meepMoodReason1[q]);
				tempscript.moodReasons.Add(dataController.data.meepMoodReason2[q]);
				tempscript.moodReasons.Add(dataController.data.meepMoodReason3[q]);
				tempscript.moodReasons.Add(dataController.data.meepMoodReason4[q]);
				tempscript.moodReasons.Add(dataController.data.meepMoodReason5[q]);
				tempscript.moodReasons.Add(dataController.data.meepMoodReason6[q]);
				tempscript.moodReasons.Add(dataController.data.meepMoodReason7[q]);
			}
			yield return null;
		}

		loadingText.text = "assembling rooms...";
		// Rooms must be rebuilt before oxygen is loaded, because oxygen is written into roomOxygen
		// by index.
		assembleRooms();
		yield return null;

		loadingText.text = "inputting oxygen...";
		//load oxygen
		for (int q = 0; q < dataController.data.roomOxygen.Count; q++)
		{
			// If the save has more rooms than were rebuilt, the error is logged and the rest are
			// dropped. If it has fewer, the extra rooms keep the values assembleRooms gave them.
			if (q >= roomOxygen.Count) 
			{
				runTimeLog.self.log("!!! ERROR !!! room oxygen mismatch, stored incorrectly");
				break;
			}
			roomOxygen[q] = dataController.data.roomOxygen[q];
		}
		yield return null;

		loadingText.text = "assembling circuits...";
		assembleCircuits();
		yield return null;

		loadingText.text = "assembling advanced circuits...";
		assembleHighCircuits();
		yield return null;

		loadingText.text = "assembling fuel lines...";
		assembleFuelLines();
		yield return null;

		loadingText.text = "inputting circuit power...";
		// Same index-matched restore as oxygen. If there are more saved values than rebuilt
		// circuits, the extra values are logged and dropped.
		for (int q = 0; q < dataController.data.circuitPower.Count; q++)
		{
			if (q >= circuitPower.Count)
			{
				runTimeLog.self.log("!!! ERROR !!! circuit power mismatch, stored incorrectly");
				break;
			}
			circuitPower[q] = dataController.data.circuitPower[q];
		}
		yield return null;

		loadingText.text = "inputting advanced circuit power...";
		for (int q = 0; q < dataController.data.highCircuitPower.Count; q++)
		{
			if (q >= highCircuitPower.Count)
			{
				runTimeLog.self.log("!!! ERROR !!! high circuit power mismatch, stored incorrectly");
				break;
			}
			highCircuitPower[q] = dataController.data.highCircuitPower[q];
		}
		yield return null;

		loadingText.text = "inputting fuel line fluids...";
		for (int q = 0; q < dataController.data.fuelAmount.Count; q++)
		{
			if (q >= fuelAmount.Count)
			{
				runTimeLog.self.log("!!! ERROR !!! fuel line amount mismatch, stored incorrectly");
				break;
			}
			fuelAmount[q] = dataController.data.fuelAmount[q];
		}
		yield return null;

		loadingText.text = "loading food stocks...";
		// The food grid is cleared, then filled from a sparse list of positions. The x, y and z of
		// each saved position map to [z, x, y].
		storedFood = new int[32, 64, 64];
		for (int q = 0; q < dataController.data.foodAmount.Count; q++)
		{
			storedFood[dataController.data.foodPos[q].z, dataController.data.foodPos[q].x, dataController.data.foodPos[q].y] = dataController.data.foodAmount[q];
		}
		yield return null;

		loadingText.text = "recovering resources...";
		// The inventory is reset to 20 empty slots with storage 0, and then capacity is recomputed
		// before items are added back one slot at a time. Saved slots past 20 are logged and
		// ignored.
		inventory.inv = new int[20];
		inventory.storage = 0;
		inventory.self.updateStorage();
		for (int q = 0; q < dataController.data.inventory.Length; q++)
		{
			if (q >= inventory.inv.Length)
			{
				runTimeLog.self.log("!!! ERROR !!! resources stored incorrectly (too many IDs)");
				break;
			}
			inventory.editItem(q, dataController.data.inventory[q]);
		}
		inventory.self.updateResources();

		loadingText.text = "syncing tickets...";
		// The loop length comes from the live refineryRequest array, so the saved refineryRequest
		// and assignedRequests must be at least that long.
		for (int q = 0; q < builderUI.refineryRequest.Length; q++)
		{
			builderUI.refineryRequest[q] = dataController.data.refineryRequest[q];
			builderUI.assignedRequests[q] = dataController.data.assignedRequests[q];
		}		yield return null;

		loadingText.text = "retrieving traders...";
		builderUI.credits = dataController.data.credits;
		trader.self.loadTradeShips();
		// The loop only waits one frame per saved ship position after the trade ships are loaded.
		for (int q = 0; q < dataController.data.shipPos.Count; q++)
		{
			yield return null;
		}

		loadingText.text = "adding game stats...";
		builderUI.renown = dataController.data.renown;
		builderUI.credits = dataController.data.credits;

		loadingText.text = "syncing research...";
		builderUI.researchPoints = dataController.data.research;
		// Copies one flag per live research slot, so the saved researchTree must be at least as
		// long as builderUI.research.
		for (int q = 0; q < builderUI.research.Length; q++)
		{
			builderUI.research[q] = dataController.data.researchTree[q];
		}

		loadingText.text = "finalizing...";
		// Hides the loading screen and clears both loading flags last, so camera control and game
		// logic resume only after every step above has run.
		loadingScreen.SetActive(false);
		loading = false;
		CameraController.self.loading = false;	}

	/// <summary>
	/// chance is a percent: roll is 0 to 99, so 100 always breaks an existing cell and 0 never
	/// does. A failed roll, or a cell with no positive id, instead empties the oxygen of the room
	/// holding that cell and marks the room breached.
	/// </summary>
	public IEnumerator destroyCell(int x, int y, int z, int chance)
	{
		int roll = UnityEngine.Random.Range(0,100);
		if (roll < chance && cellID[z, x, y] > 0)
		{
			Vector3 pos = getCellPosition(x, y, z);
			// Chunks are placed 5 units along z from the camera rather than at the cell's depth.
			pos.z = Camera.main.transform.position.z + 5f;
			// The cell id picks the chunk style: 1 or 2 gives 0, 5 gives 1, 7 gives 2, 6 gives 3
			// and 8 gives 4. Any other id spawns no chunks.
			if (cellID[z, x, y] == 1 || cellID[z, x, y] == 2)
			{
				builderUI.self.spawnChunks(pos, 0, 0);
			}
			else if (cellID[z, x, y] == 5)
			{
				builderUI.self.spawnChunks(pos, 1, 0);
			}
			else if (cellID[z, x, y] == 7)
			{
				builderUI.self.spawnChunks(pos, 2, 0);
			}
			else if (cellID[z, x, y] == 6)
			{
				builderUI.self.spawnChunks(pos, 3, 0);
			}
			else if (cellID[z, x, y] == 8)
			{
				builderUI.self.spawnChunks(pos, 4, 0);
			}
			
			cord cell = new cord(x, y, z);
			// Goes backward, so if flingIntoSpace drops a meeple from meeps, the lower indexes
			// still left to visit are unchanged. Meeples on the cell or any of the 8 cells around
			// it are affected: unsuited ones are flung and suited ones are marked outdoors.
			for (int c = meeple.meeps.Count - 1; c >= 0; c--)
			{
				if (cord.sameOrAdjacentOrDiagonal(meeple.meeps[c].p, cell))
				{
					if (!meeple.meeps[c].suited)
					{
						meeple.meeps[c].flingIntoSpace(-1);
					}
					else
					{
						meeple.meeps[c].indoors = false;
					}
				}
			}
			// Only cells with id below 5 cancel a job, and only the first job found at this cell.
			if (cellID[z, x, y] < 5)
			{
				for (int c = 0; c < meeple.jobs.Count; c++)
				{
					// cancelTask removes the job, so the overlay is refreshed on this cell itself.
					if (cord.same(meeple.jobs[c].pos, cell))
					{
						meeple.cancelTask(c);
						updateJobCell(x, y, z, false);
						break;
					}
				}
			}
			CommissionCellChange(x, y, z, -1);
			if (itemID[z, x, y] != 0)
			{
				CommissionItemChange(x, y, z, -1, 0, true);
			}
			// The removed cell is no longer breached. Its neighbours get the flag below before
			// their own roll, so a neighbour that survives keeps the flag and its room loses
			// oxygen through the else branch.
			breachedTile[z, x, y] = false;

			// WaitForSeconds uses scaled time, so the spread stalls while timeScale is 0.
			yield return new WaitForSeconds(0.05f);

			// Indexes used here: 1 is x+1, 3 is y-1, 4 is y+1, 6 is x-1, 8 is z+1 and 9 is z-1.
			bool[] adjacents = GetAdjacentCells(x, y, z, false);
			if (adjacents[1])
			{
				breachedTile[z, x+1, y] = true;
				// Each step divides the chance by 1.2 and truncates it: 100 gives 83, then 69,
				// then 57, then 47, so the spread dies out as it moves away.
				StartCoroutine(destroyCell(x + 1, y, z, (int)(chance / 1.2f)));
			}
			yield return new WaitForSeconds(0.01f);
			if (adjacents[3])
			{
				breachedTile[z, x, y-1] = true;
				StartCoroutine(destroyCell(x, y - 1, z, (int)(chance / 1.2f)));
			}
			yield return new WaitForSeconds(0.01f);
			if (adjacents[4])
			{
				breachedTile[z, x, y+1] = true;
				StartCoroutine(destroyCell(x, y + 1, z, (int)(chance / 1.2f)));
			}
			yield return new WaitForSeconds(0.01f);
			if (adjacents[6])
			{
				breachedTile[z, x-1, y] = true;
				StartCoroutine(destroyCell(x - 1, y, z, (int)(chance / 1.2f)));
			}
			yield return new WaitForSeconds(0.01f);
			if (adjacents[8])
			{
				breachedTile[z+1, x, y] = true;
				StartCoroutine(destroyCell(x, y, z + 1, (int)(chance / 1.2f)));
			}
			// The two vertical neighbours start in the same frame, with no wait between them.
			if (adjacents[9])
			{
				breachedTile[z-1, x, y] = true;
				StartCoroutine(destroyCell(x, y, z - 1, (int)(chance / 1.2f)));
			}
		}
		else
		{
			cord cell = new cord(x, y, z);
			// Only the first room found holding the cell is marked.
			for (int r = 0; r < rooms.Count; r++)
			{
				if (rooms[r].Contains(cell))
				{
					roomOxygen[r] = 0;
					roomIsBreached[r] = true;
					break;
				}
			}
		}
	}
}
