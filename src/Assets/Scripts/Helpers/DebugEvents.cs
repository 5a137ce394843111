/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers
{
    public class DebugEvents : MonoBehaviour
    {
     
    }
}
