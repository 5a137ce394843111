/*
 * Waits two seconds after start, then moves the object upward for about one second and destroys
 * it.
 */
using UnityEngine;
using System.Collections;

namespace Assets.Scripts.Misc
{
	public class WarningSplat : MonoBehaviour {

		void Start () {
		    StartCoroutine(Show());
		}		

		IEnumerator Show() {
			yield return new WaitForSeconds(2f);
			float amt = 0f;
			// Summing frame deltas ends the loop after roughly one second, so the object rises
			// about one unit.
			while (amt < 1f) {
				amt += Time.deltaTime;
				transform.Translate (new Vector3 (0, 1f*Time.deltaTime, 0));
				yield return null;
			}
			Destroy (gameObject);
		}
	}
}
