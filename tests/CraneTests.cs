/*
 * Drives the crane and the foundry machines with held keys and placed objects, then checks
 * positions, materials, particle counts, counters and printed lines. The crane tests cover its
 * movement limits, the following and zooming camera, and the magnet lifting, magnetizing and
 * carrying a robot. The vat and crusher tests drop a robot, scrap and a scrap piece without a
 * LifeMeter into each machine and check what gets melted or made. The last tests cover winning a
 * wave, the ground detector and the rippling vat surface.
 */
using UnityEngine;
using Xunit;

public class CraneTests {
	static CraneController Crane() {
		return Game.Find<CraneController>("Crane");
	}

	static Transform FirstRobot(Vector3 position) {
		Transform robot = Game.FirstRobot();
		robot.position = position;
		return robot;
	}

	/// <summary>A scrap piece without its LifeMeter, put at position.</summary>
	static Transform Debris(Vector3 position) {
		// Uses the second scrap child, so the vat and crusher tests can check objects that lack a
		// LifeMeter.
		Transform debris = ScrapGenerator.instance.transform.GetChild(1);
		Object.Destroy(debris.GetComponent<LifeMeter>());
		debris.position = position;
		return debris;
	}

	[Fact]
	public void ArrowsMoveTheCraneWithinItsLimitsAndTheCameraFollows() {
		Game.Load(1);
		CraneController crane = Crane();
		// One second of Up and Left moves the truss to about z = 10 and the attachment point to
		// about x = −10.
		Game.Run(1, KeyCode.UpArrow, KeyCode.LeftArrow);
		Assert.InRange(crane.verticalTruss.position.z, 9, 11);
		Assert.InRange(crane.attachmentPoint.position.x, -11, -9);
		Assert.Equal(crane.verticalTruss.position.z, crane.attachmentPoint.position.z);
		Game.Run(4, KeyCode.UpArrow, KeyCode.LeftArrow);
		// After four more seconds both are at their limits, with the magnet at (−20, 8, 30). Eight
		// seconds of Down and Right then take it to the opposite corner, (20, 8, −30).
		Assert.Equal(30, crane.verticalTruss.position.z);
		Assert.Equal(new Vector3(-20, 8, 30), crane.magnet.position);
		Game.Run(8, KeyCode.DownArrow, KeyCode.RightArrow);
		Assert.Equal(new Vector3(20, 8, -30), crane.magnet.position);
		Game.Run(2);
		Transform camera = Camera.main.transform;
		// Two idle seconds let the main camera settle near the magnet's x, 0 to 10 units behind it
		// in z.
		Assert.InRange(camera.position.x, 19, 21);
		Assert.InRange(camera.position.z, -40, -30);
		WorldFollowCamera follow = camera.GetComponent<WorldFollowCamera>();
		// Holding Z zooms to 1.2 after 2 s (to one decimal place) and stops at 2; 20 s of X stops
		// it at 0.5.
		Game.Run(2, KeyCode.Z);
		Assert.Equal(1.2F, follow.scale, 1);
		Game.Run(10, KeyCode.Z);
		Assert.Equal(2, follow.scale);
		Game.Run(20, KeyCode.X);
		Assert.Equal(0.5F, follow.scale);
	}

	[Fact]
	public void HeldMagnetLiftsMagnetizesAndCarriesARobotUntilReleased() {
		Transform robot = FirstRobot(new Vector3(0, 0, 0));
		CraneController crane = Crane();
		RobotAI robotAI = robot.GetComponent<RobotAI>();
		// Holding Space switches on the eye material, lifts the robot to between 5 and 8, and
		// magnetizes it; 6 more seconds bring magnetization to 2.9 to 3.
		Game.Run(1.5F, KeyCode.Space);
		Assert.Same(crane.magnetOnEyeMaterial, crane.eyes[0].sharedMaterial);
		Assert.InRange(robot.position.y, 5, 8);
		Assert.InRange(robotAI.magnetization, 0.25F, 1);
		Game.Run(1, KeyCode.Space, KeyCode.RightArrow);
		// While it is carried, the robot stays within 1.5 units of the magnet in x.
		Assert.InRange(robot.position.x - crane.magnet.position.x, -1.5F, 1.5F);
		Game.Run(6, KeyCode.Space);
		Assert.InRange(robotAI.magnetization, 2.9F, 3);
		// After release the off material returns and the robot is back at y = 0, to two decimal
		// places.
		Game.Run(1.5F);
		Assert.Same(crane.magnetOffEyeMaterial, crane.eyes[1].sharedMaterial);
		Assert.Equal(0, robot.position.y, 2);
	}

