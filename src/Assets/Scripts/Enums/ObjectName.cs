/*
 * Object names numbered in blocks that start at GroupType values: the Rope block at 0, Path at 10
 * and Wall at 20.
 */
namespace Assets.Scripts.Enums
{
    public enum ObjectName
    {
        /// <summary>
        /// RopeAnchor and Rope follow as 1 and 2.
        /// </summary>
        RopeGroup = GroupType.Rope,
        RopeAnchor,
        Rope,

        PathGroup = GroupType.Path,
        Path,

        WallGroup = GroupType.Wall,
        Splat_Wall,
        WallAnchor,
        Wall,

        /// <summary>
        /// Counting continues after Wall (23): Splat_BG is 24, and the list ends with Poster at 43.
        /// </summary>
        Splat_BG,

        Balloons,
        Blender,
        Blob,
        Conveyor,
        ConveyorPins,
        Fan,
        Lever,
        PaintGun,
        Pipe,
        Razor,
        Saw,
        Seesaw,
        Spike,
        Sponge,
        SprayPaint,
        Trampoline,
        Goal,
        Star,
        Poster
    }
}
