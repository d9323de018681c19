/*
 * Holds a seeded random source, a text store of saved values keyed by name, and naming and
 * transform-path helpers.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomStream : System.Random {
  public RandomStream(int seed) : base(seed) {
  }
}

/// <summary>
/// Saved values, kept as text by key.
/// </summary>
public class TextTree {
  Dictionary<string, string> values = new Dictionary<string, string>();

  public void Add(string key, int value) {
    // Values are stored as text and overwrite any earlier value under the same key. The getters
    // parse them back and throw KeyNotFoundException for an unknown key.
    values[key] = value.ToString();
  }

  public void Add(string key, bool value) {
    values[key] = value.ToString();
  }

  public int GetInt(string key) {
    return int.Parse(values[key]);
  }

  public bool GetBoolean(string key) {
    return bool.Parse(values[key]);
  }
}

public static class Util {
  public static string Plural(string name, bool plural) {
    if (!plural)
      return name;
    // For example, "lynx" gives "lynxes" and "witch" gives "witches".
    if (name.EndsWith("s") || name.EndsWith("x") || name.EndsWith("ch") || name.EndsWith("sh"))
      return name + "es";
    // A y after a consonant becomes "ies", so "pony" gives "ponies" while "monkey" gives
    // "monkeys". The length check keeps name[Length - 2] in range.
    if (name.Length > 1 && name.EndsWith("y") && "aeiou".IndexOf(name[name.Length - 2]) < 0)
      return name.Substring(0, name.Length - 1) + "ies";
    return name + "s";
  }

  /// <summary>
  /// The path that root.Find takes back to t.
  /// </summary>
  public static string TransformPath(Transform root, Transform t) {
    List<string> names = new List<string>();
    // The loop walks up from t until it reaches root. t must lie under root, or it runs past the
    // top and t.parent throws. Names go in at the front, so for root/body/cape the result is
    // "body/cape", and root itself gives "".
    for (; t != root; t = t.parent)
      names.Insert(0, t.gameObject.name);
    return string.Join("/", names);
  }
}

public static class WI {
  public static bool animateCloth;
}

public static class Player {
  public static Creature creature;
}
