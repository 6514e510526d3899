/*
 * Finds routes across the three-dimensional cell grid held in playerBuilder.cellID and
 * playerBuilder.itemID, indexed [z, x, y], using the tile lists in builderUI to decide which cells
 * can be entered. getPath grows breadth-first branches out from the start and returns the first
 * branch that reaches a goal. getLightPath instead walks greedily toward the goal one cell at a
 * time and never backtracks. Each has an overload that takes several goals. Every search asks
 * checkCellWalkable and checkCellClimable when indoors and checkCellFlyable otherwise, so outdoor
 * movement treats all six directions alike. Results are cord arrays that leave out the start, run
 * up to the goal, and are empty when nothing is found.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every member is static, so the searches need no instance of this component and share no state
/// between calls.
/// </summary>
public class pathfinding : MonoBehaviour {

	//Mob Pathfinding
	public static cord[] getPath(cord start, cord[] end, bool indoors, bool isJobPath = false)
	{
		// visitedCords holds every cell already claimed by some branch, so no cell is queued
		// twice. paths and visitedLines are parallel lists, and visitedLines[j] turns true once
		// branch j can grow no further. Each branch lists cells from the first step onward,
		// without the start.
		List<cord> visitedCords = new List<cord>();
		List<bool> visitedLines = new List<bool>();
		List<cord> finalPath = new List<cord>();
		List<List<cord>> paths = new List<List<cord>>();

		bool endFound = false;

		// One single-cell branch per direction: four flat moves in x and y, and two level changes
		// in z.
		List<cord> right = new List<cord>();
		List<cord> up = new List<cord>();
		List<cord> down = new List<cord>();
		List<cord> left = new List<cord>();
		List<cord> ladderUp = new List<cord>();
		List<cord> ladderDown = new List<cord>();

		right.Add(new cord(start.x+1, start.y, start.z));
		up.Add(new cord(start.x, start.y+1, start.z));
		down.Add(new cord(start.x, start.y-1, start.z));
		left.Add(new cord(start.x-1, start.y, start.z));
		ladderUp.Add(new cord(start.x, start.y, start.z+1));
		ladderDown.Add(new cord(start.x, start.y, start.z-1));

		bool isWalkableRight, isWalkableUp, isWalkableDown, isWalkableLeft; 
		// Outdoors each flat neighbour only has to be flyable; indoors it must be walkable, which
		// also checks the item in the cell.
		if(!indoors)
		{
			isWalkableRight = checkCellFlyable(right[0]);
			isWalkableUp = checkCellFlyable(up[0]);
			isWalkableDown = checkCellFlyable(down[0]);
			isWalkableLeft = checkCellFlyable(left[0]);
		}else{
			isWalkableRight = checkCellWalkable(right[0]);
			isWalkableUp = checkCellWalkable(up[0]);
			isWalkableDown = checkCellWalkable(down[0]);
			isWalkableLeft = checkCellWalkable(left[0]);
		}
		// Indoors, a level change needs a climbable tile on both levels, which checkCellClimable
		// enforces whenever the two z values differ.
		bool isClimableLadderUp = checkCellClimable(start, ladderUp[0]);
		bool isClimableLadderDown = checkCellClimable(start, ladderDown[0]);
		bool isClimableLadderCurrent = false;
		// On a job path, standing on a climbable cell lets a goal directly above or below be
		// accepted below, even if that goal cell fails the climb test itself.
		if(isJobPath)
		{
			isClimableLadderCurrent = checkCellClimable(start, start);
		}
		// Outdoors the climb results are replaced, so a vertical move needs only a flyable cell.
		if(!indoors)
		{
			isClimableLadderUp = checkCellFlyable(ladderUp[0]);
			isClimableLadderDown = checkCellFlyable(ladderDown[0]);
		}

		// Branches are added in the order right, up, down, left, ladder up, ladder down. This
		// order decides which branch wins when several reach a goal in the same sweep, because
		// later matches overwrite finalPath.
		if(isWalkableRight)
		{
			paths.Add(right);
			visitedLines.Add(false);
			visitedCords.Add(right[0]);
		}

		if(isWalkableUp)
		{
			paths.Add(up);
			visitedLines.Add(false);
			visitedCords.Add(up[0]);
		}

		if(isWalkableDown)
		{
			paths.Add(down);
			visitedLines.Add(false);
			visitedCords.Add(down[0]);
		}

		if(isWalkableLeft)
		{
			paths.Add(left);
			visitedLines.Add(false);
			visitedCords.Add(left[0]);
		}

		if(isClimableLadderUp)
		{
			paths.Add(ladderUp);
			visitedLines.Add(false);
			visitedCords.Add(ladderUp[0]);
		}

		if(isClimableLadderDown)
		{
			paths.Add(ladderDown);
			visitedLines.Add(false);
			visitedCords.Add(ladderDown[0]);
		}

		// The start is marked only after its neighbours, and from then on no branch can step back
		// onto it.
		visitedCords.Add(start);
		bool repeat = true;
		// A goal next to the start ends the search before any sweep. The four flat checks ignore
		// walkability, so such a goal cell need not be enterable. When several goals touch the
		// start, the last match in this loop is kept.
		for(int i=0; i<end.Length; i++)
		{
			if(end[i].x == right[0].x && end[i].y == right[0].y && end[i].z == right[0].z)
			{
				finalPath = new List<cord>(right);
				endFound = true;
				repeat = false;
			}
			if(end[i].x == up[0].x && end[i].y == up[0].y && end[i].z == up[0].z)
			{
				finalPath = new List<cord>(up);
				endFound = true;
				repeat = false;
			}
			if(end[i].x == down[0].x && end[i].y == down[0].y && end[i].z == down[0].z)
			{
				finalPath = new List<cord>(down);
				endFound = true;
				repeat = false;
			}
			if(end[i].x == left[0].x && end[i].y == left[0].y && end[i].z == left[0].z)
			{
				finalPath = new List<cord>(left);
				endFound = true;
				repeat = false;
			}
			if(isClimableLadderUp || isClimableLadderCurrent)
			{
				if(end[i].x == ladderUp[0].x && end[i].y == ladderUp[0].y && end[i].z == ladderUp[0].z)
				{
					finalPath = new List<cord>(ladderUp);
					endFound = true;
					repeat = false;
				}
			}
			if(isClimableLadderDown || isClimableLadderCurrent)
			{
				if(end[i].x == ladderDown[0].x && end[i].y == ladderDown[0].y && end[i].z == ladderDown[0].z)
				{
					finalPath = new List<cord>(ladderDown);
					endFound = true;
					repeat = false;
				}
			}
		}

		// Each pass of this loop is one sweep, in which every live branch either grows by one
		// cell, splits, or dies.
		while(repeat)
		{
			// i is fixed when the sweep begins, so branches added during the sweep wait for the
			// next one. Each live branch therefore grows by exactly one cell per sweep, and the
			// sweep that first reaches a goal yields a path of the fewest steps the move rules
			// allow. Example: after the first sweep every live branch holds two cells.
			for(int i=paths.Count, j=0; j<i; j++)
			{
				if(!visitedLines[j])
				{
					// Only the branch's last cell is expanded; its earlier cells were expanded in
					// previous sweeps.
					cord currentLast = paths[j][paths[j].Count-1];
					cord right1 = new cord(currentLast.x+1, currentLast.y, currentLast.z);
					cord up1 = new cord(currentLast.x, currentLast.y+1, currentLast.z);
					cord down1 = new cord(currentLast.x, currentLast.y-1, currentLast.z);
					cord left1 = new cord(currentLast.x-1, currentLast.y, currentLast.z);
					cord ladderUp1 = new cord(currentLast.x, currentLast.y, currentLast.z+1);
					cord ladderDown1 = new cord(currentLast.x, currentLast.y, currentLast.z-1);

					// Flat goal matches are appended before any passability test, as in the first
					// step. The search still finishes the current sweep, so another branch
					// reaching a goal later in the same sweep replaces finalPath with a path of
					// equal length.
					for(int k=0; k<end.Length; k++)
					{
						if(end[k].x == right1.x && end[k].y == right1.y && end[k].z == right1.z)
						{
							paths[j].Add(right1);
							finalPath = new List<cord>(paths[j]);
							endFound = true;
							repeat = false;
						}
						if(end[k].x == up1.x && end[k].y == up1.y && end[k].z == up1.z)
						{
							paths[j].Add(up1);
							finalPath = new List<cord>(paths[j]);
							endFound = true;
							repeat = false;
						}
						if(end[k].x == down1.x && end[k].y == down1.y && end[k].z == down1.z)
						{
							paths[j].Add(down1);
							finalPath = new List<cord>(paths[j]);
							endFound = true;
							repeat = false;
						}
						if(end[k].x == left1.x && end[k].y == left1.y && end[k].z == left1.z)
						{
							paths[j].Add(left1);
							finalPath = new List<cord>(paths[j]);
							endFound = true;
							repeat = false;
						}
					}

					bool isWalkableRight1, isWalkableUp1, isWalkableDown1, isWalkableLeft1, isClimableLadderUp1, isClimableLadderDown1; 
					bool isClimableLadderCurrent1 = false;
					// Uses the same indoor and outdoor split as the first step, now measured from
					// the branch's last cell.
					if(indoors)
					{
						isWalkableRight1 = checkCellWalkable(right1);
						isWalkableUp1 = checkCellWalkable(up1);
						isWalkableDown1 = checkCellWalkable(down1);
						isWalkableLeft1 = checkCellWalkable(left1);
						isClimableLadderUp1 = checkCellClimable(currentLast, ladderUp1);
						isClimableLadderDown1 = checkCellClimable(currentLast, ladderDown1);
					}else{
						isWalkableRight1 = checkCellFlyable(right1);
						isWalkableUp1 = checkCellFlyable(up1);
						isWalkableDown1 = checkCellFlyable(down1);
						isWalkableLeft1 = checkCellFlyable(left1);
						isClimableLadderUp1 = checkCellFlyable(ladderUp1);
						isClimableLadderDown1 = checkCellFlyable(ladderDown1);
					}
					// isClimableLadderCurrent1 only widens the goal test below; expansion still
					// uses the ordinary climb results.
					if(isJobPath)
					{
						isClimableLadderCurrent1 = checkCellClimable(currentLast, currentLast);
					}
					if(isClimableLadderUp1 || isClimableLadderCurrent1)
					{
						for(int k=0; k<end.Length; k++)
						{
							if(end[k].x == ladderUp1.x && end[k].y == ladderUp1.y && end[k].z == ladderUp1.z)
							{
								paths[j].Add(ladderUp1);
								finalPath = new List<cord>(paths[j]);
								endFound = true;
								repeat = false;
							}
						}
					}
					if(isClimableLadderDown1 || isClimableLadderCurrent1)
					{
						for(int k=0; k<end.Length; k++)
						{
							if(end[k].x == ladderDown1.x && end[k].y == ladderDown1.y && end[k].z == ladderDown1.z)
							{
								paths[j].Add(ladderDown1);
								finalPath = new List<cord>(paths[j]);
								endFound = true;
								repeat = false;
							}
						}
					}

					// Any neighbour already claimed by this branch or another, or the start, is
					// dropped. This is what keeps branches from crossing or looping.
					for(int k=0; k<visitedCords.Count; k++)
					{
						if(visitedCords[k].x == right1.x && visitedCords[k].y == right1.y && visitedCords[k].z == right1.z)
						{
							isWalkableRight1 = false;
						}
						if(visitedCords[k].x == up1.x && visitedCords[k].y == up1.y && visitedCords[k].z == up1.z)
						{
							isWalkableUp1 = false;
						}
						if(visitedCords[k].x == down1.x && visitedCords[k].y == down1.y && visitedCords[k].z == down1.z)
						{
							isWalkableDown1 = false;
						}
						if(visitedCords[k].x == left1.x && visitedCords[k].y == left1.y && visitedCords[k].z == left1.z)
						{
							isWalkableLeft1 = false;
						}
						if(visitedCords[k].x == ladderUp1.x && visitedCords[k].y == ladderUp1.y && visitedCords[k].z == ladderUp1.z)
						{
							isClimableLadderUp1 = false;
						}
						if(visitedCords[k].x == ladderDown1.x && visitedCords[k].y == ladderDown1.y && visitedCords[k].z == ladderDown1.z)
						{
							isClimableLadderDown1 = false;
						}
					}

					// l is the branch as it stood before this sweep. The first passable neighbour
					// extends the branch in place, and each further one starts a new branch copied
					// from l plus that neighbour. Example: branch [A,B] with passable right and up
					// becomes [A,B,R] and adds a new branch [A,B,U].
					List<cord> l = new List<cord>(paths[j]);
					bool first = false;

					// Right never needs a copy, because it is tested first, before anything has
					// extended the branch.
					if(isWalkableRight1)
					{
						paths[j].Add(right1);
						first = true;
						visitedCords.Add(right1);
					}

					// The first flag records whether branch j has already taken a neighbour this
					// sweep, so up extends in place only when right was not taken.
					if(isWalkableUp1)
					{
						if(first)
						{
							List<cord> l2 = new List<cord>(l);
							l2.Add(up1);
							paths.Add(l2);
							visitedLines.Add(false);
						}else{
							paths[j].Add(up1);
							first = true;
						}
						visitedCords.Add(up1);
					}

					if(isWalkableDown1)
					{
						if(first)
						{
							List<cord> l2 = new List<cord>(l);
							l2.Add(down1);
							paths.Add(l2);
							visitedLines.Add(false);
						}else{
							paths[j].Add(down1);
							first = true;
						}
						visitedCords.Add(down1);
					}

					if(isWalkableLeft1)
					{
						if(first)
						{
							List<cord> l2 = new List<cord>(l);
							l2.Add(left1);
							paths.Add(l2);
							visitedLines.Add(false);
						}else{
							paths[j].Add(left1);
							first = true;
						}
						visitedCords.Add(left1);
					}

					// Ladder moves follow the same split rule as flat moves, so one branch can
					// fork into up to six.
					if(isClimableLadderUp1)
					{
						if(first)
						{
							List<cord> l2 = new List<cord>(l);
							l2.Add(ladderUp1);
							paths.Add(l2);
							visitedLines.Add(false);
						}else{
							paths[j].Add(ladderUp1);
							first = true;
						}
						visitedCords.Add(ladderUp1);
					}

					if(isClimableLadderDown1)
					{
						if(first)
						{
							List<cord> l2 = new List<cord>(l);
							l2.Add(ladderDown1);
							paths.Add(l2);
							visitedLines.Add(false);
						}else{
							paths[j].Add(ladderDown1);
							first = true;
						}
						visitedCords.Add(ladderDown1);
					}

					// No neighbour was added, so the branch is dead and is skipped in every later
					// sweep.
					if(!first)
					{
						visitedLines[j] = true;
					}
				}
			}

			// When every branch is dead and no goal was reached, the search ends with an empty
			// result. If the start had no passable neighbour, visitedLines is empty and this ends
			// the search after one sweep.
			if(!visitedLines.Contains(false))
			{
				repeat = false;
			}
		}

		// finalPath stays empty unless a goal was found, so the array is empty on failure;
		// otherwise its last element is the goal cell.
		cord[] re = new cord[finalPath.Count];
		if(endFound) {
			for (int t = 0; t < re.Length; t++) {
				re [t] = finalPath [t];
			}
		}
		return re;
	}

    // This function does a breadth first search to find the path to a single tile
    public static cord[] getPath(cord start, cord end, bool indoors, bool isJobPath = false)
	{
        // Runs the same sweep and branch-splitting scheme as the array overload, but compares each
        // candidate with one goal instead of looping over a goal array.
        List<cord> visitedCords = new List<cord>();
        List<bool> visitedLines = new List<bool>();
        List<cord> finalPath = new List<cord>();
        List<List<cord>> paths = new List<List<cord>>();

        bool endFound = false;

        List<cord> right = new List<cord>();
        List<cord> up = new List<cord>();
        List<cord> down = new List<cord>();
        List<cord> left = new List<cord>();
        List<cord> ladderUp = new List<cord>();
        List<cord> ladderDown = new List<cord>();

        right.Add(new cord(start.x + 1, start.y, start.z));
        up.Add(new cord(start.x, start.y + 1, start.z));
        down.Add(new cord(start.x, start.y - 1, start.z));
        left.Add(new cord(start.x - 1, start.y, start.z));
        ladderUp.Add(new cord(start.x, start.y, start.z + 1));
        ladderDown.Add(new cord(start.x, start.y, start.z - 1));

        // Flat neighbours use the flyable test outdoors and the walkable test indoors, exactly as
        // in the array overload.
        bool isWalkableRight, isWalkableUp, isWalkableDown, isWalkableLeft;
        if (!indoors)
        {
            isWalkableRight = checkCellFlyable(right[0]);
            isWalkableUp = checkCellFlyable(up[0]);
            isWalkableDown = checkCellFlyable(down[0]);
            isWalkableLeft = checkCellFlyable(left[0]);
        }
        else
        {
            isWalkableRight = checkCellWalkable(right[0]);
            isWalkableUp = checkCellWalkable(up[0]);
            isWalkableDown = checkCellWalkable(down[0]);
            isWalkableLeft = checkCellWalkable(left[0]);
        }
        // Climb checks run first for both modes; outdoors they are overwritten a few lines below
        // with flyable checks.
        bool isClimableLadderUp = checkCellClimable(start, ladderUp[0]);
        bool isClimableLadderDown = checkCellClimable(start, ladderDown[0]);
        bool isClimableLadderCurrent = false;
        if (isJobPath)
        {
            isClimableLadderCurrent = checkCellClimable(start, start);
        }
        if (!indoors)
        {
            isClimableLadderUp = checkCellFlyable(ladderUp[0]);
            isClimableLadderDown = checkCellFlyable(ladderDown[0]);
        }

        // Each passable first step becomes its own branch, and visitedLines gets a matching false
        // entry so the two lists stay the same length.
        if (isWalkableRight)
        {
            paths.Add(right);
            visitedLines.Add(false);
            visitedCords.Add(right[0]);
        }

        if (isWalkableUp)
        {
            paths.Add(up);
            visitedLines.Add(false);
            visitedCords.Add(up[0]);
        }

        if (isWalkableDown)
        {
            paths.Add(down);
            visitedLines.Add(false);
            visitedCords.Add(down[0]);
        }

        if (isWalkableLeft)
        {
            paths.Add(left);
            visitedLines.Add(false);
            visitedCords.Add(left[0]);
        }

        if (isClimableLadderUp)
        {
            paths.Add(ladderUp);
            visitedLines.Add(false);
            visitedCords.Add(ladderUp[0]);
        }

        if (isClimableLadderDown)
        {
            paths.Add(ladderDown);
            visitedLines.Add(false);
            visitedCords.Add(ladderDown[0]);
        }

        // Adding the start here keeps every branch from returning to it.
        visitedCords.Add(start);
        bool repeat = true;
        // A goal beside the start is accepted without checking whether a flat neighbour is
        // walkable. The two ladder directions must still pass a climb test or the job-path check
        // on the start cell.
        if (end.x == right[0].x && end.y == right[0].y && end.z == right[0].z)
        {
            finalPath = new List<cord>(right);
            endFound = true;
            repeat = false;
        }
        if (end.x == up[0].x && end.y == up[0].y && end.z == up[0].z)
        {
            finalPath = new List<cord>(up);
            endFound = true;
            repeat = false;
        }
        if (end.x == down[0].x && end.y == down[0].y && end.z == down[0].z)
        {
            finalPath = new List<cord>(down);
            endFound = true;
            repeat = false;
        }
        if (end.x == left[0].x && end.y == left[0].y && end.z == left[0].z)
        {
            finalPath = new List<cord>(left);
            endFound = true;
            repeat = false;
        }
        if (isClimableLadderUp || isClimableLadderCurrent)
        {
            if (end.x == ladderUp[0].x && end.y == ladderUp[0].y && end.z == ladderUp[0].z)
            {
                finalPath = new List<cord>(ladderUp);
                endFound = true;
                repeat = false;
            }
        }
        if (isClimableLadderDown || isClimableLadderCurrent)
        {
            if (end.x == ladderDown[0].x && end.y == ladderDown[0].y && end.z == ladderDown[0].z)
            {
                finalPath = new List<cord>(ladderDown);
                endFound = true;
                repeat = false;
            }
        }

        while (repeat)
        {
            // Branches created during this sweep have indexes at or past i and are first expanded
            // in the next sweep, which keeps the search in equal-length layers.
            for (int i = paths.Count, j = 0; j < i; j++)
            {
                if (!visitedLines[j])
                {
                    cord currentLast = paths[j][paths[j].Count - 1];
                    cord right1 = new cord(currentLast.x + 1, currentLast.y, currentLast.z);
                    cord up1 = new cord(currentLast.x, currentLast.y + 1, currentLast.z);
                    cord down1 = new cord(currentLast.x, currentLast.y - 1, currentLast.z);
                    cord left1 = new cord(currentLast.x - 1, currentLast.y, currentLast.z);
                    cord ladderUp1 = new cord(currentLast.x, currentLast.y, currentLast.z + 1);
                    cord ladderDown1 = new cord(currentLast.x, currentLast.y, currentLast.z - 1);

                    // Reaching the goal stops further sweeps but not this one. Every remaining
                    // live branch is still expanded, and one that also reaches the goal replaces
                    // finalPath with a path of the same length.
                    if (end.x == right1.x && end.y == right1.y && end.z == right1.z)
                    {
                        paths[j].Add(right1);
                        finalPath = new List<cord>(paths[j]);
                        endFound = true;
                        repeat = false;
                    }
                    if (end.x == up1.x && end.y == up1.y && end.z == up1.z)
                    {
                        paths[j].Add(up1);
                        finalPath = new List<cord>(paths[j]);
                        endFound = true;
                        repeat = false;
                    }
                    if (end.x == down1.x && end.y == down1.y && end.z == down1.z)
                    {
                        paths[j].Add(down1);
                        finalPath = new List<cord>(paths[j]);
                        endFound = true;
                        repeat = false;
                    }
                    if (end.x == left1.x && end.y == left1.y && end.z == left1.z)
                    {
                        paths[j].Add(left1);
                        finalPath = new List<cord>(paths[j]);
                        endFound = true;
                        repeat = false;
                    }

                    bool isWalkableRight1, isWalkableUp1, isWalkableDown1, isWalkableLeft1, isClimableLadderUp1, isClimableLadderDown1;

                    bool isClimableLadderCurrent1 = false;
                    // Indoor climb tests are taken from the branch's last cell, so a ladder has to
                    // span that cell and the next one.
                    if (indoors)
                    {
                        isWalkableRight1 = checkCellWalkable(right1);
                        isWalkableUp1 = checkCellWalkable(up1);
                        isWalkableDown1 = checkCellWalkable(down1);
                        isWalkableLeft1 = checkCellWalkable(left1);
                        isClimableLadderUp1 = checkCellClimable(currentLast, ladderUp1);
                        isClimableLadderDown1 = checkCellClimable(currentLast, ladderDown1);
                    }
                    else
                    {
                        isWalkableRight1 = checkCellFlyable(right1);
                        isWalkableUp1 = checkCellFlyable(up1);
                        isWalkableDown1 = checkCellFlyable(down1);
                        isWalkableLeft1 = checkCellFlyable(left1);
                        isClimableLadderUp1 = checkCellFlyable(ladderUp1);
                        isClimableLadderDown1 = checkCellFlyable(ladderDown1);
                    }
                    if (isJobPath)
                    {
                        isClimableLadderCurrent1 = checkCellClimable(currentLast, currentLast);
                    }
                    // A vertical goal counts if the ladder move itself is climbable, or, on a job
                    // path, if the current cell is a climb.
                    if (isClimableLadderUp1 || isClimableLadderCurrent1)
                    {
                        if (end.x == ladderUp1.x && end.y == ladderUp1.y && end.z == ladderUp1.z)
                        {
                            paths[j].Add(ladderUp1);
                            finalPath = new List<cord>(paths[j]);
                            endFound = true;
                            repeat = false;
                        }
                    }
                    if (isClimableLadderDown1 || isClimableLadderCurrent1)
                    {
                        if (end.x == ladderDown1.x && end.y == ladderDown1.y && end.z == ladderDown1.z)
                        {
                            paths[j].Add(ladderDown1);
                            finalPath = new List<cord>(paths[j]);
                            endFound = true;
                            repeat = false;
                        }
                    }

                    // Every neighbour already claimed anywhere in the search is removed before the
                    // branch grows or splits.
                    for (int k = 0; k < visitedCords.Count; k++)
                    {
                        if (visitedCords[k].x == right1.x && visitedCords[k].y == right1.y && visitedCords[k].z == right1.z)
                        {
                            isWalkableRight1 = false;
                        }
                        if (visitedCords[k].x == up1.x && visitedCords[k].y == up1.y && visitedCords[k].z == up1.z)
                        {
                            isWalkableUp1 = false;
                        }
                        if (visitedCords[k].x == down1.x && visitedCords[k].y == down1.y && visitedCords[k].z == down1.z)
                        {
                            isWalkableDown1 = false;
                        }
                        if (visitedCords[k].x == left1.x && visitedCords[k].y == left1.y && visitedCords[k].z == left1.z)
                        {
                            isWalkableLeft1 = false;
                        }
                        if (visitedCords[k].x == ladderUp1.x && visitedCords[k].y == ladderUp1.y && visitedCords[k].z == ladderUp1.z)
                        {
                            isClimableLadderUp1 = false;
                        }
                        if (visitedCords[k].x == ladderDown1.x && visitedCords[k].y == ladderDown1.y && visitedCords[k].z == ladderDown1.z)
                        {
                            isClimableLadderDown1 = false;
                        }
                    }

                    // Splitting works as in the array overload: the first passable neighbour
                    // extends branch j, and the rest become copies of l with one extra cell each.
                    List<cord> l = new List<cord>(paths[j]);
                    bool first = false;

                    if (isWalkableRight1)
                    {
                        paths[j].Add(right1);
                        first = true;
                        visitedCords.Add(right1);
                    }

                    if (isWalkableUp1)
                    {
                        if (first)
                        {
                            List<cord> l2 = new List<cord>(l);
                            l2.Add(up1);
                            paths.Add(l2);
                            visitedLines.Add(false);
                        }
                        else
                        {
                            paths[j].Add(up1);
                            first = true;
                        }
                        visitedCords.Add(up1);
                    }

                    if (isWalkableDown1)
                    {
                        if (first)
                        {
                            List<cord> l2 = new List<cord>(l);
                            l2.Add(down1);
                            paths.Add(l2);
                            visitedLines.Add(false);
                        }
                        else
                        {
                            paths[j].Add(down1);
                            first = true;
                        }
                        visitedCords.Add(down1);
                    }

                    if (isWalkableLeft1)
                    {
                        if (first)
                        {
                            List<cord> l2 = new List<cord>(l);
                            l2.Add(left1);
                            paths.Add(l2);
                            visitedLines.Add(false);
                        }
                        else
                        {
                            paths[j].Add(left1);
                            first = true;
                        }
                        visitedCords.Add(left1);
                    }

                    if (isClimableLadderUp1)
                    {
                        if (first)
                        {
                            List<cord> l2 = new List<cord>(l);
                            l2.Add(ladderUp1);
                            paths.Add(l2);
                            visitedLines.Add(false);
                        }
                        else
                        {
                            paths[j].Add(ladderUp1);
                            first = true;
                        }
                        visitedCords.Add(ladderUp1);
                    }

                    if (isClimableLadderDown1)
                    {
                        if (first)
                        {
                            List<cord> l2 = new List<cord>(l);
                            l2.Add(ladderDown1);
                            paths.Add(l2);
                            visitedLines.Add(false);
                        }
                        else
                        {
                            paths[j].Add(ladderDown1);
                            first = true;
                        }
                        visitedCords.Add(ladderDown1);
                    }

                    // With no neighbour added, branch j is marked dead and is never expanded
                    // again.
                    if (!first)
                    {
                        visitedLines[j] = true;
                    }
                }
            }

            // The search ends when all branches are dead; endFound stays false unless a goal was
            // matched.
            if (!visitedLines.Contains(false))
            {
                repeat = false;
            }
        }

        // The result is empty on failure; on success it runs from the first step to the goal.
        cord[] re = new cord[finalPath.Count];
        if (endFound)
        {
            for (int i = 0; i < re.Length; i++)
            {
                re[i] = finalPath[i];
            }
        }
        return re;
    }

    //Light pathfinding
    public static cord[] getLightPath(cord start, cord end, bool indoors, bool isJobPath = false)
	{
		// cordList is the walk so far, from the first step onward; the start itself is never
		// stored in it. Each pass adds at most one cell and no step is undone. The walk ends when
		// it reaches the goal or has no unused passable neighbour.
		List<cord> cordList = new List<cord>();

		bool foundIt = false;
		bool keepGoing = true;

		while(keepGoing)
		{
			cord currentPosition;
			// currentPosition is a copy of the walk's last cell, or of start on the first pass.
			if (cordList.Count > 0) {
				currentPosition = new cord (cordList [cordList.Count - 1].x, cordList [cordList.Count - 1].y, cordList [cordList.Count - 1].z);


				// A goal next to the last cell sets foundIt, but the rest of this pass still runs.
				// One more candidate is appended before the loop exits, and if no candidate is
				// free, the trapped branch resets foundIt to false. Adjacency to start is not
				// tested on the first pass.
				if(cord.same(end, new cord(cordList[cordList.Count-1], 1, 0, 0)))
				{
					foundIt = true;
					keepGoing = false;
				}else if(cord.same(end, new cord(cordList[cordList.Count-1], 0, 1, 0)))
				{
					foundIt = true;
					keepGoing = false;
				}else if(cord.same(end, new cord(cordList[cordList.Count-1], 0, 0, 1)))
				{
					foundIt = true;
					keepGoing = false;
				}else if(cord.same(end, new cord(cordList[cordList.Count-1], 0, 0, -1)))
				{
					foundIt = true;
					keepGoing = false;
				}else if(cord.same(end, new cord(cordList[cordList.Count-1], 0, -1, 0)))
				{
					foundIt = true;
					keepGoing = false;
				}else if(cord.same(end, new cord(cordList[cordList.Count-1], -1, 0, 0)))
				{
					foundIt = true;
					keepGoing = false;
				}
			}else{
				currentPosition = new cord(start.x, start.y, start.z);
			}

			// Six candidate cells, one per direction, ordered by preference below.
			cord[] possibleCords = new cord[6];

			// These give the absolute distance and the direction toward the goal on each axis. A
			// zero distance keeps sign 1, so on an axis already level with the goal the positive
			// neighbour is tried before the negative one.
			int xDiff = end.x - currentPosition.x;
			int xSign = 1;
			if(xDiff < 0)
			{
				xDiff *= -1;
				xSign = -1;
			}
			int yDiff = end.y - currentPosition.y;
			int ySign = 1;
			if(yDiff < 0)
			{
				yDiff *= -1;
				ySign = -1;
			}
			int zDiff = end.z - currentPosition.z;
			int zSign = 1;
			if(zDiff < 0)
			{
				zDiff *= -1;
				zSign = -1;
			}

			// Candidates run from the axis with the largest distance toward the goal, through the
			// other two toward it, then the same axes away from it in reverse. Example: end minus
			// current (3, -1, 0) gives xDiff 3, yDiff 1, zDiff 0 and the order +x, -y, +z, -z, +y,
			// -x. On ties the earlier branch wins, so x is favoured over y and z, and y over z.
			if(xDiff >= yDiff && xDiff >= zDiff && yDiff >= zDiff)
			{
				possibleCords[0] = new cord(currentPosition, xSign, 0, 0);
				possibleCords[1] = new cord(currentPosition, 0, ySign, 0);
				possibleCords[2] = new cord(currentPosition, 0, 0, zSign);
				possibleCords[3] = new cord(currentPosition, 0, 0, zSign * -1);
				possibleCords[4] = new cord(currentPosition, 0, ySign * -1, 0);
				possibleCords[5] = new cord(currentPosition, xSign * -1, 0, 0);
			}else if(xDiff >= yDiff && xDiff >= zDiff && zDiff >= yDiff)
			{
				possibleCords[0] = new cord(currentPosition, xSign, 0, 0);
				possibleCords[1] = new cord(currentPosition, 0, 0, zSign);
				possibleCords[2] = new cord(currentPosition, 0, ySign, 0);
				possibleCords[3] = new cord(currentPosition, 0, ySign * -1, 0);
				possibleCords[4] = new cord(currentPosition, 0, 0, zSign * -1);
				possibleCords[5] = new cord(currentPosition, xSign * -1, 0, 0);
			}else if(yDiff >= xDiff && yDiff >= zDiff && xDiff >= zDiff)
			{
				possibleCords[0] = new cord(currentPosition, 0, ySign, 0);
				possibleCords[1] = new cord(currentPosition, xSign, 0, 0);
				possibleCords[2] = new cord(currentPosition, 0, 0, zSign);
				possibleCords[3] = new cord(currentPosition, 0, 0, zSign * -1);
				possibleCords[4] = new cord(currentPosition, xSign * -1, 0, 0);
				possibleCords[5] = new cord(currentPosition, 0, ySign * -1, 0);
			}else if(yDiff >= xDiff && yDiff >= zDiff && zDiff >= xDiff)
			{
				possibleCords[0] = new cord(currentPosition, 0, ySign, 0);
				possibleCords[1] = new cord(currentPosition, 0, 0, zSign);
				possibleCords[2] = new cord(currentPosition, xSign, 0, 0);
				possibleCords[3] = new cord(currentPosition, xSign * -1, 0, 0);
				possibleCords[4] = new cord(currentPosition, 0, 0, zSign * -1);
				possibleCords[5] = new cord(currentPosition, 0, ySign * -1, 0);
			}else if(zDiff >= xDiff && zDiff >= yDiff && yDiff >= xDiff)
			{
				possibleCords[0] = new cord(currentPosition, 0, 0, zSign);
				possibleCords[1] = new cord(currentPosition, 0, ySign, 0);
				possibleCords[2] = new cord(currentPosition, xSign, 0, 0);
				possibleCords[3] = new cord(currentPosition, xSign * -1, 0, 0);
				possibleCords[4] = new cord(currentPosition, 0, ySign * -1, 0);
				possibleCords[5] = new cord(currentPosition, 0, 0, zSign * -1);
			}else if(zDiff >= xDiff && zDiff >= yDiff && xDiff >= yDiff)
			{
				possibleCords[0] = new cord(currentPosition, 0, 0, zSign);
				possibleCords[1] = new cord(currentPosition, xSign, 0, 0);
				possibleCords[2] = new cord(currentPosition, 0, ySign, 0);
				possibleCords[3] = new cord(currentPosition, 0, ySign * -1, 0);
				possibleCords[4] = new cord(currentPosition, xSign * -1, 0, 0);
				possibleCords[5] = new cord(currentPosition, 0, 0, zSign * -1);
			}else{
				Debug.LogError("   -   Error getting light path, superpositioned axis   -   ");
			}

			// Stays -1 when no candidate qualifies, which the trapped test below relies on.
			int smallestDistanceCordIndex = -1;
			// Greedy pick of the first candidate that is passable and not yet on the route, with
			// no backtracking. Indoors, vertical candidates must also be climbable.
			for(int i=0; i<possibleCords.Length; i++)
			{
				// Outdoors only the flyable test applies, equally in all six directions.
				bool canContinue = checkCellFlyable(possibleCords[i]);
				if(indoors)
				{
					canContinue = checkCellWalkable(possibleCords[i]) && (possibleCords[i].z == currentPosition.z || checkCellClimable(currentPosition, possibleCords[i]));
				}

				if(canContinue)
				{
					// A candidate already on the walk is rejected, so the greedy walk cannot
					// circle back onto its own cells.
					for(int j=0; j<cordList.Count; j++)
					{
						if(cord.same(possibleCords[i] ,cordList[j]))
						{
							canContinue = false;
							break;
						}
					}
					if(canContinue)
					{
						smallestDistanceCordIndex = i;
						break;
					}
				}
			}

            // if are going to a job cord, first it needs to get off a climb, then check if the climb is the goal and insert it 
            if (isJobPath && indoors && checkCellClimable(currentPosition, currentPosition) && currentPosition.x == end.x && currentPosition.y == end.y)
            {
				// The goal directly below or above the current climbable cell is taken even when
				// the greedy pick chose another cell, or when no candidate was free, because this
				// check comes before the trapped test. It can also fire on the first pass, with
				// start as the current cell.
				if (currentPosition.z - 1 == end.z)
				{
					cordList.Add(new cord(currentPosition, 0, 0, -1));
					keepGoing = false;
					foundIt = true;
					break;
				}else if(currentPosition.z + 1 == end.z)
				{
					cordList.Add(new cord(currentPosition, 0, 0, 1));
					keepGoing = false;
					foundIt = true;
					break;
				}
			}

			// A trapped walk is discarded, and the caller gets an empty array.
			if(smallestDistanceCordIndex == -1)
			{
				Debug.Log("no new cord - kill path - trapped");
				foundIt = false;
				keepGoing = false;
				break;
			}

			// The chosen candidate is appended as the next step.
			cordList.Add(possibleCords[smallestDistanceCordIndex]);

			// Reaching the goal cell itself, or having found it adjacent above, ends the walk
			// after this append.
			if(cord.same(cordList[cordList.Count-1], end))
			{
				foundIt = true;
			}

			if(foundIt)
			{
				keepGoing = false;
				break;
			}
		}


		// Stays empty on failure; on success the path starts at the first step after start.
		cord[] returnList = new cord[0];
		if(foundIt)
		{
			returnList = new cord[cordList.Count];
			for(int i=0; i<returnList.Length; i++)
			{
				returnList[i] = cordList[i];
			}
		}

		return returnList;
	}

	/// <summary>
	/// Runs a full greedy walk for each goal and keeps the shortest non-empty result, the earliest
	/// one on ties. Example: walks of lengths 5, 0 and 3 keep 5 after the first goal, skip the
	/// empty one, then take 3. With no goals, or no successful walk, the result is empty.
	/// </summary>
	public static cord[] getLightPath(cord start, cord[] end, bool indoors, bool isJobPath = false)
	{
		cord[] returnList = new cord[0];
		for(int p=0; p<end.Length; p++)
		{
			cord[] newList = getLightPath(start, end[p], indoors, isJobPath);
			// An empty best so far is always replaced, so a first goal that fails does not block
			// later ones, while an empty new walk never replaces a real one.
			if(returnList.Length == 0 || (newList.Length > 0 && newList.Length < returnList.Length))
			{
				returnList = new cord[newList.Length];
				for(int j=0; j<newList.Length; j++)
				{
					returnList[j] = newList[j];
				}
			}
		}
		return returnList;
	}

    /// <summary>
    /// Indexes are [z, x, y], so GetLength(0) bounds z, GetLength(1) bounds x and GetLength(2)
    /// bounds y. A cell off the grid is never walkable. Both the tile id and the item id at the
    /// cell must be listed in builderUI; items are checked only here, not in the fly test.
    /// </summary>
    public static bool checkCellWalkable(cord cell)
	{
		bool isWalkable = false;
		if(cell.x >= 0 && cell.x < playerBuilder.cellID.GetLength(1) && cell.y >= 0 && cell.y < playerBuilder.cellID.GetLength(2) && cell.z >= 0 && cell.z < playerBuilder.cellID.GetLength(0))
		{
			if(builderUI.walkableTiles.Contains(playerBuilder.cellID[cell.z,cell.x,cell.y]) && builderUI.walkableFurniture.Contains(playerBuilder.itemID[cell.z,cell.x,cell.y]))
			{
				isWalkable = true;
			}
		}
		return isWalkable;
	}

	/// <summary>
	/// Reports whether there can be entered as a climb from here. there must lie on the grid and
	/// carry a climbable tile. When the move changes z, here must carry one too, so a ladder has to
	/// span both levels. Example: from (4,2,1) to (4,2,2) both cells need climbable tiles, while
	/// calling with here equal to there, as the job-path checks do, tests just one cell.
	/// </summary>
	public static bool checkCellClimable(cord here, cord there)
	{
		bool isClimable = false;
		if(there.x >= 0 && there.x < playerBuilder.cellID.GetLength(1) && there.y >= 0 && there.y < playerBuilder.cellID.GetLength(2) && there.z >= 0 && there.z < playerBuilder.cellID.GetLength(0))
		{
			if(builderUI.climableTiles.Contains(playerBuilder.cellID[there.z,there.x,there.y]))
			{
				isClimable = true;
			}
		}
		// here must lie on the grid, as it is indexed directly without a bounds test.
		if(here.z != there.z && isClimable)
		{
			if(!builderUI.climableTiles.Contains(playerBuilder.cellID[here.z,here.x,here.y]) || !builderUI.climableTiles.Contains(playerBuilder.cellID[there.z,there.x,there.y]))
			{
				isClimable = false;
			}
		}
		return isClimable;
	}

	/// <summary>
	/// A cell is passable outdoors when it is on the grid and its tile is listed in
	/// builderUI.flyableTiles; items in the cell are not consulted.
	/// </summary>
	public static bool checkCellFlyable(cord cell)
	{
		if(cell.x >= 0 && cell.x < playerBuilder.cellID.GetLength(1) && cell.y >= 0 && cell.y < playerBuilder.cellID.GetLength(2) && cell.z >= 0 && cell.z < playerBuilder.cellID.GetLength(0))
		{
			if(builderUI.flyableTiles.Contains(playerBuilder.cellID[cell.z,cell.x,cell.y]))
			{
				return true;
			}
		}
		return false;
	}
}
