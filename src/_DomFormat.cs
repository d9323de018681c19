/*
 * Defines serializable game data and the logic that turns it into content: inventory specs that
 * roll chance-gated item lists, monster types that spawn and stat creatures, and map layers that
 * build weighted monster tables. At the top layer of each section, MapLayer rates every
 * MonsterType per branch with MonsterFrequency and expands the ratings into pick tables.
 * MonsterType.Generate instantiates a prefab, then sets the creature's stats, level, HP, mana,
 * spells, inventory, intrinsics and rider in a fixed order. Per-type runtime counters such as
 * kills, countGenerated and tempFrequency live on the shared MonsterType objects. SerializeTo and
 * Deserialize save and restore kills, countGenerated, playerKills and eggAppearanceIdentified.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class InventorySpec {
  public string items;
  public float chance = 1.0f;
  public bool orNext;

  public InventorySpec(string s) {
    items = s;
    chance = 1.0f;
    orNext = false;
  }

  /// <summary>
  /// Giving an explicit chance also sets orNext, so this entry becomes an alternative to the one
  /// after it.
  /// </summary>
  public InventorySpec(string s, float ch) {
    items = s;
    chance = ch;
    orNext = true;
  }

  public InventorySpec() {
    items = string.Empty;
    chance = 1.0f;
    orNext = false;
  }

  /// <summary>
  /// An entry is kept when the roll is not above its chance, so a roll of 0.25 keeps an entry with
  /// chance 0.3 and a roll of 0.4 drops it. Chains work as first success wins: given A(0.3, or),
  /// B(or), C(no or), D, if A is kept then B and C are skipped and D is rolled; if A fails, B is
  /// rolled next. The entry whose orNext is false ends the chain.
  /// </summary>
  public static ItemType[] GenerateTypes(InventorySpec[] newItemSpecs, ItemCategory cat, RandomStream rnd) {
    ItemType[] its = new ItemType[0];
    bool prevOr = false;
    for (int ni = 0; ni < newItemSpecs.Length; ni++) {
      // Skipping continues through entries flagged orNext and also consumes the first unflagged
      // one, which closes the chain.
      if (prevOr) {
        if (!newItemSpecs[ni].orNext)
          prevOr = false;
        continue;
      }
      // A zero chance only logs; the roll below still rejects the entry unless NextDouble returns
      // exactly zero.
      if (newItemSpecs[ni].chance == 0)
        Debug.LogError(newItemSpecs[ni].items + ": 0 chance");
      if (rnd.NextDouble() > newItemSpecs[ni].chance) {
        prevOr = false;
        continue;
      }
      // An unknown name is logged and clears prevOr, so the next alternative in the chain still
      // gets its roll.
      ItemType it = Dungeon.ItemTypeNamed(newItemSpecs[ni].items, cat);
      if (it == null) {
        Debug.LogError(newItemSpecs[ni].items + ": invalid");
        prevOr = false;
        continue;
      }
      // Accepted types are appended in spec order, so the result follows the spec list.
      its = its.Concat(new ItemType[] { it }).ToArray();
      prevOr = newItemSpecs[ni].orNext;
    }
    return its;
  }

  /// <summary>
  /// Uses the same chance and or-chain walk as GenerateTypes, but each kept entry can expand into
  /// several Item objects built for the given room.
  /// </summary>
  public static Item[] Generate(InventorySpec[] newItemSpecs, RandomStream rnd, Room room) {
    Item[] its = new Item[0];
    bool prevOr = false;
    for (int ni = 0; ni < newItemSpecs.Length; ni++) {
      if (prevOr) {
        if (!newItemSpecs[ni].orNext)
          prevOr = false;
        continue;
      }
      if (newItemSpecs[ni].chance == 0)
        Debug.LogError(newItemSpecs[ni].items + ": 0 chance");
      if (rnd.NextDouble() > newItemSpecs[ni].chance) {
        prevOr = false;
        continue;
      }
      Item[] items = Item.GenerateNamedItems(newItemSpecs[ni].items, rnd, room);
      // An empty expansion counts as an invalid name, so the chain moves on to the next
      // alternative rather than ending.
      if (items.Length == 0) {
        Debug.LogError(newItemSpecs[ni].items + ": invalid");
        prevOr = false;
        continue;
      }
      its = its.Concat(items).ToArray();
      prevOr = newItemSpecs[ni].orNext;
    }
    return its;
  }
}

[System.Serializable]
public class AIHints {
  public bool fly;
  public float flyAttackPoint = 0.75f;
  public string idleSpecial;
  public string idleSpecialWeapon;
  public Vector3 idleSpecialPosition = Vector3.zero;
  public float startSleepingRate = 0.2f;
  public float startPeacefulRate;
  public Vector3 startFaceDirection = Vector3.zero;
  public string hideAs;
  public bool canSteal;
  public int likeItemCategories;
  public string peacefulPlayerFunction;
  public string playerInteractFunction;
  public bool stayInRoom;
  public bool unwieldWhenPeaceful = true;
}

[System.Serializable]
public class RatedEffect {
  public GameObject effect;
  public float rate = 1.0f;
}

[System.Serializable]
public class PregeneratedSweep {
  public string anim;
  public GameObject prefab;
}

[System.Serializable]
public class MonsterType {
  public string name;
  public string description;
  public Race race;
  public bool isUndead;
  public bool isWereableForm;
  public bool isManxome;
  public string sharedPrefab;
  [System.NonSerialized] public int index;
  public float xSize = 1.0f;
  public float ySize = 1.0f;
  public float zSize = 1.0f;
  public ArmourSize armourSize = ArmourSize.Regular;
  public ArmourSize helmetSize = ArmourSize.Same;
  public float zSpeed = 3.0f;
  public int difficulty;
  public int frequency = 5;
  public int frequencyRange = 4;
  /// <summary>
  /// Scratch value written by the MapLayer constructor for the branch it is processing. It is read
  /// by that constructor's second pass and its sort.
  /// </summary>
  [System.NonSerialized] public int tempFrequency;
  public Branch branch = Branch.Main;
  public float branchExclusivity = 0.25f;
  public int maxGenerated = 200;
  /// <summary>
  /// Counts spawns up to maxGenerated; creatures spawned after the cap still appear but leave no
  /// meat.
  /// </summary>
  [System.NonSerialized] public int countGenerated;
  [System.NonSerialized] public int kills;
  [System.NonSerialized] public int playerKills;
  public int groupSize = 1;
  public string[] groupWith;
  public int level;
  public bool scaleLevel;
  public Sprog reproduction = Sprog.None;
  public Material eggMaterial;
  [System.NonSerialized] public bool eggAppearanceIdentified;
  [System.NonSerialized] public MonsterType growUpTo;
  [System.NonSerialized] public MonsterType growUpFrom;
  public string growsUpTo;
  public string[] riderCreated;
  /// <summary>
  /// Generate indexes this with a roll over riderCreated.Length, so it must hold at least that many
  /// entries.
  /// </summary>
  [System.NonSerialized] public MonsterType[] riderType;
  public RiderScale riderScale = RiderScale.Never;
  public RiderRequirement riderRequirement = RiderRequirement.NotNeeded;
  public StatBasis statBasis = StatBasis.Base;
  public StatDefinition[] stats;
  public SkillDefinition[] skills;
  public int ac;
  public int mr;
  public Sex sex = Sex.Either;
  public Alignment[] alignments;
  public string[] alignmentNameSuffixes;
  public bool emitsInfrared = true;
  public int hitPointsBase;
  public int manaBase;
  public Attack[] attacks;
  public Attack[] passiveAttacks;
  public bool scaleAttacksByHPAndLevel;
  public string equipmentSlotsSameAsMonsterNamed;
  public EquipmentSlot[] equipmentSlots;
  [System.NonSerialized] public bool transformPathsCalculated;
  public InventorySpec[] initialSpells;
  public InventorySpec[] initialInventory;
  public InventorySpec[] initialMountedInventory;
  public InventorySpec[] deathDrops;
  [GUIContentString("MonsterNameList", "None")]
  public string deathSpawn;
  public ItemCategory[] deathSpawnTakeInventory;
  public string deathSpawnMessage;
  public RatedEffect[] eatEffects;
  public string meatItemType = "meat";
  public float meatSize;
  public int meatCount = 1;
  public Vore voreType = Vore.Omni;
  public Vore foodType = Vore.Carni;
  public DoorBypass doorBypassType = DoorBypass.None;
  public AttackForm[] weaknesses;
  public AttackWeakness[] weakTo;
  public Intrinsic[] initialIntrinsics;
  public AIHints ai;

  [System.NonSerialized] public Hashtable sweepPrefabs;

  /// <summary>
  /// Label caches filled on first use; an empty result is recomputed on every call.
  /// </summary>
  string pluralName;
  string singleName;
  /// <summary>
  /// Relative transform paths of Cloth components, recorded on the first disabling call and reused
  /// for every later instance of this type.
  /// </summary>
  [System.NonSerialized] public string[] cloths = null;


  #region Player

  /// <summary>
  /// Matches a class by comparing its monsterType string with this type's singular label; returns
  /// null when nothing matches.
  /// </summary>
  public virtual ClassInfo PlayerClassInfo() {
    string mysingle = Label1();
    foreach (ClassInfo ci in Dungeon.instance.classes)
      if (ci.monsterType == mysingle)
        return ci;
    return null;
  }

  public virtual int PlayerClassIndex() {
    string mysingle = Label1();
    for (int i = 0; i < Dungeon.instance.classes.Length; i++)
      if (Dungeon.instance.classes[i].monsterType == mysingle)
        return i;
    return -1;
  }
  #endregion

  /// <summary>
  /// Loads by sharedPrefab when set, else by the singular label, so several types can share one
  /// prefab. A missing prefab is logged and null is returned.
  /// </summary>
  public virtual GameObject GetPrefab() {
    GameObject go = Resources.Load(string.IsNullOrEmpty(sharedPrefab) ? Label1() : sharedPrefab, typeof(GameObject)) as GameObject;
    if (!go)
      Debug.LogError("Monster prefab not found: " + (string.IsNullOrEmpty(sharedPrefab) ? Label1() : sharedPrefab));
    return go;
  }

  public virtual float CarryingAbility() {
    // Grows with the square root of volume: a 1x1x1 monster gets sqrt(1/0.45), about 1.49.
    return Mathf.Sqrt(xSize * ySize * zSize / 0.45f);
  }

  public virtual bool RuledByPlayer() {
    // True only for a monster bound entirely to one specific non-Main branch (branchExclusivity
    // exactly 1) whose branch info is marked ruledByPlayer.
    return branch != Branch.None && branch != Branch.All && branchExclusivity == 1 && branch != Branch.Main && Dungeon.BranchInfoFor(branch).ruledByPlayer;
  }


  public virtual void SerializeTo(TextTree t) {
    t.Add("kills", kills);
    t.Add("playerKills", playerKills);
    t.Add("countGenerated", countGenerated);
    t.Add("eggAppearanceIdentified", eggAppearanceIdentified);
  }

  /// <summary>
  /// Key names must match those written by SerializeTo.
  /// </summary>
  public virtual void Deserialize(TextTree t) {
    kills = t.GetInt("kills");
    playerKills = t.GetInt("playerKills");
    countGenerated = t.GetInt("countGenerated");
    eggAppearanceIdentified = t.GetBoolean("eggAppearanceIdentified");
  }

  public virtual int LevelForPlayerAnimalForm() {
    return level;
  }

  /// <summary>
  /// Example with maxGenerated 200: max is capped to 80, XP stops once kills exceed 45, and past 12
  /// kills it is scaled by 12/kills. With difficulty 3, xpLevel 2 and groupSize 1 at 0 kills: 1 +
  /// floor(2*3*1*1*4) = 25. At 24 kills the factor 0.5 gives 13. Larger groups shrink the 0.25 +
  /// 0.75/groupSize term.
  /// </summary>
  public virtual int XPValue(int xpLevel) {
    int max = maxGenerated;
    if (max > 80)
      max = 80;
    if (kills > max / 2 + 5) // cannot get xp from the same monster too many times
      return 0;
    int l = scaleLevel ? xpLevel : difficulty;
    return 1 + Mathf.FloorToInt(xpLevel * l * (0.25f + 0.75f / groupSize) * ((kills > max / 8 + 2) ? ((float)(max / 8 + 2)) / kills : 1) * 4);
  }

  /// <summary>
  /// Follows growUpFrom links back to the first form; the links must not form a cycle or this never
  /// returns.
  /// </summary>
  public virtual MonsterType YoungestForm() {
    MonsterType t = this;
    while (t.growUpFrom != null)
      t = t.growUpFrom;
    return t;
  }

  public virtual bool CanRide(MonsterType other) {
    // This type must use riders at a scale other than Never and create no riders itself. The other
    // type must use the same scale and list at least one rider.
    return riderScale != RiderScale.Never && riderCreated.Length == 0 && other.riderScale == riderScale && other.riderCreated.Length > 0;
  }

  public virtual bool DoesEat() {
    return voreType != Vore.None;
  }

  public virtual bool NeedsFood() {
    return DoesEat() && !isUndead;
  }

  public virtual bool IsPlant() {
    return foodType == Vore.Herbi;
  }

  public virtual bool Initially(Intrinsic i) {
    return Array.IndexOf(initialIntrinsics, i) >= 0;
  }

  public virtual string Label1() {
    // For Plural-sexed types even the singular label is the plural form of name.
    return string.IsNullOrEmpty(singleName) ? (singleName = Util.Plural(name, sex == Sex.Plural)) : singleName;
  }

  public virtual string LabelPlural() {
    if (string.IsNullOrEmpty(pluralName)) {
      pluralName = Util.Plural(name, true);
      // Plural-sexed types get a collective prefix: "swarms of" for the wasp, "groups of" for
      // every other name.
      if (sex == Sex.Plural)
        if (name == "wasp")
          pluralName = "swarms of " + pluralName;
        else
          pluralName = "groups of " + pluralName;
    }
    return pluralName;
  }

  public virtual string LabelPlural(bool yes) {
    return yes ? LabelPlural() : Label1();
  }

  public virtual string LabelA() {
    // The article comes from the first letter of name, and only lowercase vowels select "an", e.g.
    // "orc" gives "an orc". The noun that follows is Label1.
    return ("aeiou".IndexOf(name[0]) < 0) ? "a " + Label1() : "an " + Label1();
  }

  public virtual bool IsPassive() {
    // Passive means the type has passive attacks and no active ones.
    return passiveAttacks.Length > 0 && attacks.Length == 0;
  }

  public virtual bool IsVegetable() {
    return IsPassive() && foodType == Vore.Herbi;
  }

  public virtual int MaxEquip(ItemCategory cat) {
    int n = 0;
    foreach (EquipmentSlot es in equipmentSlots)
      if (es.category == cat)
        n++;
    return n;
  }

  /// <summary>
  /// Only a first call with on false builds the cache; a first call with on true returns at once
  /// and leaves it null. The scan includes inactive children. Later calls look up each stored path
  /// with Find and skip any path the instance lacks.
  /// </summary>
  public virtual void EnableClothAndHair(GameObject go, bool on) {
    if (cloths == null) {
      if (on)
        return;
      cloths = new string[0];
      foreach (Cloth c in go.GetComponentsInChildren<Cloth>(true)) {
        if (on) {
          SkinnedMeshRenderer smr = c.GetComponent<SkinnedMeshRenderer>();
          c.enabled = smr.enabled;
        } else
          c.enabled = false;
        cloths = cloths.Concat(new string[] { Util.TransformPath(go.transform, c.transform) }).ToArray();
      }
    } else {
      foreach (string path in cloths) {
        Transform tfm = go.transform.Find(path);
        if (tfm)
          tfm.GetComponent<Cloth>().enabled = on;
      }
    }
  }

  /// <summary>
  /// Instantiates at the origin and sets only stat ranges. Unlike Generate it sets no sex, random
  /// stream, level, HP, inventory or generation count.
  /// </summary>
  public virtual Creature GenerateUnloaded() {
    GameObject go = GameObject.Instantiate(GetPrefab(), Vector3.zero, Quaternion.identity) as GameObject;
    if (!WI.animateCloth)
      EnableClothAndHair(go, false);
    go.SetActive(true);
    Creature cr = go.GetComponent(typeof(Creature)) as Creature;
    cr.monsterType = this;
    cr.InitEarly();
    Dungeon.instance.SetStatRanges(cr.stats, statBasis);
    if (ai.fly)
      cr.gravity = 0;
    return cr;
  }

  public static int HitDiceForLevel(int level) {
    // Integer arithmetic: level 8 gives 8 + 64/8 - 512/580 = 16 hit dice, and level 10 gives 10 +
    // 12 - 1 = 21.
    return level + level * level / 8 - level * level * level / 580;
  }
    
  public static float LevelHP(int level, RandomStream rnd) {
    float hp = 0;
    if (level == 0)
      hp += rnd.Next(2) + 2;
    else {
      int hitDice = HitDiceForLevel(level);
      // With one hit die or fewer the HP is 3 plus a roll. Otherwise each die past the first adds
      // a flat 4.5, so 16 hit dice give 1 + roll + 67.5.
      hp += (hitDice <= 1) ? 3 + rnd.Next(4) : 1 + rnd.Next(8) + 4.5f * (hitDice - 1);
    }
    return hp;
  }

  public static float ManaBasedOnHP(float hp, float int_or_wis, RandomStream rnd) {
    // Scales HP by 0.95 plus a tenth of the roll, then by stat/18. With hp 20, stat 18 and a roll
    // of 0.5 the factor is 1.0, giving 20 mana.
    return Mathf.Ceil((float)(hp * (rnd.NextDouble() * 0.1f + 0.95f) * int_or_wis / 18));
  }

  public static int LevelForDepth(float y) {
    // Depth is measured along y going downward. Example: y = -150 gives (160)/70 = 2, and any y
    // above -60 and below 80 gives 0.
    return (int)((10 - y) / 70);
  }

  public virtual Creature GenerateRider(Creature mount) {
    // The rider draws its seed from the mount's stream and is spawned without inventory. Its
    // inventory is added here, mounted inventory taking precedence when defined.
    Creature rider = Generate(mount.transform.position, new RandomStream(mount.rnd.Next()), false);
    if (rider) {
      if (initialMountedInventory.Length > 0)
        rider.CreateInitialMountedInventory();
      else
        rider.CreateInitialInventory();
      rider.Mount(mount);
    }
    return rider;
  }

  /// <summary>
  /// Order matters: cloth is disabled before activation, and monsterType is set before InitEarly.
  /// Stats come before HP and mana, since mana reads INT and WIS. FirstCreated and activation come
  /// last. Example HP: hitPointsBase 5 at level 8 with a roll of 3 gives 5 + 71.5 = 76.5, and hpMax
  /// truncates to 76.
  /// </summary>
  public virtual Creature Generate(Vector3 pos, RandomStream newrnd, bool withInventory) {
    GameObject go = GameObject.Instantiate(GetPrefab(), pos, Quaternion.identity) as GameObject;
    if (!WI.animateCloth)
      EnableClothAndHair(go, false);
    go.SetActive(true);
    Creature cr = go.GetComponent(typeof(Creature)) as Creature;
    cr.monsterType = this;
    if (sex == Sex.Either)
      cr.sex = (newrnd.Next(2) == 0) ? Sex.Female : Sex.Male;
    else
      cr.sex = sex;
    cr.InitEarly();
    cr.SetRandom(newrnd);
    Dungeon.instance.SetStats(cr, statBasis, stats, newrnd, 0);
    cr.armour.valueBase = ac;
    cr.magicRes.valueBase = mr;
    // Depth-scaled types take their level from spawn height, so y = -150 gives level 2.
    int lv = scaleLevel ? LevelForDepth(pos.y) : level;
    cr.SetXPLevel(lv);
    cr.hp = hitPointsBase + LevelHP(lv, newrnd);
    cr.hpMax = (int)cr.hp;
    // Mana is based on the HP total including hitPointsBase, using the higher of INT and WIS.
    cr.mana = manaBase + ManaBasedOnHP(cr.hp, Mathf.Max(cr.INT.valueBase, cr.WIS.valueBase), newrnd);
    cr.manaMax = (int)cr.mana;
    cr.meatCount = meatCount;
    if (ai.fly)
      cr.gravity = 0;
    cr.currentRoom = Dungeon.instance.RoomAt(pos);
    if (initialSpells.Length > 0)
      cr.LearnSpells(initialSpells);
    if (cr.equipmentSlots == null)
      cr.GenerateEquipmentSlots();
    if (withInventory)
      cr.CreateInitialInventory();
    foreach (Intrinsic ii in initialIntrinsics)
      cr.intrinsic[(int)ii].SetSilently(true);  // current skill, i.e. xp not added.
    // Past the cap the count stays put and the creature yields no meat.
    if (countGenerated < maxGenerated)
      countGenerated += 1;
    else
      cr.meatCount = 0;
    // Aligns the new creature's clock with the player's when a player creature exists.
    if (Player.creature)
      cr.time = Player.creature.time;
    if (riderType.Length > 0) { // polymorph, mount-specific
      MonsterType rider = riderType[newrnd.Next(riderCreated.Length)];
      // A rider is spawned only while its own type is under its generation cap.
      if (rider != null && rider.countGenerated < rider.maxGenerated)
        rider.GenerateRider(cr);
    }
    cr.FirstCreated();
    cr.SetActive(true);
    return cr;
  }
}

[System.Serializable]
public class RaceData {
  public Race race;
  public Phylum phylum;
  public Speech speech;
}

[System.Serializable]
public struct MonFreq {
  public int[] freq;
  public int[] likely;
}

[System.Serializable]
public class MapLayer {
  /// <summary>
  /// Multipliers on difficulty in MonsterFrequency. Below difficulty*easyFactor+frequencyRange a
  /// monster gets double weight; up to difficulty*tooEasyFactor+frequencyRange it gets single
  /// weight.
  /// </summary>
  public static float easyFactor = 1.8f;
  public static float tooEasyFactor = 3.2f;
  /// <summary>
  /// Depths 0-2 form section 0, 3-5 section 1, and so on.
  /// </summary>
  [System.NonSerialized] public const int sectionLayers = 3;
  public int dlvl;
  public Room[] rooms;
  public Room[] passages;
  public Trap[] traps;
  public MonFreq[] monsterFrequencySelection;
  public bool isTopOfSection;
  public bool isBottomOfSection;

  public MapLayer(int depth, RandomStream rnd) {
    // Example: depth 7 gives dlvl 3 and is neither top (7%3 is 1, not 0) nor bottom. Tables are
    // built only on top layers; elsewhere monsterFrequencySelection stays unset.
    dlvl = (depth / sectionLayers)+1;
    isTopOfSection = (depth % sectionLayers) == 0;
    isBottomOfSection = (depth % sectionLayers) == 2;
    passages = new Room[0];
    traps = new Trap[0];
    if (isTopOfSection) {
      MonsterType[] mtl = Dungeon.instance.monsterTypes;
      monsterFrequencySelection = new MonFreq[(int)Branch.Angel];
      for (int bi = (int)Branch.Main; bi < (int)Branch.Angel; bi++) {
        RandomStream rmf = new RandomStream(rnd.Next());
        int tfreq = 0;
        int numFreq = 0;
        for (int mi = 0; mi < mtl.Length; mi++) {
          // Adding a random fraction before flooring rounds stochastically: a rating of 2.4
          // becomes 3 when the fraction exceeds 0.6 and 2 otherwise.
          int fr = Mathf.FloorToInt(MonsterFrequency(mtl[mi], (Branch)bi, dlvl) + rmf.NextSingle());
          mtl[mi].tempFrequency = fr;
          if (fr > 0)
            numFreq += 1;
          tfreq += fr;
        }
        // First pass sizes both arrays; the second fills them from tempFrequency.
        monsterFrequencySelection[bi].freq = new int[tfreq];
        monsterFrequencySelection[bi].likely = new int[numFreq];
        tfreq = 0;
        numFreq = 0;
        for (int mi = 0; mi < mtl.Length; mi++) {
          int f = mtl[mi].tempFrequency;
          if (f > 0) {
            monsterFrequencySelection[bi].likely[numFreq++] = mi;
            for (int k = f; k > 0; k--)
              monsterFrequencySelection[bi].freq[tfreq++] = mi;
          }
        }
        // tempFrequency is overwritten for the next branch, so this sort has to run before the
        // loop moves on.
        Array.Sort(monsterFrequencySelection[bi].likely, Dungeon.instance.ByMonsterTypeTempFrequency);
      }
    }
  }

  public static bool SameSectionDepth(int d1, int d2) {
    // Example: depths 5 and 6 fall in sections 1 and 2, so they differ.
    return (d1 / sectionLayers) == (d2 / sectionLayers);
  }

  public static bool SameSection(Room r1, Room r2) {
    return r1.branch == r2.branch && r1.depth / sectionLayers == r2.depth / sectionLayers;
  }

  public static int TopOfSection(int depth) {
    // Example: depth 7 maps to 6.
    return depth - (depth % sectionLayers);
  }

  public static bool MonsterEasyEnoughForRoom(MonsterType mt, Room r, int allowMoreDifficult) {
    // Example: a room at depth 7 with allowMoreDifficult 1 accepts difficulty up to 3.
    return mt.difficulty <= (r.depth / sectionLayers) + allowMoreDifficult;
  }

  public static int MonsterFrequencyFrom(MonsterType mt) {
    return mt.difficulty;
  }

  public static int MonsterFrequencyTo(MonsterType mt) {
    // Truncated form of the upper bound at which MonsterFrequency stops giving weight.
    return (int)(mt.difficulty * tooEasyFactor + mt.frequencyRange);
  }

  /// <summary>
  /// Example with difficulty 2, frequency 5 and range 4 in its own branch: section 1 gives 0;
  /// section 5 is under 7.6 and gives 10; section 9 is under 10.4 and gives 5; section 11 gives 0.
  /// In another branch, exclusivity 0.25 scales these by 0.75.
  /// </summary>
  public static float MonsterFrequency(MonsterType mt, Branch branch, int section) {
    int mediff = mt.difficulty;
    if (mediff > section)
      return 0;
    if (mt.branch == Branch.None)
      return 0; // only occurs as specified explicitly for room
    float bdiff = ((branch == mt.branch) || mt.branch == Branch.All) ? 1 : 1 - mt.branchExclusivity;
    return (mediff * easyFactor + mt.frequencyRange) > section ? bdiff * mt.frequency * 2 :
      ((mediff * tooEasyFactor + mt.frequencyRange) > section ? bdiff * mt.frequency : 0); // banish boring to appropriate lower depth
  }

  /// <summary>
  /// Entries already destroyed or null are skipped. The arrays themselves are left holding their
  /// references.
  /// </summary>
  public virtual void DestroyRooms() {
    foreach (Room r in rooms)
      if (r)
        GameObject.Destroy(r.gameObject);
    foreach (Room r in passages)
      if (r)
        GameObject.Destroy(r.gameObject);
  }
}

[System.Serializable]
public class Appearance {
  public string name;
  public GameObject prefab;
  public ItemMaterialType mainMaterial;
  public Texture[] prerenderedIcons;
  /// <summary>
  /// Runtime icon array kept apart from the serialized prerenderedIcons.
  /// </summary>
  [System.NonSerialized] public Texture[] icons;
  public Material equippedMaterial;
  public string meshStyle;
  public Vector3 customIconOffset = Vector3.zero;
  public Vector3 customIconRotation = Vector3.zero;
  public Vector3 customDropRotation = Vector3.zero;
  public float weightAdjust;
}

[System.Serializable]
public class ExtraGeneratedTextures {
  public GameObject model;
  public int width = 32;
  public int height = 32;
  public bool orthographic;
  public Material[] materials;
  public float bloom;
}

[System.Serializable]
public class Debuggery {
  public Vector3 p1;
  public Vector3 p2;
  public float r;
  public Color color;
  public Debuggery(Vector3 pt1, Vector3 pt2, float ra, Color c) {
    p1 = pt1;
    p2 = pt2;
    r = ra;
    color = c;
  }
}

[System.Serializable]
public class PotionRecipe {
  public string item;
  public int red;
  public int blue;
  public PotionRecipe(string i, int r, int b) {
    item = i; red = r; blue = b;
  }
}

[System.Serializable]
public class TrapRecipe {
  public string item;
  public string[] from;
  public TrapRecipe(string i, string[] f) {
    item = i; from = f;
  }
}

[System.Serializable]
public class ItemRecipeIngredient {
  [GUIContentString("Dungeon.ItemTypeGUIContents", "Any")]
  public string itemType;
  public ItemMaterialType itemMaterial;
  public ItemCategory itemCategory;
}

[System.Serializable]
public class ItemRecipe {
  /// <summary>
  /// Results are InventorySpec entries, so they take chances and or-chains as initial inventories
  /// do.
  /// </summary>
  public InventorySpec[] result;
  public ItemRecipeIngredient[] from;
  public string descriptionIfAllNeeded;
}

[System.Serializable]
public class BucAndEnchantment {
  public BUC buc;
  public float enchantment;
}

[System.Serializable]
public class EquipTransform {
  public string bodyPart;
  public Vector3 position;
  public Vector3 rotation;
}
