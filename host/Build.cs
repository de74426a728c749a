// The engine's part: makes GameObjects and fills the inspector fields of the game's scripts, as a scene or
// prefab file would. Each object is named after the field that holds it; missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Stands in for scene and prefab files. It creates GameObjects, attaches components and fills
    /// the empty public fields of game scripts by reflection. It keeps the current scene's
    /// components in a shared list, and later fields are pointed at them.
    /// </summary>
    public static class Build
    {
        /// <summary>
        /// The assembly holding TutorialManager. Only its types are walked by Wire, given an
        /// AudioSource and reused by Make.
        /// </summary>
        static readonly Assembly game = typeof(TutorialManager).Assembly;
        /// <summary>Components made for the scene being built, so a field of that type points at the existing one.</summary>
        static readonly List<Component> made = new List<Component>();

        /// <summary>
        /// Call before building each scene or prefab, or Make may hand a field a component left
        /// over from the previous one.
        /// </summary>
        public static void BeginScene() => made.Clear();

        /// <summary>
        /// SetParent with worldPositionStays false keeps the new object's zero local position, so
        /// it sits at its parent's origin.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent, false);
            g.SetActive(active);
            return g;
        }

        public static T Add<T>(GameObject g) where T : Component => (T)Add(g, typeof(T));

        /// <summary>A component the scene names itself: fields of its type elsewhere point at it.</summary>
        public static Component Add(GameObject g, Type t)
        {
            // Recording the component in made is what lets Make point later fields of this type at
            // it.
            var c = AddPart(g, t);
            made.Add(c);
            return c;
        }

        /// <summary>
        /// Attaches a component without recording it, so objects that Make creates for a field are
        /// never reused for other fields.
        /// </summary>
        static Component AddPart(GameObject g, Type t)
        {
            var c = g.AddComponent(t);
            // An empty button gets an Icon and a Label child. Those go through Add and so are
            // recorded for reuse.
            if (c is UIButton && g.transform.childCount == 0)
            {
                Add<UI2DSprite>(Go("Icon", g.transform));
                Add<UILabel>(Go("Label", g.transform));
            }
            // Every game script's object gets one AudioSource, shared by all game scripts on that
            // object.
            if (t.Assembly == game && g.GetComponent<AudioSource>() == null) g.AddComponent<AudioSource>();
            if (t == typeof(ProfileBarController)) g.AddComponent<MeshRenderer>();
            return c;
        }

        /// <summary>A component on a new child named after it, with its fields filled.</summary>
        public static T Child<T>(Transform parent, string name = null, bool active = true) where T : Component
        {
            // The name defaults to the type's name, e.g. "UILabel", and Wire runs only after the
            // component is recorded.
            var c = Add<T>(Go(name ?? typeof(T).Name, parent, active));
            Wire(c);
            return c;
        }

        public static GameObject Prefab(string name, Action<GameObject> fill)
        {
            // fill receives the root object that Engine.Prefab's factory makes under the given
            // name, and the factory's result is what is returned.
            var p = Engine.Prefab(() => { var g = new GameObject(name); fill(g); return g; });
            return p;
        }

        /// <summary>
        /// Decides by field name alone: "GoldFlyPref" and "CardPrefab" match, "HeatBar" does not.
        /// </summary>
        static bool IsPrefabField(string name) => name.Contains("Pref") || name.EndsWith("Prefab");

        /// <summary>Fills every empty public field of a game script that holds an engine object.</summary>
        public static void Wire(Component c, int depth = 0, Transform under = null)
        {
            // under lets a caller put every new child under a panel instead of the component's own
            // object.
            var parent = under ?? c.transform;
            // Make wires each new component one level deeper, so nesting stops here: calls at
            // depths 0 to 3 fill fields, and a fifth level returns untouched.
            if (depth > 3) return;
            // Walks from the runtime type up its base types while they stay in the game's
            // assembly. DeclaredOnly keeps each field to the one class that declares it.
            for (var t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // There are three cases. Arrays are filled only when null or empty, single
                    // fields only when null or a destroyed engine object, and existing objects of
                    // serializable game classes get their asset fields filled.
                    var v = f.GetValue(c);
                    if (f.FieldType.IsArray)
                    {
                        if (v is Array a && a.Length > 0) continue;
                        var arr = MakeArray(f.FieldType.GetElementType(), f.Name, parent, depth);
                        // A null from MakeArray, for element types it can't make, leaves the field
                        // as it was.
                        if (arr != null) f.SetValue(c, arr);
                    }
                    else if (v == null || (v is Object o && !o))
                    {
                        // Unity's bool conversion makes a destroyed object count as empty here
                        // too.
                        var made = Make(f.FieldType, f.Name, parent, depth);
                        if (made != null) f.SetValue(c, made);
                    }
                    else if (v != null && f.FieldType.IsClass && f.FieldType.Assembly == game && f.FieldType.GetCustomAttribute<SerializableAttribute>() != null)
                        WireData(v, parent, depth);
                }
        }

        /// <summary>
        /// Components and GameObjects get five elements, while assets and serializable data get
        /// eight. Elements are named after the field plus the index, so a field Stars becomes
        /// Stars0 to Stars4.
        /// </summary>
        static Array MakeArray(Type e, string name, Transform parent, int depth)
        {
            if (typeof(Component).IsAssignableFrom(e) || e == typeof(GameObject))
            {
                var arr = Array.CreateInstance(e, 5);
                // reuse is off, so each element is its own new object, not five references to one
                // existing component.
                for (int i = 0; i < 5; i++) arr.SetValue(Make(e, name + i, parent, depth, false), i);
                return arr;
            }
            if (IsAsset(e))
            {
                var arr = Array.CreateInstance(e, 8);
                for (int i = 0; i < 8; i++) arr.SetValue(Asset(e, name + i), i);
                return arr;
            }
            if (e.Assembly == game && e.IsClass && e.GetCustomAttribute<SerializableAttribute>() != null)
            {
                var arr = Array.CreateInstance(e, 8);
                // Each data element is built with its parameterless constructor, and its null
                // asset fields are named after the field, not the index.
                for (int i = 0; i < 8; i++) { var d = Activator.CreateInstance(e); WireData(d, parent, depth); arr.SetValue(d, i); }
                return arr;
            }
            return null;
        }

        /// <summary>
        /// Fills only null asset fields, each named after its field, and inherited public fields
        /// are included. Nested objects and component fields are left alone.
        /// </summary>
        static void WireData(object d, Transform parent, int depth)
        {
            foreach (var f in d.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (IsAsset(f.FieldType) && f.GetValue(d) == null) f.SetValue(d, Asset(f.FieldType, f.Name));
        }

        static bool IsAsset(Type t) => t == typeof(AudioClip) || t == typeof(Sprite) || typeof(Texture).IsAssignableFrom(t) || t == typeof(Material);
        /// <summary>
        /// Any asset type other than clip, sprite or material gets a blank 2 by 2 Texture2D.
        /// </summary>
        public static Object Asset(Type t, string name)
        {
            if (t == typeof(AudioClip)) return new AudioClip { name = name };
            if (t == typeof(Sprite)) return new Sprite { name = name };
            if (t == typeof(Material)) return new Material { name = name };
            return new Texture2D(2, 2) { name = name };
        }

        /// <summary>
        /// The order matters: assets first, then GameObject and Transform, then components. A
        /// field's type picks the branch, and its name only chooses between a prefab and a scene
        /// object.
        /// </summary>
        static object Make(Type t, string name, Transform parent, int depth, bool reuse = true)
        {
            if (IsAsset(t)) return Asset(t, name);
            bool prefab = IsPrefabField(name);
            if (t == typeof(GameObject) || t == typeof(Transform))
            {
                var g = prefab ? Prefab(name, _ => { }) : Go(name, parent);
                // A Transform field gets the new object's transform.
                return t == typeof(GameObject) ? (object)g : g.transform;
            }
            // Other types, such as numbers, strings or plain classes, and abstract components
            // return null and leave the field as it was.
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return null;
            if (!prefab && reuse && t.Assembly == game)
            {
                // The first live recorded component of the type or a subclass is shared, so a
                // field typed as a game manager points at the one the scene added. Engine types
                // are always made fresh.
                var existing = made.FirstOrDefault(m => m && t.IsInstanceOfType(m));
                if (existing != null) return existing;
            }
            if (prefab)
            {
                Component pc = null;
                // The component is added to the prefab's root with AddPart and wired one level
                // deeper; pc is whatever the fill callback stored.
                Prefab(name, g => { pc = AddPart(g, t); Wire(pc, depth + 1); });
                return pc;
            }
            // Otherwise a new child of parent, named after the field, carries the component.
            var c = AddPart(Go(name, parent), t);
            Wire(c, depth + 1);
            return c;
        }

        // ---- inspector values from src/Data ----
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Writes the JSON values kept for a component type into its public fields.</summary>
        public static void Apply(Component c, JsonElement values)
        {
            // Each JSON property names a public field, inherited ones included. An unknown name
            // throws, so a misspelt key in the data stops the build.
            foreach (var p in values.EnumerateObject())
            {
                var f = c.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (f == null) throw new InvalidOperationException(c.GetType().Name + " has no field " + p.Name);
                f.SetValue(c, Read(p.Value, f.FieldType));
            }
        }

        static object Read(JsonElement e, Type t)
        {
            // A colour is an array of four numbers r, g, b, a, e.g. [1, 0.85, 0.2, 1]; fewer than
            // four throws.
            if (t == typeof(Color)) { var a = e.EnumerateArray().Select(x => x.GetSingle()).ToArray(); return new Color(a[0], a[1], a[2], a[3]); }
            // An asset is given by name and becomes a blank placeholder of that name.
            if (IsAsset(t)) return Asset(t, e.GetString());
            if (t.IsArray)
            {
                var items = e.EnumerateArray().ToList();
                var arr = Array.CreateInstance(t.GetElementType(), items.Count);
                // Elements are read recursively with the element type, so arrays of data classes
                // work too.
                for (int i = 0; i < items.Count; i++) arr.SetValue(Read(items[i], t.GetElementType()), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var x in e.EnumerateArray()) l.Add(Read(x, t.GetGenericArguments()[0]));
                return l;
            }
            // Classes other than string are built with their parameterless constructor and filled
            // field by field, under the same strict rule as Apply.
            if (t.IsClass && t != typeof(string))
            {
                var o = Activator.CreateInstance(t);
                foreach (var p in e.EnumerateObject())
                {
                    var f = t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (f == null) throw new InvalidOperationException(t.Name + " has no field " + p.Name);
                    f.SetValue(o, Read(p.Value, f.FieldType));
                }
                return o;
            }
            // Numbers, strings, bools, enums and structs go to the serializer, and IncludeFields
            // lets it read struct fields.
            return JsonSerializer.Deserialize(e.GetRawText(), t, json);
        }
    }
}
