/*
 * Runs the player character as a state machine built on Actor. Awake registers the static instance
 * and the animation hashes. Start moves the player to a saved checkpoint, fills mActorStates with
 * one state object per State value and enters Stand. Each Update reads the left stick, turns it
 * into a flat direction relative to the camera, regenerates health and counts down the ledge
 * timer, then calls base.Update and moves the ground helper onto the current ground collider.
 * Trigger scripts call the SetNear… and On…Trigger methods to record nearby ladders, ledges,
 * switches and movable objects, and the state objects query the Can… methods and read those
 * objects through the properties.
 */
using UnityEngine;

[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(Rigidbody))]
public class Player : Actor
{
	/// <summary>
	/// The values are cast to int to index mActorStates and are returned by each state's GetState.
	/// None is what GetStateType reports while no state is active.
	/// </summary>
	public enum State
	{
		None = 0,
		Stand,					// 카메라 안쓰는 애니메이션
		Move,					
		Crouch,					// 응그..
		LadderClimb,			// 사다리
		LedgeClimb,				// 낭떨어지
		Action,					// 그냥 animation
		PushPull,
		Max,
	}

	// ------------------------------

	public CameraPlayer				CameraPlayer;
	public PlayerGroundHelper		PlayerGroundHelper;

	// ------------------------------

	protected float					mInpMag							= 0.0f;				// 조이스틱의 세기

	// ------------------------------

	protected bool					mNearLadderObject				= false;			// 사다리에 가까이 있는지
	protected LadderObject			mLadderObject					= null;				// 사다리

	protected LedgeObject			mLedgeObject					= null;				// 낭떨어지		
	protected LedgeTrigger			mLedgeTrigger					= null;				// 자신과 가까운 트리거	
	/// <summary>
	/// StartLedgeExitTimer sets this to one second and Update counts it down to zero. CanLedgeClimb
	/// refuses while it is above zero, so the player cannot grab a ledge again straight after
	/// letting go.
	/// </summary>
	protected float					mLedgeExitTimer					= 0.0f;				// 낭떨어지에서 나간 후 다시 등반할 수 있을 때까지의 시간

	protected MovableObject			mMovableObject					= null;				// 움직이는 오브젝트

	protected bool					mNearActionTrigger				= false;			// 스위치 트리거 가까히 있는지
	protected ActionableObject		mNearActionObj					= null;				// 스위치
	protected Transform				mNearActionTransform			= null;				// 스위치의 트리거	
	protected ActionableObject		mLookActionObj					= null;				// 현재 액션이 가능한 스위치

	// ------------------------------

	public AudioClip FootstepSFX;
	public AudioClip JumpSFX;
	public AudioClip LandSFX;
	public AudioClip ClimbEnterSFX;
	public AudioClip ClimbExitSFX;
	public AudioClip ClimbSFX;
	public AudioClip CrawlSFX;
	public AudioClip CrouchSFX;
	public AudioClip LedgeGrabSFX;
	public AudioClip LedgePullSFX;

	// ------------------------------

	public float WalkSpeedMax			= 2.5f;
	public float RunSpeedMax			= 5.0f;
	public float CrawlSpeedMax			= 2.5f;
	public float PushPullSpeedMax		= 4.0f;

	public float Acceleration            = 1.5f;
	public float JumpPowerForward        = 40f;
	public float JumpPowerUp             = 40f;

	public float CrouchCollHeight		= 1.3f;
	public float CrawlCollHeight		= 0.8f;

	public float RegenTime              = 5f;

	// ------------------------------

	protected float		mHealth			= 1.0f;

	public float MinFallHeight = 3.0f;
	public float MaxFallHeight = 5.0f;

	// ------------------------------

	static protected Player mInstance		= null;

	/// <summary>
	/// Stick X goes into x and stick Y into z, with y always zero, so the vector lies in the ground
	/// plane before the camera rotation is applied.
	/// </summary>
	protected Vector3 mInpDirection			= Vector3.zero;		// 입력받은 값

	/// <summary>
	/// OnSwitchTrigger and OnMovableObjectTrigger copy the target pose into this object before
	/// entering Action, and PlayerStateAction.OnDidStart lerps the player to it.
	/// </summary>
	protected ActionTransform mCurActionTransform	= new ActionTransform();

