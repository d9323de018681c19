// Does Unity's part for the game's scripts: sets up the Dungeon with its inspector data as the
// scene would, puts the monster prefabs in Resources and calls Awake. Then runs the game's flow
// once: a map layer with one room, and a monster of each type that its Main table names.
using System;
using System.Linq;
using UnityEngine;

Dungeon dungeon = new GameObject("Dungeon").AddComponent<Dungeon>();
dungeon.itemTypes = new[] {
  new ItemType { name = "dagger", category = ItemCategory.Weapon },
  new ItemType { name = "shield", category = ItemCategory.Armour },
  new ItemType { name = "force bolt", category = ItemCategory.Spell },
};
dungeon.monsterTypes = new[] {
  new MonsterType { name = "goblin", level = 1, difficulty = 1, initialInventory = new[] { new InventorySpec("dagger,shield") } },
  new MonsterType { name = "elf mage", level = 3, difficulty = 1, initialSpells = new[] { new InventorySpec("force bolt") } },
  new MonsterType { name = "warg", level = 2, difficulty = 1, riderCreated = new[] { "goblin" } },
  new MonsterType { name = "wasp", difficulty = 1, ai = new AIHints { fly = true } },
}.Select(Serialized.Fill).ToArray();
dungeon.classes = new[] { new ClassInfo { monsterType = "elf mage" } };
dungeon.branches = new[] { new BranchInfo { branch = Branch.Main } };
dungeon.layers = new MapLayer[0];
foreach (MonsterType mt in dungeon.monsterTypes) {
  GameObject prefab = new GameObject(mt.Label1());
  prefab.AddComponent<Creature>();
  Resources.assets[mt.Label1()] = prefab;
}
dungeon.Awake();

RandomStream rnd = new RandomStream(1);
MapLayer layer = new MapLayer(0, rnd);
Room room = new GameObject("room").AddComponent<Room>();
room.branch = Branch.Main;
room.bounds = new Bounds(new Vector3(0, -5, 0), new Vector3(20, 10, 20));
layer.rooms = new[] { room };
dungeon.layers = new[] { layer };
foreach (int mi in layer.monsterFrequencySelection[(int)Branch.Main].likely) {
  MonsterType mt = dungeon.monsterTypes[mi];
  Creature cr = mt.Generate(new Vector3(mi * 2, -5, 0), rnd, true);
  Console.WriteLine(mt.LabelA() + ": level " + cr.xpLevel + ", hp " + cr.hp + "/" + cr.hpMax + ", mana " + cr.mana
    + ", INT " + cr.INT.valueBase + ", WIS " + cr.WIS.valueBase
    + ", items [" + string.Join(", ", cr.inventory.Select(i => i.type.name)) + "]"
    + ", spells [" + string.Join(", ", cr.spells.Select(s => s.name)) + "]"
    + (cr.rider ? ", ridden by " + cr.rider.monsterType.LabelA() : "")
    + ", XP for a kill at level 1: " + mt.XPValue(1));
}
