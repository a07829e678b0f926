using UnityEngine;
using Xunit;

/// Lever switches and their movers (job 5), crates pushed and pulled (job 6).
public class SwitchCrateTests : TestBase
{
	static Switch_Mover sLever;
	static Door_Animator[] sDoors;

	/// A lever wired to doors whose clips last the given seconds.
	static void LeverWithDoors(bool up, params float[] clipLengths)
	{
		Load(() =>
		{
			sLever = Rigs.Switch(Vector3.zero);
			sLever.up = up;
			sDoors = new Door_Animator[clipLengths.Length];
			sLever.mover = new GameObject[clipLengths.Length];
			for (int i = 0; i < clipLengths.Length; i++)
			{
				sDoors[i] = Rigs.Door(new Vector3(3f * i + 3f, 0f, 2f), sLever.gameObject);
				sDoors[i].openAnim.length = sDoors[i].shutAnim.length = clipLengths[i];
				sLever.mover[i] = sDoors[i].gameObject;
			}
		});
		Host.Frame();
	}

	[Fact]
	public void MoveDoneWaitsForEveryMoverAndALeverBackAtOffWayPointStaysDown()
	{
		LeverWithDoors(true, 1f, 2f);
		sLever.SendMessage("Switch");
		Host.Run(0.6f);
		Assert.False(sLever.up);
		Assert.False(sLever.lever.collider.enabled);
		Assert.Equal(sLever.offCol, sLever.lights.light.color);
		Assert.All(sDoors, d => Assert.Equal("open", d.animation.playing));

		Host.Run(1.7f);
		Assert.False(sDoors[0].shut);
		Assert.True(sDoors[1].shut);
		Assert.False(sLever.up);
		Assert.False(sLever.CanActivate());

		Host.Run(1f);
		Assert.False(sDoors[1].shut);
		Assert.True(sLever.up);
		Assert.True(sLever.CanActivate());
		Assert.True(sLever.lever.collider.enabled);
		Assert.Equal(sLever.onCol, sLever.lights.renderer.material.color);

		// The doors answer with waypoint 1: as the off waypoint, the lever stays down.
		sLever.offWayPoint = 1;
		sLever.SendMessage("Switch");
		Host.Run(3f);
		Assert.True(sDoors[0].shut && sDoors[1].shut);
		Assert.False(sLever.up);
		Assert.False(sLever.CanActivate());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ALeverThatIsDownOrStillMovingCannotBePulled()
	{
		LeverWithDoors(false, 1f);
		Assert.Equal("down", sLever.lever.animation.playing);
		Assert.False(sLever.lever.collider.enabled);
		Assert.False(sLever.lever.GetComponent<Switch_Mouseover>().CanAction());
		sLever.SendMessage("Switch");
		Host.Run(1.5f);
		Assert.True(sDoors[0].shut);
		Assert.Null(sDoors[0].animation.playing);

		// Its movers' answer brings it up; then a pull during the lever's move and one during the
		// door's move are both ignored: the door opens once.
		sLever.SendMessage("MoveDone", 1);
		Host.Run(0.6f);
		Assert.True(sLever.CanActivate());
		sLever.SendMessage("Switch");
		Host.Run(0.2f);
		sLever.SendMessage("Switch");
		Host.Run(0.6f);
		Assert.False(sLever.CanActivate());
		sLever.SendMessage("Switch");
		Host.Run(1.5f);
		Assert.False(sDoors[0].shut);
		Assert.True(sLever.up);
		Assert.Empty(Host.Errors);
	}

	static int HandHover()
	{
		return Player.Instance.Animator.GetInteger("HandHoverType");
	}

	/// Pitches the player's camera down for the given seconds, then lets it settle.
	static void LookDown(float seconds)
	{
		Input.SetAxis("Mouse Y", 0.5f);
		Host.Run(seconds);
		Input.SetAxis("Mouse Y", 0f);
		Host.Run(0.3f);
	}

	[Fact]
	public void LeverJob()
	{
		Door_Animator door = null;
		Elevator_Animator lift = null;
		GameObject platform = null;
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), "Solid");
			Rigs.Player(new Vector3(0f, 0f, 2.8f));
			Rigs.Managers();
			sLever = Rigs.Switch(new Vector3(0f, 0f, 4f));
			GameObject s = sLever.gameObject;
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
			sLever.mover = new GameObject[] { door.gameObject, liftGo, platform };
		});
		Player p = Player.Instance;
		LookDown(0.45f);
		Assert.Equal(Player.State.Stand, p.GetStateType());
		Assert.Same(sLever.lever.GetComponent<Switch_Mouseover>(), p.LookActionObject);
		Assert.Equal((int)PlayerAnim.HandHover.Switch, HandHover());

		Input.PressKey(KeyCode.Space);
		Host.Run(0.3f);
		Assert.Equal(Player.State.Action, p.GetStateType());
		Host.Run(0.9f);
		Assert.Equal(Player.State.Action, p.GetStateType());
		Assert.True((p.transform.position - sLever.animTransform.position).magnitude < 0.05f);
		Assert.False(sLever.up);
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

		Host.Run(1.3f);
		Assert.True(sLever.up);
		Assert.False(door.shut);
		Assert.True(lift.down);
		Assert.InRange(platform.transform.position.y, 0.65f, 0.8f);
		Assert.Equal((int)PlayerAnim.HandHover.Switch, HandHover());
		// Collisions are back on: the player stands on the floor.
		Assert.InRange(p.transform.position.y, -0.05f, 0.05f);

		Input.PressKey(KeyCode.Space);
		Host.Run(3.6f);
		Assert.True(door.shut);
		Assert.False(lift.down);
		Assert.InRange(platform.transform.position.y, 0.2f, 0.35f);
		Assert.True(sLever.up);
		Assert.Equal(Player.State.Stand, p.GetStateType());
		Assert.Empty(Host.Errors);
	}

	static MovableObject sCrate;

	/// A crate on the floor before the player, who looks down at it from inside its near trigger.
	static void LookAtCrate()
	{
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), "Solid");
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
			sCrate = crate.AddComponent<MovableObject>();
		});
		LookDown(0.8f);
	}

	static MovableTrigger[] Triggers()
	{
		return sCrate.GetComponentsInChildren<MovableTrigger>();
	}

	[Fact]
	public void CrateJob()
	{
		LookAtCrate();
		Player p = Player.Instance;
		Rigidbody body = sCrate.rigidbody;
		MovableTrigger[] triggers = Triggers();
		Assert.Equal(4, triggers.Length);
		Assert.Same(sCrate, p.LookActionObject);
		Assert.Equal((int)PlayerAnim.HandHover.PushPull, HandHover());

		Input.PressKey(KeyCode.Space);
		Host.Run(0.3f);
		Assert.Equal(Player.State.Action, p.GetStateType());
		Host.Run(0.3f);
		Assert.Equal(Player.State.PushPull, p.GetStateType());
		Assert.InRange(p.transform.position.z, 0.7f, 0.8f);
		Assert.Equal(sCrate.ActionMass, body.mass);
		Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ, body.constraints);
		Assert.Same(p.rigidbody, sCrate.GetComponent<FixedJoint>().connectedBody);

		Input.SetAxis("Move Y", 1f);
		Host.Run(1.5f);
		float pushed = sCrate.transform.position.z;
		Assert.True(pushed > 3.5f, "pushed to " + pushed);
		Assert.InRange(pushed - p.transform.position.z, 0.8f, 1.6f);
		Input.SetAxis("Move Y", -1f);
		Host.Run(2.5f);
		Input.SetAxis("Move Y", 0f);
		Assert.True(sCrate.transform.position.z < pushed - 1f, "pulled to " + sCrate.transform.position.z);
		Assert.InRange(sCrate.transform.position.z - p.transform.position.z, 0.7f, 1.6f);

		Input.PressKey(KeyCode.Space);
		Host.Frame();
		Host.Frame();
		Assert.Equal(Player.State.Stand, p.GetStateType());
		Assert.Equal(sCrate.StaticMass, body.mass);
		Assert.Equal(RigidbodyConstraints.None, body.constraints);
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

		sCrate.SendMessage("OnJointBreak", 500f);
		Host.Frame();
		Host.Frame();
		Assert.Equal(Player.State.Stand, Player.Instance.GetStateType());
		Assert.Equal(sCrate.StaticMass, sCrate.rigidbody.mass);
		Assert.Equal(RigidbodyConstraints.None, sCrate.rigidbody.constraints);
		Assert.Null(sCrate.GetComponent<SphereCollider>());
		Assert.Empty(Host.Errors);
	}
}
