/*
 * Places and orients a first-person camera from the player's head, look input and animation state.
 * Start detaches the camera and records a level facing as the origin. Each Update turns look input
 * into yaw and pitch angles applied on top of a smoothed origin rotation. One of three paths then
 * runs: while dead the camera copies HeadObj's pose, in states without anchor offsets it chases
 * the head position, and in anchored states it sits at a height and forward offset from the player
 * root that depend on the state. The public Setup and Reset methods let other code re-base the
 * origin.
 */
using UnityEngine;

public class CameraPlayer : MonoBehaviour
{
	#region properties
	
	public Player Player;
	public GameObject HeadObj;
	
	public bool ClampHorzAngle;
	public float ClampHorzMin;
	public float ClampHorzMax;
	
	public bool ClampVertAngle;
	public float ClampVertMin;
	public float ClampVertMax;
	
	/// <summary>
	/// mRotVertAngle is applied as yaw around world up and mRotHorzAngle as pitch around left, both
	/// in degrees relative to the origin rotation.
	/// </summary>
	protected float mRotHorzAngle;
	protected float mRotVertAngle;
	
	public float StandHeight;
	public float CrouchHeight;
	public float CrawlHeight;
	public float LadderClimbHeight;
	public float PushPullHeight;
	
	/// <summary>
	/// mTargetHeight is chosen by state, and mOffsetHeight eases toward it so a state change does
	/// not snap the camera.
	/// </summary>
	protected float mTargetHeight;
	protected float mOffsetHeight;
	
	protected float mTargetForward;
	protected float mOffsetForward;
	
	public float HeadBobCoef = 0.1f;
	public float HeadXZSmoother = 2.0f;
	public float RotationSensitivity = 100.0f;
	public float RotationSmoother = 30.0f;
	
	protected bool mCanInput = true;
	
	protected float mOriginSmootherCoef = 1.0f;
	
	protected Vector3 mOriginDir = Vector3.forward;
	protected Quaternion mOriDirQuat = Quaternion.identity;
	
	#endregion
	#region enum
	#endregion
	#region accessors
	
	public bool CanInput
	{
		get { return mCanInput; }
		set { mCanInput = value; }
	}
	
	public float OriginSmootherCoef
	{
		get{ return mOriginSmootherCoef; }
		set { mOriginSmootherCoef = value; }
	}
	
	public Vector3 OriginDir
	{
		get { return mOriginDir; }
	}
	
	#endregion
	#region virtual functions
	
	protected void Awake()
	{
		if( Player == null )
		{
			Debug.Log("Player == null!");			
		}
		
		if( HeadObj == null )
		{
			Debug.Log("HeadObj == null!");	
		}
	}
	
	protected void Start()
	{
		// Once unparented, the player's own movement no longer carries the camera; Update moves it
		// explicitly.
		this.transform.parent = null;
		this.transform.position = HeadObj.transform.position;
		
		UpdateOriginDir(this.transform.forward, true);
		
		mOriDirQuat = Quaternion.LookRotation(mOriginDir);

		mTargetHeight = StandHeight;
		mOffsetHeight = StandHeight;
	}
	
