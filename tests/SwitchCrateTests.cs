/*
 * Tests for lever switches wired to doors, a lift and a moving platform, and for a crate the
 * player locks onto and pushes. Each test builds a level through Load, drives it with SendMessage
 * calls or simulated input, and steps time with Host.Run and Host.Frame before checking state. The
 * builders LeverWithDoors and LookAtCrate fill the static fields mLever, mDoors and mCrate, so a
 * test must call its builder before reading them. Each test ends by requiring Host.Errors to be
 * empty.
 */
using UnityEngine;
using Xunit;

/// Lever switches and their movers, crates pushed and pulled.
public class SwitchCrateTests : TestBase
{
	/// <summary>
	/// Set by LeverWithDoors or by the LeverJob builder and read afterwards by the calling test.
	/// </summary>
	static Switch_Mover mLever;
	/// <summary>
	/// Index i holds the door at mover slot i, whose clips last clipLengths[i] seconds.
	/// </summary>
	static Door_Animator[] mDoors;

	/// A lever wired to doors whose clips last the given seconds.
	static void LeverWithDoors(bool up, params float[] clipLengths)
	{
		Load(() =>
		{
			mLever = Rigs.Switch(Vector3.zero);
			mLever.up = up;
			mDoors = new Door_Animator[clipLengths.Length];
			mLever.mover = new GameObject[clipLengths.Length];
			for (int i = 0; i < clipLengths.Length; i++)
			{
				// Doors sit 3 units apart along x: door 0 at x=3, door 1 at x=6. Each is given the
				// lever object so it can answer it.
				mDoors[i] = Rigs.Door(new Vector3(3f * i + 3f, 0f, 2f), mLever.gameObject);
				// Opening and shutting use the same length, so reversing a door takes as long as
				// opening it.
				mDoors[i].openAnim.length = mDoors[i].shutAnim.length = clipLengths[i];
				mLever.mover[i] = mDoors[i].gameObject;
			}
		});
		// Runs one frame so the loaded objects have started before the test acts on them.
		Host.Frame();
	}

