using UnityEngine;
using Xunit;

//J1: the first scene loads "Game", which preloads the GUI, the character and the location
public class StartTests
{
	[Fact]
	public void StartAndPreload()
	{
		Runner runner = new Runner(null);
		runner.Execute("wait 6.5");
		string show = Runner.Show();
		Assert.Contains("scene Game", show);
		Assert.Contains("briefing Briefing0", show);
		Assert.Contains("character CS_ANIM", show);
		Assert.Contains("errors 0", show);
	}
}
