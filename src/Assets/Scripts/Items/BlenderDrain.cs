using UnityEngine;

namespace Assets.Scripts.Items
{
    /// <summary>
    /// Sits on the blender's drain: the drain animation's frame events reach the scripts on the
    /// drain's own object, and this hands them on to its blender.
    /// </summary>
    public class BlenderDrain : MonoBehaviour
    {
        public void SetDrainFrame(int frameNumber)
        {
            GetComponentInParent<Blender>().SetDrainFrame(frameNumber);
        }
    }
}