	/// <summary>
	/// Holds the last hit from the raycast in FindLookActionObject. When nothing is hit, it keeps
	/// whatever Physics.Raycast wrote into it.
	/// </summary>
	protected RaycastHit		mRayHitAction	= new RaycastHit();

	// ------------------------------

	public void OnSwitchTrigger(Switch_Mover switchMover)
	{
		// The state check stops a trigger that fires during an action from restarting that action.
		if(GetStateType() != State.Action && switchMover.CanActivate())
		{
			mCurActionTransform.CopyFromTransform(switchMover.animTransform);
			SetState(State.Action);
			PlayerStateAction playerActionState = (PlayerStateAction)mActorStates[(int)State.Action];
			playerActionState.ActionType = PlayerStateAction.Type.Switch;
		}
	}

	/// <summary>
	/// A disable call only returns the player to Stand if it is in PushPull, and mMovableObject is
	/// left set.
	/// </summary>
	public void OnMovableObjectTrigger(MovableObject movableObject, bool enable)
	{
		if(enable)
		{
			if(GetStateType() != State.Action && movableObject.CanAction() && movableObject.CurrentAnimTransform != null)
			{
				mMovableObject = movableObject;
				mCurActionTransform.CopyFromTransform(mMovableObject.CurrentAnimTransform);
				SetState(State.Action);
				PlayerStateAction playerActionState = (PlayerStateAction)mActorStates[(int)State.Action];
				playerActionState.ActionType = PlayerStateAction.Type.PushPull;
			}
		}
		else
		{
			if(GetStateType() == State.PushPull)
			{
				SetState(State.Stand);
			}
		}
	}

	// ------------------------------

	protected float Health
	{
		get {return (mHealth);}
	}

	public Vector3 InpDirection
	{
		get {return (mInpDirection);}
	}

	public float InpMag
	{
		get {return (mInpMag);}
	}

	public LadderObject LadderObject
	{
		get {return (mLadderObject);}
	}

	public LedgeObject LedgeObject
	{
		get {return (mLedgeObject);}
	}

	public LedgeTrigger LedgeTrigger
	{
		get {return (mLedgeTrigger);}
	}

	public MovableObject MovableObject
	{
		get {return (mMovableObject);}
	}

	public ActionableObject LookActionObject
	{
		get {return (mLookActionObj);} 
	}

	public ActionTransform CurActionTransform
	{
		get {return (mCurActionTransform);}
	}

	static public Player Instance
	{
		get {return (mInstance);}
	}

	public RaycastHit RayHitAction
	{
		get {return (mRayHitAction);}
	}

	// ------------------------------

	protected override void Awake()
	{
		base.Awake();

		// This is a single static slot, so the last Player to run Awake is the one Instance
		// returns. PlayerGroundHelper reads it to draw its gizmos.
		mInstance = this;

		// 애니메이션의 Name Hash를 Parameter에 보관
		PlayerAnim.SetAnimationHashes();

		// Starts with the bones kinematic and their colliders off, so the animated body does not
		// collide with the player's own capsule.
		EnableRagdoll(false);
	}

	protected override void Start()
	{
		base.Start();

		LevelData levelData = LevelManager.Data;
		if(levelData.HasCheckpoint == true)
		{
			transform.position = levelData.CheckpointPlayerPos;
			transform.forward = levelData.CheckPointPlayerForward;
		}

		Screen.lockCursor = true;
		
		// Every slot from Stand to PushPull gets its object before the first state is entered. The
		// slots for None and Max are never filled here.
		mActorStates[(int)State.Stand] = new PlayerStateStand(this);
		mActorStates[(int)State.Move] = new PlayerStateMove(this);
		mActorStates[(int)State.Crouch] = new PlayerStateCrouch(this);
		mActorStates[(int)State.LadderClimb] = new PlayerStateLadderClimb(this);
		mActorStates[(int)State.LedgeClimb] = new PlayerStateLedgeClimb(this);
		mActorStates[(int)State.Action] = new PlayerStateAction(this);
		mActorStates[(int)State.PushPull] = new PlayerStatePushPull(this);

		SetStateActual((int)State.Stand);
	}

