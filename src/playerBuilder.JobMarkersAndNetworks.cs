/*
 * Keeps the job marker and scaffolding sprites of each grid cell in step with the job list, and
 * maintains four kinds of linked cell networks over the [z, x, y] grid: rooms with oxygen, fuel
 * lines, high circuits and circuits. updateJobCell finds the job at a cell, picks its marker, and
 * hands drawing of build progress to updateScaffold, which also covers the cells that furniture
 * blocks. Adding a cell to a fuel line or circuit joins it to a neighbouring network and merges
 * any others it touches; removing one splits the network when two or more neighbours remain,
 * rebuilding the pieces with the collate methods. Merges and splits leave empty slots in the
 * network lists, and once more than 32 are empty the calibrate methods renumber everything through
 * the assemble methods, carrying each network's stored amount to its new id. Each id array, cell
 * list, amount list and capacity list is indexed by the same network number, so they must change
 * together.
 */
using System.Collections.Generic;
using UnityEngine;

// Contains functions for base organization - power, oxygen, job handling, furniture building, salvaging, etc.
public partial class playerBuilder : MonoBehaviour
{
    // called whenever something changes in a cell, and updates its scaffolding graphics.
    public void updateJobCell(int x, int y, int z, bool unsuspend = false)
    {
        // Starts from the cell's position and moves the marker a little along z so it does not sit
        // at the same depth as the cell graphic.
        Vector3 pos = getCellPosition(x, y, z);
        pos.z -= 0.011f;

        // The arrays are indexed [z, x, y], so dimension 1 bounds x, dimension 2 bounds y and
        // dimension 0 bounds z.
        if (x >= 0 && x < cellID.GetLength(1) && y >= 0 && y < cellID.GetLength(2) && z >= 0 && z < cellID.GetLength(0))
        {
            bool hasJobHere = false;
            int jobSpot = 0;
            // Scans every job for one at this cell, ignoring role 6. A role-5 match is recorded
            // but the scan continues, so a later job of another role at the same cell replaces it
            // and ends the scan; if only role-5 jobs are found, jobSpot ends on the last of them.
            for (int i = 0; i < meeple.jobs.Count; i++)
            {
                if (meeple.jobs[i].pos.z == z && meeple.jobs[i].pos.x == x && meeple.jobs[i].pos.y ==y && meeple.jobs[i].role !=6)
                {
                    hasJobHere = true;
                    jobSpot = i;
                    if(meeple.jobs[i].role != 5)
                    {
                        break;
                    }
                }
            }
            // A non-role-5 job gets an extra z offset while the roof is shown, the same offset
            // updateScaffold adds for its sprites.
            if (showRoof && hasJobHere && meeple.jobs[jobSpot].role != 5)
            {
                pos.z -= 0.05f;
            }

            // if there's no job grid there, create it.
            if (jobTiles[z, x, y] == null)
            {
                // The marker object is created once per cell and kept; it starts hidden and its
                // renderer is cached in jobRens at the same index as jobTiles.
                jobTiles[z, x, y] = Instantiate(jobGridPrefab, pos, Quaternion.identity);
                jobRens[z, x, y] = jobTiles[z, x, y].GetComponent<SpriteRenderer>();
                jobRens[z, x, y].enabled = false;
            }

            // if player is adding a new job or changing one, do stuff
            if (hasJobHere && unsuspend)
            {
                // Only a call with unsuspend set clears the suspended flag and empties noPathID,
                // so plain refreshes leave a suspended job as it is.
                meeple.jobs[jobSpot].suspended = false;
                meeple.jobs[jobSpot].noPathID.Clear();
            }

            // if there's no job grid graphic there, take it away.
            if (!hasJobHere|| meeple.jobs[jobSpot].role == 3 || meeple.jobs[jobSpot].role == 4 || meeple.jobs[jobSpot].role == 6)
            {
                // No job, or a job of role 3, 4 or 6, hides the marker and any scaffold; a
                // scaffold that was never created is left alone.
                jobRens[z, x, y].enabled = false;
                if (scaffold[z, x, y] != null)
                {
                    scaffold[z, x, y].SetActive(false);
                }
            }
            else
            {
                // use the appropriate color and grid graphics
                if (meeple.jobs[jobSpot].role == 5)
                {
                    // Role 5 discards the earlier offsets and sits just in front of the cell. Its
                    // sprite follows progress bands: above 120 uses poops[3], above 80 poops[2],
                    // above 40 poops[1], above 0 poops[0]; for example progress 95 picks poops[2].
                    // At 0 or below the sprite is not changed.
                    pos = getCellPosition(x, y, z);
                    pos.z -= .001f;
                    jobRens[z, x, y].enabled = true;
                    if (meeple.jobs[jobSpot].progress > 120)
                    {
                        jobRens[z, x, y].sprite = sprites.poops[3];
                    }
                    else if (meeple.jobs[jobSpot].progress > 80)
                    {
                        jobRens[z, x, y].sprite = sprites.poops[2];
                    }
                    else if (meeple.jobs[jobSpot].progress > 40)
                    {
                        jobRens[z, x, y].sprite = sprites.poops[1];
                    }
                    else if (meeple.jobs[jobSpot].progress > 0)
                    {
                        jobRens[z, x, y].sprite = sprites.poops[0];
                    }
                }
                else if (meeple.jobs[jobSpot].newCell == 0 && meeple.jobs[jobSpot].role < 3)
                {
                    // Only jobs with newCell 0 and a role under 3 get a grid marker. The colour is
                    // chosen in order: assigned first, then not suspended (white for types 0 and
                    // 1, idleColor for others), then suspended.
                    int jobType = meeple.jobs[jobSpot].newCellType;
                    jobRens[z, x, y].enabled = true;
                    if (meeple.jobs[jobSpot].assigned > 0)
                    {
                        jobRens[z, x, y].color = assignedColor;
                    }
                    else if (!meeple.jobs[jobSpot].suspended)
                    {
                        if (jobType == 0 || jobType == 1)
                        {
                            jobRens[z, x, y].color = Color.white;
                        }
                        else
                        {
                            jobRens[z, x, y].color = idleColor;
                        }
                    }
                    else if (meeple.jobs[jobSpot].suspended)
                    {
                        jobRens[z, x, y].color = suspendedColor;
                    }
                    // use the appropriate sprite
                    if (jobType == 0)
                    {
                        jobRens[z, x, y].sprite = workSelector;
                    }
                    else if (jobType == 1)
                    {
                        jobRens[z, x, y].sprite = workSelectorItem;
                    }
                    else if (jobType == 2)
                    {
                        jobRens[z, x, y].sprite = salvageSelector;
                    }
                    // progress counts down from startingProgress, so once any work is done the
                    // marker turns transparent and only the scaffold from updateScaffold shows how
                    // far the build has gone.
                    if (meeple.jobs[jobSpot].progress < meeple.jobs[jobSpot].startingProgress)
                    {
                        jobRens[z, x, y].color = Color.clear;
                    }
                }
                // build scaffold graphics on top of grid
                if (meeple.jobs[jobSpot].role != 5)
                {
                    // Every shown job that is not role 5 gets scaffold drawing, whatever its
                    // newCell value.
                    updateScaffold(x, y, z, hasJobHere, meeple.jobs[jobSpot]);
                }
            }


            // The position is applied last so the offset picked above, including the role-5 reset,
            // takes effect.
            jobTiles[z, x, y].transform.position = pos;
        }
    }

