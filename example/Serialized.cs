using System;
using System.Reflection;

// Unity's part: what its serializer gives the inspector data of a scene. A serialized field left
// unset gets an empty array, an empty string or a new instance of its serializable class.
public static class Serialized {
  public static T Fill<T>(T o) {
    foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
      Type t = f.FieldType;
      if (f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(o) != null)
        continue;
      if (t.IsArray)
        f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
      else if (t == typeof(string))
        f.SetValue(o, "");
      else if (t.IsDefined(typeof(SerializableAttribute)) && !typeof(UnityEngine.Object).IsAssignableFrom(t))
        f.SetValue(o, Activator.CreateInstance(t));
    }
    return o;
  }
}
