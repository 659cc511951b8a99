/*
 * This script handles the car's physical contacts and trigger entries. Hitting an object tagged
 * Hurdle or Ground wrecks the car, and driving into "plain water" plays a splash and sets the
 * camera's gameOver flag. Either way, the game then reloads the level if a checkpoint is saved, or
 * otherwise shows the game-over dialog. Reaching FinishPoint freezes the car and plays the
 * completion animation, then shows the dialog 4 seconds later. Checkpoint triggers store their
 * number in PlayerPrefs, and the failure paths read it back.
 */
using UnityEngine;
using System.Collections;

public class CarCollisionDetection : MonoBehaviour {

	public GameObject gameOverDialog;
	public GameObject gameCompleteDialog;
	public GameObject checkPointText;
	public bool carDestroyed = false;
	public float startY;
	// Use this for initialization
	void Start () {
	}
	
	void OnCollisionEnter(Collision collision) {
		
		// Either tag counts as a crash; the carDestroyed check below stops repeated contacts from
		// restarting the sequence.
		if (collision.gameObject.tag.Equals ("Hurdle") || collision.gameObject.tag.Equals ("Ground") ) {
			if(!carDestroyed){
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
	}

	void OnTriggerEnter(Collider other){

		// This is ignored once the car is destroyed.
		if (other.transform.name.Equals ("FinishPoint") && !carDestroyed) {

			transform.rigidbody.isKinematic = true;
			
		
			// Activates the first child of the "Level Complete Animation" object.
			GameObject.Find("Level Complete Animation").transform.GetChild(0).gameObject.SetActive(true);
			
			StartCoroutine (ShowGameCompleteDialog (4));
				}
		



		// Water uses a 1-second delay before the respawn or game over, instead of the 3 seconds
		// used for a crash.
		if (other.gameObject.name.Equals ("plain water")) {
			carDestroyed = true;


			((AudioSource)GameObject.Find("Water Jump Sound").GetComponent (typeof(AudioSource))).Play();
			
			GameObject currentCam = GameObject.Find ("Main Camera");
			((CamSmoothFollow)currentCam.GetComponent (typeof(CamSmoothFollow))).gameOver = true;
			
			// Activates the first child of the Main Camera object.
			currentCam.transform.GetChild(0).gameObject.SetActive(true);
			
			if (PlayerPrefs.GetInt ("Checkpoint", 0) > 0)
				StartCoroutine (RespawnCar (1.0f));
			else
				StartCoroutine (ShowGameOverDialog (1.0f));
				}

		if (other.gameObject.name.Contains( "Checkpoint")) {

			checkPointText.SetActive(true);

			StartCoroutine (HideCheckPointText (1.15f));

			// The number is taken from the final character of the trigger's name, so "Checkpoint3"
			// gives 3. Only one digit is read, and a name ending in a non-digit makes int.Parse
			// throw.
			int checkpoint = int.Parse (other.gameObject.name.Substring(other.gameObject.name.Length-1));

			PlayerPrefs.SetInt("Checkpoint", checkpoint);
			// Removing the trigger stops it from firing again and showing the text a second time.
			Destroy (other.gameObject);
		}
	}

	IEnumerator RespawnCar(float delay){

		yield return new WaitForSeconds (delay);

		// Making the body kinematic stops physics from moving it before the scene reloads.
		transform.rigidbody.isKinematic = true;

		Application.LoadLevel (Application.loadedLevel);

	}

	IEnumerator ShowGameOverDialog(float delay){
		
		yield return new WaitForSeconds (delay);
		
		gameOverDialog.SetActive (true);
		
	}
	
	IEnumerator ShowGameCompleteDialog(float delay){
		
		yield return new WaitForSeconds (delay);
		transform.rigidbody.isKinematic = true;
		
		gameCompleteDialog.SetActive (true);
		
	}
	
	IEnumerator HideCheckPointText(float delay){
		
		yield return new WaitForSeconds (delay);
		
		checkPointText.SetActive (false);
		
	}
}
