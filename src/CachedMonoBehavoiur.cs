/*
 * Base component whose GetComponentCached looks up a component by type once and keeps it in a
 * per-instance dictionary. Lookups that return null are not stored, so they are repeated on every
 * call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CachedMonoBehavoiur : MonoBehaviour
{
    private readonly Dictionary<Type, UnityEngine.Object> cache = new Dictionary<Type, UnityEngine.Object>();

    protected T GetComponentCached<T>() where T: UnityEngine.Object
    {
        var type = typeof(T);
        if (cache.ContainsKey(type))
        {
            return (T) cache[type];
        }

        var result = GetComponent<T>();
        if (result != null)
        {
            cache.Add(type, result);
        }

        return result;
    }
}
