/*
 * Builds small scenes from boxes, trigger zones and sphere bodies. It drives the player with the
 * Move Y axis or calls components directly, then steps the simulated host frame by frame. RunUntil
 * steps frames until a condition holds and returns the simulated time taken, which the tests
 * compare with the half-second delays. Receiver logs the messages the props send, and EdgeProbe
 * exposes the edge point EdgeDetector holds, so the assertions can read both.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The kill collider, Trigger_Activator and Reverb_Trigger, the physics props and EdgeDetector,
/// each run from its start in a scene built here.
/// </summary>
public class PhysicsTests : TestBase
{
	/// Records the messages the props send.
	class Receiver : MonoBehaviour
	{
		/// <summary>
		/// Each message is appended with a trailing space, so the asserts compare sequences such as
		/// "MoveDone0 MoveDone1 ".
		/// </summary>
		public string log = "";
		void MoveDone(int wayPoint) { log += "MoveDone" + wayPoint + " "; }
		void Activate(GameObject sender) { log += "Activate "; }
	}

	class EdgeProbe : EdgeDetector
	{
		/// <summary>
		/// Exposes mEdgeDown, the point EdgeDetector computes, to the assertions.
		/// </summary>
		public Vector3 Edge { get { return mEdgeDown; } }
	}

	static GameObject Floor(Vector3 position, Vector3 size)
	{
		return Rigs.Box("Floor", position, size, "Solid");
	}

	static GameObject Zone(string name, Vector3 position, Vector3 size)
	{
		GameObject go = Rigs.Box(name, position, size);
		// With a trigger collider the box becomes a zone the player passes through instead of a
		// wall.
		go.collider.isTrigger = true;
		return go;
	}

	static Rigidbody Body(string name, Vector3 position, float radius)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<SphereCollider>().radius = radius;
		// Returns the Rigidbody rather than the object, because callers set velocity and gravity
		// on it.
		return go.AddComponent<Rigidbody>();
	}

	/// Runs frames until the condition holds; the seconds it took.
	static float RunUntil(Func<bool> condition, float limit)
	{
		float start = Time.time;
		while (!condition() && Time.time - start < limit) Host.Frame();
		// Checking again after the loop fails the test when the limit ran out, instead of
		// returning the limit as if the condition had been met.
		Assert.True(condition(), "condition not met in " + limit + " s");
		return Time.time - start;
	}

	/// A zone at z 5 that switches a lamp on half a second after the player enters, and off
	/// half a second after he leaves.
	static Trigger_Activator LampZone()
	{
		// The lamp sits far from the zone at x and z 20. With on and proximityDetect false it
		// starts dark, so only the activator lights it.
		GameObject lamp = Rigs.Box("Lamp", new Vector3(20f, 5f, 20f), Vector3.one);
		lamp.AddComponent<Light>();
		Light_Controller controller = lamp.AddComponent<Light_Controller>();
		controller.on = false;
		controller.proximityDetect = false;
		// The zone spans z 3.5 to 6.5 and y 0 to 2. The walking tests use z 3.3 and 6.8 as
		// thresholds on either side of it.
		Trigger_Activator activator = Zone("Zone", new Vector3(0f, 1f, 5f), new Vector3(3f, 2f, 3f)).AddComponent<Trigger_Activator>();
		activator.activates = new[] { lamp };
		activator.deactivate = true;
		activator.delay = 0.5f;
		return activator;
	}

	[Fact]
	public void WalkingThroughZonesActivatesAfterDelayAndTogglesReverb()
	{
		Light lamp = null;
		AudioReverbZone reverb = null;
		Load(() =>
		{
			Floor(new Vector3(0f, -0.5f, 0f), new Vector3(10f, 1f, 40f));
			Rigs.Player(Vector3.zero);
			Rigs.Managers();
			lamp = LampZone().activates[0].light;
			// The reverb zone spans z 10.5 to 13.5, beyond the lamp zone, so the walk meets the
			// two zones in turn.
			reverb = Zone("Echo", new Vector3(0f, 1f, 12f), new Vector3(3f, 2f, 3f)).AddComponent<AudioReverbZone>();
			reverb.gameObject.AddComponent<Reverb_Trigger>();
		});
		Host.Run(0.5f);
		Transform player = Player.Instance.transform;
		Assert.False(lamp.enabled);
		Assert.False(reverb.enabled);

		Input.SetAxis("Move Y", 1f);
		RunUntil(() => player.position.z > 3.3f, 5f);
		// Measures the time from entering the zone to the lamp lighting, which must be close to
		// the 0.5 s delay set in LampZone.
		Assert.InRange(RunUntil(() => lamp.enabled, 1f), 0.4f, 0.6f);
		RunUntil(() => player.position.z > 6.8f, 5f);
		// With deactivate set, leaving the zone turns the lamp off after the same delay.
		Assert.InRange(RunUntil(() => !lamp.enabled, 1f), 0.4f, 0.6f);

		RunUntil(() => player.position.z > 10.3f, 5f);
		// Reverb has no delay to measure, so its enabled state is checked 0.1 s after each
		// threshold.
		Host.Run(0.1f);
		Assert.True(reverb.enabled);
		RunUntil(() => player.position.z > 13.8f, 5f);
		Host.Run(0.1f);
		Assert.False(reverb.enabled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void OneShotActivatorDisablesItsColliderSoTheLightStaysOnUntilActivate()
	{
		Light lamp = null;
		GameObject zone = null;
		Load(() =>
		{
			Floor(new Vector3(0f, -0.5f, 0f), new Vector3(10f, 1f, 20f));
			Rigs.Player(Vector3.zero);
			Rigs.Managers();
			Trigger_Activator activator = LampZone();
			// oneShot makes the activator switch its own collider off after firing; the test reads
			// this through zone.collider.enabled.
			activator.oneShot = true;
			lamp = activator.activates[0].light;
			zone = activator.gameObject;
		});
		Host.Run(0.5f);
		Transform player = Player.Instance.transform;
		Input.SetAxis("Move Y", 1f);
		RunUntil(() => player.position.z > 3.3f, 5f);
		// The player stops inside the zone, so the lamp lights while he stands there.
		Input.SetAxis("Move Y", 0f);
		Assert.InRange(RunUntil(() => lamp.enabled, 1f), 0.4f, 0.6f);
		Host.Run(1f);
		Assert.True(lamp.enabled && player.position.z < 6f);
		Input.SetAxis("Move Y", 1f);
		RunUntil(() => player.position.z > 8f, 5f);
		Input.SetAxis("Move Y", 0f);
		Host.Run(1f);
		// After leaving past the zone at z 8 the lamp is still on, because the one-shot zone's
		// collider is off and no exit is seen.
		Assert.True(lamp.enabled && !zone.collider.enabled);
		// Sending Activate to the zone object re-enables its collider within the same call.
		zone.SendMessage("Activate");
		Assert.True(zone.collider.enabled);
		// Activated again, it fires on the next entry and shuts itself once more.
		Input.SetAxis("Move Y", -1f);
		RunUntil(() => player.position.z < 5.5f, 5f);
		Host.Frame();
		Assert.False(zone.collider.enabled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MovingRigidbodyStepsThroughItsWaypoints()
	{
		Moving_Rigidbody mover = null;
		Receiver lever = null, other = null;
		Load(() =>
		{
			Rigs.Managers();
			GameObject platform = Rigs.Box("Platform", new Vector3(0f, 0f, 5f), new Vector3(2f, 0.2f, 2f));
			platform.AddComponent<Rigidbody>().isKinematic = true;
			platform.AddComponent<AudioSource>();
			mover = platform.AddComponent<Moving_Rigidbody>();
			// Each waypoint is an offset from the point reached before it. From (0,0,5) the
			// asserts expect (0,2,5) and then (3,2,5).
			mover.wayPoint = new[] { new Vector3(0f, 2f, 0f), new Vector3(3f, 0f, 0f) };
			// The runs of 2 s and 2.5 s leave room for the 2-unit rise and the 3-unit slide at
			// speed 2.
			mover.speed = 2f;
			mover.stopSFX = new AudioClip("Stop", 0.5f);
			lever = new GameObject("Lever").AddComponent<Receiver>();
			other = new GameObject("Other").AddComponent<Receiver>();
			mover.switches = new[] { lever.gameObject };
			mover.activateOther = new[] { other.gameObject };
			// Every arrival sends MoveDone with its index to the switches. activateSteps is read
			// per waypoint, so only the second arrival sends Activate to activateOther.
			mover.activateSteps = new[] { false, true };
		});
		// shakeInt is zeroed first, so a value of 0.01 after the first move comes from that move.
		CameraShake.shakeInt = 0f;
		Host.Run(0.5f);
		Transform platformTf = mover.transform;
		Assert.Equal(new Vector3(0f, 0f, 5f), platformTf.position);

		// Activate is called with a null sender. Each call starts the move to the next waypoint.
		mover.Activate(null);
		Host.Run(2f);
		Assert.True((platformTf.position - new Vector3(0f, 2f, 5f)).magnitude < 0.1f, platformTf.position.ToString());
		Assert.Equal("MoveDone0 ", lever.log);
		Assert.Equal("", other.log);
		Assert.Equal(0.01f, CameraShake.shakeInt);

		mover.Activate(null);
		Host.Run(2.5f);
		Assert.True((platformTf.position - new Vector3(3f, 2f, 5f)).magnitude < 0.1f, platformTf.position.ToString());
		Assert.Equal("MoveDone0 MoveDone1 ", lever.log);
		Assert.Equal("Activate ", other.log);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RotatorsTurnByTheirEulerSteps()
	{
		Moving_Rigidbody rotator = null;
		Rotate_Rigidbody spinner = null;
		Receiver lever = null;
		Load(() =>
		{
			GameObject door = Rigs.Box("Door", Vector3.zero, Vector3.one);
			door.AddComponent<Rigidbody>().isKinematic = true;
			door.AddComponent<AudioSource>();
			rotator = door.AddComponent<Moving_Rigidbody>();
			// With rotator set, the waypoint is used as Euler angles, turning the door 90 degrees
			// about y.
			rotator.rotator = true;
			rotator.wayPoint = new[] { new Vector3(0f, 90f, 0f) };
			rotator.activateSteps = new[] { false };
			lever = new GameObject("Lever").AddComponent<Receiver>();
			rotator.switches = new[] { null, lever.gameObject };
			rotator.activateOther = new GameObject[0];
			GameObject wheel = Rigs.Box("Wheel", new Vector3(5f, 0f, 0f), Vector3.one);
			wheel.AddComponent<Rigidbody>().isKinematic = true;
			spinner = wheel.AddComponent<Rotate_Rigidbody>();
		});
		Host.Run(1f);
		// The spinner, given no settings, has turned about 100 degrees after one second.
		Assert.InRange(spinner.transform.eulerAngles.y, 95f, 105f);
		rotator.Activate(null);
		Host.Run(1.5f);
		Assert.InRange(rotator.transform.eulerAngles.y, 88f, 92f);
		// paused is true once the rotator has reached its only step.
		Assert.True(rotator.paused);
		// The empty switch slot is passed over.
		Assert.Equal("MoveDone0 ", lever.log);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SolverStopsAFastBodyBeforeAThinWall()
	{
		Rigidbody fast = null, slow = null;
		Load(() =>
		{
			// The wall is 0.05 thick, so its near face is at z 2.275.
			Rigs.Box("Wall", new Vector3(0f, 0f, 2.3f), new Vector3(10f, 4f, 0.05f));
			fast = Body("Fast", new Vector3(-2f, 0f, 0f), 0.2f);
			slow = Body("Slow", new Vector3(2f, 0f, 0f), 0.2f);
			foreach (Rigidbody body in new[] { fast, slow })
			{
				// With gravity off, the bodies move along z only.
				body.useGravity = false;
				body.gameObject.AddComponent<RigidBodySolver>();
			}
			fast.velocity = new Vector3(0f, 0f, 30f);
			slow.velocity = new Vector3(0f, 0f, 5f);
		});
		Host.Run(1f);
		// The fast body is stopped short of the wall and its velocity zeroed. The slow body rests
		// against the face: 2.275 minus its 0.2 radius is 2.075, inside 2.07 to 2.08.
		Assert.InRange(fast.position.z, 1.5f, 1.9f);
		Assert.Equal(Vector3.zero, fast.velocity);
		Assert.InRange(slow.position.z, 2.07f, 2.08f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ContactSoundPlaysOnlyAboveItsThreshold()
	{
		AudioClip clip = new AudioClip("Thud", 1f);
		Load(() =>
		{
			Floor(new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
			// Soft starts 0.05 above the floor (centre 0.25, radius 0.2) and lands gently. Hard
			// falls about 2.8 units before touching.
			Rigidbody soft = Body("Soft", new Vector3(-3f, 0.25f, 0f), 0.2f);
			Rigidbody hard = Body("Hard", new Vector3(3f, 3f, 0f), 0.2f);
			foreach (Rigidbody body in new[] { soft, hard })
			{
				RigidBody_Contact_SFX sfx = body.gameObject.AddComponent<RigidBody_Contact_SFX>();
				sfx.hitSFX = new[] { clip };
				sfx.threshold = 4f;
			}
		});
		Host.Run(0.4f);
		// At 0.4 s no one-shot sound exists yet, although Soft is already on the floor.
		Assert.Null(GameObject.Find("One shot audio"));
		Host.Run(0.5f);
		GameObject shot = GameObject.Find("One shot audio");
		Assert.Equal(clip, shot.audio.clip);
		// An x of 3 puts the sound at Hard, showing that Soft's soft landing, below the threshold
		// of 4, played nothing.
		Assert.Equal(3f, shot.transform.position.x, 1);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GroundHelperFollowsTheGroundThePlayerStandsOn()
	{
		GameObject floor = null;
		Moving_Rigidbody lift = null;
		Load(() =>
		{
			floor = Floor(new Vector3(0f, -0.5f, 0f), new Vector3(10f, 1f, 10f));
			Rigs.Player(Vector3.zero);
			// The lift's top is at y 0, level with the floor, and it spans z 2 to 4, so walking
			// past z 3 puts the player on it.
			GameObject platform = Floor(new Vector3(0f, -0.1f, 3f), new Vector3(2f, 0.2f, 2f));
			platform.AddComponent<Rigidbody>().isKinematic = true;
			platform.AddComponent<AudioSource>();
			lift = platform.AddComponent<Moving_Rigidbody>();
			lift.wayPoint = new[] { new Vector3(0f, 1f, 0f) };
			lift.activateSteps = new[] { false };
			lift.switches = new GameObject[0];
			lift.activateOther = new GameObject[0];
		});
		Host.Run(0.5f);
		PlayerGroundHelper helper = Player.Instance.PlayerGroundHelper;
		// The helper sits at the position of the ground under the player, with zero velocity while
		// that ground is still.
		Assert.Equal(floor.transform.position, helper.transform.position);
		Assert.Equal(Vector3.zero, helper.Velocity);

		Input.SetAxis("Move Y", 1f);
		RunUntil(() => Player.Instance.transform.position.z > 3f, 5f);
		Input.SetAxis("Move Y", 0f);
		Host.Run(0.5f);
		Assert.Equal(lift.transform.position, helper.transform.position);
		Assert.Equal(Vector3.zero, helper.Velocity);
		lift.Activate(null);
		Host.Run(0.3f);
		// While the lift rises the helper reports an upward velocity. Once the lift reaches its
		// 1-unit waypoint the velocity is zero again.
		Assert.True(helper.Velocity.y > 0f, helper.Velocity.ToString());
		Host.Run(2f);
		Assert.Equal(lift.transform.position, helper.transform.position);
		Assert.Equal(Vector3.zero, helper.Velocity);
	}

	[Fact]
	public void EdgeDetectorFindsTheFarSideOfAGap()
	{
		EdgeProbe probe = null;
		GameObject bridge = null;
		Load(() =>
		{
			Floor(new Vector3(0f, -0.5f, -4f), new Vector3(4f, 1f, 11f));
			Floor(new Vector3(0f, -0.5f, 5.6f), new Vector3(4f, 1f, 5f));
			// The first floor ends at z 1.5 and the second starts at 3.1; the bridge fills the gap
			// between them when active.
			bridge = Floor(new Vector3(0f, -0.5f, 2.3f), new Vector3(4f, 1f, 1.6f));
			bridge.SetActive(false);
			Rigs.Player(new Vector3(0f, 0f, -5f));
			probe = new GameObject("Probe").AddComponent<EdgeProbe>();
			probe.transform.position = new Vector3(0f, 1f, 0f);
		});
		Host.Frame();
		// The probe reports a point at z 3.2, just past the far side of the gap.
		Assert.Equal(new Vector3(0f, 0f, 3.2f), probe.Edge);
		// Enabling the bridge, moving the probe sideways and turning it 90 degrees each leave the
		// reported edge unchanged.
		bridge.SetActive(true);
		probe.transform.position = new Vector3(1f, 1f, 0f);
		Host.Frame();
		Assert.Equal(new Vector3(0f, 0f, 3.2f), probe.Edge);
		probe.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Host.Frame();
		Assert.Equal(new Vector3(0f, 0f, 3.2f), probe.Edge);
	}

	[Fact]
	public void KillZoneKillsFadesAndReloadsOnce()
	{
		// builds counts scene constructions, so a second build means the level was reloaded.
		int builds = 0;
		Load(() =>
		{
			builds++;
			Floor(new Vector3(0f, -0.5f, 0f), new Vector3(10f, 1f, 20f));
			Rigs.Player(Vector3.zero);
			Rigs.Managers();
			// The pit zone spans z 3.5 to 4.5 ahead of the player.
			Zone("Pit", new Vector3(0f, 1f, 4f), new Vector3(4f, 2f, 1f)).AddComponent<Kill_Collider>().deathSFX = new AudioClip("Death", 1f);
		});
		// The 3.1 s wait lets the opening three-second fade from black finish before the walk
		// starts.
		Host.Run(3.1f);
		Player first = Player.Instance;
		Input.SetAxis("Move Y", 1f);
		RunUntil(() => first.IsDead, 5f);
		Input.SetAxis("Move Y", 0f);
		Host.Run(1.2f);
		// 1.2 s after death the screen is fully black, but the scene has not yet been rebuilt.
		Assert.Equal(1f, Fade_VFX.alpha);
		Assert.Equal(1, builds);
		Host.Run(1f);
		Assert.Equal(2, builds);
		Assert.False(Player.Instance.IsDead);
		// Three more seconds with no further rebuild show that the level reloads only once.
		Host.Run(3f);
		Assert.Equal(2, builds);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LandingOnAKillFloorKills()
	{
		Load(() =>
		{
			// Here the Kill_Collider sits on a solid floor rather than a trigger, so the player
			// dropped from y 2 dies on landing.
			Floor(new Vector3(0f, -0.5f, 0f), new Vector3(10f, 1f, 10f)).AddComponent<Kill_Collider>();
			Rigs.Player(new Vector3(0f, 2f, 0f));
			Rigs.Managers();
		});
		Host.Run(1.2f);
		Assert.True(Player.Instance.IsDead);
		Assert.True(Fade_VFX.alpha > 0.5f);
	}
}
