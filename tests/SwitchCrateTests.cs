using UnityEngine;
using Xunit;

/// Lever switches and their movers (job 5), crates pushed and pulled (job 6).
public class SwitchCrateTests : TestBase
{
	static Switch_Mover sLever;
	static Door_Animator[] sDoors;

	/// A lever wired to doors whose clips last the given seconds.
	static void LeverWithDoors(bool up, params float[] clipLengths)
	{
		Load(() =>
		{
			sLever = Rigs.Switch(Vector3.zero);
			sLever.up = up;
			sDoors = new Door_Animator[clipLengths.Length];
			sLever.mover = new GameObject[clipLengths.Length];
			for (int i = 0; i < clipLengths.Length; i++)
			{
				sDoors[i] = Rigs.Door(new Vector3(3f * i + 3f, 0f, 2f), sLever.gameObject);
				sDoors[i].openAnim.length = sDoors[i].shutAnim.length = clipLengths[i];
				sLever.mover[i] = sDoors[i].gameObject;
			}
		});
		Host.Frame();
	}

	[Fact]
	public void MoveDoneWaitsForEveryMoverAndALeverBackAtOffWayPointStaysDown()
	{
		LeverWithDoors(true, 1f, 2f);
		sLever.SendMessage("Switch");
		Host.Run(0.6f);
		Assert.False(sLever.up);
		Assert.False(sLever.lever.collider.enabled);
		Assert.Equal(sLever.offCol, sLever.lights.light.color);
		Assert.All(sDoors, d => Assert.Equal("open", d.animation.playing));

		Host.Run(1.1f);
		Assert.False(sDoors[0].shut);
		Assert.True(sDoors[1].shut);
		Assert.False(sLever.up);
		Assert.False(sLever.CanActivate());

		Host.Run(1.6f);
		Assert.False(sDoors[1].shut);
		Assert.True(sLever.up);
		Assert.True(sLever.CanActivate());
		Assert.True(sLever.lever.collider.enabled);
		Assert.Equal(sLever.onCol, sLever.lights.renderer.material.color);

		// The doors answer with waypoint 1: as the off waypoint, the lever stays down.
		sLever.offWayPoint = 1;
		sLever.SendMessage("Switch");
		Host.Run(3f);
		Assert.True(sDoors[0].shut && sDoors[1].shut);
		Assert.False(sLever.up);
		Assert.False(sLever.CanActivate());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ALeverThatIsDownOrStillMovingCannotBePulled()
	{
		LeverWithDoors(false, 1f);
		Assert.Equal("down", sLever.lever.animation.playing);
		Assert.False(sLever.lever.collider.enabled);
		Assert.False(sLever.lever.GetComponent<Switch_Mouseover>().CanAction());
		sLever.SendMessage("Switch");
		Host.Run(1.5f);
		Assert.True(sDoors[0].shut);
		Assert.Null(sDoors[0].animation.playing);

		// Its movers' answer brings it up; then a pull during the lever's move and one during the
		// door's move are both ignored: the door opens once.
		sLever.SendMessage("MoveDone", 1);
		Host.Run(0.6f);
		Assert.True(sLever.CanActivate());
		sLever.SendMessage("Switch");
		Host.Run(0.2f);
		sLever.SendMessage("Switch");
		Host.Run(0.6f);
		Assert.False(sLever.CanActivate());
		sLever.SendMessage("Switch");
		Host.Run(1.5f);
		Assert.False(sDoors[0].shut);
		Assert.True(sLever.up);
		Assert.Empty(Host.Errors);
	}
}
