/*
 * Drives Player through the simulated host using Move Y, the right-stick axes and the crouch key,
 * over scenes of Solid boxes. It reads back the player's state, velocity, camera pose, collider
 * height and health. Start builds the geometry first, then the player and managers, and returns
 * Player.Instance. Health reads the private mHealth by reflection for the fall and regeneration
 * checks. Speed drops the vertical part of the velocity, so it measures ground speed.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// Walking, looking, jumping, falling and crouching, through Player, its states and
/// CameraPlayer.
public class PlayerMoveTests : TestBase
{
	static Player Start(Vector3 at, Action geometry)
	{
		Load(() => { geometry(); Rigs.Player(at); Rigs.Managers(); });
		return Player.Instance;
	}

	static void Floor() { Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), "Solid"); }

	static float Health(Player p)
	{
		// The name must match Player's private field exactly, or GetField returns null.
		return (float)typeof(Player).GetField("mHealth", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p);
	}

	static float Speed(Player p)
	{
		Vector3 v = p.rigidbody.velocity;
		v.y = 0f;
		return v.magnitude;
	}

	static void PressCrouch()
	{
		// One frame runs after the press so the key is read before the caller continues.
		Input.PressKey(KeyCode.LeftControl);
		Host.Frame();
	}

	[Fact]
	public void WalkLookJumpAtADropFallAndRegenerate()
	{
		Player p = Start(Vector3.zero, () =>
		{
			Rigs.Box("Upper", new Vector3(1.5f, -0.5f, 0f), new Vector3(13f, 1f, 10f), "Solid");	// x -5..8
			Rigs.Box("Lower", new Vector3(19f, -4.5f, 0f), new Vector3(22f, 1f, 10f), "Solid");	// 4 below, x 8..30
		});
		Host.Run(0.2f);
		// The right stick turns the camera 90 degrees to the right (100 degrees a second).
		Input.SetAxis("PS4 Right Horizontal", 0.9f);
		Host.Run(1f);
		Input.SetAxis("PS4 Right Horizontal", 0f);
		Host.Run(0.2f);
		// The turn is checked to within 2 degrees of world right.
		Assert.True(Vector3.Angle(p.CameraPlayer.transform.forward, Vector3.right) < 2f);

		Input.SetAxis("Move Y", 1f);
		Host.Run(0.3f);
		Assert.Equal(Player.State.Move, p.GetStateType());
		Assert.True(p.audio.isPlaying && p.audio.loop && p.audio.clip == p.FootstepSFX);
		while (p.transform.position.x < 7f && Time.time < 10f) Host.Frame();
		Assert.InRange(Speed(p), 4f, 5.01f);
		// Velocity almost entirely along x shows the walk follows the turned camera.
		Assert.True(p.rigidbody.velocity.x > 0.99f * Speed(p));

		float up = 0f;
		bool left = false;
		// Over 90 frames the player must jump at the drop with upward velocity above 1, leave the
		// ground, and land on Lower, whose top is at y -4.
		for (int i = 0; i < 90; i++)
		{
			Host.Frame();
			up = Mathf.Max(up, p.rigidbody.velocity.y);
			left |= !p.IsGrounded();
		}
		Assert.True(up > 1f && left && p.IsGrounded());
		Assert.InRange(p.transform.position.y, -4.05f, -3.9f);
		float hurt = Health(p);
		// The 4-unit fall costs health but does not kill.
		Assert.InRange(hurt, 0.2f, 0.9f);

		Input.SetAxis("Move Y", 0f);
		Host.Run(1f);
		Assert.Equal(Player.State.Stand, p.GetStateType());
		Assert.False(p.audio.isPlaying);
		// One second of standing regenerates 0.2 health.
		Assert.Equal(hurt + 0.2f, Health(p), 2);

		// Pitch stops at straight down: two seconds down, then one up, leave the camera looking up.
		Input.SetAxis("PS4 Right Vertical Win", 1f);
		Host.Run(2f);
		Assert.True(p.CameraPlayer.transform.forward.y < -0.99f);
		Input.SetAxis("PS4 Right Vertical Win", -1f);
		Host.Run(1f);
		Assert.True(p.CameraPlayer.transform.forward.y > 0.1f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CrawlThroughALowTunnelAndStandUpOutside()
	{
		Player p = Start(Vector3.zero, () =>
		{
			Floor();
			Rigs.Box("Roof", new Vector3(0f, 1.5f, 5f), new Vector3(4f, 1f, 4f), "Solid");	// underside 1.0, z 3..7
		});
		Host.Run(0.2f);
		PressCrouch();
		Host.Run(0.2f);
		// Crouching in place uses the crouch height; moving while crouched switches to the lower
		// crawl height.
		Assert.Equal(p.CrouchCollHeight, p.CapsuleColl.height);

		Input.SetAxis("Move Y", 1f);
		Host.Run(0.5f);
		Assert.Equal(p.CrawlCollHeight, p.CapsuleColl.height);
		while (p.transform.position.z < 5f && Time.time < 10f) Host.Frame();
		// Crawling is about half the walking speed of 4 to 5.
		Assert.InRange(Speed(p), 2.2f, 2.51f);
		Assert.True(p.audio.isPlaying && p.audio.clip == p.CrawlSFX);
		Assert.InRange(p.CameraPlayer.transform.position.y, 0.5f, 0.7f);

		// Stopped under the roof he stays crawl-low and cannot stand up.
		Input.SetAxis("Move Y", 0f);
		Host.Run(2.5f);
		PressCrouch();
		Host.Run(0.5f);
		Assert.Equal(Player.State.Crouch, p.GetStateType());
		Assert.Equal(p.CrawlCollHeight, p.CapsuleColl.height);
		Assert.InRange(p.CameraPlayer.transform.position.y, 0.5f, 0.7f);

		Input.SetAxis("Move Y", 1f);
		while (p.transform.position.z < 8f && Time.time < 20f) Host.Frame();
		// Roof ends at z 7, so at z 8 the crouch key stands the player up into Move with the
		// original collider height.
		PressCrouch();
		Host.Run(0.2f);
		Assert.Equal(Player.State.Move, p.GetStateType());
		Assert.Equal(p.OriCollHeight, p.CapsuleColl.height);
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData(2.5f)]
	[InlineData(6f)]
	public void FallDamageIsTheDropPastMinOverTheRange(float drop)
	{
		Player p = Start(new Vector3(0f, drop, 0f), Floor);
		for (int i = 0; i < 120 && !p.IsGrounded(); i++) Host.Frame();
		float fallen = drop - p.transform.position.y;
		// Expected health is 1 minus the fall beyond MinFallHeight as a fraction of the range up
		// to MaxFallHeight, clamped to 0..1. If the heights were 2 and 6, a 2.5 fall would give 1
		// - 0.5/4 = 0.875.
		float health = Mathf.Clamp01(1f - Mathf.Max(0f, fallen - p.MinFallHeight) / (p.MaxFallHeight - p.MinFallHeight));
		Assert.Equal(health, Health(p), 3);
		// The player must be dead exactly when the expected health is 0.
		Assert.Equal(health == 0f, p.IsDead);
	}

	[Fact]
	public void ThreeSecondsInTheAirKillAndReloadLevel0()
	{
		// With no geometry, the player falls without ever landing.
		Player p = Start(Vector3.zero, () => { });
		Host.Run(2.9f);
		Assert.False(p.IsDead);
		Host.Run(0.3f);
		Assert.True(p.IsDead);
		// Death disables the animator.
		Assert.False(p.Animator.enabled);
		Host.Run(1.6f);
		Assert.True(p != null && Fade_VFX.alpha > 0.75f);
		Host.Run(0.5f);
		// Unity's == null is true for the destroyed old player, and a new Player.Instance exists,
		// so the level was reloaded.
		Assert.True(p == null && Player.Instance != null);
	}

	[Fact]
	public void WalkingBackIsThreeQuarterSpeedFacingAhead()
	{
		Player p = Start(Vector3.zero, Floor);
		Input.SetAxis("Move Y", -1f);
		Host.Run(4f);
		Assert.InRange(Speed(p), 3.4f, 3.8f);
		// The player moves toward negative z while the body mesh still faces positive z.
		Assert.True(p.rigidbody.velocity.z < 0f && p.BodyMesh.transform.forward.z > 0.99f);
	}
}
