// Plays the part of the Unity scene and player loop: lays out one track, wakes the scripts as a scene
// load does, then runs fixed steps with the arrow keys read from standard input.
using System.Linq;
using UnityEngine;

// The scene is built once; each line read from standard input then plays some steps and prints one
// status line, until input ends.
Race race = new Race();
string line;
while ((line = System.Console.ReadLine()) != null)
	System.Console.WriteLine(race.Play(line));

public class Race
{
	public Transform Body;
	public VehiculeMesh Vehicle;
	public FollowingCamera FollowCamera;

	public Race()
	{
		// Loading a scene destroys the one before.
		foreach (GameObject old in GameObject.Scene.ToArray())
			Object.Destroy(old);

		Add<MainMng>(Vector3.zero);
		StartingPoint start = Add<StartingPoint>(new Vector3(0, 1, 0));
		// Boxes are given by centre and full size, so this floor spans x from -10 to 10, y from -1
		// to 0 and z from 0 to 200.
		Box(new Vector3(0, -0.5f, 100), new Vector3(20, 1, 200), false);
		Box(new Vector3(0, 2, 30), new Vector3(20, 6, 1), true).gameObject.AddComponent<Checkpoint>();
		// Spans x from -10 to -2 and z from 59 to 61, on the left half of the floor, so driving
		// straight ahead misses it.
		Box(new Vector3(-6, 2, 60), new Vector3(8, 6, 2), true).gameObject.AddComponent<KillMesh>();
		// Sends the body from z 150 up over the magnet track, whose top is at y 50 and which runs
		// from z 200 to 300.
		AddPortal(new Vector3(0, 2, 150), true, new Vector3(0, 52, 205));
		Box(new Vector3(0, 49.5f, 250), new Vector3(20, 1, 100), false).gameObject.tag = "Track_Magnet";
		// The final checkpoint is on the space track at z 280, just ahead of the portal home at z
		// 295.
		Checkpoint final = Box(new Vector3(0, 52, 280), new Vector3(20, 6, 1), true).gameObject.AddComponent<Checkpoint>();
		final.IsInSpace = true;
		final.FinalCheckpoint = true;
		AddPortal(new Vector3(0, 52, 295), false, new Vector3(0, 1, 5));

		// The player's body is a solid 1-unit box with a Rigidbody, so on the floor it rests at y
		// 0.5, half its height above the floor's top at 0.
		Collider bodyBox = Box(Vector3.zero, new Vector3(1, 1, 1), false);
		bodyBox.gameObject.tag = "Player";
		bodyBox.gameObject.AddComponent<Rigidbody>();
		Body = bodyBox.transform;
		Vehicle = Add<VehiculeMesh>(Vector3.zero);
		Vehicle.target = Body;
		Vehicle.mesh = new GameObject().transform;
		Vehicle.MinZHeight = -10;
		Vehicle.TimerText = Vehicle.gameObject.AddComponent<GUIText>();
		Vehicle.TimerTextShadow = Vehicle.gameObject.AddComponent<GUIText>();
		start.Active = true;
		start.Veh_Parent = Body;
		start.Veh_Rotation = Vehicle.transform;
		start.Veh_Mesh = Vehicle.mesh;

		FollowCamera = Add<FollowingCamera>(Vector3.zero);
		FollowCamera.target = Vehicle.transform;
		FollowCamera.Offset = new Vector3(0, 3, -8);
		FollowCamera.TargetOffset = new Vector3(0, 1, 0);
		FollowCamera.IceCamera = FollowCamera.gameObject.AddComponent<Camera>();
		FollowCamera.SpaceCamera = FollowCamera.gameObject.AddComponent<Camera>();
		Vehicle.CamActor = FollowCamera;

		// Every object gets Awake before any object gets Start, as on a scene load.
		Send("Awake");
		Send("Start");
	}

	static T Add<T>(Vector3 position) where T : Component, new()
	{
		GameObject gameObject = new GameObject();
		gameObject.transform.position = position;
		return gameObject.AddComponent<T>();
	}

	static Collider Box(Vector3 position, Vector3 size, bool isTrigger)
	{
		Collider box = Add<Collider>(position);
		box.size = size;
		box.isTrigger = isTrigger;
		return box;
	}

	static void AddPortal(Vector3 position, bool toSpace, Vector3 goal)
	{
		Portal portal = Box(position, new Vector3(20, 6, 1), true).gameObject.AddComponent<Portal>();
		portal.PortalToSpace = toSpace;
		portal.Goal = new GameObject().transform;
		portal.Goal.position = goal;
	}

	static void Send(string message)
	{
		// Iterates a copy, because a handler that creates or destroys objects changes Scene, and
		// changing a List during foreach throws.
		foreach (GameObject gameObject in GameObject.Scene.ToArray())
			gameObject.SendMessage(message);
	}

	// A line names the keys held (u, d, l, r for the arrows, - for none) and a number of fixed steps.
	public string Play(string line)
	{
		// Needs exactly two words: keys from u, d, l and r in any order ("ul" holds up and left),
		// or "-" alone, and a count of 0 or more; "u-" is refused because '-' is not among udlr.
		string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length != 2 || !int.TryParse(words[1], out int steps) || steps < 0
			|| (words[0] != "-" && !words[0].All(key => "udlr".Contains(key))))
			return "expected the keys held (u, d, l, r, or - for none) and a number of steps, e.g. u 100";

		// Keys from the previous line are released first, so each line gives the full set of keys
		// held.
		Input.HeldKeys.Clear();
		foreach (char key in words[0].Where(key => key != '-'))
			Input.HeldKeys.Add(key == 'u' ? KeyCode.UpArrow : key == 'd' ? KeyCode.DownArrow : key == 'l' ? KeyCode.LeftArrow : KeyCode.RightArrow);
		// Each step sends FixedUpdate to every object, then moves the physics by 0.02 s, so "u
		// 100" drives for two seconds.
		for (int i = 0; i < steps; i++)
		{
			Send("FixedUpdate");
			Physics.Simulate(Time.fixedDeltaTime);
		}

		Vector3 p = Body.position;
		MainMng state = MainMng.Instance;
		return $"timer {Vehicle.TimerText.text}  position ({p.x:F1}, {p.y:F1}, {p.z:F1})  speed {Body.rigidbody.velocity.magnitude:F1}"
			+ $"  checkpoints {state.FinishCheckpoint} of {state.CheckpointNumber}  {(state.IsInSpace ? "space" : "ice")}"
			+ $"  camera {(FollowCamera.IceCamera.enabled ? "ice" : "space")}";
	}
}
