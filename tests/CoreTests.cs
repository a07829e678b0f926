using UnityEngine;
using Xunit;

public class CoreTests : TestBase
{
	[Fact]
	public void PlayerStartsStanding()
	{
		Load(() => { Rigs.Player(Vector3.zero); Rigs.Managers(); });
		Host.Run(0.5f);
		Assert.Equal(Player.State.Stand, Player.Instance.GetStateType());
	}
}
