/*
 * Checks the core managers through the simulated host. Each test builds a scene with Load,
 * advances time with Host.Run or Host.Frame, feeds keys and pad buttons through the fake Input,
 * and then asserts on Time, Fade_VFX.alpha, the recorded GUI draws or LevelManager's data. Most
 * tests end by asserting that the host logged no errors.
 */
using UnityEngine;
using Xunit;

/// What rests on the core alone: pause, start menu and fade, saving and loading.
public class CoreTests : TestBase
{
	static bool PausedLabel()
	{
		// Looks for the pause label among the recorded GUI draws: a TextField whose text is
		// Paused.
		return GUI.drawn.Exists(d => d.kind == "TextField" && d.text == "Paused");
	}

	[Fact]
	public void EscapePausesWithTheLabelAndThePadsStartResumes()
	{
		Load(() => Rigs.Managers());
		Host.Run(0.5f);
		Assert.False(PausedLabel());

		Input.PressKey(KeyCode.Escape);
		Host.Frame();
		Assert.Equal(0f, Time.timeScale);
		Assert.True(PausedLabel());
		// While timeScale is zero, half a second of host time must leave Time.time unchanged, and
		// the label must stay drawn.
		float time = Time.time;
		Host.Run(0.5f);
		Assert.Equal(time, Time.time);
		Assert.True(PausedLabel());

		// Resuming uses the pad's Start button rather than Escape, so this covers the second input
		// path.
		Input.PressButton("PS4 Start");
		Host.Frame();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(PausedLabel());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StartMenuWaitsForAKeyThenFadesToBlackAndLoadsTheNextLevel()
	{
		Load(() => new GameObject("Menu").AddComponent<Start_Menu>());
		Host.AddLevel(() => new GameObject("Level1"));
		Host.Run(1f);
		Assert.Equal(0, Application.loadedLevel);

		// The key is held for one frame and then released, so the menu has to react to the press
		// itself.
		Input.SetKey(KeyCode.Return, true);
		Host.Frame();
		Input.SetKey(KeyCode.Return, false);
		Host.Run(1f);
		// One second after the press the fade is about half done, so the fade-out lasts about two
		// seconds, and the level stays at 0 until it ends.
		Assert.InRange(Fade_VFX.alpha, 0.45f, 0.55f);
		Assert.Equal(0, Application.loadedLevel);

		// After 1.05 s more, just past the two-second fade, level 1 is loaded and the menu object
		// is gone.
		Host.Run(1.05f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.NotNull(GameObject.Find("Level1"));
		Assert.Null(GameObject.Find("Menu"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FadeFromBlackClearsOverThreeSecondsRaisingTheVolume()
	{
		Load(() => Rigs.Managers());
		Host.Frame();
		// The first frame is fully black and silent, and the overlay texture is drawn with alpha
		// equal to Fade_VFX.alpha.
		Assert.InRange(Fade_VFX.alpha, 0.99f, 1f);
		Assert.InRange(AudioListener.volume, 0f, 0.01f);
		Assert.Contains(GUI.drawn, d => d.kind == "DrawTexture" && d.color.a == Fade_VFX.alpha);

		// At the halfway point, 1.5 of 3 s, alpha and volume are both near 0.5, so the volume
		// rises as the alpha falls.
		Host.Run(1.5f);
		Assert.InRange(Fade_VFX.alpha, 0.49f, 0.51f);
		Assert.InRange(AudioListener.volume, 0.49f, 0.51f);

		Host.Run(1.55f);
		Assert.Equal(0f, Fade_VFX.alpha);
		Assert.InRange(AudioListener.volume, 1f, 1.01f);
		// With alpha at exactly 0, no overlay texture is drawn at all.
		Assert.DoesNotContain(GUI.drawn, d => d.kind == "DrawTexture");
	}

	[Fact]
	public void SaveThenLoadGivesBackTheCheckpointAndTheFirstManagerClearsIt()
	{
		Load(() => Rigs.Managers());
		LevelManager manager = LevelManager.Instance;
		LevelData data = LevelManager.Data;
		data.HasCheckpoint = true;
		data.CheckpointInstanceID = 42;
		data.CheckpointPlayerPos = new Vector3(1.5f, 2f, -3.5f);
		data.CheckPointPlayerForward = new Vector3(0f, 0f, -1f);
		data.IsDaylight = false;
		manager.Save();

		// These fields are changed after saving, so Load has to restore them rather than leave
		// them as set.
		data.CheckpointPlayerPos = Vector3.zero;
		data.IsDaylight = true;
		manager.Load();
		Assert.Equal(42, data.CheckpointInstanceID);
		Assert.Equal(new Vector3(1.5f, 2f, -3.5f), data.CheckpointPlayerPos);
		Assert.Equal(new Vector3(0f, 0f, -1f), data.CheckPointPlayerForward);
		Assert.False(data.IsDaylight);

		// A new session: the first manager's Awake loads the saved pose but clears the checkpoint.
		Host.Reset();
		data.CheckpointPlayerPos = Vector3.zero;
		data.IsDaylight = false;
		Load(() => Rigs.Managers());
		Assert.Equal(new Vector3(1.5f, 2f, -3.5f), data.CheckpointPlayerPos);
		Assert.False(data.HasCheckpoint);
		// IsDaylight comes back true even though the save held false, so the new session resets
		// it.
		Assert.True(data.IsDaylight);
		Assert.Empty(Host.Errors);
	}
}
