/*
 * Declares an empty network-connectivity demo that adds nothing to its base.
 */
namespace VoxelBusters.NativePlugins.Demo
{
    public class NetworkConnectivityDemo : NPDisabledFeatureDemo
	{
	}
}
