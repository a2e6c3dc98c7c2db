/*
 * Builds level 1 in code. Templates for the robot, two scrap pieces and the compressed cube go
 * under an inactive Prefabs root, and the rest of the scene is wired straight into the components
 * that use it. Body, Walker and Eyes are the helpers that give an object its layer, rigidbody,
 * solid box and full LifeMeter, its navigation agent and animated model child, or a pair of eye
 * renderers. The layer constants tie the pieces together: each side's enemy mask holds the other
 * side's layer, robots and people both use houses as waypoints, and metalMask picks what the
 * crane, crusher and vat act on.
 */
using UnityEngine;

/// <summary>
/// Level 1, the foundry: the wave loop, the crane, the crusher, the vat, the people and the robots.
/// </summary>
public static partial class Scenes {
	const int groundLayer = 8, robotLayer = 9, peopleLayer = 10, houseLayer = 11, scrapLayer = 12;
	/// <summary>
	/// Shift binds tighter than |, so this is 512 | 4096 = 4608, the robot and scrap layers; the
	/// compressed cube is on the scrap layer too.
	/// </summary>
	const int metalMask = 1 << robotLayer | 1 << scrapLayer;

	/// <summary>
	/// Puts obj on the given layer with a rigidbody of the given mass and a solid box, then returns
	/// its LifeMeter set to full (life equals maxLife) so a caller can finish it, as the people do
	/// with their death effect.
	/// </summary>
	static LifeMeter Body(GameObject obj, float mass, Vector3 center, Vector3 size, int layer, float life) {
		obj.layer = layer;
		obj.AddComponent<Rigidbody>().mass = mass;
		Box(obj, center, size);
		LifeMeter meter = obj.AddComponent<LifeMeter>();
		meter.life = meter.maxLife = life;
		return meter;
	}

	/// <summary>
	/// Both robots and people go through here: the Animator lands on a child named Model, not on
	/// obj, and the CharacterMovementAgent is added last and returned.
	/// </summary>
	static CharacterMovementAgent Walker(GameObject obj, float speed, float angularSpeed, float stoppingDistance) {
		NavMeshAgent agent = obj.AddComponent<NavMeshAgent>();
		agent.speed = speed;
		agent.angularSpeed = angularSpeed;
		agent.stoppingDistance = stoppingDistance;
		Make("Model", obj.transform).AddComponent<Animator>();
		return obj.AddComponent<CharacterMovementAgent>();
	}

	static MeshRenderer[] Eyes(Transform parent, Material material) {
		MeshRenderer[] eyes = { Make("Eye L", parent).AddComponent<MeshRenderer>(), Make("Eye R", parent).AddComponent<MeshRenderer>() };
		foreach (MeshRenderer eye in eyes) {
			eye.sharedMaterial = material;
		}
		return eyes;
	}

