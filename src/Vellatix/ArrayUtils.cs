/*
 * Extension helpers for arrays, lists, sequences and dictionaries. Many of them return default
 * values on null, empty or out-of-range input instead of throwing. The random pickers use Unity's
 * Random.Range. The AddOrSet family and ToUniqueDictionary send every write through AddOrSet, so a
 * later value for a key overwrites an earlier one and null keys are dropped. The grouping helpers
 * create each key's list the first time the key is seen. Removal helpers copy the matching items
 * or keys into a list before deleting, and GetNext and GetPrev treat a sequence as circular.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vellatix
{
    public static class ArrayUtils
    {
        /// <summary>
        /// Picks a uniformly random element. Unity's integer Random.Range excludes its upper bound,
        /// so indices run from 0 to Length-1. A null or empty array returns default(T) instead of
        /// throwing.
        /// </summary>
        public static T RandomItem<T>(this T[] items)
        {
            
            return items.IsNullOrEmpty() ? default(T) : items[UnityEngine.Random.Range(0, items.Length)];
        }

        /// <summary>
        /// Same pick for List&lt;T&gt; and other indexable collections, with the same handling of
        /// null and empty input.
        /// </summary>
        public static T RandomItem<T>(this IList<T> items)
        {
            return items.IsNullOrEmpty() ? default(T) : items[UnityEngine.Random.Range(0, items.Count)];
        }

        /// <summary>
        /// Starts at a random index and scans forward to the end, then backward from that same
        /// start, returning the first element not equal to exclude. Example with [A,B,C] and
        /// exclude B: if start is 1, the forward pass finds C. With C excluded and start 2, the
        /// forward pass fails and the backward pass returns B. The result is default(T) only when
        /// every element equals exclude.
        /// </summary>
        public static T RandomItem<T>(this T[] items, T exclude)
        {
            if (items == null || items.Length == 0) return default(T);
            int start = UnityEngine.Random.Range(0, items.Length);
            for (int i = start; i < items.Length; i++)
            {
                if (!items[i].Equals(exclude))
                {
                    return items[i];
                }
            }
            for (int i = start; i >= 0; i--)
            {
                if (!items[i].Equals(exclude))
                {
                    return items[i];
                }
            }
            return default(T);
        }

        /// <summary>
        /// Walks the sequence in order and returns the first non-null GameObject whose name
        /// matches, ignoring case, or null when none does.
        /// </summary>
        public static GameObject FindByName(this IEnumerable<GameObject> enumerable, string name)
        {
            foreach (var item in enumerable)
            {
                if (item != null && string.Compare(item.name, name, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Applies the same case-insensitive match to the name of the GameObject the component sits
        /// on.
        /// </summary>
        public static T FindByName<T>(this IEnumerable<T> enumerable, string name) where T : Component
        {
            foreach (var item in enumerable)
            {
                if (item != null && string.Compare(item.gameObject.name, name, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike LINQ's LastOrDefault, a null array gives default(T) rather than throwing.
        /// </summary>
        public static T LastOrDefault<T>(this T[] array)
        {
            return (array != null && array.Length > 0) ? array[array.Length - 1] : default(T);
        }

        /// <summary>
        /// A negative index, an index past the end or a null array all give default(T).
        /// </summary>
        public static T ElementAtOrDefault<T>(this T[] coll, int index)
        {
            return (coll != null && index >= 0 && index < coll.Length) ? coll[index] : default(T);
        }

        /// <summary>
        /// Contains is a linear equality scan, so each call on a List costs O(n).
        /// </summary>
        public static void AddIfUnique<T>(this IList<T> list,T val)
        {
            if (!list.Contains(val))
            {
                list.Add(val);
            }
        }

        /// <summary>
        /// Matches are copied to a list before anything is removed, so the source isn't changed
        /// while Where enumerates it. Each Remove deletes the first equal element, so an item that
        /// matches twice is collected twice and both copies go.
        /// </summary>
        public static void Remove<T>(this IList<T> list, Func<T, bool> condition)
        {
            var removeTargets = list.Where(condition).ToList();

            foreach (var e in removeTargets)
            {
                list.Remove(e);
            }
        }

        /// <summary>
        /// Sorts a new List built from the sequence and leaves the source untouched. The selector
        /// runs on both sides of every comparison, so it is called many times per element.
        /// </summary>
        public static List<T> SortToList<T, TCompair>(this IEnumerable<T> list, Func<T, TCompair> compairSelector) where TCompair : IComparable<TCompair>
        {
            List<T> newList = new List<T>(list);
            newList.Sort((T a, T b) => compairSelector.Invoke(a).CompareTo(compairSelector.Invoke(b)));
            return newList;
        }

        /// <summary>
        /// Sorts in place and returns the same instance so calls can be chained.
        /// </summary>
        public static List<T> SortList<T, TCompair>(this List<T> list, Func<T, TCompair> compairSelector) where TCompair : IComparable<TCompair>
        {
            list.Sort((T a, T b) => compairSelector.Invoke(a).CompareTo(compairSelector.Invoke(b)));
            return list;
        }

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Any() stops after the first element, so a non-empty sequence is not walked in full.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> list)
        {
            return (list == null || !list.Any());
        }

        public static bool IsNullOrEmpty<T>(this T[] list)
        {
            return (list == null || list.Length == 0);
        }

        public static bool IsNullOrEmpty<T>(this IList<T> list)
        {
            return (list == null || list.Count == 0);
        }

        /// <summary>
        /// Keys are copied with ToList first, so removing entries inside the loop doesn't break the
        /// dictionary's enumeration.
        /// </summary>
        public static void RemoveByKey<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Func<TKey, bool> keyCondition)
        {
            foreach (var key in dictionary.Keys.ToList())
            {
                if (keyCondition.Invoke(key))
                {
                    dictionary.Remove(key);
                }
            }
        }
        
        /// <summary>
        /// Uses the same key copy, testing each key's current value.
        /// </summary>
        public static void RemoveByValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Func<TValue, bool> valueCondition)
        {
            foreach (var key in dictionary.Keys.ToList())
            {
                if (valueCondition.Invoke(dictionary[key]))
                {
                    dictionary.Remove(key);
                }
            }
        }

        /// <summary>
        /// Uses Add, so on a Dictionary a key that is already present throws ArgumentException, and
        /// the pairs added before it stay in place.
        /// </summary>
        public static void AddRange<TKey, TValue, T>(this IDictionary<TKey, TValue> dictionary, IEnumerable<T> pairs, Func<T, TKey> keySelecotor, Func<T, TValue> valueSelecotor)
        {
            foreach (var p in pairs)
            {
                dictionary.Add(keySelecotor.Invoke(p), valueSelecotor.Invoke(p));
            }
        }

        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            foreach (var p in pairs)
            {
                dictionary.Add(p.Key, p.Value);
            }
        }

        /// <summary>
        /// Builds each value from its key; a duplicate key throws just as in AddRange.
        /// </summary>
        public static void AddRangeByKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys, Func<TKey, TValue> valueSelector)
        {
            foreach (var p in keys)
            {
                dictionary.Add(p, valueSelector(p));
            }
        }

        /// <summary>
        /// Derives each key from its value; a duplicate key throws just as in AddRange.
        /// </summary>
        public static void AddRangeByValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TValue> values, Func<TValue, TKey> keySelector)
        {
            foreach (var p in values)
            {
                dictionary.Add(keySelector(p), p);
            }
        }

        /// <summary>
        /// Null keys are ignored silently instead of being passed to the dictionary; for value-type
        /// keys this check never matches. An existing key is overwritten and a new key is added.
        /// </summary>
        public static void AddOrSet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue val)
        {
            if (key == null)
                return;
            if (dictionary.ContainsKey(key))
                dictionary[key] = val;
            else
                dictionary.Add(key, val);
        }

        /// <summary>
        /// Goes through AddOrSet, so the last pair for a key wins and null keys are skipped.
        /// </summary>
        public static void AddOrSetRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary,IEnumerable<KeyValuePair<TKey,TValue>> pairs)
        {
            foreach(var p in pairs)
            {
                dictionary.AddOrSet(p.Key, p.Value);
            }
        }

        public static void AddOrSetRange<TKey, TValue, T>(this IDictionary<TKey, TValue> dictionary, IEnumerable<T> pairs, Func<T, TKey> keySelecotor, Func<T, TValue> valueSelecotor)
        {
            foreach (var p in pairs)
            {
                dictionary.AddOrSet(keySelecotor.Invoke(p), valueSelecotor.Invoke(p));
            }
        }

        public static void AddOrSetRangeByKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys, Func<TKey, TValue> valueSelector)
        {
            foreach (var p in keys)
            {
                dictionary.AddOrSet(p, valueSelector(p));
            }
        }

        public static void AddOrSetRangeByValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TValue> values, Func<TValue, TKey> keySelector)
        {
            foreach (var p in values)
            {
                dictionary.AddOrSet(keySelector(p), p);
            }
        }

        /// <summary>
        /// The copy is shallow: entries go into a new Dictionary, but reference-type values are
        /// shared with the source.
        /// </summary>
        public static Dictionary<TKey, TValue> Copy<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return new Dictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// Null elements are skipped and keys pass through AddOrSet, so a repeated key keeps its
        /// last value and null keys are dropped. Example: ["a1","a2","b1"] keyed by first character
        /// gives {a:"a2", b:"b1"}.
        /// </summary>
        public static Dictionary<TKey, TElement> ToUniqueDictionary<T, TKey, TElement>(this IEnumerable<T> list, Func<T, TKey> keySelector, Func<T, TElement> valueSelector)
        {
            Dictionary<TKey, TElement> dict = new Dictionary<TKey, TElement>();
            foreach (var e in list.Where(e => (e != null)))
            {
                var key = keySelector(e);
                dict.AddOrSet(key, valueSelector(e));
            }
            return dict;
        }

        public static Dictionary<TKey, T> ToUniqueDictionary<T, TKey>(this IEnumerable<T> list, Func<T, TKey> keySelector)
        {
            Dictionary<TKey, T> dict = new Dictionary<TKey, T>();
            foreach (var e in list.Where(e => (e != null)))
            {
                var key = keySelector(e);
                dict.AddOrSet(key, e);
            }
            return dict;
        }

        /// <summary>
        /// Null elements are skipped. Each key's list is created the first time the key is seen and
        /// keeps input order. Example: ["a1","b1","a2"] keyed by first character gives
        /// {a:["a1","a2"], b:["b1"]}.
        /// </summary>
        public static Dictionary<TKey, List<TElement>> ToGroupDictionary<T, TKey, TElement>(this IEnumerable<T> list, Func<T, TKey> keySelector, Func<T, TElement> elementSelector)
        {
            Dictionary<TKey, List<TElement>> dict = new Dictionary<TKey, List<TElement>>();
            foreach (var e in list.Where(e => (e != null)))
            {
                var key = keySelector(e);
                List<TElement> val;

                if (!dict.TryGetValue(key, out val))
                {
                    val = new List<TElement>();
                    dict.Add(key, val);
                }

                val.Add(elementSelector(e));
            }

            return dict;
        }

        /// <summary>
        /// Same grouping, but it stores the elements themselves.
        /// </summary>
        public static Dictionary<TKey, List<T>> ToGroupDictionary<T, TKey>(this IEnumerable<T> list, Func<T, TKey> keySelector)
        {
            Dictionary<TKey, List<T>> dict = new Dictionary<TKey, List<T>>();
            foreach (var e in list.Where(e => (e != null)))
            {
                var key = keySelector(e);
                List<T> val;

                if (!dict.TryGetValue(key, out val))
                {
                    val = new List<T>();
                    dict.Add(key, val);
                }

                val.Add(e);
            }

            return dict;
        }

        /// <summary>
        /// Appends to the key's list, first creating and registering an empty list if the key is
        /// new.
        /// </summary>
        public static void AddToGroupDictionary<TKey, TValue>(this Dictionary<TKey, List<TValue>> dict, TKey key, TValue value)
        {
            List<TValue> values;
            if (!dict.TryGetValue(key, out values))
            {
                values = new List<TValue>();
                dict.Add(key, values);
            }
            values.Add(value);
        }

        /// <summary>
        /// A null key returns defaultVal instead of reaching TryGetValue, which throws on a
        /// Dictionary for a null key.
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultVal = default(TValue))
        {
            TValue val;
            return (key != null && dictionary.TryGetValue(key, out val)) ? val : defaultVal;

        }

        /// <summary>
        /// An existing value wins and is returned; the given value is stored only when the key is
        /// missing.
        /// </summary>
        public static TValue GetOrSet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            TValue returnValue;

            if (dictionary.TryGetValue(key, out returnValue)) return returnValue;

            dictionary.Add(key, value);

            return value;
        }

        /// <summary>
        /// The factory runs only when the key is missing, so costly values aren't built for keys
        /// already present.
        /// </summary>
        public static TValue GetOrSet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> value)
        {
            TValue returnValue;

            if (dictionary.TryGetValue(key, out returnValue)) return returnValue;

            returnValue = value();

            dictionary.Add(key, returnValue);

            return returnValue;
        }

        /// <summary>
        /// Returns the element after the first match of now, wrapping to the first element when now
        /// is last. Example with [A,B,C]: B gives C, and C gives A. If now is absent, the result is
        /// default(T).
        /// </summary>
        public static T GetNext<T>(this IEnumerable<T> list, T now)
        {
            bool nextFlag = false;
            
            foreach (var item in list)
            {
                if (nextFlag)
                {
                    return item;
                }

                if (item.Equals(now))
                {
                    nextFlag = true;
                }
            }

            return (nextFlag ? list.FirstOrDefault() : default(T));
        }

        /// <summary>
        /// prev starts as the last element, so a match at the start wraps around. Example with
        /// [A,B,C]: A gives C, and B gives A. If now is absent, the result is default(T). The
        /// sequence is enumerated twice.
        /// </summary>
        public static T GetPrev<T>(this IEnumerable<T> list, T now)
        {
            T prev = list.LastOrDefault();
            foreach (var item in list)
            {
                if (item.Equals(now))
                {
                    return prev;
                }

                prev = item;
            }

            return default(T);
        }

        /// <summary>
        /// Example: [1,2,3] gives "{1, 2, 3}", and an empty sequence gives "{}".
        /// </summary>
        public static string PrintAll<T>(this IEnumerable<T> list)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("{");
            bool first = true;
            foreach (var item in list)
            {
                if (first) first = false;
                else sb.Append(", ");
                sb.Append(item.ToString());
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
