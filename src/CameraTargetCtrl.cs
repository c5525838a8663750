using UnityEngine;

public class CameraTargetCtrl : MonoBehaviour {

	public Transform avatorTransform;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		// The target follows the marker only while it is active, staying 0.011 above it.
		if(avatorTransform.gameObject.activeInHierarchy){
				Vector3 newPos = new Vector3(avatorTransform.position.x,avatorTransform.position.y + 0.011f,avatorTransform.position.z);
				
			if(transform.position != newPos){
				// The factor is deltaTime*2, slower than the marker's *3, so the orbit target
				// trails behind it.
				transform.position = Vector3.Lerp(transform.position,newPos,Time.deltaTime*2);
			}
		}
	}
}