	protected override void Update()
	{
		// A dead player skips everything, including base.Update and the ground helper, so its
		// state and health stop changing.
		if(mIsDead == true)
		{
			return;
		}

		if(mHealth < 1.0f)
		{
			// From empty to full takes RegenTime seconds. For example, with RegenTime 5 and a 0.02
			// s frame, each frame adds 0.004, and the total is clamped at 1.
			mHealth += Time.deltaTime / RegenTime;
			if(mHealth > 1.0f)
			{
				mHealth = 1.0f;
			}
		}

		// 입력받은 값 설정
		mInpDirection.x = InputController.LeftHorizontal;
		mInpDirection.z = InputController.LeftVertical;
		mInpDirection.y = 0.0f;

		// 방향, 크기 구하기
		mInpDirection = Vector3.ClampMagnitude(mInpDirection, 1.0f);
		mInpMag = mInpDirection.magnitude;

		// 방향 구하기
		if(mInpMag > 0.0f)
		{
			// 카메라가 바라보는 방향 * 입력받은 방향
			Vector3 tempDirection = CameraPlayer.transform.TransformDirection(mInpDirection);
			// Dropping y removes the camera's pitch, and Normalize then restores unit length, so
			// looking up or down does not shorten the move direction.
			tempDirection.y = 0.0f;
			tempDirection.Normalize();

			mDirection = tempDirection;
		}

		// 낭떨어지에서 벗어난 후 타이머
		if(mLedgeExitTimer > 0.0f)
		{
			mLedgeExitTimer -= Time.deltaTime;
			if(mLedgeExitTimer < 0.0f)
			{
				mLedgeExitTimer = 0.0f;
			}
		}

		// Input, direction and timers are updated first so that the state logic in base.Update
		// sees this frame's values.
		base.Update();

		// When the player is not on ground the collider is null, and the helper resets its
		// tracking.
		PlayerGroundHelper.UpdatePosition(mRayHitGround.collider, transform.position);
	}

	protected void OnCollisionEnter(Collision collision)
	{
		if(mCurActorState != null)
		{
			mCurActorState.OnCollisionEnter(collision);
		}
	}

	// ------------------------------

	protected override void OnDrawGizmos()
	{
		// mCapsuleColl and the direction fields are only set up at runtime, so nothing is drawn in
		// edit mode.
		if(Application.isPlaying == false)	return;

		base.OnDrawGizmos();

		// Collider 에서 가운데 부분
		Vector3 center = transform.position;
		center.y += mCapsuleColl.height * 0.5f;

		// 몸체가 바라보는 방향
		Gizmos.color = Color.magenta;
		// Each line is raised by 0.01 so the three overlapping rays stay separately visible.
		// Velocity is scaled by 0.1 to keep its line short.
		center.y += 0.01f;
		float mag = mInpDirection.magnitude;
		Gizmos.DrawLine(center, center + transform.forward * mag);

		// 입력받은 방향
		Gizmos.color = Color.cyan;
		center.y += 0.01f;
		Gizmos.DrawLine(center, center + mDirection);

		// 이동 방향 속도
		Gizmos.color = Color.red;
		center.y += 0.01f;
		Gizmos.DrawLine(center, center + rigidbody.velocity * 0.1f);
	}

	// ------------------------------

	public void SetState(State state)
	{
		base.SetState((int)state);
	}

	/// <summary>
	/// Casts the active state's integer id back to State, so it is only meaningful for the ids
	/// registered in Start.
	/// </summary>
	public State GetStateType()
	{
		if(mCurActorState == null)
		{
			return (State.None);
		}
		return ((State)mCurActorState.GetState());
	}

	// ------------------------------

	public bool CanMove()
	{
		if(IsGrounded() == false)
		{
			return (false);
		}

		return (true);
	}

	public bool CanRun()
	{
		// 지상에 있는지 확인
		if(IsGrounded() == false)
		{
			return (false);
		}
		
		return (true);
	}

	public bool CanCrouch()
	{
		// 지상에 있는지 확인
		if(IsGrounded() == false)
		{
			return (false);
		}
		
		return (true);
	}

	// ------------------------------

	public void SetNearLadderObject(bool near, LadderObject obj, LadderTrigger trigger)
	{
		mNearLadderObject = near;
		mLadderObject = obj;
	}

	public bool CanLadderClimb()
	{
		// 지상에 있는지 확인
		if(IsGrounded() == false)
		{
			return (false);
		}
		
		if(mNearLadderObject == false)
		{
			return (false);
		}
		
		if(mLadderObject == null)
		{
			return (false);
		}

		return (true);
	}

