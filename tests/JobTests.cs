/*
 * Checks how the car scripts react to each kind of encounter by driving the level through
 * Level.Meet and Level.Run and reading the scene back with GameObject.Find. PlayerPrefs and the
 * scene list are static and shared between tests, so the constructor resets the saved Checkpoint
 * to 0 before Load builds a fresh level. The car found at that point is kept for identity checks.
 * Timed results are checked on both sides of their delay: absent just before it and present just
 * after.
 */
using UnityEngine;
using Xunit;

public class JobTests {

	readonly GameObject car;

	public JobTests () {
		PlayerPrefs.SetInt ("Checkpoint", 0);
		Level.Load ();
		car = GameObject.Find ("Car");
	}

	/// <summary>
	/// Find returns only active objects, so this tells whether the object exists and is shown; a
	/// null result converts to false.
	/// </summary>
	static bool Shown (string name) => GameObject.Find (name);

	static void AssertShownOnlyAfter (float seconds, string name) {
		Level.Run (seconds - 0.1f);
		Assert.False (Shown (name));
		Level.Run (0.2f);
		Assert.True (Shown (name));
	}

	void AssertWrecked () {
		Assert.All (car.GetComponentsInChildren<WheelCollider> (), w => Assert.False (w.enabled));
		Assert.Same (car.transform, GameObject.Find ("explosion(Clone)").transform.parent);
		var material = GameObject.Find ("Bottom03").transform.renderer.material;
		Assert.Equal ("Diffuse", material.shader.name);
		// The (Clone) suffix shows that the loaded Destroy texture went through Instantiate before
		// being set on the Diffuse material.
		Assert.Equal ("Destroy(Clone)", material.mainTexture.name);
		Assert.False (Shown ("Flames"));
	}

	[Fact]
	public void FlipOntoListedObjectWrecksThenGameOverAfter3s () {
		Level.Meet ("flip:pPlane8");
		Level.Run (0.1f);
		AssertWrecked ();
		// With 0.1 s already run, the dialog is checked hidden at about 2.9 s and shown at about
		// 3.1 s after the flip.
		AssertShownOnlyAfter (2.9f, "Game Over Dialog");
	}

	[Fact]
	public void HittingPCube10PinsTheWreckUpright () {
		// Starting tilted shows that the hit sets the rotation back to zero rather than leaving
		// it.
		car.transform.localEulerAngles = new Vector3 (0, 30, 10);
		Level.Meet ("pCube10");
		Assert.Equal (Vector3.zero, car.transform.localEulerAngles);
		Assert.Equal (RigidbodyConstraints.FreezeAll, car.transform.rigidbody.constraints);
		AssertWrecked ();
	}

	[Theory]
	[InlineData ("Hurdle")]
	[InlineData ("pCube10")]
	public void CrashWithCheckpointRebuildsLevelAfter3s (string name) {
		// With checkpoint 1 saved, a rebuild is expected: before 3 s Find still gives the old car,
		// after 3 s a new one made by Build, and the saved value stays 1.
		PlayerPrefs.SetInt ("Checkpoint", 1);
		Level.Meet (name);
		AssertWrecked ();
		Level.Run (2.9f);
		Assert.Same (car, GameObject.Find ("Car"));
		Level.Run (0.2f);
		Assert.NotSame (car, GameObject.Find ("Car"));
		Assert.Equal (1, PlayerPrefs.GetInt ("Checkpoint"));
	}

	[Fact]
	public void FinishPointFreezesCarThenGameCompleteAfter4s () {
		Level.Meet ("FinishPoint");
		Assert.True (car.transform.rigidbody.isKinematic);
		Assert.True (Shown ("Confetti"));
		AssertShownOnlyAfter (4, "Game Complete Dialog");
	}

	[Fact]
	public void WaterSplashesAndStopsCameraThenGameOverAfter1s () {
		var cam = GameObject.Find ("Main Camera").transform;
		Level.Meet ("plain water");
		Assert.True (((AudioSource)GameObject.Find ("Water Jump Sound").GetComponent (typeof (AudioSource))).isPlaying);
		Assert.True (Shown ("Splash"));
		AssertShownOnlyAfter (1, "Game Over Dialog");
		// Zero means the camera never moved from where Make put it, so its following stopped as
		// soon as the car hit the water.
		Assert.Equal (Vector3.zero, cam.position);
		// A Hurdle hit after the water is expected to change nothing, with Flames staying shown.
		Level.Meet ("Hurdle");
		Assert.True (Shown ("Flames"));
	}

	[Fact]
	public void CheckpointSavesItsDigitShowsTextAndDestroysTrigger () {
		Level.Meet ("Checkpoint2");
		Assert.Equal (2, PlayerPrefs.GetInt ("Checkpoint"));
		Assert.False (Shown ("Checkpoint2"));
		// The text is expected to be shown at about 1.1 s after the trigger and gone again by
		// about 1.2 s.
		Level.Run (1.1f);
		Assert.True (Shown ("CheckPointText"));
		Level.Run (0.1f);
		Assert.False (Shown ("CheckPointText"));
	}

	[Fact]
	public void CameraFollowsTheCar () {
		// The lerp factor of 3 × 0.02 closes 6% of the gap each frame, so after about 250 frames
		// the camera x is within 0.1 of the car's 50.
		car.transform.position = new Vector3 (50, 0, 0);
		Level.Run (5);
		Assert.InRange (GameObject.Find ("Main Camera").transform.position.x, 49.9f, 50.1f);
	}

	[Theory]
	[InlineData ("Fence")]
	[InlineData ("flip:Fence")]
	public void UnlistedObjectsDoNothing (string name) {
		// Fence is solid but is not one of the objects the scripts react to, and flipping onto it
		// is expected to do nothing either.
		Level.Meet (name);
		Level.Run (5);
		Assert.True (Shown ("Flames"));
		Assert.False (Shown ("Game Over Dialog"));
	}

	[Theory]
	[InlineData ("Hurdle", "Ground")]
	[InlineData ("pCube10", "flip:pPlane8")]
	[InlineData ("Hurdle", "FinishPoint")]
	public void LaterHitOrFinishAfterWreckDoesNothing (string first, string second) {
		// Whatever comes second, only one explosion may exist and the finish confetti must stay
		// hidden.
		Level.Meet (first);
		Level.Meet (second);
		Level.Run (0.1f);
		Assert.Single (GameObject.scene, g => g.name == "explosion(Clone)");
		Assert.False (Shown ("Confetti"));
	}
}