	static void Foundry() {
		ParticleSystem debris = Make("Debris").AddComponent<ParticleSystem>();
		ParticleSystem blood = Make("Blood").AddComponent<ParticleSystem>();
		Box(Make("Ground"), new Vector3(0, -0.5F, 0), new Vector3(100, 1, 100)).gameObject.layer = groundLayer;
		Transform prefabs = Make("Prefabs").transform;
		// Templates live under this inactive root, so none of their behaviours run; Instantiate
		// gives a clone no parent and copies the template's own active flag, which is true, so
		// clones do run.
		prefabs.gameObject.SetActive(false);

		// The robot: its blade is a trigger child that cuts people.
		GameObject robot = Make("Robot", prefabs);
		Body(robot, 20, new Vector3(0, 1, 0), new Vector3(1, 2, 1), robotLayer, 100);
		RobotAI robotAI = robot.AddComponent<RobotAI>();
		robotAI.enemyLayerMask = 1 << peopleLayer;
		robotAI.cuttableLayerMask = 1 << peopleLayer;
		robotAI.waypointLayerMask = 1 << houseLayer;
		robotAI.damageRate = 20;
		// The blade box spans z = -0.6 to 1.4, reaching 0.9 past the body's front face at z = 0.5,
		// and is 0.3 wider than the body on each side.
		Box(Make("Blade", robot.transform), new Vector3(0, 1, 0.4F), new Vector3(1.6F, 1.6F, 2), true);
		Walker(robot, 4, 180, 0.8F);
		GroundDetector detector = robot.AddComponent<GroundDetector>();
		// Only the Ground box is on groundLayer; the crusher bed keeps the default layer and the
		// houses use houseLayer, so neither matches this mask.
		detector.groundLayerMask = 1 << groundLayer;
		detector.rayStartOffset = new Vector3(0, 0.5F, 0);
		detector.rayDistance = 2;
		detector.groundedDistance = 0.6F;

		Transform[] scrapPrefabs = { Make("Scrap Plate", prefabs).transform, Make("Scrap Beam", prefabs).transform };
		Body(scrapPrefabs[0].gameObject, 2, Vector3.zero, new Vector3(1, 0.5F, 0.8F), scrapLayer, 10);
		Body(scrapPrefabs[1].gameObject, 3, Vector3.zero, new Vector3(0.6F, 0.6F, 1.2F), scrapLayer, 10);
		GameObject cube = Make("Compressed Cube", prefabs);
		Body(cube, 1, Vector3.zero, Vector3.one, scrapLayer, 10);

		// The GUI: captions, the HUD counts, the wave titles and the white overlay.
		GameObject gui = Make("GUI");
		GUIText caption = Text("Caption", gui.transform, string.Empty);
		Transform hud = Make("HUD", gui.transform).transform;
		Text("People", hud, string.Empty).gameObject.AddComponent<PeopleLeftDisplay>();
		Text("Robots", hud, string.Empty).gameObject.AddComponent<RobotsLeftDisplay>();
		Transform victoryPanel = Make("VictoryPanel", gui.transform).transform;
		Text("MainTitle", victoryPanel, string.Empty);
		Text("Subtitle", victoryPanel, string.Empty);
		GUITexture overlay = Make("Overlay", gui.transform).AddComponent<GUITexture>();
		overlay.gameObject.AddComponent<FullScreenSize>();

		RobotWaveGenerator roboGen = Make("Robot Generator", null, new Vector3(0, 0, 22)).AddComponent<RobotWaveGenerator>();
		roboGen.robotPrefab = robot.transform;
		roboGen.spawnPoints = new[] { Make("Spawn West", null, new Vector3(-8, 0, 22)).transform, Make("Spawn East", null, new Vector3(8, 0, 22)).transform };
		ScrapGenerator scrapGenerator = Make("Scrap Pile", null, new Vector3(0, 1, -20)).AddComponent<ScrapGenerator>();
		scrapGenerator.scrapPrefabs = scrapPrefabs;
		scrapGenerator.extents = new Vector3(4, 0, 4);

		GameObject level = Make("Level");
		level.AddComponent<CutsceneScheduler>();
		level.AddComponent<RobotCounter>();
		LevelController controller = level.AddComponent<LevelController>();
		controller.levelDefs = new[] {
			new LevelDef { scraps = 10, robotCount = 3, robotInterval = 5 },
			new LevelDef { scraps = 20, robotCount = 5, robotInterval = 3 }
		};
		controller.guiRoot = gui;
		controller.subtitle = caption;
		controller.hud = hud;
		controller.victoryPanel = victoryPanel;
		controller.overlay = overlay;
		controller.roboGen = roboGen;
		controller.debrisSystem = debris;
		controller.bloodSystem = blood;

		// Houses, and the people who shelter in them.
		foreach (Vector3 position in new[] { new Vector3(-8, 0, -5), new Vector3(8, 0, -5), new Vector3(0, 0, 8) }) {
			// Each house is a 4 by 3 by 4 trigger standing on y = 0, so it blocks nothing, and its
			// layer makes it a waypoint for both robots and people.
			Box(Make("House", null, position), new Vector3(0, 1.5F, 0), new Vector3(4, 3, 4), true).gameObject.layer = houseLayer;
		}
		Transform people = Make("People").transform;
		people.gameObject.AddComponent<PeopleCounter>();
		foreach (Vector3 position in new[] { new Vector3(-6, 0, -3), new Vector3(-9, 0, -8), new Vector3(6, 0, -3), new Vector3(9, 0, -8), new Vector3(1, 0, 10) }) {
			GameObject person = Make("Person", people, position);
			Body(person, 70, new Vector3(0, 0.9F, 0), new Vector3(0.6F, 1.8F, 0.6F), peopleLayer, 50).deathEffect = blood;
			PersonAI personAI = person.AddComponent<PersonAI>();
			personAI.enemyLayerMask = 1 << robotLayer;
			personAI.waypointLayerMask = 1 << houseLayer;
			Walker(person, 3, 360, 0.5F);
		}

		// The crane: the truss rides along z, the attachment point along x, the magnet hangs below it.
		CraneController crane = Make("Crane").AddComponent<CraneController>();
		crane.verticalTruss = Make("Vertical Truss", null, new Vector3(0, 12, 0)).transform;
		crane.attachmentPoint = Make("Attachment Point", null, new Vector3(0, 11, 0)).transform;
		// Make sets the parent before the local position, so the magnet sits 3 below the
		// attachment point, at world y = 8, and moves with it.
		crane.magnet = Make("Magnet", crane.attachmentPoint, new Vector3(0, -3, 0)).transform;
		foreach (Transform part in new[] { crane.verticalTruss, crane.attachmentPoint, crane.magnet }) {
			part.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		}
		GameObject zone = Make("Influence Zone", crane.magnet);
		// The zone hangs from the magnet: centered 3 below it and 11 tall, so with the magnet at y
		// = 8 it spans y = -0.5 to 10.5, reaching just past the ground's top.
		Box(zone, new Vector3(0, -3, 0), new Vector3(4, 11, 4), true);
		zone.AddComponent<InfluenceZone>().layerMask = metalMask;
		crane.metalLayerMask = metalMask;
		crane.pullForce = 20;
		crane.maxMassPull = 100;
		crane.forceVelocityLerp = 25;
		crane.maxHorizontalPosition = 30;
		crane.maxVerticalPosition = 20;
		crane.magnetOffEyeMaterial = new Material("Magnet Off");
		crane.magnetOnEyeMaterial = new Material("Magnet On");
		crane.eyes = Eyes(crane.magnet, crane.magnetOffEyeMaterial);

		// The crusher: a bed to land on, a trigger above it, and jaws that close across it.
		Box(Make("Crusher Bed", null, new Vector3(-18, 0, 0)), new Vector3(0, 1.25F, 0), new Vector3(4, 2.5F, 4));
		GameObject crusherObject = Make("Crusher", null, new Vector3(-18, 0, 0));
		// This trigger spans y = 2.5 to 5.5, right on top of the solid bed, whose top is at 2.5,
		// and shares its 4 by 4 footprint.
		Box(crusherObject, new Vector3(0, 4, 0), new Vector3(4, 3, 4), true);
		Chrusher crusher = crusherObject.AddComponent<Chrusher>();
		crusher.triggerLayerMask = metalMask;
		crusher.jaw1 = Make("Jaw 1", crusherObject.transform).transform;
		crusher.jaw2 = Make("Jaw 2", crusherObject.transform).transform;
		// Each chained assignment writes the same value to the jaw and to its open field, so the
		// jaws start open: at x = -3 and 3 they are one unit outside the 4-wide trigger, and
		// closed at -1 and 1 they stand 2 apart at the trigger's mid-height.
		crusher.jaw1.localPosition = crusher.jaw1Open = new Vector3(-3, 4, 0);
		crusher.jaw2.localPosition = crusher.jaw2Open = new Vector3(3, 4, 0);
		crusher.jaw1Closed = new Vector3(-1, 4, 0);
		crusher.jaw2Closed = new Vector3(1, 4, 0);
		crusher.openDuration = 1;
		crusher.closingDuration = 1;
		crusher.closedDuration = 2;
		crusher.openingDuration = 1;
		crusher.initialTriggerDelay = 0.2F;
		// Materials are named in the order open, closing, closed, opening, and the eyes start on
		// the first to match the jaws starting open.
		crusher.eyeStateMaterials = new[] { new Material("Crusher Open"), new Material("Crusher Closing"), new Material("Crusher Closed"), new Material("Crusher Opening") };
		crusher.eyes = Eyes(crusherObject.transform, crusher.eyeStateMaterials[0]);
		crusher.compressedCubePrefab = cube.transform;
		crusher.scrapsContainer = Make("Compressed Scraps").transform;
		crusher.scrapSpawnPosition = Make("Cube Spawn", null, new Vector3(-18, 1, 5)).transform;

		// The vat: a trigger above the floor, with a splash and a rippling liquid surface.
		GameObject vatObject = Make("Vat", null, new Vector3(18, 0, 0));
		// Unlike the crusher's trigger, no solid bed sits under this one; it floats from y = 2.5
		// to 5.5 over a 5 by 5 footprint.
		Box(vatObject, new Vector3(0, 4, 0), new Vector3(5, 3, 5), true);
		Vat vat = vatObject.AddComponent<Vat>();
		vat.meltMask = metalMask;
		vat.splashEffect = Make("Splash", vatObject.transform).AddComponent<ParticleSystem>();
		GameObject surface = Make("Vat Surface", vatObject.transform, new Vector3(0, 5.5F, 0));
		Mesh mesh = new Mesh();
		// The corners span ±2.5 to match the trigger's 5-wide footprint and lie at the trigger's
		// top, y = 5.5, where the surface object is placed; the uv values map them onto 0 to 1.
		mesh.vertices = new[] { new Vector3(-2.5F, 0, -2.5F), new Vector3(2.5F, 0, -2.5F), new Vector3(-2.5F, 0, 2.5F), new Vector3(2.5F, 0, 2.5F) };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		surface.AddComponent<MeshFilter>().mesh = mesh;
		surface.AddComponent<UVDistorter>();

		MainCamera(new Vector3(0, 20, -10)).gameObject.AddComponent<WorldFollowCamera>().target = crane.magnet;
	}
}