	protected void Update()
	{
		if( Player == null )
		{
			return;
		}
		if( HeadObj == null )
		{
			return;
		}
		
		if (mCanInput)
		{
			mRotVertAngle += InputController.RightHorizontal * RotationSensitivity * Time.deltaTime;
			mRotHorzAngle -= InputController.RightVertical * RotationSensitivity * Time.deltaTime;
			
			if (ClampHorzAngle) { mRotHorzAngle = Mathf.Clamp(mRotHorzAngle, ClampHorzMin, ClampHorzMax); }
			if (ClampVertAngle) { mRotVertAngle = Mathf.Clamp(mRotVertAngle, ClampVertMin, ClampVertMax); }
			
			// After the optional clamps, pitch is still held within -90 to 90 so the view cannot
			// flip over.
			mRotHorzAngle = Mathf.Clamp(mRotHorzAngle, -90, 90);
		}
		
		mOriginDir.Normalize();
		
		// Quaternion.Lerp clamps its factor at 1. At 60 frames per second with coefficient 1 the
		// factor is 6, so the origin snaps; only coefficients below about 0.17 give a visible
		// ease.
		mOriDirQuat = Quaternion.Lerp(mOriDirQuat, Quaternion.LookRotation(mOriginDir), Time.deltaTime * 360 * mOriginSmootherCoef);
		
		Quaternion curRot = mOriDirQuat;
		curRot *= Quaternion.AngleAxis(mRotVertAngle, Vector3.up);
		curRot *= Quaternion.AngleAxis(mRotHorzAngle, Vector3.left);
		
		if( Player.IsDead )
		{
			this.transform.position = Vector3.Lerp(this.transform.position, GetHeadPosition(), Time.deltaTime * 10.0f);
			this.transform.rotation = Quaternion.RotateTowards(this.transform.rotation, HeadObj.transform.rotation, Time.deltaTime * 180.0f);
		}
		else if(!UseAnchorOffsets())
		{
			this.transform.position = Vector3.Lerp(this.transform.position, GetHeadPosition(), Time.deltaTime * 50);
			this.transform.rotation = Quaternion.RotateTowards(this.transform.rotation, curRot, Time.deltaTime * 360 * 2);
		}
		else
		{
			bool useAnimSmoother = false;
			
			// During a blend between two different states the damping rises from 10 to 100, so the
			// height and forward offsets settle almost at once.
			if( Player.Animator.IsInTransition(0) && Player.CurAnimState.nameHash != Player.NextAnimState.nameHash && Player.NextAnimState.nameHash != 0)
			{
				useAnimSmoother = true;
			}
			
			float dampCoef = 10.0f;
			if( useAnimSmoother )
			{
				dampCoef = 100.0f;
			}

			
			mTargetHeight = GetOffsetHeight();		
			mOffsetHeight = Mathf.Lerp(mOffsetHeight, mTargetHeight, Time.deltaTime * dampCoef);
			
			mTargetForward = GetOffsetForward();		
			mOffsetForward = Mathf.Lerp(mOffsetForward, mTargetForward, Time.deltaTime * dampCoef);
			
			Vector3 targetPos = Player.transform.position;
			targetPos.y += mOffsetHeight;
			
			Vector3 headPos = GetHeadPosition();
			Vector3 dir = (headPos - targetPos);
			dir.y = 0;
			dir.Normalize();
			
			// The camera sits mOffsetHeight above the player root, pushed mOffsetForward toward
			// the head in the horizontal plane: 0.5 in push-pull, 0.1 otherwise.
			Vector3 newPos = targetPos + dir * mOffsetForward;
			
			float headDampCoef = 15.0f;
			if(Player.InpMag > 0)
			{
				headDampCoef = 20.0f;
			}
			this.transform.position = Vector3.Lerp(this.transform.position, newPos, Time.deltaTime * headDampCoef);
			this.transform.rotation = Quaternion.Lerp(this.transform.rotation, curRot, Time.deltaTime * RotationSmoother);
		}
	}
	
