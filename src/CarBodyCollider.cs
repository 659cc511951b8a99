/*
 * Each frame, this script casts a 0.1-unit ray along the car's local up axis. If the ray hits one
 * of the listed objects, the car is wrecked: its wheels are disabled, an explosion is attached,
 * the body is retextured and the flames are hidden. After 3 seconds it then either reloads the
 * level, when a checkpoint is saved, or shows the game-over dialog. A collision with "pCube10"
 * runs the same sequence, but first levels the car and freezes its rigidbody. Both paths share
 * carDestroyed, which keeps the sequence from starting again.
 */
using UnityEngine;
using System.Collections;

public class CarBodyCollider : MonoBehaviour {

	public GameObject gameOverDialog;
	public GameObject gameCompleteDialog;
	public GameObject checkPointText;
	/// <summary>
	/// Set when destruction starts; the ray check and the collision handler both test it, so the
	/// explosion and the coroutines are not started twice.
	/// </summary>
	public bool carDestroyed = false;
	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		RaycastHit hit;

		// Draws, in the Scene view only, the same 0.1-unit ray that is tested below.
		Debug.DrawRay (transform.position, transform.up * 0.1f);

		// The ray points along the body's local up, so a hit means a listed object is within 0.1
		// units of the roof, for example when the car has flipped onto it.
		if (Physics.Raycast (transform.position,transform.up, out hit,0.1f) && !carDestroyed) {

			if (hit.transform.name.Equals ("pCube10") || hit.transform.name.Equals ("final 2 gud") || hit.transform.name.Equals ("final 2 height") || hit.transform.name.Equals ("pCube11") || hit.transform.name.Equals ("pPlane8")) {
				carDestroyed = true;
				// Disabling every child wheel collider removes the drive and suspension forces
				// from the wrecked car.
				WheelCollider[] wheelColliders = gameObject.GetComponentsInChildren<WheelCollider> ();
				foreach (WheelCollider wheelCollider in wheelColliders) {
					wheelCollider.enabled = false;
				}


				GameObject explosion = Instantiate (Resources.Load ("Prefab/explosion", typeof(GameObject))) as GameObject;
				explosion.transform.position = transform.position;
				// Parenting keeps the explosion moving with the car body.
				explosion.transform.SetParent (transform);

				Transform car = GameObject.Find ("Bottom03").transform; 
				// A new Diffuse material replaces the existing one, and the "Destroy" texture is
				// then applied to it.
				car.renderer.material = new Material (Shader.Find ("Diffuse"));
				
				car.renderer.material.mainTexture = Instantiate(Resources.Load ("Destroy", typeof(Texture))) as Texture;


				// If no active object named "Flames" exists, this step is skipped.
				if(GameObject.Find("Flames"))
					GameObject.Find("Flames").SetActive(false);

				// A saved Checkpoint above 0 leads to a level reload instead of game over; a
				// missing key reads as 0.
				if (PlayerPrefs.GetInt ("Checkpoint", 0) > 0)
					StartCoroutine (RespawnCar (3));
				else
					StartCoroutine (ShowGameOverDialog (3));
			}

		}
	}

	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.name.Equals("pCube10")  && !carDestroyed) {
			// Zeroing the local rotation and freezing all rigidbody axes holds the car level and
			// still at the point where it hit.
			transform.localEulerAngles = Vector3.zero;
			transform.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
			carDestroyed = true;
			WheelCollider[] wheelColliders = gameObject.GetComponentsInChildren<WheelCollider> ();
			foreach (WheelCollider wheelCollider in wheelColliders) {
				wheelCollider.enabled = false;
			}
			
			
			GameObject explosion = Instantiate (Resources.Load ("Prefab/explosion", typeof(GameObject))) as GameObject;
			explosion.transform.position = transform.position;
			explosion.transform.SetParent (transform);

			Transform car = GameObject.Find ("Bottom03").transform; 
			car.renderer.material = new Material (Shader.Find ("Diffuse"));
			
			car.renderer.material.mainTexture = Instantiate(Resources.Load ("Destroy", typeof(Texture))) as Texture;
			
			
			if(GameObject.Find("Flames"))
				GameObject.Find("Flames").SetActive(false);
			
			if (PlayerPrefs.GetInt ("Checkpoint", 0) > 0)
				StartCoroutine (RespawnCar (3));
			else
				StartCoroutine (ShowGameOverDialog (3));
		}
	}

	IEnumerator RespawnCar(float delay){

		yield return new WaitForSeconds (delay);

		// Making the root body kinematic stops physics from moving it before the reload.
		transform.root.rigidbody.isKinematic = true;

		Application.LoadLevel (Application.loadedLevel);

	}

	IEnumerator ShowGameOverDialog(float delay){
		
		yield return new WaitForSeconds (delay);
		
		gameOverDialog.SetActive (true);
		
	}
	
	IEnumerator ShowGameCompleteDialog(float delay){
		
		yield return new WaitForSeconds (delay);

		// The car is frozen just before the completion dialog appears.
		transform.root.rigidbody.isKinematic = true;
		
		gameCompleteDialog.SetActive (true);
		
	}
	
	IEnumerator HideCheckPointText(float delay){
		
		yield return new WaitForSeconds (delay);
		
		checkPointText.SetActive (false);
		
	}
}
