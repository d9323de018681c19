// A plain stand-in for the Unity engine, the host that runs the game's scripts; Unity is not
// rebuilt here. It holds only the members that the scripts and the example, in Unity's place, call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Object {
    public string name;
    internal bool destroyed;

    // As in Unity, null and destroyed objects are false.
    public static implicit operator bool(Object o) {
      return o is not null && !o.destroyed;
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
      // Only GameObjects can be copied here, and the rotation is ignored. The copy keeps the
      // original's name, unlike Unity, which appends "(Clone)".
      GameObject go = ((GameObject)original).Copy(null);
      go.transform.position = position;
      return go;
    }

    public static void Destroy(Object obj) {
      // The object is flagged at once, and the child objects stay alive. Unity defers destruction
      // to the end of the frame and destroys the children too.
      obj.destroyed = true;
      if (obj is GameObject go)
        foreach (Component c in go.components)
          c.destroyed = true;
    }
  }

  public class GameObject : Object {
    internal List<Component> components = new List<Component>();
    bool active = true;
    public Transform transform;

    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
    }

    public void SetActive(bool value) {
      active = value;
    }

    public T AddComponent<T>() where T : Component, new() {
      T c = new T();
      c.gameObject = this;
      components.Add(c);
      return c;
    }

    public Component GetComponent(Type type) {
      return components.FirstOrDefault(type.IsInstanceOfType);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive) {
      if (!includeInactive && !active)
        return new T[0];
      return components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
    }

    // A copy with copies of its components and child objects, under parent.
    internal GameObject Copy(Transform parent) {
      GameObject go = (GameObject)MemberwiseClone();
      go.components = components.Select(c => c.CopyFor(go)).ToList();
      go.transform = (Transform)go.components[0];
      go.transform.children = new List<Transform>();
      go.transform.parent = parent;
      foreach (Transform child in transform.children)
        child.gameObject.Copy(go.transform);
      return go;
    }
  }

  public class Component : Object {
    public GameObject gameObject;

    public Transform transform {
      get { return gameObject.transform; }
    }

    public T GetComponent<T>() where T : Component {
      return gameObject.GetComponent(typeof(T)) as T;
    }

    internal Component CopyFor(GameObject go) {
      Component c = (Component)MemberwiseClone();
      c.gameObject = go;
      return c;
    }
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
  }

  public class Cloth : Behaviour {
  }

  public class SkinnedMeshRenderer : Behaviour {
  }

  public class Transform : Component {
    public Vector3 position;
    Transform parentTransform;
    internal List<Transform> children = new List<Transform>();

    public Transform parent {
      get { return parentTransform; }
      set {
        if (parentTransform != null)
          parentTransform.children.Remove(this);
        parentTransform = value;
        if (value != null)
          value.children.Add(this);
      }
    }

    // Follows child object names, "a/b" being child b of child a.
    public Transform Find(string path) {
      Transform t = this;
      foreach (string n in path.Split('/'))
        if ((t = t.children.FirstOrDefault(c => c.gameObject.name == n)) == null)
          return null;
      return t;
    }
  }

  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 zero {
      get { return new Vector3(0, 0, 0); }
    }
  }

  public struct Quaternion {
    public static Quaternion identity {
      get { return new Quaternion(); }
    }
  }

  public struct Bounds {
    public Vector3 center;
    public Vector3 size;

    public Bounds(Vector3 center, Vector3 size) {
      this.center = center;
      this.size = size;
    }

    public bool Contains(Vector3 p) {
      return Math.Abs(p.x - center.x) <= size.x / 2 && Math.Abs(p.y - center.y) <= size.y / 2 && Math.Abs(p.z - center.z) <= size.z / 2;
    }
  }

  public struct Color {
  }

  public class Material : Object {
  }

  public class Texture : Object {
  }

  public static class Mathf {
    public static float Sqrt(float f) {
      return (float)Math.Sqrt(f);
    }

    public static float Ceil(float f) {
      return (float)Math.Ceiling(f);
    }

    public static int FloorToInt(float f) {
      return (int)Math.Floor(f);
    }

    public static int Max(int a, int b) {
      return Math.Max(a, b);
    }
  }

  public static class Debug {
    public static void LogError(object message) {
      // Errors go to standard error, which the tests' ErrorsOf captures. Unity writes them to its
      // log instead.
      Console.Error.WriteLine(message);
    }
  }

  // Unity's Resources folder: the host's part (example, tests) puts assets here by path.
  public static class Resources {
    public static Dictionary<string, Object> assets = new Dictionary<string, Object>();

    public static Object Load(string path, Type type) {
      Object o;
      return assets.TryGetValue(path, out o) && type.IsInstanceOfType(o) ? o : null;
    }
  }
}
