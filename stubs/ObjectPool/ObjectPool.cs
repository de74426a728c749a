// Stand-in for the object-pool plug-in: CreatePool (repeat calls are harmless), Spawn (reuses a recycled
// instance, else instantiates; active, at the given position), Recycle (back to its pool; an unpooled object is destroyed).
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolExtensions
{
    static readonly Dictionary<Component, Stack<Component>> pools = new Dictionary<Component, Stack<Component>>();
    static readonly Dictionary<Component, Component> spawned = new Dictionary<Component, Component>();

    public static void CreatePool<T>(this T prefab) where T : Component
    {
        if (!pools.ContainsKey(prefab)) pools[prefab] = new Stack<Component>();
    }

    public static T Spawn<T>(this T prefab) where T : Component => Spawn(prefab, prefab.transform.localPosition, false);
    public static T Spawn<T>(this T prefab, Vector3 position) where T : Component => Spawn(prefab, position, true);

    static T Spawn<T>(T prefab, Vector3 position, bool world) where T : Component
    {
        T obj = null;
        if (pools.TryGetValue(prefab, out var pool))
        {
            while (pool.Count > 0 && obj == null) obj = pool.Pop() as T;
            if (obj == null) obj = Object.Instantiate(prefab);
            spawned[obj] = prefab;
        }
        else obj = Object.Instantiate(prefab);
        obj.transform.parent = null;
        if (world) obj.transform.position = position; else obj.transform.localPosition = position;
        obj.gameObject.SetActive(true);
        return obj;
    }

    public static void Recycle<T>(this T obj) where T : Component
    {
        if (obj == null) return;
        if (spawned.TryGetValue(obj, out var prefab) && pools.TryGetValue(prefab, out var pool))
        {
            spawned.Remove(obj);
            obj.gameObject.SetActive(false);
            obj.transform.parent = null;
            pool.Push(obj);
        }
        else Object.Destroy(obj.gameObject);
    }

    internal static void Reset() { pools.Clear(); spawned.Clear(); }
}
