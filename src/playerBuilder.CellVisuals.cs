/*
 * Keeps the sprites and animators of the build grid in step with the cell and item arrays, all
 * indexed [layer, x, y]. updateCell creates, shows or hides a cell's tile object. It then has
 * setTileSprite turn the neighbour flags from GetAdjacentCells into a sheet column. When asked, it
 * spreads the change through updateAdjacentCells, which recurses only while a neighbour's tile or
 * roof sprite actually changes. Wires, large wires and fuel lines pick connector sprites from
 * their neighbours in their own network arrays and re-run on matching neighbours in the same
 * change-driven way. loadAnimators must fill anims before setItemAnimator indexes it by item ID,
 * and animateItem plays open clips and lets bulkheads mix the atmosphere of the rooms on either
 * side.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public partial class playerBuilder : MonoBehaviour {

    //update CELL VISUALS
    //this code is massive.. I know/.
    private void updateCell(int x, int y, int z, bool updateAdjacents)
    {
        // Arrays are indexed [layer, x, y]: z is the layer and x, y the grid position, so every
        // lookup here swaps the argument order.
        if (cellID[z, x, y] == 0) // if it doesnt exist (0 = air)
        {
            // An air cell with no tile object needs nothing. One that was built before is
            // deactivated rather than destroyed, so the SetActive(true) branch below can reuse it
            // when the cell is rebuilt.
            if (tiles[z, x, y] != null) // if there is actually a cell
            {
                tiles[z, x, y].SetActive(false); // then just set it to false
                // Neighbouring sprites are chosen from their own neighbour flags, so emptying this
                // cell can change their shape.
                if (updateAdjacents) { updateAdjacentCells(x, y, z); }
            }
        }
        else if(!breachedTile[z,x,y])
        {
            // Tile objects are created lazily on first build. tiles, tileRens and roofRens are
            // filled together here because setSprite writes to both renderers of the cell.
            if (tiles[z, x, y] == null)
            {
                Vector3 pos = getCellPosition(x, y, z);
                tiles[z, x, y] = Instantiate(tilePrefabs, pos, Quaternion.identity);
                tileRens[z, x, y] = tiles[z, x, y].GetComponent<SpriteRenderer>();
                // The roof renderer is taken from the prefab's first child, so that child order
                // must hold in tilePrefabs.
                roofRens[z, x, y] = tiles[z, x, y].transform.GetChild(0).GetComponent<SpriteRenderer>();
                
                // A new roof follows the current showRoof setting; already existing tiles are not
                // changed here.
                if (!showRoof) { roofRens[z, x, y].enabled = false; }
                else { roofRens[z, x, y].enabled = true; }

            }
            else
            {
                tiles[z, x, y].SetActive(true);
            }

            // false takes the placed-cell path of setTileSprite, which writes this cell's own
            // renderers instead of the placement highlighter.
            setTileSprite(x, y, z, false);
            if (updateAdjacents) { updateAdjacentCells(x, y, z); }

            //if player building change the transparency
            if (z != p.z) { setTileTransparency(x, y, z); }
            // setCellTransparency runs for every built, unbreached cell, while setTileTransparency
            // on the line above is skipped when z equals p.z.
            setCellTransparency(new cord(x, y, z));
            //if effected circuit update circuit and add item
            if (builderUI.conductableTile.Contains(cellID[z, x, y]) || builderUI.powerProducingTile.Contains(cellID[z, x, y]))
            {
                // Conductable and power-producing cells both join a circuit and get a wire
                // refresh; setWireSprite also redraws any neighbouring wire items so they can
                // connect to this cell.
                addCellToCircuit(new cord(x, y, z));
                setWireSprite(x, y, z);
            }
            //if effected by a power hub create power unit
            if (!creatingPower[z, x, y] && builderUI.powerProducingTile.Contains(cellID[z, x, y]))
            {
                // The flag is set before the coroutine starts, so later updateCell calls on the
                // same cell do not start a second powerUnit for it.
                creatingPower[z, x, y] = true;
                StartCoroutine(powerUnit(new cord(x, y, z)));
            }
        }
        // This runs for air cells as well as built ones, so an air cell that was just hidden still
        // has its sprite set and its adjacents refreshed a second time. An air cell that was never
        // instantiated has no renderers to set.
        if(tiles[z, x, y] != null && !breachedTile[z, x, y])
        {
            // For air this calls setSprite with cellID 0, so row 0 of the tile and roof sheets is
            // used.
            setTileSprite(x, y, z, false);
            if (updateAdjacents) { updateAdjacentCells(x, y, z); }
        }
    }

    //Loads all the animators into the animator array
    private void loadAnimators()
    {
        // Loaded apart from anims because setItemAnimator swaps it in for anims[1] when a bulkhead
        // touches a wire.
        bulkheadWired = Resources.Load<RuntimeAnimatorController>("Animations/furniture/bulkheadWired");
        // anims is indexed directly by item ID, so IDs 0 to 38 fit; index 0 is never assigned and
        // stays null.
        anims = new RuntimeAnimatorController[39];
		anims[1] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/bulkhead");
		anims[2] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/airlockIN");
		anims[3] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/airlockOUT");
		anims[4] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/table");
		anims[5] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/chair");
		anims[6] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/bed");
		anims[7] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/suits");
		anims[8] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/smallContainer");

		// Items 9, 10 and 11 all get the same controller asset.
		anims[9] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/BTemplate");
		anims[10] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/BTemplate");
		anims[11] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/BTemplate");

		anims[12] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/largeContainer");
		anims[13] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/lifesupport");
		anims[14] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/refinery");
		anims[15] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/refinerySup");
		anims[16] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/foodunit");
		anims[17] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/foodunitSup");
		anims[18] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/research");
		anims[19] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/researchSup");
		anims[20] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/powercell");
		// IDs 21, 29 and 35 stay null: setItemAnimator clears the controller for them, and they
		// are drawn through itemRens sprites by the wire, large-wire and fuel-line methods.
		anims[21] = null;
		anims[22] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/potplant");
		anims[23] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/plantingbay");
		anims[24] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/plantingbayfull");
		anims[25] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/fooddispenser");
		anims[26] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/lab");
		anims[27] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/labsup");
		anims[28] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/transformer");
		anims[29] = null;
		anims[30] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/shieldgen0");
		anims[31] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/shieldgen1");
		anims[32] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/shieldgen2");
		anims[33] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/shieldgen3");
		anims[34] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/fuelprocessor");
		anims[35] = null;
		anims[36] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/enginecore");
		anims[37] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/injector");
		anims[38] = Resources.Load<RuntimeAnimatorController>("Animations/furniture/ignitor");
    }

    //Attach animators to all the items
    private void setItemAnimator(int x, int y, int z)
    {
		// Wires (21), large wires (29) and fuel lines (35) have no animation; their look comes
		// from the sprite methods below, so any controller is removed in the else branch.
		if (itemID[z,x,y] != 21 && itemID[z, x, y] != 29 && itemID[z, x, y] != 35) {
            if (itemID[z,x,y] == 1)
            {
                // A bulkhead with a wire on its -x or -y side uses the wired controller; on the
                // grid's zero edge that side is off the grid.
                if ((x > 0 && itemID[z, x - 1, y] == 21) || (y > 0 && itemID[z, x, y - 1] == 21))
                {
                    // Example: a bulkhead at (5,5) with a wire at (4,5) gets the wired controller,
                    // but a wire only at (6,5) or (5,6) does not, since just the -x and -y sides
                    // are tested.
                    itemAnims[z,x, y].runtimeAnimatorController = bulkheadWired;
                }
                else
                {
                    itemAnims[z,x, y].runtimeAnimatorController = anims[itemID[z,x, y]];
                }
            }
            else
            {
                itemAnims[z, x, y].runtimeAnimatorController = anims[itemID[z, x, y]];
            }

			// Rotation codes 0 to 3 map to the SE, NE, NW and SW idle states; for any other value
			// no Play call is made and the new controller stays in its default state.
			if (itemRotation [z,x, y] == 0) {
				itemAnims [z,x, y].Play ("SEidle");
			} else if (itemRotation [z,x, y] == 1) {
				itemAnims [z,x, y].Play ("NEidle");
			} else if (itemRotation [z,x, y] == 2) {
				itemAnims [z,x, y].Play ("NWidle");
			} else if (itemRotation [z,x, y] == 3) {
				itemAnims [z,x, y].Play ("SWidle");
			}
		} else {
			itemAnims[z, x, y].runtimeAnimatorController = null;
		}
    }

	/// <summary>
	/// Being static, it can only reach static members, so itemRotation, itemAnims, itemID and
	/// roomID are shared class-level arrays rather than per-instance state.
	/// </summary>
	public static void animateItem(int x, int y, int z)
	{
		// Uses the same rotation codes as setItemAnimator, with open clips in place of idle ones.
		int direction = itemRotation [z,x, y];
        //openable items animation
		if (builderUI.openableItems.Contains(itemID[z, x, y])) {
			if (direction == 0) {
				itemAnims [z,x, y].Play ("SEopen");
			} else if (direction == 1) {
				itemAnims [z,x, y].Play ("NEopen");
			} else if (direction == 2) {
				itemAnims [z,x, y].Play ("NWopen");
			} else if (direction == 3) {
				itemAnims [z,x, y].Play ("SWopen");
			}
		}
		// if its a bulkhead trigger osmosis to test the room atmosphere
        if (itemID[z, x, y] == 1) {
			// The door sound plays on every bulkhead trigger, whether or not any rooms are mixed
			// afterwards.
			SoundLibrary.self.DoorOpen();
            // Rotations 0 and 2 compare the cells at x+1 and x-1, rotations 1 and 3 those at y+1
            // and y-1. Both must pass cellInRange, so a bulkhead on the grid's edge never mixes
            // rooms.
            if (direction == 0 || direction == 2) 									// check direction
            {
            	if(cellInRange(new cord(x + 1, y,z)) && cellInRange(new cord(x - 1,y,z))) // check they are in bounds
            	{
            		int rNum1 = roomID[z, x + 1, y];								//Let rNum be the local room id
            		int rNum2 = roomID[z, x - 1, y];
            		// Room ID 0 counts as no room, and equal IDs mean both sides are already one
            		// room. Example: room 3 on one side and room 7 on the other calls
            		// osmosisRooms(3, 7).
            		if (rNum1 != 0 && rNum2 != 0 && rNum1 != rNum2) {							// if they do not equal zero
                    	osmosisRooms(rNum1,rNum2);									//pass it to osmosis
            		}
				}
            }
            else if (direction == 1 || direction == 3) {
				if(cellInRange(new cord(x, y + 1,z)) && cellInRange(new cord(x,y - 1,z)))
            	{
		            int rNum1 = roomID[z, x, y + 1];
		            int rNum2 = roomID[z, x, y - 1];
		            if (rNum1 != 0 && rNum2 != 0 && rNum1 != rNum2) {
		                    osmosisRooms(rNum1,rNum2);
		            }
				}
            }
        }
	}
		
    //change sprite
    private void setTileSprite(int x, int y, int z, bool isSelector)
    {

		// A placed cell uses the boolean overload of GetAdjacentCells. The placement preview
		// instead passes the ID being placed in the extra list.
		bool[] sides;
        if (!isSelector)
        {
	        sides = GetAdjacentCells(x, y, z, true); }
	    else
	    {
	        List<int> extra = new List<int>();
	        extra.Add(placingNumber);
	 		sides = GetAdjacentCells(x,y,z,extra);
	    }
		// Flag 8 (dNE) and flag 9 (uSW) are the two that updateAdjacentCells pairs with layers z+1
		// and z-1; the other eight it pairs with same-layer offsets.
		bool up   = sides[1];
		bool left = sides[4];
		bool down = sides[2];
		bool right = sides[0];
		bool NE = sides[7];
		bool SW = sides[5];
		bool SE = sides[3];
		bool NW = sides[6];
		bool dNE = sides[8];
        bool uSW = sides[9];
		// Stays 0 when no branch below matches.
		int tileSpriteID = 0;
        // The first matching branch wins, so the order of tests matters.
        if (dNE)
        {
            // With dNE set, only left, up, SE and NW are tested, plus down for the first four. The
            // sixteen branches cover every mix of those four, so this block always yields 100 to
            // 119. The first four take precedence over 102, 103, 107 and 115 when down is clear.
            if (up && left && !SE && !NW && !down)
            {
                tileSpriteID = 116;
            }
            else if (up && left && !SE && NW && !down)
            {
                tileSpriteID = 117;
            }
            else if (up && left && SE && !NW && !down)
            {
                tileSpriteID = 118;
            }
            else if (up && left && SE && NW && !down)
            {
                tileSpriteID = 119;
            }
            else if (!left && up && !SE && NW)
            {
                tileSpriteID = 100;
            }
            else if (left && !up && SE && !NW)
            {
                tileSpriteID = 101;
            }
            else if (left&&up&&!SE&&NW)
            {
                tileSpriteID = 102;
            }
            else if (left&&up&&SE&&!NW)
            {
                tileSpriteID = 103;
            }
            else if (!left&&up && SE && NW)
            {
                tileSpriteID = 104;
            }
            else if (left&&!up&&SE&&NW)
            {
                tileSpriteID = 105;
            }
            else if (left && !up && !SE && NW)
            {
                tileSpriteID = 106;
            }
            else if (left&&up&&!SE&&!NW)
            {
                tileSpriteID = 107;
            }
            else if (!left && up && SE && !NW)
            {
                tileSpriteID = 108;
            }
            else if (!left && !up && SE && NW)
            {
                tileSpriteID = 109;
            }
            else if (!left && !up && !SE && NW)
            {
                tileSpriteID = 110;
            }
            else if (!left && up && !SE && !NW)
            {
                tileSpriteID = 111;
            }
            else if (left && !up && !SE && !NW)
            {
                tileSpriteID = 112;
            }
            else if (!left && !up && SE && !NW)
            {
                tileSpriteID = 113;
            }
            else if (!left && !up && !SE && !NW)
            {
                tileSpriteID = 114;
            }
            else if (left && up && SE && NW)
            {
                tileSpriteID = 115;
            }
        }
        else if ((down && left && up && right && NE && SW && SE && NW))
        {
            // IDs 26 to 41 all need left, up, SE and NW set, and between them they cover all
            // sixteen mixes of down, right, NE and SW. Every test after this group therefore sees
            // at least one of left, up, SE or NW clear.
            tileSpriteID = 26;
        }

        else if (!down && left && up && !right && !NE && !SW && SE && NW)
        {
            tileSpriteID = 27;
        }
        else if (!down && left && up && right && NE && SW && SE && NW)
        {
            tileSpriteID = 28;
        }
        else if (down && left && up && right && NE && !SW && SE && NW)
        {
            tileSpriteID = 29;
        }
        else if (down && left && up && !right && NE && SW && SE && NW)
        {
            tileSpriteID = 30;
        }
        else if (down && left && up && right && !NE && SW && SE && NW)
        {
            tileSpriteID = 31;
        }
        else if (!down && left && up && right && NE && !SW && SE && NW)
        {
            tileSpriteID = 32;
        }
        else if (down && left && up && !right && !NE && SW && SE && NW)
        {
            tileSpriteID = 33;
        }
        else if (!down && left && up && !right && NE && SW && SE && NW)
        {
            tileSpriteID = 34;
        }
        else if (!down && left && up && right && !NE && SW && SE && NW)
        {
            tileSpriteID = 35;
        }
        else if (down && left && up && right && !NE && !SW && SE && NW)
        {
            tileSpriteID = 36;
        }
        else if (down && left && up && !right && NE && !SW && SE && NW)
        {
            tileSpriteID = 37;
        }
        else if (!down && left && up && !right && NE && !SW && SE && NW)
        {
            tileSpriteID = 38;
        }
        else if (!down && left && up && !right && !NE && SW && SE && NW)
        {
            tileSpriteID = 39;
        }
        else if (!down && left && up && right && !NE && !SW && SE && NW)
        {
            tileSpriteID = 40;
        }
        else if (down && left && up && !right && !NE && !SW && SE && NW)
        {
            tileSpriteID = 41;
        }


        else if (left && !up && NE && !SE && NW) {
			// IDs 18 to 25 are tried before the single and corner groups below, so a case they
			// match never reaches those groups.
			tileSpriteID = 18;
		} else if (left && !up && !NE && !SE && NW) {
			tileSpriteID = 19;
		} else if (!left && up && right && SE && !NW) {
			tileSpriteID = 20;
		} else if (!left && up && !right && SE && !NW) {
			tileSpriteID = 21;
		} else if (down && left && up && !SE && !NW) {
			tileSpriteID = 22;
		} else if (!down && left && up && !SE && !NW) {
			tileSpriteID = 23;
		} else if (!left && !up && SW && SE && NW) {
			tileSpriteID = 24;
		} else if (!left && !up && !SW && SE && NW) {
			tileSpriteID = 25;
		}

		//All single
		else if (down && left && up && right && SE && !NW) {
			// IDs 2 to 9 need both left and up. They also need exactly one of SE and NW, since
			// every case with both set was taken by 26 to 41.
			tileSpriteID = 2;
		} else if (!down && left && up && !right && SE && !NW) {
			tileSpriteID = 3;
		} else if (down && left && up && !right && SE && !NW) {
			tileSpriteID = 4;
		} else if (!down && left && up && right && SE && !NW) {
			tileSpriteID = 5;
		} else if (!down && left && up && !NE && !SE && NW) {
			tileSpriteID = 6;
		} else if (down && left && up && NE && !SE && NW) {
			tileSpriteID = 7;
		} else if (!down && left && up && NE && !SE && NW) {
			tileSpriteID = 8;
		} else if (down && left && up && !NE && !SE && NW) {
			tileSpriteID = 9;
		}


		//corners
		else if (left && !up && NE && SW && SE && NW) {
			// IDs 10 to 17 need exactly one of left and up, with SE set, and mostly NW too.
			tileSpriteID = 10;
		} else if (left && !up && !NE && !SW && SE && NW) {
			tileSpriteID = 11;
		} else if (left && !up && !NE && SW && SE && NW) {
			tileSpriteID = 12;
		} else if (left && !up && NE && !SW && SE && NW) {
			tileSpriteID = 13;
		} else if (!left && up && !right && !SW && SE && NW) {
			tileSpriteID = 14;
		} else if (!left && up && right && SW && SE && NW) {
			tileSpriteID = 15;
		} else if (!left && up && right && !SW && SE && NW) {
			tileSpriteID = 16;
		} else if (!left && up && !right && SW && SE && NW) {
			tileSpriteID = 17;
		}

		//corners 
		else if (left && !up && SE && !NW) {
			// The last group handles the remaining mixes of left, up, SE and NW: 0, 1 and 42 to
			// 46.
			tileSpriteID = 0;
		} else if (!left && up && !SE && NW) {
			tileSpriteID = 1;
		} else if (!left && up && !SE && !NW) {
			tileSpriteID = 42;
		} else if (left && !up && !SE && !NW) {
			tileSpriteID = 43;
		} else if (!left && !up && SE && !NW) {
			tileSpriteID = 44;
		} else if (!left && !up && !SE && NW) {
			tileSpriteID = 45;
		} else if (!left && !up && !SE && !NW) {
			tileSpriteID = 46;
		}

        // A neighbour on the layer below shifts the column. Example: all eight sides set gives 26,
        // and uSW without dNE makes it 76. With both dNE and uSW, 115 becomes 135.
        if(uSW && !dNE)
        {
            tileSpriteID += 50;
        }
        else if(dNE && uSW)
        {
            tileSpriteID += 20;
        }
		//Change sprite
        if (!isSelector)
        {
            // Only the column is passed; setSprite takes the sheet row from the cell's own ID.
            setSprite(x, y, z, tileSpriteID);
        }
        else
        {
			// The sprite is cleared first, so a placingType other than 0 or 1 leaves the preview
			// empty. Furniture uses four frames per item: placingNumber 3 with rotation 2 picks
			// frame (3-1)*4+2 = 8.
			highlighterRen.sprite = null;
			if (placingType == 1)
				highlighterRen.sprite = sprites.furniture [(placingNumber-1)*4+this.rotation];
			else if (placingType == 0)
				highlighterRen.sprite = sprites.tilesheet [placingNumber, tileSpriteID];
        }
    }
    
    //internal helper methods
    private void setSprite(int x, int y, int z, int spriteID)
    {
        tileRens[z, x, y].sprite = null;
        roofRens[z, x, y].sprite = null;
        // Both sheets are two-dimensional, with row = cell ID and column = the shape chosen in
        // setTileSprite, so tile and roof always show the same shape.
        tileRens[z, x, y].sprite = sprites.tilesheet[cellID[z, x, y], spriteID];
        roofRens[z, x, y].sprite = sprites.roofsheet[cellID[z, x, y], spriteID];
    }

	//wire sprites
	private void setWireSprite(int x, int y, int z)
	{
		//neighbours:
        bool[] hL = new bool[6];
        // Neighbour order is left (x-1), up (y+1), right (x+1), down (y-1), then layer z+1 and
        // layer z-1. hL[i] is set for any in-range cell with a positive circuitID, whatever item
        // it holds.
        cord[] hC = { new cord(x - 1, y, z), new cord(x, y + 1, z), new cord(x + 1, y, z), new cord(x, y - 1, z), new cord(x, y, z+1), new cord(x, y, z - 1) };

        for(int i = 0; i < hC.Length; i++)
        {
            if(cellInRange(hC[i]) && circuitID[hC[i].z, hC[i].x,hC[i].y] > 0)
            {
                hL[i] = true;
            }
        }
        bool left = hL[0];
        bool up = hL[1];
        bool right = hL[2];
        bool down = hL[3];
        bool oZ = hL[4];
        bool uZ = hL[5];

        // A link to the layer above only counts if pathfinding.checkCellClimable allows moving
        // between the two cells.
        if (oZ)
        {
            oZ = pathfinding.checkCellClimable(new cord(x, y, z), new cord(x, y, z + 1));
        }
		if (itemID [z, x,y] == 21) {
			Sprite tempSprite = itemRens [z, x, y].sprite;
			int id = 0;
			// All four sides and no side both give 0. Example: right and up alone give 9, and a
			// link to the layer above adds 15, giving 24. The largest reachable index is 14+15 =
			// 29.
			if (right && up && left && down) {
				id = 0;
			} else if (!right && !up && !left && !down) {
				id = 0;
			} else if (right && up && !left && down) {
				id = 1;
			} else if (!right && up && left && down) {
				id = 2;
			} else if (right && up && left && !down) {
				id = 3;
			} else if (right && !up && left && down) {
				id = 4;
			} else if (right && !up && !left && !down) {
				id = 5;
			} else if (!right && up && !left && !down) {
				id = 6;
			} else if (!right && !up && !left && down) {
				id = 7;
			} else if (!right && !up && left && !down) {
				id = 8;
			} else if (right && up && !left && !down) {
				id = 9;
			} else if (!right && up && left && !down) {
				id = 10;
			} else if (!right && !up && left && down) {
				id = 11;
			} else if (right && !up && !left && down) {
				id = 12;
			} else if (right && !up && left && !down) {
				id = 13;
			} else if (!right && up && !left && down) {
				id = 14;
			}
            if (oZ)
            {
                id += 15;
            }
			itemRens [z, x,y].sprite = null;
			itemRens [z, x,y].sprite = sprites.wires [id];
			//If updating then update adjacents if 
			if (tempSprite != itemRens [z, x,y].sprite) {
				for (int i = 0; i < hC.Length; i++) {
					if (hL [i] && itemID [hC[i].z, hC[i].x, hC[i].y] == 21) {
						setWireSprite (hC[i].x, hC[i].y, hC[i].z);
					}
				}
			}
		} else {
			// When this cell holds no wire, for example a conductable tile sent from updateCell,
			// neighbouring wires are always redrawn so they can join to it.
			for (int i = 0; i < hC.Length; i++) {
				if (hL [i] && itemID [hC[i].z, hC[i].x, hC[i].y] == 21) {
					setWireSprite (hC[i].x, hC[i].y, hC[i].z);
				}
			}
		}
	}

	//large wires
	private void setLargeWireSprite(int x, int y, int z)
	{
		//neighbours:
		bool[] hL = new bool[4];
        // Large wires look only at the four same-layer neighbours, using highCircuitID, so they
        // have no vertical link.
        cord[] hC = { new cord(x - 1, y, z), new cord(x, y + 1, z), new cord(x + 1, y, z), new cord(x, y - 1, z) };

        for(int i = 0; i < hC.Length; i++)
        {
            if(cellInRange(hC[i]) && highCircuitID[hC[i].z, hC[i].x,hC[i].y] > 0)
            {
                hL[i] = true;
            }
        }
        bool left = hL[0];
        bool up = hL[1];
        bool right = hL[2];
        bool down = hL[3];

		if (itemID [z, x,y] == 29) {
			Sprite tempSprite = itemRens [z, x, y].sprite;
			int id = 0;
			// Straight runs share sprites: 0 covers no link, right, left or left+right, and 1
			// covers up, down or up+down. Four-way is 10, T-pieces are 6 to 9 and bends 2 to 5.
			// Example: left and down give 3.
			if (right && up && left && down) {
				id = 10;
			} else if (!right && !up && !left && !down) {
				id = 0;
			} else if (right && up && !left && down) {
				id = 8;
			} else if (!right && up && left && down) {
				id = 6;
			} else if (right && up && left && !down) {
				id = 7;
			} else if (right && !up && left && down) {
				id = 9;
			} else if (right && !up && !left && !down) {
				id = 0;
			} else if (!right && up && !left && !down) {
				id = 1;
			} else if (!right && !up && !left && down) {
				id = 1;
			} else if (!right && !up && left && !down) {
				id = 0;
			} else if (right && up && !left && !down) {
				id = 2;
			} else if (!right && up && left && !down) {
				id = 5;
			} else if (!right && !up && left && down) {
				id = 3;
			} else if (right && !up && !left && down) {
				id = 4;
			} else if (right && !up && left && !down) {
				id = 0;
			} else if (!right && up && !left && down) {
				id = 1;
			}

			itemRens [z, x,y].sprite = null;
			itemRens [z, x,y].sprite = sprites.largewires [id];
			//If updating then update adjacents if 
			if (tempSprite != itemRens [z, x,y].sprite) {
				for (int i = 0; i < hC.Length; i++) {
					if (hL [i] && itemID [hC[i].z, hC[i].x, hC[i].y] == 29) {
						setLargeWireSprite (hC[i].x, hC[i].y, hC[i].z);
					}
				}
			}
		} else {
			for (int i = 0; i < hC.Length; i++) {
				if (hL [i] && itemID [hC[i].z, hC[i].x, hC[i].y] == 29) {
					setLargeWireSprite (hC[i].x, hC[i].y, hC[i].z);
				}
			}
		}
	}

	//Fuel Lines
	private void setFuelLineSprite(int x, int y, int z)
	{
		//neighbours:
		bool[] hL = new bool[4];
        cord[] hC = { new cord(x - 1, y, z), new cord(x, y + 1, z), new cord(x + 1, y, z), new cord(x, y - 1, z) };

        for(int i = 0; i < hC.Length; i++)
        {
            // Fuel lines use fuellineID for their links and sprites.pipes for their art.
            if(cellInRange(hC[i]) && fuellineID[hC[i].z, hC[i].x,hC[i].y] > 0)
            {
                hL[i] = true;
            }
        }
        bool left = hL[0];
        bool up = hL[1];
        bool right = hL[2];
        bool down = hL[3];

		if (itemID [z, x,y] == 35) {
			Sprite tempSprite = itemRens [z, x, y].sprite;
			int id = 0;
			// Straights again share 0 and 1. Four-way is 2, T-pieces 3 to 6 and bends 7 to 10.
			// Example: right and down give 10.
			if (right && up && left && down) {
				id = 2;
			} else if (!right && !up && !left && !down) {
				id = 0;
			} else if (right && up && !left && down) {
				id = 3;
			} else if (!right && up && left && down) {
				id = 5;
			} else if (right && up && left && !down) {
				id = 4;
			} else if (right && !up && left && down) {
				id = 6;
			} else if (right && !up && !left && !down) {
				id = 0;
			} else if (!right && up && !left && !down) {
				id = 1;
			} else if (!right && !up && !left && down) {
				id = 1;
			} else if (!right && !up && left && !down) {
				id = 0;
			} else if (right && up && !left && !down) {
				id = 9;
			} else if (!right && up && left && !down) {
				id = 8;
			} else if (!right && !up && left && down) {
				id = 7;
			} else if (right && !up && !left && down) {
				id = 10;
			} else if (right && !up && left && !down) {
				id = 0;
			} else if (!right && up && !left && down) {
				id = 1;
			}
			itemRens [z, x,y].sprite = null;
			itemRens [z, x,y].sprite = sprites.pipes [id];
			//If updating then update adjacents if 
			if (tempSprite != itemRens [z, x,y].sprite) {
				for (int i = 0; i < hC.Length; i++) {
					if (hL [i] && itemID [hC[i].z, hC[i].x, hC[i].y] == 35) {
						setFuelLineSprite (hC[i].x, hC[i].y, hC[i].z);
					}
				}
			}
		} else {
			for (int i = 0; i < hC.Length; i++) {
				if (hL [i] && itemID [hC[i].z, hC[i].x, hC[i].y] == 35) {
					setFuelLineSprite (hC[i].x, hC[i].y, hC[i].z);
				}
			}
		}
	}
    //update cells next to this cell + the item
    private void updateAdjacentCells(int x, int y,int z)
    {
        // Flag offsets: 0 (x+1,y-1), 1 (x+1,y), 2 (x+1,y+1), 3 (x,y-1), 4 (x,y+1), 5 (x-1,y-1), 6
        // (x-1,y), 7 (x-1,y+1), 8 layer z+1, 9 layer z-1. Each cellID lookup runs only after its
        // flag is true, so a flag must be false wherever its offset would leave the arrays.
        bool[] sides = GetAdjacentCells(x, y,z,false);
        Sprite oldTile;
        Sprite oldRoof;
        // Each non-air neighbour is redrawn with updateAdjacents false, and its tile and roof
        // sprites are compared before and after. Only a change spreads the wave further, so it
        // stops at cells whose shape held, including breached cells, which updateCell leaves as
        // they are.
        if (sides[0] == true && cellID[z, x + 1, y - 1] != 0)
        {
            oldTile = tileRens[z, x + 1, y - 1].sprite;
            oldRoof = roofRens[z, x + 1, y - 1].sprite;
            updateCell(x + 1, y - 1,z, false);
            if (tileRens[z, x + 1, y - 1].sprite != oldTile || roofRens[z, x + 1, y - 1].sprite != oldRoof )
            {
                updateAdjacentCells(x + 1, y - 1,z);
            }
        }
        if (sides[1] == true && cellID[z, x + 1, y] != 0)
        {
            oldTile = tileRens[z, x + 1, y].sprite;
            oldRoof = roofRens[z, x + 1, y].sprite;
            updateCell(x + 1, y,z, false);
            if (tileRens[z, x + 1, y].sprite != oldTile || roofRens[z, x + 1, y].sprite != oldRoof)
            {
                updateAdjacentCells(x + 1, y,z);
            }
        }
        if (sides[2] == true && cellID[z, x + 1, y + 1] != 0)
        {
            oldTile = tileRens[z, x + 1, y + 1].sprite;
            oldRoof = roofRens[z, x + 1, y + 1].sprite;
            updateCell(x + 1, y + 1,z, false);
            if (tileRens[z, x + 1, y + 1].sprite != oldTile || roofRens[z, x + 1, y + 1].sprite != oldRoof)
            {
                updateAdjacentCells(x + 1, y + 1,z);
            }
        }
        if (sides[3] == true && cellID[z, x, y - 1] != 0)
        {
            oldTile = tileRens[z, x, y - 1].sprite;
            oldRoof = roofRens[z, x, y - 1].sprite;
            updateCell(x, y - 1,z, false);
            if (tileRens[z, x, y - 1].sprite != oldTile || roofRens[z, x, y - 1].sprite != oldRoof)
            {
                updateAdjacentCells(x, y - 1,z);
            }
        }
        if (sides[4] == true && cellID[z, x, y + 1] != 0)
        {
            oldTile = tileRens[z, x, y + 1].sprite;
            oldRoof = roofRens[z, x, y + 1].sprite;
            updateCell(x, y + 1,z, false);
            if (tileRens[z, x, y + 1].sprite != oldTile || roofRens[z, x, y + 1].sprite != oldRoof)
            {
                updateAdjacentCells(x, y + 1,z);
            }
        }
        if (sides[5] == true && cellID[z, x - 1, y - 1] != 0)
        {
            oldTile = tileRens[z, x - 1, y - 1].sprite;
            oldRoof = roofRens[z, x - 1, y - 1].sprite;
            updateCell(x - 1, y - 1,z, false);
            if (tileRens[z, x - 1, y - 1].sprite != oldTile || roofRens[z, x - 1, y - 1].sprite != oldRoof)
            {
                updateAdjacentCells(x - 1, y - 1,z);
            }
        }
        if (sides[6] == true && cellID[z, x - 1, y] != 0)
        {
            oldTile = tileRens[z, x - 1, y].sprite;
            oldRoof = roofRens[z, x - 1, y].sprite;
            updateCell(x - 1, y,z, false);
            if (tileRens[z, x - 1, y].sprite != oldTile || roofRens[z, x - 1, y].sprite != oldRoof)
            {
                updateAdjacentCells(x - 1, y,z);
            }
        }
        if (sides[7] == true && cellID[z, x - 1, y + 1] != 0)
        {
            oldTile = tileRens[z, x - 1, y + 1].sprite;
            oldRoof = roofRens[z, x - 1, y + 1].sprite;
            updateCell(x - 1, y + 1,z, false);
            if (tileRens[z, x - 1, y + 1].sprite != oldTile || roofRens[z, x - 1, y + 1].sprite != oldRoof)
            {
                updateAdjacentCells(x - 1, y + 1,z);
            }
        }
        // The layers above and below are handled the same way, so a change can spread between
        // layers as well as across one.
        if (sides[8] == true && cellID[z+1, x, y] != 0)
        {
            oldTile = tileRens[z+1, x, y].sprite;
            oldRoof = roofRens[z+1, x, y].sprite;
            updateCell(x, y, z + 1, false);
            if (tileRens[z+1, x, y].sprite != oldTile || roofRens[z+1, x, y].sprite != oldRoof)
            {
                updateAdjacentCells(x, y, z + 1);
            }
        }
        if (sides[9] == true && cellID[z-1, x, y] != 0)
        {
            oldTile = tileRens[z-1, x, y].sprite;
            oldRoof = roofRens[z-1, x, y].sprite;
            updateCell(x, y, z - 1, false);
            if (tileRens[z-1, x, y].sprite != oldTile || roofRens[z-1, x, y].sprite != oldRoof)
            {
                updateAdjacentCells(x, y, z - 1);
            }
        }
    }
}
