using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new world, with its own PlayerPrefs file and the game's statics cleared.
/// </summary>
public abstract class TestBase : IDisposable
{
	static Dictionary<FieldInfo, object> mStatics;

	/// The game's static fields as a new process has them: kept from the first test, put back
	/// before each one.
	static void RestoreStatics()
	{
		bool first = mStatics == null;
		if (first) mStatics = new Dictionary<FieldInfo, object>();
		foreach (Type t in typeof(Player).Assembly.GetTypes())
		{
			if (t.IsGenericTypeDefinition) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsLiteral || f.IsInitOnly) continue;
				if (first) mStatics[f] = f.GetValue(null);
				else f.SetValue(null, mStatics[f]);
			}
		}
	}

	protected TestBase()
	{
		Host.Reset();
		RestoreStatics();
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