	/// <summary>
	/// Each of the three angles is measured around world up from the ladder's forward, and each
	/// must lie strictly between -90 and 90. They cover the player's facing, the direction from the
	/// player to the ladder, and the camera's forward. Stick input must also be present, so
	/// standing still near a ladder never starts a climb.
	/// </summary>
	public bool CanEnterLadder(LadderObject ladderObject)
	{
		if(ladderObject == null)
		{
			return (false);
		}

		// 사다리에 충돌체가 바라보고 있는 방향
		float angle_facing = Utils.AngleAroundAxis(ladderObject.transform.forward, mDirection, Vector3.up);

		// 사다리 방향에서 충돌체가 바라보는 방향
		Vector3 diff_direction = ladderObject.transform.position - transform.position;
		float angle_position = Utils.AngleAroundAxis(ladderObject.transform.forward, diff_direction.normalized, Vector3.up);
		
		// 사다리 방향에서 카메라가 바라보는 방향
		float angle_camera = Utils.AngleAroundAxis(ladderObject.transform.forward, CameraPlayer.transform.forward, Vector3.up);

		// 체크
		if(angle_facing > -90.0f && angle_facing < 90.0f && 
		   angle_camera > -90.0f && angle_camera < 90.0f && 
		   angle_position > -90.0f && angle_position < 90.0f && 
		   InpMag > 0.0f)	
		{
			return (true);
		}
		
		return (false);
	}
	
	// ------------------------------

	public void SetNearLedgeObject(LedgeObject obj, LedgeTrigger trigger)
	{
		// 이미 매달려 있는 경우 
		if(GetStateType() == State.LedgeClimb)
		{
			return;
		}

		if(mLedgeObject == null)
		{
			mLedgeObject = obj;
			mLedgeTrigger = trigger;
		}
		else if(mLedgeObject.GetInstanceID() == obj.GetInstanceID())
		{
			mLedgeObject = obj;
			mLedgeTrigger = trigger;		
		}
		else
		{
			Vector3 tempPos1, tempPos2;
			
			obj.FindNearestEdgeInfo(transform.position, out tempPos1);
			mLedgeObject.FindNearestEdgeInfo(transform.position, out tempPos2);
			
			float dist1 = (tempPos1 - transform.position).magnitude;
			float dist2 = (tempPos2 - transform.position).magnitude;
			
			if(dist1 < dist2)
			{
				mLedgeObject = obj;
				mLedgeTrigger = trigger;
			}
		}
	}
	
	public bool CanLedgeClimb()
	{
		if(mLedgeObject == null)
		{
			return (false);
		}
		
		if(mLedgeExitTimer > 0.0f)
		{
			return (false);
		}
		
		return (true);
	}

	/// <summary>
	/// ComputeActionTransformOnAll must succeed first, because the distance and angle checks below
	/// read the ledgeObj.ActionTransform it fills in.
	/// </summary>
	public bool CanEnterLedge(LedgeObject ledgeObj)
	{
		if(ledgeObj == null)
		{
			return (false);
		}

		// 제대로된 LedgeActionTransform를 얻어오는 경우에만 체크
		if(ledgeObj.ComputeActionTransformOnAll(mLedgeTrigger, transform.position) == false)
		{
			return (false);
		}

		// 특정 거리 안에 들어온 경우
		float NEAR_DIST = 1f;
		// The grab point must be within 1 unit of the player's pivot.
		float distLedge = (ledgeObj.ActionTransform.Position - transform.position).magnitude;
		if(distLedge > NEAR_DIST)
		{
			return (false);
		}

		// 낭떨어지 밑부분에 충돌체가 바라보는 방향
		float angle_facing = Utils.AngleAroundAxis(ledgeObj.ActionTransform.Forward, mDirection, Vector3.up);
		
		// 낭떨어지 밑부분에서 충돌체가 바라보는 방향
		Vector3 diff_direction = ledgeObj.ActionTransform.Position + ledgeObj.ActionTransform.Forward - transform.position;
		float angle_position = Utils.AngleAroundAxis(ledgeObj.ActionTransform.Forward, diff_direction.normalized, Vector3.up);
		
		// 낭떨어지 밑부분에서 카메라가 바라보는 방향
		float angle_camera = Utils.AngleAroundAxis(ledgeObj.ActionTransform.Forward, CameraPlayer.transform.forward, Vector3.up);

		// 체크
		if(angle_facing > -90.0f && angle_facing < 90.0f && 
		   angle_camera > -90.0f && angle_camera < 90.0f && 
		   angle_position > -90.0f && angle_position < 90.0f)	
		{
			// Trigger 영역을 통한 등반의 경우
			if((IsGrounded() && mInpMag > 0.0f) || 
			   (IsGrounded() == false))
			{	
				return (true);
			}
		}
		
		return (false);
	}