	[Fact]
	public void MoveDoneWaitsForEveryMoverAndALeverBackAtOffWayPointStaysDown()
	{
		// The lever starts up, with doors that take 1 s and 2 s.
		LeverWithDoors(true, 1f, 2f);
		mLever.SendMessage("Switch");
		Host.Run(0.6f);
		Assert.False(mLever.up);
		Assert.False(mLever.lever.collider.enabled);
		Assert.Equal(mLever.offCol, mLever.lights.light.color);
		Assert.All(mDoors, d => Assert.Equal("open", d.animation.playing));

		// At 2.3 s door 0 (1 s clip) has opened but door 1 (2 s clip) has not. The lever stays
		// down until every mover has answered.
		Host.Run(1.7f);
		Assert.False(mDoors[0].shut);
		Assert.True(mDoors[1].shut);
		Assert.False(mLever.up);
		Assert.False(mLever.CanActivate());

		// At 3.3 s door 1 has answered too, so the lever comes back up and lit.
		Host.Run(1f);
		Assert.False(mDoors[1].shut);
		Assert.True(mLever.up);
		Assert.True(mLever.CanActivate());
		Assert.True(mLever.lever.collider.enabled);
		Assert.Equal(mLever.onCol, mLever.lights.renderer.material.color);

		// The doors answer with waypoint 1: as the off waypoint, the lever stays down.
		mLever.offWayPoint = 1;
		mLever.SendMessage("Switch");
		Host.Run(3f);
		Assert.True(mDoors[0].shut && mDoors[1].shut);
		Assert.False(mLever.up);
		Assert.False(mLever.CanActivate());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ALeverThatIsDownOrStillMovingCannotBePulled()
	{
		// The lever starts down with a single 1 s door. A Switch sent now is ignored, so the door
		// stays shut and plays no clip.
		LeverWithDoors(false, 1f);
		Assert.Equal("down", mLever.lever.animation.playing);
		Assert.False(mLever.lever.collider.enabled);
		Assert.False(mLever.lever.GetComponent<Switch_Mouseover>().CanAction());
		mLever.SendMessage("Switch");
		Host.Run(1.5f);
		Assert.True(mDoors[0].shut);
		Assert.Null(mDoors[0].animation.playing);

		// Its movers' answer brings it up; then a pull during the lever's move and one during the
		// door's move are both ignored: the door opens once.
		mLever.SendMessage("MoveDone", 1);
		Host.Run(0.6f);
		Assert.True(mLever.CanActivate());
		// This pull starts the lever's 0.6 s move. The pull 0.2 s later falls inside that move,
		// and the one after it falls inside the door's 1 s clip.
		mLever.SendMessage("Switch");
		Host.Run(0.2f);
		mLever.SendMessage("Switch");
		Host.Run(0.6f);
		Assert.False(mLever.CanActivate());
		mLever.SendMessage("Switch");
		Host.Run(1.5f);
		Assert.False(mDoors[0].shut);
		Assert.True(mLever.up);
		Assert.Empty(Host.Errors);
	}

	static int HandHover()
	{
		// Reads the hand-hover type the player's animator shows. The tests compare it with
		// PlayerAnim.HandHover values, and with 0 while nothing can be used.
		return Player.Instance.Animator.GetInteger("HandHoverType");
	}

	/// Pitches the player's camera down for the given seconds, then lets it settle.
	static void LookDown(float seconds)
	{
		// A positive Mouse Y held for the given time tilts the view. Zeroing it and running 0.3 s
		// more lets the look target settle.
		Input.SetAxis("Mouse Y", 0.5f);
		Host.Run(seconds);
		Input.SetAxis("Mouse Y", 0f);
		Host.Run(0.3f);
	}

	[Fact]
	public void LeverJob()
	{
		// Filled inside the builder lambda, so the test can read them after Load returns.
		Door_Animator door = null;
		Elevator_Animator lift = null;
		GameObject platform = null;
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), "Solid");
			// The player stands 1.2 units in front of the lever at z=4.
			Rigs.Player(new Vector3(0f, 0f, 2.8f));
			Rigs.Managers();
			mLever = Rigs.Switch(new Vector3(0f, 0f, 4f));
			GameObject s = mLever.gameObject;
			door = Rigs.Door(new Vector3(3f, 0f, 6f), s);
			GameObject liftGo = Rigs.Box("Lift", new Vector3(-3f, 0.1f, 6f), new Vector3(2f, 0.2f, 2f), "Solid");
			liftGo.AddComponent<AudioSource>();
			Animation anim = liftGo.AddComponent<Animation>();
			anim.AddClip(new AnimationClip("Elevator_Down", 1.5f), "Elevator_Down");
			anim.AddClip(new AnimationClip("Elevator_Up", 1.5f), "Elevator_Up");
			lift = liftGo.AddComponent<Elevator_Animator>();
			lift.switches = new GameObject[] { s };
			// Reaches its first waypoint first and answers 0, the off waypoint: the door and the
			// lift answer last, with 1.
			platform = Rigs.Box("Platform", new Vector3(0f, 0.25f, 9f), new Vector3(2f, 0.5f, 2f), "Solid");
			platform.AddComponent<Rigidbody>().isKinematic = true;
			platform.AddComponent<AudioSource>();
			Moving_Rigidbody mover = platform.AddComponent<Moving_Rigidbody>();
			mover.wayPoint = new Vector3[] { new Vector3(0f, 0.5f, 0f), new Vector3(0f, -0.5f, 0f) };
			mover.switches = new GameObject[] { s };
			mover.activateOther = new GameObject[0];
			mover.stopSFX = new AudioClip("Stop", 0.5f);
			mLever.mover = new GameObject[] { door.gameObject, liftGo, platform };
		});
		Player p = Player.Instance;
		// 0.45 s of looking down brings the lever's mouseover into view as the look target.
		LookDown(0.45f);
		Assert.Equal(Player.State.Stand, p.GetStateType());
		Assert.Same(mLever.lever.GetComponent<Switch_Mouseover>(), p.LookActionObject);
		Assert.Equal((int)PlayerAnim.HandHover.Switch, HandHover());

		// Space pulls the lever. The player stays in Action for at least 1.2 s and is moved onto
		// the lever's animTransform.
		Input.PressKey(KeyCode.Space);
		Host.Run(0.3f);
		Assert.Equal(Player.State.Action, p.GetStateType());
		Host.Run(0.9f);
		Assert.Equal(Player.State.Action, p.GetStateType());
		Assert.True((p.transform.position - mLever.animTransform.position).magnitude < 0.05f);
		Assert.False(mLever.up);
		Assert.Equal("open", door.animation.playing);
		Assert.Equal("Elevator_Down", lift.animation.playing);
		// The lift's state flips at once, the door's only once its clip has played.
		Assert.True(lift.down && door.shut);

		// SwitchDown has played: back in Stand while the movers still move; the lever cannot be
		// pulled.
		Host.Run(0.6f);
		Assert.Equal(Player.State.Stand, p.GetStateType());
		Assert.Equal(0, HandHover());
		Input.PressKey(KeyCode.Space);
		Host.Run(0.3f);
		Assert.Equal(Player.State.Stand, p.GetStateType());

		// The range brackets 0.75, the start height 0.25 plus the first waypoint's 0.5.
		Host.Run(1.3f);
		Assert.True(mLever.up);
		Assert.False(door.shut);
		Assert.True(lift.down);
		Assert.InRange(platform.transform.position.y, 0.65f, 0.8f);
		Assert.Equal((int)PlayerAnim.HandHover.Switch, HandHover());
		// Collisions are back on: the player stands on the floor.
		Assert.InRange(p.transform.position.y, -0.05f, 0.05f);

		// A second pull sends each mover back. The door shuts, the lift rises, and the platform
		// returns near 0.25, the 0.75 it reached minus the second waypoint's 0.5.
		Input.PressKey(KeyCode.Space);
		Host.Run(3.6f);
		Assert.True(door.shut);
		Assert.False(lift.down);
		Assert.InRange(platform.transform.position.y, 0.2f, 0.35f);
		Assert.True(mLever.up);
		Assert.Equal(Player.State.Stand, p.GetStateType());
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Set by LookAtCrate and read by the crate tests.
	/// </summary>
	static MovableObject mCrate;

	/// A crate on the floor before the player, who looks down at it from inside its near trigger.
	static void LookAtCrate()
	{
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), "Solid");
			// The player at z=0.5 faces the crate at z=2. The trigger prefab is 0.8 wide, 1.8 tall
			// and 1 deep, centred at half its height.
			Rigs.Player(new Vector3(0f, 0f, 0.5f));
			Rigs.Managers();
			GameObject trigger = new GameObject("MovableTrigger");
			BoxCollider box = trigger.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0f, 0.9f, 0f);
			box.size = new Vector3(0.8f, 1.8f, 1f);
			trigger.AddComponent<MovableTrigger>();
			GameObject crate = Rigs.Box("Crate", new Vector3(0f, 0.5f, 2f), Vector3.one, "Solid");
			crate.AddComponent<Rigidbody>();
			crate.AddComponent<MovableTriggerGenerator>().TriggerPrefab = Host.Prefab(trigger);
			mCrate = crate.AddComponent<MovableObject>();
		});
		LookDown(0.8f);
	}

	static MovableTrigger[] Triggers()
	{
		// After a release, CrateJob expects the old triggers destroyed and a new set of four found
		// here.
		return mCrate.GetComponentsInChildren<MovableTrigger>();
	}

	[Fact]
	public void CrateJob()
	{
		LookAtCrate();
		Player p = Player.Instance;
		Rigidbody body = mCrate.rigidbody;
		MovableTrigger[] triggers = Triggers();
		Assert.Equal(4, triggers.Length);
		Assert.Same(mCrate, p.LookActionObject);
		Assert.Equal((int)PlayerAnim.HandHover.PushPull, HandHover());

		Input.PressKey(KeyCode.Space);
		Host.Run(0.3f);
		Assert.Equal(Player.State.Action, p.GetStateType());
		Host.Run(0.3f);
		Assert.Equal(Player.State.PushPull, p.GetStateType());
		// Locking moves the player from z=0.5 to between 0.7 and 0.8, nearer the crate.
		Assert.InRange(p.transform.position.z, 0.7f, 0.8f);
		Assert.Equal(mCrate.ActionMass, body.mass);
		Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ, body.constraints);
		Assert.Same(p.rigidbody, mCrate.GetComponent<FixedJoint>().connectedBody);

		// Pushing for 1.5 s carries the crate from z=2 past 3.5, while the joint keeps the player
		// 0.8 to 1.6 behind it.
		Input.SetAxis("Move Y", 1f);
		Host.Run(1.5f);
		float pushed = mCrate.transform.position.z;
		Assert.True(pushed > 3.5f, "pushed to " + pushed);
		Assert.InRange(pushed - p.transform.position.z, 0.8f, 1.6f);
		// Pulling for 2.5 s brings the crate back by more than a unit, with the gap still held.
		Input.SetAxis("Move Y", -1f);
		Host.Run(2.5f);
		Input.SetAxis("Move Y", 0f);
		Assert.True(mCrate.transform.position.z < pushed - 1f, "pulled to " + mCrate.transform.position.z);
		Assert.InRange(mCrate.transform.position.z - p.transform.position.z, 0.7f, 1.6f);

		Input.PressKey(KeyCode.Space);
		// The release takes two frames to restore Stand, the static mass and free rotation.
		Host.Frame();
		Host.Frame();
		Assert.Equal(Player.State.Stand, p.GetStateType());
		Assert.Equal(mCrate.StaticMass, body.mass);
		Assert.Equal(RigidbodyConstraints.None, body.constraints);
		// Unity's overloaded == reports a destroyed object as null, which Assert.Null on the
		// reference would not see.
		Assert.All(triggers, t => Assert.True(t == null));
		Assert.Equal(4, Triggers().Length);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AJointBreakEndsTheLockAsAReleaseDoes()
	{
		LookAtCrate();
		Input.PressKey(KeyCode.Space);
		Host.Run(0.6f);
		Assert.Equal(Player.State.PushPull, Player.Instance.GetStateType());

		// Sends the joint-break message directly with a force of 500 instead of straining the
		// joint.
		mCrate.SendMessage("OnJointBreak", 500f);
		Host.Frame();
		Host.Frame();
		Assert.Equal(Player.State.Stand, Player.Instance.GetStateType());
		Assert.Equal(mCrate.StaticMass, mCrate.rigidbody.mass);
		Assert.Equal(RigidbodyConstraints.None, mCrate.rigidbody.constraints);
		// No SphereCollider is left on the crate once the lock ends.
		Assert.Null(mCrate.GetComponent<SphereCollider>());
		Assert.Empty(Host.Errors);
	}
}
