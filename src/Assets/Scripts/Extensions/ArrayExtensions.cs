/*
 * Array helpers. Populate writes one value into every slot, so reference types share one instance.
 * To2DVector copies a Vector3 array into a new Vector2 array of equal length and drops z.
 */
using UnityEngine;

namespace Assets.Scripts.Extensions
{
	public static class ArrayExtensions
	{
		public static void Populate<T>(this T[] arr, T value )
		{
			for (int i = 0; i < arr.Length; i++)
			{
				arr[i] = value;
			}
		}
		
		public static UnityEngine.Vector2[] To2DVector(this UnityEngine.Vector3[] arr)
		{
			UnityEngine.Vector2[] vector = new UnityEngine.Vector2[arr.Length];
			for (int i = 0; i < arr.Length; i++)
			{
				vector[i] = new Vector2(arr[i].x, arr[i].y);
			}
			
			return vector;
		}
	}
}
