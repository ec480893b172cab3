// Stand-in for the object pool plug-in (FastPoolManager, FastPool): destroyed objects are deactivated
// and kept, and handed out again before new ones are instantiated.
using System.Collections.Generic;
using UnityEngine;

public static class FastPoolManager
{
    static readonly Dictionary<int, FastPool> pools = new Dictionary<int, FastPool>();

    public static FastPool GetPool(int id, GameObject prefab = null, bool createIfNotExists = true)
    {
        if (!pools.TryGetValue(id, out FastPool pool) && createIfNotExists) pools[id] = pool = new FastPool(prefab);
        return pool;
    }

    internal static void Clear() => pools.Clear();
}

public class FastPool
{
    readonly GameObject prefab;
    readonly Stack<GameObject> cache = new Stack<GameObject>();

    internal FastPool(GameObject prefab) { this.prefab = prefab; }

    public GameObject FastInstantiate(Transform parent)
    {
        GameObject go = cache.Count > 0 ? cache.Pop() : (GameObject)Object.Instantiate(prefab);
        go.transform.SetParent(parent, false);
        go.SetActive(true);
        return go;
    }

    public void FastDestroy(GameObject go)
    {
        go.SetActive(false);
        cache.Push(go);
    }

    public void FastDestroy<T>(T component) where T : Component => FastDestroy(component.gameObject);
}
