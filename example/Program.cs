using UnityEngine;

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
		});
		Application.LoadLevel(0);
		for (int second = 1; second <= 3; second++)
		{
			Host.Run(1f);
			Player p = Player.Instance;
			Debug.Log("t=" + second + " player " + p.GetStateType() + " at " + p.transform.position);
		}
	}
}