	protected void OnDrawGizmos ()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		
		Gizmos.color = Color.red;
		Vector3 direction = transform.rotation * Vector3.forward;
		Gizmos.DrawLine (this.transform.position, this.transform.position + direction);
	}
	
	#endregion
	#region unity functions
	
	/// <summary>
	/// A zero direction is ignored, which keeps the current origin. With level set, the origin is
	/// flattened onto the horizontal plane.
	/// </summary>
	public void UpdateOriginDir(Vector3 direction, bool level = true)
	{
		if( direction == Vector3.zero ) { return; }
		
		mOriginDir = direction;
		
		if(level)
		{
			mOriginDir.y = 0;
			mOriginDir.Normalize();
		}
	}
	
	/// <summary>
	/// When level, the origin becomes the flattened direction and the pitch becomes the angle lost
	/// by flattening, negative when pointing down. For example, (0,-1,1) flattens to (0,0,1) and
	/// gives -45. Otherwise the origin takes the raw direction, the smoothed rotation jumps to the
	/// camera's current rotation, and both angles reset to zero.
	/// </summary>
	public void SetupOriginDirForAction(Vector3 direction, bool level = true)
	{
		if( direction == Vector3.zero ) { return; }
		
		if(level)
		{
			UpdateOriginDir(direction);
			
			mRotHorzAngle = Vector3.Angle(mOriginDir, direction);
			
			if( direction.y < 0 )
			{
				mRotHorzAngle = -mRotHorzAngle;
			}
			
			mRotVertAngle = 0;
		}
		else
		{
			mOriginDir = direction;
			mOriDirQuat = this.transform.rotation;
			
			mRotHorzAngle = 0;
			mRotVertAngle = 0;
		}
	}
	
	/// <summary>
	/// Flattens the camera's current forward the same way as SetupOriginDirForAction, but keeps the
	/// yaw angle.
	/// </summary>
	public void ResetOriginDirForAction()
	{
		Vector3 directionLevel = this.transform.forward;
		
		mOriginDir = directionLevel;
		mOriginDir.y = 0;
		mOriginDir.Normalize();
		
		mRotHorzAngle = Vector3.Angle(mOriginDir, directionLevel);
		
		if( directionLevel.y < 0 )
		{
			mRotHorzAngle = -mRotHorzAngle;
		}
	}
	
	/// <summary>
	/// The turn from the old flattened origin to the new one, measured about world up by
	/// Utils.AngleAroundAxis, is taken off the yaw angle.
	/// </summary>
	public void SetupOriginDirForPlatform( Vector3 direction )
	{
		if( direction == Vector3.zero ) { return; }
		
		Vector3 prevDir = mOriginDir;
		
		UpdateOriginDir(direction);
		
		float diff = Utils.AngleAroundAxis(prevDir, mOriginDir, Vector3.up);
		
		mRotVertAngle -= diff;
	}
	
	protected bool UseAnchorOffsets()
	{
		if(UseAnchorOffsets(Player.CurAnimState.nameHash))
		{
			return true;
		}
		
		// Zero means there is no next state.
		if(Player.NextAnimState.nameHash != 0 && UseAnchorOffsets(Player.NextAnimState.nameHash))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Idle, walk, run and aloft count only while PlayerState.mAnimRunLand is zero; push, pull,
	/// switch-down, crouch, crawl and ladder states always count.
	/// </summary>
	protected bool UseAnchorOffsets(int nameHash)
	{
		if( nameHash == PlayerAnim.IDLE || nameHash == PlayerAnim.WALK_FORWARD || nameHash == PlayerAnim.RUN_BLEND || nameHash == PlayerAnim.ALOFT )
		{
			if(PlayerState.mAnimRunLand == 0)
			{
				return true;
			}
		}
		else if( nameHash == PlayerAnim.PUSH_IDLE || nameHash == PlayerAnim.PUSH || nameHash == PlayerAnim.PULL)
		{
			return true;
		}
		else if( nameHash == PlayerAnim.SWITCH_DOWN)
		{
			return true;
		}
		else if( nameHash == PlayerAnim.CROUCH_IDLE || nameHash == PlayerAnim.CRAWL_IDLE || nameHash == PlayerAnim.CRAWL )
		{
			return true;
		}
		else if( nameHash == PlayerAnim.LADDER_CLIMB_IDLE || nameHash == PlayerAnim.LADDER_CLIMB_UP || nameHash == PlayerAnim.LADDER_CLIMB_DOWN)
		{
			return true;
		}
	
		return false;
	}
	
	/// <summary>
	/// Crouch gives crawl height when the current clip is crawl or crawl idle; unlisted states fall
	/// back to StandHeight.
	/// </summary>
	protected float GetOffsetHeight()
	{
		if( Player.GetStateType() == Player.State.Stand )
		{
			return StandHeight;
		}
		else if( Player.GetStateType() == Player.State.Move )
		{
			return StandHeight;
		}
		else if( Player.GetStateType() == Player.State.Crouch )
		{
			if( Player.CurAnimState.nameHash == PlayerAnim.CRAWL_IDLE || Player.CurAnimState.nameHash == PlayerAnim.CRAWL )
			{
				return CrawlHeight;
			}
			
			return CrouchHeight;
		}
		else if( Player.GetStateType() == Player.State.LadderClimb )
		{
			return LadderClimbHeight;
		}
		else if( Player.GetStateType() == Player.State.PushPull )
		{
			return PushPullHeight;
		}
		
		return StandHeight;
	}
	
	protected float GetOffsetForward()
	{
		if( Player.GetStateType() == Player.State.PushPull )
		{
			return 0.5f;
		}
		
		return 0.1f;
	}
	
	protected Vector3 GetHeadPosition()
	{
		Vector3 headPos = HeadObj.transform.position;
		
		// During a ledge climb the point is moved 0.1 back along the player's facing.
		if( Player.GetStateType() == Player.State.LedgeClimb )
		{
			headPos -= Player.Instance.transform.forward * 0.1f;
		}
		
		return headPos;
	}
	
	#endregion
}
