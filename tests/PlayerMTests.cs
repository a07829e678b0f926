using UnityEngine;
using Xunit;

/// <summary>
/// Player_M, the mouse-driven controller, in a scene of floors, a loose crate and a
/// platform, driven by the mouse.
/// </summary>
public class PlayerMTests : TestBase
{
	/// The Player_M object as its prefab held it: controller, sound, clips, and the main camera
	/// as a child at eye height.
	static Player_M MakePlayer(Vector3 position)
	{
		GameObject go = new GameObject("PlayerM");
		go.transform.position = position;
		go.AddComponent<CharacterController>();
		go.AddComponent<AudioSource>();
		Player_M player = go.AddComponent<Player_M>();
		player.footstepSFX = new AudioClip("Footstep", 0.5f);
		player.jumpSFX = new AudioClip("Jump", 0.5f);
		player.landSFX = new AudioClip("Land", 0.5f);
		player.climbSFX = new AudioClip("Climb", 0.5f);
		player.lookSens = 0.01f;
		player.jump = 5f;
		GameObject cam = new GameObject("Camera");
		cam.tag = "MainCamera";
		cam.transform.parent = go.transform;
		cam.transform.localPosition = new Vector3(0f, 0.7f, 0f);
		cam.AddComponent<Camera>();
		return player;
	}

	static GameObject Body(GameObject go, bool kinematic)
	{
		go.AddComponent<Rigidbody>().isKinematic = kinematic;
		return go;
	}

	static void Mouse(float x, float y, bool left, bool right)
	{
		Input.mousePosition = new Vector3(x, y, 0f);
		Input.SetMouseButton(0, left);
		Input.SetMouseButton(1, right);
	}

