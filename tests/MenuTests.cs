using Xunit;

public class MenuTests : Play
{
	[Fact]
	public void PlayLeadsToWorldsThenLevelsThenALevel()
	{
		Assert.Contains("scene MenuWorlds", Run("tap Play", "show"));
		Assert.Contains("scene MenuLevels", Run("tap World1", "show"));
		Assert.Contains("scene Level1-1", Run("tap level1", "show"));
	}
}
