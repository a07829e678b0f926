/*
 * Tests the Boy companion's following, standing, staying, sleeping and holding, and the bear he
 * carries. Each test builds its own scene through Scene, then steps time with Host.Frame and
 * Host.Run. It asserts on his state, NavMeshAgent, position, facing, animator integers and the
 * bear's pose. Unless live is set, the player is disabled and the test moves him by hand as a
 * fixed mark, so each reaction of the boy can be checked in isolation. Scene must run before
 * Boy.Instance or Player.Instance is read, since both come from the loaded objects.
 */
using UnityEngine;
using Xunit;

public class BoyTests : TestBase
{
	/// The boy and the player, who only marks a place unless live is set.
	static Boy Scene(Vector3 player, bool live = false)
	{
		Load(() =>
		{
			// The floor's top is at y 0, and the boy starts at the origin on it, so the distances
			// checked below are along flat ground.
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f), "Solid");
			Rigs.Player(player);
			Rigs.Managers();
			Rigs.Boy(Vector3.zero);
		});
		// Set after Load, once the player component exists; left false, the player stays wherever
		// the test places him.
		Player.Instance.enabled = live;
		return Boy.Instance;
	}

	/// <summary>
	/// This is full 3D distance between the player and the boy, used for the stop-range checks.
	/// </summary>
	static float Dist(Boy boy) { return Vector3.Distance(Player.Instance.transform.position, boy.transform.position); }

	[Fact]
	public void BoyFollowsPlayerWithBearAndHandIK()
	{
		// The player is live and 10 units ahead on +z, far enough that the boy must walk.
		Boy boy = Scene(new Vector3(0f, 0f, 10f), true);
		Host.Frame();
		Assert.Equal(Boy.State.Follow, boy.GetStateType());
		Assert.True(boy.NavAgent.enabled);
		Host.Run(1f);
		// After a second of following, the agent runs at the teddy walk speed cap.
		Assert.Equal(boy.WalkTeddySpeedMax, boy.NavAgent.speed);
		Assert.True(boy.transform.position.z > 0.5f);
		Host.Run(20f);
		Vector3 stop = boy.transform.position;
		// He stops between 1.9 and 2 units from the player, just inside the 2 the test names
		// mention.
		Assert.InRange(Dist(boy), 1.9f, 2f);
		Host.Run(1f);
		// Once stopped he does not creep, and the body mesh sits exactly on the root.
		Assert.Equal(stop, boy.transform.position);
		Assert.Equal(stop, boy.BodyMesh.transform.position);
		// The bear is unparented, yet it still sits on its attach point, and the right-hand IK
		// goal is the body mesh's IKObj.
		Assert.Null(boy.Bear.transform.parent);
		Assert.Equal(boy.Bear.AttachObj.transform.position, boy.Bear.transform.position);
		Assert.Equal(boy.BodyMesh.GetComponent<BoyMesh>().IKObj.position, boy.Animator.GetIKPosition(AvatarIKGoal.RightHand));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FollowStandsWithin4WalksBeyondAndStopsWithin2()
	{
		// At 3 units, inside 4, the boy only turns to face +x and stays at the origin.
		Boy boy = Scene(new Vector3(3f, 0f, 0f));
		Host.Run(1f);
		Assert.Equal(Vector3.zero, boy.transform.position);
		Assert.Equal(Vector3.right, boy.Direction);
		// At 4.5, beyond 4, he sets off with the teddy walk type.
		Player.Instance.transform.position = new Vector3(4.5f, 0f, 0f);
		Host.Run(1f);
		Assert.Equal((int)BoyAnim.Walk.Teddy, boy.Animator.GetInteger("WalkType"));
		Host.Run(10f);
		Assert.InRange(Dist(boy), 1.9f, 2f);
		Vector3 stop = boy.transform.position;
		// 3.5 units ahead of the stopped boy, inside 4, so he turns to +z without moving.
		Player.Instance.transform.position = stop + new Vector3(0f, 0f, 3.5f);
		Host.Run(2f);
		Assert.Equal(stop, boy.transform.position);
		Assert.Equal(Vector3.forward, boy.Direction);
	}

	[Fact]
	public void PlayerOnAWallIsOutOfReachTillHeComesDown()
	{
		Boy boy = Scene(new Vector3(0f, 0f, 6f));
		Rigs.Box("Wall", new Vector3(0f, 1.25f, 10f), new Vector3(4f, 2.5f, 4f));	// face at z 8
		Host.Run(1f);
		// Up on the wall: his partial path ends 0.5 short of its face; there he stands.
		Player.Instance.transform.position = new Vector3(0f, 2.5f, 11.5f);
		Host.Run(16f);
		// The wall's top at y 2.5 cannot be reached, so the agent's path stays partial, and 7.45
		// to 7.5 is its end 0.5 short of the face at z 8.
		Assert.Equal(NavMeshPathStatus.PathPartial, boy.NavAgent.pathStatus);
		Assert.InRange(boy.transform.position.z, 7.45f, 7.5f);
		// Standing two frames running, not setting off again each other frame.
		Assert.Equal(0, boy.Animator.GetInteger("WalkType"));
		Host.Frame();
		// One frame later he shows the teddy idle type rather than starting to walk again.
		Assert.Equal((int)BoyAnim.Idle.Teddy, boy.Animator.GetInteger("IdleType"));
		// Back on the floor at z 3 the path is whole again, so within a second he walks back below
		// z 7.3.
		Player.Instance.transform.position = new Vector3(0f, 0f, 3f);
		Host.Run(1f);
		Assert.True(boy.transform.position.z < 7.3f);
	}

	[Fact]
	public void StayOnlyTurnsAndSleepPosesTheBodyMesh()
	{
		Boy boy = Scene(new Vector3(0f, 0f, 10f));
		Host.Run(1f);
		// SetState takes effect on the next frame, so straight after the call the state still
		// reads Follow.
		boy.SetState(Boy.State.Stay);
		Assert.Equal(Boy.State.Follow, boy.GetStateType());
		Host.Frame();
		Assert.Equal(Boy.State.Stay, boy.GetStateType());
		Vector3 stay1 = boy.transform.position;
		// In Stay he turns toward the player 2 units to his left, but he never moves, not even
		// with the player 20 away.
		Player.Instance.transform.position = stay1 + new Vector3(-2f, 0f, 0f);
		Host.Run(2f);
		Assert.Equal(stay1, boy.transform.position);
		Assert.Equal(Vector3.left, boy.Direction);
		Player.Instance.transform.position = new Vector3(0f, 0f, 20f);
		Host.Run(2f);
		Assert.Equal(stay1, boy.transform.position);

		// For Sleep the root is moved and turned by hand; one frame later the body mesh matches
		// its position and its 90 degree yaw.
		boy.SetState(Boy.State.Sleep);
		boy.transform.position = new Vector3(5f, 0f, 5f);
		boy.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Host.Frame();
		Assert.Equal(boy.transform.position, boy.BodyMesh.transform.position);
		Assert.Equal(90f, boy.BodyMesh.transform.eulerAngles.y, 3);
	}

	[Fact]
	public void HoldChangesTheAgentAndRestoresIt()
	{
		Boy boy = Scene(new Vector3(0f, 0f, 10f));
		Host.Run(0.5f);
		NavMeshAgent agent = boy.NavAgent;
		boy.SetState(Boy.State.Hold);
		Host.Run(1f);
		Assert.Equal(Boy.State.Hold, boy.GetStateType());
		// Hold sets speed 10, acceleration 100 and angular speed 360, packed into one Vector3 so a
		// single assert compares all three.
		Assert.Equal(new Vector3(10f, 100f, 360f), new Vector3(agent.speed, agent.acceleration, agent.angularSpeed));
		boy.SetState(Boy.State.Stay);
		Host.Frame();
		// Leaving Hold for Stay sets them back to 0.6, 8 and 120.
		Assert.Equal(new Vector3(0.6f, 8f, 120f), new Vector3(agent.speed, agent.acceleration, agent.angularSpeed));
	}

	[Fact]
	public void BearCopiesAttachPoseTurnsAtMost360ASecondAndHides()
	{
		Boy boy = Scene(new Vector3(0f, 0f, 3f));
		Bear bear = boy.Bear;
		Transform attach = bear.AttachObj.transform;
		Host.Frame();
		// The attach point moves 1 unit on x and turns to 30 degrees; within 0.1 s the bear copies
		// both and the hand IK follows.
		attach.position += new Vector3(1f, 0f, 0f);
		attach.rotation = Quaternion.Euler(0f, 30f, 0f);
		Host.Run(0.1f);
		Assert.Equal(attach.position, bear.transform.position);
		Assert.Equal(attach.position, boy.Animator.GetIKPosition(AvatarIKGoal.RightHand));
		Assert.Equal(0f, Quaternion.Angle(attach.rotation, bear.transform.rotation), 2);

		// Detached, the bear turns at most 360 degrees a second, so 0.1 s allows 36; the lower
		// bound of 28 shows it turns steadily rather than snapping.
		bear.CanAttach = false;
		Quaternion start = bear.transform.rotation;
		Host.Run(0.1f);
		Assert.InRange(Quaternion.Angle(start, bear.transform.rotation), 28f, 36.1f);
		Host.Run(1f);
		// A second later it has settled facing along the attach point's right axis.
		Assert.Equal(0f, Quaternion.Angle(Quaternion.LookRotation(attach.right), bear.transform.rotation), 2);
		bear.CanAttach = true;
		// With the teddy disabled the bear goes inactive and stays where it was left, no longer
		// following the attach point.
		boy.EnableTeddy(false);
		Vector3 left = bear.transform.position;
		attach.position += Vector3.forward;
		Host.Run(0.5f);
		Assert.False(bear.gameObject.activeInHierarchy);
		Assert.Equal(left, bear.transform.position);
	}
}
