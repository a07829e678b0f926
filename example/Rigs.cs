using UnityEngine;

/// <summary>
/// Builds the pieces a scene holds, as the editor's prefabs did: geometry, the PLAYER rig with its
/// PlayerCamera, the level's managers, a lever switch, a door and the boy. Used by the example and by
/// the tests.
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
	/// head, the PlayerCamera that follows it, and its PlayerGroundHelper.
	public static Player Player(Vector3 position)
	{
		GameObject go = Body("PLAYER", position, 0.3f, 1.8f, 70f);
		go.layer = LayerMask.NameToLayer("Player");
		go.AddComponent<AudioSource>();

		GameObject mesh = Child("BodyMesh", go.transform, Vector3.zero);
		Animator animator = mesh.AddComponent<Animator>();
		animator.defaultState = Animator.StringToHash("Base.Idle");
		animator.AddTransition("Crouch.CrouchIdle", "CrouchType", 1);
		animator.AddTransition("Crouch.CrawlIdle", "CrouchType", 2);
		animator.AddTransition("Crouch.Crawl", "CrouchType", 3);
		GameObject head = Child("Head", mesh.transform, new Vector3(0f, 1.6f, 0.1f));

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

		GameObject camObj = Child("PlayerCamera", go.transform, new Vector3(0f, 1.6f, 0f));
		camObj.tag = "MainCamera";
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
		player.PlayerGroundHelper = Child("GroundHelper", go.transform, Vector3.zero).AddComponent<PlayerGroundHelper>();
		return player;
	}

	/// The level's managers: LevelManager (kept across loads), and the UI with LevelUI and
	/// Fade_VFX (built anew with each load).
	public static LevelManager Managers()
	{
		GameObject go = new GameObject("LevelManager");
		LevelManager manager = go.AddComponent<LevelManager>();
		manager.DeathSFX = new AudioClip("Death", 1f);
		GameObject ui = new GameObject("UI");
		ui.AddComponent<LevelUI>();
		ui.AddComponent<Fade_VFX>().fillTexture = new Texture2D(1, 1);
		return manager;
	}

	static GameObject Child(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		go.transform.localRotation = Quaternion.identity;
		return go;
	}

	/// A lever switch facing -z: its trigger (2 wide, 3 deep), a Solid switchbox, the lever (Solid
	/// collider, Switch_Mouseover, "up" and "down" clips) at 1.1 high, the lights and the spot the
	/// player stands on 1 in front. The lever starts up; movers get Activate when it is pulled.
	public static Switch_Mover Switch(Vector3 position, params GameObject[] movers)
	{
		GameObject go = new GameObject("Switch");
		go.transform.position = position;
		BoxCollider trigger = go.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.center = new Vector3(0f, 1f, -0.5f);
		trigger.size = new Vector3(2f, 2f, 3f);
		go.AddComponent<AudioSource>().clip = new AudioClip("Lever", 0.5f);
		Switch_Mover mover = go.AddComponent<Switch_Mover>();

		GameObject box = Child("Switchbox", go.transform, new Vector3(0f, 1f, 0.3f));
		box.layer = LayerMask.NameToLayer("Solid");
		box.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.8f, 0.4f);

		GameObject lever = Child("Lever", go.transform, new Vector3(0f, 1.1f, 0f));
		lever.layer = LayerMask.NameToLayer("Solid");
		lever.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.4f, 0.2f);
		Animation anim = lever.AddComponent<Animation>();
		anim.AddClip(new AnimationClip("up", 0.5f), "up");
		anim.AddClip(new AnimationClip("down", 0.5f), "down");
		lever.AddComponent<Switch_Mouseover>();

		GameObject lights = Child("Lights", go.transform, new Vector3(0f, 1.6f, 0.1f));
		lights.AddComponent<Light>().color = Color.green;
		lights.AddComponent<Renderer>().material = new Material();
		lights.renderer.material.color = Color.green;

		mover.switchbox = box.transform;
		mover.lever = lever.transform;
		mover.lights = lights.transform;
		mover.animTransform = Child("AnimTransform", go.transform, new Vector3(0f, 0f, -1f)).transform;
		mover.up = true;
		mover.mover = movers;
		mover.onCol = Color.green;
		mover.offCol = Color.red;
		return mover;
	}

	/// A shut door (Solid, 2 wide, 3 high) with 1-second "open" and "shut" clips and sounds, that
	/// reports MoveDone to its switches.
	public static Door_Animator Door(Vector3 position, params GameObject[] switches)
	{
		GameObject go = Box("Door", position + new Vector3(0f, 1.5f, 0f), new Vector3(2f, 3f, 0.2f), "Solid");
		Door_Animator door = go.AddComponent<Door_Animator>();
		door.openAnim = new AnimationClip("open", 1f);
		door.shutAnim = new AnimationClip("shut", 1f);
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(door.openAnim, "open");
		anim.AddClip(door.shutAnim, "shut");
		go.AddComponent<AudioSource>();
		door.openSFX = new AudioClip("DoorOpen", 1f);
		door.shutSFX = new AudioClip("DoorShut", 1f);
		door.shut = true;
		door.switches = switches;
		return door;
	}

	/// The boy: capsule, rigidbody, nav agent, a BodyMesh with the Animator and BoyMesh (its hand IK
	/// on the teddy's attach point) and his toy bear held there.
	public static Boy Boy(Vector3 position)
	{
		GameObject go = Body("Boy", position, 0.25f, 1.2f, 30f);
		go.AddComponent<NavMeshAgent>();

		GameObject mesh = Child("BodyMesh", go.transform, Vector3.zero);
		mesh.AddComponent<Animator>().defaultState = Animator.StringToHash("Base.Idle");
		GameObject attach = Child("TeddyAttach", mesh.transform, new Vector3(0.25f, 0.6f, 0.1f));
		mesh.AddComponent<BoyMesh>().IKObj = attach.transform;

		Boy boy = go.AddComponent<Boy>();
		boy.BodyMesh = mesh;
		boy.Gravity = new Vector3(0f, -20f, 0f);
		Bear bear = Child("Bear", go.transform, attach.transform.localPosition).AddComponent<Bear>();
		bear.AttachObj = attach;
		boy.Bear = bear;
		return boy;
	}

	/// An upright character's root: a capsule standing on the origin and a rigidbody that does not
	/// tip over or fall by itself (the character's states apply its gravity).
	static GameObject Body(string name, Vector3 position, float radius, float height, float mass)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
		capsule.radius = radius;
		capsule.height = height;
		capsule.center = new Vector3(0f, height * 0.5f, 0f);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = mass;
		body.useGravity = false;
		body.constraints = RigidbodyConstraints.FreezeRotation;
		return go;
	}
}