	[Fact]
	public void WalksPushesJumpsAndRidesAPlatform()
	{
		Player_M p = null;
		GameObject crate = null, platform = null;
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 4f), new Vector3(6f, 1f, 14f));
			crate = Body(Rigs.Box("Crate", new Vector3(0f, 1f, 3f), new Vector3(1f, 2f, 1f)), false);
			platform = Body(Rigs.Box("Platform", new Vector3(7f, -3.5f, 10f), new Vector3(8f, 1f, 40f)), true);
			Rigs.Box("Dock", new Vector3(18f, -3.5f, 10f), new Vector3(14f, 1f, 40f));
			p = MakePlayer(new Vector3(0f, 1f, 0f));
		});
		Transform cam = Camera.main.transform;
		// Cursor at the centre: no turn; what is under it is the crate.
		Mouse(640f, 360f, false, false);
		Host.Run(0.5f);
		Assert.True(Quaternion.Angle(cam.rotation, Quaternion.identity) < 0.01f);
		Assert.Equal(crate.transform, p.lookingAt);
		Assert.InRange(p.touchDist, 6.5f, 7f);

		// Left button: walks at the crate, grabs it close up and pushes it.
		Mouse(640f, 360f, true, false);
		Host.Run(1.5f);
		Assert.True(p.transform.position.z > 1.5f);
		Assert.Same(crate.GetComponent<Rigidbody>(), p.pushBody);
		Assert.Equal(3f, Player_M.maxSpeed);
		Assert.True(crate.transform.position.z > 3.3f);

		// Released: lets go and slows to a stop.
		Mouse(640f, 360f, false, false);
		Host.Run(1f);
		Assert.Null(p.pushBody);
		Assert.Equal(6f, Player_M.maxSpeed);
		Assert.Equal(0f, p.speed);

		// Right button: backs up at half maxSpeed, and with the crate close, pulls it along.
		float z = p.transform.position.z, crateZ = crate.transform.position.z;
		Mouse(640f, 360f, false, true);
		Host.Run(1f);
		Assert.Same(crate.GetComponent<Rigidbody>(), p.pushBody);
		Assert.Equal(10f, p.force);
		Assert.Equal(3f, Player_M.maxSpeed);
		Assert.InRange(p.speed, -1.5f, -1f);
		Assert.True(p.transform.position.z < z - 0.5f);
		Assert.True(crate.transform.position.z < crateZ - 0.3f);

		// Cursor at the right edge, low: the camera turns right and down toward the dock under it.
		Mouse(1280f, 200f, false, false);
		Host.Run(1.5f);
		Assert.Null(p.pushBody);
		Assert.Equal(6f, Player_M.maxSpeed);
		Assert.InRange(cam.eulerAngles.y, 40f, 50f);
		Assert.InRange(cam.eulerAngles.x, 5f, 15f);
		Assert.Equal("Dock", p.lookingAt.name);

		// Walks to the right edge, jumps over the drop and lands on the platform with a sound.
		Mouse(1280f, 200f, true, false);
		float top = 0f;
		for (int i = 0; i < 150 && p.transform.parent != platform.transform; i++)
		{
			Host.Frame();
			top = Mathf.Max(top, p.transform.position.y);
		}
		Assert.True(top > 1.5f);
		Assert.Same(platform.transform, p.transform.parent);
		Assert.Equal("Land", GameObject.Find("One shot audio").audio.clip.name);

		// Rides the platform as it moves.
		Mouse(1280f, 200f, false, false);
		Host.Run(1f);
		Vector3 before = p.transform.position;
		for (int i = 0; i < 60; i++)
		{
			platform.transform.position += new Vector3(0f, 0f, 2f / 60f);
			Host.Frame();
		}
		Assert.InRange(p.transform.position.z - before.z, 1.9f, 2.1f);

		// Walks onto the dock, which has no rigidbody: unparented.
		Mouse(1280f, 200f, true, false);
		Host.Run(2f);
		Assert.True(p.transform.position.x > 11.5f);
		Assert.Null(p.transform.parent);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PitchIsHeldWithin45Degrees()
	{
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
			MakePlayer(new Vector3(0f, 1f, 0f));
		});
		Transform cam = Camera.main.transform;
		// The cursor kept moving at the bottom edge: each move aims 30 degrees lower.
		for (int i = 0; i < 120; i++)
		{
			Mouse(640f, i % 2, false, false);
			Host.Frame();
		}
		Assert.InRange(cam.eulerAngles.x, 44f, 45.01f);
		for (int i = 0; i < 180; i++)
		{
			Mouse(640f, 720 - i % 2, false, false);
			Host.Frame();
		}
		Assert.InRange(cam.eulerAngles.x, 314.99f, 316f);
	}

	[Fact]
	public void GrabsCloserThan1ForwardOr1_5Back()
	{
		Player_M p = null;
		GameObject crate = null;
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
			crate = Body(Rigs.Box("Crate", new Vector3(0f, 1f, 1.4f), new Vector3(1f, 2f, 1f)), false);
			p = MakePlayer(new Vector3(0f, 1f, 0f));
		});
		Mouse(640f, 360f, false, false);
		Host.Run(0.2f);
		// touchDist 0.9 * 0.9 + 0.7 * 0.7 = 1.3: too far to push, near enough to pull.
		Assert.InRange(p.touchDist, 1.25f, 1.35f);
		// Pulling with the cursor on the sky takes hold of nothing.
		Mouse(640f, 720f, false, true);
		Host.Frame();
		Assert.Null(p.lookingAt);
		Assert.Null(p.pushBody);
		Mouse(640f, 360f, true, false);
		Host.Frame();
		Assert.Null(p.pushBody);
		Mouse(640f, 360f, false, true);
		Host.Frame();
		Assert.Same(crate.GetComponent<Rigidbody>(), p.pushBody);
	}

	[Fact]
	public void WalksWithNothingEverUnderTheCursor()
	{
		Player_M p = null;
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
			p = MakePlayer(new Vector3(0f, 1f, 0f));
		});
		// The cursor on the sky from the start.
		Mouse(640f, 720f, true, false);
		Host.Run(0.5f);
		Assert.True(p.speed > 1f);
		Assert.Empty(Host.Errors);
	}

	/// Floor at 0 to z 5, a step of 0.5 down to z 9, then a drop of 2.5.
	static Player_M Steps(Vector3 start)
	{
		Player_M p = null;
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 1f), new Vector3(6f, 1f, 8f));
			Rigs.Box("Step", new Vector3(0f, -1f, 7f), new Vector3(6f, 1f, 4f));
			Rigs.Box("Low", new Vector3(0f, -3.5f, 19f), new Vector3(6f, 1f, 20f));
			p = MakePlayer(start);
		});
		// The cursor on the floor ahead.
		Mouse(640f, 120f, true, false);
		return p;
	}

	[Fact]
	public void JumpsOnlyWhereTheGroundAheadIsOver1_75Below()
	{
		Player_M p = Steps(new Vector3(0f, 1f, 0f));
		float top = 0f;
		while (p.transform.position.z < 8.3f)
		{
			Host.Frame();
			top = Mathf.Max(top, p.transform.position.y);
		}
		// Stepped down 0.5 without a jump.
		Assert.True(top < 1.05f);
		Assert.InRange(p.transform.position.y, 0.4f, 0.6f);
		// Jumps where the ground is 3.5 below: rises off the step.
		top = 0f;
		for (int i = 0; i < 40; i++)
		{
			Host.Frame();
			top = Mathf.Max(top, p.transform.position.y);
		}
		Assert.True(top > 0.8f);
	}

	[Fact]
	public void JumpsOnlyWhenFasterThan1()
	{
		// At the edge of the step, the ground half a unit ahead is the low floor, 3.5 below.
		Player_M p = Steps(new Vector3(0f, 0.5f, 8.7f));
		for (int i = 0; i < 4; i++) Host.Frame();
		Assert.InRange(p.speed, 0.5f, 1f);
		Assert.True(p.canJump);
		Assert.True(p.moveDir.y <= 0f);
		float top = 0f;
		for (int i = 0; i < 30; i++)
		{
			Host.Frame();
			top = Mathf.Max(top, p.transform.position.y);
		}
		Assert.True(top > 0.8f);
	}

	[Fact]
	public void AJumpIsKeptTillAPhysicsStepLiftsIt()
	{
		Player_M p = Steps(new Vector3(0f, 0.5f, 8.7f));
		// Four frames to a physics step.
		Host.FrameTime = 0.005f;
		Host.Frame();
		for (int i = 0; i < 400 && p.canJump; i++) Host.Frame();
		Assert.False(p.canJump);
		// The button is let go at once: the jump goes on.
		Mouse(640f, 120f, false, false);
		float top = 0f;
		for (int i = 0; i < 100; i++)
		{
			Host.Frame();
			top = Mathf.Max(top, p.transform.position.y);
		}
		Assert.True(top > 0.8f);
	}
}
