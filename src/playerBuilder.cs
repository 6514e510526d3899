/*
 * Runs the player's build view. Start copies UI references from builderUI. Each Update does
 * nothing while loading, while a menu is open or while a bug report is in progress; otherwise it
 * handles camera zoom, pan, layer changes and cell-follow, shows hover tooltips, and turns clicks
 * and drags into cell, furniture, salvage and cancel actions. Those actions either write the grids
 * and call CommissionCellChange/CommissionItemChange directly, or, with jobTasking on, go to
 * addJob. The coroutines meteorClock and meteorDoom reschedule themselves, switching meteor
 * showers on and off and dropping meteors into room cells.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public partial class playerBuilder : MonoBehaviour {

    /// <summary>
    /// Copied from builderUI.self in Start, so it is only set once this component has started.
    /// </summary>
    public static Transform firstCellOrigin;

    public GameObject highlighter;
    public GameObject[] highlighters;
    /// <summary>
    /// Renderers cached in Start from highlighter and each entry of highlighters, index for index,
    /// so later code can skip GetComponent calls.
    /// </summary>
    SpriteRenderer highlighterRen;
    SpriteRenderer[] highlighterRens;
    public GameObject grid;
    public Text txt;
    public GameObject loadingScreen, UIgroup;
    public Text loadingText;
    public GameObject tilePrefabs, furniturePrefab, jobGridPrefab, meeplePrefab, powericonPrefab;
    public static int stationValue;
    public static RuntimeAnimatorController[] anims;
    public static RuntimeAnimatorController bulkheadWired;
    public Sprite normalSelector, workSelector, workSelectorItem, salvageSelector, cancelSelector;
    public Color assignedColor, idleColor, suspendedColor;

    /// <summary>
    /// Tooltip panels and their labels are taken from builderUI.self in Start rather than set in
    /// the inspector, so builderUI.self must already be assigned by then.
    /// </summary>
    GameObject roomInfo, powerInfo, shieldInfo, fuelInfo, highPowerInfo, rotateInfo;
    Text roomOxygentxt, roomPowertxt, shieldInfotxt, fuelInfotxt, highPowertxt;

    /// <summary>
    /// Hover indices into rooms and the power, high-power and fuel arrays; -1 means nothing is
    /// hovered, which hides the matching tooltip in Update.
    /// </summary>
    int hoveringOnRoom = -1;
    int hoveringOnCircuit = -1;
    int hoveringOnHighCircuit = -1;
    int hoveringOnFuelLine = -1;
    public float lastSpeed = 1;

    /// <summary>
    /// p is the hovered cell as (x, y, z layer); the layer keys keep z within 0..31.
    /// </summary>
    public cord p, lastp, actualp;
    public int currentRoom, currentCircuit, currentHighCircuit, currentFuelLine;
    /// <summary>
    /// Cell handled by the last click or drag step; a held button only acts again once p differs
    /// from it, so one cell is not reprocessed every frame.
    /// </summary>
    int lastx, lasty, lastz;
    List<cord> adjacents = new List<cord>{};
    public int placingNumber, placingType;
    /// <summary>
    /// Furniture rotation in 0..3, stepped by the rotate key and wrapped back to 0 after 3.
    /// </summary>
    int rotation;
    /// <summary>
    /// Set on the first click of a stroke: true means the drag paints, false means it erases, so
    /// the whole stroke keeps the click's choice.
    /// </summary>
    bool placing = true;
    /// <summary>
    /// When true, build, salvage and erase actions are queued through addJob; when false they
    /// change the grids at once and the test keys in Update are active.
    /// </summary>
    public bool jobTasking = true;

    bool moveCameraUp = false;
    bool moveCameraDown = false;
    bool moveCameraLeft = false;
    bool moveCameraRight = false;

    public bool camFollow;
    public int camFollowID;

    float starInc = 0.001f;
    int movedAmount, repairFlashCount;
    /// <summary>
    /// Counts Update frames without scrolling; at 40 a zoom snap is considered.
    /// </summary>
    int camTick;
    /// <summary>
    /// The running zoom-snap coroutine, or null when none runs; a new snap only starts while it is
    /// null.
    /// </summary>
    IEnumerator camBlend;
    /// <summary>
    /// Per-frame zoom step read by cameraBlend on every frame; scrolling sets it to 0, which
    /// freezes a running snap without stopping the coroutine.
    /// </summary>
    float camBlendInc;
    Vector3 lastMousePos;

    /// <summary>
    /// While true, Update does nothing.
    /// </summary>
    public bool loading = true;
    bool buildable;

    List<cord> asteroid = new List<cord>{};

    public bool showingAsteroid;
    public int asteroidType;

    /// <summary>
    /// True during a meteor shower; it keeps meteorDoom rescheduling itself.
    /// </summary>
    bool meteorShower;
    /// <summary>
    /// Seconds counted by meteorClock, reset to 0 when a shower ends.
    /// </summary>
    public int meteorTimer;
    GameObject meteorText;

    /// <summary>
    /// Instance reference assigned in Awake, so other scripts can use it from their Start onward.
    /// </summary>
    public static playerBuilder self;

    void Awake() {
        self = this;
    }

    /// <summary>
    /// Caches UI references, shows the loading screen, sets the time scale to 1 before calling
    /// builderUI's toggleSpeed, loads animators, and starts both coroutines.
    /// </summary>
    void Start () {
        grid = builderUI.self.grid;
        txt = builderUI.self.xyzText;
        roomInfo = builderUI.self.roomInfo;
        powerInfo = builderUI.self.powerInfo;
        shieldInfo = builderUI.self.shieldInfo;
        fuelInfo = builderUI.self.fuelInfo;
        highPowerInfo = builderUI.self.highPowerInfo;
        rotateInfo = builderUI.self.rotateInfo;
        roomOxygentxt = builderUI.self.roomOxygentxt;
        roomPowertxt = builderUI.self.roomPowertxt;
        highPowertxt = builderUI.self.highPowertxt;
        shieldInfotxt = builderUI.self.shieldInfotxt;
        fuelInfotxt = builderUI.self.fuelInfotxt;
        meteorText = builderUI.self.meteorText;
        highlighterRen = highlighter.GetComponent<SpriteRenderer> ();
        highlighterRens = new SpriteRenderer[highlighters.Length];
        for (int i = 0; i < highlighters.Length; i++) {
            highlighterRens[i] = highlighters[i].GetComponent<SpriteRenderer> ();
        }
        firstCellOrigin = builderUI.self.firstCellOrigin;
        loadingScreen.SetActive(true);
        Time.timeScale = 1;
        builderUI.self.toggleSpeed();
        loadAnimators();
        // When player.receiving is set the load is not started here; startLoadSequence is public
        // and can run it later.
        if (!player.receiving) {
            startLoadSequence();
        }
        // Both coroutines start even while loading, so the meteor timer counts from the first
        // second.
        StartCoroutine(circuitPowerCheck());
        StartCoroutine(meteorClock());
    }

    public void startLoadSequence() {
        // Points dataController.playing at dataController.data, then starts reading the save with
        // the current local time passed in.
        dataController.playing = dataController.data;
        StartCoroutine(readGameSave(System.DateTime.Now));
    }

    /// <summary>
    /// Waits one second, advances the timer, then starts a fresh copy of itself, so it ticks once
    /// per second for as long as this component runs.
    /// </summary>
    IEnumerator meteorClock() {
        yield return new WaitForSeconds(1f);
        meteorTimer++;
        // The start threshold falls by 200 per rank and the end threshold by 195, so showers grow
        // longer with rank. At rank 1 a shower starts at 4001 s and ends at 4031 s, lasting about
        // 30 s; at rank 3 the bounds are 3600 and 3640, about 40 s.
        if (!meteorShower && meteorTimer > 4000-((builderUI.rank-1)*200)) {
            meteorShower = true;
            StartCoroutine(meteorDoom());
            meteorText.SetActive(true);
        } else if (meteorShower && meteorTimer > 4030-((builderUI.rank-1)*195)) {
            meteorTimer = 0;
            meteorShower = false;
            meteorText.SetActive(false);
        }
        StartCoroutine(meteorClock());
        // Renown is refreshed on every tick, whether or not the shower state changed.
        builderUI.self.updateRenown();
    }

    /// <summary>
    /// Drops one meteor, waits 0.5 to 2.5 s, and repeats while meteorShower stays true.
    /// </summary>
    IEnumerator meteorDoom() {
        if (rooms.Count > 0) {
            // Random.Range with ints excludes the upper bound, so this picks any valid room index.
            int selectedRoom = Random.Range(0, rooms.Count);
            // An empty room is swapped for a uniformly chosen non-empty one. If every room is
            // empty, selectedRoom stays empty and the check below skips the spawn.
            if (rooms[selectedRoom].Count == 0) {
                List<int> roomSpots = new List<int>{};
                for (int room = 0; room < rooms.Count; room++) {
                    if (rooms[room].Count > 0) {
                        roomSpots.Add(room);
                    }
                }
                if (roomSpots.Count > 0) {
                    selectedRoom = roomSpots[Random.Range(0, roomSpots.Count)];
                }
            }
            if (rooms[selectedRoom].Count > 0) {
                int selectedCell = Random.Range(0, rooms[selectedRoom].Count);
                // The spawn cord is a copy of the chosen cell, where the meteor lands.
                cord spot = new cord(rooms[selectedRoom][selectedCell], 0, 0, 0);
                builderUI.self.spawnMeteor(spot);
            }
        }
        yield return new WaitForSeconds(Random.Range(0.5f, 2.5f));
        if (meteorShower) {
            StartCoroutine(meteorDoom());
        }
    }

    /// <summary>
    /// Places the camera over the followed meeple. The z is -11 minus its layer, so layer 2 gives
    /// -13; the view layer is switched when the meeple is on another one.
    /// </summary>
    public void camUpdate() {
        if (camFollow && camFollowID < meeple.meeps.Count) {
            Vector3 curPos = meeple.meeps[camFollowID].transform.position;
            curPos.z = -11 + -1 * meeple.meeps[camFollowID].p.z;
            Camera.main.transform.position = curPos;
            if (meeple.meeps[camFollowID].p.z != p.z) {
                setLayer(meeple.meeps[camFollowID].p.z);
            }
        }
    }

    IEnumerator cameraBlend(float ideal) {
        // Splits the gap to the target size into 60 equal frame steps. From 5.4 toward 6 that is
        // 0.01 per frame.
        camBlendInc = (ideal - Camera.main.orthographicSize)/60;
        for (int i = 0; i < 60; i++) {
            Camera.main.orthographicSize += camBlendInc;
            yield return null;
        }
        // Clearing the reference lets Update start the next snap.
        camBlend = null;
    }

    void Update () {
        if (!gameUI.menuOpen && !loading && !(bugReporter.reporting)) {
            // At tutorial step 24 rotation is forced to 1 on every frame.
            if (tutorial.doingTutorial) {
                if (tutorial.progress == 24) {
                    rotation = 1;
                }
            }
            // camera
            if (camFollow && camFollowID >= meeple.meeps.Count) {
                camFollow = false;
            }
            if (camFollow && camFollowID < meeple.meeps.Count) {
                if (meeple.meeps[camFollowID].p.z != p.z) {
                    setLayer(meeple.meeps[camFollowID].p.z);
                }
            }
            float moveX = 0;
            float moveY = 0;
            // Zoom and zoom snapping only respond while the pointer is off the UI.
            if (!builderUI.onUI) {
                if (Input.GetAxisRaw("Scroll") != 0) {
                    camTick = 0;
                    camBlendInc = 0;
                    // The axis is negated, so its sign sets whether the orthographic size grows or
                    // shrinks. The size is clamped to 3..24. At 23.5 a step of +2 is cut to 0.5,
                    // ending at 24; at or beyond a limit, steps further out are set to 0.
                    float scroll = Input.GetAxisRaw("Scroll")*-1;
                    if (Camera.main.orthographicSize <= 3) {
                        if (scroll < 0) {
                            scroll = 0;
                        }
                        Camera.main.orthographicSize = 3;
                    } else if (Camera.main.orthographicSize >= 24) {
                        if (scroll > 0) {
                            scroll = 0;
                        }
                        Camera.main.orthographicSize = 24;
                    } else if (scroll > 0) {
                        if (24-Camera.main.orthographicSize < scroll) {
                            scroll = 24-Camera.main.orthographicSize;
                        }
                    } else if (scroll < 0) {
                        if (3-Camera.main.orthographicSize > scroll) {
                            scroll = 3-Camera.main.orthographicSize;
                        }
                    }
                    Camera.main.orthographicSize += scroll;
                } else if (camBlend == null) {
                    camTick++;
                    if (camTick >= 40) {
                        camTick = 0;
                        if (Camera.main.orthographicSize > 3 && Camera.main.orthographicSize < 4.2f) {
                            camBlend = cameraBlend(3f);
                        } else if (Camera.main.orthographicSize > 4.8f && Camera.main.orthographicSize < 7.2f) {
                            camBlend = cameraBlend(6f);
                        } else if (Camera.main.orthographicSize > 7.5f && Camera.main.orthographicSize < 9.5f) {
                            camBlend = cameraBlend(9f);
                        } else if (Camera.main.orthographicSize > 10.5f && Camera.main.orthographicSize < 13.5f) {
                            camBlend = cameraBlend(12f);
                        } else if (Camera.main.orthographicSize > 14.5f && Camera.main.orthographicSize < 17.5f) {
                            camBlend = cameraBlend(16f);
                        } else if (Camera.main.orthographicSize > 20 && Camera.main.orthographicSize < 24) {
                            camBlend = cameraBlend(24f);
                        }
                        if (camBlend != null) {
                            StartCoroutine(camBlend);
                        }
                    }
                }
            }
            if (Input.GetKeyDown(KeyCode.O)) {
                UIgroup.SetActive(!UIgroup.activeSelf);
            }

            // Layer keys step p.z within 0..31. They end camera follow even when already at the
            // limit.
            if(Input.GetKeyDown(options.downLayer) || Input.GetKeyDown(options.secondarydownLayer)) {
                if (p.z > 0) {
                    changeLayer(-1);
                }
                camFollow = false;
            } else if(Input.GetKeyDown(options.upLayer) || Input.GetKeyDown(options.secondaryupLayer)) {
                if (p.z < 31) {
                    changeLayer(1);
                }
                camFollow = false;
            }

            // move camera by touch screen or mouse
            if (Input.GetKeyDown(KeyCode.Mouse2)) {
                lastMousePos = Input.mousePosition;
            }

            // Middle-button drag moves the camera against the pointer's motion. A 50-pixel drag at
            // sensitivity 1 shifts it 5 units.
            if (Input.GetKey(KeyCode.Mouse2)) {
                moveX += (lastMousePos.x - Input.mousePosition.x)*0.1f*options.cameraSensitivity;
                moveY += (lastMousePos.y - Input.mousePosition.y)*0.1f*options.cameraSensitivity;
                lastMousePos = Input.mousePosition;
            }

            // Movement keys and the moveCamera flags add to the same totals as the drag, and each
            // ends camera follow.
            if(moveCameraUp || Input.GetKey(options.moveUp) || Input.GetKey(options.secondarymoveUp)) {
                moveY += options.cameraSensitivity;
                camFollow = false;
            }
            if(moveCameraDown || Input.GetKey(options.moveDown) || Input.GetKey(options.secondarymoveDown)) {
                moveY -= options.cameraSensitivity;
                camFollow = false;
            }
            if(moveCameraLeft || Input.GetKey(options.moveLeft) || Input.GetKey(options.secondarymoveLeft)) {
                moveX -= options.cameraSensitivity;
                camFollow = false;
            }
            if(moveCameraRight || Input.GetKey(options.moveRight) || Input.GetKey(options.secondarymoveRight)) {
                moveX += options.cameraSensitivity;
                camFollow = false;
            }

            if (moveX != 0 || moveY != 0) {
                Vector3 newPos = Camera.main.transform.position;
                // shift slows camera
                if (Input.GetKey(KeyCode.LeftShift)|| Input.GetKey(KeyCode.RightShift)) {
                    moveX /= 2;
                    moveY /= 2;
                }
                newPos.x += moveX;
                newPos.y += moveY;
                Camera.main.transform.position = newPos;
            }

            if (Input.GetKeyDown(options.toggleTradeAirlock)) {
                toggleTradeDock();
            }
            if(Input.GetKeyDown(options.homeKey)) {
                // The home key centres the view on a fixed cell without flashing it and ends
                // follow.
                goToCord(new cord(31, 31, 15), false);
                camFollow = false;
            }

            // Each hover tooltip shows only with nothing selected for placing, the pointer off the
            // UI and no trade in progress; it follows the mouse, and is hidden once those
            // conditions fail.
            if (hoveringOnCircuit != -1 && placingNumber == 0 && placingType == 0 && !builderUI.onUI && !tradeShip.trading) {
                powerInfo.transform.position = Input.mousePosition;
                roomPowertxt.text = circuitPower[hoveringOnCircuit].ToString() + " / " + maxPower[hoveringOnCircuit].ToString() + " k/w";
                powerInfo.SetActive(true);
            } else if (powerInfo.activeSelf) {
                powerInfo.SetActive(false);
            }

            if (hoveringOnHighCircuit != -1 && placingNumber == 0 && placingType == 0 && !builderUI.onUI && !tradeShip.trading) {
                highPowerInfo.transform.position = Input.mousePosition;
                highPowertxt.text = highCircuitPower[hoveringOnHighCircuit].ToString() + " / " + maxHighPower[hoveringOnHighCircuit].ToString() + " l/w";
                highPowerInfo.SetActive(true);
            } else if (highPowerInfo.activeSelf) {
                highPowerInfo.SetActive(false);
            }

            if (hoveringOnFuelLine != -1 && placingNumber == 0 && placingType == 0 && !builderUI.onUI && !tradeShip.trading) {
                fuelInfo.transform.position = Input.mousePosition;
                fuelInfotxt.text = fuelAmount[hoveringOnFuelLine].ToString() + " / " + maxFuel[hoveringOnFuelLine].ToString();
                fuelInfo.SetActive(true);
            } else if (fuelInfo.activeSelf) {
                fuelInfo.SetActive(false);
            }

            // cellInMainRange is tested first so that itemID is only indexed with a valid cell.
            if (cellInMainRange(p) && builderUI.shieldGeneratorPart.Contains(itemID[p.z,p.x,p.y]) && placingNumber == 0 && placingType == 0 && !builderUI.onUI && !tradeShip.trading) {
                shieldInfo.transform.position = Input.mousePosition;
                shieldInfotxt.text = shieldPower.ToString() + " / " + shieldPowerMax.ToString() + " c/f";
                shieldInfo.SetActive(true);
            } else if (shieldInfo.activeSelf) {
                shieldInfo.SetActive(false);
            }

            if (hoveringOnRoom != -1 && placingNumber == 0 && placingType == 0 && !tradeShip.trading && !builderUI.onUI) {
                roomInfo.transform.position = Input.mousePosition;
                // Capacity is 10 per cell, and the percentage is oxygen over a hundredth of that.
                // A 12-cell room holds 120, so 90 oxygen shows 75%.
                int roomSize = rooms[hoveringOnRoom].Count*10;
                int percentageOxygen = (int) (roomOxygen[hoveringOnRoom] / (roomSize/100f));
                roomOxygentxt.text = percentageOxygen.ToString()+"%";
                showRoom(hoveringOnRoom, percentageOxygen);
                roomInfo.SetActive(true);
            } else if (roomInfo.activeSelf) {
                roomInfo.SetActive(false);
            }

            if(Input.GetKeyDown(KeyCode.U)) {
                toggleRoofVisibility(true);
            }

            // place cells
            if (Input.GetKeyDown(options.cancelkey)) {
                // Cancel and salvage set placingNumber to 1 because several checks treat 0 as
                // "nothing selected". A non-zero number hides the tooltips and the asteroid view.
                changePlacingNumber(1);
                changePlacingType(3);
            }
            if (Input.GetKeyDown(options.salvagekey)) {
                changePlacingNumber(1);
                changePlacingType(2);
            }
            if (placingNumber != 0 && showingAsteroid) { // a tool picked by key hides the asteroid, as the interface does for a button
                showingAsteroid = false;
                hideAsteroid();
            }
            // Pausing stores the current speed in lastSpeed so the next press restores it; the key
            // is ignored during trading.
            if (Input.GetKeyDown(options.pause) && tradeShip.trading == false) {
                if (Time.timeScale > 0) {
                    lastSpeed = Time.timeScale;
                    builderUI.self.setSpeed(0);
                } else {
                    builderUI.self.setSpeed(lastSpeed);
                }
            }

            // Runs before the mouse handling below, which reads p.
            getClosestCellToMouse();

            // Right Shift with Slash flips jobTasking and writes a line to the runtime log.
            if (Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.Slash)) {
                toggleJobTasking();
                runTimeLog.self.log("SANDBOX ACTIVATED (DEV TooL ONLY)");
            }
            if (!builderUI.onUI) { // if not on ui
                if (Input.GetKeyDown(KeyCode.Mouse0)) {
                    // Mining the asteroid does not end the click; the placement checks below still
                    // run.
                    if (showingAsteroid) {
                        mineAsteroid();
                    }
                    // Cells and furniture are only placed inside x and y of 16..47.
                    if (placingType == 0 && placingNumber != 0 && // place base cells
                        p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48) {
                        int newCell = placingNumber;
                        // In direct mode, an empty cell is written and then committed with
                        // placingNumber. An occupied cell is committed as 0, clearing it. In job
                        // mode both cases queue a job with the chosen number. Either way placing
                        // records paint or erase for the drag that follows.
                        if (cellID[p.z, p.x, p.y] == 0) {
                            if (!jobTasking) {
                                cellID[p.z, p.x, p.y] = placingNumber;
                            } else {
                                addJob(new cord(p.x, p.y, p.z), placingNumber, placingType, -1);
                            }
                            placing = true;
                        } else {
                            if (!jobTasking) {
                                newCell = 0;
                            } else {
                                addJob(new cord(p.x, p.y, p.z), placingNumber, placingType, -1);
                            }
                            placing = false;
                        }
                        if (!jobTasking) {
                            CommissionCellChange(p.x, p.y, p.z, newCell);
                        }
                        lastx = p.x;
                        lasty = p.y;
                        lastz = p.z;
                    } else if (placingType == 1 && // place furniture
                        p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48) {
                        // Furniture goes only onto a cell with no item. Clicking an occupied cell
                        // removes its item in direct mode, and job mode queues nothing for it.
                        if (itemID[p.z, p.x, p.y] == 0) {
                            if (!jobTasking) {
                                CommissionItemChange(p.x, p.y, p.z, placingNumber, rotation, true);
                            } else {
                                addJob(new cord(p.x, p.y, p.z), placingNumber, placingType, -1);
                            }
                            placing = true;
                        } else {
                            if (!jobTasking) {
                                CommissionItemChange(p.x, p.y, p.z, 0, rotation, true);
                            }
                            placing = false;
                        }
                        lastx = p.x;
                        lasty = p.y;
                        lastz = p.z;
                    } else if (placingType == 2 && cellInRange(p)) { // salvage
                        // Salvage acts only on a cell holding a floor or an item. In direct mode
                        // the item is removed first, and the floor is cleared only when there is
                        // no item.
                        if (cellID[p.z, p.x, p.y] != 0 || itemID[p.z, p.x, p.y] != 0) {
                            if (jobTasking) {
                                addJob(new cord(p.x, p.y, p.z), 0, placingType, -1);
                            } else if (itemID[p.z, p.x, p.y] != 0) {
                                CommissionItemChange(p.x, p.y, p.z, 0, 0, true);
                            } else {
                                CommissionCellChange(p.x, p.y, p.z, 0);
                            }
                        }
                    } else if (placingType == 3) { // cancel
                        addJob(new cord(p.x, p.y, p.z), 0, 3, -1);
                    }
                } else if (Input.GetKey(KeyCode.Mouse0)) {

                    // Acts once per newly entered cell while the left button is held.
                    if (lastx != p.x || lasty != p.y || lastz != p.z) {
                        // newCell starts as placingNumber, so the direct-mode commit below
                        // repaints the cell unless the stroke is erasing.
                        int newCell = placingNumber;
                        if (placingType == 0 && placingNumber != 0 && // place base cells
                            p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48) {
                            if (cellID[p.z, p.x, p.y] != placingNumber && placing == true) {
                                if (!jobTasking) {
                                } else {
                                    addJob(new cord(p.x, p.y, p.z), placingNumber, placingType, -1);
                                }
                            } else if (placing == false) {
                                if (!jobTasking) {
                                    newCell = 0;
                                } else {
                                    addJob(new cord(p.x, p.y, p.z), placingNumber, placingType, -1);
                                }
                            }
                            if (!jobTasking) {
                                CommissionCellChange(p.x, p.y, p.z, newCell);
                            }
                            lastx = p.x;
                            lasty = p.y;
                            lastz = p.z;
                        } else if (placingType == 1 && // place furniture
                            p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48) {
                            // Unlike the click, a furniture drag writes itemID directly and then
                            // calls updateItem, in job mode as well.
                            if (itemID[p.z, p.x, p.y] != placingNumber && placing == true) {
                                if (!jobTasking) {
                                    itemID[p.z, p.x, p.y] = placingNumber;
                                } else {
                                    addJob(new cord(p.x, p.y, p.z), placingNumber, placingType, -1);
                                }
                            } else if (placing == false) {
                                if (!jobTasking) {
                                    itemID[p.z, p.x, p.y] = 0;
                                } else {
                                    addJob(new cord(p.x, p.y, p.z), placingNumber, placingType, -1);
                                }
                            }
                            updateItem(p.x, p.y, p.z);
                            lastx = p.x;
                            lasty = p.y;
                            lastz = p.z;
                        } else if (placingType == 2 && cellInRange(p)) { // salvage
                            if (cellID[p.z, p.x, p.y] != 0 || itemID[p.z, p.x, p.y] != 0) {
                                if (jobTasking) {
                                    addJob(new cord(p.x, p.y, p.z), 0, placingType, -1);
                                } else if (itemID[p.z, p.x, p.y] != 0) {
                                    CommissionItemChange(p.x, p.y, p.z, 0, 0, true);
                                } else {
                                    CommissionCellChange(p.x, p.y, p.z, 0);
                                }
                            }
                        } else if (placingType == 3) { // cancel
                            addJob(new cord(p.x, p.y, p.z), 0, 3, -1);
                        }
                    }
                }
                // The rotate key only works while the pointer is off the UI.
                if (Input.GetKeyDown(options.rotateKey)) {
                    rotation++;
                    if (rotation > 3) {
                        rotation = 0;
                    }
                }

                // Right click drops the current tool and hides the mine menu.
                if (Input.GetKeyDown(KeyCode.Mouse1)) {
                    stopPlacing();
                    builderUI.self.hideMineMenu();
                }

                // spawn meeple for testing
                if (!jobTasking) {
                    if (Input.GetKeyDown(KeyCode.Alpha0)) {
                        StartCoroutine(meteorDoom());
                    }
                    if (Input.GetKeyDown(KeyCode.Alpha1) && // miner
                        p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48 && cellID[p.z, p.x, p.y] > 0) {
                        Vector3 newMeep = getCellPosition(p.x, p.y, p.z);
                        // The spawned meeple sits 0.005 closer to the camera than its cell.
                        newMeep.z-=0.005f;
                        GameObject curMeep = Instantiate(meeplePrefab, newMeep, Quaternion.identity);
                        meeple curm = curMeep.GetComponent<meeple>();
                        curm.p.x = p.x;
                        curm.p.y = p.y;
                        curm.p.z = p.z;
                        curm.role = 1;
                    }

                    if (Input.GetKeyDown(KeyCode.Alpha2) && // rear
                        p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48 && cellID[p.z, p.x, p.y] > 0) {
                        Vector3 newMeep = getCellPosition(p.x, p.y, p.z);
                        newMeep.z-=0.005f;
                        GameObject curMeep = Instantiate(meeplePrefab, newMeep, Quaternion.identity);
                        meeple curm = curMeep.GetComponent<meeple>();
                        curm.p.x = p.x;
                        curm.p.y = p.y;
                        curm.p.z = p.z;
                        curm.role = 2;
                    }

                    if (Input.GetKeyDown(KeyCode.Alpha3) && // security check
                        p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48 && cellID[p.z, p.x, p.y] > 0) {
                        Vector3 newMeep = getCellPosition(p.x, p.y, p.z);
                        newMeep.z-=0.005f;
                        GameObject curMeep = Instantiate(meeplePrefab, newMeep, Quaternion.identity);
                        meeple curm = curMeep.GetComponent<meeple>();
                        curm.p.x = p.x;
                        curm.p.y = p.y;
                        curm.p.z = p.z;
                        curm.role = 3;
                    }

                    if (Input.GetKeyDown(KeyCode.Alpha4) && // tender
                        p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48 && cellID[p.z, p.x, p.y] > 0) {
                        Vector3 newMeep = getCellPosition(p.x, p.y, p.z);
                        newMeep.z-=0.005f;
                        GameObject curMeep = Instantiate(meeplePrefab, newMeep, Quaternion.identity);
                        meeple curm = curMeep.GetComponent<meeple>();
                        curm.p.x = p.x;
                        curm.p.y = p.y;
                        curm.p.z = p.z;
                        curm.role = 4;
                    }

                    if (Input.GetKeyDown(KeyCode.Alpha5) && // deckhand
                        p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48 && cellID[p.z, p.x, p.y] > 0) {
                        Vector3 newMeep = getCellPosition(p.x, p.y, p.z);
                        newMeep.z-=0.005f;
                        GameObject curMeep = Instantiate(meeplePrefab, newMeep, Quaternion.identity);
                        meeple curm = curMeep.GetComponent<meeple>();
                        curm.p.x = p.x;
                        curm.p.y = p.y;
                        curm.p.z = p.z;
                        curm.role = 5;
                    }

                    if (Input.GetKeyDown(KeyCode.Alpha6) && // page cr
                        p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48 && cellID[p.z, p.x, p.y] > 0) {
                        Vector3 newMeep = getCellPosition(p.x, p.y, p.z);
                        newMeep.z-=0.005f;
                        GameObject curMeep = Instantiate(meeplePrefab, newMeep, Quaternion.identity);
                        meeple curm = curMeep.GetComponent<meeple>();
                        curm.p.x = p.x;
                        curm.p.y = p.y;
                        curm.p.z = p.z;
                        curm.role = 6;
                    }

                    if (Input.GetKeyDown(KeyCode.Alpha7) && // quarter master
                        p.x >= 16 && p.x < 48 && p.y >= 16 && p.y < 48 && cellID[p.z, p.x, p.y] > 0) {
                        Vector3 newMeep = getCellPosition(p.x, p.y, p.z);
                        newMeep.z-=0.005f;
                        GameObject curMeep = Instantiate(meeplePrefab, newMeep, Quaternion.identity);
                        meeple curm = curMeep.GetComponent<meeple>();
                        curm.p.x = p.x;
                        curm.p.y = p.y;
                        curm.p.z = p.z;
                        curm.role = 7;
                    }
                    if (Input.GetKeyDown(KeyCode.H)) {
                        builderUI.credits+=1000;
                        builderUI.renown+=50;
                    }
                }
            }

            if (!jobTasking) {
                // P calls spawnPoop on every current meeple; it works only with jobTasking off and
                // also over UI.
                if (Input.GetKeyDown(KeyCode.P)) {
                    for (int i = 0; i < meeple.meeps.Count; i++)
                    {
                        meeple.meeps[i].spawnPoop();
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.Tab)) {
                runTimeLog.self.clear();
            }
            
        }
    }

    /// <summary>
    /// Runs the click logic for a given position, type and id. A rot of -1 uses the current
    /// rotation. It also updates placing and the last cell, so a drag can continue from it.
    /// </summary>
    public void tryMouseDown(cord pos, int type, int id, int rot = -1) {
        if (rot == -1) {
            rot = rotation;
        }
        if (type == 0 && id != 0 && // place base cells
            pos.x >= 16 && pos.x < 48 && pos.y >= 16 && pos.y < 48) {
            int newCell = id;
            // Base cells are compared with id rather than with 0. A cell holding a different id is
            // overwritten, and one already holding id is cleared.
            if (cellID[pos.z, pos.x, pos.y] != id) {
                if (!jobTasking) {
                    cellID[pos.z, pos.x, pos.y] = id;
                } else {
                    addJob(new cord(pos.x, pos.y, pos.z), id, type, rot);
                }
                placing = true;
            } else {
                if (!jobTasking) {
                    newCell = 0;
                } else {
                    addJob(new cord(pos.x, pos.y, pos.z), id, type, rot);
                }
                placing = false;
            }
            if (!jobTasking) {
                CommissionCellChange(pos.x, pos.y, pos.z, newCell);
            }
            lastx = pos.x;
            lasty = pos.y;
            lastz = pos.z;
        } else if (type == 1 && // place furniture
            pos.x >= 16 && pos.x < 48 && pos.y >= 16 && pos.y < 48) {
            if (itemID[pos.z, pos.x, pos.y] == 0) {
                if (!jobTasking) {
                    CommissionItemChange(pos.x, pos.y, pos.z, id, rot, true);
                } else {
                    addJob(new cord(pos.x, pos.y, pos.z), id, type, rot);
                }
                placing = true;
            } else {
                if (!jobTasking) {
                    CommissionItemChange(pos.x, pos.y, pos.z, 0, rot, true);
                }
                placing = false;
            }
            lastx = pos.x;
            lasty = pos.y;
            lastz = pos.z;
        } else if (type == 2) { // salvage
            if (cellID[pos.z, pos.x, pos.y] != 0 || itemID[pos.z, pos.x, pos.y] != 0) {
                if (jobTasking) {
                    addJob(new cord(pos.x, pos.y, pos.z), 0, type, rot);
                } else if (itemID[pos.z, pos.x, pos.y] != 0) {
                    CommissionItemChange(pos.x, pos.y, pos.z, 0, 0, true);
                } else {
                    CommissionCellChange(pos.x, pos.y, pos.z, 0);
                }
            }
        } else if (type == 3) { // cancel
            addJob(new cord(pos.x, pos.y, pos.z), 0, 3, rot);
        }
    }

    public void cmdTryMouseHold() {

    }

    /// <summary>
    /// Switches to the target layer and centres the camera's x and y on the cell, keeping its z. By
    /// default the cell flashes red.
    /// </summary>
    public void goToCord(cord pos, bool flash = true) {
        setLayer(pos.z);
        Vector3 curPos = getCellPosition(pos.x, pos.y, pos.z);
        Vector3 camPos = Camera.main.transform.position;
        camPos.x = curPos.x;
        camPos.y = curPos.y;
        Camera.main.transform.position = camPos;
        if (flash) {
            builderUI.self.cellFlash(pos, Color.red);
        }
    }

    /// <summary>
    /// Resets the tool to 0/0, the state that allows hover tooltips, and hides the tooltip and
    /// recipe panels.
    /// </summary>
    public void stopPlacing() {
        changePlacingNumber(0);
        changePlacingType(0);
        builderUI.self.hideTooltip();
        builderUI.self.hideRecipe();
    }
}
