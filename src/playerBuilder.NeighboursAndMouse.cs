/*
 * Turns the mouse position into a cell of an isometric grid stored as [layer, x, y] arrays, then
 * updates the highlighter, build previews, hover panels and overlays to match. Each call of
 * getClosestCellToMouse compares the new cell p with lastp and only redoes per-cell work when the
 * cell changes. The adjacency helpers feed tile-rule checks and furniture.canBuild, while
 * getCellPosition maps grid coordinates back to world space. When nothing is being placed, the
 * hover scan fills the asteroid list through showAsteroid, and mineAsteroid later turns that list
 * into jobs. changeCell applies finished jobs to the grid. toggleTradeDock acts on the p that the
 * hover code last set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class playerBuilder : MonoBehaviour {

    /// <summary>
    /// Returns ten flags for the cell's neighbours: 0..2 are x+1 at y-1, y, y+1; 3 and 4 are y-1
    /// and y+1; 5..7 are x-1 at y-1, y, y+1; 8 is the layer above and 9 the layer below. A flag
    /// stays true only when that neighbour lies inside the grid and its tile belongs to the
    /// accepted group. A centre outside the grid gives all false.
    /// </summary>
    bool[] GetAdjacentCells (int x, int y, int z, bool ofSameType = true) {
        bool[] n = new bool[10];
        // checks for edge of array:
        if (x >= 0 && x < cellID.GetLength(1) && y >= 0 && y < cellID.GetLength(2) && z >= 0 && z < cellID.GetLength(0)) {
            //start all as trues
            for (int a = 0; a < n.Length; a++) {
                n[a] = true;
            }

            List<int> types = new List<int>();
            // With ofSameType, any interior tile matches an interior centre and any exterior tile
            // matches an exterior one. Any other centre matches only its own id. Without it,
            // interior, exterior and the centre's own id all count.
            if (ofSameType) {
                if (builderUI.interiorTiles.Contains(cellID[z, x, y])) {
                    types = new List<int>(builderUI.interiorTiles);
                }
                else if (builderUI.exteriorTiles.Contains(cellID[z, x, y])) {
                    types = new List<int>(builderUI.exteriorTiles);
                }
                else {
                    types.Add(cellID[z, x, y]);
                }
            }
            else {
                types.AddRange(builderUI.exteriorTiles);
                types.AddRange(builderUI.interiorTiles);
                types.Add(cellID[z, x, y]);
            }

            // checks for tiles at the edge:
            if (x <= 0) {
                n[5] = false;
                n[6] = false;
                n[7] = false;
            }
            if (y <= 0) {
                n[0] = false;
                n[3] = false;
                n[5] = false;
            }
            if (x + 1 >= cellID.GetLength(1)) {
                n[0] = false;
                n[1] = false;
                n[2] = false;
            }
            if (y + 1 >= cellID.GetLength(1)) {
                n[2] = false;
                n[4] = false;
                n[7] = false;
            }
            if (z + 1 >= cellID.GetLength(0)) {
                n[8] = false;
            }
            if (z <= 0) {
                n[9] = false;
            }

            // checks if the tile of the same type as given tile position:
            if (n[0] && !types.Contains(cellID[z, x + 1, y - 1])) {
                n[0] = false;
            }
            if (n[1] && !types.Contains(cellID[z, x + 1, y])) {
                n[1] = false;
            }
            if (n[2] && !types.Contains(cellID[z, x + 1, y + 1])) {
                n[2] = false;
            }
            if (n[3] && !types.Contains(cellID[z, x, y - 1])) {
                n[3] = false;
            }
            if (n[4] && !types.Contains(cellID[z, x, y + 1])) {
                n[4] = false;
            }
            if (n[5] && !types.Contains(cellID[z, x - 1, y - 1])) {
                n[5] = false;
            }
            if (n[6] && !types.Contains(cellID[z, x - 1, y])) {
                n[6] = false;
            }
            if (n[7] && !types.Contains(cellID[z, x - 1, y + 1])) {
                n[7] = false;
            }
            if (n[8] && !types.Contains(cellID[z + 1, x, y])) {
                n[8] = false;
            }
            if (n[9] && !types.Contains(cellID[z - 1, x, y])) {
                n[9] = false;
            }

            //doors:
            if (itemID[z, x, y] == 2) {
                // For item 2, the rotation forces one side flag true, even at the grid edge or
                // when the tile type differs. It also clears the two diagonals that flank that
                // side. Rotation 0 opens x-1 (n[6]), 1 opens y+1 (n[4]), 2 opens x+1 (n[1]) and 3
                // opens y-1 (n[3]).
                if (itemRotation[z, x, y] == 0) {
                    n[5] = false;
                    n[6] = true;
                    n[7] = false;
                }
                else if (itemRotation[z, x, y] == 1) {
                    n[2] = false;
                    n[4] = true;
                    n[7] = false;
                }
                else if (itemRotation[z, x, y] == 2) {
                    n[0] = false;
                    n[1] = true;
                    n[2] = false;
                }
                else if (itemRotation[z, x, y] == 3) {
                    n[0] = false;
                    n[3] = true;
                    n[5] = false;
                }
            }
        }
        return n;
    }
    /// <summary>
    /// Same layout and edge handling as the overload above, but the caller supplies the accepted
    /// tile ids directly and no item-2 override is applied.
    /// </summary>
    bool[] GetAdjacentCells (int x, int y, int z, List<int> checkForTheseTiles) {
        bool[] n = new bool[10];
        // checks for edge of array:
        if (x >= 0 && x < cellID.GetLength(1) && y >= 0 && y < cellID.GetLength(2) && z >= 0 && z < cellID.GetLength(0)) {
            //start all as trues
            for (int a = 0; a < n.Length; a++) {
                n[a] = true;
            }
            // checks for tiles at the edge:
            if (x <= 0) {
                n[5] = false;
                n[6] = false;
                n[7] = false;
            }
            if (y <= 0) {
                n[0] = false;
                n[3] = false;
                n[5] = false;
            }
            if (x + 1 >= cellID.GetLength(1)) {
                n[0] = false;
                n[1] = false;
                n[2] = false;
            }
            if (y + 1 >= cellID.GetLength(2)) {
                n[2] = false;
                n[4] = false;
                n[7] = false;
            }
            if (z + 1 >= cellID.GetLength(0)) {
                n[8] = false;
            }
            if (z <= 0) {
                n[9] = false;
            }

            // checks if the tile of the same type as given tile position:
            if (n[0] && !checkForTheseTiles.Contains(cellID[z, x + 1, y - 1])) {
                n[0] = false;
            }
            if (n[1] && !checkForTheseTiles.Contains(cellID[z, x + 1, y])) {
                n[1] = false;
            }
            if (n[2] && !checkForTheseTiles.Contains(cellID[z, x + 1, y + 1])) {
                n[2] = false;
            }
            if (n[3] && !checkForTheseTiles.Contains(cellID[z, x, y - 1])) {
                n[3] = false;
            }
            if (n[4] && !checkForTheseTiles.Contains(cellID[z, x, y + 1])) {
                n[4] = false;
            }
            if (n[5] && !checkForTheseTiles.Contains(cellID[z, x - 1, y - 1])) {
                n[5] = false;
            }
            if (n[6] && !checkForTheseTiles.Contains(cellID[z, x - 1, y])) {
                n[6] = false;
            }
            if (n[7] && !checkForTheseTiles.Contains(cellID[z, x - 1, y + 1])) {
                n[7] = false;
            }
            if (n[8] && !checkForTheseTiles.Contains(cellID[z + 1, x, y])) {
                n[8] = false;
            }
            if (n[9] && !checkForTheseTiles.Contains(cellID[z - 1, x, y])) {
                n[9] = false;
            }
        }
        return n;
    }
    /// <summary>
    /// Returns the neighbours' cell ids in the same ten-slot layout as GetAdjacentCells. Slots off
    /// the grid, and every slot for a centre off the grid, stay 0, so they look the same as a
    /// neighbour whose id is 0.
    /// </summary>
    public int[] GetAdjacentCellIDs (int x, int y, int z) {
        int[] n = new int[10];
        if (x >= 0 && x < cellID.GetLength(1) && y >= 0 && y < cellID.GetLength(2) && z >= 0 && z < cellID.GetLength(0)) {
            if (x > 0) {
                n[6] = cellID[z, x - 1, y];
                if (y + 1 < cellID.GetLength(1)) {
                    n[7] = cellID[z, x - 1, y + 1];
                }
            }
            if (y > 0) {
                n[3] = cellID[z, x, y - 1];
                if (x + 1 < cellID.GetLength(1)) {
                    n[0] = cellID[z, x + 1, y - 1];
                }
                if (x > 0) {
                    n[5] = cellID[z, x - 1, y - 1];
                }
            }
            if (x + 1 < cellID.GetLength(1)) {
                n[1] = cellID[z, x + 1, y];
                if (y + 1 < cellID.GetLength(1)) {
                    n[2] = cellID[z, x + 1, y + 1];
                }
            }
            if (y + 1 < cellID.GetLength(1)) {
                n[4] = cellID[z, x, y + 1];
            }
            if (z + 1 < cellID.GetLength(0)) {
                n[8] = cellID[z + 1, x, y];
            }
            if (z > 0) {
                n[9] = cellID[z - 1, x, y];
            }
        }
        return n;
    }
    /// <summary>
    /// Mirror of GetAdjacentCellIDs over itemID. The placement check passes both arrays to
    /// furniture.canBuild.
    /// </summary>
    public int[] GetAdjacentItemIDs (int x, int y, int z) {
        int[] n = new int[10];
        if (x >= 0 && x < itemID.GetLength(1) && y >= 0 && y < itemID.GetLength(2) && z >= 0 && z < itemID.GetLength(0)) {
            if (x > 0) {
                n[6] = itemID[z, x - 1, y];
                if (y + 1 < itemID.GetLength(1)) {
                    n[7] = itemID[z, x - 1, y + 1];
                }
            }
            if (y > 0) {
                n[3] = itemID[z, x, y - 1];
                if (x + 1 < itemID.GetLength(1)) {
                    n[0] = itemID[z, x + 1, y - 1];
                }
                if (x > 0) {
                    n[5] = itemID[z, x - 1, y - 1];
                }
            }
            if (x + 1 < itemID.GetLength(1)) {
                n[1] = itemID[z, x + 1, y];
                if (y + 1 < itemID.GetLength(1)) {
                    n[2] = itemID[z, x + 1, y + 1];
                }
            }
            if (y + 1 < itemID.GetLength(1)) {
                n[4] = itemID[z, x, y + 1];
            }
            if (z + 1 < itemID.GetLength(0)) {
                n[8] = itemID[z + 1, x, y];
            }
            if (z > 0) {
                n[9] = itemID[z - 1, x, y];
            }
        }
        return n;
    }

    /// <summary>
    /// True when pos is a valid index on all three axes of cellID.
    /// </summary>
    public static bool cellInRange (cord pos) {
        bool a = true;
        if (pos.z >= cellID.GetLength(0) || pos.z < 0 || pos.x >= cellID.GetLength(1) || pos.x < 0 || pos.y >= cellID.GetLength(2) || pos.y < 0) {
            a = false;
        }
        return a;
    }
    /// <summary>
    /// Narrower than cellInRange: x and y must lie in 16..47, while z may be any layer. This is the
    /// same square outside which the highlighter turns red.
    /// </summary>
    public static bool cellInMainRange (cord pos) {
        bool a = true;
        if (pos.z >= cellID.GetLength(0) || pos.z < 0 || pos.x >= 48 || pos.x < 16 || pos.y >= 48 || pos.y < 16) {
            a = false;
        }
        return a;
    }

    public void changePlacingNumber (int number) {
        placingNumber = number;
    }
    /// <summary>
    /// setLayer(p.z) runs once whenever the old or the new type is 2, whether entering or leaving
    /// salvage. Example: 2 to 0 takes the first branch, and then type 0 skips the second call.
    /// </summary>
    public void changePlacingType (int type) {
        if (placingType == 2 && type != 2) {
            placingType = type;
            setLayer(p.z);
        }
        placingType = type;
        if (type == 2) {
            setLayer(p.z);
        }
    }

    /// <summary>
    /// Run on each mouse update. It sets p.x and p.y on the current layer p.z, then updates
    /// highlights, the highlighter sprite and colour, the coordinate text, the hover panels and the
    /// buildable flag. Work that depends on the cell changing is guarded by same.
    /// </summary>
    void getClosestCellToMouse () {

        // the mouse position, converted to units that are useful for this math:
        Vector2 position = Input.mousePosition;
        // World coordinates are needed because getCellPosition works in world space. The layer's
        // vertical offset is removed next, so x and y can be compared with whole steps of xdiff
        // and ydiff.
        position = Camera.main.ScreenToWorldPoint(position);

        float a = position.x;
        float b = position.y - (firstCellOrigin.position.y + p.z * zdiff);

        // these are approximations:
        int x = Mathf.RoundToInt(a / xdiff);
        int y = Mathf.RoundToInt(b / ydiff);

        // getCellPosition puts a cell at screen x = xdiff*(p.y-p.x) and y = ydiff*(p.x+p.y),
        // so after rounding x is p.y-p.x and y is p.x+p.y. When both have the same parity they
        // meet at an exact cell centre. Example: x=1, y=3 gives xgroup=1, p.x=1, p.y=2, and 2-1=1,
        // 1+2=3.
        if (x % 2 != 0 && y % 2 != 0) {
            int xgroup = (x + 1) / 2;
            p.x = (y + 1) / 2 - xgroup;
            p.y = (y - 1) / 2 + xgroup;
        }
        else if ((x + y) % 2 == 0) {
            int ygroup = x / 2;
            p.x = y / 2 - ygroup;
            p.y = y / 2 + ygroup;
        }
        else if ((x + y) % 2 != 0) {
            // With mixed parity, the rounded point lies on a corner shared by four cells, so n1 is
            // a base cell and the closest of four candidates is chosen. Example: x=1, y=2 gives
            // n1=(0,2), and the candidates (0,2), (1,2), (1,1), (0,1) map to lattice points (2,2),
            // (1,3), (0,2), (1,1) around (1,2).
            int n1x = 0;
            int n1y = 0;
            if (y % 2 == 0) {
                n1x = y / 2 - (x + 1) / 2;
                n1y = y / 2 + (x + 1) / 2;
            }
            else if (x % 2 == 0) {
                // Example for x even: x=2, y=1 gives xgroup=2 and n1=(-1,2). The candidates map to
                // lattice points (3,1), (2,2), (1,1), (2,0) around (2,1), so a candidate may lie
                // off the grid until the range check below.
                int xgroup = (x + 2) / 2;
                n1x = (y + 1) / 2 - xgroup;
                n1y = (y - 1) / 2 + xgroup;
            }

            // locations of the cells possibly closest to the mouse.

            Vector3 n1 = getCellPosition(n1x, n1y, p.z);
            Vector3 n2 = getCellPosition(n1x + 1, n1y, p.z);
            Vector3 n3 = getCellPosition(n1x + 1, n1y - 1, p.z);
            Vector3 n4 = getCellPosition(n1x, n1y - 1, p.z);

            Vector3[] possibilities = new Vector3[] { n1, n2, n3, n4 };

            int index = 0;
            // The distance is taken in 2D, so the candidates' depth values play no part. On a tie
            // the strict < keeps the earlier candidate.
            float closest = Vector2.Distance(position, possibilities[0]);
            for (int i = 1; i < 4; i++) {
                float dis = Vector2.Distance(position, possibilities[i]);
                if (dis < closest) {
                    index = i;
                    closest = dis;
                }
            }

            switch (index) {
                case 0:
                    p.x = n1x;
                    p.y = n1y;
                    break;
                case 1:
                    p.x = n1x + 1;
                    p.y = n1y;
                    break;
                case 2:
                    p.x = n1x + 1;
                    p.y = n1y - 1;
                    break;
                case 3:
                    p.x = n1x;
                    p.y = n1y - 1;
                    break;
            }
        }
        bool inRange = false;
		// Moving to a new cell first restores the neighbours that were tinted green for tile
		// placing, so at most one set of them is tinted at a time.
		bool same = cord.same(p, lastp);
		if (!same) {
			// unhightlight 3D tiles:
			for (int i = 0; i < adjacents.Count; i++) {
				if (cellInRange(adjacents[i])) {
					setCellTransparency(adjacents[i]);
				}
			}
			adjacents.Clear();
		}

        // Only cells with x and y in 0..63 go on to the highlighting and build checks. Off-grid
        // results skip them and leave lastp unchanged.
        if (p.x >= 0 && p.x < 64 && p.y >= 0 && p.y < 64) {
            inRange = true;
        }

        if (inRange) {
			if (!same) {
				// unhightlight 3D tiles:
				if (cellID[lastp.z, lastp.x, lastp.y] != 0 && tileRens[lastp.z, lastp.x, lastp.y] != null) {
					// The cell left behind gets its transparency back before the new cell is
					// tinted orange.
					setTileTransparency(lastp.x, lastp.y, lastp.z);
				}

				// highlight 3D tiles:
				if (cellID[p.z, p.x, p.y] != 0 && tileRens[p.z, p.x, p.y] != null) {
					// Only the RGB is replaced. The tile's current alpha is copied in, so layer
					// transparency survives the highlight.
					Color c = new Color(0.8f, 0.5f, 0, 1);
					c.a = tileRens[p.z, p.x, p.y].color.a;
					tileRens[p.z, p.x, p.y].color = c;
				}
			}

            // position the highlight 3D tile:
            Vector3 newp = getCellPosition(p.x, p.y, p.z);
            Vector3 newpos = new Vector3();
            newpos.x = newp.x;
            newpos.y = newp.y;
            // Each step of x+y adds 0.01 to z, so subtracting 0.051 keeps the highlighter in front
            // of its own cell and of cells up to five steps nearer.
            newpos.z = newp.z - 0.051f;
            highlighter.transform.position = newpos;

            // color the highlighter red if outside of the boundaries:
            if (p.x < 16 || p.x > 47 || p.y < 16 || p.y > 47) {
                // White here is only a starting colour. The item and tile branch below reads it,
                // so a valid build outside 16..47 still shows red.
                highlighterRen.color = Color.red;
            }
            else {
                highlighterRen.color = Color.white;
            }

            txt.text = "X: " + p.x + System.Environment.NewLine + "Y: " + p.y + System.Environment.NewLine + "Z: " + p.z;
            bool buildOk = true;
            // placingNumber 0 means nothing is being placed. The highlighter goes fully opaque,
            // and the hover panels and overlays for the cell are managed instead.
            if (placingNumber == 0) {
                Color col = highlighterRen.color;
                col.a = 1f;
                highlighterRen.color = col;
                highlighterRen.sprite = normalSelector;

                // checking food:
                if (itemID[p.z, p.x, p.y] == 16 || itemID[p.z, p.x, p.y] == 17 || itemID[p.z, p.x, p.y] == 25) {
                    // For item 17, the stored food is read from the neighbour its rotation points
                    // to. Rotation 0 uses x+1, 1 uses y-1, 2 uses x-1 and 3 uses y+1. Items 16 and
                    // 25 read their own cell.
                    int dx = 0;
                    int dy = 0;
                    if (itemID[p.z, p.x, p.y] == 17) {
                        int r = itemRotation[p.z, p.x, p.y];
                        if (r == 0) {
                            dx++;
                        }
                        else if (r == 1) {
                            dy--;
                        }
                        else if (r == 2) {
                            dx--;
                        }
                        else if (r == 3) {
                            dy++;
                        }
                    }
                    builderUI.self.foodInfo.transform.parent.transform.position = Input.mousePosition;
                    // Item 25 is shown against 500 and the other two against 100. Only the text
                    // differs; the storedFood value is read the same way.
                    if (itemID[p.z, p.x, p.y] == 25) {
                        builderUI.self.foodInfo.text = storedFood[p.z, p.x + dx, p.y + dy] + " / 500";
                    }
                    else {
                        builderUI.self.foodInfo.text = storedFood[p.z, p.x + dx, p.y + dy] + " / 100";
                    }
                    builderUI.self.foodInfo.transform.parent.gameObject.SetActive(true);
                }
                else {
                    builderUI.self.foodInfo.transform.parent.gameObject.SetActive(false);
                }

                // displaying where the mouse is on a circuit
                if (circuitID[p.z, p.x, p.y] != 0 && currentCircuit != circuitID[p.z, p.x, p.y] && !tradeShip.trading) {
                    // The previous circuit is hidden before the new one is shown, so only one is
                    // visible at a time. Overlays are not opened while tradeShip.trading is set,
                    // but the zero-id branch can still close one.
                    if (currentCircuit != 0) {
                        hideCircuit(currentCircuit);
                        currentCircuit = 0;
                    }
                    showCircuit(circuitID[p.z, p.x, p.y]);
                    currentCircuit = circuitID[p.z, p.x, p.y];
                }
                // mouse is not on circuit: hide previous circuit:
                else if (currentCircuit != 0 && circuitID[p.z, p.x, p.y] == 0) {
                    hideCircuit(currentCircuit);
                    currentCircuit = 0;
                }

                // displaying where the mouse is on a high circuit
                if (highCircuitID[p.z, p.x, p.y] != 0 && currentHighCircuit != highCircuitID[p.z, p.x, p.y] && !tradeShip.trading) {
                    if (currentHighCircuit != 0) {
                        hideHighCircuit(currentHighCircuit);
                        currentHighCircuit = 0;
                    }
                    showHighCircuit(highCircuitID[p.z, p.x, p.y]);
                    currentHighCircuit = highCircuitID[p.z, p.x, p.y];
                }
                // mouse is not on circuit: hide previous circuit:
                else if (currentHighCircuit != 0 && highCircuitID[p.z, p.x, p.y] == 0) {
                    hideHighCircuit(currentHighCircuit);
                    currentHighCircuit = 0;
                }

                // displaying where the mouse is on a fuel line
                if (fuellineID[p.z, p.x, p.y] != 0 && currentFuelLine != fuellineID[p.z, p.x, p.y] && !tradeShip.trading) {
                    if (currentFuelLine != 0) {
                        hideFuelLine(currentFuelLine);
                        currentFuelLine = 0;
                    }
                    showFuelLine(fuellineID[p.z, p.x, p.y]);
                    currentFuelLine = fuellineID[p.z, p.x, p.y];
                }
                // mouse is not on circuit: hide previous circuit:
                else if (currentFuelLine != 0 && fuellineID[p.z, p.x, p.y] == 0) {
                    hideFuelLine(currentFuelLine);
                    currentFuelLine = 0;
                }

                // displaying where the mouse is on a room
                if (roomID[p.z, p.x, p.y] != 0 && currentRoom != roomID[p.z, p.x, p.y] && !tradeShip.trading) {
                    if (currentRoom != 0) {
                        hideRoom(currentRoom);
                        currentRoom = 0;
                    }
                    // Unlike the circuit and fuel-line blocks, this block only records the room as
                    // currentRoom and hoveringOnRoom. hideRoom is called only for the room being
                    // left.
                    currentRoom = roomID[p.z, p.x, p.y];
                    hoveringOnRoom = currentRoom;
                }
                // mouse is not on room: hide previous room:
                else if (currentRoom != 0 && roomID[p.z, p.x, p.y] == 0) {
                    hideRoom(currentRoom);
                    currentRoom = 0;
                }

                // airlocks:
                if (builderUI.airlockEntrancefurniture.Contains(itemID[p.z, p.x, p.y]) && !tradeShip.trading) {
                    builderUI.self.dockInfo.transform.parent.transform.position = Input.mousePosition;
                    builderUI.self.dockInfo.transform.parent.gameObject.SetActive(true);
                    // tradeDock is indexed by the position's index in airlocks, so the two lists
                    // must stay aligned entry for entry. The panel turns green when docking is
                    // enabled for that airlock.
                    if (tradeDock[airlocks.IndexOf(new cord(p.x, p.y, p.z))]) {
                        builderUI.self.dockInfo.color = Color.green;
                    }
                    else {
                        builderUI.self.dockInfo.color = Color.red;
                    }
                }
                else if (builderUI.self.dockInfo.transform.parent.gameObject.activeSelf) {
                    builderUI.self.dockInfo.transform.parent.gameObject.SetActive(false);
                }
            }
            else if (placingType < 2) { // item or cell

                // color is green if ok to build, red if not:
                Color c = highlighterRen.color;

                // c was read above, before the sprite change. It carries the white or red set by
                // the boundary check.
                highlighterRen.sprite = normalSelector;

                // setTileSprite with true shows the placement preview on the hovered cell.
                if (inRange) {
                    setTileSprite(p.x, p.y, p.z, true);
                }


                if (placingType == 1) {
                    if (placingNumber != 21) { // conduits
                        rotateInfo.transform.position = Input.mousePosition;
                        rotateInfo.SetActive(true);
                    }
                    // if item, increase buildOk if the same item is not already in that position:
                    if (inRange) {
                        // The checks run in order and the first failure wins. An occupied cell
                        // blocks any item. Item 21 needs a conduit-holding tile, and every other
                        // item needs an item-holding tile. Only when all of these pass does
                        // furniture.canBuild judge the item against its neighbours and the current
                        // rotation.
                        if (itemID[p.z, p.x, p.y] != 0) { // there is already an item there
                            buildOk = false;
                        }
                        else if (!(builderUI.itemHoldableTiles.Contains(cellID[p.z, p.x, p.y])) && placingNumber != 21) { // placing non conduit
                            buildOk = false;
                        }
                        else if (!builderUI.conduitHoldableTiles.Contains(cellID[p.z, p.x, p.y]) && placingNumber == 21) { // placing conduit
                            buildOk = false;
                        }
                        else if (itemID[p.z, p.x, p.y] == placingNumber) {
                            buildOk = false;
                        }
                        else {
                            int[] adjacentCells = GetAdjacentCellIDs(p.x, p.y, p.z);
                            int[] adjacentItems = GetAdjacentItemIDs(p.x, p.y, p.z);
                            buildOk = furniture.canBuild(adjacentItems, adjacentCells, placingNumber, rotation);
                        }
                    }
                    else {
                        buildOk = false;
                    }
                }
                else if (placingType == 0) { // tiles
                    if (inRange) {
                        // A tile is refused when it is the same as the one already there, or when
                        // the cell holds any item. The exterior check also names the
                        // outdoor-allowed items, but the itemID > 0 check after it still refuses
                        // any cell that holds an item.
                        if (cellID[p.z, p.x, p.y] == placingNumber) {
                            buildOk = false;
                        }
                        else if (builderUI.exteriorTiles.Contains(cellID[p.z, p.x, p.y]) && !builderUI.outdoorBuildAllowedFurniture.Contains(itemID[p.z, p.x, p.y])) {
                            buildOk = false;
                        }
                        else if (itemID[p.z, p.x, p.y] > 0) {
                            buildOk = false;
                        }
                    }
                    else {
                        buildOk = false;
                    }
					// The neighbours are tinted only once per new cell. They are listed in
					// adjacents so the next cell change can restore them with setCellTransparency.
					if (buildOk && !same) {
						// highlight tiles that can be built on:
						adjacents = new List<cord>();
						adjacents.Add(new cord(p, 1, 0, 0));
						adjacents.Add(new cord(p, -1, 0, 0));
						adjacents.Add(new cord(p, 0, 1, 0));
						adjacents.Add(new cord(p, 0, -1, 0));
						// Placing number 2 or 3 also tints the cells directly above and below.
						if (placingNumber == 2 || placingNumber == 3) { // (platforms) add verticals
							adjacents.Add(new cord(p, 0, 0, 1));
							adjacents.Add(new cord(p, 0, 0, -1));
						}
						for (int i = 0; i < adjacents.Count; i++) {
							// Neighbours off the grid are skipped.
							if (cellInRange(adjacents[i]) && tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null) {
								tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(0.2f, 0.8f, 0.2f, 1);
							}
						}
					}
                }
                if (!buildOk) {
                    c = Color.red;
                }
                // The preview is always half transparent. A failed check turns it red, and
                // otherwise it keeps the colour read above.
                c.a = 0.5f;
                highlighterRen.color = c;
            }
            else if (placingType == 2) { // salvage
                // Salvage and cancel swap only the sprite and colour, so buildOk stays true for
                // them and for the no-placing case.
                highlighterRen.sprite = salvageSelector;
                highlighterRen.color = Color.yellow;
            }
            else if (placingType == 3) { // cancel
                highlighterRen.sprite = cancelSelector;
                highlighterRen.color = Color.red;
            }

            if (rotateInfo.activeSelf) {
                // The rotation hint is kept only while an item other than 21 is being placed.
                if (placingNumber == 0 || placingType != 1 || placingNumber == 21) { // rooms or not placing, conduits
                    rotateInfo.SetActive(false);
                }
            }

            // Once anything is being placed, the hovered room and network overlays are hidden. The
            // current ids are not reset here.
            if (hoveringOnRoom != -1) {
                if (placingNumber != 0 || placingType != 0) {
                    hideRoom(currentRoom);
                }
            }
            if (hoveringOnCircuit != -1) {
                if (placingNumber != 0 || placingType != 0) {
                    hideCircuit(currentCircuit);
                }
            }
            if (hoveringOnHighCircuit != -1) {
                if (placingNumber != 0 || placingType != 0) {
                    hideHighCircuit(currentHighCircuit);
                }
            }
            if (hoveringOnFuelLine != -1) {
                if (placingNumber != 0 || placingType != 0) {
                    hideFuelLine(currentFuelLine);
                }
            }

            // The highlighter is hidden while the pointer is over UI, but the cell and buildable
            // flag are still updated.
            if (builderUI.onUI) {
                highlighterRen.enabled = false;
            }
            else {
                highlighterRen.enabled = true;
            }

            // buildable is written only while the cell is in range, so an off-grid mouse leaves
            // the previous value.
            buildable = buildOk;
        }

        // This looks for a mineable cell under the mouse through all layers. The list holds p,
        // then two diagonal cells for each lower layer from p.z-1 down, then two for each upper
        // layer upward. The first cell with id 5..8 in that order wins.
        if (!same && placingNumber == 0) {
            int count = 1;
            int n = 1;
            List<cord> poss = new List<cord>();
            poss.Add(p);
            // The diagonal offset grows by one per layer, plus one extra when count reaches a
            // multiple of 3. Below p the offset pairs run (1,2), (2,3), (4,5), (5,6), (6,7), (8,9)
            // for successive layers.
            for (int i = p.z - 1; i > -1; i--) {
                poss.Add(new cord(p.x + n, p.y + n, i));
                poss.Add(new cord(p.x + n + 1, p.y + n + 1, i));
                count++;
                n++;
                if (count % 3 == 0) {
                    n++;
                }
            }
            n = 1;
            count = 1;
            // Upper layers use the same offset sequence with negated signs, starting from p.z+1.
            for (int i = p.z + 1; i < cellID.GetLength(0); i++) {
                poss.Add(new cord(p.x - n, p.y - n, i));
                poss.Add(new cord(p.x - n - 1, p.y - n - 1, i));
                count++;
                n++;
                if (count % 3 == 0) {
                    n++;
                }
            }

            bool hitAsteroid = false;
            // Over UI the asteroid highlight is always cleared. Off UI it is cleared only when one
            // was showing and none was found this time.
            if (!builderUI.onUI) {
                for (int i = 0; i < poss.Count; i++) {
                    if (cellInRange(poss[i])) {
                        int name = cellID[poss[i].z, poss[i].x, poss[i].y];
                        if (name > 4 && name < 9) { // within the mineable range
                            showingAsteroid = true;
                            asteroidType = name;
                            hitAsteroid = true;
                            showAsteroid(poss[i]);
                            break;
                        }
                    }
                }
                if (showingAsteroid && !hitAsteroid) {
                    showingAsteroid = false;
                    hideAsteroid();
                }
            }
            else {
                showingAsteroid = false;
                hideAsteroid();
            }
        }

        if (!same && inRange) {
            // lastp is stored as a new offset-zero cord built from p, not as p itself, and only
            // for in-range cells.
            lastp = new cord(p, 0, 0, 0);
        }
    }

    //Auto asteroids:
    void showAsteroid (cord pos) {
        //only work if the asteroid we are hovering on is a different asteroid than the last one:
        if (!asteroid.Contains(pos)) {
            // A new asteroid needs a fresh fill: the old highlight and mine menu are cleared, then
            // the connected cells are collected. Hovering a cell already in the list skips
            // straight to recolouring.
            hideAsteroid();
            builderUI.self.hideMineMenu();
            // finding all connected asteroid cells:
            asteroid = new List<cord>();
            asteroid.Add(pos);
            int something = cellID[pos.z, pos.x, pos.y];
            bool going = true;
            int n = 0;
            // Breadth-first fill over the six face neighbours with the same cell id. The list is
            // both the queue, with n as its head, and the visited set. The fill ends when n passes
            // the last entry, so every connected same-id cell is added once.
            while (going) {
                if (n >= asteroid.Count) {
                    going = false;
                    break;
                }
                else {
                    cord[] possibles = new cord[6];
                    possibles[0] = new cord(asteroid[n], 1, 0, 0);
                    possibles[1] = new cord(asteroid[n], -1, 0, 0);
                    possibles[2] = new cord(asteroid[n], 0, 1, 0);
                    possibles[3] = new cord(asteroid[n], 0, -1, 0);
                    possibles[4] = new cord(asteroid[n], 0, 0, 1);
                    possibles[5] = new cord(asteroid[n], 0, 0, -1);
                    for (int i = 0; i < possibles.Length; i++) {
                        if (cellInRange(possibles[i])) {
                            if (cellID[possibles[i].z, possibles[i].x, possibles[i].y] == something) {
                                //already contained?
                                if (!asteroid.Contains(possibles[i])) {
                                    asteroid.Add(possibles[i]);
                                }
                            }
                        }
                    }
                    n++;
                }
            }
        }
        //change 3d colors to show
        Color c = new Color(1, 0.8f, 0.4f, 1);
        // The tint is applied on every call, so it is restored after hideAsteroid, which resets
        // the colours but keeps the list.
        for (int i = 0; i < asteroid.Count; i++) {
            if (tileRens[asteroid[i].z, asteroid[i].x, asteroid[i].y] != null) {
                tileRens[asteroid[i].z, asteroid[i].x, asteroid[i].y].color = c;
            }
        }
    }
    /// <summary>
    /// Adds one job per cell of the current asteroid list. The list must hold at least one cell,
    /// because asteroid[0] is read.
    /// </summary>
    public void mineAsteroid () {
        bool mine = false;
        // If any existing job sits on the asteroid's first cell, every cell is queued with 3
        // instead of 2 as addJob's third argument.
        for (int i = 0; i < meeple.jobs.Count; i++) {
            if (cord.same(meeple.jobs[i].pos, asteroid[0])) {
                mine = true;
                break;
            }
        }
        for (int i = 0; i < asteroid.Count; i++) {
            if (mine) {
                addJob(asteroid[i], 0, 3, -1);
            }
            else {
                addJob(asteroid[i], 0, 2, -1);
            }
        }
        builderUI.self.hideMineMenu();
    }
    /// <summary>
    /// Resets the asteroid's tiles to white but leaves the list, so showAsteroid can tell the same
    /// asteroid is hovered again.
    /// </summary>
    void hideAsteroid () {
        Color c = new Color(1, 1, 1, 1);
        for (int i = 0; i < asteroid.Count; i++) {
            if (tileRens[asteroid[i].z, asteroid[i].x, asteroid[i].y] != null) {
                tileRens[asteroid[i].z, asteroid[i].x, asteroid[i].y].color = c;
            }
        }
        // setLayer runs after the white reset, on the current layer.
        setLayer(p.z);
    }

    /// <summary>
    /// Acts only when the cell at p holds an airlock-entrance item. It switches that airlock's
    /// tradeDock flag.
    /// </summary>
    void toggleTradeDock () {
        if (builderUI.airlockEntrancefurniture.Contains(itemID[p.z, p.x, p.y])) {
            // Turning docking off always succeeds. Turning it on first checks for blocking cells.
            if (tradeDock[airlocks.IndexOf(p)]) {
                tradeDock[airlocks.IndexOf(p)] = false;
            }
            else {
                // Each blocking cell flashes red, and the flag stays off until none remain.
                List<cord> bad = trader.getCellsBlockingDock(p);
                if (bad.Count > 0) { //something is in the way
                    for (int i = 0; i < bad.Count; i++) {
                        builderUI.self.cellFlash(bad[i], Color.red);
                    }
                }
                else {
                    tradeDock[airlocks.IndexOf(p)] = true;
                    // At tutorial progress 25, enabling a dock advances the tutorial and forces a
                    // new trader.
                    if (tutorial.doingTutorial && tutorial.progress == 25) {
                        tutorial.self.addProgressDelayed(25);
                        trader.self.forceNewtrader();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Sums the itemStatusValue of the item on every cell of the room. It also adds 1 for each cell
    /// whose list index is a multiple of 3. Example: 7 cells with no-value items give 0 + 3 (i = 0,
    /// 3, 6) = 3.
    /// </summary>
    public static int getRoomValue (int room) {
        int totalValue = 0;
        for (int i = 0; i < rooms[room].Count; i++) {
            totalValue += builderUI.itemStatusValue[itemID[rooms[room][i].z, rooms[room][i].x, rooms[room][i].y]];
            if (i % 3 == 0) {
                totalValue++;
            }
        }
        return totalValue;
    }

    /// <summary>
    /// Isometric mapping. Each step in x or y moves half a diamond up, and the two axes lean
    /// left and right. Each layer shifts by zdiff in y and by -1 in z. The 0.01 per step in
    /// x+y lets further cells sort behind nearer ones. Example: (1,0,0) gives origin +
    /// (-xdiff, ydiff, 0.01).
    /// </summary>
    public static Vector3 getCellPosition (int x, int y, int z) {
        Vector3 d = firstCellOrigin.position;
        // Example: (2,3,1) gives y + 5*ydiff + zdiff, x + xdiff and z + 0.05 - 1.
        d.y += ydiff * (x + y) + z * zdiff;
        d.x += xdiff * (y - x);
        d.z += 0.01f * (x + y) - 1f * z;
        return d;
    }

    /// <summary>
    /// Applies a finished job. newCellType 0 sets the tile to newCell, 1 places item newCell with
    /// its rotation, and 2 salvages. Any other type does nothing.
    /// </summary>
    public void changeCell (job cellJob) {
        if (cellJob.newCellType == 0) {
            CommissionCellChange(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, cellJob.newCell);
        }
        else if (cellJob.newCellType == 1) {
            CommissionItemChange(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, cellJob.newCell, cellJob.rotation, true);
        }
        else if (cellJob.newCellType == 2) {//salvage
            int id = cellID[cellJob.pos.z, cellJob.pos.x, cellJob.pos.y];
            // Ids 5..8 are destroyed by the destroyCell coroutine with 100. Each also adds 10 to
            // 20 units of one inventory item (Random.Range's int upper bound is exclusive): 5 adds
            // item 0, 6 adds item 2, 7 adds item 1 and 8 adds item 3.
            if (id > 4 && id < 9) { //mine asteroid
                StartCoroutine(destroyCell(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, 100));
                // give the meeples minerals:
                if (id == 5) {
                    inventory.editItem(0, Random.Range(10, 21));
                }
                else if (id == 6) {
                    inventory.editItem(2, Random.Range(10, 21));
                }
                else if (id == 7) {
                    inventory.editItem(1, Random.Range(10, 21));
                }
                else if (id == 8) {
                    inventory.editItem(3, Random.Range(10, 21));
                }
            }
            else if (itemID[cellJob.pos.z, cellJob.pos.x, cellJob.pos.y] == 0) { //tile
                // With no item present, salvage clears the tile to 0. Otherwise it removes only
                // the item.
                CommissionCellChange(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, 0);
            }
            else { //item
                CommissionItemChange(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, 0, 0, true);
            }
        }
    }
    /// <summary>
    /// Makes the same destroyCell call as mining, but adds nothing to the inventory.
    /// </summary>
    public void meteorHit (cord pos) {
        StartCoroutine(destroyCell(pos.x, pos.y, pos.z, 100));
    }
}
