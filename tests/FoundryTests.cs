/*
 * Checks the first level, loaded with Game.Load(1): the wave 1 intro with its fading overlay and
 * timed captions, robots spawning one by one at spawn points, the scattered scrap pile, the HUD
 * counters, pausing and quitting to the title, the overlay size, and the LifeMeter bleeding and
 * removing the dead. Each test advances time with Game.Run and checks objects or printed lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FoundryTests {
	static Transform Robots() {
		return LevelController.instance.roboGen.transform;
	}

	[Fact]
	public void FirstWaveIntroFadesInTheCraneAndSpawnsRobotsOneByOne() {
		Game.Load(1);
		string output = Game.Run(3);
		// The intro captions come 6 s apart, from 0 to 18 s. The overlay is half faded at 3 s and
		// gone by 24.1 s, when the HUD shows 5 people and 3 robots.
		Assert.Equal(0, Game.TimeOf(output, "MainTitle: Wave 1 | Subtitle: Use the electromagnetic crane / to defend the survivors."), 1);
		GUITexture overlay = LevelController.instance.overlay;
		Assert.InRange(overlay.color.a, 0.4F, 0.6F);
		output += Game.Run(21.1F);
		Assert.Equal(0, overlay.color.a);
		Assert.Equal(6, Game.TimeOf(output, "Caption: Arrow Keys: Move Crane"), 1);
		Assert.Equal(12, Game.TimeOf(output, "Caption: Hold Spacebar: Magnet"), 1);
		Assert.Equal(18, Game.TimeOf(output, "Caption: Z and X: Zoom    P: Pause    Esc: Quit"), 1);
		Assert.Equal(24, Game.TimeOf(output, "People: 5 | Robots: 3"), 1);
		Transform[] spawnPoints = LevelController.instance.roboGen.spawnPoints;
		// One robot spawns every 5 s, and each new child must lie within 1.01 units of a spawn
		// point raised by one unit.
		for (int robots = 1; robots <= 3; robots++) {
			Assert.Equal(robots, Robots().childCount);
			Transform robot = Robots().GetChild(robots - 1);
			Assert.Equal("Robot(Clone)", robot.name);
			Assert.NotNull(robot.GetComponent<RobotAI>());
			Assert.Contains(spawnPoints, point => Vector3.Distance(point.position + Vector3.up, robot.position) <= 1.01F);
			Game.Run(5);
		}
		Assert.Equal(3, Robots().childCount);
	}

	[Fact]
	public void ScrapPileIsScatteredAroundItsGenerator() {
		Game.Load(1);
		Game.Run(0.1F);
		Transform pile = ScrapGenerator.instance.transform;
		Assert.Equal(10, pile.childCount);
		for (int i = 0; i < pile.childCount; i++) {
			Transform piece = pile.GetChild(i);
			Assert.Contains(piece.name, new[] { "Scrap Plate(Clone)", "Scrap Beam(Clone)" });
			// Every piece lies within 4 units of the generator in x and z, and uses the level's
			// debris system as its death effect.
			Assert.InRange(piece.position.x - pile.position.x, -4, 4);
			Assert.InRange(piece.position.z - pile.position.z, -4, 4);
			Assert.Same(LevelController.instance.debrisSystem, piece.GetComponent<LifeMeter>().deathEffect);
		}
	}

	[Fact]
	public void HudFollowsTheCounters() {
		Game.Load(1);
		Game.Run(24.1F);
		Assert.Equal(5, PeopleCounter.instance.people);
		// Zeroing one person's life must show 4 people on the HUD within 0.6 s, beside the robot
		// count that is set directly.
		PeopleCounter.instance.transform.GetChild(0).GetComponent<LifeMeter>().life = 0;
		RobotCounter.instance.robots = 2;
		string output = Game.Run(0.6F);
		Assert.Contains("People: 4 | Robots: 2", output);
	}

	[Fact]
	public void PauseHidesTheGuiAndEscapeReturnsToTheTitle() {
		Game.Load(1);
		Game.Run(1);
		float pausedAt = Time.time;
		// After P, the output over a second is one line holding only a bracketed time. With time
		// scaled to 0.001, Time.time advances by about 0.001 s.
		Assert.Matches(@"^\[[\d.]+\] \n$", Game.Run(0, KeyCode.P) + Game.Run(1));
		Assert.Equal(0.001F, Time.timeScale);
		Assert.False(LevelController.instance.guiRoot.activeSelf);
		Assert.InRange(Time.time - pausedAt, 0, 0.02F);
		Game.Run(0, KeyCode.P);
		Assert.Equal(1, Time.timeScale);
		Assert.True(LevelController.instance.guiRoot.activeSelf);
		Game.Run(0);
		// Escape while paused must reach the title screen with the time scale back at 1.
		Game.Run(0, KeyCode.P);
		Game.Run(0, KeyCode.Escape);
		Assert.NotNull(GameObject.Find("Title Screen"));
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void OverlayStretchesToTheScreen() {
		Game.Load(1);
		int width = Screen.width;
		// The screen width is restored right after the run; the overlay inset has taken the 640
		// width and the screen height.
		Screen.width = 640;
		Game.Run(0.1F);
		Screen.width = width;
		Rect inset = LevelController.instance.overlay.pixelInset;
		Assert.Equal(640, inset.width);
		Assert.Equal(Screen.height, inset.height);
	}

	[Fact]
	public void LifeMeterBleedsPerPointAndRemovesTheDead() {
		Game.Load(1);
		Game.Run(0.1F);
		ParticleSystem blood = LevelController.instance.bloodSystem;
		GameObject person = PeopleCounter.instance.transform.GetChild(0).gameObject;
		LifeMeter meter = person.GetComponent<LifeMeter>();
		// Bleeding emits one particle per point, rounded up: 2.3 gives 3, and the final 47.7 gives
		// 48 plus deathEmissionCount for the death.
		meter.DeltaLife(-2.3F);
		Assert.Equal(3, blood.particleCount);
		Assert.Equal(47.7F, meter.life, 3);
		meter.DeltaLife(-47.7F);
		Game.Run(0);
		Assert.Equal(3 + 48 + meter.deathEmissionCount, blood.particleCount);
		// The dead person is deactivated at once but still exists, since Unity objects convert to
		// true until destroyed. A second later it is destroyed and the counter has 4 children.
		Assert.False(person.activeSelf);
		Assert.True(person);
		Game.Run(1);
		Assert.False(person);
		Assert.Equal(4, PeopleCounter.instance.transform.childCount);
	}
}
