// Stand-in for the VoxelBusters native plugins: type declarations only, as the demo scripts use
// nothing more.
using UnityEngine;

namespace VoxelBusters.Utility
{
	public class GUIScrollView : MonoBehaviour { }
}

namespace VoxelBusters.NativePlugins
{
	public class AddressBookContact { }
}

namespace VoxelBusters.NativePlugins.Demo
{
	public class NPDisabledFeatureDemo : MonoBehaviour { }
}
