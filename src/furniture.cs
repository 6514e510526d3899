/// <summary>
/// Footprints of the furniture that covers more than its own cell. The 8 neighbour slots are the
/// offsets (x,y) (+1,-1), (+1,0), (+1,+1), (0,-1), (0,+1), (-1,-1), (-1,0), (-1,+1), the same order
/// as slots 0 to 7 of playerBuilder.GetAdjacentCellIDs.
/// </summary>
public static class furniture
{
    static int[] slotX = { 1, 1, 1, 0, 0, -1, -1, -1 };
    static int[] slotY = { -1, 0, 1, -1, 1, -1, 0, 1 };
    // The way each rotation faces, as airlocks use it: 0 is -x, 1 is +y, 2 is +x, 3 is -y.
    static int[] faceX = { -1, 0, 1, 0 };
    static int[] faceY = { 0, 1, 0, -1 };

    /// <summary>
    /// For each neighbour slot, the id placed there with the item: -1 where the item does not
    /// reach. A machine with a support part (refinery 14, food unit 16, research 18, lab 26) puts
    /// the part (its id + 1) on the cell it faces. The large container 12 and the shield generator
    /// 30 fill a 2x2 square: the faced cell, the cell one turn further, and the corner between
    /// them, with placeholders 9, 10, 11 or the generator parts 31, 32, 33.
    /// </summary>
    public static int[] getBlockedIDs(int item, int rotation)
    {
        int[] ids = new int[8];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = -1;
        }
        int face = rotation & 3;
        int nextFace = (face + 1) & 3;
        if (item == 14 || item == 16 || item == 18 || item == 26)
        {
            ids[getSlot(faceX[face], faceY[face])] = item + 1;
        }
        else if (item == 12 || item == 30)
        {
            int first = (item == 12) ? 9 : 31;
            ids[getSlot(faceX[face], faceY[face])] = first;
            ids[getSlot(faceX[nextFace], faceY[nextFace])] = first + 1;
            ids[getSlot(faceX[face] + faceX[nextFace], faceY[face] + faceY[nextFace])] = first + 2;
        }
        return ids;
    }

    /// <summary>
    /// adjacentItems and adjacentCells are in the 10-slot layout of GetAdjacentCellIDs. True when
    /// every neighbour the item covers holds no item and has a tile that can hold items.
    /// </summary>
    public static bool canBuild(int[] adjacentItems, int[] adjacentCells, int item, int rotation)
    {
        int[] ids = getBlockedIDs(item, rotation);
        for (int i = 0; i < ids.Length; i++)
        {
            if (ids[i] != -1 && (adjacentItems[i] != 0 || !builderUI.itemHoldableTiles.Contains(adjacentCells[i])))
            {
                return false;
            }
        }
        return true;
    }

    static int getSlot(int x, int y)
    {
        for (int i = 0; i < slotX.Length; i++)
        {
            if (slotX[i] == x && slotY[i] == y)
            {
                return i;
            }
        }
        return -1;
    }
}
