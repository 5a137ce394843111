/*
 * Marker component: GetAggregateSpriteBounds skips sprites on objects carrying it.
 */
using UnityEngine;
namespace Assets.Scripts.Helpers
{
    public class IgnoreSpriteAggregate : MonoBehaviour
    {
      
    }
}
