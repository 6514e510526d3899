/*
 * Keeps the builder's per-floor view and its world bookkeeping up to date. The view side turns
 * roof renderers on or off and nudges outdoor objects in depth. It also moves the camera, grid and
 * highlighter to the current floor p.z and sets each floor's alpha by its distance from p.z.
 * viewSettingTop and viewSettingBot can override that fade to fully opaque (1) or hidden (2).
 * CommissionCellChange and CommissionItemChange write a new cell or item id into the shared [z, x,
 * y] arrays and keep refunds, circuits, rooms, breach flags and furniture lists in step with it.
 * Both treat an id of -1 as clearing to empty for building, which skips refunds and breach resets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class playerBuilder : MonoBehaviour
{
    /// <summary>
    /// Passing true flips showRoof and then applies it. Passing false only reapplies the current
    /// showRoof to every roof renderer and skips all the depth shifts below.
    /// </summary>
    public static void toggleRoofVisibility(bool toggle=true)
    {
        if (toggle)
        {
            showRoof = !showRoof;
        }
        for (int z = 0; z < roofRens.GetLength(0); z++)
        {
            for (int x = 0; x < roofRens.GetLength(1); x++)
            {
                for (int y = 0; y < roofRens.GetLength(2); y++)
                {
                    if (roofRens[z, x, y] != null)
                    {
                        roofRens[z, x, y].enabled = showRoof;
                    }
                }
            }
        }
        // The shifts below run only on a real flip. Items, scaffolds and job tiles move by a
        // relative ±0.05, so running them without a flip would build up an offset.
        if (toggle)
        {
            for (int a = 0; a < meeple.meeps.Count; a++)
            {
                if (!meeple.meeps[a].indoors)
                {
                    // Outdoor meeples are placed from their cell position rather than shifted.
                    // They sit 0.005 nearer the camera (more negative z), and 0.055 nearer while
                    // roofs are shown, so they stay in front of the roof layer.
                    Vector3 pos = getCellPosition(meeple.meeps[a].p.x, meeple.meeps[a].p.y, meeple.meeps[a].p.z);

                    pos.z -= 0.005f;
                    if (showRoof)
                    {
                        pos.z -= 0.05f;
                    }

                    meeple.meeps[a].transform.position = pos;
                }
            }

            // These loops use itemID's dimensions to index items, scaffold and jobTiles too, so
            // all four arrays must share the [z, x, y] shape.
            for (int a = 0; a < itemID.GetLength(0); a++)
            {
                for (int b = 0;b < itemID.GetLength(1); b++)
                {
                    for (int c = 0; c < itemID.GetLength(2); c++)
                    {
                        // Only items whose id is in outdoorFurniture move. They go 0.05 toward the
                        // camera when roofs appear and 0.05 back when roofs hide, so two flips
                        // leave them where they started.
                        if (builderUI.outdoorFurniture.Contains(itemID[a, b, c]) && items[a, b,c] != null)
                        {
                            Vector3 pos = items[a, b, c].transform.position;
                            if (showRoof)
                            {
                                pos.z -= 0.05f;
                            }
                            else
                            {
                                pos.z += 0.05f;
                            }

                            items[a, b, c].transform.position = pos;
                        }
                        if (scaffold[a,b,c] != null)
                        {
                            Vector3 pos = scaffold[a, b, c].transform.position;
                            if (showRoof)
                            {
                                pos.z -= 0.05f;
                            }
                            else
                            {
                                pos.z += 0.05f;
                            }

                            scaffold[a, b, c].transform.position = pos;
                        }
                        if (jobTiles[a, b, c] != null)
                        {
                            Vector3 pos = jobTiles[a, b, c].transform.position;
                            if (showRoof)
                            {
                                pos.z -= 0.05f;
                            }
                            else
                            {
                                pos.z += 0.05f;
                            }

                            jobTiles[a, b, c].transform.position = pos;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// jobTasking and devTools always end up equal after this call, and the highlighter sprite
    /// shows which mode is active.
    /// </summary>
    public void toggleJobTasking()
    {
        jobTasking = !jobTasking;
        devTools = jobTasking;
        if (jobTasking)
        {
            highlighterRen.sprite = workSelector;
        }
        else
        {
            highlighterRen.sprite = normalSelector;
        }
    }
    /// <summary>
    /// An out-of-range layer is ignored. For a valid one, p.z is set directly and changeLayer(0)
    /// redraws everything for that floor, because the guard in changeLayer always accepts a change
    /// of 0.
    /// </summary>
    public void  setLayer(int layer)
    {
        if (layer < cellID.GetLength(0) && layer >= 0)
        {
            p.z = layer;
            changeLayer(0);
        }
    }
    /// <summary>
    /// Restyles the whole station for the floor held in p.z. Objects on p.z are drawn opaque, other
    /// floors fade by distance, and trader ships and meeple audio are refreshed afterwards.
    /// </summary>
    public void changeLayer(int layerChange)
    {
        // Only a move off the bottom floor goes up, only a move off the top floor goes down,
        // middle floors move either way, and layerChange 0 always passes so setLayer can refresh
        // the current floor. A call that would leave the floor range does nothing at all, not even
        // the fade refresh.
        if (p.z==0 && layerChange==1 || p.z==cellID.GetLength(0)-1 && layerChange==-1||p.z<cellID.GetLength(0)-1 && p.z>0 || layerChange==0)
        {
            // p.z is updated first, and every placement and alpha below is computed from the new
            // floor.
            p.z += layerChange;
            Vector3 pos = Camera.main.transform.position;
            // With camFollow off, the camera moves zdiff in y per floor stepped and its z is set
            // to -11 - p.z. For p.z = 3 that gives z = -14. With camFollow on, the camera is left
            // alone.
            if (!camFollow)
            {
                pos.y += zdiff * layerChange;
                pos.z =-11+-1*p.z;
                Camera.main.transform.position = pos;
            }
            pos = grid.transform.position;
            // The grid is placed from p.z rather than shifted. At p.z = 2 it sits at y = 24 +
            // 2·zdiff and z = -1.
            pos.y = 24+zdiff* p.z;
            pos.z = 1 + -1 *p.z;
            grid.transform.position = pos;
            
            pos = highlighter.transform.position;
            // The highlighter sits 0.01 in front of the grid (grid z = 1 - p.z, highlighter z =
            // 0.99 - p.z), so it draws over the grid.
            pos.z = 0.99f + -1*p.z;
            highlighter.transform.position = pos;
            // Current floor: non-empty tiles with their roofs and items become opaque white. Job
            // and scaffold renderers keep their tint but get alpha 1. A roof renderer must exist
            // wherever a tile exists and cellID is non-zero.
            for (int i = 0; i < tileRens.GetLength(1); i++)
            {
                for (int i2 = 0; i2 < tileRens.GetLength(2); i2++)
                {
                    Color col = new Color(1, 1, 1, 1);
                    if (tiles[p.z,i,i2] != null)
                    {
                        if (cellID[p.z, i, i2] != 0)
                        {
                            tileRens[p.z, i, i2].color = col;
                            roofRens[p.z, i, i2].color = col;
                        }
                    }
                    if (items[p.z,i,i2]!=null)
                    {
                        if (itemRens[p.z,i,i2]!=null)
                        { 
                            itemRens[p.z, i, i2].color = col;
                        }
                    }
                    if (jobTiles[p.z,i,i2]!=null)
                    {
                        Color jobColor = jobRens[p.z, i, i2].color;
                        jobColor.a = 1f;
                        jobRens[p.z, i, i2].color = jobColor;
                    }
                    if (scaffoldRens[p.z,i,i2] != null)
                    {
                        Color sColor = scaffoldRens[p.z, i, i2].color;
                        sColor.a = 1;
                        scaffoldRens[p.z, i, i2].color = sColor;
                    }
                }
                // This loop sits inside the x loop, so each meeple's setTransparency runs once per
                // x row of the grid, not just once.
                for (int i2=0;i2<meeple.meeps.Count;i2++)
                {
                    meeple.meeps[i2].setTransparency();
                }
            }
            // Floors below, nearest first. Alpha is 1 - distance·m, where m is 0.1, or 0.4 while
            // placingType is 2. With m = 0.1, three floors down gives 0.7 and twelve floors down
            // gives -0.2, which is clamped to 0.05.
            for (int i = p.z - 1; i > -1; i--)
            {

                float m = 0.1f;
                if (placingType==2)
                {
                    m = 0.4f;
                }
                float c = 1-((p.z-i) * m);
                // When placingType is 2, values below 0.2 are raised to 0.2. Two floors down gives
                // 1 - 0.8 = 0.2, and three floors down gives -0.2, raised to 0.2. From ten floors
                // down, c is -3 or less, so the range test fails and the 0.05 floor applies
                // instead.
                if (placingType==2 && c<0.2f && c>-3)
                {
                    c = 0.2f;
                }
                if (c < 0.05f)
                {
                    c = 0.05f;
                }
                for (int i2 = 0; i2 < tileRens.GetLength(1); i2++)
                {
                    for (int i3 = 0; i3 < tileRens.GetLength(2); i3++)
                    {
                        Color col = new Color(1, 1, 1, c);
                        // viewSettingBot 1 forces lower floors fully opaque and 2 hides them,
                        // whatever the distance fade computed.
                        if (viewSettingBot == 1)
                        {
                            col = new Color(1, 1, 1, 1);
                        }
                        else if (viewSettingBot == 2)
                        {
                            col = new Color(1, 1, 1, 0);
                        }
                        // Only cells with a cell id or an item id are recoloured. Empty cells keep
                        // whatever colour they had.
                        if (cellID[i, i2, i3] != 0 || itemID[i, i2, i3] != 0)
                        {
                            if (tileRens[i, i2, i3] != null)
                            {
                                tileRens[i, i2, i3].color = col;
                                roofRens[i, i2, i3].color = col;
                            }
                            if (itemRens[i, i2, i3] != null)
                            {
                                itemRens[i, i2, i3].color = col;
                            }
                        }
                        if (jobTiles[i,i2,i3]!=null)
                        {
                                Color jobColor = jobRens[i, i2, i3].color;
                                // Job tiles below keep their tint with alpha 0.4 - 0.05·distance,
                                // so two floors down is 0.3. The view setting may then replace
                                // this with 1 or 0.
                                jobColor.a = 0.4f-((p.z - i) * 0.05f);
                            if (viewSettingBot == 1)
                            {
                                jobColor = jobRens[i, i2, i3].color;
                                jobColor.a = 1;
                            }
                            else if (viewSettingBot == 2)
                            {
                                jobColor = jobRens[i, i2, i3].color;
                                jobColor.a = 0;
                            }
                            jobRens[i, i2, i3].color = jobColor;

                        }
                        //This updates the transparency of the scaffolding.
                        if (scaffoldRens[i,i2,i3]!=null)
                        {
                            Color scaffoldCol = scaffoldRens[i, i2, i3].color;
                            // Scaffolding below fades more slowly than tiles, at 1 - 0.05·distance
                            // with no clamp. Four floors down gives 0.8.
                            scaffoldCol.a = 1-((p.z - i) * 0.05f);
                            if (viewSettingBot == 1)
                            {
                                scaffoldCol = scaffoldRens[i, i2, i3].color;
                                scaffoldCol.a = 1;
                            }
                            else if (viewSettingBot == 2)
                            {
                                scaffoldCol = scaffoldRens[i, i2, i3].color;
                                scaffoldCol.a = 0;
                            }
                            scaffoldRens[i, i2, i3].color = scaffoldCol;
                        }
                    }
                }
            }
            // Floors above start faint at 0.25 - distance·m, with a floor of 0.025. With m = 0.1,
            // one floor up is 0.15 and three up is -0.05, raised to 0.025.
            for (int i = p.z+1; i < tileRens.GetLength(0); i++)
            {

                float m = 0.1f;
                if (placingType == 2)
                {
                    m = 0.4f;
                }
                float c = 0.25f - ((i-p.z) * m);
                // While placingType is 2, upper floors up to eight away are held at 0.2. One floor
                // up gives 0.25 - 0.4 = -0.15, which becomes 0.2 and so is brighter than the
                // normal 0.15. Nine floors up gives -3.35, which fails the range test and drops to
                // 0.025.
                if (placingType == 2 && c < 0.2f && c > -3)
                {
                    c = 0.2f;
                }
                if (c < 0.025f)
                {
                    c = 0.025f;
                }
                for (int i2 = 0; i2 < tileRens.GetLength(1); i2++)
                {
                    for (int i3 = 0; i3 < tileRens.GetLength(2); i3++)
                    {
                        Color col = new Color(1, 1, 1, c);
                        // viewSettingTop plays the same role for upper floors that viewSettingBot
                        // plays below: 1 means opaque and 2 means hidden.
                        if (viewSettingTop == 1)
                        {
                            col = new Color(1, 1, 1, 1);
                        }
                        else if (viewSettingTop == 2)
                        {
                            col = new Color(1, 1, 1, 0);
                        }
                        if (cellID[i, i2, i3] != 0 || itemID[i,i2,i3]!=0)
                        {
                            if (tileRens[i, i2, i3] != null)
                            {
                                tileRens[i, i2, i3].color = col;
                                roofRens[i, i2, i3].color = col;
                            }
                            if (itemRens[i, i2, i3] != null)
                            {
                                itemRens[i, i2, i3].color = col;
                            }
                        }
                        if (jobTiles[i,i2,i3]!=null)
                        {
                            Color jobColor = jobRens[i, i2, i3].color;
                            // Upper job tiles use the same 0.4 - 0.05·distance as lower ones, so a
                            // job tile one floor up or down shows at 0.35.
                            jobColor.a = 0.4f - ((i - p.z) * 0.05f);
                            if (viewSettingTop == 1)
                            {
                                jobColor = jobRens[i, i2, i3].color;
                                jobColor.a = 1;
                            }
                            else if (viewSettingTop == 2)
                            {
                                jobColor = jobRens[i, i2, i3].color;
                                jobColor.a = 0;
                            }
                            jobRens[i, i2, i3].color = jobColor;
                        }
                        if (scaffoldRens[i, i2, i3] != null)
                        {
                            Color scaffoldCol = scaffoldRens[i, i2, i3].color;
                            // Upper scaffolding starts at 0.3 - 0.05·distance, so one floor up
                            // gives 0.25. There is no lower clamp.
                            scaffoldCol.a = 0.3f-((i - p.z) * 0.05f);
                            if (viewSettingTop == 1)
                            {
                                scaffoldCol = scaffoldRens[i, i2, i3].color;
                                scaffoldCol.a = 1f;
                            }
                            else if (viewSettingTop == 2)
                            {
                                scaffoldCol = scaffoldRens[i, i2, i3].color;
                                scaffoldCol.a = 0;
                            }
                            scaffoldRens[i, i2, i3].color = scaffoldCol;
                        }
                    }
                }
            }
            // Ships are restyled after the floors so their alpha uses the new p.z.
            // setTraderTransparency skips ships that are null or inactive.
            for (int i=0;i<trader.ships.Count;i++)
            {
                setTraderTransparency(i);
            }
            AudioHandler.UpdateMeepleVolume();
        }
    }
    /// <summary>
    /// Restyles a single item with the same distance formulas as changeLayer for its floor. It
    /// applies no viewSetting override and no 0.05 or 0.025 minimum, and it skips coordinates
    /// outside the grid.
    /// </summary>
    void setItemTransparency(cord pos)
    {
        if (cellInRange(pos))
        {
            if (itemRens[pos.z, pos.x, pos.y] != null)
            {
                Color col = Color.white;
                if (pos.z > p.z)
                {
                    int lay = pos.z - p.z;

                    // Items above use a step of 0.05 per floor rather than m. Two floors up gives
                    // 0.25 - 0.1 = 0.15.
                    col.a = 0.25f - (lay * 0.05f);
                }
                else if (pos.z < p.z)
                {
                    int lay = p.z - pos.z;
                    float m = 0.1f; 
                    if (placingType==2)
                    {
                        m = 0.4f;
                    }
                    // Items below follow changeLayer's formula. With placingType 2, one floor down
                    // gives 0.6 and three floors down gives -0.2, raised to 0.2.
                    float c = 1-(lay * m);
                    if (placingType == 2 && c < 0.2f && c > -3)
                    {
                        c = 0.2f;
                    }
                    col.a = c;
                }
                itemRens[pos.z, pos.x, pos.y].color = col;
            }
        }
    }
    /// <summary>
    /// Same fade rules as setItemTransparency, applied to the tile renderer only. The roof renderer
    /// at that cell is not touched.
    /// </summary>
    void setCellTransparency(cord pos)
    {
        if (cellInRange(pos))
        {
            if (tileRens[pos.z, pos.x, pos.y] != null)
            {
                Color col = Color.white;
                if (pos.z > p.z)
                {
                    int lay = pos.z - p.z;

                    col.a = 0.25f - (lay * 0.05f);
                }
                else if (pos.z < p.z)
                {
                    int lay = p.z - pos.z;
                    float m = 0.1f;
                    if (placingType == 2)
                    {
                        m = 0.4f;
                    }
                    float c = 1-(lay * m);
                    if (placingType == 2 && c < 0.2f && c > -3)
                    {
                        c = 0.2f;
                    }
                    col.a = c;
                }
                tileRens[pos.z, pos.x, pos.y].color = col;
            }
        }
    }
    /// <summary>
    /// Ship alpha drops 0.2 per floor of difference from p.z, and ships above lose another 0.2. A
    /// ship two floors up gets 1 - 0.4 - 0.2 = 0.4, and one two floors down gets 0.6. Both the
    /// sprite and the animation renderer receive the same colour.
    /// </summary>
    public void setTraderTransparency(int ship)
    {
        if (ship < trader.ships.Count && trader.ships[ship]!=null && trader.ships[ship].gameObject.activeSelf)
        { 
            Color col = Color.white;
            if (p.z!=trader.ships[ship].zlevel)
            {
                col.a -= (Mathf.Abs((p.z-trader.ships[ship].zlevel))*0.2f);
            }
            if (p.z<trader.ships[ship].zlevel)
            {
                col.a-=0.2f;
                // The view overrides are checked after the distance fade, so they always win for
                // ships above or below.
                if (viewSettingTop==1)
                {
                    col.a = 1;
                }
                else if (viewSettingTop==2)
                {
                    col.a = 0;
                }
            }
            else if (p.z>trader.ships[ship].zlevel)
            {
                if (viewSettingBot == 1)
                {
                    col.a = 1;
                }
                else if (viewSettingBot == 2)
                {
                    col.a = 0;
                }
            }
            trader.ships[ship].ren.color = col;
            trader.ships[ship].animren.color = col;
        }
    }
    /// <summary>
    /// Here z is the floor and x, y the cell on it, which is why the array is indexed as
    /// [z, x, y]. Both the tile and roof renderers must exist at that cell.
    /// </summary>
    void setTileTransparency(int x,int y,int z)
    {
        // Unlike setCellTransparency, floors above fade by 0.1 per floor (one up gives 0.15),
        // placingType is ignored, and viewSetting overrides apply.
        if (z > p.z)
        {
            Color col = new Color(1f, 1f, 1f, 0.25f - ((z - p.z) * 0.1f));
            if (viewSettingTop == 1)
            {
                col = new Color(1, 1, 1, 1);
            }
            else if (viewSettingTop == 2)
            {
                col = new Color(1, 1, 1, 0);
            }
            tileRens[z, x, y].color = col;
            roofRens[z, x, y].color = col;
        }
        else if (z < p.z)
        {
            // Floors below use 1 - 0.1·distance with no clamp, so eleven floors down gives a
            // negative alpha unless a view setting replaces it.
            Color col = new Color(1f, 1f, 1f, 1f - ((p.z - z) * 0.1f));
            if (viewSettingBot == 1)
            {
                col = new Color(1, 1, 1, 1);
            }
            else if (viewSettingBot == 2)
            {
                col = new Color(1, 1, 1, 0);
            }
            tileRens[z, x, y].color = col;
            roofRens[z, x, y].color = col;
        }
        else if (z == p.z)
        {
            tileRens[z, x, y].color = Color.white;
            roofRens[z, x, y].color = Color.white;
        }
    }
    /// <summary>
    /// Writes a new cell id at [z, x, y]. An id of -1 stores 0 but flags the change as building: no
    /// refund, no breach-flag resets, and updateCell is called with false.
    /// </summary>
    void CommissionCellChange(int x, int y, int z, int newCell)
    {
        bool isBuiliding = false;
        if (newCell==-1)
        {
            newCell = 0;
            isBuiliding = true;
        }
        // The old id is read before it is overwritten, because the refund and the circuit checks
        // below need it.
        int oldCellID = cellID[z, x, y];
        cellID[z, x, y] = newCell;
        // Only old ids 1 to 4 give a refund. For each inventory slot, the tileRecipes amount for
        // that id is passed to inventory.editItem.
        if (newCell == 0 && oldCellID != 0 && oldCellID < 5 && !isBuiliding)
        {
            for (int i = 0; i < inventory.inv.Length; i++)
            {
                inventory.editItem(i, builderUI.tileRecipes[oldCellID, i]);
            }
        }
        //These two lines make sure that when you kill or replace a conductive or powered tile, the entire network is recalculated.
        if (builderUI.powerProducingTile.Contains(oldCellID) || builderUI.conductableTile.Contains(oldCellID))
        {
            // The cord is built as (x, y, z), while the arrays are indexed [z, x, y].
            removeCellFromCircuit(new cord(x,y,z));
        }
        // splitRoom takes each part's share of the air while the cell still counts in its room,
        // then checks the cell itself and its six neighbours, including up and down, to see
        // whether the room has come apart.
        if (newCell==0 && roomID[z,x,y]!=0)
        {
            cord[] c1 = new cord[7];
            cord c = new cord(x, y, z);
            c1[0] = new cord(c, 0, 0, 0);
            c1[1] = new cord(c, 1, 0, 0);
            c1[2] = new cord(c, -1, 0, 0);
            c1[3] = new cord(c, 0, 1, 0);
            c1[4] = new cord(c, 0, -1, 0);
            c1[5] = new cord(c, 0, 0, 1);
            c1[6] = new cord(c, 0, 0, -1);
            splitRoom(c1);
        }
        else if (!loading && builderUI.interiorTiles.Contains(cellID[z, x, y]))
        {
            #region Tutorial Tasking
            // During tutorial step 42, each interior placement of cell id 1 adds to sub7. Once
            // sub7 exceeds 3, step 42 is advanced.
            if (tutorial.doingTutorial)
            {
                if (tutorial.progress==42)
                {
                    if (newCell==1)
                    {
                        tutorial.sub7++;
                        if (tutorial.sub7>3)
                        {
                            tutorial.self.addProgressDelayed(42);
                        }
                    }
                }
            }
            #endregion
            // A new interior cell (not during loading) looks for rooms among its four neighbours
            // on the same floor. It also looks up or down, but only when both this cell and the
            // cell on that other floor are climbable.
            cord c = new cord(x, y, z);
            List<cord> relevantCords = new List<cord>();
            List<int> numbersToCheck = new List<int>();
            relevantCords.Add(new cord(c, 1, 0, 0));
            relevantCords.Add(new cord(c, -1, 0, 0));
            relevantCords.Add(new cord(c, 0, 1, 0));
            relevantCords.Add(new cord(c, 0, -1, 0));
            if (builderUI.climableTiles.Contains(newCell))
            {
                // The vertical neighbours are bounds-checked here because cellID is read directly.
                // The horizontal ones are checked by cellInRange in the loop below.
                if (c.z + 1 < cellID.GetLength(0) && builderUI.climableTiles.Contains(cellID[c.z + 1, c.x, c.y]))
                {
                    //For upper levels
                    relevantCords.Add(new cord(c, 0, 0, 1));
                }
                if (c.z > 0 && builderUI.climableTiles.Contains(cellID[c.z - 1, c.x, c.y]))
                {
                    //For lower levels
                    relevantCords.Add(new cord(c, 0, 0, -1));
                }
            }
            // Collects each distinct non-zero room id around the cell, where 0 means no room.
            // Unless this is a building change, it also clears the breach flag on every in-range
            // neighbour.
            for (int i = 0; i < relevantCords.Count; i++)
            {
                if (cellInRange(relevantCords[i]))
                {
                    if (!numbersToCheck.Contains(roomID[relevantCords[i].z, relevantCords[i].x, relevantCords[i].y]))
                    {
                        if (roomID[relevantCords[i].z, relevantCords[i].x, relevantCords[i].y] != 0)
                        {
                            numbersToCheck.Add(roomID[relevantCords[i].z, relevantCords[i].x, relevantCords[i].y]);
                        }
                    }
                    if (!isBuiliding)
                    {
                        breachedTile[relevantCords[i].z, relevantCords[i].x, relevantCords[i].y] = false;
                    }
                }
            }
            int roomIndex = 0;
            // No room next to the cell, so a new room is made holding only it. Index 0 is kept as
            // a blank entry, because roomID 0 means no room. rooms, roomOxygen, roomIsRecreational
            // and roomIsBreached grow together and must stay index-aligned.
            if (numbersToCheck.Count == 0)
            {
                if (rooms.Count == 0)
                {
                    rooms.Add(new List<cord>());
                    roomOxygen.Add(0);
                    roomIsRecreational.Add(false);
                    roomIsBreached.Add(false);
                }
                rooms.Add(new List<cord>());
                roomOxygen.Add(0);
                roomIsRecreational.Add(false);
                roomIsBreached.Add(false);
                rooms[rooms.Count - 1].Add(c);
                roomID[c.z, c.x, c.y] = rooms.Count - 1;
            }
            else
            {
                // The cell joins the first room found, and every other touching room is merged
                // into it. If the neighbours are in rooms 3 and 5, the cell goes to room 3 and
                // mergeRooms(3, 5) follows.
                addCellToRoom(c, numbersToCheck[0]);
                roomIndex = numbersToCheck[0];
                if (numbersToCheck.Count > 1)
                {
                    for (int i = 1; i < numbersToCheck.Count; i++)
                    {
                        mergeRooms(numbersToCheck[0], numbersToCheck[i]);
                    }
                }
            }
            // The cell's own breach flag is cleared. The room is marked unbreached only if none of
            // its cells is still flagged.
            if (!isBuiliding)
            {
                breachedTile[z, x, y] = false;
                bool breacheable = true;
                for (int i = 0; i < rooms[roomIndex].Count; i++)
                {
                    if (breachedTile[rooms[roomIndex][i].z, rooms[roomIndex][i].x, rooms[roomIndex][i].y] == true)
                    {
                        breacheable = false;
                        break;
                    }
                }
                if (breacheable)
                {
                    roomIsBreached[roomIndex] = false;
                }
            }
        }
        // updateCell gets true for an ordinary change and false for a clear made during building.
        if (!isBuiliding)
        {
            updateCell(x, y, z, true);
        }
        else
        {
            updateCell(x, y, z, false);
        }
    }
    /// <summary>
    /// Writes an item id and rotation at [z, x, y]. An id of -1 clears the cell as a building step,
    /// with no refund. Top-level calls pass firstCall true. The recursive calls for the extra cells
    /// of a multi-cell item pass false, so they never recurse again.
    /// </summary>
    void CommissionItemChange(int x, int y, int z, int newItem, int rot, bool firstCall = true)
    {
       
        bool recTileAffected = false;
        bool isBuilding = false;
        int oldItemID = itemID[z, x, y];
        if (newItem==-1)
        {
            newItem = 0;
            isBuilding = true;
        }
        #region Tutorial Tasking
        // Tutorial counters are advanced by the id being placed, before anything else happens. A
        // removal passes id 0, so none of them match.
        if (tutorial.doingTutorial)
        {
            if (newItem == 4)
            {
                tutorial.sub5++;
            }
            if (newItem == 5)
            {
                tutorial.sub6++;
            }
            if (tutorial.sub5 > 0 && tutorial.sub6 > 1)
            {
                tutorial.self.addProgressDelayed(36);
            }
            if (newItem==16)
            {
                tutorial.self.addProgressDelayed(5);
            }
            if (newItem==21)
            {
                tutorial.self.addProgressDelayed(10);
            }
            if (newItem == 18)
            {
                // Placing item 18 during the tutorial sets renown to exactly 110 before step 46
                // advances.
                builderUI.renown = 110;
                tutorial.self.addProgressDelayed(46);
            }
            if (tutorial.progress == 24 && newItem == 2)
            {
                tutorial.self.addProgressDelayed(24);
            }
            if (tutorial.progress==14)
            {
                if (newItem==2)
                {
                    tutorial.sub1 += 1;
                }
                else if (newItem==7)
                {
                    tutorial.sub1 += 1;
                }
                if (tutorial.sub1>=2)
                {
                    tutorial.self.addProgressDelayed(14);
                }
            }
            if (newItem == 6)
            {
                tutorial.sub3++;
            }
            if (tutorial.sub3 > 1)
            {
                tutorial.self.addProgressDelayed(21);
            }
        }
        #endregion
        // Item 3 is turned half a circle when placed outside loading: rot 3 becomes 5, then 1.
        // Loaded rotations are used as stored.
        if (newItem==3 && !loading)
        {
            rot += 2;
            if (rot>3)
            {
                rot -= 4;
            }
        }
        // Removing an existing item. Unless building, each recipe amount is scaled by 0.8 and
        // truncated, so 7 becomes 5 before it reaches inventory.editItem.
        if (newItem == 0 && itemID[z, x, y] > 0)
        {
            //Add resources to player inventory, decreased by 20%
            if (!isBuilding)
            {
                for (int i = 0; i < inventory.inv.Length; i++)
                {
                    inventory.editItem(i, (int)(builderUI.itemRecipes[itemID[z, x, y], i] * 0.80f));
                }
            }
            // Removing item 23, 24 or 25 cancels the first role-6 job found at this cell.
            if (itemID[z, x, y] == 23 || itemID[z, x, y] == 24 || itemID[z, x, y] == 25)
            {
                for (int i = 0; i < meeple.jobs.Count; i++)
                {
                    if (meeple.jobs[i].role == 6 && cord.same(meeple.jobs[i].pos, new cord(x, y, z)))
                    {
                        meeple.cancelTask(i);
                        break;
                    }
                }
            }
            if (builderUI.shieldGenerator.Contains(itemID[z,x,y]))
            {
                shieldGenerators.Remove(new cord(x, y, z));
                // Shield capacity is recomputed as 100 per generator still listed, so two left
                // gives 200.
                shieldPowerMax = shieldGenerators.Count * 100;
            }
            // stationValue goes down by the item's status value here and goes up by the same table
            // on placement further down.
            playerBuilder.stationValue -= builderUI.itemStatusValue[itemID[z, x, y]];
            if (itemID[z,x,y]==14 || itemID[z,x,y]==15)
            {
                cord c = new cord(x, y, z);
                for (int i=0;i<builderUI.refineries.Count;i++)
                {
                    if (cord.same(c, builderUI.refineries[i]))
                    {
                        builderUI.refineries.RemoveAt(i);
                        break;
                    }
                }
            }
            if (builderUI.sleepableFurniture.Contains(itemID[z, x, y]))
            {
                cord c = new cord(x, y, z);
                if (beds.Contains(c))
                {
                    // beds and privateBed are parallel lists, so both lose the same index.
                    int i = beds.IndexOf(c);
                    beds.RemoveAt(i);
                    privateBed.RemoveAt(i);
                }
            }
            if (builderUI.seatFurniture.Contains(itemID[z, x, y]))
            {
                cord c = new cord(x, y, z);
                if (seating.Contains(c))
                {
                    seating.Remove(c);
                }
            }
            if (builderUI.suitableFurniture.Contains(itemID[z, x, y]))
            {
                cord c = new cord(x, y, z);
                if (suits.Contains(c))
                {
                    suits.Remove(c);
                }
            }
            if (builderUI.deskFurniture.Contains(itemID[z, x, y]))
            {
                cord c = new cord(x, y, z);
                if (desks.Contains(c))
                {
                    desks.Remove(c);
                }
            }
            if (itemID[z,x,y]==26 || itemID[z,x,y]==27)
            {
                cord c = new cord(x, y, z);
                for (int i=0;i<builderUI.researchers.Count;i++)
                {
                    if (cord.same(c,builderUI.researchers[i]))
                    {
                        builderUI.researchers.RemoveAt(i);
                        break;
                    }
                }
            }
            // Removing item 2, unless building, sets a flag that makes updateCell run after the
            // new id is written.
            if (itemID[z,x,y]==2 && !isBuilding)
            {
                recTileAffected = true;
            }
            if (itemID[z,x,y]==3)
            {
                // airlocks and tradeDock are parallel, so the dock entry is removed at the
                // airlock's index.
                int a = airlocks.IndexOf(new cord(x, y, z));
                airlocks.RemoveAt(a);
                tradeDock.RemoveAt(a);
            }
            // Removing item 1 writes the new id at once and then scans the cell and its four
            // same-floor neighbours. The first non-zero room becomes the target and any other room
            // is merged into it: neighbours in rooms 2 and 4 give mergeRooms(2, 4).
            if (itemID[z,x,y]==1)
            {
                itemID[z, x, y] = newItem;
                cord[] c = new cord[5];
                cord c1 = new cord(x, y, z);
                c[0] = new cord(c1, 0, 0, 0);
                c[1] = new cord(c1, 1, 0, 0);
                c[2] = new cord(c1, -1, 0, 0);
                c[3] = new cord(c1, 0, 1, 0);
                c[4] = new cord(c1, 0, -1, 0);
                int motheroom = 0;
                for (int i = 0; i < c.Length; i++)
                {
                    if (cellInRange(c[i]) && roomID[c[i].z, c[i].x, c[i].y] != 0)
                    {
                        if (motheroom == 0)
                        {
                            motheroom = roomID[c[i].z, c[i].x, c[i].y];
                        }
                        else if (roomID[c[i].z, c[i].x, c[i].y] != motheroom)
                        {
                            mergeRooms(motheroom, roomID[c[i].z, c[i].x, c[i].y]);
                        }
                    }
                }
            }
            // Clears the extra cells of a multi-cell item, using its stored rotation.
            // getBlockedIDs returns eight slots, where -1 means unused. Slots 0 to 7 map to
            // offsets (x+1,y-1), (x+1,y), (x+1,y+1), (x,y-1), (x,y+1), (x-1,y-1), (x-1,y),
            // (x-1,y+1). Item 1 has already been overwritten above, so this test fails for it.
            if (firstCall == true && itemID[z, x, y] > 0)
            {
                int[] ids = furniture.getBlockedIDs(itemID[z, x, y], itemRotation[z, x, y]);
                for (int i = 0; i < ids.Length; i++)
                {
                    if (ids[i] != -1)
                    {
                        if (i == 0)
                        {
                            CommissionItemChange(x + 1, y - 1, z, 0, rot, false);
                        }
                        else if (i == 1)
                        {
                            CommissionItemChange(x + 1, y + 0, z, 0, rot, false);
                        }
                        else if (i == 2)
                        {
                            CommissionItemChange(x + 1, y + 1, z, 0, rot, false);
                        }
                        else if (i == 3)
                        {
                            CommissionItemChange(x + 0, y - 1, z, 0, rot, false);
                        }
                        else if (i == 4)
                        {
                            CommissionItemChange(x + 0, y + 1, z, 0, rot, false);
                        }
                        else if (i == 5)
                        {
                            CommissionItemChange(x - 1, y - 1, z, 0, rot, false);
                        }
                        else if (i == 6)
                        {
                            CommissionItemChange(x - 1, y + 0, z, 0, rot, false);
                        }
                        else if (i == 7)
                        {
                            CommissionItemChange(x - 1, y + 1, z, 0, rot, false);
                        }
                    }
                }
            }
        }
        // Items 8 and 12 count as storage whether placed or removed. The storage refresh runs
        // once, near the end.
        bool storageAffected = false;
        // The new item is registered only while the cell still reads empty here, which is the case
        // when placing onto an empty cell.
        if (itemID[z, x, y] == 0)
        {
            if (newItem == 8 || newItem == 12)
            {
                storageAffected = true;
            }
            if (newItem == 14 || newItem == 15)
            {
                builderUI.refineries.Add(new cord(x, y, z));
            }
            if (newItem==26 || newItem==27)
            {
                builderUI.researchers.Add(new cord(x, y, z));
            }
            if (builderUI.shieldGenerator.Contains(newItem))
            {
                cord c = new cord(x, y, z);
                shieldGenerators.Add(c);
                shieldPowerMax = shieldGenerators.Count * 100;
                // Each new generator gets its own shieldGenerator coroutine, started with its
                // cord.
                StartCoroutine(shieldGenerator(c));
            }
            playerBuilder.stationValue += builderUI.itemStatusValue[newItem];
        }
        // Placing a multi-cell item writes each blocked id into the neighbouring cell with the
        // same rotation, using the same slot-to-offset order as removal. Loading skips this step.
        if (firstCall && newItem > 0 && !loading)
        {
            int[] ids = furniture.getBlockedIDs(newItem, rot);
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] != -1)
                {
                    if (i == 0)
                    {
                        CommissionItemChange(x + 1, y - 1, z, ids[i], rot, false);
                    }
                    else if (i == 1)
                    {
                        CommissionItemChange(x + 1, y + 0, z, ids[i], rot, false);
                    }
                    else if (i == 2)
                    {
                        CommissionItemChange(x + 1, y + 1, z, ids[i], rot, false);
                    }
                    else if (i == 3)
                    {
                        CommissionItemChange(x + 0, y - 1, z, ids[i], rot, false);
                    }
                    else if (i == 4)
                    {
                        CommissionItemChange(x + 0, y + 1, z, ids[i], rot, false);
                    }
                    else if (i == 5)
                    {
                        CommissionItemChange(x - 1, y - 1, z, ids[i], rot, false);
                    }
                    else if (i == 6)
                    {
                        CommissionItemChange(x - 1, y + 0, z, ids[i], rot, false);
                    }
                    else if (i == 7)
                    {
                        CommissionItemChange(x - 1, y + 1, z, ids[i], rot, false);
                    }
                }
            }
        }
        // The id and rotation are written only after the recursive calls, so the neighbouring
        // cells are already set when updateItem redraws this one.
        itemID[z, x, y] = newItem;
        itemRotation[z, x, y] = rot;
        updateItem(x, y, z);
        if (recTileAffected)
        {
            updateCell(x, y, z, true);
        }
        // Network cleanup uses the old id, since itemID now holds 0. Ordinary power, high-energy
        // and fuel networks are each handled separately.
        if (newItem==0 && oldItemID>0)
        {
            if (oldItemID==8 || oldItemID==12)
            {
                storageAffected = true;
            }
            if (builderUI.powerFurniture.Contains(oldItemID) || builderUI.conductableFurniture.Contains(oldItemID))
            {
                removeCellFromCircuit(new cord(x, y, z));
            }
            if (builderUI.highEnergyFurniture.Contains(oldItemID))
            {
                removeCellFromHighCircuit(new cord(x, y, z));
            }
            if (builderUI.fuelfurniture.Contains(oldItemID))
            {
                removeCellFromFuelLine(new cord(x, y, z));
            }
        }
        if (storageAffected)
        {
            inventory.self.updateStorage();
        }
        // Placing item 21 redraws any item-1 cells at x+1 and y+1 through updateItem.
        if (newItem==21)
        {
            cord c = new cord(x+1, y, z);
            if (cellInRange(c) && itemID[c.z,c.x,c.y]==1)
            {
                updateItem(c.x, c.y, c.z);
            }
            c = new cord(x, y + 1, z);
            if (cellInRange(c) && itemID[c.z, c.x, c.y] == 1)
            {
                updateItem(c.x, c.y, c.z);
            }
        }
        // Item 23 gets a role-6 job at its cell only if none is already listed there and the game
        // is not loading.
        if(newItem==23)
        {
            bool a = false;
            for (int i=0;i<meeple.jobs.Count;i++)
            {
                if (meeple.jobs[i].role==6 && cord.same(meeple.jobs[i].pos,new cord(x,y,z)))
                {
                    a = true;
                }
            }
            if (!a && newItem==23 && !loading)
            {
                meeple.jobs.Add(new job(new cord(x, y, z), 6, 2, 24, 1, 0));
            }
        }
        // A seat, a table or item 22 marks the first room whose cord list holds this cell as
        // recreational. Removing one does not clear the flag.
        if (builderUI.seatFurniture.Contains(newItem) || builderUI.tableFurniture.Contains(newItem) || newItem==22)
        {
            cord c = new cord(x, y, z);
            for (int i=0;i<rooms.Count;i++)
            {
                if (rooms[i].Contains(c))
                {
                    roomIsRecreational[i] = true;
                    break;
                }
            }
        }
        if (builderUI.seatFurniture.Contains(newItem))
        {
            seating.Add(new cord(x, y, z));
        }
        if (builderUI.suitableFurniture.Contains(newItem))
        {
            suits.Add(new cord(x, y, z));
        }
        // Every new bed is added to privateBed as false, keeping the two lists the same length.
        if (builderUI.sleepableFurniture.Contains(newItem))
        {
            beds.Add(new cord(x, y, z));
            privateBed.Add(false);
        }
        if (builderUI.deskFurniture.Contains(newItem))
        {
            desks.Add(new cord(x, y, z));
        }
        // Item 25 adds a role-6 job on every placement outside loading, without the duplicate
        // check that item 23 uses.
        if (newItem==25 && !loading)
        {
            meeple.jobs.Add(new job(new cord(x, y, z), 6, 2, 25, 1, 0));
        }
        // Placing item 1 in a room may split it, so the cell and its six neighbours are checked
        // again.
        if (newItem==1 && !loading && roomID[z, x, y] != 0)
        {
            cord[] c1 = new cord[7];
            cord c = new cord(x, y, z);
            c1[0] = new cord(c, 0, 0, 0);
            c1[1] = new cord(c, 1, 0, 0);
            c1[2] = new cord(c, -1, 0, 0);
            c1[3] = new cord(c, 0, 1, 0);
            c1[4] = new cord(c, 0, -1, 0);
            c1[5] = new cord(c, 0, 0, 1);
            c1[6] = new cord(c, 0, 0, -1);
            splitRoom(c1);
        }
    }
}
