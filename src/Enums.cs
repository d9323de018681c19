/// <summary>
/// Enumerations for data and creature fields. Branch values index per-branch tables; for example,
/// (int)Branch.Main is 2.
/// </summary>
public enum Branch { None, All, Main, Caves, Angel }
public enum Sex { Either, Male, Female, Plural }
public enum Vore { None, Herbi, Carni, Omni }
public enum ItemCategory { Any, Weapon, Armour, Spell }
public enum ArmourSize { Same, Regular }
public enum RiderScale { Never, Regular }
public enum RiderRequirement { NotNeeded }
public enum StatBasis { Base }
public enum Sprog { None }
public enum DoorBypass { None }
public enum Race { Human }
public enum Phylum { Animal }
public enum Speech { None }
public enum Alignment { Neutral }
public enum AttackForm { Melee }
/// <summary>
/// Creature.intrinsic follows this order, so adding a value shifts no earlier index.
/// </summary>
public enum Intrinsic { PoisonRes, SeeInvisible }
public enum ItemMaterialType { None }
public enum BUC { Uncursed }
