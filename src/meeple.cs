/*
 * Drives one crew member of the station. Each instance adds itself to the static meeps list in
 * Start, then runs coroutine loops that restart themselves: a 2-second decision loop (checkForTask
 * into findSomethingToDo), a 1-second needs clock for oxygen, hunger, tiredness and mood, a
 * 90-second filth clock and, for officials, a 300-second headquarters rating. findSomethingToDo
 * picks, in order, a breakdown walk to an airlock, an official's demand, a need for food or sleep,
 * a job from the shared static jobs list, or recreation. Each of these goes through find* helpers
 * into pathToLocation or idleWalk, which move the sprite cell by cell and update p. The flags
 * inAction, performingTask, gettingNeed, recreation and suiciding stop these loops from starting
 * overlapping actions, and jobs are held by index in currentJob, so removals from jobs must go
 * through cancelTask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class meeple : MonoBehaviour {

  /// <summary>
  /// Registry of live crew members. After reIndexMeeps each entry's meepID equals its index.
  /// fadeOut and spaceSpin remove a crew member from it, so the bed, seat and tile checks that loop
  /// over it only see the living.
  /// </summary>
  public static List<meeple> meeps = new List<meeple>();
  /// <summary>
  /// Shared job list for the whole crew. A crew member refers to its job by index in currentJob,
  /// which is why removals go through cancelTask and why unsuspendTask holds the job object instead
  /// of an index.
  /// </summary>
  public static List<job> jobs = new List<job>();

  /// <summary>
  /// Set to the list count in Start and rewritten by reIndexMeeps whenever the list shrinks. Job
  /// noPathID lists and playerBuilder's camFollowID store this number and compare against it by
  /// value.
  /// </summary>
  public int meepID;

  /// <summary>
  /// Index into roles and meepleRoleIcon. Role 5 never starts poopClock. Role 7 never takes jobs,
  /// gets the headquarters loop, and reacts differently to meals, beds and breakdowns. For roles
  /// above 1 the number becomes skin, a suffix appended to many animation names.
  /// </summary>
  public int role = 1;
  public string skin = "";

  /// <summary>
  /// Index into jobs, or -1 when no job is held. It is cleared by dropTask, by cancelTask, and by
  /// the suspend paths in completeTask and performTask.
  /// </summary>
  public int currentJob = -1;
  /// <summary>
  /// False until the first working tick on a job. That tick plays a start animation and sets it,
  /// and later ticks play the looping work animation. It is reset to false when progress reaches 0.
  /// </summary>
  private bool startedTask;
  /// <summary>
  /// True while a step-by-step action such as walking, eating, sleeping or suiting runs. Decision
  /// code checks it before starting another action, and each action clears it when it ends.
  /// </summary>
  public bool inAction = false;

  /// <summary>
  /// Screen offsets of one cell step: zdiff for a layer change, xdiff and ydiff for a horizontal
  /// step. Movement code splits them into 24 sub-steps for walking or 12 for flying.
  /// </summary>
  float zdiff = 1.3125f;
  float xdiff = 1;
  float ydiff = 0.5f;

  public job task;

  /// <summary>
  /// Current grid cell. The playerBuilder grids are indexed [z, x, y], while cord is built as (x,
  /// y, z).
  /// </summary>
  public cord p;

  /// <summary>
  /// Hunger and tiredness fall by 1 every fifth needClock tick, so once every 5 seconds. foodDelay
  /// and sleepDelay count down at the same rate, and while either is above 0 checkNeeds does not
  /// report the matching need.
  /// </summary>
  public int hunger = 100;
  private int foodDelay;
  public int tiredness = 100;
  private int sleepDelay;
  public int happiness = 100;

  /// <summary>
  /// Breath on a 0 to 10 scale. It is held at 10 while suited and otherwise moves toward the room's
  /// breathable value; reaching 0 kills.
  /// </summary>
  public int oxygen = 10;

  public string meepName = "";

  /// <summary>
  /// Counts needClock seconds; at 5 it resets and the slower needs update.
  /// </summary>
  int _tick = 0;
  /// <summary>
  /// Cooldown flags owned by filthCooldown (60 s) and beautyCooldown (300 s). While a flag is set,
  /// the matching mood effect is skipped.
  /// </summary>
  bool filthWait = false;
  bool beautyWait = false;

  /// <summary>
  /// Most recent mood changes, newest last, capped at 8 by mood. Gains start with '+' and losses
  /// with '-', and OnMouseOver colours each entry by that first character.
  /// </summary>
  public List<string> moodReasons = new List<string>();

  /// <summary>
  /// Food units carried; each meal uses 10. Botanists also build this up from harvests and drop it
  /// into stores on delivery jobs.
  /// </summary>
  public int carriedFood = 0;
  public bool healthyFood = false;

  Animator anim;
  public AudioSource aud;
  public SpriteRenderer ren;

  /// <summary>
  /// Display names indexed by role, so role 1 shows as the second entry.
  /// </summary>
  public static string[] roles = {"Null", "Miner", "Engineer", "Refiner", "Chemist", "Janitor", "Botanist", "Official"};

  /// <summary>
  /// Re-entry guards for the coroutine loops: performingTask for performTask and makeDemand,
  /// gettingNeed for getNeed, recreation for goToRecreation, and suiciding for airlockSuicide. Each
  /// loop sets its flag on entry and clears it before restarting itself.
  /// </summary>
  bool performingTask = false;
  bool gettingNeed = false;
  bool recreation = false;
  bool suiciding = false;

  /// <summary>
  /// Bed and seat reservations. currentBed and currentSeat are reset to (0, 0, 0) when released,
  /// and other crew members compare against them to skip beds and seats already taken. ownedBed and
  /// demandCell use (-1, -1, -1) and are tested with cellInRange, so an out-of-range value means
  /// there is none.
  /// </summary>
  public cord currentBed = new cord(0, 0, 0);
  public cord ownedBed = new cord(-1, -1, -1);
  public cord currentSeat = new cord(0, 0, 0);
  public cord demandCell = new cord(-1, -1, -1);

  /// <summary>
  /// indoors is flipped only by useAirlock, and suited only by getSuited and getUnsuited. Together
  /// they decide whether the crew member walks or flies, and which detour a need or a job requires
  /// first.
  /// </summary>
  public bool indoors = true;
  public bool suited = false;
  public bool dead = false;

  /// <summary>
  /// idleCount counts idle decision ticks toward the next recreation. breakCount is raised by mood
  /// when happiness would drop below 0 and is reset by any mood result above 0.
  /// </summary>
  int idleCount = 0;
  int breakCount = 0;

  /// <summary>
  /// meepID is taken from the count before the Add, so it equals the new list index.
  /// </summary>
  private void Start() {
    meepID = meeps.Count;
    meeps.Add(this);
    aud = gameObject.AddComponent<AudioSource>();
    aud.volume = options.soundVolume*options.masterVolume;
    // Sound is halved for a crew member on a different layer from the one the builder is viewing.
    if (playerBuilder.self.p.z != p.z) {
      aud.volume = options.soundVolume*options.masterVolume/2;
    }
    ren = GetComponent<SpriteRenderer>();
    anim = GetComponent<Animator>();
    if (role > 1) {
      skin = role.ToString();
    } else {
      skin = "";
    }
    anim.Play("meepleSE"+skin);
    // Outdoors, the flying idle replaces the standing idle played just above.
    if (indoors == false) {
      anim.Play("meepleFlyidleSE");
    }

    // A job index already set before Start resumes at once instead of waiting for the first
    // checkForTask round.
    if (currentJob >= 0) {
      StartCoroutine(performTask());
    }
    StartCoroutine(checkForTask());
    StartCoroutine(needClock());
    // Role 5 crew produce no filth; every other role gets the 90-second filth clock.
    if (role != 5) {
      StartCoroutine(poopClock());
    }
    if (role == 7) {
      StartCoroutine(roomCooldown());
    }
  }

  /// <summary>
  /// Rewrites every meepID to its list index. This is needed after any removal from meeps so that
  /// IDs stored elsewhere point at the right entry.
  /// </summary>
  public void reIndexMeeps() {
    for(int i = 0; i < meeps.Count; i++) {
      meeps[i].meepID = i;
    }
  }

  void OnMouseDown() {
    // Re-indexing first makes camFollowID, which is copied from meepID below, match this crew
    // member's current list position.
    reIndexMeeps();
    if (builderUI.onUI == false && tradeShip.trading == false && dead == false && playerBuilder.self.placingNumber == 0) {
      playerBuilder.self.goToCord(p, false);
      playerBuilder.self.camFollow = true;
      playerBuilder.self.camFollowID = meepID;
    }
  }

  /// <summary>
  /// Fills the hover panel. The mood bar colour is a linear blend from red to green by happiness /
  /// 100: at happiness 50 each channel is red + (green - red) * 0.5, which gives (0.5, 0.5, 0). The
  /// marker sits the same fraction of the way from the left index to the right one.
  /// </summary>
  void OnMouseOver() {
    if (builderUI.onUI == false && tradeShip.trading == false && dead == false) {
      builderUI.self.meepMenu.transform.position = Input.mousePosition;
      Color c1 = Color.green;
      Color c2 = Color.red;
      Color c = Color.white;
      c.r = c2.r + (c1.r - c2.r)*(happiness*.01f);
      c.g = c2.g + (c1.g - c2.g)*(happiness*.01f);
      c.b = c2.b + (c1.b - c2.b)*(happiness*.01f);

      float dist = builderUI.self.moodIndexRight.transform.position.x - builderUI.self.moodIndexLeft.transform.position.x;
      builderUI.self.meepMoodIndex.transform.position = new Vector2(builderUI.self.moodIndexLeft.transform.position.x + dist*(happiness*.01f), builderUI.self.meepMoodIndex.transform.position.y);
      builderUI.self.meepMoodBar.color = c;

      builderUI.self.meepName.text = meepName;
      builderUI.self.meepRole.text = roles[role];
      builderUI.self.meepRoleImage.sprite = builderUI.self.meepleRoleIcon[role];

      // Eight panel slots, matching the cap of 8 in mood. Slots beyond the stored reasons, or with
      // empty text, are blanked.
      for(int i = 0; i < 8; i++) {
        if (moodReasons.Count > i && moodReasons[i].Length > 0) {
          builderUI.self.meepMood[i].text = moodReasons[i];

          // Losses start with '-'. Gains, and zero changes, are coloured green.
          if (moodReasons[i][0] == '-') {
            builderUI.self.meepMood[i].color = Color.red;
          } else {
            builderUI.self.meepMood[i].color = Color.green;
          }
        } else {
          builderUI.self.meepMood[i].text = "";
        }
      }

      builderUI.self.meepMenu.SetActive(true);
    }
  }

  void OnMouseExit() {
    builderUI.self.meepMenu.SetActive(false);
  }

  /// <summary>
  /// Blocks further filth mood penalties for 60 seconds after one is applied.
  /// </summary>
  IEnumerator filthCooldown() {
    filthWait = true;
    yield return new WaitForSeconds(60);
    filthWait = false;
  }

  /// <summary>
  /// Officials only. Every 300 seconds they rate the room they stand in, and only if that room
  /// holds a desk. The first rating waits until a load has built the rooms and desks.
  /// </summary>
  IEnumerator roomCooldown() {
    yield return new WaitWhile(() => playerBuilder.self.loading);
    // Uses the room of the current cell at the moment of rating, so if the official moves, the
    // next cycle rates a different room.
    int roomid = playerBuilder.roomID[p.z, p.x, p.y];
    int val = -1;

    // val stays -1 unless some cell of the room is a desk; in that case the whole room's value is
    // taken.
    for(int i = 0; i < playerBuilder.rooms[roomid].Count; i++) {
      if (playerBuilder.desks.Contains(playerBuilder.rooms[roomid][i])) {
        val = playerBuilder.getRoomValue(roomid);
      }
    }

    if (val == -1) {
      // The "need headquarters" penalty is given only when there are no desks anywhere. An
      // official standing outside an existing headquarters gets no mood change for that cycle.
      if (playerBuilder.desks.Count == 0) {
        mood(-5, "need headquarters");
      }
      yield return new WaitForSeconds(300);
    } else {
      // Adds 10, then subtracts 10 for every official including this one, so a lone official rates
      // the room at its raw value. Example: room value 45 with two officials gives 45 + 10 - 20 =
      // 35, which lands in the "comfortable" tier (> 30).
      val += 10;

      for(int i = 0; i < meeps.Count; i++) {
        if (meeps[i].role == 7) {
          val -= 10;
        }
      }

      if (val > 100) {
        mood(20, "luxurious headquarters");
      } else if (val > 70) {
        mood(12, "opulent headquarters");
      } else if (val > 50) {
        mood(8, "accommodating headquarters");
      } else if (val > 30) {
        mood(5, "comfortable headquarters");
      } else if (val > 20) {
        mood(2, "suitable headquarters");
      } else if (val > 10) {
        mood(1, "bearable headquarters");
      } else {
        mood(-1, "lousy headquarters");
      }
      yield return new WaitForSeconds(300);
    }

    // Restarts itself as a new coroutine, so the rating repeats for as long as the object lives.
    StartCoroutine(roomCooldown());
  }

  /// <summary>
  /// Spaces the station beauty mood in needClock to one every 300 seconds.
  /// </summary>
  IEnumerator beautyCooldown() {
    beautyWait = true;
    yield return new WaitForSeconds(300);
    beautyWait = false;
  }

  /// <summary>
  /// True when pos holds seat furniture, the cell it faces holds table furniture, and no other crew
  /// member has pos reserved as currentSeat. The facing offset by rotation is 0: x-1, 1: y+1, 2:
  /// x+1, 3: y-1. The crew member's own reservation is ignored, so a seat chosen by findEatingSpot
  /// still qualifies on arrival. Cells with any coordinate of 0 fail the bounds test.
  /// </summary>
  bool canSitAndEat(cord pos) {
    if (pos.z > 0 && pos.z < playerBuilder.cellID.GetLength(0) && pos.x > 0 && pos.x < playerBuilder.cellID.GetLength(1) && pos.y > 0 && pos.y < playerBuilder.cellID.GetLength(2) &&
        builderUI.seatFurniture.Contains(playerBuilder.itemID[pos.z, pos.x, pos.y])) {

      int rot = playerBuilder.itemRotation[pos.z, pos.x, pos.y];
      int tx = 0;
      int ty = 0;
      if (rot == 0) {
        tx--;
      } else if (rot == 1) { 
        ty++;
      } else if (rot == 2) { 
        tx++;
      } else if (rot == 3) { 
        ty--;
      }

      cord there = new cord(pos, tx, ty, 0);
      if (builderUI.tableFurniture.Contains(playerBuilder.itemID[there.z, there.x, there.y])) {
        for (int m = 0; m < meeps.Count; m++) {
          if (meeps[m] != this && cord.same(pos, meeps[m].currentSeat)) {
            return false;
          }
        }
        return true;
      }
    }
    return false;
  }

  bool canGetFoodHere(cord pos) {
    // Only the first four adjacents, the horizontal neighbours, are checked; indexes 4 and 5 are
    // the layers above and below.
    cord[] adj = getImmediateAdjacents(pos);
    for(int i = 0; i < 4; i++) {
      if (adj[i].z > 0 && adj[i].z < playerBuilder.cellID.GetLength(0) && adj[i].x > 0 && adj[i].x < playerBuilder.cellID.GetLength(1) && adj[i].y > 0 && adj[i].y < playerBuilder.cellID.GetLength(2)) {
        // A cell holding at least 10 food, which is one meal, qualifies directly. Item 17
        // qualifies when the cell behind it, opposite its facing, holds a meal, as
        // getFoodFromAdjacent reads it.
        if (playerBuilder.storedFood[adj[i].z, adj[i].x, adj[i].y] >= 10) {
          return true;
        } else if (playerBuilder.itemID[adj[i].z, adj[i].x, adj[i].y] == 17) {
          // These offsets point the opposite way to those in canSitAndEat: rotation 0 looks at
          // x+1, not x-1.
          int rot = playerBuilder.itemRotation[adj[i].z, adj[i].x, adj[i].y];
          int tx = 0;
          int ty = 0;
          if (rot == 0) {
            tx++;
          } else if (rot == 1) { 
            ty--;
          } else if (rot == 2) { 
            tx--;
          } else if (rot == 3) { 
            ty++;
          }
          if (playerBuilder.storedFood[adj[i].z, adj[i].x+tx, adj[i].y+ty] >= 10) {
            return true;
          }
        }
      }
    }
    return false;
  }

  /// <summary>
  /// True if a horizontal neighbour holds sleepable furniture that no other crew member has
  /// reserved as currentBed; a bed this crew member reserved itself counts as free. getNeed uses
  /// the result to choose between goToSleep here and findBed.
  /// </summary>
  bool checkBedAdjacent(cord pos) {
    cord[] adj = getImmediateAdjacents(pos);
    for(int i = 0; i < 4; i++) {
      if (adj[i].z > 0 && adj[i].z < playerBuilder.cellID.GetLength(0) && adj[i].x > 0 && adj[i].x < playerBuilder.cellID.GetLength(1) && adj[i].y > 0 && adj[i].y < playerBuilder.cellID.GetLength(2)) {
        if (builderUI.sleepableFurniture.Contains(playerBuilder.itemID[adj[i].z, adj[i].x, adj[i].y])) {
          bool belongs = false;
          for (int m = 0; m < meeps.Count; m++) {
            if (meeps[m] != this && cord.same(meeps[m].currentBed, adj[i])) {
              belongs = true;
              break;
            }
          }
          if (!belongs) {
            return true;
          }
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Sleeps beside a bed if possible, otherwise on the spot. The bed is chosen in two passes over
  /// all six adjacents: first the reserved currentBed, then any sleepable neighbour that nobody has
  /// reserved. With a bed, the crew member steps onto it, restores 100 tiredness, sleeps, steps
  /// back and releases currentBed. Without one, it restores 70 or 75 with a mood penalty that
  /// depends on indoors and suited.
  /// </summary>
  IEnumerator goToSleep() {
    inAction = true;
    cord[] adj = getImmediateAdjacents(p);
    cord sleepHere = new cord(-1, -1, -1);
    for(int i = 0; i < adj.Length; i++) {
      if (cord.same(currentBed, adj[i])) {
        sleepHere = new cord(adj[i], 0, 0, 0);
        break;
      }
    }
    if (cord.same(sleepHere, new cord(-1, -1, -1))) {
      for(int i = 0; i < adj.Length; i++) {
        if (adj[i].z > 0 && adj[i].z < playerBuilder.cellID.GetLength(0) && 
            adj[i].x > 0 && adj[i].x < playerBuilder.cellID.GetLength(1) && 
            adj[i].y > 0 && adj[i].y < playerBuilder.cellID.GetLength(2)) {
        if (builderUI.sleepableFurniture.Contains(playerBuilder.itemID[adj[i].z, adj[i].x, adj[i].y])) {
          bool belongs = false;
          for (int m = 0; m < meeps.Count; m++) {
            // This pass checks every crew member including this one, but a match on its own
            // currentBed was already taken by the first pass.
            if (cord.same(meeps[m].currentBed, adj[i])) {
              belongs = true;
              break;
            }
          }
          if (!belongs) {
            sleepHere = new cord(adj[i], 0, 0, 0);
            break;
          }
        }
        
        }
      }
    }

    if (!cord.same(sleepHere, new cord(-1, -1, -1))) {

    int tx = 0;
    int ty = 0;
    // Direction codes from getDirectionOfNextCell: 0 is x+1, 1 is y+1, 2 is y-1, 3 is x-1. tx and
    // ty repeat that offset, so p can be moved onto the bed and later moved back by the negated
    // offset.
    int dir = getDirectionOfNextCell(p, sleepHere);
    aud.PlayOneShot(Resources.Load("Audio/Meeple/dressing") as AudioClip);
    if (dir == 0) {
      tx++;
      anim.Play("meepleUndressNW"+skin);
    } else if (dir == 1) {
      ty++;
      anim.Play("meepleUndressNE"+skin);
    } else if (dir == 2) {
      ty--;
      anim.Play("meepleUndressSW"+skin);
    } else if (dir == 3) {
      tx--;
      anim.Play("meepleUndressSE"+skin);
    }
    // p is moved onto the bed cell for the whole sleep; the move at the end uses tx and ty negated
    // to return to the starting cell.
    p = new cord(p, tx, ty, 0);
    reAlignPosition();
    yield return new WaitForSeconds(0.5f);

    if (playerBuilder.itemRotation[sleepHere.z, sleepHere.x, sleepHere.y] == 0) {
      anim.Play("meepleSleepNW"+skin);
    } else if (playerBuilder.itemRotation[sleepHere.z, sleepHere.x, sleepHere.y] == 1) {
      anim.Play("meepleSleepSW"+skin);
    } else if (playerBuilder.itemRotation[sleepHere.z, sleepHere.x, sleepHere.y] == 2) {
      anim.Play("meepleSleepSE"+skin);
    } else if (playerBuilder.itemRotation[sleepHere.z, sleepHere.x, sleepHere.y] == 3) {
      anim.Play("meepleSleepNE"+skin);
    }
    // Tiredness goes above 100 here. needClock clamps it back to 100 on its next 5-second tick and
    // adds the "well rested" mood.
    tiredness += 100;
    yield return new WaitForSeconds(1);

    aud.Stop();
    aud.clip = Resources.Load("Audio/Meeple/sleeping") as AudioClip;
    aud.loop = true;
    aud.Play();
    // With the waits in this branch, the full bed sequence takes 0.5 + 1 + 19 + 0.3 + 0.5 = 21.3
    // seconds.
    yield return new WaitForSeconds(19);

    aud.Stop();
    aud.loop = false;

    if (playerBuilder.itemRotation[sleepHere.z, sleepHere.x, sleepHere.y] == 0) {
      anim.Play("meepleWakeNW"+skin);
    } else if (playerBuilder.itemRotation[sleepHere.z, sleepHere.x, sleepHere.y] == 1) {
      anim.Play("meepleWakeSW"+skin);
    } else if (playerBuilder.itemRotation[sleepHere.z, sleepHere.x, sleepHere.y] == 2) {
      anim.Play("meepleWakeSE"+skin);
    } else if (playerBuilder.itemRotation[sleepHere.z, sleepHere.x, sleepHere.y] == 3) {
      anim.Play("meepleWakeNE"+skin);
    }
    yield return new WaitForSeconds(0.3f);

    aud.PlayOneShot(Resources.Load("Audio/Meeple/dressing") as AudioClip);
    if (dir == 0) {
      anim.Play("meepleDressNW"+skin);
      yield return new WaitForSeconds(0.5f);
      anim.Play("meepleSE"+skin);
    } else if (dir == 1) {
      anim.Play("meepleDressSE"+skin);
      yield return new WaitForSeconds(0.5f);
      anim.Play("meepleNW"+skin);
    } else if (dir == 2) {
      anim.Play("meepleDressNE"+skin);
      yield return new WaitForSeconds(0.5f);
      anim.Play("meepleSW"+skin);
    } else if (dir == 3) {
      anim.Play("meepleDressSW"+skin);
      yield return new WaitForSeconds(0.5f);
      anim.Play("meepleNE"+skin);
    }

    // Releasing currentBed lets other crew members reserve this bed again.
    currentBed = new cord(0, 0, 0);
    p = new cord(p, tx*-1, ty*-1, 0);
    reAlignPosition();

    inAction = false;

    } else {
      // No free bed next to the crew member, so it sleeps where it stands. The floor case needs
      // indoors and no suit; wearing a suit indoors or being outdoors gives the other two cases,
      // each with its own mood hit and recovery.
      aud.Stop();
      aud.clip = Resources.Load("Audio/Meeple/sleeping") as AudioClip;
      aud.loop = true;
      aud.Play();

      if (indoors && !suited) {
        anim.Play("meepleSleepFloor"+skin);
        if (role == 7) {
          // Officials take -20 instead of -5.
          mood(-20, "slept on the floor");
        } else {
          mood(-5, "slept on the floor");
        }
        tiredness = tiredness + 70;
        yield return new WaitForSeconds(15);
        anim.Play("meepleSW"+skin);
      } else if (indoors && suited) {
        anim.Play("meepleSleepSuitFloor");
        mood(-10, "slept in space suit");
        tiredness = tiredness + 70;
        yield return new WaitForSeconds(15);
        anim.Play("meepleFlyidleSW");
      } else if (!indoors) {
        anim.Play("meepleSuitSleep");
        mood(-15, "slept in space");
        tiredness = tiredness + 75;
        yield return new WaitForSeconds(20);
        anim.Play("meepleFlyidleSW");
      }

      inAction = false;
      aud.Stop();
      aud.loop = false;
    }
    
  }

  /// <summary>
  /// Takes one meal's worth from the first horizontal neighbour that has food. The amount is 10
  /// minus what is carried, but at least 1: carrying 4 takes 6 to reach 10, and carrying 12 still
  /// takes 1. For item 17 the food is read from the cell behind it; for any other neighbour it is
  /// read from the neighbour itself. If that cell holds less than 10 the loop moves on, and
  /// inAction is cleared on every exit.
  /// </summary>
  IEnumerator getFoodFromAdjacent() {
    inAction = true;
    cord[] adj = getImmediateAdjacents(p);
    for(int i = 0; i < 4; i++) {
      if (adj[i].z > 0 && adj[i].z < playerBuilder.cellID.GetLength(0) && adj[i].x > 0 && adj[i].x < playerBuilder.cellID.GetLength(1) && adj[i].y > 0 && adj[i].y < playerBuilder.cellID.GetLength(2)) {
        if (playerBuilder.storedFood[adj[i].z, adj[i].x, adj[i].y] >= 10 || playerBuilder.itemID[adj[i].z, adj[i].x, adj[i].y] == 17) {
          int getAmount = 10 - carriedFood;
          if (getAmount < 1) {
            getAmount = 1;
          }

          int tx = 0;
          int ty = 0;

          if (playerBuilder.itemID[adj[i].z, adj[i].x, adj[i].y] == 17) {
            int rot = playerBuilder.itemRotation[adj[i].z, adj[i].x, adj[i].y];
            if (rot == 0) {
              tx++;
            } else if (rot == 1) { 
              ty--;
            } else if (rot == 2) { 
              tx--;
            } else if (rot == 3) { 
              ty++;
            }
          }

          if (playerBuilder.storedFood[adj[i].z, adj[i].x+tx, adj[i].y+ty] >= 10) {
            playerBuilder.storedFood[adj[i].z, adj[i].x+tx, adj[i].y+ty] -= getAmount;
            carriedFood += getAmount;
            // Food is marked healthy only when the neighbour itself is item 25. eatYourFood reads
            // this flag to give a bigger mood gain.
            if (playerBuilder.itemID[adj[i].z, adj[i].x, adj[i].y] == 25) {
              healthyFood = true;
            } else {
              healthyFood = false;
            }

            // Maps the adjacent index to an animation: 0 (x+1) NW, 1 (x-1) SE, 2 (y+1) NE, 3 (y-1)
            // SW. The walking code uses the same pairing for those directions.
            if (i == 0) {
              anim.Play("meepleGetItemNW"+skin);
            } else if (i == 1) {
              anim.Play("meepleGetItemSE"+skin);
            } else if (i == 2) {
              anim.Play("meepleGetItemNE"+skin);
            } else if (i == 3) {
              anim.Play("meepleGetItemSW"+skin);
            }

            yield return new WaitForSeconds(0.5f);
            inAction = false;
            yield break;
          }

        }
      }
    }
    inAction = false;
  }

  /// <summary>
  /// Linear search for the room list that contains p, stopping at the first match. Outdoors always
  /// gives 0. An indoor cell that is in no room gives -1, which callers check before using the id.
  /// </summary>
  int currentRoomID() {
    int rid = -1;
    if (indoors) {
      for(int a = 0; a < playerBuilder.rooms.Count; a++) {
        for(int b = 0; b < playerBuilder.rooms[a].Count; b++) {
          if (cord.same(p, playerBuilder.rooms[a][b])) {
            rid = a;
            break;
          }
        }
        if(rid != -1) {
          break;
        }
      }
    } else {
      rid = 0;
    }
    return rid;
  }

  /// <summary>
  /// Indoor step test for idleWalk. The target must be inside the grid (indexes above 0) and have a
  /// walkable tile and walkable furniture. A move to another layer also needs climbable tiles at x,
  /// y on both the target layer and the current layer p.z.
  /// </summary>
  bool checkCellWalkable(int layer, int x, int y) {
    bool valid = false;

    if (layer > 0 && 
        layer < playerBuilder.cellID.GetLength(0) && 
        x > 0 && 
        x < playerBuilder.cellID.GetLength(1) && 
        y > 0 && 
        y < playerBuilder.cellID.GetLength(2)) {
      if (builderUI.walkableTiles.Contains(playerBuilder.cellID[layer, x, y]) && builderUI.walkableFurniture.Contains(playerBuilder.itemID[layer, x, y])) {
        valid = true;
      }
    }

    if (layer != p.z && valid == true) {
      if (!builderUI.climableTiles.Contains(playerBuilder.cellID[layer, x, y]) || !builderUI.climableTiles.Contains(playerBuilder.cellID[p.z, x, y])){
        valid = false;
      }
    }

    return valid;
  }

  /// <summary>
  /// Inside, a crew member looks for airlock exit furniture; outside, it looks for entrance
  /// furniture. The result decides between useAirlock and findAirlock.
  /// </summary>
  bool checkCellAirlock(cord pos) {
    List<int> stuff = new List<int>();
    if (indoors) {
      stuff.AddRange(builderUI.airlockExitfurniture);
    } else {
      stuff.AddRange(builderUI.airlockEntrancefurniture);
    }

    bool valid = false;
    if (pos.z > 0 && 
        pos.z < playerBuilder.itemID.GetLength(0) && 
        pos.x > 0 && 
        pos.x < playerBuilder.itemID.GetLength(1) && 
        pos.y > 0 && 
        pos.y < playerBuilder.itemID.GetLength(2) && 
        stuff.Contains(playerBuilder.itemID[pos.z, pos.x, pos.y])) {
      valid = true;
    }
    return valid;
  }

  /// <summary>
  /// True on in-grid cells holding suit-rack furniture, where getSuited and getUnsuited can run.
  /// </summary>
  bool checkCellSuitable(cord pos) {
    bool valid = false;
    if (pos.z > 0 && 
        pos.z < playerBuilder.itemID.GetLength(0) && 
        pos.x > 0 && 
        pos.x < playerBuilder.itemID.GetLength(1) && 
        pos.y > 0 && 
        pos.y < playerBuilder.itemID.GetLength(2) && 
        builderUI.suitableFurniture.Contains(playerBuilder.itemID[pos.z, pos.x, pos.y])) {
      valid = true;
    }
    return valid;
  }

  /// <summary>
  /// Returns every crew member whose p equals the given cell, or an empty list.
  /// </summary>
  List<meeple> getMeepleOnCell(int layer, int x, int y) {
    List<meeple> mps = new List<meeple>();
    for(int i = 0; i < meeps.Count; i++) {
      if (meeps[i].p.z == layer && meeps[i].p.x == x && meeps[i].p.y == y) {
        mps.Add(meeps[i]);
      }
    }
    return mps;
  }

  /// <summary>
  /// Gives the direction code from here to there. It checks x first, then y, then z, so a cell that
  /// differs on several axes reports only the first one. Codes: 0 x+1, 1 y+1, 2 y-1, 3 x-1, 4 z+1,
  /// 5 z-1; identical cells also give 0. Example: from (3, 3, 1) to (3, 2, 1) gives 2.
  /// </summary>
  int getDirectionOfNextCell(cord here, cord there) {
    if (there.x > here.x) {
      return 0;
    } else if (there.x < here.x) {
      return 3;
    } else if (there.y > here.y) {
      return 1;
    } else if (there.y < here.y) {
      return 2;
    } else if (there.z > here.z) {
      return 4;
    } else if (there.z < here.z) {
      return 5;
    }
    return 0;
  }

  /// <summary>
  /// Public entry for sending this crew member to a cell. The empty path lets pathToLocation
  /// compute one, and isTask false means a missing path is not treated as a dropped job.
  /// </summary>
  public void goToCell(cord pos) {
    cord[] emptyPath = new cord[0];
    StartCoroutine(pathToLocation(pos, false, true, emptyPath));
  }

  /// <summary>
  /// Returns the six neighbours in the order x+1, x-1, y+1, y-1, z+1, z-1. This index order differs
  /// from the direction codes: index 1 is x-1, while code 1 is y+1. Neighbours can fall outside the
  /// grid, so callers bound-check them, and loops of length 4 see only the horizontal ones.
  /// </summary>
  cord[] getImmediateAdjacents(cord pos) {
    cord[] cs = new cord[6];
    for(int i = 0; i < cs.Length; i++) {
      cs[i].x = pos.x;
      cs[i].y = pos.y;
      cs[i].z = pos.z;
      if (playerBuilder.cellInRange(cs[i]) == false) {
        cs[i] = new cord(pos, 0, 0, 0);
      }
    }
    cs[0].x += 1;
    cs[1].x += -1;
    cs[2].y += 1;
    cs[3].y += -1;
    cs[4].z += 1;
    cs[5].z += -1;

    return cs;
  }

  /// <summary>
  /// Sets alpha by the layer distance from the builder's current layer. Above it, alpha is 0.5 -
  /// 0.05 per layer, so 2 layers up gives 0.4. Below it, alpha is 1 - 0.1 per layer, so 3 layers
  /// down gives 0.7. The view settings override this with fully opaque (1) or hidden (2).
  /// </summary>
  public void setTransparency() {
    if (p.z == playerBuilder.self.p.z) {
      ren.color = Color.white;
    } else if (p.z > playerBuilder.self.p.z) {
      int diff = p.z - playerBuilder.self.p.z; //fade by difference
      Color c2 = new Color(1, 1, 1, 0.5f-diff*0.05f);
      if (playerBuilder.viewSettingTop == 1) {
        c2 = new Color(1, 1, 1, 1);
      } else if (playerBuilder.viewSettingTop == 2) {
        c2 = new Color(1, 1, 1, 0);
      }

      ren.color = c2;
    } else if (p.z < playerBuilder.self.p.z) {
      int diff = playerBuilder.self.p.z - p.z; //fade by difference
      Color c2 = new Color(1, 1, 1, 1f-diff*0.1f);
      if (playerBuilder.viewSettingBot == 1) {
        c2 = new Color(1, 1, 1, 1);
      } else if (playerBuilder.viewSettingBot == 2) {
        c2 = new Color(1, 1, 1, 0);
      }
      ren.color = c2;
    }
  }

  /// <summary>
  /// Removes the job at jobIndex and keeps every crew member's currentJob pointing at the same job.
  /// The holder of jobIndex is cleared first, and then every higher index shifts down by one. The
  /// order matters: shifting first would make the job at jobIndex+1 look like the removed one.
  /// </summary>
  public static void cancelTask(int jobIndex) {
    if (jobIndex == -1) {
      return;
    } else {

      for(int i = 0; i < meeps.Count; i++) {
        if (meeps[i].currentJob == jobIndex) {
          meeps[i].currentJob = -1;
        }
      }
      for(int i = 0; i < meeps.Count; i++) {
        if (meeps[i].currentJob > jobIndex) {
          meeps[i].currentJob--;
        }
      }

      // A crew member whose currentJob is jobIndex is cleared above even when jobIndex is outside
      // the list.
      if (jobIndex > -1 && jobIndex < jobs.Count) {
        jobs.RemoveAt(jobIndex);
      }
    }
  }

  /// <summary>
  /// Marks the job suspended and refreshes its cell marker. Roles 3 and 4 are reopened after 1
  /// second and role 6 after 8 seconds; jobs of other roles are not reopened here.
  /// </summary>
  public void suspendTask(int jobIndex) {
    jobs[jobIndex].suspended = true;
    playerBuilder.self.updateJobCell(jobs[jobIndex].pos.x, jobs[jobIndex].pos.y, jobs[jobIndex].pos.z, false);

    if (jobs[jobIndex].role == 3 || jobs[jobIndex].role == 4 || jobs[jobIndex].role == 6) {
      if (jobs[jobIndex].role == 6) {
        StartCoroutine(unsuspendTask(jobs[jobIndex], 8));
      } else {
        StartCoroutine(unsuspendTask(jobs[jobIndex], 1));
      }
    }
  }

  /// <summary>
  /// Holds the job object rather than its index, so it still reaches the right job if cancelTask
  /// shifted indices during the wait. It does nothing if the job was already unsuspended.
  /// </summary>
  IEnumerator unsuspendTask(job toReopen, float wait) {
    yield return new WaitForSeconds(wait);
    if (toReopen != null && toReopen.suspended) {
      toReopen.suspended = false;
      playerBuilder.self.updateJobCell(toReopen.pos.x, toReopen.pos.y, toReopen.pos.z, false);
    } 
  }

  /// <summary>
  /// Called every 2 seconds by checkForTask and after each finished task. The priority order is: a
  /// breakdown (non-officials with breakCount above 5 head for an airlock and stop here), an
  /// official's demand, a need if free and jobless, a job from the shared list, and finally idle
  /// recreation.
  /// </summary>
  void findSomethingToDo() {
    if (dead == false && suiciding == false) {
      if (breakCount > 5 && role != 7) {
        StartCoroutine(airlockSuicide());
        return;
      }
      // Officials spend one breakCount per demand and then carry on with the checks below.
      if (breakCount > 0 && role == 7 && performingTask == false) {
        breakCount--;
        StartCoroutine(makeDemand());
      }

      int need = checkNeeds();
      // Needs are served only when no job is held, so a crew member finishes or drops its job
      // first.
      if (need > 0 && inAction == false && gettingNeed == false && currentJob == -1) {
        StartCoroutine(getNeed());
        return;
      }
      
      if (currentJob == -1 && (inAction == false && gettingNeed == false)) {
        if (role != 7) {//managers do not do jobs

        int tries = 0;

        // A botanist carrying more than 30 food first looks for an open delivery job (newCell 25)
        // whose store holds less than 480. Both searches skip jobs that are already assigned,
        // suspended, for another role, or that list this meepID as unreachable.
        if (carriedFood > 30 && role == 6) {
          for(int i = 0; i < jobs.Count; i++) {
            if (jobs[i].assigned == 0 && role == jobs[i].role && jobs[i].suspended == false && jobs[i].noPathID.Contains(meepID) == false && jobs[i].newCell == 25 && playerBuilder.storedFood[jobs[i].pos.z, jobs[i].pos.x, jobs[i].pos.y] < 480) {
              currentJob = i;
              jobs[i].assigned++;
              playerBuilder.self.updateJobCell(jobs[currentJob].pos.x, jobs[currentJob].pos.y, jobs[currentJob].pos.z, false);
              StartCoroutine(performTask());
              return;
            }
            //restart loop to find another job
            if (i == jobs.Count-1 && tries < 3) {
              tries++;
              i = 0;
            }
          }
        }

        for(int i = 0; i < jobs.Count; i++) {
          if (jobs[i].assigned == 0 && role == jobs[i].role && jobs[i].suspended == false && jobs[i].noPathID.Contains(meepID) == false) {

            // Delivery jobs are skipped for botanists carrying less than 15 food, so they take a
            // farming stage instead.
            if (!(jobs[i].newCell == 25 && jobs[i].role == 6 && carriedFood < 15)) {
              currentJob = i;
              jobs[i].assigned++;
              playerBuilder.self.updateJobCell(jobs[currentJob].pos.x, jobs[currentJob].pos.y, jobs[currentJob].pos.z, false);
              StartCoroutine(performTask());
              break;
            }
          }
          //restart loop to find another job
          if (i == jobs.Count-1 && tries < 2) {
            tries++;
            i = 0;
          }
        }
        
        }

        //no jobs found - perform idle actions
        if (currentJob == -1 && recreation == false) {
          // Random.Range on ints excludes the top value, so the threshold is redrawn between 6 and
          // 17 on each tick. At one tick per 2 seconds, recreation starts after roughly 12 to 34
          // idle seconds.
          idleCount++;
          if (idleCount >= UnityEngine.Random.Range(6, 18)) {
            idleCount = 0;
            StartCoroutine(goToRecreation());
          }
        }
      }
    }
  }

  /// <summary>
  /// Returns 1 for food, 2 for sleep, and 0 for neither. Hunger wins over tiredness: hunger 65 and
  /// tiredness 10 with foodDelay 0 gives 1. A positive delay hides its own need and lets the other
  /// one through.
  /// </summary>
  int checkNeeds() {
    int need = 0;
    if (hunger < 70 && foodDelay == 0) {
      need = 1;
    } else if (tiredness < 20 && sleepDelay == 0) {
      need = 2;
    }

    return need;
  }

  /// <summary>
  /// Finishes the current job once its progress reaches 0. If any crew member stands on the job
  /// cell, the job is put back, suspended, and that crew member is nudged off with move. Otherwise
  /// the result depends on the job role: roles below 3 change the cell, roles 3 and 4 produce an
  /// item into inventory, role 5 clears filth, and role 6 advances the farm cycle.
  /// </summary>
  void completeTask() {

    bool meepOnCell = false;
    int meepWithMe = 0;
    for(int i = 0; i < meeps.Count; i++) {
      // The search covers every crew member, including this one, and takes the first match.
      if (meeps[i].p.z == jobs[currentJob].pos.z && meeps[i].p.x == jobs[currentJob].pos.x && meeps[i].p.y == jobs[currentJob].pos.y) {
        meepOnCell = true;
        meepWithMe = i;
        break;
      }
    }

    if (!meepOnCell) {

    // newCell 0 means a removal, whose recipe is reclaimed into storage; any other value is a
    // build.
    if (jobs[currentJob].role < 3) {
      
      aud.Stop();
      cord pos = new cord(jobs[currentJob].pos.x, jobs[currentJob].pos.y, jobs[currentJob].pos.z);
      if (jobs[currentJob].newCell == 0) {
        int reclaim = playerBuilder.itemID[jobs[currentJob].pos.z, jobs[currentJob].pos.x, jobs[currentJob].pos.y];
        int reclaimTotal = 0;
        if (jobs[currentJob].role != 1) {
          // A removal by a non-miner inside the main range lowers renown by one, and every build
          // raises it by one.
          if (playerBuilder.cellInMainRange(jobs[currentJob].pos)) {
            builderUI.renown--;
          }
        }
        // The reclaim total is the sum of the 16 recipe entries for the tile (newCellType 0) or
        // the item (newCellType 1) being removed.
        if (jobs[currentJob].newCellType == 0) {
          for(int i = 0; i < 16; i++) {
            reclaimTotal += builderUI.tileRecipes[playerBuilder.cellID[pos.z, pos.x, pos.y], i];
          }
        } else if (jobs[currentJob].newCellType == 1) {
          for(int i = 0; i < 16; i++) {
            reclaimTotal += builderUI.itemRecipes[reclaim, i];
          }
        }

        // If the reclaimed materials would overflow storage, the job is suspended with progress
        // raised to 1, so the next working tick completes it again. Example: storage at 95 of 100
        // with a reclaim of 8 gives 103, so the removal waits.
        if (inventory.storage+reclaimTotal > inventory.maxStorage) {
          jobs[currentJob].progress++;
          jobs[currentJob].assigned--;
          suspendTask(currentJob);
          currentJob = -1;
          findSomethingToDo();
          runTimeLog.self.log("task cancelled: storage full", p);
          return;
        }
      } else {
        builderUI.renown++;
      }

      playerBuilder.self.changeCell(jobs[currentJob]);
      // The position was copied before cancelTask removes the job, so the markers of the cell and
      // all six neighbours can still be refreshed afterwards.
      cord[] cs = getImmediateAdjacents(pos);
      for(int i = 0; i < cs.Length; i++) {
        playerBuilder.self.updateJobCell(cs[i].x, cs[i].y, cs[i].z, true);
      }
      cancelTask(currentJob);

      playerBuilder.self.updateJobCell(pos.x, pos.y, pos.z, false);
    } else if (jobs[currentJob].role == 3) {
      aud.Stop();
      // Production needs at least one free storage slot. A full store suspends the job, which
      // suspendTask reopens after 1 second, and gives it one more tick of progress.
      if (inventory.storage >= inventory.maxStorage) {
        runTimeLog.self.log("refinery task delayed: storage full", p);
        jobs[currentJob].progress += 1;
        jobs[currentJob].assigned--;
        suspendTask(currentJob);
        currentJob = -1;
        findSomethingToDo();
      } else {
        // Tutorial step 19 counts produced items and advances after the tenth.
        if (tutorial.doingTutorial && tutorial.progress == 19) {
          tutorial.sub2++;
          if (tutorial.sub2 == 10) {
            tutorial.self.addProgress(19);
          }
        }
        inventory.editItem(jobs[currentJob].newCell, 1);
        // Both the open request count and the assigned count for this item drop by one once it is
        // produced.
        builderUI.refineryRequest[jobs[currentJob].newCell]--;
        builderUI.assignedRequests[jobs[currentJob].newCell]--;
        builderUI.self.updateRequestInfo();
        cord pos = new cord(jobs[currentJob].pos.x, jobs[currentJob].pos.y, jobs[currentJob].pos.z);
        cancelTask(currentJob);
        playerBuilder.self.updateJobCell(pos.x, pos.y, pos.z, true);
      }
    } else if (jobs[currentJob].role == 4) {
      aud.Stop();
      if (inventory.storage >= inventory.maxStorage) {
        runTimeLog.self.log("Laboratory task delayed: storage full", p);
        jobs[currentJob].progress += 1;
        jobs[currentJob].assigned--;
        suspendTask(currentJob);
        currentJob = -1;
        findSomethingToDo();
      } else {
        inventory.editItem(jobs[currentJob].newCell, 1);
        builderUI.refineryRequest[jobs[currentJob].newCell]--;
        builderUI.assignedRequests[jobs[currentJob].newCell]--;
        builderUI.self.updateRequestInfo();
        cord pos = new cord(jobs[currentJob].pos.x, jobs[currentJob].pos.y, jobs[currentJob].pos.z);
        cancelTask(currentJob);
        playerBuilder.self.updateJobCell(pos.x, pos.y, pos.z, true);
      }
    } else if (jobs[currentJob].role == 5) {

      cord pos = new cord(jobs[currentJob].pos.x, jobs[currentJob].pos.y, jobs[currentJob].pos.z);
      cancelTask(currentJob);
      playerBuilder.self.updateJobCell(pos.x, pos.y, pos.z, true);
    } else if (jobs[currentJob].role == 6) {
      // Farm cycle on one cell, each stage ending with the job suspended for 8 seconds. The stages
      // run 0 to 1 to 2 to 23 with progress 7, 7 and 2. Stage 23 changes the cell, moves to 24
      // with progress 2 and adds 18 to 24 food to carriedFood. Stage 24 changes the cell again and
      // returns to 0 with progress 7. newCell 25 is a delivery job and stays open.
      if (jobs[currentJob].newCell == 24) {
        playerBuilder.self.changeCell(jobs[currentJob]);
        jobs[currentJob].newCell = 0; //retrieve fungus tile
        jobs[currentJob].progress = 7;
      } else if (jobs[currentJob].newCell == 23) {
        playerBuilder.self.changeCell(jobs[currentJob]);
        jobs[currentJob].newCell = 24; //retrieve fungus 
        jobs[currentJob].progress = 2;
        carriedFood += UnityEngine.Random.Range(18, 25);
      } else if (jobs[currentJob].newCell == 0) {
        jobs[currentJob].newCell = 1;
        jobs[currentJob].progress = 7;
      } else if (jobs[currentJob].newCell == 1) {
        jobs[currentJob].newCell = 2;
        jobs[currentJob].progress = 7;
      } else if (jobs[currentJob].newCell == 2) {
        jobs[currentJob].newCell = 23;
        jobs[currentJob].progress = 2;
      } else if (jobs[currentJob].newCell == 25) {
        // Delivery tops the store up to 500. Example: a store at 490 with 30 carried takes 10, and
        // the crew member keeps 20.
        jobs[currentJob].progress = 2;
        cord store = new cord(jobs[currentJob].pos, 0, 0, 0);
        int toPut = carriedFood;
        if (500-playerBuilder.storedFood[store.z, store.x, store.y] < carriedFood) {
          toPut = 500 - playerBuilder.storedFood[store.z, store.x, store.y];
        }
        playerBuilder.storedFood[store.z, store.x, store.y] += toPut;
        carriedFood -= toPut;
      }
      // The job is released for any crew member, and only the non-delivery stages are suspended.
      jobs[currentJob].assigned--;
      if (jobs[currentJob].newCell != 25) {
        suspendTask(currentJob);
      }
      currentJob = -1;
      inAction = false;
    }

    findSomethingToDo();
    } else {
      // Progress goes back up by one so a single working tick completes the job once the cell is
      // clear.
      jobs[currentJob].progress++;
      suspendTask(currentJob);
      findSomethingToDo();
      meeps[meepWithMe].move();
    }
  }

  /// <summary>
  /// Decision loop: runs every 2 seconds and restarts itself as a new coroutine each time.
  /// </summary>
  IEnumerator checkForTask() {
    yield return new WaitForSeconds(2);
    findSomethingToDo();
    StartCoroutine(checkForTask());
  }

  /// <summary>
  /// Idle activity. Indoors and unsuited, the crew member walks to a random cell of a room that has
  /// seating. Officials prefer rooms with a desk and others prefer rooms without one, falling back
  /// to all seating rooms if none match. A suited crew member first goes to take the suit off, and
  /// one outdoors first goes back through an airlock. Those cases wait 0.5 seconds and call this
  /// again while no job is held, so the detours chain until the walk can start.
  /// </summary>
  IEnumerator goToRecreation() {
    if(recreation == false) {
      recreation = true;
      if (inAction == false && performingTask == false && gettingNeed == false) {
        if (indoors) {
          if (suited) {
            bool valid = checkCellSuitable(p);
            if (valid) {
              StartCoroutine(getUnsuited());
            } else {
              findSuit();
            }
          } else {
            List<int> seatInRooms = new List<int>();
            for(int i = 0; i < playerBuilder.seating.Count; i++) {
              if (seatInRooms.Contains(playerBuilder.roomID[playerBuilder.seating[i].z, playerBuilder.seating[i].x, playerBuilder.seating[i].y]) == false) {
                seatInRooms.Add(playerBuilder.roomID[playerBuilder.seating[i].z, playerBuilder.seating[i].x, playerBuilder.seating[i].y]);
              }
            }

            List<int> preferred = new List<int>();
            for(int i = 0; i < seatInRooms.Count; i++) {
              if (role == 7) {
                for(int j = 0; j < playerBuilder.desks.Count; j++) {
                  if (playerBuilder.rooms[seatInRooms[i]].Contains(playerBuilder.desks[j])) {
                    preferred.Add(seatInRooms[i]);
                    break;
                  }
                }
              } else {
                bool noDesk = true;
                for(int j = 0; j < playerBuilder.desks.Count; j++) {
                  if (playerBuilder.rooms[seatInRooms[i]].Contains(playerBuilder.desks[j])) {
                    noDesk = false;
                    break;
                  }
                }
                if (noDesk) {
                  preferred.Add(seatInRooms[i]);
                }
              }
            }

            if (preferred.Count > 0) {
              seatInRooms.Clear();
              seatInRooms.AddRange(preferred);
            }

            if (seatInRooms.Count > 0) {
              int room = seatInRooms[UnityEngine.Random.Range(0, seatInRooms.Count)];
              cord spot = new cord(playerBuilder.rooms[room][UnityEngine.Random.Range(0, playerBuilder.rooms[room].Count)], 0, 0, 0);
              bool viable = false;
              if (builderUI.walkableTiles.Contains(playerBuilder.cellID[spot.z, spot.x, spot.y])) {
                // A spot is usable if it is a walkable tile with no item (0) or with item 21.
                // Otherwise a random usable spot in the same room is taken, and if there is none
                // the original spot is kept.
                if (playerBuilder.itemID[spot.z, spot.x, spot.y] == 0  || playerBuilder.itemID[spot.z, spot.x, spot.y] == 21) {
                  viable = true;
                }
              }
              if (viable == false) {
                List<int> freeSpots = new List<int>();
                for(int i = 0; i < playerBuilder.rooms[room].Count; i++) {
                  if (builderUI.walkableTiles.Contains(playerBuilder.cellID[playerBuilder.rooms[room][i].z, playerBuilder.rooms[room][i].x, playerBuilder.rooms[room][i].y])) {
                    if (playerBuilder.itemID[playerBuilder.rooms[room][i].z, playerBuilder.rooms[room][i].x, playerBuilder.rooms[room][i].y] == 0 || playerBuilder.itemID[playerBuilder.rooms[room][i].z, playerBuilder.rooms[room][i].x, playerBuilder.rooms[room][i].y] == 21) {
                      freeSpots.Add(i);
                    }
                  }
                }
                if (freeSpots.Count > 0) {
                  spot = new cord(playerBuilder.rooms[room][freeSpots[UnityEngine.Random.Range(0, freeSpots.Count)]], 0, 0, 0);
                }
              }
              cord[] emptyPath = new cord[0];
              StartCoroutine(pathToLocation(spot, false, true, emptyPath));
            }
            // The walk runs in its own coroutine. recreation is cleared at once so a later idle
            // tick can start another.
            recreation = false;
            yield break;
          }
        } else if (indoors == false) {
          bool valid = checkCellAirlock(p);
          if (valid) {
            StartCoroutine(useAirlock());
          } else {
            findAirlock();
          }
        }
      }

      yield return new WaitForSeconds(0.5f);
      recreation = false;

      if (currentJob == -1) {
        StartCoroutine(goToRecreation());
      }
    }
  }

  /// <summary>
  /// Public entry for throwing this crew member out. Without a direction, one of 0 to 3 is drawn,
  /// since Random.Range excludes 4.
  /// </summary>
  public void flingIntoSpace(int direction = -1) {
    if (direction == -1) {
      direction = UnityEngine.Random.Range(0, 4);
    }
    StartCoroutine(spaceSpin(direction));
  }

  /// <summary>
  /// Kills the crew member by sending it out through the hull. The exit cell offset by direction is
  /// 0: x-1, 1: y+1, 2: x+1, 3: y-1, the same convention as airlock rotation in useAirlock. The
  /// crew member is marked dead, its job is dropped, and it leaves meeps before the drift, so the
  /// rest of the crew stops counting it at once. It then drifts for 500 steps of 0.02 seconds,
  /// about 10 seconds, losing 0.002 alpha per step, before being destroyed.
  /// </summary>
  IEnumerator spaceSpin(int direction) {
    int tx = 0;
    int ty = 0;
    if (direction == 0) {
      tx--;
    } if (direction == 1) {
      ty++;
    } if (direction == 2) {
      tx++;
    } if (direction == 3) {
      ty--;
    }
    cord exitCell = new cord(p, tx, ty, 0);
    // Leaving from indoors calls osmosisRooms on the current room with 0, as useAirlock does when
    // going out.
    if (indoors) {
      int roomid1 = currentRoomID();
      if (roomid1 != -1) {
        playerBuilder.osmosisRooms(roomid1, 0);
      }
    }
    if (playerBuilder.itemID[exitCell.z, exitCell.x, exitCell.y] > 0) {
      playerBuilder.animateItem(exitCell.x, exitCell.y, exitCell.z);
    }
    dead = true;
    dropTask("jumped out of an airlock");
    inAction = false;
    performingTask = false;
    gettingNeed = false;
    meeps.Remove(this);
    reIndexMeeps();
    anim.Play("meepleSpinStart"+skin);
    Color c = ren.color;
    Vector3 v = this.transform.position;
    float y = ydiff / 10;
    float x = xdiff / 10;
    float z = 0.01f;
    if (direction == 0) {
      y = y*-1;
    } if (direction == 2) {
      x = x*-1;
    } if (direction == 3) {
      y = y*-1;
      x = x*-1;
    }
    for(int i = 0; i < 500; i++) {

      v.x += x;
      v.y += y;
      v.z -= z;
      transform.position = v;
      if (playerBuilder.self.camFollowID == meepID) {
        playerBuilder.self.camUpdate();
      }
      c.a -= 0.002f;
      ren.color = c;
      yield return new WaitForSeconds(0.02f);
    }

    Destroy(gameObject);
  }

  /// <summary>
  /// Officials' order loop. With no demandCell, a random walkable room cell is chosen; the official
  /// walks there, and this loop restarts every 0.5 seconds while demandCell is in range until it
  /// arrives. On arrival it faces a random horizontal neighbour, issues one tryMouseDown there,
  /// gains 5 mood and clears demandCell.
  /// </summary>
  IEnumerator makeDemand() {
    if (performingTask == false) {
      performingTask = true;

      List<cord> possibleTiles = new List<cord>();
      if (!playerBuilder.cellInRange(demandCell)) {
        for(int i = 0; i < playerBuilder.rooms.Count; i++) {
          for(int j = 0; j < playerBuilder.rooms[i].Count; j++) {
            if (pathfinding.checkCellWalkable(playerBuilder.rooms[i][j])) {
              possibleTiles.Add(playerBuilder.rooms[i][j]);
            }
          }
        }
        if (possibleTiles.Count > 0) {
          demandCell = possibleTiles[UnityEngine.Random.Range(0, possibleTiles.Count)];
        } else {
          // There is no walkable room cell at all, so the official gives up without a target.
          performingTask = false;
          yield break;
        }
      }

      if (!cord.same(p, demandCell)) {
        // Walking starts only when no other action runs; otherwise the next loop round tries
        // again.
        if (!inAction) {
          cord[] emptyPath = new cord[0];
          StartCoroutine(pathToLocation(demandCell, false, true, emptyPath));
        }
      } else {
        //give an order
        cord[] adj = getImmediateAdjacents(p);
        // Random.Range(0, 4) picks one of the four horizontal neighbours.
        cord there = adj[UnityEngine.Random.Range(0, 4)];

        int dir = getDirectionOfNextCell(p, there);
        if (dir == 0) {
          anim.Play("meepleOrderNW");
        } else if (dir == 1) {
          anim.Play("meepleOrderNE");
        } else if (dir == 2) {
          anim.Play("meepleOrderSW");
        } else if (dir == 3) {
          anim.Play("meepleOrderSE");
        }

        bool jobhere = false;
        for(int i = 0; i < jobs.Count; i++) {
          if (cord.same(jobs[i].pos, there) && jobs[i].role == 2) {
            jobhere = true;
            break;
          }
        }
        // Draws a random tile id from 1 to 4. It counts as affordable unless some positive recipe
        // entry exceeds the inventory for that resource.
        int tileid = UnityEngine.Random.Range(1, 5);
        bool hasTileResources = true;
        for(int i= 0; i < 16; i++) {
            if (inventory.inv[i] < builderUI.tileRecipes[tileid, i] && builderUI.tileRecipes[tileid, i] > 0) {
              hasTileResources = false;
              break;
            }
        }

        // The kind of order depends on what is there. An existing role-2 job goes to tryMouseDown
        // with mode 3, an item with mode 2, and an empty tile with a random affordable tile and
        // mode 0. An existing tile gets a random affordable, buildable item with mode 1, or mode 2
        // if none fits.
        if (jobhere) {
          playerBuilder.self.tryMouseDown(there, 3, 0, -1);
        } else if (playerBuilder.itemID[there.z, there.x, there.y] != 0) {
          playerBuilder.self.tryMouseDown(there, 2, 0, -1);
        } else if (playerBuilder.cellID[there.z, there.x, there.y] == 0 && hasTileResources) {
          playerBuilder.self.tryMouseDown(there, 0, tileid, -1);
        } else if (playerBuilder.cellID[there.z, there.x, there.y] != 0) {

          List<int> affordableItems = new List<int>();
          for(int i = 0; i < playerBuilder.anims.Length; i++) {
            if (!builderUI.nonDemandableItem.Contains(i)) {
              bool inStock = true;
              for(int j = 0; j < 16; j++) {
                if (inventory.inv[j] < builderUI.itemRecipes[i, j] && builderUI.itemRecipes[i, j] > 0) {
                  inStock = false;
                  break;
                }
              }
              if (inStock) {
                affordableItems.Add(i);
              }
            }
          }

          int rotat = UnityEngine.Random.Range(0, 4);
          int itemid = affordableItems.Count > 0 ? affordableItems[UnityEngine.Random.Range(0, affordableItems.Count)] : -1;
          int[] cells = playerBuilder.self.GetAdjacentCellIDs(there.x, there.y, there.z);
          int[] items = playerBuilder.self.GetAdjacentItemIDs(there.x, there.y, there.z);
          // The first random choice is tested with a random rotation. If it cannot be built, the
          // remaining affordable items are filtered by the same rotation and one is drawn from
          // those.
          bool buildable = itemid != -1 && furniture.canBuild(items, cells, itemid, rotat);
          if (!buildable) {
            List<int> buildableItems = new List<int>();
            affordableItems.Remove(itemid);
            for(int i = 0; i < affordableItems.Count; i++) {
              if (furniture.canBuild(items, cells, affordableItems[i], rotat)) {
                buildableItems.Add(affordableItems[i]);
              }
            }
            if (buildableItems.Count > 0) {
              itemid = buildableItems[UnityEngine.Random.Range(0, buildableItems.Count)];
            } else {
              itemid = -1;
            }
          }

          if (itemid == -1) {
            playerBuilder.self.tryMouseDown(there, 2, 0, -1);
          } else if (furniture.canBuild(items, cells, itemid, rotat)) {
            playerBuilder.self.tryMouseDown(there, 1, itemid, rotat);
          }
        } else {
          // The tile is empty and no tile is affordable, so there is nothing to order and a new
          // target is drawn straight away.
          performingTask = false;
          demandCell = new cord(-1, -1, -1);
          StartCoroutine(makeDemand());
          yield break;
        }
        mood(5, "gave an order");
        runTimeLog.self.log(meepName+" gave an order", p);

        yield return new WaitForSeconds(0.6f);

        if(dir == 0) {
          anim.Play("meepleNW"+skin);
        } else if (dir == 1) {
          anim.Play("meepleNE"+skin);
        } else if (dir == 2) {
          anim.Play("meepleSW"+skin);
        } else if (dir == 3) {
          anim.Play("meepleSE"+skin);
        }

        demandCell = new cord(-1, -1, -1);
      }

      yield return new WaitForSeconds(0.5f);
      performingTask = false;
      if (playerBuilder.cellInRange(demandCell)) {
        StartCoroutine(makeDemand());
      }
    }
  }

  /// <summary>
  /// Breakdown path for non-officials. Each round drops any job, then takes one step toward
  /// leaving: take the suit off at a rack, walk to an exit airlock, or, if outdoors, come in
  /// through an entrance airlock first. Standing on an exit airlock unsuited throws the crew member
  /// out in the airlock's rotation direction. Rounds repeat every 0.5 seconds while no job is held,
  /// which dropTask ensures.
  /// </summary>
  IEnumerator airlockSuicide() {
    dropTask("depressed");

    if (suiciding == false && dead == false) {
      suiciding = true;
      if (!inAction) {
        if (indoors) {
          if (suited) {
            bool valid = checkCellSuitable(p);
            if (valid) {
              StartCoroutine(getUnsuited());
            } else {
              findSuit();
            }
          } else {
            bool valid = checkCellAirlock(p);
            if (valid) {
              runTimeLog.self.log(meepName+" jumped out of an airlock", p);
              int d = playerBuilder.itemRotation[p.z, p.x, p.y];
              StartCoroutine(spaceSpin(d));
            } else {
              findAirlock();
            }
          }
        } else if (indoors == false) {
          bool valid = checkCellAirlock(p);
          if (valid) {
            StartCoroutine(useAirlock());
          } else {
            findAirlock();
          }
        }
      }

      yield return new WaitForSeconds(0.5f);
      suiciding = false;
      if (currentJob == -1) {
        StartCoroutine(airlockSuicide());
      }
    }
  }

  /// <summary>
  /// Serves the need from checkNeeds one step at a time. Outdoors it comes in through an airlock,
  /// and suited it takes the suit off. Then, for food, it eats what it carries (at a seat if
  /// possible) or fetches food; for sleep, it uses a neighbouring bed or goes to find one. Each
  /// step starts a coroutine or a walk. This loop re-checks after 0.5 seconds and runs again while
  /// a need remains, so the next step follows.
  /// </summary>
  IEnumerator getNeed() {
    if(gettingNeed == false) {
      gettingNeed = true;
      int need = checkNeeds();
      if (!inAction) {
        if (need > 0) {
          if (need == 1) { //get food and eat
            if (indoors) {
              if (suited) {
                bool valid = checkCellSuitable(p);
                if (valid) {
                  StartCoroutine(getUnsuited());
                } else {
                  findSuit();
                }
              } else {
                bool carryFood = false;
                // 10 food is one meal, which is what eatYourFood removes.
                if (carriedFood >= 10) {
                  carryFood = true;
                }
                if (carryFood) {
                  bool valid = canSitAndEat(p);
                  if (valid) {
                    StartCoroutine(eatYourFood());
                  } else {
                    findEatingSpot();
                  }
                } else {
                  bool valid = canGetFoodHere(p);
                  if (valid) {
                    StartCoroutine(getFoodFromAdjacent());
                  } else {
                    findFood();
                  }
                }
              }
            } else if (indoors == false) {
              bool valid = checkCellAirlock(p);
              if (valid) {
                StartCoroutine(useAirlock());
              } else {
                findAirlock();
              }
            }

          } else if (need == 2) {
            if (indoors) {
              if (suited) {
                bool valid = checkCellSuitable(p);
                if (valid) {
                  StartCoroutine(getUnsuited());
                } else {
                  findSuit();
                }
              } else {
                bool valid = checkBedAdjacent(p);
                if (valid) {
                  StartCoroutine(goToSleep());
                } else {
                  findBed();
                }
              }
            } else if (indoors == false) {
              bool valid = checkCellAirlock(p);
              if (valid) {
                StartCoroutine(useAirlock());
              } else {
                findAirlock();
              }
            }
          }


        } else {
          // With no need, the guard is cleared and the loop exits without the 0.5-second wait.
          gettingNeed = false;
          yield break;
        }
      }

      yield return new WaitForSeconds(0.5f);
      need = checkNeeds();
      gettingNeed = false;
      if (need > 0) {
        StartCoroutine(getNeed());
      }
    }
  }

  /// <summary>
  /// Snaps the sprite to the position of cell p, 0.005 lower in z, and moves the camera if it is
  /// following this crew member.
  /// </summary>
  void reAlignPosition() {
    Vector3 v = playerBuilder.getCellPosition(p.x, p.y, p.z);
    v.z = v.z - 0.005f;
    this.gameObject.transform.position = v;
    if (playerBuilder.self.camFollowID == meepID) {
      playerBuilder.self.camUpdate();
    }
  }

  /// <summary>
  /// Eats one meal of 10 carried food. At a valid seat it takes 0.2 + 8 seconds, restores 40 hunger
  /// and gives +5 mood for healthy food or +2 otherwise. Standing, it takes 4 seconds, restores 30
  /// and costs 5 mood (10 for officials). Afterwards the seat reservation is released and a filth
  /// drop follows after 0.1 to 2.1 seconds.
  /// </summary>
  IEnumerator eatYourFood() {
    reAlignPosition();
    inAction = true;
    bool canSit = canSitAndEat(p);
    if (canSit) {
      // The seat's rotation decides which way the crew member sits.
      int rotation = playerBuilder.itemRotation[p.z, p.x, p.y];
      if (rotation == 0) {
        anim.Play("meepleSitSE"+skin);
        yield return new WaitForSeconds(0.2f);
        anim.Play("meepleSitEatSE"+skin);
      } else if (rotation == 1) {
        anim.Play("meepleSitNE"+skin);
        yield return new WaitForSeconds(0.2f);
        anim.Play("meepleSitEatNE"+skin);
      } else if (rotation == 2) {
        anim.Play("meepleSitNW"+skin);
        yield return new WaitForSeconds(0.2f);
        anim.Play("meepleSitEatNW"+skin);
      } else if (rotation == 3) {
        anim.Play("meepleSitSW"+skin);
        yield return new WaitForSeconds(0.2f);
        anim.Play("meepleSitEatSW"+skin);
      }
      aud.PlayOneShot(Resources.Load("Audio/Meeple/eating") as AudioClip);
      carriedFood -= 10;
      hunger = hunger + 40;
      if (healthyFood) {
        mood(5, "enjoyed a healthy meal");
      } else {
        mood(2, "enjoyed a meal");
      }
      yield return new WaitForSeconds(8);
      StartCoroutine(idleWalk());
      bool isHQ = false;
      // A non-official eating in a room with a desk costs every official 5 mood. An official
      // eating in a room without a desk loses 5 itself.
      for(int i = 0; i < playerBuilder.desks.Count; i++) {
        if(playerBuilder.rooms[playerBuilder.roomID[p.z, p.x, p.y]].Contains(playerBuilder.desks[i])) {
          isHQ = true;
          if (role != 7) {
            for (int j = 0; j < meeps.Count; j++) {
              if(meeps[j].role == 7) {
                meeps[j].mood(-5, "workers in private dining");
              }
            }
          }
          break;
        }
      }
      if (!isHQ && role == 7) {
        mood(-5, "used public dining");
      }
    } else {
      anim.Play("meepleStandEat"+skin);
      aud.PlayOneShot(Resources.Load("Audio/Meeple/eating") as AudioClip);
      carriedFood -= 10;
      hunger = hunger + 30;
      if (role == 7) {
        mood(-10, "ate standing up");
      } else {
        mood(-5, "ate standing up");
      }
      yield return new WaitForSeconds(4);
      anim.Play("meepleSW"+skin);
    }
    inAction = false;
    gettingNeed = false;
    currentSeat = new cord(0, 0, 0);

    StartCoroutine(idleWalk());
    StartCoroutine(poop(UnityEngine.Random.Range(0.1f, 2.1f)));
  }

  /// <summary>
  /// Work loop for the current job, one tick every 0.25 seconds (0.05 before the body and 0.2
  /// after). A tick first decides which side of the hull the work is done from. It then either
  /// moves the crew member toward the job (suit, airlock or path) or, when adjacent, lowers
  /// progress by one and plays the work animation. completeTask runs when progress reaches 0.
  /// Example: progress 5 takes five adjacent ticks, about 1.25 seconds.
  /// </summary>
  IEnumerator performTask() {
    if (currentJob != -1 && performingTask == false) {
      yield return new WaitForSeconds(0.05f);
      performingTask = true;
      if (inAction == false && gettingNeed == false && dead == false) {

        bool desiredIndoors = false;
        // desiredIndoors is the side of the hull the work must be done from. Production roles (3
        // and above) always work indoors.
        if (jobs[currentJob].role > 2) {
          desiredIndoors = true;
        } else if (jobs[currentJob].newCellType == 0) {
          // Tile jobs: a target that is currently walkable is worked from inside, and anything
          // else from outside. Type 2 jobs are worked from inside when an item is there. Furniture
          // jobs are worked from outside only for outdoor furniture.
          if (pathfinding.checkCellWalkable(jobs[currentJob].pos)) {
            desiredIndoors = true;
          } else {
            desiredIndoors = false;
          }
        } else if (jobs[currentJob].newCellType == 2) {
          if (playerBuilder.itemID[jobs[currentJob].pos.z, jobs[currentJob].pos.x, jobs[currentJob].pos.y] != 0) {
            desiredIndoors = true;
          } else {
            desiredIndoors = false;
          }
        } else if (jobs[currentJob].newCellType == 1) {
          if (builderUI.outdoorFurniture.Contains(jobs[currentJob].newCell)) {
            desiredIndoors = false;
          } else {
            desiredIndoors = true;
          }
        }
        cord toBuild = new cord(jobs[currentJob].pos, 0, 0, 0);
        bool hasTarget = false;
        cord[] adj = getImmediateAdjacents(jobs[currentJob].pos);
        // Standing on any of the six neighbours of the job cell counts as in reach. This is
        // checked only when the crew member is already on the right side of the hull.
        if (indoors == desiredIndoors) { //use blocked ids of furniture, if is furniture and indoors
          for(int i = 0; i < adj.Length; i++) {
            if (p.z == adj[i].z && p.x == adj[i].x && p.y == adj[i].y) {
              hasTarget = true;
              break;
            }
          }

          // Furniture covers more than one cell. getBlockedIDs gives eight entries for the cells
          // around the job cell, and entry i maps to offset 0 (+1,-1), 1 (+1,0), 2 (+1,+1), 3
          // (0,-1), 4 (0,+1), 5 (-1,-1), 6 (-1,0), 7 (-1,+1). Entries of -1, 0, 9, 10 or 11 are
          // skipped. The rest are footprint cells, and standing next to any of them also counts as
          // in reach.
          if (!hasTarget && jobs[currentJob].newCellType == 1) {
            List<cord> tiles = new List<cord>();
            int[] blockedTiles = furniture.getBlockedIDs(jobs[currentJob].newCell, jobs[currentJob].rotation);
            for(int i = 0; i < blockedTiles.Length; i++) {
              if (blockedTiles[i] != -1 && blockedTiles[i] != 0 && blockedTiles[i] != 9 && blockedTiles[i] != 10 && blockedTiles[i] != 11) {
                int tx = 0;
                int ty = 0;
                if (i == 0) {
                  tx++;
                  ty--;
                } else if (i == 1) {
                  tx++;
                } else if (i == 2) {
                  tx++;
                  ty++;
                } else if (i == 3) {
                  ty--;
                } else if (i == 4) {
                  ty++;
                } else if (i == 5) {
                  tx--;
                  ty--;
                } else if (i == 6) {
                  tx--;
                } else if (i == 7) {
                  tx--;
                  ty++;
                }
                tiles.Add(new cord(jobs[currentJob].pos, tx, ty, 0));
              }
            }
            //get meep to target sides
            if (tiles.Count > 0) {
              for(int i = 0; i < tiles.Count; i++) {
                cord[] cs = getImmediateAdjacents(tiles[i]);
                for(int j = 0; j < cs.Length; j++) {
                  if (p.z == cs[j].z && p.x == cs[j].x && p.y == cs[j].y) {
                    hasTarget = true;
                    toBuild = new cord(cs[j], 0, 0, 0);
                    break;
                  }
                }
                if (hasTarget) {
                  break;
                }
              }
            }
          }
        }

        if (hasTarget == false) {
            if (indoors == desiredIndoors) {
              // On the right side but not in reach, a suit worn indoors is taken off first;
              // otherwise the crew member walks. For furniture, the path targets the job cell and
              // every footprint cell, so reaching any of them will do.
              if (suited && indoors) {
                bool valid = checkCellSuitable(p);
                if (valid) {
                  StartCoroutine(getUnsuited());
                } else {
                  findSuit(true);
                }
              } else {
                cord[] path = new cord[0];
                if (jobs[currentJob].newCellType == 1) {
                  List<cord> tiles = new List<cord>();
                  int[] blockedTiles = furniture.getBlockedIDs(jobs[currentJob].newCell, jobs[currentJob].rotation);
                  for(int i = 0; i < blockedTiles.Length; i++) {
                    if (blockedTiles[i] != -1 && blockedTiles[i] != 0 && blockedTiles[i] != 9 && blockedTiles[i] != 10 && blockedTiles[i] != 11) {
                      int tx = 0;
                      int ty = 0;
                      if (i == 0) {
                        tx++;
                        ty--;
                      } else if (i == 1) {
                        tx++;
                      } else if (i == 2) {
                        tx++;
                        ty++;
                      } else if (i == 3) {
                        ty--;
                      } else if (i == 4) {
                        ty++;
                      } else if (i == 5) {
                        tx--;
                        ty--;
                      } else if (i == 6) {
                        tx--;
                      } else if (i == 7) {
                        tx--;
                        ty++;
                      }
                      tiles.Add(new cord(jobs[currentJob].pos, tx, ty, 0));
                    }
                  }
                  //get meep to target sides
                  if (tiles.Count > 0) {
                    cord[] targets = new cord[tiles.Count + 1];
                    targets[0] = new cord(jobs[currentJob].pos, 0, 0, 0);
                    for(int i = 0; i < tiles.Count; i++) {
                      targets[i+1] = new cord(tiles[i], 0, 0, 0);
                    }
                    path = pathfinding.getPath(p, targets, indoors, true);
                  }

                }
                // standOnCell false stops one cell short of the target, next to it. isTask true
                // makes pathToLocation drop the job if no path exists.
                StartCoroutine(pathToLocation(jobs[currentJob].pos, true, false, path));
              }
            } else if (indoors && !desiredIndoors) {
              // To work outside from indoors, the crew member first gets a suit at a rack, then
              // uses an exit airlock.
              if (suited) {
                bool valid = checkCellAirlock(p);
                if (valid) {
                  StartCoroutine(useAirlock());
                } else {
                  findAirlock(true);
                }
              } else if (suited == false) {
                bool valid = checkCellSuitable(p);
                if (valid) {
                  StartCoroutine(getSuited());
                } else {
                  findSuit(true);
                }
              }
            } else if (indoors == false && desiredIndoors) {
              bool valid = checkCellAirlock(p);
              if (valid) {
                StartCoroutine(useAirlock());
              } else {
                findAirlock(true);
              }
            }
        }

        // Any of the navigation steps above can drop the job through dropTask. In that case the
        // loop resets and looks for new work.
        if (currentJob == -1) {
          performingTask = false;
          inAction = false;
          findSomethingToDo();
          if (!dead) {
          if (!suited) {
            anim.Play("meepleSE"+skin);
          } else {
            anim.Play("meepleFlyidleSE");
          }
          }
          yield break;
        }

        if (hasTarget && currentJob != -1) {
            // A refinery tick needs more than 2 power on the job's circuit and uses 2. Example:
            // power 3 leaves 1, while power 2 suspends the job and drops it for this crew member.
            if (jobs[currentJob].role == 3) { //use refinery power.
              int circuit = playerBuilder.circuitID[jobs[currentJob].pos.z, jobs[currentJob].pos.x, jobs[currentJob].pos.y];
              if (playerBuilder.circuitPower[circuit] > 2) {
                playerBuilder.circuitPower[circuit] -= 2;
              } else {
                jobs[currentJob].assigned--;
                suspendTask(currentJob);
                currentJob = -1;
                performingTask = false;
                inAction = false;
                if (!dead) {
                  if (!suited) {
                    anim.Play("meepleSE"+skin);
                  } else {
                    anim.Play("meepleFlyidleSE");
                  }
                }
                runTimeLog.self.log("Workshop has no power - task dropped", p);
                yield break;
              }
            }
            // Progress drops by one per adjacent tick, and the cell marker is refreshed to show
            // it.
            jobs[currentJob].progress--;
            playerBuilder.self.updateJobCell(jobs[currentJob].pos.x, jobs[currentJob].pos.y, jobs[currentJob].pos.z, false);
            int dirn = getDirectionOfNextCell(p, toBuild);
            // On the last tick the crew member faces the work in the idle pose, then finishes
            // through completeTask, which may pick a new job.
            if (jobs[currentJob].progress <= 0) {
              startedTask = false;
              if (!suited) {
                if (dirn == 0) { 
                  anim.Play("meepleNW"+skin);
                } else if (dirn == 1) {
                  anim.Play("meepleNE"+skin);
                } else if (dirn == 2) {
                  anim.Play("meepleSW"+skin);
                } else if (dirn == 3) {
                  anim.Play("meepleSE"+skin);
                } else if (dirn == 4) {
                  anim.Play("meepleSE"+skin);
                } else if (dirn == 5) {
                  anim.Play("meepleSW"+skin);
                } 
              } else {
                  if (dirn == 0) { 
                    anim.Play("meepleFlyidleNW");
                  } else if (dirn == 1) {
                    anim.Play("meepleFlyidleNE");
                  } else if (dirn == 2) {
                    anim.Play("meepleFlyidleSW");
                  } else if (dirn == 3) {
                    anim.Play("meepleFlyidleSE");
                  } else if (dirn == 4) {
                    anim.Play("meepleFlyidleSE");
                  } else if (dirn == 5) {
                    anim.Play("meepleFlyidleSE");
                  } 
              }

              completeTask();
            } else if (jobs[currentJob].role == 6) {
              // Farm stages above 22 use the fetch animation; the earlier stages use the
              // clipboard.
              if (jobs[currentJob].newCell > 22) {
                if (dirn == 0) { 
                  anim.Play("meepleGetItemNW"+skin);
                } else if (dirn == 1) {
                  anim.Play("meepleGetItemNE"+skin);
                } else if (dirn == 2) {
                  anim.Play("meepleGetItemSW"+skin);
                } else if (dirn == 3) {
                  anim.Play("meepleGetItemSE"+skin);
                } else if (dirn == 4) {
                  anim.Play("meepleGetItemNE"+skin);
                } else if (dirn == 5) {
                  anim.Play("meepleGetItemNE"+skin);
                } 
              } else {
                if (dirn == 0) { 
                  anim.Play("meepleClipboardNW");
                } else if (dirn == 1) {
                  anim.Play("meepleClipboardNE");
                } else if (dirn == 2) {
                  anim.Play("meepleClipboardSW");
                } else if (dirn == 3) {
                  anim.Play("meepleClipboardSE");
                } else if (dirn == 4) {
                  anim.Play("meepleClipboardNE");
                } else if (dirn == 5) {
                  anim.Play("meepleClipboardNE");
                } 
              }
            } else if (jobs[currentJob].role == 4) {
              if (dirn == 0) { 
                anim.Play("meepleResearchNW");
              } else if (dirn == 1) {
                anim.Play("meepleResearchNE");
              } else if (dirn == 2) {
                anim.Play("meepleResearchSW");
              } else if (dirn == 3) {
                anim.Play("meepleResearchSE");
              } else if (dirn == 4) {
                anim.Play("meepleResearchNE");
              } else if (dirn == 5) {
                anim.Play("meepleResearchNE");
              } 
            } else if (startedTask) {
              if (jobs[currentJob].role == 5) {
                if (dirn == 0) { 
                  anim.Play("meepleMopNW");
                } else if (dirn == 1) {
                  anim.Play("meepleMopNE");
                } else if (dirn == 2) {
                  anim.Play("meepleMopSW");
                } else if (dirn == 3) {
                  anim.Play("meepleMopSE");
                } else if (dirn == 4) {
                  anim.Play("meepleMopSE");
                } else if (dirn == 5) {
                  anim.Play("meepleMopSE");
                } 
                aud.PlayOneShot(Resources.Load("Audio/Meeple/mopping") as AudioClip);
              } else {
                if (suited == false) {
                    if (dirn == 0) { 
                      anim.Play("meepleWeldNW"+skin);
                    } else if (dirn == 1) {
                      anim.Play("meepleWeldNE"+skin);
                    } else if (dirn == 2) {
                      anim.Play("meepleWeldSW"+skin);
                    } else if (dirn == 3) {
                      anim.Play("meepleWeldSE"+skin);
                    } else if (dirn == 4) {
                      anim.Play("meepleWeldUP"+skin);
                    } else if (dirn == 5) {
                      anim.Play("meepleWeldNE"+skin);
                    } 
                    if (!aud.isPlaying) {
                      aud.PlayOneShot(Resources.Load("Audio/Meeple/welding") as AudioClip);
                    }
                } else if (jobs[currentJob].role == 2     && suited == true) {
                    if (dirn == 0) { 
                      anim.Play("meepleSuitWeldNW");
                    } else if (dirn == 1) {
                      anim.Play("meepleSuitWeldNE");
                    } else if (dirn == 2) {
                      anim.Play("meepleSuitWeldSW");
                    } else if (dirn == 3) {
                      anim.Play("meepleSuitWeldSE");
                    } else if (dirn == 4) {
                      anim.Play("meepleSuitWeldUP");
                    } else if (dirn == 5) {
                      anim.Play("meepleSuitWeldDOWN");
                    } 
                    if (!aud.isPlaying) {
                        aud.PlayOneShot(Resources.Load("Audio/Meeple/welding") as AudioClip);
                    }
                } else if (jobs[currentJob].role == 1) {
                    if (dirn == 0) { 
                      anim.Play("meepleMineNW");
                    } else if (dirn == 1) {
                      anim.Play("meepleMineNE");
                    } else if (dirn == 2) {
                      anim.Play("meepleMineSW");
                    } else if (dirn == 3) {
                      anim.Play("meepleMineSE");
                    } else if (dirn == 4) {
                      anim.Play("meepleMineUP");
                    } else if (dirn == 5) {
                      anim.Play("meepleMineDOWN");
                    } 
                    aud.PlayOneShot(Resources.Load("Audio/Meeple/mining") as AudioClip);
                }
              }
            } else {
              startedTask = true;
              if (jobs[currentJob].role == 5) {
                if (dirn == 0) { 
                  anim.Play("meepleMopStartNW");
                } else if (dirn == 1) {
                  anim.Play("meepleMopStartNE");
                } else if (dirn == 2) {
                  anim.Play("meepleMopStartSW");
                } else if (dirn == 3) {
                  anim.Play("meepleMopStartSE");
                } else if (dirn == 4) {
                  anim.Play("meepleMopStartSE");
                } else if (dirn == 5) {
                  anim.Play("meepleMopStartSE");
                } 
              } else {
                if (!suited) {
                    if (dirn == 0) { 
                      anim.Play("meepleStartWeldNW"+skin);
                    } else if (dirn == 1) {
                      anim.Play("meepleStartWeldNE"+skin);
                    } else if (dirn == 2) {
                      anim.Play("meepleStartWeldSW"+skin);
                    } else if (dirn == 3) {
                      anim.Play("meepleStartWeldSE"+skin);
                    } else if (dirn == 4) {
                      anim.Play("meepleStartWeldNE"+skin);
                    } else if (dirn == 5) {
                      anim.Play("meepleStartWeldNE"+skin);
                    } 
                } else if (jobs[currentJob].role == 2) {
                    if (dirn == 0) { 
                      anim.Play("meepleSuitStartWeldNW");
                    } else if (dirn == 1) {
                      anim.Play("meepleSuitStartWeldNE");
                    } else if (dirn == 2) {
                      anim.Play("meepleSuitStartWeldSW");
                    } else if (dirn == 3) {
                      anim.Play("meepleSuitStartWeldSE");
                    } else if (dirn == 4) {
                      anim.Play("meepleSuitStartWeldNE");
                    } else if (dirn == 5) {
                      anim.Play("meepleSuitStartWeldSE");
                    } 
                } else if (jobs[currentJob].role == 1) {
                    if (dirn == 0) { 
                      anim.Play("meepleSuitStartMineNW");
                    } else if (dirn == 1) {
                      anim.Play("meepleSuitStartMineNE");
                    } else if (dirn == 2) {
                      anim.Play("meepleSuitStartMineSW");
                    } else if (dirn == 3) {
                      anim.Play("meepleSuitStartMineSE");
                    } else if (dirn == 4) {
                      anim.Play("meepleSuitStartMineUP");
                    } else if (dirn == 5) {
                      anim.Play("meepleSuitStartMineDOWN");
                    } 
                }
              }
            }
        }
      }
      yield return new WaitForSeconds(0.2f);
      performingTask = false;
      // The loop repeats while a job remains; otherwise the crew member returns to the idle pose.
      if (currentJob != -1) {
        StartCoroutine(performTask());
      } else {
        if(!dead) {
        if(!suited) {
          anim.Play("meepleSE"+skin);
        } else {
          anim.Play("meepleFlyidleSE");
        }
        }
      }
    } else {
        // Reached when no job is held or a tick is already running; only the idle pose is set.
        if(!dead) {
      if(!suited) {
        anim.Play("meepleSE"+skin);
      } else {
        anim.Play("meepleFlyidleSE");
      }
        }
    }
  }

  /// <summary>
  /// Finds the nearest stored food of at least one meal and walks to it. Every grid cell is
  /// scanned, candidates are compared by cord.distance, and a path is tried only indoors. A failed
  /// path removes that candidate and rescans, and the loop ends with an empty path once every
  /// candidate is gone. If nothing is reachable, foodDelay grows by 5; at one decrement per 5
  /// seconds, that hides hunger from checkNeeds for 25 seconds.
  /// </summary>
  void findFood() {
    List<cord> sp = new List<cord>();
    for(int i = 0; i < playerBuilder.itemID.GetLength(0); i++) {
      for(int j = 0; j < playerBuilder.itemID.GetLength(1); j++) {
        for(int k = 0; k < playerBuilder.itemID.GetLength(2); k++) {
          if (playerBuilder.storedFood[i, j, k] >= 10) {
            sp.Add(new cord(j, k, i));
          }
        }
      }
    }

    if(sp.Count > 0) {
      cord[] path = new cord[0];

      int dist = cord.distance(sp[0], p);
      int chosen = 0;
      for(int i = 0; i < sp.Count; i++) {
        int tdist = cord.distance(sp[i], p);
        if (tdist < dist) {
          dist = tdist;
          chosen = i;
        }
        if (i == sp.Count - 1) {
          if (indoors) {
            int tx = 0;
            int ty = 0;
            int rot = playerBuilder.itemRotation[sp[chosen].z, sp[chosen].x, sp[chosen].y];
            // For items with an id below 20, the cell in front by rotation (0: x-1, 1: y+1, 2:
            // x+1, 3: y-1) is also accepted as a path target.
            if (playerBuilder.itemID[sp[chosen].z, sp[chosen].x, sp[chosen].y] < 20) { //if adjacent to furniture, also use position in front of furniture
                if (rot == 0) {
                  tx--;
                } else if (rot == 1) { 
                  ty++;
                } else if (rot == 2) { 
                  tx++;
                } else if (rot == 3) { 
                  ty--;
                }
            }
            cord[] targs = {
              new cord(sp[chosen], 0, 0, 0), 
              new cord(sp[chosen], tx, ty, 0)
            };
            path = pathfinding.getPath(p, targs, true, false);
            if (path.Length == 0) {
              // i = -1 restarts the scan at index 0 once the unreachable entry is removed.
              i = -1;
              dist = int.MaxValue;
              sp.RemoveAt(chosen);
              chosen = 0;
            }
          }
        }
      }
      

      if (path.Length == 0) {
        foodDelay = foodDelay + 5;
      } else {
        // standOnCell true walks onto the chosen cell, and the precomputed path is used as it is.
        StartCoroutine(pathToLocation(sp[chosen], false, true, path));
      }
    } else {
      foodDelay = foodDelay + 5;
    }
  }

  /// <summary>
  /// Chooses a seat for eating carried food. Candidates are seats that pass canSitAndEat. Officials
  /// prefer seats in rooms with a desk and others prefer seats in rooms without one, falling back
  /// to all candidates. The nearest reachable seat is reserved in currentSeat before walking, so
  /// other crew members' canSitAndEat rejects it. With no seat or no path, a crew member carrying a
  /// meal eats standing at once.
  /// </summary>
  void findEatingSpot() {
    List<cord> sp = new List<cord>();
    for(int i = 0; i < playerBuilder.seating.Count; i++) {
      if (builderUI.seatFurniture.Contains(playerBuilder.itemID[playerBuilder.seating[i].z, playerBuilder.seating[i].x, playerBuilder.seating[i].y]) && canSitAndEat(playerBuilder.seating[i])) {
        sp.Add(playerBuilder.seating[i]);
      }      
    }

    if(sp.Count > 0) {
      List<cord> preferred = new List<cord>();
      for(int i = 0; i < sp.Count; i++) {
        if (role == 7) {
          for(int j = 0; j < playerBuilder.desks.Count; j++) {
            if (playerBuilder.rooms[playerBuilder.roomID[sp[i].z, sp[i].x, sp[i].y]].Contains(playerBuilder.desks[j])) {
              preferred.Add(sp[i]);
              break;
            }
          }
        } else {
          bool noDesk = true;
          for(int j = 0; j < playerBuilder.desks.Count; j++) {
            if (playerBuilder.rooms[playerBuilder.roomID[sp[i].z, sp[i].x, sp[i].y]].Contains(playerBuilder.desks[j])) {
              noDesk = false;
              break;
            }
          }
          if (noDesk) {
            preferred.Add(sp[i]);
          }
        }
      }

      if (preferred.Count > 0) {
        sp.Clear();
        sp.AddRange(preferred);
      }

      cord[] path = new cord[0];

      int dist = cord.distance(sp[0], p);
      int chosen = 0;
      for(int i = 0; i < sp.Count; i++) {
        int tdist = cord.distance(sp[i], p);
        if (tdist < dist) {
          dist = tdist;
          chosen = i;
        }
        if (i == sp.Count - 1) {
          if (indoors) {
            path = pathfinding.getPath(p, sp[chosen], true, false);
            if (path.Length == 0) {
              // Same rescan as in findFood: the unreachable candidate is dropped and the scan
              // starts over.
              i = -1;
              dist = int.MaxValue;
              sp.RemoveAt(chosen);
              chosen = 0;
            }
          }
        }
      }

      if(path.Length == 0) {
        if (carriedFood >= 10) {
          runTimeLog.self.log("can't access seating", p);
          StartCoroutine(eatYourFood());
        }
      } else {
        currentSeat = new cord(sp[chosen], 0, 0, 0);
        StartCoroutine(pathToLocation(sp[chosen], false, true, path));
      }
    } else {
      if (carriedFood >= 10) {
        runTimeLog.self.log("no place to sit and eat", p);
        StartCoroutine(eatYourFood());
      }
    }
  }

  /// <summary>
  /// Chooses where to sleep. An owned bed, if there is one, is always used. Otherwise currentBed is
  /// cleared and beds that nobody has reserved or owns are listed. Officials take the first unowned
  /// private bed among the preferred ones as ownedBed, and the owned-bed branch below then walks
  /// there. Everyone else reserves the nearest reachable preferred bed in currentBed. If no bed can
  /// be reached, goToSleep runs where the crew member stands.
  /// </summary>
  void findBed() {
    List<cord> sp = new List<cord>();
    if (!playerBuilder.cellInRange(ownedBed)) {
      currentBed = new cord(0, 0, 0);
      
      for(int i = 0; i < playerBuilder.beds.Count; i++) {
        if (builderUI.sleepableFurniture.Contains(playerBuilder.itemID[playerBuilder.beds[i].z, playerBuilder.beds[i].x, playerBuilder.beds[i].y])) {
          bool free = true;
          for(int j = 0; j < meeps.Count; j++) {
            if (cord.same(meeps[j].currentBed, playerBuilder.beds[i])) {
              free = false;
              break;
            }
          }
          if (free) {
            sp.Add(playerBuilder.beds[i]);
          }
        }      
      }
    }

    for(int i = 0; i < meeps.Count; i++) {
      if (meeps[i] != this) {
        // Beds owned by other crew members are never offered, even when they are not currently
        // reserved.
        sp.Remove(meeps[i].ownedBed);
      }
    }

    if(sp.Count > 0 || playerBuilder.cellInRange(ownedBed)) {
      if(!playerBuilder.cellInRange(ownedBed)) {
        List<cord> preferred = new List<cord>();
        for(int i = 0; i < sp.Count; i++) {
          if (role == 7) {
            for(int j = 0; j < playerBuilder.desks.Count; j++) {
              if (playerBuilder.rooms[playerBuilder.roomID[sp[i].z, sp[i].x, sp[i].y]].Contains(playerBuilder.desks[j])) {
                preferred.Add(sp[i]);
                break;
              }
            }
          } else {
            bool noDesk = true;
            for(int j = 0; j < playerBuilder.desks.Count; j++) {
              if (playerBuilder.rooms[playerBuilder.roomID[sp[i].z, sp[i].x, sp[i].y]].Contains(playerBuilder.desks[j])) {
                noDesk = false;
                break;
              }
            }
            if (noDesk) {
              preferred.Add(sp[i]);
            }
          }
        }

        if (role == 7) {
          for(int i = 0; i < preferred.Count; i++) {
            // privateBed is read by the bed's index in beds.
            if (playerBuilder.privateBed[playerBuilder.beds.IndexOf(preferred[i])]) {
              bool unowned = true;
              for(int j = 0; j < meeps.Count; j++) {
                if (meeps[j] != this && cord.same(meeps[j].ownedBed, preferred[i])) {
                  unowned = false;
                  break;
                }
              }
              if (unowned) {
                ownedBed = preferred[i];
                break;
              }
            }
          }
        }

        if (!playerBuilder.cellInRange(ownedBed)) {

          if (preferred.Count > 0) {
            sp.Clear();
            sp.AddRange(preferred);
          }

          cord[] path = new cord[0];

          int dist = cord.distance(sp[0], p);
          int chosen = 0;
          for(int i = 0; i < sp.Count; i++) {
            int tdist = cord.distance(sp[i], p);
            if (tdist < dist) {
              dist = tdist;
              chosen = i;
            }
            if (i == sp.Count - 1) {
              if (indoors) {
                // With simplerPathfinding the lighter search is tried first, and the full search
                // runs only if it finds nothing.
                if (options.simplerPathfinding) {
                  path = pathfinding.getLightPath(p, sp[chosen], true, false);
                }
                if (path.Length == 0) {
                  path = pathfinding.getPath(p, sp[chosen], true, false);
                }
                if (path.Length == 0) {
                  i = -1;
                  dist = int.MaxValue;
                  sp.RemoveAt(chosen);
                  chosen = 0;
                }
              }
            }
          }
          if (path.Length == 0) {
            StartCoroutine(goToSleep());
          } else {
            currentBed = new cord(sp[chosen], 0, 0, 0);
            StartCoroutine(pathToLocation(sp[chosen], false, true, path));
          }
        }
      }

      if (playerBuilder.cellInRange(ownedBed)) {
        cord[] path = new cord[0];
        if (options.simplerPathfinding) {
          path = pathfinding.getLightPath(p, ownedBed, true, false);
        }
        if (path.Length == 0) {
          path = pathfinding.getPath(p, ownedBed, true, false);
        }
        if (path.Length == 0) {
          StartCoroutine(goToSleep());
        } else {
          currentBed = new cord(ownedBed, 0, 0, 0);
          StartCoroutine(pathToLocation(ownedBed, false, true, path));
        }
      }
    } else {
      StartCoroutine(goToSleep());
    }
  }

  /// <summary>
  /// Walks toward an airlock, leaving out trade docks (tradeDock is read by the airlock's index).
  /// Outdoors the target is the airlock cell itself; indoors it is the cell in front of it by
  /// rotation (0: x-1, 1: y+1, 2: x+1, 3: y-1). One multi-target path is searched: the light search
  /// outdoors or with simplerPathfinding, then the full one indoors. For a job, failing to reach or
  /// find an airlock drops the job.
  /// </summary>
  void findAirlock(bool isJob = false) {
    List<cord> sp = new List<cord>();
    for(int i = 0; i < playerBuilder.airlocks.Count; i++) {
      if (!playerBuilder.tradeDock[i]) {
        if (!indoors) {
          sp.Add(playerBuilder.airlocks[i]);
        } else {
          int rotation = playerBuilder.itemRotation[playerBuilder.airlocks[i].z, playerBuilder.airlocks[i].x, playerBuilder.airlocks[i].y];
          int tx = 0;
          int ty = 0;
          if (rotation == 0) {
            tx--;
          } else if (rotation == 1) { 
            ty++;
          } else if (rotation == 2) { 
            tx++;
          } else if (rotation == 3) { 
            ty--;
          }
          sp.Add(new cord(playerBuilder.airlocks[i], tx, ty, 0));
        }
      }   
    }

    if (sp.Count > 0) {

      int dist = cord.distance(sp[0], p);
      int chosen = 0;

      cord[] cs = new cord[sp.Count];
      for(int i = 0; i < sp.Count; i++) {
        cs[i] = sp[i];
      }

      cord[] path = new cord[0];
      if (!indoors || options.simplerPathfinding) {
        path = pathfinding.getLightPath(p, cs, indoors, false);
      }
      if (indoors && path.Length == 0) {
        path = pathfinding.getPath(p, cs, indoors, false);
      }

      if (path.Length == 0 && isJob && indoors) {
        dropTask("can't access airlock");
      } else {
        // The end cell passed is the first candidate; a found path decides which airlock is
        // actually reached. isJob is passed on, so an empty path drops the job in pathToLocation.
        StartCoroutine(pathToLocation(sp[chosen], isJob, true, path));
      }
    } else if (isJob) {
      dropTask("can't find airlock");
    }
  }

  /// <summary>
  /// Walks to the nearest reachable suit rack, rescanning after each unreachable one as findFood
  /// does. For a job, having no reachable rack drops the job; otherwise an empty result does
  /// nothing.
  /// </summary>
  void findSuit(bool isJob = false) {
    List<cord> sp = new List<cord>();
    for(int i = 0; i < playerBuilder.suits.Count; i++) {
      if (builderUI.suitableFurniture.Contains(playerBuilder.itemID[playerBuilder.suits[i].z, playerBuilder.suits[i].x, playerBuilder.suits[i].y])) {
        sp.Add(playerBuilder.suits[i]);
      }   
    }
    if (sp.Count > 0) {

      cord[] path = new cord[0];

      int dist = cord.distance(sp[0], p);
      int chosen = 0;
      for(int i = 0; i < sp.Count; i++) {
        int tdist = cord.distance(sp[i], p);
        if (tdist < dist) {
          dist = tdist;
          chosen = i;
        }
        if (i == sp.Count - 1) {
          path = pathfinding.getPath(p, sp[chosen], true, false);
          if (path.Length == 0) {
            i = -1;
            dist = int.MaxValue;
            sp.RemoveAt(chosen);
            chosen = 0;
          }
        }
      }

      if (path.Length == 0 && isJob) {
        dropTask("can't find suitrack");
      } else if (path.Length > 0) {
        StartCoroutine(pathToLocation(sp[chosen], isJob, true, path));
      }
    } else if (isJob) {
      dropTask("can't find suitrack");
    }
  }

  /// <summary>
  /// Gives up the current job for this crew member. meepID is added to the job's noPathID, which
  /// findSomethingToDo checks, so the same crew member does not pick the job again. When that list
  /// is as long as the crew, the job is suspended: with 3 crew members, the third drop suspends it.
  /// The job's assigned count is then lowered and the job is cleared.
  /// </summary>
  void dropTask(string msg = "unknown reason") {
    if (currentJob != -1) {
      //tried performing task, but no path found. temp no-path
      bool alreadyHasCant= jobs[currentJob].noPathID.Contains(meepID);
      if (!alreadyHasCant) {
        jobs[currentJob].noPathID.Add(meepID);
      }

      if (jobs[currentJob].noPathID.Count == meeps.Count) {
        runTimeLog.self.log("job suspended: unreachable"+skin, jobs[currentJob].pos);
        suspendTask(currentJob);
      }

      jobs[currentJob].assigned--;
      playerBuilder.self.updateJobCell(jobs[currentJob].pos.x, jobs[currentJob].pos.y, jobs[currentJob].pos.z, false);
      runTimeLog.self.log("dropped task: "+msg, jobs[currentJob].pos);
      currentJob = -1;
      inAction = false;
    }
  }

  /// <summary>
  /// Walks or flies along a path, one cell per step. An empty path is computed here: indoors with
  /// the light search first (with simplerPathfinding) and then the full one, outdoors with the
  /// light one. A task with no path drops the job. standOnCell false skips the last cell, so a
  /// 5-cell path walks 4 cells and stops beside the target. Each step re-checks its cell and stops
  /// the walk if the cell is now blocked.
  /// </summary>
  IEnumerator pathToLocation(cord end, bool isTask, bool standOnCell, cord[] path) {
    inAction = true;
    if (path.Length == 0) {
      if (indoors && options.simplerPathfinding) {
        path = pathfinding.getLightPath(p, end, indoors, isTask);
      }
      if (indoors && path.Length == 0) {
        path = pathfinding.getPath(p, end, indoors, isTask);
      } else if (!indoors) {
        path = pathfinding.getLightPath(p, end, indoors, isTask);
      }
    } 

    if (isTask && path.Length == 0) {
      dropTask("can't find path");
      yield break;
    } else {
      int skippedCells = 0;
      if (!standOnCell) {
        skippedCells = 1;
      }
      
      if (path.Length > 0) {
        int dir = 0;
        // Outdoors, the jetpack loop plays for the whole flight.
        if (!indoors && !dead) {
          aud.Stop();
          aud.loop = true;
          aud.clip = Resources.Load("Audio/Meeple/jetpack") as AudioClip;
          aud.Play();
        }
        for(int i = 0; i < path.Length - skippedCells; i++) {
          if (indoors && !dead) {

            bool valid = false;
            valid = pathfinding.checkCellWalkable(path[i]);
            dir = getDirectionOfNextCell(p, path[i]);

            if (valid) { //note this also checks temporary aspects
             if (playerBuilder.itemID[path[i].z, path[i].x, path[i].y] > 0) {
                playerBuilder.animateItem(path[i].x, path[i].y, path[i].z);
              }

              Vector3 v = transform.position;
              float y = ydiff / 24;
              float x = xdiff / 24;
              float z = 0;
              // For each direction, horizontal steps move the sprite diagonally on screen and
              // shift depth by 0.01, while layer steps move it by zdiff and shift depth by 1.
              if (dir == 0) {
                z = z+0.01f;
                x = xdiff/24*-1;
                if (!suited) {
                  anim.Play("meepleWalkNW"+skin);
                } else {
                  anim.Play("meepleSuitWalkNW");
                }
              } else if (dir == 1) {
                z = z+0.01f;
                if (!suited) {
                  anim.Play("meepleWalkNE"+skin);
                } else {
                  anim.Play("meepleSuitWalkNE");
                }
              } else if (dir == 2) {
                z = z-0.01f;
                y = ydiff/24*-1;
                x = xdiff/24*-1;
                if (!suited) {
                  anim.Play("meepleWalkSW"+skin);
                } else {
                  anim.Play("meepleSuitWalkSW");
                }
              } else if (dir == 3) {
                z = z-0.01f;
                if (!suited) {
                  anim.Play("meepleWalkSE"+skin);
                } else {
                  anim.Play("meepleSuitWalkSE");
                }
                y = ydiff/24*-1;
              } else if (dir == 4) {
                if (!aud.isPlaying) {
                  aud.PlayOneShot(Resources.Load("Audio/Meeple/climbing") as AudioClip);
                }
                z = z-1;
                if (!suited) {
                  anim.Play("meepleClimb"+skin);
                } else {
                  anim.Play("meepleSuitClimb");
                }
                y = zdiff/24*1;
                x = 0;
              } else if (dir == 5) {
                if (!aud.isPlaying) {
                  aud.PlayOneShot(Resources.Load("Audio/Meeple/climbing") as AudioClip);
                }
                z = z+1;
                if (!suited) {
                  anim.Play("meepleClimb"+skin);
                } else {
                  anim.Play("meepleSuitClimb");
                }
                y = zdiff/24*-1;
                x = 0;
              }
              bool validZ = false;

              // Runs 24 sub-steps of 0.02 seconds each. With timeScale above 1, each sub-step
              // covers timeScale times the distance and the counter skips ahead: at timeScale 3,
              // sub-steps 0, 3, ..., 21 run, 8 in all, each moving 3 units for the same total of
              // 24. Sub-step 23, the unscaled one, only runs at timeScale 1.
              for(int times = 0; times < 24; times++) {
                int extraSteps = (int)Time.timeScale - 1;
                float wait = 0.02f;
                float xa = x;
                float ya = y;
                if (times != 23) {
                  xa = xa * (int)Time.timeScale;
                  ya = ya * (int)Time.timeScale;
                  wait = wait * Time.timeScale;
                }
                  // The depth change is applied once: at sub-step 12 when it is positive, or at
                  // sub-step 4 when it is negative.
                  if (times >= 12 && z > 0 && validZ == false) {
                    validZ = true;
                    v.z += z;
                  } else if (times >= 4 && z < 0 && validZ == false) { //goes underground
                    validZ = true;
                    v.z += z;
                  }
                v.y += ya;
                v.x += xa;
                transform.position = v;
                if (playerBuilder.self.camFollowID == meepID) {
                  playerBuilder.self.camUpdate();
                }
                times += extraSteps;
                yield return new WaitForSeconds(wait);
              }

              // p changes only after the animation, so other code sees the old cell during the
              // step.
              if (dir == 0) {
                p.x = p.x + 1;
              } else if (dir == 1) {
                p.y = p.y + 1;
              } else if (dir == 2) {
                p.y = p.y - 1;
              } else if (dir == 3) {
                p.x = p.x - 1;
              } else if (dir == 4) {
                p.z++;
                setTransparency();
              } else if (dir == 5) {
                p.z--;
                setTransparency();
              }

              //check for filth movement penalty
              if (!suited && !filthWait) {
                // Stepping unsuited onto a cell with a role-5 job costs mood by that job's
                // progress: above 50 gives -5, above 100 gives -10, and above 150 gives -20,
                // followed by a 60-second cooldown.
                for(int j = 0; j < jobs.Count; j++) {
                  if (cord.same(jobs[j].pos, p) && jobs[j].role == 5) {
                    if (jobs[j].progress > 150) {
                      mood(-20, "grotesque environment");
                      StartCoroutine(filthCooldown());
                    } else if (jobs[j].progress > 100) {
                      mood(-10, "filthy environment");
                      StartCoroutine(filthCooldown());
                    } else if (jobs[j].progress > 50) {
                      mood(-5, "dirty environment");
                      StartCoroutine(filthCooldown());
                    }
                  }
                }
              }
            } else {
               break;
            }
          } else if (indoors == false && dead == false) {
            bool valid = false;
            // Flying uses checkCellFlyable and 12 sub-steps instead of 24, with the depth change
            // at sub-step 8 or 3.
            valid = pathfinding.checkCellFlyable(path[i]);
            dir = getDirectionOfNextCell(p, path[i]);

            if (valid) { //note this also checks temporary aspects
              if (playerBuilder.itemID[path[i].z, path[i].x, path[i].y] > 0) {
                playerBuilder.animateItem(path[i].x, path[i].y, path[i].z);
              }

              Vector3 v = transform.position;
              float y = ydiff / 12;
              float x = xdiff / 12;
              float z = 0;
              if (dir == 0) {
                z = z+0.01f;
                x = xdiff/12*-1;
                anim.Play("meepleFlyNW");
              } else if (dir == 1) {
                z = z+0.01f;
                anim.Play("meepleFlyNE");
              } else if (dir == 2) {
                z = z-0.01f;
                y = ydiff/12*-1;
                x = xdiff/12*-1;
                anim.Play("meepleFlySW");
              } else if (dir == 3) {
                z = z-0.01f;
                anim.Play("meepleFlySE");
                y = ydiff/12*-1;
              } else if (dir == 4) {
                z = z-1;
                y = zdiff/12*1;
                x = 0;
              } else if (dir == 5) {
                z = z+1;
                y = zdiff/12*-1;
                x = 0;
              }
              bool validZ = false;

              for(int times = 0; times < 12; times++) {
                int extraSteps = (int)Time.timeScale - 1;
                float wait = 0.02f;
                float xa = x;
                float ya = y;
                if (times != 11) {
                  xa = xa * (int)Time.timeScale;
                  ya = ya * (int)Time.timeScale;
                  wait = wait*Time.timeScale;
                }
                  if (times >= 8 && z > 0 && validZ == false) {
                    validZ = true;
                    v.z += z;
                  } else if (times >= 3 && z < 0 && validZ == false) { //goes underground
                    validZ = true;
                    v.z += z;
                  }
                v.y += ya;
                v.x += xa;
                transform.position = v;
                if (playerBuilder.self.camFollowID == meepID) {
                  playerBuilder.self.camUpdate();
                }
                times += extraSteps;
                yield return new WaitForSeconds(wait);
              }

              if (dir == 0) {
                p.x = p.x + 1;
              } else if (dir == 1) {
                p.y = p.y + 1;
              } else if (dir == 2) {
                p.y = p.y - 1;
              } else if (dir == 3) {
                p.x = p.x - 1;
              } else if (dir == 4) {
                p.z++;
                setTransparency();
              } else if (dir == 5) {
                p.z--;
                setTransparency();
              }
            } else {
              break;
            }

          }
          // Exhaustion ends the walk early and starts sleep where the crew member stands.
          if (tiredness < 1) {
            inAction = false;
            aud.Stop();
            aud.loop = false;
            StartCoroutine(goToSleep());
            yield break;
          }
        }

        aud.Stop();
        aud.loop = false;
        if (!dead) {
        if (!suited) {
          if (dir == 0) {
            anim.Play("meepleNW"+skin);
          } else if (dir == 1) {
            anim.Play("meepleNE"+skin);
          } else if (dir == 2) {
            anim.Play("meepleSW"+skin);
          } else if (dir == 3) {
            anim.Play("meepleSE"+skin);
          } else {
            anim.Play("meepleSE"+skin);
          }
        } else {
          if (dir == 0) {
            anim.Play("meepleFlyidleNW");
          } else if (dir == 1) {
            anim.Play("meepleFlyidleNE");
          } else if (dir == 2) {
            anim.Play("meepleFlyidleSW");
          } else if (dir == 3) {
            anim.Play("meepleFlyidleSE");
          } else {
            anim.Play("meepleFlyidleSE");
          }
        }
        }
      } else {
        // No path and not a task, so the crew member stays where it is.
        print("no path found");
      }
    }
    inAction = false;
  }

  /// <summary>
  /// Moves one cell through the airlock the crew member stands on and flips indoors. The step goes
  /// in the airlock's rotation direction (0: x-1, 1: y+1, 2: x+1, 3: y-1) over 12 flying sub-steps.
  /// osmosisRooms is called with 0 for the room being left when going out, and for the room entered
  /// when coming in.
  /// </summary>
  IEnumerator useAirlock() {
    inAction = true;
    int d = playerBuilder.itemRotation[p.z, p.x, p.y];
    int tx = 0;
    int ty = 0;
    if (d == 0) {
      tx--;
    } else if (d == 1) {
      ty++;
    } else if (d == 2) {
      tx++;
    } else if (d == 3) {
      ty--;
    }
    cord goal = new cord(p, tx, ty, 0);
    int dir = getDirectionOfNextCell(p, goal);

    if (indoors) {
      int roomid = currentRoomID();
      if (roomid != -1) {
        playerBuilder.osmosisRooms(roomid, 0);
      }
    }
    if (playerBuilder.itemID[goal.z, goal.x, goal.y] > 0) {
      playerBuilder.animateItem(goal.x, goal.y, goal.z);
    }

    if (!aud.isPlaying) {
      aud.PlayOneShot(Resources.Load("Audio/Meeple/jetpack") as AudioClip);
    }

    Vector3 v = transform.position;
    float y = ydiff / 12;
    float x = xdiff / 12;
    float z = 0;
    if (dir == 0) {
      z = z+0.01f;
      x = xdiff/12*-1;
      anim.Play("meepleFlyNW");
    } else if (dir == 1) {
      z = z+0.01f;
      anim.Play("meepleFlyNE");
    } else if (dir == 2) {
      z = z-0.01f;
      y = ydiff/12*-1;
      x = xdiff/12*-1;
      anim.Play("meepleFlySW");
    } else if (dir == 3) {
      z = z-0.01f;
      anim.Play("meepleFlySE");
      y = ydiff/12*-1;
    } else if (dir == 4) {
      z = z-1;
      y = zdiff/12*1;
      x = 0;
    } else if (dir == 5) {
      z = z+1;
      y = zdiff/12*-1;
      x = 0;
    }
    bool validZ = false;

    for(int times = 0; times < 12; times++) {
      int extraSteps = (int)Time.timeScale - 1;
      float wait = 0.02f;
      float xa = x;
      float ya = y;
      if (times != 11) {
        xa = xa * (int)Time.timeScale;
        ya = ya * (int)Time.timeScale;
        wait = wait*Time.timeScale;
      }
      if (times >= 8 && z > 0 && validZ == false) {
        validZ = true;
        v.z += z;
      } else if (times >= 3 && z < 0 && validZ == false) { //goes underground
        validZ = true;
        v.z += z;
      }

      v.y += ya;
      v.x += xa;
      transform.position = v;
      if (playerBuilder.self.camFollowID == meepID) {
        playerBuilder.self.camUpdate();
      }
      times += extraSteps;
      yield return new WaitForSeconds(wait);
    }

    setTransparency();
    if (dir == 0) {
      p.x++;
      anim.Play("meepleFlyidleNW");
    } else if (dir == 1) {
      p.y++;
      anim.Play("meepleFlyidleNE");
    } else if (dir == 2) {
      p.y--;
      anim.Play("meepleFlyidleSW");
    } else if (dir == 3) {
      p.x--;
      anim.Play("meepleFlyidleSE");
    } else if (dir == 4) {
      p.z++;
      anim.Play("meepleFlyidleSE");
    } else if (dir == 5) {
      p.z--;
      anim.Play("meepleFlyidleSE");
    }

    yield return new WaitForSeconds(0.2f);
    // indoors flips only after the move and the 0.2-second pause, so the room check below uses the
    // new side.
    indoors = !indoors;
    inAction = false;
    
    if (indoors) {
      int roomid = currentRoomID();
      if (roomid != -1) {
        playerBuilder.osmosisRooms(roomid, 0);
      }
    }

    yield break;
  }

  /// <summary>
  /// Puts a suit on over 0.5 seconds, facing by the rack's rotation. suited is set only at the end,
  /// so inAction covers the whole change.
  /// </summary>
  IEnumerator getSuited() {
    inAction = true;
    int r = playerBuilder.itemRotation[p.z, p.x, p.y];
    if (r == 0) {
      anim.Play("meepleSuitSE"+skin);
    } else if (r == 1) {
      anim.Play("meepleSuitNE"+skin);
    } else if (r == 2) {
      anim.Play("meepleSuitNW"+skin);
    } else if (r == 3) {
      anim.Play("meepleSuitSW"+skin);
    }
    aud.PlayOneShot(Resources.Load("Audio/Meeple/dressing") as AudioClip);
    yield return new WaitForSeconds(0.5f);

    suited = true;
    inAction = false;
  }

  /// <summary>
  /// Takes the suit off in the same way as getSuited, but in 0.25 seconds.
  /// </summary>
  IEnumerator getUnsuited() {
    inAction = true;
    int r = playerBuilder.itemRotation[p.z, p.x, p.y];
    if (r == 0) {
      anim.Play("meepleUnsuitSE"+skin);
    } else if (r == 1) {
      anim.Play("meepleUnsuitNE"+skin);
    } else if (r == 2) {
      anim.Play("meepleUnsuitNW"+skin);
    } else if (r == 3) {
      anim.Play("meepleUnsuitSW"+skin);
    }
    aud.PlayOneShot(Resources.Load("Audio/Meeple/dressing") as AudioClip);
    yield return new WaitForSeconds(0.25f);

    suited = false;
    inAction = false;
  }

  /// <summary>
  /// Public nudge; completeTask calls it on a crew member standing on a job cell. It does nothing
  /// while that crew member is busy.
  /// </summary>
  public void move() {
    StartCoroutine(idleWalk());
  }

  /// <summary>
  /// Wanders 1 to 3 steps (Random.Range excludes 4) in one random open direction, stopping early if
  /// the next cell is blocked. Indoors each step uses checkCellWalkable, including the climbing
  /// rule for layer changes; outdoors it uses checkCellFlyable. Movement, depth and timeScale
  /// handling match pathToLocation, except that a positive indoor depth change is applied at
  /// sub-step 21 instead of 12.
  /// </summary>
  IEnumerator idleWalk() {
    if (inAction == false) {
      inAction = true;
      int steps = UnityEngine.Random.Range(1, 4);
      List<int> options = new List<int>();
      if (indoors) {
        if (checkCellWalkable(p.z, p.x+1, p.y)) {
          options.Add(0);
        }
        if (checkCellWalkable(p.z, p.x, p.y+1)) {
          options.Add(1);
        }
        if (checkCellWalkable(p.z, p.x, p.y-1)) {
          options.Add(2);
        }
        if (checkCellWalkable(p.z, p.x-1, p.y)) {
          options.Add(3);
        }
        if (checkCellWalkable(p.z+1, p.x, p.y)) {
          options.Add(4);
        }
        if (checkCellWalkable(p.z-1, p.x, p.y)) {
          options.Add(5);
        }
      } else {
        if (pathfinding.checkCellFlyable(new cord(p, 1, 0, 0))) {
          options.Add(0);
        }
        if (pathfinding.checkCellFlyable(new cord(p, 0, 1, 0))) {
          options.Add(1);
        }
        if (pathfinding.checkCellFlyable(new cord(p, 0, -1, 0))) {
          options.Add(2);
        }
        if (pathfinding.checkCellFlyable(new cord(p, -1, 0, 0))) {
          options.Add(3);
        }
        if (pathfinding.checkCellFlyable(new cord(p, 0, 0, 1))) {
          options.Add(4);
        }
        if (pathfinding.checkCellFlyable(new cord(p, 0, 0, -1))) {
          options.Add(5);
        }
      }

      // With no open direction there is nowhere to step.
      if (options.Count == 0) {
        inAction = false;
        yield break;
      }
      int goal = options[UnityEngine.Random.Range(0, options.Count)];
      int tx = 0;
      int ty = 0;
      int tz = 0;
      if (goal == 0) {
        tx++;
      } else if (goal == 1) {
        ty++;
      } else if (goal == 2) {
        ty--;
      } else if (goal == 3) {
        tx--;
      } else if (goal == 4) {
        tz++;
      } else if (goal == 5) {
        tz--;
      }

      if (!indoors && !dead) {
        aud.Stop();
        aud.loop = true;
        aud.clip = Resources.Load("Audio/Meeple/jetpack") as AudioClip;
        aud.Play();
      }

      for(int i = 0; i < steps; i++) {
        if (indoors) {
          bool valid = false;
          cord it = new cord(p, tx, ty, tz);
          valid = checkCellWalkable(it.z, it.x, it.y);

          if (valid) { //note this also checks temporary aspects
            if (playerBuilder.itemID[p.z+tz, p.x+tx, p.y+ty] > 0) {
              playerBuilder.animateItem(p.x+tx, p.y+ty, p.z+tz);
            }

            Vector3 v = transform.position;
            float y = ydiff / 24;
            float x = xdiff / 24;
            float z = 0;
            if (goal == 0) {
              z = z+0.01f;
              x = xdiff/24*-1;
              if (!suited) {
                anim.Play("meepleWalkNW"+skin);
              } else {
                anim.Play("meepleSuitWalkNW");
              }
            } else if (goal == 1) {
              z = z+0.01f;
              if (!suited) {
                anim.Play("meepleWalkNE"+skin);
              } else {
                anim.Play("meepleSuitWalkNE");
              }
            } else if (goal == 2) {
              z = z-0.01f;
              y = ydiff/24*-1;
              x = xdiff/24*-1;
              if (!suited) {
                anim.Play("meepleWalkSW"+skin);
              } else {
                anim.Play("meepleSuitWalkSW");
              }
            } else if (goal == 3) {
              z = z-0.01f;
              if (!suited) {
                anim.Play("meepleWalkSE"+skin);
              } else {
                anim.Play("meepleSuitWalkSE");
              }
              y = ydiff/24*-1;
            } else if (goal == 4) {
              if (!aud.isPlaying) {
                aud.PlayOneShot(Resources.Load("Audio/Meeple/climbing") as AudioClip);
              }
              z = z-1;
              if (!suited) {
                anim.Play("meepleClimb");
              } else {
                anim.Play("meepleSuitClimb");
              }
              y = zdiff/24*1;
              x = 0;
            } else if (goal == 5) {
              if (!aud.isPlaying) {
                aud.PlayOneShot(Resources.Load("Audio/Meeple/climbing") as AudioClip);
              }
              z = z+1;
              if (!suited) {
                anim.Play("meepleClimb");
              } else {
                anim.Play("meepleSuitClimb");
              }
              y = zdiff/24*-1;
              x = 0;
            }

            bool validZ = false;

            for(int times = 0; times < 24; times++) {
              int extraSteps = (int)Time.timeScale - 1;
              float wait = 0.02f;
              float xa = x;
              float ya = y;
              if (times != 23) {
                xa = xa * (int)Time.timeScale;
                ya = ya * (int)Time.timeScale;
                wait = wait * Time.timeScale;
              }
              if (times >= 21 && z > 0 && validZ == false) {
                validZ = true;
                v.z += z;
              } else if (times >= 4 && z < 0 && validZ == false) { //goes underground
                validZ = true;
                v.z += z;
              }
              v.y += ya;
              v.x += xa;
              transform.position = v;
              if (playerBuilder.self.camFollowID == meepID) {
                playerBuilder.self.camUpdate();
              }
              times += extraSteps;
              yield return new WaitForSeconds(wait);
            }

            if (goal == 0) {
              p.x = p.x + 1;
            } else if (goal == 1) {
              p.y = p.y + 1;
            } else if (goal == 2) {
              p.y = p.y - 1;
            } else if (goal == 3) {
              p.x = p.x - 1;
            } else if (goal == 4) {
              p.z++;
              setTransparency();
            } else if (goal == 5) {
              p.z--;
              setTransparency();
            }

            // Same filth mood check as in pathToLocation.
            if (!suited && !filthWait) {
              for(int j = 0; j < jobs.Count; j++) {
                if (cord.same(jobs[j].pos, p) && jobs[j].role == 5) {
                  if (jobs[j].progress > 150) {
                    mood(-20, "grotesque environment");
                    StartCoroutine(filthCooldown());
                  } else if (jobs[j].progress > 100) {
                    mood(-10, "filthy environment");
                    StartCoroutine(filthCooldown());
                  } else if (jobs[j].progress > 50) {
                    mood(-5, "dirty environment");
                    StartCoroutine(filthCooldown());
                  }
                }
              }
            }
          } else {
            break;
          }
        } else if (indoors == false && dead == false) {
          bool valid = false;
          cord af = new cord(p, tx, ty, tz);
          valid = pathfinding.checkCellFlyable(af);

          if (valid) { //note this also checks temporary aspects
            if (playerBuilder.itemID[p.z+tz, p.x+tx, p.y+ty] > 0) {
              playerBuilder.animateItem(p.x+tx, p.y+ty, p.z+tz);
            }

            Vector3 v = transform.position;
            float y = ydiff / 12;
            float x = xdiff / 12;
            float z = 0;
            if (goal == 0) {
              z = z+0.01f;
              x = xdiff/12*-1;
              anim.Play("meepleFlyNW");
            } else if (goal == 1) {
              z = z+0.01f;
              anim.Play("meepleFlyNE");
            } else if (goal == 2) {
              z = z-0.01f;
              y = ydiff/12*-1;
              x = xdiff/12*-1;
              anim.Play("meepleFlySW");
            } else if (goal == 3) {
              z = z-0.01f;
              anim.Play("meepleFlySE");
              y = ydiff/12*-1;
            } else if (goal == 4) {
              z = z-1;
              y = zdiff/12*1;
              x = 0;
            } else if (goal == 5) {
              z = z+1;
              y = zdiff/12*-1;
              x = 0;
            }
            bool validZ = false;

            for(int times = 0; times < 12; times++) {
              int extraSteps = (int)Time.timeScale - 1;
              float wait = 0.02f;
              float xa = x;
              float ya = y;
              if (times != 11) {
                xa = xa * (int)Time.timeScale;
                ya = ya * (int)Time.timeScale;
                wait = wait * Time.timeScale;
              }
              if (times >= 8 && z > 0 && validZ == false) {
                validZ = true;
                v.z += z;
              } else if (times >= 3 && z < 0 && validZ == false) { //goes underground
                validZ = true;
                v.z += z;
              }
              v.y += ya;
              v.x += xa;
              transform.position = v;
              if (playerBuilder.self.camFollowID == meepID) {
                playerBuilder.self.camUpdate();
              }
              times += extraSteps;
              yield return new WaitForSeconds(wait);
            }

            if (goal == 0) {
              p.x = p.x + 1;
            } else if (goal == 1) {
              p.y = p.y + 1;
            } else if (goal == 2) {
              p.y = p.y - 1;
            } else if (goal == 3) {
              p.x = p.x - 1;
            } else if (goal == 4) {
              p.z++;
              setTransparency();
            } else if (goal == 5) {
              p.z--;
              setTransparency();
            }

          } else {
            break;
          }
        }
      }

      aud.Stop();
      aud.loop = false;
      if (!suited) {
        if (goal == 0) {
          anim.Play("meepleNW"+skin);
        } else if (goal == 1) {
          anim.Play("meepleNE"+skin);
        } else if (goal == 2) {
          anim.Play("meepleSW"+skin);
        } else if (goal == 3) {
          anim.Play("meepleSE"+skin);
        } else if (goal == 4 || goal == 5) {
          anim.Play("meepleSE"+skin);
        }
      } else {
        if (goal == 0) {
          anim.Play("meepleFlyidleNW");
        } else if (goal == 1) {
          anim.Play("meepleFlyidleNE");
        } else if (goal == 2) {
          anim.Play("meepleFlyidleSW");
        } else if (goal == 3) {
          anim.Play("meepleFlyidleSE");
        } else if (goal == 4 || goal == 5) {
          anim.Play("meepleFlyidleSE");
        }
      }

      yield return new WaitForSeconds(0.2f);
      inAction = false;
    }
  }

  /// <summary>
  /// One-second clock. Each tick handles breathing. Every fifth tick lowers hunger and tiredness,
  /// runs their mood and death checks, and applies the station beauty mood at most once every 300
  /// seconds. The clock keeps restarting until the crew member dies.
  /// </summary>
  IEnumerator needClock() {
    yield return new WaitForSeconds(1);

    if (!suited) {
      bool ox = false;
      int roomid = playerBuilder.roomID[p.z, p.x, p.y];
      int air = playerBuilder.roomOxygen[roomid];
      int size = playerBuilder.rooms[roomid].Count;
      // This works out to the room's air per cell. With air 500 in a 50-cell room, (500 / 0.5) /
      // 100 = 10.
      int breathable = (int)((air / (size/100f))/100f);
      // In thin air, oxygen moves one step per second toward breathable. Rising or already level
      // draws 1 from the room's supply, and falling triggers the mood checks below. Example: with
      // breathable 3, oxygen at 10 falls through 7, 5 and 4 with their penalties and settles at 3.
      // In air of 10 or more, the room supply drops by 1 each second and oxygen is left as it is.
      if (breathable < 10) {
        if (oxygen <= breathable) {
          playerBuilder.roomOxygen[roomid]--;
          if (oxygen < breathable) {
            oxygen++;
          }
        } else if (oxygen > breathable) {
          oxygen--;
          ox = true;
        }
      } else {
        playerBuilder.roomOxygen[roomid]--;
      }

      // The penalties fire at exact values, so each fires once on the way down; reaching 0 kills.
      if (ox == true) {
        if (oxygen == 7) {
          mood(-1, "dizzy from low oxygen");
        } else if (oxygen == 5) {
          mood(-2, "difficulty breathing");
        } else if (oxygen == 4) {
          mood(-5, "struggled to breath");
        } else if (oxygen == 2) {
          mood(-10, "gasping for air");
        } else if (oxygen == 1) {
          mood(-20, "asphyxiated");
        } else if (oxygen == 0) {
          mood(-100, "suffocated");
          if (indoors == false) {
            anim.Play("meepleSuffocateOutdoors"+skin);
          } else {
            anim.Play("meepleSuffocate"+skin);
          }
          die();
          runTimeLog.self.log(meepName+" died of asphyxiation", p);
        }
      }
    } else {
      oxygen = 10;
    }

    _tick++;
    // Runs every 5 seconds. Starting from 100, hunger reaches 0 after 500 seconds, and the hunger
    // moods fire once each at exactly 30, 20 and 10.
    if (_tick == 5) {
      _tick = 0;
      hunger--;
      tiredness--;
      if (foodDelay > 0) {
        foodDelay--;
      }
      if (sleepDelay > 0) {
        sleepDelay--;
      }
      //check moods
      if (hunger == 0) {
        mood(-100, "starved to death");
        if (indoors) {
          anim.Play("meepleStarve"+skin);
        } else {
          anim.Play("meepleSuitDeath");
        }
        die();
        runTimeLog.self.log(meepName+" starved to death", p);
      } else if (hunger == 10) {
        mood(-50, "starving");
      } else if (hunger == 20) {
        mood(-25, "weak from hunger");
      } else if (hunger == 30) {
        mood(-10, "hungry");
      } 

      // At 0 tiredness a free crew member sleeps. Above 100 the value is clamped and "well rested"
      // is given: 115 after sleeping drops to 114 on this tick, then becomes 100 with +10 mood.
      if (tiredness == 0) {
        if (inAction == false && performingTask == false) {
          StartCoroutine(goToSleep());
        }
        mood(-10, "exhaustion");
      } else if (tiredness > 100) {
        mood(10, "well rested");
        tiredness = 100;
      }

      // Station value tiers run from above 500 (+50) down to 0 or less (-20). The cooldown spaces
      // them 300 seconds apart, and suited crew members skip them.
      if (!suited && !beautyWait) {
        if (playerBuilder.stationValue > 500) {
          mood(50, "breathtaking station");
        } else if (playerBuilder.stationValue > 300) {
          mood(30, "grand station");
        } else if (playerBuilder.stationValue > 200) {
          mood(20, "beautiful station");
        } else if (playerBuilder.stationValue > 100) {
          mood(10, "pleasant station");
        } else if (playerBuilder.stationValue > 50) {
          mood(5, "decent station");
        } else if (playerBuilder.stationValue > 30) {
          mood(2, "adequate station");
        } else if (playerBuilder.stationValue > 20) {
          mood(1, "quaint station");
        } else if (playerBuilder.stationValue > 10) {
          mood(-5, "poor station");
        } else if (playerBuilder.stationValue > 0) {
          mood(-10, "miserable station");
        } else {
          mood(-20, "hideous station");
        }

        StartCoroutine(beautyCooldown());
      }
  }
  // The loop stops restarting once the crew member is dead.
  if (dead == false) {
    StartCoroutine(needClock());
  }
}

  /// <summary>
  /// Adds amount and clamps happiness to 0 to 100. Dropping below 0 increments breakCount, and any
  /// result above 0 resets it, so breakCount counts consecutive hits at rock bottom. A hit that
  /// lands exactly on 0 leaves breakCount unchanged.
  /// </summary>
  public void mood(int amount, string reason) {
    happiness += amount;
    if (happiness > 100) {
      happiness = 100;
    } else if (happiness < 0) {
      happiness = 0;
      breakCount++;
    } else if (happiness > 0) {
      breakCount = 0;
    }

    if (amount > 0) {
      moodReasons.Add("+"+amount.ToString() + " "+ reason);
    } else {
      moodReasons.Add(amount.ToString() + " "+ reason);
    }
    // Only the eight newest reasons are kept, matching the eight panel slots.
    if (moodReasons.Count > 8) {
      moodReasons.RemoveAt(0);
    }
  }

  /// <summary>
  /// dead is set before dropTask and the other flags are cleared, so the loops that check dead stop
  /// starting actions.
  /// </summary>
  public void die() {
    dead = true;
    dropTask("dead");
    inAction = false;
    performingTask = false;
    gettingNeed = false;
    StartCoroutine(fadeOut());
  }

  /// <summary>
  /// Leaves meeps at once, then lowers alpha by 0.01 every 0.25 seconds from the current alpha.
  /// From full opacity the sprite is invisible after 100 steps (25 seconds), and the object is
  /// destroyed after all 300 steps (75 seconds).
  /// </summary>
  IEnumerator fadeOut() {
    meeps.Remove(this);
    reIndexMeeps();
    Color c = Color.white;
    for(int i = 0; i < 300; i++) {
      yield return new WaitForSeconds(0.25f);
      c.a = ren.color.a;
      c.a -= 0.01f;
      ren.color = c;
    }

    Destroy(this.gameObject);
  }

  /// <summary>
  /// Leaves filth after the given delay.
  /// </summary>
  IEnumerator poop(float delay) {
    yield return new WaitForSeconds(delay);
    spawnPoop();
  }

  /// <summary>
  /// Every 90 seconds, plus 0.1 to 2.1 seconds, this crew member leaves filth. Start runs this
  /// clock for every role except 5.
  /// </summary>
  IEnumerator poopClock() {
    yield return new WaitForSeconds(90);
    StartCoroutine(poop(UnityEngine.Random.Range(0.1f, 2.1f)));
    StartCoroutine(poopClock());
  }

  /// <summary>
  /// Works only indoors and alive. Filth landing on an existing role-5 job at p adds 40 progress
  /// while that progress is under 200; otherwise a new job is created at p. Progress drives the
  /// movement mood penalties: a cell at 90 goes to 130 after one more drop, which counts as filthy
  /// (above 100).
  /// </summary>
  public void spawnPoop() {
    if (indoors && !dead) {
      bool alreadyHas = false;
      int jobIndex = 0;
      for(int j = 0; j < jobs.Count; j++) {
        if (jobs[j].role == 5 && cord.same(jobs[j].pos, p)) {
          alreadyHas = true;
          jobIndex = j;
          break;
        }
      }
      if (alreadyHas) {
        if (jobs[jobIndex].progress < 200) {
          jobs[jobIndex].progress += 40;
        }
      } else {
        jobs.Add(new job(p, 5, 40, 5, 5, 0));
      }
      playerBuilder.self.updateJobCell(p.x, p.y, p.z, false);
    }
  }
}
