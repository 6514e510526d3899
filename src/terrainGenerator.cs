/*
 * Fills a 64×64×32 cell grid with random terrain by appending to four parallel lists in
 * dataController.data (x, y, z, ID), so each placed cell adds one value to every list. The public
 * entry points visit the same twelve 5×5 windows near the grid's borders, where one coordinate
 * starts at 5 or 53. In each window they drop asteroid blocks, scrap shapes, or a vein grown by
 * matrixBranch. Asteroid and scrap cells are only range-checked. Vein cells also pass
 * checkCellAvailable, so a vein skips any spot already holding a non-zero ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class terrainGenerator : MonoBehaviour
{
    /// <summary>
    /// Asteroid blocks, as cell offsets from a block's anchor; generateAsteroid picks one inner
    /// list per block at random, so adding a list adds a block shape.
    /// </summary>
    static List<List<cord>> blocks = new List<List<cord>>()
    {
        new List<cord>{ new cord(0,0,0), new cord(1,0,0), new cord(-1,0,0), new cord(0,1,0), new cord(0,-1,0), new cord(0,0,1), new cord(0,0,-1), new cord(-1,-1,0), new cord(0,-1,0)
        }
        ,
         new List<cord>{ new cord(0,0,0), new cord(1,0,0), new cord(-1,0,0), new cord(0,1,0), new cord(0,-1,0), new cord(0,0,1), new cord(0,0,-1), new cord(-1,-1,0), new cord(0,-1,0), new cord(1,0,-1)
        }
        ,
         new List<cord>{ new cord(0,0,0), new cord(1,0,0), new cord(1,1,0), new cord(0,1,0), new cord(1,1,1), new cord(0,1,1), new cord(1,0,1), new cord(0,0,1),
        new cord(0,0,-1), new cord(-1,0,0), new cord(0,-1,0)
        }
        ,
         new List<cord>{ new cord(0,0,0), new cord(1,0,0), new cord(1,1,0), new cord(0,1,0), new cord(1,1,1), new cord(0,1,1), new cord(1,0,1), new cord(0,0,1),
        new cord(0,0,-1), new cord(0,-1,0), new cord(-1,-1,0)
        }
        ,
         new List<cord>{ new cord(0,0,0), new cord(-1,0,0), new cord(-1,-1,0), new cord(0,-1,0), new cord(-1,-1,-1), new cord(0,-1,-1), new cord(-1,0,-1), new cord(0,0,-1),
        new cord(0,1,1), new cord(0,0,1)
        }
        ,
        new List<cord>{ new cord(0,0,0), new cord(1,0,0), new cord(1,1,0), new cord(0,1,0), new cord(1,1,1), new cord(0,1,1), new cord(1,0,1), new cord(0,0,1),
        new cord(0,-1,1), new cord(-1,0,1)
        }
        ,
        new List<cord>{ new cord(0,0,0), new cord(1,0,0), new cord(1,1,0), new cord(0,1,0), new cord(1,1,1), new cord(0,1,1), new cord(1,0,1), new cord(0,0,1),
        new cord(0,-1,1), new cord(0,0,-1), new cord(1,0,-1), new cord(1,1,-1)
        }
        ,
        new List<cord>{ new cord(0,0,0), new cord(1,0,0), new cord(1,1,0), new cord(0,1,0), new cord(1,1,1), new cord(0,1,1), new cord(1,0,1), new cord(0,0,1),
        new cord(0,0,0), new cord(-1,0,0), new cord(-1,-1,0), new cord(0,-1,0),
        new cord(-1,-1,-1), new cord(0,-1,-1), new cord(-1,0,-1), new cord(0,0,-1)
        }
    };


    /// <summary>
    /// Scrap shapes, as offsets from a jittered site; scrapID needs a list of equal length at the
    /// same index, since generateScrap reads scrapID[k][j] for scrapShape[k][j]. Example: shape 0's
    /// five x-axis cells get ID 3 and its three y-arm cells ID 4.
    /// </summary>
    static List<List<cord>> scrapShape = new List<List<cord>>()
    {
        new List<cord>{ new cord(-1,0,0), new cord(0,0,0), new cord(1, 0, 0), new cord(2, 0, 0), new cord(-2, 0, 0),
        new cord(0,1,0), new cord(0,-1,0), new cord(0,2,0)
        }
        ,
         new List<cord>{ new cord(0,-1,0), new cord(0,0,0), new cord(0, 1, 0), new cord(0, 2, 0), new cord(0, -2, 0),
        new cord(1,0,0), new cord(-1,0,0), new cord(2, 0, 0), new cord(-2, 0, 0)
        }
        ,
        new List<cord>{ new cord(0,0,0), new cord(-1,0,0), new cord(1, 0, 0), new cord(2, 0, 0), new cord(0,1,0),
        new cord(0,-1,0), new cord(0,-2,0), new cord(0,0,1), new cord(0,0,2), new cord(0,0,-1)
        }
        ,
        new List<cord>{ new cord(0,0,0), new cord(0,1,0), new cord(0, -1, 0), new cord(0, -2, 0), new cord(0, -3, 0),
        new cord(0,2,0), new cord(0,0,1), new cord(0, 0, 2), new cord(0, 0, -1), new cord(1,0,0), new cord(-1,0,0), new cord(2, 0, 0)
        }
        ,
        new List<cord>{ new cord(0,0,0), new cord(1,0,0), new cord(2, 0, 0), new cord(3, 0, 0), new cord(-1,0,0), new cord(-2,0,0),
        new cord(0,0,1), new cord(0, 0, 2), new cord(0, 0, -1), new cord(0, 0, -2), new cord(0, 1, -1), new cord(0,-1,-1)
        }
        ,
        new List<cord>{ new cord(0,1,0), new cord(1, 1, 0), new cord(1, 0, 0), new cord(-1, 0, 0), new cord(0,-1,0),
        new cord(-1,-1,0), new cord(1, -1, 0), new cord(-1,1,0), new cord(0, 2, 0), new cord(0, 3, 0), new cord(0, -2, 0), new cord(0, -3, 0)
        }
        ,
        new List<cord>{ new cord(0,1,0), new cord(1, 1, 0), new cord(1, 0, 0), new cord(-1, 0, 0), new cord(0,-1,0),
        new cord(-1,-1,0), new cord(1, -1, 0), new cord(-1,1,0), new cord(2, 0, 0), new cord(3, 0, 0), new cord(-2, 0, 0), new cord(-3, 0, 0)
        }
        ,
        new List<cord>{ new cord(1,1,0), new cord(1, 0, 0), new cord(0, 1, 0), new cord(1, -1, 0), new cord(-1,1,0),
        new cord(-2,1,0), new cord(1,-2,0), new cord(0,-2,0), 
        new cord(1,1,-3), new cord(1, 0, -3), new cord(0, 1, -3), new cord(1, -1, -3), new cord(-1,1,-3),
        new cord(-2,1,-3), new cord(1,1,-1), new cord(1, 1, -2)
        }
        ,
        new List<cord>{ new cord(0,0,0), new cord(0,0,1), new cord(0, 0, 2), new cord(0, 0, 3), new cord(0, 0, -1),
        new cord(0,0,-2), new cord(0, 0, -3),
        new cord(1,0,0), new cord(-1,0,0), new cord(2, 0, 0),  new cord(-2, 0, 0),
        new cord(0, 1, 0), new cord(0, 2, 0), new cord(0,-1,0), new cord(0,-2,0),
        new cord(3, 0, 0), new cord(-3, 0, 0), new cord(3, 1, 0), new cord(3,2,0), new cord(3,-1,0),
        new cord(-3, 1, 0), new cord(-3, -1, 0), new cord(-3, -2, 0)
        }
        
    };


    /// <summary>
    /// All IDs here are 1 to 4, never 0, so checkCellAvailable treats scrap cells as occupied.
    /// </summary>
    static List<List<int>> scrapID = new List<List<int>>
    {
        new List<int>{ 3, 3, 3, 3, 3, 4, 4, 4
        },
         new List<int>{ 3, 3, 3, 3, 3, 4, 4, 4, 4
        },
        new List<int>{ 3, 3, 3, 3, 3, 3, 3, 3, 3, 3
        },
        new List<int>{2, 1, 1, 1, 1, 1, 2, 2, 2, 3, 3, 3
        },
        new List<int>{ 1, 1, 1, 1, 1, 2, 3, 3, 3, 3, 3, 3
        },
        new List<int>{ 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4
        },
        new List<int>{ 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4
        },
        new List<int>{2, 1, 1, 1, 1, 1, 1, 1, 2, 1, 1, 1, 1, 1, 2, 2},
        new List<int>{ 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4, 4, 4}
    };


    public static void generateAsteroidTerrain()
    {
        // The loop bound is a fresh Random.Range on every test, not one draw: with Range(0,4) a
        // first asteroid needs 1..3 (3 in 4), a second 2..3 (1 in 2), a third exactly 3 (1 in 4),
        // and a fourth is impossible. Range(1,5) gives one to four; Range(1,3) always one, a
        // second half the time.
        for (int k = 0; k < Random.Range(0,4); k++)
            generateAsteroid(5, 5, 5);
        for (int k = 0; k < Random.Range(1, 5); k++)
            generateAsteroid(53, 53, 5);
        for (int k = 0; k < Random.Range(1, 5); k++)
            generateAsteroid(5, 53, 5);
        for (int k = 0; k < Random.Range(1, 5); k++)
            generateAsteroid(53, 5, 5);

        for (int k = 0; k < Random.Range(1, 3); k++)
            generateAsteroid(21, 5, 5);
        for (int k = 0; k < Random.Range(0, 4); k++)
            generateAsteroid(37, 5, 5);
        for (int k = 0; k < Random.Range(1, 3); k++)
            generateAsteroid(21, 53, 5);
        for (int k = 0; k < Random.Range(0, 4); k++)
            generateAsteroid(37, 53, 5);
        for (int k = 0; k < Random.Range(0, 4); k++)
            generateAsteroid(5, 21, 5);
        for (int k = 0; k < Random.Range(1, 3); k++)
            generateAsteroid(5, 37, 5);
        for (int k = 0; k < Random.Range(0, 4); k++)
            generateAsteroid(53, 21, 5);
        for (int k = 0; k < Random.Range(1, 3); k++)
            generateAsteroid(53, 37, 5);
       
    }

    /// <summary>
    /// A float literal cannot convert to int, so these four-argument calls bind to the untyped
    /// overload, which rolls the vein type itself.
    /// </summary>
    public static void generateMatrixTerrain()
    {
        generateMatrix(5, 5, 5, 1.45f);
        generateMatrix(53, 53, 5, 1.45f);
        generateMatrix(5, 53, 5, 1.45f);
        generateMatrix(53, 5, 5, 1.45f);

        generateMatrix(21, 5, 5, 1.45f);
        generateMatrix(37, 5, 5, 1.45f);
        generateMatrix(21, 53, 5, 1.45f);
        generateMatrix(37, 53, 5, 1.45f);

        generateMatrix(5, 21, 5, 1.45f);
        generateMatrix(5, 37, 5, 1.45f);
        generateMatrix(53, 21, 5, 1.45f);
        generateMatrix(53, 37, 5, 1.45f);
    }


    /// <summary>
    /// The leading argument is the vein type, so these five-argument calls bind to the typed
    /// overload.
    /// </summary>
    public static void generateAllResourceTerrain()
    {
        generateMatrix(5, 5,5,5, 1.45f);
        generateMatrix(5, 53,53,5, 1.45f);
        generateMatrix(5, 5, 53,5, 1.45f);
        generateMatrix(6, 53, 5,5, 1.45f);

        generateMatrix(7, 21, 5,5, 1.45f);
        generateMatrix(6, 37, 5,5, 1.45f);
        generateMatrix(7, 21, 53,5, 1.45f);
        generateMatrix(7, 37, 53,5, 1.45f);

        generateMatrix(8, 5, 21,5, 1.45f);
        generateMatrix(7, 5, 37,5, 1.45f);
        generateMatrix(5, 53, 21,5, 1.45f);
        generateMatrix(6, 53, 37,5, 1.45f);
    }

    /// <summary>
    /// Each site gets scrap independently with a 50% chance. Range(0, 100) &lt; 50 covers 0 to 49.
    /// Sites are the corners of generateAllResourceTerrain's windows, on the veins' layers 14..21.
    /// </summary>
    public static void generateScrap()
    {
        if (Random.Range(0,100) < 50)
            generateScrap(5, 5, Random.Range(14, 22));
        if (Random.Range(0, 100) < 50)
            generateScrap(53, 53, Random.Range(14, 22));
        if (Random.Range(0, 100) < 50)
            generateScrap(5, 53, Random.Range(14, 22));
        if (Random.Range(0, 100) < 50)
            generateScrap(53, 5, Random.Range(14, 22));

        if (Random.Range(0, 100) < 50)
            generateScrap(21, 5, Random.Range(14, 22));
        if (Random.Range(0, 100) < 50)
            generateScrap(37, 5, Random.Range(14, 22));
        if (Random.Range(0, 100) < 50)
            generateScrap(21, 53, Random.Range(14, 22));
        if (Random.Range(0, 100) < 50)
            generateScrap(37, 53, Random.Range(14, 22));

        if (Random.Range(0, 100) < 50)
            generateScrap(5, 21, Random.Range(14, 22));
        if (Random.Range(0, 100) < 50)
            generateScrap(5, 37, Random.Range(14, 22));
        if (Random.Range(0, 100) < 50)
            generateScrap(53, 21, Random.Range(14, 22));
        if (Random.Range(0, 100) < 50)
            generateScrap(53, 37, Random.Range(14, 22));
    }


    static void generateScrap(int x, int y, int z)
    {
        cord c1 = new cord(x, y, z);
        // Integer Random.Range excludes its upper bound, so the jitter is -2..2 in x and y and
        // -1..1 in z.
        cord c2 = new cord(Random.Range(-2, 3), Random.Range(-2, 3), Random.Range(-1, 2));
        int k = Random.Range(0, scrapShape.Count);
        for (int j = 0; j < scrapShape[k].Count; j++)
        {
            // Offsets outside the grid are dropped one by one, clipping a shape near the border
            // rather than moving it; no occupancy check is made, so scrap can repeat listed
            // coordinates.
            if (checkInRange(c1.x + c2.x + scrapShape[k][j].x, c1.y + c2.y + scrapShape[k][j].y, c1.z + c2.z + scrapShape[k][j].z))
            {
                dataController.data.cellxcord.Add(c1.x + c2.x + scrapShape[k][j].x);
                dataController.data.cellycord.Add(c1.y + c2.y + scrapShape[k][j].y);
                dataController.data.cellzcord.Add(c1.z + c2.z + scrapShape[k][j].z);
                dataController.data.cellID.Add(scrapID[k][j]);
            }
        }
    }
    /// <summary>
    /// max is the window width: the centre falls in [minx, minx+max) and [miny, miny+max), at
    /// height 6..25 regardless of window.
    /// </summary>
    static void generateAsteroid(int minx, int miny, int max)
    {
        int n = Random.Range(9, 15);
        cord centre = new cord(Random.Range(minx,minx+max), Random.Range(miny, miny + max), Random.Range(6, 26));
        for (int i = 0; i < n; i++)
        {
            // z jitter is -2..1, since Range(-2, 2) excludes 2.
            cord jitter = new cord(Random.Range(-2, 3), Random.Range(-2, 3), Random.Range(-2, 2));
            int k = Random.Range(0,blocks.Count);
            for (int j = 0; j < blocks[k].Count; j++)
            {
                if (checkInRange(centre.x + jitter.x + blocks[k][j].x, centre.y + jitter.y + blocks[k][j].y, centre.z + jitter.z + blocks[k][j].z))
                {
                    dataController.data.cellxcord.Add(centre.x + jitter.x + blocks[k][j].x);
                    dataController.data.cellycord.Add(centre.y + jitter.y + blocks[k][j].y);
                    dataController.data.cellzcord.Add(centre.z + jitter.z + blocks[k][j].z);
                    dataController.data.cellID.Add(5);
                }
            }

        }
    }



    static void generateMatrix(int type, int minx, int miny, int max, float spread = 1.45f)
    {
        // The vein seed sits at height 14..21, the same band generateScrap uses.
        cord c1 = new cord(Random.Range(minx, minx+max), Random.Range(miny, miny + max), Random.Range(14,22));
        // 35% of veins get scrap at the seed, and 25% of those a second piece (8.75% overall).
        // Both are placed before matrixBranch, so the vein skips those cells.
        if(Random.Range(0,100) < 35)
        {
            generateScrap(c1.x, c1.y, c1.z);
            if(Random.Range(0, 100) < 25)
            {
                generateScrap(c1.x, c1.y, c1.z);
            }
        }

        // A starting chance of 100 always passes, since Range(0,100) tops out at 99.
        matrixBranch(type, c1.x, c1.y, c1.z, 100, spread);
    }

    static void generateMatrix( int minx, int miny, int max, float spread = 1.45f)
    {
        cord c1 = new cord(Random.Range(minx, minx+max), Random.Range(miny, miny + max), Random.Range(14,22));

        // Roll 0..99: below 10 gives type 8 (10%), 10..34 type 6 (25%), 35..59 type 7 (25%),
        // 60..99 type 5 (40%).
        int type = Random.Range(0, 100);
        if (type < 10)
            type = 8;
        else if (type < 35)
            type = 6;
        else if (type < 60)
            type = 7;
        else
            type = 5;
        if (Random.Range(0, 100) < 35)
        {
            generateScrap(c1.x, c1.y, c1.z);
            if (Random.Range(0, 100) < 25)
            {
                generateScrap(c1.x, c1.y, c1.z);
            }

        }

        matrixBranch(type, c1.x, c1.y, c1.z, 100, spread);
    }

    

    /// <summary>
    /// Each call that passes its roll places a cell if free, then recurses into all six face
    /// neighbours with chance divided by spread and truncated. With 1.45 the chance runs 100, 68,
    /// 46, 31, 21, 14, 9, 6, 4, 2, 1, 0, and chance 0 never passes, so depth stays within eleven
    /// steps. spread must exceed 1, or chance never falls and recursion never ends.
    /// </summary>
    static void matrixBranch(int type,int x, int y, int z, int chance, float spread)
    {
        int n = Random.Range(0, 100);
        if(n < chance)
        {

            // Neighbour calls revisit placed cells (x+1, then back to x); the vein's own non-zero
            // ID rejects them here.
            if (checkCellAvailable(x, y, z))
            {
                dataController.data.cellxcord.Add(x);
                dataController.data.cellycord.Add(y);
                dataController.data.cellzcord.Add(z);
                dataController.data.cellID.Add(type);
            }

            // Recursion continues even when this cell was skipped, so a vein can pass through
            // scrap or step outside the grid and back.
            matrixBranch(type, x + 1, y, z, (int)(chance / spread), spread);
            matrixBranch(type, x - 1, y, z, (int)(chance / spread), spread);
            matrixBranch(type, x, y + 1, z, (int)(chance / spread), spread);
            matrixBranch(type, x, y - 1, z, (int)(chance / spread), spread);


            matrixBranch(type, x, y, z+1, (int)(chance / spread), spread);
            matrixBranch(type, x, y, z-1, (int)(chance / spread), spread);

        }
    }

    /// <summary>
    /// Bounds: x and y in 0..63, z in 0..31.
    /// </summary>
    static bool checkInRange(int x, int y, int z)
    {
        bool isInRange = false;
        if (x >= 0 && x < 64 && y >= 0 && y < 64 && z >= 0 && z < 32)
            isInRange = true;
        return isInRange;
    }




    /// <summary>
    /// Entries with ID 0 at the same coordinates do not make a cell taken; only non-zero IDs do.
    /// </summary>
    static bool checkCellAvailable(int x, int y, int z)
    {
        bool cellAvailable = checkInRange(x,y,z);
        if (cellAvailable)
        {
            // Scans every listed cell, so each check grows with the cells added so far;
            // cellID.Count bounds the reads of all four lists.
            for (int i = 0; i < dataController.data.cellID.Count; i++)

            {
                if (dataController.data.cellxcord[i] == x && dataController.data.cellycord[i] == y
               && dataController.data.cellzcord[i] == z && dataController.data.cellID[i] != 0)
                    cellAvailable = false;
            }
        }
                return cellAvailable;
    }
}
