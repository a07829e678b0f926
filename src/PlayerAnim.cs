/*
 * Caches Animator state-name hashes in static ints, so states can compare the current or previous
 * animation and crossfade by hash. The enums supply the integer values that PlayerState writes to
 * the Animator's type parameters. Every hash stays 0 until SetAnimationHashes runs, which
 * Player.Awake does.
 */
using UnityEngine;

public class PlayerAnim : MonoBehaviour
{
	/// <summary>
	/// Values are sent through SetInteger, so their order must match the conditions in the Animator
	/// controller. None, equal to 0, means the mode is inactive.
	/// </summary>
	public	enum Crouch
	{
		None = 0,
		Idle,
		CrawlIdle,
		Crawl,
	}

	public	enum HandHover
	{
		None = 0,
		Switch,
		PushPull,
	}

	public	enum LadderClimb
	{
		None = 0,
		Idle,
		Up,
		Down,
	}

	public	enum LedgeClimb
	{
		None = 0,
		Catch,
		Idle,
		Up,
		Right,
		Left,
	}

	// ------------------------------

	public	static int		WALK_FORWARD			= 0;
	public	static int		RUN_BLEND				= 0;
	public	static int		ALOFT					= 0;
	public	static int		CROUCH_IDLE				= 0;
	public	static int		CRAWL_IDLE				= 0;
	public	static int		CRAWL					= 0;
	public  static int		SWITCH_DOWN				= 0;
	
	public	static int		LADDER_CLIMB_IDLE		= 0;
	public	static int		LADDER_CLIMB_UP			= 0;
	public	static int		LADDER_CLIMB_DOWN		= 0;

	public	static int		HAND_HOVER				= 0;
	public	static int		PUSH_IDLE				= 0;
	public	static int		PUSH					= 0;
	public	static int		PULL					= 0;

	public	static int		LEDGE_CLIMB_CATCH		= 0;
	public	static int		LEDGE_CLIMB_IDLE		= 0;
	public	static int		LEDGE_CLIMB_UP			= 0;
	public	static int		LEDGE_CLIMB_SHIMMY_RIGHT= 0;
	public	static int		LEDGE_CLIMB_SHIMMY_LEFT	= 0;

	public	static bool		ClimbMask				= false;

	public	static int		IDLE					= 0;

	/// <summary>
	/// Each name is a layer-qualified state path. PlayerStateAction compares SWITCH_DOWN against
	/// the previous animation and crossfades to it.
	/// </summary>
	public static void SetAnimationHashes()
	{
		IDLE						= Animator.StringToHash("Base.Idle");
		WALK_FORWARD				= Animator.StringToHash("Move.Walk");
		RUN_BLEND					= Animator.StringToHash("Move.RunBlend");
		ALOFT						= Animator.StringToHash("Move.Aloft");
		CROUCH_IDLE					= Animator.StringToHash("Crouch.CrouchIdle");
		CRAWL_IDLE					= Animator.StringToHash("Crouch.CrawlIdle");
		CRAWL						= Animator.StringToHash("Crouch.Crawl");
		SWITCH_DOWN					= Animator.StringToHash("Base.SwitchDown");
		LADDER_CLIMB_IDLE			= Animator.StringToHash("Ladder.ClimbIdle");
		LADDER_CLIMB_UP				= Animator.StringToHash("Ladder.ClimbUp");
		LADDER_CLIMB_DOWN			= Animator.StringToHash("Ladder.ClimbDown");
		HAND_HOVER					= Animator.StringToHash("Mask.HandHover");
		PUSH_IDLE					= Animator.StringToHash("PushPull.PushIdle");
		PUSH						= Animator.StringToHash("PushPull.Push");
		PULL						= Animator.StringToHash("PushPull.Pull");
		LEDGE_CLIMB_CATCH			= Animator.StringToHash("Ledge.ClimbCatch");
		LEDGE_CLIMB_IDLE			= Animator.StringToHash("Ledge.ClimbIdle");
		LEDGE_CLIMB_UP				= Animator.StringToHash("Ledge.ClimbUp");
		LEDGE_CLIMB_SHIMMY_RIGHT	= Animator.StringToHash("Ledge.ClimbShimmyRight");
		LEDGE_CLIMB_SHIMMY_LEFT		= Animator.StringToHash("Ledge.ClimbShimmyLeft");
	}
}