	[Fact]
	public void VatMeltsRobotsAndScrapThatFallIn() {
		// Placed at (18, 7, 0), the robot falls into the vat within a second. It is melted,
		// leaving 2 robots counted, and 20 splash particles are emitted.
		Transform robot = FirstRobot(new Vector3(18, 7, 0));
		Vat vat = Game.Find<Vat>("Vat");
		string output = Game.Run(1);
		Assert.Contains("vat melting: Robot(Clone)", output);
		Assert.Equal(20, vat.splashEffect.particleCount);
		Assert.Equal(2, RobotCounter.instance.robots);
		Assert.False(robot.gameObject.activeSelf);
		Transform scrap = ScrapGenerator.instance.transform.GetChild(0);
		scrap.position = new Vector3(18, 7, 0);
		output = Game.Run(1);
		Assert.Contains("vat melting: " + scrap.name, output);
		// Scrap adds its mass, truncated to an int, to the splash particle count.
		Assert.Equal(20 + (int)scrap.rigidbody.mass, vat.splashEffect.particleCount);
		Assert.Equal(2, RobotCounter.instance.robots);
		Assert.False(scrap.gameObject.activeSelf);

		// Debris without a LifeMeter is still deactivated.
		Transform debris = Debris(new Vector3(18, 7, 0));
		Game.Run(2);
		Assert.False(debris.gameObject.activeSelf);
	}

	[Fact]
	public void CrusherCrushesWhatEntersIntoACubeAndReopens() {
		FirstRobot(new Vector3(-18, 3, 0));
		Chrusher crusher = Game.Find<Chrusher>("Crusher");
		Transform cubes = crusher.scrapsContainer;
		// Cumulative waits of 0.5, 1.7, 3.7 and 4.8 s must find the crusher in each of these
		// states in turn, with its eye material indexed by the state's enum value.
		Chrusher.State[] states = { Chrusher.State.closing, Chrusher.State.closed, Chrusher.State.opening, Chrusher.State.open };
		float[] waits = { 0.5F, 1.2F, 2, 1.1F };
		string output = string.Empty;
		for (int i = 0; i < states.Length; i++) {
			output += Game.Run(waits[i]);
			Assert.Equal(states[i], crusher.state);
			Assert.Same(crusher.eyeStateMaterials[(int)states[i]], crusher.eyes[0].sharedMaterial);
		}
		Assert.Contains("crush melting: Robot(Clone)", output);
		Assert.Equal(2, RobotCounter.instance.robots);
		Transform cube = cubes.GetChild(0);
		// The robot's cube has scale 20^0.33 ≈ 2.69, mass 15, life 200 and z between 4 and 6. Its
		// mass of 15 is 0.75 × 20, the same ratio the debris cube is checked for below.
		Assert.Equal(Mathf.Pow(20, 0.33F), cube.localScale.x, 3);
		Assert.Equal(15, cube.rigidbody.mass, 3);
		Assert.Equal(200, cube.GetComponent<LifeMeter>().life, 3);
		Assert.InRange(cube.position.z, 4, 6);

		Transform scrap = ScrapGenerator.instance.transform.GetChild(0);
		// A scrap of mass 0.2 is melted but makes no new cube, so the container still holds one.
		scrap.rigidbody.mass = 0.2F;
		scrap.position = new Vector3(-18, 3, 0);
		output = Game.Run(5);
		Assert.Contains("crush melting: " + scrap.name, output);
		Assert.Equal(1, cubes.childCount);
		Assert.Equal(2, RobotCounter.instance.robots);

		Transform debris = Debris(new Vector3(-18, 3, 0));
		Game.Run(5);
		// The debris yields a second cube with 0.75 times its mass.
		Assert.Equal(0.75F * debris.rigidbody.mass, cubes.GetChild(1).rigidbody.mass, 3);
		Assert.False(debris.gameObject.activeSelf);
	}

