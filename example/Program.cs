/*
 * Builds a test level through the stub engine, replays encounters named on the command line, and
 * prints the scene state around each one. Load registers Build as the level builder and loads
 * level 0, so Build runs inside Application.LoadLevel after the scene has been cleared. For each
 * argument, Main calls Meet to send a trigger or collision message to the car, prints with Show,
 * runs five seconds of frames and prints again. Every lookup goes through GameObject.Find, which
 * sees only active objects by name, so the car must exist before Meet or Show runs.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the engine's part: builds the level, lets the car meet the objects named and runs frames.
/// </summary>
public static class Level {

	/// <summary>
	/// The active flag is set after parenting. An object that is inactive, or sits under an
	/// inactive parent, is skipped by GameObject.Find and by the frame messages, which is how the
	/// dialogs and effects start hidden.
	/// </summary>
	static GameObject Make (string name, Transform parent = null, bool active = true) {
		var g = new GameObject (name);
		g.transform.SetParent (parent);
		g.SetActive (active);
		return g;
	}

	public static void Build (int level) {
		var car = Make ("Car");
		car.AddComponent<Rigidbody> ();
		var crash = car.AddComponent<CarCollisionDetection> ();
		var body = car.AddComponent<CarBodyCollider> ();
		for (int i = 0; i < 4; i++)
			Make ("Wheel", car.transform).AddComponent<WheelCollider> ();
		Make ("Bottom03", car.transform).AddComponent<Renderer> ();
		Make ("Flames", car.transform);
		// Both car scripts are given the same hidden Game Over Dialog object.
		crash.gameOverDialog = body.gameOverDialog = Make ("Game Over Dialog", null, false);
		crash.gameCompleteDialog = Make ("Game Complete Dialog", null, false);
		crash.checkPointText = Make ("CheckPointText", null, false);
		var cam = Make ("Main Camera");
		cam.AddComponent<CamSmoothFollow> ().target = car.transform;
		Make ("Splash", cam.transform, false);
		Make ("Water Jump Sound").AddComponent<AudioSource> ();
		Make ("Confetti", Make ("Level Complete Animation").transform, false);
		// The first four names (FinishPoint, plain water and the two checkpoints) get trigger
		// colliders and the rest get solid ones. Hurdle and Ground are also tagged with their own
		// names. Each object sits 10 units further along x: index 0 is at x = 10, and Fence, at
		// index 11, is at x = 120.
		string[] names = { "FinishPoint", "plain water", "Checkpoint1", "Checkpoint2", "Hurdle", "Ground", "pCube10", "pCube11", "pPlane8", "final 2 gud", "final 2 height", "Fence" };
		for (int i = 0; i < names.Length; i++) {
			var o = Make (names[i]);
			o.transform.position = new Vector3 (10 * i + 10, 0, 0);
			o.AddComponent<Collider> ().isTrigger = i < 4;
			if (i == 4 || i == 5)
				o.tag = names[i];
		}
	}

	public static void Load () {
		// Build is stored here, not called. LoadLevel clears the scene and the waiting coroutines
		// and then calls it, so any later LoadLevel rebuilds this same level.
		Application.builder = Build;
		Application.LoadLevel (0);
	}

	// A trigger is entered, a solid object hit; flip:NAME lays the car on its roof just above NAME.
	public static void Meet (string name) {
		var flip = name.StartsWith ("flip:");
		// For a name such as flip:pPlane8, the five-character prefix is sliced off and pPlane8 is
		// looked up.
		var o = GameObject.Find (flip ? name[5..] : name);
		var collider = o ? (Collider)o.GetComponent (typeof (Collider)) : null;
		var car = GameObject.Find ("Car");
		// A missing object, an inactive one, or one without a Collider all give the
		// not-in-the-level message. Otherwise a trigger gets OnTriggerEnter with its Collider, and
		// a solid object gets OnCollisionEnter with a Collision naming it. SendMessage passes
		// either one to each car component that has such a method.
		if (!collider)
			Console.WriteLine (name + " is not in the level");
		else if (flip) {
			// No message is sent for a flip. The car is only rolled 180 degrees about z and placed
			// 0.55 above the object's centre, and anything further happens during later frames.
			car.transform.localEulerAngles = new Vector3 (0, 0, 180);
			car.transform.position = o.transform.position + Vector3.up * 0.55f;
		} else if (collider.isTrigger)
			car.SendMessage ("OnTriggerEnter", collider);
		else
			car.SendMessage ("OnCollisionEnter", new Collision { gameObject = o });
	}

	public static void Run (float seconds) {
		// Time advances by Time.deltaTime per frame, so five seconds at the stub's 0.02 gives
		// about 250 frames.
		for (float t = 0; t < seconds; t += Time.deltaTime)
			Application.Frame ();
	}

	static void Show () {
		var car = GameObject.Find ("Car").transform;
		// Prints the active objects in scene order, then the number of wheel colliders still
		// enabled, the Bottom03 texture name (or plain when it has no material or texture), the
		// rigidbody state, the saved Checkpoint and the camera position.
		Console.WriteLine ($"{Time.time:0.00}s {string.Join (", ", GameObject.scene.Where (g => g.activeInHierarchy).Select (g => g.name))}"
			+ $" | wheels on: {car.gameObject.GetComponentsInChildren<WheelCollider> ().Count (w => w.enabled)}"
			+ $" | Bottom03: {GameObject.Find ("Bottom03").transform.renderer.material?.mainTexture?.name ?? "plain"}"
			+ $" | kinematic: {car.rigidbody.isKinematic}, {car.rigidbody.constraints} | checkpoint: {PlayerPrefs.GetInt ("Checkpoint")}"
			+ $" | camera: {GameObject.Find ("Main Camera").transform.position}");
	}

	static void Main (string[] args) {
		// Each argument is one encounter with its state printed before and after; with no
		// arguments, only the level is built.
		Load ();
		foreach (var name in args) {
			Meet (name);
			Show ();
			Run (5);
			Show ();
		}
	}
}
