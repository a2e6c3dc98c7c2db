/*
 * Plays the sample cutscene loaded with Game.Load(2) and checks its timed captions, its eased
 * camera move, and that the camera, cube and rigidbody end on their waypoints. It also checks
 * pausing and resuming with Space, and steps scheduled directly with Move and Cam after
 * ResetTimeFromNow. The second test schedules steps to a waypoint name that matches nothing,
 * expecting one warning per step and no movement.
 */
using UnityEngine;
using Xunit;

public class CutsceneTests {
	static Transform Waypoint(string name) {
		return Game.Find<CutsceneScheduler>("Cutscene").WaypointByName(name);
	}

	[Fact]
	public void SampleCutsceneCaptionsAndMovesOnItsWaypoints() {
		Game.Load(2);
		Transform camera = Camera.main.transform, cube = GameObject.Find("Cube").transform;
		Rigidbody body = Game.Find<Rigidbody>("Body");
		string output = Game.Run(2.1F);
		Vector3 cameraStart = camera.position;
		Game.Run(0.75F);
		// The share of the distance covered 0.75 s later must lie between SmoothStep at 0.2 and at
		// 0.3, which shows that the move is eased.
		float eased = Vector3.Distance(cameraStart, camera.position) / Vector3.Distance(cameraStart, Waypoint("wp_cam").position);
		Assert.InRange(eased, Mathf.SmoothStep(0, 1, 0.2F), Mathf.SmoothStep(0, 1, 0.3F));
		// The body has gravity off while the cutscene moves it, and gravity back on, without being
		// kinematic, once it arrives.
		Assert.False(body.useGravity);
		output += Game.Run(9);
		Assert.Equal(0, Game.TimeOf(output, "Caption: Test message"), 0.1);
		Assert.Equal(2, Game.TimeOf(output, "Caption: Cam"), 1);
		Assert.Equal(5, Game.TimeOf(output, "Caption: Stay"), 1);
		Assert.EndsWith("Caption: Stay\n", output);
		Assert.Equal(Waypoint("wp_cam").position, camera.position);
		Assert.Equal(Waypoint("wp_cam").rotation.eulerAngles, camera.rotation.eulerAngles);
		Assert.Equal(Waypoint("wp_cube").position, cube.position);
		Assert.True((Waypoint("wp_rigid").position - body.position).magnitude < 1e-3F);
		Assert.True(body.useGravity);
		Assert.False(body.isKinematic);

		// Space sets timeScale to 0, so a further second leaves Time.time unchanged; Space again
		// restores a scale of 1.
		Game.Run(0, KeyCode.Space);
		float pausedAt = Time.time;
		Assert.Equal(0, Time.timeScale);
		Game.Run(1);
		Assert.Equal(pausedAt, Time.time);
		Game.Run(0, KeyCode.Space);
		Assert.Equal(1, Time.timeScale);

		CutsceneScheduler scheduler = Game.Find<CutsceneScheduler>("Cutscene");
		// Steps given no duration have arrived after a run in which no time passes.
		scheduler.ResetTimeFromNow();
		scheduler.Move(body, "wp_cube");
		scheduler.Cam("wp_rigid");
		Game.Run(0);
		Assert.Equal(Waypoint("wp_cube").position, body.position);
		Assert.Equal(Waypoint("wp_rigid").position, camera.position);
	}

	[Fact]
	public void StepsToAMissingWaypointWarnAndMoveNothing() {
		Game.Load(2);
		CutsceneScheduler scheduler = Game.Find<CutsceneScheduler>("Cutscene");
		Game.Run(6);
		Transform cube = GameObject.Find("Cube").transform;
		Rigidbody body = Game.Find<Rigidbody>("Body");
		Vector3 cubeAt = cube.position, bodyAt = body.position, cameraAt = Camera.main.transform.position;
		// Each of the three steps to the missing waypoint prints one warning line, and two seconds
		// later nothing has moved.
		string output = Game.Output(() => {
			scheduler.ResetTimeFromNow();
			scheduler.Move(cube, "wp_missing", 1);
			scheduler.Move(body, "wp_missing", 1);
			scheduler.Cam("wp_missing", 1);
		});
		Assert.Equal("Waypoint not found.\nWaypoint not found.\nWaypoint not found.\n", output);
		Game.Run(2);
		Assert.Equal(cubeAt, cube.position);
		Assert.Equal(bodyAt, body.position);
		Assert.Equal(cameraAt, Camera.main.transform.position);
	}
}
