/*
 * Thin wrappers over Unity's FindObjectOfType and FindObjectsOfType that look up loaded objects of
 * type T. The predicate overload fetches all matches first, so its cost grows with the number of
 * objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vellatix
{
    public static class Find
    {
        public static T First<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
        }

        public static T First<T>(System.Func<T, bool> condition) where T : UnityEngine.Object
        {
            return All<T>().FirstOrDefault(obj => condition(obj));
        }

        public static IEnumerable<T> All<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(T)) as T[];
        }
    }
}