    /// <summary>
    /// Draws build progress for a job on its own cell and, for furniture, on the neighbouring cells
    /// that the furniture blocks.
    /// </summary>
    public void updateScaffold(int x, int y, int z, bool keep, job jobHere)
    {
        // initialize two things just in case
        Vector3 pos = getCellPosition(x, y, z);
        // Slightly in front of the cell, with the same roof offset that updateJobCell uses.
        pos.z -= 0.005f;
        if (showRoof)
        {
            pos.z -= 0.05f;
        }

        // if it's not pointing at a scaffolding graphics setting, make one
        if (scaffold[z, x, y] == null)
        {
            // Created once per cell from furniturePrefab and reused; its renderer is cached in
            // scaffoldRens at the same index.
            scaffold[z, x, y] = Instantiate(furniturePrefab, pos, Quaternion.identity);
            scaffoldRens[z, x, y] = scaffold[z, x, y].GetComponent<SpriteRenderer>();
        }

        // set the position on top of the jobTile
        scaffold[z, x, y].transform.position = pos;

        // use a scale of 25% to get closer to the desired graphic
        int scale = (int)((jobHere.startingProgress - jobHere.progress) / (jobHere.startingProgress / 100f));
        // scale is the percent of work done, truncated to an int: startingProgress 200 and
        // progress 130 give 70 / 2 = 35. Tiles then use sprite 6 below 25, 7 from 25, 8 from 50
        // and 9 from 75, so 35 picks 7.
        int set = -1;

        // choose which sprite to show, including special cases for different kinds of builds
        if (jobHere.newCellType == 0)
        {
            // tiles
            if (scale >= 75)
            {
                set = 9;
            }
            else if (scale >= 50)
            {
                set = 8;
            }
            else if (scale >= 25)
            {
                set = 7;
            }
            else
            {
                set = 6;
            }
        }
        else if (builderUI.largeScaffoldFurniture.Contains(jobHere.newCell))
        {
            // large furniture
            if (scale >= 75)
            {
                set = 3;
            }
            else if (scale >= 50)
            {
                set = 2;
            }
            else if (scale >= 25)
            {
                set = 1;
            }
            else if (scale > 5)
            {
                set = 0;
            }
        }
        else if (jobHere.newCellType == 2)
        {
            // glass
            int cur = cellID[z, x, y];
            // don't do anything for the insulated glass cases - they don't cost materials
            if (cur > 4 && cur < 9)
            {
                set = -1;
            }
            else if (scale >= 75)
            {
                // Glass uses the tile sprites in reverse: 9 just after starting (above 5 percent)
                // down to 6 from 75 percent on.
                set = 6;
            }
            else if (scale >= 50)
            {
                set = 7;
            }
            else if (scale >= 25)
            {
                set = 8;
            }
            else if (scale > 5)
            {
                set = 9;
            }
        }
        else
        {
            // small furniture
            if (scale >= 50)
            {
                // Everything else, including furniture not in the large list, uses sprite 4 above
                // 5 percent and 5 from 50 percent.
                set = 5;
            }
            else if (scale > 5)
            {
                set = 4;
            }
        }


        // let's figure out what sprite we want her to display
        if (set == -1)
        {
            // if there's no scaffold set, don't display it.
            scaffoldRens[z, x, y].sprite = null;
            // With no scaffold sprite, a furniture job shows a ghost of the piece instead. Each
            // furniture id owns four ghost sprites, one per rotation: newCell 3 with rotation 2
            // gives ghosts[(3 - 1) * 4 + 2] = ghosts[10]. The ghost is pushed a further 0.05 along
            // z.
            if (jobHere.newCellType == 1)
            {
                scaffoldRens[z, x, y].sprite = sprites.ghosts[((jobHere.newCell - 1) * 4) + jobHere.rotation];
                pos.z -= 0.05f;
                scaffold[z, x, y].transform.position = pos;
            }
        }
        else
        {
            scaffoldRens[z, x, y].sprite = sprites.scaffolding[set];
        }

        // turn it off if it's been complete for too long
        if (scale >= 100)
        {
            // A finished build hides the scaffold; anything less turns it back on, even if
            // updateJobCell hid it earlier.
            scaffold[z, x, y].SetActive(false);
        }
        else
        {
            scaffold[z, x, y].SetActive(true);
        }

        // I'm creating scaffolding over all blocked IDs to look better.
        if (jobHere.newCellType == 1)
        {
            List<cord> neighbors = new List<cord>();
            // getBlockedIDs gives one entry per surrounding cell; entries of -1, 0, 9, 10 or 11
            // get no scaffold. Indices 0 to 7 map to offsets (+1,-1), (+1,0), (+1,+1), (0,-1),
            // (0,+1), (-1,-1), (-1,0), (-1,+1); any index past 7 keeps offset (0,0) and so names
            // the job's own cell.
            int[] ids = furniture.getBlockedIDs(jobHere.newCell, jobHere.rotation);
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] != -1 && ids[i] != 0 && ids[i] != 9 && ids[i] != 10 && ids[i] != 11)
                {
                    int dx = 0;
                    int dy = 0;
                    // regardless of z offset is not handled
                    if (i == 0)
                    {
                        dx += 1;
                        dy -= 1;
                    }
                    else if (i == 1)
                    {
                        dx += 1;
                    }
                    else if (i == 2)
                    {
                        dx += 1;
                        dy += 1;
                    }
                    else if (i == 3)
                    {
                        dy -= 1;
                    }
                    else if (i == 4)
                    {
                        dy += 1;
                    }
                    else if (i == 5)
                    {
                        dx -= 1;
                        dy -= 1;
                    }
                    else if (i == 6)
                    {
                        dx -= 1;
                    }
                    else if (i == 7)
                    {
                        dx -= 1;
                        dy += 1;
                    }
                    cord cor = new cord(jobHere.pos, dx, dy);
                    neighbors.Add(cor);
                }
            }
            for (int i = 0; i < neighbors.Count; i++)
            {
                if (scaffold[neighbors[i].z, neighbors[i].x, neighbors[i].y] == null)
                {
                    // A new neighbour object may be created at the position left from the previous
                    // step, but it is moved to its own cell just below.
                    scaffold[neighbors[i].z, neighbors[i].x, neighbors[i].y] = Instantiate(furniturePrefab, pos, Quaternion.identity);
                    scaffoldRens[neighbors[i].z, neighbors[i].x, neighbors[i].y] = scaffold[neighbors[i].z, neighbors[i].x, neighbors[i].y].GetComponent<SpriteRenderer>();
                }
                // Each blocked cell gets the same depth offsets, sprite and active state as the
                // job cell, but never a ghost: with set -1 its sprite is simply cleared.
                pos = getCellPosition(neighbors[i].x, neighbors[i].y, neighbors[i].z);
                pos.z -= 0.005f;
                if (showRoof)
                {
                    pos.z -= 0.05f;
                }
                scaffold[neighbors[i].z, neighbors[i].x, neighbors[i].y].transform.position = pos;
                if (set == -1)
                {
                    scaffoldRens[neighbors[i].z, neighbors[i].x, neighbors[i].y].sprite = null;
                }
                else
                {
                    scaffoldRens[neighbors[i].z, neighbors[i].x, neighbors[i].y].sprite = sprites.scaffolding[set];
                }
                if (scale >= 100)
                {
                    scaffold[neighbors[i].z, neighbors[i].x, neighbors[i].y].SetActive(false);
                }
                else
                {
                    scaffold[neighbors[i].z, neighbors[i].x, neighbors[i].y].SetActive(true);
                }
            }
        }
    }

    // OXYGEN - Oxygen is divided and lost to other rooms at a rate per cell to simulate diffusion.
    public static void osmosisRooms(int roomA, int roomB)
    {
        // Room 0 stands for cells in no room. Any link with room 0 empties both entries, room 0's
        // included, and during the tutorial this first time also opens the oxygen popup.
        if (roomA == 0 || roomB == 0)
        {
            roomOxygen[roomA] = 0;
            roomOxygen[roomB] = 0;
            if(tutorial.doingTutorial && !tutorial.showOxygen)
            {
                tutorial.showOxygen = true;
                tutorial.self.showOxygenPop();
            }
        }
        else
        {
            // the diffusion rate this takes depends on the percentage difference between them
            float diff = Mathf.Abs((roomOxygen[roomA] / (10 * rooms[roomA].Count / 100f) - roomOxygen[roomB] / (10 * rooms[roomB].Count / 100f)) / 10f);
            // diff compares the two rooms' fill as percentages of their capacity of 10 per cell,
            // and only whether it is zero matters. When it is not, both rooms end with the same
            // oxygen per cell: a full 4-cell room (40) and an empty 6-cell room give 40 / 10 = 4
            // per cell, so 16 and 24. Truncating to int can lose a unit.
            if (diff != 0)
            {
                float totAir = (float)(roomOxygen[roomA] + roomOxygen[roomB]) / (rooms[roomA].Count + rooms[roomB].Count);
                roomOxygen[roomA] = (int)(rooms[roomA].Count * totAir);
                roomOxygen[roomB] = (int)(rooms[roomB].Count * totAir);
                // Each result is then held between 0 and 10 per cell.
                if (roomOxygen[roomA] < 0)
                {
                    roomOxygen[roomA] = 0;
                }
                if (roomOxygen[roomA] > rooms[roomA].Count * 10)
                {
                    roomOxygen[roomA] = rooms[roomA].Count * 10;
                }
                if (roomOxygen[roomB] < 0)
                {
                    roomOxygen[roomB] = 0;
                }
                if (roomOxygen[roomB] > rooms[roomB].Count * 10)
                {
                    roomOxygen[roomB] = rooms[roomB].Count * 10;
                }
            }
        }
    }

    // ROOM ORGANIZATION METHODS

    public void removeCellFromRoom(cord pos)
    {
        // The cell leaves its room's list, but its roomID entry is not changed here.
        int room = roomID[pos.z, pos.x, pos.y];
        rooms[room].Remove(pos);
        if (roomOxygen[room] < 0) roomOxygen[room] = 0;
    }

    public void addCellToRoom(cord pos, int room)
    {
        // Cells outside the main range are ignored. The duplicate check only looks at this room's
        // list: a cell already there changes nothing, roomID included, and the cell is not removed
        // from any other room's list.
        if (!cellInMainRange(pos)) return;
        bool ok = false;
        for (int i = 0; i < rooms[room].Count; i++)
        {
            if (cord.same(pos, rooms[room][i])) ok = true;
        }
        if (!ok)
        {
            rooms[room].Add(pos);
            roomID[pos.z, pos.x, pos.y] = room;
        }
    }

    /// <summary>
    /// pos[0] names the room to split, and its id is read before the range filter runs. That first
    /// cell keeps the old id while other separated pieces get new ones.
    /// </summary>
    public void splitRoom(cord[] pos)
    {
        // how to spilt a room:
        // find the old room 
        int roomTarget = roomID[pos[0].z, pos[0].x, pos[0].y];
        // neighbours outside the grid are left out
        pos = System.Array.FindAll(pos, cellInRange);

        // save the breath amount of air
        float perc = roomOxygen[roomTarget] / (rooms[roomTarget].Count * 10 * .01f) * .01f;

        // remove references to it from other cells
        for (int i = 0; i < pos.Length; i++)
        {
            // Every cell of the old room and every given cell still carrying its id goes back to
            // 0, so the collate calls below can claim them again.
            if (roomID[pos[i].z, pos[i].x, pos[i].y] == roomTarget)
            {
                roomID[pos[i].z, pos[i].x, pos[i].y] = 0;
            }
        }
        for (int i = 0; i < rooms[roomTarget].Count; i++)
        {
            roomID[rooms[roomTarget][i].z, rooms[roomTarget][i].x, rooms[roomTarget][i].y] = 0;
        }
        rooms[roomTarget].Clear();

        // then use collate to make new ones
        collateRoom(pos[0], roomTarget);

        // Given cells not reached from pos[0] start new rooms, passing 0 as assembleRooms does for
        // each new room; a cell already claimed by an earlier piece is skipped.
        for (int i = 0; i < pos.Length; i++)
        {
            if (roomID[pos[i].z, pos[i].x, pos[i].y] == 0)
            {
                collateRoom(pos[i], 0);
            }
        }

        // then calculate the air percentages for each new location, the kept room's as well
        roomOxygen[roomTarget] = (int)((rooms[roomTarget].Count * 10) * perc);
        // Each piece gets the old fill fraction of its own capacity, so with perc 0.5 a 2-cell
        // piece gets 10. The loop starts at 1 because pos[0]'s room was set just above.
        for (int i = 1; i < pos.Length; i++)
        {
            int room = roomID[pos[i].z, pos[i].x, pos[i].y];
            if (room != roomTarget)
            {
                roomOxygen[room] = (int)((rooms[room].Count * 10) * perc);
            }
        }

        // Empty room lists pile up as rooms split and merge; once more than 32 are counted the ids
        // are renumbered and the count stops.
        int numEmpty = 0;
        for (int i = 0; i < rooms.Count; i++)
        {
            if (rooms[i].Count == 0) numEmpty++;
            if (numEmpty > 32)
            {
                calibrateRoomAssignment();
                break;
            }
        }
    }

    public void removeCellFromFuelLine(cord pos)
    {
        // Only the four neighbours on the same level count. With two or more still on a line the
        // whole line is rebuilt, since they may no longer be linked; with one or none the cell is
        // just dropped and capacity recounted. fuelAmount is not changed here.
        int old = fuellineID[pos.z, pos.x, pos.y];
        fuellineID[pos.z, pos.x, pos.y] = 0;
        List<cord> possibles = new List<cord>(new cord[] { new cord(pos, 1, 0), new cord(pos, -1, 0), new cord(pos, 0, 1), new cord(pos, 0, -1) });
        List<cord> numbers = new List<cord>();
        for (int i = 0; i < possibles.Count; i++)
        {
            if (fuellineID[possibles[i].z, possibles[i].x, possibles[i].y] != 0)
            {
                numbers.Add(possibles[i]);
            }
        }
        if (numbers.Count > 1)
        {
            splitFuelLine(numbers);
        }
        else
        {
            fuelLines[old].Remove(pos);
            updateFuelCapacity(old);
        }
    }

    public void removeCellFromHighCircuit(cord pos)
    {
        // Same steps as removeCellFromFuelLine, applied to the high circuit arrays.
        int old = highCircuitID[pos.z, pos.x, pos.y];
        highCircuitID[pos.z, pos.x, pos.y] = 0;
        List<cord> possibles = new List<cord>(new cord[] { new cord(pos, 1, 0), new cord(pos, -1, 0), new cord(pos, 0, 1), new cord(pos, 0, -1) });
        List<cord> numbers = new List<cord>();
        for (int i = 0; i < possibles.Count; i++)
        {
            if (highCircuitID[possibles[i].z, possibles[i].x, possibles[i].y] != 0)
            {
                numbers.Add(possibles[i]);
            }
        }
        if (numbers.Count > 1)
        {
            splitHighCircuit(numbers);
        }
        else
        {
            highCircuits[old].Remove(pos);
            updateHighCircuitCapacity(old);
        }
    }

    public void removeCellFromCircuit(cord pos)
    {
        int old = circuitID[pos.z, pos.x, pos.y];
        circuitID[pos.z, pos.x, pos.y] = 0;
        List<cord> possibles = new List<cord>(new cord[] { new cord(pos, 1, 0), new cord(pos, -1, 0), new cord(pos, 0, 1), new cord(pos, 0, -1) });
        // Ordinary circuits also link up and down a level where pathfinding reports the cells
        // climbable.
        if (pathfinding.checkCellClimable(pos, new cord(pos, 0, 0, 1))) possibles.Add(new cord(pos, 0, 0, 1));
        if (pathfinding.checkCellClimable(pos, new cord(pos, 0, 0, -1))) possibles.Add(new cord(pos, 0, 0, -1));
        List<cord> numbers = new List<cord>();
        for (int i = 0; i < possibles.Count; i++)
        {
            if (circuitID[possibles[i].z, possibles[i].x, possibles[i].y] != 0)
            {
                numbers.Add(possibles[i]);
            }
        }
        if (numbers.Count > 1)
        {
            splitCircuit(numbers);
        }
        else
        {
            circuits[old].Remove(pos);
            updateCircuitCapacity(old);
        }
    }

    public void addCellToFuelLine(cord pos)
    {
        if (!cellInMainRange(pos)) return;
        // A cell already on a line is left alone. The first neighbouring line found becomes target
        // and takes the cell; other ids are merged into it. Neighbours with ids 3, 3 and 7 give
        // target 3 and mergers [7]. An id seen twice is merged twice, and the second merge moves
        // an empty list.
        if (fuellineID[pos.z, pos.x, pos.y] == 0)
        {
            int target = -1;
            List<int> mergers = new List<int>(0);
            List<cord> possible = new List<cord>(new cord[] { new cord(pos, 1, 0), new cord(pos, -1, 0), new cord(pos, 0, 1), new cord(pos, 0, -1) });
            for (int i = 0; i < possible.Count; i++)
            {
                if (fuellineID[possible[i].z, possible[i].x, possible[i].y] != 0)
                {
                    if (target == -1)
                    {
                        target = fuellineID[possible[i].z, possible[i].x, possible[i].y];
                        fuellineID[pos.z, pos.x, pos.y] = target;
                        fuelLines[target].Add(pos);
                    }
                    else if (fuellineID[possible[i].z, possible[i].x, possible[i].y] != target)
                    {
                        mergers.Add(fuellineID[possible[i].z, possible[i].x, possible[i].y]);
                    }
                }
            }
            for (int i = 0; i < mergers.Count; i++)
            {
                mergeFuelLines(target, mergers[i]);
            }
            if (target == -1)
            {
                // With no neighbouring line, the cell starts a new one.
                collateFuel(pos, 0);
            }
            else
            {
                updateFuelCapacity(target);
            }
        }
    }

    public void addCellToHighCircuit(cord pos)
    {
        if (!cellInMainRange(pos)) return;
        // Same steps as addCellToFuelLine, applied to the high circuit arrays.
        if (highCircuitID[pos.z, pos.x, pos.y] == 0)
        {
            int target = -1;
            List<int> mergers = new List<int>(0);
            List<cord> possible = new List<cord>(new cord[] { new cord(pos, 1, 0), new cord(pos, -1, 0), new cord(pos, 0, 1), new cord(pos, 0, -1) });
            for (int i = 0; i < possible.Count; i++)
            {
                if (highCircuitID[possible[i].z, possible[i].x, possible[i].y] != 0)
                {
                    if (target == -1)
                    {
                        target = highCircuitID[possible[i].z, possible[i].x, possible[i].y];
                        highCircuitID[pos.z, pos.x, pos.y] = target;
                        highCircuits[target].Add(pos);
                    }
                    else if (highCircuitID[possible[i].z, possible[i].x, possible[i].y] != target)
                    {
                        mergers.Add(highCircuitID[possible[i].z, possible[i].x, possible[i].y]);
                    }
                }
            }
            for (int i = 0; i < mergers.Count; i++)
            {
                mergeHighCircuits(target, mergers[i]);
            }
            if (target == -1)
            {
                collateHighCircuit(pos, 0);
            }
            else
            {
                updateHighCircuitCapacity(target);
            }
        }
    }

    public void addCellToCircuit(cord pos)
    {
        if (!cellInMainRange(pos)) return;
        if (circuitID[pos.z, pos.x, pos.y] == 0)
        {
            int target = -1;
            List<int> mergers = new List<int>(0);
            List<cord> possible = new List<cord>(new cord[] { new cord(pos, 1, 0), new cord(pos, -1, 0), new cord(pos, 0, 1), new cord(pos, 0, -1) });
            // As in removeCellFromCircuit, climbable cells above and below count as neighbours.
            if (pathfinding.checkCellClimable(pos, new cord(pos, 0, 0, 1))) possible.Add(new cord(pos, 0, 0, 1));
            if (pathfinding.checkCellClimable(pos, new cord(pos, 0, 0, -1))) possible.Add(new cord(pos, 0, 0, -1));
            for (int i = 0; i < possible.Count; i++)
            {
                if (circuitID[possible[i].z, possible[i].x, possible[i].y] != 0)
                {
                    if (target == -1)
                    {
                        target = circuitID[possible[i].z, possible[i].x, possible[i].y];
                        circuitID[pos.z, pos.x, pos.y] = target;
                        circuits[target].Add(pos);
                    }
                    else if (circuitID[possible[i].z, possible[i].x, possible[i].y] != target)
                    {
                        mergers.Add(circuitID[possible[i].z, possible[i].x, possible[i].y]);
                    }
                }
            }
            for (int i = 0; i < mergers.Count; i++)
            {
                mergeCircuits(target, mergers[i]);
            }
            if (target == -1)
            {
                collateCircuit(pos, 0);
            }
            else
            {
                updateCircuitCapacity(target);
            }
        }
    }

    private void updateHighCircuitCapacity(int circuit)
    {
        // Capacity is 50 for each cell of the circuit whose item is in highBatteryFurniture, so
        // three such cells give 150. It counts cells, not furniture pieces.
        maxHighPower[circuit] = 0;
        for (int i = 0; i < highCircuits[circuit].Count; i++)
        {
            if (builderUI.highBatteryFurniture.Contains(itemID[highCircuits[circuit][i].z, highCircuits[circuit][i].x, highCircuits[circuit][i].y]))
            {
                maxHighPower[circuit] += 50;
            }
        }
    }

    private void updateFuelCapacity(int line)
    {
        // Same recount for fuel, at 100 for each cell holding an item from fuelProcessor.
        maxFuel[line] = 0;
        for (int i = 0; i < fuelLines[line].Count; i++)
        {
            if (builderUI.fuelProcessor.Contains(itemID[fuelLines[line][i].z, fuelLines[line][i].x, fuelLines[line][i].y]))
            {
                maxFuel[line] += 100;
            }
        }
    }

    private void updateCircuitCapacity(int circuit)
    {
        // Same recount for ordinary circuits, at 50 for each cell holding an item from
        // batteryFurniture.
        maxPower[circuit] = 0;
        for (int i = 0; i < circuits[circuit].Count; i++)
        {
            if (builderUI.batteryFurniture.Contains(itemID[circuits[circuit][i].z, circuits[circuit][i].x, circuits[circuit][i].y]))
            {
                maxPower[circuit] += 50;
            }
        }
    }

    public void splitFuelLine(List<cord> pos)
    {
        // Every cell of the old line is cleared, then the line is rebuilt from pos[0] under the
        // old id; any given cell still at 0 afterwards lies in a separate piece and starts a new
        // line. The stored fuelAmount stays with the old id.
        int old = fuellineID[pos[0].z, pos[0].x, pos[0].y];
        for (int i = 0; i < fuelLines[old].Count; i++)
        {
            fuellineID[fuelLines[old][i].z, fuelLines[old][i].x, fuelLines[old][i].y] = 0;
        }
        fuelLines[old].Clear();
        collateFuel(pos[0], old);
        for (int i = 0; i < pos.Count; i++)
        {
            if (fuellineID[pos[i].z, pos[i].x, pos[i].y] == 0)
            {
                collateFuel(pos[i], 0);
            }
        }
    }

    public void splitHighCircuit(List<cord> pos)
    {
        // Same rebuild as splitFuelLine for high circuits; the old id keeps highCircuitPower.
        int old = highCircuitID[pos[0].z, pos[0].x, pos[0].y];
        for (int i = 0; i < highCircuits[old].Count; i++)
        {
            highCircuitID[highCircuits[old][i].z, highCircuits[old][i].x, highCircuits[old][i].y] = 0;
        }
        highCircuits[old].Clear();
        collateHighCircuit(pos[0], old);
        for (int i = 0; i < pos.Count; i++)
        {
            if (highCircuitID[pos[i].z, pos[i].x, pos[i].y] == 0)
            {
                collateHighCircuit(pos[i], 0);
            }
        }
    }

    public void splitCircuit(List<cord> pos)
    {
        // Same rebuild as splitFuelLine for ordinary circuits; the old id keeps circuitPower.
        int old = circuitID[pos[0].z, pos[0].x, pos[0].y];
        for (int i = 0; i < circuits[old].Count; i++)
        {
            circuitID[circuits[old][i].z, circuits[old][i].x, circuits[old][i].y] = 0;
        }
        circuits[old].Clear();
        collateCircuit(pos[0], old);
        for (int i = 0; i < pos.Count; i++)
        {
            if (circuitID[pos[i].z, pos[i].x, pos[i].y] == 0)
            {
                collateCircuit(pos[i], 0);
            }
        }
    }

    public void mergeRooms(int target, int source)
    {
        // Oxygen is added with no clamp to target's capacity.
        roomOxygen[target] += roomOxygen[source];
        for (int i = 0; i < rooms[source].Count; i++)
        {
            // Contains keeps duplicate cells out of target. The roomID loop then covers every cell
            // of source, including those already present.
            if (!rooms[target].Contains(rooms[source][i]))
            {
                rooms[target].Add(rooms[source][i]);
            }
        }
        for (int i = 0; i < rooms[source].Count; i++)
        {
            roomID[rooms[source][i].z, rooms[source][i].x, rooms[source][i].y] = target;
        }
        // Clearing leaves source as an empty slot, counted below toward renumbering.
        rooms[source].Clear();
        int numEmpty = 0;
        for (int i = 0; i < rooms.Count; i++)
        {
            if (rooms[i].Count == 0) numEmpty++;
            if (numEmpty > 32)
            {
                calibrateRoomAssignment();
                break;
            }
        }
    }

    public void mergeFuelLines(int target, int source)
    {
        // Merging a line into itself or involving id 0 is skipped, but the empty-slot count and
        // the capacity step below still run.
        if (target != source && target != 0 && source != 0)
        {
            fuelAmount[target] += fuelAmount[source];
            fuelAmount[source] = 0;
            // The recount happens only at the end, so the clamp adds source's capacity to target's.
            if (fuelAmount[target] > maxFuel[target] + maxFuel[source])
            {
                fuelAmount[target] = maxFuel[target] + maxFuel[source];
            }
            for (int i = 0; i < fuelLines[source].Count; i++)
            {
                fuellineID[fuelLines[source][i].z, fuelLines[source][i].x, fuelLines[source][i].y] = target;
            }
            for (int i = 0; i < fuelLines[source].Count; i++)
            {
                fuelLines[target].Add(fuelLines[source][i]);
            }
            fuelLines[source].Clear();
        }
        int count = 0;
        for (int i = 0; i < fuelLines.Count; i++)
        {
            if (fuelLines[i].Count == 0) count++;
        }
        // Past 32 empty lines everything is renumbered instead of recounting target's capacity.
        if (count > 32)
        {
            calibrateFuelLineAssignment();
        }
        else
        {
            updateFuelCapacity(target);
        }
    }

    public void mergeHighCircuits(int target, int source)
    {
        // Same steps as mergeFuelLines, using high circuit power and capacity.
        if (target != source && target != 0 && source != 0)
        {
            highCircuitPower[target] += highCircuitPower[source];
            highCircuitPower[source] = 0;
            if (highCircuitPower[target] > maxHighPower[target] + maxHighPower[source])
            {
                highCircuitPower[target] = maxHighPower[target] + maxHighPower[source];
            }
            for (int i = 0; i < highCircuits[source].Count; i++)
            {
                highCircuitID[highCircuits[source][i].z, highCircuits[source][i].x, highCircuits[source][i].y] = target;
            }
            for (int i = 0; i < highCircuits[source].Count; i++)
            {
                highCircuits[target].Add(highCircuits[source][i]);
            }
            highCircuits[source].Clear();
        }
        int count = 0;
        for (int i = 0; i < highCircuits.Count; i++)
        {
            if (highCircuits[i].Count == 0) count++;
        }
        if (count > 32)
        {
            calibrateHighCircuitAssignment();
        }
        else
        {
            updateHighCircuitCapacity(target);
        }
    }

    public void mergeCircuits(int target, int source)
    {
        // Same steps as mergeFuelLines, using ordinary circuit power and capacity.
        if (target != source && target != 0 && source != 0)
        {
            circuitPower[target] += circuitPower[source];
            circuitPower[source] = 0;
            if (circuitPower[target] > maxPower[target] + maxPower[source])
            {
                circuitPower[target] = maxPower[target] + maxPower[source];
            }
            for (int i = 0; i < circuits[source].Count; i++)
            {
                circuitID[circuits[source][i].z, circuits[source][i].x, circuits[source][i].y] = target;
            }
            for (int i = 0; i < circuits[source].Count; i++)
            {
                circuits[target].Add(circuits[source][i]);
            }
            circuits[source].Clear();
        }
        int count = 0;
        for (int i = 0; i < circuits.Count; i++)
        {
            if (circuits[i].Count == 0) count++;
        }
        if (count > 32)
        {
            calibrateCircuitAssignment();
        }
        else
        {
            updateCircuitCapacity(target);
        }
    }


    // How to accurately update room ID's and data

    public void calibrateRoomAssignment()
    {
        // Renumbers everything while preserving stored amounts. It records one surviving cell per
        // old id, rebuilds, and then writes the old amount to whatever id that cell now has. Ids
        // with no cells lose their amount. The hover state starts afresh, as its old number may
        // name another room or none.
        hideRoom(currentRoom);
        // The arrays are sized by the old room count, so the loops cover only old ids.
        int[] amount = new int[rooms.Count];
        cord[] locations = new cord[rooms.Count];
        bool[] works = new bool[rooms.Count];
        for (int i = 0; i < rooms.Count; i++)
        {
            amount[i] = roomOxygen[i];
        }
        // The whole grid is scanned in z, x, y order, so each id records the first cell found in
        // that order; id 0 is recorded too and gets its amount moved the same way.
        for (int z = 0; z < cellID.GetLength(0); z++)
        {
            for (int x = 0; x < cellID.GetLength(1); x++)
            {
                for (int y = 0; y < cellID.GetLength(2); y++)
                {
                    if (!works[roomID[z, x, y]])
                    {
                        works[roomID[z, x, y]] = true;
                        locations[roomID[z, x, y]] = new cord(x, y, z);
                    }
                }
            }
        }
        assembleRooms();
        for (int i = 0; i < locations.Length; i++)
        {
            if (works[i])
            {
                // If cells of two old ids end up in one new room, the later old id's amount
                // overwrites the earlier one.
                roomOxygen[roomID[locations[i].z, locations[i].x, locations[i].y]] = amount[i];
            }
        }
    }

    public void calibrateFuelLineAssignment()
    {
        // Same renumbering as calibrateRoomAssignment, carrying fuelAmount.
        hideFuelLine(currentFuelLine);
        int[] amount = new int[fuelLines.Count];
        cord[] locations = new cord[fuelLines.Count];
        bool[] works = new bool[fuelLines.Count];
        for (int i = 0; i < fuelLines.Count; i++)
        {
            amount[i] = fuelAmount[i];
        }
        for (int z = 0; z < cellID.GetLength(0); z++)
        {
            for (int x = 0; x < cellID.GetLength(1); x++)
            {
                for (int y = 0; y < cellID.GetLength(2); y++)
                {
                    if (!works[fuellineID[z, x, y]])
                    {
                        works[fuellineID[z, x, y]] = true;
                        locations[fuellineID[z, x, y]] = new cord(x, y, z);
                    }
                }
            }
        }
        assembleFuelLines();
        for (int i = 0; i < locations.Length; i++)
        {
            if (works[i])
            {
                fuelAmount[fuellineID[locations[i].z, locations[i].x, locations[i].y]] = amount[i];
            }
        }
    }

    public void calibrateHighCircuitAssignment()
    {
        // Same renumbering as calibrateRoomAssignment, carrying highCircuitPower.
        hideHighCircuit(currentHighCircuit);
        int[] amount = new int[highCircuits.Count];
        cord[] locations = new cord[highCircuits.Count];
        bool[] works = new bool[highCircuits.Count];
        for (int i = 0; i < highCircuits.Count; i++)
        {
            amount[i] = highCircuitPower[i];
        }
        for (int z = 0; z < cellID.GetLength(0); z++)
        {
            for (int x = 0; x < cellID.GetLength(1); x++)
            {
                for (int y = 0; y < cellID.GetLength(2); y++)
                {
                    if (!works[highCircuitID[z, x, y]])
                    {
                        works[highCircuitID[z, x, y]] = true;
                        locations[highCircuitID[z, x, y]] = new cord(x, y, z);
                    }
                }
            }
        }
        assembleHighCircuits();
        for (int i = 0; i < locations.Length; i++)
        {
            if (works[i])
            {
                highCircuitPower[highCircuitID[locations[i].z, locations[i].x, locations[i].y]] = amount[i];
            }
        }
    }

    public void calibrateCircuitAssignment()
    {
        // Same renumbering as calibrateRoomAssignment, carrying circuitPower; assembleCircuits
        // zeroes the power amounts, so this restore is what keeps them.
        hideCircuit(currentCircuit);
        int[] amount = new int[circuits.Count];
        cord[] locations = new cord[circuits.Count];
        bool[] works = new bool[circuits.Count];
        for (int i = 0; i < circuits.Count; i++)
        {
            amount[i] = circuitPower[i];
        }
        for (int z = 0; z < cellID.GetLength(0); z++)
        {
            for (int x = 0; x < cellID.GetLength(1); x++)
            {
                for (int y = 0; y < cellID.GetLength(2); y++)
                {
                    if (!works[circuitID[z, x, y]])
                    {
                        works[circuitID[z, x, y]] = true;
                        locations[circuitID[z, x, y]] = new cord(x, y, z);
                    }
                }
            }
        }
        assembleCircuits();
        for (int i = 0; i < locations.Length; i++)
        {
            if (works[i])
            {
                circuitPower[circuitID[locations[i].z, locations[i].x, locations[i].y]] = amount[i];
            }
        }
    }

    public void assembleRooms()
    {
        // Every list is rebuilt from a single slot 0, which stands for no room, and roomID is
        // replaced with a new zeroed array.
        rooms.Clear();
        roomOxygen.Clear();
        roomIsRecreational.Clear();
        roomIsBreached.Clear();
        rooms.Add(new List<cord>());
        roomOxygen.Add(0);
        roomIsRecreational.Add(false);
        roomIsBreached.Add(false);
        roomID = new int[32, 64, 64];
        for (int z = 0; z < cellID.GetLength(0); z++)
        {
            // Only x and y from 16 to 47 are scanned, over every level; each walkable cell that no
            // earlier room has claimed starts a new room.
            for (int x = 16; x < 48; x++)
            {
                for (int y = 16; y < 48; y++)
                {
                    if (roomID[z, x, y] == 0 && pathfinding.checkCellWalkable(new cord(x, y, z)))
                    {
                        collateRoom(new cord(x, y, z), 0);
                    }
                }
            }
        }
        // A room stays breached while any of its cells is a breached tile.
        for (int r = 1; r < rooms.Count; r++)
        {
            roomIsBreached[r] = rooms[r].Exists(c => breachedTile[c.z, c.x, c.y]);
        }
    }

    public void assembleCircuits()
    {
        // Resets the circuit lists with slot 0 as no circuit, zeroing all power and capacity and
        // replacing circuitID.
        circuits.Clear();
        circuitPower.Clear();
        maxPower.Clear();
        circuits.Add(new List<cord>());
        circuitPower.Add(0);
        maxPower.Add(0);
        circuitID = new int[32, 64, 64];
        for (int z = 0; z < cellID.GetLength(0); z++)
        {
            for (int x = 16; x < 48; x++)
            {
                for (int y = 16; y < 48; y++)
                {
                    // A cell joins a circuit if its tile produces or conducts power or its item is
                    // power or conducting furniture, over the same x and y range as assembleRooms.
                    if (builderUI.powerProducingTile.Contains(cellID[z, x, y])
                        || builderUI.conductableTile.Contains(cellID[z, x, y])
                        || builderUI.powerFurniture.Contains(itemID[z, x, y])
                        || builderUI.conductableFurniture.Contains(itemID[z, x, y]))
                    {
                        if (circuitID[z, x, y] == 0)
                        {
                            collateCircuit(new cord(x, y, z), 0);
                        }
                    }
                }
            }
        }
    }
}
