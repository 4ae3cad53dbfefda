/*
 * Rewrites a few LINQ operators as extension methods with plain foreach loops. Cast, Where, Select
 * and SelectNotNull are lazy iterators that run only as their result is enumerated; the others run
 * at once. The predicate form of FirstOrDefault and both Contains overloads are built on Where and
 * Any.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Vellatix
{
	public static class ClrUnityUtils
	{
		public static IEnumerable<T> Cast<T>(this IEnumerable source)
		{
			foreach (var item in source)
			{
				// An item of another type throws InvalidCastException at the moment it is reached,
				// not when Cast is called.
				yield return (T)item;
			}
		}

		public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (var item in source)
			{
				if (predicate(item)) yield return item;
			}
		}

		public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
		{
			foreach (var item in source)
			{
				yield return selector(item);
			}
		}

		public static IEnumerable<T> SelectNotNull<T>(this IEnumerable<T> source)
		{
			// For value types the null test is never true, so every item passes.
			return Where(source, item => item != null);
		}

		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source)
			{
				action(item);
			}
		}

		public static T First<T>(this IEnumerable<T> source)
		{
			foreach (var item in source)
			{
				return item;
			}
			// An empty sequence throws instead of giving a default value.
			throw new InvalidOperationException("Sequence contains no elements");
		}

		public static T FirstOrDefault<T>(this IEnumerable<T> source)
		{
			foreach (var item in source)
			{
				return item;
			}
			return default(T);
		}

		public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			return FirstOrDefault(Where(source, predicate));
		}

		public static T LastOrDefault<T>(this IList<T> source)
		{
			// Reads by index without enumerating, and an empty list gives default(T).
			return source.Count > 0 ? source[source.Count - 1] : default(T);
		}

		public static int Count<T>(this IEnumerable<T> source)
		{
			int count = 0;
			foreach (var item in source)
			{
				count++;
			}
			return count;
		}

		public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (var item in source)
			{
				if (predicate(item)) return true;
			}
			return false;
		}

		public static bool Contains<T>(this IEnumerable<T> source, T value)
		{
			return Any(source, item => EqualityComparer<T>.Default.Equals(item, value));
		}

		/// <summary>
		/// True if any one of the values is in source. For example, source {1,2} with values {3,2}
		/// gives true, and empty values gives false.
		/// </summary>
		public static bool Contains<T>(this IEnumerable<T> source, IEnumerable<T> values)
		{
			return Any(values, value => Contains(source, value));
		}

		public static T[] ToArray<T>(this IEnumerable<T> source)
		{
			// The sequence is copied into a List first, then into an array.
			return new List<T>(source).ToArray();
		}

		public static List<T> ToList<T>(this IEnumerable<T> source)
		{
			return new List<T>(source);
		}
	}
}
