using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part: builds one small level in code (as loading a scene would), plays a short input
/// script and prints once a second what happens.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Host.Reset();
		Host.AddLevel(() =>
		{
			Rigs.Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), "Solid");
			Rigs.Player(Vector3.zero);
			Rigs.Managers();
			// The lever 4 ahead of the player, wired to a door on its right.
			Switch_Mover lever = Rigs.Switch(new Vector3(0f, 0f, 4f));
			Door_Animator door = Rigs.Door(new Vector3(3f, 0f, 6f), lever.gameObject);
			lever.mover = new GameObject[] { door.gameObject };
			Rigs.Boy(new Vector3(-2f, 0f, -1f));
		});
		Application.LoadLevel(0);

		FieldInfo health = typeof(Player).GetField("mHealth", BindingFlags.Instance | BindingFlags.NonPublic);
		int frames = (int)Math.Round(8f / Host.FrameTime);
		for (int frame = 1; frame <= frames; frame++)
		{
			float t = frame * Host.FrameTime;
			// Walk ahead 1.1 s (the player stops about 3.4 on, inside the lever's trigger), look down
			// about 45 degrees at the lever, then press Action.
			Input.SetAxis("Move Y", t > 0.5f && t <= 1.6f ? 1f : 0f);
			Input.SetAxis("Mouse Y", t > 2f && t <= 2.9f ? 0.5f : 0f);
			if (frame == (int)Math.Round(3f / Host.FrameTime)) Input.PressKey(KeyCode.Space);
			Host.Frame();
			if (frame % (int)Math.Round(1f / Host.FrameTime) != 0) continue;

			Player p = Player.Instance;
			Switch_Mover sw = UnityEngine.Object.FindObjectOfType<Switch_Mover>();
			Door_Animator door = UnityEngine.Object.FindObjectOfType<Door_Animator>();
			Debug.Log("t=" + Math.Round(t) + " player " + p.GetStateType() + " at " + p.transform.position
				+ " health " + health.GetValue(p) + ", lever " + (sw.up ? "up" : "down")
				+ (sw.switching ? " (moving)" : "") + ", door " + (door.shut ? "shut" : "open")
				+ ", boy at " + Boy.Instance.transform.position);
		}
		Debug.Log(Host.Errors.Count + " errors");
	}
}
