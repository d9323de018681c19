/*
 * Holds the game's data tables and map layers and answers lookups over them. ItemTypeNamed and
 * BranchInfoFor read the static instance, which only Awake sets, so Awake must run before either
 * is called. Awake also turns the name references between monster types into object links.
 */
using System;
using System.Linq;
using UnityEngine;

public class Room : MonoBehaviour {
  public Branch branch;
  public int depth;
  public Bounds bounds;
}

public class Trap : MonoBehaviour {
}

public class Dungeon : MonoBehaviour {
  public static Dungeon instance;
  public MonsterType[] monsterTypes;
  public ItemType[] itemTypes;
  public ClassInfo[] classes;
  public BranchInfo[] branches;
  public MapLayer[] layers;

  public void Awake() {
    instance = this;
    foreach (MonsterType mt in monsterTypes) {
      // riderType keeps riderCreated's length. A name that matches no type leaves null in its
      // slot.
      mt.riderType = new MonsterType[mt.riderCreated.Length];
      for (int i = 0; i < mt.riderCreated.Length; i++)
        mt.riderType[i] = Array.Find(monsterTypes, t => t.name == mt.riderCreated[i]);
      mt.growUpTo = Array.Find(monsterTypes, t => t.name == mt.growsUpTo);
      // The back link is overwritten, so when several types grow up to the same type, the last one
      // in monsterTypes wins.
      if (mt.growUpTo != null)
        mt.growUpTo.growUpFrom = mt;
    }
  }

  public static ItemType ItemTypeNamed(string name, ItemCategory cat) {
    // The first match wins. ItemCategory.Any accepts an item of any category.
    return Array.Find(instance.itemTypes, it => it.name == name && (cat == ItemCategory.Any || it.category == cat));
  }

  public static BranchInfo BranchInfoFor(Branch b) {
    return Array.Find(instance.branches, bi => bi.branch == b);
  }

  /// <summary>
  /// Most frequent first.
  /// </summary>
  public int ByMonsterTypeTempFrequency(int a, int b) {
    // b is compared to a, which reverses the order. For example, frequencies a=2 and b=5 give 1,
    // so a sorts after b.
    return monsterTypes[b].tempFrequency.CompareTo(monsterTypes[a].tempFrequency);
  }

  public void SetStatRanges(Stat[] stats, StatBasis basis) {
    foreach (Stat s in stats) {
      // The basis is ignored here, so every stat gets the range 3 to 18.
      s.min = 3;
      s.max = 18;
    }
  }

  /// <summary>
  /// Rolls each stat within its definition's range, or within its basis range where defs has none.
  /// </summary>
  public void SetStats(Creature cr, StatBasis basis, StatDefinition[] defs, RandomStream rnd, int bonus) {
    SetStatRanges(cr.stats, basis);
    for (int i = 0; i < cr.stats.Length; i++) {
      int min = (i < defs.Length) ? defs[i].min : cr.stats[i].min;
      int max = (i < defs.Length) ? defs[i].max : cr.stats[i].max;
      // Next(max - min + 1) gives 0 to max - min, so defs {17, 17} always gives 17. The bonus is
      // added afterwards and can push the value past max. Stats beyond defs' length roll within 3
      // to 18.
      cr.stats[i].valueBase = min + rnd.Next(max - min + 1) + bonus;
    }
  }

  public Room RoomAt(Vector3 pos) {
    // Layers are searched in order, with rooms before passages, and the first room whose bounds
    // contain pos is returned. It returns null when none does.
    foreach (MapLayer ml in layers)
      foreach (Room r in ml.rooms.Concat(ml.passages))
        if (r.bounds.Contains(pos))
          return r;
    return null;
  }
}
