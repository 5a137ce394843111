using UnityEngine;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// The hub's slot for the GameUp service; nothing in the game calls it.
    /// </summary>
    public class GameUpManager : MonoBehaviour
    {
    }
}
