/*
 * Tests image effects, CameraShake, the warm-up and energy saving of Light_Controller, the
 * Set_Lighting day and night zone with Sun_Settings and Sky, the laser Sensor and the CCTV_Control
 * security camera. Each test builds its objects in a Load callback and steps time with Host.Frame
 * and Host.Run. Where a test depends on randomness, it seeds Random with 1 first. Tests that
 * expect a death count how often the Load callback runs to see the level reload, and most end by
 * checking that Host.Errors is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Hazards (laser, security camera), day and night, CameraShake and image effects.
public class CameraAndLightTests : TestBase
{
	/// A floor, the player and the managers.
	static Player Level(Vector3 at)
	{
		// The floor's top is at y 0; players are placed on it.
		Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), "Solid");
		Player player = Rigs.Player(at);
		Rigs.Managers();
		return player;
	}

	[Fact]
	public void CameraDrawsItsImageThroughItsEffects()
	{
		// Each effect gets its own material, so the materials drawn show which effects took part.
		Material sepia = new Material(), twirl = new Material(), vortex = new Material(), refraction = new Material();
		GameObject go = null;
		Load(() =>
		{
			go = new GameObject("Cam");
			go.AddComponent<SepiaToneEffect>().material = sepia;
			go.AddComponent<TwirlEffect>().material = twirl;
			go.AddComponent<VortexEffect>().material = vortex;
			go.AddComponent<ImageRefractionEffect>().material = refraction;
		});
		Host.Frame();
		HashSet<Material> drawn = new HashSet<Material>();
		// The loop follows the chain of RenderTextures from the camera's image back through each
		// source and collects the material each one was drawn with.
		for (RenderTexture image = go.camera.image; image != null; image = image.source) drawn.Add(image.material);
		// xUnit's Subset checks that its second set lies within its first, so all four effect
		// materials must appear in the chain.
		Assert.Subset(drawn, new HashSet<Material> { sepia, twirl, vortex, refraction });
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ImageEffectTurnsItselfOffWithoutSupport()
	{
		// Set before Load, so the effect has no support from the start.
		SystemInfo.supportsImageEffects = false;
		SepiaToneEffect sepia = null;
		Load(() => { sepia = new GameObject("Cam").AddComponent<SepiaToneEffect>(); sepia.material = new Material(); });
		Host.Frame();
		// It switches itself off, and the camera image carries no material, so nothing was drawn
		// through it.
		Assert.False(sepia.enabled);
		Assert.Null(sepia.camera.image.material);
	}

	[Fact]
	public void CameraShakeMovesTheCameraWhileItDecays()
	{
		// Seeded so the shake's random offsets repeat on every run.
		Random.InitState(1);
		Load(() =>
		{
			Level(Vector3.zero);
			new GameObject("Shake").AddComponent<CameraShake>();
		});
		Host.Run(1f);
		Transform cam = Camera.main.transform;
		Vector3 steady = cam.forward;
		// Setting the static intensity starts a shake; one frame later the view has turned by more
		// than a degree.
		CameraShake.shakeInt = 0.05f;
		Host.Frame();
		Assert.True(Vector3.Angle(steady, cam.forward) > 1f);
		// Still a rotation: the view is turned, not stretched.
		Assert.Equal(1f, cam.forward.magnitude, 3);
		Host.Run(1f);
		// After a second of decay the intensity has dropped from 0.05 to between 0.003 and 0.006.
		Assert.InRange(CameraShake.shakeInt, 0.003f, 0.006f);
		// With the intensity zeroed, the camera settles back within half a degree of its steady
		// forward.
		CameraShake.shakeInt = 0f;
		Host.Run(2f);
		Assert.True(Vector3.Angle(steady, cam.forward) < 0.5f);
		Assert.Empty(Host.Errors);
	}

	static Light_Controller Lamp(string name, Vector3 position, float intensity, bool on)
	{
		// Each lamp is a 4 by 2 by 4 box with a Light of the given intensity and a
		// Light_Controller with a one-second warm-up; on sets whether it starts lit.
		GameObject go = Rigs.Box(name, position, new Vector3(4f, 2f, 4f));
		go.AddComponent<Light>().intensity = intensity;
		Light_Controller lamp = go.AddComponent<Light_Controller>();
		lamp.on = on;
		lamp.warmUp = 1f;
		return lamp;
	}

	[Fact]
	public void LightWarmsUpStartsTheNextHalfwayAndSwitchesOffItsTarget()
	{
		Random.InitState(1);
		Light_Controller lamp = null, next = null, old = null;
		Load(() =>
		{
			lamp = Lamp("Lamp", new Vector3(0f, 10f, 0f), 2f, false);
			next = Lamp("Next", new Vector3(10f, 10f, 0f), 3f, false);
			old = Lamp("Old", new Vector3(20f, 10f, 0f), 1f, true);
			lamp.nextLight = next.gameObject;
			lamp.deactivate = old.gameObject;
		});
		Host.Frame();
		Assert.True(!lamp.light.enabled && old.light.enabled);
		// Activate arrives as a message; in the same call it lights the lamp and switches off its
		// deactivate target, with zero intensity.
		lamp.SendMessage("Activate");
		Assert.True(lamp.light.enabled && !old.light.enabled && old.light.intensity == 0f);
		// With a 1 s warm-up, the next light is still off at 0.4 s and on by 0.6 s, so it starts
		// halfway through.
		Host.Run(0.4f);
		Assert.False(next.light.enabled);
		Assert.InRange(lamp.light.intensity, 0f, 1.9f);
		Host.Run(0.2f);
		Assert.True(next.light.enabled);
		// After 6 s both lamps have reached their set intensities, 2 and 3, to one decimal.
		Host.Run(6f);
		Assert.Equal(2f, lamp.light.intensity, 1);
		Assert.Equal(3f, next.light.intensity, 1);
		// Old was warming up when it was switched off: its warm-up ended with it.
		Assert.Equal(0f, old.light.intensity);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LightWithEnergySaverFadesOutAfterThePlayerLeaves()
	{
		Player player = null;
		Light_Controller lamp = null, hall = null;
		Load(() =>
		{
			// The player starts at x 10 under Hall, 10 units from Lamp.
			player = Level(new Vector3(10f, 0f, 0f));
			lamp = Lamp("Lamp", new Vector3(0f, 1.5f, 0f), 2f, false);
			lamp.energySaver = true;
			// On from the start, around the player.
			hall = Lamp("Hall", new Vector3(10f, 1.5f, 0f), 2f, true);
			hall.energySaver = true;
		});
		Host.Run(0.5f);
		Assert.False(lamp.light.enabled);
		Assert.True(hall.light.enabled);
		// Once the player is under Lamp, it comes on and reaches 2, while Hall, now 10 units away,
		// goes off.
		player.transform.position = Vector3.zero;
		Host.Run(3f);
		Assert.True(lamp.light.enabled);
		Assert.False(hall.light.enabled);
		Assert.Equal(2f, lamp.light.intensity, 0);
		// After the player leaves, Lamp is still lit at 0.5 s and has faded to 0 and switched off
		// by 2.5 s.
		player.transform.position = new Vector3(10f, 0f, 0f);
		Host.Run(0.5f);
		Assert.True(lamp.light.enabled);
		Host.Run(2f);
		Assert.False(lamp.light.enabled);
		Assert.Equal(0f, lamp.light.intensity);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SetLightingTogglesTheSunAndTheSkyFollowsTheCamera()
	{
		Player player = null;
		Light sun = null;
		Sky sky = null;
		MonoBehaviour shafts = null;
		Load(() =>
		{
			player = Level(Vector3.zero);
			shafts = player.CameraPlayer.gameObject.AddComponent<SunShafts>();
			new GameObject("SkyCam").AddComponent<Camera>();
			sky = new GameObject("Sky", typeof(Renderer)).AddComponent<Sky>();
			sky.cycle = 10f;
			sky.windSpeed = 0.1f;
			GameObject sunObj = new GameObject("Sun");
			sun = sunObj.AddComponent<Light>();
			sun.color = new Color(1f, 0.8f, 0.6f);
			// The ambient asserted below, (0.5, 0.4, 0.3, 0.5), is the sun colour times this 0.5,
			// alpha included.
			sunObj.AddComponent<Sun_Settings>().ambientAmount = 0.5f;
			// A thin trigger spanning z 5.5 to 6.5; stepping into it toggles the lighting.
			GameObject zone = Rigs.Box("Zone", new Vector3(0f, 1f, 6f), new Vector3(4f, 2f, 1f));
			zone.collider.isTrigger = true;
			zone.AddComponent<Set_Lighting>();
		});
		Camera cam = player.CameraPlayer.camera;
		Host.Run(3f);
		Assert.True(sun.enabled && shafts.enabled && sky.renderer.enabled);
		Assert.Equal(new Color(0.5f, 0.4f, 0.3f, 0.5f), RenderSettings.ambientLight);
		Assert.Equal(cam.transform.position, sky.transform.position);
		// The sky's texture scale ping-pongs between 0.25 and 2.25 at 0.02 per second of game
		// time, and its offset moves along u at windSpeed 0.1 per second.
		float s = 0.25f + Mathf.PingPong(Time.time * 0.02f, 2f);
		Assert.Equal(new Vector2(s, s), sky.renderer.material.mainTextureScale);
		Assert.Equal(new Vector2(0.1f * Time.time, 0f), sky.renderer.material.mainTextureOffset);

		// Entering the zone turns off the sun, the shafts and the sky and sets the far clip to
		// 500; the ambient then fades and reaches black by about 2.2 s.
		player.transform.position = new Vector3(0f, 0f, 6f);
		Host.Run(0.5f);
		Assert.False(Sun_Settings.sunEnabled || sun.enabled || shafts.enabled || sky.renderer.enabled);
		Assert.Equal(500f, cam.farClipPlane);
		Assert.NotEqual(Color.black, RenderSettings.ambientLight);
		Host.Run(1.7f);
		Assert.Equal(Color.black, RenderSettings.ambientLight);

		// Stepping out and in again toggles back to day, with the far clip at 1000.
		player.transform.position = Vector3.zero;
		Host.Run(0.5f);
		player.transform.position = new Vector3(0f, 0f, 6f);
		Host.Run(0.5f);
		Assert.True(Sun_Settings.sunEnabled && sun.enabled && shafts.enabled && sky.renderer.enabled);
		Assert.Equal(1000f, cam.farClipPlane);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LaserSensorBeamsWhileSomethingIsNearAndKillsThePlayerInIt()
	{
		Random.InitState(1);
		int loads = 0;
		Player player = null;
		Sensor sensor = null;
		Load(() =>
		{
			loads++;
			// The wall is 1 thick at x 4, so its near face is at x 3.5.
			Rigs.Box("Wall", new Vector3(4f, 1f, 5f), new Vector3(1f, 2f, 10f), "Solid");
			player = Level(new Vector3(0f, 0f, -4f));
			GameObject go = new GameObject("Sensor", typeof(LineRenderer), typeof(AudioSource));
			go.transform.position = new Vector3(-3f, 1f, 5f);
			// Turned 90 degrees, the sensor faces +x, and its local 6 by 12 box spans z 2 to 8 and
			// x -9 to 3 in the world.
			go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			BoxCollider zone = go.AddComponent<BoxCollider>();
			zone.isTrigger = true;
			zone.size = new Vector3(6f, 2f, 12f);
			go.audio.clip = new AudioClip("Hum", 1f);
			new GameObject("Glow", typeof(Light)).transform.parent = go.transform;
			new GameObject("Smoke", typeof(ParticleSystem)).transform.parent = go.transform;
			sensor = go.AddComponent<Sensor>();
			sensor.offDelay = 1f;
		});
		LineRenderer laser = sensor.GetComponent<LineRenderer>();
		Light glow = sensor.GetComponentInChildren<Light>();
		Host.Run(0.5f);
		// At z -4 the player is outside the box, so the beam, the light and the hum are all off.
		Assert.False(sensor.beamOn || laser.enabled || glow.enabled || sensor.audio.isPlaying);

		player.transform.position = new Vector3(0f, 0f, 3f);
		Host.Run(0.5f);
		Assert.True(sensor.beamOn && laser.enabled && glow.enabled && sensor.audio.isPlaying);
		// The beam ends on the wall's near face at x 3.5, 6.5 units from the sensor.
		Assert.Equal(new Vector3(3.5f, 1f, 5f), laser.positions[1]);
		Assert.Equal(0.35f, sensor.audio.pitch, 3);
		Assert.Equal(9.75f, glow.range, 3);
		Assert.True(sensor.GetComponentInChildren<ParticleSystem>().emitted > 0);
		Assert.False(player.IsDead);

		// After the player leaves, the beam stays on for offDelay, 1 s; it is on at 0.8 s and off
		// by 1.2 s.
		player.transform.position = new Vector3(0f, 0f, -4f);
		Host.Run(0.8f);
		Assert.True(sensor.beamOn);
		Host.Run(0.4f);
		Assert.False(sensor.beamOn || laser.enabled || glow.enabled);

		Player dying = player;
		// At z 5 the player stands in the beam's line and dies, and the fade starts.
		dying.transform.position = new Vector3(0f, 0f, 5f);
		Host.Run(0.5f);
		Assert.True(dying.IsDead && Fade_VFX.alpha > 0f && loads == 1);
		Host.Run(1.7f);
		// About 2 s later the level reloads, so Load has run twice and the old player object reads
		// as destroyed.
		Assert.True(loads == 2 && !dying);
		Assert.Empty(Host.Errors);
	}

	static CCTV_Control SecurityCamera(Transform target)
	{
		// The hub is 3 units up, with the head as its first child, which the tests fetch with
		// GetChild(0).
		GameObject hub = new GameObject("CCTV");
		hub.transform.position = new Vector3(0f, 3f, 0f);
		GameObject head = new GameObject("Head", typeof(LineRenderer), typeof(Light));
		head.transform.parent = hub.transform;
		head.transform.localPosition = Vector3.zero;
		CCTV_Control cctv = hub.AddComponent<CCTV_Control>();
		cctv.turnRate = 30f;
		cctv.tiltRate = 20f;
		cctv.maxTilt = 40f;
		cctv.isActive = true;
		cctv.target = target;
		cctv.laserSFX = new GameObject("LaserSFX").transform;
		cctv.scanCol1 = Color.green;
		cctv.targetCol1 = Color.red;
		cctv.scanMat = new Material();
		return cctv;
	}

	[Fact]
	public void SecurityCameraScansThenSpotsTracksAndKillsThePlayer()
	{
		int loads = 0;
		Player player = null;
		CCTV_Control cctv = null;
		Load(() =>
		{
			loads++;
			player = Level(new Vector3(0f, 0f, -8f));
			cctv = SecurityCamera(player.transform);
		});
		Transform head = cctv.transform.GetChild(0);
		LineRenderer laser = head.GetComponent<LineRenderer>();
		// After 1 s of scanning, the hub has turned 30 degrees at turnRate 30 and the head has
		// tilted 20 at tiltRate 20, still under maxTilt 40.
		Host.Run(1f);
		Assert.False(cctv.targeted);
		Assert.Equal(30f, cctv.transform.eulerAngles.y, 0);
		Assert.Equal(20f, head.eulerAngles.x, 0);
		Assert.Equal(Color.green, laser.startColor);
		Assert.Same(cctv.scanMat, laser.material);
		// The laser uses the scan colour and material, and its end width is half its length.
		Assert.Equal((laser.positions[1] - laser.positions[0]).magnitude * 0.5f, laser.endWidth, 3);

		// Placed 8 units along the hub's forward, the player is targeted and killed within 0.1 s,
		// and the laser turns to the target colour.
		player.transform.position = cctv.transform.forward * 8f;
		Host.Run(0.1f);
		Assert.True(cctv.targeted && player.IsDead);
		Assert.Equal(Color.red, laser.startColor);
		Host.Run(2f);
		// The death reload has run the Load callback a second time.
		Assert.Equal(2, loads);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SecurityCameraDoesNotSeeThroughWalls()
	{
		Player player = null;
		CCTV_Control cctv = null;
		Load(() =>
		{
			Rigs.Box("Wall", new Vector3(0f, 1.5f, 5f), new Vector3(10f, 3f, 0.5f), "Solid");
			player = Level(new Vector3(0f, 0f, 8f));
			cctv = SecurityCamera(player.transform);
			// With turnRate 0 the hub keeps facing +z, toward the player at z 8 behind the wall at
			// z 5.
			cctv.turnRate = 0f;
		});
		Host.Run(1f);
		// The wall blocks the line of sight, so there is no target and no death, though the head
		// keeps tilting past 15 degrees.
		Assert.False(cctv.targeted || player.IsDead);
		Assert.True(cctv.transform.GetChild(0).eulerAngles.x > 15f);
		Assert.Empty(Host.Errors);
	}
}
