/*
 * Xunit tests build a fresh race scene for each test and drive it through Play with key-and-step
 * strings. They then check the body's position and speed, MainMng's counters and flags, the timer
 * text and which camera is on. Some tests skip physics: they send OnTriggerEnter or Start straight
 * to a component, or set MainMng flags by hand, to isolate single cases.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The scene and MainMng.Instance are static: one test at a time, each on a new scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RaceTests
{
	/// <summary>
	/// Xunit makes a new class instance for each test, and the Race constructor destroys the
	/// previous scene, so no test sees another test's objects.
	/// </summary>
	readonly Race race = new Race();
	static MainMng State => MainMng.Instance;

	/// <summary>
	/// Scene order is creation order, so Find&lt;Checkpoint&gt;() gives the checkpoint at z 30, not
	/// the final one at z 280; First throws if there is none.
	/// </summary>
	static T Find<T>() where T : Component =>
		GameObject.Scene.Select(o => o.GetComponent<T>()).First(c => c != null);

	/// <summary>
	/// Vectors count as near when their distance is below within, which defaults to 0.1.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float within = 0.1f) =>
		Assert.True((expected - actual).magnitude < within, $"({actual.x}, {actual.y}, {actual.z}) is not near ({expected.x}, {expected.y}, {expected.z})");

	[Fact]
	public void RaceStartsAtTheStartingPoint()
	{
		Near(new Vector3(0, 1, 0), race.Body.position);
		Near(new Vector3(0, 1, 0), race.Vehicle.transform.position);
		Assert.Equal(0, race.Vehicle.transform.rotation.eulerAngles.z, 3);
		Assert.True(State.Start == Find<StartingPoint>());
	}

	[Fact]
	public void LapTimerRunsUntilTheFinalCheckpoint()
	{
		// 100 steps of 0.02 s make two seconds of driving.
		race.Play("u 100");
		string running = race.Vehicle.TimerText.text;
		Assert.Matches(@"^\d\d:\d\d:\d\d$", running);
		Assert.NotEqual("00:00:00", running);
		Assert.Equal(running, race.Vehicle.TimerTextShadow.text);

		// The extra 240 steps reach the final checkpoint, and the 50 idle steps after it must
		// leave the text unchanged.
		race.Play("u 240");
		string stopped = race.Vehicle.TimerText.text;
		Assert.NotEqual(running, stopped);
		race.Play("- 50");
		Assert.Equal(stopped, race.Vehicle.TimerText.text);
	}

	[Fact]
	public void ArrowKeysDriveTurnAndBrake()
	{
		race.Play("u 50");
		Assert.True(race.Body.position.z > 5);
		// A height of 0.5 is the floor's top at 0 plus half of the 1-unit body.
		Near(new Vector3(0, 0.5f, race.Body.position.z), race.Body.position);
		Near(race.Vehicle.transform.forward, Vector3.Normalize(race.Body.rigidbody.velocity));

		race.Play("ul 20");
		Assert.True(race.Vehicle.transform.forward.x < -0.1f);
		float speed = race.Body.rigidbody.velocity.magnitude;
		race.Play("d 30");
		Assert.True(race.Body.rigidbody.velocity.magnitude < speed / 2);
	}

	[Fact]
	public void MagnetHoldsTheBodyOnTheSpaceTrackWithoutGravity()
	{
		race.Play("u 200");
		race.Play("- 100");
		Assert.False(race.Body.rigidbody.useGravity);
		// A height of 50.5 is the magnet track's top at 50 plus half of the body, held there with
		// gravity off.
		Assert.Equal(50.5f, race.Body.position.y, 2);
	}

	[Fact]
	public void FirstPassThroughACheckpointCountsAndMakesItTheRespawnPoint()
	{
		Assert.Equal(2, State.CheckpointNumber);
		Assert.Equal(0, State.FinishCheckpoint);
		race.Play("u 100");
		Assert.Equal(1, State.FinishCheckpoint);
		Assert.True(State.CurrentCheckpoint == Find<Checkpoint>());
	}

	[Fact]
	public void KillZoneAndFallsRespawnTheBody()
	{
		race.Play("u 30");
		// Steering left carries the body into the kill box at x -10 to -2, z 59 to 61, after which
		// it must be back at the start and at rest.
		race.Play("ul 60");
		race.Play("- 100");
		Near(new Vector3(0, 0.5f, 0), race.Body.position);
		Near(Vector3.zero, race.Body.rigidbody.velocity);
		State.IsInSpace = true;
		State.NeedKill = true;
		race.Play("- 1");
		Assert.False(State.IsInSpace);

		race.Play("u 70");
		race.Play("ul 5");
		race.Play("u 20");
		race.Play("- 60");
		// The body passed the checkpoint at z 30 before leaving the floor, so the respawn is
		// expected there, at any height, with no horizontal speed.
		Near(new Vector3(0, race.Body.position.y, 30), race.Body.position);
		Vector3 velocity = race.Body.rigidbody.velocity;
		Near(Vector3.zero, new Vector3(velocity.x, 0, velocity.z));
	}

	[Fact]
	public void PortalsTakeTheBodyToSpaceAndHome()
	{
		race.Play("u 194");
		Assert.True(State.IsInSpace);
		Near(new Vector3(0, 52, 205), race.Body.position, 0.5f);

		race.Play("u 150");
		race.Play("- 80");
		Assert.False(State.IsInSpace);
		Assert.True(race.Body.position.z < 60);
	}

	[Fact]
	public void CameraFollowsOnIceAndJumpsWithTheVehicleToSpace()
	{
		race.Play("u 50");
		Assert.True(race.FollowCamera.IceCamera.enabled && !race.FollowCamera.SpaceCamera.enabled);

		race.Play("u 150");
		Assert.True(race.FollowCamera.SpaceCamera.enabled && !race.FollowCamera.IceCamera.enabled);
		Assert.True((race.FollowCamera.transform.position - race.Vehicle.transform.position).magnitude < 10);
	}

	[Fact]
	public void OnlyThePlayerTriggersAndOnlyTheFirstPassCounts()
	{
		// This collider is on an Untagged object; sent straight to each trigger, it must change no
		// state.
		Collider stranger = new GameObject().AddComponent<Collider>();
		foreach (Component trigger in new Component[] { Find<Checkpoint>(), Find<KillMesh>(), Find<Portal>() })
			trigger.gameObject.SendMessage("OnTriggerEnter", stranger);
		Assert.Equal(0, State.FinishCheckpoint);
		Assert.True(State.CurrentCheckpoint == null && State.NextPortal == null);
		Assert.False(State.NeedKill);

		Find<Checkpoint>().gameObject.SendMessage("OnTriggerEnter", race.Body.collider);
		Find<Checkpoint>().gameObject.SendMessage("OnTriggerEnter", race.Body.collider);
		Assert.Equal(1, State.FinishCheckpoint);
	}

	[Fact]
	public void InactiveStartingPointAndSecondMainMngChangeNothing()
	{
		MainMng first = State;
		StartingPoint inactive = new GameObject().AddComponent<StartingPoint>();
		inactive.transform.position = new Vector3(5, 5, 5);
		inactive.Veh_Parent = race.Body;
		inactive.gameObject.SendMessage("Start");
		Assert.True(State.Start == Find<StartingPoint>());
		Near(new Vector3(0, 1, 0), race.Body.position);

		// A second MainMng, after its Awake, must leave Instance on the first one and itself
		// compare equal to null, that is, be destroyed.
		MainMng second = new GameObject().AddComponent<MainMng>();
		second.gameObject.SendMessage("Awake");
		Assert.True(State == first && second == null);
		Assert.Equal(2, State.CheckpointNumber);
	}
}
