using System.Linq;

public class Item {
  public ItemType type;

  /// <summary>
  /// One item for each known item type in a comma-separated list of names.
  /// </summary>
  public static Item[] GenerateNamedItems(string items, RandomStream rnd, Room room) {
    return items.Split(',').Select(n => Dungeon.ItemTypeNamed(n.Trim(), ItemCategory.Any)).Where(it => it != null).Select(it => new Item { type = it }).ToArray();
  }
}
