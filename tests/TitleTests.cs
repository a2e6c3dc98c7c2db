/*
 * Drives the title scene through the Game harness and checks both the printed captions and which
 * scene objects exist after a simulated click or Escape. Each test starts with Game.Load(0), which
 * resets time scale, random seed and level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests {
	[Fact]
	public void ClickPlaysTheIntroThenLoadsTheFoundry() {
		Game.Load(0);
		string output = Game.Run(1);
		Assert.Contains("Title: ", output);
		Assert.Contains("ClickToBegin: ", output);
		Game.Run(0, KeyCode.Mouse0);
		float click = Time.time - Game.start;
		output = Game.Run(23.9F);
		// The first printed line holding a subtitle shows which title texts had faded when
		// captions began.
		string firstCaption = output.Split('\n').First(line => line.Contains("Subtitle: "));
		foreach (string faded in new[] { "Title: ", "SongCredits: ", "Blurb: ", "ClickToBegin: " }) {
			Assert.DoesNotContain(faded, firstCaption);
		}
		Assert.Contains("EscToSkip: ", firstCaption);
		// Caption times are measured from the click and compared to one decimal place.
		Assert.Equal(click + 3, Game.TimeOf(output, "You are barely surviving / the robot uprising..."), 1);
		Assert.Equal(click + 9.5F, Game.TimeOf(output, "...hiding in a metal scrapyard / with a few companions."), 1);
		Assert.Equal(click + 16, Game.TimeOf(output, "But your time has run out. / The robots are approaching...."), 1);
		Assert.NotNull(GameObject.Find("Title Screen"));
		// The title screen still exists 23.9 s after the click but is gone 0.2 s later.
		Game.Run(0.2F);
		Assert.Null(GameObject.Find("Title Screen"));
		Assert.NotNull(GameObject.Find("Level"));
	}

	[Fact]
	public void EscapeSkipsOnlyAnIntroThatHasStarted() {
		Game.Load(0);
		// Escape pressed before any click leaves the title screen in place.
		Game.Run(1, KeyCode.Escape);
		Assert.NotNull(GameObject.Find("Title Screen"));
		Game.Run(0, KeyCode.Mouse0);
		Game.Run(5);
		Game.Run(0, KeyCode.Escape);
		Assert.Null(GameObject.Find("Title Screen"));
		Assert.NotNull(GameObject.Find("Level"));
	}
}
