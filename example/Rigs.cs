using UnityEngine;

/// <summary>
/// Builds the pieces a scene holds, as the editor's prefabs did: geometry, the PLAYER rig with its
/// PlayerCamera, and the level's managers. Used by the example and by the tests.
/// </summary>
public static class Rigs
{
	public static GameObject Box(string name, Vector3 position, Vector3 size, string layer = "Default")
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	/// The PLAYER rig: capsule, rigidbody, sound, Player with a BodyMesh holding the Animator and a
	/// head, and the PlayerCamera that follows it.
	public static Player Player(Vector3 position)
	{
		GameObject go = new GameObject("PLAYER");
		go.layer = LayerMask.NameToLayer("Player");
		go.transform.position = position;
		CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
		capsule.radius = 0.3f;
		capsule.height = 1.8f;
		capsule.center = new Vector3(0f, 0.9f, 0f);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = 70f;
		body.useGravity = false;
		body.constraints = RigidbodyConstraints.FreezeRotation;
		go.AddComponent<AudioSource>();

		GameObject mesh = new GameObject("BodyMesh");
		mesh.transform.parent = go.transform;
		mesh.transform.localPosition = Vector3.zero;
		mesh.AddComponent<Animator>().defaultState = Animator.StringToHash("Base.Idle");
		GameObject head = new GameObject("Head");
		head.transform.parent = mesh.transform;
		head.transform.localPosition = new Vector3(0f, 1.6f, 0.1f);

		Player player = go.AddComponent<Player>();
		player.BodyMesh = mesh;
		player.Gravity = new Vector3(0f, -20f, 0f);
		player.FootstepSFX = new AudioClip("Footstep", 0.5f);
		player.JumpSFX = new AudioClip("Jump", 0.5f);
		player.LandSFX = new AudioClip("Land", 0.5f);
		player.ClimbEnterSFX = new AudioClip("ClimbEnter", 0.5f);
		player.ClimbExitSFX = new AudioClip("ClimbExit", 0.5f);
		player.ClimbSFX = new AudioClip("Climb", 0.5f);
		player.CrawlSFX = new AudioClip("Crawl", 0.5f);
		player.CrouchSFX = new AudioClip("Crouch", 0.5f);
		player.LedgeGrabSFX = new AudioClip("LedgeGrab", 0.5f);
		player.LedgePullSFX = new AudioClip("LedgePull", 0.5f);

		GameObject camObj = new GameObject("PlayerCamera");
		camObj.tag = "MainCamera";
		camObj.transform.parent = go.transform;
		camObj.transform.localPosition = new Vector3(0f, 1.6f, 0f);
		camObj.AddComponent<Camera>();
		CameraPlayer cam = camObj.AddComponent<CameraPlayer>();
		cam.Player = player;
		cam.HeadObj = head;
		cam.StandHeight = 1.6f;
		cam.CrouchHeight = 1.0f;
		cam.CrawlHeight = 0.6f;
		cam.LadderClimbHeight = 1.6f;
		cam.PushPullHeight = 1.4f;
		player.CameraPlayer = cam;
		return player;
	}

	/// The level's managers: LevelManager, LevelUI and Fade_VFX.
	public static LevelManager Managers()
	{
		GameObject go = new GameObject("LevelManager");
		LevelManager manager = go.AddComponent<LevelManager>();
		manager.DeathSFX = new AudioClip("Death", 1f);
		go.AddComponent<LevelUI>();
		go.AddComponent<Fade_VFX>().fillTexture = new Texture2D(1, 1);
		return manager;
	}
}
