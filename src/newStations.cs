using UnityEngine;

/// <summary>
/// The starting stations of a new game, in the layout playerBuilder.readGameSave reads. Every get
/// builds a new record, because the title screen writes into the one it takes.
/// Each deck is a floor (tile 1) ringed by solar hull (tile 4), whose ring powers the circuit; life
/// support and a power cell sit against the hull so that they join it.
/// </summary>
public static class newStations
{
	/// <summary>
	/// Small, medium and large, indexed by the station choice; the resource choice takes the
	/// inventory of the same index, which grows with it.
	/// </summary>
	public static gameData[] stations
	{
		get
		{
			return new gameData[] { station(7, 6, 3, 1), station(9, 8, 4, 2), station(11, 10, 5, 3) };
		}
	}

	/// <summary>
	/// The tutorial's own station. Its main deck on layer 15 leaves free the cells the tutorial asks
	/// for: the food unit at (34,33)-(35,33), the airlock and suits at (33,28)-(33,30) and the trade
	/// airlock at (33,36), with hull beyond it at (33,37). The airlocks' cells are chambers walled
	/// off by hull, each behind a bulkhead (33,31) and (33,35), so that using one vents only its
	/// chamber. A ladder at (31,34) leads down through layer 14 to a lower deck on layer 13, where
	/// the wire goes at (30,33) beside a power cell.
	/// </summary>
	public static gameData tutorialStation
	{
		get
		{
			gameData d = new gameData();
			d.doingTutorial = true;
			int size = deck(d, 29, 29, 37, 36, 15) + deck(d, 29, 31, 32, 35, 13);
			for (int z = 13; z <= 15; z++)
			{
				cell(d, 31, 34, z, 2);
			}
			size++;
			int[] walls = { 29, 30, 31, 35, 36 };
			foreach (int y in walls)
			{
				cell(d, 32, y, 15, 4);
				cell(d, 34, y, 15, 4);
			}
			item(d, 33, 31, 15, 1, 1);
			item(d, 33, 35, 15, 1, 1);
			// the chambers' three cells, their ten walls and the two bulkheads leave the main room
			size -= 15;
			// life support fills the main room before a chamber, so three units against the hull
			// refill a chamber while crew breathe in it
			item(d, 29, 31, 15, 13, 0);
			item(d, 29, 29, 15, 13, 0);
			item(d, 29, 30, 15, 13, 0);
			item(d, 29, 32, 15, 20, 0);
			item(d, 37, 35, 15, 8, 0);
			item(d, 29, 33, 13, 20, 0);

			int[] roles = { 2, 2, 1, 3 };
			string[] names = { "Ada Reyes", "Tomas Berg", "Lena Okafor", "Ivo Marsh" };
			for (int i = 0; i < roles.Length; i++)
			{
				meep(d, 32 + i, 34, 15, names[i], roles[i]);
			}
			d.roomOxygen.Add(0);
			d.roomOxygen.Add(size * 10);
			d.roomOxygen.Add(30);
			d.roomOxygen.Add(20);

			d.inventory[0] = 40;
			d.inventory[1] = 30;
			d.inventory[2] = 20;
			d.inventory[3] = 20;
			d.inventory[4] = 10;
			d.inventory[5] = 5;
			d.inventory[6] = 5;
			d.credits = 250;
			return d;
		}
	}

	static string[] crewNames = { "Mara Quinn", "Jon Vale", "Sita Kade", "Rhys Orin", "Noor Hale" };
	static int[] crewRoles = { 2, 1, 2, 3, 6 };

