/// <summary>
/// Holds the enums whose values BoyState sends as animator integers, and the hashes of animator
/// state names, which stay 0 until SetAnimationHashes runs from Boy.Awake.
/// </summary>
public class BoyAnim
{
    public enum Idle
    {
        None = 0,
        Teddy,
    }

    public enum Sleep
    {
        None = 0,
        Normal,
        Teddy,
        Cuddle,
    }

    public enum Walk
    {
        None = 0,
        Normal,
        Teddy,
        Hold,
    }

    public static int IDLE = 0;
    public static int WALK = 0;
    public static int WALK_TEDDY = 0;
    public static int SLEEP = 0;
    public static int SLEEP_TEDDY = 0;


    public static void SetAnimationHashes()
    {
        // Each name is a layer-qualified state path, hashed the same way as the nameHash values
        // Actor reads from the animator.
        IDLE = UnityEngine.Animator.StringToHash("Base.Idle");
        WALK = UnityEngine.Animator.StringToHash("Move.Walk");
        WALK_TEDDY = UnityEngine.Animator.StringToHash("Move.WalkTeddy");
        SLEEP = UnityEngine.Animator.StringToHash("Sleep.Sleep");
        SLEEP_TEDDY = UnityEngine.Animator.StringToHash("Sleep.SleepTeddy");
    }
}