	[Fact]
	public void DefeatingTheLastRobotWinsTheWaveAndStartsTheNext() {
		Transform robots = Game.DropFirstWaveIntoTheVat();
		string output = Game.Run(1);
		// The captions that follow are checked against the victory time: scraps are announced 5 s
		// after it and wave 2 11 s after it, to one decimal place.
		float victory = Game.TimeOf(output, "MainTitle: All robots defeated. | Subtitle: Wave 1 succeeded.");
		Assert.Equal(10, ScrapGenerator.instance.transform.childCount);
		output += Game.Run(15.5F);
		Assert.Equal(victory + 5, Game.TimeOf(output, "Caption: Adding 10 scraps..."), 1);
		Assert.Equal(20, ScrapGenerator.instance.transform.childCount);
		Assert.Equal(victory + 11, Game.TimeOf(output, "MainTitle: Wave 2 | Subtitle: 5 killer robots incoming..."), 1);
		Assert.Equal(2, LevelController.instance.levelNumber);
		Assert.Equal(5, RobotCounter.instance.robots);
		// Wave 2 counts 5 robots, while only one has been spawned as a child so far.
		Assert.Equal(1, robots.childCount);
		// Wave 3 reuses wave 2's definition, and its caption gives the scraps that it adds.
		RobotCounter.instance.robots = 0;
		// Zeroing the counter ends the wave. Sixteen seconds later level 3 has begun, and zeroing
		// again must announce 20 scraps within 6 s.
		Game.Run(16);
		Assert.Equal(3, LevelController.instance.levelNumber);
		RobotCounter.instance.robots = 0;
		Assert.Contains("Caption: Adding 20 scraps...", Game.Run(6));
	}

	[Fact]
	public void GroundDetectorFeelsTheGroundAndTheVatSurfaceRipples() {
		Transform robot = FirstRobot(new Vector3(0, 0, 0));
		GroundDetector detector = robot.GetComponent<GroundDetector>();
		Game.Run(0.1F);
		Assert.True(detector.grounded);
		// Lifted to y = 3, the detector reads ungrounded at once. A fall of 3 units at 9.81 takes
		// about √(2·3/9.81) ≈ 0.78 s, so after 1 s it is grounded again.
		robot.position = new Vector3(0, 3, 0);
		Game.Run(0);
		Assert.False(detector.grounded);
		Game.Run(1);
		Assert.True(detector.grounded);

		UVDistorter distorter = Game.Find<UVDistorter>("Vat Surface");
		Mesh mesh = distorter.GetComponent<MeshFilter>().mesh;
		// mesh.vertices and mesh.uv return copies, so these arrays keep the values from before the
		// run.
		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = mesh.uv;
		Game.Run(3);
		// Every vertex must move by at least 1e-4 and at most vertexNoise, and every uv by at
		// least 1e-6 and at most noise. The uv difference goes into a Vector3 so that its
		// magnitude can be used.
		for (int i = 0; i < vertices.Length; i++) {
			float moved = Vector3.Distance(vertices[i], mesh.vertices[i]);
			Assert.InRange(moved, 1e-4F, distorter.vertexNoise);
			Vector2 uv = mesh.uv[i];
			Assert.InRange(new Vector3(uv.x - uvs[i].x, uv.y - uvs[i].y, 0).magnitude, 1e-6F, distorter.noise);
		}
	}
}
