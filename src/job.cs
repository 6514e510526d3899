using System.Collections.Generic;

/// <summary>
/// One queued task for the crew. newCellType is 0 for a tile, 1 for an item, 2 for salvage and 5
/// for waste; assigned counts the crew working on it, and noPathID holds the meepIDs that found no
/// path to it.
/// </summary>
public class job
{
    public cord pos;
    public int role;
    public int progress;
    public int startingProgress;
    public int newCell;
    public int newCellType;
    public int rotation;
    public int assigned = 0;
    public bool suspended = false;
    public List<int> noPathID = new List<int>();

    public job(cord pos, int role, int progress, int newCell, int newCellType, int rotation)
    {
        this.pos = pos;
        this.role = role;
        this.progress = progress;
        startingProgress = progress;
        this.newCell = newCell;
        this.newCellType = newCellType;
        this.rotation = rotation;
    }
}
