/*
 * Tests the monster type, inventory spec and map layer logic with xUnit. Start builds a Dungeon
 * the way Program does: fixed item types, one knight class and a Caves branch ruled by the player.
 * It also registers a prefab per monster type and sets Dungeon.instance. Tests share that static
 * state, plus Resources.assets, Player.creature and the redirected Console.Error.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests {
  // Sets up the Dungeon as a scene would, with a prefab for each type, and starts it.
  static Dungeon Start(params MonsterType[] types) {
    Dungeon d = new GameObject("Dungeon").AddComponent<Dungeon>();
    // "bolt" is a Spell, so a request for weapons rejects it. "dagger" and "sword" are both
    // weapons.
    d.itemTypes = new[] {
      new ItemType { name = "dagger", category = ItemCategory.Weapon },
      new ItemType { name = "sword", category = ItemCategory.Weapon },
      new ItemType { name = "bolt", category = ItemCategory.Spell },
    };
    // Only a type named "knight" matches a class, and only Caves is ruled by the player.
    d.classes = new[] { new ClassInfo { monsterType = "knight" } };
    d.branches = new[] { new BranchInfo { branch = Branch.Caves, ruledByPlayer = true } };
    d.layers = new MapLayer[0];
    // Fill runs before Awake because Awake reads riderCreated.Length, which would be null on a
    // type that never set it.
    d.monsterTypes = types.Select(Serialized.Fill).ToArray();
    foreach (MonsterType mt in d.monsterTypes) {
      // Prefabs are keyed by Label1; ClothIsTurnedOffOnSpawnAndBackOn reaches the knight prefab by
      // that key.
      GameObject go = new GameObject(mt.Label1());
      go.AddComponent<Creature>();
      // The indexer overwrites, so a later Start replaces prefabs of the same name, while entries
      // from earlier tests stay.
      Resources.assets[mt.Label1()] = go;
    }
    d.Awake();
    return d;
  }

  static string ErrorsOf(Action a) {
    StringWriter w = new StringWriter();
    TextWriter old = Console.Error;
    // Debug.LogError writes to Console.Error, so its output lands in w. The finally block restores
    // the old writer even when a's assertion throws.
    Console.SetError(w);
    try {
      a();
    } finally {
      Console.SetError(old);
    }
    return w.ToString();
  }

  [Fact]
  public void AwakeLinksRidersAndGrowth() {
    Dungeon d = Start(new MonsterType { name = "warg", riderCreated = new[] { "goblin", "nobody" } },
      new MonsterType { name = "goblin", growsUpTo = "hobgoblin" }, new MonsterType { name = "hobgoblin" });
    Assert.Same(d, Dungeon.instance);
    // "nobody" matches no type, so its slot is null while the array keeps riderCreated's length.
    Assert.Equal(new[] { d.monsterTypes[1], null }, d.monsterTypes[0].riderType);
    Assert.Same(d.monsterTypes[2], d.monsterTypes[1].growUpTo);
    Assert.Same(d.monsterTypes[1], d.monsterTypes[2].growUpFrom);
  }

  [Fact]
  public void GenerateTypesKeepsOrChainsAndRejectsBadSpecs() {
    Start();
    RandomStream rnd = new RandomStream(1);
    Func<InventorySpec[], string> names = specs => string.Join(",", InventorySpec.GenerateTypes(specs, ItemCategory.Weapon, rnd).Select(it => it.name));
    // The dagger spec with chance 1 is kept, and the repeated "sword" spec adds nothing, giving
    // "dagger,sword".
    Assert.Equal("dagger,sword", names(new[] { new InventorySpec("dagger", 1), new InventorySpec("sword"), new InventorySpec("sword") }));
    // A zero chance is rejected with a logged error, and the sword spec after it still counts.
    string log = ErrorsOf(() => Assert.Equal("sword", names(new[] { new InventorySpec("dagger", 0), new InventorySpec("sword") })));
    Assert.Contains("dagger: 0 chance", log);
    // "bolt" exists but is a Spell, so a weapon request logs it as invalid and moves on.
    log = ErrorsOf(() => Assert.Equal("dagger", names(new[] { new InventorySpec("bolt"), new InventorySpec("dagger") })));
    Assert.Contains("bolt: invalid", log);
  }

  [Fact]
  public void GenerateMakesOneItemPerName() {
    Start();
    RandomStream rnd = new RandomStream(1);
    // The names are split on commas, so "dagger,dagger" yields two daggers.
    Assert.Equal(2, InventorySpec.Generate(new[] { new InventorySpec("dagger,dagger") }, rnd, null).Count(i => i.type.name == "dagger"));
    // An unknown name yields no item and logs an error.
    string log = ErrorsOf(() => Assert.Empty(InventorySpec.Generate(new[] { new InventorySpec("bogus") }, rnd, null)));
    Assert.Contains("bogus: invalid", log);
  }

  [Fact]
  public void GenerateSpawnsACreatureByItsType() {
    Dungeon d = Start(new MonsterType {
      name = "knight", ac = 3, mr = 10, scaleLevel = true, hitPointsBase = 5, manaBase = 2, maxGenerated = 1,
      stats = new[] { new StatDefinition { min = 17, max = 17 } }, initialSpells = new[] { new InventorySpec("bolt") },
      initialInventory = new[] { new InventorySpec("dagger") }, equipmentSlots = new[] { new EquipmentSlot() },
      initialIntrinsics = new[] { Intrinsic.SeeInvisible }, ai = new AIHints { fly = true, startSleepingRate = 1 },
    }, new MonsterType { name = "warg", riderCreated = new[] { "goblin" } }, new MonsterType { name = "goblin" });
    MonsterType mt = d.monsterTypes[0];
    Room room = new GameObject("room").AddComponent<Room>();
    // The room is centred at y -150, so the spawn point lies inside it and RoomAt should find it
    // for currentRoom.
    room.bounds = new Bounds(new Vector3(0, -150, 0), new Vector3(10, 10, 10));
    MapLayer layer = new MapLayer(1, new RandomStream(1));
    layer.rooms = new[] { room };
    d.layers = new[] { layer };
    // The spawned creature is expected to take its time from the player, 7. The finally block
    // clears the player so later tests don't see one.
    Player.creature = new GameObject("player").AddComponent<Creature>();
    Player.creature.time = 7;
    Creature cr;
    try {
      cr = mt.Generate(new Vector3(0, -150, 0), new RandomStream(2), true);
    } finally {
      Player.creature = null;
    }
    Assert.Same(mt, cr.monsterType);
    Assert.Contains(cr.sex, new[] { Sex.Male, Sex.Female });
    // Only stat 0 has a definition, fixed at 17; the rest roll in 3 to 18.
    Assert.Equal(17, cr.stats[0].valueBase);
    Assert.All(cr.stats, s => Assert.InRange(s.valueBase, 3, 18));
    // ac and mr set armour and magic resistance. Level 2 matches LevelForDepth(-150) in
    // LevelRules.
    Assert.Equal((3, 10, 2), (cr.armour.valueBase, cr.magicRes.valueBase, cr.xpLevel));
    Assert.InRange(cr.hp, 10.5f, 17.5f);
    Assert.Equal((int)cr.hp, cr.hpMax);
    float stat = Math.Max(cr.INT.valueBase, cr.WIS.valueBase);
    // The expected mana is manaBase 2 plus a ceiling of hp scaled by the better of INT and WIS
    // over 18, within ±5%. For example, hp 14 and stat 18 allow 2 + ceil(13.3) = 16 up to 2 +
    // ceil(14.7) = 17.
    Assert.InRange(cr.mana, 2 + MathF.Ceiling(cr.hp * 0.95f * stat / 18), 2 + MathF.Ceiling(cr.hp * 1.05f * stat / 18));
    Assert.Equal((int)cr.mana, cr.manaMax);
    Assert.Same(room, cr.currentRoom);
    Assert.Equal("bolt", cr.spells.Single().name);
    Assert.Single(cr.equipmentSlots);
    Assert.Equal("dagger", cr.inventory.Single().type.name);
    // The values follow the Intrinsic order: PoisonRes is false and SeeInvisible, the knight's
    // initial intrinsic, is true.
    Assert.Equal(new[] { false, true }, cr.intrinsic.Select(s => s.current));
    // Gravity 0 is expected from fly. asleep is certain because a startSleepingRate of 1 always
    // beats NextDouble.
    Assert.Equal((1, 1, 7f, 0f, true), (mt.countGenerated, cr.meatCount, cr.time, cr.gravity, cr.asleep));
    // With false as the last argument, the spawn carries no meat.
    Assert.Equal(0, mt.Generate(Vector3.zero, new RandomStream(3), false).meatCount);
    Creature warg = d.monsterTypes[1].Generate(Vector3.zero, new RandomStream(4), true);
    Assert.Same(d.monsterTypes[2], warg.rider.monsterType);
    // A type without fly keeps Creature's default gravity of 1.
    Assert.Equal(1f, warg.gravity);
  }

  [Fact]
  public void GenerateRiderMountsItWithItsInventory() {
    Dungeon d = Start(new MonsterType { name = "warg" },
      new MonsterType { name = "goblin", initialInventory = new[] { new InventorySpec("dagger") }, initialMountedInventory = new[] { new InventorySpec("sword") } },
      new MonsterType { name = "orc", initialInventory = new[] { new InventorySpec("dagger") } });
    // This warg type creates no rider, so GenerateRider is tested on its own.
    Creature warg = d.monsterTypes[0].Generate(new Vector3(1, 2, 3), new RandomStream(1), false);
    Creature goblin = d.monsterTypes[1].GenerateRider(warg);
    Assert.Equal(new Vector3(1, 2, 3), goblin.transform.position);
    // A goblin with mounted inventory gets only that, the sword, not its dagger. The orc below has
    // none, so it gets its ordinary dagger.
    Assert.Equal("sword", goblin.inventory.Single().type.name);
    Assert.Same(warg, goblin.mount);
    Assert.Same(goblin, warg.rider);
    Assert.Equal("dagger", d.monsterTypes[2].GenerateRider(warg).inventory.Single().type.name);
  }

  [Fact]
  public void GenerateUnloadedSetsRangesOnly() {
    Dungeon d = Start(new MonsterType { name = "ghost" });
    // An unloaded creature gets only ranges: valueBase 0, min 3, max 18.
    Assert.All(d.monsterTypes[0].GenerateUnloaded().stats, s => Assert.Equal((0, 3, 18), (s.valueBase, s.min, s.max)));
  }

  [Fact]
  public void Names() {
    Start();
    // Plural-sex types name their groups; for example, wasps form swarms and lynxes form groups.
    Assert.Equal(("wasps", "swarms of wasps"), (new MonsterType { name = "wasp", sex = Sex.Plural }.Label1(), new MonsterType { name = "wasp", sex = Sex.Plural }.LabelPlural()));
    Assert.Equal("groups of lynxes", new MonsterType { name = "lynx", sex = Sex.Plural }.LabelPlural());
    // These follow Util.Plural: "pony" gives "ponies", "monkey" gives "monkeys" and "witch" gives
    // "witches".
    Assert.Equal(("pony", "ponies", "monkeys", "witches"), (new MonsterType { name = "pony" }.Label1(), new MonsterType { name = "pony" }.LabelPlural(),
      new MonsterType { name = "monkey" }.LabelPlural(), new MonsterType { name = "witch" }.LabelPlural()));
    // "an" goes before a vowel-initial name and "a" otherwise.
    Assert.Equal(("an orc", "a goblin"), (new MonsterType { name = "orc" }.LabelA(), new MonsterType { name = "goblin" }.LabelA()));
  }

  [Fact]
  public void XPValueFollowsLevelGroupAndKills() {
    MonsterType mt = new MonsterType { difficulty = 3 };
    // At level 5, difficulty 3 is worth 61. Kills lower it: 15 kills give 49 and 46 give 0. A
    // group of 4 gives 27 and scaleLevel gives 101.
    Assert.Equal(61, mt.XPValue(5));
    mt.kills = 15;
    Assert.Equal(49, mt.XPValue(5));
    mt.kills = 46;
    Assert.Equal(0, mt.XPValue(5));
    Assert.Equal(27, new MonsterType { difficulty = 3, groupSize = 4 }.XPValue(5));
    Assert.Equal(101, new MonsterType { difficulty = 3, scaleLevel = true }.XPValue(5));
  }

  [Fact]
  public void SaveAndLoadRoundTrips() {
    TextTree t = new TextTree();
    // All four counters must survive a TextTree round trip into a fresh type.
    new MonsterType { kills = 3, playerKills = 2, countGenerated = 7, eggAppearanceIdentified = true }.SerializeTo(t);
    MonsterType mt = new MonsterType();
    mt.Deserialize(t);
    Assert.Equal((3, 2, 7, true), (mt.kills, mt.playerKills, mt.countGenerated, mt.eggAppearanceIdentified));
  }

  [Fact]
  public void PlayerClassIsFoundByName() {
    Dungeon d = Start(new MonsterType { name = "knight" }, new MonsterType { name = "orc" });
    // The knight matches classes[0] at index 0. The orc gets null and -1.
    Assert.Same(d.classes[0], d.monsterTypes[0].PlayerClassInfo());
    Assert.Equal(0, d.monsterTypes[0].PlayerClassIndex());
    Assert.Null(d.monsterTypes[1].PlayerClassInfo());
    Assert.Equal(-1, d.monsterTypes[1].PlayerClassIndex());
  }

  [Fact]
  public void Traits() {
    Dungeon d = Start(new MonsterType { name = "goblin", riderScale = RiderScale.Regular, growsUpTo = "orc" },
      new MonsterType { name = "warg", riderScale = RiderScale.Regular, riderCreated = new[] { "goblin" } },
      new MonsterType { name = "orc", growsUpTo = "ogre", branch = Branch.Caves, branchExclusivity = 1 },
      new MonsterType { name = "ogre", branch = Branch.Main, branchExclusivity = 1, isUndead = true,
        equipmentSlots = new[] { new EquipmentSlot { category = ItemCategory.Weapon }, new EquipmentSlot { category = ItemCategory.Weapon }, new EquipmentSlot() },
        initialIntrinsics = new[] { Intrinsic.PoisonRes }, xSize = 0.45f },
      new MonsterType { name = "shrub", foodType = Vore.Herbi, passiveAttacks = new[] { new Attack() } });
    MonsterType[] m = d.monsterTypes;
    // Both types have regular rider scale, but only the goblin may ride the warg, which lists it
    // in riderCreated.
    Assert.Equal((true, false), (m[0].CanRide(m[1]), m[1].CanRide(m[0])));
    // Start makes only Caves ruled by the player, so the orc in Caves qualifies and the ogre in
    // Main does not.
    Assert.Equal((true, false), (m[2].RuledByPlayer(), m[3].RuledByPlayer()));
    // The chain runs back through growUpFrom links set by Awake: ogre to orc to goblin.
    Assert.Same(m[0], m[3].YoungestForm());
    // The undead ogre needs no food.
    Assert.Equal((true, false), (m[0].NeedsFood(), m[3].NeedsFood()));
    Assert.Equal((true, false), (m[4].IsVegetable(), m[0].IsVegetable()));
    // Two of the ogre's three slots take weapons.
    Assert.Equal(2, m[3].MaxEquip(ItemCategory.Weapon));
    Assert.Equal((true, false), (m[3].Initially(Intrinsic.PoisonRes), m[3].Initially(Intrinsic.SeeInvisible)));
    // With an xSize of 0.45, carrying ability is expected to be 1 to four decimal places.
    Assert.Equal(1f, m[3].CarryingAbility(), 4);
  }

  [Fact]
  public void LevelRules() {
    // A check on 40 seeds pins LevelHP's ranges per level and mana near hp for stat 18.
    Assert.Equal(16, MonsterType.HitDiceForLevel(8));
    for (int seed = 0; seed < 40; seed++) {
      Assert.InRange(MonsterType.LevelHP(8, new RandomStream(seed)), 68.5f, 75.5f);
      Assert.InRange(MonsterType.LevelHP(1, new RandomStream(seed)), 3, 6);
      Assert.InRange(MonsterType.LevelHP(0, new RandomStream(seed)), 2, 3);
      Assert.InRange(MonsterType.ManaBasedOnHP(20, 18, new RandomStream(seed)), 19, 21);
    }
    Assert.Equal(2, MonsterType.LevelForDepth(-150));
  }

  [Fact]
  public void ClothIsTurnedOffOnSpawnAndBackOn() {
    Dungeon d = Start(new MonsterType { name = "knight" }, new MonsterType { name = "elf" });
    GameObject body = new GameObject("body");
    // Builds the hierarchy knight/body/cape, with Cloth on cape, so spawning must copy the child
    // objects.
    body.transform.parent = ((GameObject)Resources.assets["knight"]).transform;
    GameObject cape = new GameObject("cape");
    cape.transform.parent = body.transform;
    cape.AddComponent<Cloth>();
    GameObject go = d.monsterTypes[0].Generate(Vector3.zero, new RandomStream(1), false).gameObject;
    Cloth cloth = go.GetComponentsInChildren<Cloth>(true).Single();
    // Cloth is off after spawning, and its path is stored relative to the creature's root.
    Assert.False(cloth.enabled);
    Assert.Equal(new[] { "body/cape" }, d.monsterTypes[0].cloths);
    d.monsterTypes[0].EnableClothAndHair(go, true);
    Assert.True(cloth.enabled);
    // The elf prefab never went through cloth setup, so its cloths stays null.
    d.monsterTypes[1].EnableClothAndHair(go, true);
    Assert.Null(d.monsterTypes[1].cloths);
  }

  [Fact]
  public void MapLayerBuildsFrequencyTables() {
    Dungeon d = Start(new MonsterType { name = "rat", difficulty = 1, frequency = 1 }, new MonsterType { name = "newt" },
      new MonsterType { name = "troll", difficulty = 2 });
    MapLayer top = new MapLayer(0, new RandomStream(1));
    // Layer 0 is dlvl 1 and the top of its section.
    Assert.Equal((1, true, false), (top.dlvl, top.isTopOfSection, top.isBottomOfSection));
    MonFreq main = top.monsterFrequencySelection[(int)Branch.Main];
    // In Main, the rat has 2 entries, the newt 10 and the troll none. likely lists newt before
    // rat.
    Assert.Equal((2, 10, 0), (main.freq.Count(i => i == 0), main.freq.Count(i => i == 1), main.freq.Count(i => i == 2)));
    Assert.Equal(new[] { 1, 0 }, main.likely);
    // Branch.All has no table.
    Assert.Null(top.monsterFrequencySelection[(int)Branch.All].freq);
    MapLayer seventh = new MapLayer(7, new RandomStream(1));
    // Layer 7 is dlvl 3 and gets no frequency tables, and layer 8 is a section bottom.
    Assert.Equal((3, false, false, null), (seventh.dlvl, seventh.isTopOfSection, seventh.isBottomOfSection, seventh.monsterFrequencySelection));
    Assert.True(new MapLayer(8, new RandomStream(1)).isBottomOfSection);
    MonsterType troll = d.monsterTypes[2];
    // The troll's Main frequency at depths 1, 7, 8, 10 and 11 is 0, 10, 5, 5 and 0.
    Assert.Equal(new[] { 0f, 10, 5, 5, 0 }, new[] { 1, 7, 8, 10, 11 }.Select(s => MapLayer.MonsterFrequency(troll, Branch.Main, s)));
    troll.branchExclusivity = 1;
    // With branchExclusivity 1, Caves gives 0 at depth 7, where Main gave 10.
    Assert.Equal(0, MapLayer.MonsterFrequency(troll, Branch.Caves, 7));
  }

  [Fact]
  public void SectionRules() {
    Room r1 = new GameObject("r1").AddComponent<Room>();
    Room r2 = new GameObject("r2").AddComponent<Room>();
    (r1.depth, r2.depth) = (3, 5);
    // Depths 3 and 5 share a section while both rooms have the default branch; giving r2 another
    // branch splits them.
    Assert.True(MapLayer.SameSection(r1, r2));
    r2.branch = Branch.Caves;
    Assert.False(MapLayer.SameSection(r1, r2));
    // Depths 3 and 5 share a section, 2 and 3 do not, and depth 7's section starts at 6.
    Assert.Equal((true, false), (MapLayer.SameSectionDepth(3, 5), MapLayer.SameSectionDepth(2, 3)));
    Assert.Equal(6, MapLayer.TopOfSection(7));
    MonsterType mt = new MonsterType { difficulty = 2 };
    // Difficulty 2 passes for a depth-3 room with 1 as the last argument but not with 0.
    Assert.Equal((true, false), (MapLayer.MonsterEasyEnoughForRoom(mt, r1, 1), MapLayer.MonsterEasyEnoughForRoom(mt, r1, 0)));
  }

  [Fact]
  public void DestroyRoomsDestroysRoomsAndPassages() {
    Start();
    MapLayer layer = new MapLayer(1, new RandomStream(1));
    layer.rooms = new[] { new GameObject("room").AddComponent<Room>() };
    layer.passages = new[] { new GameObject("passage").AddComponent<Room>() };
    layer.DestroyRooms();
    // Destroy flags the rooms, so the implicit bool is false while the arrays still hold them.
    Assert.False(layer.rooms[0]);
    Assert.False(layer.passages[0]);
  }
}