	public void StartLedgeExitTimer()
	{
		mLedgeExitTimer = 1.0f;
	}

	// ------------------------------

	public void SetNearActionTrigger(bool near, ActionableObject actionObject, Transform transform)
	{
		// 낭떨어지나 움직일 수 있는 물체의 경우 체크
		if(GetStateType() == State.Action || GetStateType() == State.PushPull)
		{
			return;
		}

		if(near == true)
		{
			mNearActionObj = actionObject;
			mNearActionTransform = transform;
			mNearActionTrigger = true;
		}
		else
		{
			// On exit, the state is cleared only when the exiting transform is the stored one, so
			// leaving an older overlapping trigger does not drop a newer one. With nothing stored,
			// it clears unconditionally.
			if(mNearActionTransform != null)
			{
				if(mNearActionTransform.GetInstanceID() == transform.GetInstanceID())
				{
					mNearActionObj = null;
					mNearActionTransform = null;
					mNearActionTrigger = false;
				}
			}
			else
			{
				mNearActionObj = null;
				mNearActionTransform = null;
				mNearActionTrigger = false;
			}
		}
	}

	public bool IsNearActionTrigger()
	{
		return (mNearActionTrigger);
	}

	/// <summary>
	/// Casts a 2-unit ray from the centre of Camera.main's view against the LAYER_SOLID mask. When
	/// the looked-at object changes, the old one gets OnActionExit. While the player is near a
	/// trigger, the hit object gets OnActionEnter on every call, including repeat calls for the
	/// same object.
	/// </summary>
	public void FindLookActionObject()
	{
		// Layer 설정
		int layer = Actor.LAYER_SOLID;

		// 새로 찾은 액션 오브젝트
		ActionableObject newActionObj = null;

		// 광선 발사
		Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.0f));

		// 사용자가 바라보는 액션 오브젝트 찾기
		if(Physics.Raycast(ray, out mRayHitAction, 2.0f, layer))
		{
			newActionObj = mRayHitAction.collider.GetComponent<ActionableObject>();
		}

		// 이전에 보고 있던 액션 오브젝트
		if(mLookActionObj != null)
		{
			// 이전에 액션 오브젝트 중에서 새로운 액션 오브젝트가 아닌 경우
			if(mLookActionObj != newActionObj)
			{
				mLookActionObj.OnActionExit();
				mLookActionObj = null;
			}
		}

		// 근처에 트리거가 있으면서 새로운 액션 오브젝트가 있는 경우
		if(mNearActionTrigger == true && newActionObj != null)
		{
			mLookActionObj = newActionObj;
			mLookActionObj.OnActionEnter();
		}
	}

	/// <summary>
	/// Ragdoll on turns the Animator off and makes every child rigidbody of BodyMesh physical with
	/// its collider enabled. Ragdoll off reverses both.
	/// </summary>
	public override void EnableRagdoll(bool enable)
	{
		base.EnableRagdoll(enable);
		
		// Ragdoll 기능
		Animator.enabled = !enable;
		
		Rigidbody[] bones = BodyMesh.GetComponentsInChildren<Rigidbody>();
		for(int i=0; i<bones.Length; i++)
		{
			if(bones[i])
			{
				if(enable == true)
				{
					bones[i].collider.enabled = true;
					bones[i].isKinematic = false;
				}
				else
				{
					bones[i].collider.enabled = false;
					bones[i].isKinematic = true;
				}
			}
		}
	}
	// ------------------------------
	
	public void MinusHealth(float value)
	{
		mHealth -= value;
		if(mHealth <= 0.0f)
		{
			mHealth = 0.0f;
			StartCoroutine(LevelManager.Instance.KillPlayer());
		}
	}

	// ------------------------------

	public void IgnoreCollisions(bool ignore)
	{
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Default"), ignore);
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Solid"), ignore);
	}
}
