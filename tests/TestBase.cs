using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new world, with its own PlayerPrefs file and the game's statics cleared.
/// </summary>
public abstract class TestBase : IDisposable
{
	protected TestBase()
	{
		Host.Reset();
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		LevelManager.Data.HasCheckpoint = false;
		LevelManager.Data.IsDaylight = true;
	}

	public void Dispose()
	{
		PlayerPrefs.DeleteAll();
	}

	/// Registers the builder as level 0 and loads it, as starting the game does.
	protected static void Load(Action build)
	{
		Host.AddLevel(build);
		Application.LoadLevel(0);
	}
}
