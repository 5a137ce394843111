/*
 * Helpers over Unity PlayerPrefs for stored ints and floats. A missing key reads as zero, so
 * SetIfLarger writes a new key only for a value above zero, and IncreaseByOne turns a missing key
 * into 1.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers {
    public static class PlayerPrefsHelper {
        public static void SetIfLarger(string key, int value)
        {
            if (PlayerPrefs.GetInt(key) < value)
            {
                PlayerPrefs.SetInt(key,value);
            }
        }

        public static void IncreaseByOne(string key)
        {
            PlayerPrefs.SetInt(key,PlayerPrefs.GetInt(key)+1);
        }

        /// <summary>
        /// Writes and returns value only when the key is absent; otherwise returns the stored int.
        /// </summary>
        public static int CreateIfRequired(string key, int value)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.SetInt(key,value);
                return value;
            }
            else
            {
                return PlayerPrefs.GetInt(key);
            }
        }
        public static void SetIfLarger(string key, float value)
        {
            if (PlayerPrefs.GetFloat(key) < value)
            {
                PlayerPrefs.SetFloat(key, value);
            }
        }
    }
}
