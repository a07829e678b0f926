/*
 * Tests ladder and ledge climbing by driving the player with Input axes and keys, stepping frames,
 * and asserting on states, positions and animator integers; the last tests call LadderObject,
 * LedgeObjectBox and MultiRay queries directly. BuildLadder and BuildLedge make the two courses.
 * Push taps an axis for one frame, RunUntil steps frames until a condition holds or the time runs
 * out, and Near compares vectors within a tolerance. An axis set with Input.SetAxis stays set
 * until it is reset, so tests zero each one when a phase ends.
 */
using System;
using UnityEngine;
using Xunit;

/// Ladders and ledges, and the rules they rest on.
public class ClimbTests : TestBase
{
	/// <summary>
	/// Read afresh on each use, so it always returns the current Player.Instance.
	/// </summary>
	static Player P { get { return Player.Instance; } }

	/// Ground, a 5-step ladder at z 1.5 facing +z with its trigger, an upper floor (top 4.5)
	/// behind the ladder's top.
	static LadderObject BuildLadder()
	{
		Rigs.Managers();
		Rigs.Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
		// The upper floor's top is at 4.5, and it spans z 2 to 8, just behind the ladder at z 1.5.
		Rigs.Box("Upper", new Vector3(0f, 4f, 5f), new Vector3(6f, 1f, 6f));
		GameObject go = new GameObject("Ladder");
		go.transform.position = new Vector3(0f, 0f, 1.5f);
		LadderObject ladder = go.AddComponent<LadderObject>();
		GameObject trig = new GameObject("LadderTrigger");
		trig.transform.parent = go.transform;
		// In world space the trigger is centred at (0, 1, 1) and spans z 0.4 to 1.6, in front of
		// the ladder.
		trig.transform.localPosition = new Vector3(0f, 1f, -0.5f);
		BoxCollider box = trig.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(1.2f, 2f, 1.2f);
		trig.AddComponent<LadderTrigger>();
		// The player starts at z -1 and walks +z into the trigger.
		Rigs.Player(new Vector3(0f, 0f, -1f));
		return ladder;
	}

	/// Ground and a 2.5 high wall (face at z 2) with a box ledge; the player walks at it from z 0.
	static LedgeObjectBox BuildLedge(float height = 2.5f)
	{
		Rigs.Managers();
		Rigs.Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
		// The box is centred at half its height, so its bottom sits on the ground; a depth of 2
		// puts its near face at z 2.
		LedgeObjectBox ledge = Rigs.Box("Wall", new Vector3(0f, height * 0.5f, 3f), new Vector3(4f, height, 2f)).AddComponent<LedgeObjectBox>();
		Rigs.Player(Vector3.zero);
		return ledge;
	}

	static void Push(string axis, float value)
	{
		// The axis is held for exactly one frame, so the player takes one step rather than moving
		// on.
		Input.SetAxis(axis, value);
		Host.Frame();
		Input.SetAxis(axis, 0f);
	}

