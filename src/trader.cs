/*
 * Schedules trade ships at airlocks designated as trade docks and moves each one in, holds it
 * docked, and sends it out again. traderClock waits a delay that shrinks with renown, picks a
 * random free dock that passes isDockable, and starts traderRoutine. traderRoutine takes an
 * inactive ship from the static pool or creates one, rolls its stock and recruits, and drives it
 * through 1700 progress steps. loadTrader rebuilds saved ships and replays the same steps.
 * usedAirlocks is filled by both and skipped when picking docks, and docking pays 50 credits and 1
 * renown and runs rankCheck.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class trader : MonoBehaviour {

	public GameObject traderPrefab;
	public Sprite[] traderSprites;

	/// <summary>
	/// Pool of ship components shared across visits; inactive entries are reused, and a ship's
	/// index here is what setTraderTransparency receives.
	/// </summary>
	public static List<tradeShip> ships = new List<tradeShip>();
	public static trader self;

	/// <summary>
	/// Airlocks with a ship assigned, added when a visit starts and removed when its ship is
	/// hidden.
	/// </summary>
	public List<cord> usedAirlocks = new List<cord>();

    void Awake()
    {
        self = this;
    }

    // Use this for initialization
    void Start () {
        StartCoroutine(traderClock());
    }


    /// <summary>
    /// Tests the line one cell outward from the airlock's wall, from 4 cells before to 4 after it
    /// along the wall, on its own z-level and the levels above and below; any nonzero cellID fails.
    /// Example: rotation 0 at (10,20,1) checks x 11, y 16..24, z 0..2. The j loop makes the 7 strip
    /// cells reach 9 positions, with inner ones tested several times. For a rotation outside 0-3
    /// both axis steps are 0, so only the airlock's own x,y is tested.
    /// </summary>
    public static bool isDockable(cord pos)
    {
        int rot = playerBuilder.itemRotation[pos.z, pos.x, pos.y];

        int xdir = 0;
        int ydir = 0;
        int mult = -1;
        if (rot == 0 || rot == 2)
        {
            ydir = 1;
            if (rot == 0)
            {
                mult = 1;
            }
        }
        else if (rot == 1 || rot == 3)
        {
            xdir = 1;
            if (rot == 3)
            {
                mult = 1;
            }
        }

        // Strip cells run from -3 to +3 along the airlock's wall axis, each shifted one cell
        // outward by mult.
        cord[] cells = new cord[7];
        cells[0] = new cord(pos.x + mult * ydir, pos.y + mult * xdir, pos.z);
        cells[4] = new cord(pos.x + xdir + mult * ydir, pos.y + ydir + mult * xdir, pos.z);
        cells[1] = new cord(pos.x - xdir + mult * ydir, pos.y - ydir + mult * xdir, pos.z);
        cells[2] = new cord(pos.x - 2 * xdir + mult * ydir, pos.y - 2 * ydir + mult * xdir, pos.z);
        cells[3] = new cord(pos.x - 3 * xdir + mult * ydir, pos.y - 3 * ydir + mult * xdir, pos.z);
        cells[5] = new cord(pos.x + 2 * xdir + mult * ydir, pos.y + 2 * ydir + mult * xdir, pos.z);
        cells[6] = new cord(pos.x + 3 * xdir + mult * ydir, pos.y + 3 * ydir + mult * xdir, pos.z);

        for (int i = -1; i < 2; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                for (int k = 0; k < 7; k++)
                {
                    if (playerBuilder.cellID[cells[k].z + i, cells[k].x + j * xdir, cells[k].y + j * ydir] != 0)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }


    /// <summary>
    /// Same scan as isDockable, but it collects every occupied cell as (x, y, z) instead of
    /// stopping at the first. Because the j shifts overlap, one cell can be added up to three
    /// times: the airlock-row cell comes from k=0 with j=0, k=4 with j=-1 and k=1 with j=+1.
    /// </summary>
    public static List<cord> getCellsBlockingDock(cord pos)
    {
        List<cord> blocked = new List<cord>();

        int rot = playerBuilder.itemRotation[pos.z, pos.x, pos.y];

        int xdir = 0;
        int ydir = 0;
        int mult = -1;
        if (rot == 0 || rot == 2)
        {
            ydir = 1;
            if (rot == 0)
            {
                mult = 1;
            }
        }
        else if (rot == 1 || rot == 3)
        {
            xdir = 1;
            if (rot == 3)
            {
                mult = 1;
            }
        }

        cord[] cells = new cord[7];
        cells[0] = new cord(pos.x + mult * ydir, pos.y + mult * xdir, pos.z);
        cells[4] = new cord(pos.x + xdir + mult * ydir, pos.y + ydir + mult * xdir, pos.z);
        cells[1] = new cord(pos.x - xdir + mult * ydir, pos.y - ydir + mult * xdir, pos.z);
        cells[2] = new cord(pos.x - 2 * xdir + mult * ydir, pos.y - 2 * ydir + mult * xdir, pos.z);
        cells[3] = new cord(pos.x - 3 * xdir + mult * ydir, pos.y - 3 * ydir + mult * xdir, pos.z);
        cells[5] = new cord(pos.x + 2 * xdir + mult * ydir, pos.y + 2 * ydir + mult * xdir, pos.z);
        cells[6] = new cord(pos.x + 3 * xdir + mult * ydir, pos.y + 3 * ydir + mult * xdir, pos.z);

        for (int i = -1; i < 2; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                for (int k = 0; k < 7; k++)
                {
                    if (playerBuilder.cellID[cells[k].z + i, cells[k].x + j * xdir, cells[k].y + j * ydir] != 0)
                    {
                        blocked.Add(new cord(cells[k].x + j * xdir, cells[k].y + j * ydir, cells[k].z + i));
                    }
                }
            }
        }
        return blocked;
    }


    /// <summary>
    /// One immediate dock pick, like a traderClock tick but without the delay or rescheduling, so
    /// it can add a ship alongside the clock's.
    /// </summary>
    public void forceNewtrader()
    {
        // Quick skip when nothing is designated; tradeDock is read by airlock index, so it needs
        // at least airlocks.Count entries.
        if (playerBuilder.tradeDock.Contains(true))
        {
            List<cord> open = new List<cord>();
            for (int i = 0; i < playerBuilder.airlocks.Count; i++)
            {
                if (playerBuilder.tradeDock[i] && !usedAirlocks.Contains(playerBuilder.airlocks[i]) && isDockable(playerBuilder.airlocks[i]))
                {
                    open.Add(playerBuilder.airlocks[i]);
                }
                else if (playerBuilder.tradeDock[i] && !isDockable(playerBuilder.airlocks[i]))
                {
                    playerBuilder.tradeDock[i] = false;
                    runTimeLog.self.log("Trade dock blocked - undesignated it for trading", playerBuilder.airlocks[i]);
                }
            }
            if (open.Count != 0)
            {
                // Int Random.Range excludes the upper bound, so each open dock is equally likely;
                // one ship starts per call.
                StartCoroutine(traderRoutine(open[Random.Range(0, open.Count)]));
            }
        }
    }




    /// <summary>
    /// Delay is 80 s minus 0.06 s per renown, floored at 10 s. Renown 500 gives 50 s, and from
    /// renown 1167 (9.98 s) the floor applies.
    /// </summary>
    IEnumerator traderClock()
    {
        float waitTime = 80f - builderUI.renown * 0.06f;
        if (waitTime < 10)
        {
            waitTime = 10f;
        }

        yield return new WaitForSeconds(waitTime);
        if (playerBuilder.tradeDock.Contains(true))
        {
            List<cord> open = new List<cord>();
            for (int i = 0; i < playerBuilder.airlocks.Count; i++)
            {
                if (playerBuilder.tradeDock[i] && !usedAirlocks.Contains(playerBuilder.airlocks[i]) && isDockable(playerBuilder.airlocks[i]))
                {
                    open.Add(playerBuilder.airlocks[i]);
                }
                else if (playerBuilder.tradeDock[i] && !isDockable(playerBuilder.airlocks[i]))
                {
                    // Reached also by a designated dock that is in use, so any designated airlock
                    // failing isDockable is undesignated and logged, even with a ship at it.
                    playerBuilder.tradeDock[i] = false;
                    runTimeLog.self.log("Trade dock blocked - undesignated it for trading", playerBuilder.airlocks[i]);
                }
            }
            if (open.Count != 0)
            {
                StartCoroutine(traderRoutine(open[Random.Range(0, open.Count)]));
            }
        }
        // A fresh coroutine recomputes the delay from current renown; this one then ends.
        StartCoroutine(traderClock());
    }


    /// <summary>
    /// Half turn: 0 to 2, 1 to 3, 2 to 0, 3 to 1; values outside 0-3 come back unchanged.
    /// </summary>
    int flipRotation(int rotation)
    {
        if (rotation > -1 && rotation < 4)
        {
            rotation = rotation + 2;
            if (rotation == 4)
            {
                rotation = 0;
            }
            if (rotation == 5)
            {
                rotation = 1;
            }
        }

        return rotation;
    }

    public void loadTradeShips()
    {
        // Empties the pool so it holds only the ships rebuilt from save data.
        ships.Clear();
        StartCoroutine(loadingTradeShips());
    }

    IEnumerator loadingTradeShips()
    {
        for (int i = 0; i < dataController.data.shipPos.Count; i++)
        {
            // Each loadTrader adds its ship and takes its index before it first yields, so indices
            // cannot mix although the coroutines overlap.
            StartCoroutine(loadTrader(i));
            yield return null;
        }
    }

    /// <summary>
    /// Rebuilds saved ship loadID and replays its visit from step 0. Waits are skipped below the
    /// saved step, so within one frame the ship reaches its saved position, then it continues in
    /// real time. Rotation, side, sprite, stock, recruits and credits come from save data instead
    /// of being rolled. The airlock is taken without the checks traderClock applies.
    /// </summary>
    IEnumerator loadTrader(int loadID)
    {
        cord pos = new cord(dataController.data.shipPos[loadID]);
        usedAirlocks.Add(pos);
        // Unchanged before the check below, so a new ship is always instantiated rather than
        // reused.
        int selShip = -1;
        bool offsideTrader = dataController.data.shipOffside[loadID];
        int rotation = dataController.data.shipRotation[loadID];

        int xm = 0;
        int xd = 0;
        int ym = 0;
        int yd = 0;
        if (rotation == 0 || rotation == 2)
        {
            if (offsideTrader)
            {
                ym = -1;
            }
            else
            {
                ym = 1;
            }
            if (rotation == 0)
            {
                xd = xd + 1;
            }
            else
            {
                xd = xd - 1;
            }
        }
        else if (rotation == 1 || rotation == 3)
        {
            if (offsideTrader)
            {
                xm = -1;
            }
            else
            {
                xm = 1;
            }
            if (rotation == 3)
            {
                yd = yd + 1;
            }
            else
            {
                yd = yd - 1;
            }
        }



        Vector3 targetpos = playerBuilder.getCellPosition(pos.x + xd, pos.y + yd, pos.z);
        Vector3 approachPos = playerBuilder.getCellPosition(pos.x - 64 * xm, pos.y - 64 * ym, pos.z);
        Vector3 exitPos = playerBuilder.getCellPosition(pos.x + 64 * xm, pos.y + 64 * ym, pos.z);


        if(selShip == -1)
        {
            GameObject ship = Instantiate(traderPrefab, approachPos, Quaternion.identity);
            ships.Add(ship.GetComponent<tradeShip>());
            selShip = ships.Count - 1;
        }
        ships[selShip].transform.position = approachPos;
        ships[selShip].gameObject.SetActive(true);
        StartCoroutine(fadeIn(ships[selShip].ren));
        // Docked depth is the z of the cell two steps outward, lowered by 0.006; approachPos keeps
        // the airlock's z until step 620.
        targetpos.z = playerBuilder.getCellPosition(pos.x + xd * 2, pos.y + yd * 2, pos.z).z - 0.006f;




        ships[selShip].zlevel = pos.z;
        ships[selShip].airlock = pos;


        // Facing flips half a turn for a non-offside ship at rotation 0 or 1 or an offside one at
        // 2 or 3; e.g. rotation 0 not offside gives 2, rotation 3 offside gives 1.
        int animrotation = rotation;
        if ((!offsideTrader && rotation < 2) || (offsideTrader && rotation > 1))
        {
            animrotation = flipRotation(rotation);
        }
        // The saved sprite index is used as is, unlike traderRoutine, which works out design * 4 +
        // animrotation.
        int id = dataController.data.shipSprite[loadID];
        ships[selShip].ren.sprite = traderSprites[id];

        //Get resources
        ships[selShip].res = new int[16];
        for (int i = 0; i < 16; i++)
        {
            // Each ship saved 16 resources after those of the ships before it.
            ships[selShip].res[i] = dataController.data.shipResources[loadID * 16 + i];
        }

        // Saved recruits are stored flat in ship order, so this ship's first one follows the
        // earlier counts: with shipRecruits 3, 5, 2, ship 2 reads entries 8 and 9.
        int meepCount = 0;
        for (int i = 0; i < loadID; i++)
        {
            meepCount = meepCount + dataController.data.shipRecruits[i];
        }

        for (int i = 0; i < dataController.data.shipRecruits[loadID]; i++)
        {
            ships[selShip].meepName.Add(dataController.data.shipMeepNames[meepCount + i]);
            ships[selShip].meepRole.Add(dataController.data.shipMeepRoles[meepCount + i]);
        }

        ships[selShip].credits = dataController.data.shipCredits[loadID];
        ships[selShip].progress = 0;

        int savedProgress = dataController.data.shipProgress[loadID];


        ships[selShip].rotation = rotation;
        ships[selShip].offside = offsideTrader;
        ships[selShip].spriteID = id;

        float xper = (targetpos.x - approachPos.x) / 64;
        float yper = (targetpos.y - approachPos.y) / 64;


        ships[selShip].anim.gameObject.SetActive(true);
        ships[selShip].anim.SetInteger("rotation", animrotation);

        while (ships[selShip].progress < 1700)
        {
            if (ships[selShip].progress == 620)
            {
                approachPos.z = targetpos.z + 0.01f;
            }
            else if (ships[selShip].progress == 720)
            {
                approachPos.z = targetpos.z;
            }
            else if (ships[selShip].progress == 800)
            {
                // A reloaded ship saved at step 800 or later was paid when it first docked.
                if (savedProgress < 800)
                {
                    builderUI.self.showCreditIcon(pos);
                    builderUI.credits = builderUI.credits + 50;
                    builderUI.renown = builderUI.renown + 1;
                    rankCheck(ships[selShip]);
                }

                if (tutorial.doingTutorial)
                {
                    tutorial.self.addProgress(27);
                }
                // Set on replay as well, so a ship saved while docked can trade again.
                ships[selShip].canTrade = true;
                ships[selShip].anim.gameObject.SetActive(false);
            }
            else if (ships[selShip].progress == 899)
            {
                ships[selShip].canTrade = false;

                ships[selShip].anim.gameObject.SetActive(true);
                ships[selShip].anim.SetInteger("rotation", animrotation);
                // Departure reuses xper/yper as 1/64 of the path from dock to exit: 15 + 4 + 57
                // units covers 76, carrying the ship past exitPos.
                xper = (exitPos.x - targetpos.x) / 64;
                yper = (exitPos.y - targetpos.y) / 64;
            }
            else if (ships[selShip].progress == 1530)
            {
                StartCoroutine(fadeOut(ships[selShip].ren));
            }


            if (ships[selShip].progress < 800)
            {
                if (ships[selShip].progress < 570)
                {
                    approachPos.x = approachPos.x + xper / 10;
                    approachPos.y = approachPos.y + yper / 10;
                }
                else if (ships[selShip].progress < 650)
                {
                    approachPos.x = approachPos.x + xper / 20;
                    approachPos.y = approachPos.y + yper / 20;
                }
                else
                {
                    approachPos.x = approachPos.x + xper / 50;
                    approachPos.y = approachPos.y + yper / 50;
                }
                ships[selShip].transform.position = approachPos;
                // Steps before the saved one don't yield, which fast-forwards the replay.
                if (ships[selShip].progress >= savedProgress)
                {
                    yield return new WaitForSeconds(0.025f);
                }
            }
            else if (ships[selShip].progress < 900)
            {
                // A ship saved while docked resumes with only its remaining 1 s waits: saved at
                // 850, it stays about 50 s more.
                if (ships[selShip].progress >= savedProgress)
                {
                    yield return new WaitForSeconds(1f);
                }
            }
            else
            {
                if (ships[selShip].progress < 1050)
                {
                    targetpos.x = targetpos.x + xper / 40;
                    targetpos.y = targetpos.y + yper / 40;
                }
                else if (ships[selShip].progress < 1130)
                {
                    targetpos.x = targetpos.x + xper / 20;
                    targetpos.y = targetpos.y + yper / 20;
                }
                else
                {
                    targetpos.x = targetpos.x + xper / 10;
                    targetpos.y = targetpos.y + yper / 10;
                }

                ships[selShip].transform.position = targetpos;
                if (ships[selShip].progress >= savedProgress)
                {
                    yield return new WaitForSeconds(0.025f);
                }
            }
            ships[selShip].progress++;
        }



        // Deactivating returns the ship to the pool for traderRoutine.
        ships[selShip].gameObject.SetActive(false);
        // Frees the airlock for the next visit.
        usedAirlocks.Remove(pos);
    }



    /// <summary>
    /// Runs a new visit at pos: it reserves the airlock, takes the first inactive pooled ship or
    /// creates one, and rolls sprite, stock, recruits and credits. The 1700 steps then take about
    /// 20 s in, 100 s docked and 20 s out, from 800 × 0.025 s, 100 × 1 s and 800 × 0.025 s.
    /// </summary>
    IEnumerator traderRoutine(cord pos)
    {
        usedAirlocks.Add(pos);
        int selShip = -1;


        bool offsideTrader = Random.Range(0, 2) == 0;

        for (int i = 0; i < ships.Count; i++)
        {
            if (!ships[i].gameObject.activeSelf)
            {
                selShip = i;
                break;
            }
        }

        int rotation = playerBuilder.itemRotation[pos.z, pos.x, pos.y];

        int xm = 0;
        int xd = 0;
        int ym = 0;
        int yd = 0;
        // xd/yd step one cell outward to the docking cell, on the side isDockable tests; xm/ym set
        // travel along the wall, reversed when offside. Example: rotation 0, not offside, airlock
        // (10,20): dock cell (11,20), approach from (10,-44), exit toward (10,84).
        if (rotation == 0 || rotation == 2)
        {
            if (offsideTrader)
            {
                ym = -1;
            }
            else
            {
                ym = 1;
            }
            if (rotation == 0)
            {
                xd = xd + 1;
            }
            else
            {
                xd = xd - 1;
            }
        }
        else if (rotation == 1 || rotation == 3)
        {
            if (offsideTrader)
            {
                xm = -1;
            }
            else
            {
                xm = 1;
            }
            if (rotation == 3)
            {
                yd = yd + 1;
            }
            else
            {
                yd = yd - 1;
            }
        }


        Vector3 targetpos = playerBuilder.getCellPosition(pos.x + xd, pos.y + yd, pos.z);
        Vector3 approachPos = playerBuilder.getCellPosition(pos.x - 64 * xm, pos.y - 64 * ym, pos.z);
        Vector3 exitPos = playerBuilder.getCellPosition(pos.x + 64 * xm, pos.y + 64 * ym, pos.z);

        targetpos.z = playerBuilder.getCellPosition(pos.x + xd * 2, pos.y + yd * 2, pos.z).z - 0.006f;


        if (selShip == -1)
        {
            GameObject ship = Instantiate(traderPrefab, approachPos, Quaternion.identity);
            ships.Add(ship.GetComponent<tradeShip>());
            selShip = ships.Count - 1;
        }
        ships[selShip].transform.position = approachPos;
        // fadeIn runs on this trader, not the ship, so it starts before activation; its first step
        // already sets alpha 0.02.
        StartCoroutine(fadeIn(ships[selShip].ren));
        ships[selShip].gameObject.SetActive(true);

        playerBuilder.self.setTraderTransparency(selShip);


        ships[selShip].zlevel = pos.z;
        ships[selShip].airlock = pos;
        




        // traderSprites holds four facings per design, so id = design × 4 + facing: 12 sprites
        // give designs 0-2, and design 2 with facing 1 is sprite 9.
        int design = Random.Range(0, traderSprites.Length / 4);
        int animrotation = rotation;

        if ((!offsideTrader && rotation < 2) || (offsideTrader && rotation > 1))
        {
            animrotation = flipRotation(rotation);
        }
        int id = design * 4 + animrotation;
        ships[selShip].ren.sprite = traderSprites[id];

        //Get resources
        ships[selShip].res = new int[16];
        for (int i = 0; i < 16; i++)
        {
            // A roll of 260-319 minus 20 per index, clamped at 0: resource 0 gets 260-319,
            // resource 13 gets 0-59 and resource 15 gets 0-19.
            int stock = Random.Range(260, 320) - i * 20;
            if (stock < 0)
            {
                stock = 0;
            }
            ships[selShip].res[i] = stock;
        }

        ships[selShip].meepName.Clear();
        ships[selShip].meepRole.Clear();
        List<int> avail = new List<int>();
        // Roles 1-6 are offered when they need no research (-1) or it is done; role 7, the one
        // rankCheck counts, is never offered.
        for (int i = 1; i < 8; i++)
        {
            if (i != 7)
            {
                if (builderUI.meepleTechRequired[i] == -1)
                {
                    avail.Add(i);
                }
                else if (builderUI.research[builderUI.meepleTechRequired[i]])
                {
                    avail.Add(i);
                }
            }
        }

        // 4 to 9 recruits; in the tutorial before progress 35 the loop stops after one recruit
        // with role 5.
        int count = Random.Range(4, 10);
        for (int i = 0; i < count; i++)
        {
            if (tutorial.doingTutorial && i == 0 && tutorial.progress < 35)
            {
                ships[selShip].meepName.Add(builderUI.self.randomName());
                ships[selShip].meepRole.Add(5);
                break;
            }
            ships[selShip].meepName.Add(builderUI.self.randomName());
            ships[selShip].meepRole.Add(avail[Random.Range(0, avail.Count)]);
        }
        ships[selShip].credits = Random.Range(150, 600);

        ships[selShip].progress = 0;
        playerBuilder.self.setTraderTransparency(selShip);

        ships[selShip].rotation = rotation;
        ships[selShip].offside = offsideTrader;
        ships[selShip].spriteID = id;

        // One sixty-fourth of the approach-to-dock vector. Steps cover 570 × 1/10 + 80 × 1/20 +
        // 150 × 1/50 = 57 + 4 + 3 = 64, so the ship lands exactly on targetpos at step 800.
        float xper = (targetpos.x - approachPos.x) / 64;
        float yper = (targetpos.y - approachPos.y) / 64;


        ships[selShip].anim.gameObject.SetActive(true);
        ships[selShip].anim.SetInteger("rotation", animrotation);

        while (ships[selShip].progress < 1700)
        {
            if (ships[selShip].progress == 620)
            {
                // The ship's z is raised 0.01 above docked depth at 620 and matches it from 720.
                approachPos.z = targetpos.z + 0.01f;
            }
            else if (ships[selShip].progress == 720)
            {
                approachPos.z = targetpos.z;
            }
            else if (ships[selShip].progress == 800)
            {
                builderUI.self.showCreditIcon(pos);
                builderUI.credits = builderUI.credits + 50;
                builderUI.renown = builderUI.renown + 1;
                rankCheck(ships[selShip]);

                if (tutorial.doingTutorial)
                {
                    tutorial.self.addProgress(27);
                }
                ships[selShip].canTrade = true;
                ships[selShip].anim.gameObject.SetActive(false);
            }
            else if (ships[selShip].progress == 899)
            {
                // Trading ends before departure, and step 899 still waits 1 s, so the trade window
                // is steps 800-898, about 99 s.
                ships[selShip].canTrade = false;

                ships[selShip].anim.gameObject.SetActive(true);
                ships[selShip].anim.SetInteger("rotation", animrotation);
                xper = (exitPos.x - targetpos.x) / 64;
                yper = (exitPos.y - targetpos.y) / 64;
            }
            else if (ships[selShip].progress == 1530)
            {
                // The fade takes 1 s while steps 1530-1699 take about 4.25 s, so the ship is
                // invisible before it is hidden.
                StartCoroutine(fadeOut(ships[selShip].ren));
            }




            if (ships[selShip].progress < 800)
            {
                if (ships[selShip].progress < 570)
                {
                    approachPos.x = approachPos.x + xper / 10;
                    approachPos.y = approachPos.y + yper / 10;
                }
                else if (ships[selShip].progress < 650)
                {
                    approachPos.x = approachPos.x + xper / 20;
                    approachPos.y = approachPos.y + yper / 20;
                }
                else
                {
                    approachPos.x = approachPos.x + xper / 50;
                    approachPos.y = approachPos.y + yper / 50;
                }
                ships[selShip].transform.position = approachPos;
                yield return new WaitForSeconds(0.025f);
            }
            else if (ships[selShip].progress < 900)
            {
                yield return new WaitForSeconds(1f);
            }
            else
            {
                // Departure covers 150 × 1/40 + 80 × 1/20 + 570 × 1/10 = 3.75 + 4 + 57 = 64.75
                // sixty-fourths of the dock-to-exit path, ending slightly past exitPos.
                if (ships[selShip].progress < 1050)
                {
                    targetpos.x = targetpos.x + xper / 40;
                    targetpos.y = targetpos.y + yper / 40;
                }
                else if (ships[selShip].progress < 1130)
                {
                    targetpos.x = targetpos.x + xper / 20;
                    targetpos.y = targetpos.y + yper / 20;
                }
                else
                {
                    targetpos.x = targetpos.x + xper / 10;
                    targetpos.y = targetpos.y + yper / 10;
                }

                ships[selShip].transform.position = targetpos;
                yield return new WaitForSeconds(0.025f);
            }
            ships[selShip].progress++;
        }




        ships[selShip].gameObject.SetActive(false);
        usedAirlocks.Remove(pos);
    }

    /// <summary>
    /// Raises alpha from 0 by 0.02 per frame over 50 frames, so its length follows frame rate,
    /// unlike fadeOut; it also resets any tint to white.
    /// </summary>
    IEnumerator fadeIn(SpriteRenderer ren)
    {
        Color color = Color.white;
        color.a = 0f;

        for(int i = 0; i < 50; i++)
        {
            color.a = color.a + 0.02f;
            ren.color = color;
            yield return 1;
        }
    }

    /// <summary>
    /// Lowers alpha from 1 by 0.02 every 0.02 s, reaching about 0 after 1 s.
    /// </summary>
    IEnumerator fadeOut(SpriteRenderer ren)
    {
        Color color = Color.white;

        for (int i = 0; i < 50; i++)
        {
            color.a = color.a - 0.02f;
            ren.color = color;
            yield return new WaitForSeconds(0.02f);
        }
    }


    /// <summary>
    /// Counts role-7 meeps and spawns one officer when the renown rank exceeds that count; it runs
    /// once per paid docking. Example: ranks 10, 30, 60 with renown 35 give rank 2, so one role-7
    /// meep means a spawn and two mean none.
    /// </summary>
    void rankCheck(tradeShip ship)
    {
        int ensigns = 0;
        for (int i = 0; i < meeple.meeps.Count; i++)
        {
            if (meeple.meeps[i].role == 7)
            {
                ensigns++;
            }
        }
        int rank = builderUI.ranks.Length;
        for (int i = 0; i < builderUI.ranks.Length; i++)
        {
            // Rank is the index of the first threshold above renown; renown at or past every
            // threshold gives the top rank, ranks.Length.
            if (builderUI.renown < builderUI.ranks[i])
            {
                rank = i;
                break;
            }
        }


        if (rank > ensigns)
        {
            builderUI.self.spawnOfficer(ship);
        }
    }










}
