/*
 * Thirteen animation states, implicitly numbered 0 (Idle) to 12 (CatchRope); inserting a member
 * shifts every later value.
 */
namespace Assets.Scripts.Enums
{
    public enum BlobAnimationState
    {
        Idle,
        Walk,
        Stretch,
        Fly,
        Bounce,
        BlenderSpawn,
        LandOnRope,
        Fly_Up,
        Fly_UpsideCurve,
        Fly_Apex,
        Fly_DownsideCurve,
        Fly_Down,
        CatchRope
    }
}
