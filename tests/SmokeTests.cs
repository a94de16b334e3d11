using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
	[Fact]
	public void LevelStarts()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		Run(0.5f);
		Assert.Contains("[Analytic] Player:EnterLevel:Level1", Log);
	}
}
