using UnityEngine;
using Xunit;

/// Jobs 5 (the movers), 10 (laser sensor, security camera), 11 (day and night), 13 (CameraShake)
/// and 16 (image effects).
public class EngineJobsTests : TestBase
{
	/// Stands in for a lever switch: counts the MoveDone replies of its movers.
	class Replies : MonoBehaviour
	{
		public int count, wayPoint;
		void MoveDone(int point) { count++; wayPoint = point; }
	}

	static Replies Switch() { return new GameObject("Switch").AddComponent<Replies>(); }

	[Fact]
	public void CameraDrawsItsImageThroughItsEffects()
	{
		Material sepia = new Material(), twirl = new Material(), vortex = new Material(), refraction = new Material();
		Camera cam = null;
		Load(() =>
		{
			GameObject go = new GameObject("Cam");
			cam = go.AddComponent<Camera>();
			go.AddComponent<SepiaToneEffect>().material = sepia;
			TwirlEffect t = go.AddComponent<TwirlEffect>();
			t.material = twirl;
			t.angle = 30f;
			t.center = new Vector2(0.4f, 0.6f);
			go.AddComponent<VortexEffect>().material = vortex;
			go.AddComponent<ImageRefractionEffect>().material = refraction;
		});
		Host.Frame();
		RenderTexture image = cam.image;
		Assert.Same(refraction, image.material);
		Assert.Same(vortex, image.source.material);
		Assert.Same(twirl, image.source.source.material);
		Assert.Same(sepia, image.source.source.source.material);
		Assert.Equal(30f, twirl.GetFloat("_Angle"));
		Assert.Equal(new Vector4(0.4f, 0.6f, 0.3f, 0.3f), twirl.GetVector("_CenterRadius"));
		Assert.Equal(50f, vortex.GetFloat("_Angle"));
		Assert.Equal(new Vector4(0.5f, 0.5f, 0.4f, 0.4f), vortex.GetVector("_CenterRadius"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ImageEffectTurnsItselfOffWithoutSupport()
	{
		SystemInfo.supportsImageEffects = false;
		SepiaToneEffect sepia = null;
		Load(() => { sepia = new GameObject("Cam").AddComponent<SepiaToneEffect>(); sepia.material = new Material(); });
		Host.Frame();
		Assert.False(sepia.enabled);
		Assert.Null(sepia.camera.image.material);
	}

	[Fact]
	public void CameraShakeMovesTheCameraWhileItDecays()
	{
		Random.InitState(1);
		Load(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f), "Solid");
			Rigs.Player(Vector3.zero);
			Rigs.Managers();
			new GameObject("Shake").AddComponent<CameraShake>();
		});
		Host.Run(1f);
		Transform cam = Camera.main.transform;
		Vector3 steady = cam.forward;
		CameraShake.shakeInt = 0.05f;
		Host.Frame();
		Assert.True(Vector3.Angle(steady, cam.forward) > 1f);
		Host.Run(1f);
		Assert.InRange(CameraShake.shakeInt, 0.003f, 0.006f);
		CameraShake.shakeInt = 0f;
		Host.Run(2f);
		Assert.True(Vector3.Angle(steady, cam.forward) < 0.5f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DoorPlaysByItsStateThenReportsAndFlips()
	{
		AnimationClip open = new AnimationClip("Open", 1.5f), shut = new AnimationClip("Shut", 1f);
		AudioClip openSFX = new AudioClip("OpenSFX", 2f);
		Replies replies = null;
		Door_Animator door = null;
		Load(() =>
		{
			replies = Switch();
			GameObject go = new GameObject("Door", typeof(Animation), typeof(AudioSource));
			door = go.AddComponent<Door_Animator>();
			door.shut = true;
			door.switches = new GameObject[] { replies.gameObject, null };
			door.openAnim = open;
			door.shutAnim = shut;
			door.openSFX = openSFX;
			door.shutSFX = new AudioClip("ShutSFX", 1f);
		});
		Host.Frame();
		door.SendMessage("Activate", replies.gameObject);
		Assert.Same(open, door.animation.clip);
		Assert.True(door.animation.isPlaying);
		Assert.Same(openSFX, door.audio.clip);
		Assert.True(door.audio.isPlaying);
		Host.Run(1.4f);
		Assert.Equal(0, replies.count);
		Assert.True(door.shut);
		Host.Run(0.2f);
		Assert.Equal(1, replies.count);
		Assert.Equal(1, replies.wayPoint);
		Assert.False(door.shut);
		Assert.False(door.animation.isPlaying);

		door.SendMessage("Activate", replies.gameObject);
		Assert.Same(shut, door.animation.clip);
		Host.Run(1.1f);
		Assert.Equal(2, replies.count);
		Assert.True(door.shut);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ElevatorFlipsAtOnceAndReportsAfterItsClip()
	{
		Replies replies = null;
		Elevator_Animator lift = null;
		Load(() =>
		{
			replies = Switch();
			GameObject go = new GameObject("Lift", typeof(AudioSource));
			Animation anim = go.AddComponent<Animation>();
			anim.AddClip(new AnimationClip("Elevator_Down", 2f), "Elevator_Down");
			anim.AddClip(new AnimationClip("Elevator_Up", 2f), "Elevator_Up");
			go.audio.clip = new AudioClip("Hum", 3f);
			lift = go.AddComponent<Elevator_Animator>();
			lift.switches = new GameObject[] { replies.gameObject };
		});
		Host.Frame();
		lift.SendMessage("Activate", replies.gameObject);
		Assert.True(lift.down);
		Assert.Equal("Elevator_Down", lift.animation.playing);
		Assert.True(lift.audio.isPlaying);
		Host.Run(1.9f);
		Assert.Equal(0, replies.count);
		Host.Run(0.2f);
		Assert.Equal(1, replies.count);

		lift.SendMessage("Activate", replies.gameObject);
		Assert.False(lift.down);
		Assert.Equal("Elevator_Up", lift.animation.playing);
		Assert.Empty(Host.Errors);
	}

	static Light_Controller Lamp(string name, Vector3 position, float intensity, bool on)
	{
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
		Assert.False(lamp.light.enabled);
		Assert.True(old.light.enabled);
		lamp.SendMessage("Activate", Switch().gameObject);
		Assert.True(lamp.light.enabled);
		Assert.False(old.light.enabled);
		Assert.Equal(0f, old.light.intensity);
		Host.Run(0.4f);
		Assert.False(next.light.enabled);
		Assert.InRange(lamp.light.intensity, 0f, 1.9f);
		Host.Run(0.2f);
		Assert.True(next.light.enabled);
		Host.Run(6f);
		Assert.Equal(2f, lamp.light.intensity, 1);
		Assert.Equal(3f, next.light.intensity, 1);
		Assert.True(lamp.collider.isTrigger);
		Assert.Empty(Host.Errors);
	}
}
