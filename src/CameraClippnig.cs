/*
 * Keeps the camera out of nearby geometry: each LateUpdate it checks for any collider within one
 * unit and, while one is found, steps the RCC_Camera distance down; once clear, it eases back to
 * the distance read in Start.
 */
using UnityEngine;

public class CameraClippnig : MonoBehaviour {

	public bool infront;                
	private float defaultDistance;      
	private float newDistance;  
	private RCC_Camera cam;

	void Awake () {
		cam = GetComponent<RCC_Camera> ();
	}

	void Start () {
		infront = false;
		defaultDistance = cam.distance;
		newDistance = defaultDistance;
		
	}

	void LateUpdate () {

		FronCheckShpere ();

		if (infront) {

			newDistance = cam.distance;

			// Shrinks only while above 8, so 10 becomes a 9.5 target this frame; with a factor of
			// 15 * deltaTime, 60 fps gives t = 0.25.
			if (newDistance > 8f) {  
				newDistance -= 0.5f;
			}

			cam.distance = Mathf.Lerp (cam.distance, newDistance, 15f * Time.deltaTime);

		} else {

			if (newDistance < defaultDistance) {
				newDistance += 0.5f;
			}

			cam.distance = Mathf.Lerp (cam.distance, newDistance, 2f * Time.deltaTime);
		}

	}


	void FronCheckShpere () {

		Collider[] cols = Physics.OverlapSphere (transform.position,1f);

		if (cols.Length == 0) {
			infront = false;
		} else {
			infront = true;
		}

	}

	void FrontCheckRay () {

		Ray ray = new Ray (transform.position,transform.forward);
		
		RaycastHit hit;

		if (Physics.Raycast (ray, out hit, cam.distance)) {

			if (hit.collider.tag != "Body") {
				infront = true;
			}

			Debug.DrawLine (transform.position, hit.point, Color.red);

		} else {

			infront = false;

		}

	}




}