	/// <summary>
	/// A one-deck station on layer 15 around (33,33): a floor of w by h, an airlock chamber off the
	/// middle of the south wall with suits beside its bulkhead, life support, a power cell, a food
	/// unit, a container, a bed for each of the crew, and minerals by richness.
	/// </summary>
	static gameData station(int w, int h, int crew, int richness)
	{
		gameData d = new gameData();
		int x0 = 33 - w / 2;
		int y0 = 33 - h / 2;
		int x1 = x0 + w - 1;
		int y1 = y0 + h - 1;
		int size = deck(d, x0, y0, x1, y1, 15);

		// The airlock has its own chamber beyond the south wall, behind a bulkhead, so that using it
		// vents only the chamber, whose room also holds the bulkhead. The outer part faces out (-y)
		// once turned half round, as a placed one is.
		int chamber = deck(d, 33, y0 - 2, 33, y0 - 2, 15) + 1;
		cell(d, 33, y0 - 1, 15, 1);
		item(d, 33, y0 - 1, 15, 1, 1);
		item(d, 33, y0 - 2, 15, 2, 3);
		item(d, 33, y0 - 3, 15, 3, 1);
		item(d, 34, y0, 15, 7, 0);
		item(d, x0, y0 + 1, 15, 13, 0);
		item(d, x0, y0 + 2, 15, 20, 0);
		item(d, x1, y0 + 1, 15, 16, 0);
		item(d, x1, y1, 15, 8, 0);
		for (int i = 0; i < crew; i++)
		{
			item(d, x0 + i, y1, 15, 6, 0);
			meep(d, x0 + 2 + i, y0 + 3, 15, crewNames[i], crewRoles[i]);
		}
		d.roomOxygen.Add(0);
		d.roomOxygen.Add(size * 10);
		d.roomOxygen.Add(chamber * 10);

		d.inventory[0] = 20 * richness;
		d.inventory[1] = 15 * richness;
		d.inventory[2] = 10 * richness;
		d.inventory[3] = 5 * richness;
		d.credits = 200;
		return d;
	}

	/// <summary>
	/// Floor from (x0,y0) to (x1,y1) on layer z inside a ring of hull; returns the floor's cell
	/// count.
	/// </summary>
	static int deck(gameData d, int x0, int y0, int x1, int y1, int z)
	{
		for (int x = x0 - 1; x <= x1 + 1; x++)
		{
			for (int y = y0 - 1; y <= y1 + 1; y++)
			{
				if (x < x0 || x > x1 || y < y0 || y > y1)
				{
					cell(d, x, y, z, 4);
				}
				else
				{
					cell(d, x, y, z, 1);
				}
			}
		}
		return (x1 - x0 + 1) * (y1 - y0 + 1);
	}

	/// <summary>
	/// Sets the tile of a cell, replacing the one listed for it already.
	/// </summary>
	static void cell(gameData d, int x, int y, int z, int id)
	{
		for (int i = 0; i < d.cellID.Count; i++)
		{
			if (d.cellxcord[i] == x && d.cellycord[i] == y && d.cellzcord[i] == z)
			{
				d.cellID[i] = id;
				return;
			}
		}
		d.cellxcord.Add(x);
		d.cellycord.Add(y);
		d.cellzcord.Add(z);
		d.cellID.Add(id);
		d.cellbreached.Add(false);
	}

	/// <summary>
	/// Lists an item and the cells its footprint covers, since a loaded item does not place them.
	/// </summary>
	static void item(gameData d, int x, int y, int z, int id, int rot)
	{
		d.itemxcord.Add(x);
		d.itemycord.Add(y);
		d.itemzcord.Add(z);
		d.itemID.Add(id);
		d.itemRotation.Add(rot);
		int[] dx = { 1, 1, 1, 0, 0, -1, -1, -1 };
		int[] dy = { -1, 0, 1, -1, 1, -1, 0, 1 };
		int[] ids = furniture.getBlockedIDs(id, rot);
		for (int i = 0; i < ids.Length; i++)
		{
			if (ids[i] != -1)
			{
				item(d, x + dx[i], y + dy[i], z, ids[i], rot);
			}
		}
	}

	static void meep(gameData d, int x, int y, int z, string name, int role)
	{
		d.meepxcord.Add(x);
		d.meepycord.Add(y);
		d.meepzcord.Add(z);
		d.meepName.Add(name);
		d.meeprole.Add(role);
		d.meepjob.Add(-1);
		d.meepOxygen.Add(10);
		d.meepMood.Add(100);
		d.meepSuited.Add(false);
		d.meepRoom.Add(1);
		d.meepIndoors.Add(true);
	}
}
