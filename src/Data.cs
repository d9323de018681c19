using System;

[System.Serializable]
public class ItemType {
  public string name;
  public ItemCategory category;
}

[System.Serializable]
public class ClassInfo {
  public string monsterType;
}

[System.Serializable]
public class BranchInfo {
  public Branch branch;
  public bool ruledByPlayer;
}

[System.Serializable]
public class EquipmentSlot {
  public ItemCategory category;
}

/// <summary>
/// The range one stat is rolled in; a monster type holds one per stat, in Creature.stats order.
/// </summary>
[System.Serializable]
public class StatDefinition {
  public int min = 3;
  public int max = 18;
}

[System.Serializable]
public class SkillDefinition {
}

[System.Serializable]
public class Attack {
}

[System.Serializable]
public class AttackWeakness {
}

/// <summary>
/// Shows a string field in the inspector as a choice from the named list, or none.
/// </summary>
public class GUIContentStringAttribute : Attribute {
  public string list;
  public string none;

  public GUIContentStringAttribute(string list, string none) {
    this.list = list;
    this.none = none;
  }
}
