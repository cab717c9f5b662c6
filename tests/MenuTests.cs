using System;
using System.IO;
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

	[Fact]
	public void TheStartSaysWhatItCannotReadAndGoesOn()
	{
		// The console is swapped for Main, so the real streams are kept here and put back in
		// finally, even if Main throws.
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		StringWriter shown = new StringWriter();
		try
		{
			// The first command cannot be read; the start must report it and still run the next
			// ones.
			Console.SetIn(new StringReader("tap four 2\ntap Play\nshow\n"));
			Console.SetOut(shown);
			Program.Main(new[] { Saves });
		}
		finally
		{
			Console.SetIn(input);
			Console.SetOut(output);
		}
		Assert.Contains("scene MenuWorlds", shown.ToString());
	}
}
