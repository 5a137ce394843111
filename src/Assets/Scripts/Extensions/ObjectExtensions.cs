/*
 * Collection helpers. CreateAndPopulateArray builds an array holding one item in every slot. The
 * FirstIndexMatch and LastIndexMatch overloads return the position of the first or last element
 * meeting a condition, or -1 when none does.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Extensions
{
	public static class ObjectExtensions
	{
		public static T[] CreateAndPopulateArray<T>(this T item, int amount)
		{
			// A negative amount makes the array creation throw an OverflowException.
			T[] arr = new T[amount];
			arr.Populate(item);

			return arr;
		}

		public static int FirstIndexMatch<TItem>(this IEnumerable<TItem> items, Func<TItem, bool> matchCondition)
		{
			int index = 0;
			foreach (var item in items)
			{
				if (matchCondition(item))
				{
					return index;
				}
				index++;
			}

			return -1;
		}
		
		/// <summary>
		/// A general sequence cannot be read backward, so this walks all of it and keeps the latest
		/// hit. Example: a, b, a with a match on a gives 2.
		/// </summary>
		public static int LastIndexMatch<TItem>(this IEnumerable<TItem> items, Func<TItem, bool> matchCondition)
		{
			int index = 0;
			int lastIndex = -1;
			foreach (var item in items)
			{
				if (matchCondition(item))
				{
					lastIndex = index;
				}
				index++;
			}

			return lastIndex;
		}
		
		/// <summary>
		/// Overload resolution picks these array versions over the IEnumerable ones for arrays.
		/// </summary>
		public static int FirstIndexMatch<TItem>(this TItem[] items, Func<TItem, bool> matchCondition)
		{
			for (int i = 0; i < items.Length; i++)
			{
				if (matchCondition(items[i]))
				{
					return i;
				}
			}
			
			return -1;
		}
		
		public static int LastIndexMatch<TItem>(this TItem[] items, Func<TItem, bool> matchCondition)
		{
			// Scans from the end and stops at the first hit, so it can return without reading the
			// whole array.
			for (int i = items.Length - 1; i >= 0; i--)
			{
				if (matchCondition(items[i]))
				{
					return i;
				}
			}
			
			return -1;
		}
	}
}
