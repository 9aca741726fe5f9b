using System.Collections.Generic;
using UnityEngine;

public static class InterfaceHelper
{
    /// <summary>
    /// Every scene MonoBehaviour that implements T; inactive ones too when includeInactive.
    /// </summary>
    public static IList<T> FindObjects<T>(bool includeInactive) where T : class
    {
        var found = new List<T>();
        var all = includeInactive ? Resources.FindObjectsOfTypeAll<MonoBehaviour>() : Object.FindObjectsOfType<MonoBehaviour>();
        foreach (var mb in all)
        {
            T t = mb as T;
            if (t != null) found.Add(t);
        }
        return found;
    }
}
