/*
 * Tests how Checkpoint saves to PlayerPrefs and respawns the player, together with the daylight
 * flag that Set_Lighting toggles. Level builds a straight course along +z: the player walks from
 * the origin through the night zone at z 2 and the checkpoint at z 4, then into the kill trigger
 * at z 9. The reload after his death puts a new player at the checkpoint's spawn. Every Level call
 * rewrites mManager and mCheckpoint, so after a reload they point at the new scene's objects.
 */
using UnityEngine;
using Xunit;

/// Checkpoints save the spawn pose and daylight, and a death reload respawns there.
public class CheckpointTests : TestBase
{
	/// <summary>
	/// The spawn at (1, 0, 4) lies inside the checkpoint trigger and faces +x; its saved string
	/// form is checked below.
	/// </summary>
	static readonly Vector3 mSpawnPos = new Vector3(1f, 0f, 4f);
	/// <summary>
	/// Holds the LevelManager made by the latest Level call; after a reload that copy is destroyed,
	/// and the test sees it as null.
	/// </summary>
	static LevelManager mManager;
	static Checkpoint mCheckpoint;

	/// Level 0: floor, PLAYER, managers, sun, sky, a night zone at z 2, a checkpoint at z 4 whose
	/// spawn faces +x, and a kill trigger at z 9.
	static void Level(bool startHere)
	{
		Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), "Solid");
		Rigs.Player(Vector3.zero).CameraPlayer.gameObject.AddComponent<SunShafts>();
		mManager = Rigs.Managers();
		GameObject sun = new GameObject("Sun");
		sun.AddComponent<Light>();
		sun.AddComponent<Sun_Settings>().ambientAmount = 0.5f;
		GameObject sky = new GameObject("Sky");
		sky.AddComponent<Renderer>();
		sky.AddComponent<Sky>().cycle = 10f;
		new GameObject("SkyCam").AddComponent<Camera>();
		Trigger("NightZone", 2f).AddComponent<Set_Lighting>();
		mCheckpoint = Trigger("Checkpoint", 4f).AddComponent<Checkpoint>();
		mCheckpoint.StartHere = startHere;
		GameObject spawn = new GameObject("Spawn");
		spawn.transform.position = mSpawnPos;
		spawn.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		spawn.transform.parent = mCheckpoint.transform;
		mCheckpoint.SpawnTransform = spawn.transform;
		Trigger("Kill", 9f).AddComponent<Kill_Collider>().deathSFX = new AudioClip("Death", 1f);
	}

	static GameObject Trigger(string name, float z)
	{
		// The trigger is only 0.5 deep, so the player walks straight through it.
		GameObject go = Rigs.Box(name, new Vector3(0f, 1f, z), new Vector3(4f, 2f, 0.5f));
		go.collider.isTrigger = true;
		return go;
	}

	static void AssertSpawned(bool daylight, bool facing = true)
	{
		Transform player = Player.Instance.transform;
		// The position must be within 0.05 of the spawn and the facing within 1 degree of +x,
		// unless facing is false; the sun flag, the sun light and the camera's SunShafts must all
		// match daylight.
		Assert.True(Vector3.Distance(mSpawnPos, player.position) < 0.05f, "at " + player.position);
		Assert.True(!facing || Vector3.Angle(Vector3.right, player.forward) < 1f, "facing " + player.forward);
		Assert.Equal(daylight, Sun_Settings.sunEnabled);
		Assert.Equal(daylight, Sun_Settings.Instance.light.enabled);
		Assert.Equal(daylight, Camera.main.GetComponent<SunShafts>().enabled);
	}

	[Fact]
	public void EnterDieRespawnAtCheckpoint()
	{
		// A previous run saved a checkpoint at night; a new run starts without it, in daylight.
		PlayerPrefs.SetInt("HasCheckpoint", 1);
		PlayerPrefs.SetString("CheckpointPlayerPos", "(5.0, 0.0, 5.0)");
		PlayerPrefs.SetInt("IsDaylight", 0);
		Load(() => Level(false));
		// StartHere is false, so the saved checkpoint is not used: the player stays at the origin,
		// and it is day.
		Host.Run(0.5f);
		Assert.Equal(Vector3.zero, Player.Instance.transform.position);
		Assert.True(Sun_Settings.sunEnabled);

		LevelManager first = mManager;
		Player dying = Player.Instance;
		// He walks forward, for up to 600 frames, until the kill trigger at z 9 stops him.
		Input.SetAxis("Move Y", 1f);
		for (int i = 0; i < 600 && !dying.IsDead; i++) Host.Frame();
		Assert.True(dying.IsDead);
		Assert.InRange(dying.transform.position.z, 8f, 9.5f);
		Input.SetAxis("Move Y", 0f);
		// He crossed the checkpoint after the night zone, so the save holds night (0) and the
		// spawn pose facing +x.
		Assert.Equal(1, PlayerPrefs.GetInt("HasCheckpoint"));
		Assert.Equal(mCheckpoint.gameObject.GetInstanceID(), PlayerPrefs.GetInt("CheckpointInstanceID"));
		Assert.Equal("(1.0, 0.0, 4.0)", PlayerPrefs.GetString("CheckpointPlayerPos"));
		Assert.Equal("(1.0, 0.0, 0.0)", PlayerPrefs.GetString("CheckPointPlayerForward"));
		Assert.Equal(0, PlayerPrefs.GetInt("IsDaylight"));

		// After the reload there is a new player, the first LevelManager is still the Instance,
		// and the one the reloaded Level built is gone; he respawns at night.
		Host.Run(2.5f);
		Assert.NotSame(dying, Player.Instance);
		Assert.True(first && first == LevelManager.Instance);
		Assert.True(mManager == null);
		AssertSpawned(false);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StartHerePlacesPlayerAndSetsSun()
	{
		// With StartHere set, the player is at the spawn from the start and the sun is off.
		Load(() => Level(true));
		Host.Run(0.5f);
		// Facing is left out: the camera's Start, run before the checkpoint's, keeps the old one.
		AssertSpawned(false, false);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EnteringAgainInTheSameLoadSavesNothing()
	{
		Load(() => Level(false));
		Host.Run(0.5f);
		Transform player = Player.Instance.transform;
		Input.SetAxis("Move Y", 1f);
		// He walks until the checkpoint has saved, then for another half second, which leaves him
		// between the checkpoint and the kill trigger.
		for (int i = 0; i < 300 && PlayerPrefs.GetInt("HasCheckpoint") == 0; i++) Host.Frame();
		Host.Run(0.5f);
		Assert.InRange(player.position.z, 4.5f, 8f);
		// Clearing PlayerPrefs makes any new save show up as HasCheckpoint 1.
		PlayerPrefs.DeleteAll();

		// He walks back through the checkpoint; crossing it again in the same load saves nothing.
		Input.SetAxis("Move Y", -1f);
		for (int i = 0; i < 300 && player.position.z > 3f; i++) Host.Frame();
		Assert.True(player.position.z <= 3f);
		Assert.Equal(0, PlayerPrefs.GetInt("HasCheckpoint"));
		Assert.Empty(Host.Errors);
	}
}
