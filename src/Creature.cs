/*
 * Holds the state of one spawned creature: stats, resources, intrinsics, spells, inventory and
 * links to a mount or rider. InitEarly must run first, because the other setup methods append to
 * the arrays it creates and INT and WIS index its stats. SetRandom must come before LearnSpells
 * and FirstCreated, which draw from rnd. currentRoom should be set before the inventory methods
 * pass it on.
 */
using System;
using System.Linq;
using UnityEngine;

public class Stat {
  public int valueBase;
  public int min;
  public int max;
}

public class Skill {
  public bool current;

  /// <summary>
  /// Sets the current value without anything else, such as xp.
  /// </summary>
  public void SetSilently(bool value) {
    current = value;
  }
}

public class Creature : MonoBehaviour {
  public MonsterType monsterType;
  public Sex sex;
  public RandomStream rnd;
  public Stat[] stats;
  public Stat armour;
  public Stat magicRes;
  public Skill[] intrinsic;
  public float gravity = 1;
  public float hp;
  public int hpMax;
  public float mana;
  public int manaMax;
  public int meatCount;
  public float time;
  public int xpLevel;
  public Room currentRoom;
  [System.NonSerialized] public EquipmentSlot[] equipmentSlots;
  public ItemType[] spells;
  public Item[] inventory;
  public Creature mount;
  public Creature rider;
  public bool asleep;
  public bool peaceful;

  // stats holds STR, DEX, CON, INT, WIS, CHA.
  public Stat INT {
    get { return stats[3]; }
  }

  public Stat WIS {
    get { return stats[4]; }
  }

  public void InitEarly() {
    // There are six fresh stats with valueBase, min and max at 0. Their ranges come later from
    // Dungeon.SetStatRanges.
    stats = Enumerable.Range(0, 6).Select(i => new Stat()).ToArray();
    armour = new Stat();
    magicRes = new Stat();
    // There is one skill per Intrinsic value, in the enum's value order, so
    // intrinsic[(int)Intrinsic.SeeInvisible] is that intrinsic's skill.
    intrinsic = Enum.GetValues<Intrinsic>().Select(i => new Skill()).ToArray();
    spells = new ItemType[0];
    inventory = new Item[0];
  }

  public void SetRandom(RandomStream r) {
    rnd = r;
  }

  public void SetXPLevel(int lv) {
    xpLevel = lv;
  }

  public void LearnSpells(InventorySpec[] specs) {
    // The new spells are appended after any already known, so calling this twice keeps both sets.
    spells = spells.Concat(InventorySpec.GenerateTypes(specs, ItemCategory.Spell, rnd)).ToArray();
  }

  public void GenerateEquipmentSlots() {
    // Array.Clone copies only the array, so the creature gets its own array of slots but shares
    // the EquipmentSlot objects with its type.
    equipmentSlots = (EquipmentSlot[])monsterType.equipmentSlots.Clone();
  }

  public void CreateInitialInventory() {
    // The creature's current room is passed on to item generation, so set currentRoom before this.
    inventory = inventory.Concat(InventorySpec.Generate(monsterType.initialInventory, rnd, currentRoom)).ToArray();
  }

  public void CreateInitialMountedInventory() {
    inventory = inventory.Concat(InventorySpec.Generate(monsterType.initialMountedInventory, rnd, currentRoom)).ToArray();
  }

  public void Mount(Creature m) {
    mount = m;
    // The link runs both ways. A previous rider of m, or a previous mount of this creature, is not
    // unlinked.
    m.rider = this;
  }

  /// <summary>
  /// Only for a new creature, not for one loaded from a save.
  /// </summary>
  public void FirstCreated() {
    // NextDouble is in [0, 1), so a rate of 1 always starts asleep and 0 never does. The sleep
    // roll is drawn before the peaceful roll; swapping them changes both results for a given seed.
    asleep = rnd.NextDouble() < monsterType.ai.startSleepingRate;
    peaceful = rnd.NextDouble() < monsterType.ai.startPeacefulRate;
  }

  public void SetActive(bool on) {
    // This only toggles the component's enabled flag, not the GameObject's active state.
    enabled = on;
  }
}