	static bool RunUntil(Func<bool> done, float seconds)
	{
		// The frame count is seconds divided by FrameTime; done is checked before each frame and
		// once more at the end.
		for (int i = 0; i < seconds / Host.FrameTime; i++)
		{
			if (done()) return true;
			Host.Frame();
		}
		return done();
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void LadderEnterClimbAndLeaveAtTheTop()
	{
		Load(() => BuildLadder());
		Input.SetAxis("Move Y", 1f);
		// Walking into the trigger starts LadderClimb; once he is still, he hangs idle at the
		// ladder's base, (0, 0, 1.5).
		Assert.True(RunUntil(() => P.GetStateType() == Player.State.LadderClimb, 2f));
		Input.SetAxis("Move Y", 0f);
		Host.Run(0.5f);
		Near(new Vector3(0f, 0f, 1.5f), P.transform.position);
		Assert.Equal((int)PlayerAnim.LadderClimb.Idle, P.Animator.GetInteger("LadderClimbType"));

		// One tap up climbs one step of 1 unit, and one tap down climbs back.
		Push("Move Y", 1f);
		Host.Run(1.5f);
		Near(new Vector3(0f, 1f, 1.5f), P.transform.position);
		Push("Move Y", -1f);
		Host.Run(1.5f);
		Near(new Vector3(0f, 0f, 1.5f), P.transform.position);

		// Held up, he climbs off the top and stands on the upper floor at (0, 4.5, 2.5), a unit
		// behind the ladder.
		Input.SetAxis("Move Y", 1f);
		Assert.True(RunUntil(() => P.GetStateType() == Player.State.Stand, 8f));
		Input.SetAxis("Move Y", 0f);
		Near(new Vector3(0f, 4.5f, 2.5f), P.transform.position);
		Host.Run(1f);
		Assert.True(P.IsGrounded());
		Assert.InRange(P.transform.position.y, 4.45f, 4.55f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LadderActionLetsGoAndCollisionsComeBack()
	{
		Load(() => BuildLadder());
		Input.SetAxis("Move Y", 1f);
		Assert.True(RunUntil(() => P.GetStateType() == Player.State.LadderClimb, 2f));
		Host.Run(1.5f);
		Input.SetAxis("Move Y", 0f);
		Host.Run(1.5f);
		Assert.True(P.transform.position.y > 0.9f);

		// Space lets go from above y 0.9, and he lands standing at y 0, so he collides with the
		// ground again.
		Input.PressKey(KeyCode.Space);
		Host.Run(1.5f);
		Assert.Equal(Player.State.Stand, P.GetStateType());
		Assert.InRange(P.transform.position.y, -0.05f, 0.05f);
	}

	[Fact]
	public void LadderRefusedWhenTheCameraFacesAway()
	{
		// Turned to face -z and moved with Move Y -1, he passes z 1 but never starts to climb.
		Load(() => { BuildLadder(); GameObject.Find("PLAYER").transform.rotation = Quaternion.Euler(0f, 180f, 0f); });
		Input.SetAxis("Move Y", -1f);
		Assert.False(RunUntil(() => P.GetStateType() == Player.State.LadderClimb, 2f));
		Assert.True(P.transform.position.z > 1f);
	}

	[Fact]
	public void LadderNearestStepAndExits()
	{
		LadderObject ladder = null;
		Load(() => ladder = BuildLadder());
		Host.Frame();
		int index;
		// Both y 2.4 and y 2.5 give step 2, whatever the horizontal position, and anything far
		// above counts as the last step.
		ladder.GetNearestStepPos(new Vector3(0f, 2.4f, 0f), out index);
		Assert.Equal(2, index);
		ladder.GetNearestStepPos(new Vector3(0f, 2.5f, 1.5f), out index);
		Assert.Equal(2, index);
		Assert.True(ladder.IsOnLastStep(new Vector3(0f, 40f, 0f)));

		// Index 0 is ahead along the ladder's +z, 1 is +x, 2 is behind and 3 is -x; the cases x
		// 0.5 against z 1 and x 1 against z 0.9 show the split falls near 45 degrees.
		Assert.Equal(0, ladder.GetDirectionToStepIndex(new Vector3(0.5f, 0f, 1f)));
		Assert.Equal(1, ladder.GetDirectionToStepIndex(new Vector3(1f, 0f, 0.9f)));
		Assert.Equal(2, ladder.GetDirectionToStepIndex(Vector3.back));
		Assert.Equal(3, ladder.GetDirectionToStepIndex(new Vector3(-1f, 0f, 0.9f)));

		Vector3 exit;
		// Going forward from the top reaches the upper floor, and going sideways at the bottom
		// steps 1 unit aside; going sideways at the top and forward at the bottom have no exit.
		Assert.True(ladder.GetExitPos(new Vector3(0f, 4f, 1.5f), Vector3.forward, out exit));
		Near(new Vector3(0f, 4.5f, 2.5f), exit);
		Assert.True(ladder.GetExitPos(new Vector3(0f, 0f, 1.5f), Vector3.right, out exit));
		Near(new Vector3(1f, 0f, 1.5f), exit);
		Assert.False(ladder.GetExitPos(new Vector3(0f, 4f, 1.5f), Vector3.right, out exit));
		Assert.False(ladder.GetExitPos(new Vector3(0f, 0f, 1.5f), Vector3.forward, out exit));
	}

	[Fact]
	public void LedgeGrabShimmyAndClimbUp()
	{
		Load(() => BuildLedge());
		Input.SetAxis("Move Y", 1f);
		// He grabs the ledge and hangs against the face at z 2, held at y 0.34.
		Assert.True(RunUntil(() => P.GetStateType() == Player.State.LedgeClimb, 3f));
		Input.SetAxis("Move Y", 0f);
		Host.Run(0.3f);
		Near(new Vector3(0f, 0.34f, 2f), P.transform.position);
		Assert.Equal((int)PlayerAnim.LedgeClimb.Idle, P.Animator.GetInteger("LedgeClimbType"));

		// One tap right shimmies 0.6 along the edge.
		Push("Move X", 1f);
		Host.Run(2.5f);
		Near(new Vector3(0.6f, 0.34f, 2f), P.transform.position);

		// A tap up climbs him onto the top at y 2.5, a quarter unit past the edge.
		Input.SetAxis("Move Y", 1f);
		Host.Frame();
		Input.SetAxis("Move Y", 0f);
		Assert.True(RunUntil(() => P.GetStateType() == Player.State.Stand, 3f));
		Host.Run(0.5f);
		Assert.Equal(Player.State.Stand, P.GetStateType());
		Near(new Vector3(0.6f, 2.5f, 2.25f), P.transform.position, 0.1f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LedgeHangOnlyRefusesUpAndActionBlocksRegrabForASecond()
	{
		LedgeObjectBox ledge = null;
		// With HangOnly set, holding up for 2 s leaves him hanging at about y 0.34.
		Load(() => { ledge = BuildLedge(); ledge.HangOnly = true; });
		Input.SetAxis("Move Y", 1f);
		Assert.True(RunUntil(() => P.GetStateType() == Player.State.LedgeClimb, 3f));
		Host.Run(2f);
		Assert.Equal(Player.State.LedgeClimb, P.GetStateType());
		Assert.InRange(P.transform.position.y, 0.3f, 0.4f);

		// Space drops him, and he is off the ledge by 0.8 s; the same held input grabs again
		// within the next 0.5 s, about a second after he let go.
		Input.PressKey(KeyCode.Space);
		Host.Run(0.8f);
		Assert.NotEqual(Player.State.LedgeClimb, P.GetStateType());
		Assert.True(RunUntil(() => P.GetStateType() == Player.State.LedgeClimb, 0.5f));
	}

	[Fact]
	public void LedgeCircleGrabbedAtTheMiddleOfItsNearestSide()
	{
		Load(() =>
		{
			Rigs.Managers();
			Rigs.Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
			GameObject pillar = new GameObject("Pillar");
			pillar.transform.position = new Vector3(0f, 0f, 3f);
			CapsuleCollider cap = pillar.AddComponent<CapsuleCollider>();
			cap.radius = 1f;
			cap.height = 2.5f;
			cap.center = new Vector3(0f, 1.25f, 0f);
			// The pillar has radius 1 and is centred at z 3, so from the origin the nearest part
			// of it is its -z side.
			pillar.AddComponent<LedgeObjectCircle>();
			Rigs.Player(Vector3.zero);
		});
		Input.SetAxis("Move Y", 1f);
		Assert.True(RunUntil(() => P.GetStateType() == Player.State.LedgeClimb, 3f));
		Input.SetAxis("Move Y", 0f);
		Host.Run(0.5f);
		// Eight sides of 0.77: the side from 225 to 270 degrees, held at its middle, facing in.
		Near(new Vector3(-0.354f, 0.34f, 3f - 0.854f), P.transform.position);
		Near(new Vector3(0.383f, 0f, 0.924f), P.transform.forward);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LedgeEdgesNearestAndPosOnEdge()
	{
		LedgeObjectBox high = null, low = null, based = null;
		Load(() =>
		{
			high = BuildLedge();
			low = Rigs.Box("Low", new Vector3(6f, 1f, 0f), new Vector3(2f, 2f, 2f)).AddComponent<LedgeObjectBox>();
			// The same wall with its pivot at its base.
			GameObject wall = Rigs.Box("Based", new Vector3(-6f, 0f, 3f), new Vector3(4f, 2.5f, 2f));
			((BoxCollider)wall.collider).center = new Vector3(0f, 1.25f, 0f);
			based = wall.AddComponent<LedgeObjectBox>();
		});
		Host.Frame();
		// Every edge of the 2.5 high wall is valid, no edge of the 2 high Low box is, and the wall
		// has a LedgeTrigger child.
		Assert.All(high.EdgeInfos, e => Assert.True(e.Valid));
		Assert.All(low.EdgeInfos, e => Assert.False(e.Valid));
		Assert.NotNull(high.GetComponentInChildren<LedgeTrigger>());

		int index;
		Vector3 closest;
		// From (3, 0, 3.2) the nearest edge is index 1, the wall's side at x 2, and the closest
		// point on it keeps z 3.2.
		LedgeObject.EdgeInfo edge = high.FindNearestEdgeInfo(new Vector3(3f, 0f, 3.2f), out index, out closest);
		Assert.Equal(1, index);
		Near(new Vector3(2f, 0.34f, 3.2f), closest);
		// Edge 0 is the near face at z 2, from x -2 to 2; asked from x -5, the point stops at x
		// -1.5, half a unit in from the corner.
		Near(new Vector3(-1.5f, 0.34f, 2f), high.FindPosOnEdge(high.EdgeInfos[0], new Vector3(-5f, 0f, 0f)));
		// On edge 1, which runs from z 2 to 4, a query from z -9 stops at z 2.5.
		Near(new Vector3(2f, 0.34f, 2.5f), high.FindPosOnEdge(edge, new Vector3(3f, 0f, -9f)));
		// With its pivot at the base, the wall gives the same ledge height, 0.34, as the centred
		// wall.
		Near(new Vector3(-6f, 0.34f, 2f), based.FindPosOnEdge(based.EdgeInfos[0], new Vector3(-6f, 0f, 0f)));
	}

	[Fact]
	public void MultiRayStopsAtItsFirstHit()
	{
		// A is at x 0 and B at x 2, both unit boxes centred at z 2, so their near faces are at z
		// 1.5.
		Load(() => { Rigs.Box("A", new Vector3(0f, 0f, 2f), Vector3.one); Rigs.Box("B", new Vector3(2f, 0f, 2f), Vector3.one); });
		MultiRay ray = new MultiRay(3);
		// Step 0 goes right along z 0 and hits nothing; step 1 continues forward from its end at
		// (2, 0, 0) and meets B.
		ray.SetStep(new Vector3(-2f, 0f, 0f), Vector3.right, 4f);
		ray.AddStep(Vector3.forward, 4f);
		// Step 2 is aimed straight at A, but casting stops at step 1's hit, so step 2 reports no
		// hit.
		ray.SetStep(new Vector3(0f, 0f, 0f), Vector3.forward, 4f);
		Assert.True(ray.Cast(~0));
		Assert.False(ray.Step[0].IsHit);
		Assert.True(ray.Step[1].IsHit);
		Assert.Equal("B", ray.Step[1].HitCollider.name);
		Near(new Vector3(2f, 0f, 1.5f), ray.Step[1].HitPos);
		Assert.False(ray.Step[2].IsHit);
		Assert.False(ray.Cast(~0));
	}
}
