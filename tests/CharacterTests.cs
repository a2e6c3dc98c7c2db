/*
 * Exercises the character scripts by running the game: the movement agent steering a person toward
 * a target, the robot AI choosing people, houses or its own surroundings, robots cutting people
 * and reacting to magnetization, the person AI fleeing, seeking houses and jumping, and the game
 * ending when no people are left. Each test advances the game with Game.Run, sometimes holding
 * keys, and then checks positions, states, animator values and printed lines. People are reached
 * as children of the PeopleCounter instance, and the first robot through Game.FirstRobot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CharacterTests {
	static Transform Person(int index) {
		return PeopleCounter.instance.transform.GetChild(index);
	}

	static RobotAI FirstRobot() {
		return Game.FirstRobot().GetComponent<RobotAI>();
	}

	[Fact]
	public void MovementAgentTurnsDrivesAndStopsItsBody() {
		Game.Load(1);
		Game.Run(0.1F);
		Transform person = Person(0);
		// PersonAI is disabled so that only the goal set next drives the agent during the checks.
		person.GetComponent<PersonAI>().enabled = false;
		CharacterMovementAgent mover = person.GetComponent<CharacterMovementAgent>();
		mover.target = new GameObject("Goal").transform;
		mover.target.position = person.position + new Vector3(-40, 0, 0);
		float heading = person.rotation.eulerAngles.y;
		Game.Run(0.1F);
		// DeltaAngle gives the shortest signed difference, so a heading that crosses 0/360 still
		// counts as a small turn. In 0.1 s the turn must be at least 1 degree and at most turnRate
		// × 0.1 plus 1 degree of slack.
		float turned = Mathf.Abs(Mathf.DeltaAngle(heading, person.rotation.eulerAngles.y));
		Assert.InRange(turned, 1, mover.turnRate * 0.1F + 1);
		Game.Run(1.5F);
		// The goal lies 40 units along −x, and facing −x is a yaw of 270 degrees, hence the range
		// of 265 to 275 after 1.5 s more.
		Assert.InRange(person.rotation.eulerAngles.y, 265, 275);
		// The last argument is a decimal precision, so velocity.x must round to −speed at one
		// decimal place.
		Assert.Equal(-mover.GetComponent<NavMeshAgent>().speed, person.rigidbody.velocity.x, 1);
		Assert.InRange(mover.horizontal, -1, 1);
		Assert.InRange(mover.animator.GetFloat("vertical"), 0.9F, 1);
		Assert.Equal(mover.horizontal, mover.animator.GetFloat("horizontal"), 1);
		Assert.InRange(mover.animator.GetFloat("actual_speed"), 2.5F, 3.5F);
		// Clearing the target must bring the forward input, and its animator value, back to about
		// zero within a second.
		mover.target = null;
		Game.Run(1);
		Assert.InRange(mover.vertical, 0, 0.01F);
		Assert.InRange(mover.animator.GetFloat("vertical"), 0, 0.05F);
	}

	[Fact]
	public void RobotsHuntPeopleElseWanderNearHousesElseNearThemselves() {
		RobotAI robot = FirstRobot();
		// Equal minimum and maximum heartbeats make the robot decide every 0.1 s, so each 0.2 s
		// run below spans a decision.
		robot.minHeartbeat = robot.maxHeartbeat = 0.1F;
		Transform person = Person(2);
		// The person is kinematic and has 1000 life, so it neither falls nor dies while the robot
		// stands on it.
		person.rigidbody.isKinematic = true;
		person.GetComponent<LifeMeter>().life = 1000;
		robot.rigidbody.isKinematic = true;
		robot.transform.position = person.position;
		Game.Run(6.1F);
		Assert.Equal(RobotAI.State.seekHuman, robot.state);
		Assert.Same(person, robot.target);

		// A zero mask makes Physics.OverlapSphere match no collider, so the robot can find no
		// person and must turn to houses.
		robot.enemyLayerMask = 0;
		Game.Run(0.2F);
		Assert.Equal(RobotAI.State.seekHouse, robot.state);
		Vector3 nearestHouse = GameObject.Find("House").transform.position;
		// Finds the house nearest the robot within 100 units, starting from the object named
		// House; the robot's target must lie within 10 units of it.
		foreach (Collider house in Physics.OverlapSphere(robot.transform.position, 100, robot.waypointLayerMask)) {
			if (Vector3.Distance(house.transform.position, robot.transform.position) < Vector3.Distance(nearestHouse, robot.transform.position)) {
				nearestHouse = house.transform.position;
			}
		}
		Assert.InRange(Vector3.Distance(nearestHouse, robot.target.position), 0, 10);
		Assert.Equal(robot.targetPosition, robot.target.position);

		// With no waypoints found either, the robot idles with a target within 10.1 units of
		// itself.
		robot.waypointLayerMask = 0;
		Game.Run(0.2F);
		Assert.Equal(RobotAI.State.idle, robot.state);
		Assert.InRange(Vector3.Distance(robot.transform.position, robot.target.position), 0, 10.1F);
	}

	[Fact]
	public void RobotsCutPeopleTheyTouchAndStandStillWhileMagnetized() {
		RobotAI robot = FirstRobot();
		Transform person = Person(0);
		person.rigidbody.isKinematic = true;
		LifeMeter life = person.GetComponent<LifeMeter>();
		robot.transform.position = person.position;
		// Standing the robot on the kinematic person cuts it: life must be 29 to 30 after 0.05 s
		// and 9 to 10.5 after one more second.
		Game.Run(0.05F);
		Assert.InRange(life.life, 29, 30);
		Game.Run(1);
		Assert.InRange(life.life, 9, 10.5F);

		// With the person gone the robot wanders with X and Z rotation frozen. Magnetization then
		// clears its target and constraints, as checked after 3.4 s, and a target is back within
		// 0.3 s more.
		person.gameObject.SetActive(false);
		Game.Run(3);
		Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ, robot.rigidbody.constraints);
		Assert.NotNull(robot.GetComponent<CharacterMovementAgent>().target);
		robot.magnetization = 1;
		Game.Run(3.4F);
		Assert.Null(robot.GetComponent<CharacterMovementAgent>().target);
		Assert.Equal(RigidbodyConstraints.None, robot.rigidbody.constraints);
		Game.Run(0.3F);
		Assert.NotNull(robot.GetComponent<CharacterMovementAgent>().target);
	}

	[Fact]
	public void PeopleFleeInsideTheMapSeekHousesOrWanderAndJumpWhenStuck() {
		RobotAI robot = FirstRobot();
		// Stopping the robot generator, making the robot kinematic and emptying its cuttable mask
		// keep the robot from affecting the person until it is moved close on purpose.
		LevelController.instance.roboGen.StopAllCoroutines();
		robot.rigidbody.isKinematic = true;
		robot.cuttableLayerMask = 0;
		PersonAI personAI = Person(2).GetComponent<PersonAI>();
		Transform person = personAI.transform;
		personAI.minHeartbeat = personAI.maxHeartbeat = 0.1F;
		Game.Run(6);
		person.rigidbody.isKinematic = true;
		person.position = new Vector3(0, 0, 0);
		Game.Run(0.2F);
		int houses = 0;
		// The loop runs 200 steps of 0.1 s. Each step must find the person either seeking the
		// house target at (0, 0, 8) or idling within 5 units of its target, and 120 to 160 of the
		// steps must be seeking.
		for (int i = 0; i < 200; i++) {
			Game.Run(0.1F);
			if (personAI.state == PersonAI.State.seekHouse) {
				houses++;
				Assert.Equal(new Vector3(0, 0, 8), personAI.tempTarget.position);
			} else {
				Assert.Equal(PersonAI.State.idle, personAI.state);
				Assert.InRange(Vector3.Distance(person.position, personAI.tempTarget.position), 0, 5);
			}
		}
		Assert.InRange(houses, 120, 160);

		// The robot stands 3 units toward −x of the person at x = 12. Within 7 s the person must
		// flee toward (−10, 5, 0) and print exactly two lines reading Jump.
		person.position = new Vector3(12, 0, 0);
		robot.transform.position = new Vector3(9, 0, 0);
		string output = Game.Run(7);
		Assert.Equal(PersonAI.State.flee, personAI.state);
		Assert.Equal(new Vector3(-10, 5, 0), personAI.tempTarget.position);
		Assert.Equal(2, output.Split('\n').Count(line => line == "Jump"));
	}

	[Fact]
	public void LosingEveryPersonEndsTheGameAndEscapeRestarts() {
		Game.DropFirstWaveIntoTheVat();
		string output = Game.Run(17);
		// After the first 17 s the game keeps running in 5 s slices, at most 24 of them, until the
		// counter reaches zero.
		for (int i = 0; i < 24 && PeopleCounter.instance.people > 0; i++) {
			output += Game.Run(5);
		}
		output += Game.Run(0.1F);
		// Reads the single character after "People: " (8 characters long) as a digit: "People: 4 |
		// Robots: 2" gives '4' − '0' = 4. The counts must never rise and must end at 0.
		int[] counts = output.Split('\n').Where(line => line.Contains("People: ")).Select(line => line[line.IndexOf("People: ") + 8] - '0').ToArray();
		Assert.Equal(counts.OrderByDescending(count => count), counts);
		Assert.Equal(0, counts.Last());
		Assert.Contains("MainTitle: All humans exterminated. | Subtitle: Wave 2 successful. / Foundry liberated from humans.", output);
		Assert.Contains("Caption: Esc to restart", output);
		// Escape with no time elapsed must bring back the title screen.
		Game.Run(0, KeyCode.Escape);
		Assert.NotNull(GameObject.Find("Title Screen"));
	}
}
