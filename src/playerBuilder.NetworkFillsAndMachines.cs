using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class playerBuilder : MonoBehaviour {
//circuit data assembly
//high capacity circuits (air, shields, turrets)
    public void assembleHighCircuits()
    {
        // Index 0 is the reserved "no circuit" slot, because 0 in highCircuitID means unassigned.
        // The three lists must stay the same length so one circuit number indexes all of them.
        highCircuits.Clear();
        highCircuitPower.Clear();
        maxHighPower.Clear();
        highCircuits.Add(new List<cord> {  });
        highCircuitPower.Add(0);
        maxHighPower.Add(0);
        // A fresh array resets every cell to 0 (unassigned). Without it, old IDs would make the
        // scan below skip cells and leave them out of every circuit.
        highCircuitID = new int[32, 64, 64];
        // Only x and y from 16 to 47 are scanned, so wires outside that middle band are never
        // seeded by this rebuild.
        for (int i = 0; i < cellID.GetLength(0); i++)
        {
            for (int j = 16; j < 48; j++)
            {
                for (int k = 16; k < 48; k++)
                {
                    // The ID check stops a cell already reached by an earlier flood fill from
                    // starting a second, duplicate circuit.
                    if (builderUI.highEnergyFurniture.Contains(itemID[i, j, k])&&highCircuitID[i,j,k]==0)
                    {
                        collateHighCircuit(new cord(j, k, i));
                    }
                }
            }
        }
        
    }
    public void assembleFuelLines()
    {
        // This is the same rebuild as assembleHighCircuits, for fuel lines. Index 0 is reserved
        // and fuellineID is cleared so every fuel item gets exactly one line number.
        fuelLines.Clear();
        fuelAmount.Clear();
        maxFuel.Clear();
        fuelLines.Add(new List<cord> { });
        fuelAmount.Add(0);
        maxFuel.Add(0);
        fuellineID = new int[32, 64, 64];
        for (int i = 0; i < cellID.GetLength(0); i++)
        {
            for (int j = 16; j < 48; j++)
            {
                for (int k = 16; k < 48; k++)
                {
                    if (builderUI.fuelfurniture.Contains(itemID[i, j, k]) && fuellineID[i, j, k] == 0)
                    {
                        collateFuel(new cord(j, k, i));
                    }
                }
            }
        }

    }
    //HIGHLIGHTING
    void showRoom(int num,float percent)
    {
        // percent is expected in 0..100. For example, 75 gives percG = 0.45 and percR = 0.15, so
        // the tint is (0.45, 0.3, 0.75). At 0 the room is fully red-shifted; at 100 it is fully
        // blue-shifted.
        hoveringOnRoom = num;
        // The counter runs from 0 to 40 and wraps. Breached tiles are bright for counts 21..40 and
        // dim for 0..20, so they blink once per 41 calls.
        repairFlashCount++;
        if (repairFlashCount > 40)
        {
            repairFlashCount = 0;
        }
        float percG = 0.6f * (percent * 0.01f);
        float percR = 0.6f * (1 - (percent * 0.01f));
        for (int i = 0; i < rooms[num].Count; i++)
        {
            // This builds a copy of the stored cell with zero offset. The grids are indexed [z, x,
            // y].
            cord c = new cord(rooms[num][i],0,0,0);
            Color col = new Color(0.3f + percR , 0.3f, 0.3f + percG, 1f);
            if (breachedTile[c.z, c.x, c.y])
            {
                if (repairFlashCount > 20)
                {
                    col = new Color(0.9f, 0.1f, 0.0f, 1f);
                }
                else
                {
                    col = new Color(0.6f, 0.1f, 0.0f, 1f);
                }

            }
            // The existing alpha is kept so that transparency set elsewhere, such as roof fading,
            // survives the highlight.
            col.a = tileRens[c.z, c.x, c.y].color.a;
            tileRens[c.z, c.x, c.y].color = col;
            col.a = roofRens[c.z, c.x, c.y].color.a;
            roofRens[c.z, c.x, c.y].color = col;
            
        }

        
    }
    void showCircuit(int num)
    {
        hoveringOnCircuit = num;
        for (int i = 0; i < circuits[num].Count; i++)
        {
            cord c = new cord(circuits[num][i], 0, 0, 0);
            Color col = new Color(0.9f, 0.6f, 0.4f, 1f);
            // A circuit cell can hold a conducting item, a conducting tile, or both. Each is
            // tinted only if it conducts, so non-wire items on a powered floor keep their colour.
            if(builderUI.conductableFurniture.Contains(itemID[c.z, c.x, c.y]) || builderUI.powerFurniture.Contains(itemID[c.z,c.x,c.y]))
            {
                col.a = itemRens[c.z, c.x, c.y].color.a;
                itemRens[c.z, c.x, c.y].color = col;
            }
            if(builderUI.conductableTile.Contains(cellID[c.z, c.x, c.y]) || builderUI.powerProducingTile.Contains(cellID[c.z, c.x, c.y]))
            {
                col.a = tileRens[c.z, c.x, c.y].color.a;
                tileRens[c.z, c.x, c.y].color = col;
                col.a = roofRens[c.z, c.x, c.y].color.a;
                roofRens[c.z, c.x, c.y].color = col;
            }
        }
    }
    void showHighCircuit(int num)
    {
        hoveringOnHighCircuit = num;
        for (int i = 0; i < highCircuits[num].Count; i++)
        {
            cord c = new cord(highCircuits[num][i], 0, 0, 0);
            Color col = new Color(0.2f, 0.4f, 0.9f, 1f);
            if (builderUI.highEnergyFurniture.Contains(itemID[c.z, c.x, c.y]))
            {
                col.a = itemRens[c.z, c.x, c.y].color.a;
                itemRens[c.z, c.x, c.y].color = col;
            }
        }
    }
    void showFuelLine(int num)
    {
        hoveringOnFuelLine = num;
        for (int i = 0; i < fuelLines[num].Count; i++)
        {
            cord c = new cord(fuelLines[num][i], 0, 0, 0);
            Color col = new Color(0.8f, 0.1f, 0.8f, 1f);
            if (builderUI.fuelfurniture.Contains(itemID[c.z, c.x, c.y]))
            {
                col.a = itemRens[c.z, c.x, c.y].color.a;
                itemRens[c.z, c.x, c.y].color = col;
            }
        }
    }
    void hideRoom(int num)
    {
        hoveringOnRoom = -1;
        // Clearing currentRoom together with the hover index leaves no room selected once the
        // highlight is removed.
        currentRoom = 0;
        for (int i = 0; i < rooms[num].Count; i++)
        {
            cord c = new cord(rooms[num][i],0,0,0);
            Color col = Color.white;
            col.a = tileRens[c.z, c.x, c.y].color.a;
            tileRens[c.z, c.x, c.y].color = col;
            col.a = roofRens[c.z, c.x, c.y].color.a;
            roofRens[c.z, c.x, c.y].color = col;
        }
    }
    void hideCircuit(int num)
    {
        hoveringOnCircuit = -1;
        currentCircuit = 0;
        for (int i = 0; i < circuits[num].Count; i++)
        {
            cord c = new cord(circuits[num][i], 0, 0, 0);
            // Color.white restores the untinted sprite. The tests must match showCircuit so
            // exactly the renderers that were tinted are reset.
            Color col = Color.white;
            if (builderUI.conductableFurniture.Contains(itemID[c.z, c.x, c.y]) || builderUI.powerFurniture.Contains(itemID[c.z, c.x, c.y]))
            {
                col.a = itemRens[c.z, c.x, c.y].color.a;
                itemRens[c.z, c.x, c.y].color = col;
            }
            if (builderUI.conductableTile.Contains(cellID[c.z, c.x, c.y]) || builderUI.powerProducingTile.Contains(cellID[c.z, c.x, c.y]))
            {
                col.a = tileRens[c.z, c.x, c.y].color.a;
                tileRens[c.z, c.x, c.y].color = col;
                col.a = roofRens[c.z, c.x, c.y].color.a;
                roofRens[c.z, c.x, c.y].color = col;
            }
        }
    }
    void hideHighCircuit(int num)
    {
        hoveringOnHighCircuit = -1;
        currentHighCircuit = 0;
        for (int i = 0; i < highCircuits[num].Count; i++)
        {
            cord c = new cord(highCircuits[num][i], 0, 0, 0);
            Color col = Color.white;
            if (builderUI.highEnergyFurniture.Contains(itemID[c.z, c.x, c.y]))
            {
                col.a = itemRens[c.z, c.x, c.y].color.a;
                itemRens[c.z, c.x, c.y].color = col;
            }
        }
    }
    void hideFuelLine(int num)
    {
        hoveringOnFuelLine = -1;
        currentFuelLine = 0;
        for (int i = 0; i < fuelLines[num].Count; i++)
        {
            cord c = new cord(fuelLines[num][i], 0, 0, 0);
            Color col = Color.white;
            if (builderUI.fuelfurniture.Contains(itemID[c.z, c.x, c.y]))
            {
                col.a = itemRens[c.z, c.x, c.y].color.a;
                itemRens[c.z, c.x, c.y].color = col;
            }
        }
    }
//room / circuit data assembly

    //room collator

    void collateRoom(cord start,int reuseRoomID = 0)
    {
        // Rooms only form on tiles that are both walkable and interior. Any other start cell
        // leaves every list untouched.
        if(builderUI.walkableTiles.Contains(cellID[start.z, start.x, start.y])&& builderUI.interiorTiles.Contains(cellID[start.z, start.x, start.y])) //do not collate a room on this tile if we cannot walk
        {
            // Index 0 is reserved because roomID 0 means "no room". The four room lists are
            // parallel and must grow together.
            if(rooms.Count == 0) //be sure to reserve index 0, this intended to be set maually later on
            {
                rooms.Add(new List<cord> { });
                roomOxygen.Add(0);
                roomIsRecreational.Add(false);
                roomIsBreached.Add(false);
            }
            int roomNum = rooms.Count;
            // With a reuse ID no new slot is added. The caller must pass an index that already
            // exists in rooms and its parallel lists, or the indexing below throws.
            if (reuseRoomID != 0) //manual setting of room number
            {
                roomNum = reuseRoomID;
            }
            else //create new space in array
            {
                rooms.Add(new List<cord> { });
                roomOxygen.Add(0);
                roomIsRecreational.Add(false);
                roomIsBreached.Add(false);
            }
            bool collateLoop = true;
            List<cord> cells = new List<cord> { };
            cells.Add(start);
            roomID[cells[0].z, cells[0].x, cells[0].y] = roomNum;//set this first cell to this room
            rooms[roomNum].Add(start); //add this first one to our list to keep track
            while (collateLoop)
            {
                bool newCellInLoop = false;

                // cells.Count is re-read on every pass, so cells appended inside this loop are
                // visited in the same pass. That is what carries the fill across the whole room.
                for (int i = 0; i < cells.Count; i++) //run through the cells we have flood filled and check their neighbors
                {
                    // A bulkhead cell can belong to a room, but the fill does not spread out from
                    // it. This keeps bulkheads as boundaries between rooms.
                    if (!builderUI.bulkheadFurniture.Contains(itemID[cells[i].z, cells[i].x, cells[i].y]))
                    {
                        // The first four offsets are the horizontal neighbours. The last two
                        // change z, which means a move between floors.
                        cord[] testingPos = new cord[] {
                            new cord(cells[i], -1, 0, 0),
                            new cord(cells[i], 0, 1, 0),
                            new cord(cells[i], 1, 0, 0),
                            new cord(cells[i], 0, -1, 0),
                            new cord(cells[i], 0, 0, 1),
                            new cord(cells[i], 0, 0, -1) };
                        for (int e = 0; e < testingPos.Length; e++) //test on every side, we still wish to set up rooms with floating empty space, air and even contradicting floors work, causing problems would be counterproductive.
                        {
                            if (cellInRange(testingPos[e]))
                            {
                                // A cell is accepted if it is unassigned, or if it holds a
                                // bulkhead even when it is already assigned. This lets a bulkhead
                                // be claimed by the rooms on both sides; roomID keeps whichever
                                // room claimed it last.
                                if (roomID[testingPos[e].z, testingPos[e].x, testingPos[e].y] == 0 || builderUI.bulkheadFurniture.Contains(itemID[testingPos[e].z, testingPos[e].x, testingPos[e].y])) //only nabe unassigned cells so that vacuums will solidify right
                                {
                                    if (builderUI.walkableTiles.Contains(cellID[testingPos[e].z, testingPos[e].x, testingPos[e].y])&& builderUI.interiorTiles.Contains(cellID[testingPos[e].z, testingPos[e].x, testingPos[e].y]))//new tile is valid, there is still a difference between not assigned and not validNeighbors, we use that to determine when we should stop iterating and points of failure
                                    {
                                        //check if already in the cells list
                                        bool newCell = true;
                                        // The duplicate check covers only the cells list.
                                        // Bulkheads are never added to cells, so this check never
                                        // filters them.
                                        for (int j = 0; j < cells.Count; j++)
                                        {
                                            if (cord.same(testingPos[e], cells[j]))
                                            {
                                                newCell = false;
                                                break;
                                            }
                                        }

                                        // Vertical neighbours (e >= 4) join only if pathfinding
                                        // says the crew can climb between the two cells. Floors
                                        // with no climbable link therefore stay separate rooms.
                                        if (e >= 4 && !pathfinding.checkCellClimable(testingPos[e], cells[i]))
                                        {//moving to or from a ledge, check this
                                            newCell = false;
                                        }
                                        if (newCell) //we have not added this one, this saves checking past things and landing in loops
                                        {
                                            // Bulkheads get the room number and go into the room's
                                            // list, but they are kept out of cells so the fill
                                            // never passes through them.
                                            if (!builderUI.bulkheadFurniture.Contains(itemID[testingPos[e].z, testingPos[e].x, testingPos[e].y]))
                                            {
                                                cells.Add(testingPos[e]);
                                            }
                                            roomID[testingPos[e].z, testingPos[e].x, testingPos[e].y] = roomNum;
                                            newCellInLoop = true;
                                            rooms[roomNum].Add(testingPos[e]);
                                        }

                                    }

                                }
                            }
                        }
                    }

                }
                if (!newCellInLoop) //if we did not add any new cells stop the loop
                {
                    collateLoop = false;
                }
                break;
            }
        }
    }

    void collateHighCircuit(cord start, int reuseCircuitID = 0)
    {
        // Only high-energy items start a high circuit. Any other start cell leaves the lists
        // unchanged.
        if (builderUI.highEnergyFurniture.Contains(itemID[start.z, start.x, start.y])) //must be a high energy furniture to do this
        {
            if (highCircuits.Count == 0) //index 0 is reserved
            {
                highCircuits.Add(new List<cord> { });
                highCircuitPower.Add(0);
                maxHighPower.Add(0);
            }
            // A new circuit takes the next index. With reuseCircuitID the caller must pass an
            // index that already exists in highCircuits, highCircuitPower and maxHighPower.
            int circNum = highCircuits.Count;
            if (reuseCircuitID != 0) //manual setting of circuit number
            {
                circNum = reuseCircuitID;
            }
            else //create new space in array
            {
                highCircuits.Add(new List<cord> { });
                highCircuitPower.Add(0);
                maxHighPower.Add(0);
            }
            bool collateLoop = true;
            List<cord> cells = new List<cord> { };
            cells.Add(start);
            highCircuitID[cells[0].z, cells[0].x, cells[0].y] = circNum;//set this first cell to this circuit
            highCircuits[circNum].Add(start); //add this first one to our list to keep track
            while (collateLoop)
            {
                bool newCellInLoop = false;

                for (int i = 0; i < cells.Count; i++) //run through the cells we have flood filled and check their neighbors
                {
                    // High circuits link only across the four horizontal neighbours, so they never
                    // span floors.
                    cord[] testingPos = new cord[] {
                        new cord(cells[i], -1, 0, 0),
                        new cord(cells[i], 0, 1, 0),
                        new cord(cells[i], 1, 0, 0),
                        new cord(cells[i], 0, -1, 0)};
                    for (int e = 0; e < testingPos.Length; e++) //test on every side
                    {
                        // A neighbour joins only if it is in range, has a non-zero cell, is not
                        // yet in any high circuit, and holds a high-energy item. The ID test alone
                        // already prevents revisiting a cell.
                        if (cellInRange(testingPos[e]) && cellID[testingPos[e].z, testingPos[e].x, testingPos[e].y] != 0 && highCircuitID[testingPos[e].z, testingPos[e].x, testingPos[e].y] == 0 && builderUI.highEnergyFurniture.Contains(itemID[testingPos[e].z, testingPos[e].x, testingPos[e].y]))
                        {
                            //check if already in the cells list
                            bool newCell = true;
                            for (int j = 0; j < cells.Count; j++)
                            {
                                if (cord.same(testingPos[e], cells[j]))
                                {
                                    newCell = false;
                                    break;
                                }
                            }
                            if (newCell) //we have not added this one, this saves checking past things and landing in loops
                            {
                                cells.Add(testingPos[e]);
                                highCircuitID[testingPos[e].z, testingPos[e].x, testingPos[e].y] = circNum;
                                newCellInLoop = true;
                                highCircuits[circNum].Add(testingPos[e]);
                            }
                        }

                    }

                }
                if (!newCellInLoop) //if we did not add any new cells stop the loop
                {
                    collateLoop = false;
                }
                break;
            }
            // Capacity is recalculated once, after the whole fill, so it reflects every member
            // cell.
            updateHighCircuitCapacity(circNum);
        }
        

    }


    void collateFuel(cord start, int reuseLineID = 0)
    {
        if (builderUI.fuelfurniture.Contains(itemID[start.z, start.x, start.y])) //must be a fuel line furniture to do this
        {
            if (fuelLines.Count == 0) //index 0 is reserved
            {
                fuelLines.Add(new List<cord> { });
                fuelAmount.Add(0);
                maxFuel.Add(0);
            }
            // A new line takes the next index. A reused number must already exist in fuelLines,
            // fuelAmount and maxFuel.
            int linNum = fuelLines.Count;
            if (reuseLineID != 0) //manual setting of fuel line number
            {
                linNum = reuseLineID;
            }
            else //create new space in array
            {
                fuelLines.Add(new List<cord> { });
                fuelAmount.Add(0);
                maxFuel.Add(0);
            }
            bool collateLoop = true;
            List<cord> cells = new List<cord> { };
            cells.Add(start);
            fuellineID[cells[0].z, cells[0].x, cells[0].y] = linNum;//set this first cell to this circuit
            fuelLines[linNum].Add(start); //add this first one to our list to keep track
            while (collateLoop)
            {
                bool newCellInLoop = false;

                for (int i = 0; i < cells.Count; i++) //run through the cells we have flood filled and check their neighbors
                {
                    // Fuel lines, like high circuits, connect only horizontally.
                    cord[] testingPos = new cord[] {
                        new cord(cells[i], -1, 0, 0),
                        new cord(cells[i], 0, 1, 0),
                        new cord(cells[i], 1, 0, 0),
                        new cord(cells[i], 0, -1, 0)};
                    for (int e = 0; e < testingPos.Length; e++) //test on every side
                    {
                        if (cellInRange(testingPos[e]) && cellID[testingPos[e].z, testingPos[e].x, testingPos[e].y] != 0 && fuellineID[testingPos[e].z, testingPos[e].x, testingPos[e].y] == 0 && builderUI.fuelfurniture.Contains(itemID[testingPos[e].z, testingPos[e].x, testingPos[e].y]))
                        {
                            //check if already in the cells list
                            bool newCell = true;
                            for (int j = 0; j < cells.Count; j++)
                            {
                                if (cord.same(testingPos[e], cells[j]))
                                {
                                    newCell = false;
                                    break;
                                }
                            }
                            if (newCell) //we have not added this one, this saves checking past things and landing in loops
                            {
                                cells.Add(testingPos[e]);
                                fuellineID[testingPos[e].z, testingPos[e].x, testingPos[e].y] = linNum;
                                newCellInLoop = true;
                                fuelLines[linNum].Add(testingPos[e]);
                            }
                        }

                    }

                }
                if (!newCellInLoop) //if we did not add any new cells stop the loop
                {
                    collateLoop = false;
                }
                break;
            }
            // Fuel capacity is updated after the fill, from the full member list.
            updateFuelCapacity(linNum);
        }
        
    }

    void collateCircuit(cord start,int reuseCircuitID = 0)
    {
        // A cell conducts through either its tile or its item, so the start check and the
        // neighbour check both test all four sets.
        if (builderUI.powerProducingTile.Contains(cellID[start.z, start.x, start.y]) || builderUI.conductableTile.Contains(cellID[start.z, start.x, start.y]) || builderUI.conductableFurniture.Contains(itemID[start.z, start.x, start.y]) || builderUI.powerFurniture.Contains(itemID[start.z, start.x, start.y])) //must be a conductable tile or a conducting item to do this, but terminal connections check a different function
        {
            if (circuits.Count == 0) //index 0 is reserved
            {
                circuits.Add(new List<cord> { });
                circuitPower.Add(0);
                maxPower.Add(0);
            }
            int circNum = circuits.Count;
            if (reuseCircuitID != 0) //manual setting of circuit number
            {
                circNum = reuseCircuitID;
            }
            else //create new space in array
            {
                circuits.Add(new List<cord> { });
                circuitPower.Add(0);
                maxPower.Add(0);
            }
            bool collateLoop = true;
            List<cord> cells = new List<cord> { };
            cells.Add(start);
            circuitID[cells[0].z, cells[0].x, cells[0].y] = circNum;//set this first cell to this circuit
            circuits[circNum].Add(start); //add this first one to our list to keep track
            while (collateLoop)
            {
                bool newCellInLoop = false;
                
                for (int i = 0; i < cells.Count; i++) //run through the cells we have flood filled and check their neighbors
                {
                    // Ordinary circuits also link vertically through the last two offsets, unlike
                    // high circuits and fuel lines.
                    cord[] testingPos = new cord[] {
                        new cord(cells[i], -1, 0, 0),
                        new cord(cells[i], 0, 1, 0),
                        new cord(cells[i], 1, 0, 0),
                        new cord(cells[i], 0, -1, 0),
                        new cord(cells[i], 0, 0, 1),
                        new cord(cells[i], 0, 0, -1)};
                    for (int e = 0; e < testingPos.Length; e++) //test on every side
                    {
                        if (cellInRange(testingPos[e])&&cellID[testingPos[e].z,testingPos[e].x,testingPos[e].y] != 0 &&circuitID[testingPos[e].z, testingPos[e].x, testingPos[e].y] ==0 && (builderUI.powerProducingTile.Contains(cellID[testingPos[e].z, testingPos[e].x, testingPos[e].y]) || builderUI.conductableTile.Contains(cellID[testingPos[e].z, testingPos[e].x, testingPos[e].y]) || builderUI.conductableFurniture.Contains(itemID[testingPos[e].z, testingPos[e].x, testingPos[e].y])|| builderUI.powerFurniture.Contains(itemID[testingPos[e].z, testingPos[e].x, testingPos[e].y])))
                        {
                            //check if already in the cells list
                            bool newCell = true;
                            for (int j = 0; j < cells.Count; j++)
                            {
                                if (cord.same(testingPos[e], cells[j]))
                                {
                                    newCell = false;
                                    break;
                                }
                            }
                            // A vertical link needs a climbable step unless the neighbour's cell
                            // ID is 3. Cells with that ID connect between floors regardless.
                            if (e >= 4 && !pathfinding.checkCellClimable(testingPos[e], cells[i]) && cellID[testingPos[e].z, testingPos[e].x, testingPos[e].y] != 3)
                            {//moving to or from a ledge, check this
                                newCell = false;
                            }
                            if (newCell) //we have not added this one, this saves checking past things and landing in loops
                            {
                                cells.Add(testingPos[e]);
                                circuitID[testingPos[e].z, testingPos[e].x, testingPos[e].y] = circNum;
                                newCellInLoop = true;
                                circuits[circNum].Add(testingPos[e]);
                            }
                        }

                    }

                }
                if (!newCellInLoop) //if we did not add any new cells stop the loop
                {
                    collateLoop = false;
                }
                break;
            }
            // The circuit's maximum power is recalculated only after every cell is collected.
            updateCircuitCapacity(circNum);
        }
    }
//rendering functions
    //addjob
    void addJob(cord pos, int cellChange, int cellType, int rot = -1)
    {
        // rot == -1 marks a player-made request. Only those requests use the current build
        // rotation and show the not-enough-resources message.
        bool playerSet = false;
        if(rot == -1)//if we are not setting to effect a certain job use our rotation
        {
            rot = rotation;
            playerSet = true;
        }
        bool jobHere = false;
        int jobIndex = 0;
        for (int i = 0; i < meeple.jobs.Count; i++)
        {
            // Jobs with role 5 or 6 are ignored here. So a cell that only has such a job still
            // counts as free, and a new job can be queued beside it.
            if((meeple.jobs[i].pos.z == pos.z && meeple.jobs[i].pos.x == pos.x && meeple.jobs[i].pos.y == pos.y)&& meeple.jobs[i].role != 5 && meeple.jobs[i].role != 6)//run through jobs list to determine if there is a job already at pos that is not deconstruct or strip
            {
                jobHere = true;
                jobIndex = i;
                break;
            }
        }
        // cellType 3 is a cancel request. Only jobs with a role below 3 can be cancelled this way.
        if(jobHere && cellType == 3 && meeple.jobs[jobIndex].role <3)//take away job on this space if this is a cancel request and the role is less than three
        {
            // Only role 2 jobs paid resources up front, so only they are refunded. Vacuum jobs
            // (role 1) were never charged.
            if (meeple.jobs[jobIndex].role == 2)//cancelling a helping job, return expenses
            {
                for (int i = 0; i < inventory.inv.Length; i++)
                {
                    // The refund must use the recipe table the job was charged from: tiles for
                    // newCellType 0, items for 1.
                    if(meeple.jobs[jobIndex].newCellType == 0)
                    {
                        inventory.editItem(i, builderUI.tileRecipes[meeple.jobs[jobIndex].newCell,i]);
                    }                    
                    else if (meeple.jobs[jobIndex].newCellType == 1)
                    {
                        inventory.editItem(i, builderUI.itemRecipes[meeple.jobs[jobIndex].newCell, i]);
                    }
                }
            }
            meeple.cancelTask(jobIndex);            
        }
        else if(!jobHere && cellType != 3 && buildable)//do not add a job that interferes with an existing job, the job must be buildable
        {
            bool enoughRes = true;
            for (int i = 0; i < inventory.inv.Length; i++)
            {
                if (cellType == 0)
                {
                    // Only recipe entries above 0 are checked, so a negative recipe entry can
                    // never block a build.
                    if(inventory.inv[i] < builderUI.tileRecipes[cellChange, i] && builderUI.tileRecipes[cellChange,i]>0)
                    {
                        enoughRes = false;
                        break;
                    }
                }
                else if (cellType == 1)
                {
                    if (inventory.inv[i] < builderUI.itemRecipes[cellChange, i] && builderUI.itemRecipes[cellChange, i] > 0)
                    {
                        enoughRes = false;
                        break;
                    }
                }

            }
            if (enoughRes)
            {
                
                // Default durations: 64 for tiles, 48 for items, and 86 for clearing to vacuum.
                // Cells with IDs 5 through 8 clear faster, taking 64 with role 1.
                int jobTime = 64;
                if(cellType == 1)
                {
                    jobTime = 48;
                }
                int jobRole = 2;
                // Clearing to vacuum (cellChange 0) is never charged, which is why its refund on
                // cancel is skipped above.
                if (cellChange == 0)//removing to vacuum takes longer
                {
                    jobTime = 86;
                    int cId = cellID[pos.z, pos.x, pos.y];
                    if(cId > 4 && cId < 9) //special job time here, due to glass being removable more easily than meat, it's somewhat easier to vacu now.
                    {
                        jobRole = 1;
                        jobTime = 64;
                    }                    
                }
                else//do not subtract resources for vacuums, player can only remove by hand
                {

                    // Resources are taken when the job is queued, not when it finishes. The cancel
                    // branch above returns them for role 2.
                    for (int i = 0; i < inventory.inv.Length; i++)
                    {
                        if (cellType == 0)
                        {
                            inventory.editItem(i, -1 * builderUI.tileRecipes[cellChange, i]);
                        }
                        else if (cellType == 1)
                        {
                            inventory.editItem(i, -1 * builderUI.itemRecipes[cellChange, i]);
                        }
                    }
                }
                meeple.jobs.Add(new job(pos, jobRole, jobTime, cellChange, cellType, rot));
                tutorial.self.addProgress(4);
            }
            else if (playerSet)
            {
                builderUI.self.showCursorInfo("NOT ENOUGH RESOURCES", Color.red);
            }
        }
        // The job marker is refreshed on every call, including cancels and rejected requests, so
        // the cell always shows the current job state.
        updateJobCell(pos.x, pos.y, pos.z, false);
    }

    void updateItem(int x, int y, int z)
    {
        // Arguments are (x, y, z) while the arrays are [z, x, y]. An emptied cell only deactivates
        // its object so it can be reused later.
        if (itemID[z, x, y] == 0)//set to deactivate, no actual item the player can interact with selected here
        {
            if (items[z, x, y] != null)
            {
                items[z, x, y].SetActive(false);
                cord c = new cord(x, y, z);
                // airlocks and tradeDock are parallel lists, so both must lose the same index or
                // later entries will mismatch.
                bool b = airlocks.Contains(c);
                if (b)
                {
                    int id = airlocks.IndexOf(c);
                    airlocks.RemoveAt(id);
                    tradeDock.RemoveAt(id);
                }
            }
        }
        else
        {
            Vector3 pos = getCellPosition(x, y, z);
            // These small z offsets order sprites on the same cell. Wall items in rotations 0 and
            // 3 and outdoor items while the roof is shown each get their own depth.
            pos.z -= 0.004f;
            if (!builderUI.nonwallFurniture.Contains(itemID[z, x, y]))
            {
                if (itemRotation[z,x,y] == 0 || itemRotation[z,x,y] == 3)
                {
                    pos.z -= 0.002f;
                }
            }
            if (builderUI.outdoorFurniture.Contains(itemID[z, x, y]) && showRoof)//send things to back when in outdoor mode, this is distinct from simply being an in door aspect, windows may be seen over or under a roof.
            {
                pos.z -= 0.05f;
            }

            //new substance is not placed, either make a new one or reactivate one
            if (items[z, x, y] == null)
            {

                items[z, x, y] = Instantiate(furniturePrefab, pos, Quaternion.identity);
                itemRens[z, x, y] = items[z, x, y].GetComponent<SpriteRenderer>();
                itemAnims[z, x, y] = items[z, x, y].GetComponent<Animator>();

            }
            else
            {
                items[z, x, y].SetActive(true);
            }
            items[z, x, y].transform.position = pos;
            setItemAnimator(x, y, z);
            // Item ID 2 is the only item that also changes its cell, so only it triggers a cell
            // refresh.
            if (itemID[z, x, y] == 2)//windows index as changing floors but this only applies to windows, all other items, even terminals and doors do not do this, hence a special index just for them
            {
                updateCell(x, y, z, false);
            }
            setItemTransparency(new cord(x, y, z));
            //circuit reset
            if (builderUI.powerFurniture.Contains(itemID[z, x, y])||builderUI.conductableFurniture.Contains(itemID[z,x,y]))//this is a conducting furniture (or power furniture, which also conducts)
            {
                addCellToCircuit(new cord(x,y,z));
                setWireSprite(x,y,z);
            }
            if (builderUI.highEnergyFurniture.Contains(itemID[z, x, y]))//this is a high energy furniture
            {
                addCellToHighCircuit(new cord(x, y, z));
                setLargeWireSprite(x, y, z);
            }
            if (builderUI.fuelfurniture.Contains(itemID[z, x, y]))
            {
                addCellToFuelLine(new cord(x, y, z));
                setFuelLineSprite(x, y, z);
            }
            // The creating flags stop a second coroutine from starting on a cell that already runs
            // one. Each coroutine clears its flag when its item is gone.
            if (builderUI.foodUnits.Contains(itemID[z, x, y])&&!creatingFood[z,x,y])//create food rations
            {
                creatingFood[z, x, y] = true;
                StartCoroutine(foodUnit(new cord(x, y, z)));
            }
            if (builderUI.oxygenUnits.Contains(itemID[z, x, y]) && !creatingOxygen[z, x, y])//create oxygen
            {
                creatingOxygen[z, x, y] = true;
                StartCoroutine(oxygenUnit(new cord(x, y, z)));
            }
            if (builderUI.airlockEntrancefurniture.Contains(itemID[z, x, y]))
            {
                cord c = new cord(x, y, z);
                bool b = airlocks.Contains(c);
                // The Contains check keeps airlocks free of duplicates, which keeps it aligned
                // with tradeDock.
                if (!b)
                {
                    airlocks.Add(c);
                    tradeDock.Add(false);
                }
            }
        }
        // The no-power icon is hidden whenever the item here no longer uses power, including when
        // the cell has just been emptied.
        if(!builderUI.powerUsingFurniture.Contains(itemID[z,x,y]) && powerIcons[z,x,y] != null && powerIcons[z,x,y].activeSelf)
        {
            powerIcons[z, x, y].SetActive(false);
        }
        // This runs on both branches, but it only starts when the cell holds a converter that is
        // not already converting.
        if (!creatingHighPower[z, x, y] && builderUI.energyConverter.Contains(itemID[z, x, y]))
        {
            creatingHighPower[z, x, y] = true;
            StartCoroutine(transformer(new cord(x, y, z)));
        }
    }
    //support functions for furniture
    int getAdjacentCircuit(cord pos)
    {
        // -1 means no neighbouring circuit. Neighbours are tried in the order +x, -x, +y, -y, and
        // the first non-zero ID wins. A cell on the map's edge gets -1 before a neighbour outside
        // the grid is read: no cell outside the build area is in a circuit.
        int circNum = -1;//circuit to the left
        if (pos.x < 1 || pos.x > 62 || pos.y < 1 || pos.y > 62) return circNum;
        if (circuitID[pos.z, pos.x + 1, pos.y] != 0)
        {
            circNum = circuitID[pos.z, pos.x + 1, pos.y];
        }//circuit to the right
        else if (circuitID[pos.z, pos.x - 1, pos.y] != 0)
        {
            circNum = circuitID[pos.z, pos.x - 1, pos.y];
        }//circuit above
        else if (circuitID[pos.z, pos.x, pos.y + 1] != 0)
        {
            circNum = circuitID[pos.z, pos.x, pos.y + 1];
        }//circuit below
        else if (circuitID[pos.z, pos.x, pos.y - 1] != 0)
        {
            circNum = circuitID[pos.z, pos.x, pos.y - 1];
        }
        return circNum;
    }
    //rendering functions for furniture
    IEnumerator foodUnit(cord pos)//make food
    {
        // Each tick adds 1 ration, up to 100. At 3.5 s per ration, filling from 0 takes 350 s.
        yield return new WaitForSeconds(3.5f);//check this piece every so often
        if(builderUI.foodUnits.Contains(itemID[pos.z, pos.x, pos.y]))
        {

            if (storedFood[pos.z, pos.x, pos.y] < 100)
            {
                storedFood[pos.z, pos.x, pos.y]++;
            }
            //continue process
            creatingFood[pos.z, pos.x, pos.y] = true;
            StartCoroutine(foodUnit(pos));
        }
        else
        {
            // Once the unit is removed, its stock is cleared and the flag is freed, so a new unit
            // on this cell starts from 0.
            creatingFood[pos.z, pos.x, pos.y] = false;
            storedFood[pos.z, pos.x, pos.y] = 0;
        }
    }
    IEnumerator oxygenUnit(cord pos)//make oxygen
    {
        yield return new WaitForSeconds(0.15f);//check this piece every so often
        if (builderUI.oxygenUnits.Contains(itemID[pos.z, pos.x, pos.y]))
        {
            int circNum = getAdjacentCircuit(pos);
            if (circNum != -1 && circuitPower[circNum] > 0)//circuit has some power, fill the first room that is missing oxygen
            {
                // Room 0 is the reserved slot and is skipped. Each tick fills only the first room
                // found that is below capacity and not breached.
                for (int i = 1; i < rooms.Count; i++)
                {
                    // Capacity is 10 per cell, so a 12-cell room holds 120. Each unit of oxygen
                    // costs 1 power, and power only drops while it is above 0.
                    if (roomOxygen[i] < rooms[i].Count * 10 && !roomIsBreached[i])
                    {
                        roomOxygen[i]++;
                        circuitPower[circNum]--;
                        break;
                    }
                }
            }
            //continue process
            creatingOxygen[pos.z, pos.x, pos.y] = true;
            StartCoroutine(oxygenUnit(pos));
        }
        else
        {
            creatingOxygen[pos.z, pos.x, pos.y] = false;
        }
    }
    //support room\ focused coroutines
    IEnumerator powerUnit(cord pos)//make power
    {
        // Each tick adds 2 power, every 0.7 s, capped at the circuit's maxPower.
        yield return new WaitForSeconds(0.7f);//check this piece every so often
        if (builderUI.powerProducingTile.Contains(cellID[pos.z, pos.x, pos.y]) || builderUI.powerFurniture.Contains(itemID[pos.z, pos.x, pos.y]))
        {
            int circNum = getAdjacentCircuit(pos);
            if (circNum != -1)
            {
                circuitPower[circNum] += 2;
                if (circuitPower[circNum] > maxPower[circNum])
                {
                    circuitPower[circNum] = maxPower[circNum];
                }
            }
            //continue process
            creatingPower[pos.z, pos.x, pos.y] = true;
            StartCoroutine(powerUnit(pos));
        }
        else
        {
            creatingPower[pos.z, pos.x, pos.y] = false;
        }
    }
    //support high circuits
    //high circuit coroutines
    IEnumerator transformer(cord pos)//convert low power into high power
    {
        yield return new WaitForSeconds(0.3f);//check this piece every so often
        // The loop counter advances only on ticks that succeed, because a failed tick decrements
        // it first. Five successful draws of 2 low power produce 1 high power. That is 10 low for
        // 1 high, and each cycle takes at least 0.3 + 5 × 0.2 = 1.3 s.
        for (int convertTick = 0; convertTick < 5; )
        {
            if (builderUI.energyConverter.Contains(itemID[pos.z, pos.x, pos.y]))
            {
                //check for power
                if (circuitPower[circuitID[pos.z, pos.x, pos.y]] > 1 && highCircuitPower[highCircuitID[pos.z, pos.x, pos.y]]<maxHighPower[highCircuitID[pos.z, pos.x, pos.y]])//low circuit has power and the high circuit is not full
                {
                    circuitPower[circuitID[pos.z, pos.x, pos.y]] -= 2;
                }
                else
                {
                    // When the low circuit is short or the high circuit is full, the no-power icon
                    // is refreshed and the tick is retried later.
                    powerCheck(pos, true);
                    convertTick--;
                }
            }
            yield return new WaitForSeconds(0.2f);//check this piece every so often
            convertTick++;
        }
        // The high power is added only if the converter still exists at the end of the cycle.
        if (builderUI.energyConverter.Contains(itemID[pos.z, pos.x, pos.y]))
        {
            //continue process
            highCircuitPower[highCircuitID[pos.z, pos.x, pos.y]]++;
            creatingHighPower[pos.z, pos.x, pos.y] = true;
            StartCoroutine(transformer(pos));
        }
        else
        {
            creatingHighPower[pos.z, pos.x, pos.y] = false;
        }
    }
    public void powerCheck(cord pos, bool highPower = false)
    {
        if (!highPower)//low power
        {
            // Low and high power share the powerIcons grid, so only one icon can exist per cell.
            if (circuitPower[circuitID[pos.z, pos.x, pos.y]] > 0)//we still have power, deactivate icon
            {
                if (powerIcons[pos.z, pos.x, pos.y] != null)
                {
                    powerIcons[pos.z, pos.x, pos.y].SetActive(false);
                }
            }
            else if(builderUI.powerUsingFurniture.Contains(itemID[pos.z, pos.x, pos.y]))
            {
                if (powerIcons[pos.z, pos.x, pos.y] != null)
                {
                    powerIcons[pos.z, pos.x, pos.y].SetActive(true);
                }
                else
                {
                    Vector3 cellPos = getCellPosition(pos.x, pos.y, pos.z);
                    // The icon is pushed further forward in z than items (-0.06) so it draws over
                    // them. An existing icon is reused rather than instantiated again.
                    cellPos.z -= 0.06f;
                    powerIcons[pos.z, pos.x, pos.y] = Instantiate(powericonPrefab, cellPos, Quaternion.identity);
                }
            }
        }        
        else //high power
        {
            if (highCircuitPower[highCircuitID[pos.z, pos.x, pos.y]] > 0)//we still have power, deactivate icon
            {
                if (powerIcons[pos.z, pos.x, pos.y] != null)
                {
                    powerIcons[pos.z, pos.x, pos.y].SetActive(false);
                }
            }
            else if (builderUI.highPowerUsingFurniture.Contains(itemID[pos.z, pos.x, pos.y]))
            {
                if (powerIcons[pos.z, pos.x, pos.y] != null)
                {
                    powerIcons[pos.z, pos.x, pos.y].SetActive(true);
                }
                else
                {
                    Vector3 cellPos = getCellPosition(pos.x, pos.y, pos.z);
                    cellPos.z -= 0.06f;
                    powerIcons[pos.z, pos.x, pos.y] = Instantiate(powericonPrefab, cellPos, Quaternion.identity);
                }
            } 
        }
    }
    IEnumerator circuitPowerCheck()//refresh power icons
    {
        // This refreshes every power-using cell every 2 s and then restarts itself. Slot 0 is
        // empty, so looping from 0 is harmless.
        yield return new WaitForSeconds(2f);
        for (int i = 0; i < circuits.Count; i ++)
        {
            for (int j = 0; j < circuits[i].Count; j++)
            {
                if(builderUI.powerUsingFurniture.Contains(itemID[circuits[i][j].z, circuits[i][j].x, circuits[i][j].y]))
                {
                    powerCheck(circuits[i][j]);
                }
            }
        }
        for (int i = 0; i < highCircuits.Count; i++)
        {
            for (int j = 0; j < highCircuits[i].Count; j++)
            {
                if (builderUI.highPowerUsingFurniture.Contains(itemID[highCircuits[i][j].z, highCircuits[i][j].x, highCircuits[i][j].y]))
                {
                    powerCheck(highCircuits[i][j], true);
                }
            }
        }
        StartCoroutine(circuitPowerCheck());
    }
    IEnumerator shieldGenerator(cord pos)//power the sheilds if no power and there is high power
    {
        yield return new WaitForSeconds(2f);
        // The loop ends once this position is removed from shieldGenerators. Nothing else stops
        // it.
        if (shieldGenerators.Contains(pos))
        {
            //check for power
            if (highCircuitPower[highCircuitID[pos.z, pos.x, pos.y]] > 0 && shieldPower < shieldPowerMax)//circuit has some power and the shields are not full
            {
                highCircuitPower[highCircuitID[pos.z, pos.x, pos.y]]--;
                shieldPower++;
                // Tutorial step 61 advances only when the shields actually draw power.
                if(tutorial.doingTutorial && tutorial.progress == 61)
                {
                    tutorial.self.addProgressDelayed(61);
                }
            }
            else
            {
                powerCheck(pos, true);
            }
            StartCoroutine(shieldGenerator(pos));
        }
    }
}
