using UnityEngine;

/// <summary>
/// Eases the camera towards a point behind and above its target each frame, until gameOver stops it.
/// </summary>
public class CamSmoothFollow : MonoBehaviour {

	public Transform target;
	public bool gameOver = false;

	void LateUpdate () {
		if (gameOver)
			return;
		Vector3 behind = target.position - target.TransformDirection (Vector3.forward) * 6 + Vector3.up * 2;
		transform.position = Vector3.Lerp (transform.position, behind, 3 * Time.deltaTime);
	}
}
