using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The worlds and their dungeons, read from the "Worlds" data file, and the dungeon chosen to play.
/// </summary>
public class DungeonManager : MonoBehaviour
{
	public static DungeonManager instance;

	public Texture2D[] lightMaps = new Texture2D[5];
	public List<World> worlds = new List<World>();
	public List<GameObject> enemiesPrefabs = new List<GameObject>();

	private int indexOfWorld;
	private int indexOfDungeon;

	public class World
	{
		public int index;
		public List<Dungeon> dungeons = new List<Dungeon>();

		public class Dungeon
		{
			// Gold and gems won for the dungeon in survival mode.
			public int[] survivalRewards = new int[2];
			// The enemy groups of the dungeon.
			public List<List<Enemy>> enemiesType = new List<List<Enemy>>();
			public string bossPrefabName = string.Empty;
			public int chests;

			public class Enemy
			{
				public string prefab;
				public int qt;
			}
		}
	}

	void Awake()
	{
		instance = this;
	}

	public void LoadWorldsXML()
	{
		worlds.Clear();
		XElement root = XElement.Parse(Resources.Load<TextAsset>("Worlds").text);
		foreach (XElement w in root.Elements("world")) {
			World world = new World();
			world.index = (int)w.Attribute("index");
			foreach (XElement d in w.Elements("dungeon")) {
				World.Dungeon dungeon = new World.Dungeon();
				dungeon.survivalRewards[0] = (int?)d.Attribute("gold") ?? 0;
				dungeon.survivalRewards[1] = (int?)d.Attribute("gems") ?? 0;
				dungeon.bossPrefabName = (string)d.Attribute("boss") ?? string.Empty;
				dungeon.chests = (int?)d.Attribute("chests") ?? 0;
				foreach (XElement g in d.Elements("enemies")) {
					List<World.Dungeon.Enemy> group = new List<World.Dungeon.Enemy>();
					foreach (XElement e in g.Elements("enemy")) {
						group.Add(new World.Dungeon.Enemy { prefab = (string)e.Attribute("prefab"), qt = (int)e.Attribute("qt") });
					}
					dungeon.enemiesType.Add(group);
				}
				world.dungeons.Add(dungeon);
			}
			worlds.Add(world);
		}
	}

	public World findWorld(int index)
	{
		return worlds.Find(w => w.index == index);
	}

	public void setIndexOfWorld(int index)
	{
		indexOfWorld = index;
	}

	public void setIndexOfDungeon(int index)
	{
		indexOfDungeon = index;
	}

	private World.Dungeon CurrentDungeon()
	{
		if (worlds.Count == 0) LoadWorldsXML();
		return findWorld(indexOfWorld).dungeons[indexOfDungeon];
	}

	/// <summary>
	/// Loads the prefabs of the chosen dungeon's first enemy group.
	/// </summary>
	public void SetEnemiesPrefabs()
	{
		enemiesPrefabs.Clear();
		foreach (World.Dungeon.Enemy enemy in CurrentDungeon().enemiesType[0]) {
			enemiesPrefabs.Add(Resources.Load("Prefabs/" + enemy.prefab, typeof(GameObject)) as GameObject);
		}
	}

	/// <summary>
	/// Leaves as many of the generated chests (objects tagged "Chest") active as the dungeon has.
	/// </summary>
	public void SetChests()
	{
		GameObject[] chests = GameObject.FindGameObjectsWithTag("Chest");
		for (int i = 0; i < chests.Length; i++) {
			chests[i].SetActive(i < CurrentDungeon().chests);
		}
	}
}
